/*
 * Applies a list of channel descriptions to a login credential collection. DoExecute takes the
 * list from arguments[0] and the collection from arguments[1]. UpdateChannelInfoData then maps
 * each channel's slot string to a SlotId and updates the credential entry for that channel's UID.
 * The reply is a one-element array holding true, or null when the list is missing, has the wrong
 * type, or the update throws.
 */
using ArchitectureLayer.SecureCommunication;
using ArchitectureLayer.Services;
using System;


using Tools.CyberSecurity;
using System.Collections.Generic;

namespace RENLAVO.SysDev.System.SecureCommunication
{
    /// <summary>
    /// Channel updation service
    /// </summary>
    public class UpdateChannelInfoService : SynchronousService
    {
        #region const definitions
        private const string _ServiceID = "UpdateChannelInfoService";
        #endregion
        #region constructor

        /// <summary>
        ///  生成器
        /// </summary>
        /// <param name="serviceOwner"></param>
        public UpdateChannelInfoService(IServiceOwner serviceOwner)
            : base(_ServiceID, serviceOwner)
        {
        }
        #endregion
        #region overrides
        protected override object[] DoExecute(params object[] arguments)
        {
            object[] result = null;

            try
            {
                // Two arguments are required, and a first argument that is not a
                // List<ChannelDetails> gives null.
                if (arguments == null || arguments.Length < 2)
                    return result;
                List<ChannelDetails> getAllChannelUid = arguments[0] as List<ChannelDetails>;
                if (getAllChannelUid == null)
                    return result;

                if (getAllChannelUid != null)
                {                    
                    // A second argument that is not a LoginCredentialInfoCollection becomes null
                    // here. The first update call then throws NullReferenceException, which is
                    // caught, so the result is null; with an empty list, true is returned instead.
                    result = new object[] { UpdateChannelInfoData(getAllChannelUid, arguments[1] as LoginCredentialInfoCollection) };
                }
            }
             catch (Exception)
            {

            }
            return result;
        }

        /// <summary>
        /// This method is virtual so a derived service can replace the update. It returns true
        /// whenever the loop finishes, an empty list included, and has no false path.
        /// </summary>
        protected virtual bool UpdateChannelInfoData(List<ChannelDetails> getAllChannelUid, LoginCredentialInfoCollection loginCredentialCollection)
        {
            foreach(ChannelDetails chDetail in getAllChannelUid)
            {
                SlotId SlotType;
                // Matching is exact and case-sensitive: "0", "1", "A" and "C" map to their slots.
                // Anything else, such as "a", "2" or null, becomes SLOT_NONE, and the channel is
                // still updated.
                switch (chDetail.SlotId)
                {
                    case "0":
                        {
                            SlotType = SlotId.SLOT_0;
                        }
                        break;
                    case "1":
                        {
                            SlotType = SlotId.SLOT_1;
                        }
                        break;
                    case "A":
                        {
                            SlotType = SlotId.SLOT_APP;
                        }
                        break;
                    case "C":
                        {
                            SlotType = SlotId.SLOT_CPU;
                        }
                        break;
                    default:
                        SlotType = SlotId.SLOT_NONE;
                        break;
                }
                // This is called once for each entry, in list order, so a UID listed twice is
                // updated twice and its later slot is the one sent last.
                loginCredentialCollection.UpdateLoginCredentialInfo(chDetail.ChannelUid, SlotType);
            }            
            return true;
        }
        #endregion
    }
}
