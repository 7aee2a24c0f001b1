using ArchitectureLayer.Architecture;
using CommonDtmServices.ImportExport;
using RENLAVO.SysDev;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Configurations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ats48PlusDtmServices.ImportExport
{
    /// <summary>
    /// Provide processing for creating the configuration package file of the DTM data.
    /// </summary>
    public class ATS48PlusDtmExportDataService : ExportDtmDataService
    {
        private readonly DeviceBrick _deviceBrick;
        private ATS48PlusServicesCommon.BaseTransferService.ConfigurationDataHandler _configurationData;

        /// <summary>
        /// Initializes a new instance of the <see cref="ATS48PlusDtmExportDataService" /> class.
        /// </summary>
        /// <param name="serviceOwner">Owner of the service.</param>
        public ATS48PlusDtmExportDataService(IArchitectureElement serviceOwner) : base(serviceOwner)
        {
            // Null when the owner is not a DeviceBrick; the configuration handler is then built
            // with a null brick.
            _deviceBrick = serviceOwner as DeviceBrick;
        }

        ///<summary>
        /// The configuration data file for both in offline and online mode
        /// </summary>
        private ATS48PlusServicesCommon.BaseTransferService.ConfigurationDataHandler ConfigurationData
        {
            get
            {
                // Created lazily on first use and reused, so encoding and packaging work on the
                // same handler instance.
                return _configurationData ??
                       (_configurationData = new ATS48PlusServicesCommon.BaseTransferService.ConfigurationDataHandler(_deviceBrick));
            }
        }

        /// <summary>
        /// Performs the specific treatment of the service.
        /// </summary>
        /// <param name="arguments">List of parameters after synchronous service launched.</param>
        /// <returns>
        /// The number of returned parameter depends of specific service.
        /// [0] : the content of the configuration package file.
        /// </returns>
        protected override object[]  DoExecute(params object[] arguments)
        {
            // Must run before packaging so the base field with the encoded file data is filled
            // when the package is prepared.
            EncodeTheDataToDownload();
            var dataFile = ConfigurationData.PrepareConfPackageFile();
            return new object[] {dataFile};
        }

        /// <summary>
        /// Encodes the data of DTM (functional, option selection, wiring mode parameters) into byte array
        /// </summary>
        protected override void EncodeTheDataToDownload()
        {
            // A null result from the handler leaves the field null rather than empty; any
            // exception is passed on to the caller.
            dictionaryOfFileNameAndData = ConfigurationData.EncodeTheDataToDownload()?.ToDictionary(keyValuePair => keyValuePair.Key, x => x.Value);
        }
    }
}
