/*
 * Models a site search response whose Data holds typed Success entries and untyped Failures; each
 * Success reuses Logs and the nested-object Address from this namespace and adds publisher code,
 * site id, status, description, name and type.
 */
using System;
using System.Collections.Generic;

namespace CommonWebApiLibrary.Model.ResponseInfo
{
    public class SearchSiteResponse
    {
        public string InstanceId { get; set; }
        public SiteData Data { get; set; }
    }

    public class SiteData
    {
        public List<Success> Success { get; set; }
        public List<object> Failures { get; set; }
    }
    public class Success
    {
        public Logs Logs { get; set; }
        public string PublisherCode { get; set; }
        public string SiteId { get; set; }
        public string Status { get; set; }
        public string Description { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public Address Address { get; set; }
    }
}
