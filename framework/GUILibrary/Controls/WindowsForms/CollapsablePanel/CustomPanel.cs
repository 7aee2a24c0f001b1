using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GUILibrary.Controls.WindowsForms.CollapsablePanel
{
    /// <summary>
    /// A panel painted with a gradient from BackColor to BackColor2, whose corners of CurveMode
    /// are rounded by Curvature pixels, with its single border drawn in BorderColor.
    /// </summary>
    public class CustomPanel : Panel
    {
        private Color borderColor = SystemColors.ControlDark;
        private Color backColor2 = SystemColors.Control;
        private LinearGradientMode gradientMode = LinearGradientMode.Vertical;
        private int curvature;
        private CornerCurveMode curveMode = CornerCurveMode.ALL;
        private int borderWidth = 1;

        public CustomPanel()
        {
            ResizeRedraw = true;
            DoubleBuffered = true;
        }

        public Color BorderColor
        {
            get { return borderColor; }
            set { borderColor = value; Invalidate(); }
        }

        public Color BackColor2
        {
            get { return backColor2; }
            set { backColor2 = value; Invalidate(); }
        }

        public LinearGradientMode GradientMode
        {
            get { return gradientMode; }
            set { gradientMode = value; Invalidate(); }
        }

        public int Curvature
        {
            get { return curvature; }
            set { curvature = value; Invalidate(); }
        }

        /// <summary>The width of the border's pen, in pixels.</summary>
        public int BorderWidth
        {
            get { return borderWidth; }
            set { borderWidth = value; Invalidate(); }
        }

        public CornerCurveMode CurveMode
        {
            get { return curveMode; }
            set { curveMode = value; Invalidate(); }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            Rectangle bounds = new Rectangle(0, 0, Width - 1, Height - 1);
            if (bounds.Width <= 0 || bounds.Height <= 0)
                return;
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            using (GraphicsPath path = Outline(bounds))
            using (var brush = new LinearGradientBrush(bounds, BackColor, backColor2, gradientMode))
            {
                e.Graphics.Clear(Parent?.BackColor ?? BackColor);
                e.Graphics.FillPath(brush, path);
                if (BorderStyle == BorderStyle.FixedSingle)
                {
                    using (var pen = new Pen(borderColor, borderWidth))
                        e.Graphics.DrawPath(pen, path);
                }
            }
        }

        private GraphicsPath Outline(Rectangle r)
        {
            int d = System.Math.Min(2 * curvature, System.Math.Min(r.Width, r.Height));
            var path = new GraphicsPath();
            Corner(path, CornerCurveMode.TopLeft, r.Left, r.Top, d, 180);
            Corner(path, CornerCurveMode.TopRight, r.Right - d, r.Top, d, 270);
            Corner(path, CornerCurveMode.BottomRight, r.Right - d, r.Bottom - d, d, 0);
            Corner(path, CornerCurveMode.BottomLeft, r.Left, r.Bottom - d, d, 90);
            path.CloseFigure();
            return path;
        }

        private void Corner(GraphicsPath path, CornerCurveMode corner, int x, int y, int diameter, float startAngle)
        {
            if (diameter > 0 && (curveMode & corner) == corner)
            {
                path.AddArc(x, y, diameter, diameter, startAngle, 90);
                return;
            }
            int cornerX = startAngle == 180 || startAngle == 90 ? x : x + diameter;
            int cornerY = startAngle == 180 || startAngle == 270 ? y : y + diameter;
            path.AddLine(cornerX, cornerY, cornerX, cornerY);
        }
    }
}
