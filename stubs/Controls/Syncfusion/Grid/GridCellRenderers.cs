// Stand-in for Syncfusion.Windows.Forms.Grid cell models, renderers and cell buttons (a paid
// control library that cannot be had): a renderer lays out the buttons of a cell, draws them,
// and follows which button the mouse is over or pressing.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Grid
{
    /// <summary>The kind of a cell that shows its value and does not edit it.</summary>
    public class GridStaticCellModel
    {
        public GridStaticCellModel(GridModel model)
        {
            Model = model;
        }

        public GridModel Model { get; }
    }

    public abstract class GridCellRendererBase
    {
        private readonly List<GridCellButton> buttons = new List<GridCellButton>();

        protected GridCellRendererBase(GridControlBase grid)
        {
            Grid = grid;
        }

        public GridControlBase Grid { get; }

        public IList<GridCellButton> Buttons => buttons;

        /// <summary>The cell the mouse is over, with the button under it (-1: none).</summary>
        internal Point HoverCell { get; private set; } = new Point(-1, -1);

        internal int HoverButton { get; private set; } = -1;

        internal int PressedButton { get; private set; } = -1;

        protected void AddButton(GridCellButton button)
        {
            buttons.Add(button);
        }

        /// <summary>Places the buttons in the cell; returns the room left for the text.</summary>
        public Rectangle PerformLayout(int rowIndex, int colIndex, GridStyleInfo style, Rectangle bounds)
        {
            var buttonsBounds = new Rectangle[buttons.Count];
            Rectangle inner = OnLayout(rowIndex, colIndex, style, bounds, buttonsBounds);
            for (int i = 0; i < buttons.Count; i++)
                buttons[i].Bounds = buttonsBounds[i];
            return inner;
        }

        /// <summary>Lays the cell out: fills buttonsBounds and returns the text area.</summary>
        protected virtual Rectangle OnLayout(int rowIndex, int colIndex, GridStyleInfo style, Rectangle innerBounds, Rectangle[] buttonsBounds)
        {
            return innerBounds;
        }

        /// <summary>Lays the cell out and draws its buttons.</summary>
        public void Draw(Graphics g, Rectangle bounds, int rowIndex, int colIndex, GridStyleInfo style)
        {
            PerformLayout(rowIndex, colIndex, style, bounds);
            foreach (GridCellButton button in buttons)
                button.Draw(g, rowIndex, colIndex, HoverCell == new Point(colIndex, rowIndex), style);
        }

        /// <summary>Follows the mouse over the cell: which button it is over, and whether it presses it.</summary>
        public void MouseState(int rowIndex, int colIndex, Point location, bool buttonDown)
        {
            HoverCell = new Point(colIndex, rowIndex);
            HoverButton = buttons.FindIndex(b => b.Bounds.Contains(location));
            PressedButton = buttonDown ? HoverButton : -1;
        }

        public void MouseLeave()
        {
            HoverCell = new Point(-1, -1);
            HoverButton = PressedButton = -1;
        }

        internal int IndexOf(GridCellButton button) => buttons.IndexOf(button);
    }

    public class GridStaticCellRenderer : GridCellRendererBase
    {
        public GridStaticCellRenderer(GridControlBase grid, GridStaticCellModel cellModel) : base(grid)
        {
            CellModel = cellModel;
        }

        public GridStaticCellModel CellModel { get; }
    }

    /// <summary>A button drawn in a cell by the cell's renderer.</summary>
    public class GridCellButton
    {
        private readonly GridCellRendererBase owner;

        public GridCellButton(GridCellRendererBase control)
        {
            owner = control;
        }

        public Rectangle Bounds { get; set; }

        public GridControlBase Grid => owner.Grid;

        public virtual void Draw(Graphics g, int rowIndex, int colIndex, bool bActive, GridStyleInfo style)
        {
            ButtonState state = IsMouseDown(rowIndex, colIndex) ? ButtonState.Pushed : ButtonState.Normal;
            DrawButton(g, Bounds, state, style);
        }

        public bool IsHovering(int rowIndex, int colIndex)
        {
            return owner.HoverCell == new Point(colIndex, rowIndex) && owner.HoverButton == owner.IndexOf(this);
        }

        public bool IsMouseDown(int rowIndex, int colIndex)
        {
            return owner.HoverCell == new Point(colIndex, rowIndex) && owner.PressedButton == owner.IndexOf(this);
        }

        protected void DrawButton(Graphics g, Rectangle bounds, ButtonState buttonState, GridStyleInfo style)
        {
            if (bounds.Width > 0 && bounds.Height > 0)
                ControlPaint.DrawButton(g, bounds, buttonState);
        }
    }
}
