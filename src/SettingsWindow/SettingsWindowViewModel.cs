using System.Windows.Input;
using Lornetec.AppInsights;
using Lornetec.CompareTool.ComparisonDisplay;
using Lornetec.CompareTool.Updater;
using Lornetec.ExceptionHandling;
using Lornetec.Utilities.Windows;
using Lornetec.WPF;

namespace Lornetec.CompareTool.SettingsWindow
{
    /// <summary>
    /// The settings window: each option reads and writes its setting directly, so the window shows
    /// the stored values each time it opens.
    /// </summary>
    public class SettingsWindowViewModel
    {
        private const string LogsZipFilter = "Zip archive (*.zip)|*.zip";

        private readonly IUpdater updater;
        private readonly UpdaterState updaterState;
        private readonly IUpdateProgressDialogService updateProgressDialogService;
        private readonly IStartOnStartupService startOnStartupService;
        private readonly LogZipper logZipper;
        private readonly ISaveFileDialogService saveFileDialogService;
        private readonly IDialogService dialogService;

        public SettingsWindowViewModel(
            IUpdater updater,
            UpdaterState updaterState,
            IUpdateProgressDialogService updateProgressDialogService,
            IStartOnStartupService startOnStartupService,
            LogZipper logZipper,
            ISaveFileDialogService saveFileDialogService,
            IDialogService dialogService)
        {
            this.updater = updater;
            this.updaterState = updaterState;
            this.updateProgressDialogService = updateProgressDialogService;
            this.startOnStartupService = startOnStartupService;
            this.logZipper = logZipper;
            this.saveFileDialogService = saveFileDialogService;
            this.dialogService = dialogService;
            GetErrorLogsCommand = new SafeCommand(GetErrorLogs);
            CheckForUpdatesCommand = new SafeCommand(CheckForUpdates);
        }

        /// <summary>Start with Windows; the Run entry is written or removed at once.</summary>
        public bool LaunchOnLogin
        {
            get => Settings.LaunchOnLogin.Value;
            set
            {
                Settings.LaunchOnLogin.Value = value;
                startOnStartupService.CheckAndUpdateStartUpWithWindows();
            }
        }

        public bool IsHotkeyEnabled
        {
            get => Settings.IsHotkeyEnabled.Value;
            set => Settings.IsHotkeyEnabled.Value = value;
        }

        public bool SendErrorReports
        {
            get => Settings.ReportExceptionsAndUsage.Value;
            set => Settings.ReportExceptionsAndUsage.Value = value;
        }

        /// <summary>Usage statistics; telemetry follows the setting at once.</summary>
        public bool SendUsageStatistics
        {
            get => Settings.CollectAppInsights.Value;
            set
            {
                Settings.CollectAppInsights.Value = value;
                TelemetryClientProvider.IsActive = value;
            }
        }

        /// <summary>The label asks to disable; takes effect at the next start (App.InitializeRenderMode).</summary>
        public bool DisableHardwareAcceleration
        {
            get => !Settings.EnableHardwareRendering.Value;
            set => Settings.EnableHardwareRendering.Value = !value;
        }

        public string Version => VersionProvider.Current;

        public ICommand GetErrorLogsCommand { get; }

        public ICommand CheckForUpdatesCommand { get; }

        private void GetErrorLogs()
        {
            var targetPath = saveFileDialogService.GetPathFromDialog(Localization.SaveLogsBtnContent_Settings,
                $"{Localization.AppName} logs.zip", LogsZipFilter);
            if (!string.IsNullOrWhiteSpace(targetPath))
            {
                logZipper.ZipLogs(targetPath);
            }
        }

        /// <summary>
        /// async void: SafeCommand takes an Action; the updater logs and swallows its own failures.
        /// </summary>
        private async void CheckForUpdates()
        {
            if (updaterState.IsUpdateInProgress)
            {
                dialogService.Info(Localization.UpdateInProgressMsg_Settings);
                return;
            }

            var newestVersion = await updater.CheckForUpdateAndReturnNewestAvailableVersion();
            if (string.IsNullOrWhiteSpace(newestVersion))
            {
                dialogService.Info(Localization.UpdateNotNeededMsg_Settings);
            }
            else if (dialogService.AskYesNoQuestion(Localization.AskForUpdateMsg_Settings))
            {
                StartUpdate();
            }
        }

        /// <summary>
        /// UpdateAndRestart's signature names a WPF Window; kept out of CheckForUpdates so that the
        /// rest of it also runs where WPF is absent (tests under Mono).
        /// </summary>
        private void StartUpdate()
        {
            updateProgressDialogService.UpdateAndRestart();
        }
    }
}
