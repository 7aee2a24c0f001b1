/*
 * Supplies the body of a PRM file transfer. It encodes the device configuration through a lazily
 * created ConfigurationDataHandler and returns the packaged bytes, or null if anything throws.
 */
using System;
using AtsOptimumServicesCommon.BaseTransferService;
using CommonDtmFunctions.OfflineFdrTransfer;
using ArchitectureLayer.Architecture;
using RENLAVO.SysDev.Architecture;

namespace AtsOptimumProtocolServices.Download
{
    public class AtsOptimumPrmFileTransferService : PrmFileTransferService
    {
        #region Private Variables for AtsOptimumPrmFileTransferService
        private ConfigurationDataHandler _configurationData;
        #endregion
        #region Constructor
        public AtsOptimumPrmFileTransferService(IArchitectureElement serviceOwner) : base(serviceOwner)
        {
        }
        #endregion
        #region Private Variables
        /// <summary>
        /// The handler is created on first access from the inherited device brick and then reused
        /// for every later call.
        /// </summary>
        private ConfigurationDataHandler ConfigurationData =>
            _configurationData ?? (_configurationData = new ConfigurationDataHandler((IDeviceBrick)_deviceBrick));
        #endregion
        #region Pubic Methods
        protected override byte[] PreparePrmFileBody()
        {
            byte[] file = null;
            try
            {
                if (ConfigurationData != null)
                {
                    // Encoding has to run before packaging. Its returned value is not kept here.
                    ConfigurationData.EncodeTheDataToDownload();
                    file = ConfigurationData.PrepareConfPackageFile();
                }
            }
            catch (Exception)
            {
            }

            return file;
        }
        #endregion
    }
}
