// Stand-in for Syncfusion.Windows.Forms.Grid.GridUtil (a paid control library that cannot be had):
// layout and drawing helpers of the grid cells.
using System.Drawing;

namespace Syncfusion.Windows.Forms.Grid
{
    public static class GridUtil
    {
        /// <summary>A rectangle of that size centred in bounds.</summary>
        public static Rectangle CenterInRect(Rectangle bounds, Size size)
        {
            return new Rectangle(bounds.Left + (bounds.Width - size.Width) / 2, bounds.Top + (bounds.Height - size.Height) / 2,
                size.Width, size.Height);
        }

        /// <summary>Draws a raised frame: light on the top and left edges, dark on the bottom and right ones.</summary>
        public static void Draw3dFrame(Graphics g, int left, int top, int right, int bottom, int width, Color light, Color dark)
        {
            using (var lightPen = new Pen(light))
            using (var darkPen = new Pen(dark))
            {
                for (int i = 0; i < width; i++)
                {
                    g.DrawLine(lightPen, left + i, top + i, right - i, top + i);
                    g.DrawLine(lightPen, left + i, top + i, left + i, bottom - i);
                    g.DrawLine(darkPen, right - i, top + i, right - i, bottom - i);
                    g.DrawLine(darkPen, left + i, bottom - i, right - i, bottom - i);
                }
            }
        }

        public static StringAlignment ConvertToStringAlignment(GridHorizontalAlignment alignment)
        {
            return alignment == GridHorizontalAlignment.Left ? StringAlignment.Near
                : alignment == GridHorizontalAlignment.Right ? StringAlignment.Far : StringAlignment.Center;
        }

        public static StringAlignment ConvertToStringAlignment(GridVerticalAlignment alignment)
        {
            return alignment == GridVerticalAlignment.Top ? StringAlignment.Near
                : alignment == GridVerticalAlignment.Bottom ? StringAlignment.Far : StringAlignment.Center;
        }
    }
}
