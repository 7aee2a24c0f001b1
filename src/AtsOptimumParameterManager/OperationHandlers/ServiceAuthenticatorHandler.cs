using System;
using AtsOptimumParameterManager.FunctionHandlers;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace AtsOptimumParameterManager.OperationHandlers
{
    /// <summary>
    /// Handler for the service authentication parameter state.
    /// </summary>
    public class ServiceAuthenticatorHandler : DeviceFunctionsHandler
    {
        #region Private Methods
        /// <summary>
        /// Constant indicating the tab page of services.
        /// </summary>
        private const string ServicesTabPage = "ServicesTabPage";
        /// <summary>
        /// Constant indicating the service name.
        /// </summary>
        private const string MonitoringSessionTimeOutServiceId = "MonitoringSessionTimeOutService";
        /// <summary>
        /// Contant indicating the handshake done attribute path
        /// </summary>
        private const string IsHandshakeDoneAttributePath =
            "MDL#Environment|CFG#AdditionnalStates|CFG#ProtectionStates|ATB#IsHandshakeDone";
        /// <summary>
        /// This name is both the service that is checked for registration and the one that is
        /// initialized and executed.
        /// </summary>
        private readonly string secureConnectManagerService = "SecureConnectManagerService";
        private IAttribute _serviceAuthenticator;
        private IAttribute _activeTab;
        #endregion

        #region Internal Methods
        /// <summary>
        /// Standard Constructor.
        /// </summary>
        /// <param name="pmBrick">Parameters Manager Brick</param>
        public ServiceAuthenticatorHandler(ParametersManagerBrick pmBrick)
            : base(pmBrick)
        {
        }

        /// <summary>
        /// Method to Initialize the handler
        /// </summary>
        public override void InitializeHandler()
        {
            try
            {
                // The active tab is read through the Environment states path. If it is missing,
                // the tab-change handling is simply off.
                _activeTab = GetExtraDataParameterManagerPort()?.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ActiveTab");
                if (_activeTab != null)
                {
                    _activeTab.ValueChanged += ActiveTabValueChanged;
                }
                _serviceAuthenticator =
                    GetExtraDataParameterManagerPort()
                        ?.GetAttribute("MDL#Environment|CFG#ApplicativeStates|PRM#IsServiceAuthenticate_State|ATB#value");
                if (_serviceAuthenticator != null)
                {
                    _serviceAuthenticator.ValueChanged += ServiceAuthenticatorValueChanged;
                }               

                // The base initialization runs after the subscriptions. If a lookup above throws,
                // it is skipped as well.
                base.InitializeHandler();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Method to release the handler
        /// </summary>
        public override void ReleaseHandler()
        {
            try
            {
                // Unsubscribing mirrors InitializeHandler so the attributes keep no reference to
                // this handler.
                if (_serviceAuthenticator != null)
                {
                    _serviceAuthenticator.ValueChanged -= ServiceAuthenticatorValueChanged;
                }

                if (_activeTab != null)
                {
                    _activeTab.ValueChanged -= ActiveTabValueChanged;
                }

                base.ReleaseHandler();
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// Called, when service authentication succeeds or gets logged out
        /// </summary>
        void ServiceAuthenticatorValueChanged(object sender, ParametersManager.Valorizations.Attributes.IAttribute attribute)
        {
            try
            {
                // The handshake flag is read before the branch but used only on sign-in.
                var isHandShakedone = GetExtraDataParameterManagerPort()?.GetAttribute(IsHandshakeDoneAttributePath);
                // A null attribute counts as sign-out and takes the disconnect path.
                if (attribute != null && attribute.AsBoolean())
                {
                    // For SESj connection configuration, enbled state should not be removed
                    // Synchronization should be started only after host handshake is done 
                    if (SynchronizationAttribute != null && SynchronizationAttribute.AsString()=="YES" && Kernel.ServicesManager.SynchronousServiceRegistered(secureConnectManagerService))
                    {
                        // With the handshake already done, a new sign-in first disconnects the
                        // existing secure session. Without it, the service runs only for a
                        // SystemDeviceBrick.
                        if (Kernel.ServicesManager.InitInternalService(secureConnectManagerService))
                        {
                            if (isHandShakedone != null && isHandShakedone.AsBoolean())
                            {
                                ExecuteSecureDisconnectService();
                            }
                            else if ((GetSystemDevice() as SystemDeviceBrick) != null)
                            {
                                Kernel.ServicesManager.ExecuteInternalService(secureConnectManagerService);
                            }
                        }
                    }                    
                }
                else
                {
                    // Service session is about to be closed. Stop secure transport communication (HTTPS).
                    ExecuteSecureDisconnectService();
                    // After disconnecting, the Services tab of the drive device is hidden.
                    Kernel?.ServicesManager?.ExecuteInternalService("DeviceView.TabsPanel.ChangeVisibilityOfTab",
                        "DEV#Drive$DEV#Services",ServicesTabPage, false);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// To execute secure disconnect service
        /// </summary>
        private void ExecuteSecureDisconnectService()
        {
            // ServicesManager is null-checked here because the sign-out path can run without a
            // manager.
            if (Kernel != null)
            {
                Kernel.ServicesManager?.ExecuteInternalService(secureConnectManagerService, "SecureDisconnect");
            }
        }

        /// <summary>
        /// Called, when services tabpage changes its visibility
        /// </summary>
        void ActiveTabValueChanged(object sender, ParametersManager.Valorizations.Attributes.IAttribute attribute)
        {
            try
            {
                // Tab changes matter only when synchronization is "YES". The comparison is exact
                // and case-sensitive.
                if (SynchronizationAttribute != null && SynchronizationAttribute.AsString()=="YES")
                {
                    string attributeString = attribute?.AsString();

                    if (attributeString == null)
                        attributeString = string.Empty;

                    // A null tab value is treated as empty, so it never matches the Services tab.
                    if (attributeString.Equals(ServicesTabPage))
                    {
                        SystemDeviceBrick systemDevice = GetSystemDevice() as SystemDeviceBrick;

                        // The monitoring timeout service is ended only if it is currently running,
                        // which avoids ending a service that does not exist.
                        if (systemDevice != null && systemDevice.SynchronousServiceExists(MonitoringSessionTimeOutServiceId))
                        {
                            systemDevice.EndSynchronousDeviceService(MonitoringSessionTimeOutServiceId);
                        }
                    }
                }    
            }
            catch (Exception)
            {
            }
        }       
        #endregion

        #region Protected Methods
        /// <summary>
        /// Need to call for updating gui Functions according to parameter value
        /// </summary>
        /// <param name="isAllowModification"></param>
        protected override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
        }
        #endregion
    }
}
