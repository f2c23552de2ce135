using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Lornetec.Settings
{
    /// <summary>
    /// Holds setting values: one JSON file per namespace in RootFolder (per user) and in
    /// AllUsersFolder (machine-wide, read only), and a memory store for the session.
    /// </summary>
    public static class SettingsStore
    {
        private static readonly object Sync = new object();
        private static readonly Dictionary<string, string> Session = new Dictionary<string, string>();

        public static string RootFolder { get; set; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Lornetec", "Settings");

        public static string AllUsersFolder { get; set; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Lornetec", "Settings");

        /// <summary>
        /// The value from the first store in the list that holds the key, else null.
        /// </summary>
        internal static string Read(string settingsNamespace, string key, SettingsType[] types)
        {
            lock (Sync)
            {
                foreach (var type in types)
                {
                    var values = type == SettingsType.SessionOnly ? Session : ReadFile(FilePath(type, settingsNamespace));
                    var storeKey = type == SettingsType.SessionOnly ? settingsNamespace + "/" + key : key;
                    if (values.TryGetValue(storeKey, out var value))
                    {
                        return value;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Writes to the first writable store in the list; a null value removes the key.
        /// </summary>
        internal static void Write(string settingsNamespace, string key, SettingsType[] types, string value)
        {
            lock (Sync)
            {
                var type = types.Where(t => t != SettingsType.LocalAllUsers).Select(t => (SettingsType?)t).FirstOrDefault()
                    ?? throw new InvalidOperationException($"Setting '{key}' has no writable store.");

                if (type == SettingsType.SessionOnly)
                {
                    Set(Session, settingsNamespace + "/" + key, value);
                    return;
                }

                var path = FilePath(type, settingsNamespace);
                var values = ReadFile(path);
                Set(values, key, value);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, JsonConvert.SerializeObject(values, Formatting.Indented));
            }
        }

        private static string FilePath(SettingsType type, string settingsNamespace)
        {
            return Path.Combine(type == SettingsType.LocalAllUsers ? AllUsersFolder : RootFolder, settingsNamespace + ".json");
        }

        private static Dictionary<string, string> ReadFile(string path)
        {
            return File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
                : new Dictionary<string, string>();
        }

        private static void Set(Dictionary<string, string> values, string key, string value)
        {
            if (value == null)
            {
                values.Remove(key);
            }
            else
            {
                values[key] = value;
            }
        }
    }
}
