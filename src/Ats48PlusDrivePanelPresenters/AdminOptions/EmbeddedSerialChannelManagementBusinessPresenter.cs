using System.Linq;
using ArchitectureLayer.SecureCommunication;
using CommonDtmPresenter.AdminTab;
using CommonParameterTemplates;


namespace Ats48PlusDrivePanelPresenters.AdminOptions
{
    /// <summary>
    /// Represents a class for embedded serial channel management business presenter.
    /// Inherits from the AdminUserManagementBusinessPresenter class.
    /// </summary>
    public class EmbeddedSerialChannelManagementBusinessPresenter : AdminUserManagementBusinessPresenter
    {
        /// <summary>
        /// Gets the slot identifier.
        /// </summary>
        /// <value>
        ///     The slot identifier.
        /// </value>
        protected override SlotId SlotId => SlotId.MBSL;


        /// <summary>
        /// Determines whether security is applied for the active channel.
        /// </summary>
        /// <returns>True if security is applied for the active channel; otherwise, false.</returns>
        protected override bool IsSecurityAppliedForActiveChannel()
        {
            // Security is reported as applied only when the protocol manager's active channel is
            // exactly "MBSL" (case-sensitive Equals) and the security parameter belongs to this
            // slot as well.
            return AdminTabUtility.GetActiveChannel(SystemDeviceBrick.ProtocolsManager).Equals("MBSL") && SecurityParameter.SlotId == SlotId;
        }
    }
}
