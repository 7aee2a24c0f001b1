using CommonFmkBusinessLib.TreeViewScreen;
using CommonFmkBusinessLib.TreeViewScreen.Model;

namespace GUIDeviceLibrary.TreeViewScreen
{
    /// <summary>
    /// The business side of the parameter list screen: a tree-view screen whose settings keys start
    /// with "ParameterList." (ParameterList.Tabs, ParameterList.Links, ...).
    /// </summary>
    public class ParameterListBusinessPresenter : TreeViewScreenBusinessPresenter
    {
        public override bool InitializePresenter(string id)
        {
            panelId = id;
            RootConfigName = "ParameterList.";
            return base.InitializePresenter(id);
        }

        protected override void LoadPanelConfigurations()
        {
            foreach (string supportedDevicesAndModule in SupportedDevicesAndModules)
                LoadPanelConfigurations(supportedDevicesAndModule);
        }

        protected override void LoadPanelConfigurations(string supportedDevicesAndModule)
        {
            TreeViewPanelConfiguration entry;
            if (!TreeViewPanelConfigurations.TryGetValue(supportedDevicesAndModule, out entry))
                return;
            TreeViewScreenPanelConfiguration configuration = entry.TreeViewScreenPanelConfiguration;
            configuration.RepresentationsSettings = GetRepresentationSettings(RootConfigName + "Representations", supportedDevicesAndModule);
            configuration.TabSettings = GetTabSettings(RootConfigName + "Tabs", supportedDevicesAndModule);
            configuration.TreeViewStylesSettings = GetStyleSettings(RootConfigName + "TreeViewStyles", supportedDevicesAndModule);
            configuration.TreeViewStructureTabLinks = GetTreeViewStructureTabLinks(RootConfigName + "TreeViewStructureTabLinks", supportedDevicesAndModule);
            System.Collections.Generic.IDictionary<string, System.Collections.Generic.IList<string>> nodeRepresentations;
            configuration.LinksSettings = GetLinkSettings(RootConfigName + "Links", supportedDevicesAndModule, out nodeRepresentations);
            configuration.NodesRepresentationAvailabilities = nodeRepresentations;
            configuration.FilterSettings = GetFilterSettings(RootConfigName + "Filters", supportedDevicesAndModule);
        }

        protected override void UnloadPanelConfigurations(string supportedDevicesAndModule)
        {
            TreeViewPanelConfigurations.Remove(supportedDevicesAndModule);
        }
    }
}
