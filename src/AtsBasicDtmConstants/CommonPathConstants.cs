namespace AtsBasicDtmConstants
{
    #region Using Directive

    using System;

    #endregion

    /// <summary>
    /// Common paths constants
    /// </summary>
    public class CommonPathConstants
    {
        #region Constants and readonly variables

        /// <summary>
        /// Path to device module element
        /// </summary>
        public const string DeviceModuleElementId = "#" + DEVDrive + "#DeviceModule.CD.ParameterModel";

        /// <summary>
        /// Path to the current Dtm operation attribute that indicates the Dtm operation in progress
        /// e.g. "Download"
        /// </summary>
        public const string CurrentDtmOperation = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentDtmOperation";

        /// <summary>
        /// Path to the extra data paramaeter model.
        /// </summary>
        public const string ExtraDataPmPath = "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";

        /// <summary>
        /// Path to the VGP Profiles for the T400P drive.
        /// </summary>
        public const string SuspportedVgpAttb = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_VGP|PPT#SupportedValues";

        /// <summary>
        /// Path to the Forward compatibility status attribute for secure connect manager service.
        /// </summary>
        public const string ForwardCompatibility = "MDL#Environment|CFG#DeviceStates|PRM#ForwardCompatibility|ATB#value";

        /// <summary>
        /// Path to Temp Drive identification
        /// </summary>
        public const String PathTempDriveIdentification = "MDL#Topology|CFG#Drive_Temp|PRM#Drive_Identification";

        /// <summary>
        /// Reference Attribute
        /// </summary>
        public const String ReferenceAttribute = "ATB#Drive_Reference";

        /// <summary>
        /// Path to Current Drive identification data.
        /// </summary>
        public const string PathCurrentDriveIdentification = "MDL#Topology|CFG#Drive_Current|PRM#Drive_Identification";

        /// <summary>
        /// Connected Attribute path
        /// </summary>
        public const string ConnectedAttPath = "MDL#Environment|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value";

        /// <summary>
        /// Path to Device State Configuration
        /// </summary>
        public const string DeviceStateConfiguration = "MDL#Environment|CFG#DeviceStates";

        /// <summary>
        /// Path to the synchronized attribute path that indicates whether a synchronization is in progress or ended.
        /// </summary>
        public const string SynchronizedAttPath = "MDL#Environment|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";

        /// <summary>
        /// Path to Dtm viewvisibility attribute path.
        /// </summary>
        public const string DtmViewVisibilityAttrPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#DtmGuiVisible";

        /// <summary>
        /// Path to ShowStatusBarUserManagement attribute path.
        /// </summary>
        public const string ShowStatusBarUserManagementAttribute = "MDL#Environment|CFG#ShowStatusBarUserManagement|ATB#ShouldShowStatusBarUserManagement";

        /// <summary>
        /// Path to the parameter attribute that indicates if the dtm and device are synchronized or not
        /// </summary>
        public const string DtmSynchronizedPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#DtmSynchronized|ATB#value";

        /// <summary>
        /// Path to Dtm viewvisibility attribute visibility.
        /// </summary>
        public const string DTM_VIEW_VISIBILITY_ATTR_PATH = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#DtmGuiVisible";

        /// <summary>
        /// Path to device module element
        /// </summary>
        public const string DeviceModulePath = "#" + DEVDrive + "#DeviceModule.DD.Device";

        /// <summary>
        /// The path to the service that shows/hides the tabs.
        /// </summary>
        public const string ChangeVisibilityOfTabPath = "DeviceView.TabsPanel.ChangeVisibilityOfTab";

        /// <summary>
        /// The complete path to the active Tab attribute
        /// Used in register to know which view is selected
        /// </summary>
        public const string ActiveTabPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ActiveTab";

        /// <summary>
        /// The complete path to the Last removed Tab attribute
        /// Used in register to know which view removed
        /// </summary>
        public const string LastRemovedTabPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#LastRemovedTab";

        /// <summary>
        /// The complete path to ServiceAuthenticator specific path. 
        /// Used in register to know about the Change of authentication(Service login/Logout).
        /// </summary>
        public const string ServiceAuthenticatorAtbPath = "MDL#Environment|CFG#ApplicativeStates|PRM#IsServiceAuthenticate_State|ATB#value";
        #endregion Constants and readonly variables

        /// <summary>
        /// Used in the const concatenations of DeviceModuleElementId and DeviceModulePath, so
        /// changing it changes both paths.
        /// </summary>
        public const string DEVDrive = "DEV#Drive";
    }
}
