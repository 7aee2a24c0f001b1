/*
 * Holds one flat record of a state and its country, each given as an id with a label.
 */
namespace CommonWebApiLibrary.Model.RequestInfo
{
    public class CountriesList
    {
        public string stateId { get; set; }
        public string stateLabel { get; set; }
        public string parentHierarchy { get; set; }
        public string countryId { get; set; }
        public string countryLabel { get; set; }
        public string id { get; set; }
    }

}
