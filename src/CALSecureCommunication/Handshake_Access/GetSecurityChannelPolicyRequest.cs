/*
 * Reads whether a channel runs in secured mode, through
 * ModbusSecurityManager.GetSecurityChannelPolicy. Execute takes an optional channel UID and
 * returns a one-element array holding a LoginCredentialInfo.SecurityState. Native encode and
 * decode return null.
 */
using ArchitectureLayer.Architecture;
using ArchitectureLayer.SecureCommunication;
using RENLAVO.ProtMgr.Communication;
using QuaveFen;

namespace CALSecureCommunication.Handshake_Access
{
    /// <summary>
    /// Checks channel security policy.
    /// </summary>
    public class GetSecurityChannelPolicyRequest : Request
    {
        #region Constants
        private const string RequestId = "GetSecurityChannelPolicy";
        #endregion

        #region Fields
        private readonly ModbusSecurityManager.SendRequestCallback _sendCommunicationCallback;
        private readonly ModbusSecurityManager _modbusSecurityManager;
        #endregion
        public GetSecurityChannelPolicyRequest(IKernel kernel, Protocol ownerProtocol, ModbusSecurityManager.SendRequestCallback communicationCallback,
            ModbusSecurityManager securityManager) : base(RequestId, ownerProtocol, kernel)
        {
            _sendCommunicationCallback = communicationCallback;
            _modbusSecurityManager = securityManager;
        }

        /// <summary>
        /// Calls the service to be able to GetSecurityChannelPolicy 
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public override object[] Execute(params object[] arguments)
        {
            // NOT_SUPPORTED is kept when the callback is null or the manager returns any code
            // other than OK. A caller cannot tell that value apart from a real lack of support.
            LoginCredentialInfo.SecurityState channelModeState = LoginCredentialInfo.SecurityState.NOT_SUPPORTED;
            if (_sendCommunicationCallback != null)
            {
                // Uses the same default and the same unboxing rule as the CET policy request, so a
                // given argument must be a boxed uint or Execute throws.
                uint channelUid = 0xffffffff;
                if (arguments != null && arguments.Length > 0)
                {
                    channelUid = (uint)arguments[0];
                }
                var result = _modbusSecurityManager.GetSecurityChannelPolicy(_sendCommunicationCallback, channelUid, out bool isSecured);

                if (result == ModbusSecurityManager.E_SECURITY_CODE.SECURITY_CODE_OK)
                {
                    // Maps the out flag: true gives Enabled and false gives Disabled.
                    channelModeState = (isSecured == true) ? LoginCredentialInfo.SecurityState.Enabled : LoginCredentialInfo.SecurityState.Disabled;
                }
            }
            return new object[] { channelModeState };
        }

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
