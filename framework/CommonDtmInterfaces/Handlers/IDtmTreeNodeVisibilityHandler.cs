namespace CommonDtmInterfaces.Handlers
{
    /// <summary>
    /// Shows or hides the tree nodes of the selected application or macro setting.
    /// </summary>
    public interface IDtmTreeNodeVisibilityHandler : IHandler
    {
        void UpdateTreeviewNodesStatus(string selectedMacroConfig);
    }
}
