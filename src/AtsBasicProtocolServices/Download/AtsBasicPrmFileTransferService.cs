using System;
using ArchitectureLayer.Architecture;
using AtsBasicServicesCommon.BaseTransferService;
using CommonDtmFunctions.OfflineFdrTransfer;
using RENLAVO.SysDev.Architecture;

namespace AtsBasicProtocolServices.Download
{
    /// <summary>
    /// Builds the PRM file body from the same configuration package used for a device download,
    /// through a lazily created ConfigurationDataHandler.
    /// </summary>
    public class AtsBasicPrmFileTransferService : PrmFileTransferService
    {
        /// <summary>
        /// Handler to process the configuration data.
        /// </summary>
        private ConfigurationDataHandler _configurationData;

        public AtsBasicPrmFileTransferService(IArchitectureElement serviceOwner) : base(serviceOwner) { }

        /// <summary>
        /// Configuration data.
        /// </summary>
        private ConfigurationDataHandler ConfigurationData
        {
            // Created on first use so that _deviceBrick is read only when a body is actually
            // prepared, and the one handler is then reused.
            get
            {
                // Instantiate the new Configuration handler
                return _configurationData ??
                       (_configurationData = new ConfigurationDataHandler((IDeviceBrick) _deviceBrick));
            }
        }

        /// <summary>
        /// Prepare the PRM file body from the configuration package.
        /// </summary>
        /// <returns>PRM file body as byte array</returns>
        protected override byte[] PreparePrmFileBody()
        {
            // Stays null when encoding or packaging throws, so the caller receives null instead of
            // an exception.
            byte[] bufferToDownload = null;
            try
            {
                // Encoding fills the file dictionary that PrepareConfPackageFile packs, so it must
                // run first.
                ConfigurationData.EncodeTheDataToDownload();
                bufferToDownload = ConfigurationData.PrepareConfPackageFile();
            }
            catch (Exception)
            {
                // Ignore
            }
            return bufferToDownload;
        }
    }
}
