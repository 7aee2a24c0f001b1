using System.Security;

namespace CommonDtmShared.AdminTab
{
    /// <summary>
    /// What the PIN dialogs exchange with the PIN services: the user (name and id), the current and new PINs
    /// (kept as secure strings) and the error the last attempt gave, empty when none.
    /// </summary>
    public class PinManagementData
    {
        public string UserName { get; set; }

        public ushort UserId { get; set; }

        public SecureString CurrentPin { get; set; }

        public SecureString NewPin { get; set; }

        public string ErrorDescription { get; set; }
    }
}
