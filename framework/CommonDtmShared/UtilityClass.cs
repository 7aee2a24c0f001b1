namespace CommonDtmShared
{
    /// <summary>
    /// Reads the values of the device's files, whose words are stored least significant byte first.
    /// </summary>
    public static class UtilityClass
    {
        public static short FromByteToInt16(byte lowByte, byte highByte)
        {
            return (short)FromByteTo16(lowByte, highByte);
        }

        public static ushort FromByteTo16(byte lowByte, byte highByte)
        {
            return (ushort)(lowByte | (highByte << 8));
        }

        public static int FromByteToInt32(byte byte0, byte byte1, byte byte2, byte byte3)
        {
            return byte0 | (byte1 << 8) | (byte2 << 16) | (byte3 << 24);
        }

        public static uint FromByteTo32(byte byte0, byte byte1, byte byte2, byte byte3)
        {
            return (uint)FromByteToInt32(byte0, byte1, byte2, byte3);
        }
    }
}
