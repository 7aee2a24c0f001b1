namespace EtherNet.BasicEtherNet
{
    using System;
    using System.Collections;
    using System.Text;
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Configurations;
    using ParametersManager.Valorizations.Model;
    using ParametersManager.Valorizations.Parameters;

    /// <summary>
    /// Represents the IP WhiteListProtocols handling for the Ethernet Configuration.
    /// </summary>
    public class IPWhiteList : EtherNetSection
    {
        /// <summary>
        /// Initializes a new instance of the IPWhiteList class.
        /// </summary>
        /// <param name="deviceParametersModel">Reference to the Device Parameters Model. </param>
        /// <param name="etherNetConfConstants">Reference to the Ethernet Configuration Constants.</param>
        public IPWhiteList(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants)
            : base(deviceParametersModel, etherNetConfConstants)
        {
        }

        /// <summary>
        /// Encodes the data for the <paramref name="dataToEncode"/> byte array passed.
        /// </summary>
        /// <param name="dataToEncode">Data to Encode.</param>
        /// <exception cref="ArgumentNullException"> <paramref name="dataToEncode"/> is <c>null</c>.</exception>
        public override void EncodeData(ref byte[] dataToEncode)
        {
            // The whitelist block is 422 bytes: a 2-byte control word followed by ten entries of 2
            // control bytes and 40 address bytes each (2 + 10 * 42 = 422).
            int dataIndex = 0;

            // Any exception while reading the model goes on to the caller, and the partly written
            // section data is not passed on to the base encoder.
            try
            {
                IConfiguration ipWhiteListConfiguration = this.GetConfiguration();

                if (ipWhiteListConfiguration != null)
                {
                    IParameter enableWhiteList = ipWhiteListConfiguration.GetParameter("EnableWhiteList");
                    IParameter enableSubnet = ipWhiteListConfiguration.GetParameter("EnableSubnet");
                    IParameter enableIPV4 = ipWhiteListConfiguration.GetParameter("EnableIPV4");
                    IParameter enableIPV6 = ipWhiteListConfiguration.GetParameter("EnableIPV6");

                    // The control word is seeded from the current section bytes, so bits other
                    // than 12 to 15 keep whatever value the section data already held.
                    byte[] set = new byte[2] { Data[dataIndex], Data[dataIndex + 1] };
                    BitArray dataPresent = new BitArray(set);
                    // Bits 15 down to 12 of the 16-bit control word hold the whitelist, subnet,
                    // IPv4 and IPv6 enable flags; BitArray numbers bits from the least significant
                    // bit of the first byte, so bit 15 is the top bit of the second byte.
                    this.EncodeParameter(enableWhiteList, dataPresent, 15);
                    this.EncodeParameter(enableSubnet, dataPresent, 14);
                    this.EncodeParameter(enableIPV4, dataPresent, 13);
                    this.EncodeParameter(enableIPV6, dataPresent, 12);

                    int numberOfControlBits = 10;
                    dataIndex = 2;
                    // Entry numbers run from 1 to 10 to match the parameter names "IPAddress1" to
                    // "IPAddress10" and "WhiteList_Access1" to "WhiteList_Access10".
                    for (int i = 1; i <= 10; i++)
                    {
                        // Fresh buffers for every entry make a missing parameter encode as two
                        // zero control bytes and forty zero address bytes rather than the previous
                        // entry's values.
                        byte[] items = new byte[2];
                        byte[] whiteListedIPAddress = new byte[40];
                        bool ipWhiteListed = false;
                        IParameter ipAddparameter = ipWhiteListConfiguration.GetParameter("IPAddress" + i.ToString());
                        IParameter accessparameter = ipWhiteListConfiguration.GetParameter("WhiteList_Access" + i.ToString());
                        this.EncodeWhiteListedIPAddressDetails(ipAddparameter, accessparameter, ref whiteListedIPAddress, ref items, ref ipWhiteListed);
                        // The copy length is the length of the array returned for access, so an
                        // access value longer than 2 bytes would shift every later entry.
                        Array.Copy(items, 0, this._data, dataIndex, items.Length);
                        dataIndex += items.Length;
                        // Each entry advances the index by 42 bytes, so entry i starts at offset 2
                        // + (i - 1) * 42; for example, entry 10 starts at offset 380.
                        Array.Copy(whiteListedIPAddress, 0, this._data, dataIndex, whiteListedIPAddress.Length);
                        dataIndex += whiteListedIPAddress.Length;
                    }

                    // A new BitArray is all false and k never changes, so this loop writes false
                    // into bit 0 of the control word eight times.
                    BitArray addressInstanceControlBits = new BitArray(numberOfControlBits);
                    int j = 0;
                    int k = 0;
                    for (; j <= 7; j++)
                    {
                        dataPresent[k] = addressInstanceControlBits[j];
                    }

                    dataPresent.CopyTo(set, 0);
                    // The first control byte is overwritten with 10 after the bit copy, so the bit
                    // changes made above land in the block only for the second byte.
                    set[0] = 10;
                    Array.Copy(set, 0, this._data, 0, set.Length);
                }
            }
            catch (Exception)
            {
                throw;
            }

            // The base encoder is called when the configuration is missing too.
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
            // The base decoder runs first because the reads below take their bytes from Data
            // rather than from uploadedData.
            base.DecodeData(ref uploadedData, currentUsecase);
            int dataIndex = 0;
            // Read before the try block, so a section shorter than 2 bytes throws out of this
            // method instead of being swallowed.
            byte[] controlBits = new byte[2] { Data[dataIndex], Data[dataIndex + 1] };

            BitArray dataPresent = new BitArray(controlBits);

            dataIndex = 2;
            // One 40-byte buffer is reused for all ten entries; each pass overwrites it in full
            // before it is read.
            byte[] whiteListedIpAddress = new byte[40];
            try
            {
                IConfiguration ipWhiteListConfiguration = this.GetConfiguration();

                if (ipWhiteListConfiguration != null)
                {
                    IParameter whiteListEnabled = ipWhiteListConfiguration.GetParameter("EnableWhiteList");
                    IParameter subnetEnable = ipWhiteListConfiguration.GetParameter("EnableSubnet");
                    IParameter ipv4Enabled = ipWhiteListConfiguration.GetParameter("EnableIPV4");
                    IParameter ipv6Enable = ipWhiteListConfiguration.GetParameter("EnableIPV6");

                    this.DecodeParameter(whiteListEnabled, dataPresent, 15);
                    this.DecodeParameter(subnetEnable, dataPresent, 14);
                    this.DecodeParameter(ipv4Enabled, dataPresent, 13);
                    this.DecodeParameter(ipv6Enable, dataPresent, 12);

                    byte emptyControlByte = 0;
                    BitArray multiAccessInstanceControlBits = new BitArray(new byte[] { emptyControlByte });
                    int j = 0;
                    int k = 0;
                    while (j <= 7)
                    {
                        multiAccessInstanceControlBits[k] = dataPresent[j];
                        j++;
                        k++;
                    }

                    for (int i = 1; i <= 10; i++)
                    {
                        // Only the two low bits of each entry's first control byte carry the
                        // access level.
                        BitArray controlInfo = new BitArray(new byte[] { Data[dataIndex], Data[dataIndex + 1] });

                        dataIndex += 2;

                        byte[] access = new byte[1];
                        // Only bits 0 and 1 are copied out, so access is between 0 and 3; for
                        // example, control byte 0x07 gives access 3.
                        BitArray accessInfo = new BitArray(new byte[] { access[0] });
                        accessInfo.SetAll(false);
                        accessInfo[0] = controlInfo[0];
                        accessInfo[1] = controlInfo[1];
                        accessInfo.CopyTo(access, 0);

                        Array.Copy(Data, dataIndex, whiteListedIpAddress, 0, whiteListedIpAddress.Length);
                        dataIndex += whiteListedIpAddress.Length;
                        // The address bytes are swapped back in pairs to undo the swap made while
                        // encoding.
                        SwapAlternateBytes(whiteListedIpAddress);

                        IParameter ipAddparameter = ipWhiteListConfiguration.GetParameter("IPAddress" + i.ToString());
                        IParameter accessparameter = ipWhiteListConfiguration.GetParameter("WhiteList_Access" + i.ToString());
                        this.DecodeWhiteListedIPAddressDetails(ipAddparameter, accessparameter, whiteListedIpAddress, access[0]);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #region IDevice Section Overriden Methods

        /// <summary>
        /// Gets Ethernet IP WhiteListProtocol section data
        /// </summary>
        protected override byte[] Data
        {
            get
            {
                // Allocated on first use and kept, so encode and decode share one buffer for the
                // lifetime of the section.
                return this._data ?? (this._data = new byte[422]);
            }
        }

        /// <summary>
        /// Gets Header Index of IP WhiteListProtocol section
        /// </summary>
        protected override ushort HeaderIndex
        {
            get
            {
                return this.EtherNetConfConstants.IPWhiteList_Basic_HeaderIndex;
            }
        }

        /// <summary>
        /// Gets Data Index of IP WhiteListProtocol section
        /// </summary>
        protected override ushort DataIndex
        {
            get
            {
                return this.EtherNetConfConstants.IPWhiteList_Basic_DataIndex;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Gets the IP WhiteListProtocol Configuration from the device parameters model.
        /// </summary>
        /// <returns>Returns <c>ValorisationModel</c> Configuration of the IP WhiteListProtocol.</returns>
        private IConfiguration GetConfiguration()
        {
            return this.deviceParametersModel.GetConfiguration("EmbeddedWhiteListConfiguration");
        }

        /// <summary>
        /// Encodes the WhiteListedIP Address Attributes for device communication.
        /// </summary>
        /// <param name="IPAddparameter">The address instance 1 to 10.</param>
        /// <param name="AccessParam">The access parameter of this white listed entry.</param>
        /// <param name="whiteListedIPAddress">The Array that holds the WhiteListed IPAddress to be updated.</param>
        /// <param name="access">The Array that holds the access parameters for these white listed entries.</param>
        /// <param name="ipWhiteListed">The data byte that represents the control bits for this white listed entry.</param>
        private void EncodeWhiteListedIPAddressDetails(IParameter IPAddparameter, IParameter AccessParam, ref byte[] whiteListedIPAddress, ref byte[] access, ref bool ipWhiteListed)
        {
            if (IPAddparameter != null && AccessParam != null)
            {
                IExtendedAttribute ipAddressParameterValue = IPAddparameter.GetAttribute("Value");
                IExtendedAttribute accessParameterValue = AccessParam.GetAttribute("Value");
                if (ipAddressParameterValue != null && accessParameterValue != null)
                {
                    // The address is taken as ASCII text, not four numeric bytes; text longer than
                    // 40 bytes makes Array.Copy throw, and EncodeData passes it on.
                    byte[] ipAdd = Encoding.ASCII.GetBytes(ipAddressParameterValue.AsString());

                    Array.Copy(ipAdd, 0, whiteListedIPAddress, 0, ipAdd.Length);
                    // Swapping in pairs matches the device's 16-bit word byte order; the swap is
                    // undone when decoding.
                    SwapAlternateBytes(whiteListedIPAddress);
                    access = accessParameterValue.AsBytes();
                }
            }
        }

        /// <summary>
        /// Encodes a parameter value.
        /// </summary>
        /// <param name="parameter">The parameter that needs to be Encoded.</param>
        /// <param name="controlBitArray">The BitArray that holds the control bits.</param>
        /// <param name="bitLocation">The location on which this parameter enable disable information needs to be updated.</param>
        private void EncodeParameter(IParameter parameter, BitArray controlBitArray, ushort bitLocation)
        {
            if (parameter != null)
            {
                IExtendedAttribute parameterValue = parameter.GetAttribute("Value");
                if (parameterValue != null)
                {
                    // Only the exact string "Enable" sets the bit; any other value, whatever its
                    // case, clears it.
                    bool enableFlag = Equals(parameterValue.AsString(), "Enable");
                    controlBitArray[bitLocation] = enableFlag;
                }
            }
        }

        /// <summary>
        /// Decodes the WhiteListed IP Address details and updates the attributes in the <paramref name="deviceParametersModel"/>.
        /// </summary>
        /// <param name="IpAddparameter">The whitelisted address instance 1 to 10.</param>
        /// <param name="AccessParam">The access parameter of this white listed entry.</param>
        /// <param name="whiteListedIPAddress">The Array that holds the WhiteListed IPAddress.</param>
        /// <param name="access">The data byte that represents the access parameters for these white listed entries.</param>
        private void DecodeWhiteListedIPAddressDetails(IParameter IpAddparameter, IParameter AccessParam, byte[] whiteListedIPAddress, int access)
        {
            if (IpAddparameter != null && AccessParam != null)
            {
                IExtendedAttribute ipAddressParameterValue = IpAddparameter.GetAttribute("Value");
                IExtendedAttribute accessParameterValue = AccessParam.GetAttribute("Value");
                if (ipAddressParameterValue != null && accessParameterValue != null)
                {
                    // Trailing zero bytes are not trimmed here, so they remain part of the stored
                    // address string.
                    string ipAdd = Encoding.ASCII.GetString(whiteListedIPAddress);
                    this.UpdateAttributeValue(ipAddressParameterValue, ipAdd);

                    string accessString = null;

                    // Access value 2 matches no branch and stores a null access string.
                    if (access == 3)
                    {
                        accessString = "ReadWrite";
                    }
                    else if (access == 1)
                    {
                        accessString = "Read";
                    }
                    else if (access == 0)
                    {
                        accessString = "No";
                    }

                    this.UpdateAttributeStringValue(accessParameterValue, accessString);
                }
            }
        }

        /// <summary>
        /// Decodes a paramater value and updates the <paramref name="deviceParametersModel"/>.
        /// </summary>
        /// <param name="parameter">The parameter that needs to be decoded.</param>
        /// <param name="controlBitArray">The BitArray that holds the control bits.</param>
        /// <param name="bitLocation">The location on which this parameter enable disable information exists.</param>
        private void DecodeParameter(IParameter parameter, BitArray controlBitArray, ushort bitLocation)
        {
            if (parameter != null)
            {
                IExtendedAttribute parameterValue = parameter.GetAttribute("Value");
                if (parameterValue != null)
                {
                    this.UpdateAttributeValue(parameterValue, controlBitArray[bitLocation]);
                }
            }
        }

        #endregion
    }
}
