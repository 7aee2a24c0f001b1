/*
 * Pushes security policy settings from a list of CALSecurityPolicyParameters to the
 * SecureConnectManagerService for each slot. It folds every reply into one boolean result. For
 * each entry it sets the secure channel policy, but only when that service is registered. It then
 * sets the user credential rules built from the same entry. The list is kept in a field, so a
 * later call whose first argument is not such a list reuses the previous one, and with no
 * arguments at all nothing is sent and the result stays true.
 */
using System.Collections.Generic;
using ArchitectureLayer.Services;
using ArchitectureLayer.SecureCommunication;
using CommonParameterTemplates;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using Tools.CyberSecurity;

namespace AtsBasicSecurityServices.Download
{
    public class DownloadSecurityServices:SynchronousService
    {
        private const string ServiceId = "DownloadSecurityServices";

        private List<CALSecurityPolicyParameters> SecurityParameters;
        protected readonly IDeviceBrick DeviceBrickInstance;

        #region Constructors
        public DownloadSecurityServices(IDeviceBrick serviceOwner) : base(ServiceId, serviceOwner)
        {
            DeviceBrickInstance = serviceOwner;
        }
        #endregion

        #region Overriding methods

        protected override object[] DoExecute(params object[] arguments)
        {
            // Starts true and is and-ed with each reply, so one false or unreadable reply makes
            // the whole call return false.
            bool result = true;
            try
            {
                if (arguments != null && arguments.Length != 0)
                {
                    if (arguments[0] is List<CALSecurityPolicyParameters>)
                        SecurityParameters = arguments[0] as List<CALSecurityPolicyParameters>;

                    if (SecurityParameters != null)
                        foreach (var param in SecurityParameters)
                        {
                            if (kernel.ServicesManager.SynchronousServiceRegistered("SecureConnectManagerService"))
                            {
                                var inputSecurityPolicyState = param.SecurityEnabled;
                                var loadSecureChannel = kernel.ServicesManager.ExecuteInternalService(
                                    "SecureConnectManagerService",
                                    "SetSecureChannelPolicy", inputSecurityPolicyState, param.SlotId);
                                
                                // A missing, empty or non-boolean reply counts as failure.
                                bool tempResult = false;
                                if (loadSecureChannel != null && loadSecureChannel.Length != 0)
                                {
                                    var resSecureChannel = loadSecureChannel[0];
                                    if (resSecureChannel is bool securityPolicyResult)
                                    {
                                        tempResult = securityPolicyResult;
                                    }
                                }
                                result &= tempResult;
                            }
                            // The credential rules copy six fields from the entry and are sent for
                            // the slot whether or not the channel step ran.
                            CredentialRules credentialRules = new CredentialRules();
                            credentialRules.PolicyMode = param.PolicyMode;
                            credentialRules.PasswordHistory = param.PasswordHistory;
                            credentialRules.SpecialCharacter = param.SpecialCharacter;
                            credentialRules.NumericCharacters = param.NumericCharacters;
                            credentialRules.AlphaCharacters = param.AlphaCharacters;
                            credentialRules.MinimumLength = param.MinimumLength;

                            var load = kernel.ServicesManager.ExecuteInternalService(
                                "SecureConnectManagerService",
                                "SetSecureUserPolicy", credentialRules, param.SlotId);
                            bool tempResult2 = false;
                            // Once result is already false, the reply is not read and tempResult2
                            // stays false; for example, a failed channel reply on the first slot
                            // makes every later slot's user-policy step count as false too.
                            if (result && load != null && load.Length != 0)
                            {
                                var res = load[0];
                                if (res is bool securityPolicyResult)
                                {
                                    tempResult2 = securityPolicyResult;
                                }
                            }
                            result &= tempResult2;
                        }
                }
            }
            catch
            {
                result = false;
            }
            // Returns false through a reply check or an exception.
            return new object[] { result };
        }
        #endregion Overriding methods
    }
}
