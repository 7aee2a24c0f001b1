/*
 * Login data holder that keeps the password as a SecureString rather than a plain string.
 */
namespace Tools.CyberSecurity
{
    using System.Security;

    public class SecurityPolicy
    {
        public string LoginId{ get; set; }
        public SecureString Password { get; set; }
        public ProfileType ProfileType { get; set; }
        public ushort IterationCount { get; set; }
    }
}
