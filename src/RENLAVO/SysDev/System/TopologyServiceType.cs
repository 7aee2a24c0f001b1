namespace RENLAVO.SysDev.System
{
    /// <summary>The notices the system device gives the TopologyService while it applies a topology.</summary>
    public enum TopologyServiceType
    {
        None,
        BeforeTopologyUpdate,
        AfterTopologyUpdate
    }
}
