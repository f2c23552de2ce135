/*
 * Tests the compare selector's two document sides, where choosing a file starts a background
 * conversion into a temporary PDF. Convert runs the choosing action and then waits for the side to
 * stop converting, so every assertion sees finished state. The tests cover swapping sides and
 * detecting the same document twice. They also cover the temp copy made of each chosen PDF and its
 * release, the password prompt for protected files, and the error messages for missing,
 * inaccessible and damaged files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Lornetec.CompareRunner;
using Lornetec.CompareTool.CompareSelector;
using UglyToad.PdfPig;
using Xunit;
using Document = Lornetec.Utilities.Documents.File;

namespace Lornetec.CompareTool.Tests.Jobs
{
    public class SelectorTests
    {
        /// <summary>
        /// Runs the action that starts a conversion, then polls IsConverting until it turns false;
        /// the test fails if that takes over 10 seconds.
        /// </summary>
        private static void Convert(CompareFileViewModel side, Action choose)
        {
            choose();
            Assert.True(SpinWait.SpinUntil(() => !side.IsConverting, 10000));
        }

        [Fact]
        public void ChosenDocumentsSwapAndSameFileIsCaught()
        {
            using (var program = new ProgramContainer())
            {
                // CompareTests.Choose gives a selector with a document on each side, and the next
                // two assertions expect both to be converted and different.
                var selector = CompareTests.Choose(program);
                var older = selector.LeftDocument.Document;
                var newer = selector.RightDocument.Document;
                Assert.True(selector.BothPDFsReady);
                Assert.False(selector.DocumentsAreTheSame());

                var changed = new List<string>();
                selector.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
                // Swapping exchanges the very document objects (Assert.Same), and it must raise a
                // change notification for LeftDocument so bound views refresh.
                selector.SwapDocuments();
                Assert.Same(newer, selector.LeftDocument.Document);
                Assert.Same(older, selector.RightDocument.Document);
                Assert.Contains(nameof(selector.LeftDocument), changed);

                var right = selector.RightDocument;
                // The same file under a different display name is reported as the same document.
                Convert(right, () => right.Document = new Document("again.pdf", newer.FileLocation));
                Assert.True(selector.DocumentsAreTheSame());
                var copy = program.PathOf("copy.pdf");
                // A byte-for-byte copy at another path also counts as the same, so sameness is not
                // decided by the path alone.
                File.Copy(newer.FileLocation, copy);
                Convert(right, () => right.Document = new Document("copy.pdf", copy));
                Assert.True(selector.DocumentsAreTheSame());

                Convert(right, () => right.Document = new Document("gone.pdf", program.PathOf("gone.pdf")));
                // A missing file leaves the both-ready event unset; WaitOne(0) checks the event
                // without blocking.
                Assert.False(selector.BothPDFsReadyEvent.WaitOne(0));
            }
        }

        [Fact]
        public void ChosenPdfIsCopiedAndReleasedWhenReplaced()
        {
            using (var program = new ProgramContainer())
            {
                var side = program.Get<CompareSelectorViewModel>().LeftDocument;
                var first = CompareTests.Pdf(program, "first.pdf", "First text");
                Convert(side, () => side.Document = first);
                // The side works on its own temporary copy, not on the chosen file, and the text
                // read back from that copy proves it is a full PDF.
                var firstCopy = side.CompareFile.TempPdfFile.FilePath;
                Assert.NotEqual(first.FileLocation, firstCopy);
                using (var pdf = PdfDocument.Open(firstCopy))
                {
                    Assert.Equal("First text", pdf.GetPage(1).Text);
                }

                Convert(side, () => side.Document = CompareTests.Pdf(program, "second.pdf", "Second text"));
                // Replacing the document does not delete the old copy at once; it goes only when
                // the sink of used temp files is cleared, and the current copy must survive that.
                program.Get<UsedTempFilesSink>().Clear();
                Assert.False(File.Exists(firstCopy));
                Assert.True(File.Exists(side.CompareFile.TempPdfFile.FilePath));
            }
        }

        [Fact]
        public void ProtectedPdfAsksForItsPassword()
        {
            using (var program = new ProgramContainer())
            {
                var selector = program.Get<CompareSelectorViewModel>();
                var side = selector.LeftDocument;
                // The protected PDF is test data copied next to the test binaries.
                var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Engine", "Data", "protected.pdf");
                Convert(side, () => side.Document = new Document("protected.pdf", path));
                // A protected file is not an error: it sets NeedsPassword with no message, fails
                // readiness, signals the conversion-failure event and lets the left side accept a
                // password.
                Assert.True(side.NeedsPassword);
                Assert.Null(side.ErrorMessage);
                Assert.False(side.ReadyForStartingComparison);
                Assert.True(side.ConversionFailureEvent.WaitOne(0));
                Assert.True(selector.LeftAcceptsPasswordEntry);

                side.EnteredPassword = "wrong";
                // Submitting a password converts again, so Convert waits for it; a wrong one
                // yields the localized password error.
                Convert(side, side.SubmitEnteredPassword);
                Assert.Equal(Localization.PasswordErrorMsg_CompareSelector, side.ErrorMessage);

                side.EnteredPassword = "secret";
                // The right password makes the side ready and clears the password prompt and the
                // error.
                Convert(side, side.SubmitEnteredPassword);
                Assert.True(side.PDFReady);
                Assert.True(side.HasCorrectPassword);
                Assert.False(side.NeedsPassword);
                Assert.Null(side.ErrorMessage);
                Assert.False(selector.LeftAcceptsPasswordEntry);
            }
        }

        [Fact]
        public void UnreadableFilesShowTheirMessages()
        {
            using (var program = new ProgramContainer())
            {
                var side = program.Get<CompareSelectorViewModel>().LeftDocument;
                // A directory named like a PDF and a text file with a .pdf name give the
                // unreadable cases besides a missing file.
                Directory.CreateDirectory(program.PathOf("folder.pdf"));
                File.WriteAllText(program.PathOf("damaged.pdf"), "not a pdf");

                Convert(side, () => side.Document = new Document("gone.pdf", program.PathOf("gone.pdf")));
                Assert.Equal(Localization.FileDoesNotExistErrorMsg, side.ErrorMessage);
                Convert(side, () => side.Document = new Document("folder.pdf", program.PathOf("folder.pdf")));
                // The access error message starts with the localized text, and further detail may
                // follow it.
                Assert.StartsWith(Localization.CantAccessTheFileErrorMsg, side.ErrorMessage);
                Convert(side, () => side.Document = new Document("damaged.pdf", program.PathOf("damaged.pdf")));
                Assert.Equal("The PDF file could not be read. It may be damaged.", side.ErrorMessage);
                Assert.False(side.ReadyForStartingComparison);
                Assert.True(side.ConversionFailureEvent.WaitOne(0));
            }
        }
    }
}
