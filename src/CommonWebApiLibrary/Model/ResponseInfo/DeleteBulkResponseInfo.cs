/*
 * Models a partial-result response: a type, title, details and instance id, plus DataResponse
 * entries that each give a reason and the Input echoed back, which reuses the request-side
 * Identification.
 */
using System;
using System.Collections.Generic;
using CommonWebApiLibrary.Model.RequestInfo;

namespace CommonWebApiLibrary.Model.ResponseInfo
{
    public class PartiallAPIResponse
    {
        public string Type { get; set; }
        public string Title { get; set; }
        public string Details { get; set; }
        public List<DataResponse> Data { get; set; }
        public string InstanceId { get; set; }
    }

    public class  DataResponse
    {
        public string Reason { get; set; }
        public Input Input { get; set; }
    }

     public class Input
     {
         public Identification Identification { get; set; }
         public string InstallationType { get; set; }
     }
}
