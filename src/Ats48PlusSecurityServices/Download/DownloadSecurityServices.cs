/*
 * Pushes a list of security policy entries to the device through the internal
 * SecureConnectManagerService and reports one bool that says whether the calls succeeded.
 * DoExecute takes the list as its first argument and keeps it in a field. For each entry it sends
 * the channel policy (security on or off), then the credential rules for that entry's slot. Each
 * bool reply is combined into one result with AND, replies of any other type leave the result
 * unchanged, and any exception turns it into false.
 */
using Ats48PlusSecurityServices.Properties;
using ArchitectureLayer.Services;
using ArchitectureLayer.Architecture;
using RENLAVO.SysDev.Architecture;
using ArchitectureLayer.SecureCommunication;
using Tools.CyberSecurity;
using CommonParameterTemplates;
using Ats48PlusParameterManager;
using ParametersManager.Architecture;
using System;
using System.Collections.Generic;

namespace Ats48PlusSecurityServices.Download
{
    public class DownloadSecurityServices : SynchronousService
    {
        private const string ServiceId = "DownloadSecurityServices";
        /// <summary>
        /// Kept between calls: if a later call's first argument is not such a list, the list stored
        /// by the earlier call is used again.
        /// </summary>
        private List<CALSecurityPolicyParameters> SecurityParameters;
        protected readonly IDeviceBrick DeviceBrickInstance;

        public DownloadSecurityServices(IDeviceBrick serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            DeviceBrickInstance = serviceOwner;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            // Starts true, so null or empty arguments and an empty list all report success; for
            // example, replies of true, true and false for three slots end as false.
            bool result = true;
            try
            {
                if (arguments != null && arguments.Length != 0)
                {
                    if (arguments[0] is List<CALSecurityPolicyParameters>)
                    {
                        SecurityParameters = arguments[0] as List<CALSecurityPolicyParameters>;
                    }

                    if (SecurityParameters != null)
                    {
                        foreach (var SecurityParam in SecurityParameters)
                        {
                            // The channel policy step is skipped when the service is not
                            // registered, but the user policy step below still runs for that
                            // entry.
                            if (Kernel.ServicesManager.SynchronousServiceRegistered("SecureConnectManagerService"))
                            {
                                bool securityStatus = SecurityParam.SecurityEnabled;
                                var deviceResult = Kernel.ServicesManager.ExecuteInternalService(
                                    "SecureConnectManagerService",
                                    new object[]{
                                        "SetSecureChannelPolicy",
                                        securityStatus,
                                        SecurityParam.SlotId
                                    }
                                );

                                if (deviceResult != null && deviceResult != null && deviceResult.Length != 0)
                                {
                                    var currentValue = deviceResult[0];

                                    if (currentValue is bool channelResult)
                                    {
                                        result = result && channelResult;
                                    }
                                }
                            }

                            // Copies the six rule values from the entry into the rules object sent
                            // to the device service, paired with the same SlotId.
                            var modelRules = new CredentialRules
                            {
                                PolicyMode = SecurityParam.PolicyMode,
                                PasswordHistory = SecurityParam.PasswordHistory,
                                SpecialCharacter = SecurityParam.SpecialCharacter,
                                NumericCharacters = SecurityParam.NumericCharacters,
                                AlphaCharacters = SecurityParam.AlphaCharacters,
                                MinimumLength = SecurityParam.MinimumLength
                            };

                            var deviceUserResult = Kernel.ServicesManager.ExecuteInternalService(
                                "SecureConnectManagerService",
                                new object[]{
                                        "SetSecureUserPolicy",
                                        modelRules,
                                        SecurityParam.SlotId
                                });

                            // Once result is false the user policy reply is not read, since AND
                            // could not turn the result back to true.
                            if (result && deviceUserResult != null && deviceUserResult.Length != 0)
                            {
                                var currentValue = deviceUserResult[0];

                                if (currentValue is bool renderResult)
                                {
                                    result = result && renderResult;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception reports false for the whole batch, even when calls for earlier
                // entries had already returned true.
                result = false;
            }
            return new object[] { result };
        }
    }
}
