/*
 * Holds a static initialized flag set to false and an Initialize method with an empty body.
 */
namespace ElraVan.Startup
{
    internal class StartupGuard
    {
        private static bool initialized = false;
        internal static void Initialize() { }
    }
}
