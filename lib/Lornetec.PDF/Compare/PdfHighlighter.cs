using System.Collections.Generic;
using System.Linq;
using Lornetec.PDF.Compare.Models;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Writer;

namespace Lornetec.PDF.Compare
{
    /// <summary>
    /// Copies the pages of one side of a comparison with a box drawn around each of its changes:
    /// red for deleted, green for inserted, orange for changed text.
    /// </summary>
    public class PdfHighlighter
    {
        private const double Margin = 1.5;

        /// <summary>
        /// The boxes' own line width. PdfPig writes no width for 1, so the box would take the width
        /// the copied page last set (often a hairline).
        /// </summary>
        private const double LineWidth = 1.5;

        /// <summary>
        /// Adds every page of the PDF to the builder, boxing the Older boxes of the changes when
        /// olderSide is set, else their Newer boxes.
        /// </summary>
        public void AddHighlightedPages(PdfDocumentBuilder builder, string pdfFilePath, IEnumerable<Change> changes, bool olderSide)
        {
            var marks = changes
                .Select(change => (Box: olderSide ? change.Older : change.Newer, change.Type))
                .Where(mark => mark.Box != null)
                .ToList();
            using (var document = PdfDocument.Open(pdfFilePath))
            {
                for (var number = 1; number <= document.NumberOfPages; number++)
                {
                    var page = builder.AddPage(document, number);
                    foreach (var (box, type) in marks.Where(mark => mark.Box.Page == number))
                    {
                        if (type == ChangeType.Deleted)
                        {
                            page.SetStrokeColor(220, 0, 0);
                        }
                        else if (type == ChangeType.Inserted)
                        {
                            page.SetStrokeColor(0, 160, 0);
                        }
                        else
                        {
                            page.SetStrokeColor(255, 140, 0);
                        }

                        page.DrawRectangle(new PdfPoint(box.Left - Margin, box.Bottom - Margin), box.Right - box.Left + 2 * Margin, box.Top - box.Bottom + 2 * Margin, LineWidth, false);
                    }
                }
            }
        }
    }
}
