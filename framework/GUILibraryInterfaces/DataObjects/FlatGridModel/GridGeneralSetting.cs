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
    }
}
