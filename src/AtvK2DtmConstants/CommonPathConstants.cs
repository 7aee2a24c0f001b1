/*
 * Holds the element IDs and attribute paths that address values in the data models. Most paths are
 * segments joined by "|", each tagged with a prefix such as MDL#, CFG#, PRM#, ATB# or PPT#. They
 * run from MDL# through one or more CFG# levels and may end at a CFG#, PRM#, ATB# or PPT# segment.
 * Element IDs such as DeviceModuleElementId start with "#" and use "#" and "." instead of "|".
 * Some entries carry a {0} placeholder for string.Format, and DriveIdentificationPath stops
 * partway through an attribute name.
 */
namespace AtvK2DtmConstants
{
    public class CommonPathConstants
    {
        /// <summary>
        /// Equals ExtraDataParameterModelPath without its placeholder:
        /// string.Format(ExtraDataParameterModelPath, "X") gives "X" followed by this text.
        /// </summary>
        public const string ExtraDataPmPath = "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        public const string SystemDevicePath = "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice";
        public const string DeviceModulePath = "#DEV#Drive#DeviceModule.DD.Device";
        public const string DEVDrive = "DEV#Drive";
        /// <summary>
        /// Contains DEVDrive after the leading "#". FdrStatusParamPath and FdrErrorParamPath begin
        /// with this text before their first "|".
        /// </summary>
        public const string DeviceModuleElementId = "#DEV#Drive#DeviceModule.CD.ParameterModel";
        public const string ExtraDataModuleElementId = "#DEV#Drive#DeviceModule.CD.ExtraData.ParameterModel";
        public const string ChangeVisibilityOfTabPath = "DeviceView.TabsPanel.ChangeVisibilityOfTab";
        /// <summary>
        /// Built from texts also held in CommonConstants (DeviceParameters, RamConfiguration, FDS0
        /// and ValueAttribute), so a change there must be mirrored here. FdrErrorParamPath differs
        /// only by PRM#FDR0.
        /// </summary>
        public const string FdrStatusParamPath = "#DEV#Drive#DeviceModule.CD.ParameterModel|MDL#DeviceParameters|CFG#RAM|PRM#FDS0|ATB#Value";
        public const string FdrErrorParamPath = "#DEV#Drive#DeviceModule.CD.ParameterModel|MDL#DeviceParameters|CFG#RAM|PRM#FDR0|ATB#Value";
        /// <summary>
        /// Reads the System_Current/Drive_Current branch, while Drive_FamilyAttrPath and the other
        /// Drive_Temp paths read the System_Temp/Drive_Temp branch.
        /// </summary>
        public const string FirmwareVersionPath = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_Firmware Version";
        public const string OptionBoardNameAttrPath = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|CFG#OB1_Current|PRM#OB1_Identification|ATB#OB1_Name";
        public const string ExtraDataParameterModelPath = "{0}#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        /// <summary>
        /// Joins its two parts with "$" rather than "|", so code splitting on "|" leaves it whole.
        /// </summary>
        public const string DriveDevServicesPath = "DEV#Drive$DEV#Services";
        public const string FunctionsLnkConfigurationPath = "MDL#ExtraDataPM|CFG#Functions|CFG#Functions.Links";
        public const string TabsPanelDeviceFunctionsPanelId = "DeviceView.TabsPanel.DeviceFunctionsPanel";
        public const string GUIManagerAttribuePath = "#GUIModule#GUIModule.CD.GUIManager";

        public const string DeviceStateConfiguration = "MDL#Environment|CFG#DeviceStates";
        public const string ForwardCompatibility = "MDL#Environment|CFG#DeviceStates|PRM#ForwardCompatibility|ATB#value";
        /// <summary>
        /// The dot belongs to the attribute name "progressBar.Value", so the ATB# segment can't be
        /// split on ".".
        /// </summary>
        public const string ProgressBarValuePath = "MDL#Environment|CFG#DTMStatusBar|PRM#ProgressAction_Area|ATB#progressBar.Value";
        public const string ProgressBarRollingModeAttrPath = "MDL#Environment|CFG#DTMStatusBar|PRM#ProgressAction_Area|ATB#progressBar.UseRollingMode";
        public const string DeviceTagPath = "MDL#Environment|CFG#ProjectInformation|ATB#DtmTag";
        public const string ActiveTabPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ActiveTab";
        public const string LastRemovedTabPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#LastRemovedTab";
        public const string IsEditingAttribuePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#IsEditing";
        /// <summary>
        /// This and SynchronizedAttPath share the PRM# and ATB# segments but differ in the
        /// CFG#States level, so they are different strings. IsEthSignatureDifferentPath and
        /// IsEthSignatureDifferentStatusPath differ in the same way.
        /// </summary>
        public const string SynchronizationStatusAttributePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";
        public const string ServiceAuthenticateStateValue = "MDL#Environment|CFG#ApplicativeStates|PRM#IsServiceAuthenticate_State|ATB#value";
        /// <summary>
        /// Identical in text to ConnectedCFGAttPath, just as DTM_VIEW_VISIBILITY_ATTR_PATH matches
        /// DtmViewVisibilityAttrPath, so each pair must be kept equal.
        /// </summary>
        public const string ConnectedAttPath = "MDL#Environment|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value";
        public const string SynchronizedAttPath = "MDL#Environment|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";
        public const string CurrentDtmOperation = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentDtmOperation";
        public const string DtmSynchronizedPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#DtmSynchronized|ATB#value";
        public const string UploadInProgressPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#UploadInProgress";
        public const string DTM_VIEW_VISIBILITY_ATTR_PATH = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#DtmGuiVisible";
        public const string DeviceName = "MDL#Environment|CFG#ProjectInformation|ATB#DeviceName";
        public const string ProcessParameterModifiedAttributePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ProcessParameterModified";
        public const string IsTopologyCreated = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#TopologyCreated";
        public const string ControlParametersPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ControlParameters";
        public const string DtmViewVisibilityAttrPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#DtmGuiVisible";
        public const string ConfPackagePath = "User:/Drive/Conf/ConfPackage.cfg";
        /// <summary>
        /// {0} sits directly before the file name with no separator: string.Format(ConfRefreshPath,
        /// "out/") gives "out/ConfPackage_ATHK2_Refresh.cfg", and an argument without a trailing
        /// slash runs folder and file together.
        /// </summary>
        public const string ConfRefreshPath = "{0}ConfPackage_ATHK2_Refresh.cfg";
        public const string ConfDownloadPath = "{0}ConfPackage_ATHK2_Download.cfg";
        public const string ConfUploadPath = "{0}ConfPackage_ATHK2_Upload.cfg";
        public const string ConfDownloadprmPath = "{0}ConfPackage_ATHK2_offline_prm_Down.cfg";
        public const string CfgHmiParamUserMenuCustomVarCustomPath = "Custom/Conf0/CfgHmiParamUserMenuCustomVar.cfg";
        public const string OnApplyEthConfigPath = "{0}OnApply_ATHK2.eth";

        /// <summary>
        /// These folder paths have a leading and a trailing slash, unlike
        /// CommonConstants.AtsignCustom + Conf0, which gives "Custom/Conf0/".
        /// </summary>
        public const string CustomConf0Path = "/Custom/Conf0/";
        public const string CustomConf1Path = "/Custom/Conf1/";
        public const string CustomConf2Path = "/Custom/Conf2/";
        public const string CustomConf3Path = "/Custom/Conf3/";
        public const string CustomConfCmnPath = "/Custom/ConfCmn/";
        public const string ConnectedCFGAttPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value";
        public const string ReferenceAttribute = "ATB#Drive_Reference";
        /// <summary>
        /// Stops after "ATB#Drive_": appending "Family" gives Drive_FamilyAttrPath, and appending
        /// "IsStandardMode" gives Drive_IsStandardModeAttrPath.
        /// </summary>
        public const string DriveIdentificationPath = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_";
        /// <summary>
        /// Topology Configuration Root.
        /// </summary>
        public const string Drive_FamilyAttrPath = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Family";
        public const string Drive_IsStandardModeAttrPath = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_IsStandardMode";
        public const string Drive_DisplayFirmwareVersion = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_Display Firmware Version";
        /// <summary>
        /// Goes one level past the attribute, ending in a PPT# segment.
        /// </summary>
        public const string SuspportedVgpAttb = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_VGP|PPT#SupportedValues";
        /// <summary>
        /// Ends at PRM# with no ATB#, and differs from PathTempDriveIdentification only in the CFG#
        /// segment.
        /// </summary>
        public const string PathCurrentDriveIdentification = "MDL#Topology|CFG#Drive_Current|PRM#Drive_Identification";
        public const string PathTempDriveIdentification = "MDL#Topology|CFG#Drive_Temp|PRM#Drive_Identification";

        /// <summary>
        /// Signature different path.
        /// </summary>
        public const string IsEthSignatureDifferentPath = "MDL#Environment|CFG#ApplicativeStates|ATB#IsEthSignatureDifferent";
        public const string IsEthSignatureDifferentStatusPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#IsEthSignatureDifferent";
        /// <summary>
        /// The attribute is lower-case "hidden", while CommonConstants.Hidden holds "Hidden".
        /// </summary>
        public const string CommandPanelDisplayStatus = "MDL#SystemFunctions|CFG#SystemDeviceFunctions|CFG#CommandPanelDisplay|PRM#Status|ATB#hidden";
        public const string EditTopologyDialogStatus = "MDL#SystemFunctions|CFG#EditTopologyDialog|PRM#Status|ATB#hidden";
        public const string AlarmAndFaultStatus = "MDL#ExtraDataPM|CFG#AlarmAndFaultStatus";
        /// <summary>
        /// These two start at MDL# with no element ID in front, unlike FdrStatusParamPath.
        /// </summary>
        public const string ModbusTcpAdvanceProfilePath = "MDL#DeviceParameters|CFG#IOScanningConfiguration|PRM#ModbusTCPIOAdvanceProfile|ATB#Value";
        public const string DriveProtocolPath = "MDL#DeviceParameters|CFG#IOScanningConfiguration|PRM#DriveProtocol|ATB#Value";
    }
}
