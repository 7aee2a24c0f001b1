/*
 * Exposes user-account operations as a synchronous service. DoExecute reads an operation name and
 * usually one parameter from the call, then dispatches to a private helper. Each helper forwards
 * the same operation name to the owner device's protocols manager through
 * ExecuteCommunicationService and unwraps the first element of the reply. The owner, captured as
 * an IDeviceBrick in the constructor, is the only state the helpers share. When the owner or its
 * protocols manager is missing, or a reply has an unexpected shape, most helpers return null or
 * false instead of throwing, and an exception inside DoExecute leaves its result null.
 */
using ArchitectureLayer.SecureCommunication;
using ArchitectureLayer.Services;
using Tools.CyberSecurity;
using System;
using System.Collections.Generic;

namespace RENLAVO.SysDev.System.SecureCommunication
{
    /// <summary>
    /// manager for system level secure user management
    /// </summary>
    public class SecureUserManagerService : SynchronousService
    {
        #region const definitions
        private const string serviceID = "SecureUserManagerService";
        #endregion
        #region constructor

        /// <summary>
        ///  生成器
        /// </summary>
        /// <param name="serviceOwner"></param>
        public SecureUserManagerService(IServiceOwner serviceOwner)
            : base(serviceID, serviceOwner)
        {
            // The as casts give null when the owner is not of that type. Every helper reaches the
            // protocols manager through ?. on ownerDeviceBrick, so a null here makes the helpers
            // return null or false without calling anything.
            ownerDeviceBrick = serviceOwner as Architecture.IDeviceBrick;
            systemDevice = serviceOwner as Architecture.SystemDeviceBrick;
        }
        #endregion
        #region overrides
        /// <summary>
        /// arguments[0] must be the operation name, and most parameter operations read their
        /// parameter from arguments[2], so a call looks like { "GETUser", anything, (UInt16)5 }. An
        /// unknown name, or a parameter operation called with fewer than three arguments, returns
        /// null.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            object[] result = null;
            try
            {
                // At least two arguments are required even for operations that use only the name,
                // so { "GetAllUserIDs" } alone yields null.
                if (arguments == null || arguments.Length <= 1)
                    return result;

                string operationName = arguments[0] as string;
                if (string.IsNullOrEmpty(operationName))
                    return result;

                switch (operationName)
                {
                    case "GetAllUserIDs":
                        // Each result is wrapped in a one-element array, so callers read the
                        // helper's value from index 0.
                        result = new object[] { GetAllUserIDs() };
                        break;

                    case "GetAllUsersData":
                        result = new object[] { GetAllUsersData() };
                        break;

                  case "GETUser":
                        if (arguments.Length <= 2)
                            break;

                        // This is an unboxing cast, so the argument must be a boxed UInt16. A
                        // boxed int such as 5 throws InvalidCastException, which the catch turns
                        // into a null result.
                        UInt16 usrID = (UInt16)arguments[2];
                        result =  new object[] {GETUser(usrID)};
                        break;

                    case "CreateUser":
                        if (arguments.Length <= 2)
                            break;

                        // as yields null for an argument of the wrong type, and that null is
                        // passed on to the helper rather than rejected here.
                        Tools.CyberSecurity.UserDetails usrdetails = arguments[2] as Tools.CyberSecurity.UserDetails;
                        result = new object[] { CreateUser(usrdetails) };
                        break;

                    case "DeleteUser":
                        if (arguments.Length <= 2)
                            break;

                        UInt16 usrID_Delete = (UInt16)arguments[2];
                        result = new object[] { DeleteUser(usrID_Delete) };
                        break;
                    case "SetUserLoginAndPassword":
                        if (arguments.Length <= 2)
                            break;

                        Tools.CyberSecurity.UserDetails usrdetails_userLogin = arguments[2] as Tools.CyberSecurity.UserDetails;
                        result = new object[] { SetUserLoginAndPassword(usrdetails_userLogin) };
                        break;
                    case "SetUserLogin":
                        if (arguments.Length <= 2)
                            break;

                        Tools.CyberSecurity.UserDetails Userdetails_userLogin = arguments[2] as Tools.CyberSecurity.UserDetails;
                        result = new object[] { SetUserLogin(Userdetails_userLogin) };
                        break;
                    case "SetUserPassword":
                        if (arguments.Length <= 2)
                            break;

                        Tools.CyberSecurity.UserDetails usrdetails_setUserPassword = arguments[2] as Tools.CyberSecurity.UserDetails;
                        result = new object[] { SetUserPassword(usrdetails_setUserPassword) };
                        break;

                    case "SetUserPin":
                        if (arguments.Length <= 2)
                            break;
                        Tools.CyberSecurity.UserDetails usrdetails_setPin = arguments[2] as Tools.CyberSecurity.UserDetails;
                        result = new object[] { SetUserPin(usrdetails_setPin) };
                        break;
                    case "UnlockUser":
                        if (arguments.Length > 1)
                        {
                            // This case reads its parameter from arguments[1], so the two-argument
                            // form already guaranteed by the first check is enough.
                            UserDetails userDetails        = arguments[1] as UserDetails;
                            result                         = new object[] { UnlockUser(userDetails) };
                        }
                        break;
                }
            }
            catch (Exception)
            {
            }
            // The result is null on every early exit, on an unmatched name and after any caught
            // exception.
            return result;
        }


        /// <summary>
        /// The list is returned only when the reply's first element is a List&lt;UInt16&gt;. An
        /// empty reply, a different type or a missing protocols manager gives null, not an empty
        /// list.
        /// </summary>
        private List<UInt16> GetAllUserIDs()
        {
            List<UInt16> userIDs = null;
            object[] results = ownerDeviceBrick?.ProtocolsManager?.ExecuteCommunicationService("GetAllUserIDs");
            if (results != null && results.Length >= 1 && results[0] is List<UInt16> == true)
            {
                userIDs = (List<UInt16>)results[0];
            }
            return userIDs;
        }

        /// <summary>
        /// The method is declared as object but returns either a List&lt;UserDetails&gt; or null,
        /// and DoExecute wraps that value unchanged.
        /// </summary>
        private object GetAllUsersData()
        {
            List<Tools.CyberSecurity.UserDetails> result = null;
            object[] results = ownerDeviceBrick?.ProtocolsManager?.ExecuteCommunicationService("GetAllUsersData");
            if (results != null && results.Length >= 1 && results[0] is List<Tools.CyberSecurity.UserDetails> == true)
            {
                result = (List<Tools.CyberSecurity.UserDetails>)results[0];
            }
            return result;
        }

        private Tools.CyberSecurity.UserDetails GETUser(UInt16 userId)
        {
            Tools.CyberSecurity.UserDetails userDetails = null;
            // The ID is passed to the communication service as a boxed UInt16 after the operation
            // name.
            object[] results = ownerDeviceBrick?.ProtocolsManager?.ExecuteCommunicationService("GETUser", userId);

            if (results != null && results.Length >= 1 && results[0] is Tools.CyberSecurity.UserDetails == true)
            {
                userDetails = (Tools.CyberSecurity.UserDetails)results[0];
            }

            return userDetails;
        }

        /// <summary>
        /// Success is judged by the ID in the reply. A non-zero UInt16 such as 12 is written into
        /// userDetails.UserId and gives true, while 0 gives false and leaves userDetails unchanged.
        /// </summary>
        private bool CreateUser(Tools.CyberSecurity.UserDetails userDetails)
        {
            bool result = false;
            object[] results = ownerDeviceBrick?.ProtocolsManager?.ExecuteCommunicationService("CreateUser", userDetails);
            if (results != null && results.Length >= 1)
            {
                // There is no type check here. A first element that is not a boxed UInt16 throws
                // InvalidCastException, which reaches DoExecute's catch and yields a null result.
                UInt16 userID = (UInt16)results[0];
                if (userID != 0)
                {
                    // This changes the caller's object, so the caller can read the assigned ID
                    // from it after the call.
                    userDetails.UserId = userID;
                    result = true;
                }
            }

            return result;
        }

        private bool DeleteUser(UInt16 userId)
        {
            bool result = false;

            object[] results = ownerDeviceBrick?.ProtocolsManager?.ExecuteCommunicationService("DeleteUser", userId);
            // This helper and the setters below share one pattern: the first element of the reply
            // is returned only if it is a bool. A missing manager, an empty reply or a non-bool
            // value therefore all read as false.
            if (results != null && results.Length >= 1 && results[0] is bool == true)
            {
                result = (bool)results[0];
            }
            return result;
        }

        private bool SetUserLoginAndPassword(Tools.CyberSecurity.UserDetails userDetails)
        {
            bool result = false;

            // userDetails is forwarded as it is, and it may be null when the as cast in DoExecute
            // failed.
            object[] results = ownerDeviceBrick?.ProtocolsManager?.ExecuteCommunicationService("SetUserLoginAndPassword", userDetails);
            if (results != null && results.Length >= 1 && results[0] is bool == true)
            {
                result = (bool)results[0];
            }
            return result;
        }

        private bool SetUserPin(Tools.CyberSecurity.UserDetails userDetails)
        {
            bool result = false;

            object[] results = ownerDeviceBrick?.ProtocolsManager?.ExecuteCommunicationService("SetUserPin", userDetails);
            if (results != null && results.Length >= 1 && results[0] is bool == true)
            {
                result = (bool)results[0];
            }
            return result;
        }

        private bool SetUserLogin(Tools.CyberSecurity.UserDetails userDetails)
        {
            bool result = false;

            object[] results = ownerDeviceBrick?.ProtocolsManager?.ExecuteCommunicationService("SetUserLogin", userDetails);
            if (results != null && results.Length >= 1 && results[0] is bool == true)
            {
                result = (bool)results[0];
            }
            return result;
        }

        private bool SetUserPassword(Tools.CyberSecurity.UserDetails userDetails)
        {
            bool result = false;

            object[] results = ownerDeviceBrick?.ProtocolsManager?.ExecuteCommunicationService("SetUserPassword", userDetails);
            if (results != null && results.Length >= 1 && results[0] is bool == true)
            {
                result = (bool)results[0];
            }
            return result;
        }

        private bool UnlockUser(UserDetails userDetails)
        {
            bool result = false;

            object[] results = ownerDeviceBrick?.ProtocolsManager?.ExecuteCommunicationService("UnlockUser", userDetails);
            if (results != null && results.Length >= 1 && results[0] is bool == true)
            {
                result = (bool)results[0];
            }
            return result;
        }

        private RENLAVO.SysDev.Architecture.IDeviceBrick ownerDeviceBrick;
        private RENLAVO.SysDev.Architecture.SystemDeviceBrick systemDevice;

        const UInt32 DefaultChannelId = 0xFFFFFFFF;                

        #endregion
    }
}
