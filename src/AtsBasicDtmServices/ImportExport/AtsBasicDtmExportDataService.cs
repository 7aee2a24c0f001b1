using ArchitectureLayer.Architecture;
using AtsBasicServicesCommon.BaseTransferService;
using CommonDtmServices.ImportExport;
using RENLAVO.SysDev.Architecture;
using System.Linq;

namespace AtsBasicDtmServices.ImportExport
{
    /// <summary>
    /// Implementation of data manager service for Export DTM service
    /// </summary>
    public class AtsBasicDtmExportDataService : ExportDtmDataService
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="AtsBasicDtmExportDataService" /> class.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public AtsBasicDtmExportDataService(IArchitectureElement serviceOwner) : base(serviceOwner)
        {
            // Null when the owner is not a DeviceBrick. The handler is still created lazily with
            // it.
            _deviceBrick = serviceOwner as DeviceBrick;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the configuration data.
        /// </summary>
        private ConfigurationDataHandler ConfigurationData =>
            _configurationData ?? (_configurationData = new ConfigurationDataHandler(_deviceBrick));
        #endregion

        #region Methods

        /// <summary>
        /// Override to define the implementation to be performed by the service.
        /// </summary>
        /// <param name="arguments">Array of service input parameters.</param>
        /// <returns>
        /// The execution result of the service.
        /// </returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            // Encoding fills dictionaryOfFileNameAndData first, so the package is built after it.
            // An encoding failure is passed on to the caller.
            EncodeTheDataToDownload();
            byte[] packageFile = ConfigurationData.PrepareConfPackageFile();
            return new object[] { packageFile };
        }

        /// <summary>
        /// Encode the data to download.
        /// </summary>
        protected override void EncodeTheDataToDownload()
        {
            dictionaryOfFileNameAndData =
                ConfigurationData.EncodeTheDataToDownload()?.ToDictionary(keyValuePair => keyValuePair.Key, x => x.Value);
        }

        #endregion
        #region Private Members

        private readonly DeviceBrick _deviceBrick;
        private ConfigurationDataHandler _configurationData;
        #endregion
    }
}
