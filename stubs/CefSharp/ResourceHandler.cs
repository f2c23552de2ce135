// Stand-in for CefSharp (Chromium Embedded Framework for .NET), which is not served here: the
// resource handlers that serve files to the browser. These do their real work: a handler names
// a file and its MIME type and opens it for reading; the folder factory maps a request URL to a
// file under its root folder.
using System;
using System.IO;

namespace CefSharp
{
    /// <summary>Serves one file.</summary>
    public class ResourceHandler : IResourceHandler
    {
        private readonly FileShare fileShare;

        internal ResourceHandler(string filePath, string mimeType, FileShare fileShare)
        {
            FilePath = filePath;
            MimeType = mimeType ?? Cef.GetMimeType(Path.GetExtension(filePath));
            this.fileShare = fileShare;
        }

        public string FilePath { get; }

        public string MimeType { get; }

        /// <summary>A handler for the file; without a MIME type it is taken from the extension.</summary>
        public static IResourceHandler FromFilePath(string fileName, string mimeType = null)
        {
            return new ResourceHandler(fileName, mimeType, FileShare.Read);
        }

        /// <summary>Opens the file for reading, the response body.</summary>
        public Stream OpenRead()
        {
            return new FileStream(FilePath, FileMode.Open, FileAccess.Read, fileShare);
        }
    }

    /// <summary>A request built by the caller.</summary>
    public class Request : IRequest
    {
        public string Url { get; set; }
    }
}

namespace CefSharp.SchemeHandler
{
    /// <summary>Serves scheme://host/path from the file rootFolder/path, and "/" from defaultPage.</summary>
    public class FolderSchemeHandlerFactory : ISchemeHandlerFactory
    {
        private readonly string rootFolder;
        private readonly string schemeName;
        private readonly string hostName;
        private readonly string defaultPage;
        private readonly FileShare fileShare;

        public FolderSchemeHandlerFactory(string rootFolder, string schemeName = null, string hostName = null, string defaultPage = "index.html", FileShare fileShare = FileShare.Read)
        {
            this.rootFolder = Path.GetFullPath(rootFolder);
            this.schemeName = schemeName;
            this.hostName = hostName;
            this.defaultPage = defaultPage;
            this.fileShare = fileShare;
        }

        /// <summary>A handler for the file the URL names, or null when the scheme or host is not
        /// this factory's or no such file lies under the root folder.</summary>
        public IResourceHandler Create(IBrowser browser, IFrame frame, string schemeName, IRequest request)
        {
            var uri = new Uri(request.Url);
            if ((this.schemeName != null && !string.Equals(uri.Scheme, this.schemeName, StringComparison.OrdinalIgnoreCase))
                || (hostName != null && !string.Equals(uri.Host, hostName, StringComparison.OrdinalIgnoreCase)))
            {
                return null;
            }

            var relativePath = uri.AbsolutePath == "/" ? defaultPage : Uri.UnescapeDataString(uri.AbsolutePath.TrimStart('/'));
            var filePath = Path.GetFullPath(Path.Combine(rootFolder, relativePath));
            return filePath.StartsWith(rootFolder, StringComparison.OrdinalIgnoreCase) && File.Exists(filePath)
                ? new ResourceHandler(filePath, null, fileShare)
                : null;
        }
    }
}
