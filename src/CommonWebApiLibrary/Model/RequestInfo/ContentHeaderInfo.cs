/*
 * Holds four string header values (application name, request id, language and country code) under
 * IHeaderInfo.
 */
namespace CommonWebApiLibrary.Model.RequestInfo
{
    public class ContentHeaderInfo : IHeaderInfo
    {
        public string IfwApplicationName { get; set; }
        public string IfwRequestId { get; set; }
        public string IfwLanguageCode { get; set; }
        public string IfwContryCode { get; set; }
    }
}
