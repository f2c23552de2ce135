namespace Lornetec.CompareTool.Base.Model
{
    /// <summary>
    /// Names under which the application is known in the registry.
    /// </summary>
    public static class AppConsts
    {
        public const string CompanyName = "Lornetec";
        public const string AppDataName = "CompareTool";
        public const string FriendlyAppName = "ElraVan";
    }
}
