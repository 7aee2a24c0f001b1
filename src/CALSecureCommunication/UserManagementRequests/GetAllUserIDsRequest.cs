/*
 * Fetches the ids of all users on the device with ModbusSecurityManager.GetAllUserIDs on the fixed
 * channel id. The list goes back in a one-element array, or null on failure. Execute takes no
 * input, and the native encode and decode hooks are not used.
 */
using System;
using System.Collections.Generic;
using ArchitectureLayer.Architecture;
using RENLAVO.ProtMgr.Communication;
using static QuaveFen.ModbusSecurityManager;

namespace CALSecureCommunication.UserManagementRequests
{
    public class GetAllUserIDsRequest : Request
    {
        const string RequestId = "GetAllUserIDs";
        SendRequestCallback _sendCommunicationCallback;
        private readonly ModbusSecurityManager _modbusSecurityManager;
        /// <summary>
        /// The channel id sent on every GetAllUserIDs call.
        /// </summary>
        private readonly uint DefaultChannelId = 0xFFFFFFFF;

        /// <summary>
        /// Throws ArgumentNullException when either dependency is null, so Execute can call the
        /// manager directly.
        /// </summary>
        public GetAllUserIDsRequest(IKernel kernel, Protocol ownerProtocol, SendRequestCallback communicationCallback,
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
                    "_sendCommunicationCallback or _modbusSecurityManager instance cannot be null to execute GetAllUserIDsRequest.");
            }
        }

        /// <summary>
        /// arguments is never read, so anything passed is ignored.
        /// </summary>
        public override object[] Execute(params object[] arguments)
        {
            // null marks failure, which keeps it distinct from any list returned with OK,
            // including an empty one.
            List<ushort> usersIDs = null;

            try
            {
                var channelId = DefaultChannelId;
                List<ushort> userList;
                if (_modbusSecurityManager.GetAllUserIDs(_sendCommunicationCallback, channelId, out userList) == E_SECURITY_CODE.OK)
                {
                    // The manager's list object itself is returned, not a copy, so changes made by
                    // the caller affect that same list.
                    usersIDs = userList;
                }
            }
            catch (Exception)
            {

            }
            finally
            {

            }

            return new object[1] { usersIDs };   //Encode the value to be returned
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
