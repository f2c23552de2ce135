namespace Lornetec.Settings
{
    /// <summary>
    /// Makes settings whose values are stored under this namespace's name.
    /// </summary>
    public class SettingsNamespace
    {
        private readonly string _name;

        public SettingsNamespace(string name)
        {
            _name = name;
        }

        public BooleanSetting Bool(string key, bool defaultValue = false, params SettingsType[] types)
        {
            return new BooleanSetting(_name, key, defaultValue, types);
        }

        public StringSetting String(string key, string defaultValue = null, params SettingsType[] types)
        {
            return new StringSetting(_name, key, defaultValue, types);
        }

        public EnumSetting<T> Enum<T>(string key, T defaultValue, params SettingsType[] types) where T : struct
        {
            return new EnumSetting<T>(_name, key, defaultValue, types);
        }
    }
}
