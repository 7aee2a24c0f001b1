namespace GUILibraryInterfaces.DataObjects.FlatGridModel
{
    /// <summary>How an image lies in its cell.</summary>
    public enum ImageLayout
    {
        None,
        Tile,
        Center,
        Stretch,
        Zoom
    }
}
