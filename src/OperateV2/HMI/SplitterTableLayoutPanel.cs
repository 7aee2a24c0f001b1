using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace OperateV2.HMI
{
    /// <summary>
    /// SplitterTableLayoutPanel
    /// </summary>
    public class SplitterTableLayoutPanel : TableLayoutPanel
    {
        #region Private Variables

        /// <summary>
        /// A value of -1 means no row is hovered or being sized.
        /// </summary>
        private int _sizingRow = -1;
        private int _currentRow = -1;
        private int _maximumRowHeight;
        private bool _maximumRowHeightCalculated;
        private Point _mouseDownPoint = Point.Empty;
        private int _oldHeight = -1;
        /// <summary>
        /// Hit strips: one per internal row boundary, SplitterSize high and spanning the client
        /// width.
        /// </summary>
        private readonly List<RectangleF> _tlpRows = new List<RectangleF>();
        private int[] _rowHeights = new int[0];

        private int _sizingCol = -1;
        private int _currentCol = -1;
        private int _maximumColumnHeight;
        private bool _maximumColumnHeightCalculated;
        private int _oldWidth = -1;
        private readonly List<RectangleF> _tlpCols = new List<RectangleF>();
        private int[] _colWidths = new int[0];

        private bool _isNormalRow, _isNormalCol;

        private IContainer components;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SplitterTableLayoutPanel"/> class.
        /// </summary>
        public SplitterTableLayoutPanel()
        {
            // Reading Handle in the constructor creates the window handle at once, so the style
            // can be applied before the first paint.
            InitializeComponent();
            // Add WS_EX_COMPOSITED style to the current window extended style to eliminate flickering when the dock style is set to fill
            // https://stackoverflow.com/questions/14916255/why-does-this-code-cause-my-application-to-stop-blinking?answertab=votes#tab-top
            int styles = NativeWinAPI.GetWindowLong(Handle, NativeWinAPI.GWL_EXSTYLE);
            styles |= NativeWinAPI.WS_EX_COMPOSITED;
            NativeWinAPI.SetWindowLong(Handle, NativeWinAPI.GWL_EXSTYLE, styles);
            RegisterForMouseEvents();
            // A 6 px strip reaches 3 px to each side of a boundary.
            SplitterSize = 6;
        }

        /// <summary>
        /// Calculates the maximum row height.
        /// </summary>
        private void CalculateMaxRowHeight()
        {
            if (_maximumRowHeightCalculated)
            {
                return;
            }

            _maximumRowHeight = 0;
            var heights = GetRowHeights();
            foreach (var i in heights)
            {
                _maximumRowHeight += i;
            }

            _maximumRowHeightCalculated = true;
        }

        /// <summary>
        /// Calculates the maximum column height.
        /// </summary>
        private void CalculateMaxColumnHeight()
        {
            if (_maximumColumnHeightCalculated)
            {
                return;
            }

            _maximumColumnHeight = 0;
            var widths = GetColumnWidths();
            foreach (var i in widths)
            {
                if (i > 0)
                {
                    _maximumColumnHeight += i;
                }
            }

            _maximumColumnHeightCalculated = true;
        }
        #endregion

        /// <summary>
        /// Registers for mouse events.
        /// </summary>
        private void RegisterForMouseEvents()
        {
            MouseDown += SplitterTableLayoutPanelMouseDown;
            MouseMove += SplitterTableLayoutPanelMouseMove;
            MouseUp += SplitterTableLayoutPanelMouseUp;
            MouseLeave += SplitterTableLayoutPanelMouseLeave;
            Resize += SplitterTableLayoutPanelResize;
        }
        #region Private Events

        /// <summary>
        /// Handles the Resize event of the SplitterTableLayoutPanel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void SplitterTableLayoutPanelResize(object sender, EventArgs e)
        {
            GetRowRectangles(SplitterSize);
            _maximumRowHeightCalculated = false;
            CalculateMaxRowHeight();

            GetColRectangles(SplitterSize);
            _maximumColumnHeightCalculated = false;
            CalculateMaxColumnHeight();
        }

        /// <summary>
        /// Handles the MouseLeave event of the SplitterTableLayoutPanel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void SplitterTableLayoutPanelMouseLeave(object sender, EventArgs e)
        {
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Handles the MouseUp event of the SplitterTableLayoutPanel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
        private void SplitterTableLayoutPanelMouseUp(object sender, MouseEventArgs e)
        {
            GetRowRectangles(SplitterSize);
            GetColRectangles(SplitterSize);
        }

        /// <summary>
        /// Handles the MouseMove event of the SplitterTableLayoutPanel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
        private void SplitterTableLayoutPanelMouseMove(object sender, MouseEventArgs e)
        {
            // Over a row and a column boundary at once, the cursor is SizeAll.
            var rowCursor = ApplyRowSizing(sender, e);
            var colCursor = ApplyColumnSizing(sender, e);
            if (rowCursor && !colCursor)
            {
                Cursor = Cursors.SizeNS;
            }
            else if (!rowCursor & colCursor)
            {
                Cursor = Cursors.SizeWE;
            }
            else if (rowCursor)
            {
                Cursor = Cursors.SizeAll;
            }
            else
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Handles the MouseDown event of the SplitterTableLayoutPanel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
        private void SplitterTableLayoutPanelMouseDown(object sender, MouseEventArgs e)
        {
            // RowMouseDown and ColMouseDown read the row or column hovered on the last move
            // without a button. The press point is stored after them and becomes the origin of the
            // drag delta.
            _mouseDownPoint = Point.Empty;
            RowMouseDown();
            ColMouseDown();
            _mouseDownPoint = e.Location;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the size of the splitter.
        /// </summary>
        /// <value>The size of the splitter.</value>
        public int SplitterSize { get; set; }
        #endregion

        #region Private Methods
        /// <summary>
        /// Applies the row sizing.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
        /// <returns></returns>
        private bool ApplyRowSizing(object sender, MouseEventArgs e)
        {
            // Runs on every move. With the left button it resizes; otherwise it hit-tests. It
            // returns true while dragging or while over a boundary.
            bool showSizingCursor = false;

            // NormalizeRowStyles does nothing while _rowHeights is empty. The first move fills
            // _rowHeights below, so normalizing happens on a later move.
            if (!_isNormalRow)
            {
                NormalizeRowStyles();
            }

            if (_tlpRows.Count <= 0)
            {
                GetRowRectangles(SplitterSize);
            }

            if (_rowHeights.Length == 0)
            {
                _rowHeights = GetRowHeights();
            }

            CalculateMaxRowHeight();

            if (e.Button == MouseButtons.Left)
            {
                if (_sizingRow >= 0)
                {
                    // Drag delta added to the height at press. Example: height 120, pressed at Y
                    // 200, now at Y 230, gives 150, capped at the total height.
                    var newHeight = _oldHeight + e.Y - _mouseDownPoint.Y;
                    newHeight = newHeight > _maximumRowHeight ? _maximumRowHeight : newHeight;
                    ReSizeRow(_sizingRow, newHeight);
                    showSizingCursor = true;
                }
            }
            else
            {
                // Boundary i lies below row i, so dragging it resizes row i.
                _currentRow = -1;

                for (var i = 0; i < _tlpRows.Count; ++i)
                {
                    if (!_tlpRows[i].Contains(e.Location))
                    {
                        continue;
                    }

                    _currentRow = i;
                    showSizingCursor = true;
                    break;
                }
            }

            return showSizingCursor;

        }

        /// <summary>
        /// Applies the column sizing.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
        /// <returns></returns>
        private bool ApplyColumnSizing(object sender, MouseEventArgs e)
        {
            bool showSizingCursor = false;

            if (!_isNormalCol)
            {
                NormalizeColumnStyles();
            }

            if (_tlpCols.Count <= 0)
            {
                GetColRectangles(SplitterSize);
            }

            if (_colWidths.Length == 0)
            {
                _colWidths = GetColumnWidths();
            }

            CalculateMaxColumnHeight();

            if (e.Button == MouseButtons.Left)
            {
                if (_sizingCol >= 0)
                {
                    var newWidth = _oldWidth + e.X - _mouseDownPoint.X;
                    newWidth = newWidth > _maximumColumnHeight ? _maximumColumnHeight : newWidth;
                    ReSizeColumn(_sizingCol, newWidth);
                    showSizingCursor = true;
                }
            }
            else
            {
                _currentCol = -1;

                for (var i = 0; i < _tlpCols.Count; ++i)
                {
                    if (_tlpCols[i].Contains(e.Location))
                    {
                        _currentCol = i;
                        showSizingCursor = true;
                        break;
                    }
                }
            }

            return showSizingCursor;
        }

        /// <summary>
        /// Rows the mouse down.
        /// </summary>
        private void RowMouseDown()
        {
            _sizingRow = -1;

            if (_currentRow >= 0)
            {
                _sizingRow = _currentRow;
                // The starting height comes from the cache, which matches the layout last
                // measured.
                _oldHeight = _rowHeights[_sizingRow];
            }
        }

        /// <summary>
        /// Columns the mouse down.
        /// </summary>
        private void ColMouseDown()
        {
            _sizingCol = -1;

            if (_currentCol >= 0)
            {
                _sizingCol = _currentCol;
                _oldWidth = _colWidths[_sizingCol];
            }
        }

        /// <summary>
        /// Gets the row rectangles.
        /// </summary>
        /// <param name="size">The size.</param>
        private void GetRowRectangles(float size)
        {
            var delta = size / 2f;
            float boundaryPosition = 0.0f;
            int width = ClientSize.Width;
            var heights = GetRowHeights();
            _tlpRows.Clear();

            for (int index = 0; index < heights.Length - 1; ++index)
            {
                boundaryPosition += heights[index];
                _tlpRows.Add(new RectangleF(0.0f, boundaryPosition - delta, width, size));
            }
        }

        /// <summary>
        /// Gets the col rectangles.
        /// </summary>
        /// <param name="size">The size.</param>
        private void GetColRectangles(float size)
        {
            var delta = size / 2f;
            float boundaryPosition = 0.0f;
            int height = ClientSize.Height;
            var widths = GetColumnWidths();
            _tlpCols.Clear();

            for (int index = 0; index < widths.Length - 1; ++index)
            {
                boundaryPosition += widths[index];
                _tlpCols.Add(new RectangleF(boundaryPosition - delta, 0.0f, size, height));
            }
        }

        /// <summary>
        /// REs the size row.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="newHeight">The new height.</param>
        private void ReSizeRow(int row, int newHeight)
        {
            // Zero is ignored. A negative height leaves the style unchanged, but the caches and
            // strips are still refreshed.
            if (newHeight == 0 || _sizingRow < 0)
            {
                return;
            }

            SuspendLayout();
            _rowHeights = GetRowHeights();
            if (_sizingRow < _rowHeights.Length)
            {
                if (newHeight > 0)
                {
                    // Only the dragged row becomes absolute. The last row, at 100 percent, absorbs
                    // the difference.
                    RowStyles[_sizingRow] = new RowStyle(SizeType.Absolute, newHeight);
                }

                ResumeLayout();
                // Heights and strips are re-read after layout, so the next hit test and drag use
                // the new sizes.
                _rowHeights = GetRowHeights();
                GetRowRectangles(SplitterSize);
            }
        }

        /// <summary>
        /// REs the size column.
        /// </summary>
        /// <param name="col">The col.</param>
        /// <param name="newWidth">The new width.</param>
        private void ReSizeColumn(int col, int newWidth)
        {
            if (newWidth == 0 || _sizingCol < 0)
            {
                return;
            }

            SuspendLayout();
            _colWidths = GetColumnWidths();
            if (_sizingCol < _colWidths.Length)
            {
                if (newWidth > 0)
                {
                    ColumnStyles[_sizingCol] = new ColumnStyle(SizeType.Absolute, newWidth);
                }

                ResumeLayout();
                _colWidths = GetColumnWidths();
                GetColRectangles(SplitterSize);
            }
        }

        /// <summary>
        /// Normalizes the row styles.
        /// </summary>
        private void NormalizeRowStyles()
        {
            if (_rowHeights.Length == 0)
            {
                return;
            }

            _rowHeights = GetRowHeights();

            RowStyles.Clear();

            for (int row = 0; row < RowCount - 1; row++)
            {
                RowStyles.Add(new RowStyle(SizeType.Absolute, _rowHeights[row]));
            }

            RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            _isNormalRow = true;
        }

        /// <summary>
        /// Normalizes the column styles.
        /// </summary>
        private void NormalizeColumnStyles()
        {
            if (_colWidths.Length == 0)
            {
                return;
            }

            _colWidths = GetColumnWidths();

            ColumnStyles.Clear();

            for (int col = 0; col < ColumnCount - 1; col++)
            {
                ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, _colWidths[col]));
            }

            ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            _isNormalCol = true;
        }
        #endregion

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
        }

        #region Win API
        /// <summary>
        /// Some Native WIN API
        /// </summary>
        internal static class NativeWinAPI
        {
            internal static readonly int GWL_EXSTYLE = -20;
            internal static readonly int WS_EX_COMPOSITED = 0x02000000;

            [DllImport("user32", EntryPoint = "GetWindowLong")]
            internal static extern int GetWindowLong(IntPtr hWnd, int nIndex);

            [DllImport("user32", EntryPoint = "SetWindowLong")]
            internal static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        }

        #endregion
    }
}
