/*
 * Converts the DNS settings of the "BasicDNS" configuration to and from an 82-byte block in the
 * section's Data buffer. EncodeData packs an enable flag into bit 0 of a two-byte word. It then
 * writes the preferred and alternate server addresses as zero-terminated dotted ASCII text in two
 * 40-byte fields, passes each field through SwapAlternateBytes, and hands over to the base
 * EncodeData. DecodeData calls the base DecodeData first and splits Data at the same offsets. It
 * applies SwapAlternateBytes to the text fields before parsing them, then writes the enable flag
 * and the four octets of each address back into the configuration's Value attributes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Enumerations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.OsiHelper;
using ParametersManager.Valorizations.Parameters;
using System.Net;
using ParametersManager.Valorizations.Attributes;

namespace EtherNet.EtherNet
{
    /// <summary>
    /// Each address is held as four parameters, one per octet, named ...IP1 to ...IP4 in dotted
    /// order. Encode and decode share that mapping and the offsets 0, 2 and 42.
    /// </summary>
    public class DNS : EtherNetSection
    {
        public DNS(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants, AdvancedBoardType advancedBoardType)
            : base(deviceParametersModel, etherNetConfConstants, advancedBoardType)
        {
        }

        /// <summary>
        /// A subclass can override this to use another configuration. When it returns null,
        /// EncodeData writes an all-zero block and DecodeData updates nothing.
        /// </summary>
        protected virtual IConfiguration GetConfiguration()
        {
            return this.deviceParametersModel.GetConfiguration("BasicDNS");
        }

        /// <summary>
        /// Data is laid out as bytes 0-1 flag word, 2-41 preferred server and 42-81 alternate
        /// server. All three are rebuilt from zero here, so the other fifteen bits of the flag word
        /// are always written as zero.
        /// </summary>
        public override void EncodeData(ref byte[] datatoEncode)
        {
            // A ushort zero gives a two-byte all-zero flag word; only bit 0 can be set below.
            int remainingStorageLength = 0;

            byte[] preferredDNSServerDetails = new byte[40];
            byte[] alternateDNSServerDetails = new byte[40];

            byte[] data = BitConverter.GetBytes((ushort)remainingStorageLength);
            ushort dnsEnabledOrDisabledBit = 0;

            IConfiguration dnsConfiguration = GetConfiguration();
            if (dnsConfiguration != null)
            {
                IParameter dnsEnabledParameter = dnsConfiguration.GetParameter("DNSEnabled");
                if (dnsEnabledParameter != null)
                {
                    IExtendedAttribute dnsEnabledParameterAttribute = dnsEnabledParameter.GetAttribute("Value");
                    if (dnsEnabledParameterAttribute != null)
                    {
                        bool dnsEnabled = dnsEnabledParameterAttribute.AsBoolean();
                        // BitArray index 0 is the lowest bit of data[0], so an enabled DNS shows
                        // as 0x01 in the first byte.
                        BitArray dnsbitArray = new BitArray(data);
                        dnsbitArray[dnsEnabledOrDisabledBit] = dnsEnabled;
                        dnsbitArray.CopyTo(data, 0);
                    }
                }
                // The server fields are filled before the swap; if any of their parameters or
                // attributes is missing they stay all zero.
                EncodePreferredDnsServerDetails(ref preferredDNSServerDetails, dnsConfiguration);
                EncodeAlternateDnsServerDetails(ref alternateDNSServerDetails, dnsConfiguration);

                // DecodeData runs SwapAlternateBytes on these fields before reading them as text,
                // mirroring this step.
                SwapAlternateBytes(preferredDNSServerDetails);
                SwapAlternateBytes(alternateDNSServerDetails);
            }

            // These offsets must match DecodeData: flag word at 0, preferred field at 2, alternate
            // field at 42.
            int startOffset = 0;
            Array.Copy(data, 0, this.Data, startOffset, data.Length);
            startOffset = data.Length;
            Array.Copy(preferredDNSServerDetails, 0, this.Data, startOffset, preferredDNSServerDetails.Length);
            startOffset += preferredDNSServerDetails.Length;
            Array.Copy(alternateDNSServerDetails, 0, this.Data, startOffset, alternateDNSServerDetails.Length);

            // Data is fully populated before the base EncodeData runs.
            base.EncodeData(ref datatoEncode);
        }

        private static void EncodeAlternateDnsServerDetails(ref byte[] secondaryDnsServer, IConfiguration dnsConfiguration)
        {
            IParameter parameterip1Address = dnsConfiguration.GetParameter("AlternateDNSServerIP1");
            IParameter parameterip2Address = dnsConfiguration.GetParameter("AlternateDNSServerIP2");
            IParameter parameterip3Address = dnsConfiguration.GetParameter("AlternateDNSServerIP3");
            IParameter parameterip4Address = dnsConfiguration.GetParameter("AlternateDNSServerIP4");
            if (parameterip1Address != null && parameterip2Address != null && parameterip3Address != null && parameterip4Address != null)
            {
                IExtendedAttribute attributeip1Address = parameterip1Address.GetAttribute("Value");
                IExtendedAttribute attributeip2Address = parameterip2Address.GetAttribute("Value");
                IExtendedAttribute attributeip3Address = parameterip3Address.GetAttribute("Value");
                IExtendedAttribute attributeip4Address = parameterip4Address.GetAttribute("Value");
                if (attributeip1Address != null && attributeip2Address != null && attributeip3Address != null && attributeip4Address != null)
                {
                    int reverseAddingIndex = 0;
                    // Takes one byte of each octet's AsBytes result: index 0 on a little-endian
                    // host and index 1 otherwise. Each octet is therefore 0 to 255.
                    if (!(BitConverter.IsLittleEndian))
                    {
                        reverseAddingIndex = 1;
                    }
                    ushort ip1 = (ushort)attributeip1Address.AsBytes()[reverseAddingIndex];
                    ushort ip2 = (ushort)attributeip2Address.AsBytes()[reverseAddingIndex];
                    ushort ip3 = (ushort)attributeip3Address.AsBytes()[reverseAddingIndex];
                    ushort ip4 = (ushort)attributeip4Address.AsBytes()[reverseAddingIndex];

                    if ((ip1 != 0) || (ip2 != 0) || (ip3 != 0) || (ip4 != 0))
                    {
                        String strAtribute = ip1.ToString() + "." + ip2.ToString() + "." + ip3.ToString() + "." + ip4.ToString() + "\0";
                        var tempAsciiBytes = Encoding.ASCII.GetBytes(strAtribute);
                        Array.Copy(tempAsciiBytes, 0, secondaryDnsServer, 0, tempAsciiBytes.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Same steps as EncodeAlternateDnsServerDetails, applied to the PreferredDNSServerIP1-4
        /// parameters and the first 40-byte field.
        /// </summary>
        private static void EncodePreferredDnsServerDetails(ref byte[] primaryDnsServer, IConfiguration dnsConfiguration)
        {
            IParameter parameterip1Address = dnsConfiguration.GetParameter("PreferredDNSServerIP1");
            IParameter parameterip2Address = dnsConfiguration.GetParameter("PreferredDNSServerIP2");
            IParameter parameterip3Address = dnsConfiguration.GetParameter("PreferredDNSServerIP3");
            IParameter parameterip4Address = dnsConfiguration.GetParameter("PreferredDNSServerIP4");
            if (parameterip1Address != null && parameterip2Address != null && parameterip3Address != null && parameterip4Address != null)
            {
                IExtendedAttribute attributeip1Address = parameterip1Address.GetAttribute("Value");
                IExtendedAttribute attributeip2Address = parameterip2Address.GetAttribute("Value");
                IExtendedAttribute attributeip3Address = parameterip3Address.GetAttribute("Value");
                IExtendedAttribute attributeip4Address = parameterip4Address.GetAttribute("Value");
                if (attributeip1Address != null && attributeip2Address != null && attributeip3Address != null && attributeip4Address != null)
                {
                    int reverseAddingIndex = 0;
                    if (!(BitConverter.IsLittleEndian))
                    {
                        reverseAddingIndex = 1;
                    }
                    ushort ip1 = (ushort)attributeip1Address.AsBytes()[reverseAddingIndex];
                    ushort ip2 = (ushort)attributeip2Address.AsBytes()[reverseAddingIndex];
                    ushort ip3 = (ushort)attributeip3Address.AsBytes()[reverseAddingIndex];
                    ushort ip4 = (ushort)attributeip4Address.AsBytes()[reverseAddingIndex];

                    if ((ip1 != 0) || (ip2 != 0) || (ip3 != 0) || (ip4 != 0))
                    {
                        String strAtribute = ip1.ToString() + "." + ip2.ToString() + "." + ip3.ToString() + "." + ip4.ToString() + "\0";
                        var tempAsciiBytes = Encoding.ASCII.GetBytes(strAtribute);
                        Array.Copy(tempAsciiBytes, 0, primaryDnsServer, 0, tempAsciiBytes.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the layout written by EncodeData. The base DecodeData is called before any byte of
        /// Data is read here.
        /// </summary>
        public override void DecodeData(ref byte[] uploadedData, string currentUsecase)
        {
            base.DecodeData(ref uploadedData, currentUsecase);

            byte[] preferredDNSServerDetails = new byte[40];
            byte[] alternateDNSServerDetails = new byte[40];
            int startOffset = 0;

            // Only bit 0 of this word is used, taken from the lowest bit of Data[0].
            BitArray bitArray = new BitArray(new byte[] { Data[startOffset], Data[startOffset + 1] });
            startOffset = 2;
            // Bytes 2-41 go to the preferred field and bytes 42-81 to the alternate field.
            Array.Copy(Data, startOffset, preferredDNSServerDetails, 0, preferredDNSServerDetails.Length);
            startOffset += preferredDNSServerDetails.Length;
            Array.Copy(Data, startOffset, alternateDNSServerDetails, 0, alternateDNSServerDetails.Length);
            startOffset += alternateDNSServerDetails.Length;

            // Index 0, the same bit EncodeData writes for DNSEnabled.
            ushort dhcpEnabledOrDisabledBit = 0;

            IConfiguration dnsConfiguration = GetConfiguration();
            if (dnsConfiguration != null)
            {
                IParameter dnsEnabledParameter = dnsConfiguration.GetParameter("DNSEnabled");
                if (dnsEnabledParameter != null)
                {
                    IExtendedAttribute dnsEnabledParameterAttribute = dnsEnabledParameter.GetAttribute("Value");
                    if (dnsEnabledParameterAttribute != null)
                    {
                        UpdateAttributeValue(dnsEnabledParameterAttribute, bitArray[dhcpEnabledOrDisabledBit]);
                    }
                }

                // The swap comes before the ASCII decode, the reverse order of EncodeData, which
                // swaps after writing the text.
                SwapAlternateBytes(preferredDNSServerDetails);
                SwapAlternateBytes(alternateDNSServerDetails);

                DecodePreferredDnsServerDetails(preferredDNSServerDetails, dnsConfiguration);
                DecodeAlternateDnsServerDetails(alternateDNSServerDetails, dnsConfiguration);
            }
        }

        /// <summary>
        /// Parses the zero-padded dotted text and writes one octet per parameter. An empty field,
        /// or text that IPAddress.TryParse rejects, resets all four octets to 0, which matches how
        /// EncodeData represents 0.0.0.0.
        /// </summary>
        private void DecodeAlternateDnsServerDetails(byte[] alternateDnsServer, IConfiguration dnsConfiguration)
        {
            IParameter parameterip1Address = dnsConfiguration.GetParameter("AlternateDNSServerIP1");
            IParameter parameterip2Address = dnsConfiguration.GetParameter("AlternateDNSServerIP2");
            IParameter parameterip3Address = dnsConfiguration.GetParameter("AlternateDNSServerIP3");
            IParameter parameterip4Address = dnsConfiguration.GetParameter("AlternateDNSServerIP4");
            if (parameterip1Address != null && parameterip2Address != null && parameterip3Address != null && parameterip4Address != null)
            {
                IExtendedAttribute attributeip1Address = parameterip1Address.GetAttribute("Value");
                IExtendedAttribute attributeip2Address = parameterip2Address.GetAttribute("Value");
                IExtendedAttribute attributeip3Address = parameterip3Address.GetAttribute("Value");
                IExtendedAttribute attributeip4Address = parameterip4Address.GetAttribute("Value");
                if (attributeip1Address != null && attributeip2Address != null && attributeip3Address != null && attributeip4Address != null)
                {
                    // The whole 40-byte field is decoded, and Trim removes the zero padding around
                    // the text. An all-zero field therefore becomes an empty string and takes the
                    // reset branch.
                    string ipAddress = Encoding.ASCII.GetString(alternateDnsServer).Trim('\0');
                    IPAddress address;
                    if (!String.IsNullOrEmpty(ipAddress) && IPAddress.TryParse(ipAddress, out address))
                    {
                        Byte[] addr = address.GetAddressBytes();
                        UpdateAttributeValue(attributeip1Address, addr[0]);
                        UpdateAttributeValue(attributeip2Address, addr[1]);
                        UpdateAttributeValue(attributeip3Address, addr[2]);
                        UpdateAttributeValue(attributeip4Address, addr[3]);
                    }
                    else
                    {
                        attributeip1Address.ChangeFrom(this, 0000, true);
                        attributeip2Address.ChangeFrom(this, 0000, true);
                        attributeip3Address.ChangeFrom(this, 0000, true);
                        attributeip4Address.ChangeFrom(this, 0000, true);
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of DecodeAlternateDnsServerDetails for the first 40-byte field and the
        /// PreferredDNSServerIP1-4 parameters.
        /// </summary>
        private void DecodePreferredDnsServerDetails(byte[] preferredDnsServer, IConfiguration dnsConfiguration)
        {
            IParameter parameterip1Address = dnsConfiguration.GetParameter("PreferredDNSServerIP1");
            IParameter parameterip2Address = dnsConfiguration.GetParameter("PreferredDNSServerIP2");
            IParameter parameterip3Address = dnsConfiguration.GetParameter("PreferredDNSServerIP3");
            IParameter parameterip4Address = dnsConfiguration.GetParameter("PreferredDNSServerIP4");
            if (parameterip1Address != null && parameterip2Address != null && parameterip3Address != null && parameterip4Address != null)
            {
                IExtendedAttribute attributeip1Address = parameterip1Address.GetAttribute("Value");
                IExtendedAttribute attributeip2Address = parameterip2Address.GetAttribute("Value");
                IExtendedAttribute attributeip3Address = parameterip3Address.GetAttribute("Value");
                IExtendedAttribute attributeip4Address = parameterip4Address.GetAttribute("Value");
                if (attributeip1Address != null && attributeip2Address != null && attributeip3Address != null && attributeip4Address != null)
                {
                    string ipAddress = Encoding.ASCII.GetString(preferredDnsServer).Trim('\0');
                    IPAddress address;
                    if (!String.IsNullOrEmpty(ipAddress) && IPAddress.TryParse(ipAddress, out address))
                    {
                        Byte[] addr = address.GetAddressBytes();
                        UpdateAttributeValue(attributeip1Address, addr[0]);
                        UpdateAttributeValue(attributeip2Address, addr[1]);
                        UpdateAttributeValue(attributeip3Address, addr[2]);
                        UpdateAttributeValue(attributeip4Address, addr[3]);
                    }
                    else
                    {
                        attributeip1Address.ChangeFrom(this, 0000, true);
                        attributeip2Address.ChangeFrom(this, 0000, true);
                        attributeip3Address.ChangeFrom(this, 0000, true);
                        attributeip4Address.ChangeFrom(this, 0000, true);
                    }
                }
            }
        }
    }
}
