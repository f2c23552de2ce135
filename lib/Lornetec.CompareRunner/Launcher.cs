/*
 * Runs one PDF comparison synchronously. It creates a context with a fresh id, starts the
 * rendering timer for the two temp PDF paths, runs a CompareRequest through RunnersSet and passes
 * the context and response to the after-processor that shows them.
 */
using Lornetec.CompareRunner.Messages;
using Lornetec.CompareRunner.PDFCompare;
using Lornetec.Utilities.Documents;

namespace Lornetec.CompareRunner
{
    /// <summary>
    /// Compares two loaded documents and hands the result to the after-processor that shows it.
    /// </summary>
    public class Launcher
    {
        private readonly RunnersSet _runnersSet;
        private readonly IComparisonAfterProcessor _afterProcessor;
        private readonly ComparisonRenderingWatch _renderingWatch;

        public Launcher(RunnersSet runnersSet, IComparisonAfterProcessor afterProcessor, ComparisonRenderingWatch renderingWatch)
        {
            _runnersSet = runnersSet;
            _afterProcessor = afterProcessor;
            _renderingWatch = renderingWatch;
        }

        public void Launch(CompareFile older, CompareFile newer)
        {
            var context = new ComparisonLaunchContext(older, newer);
            // MarkAsRendered logs only when it gets these same two paths in the same
            // left-then-right order.
            _renderingWatch.Start(context.OlderComparisonFilePath, context.NewerComparisonFilePath);
            // A failing handler surfaces here as WorkerCommunicationException, so the
            // after-processor is skipped and the timer entry stays unremoved.
            var response = _runnersSet.Run<CompareRequest, CompareResponse>(new CompareRequest(context.OlderComparisonFilePath, context.NewerComparisonFilePath));
            _afterProcessor.Run(context, response);
        }
    }
}
