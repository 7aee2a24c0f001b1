// Stand-in for Syncfusion.XlsIO's worksheet, range, style and font (a paid library that cannot be
// had): each hands on to the ClosedXML worksheet and range it wraps.
using System.Drawing;
using ClosedXML.Excel;

namespace Syncfusion.XlsIO
{
    public interface IWorksheet
    {
        string Name { get; set; }

        bool IsGridLinesVisible { get; set; }

        IRanges Range { get; }

        /// <summary>The range from the first to the last cell that holds a value or a style.</summary>
        IRange UsedRange { get; }
    }

    public interface IRanges
    {
        IRange this[int row, int column] { get; }

        IRange this[int row, int column, int lastRow, int lastColumn] { get; }
    }

    public interface IRange
    {
        /// <summary>The text of the first cell; setting it writes the text into every cell.</summary>
        string Text { get; set; }

        /// <summary>The number of the first cell, 0 when it holds none; setting it writes the number into every cell.</summary>
        double Number { get; set; }

        int LastRow { get; }

        int LastColumn { get; }

        IStyle CellStyle { get; }

        ExcelIgnoreError IgnoreErrorOptions { get; set; }

        void Merge();

        void BorderAround(ExcelLineStyle lineStyle);

        void BorderInside(ExcelLineStyle lineStyle);

        void AutofitColumns();
    }

    public interface IStyle
    {
        IFont Font { get; }

        Color Color { get; set; }
    }

    public interface IFont
    {
        bool Bold { get; set; }
    }

    internal sealed class Worksheet : IWorksheet, IRanges
    {
        private readonly IXLWorksheet sheet;

        internal Worksheet(IXLWorksheet sheet)
        {
            this.sheet = sheet;
        }

        public string Name
        {
            get { return sheet.Name; }
            set { sheet.Name = value; }
        }

        public bool IsGridLinesVisible
        {
            get { return sheet.ShowGridLines; }
            set { sheet.ShowGridLines = value; }
        }

        public IRanges Range
        {
            get { return this; }
        }

        public IRange this[int row, int column]
        {
            get { return new Range(sheet.Range(row, column, row, column)); }
        }

        public IRange this[int row, int column, int lastRow, int lastColumn]
        {
            get { return new Range(sheet.Range(row, column, lastRow, lastColumn)); }
        }

        public IRange UsedRange
        {
            get { return new Range(sheet.RangeUsed(XLCellsUsedOptions.All) ?? sheet.Range(1, 1, 1, 1)); }
        }
    }

    internal sealed class Range : IRange, IStyle, IFont
    {
        private readonly IXLRange range;

        internal Range(IXLRange range)
        {
            this.range = range;
        }

        public string Text
        {
            get { return range.FirstCell().GetFormattedString(); }
            set { range.Value = value; }
        }

        public double Number
        {
            get
            {
                double number;
                return range.FirstCell().TryGetValue(out number) ? number : 0;
            }
            set { range.Value = value; }
        }

        public int LastRow
        {
            get { return range.RangeAddress.LastAddress.RowNumber; }
        }

        public int LastColumn
        {
            get { return range.RangeAddress.LastAddress.ColumnNumber; }
        }

        public IStyle CellStyle
        {
            get { return this; }
        }

        public IFont Font
        {
            get { return this; }
        }

        public bool Bold
        {
            get { return range.FirstCell().Style.Font.Bold; }
            set { range.Style.Font.Bold = value; }
        }

        public Color Color
        {
            get { return range.FirstCell().Style.Fill.BackgroundColor.Color; }
            set { range.Style.Fill.BackgroundColor = XLColor.FromColor(value); }
        }

        /// <summary>Kept with the range: ClosedXML writes no list of ignored errors into the file.</summary>
        public ExcelIgnoreError IgnoreErrorOptions { get; set; }

        public void Merge()
        {
            range.Merge();
        }

        public void BorderAround(ExcelLineStyle lineStyle)
        {
            range.Style.Border.OutsideBorder = Border(lineStyle);
        }

        public void BorderInside(ExcelLineStyle lineStyle)
        {
            range.Style.Border.InsideBorder = Border(lineStyle);
        }

        public void AutofitColumns()
        {
            range.Worksheet.Columns(range.RangeAddress.FirstAddress.ColumnNumber, range.RangeAddress.LastAddress.ColumnNumber).AdjustToContents();
        }

        private static XLBorderStyleValues Border(ExcelLineStyle lineStyle)
        {
            return lineStyle == ExcelLineStyle.Thin ? XLBorderStyleValues.Thin : XLBorderStyleValues.None;
        }
    }
}
