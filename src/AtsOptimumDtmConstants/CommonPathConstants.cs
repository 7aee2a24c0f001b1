using System;

namespace AtsOptimumDtmConstants
{
    /// <summary>
    /// Class Containing Constant Strings for various attribute paths
    /// </summary>
    public class CommonPathConstants
    {
        /// <summary>
        /// "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel"
        /// </summary>
        public const string ExtraDataPmPath = "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";

        /// <summary>
        /// "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice"
        /// </summary>
        public const string SystemDevicePath = "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice";

        /// <summary>
        /// "#DEV#Drive#DeviceModule.DD.Device"
        /// </summary>
        public const string DeviceModulePath = "#DEV#Drive#DeviceModule.DD.Device";

        /// <summary>
        /// "change the visibility of the tab
        /// </summary>
        public const string ChangeVisibilityOfTabPath = "DeviceView.TabsPanel.ChangeVisibilityOfTab";


        /// <summary>
        /// Device Module Path Constant
        /// </summary>
        public const string DEVDrive = "DEV#Drive";

        /// <summary>
        /// Device Module Path Constant
        /// </summary>
        public const string DeviceModuleElementId = "#DEV#Drive#DeviceModule.CD.ParameterModel";

        //FDR
        public const string FdrStatusParamPath = "#DEV#Drive#DeviceModule.CD.ParameterModel|MDL#DeviceParameters|CFG#RAM|PRM#FDS0|ATB#Value";

        /// <summary>
        /// This path is the same as FdrStatusParamPath except for the parameter segment, FDR0
        /// instead of FDS0.
        /// </summary>
        public const string FdrErrorParamPath = "#DEV#Drive#DeviceModule.CD.ParameterModel|MDL#DeviceParameters|CFG#RAM|PRM#FDR0|ATB#Value";


        /// <summary>
        /// The path is split across two literals. The segments join with "|", and each segment is a
        /// prefix and "#" followed by a name, where MDL is the model, CFG a configuration, PRM a
        /// parameter and ATB an attribute. The attribute name keeps its space.
        /// </summary>
        public const string FirmwareVersionPath = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|" +
                                                    "PRM#Drive_Identification|ATB#Drive_Firmware Version";

        /// <summary>
        /// This path goes one level deeper than the drive, into the option board configuration
        /// under the Current branch.
        /// </summary>
        public const string OptionBoardNameAttrPath = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|CFG#OB1_Current|" +
                                                  "PRM#OB1_Identification|ATB#OB1_Name";
     

        /// <summary>
        /// This is a configuration-level path with no PRM or ATB segment. ForwardCompatibility
        /// below extends it down to an attribute.
        /// </summary>
        public const string DeviceStateConfiguration = "MDL#Environment|CFG#DeviceStates";
        /// <summary>
        /// The attribute segment here is lower-case "value", unlike "Value" in the FDR paths.
        /// </summary>
        public const string ForwardCompatibility = "MDL#Environment|CFG#DeviceStates|PRM#ForwardCompatibility|ATB#value";

        /// <summary>
        /// Provides the Value attribute for the DTM Status Bar Progress Action
        /// </summary>
        public const string ProgressBarValuePath =
            "MDL#Environment|CFG#DTMStatusBar|PRM#ProgressAction_Area|ATB#progressBar.Value";

        /// <summary>
        /// Provides the UseRollingMode Attribute for the DTM Status Bar Progress Action
        /// </summary>
        public const string ProgressBarRollingModeAttrPath =
            "MDL#Environment|CFG#DTMStatusBar|PRM#ProgressAction_Area|ATB#progressBar.UseRollingMode";

        // Provides the value of the device name tag.
        public const string DeviceTagPath = "MDL#Environment|CFG#ProjectInformation|ATB#DtmTag";

        /// <summary>
        /// The path goes straight from ApplicativeStates with no States level. Some paths in this
        /// class include "CFG#States" and others do not, and each must match its own model.
        /// </summary>
        public const string ServiceAuthenticatorAtbPath = "MDL#Environment|CFG#ApplicativeStates|PRM#IsServiceAuthenticate_State|ATB#value";

        /// <summary>
        /// Active Tab Attribute
        /// </summary>
        public const string ActiveTabPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ActiveTab";

        /// <summary>
        /// Last Removed Tab Attribute
        /// </summary>
        public const string LastRemovedTabPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#LastRemovedTab";

        /// <summary>
        /// Connected Attribute
        /// </summary>
        public const string ConnectedAttPath = "MDL#Environment|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value";

        /// <summary>
        /// Synchronized Attribute
        /// </summary>
        public const string SynchronizedAttPath = "MDL#Environment|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";

        /// <summary>
        /// Current Dtm operation i.e Online Compare, Download
        /// </summary>
        public const string CurrentDtmOperation = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentDtmOperation";

        /// <summary>
        /// DtmSynchronized Attribute
        /// </summary>
        public const string DtmSynchronizedPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|" +
                                                  "PRM#DtmSynchronized|ATB#value";

        /// <summary>
        /// UploadInProgress Attribute
        /// </summary>
        public const string UploadInProgressPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#UploadInProgress";

        /// <summary>
        /// DtmGuiVisible Attribute
        /// </summary>
        public const string DTM_VIEW_VISIBILITY_ATTR_PATH = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#DtmGuiVisible";

        /// <summary>
        /// Device Name Attribute
        /// </summary>
        public const string DeviceName = "MDL#Environment|CFG#ProjectInformation|ATB#DeviceName";

        /// <summary>
        /// Attribute for Process Parameter Modified
        /// </summary>
        public const string ProcessParameterModifiedAttributePath =
               "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ProcessParameterModified";

        /// <summary>
        /// This path is under States|ApplicativeStates, like the other state attributes below it.
        /// </summary>
        public const string IsTopologyCreated = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#TopologyCreated";

        /// <summary>
        /// This path ends at an attribute directly, with no PRM segment.
        /// </summary>
        public const string ControlParametersPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ControlParameters";

        /// <summary>
        /// Path for Connected attribute.
        /// </summary>
        public const string ConnectedCFGAttPath = "MDL#Environment|CFG#States|" +
                                                  "CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value";

        /// <summary>
        /// Attribute for DTM GUI Visible.
        /// </summary>
        public const string DtmViewVisibilityAttrPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#DtmGuiVisible";

        /// <summary>
        /// This is a fixed device-side path. The ones below are format strings.
        /// </summary>
        public const string ConfPackagePath = "User:/Drive/Conf/ConfPackage.cfg";

        /// <summary>
        /// The format argument {0} is a directory prefix that must end with its separator, because
        /// none is added. For example, "C:\\t\\" gives "C:\\t\\ConfPackage_ATS490_Refresh.cfg".
        /// </summary>
        public const string ConfRefreshPath = "{0}ConfPackage_ATS490_Refresh.cfg";

        public const string ConfDownloadPath = "{0}ConfPackage_ATS490_Download.cfg";

        /// <summary>
        /// The case of "Ats490" here differs from "ATS490" in the neighbouring names and is part of
        /// the file name.
        /// </summary>
        public const string ConfDownloadprmPath = "{0}ConfPackage_Ats490_offline_prm_Down.cfg";

        /// <summary>
        /// This is the relative form with no leading slash. It is equal to
        /// CommonConstants.AtsignCustom + Conf0 + CfgHmiParamUserMenuCustomVarCfg.
        /// </summary>
        public const string CfgHmiParamUserMenuCustomVarCustomPath = "Custom/Conf0/CfgHmiParamUserMenuCustomVar.cfg";

        /// <summary>
        /// Format string with the same {0} prefix rule. The extension is .eth, not .cfg.
        /// </summary>
        public const string OnApplyEthConfigPath = "{0}OnApply_ATS490.eth";

        /// <summary>
        /// These have both a leading and a trailing slash, unlike the fragments in CommonConstants.
        /// </summary>
        public const string CustomConf0Path = "/Custom/Conf0/";
        public const string CustomConf1Path = "/Custom/Conf1/";
        public const string CustomConf2Path = "/Custom/Conf2/";
        public const string CustomConf3Path = "/Custom/Conf3/";
        public const string CustomConfCmnPath = "/Custom/ConfCmn/";

        /// <summary>
        /// Reference Attribute
        /// </summary>
        public const string ReferenceAttribute = "ATB#Drive_Reference";

        /// <summary>
        /// Prefix path that ends in "ATB#Drive_". The caller appends the attribute suffix, for
        /// example "Family" to get the same path as Drive_FamilyAttrPath.
        /// </summary>
        public const string DriveIdentificationPath = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|" +
                                                    "PRM#Drive_Identification|ATB#Drive_";

        /// <summary>
        /// These identification paths use the Temp branch, while FirmwareVersionPath and
        /// Drive_DisplayFirmwareVersion use the Current branch.
        /// </summary>
        public const string Drive_FamilyAttrPath = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|" +
                                                   "PRM#Drive_Identification|ATB#Drive_Family";

        public const string Drive_IsStandardModeAttrPath = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|" +
                                                           "PRM#Drive_Identification|ATB#Drive_IsStandardMode";

        /// <summary>
        /// This points at "Drive_Display Firmware Version", which matches
        /// CommonConstants.Drive_Product_FirmwareVersion.
        /// </summary>
        public const string Drive_DisplayFirmwareVersion = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|" +
                                                    "PRM#Drive_Identification|ATB#Drive_Display Firmware Version";

        /// <summary>
        /// The path ends in a PPT segment, which is a property of the attribute.
        /// </summary>
        public const string SuspportedVgpAttb = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|" +
                                                    "PRM#Drive_Identification|ATB#Drive_VGP|PPT#SupportedValues";

        /// <summary>
        /// These paths leave out the System level that the other Topology paths include.
        /// </summary>
        public const string PathCurrentDriveIdentification = "MDL#Topology|CFG#Drive_Current|PRM#Drive_Identification";

        public const string PathTempDriveIdentification = "MDL#Topology|CFG#Drive_Temp|PRM#Drive_Identification";

        /// <summary>
        /// There are two paths for the same attribute name, one with the "CFG#States" level and one
        /// without. They address different places.
        /// </summary>
        public const string IsEthSignatureDifferentPath = "MDL#Environment|CFG#ApplicativeStates|ATB#IsEthSignatureDifferent";
        public const string IsEthSignatureDifferentStatusPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#IsEthSignatureDifferent";
        
        /// <summary>
        /// Path of the command panel display status.
        /// </summary>
        public const string CommandPanelDisplayStatus = "MDL#SystemFunctions|CFG#SystemDeviceFunctions|" +
                                                        "CFG#CommandPanelDisplay|PRM#Status|ATB#hidden";

        /// <summary>
        /// Path for the Edit Topology dialog display status.
        /// Indicates whether the dialog is hidden or visible.
        /// </summary>
        public const string EditTopologyDialogStatus = "MDL#SystemFunctions|CFG#EditTopologyDialog|PRM#Status|ATB#hidden";


        /// <summary>
        /// This is a configuration path with no PRM or ATB segment.
        /// </summary>
        public const string AlarmAndFaultStatus = "MDL#ExtraDataPM|CFG#AlarmAndFaultStatus";
        
    }
}
