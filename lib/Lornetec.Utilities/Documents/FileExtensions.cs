using System.Collections.Generic;
using System.Linq;

namespace Lornetec.Utilities.Documents
{
    /// <summary>
    /// The document types a comparison accepts: PDF, Word, Excel and PowerPoint.
    /// </summary>
    public static class FileExtensions
    {
        internal static readonly string[] ExcelExtensions = { ".xls", ".xlsx", ".xlsm", ".ods" };
        private static readonly string[] WordExtensions = { ".doc", ".docx", ".docm", ".rtf", ".odt" };
        private static readonly string[] PowerPointExtensions = { ".ppt", ".pptx", ".pptm", ".odp" };

        /// <summary>
        /// The Word, Excel and PowerPoint extensions, one kind each.
        /// </summary>
        public static readonly string[][] OfficeKinds = { WordExtensions, ExcelExtensions, PowerPointExtensions };

        public static IEnumerable<string> SupportedExtensions { get; } =
            new[] { ".pdf" }.Concat(WordExtensions).Concat(ExcelExtensions).Concat(PowerPointExtensions).ToArray();
    }
}
