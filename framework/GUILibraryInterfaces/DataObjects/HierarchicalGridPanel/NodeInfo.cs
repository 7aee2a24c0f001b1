using System;

namespace GUILibraryInterfaces.DataObjects.HierarchicalGridPanel
{
    /// <summary>A group of a hierarchical grid, the same group when the id is the same.</summary>
    [Serializable]
    public class NodeInfo
    {
        public NodeInfo(string id, string label)
        {
            Id = id;
            Label = label;
        }

        public string Id { get; }

        public string Label { get; set; }

        public override bool Equals(object obj) => obj is NodeInfo node && node.Id == Id;

        public override int GetHashCode() => Id?.GetHashCode() ?? 0;
    }
}
