// Stand-in for Microsoft.VisualBasic.PowerPacks.Shape (the PowerPacks are not on these machines):
// a shape drawn by its ShapeContainer.
using System.ComponentModel;
using System.Drawing;

namespace Microsoft.VisualBasic.PowerPacks
{
    public abstract class Shape : Component
    {
        private Color backColor = SystemColors.Control;

        public string Name { get; set; }

        public ShapeContainer Parent { get; internal set; }

        public Color BackColor
        {
            get { return backColor; }
            set { backColor = value; Parent?.Invalidate(); }
        }

        public Color BorderColor { get; set; } = SystemColors.WindowText;

        public bool Visible { get; set; } = true;

        /// <summary>Draws the shape on its container's surface.</summary>
        protected internal abstract void Draw(Graphics graphics);
    }
}
