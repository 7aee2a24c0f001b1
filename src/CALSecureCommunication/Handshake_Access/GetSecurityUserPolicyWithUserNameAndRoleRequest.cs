/*
 * Fetches user policy data for one channel through a GetSecurityUserPolicyHandler built from the
 * callback and manager. The first two flags are true and the other three false. Execute returns a
 * one-element array holding the handler's result.
 */
using ArchitectureLayer.Architecture;
using RENLAVO.ProtMgr.Communication;
using QuaveFen;

namespace CALSecureCommunication.Handshake_Access
{
    /// <summary>
    /// GetSecurityUserPolicy request to get user role name and user role id.
    /// </summary>
    public class GetSecurityUserPolicyWithUserNameAndRoleRequest : Request
    {
        #region Constants
        private const string RequestId = "GetSecurityUserPolicyWithUserNameAndRoleRequest";
        #endregion

        #region Fields
        /// <summary>
        /// Built once in the constructor and shared by every Execute call.
        /// </summary>
        private readonly GetSecurityUserPolicyHandler _getSecurityUserPolicyHandler;
        #endregion
        public GetSecurityUserPolicyWithUserNameAndRoleRequest(IKernel kernel, Protocol ownerProtocol, ModbusSecurityManager.SendRequestCallback communicationCallback,
            ModbusSecurityManager securityManager) : base(RequestId, ownerProtocol, kernel)
        {
            _getSecurityUserPolicyHandler = new GetSecurityUserPolicyHandler(communicationCallback, securityManager);
        }

        /// <summary>
        /// Calls the service to be able to GetSecurityUserPolicyWithUserNameAndRole 
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public override object[] Execute(params object[] arguments)
        {
            uint channelUid = 0xffffffff;
            if (arguments != null && arguments.Length > 0)
            {
                var channelUidObj = arguments[0];
                // The is check means a first argument of any other type, including null or a boxed
                // int, silently keeps the 0xffffffff default instead of throwing.
                if (channelUidObj is uint)
                {
                    var channelUidParam = (uint)channelUidObj;
                    channelUid = channelUidParam;
                }
            }

            // The flag pattern here is true, true, false, false, false.
            // GetSecurityUserPolicyWithUserRoleRequest sets only the first flag, and
            // GetSecurityUserPolicyWithUserNameRoleAndPoliciesRequest sets all five.
            return (new object[] { _getSecurityUserPolicyHandler.GetSecurityUserPolicy(channelUid, true, true, false, false, false) });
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
