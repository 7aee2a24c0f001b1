/*
 * Packs the master IP settings of the GenericInformationAdvanced configuration into a fixed
 * 20-byte section buffer and unpacks an uploaded buffer back into that configuration. EncodeData
 * reads the enable flag, three 16-bit settings and three addresses of four octet parameters each,
 * lays them out at fixed offsets in Data and then calls the base EncodeData. DecodeData first
 * calls the base DecodeData, slices Data at the same offsets and writes the values back. Both
 * directions reverse the 16-bit fields and pass each address through SwapAlternateBytes, so the
 * two layouts mirror each other. In the OnlineCompare use case, decoded addresses are compared
 * with the configuration instead of overwriting it.
 */
using System;
using System.Collections;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace EtherNet.AdvanceEtherNet
{
    public class AdvancedMasterIP : EtherNetSection
    {

        #region Constructor

        public AdvancedMasterIP(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants) :
            base(deviceParametersModel, etherNetConfConstants)
        {

        }

        #endregion

        #region Abstract Method Implementation

        protected override byte[] Data
        {
            // Allocated on first use and shared by EncodeData and DecodeData. The 20 bytes are the
            // enable word (0-1), timeout (2-3), hold-up time (4-5), fallback mode (6-7) and the
            // three addresses at 8, 12 and 16.
            get { return _data ?? (_data = new byte[20]); }
        }

        protected override ushort HeaderIndex
        {
            get { return EtherNetConfConstants.MasterIP_Advanced_HeaderIndex; }
        }

        protected override ushort DataIndex
        {
            get { return EtherNetConfConstants.MasterIP_Advanced_DataIndex; }
        }

        #endregion

        #region Overridden Methods 

        /// <summary>
        /// Encode data to be downloaded to the device
        /// </summary>
        public override void EncodeData(ref byte[] datatoEncode)
        {
            try
            {
                // Every buffer starts zeroed, so a setting whose parameter or Value attribute is
                // missing is sent as zero bytes.
                byte[] enableMasterBytes = new byte[2];
                byte[] timeOutBytes = new byte[2];
                byte[] holdUpTimeBytes = new byte[2];
                byte[] fallbackModeBytes = new byte[2];
                byte[] master1IpAddress = new byte[4];
                byte[] master2IpAddress = new byte[4];
                byte[] master3IpAddress = new byte[4];
                bool isMasterEnabled = false;
                int index = 0;
                int enableMasterBytePos = 0;
                IConfiguration generalsettingsConfig = GetConfiguration();

                // When the configuration is absent no buffer is filled, yet the copies below still
                // run and overwrite all 20 bytes of Data with zeros.
                if (null != generalsettingsConfig)
                {
                    // Each call yields the Value bytes in reversed order, or two zero bytes when
                    // the parameter or attribute is missing.
                    timeOutBytes = EncodeGenericSettingsParameter(generalsettingsConfig, "TimeOut");
                    holdUpTimeBytes = EncodeGenericSettingsParameter(generalsettingsConfig, "HoldUpTime");
                    fallbackModeBytes = EncodeGenericSettingsParameter(generalsettingsConfig, "FallbackMode");
                    EncodeMasterIPDetails(ref master1IpAddress, generalsettingsConfig, Master1IpAddress);
                    EncodeMasterIPDetails(ref master2IpAddress, generalsettingsConfig, Master2IpAddress);
                    EncodeMasterIPDetails(ref master3IpAddress, generalsettingsConfig, Master3IpAddress);
                    // A missing EnableIPMaster parameter or Value attribute leaves the flag false.
                    var enableMasterAttribute = generalsettingsConfig.GetParameter("EnableIPMaster")?.GetAttribute("Value");
                    if (null != enableMasterAttribute)
                    {
                        isMasterEnabled = enableMasterAttribute.AsBoolean();
                    }
                    // BitArray numbers bits from the least significant bit of the first byte, so
                    // index 0 is bit 0 of byte 0. Enabled gives {0x01, 0x00} and disabled gives
                    // {0x00, 0x00}; CopyTo writes the bit back into the array.
                    BitArray bitarray = new BitArray(enableMasterBytes) { [enableMasterBytePos] = isMasterEnabled };
                    bitarray.CopyTo(enableMasterBytes, 0);
                    // DecodeData makes the same SwapAlternateBytes call after reading the
                    // addresses, so the octet order stored in Data is whatever this transform
                    // produces.
                    SwapAlternateBytes(master1IpAddress);
                    SwapAlternateBytes(master2IpAddress);
                    SwapAlternateBytes(master3IpAddress);
                }
                // The fields go in back to back, 2+2+2+2+4+4+4 = 20 bytes, which fills Data
                // exactly. The running index must keep this order to match DecodeData's offsets.
                Array.Copy(enableMasterBytes, 0, Data, index, enableMasterBytes.Length);
                index += enableMasterBytes.Length;
                Array.Copy(timeOutBytes, 0, Data, index, timeOutBytes.Length);
                index += timeOutBytes.Length;
                Array.Copy(holdUpTimeBytes, 0, Data, index, holdUpTimeBytes.Length);
                index += holdUpTimeBytes.Length;
                Array.Copy(fallbackModeBytes, 0, Data, index, fallbackModeBytes.Length);
                index += fallbackModeBytes.Length;
                Array.Copy(master1IpAddress, 0, Data, index, master1IpAddress.Length);
                index += master1IpAddress.Length;
                Array.Copy(master2IpAddress, 0, Data, index, master2IpAddress.Length);
                index += master2IpAddress.Length;
                Array.Copy(master3IpAddress, 0, Data, index, master3IpAddress.Length);
                index += master3IpAddress.Length;
            }
            catch (Exception ex) { }
            // Runs even when the block above throws, because the exception is swallowed; Data then
            // holds whatever was copied before the failure.
            base.EncodeData(ref datatoEncode);
        }

        /// <summary>
        /// Decode data uploaded by the device
        /// </summary>
        public override void DecodeData(ref byte[] uploadedData, string currentUsecase)
        {
            // Runs before anything reads Data, since the slicing below works on Data as the base
            // decode leaves it.
            base.DecodeData(ref uploadedData, currentUsecase);
            try
            {
                int index = 0;
                byte[] enableMasterBytes = new byte[2];
                byte[] timeOutBytes = new byte[2];
                byte[] holdUpTimeBytes = new byte[2];
                byte[] fallbackModeBytes = new byte[2];
                byte[] master1IPAddressBytes = new byte[4];
                byte[] master2IPAddressBytes = new byte[4];
                byte[] master3IPAddressBytes = new byte[4];
                int enableMasterBytePos = 00;

                Array.Copy(Data, index, enableMasterBytes, 0, enableMasterBytes.Length);
                index += enableMasterBytes.Length;
                Array.Copy(Data, index, timeOutBytes, 0, timeOutBytes.Length);
                // Reversing undoes the reversal in EncodeGenericSettingsParameter so that ToUInt16
                // reads in host order. For Data bytes {0x01, 0xF4} on a little-endian host, the
                // result is 0x01F4 = 500.
                Array.Reverse(timeOutBytes);
                index += timeOutBytes.Length;
                Array.Copy(Data, index, holdUpTimeBytes, 0, holdUpTimeBytes.Length);
                Array.Reverse(holdUpTimeBytes);
                index += holdUpTimeBytes.Length;
                Array.Copy(Data, index, fallbackModeBytes, 0, fallbackModeBytes.Length);
                Array.Reverse(fallbackModeBytes);
                index += fallbackModeBytes.Length;
                Array.Copy(Data, index, master1IPAddressBytes, 0, master1IPAddressBytes.Length);
                SwapAlternateBytes(master1IPAddressBytes);
                index += master1IPAddressBytes.Length;
                Array.Copy(Data, index, master2IPAddressBytes, 0, master2IPAddressBytes.Length);
                SwapAlternateBytes(master2IPAddressBytes);
                index += master2IPAddressBytes.Length;
                Array.Copy(Data, index, master3IPAddressBytes, 0, master3IPAddressBytes.Length);
                SwapAlternateBytes(master3IPAddressBytes);
                index += master3IPAddressBytes.Length;
                // Data is sliced before the configuration lookup, but nothing is written back when
                // the configuration is missing.
                IConfiguration generalSettingsConfig = GetConfiguration();

                if (null != generalSettingsConfig)
                {
                    var timeOutValue = BitConverter.ToUInt16(timeOutBytes, 0);
                    var holdUpTimeValue = BitConverter.ToUInt16(holdUpTimeBytes, 0);
                    var fallBackModeValue = BitConverter.ToUInt16(fallbackModeBytes, 0);
                    BitArray bitArray = new BitArray(enableMasterBytes);
                    // Reads bit 0 of the first byte, the same bit EncodeData sets; the other 15
                    // bits of the word are ignored.
                    var isMasterEnabled = bitArray[enableMasterBytePos];
                    var enableMasterAttribute = generalSettingsConfig.GetParameter("EnableIPMaster")?.GetAttribute("Value");
                    if (null != enableMasterAttribute)
                    {
                        UpdateAttributeValue(enableMasterAttribute, isMasterEnabled);
                    }
                    DecodeGenericSettingsParameter(timeOutValue, generalSettingsConfig, "TimeOut");
                    DecodeGenericSettingsParameter(holdUpTimeValue, generalSettingsConfig, "HoldUpTime");
                    DecodeGenericSettingsParameter(fallBackModeValue, generalSettingsConfig, "FallbackMode");
                    // In the OnlineCompare use case these calls only compare; otherwise they
                    // overwrite the four octet parameters of each address.
                    DecodeMasterIpDetails(ref master1IPAddressBytes, generalSettingsConfig, Master1IpAddress);
                    DecodeMasterIpDetails(ref master2IPAddressBytes, generalSettingsConfig, Master2IpAddress);
                    DecodeMasterIpDetails(ref master3IPAddressBytes, generalSettingsConfig, Master3IpAddress);
                }
            }
            catch (Exception ex) { }
        }
        #endregion

        #region Private Methods        

        /// <summary>
        /// Encode and decode both use this configuration, so a null here turns encoding into an
        /// all-zero section and makes decoding write nothing.
        /// </summary>
        private IConfiguration GetConfiguration()
        {
            return deviceParametersModel.GetConfiguration("GenericInformationAdvanced");
        }

        /// <summary>
        /// IP Address of device consists of 4 bytes(ex: 192 = 11000000, 168 = 10101000, 0 = 00000000, 1 = 00000001) 
        /// Each byte of the IP can hold the decimal value of the IP upto maximum 255(11111111)
        /// The below code splits the IP into 4 bytes
        /// </summary>        
        private void EncodeMasterIPDetails(ref byte[] masterIPAddress, IConfiguration generalSettingsConfiguration, string parameterId)
        {
            // Octet parameters are named by appending 1 to 4 to the prefix, for example
            // Master1IPAddress1 to Master1IPAddress4. If any of the four, or any of their Value
            // attributes, is missing, the caller's array is left untouched, which means all zeros.
            var ipAddressParameter1 = generalSettingsConfiguration.GetParameter(parameterId + "1");
            var ipAddressParameter2 = generalSettingsConfiguration.GetParameter(parameterId + "2");
            var ipAddressParameter3 = generalSettingsConfiguration.GetParameter(parameterId + "3");
            var ipAddressParameter4 = generalSettingsConfiguration.GetParameter(parameterId + "4");
            if (null != ipAddressParameter1 && null != ipAddressParameter2 && null != ipAddressParameter3 && null != ipAddressParameter4)
            {
                var ipAddressParameter1Attribute = ipAddressParameter1.GetAttribute("Value");
                var ipAddressParameter2Attribute = ipAddressParameter2.GetAttribute("Value");
                var ipAddressParameter3Attribute = ipAddressParameter3.GetAttribute("Value");
                var ipAddressParameter4Attribute = ipAddressParameter4.GetAttribute("Value");
                if (null != ipAddressParameter1Attribute && null != ipAddressParameter2Attribute &&
                    null != ipAddressParameter3Attribute && null != ipAddressParameter4Attribute)
                {
                    var reverseArrayIndex = 0;
                    {
                        // The index is 0 on little-endian hosts and 1 on big-endian hosts. When
                        // AsBytes returns a two-byte value in host order, this picks its low-order
                        // byte, so octet 192 held as {0xC0, 0x00} on a little-endian host yields
                        // 0xC0.
                        if (!BitConverter.IsLittleEndian)
                            reverseArrayIndex = 1;
                    }
                    masterIPAddress[0] = ipAddressParameter1Attribute.AsBytes()[reverseArrayIndex];
                    masterIPAddress[1] = ipAddressParameter2Attribute.AsBytes()[reverseArrayIndex];
                    masterIPAddress[2] = ipAddressParameter3Attribute.AsBytes()[reverseArrayIndex];
                    masterIPAddress[3] = ipAddressParameter4Attribute.AsBytes()[reverseArrayIndex];
                }
            }
        }

        private void DecodeMasterIpDetails(ref byte[] masterIpAddress, IConfiguration generalSettingsConfiguration, string parameterId)
        {
            // CurrentUsecase, inherited from the section base, chooses between comparing the
            // uploaded address with the configuration and writing it into the octet parameters.
            if ("OnlineCompare".Equals(CurrentUsecase))
            {
                // Builds the dotted form in array order, so {192, 168, 0, 1} gives 192.168.0.1.
                string deviceIpAddress = $"{masterIpAddress[0]}.{masterIpAddress[1]}.{masterIpAddress[2]}.{masterIpAddress[3]}";
                // The comparison target is a separate string parameter named with the suffix Adv,
                // such as Master1IPAddressAdv, not the four octet parameters.
                var masterIPAdvParameter = generalSettingsConfiguration?.GetParameter(parameterId + "Adv")?.GetAttribute(
                    "Value");
                if (null != masterIPAdvParameter)
                {
                    var isMicroConfIpEqual = masterIPAdvParameter.AsString().Equals(deviceIpAddress) || "0.0.0.0".Equals(deviceIpAddress)
                    && (string.IsNullOrEmpty(masterIPAdvParameter.AsString()));
                    // CompareValue and IsDifferentFromValue are looked up as children of the Value
                    // attribute's parent, that is, on the same parameter.
                    var ipCompareValueAttribute = masterIPAdvParameter.Parent.GetChild("ATB#CompareValue") as IAttribute;
                    var isDifferentFromCompareValue = masterIPAdvParameter.Parent.GetChild("ATB#IsDifferentFromValue") as IAttribute;
                    // A match clears the difference flag. A mismatch stores the device address as
                    // the compare value and sets the flag. When the addresses match but
                    // IsDifferentFromValue is missing, the else branch also fails its null check,
                    // so nothing changes.
                    if (isMicroConfIpEqual && null != isDifferentFromCompareValue)
                    {
                        isDifferentFromCompareValue.ChangeFrom(this, false, true);
                    }
                    else if (null != ipCompareValueAttribute && null != isDifferentFromCompareValue)
                    {
                        ipCompareValueAttribute.ChangeFrom(this, deviceIpAddress, true);
                        isDifferentFromCompareValue.ChangeFrom(this, true, true);
                    }
                }
            }
            else
            {
                // Outside OnlineCompare the four uploaded bytes go straight into the octet
                // parameters, but only when all four parameters and their Value attributes exist.
                var ipAddressParameter1 = generalSettingsConfiguration.GetParameter(parameterId + "1");
                var ipAddressParameter2 = generalSettingsConfiguration.GetParameter(parameterId + "2");
                var ipAddressParameter3 = generalSettingsConfiguration.GetParameter(parameterId + "3");
                var ipAddressParameter4 = generalSettingsConfiguration.GetParameter(parameterId + "4");
                if (null != ipAddressParameter1 && null != ipAddressParameter2 && null != ipAddressParameter3 && null != ipAddressParameter4)
                {
                    var ipAddressParameter1Attribute = ipAddressParameter1.GetAttribute("Value");
                    var ipAddressParameter2Attribute = ipAddressParameter2.GetAttribute("Value");
                    var ipAddressParameter3Attribute = ipAddressParameter3.GetAttribute("Value");
                    var ipAddressParameter4Attribute = ipAddressParameter4.GetAttribute("Value");
                    if (null != ipAddressParameter1Attribute && null != ipAddressParameter2Attribute &&
                        null != ipAddressParameter3Attribute && null != ipAddressParameter4Attribute)
                    {
                        UpdateAttributeValue(ipAddressParameter1Attribute, masterIpAddress[0]);
                        UpdateAttributeValue(ipAddressParameter2Attribute, masterIpAddress[1]);
                        UpdateAttributeValue(ipAddressParameter3Attribute, masterIpAddress[2]);
                        UpdateAttributeValue(ipAddressParameter4Attribute, masterIpAddress[3]);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the Value bytes reversed, or two zero bytes when the parameter or its attribute
        /// is missing. DecodeData reverses again before BitConverter.ToUInt16, so the pair
        /// round-trips, and EncodeData's fixed offsets expect two bytes here.
        /// </summary>
        private byte[] EncodeGenericSettingsParameter(IConfiguration generalSettingsConfiguration, string parameterId)
        {
            var genericParameter = generalSettingsConfiguration.GetParameter(parameterId);
            byte[] parameterBytes = new byte[2];
            var genericParameterAttribute = genericParameter?.GetAttribute("Value");
            if (null != genericParameterAttribute)
            {
                parameterBytes = genericParameterAttribute.AsBytes();
                Array.Reverse(parameterBytes);
            }
            return parameterBytes;
        }

        /// <summary>
        /// Writes the decoded 16-bit value only when the parameter and its Value attribute exist;
        /// otherwise the uploaded value is dropped.
        /// </summary>
        private void DecodeGenericSettingsParameter(ushort parameterValue, IConfiguration generalSettingsConfiguration, string parameterId)
        {
            var genericParameterAttribute = generalSettingsConfiguration.GetParameter(parameterId)?.GetAttribute("Value");
            if (null != genericParameterAttribute)
            {
                UpdateAttributeValue(genericParameterAttribute, parameterValue);
            }
        }
        #endregion

        #region Constants

        /// <summary>
        /// Prefixes shared by encode and decode. The octet parameters append 1 to 4 and the compare
        /// parameter appends Adv.
        /// </summary>
        private const string Master1IpAddress = "Master1IPAddress";
        private const string Master2IpAddress = "Master2IPAddress";
        private const string Master3IpAddress = "Master3IPAddress";

        #endregion

    }
}
