namespace CommonDtmShared.Ethernet
{
    /// <summary>The drive's IP mode values as EthernetInfo.IPMode holds them.</summary>
    public enum IPModeEnum
    {
        Fixed = 0,
        DHCP = 2
    }
}
