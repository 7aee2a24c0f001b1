using System.Security;
using Tools.CyberSecurity;

namespace ArchitectureLayer.SecureCommunication
{
    /// <summary>
    /// What the DTM knows of the secure communication of one slot: whether security is enabled
    /// and the credential rules that apply to its passwords.
    /// </summary>
    public class LoginCredentialInfo
    {
        /// <summary>Security state of a slot or channel, as devices and policies report it; None is the default.</summary>
        public enum SecurityState
        {
            None = 0,
            Disabled,
            Enabled,
            NotApplicable,
            Optional,
            Required,
            Secure,
            ON,
            ENHANCED,
            NOT_SUPPORTED,
            SECURED_CHANNEL,
            UNSECURED_CHANNEL,
            NoSavedProfile,
            SecurityStateOn,
            SecurityStateNotAvailable
        }

        public LoginCredentialInfo(SlotId slotId)
        {
            SlotId = slotId;
            LoginCredentialRules = new CredentialRules();
        }

        public SlotId SlotId { get; private set; }

        public SecurityState SecurityEnabled { get; set; }

        public CredentialRules LoginCredentialRules { get; set; }

        /// <summary>The device channel that the slot's secure requests go to.</summary>
        public class ChannelDescription
        {
            /// <summary>All channels (0xFFFFFFFF) until the device reports the slot's channel.</summary>
            public uint ChannelId { get; set; } = 0xFFFFFFFF;
        }

        public ChannelDescription ChannelInfo { get; } = new ChannelDescription();

        public string LoginId { get; set; }

        public SecureString Password { get; private set; }

        /// <summary>The password that a password change asks for, until ApplyPassword makes it the password.</summary>
        public SecureString NewPassword { get; private set; }

        /// <summary>The security code name of the last refused login or password change; empty when none.</summary>
        public string ErrorDescription { get; set; } = string.Empty;

        public void SetPassword(SecureString password)
        {
            Password = password;
        }

        public void SetNewPassword(SecureString newPassword)
        {
            NewPassword = newPassword;
        }

        /// <summary>After a password change the device accepted: the new password becomes the password.</summary>
        public void ApplyPassword()
        {
            Password = NewPassword;
            NewPassword = null;
        }

        /// <summary>Forgets the passwords (after a refused login or a logout), so that they are asked again.</summary>
        public void ResetPassword()
        {
            Password = null;
            NewPassword = null;
        }

        /// <summary>Whether a login name and a password are known to log in with.</summary>
        public bool HasValidCredentials()
        {
            return !string.IsNullOrEmpty(LoginId) && Password != null && Password.Length > 0;
        }
    }
}
