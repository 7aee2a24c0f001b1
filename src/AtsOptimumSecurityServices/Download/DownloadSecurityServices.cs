/*
 * Applies a list of security policy parameters to the device through the internal service
 * SecureConnectManagerService, which is the opposite direction to UploadSecurityServices, which
 * reads device values back into the model. For each entry it sets the secure channel policy from
 * SecurityEnabled and the user password policy from the credential fields, both keyed by SlotId.
 * Every result is folded into one bool, returned in a single-element array.
 */
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace AtsOptimumSecurityServices.Download
{
    using System;
    using CommonParameterTemplates;
    using System.Collections.Generic;
    using Tools.CyberSecurity;

    public class DownloadSecurityServices : SynchronousService
    {
        /// <summary>
        /// This list is kept between calls. When arguments[0] is not a
        /// List&lt;CALSecurityPolicyParameters&gt;, the list from an earlier call is applied again.
        /// Before any list has arrived it is null and nothing runs.
        /// </summary>
        List<CALSecurityPolicyParameters> SecurityParameters;
        protected readonly IDeviceBrick DeviceBrickInstance;

        public DownloadSecurityServices(IDeviceBrick serviceOwner) : base("DownloadSecurityServices", serviceOwner)
        {
            DeviceBrickInstance = serviceOwner;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            bool retValue = true;

            try
            {
                // Null or empty arguments skip all work and return true.
                if (arguments != null && arguments.Length != 0)
                {
                    if (arguments[0] is List<CALSecurityPolicyParameters>)
                    {
                        SecurityParameters = arguments[0] as List<CALSecurityPolicyParameters>;
                    }

                    if (SecurityParameters != null)
                    {
                        foreach (CALSecurityPolicyParameters securityParameter in SecurityParameters)
                        {
                            // The registration check guards only the channel policy call; the user
                            // policy call below runs for each entry either way.
                            if (Kernel.ServicesManager.SynchronousServiceRegistered("SecureConnectManagerService"))
                            {
                                var changeSecurityChannelPolicy = Kernel.ServicesManager.ExecuteInternalService("SecureConnectManagerService", "SetSecureChannelPolicy", securityParameter.SecurityEnabled, securityParameter.SlotId);
                                // A step counts as success only when the service returns a
                                // non-empty array whose first element is the bool true; a null,
                                // empty or non-bool result counts as false.
                                var retChangeSecurityChannelPolicy = (changeSecurityChannelPolicy is {Length: > 0} && changeSecurityChannelPolicy[0] is bool result)
                                                                        && result;
                                retValue = retValue && retChangeSecurityChannelPolicy;
                            }

                            var credentialRules = new CredentialRules
                            {
                                PolicyMode          = securityParameter.PolicyMode,
                                PasswordHistory     = securityParameter.PasswordHistory,
                                SpecialCharacter    = securityParameter.SpecialCharacter,
                                NumericCharacters   = securityParameter.NumericCharacters,
                                AlphaCharacters     = securityParameter.AlphaCharacters,
                                MinimumLength       = securityParameter.MinimumLength
                            };
                            var setSecureUserPolicy = Kernel.ServicesManager.ExecuteInternalService("SecureConnectManagerService", "SetSecureUserPolicy", credentialRules, securityParameter.SlotId);
                            // This includes retValue, so once any earlier step has failed, every
                            // later step also reports false, although its service calls still run.
                            var retSetSecureUserPolicy = (retValue && (setSecureUserPolicy is { Length: > 0 } && setSecureUserPolicy[0] is bool userPolicyResult))
                                                            && userPolicyResult;
                            retValue = retValue && retSetSecureUserPolicy;
                        }
                    }                   
                }
            }
            catch (Exception)
            {
                //ignored
                retValue = false;
            }
            
            // A single false for the whole batch; which slot or step failed is not reported, and
            // an exception gives false.
            return new object[] { retValue };
        }
    }
}
