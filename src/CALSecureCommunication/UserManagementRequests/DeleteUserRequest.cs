/*
 * A write request that deletes the user whose ushort id is the first argument. Execute calls
 * ModbusSecurityManager.DeleteUser on the fixed channel id and returns a one-element array holding
 * true only when the manager reports OK. The native encode and decode hooks are not used.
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
    public class DeleteUserRequest : Request
    {

        const string RequestId = "DeleteUser";
        SendRequestCallback _sendCommunicationCallback;
        private readonly ModbusSecurityManager _modbusSecurityManager;
        /// <summary>
        /// The channel id sent on every DeleteUser call. Callers cannot change it.
        /// </summary>
        private readonly uint DefaultChannelId = 0xFFFFFFFF;

        /// <summary>
        /// Throws ArgumentNullException when either dependency is null, so Execute never sees a
        /// null manager.
        /// </summary>
        public DeleteUserRequest(IKernel kernel, Protocol ownerProtocol, SendRequestCallback communicationCallback,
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
                    "_sendCommunicationCallback or _modbusSecurityManager instance cannot be null to execute DeleteUserRequest.");
            }
        }

        public override object[] Execute(params object[] arguments)
        {
            // false covers missing arguments, a wrong argument type, a non-OK code and caught
            // exceptions alike.
            bool deleteStatus = false;

            try
            {
                if (arguments != null && arguments.Length > 0)
                {
                    var channelId = DefaultChannelId;
                    // The type test is exact. A boxed int such as the literal 5 is not a ushort,
                    // so it fails here and the method returns false. Callers must pass (ushort)5.
                    if (arguments[0] is ushort)
                    {
                        var userId = (ushort)arguments[0];
                        // Arguments after the first are ignored. Only the OK code turns the result
                        // true.
                        if (_modbusSecurityManager.DeleteUser(_sendCommunicationCallback, channelId, userId) == E_SECURITY_CODE.OK)
                        {
                            deleteStatus = true;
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

            return new object[1] { deleteStatus };   //Encode the value to be returned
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
