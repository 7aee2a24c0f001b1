namespace CommonDtmPresenter.Diag
{
    /// <summary>The Modbus TCP diagnostics page: the Ethernet diagnostics of the Modbus TCP server.</summary>
    public class ModbusTCPPresenter : AdvancedGenericEthernetPresenter
    {
    }
}
