/*
 * Fetches user policy data for one channel through a GetSecurityUserPolicyHandler built from the
 * callback and manager. Only the first flag is set. Execute returns a one-element array holding
 * the handler's result.
 */
using ArchitectureLayer.Architecture;
using RENLAVO.ProtMgr.Communication;
using QuaveFen;

namespace CALSecureCommunication.Handshake_Access
{
    /// <summary>
    /// GetSecurityUserPolicy request to get user role name.
    /// </summary>
    public class GetSecurityUserPolicyWithUserRoleRequest : Request
    {
        #region Constants
        private const string RequestId = "GetSecurityUserPolicyWithUserRole";
        #endregion

        #region Fields
        /// <summary>
        /// Built once in the constructor and reused by every Execute call.
        /// </summary>
        private readonly GetSecurityUserPolicyHandler _getSecurityUserPolicyHandler;
        #endregion
        public GetSecurityUserPolicyWithUserRoleRequest(IKernel kernel, Protocol ownerProtocol, ModbusSecurityManager.SendRequestCallback communicationCallback,
            ModbusSecurityManager securityManager) : base(RequestId, ownerProtocol, kernel)
        {
            _getSecurityUserPolicyHandler = new GetSecurityUserPolicyHandler(communicationCallback, securityManager);
        }

        /// <summary>
        /// Calls the service to be able to GetSecurityUserPolicyWithUserRole 
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public override object[] Execute(params object[] arguments)
        {
            uint channelUid = 0xffffffff;
            if (arguments != null && arguments.Length > 0)
            {
                // This is an unboxing cast, as in GetSecurityUserPolicyRequest, so the argument
                // must be a boxed uint or Execute throws. 0xffffffff is the default.
                channelUid = (uint)arguments[0];
            }

            // The flag pattern is true, false, false, false, false: the first flag only.
            return (new object[] { _getSecurityUserPolicyHandler.GetSecurityUserPolicy(channelUid, true, false, false, false, false) });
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
