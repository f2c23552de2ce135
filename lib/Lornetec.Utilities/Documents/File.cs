/*
 * Holds a document's name and path, with an optional last write time; equality and hashing both
 * compare the path case-insensitively, so one file spelled in different case counts once in sets
 * and dictionaries.
 */
using System;

namespace Lornetec.Utilities.Documents
{
    /// <summary>
    /// A document on disk, equal to another document with the same path (case ignored).
    /// </summary>
    public class File : IDocument
    {
        public File(string fileName, string filePath)
        {
            FileName = fileName;
            FileLocation = filePath;
        }

        public File(string fileName, string filePath, DateTime lastWriteTime)
            : this(fileName, filePath)
        {
            LastWriteTime = lastWriteTime;
        }

        public string FileName { get; }

        public string FileLocation { get; }

        /// <summary>
        /// Null when the two-argument constructor is used.
        /// </summary>
        public DateTime? LastWriteTime { get; }

        public override bool Equals(object obj)
        {
            // Matches any IDocument, not only File, by comparing the paths alone.
            return obj is IDocument other && string.Equals(FileLocation, other.FileLocation, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            // A null path hashes like an empty one, so hashing does not throw.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(FileLocation ?? string.Empty);
        }
    }
}
