using System.Collections.Generic;

namespace CommonFmkHmiLib.Controls.ExtPSGridGrouping.UIModel
{
    /// <summary>Column ids of the grid, in the order they are shown.</summary>
    public class ColumnDescriptorCollection : List<string>
    {
    }
}
