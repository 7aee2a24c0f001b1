/*
 * Static conversion helpers that decode raw drive read results into display strings and numbers,
 * plus enums shared by the services. The byte helpers read big-endian pairs or split bytes into
 * hexadecimal nibbles. The version, serial and checksum formatters return an empty string when
 * their length checks fail.
 */
using DriveTransportServices.DriveTransportTypes;
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace AtsBasicSystemServices.ServiceHelper
{
    public static class CommonUtilities
    {
        public enum DriveInFaultResultDialogBox
        {
            Cancel = 0,
            Continue = 1,
            ResetToFactorySettings = 2
        }

        public enum TopologyModelEnum
        {
            TEMP = 0,
            CURRENT = 1,
            /// <summary>
            /// IMPORT aliases TEMP, so both names share the value 0 and compare equal.
            /// </summary>
            IMPORT = TEMP
        }


        /// <summary>
        /// Consumes two hex digits per pass and appends the character with that code, so "4142"
        /// gives "AB". An empty string gives "", while an odd-length string throws on its last lone
        /// digit.
        /// </summary>
        public static string ConvertHexStringToString(string hexStr)
        {
            StringBuilder sb = new StringBuilder();
            while (hexStr.Length > 0)
            {
                sb.Append(Convert.ToChar(Convert.ToUInt32(hexStr.Substring(0, 2), 16)).ToString());
                hexStr = hexStr.Substring(2, hexStr.Length - 2);
            }

            return sb.ToString();
        }

        public static int ConvertToInt(byte[] dataToConvert)
        {
            byte op1 = dataToConvert[0];
            int op2 = dataToConvert[1];
            // Reads the first two bytes big-endian: { 0x01, 0x2C } gives 256 + 44 = 300. Arrays
            // shorter than two bytes throw.
            return (op1 << 8) + op2;
        }

        public static string FormatVersionToString(ReadObjectResult results, int productVersionIndex)
        {
            string prodVersion = "";
            // The check asks for one byte beyond the two that are read; otherwise the result stays
            // empty.
            if (results.value != null && results.value.Length > productVersionIndex + 2)
            {
                byte prod1 = results.value[productVersionIndex];
                byte prod2 = results.value[productVersionIndex + 1];

                byte v = (byte)((byte)(prod1 >> 4) & 0x0F);    //get the most significant nibble
                byte r = (byte)(prod1 & 0x0F);                 //get the least  significant nibble

                byte ie = (byte)((byte)(prod2 >> 4) & 0x0F);   //get the most   significant nibble  
                byte rev = (byte)(prod2 & 0x0F);               //get the least  significant nibble
                // Each nibble prints as one hex digit, so bytes 0x12 and 0x34 give "V1.2IE34".
                prodVersion = "V" + v.ToString("X") + "." + r.ToString("X") + "IE" + ie.ToString("X") + rev.ToString("X");

            }
            return prodVersion;
        }

        public static string GetSerialNumber(ReadObjectResult readObjectResult, int serialNumberIndex)
        {
            string serialNumber = string.Empty;
            // The check uses the reported length field rather than the buffer size. The 20-byte
            // field is decoded as ASCII, with NUL padding trimmed from both ends.
            if (readObjectResult.length >= serialNumberIndex + 20)
            {
                string serialNumberValue = Encoding.ASCII.GetString(readObjectResult.value, serialNumberIndex, 20).Trim('\0');
                // Anything other than up to 20 letters and digits, such as embedded spaces or
                // punctuation, yields an empty serial number.
                Regex numberRegex = new Regex("^[a-zA-Z0-9]{0,20}$");
                if (numberRegex.Match(serialNumberValue).Success)
                {
                    serialNumber = serialNumberValue;
                }
            }
            return serialNumber;
        }

        public static string FormatGetCheckSumValueToString(ReadObjectResult results, int checkSumValueIndex)
        {
            string checkSumValue = "";
            try
            {
                if (results.value != null && results.value.Length > checkSumValueIndex + 2)
                {
                    byte checkSum1 = results.value[checkSumValueIndex];
                    byte checkSum2 = results.value[checkSumValueIndex + 1];

                    byte cs1 = (byte)((byte)(checkSum1 >> 4) & 0x0F);
                    byte cs2 = (byte)(checkSum1 & 0x0F);
                    byte cs3 = (byte)((byte)(checkSum2 >> 4) & 0x0F);
                    byte cs4 = (byte)(checkSum2 & 0x0F);
                    // Nibbles are printed one by one, so leading zeros are kept: 0x0A and 0x0C
                    // give "0x0A0C".
                    checkSumValue = "0x" + cs1.ToString("X") + cs2.ToString("X") + cs3.ToString("X") + cs4.ToString("X");
                }
            }
            catch (Exception)
            {
            }
            return checkSumValue;
        }
   
        /// <summary>
        /// The first fifteen names, PN0 through PWT, follow the order of the identification
        /// attributes ImportDataHandler writes, so PWT is 14 here as well.
        /// </summary>
        public enum CompatibilityEnum
        {
            PN0,
            PN1,
            SPN,
            SFE1,
            SFE2,
            SFE3,
            SFE4,
            VGP,
            VFDC,
            C1CT,
            CTVU,
            NCD,
            SCAL,
            PWVU,
            PWT,
            CODA,
            CODB,
            CODC
        }
    }
}
