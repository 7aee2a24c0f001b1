/*
 * Sends a security channel policy to a Modbus device. Execute reads an authorization flag and an
 * optional channel id from its arguments and passes them, with the stored send callback, to
 * ModbusSecurityManager.SetSecurityChannelPolicy. It returns a one-element boolean array that is
 * true only when the returned code is OK.
 */
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using RENLAVO.ProtMgr.Communication;
using QuaveFen;

namespace CALSecureCommunication.Handshake_Access
{
    /// <summary>
    /// Set the security channel policy for Secure Client Access.
    /// </summary>
    [WriteOperation]
    public class SetSecurityChannelPolicyRequest : RENLAVO.ProtMgr.Communication.Request
    {
        #region Constant

        /// <summary>
        /// The _request identifier
        /// </summary>
        private const string RequestId = "SetSecurityChannelPolicy";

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
        public SetSecurityChannelPolicyRequest(IKernel kernel, Protocol ownerProtocol, ModbusSecurityManager.SendRequestCallback communicationCallback, ModbusSecurityManager securityManager) : base(RequestId, ownerProtocol, kernel)
        {
             this._sendCommunicationCallback = communicationCallback;
             this._modbusSecurityManager = securityManager;
        }

        public override object[] Execute(params object[] arguments)
        {
            bool sendResult = false;

            if (this._sendCommunicationCallback != null)
            {
                // Stays uint.MaxValue when the second argument is absent or null.
                uint channelId = uint.MaxValue;
                if (arguments != null && arguments.Length >= 1 && arguments[0] != null)
                {
                    // Unboxing cast: the first argument must be a boxed bool, otherwise
                    // InvalidCastException is thrown, and Execute does not catch it.
                    bool isAuthorized = (bool)arguments[0];
                    if (arguments.Length > 1 && arguments[1] != null)
                    {
                        // Must be a boxed uint exactly; a boxed int such as 3 throws instead of
                        // converting.
                        channelId = (uint)arguments[1];
                    }

                    var modbusResult =
                        this._modbusSecurityManager.SetSecurityChannelPolicy(this._sendCommunicationCallback,
                                                                             channelId,
                                                                             isAuthorized);
                    if (modbusResult == ModbusSecurityManager.E_SECURITY_CODE.OK)
                    {
                        sendResult = true;
                    }
                }
            }

            // Example: arguments { true } send channel uint.MaxValue with isAuthorized true and
            // yield { true } only on an OK code.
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
