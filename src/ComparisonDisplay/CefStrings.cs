using System.IO;

namespace Lornetec.CompareTool.ComparisonDisplay
{
    public class CefStrings
    {
        public static string CefDebugStartupArg => "--remote-debugging-port=8088";

        /// <summary>
        /// Local web content lives in a "Web" folder under the application base directory.
        /// </summary>
        public static string LocalFilesRoot => Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Web");

        public static string IndexFileName => "index.html";

        public static string GetAddress(string basePath) => SchemeName + "://" + DomainName + "/" + basePath;

        public static string ComparisonAddress => GetAddress(IndexFileName);

        public static string SchemeName => "http";

        public static string DomainName => "lornetec";

    }
}
