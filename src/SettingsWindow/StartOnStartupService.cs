using Lornetec.CompareTool.Updater;

namespace Lornetec.CompareTool.SettingsWindow
{
    /// <summary>Keeps the start-with-Windows entry in step with Settings.LaunchOnLogin.</summary>
    public class StartOnStartupService : IStartOnStartupService
    {
        private readonly IUpdater updater;

        public StartOnStartupService(IUpdater updater)
        {
            this.updater = updater;
        }

        /// <summary>
        /// An updatable install starts through the updater's fixed path, which survives updates;
        /// otherwise the running executable is registered.
        /// </summary>
        public void CheckAndUpdateStartUpWithWindows()
        {
            var exePath = updater.IsUpdatePossible() ? updater.GetApplicationStartWithWindowsPath() : null;
            WindowsUtils.RegisterInStartup(Settings.LaunchOnLogin.Value, exePath);
        }
    }
}
