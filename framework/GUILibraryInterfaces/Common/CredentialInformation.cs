using System.Security;

namespace GUILibraryInterfaces.Common
{
    /// <summary>The user name and password a login dialog shows or returns, with the last login error.</summary>
    public class CredentialInformation
    {
        public string UserName { get; set; }

        public SecureString Password { get; set; }

        public SecureString NewPassword { get; set; }

        public string ErrorInfo { get; set; }
    }
}
