/*
 * Plain data holder pairing a channel's unsigned id with three freely settable string ids.
 */
namespace Tools.CyberSecurity
{
    public class ChannelDetails
    {
        public uint ChannelUid { get; set; }

        public string SlotId { get; set; }

        public string ModelId { get; set; }

        public string ProtocolId { get; set; }
    }
}
