// Stand-in for Squirrel.Windows 1.x (the installer and updater), which is not served here: the
// downloader of the feed's RELEASES file and packages. A feed is an http(s) address (WebClient)
// or a local folder, given as a path or a file:// address (file copy).
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace Squirrel
{
    public interface IFileDownloader
    {
        /// <summary>Saves url to targetFile, reporting progress in percent.</summary>
        Task DownloadFile(string url, string targetFile, Action<int> progress);

        Task<byte[]> DownloadUrl(string url);
    }

    public class FileDownloader : IFileDownloader
    {
        private readonly WebClient providedClient;

        public FileDownloader(WebClient providedClient = null)
        {
            this.providedClient = providedClient;
        }

        public async Task DownloadFile(string url, string targetFile, Action<int> progress)
        {
            var localPath = LocalPath(url);
            if (localPath != null)
            {
                File.Copy(localPath, targetFile, true);
                progress?.Invoke(100);
                return;
            }

            var client = providedClient ?? new WebClient();
            DownloadProgressChangedEventHandler onProgress = (sender, e) => progress?.Invoke(e.ProgressPercentage);
            client.DownloadProgressChanged += onProgress;
            try
            {
                await client.DownloadFileTaskAsync(url, targetFile);
            }
            finally
            {
                client.DownloadProgressChanged -= onProgress;
            }
        }

        public Task<byte[]> DownloadUrl(string url)
        {
            var localPath = LocalPath(url);
            return localPath != null
                ? Task.FromResult(File.ReadAllBytes(localPath))
                : (providedClient ?? new WebClient()).DownloadDataTaskAsync(url);
        }

        /// <summary>The file a local path or file:// address names; null for a web address.</summary>
        private static string LocalPath(string url)
        {
            return !Uri.TryCreate(url, UriKind.Absolute, out var uri) ? url : uri.IsFile ? uri.LocalPath : null;
        }
    }
}
