using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using Microsoft.Win32;

namespace Lornetec.Utilities
{
    public static class Utils
    {
        /// <summary>
        /// Runs WPF's static set-up now, so the first window opens without that delay.
        /// </summary>
        public static void ForceWPFToLoad()
        {
            RuntimeHelpers.RunClassConstructor(typeof(FrameworkElement).TypeHandle);
        }

        public static bool Is64BitWindows()
        {
            return System.Environment.Is64BitOperatingSystem;
        }

        /// <summary>
        /// Asks for a path to save to; null when cancelled. A filter without '|' is taken as the
        /// label for files with the default file name's extension.
        /// </summary>
        public static string GetSavePathUsingDialog(Window owner, string title, string defaultFileName, string filter)
        {
            var dialog = new SaveFileDialog { Title = title, FileName = defaultFileName };
            var extension = Path.GetExtension(defaultFileName);
            if (filter?.Contains("|") == true)
            {
                dialog.Filter = filter;
            }
            else if (!string.IsNullOrEmpty(filter) && !string.IsNullOrEmpty(extension))
            {
                dialog.Filter = $"{filter}|*{extension}";
            }

            var accepted = owner != null ? dialog.ShowDialog(owner) : dialog.ShowDialog();
            return accepted == true ? dialog.FileName : null;
        }
    }
}
