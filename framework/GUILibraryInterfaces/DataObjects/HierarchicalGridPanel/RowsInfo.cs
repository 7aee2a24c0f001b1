using System;
using System.Collections.Generic;
using GUILibraryInterfaces.DataObjects.ExtPSGridGrouplingModel;

namespace GUILibraryInterfaces.DataObjects.HierarchicalGridPanel
{
    /// <summary>The rows of one group of a hierarchical grid, in display order.</summary>
    [Serializable]
    public class RowsInfo : List<RowInfo>
    {
    }
}
