/*
 * Carries header and body banner text, raw API response strings and flags. NoActionRequired starts
 * true, while every other flag starts false.
 */
namespace Tools.CyberSecurity
{
    public class SystemUseNotificationDataModel
    {
        public bool NoActionRequired { get; set; } = true;

        public string BannerPolicyHeaderContent { get; set; }

        public string BannerPolicyBodyContent { get; set; }

        public string HeaderAPIResponse { get; set; }

        public string BodyAPIResponse { get; set; }

        public bool IsDefaultHeaderBannerPolicy { get; set; }

        public bool IsDefaultBodyBannerPolicy { get; set; }

        public bool IsUTFHeaderContent { get; set; }

        public bool IsUTFBodyContent { get; set; }
    }
}
