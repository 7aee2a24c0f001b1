/*
 * Reads the current secure channel state and user credential rules for each slot from the
 * SecureConnectManagerService and compares them with the values held in the matching
 * CALSecurityPolicyParameters. In normal mode any difference is written back into the parameter
 * model and the shared state parameter is set to false. In watchdog mode, chosen by passing a
 * boolean second argument, the model is left unchanged. In that mode a channel-state difference
 * sets the state parameter to true, and credential differences are not reported. EndExecute clears
 * the state parameter only when the last run was not in watchdog mode.
 */
using System;
using System.Collections.Generic;
using ArchitectureLayer.SecureCommunication;
using ArchitectureLayer.Services;
using CommonParameterTemplates;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using Tools.CyberSecurity;

using SecurityState = ArchitectureLayer.SecureCommunication.LoginCredentialInfo.SecurityState;

namespace AtsBasicSecurityServices.Upload
{
    public class UploadSecurityServices : SynchronousService
    {
        #region Instance variables
        private const string ServiceId = "UploadSecurityServices";
        /// <summary>
        /// Set at the start of each DoExecute and read by the compare methods and by EndExecute, so
        /// the mode of the latest run decides EndExecute's behaviour.
        /// </summary>
        private volatile bool _isWatchDogService = false;
        private IAttribute _securityParameterStatePrm;
        protected readonly IDeviceBrick DeviceBrickInstance;
        private ParametersManagerBrick _environmentPm;
        private IAttribute IsStatusBarUserManagementVisible;
        private string _showStatusBarUserManagementVisibilityAttribute = "MDL#Environment|CFG#ShowStatusBarUserManagement|ATB#ShouldShowStatusBarUserManagement";

        #endregion

        #region Constructors
        public UploadSecurityServices(IDeviceBrick serviceOwner) : base(ServiceId, serviceOwner)
        {
            DeviceBrickInstance = serviceOwner;
            // The parameter model is found by joining the kernel's domain id to a fixed element
            // path; any null along the chain leaves _environmentPm null and the visibility
            // attribute null too.
            _environmentPm = DeviceBrickInstance?.Kernel?.ElementsProvider
                ?.GetElement<ParametersManagerBrick>
                (DeviceBrickInstance?.Kernel?.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
            IsStatusBarUserManagementVisible = _environmentPm?.GetElement(_showStatusBarUserManagementVisibilityAttribute) as IAttribute;
        }
        #endregion

        #region Overriding methods

        public override void EndExecute()
        {
            try
            {
                if (!_isWatchDogService)
                    SetSecurityParameterState(false);

                base.EndExecute();
            }
            catch (Exception)
            {
                // ignored
            }
        }

        #endregion Overriding methods

        #region Private methods

        public IAttribute SecurityParameterStatePrm
        {
            get
            {
                // Resolved on first use and cached; if any step of the lookup returns null the
                // field stays null and the lookup is retried on the next access.
                if (_securityParameterStatePrm == null)
                {
                    var dp = DeviceBrickInstance?.ParametersManager?.GetModel("DeviceParameters");
                    IConfiguration b = dp?.GetConfiguration("DeviceConfigStateManagement");
                    _securityParameterStatePrm = b?.GetParameter("SecurityParameterStatePrm")?.GetAttribute("Value");
                }

                return _securityParameterStatePrm;
            }
        }
        protected override object[] DoExecute(params object[] arguments)
        {
            // Only the type of the second argument matters: false passed as a bool still selects
            // watchdog mode.
            _isWatchDogService = (arguments.Length >= 2) && (arguments[1] is bool);
            // The result is true when the argument list is missing, and false when the loop
            // throws.
            object[] results = {true};

            try
            {
                if (arguments.Length != 0)
                {
                    var securityPolicyParametersList  = arguments[0] as List<CALSecurityPolicyParameters> ;
                    if (securityPolicyParametersList != null)
                        foreach (var securityParameter in securityPolicyParametersList)
                        {
                            // Null entries, such as ids the monitoring service could not resolve,
                            // are skipped.
                            if (securityParameter == null) continue;
                            CompareSecurityStateModelValueAndApply(securityParameter);
                            // When the device returns no credential rules for the slot, the
                            // credential checks are skipped, but the channel check above has
                            // already run.
                            CredentialRules credentialRules = GetCredentialRules(securityParameter.SlotId);
                            if (credentialRules != null)
                            {
                                // Each device value is turned into a string with ToString and
                                // compared with the model attribute of the same name; for example,
                                // a MinimumLength of 8 on the device is compared with the model
                                // string "8".
                                CompareCredentialRulesModelValueAndApply(securityParameter, credentialRules.PolicyMode.ToString(), nameof(credentialRules.PolicyMode));
                                CompareCredentialRulesModelValueAndApply(securityParameter, credentialRules.PasswordHistory.ToString(), nameof(credentialRules.PasswordHistory));
                                CompareCredentialRulesModelValueAndApply(securityParameter, credentialRules.SpecialCharacter.ToString(), nameof(credentialRules.SpecialCharacter));
                                CompareCredentialRulesModelValueAndApply(securityParameter, credentialRules.NumericCharacters.ToString(), nameof(credentialRules.NumericCharacters));
                                CompareCredentialRulesModelValueAndApply(securityParameter, credentialRules.AlphaCharacters.ToString(), nameof(credentialRules.AlphaCharacters));
                                CompareCredentialRulesModelValueAndApply(securityParameter, credentialRules.MinimumLength.ToString(), nameof(credentialRules.MinimumLength));
                            }
                        }
                }
            }
            catch
            {
                results[0] = false;
            }

            return results;
        }

        private SecurityState GetSecurityChannelPolicy(SlotId slotId)
        {
            // Defaults to NotApplicable when the reply is missing, empty or of another type; the
            // caller treats that the same as any non-enabled state.
            SecurityState securityChannel = SecurityState.NotApplicable;
            var load = kernel.ServicesManager.ExecuteInternalService("SecureConnectManagerService", "GetSecureChannelPolicy", slotId);
            if (load != null && load != null && load.Length != 0)
            {
                var res = load[0];
                if (res is SecurityState securityState)
                    securityChannel = securityState;
            }
            return securityChannel;
        }
        private CredentialRules GetCredentialRules(SlotId slotId)
        {
            CredentialRules credentialRules = null;
            var load = kernel.ServicesManager.ExecuteInternalService("SecureConnectManagerService", "GetSecureUserPolicy", slotId);
            if (load != null && load != null && load.Length != 0)
            {
                if(load[0] is CredentialRules credentialRulesResult)
                    credentialRules = credentialRulesResult;
            }
            return credentialRules;
        }

        private void CompareSecurityStateModelValueAndApply(CALSecurityPolicyParameters securityParameter)
        {
            if (securityParameter == null ) return;
            var securityChannelState = GetSecurityChannelPolicy(securityParameter.SlotId);

            // The model stores the flag as a string, and the device state becomes "True" only for
            // Enabled and "False" otherwise; the comparison is case-sensitive, so a model value of
            // "true" counts as a difference.
            string securityModelPolicy = securityParameter.GetAttributeValue("SecurityEnabled");
            if (securityModelPolicy != null)
            {
                if (!securityModelPolicy.Equals((securityChannelState == SecurityState.Enabled).ToString()))
                {
                    if (!_isWatchDogService)
                    {
                        // The model is brought in line with the device, and the state parameter is
                        // then cleared to mark them as in sync.
                        securityParameter.SetAttributeValue("SecurityEnabled", (securityChannelState == SecurityState.Enabled).ToString());
                        securityParameter.ApplyAttributeChanges();
                        SetSecurityParameterState(false);
                    }
                    else
                        SetSecurityParameterState(true);
                }
            }
        }
        private void CompareCredentialRulesModelValueAndApply(CALSecurityPolicyParameters securityParameter, string deviceValue, string attributeId)
        {
            if (securityParameter == null || string.IsNullOrEmpty(deviceValue) || string.IsNullOrEmpty(attributeId)) return;
            var securityModelPolicy = securityParameter.GetAttributeValue(attributeId);
            if (securityModelPolicy != null)
            {
                // In watchdog mode a differing credential value is ignored; it is neither written
                // nor flagged.
                if (!securityModelPolicy.Equals(deviceValue) && !_isWatchDogService)
                {
                    securityParameter.SetAttributeValue(attributeId, deviceValue);
                    securityParameter.ApplyAttributeChanges();
                    SetSecurityParameterState(false);
                }
            }
        }
        private void SetSecurityParameterState(bool securityParametersInNonSync)
        {
            // Does nothing when the state parameter could not be resolved.
            SecurityParameterStatePrm?.ChangeFrom(this, securityParametersInNonSync, true);
        }
        #endregion Private methods
    }
}
