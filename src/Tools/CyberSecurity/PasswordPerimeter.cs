/*
 * Holds the regular expressions that test a candidate password: one per character class, one for
 * minimum length built from the constructor argument, and a whitelist of allowed characters.
 */
namespace Tools.CyberSecurity
{
    using System.Text.RegularExpressions;

    public class PasswordPerimeter
    {
        public PasswordPerimeter(int minimumCharacterLength)
        {
            // For 8 the pattern is ^.{8,}, which matches any text starting with at least eight
            // non-newline characters.
            this.MinimumCharacterRegex = new Regex("^.{" + minimumCharacterLength.ToString() + ",}");
        }

        public Regex SpecialCharacterRegex { get; set; } = new Regex(@".*?[!#$%&'()+,-./:;=?@\[\\\]^_~\s\u0022]+");

        public Regex NumericCharacterRegex { get; set; } = new Regex(@".*?[0-9]+");

        public Regex AlphabetCharacterRegex { get; set; } = new Regex(@"^.*?[a-zA-Z]+");

        public Regex MinimumCharacterRegex { get; set; }

        /// <summary>
        /// Anchored at both ends and quantified with +, so an empty string never matches.
        /// </summary>
        public Regex WhiteListRegex { get; set; } = new Regex(@"^[!#$%&'()+,-./:;=?@\[\\\]^_~\s\u00220-9a-zA-Z]+$");

    }
}
