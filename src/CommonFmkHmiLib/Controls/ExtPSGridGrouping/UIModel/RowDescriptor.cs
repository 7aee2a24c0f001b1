namespace CommonFmkHmiLib.Controls.ExtPSGridGrouping.UIModel
{
    /// <summary>A row of the grid, named by the path of its parameter.</summary>
    public class RowDescriptor
    {
        public RowDescriptor(string rowId)
        {
            RowId = rowId;
        }

        public string RowId { get; }
    }
}
