/*
 * Sends a user name with the current and new SecureString passwords to
 * ModbusSecurityManager.PasswordLoginChange. Execute returns a two-element array of a success flag
 * and the manager's security code. Native encode and decode return null.
 */
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using RENLAVO.ProtMgr.Communication;
using QuaveFen;
using System.Security;
using Tools.CyberSecurity;

namespace CALSecureCommunication.Handshake_Access
{
    public class PasswordLoginChangeRequest : Request
    {
        #region Constants
        private const string RequestId = "PasswordLoginChange";
        #endregion

        #region Fields
        /// <summary>
        /// Both fields are set once in the constructor. Only the callback is null-checked before
        /// use.
        /// </summary>
        private readonly ModbusSecurityManager.SendRequestCallback _sendCommunicationCallback;
        private readonly ModbusSecurityManager _modbusSecurityManager;
        #endregion
        public PasswordLoginChangeRequest(IKernel kernel, Protocol ownerProtocol, ModbusSecurityManager.SendRequestCallback communicationCallback,
            ModbusSecurityManager securityManager) : base(RequestId, ownerProtocol, kernel)
        {
            _sendCommunicationCallback = communicationCallback;
            _modbusSecurityManager = securityManager;
        }

        /// <summary>
        /// Calls the service to be able to PasswordLoginChange 
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public override object[] Execute(params object[] arguments)
        {
            bool success = false;
            // Stays SECURITY_CODE_OK when the call is skipped, so { false, SECURITY_CODE_OK }
            // means no call was made.
            ModbusSecurityManager.E_SECURITY_CODE syncResult = ModbusSecurityManager.E_SECURITY_CODE.SECURITY_CODE_OK;
            // Needs exactly three arguments, where ChangePinRequest accepts three or more. The as
            // casts are not null-checked, so a wrong-typed argument reaches PasswordLoginChange as
            // null.
            if (_sendCommunicationCallback != null && arguments != null && arguments.Length == 3)
            {
                // ArgumentUserName
                var argumentUserName = arguments[0] as string;

                // ArgumentCurrentPin
                var argumentCurrentPin = arguments[1] as SecureString;

                // ArgumentNewPin
                var argumentNewPin = arguments[2] as SecureString;

                // Call the PasswordLoginChange API
                syncResult = _modbusSecurityManager.PasswordLoginChange(_sendCommunicationCallback, argumentUserName, argumentCurrentPin, argumentNewPin);

                // Success is true only for SECURITY_CODE_OK. Any other code is returned beside
                // false.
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
