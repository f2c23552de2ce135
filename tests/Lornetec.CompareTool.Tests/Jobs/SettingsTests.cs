/*
 * Tests the settings window view model, whose option setters write straight through to the
 * Settings store, the per-user Run registry key and a JSON settings file. A second view model
 * built afterwards must read the same values back. The other test drives the log-zip and
 * update-check commands through the container's fake window and dialog services and inspects what
 * they recorded.
 */
using System;
using System.IO;
using Autofac;
using Lornetec.AppInsights;
using Lornetec.CompareTool.ComparisonDisplay;
using Lornetec.CompareTool.SettingsWindow;
using Lornetec.CompareTool.Updater;
using Lornetec.ExceptionHandling;
using Lornetec.Utilities.Windows;
using Microsoft.Win32;
using Xunit;

namespace Lornetec.CompareTool.Tests.Jobs
{
    public class SettingsTests
    {
        [Fact]
        public void OptionsAreStoredAndReadBackByANewWindow()
        {
            // The per-user Run key holds the autostart entry; its old value is saved first and
            // restored in finally, because the test writes to the real registry.
            const string runKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
            using (var program = new ProgramContainer())
            using (var run = Registry.CurrentUser.CreateSubKey(runKey))
            {
                var before = run.GetValue("ElraVan");
                var window = program.Get<SettingsWindowViewModel>();
                // Read through a new key each time: Mono's registry shows a key opened earlier no
                // change that another, since closed, key made.
                Func<object> stored = () =>
                {
                    using (var key = Registry.CurrentUser.OpenSubKey(runKey)) return key.GetValue("ElraVan");
                };
                try
                {
                    // Turning LaunchOnLogin on stores the assembly path under the entry, and
                    // turning it off removes the value.
                    window.LaunchOnLogin = true;
                    Assert.Equal(typeof(SettingsWindowViewModel).Assembly.Location, stored());
                    window.LaunchOnLogin = false;
                    Assert.Null(stored());
                    window.IsHotkeyEnabled = false;
                    window.SendErrorReports = true;
                    window.SendUsageStatistics = true;
                    window.DisableHardwareAcceleration = true;
                    // Turning on usage statistics activates the shared telemetry client, which
                    // finally switches off again so later tests send nothing.
                    Assert.True(TelemetryClientProvider.IsActive);
                }
                finally
                {
                    TelemetryClientProvider.IsActive = false;
                    // When there was no value before, setting LaunchOnLogin to false has already
                    // removed it, so nothing needs restoring.
                    if (before != null)
                    {
                        using (var key = Registry.CurrentUser.CreateSubKey(runKey)) key.SetValue("ElraVan", before);
                    }
                }

                // Some stored names are inverted or renamed from the window's options:
                // DisableHardwareAcceleration true is stored as EnableHardwareRendering false, and
                // SendErrorReports and SendUsageStatistics map to ReportExceptionsAndUsage and
                // CollectAppInsights.
                Assert.Equal(new[] { false, false, true, true, false }, new[] { Settings.LaunchOnLogin.Value,
                    Settings.IsHotkeyEnabled.Value, Settings.ReportExceptionsAndUsage.Value,
                    Settings.CollectAppInsights.Value, Settings.EnableHardwareRendering.Value });
                Assert.True(File.Exists(program.PathOf("User/Lornetec.CompareTool.json")));
                // A new view model must read the stored values back, giving the window's original
                // view of each option.
                var fresh = program.Get<SettingsWindowViewModel>();
                Assert.Equal(new[] { false, false, true, true, true }, new[] { fresh.LaunchOnLogin,
                    fresh.IsHotkeyEnabled, fresh.SendErrorReports, fresh.SendUsageStatistics, fresh.DisableHardwareAcceleration });
            }
        }

        [Fact]
        public void LogsAreZippedAndNoUpdateIsFoundWhileUpdatesAreOff()
        {
            using (var program = new ProgramContainer())
            {
                // A uniquely named log in the real log folder can be found in the archive by name
                // without clashing with other logs, and it is deleted in finally.
                var log = Path.Combine(LogZipper.LogFolder, "Tests-" + Guid.NewGuid().ToString("N") + ".log");
                Directory.CreateDirectory(LogZipper.LogFolder);
                File.WriteAllText(log, "entry");
                // The fake save dialog answers with this path, so the zip is written inside the
                // test's folder.
                program.Windows.SavePath = program.PathOf("logs.zip");
                var window = program.Get<SettingsWindowViewModel>();
                try
                {
                    window.GetErrorLogsCommand.Execute(null);
                    window.CheckForUpdatesCommand.Execute(null);
                }
                finally
                {
                    File.Delete(log);
                }

                // Zip headers store entry names uncompressed, so the archive's raw text contains
                // the log's file name.
                Assert.Contains(Path.GetFileName(log), File.ReadAllText(program.Windows.SavePath));
                Assert.Equal(new[] { "Save Zip archive (*.zip)|*.zip" }, program.Windows.Opened);
                // The update check ends in a single info message saying no update is needed.
                Assert.Equal(new[] { "Info: " + Localization.UpdateNotNeededMsg_Settings }, program.Dialogs.Messages);
            }
        }
    }
}
