/*
 * Checks for, downloads and applies application updates through Squirrel's UpdateManager, using an
 * update URL read from the app settings, and then restarts into the updated executable. Each
 * operation builds a fresh UpdateManager into the shared updateManager field and uses it inside a
 * using block, and RestartApp disposes whatever that field last held. The shared UpdaterState flag
 * blocks checks and new updates while TriggerUpdate runs. Results reach callers through the three
 * events and through VersionProvider, whose logic is swapped so the shown version matches the
 * installed or updated one. A blank URL turns every operation into a no-op.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using Lornetec.CompareTool.CompareSelector;
using Lornetec.CompareTool.SettingsWindow;
using Lornetec.ExceptionHandling;
using log4net;
using NuGet;
using Squirrel;

namespace Lornetec.CompareTool.Updater
{
    public partial class SquirrelUpdater : IUpdater
    {
        /// <summary>
        /// Shared with other users of the same UpdaterState instance, so its IsUpdateInProgress
        /// flag can block checks and updates started from elsewhere.
        /// </summary>
        private readonly UpdaterState updaterState;
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly string updateUrl;
        /// <summary>
        /// Holds the manager from the most recent operation so that RestartApp can dispose it
        /// before restarting.
        /// </summary>
        private UpdateManager updateManager;

        public event EventHandler<string> UpdateCompleted;
        public event EventHandler UpdateFailed;
        public event EventHandler<UpdateProgressEventArgs> UpdateProgressChanged;

        public SquirrelUpdater(UpdaterState updaterState)
        {
            this.updaterState = updaterState;
            // A missing setting becomes an empty string, which makes IsUpdatePossible false, so
            // every public operation returns early.
            updateUrl = ConfigurationManager.AppSettings[Settings.UpdateUrl] ?? string.Empty;
        }

        public void SetCurrentVersion()
        {
            if (!IsUpdatePossible())
            {
                return;
            }

            updateManager = new UpdateManager(updateUrl);
            using (updateManager)
            {
                SemanticVersion version = updateManager.CurrentlyInstalledVersion();

                // If Squirrel reports no installed version, the VersionProvider logic is left as
                // it was.
                if (version != null && version.Version != null)
                {
                    string versionFromSquirrel = version.Version.ToString(VERSION_PRINT);

                    if (string.IsNullOrWhiteSpace(versionFromSquirrel))
                    {
                        VersionProvider.RevertToDefaultLogic();
                        return;
                    }

                    // The lambda captures the formatted local string, so the provider keeps
                    // returning this fixed value.
                    VersionProvider.ReplaceCurrentLogic(() => versionFromSquirrel);
                }
            }
        }

        public string GetApplicationStartWithWindowsPath()
        {
            string userProfile = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string applicationFolderPath = Path.Combine(userProfile, APPLICATION_FOLDER, UPDATED_ELRAVAN_FOLDER_NAME);
            // The executable name is the AppDomain friendly name placed between a prefix constant
            // and a suffix constant, and it is joined to the folder with a forward slash rather
            // than Path.Combine.
            string exeFileName = APPLICATION_EXE_FILENAME_BEGINING + AppDomain.CurrentDomain.FriendlyName + APPLICATION_EXE_FILENAME_ENDING;
            string newExePath = $"{applicationFolderPath}/{exeFileName}";

            Log.Info(NEW_PATH_CREATED);
            return newExePath;
        }

        public void RestartApp(string newExePath)
        {
            // Disposes the manager left from the last operation, if there is one, before
            // Squirrel's static restart takes over.
            updateManager?.Dispose();
            UpdateManager.RestartApp(newExePath);
        }

        public async Task<string> CheckForUpdateAndReturnNewestAvailableVersion()
        {
            // Null comes back in several cases: updates disabled, an update already running, no
            // releases to apply, or an error. Callers cannot tell these cases apart.
            if (!IsUpdatePossible() || updaterState.IsUpdateInProgress)
            {
                return null;
            }

            try
            {
                updateManager = new UpdateManager(updateUrl);

                using (updateManager)
                {
                    var updateInfo = await updateManager.CheckForUpdate();
                    if (updateInfo.ReleasesToApply != null && updateInfo.ReleasesToApply.Any())
                    {
                        updateManager.Dispose();
                        
                        // The null-conditional chain yields null when the future release entry or
                        // any of its version parts is missing.
                        var version = updateInfo.FutureReleaseEntry?.Version?.Version?.ToString(VERSION_PRINT);
                        Log.Debug($"FutureReleaseEntry?.Version?.Version {version}");
                        return version;
                    }
                }
            }
            catch (WebException webException)
            {
                // Network failures are only logged, while any other exception is also forwarded to
                // ExceptionsPubSub.
                Log.Error(CHECK_FOR_UPDATE_ERROR, webException);
            }
            catch (Exception ex)
            {
                Log.Error(CHECK_FOR_UPDATE_ERROR, ex);
                ExceptionsPubSub.Instance.RequestHandling(ex);
            }

            return null;
        }

        public async Task<string> TriggerUpdate(UpdateStrategy strategy = UpdateStrategy.StandardSquirrel)
        {
            if (!IsUpdatePossible() || updaterState.IsUpdateInProgress)
            {
                return null;
            }

            try
            {
                // The flag is set inside the try block, so the finally block clears it on every
                // exit path, including a return from the switch and an exception.
                updaterState.IsUpdateInProgress = true;
                Log.Debug(INFO_GET_UPDATE);
                Log.Info($"Attempting update using {strategy} strategy");

                switch (strategy)
                {
                    case UpdateStrategy.StandardSquirrel:
                        // Delta updates are allowed in both branches; the branches differ only in
                        // the file downloader they pass.
                        return await UpdateAppAsync(updateUrl, ignoreDeltaUpdates: false);
                    case UpdateStrategy.AutoUpdate:
                    default:
                        // Any strategy other than StandardSquirrel, including AutoUpdate, goes
                        // through the custom downloader.
                        var fileDownloader = new CustomFileDownloader(null);
                        return await UpdateAppAsync(updateUrl, ignoreDeltaUpdates: false, fileDownloader: fileDownloader);
                }
            }
            catch (Exception ex)
            {
                Log.Error(CHECK_FOR_UPDATE_ERROR, ex);
                // UpdateFailed is raised before the exception is forwarded, and the method then
                // returns null once the finally block has run.
                UpdateFailedEvent();
                ExceptionsPubSub.Instance.RequestHandling(ex);
            }
            finally
            {
                updaterState.IsUpdateInProgress = false;
            }
            return null;
        }

        public bool IsUpdatePossible()
        {
            return !string.IsNullOrWhiteSpace(this.updateUrl);
        }

        /// <summary>
        /// Callers pass the update URL as directoryPath.
        /// </summary>
        private async Task<string> UpdateAppAsync(string directoryPath, bool ignoreDeltaUpdates, IFileDownloader fileDownloader = null)
        {
            if (fileDownloader == null)
            {
                Log.Debug("No file downloader set - using the default one.");
            }

            Log.Debug("Checking for update...");
            // A null downloader leaves Squirrel to use its default downloader; the two nulls in
            // the middle use the constructor's defaults.
            updateManager = new UpdateManager(directoryPath, null, null, fileDownloader);
            using (updateManager)
            {
                var updateInfo = await updateManager.CheckForUpdate(ignoreDeltaUpdates);
                Log.Debug("Checked for update finished.");
                if (updateInfo?.ReleasesToApply == null || !updateInfo.ReleasesToApply.Any())
                {
                    Log.Debug("Downloading releases - not found any.");
                    updateInfo = null;
                    // When nothing needs applying, no event is raised and no download happens.
                    return null;
                }

                Log.Debug($"Installed version: {updateInfo?.CurrentlyInstalledVersion?.Version?.Version?.ToString(3)}, available update: {updateInfo?.FutureReleaseEntry?.Version?.Version?.ToString(3)}");
                var maxReleaseVersion = updateInfo.ReleasesToApply.Max(x => x.Version)?.Version;
                Log.Debug($"Max available version to apply: {maxReleaseVersion}");

                Log.Debug("Downloading releases...");
                // ProgressChangedEvent is the progress callback, so each progress report from the
                // download raises UpdateProgressChanged.
                await this.updateManager.DownloadReleases(updateInfo.ReleasesToApply, ProgressChangedEvent);

                Log.Debug("Applying releases...");
                // The returned root directory becomes the result of TriggerUpdate.
                string rootAppDirectory = await updateManager.ApplyReleases(updateInfo);

                Log.Debug($"Root app directory {rootAppDirectory}");
                updateManager.Dispose();

                // Completion is reported only after download and apply have both finished without
                // throwing.
                UpdateCompletedEvent(maxReleaseVersion?.ToString(3));

                return rootAppDirectory;
            }
        }

        /// <summary>
        /// Exceptions thrown by subscribers are caught here, so a faulty handler cannot abort the
        /// download.
        /// </summary>
        private void ProgressChangedEvent(int progress)
        {
            Log.Info($"Update progress {progress}");
            try
            {
                this.UpdateProgressChanged?.Invoke(this, new UpdateProgressEventArgs(progress));
            }
            catch (Exception ex)
            {
                ExceptionsPubSub.Instance.RequestHandling(ex);
            }
        }

        /// <summary>
        /// Because subscriber exceptions are caught here, a faulty handler cannot make
        /// TriggerUpdate report a failed update.
        /// </summary>
        private void UpdateCompletedEvent(string newVersion)
        {
            try
            {
                Log.Debug("UpdateCompletedEvent method execution");
                // From this point the displayed version is the new version followed by a suffix
                // constant, even before the app restarts.
                VersionProvider.ReplaceCurrentLogic(() => $"{newVersion}{PRINT_UPDATED_VERSION_SUFFIX}");

                this.UpdateCompleted?.Invoke(this, newVersion);
            }
            catch (Exception ex)
            {
                ExceptionsPubSub.Instance.RequestHandling(ex);
            }
        }

        /// <summary>
        /// Wrapped in try/catch so that a failing handler does not replace the original exception,
        /// which is forwarded after this call.
        /// </summary>
        private void UpdateFailedEvent()
        {
            try
            {
                this.UpdateFailed?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                ExceptionsPubSub.Instance.RequestHandling(ex);
            }
        }
    }
}
