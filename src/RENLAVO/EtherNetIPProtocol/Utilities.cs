/*
 * Conversion helpers shared by the protocol and its requests: culture-fixed object conversions,
 * hex text to and from bytes, byte and word splitting and joining, and array slicing. Every
 * Convert-based helper uses the en-US culture and rethrows any conversion failure as
 * NotImplementedException. Callers therefore see that exception type instead of FormatException,
 * InvalidCastException or OverflowException.
 */
using System;
using System.Globalization;
using System.Text;
using System.Xml;

namespace RENLAVO.EtherNetIPProtocol
{
    internal static class Utilities
    {
        /// <summary>
        /// Returns the root element of a new XmlDocument; the document can be reached through
        /// OwnerDocument.
        /// </summary>
        public static XmlElement CreateRootXmlElement(string rootName)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement(rootName);
            doc.AppendChild(root);
            return root;
        }

        internal const string DefaultCultureName = "en-US";
        /// <summary>
        /// A fixed culture keeps number parsing and formatting independent of the machine's
        /// regional settings.
        /// </summary>
        internal static readonly CultureInfo _DefaultCulture = new CultureInfo(DefaultCultureName);

        internal static int ConvertIntoInt(object value)
        {
            try
            {
                return Convert.ToInt32(value, _DefaultCulture);
            }
            catch (Exception)
            {
                throw new NotImplementedException();
            }
        }

        internal static string ConvertIntoString(Object value)
        {
            try
            {
                // Convert.ToString turns null into an empty string, so null arguments never reach
                // the catch.
                return Convert.ToString(value, _DefaultCulture);
            }
            catch (Exception)
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Writes two uppercase hex digits per byte, for example {0x0A, 0xFF} becomes "0AFF"; an
        /// empty array gives an empty string.
        /// </summary>
        internal static string ConvertBytesTabToStringHex(byte[] tab)
        {
            var result = new StringBuilder(tab.Length * 2);
            foreach (var element in tab)
            {
                result.Append(element.ToString("X2"));
            }
            return result.ToString();
        }

        internal static byte[] ConvertStringHexToBytesTab(string tab)
        {
            // The length is halved with truncation, so an odd final character is ignored, for
            // example "ABC" becomes {0xAB}.
            byte[] result = new byte[tab.Length / 2];
            for (int i = 0; i < tab.Length - 1; i += 2)
            {
                String textOctet = tab.Substring(i, 2);
                result[i / 2] = byte.Parse(textOctet, NumberStyles.HexNumber);
            }
            return result;
        }

        /// <summary>
        /// Takes hex text and returns one char per byte value, for example "4142" becomes "AB".
        /// </summary>
        internal static string ConvertBytesTabToString(string tab)
        {
            var result = new StringBuilder(tab.Length / 2);
            for (int i = 0; i < tab.Length - 1; i += 2)
            {
                byte octetValue = byte.Parse(tab.Substring(i, 2), NumberStyles.HexNumber);
                result.Append((char)octetValue);
            }
            return result.ToString();
        }

        internal static UInt16 ConvertIntoUShort(Object value)
        {
            try
            {
                return Convert.ToUInt16(value, _DefaultCulture);
            }
            catch (Exception)
            {
                throw new NotImplementedException();
            }
        }

        internal static Byte ConvertIntoByte(Object value)
        {
            try
            {
                return Convert.ToByte(value, _DefaultCulture);
            }
            catch (Exception)
            {
                throw new NotImplementedException();
            }
        }

        internal static bool ConvertIntoBoolean(Object value)
        {
            try
            {
                return Convert.ToBoolean(value, _DefaultCulture);
            }
            catch (Exception)
            {
                throw new NotImplementedException();
            }
        }
        
        /// <summary>
        /// Keeps the low byte, for example 0x1234 gives 0x34.
        /// </summary>
        public static byte GetLeastSignificantByte(UInt16 code)
        {
            UInt16 result = code;
            result &= 0xFF;
            return (byte)(result);
        }

        /// <summary>
        /// Keeps the high byte, for example 0x1234 gives 0x12.
        /// </summary>
        public static byte GetMostSignificantByte(UInt16 code)
        {
            UInt16 result = code;
            result &= 0xFF00;
            result >>= 8;
            return (byte)(result);
        }

        /// <summary>
        /// The first byte is the high one, for example (0x12, 0x34) gives 0x1234.
        /// </summary>
        public static UInt16 _GetWord(byte firstByte, byte secondByte)
        {
            return (UInt16)((firstByte << 8) + secondByte);
        }

        /// <summary>
        /// Shifts by 8 bits and ORs, for example (0x0001, 0x0002) gives 0x0102. The result is an
        /// int, so a first word above 0xFF produces a value wider than 16 bits.
        /// </summary>
        public static int _GetWord(UInt16 firstUShort, UInt16 secondUShort)
        {
            return (firstUShort << 8) | secondUShort;
        }

        /// <summary>
        /// Returns null when d1max is below d1min. The result has d1max - d1min + 1 slots, copied
        /// from charArray[d1min] through charArray[d1max].
        /// </summary>
        public static char[] _CutCharArray(char[] charArray, int d1min, int d1max)
        {
            char[] newArray;

            if ((d1max - d1min + 1) > 0)
            {
                newArray = new char[d1max - d1min + 1];

                for (int i = 0; i <= (d1max - d1min); i++)
                {
                    // Indexes past the end of charArray throw IndexOutOfRangeException.
                    newArray[i] = charArray[d1min + i];
                }
            }
            else
            {
                newArray = null;
            }

            return (newArray);
        }

        static byte HexToByte(string hex)
        {
            // Accepts one or two hex digits in either letter case.
            if (hex.Length > 2 || hex.Length <= 0)
                throw new ArgumentException("hex must be 1 or 2 characters in length");
            byte newByte = byte.Parse(hex, NumberStyles.HexNumber);

            return newByte;
        }

        /// <summary>
        /// Null gives an empty array. Odd-length input drops its last character, for example "0A1"
        /// gives {0x0A}, because j advances two characters for each output byte.
        /// </summary>
        public static byte[] GetBytes(string hexString)
        {
            byte[] bytes = new byte[0];
            if (hexString != null)
            {
                bytes = new byte[hexString.Length / 2];
                for (int i = 0, j = 0; i < bytes.Length; i++)
                {
                    string hex = new String(new Char[] { hexString[j], hexString[j + 1] });
                    bytes[i] = HexToByte(hex);
                    j = j + 2;
                }
            }
            return bytes;
        }
    }
}
