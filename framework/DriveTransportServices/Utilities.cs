namespace DriveTransportServices
{
    /// <summary>Byte helpers of the DTS frames, which carry numbers high byte first.</summary>
    public static class Utilities
    {
        public static byte GetMostSignificantByte(ushort value)
        {
            return (byte)(value >> 8);
        }

        public static byte GetLeastSignificantByte(ushort value)
        {
            return (byte)value;
        }
    }
}
