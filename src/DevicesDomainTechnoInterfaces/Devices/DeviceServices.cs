/*
 * Holds public string constants and has no state or behaviour. Every value equals its constant
 * name except for ManageItemListServiceId and GoOnlineServiceId. Because the fields are const,
 * each value is copied into every assembly that uses it when that assembly is compiled, so
 * changing a value means rebuilding those assemblies as well.
 */
namespace DevicesDomainTechnoInterfaces.Devices
{
    public class DeviceServices
    {
        /// <summary>
        /// Renaming one of these constants with a refactoring tool leaves its string value
        /// unchanged, so the value has to be edited separately if the key itself must change.
        /// </summary>
        public const string EnablePrivateDialog = "EnablePrivateDialog";
        public const string GetDeviceInfo = "GetDeviceInfo";
        public const string GetFunctions = "GetFunctions";
        public const string GetHelpInfo = "GetHelpInfo";
        public const string GetSupportedDataVersion = "GetSupportedDataVersion";
        /// <summary>
        /// The value keeps the lowercase d of the name, and default string equality is
        /// case-sensitive, so GetSupportedDevices would not equal it.
        /// </summary>
        public const string GetSupporteddevices = "GetSupporteddevices";
        public const string GetSupportedLanguages = "GetSupportedLanguages";
        public const string SetCurrentLanguage = "SetCurrentLanguage";
        public const string GetSupportedProtocols = "GetSupportedProtocols";
        
        public const string InvokeFunctionRequest = "InvokeFunctionRequest";     
        public const string SetDeviceInfo = "SetDeviceInfo";
        public const string SetSystemGuiLabel = "SetSystemGuiLabel";
        public const string SetUserInfo = "SetUserInfo";
        public const string SetCurrentProtocol = "SetCurrentProtocol";
        public const string ReleaseCurrentProtocol = "ReleaseCurrentProtocol";
        public const string PrepareToReleaseCurrentProtocol = "PrepareToReleaseCurrentProtocol";
        public const string GetServiceId = "GetServiceId";
        public const string OnConnectionAborted = "OnConnectionAborted";
        public const string Download = "Download";
        public const string Upload = "Upload";
        public const string CancelUploadDownload = "CancelUploadDownload";
        public const string SetProtocolPreference = "SetProtocolPreference";
        public const string Connect = "Connect";
        public const string PauseConnect = "PauseConnect";
        public const string ContinueConnect = "ContinueConnect";
        public const string Disconnect = "Disconnect";
        
        public const string SetUserConnectionInfo = "SetUserConnectionInfo";
        public const string GetUserConnectionInfo = "GetUserConnectionInfo";
        public const string GetImportExportFormat = "GetImportExportFormat";
        public const string Import = "Import";
        public const string Export = "Export";
        public const string CompareInstanceData = "CompareInstanceData";
        public const string GetInstanceData = "GetInstanceData";
        public const string OnlineCompare = "OnlineCompare";
        public const string NotifyCommunicationTimeout = "NotifyCommunicationTimeout";
        public const string GetUIMessenger = "GetUIMessenger";
        public const string GetDtmTag = "GetDtmTag";
        public const string SetDtmTag = "SetDtmTag";
        public const string GetControlParameters = "GetControlParameters";
        public const string SetControlParameters = "SetControlParameters";
        /// <summary>
        /// Unlike the name, the value has no Id suffix, and the same holds for GoOnlineServiceId
        /// below, so text built from either constant's name would not equal its value.
        /// </summary>
        public const string ManageItemListServiceId = "ManageItemListService";
        public const string GoOnlineServiceId = "GoOnlineService";
        public const string OnLockDataSet = "OnLockDataSet";
        /// <summary>
        /// This value and the next one are spelled exactly as their names, beginning with Cet, and
        /// must be matched with that spelling.
        /// </summary>
        public const string CetControlDtmProfile = "CetControlDtmProfile";
        public const string CetControlInterfaceDescription = "CetControlInterfaceDescription";
        public const string SetFrameCallback = "SetFrameCallback";
        public const string VerifyInstanceData = "VerifyInstanceData";
    }
}
