/*
 * Runs the compare, highlight and export steps end to end on two generated PDFs. The constructor
 * writes both PDFs into a fresh temp folder, runs CompareRequestHandler once and saves its change
 * list as changes.json. The highlight and export handlers take that file by path, so it links the
 * compare to the later steps. Dispose deletes the folder after each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Lornetec.CompareRunner.Messages;
using Lornetec.CompareRunner.PDFCompare;
using Lornetec.ExportComparisonAsPdf;
using Lornetec.PDF.Compare;
using Lornetec.PDF.Compare.Models;
using Lornetec.PDF.PDFiumTextExtraction;
using Newtonsoft.Json;
using UglyToad.PdfPig;
using Xunit;

namespace Lornetec.CompareTool.Tests.Engine
{
    /// <summary>
    /// Compares two small two-page PDFs: "brown" is deleted from page 1, "very" inserted on page 2
    /// and "dog" changed to "cat" on page 2.
    /// </summary>
    public class ComparisonTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance per test, so every test gets its own folder and its own fresh
        /// compare run.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "EngineTests", Guid.NewGuid().ToString("N"));
        private readonly string _older;
        private readonly string _newer;
        private readonly string _changesFile;
        private readonly CompareResponse _response;
        private readonly PdfHighlighter _highlighter = new PdfHighlighter();

        public ComparisonTests()
        {
            Directory.CreateDirectory(_folder);
            _older = WritePdf(_folder, "older.pdf", "The quick brown fox", "jumps over the lazy dog");
            _newer = WritePdf(_folder, "newer.pdf", "The quick fox", "jumps over the very lazy cat");
            _response = new CompareRequestHandler(new PdfComparer(new TextExtractor())).Handle(new CompareRequest(_older, _newer));
            _changesFile = Path.Combine(_folder, "changes.json");
            // The later tests read this serialised file, not the in-memory list, so they exercise
            // the saved format.
            File.WriteAllText(_changesFile, JsonConvert.SerializeObject(_response.Changes, new FloatFormatJsonConverter(4)));
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void ChangesComeBackOnTheirPagesAndSides()
        {
            Assert.True(_response.Success);
            // Assert.Collection requires exactly three changes in this order. A deleted change has
            // no Newer box and an inserted one no Older box, while a changed one has both.
            Assert.Collection(_response.Changes,
                deleted =>
                {
                    Assert.Equal(ChangeType.Deleted, deleted.Type);
                    Assert.Equal("brown", deleted.OlderText);
                    Assert.Equal(1, deleted.Older.Page);
                    Assert.Null(deleted.Newer);
                },
                inserted =>
                {
                    Assert.Equal(ChangeType.Inserted, inserted.Type);
                    Assert.Equal("very", inserted.NewerText);
                    Assert.Equal(2, inserted.Newer.Page);
                    Assert.Null(inserted.Older);
                },
                changed =>
                {
                    Assert.Equal(ChangeType.Changed, changed.Type);
                    Assert.Equal("dog", changed.OlderText);
                    Assert.Equal("cat", changed.NewerText);
                    Assert.Equal(2, changed.Older.Page);
                    Assert.Equal(2, changed.Newer.Page);
                });
            // The JSON writes the change type as its name, "Deleted", not as a number.
            Assert.Contains("\"Type\":\"Deleted\"", File.ReadAllText(_changesFile));

            // Unchanged runs: "The quick", "fox | jumps over the" (turning the page), "lazy".
            Assert.Equal(new[] { 1, 1, 2, 2 }, _response.ScrollMap.ConvertAll(entry => entry.OlderPage));
            Assert.Equal(new[] { 1, 1, 2, 2 }, _response.ScrollMap.ConvertAll(entry => entry.NewerPage));
        }

        [Fact]
        public void HighlightedSideHasBoxesAroundItsOwnChanges()
        {
            var handler = new HighlightPdfRequestHandler(_highlighter);
            // The side argument chooses which boxes are drawn: "left" uses each change's Older box
            // and "right" its Newer box, as the AssertBoxed calls below check.
            var left = handler.Handle(new HighlightPdfRequest(_changesFile, _older, "left")).ResultFilePath;
            var right = handler.Handle(new HighlightPdfRequest(_changesFile, _newer, "right")).ResultFilePath;

            System.IO.File.Copy(left, "/tmp/left.pdf", true);
            AssertBoxed(left, _response.Changes[0].Older);
            AssertBoxed(right, _response.Changes[1].Newer);
            AssertBoxed(right, _response.Changes[2].Newer);
            using (var document = PdfDocument.Open(right))
            {
                // The newer file's page 1 holds no change of its own, so its only path is
                // WritePdf's hairline rule; a stray box there would make a second path.
                Assert.Single(document.GetPage(1).Paths);
                Assert.Contains("very", document.GetPage(2).Text);
            }

            File.Delete(left);
            File.Delete(right);
        }

        [Fact]
        public void ExportHoldsTheChangeListThenBothSides()
        {
            var request = new ExportComparisonRequest(_older, _newer, "older.pdf", "newer.pdf", _changesFile, null);
            var result = new ExportComparisonRequestHandler(_highlighter).Handle(request).ResultFilePath;

            using (var document = PdfDocument.Open(result))
            {
                // Five pages are one summary page, then the older file's two pages, then the newer
                // file's two. So page 2 is older page 1 with "brown", and page 5 is newer page 2
                // with "very".
                Assert.Equal(5, document.NumberOfPages);
                var summary = document.GetPage(1).Text;
                Assert.Contains("older.pdf", summary);
                Assert.Contains("newer.pdf", summary);
                Assert.Contains("dog -> cat", summary);
                Assert.Contains("brown", document.GetPage(2).Text);
                Assert.Contains("very", document.GetPage(5).Text);
                // A line width of at least 1 separates a highlight box from the 0.1-wide rule on
                // every page.
                Assert.Contains(document.GetPage(5).Paths, path => path.LineWidth >= 1);
            }

            File.Delete(result);
        }

        /// <summary>
        /// Passes when some path on the box's page has a bounding rectangle enclosing the box
        /// strictly on all four edges and a line width of at least 1. The width test keeps the
        /// page's hairline rule from counting as a box.
        /// </summary>
        private static void AssertBoxed(string pdfFilePath, PdfBox box)
        {
            using (var document = PdfDocument.Open(pdfFilePath))
            {
                Assert.Contains(document.GetPage(box.Page).Paths, path =>
                {
                    var outline = path.GetBoundingRectangle().Value;
                    return outline.Left < box.Left && outline.Right > box.Right && outline.Bottom < box.Bottom && outline.Top > box.Top
                        && path.LineWidth >= 1;
                });
            }
        }

        /// <summary>
        /// Writes a PDF with one line of Helvetica text a page. Each page first draws a hairline rule and
        /// leaves its width (0.1) in force, as LibreOffice's pages do, which PdfPig's builder cannot write.
        /// </summary>
        internal static string WritePdf(string folder, string fileName, params string[] pageTexts)
        {
            // The object number is the list index plus one: 1 is the catalog, 2 the page tree
            // (filled in after the loop, once the kids are known), 3 the font. Each page then adds
            // a content stream and a page object, so two pages give objects 4 to 7 with kids "5 0
            // R 7 0 R".
            var objects = new List<string> { "<< /Type /Catalog /Pages 2 0 R >>", null, "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>" };
            var pages = new List<string>();
            foreach (var text in pageTexts)
            {
                // Draws a 0.1-wide line from (50,690) to (545,690), then the text at (50,700) in
                // F1 at 12 points. The text goes into a literal string unescaped, so it must hold
                // no parentheses or backslashes.
                var content = $"0.1 w 50 690 m 545 690 l S BT /F1 12 Tf 50 700 Td ({text}) Tj ET";
                // Length counts characters, which equals bytes here because the file is written as
                // ASCII.
                objects.Add($"<< /Length {content.Length} >>\nstream\n{content}\nendstream");
                // Here objects.Count is the number of the content stream just added, which is the
                // last list entry.
                objects.Add($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents {objects.Count} 0 R >>");
                // After the page object is added, objects.Count is that page's own number.
                pages.Add($"{objects.Count} 0 R");
            }

            objects[1] = $"<< /Type /Pages /Kids [{string.Join(" ", pages)}] /Count {pages.Count} >>";
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (var number = 1; number <= objects.Count; number++)
            {
                // An object's byte offset equals the builder's length because every character is
                // one ASCII byte; the xref table lists these offsets.
                offsets.Add(pdf.Length);
                pdf.Append($"{number} 0 obj\n{objects[number - 1]}\nendobj\n");
            }

            var xref = pdf.Length;
            // The table starts at object 0, the free-list head, so it has one entry more than
            // there are objects. Each entry is exactly 20 bytes: a ten-digit offset, the
            // generation, the flag, a space and a newline.
            pdf.Append($"xref\n0 {objects.Count + 1}\n0000000000 65535 f \n");
            offsets.ForEach(offset => pdf.Append($"{offset:D10} 00000 n \n"));
            // startxref gives the byte offset of the "xref" keyword, and /Root points at object 1,
            // the catalog.
            pdf.Append($"trailer\n<< /Size {objects.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            var path = Path.Combine(folder, fileName);
            File.WriteAllText(path, pdf.ToString(), Encoding.ASCII);
            return path;
        }
    }
}
