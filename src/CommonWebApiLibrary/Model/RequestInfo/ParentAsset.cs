/*
 * Plain request-model classes with public settable properties: a parent asset carrying product
 * details, and a GPS latitude/longitude pair.
 */
namespace CommonWebApiLibrary.Model.RequestInfo
{
    public class ParentAsset
    {

        public ProductDetails productDetails { get; set; }
    }

    public class Gps
    {
        public double latitude { get; set; }
        public double longitude { get; set; }
    }
}
