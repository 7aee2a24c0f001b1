/*
 * Packs the SNMPAdvanced configuration into a 326-byte section buffer and reads an uploaded buffer
 * back into it. EncodeData fills fixed-size fields for two managers, a constant system-services
 * word, six text settings and the trap-control value, and passes all but the system-services word
 * through SwapAlternateBytes. It then copies them into Data in a fixed order and calls the base
 * EncodeData. DecodeData calls the base DecodeData, slices Data at the same offsets, applies
 * SwapAlternateBytes again and writes the values back. The base EncodeServerDetails and
 * DecodeServerDetails handle the manager fields.
 */
using System;
using System.Text;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace EtherNet.AdvanceEtherNet
{
    public class AdvancedSNMP : EtherNetSection
    {

        #region Constructor

        public AdvancedSNMP(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants) :
            base(deviceParametersModel, etherNetConfConstants)
        {

        }
        #endregion

        #region Abstract Method Implementation

        protected override byte[] Data
        {
            // The 326 bytes are 64 + 64 for the two managers, 2 for system services, 6 × 32 for
            // the text fields and 4 for trap control, in that order.
            get { return _data ?? (_data = new byte[326]); }
        }

        protected override ushort HeaderIndex
        {
            get { return EtherNetConfConstants.SNMP_Advanced_HeaderIndex; }
        }

        protected override ushort DataIndex
        {
            get { return EtherNetConfConstants.SNMP_Advanced_DataIndex; }
        }

        #endregion

        #region Overriden Methods

        public override void EncodeData(ref byte[] datatoEncode)
        {
            // Buffers start zeroed, so text shorter than its field is padded with zeros and a
            // missing setting stays zero.
            byte[] manager1Encoding = new byte[64];
            byte[] manager2Encoding = new byte[64];
            byte[] systemServices = new byte[2];
            byte[] systemName = new byte[32];
            byte[] systemLocation = new byte[32];
            byte[] systemContact = new byte[32];
            byte[] getCommunityName = new byte[32];
            byte[] setCommunityName = new byte[32];
            byte[] trapCommunityName = new byte[32];
            byte[] enableTrapControl = new byte[4];
            try
            {
                IConfiguration snmpConfig = GetConfiguration();
                // Nothing is copied into Data when the configuration is missing, so Data keeps its
                // previous contents while the base EncodeData still runs.
                if (null != snmpConfig)
                {
                    EncodeServerDetails(ref manager1Encoding, snmpConfig, "SnmpManager1");
                    EncodeServerDetails(ref manager2Encoding, snmpConfig, "SnmpManager2");
                    systemServices = BitConverter.GetBytes((ushort)8224);// Predefined Data - System Services
                    EncodeSNMPParameter(ref systemName, snmpConfig, "SystemName");
                    EncodeSNMPParameter(ref systemLocation, snmpConfig, "SystemLocation");
                    EncodeSNMPParameter(ref systemContact, snmpConfig, "SystemContact");
                    EncodeSNMPParameter(ref getCommunityName, snmpConfig, "GetCommunityName");
                    EncodeSNMPParameter(ref setCommunityName, snmpConfig, "SetCommunityName");
                    EncodeSNMPParameter(ref trapCommunityName, snmpConfig, "TrapCommunityName");
                    var enableControlTrap = snmpConfig.GetParameter("ControlTrapEnable");
                    if (null != enableControlTrap)
                    {
                        var enableControlTrapAttribute = enableControlTrap.GetAttribute("Value");
                        if (null != enableControlTrapAttribute)
                        {
                            // A value that does not parse as an unsigned integer leaves value at
                            // 0, giving four zero bytes.
                            uint.TryParse(enableControlTrapAttribute.AsString(), out uint value);
                            enableTrapControl = BitConverter.GetBytes(value);
                        }
                    }
                    SwapAlternateBytes(manager1Encoding);
                    SwapAlternateBytes(manager2Encoding);
                    SwapAlternateBytes(systemName);
                    SwapAlternateBytes(systemLocation);
                    SwapAlternateBytes(systemContact);
                    SwapAlternateBytes(setCommunityName);
                    SwapAlternateBytes(getCommunityName);
                    SwapAlternateBytes(trapCommunityName);
                    // DecodeData undoes this reverse-then-swap by swapping and then reversing. For
                    // 1 on a little-endian host, GetBytes gives {1, 0, 0, 0} and the reverse gives
                    // {0, 0, 0, 1} before the swap.
                    Array.Reverse(enableTrapControl);
                    SwapAlternateBytes(enableTrapControl);

                    // Fields start at offsets 0, 64, 128, 130, 162, 194, 226, 258, 290 and 322.
                    // Get precedes set here even though the swaps above handle set first, so only
                    // this copy order fixes the layout.
                    int bufferIndex = 0;
                    Array.Copy(manager1Encoding, 0, Data, 0, manager1Encoding.Length);
                    bufferIndex = manager1Encoding.Length;
                    Array.Copy(manager2Encoding, 0, Data, bufferIndex, manager2Encoding.Length);
                    bufferIndex += manager2Encoding.Length;
                    Array.Copy(systemServices, 0, Data, bufferIndex, systemServices.Length);
                    bufferIndex += systemServices.Length;
                    Array.Copy(systemName, 0, Data, bufferIndex, systemName.Length);
                    bufferIndex += systemName.Length;
                    Array.Copy(systemLocation, 0, Data, bufferIndex, systemLocation.Length);
                    bufferIndex += systemLocation.Length;
                    Array.Copy(systemContact, 0, Data, bufferIndex, systemContact.Length);
                    bufferIndex += systemContact.Length;
                    Array.Copy(getCommunityName, 0, Data, bufferIndex, getCommunityName.Length);
                    bufferIndex += getCommunityName.Length;
                    Array.Copy(setCommunityName, 0, Data, bufferIndex, setCommunityName.Length);
                    bufferIndex += setCommunityName.Length;
                    Array.Copy(trapCommunityName, 0, Data, bufferIndex, trapCommunityName.Length);
                    bufferIndex += trapCommunityName.Length;
                    Array.Copy(enableTrapControl, 0, Data, bufferIndex, enableTrapControl.Length);
                }
            }
            catch (Exception ex) { }
            base.EncodeData(ref datatoEncode);
        }

        public override void DecodeData(ref byte[] uploadedData, string currentUsecase)
        {
            // Runs first so that the slicing below reads the uploaded section from Data.
            base.DecodeData(ref uploadedData, currentUsecase);
            byte[] manager1Encoding = new byte[64];
            byte[] manager2Encoding = new byte[64];
            byte[] systemServices = new byte[2];
            byte[] systemName = new byte[32];
            byte[] systemLocation = new byte[32];
            byte[] systemContact = new byte[32];
            byte[] getCommunityName = new byte[32];
            byte[] setCommunityName = new byte[32];
            byte[] trapCommunityName = new byte[32];
            byte[] enableTrapControl = new byte[4];
            try
            {
                int index = 0;
                Array.Copy(Data, index, manager1Encoding, 0, manager1Encoding.Length);
                index += manager1Encoding.Length;
                Array.Copy(Data, index, manager2Encoding, 0, manager2Encoding.Length);
                index += manager2Encoding.Length;
                Array.Copy(Data, index, systemServices, 0, systemServices.Length);
                index += systemServices.Length;
                Array.Copy(Data, index, systemName, 0, systemName.Length);
                index += systemName.Length;
                Array.Copy(Data, index, systemLocation, 0, systemLocation.Length);
                index += systemLocation.Length;
                Array.Copy(Data, index, systemContact, 0, systemContact.Length);
                index += systemContact.Length;
                Array.Copy(Data, index, getCommunityName, 0, getCommunityName.Length);
                index += getCommunityName.Length;
                Array.Copy(Data, index, setCommunityName, 0, setCommunityName.Length);
                index += setCommunityName.Length;
                Array.Copy(Data, index, trapCommunityName, 0, trapCommunityName.Length);
                index += trapCommunityName.Length;
                Array.Copy(Data, index, enableTrapControl, 0, enableTrapControl.Length);

                // Data is sliced either way, but nothing is written back when the configuration is
                // missing.
                IConfiguration snmpConfig = GetConfiguration();
                if (null != snmpConfig)
                {
                    SwapAlternateBytes(manager1Encoding);
                    SwapAlternateBytes(manager2Encoding);
                    SwapAlternateBytes(systemName);
                    SwapAlternateBytes(systemLocation);
                    SwapAlternateBytes(systemContact);
                    SwapAlternateBytes(setCommunityName);
                    SwapAlternateBytes(getCommunityName);
                    SwapAlternateBytes(trapCommunityName);
                    SwapAlternateBytes(enableTrapControl);
                    DecodeServerDetails(ref manager1Encoding, snmpConfig, "SnmpManager1");
                    DecodeServerDetails(ref manager2Encoding, snmpConfig, "SnmpManager2");
                    DecodeSNMPParameter(ref systemName, snmpConfig, "SystemName");
                    DecodeSNMPParameter(ref systemLocation, snmpConfig, "SystemLocation");
                    DecodeSNMPParameter(ref systemContact, snmpConfig, "SystemContact");
                    DecodeSNMPParameter(ref setCommunityName, snmpConfig, "SetCommunityName");
                    DecodeSNMPParameter(ref getCommunityName, snmpConfig, "GetCommunityName");
                    DecodeSNMPParameter(ref trapCommunityName, snmpConfig, "TrapCommunityName");
                    var enableControlTrap = snmpConfig.GetParameter("ControlTrapEnable");
                    if (null != enableControlTrap)
                    {
                        var enableControlTrapAttribute = enableControlTrap.GetAttribute("Value");
                        if (null != enableControlTrapAttribute)
                        {
                            Array.Reverse(enableTrapControl);
                            // Only the low 16 bits of the 32-bit field are kept, so a field
                            // holding 65537 is stored as 1.
                            var uVal = (ushort)BitConverter.ToUInt32(enableTrapControl, 0);
                            UpdateAttributeValue(enableControlTrapAttribute, uVal);
                        }
                    }
                }
            }
            catch (Exception ex) { }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Shared by encode and decode. A null here makes EncodeData leave Data unchanged and
        /// DecodeData write nothing.
        /// </summary>
        private IConfiguration GetConfiguration()
        {
            return deviceParametersModel.GetConfiguration("SNMPAdvanced");
        }

        /// <summary>
        /// Copies the Value bytes to the start of the 32-byte field only when they fit; a longer
        /// value is skipped and the field stays zero. SystemName is also capped at 16 bytes, so a
        /// 20-byte name keeps its first 16 bytes and a 40-byte name is dropped.
        /// </summary>
        private void EncodeSNMPParameter(ref byte[] parameterValue, IConfiguration snmpConfiguration, string snmpParameterId)
        {
            var snmpParameter = snmpConfiguration.GetParameter(snmpParameterId);
            if (null != snmpParameter)
            {
                var snmpParameterAttribute = snmpParameter.GetAttribute("Value");
                if (null != snmpParameterAttribute)
                {
                    var snmpParameterValueBytes = snmpParameterAttribute.AsBytes();
                    if ("SystemName".Equals(snmpParameterId))
                    {
                        if (snmpParameterValueBytes.Length <= parameterValue.Length)
                            Array.Copy(snmpParameterValueBytes, parameterValue,
                                snmpParameterValueBytes.Length >= 16 ? 16 : snmpParameterValueBytes.Length);
                    }
                    else
                    {
                        if (snmpParameterValueBytes.Length <= parameterValue.Length)
                            Array.Copy(snmpParameterValueBytes, parameterValue, snmpParameterValueBytes.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Writes only when the parameter and its Value attribute exist.
        /// </summary>
        private void DecodeSNMPParameter(ref byte[] parameterValue, IConfiguration snmpConfiguration, string snmpParameterId)
        {
            var snmpParameter = snmpConfiguration.GetParameter(snmpParameterId);
            if (null != snmpParameter)
            {
                var snmpParameterAttribute = snmpParameter.GetAttribute("Value");
                if (null != snmpParameterAttribute)
                {
                    // Decodes the whole field as ASCII, with non-ASCII bytes becoming '?', and
                    // trims NUL characters from both ends. The zero padding from encoding
                    // disappears, and an all-zero field becomes an empty string.
                    var decodedValue = Encoding.ASCII.GetString(parameterValue).Trim('\0');
                    UpdateAttributeValue(snmpParameterAttribute, decodedValue);
                }
            }
        }
        #endregion
    }
}
