/*
 * Asks for a save path through the shared utility dialog, passing no owner window.
 */
using Lornetec.Utilities;
using System.Windows;

namespace Lornetec.CompareTool.ComparisonDisplay
{
    internal class SaveFileDialogService : ISaveFileDialogService
    {
        public string GetPathFromDialog(string title, string defaultFileName, string filter)
        {
            return Utils.GetSavePathUsingDialog((Window)null, title, defaultFileName, filter);
        }
    }
}
