/*
 * A WPF window base class that removes the system menu from its own title bar once the window has
 * loaded.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Lornetec.CompareTool.Updater
{
    public class CustomWindow : Window
    {
        private const int GWL_STYLE_MENU = -16;
        private const int WS_SYSMENU = 0x80000;

        #region Constructors

        public CustomWindow()
        {
            Loaded += OnLoaded; 
        }

        /// <summary>
        /// The native handle exists only after loading, so the style is changed here. Reading the
        /// style at index -16 and clearing the WS_SYSMENU bit (0x80000) removes the title-bar icon
        /// menu and the caption buttons.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var hwnd = new WindowInteropHelper(this).Handle;
            SetWindowLong(hwnd, GWL_STYLE_MENU,
                GetWindowLong(hwnd, GWL_STYLE_MENU) & ~WS_SYSMENU);
        }

        #endregion

        #region PInvokes

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(System.IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(System.IntPtr hWnd, int nIndex, int dwNewLong);

        #endregion
    }
}
