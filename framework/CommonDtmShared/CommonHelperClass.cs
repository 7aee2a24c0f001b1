using System.Collections.Generic;
using System.Text;

namespace CommonDtmShared
{
    /// <summary>Conversions shared by the DTM services.</summary>
    public static class CommonHelperClass
    {
        /// <summary>
        /// The text held in a drive's words (as the device name in PAN0 to PAN7): two ASCII
        /// characters a word, the high byte first; zero bytes are padding and left out.
        /// </summary>
        public static string GetUintToString(ushort[] words)
        {
            var bytes = new List<byte>();
            foreach (ushort word in words)
            {
                byte high = (byte)(word >> 8);
                byte low = (byte)(word & 0xFF);
                if (high != 0) bytes.Add(high);
                if (low != 0) bytes.Add(low);
            }
            return Encoding.ASCII.GetString(bytes.ToArray());
        }
    }
}
