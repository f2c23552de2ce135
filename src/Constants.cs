namespace Lornetec.CompareTool
{
    /// <summary>
    /// Folder and file names of the run-time files under the application base directory.
    /// </summary>
    public static class Constants
    {
        public const string ResourcesFolder = "Resources";
        public const string IconName = "icon.png";
        public const string WorkingUserManualFile = "UserManual.html";
    }
}
