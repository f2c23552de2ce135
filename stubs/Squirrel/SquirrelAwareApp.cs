// Stand-in for Squirrel.Windows 1.x (the installer and updater), which is not served here: the
// installer's calls into the program (--squirrel-install, -updated, -obsolete, -uninstall with a
// version, --squirrel-firstrun) and the shortcut helpers. The helpers are plain no-ops: this
// stand-in has no Windows shell to make Start-menu or desktop shortcuts in.
using System;
using System.Collections.Generic;
using System.Linq;
using NuGet;

namespace Squirrel
{
    public static class SquirrelAwareApp
    {
        /// <summary>Calls the callback the arguments (by default this process's) ask for; after the
        /// install, update, obsolete and uninstall callbacks the process exits, as under Squirrel.</summary>
        public static void HandleEvents(Action<Version> onInitialInstall = null, Action<Version> onAppUpdate = null, Action<Version> onAppObsoleted = null, Action<Version> onAppUninstall = null, Action onFirstRun = null, string[] arguments = null)
        {
            var args = arguments ?? Environment.GetCommandLineArgs().Skip(1).ToArray();
            if (args.Length > 0 && args[0] == "--squirrel-firstrun")
            {
                onFirstRun?.Invoke();
                return;
            }

            var callbacks = new Dictionary<string, Action<Version>>
            {
                { "--squirrel-install", onInitialInstall },
                { "--squirrel-updated", onAppUpdate },
                { "--squirrel-obsolete", onAppObsoleted },
                { "--squirrel-uninstall", onAppUninstall }
            };
            if (args.Length != 2 || !callbacks.TryGetValue(args[0], out var callback))
            {
                return;
            }

            callback?.Invoke(SemanticVersion.Parse(args[1]).Version);
            Environment.Exit(0);
        }
    }

    public static class EasyModeMixin
    {
        /// <summary>No-op: no Windows shell to make the shortcuts in.</summary>
        public static void CreateShortcutForThisExe(this IUpdateManager This)
        {
        }

        /// <summary>No-op: no Windows shell to remove the shortcuts from.</summary>
        public static void RemoveShortcutForThisExe(this IUpdateManager This)
        {
        }
    }
}
