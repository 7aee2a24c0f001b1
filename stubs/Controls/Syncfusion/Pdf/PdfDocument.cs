// Stand-in for Syncfusion.Pdf's document and page (a paid library that cannot be had): pages of a
// PDFsharp document, drawn on through Syncfusion.Pdf.Graphics and saved as a .pdf file.
using System;
using PdfSharp.Drawing;
using Syncfusion.Pdf.Graphics;

namespace Syncfusion.Pdf
{
    public class PdfDocument : IDisposable
    {
        private readonly PdfSharp.Pdf.PdfDocument document = new PdfSharp.Pdf.PdfDocument();

        public PdfDocument()
        {
            Pages = new PdfPageCollection(document);
        }

        public PdfPageCollection Pages { get; }

        /// <summary>Writes the document to a .pdf file; a document with no page gets one blank page first.</summary>
        public void Save(string fileName)
        {
            if (document.PageCount == 0)
            {
                Pages.Add();
            }
            document.Save(fileName);
        }

        public void Dispose()
        {
            document.Dispose();
        }
    }

    public class PdfPageCollection
    {
        private readonly PdfSharp.Pdf.PdfDocument document;

        internal PdfPageCollection(PdfSharp.Pdf.PdfDocument document)
        {
            this.document = document;
        }

        public int Count
        {
            get { return document.PageCount; }
        }

        public PdfPage Add()
        {
            return new PdfPage(document.AddPage());
        }
    }

    public class PdfPage
    {
        private readonly PdfSharp.Pdf.PdfPage page;
        private PdfGraphics graphics;

        internal PdfPage(PdfSharp.Pdf.PdfPage page)
        {
            this.page = page;
        }

        public PdfGraphics Graphics
        {
            get { return graphics ?? (graphics = new PdfGraphics(XGraphics.FromPdfPage(page))); }
        }
    }
}
