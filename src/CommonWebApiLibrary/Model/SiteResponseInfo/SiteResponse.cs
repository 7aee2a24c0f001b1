/*
 * Carries an instance id and a data object holding one site id.
 */
namespace CommonWebApiLibrary.Model.SiteResponseInfo
{
    public class SiteResponse
    {
        public string instanceId { get; set; }
        public Data data { get; set; }
    }

     public class Data
    {
        public string siteId { get; set; }
    }
}
