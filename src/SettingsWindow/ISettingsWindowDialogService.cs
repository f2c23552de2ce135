/*
 * Declares one Launch method for the settings window.
 */
namespace Lornetec.CompareTool.SettingsWindow
{
    public interface ISettingsWindowDialogService
    {
        void Launch();
    }
}
