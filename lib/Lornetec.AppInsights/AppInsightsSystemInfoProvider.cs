/*
 * Turns the two-column table from ISystemInfoProvider into a name-to-value dictionary, which
 * AppInsightsSender copies into the properties of each event it tracks.
 */
using System.Collections.Generic;
using Lornetec.ExceptionHandling;

namespace Lornetec.AppInsights
{
    /// <summary>
    /// The system information rows as telemetry properties.
    /// </summary>
    public class AppInsightsSystemInfoProvider
    {
        private readonly ISystemInfoProvider _systemInfoProvider;

        public AppInsightsSystemInfoProvider(ISystemInfoProvider systemInfoProvider)
        {
            _systemInfoProvider = systemInfoProvider;
        }

        public IDictionary<string, string> GetPropertyDictionary()
        {
            var rows = _systemInfoProvider.GetSystemInformationPropertyList();
            var properties = new Dictionary<string, string>();
            // GetUpperBound(0) is the last row index, so the loop uses <=; a table with no rows
            // gives -1 and an empty dictionary.
            for (var row = 0; row <= rows.GetUpperBound(0); row++)
            {
                // A repeated name keeps the last row's value, and a null value becomes an empty
                // string.
                properties[rows[row, 0]] = rows[row, 1] ?? string.Empty;
            }

            return properties;
        }
    }
}
