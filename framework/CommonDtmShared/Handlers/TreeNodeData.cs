namespace CommonDtmShared.Handlers
{
    /// <summary>
    /// A node of the DTM's tree view: its name, the path of the boolean attribute that shows it,
    /// and whether it is shown.
    /// </summary>
    public class TreeNodeData
    {
        public string NodePath { get; set; }

        public string NodeName { get; set; }

        public bool IsVisible { get; set; }
    }
}
