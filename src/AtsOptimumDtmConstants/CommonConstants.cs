using System;
using System.Collections.Generic;

namespace AtsOptimumDtmConstants
{
    /// <summary>
    /// Shared string and numeric keys for service names, action names, data-model attribute names,
    /// configuration file names and device registers. A key matches only if it is spelled exactly
    /// as its counterpart, including spaces and case, so editing a value here changes every lookup
    /// that uses it.
    /// </summary>
    public class CommonConstants
    {
        /// <summary>
        /// Closing the session by Service CloseSession
        /// </summary>
        public const string CloseSession = "CloseSession";

        /// <summary>
        /// Opening the session by Service OpenSession
        /// </summary>
        public const string OpenSession = "OpenSession";

        /// <summary>
        /// Getting the session Information by Service GetSessionInfo.
        /// </summary>
        public const string GetSessionInfo = "GetSessionInfo";

        /// <summary>
        /// Online compare.
        /// </summary>
        public const string OnlineCompare = "OnlineCompare";

        /// <summary>
        /// Upload Action string.
        /// </summary>
        public const string UploadOperation = "Upload";

        /// <summary>
        /// Connect Action string.
        /// </summary>
        public const string ConnectOperation = "Connect";

        /// <summary>
        /// Download Action string.
        /// </summary>
        public const string DownloadOperation = "Download";

        /// <summary>
        /// Constant to check if SecureChannelPolicy Services are supported through Session Info attributes.
        /// </summary>
        public const string GetSecureChannelPolicy = "GetSecureChannelPolicy";

        /// <summary>
        /// Constants to set "SecureChannelPolicy" attributes.
        /// </summary>
        public const string SetSecureChannelPolicy = "SetSecureChannelPolicy";

        /// <summary>
        /// Constant to check if the User Policy Services are supported through Session Info attributes.
        /// </summary>
        public const string GetSecureUserPolicy = "GetSecureUserPolicy";

        /// <summary>
        /// Constant to set "SecureUserPolicy" attributes.
        /// </summary>
        public const string SetSecureUserPolicy = "SetSecureUserPolicy";

        /// <summary>
        /// Constant for the SecurityConfiguration.SecurityEnabled parameter.
        /// </summary>
        public const string SecurityEnabled = "SecurityEnabled";

        /// <summary>
        /// Constant for the SecurityConfiguration.PolicyMode parameter.
        /// </summary>
        public const string PolicyMode = "PolicyMode";

        /// <summary>
        /// Constant for the SecurityConfiguration.PasswordHistory parameter.
        /// </summary>
        public const string PasswordHistory = "PasswordHistory";

        /// <summary>
        /// Constant for the SecurityConfiguration.SpecialCharacter parameter.
        /// </summary>
        public const string SpecialCharacter = "SpecialCharacter";

        /// <summary>
        /// Constant for the SecurityConfiguration.NumericCharacters parameter.
        /// </summary>
        public const string NumericCharacters = "NumericCharacters";

        /// <summary>
        /// Constant for the SecurityConfiguration.AlphaCharacters parameter.
        /// </summary>
        public const string AlphaCharacters = "AlphaCharacters";

        /// <summary>
        /// Constant for the SecurityConfiguration.MinimumLength parameter.
        /// </summary>
        public const string MinimumLength = "MinimumLength";

        /// <summary>
        /// Constant for the SecurityConfiguration.
        /// </summary>
        public const string SecurityConfiguration = "SecurityPolicyConfiguration";

        /// <summary>
        /// Label for Panel availability in an ONLINE state.
        /// </summary>
        public const string ONLINE = "ONLINE";

        /// <summary>
        /// Label for Panel availability in an OFFLINE state.
        /// </summary>
        public const string OFFLINE = "OFFLINE";

        /// <summary>
        /// Constant  to support Fault Data
        /// </summary>
        public const string FaultLabel = "FaultLabel";

        /// <summary>
        /// Data-model attribute names carry a "Drive_" prefix, and several contain spaces, as in
        /// "Drive_Firmware Version". The space is part of the key and must be kept.
        /// </summary>
        public const string SelectedReferencePath = "Drive_Reference";

        /// <summary>
        /// This key differs from Drive_Product_FirmwareVersion. That one points to "Drive_Display
        /// Firmware Version", which is a separate attribute.
        /// </summary>
        public const string SelectedFirmwareVersion = "Drive_Firmware Version";

        /// <summary>
        /// This is the same text as SelectedFirmwareVersion's neighbour without the "Drive_"
        /// prefix. Choose the form that matches the lookup in use.
        /// </summary>
        public const string Display_Firmware_Version = "Display Firmware Version";

        /// <summary>
        /// This is the prefixed form of NominalCurrent further down, and is used where attribute
        /// names carry the "Drive_" prefix.
        /// </summary>
        public const string SelectedNominalCurrent = "Drive_Nominal Current";

        /// <summary>
        /// This is the prefixed form of DisplayedReference further down. The two differ only by
        /// "Drive_".
        /// </summary>
        public const string SelectedDisplayedReferencePath = "Drive_Displayed Reference";

        /// <summary>
        /// Determines if Drive IsStandardMode or Premium IsStandardMode
        /// </summary>
        public const string DriveStandardMode = "Drive_IsStandardMode";

        /// <summary>
        ///  MLFA1 attribute
        /// </summary>
        public const string MlfaAttribute = "Drive_MLFA1";

        /// <summary>
        ///  Drive_Product_serial_number
        /// </summary>
        public const string Drive_Product_SerialNumber = "Drive_Product serial number";

        /// <summary>
        ///  Drive_Display_Firmware_Version
        /// </summary>
        public const string Drive_Product_FirmwareVersion = "Drive_Display Firmware Version";

        /// <summary>
        ///  Drive_Internal_Card1_Info_Reference
        /// </summary>
        public const string Drive_Internal_Card1_Info_Reference = "Drive_Internal Card 1 Info.Reference";

        /// <summary>
        ///  Drive_Internal_Card1_Info_Version
        /// </summary>
        public const string Drive_Internal_Card1_Info_Version = "Drive_Internal Card 1 Info.Version";

        /// <summary>
        ///  Drive_Internal_Card1_Info_SerialNumber
        /// </summary>
        public const string Drive_Internal_Card1_Info_SerialNumber = "Drive_Internal Card 1 Info.SerialNumber";

        /// <summary>
        ///  Drive_Internal_Card1_Info_Checksum
        /// </summary>
        public const string Drive_Internal_Card1_Info_Checksum = "Drive_Internal Card 1 Info.Checksum";

        /// <summary>
        ///  Drive_Internal_Card2_Info_Reference
        /// </summary>
        public const string Drive_Internal_Card2_Info_Reference = "Drive_Internal Card 2 Info.Reference";

        /// <summary>
        ///  Drive_Internal_Card2_Info_Version
        /// </summary>
        public const string Drive_Internal_Card2_Info_Version = "Drive_Internal Card 2 Info.Version";
        
        /// <summary>
        ///  Drive_Internal_Card2_Info_SerialNumber
        /// </summary>
        public const string Drive_Internal_Card2_Info_SerialNumber = "Drive_Internal Card 2 Info.SerialNumber";

        /// <summary>
        ///  Drive_Internal_Card2_Info_Checksum
        /// </summary>
        public const string Drive_Internal_Card2_Info_Checksum = "Drive_Internal Card 2 Info.Checksum";

        /// <summary>
        ///  Drive_Internal_Card6_Info_Reference
        /// </summary>
        public const string Drive_Internal_Card6_Info_Reference = "Drive_Internal Card 6 Info.Reference";

        /// <summary>
        ///  Drive_Internal_Card6_Info_Version
        /// </summary>
        public const string Drive_Internal_Card6_Info_Version = "Drive_Internal Card 6 Info.Version";

        /// <summary>
        ///  Drive_Internal_Card6_Info_SerialNumber
        /// </summary>
        public const string Drive_Internal_Card6_Info_SerialNumber = "Drive_Internal Card 6 Info.SerialNumber";

        /// <summary>
        ///  Drive_Internal_Card6_Info_Checksum
        /// </summary>
        public const string Drive_Internal_Card6_Info_Checksum = "Drive_Internal Card 6 Info.Checksum";

        /// <summary>
        ///  Drive_Internal_Card8_Info_Reference
        /// </summary>
        public const string Drive_Internal_Card8_Info_Reference = "Drive_Internal Card 8 Info.Reference";

        /// <summary>
        ///  Drive_Internal_Card8_Info_Version
        /// </summary>
        public const string Drive_Internal_Card8_Info_Version = "Drive_Internal Card 8 Info.Version";

        /// <summary>
        ///  Drive_Internal_Card8_Info_SerialNumber
        /// </summary>
        public const string Drive_Internal_Card8_Info_SerialNumber = "Drive_Internal Card 8 Info.SerialNumber";

        /// <summary>
        ///  Drive_Internal_Card8_Info_Checksum
        /// </summary>
        public const string Drive_Internal_Card8_Info_Checksum = "Drive_Internal Card 8 Info.Checksum";

        /// <summary>
        /// Cfg
        /// </summary>
        public const string CfgFileExtension = ".cfg";
        
        /// <summary>
        /// Cfg
        /// </summary>
        public const string PrdConfigPackCompatCfg = "PrdConfigPackCompat.cfg";

        /// <summary>
        /// CustomCfg
        /// </summary>
        public const string CfgBaseNotFactVarCfg = "CfgBaseNotFactVar.cfg";

        /// <summary>
        /// CustomCfg
        /// </summary>
        public const string CfgCheckCompatNotFactVarCfg = "CfgCheckCompatNotFactVar.cfg";

        /// <summary>
        /// CustomCfg
        /// </summary>
        public const string CfgHmiParamUserMenuCustomVarCfg = "CfgHmiParamUserMenuCustomVar.cfg";
        
        /// <summary>
        /// Cfg
        /// </summary>
        public const string ConfPackageCfg = "ConfPackage.cfg";

        /// <summary>
        /// PrdConfigPackCompat
        /// </summary>
        public const string PrdConfigPackCompat = "PrdConfigPackCompat";

        /// <summary>
        /// MANIFEST.MF
        /// </summary>
        public const string ManifestMf = "MANIFEST.MF";

        /// <summary>
        /// Conf.pck
        /// </summary>
        public const string Configpck = "Conf.pck";

        /// <summary>
        /// minizip.exe
        /// </summary>
        public const string MiniZipExe = "minizip.exe";

        /// <summary>
        /// IniFile for Configuration
        /// </summary>
        public const string ConfPresetIni = "ConfPreset.ini";

        /// <summary>
        /// BasicFDRConfiguration
        /// </summary>
        public const string BasicFDRConfiguration = "BasicFDRConfiguration";

        /// <summary>
        /// AdvanceFDRConfiguration
        /// </summary>
        public const string AdvanceFDRConfiguration = "AdvanceFDRConfiguration";

        /// <summary>
        /// SNTPAdvanced
        /// </summary>
        public const string SNTPAdvanced = "SNTPAdvanced";

        /// <summary>
        /// SNTP
        /// </summary>
        public const string SNTP = "SNTP";

        /// <summary>
        /// EnableSNTP
        /// </summary>
        public const string EnableSNTP = "EnableSNTP";

        /// <summary>
        /// PollingInterval
        /// </summary>
        public const string PollingInterval = "PollingInterval";
        
        /// <summary>
        /// SNMPAdvanced
        /// </summary>
        public const string AdvanceSNMPConfiguration = "SNMPAdvanced";

        /// <summary>
        /// Config eth
        /// </summary>
        public const string ConfigEth = "Config.eth";

        /// <summary>
        /// BAS
        /// </summary>
        public const string BAS = "BAS";

        /// <summary>
        /// BASIC_BOARD_EncoderFile_Name
        /// </summary>
        public const string BASICBOARDEncoderFileName = "BASIC_BOARD_EncoderFile_Name";

        /// <summary>
        /// BASIC_BOARD_File_Path
        /// </summary>
        public const string BASICBOARDFilePath = "BASIC_BOARD_File_Path";

        /// <summary>
        /// CommEmbeddedCfg.cfg
        /// </summary>
        public const string CommEmbeddedCfg = "CommEmbeddedCfg.cfg";

        /// <summary>
        /// CommEmbeddedCfg
        /// </summary>
        public const string CommEmbedded = "CommEmbeddedCfg";

        /// <summary>
        /// ADV
        /// </summary>
        public const string ADV = "ADV";
        
        /// <summary>
        /// CommOptionCfg
        /// </summary>
        public const string CommOption = "CommOptionCfg";

        /// <summary>
        /// CommOptionCfg.cfg
        /// </summary>
        public const string CommOptionCfg = "CommOptionCfg.cfg";

        /// <summary>
        /// ADV_BOARD_EncoderFile_Name
        /// </summary>
        public const string ADVBOARDEncoderFileName = "ADV_BOARD_EncoderFile_Name";

        /// <summary>
        /// ADV_BOARD_File_Path
        /// </summary>
        public const string ADVBOARDFilePath = "ADV_BOARD_File_Path";

        /// <summary>
        /// Key used to select the Ethernet mode. It holds a name, not a value.
        /// </summary>
        public const string EtherNetMode = "EtherNetMode";

        /// <summary>
        /// This differs from EthernetIpId, which is the protocol GUID. This constant is a plain
        /// name.
        /// </summary>
        public const string EtherNetIP = "EtherNetIP";

        /// <summary>
        /// This is a numeric register address kept as ushort. It is not a data-model key.
        /// </summary>
        public const ushort CmiParameterAddress = 8504;

        /// <summary>
        /// This is a byte count kept as uint. Changing it changes how much data each transfer
        /// covers.
        /// </summary>
        public const uint bytesToTransfer = 2759;

        /// <summary>
        /// Ethernet/IP ID
        /// </summary>
        public const string EthernetIpId = "6cd80f51-019d-4e60-aeac-b10144943b4b";

        /// <summary>
        /// Modbus TCP ID
        /// </summary>
        public const string ModbusTcpId = "59629a41-285f-11db-a98b-0800200c9a66";

        /// <summary>
        /// CanOpen Network ID
        /// </summary>
        public const string CanOpenId = "5ACF9421-8950-4D76-845D-0DBA019A4944";

        /// <summary>
        /// Reference
        /// </summary>
        public const string Reference = "Reference";

        /// <summary>
        /// Displayed Reference
        /// </summary>
        public const string DisplayedReference = "Displayed Reference";

        /// <summary>
        /// Nominal Current
        /// </summary>
        public const string NominalCurrent = "Nominal Current";

        /// <summary>
        /// ParameterVisibility
        /// </summary>
        public const string ParameterVisibility = "ParameterVisibility";

        /// <summary>
        /// TransferInterruptionDangerScreen
        /// </summary>
        public const string TransferInterruptionDangerScreenID = "TransferInterruptionDangerScreen";

        /// <summary>
        /// NO
        /// </summary>
        public const string NO = "NO";
            
        /// <summary>
        /// Editing
        /// </summary>
        public const string Editing = "editing";

        /// <summary>
        /// ImportCFGFile
        /// </summary>
        public const string ImportCFGFile = "ImportCFGFile";

        /// <summary>
        /// The name keeps its short form as written.
        /// </summary>
        public const string PAN = "PAN";
        /// <summary>
        /// This is a file name, so the extension is part of the value.
        /// </summary>
        public const string Consistentlog = "Consistent.log";
        /// <summary>
        /// Custom configuration number
        /// </summary>
        public const string CusConf1Value = "CusConf1Value";
        /// <summary>
        /// Companion slots to CusConf1Value. There are three numbered custom configuration values.
        /// </summary>
        public const string CusConf2Value = "CusConf2Value";
        public const string CusConf3Value = "CusConf3Value";

        /// <summary>
        /// This fragment has a slash on both sides and can be joined between other path parts.
        /// </summary>
        public const string CommonValue = "/Common/";
        /// <summary>
        /// Path fragments with only a trailing slash are meant to be joined as prefixes. For
        /// example, AtsignCustom + Conf0 gives "Custom/Conf0/".
        /// </summary>
        public const string AtsignCustom = "Custom/";
        public const string Conf0 = "Conf0/";
        public const string Conf1 = "Conf1/";
        public const string Conf2 = "Conf2/";
        public const string Conf3 = "Conf3/";

        // Service Name
        public const string ReadParamsNonConsService = "ReadParamsNonCons";

        // Action Name
        public const string ReadObjectsActionId = "ReadObjects";

        /// <summary>
        /// The case differs from the other keys, so it must be matched exactly as written.
        /// </summary>
        public const string MbAddress = "mbAddress";

        /// <summary>
        /// Keys for the security tab and for the device configuration state that the parameter
        /// model uses.
        /// </summary>
        public const string SecurityTab = "SecurityTab";
        public const string DeviceConfigStateManagement = "DeviceConfigStateManagement";
        public const string DeviceConfigStatePrm = "DeviceConfigStatePrm";
        public const string DeviceDataSetConfigurationState = "DeviceDataSetConfigurationState";
        public const string SecurityParameterStatePrm = "SecurityParameterStatePrm";

        /// <summary>
        /// "DTM"
        /// </summary>
        public const string Dtm = "DTM";

        /// <summary>
        /// Lower-case key. It is distinct from any "Id" or "ID" spelling.
        /// </summary>
        public const string Id = "id";

        /// <summary>
        /// Display family name. It contains a space and must be matched as a whole string.
        /// </summary>
        public const string Family = "ATS490 series";

        /// <summary>
        /// Attribute value that identifies this device type's DTM.
        /// </summary>
        public const string DtmAttribute = "AtsOptimum";

        /// <summary>
        /// ValueAttribute and value differ only in case. Both exist because different sources use
        /// different casing, and they are not interchangeable.
        /// </summary>
        public const string ValueAttribute = "Value";

        public const string value = "value";

        /// <summary>
        /// Lower-case element names "parameter" and "group" used when reading parameter structure.
        /// </summary>
        public const string Parameter = "parameter";

        public const string Group = "group";

        /// <summary>
        /// This matches the "MDL#DeviceParameters" segment used in the FDR paths of
        /// CommonPathConstants.
        /// </summary>
        public const string DeviceParameters = "DeviceParameters";

        public const string AllParameters = "AllParameters";


        /// <summary>
        /// Host environment names that are compared as plain strings.
        /// </summary>
        public const string Unity = "Unity";

        public const string SoMachine = "SoMachine";

        /// <summary>
        /// This has the same text as CommonServicesConstants.WriteParamsNonConsServiceId, and both
        /// must stay equal.
        /// </summary>
        public const string WriteParamsNonCons = "WriteParamsNonCons";

        /// <summary>
        /// RAM
        /// </summary>
        public const string RamConfiguration = "RAM";

        /// <summary>
        /// C1CT
        /// </summary>
        public const string C1CTParameter = "C1CT";
        /// <summary>
        /// C1SV
        /// </summary>
        public const string C1SVParameter = "C1SV";

        /// <summary>
        /// BackSlash
        /// </summary>
        public const string BackSlash = "/";

        /// <summary>
        /// O1CT
        /// </summary>
        public const string O1CTParameter = "O1CT";

        /// <summary>
        /// OPTION_BOARD_SELECTION
        /// </summary>
        public const string OptionBoardSelection = "OPTION_BOARD_SELECTION";

        /// <summary>
        /// Network config derestriction
        /// </summary>
        public const string NCD = "NCD";
        /// <summary>
        /// Network config derestriction
        /// </summary>
        public const string DriveNCD = "Drive_NCD";

        /// <summary>
        /// Network config Scanner
        /// </summary>
        public const string SCAL = "SCAL";

        /// <summary>
        /// Network config Scanner
        /// </summary>
        public const string DriveSCAL = "Drive_SCAL";
        /// <summary>
        /// Drive_C1CT
        /// </summary>
        public const string DriveC1CT = "Drive_C1CT";
        
        /// <summary>
        /// Drive_O1CT
        /// </summary>
        public const string DriveO1CT = "Drive_O1CT";

        /// <summary>
        /// Drive_O1CG
        /// </summary>
        public const string DriveO1CG = "Drive_O1CG";

        /// <summary>
        /// Drive_CTVU
        /// </summary>
        public const string DriveCTVU = "Drive_CTVU";

        /// <summary>
        /// OnParameterChangedRoot
        /// </summary>
        public const string OnParameterChangedRoot = "<OnParameterChanged/>";

        /// <summary>
        /// ModbusTCP
        /// </summary>
        public const string ModbusTcp = "ModbusTcp";

        /// <summary>
        /// Name of the topology element
        /// </summary>
        public const string DeviceName = "DeviceName";
        /// <summary>
        /// Register names. They match the "PRM#FDS0" and "PRM#FDR0" segments of FdrStatusParamPath
        /// and FdrErrorParamPath.
        /// </summary>
        public const string FDS0 = "FDS0";
        public const string FDR0 = "FDR0";
        /// <summary>
        /// Diagnostic names for FDR status and error. They are separate from the register names
        /// above.
        /// </summary>
        public const string FdrStatus = "DiagFDRStatus";
        public const string FdrError = "DiagFDRError";

        /// <summary>
        /// Diag FDR
        /// </summary>
        public const string DiagFDR = "DiagFDR";

        /// <summary>
        /// EnableFDR
        /// </summary>
        public const string EnableFDR = "EnableFDR";

        /// <summary>
        /// SynchroDirection
        /// </summary>
        public const string SynchroDirection = "SynchroDirection";

        /// <summary>
        /// SynchroMode
        /// </summary>
        public const string SynchroMode = "SynchroMode";

        /// <summary>
        /// syncmode
        /// </summary>
        public const string syncmode = "syncmode";

        /// <summary>
        /// AutomaticSynchroCycle
        /// </summary>
        public const string AutomaticSynchroCycle = "AutomaticSynchroCycle";

        /// <summary>
        /// IP Master
        /// </summary>
        public const string IPMaster = "IP Master";

        /// <summary>
        /// EnableIPMaster
        /// </summary>
        public const string EnableIPMaster = "EnableIPMaster";

        /// <summary>
        /// WebServer
        /// </summary>
        public const string WebServer = "WebServer";

        /// <summary>
        /// EWE
        /// </summary>
        public const string EWE = "EWE";

        /// <summary>
        /// LongLabel
        /// </summary>
        public const string LongLabel = "LongLabel";

        /// <summary>
        /// Mnemo
        /// </summary>
        public const string Mnemo = "Mnemo";

        /// <summary>
        /// YES
        /// </summary>
        public const string YES = "YES";

        /// <summary>
        /// CSL
        /// </summary>
        public const string CSL = "CSL";

        /// <summary>
        /// PSL
        /// </summary>
        public const string PSL = "PSL";

        /// <summary>
        /// CSA
        /// </summary>
        public const string CSA = "CSA";

        /// <summary>
        /// PSA
        /// </summary>
        public const string PSA = "PSA";

        /// <summary>
        /// FLU
        /// </summary>
        public const string FLU_PARAMETER_NAME = "FLU";

        /// <summary>
        /// Internal firmware values accepted for the C1CT parameter
        /// </summary>
        public static List<int> C1CTParameterAcceptableInternalFirmwareValues = new List<int>() { 26945, 26946, 26959 };

        /// <summary>
        /// Hmis
        /// </summary>
        public const string HMIS = "HMIS";

        /// <summary>
        /// Acceptable value of the C1CT parameter
        /// </summary>
        public const int C1CTParameterAcceptableValue = 79;
    }
}
