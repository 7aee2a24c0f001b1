// Stand-in for Syncfusion.XlsIO's workbook and worksheet collection (a paid library that cannot be
// had): a ClosedXML workbook saved to and read from files in the .xlsx format, whatever their name's
// extension (an .xls the code names holds that format too).
using System.IO;
using ClosedXML.Excel;

namespace Syncfusion.XlsIO
{
    public interface IWorkbook
    {
        IWorksheets Worksheets { get; }

        void SaveAs(string fileName);

        void Close();
    }

    public interface IWorksheets
    {
        IWorksheet this[int index] { get; }
    }

    internal sealed class Workbook : IWorkbook, IWorksheets
    {
        private XLWorkbook book;

        internal Workbook(XLWorkbook book)
        {
            this.book = book;
        }

        public IWorksheets Worksheets
        {
            get { return this; }
        }

        /// <summary>The worksheet at a zero-based position.</summary>
        public IWorksheet this[int index]
        {
            get { return new Worksheet(book.Worksheet(index + 1)); }
        }

        public void SaveAs(string fileName)
        {
            using (FileStream file = File.Create(fileName))
            {
                book.SaveAs(file);
            }
        }

        public void Close()
        {
            book?.Dispose();
            book = null;
        }
    }
}
