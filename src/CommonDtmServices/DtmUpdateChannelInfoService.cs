/*
 * Maps each channel's model id to a communication slot and records that slot against the channel's
 * uid in the login credential collection. This is the override of the base class's channel-update
 * step.
 */
using System.Collections.Generic;
using ArchitectureLayer.Services;
using ArchitectureLayer.SecureCommunication;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.System.SecureCommunication;
using Tools.CyberSecurity;

namespace CommonDtmServices
{
    /// <summary>
    /// Updates the Channels Detils
    /// </summary>
    public class DtmUpdateChannelInfoService : UpdateChannelInfoService
    {
        /// <summary>
        /// Updates the Channels Detils
        /// </summary>
        public DtmUpdateChannelInfoService(IServiceOwner serviceOwner) : base(serviceOwner)
        {
        }
        protected override bool UpdateChannelInfoData(List<ChannelDetails> getAllChannelUid, LoginCredentialInfoCollection loginCredentialCollection )
        {
            bool res = false;
            try
            {
                // Fetch the channel detials to update in the LoginCredentials Collection
                foreach (ChannelDetails channelDetail in getAllChannelUid)
                {
                    SlotId channel;
                    // Only the three model ids below get a slot. Any other model id skips the
                    // channel through continue, so its credential entry is left untouched.
                    switch (channelDetail.ModelId)
                    {
                        case "NET":
                            channel = SlotId.COM2;
                            break;
                        case "BAS":
                            channel = SlotId.COM3;
                            break;
                        case "ADV":
                            channel = SlotId.COM4;
                            break;
                        default:
                            continue;
                    }
                    loginCredentialCollection.UpdateLoginCredentialInfo(channelDetail.ChannelUid, channel);
                }
                // The result is true only if the whole loop ran. Any exception is swallowed and
                // false is returned, including one thrown when the list is null. Updates made
                // before the failure remain.
                res = true;
            }
            catch (System.Exception)
            {
            }
            return res;
        }
    }
}
