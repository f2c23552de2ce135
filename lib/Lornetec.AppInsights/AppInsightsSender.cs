using System.Collections.Generic;
using Lornetec.ExceptionHandling;

namespace Lornetec.AppInsights
{
    /// <summary>
    /// Sends usage events, with the system information added, while telemetry is active.
    /// </summary>
    public class AppInsightsSender
    {
        private readonly AppInsightsSystemInfoProvider _systemInfoProvider;
        private IDictionary<string, string> _systemInfo;

        public AppInsightsSender(AppInsightsSystemInfoProvider systemInfoProvider)
        {
            _systemInfoProvider = systemInfoProvider;
        }

        public void ProcessLogging(LoggingDto dto)
        {
            if (!TelemetryClientProvider.IsActive)
            {
                return;
            }

            if (_systemInfo == null)
            {
                ReloadSystemInfoPropertyDictionary();
            }

            var properties = new Dictionary<string, string>(_systemInfo);
            foreach (var property in dto.Properties)
            {
                properties[property.Key] = property.Value;
            }

            TelemetryClientProvider.Client.TrackEvent(dto.EventName, properties);
        }

        /// <summary>
        /// Reads the system information again, e.g. after the licence changed.
        /// </summary>
        public void ReloadSystemInfoPropertyDictionary()
        {
            _systemInfo = _systemInfoProvider.GetPropertyDictionary();
        }
    }
}
