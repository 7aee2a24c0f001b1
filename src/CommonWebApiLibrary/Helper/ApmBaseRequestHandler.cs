/*
 * Shared base for the APM web API calls. ExecuteAction creates an HttpWebRequest with the
 * subclass's HttpVerb, JSON Accept and Content-Type headers and the given Authorization value. It
 * then asks the subclass for a JSON body through PrepareRequest and has SendRequest post the body
 * and read the reply. Results are a list of strings: the first entry is a status, the second is
 * the response text or error message, and two entries from HttpResponseHandler may follow.
 * Subclasses use CreateBrickIdentification to build the serial-number and commercial-reference
 * objects in their bodies.
 */
using CommonWebApiLibrary.Helper;
using CommonWebApiLibrary.Model;
using CommonWebApiLibrary.Model.RequestInfo;
using CommonWebApiLibrary.Model.ResponseInfo;
using CommonWebApiLibrary.RequestHandlers;
using CommonWebApiLibrary.RequestMappers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace CommonWebApiLibrary.Helper
{
    public abstract class ApmBaseRequestHandler:IWebApiHelper
    {
        private IRequestMapper _request;
        private HttpWebRequest _httpWebRequest;
        private string _httpRequestBody;

        /// <summary>
        /// POST unless a subclass overrides it; the swap and update handlers use PUT.
        /// </summary>
        protected virtual string HttpVerb { get; set; } = "POST";

        /// <summary>
        /// Returns the JSON body to send. Only a null return stops the send, so an empty string is
        /// still written as the body.
        /// </summary>
        public abstract string PrepareRequest();

        /// <summary>
        /// Holds the numeric status text of the latest response on this instance and is passed to
        /// HttpResponseHandler in the finally block.
        /// </summary>
        private string ResponseStatus { get; set; }

        public virtual List<string> ExecuteAction(string url, string accessToken)
        {
            List<string> responseStrings = null;

            // A null url or token returns null rather than a list, so callers have to tell null
            // apart from an empty list.
            if (url != null && accessToken != null)
            {
                _httpWebRequest = CreateHttpRequestHeader(url, HttpVerb, accessToken);

                if (_httpWebRequest != null)
                {
                    _httpRequestBody = PrepareRequest();
                }

                if (_httpRequestBody != null)
                {
                    responseStrings = SendRequest(_httpWebRequest, _httpRequestBody);
                }
            }
            return responseStrings;
        }

        protected HttpWebRequest CreateHttpRequestHeader(string url, string httpVerb, string accessToken)
        {
            // WebRequest.Create throws for a malformed URL, and ExecuteAction does not catch that
            // exception.
            var webRequest = (HttpWebRequest)WebRequest.Create(url);
            if (webRequest != null)
            {
                webRequest.Method = httpVerb;
                webRequest.Accept = RequestType.ApplicationJson;
                // The value is sent unchanged, so it must already carry its scheme, for example a
                // token type followed by the token.
                webRequest.Headers.Add("Authorization", accessToken);
                webRequest.ContentType = RequestType.ApplicationJson;
            }
            return webRequest;
        }

        private List<string> SendRequest(HttpWebRequest httpWebRequest, string hierarchyData)
        {
            List<string> responseList = new List<string>();

            try
            {
                if (httpWebRequest != null && hierarchyData != null)
                {
                    // The body must be written and its stream closed before GetResponse sends the
                    // request.
                    using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                    {
                        streamWriter.Write(hierarchyData);
                    }
                    using (var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                    {
                        ResponseStatus = httpResponse?.StatusCode.ToString();
                        // The status enum is turned back into its integer text; for example
                        // HttpStatusCode.OK gives "200".
                        ResponseStatus = $"{(int)Enum.Parse(typeof(HttpStatusCode), httpResponse?.StatusCode.ToString())}";
                        using (var responseStream = new StreamReader(httpResponse.GetResponseStream()))
                        {
                            var result = responseStream.ReadToEnd();
                            responseList.Add(ResponseStatus);
                            responseList.Add(result);
                        }
                    }
                }
            }
            catch (WebException ex)
            {
                if (ex.Response == null)
                {
                    // With no response, such as a timeout or a connection failure, the first entry
                    // is the name of WebExceptionStatus.Timeout whatever the actual failure was.
                    // The second entry is the exception message.
                    responseList.Add(WebExceptionStatus.Timeout.ToString());
                    responseList.Add(ex.Message);
                }
                else
                {
                    using (var httpResponse = ex.Response as HttpWebResponse)
                    {
                        // Error statuses such as 404 arrive here as a WebException. The list gets
                        // the numeric code and the exception message, not the response body.
                        ResponseStatus = $"{(int)Enum.Parse(typeof(HttpStatusCode), httpResponse?.StatusCode.ToString())}";
                        responseList.Add(ResponseStatus);
                        responseList.Add(ex.Message);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs after success and failure alike, and any pair returned by
                // HttpResponseHandler is appended as the third and fourth entries. ResponseStatus
                // keeps its earlier value when this call set none, as after a timeout.
                var errorResponse = new HttpResponseHandler().ResponseHandler(ResponseStatus, responseList);
                if (errorResponse != null && errorResponse.Count>=2)
                {
                    responseList.Add(errorResponse[0]);
                    responseList.Add(errorResponse[1]);
                }
            }
            return responseList;

        }

        /// <summary>
        /// Puts the serial number under assetId and the commercial reference under productTypeId.
        /// Null arguments stay null, and the subclasses' NullValueHandling.Ignore drops them from
        /// the JSON.
        /// </summary>
        protected Identification CreateBrickIdentification(string serialNumber, string commReference)
        {
            var AssetId = new AssetId()
            {
                serialNumber = serialNumber
            };
            var ProductTypeId = new ProductTypeId()
            {
                commRef = commReference
            };
            return new Identification()
            {
                assetId = AssetId,
                productTypeId = ProductTypeId
            };
        }

        /// <summary>
        /// Method to handle 4xx response from Api
        /// </summary>
        /// <param name="response"></param>
        public string ProcessFaultResponse(WebResponse response)
        {
            string result = string.Empty;
            // The match is a substring check, so content types with a charset suffix still match.
            // Any type other than XML or JSON gives an empty string.
            if (response.ContentType.Contains(RequestType.ApplicationXml))
            {
                result = ProcessXmlFaultResponse(response);
            }
            else if (response.ContentType.Contains(RequestType.ApplicationJson))
            {
                result = ProcessJsonFaultResponse(response);
            }
            return result;
        }

        private string ProcessJsonFaultResponse(WebResponse response)
        {
            string result = string.Empty;
            using (IRequestHandler requestHandler = new PostRequestHandler(_request))
            {
                using (var stream = new StreamReader(response.GetResponseStream()))
                {
                    var output = requestHandler.ProcessJsonResponse<RegistrationJsonFaultResponseInfo>(stream.ReadToEnd());
                    if (output != null)
                    {
                        // Code and description are joined with a '§' separator: code E1 with
                        // description Bad gives "E1§Bad". The XML variant uses the same format.
                        result = output.Code + "§" + output.Description;
                    }
                }
            }
            return result;
        }

        private string ProcessXmlFaultResponse(WebResponse response)
        {
            string result = string.Empty;
            using (IRequestHandler requestHandler = new PostRequestHandler(_request))
            {
                using (var stream = new StreamReader(response.GetResponseStream()))
                {
                    var output = requestHandler.ProcessXMLResponse<RegistrationXmlFaultResponseInfo>(stream.ReadToEnd());
                    if (output != null)
                    {
                        result = output.Code + "§" + output.Description;
                    }
                }
            }
            return result;
        }
    }
}
