using System;
using System.Collections.Generic;
using System.Data;

namespace GUILibraryInterfaces.DataObjects.FlatGridModel
{
    /// <summary>What a flat grid panel shows: its general look, its columns and its rows.</summary>
    [Serializable]
    public class FlatGridSetting
    {
        public GridGeneralSetting GeneralSetting { get; set; }

        /// <summary>The columns; each names by its Label the column of GridData it shows.</summary>
        public IList<ColumnSetting> ColumnsSettings { get; set; }

        public DataTable GridData { get; set; }

        /// <summary>The items of the grid's context menu.</summary>
        public IList<string> ContextMenuSettings { get; set; }

        /// <summary>The rows the last change concerns.</summary>
        public RowFilter Filter { get; set; }
    }
}
