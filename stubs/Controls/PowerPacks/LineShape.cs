// Stand-in for Microsoft.VisualBasic.PowerPacks.LineShape: a line between two points.
using System.Drawing;

namespace Microsoft.VisualBasic.PowerPacks
{
    public class LineShape : Shape
    {
        public Point StartPoint { get; set; }

        public Point EndPoint { get; set; }

        protected internal override void Draw(Graphics graphics)
        {
            using (var pen = new Pen(BorderColor))
                graphics.DrawLine(pen, StartPoint, EndPoint);
        }
    }
}
