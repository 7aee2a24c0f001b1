using CommonWebApiLibrary.RequestMappers;
using Newtonsoft.Json;
using System.IO;
using System.Net;
using System.Xml.Serialization;

namespace CommonWebApiLibrary.RequestHandlers
{
    /// <summary>
    /// Sends the mapped request as a POST. An HTTP error reply still gives its status and body; a
    /// call that gets no reply at all throws.
    /// </summary>
    public class PostRequestHandler : IRequestHandler
    {
        private readonly IRequestMapper _mapper;

        public PostRequestHandler(IRequestMapper mapper)
        {
            _mapper = mapper;
        }

        public HttpStatusCode ResponseStatus { get; private set; }

        public string SendRequestAsync()
        {
            try
            {
                using (var response = (HttpWebResponse)_mapper.MapRequest("POST").GetResponse())
                {
                    return ReadResponse(response);
                }
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse response)
            {
                using (response)
                {
                    return ReadResponse(response);
                }
            }
        }

        private string ReadResponse(HttpWebResponse response)
        {
            ResponseStatus = response.StatusCode;
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>The reply as plain text; an absent reply gives an empty string.</summary>
        public string ProcessResponse(string response)
        {
            return response ?? string.Empty;
        }

        /// <summary>An empty reply gives the default value.</summary>
        public T ProcessJsonResponse<T>(string response)
        {
            return JsonConvert.DeserializeObject<T>(response);
        }

        public T ProcessXMLResponse<T>(string response)
        {
            using (var reader = new StringReader(response))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        /// <summary>Nothing is held: each reply is closed as soon as it is read.</summary>
        public void Dispose()
        {
        }
    }
}
