using System;
using System.Diagnostics;

namespace Lornetec.AppInsights
{
    /// <summary>
    /// Times the block it is created for and hands the elapsed time to the callback on Dispose.
    /// </summary>
    public class TelemetryBenchmark : IDisposable
    {
        private readonly Action<TimeSpan> _onElapsed;
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

        public TelemetryBenchmark(Action<TimeSpan> onElapsed)
        {
            _onElapsed = onElapsed;
        }

        public void Dispose()
        {
            _stopwatch.Stop();
            _onElapsed(_stopwatch.Elapsed);
        }
    }
}
