/*
 * Packs the advanced SNMP settings from the "SNMPAdvanced" configuration into a fixed 326-byte
 * section, and unpacks them again. EncodeData reads each parameter's Value attribute into its own
 * zero-filled field array. It passes the fields through SwapAlternateBytes and lays them end to
 * end in Data before calling the base encoder. DecodeData runs the base decoder first, slices Data
 * at the same offsets, applies the swaps and writes each field back through UpdateAttributeValue.
 * Both directions must keep the same field order and widths, because each offset is only the
 * running sum of the lengths before it.
 */
using System;
using System.Text;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace EtherNet.AdvancedEtherNet
{
    /// <summary>
    /// Section layout by byte offset: manager 1 at 0-63, manager 2 at 64-127, reserved at 128-129,
    /// system name at 130-161, location at 162-193, contact at 194-225, get community at 226-257,
    /// set community at 258-289, trap community at 290-321, and trap enable at 322-325.
    /// </summary>
    public class AdvancedSNMP:EtherNetSection
    {
        public AdvancedSNMP(IModel deviceParametersModel,EtherNetConfConstants etherNetConfConstants)
            :base(deviceParametersModel,etherNetConfConstants)
        {
        }

        /// <summary>
        /// Allocated once on first access and then reused, so bytes from an earlier encode or
        /// decode stay until they are overwritten; 326 is the sum of all the field widths.
        /// </summary>
        protected override byte[] Data
        {
            get
            {
                if(_data==null)
                {
                    _data=new byte[326];
                }
                return (_data);
            }
        }

        protected override ushort HeaderIndex
        {
            get
            {
                return (EtherNetConfConstants.SNMP_Advanced_HeaderIndex);
            }
        }

        protected override ushort DataIndex
        {
            get
            {
                return (EtherNetConfConstants.SNMP_Advanced_DataIndex);
            }
        }

        public override void EncodeData(ref Byte[] datatoEncode)
        {
            // Each field starts zero-filled, so a value shorter than its width is padded with
            // zeros, and a skipped value leaves the whole field zero.
            Byte[] managerIP1=new byte[64];
            Byte[] managerIP2=new byte[64];
            Byte[] reserved=new byte[2];
            Byte[] systemName=new byte[32];
            Byte[] systemLocation=new byte[32];
            Byte[] systemContact=new byte[32];
            Byte[] getCommunityName=new byte[32];
            Byte[] setCommunityName=new byte[32];
            Byte[] trapCommunityName=new byte[32];
            Byte[] controlTrapEnable=new Byte[4];

            // With no configuration, Data is left as it was and only the base encoder runs.
            IConfiguration snmpConfiguration=GetConfiguration();
            if (snmpConfiguration!=null)
            {
                EncodeServerDetails(ref managerIP1, snmpConfiguration, "SnmpManager1");
                EncodeServerDetails(ref managerIP2, snmpConfiguration, "SnmpManager2");

                // The reserved word gets a fixed value here, and unlike the other fields it is not
                // passed through SwapAlternateBytes.
                reserved=BitConverter.GetBytes((UInt16)8224);

                //systemName
                EncodeSNMPParameter(ref systemName, snmpConfiguration, "SystemName");

                //systemLocation
                EncodeSNMPParameter(ref systemLocation, snmpConfiguration, "SystemLocation");

                //systemContact
                EncodeSNMPParameter(ref systemContact, snmpConfiguration, "SystemContact");

                //getCommunityName
                EncodeSNMPParameter(ref getCommunityName, snmpConfiguration, "GetCommunityName");

                //setCommunityName
                EncodeSNMPParameter(ref setCommunityName, snmpConfiguration, "SetCommunityName");

                //trapCommunityName
                EncodeSNMPParameter(ref trapCommunityName, snmpConfiguration, "TrapCommunityName");

                // Trap enable is parsed as a decimal UInt32, and a failed TryParse yields 0; if
                // the parameter or attribute is missing, the field keeps its four zero bytes.
                var snmpcontrolTrapEnableParameter=snmpConfiguration.GetParameter("ControlTrapEnable");
                if(snmpcontrolTrapEnableParameter != null)
                {
                    var snmpcontrolTrapEnableAttribute=snmpcontrolTrapEnableParameter.GetAttribute("Value");
                    if (snmpcontrolTrapEnableAttribute != null)
                    {
                        UInt32 snmpcontrolTrapEnableValue;
                        UInt32.TryParse((snmpcontrolTrapEnableAttribute.AsString()), out snmpcontrolTrapEnableValue);
                        // GetBytes uses the platform's byte order, so on a little-endian machine 1
                        // becomes {1,0,0,0}, and the reverse below turns it into {0,0,0,1}.
                        controlTrapEnable=BitConverter.GetBytes(snmpcontrolTrapEnableValue);
                    }
                }

                //Swapping of bytes in each word is necessary, because this is the position on the upload message
                SwapAlternateBytes(managerIP1);
                SwapAlternateBytes(managerIP2);
                SwapAlternateBytes(systemName);
                SwapAlternateBytes(systemLocation);
                SwapAlternateBytes(systemContact);
                SwapAlternateBytes(setCommunityName);
                SwapAlternateBytes(getCommunityName);
                SwapAlternateBytes(trapCommunityName);

                //4 bytes swapped
                Array.Reverse(controlTrapEnable);
                SwapAlternateBytes((controlTrapEnable));

                // Each copy starts where the previous field ended (0, 64, 128, 130, 162 and so on
                // up to 322), so the final four bytes end exactly at 326 and every byte of Data is
                // written.
                int offSet = 0;
                Array.Copy(managerIP1, 0, Data, offSet,
                    managerIP1.Length);
                offSet += managerIP1.Length;
                Array.Copy(managerIP2, 0, Data, offSet, managerIP2.Length);
                offSet += managerIP2.Length;
                Array.Copy(reserved, 0, Data, offSet, reserved.Length);
                offSet += reserved.Length;
                Array.Copy(systemName, 0, Data, offSet, systemName.Length);
                offSet += systemName.Length;
                Array.Copy(systemLocation, 0, Data, offSet, systemLocation.Length);
                offSet += systemLocation.Length;
                Array.Copy(systemContact, 0, Data, offSet, systemContact.Length);
                offSet += systemContact.Length;
                Array.Copy(getCommunityName, 0, Data, offSet, getCommunityName.Length);
                offSet += getCommunityName.Length;
                Array.Copy(setCommunityName, 0, Data, offSet, setCommunityName.Length);
                offSet += setCommunityName.Length;
                Array.Copy(trapCommunityName, 0, Data, offSet, trapCommunityName.Length);
                offSet += trapCommunityName.Length;
                Array.Copy(controlTrapEnable, 0, Data, offSet, controlTrapEnable.Length);
            }
            // Called on both paths, after all the copies into Data have finished.
            base.EncodeData(ref datatoEncode);
        }

        public override void DecodeData(ref Byte[] uploadedData, String currentUsecase)
        {
            // The base decoder runs before Data is sliced, so the slices below read Data as it
            // stands after that call.
            base.DecodeData(ref uploadedData, currentUsecase);

            Byte[] managerIP1=new byte[64];
            Byte[] managerIP2=new byte[64];
            Byte[] reserved=new byte[2];
            Byte[] systemName=new byte[32];
            Byte[] systemLocation=new byte[32];
            Byte[] systemContact=new byte[32];
            Byte[] getCommunityName=new byte[32];
            Byte[] setCommunityName=new byte[32];
            Byte[] trapCommunityName=new byte[32];
            Byte[] controlTrapEnable=new byte[4];

            // These offsets match EncodeData exactly, so any change to a field width or order must
            // be made in both methods.
            int offSet = 0;
            Array.Copy(Data, offSet, managerIP1, 0, managerIP1.Length);
            offSet += managerIP1.Length;
            Array.Copy(Data, offSet, managerIP2, 0, managerIP2.Length);
            offSet += managerIP2.Length;
            Array.Copy(Data, offSet, reserved, 0, reserved.Length);
            offSet += reserved.Length;
            Array.Copy(Data, offSet, systemName, 0, systemName.Length);
            offSet += systemName.Length;
            Array.Copy(Data, offSet, systemLocation, 0, systemLocation.Length);
            offSet += systemLocation.Length;
            Array.Copy(Data, offSet, systemContact, 0, systemContact.Length);
            offSet += systemContact.Length;
            Array.Copy(Data, offSet, getCommunityName, 0, getCommunityName.Length);
            offSet += getCommunityName.Length;
            Array.Copy(Data, offSet, setCommunityName, 0, setCommunityName.Length);
            offSet += setCommunityName.Length;
            Array.Copy(Data, offSet, trapCommunityName, 0, trapCommunityName.Length);
            offSet += trapCommunityName.Length;
            Array.Copy(Data, offSet, controlTrapEnable, 0, controlTrapEnable.Length);

            // Without the configuration, nothing is swapped or written back, and the sliced fields
            // are discarded.
            IConfiguration snmpConfiguration=GetConfiguration();
            if (snmpConfiguration!=null)
            {
                SwapAlternateBytes(managerIP1);
                SwapAlternateBytes(managerIP2);
                SwapAlternateBytes(systemName);
                SwapAlternateBytes(systemLocation);
                SwapAlternateBytes(systemContact);
                SwapAlternateBytes(setCommunityName);
                SwapAlternateBytes(getCommunityName);
                SwapAlternateBytes(trapCommunityName);
                SwapAlternateBytes(controlTrapEnable);

                DecodeServerDetails(ref managerIP1, snmpConfiguration, "SnmpManager1");
                DecodeServerDetails(ref managerIP2, snmpConfiguration, "SnmpManager2");

                //systemName
                DecodeSNMPParameter(ref systemName, snmpConfiguration, "SystemName");

                //systemLocation
                DecodeSNMPParameter(ref systemLocation, snmpConfiguration, "SystemLocation");

                //systemContact
                DecodeSNMPParameter(ref systemContact, snmpConfiguration, "SystemContact");

                //setCommunityName
                DecodeSNMPParameter(ref setCommunityName, snmpConfiguration, "SetCommunityName");

                //getCommunityName
                DecodeSNMPParameter(ref getCommunityName, snmpConfiguration, "GetCommunityName");

                //trapCommunityName
                DecodeSNMPParameter(ref trapCommunityName, snmpConfiguration, "TrapCommunityName");

                var snmpcontrolTrapEnableParameterAttribute=snmpConfiguration.GetParameter("ControlTrapEnable")?.GetAttribute("Value");
                if(snmpcontrolTrapEnableParameterAttribute != null)
                {
                    // Reversed only when the attribute exists; together with the swap above, this
                    // runs in the opposite order to EncodeData, which reverses first and then
                    // swaps.
                    Array.Reverse(controlTrapEnable);
                    // Only the low 16 bits of the 32-bit value survive the cast; for example,
                    // 70000 becomes 4464.
                    UInt16 snmpcontrolTrapEnableValue=(UInt16)BitConverter.ToUInt32(controlTrapEnable, 0);
                    UpdateAttributeValue(snmpcontrolTrapEnableParameterAttribute, snmpcontrolTrapEnableValue);
                }
            }
        }

        /// <summary>
        /// Looks the configuration up afresh on each call, and a null result makes both EncodeData
        /// and DecodeData skip all their field work.
        /// </summary>
        private IConfiguration GetConfiguration()
        {
            return (deviceParametersModel.GetConfiguration("SNMPAdvanced"));
        }

        /// <summary>
        /// Copies the Value attribute's bytes into the start of the caller's zero-filled field. The
        /// field is left untouched when the parameter or attribute is missing, or when the value
        /// does not fit. A value longer than the field is dropped whole, not truncated.
        /// </summary>
        private void EncodeSNMPParameter(ref byte[] parameterValue, IConfiguration snmpConfiguration,
            string snmpParameterId)
        {
            IParameter snmpSystemNameParameter=snmpConfiguration.GetParameter(snmpParameterId);
            if (snmpSystemNameParameter != null)
            {
                IExtendedAttribute snmpParameterAttribute=snmpSystemNameParameter.GetAttribute("Value");
                if (snmpParameterAttribute != null)
                {
                    Byte[] snmpParameterValueBytes=snmpParameterAttribute.AsBytes();
                    // SystemName is also capped at 16 bytes: a 20-byte name copies only its first
                    // 16, leaving bytes 16-31 zero, while a 40-byte name fails the length check
                    // and leaves all 32 bytes zero.
                    if ("SystemName".Equals(snmpParameterId))
                    {
                        if (snmpParameterValueBytes.Length<=parameterValue.Length)
                        {
                            Array.Copy(snmpParameterValueBytes, parameterValue,
                                snmpParameterValueBytes.Length>=16 ? 16 : snmpParameterValueBytes.Length);
                        }
                    }
                    else
                    {
                        if (snmpParameterValueBytes.Length<=parameterValue.Length)
                        {
                            Array.Copy(snmpParameterValueBytes, parameterValue,
                                snmpParameterValueBytes.Length);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts the whole field to text with ASCII decoding, which turns bytes above 127 into
        /// '?', then trims NUL characters from both ends. Zero padding therefore disappears, but a
        /// NUL inside the text stays. The array is not changed, even though it is passed by ref.
        /// </summary>
        private void DecodeSNMPParameter(ref byte[] parameterValue, IConfiguration snmpConfiguration,
            string snmpParameterId)
        {
            IParameter snmpParameter=snmpConfiguration.GetParameter(snmpParameterId);
            if (snmpParameter != null)
            {
                IExtendedAttribute snmpSystemNameParameterAttribute=snmpParameter.GetAttribute("Value");
                if (snmpSystemNameParameterAttribute != null)
                {
                    String snmpParameterValue=Encoding.ASCII.GetString(parameterValue).Trim('\0');
                    UpdateAttributeValue(snmpSystemNameParameterAttribute, snmpParameterValue);
                }
            }
        }
    }
}
