namespace GUILibraryInterfaces.DataObjects.FlatGridModel
{
    /// <summary>How a column's width follows its content or the grid.</summary>
    public enum AutoSizeMode
    {
        NotSet = 0,
        None = 1,
        ColumnHeader = 2,
        AllCellsExceptHeader = 4,
        AllCells = 6,
        DisplayedCellsExceptHeader = 8,
        DisplayedCells = 10,
        Fill = 16
    }
}
