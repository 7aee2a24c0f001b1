/*
 * Models a site lookup response: an instance id and a list of Datum entries, each with a site id,
 * name, status, created and modified logs, an address and account details. Address nests State and
 * Country as code-label pairs and Gps as two doubles.
 */
using System;
using System.Collections.Generic;

namespace CommonWebApiLibrary.Model.ResponseInfo
{
    /// <summary>
    /// Shares its name with the request-side Address, so code that imports both namespaces must
    /// qualify which one it means.
    /// </summary>
    public class Address
    {
        public string street { get; set; }
        public string city { get; set; }
        public State state { get; set; }
        public Country country { get; set; }
        public string zipCode { get; set; }
        public Gps gps { get; set; }
    }

    public class Country
    {
        public string code { get; set; }
        public string label { get; set; }
    }

    public class Created
    {
        public string firstName { get; set; }
        public string lastName { get; set; }
        /// <summary>
        /// Typed as DateTime, not string, so the incoming time must be convertible to a date when
        /// this object is filled.
        /// </summary>
        public DateTime time { get; set; }
        public string by { get; set; }
    }

    public class Datum
    {
        public string siteId { get; set; }
        public Logs logs { get; set; }
        public string name { get; set; }
        public string status { get; set; }
        public bool isIdmsAddress { get; set; }
        public Address address { get; set; }
        public AccountDetails accountDetails { get; set; }
        public string reltioEntityId { get; set; }
    }

    public class Gps
    {
        /// <summary>
        /// Doubles cannot be null, so a coordinate that is never set reads as 0.
        /// </summary>
        public double latitude { get; set; }
        public double longitude { get; set; }
    }

    public class Logs
    {
        public Modified modified { get; set; }
        public Created created { get; set; }
    }

    public class MarketSegment
    {
        public string code { get; set; }
        public string label { get; set; }
    }

    public class Modified
    {
        public string firstName { get; set; }
        public string lastName { get; set; }
        public DateTime time { get; set; }
        public string by { get; set; }
    }

    public class ALMSiteDetails
    {
        public string instanceId { get; set; }
        public List<Datum> data { get; set; }
    }

    public class State
    {
        public string code { get; set; }
        public string label { get; set; }
    }
}
