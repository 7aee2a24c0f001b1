using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Text;


namespace EtherNet.BasicEtherNet
{
    /// <summary>
    /// This class handles Ip configuration segment. It provides methods to get encode technological data.
    /// </summary>
    public class InternetProtocol : EtherNetSection
    {
        private enum IPMode
        {
            None,
            DHCP,
            FIXED
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="InternetProtocol"/> class.
        /// </summary>
        /// <param name="deviceParametersModel">The device parameters model.</param>
        /// <param name="etherNetConfConstants">The ether net conf constants.</param>
        public InternetProtocol(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants)
            : base(deviceParametersModel, etherNetConfConstants)
        {
        }

        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <value>
        /// The data.
        /// </value>
        protected override byte[] Data
        {
            // The block is 182 bytes: 6 leading bytes, the subnet mask at 6, the gateway at 14 and
            // the IP address at 142. 142 + 40 = 182, so the three fields fill the block exactly.
            get { return _data ?? (_data = new byte[182]); }
        }

        /// <summary>
        /// Gets the HeaderIndex.
        /// </summary>
        /// <value>
        /// The HeaderIndex.
        /// </value>
        protected override ushort HeaderIndex
        {
            get { return EtherNetConfConstants.InternetProtocol_Basic_HeaderIndex; }
        }

        /// <summary>
        /// Gets the DataIndex.
        /// </summary>
        /// <value>
        /// The DataIndex.
        /// </value>
        protected override ushort DataIndex
        {
            get { return EtherNetConfConstants.InternetProtocol_Basic_DataIndex; }
        }

        /// <summary>
        /// Encode data.
        /// </summary>
        /// <param name="dataToEncode">The data to encode.</param>
        public override void EncodeData(ref byte[] dataToEncode)
        {
            int index = 0;

            byte[] ipAddress = new byte[40];
            // The subnet mask is stored as four raw octet bytes, not as text.
            byte[] subNetMask = new byte[4];
            byte[] gateway = new byte[64];
            // Any failure is swallowed, and base.EncodeData still runs with whatever Data already
            // holds. A partly filled block is therefore still passed on.
            try
            {
                IConfiguration ramConfigurationFolder = GetConfiguration();
                //Calculate the Ip Address
                string parameterId = GetIpAddressParameterId();
                EncodeIPDetails(ipAddress, ramConfigurationFolder, parameterId);
                // Swapping happens before the copy into Data, so the bytes land in Data already in
                // device order.
                SwapAlternateBytes(ipAddress);

                //Calculate the Ip Subnet Address
                parameterId = GetIpSubNetParameterId();
                EncodeIPSubnetAddressDetails(subNetMask, ramConfigurationFolder, parameterId);
                SwapAlternateBytes(subNetMask);

                //Calculate the Gateway
                parameterId = GetIpGatewayParameterId();
                EncodeIPDetails(gateway, ramConfigurationFolder, parameterId);
                SwapAlternateBytes(gateway);


                // 6 dummy bytes
                index += 6;

                // The index is not advanced by the mask length. The following "+8" covers the 4
                // mask bytes plus 4 gap bytes, placing the gateway at 6 + 8 = 14.
                for (int i = 0; i < subNetMask.Length; ++i)
                {
                    Data[index + i] = subNetMask[i];
                }
                // 8 dummy bytes
                index += 8;


                // The same rule applies here: the "+128" covers the 64 gateway bytes plus 64 gap
                // bytes, placing the IP address at 14 + 128 = 142.
                for (int i = 0; i < gateway.Length; ++i)
                {
                    Data[index + i] = gateway[i];
                }
                // 128 dummy bytes
                index += 128;
                for (int i = 0; i < ipAddress.Length; ++i)
                {
                    Data[index + i] = ipAddress[i];
                }
                // This is written after the fields, inside the 6 leading bytes, so no copy above
                // can overwrite it.
                Data[3] = 0x04; // As this value provided by ATV technology.
            }
            catch (Exception)
            {
            }
            base.EncodeData(ref dataToEncode);
        }

        /// <summary>
        /// Decode data.
        /// </summary>
        /// <param name="uploadedData">The uploaded data.</param>
        /// <param name="currentUsecase">The current usecase.</param>
        public override void DecodeData(ref byte[] uploadedData, string currentUsecase)
        {
            // The base call must run first, because the reads below come from _data.
            base.DecodeData(ref uploadedData, currentUsecase);
            try
            {
                IConfiguration ramConfigurationFolder = GetConfiguration();
                IConfiguration ethernetConfiguration = GetEthernetConfiguration();

                int index = 0;
                // 1st 6 dummy bytes must not be encoded
                index += 6;

                //IP Subnet Mask - after octed swaping, as byte 0 & 1 and byte 2 & 3 are swapped.
                byte[] ipsubNetMask = new byte[4];
                // Offsets here must match EncodeData: mask at 6, gateway at 14, address at 142.
                Array.Copy(_data, index, ipsubNetMask, 0, ipsubNetMask.Length);
                SwapAlternateBytes(ipsubNetMask);

                string parameterId = GetIpSubNetParameterId();
                // Without the GenericInformation configuration, nothing is decoded, including the
                // parts that would only write RAM octets.
                if (null != ethernetConfiguration)
                {
                    DecodeIpSubnetAddressDetails(ipsubNetMask, ramConfigurationFolder, parameterId, ethernetConfiguration);

                    // 8 dummy bytes must not be encoded
                    index += 8;

                    //IP Address for Gateway
                    byte[] ipGateway = new byte[64];
                    Array.Copy(_data, index, ipGateway, 0, ipGateway.Length);
                    // The swap undoes the pair swap made in EncodeData, so the ASCII text reads in
                    // order again.
                    SwapAlternateBytes(ipGateway);

                    parameterId = GetIpGatewayParameterId();
                    DecodeIpAddressDetails(ipGateway, ramConfigurationFolder, parameterId, ethernetConfiguration, Gateway);

                    // 128 dummy bytes must not be encoded
                    index += 128;

                    //IP Address
                    byte[] ipAddress = new byte[40];
                    Array.Copy(_data, index, ipAddress, 0, ipAddress.Length);
                    SwapAlternateBytes(ipAddress);

                    parameterId = GetIpAddressParameterId();
                    DecodeIpAddressDetails(ipAddress, ramConfigurationFolder, parameterId, ethernetConfiguration, IpAddress);

                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Gets the ethernet configuration.
        /// </summary>
        /// <returns></returns>
        protected virtual IConfiguration GetEthernetConfiguration()
        {
            // The "GenericInformation" parameters hold the display strings (IpAddress, SubnetMask,
            // Gateway) used in online comparison.
            return deviceParametersModel.GetConfiguration("GenericInformation");
        }
        /// <summary>
        /// Gets the ip address parameter identifier.
        /// </summary>
        /// <returns></returns>
        protected virtual string GetIpAddressParameterId()
        {
            return "IC0";
        }

        /// <summary>
        /// Gets the ip subnet mask parameter identifier.
        /// </summary>
        /// <returns></returns>
        protected virtual string GetIpSubNetParameterId()
        {
            return "IM0";
        }

        /// <summary>
        /// Gets the ip gateway parameter identifier.
        /// </summary>
        /// <returns></returns>
        protected virtual string GetIpGatewayParameterId()
        {
            return "IG0";
        }

        /// <summary>
        /// Gets the ip mode parameter identifier.
        /// </summary>
        /// <returns></returns>
        protected virtual string GetIpModeParameterId()
        {
            // IPAM uses the same "IM00" identifier for the address-assignment mode.
            return "IM00";
        }

        /// <summary>
        /// Gets the ip display IpAddress.
        /// </summary>
        protected virtual string IpAddress
        {
            get { return "IpAddress"; }
        }

        /// <summary>
        /// Gets the ip display SubnetMask.
        /// </summary>
        protected virtual string SubnetMask
        {
            get { return "SubnetMask"; }
        }

        /// <summary>
        /// Gets the display Gateway.
        /// </summary>
        protected virtual string Gateway
        {
            get { return "Gateway"; }
        }
        #region private Methods
        /// <summary>
        /// Gets the configuration.
        /// </summary>
        /// <returns></returns>
        private  IConfiguration GetConfiguration()
        {
            return deviceParametersModel.GetConfiguration("RAM");
        }
        /// <summary>
        /// Gets the IP mode.
        /// </summary>
        /// <returns></returns>
        private IPMode GetIPMode()
        {
            // Only the value "DHCP" is recognised. Any other value or a missing parameter yields
            // None, and FIXED is never returned.
            IPMode ipMode = IPMode.None;
            string parameterId = GetIpModeParameterId();
            IConfiguration ramFolder = deviceParametersModel.GetConfiguration("RAM");
            var ipModeParameter = ramFolder.GetParameter(parameterId);
            if (null != ipModeParameter)
            {
                var displayAttribute = ipModeParameter.GetAttribute("Value");
                if (null != displayAttribute && displayAttribute.AsString().Equals("DHCP"))
                    ipMode = IPMode.DHCP;
            }
            return ipMode;
        }

        /// <summary>
        /// Encodes the IP details. Encodes either of below
        /// IP Address
        /// IP Gateway
        /// </summary>
        /// <param name="ipAddress">The ip address.</param>
        /// <param name="ipDetailsConfiguration">The ip details configuration.</param>
        /// <param name="parameterId">The parameter identifier.</param>
        private void EncodeIPDetails(byte[] ipAddress, IConfiguration ipDetailsConfiguration, string parameterId)
        {
            var octet1 = ipDetailsConfiguration.GetParameter(parameterId + "1");
            var octet2 = ipDetailsConfiguration.GetParameter(parameterId + "2");
            var octet3 = ipDetailsConfiguration.GetParameter(parameterId + "3");
            var octet4 = ipDetailsConfiguration.GetParameter(parameterId + "4");
            if (null != octet1 && null != octet2 && null != octet3 && null != octet4)
            {
                var valueAttributeOfOctet1 = octet1.GetAttribute("Value");
                var valueAttributeOfOctet2 = octet2.GetAttribute("Value");
                var valueAttributeOfOctet3 = octet3.GetAttribute("Value");
                var valueAttributeOfOctet4 = octet4.GetAttribute("Value");
                if (null != valueAttributeOfOctet1 && null != valueAttributeOfOctet2 && null != valueAttributeOfOctet3 && null != valueAttributeOfOctet4)
                {
                    int index = 0;
                    // The octet is taken from byte 0 on little-endian hosts and byte 1 otherwise.
                    // This assumes each octet value is at least two bytes wide with the value in
                    // its low byte.
                    if (!BitConverter.IsLittleEndian)
                    {
                        index = 1;
                    }

                    var byte1 = valueAttributeOfOctet1.AsBytes()[index];
                    var byte2 = valueAttributeOfOctet2.AsBytes()[index];
                    var byte3 = valueAttributeOfOctet3.AsBytes()[index];
                    var byte4 = valueAttributeOfOctet4.AsBytes()[index];
                    string ip = byte1 + "." + byte2 +
                                "." + byte3 +
                                "." + byte4 + "\0";
                    byte[] ipBytes = Encoding.ASCII.GetBytes(ip);
                    // If any of the four octets or their Value attributes is missing, the buffer
                    // is left all zero.
                    Array.Copy(ipBytes, 0, ipAddress, 0, ipBytes.Length);
                }
            }
        }

        /// <summary>
        /// Encodes the IP subnet address details.
        /// IP Subnet address has to be encoded with octats separating the values of 255.
        /// Hence separate the Ip Subnet address to separate values, and copy the same into the byte[];
        /// </summary>
        /// <param name="ipAddress">The ip address.</param>
        /// <param name="ipDetailsConfiguration">The ip details configuration.</param>
        /// <param name="parameterId">The parameter identifier.</param>
        private void EncodeIPSubnetAddressDetails(byte[] ipAddress, IConfiguration ipDetailsConfiguration, string parameterId)
        {
            var octet1 = ipDetailsConfiguration.GetParameter(parameterId + "1");
            var octet2 = ipDetailsConfiguration.GetParameter(parameterId + "2");
            var octet3 = ipDetailsConfiguration.GetParameter(parameterId + "3");
            var octet4 = ipDetailsConfiguration.GetParameter(parameterId + "4");
            if (null != octet1 && null != octet2 && null != octet3 && null != octet4)
            {
                var valueAttributeOfOctet1 = octet1.GetAttribute("Value");
                var valueAttributeOfOctet2 = octet2.GetAttribute("Value");
                var valueAttributeOfOctet3 = octet3.GetAttribute("Value");
                var valueAttributeOfOctet4 = octet4.GetAttribute("Value");
                if (null != valueAttributeOfOctet1 && null != valueAttributeOfOctet2 && null != valueAttributeOfOctet3 && null != valueAttributeOfOctet4)
                {
                    int index = 0;
                    if (!BitConverter.IsLittleEndian)
                    {
                        index = 1;
                    }

                    ipAddress[0] = valueAttributeOfOctet1.AsBytes()[index];
                    ipAddress[1] = valueAttributeOfOctet2.AsBytes()[index];
                    ipAddress[2] = valueAttributeOfOctet3.AsBytes()[index];
                    ipAddress[3] = valueAttributeOfOctet4.AsBytes()[index];
                }
            }
        }

        /// <summary>
        /// Decodes the IP Address details.
        /// </summary>
        /// <param name="ipAddress">The ip address.</param>
        /// <param name="ipDetailsConfiguration">The ip details configuration.</param>
        /// <param name="parameterId">The parameter identifier.</param>
        /// <param name="ethernetConfiguration"> The Ethernet Configuration container</param>
        /// <param name="compareParameter"> constant which represents the parameter to compare</param>
        private void DecodeIpAddressDetails(byte[] ipAddress, IConfiguration ipDetailsConfiguration, string parameterId, IConfiguration ethernetConfiguration, string compareParameter)
        {
            // Trailing NULs from the zero-padded buffer are removed. Leading or embedded NULs are
            // not.
            string decodedIpAddress = Encoding.ASCII.GetString(ipAddress).Trim(new char[] { '\0' });
            // In online comparison, only the difference flags are updated and the RAM octets are
            // left untouched.
            if ("OnlineCompare".Equals(CurrentUsecase))
            {
                IExtendedAttribute nominalIPADdress = ethernetConfiguration.GetParameter(compareParameter).GetAttribute("Value");
                bool areIPAddressSame = (nominalIPADdress.AsString().Equals(decodedIpAddress)) ||
                                        (("0.0.0.0".Equals(decodedIpAddress)) && string.IsNullOrEmpty(nominalIPADdress.AsString()));
                IAttribute compareWithIpAddress = nominalIPADdress.Parent.GetChild("ATB#CompareValue") as IAttribute;
                IAttribute isDifferentFromGUI = nominalIPADdress.Parent.GetChild("ATB#IsDifferentFromValue") as IAttribute;

                // Without an IsDifferentFromValue child, nothing is flagged.
                if (null != isDifferentFromGUI)
                {
                    if (areIPAddressSame)
                    {
                        isDifferentFromGUI.ChangeFrom(this, false, true);
                    }
                    else if (null != compareWithIpAddress)
                    {
                        // The received address is recorded only when it differs. CompareValue is
                        // not cleared when the values match.
                        compareWithIpAddress.ChangeFrom(this, decodedIpAddress, true);
                        isDifferentFromGUI.ChangeFrom(this, true, true);
                    }

                    // This runs last, so in DHCP mode it overrides the flag set above.
                    // Automatically assigned addresses are never reported as differing.
                    if (GetIPMode().Equals(IPMode.DHCP))
                    {
                        isDifferentFromGUI.ChangeFrom(this, false, true);
                    }
                }

                return;
            }

            var octet1 = ipDetailsConfiguration.GetParameter(parameterId + "1");
            var octet2 = ipDetailsConfiguration.GetParameter(parameterId + "2");
            var octet3 = ipDetailsConfiguration.GetParameter(parameterId + "3");
            var octet4 = ipDetailsConfiguration.GetParameter(parameterId + "4");

            if (null != octet1 && null != octet2 && null != octet3 && null != octet4)
            {
                var valueAttributeOfOctet1 = octet1.GetAttribute("Value");
                var valueAttributeOfOctet2 = octet2.GetAttribute("Value");
                var valueAttributeOfOctet3 = octet3.GetAttribute("Value");
                var valueAttributeOfOctet4 = octet4.GetAttribute("Value");

                if (null != valueAttributeOfOctet1 && null != valueAttributeOfOctet2 && null != valueAttributeOfOctet3 && null != valueAttributeOfOctet4)
                {
                    // Text with fewer than four dot-separated parts, or a non-numeric part, leaves
                    // the octets unchanged. Parts beyond the fourth are ignored.
                    string[] ip = decodedIpAddress.Split('.');
                    if (ip.Length > 3)
                    {
                        ushort parsedOctet1 = 0;
                        ushort parsedOctet2 = 0;
                        ushort parsedOctet3 = 0;
                        ushort parsedOctet4 = 0;
                        // Parsing uses ushort, so parts up to 65535 are accepted and not
                        // range-checked against 255.
                        if (ushort.TryParse(ip[0], out parsedOctet1) && ushort.TryParse(ip[1], out parsedOctet2) && ushort.TryParse(ip[2], out parsedOctet3) && ushort.TryParse(ip[3], out parsedOctet4))
                        {
                            // In DHCP mode, an all-zero address is not written, so it cannot
                            // overwrite the stored octets. In any other mode, zeros are written.
                            if (!GetIPMode().Equals(IPMode.DHCP) || parsedOctet1 != 0 || parsedOctet2 != 0 || parsedOctet3 != 0 || parsedOctet4 != 0)
                            {
                                valueAttributeOfOctet1.ChangeFrom(this, parsedOctet1, true);
                                valueAttributeOfOctet2.ChangeFrom(this, parsedOctet2, true);
                                valueAttributeOfOctet3.ChangeFrom(this, parsedOctet3, true);
                                valueAttributeOfOctet4.ChangeFrom(this, parsedOctet4, true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decodes the ip subnet address details.
        /// </summary>
        /// <param name="ipSubnetAddress">The ip subnet address.</param>
        /// <param name="ipDetailsConfiguration">The ip details configuration.</param>
        /// <param name="parameterId">The parameter identifier.</param>
        /// <param name="ethernetConfiguration"> The Ethernet Configuration container</param>
        private void DecodeIpSubnetAddressDetails(byte[] ipSubnetAddress, IConfiguration ipDetailsConfiguration, string parameterId, IConfiguration ethernetConfiguration)
        {
            // Online comparison only updates the difference flags and returns without writing the
            // RAM octets.
            if ("OnlineCompare".Equals(CurrentUsecase))
            {
                /*As the subnet address is spread across 4 different bytes in BasicEtherNet drive param container
                * need to merge all these 4 bytes and compare it with the ethernet param container for generating difference*/
                string receivedSubnet = string.Format("{0}.{1}.{2}.{3}", ipSubnetAddress[0], ipSubnetAddress[1], ipSubnetAddress[2], ipSubnetAddress[3]);

                IExtendedAttribute nominalSubNetMask = ethernetConfiguration.GetParameter(SubnetMask).GetAttribute("Value");
                // Unlike the address comparison, no empty-value case is accepted here. An empty
                // display mask always differs.
                bool areSameSubnetMask = nominalSubNetMask.AsString().Equals(receivedSubnet);
                IAttribute compareWithSubnetMask = nominalSubNetMask.Parent.GetChild("ATB#CompareValue") as IAttribute;
                IAttribute isDifferentFromGUI = nominalSubNetMask.Parent.GetChild("ATB#IsDifferentFromValue") as IAttribute;

                if (areSameSubnetMask && null != isDifferentFromGUI)
                {
                    isDifferentFromGUI.ChangeFrom(this, false, true);
                }
                else if (null != compareWithSubnetMask && null != isDifferentFromGUI)
                {
                    {
                        compareWithSubnetMask.ChangeFrom(this, receivedSubnet, true);
                        isDifferentFromGUI.ChangeFrom(this, true, true);
                    }
                }

                // This runs last so that DHCP mode clears any difference flagged above.
                if (GetIPMode().Equals(IPMode.DHCP) && isDifferentFromGUI != null)
                {
                    if (isDifferentFromGUI != null)
                        isDifferentFromGUI.ChangeFrom(this, false, true);
                }

                return;
            }

            var octet1 = ipDetailsConfiguration.GetParameter(parameterId + "1");
            var octet2 = ipDetailsConfiguration.GetParameter(parameterId + "2");
            var octet3 = ipDetailsConfiguration.GetParameter(parameterId + "3");
            var octet4 = ipDetailsConfiguration.GetParameter(parameterId + "4");

            if (null != octet1 && null != octet2 && null != octet3 && null != octet4)
            {
                var valueAttributeOfOctet1 = octet1.GetAttribute("Value");
                var valueAttributeOfOctet2 = octet2.GetAttribute("Value");
                var valueAttributeOfOctet3 = octet3.GetAttribute("Value");
                var valueAttributeOfOctet4 = octet4.GetAttribute("Value");
                if (null != valueAttributeOfOctet1 && null != valueAttributeOfOctet2 && null != valueAttributeOfOctet3
                   && null != valueAttributeOfOctet4 && null != ipSubnetAddress && ipSubnetAddress.Length == 4)
                {
                    // This applies the same DHCP rule as for addresses: an all-zero mask received
                    // in DHCP mode keeps the stored octets.
                    if (!GetIPMode().Equals(IPMode.DHCP) || ipSubnetAddress[0] != 0 || ipSubnetAddress[1] != 0 || ipSubnetAddress[2] != 0 || ipSubnetAddress[3] != 0)
                    {
                        valueAttributeOfOctet1.ChangeFrom(this, ipSubnetAddress[0], true);
                        valueAttributeOfOctet2.ChangeFrom(this, ipSubnetAddress[1], true);
                        valueAttributeOfOctet3.ChangeFrom(this, ipSubnetAddress[2], true);
                        valueAttributeOfOctet4.ChangeFrom(this, ipSubnetAddress[3], true);
                    }
                }
            }
        }
        #endregion
    }
}
