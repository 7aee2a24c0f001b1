namespace GUILibraryInterfaces.DataObjects.FlatGridModel
{
    /// <summary>Whether the user may resize a column.</summary>
    public enum Resizable
    {
        NotSet,
        True,
        False
    }
}
