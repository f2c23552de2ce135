using System;
using System.Configuration;

namespace Lornetec.CompareRunner
{
    /// <summary>
    /// Reads comparison settings from the application's appSettings.
    /// </summary>
    public class ConfigurationLoader
    {
        /// <summary>
        /// The whole positive number of seconds under key, else defaultSeconds.
        /// </summary>
        public TimeSpan GetSeconds(string key, int defaultSeconds)
        {
            var found = int.TryParse(ConfigurationManager.AppSettings[key], out var seconds) && seconds > 0;
            return TimeSpan.FromSeconds(found ? seconds : defaultSeconds);
        }
    }

    public class CompareDesktopConfig
    {
        public CompareDesktopConfig(ConfigurationLoader configurationLoader)
        {
            FilesLoadTimeout = configurationLoader.GetSeconds("FilesLoadTimeoutSeconds", 120);
        }

        /// <summary>
        /// How long a launch waits for both documents to be converted.
        /// </summary>
        public TimeSpan FilesLoadTimeout { get; }
    }
}
