namespace CommonDtmShared.Ethernet
{
    /// <summary>
    /// The IP settings of an Ethernet port, as held in the project or read from the device.
    /// Two infos are equal when the mode, the addresses and the device name agree; the mode's
    /// label only shows the mode.
    /// </summary>
    public class EthernetInfo
    {
        public int IPMode { get; set; }

        public string IPModeLabel { get; set; }

        public string IPAddess { get; set; }

        public string SubnetMask { get; set; }

        public string Gateway { get; set; }

        public string DeviceName { get; set; }

        public override bool Equals(object obj)
        {
            return obj is EthernetInfo other && IPMode == other.IPMode && IPAddess == other.IPAddess &&
                   SubnetMask == other.SubnetMask && Gateway == other.Gateway && DeviceName == other.DeviceName;
        }

        public override int GetHashCode()
        {
            return (IPAddess ?? string.Empty).GetHashCode() ^ IPMode;
        }
    }
}
