/*
 * Delegates encoding and packaging to a lazily created ConfigurationDataHandler bound to the
 * owning device brick. DoExecute first encodes, which copies the handler's file-name-to-data map
 * into the inherited dictionaryOfFileNameAndData. It then asks the handler for the configuration
 * package file and returns it as the only result element.
 */
using System;
using System.Linq;
using ArchitectureLayer.Architecture;
using AtsOptimumServicesCommon.BaseTransferService;
using CommonDtmServices.ImportExport;
using RENLAVO.SysDev.Architecture;

namespace AtsOptimumDtmServices.ImportExport
{
    public class AtsOptimumDtmExportDataService : ExportDtmDataService
    {
        private readonly DeviceBrick _deviceBrick;
        private ConfigurationDataHandler _configurationData;

        public AtsOptimumDtmExportDataService(IArchitectureElement serviceOwner)
          : base(serviceOwner)
        {
            _deviceBrick = serviceOwner as DeviceBrick;
        }
        
        /// <summary>
        /// Created on first access and reused, so encoding and packaging within one DoExecute share
        /// the same handler. The brick is null when the owner is not a DeviceBrick.
        /// </summary>
        private ConfigurationDataHandler ConfigurationData => _configurationData ?? (_configurationData = new ConfigurationDataHandler(_deviceBrick));

        protected override object[] DoExecute(params object[] arguments)
        {
            EncodeTheDataToDownload();
            var configPackageFile = ConfigurationData?.PrepareConfPackageFile();
            return new object[] { configPackageFile };
        }

        protected override void EncodeTheDataToDownload()
        {
            if (ConfigurationData != null)
            {
                ConfigurationData.EncodeTheDataToDownload();
                // ToDictionary builds a separate dictionary, so later additions or removals in the
                // handler's map don't show here; a null map leaves the field null.
                dictionaryOfFileNameAndData = ConfigurationData.DictionaryOfFileNameAndData?
                    .ToDictionary(keyValuePair => keyValuePair.Key, x => x.Value);
            }

        }
    }
}
