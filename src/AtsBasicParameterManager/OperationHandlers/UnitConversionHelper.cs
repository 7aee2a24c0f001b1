using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace AtsBasicParameterManager.OperationHandlers
{
    /// <summary>
    /// UnitConversionHelper class
    /// </summary>
    public class UnitConversionHelper
    {
        /// <summary>
        /// UnitConversionHelper default constructor
        /// </summary>
        public UnitConversionHelper()
        {
        }

        /// <summary>
        /// Convert the name (in ushort type) to a string
        /// </summary>
        /// <param name="nameArray">ushort array representing the name</param>
        /// <returns>String value of the name</returns>
        public string GetUintToString(ushort[] nameArray)
        {
            List<byte> result = new List<byte>();
            try
            {
                // Each ushort packs two characters with the high byte first. On a little-endian
                // machine BitConverter puts the low byte at index 0, so index 1 is added before
                // index 0. Example: 0x4142 gives bytes {0x42, 0x41} and appends 0x41 then 0x42.
                // Zero bytes are skipped, so padding anywhere in the array disappears, not only at
                // the end.
                foreach (ushort item in nameArray)
                {
                    byte[] byteArray = BitConverter.GetBytes(item);
                    if (byteArray[1] != 0)
                    {
                        result.Add(byteArray[1]);
                    }
                    if (byteArray[0] != 0)
                    {
                        result.Add(byteArray[0]);
                    }
                }
            }
            catch (Exception)
            {
            }
            // ASCII decoding turns any byte above 0x7F into '?'.
            return Encoding.ASCII.GetString(result.ToArray());
        }
    }
}
