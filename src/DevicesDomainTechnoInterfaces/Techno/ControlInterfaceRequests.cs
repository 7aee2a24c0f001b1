/*
 * Declares five public string constants and has no logic or state. Because they are const, each
 * caller holds a copy of the values as they were when that caller was compiled.
 */
namespace DevicesDomainTechnoInterfaces.Techno
{
    public class ControlInterfaceRequests
    {
        public const string ApplyModification = "ApplyModification";
        public const string ValidateModification = "ValidateModification";
        public const string OnDownloadData = "OnDownloadData "  ;
        public const string OnGetCommunicationChannelDescription = "OnGetCommunicationChannelDescription";
        public const string OnUploadData = "OnUploadData";
    }
}
