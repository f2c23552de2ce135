#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using log4net;
using NuGet;
using Squirrel;

#endregion

namespace Lornetec.CompareTool.Updater
{
    /// <summary>
    /// Decorator for original Squirrel.FileDownloader 
    /// </summary>
    public class CustomFileDownloader : IFileDownloader
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly FileDownloader _fileDownloader;

        public CustomFileDownloader(WebClient providedClient = null)
        {
            _fileDownloader = new FileDownloader(providedClient);
        }

        /// <summary>
        /// For RELEASES the download is only logged; the filtering happens in DownloadUrl.
        /// </summary>
        public async Task DownloadFile(string url, string targetFile, Action<int> progress)
        {
            if (targetFile == "RELEASES")
            {
                Log.Warn("Filtering " + targetFile + " " + url);
                Log.Warn("limit the range to show at least one hotfix after release");
            }

            await _fileDownloader.DownloadFile(url, targetFile, progress);
        }

        public async Task<byte[]> DownloadUrl(string url)
        {
            Log.Info("Squirrel.DownloadUrl: " + url);

            byte[] resultBytes = await _fileDownloader.DownloadUrl(url);

            // Any URL that contains "RELEASES" gets its content filtered.
            if (url.Contains("RELEASES"))
            {
                return FilterHotfixesFromReleases(resultBytes);
            }

            return resultBytes;
        }

        /// <summary>
        /// Walks the entries from newest to oldest. If the newest build number is a multiple of 100
        /// (a release), the input is returned unchanged. Otherwise, newer entries are dropped until
        /// the first release is reached, and that release plus everything older is kept. For
        /// example, builds 200, 201 and 300 stay as they are, while 200, 201 and 301 become 200. If
        /// no entry is a release, the result is empty.
        /// </summary>
        private byte[] FilterHotfixesFromReleases(byte[] resultBytes)
        {
            var reverseReleases = ReleaseEntry.ParseReleaseFile(UpdateHelper.BytesToString(resultBytes)).ToList();
            var filteredReleases = new List<ReleaseEntry>();
            bool hotfixesPossibleToAdd = false;

            for (int i = reverseReleases.Count; i > 0; i--)
            {
                var release = reverseReleases[i - 1];
                bool isLastVersion = i == reverseReleases.Count;
                bool isNumberedAsRelease = release.Version.Version.Build % 100 == 0;

                if (isLastVersion && isNumberedAsRelease)
                {
                    return resultBytes;
                }

                if (isNumberedAsRelease || hotfixesPossibleToAdd)
                {
                    hotfixesPossibleToAdd = true;
                    filteredReleases.Add(release);
                }
            }

            return UpdateHelper.StringToBytes(ReleasesToBytes(filteredReleases));
        }

        private string ReleasesToBytes(IReadOnlyList<ReleaseEntry> filteredReleases)
        {
            var sb = new StringBuilder();

            // The filtered list was collected newest first, so it is written in reverse to put the
            // oldest entry first again.
            for (int i = filteredReleases.Count; i > 0; i--)
            {
                var release = filteredReleases[i - 1];

                sb.AppendLine(release.EntryAsString);
            }

            return sb.ToString();
        }
    }
}
