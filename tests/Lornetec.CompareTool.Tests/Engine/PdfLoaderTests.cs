/*
 * Checks that PdfLoader tells a wrong or empty password apart from a file that is not there. It
 * then checks that the right password gives an unencrypted temporary copy whose text PdfPig can
 * read.
 */
using System;
using System.IO;
using Lornetec.ExceptionHandling.Core;
using Lornetec.PDFConversion;
using UglyToad.PdfPig;
using Xunit;
using Document = Lornetec.Utilities.Documents.File;

namespace Lornetec.CompareTool.Tests.Engine
{
    public class PdfLoaderTests
    {
        /// <summary>Made with qpdf: user password "secret", one page reading "Locked text".</summary>
        private static readonly string ProtectedPdf = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Engine", "Data", "protected.pdf");

        [Fact]
        public void WrongPasswordIsToldApartFromMissingFile()
        {
            var loader = new PdfLoader();
            var document = new Document("protected.pdf", ProtectedPdf);
            // The parent folder is a fresh GUID, so this path cannot exist.
            var missing = new Document("gone.pdf", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "gone.pdf"));

            // An empty password counts as a wrong one for this file, not as no password.
            Assert.Throws<PDFConversionInvalidPasswordException>(() => loader.LoadFile(document, ""));
            Assert.Throws<PDFConversionInvalidPasswordException>(() => loader.LoadFile(document, "wrong"));
            Assert.Throws<LornetecFileNotFoundException>(() => loader.LoadFile(missing, ""));

            var loaded = loader.LoadFile(document, "secret");
            Assert.True(loader.IsKnownToNeedPassword(loaded.OriginalFileHash));
            Assert.Null(loaded.TempOfficeFile);
            using (var copy = PdfDocument.Open(loaded.TempPdfFile.FilePath))
            {
                Assert.False(copy.IsEncrypted);
                Assert.Contains("Locked text", copy.GetPage(1).Text);
            }

            // The test removes the decrypted copy that its load caused to be written.
            File.Delete(loaded.TempPdfFile.FilePath);
        }
    }
}
