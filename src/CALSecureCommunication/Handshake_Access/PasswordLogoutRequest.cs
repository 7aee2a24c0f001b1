/*
 * Logs a user out of a channel through ModbusSecurityManager.PasswordLogout. Execute reads a user
 * name and an optional channel UID and returns a one-element array holding only a success flag.
 * Any exception during the call is swallowed and reported as false. Native encode and decode
 * return null.
 */
using System;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using RENLAVO.ProtMgr.Communication;
using QuaveFen;
using System.Security;
using Tools.CyberSecurity;

namespace CALSecureCommunication.Handshake_Access
{
    public class PasswordLogoutRequest : Request
    {
        #region Constants

        private const string RequestId = "PasswordLogout";

        #endregion
        #region Fields
        private readonly ModbusSecurityManager.SendRequestCallback _sendCommunicationCallback;
        private readonly ModbusSecurityManager _modbusSecurityManager;
        #endregion

        public PasswordLogoutRequest(IKernel kernel, Protocol ownerProtocol, ModbusSecurityManager.SendRequestCallback communicationCallback,
            ModbusSecurityManager securityManager) : base(RequestId, ownerProtocol, kernel)
        {
            _sendCommunicationCallback = communicationCallback;
            _modbusSecurityManager = securityManager;
        }

        public override byte[] EncodeInNativeFormat(params object[] arguments)
        {
            return null;
        }

        public override object[] DecodeFromNativeFormat(byte[] response)
        {
            return null;
        }

        /// <summary>
        /// Calls the service to be able to PasswordLogout 
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public override object[] Execute(params object[] arguments)
        {
            bool success = false;
            // This default channel is used when no second argument is given or it is not a uint.
            uint channelId = 0xffffffff;
            // An exception from argument handling or from the manager is caught below, and success
            // stays false.
            try
            {
                if (_sendCommunicationCallback != null && arguments != null && arguments.Length >= 1)
                {
                    // A non-string first argument becomes null and is still passed to
                    // PasswordLogout.
                    var userName = arguments[0] as string;
                    if (arguments.Length > 1)
                    {
                        var channelObj = arguments[1];
                        // The is check lets a wrong-typed channel argument fall back to the
                        // default instead of throwing.
                        if (channelObj is uint)
                        {
                            var channelIdParam = (uint)channelObj;
                            channelId = channelIdParam;
                        }
                    }

                    var syncResult = _modbusSecurityManager.PasswordLogout(_sendCommunicationCallback, userName, channelId);

                    if (syncResult == ModbusSecurityManager.E_SECURITY_CODE.SECURITY_CODE_OK)
                    {
                        success = true;
                    }
                }
            }
            catch (Exception)
            {
                //Doing nothing simply return operation result as false.
            }
            // Only the flag is returned; the manager's code is not passed back, unlike the login
            // requests.
            return new object[] { success };
        }
    }
}
