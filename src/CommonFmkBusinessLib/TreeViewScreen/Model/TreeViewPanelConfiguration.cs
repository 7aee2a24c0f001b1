namespace CommonFmkBusinessLib.TreeViewScreen.Model
{
    /// <summary>What a tree-view screen knows of one supported device or module.</summary>
    public class TreeViewPanelConfiguration
    {
        public TreeViewPanelConfiguration(string deviceAndModule)
        {
            DeviceAndModule = deviceAndModule;
        }

        public string DeviceAndModule { get; }

        public TreeViewScreenPanelConfiguration TreeViewScreenPanelConfiguration { get; } = new TreeViewScreenPanelConfiguration();
    }
}
