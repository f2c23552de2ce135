/*
 * Turns a successful comparison into a result shown in an embedded browser window. Run first
 * checks that both compared files exist and that the response succeeded. RegisterResources writes
 * the scroll map and changes as JSON temp files. It then registers those files and the two
 * compared files with the scheme handler, under addresses prefixed by the context id. The launcher
 * opens the window with the resulting temp-file set, and CreateQueryParams builds the script that
 * tells the page which addresses to load.
 */
using System;
using System.IO;
using System.Reflection;
using Lornetec.CompareRunner;
using Lornetec.PDF.Compare.Models;
using log4net;
using Newtonsoft.Json;
using Lornetec.Utilities.Core;
using Lornetec.Utilities.Core.Extensions;
using Lornetec.CompareTool.ComparisonDisplay;
using Lornetec.CompareRunner.PDFCompare;
using Lornetec.PDFConversion;
using Lornetec.CompareRunner.Messages;

namespace Lornetec.CompareTool.CompareSelector
{

    /// <summary>
    /// After processing a compare request, this launch a compare window
    /// </summary>
    public class DisplayCompareResultWindowProcessor : IComparisonAfterProcessor
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly ComparisonSchemeHandlerFactory comparisonSchemeHandlerFactory;
        private readonly CompareWindowLauncher compareWindowLauncher;
        private readonly PdfCache pdfCache;

        public DisplayCompareResultWindowProcessor(
            ComparisonSchemeHandlerFactory schemeHandlerFactory,
            CompareWindowLauncher compareWindowLauncher,
            PdfCache pdfCache
            )
        {
            this.comparisonSchemeHandlerFactory = schemeHandlerFactory;
            this.compareWindowLauncher = compareWindowLauncher;
            this.pdfCache = pdfCache;
        }

        public void Run(ComparisonLaunchContext ctx, CompareResponse response)
        {
            // Process result:
            // 1. Expose response files to scheme handler (web)
            // 2. Launch CompareWindow (cef)
            // 3. Browse to webpage with query params:
            //    - response files query strings
            //    - original files

            AssertFileExists(ctx.OlderComparisonFilePath);
            // A missing input throws FileNotFoundException before anything is registered or
            // written.
            AssertFileExists(ctx.NewerComparisonFilePath);

            if (!response.Success)
                throw new CompareException(CompareErrorStrings.GenericError22004);

            // Resources are registered before the window is launched and navigated, so the page
            // can fetch them on its first load.
            var compareWindowTempFilesSet = RegisterResources(ctx, response);
            var compareWindow = compareWindowLauncher.Launch(ctx, compareWindowTempFilesSet);

            // The script's paths are built from the set's TempLocationId. Registration used
            // ctx.Id, which is the value the set was constructed with.
            var url = CreateQueryParams(compareWindowTempFilesSet.TempLocationId, ctx);

            compareWindow.NavigateAndRun(CefStrings.ComparisonAddress, url);
        }

        private static void AssertFileExists(string filePath)
        {
            if (!File.Exists(filePath))
                throw new FileNotFoundException($"File not found at: {filePath}");
        }

        /// <summary>
        /// Each registration maps an address, made from the context id plus a fixed file-name
        /// suffix, to a local path. The compared files are served in place, while the scroll map
        /// and changes are first written to new temp files. Returns a set carrying these paths
        /// along with the PDF cache.
        /// </summary>
        private CompareWindowTempFilesSet RegisterResources(ComparisonLaunchContext ctx, CompareResponse response)
        {
            string id = ctx.Id;

            // Register old and new file to scheme handler
            comparisonSchemeHandlerFactory.RegisterUrl(
                CefStrings.GetAddress(id + CefStrings.OlderFileName),
                ctx.OlderComparisonFilePath);

            comparisonSchemeHandlerFactory.RegisterUrl(
                CefStrings.GetAddress(id + CefStrings.NewerFileName),
                ctx.NewerComparisonFilePath);

            // Save scroll map to file and expose it to scheme handler
            byte[] scrollMapBuffer = response.ScrollMap.ToJson().ToUtf8Bytes().AssertNotNull();
            string scrollMapFilePath = Utils.WriteBytesToTempFile("scrollMap.json", scrollMapBuffer);

            comparisonSchemeHandlerFactory.RegisterUrl(
                CefStrings.GetAddress(id + CefStrings.ScrollMapFileName),
                scrollMapFilePath);

            // Save changes file to expose it to scheme handler
            var changesBuffer = response.Changes.ToJson(new FloatFormatJsonConverter(4)).ToUtf8Bytes();
            string changesFilePath = Utils.WriteBytesToTempFile("changes.json", changesBuffer);

            comparisonSchemeHandlerFactory.RegisterUrl(
                CefStrings.GetAddress(id + CefStrings.ChangesFileName),
                changesFilePath
            );

            // Sizes are read back from disk after writing, so the log shows what the page will
            // receive.
            Log.Debug("Comparison finished, wrote files. " +
                      string.Format("ChangesFile: {0}, Size: {1}. ", changesFilePath, new FileInfo(changesFilePath).Length) +
                      string.Format("ScrollMapFile: {0}, Size: {1}", scrollMapFilePath, new FileInfo(scrollMapFilePath).Length));

            return new CompareWindowTempFilesSet(
                this.pdfCache,
                id,
                scrollMapFilePath,
                changesFilePath,
                ctx.OlderComparisonFilePath,
                ctx.NewerComparisonFilePath);
        }

        /// <summary>
        /// Builds a JavaScript object literal with the four resource paths, both original file
        /// names as titles and the first-run flag. It then puts that literal in place of the
        /// placeholder in the frame initialisation script.
        /// </summary>
        private string CreateQueryParams(string tempLocationId, ComparisonLaunchContext ctx)
        {
            // The flag is read before it is set to false in settings, so only the first comparison
            // shown gets isFirstRun true; later ones get false.
            bool isFirstRun =  Settings.IsFirstRun.Value;
            if (isFirstRun)
            {
                Settings.IsFirstRun.Value = false;
            }

            string olderFile = ToJsString(tempLocationId + CefStrings.OlderFileName);
            string newerFile = ToJsString(tempLocationId + CefStrings.NewerFileName);
            string scrollMapFile = ToJsString(tempLocationId + CefStrings.ScrollMapFileName);
            string changesFile = ToJsString(tempLocationId + CefStrings.ChangesFileName);
            // Titles come from the Left and Right original paths, which are separate from the
            // older and newer comparison paths that are served.
            string olderFileTitle = ToJsString(ctx.Left.OriginalFilePath.GetFileName());
            string newerFileTitle = ToJsString(ctx.Right.OriginalFilePath.GetFileName());

            string code = $@"var data = {{
    ""olderFile"": {olderFile},
    ""newerFile"": {newerFile},
    ""scrollMapFile"": {scrollMapFile},
    ""changesFile"": {changesFile},
    ""olderFileTitle"": {olderFileTitle},
    ""newerFileTitle"": {newerFileTitle},
    ""isFirstRun"": {isFirstRun.ToJsBoolean()}
}};";

            return CefStrings.FrameInitializeJs.Replace(CefStrings.FramePlaceholder, code);
        }

        /// <summary>
        /// Serialises the value as a double-quoted JSON string with HTML-significant characters
        /// escaped. For example, report.pdf becomes "report.pdf" with the quotes, and any quote or
        /// backslash in a name stays inside the literal.
        /// </summary>
        private static string ToJsString(string value)
        {
            return JsonConvert.ToString(value, '"', StringEscapeHandling.EscapeHtml);
        }
    }
}
