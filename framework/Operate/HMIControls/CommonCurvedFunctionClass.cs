using System.Drawing;
using System.Drawing.Drawing2D;

namespace Operate.HMIControls
{
    /// <summary>Outlines for the rounded controls of the operate screens.</summary>
    public static class CommonCurvedFunctionClass
    {
        /// <summary>The outline of the rectangle with its corners rounded by the radius.</summary>
        public static GraphicsPath GetRoundedEdge(Rectangle bounds, int radius)
        {
            var path = new GraphicsPath();
            int diameter = radius * 2;
            if (diameter <= 0)
            {
                path.AddRectangle(bounds);
                return path;
            }
            path.AddArc(bounds.X, bounds.Y, diameter, diameter, 180, 90);
            path.AddArc(bounds.Right - diameter, bounds.Y, diameter, diameter, 270, 90);
            path.AddArc(bounds.Right - diameter, bounds.Bottom - diameter, diameter, diameter, 0, 90);
            path.AddArc(bounds.X, bounds.Bottom - diameter, diameter, diameter, 90, 90);
            path.CloseFigure();
            return path;
        }
    }
}
