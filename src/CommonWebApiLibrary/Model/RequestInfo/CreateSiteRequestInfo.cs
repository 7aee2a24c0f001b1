/*
 * Describes a new site by name, status and description, with a flat address where state and
 * country are plain codes, unlike the response-side Address, which nests them as objects.
 */
namespace CommonWebApiLibrary.Model.RequestInfo
{

    public class CreateSiteRequestInfo
    {
        public string description { get; set; }
        public string status { get; set; }
        public string name { get; set; }
        public bool isIdmsAddress { get; set; }
        public Address address { get; set; }
    }

    public class Address
    {
        public string street { get; set; }
        public string stateCode { get; set; }
        public string city { get; set; }
        public string countryCode { get; set; }
        public string zipCode { get; set; }
        public Gps gps { get; set; }
    }
}
