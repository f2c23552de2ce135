/*
 * Tests stored and session-only SettingsNamespace values against fresh per-user and all-users
 * folders under the temp directory. The constructor repoints SettingsStore's static folders before
 * every test. Each instance also uses its own random namespace, so one test's "<namespace>.json"
 * can never be read by another.
 */
using System;
using System.IO;
using Lornetec.Settings;
using Xunit;

namespace Lornetec.CompareTool.Tests.BaseLibraries
{
    /// <summary>
    /// Settings stores pointed at a temp folder; tests that change SettingsStore's folders share
    /// this collection so they do not run at the same time.
    /// </summary>
    [Collection("SettingsStore")]
    public class SettingsTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own namespace and
        /// settings file name.
        /// </summary>
        private readonly string _ns = "Tests." + Guid.NewGuid().ToString("N");

        public SettingsTests()
        {
            var root = Path.Combine(Path.GetTempPath(), "Lornetec.Tests", Guid.NewGuid().ToString("N"));
            SettingsStore.RootFolder = Path.Combine(root, "User");
            SettingsStore.AllUsersFolder = Path.Combine(root, "AllUsers");
        }

        [Fact]
        public void PerUserValueIsPersistedAndReadBackByANewNamespace()
        {
            var flag = new SettingsNamespace(_ns).Bool("Flag", true);
            var attributes = new SettingsNamespace(_ns).Enum("Attributes", FileAttributes.Normal);
            Assert.True(flag.Value);

            flag.Value = false;
            attributes.Value = FileAttributes.ReadOnly | FileAttributes.Hidden;

            // Setting a persisted value creates "<namespace>.json" in RootFolder. The reads below
            // go through new SettingsNamespace objects, so they show the values come back from
            // storage, including a combined flags value like ReadOnly | Hidden.
            Assert.True(File.Exists(Path.Combine(SettingsStore.RootFolder, _ns + ".json")));
            Assert.False(new SettingsNamespace(_ns).Bool("Flag", true).Value);
            Assert.Equal(FileAttributes.ReadOnly | FileAttributes.Hidden,
                new SettingsNamespace(_ns).Enum("Attributes", FileAttributes.Normal).Value);
        }

        [Fact]
        public void SessionOnlyValueIsNotPersisted()
        {
            var setting = new SettingsNamespace(_ns).String("Name", "none", SettingsType.SessionOnly);

            setting.Value = "session";

            Assert.Equal("session", new SettingsNamespace(_ns).String("Name", "none", SettingsType.SessionOnly).Value);
            // The second namespace object still sees "session", yet the user folder was never
            // created, so a session-only value is never written to disk.
            Assert.False(Directory.Exists(SettingsStore.RootFolder));
        }

        [Fact]
        public void StoresAreReadInTheListedOrder()
        {
            Directory.CreateDirectory(SettingsStore.AllUsersFolder);
            // The all-users file holds Accepted as "True" before either setting is read.
            File.WriteAllText(Path.Combine(SettingsStore.AllUsersFolder, _ns + ".json"), "{ \"Accepted\": \"True\" }");
            var machineFirst = new SettingsNamespace(_ns).Bool("Accepted", false,
                SettingsType.LocalAllUsers, SettingsType.LocalCurrentUserOnly, SettingsType.SessionOnly);
            var userFirst = new SettingsNamespace(_ns).Bool("Accepted", false,
                SettingsType.LocalCurrentUserOnly, SettingsType.LocalAllUsers);

            machineFirst.Value = false;

            // machineFirst still reads True after being set to false, because the all-users store
            // is listed first and holds True. userFirst lists the current-user store first and
            // reads false.
            Assert.True(machineFirst.Value);
            Assert.False(userFirst.Value);
        }
    }
}
