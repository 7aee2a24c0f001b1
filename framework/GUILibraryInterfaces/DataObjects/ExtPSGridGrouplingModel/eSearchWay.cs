namespace GUILibraryInterfaces.DataObjects.ExtPSGridGrouplingModel
{
    /// <summary>Where a grid search starts and which way it goes.</summary>
    public enum eSearchWay
    {
        FromTop,
        FromSelected,
        SearchBackward
    }
}
