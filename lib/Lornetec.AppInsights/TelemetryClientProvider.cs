using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;

namespace Lornetec.AppInsights
{
    /// <summary>
    /// The application's telemetry client. Its configuration has no connection string, so the
    /// client drops what it is given and nothing leaves the machine unless one is configured.
    /// </summary>
    public static class TelemetryClientProvider
    {
        /// <summary>
        /// Whether usage events are sent at all (the user's statistics setting).
        /// </summary>
        public static bool IsActive { get; set; }

        public static TelemetryClient Client { get; } = new TelemetryClient(new TelemetryConfiguration());

        public static void Flush()
        {
            Client.Flush();
        }
    }
}
