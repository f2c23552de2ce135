/*
 * Declares one call that checks and updates starting together with Windows.
 */
namespace Lornetec.CompareTool.SettingsWindow
{
    public interface IStartOnStartupService
    {
        void CheckAndUpdateStartUpWithWindows();
    }
}
