/*
 * Builds a highlighted copy of one side's PDF. The highlighter adds that document's pages, with
 * the changes read from the changelist file, to a new PDF builder, and the built bytes are written
 * to a temp file named after the source.
 */
using System.IO;
using Lornetec.CompareRunner.Messages;
using Lornetec.PDF.Compare;
using Lornetec.PDF.Compare.Models;
using Lornetec.Utilities.Core;
using UglyToad.PdfPig.Writer;

namespace Lornetec.CompareRunner.PDFCompare
{
    /// <summary>
    /// Writes a temp copy of one side's PDF with its changes boxed.
    /// </summary>
    public class HighlightPdfRequestHandler : IRequestHandler<HighlightPdfRequest, HighlightPdfResponse>
    {
        private readonly PdfHighlighter _pdfHighlighter;

        public HighlightPdfRequestHandler(PdfHighlighter pdfHighlighter)
        {
            _pdfHighlighter = pdfHighlighter;
        }

        public HighlightPdfResponse Handle(HighlightPdfRequest request)
        {
            using (var builder = new PdfDocumentBuilder())
            {
                // Any side other than LEFT_SIDE counts as the newer document.
                var olderSide = request.Side == Constants.Constants.LEFT_SIDE;
                _pdfHighlighter.AddHighlightedPages(builder, request.FileCacheKey, Change.ReadFile(request.ChangelistFile), olderSide);
                // The name comes from the key's file name, so a key ending in \a.pdf passes
                // "a.pdf". The bytes are built before the builder is disposed.
                var resultFilePath = Utils.WriteBytesToTempFile(Path.GetFileName(request.FileCacheKey), builder.Build());
                return new HighlightPdfResponse(true, resultFilePath);
            }
        }
    }
}
