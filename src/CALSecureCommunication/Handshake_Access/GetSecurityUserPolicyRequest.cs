/*
 * Fetches user policy data for one channel by delegating to a GetSecurityUserPolicyHandler built
 * from the callback and manager. All five of the handler's flags are passed as false. Execute
 * returns a one-element array holding whatever the handler returns.
 */
using ArchitectureLayer.Architecture;
using RENLAVO.ProtMgr.Communication;
using QuaveFen;

namespace CALSecureCommunication.Handshake_Access
{
    /// <summary>
    /// GetSecurityUserPolicy request to get all user policies.
    /// </summary>
    public class GetSecurityUserPolicyRequest : Request
    {
        #region Constants
        private const string RequestId = "GetSecurityUserPolicy";
        #endregion

        #region Fields
        /// <summary>
        /// Created once, in the constructor, and reused by every Execute call on this request.
        /// </summary>
        private readonly GetSecurityUserPolicyHandler _getSecurityUserPolicyHandler;
        #endregion
        public GetSecurityUserPolicyRequest(IKernel kernel, Protocol ownerProtocol, ModbusSecurityManager.SendRequestCallback communicationCallback,
            ModbusSecurityManager securityManager) : base(RequestId, ownerProtocol, kernel)
        {
            _getSecurityUserPolicyHandler = new GetSecurityUserPolicyHandler(communicationCallback, securityManager);
        }

        /// <summary>
        /// Calls the service to be able to GetSecurityUserPolicy 
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public override object[] Execute(params object[] arguments)
        {
            uint channelUid = 0xffffffff;
            if (arguments != null && arguments.Length > 0)
            {
                // This is an unboxing cast, so a non-uint first argument throws. 0xffffffff is
                // used when no argument is given.
                channelUid = (uint)arguments[0];
            }

            // All five flags are false. The sibling user policy requests differ from this one only
            // in this flag pattern and in how they parse the channel argument.
            return (new object[] { _getSecurityUserPolicyHandler.GetSecurityUserPolicy(channelUid, false, false, false, false, false) });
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
