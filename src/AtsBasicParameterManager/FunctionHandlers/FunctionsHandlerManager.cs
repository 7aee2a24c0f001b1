/*
 * Creates, initializes and releases the child function handlers, which all share one
 * ParametersManagerBrick. Children are built lazily: a field is filled only while it is null, so a
 * second InitializeHandler call reuses existing instances instead of subscribing new ones. Most
 * children are initialized only when they are created. The admin-tab, backup/restore and
 * status-bar handlers are initialized again on every call. ReleaseHandler releases each child that
 * exists and then the base.
 */
using System;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace AtsBasicParameterManager.FunctionHandlers
{
    public class FunctionsHandlerManager :  BaseHandler
    {
        /// <summary>
        /// Each child field stays null until InitializeHandler creates it, and ReleaseHandler
        /// reaches it with ?. so release also works after an interrupted or skipped initialization.
        /// </summary>
        private CommonFunctionHandler _commonFunctionHandler;
        private ParameterVisibilityFunctionHandler _parameterVisibilityFunctionHandler;  
        private MyDeviceFunctionHandler _myDeviceFunctionHandler;
        private RefreshConfigurationFunctionHandler _refreshConfigurationFunctionHandler;
        private AdminTabFunctionsHandler _adminTabFunctionsHandler;
        private ImportExportFunctionHandler _importExportFunctionHandler;
        private BackUpAndRestoreFunctionHandler _backUpRestoreFunctionHandler;
        private ControlPanelFunctionHandler _controlPanelFunctionHandler;
        private StatusBarUserManagementFunctionalHandler _statusBarUserManagementFunctionalHandler;
        private ServiceAuthenticatorHandler _serviceAuthenticatorHandler;
        private DeviceRebootFunctionHandler _deviceRebootFunctionHandler;
        private FactorySettingsHandler _factorySettingsHandler;
        private SaveConfigurationHandler _saveConfigurationHandler;
        
        /// <summary>
        /// No child is built here; everything waits for InitializeHandler.
        /// </summary>
        public FunctionsHandlerManager(ParametersManagerBrick pmBrick):base(pmBrick)
        {
        }

        public override void InitializeHandler()
        {
            // All creations share one try block. If a constructor or InitializeHandler throws, the
            // handlers later in this sequence are not created during this call. A later call
            // creates them, because their fields are still null.
            try
            {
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

                if (_adminTabFunctionsHandler == null)
                {
                    _adminTabFunctionsHandler = new AdminTabFunctionsHandler(PmBrickInstance);
                }
                // This call sits outside the null check, so the admin-tab handler is initialized
                // again on every call, even when the instance already exists.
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
                // As with the admin-tab handler, this initialization repeats on every call.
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
                // This initialization also repeats on every call, unlike the handlers that follow
                // it.
                _statusBarUserManagementFunctionalHandler.InitializeHandler();
                
                if (_serviceAuthenticatorHandler == null)
                {
                    _serviceAuthenticatorHandler = new ServiceAuthenticatorHandler(PmBrickInstance);
                    _serviceAuthenticatorHandler.InitializeHandler();
                }
                
                if (_factorySettingsHandler == null)
                {
                    _factorySettingsHandler = new FactorySettingsHandler(PmBrickInstance);
                    _factorySettingsHandler.InitializeHandler();
                }
                
                if (_saveConfigurationHandler == null)
                {
                    _saveConfigurationHandler = new SaveConfigurationHandler(PmBrickInstance);
                    _saveConfigurationHandler.InitializeHandler();
                }
                
                
                // The reboot handler is created last, after the save-configuration handler. This
                // differs from its position in the field list and in ReleaseHandler.
                if (_deviceRebootFunctionHandler == null)
                {
                    _deviceRebootFunctionHandler = new DeviceRebootFunctionHandler(PmBrickInstance);
                    _deviceRebootFunctionHandler.InitializeHandler();
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Children are released in field-declaration order, not in reverse creation order, and the
        /// base release runs last. The fields are not reset to null, so a later InitializeHandler
        /// reuses these instances. For children initialized inside the null check,
        /// InitializeHandler is not called again.
        /// </summary>
        public override void ReleaseHandler()
        {
            _commonFunctionHandler?.ReleaseHandler();
            _parameterVisibilityFunctionHandler?.ReleaseHandler();
            _myDeviceFunctionHandler?.ReleaseHandler();
            _refreshConfigurationFunctionHandler?.ReleaseHandler();
            _adminTabFunctionsHandler?.ReleaseHandler();
            _importExportFunctionHandler?.ReleaseHandler();
            _backUpRestoreFunctionHandler?.ReleaseHandler();
            _controlPanelFunctionHandler?.ReleaseHandler();
            _statusBarUserManagementFunctionalHandler?.ReleaseHandler();
            _serviceAuthenticatorHandler?.ReleaseHandler();
            _deviceRebootFunctionHandler?.ReleaseHandler();
            _factorySettingsHandler?.ReleaseHandler();
            _saveConfigurationHandler?.ReleaseHandler();
            base.ReleaseHandler();
        }
    }
}
