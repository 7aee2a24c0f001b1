/*
 * Pushes a password and PIN credential policy to a Modbus device. Execute takes a CredentialRules
 * object from the first argument, narrows each of its fields to a byte and adds an optional
 * channel id. It then calls ModbusSecurityManager.SetSecurityUserPolicy through the stored send
 * callback and returns a one-element boolean array that is true only on an OK code.
 */
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using RENLAVO.ProtMgr.Communication;
using QuaveFen;
using Tools.CyberSecurity;

namespace CALSecureCommunication.Handshake_Access
{
    /// <summary>
    /// Set the security user policy for Secure Client Access.
    /// </summary>
    [WriteOperation]
    public class SetSecurityUserPolicyRequest : RENLAVO.ProtMgr.Communication.Request
    {
        #region Constant

        /// <summary>
        /// The _request identifier
        /// </summary>
        private const string RequestId = "SetSecurityUserPolicy";

        #endregion Constant

        #region Members

        /// <summary>
        /// The Send/Receive callback
        /// </summary>
        private readonly ModbusSecurityManager.SendRequestCallback _sendCommunicationCallback;

        /// <summary>
        /// The Modbus security manager
        /// </summary>
        private readonly ModbusSecurityManager _modbusSecurityManager;

        #endregion Members

        /// <summary>
        /// Stores the callback and manager as given; a null callback makes Execute return false
        /// without calling the manager.
        /// </summary>
        public SetSecurityUserPolicyRequest(IKernel kernel, Protocol ownerProtocol, ModbusSecurityManager.SendRequestCallback communicationCallback, ModbusSecurityManager securityManager) : base(RequestId, ownerProtocol, kernel)
        {
             this._sendCommunicationCallback = communicationCallback;
             this._modbusSecurityManager = securityManager;
        }

        public override object[] Execute(params object[] arguments)
        {
            bool sendResult = false;

            if (this._sendCommunicationCallback != null)
            {
                uint channelId = uint.MaxValue;
                if( arguments != null && arguments.Length >= 1 && arguments[0] != null )
                {
                    // The 'as' cast turns a first argument of another type into null, so Execute
                    // returns false instead of throwing.
                    var credentialRules = arguments[0] as CredentialRules;

                    if (credentialRules != null)
                    {
                        // Each (byte) cast keeps only the low 8 bits unless the build enables
                        // overflow checking; for example, a MinimumLength of 300 would be sent as
                        // 44.
                        byte policyMode = (byte)credentialRules.PolicyMode;
                        byte historyCount= (byte)credentialRules.PasswordHistory;
                        byte specialCharacter= (byte)credentialRules.SpecialCharacter;
                        byte numericCharacter = (byte)credentialRules.NumericCharacters;
                        byte alphaCharacter = (byte)credentialRules.AlphaCharacters;
                        byte minimumLength = (byte)credentialRules.MinimumLength;
                        byte pinPolicyMode = (byte)credentialRules.PinPolicyMode;
                        byte pinNumericCharacter= (byte)credentialRules.PinMinimumNumericCharacter;
                        byte applyPolicyEnum= (byte)credentialRules.ApplyPolicy;
                        byte pinActivated = (byte)credentialRules.PinActivated;
                        // The channel is read only after the rules are accepted; it must be a
                        // boxed uint, and it stays uint.MaxValue when absent or null.
                        if (arguments.Length > 1 && arguments[1] != null)
                        {
                            channelId = (uint)arguments[1];
                        }

                        // The argument order differs from the reads above: apply-policy comes
                        // first, then policy mode, history, special, numeric, alpha, minimum
                        // length, PIN mode, PIN numeric and PIN activated. Any change must keep
                        // this order in line with the manager's parameter list.
                        if (this._modbusSecurityManager.SetSecurityUserPolicy(this._sendCommunicationCallback,
                                                                              channelId,
                                                                              applyPolicyEnum, policyMode, historyCount,specialCharacter,numericCharacter,
                                                                              alphaCharacter,minimumLength, pinPolicyMode,pinNumericCharacter,pinActivated) ==
                            ModbusSecurityManager.E_SECURITY_CODE.OK)
                        {
                            sendResult = true;
                        }
                    }
                }
            }

            // False when the callback is null, the first argument is missing or not
            // CredentialRules, or the manager returns a code other than OK.
            return new object[] { sendResult };
        }

        /// <summary>
        /// No native bytes are produced, because Execute sends the request through the callback.
        /// </summary>
        public override byte[] EncodeInNativeFormat(params object[] arguments)
        {
            return null;
        }

        public override object[] DecodeFromNativeFormat(byte[] response)
        {
            return null;
        }
    }
}
