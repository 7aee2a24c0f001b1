/*
 * Moves the IP address, subnet mask and gateway between groups of four octet parameters in the RAM
 * configuration and fixed offsets in this section's Data. In Data the subnet mask is four raw
 * bytes at offset 6, the gateway a null-terminated dotted ASCII string in a 64-byte field at
 * offset 14, and the address the same kind of string in a 40-byte field at offset 142. EncodeData
 * builds the three fields, passes each through SwapAlternateBytes and copies them in before
 * calling the base encoder. DecodeData calls the base decoder first, then applies
 * SwapAlternateBytes to each field and parses it back. When the mode parameter reads "DHCP",
 * all-zero values from the device are not written to the octet parameters.
 */
using System;
using System.Text;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using KernelInterfaces.Techno;

namespace EtherNet.EtherNet
{
    public class InternetProtocol : EtherNetSection
    {
        /// <summary>
        /// Constructor for parameter that takes IModel and EtherNetConfConstants as parameter.
        /// </summary>
        /// <param name="deviceParametersModel"></param>
        /// <param name="etherNetConfConstants"></param>
        /// <param name="advancedBoardType"></param>
        public InternetProtocol(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants, AdvancedBoardType advancedBoardType) : base(deviceParametersModel, etherNetConfConstants, advancedBoardType)
        {
        }

        /// <summary>
        /// Gets the configuration.
        /// </summary>
        /// <returns></returns>
        protected virtual IConfiguration GetConfiguration()
        {
            return deviceParametersModel.GetConfiguration("RAM");
        }

        /// <summary>
        /// Method to Encode the Ethernet Configuration Internet Protocol Parameter Data.
        /// </summary>
        /// <param name="datatoEncode"></param>
        public override void EncodeData(ref byte[] datatoEncode)
        {
            const int defaultIPSubnetMaskDataSize = 4;
            int index = 0;
            // Buffers start as zeros, so a missing configuration or an all-zero address leaves the
            // matching Data field all zeros.
            byte[] ipAddress = new byte[40];
            byte[] ipSubnetMask = new byte[defaultIPSubnetMaskDataSize];
            byte[] ipGateway = new byte[64];

            IConfiguration ipCconfiguration = GetConfiguration();
            if (ipCconfiguration != null)
            {
                #region IP Address parameters

                string parameterIpAddress = GetIPAddressParameterId();
                EncodeIPDetails(ipAddress, ipCconfiguration, parameterIpAddress);
                // The same SwapAlternateBytes step is applied to each field here and again after
                // reading it in DecodeData, keeping both directions symmetric.
                SwapAlternateBytes(ipAddress);

                #endregion IP Address parameters

                #region IP Subnet Address parameters

                parameterIpAddress = GetIPSubNetParameterId();
                EncodeIPSubnetAddressDetails(ipSubnetMask, ipCconfiguration, parameterIpAddress);
                SwapAlternateBytes(ipSubnetMask);

                #endregion IP Subnet Address parameters

                #region IP Gateway parameters

                parameterIpAddress = GetIPGatewayParameterId();
                EncodeIPDetails(ipGateway, ipCconfiguration, parameterIpAddress);
                SwapAlternateBytes(ipGateway);

                #endregion IP Gateway parameters
            }

            // Offsets used here and in DecodeData must agree: subnet at 6 (4 bytes), gateway at 6
            // + 8 = 14 (64 bytes), address at 14 + 128 = 142 (40 bytes).
            index += 6;
            Array.Copy(ipSubnetMask, 0, this.Data, index, ipSubnetMask.Length);
            index += 8;
            Array.Copy(ipGateway, 0, this.Data, index, ipGateway.Length);
            index += 128;
            Array.Copy(ipAddress, 0, this.Data, index, ipAddress.Length);

            // Byte 3 is set to 4 on every encode, even when no configuration was found.
            this.Data[3] = 4;

            // Called last so the base encoder runs only after the three fields are in Data.
            base.EncodeData(ref datatoEncode);
        }

        /// <summary>
        /// Gets the IP Mode.
        /// </summary>
        /// <returns></returns>
        private IPMode GetIPMode()
        {
            IPMode mode = IPMode.None;

            string parameterIpModeId = GetIPModeParameterId();

            IParameter ipModeParameter = deviceParametersModel.GetConfiguration("RAM").GetParameter(parameterIpModeId);
            if (ipModeParameter != null)
            {
                IAttribute attribute = ipModeParameter.GetAttribute("Value");
                if (attribute != null && attribute.AsString().Equals("DHCP"))
                {
                    mode = IPMode.DHCP;
                }
            }
            return mode;
        }

        /// <summary>
        /// Method to encode the Ip Details.
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="ipDetailsConfiguration"></param>
        /// <param name="parameterId"></param>
        private void EncodeIPDetails(byte[] ipAddress, IConfiguration ipDetailsConfiguration, string parameterId)
        {
            IParameter first = ipDetailsConfiguration.GetParameter(parameterId + "1");
            IParameter second = ipDetailsConfiguration.GetParameter(parameterId + "2");
            IParameter third = ipDetailsConfiguration.GetParameter(parameterId + "3");
            IParameter fourth = ipDetailsConfiguration.GetParameter(parameterId + "4");

            if (first != null && second != null && third != null && fourth != null)
            {
                IExtendedAttribute firstAttribute = first.GetAttribute("Value");
                IExtendedAttribute secondAttribute = second.GetAttribute("Value");
                IExtendedAttribute thirdAttribute = third.GetAttribute("Value");
                IExtendedAttribute fourthAttribute = fourth.GetAttribute("Value");

                if (firstAttribute != null && secondAttribute != null && thirdAttribute != null && fourthAttribute != null)
                {
                    int indexForBit = 0;
                    // Takes byte 0 of each attribute's bytes on little-endian hosts and byte 1 on
                    // big-endian ones; only that one byte becomes the octet.
                    if (!BitConverter.IsLittleEndian)
                    {
                        indexForBit = 1;
                    }

                    ushort ip1 = firstAttribute.AsBytes()[indexForBit];
                    ushort ip2 = secondAttribute.AsBytes()[indexForBit];
                    ushort ip3 = thirdAttribute.AsBytes()[indexForBit];
                    ushort ip4 = fourthAttribute.AsBytes()[indexForBit];

                    if (ip1 != 0 || ip2 != 0 || ip3 != 0 || ip4 != 0)
                    {
                        string ip = ip1.ToString() + "." + ip2.ToString() + "." + ip3.ToString() + "." + ip4.ToString() + "\0";
                        byte[] ip_Address = Encoding.ASCII.GetBytes(ip);
                        Array.Copy(ip_Address, 0, ipAddress, 0, ip_Address.Length);
                    }
                }
            }
        }

        /// <summary>
        ///  Method to encode the Ip Subnet Details.
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="ipDetailsConfiguration"></param>
        /// <param name="parameterId"></param>
        private void EncodeIPSubnetAddressDetails(byte[] ipAddress, IConfiguration ipDetailsConfiguration, string parameterId)
        {
            IParameter first = ipDetailsConfiguration.GetParameter(parameterId + "1");
            IParameter second = ipDetailsConfiguration.GetParameter(parameterId + "2");
            IParameter third = ipDetailsConfiguration.GetParameter(parameterId + "3");
            IParameter fourth = ipDetailsConfiguration.GetParameter(parameterId + "4");

            if (first != null && second != null && third != null && fourth != null)
            {
                IExtendedAttribute firstAttribute = first.GetAttribute("Value");
                IExtendedAttribute secondAttribute = second.GetAttribute("Value");
                IExtendedAttribute thirdAttribute = third.GetAttribute("Value");
                IExtendedAttribute fourthAttribute = fourth.GetAttribute("Value");

                if ((firstAttribute != null) && (secondAttribute != null) && (thirdAttribute != null) && (fourthAttribute != null))
                {
                    int indexForBit = 0;
                    if (!BitConverter.IsLittleEndian)
                    {
                        indexForBit = 1;
                    }

                    ipAddress[0] = firstAttribute.AsBytes()[indexForBit];
                    ipAddress[1] = secondAttribute.AsBytes()[indexForBit];
                    ipAddress[2] = thirdAttribute.AsBytes()[indexForBit];
                    ipAddress[3] = fourthAttribute.AsBytes()[indexForBit];
                }
            }
        }

        /// <summary>
        /// Method to Decode the Ethernet Internet Protocol Parameter Data from Drive.
        /// </summary>
        /// <param name="uploadedData"></param>
        /// <param name="currentUsecase"></param>
        public override void DecodeData(ref byte[] uploadedData, string currentUsecase)
        {
            // Runs first so that data holds the uploaded section before the fields are read from
            // it.
            base.DecodeData(ref uploadedData, currentUsecase);

            IConfiguration ipConfiguration = GetConfiguration();
            if (ipConfiguration == null)
            {
                return;
            }

            int index = 0;
            index += 6;

            byte[] subnetValue = new byte[4];
            // Reads the same offsets EncodeData writes: 6, then 6 + 8 = 14, then 14 + 128 = 142.
            Array.Copy(data, index, subnetValue, 0, subnetValue.Length);
            SwapAlternateBytes(subnetValue);
            string parametarIdForIP = GetIPSubNetParameterId();
            DecodeIPSubnetAddressDetails(subnetValue, ipConfiguration, parametarIdForIP);

            index += 8;
            byte[] gatewayValue = new byte[64];
            Array.Copy(data, index, gatewayValue, 0, gatewayValue.Length);
            SwapAlternateBytes(gatewayValue);
            parametarIdForIP = GetIPGatewayParameterId();
            DecodeIPAddressDetails(gatewayValue, ipConfiguration, parametarIdForIP);

            index += 128;
            byte[] ipValue = new byte[40];
            Array.Copy(data, index, ipValue, 0, ipValue.Length);
            SwapAlternateBytes(ipValue);
            parametarIdForIP = GetIPAddressParameterId();
            DecodeIPAddressDetails(ipValue, ipConfiguration, parametarIdForIP);
        }

        /// <summary>
        /// Gets the IP address parameter identifier.
        /// </summary>
        /// <returns></returns>
        protected virtual string GetIPAddressParameterId()
        {
            // Prefix for the address octets; "1" to "4" are appended to it.
            return "IC0";
        }

        /// <summary>
        /// Gets the ip sub net parameter identifier.
        /// </summary>
        /// <returns></returns>
        protected virtual string GetIPSubNetParameterId()
        {
            // Prefix for the subnet octets, giving "IM01"…"IM04"; the mode parameter "IM00" below
            // shares the prefix.
            return "IM0";
        }

        /// <summary>
        /// Gets the ip gateway parameter identifier.
        /// </summary>
        /// <returns></returns>
        protected virtual string GetIPGatewayParameterId()
        {
            return "IG0";
        }


        /// <summary>
        /// Gets the parameter id for the Ip address assignment mode.
        /// </summary>
        /// <returns>Parameter id.</returns>
        protected virtual string GetIPModeParameterId()
        {
            return "IM00";
        }

        /// <summary>
        /// Method to decode the Ip Address of the Ethernet Configuration.
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="ipDetailsConfiguration"></param>
        /// <param name="parameterId"></param>
        private void DecodeIPAddressDetails(byte[] ipAddress, IConfiguration ipDetailsConfiguration, string parameterId)
        {
            IParameter first = ipDetailsConfiguration.GetParameter(parameterId + "1");
            IParameter second = ipDetailsConfiguration.GetParameter(parameterId + "2");
            IParameter third = ipDetailsConfiguration.GetParameter(parameterId + "3");
            IParameter fourth = ipDetailsConfiguration.GetParameter(parameterId + "4");

            if (first != null && second != null && third != null && fourth != null)
            {
                IExtendedAttribute firstAttribute = first.GetAttribute("Value");
                IExtendedAttribute secondAttribute = second.GetAttribute("Value");
                IExtendedAttribute thirdAttribute = third.GetAttribute("Value");
                IExtendedAttribute fourthAttribute = fourth.GetAttribute("Value");

                if ((firstAttribute != null) && (secondAttribute != null) && (thirdAttribute != null) && (fourthAttribute != null))
                {
                    string ipSubnetAdress = Encoding.ASCII.GetString(ipAddress);
                    if (ipSubnetAdress != null)
                    {
                        string[] deviceSubnetAddress = ipSubnetAdress.Split('.');
                        ushort ip1 = 0, ip2 = 0, ip3 = 0, ip4 = 0;
                        if (deviceSubnetAddress != null)
                        {
                            bool result = true;
                            // With four or more parts the first four are parsed; with fewer,
                            // result stays true and all four octets remain 0, so zeros are written
                            // unless the DHCP check below returns first.
                            if (deviceSubnetAddress.Length > 3)
                            {
                                result = UInt16.TryParse(deviceSubnetAddress[0], out ip1)
                                    && UInt16.TryParse(deviceSubnetAddress[1], out ip2)
                                    && UInt16.TryParse(deviceSubnetAddress[2], out ip3)
                                    && UInt16.TryParse(deviceSubnetAddress[3], out ip4);
                            }

                            // If any of the first four parts fails to parse, no attribute is
                            // changed.
                            if (result)
                            {
                                // In DHCP mode an all-zero address from the device is ignored, so
                                // the stored octets are kept.
                                if (GetIPMode() == IPMode.DHCP && ip1 == 0 && ip2 == 0 && ip3 == 0 && ip4 == 0)
                                {
                                    return;
                                }

                                firstAttribute.ChangeFrom(this, ip1, true);
                                secondAttribute.ChangeFrom(this, ip2, true);
                                thirdAttribute.ChangeFrom(this, ip3, true);
                                fourthAttribute.ChangeFrom(this, ip4, true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Method to Decode the Ip Subnet Details of the Ethernet Configuration.
        /// </summary>
        /// <param name="ipSubnetAddress"></param>
        /// <param name="ipDetailsConfiguration"></param>
        /// <param name="parameterId"></param>
        private void DecodeIPSubnetAddressDetails(byte[] ipSubnetAddress, IConfiguration ipDetailsConfiguration, string parameterId)
        {
            IParameter first = ipDetailsConfiguration.GetParameter(parameterId + "1");
            IParameter second = ipDetailsConfiguration.GetParameter(parameterId + "2");
            IParameter third = ipDetailsConfiguration.GetParameter(parameterId + "3");
            IParameter fourth = ipDetailsConfiguration.GetParameter(parameterId + "4");

            if (first != null && second != null && third != null && fourth != null)
            {
                IExtendedAttribute firstAttribute = first.GetAttribute("Value");
                IExtendedAttribute secondAttribute = second.GetAttribute("Value");
                IExtendedAttribute thirdAttribute = third.GetAttribute("Value");
                IExtendedAttribute fourthAttribute = fourth.GetAttribute("Value");

                if (firstAttribute != null && secondAttribute != null && thirdAttribute != null && fourthAttribute != null && ipSubnetAddress != null && ipSubnetAddress.Length == 4)
                {
                    // As with the address, an all-zero mask is not stored while the mode is DHCP.
                    if (GetIPMode() == IPMode.DHCP && ipSubnetAddress[0] == 0 && ipSubnetAddress[1] == 0 && ipSubnetAddress[2] == 0 && ipSubnetAddress[3] == 0)
                    {
                        return;
                    }

                    firstAttribute.ChangeFrom(this, ipSubnetAddress[0], true);
                    secondAttribute.ChangeFrom(this, ipSubnetAddress[1], true);
                    thirdAttribute.ChangeFrom(this, ipSubnetAddress[2], true);
                    fourthAttribute.ChangeFrom(this, ipSubnetAddress[3], true);
                }
            }
        }

        /// <summary>
        /// Only None and DHCP are produced by GetIPMode.
        /// </summary>
        private enum IPMode
        {
            None = 0,
            DHCP = 1,
            FIXED = 2
        }
    }
}
