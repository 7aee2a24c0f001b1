/*
 * Maps the SNMP settings in the device parameters model to and from a fixed 326-byte section
 * buffer. On encode, each model value goes into its own zero-filled field, the fields are
 * reordered with SwapAlternateBytes, they are packed in a fixed order into Data, and
 * base.EncodeData then runs. On decode, base.DecodeData runs first, the same fields are sliced
 * from Data in the same order, and the model attributes are updated. Both directions use the same
 * field sequence: two 64-byte manager fields, 2 reserved bytes, six 32-byte text fields and a
 * 4-byte trap control word.
 */
namespace EtherNet.BasicEtherNet
{
    using System;
    using System.Text;
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Configurations;
    using ParametersManager.Valorizations.Model;
    using ParametersManager.Valorizations.Parameters;

    /// <summary>
    /// Represents the SNMP handling for the Ethernet Configuration.
    /// </summary>
    public class SNMP : EtherNetSection
    {
        /// <summary>
        /// Initializes a new instance of the SNMP class.
        /// </summary>
        /// <param name="deviceParametersModel">Reference to the Device Parameters Model. </param>
        /// <param name="etherNetConfConstants">Reference to the Ethernet Configuration Constants.</param>
        public SNMP(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants)
            : base(deviceParametersModel, etherNetConfConstants)
        {
        }

        #region IDevice Section Overriden Methods

        /// <summary>
        /// Gets Ethernet SNMP section data
        /// </summary>
        protected override byte[] Data
        {
            get
            {
                // Allocated once on first use and kept. 326 equals the sum of the field sizes used
                // by EncodeData and DecodeData: 64 + 64 + 2 + 6 × 32 + 4.
                return this._data ?? (this._data = new byte[326]);
            }
        }

        /// <summary>
        /// Gets Header Index of SNMP section
        /// </summary>
        protected override ushort HeaderIndex
        {
            get
            {
                // Both section positions come from the constants object given to the constructor,
                // so this class holds no offsets of its own.
                return this.EtherNetConfConstants.SNMP_Basic_HeaderIndex;
            }
        }

        /// <summary>
        /// Gets Data Index of SNMP section
        /// </summary>
        protected override ushort DataIndex
        {
            get
            {
                return this.EtherNetConfConstants.SNMP_Basic_DataIndex;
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
            // Each field starts zero-filled. A value that is shorter than its field, or missing
            // from the model, leaves trailing zero bytes in that field.
            byte[] snmpManager1 = new byte[64];
            byte[] snmpManager2 = new byte[64];
            byte[] reserved = new byte[2];
            byte[] systemName = new byte[32];
            byte[] systemLocation = new byte[32];
            byte[] systemContact = new byte[32];
            byte[] getCommunityName = new byte[32];
            byte[] setCommunityName = new byte[32];
            byte[] trapCommunityName = new byte[32];
            byte[] controlTrap = new byte[4];

            // The try also covers base.EncodeData, so any exception from reading the model,
            // copying the fields or the base encoder is swallowed, and dataToEncode is left as far
            // as it got.
            try
            {
                IConfiguration snmpConfiguration = this.GetConfiguration();

                // When the SNMP configuration is missing, Data is not rewritten, but
                // base.EncodeData still runs with whatever Data already holds: zeros on first use,
                // or the bytes from an earlier decode.
                if (snmpConfiguration != null)
                {
                    this.EncodeServerDetails(ref snmpManager1, snmpConfiguration, "SnmpManager1");
                    this.EncodeServerDetails(ref snmpManager2, snmpConfiguration, "SnmpManager2");

                    // Encoding the reserved bytes directly to 2020 as it holds no user settable parameter.
                    reserved = BitConverter.GetBytes((ushort)8224);

                    this.EncodeSNMPParameter(ref systemName, snmpConfiguration, "SystemName");
                    this.EncodeSNMPParameter(ref systemLocation, snmpConfiguration, "SystemLocation");
                    this.EncodeSNMPParameter(ref systemContact, snmpConfiguration, "SystemContact");
                    this.EncodeSNMPParameter(ref getCommunityName, snmpConfiguration, "GetCommunityName");
                    this.EncodeSNMPParameter(ref setCommunityName, snmpConfiguration, "SetCommunityName");
                    this.EncodeSNMPParameter(ref trapCommunityName, snmpConfiguration, "TrapCommunityName");
                    IParameter controlTrapParameter = snmpConfiguration.GetParameter("ControlTrapEnable");
                    if (controlTrapParameter != null)
                    {
                        IExtendedAttribute controlTrapParameterValue = controlTrapParameter.GetAttribute("Value");
                        if (controlTrapParameterValue != null)
                        {
                            // If the text is not an unsigned integer, TryParse sets trapElement to
                            // 0, so the four control bytes stay zero and no error is raised.
                            uint.TryParse(controlTrapParameterValue.AsString(), out uint trapElement);
                            // BitConverter uses the machine's byte order. On a little-endian
                            // machine a value of 1 gives {01,00,00,00}, and the Reverse below
                            // turns that into {00,00,00,01} before the swap.
                            controlTrap = BitConverter.GetBytes(trapElement);
                        }
                    }

                    // Endianness Correction
                    this.SwapAlternateBytes(snmpManager1);
                    this.SwapAlternateBytes(snmpManager2);
                    this.SwapAlternateBytes(systemName);
                    this.SwapAlternateBytes(systemLocation);
                    this.SwapAlternateBytes(systemContact);
                    // The order of these calls does not matter, because each one works in place on
                    // its own array.
                    this.SwapAlternateBytes(setCommunityName);
                    this.SwapAlternateBytes(getCommunityName);
                    this.SwapAlternateBytes(trapCommunityName);

                    // Reversing the order as done previously in E8 for DWORD type Encoding.
                    Array.Reverse(controlTrap);
                    // Encode reverses and then swaps. DecodeData undoes this with the swap first
                    // and then the reverse, so a change to either step must be mirrored there.
                    this.SwapAlternateBytes(controlTrap);
                    int dataIndex = 0;
                    Array.Copy(snmpManager1, 0, this.Data, dataIndex, snmpManager1.Length);
                    // Assigning the length here gives 64, the same as adding it to the starting
                    // index of 0. Each later field begins where the previous one ended, and the
                    // trap word lands at offset 322.
                    dataIndex = snmpManager1.Length;
                    Array.Copy(snmpManager2, 0, this.Data, dataIndex, snmpManager2.Length);
                    dataIndex += snmpManager2.Length;
                    Array.Copy(reserved, 0, this.Data, dataIndex, reserved.Length);
                    dataIndex += reserved.Length;
                    Array.Copy(systemName, 0, this.Data, dataIndex, systemName.Length);
                    dataIndex += systemName.Length;
                    Array.Copy(systemLocation, 0, this.Data, dataIndex, systemLocation.Length);
                    dataIndex += systemLocation.Length;
                    Array.Copy(systemContact, 0, this.Data, dataIndex, systemContact.Length);
                    dataIndex += systemContact.Length;
                    Array.Copy(getCommunityName, 0, this.Data, dataIndex, getCommunityName.Length);
                    dataIndex += getCommunityName.Length;
                    Array.Copy(setCommunityName, 0, this.Data, dataIndex, setCommunityName.Length);
                    dataIndex += setCommunityName.Length;
                    Array.Copy(trapCommunityName, 0, this.Data, dataIndex, trapCommunityName.Length);
                    dataIndex += trapCommunityName.Length;
                    Array.Copy(controlTrap, 0, this.Data, dataIndex, controlTrap.Length);
                }

                base.EncodeData(ref dataToEncode);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Decodes the data passed and updates the parameters in the <paramref name="deviceParametersModel"/>.
        /// </summary>
        /// <param name="uploadedData"> Data to be decoded. </param>
        /// <param name="currentUsecase">Represents the current Usecase that is in execution.</param>
        /// <exception cref="ArgumentNullException"><paramref name="uploadedData"/> is <c>null</c>.</exception>
        public override void DecodeData(ref byte[] uploadedData, string currentUsecase)
        {
            // The fields below are read from Data only after the base decode has run. An exception
            // from the base call is not caught here.
            base.DecodeData(ref uploadedData, currentUsecase);
            byte[] snmpManager1 = new byte[64];
            byte[] snmpManager2 = new byte[64];
            byte[] reserved = new byte[2];
            byte[] systemName = new byte[32];
            byte[] systemLocation = new byte[32];
            byte[] systemContact = new byte[32];
            byte[] getCommunityName = new byte[32];
            byte[] setCommunityName = new byte[32];
            byte[] trapCommunityName = new byte[32];
            byte[] controlTrap = new byte[4];
            int dataIndex = 0;

            // Any exception is swallowed, so attributes updated before the failure keep their new
            // values and the rest stay unchanged.
            try
            {
                Array.Copy(this.Data, dataIndex, snmpManager1, 0, snmpManager1.Length);
                dataIndex += snmpManager1.Length;

                Array.Copy(this.Data, dataIndex, snmpManager2, 0, snmpManager2.Length);
                dataIndex += snmpManager2.Length;

                Array.Copy(this.Data, dataIndex, reserved, 0, reserved.Length);
                dataIndex += reserved.Length;

                Array.Copy(this.Data, dataIndex, systemName, 0, systemName.Length);
                dataIndex += systemName.Length;

                Array.Copy(this.Data, dataIndex, systemLocation, 0, systemLocation.Length);
                dataIndex += systemLocation.Length;

                Array.Copy(this.Data, dataIndex, systemContact, 0, systemContact.Length);
                dataIndex += systemContact.Length;

                Array.Copy(this.Data, dataIndex, getCommunityName, 0, getCommunityName.Length);
                dataIndex += getCommunityName.Length;

                Array.Copy(this.Data, dataIndex, setCommunityName, 0, setCommunityName.Length);
                dataIndex += setCommunityName.Length;

                Array.Copy(this.Data, dataIndex, trapCommunityName, 0, trapCommunityName.Length);
                dataIndex += trapCommunityName.Length;

                Array.Copy(this.Data, dataIndex, controlTrap, 0, controlTrap.Length);

                IConfiguration snmpConfiguration = this.GetConfiguration();
                // Without the configuration, the fields are sliced but left unswapped and unused,
                // and the model is not touched.
                if (snmpConfiguration != null)
                {
                    this.SwapAlternateBytes(snmpManager1);
                    this.SwapAlternateBytes(snmpManager2);
                    this.SwapAlternateBytes(systemName);
                    this.SwapAlternateBytes(systemLocation);
                    this.SwapAlternateBytes(systemContact);
                    this.SwapAlternateBytes(setCommunityName);
                    this.SwapAlternateBytes(getCommunityName);
                    this.SwapAlternateBytes(trapCommunityName);
                    this.SwapAlternateBytes(controlTrap);

                    this.DecodeServerDetails(ref snmpManager1, snmpConfiguration, "SnmpManager1");
                    this.DecodeServerDetails(ref snmpManager2, snmpConfiguration, "SnmpManager2");
                    this.DecodeSNMPParameter(ref systemName, snmpConfiguration, "SystemName");
                    this.DecodeSNMPParameter(ref systemLocation, snmpConfiguration, "SystemLocation");
                    this.DecodeSNMPParameter(ref systemContact, snmpConfiguration, "SystemContact");
                    this.DecodeSNMPParameter(ref setCommunityName, snmpConfiguration, "SetCommunityName");
                    this.DecodeSNMPParameter(ref getCommunityName, snmpConfiguration, "GetCommunityName");
                    this.DecodeSNMPParameter(ref trapCommunityName, snmpConfiguration, "TrapCommunityName");
                    IParameter controlTrapParameter = snmpConfiguration.GetParameter("ControlTrapEnable");
                    if (controlTrapParameter != null)
                    {
                        IExtendedAttribute controlTrapParameterValue = controlTrapParameter.GetAttribute("Value");
                        if (controlTrapParameterValue != null)
                        {
                            // The bytes are reversed after the swap, mirroring the encode order.
                            // The 32-bit result is then cast to ushort, which keeps only the low
                            // 16 bits: for example, 0x00010002 becomes 2.
                            Array.Reverse(controlTrap);
                            ushort trapElement = (ushort)BitConverter.ToUInt32(controlTrap, 0);
                            this.UpdateAttributeValue(controlTrapParameterValue, trapElement);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Gets the SNMP Configuration from the device parameters model.
        /// </summary>
        /// <returns>Returns <c>ValorisationModel</c> Configuration of the SNMP.</returns>
        private IConfiguration GetConfiguration()
        {
            // Returns null when the model has no configuration with this name, and both EncodeData
            // and DecodeData check for that case.
            return this.deviceParametersModel.GetConfiguration("SNMP");
        }

        /// <summary>
        /// Encodes the SNMP Attributes for device communication.
        /// </summary>
        /// <param name="parameterValue">The array that represents the SNMP parameter to be Encoded.</param>
        /// <param name="snmpConfiguration">The SNMP Configuration.</param>
        /// <param name="snmpParameterId">The parameter identifier used in E8 Configuration.</param>
        private void EncodeSNMPParameter(ref byte[] parameterValue, IConfiguration snmpConfiguration, string snmpParameterId)
        {
            IParameter parameter = snmpConfiguration.GetParameter(snmpParameterId);

            if (parameter != null)
            {
                IExtendedAttribute parameterAttribute = parameter.GetAttribute("Value");
                if (parameterAttribute != null)
                {
                    // The value is taken as raw bytes from the attribute. This method does not
                    // choose a character encoding for it.
                    byte[] snmpParameterValue = parameterAttribute.AsBytes();

                    if ("SystemName".Equals(snmpParameterId))
                    {
                        // A value longer than its 32-byte field is not copied at all, so that
                        // field is sent as all zeros rather than cut short.
                        if (snmpParameterValue.Length <= parameterValue.Length)
                        {
                            // SystemName is capped at 16 bytes even though its field holds 32. A
                            // 20-byte value sends only its first 16 bytes, while a 40-byte value
                            // fails the length check above and sends nothing.
                            Array.Copy(snmpParameterValue, parameterValue, snmpParameterValue.Length >= 16 ? 16 : snmpParameterValue.Length);
                        }
                    }
                    else
                    {
                        if (snmpParameterValue.Length <= parameterValue.Length)
                        {
                            Array.Copy(snmpParameterValue, parameterValue, snmpParameterValue.Length);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decodes the SNMP Attribute and updates the attributes in the <paramref name="snmpConfiguration"/>.
        /// </summary>
        /// <param name="parameterValue">The array that represents the SNMP parameter to be decoded.</param>
        /// <param name="snmpConfiguration">The SNMP Configuration.</param>
        /// <param name="snmpParameterId">The parameter identifier used in E8 Configuration.</param>
        private void DecodeSNMPParameter(ref byte[] parameterValue, IConfiguration snmpConfiguration, string snmpParameterId)
        {
            IParameter parameter = snmpConfiguration.GetParameter(snmpParameterId);
            if (parameter != null)
            {
                IExtendedAttribute parameterAttribute = parameter.GetAttribute("Value");
                if (parameterAttribute != null)
                {
                    // Trim('\0') removes NUL padding from both ends but keeps NULs in the middle.
                    // For example, "public" followed by 26 zero bytes becomes "public", and an
                    // all-zero field becomes an empty string. Bytes above 127 decode as '?' under
                    // ASCII.
                    this.UpdateAttributeValue(parameterAttribute, Encoding.ASCII.GetString(parameterValue).Trim('\0'));
                }
            }
        }

        #endregion
    }
}
