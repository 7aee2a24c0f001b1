/*
 * Logs a user in by passing a user name and SecureString password to
 * ModbusSecurityManager.PasswordLogin with the send callback. Execute returns a two-element array
 * of a success flag and the manager's security code. Native encode and decode return null.
 */
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using RENLAVO.ProtMgr.Communication;
using QuaveFen;
using System.Security;
using Tools.CyberSecurity;

namespace CALSecureCommunication.Handshake_Access
{
    public class PasswordLoginRequest  : Request
    {
        #region Constants

        private const string RequestId = "PasswordLogin";

        #endregion
        #region Fields
        private readonly ModbusSecurityManager.SendRequestCallback _sendCommunicationCallback;
        private readonly ModbusSecurityManager _modbusSecurityManager;
        #endregion

        public PasswordLoginRequest(IKernel kernel, Protocol ownerProtocol, ModbusSecurityManager.SendRequestCallback communicationCallback,
            ModbusSecurityManager securityManager) : base(RequestId, ownerProtocol, kernel)
        {
            _sendCommunicationCallback = communicationCallback;
            _modbusSecurityManager = securityManager;
        }

        /// <summary>
        /// Calls the service to be able to PasswordLogin 
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public override object[] Execute(params object[] arguments)
        {
            bool success = false;
            // Stays SECURITY_CODE_OK when the call is skipped, so only the flag shows whether a
            // login was attempted.
            ModbusSecurityManager.E_SECURITY_CODE syncResult = ModbusSecurityManager.E_SECURITY_CODE.SECURITY_CODE_OK;

            // Needs exactly two arguments, user name then password; one or three arguments skip
            // the call. The as casts below are not null-checked, so a wrong type is passed on as
            // null.
            if (_sendCommunicationCallback != null && arguments != null && arguments.Length == 2)
            {
                var userName = arguments[0] as string;
                var password = arguments[1] as SecureString;

                // Call the password login API
                syncResult = _modbusSecurityManager.PasswordLogin(_sendCommunicationCallback, userName, password);

                // Only SECURITY_CODE_OK sets success. Other codes are returned unchanged for the
                // caller to inspect.
                if (syncResult == ModbusSecurityManager.E_SECURITY_CODE.SECURITY_CODE_OK)
                {
                    success = true;
                }
            }
            return new object[] { success, syncResult };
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
