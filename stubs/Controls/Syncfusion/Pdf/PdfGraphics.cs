// Stand-in for Syncfusion.Pdf.Graphics (a paid library that cannot be had): draws text on a page
// through PDFsharp's XGraphics.
using System.Drawing;
using PdfSharp.Drawing;

namespace Syncfusion.Pdf.Graphics
{
    public class PdfGraphics
    {
        private readonly XGraphics graphics;

        internal PdfGraphics(XGraphics graphics)
        {
            this.graphics = graphics;
        }

        /// <summary>Writes a line of text with its top left corner at the point, in points.</summary>
        public void DrawString(string text, Font font, Color color, PointF point)
        {
            XFontStyleEx style = font.Bold ? XFontStyleEx.Bold : XFontStyleEx.Regular;
            graphics.DrawString(text, new XFont(font.FontFamily.Name, font.SizeInPoints, style), new XSolidBrush(XColor.FromArgb(color.ToArgb())),
                                new XPoint(point.X, point.Y), XStringFormats.TopLeft);
        }
    }
}
