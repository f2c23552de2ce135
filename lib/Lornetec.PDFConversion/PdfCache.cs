using System;
using System.Collections.Generic;
using System.Reflection;
using Lornetec.CompareRunner;
using log4net;

namespace Lornetec.PDFConversion
{
    /// <summary>
    /// Counts the users of each temp PDF; one no longer used by anyone goes to UsedTempFilesSink,
    /// which deletes it at exit.
    /// </summary>
    public class PdfCache
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly Dictionary<string, int> _useCounts = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private readonly UsedTempFilesSink _usedTempFilesSink;

        public PdfCache(UsedTempFilesSink usedTempFilesSink)
        {
            _usedTempFilesSink = usedTempFilesSink;
        }

        public void MarkAsInUse(string filePath, string reason)
        {
            int count;
            lock (_useCounts)
            {
                _useCounts.TryGetValue(filePath, out count);
                _useCounts[filePath] = ++count;
            }

            Log.Debug($"{reason}: {filePath} has {count} user(s)");
        }

        public void MarkAsNoLongerInUse(string filePath, string reason)
        {
            lock (_useCounts)
            {
                if (!_useCounts.TryGetValue(filePath, out var count))
                {
                    Log.Warn($"{reason}: {filePath} was not marked as in use");
                    return;
                }

                Log.Debug($"{reason}: {filePath} has {count - 1} user(s)");
                if (count > 1)
                {
                    _useCounts[filePath] = count - 1;
                    return;
                }

                _useCounts.Remove(filePath);
            }

            _usedTempFilesSink.Add(filePath);
        }
    }
}
