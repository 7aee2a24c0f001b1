// Stand-in for Syncfusion.Windows.Forms.Grid.GridControlBase and its model (a paid control library
// that cannot be had): the control that draws the cells through their renderers.
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Grid
{
    public class GridModelOptions
    {
        /// <summary>Whether the grid prints in black and white.</summary>
        public bool BlackWhite { get; set; }
    }

    public class GridModel
    {
        public GridModelOptions Properties { get; } = new GridModelOptions();
    }

    public class GridControlBase : Control
    {
        /// <summary>Whether right-aligned text is measured and drawn left-aligned in its place.</summary>
        public static bool UseGdiPlusRightAlignedTextWorkaround { get; set; } = true;

        public GridModel Model { get; } = new GridModel();

        /// <summary>Whether the grid is being printed.</summary>
        public bool PrintingMode { get; set; }

        /// <summary>Whether the grid lays out right to left, its own setting or its parent's.</summary>
        public bool IsRightToLeft()
        {
            for (Control control = this; control != null; control = control.Parent)
            {
                if (control.RightToLeft != RightToLeft.Inherit)
                    return control.RightToLeft == RightToLeft.Yes;
            }
            return false;
        }
    }
}
