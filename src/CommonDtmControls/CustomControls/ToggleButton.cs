using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace CommonDtmControls.CustomControls
{
    /// <summary>
    /// A check box drawn as a switch: a rounded track with a round knob, right and in the "on"
    /// colours when checked, left and in the "off" colours otherwise. While the state differs from
    /// the loaded one kept in Tag (a bool), the track takes ApplyPendingBackColor.
    /// </summary>
    public class ToggleButton : CheckBox
    {
        public ToggleButton()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        public Color OnBackColor { get; set; } = Color.Green;

        public Color OnToggleColor { get; set; } = Color.WhiteSmoke;

        public Color OffBackColor { get; set; } = Color.Gray;

        public Color OffToggleColor { get; set; } = Color.WhiteSmoke;

        public Color ApplyPendingBackColor { get; set; } = Color.Orange;

        protected override void OnPaint(PaintEventArgs pevent)
        {
            Graphics graphics = pevent.Graphics;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.Clear(Parent?.BackColor ?? BackColor);
            int height = ClientSize.Height - 1;
            int width = ClientSize.Width - 1;
            if (height <= 0 || width <= 0)
                return;
            bool pending = Tag is bool loaded && loaded != Checked;
            Color track = pending ? ApplyPendingBackColor : Checked ? OnBackColor : OffBackColor;
            using (var path = new GraphicsPath())
            using (var trackBrush = new SolidBrush(Enabled ? track : ControlPaint.Light(track)))
            using (var knobBrush = new SolidBrush(Checked ? OnToggleColor : OffToggleColor))
            {
                path.AddArc(0, 0, height, height, 90, 180);
                path.AddArc(width - height, 0, height, height, 270, 180);
                path.CloseFigure();
                graphics.FillPath(trackBrush, path);
                int knob = height - 4;
                graphics.FillEllipse(knobBrush, Checked ? width - height + 2 : 2, 2, knob, knob);
            }
        }
    }
}
