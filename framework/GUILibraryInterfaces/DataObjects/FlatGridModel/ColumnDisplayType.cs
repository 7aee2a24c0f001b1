namespace GUILibraryInterfaces.DataObjects.FlatGridModel
{
    /// <summary>How the cells of a flat grid column show their value.</summary>
    public enum ColumnDisplayType
    {
        Text,
        Classic,
        CheckBox,
        Image,
        /// <summary>The check box display under its other name.</summary>
        Check = CheckBox
    }
}
