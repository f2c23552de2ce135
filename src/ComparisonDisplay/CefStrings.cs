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

        /// <summary>
        /// Names the page fetches under the comparison's id, e.g. "&lt;id&gt;/older.pdf".
        /// </summary>
        public static string OlderFileName => "/older.pdf";

        public static string NewerFileName => "/newer.pdf";

        public static string ScrollMapFileName => "/scrollMap.json";

        public static string ChangesFileName => "/changes.json";

        /// <summary>
        /// Script run in the loaded page: FramePlaceholder is replaced with the code that declares
        /// "data", which the page's initComparison then reads.
        /// </summary>
        public static string FrameInitializeJs => FramePlaceholder + "\nwindow.initComparison(data);";

        public static string FramePlaceholder => "#{data}#";

        /// <summary>
        /// Folder under Web/ whose files are served as http://lornetec/shared/...
        /// </summary>
        public static string SharedDir => "shared";

    }
}
