using System.Drawing;
using System.Windows.Forms;

namespace GUILibrary.Controls.WindowsForms.CollapsablePanel
{
    /// <summary>A panel whose single border is drawn in BorderColor.</summary>
    public class CustomPanel : Panel
    {
        private Color borderColor = SystemColors.ControlDark;

        public CustomPanel()
        {
            ResizeRedraw = true;
        }

        public Color BorderColor
        {
            get { return borderColor; }
            set { borderColor = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (BorderStyle == BorderStyle.FixedSingle)
                ControlPaint.DrawBorder(e.Graphics, ClientRectangle, borderColor, ButtonBorderStyle.Solid);
        }
    }
}
