namespace CommonDtmInterfaces
{
    /// <summary>
    /// A device parameters manager brick that stages visibility changes before applying them.
    /// </summary>
    public interface IDtmParameterManagerBrickV2 : IDtmParameterManagerBrick
    {
        bool HasPendingVisibilityChanges { get; }
    }
}
