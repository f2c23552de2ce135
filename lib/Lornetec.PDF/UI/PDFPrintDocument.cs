using System;
using System.Drawing;
using System.Drawing.Printing;
using Lornetec.PDF.PDFium;

namespace Lornetec.PDF.UI
{
    /// <summary>
    /// Prints a PDF's pages by drawing each word's text and each stroked box in its colour at its place,
    /// scaled to the printer's page.
    /// </summary>
    public class PDFPrintDocument : PrintDocument
    {
        /// <summary>A word's box is about as high as its capitals, which are about 0.72 of the font size.</summary>
        private const double CapitalHeight = 0.72;

        private readonly PDFiumDocument _document;
        private int _pageIndex;
        private int _lastPageIndex;

        public PDFPrintDocument(PDFiumDocument document)
        {
            _document = document;
        }

        /// <summary>
        /// Starts at the first page of the range the print dialog chose (at most the last page), or at the first page.
        /// </summary>
        protected override void OnBeginPrint(PrintEventArgs e)
        {
            base.OnBeginPrint(e);
            var somePages = PrinterSettings.PrintRange == PrintRange.SomePages;
            _lastPageIndex = somePages ? Math.Min(PrinterSettings.ToPage, _document.Pages.Count) - 1 : _document.Pages.Count - 1;
            _pageIndex = Math.Min(somePages ? Math.Max(PrinterSettings.FromPage, 1) - 1 : 0, _lastPageIndex);
        }

        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            base.OnPrintPage(e);
            var page = _document.Pages[_pageIndex];
            e.Graphics.PageUnit = GraphicsUnit.Point;
            // PageBounds are in hundredths of an inch; a PDF point is 1/72 inch.
            var scale = Math.Min(e.PageBounds.Width * 0.72 / page.Width, e.PageBounds.Height * 0.72 / page.Height);
            foreach (var word in page.Words)
            {
                var box = word.Box;
                var fontSize = (float)Math.Max((box.Top - box.Bottom) * scale / CapitalHeight, 1);
                using (var font = new Font(FontFamily.GenericSansSerif, fontSize, GraphicsUnit.Point))
                {
                    e.Graphics.DrawString(word.Text, font, Brushes.Black, (float)(box.Left * scale), (float)((page.Height - box.Top) * scale));
                }
            }

            foreach (var path in page.Paths)
            {
                var box = path.Box;
                using (var pen = new Pen(path.Color, (float)(path.LineWidth * scale)))
                {
                    e.Graphics.DrawRectangle(pen, (float)(box.Left * scale), (float)((page.Height - box.Top) * scale),
                        (float)((box.Right - box.Left) * scale), (float)((box.Top - box.Bottom) * scale));
                }
            }

            _pageIndex++;
            e.HasMorePages = _pageIndex <= _lastPageIndex;
        }
    }
}
