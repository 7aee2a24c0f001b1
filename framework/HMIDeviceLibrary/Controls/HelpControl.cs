using System.Drawing;
using System.Windows.Forms;

namespace HMIDeviceLibrary.Controls
{
    /// <summary>The help text of a panel, wrapped in the width of the control.</summary>
    public class HelpControl : Label
    {
        public HelpControl()
        {
            AutoSize = false;
            ForeColor = Color.DimGray;
            TextAlign = ContentAlignment.TopLeft;
        }
    }
}
