namespace AtsOptimumDtmConstants
{
    /// <summary>
    /// Class Containing Constant Strings for Option BoardADCO,ADD..
    /// </summary>
    public class OptionBoardConstants
    {
        #region OptionBoard ID's

        /// <summary>
        /// Option board EthetNet / IP and ModBus Tcp
        /// </summary>
        public const ushort ObEtherNetEipMbTcp = 135;

        /// <summary>
        /// Option board Can Open daisy Chanin
        /// </summary>
        public const ushort ObCanOpenDaisyChanin = 130;

        /// <summary>
        /// Option board can open Terminal
        /// </summary>
        public const ushort ObCanOpenTerminal = 131;
        /// <summary>
        /// Option Board ID for VW3A3628 modules
        /// </summary>
        public const ushort ObCanOpenSub9 = 17;

        /// <summary>
        /// Option Board ID for VW3A3609 modules
        /// </summary>
        public const ushort ObDeviceNet = 18;

        /// <summary>
        /// Option Board ID for VW3A3607 modules
        /// </summary>
        public const ushort ObProfibusDpv1 = 15;

        /// <summary>
        /// Option Board ID for VW3A3614 modules
        /// </summary>
        public const ushort ObPowerLink = 34;
        /// <summary>
        /// Profinet
        /// </summary>
        public const ushort ObProfinet = 40;

        #endregion

        #region Option Board Selection Values

        /// <summary>
        /// AD0 address Value
        /// </summary>
        public const ushort AddParameterAddres = 6001;

        /// <summary>
        /// ADRC address Value
        /// </summary>
        public const ushort AdrcParameterAddress = 6601;

        /// <summary>
        /// ADCO address Value
        /// </summary>
        public const ushort  AdcoParameterAdress = 6051;

        #endregion

        /// <summary>
        /// O1CT Parameter
        /// </summary>
        public const string O1CTParameter = "Drive_O1CT";

        /// <summary>
        /// Field bus Address Atb
        /// </summary>
        public const string DriveOb1FieldBusAdressAtb = "OB1_FieldbusAddress";

        /// <summary>
        /// Serial Id
        /// </summary>
        public const string mbSerialProtocolId = "59629A40-285F-11DB-A98B-0800200C9A66";

        /// <summary>
        /// ModbusTcp
        /// </summary>
        public const string mbTcpProtocolId = "59629A41-285F-11DB-A98B-0800200C9A66";

        /// <summary>
        /// InputDataModelGridPanelId
        /// </summary>
        public const string InputGridPanelId = "ScannerInPutAdvancedGridPanel";

        /// <summary>
        /// OutputDataModelGridPanelId
        /// </summary>
        public const string OutputGridPanelId = "ScannerOutPutAdvancedGridPanel";

        /// <summary>
        /// These are display names for option board protocols. They are plain strings, not the
        /// GUIDs listed above.
        /// </summary>
        public const string Profinet = "Profinet";

        /// <summary>
        /// The slash, the spaces and the dash are part of the name.
        /// </summary>
        public const string EtherNetIpModbusTcp = "EtherNet/IP - ModbusTCP";
    }
}
