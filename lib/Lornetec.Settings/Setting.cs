using System;

namespace Lornetec.Settings
{
    /// <summary>
    /// A named value read from and written to the stores of its SettingsType list.
    /// </summary>
    public abstract class Setting<T>
    {
        private readonly string _settingsNamespace;
        private readonly string _key;
        private readonly T _defaultValue;
        private readonly SettingsType[] _types;

        protected Setting(string settingsNamespace, string key, T defaultValue, SettingsType[] types)
        {
            _settingsNamespace = settingsNamespace;
            _key = key;
            _defaultValue = defaultValue;
            // A setting with no types is kept per user.
            _types = types.Length == 0 ? new[] { SettingsType.LocalCurrentUserOnly } : types;
        }

        /// <summary>
        /// The stored value, or the default when no store holds a readable one.
        /// </summary>
        public T Value
        {
            get
            {
                var stored = SettingsStore.Read(_settingsNamespace, _key, _types);
                return stored != null && TryParse(stored, out var value) ? value : _defaultValue;
            }
            set => SettingsStore.Write(_settingsNamespace, _key, _types, value?.ToString());
        }

        protected abstract bool TryParse(string stored, out T value);
    }

    public class BooleanSetting : Setting<bool>
    {
        internal BooleanSetting(string settingsNamespace, string key, bool defaultValue, SettingsType[] types)
            : base(settingsNamespace, key, defaultValue, types)
        {
        }

        protected override bool TryParse(string stored, out bool value) => bool.TryParse(stored, out value);
    }

    public class StringSetting : Setting<string>
    {
        internal StringSetting(string settingsNamespace, string key, string defaultValue, SettingsType[] types)
            : base(settingsNamespace, key, defaultValue, types)
        {
        }

        protected override bool TryParse(string stored, out string value)
        {
            value = stored;
            return true;
        }
    }

    public class EnumSetting<T> : Setting<T> where T : struct
    {
        internal EnumSetting(string settingsNamespace, string key, T defaultValue, SettingsType[] types)
            : base(settingsNamespace, key, defaultValue, types)
        {
        }

        protected override bool TryParse(string stored, out T value) => Enum.TryParse(stored, out value);
    }
}
