/*
 * Fetches every user record on the device with ModbusSecurityManager.GetAllUsersData on the fixed
 * channel id and converts each UserInfo into a UserDetails. The list goes back in a one-element
 * array, or null when the code is not OK. Execute takes no input, and the native encode and decode
 * hooks are not used.
 */
using System;
using System.Collections.Generic;
using ArchitectureLayer.Architecture;
using RENLAVO.ProtMgr.Communication;
using static QuaveFen.ModbusSecurityManager;
using Tools.CyberSecurity;

namespace CALSecureCommunication.UserManagementRequests
{
    public class GetAllUsersDataRequest : Request
    {
        const string RequestId = "GetAllUsersData";
        SendRequestCallback _sendCommunicationCallback;
        private readonly ModbusSecurityManager _modbusSecurityManager;
        /// <summary>
        /// The channel id sent on every GetAllUsersData call.
        /// </summary>
        private readonly uint DefaultChannelId = 0xFFFFFFFF;

        /// <summary>
        /// Throws ArgumentNullException when either dependency is null, so Execute can call the
        /// manager directly.
        /// </summary>
        public GetAllUsersDataRequest(IKernel kernel, Protocol ownerProtocol, SendRequestCallback communicationCallback,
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

        public override object[] Execute(params object[] arguments)
        {
            // Stays null unless the manager reports OK.
            List<UserDetails> usersDataList= null;

            try
            {
                var channelId = DefaultChannelId;
                List<UserInfo> userInfoList;
                if (_modbusSecurityManager.GetAllUsersData(_sendCommunicationCallback, channelId, out userInfoList) == E_SECURITY_CODE.OK)
                {
                    // The list is created before the loop. If the loop throws, the entries added
                    // so far are still returned, and an OK result with no users gives an empty
                    // list, not null.
                    usersDataList= new List<UserDetails>();
                    foreach (var userInfo in userInfoList)
                    {
                        // The lock fields cross names: ManualLock fills IsUserLocked and UserLock
                        // fills IsSessionLocked. The role maps through byte by numeric value.
                        // Password and Pin are left unset.
                        var user = new UserDetails
                        {
                            UserId = userInfo.Id,
                            UserLogin = userInfo.Login,
                            UserRole = (UserRole)(byte)userInfo.Role,
                            PasswordChangeRequired = userInfo.PasswordChangeRequired,
                            IsUserLocked = userInfo.ManualLock,
                            DefaultPassword = userInfo.DefaultPassword,
                            IsSessionLocked = userInfo.UserLock
                        };
                        usersDataList.Add(user);
                    }
                }
            }
            catch (Exception)
            {

            }
            finally
            {

            }

            return new object[1] { usersDataList };   //Encode the value to be returned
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
