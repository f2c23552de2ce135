using System;
using System.Collections.Concurrent;
using System.IO;
using System.Security.Cryptography;
using Lornetec.ExceptionHandling.Core;
using Lornetec.Utilities.Core;
using Lornetec.Utilities.Core.Extensions;
using Lornetec.Utilities.Documents;
using Office;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Exceptions;
using UglyToad.PdfPig.Writer;

namespace Lornetec.PDFConversion
{
    /// <summary>
    /// Makes the temp PDF a comparison reads from a chosen document: a PDF is copied as it is (or
    /// decrypted when it needs a password), an Office document is copied and converted by Office.
    /// </summary>
    public class PdfLoader
    {
        private readonly ConcurrentDictionary<string, bool> _hashesNeedingPassword = new ConcurrentDictionary<string, bool>();

        /// <summary>
        /// Blocks while the file is read and converted, so callers run it on a worker thread.
        /// </summary>
        public CompareFile LoadFile(IDocument document, string password)
        {
            var filePath = document.FileLocation;
            var bytes = ReadFile(filePath);
            string hash;
            using (var sha = SHA256.Create())
            {
                hash = BitConverter.ToString(sha.ComputeHash(bytes)).Replace("-", "");
            }

            var tempPath = Utils.GetTempFilePath(Path.GetFileName(filePath));
            if (filePath.GetExtension() == ".pdf")
            {
                System.IO.File.WriteAllBytes(tempPath, ToReadablePdf(bytes, password, hash));
                return new CompareFile(filePath, hash, bytes.Length, null, new TempFile(tempPath));
            }

            System.IO.File.WriteAllBytes(tempPath, bytes);
            return new CompareFile(filePath, hash, bytes.Length, new TempFile(tempPath), new TempFile(ConvertToPdf(tempPath)));
        }

        /// <summary>
        /// True once a file with this hash has been refused for a missing or wrong password.
        /// </summary>
        public bool IsKnownToNeedPassword(string fileHash)
        {
            return _hashesNeedingPassword.ContainsKey(fileHash);
        }

        /// <summary>
        /// Reads while other programs hold the file open for writing, as Office does.
        /// </summary>
        private static byte[] ReadFile(string filePath)
        {
            try
            {
                using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                using (var memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    return memory.ToArray();
                }
            }
            catch (Exception e) when (e is FileNotFoundException || e is DirectoryNotFoundException)
            {
                throw new LornetecFileNotFoundException($"File not found: {filePath}", e);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                throw new LornetecIOException($"File could not be read: {filePath}", e);
            }
        }

        /// <summary>
        /// The PDF as it is, or, when it is encrypted, its pages rebuilt without encryption so the
        /// compare, highlight, print and export read it without the password.
        /// </summary>
        private byte[] ToReadablePdf(byte[] bytes, string password, string hash)
        {
            try
            {
                using (var document = PdfDocument.Open(bytes, new ParsingOptions { Password = password ?? "" }))
                {
                    if (!document.IsEncrypted)
                    {
                        return bytes;
                    }

                    using (var builder = new PdfDocumentBuilder())
                    {
                        for (var page = 1; page <= document.NumberOfPages; page++)
                        {
                            builder.AddPage(document, page);
                        }

                        return builder.Build();
                    }
                }
            }
            catch (PdfDocumentEncryptedException e)
            {
                _hashesNeedingPassword[hash] = true;
                throw new PDFConversionInvalidPasswordException("The PDF needs a password and none or a wrong one was given.", e);
            }
            catch (Exception e)
            {
                throw new PDFConversionException("The PDF file could not be read. It may be damaged.", e);
            }
        }

        private static string ConvertToPdf(string officeFilePath)
        {
            try
            {
                return OfficeApplication.ConvertToPdf(officeFilePath, Path.GetDirectoryName(officeFilePath));
            }
            catch (OfficeException e)
            {
                throw new PDFConversionException("The document could not be converted to PDF. Comparing Word, Excel and PowerPoint files needs an office suite (LibreOffice) installed.", e);
            }
        }
    }
}
