// Stand-in for Syncfusion.XlsIO's spreadsheet engine (a paid library that cannot be had): the
// engine, application and workbooks hand their work on to ClosedXML, which writes and reads .xlsx files.
using System;
using System.Collections.Generic;
using System.IO;
using ClosedXML.Excel;

namespace Syncfusion.XlsIO
{
    public enum ExcelLineStyle
    {
        None,
        Thin
    }

    [Flags]
    public enum ExcelIgnoreError
    {
        None = 0,
        All = 1
    }

    public interface IApplication
    {
        IWorkbooks Workbooks { get; }
    }

    public interface IWorkbooks
    {
        /// <summary>A new workbook holding the given number of empty worksheets.</summary>
        IWorkbook Create(int worksheetCount);

        /// <summary>The workbook of an existing file in the .xlsx format.</summary>
        IWorkbook Open(string fileName);
    }

    /// <summary>Owns the workbooks its application makes and closes those still open when disposed.</summary>
    public sealed class ExcelEngine : IDisposable, IApplication, IWorkbooks
    {
        private readonly List<Workbook> workbooks = new List<Workbook>();

        public IApplication Excel
        {
            get { return this; }
        }

        IWorkbooks IApplication.Workbooks
        {
            get { return this; }
        }

        IWorkbook IWorkbooks.Create(int worksheetCount)
        {
            XLWorkbook book = new XLWorkbook();
            for (int i = 1; i <= worksheetCount; i++)
            {
                book.AddWorksheet("Sheet" + i);
            }
            return Track(new Workbook(book));
        }

        IWorkbook IWorkbooks.Open(string fileName)
        {
            using (FileStream file = File.OpenRead(fileName))
            {
                return Track(new Workbook(new XLWorkbook(file)));
            }
        }

        private Workbook Track(Workbook workbook)
        {
            workbooks.Add(workbook);
            return workbook;
        }

        public void Dispose()
        {
            foreach (Workbook workbook in workbooks)
            {
                workbook.Close();
            }
            workbooks.Clear();
        }
    }
}
