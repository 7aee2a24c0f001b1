/*
 * Converts the 182-byte advanced internet-protocol block to and from the RAM parameters for IP
 * address, subnet mask and gateway. The block holds the subnet as four raw bytes at offset 6, the
 * gateway as NUL-terminated ASCII text in 64 bytes at offset 14, and the IP address as ASCII text
 * in 40 bytes at offset 142. Each field passes through SwapAlternateBytes in both directions. Each
 * address is spread over four parameters whose ids are a prefix followed by the digits 1 to 4.
 * When DecodeData runs in the OnlineCompare use case, it compares values with
 * GenericInformationAdvanced parameters and flags them rather than writing them, and DHCP mode
 * clears those flags.
 */
using System;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Attributes;
using System.Text;

namespace EtherNet.AdvanceEtherNet
{
    public class AdvancedInternetProtocol: EtherNetSection
    {
        #region Constructors

        public AdvancedInternetProtocol(IModel deviceParametersModel,
                                        EtherNetConfConstants etherNetConfConstants)
            : base(deviceParametersModel, etherNetConfConstants)
        {
        }

        #endregion

        protected override byte[] Data
        {
            get
            {
                if (_data == null)
                {
                    // Slots are 6 leading bytes, 8 for the subnet, 128 for the gateway and 40 for
                    // the IP address, so the address ends exactly at byte 182.
                    _data = new byte[182];//6+8+128+40 =182
                }

                return _data;
            }
        }

        /// <summary>
        /// The header and data indexes both come from the shared constants object passed to the
        /// constructor.
        /// </summary>
        protected override ushort HeaderIndex => EtherNetConfConstants.InternetProtocol_Advanced_HeaderIndex;

        protected override ushort DataIndex => EtherNetConfConstants.InternetProtocol_Advanced_DataIndex;

        #region Methods

        public override void EncodeData(ref byte[] datatoEncode)
        {
            var tempIndex = 0;
            try
            {
                // These are the widths used inside each slot: the subnet uses 4 of its 8 bytes and
                // the gateway 64 of its 128. The buffers start zeroed, so a missing parameter
                // yields an all-zero field.
                var ipAddress = new byte[40];
                var ipSubnetAddress = new byte[4];
                var ipGateway = new byte[64];

                // IP address information

                IConfiguration ipDetailsConfiguration = GetConfiguration();
                string parameterId = GetIpAddressParameterId();
                EncodeIPDetails(ipAddress, ipDetailsConfiguration, parameterId);

                // Each field is swapped before it is copied into Data, and DecodeData makes the
                // same call after copying it back out.
                SwapAlternateBytes(ipAddress);

                // IP subnet address information
                parameterId = GetIpSubNetParameterId();
                EncodeIPSubnetAddressDetails(ipSubnetAddress, ipDetailsConfiguration, parameterId);

                SwapAlternateBytes(ipSubnetAddress);

                // IP gateway information
                parameterId = GetIpGatewayParameterId();
                EncodeIPDetails(ipGateway, ipDetailsConfiguration, parameterId);

                SwapAlternateBytes(ipGateway);


                // The first 6 bytes are left as they are, except byte 3, which is set below.
                tempIndex += 6;
                Array.Copy(ipSubnetAddress, 0, Data, tempIndex, ipSubnetAddress.Length);
                tempIndex += 8;
                // The gateway starts at offset 6 + 8 = 14.
                Array.Copy(ipGateway, 0, Data, tempIndex, ipGateway.Length);
                tempIndex += 128;
                // The IP address starts at offset 14 + 128 = 142, and its 40 bytes end at 182.
                Array.Copy(ipAddress, 0, Data, tempIndex, ipAddress.Length);
                // Set only when no exception occurred earlier in the try block.
                Data[3] = 0x04;
            }
            catch (Exception) { }

            // Runs even if an exception stopped the copying; fields not reached keep their
            // previous bytes.
            base.EncodeData(ref datatoEncode);
        }

        public override void DecodeData(ref byte[] uploadedData, string currentUsecase)
        {
            // Called before _data is read, so the fields below are taken from whatever the base
            // decoder left in the buffer.
            base.DecodeData(ref uploadedData, currentUsecase);
            try
            {
                IConfiguration ramConfiguration = GetConfiguration();
                // Holds the project-side values that the OnlineCompare branches compare against.
                IConfiguration ethernetConfiguration = GetEthernetConfiguration();
                var offset = 0;
                offset += 6;
                var ipSubnetAddress = new byte[4];
                Array.Copy(_data, offset, ipSubnetAddress, 0, ipSubnetAddress.Length);
                // The same swap as in EncodeData is applied before the bytes are interpreted.
                SwapAlternateBytes(ipSubnetAddress);
                string ipSubnetAddressParameterId = GetIpSubNetParameterId();
                DecodeIpSubnetAddressDetails(ipSubnetAddress, ramConfiguration, ipSubnetAddressParameterId, ethernetConfiguration);

                // Moves to the gateway slot at offset 14.
                offset += 8;
                var gatewayAddress = new byte[64];
                Array.Copy(_data, offset, gatewayAddress, 0, gatewayAddress.Length);
                SwapAlternateBytes(gatewayAddress);
                string gatewayParameterId = GetIpGatewayParameterId();
                // Gateway names the compare parameter used only in OnlineCompare; otherwise the
                // text is written into IG11 to IG14.
                DecodeIpAddressDetails(gatewayAddress, ramConfiguration, gatewayParameterId, ethernetConfiguration, Gateway);

                // Moves to the IP address slot at offset 142.
                offset += 128;
                var ipAddress = new byte[40];
                Array.Copy(_data, offset, ipAddress, 0, ipAddress.Length);
                SwapAlternateBytes(ipAddress);
                string parameterId = GetIpAddressParameterId();
                DecodeIpAddressDetails(ipAddress, ramConfiguration, parameterId, ethernetConfiguration, IpAddress);
            }
            catch (Exception) { }
        }

        protected virtual IConfiguration GetEthernetConfiguration()
        {
            return deviceParametersModel.GetConfiguration("GenericInformationAdvanced");
        }

        /// <summary>
        /// Ids are prefixes: the encode and decode helpers append 1 to 4, so "IC1" addresses IC11
        /// through IC14. All of these getters are virtual so a derived section can use other ids.
        /// </summary>
        protected virtual string GetIpAddressParameterId()
        {
            return "IC1";
        }

        protected virtual string GetIpSubNetParameterId()
        {
            return "IM1";
        }

        protected virtual string GetIpGatewayParameterId()
        {
            return "IG1";
        }

        /// <summary>
        /// Used whole, with no suffix, by GetIPMode.
        /// </summary>
        protected virtual string GetIpModeParameterId()
        {
            return "IM10";
        }

        /// <summary>
        /// Names of GenericInformationAdvanced parameters, read only in OnlineCompare.
        /// </summary>
        protected virtual string IpAddress => "IpAddressAdv";

        protected virtual string SubnetMask => "SubnetMaskAdv";

        protected virtual string Gateway => "GatewayAdv";

        #region Private

        private IConfiguration GetConfiguration()
        {
            return deviceParametersModel.GetConfiguration("RAM");
        }

        /// <summary>
        /// Returns DHCP only when the IM10 Value reads exactly "DHCP" as a string; a missing
        /// parameter, missing attribute or any other text gives None.
        /// </summary>
        private IPMode GetIPMode()
        {
            IPMode ipmode = IPMode.None;
            var parameterId = GetIpModeParameterId();
            var param = deviceParametersModel
                            .GetConfiguration("RAM")
                            .GetParameter(parameterId);
            if (param != null)
            {
                IAttribute attr = param.GetAttribute("Value");
                if (attr != null && attr.AsString().Equals("DHCP"))
                {
                    ipmode = IPMode.DHCP;
                }
            }
            return ipmode;
        }

        private void EncodeIPDetails(byte[] ipAddress, IConfiguration ipDetailsConfiguration, string parameterId)
        {
            IParameter ipAdd1Param = ipDetailsConfiguration.GetParameter(parameterId + "1");
            IParameter ipAdd2Param = ipDetailsConfiguration.GetParameter(parameterId + "2");
            IParameter ipAdd3Param = ipDetailsConfiguration.GetParameter(parameterId + "3");
            IParameter ipAdd4Param = ipDetailsConfiguration.GetParameter(parameterId + "4");

            if (ipAdd1Param != null && ipAdd2Param != null && ipAdd3Param != null && ipAdd4Param != null)
            {
                IExtendedAttribute ipAddressPart1 = ipAdd1Param.GetAttribute("Value");
                IExtendedAttribute ipAddressPart2 = ipAdd2Param.GetAttribute("Value");
                IExtendedAttribute ipAddressPart3 = ipAdd3Param.GetAttribute("Value");
                IExtendedAttribute ipAddressPart4 = ipAdd4Param.GetAttribute("Value");

                if (ipAddressPart1 != null && ipAddressPart2 != null &&
                    ipAddressPart3 != null && ipAddressPart4 != null)
                {
                    int bitIndex = 0;
                    if (!BitConverter.IsLittleEndian)
                    {
                        bitIndex = 1;
                    }

                    ushort ipAddress1 = ipAddressPart1.AsBytes()[bitIndex];
                    ushort ipAddress2 = ipAddressPart2.AsBytes()[bitIndex];
                    ushort ipAddress3 = ipAddressPart3.AsBytes()[bitIndex];
                    ushort ipAddress4 = ipAddressPart4.AsBytes()[bitIndex];

                    var ipAddrString = ipAddress1 + "." + ipAddress2 + "." + ipAddress3 + "." + ipAddress4 + "\0";

                    byte[] ipAddrBytes = Encoding.ASCII.GetBytes(ipAddrString);

                    // Only the text's own length is copied, and the rest of the buffer stays zero.
                    Array.Copy(ipAddrBytes, 0, ipAddress, 0, ipAddrBytes.Length);
                }
            }
        }

        /// <summary>
        /// Unlike EncodeIPDetails, stores the four octets as raw bytes rather than as text.
        /// </summary>
        private void EncodeIPSubnetAddressDetails(byte[] ipAddress, IConfiguration ipDetailsConfiguration,
            string parameterId)
        {
            IParameter ipAdd1Param = ipDetailsConfiguration.GetParameter(parameterId + "1");
            IParameter ipAdd2Param = ipDetailsConfiguration.GetParameter(parameterId + "2");
            IParameter ipAdd3Param = ipDetailsConfiguration.GetParameter(parameterId + "3");
            IParameter ipAdd4Param = ipDetailsConfiguration.GetParameter(parameterId + "4");

            if (ipAdd1Param != null && ipAdd2Param != null && ipAdd3Param != null && ipAdd4Param != null)
            {
                IExtendedAttribute ipAddressPart1 = ipAdd1Param.GetAttribute("Value");
                IExtendedAttribute ipAddressPart2 = ipAdd2Param.GetAttribute("Value");
                IExtendedAttribute ipAddressPart3 = ipAdd3Param.GetAttribute("Value");
                IExtendedAttribute ipAddressPart4 = ipAdd4Param.GetAttribute("Value");

                if (ipAddressPart1 != null && ipAddressPart2 != null &&
                    ipAddressPart3 != null && ipAddressPart4 != null)
                {
                    int bitIndex = 0;
                    if (!BitConverter.IsLittleEndian)
                    {
                        bitIndex = 1;
                    }

                    ipAddress[0] = ipAddressPart1.AsBytes()[bitIndex];
                    ipAddress[1] = ipAddressPart2.AsBytes()[bitIndex];
                    ipAddress[2] = ipAddressPart3.AsBytes()[bitIndex];
                    ipAddress[3] = ipAddressPart4.AsBytes()[bitIndex];
                }
            }
        }

        private void DecodeIpAddressDetails(byte[] ipAddress, IConfiguration ipDetailsConfiguration,
                                            string parameterId, IConfiguration ethernetConfiguration,
                                            string compareParameter)
        {

            string ipAddressInString = Encoding.ASCII.GetString(ipAddress).Trim('\0');
            if ("OnlineCompare".Equals(CurrentUsecase))
            {
                // The compare parameter must exist; if it does not, the exception reaches
                // DecodeData's catch and the remaining fields are not decoded.
                IExtendedAttribute drive = ethernetConfiguration.GetParameter(compareParameter)
                    .GetAttribute("Value");
                var isIpOrGatewayEqual = drive.AsString().Equals(ipAddressInString) || "0.0.0.0".Equals(ipAddressInString) && string.IsNullOrEmpty(drive.AsString());
                IElement parent = drive.Parent;
                // The compare result and the difference flag are sibling attributes under the same
                // parent as the project value.
                IAttribute compareAttribute = parent.GetChild("ATB#CompareValue") as IAttribute;
                IAttribute isDifferent = parent.GetChild("ATB#IsDifferentFromValue") as IAttribute;
                // If IP address value present in firmware file and in project drive are same(Or 0.0.0.0  and drive value as blank) then there is no need to check for IP mode value 
                // So that is stored as isdifferent = false
                if (isIpOrGatewayEqual)
                {
                    if (isDifferent != null)
                    {
                        isDifferent.ChangeFrom(this, false);
                    }
                }
                else if (compareAttribute != null && isDifferent != null)
                {
                    // Stores the device text in CompareValue and marks the field as different; if
                    // either attribute is missing, nothing is flagged.
                    compareAttribute.ChangeFrom(this, ipAddressInString);
                    isDifferent.ChangeFrom(this, true);
                }
                //If IP mode is DHCP, there is no need to compare IP value so that isdifferent flag need to be reset
                if (GetIPMode() == IPMode.DHCP && isDifferent != null)
                {
                    // Checked after the comparison, so DHCP mode overrides any difference found
                    // above.
                    isDifferent.ChangeFrom(this, false);
                }
            }
            else
            {
                IParameter ipAdd1Param = ipDetailsConfiguration.GetParameter(parameterId + "1");
                IParameter ipAdd2Param = ipDetailsConfiguration.GetParameter(parameterId + "2");
                IParameter ipAdd3Param = ipDetailsConfiguration.GetParameter(parameterId + "3");
                IParameter ipAdd4Param = ipDetailsConfiguration.GetParameter(parameterId + "4");

                if (ipAdd1Param != null && ipAdd2Param != null && ipAdd3Param != null && ipAdd4Param != null)
                {
                    IExtendedAttribute ipAddressPart1 = ipAdd1Param.GetAttribute("Value");
                    IExtendedAttribute ipAddressPart2 = ipAdd2Param.GetAttribute("Value");
                    IExtendedAttribute ipAddressPart3 = ipAdd3Param.GetAttribute("Value");
                    IExtendedAttribute ipAddressPart4 = ipAdd4Param.GetAttribute("Value");

                    if (ipAddressPart1 != null && ipAddressPart2 != null &&
                        ipAddressPart3 != null && ipAddressPart4 != null)
                    {
                        // Needs at least four dot-separated parts, and any extra parts are
                        // ignored; each part is parsed as a ushort, so values up to 65535 are
                        // accepted.
                        string[] ipPartilas = ipAddressInString.Split('.');
                        if (ipPartilas.Length > 3)
                        {
                            ushort ipAddr1 = 0;
                            ushort ipAddr2 = 0;
                            ushort ipAddr3 = 0;
                            ushort ipAddr4 = 0;
                            if (ushort.TryParse(ipPartilas[0], out ipAddr1) &&
                                ushort.TryParse(ipPartilas[1], out ipAddr2) &&
                                ushort.TryParse(ipPartilas[2], out ipAddr3) && ushort.TryParse(ipPartilas[3], out ipAddr4))
                            {
                                // Under DHCP an all-zero address is not written, so the stored
                                // values are kept.
                                if (GetIPMode() == IPMode.DHCP && ipAddr1 == 0 && ipAddr2 == 0 && ipAddr3 == 0 && ipAddr4 == 0)
                                {
                                    return;
                                }
                                // Reached only when all four parts parse, so the parameters are
                                // never partly updated from one decode.
                                ipAddressPart1.ChangeFrom(this, ipAddr1);
                                ipAddressPart2.ChangeFrom(this, ipAddr2);
                                ipAddressPart3.ChangeFrom(this, ipAddr3);
                                ipAddressPart4.ChangeFrom(this, ipAddr4);
                            }
                        }
                    }
                }
            }
        }

        private void DecodeIpSubnetAddressDetails(byte[] ipSubnetAddress, IConfiguration ipDetailsConfiguration,
            string parameterId, IConfiguration ethernetConfiguration)
        {
            if ("OnlineCompare".Equals(CurrentUsecase))
            {
                var subnetAddress = $"{ipSubnetAddress[0]}.{ipSubnetAddress[1]}.{ipSubnetAddress[2]}.{ipSubnetAddress[3]}";
                // The SubnetMask parameter must exist; otherwise the exception ends decoding in
                // DecodeData's catch.
                var subnetMask = ethernetConfiguration.GetParameter(SubnetMask)
                    .GetAttribute("Value");
                var isdifferentMask = subnetMask.AsString().Equals(subnetAddress);
                IElement parent = subnetMask.Parent;
                IAttribute compareAttribute = parent.GetChild("ATB#CompareValue") as IAttribute;
                IAttribute isDifferent = parent.GetChild("ATB#IsDifferentFromValue") as IAttribute;
                // If Subnet Address value present in firmware file and in project drive are same then there is no need to check for IP mode value 
                // So that is stored as isdifferent = false
                if (isdifferentMask)
                {
                    if (isDifferent != null)
                    {
                        isDifferent.ChangeFrom(this, false);
                    }
                }
                else if (compareAttribute != null && isDifferent != null)
                {
                    // Stores the device's dotted text and marks the mask as different, only when
                    // both attributes exist.
                    compareAttribute.ChangeFrom(this, subnetAddress);
                    isDifferent.ChangeFrom(this, true);
                }

                //If IP mode is DHCP, there is no need to compare Subnet value so that isdifferent flag need to be reset
                if (GetIPMode() == IPMode.DHCP && isDifferent != null)
                {
                    // Runs after the comparison, so DHCP mode clears any difference flagged above.
                    isDifferent.ChangeFrom(this, false);
                }
            }
            else
            {
                IParameter ipAdd1Param = ipDetailsConfiguration.GetParameter(parameterId + "1");
                IParameter ipAdd2Param = ipDetailsConfiguration.GetParameter(parameterId + "2");
                IParameter ipAdd3Param = ipDetailsConfiguration.GetParameter(parameterId + "3");
                IParameter ipAdd4Param = ipDetailsConfiguration.GetParameter(parameterId + "4");

                if (ipAdd1Param != null && ipAdd2Param != null && ipAdd3Param != null && ipAdd4Param != null)
                {
                    IExtendedAttribute ipAddressPart1 = ipAdd1Param.GetAttribute("Value");
                    IExtendedAttribute ipAddressPart2 = ipAdd2Param.GetAttribute("Value");
                    IExtendedAttribute ipAddressPart3 = ipAdd3Param.GetAttribute("Value");
                    IExtendedAttribute ipAddressPart4 = ipAdd4Param.GetAttribute("Value");

                    if (ipAddressPart1 != null && ipAddressPart2 != null &&
                        ipAddressPart3 != null && ipAddressPart4 != null &&
                        ipSubnetAddress != null && ipSubnetAddress.Length == 4)
                    {
                        // Under DHCP an all-zero mask is skipped, so the stored values are kept.
                        if (GetIPMode() == IPMode.DHCP && ipSubnetAddress[0] == 0 && ipSubnetAddress[1] == 0 && ipSubnetAddress[2] == 0 && ipSubnetAddress[3] == 0)
                        {
                            return;
                        }
                        // Each raw byte becomes one part's value, with no text parsing needed.
                        ipAddressPart1.ChangeFrom(this, ipSubnetAddress[0]);
                        ipAddressPart2.ChangeFrom(this, ipSubnetAddress[1]);
                        ipAddressPart3.ChangeFrom(this, ipSubnetAddress[2]);
                        ipAddressPart4.ChangeFrom(this, ipSubnetAddress[3]);
                    }
                }
            }
        }

        private enum IPMode
        {
            /// <summary>
            /// GetIPMode returns this value whenever the mode text is not "DHCP".
            /// </summary>
            None = 0,
            DHCP,
            FIXED,
        }

        #endregion

        #endregion
    }
}
