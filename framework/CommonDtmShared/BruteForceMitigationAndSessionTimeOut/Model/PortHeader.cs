namespace CommonDtmShared.BruteForceMitigationAndSessionTimeOut.Model
{
    /// <summary>The header of a communication port shown by the brute force and session time-out settings.</summary>
    public class PortHeader
    {
        public string Name { get; set; }

        /// <summary>The drive channel of the port.</summary>
        public uint ChannelId { get; set; }
    }
}
