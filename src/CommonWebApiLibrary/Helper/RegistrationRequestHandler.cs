/*
 * Builds the body of an asset registration request: one registration for the device identified by
 * its parent commercial reference and serial number. The registration carries fixed values for the
 * request id, lifecycle status and user role, with today's local date as the manufacturing date.
 * The site id is read from the environment parameters manager through a path string and is left
 * out of the JSON when that attribute is not found. The serialized object is wrapped in square
 * brackets, so the service receives an array with one element.
 */
using CommonDtmShared.PanelBuilder;
using CommonWebApiLibrary.Model;
using CommonWebApiLibrary.Model.RequestInfo;
using Newtonsoft.Json;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using System;
using System.Collections.Generic;


namespace CommonWebApiLibrary.Helper
{
    public class RegistrationRequestHandler : ApmBaseRequestHandler
    {
        private ApmInfoModel apmModel;
        private ParametersManagerBrick _environmentPM;
        private const string AlmSiteId = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#AlmSiteId";
        private const string DateFormat = "yyyy-MM-dd";
        private IAttribute _siteIdAttribute;
        string _serverMode = string.Empty;
        public string AccessToken { get; private set; }
        public string ResponseStatus { get; private set; }
        public RegistrationRequestHandler(string accessToken, ApmInfoModel model, string serverModeValue, ParametersManagerBrick environmentPM)
        { 
           
            AccessToken = accessToken;
            apmModel = model;   
            _serverMode = serverModeValue;
            _environmentPM = environmentPM;
        }

        public override string PrepareRequest()
        {
            string requestString = string.Empty;
            try
            {
                var registration = new Registration();
                registration.customerReqId = "A-01";
                registration.registerForSelf = true;
                registration.lifeCycleStatus = "IN_CHANNEL";
                // Local date with a four-digit year and a two-digit month and day, the same format
                // as the swap request.
                registration.manufacturingDate = DateTime.Now.ToString(DateFormat);
                var userRole = new UserRoles()
                {
                    userAccountPublisher = "IDMS",
                    userRole = "ROLE_8",
                    roleStatus = "ACTIVE",
                    userFedId = "00000000-0000-0000-0000-000000000000"
                };

                registration.userRoles = userRole;
                // DeviceInfo is read without null checks. A missing part of the model throws, and
                // PrepareRequest then returns an empty string instead of a bracketed array.
                var productDetails = new ProductDetails()
                {
                    commercialReference = apmModel.RegistrationInfo.DeviceInfo.ParentReference,
                    serialNumber = apmModel.RegistrationInfo.DeviceInfo.ParentSerialNo
                };
                registration.productDetails = productDetails;

                AlmRequestContentInfo AlmRequestContentInfo = new AlmRequestContentInfo();
                // The parameters manager or its port may be null, or the attribute may be missing.
                // In those cases siteId stays null and NullValueHandling.Ignore omits it.
                _siteIdAttribute = _environmentPM?.parameterManagerPort?.GetAttribute(AlmSiteId);
                if (_siteIdAttribute != null)
                {
                    AlmRequestContentInfo.siteId = _siteIdAttribute?.AsString();
                }

                AlmRequestContentInfo.registrations = new List<Registration>();
                AlmRequestContentInfo.registrations.Add(registration);
                requestString = JsonConvert.SerializeObject(AlmRequestContentInfo, Formatting.None, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                });

                // The concatenation keeps the object's serialized form and turns it into a
                // one-element JSON array. When an earlier step throws, this step is skipped and
                // the result is empty, not "[]".
                requestString = "[" + requestString + "]";
            }
            catch (Exception)
            {
            }
            return requestString;
        }
    }
}
