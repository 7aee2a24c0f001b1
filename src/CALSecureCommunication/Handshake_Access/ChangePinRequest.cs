/*
 * Changes a user's PIN by passing a user name and two SecureString PINs to
 * ModbusSecurityManager.ChangePin, along with the send callback given at construction. Execute
 * returns a two-element array: a success flag, then the manager's security code. The native encode
 * and decode overrides return null, so the whole exchange runs inside Execute through the manager.
 */
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using RENLAVO.ProtMgr.Communication;
using QuaveFen;
using System.Security;

namespace CALSecureCommunication.Handshake_Access
{
    /// <summary>
    /// Carries WriteOperation, as SetPortServiceRequest and the two banner policy requests do; the
    /// policy read requests in this namespace do not.
    /// </summary>
    [WriteOperation]
    public class ChangePinRequest : Request
    {
        #region Constants
        private const string RequestId = "ChangePin";
        #endregion

        #region Fields
        private readonly ModbusSecurityManager.SendRequestCallback _sendCommunicationCallback;
        private readonly ModbusSecurityManager _modbusSecurityManager;
        #endregion
        public ChangePinRequest(IKernel kernel, Protocol ownerProtocol, ModbusSecurityManager.SendRequestCallback communicationCallback,
            ModbusSecurityManager securityManager) : base(RequestId, ownerProtocol, kernel)
        {
            _sendCommunicationCallback = communicationCallback;
            _modbusSecurityManager = securityManager;
        }

        /// <summary>
        /// Calls the service to be able to ChangePin 
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public override object[] Execute(params object[] arguments)
        {
            bool success = false;
            // Starts as SECURITY_CODE_OK. When any check below fails, the manager is never called
            // and the result is { false, SECURITY_CODE_OK }. Callers must test the flag, not the
            // code, to notice a skipped call.
            ModbusSecurityManager.E_SECURITY_CODE changePinResult = ModbusSecurityManager.E_SECURITY_CODE.SECURITY_CODE_OK;
            // The arguments are user name, current PIN and new PIN, in that order. Any arguments
            // after the third are ignored.
            if (_sendCommunicationCallback != null && arguments != null && arguments.Length >= 3)
            {
                var currentUserName = arguments[0] as string;
                if (currentUserName != null)
                {
                    // Each as cast yields null for a wrong type, and that null ends the chain. For
                    // example, a plain string PIN instead of a SecureString skips the call.
                    var currentPin = arguments[1] as SecureString;
                    if (currentPin != null)
                    {
                        var newPin = arguments[2] as SecureString;
                        if (newPin != null)
                        {
                            var userName =  currentUserName;
                            var currentPassword = currentPin;
                            var newPassword = newPin;

                            // Call the change pin API
                            changePinResult = _modbusSecurityManager.ChangePin(_sendCommunicationCallback, userName, currentPassword, newPassword);

                            // Only SECURITY_CODE_OK counts as success. Any other code is returned
                            // unchanged next to false.
                            if (changePinResult == ModbusSecurityManager.E_SECURITY_CODE.SECURITY_CODE_OK)
                            {
                                success = true;
                            }
                        }
                    }
                }
            }
            return new object[] { success, changePinResult };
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
