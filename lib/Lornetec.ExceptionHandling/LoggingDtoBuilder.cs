/*
 * Each public builder fixes one usage event name and passes its arguments to Build as (key, value)
 * pairs, in the order given. Build puts them into a new LoggingDto and turns every value into a
 * string with the invariant culture, so a number or flag is written the same on every locale.
 * Because the properties are plain strings, anything reading them must parse numbers back with the
 * invariant culture.
 */
using System;
using System.Globalization;

namespace Lornetec.ExceptionHandling
{
    /// <summary>
    /// Builds the usage events the application tracks, each with its arguments as properties.
    /// </summary>
    public static class LoggingDtoBuilder
    {
        /// <summary>
        /// Seconds goes through the invariant culture, so 1.5 is stored as "1.5" even where the
        /// decimal separator is a comma, and licenseValid as "True" or "False".
        /// </summary>
        public static LoggingDto BuildForActivation(string name, double seconds, bool licenseValid) =>
            Build("Activation", ("Name", name), ("Seconds", seconds), ("LicenseValid", licenseValid));

        /// <summary>
        /// The event name uses "Pdf" in mixed case, whatever the method name says.
        /// </summary>
        public static LoggingDto BuildForExportToPDFClick(bool success) =>
            Build("ExportToPdfClick", ("Success", success));

        public static LoggingDto BuildForExportToPdf(double seconds) =>
            Build("ExportToPdf", ("Seconds", seconds));

        public static LoggingDto BuildForExportToTrackChanges(bool success) =>
            Build("ExportToTrackChanges", ("Success", success));

        public static LoggingDto BuildForLaunchComparison(double seconds, long leftSize, long rightSize, string leftExtension, string rightExtension) =>
            Build("LaunchComparison", ("Seconds", seconds), ("LeftSize", leftSize), ("RightSize", rightSize),
                ("LeftExtension", leftExtension), ("RightExtension", rightExtension));

        /// <summary>
        /// This takes the same sizes and extensions as BuildForLaunchComparison, but a Success flag
        /// in place of Seconds, under its own event name.
        /// </summary>
        public static LoggingDto BuildForLaunchComparisonClick(bool success, long leftSize, long rightSize, string leftExtension, string rightExtension) =>
            Build("LaunchComparisonClick", ("Success", success), ("LeftSize", leftSize), ("RightSize", rightSize),
                ("LeftExtension", leftExtension), ("RightExtension", rightExtension));

        public static LoggingDto BuildForLauncherFileSelected(string side, string extension, long length) =>
            Build("LauncherFileSelected", ("Side", side), ("Extension", extension), ("Length", length));

        public static LoggingDto BuildForLauncherOpen(string source) =>
            Build("LauncherOpen", ("Source", source));

        public static LoggingDto BuildForPrintSide(string side, bool success) =>
            Build("PrintSide", ("Side", side), ("Success", success));

        public static LoggingDto BuildForSaveSide(string side, bool success) =>
            Build("SaveSide", ("Side", side), ("Success", success));

        public static LoggingDto BuildForViewShown(string viewName) =>
            Build("ViewShown", ("ViewName", viewName));

        /// <summary>
        /// A key passed twice is not an error: the later value overwrites the earlier one through
        /// the indexer.
        /// </summary>
        private static LoggingDto Build(string eventName, params (string Key, object Value)[] properties)
        {
            var dto = new LoggingDto(eventName);
            foreach (var (key, value) in properties)
            {
                // This uses the object overload of Convert.ToString, so a null string argument is
                // stored as an empty string, not as null.
                dto.Properties[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
            }

            return dto;
        }
    }
}
