/*
 * Fetches an access token and turns it into an Authorization header value. PrepareRequest must run
 * first: it wraps the token URL in a PlainRequestMapper, and every later step reads that mapper.
 * SendRequest posts it through a PostRequestHandler and records the handler's status.
 * ProcessResponse parses the returned JSON into a token type and an access token.
 */
using CommonWebApiLibrary.Model.ResponseInfo;
using CommonWebApiLibrary.RequestHandlers;
using CommonWebApiLibrary.RequestMappers;
using Newtonsoft.Json;
using System;
using System.Net;

namespace CommonWebApiLibrary.Helper
{
    public class AuthorizationHelper : IWebApiHelper
    {
        private IRequestMapper request;

        public string ResponseStatus { get; private set; }
        public void PrepareRequest(string strUrl)
        {
            request = new PlainRequestMapper(strUrl);
        }

        public string ProcessResponse(string response)
        {
            string strValue = string.Empty;
            using (IRequestHandler requester = new PostRequestHandler(request))
            {
                //convert the response to model data
                AuthorizationInfo authInfo = requester.ProcessJsonResponse<AuthorizationInfo>(response);
                // The two parts are joined with one space, the way an Authorization header value
                // is written, e.g. type "Bearer" and token "abc" give "Bearer abc".
                strValue = authInfo.TokenType + " " + authInfo.AccessToken;
            }
            return strValue;
        }

        public string ProcessFaultResponse(WebResponse response) 
        {
            string faultMessage = string.Empty;
            //there is no need to do anything with the fault response for authorization. 
            return faultMessage;
        }

        /// <summary>
        /// The timeout is copied onto the mapper built by PrepareRequest before the handler posts
        /// it.
        /// </summary>
        public string SendRequest(int reqTimeOut)
        {
            string response = string.Empty;
            request.RequestTimeOut = reqTimeOut;

            try
            {
                if (request != null)
                {
                    using (IRequestHandler requester = new PostRequestHandler(request))
                    {
                        response = requester.SendRequestAsync();
                        ResponseStatus = requester.ResponseStatus.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return response;
        }

        /// <summary>
        /// Always returns an empty string, whatever header text is passed in.
        /// </summary>
        public string GetContentType(string headerSubString)
        {
            string strContentType = string.Empty;
            return strContentType;
        }
    }
}
