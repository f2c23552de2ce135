using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lornetec.PDF.PDFium;

namespace Lornetec.PDF.PDFiumTextExtraction
{
    /// <summary>
    /// Reads the words of a PDF file with their pages and boxes.
    /// </summary>
    public class TextExtractor
    {
        /// <summary>
        /// All words of the file, page after page.
        /// </summary>
        public IReadOnlyList<PDFiumWord> ExtractWords(string pdfFilePath)
        {
            using (var document = PDFiumDocument.Load(File.ReadAllBytes(pdfFilePath), null))
            {
                return document.Pages.SelectMany(page => page.Words).ToList();
            }
        }
    }
}
