/*
 * Exercises the compare window's commands over the comparison from CompareTests.Choose: saving a
 * side, printing it, exporting both sides, tracked changes, and the other window commands. The
 * first Open takes the files from ViewerTests.Show and the context of the comparison recorded in
 * program.Comparisons, and begins a lifetime scope holding them. The window view model,
 * SaveSideToPdfOperation and CompareViewBrowserState are then shared inside that scope. The second
 * Open builds a context from file names alone, enough for the file-kind checks of tracked changes.
 * Print runs PrintDocument's protected steps onto a bitmap and counts the pages drawn.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Autofac;
using Lornetec.CompareRunner;
using Lornetec.CompareTool.ComparisonDisplay;
using Lornetec.Licensing;
using Lornetec.PDF.PDFium;
using Lornetec.PDF.UI;
using Lornetec.Utilities.Core.Ioc;
using Lornetec.Utilities.Documents;
using UglyToad.PdfPig;
using Xunit;
using File = System.IO.File;

namespace Lornetec.CompareTool.Tests.Jobs
{
    public class CompareWindowTests
    {
        /// <summary>
        /// The compare window's scope, begun as CompareWindowLauncher begins it, for CompareTests.Choose's PDFs.
        /// </summary>
        private static ILifetimeScope Open(ProgramContainer program)
        {
            var files = ViewerTests.Show(program).Files;
            // Comparisons[0] must exist by now, so Show has to have run a comparison.
            return IocContainer.Instance.BeginLifetimeScope(
                b => b.RegisterInstance(new ComparisonWindowContext(program.Comparisons[0].Context, files)));
        }

        /// <summary>
        /// A compare window over two documents with these names, as far as tracked changes read them.
        /// </summary>
        private static CompareWindowViewModel Open(string left, string right)
        {
            // Each side has only a name and a TempFile of that name; the other arguments are
            // empty, zero or null.
            Func<string, CompareFile> side = name => new CompareFile(name, "", 0, new TempFile(name), null);
            var context = new ComparisonLaunchContext(side(left), side(right));
            return IocContainer.Instance.BeginLifetimeScope(b => b.RegisterInstance(new ComparisonWindowContext(context, null)))
                .Resolve<CompareWindowViewModel>();
        }

        [Fact]
        public void SavedSideHasItsChangeMarked()
        {
            using (var program = new ProgramContainer())
            {
                var window = Open(program).Resolve<CompareWindowViewModel>();
                // The save dialog returns SavePath, so it is set before the command runs.
                program.Windows.SavePath = program.PathOf("left.pdf");
                window.SaveLeftCommand.Execute(null);

                Assert.StartsWith("Save ", Assert.Single(program.Windows.Opened));
                using (var saved = PdfDocument.Open(program.Windows.SavePath))
                {
                    Assert.Contains("brown", saved.GetPage(1).Text);
                    // Page 1, which holds the change, carries one path more than unchanged page 2.
                    Assert.Equal(2, saved.GetPage(1).Paths.Count);
                    Assert.Single(saved.GetPage(2).Paths);
                }

                Assert.Equal(new[] { "Success: Extracted PDF has been saved successfully." }, program.Notifications.Balloons);
                Assert.Empty(program.Dialogs.Messages);
            }
        }

        [Fact]
        public void SaveTellsOnlyOfFailures()
        {
            using (var program = new ProgramContainer())
            {
                var scope = Open(program);
                var window = scope.Resolve<CompareWindowViewModel>();
                // SavePath is still null here, and this save produces no message at all.
                window.SaveRightCommand.Execute(null);
                program.Windows.SavePath = program.PathOf("missing/right.pdf");
                window.SaveRightCommand.Execute(null);
                File.Delete(scope.Resolve<ComparisonWindowContext>().TempFilesSet.ChangelistTmpFile);
                // With the changelist gone, the save fails before the dialog opens, which is why
                // three saves open only two dialogs.
                window.SaveRightCommand.Execute(null);

                Assert.Equal(new[] { "Warn: The PDF could not be saved at the selected location.", "Warn: " + Localization.SaveSideErrorMsg },
                    program.Dialogs.Messages);
                Assert.Equal(2, program.Windows.Opened.Count);
                Assert.Empty(program.Notifications.Balloons);
            }
        }

        /// <summary>
        /// The pages printed onto the bitmap, as PrintDocument.Print prints them: Print refuses without an
        /// installed printer, which Mono here lacks, so its protected steps are called by reflection.
        /// </summary>
        private static int Print(PrintDocument document, Bitmap bitmap)
        {
            Func<string, MethodInfo> step = name => typeof(PrintDocument).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance);
            // PrintDocument.Print begins the job before the first page, so that step is called
            // first here too.
            step("OnBeginPrint").Invoke(document, new object[] { new PrintEventArgs() });
            using (var graphics = Graphics.FromImage(bitmap))
            {
                var pages = 0;
                PrintPageEventArgs page;
                do
                {
                    // A fresh event args object is made for each page, with margin and page bounds
                    // the size of the bitmap, so every page draws onto the same 850 by 1100
                    // surface.
                    page = new PrintPageEventArgs(graphics, new Rectangle(0, 0, 850, 1100), new Rectangle(0, 0, 850, 1100), null);
                    step("OnPrintPage").Invoke(document, new object[] { page });
                    pages++;
                }
                while (page.HasMorePages);
                return pages;
            }
        }

        [Fact]
        public void PrintedSideHasEveryPageOrTheChosenOnes()
        {
            using (var program = new ProgramContainer())
            {
                var highlighted = Open(program).Resolve<SaveSideToPdfOperation>().RunHighlightForSide("right");
                using (var pdf = PDFiumDocument.Load(File.ReadAllBytes(highlighted.ResultFilePath), null))
                using (var document = new PDFPrintDocument(pdf))
                using (var bitmap = new Bitmap(850, 1100))
                {
                    Assert.Equal(2, Print(document, bitmap));
                    document.PrinterSettings.PrintRange = PrintRange.SomePages;
                    // The range runs past the two-page document, so only page 2 prints.
                    document.PrinterSettings.FromPage = 2;
                    document.PrinterSettings.ToPage = 5;
                    Assert.Equal(1, Print(document, bitmap));

                    // The changed word's orange box.
                    var changed = Color.FromArgb(255, 140, 0).ToArgb();
                    // Pixel index p maps to x = p % 850 and y = p / 850; for example, 851 is (1,
                    // 1).
                    Assert.Contains(Enumerable.Range(0, 1100 * 850), pixel => bitmap.GetPixel(pixel % 850, pixel / 850).ToArgb() == changed);
                }
            }
        }

        [Fact]
        public void ExportHoldsBothSidesAndIsCopiedAfterwards()
        {
            using (var program = new ProgramContainer())
            {
                var window = Open(program).Resolve<CompareWindowViewModel>();
                program.Windows.SavePath = program.PathOf("export.pdf");
                window.ExportAsPdfCommand.Execute(null);
                // Export finishes in the background; its balloon, awaited for up to 20 seconds,
                // marks the file as written.
                Assert.True(SpinWait.SpinUntil(() => program.Notifications.Balloons.Count == 1, 20000));
                using (var export = PdfDocument.Open(program.Windows.SavePath))
                {
                    Assert.Equal(5, export.NumberOfPages);
                    Assert.Contains("brown", export.GetPage(2).Text);
                    Assert.Contains("red", export.GetPage(4).Text);
                }

                program.Windows.SavePath = program.PathOf("again.pdf");
                // A second export of the same comparison copies the first file, so the bytes match
                // and the balloon names the new path.
                window.ExportAsPdfCommand.Execute(null);
                Assert.Equal("Export comparison to PDF: " + program.Windows.SavePath, program.Notifications.Balloons[1]);
                Assert.Equal(File.ReadAllBytes(program.PathOf("export.pdf")), File.ReadAllBytes(program.Windows.SavePath));
            }
        }

        [Fact]
        public void TrackedChangesNeedTwoOfficeFilesOfOneKindAndOffice()
        {
            using (var program = new ProgramContainer())
            {
                var path = Environment.GetEnvironmentVariable("PATH");
                // With PATH reduced to the test's temp folder, soffice cannot be found; PATH is
                // process-wide, hence the finally block that restores it.
                Environment.SetEnvironmentVariable("PATH", program.Folder);
                try
                {
                    // A .docx set against a .pdf is refused with the info message before Office is
                    // looked for.
                    Open("a.docx", "b.pdf").ExportToTrackedChangesCommand.Execute(null);
                    Open("a.docx", "b.docx").ExportToTrackedChangesCommand.Execute(null);
                    Assert.True(SpinWait.SpinUntil(() => program.Dialogs.Messages.Count == 2, 10000));
                }
                finally
                {
                    Environment.SetEnvironmentVariable("PATH", path);
                }

                Assert.StartsWith("Info: Lornetec cannot export a comparison using track changes", program.Dialogs.Messages[0]);
                Assert.Equal("Error: The documents could not be opened in Office. Office is not installed: soffice was not found on PATH.",
                    program.Dialogs.Messages[1]);
            }
        }

        [Fact]
        public void WindowCommandsReachTheirTargets()
        {
            using (var program = new ProgramContainer())
            {
                // With the terms marked accepted, starting a new comparison opens the activation
                // window and not the terms.
                Settings.TcHasBeenAccepted.Value = true;
                var scope = Open(program);
                var window = scope.Resolve<CompareWindowViewModel>();
                var browser = scope.Resolve<CompareViewBrowserState>();

                window.StartNewComparisonCommand.Execute(null);
                window.SettingsCommand.Execute(null);
                Assert.Equal(new[] { "Activation", "Settings" }, program.Windows.Opened);
                Assert.False(program.Get<Validator>().Activated);

                window.StartTourCommand.Execute(null);
                Assert.True(browser.StartTour);
                window.ToggleSyncScroll.Execute(null);
                Assert.True(browser.SyncScroll);
                browser.SyncScroll = false;
                // SyncScrollEnabled reads the shared browser state, so clearing it there shows on
                // the window.
                Assert.False(window.SyncScrollEnabled);
                // The working user manual must sit beside the test binaries.
                Assert.True(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UserManual", Constants.WorkingUserManualFile)));
            }
        }
    }
}
