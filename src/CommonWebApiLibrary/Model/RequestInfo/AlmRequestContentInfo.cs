/*
 * Describes a request that registers assets against one site: a site id plus a list of
 * registrations, each carrying its own request id, dates, descriptive text, a user-role block and
 * product identifiers.
 */
using System.Collections.Generic;

namespace CommonWebApiLibrary.Model.RequestInfo
{

    public class AlmRequestContentInfo
    {
        public string siteId { get; set; }
        /// <summary>
        /// Not set in a constructor, so it stays null until a caller assigns a list.
        /// </summary>
        public List<Registration> registrations { get; set; }
    }

    public class Registration
    {
        public string customerReqId { get; set; }
        public bool registerForSelf { get; set; }
        public string lifeCycleStatus { get; set; }
        /// <summary>
        /// Dates are plain strings here, so no format is checked or parsed by this model.
        /// </summary>
        public string manufacturingDate { get; set; }
        public string installationDate { get; set; }
        public string customerAssetDescription { get; set; }
        public string notes { get; set; }
        public string assetName { get; set; }
        public UserRoles userRoles { get; set; }
        public ProductDetails productDetails { get; set; }
        public ParentAsset parentAsset { get; set; }
    }

    public class UserRoles
    {
        public string onBehalfOfContact { get; set; }
        public string userAccountPublisher { get; set; }
        public string userRole { get; set; }
        public string roleStatus { get; set; }
        public string userFedId { get; set; }
    }

    public class ProductDetails
    {
        public string commercialReference { get; set; }
        public string serialNumber { get; set; }
    }
}
