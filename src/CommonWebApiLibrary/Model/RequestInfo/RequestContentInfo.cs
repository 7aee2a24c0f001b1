/*
 * Implements IRequestContentInfo with its one RequestContnet property and adds a flat set of
 * string fields describing a product, its site address, market segment, account and user role.
 */
namespace CommonWebApiLibrary.Model.RequestInfo
{
    public class RequestContentInfo : IRequestContentInfo 
    {
        /// <summary>
        /// The only member the interface requires; every other property here is extra to that
        /// contract.
        /// </summary>
        public string RequestContnet { get; set; }
        public string PublisherCode { get; set; }
        public string SerialNumber { get; set; }
        public string ProductReferencePublisher { get; set; }
        public string ProductReference { get; set; }
        public string UsageStatusCode { get; set; }
        public string FirmwareVersion { get; set; }
        /// <summary>
        /// Kept as text, so no date format is enforced by this model.
        /// </summary>
        public string ManufacturingDate { get; set; }
        public string Description { get; set; }
        public string SiteName { get; set; }
        public string SiteStreet { get; set; }
        public string SiteZipcode { get; set; }
        public string SiteCity { get; set; }
        public string SiteStateProvinceCode { get; set; }
        public string SiteCountryCode { get; set; }
        public string MarketSegment { get; set; }
        public string AccountPublisher { get; set; }
        public string AccountId { get; set; }
        public string UserRole { get; set; }
        public string UniqueDigitalId { get; set; }
    }
}
