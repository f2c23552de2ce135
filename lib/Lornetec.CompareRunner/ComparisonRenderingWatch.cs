using System.Collections.Concurrent;
using System.Diagnostics;
using System.Reflection;
using log4net;

namespace Lornetec.CompareRunner
{
    /// <summary>
    /// Times each comparison from its launch until both of its documents are shown.
    /// </summary>
    public class ComparisonRenderingWatch
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly ConcurrentDictionary<string, Stopwatch> _watches = new ConcurrentDictionary<string, Stopwatch>();

        public void Start(string leftFileCacheKey, string rightFileCacheKey)
        {
            _watches[leftFileCacheKey + "|" + rightFileCacheKey] = Stopwatch.StartNew();
        }

        /// <summary>
        /// Logs the time once; later calls for the same pair log nothing.
        /// </summary>
        public void MarkAsRendered(string leftFileCacheKey, string rightFileCacheKey)
        {
            if (_watches.TryRemove(leftFileCacheKey + "|" + rightFileCacheKey, out var watch))
            {
                Log.Info($"Comparison shown {watch.Elapsed.TotalSeconds:0.00} s after launch: {leftFileCacheKey} | {rightFileCacheKey}");
            }
        }
    }
}
