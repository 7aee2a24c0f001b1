/*
 * A write request that sets a new password for one user. It reads only UserId and Password from
 * the UserDetails passed as the first argument, calls ModbusSecurityManager.SETUserPassword on the
 * fixed channel id, and returns a one-element array holding true only when the manager reports OK.
 * The native encode and decode hooks are not used.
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
    public class SetUserPasswordRequest : Request
    {

        const string RequestId = "SetUserPassword";
        readonly SendRequestCallback _sendCommunicationCallback;
        private readonly ModbusSecurityManager _modbusSecurityManager;
        /// <summary>
        /// The channel id sent on every SETUserPassword call.
        /// </summary>
        private const uint DefaultChannelId = 0xFFFFFFFF;

        /// <summary>
        /// Throws ArgumentNullException when either dependency is null, so Execute can call the
        /// manager directly.
        /// </summary>
        public SetUserPasswordRequest(IKernel kernel, Protocol ownerProtocol, SendRequestCallback communicationCallback,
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
                    "_sendCommunicationCallback or _modbusSecurityManager instance cannot be null to execute SetUserPasswordRequest.");
            }
        }

        public override object[] Execute(params object[] arguments)
        {
            // false covers missing arguments, a first argument that is not a UserDetails, a non-OK
            // code and caught exceptions.
            bool setUserPasswordStatus = false;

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
                        // Every other field on the UserDetails, including login, role and lock
                        // flags, is ignored here.
                        var password = user.Password;
                        var userId = user.UserId;

                        // The literal 4096 is passed on every call. Only an OK code sets the
                        // status to true.
                        if (_modbusSecurityManager.SETUserPassword(_sendCommunicationCallback, channelId,
                                                                   userId, password,
                                                                    4096)
                                                                            ==
                                                                            E_SECURITY_CODE.OK)
                        {
                            setUserPasswordStatus = true;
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

            return new object[1] { setUserPasswordStatus };   //Encode the value to be returned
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
