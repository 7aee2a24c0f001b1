// Stand-in for small support types of the Syncfusion libraries (a paid control library that
// cannot be had): handled event arguments, the trace attribute, image and rotated text drawing.
using System;
using System.Drawing;

namespace Syncfusion.ComponentModel
{
    /// <summary>Event arguments a handler marks as handled to skip the default behaviour.</summary>
    public class SyncfusionHandledEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }
}

namespace Syncfusion.Diagnostics
{
    /// <summary>Marks a property whose value a trace of the event shows.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class TracePropertyAttribute : Attribute
    {
        public TracePropertyAttribute(bool traceProperty)
        {
            TraceProperty = traceProperty;
        }

        public bool TraceProperty { get; }
    }
}

namespace Syncfusion.Drawing
{
    public static class DrawingUtils
    {
        /// <summary>Draws the image at (x, y), clipped to width and height.</summary>
        public static void DrawImage(Graphics g, Image image, int x, int y, int width, int height)
        {
            var source = new Rectangle(0, 0, Math.Min(width, image.Width), Math.Min(height, image.Height));
            g.DrawImage(image, new Rectangle(x, y, source.Width, source.Height), source, GraphicsUnit.Pixel);
        }
    }

    public static class RotatePaint
    {
        /// <summary>Draws the text turned by angle degrees around the centre of the rectangle.</summary>
        public static void DrawRotatedString(Graphics g, string text, Font font, Brush brush, Rectangle rect, StringFormat format, float angle)
        {
            var state = g.Save();
            g.TranslateTransform(rect.Left + rect.Width / 2f, rect.Top + rect.Height / 2f);
            g.RotateTransform(-angle);
            g.DrawString(text, font, brush, new RectangleF(-rect.Width / 2f, -rect.Height / 2f, rect.Width, rect.Height), format);
            g.Restore(state);
        }
    }
}
