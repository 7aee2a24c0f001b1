/*
 * Per-user account record with role and state flags. The password and PIN are held as SecureString
 * values, which this class only stores.
 */
namespace Tools.CyberSecurity
{
    using System.Security;
  
    public class UserDetails
    {
        public ushort UserId { get; set; }

        public string UserLogin { get; set; }

        public UserRole UserRole { get; set; }

        public bool PasswordChangeRequired { get; set; }

        public bool DefaultPassword { get; set; }

        public SecureString Password { get; set; }

        public SecureString Pin { get; set; }

        public bool IsUserLocked { get; set; }

        public bool IsSessionLocked { get; set; }

    }
}
