// Stand-in for Microsoft.VisualBasic.PowerPacks.ShapeContainer: a control that paints its shapes.
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace Microsoft.VisualBasic.PowerPacks
{
    public class ShapeContainer : UserControl
    {
        public ShapeContainer()
        {
            Shapes = new ShapeCollection(this);
            Dock = DockStyle.Fill;
            BackColor = System.Drawing.Color.Transparent;
        }

        public ShapeCollection Shapes { get; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            foreach (Shape shape in Shapes)
            {
                if (shape.Visible)
                    shape.Draw(e.Graphics);
            }
        }
    }

    /// <summary>The shapes of one container; adding a shape makes the container its parent.</summary>
    public class ShapeCollection : Collection<Shape>
    {
        private readonly ShapeContainer owner;

        public ShapeCollection(ShapeContainer owner)
        {
            this.owner = owner;
        }

        public void AddRange(Shape[] shapes)
        {
            foreach (Shape shape in shapes)
                Add(shape);
        }

        protected override void InsertItem(int index, Shape item)
        {
            item.Parent = owner;
            base.InsertItem(index, item);
            owner.Invalidate();
        }
    }
}
