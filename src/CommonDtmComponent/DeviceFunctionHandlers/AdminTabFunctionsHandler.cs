/*
 * Shows or hides the tab identified as SecurityTab under DEV#Drive when the device's
 * synchronization state changes. The base class subscribes to the synchronization attribute and
 * calls UpdateFunctionsOnSynchronization. This class then asks the protocols manager for the
 * channel security policy and the user's role, and passes the combined result to a kernel service.
 * The tab is visible only when the device is online, the policy is ENHANCED and the role passes
 * VisibilityCondition.
 */
using System;
using ArchitectureLayer.SecureCommunication;
using CommonDtmInterfaces;
using RENLAVO.SysDev.Architecture;
using Tools.CyberSecurity;

namespace CommonDtmComponent.DeviceFunctionHandlers
{
    public class AdminTabFunctionsHandler : BaseDeviceFunctionsHandler
    {
        private readonly IDeviceBrick _deviceBrick;

        public AdminTabFunctionsHandler(IBaseFunctionHandlerManager baseFunctionHandlerManager) : base(baseFunctionHandlerManager)
        {
            this._deviceBrick = baseFunctionHandlerManager.GetDtmDeviceBrick();
        }

        public override void UpdateFunctionsOnSynchronization(bool isOnline)
        {
            // Any failure while querying the device or calling the service is swallowed, which
            // leaves the tab as it was.
            try
            {
                AdminTabVisibility(isOnline);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Virtual so derived handlers can change which roles see the tab. Null rules, as when no
        /// policy came back, always give false.
        /// </summary>
        protected virtual bool VisibilityCondition(CredentialRules credentialRules)
        {
            return credentialRules != null &&
                   (credentialRules.UserRole == UserRole.ADMINISTRATOR ||
                    credentialRules.UserRole == UserRole.ENGINEER);
        }

        private void AdminTabVisibility(bool isOnline)
        {
            // && short-circuits, so going offline skips both device queries. The service is still
            // called, with false, so the tab is hidden.
            var visible = isOnline && CheckChannelSecurityPolicy() && IsAdminUser();
            _deviceBrick.Kernel.ServicesManager?.ExecuteInternalService("DeviceView.TabsPanel.ChangeVisibilityOfTab", new object[] { "DEV#Drive",
                                                                                                                         "SecurityTab",
                                                                                                                         visible
            });
        }

        private bool CheckChannelSecurityPolicy()
        {
            var result = false;
            // Gives false when the brick or protocols manager is missing, the response is empty,
            // or its first element is not a SecurityState.
            var response = _deviceBrick?.ProtocolsManager?.ExecuteCommunicationService("GetSecurityChannelPolicy", new object[0]);
            if (response != null && response.Length > 0)
            {
                var value = response[0];
                if (value is LoginCredentialInfo.SecurityState)
                {
                    var sec = (LoginCredentialInfo.SecurityState)value;
                    result = sec == LoginCredentialInfo.SecurityState.ENHANCED;
                }
            }

            return result;
        }

        private bool IsAdminUser()
        {
            CredentialRules userCredentialRules = null;
            // Only the first element is read; any other type leaves the rules null.
            var userRoles = _deviceBrick?.ProtocolsManager?.ExecuteCommunicationService("GetSecurityUserPolicyWithUserRole", new object[0]);
            if (userRoles != null && userRoles.Length > 0)
            {
                if (userRoles[0] is CredentialRules rules)
                {
                    userCredentialRules = rules;
                }
            }

            return VisibilityCondition(userCredentialRules);
        }
    }
}
