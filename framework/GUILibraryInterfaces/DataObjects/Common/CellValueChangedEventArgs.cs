using System;

namespace GUILibraryInterfaces.DataObjects.Common
{
    /// <summary>
    /// A new value of one grid cell (row id = the parameter path, column id such as "CurrentValue"),
    /// sent by a grid's business presenter to its panel. For a read-only change, Value is the
    /// read-only flag.
    /// </summary>
    [Serializable]
    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(string rowId, string columnId, object value, object displayedValue, bool refresh)
        {
            RowId = rowId;
            ColumnId = columnId;
            Value = value;
            DisplayedValue = displayedValue;
            Refresh = refresh;
        }

        public string RowId { get; }

        public string ColumnId { get; }

        /// <summary>The value the cell edits.</summary>
        public object Value { get; }

        /// <summary>The text the cell shows.</summary>
        public object DisplayedValue { get; }

        /// <summary>Whether the cell is repainted at once.</summary>
        public bool Refresh { get; }
    }
}
