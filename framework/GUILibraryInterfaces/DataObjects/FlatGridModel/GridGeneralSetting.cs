using System;

namespace GUILibraryInterfaces.DataObjects.FlatGridModel
{
    /// <summary>The settings of a flat grid as a whole.</summary>
    [Serializable]
    public class GridGeneralSetting
    {
        /// <summary>Whether several rows may be selected at once.</summary>
        public bool MultiSelection { get; set; }

        public bool RowHeadersVisible { get; set; }

        /// <summary>Whether no cell of the grid may be edited.</summary>
        public bool ReadOnly { get; set; }

        public int SelectionMode { get; set; }

        public string DefaultBackColor { get; set; }

        public string DefaultForeColor { get; set; }

        public string DefaultSelectionBackColor { get; set; }

        public string DefaultSelectionForeColor { get; set; }

        public string DefaultFontFamily { get; set; }

        public ushort DefaultFontSize { get; set; }

        public string ColHeaderBackColor { get; set; }

        public string ColHeaderForeColor { get; set; }

        public string ColHeaderFontFamily { get; set; }

        public ushort ColHeaderFontSize { get; set; }

        public FontStyle ColHeaderFontStyle { get; set; }

        public string AlternateBackColor { get; set; }

        /// <summary>The data source whose rows fill the grid.</summary>
        public string OptimizedRootDataSourceId { get; set; }
    }
}
