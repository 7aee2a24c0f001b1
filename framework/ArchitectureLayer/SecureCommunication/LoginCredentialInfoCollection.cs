using System.Collections.Generic;

namespace ArchitectureLayer.SecureCommunication
{
    /// <summary>
    /// The credential information of every slot, shared through the kernel's elements under
    /// "CALLoginCredentials"; a slot's entry is created the first time it is asked for.
    /// </summary>
    public class LoginCredentialInfoCollection
    {
        private readonly Dictionary<SlotId, LoginCredentialInfo> infos = new Dictionary<SlotId, LoginCredentialInfo>();

        public LoginCredentialInfo GetLoginCredentialInfo(SlotId slotId)
        {
            lock (infos)
            {
                LoginCredentialInfo info;
                if (!infos.TryGetValue(slotId, out info))
                {
                    info = new LoginCredentialInfo(slotId);
                    infos[slotId] = info;
                }
                return info;
            }
        }

        /// <summary>The default entry: the slot that a login without a given slot (SlotId.None) uses.</summary>
        public LoginCredentialInfo GetLoginCredentialInfo()
        {
            return GetLoginCredentialInfo(SlotId.None);
        }

        /// <summary>Records the device channel that a slot's secure requests go to.</summary>
        public void UpdateLoginCredentialInfo(uint channelId, SlotId slotId)
        {
            GetLoginCredentialInfo(slotId).ChannelInfo.ChannelId = channelId;
        }
    }
}
