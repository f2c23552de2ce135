/*
 * Prints PDF bytes through a Windows Forms print dialog. Print hands the work to the dispatcher
 * wrapper. Load parses the bytes with PDFium and wraps them in a print document, and the user
 * picks the printer and the page range before anything is printed. An exception that reaches Print
 * goes to the shared exception processing and is shown only as a generic warning.
 */
using Lornetec.CompareTool.CompareSelector;
using Lornetec.ExceptionHandling.Core;
using Lornetec.PDF.PDFium;
using Lornetec.PDF.UI;
using Lornetec.Utilities.Windows;
using System;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Lornetec.CompareTool.ComparisonDisplay
{
    public class PrintPdfService : IPrintPdfService
    {
        private readonly IDialogService _dialogService;
        private readonly IDispatcherWrapper _dispatcherWrapper;

        public PrintPdfService(IDialogService dialogService, IDispatcherWrapper dispatcherWrapper)
        {
            _dialogService = dialogService;
            _dispatcherWrapper = dispatcherWrapper;
        }

        public void Print(byte[] pdfData)
        {
            try
            {
                _dispatcherWrapper.Run(() => Load(pdfData));
            }
            catch (Exception exception)
            {
                Exceptions.ProcessException(exception);
                _dialogService.Warn("An unhandled exception has occured.", null);
            }
        }

        private void Load(byte[] pdfData)
        {
            // Both documents are disposed when Load leaves, whether printing ran, was cancelled or
            // threw.
            using (var pdfDocument = PDFiumDocument.Load(pdfData, null))
            using (var printDocument = new PDFPrintDocument(pdfDocument))
            {
                var printDialog = new PrintDialog()
                {
                    AllowCurrentPage = false,
                    AllowSelection = false,
                    AllowSomePages = true,
                    AllowPrintToFile = false,
                    Document = printDocument
                };

                // Any result other than OK ends without printing.
                var dialogResult = printDialog.ShowDialog();
                if (dialogResult != DialogResult.OK)
                    return;

                printDocument.Print();
            }
        }
    }
}
