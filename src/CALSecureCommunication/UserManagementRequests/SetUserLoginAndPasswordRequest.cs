/*
 * A write request that sends a user's login, role, password flags, lock flag and new password to
 * the device in one call. The UserDetails comes from the first argument, the call is
 * ModbusSecurityManager.SETUserLoginAndPassword on the fixed channel id, and the result is a
 * one-element array holding true only when the manager reports OK. The native encode and decode
 * hooks are not used.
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
    public class SetUserLoginAndPasswordRequest : Request
    {

        const string RequestId = "SetUserLoginAndPassword";
        readonly SendRequestCallback _sendCommunicationCallback;
        private readonly ModbusSecurityManager _modbusSecurityManager;
        /// <summary>
        /// The channel id sent on every SETUserLoginAndPassword call. Being const, it is part of
        /// the compiled code.
        /// </summary>
        private const uint DefaultChannelId = 0xFFFFFFFF;

        /// <summary>
        /// Throws ArgumentNullException when either dependency is null, so Execute can call the
        /// manager directly.
        /// </summary>
        public SetUserLoginAndPasswordRequest(IKernel kernel, Protocol ownerProtocol, SendRequestCallback communicationCallback,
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
                    "_sendCommunicationCallback or _modbusSecurityManager instance cannot be null to execute SetUserLoginAndPassword.");
            }
        }

        public override object[] Execute(params object[] arguments)
        {
            // false covers missing arguments, a first argument that is not a UserDetails, a non-OK
            // code and caught exceptions.
            bool setUserLoginAndPasswordStatus = false;

            try
            {
                if (arguments != null && arguments.Length > 0)
                {
                    var channelId = DefaultChannelId;

                    // as gives null for any other type, so a wrong argument returns false without
                    // an error. Arguments after the first are ignored.
                    var user = arguments[0] as UserDetails;
                    if (user != null)
                    {
                        var userId = user.UserId;
                        var userLogin = user.UserLogin;
                        // The role is passed as UserDetails holds it, with no conversion here.
                        var role = user.UserRole;
                        var passwordChangeRequired = user.PasswordChangeRequired;
                        var defaultPassword = user.DefaultPassword;
                        // The password is passed exactly as stored on the UserDetails. Pin and
                        // IsSessionLocked are not sent.
                        var password = user.Password;
                        var isUserLocked = user.IsUserLocked;
                        // All fields go in one call together with the literal 4096, which is the
                        // same on every call. Only an OK code sets the status to true.
                        if (_modbusSecurityManager.SETUserLoginAndPassword(_sendCommunicationCallback, channelId, userId, userLogin,
                                                                           role, passwordChangeRequired, defaultPassword, password,
                                                                           isUserLocked, 4096)
                                                                            ==
                                                                            E_SECURITY_CODE.OK)
                        {
                            setUserLoginAndPasswordStatus = true;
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

            return new object[1] { setUserLoginAndPasswordStatus };   //Encode the value to be returned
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
