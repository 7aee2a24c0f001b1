using System;
using AtvK2ProtocolServices.Properties;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Views;
using CommonDtmServices.BaseTransferService.ServicesHandlers;
using CommonDtmFunctions.OfflineFdrTransfer;
using RENLAVO.SysDev.Architecture;
using ST.Log.Custom;
using ST.Log;

namespace AtvK2ProtocolServices.Download
{
    /// <summary>
    /// Methods for Sending PRM File with header. 
    /// </summary>
    public class K2PrmFileTransferService : PrmFileTransferService
    {
        private ATVK2ServicesCommon.BaseTransferService.ConfigurationDataHandler _configurationData;

        /// <summary>
        /// K2PrmFileTransferService  initializes a new instance of the <see cref="K2PrmFileTransferService"/> class.
        /// </summary>
        /// <param name="serviceOwner">Initialize a new instance of <see cref="IArchitectureElement"/> class.</param>
        public K2PrmFileTransferService(IArchitectureElement serviceOwner)
            :base(serviceOwner)
        {
            
        }

        /// <summary>
        /// Gets ConfigurationData.
        /// </summary>
        private ATVK2ServicesCommon.BaseTransferService.ConfigurationDataHandler ConfigurationData
        {
            get
            {
                // Created lazily on first use and then reused for later calls.
                return _configurationData ?? 
                    (_configurationData = new ATVK2ServicesCommon.BaseTransferService.ConfigurationDataHandler((IDeviceBrick)_deviceBrick));
            }
        }

        /// <summary>
        /// This method prepares the custom fromat file spawned from the buffer loaded with the configuration package
        /// </summary>
        /// <returns>The buffer containig the configuration data that is downloaded.</returns>
        protected override byte[] PreparePrmFileBody()
        {
            byte[] bufferToDownload=null;
            
            try
            {
                if (ConfigurationData != null)
                {
                    // The encoded data must exist before the package is built from it.
                    ConfigurationData.EncodeTheDataToDownload();
                    bufferToDownload = ConfigurationData.PrepareConfPackageFile();
                }
            }
            catch(Exception)
            {
                // This catch prevents the execution from getting interrupted 
                // if some unexpected error occurs while performing any activity in this method
            }

            // Returns null when an exception occurs or no handler is available.
            return bufferToDownload;
        }
    }
}
