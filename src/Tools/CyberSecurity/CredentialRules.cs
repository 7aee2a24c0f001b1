/*
 * Mutable settings bag for a user's password and PIN rules. ApplyPolicy starts as
 * ApplyPolicy.PasswordPolicy, and every other member starts at its type default (zero, false or
 * null).
 */
namespace Tools.CyberSecurity
{
    public class CredentialRules
    {
        public ApplyPolicy ApplyPolicy { get; set; } = ApplyPolicy.PasswordPolicy;

        public PolicyMode PolicyMode { get; set; }

        /// <summary>
        /// These counts and lengths are bytes, so each lies between 0 and 255.
        /// </summary>
        public byte PasswordHistory { get; set; }

        public byte SpecialCharacter { get; set; }

        public byte NumericCharacters { get; set; }

        public byte AlphaCharacters { get; set; }

        public byte MinimumLength { get; set; }

        public byte PinActivated { get; set; }

        public PolicyMode PinPolicyMode { get; set; }

        public byte PinMinimumNumericCharacter { get; set; }

        public bool PasswordResetRequested { get; set; }

        public bool DefaultPasswordUsed { get; set; }

        public UserRole UserRole { get; set; }

        public string UserName { get; set; }
    }
}
