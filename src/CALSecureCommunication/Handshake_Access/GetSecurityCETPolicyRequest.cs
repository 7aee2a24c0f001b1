/*
 * Asks the device whether a connection on a channel is allowed and whether login is required,
 * through ModbusSecurityManager.GetSecurityCETPolicy. Execute takes an optional channel UID and
 * turns the manager's code and out flag into a SecurityCETPolicyResult. It returns that result in
 * a one-element array. Native encode and decode return null.
 */
using ArchitectureLayer.Architecture;
using RENLAVO.ProtMgr.Communication;
using QuaveFen;
using Tools.CyberSecurity;

namespace CALSecureCommunication.Handshake_Access
{
    /// <summary>
    /// Check security CET policy request with channel uid
    /// </summary>
    public class GetSecurityCETPolicyRequest : Request
    {
        #region Constants
        private const string RequestId = "GetSecurityCETPolicy";
        #endregion

        #region Fields
        private readonly ModbusSecurityManager.SendRequestCallback _sendCommunicationCallback;
        private readonly ModbusSecurityManager _modbusSecurityManager;
        #endregion
        public GetSecurityCETPolicyRequest(IKernel kernel, Protocol ownerProtocol, ModbusSecurityManager.SendRequestCallback communicationCallback,
            ModbusSecurityManager securityManager) : base(RequestId, ownerProtocol, kernel)
        {
            _sendCommunicationCallback = communicationCallback;
            _modbusSecurityManager = securityManager;
        }

        /// <summary>
        /// Calls the service to be able to GetSecurityCETPolicy 
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public override object[] Execute(params object[] arguments)
        {
            // Null is returned for a null callback and for any manager code other than the two
            // handled below.
            SecurityCETPolicyResult objSecurityCETPolicyResult = null;
            if (_sendCommunicationCallback != null)
            {
                // This default channel UID is used when no argument is given.
                uint channelUid = 0xffffffff;
                if (arguments != null && arguments.Length > 0)
                {
                    // This is an unboxing cast, so the argument must be a boxed uint. A boxed int
                    // or a null argument throws out of Execute, unlike the is-checked parsing in
                    // GetSecurityUserPolicyWithUserNameAndRoleRequest.
                    channelUid = (uint)arguments[0];
                }
                var result = _modbusSecurityManager.GetSecurityCETPolicy(_sendCommunicationCallback, channelUid, out bool loginRequired);

                if (result == ModbusSecurityManager.E_SECURITY_CODE.SECURITY_CODE_OK)
                {
                    // On OK the connection is allowed, and LoginRequired is copied from the
                    // manager's out flag.
                    objSecurityCETPolicyResult = new SecurityCETPolicyResult()
                    {
                        ConnectionAllowed = true,
                        LoginRequired = loginRequired
                    };
                }
                else if(result ==  ModbusSecurityManager.E_SECURITY_CODE.SECURITY_CODE_CONNECTION_NOT_ALLOWED)
                {
                    // A refused connection forces LoginRequired to false, whatever the out flag
                    // held.
                    objSecurityCETPolicyResult = new SecurityCETPolicyResult()
                    {
                        ConnectionAllowed = false,
                        LoginRequired = false
                    };
                }
            }
            return new object[] { objSecurityCETPolicyResult };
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
