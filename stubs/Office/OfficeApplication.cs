// Stand-in for Microsoft Office (Word, Excel and PowerPoint), the host this machine lacks: a
// conversion to PDF and a side-by-side compare are handed to LibreOffice (soffice) where it is on
// PATH; where it is not, or where it fails, OfficeException says so.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Office
{
    /// <summary>The office suite that converts documents to PDF and opens them for a compare.</summary>
    public static class OfficeApplication
    {
        /// <summary>
        /// Converts the document to a PDF of the same base name in outputDirectory and returns its path.
        /// A profile of its own keeps the headless run apart from an office window the user has open.
        /// </summary>
        public static string ConvertToPdf(string documentPath, string outputDirectory)
        {
            var profile = new Uri(Path.Combine(Path.GetTempPath(), "LornetecOfficeProfile")).AbsoluteUri;
            using (var process = Start("-env:UserInstallation=" + profile, "--headless", "--convert-to", "pdf", "--outdir", outputDirectory, documentPath))
            {
                process.WaitForExit();
                var pdfPath = Path.Combine(outputDirectory, Path.GetFileNameWithoutExtension(documentPath) + ".pdf");
                if (process.ExitCode != 0 || !File.Exists(pdfPath))
                {
                    throw new OfficeException($"Office could not convert \"{documentPath}\" to PDF (exit code {process.ExitCode}).");
                }

                return pdfPath;
            }
        }

        /// <summary>Opens both documents in the office suite, each in its own window.</summary>
        public static void OpenSideBySide(string leftPath, string rightPath)
        {
            Start(leftPath, rightPath).Dispose();
        }

        private static Process Start(params string[] arguments)
        {
            var soffice = (Environment.GetEnvironmentVariable("PATH") ?? "")
                .Split(Path.PathSeparator)
                .SelectMany(folder => new[] { Path.Combine(folder.Trim('"'), "soffice"), Path.Combine(folder.Trim('"'), "soffice.exe") })
                .FirstOrDefault(File.Exists);
            if (soffice == null)
            {
                throw new OfficeException("Office is not installed: soffice was not found on PATH.");
            }

            try
            {
                var startInfo = new ProcessStartInfo(soffice, string.Join(" ", arguments.Select(a => "\"" + a + "\"")))
                {
                    UseShellExecute = false,
                    CreateNoWindow = true
                };
                return Process.Start(startInfo);
            }
            catch (Win32Exception e)
            {
                throw new OfficeException($"Office could not be started: {e.Message}", e);
            }
        }
    }

    /// <summary>Office is missing or failed at a task.</summary>
    public class OfficeException : Exception
    {
        public OfficeException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
