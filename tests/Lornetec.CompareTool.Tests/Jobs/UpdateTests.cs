/*
 * Tests the update path of the program against a local Squirrel feed that each test writes into
 * its own temporary folder. The first test runs an update check inside a separate AppDomain whose
 * config points at that folder, and reads the results back through domain data. The second test
 * checks which RELEASES entries survive CustomFileDownloader. The third test drives
 * UpdateProgressWindowViewModel with two updaters, one that fails and one that finds nothing. It
 * checks that the window closes once for each, and that only the failure is published to
 * ExceptionsPubSub.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Lornetec.CompareTool.SettingsWindow;
using Lornetec.CompareTool.Updater;
using Lornetec.ExceptionHandling;
using NuGet;
using Squirrel;
using Xunit;

namespace Lornetec.CompareTool.Tests.Jobs
{
    public class UpdateTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a fresh GUID folder and
        /// its RELEASES file cannot clash with another test's.
        /// </summary>
        private readonly string _feed = Path.Combine(Path.GetTempPath(), "Lornetec.Tests", Guid.NewGuid().ToString("N"));

        public UpdateTests()
        {
            Directory.CreateDirectory(_feed);
        }

        /// <summary>
        /// SquirrelUpdater reads UpdateUrl from the app config, which Mono cannot change at run
        /// time: the check runs in a domain whose config names the feed.
        /// </summary>
        [Fact]
        public void LocalFeedOffersItsNewestRelease()
        {
            File.WriteAllText(Path.Combine(_feed, "RELEASES"), Entry("1.0.0") + "\n" + Entry("1.1.0"));
            var config = Path.Combine(_feed, "Tests.config");
            File.WriteAllText(config, $"<configuration><appSettings><add key=\"UpdateUrl\" value=\"{_feed}\" /></appSettings></configuration>");
            var domain = AppDomain.CreateDomain("Feed", null,
                new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            try
            {
                // Check is static, so no test instance has to cross into the new domain. Its
                // results come back only as domain data: a version string and an array of strings.
                domain.DoCallBack(Check);
                // The feed lists 1.0.0 and 1.1.0, and the check must report the higher one.
                Assert.Equal("1.1.0", domain.GetData("Newest"));
                // Running the settings window's check command must raise exactly one dialog
                // message, the one that asks whether to update.
                Assert.Equal(new[] { "Ask: " + Localization.AskForUpdateMsg_Settings }, (string[])domain.GetData("Messages"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// The expected results run as follows. With 1.0.300 last, all three entries are kept. With
        /// 1.0.301 last, 1.0.201 and 1.0.301 are dropped. With only 1.0.201 and 1.0.202, nothing is
        /// kept.
        /// </summary>
        [Theory]
        [InlineData("1.0.200 1.0.201 1.0.300", "1.0.200 1.0.201 1.0.300")]
        [InlineData("1.0.101 1.0.200 1.0.201 1.0.301", "1.0.101 1.0.200")]
        [InlineData("1.0.201 1.0.202", "")]
        public void HotfixesPastTheLastReleaseAreFilteredFromTheFeed(string feed, string kept)
        {
            var releases = Path.Combine(_feed, "RELEASES");
            // These entries are joined with CRLF, while the first test joins its two entries with
            // a bare LF.
            File.WriteAllText(releases, string.Join("\r\n", feed.Split(' ').Select(Entry)));

            // The downloader is given a local file path rather than a URL, and .Result blocks
            // until the filtered bytes arrive.
            var filtered = new CustomFileDownloader().DownloadUrl(releases).Result;

            // The filtered bytes are parsed back with Squirrel's own RELEASES parser. The versions
            // are joined with spaces, so a feed with nothing kept compares equal to "".
            Assert.Equal(kept, string.Join(" ", ReleaseEntry.ParseReleaseFile(filtered.BytesToString()).Select(r => r.Version)));
        }

        [Fact]
        public async Task ProgressWindowClosesWhenTheUpdateFailsOrFindsNothing()
        {
            using (var program = new ProgramContainer())
            {
                var errors = new List<Exception>();
                EventHandler<ExceptionEventArgs> error = (sender, args) => errors.Add(args.Exception);
                ExceptionsPubSub.Instance.HandlingRequested += error;
                try
                {
                    // The same check is run for both updaters. FailingUpdater comes first, then
                    // the updater the container resolves, which, going by the test name, finds
                    // nothing.
                    foreach (var updater in new[] { new FailingUpdater(), program.Get<IUpdater>() })
                    {
                        var viewModel = new UpdateProgressWindowViewModel(updater);
                        var closed = 0;
                        viewModel.CloseWindowEventHandler += (sender, args) => closed++;
                        await viewModel.UpdateInit();
                        // Each pass counts only its own view model's close events, and exactly one
                        // is expected.
                        Assert.Equal(1, closed);
                    }
                }
                finally
                {
                    ExceptionsPubSub.Instance.HandlingRequested -= error;
                }
                // Only FailingUpdater's RestartApp throws, so a single IOException is the one
                // error the two passes may report.
                Assert.IsType<IOException>(Assert.Single(errors));
            }
        }

        /// <summary>Finds an update, then cannot start the updated program.</summary>
        private sealed class FailingUpdater : IUpdater
        {
            public event EventHandler<string> UpdateCompleted;
            public event EventHandler UpdateFailed;
            public event EventHandler<UpdateProgressEventArgs> UpdateProgressChanged;
            /// <summary>
            /// No version is reported, yet TriggerUpdate still hands back a path and RestartApp
            /// throws an IOException carrying it.
            /// </summary>
            public Task<string> CheckForUpdateAndReturnNewestAvailableVersion() => Task.FromResult<string>(null);
            public Task<string> TriggerUpdate(UpdateStrategy strategy) => Task.FromResult(Path.GetTempPath());
            public bool IsUpdatePossible() => true;
            public void SetCurrentVersion() { }
            public string GetApplicationStartWithWindowsPath() => null;
            public void RestartApp(string newExePath) => throw new IOException(newExePath);
        }

        /// <summary>
        /// Builds one RELEASES line: a 40-character hash field, a package file name that carries
        /// the version, and a size of 1.
        /// </summary>
        private static string Entry(string version) => new string('0', 40) + " ElraVan-" + version + "-full.nupkg 1";

        private static void Check()
        {
            using (var program = new ProgramContainer())
            {
                // .Result blocks inside the callback, so the version is stored as a plain string
                // before the container is disposed.
                AppDomain.CurrentDomain.SetData("Newest", program.Get<IUpdater>().CheckForUpdateAndReturnNewestAvailableVersion().Result);
                program.Get<SettingsWindowViewModel>().CheckForUpdatesCommand.Execute(null);
                AppDomain.CurrentDomain.SetData("Messages", program.Dialogs.Messages.ToArray());
            }
        }
    }
}
