using System;

namespace GUILibraryInterfaces.DataObjects.ExtPSGridGrouplingModel
{
    /// <summary>One cell of a grid row: its column, the text it shows and the value it edits.</summary>
    [Serializable]
    public class CellElementInfo
    {
        public string ColumnId { get; set; }

        public string DisplayedValue { get; set; }

        public string EditModeValue { get; set; }

        public bool ReadOnly { get; set; }

        /// <summary>Whether the row of the cell is hidden (its parameter is hidden).</summary>
        public bool HideRow { get; set; }
    }
}
