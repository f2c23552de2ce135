using Lornetec.CompareTool.Base.Model;

namespace Lornetec.CompareTool.Updater
{
    public partial class SquirrelUpdater
    {
        /// <summary>
        /// Versions are shown with three parts, e.g. 3.2.105.
        /// </summary>
        private const int VERSION_PRINT = 3;

        /// <summary>
        /// The executable that starts with Windows is %LocalAppData%\Lornetec\ElraVan\ plus the
        /// process's own file name, without affixes.
        /// </summary>
        private const string APPLICATION_FOLDER = AppConsts.CompanyName;
        private const string UPDATED_ELRAVAN_FOLDER_NAME = AppConsts.FriendlyAppName;
        private const string APPLICATION_EXE_FILENAME_BEGINING = "";
        private const string APPLICATION_EXE_FILENAME_ENDING = "";

        private const string CHECK_FOR_UPDATE_ERROR = "Checking for updates failed.";
        private const string INFO_GET_UPDATE = "Getting the update.";
        private const string NEW_PATH_CREATED = "Path of the executable that starts with Windows built.";
        private const string PRINT_UPDATED_VERSION_SUFFIX = " (restart to use the update)";
    }
}
