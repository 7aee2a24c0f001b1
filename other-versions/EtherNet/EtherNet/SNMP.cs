/*
 * Maps SNMP settings between a device configuration and a fixed 326-byte block in the inherited
 * Data buffer. EncodeData reads each setting from the "SNMP" configuration into a fixed-size
 * buffer and runs the buffers through SwapAlternateBytes. It then copies them into Data at fixed
 * offsets and only after that calls the base class. DecodeData calls base.DecodeData first, slices
 * Data at the same offsets, undoes the swaps and writes the values back into the configuration
 * attributes, so both offset sequences must stay identical. The private manager IP helpers convert
 * between four per-octet parameters and a NUL-terminated dotted ASCII string.
 */
using EtherNet.Implementation;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using System.Net;
using System.Text;
using System;
using ParametersManager.Valorizations.Model;

namespace EtherNet.EtherNet
{
    /// <summary>
    /// Represents the EtherNet SNMP section.
    /// </summary>
    public class SNMP : EtherNetSection
    {
        /// <summary>
        /// Adds no state of its own; every argument goes straight to EtherNetSection.
        /// </summary>
        public SNMP(IModel deviceParametersModel,  
            EtherNetConfConstants etherNetConfConstants,
            AdvancedBoardType advancedBoardType)
            : base(deviceParametersModel, etherNetConfConstants, advancedBoardType)
        {
        }

        /// <summary>
        /// Looks up the configuration named "SNMP" in the model. When it returns null, EncodeData
        /// and DecodeData both skip all per-field work.
        /// </summary>
        protected virtual IConfiguration GetConfiguration()
        {
            return deviceParametersModel.GetConfiguration("SNMP");
        }

        public override void EncodeData(ref byte[] datatoEncode)
        {
            // These sizes fix the section layout. Manager1 sits at offset 0, Manager2 at 64 and
            // the extended bits at 128. The six 32-byte strings follow at 130, 162, 194, 226, 258
            // and 290, and the trap enable word at 322, for 326 bytes in all. DecodeData declares
            // the same sizes and must stay in step.
            byte[] Manager1Buffer = new byte[64];
            byte[] Manager2Buffer = new byte[64];
            byte[] ExtendedSNMPErrorBitsBuffer = new byte[2];
            byte[] SystemNameBuffer = new byte[32];
            byte[] SystemLocationBuffer = new byte[32];
            byte[] SystemContactBuffer = new byte[32];
            byte[] GetCommunityNameBuffer = new byte[32];
            byte[] SetCommunityNameBuffer = new byte[32];
            byte[] TrapCommunityNameBuffer = new byte[32];
            byte[] ControlTrapEnableBuffer = new byte[4];

            var snmpConfiguration = GetConfiguration();

            // Without a configuration, this section's bytes in Data are left as they were, but
            // base.EncodeData still runs.
            if (snmpConfiguration != null)
            {
                //Manager1
                EncodeServerDetails(ref Manager1Buffer, snmpConfiguration, "SnmpManager1");

                // Manager 2
                EncodeServerDetails(ref Manager2Buffer, snmpConfiguration, "SnmpManager2");

                //Set the Extended Data Fields    
                ExtendedSNMPErrorBitsBuffer = BitConverter.GetBytes((UInt16)0x2020);
                // The extended bits above are a constant written on every encode. Both bytes of
                // 0x2020 are equal, so the result is the same on either endianness, and that
                // buffer is never swapped. Each string buffer below stays all zeros when its
                // parameter or Value attribute is missing or its value does not fit.
                EncodeSNMPParameter(ref SystemNameBuffer, snmpConfiguration, "SystemName");
                EncodeSNMPParameter(ref SystemLocationBuffer, snmpConfiguration, "SystemLocation");
                EncodeSNMPParameter(ref SystemContactBuffer, snmpConfiguration, "SystemContact");
                EncodeSNMPParameter(ref GetCommunityNameBuffer, snmpConfiguration, "GetCommunityName");
                EncodeSNMPParameter(ref SetCommunityNameBuffer, snmpConfiguration, "SetCommunityName");

                EncodeSNMPParameter(ref TrapCommunityNameBuffer, snmpConfiguration, "TrapCommunityName");

                var controlTrapEnableParam = snmpConfiguration.GetParameter("ControlTrapEnable");
                if (controlTrapEnableParam != null)
                {
                    var valueAttribute = controlTrapEnableParam.GetAttribute("Value");
                    if (valueAttribute != null)
                    {
                        UInt32 ctrlTrapEnable;
                        // A failed parse leaves ctrlTrapEnable at 0, so "abc" encodes as four zero
                        // bytes, while "5" encodes as 5.
                        UInt32.TryParse(valueAttribute.AsString(), out ctrlTrapEnable);
                        ControlTrapEnableBuffer = BitConverter.GetBytes(ctrlTrapEnable);
                    }
                }

                //Do the byte swap
                SwapAlternateBytes(Manager1Buffer);
                // Swapping must come after every buffer is filled and before any copy into Data;
                // DecodeData applies its swaps right after slicing.
                SwapAlternateBytes(Manager2Buffer);
                SwapAlternateBytes(SystemNameBuffer);
                SwapAlternateBytes(SystemLocationBuffer);
                SwapAlternateBytes(SystemContactBuffer);
                SwapAlternateBytes(SetCommunityNameBuffer);
                SwapAlternateBytes(GetCommunityNameBuffer);
                SwapAlternateBytes(TrapCommunityNameBuffer);
                // The trap enable word is reversed before it is swapped. DecodeData swaps first
                // and reverses afterwards, so the two steps are undone in opposite order. For a
                // value of 1 on a little-endian host, BitConverter gives 01 00 00 00, which reads
                // 00 00 00 01 after the reverse.
                Array.Reverse(ControlTrapEnableBuffer);
                SwapAlternateBytes(ControlTrapEnableBuffer);

                int index = 0;
                // index accumulates the lengths of the buffers already written, so each field
                // lands directly after the previous one. Data must hold at least 326 bytes or
                // Array.Copy throws.
                Array.Copy(Manager1Buffer, 0, Data, 0, Manager1Buffer.Length);

                index = Manager1Buffer.Length;
                Array.Copy(Manager2Buffer, 0, Data, index, Manager2Buffer.Length);

                index = index + Manager2Buffer.Length;
                Array.Copy(ExtendedSNMPErrorBitsBuffer, 0, Data, index, ExtendedSNMPErrorBitsBuffer.Length);
                index = index + ExtendedSNMPErrorBitsBuffer.Length;
                Array.Copy(SystemNameBuffer, 0, Data, index, SystemNameBuffer.Length);
                index = index + SystemNameBuffer.Length;
                Array.Copy(SystemLocationBuffer, 0, Data, index, SystemLocationBuffer.Length);
                index = index + SystemLocationBuffer.Length;
                Array.Copy(SystemContactBuffer, 0, Data, index, SystemContactBuffer.Length);
                index = index + SystemContactBuffer.Length;
                Array.Copy(GetCommunityNameBuffer, 0, Data, index, GetCommunityNameBuffer.Length);
                index = index + GetCommunityNameBuffer.Length;
                Array.Copy(SetCommunityNameBuffer, 0, Data, index, SetCommunityNameBuffer.Length);
                index = index + SetCommunityNameBuffer.Length;
                Array.Copy(TrapCommunityNameBuffer, 0, Data, index, TrapCommunityNameBuffer.Length);
                index = index + TrapCommunityNameBuffer.Length;
                Array.Copy(ControlTrapEnableBuffer, 0, Data, index, ControlTrapEnableBuffer.Length);
            }
            // The base call comes after Data holds this section's bytes, whether or not a
            // configuration was found.
            base.EncodeData(ref datatoEncode);
        }

        public override void DecodeData(ref byte[] uploadedData, string currentUsecase)
        {
            // The base call happens before slicing, so the copies below read whatever Data holds
            // once it returns.
            base.DecodeData(ref uploadedData, currentUsecase);
            byte[] Manager1Buffer = new byte[64];
            byte[] Manager2Buffer = new byte[64];
            byte[] ExtendedSNMPErrorBitsBuffer = new byte[2];
            byte[] SystemNameBuffer = new byte[32];
            byte[] SystemLocationBuffer = new byte[32];
            byte[] SystemContactBuffer = new byte[32];
            byte[] GetCommunityNameBuffer = new byte[32];
            byte[] SetCommunityNameBuffer = new byte[32];
            byte[] TrapCommunityNameBuffer = new byte[32];
            byte[] ControlTrapEnableBuffer = new byte[4];

            // Slicing runs even when no configuration exists, using exactly the offsets EncodeData
            // writes. Data must be at least 326 bytes long here too.
            var index = 0;
            Array.Copy(Data, index, Manager1Buffer, 0, Manager1Buffer.Length);
            index += Manager1Buffer.Length;
            Array.Copy(Data, index, Manager2Buffer, 0, Manager2Buffer.Length);
            index += Manager2Buffer.Length;
            Array.Copy(Data, index, ExtendedSNMPErrorBitsBuffer, 0, ExtendedSNMPErrorBitsBuffer.Length);
            index += ExtendedSNMPErrorBitsBuffer.Length;
            Array.Copy(Data, index, SystemNameBuffer, 0, SystemNameBuffer.Length);
            index += SystemNameBuffer.Length;
            Array.Copy(Data, index, SystemLocationBuffer, 0, SystemLocationBuffer.Length);
            index += SystemLocationBuffer.Length;
            Array.Copy(Data, index, SystemContactBuffer, 0, SystemContactBuffer.Length);
            index += SystemContactBuffer.Length;
            Array.Copy(Data, index, GetCommunityNameBuffer, 0, GetCommunityNameBuffer.Length);
            index += GetCommunityNameBuffer.Length;
            Array.Copy(Data, index, SetCommunityNameBuffer, 0, SetCommunityNameBuffer.Length);
            index += SetCommunityNameBuffer.Length;
            Array.Copy(Data, index, TrapCommunityNameBuffer, 0, TrapCommunityNameBuffer.Length);
            index += TrapCommunityNameBuffer.Length;
            Array.Copy(Data, index, ControlTrapEnableBuffer, 0, ControlTrapEnableBuffer.Length);

            var snmpConfiguration = GetConfiguration();

            if (snmpConfiguration != null)
            {
                //Do the byte swap
                SwapAlternateBytes(Manager1Buffer);
                SwapAlternateBytes(Manager2Buffer);
                SwapAlternateBytes(SystemNameBuffer);
                SwapAlternateBytes(SystemLocationBuffer);
                SwapAlternateBytes(SystemContactBuffer);
                SwapAlternateBytes(SetCommunityNameBuffer);
                SwapAlternateBytes(GetCommunityNameBuffer);
                SwapAlternateBytes(TrapCommunityNameBuffer);
                // Unlike EncodeData, the trap enable word is only swapped at this point. Its
                // reversal waits until its parameter and Value attribute are found.
                SwapAlternateBytes(ControlTrapEnableBuffer);

                //Manager1 details
                DecodeServerDetails(ref Manager1Buffer, snmpConfiguration, "SnmpManager1");

                //Manager2 details
                DecodeServerDetails(ref Manager2Buffer, snmpConfiguration, "SnmpManager2");

                //Set the other details

                DecodeSNMPParameter(ref SystemNameBuffer, snmpConfiguration, "SystemName");
                DecodeSNMPParameter(ref SystemLocationBuffer, snmpConfiguration, "SystemLocation");
                DecodeSNMPParameter(ref SystemContactBuffer, snmpConfiguration, "SystemContact");
                DecodeSNMPParameter(ref SetCommunityNameBuffer, snmpConfiguration, "SetCommunityName");

                DecodeSNMPParameter(ref GetCommunityNameBuffer, snmpConfiguration, "GetCommunityName");


                DecodeSNMPParameter(ref TrapCommunityNameBuffer, snmpConfiguration, "TrapCommunityName");

                var controlTrapEnableParam = snmpConfiguration.GetParameter("ControlTrapEnable");
                if (controlTrapEnableParam != null)
                {
                    var valueAttribute = controlTrapEnableParam.GetAttribute("Value");
                    if (valueAttribute != null)
                    {
                        // Reversing after the swap restores the byte order BitConverter produced
                        // during encoding, so ToUInt32 reads back the original value in host
                        // order.
                        Array.Reverse(ControlTrapEnableBuffer);
                        UInt32 ctrlTrapEnable = BitConverter.ToUInt32(ControlTrapEnableBuffer, 0);
                        valueAttribute.ChangeFrom(this, ctrlTrapEnable, true);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the Value attribute's bytes to the start of the caller's zeroed buffer. The
        /// buffer is filled in place and never reassigned, despite ref. A value longer than the
        /// buffer is dropped entirely, leaving zeros. SystemName is capped at 16 bytes although its
        /// buffer holds 32: a 20-byte name keeps its first 16 bytes, while a 40-byte name is
        /// dropped.
        /// </summary>
        private void EncodeSNMPParameter(ref byte[] parameterValue, IConfiguration snmpConfiguration,
            string snmpParameterId)
        {
            var snmpParam = snmpConfiguration.GetParameter(snmpParameterId);
            if (snmpParam != null)
            {
                var valueAttribute = snmpParam.GetAttribute("Value");
                if (valueAttribute != null)
                {
                    var snmpParameterBytes = valueAttribute.AsBytes();
                    if ("SystemName".Equals(snmpParameterId))
                    {
                        if (snmpParameterBytes.Length <= parameterValue.Length)
                        {
                            //if string is longer than 16 chars, then take only 16
                            Array.Copy(snmpParameterBytes, parameterValue, snmpParameterBytes.Length >= 0x10 ? 0x10 :  snmpParameterBytes.Length);
                        }
                    }
                    else if (snmpParameterBytes.Length <= parameterValue.Length)
                    {
                        Array.Copy(snmpParameterBytes, parameterValue, snmpParameterBytes.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Decodes all 32 bytes as ASCII and trims NUL characters from both ends only. A NUL in the
        /// middle stays in the stored string, and under Encoding.ASCII any byte above 127 becomes
        /// '?'. Nothing is written when the parameter or its Value attribute is missing.
        /// </summary>
        private void DecodeSNMPParameter(ref byte[] parameterValue, IConfiguration snmpConfiguration,
            string snmpParameterId)
        {
            var snmpParam = snmpConfiguration.GetParameter(snmpParameterId);
            if (snmpParam != null)
            {
                var valueAttribute = snmpParam.GetAttribute("Value");
                if (valueAttribute != null)
                {
                    //if the null values occur in beginning of string, 
                    //then string will appear empty.

                    var parameterValueString = Encoding.ASCII.GetString(parameterValue);

                    UpdateAttributeValue(valueAttribute, parameterValueString.Trim('\0'));
                }
            }
        }

        /// <summary>
        /// Reads four parameters named managerId followed by 1 to 4 and writes them as a dotted
        /// string into the buffer. It runs only when all four parameters and all four Value
        /// attributes exist and at least one element 0 is non-zero. When all four are zero, the
        /// buffer is left unchanged.
        /// </summary>
        private void EncodeManagerIPAddress(ref byte[] managerIPAddress, IConfiguration snmpConfiguration,
            string managerId)
        {
            var IPAddressByte1Param = snmpConfiguration.GetParameter(managerId + "1");
            var IPAddressByte2Param = snmpConfiguration.GetParameter(managerId + "2");
            var IPAddressByte3Param = snmpConfiguration.GetParameter(managerId + "3");
            var IPAddressByte4Param = snmpConfiguration.GetParameter(managerId + "4");

            if (IPAddressByte1Param != null && IPAddressByte2Param != null && IPAddressByte3Param != null && IPAddressByte4Param != null)
            {
                var IPAddressByte1ValueAttribute = IPAddressByte1Param.GetAttribute("Value");
                var IPAddressByte2ValueAttribute = IPAddressByte2Param.GetAttribute("Value");
                var IPAddressByte3ValueAttribute = IPAddressByte3Param.GetAttribute("Value");
                var IPAddressByte4ValueAttribute = IPAddressByte4Param.GetAttribute("Value");

                if (IPAddressByte1ValueAttribute != null && IPAddressByte2ValueAttribute != null && IPAddressByte3ValueAttribute != null && IPAddressByte4ValueAttribute != null)
                {
                    //if any of them is non-zero do the conversion
                    if (IPAddressByte1ValueAttribute.AsBytes()[0] != 0 ||
                        IPAddressByte2ValueAttribute.AsBytes()[0] != 0 ||
                        IPAddressByte3ValueAttribute.AsBytes()[0] != 0 ||
                        IPAddressByte4ValueAttribute.AsBytes()[0] != 0)
                    {
                        // index selects which element of each AsBytes result is printed: 0 on
                        // little-endian hosts, 1 on big-endian ones. The zero test above always
                        // looks at element 0.
                        int index = 0;
                        if (!BitConverter.IsLittleEndian)
                        {
                            index = 0x01;
                        }

                        //get the data from the attributes into the byte array 
                        var IPAddressAsString =
                                IPAddressByte1ValueAttribute.AsBytes()[index] + "." +
                                IPAddressByte2ValueAttribute.AsBytes()[index] + "." +
                                IPAddressByte3ValueAttribute.AsBytes()[index] + "." +
                                IPAddressByte4ValueAttribute.AsBytes()[index] + "\0";

                        var IPAddressByteArray = Encoding.ASCII.GetBytes(IPAddressAsString);
                        Array.Copy(IPAddressByteArray, 0, managerIPAddress, 0, IPAddressByteArray.Length);
                    }
                }
            }
        }

        private void DecodeManagerIPAddress(ref byte[] managerIPAddress, IConfiguration snmpConfiguration,
            string managerId, string managerDomainNameId)
        {
            //convert the address
            var manager1IpAddressAsString = Encoding.ASCII.GetString(managerIPAddress);
          
            if (!string.IsNullOrEmpty(manager1IpAddressAsString))
            {
                manager1IpAddressAsString = manager1IpAddressAsString.Trim('\0');

                //if its not an IPAddress then the ip address is cleared
                IPAddress ipAddress;
                if (!string.IsNullOrEmpty(manager1IpAddressAsString) && IPAddress.TryParse(manager1IpAddressAsString, out ipAddress))
                {
                    //update ip address
                    UpdateIpAddress(snmpConfiguration, managerId, ipAddress);
                }
                else
                {
                    //clear ip address
                    UpdateIpAddress(snmpConfiguration, managerId, new IPAddress(0));
                }
            }
        }

        /// <summary>
        /// Stores the given string unchanged in the Value attribute of the managerDomainNameId
        /// parameter. A missing parameter or attribute makes the call do nothing.
        /// </summary>
        private void UpdateDomainName(IConfiguration snmpConfiguration, string managerDomainNameId, string manager1IpAddressAsString)
        {
            //Domain Name
            var manager1DomainNameParam = snmpConfiguration.GetParameter(managerDomainNameId);
            if (manager1DomainNameParam != null)
            {
                var manager1DomainNameValueAttribute = manager1DomainNameParam.GetAttribute("Value");
                if (manager1DomainNameValueAttribute != null)
                {
                    manager1DomainNameValueAttribute.ChangeFrom(this, manager1IpAddressAsString, true);
                }
            }
        }

        private void UpdateIpAddress(IConfiguration snmpConfiguration, string managerId, IPAddress ipAddress)
        {
            //Ip address
            var IPAddressByte1Param = snmpConfiguration.GetParameter(managerId + "1");
            var IPAddressByte2Param = snmpConfiguration.GetParameter(managerId + "2");
            var IPAddressByte3Param = snmpConfiguration.GetParameter(managerId + "3");
            var IPAddressByte4Param = snmpConfiguration.GetParameter(managerId + "4");
            if (IPAddressByte1Param != null && IPAddressByte2Param != null && IPAddressByte3Param != null && IPAddressByte4Param != null)
            {
                var IPAddressByte1ValueAttribute = IPAddressByte1Param.GetAttribute("Value");
                var IPAddressByte2ValueAttribute = IPAddressByte2Param.GetAttribute("Value");
                var IPAddressByte3ValueAttribute = IPAddressByte3Param.GetAttribute("Value");
                var IPAddressByte4ValueAttribute = IPAddressByte4Param.GetAttribute("Value");

                if (IPAddressByte1ValueAttribute != null && IPAddressByte2ValueAttribute != null && IPAddressByte3ValueAttribute != null && IPAddressByte4ValueAttribute != null)
                {
                    //set the attributes from the address bytes
                    var ipAddressBytesAsArray = ipAddress.GetAddressBytes();
                    IPAddressByte1ValueAttribute.ChangeFrom(this, ipAddressBytesAsArray[0x00], true);
                    IPAddressByte2ValueAttribute.ChangeFrom(this, ipAddressBytesAsArray[0x01], true);
                    IPAddressByte3ValueAttribute.ChangeFrom(this, ipAddressBytesAsArray[0x02], true);
                    IPAddressByte4ValueAttribute.ChangeFrom(this, ipAddressBytesAsArray[0x03], true);
                }
            }
        }
    }
}
