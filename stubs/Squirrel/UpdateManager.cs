// Stand-in for Squirrel.Windows 1.x (the installer and updater), which is not served here: a
// small working updater over a RELEASES feed at a folder or http address. An installed copy runs
// from <root>/app-<version>/; packages are downloaded to <root>/packages/ and checked against
// their SHA1, and the newest full package's lib/ content is unpacked into <root>/app-<version>/.
// Delta packages are never applied: only full ones are.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using NuGet;

namespace Squirrel
{
    /// <summary>An update manager, as the shortcut helpers take it.</summary>
    public interface IUpdateManager : IDisposable
    {
    }

    /// <summary>What CheckForUpdate found.</summary>
    public class UpdateInfo
    {
        internal UpdateInfo(ReleaseEntry currentlyInstalledVersion, ReleaseEntry futureReleaseEntry, List<ReleaseEntry> releasesToApply)
        {
            CurrentlyInstalledVersion = currentlyInstalledVersion;
            FutureReleaseEntry = futureReleaseEntry;
            ReleasesToApply = releasesToApply;
        }

        /// <summary>The feed's entry for the installed version; null when not installed or not in the feed.</summary>
        public ReleaseEntry CurrentlyInstalledVersion { get; }

        /// <summary>The newest full release of the feed.</summary>
        public ReleaseEntry FutureReleaseEntry { get; }

        /// <summary>The full releases newer than the installed one (only the newest when nothing is installed).</summary>
        public List<ReleaseEntry> ReleasesToApply { get; }
    }

    public class UpdateManager : IUpdateManager
    {
        private readonly string urlOrPath;
        private readonly string rootDirectory;
        private readonly IFileDownloader urlDownloader;

        /// <summary>applicationName is taken for Squirrel's signature; the root directory is
        /// rootDirectory, else the parent of the running app-&lt;version&gt; folder, else the running folder.</summary>
        public UpdateManager(string urlOrPath, string applicationName = null, string rootDirectory = null, IFileDownloader urlDownloader = null)
        {
            this.urlOrPath = urlOrPath;
            this.rootDirectory = rootDirectory ?? DefaultRootDirectory();
            this.urlDownloader = urlDownloader ?? new FileDownloader();
        }

        /// <summary>The version in the name of the app-&lt;version&gt; folder the executable (by default
        /// this program) runs from; null outside such a folder.</summary>
        public SemanticVersion CurrentlyInstalledVersion(string executable = null)
        {
            return AppFolderVersion(executable != null ? Path.GetDirectoryName(executable) : RunningFolder());
        }

        /// <summary>Reads the feed's RELEASES file and compares it with the installed version.</summary>
        public async Task<UpdateInfo> CheckForUpdate(bool ignoreDeltaUpdates = false, Action<int> progress = null)
        {
            if (string.IsNullOrWhiteSpace(urlOrPath))
            {
                throw new InvalidOperationException("No update feed address was given.");
            }

            var feed = await urlDownloader.DownloadUrl(FeedAddress("RELEASES"));
            var fullReleases = ReleaseEntry.ParseReleaseFile(Encoding.UTF8.GetString(feed))
                .Where(r => !r.IsDelta)
                .OrderBy(r => r.Version)
                .ToList();
            var installed = CurrentlyInstalledVersion();
            var newest = fullReleases.LastOrDefault();
            var toApply = installed == null
                ? fullReleases.Skip(fullReleases.Count - 1).ToList()
                : fullReleases.Where(r => r.Version > installed).ToList();
            progress?.Invoke(100);
            return new UpdateInfo(fullReleases.FirstOrDefault(r => r.Version == installed), newest, toApply);
        }

        /// <summary>Downloads each package into &lt;root&gt;/packages/; a package whose SHA1 differs
        /// from its entry is deleted and InvalidDataException thrown.</summary>
        public async Task DownloadReleases(IEnumerable<ReleaseEntry> releasesToDownload, Action<int> progress = null)
        {
            var releases = releasesToDownload.ToList();
            var packagesFolder = Directory.CreateDirectory(Path.Combine(rootDirectory, "packages")).FullName;
            for (var i = 0; i < releases.Count; i++)
            {
                var done = i;
                var target = Path.Combine(packagesFolder, releases[i].Filename);
                await urlDownloader.DownloadFile(FeedAddress(releases[i].Filename), target, p => progress?.Invoke((done * 100 + p) / releases.Count));
                if (!string.Equals(Sha1Of(target), releases[i].SHA1, StringComparison.OrdinalIgnoreCase))
                {
                    File.Delete(target);
                    throw new InvalidDataException($"The downloaded {releases[i].Filename} does not match its SHA1.");
                }
            }

            progress?.Invoke(100);
        }

        /// <summary>Unpacks the newest downloaded package's lib/net45/ (else lib/&lt;first&gt;/) content into
        /// &lt;root&gt;/app-&lt;version&gt;/ and returns that folder.</summary>
        public Task<string> ApplyReleases(UpdateInfo updateInfo, Action<int> progress = null)
        {
            var release = updateInfo.ReleasesToApply.OrderBy(r => r.Version).Last();
            var appFolder = Path.Combine(rootDirectory, "app-" + release.Version);
            using (var package = ZipFile.OpenRead(Path.Combine(rootDirectory, "packages", release.Filename)))
            {
                var files = package.Entries.Where(e => e.Name.Length > 0 && e.FullName.StartsWith("lib/", StringComparison.OrdinalIgnoreCase)).ToList();
                var libFolder = files.Any(e => e.FullName.StartsWith("lib/net45/", StringComparison.OrdinalIgnoreCase))
                    ? "lib/net45/"
                    : files.Select(e => e.FullName.Substring(0, e.FullName.IndexOf('/', 4) + 1)).FirstOrDefault(f => f.Length > 0)
                      ?? throw new InvalidDataException($"{release.Filename} has no lib folder.");
                foreach (var entry in files.Where(e => e.FullName.StartsWith(libFolder, StringComparison.OrdinalIgnoreCase)))
                {
                    var target = Path.Combine(appFolder, Uri.UnescapeDataString(entry.FullName.Substring(libFolder.Length)));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    entry.ExtractToFile(target, true);
                }
            }

            progress?.Invoke(100);
            return Task.FromResult(appFolder);
        }

        /// <summary>Starts exeToStart (by default this program's executable, by file name) from the
        /// newest app-&lt;version&gt; folder and exits this process.</summary>
        public static void RestartApp(string exeToStart = null, string arguments = null)
        {
            var root = DefaultRootDirectory();
            var newestApp = Directory.GetDirectories(root, "app-*")
                .Where(d => AppFolderVersion(d) != null)
                .OrderBy(AppFolderVersion)
                .LastOrDefault() ?? RunningFolder();
            var exeName = Path.GetFileName(exeToStart ?? Assembly.GetEntryAssembly().Location);
            Process.Start(new ProcessStartInfo(Path.Combine(newestApp, exeName), arguments ?? string.Empty));
            Environment.Exit(0);
        }

        /// <summary>Nothing is held open between calls.</summary>
        public void Dispose()
        {
        }

        private string FeedAddress(string fileName)
        {
            return urlOrPath.TrimEnd('/', '\\') + "/" + fileName;
        }

        private static string Sha1Of(string file)
        {
            using (var sha1 = SHA1.Create())
            using (var stream = File.OpenRead(file))
            {
                return BitConverter.ToString(sha1.ComputeHash(stream)).Replace("-", string.Empty);
            }
        }

        private static string RunningFolder()
        {
            return AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }

        private static string DefaultRootDirectory()
        {
            var running = RunningFolder();
            return AppFolderVersion(running) != null ? Path.GetDirectoryName(running) : running;
        }

        /// <summary>The version in an app-&lt;version&gt; folder name; null for any other folder.</summary>
        private static SemanticVersion AppFolderVersion(string folder)
        {
            var name = Path.GetFileName(folder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
            return name.StartsWith("app-", StringComparison.OrdinalIgnoreCase) && SemanticVersion.TryParse(name.Substring(4), out var version)
                ? version
                : null;
        }
    }
}
