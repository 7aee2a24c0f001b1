/*
 * Pairs an untyped publisher value, declared as object, with a MarketSegment code and label.
 */
namespace CommonWebApiLibrary.Model.ResponseInfo
{

    public class AccountDetails
    {
        public object accountPublisher { get; set; }
        public MarketSegment marketSegment { get; set; }
    }
}
