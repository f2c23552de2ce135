using System;
using System.Collections.Generic;
using System.Linq;
using Lornetec.PDF.Compare.Models;
using UglyToad.PdfPig;

namespace Lornetec.PDF.PDFium
{
    /// <summary>
    /// A PDF opened for reading: its pages with their sizes and words (read with PdfPig).
    /// </summary>
    public class PDFiumDocument : IDisposable
    {
        private readonly PdfDocument _document;

        private PDFiumDocument(PdfDocument document)
        {
            _document = document;
            Pages = document.GetPages()
                .Select(page => new PDFiumPage(page.Width, page.Height, page.GetWords()
                    .Select(word => new PDFiumWord(word.Text, new PdfBox
                    {
                        Page = page.Number,
                        Left = word.BoundingBox.Left,
                        Bottom = word.BoundingBox.Bottom,
                        Right = word.BoundingBox.Right,
                        Top = word.BoundingBox.Top
                    }))
                    .ToList()))
                .ToList();
        }

        public IReadOnlyList<PDFiumPage> Pages { get; }

        /// <summary>
        /// Opens the PDF; password may be null for an unprotected file.
        /// </summary>
        public static PDFiumDocument Load(byte[] data, string password)
        {
            return new PDFiumDocument(PdfDocument.Open(data, new ParsingOptions { Password = password ?? "" }));
        }

        public void Dispose()
        {
            _document.Dispose();
        }
    }

    public class PDFiumPage
    {
        public PDFiumPage(double width, double height, IReadOnlyList<PDFiumWord> words)
        {
            Width = width;
            Height = height;
            Words = words;
        }

        /// <summary>Width in PDF points.</summary>
        public double Width { get; }

        /// <summary>Height in PDF points.</summary>
        public double Height { get; }

        /// <summary>The words in reading order of the page's content.</summary>
        public IReadOnlyList<PDFiumWord> Words { get; }
    }

    public class PDFiumWord
    {
        public PDFiumWord(string text, PdfBox box)
        {
            Text = text;
            Box = box;
        }

        public string Text { get; }

        public PdfBox Box { get; }
    }
}
