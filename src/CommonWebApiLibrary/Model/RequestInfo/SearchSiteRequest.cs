/*
 * Carries a single field, the site name to search for.
 */
namespace CommonWebApiLibrary.Model.RequestInfo
{

    public class SearchSiteRequest
    {
        public string siteName { get; set; }

    }
}
