/*
 * Declares an updater that reports progress, completion with a string and failure through events,
 * checks for and triggers updates asynchronously with StandardSquirrel as the default strategy,
 * and restarts the app from a given executable path.
 */
using System;
using System.Threading.Tasks;

namespace Lornetec.CompareTool.Updater
{
    public interface IUpdater
    {
        event EventHandler<string> UpdateCompleted;
        event EventHandler UpdateFailed;
        event EventHandler<UpdateProgressEventArgs> UpdateProgressChanged;
        Task<string> CheckForUpdateAndReturnNewestAvailableVersion();
        Task<string> TriggerUpdate(UpdateStrategy strategy = UpdateStrategy.StandardSquirrel);
        bool IsUpdatePossible();
        void SetCurrentVersion();
        string GetApplicationStartWithWindowsPath();
        void RestartApp(string newExePath);
    }
}
