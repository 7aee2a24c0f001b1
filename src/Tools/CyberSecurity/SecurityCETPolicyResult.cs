/*
 * Two nullable flags, so either can be left unset as null.
 */
namespace Tools.CyberSecurity
{
    public class SecurityCETPolicyResult
    {
        public bool? ConnectionAllowed { get; set; }

        public bool? LoginRequired { get; set; }
    }
}
