/*
 * Request and response types that RunnersSet hands to the registered handlers, for three jobs:
 * comparing two PDFs, boxing one side's changes, and exporting the whole comparison. Every
 * property is set once in its constructor and only read after that, and each response carries a
 * Success flag next to its result.
 */
using System.Collections.Generic;
using Lornetec.PDF.Compare.Models;

namespace Lornetec.CompareRunner.Messages
{
    /// <summary>Compare the older PDF with the newer one.</summary>
    public class CompareRequest
    {
        /// <summary>
        /// Launcher fills both paths from the launch context's temp PDFs, with the older document
        /// on the left.
        /// </summary>
        public CompareRequest(string olderFilePath, string newerFilePath)
        {
            OlderFilePath = olderFilePath;
            NewerFilePath = newerFilePath;
        }

        public string OlderFilePath { get; }

        public string NewerFilePath { get; }
    }

    public class CompareResponse
    {
        /// <summary>
        /// CompareRequestHandler always sets success to true. A failure reaches the caller as an
        /// exception from RunnersSet instead.
        /// </summary>
        public CompareResponse(bool success, List<Change> changes, List<ScrollMapEntry> scrollMap)
        {
            Success = success;
            Changes = changes;
            ScrollMap = scrollMap;
        }

        public bool Success { get; }

        public List<Change> Changes { get; }

        public List<ScrollMapEntry> ScrollMap { get; }
    }

    /// <summary>
    /// Write a copy of one side's temp PDF (fileCacheKey) with its changes from changes.json boxed;
    /// side is Constants.LEFT_SIDE for the older PDF.
    /// </summary>
    public class HighlightPdfRequest
    {
        /// <summary>
        /// Side is compared to Constants.LEFT_SIDE by exact, case-sensitive equality, so "right",
        /// "Left" or any other value is treated as the newer side.
        /// </summary>
        public HighlightPdfRequest(string changelistFile, string fileCacheKey, string side)
        {
            ChangelistFile = changelistFile;
            FileCacheKey = fileCacheKey;
            Side = side;
        }

        public string ChangelistFile { get; }

        /// <summary>
        /// The handler opens the PDF at this path and takes its file name for the result file.
        /// </summary>
        public string FileCacheKey { get; }

        public string Side { get; }
    }

    public class HighlightPdfResponse
    {
        public HighlightPdfResponse(bool success, string resultFilePath)
        {
            Success = success;
            ResultFilePath = resultFilePath;
        }

        public bool Success { get; }

        /// <summary>
        /// The path of the temp file the highlighted copy was written to.
        /// </summary>
        public string ResultFilePath { get; }
    }

    /// <summary>
    /// Write one PDF of the whole comparison from the two temp PDFs and changes.json.
    /// </summary>
    public class ExportComparisonRequest
    {
        /// <summary>
        /// The two cache keys name the temp PDFs, and the two file names are the documents' own
        /// names. The last two arguments are paths of the temp changelist and scroll map files.
        /// </summary>
        public ExportComparisonRequest(string leftFileCacheKey, string rightFileCacheKey, string leftFileName, string rightFileName, string changelistTmpFile, string scrollmapTmpFile)
        {
            LeftFileCacheKey = leftFileCacheKey;
            RightFileCacheKey = rightFileCacheKey;
            LeftFileName = leftFileName;
            RightFileName = rightFileName;
            ChangelistTmpFile = changelistTmpFile;
            ScrollmapTmpFile = scrollmapTmpFile;
        }

        public string LeftFileCacheKey { get; }

        public string RightFileCacheKey { get; }

        public string LeftFileName { get; }

        public string RightFileName { get; }

        public string ChangelistTmpFile { get; }

        public string ScrollmapTmpFile { get; }
    }

    public class ExportComparisonResponse
    {
        public ExportComparisonResponse(bool success, string resultFilePath)
        {
            Success = success;
            ResultFilePath = resultFilePath;
        }

        public bool Success { get; }

        public string ResultFilePath { get; }
    }
}
