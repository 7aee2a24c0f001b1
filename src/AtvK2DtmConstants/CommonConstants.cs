/*
 * Holds the shared text and number values of the drive configuration code: service and action IDs,
 * parameter and attribute names, configuration file names and folder pieces, protocol GUIDs and a
 * few numeric addresses, which other code matches as exact text or numbers. Nearly every member is
 * a const, so its value is copied into each calling assembly at compile time, and a change only
 * takes effect once those callers are rebuilt. The single static list is instead an object built
 * when the class is first used and read at run time. Several strings combine into longer ones, for
 * example AtsignCustom + Conf0 + CfgHmiParamUserMenuCustomVarCfg gives
 * CommonPathConstants.CfgHmiParamUserMenuCustomVarCustomPath.
 */
namespace AtvK2DtmConstants
{
    using System.Collections.Generic;

    public class CommonConstants
    {
        /// <summary>
        /// Unlike the const members, this List&lt;int&gt; is created when the class is first used,
        /// so it can't serve as a switch case label or attribute argument, and a Contains check
        /// walks its four entries in order. Its first entry is 77, the same as
        /// C1CTParameterAcceptableValue, so a value that passes a check against that single
        /// constant also passes a check against this list, but not the other way round.
        /// </summary>
        public static List<int> C1CTParameterAcceptableInternalFirmwareValues = new List<int> { 77, 26957, 26946, 26959 };
        /// <summary>
        /// The service and action names from here down to SecurityConfiguration are compared as
        /// text, so spelling and case must match the receiving side exactly. A member name and its
        /// value can differ, as with UploadOperation holding "Upload" and SecurityConfiguration
        /// holding "SecurityPolicyConfiguration".
        /// </summary>
        public const string CloseSession = "CloseSession";
        public const string OpenSession = "OpenSession";
        public const string GetSessionInfo = "GetSessionInfo";
        public const string OnlineCompare = "OnlineCompare";
        public const string UploadOperation = "Upload";
        public const string ConnectOperation = "Connect";
        public const string DownloadOperation = "Download";
        public const string GetSecureChannelPolicy = "GetSecureChannelPolicy";
        public const string SetSecureChannelPolicy = "SetSecureChannelPolicy";
        public const string GetSecureUserPolicy = "GetSecureUserPolicy";
        public const string SetSecureUserPolicy = "SetSecureUserPolicy";
        public const string SecurityPolicyPrmOption = "SecurityPolicyPrmOption";
        public const string SecurityPolicyPrmMbSl = "SecurityPolicyPrmMbSl";
        public const string GetVisibilityStatus = "GetVisibilityStatus";
        public const string SecurityEnabled = "SecurityEnabled";
        public const string PolicyMode = "PolicyMode";
        public const string PasswordHistory = "PasswordHistory";
        public const string SpecialCharacter = "SpecialCharacter";
        public const string NumericCharacters = "NumericCharacters";
        public const string AlphaCharacters = "AlphaCharacters";
        public const string MinimumLength = "MinimumLength";
        public const string SecurityConfiguration = "SecurityPolicyConfiguration";

        /// <summary>
        /// These are upper-case words, so an ordinal comparison with "Online" or "offline" fails.
        /// Compare with the same case or with an ignore-case comparer.
        /// </summary>
        public const string ONLINE = "ONLINE";
        public const string OFFLINE = "OFFLINE";

        public const string FaultLabel = "FaultLabel";

        /// <summary>
        /// "ATB#" + this value gives CommonPathConstants.ReferenceAttribute, so the two must change
        /// together.
        /// </summary>
        public const string SelectedReferencePath = "Drive_Reference";
        /// <summary>
        /// The space is part of the attribute name. "ATB#" + this value is the last segment of
        /// CommonPathConstants.FirmwareVersionPath.
        /// </summary>
        public const string SelectedFirmwareVersion = "Drive_Firmware Version";
        public const string FirmwareVersion = "Firmware Version";
        public const string Display_Firmware_Version = "Display Firmware Version";
        public const string SelectedNominalCurrent = "Drive_Nominal Current";
        public const string SelectedDisplayedReferencePath = "Drive_Displayed Reference";
        public const string DriveStandardMode = "Drive_IsStandardMode";
        public const string MlfaAttribute = "Drive_MLFA1";

        public const string Drive_Product_SerialNumber = "Drive_Product serial number";
        /// <summary>
        /// The member name says Product, but the text is "Drive_Display Firmware Version", the
        /// attribute that ends CommonPathConstants.Drive_DisplayFirmwareVersion.
        /// </summary>
        public const string Drive_Product_FirmwareVersion = "Drive_Display Firmware Version";

        /// <summary>
        /// Each card block follows the pattern "Drive_Internal Card N Info.&lt;Field&gt;", with the
        /// four fields Reference, Version, SerialNumber and Checksum, and only cards 1, 2, 6 and 8
        /// are defined. The dot belongs to the name, so splitting these strings on "." cuts them in
        /// two.
        /// </summary>
        public const string Drive_Internal_Card1_Info_Reference = "Drive_Internal Card 1 Info.Reference";
        public const string Drive_Internal_Card1_Info_Version = "Drive_Internal Card 1 Info.Version";
        public const string Drive_Internal_Card1_Info_SerialNumber = "Drive_Internal Card 1 Info.SerialNumber";
        public const string Drive_Internal_Card1_Info_Checksum = "Drive_Internal Card 1 Info.Checksum";

        public const string Drive_Internal_Card2_Info_Reference = "Drive_Internal Card 2 Info.Reference";
        public const string Drive_Internal_Card2_Info_Version = "Drive_Internal Card 2 Info.Version";
        public const string Drive_Internal_Card2_Info_SerialNumber = "Drive_Internal Card 2 Info.SerialNumber";
        public const string Drive_Internal_Card2_Info_Checksum = "Drive_Internal Card 2 Info.Checksum";

        public const string Drive_Internal_Card6_Info_Reference = "Drive_Internal Card 6 Info.Reference";
        public const string Drive_Internal_Card6_Info_Version = "Drive_Internal Card 6 Info.Version";
        public const string Drive_Internal_Card6_Info_SerialNumber = "Drive_Internal Card 6 Info.SerialNumber";
        public const string Drive_Internal_Card6_Info_Checksum = "Drive_Internal Card 6 Info.Checksum";

        public const string Drive_Internal_Card8_Info_Reference = "Drive_Internal Card 8 Info.Reference";
        public const string Drive_Internal_Card8_Info_Version = "Drive_Internal Card 8 Info.Version";
        public const string Drive_Internal_Card8_Info_SerialNumber = "Drive_Internal Card 8 Info.SerialNumber";
        public const string Drive_Internal_Card8_Info_Checksum = "Drive_Internal Card 8 Info.Checksum";

        /// <summary>
        /// The extension includes its leading dot. PrdConfigPackCompat + CfgFileExtension gives
        /// PrdConfigPackCompatCfg, and CommEmbedded and CommOption extend the same way to
        /// CommEmbeddedCfg and CommOptionCfg.
        /// </summary>
        public const string CfgFileExtension = ".cfg";
        public const string PrdConfigPackCompatCfg = "PrdConfigPackCompat.cfg";
        public const string CfgBaseNotFactVarCfg = "CfgBaseNotFactVar.cfg";
        public const string CfgCheckCompatNotFactVarCfg = "CfgCheckCompatNotFactVar.cfg";
        public const string CfgHmiParamUserMenuCustomVarCfg = "CfgHmiParamUserMenuCustomVar.cfg";
        /// <summary>
        /// This file name is the last segment of CommonPathConstants.ConfPackagePath
        /// ("User:/Drive/Conf/ConfPackage.cfg"), whose folder matches COMMON_CONFIG.
        /// </summary>
        public const string ConfPackageCfg = "ConfPackage.cfg";
        public const string PrdConfigPackCompat = "PrdConfigPackCompat";
        public const string ManifestMf = "MANIFEST.MF";
        public const string Configpck = "Conf.pck";
        public const string MiniZipExe = "minizip.exe";
        public const string ConfPresetIni = "ConfPreset.ini";
        public const string BasicFDRConfiguration = "BasicFDRConfiguration";
        public const string AdvanceFDRConfiguration = "AdvanceFDRConfiguration";
        public const string SNTPAdvanced = "SNTPAdvanced";
        public const string SNTP = "SNTP";
        public const string EnableSNTP = "EnableSNTP";
        public const string PollingInterval = "PollingInterval";
        public const string AdvanceSNMPConfiguration = "SNMPAdvanced";
        public const string ConfigEth = "Config.eth";
        public const string BAS = "BAS";
        public const string BASICBOARDEncoderFileName = "BASIC_BOARD_EncoderFile_Name";
        public const string BASICBOARDFilePath = "BASIC_BOARD_File_Path";
        public const string CommEmbeddedCfg = "CommEmbeddedCfg.cfg";
        public const string CommEmbedded = "CommEmbeddedCfg";
        public const string ADV = "ADV";
        public const string CommOption = "CommOptionCfg";
        public const string CommOptionCfg = "CommOptionCfg.cfg";
        public const string ADVBOARDEncoderFileName = "ADV_BOARD_EncoderFile_Name";
        public const string ADVBOARDFilePath = "ADV_BOARD_File_Path";
        public const string EtherNetMode = "EtherNetMode";
        public const string EtherNetIP = "EtherNetIP";

        /// <summary>
        /// As a ushort, 0x2138 is 8504 in decimal, and any replacement must fit in 0 to 65535.
        /// </summary>
        public const ushort CmiParameterAddress = 0x2138;

        /// <summary>
        /// A uint holding 0xAC7, which is 2759 in decimal.
        /// </summary>
        public const uint bytesToTransfer = 0xAC7;

        /// <summary>
        /// The GUIDs are kept as strings. ModbusTcpId is the lower-case form of
        /// OptionBoardConstants.mbTcpProtocolId, and CanOpenId is upper case. Compare them through
        /// Guid.Parse or an ignore-case comparer, because ordinal equality fails on case alone.
        /// </summary>
        public const string EthernetIpId = "6cd80f51-019d-4e60-aeac-b10144943b4b";
        public const string ModbusTcpId = "59629a41-285f-11db-a98b-0800200c9a66";
        public const string CanOpenId = "5ACF9421-8950-4D76-845D-0DBA019A4944";

        /// <summary>
        /// GUI Manager Attribute Name
        /// </summary>
        public const string Reference = "Reference";
        public const string DisplayedReference = "Displayed Reference";
        public const string NominalCurrent = "Nominal Current";
        public const string NominalPower = "Nominal Power";
        /// <summary>
        /// The member name is not the attribute text: Power holds "PowerRatingKw", and NominalPower
        /// holds "Nominal Power" with a space.
        /// </summary>
        public const string Power = "PowerRatingKw";
        public const string SupplyVoltage = "Supply Voltage";
        public const string Voltage = "Voltage";
        public const string IpRating = "IP";
        public const string ParameterVisibility = "ParameterVisibility";
        public const string TransferInterruptionDangerScreenID = "TransferInterruptionDangerScreen";
        public const string NO = "NO";

        /// <summary>
        /// This value is lower case, unlike most names here, so case-sensitive matching needs
        /// "editing" exactly.
        /// </summary>
        public const string Editing = "editing";
        public const string ImportCFGFile = "ImportCFGFile";
        public const string PAN = "PAN";
        public const string Consistentlog = "Consistent.log";
        public const string CusConf1Value = "CusConf1Value";
        public const string CusConf2Value = "CusConf2Value";
        public const string CusConf3Value = "CusConf3Value";

        /// <summary>
        /// CommonValue has a slash on both sides, while AtsignCustom and Conf0 to Conf3 end in one.
        /// So AtsignCustom + Conf0 + CfgHmiParamUserMenuCustomVarCfg gives
        /// "Custom/Conf0/CfgHmiParamUserMenuCustomVar.cfg" with no doubled or missing slash.
        /// </summary>
        public const string CommonValue = "/Common/";
        public const string AtsignCustom = "Custom/";
        public const string Conf0 = "Conf0/";
        public const string Conf1 = "Conf1/";
        public const string Conf2 = "Conf2/";
        public const string Conf3 = "Conf3/";
        /// <summary>
        /// Holds the same text as ReadParamsNonCons further down, so both members resolve to one
        /// service string and must be kept equal.
        /// </summary>
        public const string ReadParamsNonConsService = "ReadParamsNonCons";
        public const string ReadObjectsActionId = "ReadObjects";
        /// <summary>
        /// mbAddress here and MBAddress below differ only in case, both as member names and as
        /// values. Each lookup must use the form its counterpart expects.
        /// </summary>
        public const string MbAddress = "mbAddress";
        public const string SecurityTab = "SecurityTab";
        public const string DeviceConfigStateManagement = "DeviceConfigStateManagement";
        public const string DeviceConfigStatePrm = "DeviceConfigStatePrm";
        public const string DeviceDataSetConfigurationState = "DeviceDataSetConfigurationState";
        public const string SecurityParameterStatePrm = "SecurityParameterStatePrm";
        public const string Dtm = "DTM";
        public const string Id = "id";
        public const string Family = "ATH 600 series";
        /// <summary>
        /// ValueAttribute and value differ only in case, and the path strings use both, "ATB#Value"
        /// in CommonPathConstants.FdrStatusParamPath and "ATB#value" in ConnectedAttPath. Pick the
        /// one that matches the target path.
        /// </summary>
        public const string ValueAttribute = "Value";
        public const string value = "value";
        public const string Parameter = "parameter";
        public const string Group = "group";
        public const string DeviceParameters = "DeviceParameters";
        public const string AllParameters = "AllParameters";
        public const string Unity = "Unity";
        public const string SoMachine = "SoMachine";

        public const string WriteParamsNonCons = "WriteParamsNonCons";
        /// <summary>
        /// "RAM" is the CFG#RAM segment of CommonPathConstants.FdrStatusParamPath and
        /// FdrErrorParamPath, and DeviceParameters above is their MDL# segment.
        /// </summary>
        public const string RamConfiguration = "RAM";
        public const string C1CTParameter = "C1CT";
        public const string C1SVParameter = "C1SV";
        /// <summary>
        /// Holds a forward slash, the same separator that ends AtsignCustom and Conf0 to Conf3.
        /// </summary>
        public const string BackSlash = "/";
        public const string O1CTParameter = "O1CT";
        public const string OptionBoardSelection = "OPTION_BOARD_SELECTION";
        public const string NCV = "NCV";
        public const string DriveNCV = "Drive_NCV";
        public const string VCAL = "NCV";
        public const string DriveVCAL = "Drive_CAL";
        /// <summary>
        /// "Drive_" + C1CTParameter gives this value, and "Drive_" + O1CTParameter gives DriveO1CT.
        /// </summary>
        public const string DriveC1CT = "Drive_C1CT";
        /// <summary>
        /// Same text as OptionBoardConstants.O1CTParameter.
        /// </summary>
        public const string DriveO1CT = "Drive_O1CT";
        public const string DriveO1CG = "Drive_O1CG";
        public const string DriveCTVU = "Drive_CTVU";

        /// <summary>
        /// Componets Constants Values
        /// </summary>
        public const string OnParameterChangedRoot = "<OnParameterChanged/>";
        public const string ModbusTcp = "ModbusTcp";
        public const string DeviceName = "DeviceName";

        /// <summary>
        /// FDS0 and FDR0 are the PRM# segments of CommonPathConstants.FdrStatusParamPath and
        /// FdrErrorParamPath. FdrStatus and FdrError hold different texts ("DiagFDRStatus",
        /// "DiagFDRError"), so the two pairs can't be swapped.
        /// </summary>
        public const string FDS0 = "FDS0";
        public const string FDR0 = "FDR0";
        public const string FdrStatus = "DiagFDRStatus";
        public const string FdrError = "DiagFDRError";
        public const string DiagFDR = "DiagFDR";
        public const string EnableFDR = "EnableFDR";
        public const string SynchroDirection = "SynchroDirection";
        public const string SynchroMode = "SynchroMode";
        public const string syncmode = "syncmode";
        public const string AutomaticSynchroCycle = "AutomaticSynchroCycle";
        public const string IPMaster = "IP Master";
        public const string EnableIPMaster = "EnableIPMaster";
        public const string WebServer = "WebServer";
        public const string EWE = "EWE";
        public const string LongLabel = "LongLabel";
        public const string Mnemo = "Mnemo";
        /// <summary>
        /// Upper case, like NO above, so it matches only "YES" under ordinal comparison.
        /// </summary>
        public const string YES = "YES";
        /// <summary>
        /// Ethernet parameters
        /// </summary>
        public const string CSL = "CSL";
        public const string PSL = "PSL";
        public const string CSA = "CSA";
        public const string PSA = "PSA";
        public const string FLU_PARAMETER_NAME = "FLU";
        public const string HMIS = "HMIS";
        /// <summary>
        /// Upper-case words; NOSYNC is one word with no separator.
        /// </summary>
        public const string SYNC = "SYNC";
        public const string NOSYNC = "NOSYNC";

        /// <summary>
        /// Direcory Path of CFG files
        /// </summary>
        public const string CUSTOM_CONFIG = "Custom";
        public const string OEM_CONFIG = "OEM";
        /// <summary>
        /// "Conf" is the folder in CommonPathConstants.ConfPackagePath. CUSTOM_CONFIG holds the
        /// same text as Custom further down.
        /// </summary>
        public const string COMMON_CONFIG = "Conf";

        public const string Modules = "Modules";
        public const string DomainID = "K2";
        public const string MBAddress = "MBAddress";
        public const string protocolId = "protocolId";

        public const string ReadParamsNonCons = "ReadParamsNonCons";

        public const string UpdateParameterVisibility = "UpdateParameterVisibility";

        /// <summary>
        /// The value expected for C1CT parameter from PC ufw guessConnected method.
        /// </summary>
        public const int C1CTParameterAcceptableValue = 77;

        /// <summary>
        /// Same text as UiManagementConfiguration below, so both must stay equal.
        /// </summary>
        public const string UIManagement = "UIManagement";

        public const string GatingOffActivated = "GatingOffActivated";

        public const string IC11 = "IC11";
        public const string IC12 = "IC12";
        public const string IC13 = "IC13";
        public const string IC14 = "IC14";

        /// <summary>
        /// The ip separator
        /// </summary>
        public const string ipSeparator = ".";

        public const string CustomProfile = "CustomProfile";
        public const string AssemblyProfile = "100/101AssemblyProfile";
        public const string WriteCmdAndTarget = "WriteCmdAndTarget";

        /// <summary>
        /// An upper-case GUID string, so an ordinal comparison with a lower-case form of the same
        /// GUID fails.
        /// </summary>
        public const string DtmTypeID = "1E884F54-3AEF-4C3A-AAED-7FF00E095353";
        public const string STOA = "STOA";
        public const string STOB = "STOB";
        public const string Il1RParameterName = "IL1R";
        public const string CmdParameterName = "CMD";
        public const string Cmd1ParameterName = "CMD1";
        public const string Cmd3ParameterName = "CMD3";
        public const string EthernetProfilePath = "EthernetProfilePath";
        public const string TOUT = "TOUT";
        public const string CLL = "CLL";
        public const string IoScanParameter = "IoScanParameter";
        public const string DisplayedMinValue = "DisplayedMinValue";
        public const string DisplayedMaxValue = "DisplayedMaxValue";
        public const string Default = "Default";
        public const string Custom = "Custom";
        /// <summary>
        /// Profile numbers are stored as strings, so they compare as text with "20" and "21", not
        /// as integers.
        /// </summary>
        public const string ProfileCip20 = "20";
        public const string ProfileCip21 = "21";
        public const string IoPresetParams = "IO_PresetParams";

        public const string CipAssemblyProfile2171 = "CIP21/71AssemblyProfile";
        public const string CipAssemblyProfile2070 = "CIP20/70AssemblyProfile";
        public const string DefaultProfile = "DefaultProfile";
        #region Oscilloscope parameters
        public const string FAST_SCOPE = "FastScope";
        public const string SLOW_SCOPE = "SlowScope";
        #endregion Oscilloscope parameters

        public const string GetSketchViewControlInformation = "GetSketchViewControlInformation";
        public const string GetSketchViewDisplayControlInformation = "GetSketchViewDisplayControlInformation";
        public const string StartOrStopHvacMonitoringParameterService = "StartOrStopHvacMonitoringParameterService";
        public const string ProfinetParametersMonitoringService = "ProfinetParametersMonitoringService";
        public const string Hidden = "Hidden";
        public const string ServicesTabPage = "ServicesTabPage";
        /// <summary>
        /// A dotted path that shares its "DeviceView.TabsPanel." prefix with
        /// CommonPathConstants.ChangeVisibilityOfTabPath and TabsPanelDeviceFunctionsPanelId.
        /// </summary>
        public const string TabsPanel_ActivateTab = "DeviceView.TabsPanel.ActivateTab";
        public const string EmbeddedBacnetMstpNetwokSettings = "Embedded_BacnetMstpNetwokSettings";
        public const string ModbusSerial = "ModbusSL";
        public const string ModbusFieldbus = "ModbusFieldbus";
        /// <summary>
        /// IPC1 to IPC4 hold the same texts as the members of the same names in
        /// OptionBoardConstants.
        /// </summary>
        public const string IPC1 = "IPC1";
        public const string IPC2 = "IPC2";
        public const string IPC3 = "IPC3";
        public const string IPC4 = "IPC4";
        public const string PumpFunctionsPanelID = "PumpFunctionsPanel";
        public const string PumpProtectionPanelID = "PumpProtectionsPanel";
        public const string PumpApplicationPanelID = "PumpApplicationsPanel";
        public const string PumpPressurePanelID = "PumpPressure";
        public const string PumpCyclicStartID = "V0_MenuPumpCyclingStartProtectionPanel";
        public const string ThermalMonitoringID = "ThermalMonitoring";
        public const string IsPS3FDT = "IsPS3FDT";
        public const string PanelId = "panelId";
        public const string TreeViewStructureNodeId = "treeViewStructureNodeId";
        public const string Select_Node = "SELECT_NODE";
        public const string SLPM = "SLPM";
        public const string GetSketchViewSleepWakeSleepTypeControlInformation = "GetSketchViewSleepWakeSleepTypeControlInformation";
        public const string GetSketchViewSleepWakeWakeUpTypeControlInformation = "GetSketchViewSleepWakeWakeUpTypeControlInformation";
        public const string GetSketchViewSleepWakeBoostFunctionControlInformation = "GetSketchViewSleepWakeBoostFunctionControlInformation";
        public const string GetGroupParameterInformation = "GetGroupParameterInformation";
        public const string SleepWakeSleepTypeGroupName = "SleepWakeSleepType";
        public const string SleepWakeWakeUpTypeGroupName = "SleepWakeWakeUpType";
        public const string SleepWakeBoostFunctionGroupName = "SleepWakeBoostFunction";
        public const string ThermalPumpProtectionExtended = "ThermalPumpProtectionExtended";
        public const string UserIsObserver = "UserIsObserver";
        public const string GetSupportedSettingParameters = "GetSupportedSettingParameters";
        public const string InitData = "InitData";
        public const string IsOnline = "IsOnline";
        public const string IsParameterSupported = "IsParameterSupported";
        public const string ReadOnlyPropertyId = "ReadOnly";
        public const string UiManagementConfiguration = "UIManagement";
        public const string HvacGroup = "HvacGroup";
        /// <summary>
        /// The text differs from the member name: NoConnection holds "NOCON".
        /// </summary>
        public const string NoConnection = "NOCON";
        public const string Standby = "STANDBY";
        public const string StartService = "StartService";
        public const string StopService = "StopService";

        public const string NavigateToBoosterControlPanel = "NavigateToBoosterControlPanel";
        public const string LoadBoosterControlPanel = "LoadBoosterControlPanel";
        public const string ApplyApptValue = "ApplyApptValue";
        public const string BoosterControlPanel = "BoosterControlPanel";
        public const string APPT = "APPT";
        public const string ActivatePumpApplicationNode = "ActivatePumpApplicationNode";
        public const string ActivateDisplayTab = "ActivateDisplayTab";
        public const string ActivateBoosterControlNode = "ActivateBoosterControlNode";
        /// <summary>
        /// An int, unlike the surrounding string constants.
        /// </summary>
        public const int DefaultParameterRawValue = 0;
        public const string GetGatingOffStatusValue = "GetGatingOffStatusValue";
        public const string GatingOffValueChanged = "GatingOffValueChanged";
        public const string StartOrStopTrace = "StartOrStopTrace";
        public const string UpdateTrace = "UpdateTrace";

        public const string OperateIOAssignmentSupportedParameters = "OperateIOAssignmentSupportedParameters";
        public const string OperateIOStdOptionBoardParameters = "OperateIOStdOptionBoardParameters";
        public const string OperateIORelayOptionBoardParameters = "OperateIORelOptionBoardParameters";
        /// <summary>
        /// A pipe-separated path in the same MDL#/CFG#/PRM#/ATB# form as CommonPathConstants. Its
        /// CFG# and PRM# segments are both "ConfigurationCompare", and this path and the next
        /// differ only in the ATB# name.
        /// </summary>
        public const string EnvironmentCompareStatusAttribute = "MDL#Environment|CFG#ConfigurationCompare|PRM#ConfigurationCompare|ATB#CompareStatus";
        public const string EnvironmentProjectNameAttribute = "MDL#Environment|CFG#ConfigurationCompare|PRM#ConfigurationCompare|ATB#ProjectName";
        public const string ShowColumn = "ShowColumn";
        /// <summary>
        /// The member name is not the text: ColumnName holds "CompareValue".
        /// </summary>
        public const string ColumnName = "CompareValue";
        public const string SetColumnHeader = "SetColumnHeader";
    }
}
