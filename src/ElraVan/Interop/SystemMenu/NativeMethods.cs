using System;
using System.Runtime.InteropServices;

namespace ElraVan.Interop.SystemMenu
{
    /// <summary>
    /// These are user32 system-menu imports; only GetSystemMenu sets the last Win32 error, so
    /// GetLastWin32Error tells nothing after the others.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Return a reference to the system menu
        /// </summary>
        /// <param name="hWnd">handle to window</param>
        /// <param name="bRevert">True - revert to Windows standard menu; False - returns a copy of current menu</param>
        /// <returns>if function succeeds, its the system menu of if revert == false the copy of existing system context menu, else handle to copied menu is return</returns>
        [DllImport("user32.dll", EntryPoint = "GetSystemMenu", CharSet = CharSet.Auto,
            SetLastError = true)]
        internal static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        /// <summary>
        ///  displays a shortcut menu at the specified location and tracks the selection of items on the shortcut menu.
        ///  The shortcut menu can appear anywhere on the screen.
        /// </summary>
        /// <param name="hMenu">Handle to the popup menu to be displayed.</param>
        /// <param name="uFlags">
        ///  Screen coordinate position, in device units, of the shortcut menu's origin.
        ///  By default tpm flag uses the left side of the menu at x, and does not consider whether the menu is too long to fit on the screen.
        ///  This becomes important in languages that have right-to-left alignment (Hebrew or Arabic).
        ///  To use the right side of the menu at x, or to consider whether the menu is too long to fit on the screen, use the TPM_VERPOSANIMATION flag.
        /// </param>
        /// <param name="x">
        ///  Screen coordinate position, in device units, of the shortcut menu's origin.
        ///  By default tpm flag causes the menu is horizontally aligned with the coordinate specified by x, and is always on the screen regardless of the coordinate specified by y.
        ///  Use the TPM_VERPOSANIMATION flag to cause the menu to be aligned with the coordinate specified by y.
        /// </param>
        /// <param name="y">Reserved; must be zero.</param>
        /// <param name="hWnd">
        ///  Handle to the window that owns the shortcut menu.
        ///  This window receives all messages from the menu.
        ///  The WM_COMMAND message is not sent until the function returns.
        /// </param>
        /// <param name="lptpm">
        ///  Pointer to a TPMPARAMS structure that specifies an area of the screen the menu should not overlap.This parameter can be NULL.
        /// </param>
        /// <returns>
        ///  Non zero in case of success, zero in case of function failure.
        /// </returns>
        [DllImport("user32.dll", EntryPoint = "TrackPopupMenuEx")]
        internal static extern int TrackPopupMenuEx(IntPtr hMenu, uint uFlags, int x, int y, IntPtr hWnd, IntPtr lptpm);

        /// <summary>
        /// System context menu commands
        ///      SC_SIZE =     0xF000,           // sizes window
        ///      SC_MINIMIZE = 0xF020,           // minimizes window
        ///      SC_MAXIMIZE = 0xF030,           // maximizes window
        ///      SC_NEXTWINDOW   = 0xF040,       // moves to next window
        ///      SC_PREVWINDOW   = 0xF050,       // moves to previous window
        ///      SC_CLOSE =    0xF060,           // closes window
        ///      SC_VSCROLL =  0xF070,           // scrolls vertically
        ///      SC_HSCROLL =  0xF080,           // scrolls horizontally
        ///      SC_MOUSEMENU =    0xF090,       // retrieves the id of the shortcut menu associated with the mouse
        ///      SC_KEYMENU =  0xF100,           // retrieves the id of the window menu associated with the keyboard
        ///      SC_ARRANGE =  0xF110,           // arranges the windows
        ///      SC_RESTORE =  0xF120,           // restores the window
        ///      SC_TASKLIST = 0xF130,           // activates task list
        ///      SC_SCREENSAVE =   0xF140,       // starts or stops the screen saver  
        ///      SC_HOTKEY =   0xF150,           // activates the window associated with the hotkey
        ///      SC_DEFAULT = 0xF160,            // selects default menu item
        ///      SC_MONITORPOWER = 0xF170,       // puts monitor in power save mode
        ///      SC_CONTEXTHELP =  0xF180,       // changes cursor to Which's This cursor
        ///      SC_SEPARATOR =    0xF00F        // identifies menu separator item
        ///      SC_ICON = SC_MINIMIZE,          // sends the icon to the icon tray
        /// </summary>
        /// <param name="hWnd">Window (process) handle</param>
        /// <param name="msg">Windows message</param>
        /// <param name="wParam">SC</param>
        /// <param name="lParam">(IntPtr)0</param>
        /// <returns>non zero if sucessful</returns>
        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        internal static extern IntPtr PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// 	
        /// System context menu flags
        /// [Flag1] | [Flags2]
        /// or def (MF_STRING | MF_BYCOMMAND)
        /// </summary>
        /// <param name="hMenu">Handle to menu</param>
        /// <param name="uIDEnableItem">Command ID</param>
        /// <param name="uEnable">Menu Flags</param>
        /// <returns>non zero if sucessful</returns>
        [DllImport("user32.dll", EntryPoint = "EnableMenuItem")]
        internal static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);
    }
}
