// Stand-in for Syncfusion.Windows.Forms.Grid.GridStyleInfo and its alignments (a paid control
// library that cannot be had): the look of one grid cell.
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Grid
{
    public enum GridHorizontalAlignment
    {
        Left,
        Center,
        Right
    }

    public enum GridVerticalAlignment
    {
        Top,
        Middle,
        Bottom
    }

    /// <summary>Row and column of the cell a style belongs to.</summary>
    public class GridCellIdentity
    {
        public GridCellIdentity(int rowIndex, int colIndex)
        {
            RowIndex = rowIndex;
            ColIndex = colIndex;
        }

        public int RowIndex { get; }

        public int ColIndex { get; }
    }

    /// <summary>The font of a style, with the angle its text is drawn at.</summary>
    public class GridFontInfo
    {
        public int Orientation { get; set; }
    }

    public class GridStyleInfo
    {
        public GridStyleInfo(int rowIndex, int colIndex)
        {
            CellIdentity = new GridCellIdentity(rowIndex, colIndex);
        }

        public GridCellIdentity CellIdentity { get; }

        public object Tag { get; set; }

        public RightToLeft RightToLeft { get; set; } = RightToLeft.Inherit;

        public Font GdipFont { get; set; } = Control.DefaultFont;

        public GridFontInfo ReadOnlyFont { get; } = new GridFontInfo();

        public HotkeyPrefix HotkeyPrefix { get; set; } = HotkeyPrefix.None;

        public StringTrimming Trimming { get; set; } = StringTrimming.EllipsisCharacter;

        public bool WrapText { get; set; } = true;
    }
}
