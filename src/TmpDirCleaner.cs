/*
 * Empties the application's temporary directory but leaves the directory itself in place, and does
 * nothing if the directory does not exist. Deletion is best-effort: each file or subdirectory that
 * cannot be removed is logged as a warning and skipped.
 */
using System;
using System.IO;
using System.Reflection;
using Lornetec.Utilities.Core;
using log4net;

namespace Lornetec.CompareTool
{
    public static class TmpDirCleaner
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static void Run()
        {
            string tmpDirPath = Utils.TempDirectory;

            if (!Directory.Exists(tmpDirPath))
            {
                return;
            }

            var tmpDirInfo = new DirectoryInfo(tmpDirPath);

            foreach (var file in tmpDirInfo.GetFiles())
            {
                try
                {
                    file.Delete();
                }
                catch (Exception ex)
                {
                    Log.Warn("Failed to delete file from tmp directory: " + file.FullName + ".", ex);
                }
            }

            // Runs after the top-level files are handled, and deletes each subdirectory
            // recursively together with its contents.
            foreach (var directory in tmpDirInfo.GetDirectories())
            {
                try
                {
                    directory.Delete(true);
                }
                catch (Exception ex)
                {
                    Log.Warn("Failed to delete directory from tmp directory: " + directory.FullName + ".", ex);
                }
            }
        }
    }
}
