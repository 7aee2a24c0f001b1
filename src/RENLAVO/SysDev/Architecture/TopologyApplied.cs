namespace RENLAVO.SysDev.Architecture
{
    /// <summary>Tells that the system device has applied a new topology of devices.</summary>
    public delegate void TopologyApplied();
}
