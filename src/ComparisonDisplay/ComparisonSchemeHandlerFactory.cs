using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using CefSharp;
using CefSharp.SchemeHandler;

namespace Lornetec.CompareTool.ComparisonDisplay
{
    /// <summary>
    /// Serves the custom scheme: registered files and named directories first, anything else falls
    /// back to a folder handler rooted at the local files folder.
    /// </summary>
    public class ComparisonSchemeHandlerFactory : ISchemeHandlerFactory
    {
        private static readonly ILog LOG = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private readonly CefCustomScheme _comparisonScheme;
        private readonly Dictionary<string, string> _uriToFileMap;
        private readonly Dictionary<string, string> _nameToDirMap;

        /// <summary>
        /// Throws DirectoryNotFoundException when the local files root is missing, so construction
        /// fails before any page can load.
        /// </summary>
        public ComparisonSchemeHandlerFactory()
        {
            var comparisonRoot = CefStrings.LocalFilesRoot;

            if (!Directory.Exists(comparisonRoot))
            {
                throw new DirectoryNotFoundException($"The folder at {comparisonRoot} could not be found. This is a requirement for CefSharp. This may lead to either a white page or exceptions.");
            }

            _comparisonScheme = new CefCustomScheme
            {
                SchemeName = CefStrings.SchemeName,
                DomainName = CefStrings.DomainName,
                SchemeHandlerFactory = new FolderSchemeHandlerFactory(
                    rootFolder: comparisonRoot,
                    schemeName: null,
                    hostName: CefStrings.DomainName,
                    defaultPage: CefStrings.IndexFileName,
                    fileShare: FileShare.Read)
            };

            _uriToFileMap = new Dictionary<string, string>();
            _nameToDirMap = new Dictionary<string, string>();
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate uri, so each uri can be registered only once.
        /// </summary>
        public void RegisterUrl(string uri, string localFilePath)
        {
            _uriToFileMap.Add(uri, localFilePath);
        }

        /// <summary>
        /// Throws on a duplicate name; the name is matched against the host segment of incoming
        /// requests.
        /// </summary>
        public void RegisterDirectory(string name, string localDir)
        {
            _nameToDirMap.Add(name, localDir);
        }

        public IResourceHandler Create(IBrowser browser, IFrame frame, string schemeName, IRequest request)
        {
            // only handling registered Urls and Directories here:
            var url = new Uri(request.Url.Split('#')[0]).ToString();

            // The query is no part of a file's name.
            var urlSegments = url.Split('?')[0].Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

            // A URL with no path segment has no directory name and goes on to the lookups below.
            var host = urlSegments.Length > 2 ? urlSegments[2] : string.Empty;
            if (_nameToDirMap.ContainsKey(host))
            {
                var files = new string[urlSegments.Length - 3];
                Array.Copy(urlSegments, 3, files, 0, urlSegments.Length - 3);

                // Segments are rejoined with backslashes to form a Windows path under the
                // registered directory; a path that leads out of it is not served.
                var dir = Path.GetFullPath(_nameToDirMap[host]).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                var test = Path.GetFullPath(Path.Combine(_nameToDirMap[host], string.Join(@"\", files)));

                if (!test.StartsWith(dir, StringComparison.OrdinalIgnoreCase) || !File.Exists(test))
                {
                    LOG.Warn($"Could not find file {request.Url}, expected it at {test}");
                    // Returning null leaves the request unhandled by this factory.
                    return null;
                }

                var mimeType = Cef.GetMimeType(Path.GetExtension(test));
                return ResourceHandler.FromFilePath(test, mimeType);
            }

            // Lookup uses the normalized Uri string, so registered keys must be in the same
            // normalized form.
            if (_uriToFileMap.ContainsKey(url))
            {
                var localFile = _uriToFileMap[url];

                var mimeType = Cef.GetMimeType(Path.GetExtension(localFile));
                if (!File.Exists(localFile))
                {
                    LOG.Warn($"Could not find file {request.Url}, expected it at {localFile}");
                    return null;
                }
                return ResourceHandler.FromFilePath(localFile, mimeType);
            }
            // any other (e.g. js/css/html/img etc.) is served from the local files folder as the root by the folder scheme handler.
            return _comparisonScheme.SchemeHandlerFactory.Create(browser, frame, schemeName, request);
        }
    }
}
