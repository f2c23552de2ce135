/*
 * Holds the launch context and the temporary files set of one comparison window as read-only
 * values. SaveSideToPdfOperation reads the temp files set from it to get the changelist file and
 * the cache key for each side.
 */
using Lornetec.CompareRunner;
using Lornetec.CompareTool.CompareSelector;

namespace Lornetec.CompareTool.ComparisonDisplay
{
    public class ComparisonWindowContext
    {
        private readonly ComparisonLaunchContext _launchContext;
        private readonly CompareWindowTempFilesSet _tempFilesSet;

        public ComparisonWindowContext(ComparisonLaunchContext launchContext, 
                                       CompareWindowTempFilesSet tempFilesSet)
        {
            _tempFilesSet = tempFilesSet;
            _launchContext = launchContext;
        }

        public ComparisonLaunchContext LaunchContext => _launchContext;
        public CompareWindowTempFilesSet TempFilesSet => _tempFilesSet;
    }
}
