/*
 * Packs the settings of the "AdvanceDNS" configuration into an 82-byte section and reads them
 * back. EncodeData sets bit 0 of a two-byte control word from DNSEnabled and writes each DNS
 * server as a zero-terminated dotted ASCII string into its own 40-byte block. It passes both
 * blocks through SwapAlternateBytes, then lays out control, preferred and alternate in that order
 * before calling the base class. DecodeData runs the base call first, slices Data at offsets 0, 2
 * and 42, and applies SwapAlternateBytes to the text blocks. It then either writes the values into
 * the model or, in the "OnlineCompare" use case, records differences through the CompareValue and
 * IsDifferentFromValue attributes.
 */
using System;
using System.Collections;
using System.Net;
using System.Text;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace EtherNet.AdvanceEtherNet
{
    public class AdvancedDNS : EtherNetSection
    {

        //Helps to set the Value BitArray 

        #region Constants

        private const ushort DNS_SERVER_ADDRESS_OBTAINING_BIT_LOCATION = 0;

        #endregion

        public AdvancedDNS(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants)
            : base(deviceParametersModel, etherNetConfConstants)
        {
        }

        protected override byte[] Data
        {
            // The buffer is created on first access and reused by later encodes and decodes; 82
            // bytes is 2 control bytes plus two 40-byte server blocks.
            get { return _data ?? (_data = new byte[82]); }
        }

        protected override ushort HeaderIndex
        {
            get { return EtherNetConfConstants.DNS_Advanced_HeaderIndex; }
        }

        protected override ushort DataIndex
        {
            get { return EtherNetConfConstants.DNS_Advanced_DataIndex; }
        }

        public override void EncodeData(ref byte[] datatoEncode)
        {
            ushort data = Convert.ToUInt16(0);

            // Both blocks start zero-filled, so a server with no value, or with all four octets 0,
            // is sent as 40 zero bytes, which decodes to an empty string.
            var primaryServerData = new byte[40];
            var secondryServerDetails = new byte[40]; // The dnsSecondaryservedetails are encodeed

            try
            {
                // BitConverter.GetBytes on a ushort returns two bytes, here both zero, so every
                // control bit except bit 0 is sent cleared.
                var controlBitArray = BitConverter.GetBytes(data);

                //now set the bit array
                var dnsConfiguration = GetConfiguration();
                if (dnsConfiguration != null)
                {
                    // The null-conditional chain yields null when either the parameter or its
                    // Value attribute is missing, and bit 0 then stays 0.
                    var dnsEnabledDetails = dnsConfiguration.GetParameter("DNSEnabled")?.GetAttribute("Value");
                    if (dnsEnabledDetails != null)
                    {
                        var dnsEnabled = dnsEnabledDetails.AsBoolean();

                        // BitArray index 0 is the least significant bit of the first byte; CopyTo
                        // writes the modified bits back into the same two-byte array.
                        var bitArray = new BitArray(controlBitArray) { [DNS_SERVER_ADDRESS_OBTAINING_BIT_LOCATION] = dnsEnabled };
                        bitArray.CopyTo(controlBitArray, 0);
                    }

                    //******************************PreferredDNSServerDetails*********************
                    EncodePreferredDNSServerDetails(ref primaryServerData, dnsConfiguration);

                    //******************************AlternateDNSServer*********************
                    EncodeAlternateDNSServerDetails(ref secondryServerDetails, dnsConfiguration);

                    // Both blocks go through SwapAlternateBytes after their text is written;
                    // DecodeData makes the same call before reading the text back.
                    SwapAlternateBytes(primaryServerData);
                    SwapAlternateBytes(secondryServerDetails);
                }

                //Bit data
                //
                //   15   14   13   12 11 10 9  8  7  6  5  4  3  2      1         0
                // |             Reserved          | Reserved 220-232 | Reserved | DHCP servers |
                // ---------------------------------------------------------------------


                System.Array.Copy(controlBitArray, 0, Data, 0, controlBitArray.Length);
                // Offsets are control at 0-1, preferred block at 2-41 and alternate block at
                // 42-81. When no configuration is found, the zero-filled arrays are still copied,
                // so the whole section becomes zeros.
                var nextArrayIndex = controlBitArray.Length;

                System.Array.Copy(primaryServerData, 0, Data, nextArrayIndex, primaryServerData.Length);
                nextArrayIndex = nextArrayIndex + primaryServerData.Length;

                System.Array.Copy(secondryServerDetails, 0, Data, nextArrayIndex, secondryServerDetails.Length);
            }
            catch (Exception)
            {
            }
            // Exceptions from the block above are caught and ignored, so the base encode still
            // runs with whatever Data holds at that point.
            base.EncodeData(ref datatoEncode);
        }

        public override void DecodeData(ref byte[] uploadedData, string currentUsecase)
        {
            // Everything after this call reads only Data, never uploadedData directly.
            base.DecodeData(ref uploadedData, currentUsecase);

            try
            {
                var primaryServerData = new byte[40];
                var secondryServerDetails = new byte[40]; // The dnsSecondaryservedetails are encodeed
                var srCounter = 0;

                // The first two bytes become a 16-bit BitArray; only bit 0, the DNSEnabled flag,
                // is used later.
                var controlBitArray = new BitArray(new byte[] { Data[srCounter], Data[srCounter + 1] });
                srCounter = 2;

                //***********************************PreferredDNSServerDetails*********************
                System.Array.Copy(Data, srCounter, primaryServerData, 0, primaryServerData.Length);
                srCounter = srCounter + primaryServerData.Length;

                //***********************************AlternateDNSServer*********************
                System.Array.Copy(Data, srCounter, secondryServerDetails, 0, secondryServerDetails.Length);
                srCounter = srCounter + secondryServerDetails.Length;

                var dnsConfiguration = GetConfiguration();
                // Without the configuration the model is left unchanged, even though the blocks
                // were already sliced.
                if (dnsConfiguration == null)
                    return;

                //Bit data
                //
                //   15   14   13   12 11 10 9  8  7  6  5  4  3  2      1         0
                // |             Reserved          | Reserved 220-232 | Reserved | DHCP servers |
                // ---------------------------------------------------------------------

                DecodeDnsEnabled(dnsConfiguration, controlBitArray);

                // The swap runs before the ASCII text is read, which reverses the order used in
                // EncodeData, where it ran after the text was written.
                SwapAlternateBytes(secondryServerDetails);
                SwapAlternateBytes(primaryServerData);

                //**********************************PreferredDNSServerDetails****************

                DecodePreferredDnsServerDetails(primaryServerData, dnsConfiguration);

                //**********************************AlternateDNSServerDetails********
                DecodeAlternateDnsServerDetails(secondryServerDetails, dnsConfiguration);
            }
            catch (Exception)
            {
            }
        }

        private IConfiguration GetConfiguration()
        {
            // This lookup may return null, and both EncodeData and DecodeData check for that
            // before touching parameters.
            return deviceParametersModel.GetConfiguration("AdvanceDNS");
        }

        /// <summary>
        /// Names the parameter that holds the preferred server as one string. It is read only in
        /// the OnlineCompare path; normal decoding writes the four octet parameters instead.
        /// </summary>
        private string PreferredDNSServer
        {
            get
            {
                return "PreferredDNSServerAdv";
            }
        }

        /// <summary>
        /// Counterpart of PreferredDNSServer for the alternate server, likewise read only when
        /// comparing.
        /// </summary>
        private string AlternateDNSServer
        {
            get
            {
                return "AlternateDNSServerAdv";
            }
        }

        /// <summary>
        /// Builds the alternate server text from AlternateDNSServerIP1 to 4. If any of those
        /// parameters or their Value attributes is missing, or all four octets are 0, the block is
        /// left as passed in.
        /// </summary>
        private void EncodeAlternateDNSServerDetails(ref byte[] secondaryDNSServer, IConfiguration dnsConfiguration)
        {
            var alternateDnsServerIP1 = dnsConfiguration.GetParameter("AlternateDNSServerIP1");
            var alternateDnsServerIP2 = dnsConfiguration.GetParameter("AlternateDNSServerIP2");
            var alternateDnsServerIP3 = dnsConfiguration.GetParameter("AlternateDNSServerIP3");
            var alternateDnsServerIP4 = dnsConfiguration.GetParameter("AlternateDNSServerIP4");

            if (alternateDnsServerIP1 != null && alternateDnsServerIP2 != null && alternateDnsServerIP3 != null && alternateDnsServerIP4 != null)
            {
                var alternateDnsServerIP1Details = alternateDnsServerIP1.GetAttribute("Value");
                var alternateDnsServerIP2Details = alternateDnsServerIP2.GetAttribute("Value");
                var alternateDnsServerIP3Details = alternateDnsServerIP3.GetAttribute("Value");
                var alternateDnsServerIP4Details = alternateDnsServerIP4.GetAttribute("Value");
                if (alternateDnsServerIP1Details != null && alternateDnsServerIP2Details != null && alternateDnsServerIP3Details != null && alternateDnsServerIP4Details != null)
                {
                    // Only one element of each attribute's AsBytes() result is used as the octet:
                    // element 0 on little-endian hosts, element 1 otherwise.
                    var index = 0;
                    if (!BitConverter.IsLittleEndian)
                    {
                        index = 1;
                    }
                    var alternateDNSServerIP1 = alternateDnsServerIP1Details.AsBytes()[index];
                    var alternateDNSServerIP2 = alternateDnsServerIP2Details.AsBytes()[index];
                    var alternateDNSServerIP3 = alternateDnsServerIP3Details.AsBytes()[index];
                    var alternateDNSServerIP4 = alternateDnsServerIP4Details.AsBytes()[index];

                    if (!(alternateDNSServerIP1 == 0 && alternateDNSServerIP2 == 0 &&
                        alternateDNSServerIP3 == 0 && alternateDNSServerIP4 == 0))
                    {
                        var aveDnsStringBuilder = alternateDNSServerIP1 + "."
                                                  + alternateDNSServerIP2 + "."
                                                  + alternateDNSServerIP3 + "."
                                                  + alternateDNSServerIP4
                                                  + "\0";
                        var secondaryServer = Encoding.ASCII.GetBytes(aveDnsStringBuilder);
                        System.Array.Copy(secondaryServer, 0, secondaryDNSServer, 0, secondaryServer.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Same steps as EncodeAlternateDNSServerDetails, reading PreferredDNSServerIP1 to 4 into
        /// the preferred block.
        /// </summary>
        private void EncodePreferredDNSServerDetails(ref byte[] primaryDNSServer, IConfiguration dnsConfiguration)
        {
            var preferredDnsServerIP1 = dnsConfiguration.GetParameter("PreferredDNSServerIP1");
            var preferredDnsServerIP2 = dnsConfiguration.GetParameter("PreferredDNSServerIP2");
            var preferredDnsServerIP3 = dnsConfiguration.GetParameter("PreferredDNSServerIP3");
            var preferredDnsServerIP4 = dnsConfiguration.GetParameter("PreferredDNSServerIP4");
            if (preferredDnsServerIP1 != null && preferredDnsServerIP2 != null && preferredDnsServerIP3 != null && preferredDnsServerIP4 != null)
            {
                var preferredDnsServerIP1Details = preferredDnsServerIP1.GetAttribute("Value");
                var preferredDnsServerIP2Details = preferredDnsServerIP2.GetAttribute("Value");
                var preferredDnsServerIP3Details = preferredDnsServerIP3.GetAttribute("Value");
                var preferredDnsServerIP4Details = preferredDnsServerIP4.GetAttribute("Value");
                if (preferredDnsServerIP1Details != null && preferredDnsServerIP2Details != null && preferredDnsServerIP3Details != null && preferredDnsServerIP4Details != null)
                {

                    var index = 0;
                    if (!BitConverter.IsLittleEndian)
                    {
                        index = 1;
                    }
                    var preferredDNSServerIP1 = preferredDnsServerIP1Details.AsBytes()[index];
                    var preferredDNSServerIP2 = preferredDnsServerIP2Details.AsBytes()[index];
                    var preferredDNSServerIP3 = preferredDnsServerIP3Details.AsBytes()[index];
                    var preferredDNSServerIP4 = preferredDnsServerIP4Details.AsBytes()[index];

                    if (!(preferredDNSServerIP1 == 0 && preferredDNSServerIP2 == 0 &&
                           preferredDNSServerIP3 == 0 && preferredDNSServerIP4 == 0))
                    {
                        var pveDnsStringBuilder = preferredDNSServerIP1 + "."
                                                  + preferredDNSServerIP2 + "."
                                                  + preferredDNSServerIP3 + "."
                                                  + preferredDNSServerIP4
                                                  + "\0";

                        var primaryServer = Encoding.ASCII.GetBytes(pveDnsStringBuilder);
                        System.Array.Copy(primaryServer, 0, primaryDNSServer, 0, primaryServer.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Takes the device's DNSEnabled value from bit 0 of the control word.
        /// </summary>
        private void DecodeDnsEnabled(IConfiguration dnsConfiguration, BitArray controlBitArray)
        {
            var dnsEnabled = dnsConfiguration.GetParameter("DNSEnabled");
            if (dnsEnabled != null)
            {
                var dnsEnabledDetails = dnsEnabled.GetAttribute("Value");
                if (dnsEnabledDetails != null)
                {
                    // In OnlineCompare the Value attribute is not changed. A match clears
                    // IsDifferentFromValue; a mismatch stores the device bit in CompareValue and
                    // sets IsDifferentFromValue. If either attribute is absent on a mismatch, or
                    // IsDifferentFromValue is absent on a match, nothing is written.
                    if ("OnlineCompare".Equals(CurrentUsecase))
                    {
                        var isEqual = dnsEnabledDetails.AsBoolean() == controlBitArray[0];
                        var compareAttribute = dnsEnabledDetails.Parent.GetChild("ATB#CompareValue") as IAttribute;
                        var isDifferentAttribute = dnsEnabledDetails.Parent.GetChild("ATB#IsDifferentFromValue") as IAttribute;
                        if (isEqual && isDifferentAttribute != null)
                        {
                            isDifferentAttribute.ChangeFrom(this, false, true);
                        }
                        else if (compareAttribute != null && isDifferentAttribute != null)
                        {
                            compareAttribute.ChangeFrom(this, controlBitArray[0], true);
                            isDifferentAttribute.ChangeFrom(this, true, true);
                        }
                    }
                    else
                    {
                        // Outside OnlineCompare, the device bit overwrites the model's Value.
                        UpdateAttributeValue(dnsEnabledDetails, controlBitArray[0]);
                    }
                }
            }
        }

        private void DecodeAlternateDnsServerDetails(byte[] alternateDnsServer, IConfiguration dnsConfiguration)
        {
            // Trimming '\0' removes the terminator and the zero padding, so an all-zero block
            // yields an empty string.
            var aveDnsString = Encoding.ASCII.GetString(alternateDnsServer).Trim('\0');

            if ("OnlineCompare".Equals(CurrentUsecase))
            {
                var dnsAdvanced = dnsConfiguration.GetParameter(AlternateDNSServer).GetAttribute("Value");
                var isEqual = dnsAdvanced.AsString().Equals(aveDnsString) ||
                               ("0.0.0.0".Equals(dnsAdvanced.AsString()) && string.IsNullOrEmpty(aveDnsString));
                var compareValue = dnsAdvanced.Parent.GetChild("ATB#CompareValue") as IAttribute;
                var isDifferentAttribute = dnsAdvanced.Parent.GetChild("ATB#IsDifferentFromValue") as IAttribute;
                if (isEqual && isDifferentAttribute != null)
                {
                    isDifferentAttribute.ChangeFrom(this, false, true);
                }
                else if (compareValue != null && isDifferentAttribute != null)
                {
                    compareValue.ChangeFrom(this, aveDnsString, true);
                    isDifferentAttribute.ChangeFrom(this, true, true);
                }

            }
            else
            {
                // Outside OnlineCompare, the text is parsed back into the four
                // AlternateDNSServerIP octet parameters.
                UpdateDnsServerIpAttributeValue(dnsConfiguration, "AlternateDNSServerIP", aveDnsString);
            }

        }

        private void DecodePreferredDnsServerDetails(byte[] preferredDnsServer, IConfiguration dnsConfiguration)
        {
            var pveDnsString = Encoding.ASCII.GetString(preferredDnsServer).Trim('\0');

            if ("OnlineCompare".Equals(CurrentUsecase))
            {
                // The parameter and its attribute are used without null checks. A missing one
                // throws, DecodeData's catch absorbs the exception, and the alternate server is
                // then not decoded.
                var dnsAdvanced = dnsConfiguration.GetParameter(PreferredDNSServer).GetAttribute("Value");
                var isEqual = dnsAdvanced.AsString().Equals(pveDnsString) ||
                               ("0.0.0.0".Equals(dnsAdvanced.AsString()) && string.IsNullOrEmpty(pveDnsString));

                var compareValue = dnsAdvanced.Parent.GetChild("ATB#CompareValue") as IAttribute;
                var isDifferentAttribute = dnsAdvanced.Parent.GetChild("ATB#IsDifferentFromValue") as IAttribute;
                if (isEqual && isDifferentAttribute != null)
                {
                    isDifferentAttribute.ChangeFrom(this, false, true);
                }
                else if (compareValue != null && isDifferentAttribute != null)
                {
                    compareValue.ChangeFrom(this, pveDnsString, true);
                    isDifferentAttribute.ChangeFrom(this, true, true);
                }
            }
            else
            {
                UpdateDnsServerIpAttributeValue(dnsConfiguration, "PreferredDNSServerIP", pveDnsString);
            }
        }

        /// <summary>
        /// Writes a dotted address string into the four parameters named staticParameterName plus
        /// "1" to "4". Nothing is written unless all four parameters and their Value attributes
        /// exist.
        /// </summary>
        private void UpdateDnsServerIpAttributeValue(IConfiguration dnsConfiguration, string staticParameterName, string asciiString)
        {
            var dnsIP1 = dnsConfiguration.GetParameter(staticParameterName + "1");
            var dnsIP2 = dnsConfiguration.GetParameter(staticParameterName + "2");
            var dnsIP3 = dnsConfiguration.GetParameter(staticParameterName + "3");
            var dnsIP4 = dnsConfiguration.GetParameter(staticParameterName + "4");

            if (dnsIP1 != null && dnsIP2 != null && dnsIP3 != null && dnsIP4 != null)
            {
                var ipAttribute1 = dnsIP1.GetAttribute("Value");
                var ipAttribute2 = dnsIP2.GetAttribute("Value");
                var ipAttribute3 = dnsIP3.GetAttribute("Value");
                var ipAttribute4 = dnsIP4.GetAttribute("Value");
                if (ipAttribute1 != null && ipAttribute2 != null && ipAttribute3 != null && ipAttribute4 != null)
                {
                    byte[] ipAddressBytes = null;
                    // An empty or unparsable string leaves ipAddressBytes null, so all four octets
                    // are written as 0.
                    if (!string.IsNullOrEmpty(asciiString))
                    {
                        if (IPAddress.TryParse(asciiString, out var ipAddress))
                        {
                            ipAddressBytes = ipAddress?.GetAddressBytes();
                        }
                    }
                    UpdateAttributeValue(ipAttribute1, ipAddressBytes == null || ipAddressBytes.Length == 0 ? 0 : ipAddressBytes[0]);
                    UpdateAttributeValue(ipAttribute2, ipAddressBytes == null || ipAddressBytes.Length < 1 ? 0 : ipAddressBytes[1]);
                    UpdateAttributeValue(ipAttribute3, ipAddressBytes == null || ipAddressBytes.Length < 2 ? 0 : ipAddressBytes[2]);
                    UpdateAttributeValue(ipAttribute4, ipAddressBytes == null || ipAddressBytes.Length < 3 ? 0 : ipAddressBytes[3]);
                }
            }
        }
    }
}
