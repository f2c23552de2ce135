/*
 * Points the DisplayIcon value of the current user's ElraVan uninstall entry at main.ico next to
 * the executing assembly, which sets the icon Windows shows for that installed program. If the
 * entry is missing, a retry is scheduled.
 */
#region

using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using log4net;
using Microsoft.Win32;

#endregion

namespace Lornetec.CompareTool.Updater
{
    public static class ControlPanelIcon
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static bool TriggeredSearch;

        public static void Setup()
        {
            var regPathKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\ElraVan";
            using var subKey = Registry.CurrentUser.OpenSubKey(regPathKey, writable: true);

            if (subKey != null)
            {
                subKey.SetValue("DisplayIcon", RuntimeIconPath, RegistryValueKind.String);
                Log.Debug("Control panel icon has been set to " + RuntimeIconPath + ".");
            }
            else
            {
                Log.Debug("Registry key cannot be found: " + regPathKey);
                // TriggeredSearch allows only one retry per process. The retry runs after one
                // minute as a thread-pool continuation, and if the key is still missing then, it
                // only logs.
                if (!TriggeredSearch)
                {
                    TriggeredSearch = true;
                    Log.Debug("Set retry on next day");
                    Task.Delay(TimeSpan.FromMinutes(1)).ContinueWith(_ => Setup());
                }
            }
        }

        public static string RuntimeIconPath
            => Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "main.ico");
    }
}
