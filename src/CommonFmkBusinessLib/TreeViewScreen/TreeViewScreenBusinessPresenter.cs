using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using CommonFmkBusinessLib.TreeViewScreen.Model;
using GUILibraryInterfaces.UIPresenter;
using GUIManager.Architecture;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;

namespace CommonFmkBusinessLib.TreeViewScreen
{
    /// <summary>
    /// The business side of a tree-view screen (a tree of nodes, each opening a tab or a panel in
    /// one of several representations). Its panel's configuration lists the supported devices or
    /// modules and, under each, the setting entries that the settings loaders read by key
    /// (RootConfigName plus a section, for example "Monitoring.Tabs"):
    /// &lt;Module id="..."&gt;&lt;Setting key="Monitoring.Tabs" id="..." value="..." /&gt;...&lt;/Module&gt;;
    /// a link entry may also list the node's representations, separated by commas
    /// (representations="Grid,Sketch"). Which sections a screen loads is up to its subclass.
    /// </summary>
    public abstract class TreeViewScreenBusinessPresenter : FunctionalBusinessPresenter
    {
        /// <summary>The info id that asks the settings of one device or module (the first argument).</summary>
        public const string PanelConfigurationInfoId = "TreeViewScreenPanelConfiguration";

        /// <summary>The action that unloads the settings of one device or module (the argument).</summary>
        public const string UnloadPanelConfigurationActionId = "UnloadPanelConfiguration";

        private readonly Dictionary<string, XmlElement> modules = new Dictionary<string, XmlElement>();

        /// <summary>The start of every settings key, for example "Commissioning.".</summary>
        protected string RootConfigName { get; set; } = string.Empty;

        /// <summary>The devices or modules the configuration lists, in its order.</summary>
        protected IList<string> SupportedDevicesAndModules { get; } = new List<string>();

        /// <summary>The settings of each device or module that is loaded.</summary>
        protected IDictionary<string, TreeViewPanelConfiguration> TreeViewPanelConfigurations { get; } = new Dictionary<string, TreeViewPanelConfiguration>();

        /// <summary>Reads the panel's configuration and loads the settings of every device or module it lists.</summary>
        public override bool InitializePresenter(string id)
        {
            base.InitializePresenter(id);
            string configuration = kernel?.ElementsProvider.GetElements<GUIManagerBrick>()
                .Select(guiManager => guiManager.GetPanelData(id)).FirstOrDefault(panelData => panelData != null)?.Configuration;
            ReadConfiguration(configuration);
            LoadPanelConfigurations();
            return true;
        }

        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            if (request is GetInfoRqst getInfo && getInfo.InfoId == PanelConfigurationInfoId)
            {
                return new GetInfoRsp(panelId)
                {
                    InfoId = getInfo.InfoId,
                    Value = GetPanelConfiguration(getInfo.arguments?.FirstOrDefault() as string)
                };
            }
            if (request is PerformActionRqst action && action.ActionId == UnloadPanelConfigurationActionId)
            {
                UnloadPanelConfigurations(action.Arguments as string);
                return new PerformActionRsp(panelId) { ActionId = action.ActionId, Success = true };
            }
            return base.TreatCurrentRequest(request);
        }

        /// <summary>
        /// The settings of a supported device or module, loaded again when they were unloaded;
        /// null for one the configuration does not list.
        /// </summary>
        protected TreeViewScreenPanelConfiguration GetPanelConfiguration(string supportedDevicesAndModule)
        {
            if (supportedDevicesAndModule == null || !SupportedDevicesAndModules.Contains(supportedDevicesAndModule))
                return null;
            if (!TreeViewPanelConfigurations.ContainsKey(supportedDevicesAndModule))
            {
                TreeViewPanelConfigurations[supportedDevicesAndModule] = new TreeViewPanelConfiguration(supportedDevicesAndModule);
                LoadPanelConfigurations(supportedDevicesAndModule);
            }
            return TreeViewPanelConfigurations[supportedDevicesAndModule].TreeViewScreenPanelConfiguration;
        }

        /// <summary>Loads the settings of every device or module that has an entry.</summary>
        protected abstract void LoadPanelConfigurations();

        /// <summary>Loads the settings of one device or module that has an entry.</summary>
        protected abstract void LoadPanelConfigurations(string supportedDevicesAndModule);

        /// <summary>Unloads the settings of one device or module and removes its entry.</summary>
        protected abstract void UnloadPanelConfigurations(string supportedDevicesAndModule);

        #region Settings loaders

        /// <summary>The ids of the representations, in the configuration's order.</summary>
        protected IList<string> GetRepresentationSettings(string key, string supportedDevicesAndModule)
        {
            return GetEntries(key, supportedDevicesAndModule).Select(entry => entry.GetAttribute("id")).ToList();
        }

        /// <summary>Tab id to tab label.</summary>
        protected IDictionary<string, string> GetTabSettings(string key, string supportedDevicesAndModule)
        {
            return GetValues(key, supportedDevicesAndModule);
        }

        /// <summary>Tree node to style.</summary>
        protected IDictionary<string, string> GetStyleSettings(string key, string supportedDevicesAndModule)
        {
            return GetValues(key, supportedDevicesAndModule);
        }

        /// <summary>Tree node to the tab it opens.</summary>
        protected IDictionary<string, string> GetTreeViewStructureTabLinks(string key, string supportedDevicesAndModule)
        {
            return GetValues(key, supportedDevicesAndModule);
        }

        /// <summary>Filter id to value.</summary>
        protected IDictionary<string, string> GetFilterSettings(string key, string supportedDevicesAndModule)
        {
            return GetValues(key, supportedDevicesAndModule);
        }

        /// <summary>Tree node to the panel it links to; nodeRepresentations gets the representations each node lists.</summary>
        protected IDictionary<string, string> GetLinkSettings(string key, string supportedDevicesAndModule, out IDictionary<string, IList<string>> nodeRepresentations)
        {
            nodeRepresentations = new Dictionary<string, IList<string>>();
            foreach (XmlElement entry in GetEntries(key, supportedDevicesAndModule))
            {
                nodeRepresentations[entry.GetAttribute("id")] = entry.GetAttribute("representations")
                    .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(representation => representation.Trim()).ToList();
            }
            return GetValues(key, supportedDevicesAndModule);
        }

        private IDictionary<string, string> GetValues(string key, string supportedDevicesAndModule)
        {
            var values = new Dictionary<string, string>();
            foreach (XmlElement entry in GetEntries(key, supportedDevicesAndModule))
                values[entry.GetAttribute("id")] = entry.GetAttribute("value");
            return values;
        }

        private IEnumerable<XmlElement> GetEntries(string key, string supportedDevicesAndModule)
        {
            XmlElement module;
            if (supportedDevicesAndModule == null || !modules.TryGetValue(supportedDevicesAndModule, out module))
                return Enumerable.Empty<XmlElement>();
            return module.ChildNodes.OfType<XmlElement>().Where(entry => entry.Name == "Setting" && entry.GetAttribute("key") == key);
        }

        private void ReadConfiguration(string configuration)
        {
            if (string.IsNullOrEmpty(configuration))
                return;
            var document = new XmlDocument();
            document.LoadXml("<Configuration>" + configuration + "</Configuration>");
            foreach (XmlElement module in document.GetElementsByTagName("Module"))
            {
                string id = module.GetAttribute("id");
                if (id.Length == 0 || modules.ContainsKey(id))
                    continue;
                modules[id] = module;
                SupportedDevicesAndModules.Add(id);
                TreeViewPanelConfigurations[id] = new TreeViewPanelConfiguration(id);
            }
        }

        #endregion
    }
}
