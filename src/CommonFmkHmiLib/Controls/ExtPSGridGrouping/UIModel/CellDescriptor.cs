namespace CommonFmkHmiLib.Controls.ExtPSGridGrouping.UIModel
{
    /// <summary>A cell of the grid: the parameter of its row and its column.</summary>
    public class CellDescriptor
    {
        public CellDescriptor(string paramId, string columnId)
        {
            ParamId = paramId;
            ColumnId = columnId;
        }

        public string ParamId { get; }

        public string ColumnId { get; }
    }
}
