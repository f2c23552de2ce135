/*
 * Tests what the comparison window is served. Show launches a comparison of CompareTests.Choose's
 * PDFs and calls the display processor's two private steps by reflection, giving the temp files
 * set and the data script. Serve resolves an address against the comparison address and asks
 * ComparisonSchemeHandlerFactory for a handler. The tests check that every file the page or script
 * asks for resolves to the expected path. They also check that registered files and directories
 * are served only while the file exists, and that the data script keeps odd titles and reports the
 * first run only once.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using CefSharp;
using Lornetec.CompareRunner;
using Lornetec.CompareTool.CompareSelector;
using Lornetec.CompareTool.ComparisonDisplay;
using Lornetec.Utilities.Documents;
using Newtonsoft.Json.Linq;
using Xunit;
using File = System.IO.File;

namespace Lornetec.CompareTool.Tests.Jobs
{
    public class ViewerTests
    {
        /// <summary>
        /// What DisplayCompareResultWindowProcessor.Run hands to the compare window for a comparison of
        /// CompareTests.Choose's PDFs. Run names CompareWindow, which Mono cannot load, so its two
        /// private steps are called by reflection.
        /// </summary>
        internal static (CompareWindowTempFilesSet Files, string Script) Show(ProgramContainer program)
        {
            CompareTests.Choose(program).LaunchComparison();
            // Comparisons[0] is the comparison that LaunchComparison just recorded, split into its
            // launch context and its response.
            var (context, response) = program.Comparisons[0];
            var processor = program.Get<DisplayCompareResultWindowProcessor>();
            var files = (CompareWindowTempFilesSet)Call(processor, "RegisterResources", context, response);
            // CreateQueryParams needs the TempLocationId that RegisterResources produced, so the
            // two calls must run in this order.
            return (files, (string)Call(processor, "CreateQueryParams", files.TempLocationId, context));
        }

        /// <summary>
        /// Looks the method up by name among non-public instance methods and returns its result as
        /// an object, which the callers then cast.
        /// </summary>
        private static object Call(object target, string method, params object[] args) =>
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);

        /// <summary>
        /// The address is resolved relative to ComparisonAddress, so a relative path such as
        /// "docs/a.json" and a full address both work. The browser and frame arguments are passed
        /// as null.
        /// </summary>
        private static ResourceHandler Serve(ProgramContainer program, string address) =>
            (ResourceHandler)program.Get<ComparisonSchemeHandlerFactory>().Create(null, null, CefStrings.SchemeName,
                new Request { Url = new Uri(new Uri(CefStrings.ComparisonAddress), address).ToString() });

        [Fact]
        public void PageGetsEveryFileItAsksFor()
        {
            using (var program = new ProgramContainer())
            {
                // Initializing Cef must register this factory as the one and only custom scheme
                // handler.
                program.Get<GlobalCefSetup>().InitializeCef(new string[0]);
                Assert.Same(program.Get<ComparisonSchemeHandlerFactory>(), Cef.Settings.CefCustomSchemes.Single().SchemeHandlerFactory);

                var (files, script) = Show(program);
                var context = program.Comparisons[0].Context;
                var page = Serve(program, CefStrings.ComparisonAddress).FilePath;
                Assert.Equal(Path.Combine(CefStrings.LocalFilesRoot, "index.html"), page);
                // Both the bare comparison address and GetAddress("") must lead to the same
                // index.html.
                Assert.Equal(page, Serve(program, CefStrings.GetAddress("")).FilePath);

                // The page's src and href values come first, followed by each "…File" value in the
                // script. Because Assert.Equal compares sequences in order, the expected list
                // follows that order: css, js, older, newer, scrollmap, changelist.
                var asked = Regex.Matches(File.ReadAllText(page), "(?:src|href)=\"([^\"]+)\"").Cast<Match>()
                    .Concat(Regex.Matches(script, "\"\\w+File\": \"([^\"]+)\"").Cast<Match>())
                    .Select(match => Serve(program, match.Groups[1].Value).FilePath);
                var shared = Path.Combine(CefStrings.LocalFilesRoot, "shared");
                Assert.Equal(new[]
                {
                    Path.Combine(shared, "compare.css"), Path.Combine(shared, "compare.js"),
                    context.OlderComparisonFilePath, context.NewerComparisonFilePath, files.ScrollmapTmpFile, files.ChangelistTmpFile
                }, asked);
                // The "#page=2" fragment does not change which file is served: TempLocationId plus
                // NewerFileName still maps to the newer PDF.
                Assert.Equal(context.NewerComparisonFilePath, Serve(program, files.TempLocationId + CefStrings.NewerFileName + "#page=2").FilePath);
                Assert.Contains("\"red\"", File.ReadAllText(files.ChangelistTmpFile));
                Assert.NotEqual("[]", File.ReadAllText(files.ScrollmapTmpFile));
                Assert.StartsWith("var data = {", script);
                Assert.Contains("\"olderFileTitle\": \"older.pdf\"", script);
                Assert.Contains("\"newerFileTitle\": \"newer.pdf\"", script);
                // The script must be a single "var data = {…}" assignment followed by a line that
                // calls window.initComparison(data).
                Assert.EndsWith("\nwindow.initComparison(data);", script);
            }
        }

        [Fact]
        public void RegisteredFilesAndDirectoriesAreServedWhileThere()
        {
            using (var program = new ProgramContainer())
            {
                var factory = program.Get<ComparisonSchemeHandlerFactory>();
                var file = program.PathOf("a.json");
                File.WriteAllText(file, "{}");
                factory.RegisterUrl(CefStrings.GetAddress("id/a.json"), file);
                // "docs" is mapped to the program's folder, so any file in that folder can be
                // reached under docs/.
                factory.RegisterDirectory("docs", program.Folder);

                Assert.Equal("application/json", Serve(program, "id/a.json").MimeType);
                Assert.Equal(file, Serve(program, "docs/a.json").FilePath);
                // Serve returns null for a file missing from a registered directory and for an
                // address that was never registered.
                Assert.Null(Serve(program, "docs/b.json"));
                Assert.Null(Serve(program, "b.json"));
                File.Delete(file);
                // Once the file is deleted, even its registered URL is no longer served.
                Assert.Null(Serve(program, "id/a.json"));
            }
        }

        [Fact]
        public void DataScriptKeepsOddTitlesAndTourRunsOnce()
        {
            using (var program = new ProgramContainer())
            {
                // IsFirstRun is set before the script is built, so the first script must report
                // it.
                Settings.IsFirstRun.Value = true;
                // The title contains an apostrophe, double quotes and angle brackets, and it must
                // come back unchanged after a JSON round trip.
                var side = new CompareFile(program.PathOf("it's \"new\" <b>.pdf"), "", 0, null, new TempFile("x.pdf"));
                var context = new ComparisonLaunchContext(side, side);
                var processor = program.Get<DisplayCompareResultWindowProcessor>();
                Func<JObject> data = () =>
                {
                    var script = (string)Call(processor, "CreateQueryParams", "id", context);
                    // "var data = " is 11 characters long, so the substring starts at "{". With i
                    // as the index of "};", the length i-10 ends the substring at index i+1, just
                    // after "}".
                    return JObject.Parse(script.Substring(11, script.IndexOf("};") - 10));
                };

                var first = data();
                Assert.Equal("it's \"new\" <b>.pdf", (string)first["olderFileTitle"]);
                Assert.True((bool)first["isFirstRun"]);
                // The second script reports false, because building the first one used up the
                // first-run flag.
                Assert.False((bool)data()["isFirstRun"]);
            }
        }
    }
}
