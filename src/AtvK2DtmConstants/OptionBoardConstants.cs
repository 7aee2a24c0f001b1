/*
 * Gathers option-board codes and parameter addresses as ushort hex constants, with protocol names
 * and GUID strings. The numbers fit in 0 to 65535 and are compared as numbers, and the GUIDs are
 * upper case.
 */
namespace AtvK2DtmConstants
{
    public class OptionBoardConstants
    {
        public const ushort ObEtherNetEipMbTcp = 0x87;
        public const ushort ObBACnetIPMbTcp = 0x91;
        public const ushort AddParameterAddres = 0x1771;
        public const ushort BadrParameterAddres = 0x7210;
        public const ushort AdrcParameterAddress = 0x19C9;
        public const ushort AdcoParameterAdress = 0x17A3;

        /// VSK_OBST ProtocolIds
        public const string EtherNetIpModbusTcp = "EtherNet/IP - ModbusTCP";
        public const string Profinet = "PROFINET";
        public const string O1CTParameter = "Drive_O1CT";
        public const string DriveOb1FieldBusAdressAtb = "OB1_FieldbusAddress";
        /// <summary>
        /// mbTcpProtocolId equals CommonConstants.ModbusTcpId except in case, so ordinal
        /// comparisons between them fail.
        /// </summary>
        public const string mbSerialProtocolId = "59629A40-285F-11DB-A98B-0800200C9A66";
        public const string mbTcpProtocolId = "59629A41-285F-11DB-A98B-0800200C9A66";
        public const string EthernetParameterAdvancedGroup = "EthernetParameterAdvancedGroup";
        public const string BACnetIPParametersGroup = "BACnetIPParametersList";

        public const string BACnetIP = "BACnet/IP";
        public const string IPC1 = "IPC1";
        public const string IPC2 = "IPC2";
        public const string IPC3 = "IPC3";
        public const string IPC4 = "IPC4";

        public const string ipSeparator = ".";
    }
}
