/*
 * Starts an update and restart, with an optional parent Window that defaults to null.
 */
using System.Windows;

namespace Lornetec.CompareTool.Updater
{
    public interface IUpdateProgressDialogService
    {
        void UpdateAndRestart(Window parentWindow = null);
    }
}
