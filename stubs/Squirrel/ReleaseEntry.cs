// Stand-in for Squirrel.Windows 1.x (the installer and updater), which is not served here: one
// line of a RELEASES feed file, "SHA1 filename size", the filename like
// "ElraVan-1.2.3-full.nupkg" or "ElraVan-1.2.3-delta.nupkg".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NuGet;

namespace Squirrel
{
    /// <summary>One package of the release feed.</summary>
    public class ReleaseEntry
    {
        private static readonly Regex EntryPattern = new Regex(@"^([0-9a-fA-F]{40})\s+(\S+)\s+(\d+)$");
        private static readonly Regex FilenamePattern = new Regex(@"-(\d+(?:\.\d+){0,3}(?:-[A-Za-z][0-9A-Za-z-]*)?)-(full|delta)\.nupkg$", RegexOptions.IgnoreCase);

        private ReleaseEntry(string entry)
        {
            var entryMatch = EntryPattern.Match(entry);
            var filenameMatch = FilenamePattern.Match(entryMatch.Groups[2].Value);
            if (!entryMatch.Success || !filenameMatch.Success)
            {
                throw new FormatException("Not a release entry: " + entry);
            }

            EntryAsString = entry;
            SHA1 = entryMatch.Groups[1].Value;
            Filename = entryMatch.Groups[2].Value;
            Filesize = long.Parse(entryMatch.Groups[3].Value);
            Version = SemanticVersion.Parse(filenameMatch.Groups[1].Value);
            IsDelta = filenameMatch.Groups[2].Value.Equals("delta", StringComparison.OrdinalIgnoreCase);
        }

        public string EntryAsString { get; }

        public string SHA1 { get; }

        public string Filename { get; }

        public long Filesize { get; }

        public SemanticVersion Version { get; }

        public bool IsDelta { get; }

        /// <summary>The entries of a RELEASES file, in file order; blank lines are skipped.</summary>
        public static IEnumerable<ReleaseEntry> ParseReleaseFile(string fileContents)
        {
            return fileContents.Split('\n')
                .Select(line => line.Trim())
                .Where(line => line.Length > 0)
                .Select(line => new ReleaseEntry(line))
                .ToList();
        }
    }
}
