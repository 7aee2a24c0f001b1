using System.Collections.Generic;

namespace CommonFmkHmiLib.Controls.ExtPSGridGrouping.UIModel
{
    /// <summary>Cells of the grid, such as those the user selected.</summary>
    public class CellDescriptorCollection : List<CellDescriptor>
    {
    }
}
