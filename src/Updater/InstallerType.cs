namespace Lornetec.CompareTool.Updater
{
    // In order of quickest to slowest
    public enum InstallerType
    {
        /// <summary>
        /// Members are ordered from the fastest installer to the slowest, so the order should be
        /// kept.
        /// </summary>
        Unknown,
        Squirrel,
        SquirrelMsi,
        Msi
    }
}
