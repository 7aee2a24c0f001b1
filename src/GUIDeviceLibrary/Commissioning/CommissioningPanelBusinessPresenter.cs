/*
 * Specializes the tree-view screen presenter for commissioning by prefixing every configuration
 * section name with "Commissioning.". InitializePresenter stores the panel id and sets that prefix
 * before calling the base initialization, and it returns true whatever the base returns. The load
 * overloads only fill entries already present in TreeViewPanelConfigurations with representation,
 * tab, structure-link and link settings and node representation availabilities. The single-key
 * overload also loads styles and filters. UnloadPanelConfigurations empties those collections and
 * then drops the key.
 */
using System.Collections.Generic;
using KernelInterfaces.Techno;
using GUIManager.Common;
using GUIManager.Architecture;
using CommonFmkBusinessLib.TreeViewScreen;
using ParametersManager.Valorizations.Model;

namespace GUIDeviceLibrary.Commissioning
{
    using GUIDeviceLibrary.Properties;

    /// <summary>
    /// Customised PanelBusiness class for Commissioning
    /// </summary>
    public class CommissioningPanelBusinessPresenter : TreeViewScreenBusinessPresenter
    {
        /// <summary>
        ///Get the Panel configuration and initialize the business presenter corresponding to the panel Id is called. 
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public override bool InitializePresenter(string id)
        {
            ////Set the Panel id by retrieving the panel configuration using the panel id.
            this.panelId = id;

            ////Load RootConfigName
            this.RootConfigName = "Commissioning.";

            ////Get the base initialize presenter. TreeViewScreenBusinessPresenter.
            base.InitializePresenter(this.panelId);
            
            ////Return true.
            return true;
        }

        /// <summary>
        /// Method to handle incoming requests addressed to business when the id 
        /// of the request can't be treated in the whole graph.
        /// </summary>
        /// <param name="request">The UI request message to handle.</param>
        /// <returns>The response.</returns>
        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            // No commissioning-specific requests are handled here; every request is left to the
            // tree-view base.
            UiResponseMessage returnMessage = base.TreatCurrentRequest(request);
            return returnMessage;
        }

        /// <summary>
        /// Loads the panel configurations.
        /// </summary>
        protected override void LoadPanelConfigurations()
        {
            // Keys missing from TreeViewPanelConfigurations are skipped, so their entries have to
            // exist before this runs; this overload does not touch style or filter settings.
            foreach (string supportedDeviceAndModule in this.SupportedDevicesAndModules)
            {
                ////Check existence of given device module pair exists in configured module dictionary
                if (this.TreeViewPanelConfigurations.ContainsKey(supportedDeviceAndModule))
                {
                    // Each section name is the prefix plus a suffix; for example, "Commissioning."
                    // with "Representations" gives "Commissioning.Representations".
                    this.TreeViewPanelConfigurations[supportedDeviceAndModule].TreeViewScreenPanelConfiguration.RepresentationsSettings = this.GetRepresentationSettings(this.RootConfigName + "Representations", supportedDeviceAndModule);
                    this.TreeViewPanelConfigurations[supportedDeviceAndModule].TreeViewScreenPanelConfiguration.TabSettings = this.GetTabSettings(this.RootConfigName + "Tabs", supportedDeviceAndModule);
                    this.TreeViewPanelConfigurations[supportedDeviceAndModule].TreeViewScreenPanelConfiguration.TreeViewStructureTabLinks = this.GetTreeViewStructureTabLinks(this.RootConfigName + "TreeViewStructureTabLinks", supportedDeviceAndModule);
                    IDictionary<string, IList<string>> nodeRepresentations;
                    // GetLinkSettings also outputs the representation lists per node, which are
                    // stored alongside the links.
                    this.TreeViewPanelConfigurations[supportedDeviceAndModule].TreeViewScreenPanelConfiguration.LinksSettings = this.GetLinkSettings(this.RootConfigName + "Links", supportedDeviceAndModule, out nodeRepresentations);
                    this.TreeViewPanelConfigurations[supportedDeviceAndModule].TreeViewScreenPanelConfiguration.NodesRepresentationAvailabilities = nodeRepresentations;
                }
            }
        }

        /// <summary>
        /// Loads the panel configurations.
        /// </summary>
        protected override void LoadPanelConfigurations(string supportedDevicesAndModule)
        {
            // Unlike the looping overload, this one also loads tree-view styles and filters for
            // the key.
            if (this.TreeViewPanelConfigurations.ContainsKey(supportedDevicesAndModule))
            {
                this.TreeViewPanelConfigurations[supportedDevicesAndModule].TreeViewScreenPanelConfiguration.RepresentationsSettings = this.GetRepresentationSettings(RootConfigName + "Representations", supportedDevicesAndModule);
                this.TreeViewPanelConfigurations[supportedDevicesAndModule].TreeViewScreenPanelConfiguration.TabSettings = this.GetTabSettings(RootConfigName + "Tabs", supportedDevicesAndModule);
                this.TreeViewPanelConfigurations[supportedDevicesAndModule].TreeViewScreenPanelConfiguration.TreeViewStylesSettings = this.GetStyleSettings(RootConfigName + "TreeViewStyles", supportedDevicesAndModule);
                this.TreeViewPanelConfigurations[supportedDevicesAndModule].TreeViewScreenPanelConfiguration.TreeViewStructureTabLinks = GetTreeViewStructureTabLinks(RootConfigName + "TreeViewStructureTabLinks", supportedDevicesAndModule);
                IDictionary<string, IList<string>> nodeRepresentations;
                this.TreeViewPanelConfigurations[supportedDevicesAndModule].TreeViewScreenPanelConfiguration.LinksSettings = GetLinkSettings(RootConfigName + "Links", supportedDevicesAndModule, out nodeRepresentations);
                this.TreeViewPanelConfigurations[supportedDevicesAndModule].TreeViewScreenPanelConfiguration.NodesRepresentationAvailabilities = nodeRepresentations;
                this.TreeViewPanelConfigurations[supportedDevicesAndModule].TreeViewScreenPanelConfiguration.FilterSettings = GetFilterSettings(RootConfigName + "Filters", supportedDevicesAndModule);
            }
        }

        /// <summary>
        /// Unloads the panel configurations.
        /// </summary>
        protected override void UnloadPanelConfigurations(string supportedDevicesAndModule)
        {
            // Unknown keys are ignored. Each collection is cleared in place before the entry is
            // removed, so any other holder of the same collection references sees them empty too.
            if (this.TreeViewPanelConfigurations.ContainsKey(supportedDevicesAndModule))
            {
                this.TreeViewPanelConfigurations[supportedDevicesAndModule].TreeViewScreenPanelConfiguration.RepresentationsSettings.Clear();
                this.TreeViewPanelConfigurations[supportedDevicesAndModule].TreeViewScreenPanelConfiguration.TabSettings.Clear();
                this.TreeViewPanelConfigurations[supportedDevicesAndModule].TreeViewScreenPanelConfiguration.TreeViewStylesSettings.Clear();
                this.TreeViewPanelConfigurations[supportedDevicesAndModule].TreeViewScreenPanelConfiguration.TreeViewStructureTabLinks.Clear();
                this.TreeViewPanelConfigurations[supportedDevicesAndModule].TreeViewScreenPanelConfiguration.LinksSettings.Clear();
                this.TreeViewPanelConfigurations[supportedDevicesAndModule].TreeViewScreenPanelConfiguration.NodesRepresentationAvailabilities.Clear();
                this.TreeViewPanelConfigurations[supportedDevicesAndModule].TreeViewScreenPanelConfiguration.FilterSettings.Clear();
                // Once removed, the key is skipped by both load overloads until an entry for it is
                // added again.
                this.TreeViewPanelConfigurations.Remove(supportedDevicesAndModule);
            }
        }
    }
}
