/*
 * Models a registration result: an instance id, untyped success entries, and failures that each
 * give a customerReqId and a reason.
 */
using System.Collections.Generic;

namespace CommonWebApiLibrary.Model.ResponseInfo
{
    public class RegistrationResponseInfo
    {
        public string instanceId { get; set; }
        public Data data { get; set; }
    }

    public class Data
    {
        public List<object> success { get; set; }
        public List<Failure> failures { get; set; }
    }

    public class Failure
    {
        public string customerReqId { get; set; }
        public string reason { get; set; }
    }
}
