using System;
using System.IO;
using Lornetec.CompareRunner.Messages;
using Lornetec.CompareRunner.PDFCompare;
using Lornetec.ExportComparisonAsPdf;
using Lornetec.PDF.Compare;
using Lornetec.PDF.Compare.Models;
using Lornetec.PDF.PDFiumTextExtraction;
using Newtonsoft.Json;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
using Xunit;

namespace Lornetec.CompareTool.Tests.Engine
{
    /// <summary>
    /// Compares two small two-page PDFs: "brown" is deleted from page 1, "very" inserted on page 2
    /// and "dog" changed to "cat" on page 2.
    /// </summary>
    public class ComparisonTests : IDisposable
    {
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
            Assert.Contains("\"Type\":\"Deleted\"", File.ReadAllText(_changesFile));

            // Unchanged runs: "The quick", "fox | jumps over the" (turning the page), "lazy".
            Assert.Equal(new[] { 1, 1, 2, 2 }, _response.ScrollMap.ConvertAll(entry => entry.OlderPage));
            Assert.Equal(new[] { 1, 1, 2, 2 }, _response.ScrollMap.ConvertAll(entry => entry.NewerPage));
        }

        [Fact]
        public void HighlightedSideHasBoxesAroundItsOwnChanges()
        {
            var handler = new HighlightPdfRequestHandler(_highlighter);
            var left = handler.Handle(new HighlightPdfRequest(_changesFile, _older, "left")).ResultFilePath;
            var right = handler.Handle(new HighlightPdfRequest(_changesFile, _newer, "right")).ResultFilePath;

            AssertBoxed(left, _response.Changes[0].Older);
            AssertBoxed(right, _response.Changes[1].Newer);
            AssertBoxed(right, _response.Changes[2].Newer);
            using (var document = PdfDocument.Open(right))
            {
                Assert.Empty(document.GetPage(1).Paths);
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
                Assert.Equal(5, document.NumberOfPages);
                var summary = document.GetPage(1).Text;
                Assert.Contains("older.pdf", summary);
                Assert.Contains("newer.pdf", summary);
                Assert.Contains("dog -> cat", summary);
                Assert.Contains("brown", document.GetPage(2).Text);
                Assert.Contains("very", document.GetPage(5).Text);
                Assert.NotEmpty(document.GetPage(5).Paths);
            }

            File.Delete(result);
        }

        private static void AssertBoxed(string pdfFilePath, PdfBox box)
        {
            using (var document = PdfDocument.Open(pdfFilePath))
            {
                Assert.Contains(document.GetPage(box.Page).Paths, path =>
                {
                    var outline = path.GetBoundingRectangle().Value;
                    return outline.Left < box.Left && outline.Right > box.Right && outline.Bottom < box.Bottom && outline.Top > box.Top;
                });
            }
        }

        internal static string WritePdf(string folder, string fileName, params string[] pageTexts)
        {
            using (var builder = new PdfDocumentBuilder())
            {
                var font = builder.AddStandard14Font(Standard14Font.Helvetica);
                foreach (var text in pageTexts)
                {
                    builder.AddPage(PageSize.A4).AddText(text, 12, new PdfPoint(50, 700), font);
                }

                var path = Path.Combine(folder, fileName);
                File.WriteAllBytes(path, builder.Build());
                return path;
            }
        }
    }
}
