/*
 * Owns the set of function handlers for one parameters-manager brick. InitializeHandler creates
 * each handler the first time, passing each one the same brick, and ReleaseHandler passes the
 * release call to each handler that exists. The handlers come partly from the basic
 * parameter-manager assembly, through the aliases below, and partly from this one. They do not
 * call each other here; each one reacts to the brick's attributes by itself. A handler field stays
 * set after release, so the manager never builds a second instance of a handler.
 */
using System;
using AtsOptimumParameterManager.OperationHandlers;
using ParametersManager.Architecture;
using CommonFunctionHandler = AtsBasicParameterManager.FunctionHandlers.CommonFunctionHandler;
using DeviceRebootFunctionHandler = AtsBasicParameterManager.FunctionHandlers.DeviceRebootFunctionHandler;
using AdminTabFunctionsHandler = AtsBasicParameterManager.FunctionHandlers.AdminTabFunctionsHandler;
using BackUpAndRestoreFunctionHandler = AtsBasicParameterManager.FunctionHandlers.BackUpAndRestoreFunctionHandler;
using ControlPanelFunctionHandler = AtsBasicParameterManager.FunctionHandlers.ControlPanelFunctionHandler;

namespace AtsOptimumParameterManager.FunctionHandlers
{
    /// <summary>
    /// Overrides the BaseHandler initialize and release pair and builds every child handler from
    /// the PmBrickInstance it holds.
    /// </summary>
    public class FunctionsHandlerManager : BaseHandler
    {
        #region private fields

        /// <summary>
        /// Each field holds one child handler; it is null until InitializeHandler creates it and is
        /// never reset to null afterwards.
        /// </summary>
        private CommonFunctionHandler _commonFunctionHandler;
        private ParameterVisibilityFunctionHandler _parameterVisibilityFunctionHandler;
        private MyDeviceFunctionHandler _myDeviceFunctionHandler;
        private RefreshConfigurationFunctionHandler _refreshConfigurationFunctionHandler;
        private DeviceRebootFunctionHandler _deviceRebootFunctionHandler;
        private AdminTabFunctionsHandler _adminTabFunctionsHandler;
        private ImportExportFunctionHandler _importExportFunctionHandler;
        private BackUpAndRestoreFunctionHandler _backUpRestoreFunctionHandler;
        private ControlPanelFunctionHandler _controlPanelFunctionHandler;
        private StatusBarUserManagementFunctionalHandler _statusBarUserManagementFunctionalHandler;
        private AtsOptimumParameterManager.OperationHandlers.ServiceAuthenticatorHandler _serviceAuthenticatorHandler;
        private AtsOptimumParameterManager.OperationHandlers.FactorySettingsHandler _factorySettingsHandler;
        private AtsOptimumParameterManager.OperationHandlers.SaveConfigurationHandler _saveConfigurationHandler;

        #endregion private fields

        #region constructor

        /// <summary>
        /// Function handler Base class constructor.
        /// </summary>
        /// <param name="pmBrick"></param>
        public FunctionsHandlerManager(ParametersManagerBrick pmBrick)
            : base(pmBrick)
        {
        }

        #endregion constructor

        #region Override Methods

        /// <summary>
        /// Intializes the function handlers.
        /// </summary>
        public override void InitializeHandler()
        {
            // One try block covers every handler. If a constructor or InitializeHandler throws,
            // the exception is swallowed, and every handler after it in this sequence stays null
            // or uninitialized until the next call.
            try
            {
                // Most handlers are initialized only inside their null check, so a repeated
                // InitializeHandler call leaves them untouched.
                if (_commonFunctionHandler == null)
                {
                    _commonFunctionHandler = new CommonFunctionHandler(PmBrickInstance);
                    _commonFunctionHandler.InitializeHandler();
                }


                if (_parameterVisibilityFunctionHandler == null)
                {
                    _parameterVisibilityFunctionHandler = new ParameterVisibilityFunctionHandler(PmBrickInstance);
                    _parameterVisibilityFunctionHandler.InitializeHandler();
                }

                if (_myDeviceFunctionHandler == null)
                {
                    _myDeviceFunctionHandler = new MyDeviceFunctionHandler(PmBrickInstance);
                    _myDeviceFunctionHandler.InitializeHandler();
                }

                if (_refreshConfigurationFunctionHandler == null)
                {
                    _refreshConfigurationFunctionHandler = new RefreshConfigurationFunctionHandler(PmBrickInstance);
                    _refreshConfigurationFunctionHandler.InitializeHandler();
                }

                if (_deviceRebootFunctionHandler == null)
                {
                    _deviceRebootFunctionHandler = new DeviceRebootFunctionHandler(PmBrickInstance);
                    _deviceRebootFunctionHandler.InitializeHandler();
                }

                if (_adminTabFunctionsHandler == null)
                {
                    _adminTabFunctionsHandler = new AdminTabFunctionsHandler(PmBrickInstance);
                }
                // Unlike most handlers, this one is initialized on every InitializeHandler call,
                // even when it already exists. The backup-restore and status-bar handlers behave
                // the same way.
                _adminTabFunctionsHandler.InitializeHandler();

                if (_importExportFunctionHandler == null)
                {
                    _importExportFunctionHandler = new ImportExportFunctionHandler(PmBrickInstance);
                    _importExportFunctionHandler.InitializeHandler();
                }

                if (_backUpRestoreFunctionHandler == null)
                {
                    _backUpRestoreFunctionHandler = new BackUpAndRestoreFunctionHandler(PmBrickInstance);
                }
                _backUpRestoreFunctionHandler.InitializeHandler();

                if (_controlPanelFunctionHandler == null)
                {
                    _controlPanelFunctionHandler = new ControlPanelFunctionHandler(PmBrickInstance);
                    _controlPanelFunctionHandler.InitializeHandler();
                }

                if (_statusBarUserManagementFunctionalHandler == null)
                {
                    _statusBarUserManagementFunctionalHandler = new StatusBarUserManagementFunctionalHandler(PmBrickInstance);
                }
                _statusBarUserManagementFunctionalHandler.InitializeHandler();

                if (_serviceAuthenticatorHandler == null)
                {
                    _serviceAuthenticatorHandler = new AtsOptimumParameterManager.OperationHandlers.ServiceAuthenticatorHandler(PmBrickInstance);
                    _serviceAuthenticatorHandler.InitializeHandler();
                }

                if (_factorySettingsHandler == null)
                {
                    _factorySettingsHandler = new AtsOptimumParameterManager.OperationHandlers.FactorySettingsHandler(PmBrickInstance);
                    _factorySettingsHandler.InitializeHandler();
                }

                if (_saveConfigurationHandler == null)
                {
                    _saveConfigurationHandler = new AtsOptimumParameterManager.OperationHandlers.SaveConfigurationHandler(PmBrickInstance);
                    _saveConfigurationHandler.InitializeHandler();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Releases the function handler objects which are initialized in Initialize method.
        /// </summary>
        public override void ReleaseHandler()
        {
            // Each call is null-conditional, so handlers that were never created, for example
            // after an exception during InitializeHandler, are skipped. Release order mostly
            // follows creation order, except that the status-bar handler is released before the
            // control-panel handler.
            _commonFunctionHandler?.ReleaseHandler();

            _parameterVisibilityFunctionHandler?.ReleaseHandler();

            _myDeviceFunctionHandler?.ReleaseHandler();

            _refreshConfigurationFunctionHandler?.ReleaseHandler();

            _deviceRebootFunctionHandler?.ReleaseHandler();

            _adminTabFunctionsHandler?.ReleaseHandler();

            _importExportFunctionHandler?.ReleaseHandler();

            _backUpRestoreFunctionHandler?.ReleaseHandler();

            _statusBarUserManagementFunctionalHandler?.ReleaseHandler();

            _controlPanelFunctionHandler?.ReleaseHandler();

            _serviceAuthenticatorHandler?.ReleaseHandler();

            _factorySettingsHandler?.ReleaseHandler();

            _saveConfigurationHandler?.ReleaseHandler();

           // The base release runs only after every child handler has been released.
           base.ReleaseHandler();
        }

        #endregion region Override Methods

    }
}
