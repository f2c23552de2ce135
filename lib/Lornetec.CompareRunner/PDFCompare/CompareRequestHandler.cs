/*
 * Handles a CompareRequest by running PdfComparer on the older and newer paths and returning its
 * changes and scroll map. Any exception from the comparer goes to RunnersSet.
 */
using Lornetec.CompareRunner.Messages;
using Lornetec.PDF.Compare;

namespace Lornetec.CompareRunner.PDFCompare
{
    public class CompareRequestHandler : IRequestHandler<CompareRequest, CompareResponse>
    {
        private readonly PdfComparer _pdfComparer;

        public CompareRequestHandler(PdfComparer pdfComparer)
        {
            _pdfComparer = pdfComparer;
        }

        public CompareResponse Handle(CompareRequest request)
        {
            var (changes, scrollMap) = _pdfComparer.Compare(request.OlderFilePath, request.NewerFilePath);
            return new CompareResponse(true, changes, scrollMap);
        }
    }
}
