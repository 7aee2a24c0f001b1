/*
 * Converts the BasicDNS configuration to and from an 82-byte section. The section is a two-byte
 * control word whose bit 0 carries the DNSEnabled flag, followed by two 40-byte fields that hold
 * the preferred and alternate server addresses as null-terminated dotted ASCII text. EncodeData
 * builds the text from four octet parameters per server, passes both fields through
 * SwapAlternateBytes and hands Data to the base encoder. DecodeData runs the base decoder first
 * and reads the same layout back from Data. It applies SwapAlternateBytes again before parsing,
 * then either writes the octet parameters or, in OnlineCompare mode, records differences in the
 * CompareValue and IsDifferentFromValue attributes.
 */
using System;
using System.Collections;
using System.Net;
using System.Text;
using EtherNet.BaseEthernet;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace EtherNet.BasicEtherNet
{
    public class DNS : EtherNetSection
    {
        private const ushort DNS_SERVER_ADDRESS_OBTAINING_BIT_LOCATION = 0; //Bit0 is DNS Server Address Obtaining Bit 
        /// <summary>
        /// Name of the single parameter whose Value holds the whole preferred address as a string.
        /// It is read only in OnlineCompare mode; normal decoding writes the four
        /// PreferredDNSServerIP1 to 4 octet parameters instead.
        /// </summary>
        private string PreferredDNSServer
        {
            get { return "PreferredDNSServer"; }
        }

        /// <summary>
        /// Counterpart of PreferredDNSServer for the alternate server, used in the same
        /// OnlineCompare lookup.
        /// </summary>
        private string AlternateDNSServer
        {
            get { return @"AlternateDNSServer"; }
        }

        public DNS(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants)
            : base(deviceParametersModel, etherNetConfConstants) { }

        /// <summary>
        /// Created on first use and then reused. Bytes 0-1 are the control word, 2-41 the preferred
        /// server text and 42-81 the alternate server text, so 2 + 40 + 40 = 82.
        /// </summary>
        protected override byte[] Data
        {
            get { return _data ?? (_data = new byte[82]); }
        }

        protected override ushort HeaderIndex
        {
            get { return this.EtherNetConfConstants.DNS_Basic_HeaderIndex; }
        }

        protected override ushort DataIndex
        {
            get { return this.EtherNetConfConstants.DNS_Basic_DataIndex; }
        }

        public override void EncodeData(ref byte[] dataToEncode)
        {
            // The control word starts at zero. If the configuration, parameter or attribute is
            // missing, the enabled bit is written as 0 and both address fields stay all zeros.
            ushort defaultValue = 0;
            byte[] preferredDnsServer = new byte[40], alternateDnsServer = new byte[40];

            try
            {
                byte[] control = BitConverter.GetBytes(defaultValue);

                IConfiguration dnsConfiguration = this.GetConfiguration();
                if (dnsConfiguration != null)
                {
                    IParameter parameter = dnsConfiguration.GetParameter("DNSEnabled");
                    if (parameter != null)
                    {
                        IExtendedAttribute attribute = (IExtendedAttribute) parameter.GetAttribute("Value");
                        if (attribute != null)
                        {
                            bool value = attribute.AsBoolean();
                            // BitArray index 0 is the lowest bit of the first byte, so an enabled
                            // flag turns the control bytes into 01 00.
                            BitArray controlBitArray = new BitArray(control)
                            {
                                [DNS_SERVER_ADDRESS_OBTAINING_BIT_LOCATION] = value
                            };
                            controlBitArray.CopyTo(control, 0);
                        }
                    }

                    this.EncodePreferredDNSServerDetails(ref preferredDnsServer, dnsConfiguration);
                    this.EncodeAlternateDNSServerDetails(ref alternateDnsServer, dnsConfiguration);
                    // Both address buffers pass through SwapAlternateBytes after the text is
                    // written. DecodeData calls it again on the received fields before reading the
                    // text, so any change to one side needs the same change on the other.
                    SwapAlternateBytes(preferredDnsServer);
                    SwapAlternateBytes(alternateDnsServer);
                }

                // Writes control, preferred and alternate at offsets 0, 2 and 42. This also runs
                // when the configuration is missing, which leaves zeroed address fields in Data.
                Array.Copy(control, 0, this.Data, 0, control.Length);
                int writeOffset = control.Length;
                Array.Copy(preferredDnsServer, 0, this.Data, writeOffset, preferredDnsServer.Length);
                writeOffset += preferredDnsServer.Length;
                Array.Copy(alternateDnsServer, 0, this.Data, writeOffset, alternateDnsServer.Length);
            }
            catch (Exception)
            {
            }

            // Any exception above is swallowed, so the base encoder still runs with whatever part
            // of Data was already written.
            base.EncodeData(ref dataToEncode);
        }

        public override void DecodeData(ref byte[] uploadedData, string currentUsecase)
        {
            // The base decoder runs first; everything below reads from Data rather than from
            // uploadedData.
            base.DecodeData(ref uploadedData, currentUsecase);
            byte[] preferredDnsServer = new byte[40], alternateDnsServer = new byte[40];

            int decodeIndex = 0;
            // The control word is bytes 0-1, and bit 0 of byte 0 is read back as the DNS enabled
            // flag.
            byte[] dnsControl = new byte[2] {Data[decodeIndex], Data[decodeIndex + 1]};
            BitArray controlBitArray = new BitArray(dnsControl);
            decodeIndex += 2;

            // Bytes 2-41 go to the preferred buffer and bytes 42-81 to the alternate buffer.
            Array.Copy(Data, decodeIndex, preferredDnsServer, 0, preferredDnsServer.Length);
            decodeIndex += preferredDnsServer.Length;

            Array.Copy(Data, decodeIndex, alternateDnsServer, 0, alternateDnsServer.Length);
            decodeIndex += alternateDnsServer.Length;

            // Without the BasicDNS configuration the decoded bytes are dropped and no attribute
            // changes.
            IConfiguration dnsConfiguration = this.GetConfiguration();
            if (dnsConfiguration != null)
            {
                this.DecodeDnsEnabled(dnsConfiguration, controlBitArray);
                // The swap is applied before the text is parsed, mirroring the encode side.
                SwapAlternateBytes(preferredDnsServer);
                SwapAlternateBytes(alternateDnsServer);
                this.DecodePreferredDnsServerDetails(preferredDnsServer, dnsConfiguration);
                this.DecodeAlternateDnsServerDetails(alternateDnsServer, dnsConfiguration);
            }
        }

        /// <summary>
        /// All DNS parameters live in the BasicDNS configuration, and it is looked up afresh on
        /// each encode and decode.
        /// </summary>
        private IConfiguration GetConfiguration()
        {
            return this.deviceParametersModel.GetConfiguration("BasicDNS");
        }

        /// <summary>
        /// Fills the alternate-server buffer from AlternateDNSServerIP1 to 4. If any parameter or
        /// Value attribute is missing, the buffer is left all zeros.
        /// </summary>
        private void EncodeAlternateDNSServerDetails(ref byte[] secondaryDNSServer, IConfiguration dnsConfiguration)
        {
            IParameter alternateDNSServerParameter1 = dnsConfiguration.GetParameter("AlternateDNSServerIP1");
            IParameter alternateDNSServerParameter2 = dnsConfiguration.GetParameter("AlternateDNSServerIP2");
            IParameter alternateDNSServerParameter3 = dnsConfiguration.GetParameter("AlternateDNSServerIP3");
            IParameter alternateDNSServerParameter4 = dnsConfiguration.GetParameter("AlternateDNSServerIP4");
            if (alternateDNSServerParameter1 != null && alternateDNSServerParameter2 != null && alternateDNSServerParameter3 != null && alternateDNSServerParameter4 != null)
            {
                IExtendedAttribute alternateDNSServerAttribute1 = (IExtendedAttribute) alternateDNSServerParameter1.GetAttribute("Value");
                IExtendedAttribute alternateDNSServerAttribute2 = (IExtendedAttribute) alternateDNSServerParameter2.GetAttribute("Value");
                IExtendedAttribute alternateDNSServerAttribute3 = (IExtendedAttribute) alternateDNSServerParameter3.GetAttribute("Value");
                IExtendedAttribute alternateDNSServerAttribute4 = (IExtendedAttribute) alternateDNSServerParameter4.GetAttribute("Value");
                if (alternateDNSServerAttribute1 != null && alternateDNSServerAttribute2 != null && alternateDNSServerAttribute3 != null && alternateDNSServerAttribute4 != null)
                {
                    int index = 0;
                    // Takes byte 0 on little-endian hosts and byte 1 otherwise. When AsBytes
                    // returns a two-byte value in host order, that is its low-order byte, so each
                    // octet is in 0-255.
                    if (!BitConverter.IsLittleEndian)
                    {
                        index = 1;
                    }

                    ushort alternateDNSServerValue1 = alternateDNSServerAttribute1.AsBytes()[index];
                    ushort alternateDNSServerValue2 = alternateDNSServerAttribute2.AsBytes()[index];
                    ushort alternateDNSServerValue3 = alternateDNSServerAttribute3.AsBytes()[index];
                    ushort alternateDNSServerValue4 = alternateDNSServerAttribute4.AsBytes()[index];

                    // An address whose octets are all zero stays an empty, all-zero field rather
                    // than the text 0.0.0.0. Decoding turns that empty field back into four zeros.
                    if (alternateDNSServerValue1 != 0 || alternateDNSServerValue2 != 0 || alternateDNSServerValue3 != 0 || alternateDNSServerValue4 != 0)
                    {
                        string ipAddress = alternateDNSServerValue1 + "." + alternateDNSServerValue2 + "." + alternateDNSServerValue3 + "." + alternateDNSServerValue4 + "\0";
                        byte[] asciiString = Encoding.ASCII.GetBytes(ipAddress);
                        Array.Copy(asciiString, 0, secondaryDNSServer, 0, asciiString.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Same steps as the alternate encoder, applied to PreferredDNSServerIP1 to 4 and the
        /// preferred buffer.
        /// </summary>
        private void EncodePreferredDNSServerDetails(ref byte[] primaryDNSServer, IConfiguration dnsConfiguration)
        {
            IParameter preferredDNSServerParameter1 = dnsConfiguration.GetParameter("PreferredDNSServerIP1");
            IParameter preferredDNSServerParameter2 = dnsConfiguration.GetParameter("PreferredDNSServerIP2");
            IParameter preferredDNSServerParameter3 = dnsConfiguration.GetParameter("PreferredDNSServerIP3");
            IParameter preferredDNSServerParameter4 = dnsConfiguration.GetParameter("PreferredDNSServerIP4");
            if (preferredDNSServerParameter1 != null && preferredDNSServerParameter2 != null && preferredDNSServerParameter3 != null && preferredDNSServerParameter4 != null)
            {
                IExtendedAttribute preferredDNSServerAttribute1 = (IExtendedAttribute) preferredDNSServerParameter1.GetAttribute("Value");
                IExtendedAttribute preferredDNSServerAttribute2 = (IExtendedAttribute) preferredDNSServerParameter2.GetAttribute("Value");
                IExtendedAttribute preferredDNSServerAttribute3 = (IExtendedAttribute) preferredDNSServerParameter3.GetAttribute("Value");
                IExtendedAttribute preferredDNSServerAttribute4 = (IExtendedAttribute) preferredDNSServerParameter4.GetAttribute("Value");
                if (preferredDNSServerAttribute1 != null && preferredDNSServerAttribute2 != null && preferredDNSServerAttribute3 != null && preferredDNSServerAttribute4 != null)
                {
                    int index = 0;
                    if (!BitConverter.IsLittleEndian)
                    {
                        index = 1;
                    }

                    ushort preferredDNSServerValue1 = preferredDNSServerAttribute1.AsBytes()[index];
                    ushort preferredDNSServerValue2 = preferredDNSServerAttribute2.AsBytes()[index];
                    ushort preferredDNSServerValue3 = preferredDNSServerAttribute3.AsBytes()[index];
                    ushort preferredDNSServerValue4 = preferredDNSServerAttribute4.AsBytes()[index];

                    if (preferredDNSServerValue1 != 0 || preferredDNSServerValue2 != 0 || preferredDNSServerValue3 != 0 || preferredDNSServerValue4 != 0)
                    {
                        string ipAddress = preferredDNSServerValue1 + "." + preferredDNSServerValue2 + "." + preferredDNSServerValue3 + "." + preferredDNSServerValue4 + "\0";
                        byte[] asciiString = Encoding.ASCII.GetBytes(ipAddress);
                        Array.Copy(asciiString, 0, primaryDNSServer, 0, asciiString.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the decoded enabled bit to the DNSEnabled parameter. The mode test reads the
        /// CurrentUsecase property rather than a method argument.
        /// </summary>
        private void DecodeDnsEnabled(IConfiguration dnsConfiguration, BitArray controlBitArray)
        {
            IParameter parameter = dnsConfiguration.GetParameter("DNSEnabled");
            if (parameter != null)
            {
                IExtendedAttribute attribute = (IExtendedAttribute) parameter.GetAttribute("Value");
                if (attribute != null)
                {
                    // check if currentUsecase = Online Comparison, because we need to update CompareValue and IsDifferentFromValue attributes
                    if ("OnlineCompare".Equals(CurrentUsecase))
                    {
                        // If the stored flag matches the device bit, only IsDifferentFromValue is
                        // cleared. Otherwise the device bit goes into CompareValue and
                        // IsDifferentFromValue is set. Nothing changes when IsDifferentFromValue
                        // is missing, or when CompareValue is missing on a mismatch.
                        bool isSame = attribute.AsBoolean() == controlBitArray[DNS_SERVER_ADDRESS_OBTAINING_BIT_LOCATION];
                        IAttribute compareValue = attribute.Parent.GetChild("ATB#CompareValue") as IAttribute;
                        IAttribute isDifferentFromValue = attribute.Parent.GetChild("ATB#IsDifferentFromValue") as IAttribute;

                        if (isSame && isDifferentFromValue != null)
                        {
                            isDifferentFromValue.ChangeFrom(this, false, true);
                        }
                        else if (compareValue != null && isDifferentFromValue != null)
                        {
                            compareValue.ChangeFrom(this, controlBitArray[DNS_SERVER_ADDRESS_OBTAINING_BIT_LOCATION], true);
                            isDifferentFromValue.ChangeFrom(this, true, true);
                        }
                    }
                    else
                    {
                        // Outside OnlineCompare, the stored value is overwritten with the device
                        // bit.
                        this.UpdateAttributeValue(attribute, controlBitArray[DNS_SERVER_ADDRESS_OBTAINING_BIT_LOCATION]);
                    }
                }
            }
        }

        /// <summary>
        /// Turns the received alternate-server text into either comparison results or octet
        /// parameter updates.
        /// </summary>
        private void DecodeAlternateDnsServerDetails(byte[] alternateDnsServer, IConfiguration dnsConfiguration)
        {
            // Trim strips the terminator and the trailing zero padding, so a field of all zeros
            // becomes an empty string.
            string asciiString = Encoding.ASCII.GetString(alternateDnsServer).Trim('\0');

            // check if currentUsecase = Online Comparison, because we need to update CompareValue and IsDifferentFromValue attributes
            if ("OnlineCompare".Equals(CurrentUsecase))
            {
                IExtendedAttribute attribute = dnsConfiguration.GetParameter(AlternateDNSServer).GetAttribute("Value") as IExtendedAttribute;
                bool isSame = attribute.AsString().Equals(asciiString) || (attribute.AsString().Equals("0.0.0.0") && string.IsNullOrEmpty(asciiString));
                IAttribute compareValue = attribute.Parent.GetChild("ATB#CompareValue") as IAttribute;
                IAttribute isDifferentFromValue = attribute.Parent.GetChild("ATB#IsDifferentFromValue") as IAttribute;

                if (isSame && isDifferentFromValue != null)
                {
                    isDifferentFromValue.ChangeFrom(this, false, true);
                }
                else if (compareValue != null && isDifferentFromValue != null)
                {
                    // On a mismatch, the device text, not the stored value, is saved as
                    // CompareValue.
                    compareValue.ChangeFrom(this, asciiString, true);
                    isDifferentFromValue.ChangeFrom(this, true, true);
                }
            }
            else
            {
                // Normal decoding skips the combined AlternateDNSServer string and writes the four
                // AlternateDNSServerIP octet parameters instead.
                this.UpdateDnsServerIpAttributeValue(dnsConfiguration, "AlternateDNSServerIP", asciiString);
            }
        }

        /// <summary>
        /// Same flow as the alternate decoder. It compares against the PreferredDNSServer string
        /// parameter and otherwise writes the PreferredDNSServerIP octets.
        /// </summary>
        private void DecodePreferredDnsServerDetails(byte[] preferredDnsServer, IConfiguration dnsConfiguration)
        {
            string asciiString = Encoding.ASCII.GetString(preferredDnsServer).Trim('\0');

            // check if currentUsecase = Online Comparison, because we need to update CompareValue and IsDifferentFromValue attributes
            if ("OnlineCompare".Equals(CurrentUsecase))
            {
                IExtendedAttribute attribute = dnsConfiguration.GetParameter(PreferredDNSServer).GetAttribute("Value") as IExtendedAttribute;
                bool isSame = attribute.AsString().Equals(asciiString) || (attribute.AsString().Equals("0.0.0.0") && string.IsNullOrEmpty(asciiString));
                IAttribute compareValue = attribute.Parent.GetChild("ATB#CompareValue") as IAttribute;
                IAttribute isDifferentFromValue = attribute.Parent.GetChild("ATB#IsDifferentFromValue") as IAttribute;

                if (isSame && isDifferentFromValue != null)
                {
                    isDifferentFromValue.ChangeFrom(this, false, true);
                }
                else if (compareValue != null && isDifferentFromValue != null)
                {
                    compareValue.ChangeFrom(this, asciiString, true);
                    isDifferentFromValue.ChangeFrom(this, true, true);
                }
            }
            else
            {
                this.UpdateDnsServerIpAttributeValue(dnsConfiguration, "PreferredDNSServerIP", asciiString);
            }
        }

        /// <summary>
        /// Splits a dotted address string into the four parameters named staticParameterName
        /// followed by 1 to 4, for example PreferredDNSServerIP1. All four parameters and their
        /// Value attributes must exist, or nothing is written.
        /// </summary>
        private void UpdateDnsServerIpAttributeValue(IConfiguration dnsConfiguration, string staticParameterName, string asciiString)
        {
            IParameter serverIpParameter1 = dnsConfiguration.GetParameter(staticParameterName + 1);
            IParameter serverIpParameter2 = dnsConfiguration.GetParameter(staticParameterName + 2);
            IParameter serverIpParameter3 = dnsConfiguration.GetParameter(staticParameterName + 3);
            IParameter serverIpParameter4 = dnsConfiguration.GetParameter(staticParameterName + 4);
            if (serverIpParameter1 != null && serverIpParameter2 != null && serverIpParameter3 != null && serverIpParameter4 != null)
            {
                IExtendedAttribute serverIpAttribute1 = serverIpParameter1.GetAttribute("Value") as IExtendedAttribute;
                IExtendedAttribute serverIpAttribute2 = serverIpParameter2.GetAttribute("Value") as IExtendedAttribute;
                IExtendedAttribute serverIpAttribute3 = serverIpParameter3.GetAttribute("Value") as IExtendedAttribute;
                IExtendedAttribute serverIpAttribute4 = serverIpParameter4.GetAttribute("Value") as IExtendedAttribute;
                if (serverIpAttribute1 != null && serverIpAttribute2 != null && serverIpAttribute3 != null && serverIpAttribute4 != null)
                {
                    byte[] asciiValue = null;
                    if (!string.IsNullOrEmpty(asciiString) && IPAddress.TryParse(asciiString, out IPAddress address))
                    {
                        asciiValue = address?.GetAddressBytes();
                    }
                    this.UpdateAttributeValue(serverIpAttribute1, (asciiValue == null || asciiValue.Length == 0) ? 0 : asciiValue[0]);
                    this.UpdateAttributeValue(serverIpAttribute2, (asciiValue == null || asciiValue.Length < 1) ? 0 : asciiValue[1]);
                    this.UpdateAttributeValue(serverIpAttribute3, (asciiValue == null || asciiValue.Length < 2) ? 0 : asciiValue[2]);
                    this.UpdateAttributeValue(serverIpAttribute4, (asciiValue == null || asciiValue.Length < 3) ? 0 : asciiValue[3]);
                }
            }
        }
    }
}
