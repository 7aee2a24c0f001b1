/*
 * A write request that updates a user's login, role, password flags and lock flag on the device
 * without touching the password. The UserDetails comes from the first argument, the call is
 * ModbusSecurityManager.SETUserLogin on the fixed channel id, and the result is a one-element
 * array holding true only when the manager reports OK. The native encode and decode hooks are not
 * used.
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
    public class SetUserLoginRequest : Request
    {

        const string RequestId = "SetUserLogin";
        SendRequestCallback _sendCommunicationCallback;
        private readonly ModbusSecurityManager _modbusSecurityManager;
        /// <summary>
        /// The channel id sent on every SETUserLogin call.
        /// </summary>
        private readonly uint DefaultChannelId = 0xFFFFFFFF;

        /// <summary>
        /// Throws ArgumentNullException when either dependency is null, so Execute can call the
        /// manager directly.
        /// </summary>
        public SetUserLoginRequest(IKernel kernel, Protocol ownerProtocol, SendRequestCallback communicationCallback,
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
                    "_sendCommunicationCallback or _modbusSecurityManager instance cannot be null to execute SetUserLoginRequest.");
            }
        }

        public override object[] Execute(params object[] arguments)
        {
            // false covers missing arguments, a first argument that is not a UserDetails, a non-OK
            // code and caught exceptions.
            bool setUserLoginStatus = false;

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
                        // UserId picks the user to change. The remaining fields are the new
                        // values.
                        var userId = user.UserId;
                        var userLogin = user.UserLogin;
                        var role = user.UserRole;
                        var passwordChangeRequired = user.PasswordChangeRequired;
                        var defaultPassword = user.DefaultPassword;
                        
                        // Password, Pin and IsSessionLocked on the UserDetails are ignored by this
                        // request.
                        var isUserLocked = user.IsUserLocked;
                        // Only an OK code sets the status to true. Any other code leaves it false.
                        if (_modbusSecurityManager.SETUserLogin(_sendCommunicationCallback, channelId, userId, userLogin,
                                                                           role, passwordChangeRequired, defaultPassword,
                                                                           isUserLocked) == 
                                                                            E_SECURITY_CODE.OK)
                        {
                            setUserLoginStatus = true;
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

            return new object[1] { setUserLoginStatus };   //Encode the value to be returned
        }

        public override byte[] EncodeInNativeFormat(params object[] arguments)
        {
            //Not implemented as this not uses the Native Secure Format
            return null;
        }

        public override object[] DecodeFromNativeFormat(byte[] response)
        {
            //Not implemented as this not uses the Native Secure Format
            return null;
        }
    }
}
