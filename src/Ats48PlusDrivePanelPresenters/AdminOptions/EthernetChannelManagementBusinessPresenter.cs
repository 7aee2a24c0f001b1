using ArchitectureLayer.SecureCommunication;
using CommonDtmPresenter.AdminTab;
using CommonParameterTemplates;
using RENLAVO.SysDev.Architecture;

namespace Ats48PlusDrivePanelPresenters.AdminOptions;

/// <summary>
/// Represents the business presenter for managing Ethernet channels in the admin options.
/// </summary>
public class EthernetChannelManagementBusinessPresenter : AdminUserManagementBusinessPresenter
{
    /// <summary>
    /// Gets the path of the security policy parameter.
    /// </summary>
    /// <value>
    /// The path of the security policy parameter.
    /// </value>
    protected override string SecurityPolicyParameterPath => "MDL#DeviceParameters|CFG#SecurityPolicyConfiguration|PRM#SecurityPolicyPrmOption";

    /// <summary>
    /// Gets the slot identifier.
    /// </summary>
    /// <value>
    ///     The slot identifier.
    /// </value>
    protected override SlotId SlotId => SlotId.MBTCP;

    /// <summary>
    /// Determines whether security is applied for the active channel.
    /// </summary>
    /// <returns>True if security is applied for the active channel; otherwise, false.</returns>
    protected override bool IsSecurityAppliedForActiveChannel()
    {
        // Both conditions must hold: the active channel string is exactly "MBTCP", and the current
        // security parameter is tied to the MBTCP slot. Either one alone gives false.
        return AdminTabUtility.GetActiveChannel(SystemDeviceBrick.ProtocolsManager).Equals("MBTCP") && SecurityParameter.SlotId == SlotId;
    }
}
