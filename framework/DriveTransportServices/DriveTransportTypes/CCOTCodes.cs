namespace DriveTransportServices.DriveTransportTypes
{
    /// <summary>
    /// The ids of the drive's objects that the Fortis services (158) read with "ReadObjects": the
    /// device name (as ReadObjects.DeviceName), the embedded and the option Ethernet IPv4 settings
    /// (as 094 and 151 read them).
    /// </summary>
    public enum CCOTCodes : ushort
    {
        CCOT_deviceName = ReadObjects.DeviceName,
        CCOT_EmbeddedethernetInfo = 0x0301,
        CCOT_OptionEthernetInfo = 0x0302
    }
}
