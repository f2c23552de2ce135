/*
 * Handle reads the change list from the request's temporary JSON file, writes the summary text
 * pages, and then has PdfHighlighter append the older file's pages and then the newer file's pages
 * into the same builder. The built bytes go to a temporary file named after both inputs.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lornetec.CompareRunner.Messages;
using Lornetec.CompareRunner.PDFCompare;
using Lornetec.PDF.Compare;
using Lornetec.PDF.Compare.Models;
using Lornetec.Utilities.Core;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

namespace Lornetec.ExportComparisonAsPdf
{
    /// <summary>
    /// Writes one PDF of a comparison: pages listing the two files and the changes, then the
    /// highlighted older pages, then the highlighted newer pages.
    /// </summary>
    public class ExportComparisonRequestHandler : IRequestHandler<ExportComparisonRequest, ExportComparisonResponse>
    {
        /// <summary>
        /// The layout is in PDF points. An A4 page is 842 high, so text starts at y = 792 and steps
        /// down by 14 while y is at least 50, which gives 54 lines per page.
        /// </summary>
        private const double Margin = 50;
        private const double FontSize = 10;
        private const double LineHeight = 14;
        private const int MaxLineLength = 95;

        private readonly PdfHighlighter _pdfHighlighter;

        public ExportComparisonRequestHandler(PdfHighlighter pdfHighlighter)
        {
            _pdfHighlighter = pdfHighlighter;
        }

        public ExportComparisonResponse Handle(ExportComparisonRequest request)
        {
            // The changes are read once and used for both the summary and the highlighting of both
            // sides.
            var changes = Change.ReadFile(request.ChangelistTmpFile);
            using (var builder = new PdfDocumentBuilder())
            {
                AddSummaryPages(builder, request, changes);
                // The flag is true for the older side and false for the newer one, so the older
                // pages come first.
                _pdfHighlighter.AddHighlightedPages(builder, request.LeftFileCacheKey, changes, true);
                _pdfHighlighter.AddHighlightedPages(builder, request.RightFileCacheKey, changes, false);
                // For example, "a.docx" and "b.pdf" give "a_vs_b.pdf".
                var fileName = $"{Path.GetFileNameWithoutExtension(request.LeftFileName)}_vs_{Path.GetFileNameWithoutExtension(request.RightFileName)}.pdf";
                return new ExportComparisonResponse(true, Utils.WriteBytesToTempFile(fileName, builder.Build()));
            }
        }

        private static void AddSummaryPages(PdfDocumentBuilder builder, ExportComparisonRequest request, List<Change> changes)
        {
            var font = builder.AddStandard14Font(Standard14Font.Helvetica);
            var lines = new List<string>
            {
                $"Older: {request.LeftFileName}",
                $"Newer: {request.RightFileName}",
                $"{changes.Count} change(s)",
                ""
            };
            lines.AddRange(changes.Select(Describe));

            PdfPageBuilder page = null;
            var y = 0.0;
            foreach (var line in lines)
            {
                // A null page starts the first page. After that, a new page begins once the next
                // line would fall below the bottom margin.
                if (page == null || y < Margin)
                {
                    page = builder.AddPage(PageSize.A4);
                    y = page.PageSize.Height - Margin;
                }

                page.AddText(Printable(line), FontSize, new PdfPoint(Margin, y), font);
                y -= LineHeight;
            }
        }

        /// <summary>
        /// For example "3. Changed (older p.1, newer p.2): old words -> new words".
        /// </summary>
        private static string Describe(Change change)
        {
            // A change with neither box set is written as "()".
            var pages = new List<string>();
            if (change.Older != null)
            {
                pages.Add($"older p.{change.Older.Page}");
            }

            if (change.Newer != null)
            {
                pages.Add($"newer p.{change.Newer.Page}");
            }

            // Only a Changed entry shows both texts. An insertion or deletion shows whichever side
            // is set.
            var text = change.Type == ChangeType.Changed ? $"{change.OlderText} -> {change.NewerText}" : change.OlderText ?? change.NewerText;
            return $"{change.Id}. {change.Type} ({string.Join(", ", pages)}): {text}";
        }

        /// <summary>
        /// Keeps what the standard Helvetica font can write on one line: other characters become "?".
        /// </summary>
        private static string Printable(string line)
        {
            // Any character outside space to tilde (ASCII 32 to 126), including tabs, line breaks
            // and accented letters, is replaced.
            var text = new string(line.Select(c => c >= ' ' && c <= '~' ? c : '?').ToArray());
            // A line over 95 characters keeps its first 92 and gains "...", so it ends at exactly
            // 95.
            return text.Length <= MaxLineLength ? text : text.Substring(0, MaxLineLength - 3) + "...";
        }
    }
}
