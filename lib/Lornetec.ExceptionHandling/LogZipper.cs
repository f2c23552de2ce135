using System;
using System.IO;
using System.IO.Compression;

namespace Lornetec.ExceptionHandling
{
    /// <summary>
    /// Packs the application's log files into one zip for the user to send.
    /// </summary>
    public class LogZipper
    {
        /// <summary>
        /// The folder the log4net appender (App.config) writes to.
        /// </summary>
        public static string LogFolder { get; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Lornetec", "CompareTool", "Logs");

        /// <summary>
        /// Writes every file of LogFolder into targetZipPath (replacing it) and returns that path.
        /// </summary>
        public string ZipLogs(string targetZipPath)
        {
            Directory.CreateDirectory(LogFolder);
            using (var zip = new ZipArchive(File.Create(targetZipPath), ZipArchiveMode.Create))
            {
                foreach (var logFile in Directory.GetFiles(LogFolder))
                {
                    // The appender keeps the current log open for writing.
                    using (var source = new FileStream(logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                    using (var entry = zip.CreateEntry(Path.GetFileName(logFile)).Open())
                    {
                        source.CopyTo(entry);
                    }
                }
            }

            return targetZipPath;
        }
    }
}
