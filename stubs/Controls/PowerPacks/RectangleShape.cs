// Stand-in for Microsoft.VisualBasic.PowerPacks.RectangleShape: a filled, bordered rectangle.
using System.Drawing;

namespace Microsoft.VisualBasic.PowerPacks
{
    public class RectangleShape : Shape
    {
        public Point Location { get; set; }

        public Size Size { get; set; } = new Size(75, 23);

        protected internal override void Draw(Graphics graphics)
        {
            var bounds = new Rectangle(Location, Size);
            using (var brush = new SolidBrush(BackColor))
                graphics.FillRectangle(brush, bounds);
            using (var pen = new Pen(BorderColor))
                graphics.DrawRectangle(pen, bounds);
        }
    }
}
