using System;
using System.IO;
using Lornetec.PDFConversion;

namespace Lornetec.CompareTool.CompareSelector
{
    /// <summary>
    /// The files one compare window reads: the two compared PDFs, held as in use in the cache,
    /// and the scroll map and changes JSON files. Dispose releases the PDFs and deletes the JSON
    /// files.
    /// </summary>
    public class CompareWindowTempFilesSet : IDisposable
    {
        private readonly PdfCache pdfCache;

        public CompareWindowTempFilesSet(PdfCache pdfCache, string id, string scrollMapFilePath, string changesFilePath, string olderFilePath, string newerFilePath)
        {
            this.pdfCache = pdfCache;
            TempLocationId = id;
            ScrollmapTmpFile = scrollMapFilePath;
            ChangelistTmpFile = changesFilePath;
            LeftFileCacheKey = olderFilePath;
            RightFileCacheKey = newerFilePath;

            pdfCache.MarkAsInUse(LeftFileCacheKey, "Shown in compare window: " + id);
            pdfCache.MarkAsInUse(RightFileCacheKey, "Shown in compare window: " + id);
        }

        public string TempLocationId { get; }

        public string ScrollmapTmpFile { get; }

        public string ChangelistTmpFile { get; }

        public string LeftFileCacheKey { get; }

        public string RightFileCacheKey { get; }

        public void Dispose()
        {
            pdfCache.MarkAsNoLongerInUse(LeftFileCacheKey, "Compare window closed: " + TempLocationId);
            pdfCache.MarkAsNoLongerInUse(RightFileCacheKey, "Compare window closed: " + TempLocationId);
            File.Delete(ScrollmapTmpFile);
            File.Delete(ChangelistTmpFile);
        }
    }
}
