/*
 * Owns one instance of each device function handler and drives their lifecycle as a unit.
 * InitializeHandler creates and initializes each handler in a fixed order and skips any whose
 * field is already set. ReleaseHandler releases every created handler before releasing itself.
 * Nothing here passes data between the handlers; each one subscribes to the states it needs during
 * its own InitializeHandler, so the creation order only decides the order in which those
 * subscriptions are made.
 */
using RENLAVO.FM.Architecture;
using ParametersManager.Architecture;
using CommonParameterTemplates;


namespace Ats48PlusParameterManager.FunctionHandlers
{
    public class FunctionsHandlerManager : BaseHandler
    {
        /// <summary>
        /// There are twelve handler fields, and each stays null until InitializeHandler creates it.
        /// The null checks there make a second call reuse the existing instance instead of creating
        /// a new one.
        /// </summary>
        private CommonFunctionHandler _commonFunctionHandler;
        private ConfigurationFunctionHandler _configurationFunctionHandler;
        private DeviceRebootFunctionHandler _deviceRebootFunctionHandler;
        private HelpFunctionHandler _helpFunctionHandler;
        private ImportExportFunctionHandler _importExportFunctionHandler;
        private PrmFileTransferFunctionHandler _prmFileTransferFunctionHandler;
        private RefreshConfigurationFunctionHandler _refreshConfigurationFunctionHandler;
        private ScopeFunctionsHandler _scopeFunctionsHandler;
        private MyDeviceFunctionHandler _myDeviceFunctionHandler;
        private SecurityFunctionHandler _securityFunctionHandler;
        private BackUpAndRestoreFunctionHandler _backUpRestoreFunctionHandler;
        private ParameterVisibilityFunctionHandler _parameterVisibilityFunctionHandler;

        public FunctionsHandlerManager(ParametersManagerBrick pmBrick) : base(pmBrick)
        {
        }

        /// <summary>
        /// Each handler is initialized right after it is constructed, because its subscriptions and
        /// function lists are set up in InitializeHandler, not in its constructor.
        /// PrmFileTransferFunctionHandler is the exception: it also reads its attributes in its
        /// constructor.
        /// </summary>
        public override void InitializeHandler()
        {
            if (_commonFunctionHandler == null)
            {
                _commonFunctionHandler = new CommonFunctionHandler(PmBrickInstance);
                _commonFunctionHandler.InitializeHandler();
            }
            if (_configurationFunctionHandler == null)
            {
                _configurationFunctionHandler = new ConfigurationFunctionHandler(PmBrickInstance);
                _configurationFunctionHandler.InitializeHandler();
            }
            if (_deviceRebootFunctionHandler == null)
            {
                _deviceRebootFunctionHandler = new DeviceRebootFunctionHandler(PmBrickInstance);
                _deviceRebootFunctionHandler.InitializeHandler();
            }
            if (_helpFunctionHandler == null)
            {
                _helpFunctionHandler = new HelpFunctionHandler(PmBrickInstance);
                _helpFunctionHandler.InitializeHandler();
            }
            if (_importExportFunctionHandler == null)
            {
                _importExportFunctionHandler = new ImportExportFunctionHandler(PmBrickInstance);
                _importExportFunctionHandler.InitializeHandler();
            }
            if (_prmFileTransferFunctionHandler == null)
            {
                _prmFileTransferFunctionHandler = new PrmFileTransferFunctionHandler(PmBrickInstance);
                _prmFileTransferFunctionHandler.InitializeHandler();
            }
            if (_refreshConfigurationFunctionHandler == null)
            {
                _refreshConfigurationFunctionHandler = new RefreshConfigurationFunctionHandler(PmBrickInstance);
                _refreshConfigurationFunctionHandler.InitializeHandler();
            }
            if (_scopeFunctionsHandler == null)
            {
                _scopeFunctionsHandler = new ScopeFunctionsHandler(PmBrickInstance);
                _scopeFunctionsHandler.InitializeHandler();
            }
            if (_myDeviceFunctionHandler == null)
            {
                _myDeviceFunctionHandler = new MyDeviceFunctionHandler(PmBrickInstance);
                _myDeviceFunctionHandler.InitializeHandler();
            }
            if (_securityFunctionHandler == null)
            {
                _securityFunctionHandler = new SecurityFunctionHandler(PmBrickInstance);
            }
            // Unlike the other handlers, this call sits outside the null check. Every
            // InitializeHandler call therefore re-runs the security handler's setup, including its
            // event subscriptions, even when the instance already exists.
            _securityFunctionHandler.InitializeHandler();
            if (_backUpRestoreFunctionHandler == null)
            {
                _backUpRestoreFunctionHandler = new BackUpAndRestoreFunctionHandler(PmBrickInstance);
                _backUpRestoreFunctionHandler.InitializeHandler();
            }

            if (_parameterVisibilityFunctionHandler == null)
            {
                _parameterVisibilityFunctionHandler = new ParameterVisibilityFunctionHandler(PmBrickInstance);
                _parameterVisibilityFunctionHandler.InitializeHandler();
            }
        }

        /// <summary>
        /// Fields are not cleared here, so a later InitializeHandler finds them set and
        /// re-initializes only the security handler. The null-conditional calls let release run
        /// even if initialization never happened.
        /// </summary>
        public override void ReleaseHandler()
        {
            _configurationFunctionHandler?.ReleaseHandler();
            _commonFunctionHandler?.ReleaseHandler();
            _deviceRebootFunctionHandler?.ReleaseHandler();
            _helpFunctionHandler?.ReleaseHandler();
            _importExportFunctionHandler?.ReleaseHandler();
            _prmFileTransferFunctionHandler?.ReleaseHandler();
            _refreshConfigurationFunctionHandler?.ReleaseHandler();
            _scopeFunctionsHandler?.ReleaseHandler();
            _myDeviceFunctionHandler?.ReleaseHandler();
            _securityFunctionHandler?.ReleaseHandler();
            _backUpRestoreFunctionHandler?.ReleaseHandler();
            _parameterVisibilityFunctionHandler?.ReleaseHandler();
            // Runs last, after all twelve child handlers have been released.
            base.ReleaseHandler();
        }
    }
}
