using CommonWebApiLibrary.Model.RequestInfo;
using System.Net;

namespace CommonWebApiLibrary.RequestMappers
{
    /// <summary>
    /// Holds the headers and body of one web API call and turns them into the request that a
    /// request handler sends.
    /// </summary>
    public interface IRequestMapper
    {
        /// <summary>Milliseconds, as for HttpWebRequest.Timeout; 0 keeps the default.</summary>
        int RequestTimeOut { get; set; }

        void PrepareRequestHeaders(IHeaderInfo header);

        void PrepareRequestBody(IRequestContentInfo content);

        HttpWebRequest MapRequest(string httpVerb);
    }
}
