namespace CommonDtmInterfaces
{
    /// <summary>
    /// Follows the topology of the DTM and its modification.
    /// </summary>
    public interface IDtmTopologyHandler : IHandler
    {
        bool IsModifyTopologyInProgress { get; }
    }
}
