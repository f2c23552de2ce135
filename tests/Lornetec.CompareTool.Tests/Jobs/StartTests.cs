/*
 * Tests startup, launching and licensing with the Program, Server and Key helpers imported from
 * ActivationTests. The launch tests follow the windows opened in order: Terms until the terms are
 * accepted, then Activation until a key is activated, then the Selector. The migration tests write
 * a legacy activation file with the Legacy helper, using times relative to Now. They check that it
 * is turned into a current activation only when the server confirms it. Settings are static, so
 * each test sets the flags it depends on.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lornetec.Licensing;
using Newtonsoft.Json;
using Xunit;
using static Lornetec.CompareTool.Tests.Jobs.ActivationTests;

namespace Lornetec.CompareTool.Tests.Jobs
{
    public class StartTests
    {
        /// <summary>
        /// Now is captured once in Unix seconds and Day is 86400, so expiry and issue times in the
        /// tests sit whole days around the test run.
        /// </summary>
        private static readonly long Now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        private static readonly long Day = (long)TimeSpan.FromDays(1).TotalSeconds;

        [Fact]
        public void SetupEndsInTheActivationWindowWhenTheServerRefuses()
        {
            using (var program = Program())
            {
                // With the terms marked accepted, Setup goes straight to activation and skips the
                // Terms window.
                Settings.TcHasBeenAccepted.Value = true;

                program.Get<CompareToolInitializer>().Setup();

                // Setup finishes in the background, so the test waits up to 20 seconds for the
                // first window before checking which one it was.
                Assert.True(SpinWait.SpinUntil(() => program.Windows.Opened.Any(), TimeSpan.FromSeconds(20)));
                Assert.Equal(new[] { "Activation" }, program.Windows.Opened);
                Assert.False(program.Get<Validator>().Activated);
                Assert.False(Settings.NotInstalled.Value);
                Assert.Empty(program.Notifications.Balloons);
            }
        }

        [Fact]
        public void SecondStartOpensTermsFirst()
        {
            using (var program = Program())
            {
                // Without accepted terms, Launch opens only the Terms window.
                program.Get<MainUiLauncher>().Launch();
                Assert.Equal(new[] { "Terms" }, program.Windows.Opened);
                Assert.False(program.Get<Validator>().Activated);
            }
        }

        [Fact]
        public async Task LaunchOpensTermsThenActivationThenTheSelectorOnceTheUserActivates()
        {
            using (var program = Program(new Server()))
            {
                var launcher = program.Get<MainUiLauncher>();
                launcher.Launch();
                Settings.TcHasBeenAccepted.Value = true;
                // The fake accepts the terms as closing the dialog would, which continues to
                // Activation; the second Launch opens Activation again, since no key is active
                // yet.
                program.Windows.AcceptTerms();
                launcher.Launch();
                Assert.Equal(new[] { "Terms", "Activation", "Activation" }, program.Windows.Opened);

                // The list then gains two Selector entries: one during activation and one from the
                // following Launch.
                await program.Get<Validator>().Activate(Key, false);
                launcher.Launch();
                Assert.Equal(new[] { "Terms", "Activation", "Activation", "Selector", "Selector" }, program.Windows.Opened);
            }
        }

        [Fact]
        public void HotKeyNeverRegisteredIsDisposedQuietly()
        {
            new HotKey(System.Windows.Input.Key.F12, KeyModifier.Ctrl | KeyModifier.Shift, null, false).Dispose();
        }

        [Fact]
        public async Task MigrationKeepsTheLegacyActivationWhenTheServerRefuses()
        {
            using (var program = Program())
            {
                var store = Legacy(program, Now + Day, Now - Day);
                var migration = program.Get<LicenseMigrationHandler>();

                // Both a key and an empty key are tried; with the server not confirming, the
                // legacy file stays and neither validator becomes activated.
                await migration.MigrateFromOldLicenseIfNeeded(Key);
                await migration.MigrateFromOldLicenseIfNeeded("");

                Assert.True(File.Exists(store.FilePath));
                Assert.False(program.Get<LegacyValidator>().Activated);
                Assert.False(program.Get<Validator>().Activated);
            }
        }

        [Theory]
        [InlineData(Key)]
        [InlineData("")]
        public async Task MigrationActivatesByTheKeyElseByTheConfirmedLegacyActivation(string productKey)
        {
            var server = new Server { Confirms = true };
            using (var program = Program(server))
            {
                // The expiry is two days minus a minute away, and LicenseRemaining reports 2, so
                // partial days round up (172740 s ≈ 1.9993 days gives 2).
                var store = Legacy(program, Now + 2 * Day - 60, Now - Day);

                await program.Get<LicenseMigrationHandler>().MigrateFromOldLicenseIfNeeded(productKey);

                var validator = program.Get<Validator>();
                bool byKey = productKey != "";
                // With a key, the server receives it once, the legacy file is deleted and the full
                // license has no remaining days; with an empty key, the confirmed legacy trial is
                // carried over and its file kept.
                Assert.Equal(byKey ? new[] { Key } : new string[0], server.Keys);
                Assert.Equal(byKey, !File.Exists(store.FilePath));
                Assert.Equal(byKey ? ("Ann", false, null) : ("Ann", true, (int?)2),
                    (validator.ValidatedName, validator.IsTrial, validator.LicenseRemaining));
                Assert.True(File.Exists(server.Licence));
            }
        }

        [Fact]
        public void LegacyValidatorRefusesUnconfirmedSetBackAndExpiredActivationsAndKeepsTheFirstTrialExpiry()
        {
            var server = new Server();
            using (var program = Program(server))
            {
                var legacy = program.Get<LegacyValidator>();
                var validator = program.Get<Validator>();
                // No legacy file means nothing to activate.
                Assert.False(legacy.SetActivation());

                // An expired, unconfirmed activation is refused without marking the trial expired.
                Legacy(program, Now - Day, Now - 9 * Day);
                Assert.False(legacy.SetActivation());
                Assert.False(validator.IsTrialExpired());

                server.Confirms = true;
                // An activation issued a day in the future is refused even though the server
                // confirms.
                Legacy(program, Now + Day, Now + Day);
                Assert.False(legacy.SetActivation());
                Assert.False(validator.IsTrialExpired());

                // A confirmed but expired trial is refused, reports -1 remaining days and marks
                // the trial expired.
                Legacy(program, Now - Day, Now - 9 * Day);
                Assert.False(legacy.SetActivation());
                Assert.Equal(-1, legacy.LicenseRemaining);
                Assert.True(validator.IsTrialExpired());

                // A valid three-day trial is accepted with its stored fields, yet the trial stays
                // expired, so the expiry seen first is kept.
                Legacy(program, Now + 3 * Day - 60, Now - Day);
                Assert.True(legacy.SetActivation());
                Assert.Equal(("Ann", "signed", true, (int?)3),
                    (legacy.ValidatedName, legacy.ActivationString, legacy.IsTrial, legacy.LicenseRemaining));
                Assert.True(validator.IsTrialExpired());
            }
        }

        /// <summary>Writes Ann's legacy trial activation.</summary>
        private static LegacyActivationStore Legacy(ProgramContainer program, long expires, long issued)
        {
            // Each call overwrites the store's file with one trial for "Ann", so a later call
            // replaces the earlier activation.
            var store = program.Get<LegacyActivationStore>();
            File.WriteAllText(store.FilePath, JsonConvert.SerializeObject(new LegacyActivation
            {
                ValidatedName = "Ann", ActivationString = "signed", IsTrial = true, Expires = expires, Issued = issued
            }));
            return store;
        }
    }
}
