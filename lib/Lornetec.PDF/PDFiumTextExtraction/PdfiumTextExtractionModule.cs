using Lornetec.Utilities.Core.Ioc;

namespace Lornetec.PDF.PDFiumTextExtraction
{
    public class PdfiumTextExtractionModule : BaseIocModule
    {
        public override void Register()
        {
            _container.RegisterSingleton<TextExtractor>();
        }
    }
}
