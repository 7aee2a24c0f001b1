using System.Collections.Generic;

namespace CommonFmkBusinessLib.TreeViewScreen.Model
{
    /// <summary>
    /// The settings of a tree-view screen for one device or module, each read from the entries
    /// of the panel's configuration under one key: the representations offered (ids in order),
    /// the tabs (id to label), the tree nodes' styles (node to style), the tab each tree node
    /// opens (node to tab), the panel each node links to (node to panel), the representations
    /// each node offers, and the filters (id to value). Each starts empty.
    /// </summary>
    public class TreeViewScreenPanelConfiguration
    {
        public IList<string> RepresentationsSettings { get; set; } = new List<string>();

        public IDictionary<string, string> TabSettings { get; set; } = new Dictionary<string, string>();

        public IDictionary<string, string> TreeViewStylesSettings { get; set; } = new Dictionary<string, string>();

        public IDictionary<string, string> TreeViewStructureTabLinks { get; set; } = new Dictionary<string, string>();

        public IDictionary<string, string> LinksSettings { get; set; } = new Dictionary<string, string>();

        public IDictionary<string, IList<string>> NodesRepresentationAvailabilities { get; set; } = new Dictionary<string, IList<string>>();

        public IDictionary<string, string> FilterSettings { get; set; } = new Dictionary<string, string>();
    }
}
