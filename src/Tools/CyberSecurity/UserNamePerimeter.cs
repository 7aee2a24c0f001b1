/*
 * Bundles the user name checks: a blacklist regex that matches when any forbidden character
 * appears, a whitelist regex requiring every character to lie in U+0000 to U+007E, two integer
 * length bounds, and a regex that matches a trailing period.
 */
namespace Tools.CyberSecurity
{
    using System.Text.RegularExpressions;

    public class UserNamePerimeter
    {
        public UserNamePerimeter(int minimumCharacterLength, int maximumCharacterlength)
        {
            this.MinimumCharacterRegex = minimumCharacterLength;
            this.MaximumCharacterRegex = maximumCharacterlength;
        }

        public Regex BlackListRegex { get; set; } = new Regex(@"[[\]:;|=+*?<>/\,\u0020\u0022\u005C\u005B]");

        public Regex WhiteListRegex { get; set; } = new Regex(@"^[\u0000-\u007E]+$");

        public int MinimumCharacterRegex { get; set; }

        public int MaximumCharacterRegex { get; set; }

        public Regex PeriodCharacterRegex { get; set; } = new Regex(@"[.]$");
    }
}
