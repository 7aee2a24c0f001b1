namespace CommonDtmShared.SafetyModule
{
    /// <summary>
    /// CRC-16 of the safety configuration: CCITT polynomial 0x1021, most significant bit first,
    /// started from the initial value the safety model gives.
    /// </summary>
    public class Crc16
    {
        private const ushort Polynomial = 0x1021;

        private readonly ushort initialValue;

        public Crc16(ushort initialValue)
        {
            this.initialValue = initialValue;
        }

        public ushort ComputeChecksum(byte[] bytes)
        {
            ushort crc = this.initialValue;
            foreach (byte current in bytes)
            {
                crc ^= (ushort)(current << 8);
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ Polynomial) : (ushort)(crc << 1);
                }
            }
            return crc;
        }
    }
}
