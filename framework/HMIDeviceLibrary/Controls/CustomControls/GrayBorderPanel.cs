using System.Drawing;
using System.Windows.Forms;

namespace HMIDeviceLibrary.Controls.CustomControls
{
    /// <summary>A panel framed by a one-pixel gray border.</summary>
    public class GrayBorderPanel : Panel
    {
        public GrayBorderPanel()
        {
            ResizeRedraw = true;
            Padding = new Padding(1);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            ControlPaint.DrawBorder(e.Graphics, ClientRectangle, Color.LightGray, ButtonBorderStyle.Solid);
        }
    }
}
