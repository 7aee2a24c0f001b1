/*
 * Compares security policy entries in the parameter model with what the device reports through
 * SecureConnectManagerService, slot by slot, and either copies device values into the model or
 * only flags that the two differ. For each entry DoExecute reads the channel security state and
 * then the credential rules, and compares each value as text with the matching attribute. In
 * normal mode a mismatch is written to the attribute and applied; in watchdog mode it sets the
 * shared state parameter to true instead. EndExecute clears that state parameter after a normal
 * run.
 */
using Ats48PlusSecurityServices.Properties;
using ArchitectureLayer.Services;
using ArchitectureLayer.Architecture;
using RENLAVO.SysDev.Architecture;
using ArchitectureLayer.SecureCommunication;
using Tools.CyberSecurity;
using CommonParameterTemplates;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Collections.Generic;
using ParametersManager.Valorizations.Attributes;
using SecurityState = ArchitectureLayer.SecureCommunication.LoginCredentialInfo.SecurityState;

namespace Ats48PlusSecurityServices.Upload
{
    public class UploadSecurityServices : SynchronousService
    {
        protected readonly IDeviceBrick DeviceBrickInstance;
        private const string ServiceId = "UploadSecurityServices";

        private IAttribute _securityParameterStatePrm;
        /// <summary>
        /// Set on every call from that call's arguments and read again in EndExecute and the
        /// compare helpers; volatile makes each read see the latest write from any thread.
        /// </summary>
        private volatile bool _isWatchDogService;

        public UploadSecurityServices(IDeviceBrick serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            DeviceBrickInstance = serviceOwner;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            bool result = true;
            // Watchdog mode depends only on the type of the second argument, not its value, so
            // passing false also selects it; the monitoring loop passes true.
            _isWatchDogService =
                arguments.Length >= 2 &&
                arguments[1] is bool;
            // Any exception reports false, so callers can tell a failed read from a
            // successful sync.
            try
            {
                if (arguments.Length != 0)
                {
                    // A first argument of any other type, including null, leaves the model
                    // untouched and still reports true.
                    if (arguments[0] is List<CALSecurityPolicyParameters> SecurityParameters)
                    {
                        foreach (var securityParam in SecurityParameters)
                        {
                            if (securityParam == null) continue;
                            CompareSecurityStateModelValueAndApply(securityParam);

                            // When the device gives no rules object for the slot, only the channel
                            // state is compared for that entry.
                            CredentialRules securityRules = GetCredentialRules(securityParam.SlotId);
                            if (securityRules != null)
                            {
                                // Each rule value is turned into text first; for example, a
                                // MinimumLength of 8 becomes "8", which is compared with the
                                // attribute text as it is.
                                CompareCredentialRulesModelValueAndApply(securityParam, securityRules.PolicyMode.ToString(), "PolicyMode");

                                CompareCredentialRulesModelValueAndApply(securityParam, securityRules.PasswordHistory.ToString(), "PasswordHistory");

                                CompareCredentialRulesModelValueAndApply(securityParam, securityRules.SpecialCharacter.ToString(), "SpecialCharacter");

                                CompareCredentialRulesModelValueAndApply(securityParam, securityRules.NumericCharacters.ToString(), "NumericCharacters");

                                CompareCredentialRulesModelValueAndApply(securityParam, securityRules.AlphaCharacters.ToString(), "AlphaCharacters");

                                CompareCredentialRulesModelValueAndApply(securityParam, securityRules.MinimumLength.ToString(), "MinimumLength");
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                result = false;
                return new object[] { result };
            }
            return new object[] { result };
        }

        public override void EndExecute()
        {
            if (!_isWatchDogService)
            {
                // After a normal run the state parameter is set to false, meaning model and device
                // agree; a watchdog run leaves the flag as it set it.
                SetSecurityParameterState(securityParametersInNonSync:false);
            }
            base.EndExecute();
        }

        private SecurityState GetSecurityChannelPolicy(SlotId slotId)
        {
            // None is kept when the reply is missing, empty or of another type, and the caller
            // then counts the slot as not secure.
            var resultStatus = SecurityState.None;

            var deviceResult = Kernel.ServicesManager.ExecuteInternalService(
                "SecureConnectManagerService",
                new object[]{
                        "GetSecureChannelPolicy",
                        slotId
                }
            );

            if (deviceResult != null && deviceResult != null && deviceResult.Length != 0)
            {
                var currentValue = deviceResult[0];

                if (currentValue is SecurityState securityState)
                {
                    resultStatus = securityState;
                }
            }
            return resultStatus;
        }

        private CredentialRules GetCredentialRules(SlotId slotId)
        {
            CredentialRules resultRule = null;

            var deviceResult = Kernel.ServicesManager.ExecuteInternalService(
                "SecureConnectManagerService",
                new object[]
                {
                    "GetSecureUserPolicy",
                    slotId
                }
            );

            if (deviceResult != null && deviceResult != null && deviceResult.Length != 0)
            {
                var currentValue = deviceResult[0];

                if (currentValue is CredentialRules rules)
                {
                    resultRule = rules;
                }
            }
            return resultRule;
        }

        private void CompareSecurityStateModelValueAndApply(
            CALSecurityPolicyParameters securityParameter
        )
        {
            if (securityParameter != null)
            {
                var deviceResponse = GetSecurityChannelPolicy(securityParameter.SlotId);
                // The attribute is compared with Equals against the text of a bool, so a Secure
                // device state matches only "True" and any other state matches only "False".
                var localConfigurationState = securityParameter.GetAttributeValue("SecurityEnabled");

                if (localConfigurationState != null)
                {
                    var localConfigurationStateValue = localConfigurationState;
                    var deviceReponseValue = deviceResponse == SecurityState.Secure;

                    if (!localConfigurationStateValue.Equals(deviceReponseValue.ToString()))
                    {
                        if (!_isWatchDogService)
                        {
                            // The attribute is set and applied at once, so each differing value is
                            // committed on its own.
                            securityParameter.SetAttributeValue("SecurityEnabled", (deviceResponse == SecurityState.Secure).ToString());
                            securityParameter.ApplyAttributeChanges();
                        }
                        else
                        {
                            SetSecurityParameterState(securityParametersInNonSync: true);
                        }
                    }
                }
            }
        }

        private void CompareCredentialRulesModelValueAndApply(
            CALSecurityPolicyParameters securityParameter,
            string deviceValue,
            string attributeId
        )
        {
            if ((securityParameter != null) && !string.IsNullOrEmpty(deviceValue) && !string.IsNullOrEmpty(attributeId))
            {
                var localConfigurationValue = securityParameter.GetAttributeValue(attributeId);

                // A null attribute value is never compared or overwritten, whatever the device
                // reports.
                if (localConfigurationValue != null && !localConfigurationValue.Equals(deviceValue))
                {
                    if (!_isWatchDogService)
                    {
                        securityParameter.SetAttributeValue(attributeId, deviceValue);
                        securityParameter.ApplyAttributeChanges();
                    }
                    else
                    {
                        SetSecurityParameterState(securityParametersInNonSync: true);
                    }
                }
            }
        }

        private void SetSecurityParameterState(bool securityParametersInNonSync)
        {
            var securityParameterStatePrm = SecurityParameterStatePrm;
            // Does nothing when the state attribute could not be found.
            securityParameterStatePrm?.ChangeFrom(this, securityParametersInNonSync, true);
        }

        /// <summary>
        /// Looked up once and cached; while the lookup yields null it is retried on each access, so
        /// the flag starts working once the DeviceConfigStateManagement configuration holds that
        /// parameter.
        /// </summary>
        public IAttribute SecurityParameterStatePrm =>
            _securityParameterStatePrm ??=
            (_securityParameterStatePrm = DeviceBrickInstance?.ParametersManager?.GetModel("DeviceParameters")?.GetConfiguration("DeviceConfigStateManagement")?.GetParameter("SecurityParameterStatePrm")?.GetAttribute("Value")
        );
    }
}
