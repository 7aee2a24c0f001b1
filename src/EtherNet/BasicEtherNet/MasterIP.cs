namespace EtherNet.BasicEtherNet
{
    using System;
    using System.Collections;
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Configurations;
    using ParametersManager.Valorizations.Model;
    using ParametersManager.Valorizations.Parameters;

    /// <summary>
    /// Represents the Master IP handling for the Ethernet Configuration.
    /// </summary>
    public class MasterIP : EtherNetSection
    {
        /// <summary>
        /// Prefixes for the four per-octet parameters; the digits 1 to 4 are added to them, for
        /// example "Master1IPAddress1".
        /// </summary>
        private const string Master1IpAddress = "Master1IPAddress";

        private const string Master2IpAddress = "Master2IPAddress";

        private const string Master3IpAddress = "Master3IPAddress";

        /// <summary>
        /// Initializes a new instance of the MasterIP class.
        /// </summary>
        /// <param name="deviceParametersModel">Reference to the Device Parameters Model. </param>
        /// <param name="etherNetConfConstants">Reference to the Ethernet Configuration Constants.</param>
        public MasterIP(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants)
            : base(deviceParametersModel, etherNetConfConstants)
        {
        }

        #region IDevice Section Overriden Methods

        /// <summary>
        /// Gets Ethernet Master IP section data
        /// </summary>
        protected override byte[] Data
        {
            get
            {
                return this._data ?? (this._data = new byte[20]);
            }
        }

        /// <summary>
        /// Gets Header Index of Master IP section
        /// </summary>
        protected override ushort HeaderIndex
        {
            get
            {
                return this.EtherNetConfConstants.MasterIP_Basic_HeaderIndex;
            }
        }

        /// <summary>
        /// Gets Data Index of Master IP section
        /// </summary>
        protected override ushort DataIndex
        {
            get
            {
                return this.EtherNetConfConstants.MasterIP_Basic_DataIndex;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Encodes the data for the <paramref name="dataToEncode"/> byte array passed.
        /// </summary>
        /// <param name="dataToEncode">Data to Encode.</param>
        /// <exception cref="ArgumentNullException"> <paramref name="dataToEncode"/> is <c>null</c>.</exception>
        public override void EncodeData(ref byte[] dataToEncode)
        {
            // The 20-byte block is laid out as control word, timeout, hold-up time and fallback
            // mode (2 bytes each), then three 4-byte master addresses: 8 + 3 * 4 = 20.
            try
            {
                // All fields start at zero, so with no configuration the block is written as 20
                // zero bytes.
                byte[] set = new byte[2] { 0, 0 };
                byte[] timeout = new byte[2] { 0, 0 };
                byte[] holdUpTime = new byte[2] { 0, 0 };
                byte[] fallbackMode = new byte[2] { 0, 0 };
                byte[] masterconfiguration1 = new byte[] { 0, 0, 0, 0 };
                byte[] masterconfiguration2 = new byte[] { 0, 0, 0, 0 };
                byte[] masterconfiguration3 = new byte[] { 0, 0, 0, 0 };
                bool enableMaster = false;
                int dataIndex = 0;
                int masterEnableBit = 0;

                IConfiguration generalSettingsConfiguration = this.GetConfiguration();
                if (generalSettingsConfiguration != null)
                {
                    // Each value is reversed into big-endian order; a value whose byte length is
                    // not 2 changes the offsets of every later field.
                    timeout = this.EncodeGenericSettingsParameter(generalSettingsConfiguration, "TimeOut");
                    holdUpTime = this.EncodeGenericSettingsParameter(generalSettingsConfiguration, "HoldUpTime");
                    fallbackMode = this.EncodeGenericSettingsParameter(generalSettingsConfiguration, "FallbackMode");
                    this.EncodeMasterIPDetails(ref masterconfiguration1, generalSettingsConfiguration, Master1IpAddress);
                    this.EncodeMasterIPDetails(ref masterconfiguration2, generalSettingsConfiguration, Master2IpAddress);
                    this.EncodeMasterIPDetails(ref masterconfiguration3, generalSettingsConfiguration, Master3IpAddress);
                    IParameter enableIpMasterParameter = generalSettingsConfiguration.GetParameter("EnableIPMaster");
                    IExtendedAttribute enableIpMasterParameterValue = enableIpMasterParameter?.GetAttribute("Value");
                    if (enableIpMasterParameterValue != null)
                    {
                        enableMaster = enableIpMasterParameterValue.AsBoolean();
                    }

                    // Only bit 0 of the control word carries the master-enable flag; the other
                    // bits are always written as zero.
                    BitArray dataPresent = new BitArray(set);

                    // Setting to 1 represents "Enable".
                    // Setting to 0 represents "Disable".
                    dataPresent[masterEnableBit] = enableMaster;
                    dataPresent.CopyTo(set, 0);

                    // Endianness Correction
                    this.SwapAlternateBytes(masterconfiguration1);
                    this.SwapAlternateBytes(masterconfiguration2);
                    this.SwapAlternateBytes(masterconfiguration3);
                }

                // Always written, whether or not the configuration was found.
                Array.Copy(set, 0, this.Data, dataIndex, set.Length);
                dataIndex += set.Length;
                Array.Copy(timeout, 0, this.Data, dataIndex, timeout.Length);
                dataIndex += timeout.Length;
                Array.Copy(holdUpTime, 0, this.Data, dataIndex, holdUpTime.Length);
                dataIndex += holdUpTime.Length;
                Array.Copy(fallbackMode, 0, this.Data, dataIndex, fallbackMode.Length);
                dataIndex += fallbackMode.Length;
                Array.Copy(masterconfiguration1, 0, this.Data, dataIndex, masterconfiguration1.Length);
                dataIndex += masterconfiguration1.Length;
                Array.Copy(masterconfiguration2, 0, this.Data, dataIndex, masterconfiguration2.Length);
                dataIndex += masterconfiguration2.Length;
                Array.Copy(masterconfiguration3, 0, this.Data, dataIndex, masterconfiguration3.Length);
            }
            catch (Exception)
            {
            }

            base.EncodeData(ref dataToEncode);
        }

        /// <summary>
        /// Decodes the data passed and updates the parameters in the <paramref name="deviceParametersModel"/>.
        /// </summary>
        /// <param name="uploadedData"> Data to be decoded. </param>
        /// <param name="currentUsecase">Represents the current Usecase that is in execution.</param>
        /// <exception cref="ArgumentNullException"><paramref name="uploadedData"/> is <c>null</c>.</exception>
        public override void DecodeData(ref byte[] uploadedData, string currentUsecase)
        {
            base.DecodeData(ref uploadedData, currentUsecase);

            try
            {
                int dataIndex = 0;
                byte[] masterEnable = new byte[2];
                byte[] timeout = new byte[2];
                byte[] holdUpTime = new byte[2];
                byte[] fallbackMode = new byte[2];
                byte[] masterIP1 = new byte[4];
                byte[] masterIP2 = new byte[4];
                byte[] masterIP3 = new byte[4];
                int masterEnableBit = 0;

                Array.Copy(this.Data, dataIndex, masterEnable, 0, masterEnable.Length);
                dataIndex += masterEnable.Length;

                Array.Copy(this.Data, dataIndex, timeout, 0, timeout.Length);
                // The 16-bit fields arrive big-endian and are reversed so that BitConverter reads
                // them on a little-endian host; for example, the bytes 0x00 0x3C read as 60.
                Array.Reverse(timeout);
                dataIndex += timeout.Length;

                Array.Copy(this.Data, dataIndex, holdUpTime, 0, holdUpTime.Length);
                Array.Reverse(holdUpTime);
                dataIndex += holdUpTime.Length;

                Array.Copy(this.Data, dataIndex, fallbackMode, 0, fallbackMode.Length);
                Array.Reverse(fallbackMode);
                dataIndex += fallbackMode.Length;

                // The address bytes are swapped in pairs to undo the swap made while encoding.
                Array.Copy(this.Data, dataIndex, masterIP1, 0, masterIP1.Length);
                this.SwapAlternateBytes(masterIP1);
                dataIndex += masterIP1.Length;

                Array.Copy(this.Data, dataIndex, masterIP2, 0, masterIP2.Length);
                this.SwapAlternateBytes(masterIP2);
                dataIndex += masterIP2.Length;

                Array.Copy(this.Data, dataIndex, masterIP3, 0, masterIP3.Length);
                this.SwapAlternateBytes(masterIP3);
                dataIndex += masterIP3.Length;

                // The values are parsed before the configuration is looked up, so a missing
                // configuration leaves the model untouched but the data has still been read.
                IConfiguration generalSettingsConfiguration = this.GetConfiguration();
                if (generalSettingsConfiguration != null)
                {
                    ushort timeElapsed = BitConverter.ToUInt16(timeout, 0);
                    ushort holdUpTimePara = BitConverter.ToUInt16(holdUpTime, 0);
                    ushort fallbackModePara = BitConverter.ToUInt16(fallbackMode, 0);
                    BitArray masterInfo = new BitArray(masterEnable);
                    bool enableMaster = masterInfo[masterEnableBit];
                    IParameter enableIpMasterParameter = generalSettingsConfiguration.GetParameter("EnableIPMaster");
                    IExtendedAttribute enableIpMasterParameterValue = enableIpMasterParameter?.GetAttribute("Value");
                    if (enableIpMasterParameterValue != null)
                    {
                        this.UpdateAttributeValue(enableIpMasterParameterValue, enableMaster);
                    }

                    this.DecodeGenericSettingsParameter(timeElapsed, generalSettingsConfiguration, "TimeOut");
                    this.DecodeGenericSettingsParameter(holdUpTimePara, generalSettingsConfiguration, "HoldUpTime");
                    this.DecodeGenericSettingsParameter(fallbackModePara, generalSettingsConfiguration, "FallbackMode");
                    this.DecodeMasterIpDetails(ref masterIP1, generalSettingsConfiguration, Master1IpAddress);
                    this.DecodeMasterIpDetails(ref masterIP2, generalSettingsConfiguration, Master2IpAddress);
                    this.DecodeMasterIpDetails(ref masterIP3, generalSettingsConfiguration, Master3IpAddress);
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Gets the Master IP Configuration from the device parameters model.
        /// </summary>
        /// <returns>Returns <c>ValorisationModel</c> Configuration of the Master IP.</returns>
        private IConfiguration GetConfiguration()
        {
            return this.deviceParametersModel.GetConfiguration("GenericInformation");
        }

        /// <summary>
        /// Encodes the MasterIP Address Attributes for device communication.
        /// </summary>
        /// <param name="masterIPAddress">The array that represents Byte[4] of ip address to be written to embedded ethernet.</param>
        /// <param name="generalSettingsConfiguration">The Configuration for the IP Address.</param>
        /// <param name="parameterId">The parameter identifier used in E8 Configuration.</param>
        private void EncodeMasterIPDetails(ref byte[] masterIPAddress, IConfiguration generalSettingsConfiguration, string parameterId)
        {
            IParameter masterIPAddressParam1 = generalSettingsConfiguration.GetParameter(parameterId + "1");
            IParameter masterIPAddressParam2 = generalSettingsConfiguration.GetParameter(parameterId + "2");
            IParameter masterIPAddressParam3 = generalSettingsConfiguration.GetParameter(parameterId + "3");
            IParameter masterIPAddressParam4 = generalSettingsConfiguration.GetParameter(parameterId + "4");

            // Array masterIPAddress is an input for encoding the ip address and each byte needs to be assigned individually
            // and not as an array. This is because in an actual scenario we maybe assigning the ip address data at different points
            // in the array ex: masterIPAddress[0-3].
            if (masterIPAddressParam1 != null && masterIPAddressParam2 != null && masterIPAddressParam3 != null && masterIPAddressParam4 != null)
            {
                IExtendedAttribute parameterValue1 = masterIPAddressParam1.GetAttribute("Value");
                IExtendedAttribute parameterValue2 = masterIPAddressParam2.GetAttribute("Value");
                IExtendedAttribute parameterValue3 = masterIPAddressParam3.GetAttribute("Value");
                IExtendedAttribute parameterValue4 = masterIPAddressParam4.GetAttribute("Value");

                if (parameterValue1 != null && parameterValue2 != null && parameterValue3 != null && parameterValue4 != null)
                {
                    int byteIndex = 0;
                    // The octet value is taken from the low-order byte of the parameter value; on
                    // a big-endian host that byte is at index 1.
                    if (!BitConverter.IsLittleEndian)
                    {
                        byteIndex = 1;
                    }

                    masterIPAddress[0] = parameterValue1.AsBytes()[byteIndex];
                    masterIPAddress[1] = parameterValue2.AsBytes()[byteIndex];
                    masterIPAddress[2] = parameterValue3.AsBytes()[byteIndex];
                    masterIPAddress[3] = parameterValue4.AsBytes()[byteIndex];
                }
            }
        }

        /// <summary>
        /// Decode the given generic settings device parameters.
        /// </summary>
        /// <param name="masterIpAddress">The array that represents Byte[4] of ip address to be written to embedded ethernet.</param>
        /// <param name="generalSettingsConfiguration">The Configuration for the IP Address.</param>
        /// <param name="parameterId">The parameter identifier used in E8 Configuration.</param>
        private void DecodeMasterIpDetails(ref byte[] masterIpAddress, IConfiguration generalSettingsConfiguration, string parameterId)
        {
            // In an online compare the device address is compared with the model's dotted string
            // instead of being written to the model.
            if ("OnlineCompare".Equals(this.CurrentUsecase))
            {
                string onlineIpAddressString = string.Format("{0}.{1}.{2}.{3}", masterIpAddress[0], masterIpAddress[1], masterIpAddress[2], masterIpAddress[3]);
                IParameter parameter = generalSettingsConfiguration?.GetParameter(parameterId);
                IExtendedAttribute parameterValue = parameter?.GetAttribute("Value");
                if (parameterValue != null)
                {
                    bool isDefaultIP = parameterValue.AsString().Equals(onlineIpAddressString) || "0.0.0.0".Equals(onlineIpAddressString) && string.IsNullOrEmpty(parameterValue.AsString());
                    IAttribute compareValueParameterValue = parameterValue.Parent.GetChild("ATB#CompareValue") as IAttribute;
                    IAttribute isDifferenceFromCompareValueParameterValue = parameterValue.Parent.GetChild("ATB#IsDifferentFromValue") as IAttribute;
                    if (isDefaultIP && isDifferenceFromCompareValueParameterValue != null)
                    {
                        // When the addresses match, only the difference flag is cleared; the
                        // stored compare value is left as it was.
                        isDifferenceFromCompareValueParameterValue.ChangeFrom(this, false, true);
                    }
                    else if (compareValueParameterValue != null && isDifferenceFromCompareValueParameterValue != null)
                    {
                        // When the addresses differ, the device address is recorded as the compare
                        // value and the difference flag is set.
                        compareValueParameterValue.ChangeFrom(this, onlineIpAddressString, true);
                        isDifferenceFromCompareValueParameterValue.ChangeFrom(this, true, true);
                    }
                }
            }
            else
            {
                // In any other use case the four octet parameters are overwritten with the device
                // bytes; if any one of them is missing, none is updated.
                IParameter masterIPAddressParam1 = generalSettingsConfiguration.GetParameter(parameterId + "1");
                IParameter masterIPAddressParam2 = generalSettingsConfiguration.GetParameter(parameterId + "2");
                IParameter masterIPAddressParam3 = generalSettingsConfiguration.GetParameter(parameterId + "3");
                IParameter masterIPAddressParam4 = generalSettingsConfiguration.GetParameter(parameterId + "4");
                if (masterIPAddressParam1 != null && masterIPAddressParam2 != null && masterIPAddressParam3 != null && masterIPAddressParam4 != null)
                {
                    IExtendedAttribute parameterValue1 = masterIPAddressParam1.GetAttribute("Value");
                    IExtendedAttribute parameterValue2 = masterIPAddressParam2.GetAttribute("Value");
                    IExtendedAttribute parameterValue3 = masterIPAddressParam3.GetAttribute("Value");
                    IExtendedAttribute parameterValue4 = masterIPAddressParam4.GetAttribute("Value");

                    if (parameterValue1 != null && parameterValue2 != null && parameterValue3 != null && parameterValue4 != null)
                    {
                        this.UpdateAttributeValue(parameterValue1, masterIpAddress[0]);
                        this.UpdateAttributeValue(parameterValue2, masterIpAddress[1]);
                        this.UpdateAttributeValue(parameterValue3, masterIpAddress[2]);
                        this.UpdateAttributeValue(parameterValue4, masterIpAddress[3]);
                    }
                }
            }
        }

        /// <summary>
        /// Encode the given generic settings device parameters.
        /// </summary>
        /// <param name="generalSettingsConfiguration">The Configuration for the IP Address.</param>
        /// <param name="parameterId">The parameter identifier used in E8 Configuration.</param>
        /// <returns>The Encoded value for the device paramters.</returns>
        private byte[] EncodeGenericSettingsParameter(IConfiguration generalSettingsConfiguration, string parameterId)
        {
            IParameter parameter = generalSettingsConfiguration.GetParameter(parameterId);
            byte[] encodedValue = new byte[2] { 0, 0 };
            IExtendedAttribute parameterValue = parameter?.GetAttribute("Value");
            if (parameterValue != null)
            {
                // The attribute bytes are reversed whatever their length, so the field's width
                // follows the attribute's byte size.
                encodedValue = parameterValue.AsBytes();
                Array.Reverse(encodedValue);
            }

            return encodedValue;
        }

        /// <summary>
        /// Decodes the various Generic Settings parameters passed and updates the <step name="deviceParametersModel"/>.
        /// </summary>
        /// <param name="parameterValue">Data to be decoded.</param>
        /// <param name="generalSettingsConfiguration">Reference to the generic information configration.</param>
        /// <param name="parameterId">Parameter Identifier for which Generic information needs to be decoded.</param>
        private void DecodeGenericSettingsParameter(ushort parameterValue, IConfiguration generalSettingsConfiguration, string parameterId)
        {
            IParameter parameter = generalSettingsConfiguration.GetParameter(parameterId);
            IExtendedAttribute parameterAttribute = parameter?.GetAttribute("Value");
            if (parameterAttribute != null)
            {
                this.UpdateAttributeValue(parameterAttribute, parameterValue);
            }
        }

        #endregion
    }
}
