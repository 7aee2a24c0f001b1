/*
 * Controls whether the device's backup/restore function group and its save and restore file
 * services are enabled. The decision combines three inputs: the allow-modification and
 * synchronization state from the base handler, whether the communication channel reports a secure
 * security state, and whether the logged-in user has the Admin or Service role. With a secure
 * channel, all three functions are enabled only for those users. Without one, restore stays
 * available and save is disabled. Subscriptions made in InitializeHandler are removed in
 * ReleaseHandler, so the two calls must be paired.
 */
using System;
using System.Collections.Generic;
using CommonParameterTemplates;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using ArchitectureLayer.SecureCommunication;
using Tools.CyberSecurity;

namespace AtsBasicParameterManager.FunctionHandlers
{
    public class BackUpAndRestoreFunctionHandler : DeviceFunctionsHandler
    {
        /// <summary>
        /// Keeps every security policy parameter that was subscribed to in InitializeHandler, so
        /// that ReleaseHandler can detach the same handlers.
        /// </summary>
        private List<CALSecurityPolicyParameters> _securityPolicyParametersList;
        private IAttribute _isLoginSuccessfulAttribute;

        /// <summary>
        /// Null when the element at the system device path is missing or is not a
        /// SystemDeviceBrick, because it is obtained with an "as" cast; every later use goes
        /// through "?.".
        /// </summary>
        private readonly SystemDeviceBrick _systemDeviceBrickInstance;
        private readonly ParametersManagerBrick _pmBrick;

        private const string SystemDevicePath = "#SystemDeviceModule" +
                                                "#SystemDeviceModule.DD.SystemDevice";

        private const string ParameterModel = "#DEV#Drive#DeviceModule.CD.ParameterModel";

        private const string IsLoginSuccessfulAttributePath = "MDL#Environment" +
                                                              "|CFG#AdditionnalStates" +
                                                              "|CFG#ProtectionStates" +
                                                              "|ATB#IsLoginSuccessful";

        private bool _currentSecurityState;

        /// <summary>
        /// Virtual, so a derived handler can read the security policy parameters from a differently
        /// named configuration.
        /// </summary>
        protected virtual string SecurityPolicyConfiguration => "SecurityPolicyConfiguration";
        private readonly string _saveBackUpFileService = "SaveBackupFileService";
        private readonly string _backupRestoreFunctionGroup = "BackupRestore";
        private readonly string _restoreBackUpFileService = "RestoreBackupFileService";
        /// <summary>
        /// Starts true, so login and security-policy events can enable functions before any
        /// allow-modification change has arrived.
        /// </summary>
        private bool _allowModification = true;

        public BackUpAndRestoreFunctionHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {
            _pmBrick = pmBrick;
            _systemDeviceBrickInstance = Kernel.ElementsProvider.GetElement<DeviceBrick>(Kernel.DomainId +
                    SystemDevicePath) as SystemDeviceBrick;
        }

        public override void InitializeHandler()
        {
            try
            {
                // The base call has to run first, because it fills SynchronizationAttribute, which
                // the next lines subscribe to.
                base.InitializeHandler();
                if (SynchronizationAttribute != null)
                {
                    // This handler is added next to the base class's own private handler of the
                    // same name; the base one calls UpdateFunctionsOnSynchronization, which this
                    // class does not override.
                    SynchronizationAttribute.ValueChanged += SynchronizationAttbValueChanged;
                }

                _isLoginSuccessfulAttribute = _systemDeviceBrickInstance?.ExtraDataParametersManager?.GetAttribute
                    (IsLoginSuccessfulAttributePath);
                if (_isLoginSuccessfulAttribute != null)
                {
                    _isLoginSuccessfulAttribute.ValueChanged += SetBackUpRestoreDeviceMenuVisibility;
                }

                // Looks up the security policy configuration in the "DeviceParameters" model of
                // the parameter-model brick. Any exception raised here or in the loop is caught
                // below, which leaves the remaining subscriptions undone.
                var securityPolicyConfiguration = Kernel?.ElementsProvider.GetElement<ParametersManagerBrick>(
                        Kernel.DomainId + ParameterModel)?.GetModel("DeviceParameters")
                    .GetConfiguration(SecurityPolicyConfiguration);
                _securityPolicyParametersList = new List<CALSecurityPolicyParameters>();
                if (securityPolicyConfiguration != null)
                {
                    foreach (IParameter parameterData in securityPolicyConfiguration.GetParameters())
                    {
                        if (parameterData is CALSecurityPolicyParameters securityPolicyParameter)
                        {
                            _securityPolicyParametersList.Add(securityPolicyParameter);
                            // A change to any security policy parameter re-queries the secure
                            // channel policy and re-applies the function state.
                            securityPolicyParameter.AttributeChanged += SecurityPolicyParameterAttributeChanged;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        protected override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
            try
            {
                // Enabling needs both inputs: allow-modification must be true and the
                // synchronization value must equal "YES", compared case-insensitively. Otherwise
                // the flag is cleared and all three functions are disabled.
                if (isAllowModification && string.Equals(SynchronizationAttribute?.AsString(),
                        "YES", StringComparison.CurrentCultureIgnoreCase))
                {
                    _allowModification = true;
                    bool isAdminUser = IsAdminUser();
                    HandleBackupRestoreDeviceFunctionState(isAdminUser);
                    return;
                }

                _allowModification = false;
                EnableDisableBackupRestoreDeviceFunction(false);
            }
            catch (Exception)
            {
            }
        }

        public override void ReleaseHandler()
        {
            try
            {
                if (SynchronizationAttribute != null)
                {
                    SynchronizationAttribute.ValueChanged -= SynchronizationAttbValueChanged;
                }

                if (_securityPolicyParametersList != null)
                {
                    foreach (CALSecurityPolicyParameters securityPolicyParameter in _securityPolicyParametersList)
                    {
                        if (securityPolicyParameter != null)
                        {
                            securityPolicyParameter.AttributeChanged -= SecurityPolicyParameterAttributeChanged;
                        }
                    }
                }

                if (_isLoginSuccessfulAttribute != null)
                {
                    _isLoginSuccessfulAttribute.ValueChanged -= SetBackUpRestoreDeviceMenuVisibility;
                }

                // The base release runs last. It removes the base handlers and clears the
                // functions manager brick, after which Enable/DisableFunctions do nothing.
                base.ReleaseHandler();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads the security state from the system device's protocols manager. It returns true
        /// only when the first returned value is SecurityStateOn. A null result, an empty result or
        /// another type gives false.
        /// </summary>
        private bool GetChannelSecurityPolicy()
        {
            bool isSecureChannelEstablish = false;
            object[] returnValues = _systemDeviceBrickInstance?.ProtocolsManager?.ExecuteCommunicationService(
                "GetSecurityChannelPolicy");
            if (returnValues != null && returnValues.Length > 0)
            {
                if (returnValues[0] is LoginCredentialInfo.SecurityState securityState)
                {
                    isSecureChannelEstablish = securityState == LoginCredentialInfo.SecurityState.SecurityStateOn;
                }
            }
            return isSecureChannelEstablish;
        }

        private void SynchronizationAttbValueChanged(object sender, IAttribute attribute)
        {
            string value = attribute?.AsString();
            if (value != null)
            {
                // Unlike the case-insensitive check in UpdateFunctionsOnAllowModification, these
                // comparisons are exact; any other value leaves the functions unchanged.
                if (value.Equals("YES"))
                {
                    bool isAdminUser = IsAdminUser();
                    HandleBackupRestoreDeviceFunctionState(isAdminUser);
                    return;
                }

                if (value.Equals("NO"))
                {
                    // Disables all three functions but does not clear _allowModification, so a
                    // later login or policy event can enable them again.
                    DisableFunctions(new[] { _backupRestoreFunctionGroup, _saveBackUpFileService, _restoreBackUpFileService });
                }
            }
        }

        /// <summary>
        /// Secure channel and admin user: enable, still subject to _allowModification. Secure
        /// channel and non-admin user: disable. No secure channel: restore only.
        /// </summary>
        private void HandleBackupRestoreDeviceFunctionState(bool isAdminUser)
        {
            if (GetChannelSecurityPolicy() && isAdminUser)
            {
                EnableDisableBackupRestoreDeviceFunction(true);
            }
            else if (GetChannelSecurityPolicy() && !isAdminUser)
            {
                EnableDisableBackupRestoreDeviceFunction(false);
            }
            else
            {
                SetBackUpOptionForMinimumCyberSecurity();
            }
        }

        private bool IsAdminUser()
        {
            CredentialRules credentialRules = null;
            object[] returnValues = _systemDeviceBrickInstance?.ProtocolsManager?.ExecuteCommunicationService(
                "GetSecurityUserPolicyWithUserRole");
            if (returnValues != null && returnValues.Length > 0)
            {
                var securityData = returnValues[0] as CredentialRules;
                if (securityData != null)
                {
                    credentialRules = securityData;
                }
            }

            // Only the Admin and Service roles count. A missing or non-CredentialRules result
            // counts as not admin.
            return credentialRules != null && (credentialRules.UserRole == UserRole.Admin || credentialRules.UserRole == UserRole.Service);
        }

        private void SetBackUpRestoreDeviceMenuVisibility(object sender, IAttribute attribute)
        {
            // Runs when the login attribute changes. With no secure channel it changes nothing,
            // which leaves the previous state in place.
            if (GetChannelSecurityPolicy())
            {
                bool isAdminUser = IsAdminUser();
                if (isAdminUser && _allowModification)
                {
                    EnableDisableBackupRestoreDeviceFunction(isAdminUser);
                }
                else
                {
                    EnableDisableBackupRestoreDeviceFunction(false);
                }
            }
        }

        /// <summary>
        /// Even when asked to enable, it disables if _allowModification is false, so callers cannot
        /// override the allow-modification state.
        /// </summary>
        private void EnableDisableBackupRestoreDeviceFunction(bool isEnable)
        {
            if (isEnable)
            {
                if (_allowModification)
                {
                    EnableFunctions(new[] { _backupRestoreFunctionGroup, _saveBackUpFileService, _restoreBackUpFileService });
                }
                else
                {
                    DisableFunctions(new[] { _backupRestoreFunctionGroup, _saveBackUpFileService, _restoreBackUpFileService });
                }
            }
            else
            {
                DisableFunctions(new[] { _backupRestoreFunctionGroup, _saveBackUpFileService, _restoreBackUpFileService });
            }
        }

        private void SecurityPolicyParameterAttributeChanged(object sender, AttributeChangedEventArgs eArgs)
        {
            // The returned state is not used here; the call is made for its side effect of
            // re-applying the function state.
            GetSecurityChannelPolicy();
        }

        private LoginCredentialInfo.SecurityState GetSecurityChannelPolicy()
        {
            LoginCredentialInfo.SecurityState securityState = LoginCredentialInfo.SecurityState.SecurityStateNotAvailable;
            // Takes its state from the internal SecureConnectManagerService, not from the
            // protocols manager used by GetChannelSecurityPolicy. If nothing usable comes back, it
            // returns SecurityStateNotAvailable and leaves the functions untouched.
            object[] returnValues = Kernel.ServicesManager.ExecuteInternalService(
                "SecureConnectManagerService", "GetSecureChannelPolicy", SlotId.Scilogic);
            if (returnValues != null && returnValues.Length > 0)
            {
                if (returnValues[0] is LoginCredentialInfo.SecurityState)
                {
                    securityState = (LoginCredentialInfo.SecurityState)returnValues[0];
                    // With the secure state on, functions are enabled only for an admin user; with
                    // any other state the restore-only setup applies.
                    _currentSecurityState = securityState == LoginCredentialInfo.SecurityState.SecurityStateOn;

                    if (_currentSecurityState)
                    {
                        EnableDisableBackupRestoreDeviceFunction(_currentSecurityState && IsAdminUser());
                    }
                    else
                    {
                        SetBackUpOptionForMinimumCyberSecurity();
                    }
                }
            }

            return securityState;
        }

        /// <summary>
        /// Applies only while modification is allowed: the group and the restore service are
        /// enabled and the save service is disabled. When modification is not allowed, the current
        /// state is left as it is.
        /// </summary>
        private void SetBackUpOptionForMinimumCyberSecurity()
        {
            if (_allowModification)
            {
                EnableFunctions(new[] { _backupRestoreFunctionGroup, _restoreBackUpFileService });
                DisableFunctions(new[] { _saveBackUpFileService });
            }
        }
    }
}
