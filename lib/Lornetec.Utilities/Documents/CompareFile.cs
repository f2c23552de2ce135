using Lornetec.Utilities.Core.Extensions;

namespace Lornetec.Utilities.Documents
{
    /// <summary>
    /// One side of a comparison: the original document and the temp copies made from it.
    /// </summary>
    public class CompareFile
    {
        public CompareFile(string originalFilePath, string originalFileHash, long fileSize, TempFile tempOfficeFile, TempFile tempPdfFile)
        {
            OriginalFilePath = originalFilePath;
            OriginalFileHash = originalFileHash;
            FileSize = fileSize;
            TempOfficeFile = tempOfficeFile;
            TempPdfFile = tempPdfFile;
        }

        public string OriginalFilePath { get; }

        public string OriginalFileHash { get; }

        public long FileSize { get; }

        /// <summary>
        /// The extension of the original file with the dot, in lower case.
        /// </summary>
        public string FileExtension => OriginalFilePath.GetExtension();

        /// <summary>
        /// The copy of an Office original; null for a PDF.
        /// </summary>
        public TempFile TempOfficeFile { get; }

        public TempFile TempPdfFile { get; }
    }
}
