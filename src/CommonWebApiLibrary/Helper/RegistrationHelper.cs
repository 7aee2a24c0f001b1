/*
 * Registers a device with a remote asset registry over HTTP and links it to a parent asset when
 * their references differ. Every call sends the token given to the constructor as its
 * Authorization header. PrepareRequest must run first: it creates the POST request and serializes
 * the registration body. It resolves the site id from a parameter-manager attribute; when that
 * value is empty, it looks the customer name up among existing sites and creates a site if none
 * matches. SendRequest then posts the body and reduces the outcome to a numeric status and a
 * message, and any site id it resolves is written back into the same attribute.
 */
using CommonDtmShared.PanelBuilder;
using CommonWebApiLibrary.Model;
using CommonWebApiLibrary.Model.RequestInfo;
using CommonWebApiLibrary.Model.ResponseInfo;
using CommonWebApiLibrary.Model.SiteResponseInfo;
using CommonWebApiLibrary.RequestHandlers;
using CommonWebApiLibrary.RequestMappers;
using Newtonsoft.Json;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml;
using Address = CommonWebApiLibrary.Model.RequestInfo.Address;
using Gps = CommonWebApiLibrary.Model.RequestInfo.Gps;

namespace CommonWebApiLibrary.Helper
{
    public class RegistrationHelper : IWebApiHelper
    {
        ApmInfoModel apmModel;
        IRequestMapper request;
        ProductDetails _productDetailsOfParent;
        IRequestHandler requester;
        HttpWebRequest _httpRequest;
        /// <summary>
        /// Serialized registration body built by PrepareRequest and written by SendRequest; it
        /// stays empty until PrepareRequest completes.
        /// </summary>
        string _registrationData = string.Empty;
        /// <summary>
        /// Picks the registry endpoint: exactly "PRE_PRODUCTION" (case-sensitive) selects
        /// pre-production, and any other value, including empty, selects production.
        /// </summary>
        string _serverMode = string.Empty;
        ParametersManagerBrick _environmentPM;
        /// <summary>
        /// Parameter-manager path of the attribute whose string value is used as the stored site
        /// id.
        /// </summary>
        private const string AlmSiteId = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#AlmSiteId";
        /// <summary>
        /// Set by PrepareRequest and read by GetSiteId, which writes a resolved id back into it;
        /// null when the parameter manager, its port or the attribute is absent.
        /// </summary>
        private IAttribute _siteIdAttribute;

        public string AccessToken { get; private set; }
        public string ResponseStatus { get; private set; }

        /// <summary>
        /// The token is added to the headers as given, so it must already be a complete
        /// Authorization value.
        /// </summary>
        public RegistrationHelper(string accessToken, ApmInfoModel model, string serverModeValue, ParametersManagerBrick environmentPM)
        {
            AccessToken = accessToken;
            apmModel = model;
            _serverMode = serverModeValue;
            _environmentPM = environmentPM;
        }

        public void PrepareRequest(string strUrl)
        {
            try
            {
                // An empty URL leaves _httpRequest unchanged, so a request from an earlier call,
                // or null, is kept.
                if (strUrl != string.Empty)
                {
                    _httpRequest = (HttpWebRequest)WebRequest.Create(strUrl);
                }
                if (_httpRequest != null)
                {
                    _httpRequest.Method = "POST";
                    _httpRequest.Accept = RequestType.ApplicationJson;
                    _httpRequest.Headers.Add("Authorization", AccessToken);
                    _httpRequest.ContentType = RequestType.ApplicationJson;
                }

                // Apart from product details, parent asset and site id, the registration record is
                // filled with fixed values.
                Registration registrationJson = new Registration();
                registrationJson.customerReqId = "A-01";
                registrationJson.registerForSelf = true;
                registrationJson.installationDate = "2014-07-01";
                registrationJson.lifeCycleStatus = "IN_CHANNEL";
                registrationJson.customerAssetDescription = "123456";
                registrationJson.notes = "Test-notes";
                registrationJson.assetName = "test-name";

                UserRoles rolesInfo = new UserRoles();
                rolesInfo.onBehalfOfContact = "test@example.com";
                rolesInfo.userAccountPublisher = "IDMS";
                rolesInfo.userRole = "ROLE_8";
                rolesInfo.roleStatus = "ACTIVE";
                rolesInfo.userFedId = "00000000-0000-0000-0000-000000000000";

                registrationJson.userRoles = rolesInfo;
                _productDetailsOfParent = new ProductDetails();

                _productDetailsOfParent.commercialReference = apmModel.RegistrationInfo.DeviceInfo.ParentReference;
                _productDetailsOfParent.serialNumber = apmModel.RegistrationInfo.DeviceInfo.ParentSerialNo;

                ProductDetails _productDetails = new ProductDetails();
                _productDetails.commercialReference = apmModel.RegistrationInfo.DeviceInfo.Reference;
                _productDetails.serialNumber = apmModel.RegistrationInfo.DeviceInfo.SerialNo;
                registrationJson.productDetails = _productDetails;

                // The parent is attached only when its commercial reference differs from the
                // device's; when both are equal, parentAsset stays null and is left out of the
                // JSON.
                if (_productDetailsOfParent.commercialReference != _productDetails.commercialReference)
                {
                    registrationJson.parentAsset = new ParentAsset
                    {
                        productDetails = _productDetailsOfParent
                    };
                }

                AlmRequestContentInfo almContentJson = new AlmRequestContentInfo();
                // Null-conditional access turns a missing parameter manager or port into null, and
                // then siteId is never set.
                _siteIdAttribute = _environmentPM?.parameterManagerPort?.GetAttribute(AlmSiteId);
                if (_siteIdAttribute != null)
                {
                    // A non-empty stored value wins. Otherwise GetSiteId searches for the customer
                    // name and may create a site, so PrepareRequest can make network calls.
                    almContentJson.siteId = (string.IsNullOrEmpty(_siteIdAttribute.AsString()) ? GetSiteId(apmModel?.RegistrationInfo.OemIntegratorInfo.CustomerName) : _siteIdAttribute.AsString());
                }

                almContentJson.registrations = new List<Registration>();
                almContentJson.registrations.Add(registrationJson);
                // NullValueHandling.Ignore omits unset fields such as parentAsset and siteId
                // instead of writing them as null.
                _registrationData = Newtonsoft.Json.JsonConvert.SerializeObject(
                    almContentJson,
                    Newtonsoft.Json.Formatting.None,
                    new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    });
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string ProcessResponse(string response)
        {
            string strValue = string.Empty;
            return requester.ProcessResponse(response);
        }

        public string SendRequest(int reqTimeOut)
        {
            string registrationCode = string.Empty;
            try
            {
                // Depends on the request and body from PrepareRequest; before that call,
                // _httpRequest is null.
                using (StreamWriter streamWriter = new StreamWriter(_httpRequest.GetRequestStream()))
                {
                    // The single serialized object is wrapped in brackets, so the body is a JSON
                    // array with one element.
                    streamWriter.Write("[" + _registrationData + "]");
                }
                HttpWebResponse httpResponse = (HttpWebResponse)_httpRequest.GetResponse();
                // On success the returned value is the status name, e.g. "OK", while
                // ResponseStatus holds its number.
                registrationCode = httpResponse?.StatusCode.ToString();
                // Parsing the enum name back gives the numeric code, e.g. Created becomes 201,
                // stored as the string "201".
                ResponseStatus = string.Format("{0}", (int)Enum.Parse(typeof(HttpStatusCode), httpResponse?.StatusCode.ToString()));
                using (StreamReader reader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    string jsonResponse = reader.ReadToEnd();
                }
            }
            catch (WebException WebEx)
            {
                // HttpWebRequest raises WebException both for non-success statuses and for
                // transport failures; only the former carry a response.
                HttpWebResponse httpResponse = WebEx.Response as HttpWebResponse;
                if (httpResponse == null)
                {
                    // Without a response, as on a timeout or a failed connection, ResponseStatus
                    // is cleared and the exception message is returned.
                    ResponseStatus = string.Empty;
                    return WebEx.Message;
                }
                ResponseStatus = string.Format("{0}", (int)Enum.Parse(typeof(HttpStatusCode), httpResponse?.StatusCode.ToString()));
                string jsonResponse = new System.IO.StreamReader(WebEx.Response.GetResponseStream()).ReadToEnd();
                // Error bodies are parsed as a registration result that lists the failures.
                RegistrationResponseInfo registrationResponse = JsonConvert.DeserializeObject<RegistrationResponseInfo>(jsonResponse);
                // Each failure overwrites registrationCode, so only the last failure's reason is
                // returned, followed by the device serial number on its own line; with no failures
                // the result stays empty.
                foreach (Failure faiureJson in registrationResponse.data.failures)
                {
                    registrationCode = faiureJson.reason;
                    registrationCode = registrationCode + ",\r\n " + "\r\n" + "Power Module: " + apmModel.RegistrationInfo.DeviceInfo.SerialNo;
                }
            }
            return registrationCode;
        }

        /// <summary>
        /// This method will return siteId, if same site name exists else returns blank site id
        /// </summary>
        /// <param name="siteName"></param>
        /// <returns></returns>
        public string GetSiteId(string siteName)
        {
            var siteId = string.Empty;
            try
            {
                // Uses the same endpoint selection as CreateNewSiteId: a GET here lists the sites,
                // and a POST there creates one.
                var siteURL = _serverMode.Equals("PRE_PRODUCTION")
                    ? "https://asset-registry.example/mppr/registration/v2/sites"
                    : "https://asset-registry.example/prod/registration/v2/sites";
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(siteURL);
                if (request != null)
                {
                    request.Method = "GET";
                    request.Accept = RequestType.ApplicationJson;
                    request.Headers.Add("Authorization", AccessToken);
                    request.ContentType = RequestType.ApplicationJson;
                }
                HttpWebResponse httpResponse = (HttpWebResponse)request.GetResponse();
                using (StreamReader reader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    string jsonResponse = reader.ReadToEnd();
                    if (jsonResponse != null)
                    {
                        ALMSiteDetails almDetails = JsonConvert.DeserializeObject<ALMSiteDetails>(jsonResponse);
                        if (almDetails != null)
                        {
                            // Names are compared exactly and case-sensitively; with duplicate
                            // names the last match wins, and each match is written to the
                            // attribute.
                            foreach (var data in almDetails.data)
                            {
                                if (data.name.Equals(siteName))
                                {
                                    siteId = data.siteId;
                                    if (_siteIdAttribute != null)
                                    {
                                        _siteIdAttribute?.ChangeFrom(this, siteId, true);
                                    }
                                }
                            }
                        }
                        // When nothing matches, or the body parses to null, a new site named after
                        // the customer is created.
                        if (siteId == string.Empty)
                        {
                            siteId = CreateNewSiteId();
                            if (_siteIdAttribute != null)
                            {
                                _siteIdAttribute?.ChangeFrom(this, siteId, true);
                            }
                        }
                    }
                }

            }
            catch (Exception Ex)
            {
                // Any failure is only written to the console, and the id found so far, possibly
                // empty, is returned; CreateNewSiteId catches its own errors and then yields an
                // empty id.
                Console.WriteLine(Ex);
            }
            return siteId;
        }

        /// <summary>
        /// This method will create the new site id if site name doesnot exists
        /// </summary>
        /// <returns></returns>
        public string CreateNewSiteId()
        {
            string strSiteId = string.Empty;
            try
            {
                var createSiteURL = _serverMode.Equals("PRE_PRODUCTION")
                    ? "https://asset-registry.example/mppr/registration/v2/sites"
                    : "https://asset-registry.example/prod/registration/v2/sites";
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(createSiteURL);
                if (request != null)
                {
                    request.Method = "POST";
                    request.Accept = RequestType.ApplicationJson;
                    request.Headers.Add("Authorization", AccessToken);
                    request.ContentType = RequestType.ApplicationJson;
                }

                // The site is named after the same customer name that PrepareRequest passes to
                // GetSiteId, so a later lookup finds this site instead of creating another.
                CreateSiteRequestInfo siteJson = new CreateSiteRequestInfo()
                {
                    description = "New Site ID",
                    status = "ACTIVE",
                    name = apmModel.RegistrationInfo.OemIntegratorInfo.CustomerName,
                    isIdmsAddress = false,
                };

                Address address = new Address();
                address.street = "Test Street";
                address.stateCode = "14";
                // City and zip code fall back to fixed defaults only when they are empty strings;
                // a null value passes through unchanged.
                address.city = apmModel?.RegistrationInfo.OemIntegratorInfo.City != string.Empty ? apmModel?.RegistrationInfo.OemIntegratorInfo.City : "Bangalore";
                address.countryCode = "IN";
                address.zipCode = apmModel?.RegistrationInfo.OemIntegratorInfo.ZipCode != string.Empty ? apmModel?.RegistrationInfo.OemIntegratorInfo.ZipCode : "560024";
                Gps gps = new Gps();
                // The coordinates are always zero; only the address fields above carry location
                // data.
                gps.latitude = 0;
                gps.longitude = 0;
                address.gps = gps;
                siteJson.address = address;
                string jsonData = JsonConvert.SerializeObject(siteJson);
                if (jsonData != null)
                {
                    using (StreamWriter streamWriter = new StreamWriter(request.GetRequestStream()))
                    {
                        streamWriter.Write(jsonData);
                    }

                    HttpWebResponse httpResponse = (HttpWebResponse)request.GetResponse();
                    using (StreamReader reader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        string jsonResponse = reader.ReadToEnd();
                        // The new id is taken from the response's data object; any failure before
                        // this point leaves strSiteId empty.
                        SiteResponse jsonob = JsonConvert.DeserializeObject<SiteResponse>(jsonResponse);
                        if (jsonob != null)
                        {
                            strSiteId = jsonob.data.siteId;
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                Console.WriteLine(Ex);
            }
            return strSiteId;
        }

        public string ProcessFaultResponse(WebResponse response)
        {
            string faultMessage = string.Empty;
            // Content-Type is matched by substring, with XML checked before JSON; any other type
            // gives an empty message.
            if (response.ContentType.Contains(RequestType.ApplicationXml))
            {
                faultMessage = ProcessXmlFaultResponse(response);
            }
            else if (response.ContentType.Contains(RequestType.ApplicationJson))
            {
                faultMessage = ProcessJsonFaultResponse(response);
            }
            return faultMessage;
        }

        /// <summary>
        /// Handles the response if it is in json format
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        private string ProcessJsonFaultResponse(WebResponse response)
        {
            string faultMessage = string.Empty;
            // The handler is used here only to parse the body; disposing the reader closes the
            // response stream.
            using (IRequestHandler requester = new PostRequestHandler(request))
            {
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    RegistrationJsonFaultResponseInfo registrationResponse = requester.ProcessJsonResponse<RegistrationJsonFaultResponseInfo>(reader.ReadToEnd());
                    if (registrationResponse != null)
                    {
                        // Code and description are joined with a section sign, e.g. code 400 and
                        // "Bad input" give "400§Bad input".
                        faultMessage = registrationResponse.Code + "§" + registrationResponse.Description;
                    }
                }
            }
            return faultMessage;
        }

        /// <summary>
        /// Parses the Xml fault response
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        private string ProcessXmlFaultResponse(WebResponse response)
        {
            string faultMessage = string.Empty;
            using (IRequestHandler requester = new PostRequestHandler(request))
            {
                using (var sr = new StreamReader(response.GetResponseStream()))
                {
                    RegistrationXmlFaultResponseInfo registrationResponse = requester.ProcessXMLResponse<RegistrationXmlFaultResponseInfo>(sr.ReadToEnd());
                    if (registrationResponse != null)
                    {
                        // Uses the same "Code§Description" format as the JSON branch, so callers
                        // can split either kind of fault the same way.
                        faultMessage = registrationResponse.Code + "§" + registrationResponse.Description;
                    }
                }
            }
            return faultMessage;
        }

        public string GetContentType(string headerSubString)
        {
            var strContentType = string.Empty;
            // Keeps only the media type before the first semicolon, e.g. "application/json;
            // charset=utf-8" gives "application/json"; text without a semicolon is returned
            // unchanged.
            var parts = headerSubString.Split(';');
            if ((parts != null) && (parts.Length > 0))
            {
                strContentType = parts[0];
            }
            return strContentType;
        }
    }
}
