/*
 * Registers PdfComparer and PdfHighlighter as singletons, one shared instance each per container.
 */
using Lornetec.Utilities.Core.Ioc;

namespace Lornetec.PDF.Compare
{
    public class PdfCompareModule : BaseIocModule
    {
        public override void Register()
        {
            _container.RegisterSingleton<PdfComparer>();
            _container.RegisterSingleton<PdfHighlighter>();
        }
    }
}
