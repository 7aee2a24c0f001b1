using DriveTransportServices.DriveTransportTypes;
using ParametersManager.Architecture;
using FMP;
using System;
using System.Linq;
using System.Text;
using ParametersManager.Valorizations;
using System.Text.RegularExpressions;
using ParametersManager.Valorizations.Attributes;

namespace ATVK2SystemServices.ServiceHelper
{
    /// <summary>
    /// Contains all commonly used variables and functions
    /// </summary>
    /// 
   
    public static class CommonUtilities
    {

        /// <summary>
        /// Convert Hex String to ASCII String
        /// </summary>
        /// <param name="hexStr">hex string</param>
        /// <returns></returns>
        public static string ConvertHexStringToString(string hexStr)
        {
            StringBuilder str = new StringBuilder();
            try
            {

                // Consumes two hex digits per character, e.g. "4142" gives "AB". An odd length or
                // a non-hex pair throws, and the text built so far is returned.
                while (hexStr.Length > 0)
                {
                    //Convert Hex String to Chars and concatenate each char
                    str.Append(Convert.ToChar(Convert.ToUInt32(hexStr.Substring(0, 2), 16)).ToString());
                    hexStr = hexStr.Substring(2, hexStr.Length - 2);
                }
            }
            catch (Exception)
            {
                // Added Empty catch block to remove CAT NC
            }

            return str.ToString();
        }

        public static int ConvertToInt(byte[] dataToConvert)
        {

            int value = 0;
            try
            {
                var highByte = dataToConvert[0];
                var lowByte = dataToConvert[1];

                // Big-endian 16-bit value: { 0x01, 0x02 } gives 258. Fewer than two bytes returns
                // 0.
                value = (highByte << 8) + lowByte;
            }
            catch (Exception)
            {
                // Added Empty catch block to remove CAT NC
            }

            return value;
        }

        /// <summary>
        /// Formats the version to string.
        /// </summary>
        /// <param name="results">The results.</param>
        /// <returns></returns>
        public static string FormatVersionToString(ReadObjectResult results, int productVersionIndex)
        {
            string version = "";
            try
            {
                // This needs at least three bytes from the index, although only two are read.
                if (results.value != null && results.value.Length > productVersionIndex + 2)
                {
                    var hiVersion = results.value[productVersionIndex];
                    var lowVersion = results.value[productVersionIndex + 1];

                    var majorHiVersion = (byte)((hiVersion >> 4) & 0x0F);
                    var majorLowVersion = (byte)((hiVersion) & 0x0F);
                    var minorHiVersion = (byte)((lowVersion >> 4) & 0x0F);
                    var minorLowVersion = (byte)((lowVersion) & 0x0F);

                    //Changed to match Altistart version information naming
                    version = "V" + majorHiVersion.ToString("X") + "." + majorLowVersion.ToString("X") + "IE" + minorHiVersion.ToString("X") + minorLowVersion.ToString("X");
                }

            }
            catch (Exception)
            {
                // Added Empty catch block to remove CAT NC
            }


            return version;
        }

        public static string GetSerialNumber(ReadObjectResult readObjectResult, int serialNumberIndex)
        {
            string serialNumber = string.Empty;
            try
            {
                //If request its the reset to factory settings and the bytes fetched is not equal to the expected length then dont provide result.
                if(readObjectResult.length >= serialNumberIndex + 20 )
                {
                    string tempSerialNumber =  System.Text.Encoding.ASCII.GetString(readObjectResult.value, serialNumberIndex, 20).Trim(new char[]{'\0'});

                    Regex regex = new Regex(@"^[a-zA-Z0-9]{0,20}$");
                    if (regex.Match(tempSerialNumber).Success)
                        serialNumber = tempSerialNumber;
                }
              
            }
            catch (Exception)
            {
                // Added Empty catch block to remove CAT NC
            }

            return serialNumber;
        }

        /// <summary>
        /// Formats the get check sum value to string.
        /// </summary>
        /// <param name="results">The results.</param>
        /// <returns></returns>
        public static string FormatGetCheckSumValueToString(ReadObjectResult results, int checkSumValueIndex)
        {
            string checkSum = "";
            try
            {
                // Like the version check, this requires one byte more than is read.
                if (results.value != null && results.value.Length > checkSumValueIndex + 2)
                {
                    var highByte= results.value[checkSumValueIndex];
                    var lowByte = results.value[checkSumValueIndex + 1];
    
                    var thirdByte = (byte)((highByte >> 4) & 0x0F);     //Mask the shifted lowbits to remove 0xF value present in the results.
                    var fourByte = (byte)((highByte) & 0x0F);
                    var fifthByte = (byte)((lowByte >> 4) & 0x0F);
                    var sixthByte = (byte)((lowByte) & 0x0F);

                    // Bytes 0xAB, 0x0C give "0xAB0C"; every nibble is printed, so the result
                    // always has four digits.
                    checkSum = "0x"+ thirdByte.ToString("X") + fourByte.ToString("X") + fifthByte.ToString("X") + sixthByte.ToString("X");
                }

            }
            catch (Exception)
            {
                // Added Empty catch block to remove CAT NC
            }

            return checkSum;
        }

        public enum DriveInFaultResultDialogBox
        {
            Cancel,
            Continue,
            ResetToFactorySettings,
            ResetToFactory = ResetToFactorySettings,
        }

        public enum TopologyModelEnum
        {
            [StringValue("#Model#Drive_Temporary")]
            TEMP,
            [StringValue("#Model#Drive_Current")]
            CURRENT,
        }

        public enum CompatibilityEnum 
        {
            [StringValue("PN0")]
            PN0, 
            [StringValue("PN1")]
            PN1, 
            [StringValue("SPN")]
            SPN, 
            [StringValue("SFE1")]
            SFE1, 
            [StringValue("SFE2")]
            SFE2, 
            [StringValue("SFE3")]
            SFE3, 
            [StringValue("SFE4")]
            SFE4, 
            [StringValue("VGP")]
            VGP, 
            [StringValue("VFDC")]
            VFDC, 
            [StringValue("C1CT")]
            C1CT, 
            [StringValue("CTVU")]
            CTVU, 
            [StringValue("NCV")]
            NCV, 
            [StringValue("VCAL")]
            VCAL, 
            [StringValue("PWVU")]
            PWVU, 
            [StringValue("PWT")]
            PWT, 
            [StringValue("O1CT")]
            O1CT, 
            [StringValue("O1CG")]
            O1CG, 
            [StringValue("OCCT")]
            OCCT
        }
    }
}
