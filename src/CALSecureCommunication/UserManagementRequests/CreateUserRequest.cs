/*
 * A write request that creates a user on the device from a UserDetails passed as the first
 * argument. Execute reads the login, role and the two password flags from it and calls
 * ModbusSecurityManager.CreateUser on the fixed channel id. It returns a one-element array holding
 * the new user id, or 0 on any failure. The native encode and decode hooks are not used.
 */
using System;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using RENLAVO.ProtMgr.Communication;
using static QuaveFen.ModbusSecurityManager;
using Tools.CyberSecurity;

namespace CALSecureCommunication.UserManagementRequests
{
    [WriteOperation]
    public class CreateUserRequest : Request
    {

        const string RequestId = "CreateUser";
        SendRequestCallback _sendCommunicationCallback;
        private readonly ModbusSecurityManager _modbusSecurityManager;
        /// <summary>
        /// The channel id sent on every CreateUser call. Execute never takes it from its arguments.
        /// </summary>
        private readonly uint DefaultChannelId = 0xFFFFFFFF;

        /// <summary>
        /// Rejects null dependencies here, so Execute can call the manager without checking them.
        /// The single-argument ArgumentNullException constructor treats the text as the parameter
        /// name.
        /// </summary>
        public CreateUserRequest(IKernel kernel, Protocol ownerProtocol, SendRequestCallback communicationCallback,
                                ModbusSecurityManager securityManager)
            : base(RequestId, ownerProtocol, kernel)
        {
            if (communicationCallback != null && securityManager != null)
            {
                _sendCommunicationCallback = communicationCallback;
                _modbusSecurityManager = securityManager;
            }
            else
            {
                throw new ArgumentNullException(
                    "_sendCommunicationCallback or _modbusSecurityManager instance cannot be null to execute CreateUserRequest.");
            }
        }

        public override object[] Execute(params object[] arguments)
        {
            // 0 is the failure value. It is returned when arguments are missing, when the first
            // argument is not a UserDetails, when the manager reports a non-OK code, or when an
            // exception is caught.
            ushort createdUserId = 0;

            try
            {
                if (arguments != null && arguments.Length > 0)
                {
                    var channelId = DefaultChannelId;
                    // as gives null for any other type, so a wrong argument type returns 0 without
                    // an error. Arguments after the first are ignored.
                    var user = arguments[0] as UserDetails;
                    if (user != null)
                    {
                        var userLoginName = user.UserLogin;
                        var role = user.UserRole;
                        var passwordChangeRequired = user.PasswordChangeRequired;
                        var defaultPassword = user.DefaultPassword;
                        ushort createdUser;
                        // Only the login, the role and the two password flags are sent.
                        // createdUser is copied to the result only when the code is OK.
                        if (_modbusSecurityManager.CreateUser(_sendCommunicationCallback, channelId,
                            userLoginName, role, passwordChangeRequired, defaultPassword, out createdUser) == E_SECURITY_CODE.OK)
                        {
                            createdUserId = createdUser;
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
            finally
            {

            }

            return new object[1] { createdUserId };   //Encode the value to be returned
        }

        public override object[] DecodeFromNativeFormat(byte[] response)
        {
            //Not implemented as this not uses the Native Secure Format
            return null;
        }

        public override byte[] EncodeInNativeFormat(params object[] arguments)
        {
            //Not implemented as this not uses the Native Secure Format
            return null;
        }
    }
}
