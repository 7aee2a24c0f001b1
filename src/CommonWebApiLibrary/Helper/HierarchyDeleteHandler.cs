/*
 * Sends a request with the caller's verb and no body to the given URL, using JSON Accept and
 * Content-Type headers and the given Authorization value. It returns the outcome as a list of
 * strings, does not go through the base handler's pipeline, and keeps no state between calls.
 */
using CommonDtmShared;
using CommonWebApiLibrary.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace CommonWebApiLibrary.Helper
{
    public class HierarchyDeleteHandler
    {
        /// <summary>
        /// On success the list holds the status code and the response text. Any exception gives an
        /// empty list, including error statuses such as 404, which arrive as a WebException.
        /// </summary>
        public List<string> ExecuteDeleteRequest(string url, string httpVerb, string accessToken)
        {
            List<string> deletedResponse = new List<string>();
            string responseCode=string.Empty;
            try
            {
                var requestResponse = CreateHttpRequestHeader(url, httpVerb, accessToken);

                // GetResponse sends the request; nothing is written to the request stream, so no
                // body goes out.
                using (WebResponse response = requestResponse.GetResponse())
                {
                    if (response != null)
                    {
                        using (var httpResponse = response as HttpWebResponse)
                        {
                            // A status defined in HttpStatusCode is recorded as its number, for
                            // example 204 as "204"; any other status is recorded as "Invalid
                            // Code".
                            if (Enum.IsDefined(typeof(HttpStatusCode), httpResponse?.StatusCode))
                            {
                                responseCode = ((int)httpResponse.StatusCode).ToString();
                            }
                            else { responseCode = "Invalid Code"; }
                            
                            using (var responseStream = new StreamReader(httpResponse.GetResponseStream()))
                            {
                                var result = responseStream.ReadToEnd();
                                deletedResponse.Add(responseCode);
                                deletedResponse.Add(result);
                            }
                        }
                    }
                }
            }
            catch (WebException ex)
            {
                using (var httpResponse = ex.Response as HttpWebResponse)
                {
                    responseCode = httpResponse?.StatusCode.ToString();
                }
            }
            catch (Exception)
            {
            }
            return deletedResponse;
        }

        private HttpWebRequest CreateHttpRequestHeader(string url, string httpVerb, string accessToken)
        {
            var webRequest = (HttpWebRequest)WebRequest.Create(url);
            if (webRequest != null)
            {
                webRequest.Method = httpVerb;
                webRequest.Accept = RequestType.ApplicationJson; // Can be XML or JSON
                webRequest.Headers.Add("Authorization", accessToken); // Accesstoken value 
                webRequest.ContentType = RequestType.ApplicationJson;
            }
            return webRequest;
        }

    } 
}
