/*
 * Enables the security and change-password functions only when modification is allowed, the device
 * is synchronized, and security is enabled in the policy parameter that matches the working
 * physical protocol. InitializeHandler finds the system device brick and two security policy
 * parameters, then subscribes to their attribute changes. Allow-modification, synchronization and
 * policy changes all end in UpdateSecurityDeviceFunctionMenuState, which picks the policy by
 * protocol id. An unknown protocol keeps both functions disabled.
 */
using System;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using CommonParameterTemplates;
using RENLAVO.SysDev.Architecture;
using System.Globalization;

namespace Ats48PlusParameterManager.FunctionHandlers
{
    public class SecurityFunctionHandler : DeviceFunctionsHandler
    {
        /// <summary>
        /// Policy that applies when the working protocol matches mbSerialProtocolId.
        /// </summary>
        private CALSecurityPolicyParameters _securityPolicyParameterMbsl;
        /// <summary>
        /// Policy that applies when the working protocol matches mbTcpProtocolId or eipProtocolId.
        /// </summary>
        private CALSecurityPolicyParameters _securityPolicyParameterMbtcp;
        private SystemDeviceBrick _systemDeviceBrickInstance;
        private const string SecurityService = "Security";
        private const string ChangePasswordService = "CALChangePasswordService";
        /// <summary>
        /// The ids are stored in upper case because the working protocol is upper-cased with the
        /// invariant culture before the exact comparison.
        /// </summary>
        private string mbSerialProtocolId = "59629A40-285F-11DB-A98B-0800200C9A66";
        private string mbTcpProtocolId = "59629A41-285F-11DB-A98B-0800200C9A66";
        private string eipProtocolId = "6CD80F51-019D-4E60-AEAC-B10144943B4B";

        public SecurityFunctionHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {
        }

        public override void InitializeHandler()
        {
            // Everything runs in one try block, so an exception at any step ends setup silently
            // and the remaining lookups and subscriptions are skipped.
            try
            {
                base.InitializeHandler();
                _systemDeviceBrickInstance = GetSystemDevice() as SystemDeviceBrick;
                var configuration = GetDtmDeviceBrick()?.ParametersManager?.GetModel("DeviceParameters").GetConfiguration("SecurityPolicyConfiguration");
                if (configuration != null)
                {
                    _securityPolicyParameterMbsl = configuration.GetParameter("SecurityPolicyPrmMbSl") as CALSecurityPolicyParameters;
                    if (_securityPolicyParameterMbsl != null)
                    {
                        _securityPolicyParameterMbsl.AttributeChanged += SecurityPolicyChanged;
                    }
                    _securityPolicyParameterMbtcp = configuration.GetParameter("SecurityPolicyPrmOption") as CALSecurityPolicyParameters;
                    if (_securityPolicyParameterMbtcp != null)
                    {
                        _securityPolicyParameterMbtcp.AttributeChanged += SecurityPolicyChanged;
                    }
                }
            }
            catch (Exception)
            {
                //No need to handle
            }
        }

        public override void ReleaseHandler()
        {
            try
            {
                if (_securityPolicyParameterMbtcp != null)
                {
                    _securityPolicyParameterMbtcp.AttributeChanged -= SecurityPolicyChanged;
                }
                if (_securityPolicyParameterMbsl != null)
                {
                    _securityPolicyParameterMbsl.AttributeChanged -= SecurityPolicyChanged;
                }
                base.ReleaseHandler();
            }
            catch (Exception)
            {
                //No need to handle
            }
        }

        protected override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
            // Asks for enabling only when modification is allowed and the synchronized value is
            // exactly "YES".
            UpdateSecurityDeviceFunctionMenuState(isAllowModification && SynchronizationAttribute.AsString().Equals("YES"));
        }

        protected override void UpdateFunctionsOnSynchronization(bool isOnline)
        {
            // A null allow-modification attribute counts as not allowed.
            UpdateSecurityDeviceFunctionMenuState(isOnline && (AllowModificationAttribute?.AsBoolean() ?? false));
        }
        private void SecurityPolicyChanged(object sender, AttributeChangedEventArgs e)
        {
            // Reacts only to the SecurityEnabled attribute, and only while synchronized; changes
            // to other policy attributes, or changes while offline, leave the menu as it is.
            if ((SynchronizationAttribute != null) && SynchronizationAttribute.AsString().Equals("YES") && e.AttributeName.Equals("SecurityEnabled"))
            {
                UpdateSecurityDeviceFunctionMenuState(AllowModificationAttribute?.AsBoolean() ?? false);
            }
        }
        private void UpdateSecurityDeviceFunctionMenuState(bool enable = true)
        {
            // Example: enable is true and the working protocol comes back as the mbTcpProtocolId
            // text in lower case. ToUpper makes it match, so the result follows
            // _securityPolicyParameterMbtcp.SecurityEnabled. A missing policy parameter counts as
            // false and disables both functions.
            string[] FunctionIds = new[] { SecurityService, ChangePasswordService };
            if (enable)
            {
                var protocol = _systemDeviceBrickInstance?.protocolsManager?.GetWorkingPhysicalProtocol()?.ToUpper(CultureInfo.InvariantCulture);
                if (protocol?.Equals(mbSerialProtocolId) == true)
                {
                    if (_securityPolicyParameterMbsl?.SecurityEnabled ?? false)
                    {
                        EnableFunctions(FunctionIds);
                    }
                    else
                    {
                        DisableFunctions(FunctionIds);
                    }
                }
                else if ((protocol?.Equals(mbTcpProtocolId)) == true || (protocol?.Equals(eipProtocolId)) == true)
                {
                    if (_securityPolicyParameterMbtcp?.SecurityEnabled ?? false)
                    {
                        EnableFunctions(FunctionIds);
                    }
                    else
                    {
                        DisableFunctions(FunctionIds);
                    }
                }
                else
                {
                    DisableFunctions(FunctionIds);
                }
            }
            else
            {
                DisableFunctions(FunctionIds);
            }
        }
    }
}
