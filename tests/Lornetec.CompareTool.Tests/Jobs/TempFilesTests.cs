/*
 * Tests the cleanup of temporary files. TmpDirCleaner empties the temp directory but keeps the
 * directory itself. A compare window's temp set deletes its own working files when disposed. PDFs
 * are only given to the used-files sink, which deletes them on Clear unless the PdfCache still
 * marks them as in use.
 */
using System.IO;
using System.Text;
using Lornetec.CompareRunner;
using Lornetec.CompareTool.CompareSelector;
using Lornetec.PDFConversion;
using Lornetec.Utilities.Core;
using Xunit;

namespace Lornetec.CompareTool.Tests.Jobs
{
    public class TempFilesTests
    {
        [Fact]
        public void StartEmptiesTheTempFolder()
        {
            // WriteBytesToTempFile puts each file in its own subdirectory, which the cleaner must
            // remove along with loose files.
            var nested = Utils.WriteBytesToTempFile("left.pdf", new byte[1]);
            var file = Path.Combine(Utils.TempDirectory, "Tests.pdf");
            File.WriteAllBytes(file, new byte[1]);

            TmpDirCleaner.Run();

            Assert.True(Directory.Exists(Utils.TempDirectory));
            Assert.False(File.Exists(file) || Directory.Exists(Path.GetDirectoryName(nested)));
        }

        [Fact]
        public void ExitDeletesThePdfsNoLongerInUse()
        {
            using (var program = new ProgramContainer())
            {
                var cache = program.Get<PdfCache>();
                var older = Temp("older.pdf");
                var newer = Temp("newer.pdf");
                var changes = Temp("changes.json");
                // Marking the older PDF in use with a reason is what keeps it alive through the
                // sink's Clear below.
                cache.MarkAsInUse(older, "Still chosen in the selector");

                // Disposing deletes the changes file at once, while the PDFs wait for the sink.
                new CompareWindowTempFilesSet(cache, "Tests", Temp("scrollMap.json"), changes, older, newer).Dispose();
                Assert.False(File.Exists(changes));
                Assert.True(File.Exists(newer));
                program.Get<UsedTempFilesSink>().Clear();

                Assert.True(File.Exists(older));
                Assert.False(File.Exists(newer));
            }
        }

        /// <summary>
        /// Each file's content is its own name, so every file is non-empty and distinct.
        /// </summary>
        private static string Temp(string name) => Utils.WriteBytesToTempFile(name, Encoding.UTF8.GetBytes(name));
    }
}
