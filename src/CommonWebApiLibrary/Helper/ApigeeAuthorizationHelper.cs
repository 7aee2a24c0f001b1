/*
 * Obtains an access token with an OAuth client-credentials request and caches it in a single
 * shared instance. GetValidAccessToken returns the cached token while its expiry is still ahead.
 * Otherwise it runs PrepareRequest, SendRequest and ProcessResponse in that order, and all three
 * work on the shared _request mapper. The value returned is the token type and the token joined by
 * a space, or an empty string when no usable token came back. The cached token, its expiry and the
 * last lifetime in seconds are instance state shared by every caller of Instance.
 */
using CommonDtmShared;
using CommonWebApiLibrary.Model.RequestInfo;
using CommonWebApiLibrary.Model.ResponseInfo;
using CommonWebApiLibrary.RequestHandlers;
using CommonWebApiLibrary.RequestMappers;
using System;
using System.Collections.Generic;
using System.Net;
using CommonWebApiLibrary.Model;

namespace CommonWebApiLibrary.Helper
{
    public class ApigeeAuthorizationHelper
    {
        /// <summary>
        /// Created by the Instance getter on first use.
        /// </summary>
        private static ApigeeAuthorizationHelper _instance;
        private IRequestMapper _request;
        /// <summary>
        /// Seconds parsed from the response's ExpiresIn by ProcessResponse. It becomes 0 when that
        /// text is missing or not an integer, and GetValidAccessToken then treats the token as
        /// unusable.
        /// </summary>
        private int _expiresIn;
        private string _accessToken = string.Empty;
        /// <summary>
        /// Stays at DateTime.MinValue until a token is cached, so the first call always requests
        /// one.
        /// </summary>
        private DateTime _accessTokenExpiry = DateTime.MinValue;
        private const int TLS12 = 3072;  
        private const int TLS10 = 768; 
        
        public static ApigeeAuthorizationHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ApigeeAuthorizationHelper();
                }
                return _instance;
            }
        }
    
        public string ResponseStatus { get; private set; }

        private ApigeeAuthorizationHelper() { }

        private void PrepareRequest(string strUrl, IList<string> userCredentials,int reqTimeOut)
        {
            try
            {
                // Each token request builds a new mapper and replaces the previous one.
                // SendRequest and ProcessResponse both read this field, so this method must run
                // before them.
                _request = new ApigeeTokenRequestMapper(strUrl);
                IHeaderInfo header = new RequestHeaderInfo()
                {
                    ContentType = "application/x-www-form-urlencoded",
                };
                _request.RequestTimeOut = reqTimeOut;
                _request.PrepareRequestHeaders(header);

                // At least two entries are needed: index 0 becomes client_id and index 1 becomes
                // client_secret, both inserted into the form body as given. With fewer entries no
                // body is set, but SendRequest still posts the request.
                if (userCredentials != null && userCredentials.Count > 1)
                {
                    _request.PrepareRequestBody(new RequestContentInfo()
                    {
                        RequestContnet = "grant_type=client_credentials&client_id=" + userCredentials[0] + "&client_secret=" + userCredentials[1],
                    });
                }
            }
            catch (Exception)
            {
            }
        }

        private string ProcessResponse(string response, int reqTimeOut)
        {
            var accessTokenValue = string.Empty;
            _request.RequestTimeOut = reqTimeOut;
            // A second handler over the same mapper is created only to deserialize the JSON text
            // already received.
            using (IRequestHandler requestHandler = new ApigeePostRequestHandler(_request))
            {
                var output = requestHandler.ProcessJsonResponse<AuthorizationInfo>(response);
                // For example, token type Bearer and token abc give "Bearer abc". If parsing
                // yields null, the result is a single space, which is not empty. _expiresIn then
                // falls to 0, so the caller still discards it.
                accessTokenValue = output?.TokenType + ' ' + output?.AccessToken;
                int.TryParse(output?.ExpiresIn, out _expiresIn);
            }
            return accessTokenValue;
        }

        private string SendRequest()
        {
            string response = string.Empty;
            try
            {
                // Once a mapper exists, the protocol is set to TLS 1.1 and 1.2 through the static
                // ServicePointManager, which affects every later connection in the process and not
                // only this request.
                if (_request != null)
                {
                    // For making platform supported on multiple .NET framework's, hence changing security protocol explicitly. 
                    ServicePointManager.SecurityProtocol = (SecurityProtocolType)(SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12);
                    using (IRequestHandler requestHandler = new ApigeePostRequestHandler(_request))
                    {
                        // ResponseStatus is refreshed on each send. On any exception the method
                        // returns an empty string and ResponseStatus keeps its earlier value.
                        response = requestHandler?.SendRequestAsync();
                        ResponseStatus = requestHandler?.ResponseStatus.ToString();
                    }
                }
            }
            catch (Exception)
            {
            }
            return response;
        }

        /// <summary>
        /// Get a valid access token to use for Api calls
        /// </summary>
        /// <returns></returns>
        public string GetValidAccessToken(string strUrl, IList<string> userCredentials,int reqTimeOut)
        {
            var result = _accessToken;

            // Current access token is valid no need to make the call
            if (!string.IsNullOrEmpty(_accessToken) && DateTime.UtcNow < _accessTokenExpiry)
            {
                result = _accessToken;
            }
            else // Get a new token from the api call.
            {
                PrepareRequest(strUrl, userCredentials, reqTimeOut);
                var response = SendRequest();

                try
                {
                    if (response != null)
                    {
                        result = ProcessResponse(response, reqTimeOut);
                        if (!string.IsNullOrEmpty(result) && _expiresIn > 0)
                        {
                            _accessToken = result;
                            // The token counts as expired 60 seconds early: ExpiresIn 3600 caches
                            // it for 3540 seconds from now. A lifetime of 60 or less leaves it
                            // already expired, so the next call requests a new one.
                            _accessTokenExpiry = DateTime.UtcNow.AddSeconds(_expiresIn - 60);
                        }
                        else
                        {
                            // A missing token or a lifetime that is not positive clears the cache
                            // and returns an empty string. Because the cached token is then empty,
                            // the next call asks for a new one.
                            result = string.Empty;
                            _accessToken = string.Empty;
                            _accessTokenExpiry = DateTime.UtcNow.AddSeconds(5);
                        }
                    }
                }
                catch
                {
                    // Exceptions while parsing the response are handled the same way as an
                    // unusable token.
                    result = string.Empty;
                    _accessToken = string.Empty;
                    _accessTokenExpiry = DateTime.UtcNow.AddSeconds(5);
                }
            }
            
            return result;
        }
    }
}
