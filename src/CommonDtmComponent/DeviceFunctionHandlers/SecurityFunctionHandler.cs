/*
 * The Security and change-password menu functions are enabled only while synchronization reads
 * "YES", modification is allowed, and the security policy for the working physical protocol has
 * security on. InitializeObjects finds two security-policy parameters and subscribes both to
 * SecurityPolicyChanged: one for Modbus serial, and one shared by Modbus TCP and EtherNet/IP. A
 * SecurityEnabled change re-evaluates the menu through UpdateSecurityDeviceFunctionMenuState,
 * which picks the policy by comparing the working protocol id with the constants. ReleaseHandler
 * removes both subscriptions before the base release.
 */
using System;
using System.Globalization;
using CommonDtmInterfaces;
using CommonParameterTemplates;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;

namespace CommonDtmComponent.DeviceFunctionHandlers
{
    /// <summary>
    ///     Security menu functions handler.
    /// </summary>
    public class SecurityFunctionHandler : BaseDeviceFunctionsHandler
    {
        #region private members
        /// <summary>
        /// The security policy parameter.
        /// </summary>
        private CALSecurityPolicyParameters _securityPolicyParameterMbsl;
        /// <summary>
        /// This policy is consulted when the working protocol is MbTcpProtocolId or EipProtocolId.
        /// It is null if the parameter was not found or is not of this type.
        /// </summary>
        private CALSecurityPolicyParameters _securityPolicyParameterMbtcp;

        /// <summary>
        /// System device brick interface
        /// </summary>
        private SystemDeviceBrick _systemDeviceBrickInstance;

        /// <summary>
        ///     The EtherNet/IP protocol support
        /// </summary>
        private const string EipProtocolId = "6CD80F51-019D-4E60-AEAC-B10144943B4B";

        /// <summary>
        ///     The Modbus Serial protocol support
        /// </summary>
        private const string MbSerialProtocolId = "59629A40-285F-11DB-A98B-0800200C9A66";

        /// <summary>
        /// Like the other two ids, this is compared against the upper-cased working protocol
        /// string, so the constants must stay in upper case to match.
        /// </summary>
        private const string MbTcpProtocolId = "59629A41-285F-11DB-A98B-0800200C9A66";

        /// <summary>Reference to the Base Function Handler Manager.</summary>
        private readonly IBaseFunctionHandlerManager _baseFunctionHandlerManager;
        #endregion

        #region Constructor

        /// <summary>
        ///     Security function handler constructor.
        /// </summary>
        /// <param name="baseFunctionHandlerManager">Function handler manager.</param>
        public SecurityFunctionHandler(IBaseFunctionHandlerManager baseFunctionHandlerManager)
            : base(baseFunctionHandlerManager)
        {
            _baseFunctionHandlerManager =  baseFunctionHandlerManager;
        }

        #endregion
        /// <summary>
        /// Initialize the handler of the security function.
        /// </summary>
        public override void InitializeHandler()
        {
            try
            {
                base.InitializeHandler();
                SetFunctionList(new System.Collections.Generic.List<string> { "Security", "CALChangePasswordService" });
                // Subscriptions are made after the function list is set. They only register for
                // changes and do not compute an initial menu state.
                InitializeObjects();
            }
#pragma warning disable 168
            catch (System.Exception ex)
#pragma warning restore 168
            {
                System.Diagnostics.Debug.WriteLine("SecurityFunctionHandler.InitializeHandler exception : " + ex.Message);
            }
        }

        /// <summary>
        /// Release the handler through Detaching events that were not detached yet in the handler and finalize the release with the base handler.
        /// </summary>
        public override void ReleaseHandler()
        {
            try
            {
                // Unregister on Mbtcp security policy value changed event.
                if (_securityPolicyParameterMbtcp != null)
                {
                    // Both parameters share the same handler, so each one needs its own removal.
                    _securityPolicyParameterMbtcp.AttributeChanged -= SecurityPolicyChanged;
                }

                // Unregister on Mbsl security policy value changed event.
                if (_securityPolicyParameterMbsl != null)
                {
                    _securityPolicyParameterMbsl.AttributeChanged -= SecurityPolicyChanged;
                }
                base.ReleaseHandler();
            }
#pragma warning disable 168
            catch (System.Exception ex)
#pragma warning restore 168
            {
                System.Diagnostics.Debug.WriteLine("SecurityFunctionHandler.ReleaseHandler exception : " + ex.Message);
            }
        }
        #region Private Methods

        private void SecurityPolicyChanged(object sender, AttributeChangedEventArgs e)
        {
            // Every attribute change on either policy parameter arrives here. Only a
            // SecurityEnabled change while synchronization reads "YES" updates the menu; other
            // changes are ignored.
            if ((SynchronizationAttribute != null) && SynchronizationAttribute.AsString().Equals("YES") && e.AttributeName.Equals("SecurityEnabled"))
            {
                // A missing AllowModification attribute counts as false, which disables the
                // functions.
                UpdateSecurityDeviceFunctionMenuState(AllowModificationAttribute?.AsBoolean() ?? false);
            }
        }


        /// <summary>
        /// Update Security Menu state, if connected
        /// </summary>
        private void UpdateSecurityDeviceFunctionMenuState(bool enable = true)
        {
            if (enable)
            {
                // Upper-casing with the invariant culture lets a lower-case protocol id match the
                // upper-case constants. Any null along the chain leaves currProt null, both tests
                // fail, and the functions are disabled.
                string currProt = _systemDeviceBrickInstance?.protocolsManager?.GetWorkingPhysicalProtocol()?.ToUpper(CultureInfo.InvariantCulture);
                // Example: with the serial protocol and Mbsl security off, this branch is skipped.
                // The next test fails too because the protocol is neither TCP nor EtherNet/IP, so
                // the functions end up disabled.
                if ((currProt?.Equals(MbSerialProtocolId) == true) && (_securityPolicyParameterMbsl?.SecurityEnabled ?? false))
                {
                    EnableFunctions();
                }
                else if (((currProt?.Equals(MbTcpProtocolId) == true) || (currProt?.Equals(EipProtocolId) == true)) && (_securityPolicyParameterMbtcp?.SecurityEnabled ?? false))
                {
                    EnableFunctions();
                }
                else
                {
                    DisableFunctions();
                }
            }
            else
            {
                DisableFunctions();
            }
        }

        private void InitializeObjects()
        {
            _systemDeviceBrickInstance = _baseFunctionHandlerManager.GetSystemDevice() as SystemDeviceBrick;
            // If this configuration is not found, neither policy is subscribed. Nothing in this
            // class then re-evaluates the menu after initialization.
            IConfiguration securityPolicyConfiguration = _baseFunctionHandlerManager.GetDtmDeviceBrick()
                                                            ?.ParametersManager?.GetModel("DeviceParameters")
                                                            .GetConfiguration("SecurityPolicyConfiguration");
            if (securityPolicyConfiguration != null)
            {
                // Register on Mbsl security policy value changed event.
                _securityPolicyParameterMbsl = securityPolicyConfiguration.GetParameter("SecurityPolicyPrmMbSl") as CALSecurityPolicyParameters;
                if (_securityPolicyParameterMbsl != null)
                {
                    _securityPolicyParameterMbsl.AttributeChanged += SecurityPolicyChanged;
                }
                else
                {
                    // Debug.Assert reports only in debug builds. Otherwise the field stays null
                    // and the serial branch treats security as off.
                    System.Diagnostics.Debug.Assert(false, "Security Policy Mbsl Parameters NOT FOUND");
                }

                // Register on Mbtcp security policy value changed event.
                _securityPolicyParameterMbtcp = securityPolicyConfiguration.GetParameter("SecurityPolicyPrmOption") as CALSecurityPolicyParameters;
                if (_securityPolicyParameterMbtcp != null)
                {
                    _securityPolicyParameterMbtcp.AttributeChanged += SecurityPolicyChanged;
                }
                else
                {
                    // As above, a missing parameter leaves the TCP and EtherNet/IP branch reading
                    // security as off.
                    System.Diagnostics.Debug.Assert(false, "Security Policy Mbtcp Parameters NOT FOUND");
                }
            }
        }
        #endregion
    }
}
