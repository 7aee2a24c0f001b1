/*
 * A write request that clears the lock on one user through
 * ModbusSecurityManager.DisableUserLockAsAdmin. It takes the user id from the UserDetails passed
 * as the first argument and returns a one-element array holding true only when the manager reports
 * OK. No channel id is sent, and the native encode and decode hooks are not used.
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
    public class UnlockUser : Request
    {

        const string RequestId = "UnlockUser";
        private readonly SendRequestCallback _sendCommunicationCallback;
        private readonly ModbusSecurityManager _modbusSecurityManager;

        /// <summary>
        /// Throws ArgumentNullException when either dependency is null, so Execute can call the
        /// manager directly.
        /// </summary>
        public UnlockUser(IKernel kernel, Protocol ownerProtocol,SendRequestCallback communicationCallback,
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
                    "_sendCommunicationCallback or _modbusSecurityManager instance cannot be null to execute UnlockUser.");
            }
        }

        public override object[] Execute(params object[] arguments)
        {
            // false covers missing arguments, a first argument that is not a UserDetails, a non-OK
            // code and caught exceptions.
            bool unlockStatus = false;

            try
            {
                if (arguments != null && arguments.Length > 0)
                {
                    // as gives null for any other type, so a wrong argument returns false without
                    // an error. Only UserId is read from the object.
                    var user = arguments[0] as UserDetails;
                    if (user != null)
                    {
                        // This manager call takes only the callback and the user id, with no
                        // channel id, unlike the other user requests.
                        if (_modbusSecurityManager.DisableUserLockAsAdmin(_sendCommunicationCallback, user.UserId) ==
                            E_SECURITY_CODE.OK)
                        {
                            unlockStatus = true;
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

            return new object[1] { unlockStatus };   //Encode the value to be returned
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
