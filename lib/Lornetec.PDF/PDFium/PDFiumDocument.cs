// Stands in for the PDFium renderer, which cannot be had here: PdfPig reads each page's size, words
// and stroked paths (with their colour), which is all the comparison and printing use.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Lornetec.PDF.Compare.Models;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Graphics.Colors;

namespace Lornetec.PDF.PDFium
{
    /// <summary>
    /// A PDF opened for reading: its pages with their sizes, words and stroked paths (read with PdfPig).
    /// </summary>
    public class PDFiumDocument : IDisposable
    {
        private readonly PdfDocument _document;

        private PDFiumDocument(PdfDocument document)
        {
            _document = document;
            Pages = document.GetPages()
                .Select(page => new PDFiumPage(page.Width, page.Height, page.GetWords()
                    .Select(word => new PDFiumWord(word.Text, ToBox(page.Number, word.BoundingBox)))
                    .ToList(), page.Paths
                    .Where(path => path.IsStroked)
                    .Select(path => new PDFiumPath(ToBox(page.Number, path.GetBoundingRectangle().Value), ToColor(path.StrokeColor), path.LineWidth))
                    .ToList()))
                .ToList();
        }

        public IReadOnlyList<PDFiumPage> Pages { get; }

        private static PdfBox ToBox(int page, PdfRectangle outline)
        {
            return new PdfBox { Page = page, Left = outline.Left, Bottom = outline.Bottom, Right = outline.Right, Top = outline.Top };
        }

        private static Color ToColor(IColor color)
        {
            // PdfPig gives no colour for a path drawn before any was set: it is PDF's default, black.
            var (r, g, b) = color?.ToRGBValues() ?? (0d, 0d, 0d);
            return Color.FromArgb((int)Math.Round(r * 255), (int)Math.Round(g * 255), (int)Math.Round(b * 255));
        }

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
        public PDFiumPage(double width, double height, IReadOnlyList<PDFiumWord> words, IReadOnlyList<PDFiumPath> paths)
        {
            Width = width;
            Height = height;
            Words = words;
            Paths = paths;
        }

        /// <summary>Width in PDF points.</summary>
        public double Width { get; }

        /// <summary>Height in PDF points.</summary>
        public double Height { get; }

        /// <summary>The words in reading order of the page's content.</summary>
        public IReadOnlyList<PDFiumWord> Words { get; }

        /// <summary>The stroked lines and boxes drawn on the page, such as highlighted changes.</summary>
        public IReadOnlyList<PDFiumPath> Paths { get; }
    }

    public class PDFiumPath
    {
        public PDFiumPath(PdfBox box, Color color, double lineWidth)
        {
            Box = box;
            Color = color;
            LineWidth = lineWidth;
        }

        /// <summary>The path's outline.</summary>
        public PdfBox Box { get; }

        public Color Color { get; }

        /// <summary>Line width in PDF points.</summary>
        public double LineWidth { get; }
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
