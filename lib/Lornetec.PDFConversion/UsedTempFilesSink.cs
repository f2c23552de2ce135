using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using log4net;

namespace Lornetec.CompareRunner
{
    /// <summary>
    /// Collects temp files nothing uses any more; Clear deletes them at exit. (It lives beside
    /// PdfCache, its feeder, in the Lornetec.PDFConversion assembly.)
    /// </summary>
    public class UsedTempFilesSink
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly List<string> _filePaths = new List<string>();

        public void Add(string filePath)
        {
            lock (_filePaths)
            {
                _filePaths.Add(filePath);
            }
        }

        /// <summary>
        /// A file that cannot be deleted now is left to TmpDirCleaner at the next start.
        /// </summary>
        public void Clear()
        {
            string[] filePaths;
            lock (_filePaths)
            {
                filePaths = _filePaths.ToArray();
                _filePaths.Clear();
            }

            foreach (var filePath in filePaths)
            {
                try
                {
                    File.Delete(filePath);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    Log.Warn($"Could not delete temp file {filePath}", e);
                }
            }
        }
    }
}
