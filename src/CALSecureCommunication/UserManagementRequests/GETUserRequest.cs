/*
 * Reads one user from the device by the ushort id in the first argument. Execute calls
 * ModbusSecurityManager.GETUser on the fixed channel id and copies the returned login, role,
 * password flags and lock flags into a new UserDetails. It returns that object in a one-element
 * array, or null when anything fails. The native encode and decode hooks are not used.
 */
using System;
using ArchitectureLayer.Architecture;
using RENLAVO.ProtMgr.Communication;
using static QuaveFen.ModbusSecurityManager;
using Tools.CyberSecurity;

namespace CALSecureCommunication.UserManagementRequests
{
    public class GETUserRequest : Request
    {
        const string RequestId = "GETUser";
        SendRequestCallback _sendCommunicationCallback;
        private readonly ModbusSecurityManager _modbusSecurityManager;
        /// <summary>
        /// The channel id sent on every GETUser call.
        /// </summary>
        private readonly uint DefaultChannelId = 0xFFFFFFFF;

        /// <summary>
        /// Throws ArgumentNullException when either dependency is null, so Execute can call the
        /// manager directly.
        /// </summary>
        public GETUserRequest(IKernel kernel, Protocol ownerProtocol, SendRequestCallback communicationCallback,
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
                    "_sendCommunicationCallback or _modbusSecurityManager instance cannot be null to execute GetAllUsersDataRequest.");
            }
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

        public override object[] Execute(params object[] arguments)
        {
            // null is the failure value. It covers missing arguments, a non-ushort id, a non-OK
            // code and caught exceptions.
            UserDetails userDetails = null;

            try
            {
                if (arguments != null && arguments.Length > 0)
                {
                    var channelId = DefaultChannelId;
                    // The type test is exact, so a boxed int id fails here and returns null. The
                    // id must be boxed as ushort.
                    if (arguments[0] is ushort)
                    {
                        var userId = (ushort)arguments[0];
                        string userLogin;
                        E_USER_ROLE role;
                        bool passwordChangeRequired, defaultPassword, isUserLocked,isSessionLocked;

                        // One call returns all seven out values, and they are read only when the
                        // code is OK.
                        if (_modbusSecurityManager.GETUser(_sendCommunicationCallback, channelId, userId, out userLogin,
                            out role, out passwordChangeRequired, out defaultPassword, out isUserLocked,
                            out isSessionLocked) == E_SECURITY_CODE.OK)
                        {
                            // Password and Pin are not filled by this request. UserId is the id
                            // the caller asked for, not a value sent back by the device.
                            userDetails = new UserDetails();
                            userDetails.UserId = userId;
                            userDetails.UserLogin = userLogin;
                            // The cast goes through byte, so the role maps into UserRole by its
                            // numeric value, not by its name.
                            userDetails.UserRole = (UserRole)(byte)role;
                            userDetails.DefaultPassword = defaultPassword;
                            userDetails.PasswordChangeRequired = passwordChangeRequired;
                            userDetails.IsUserLocked = isUserLocked;
                            userDetails.IsSessionLocked = isSessionLocked;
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

            return new object[1] { userDetails };   //Encode the value to be returned
        }
    }
}
