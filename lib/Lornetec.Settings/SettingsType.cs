namespace Lornetec.Settings
{
    /// <summary>
    /// The stores a setting may live in; a setting's list of types is the order they are read.
    /// </summary>
    public enum SettingsType
    {
        /// <summary>Machine-wide, read-only for the application.</summary>
        LocalAllUsers,

        /// <summary>Per user, persisted.</summary>
        LocalCurrentUserOnly,

        /// <summary>In memory for this run only.</summary>
        SessionOnly
    }
}
