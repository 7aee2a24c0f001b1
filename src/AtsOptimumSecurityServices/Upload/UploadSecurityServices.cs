/*
 * Reads the security settings currently on the device from SecureConnectManagerService and
 * compares them, slot by slot, with the CALSecurityPolicyParameters model. In normal mode a
 * differing model attribute is overwritten with the device value, the change is applied, and the
 * shared state parameter is set false. In watchdog mode, chosen by a bool second argument like the
 * one the monitoring service passes, the model is left alone and only a differing SecurityEnabled
 * sets the state true. A string second argument of UpdateOnlySecurityPolicy limits the work to
 * SecurityEnabled.
 */
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;


namespace AtsOptimumSecurityServices.Upload
{
    using System;
    using ArchitectureLayer.SecureCommunication;
    using CommonParameterTemplates;
    using System.Collections.Generic;
    using Tools.CyberSecurity;
    using SecurityState = ArchitectureLayer.SecureCommunication.LoginCredentialInfo.SecurityState;

    public class UploadSecurityServices : SynchronousService
    {
        protected readonly IDeviceBrick DeviceBrickInstance;

        private IAttribute _securityParameterStatePrm;

        /// <summary>
        /// Set on every DoExecute and read by the compare methods and EndExecute, so it describes
        /// only the most recent call.
        /// </summary>
        private volatile bool _isWatchDogService;

        public UploadSecurityServices(IDeviceBrick serviceOwner) : base("UploadSecurityServices", serviceOwner)
        {
            DeviceBrickInstance = serviceOwner;
        }


        public override void EndExecute()
        {
            try
            {
                // After a normal run the state is reset to false (in sync); a watchdog run keeps
                // whatever flag it set.
                if (!_isWatchDogService)
                {
                    SetSecurityParameterState(false);
                }
                base.EndExecute();
            }
            catch (Exception)
            {
                // ignored
            }
        }

        public IAttribute SecurityParameterStatePrm
        {
            get
            {
                // Looks up the Value attribute of SecurityParameterStatePrm in the
                // DeviceConfigStateManagement configuration. A null result is not cached, so the
                // lookup repeats on each access until it succeeds.
                if (_securityParameterStatePrm == null)
                {
                    var configurationValue = DeviceBrickInstance?.ParametersManager?.GetModel("DeviceParameters")?.GetConfiguration("DeviceConfigStateManagement");
                    _securityParameterStatePrm = configurationValue?.GetParameter("SecurityParameterStatePrm")?.GetAttribute("Value");
                }

                return _securityParameterStatePrm;
            }
        }

        /// <summary>
        /// Uploads the service internal parameters.
        /// </summary>
        /// <param name="arguments">[0] items of type List<CALSecurityPolicyParameters>. [1] of type Boolean or String</param>
        /// <returns>return[0] of type Boolean.</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            var returnValue = new object[] { true };

            // Any bool in arguments[1] selects watchdog mode, whether its value is true or false.
            _isWatchDogService =  arguments.Length >= 2 &&  arguments[1] is bool;
            // The match ignores case, so updateonlysecuritypolicy also skips the credential rules.
            var isUpdateOnlyPolicy= arguments.Length >= 2 && arguments[1] is string isUpdateOnlySecurityPolicy && isUpdateOnlySecurityPolicy.Equals("UpdateOnlySecurityPolicy", StringComparison.InvariantCultureIgnoreCase);

            try
            {
                lock (returnValue)
                {
                    if (arguments.Length != 0)
                    {
                        if (arguments[0] is List<CALSecurityPolicyParameters> paramValue)
                        {
                            foreach (var securityPolicyParameter in paramValue)
                            {
                                // Null entries, such as ids the monitoring service could not
                                // resolve, are skipped.
                                if (securityPolicyParameter == null) continue;
                                CompareSecurityStateModelValueAndApply(securityPolicyParameter);
                                if (!isUpdateOnlyPolicy)
                                {
                                    var credentialRules = GetCredentialRules(securityPolicyParameter.SlotId);
                                    // When the device returns no CredentialRules for the slot,
                                    // only SecurityEnabled is compared.
                                    if (credentialRules != null)
                                    {
                                        CompareCredentialRulesModelValueAndApply(securityPolicyParameter, credentialRules.PolicyMode.ToString(), "PolicyMode");
                                        CompareCredentialRulesModelValueAndApply(securityPolicyParameter, credentialRules.PasswordHistory.ToString(), "PasswordHistory");
                                        CompareCredentialRulesModelValueAndApply(securityPolicyParameter, credentialRules.SpecialCharacter.ToString(), "SpecialCharacter");
                                        CompareCredentialRulesModelValueAndApply(securityPolicyParameter, credentialRules.NumericCharacters.ToString(), "NumericCharacters");
                                        CompareCredentialRulesModelValueAndApply(securityPolicyParameter, credentialRules.AlphaCharacters.ToString(), "AlphaCharacters");
                                        CompareCredentialRulesModelValueAndApply(securityPolicyParameter, credentialRules.MinimumLength.ToString(), "MinimumLength");
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // An exception stops the remaining entries, but changes already applied to earlier
                // entries stay.
                returnValue[0] = false;
            }

            return returnValue;
        }


        private SecurityState GetSecurityChannelPolicy(SlotId slotId)
        {
            // Any reply that is not a SecurityState counts as Optional, which the caller treats as
            // security disabled.
            var returnValue = SecurityState.Optional;
            var result = Kernel.ServicesManager.ExecuteInternalService("SecureConnectManagerService", "GetSecureChannelPolicy", slotId);
            if (result is { Length: > 0 } && result[0] is SecurityState securityState)
            {
                returnValue = securityState;
            }

            return returnValue;
        }

        private CredentialRules GetCredentialRules(SlotId slotId)
        {
            CredentialRules returnValue = null;
            var result = Kernel.ServicesManager.ExecuteInternalService("SecureConnectManagerService", "GetSecureUserPolicy", slotId);
            if (result is { Length: > 0 } && result[0] is CredentialRules credentialRules)
            {
                returnValue = credentialRules;
            }

            return returnValue;
        }

        private void CompareSecurityStateModelValueAndApply(CALSecurityPolicyParameters securityParameter)
        {
            if (securityParameter != null)
            {
                // Only Required maps to true; for example, Optional gives false, which is written
                // and compared as the string False.
                var deviceValue = (GetSecurityChannelPolicy(securityParameter.SlotId) == SecurityState.Required);

                var securityEnabled = securityParameter.GetAttributeValue("SecurityEnabled");
                if (securityEnabled != null)
                {
                    // The comparison uses the text from bool.ToString, True or False, so a model
                    // value that is not exactly one of these strings counts as a difference.
                    if (!securityEnabled.Equals(deviceValue.ToString()))
                    {
                        if (!_isWatchDogService)
                        {
                            securityParameter.SetAttributeValue("SecurityEnabled", deviceValue.ToString());
                            securityParameter.ApplyAttributeChanges();
                            SetSecurityParameterState(false);
                        }
                        else
                        {
                            // Watchdog mode reports the mismatch by setting the state true and
                            // does not touch the model.
                            SetSecurityParameterState(true);
                        }
                    }
                }
            }
        }

        private void CompareCredentialRulesModelValueAndApply(CALSecurityPolicyParameters securityParameter, string deviceValue, string attributeId)
        {
            if (securityParameter != null && !string.IsNullOrEmpty(deviceValue) && !string.IsNullOrEmpty(attributeId))
            {
                var modelValue = securityParameter.GetAttributeValue(attributeId);

                // Unlike SecurityEnabled, a credential mismatch in watchdog mode is neither
                // written nor flagged. A null model value is skipped.
                if (modelValue != null && !modelValue.Equals(deviceValue) && !_isWatchDogService)
                {
                    securityParameter.SetAttributeValue(attributeId, deviceValue);
                    securityParameter.ApplyAttributeChanges();
                    // Each differing attribute calls ApplyAttributeChanges separately, so one
                    // entry can apply up to six credential changes plus SecurityEnabled.
                    SetSecurityParameterState(false);
                }
            }
        }

        private void SetSecurityParameterState(bool securityParametersInNonSync)
        {
            // True means the model and the device differ and false means they match; a missing
            // state parameter makes this a no-op.
            SecurityParameterStatePrm?.ChangeFrom(this, securityParametersInNonSync, true);
        }
    }
}
