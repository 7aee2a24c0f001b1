using System;
using System.Collections.Generic;

namespace GUILibraryInterfaces.DataObjects.ExtPSGridGrouplingModel
{
    /// <summary>One grid row: the parameter it shows (its path is the row id) and its cells.</summary>
    [Serializable]
    public class RowInfo
    {
        public string ParameterPath { get; set; }

        public List<CellElementInfo> CellElements { get; set; } = new List<CellElementInfo>();
    }
}
