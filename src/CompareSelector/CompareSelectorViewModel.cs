using System.ComponentModel;
using System.Threading;
using GalaSoft.MvvmLight;
using Lornetec.CompareRunner;
using Lornetec.PDFConversion;

namespace Lornetec.CompareTool.CompareSelector
{
    /// <summary>
    /// View model of the compare selector: the older document on the left, the newer on the right,
    /// and the launch of their comparison.
    /// </summary>
    public class CompareSelectorViewModel : ViewModelBase
    {
        private readonly Launcher launcher;
        private readonly OfficeUtils officeUtils;
        private readonly OfficeLauncher officeLauncher;
        private readonly ManualResetEvent bothPDFsReadyEvent = new ManualResetEvent(false);
        private CompareFileViewModel leftDocument;
        private CompareFileViewModel rightDocument;
        private string compareButtonContent = "Start Compare";
        private bool comparing;

        public CompareSelectorViewModel(PdfLoader pdfLoader, PdfCache pdfCache, Launcher launcher, OfficeUtils officeUtils, OfficeLauncher officeLauncher)
        {
            this.launcher = launcher;
            this.officeUtils = officeUtils;
            this.officeLauncher = officeLauncher;

            leftDocument = new CompareFileViewModel(SideEnum.Left, pdfLoader, pdfCache);
            rightDocument = new CompareFileViewModel(SideEnum.Right, pdfLoader, pdfCache);
            leftDocument.PropertyChanged += OnDocumentPropertyChanged;
            rightDocument.PropertyChanged += OnDocumentPropertyChanged;
        }

        public CompareFileViewModel LeftDocument => leftDocument;

        public CompareFileViewModel RightDocument => rightDocument;

        /// <summary>
        /// True while the left document waits for its password.
        /// </summary>
        public bool LeftAcceptsPasswordEntry => LeftDocument.NeedsPassword && LeftDocument.AcceptsPasswordEntry;

        public bool RightAcceptsPasswordEntry => RightDocument.NeedsPassword && RightDocument.AcceptsPasswordEntry;

        public bool BothPDFsReady => LeftDocument.PDFReady && RightDocument.PDFReady;

        /// <summary>
        /// Set while both PDFs are ready, reset otherwise.
        /// </summary>
        public WaitHandle BothPDFsReadyEvent => bothPDFsReadyEvent;

        public string CompareButtonContent
        {
            get => compareButtonContent;
            set => Set(ref compareButtonContent, value);
        }

        public bool Comparing
        {
            get => comparing;
            set => Set(ref comparing, value);
        }

        /// <summary>
        /// The same document on both sides, or two files with the same content.
        /// </summary>
        public bool DocumentsAreTheSame()
        {
            if (LeftDocument.Document == null || RightDocument.Document == null)
                return false;

            return LeftDocument.Document.Equals(RightDocument.Document)
                || LeftDocument.CompareFile != null && RightDocument.CompareFile != null
                && LeftDocument.CompareFile.OriginalFileHash == RightDocument.CompareFile.OriginalFileHash;
        }

        /// <summary>
        /// Swaps the two sides with their conversion and password state.
        /// </summary>
        public void SwapDocuments()
        {
            var left = leftDocument;
            leftDocument = rightDocument;
            rightDocument = left;

            RaisePropertyChanged(nameof(LeftDocument));
            RaisePropertyChanged(nameof(RightDocument));
            RaisePropertyChanged(nameof(LeftAcceptsPasswordEntry));
            RaisePropertyChanged(nameof(RightAcceptsPasswordEntry));
        }

        /// <summary>
        /// Compares the older (left) document with the newer (right) one, in Office when both are
        /// workbooks it may compare. Runs on the caller's thread once both PDFs are ready.
        /// </summary>
        public void LaunchComparison()
        {
            var older = LeftDocument.CompareFile;
            var newer = RightDocument.CompareFile;

            if (officeUtils.ShouldCompareInOffice(older.OriginalFilePath, newer.OriginalFilePath))
                officeLauncher.LaunchOfficeCompare(older.OriginalFilePath, newer.OriginalFilePath);
            else
                launcher.Launch(older, newer);
        }

        /// <summary>
        /// Releases both documents' cached PDFs once the selector has closed.
        /// </summary>
        public void ReleaseDocuments()
        {
            leftDocument.PropertyChanged -= OnDocumentPropertyChanged;
            rightDocument.PropertyChanged -= OnDocumentPropertyChanged;
            leftDocument.Dispose();
            rightDocument.Dispose();
            bothPDFsReadyEvent.Dispose();
        }

        private void OnDocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(CompareFileViewModel.PDFReady))
                UpdateBothPDFsReadyEvent();

            if (e.PropertyName == nameof(CompareFileViewModel.PDFReady)
                || e.PropertyName == nameof(CompareFileViewModel.NeedsPassword)
                || e.PropertyName == nameof(CompareFileViewModel.AcceptsPasswordEntry))
                RaisePropertyChanged(sender == LeftDocument ? nameof(LeftAcceptsPasswordEntry) : nameof(RightAcceptsPasswordEntry));
        }

        /// <summary>
        /// The documents convert on their own threads; the lock makes the last caller set the
        /// event from the state both have reached.
        /// </summary>
        private void UpdateBothPDFsReadyEvent()
        {
            lock (bothPDFsReadyEvent)
            {
                if (BothPDFsReady)
                    bothPDFsReadyEvent.Set();
                else
                    bothPDFsReadyEvent.Reset();
            }
        }
    }
}
