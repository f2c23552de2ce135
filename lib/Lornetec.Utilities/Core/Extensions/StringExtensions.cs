using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Lornetec.Utilities.Documents;

namespace Lornetec.Utilities.Core.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// True for an extension (with the dot, any case) of a document type that can be compared.
        /// </summary>
        public static bool IsSupportedExtension(this string extension)
        {
            return FileExtensions.SupportedExtensions.Contains(extension, StringComparer.OrdinalIgnoreCase);
        }

        public static bool IsExcelWorkbook(this string filePath)
        {
            return FileExtensions.ExcelExtensions.Contains(filePath.GetExtension());
        }

        /// <summary>
        /// The extension with the dot, in lower case.
        /// </summary>
        public static string GetExtension(this string fileName)
        {
            return Path.GetExtension(fileName)?.ToLowerInvariant();
        }

        public static string GetFileName(this string filePath)
        {
            return Path.GetFileName(filePath);
        }

        public static string GetWithoutExtension(this string fileName)
        {
            return Path.ChangeExtension(fileName, null);
        }

        public static string ToTitleCase(this string value)
        {
            return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(value);
        }

        /// <summary>
        /// Full path without a trailing separator, in upper case, for comparing paths.
        /// </summary>
        public static string NormalizePath(this string path)
        {
            return path == null
                ? null
                : Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).ToUpperInvariant();
        }

        public static byte[] ToUtf8Bytes(this string value)
        {
            return Encoding.UTF8.GetBytes(value);
        }
    }
}
