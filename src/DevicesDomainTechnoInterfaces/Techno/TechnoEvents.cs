/*
 * Declares ten public string constants, each identical to its name, and the class has no behaviour
 * or shared state.
 */
namespace DevicesDomainTechnoInterfaces.Techno
{
    public class TechnoEvents
    {
        public const string FunctionFinished = "FunctionFinished";
        public const string FunctionsListChanged = "FunctionsListChanged";
        public const string OnReadyToReleaseProtocol = "OnReadyToReleaseProtocol";
        public const string OnUploadFinished = "OnUploadFinished";
        public const string OnDownloadFinished = "OnDownloadFinished";
        public const string OnProgress = "OnProgress";
        public const string SaveRequest = "SaveRequest";
        public const string OnParameterChanged = "OnParameterChanged";
        public const string OnTopologyChanged = "OnTopologyChanged";
        /// <summary>
        /// This value contains SaveRequest, so an EndsWith or Contains check for SaveRequest would
        /// also accept it, and only a whole-value comparison separates the two.
        /// </summary>
        public const string AutoSaveRequest = "AutoSaveRequest";
    }
}
