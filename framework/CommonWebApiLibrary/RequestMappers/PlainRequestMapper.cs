using CommonWebApiLibrary.Model.RequestInfo;
using System.Net;
using System.Text;

namespace CommonWebApiLibrary.RequestMappers
{
    /// <summary>
    /// Maps onto a request to one URL: each header property holding a value is sent under its
    /// property name (Accept and ContentType through the request's own fields), and the content's
    /// RequestContnet is written as a UTF-8 body.
    /// </summary>
    public class PlainRequestMapper : IRequestMapper
    {
        private readonly string _url;
        private IHeaderInfo _header;
        private IRequestContentInfo _content;

        public PlainRequestMapper(string url)
        {
            _url = url;
        }

        public int RequestTimeOut { get; set; }

        public void PrepareRequestHeaders(IHeaderInfo header)
        {
            _header = header;
        }

        public void PrepareRequestBody(IRequestContentInfo content)
        {
            _content = content;
        }

        public HttpWebRequest MapRequest(string httpVerb)
        {
            var request = (HttpWebRequest)WebRequest.Create(_url);
            request.Method = httpVerb;
            if (RequestTimeOut > 0)
            {
                request.Timeout = RequestTimeOut;
            }
            if (_header != null)
            {
                foreach (var property in _header.GetType().GetProperties())
                {
                    var value = property.GetValue(_header) as string;
                    if (string.IsNullOrEmpty(value))
                    {
                        continue;
                    }
                    if (property.Name == "Accept")
                    {
                        request.Accept = value;
                    }
                    else if (property.Name == "ContentType")
                    {
                        request.ContentType = value;
                    }
                    else
                    {
                        request.Headers[property.Name] = value;
                    }
                }
            }
            if (_content?.RequestContnet != null)
            {
                var body = Encoding.UTF8.GetBytes(_content.RequestContnet);
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
            }
            return request;
        }
    }
}
