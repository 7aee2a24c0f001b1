/*
 * Copies a security-policy parameter object's credential settings into a CredentialRules instance
 * and forwards it to the internal secure connection manager service as a set-user-policy request
 * for the drive slot. The reply is reduced to one boolean, which is true only when the called
 * service returns an array whose first element is true. Missing, null or wrong-typed arguments, a
 * non-boolean reply, or any exception leave the result false.
 */
using System;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.SecureCommunication;
using ArchitectureLayer.Services;
using CommonDtmShared.Common;
using RENLAVO.SysDev.Architecture;
using Tools.CyberSecurity;
using CommonParameterTemplates;
using ParametersManager.Valorizations.Attributes;

namespace CommonDtmServices.AdminTab
{
    public class UpdateSecureUserPolicyService : SynchronousService
    {
        private const string ServiceId = "UpdateSecureUserPolicyService";
        protected readonly DeviceBrick DeviceBrickInstance;
        protected readonly IDeviceBrick SystemDeviceBrick;
        /// <summary>
        /// The owner must implement both IServiceOwner and DeviceBrick, otherwise construction
        /// throws.
        /// </summary>
        public UpdateSecureUserPolicyService(IArchitectureElement serviceOwner)
            : base(ServiceId, (IServiceOwner)serviceOwner)
        {
            DeviceBrickInstance = (DeviceBrick)serviceOwner;
            SystemDeviceBrick = DeviceBrickInstance.GetRootDevice();
        }
        protected override object[] DoExecute(params object[] arguments)
        {
            bool policyUpdateStatus = false;
            try
            {
                // Only the first argument is read; any extra arguments are ignored.
                if (arguments.Length > 0)
                {
                    var policyParameters = arguments[0] as CALSecurityPolicyParameters;
                    if (policyParameters != null)
                    {
                        var credentialRule = new CredentialRules()
                        {
                            PolicyMode = policyParameters.PolicyMode,
                            PasswordHistory = policyParameters.PasswordHistory,
                            SpecialCharacter = policyParameters.SpecialCharacter,
                            NumericCharacters = policyParameters.NumericCharacters,
                            AlphaCharacters = policyParameters.AlphaCharacters,
                            MinimumLength = policyParameters.MinimumLength
                        };
                        // The first array element names the operation for the secure connection
                        // manager, followed by the rules and the target slot.
                        var retVal =  kernel.ServicesManager.ExecuteInternalService("SecureConnectManagerService", new object[] {"SetSecureUserPolicy", credentialRule, SlotId.Slot_Drive });
                        if (retVal != null && retVal.Length > 0 && retVal[0] is bool status)
                        {
                            policyUpdateStatus = status;
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
            return new object[] { policyUpdateStatus};
        }
    }
}
