/*
 * Fetches user policy data for one channel through a GetSecurityUserPolicyHandler built from the
 * callback and manager, with all five flags set to true. Execute returns a one-element array
 * holding the handler's result.
 */
using ArchitectureLayer.Architecture;
using RENLAVO.ProtMgr.Communication;
using QuaveFen;

namespace CALSecureCommunication.Handshake_Access
{
    /// <summary>
    /// GetSecurityUserPolicy request for create session.
    /// </summary>
    public class GetSecurityUserPolicyWithUserNameRoleAndPoliciesRequest : Request
    {
        #region Constants
        private const string RequestId = "GetSecurityUserPolicyWithUserNameRoleAndPolicies";
        #endregion

        #region Fields
        /// <summary>
        /// Created once per request instance and reused across Execute calls.
        /// </summary>
        private readonly GetSecurityUserPolicyHandler _getSecurityUserPolicyHandler;
        #endregion
        public GetSecurityUserPolicyWithUserNameRoleAndPoliciesRequest(IKernel kernel, Protocol ownerProtocol, ModbusSecurityManager.SendRequestCallback communicationCallback,
            ModbusSecurityManager securityManager) : base(RequestId, ownerProtocol, kernel)
        {
            _getSecurityUserPolicyHandler = new GetSecurityUserPolicyHandler(communicationCallback, securityManager);
        }

        /// <summary>
        /// Calls the service to be able to GetSecurityUserPolicyWithUserNameRoleAndPolicies 
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public override object[] Execute(params object[] arguments)
        {
            uint channelUid = 0xffffffff;
            if (arguments != null && arguments.Length > 0)
            {
                var channelUidObj = arguments[0];
                // A non-uint first argument, including null, falls back to the 0xffffffff default
                // instead of throwing, as in the user-name-and-role request.
                if (channelUidObj is uint)
                {
                    var channelUidParam = (uint)channelUidObj;
                    channelUid = channelUidParam;
                }
            }

            // All five flags are true, the widest pattern among the user policy requests, which
            // otherwise differ only in these flags and in channel parsing.
            return (new object[] { _getSecurityUserPolicyHandler.GetSecurityUserPolicy(channelUid, true, true, true, true, true) });
        }

        public override object[] DecodeFromNativeFormat(byte[] response)
        {
            return null;
        }

        public override byte[] EncodeInNativeFormat(params object[] arguments)
        {
            return null;
        }
    }
}
