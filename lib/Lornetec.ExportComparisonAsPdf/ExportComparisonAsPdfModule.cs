using Lornetec.CompareRunner.Messages;
using Lornetec.CompareRunner.PDFCompare;
using Lornetec.Utilities.Core.Ioc;

namespace Lornetec.ExportComparisonAsPdf
{
    /// <summary>
    /// Registers the request handlers RunnersSet runs. Lornetec.CompareRunner has no module of its
    /// own in the application's list, so its compare and highlight handlers are registered here,
    /// in the one module that sees that assembly.
    /// </summary>
    public class ExportComparisonAsPdfModule : BaseIocModule
    {
        public override void Register()
        {
            _container.RegisterSingleton<IRequestHandler<ExportComparisonRequest, ExportComparisonResponse>, ExportComparisonRequestHandler>();
            _container.RegisterSingleton<IRequestHandler<CompareRequest, CompareResponse>, CompareRequestHandler>();
            _container.RegisterSingleton<IRequestHandler<HighlightPdfRequest, HighlightPdfResponse>, HighlightPdfRequestHandler>();
        }
    }
}
