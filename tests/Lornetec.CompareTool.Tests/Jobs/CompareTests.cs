/*
 * Compares two generated two-page PDFs through CompareSelectorViewModel and checks what reaches
 * the container's recording processor. Choose writes the files into the program's temp folder and
 * waits for both sides to load. The tests then launch the comparison and read program.Comparisons.
 */
using System.IO;
using Lornetec.CompareRunner.PDFCompare;
using Lornetec.CompareTool.CompareSelector;
using Lornetec.CompareTool.Tests.Engine;
using Lornetec.Licensing;
using Lornetec.PDF.Compare.Models;
using Xunit;
using Document = Lornetec.Utilities.Documents.File;

namespace Lornetec.CompareTool.Tests.Jobs
{
    public class CompareTests
    {
        /// <summary>
        /// The selector with two converted two-page PDFs: "brown" becomes "red" on page 1.
        /// </summary>
        internal static CompareSelectorViewModel Choose(ProgramContainer program)
        {
            var selector = program.Get<CompareSelectorViewModel>();
            selector.LeftDocument.Document = Pdf(program, "older.pdf", "The quick brown fox", "jumps over the lazy dog");
            selector.RightDocument.Document = Pdf(program, "newer.pdf", "The quick red fox", "jumps over the lazy dog");
            // Both sides load in the background; if they are not ready within 10000 ms, the test
            // fails here.
            Assert.True(selector.BothPDFsReadyEvent.WaitOne(10000));
            return selector;
        }

        internal static Document Pdf(ProgramContainer program, string name, params string[] pages)
        {
            return new Document(name, ComparisonTests.WritePdf(program.Folder, name, pages));
        }

        [Fact]
        public void ChosenPdfsAreComparedAndHandedOn()
        {
            using (var program = new ProgramContainer())
            {
                var selector = Choose(program);
                selector.LaunchComparison();

                var (context, response) = Assert.Single(program.Comparisons);
                // The context holds the very CompareFile objects the selector made, not copies.
                Assert.Same(selector.LeftDocument.CompareFile, context.Left);
                Assert.Same(selector.RightDocument.CompareFile, context.Right);
                // Only one word differs between the two files, so there is exactly one Changed
                // entry, from brown to red.
                var change = Assert.Single(response.Changes);
                Assert.Equal(ChangeType.Changed, change.Type);
                Assert.Equal("brown", change.OlderText);
                Assert.Equal("red", change.NewerText);
                Assert.NotEmpty(response.ScrollMap);
                Assert.False(program.Get<Validator>().Activated);
            }
        }

        [Fact]
        public void FailedCompareIsNotHandedOn()
        {
            using (var program = new ProgramContainer())
            {
                var selector = Choose(program);
                // Deleting the right side's converted PDF makes the comparison fail before
                // anything is handed on, and the exception is marked as not to be shown.
                File.Delete(selector.RightDocument.CompareFile.TempPdfFile.FilePath);

                var error = Assert.Throws<WorkerCommunicationException>(() => selector.LaunchComparison());
                Assert.False(error.ShouldShowMessage);
                Assert.Empty(program.Comparisons);
            }
        }
    }
}
