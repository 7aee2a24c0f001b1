using System;

namespace ParametersManager.Valorizations.Files
{
    /// <summary>
    /// CRC-32 (IEEE 802.3, reflected polynomial 0xEDB88320) of the parameter files.
    /// </summary>
    public static class CRC32
    {
        private static readonly uint[] Table = BuildTable();

        private static uint[] BuildTable()
        {
            uint[] table = new uint[256];
            for (uint i = 0; i < table.Length; i++)
            {
                uint value = i;
                for (int bit = 0; bit < 8; bit++)
                {
                    value = (value & 1) != 0 ? (value >> 1) ^ 0xEDB88320 : value >> 1;
                }
                table[i] = value;
            }
            return table;
        }

        private static uint Compute(byte[] data, int length)
        {
            uint crc = 0xFFFFFFFF;
            for (int i = 0; i < data.Length; i++)
            {
                byte current = i < length ? data[i] : (byte)0;
                crc = (crc >> 8) ^ Table[(crc ^ current) & 0xFF];
            }
            return ~crc;
        }

        /// <summary>CRC of all the bytes.</summary>
        public static uint CalculateCRC(byte[] data)
        {
            return Compute(data, data.Length);
        }

        /// <summary>
        /// CRC of a whole file whose last 4 bytes are its CRC slot: the slot counts as zero, so the
        /// same value comes out before and after the CRC is written into it. Least significant byte
        /// first.
        /// </summary>
        public static byte[] ComputeCRC(byte[] file)
        {
            uint crc = Compute(file, Math.Max(0, file.Length - 4));
            return new[] { (byte)crc, (byte)(crc >> 8), (byte)(crc >> 16), (byte)(crc >> 24) };
        }
    }
}
