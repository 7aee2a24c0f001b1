/*
 * Holds accept, authorization and content-type values; RequestALMHeaderInfo inherits them and adds
 * a client id and client secret.
 */
namespace CommonWebApiLibrary.Model.RequestInfo
{
    public class RequestHeaderInfo : IHeaderInfo
    {
        public string Accept { get; set; }
        public string Authorization { get; set; }
        public string ContentType { get; set; }
    }

    public class RequestALMHeaderInfo : RequestHeaderInfo
    {
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
    }
}
