using Lornetec.CompareRunner.Messages;

namespace Lornetec.CompareRunner
{
    /// <summary>
    /// Shows the result of a comparison the Launcher ran.
    /// </summary>
    public interface IComparisonAfterProcessor
    {
        void Run(ComparisonLaunchContext ctx, CompareResponse response);
    }
}
