using System;

namespace GUILibraryInterfaces.DataObjects.FlatGridModel
{
    /// <summary>One column of a flat grid: the data column of that Label, where and how it shows.</summary>
    [Serializable]
    public class ColumnSetting
    {
        public string Label { get; set; }

        /// <summary>The position of the column on screen, from 0.</summary>
        public int ColIndex { get; set; }

        public bool ReadOnly { get; set; }

        public bool Visible { get; set; } = true;

        public Resizable Resizeable { get; set; }

        public bool IsSortable { get; set; }

        /// <summary>How the cells of the column show their value (text, check box, image).</summary>
        public ColumnDisplayType ColumnDisplayType { get; set; }

        public AutoSizeMode AutoSizeMode { get; set; }

        /// <summary>The share of the grid's width the column takes when it fills the grid.</summary>
        public int FillWeight { get; set; }
    }
}
