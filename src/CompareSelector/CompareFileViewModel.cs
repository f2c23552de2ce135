/*
 * Holds one side's chosen document for a comparison and turns it into a PDF on a background
 * thread, so the selector can show its icon, name, password prompt and errors. Setting Document
 * resets all per-document state and starts a conversion. Setting a new non-empty Password while no
 * PDF is loaded starts another. Each run takes a fresh cancellation token and snapshots the
 * document and password under fSyncLock, then calls PdfLoader.LoadFile outside the lock; results
 * are written back under the lock only if no newer run has cancelled it. A loaded CompareFile is
 * marked in use in PdfCache and released when it is replaced or the view model is disposed.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Media;

using Lornetec.ExceptionHandling;
using Lornetec.ExceptionHandling.Core;
using Lornetec.PDFConversion;
using Lornetec.Utilities.Core.Diagnostics;
using Lornetec.Utilities.Documents;

using GalaSoft.MvvmLight;

using log4net;

namespace Lornetec.CompareTool.CompareSelector
{
    public class CompareFileViewModel : ViewModelBase, IDisposable
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The lower-case form tags PdfCache reasons and assertion texts, and the plain name goes
        /// into analytics.
        /// </summary>
        private readonly SideEnum Side;
        private readonly PdfLoader PdfLoader;
        private IDocument fDocument;

        private bool fIsConverting;

        private readonly PdfCache PdfCache;
        private CompareFile fCompareFile;

        private bool fNeedsPassword;
        private bool fHasCorrectPassword;
        /// <summary>
        /// fPassword starts as an empty string, not null, so the setter and the invalid-password
        /// branch can compare against "" directly.
        /// </summary>
        private string fPassword = "", fErrorMessage, fEnteredPassword;

        /// <summary>
        /// Set by each failed run and reset at the start of every run, so a waiter only sees the
        /// latest run's failure; it starts unsignalled.
        /// </summary>
        private readonly ManualResetEvent fConversionFailureEvent = new ManualResetEvent(false);

        /// <summary>
        /// Guards the token-source swap at the start of a run and every state write made by
        /// conversion threads.
        /// </summary>
        private readonly object fSyncLock = new object();
        /// <summary>
        /// Replaced on every run; each conversion thread keeps the token of the source that was
        /// current when it started.
        /// </summary>
        private CancellationTokenSource fCancelPdfConversion = new CancellationTokenSource();

        private string SideName
        {
            get { return Side.ToString().ToLower(); }
        }

        public CompareFileViewModel(SideEnum side, PdfLoader pdfLoader, PdfCache pdfCache)
        {
            Side = side;
            PdfLoader = pdfLoader;
            PdfCache = pdfCache;

            Document = null;
        }

        public bool IsConverting
        {
            get { return fIsConverting; }
            set
            {
                // Both notifications are raised because AcceptsPasswordEntry is derived from this
                // value.
                if (fIsConverting != value)
                {
                    fIsConverting = value;
                    RaisePropertyChanged("IsConverting");
                    RaisePropertyChanged("AcceptsPasswordEntry");
                }
            }
        }

        public string Password
        {
            get { return fPassword; }
            set
            {
                // A null value is stored as "", so Password is never null and the password check
                // in the conversion thread can compare against "".
                string v = value ?? "";
                if (fPassword != v)
                {
                    fPassword = v;

                    // Only retries while a document is selected and no PDF is loaded yet; once a
                    // PDF exists, changing the password does not convert again.
                    if (fPassword != "" && !PDFReady && Document != null)
                    {
                        RunComparePdfConversion();
                    }
                }
            }
        }

        public CompareFile CompareFile
        {
            get { return fCompareFile; }
            set
            {
                if (fCompareFile != value)
                {
                    // Releasing the old path before marking the new one keeps PdfCache's in-use
                    // marks paired, one per CompareFile held here.
                    if (fCompareFile != null)
                        PdfCache.MarkAsNoLongerInUse(fCompareFile.TempPdfFile.FilePath, "Stopped using CompareFile: " + SideName);

                    fCompareFile = value;

                    if (value != null)
                        PdfCache.MarkAsInUse(value.TempPdfFile.FilePath, "Using CompareFile: " + SideName);

                    RaisePropertyChanged("CompareFile");
                    // PDFReady is derived from CompareFile, so it is notified here.
                    RaisePropertyChanged("PDFReady");
                }
            }
        }

        public ManualResetEvent ConversionFailureEvent
        {
            get { return fConversionFailureEvent; }
        }

        public IDocument Document
        {
            get { return fDocument; }
            set
            {
                // Returns on the same reference, on both null, or when Equals holds, so choosing
                // an equal document again does not restart conversion.
                if (fDocument == value || fDocument != null && fDocument.Equals(value))
                    return;

                fDocument = value;
                // Clearing CompareFile releases its cache mark. Password = "" cannot start a
                // conversion because the empty value fails the setter's check, so only the call
                // below starts one.
                CompareFile = null;
                NeedsPassword = false;
                HasCorrectPassword = false;
                Password = "";
                ErrorMessage = null;

                RaisePropertyChanged("Document");
                RaisePropertyChanged("DocumentEmpty");
                RaisePropertyChanged("DocumentVisible");
                RaisePropertyChanged("SelectVisible");
                RaisePropertyChanged("ReadyForStartingComparison");
                RaisePropertyChanged("DocumentIcon");
                RaisePropertyChanged("FileName");

                if (fDocument != null)
                {
                    // Analytics are sent before the conversion starts and only for a non-null
                    // document.
                    SendAnalytics();
                    RunComparePdfConversion();
                }

            }
        }

        public bool PDFReady
        {
            get { return CompareFile != null; }
        }

        public bool DocumentEmpty
        {
            get { return Document == null; }
        }

        public bool DocumentVisible
        {
            get { return !DocumentEmpty; }
        }

        public bool SelectVisible
        {
            get { return DocumentEmpty; }
        }

        public bool ReadyForStartingComparison
        {
            // PDFReady is not required: a document still converting counts as ready as long as it
            // shows no error and no password prompt.
            get { return !DocumentEmpty && !HasErrorMessage && !NeedsPassword; }
        }

        public string EnteredPassword
        {
            get
            {
                return fEnteredPassword;
            }
            set
            {
                if (fEnteredPassword == value)
                    return;

                fEnteredPassword = value;
                RaisePropertyChanged("EnteredPassword");
            }
        }

        public ImageSource DocumentIcon
        {
            get
            {
                try
                {
                    // With no document no icon is shown.
                    return Document?.LargeIcon();
                }
                catch (Exception e)
                {
                    // Errors from the document are reported, and null is returned so the binding
                    // shows no icon instead of throwing.
                    ExceptionsPubSub.Instance.RequestHandling(e);
                    return null;
                }
            }
        }

        public string FileName
        {
            get
            {
                try { return Document?.FileName; }
                catch (Exception e)
                {
                    ExceptionsPubSub.Instance.RequestHandling(e);
                    return null;
                }
            }
        }

        /// <summary>
        /// Set to true only after an invalid-password failure and cleared when a later run
        /// succeeds.
        /// </summary>
        public bool NeedsPassword
        {
            get { return fNeedsPassword; }
            private set
            {
                if (fNeedsPassword != value)
                {
                    fNeedsPassword = value;
                    RaisePropertyChanged("NeedsPassword");
                    RaisePropertyChanged("ReadyForStartingComparison");
                }
            }
        }

        public bool HasCorrectPassword
        {
            get { return fHasCorrectPassword; }
            private set
            {
                if (fHasCorrectPassword != value)
                {
                    fHasCorrectPassword = value;
                    RaisePropertyChanged("HasCorrectPassword");
                }
            }
        }

        public bool HasErrorMessage
        {
            get { return ErrorMessage != null; }
        }

        public string ErrorMessage
        {
            get { return fErrorMessage; }
            set
            {
                if (fErrorMessage != value)
                {
                    fErrorMessage = value;
                    RaisePropertyChanged("ErrorMessage");
                    RaisePropertyChanged("HasErrorMessage");
                    RaisePropertyChanged("ReadyForStartingComparison");
                }
            }
        }

        /// <summary>
        /// For example, IsConverting false with CompareFile null gives true; a running conversion
        /// or a loaded PDF gives false.
        /// </summary>
        public bool AcceptsPasswordEntry { get { return !IsConverting && !PDFReady; } }

        /// <summary>
        /// Starts a conversion through the Password setter only when the text differs from the
        /// current password, is non-empty and no PDF is loaded. Submitting the same wrong password
        /// twice therefore does not retry.
        /// </summary>
        public void SubmitEnteredPassword()
        {
            if (!DocumentEmpty)
                Password = EnteredPassword ?? "";
        }

        public void Dispose()
        {
            if (CompareFile != null)
                PdfCache.MarkAsNoLongerInUse(CompareFile.TempPdfFile.FilePath, "Stopped using CompareFile: " + SideName);

            // A conversion still running then leaves this view model's state alone.
            fCancelPdfConversion.Cancel();
            fCancelPdfConversion.Dispose();
            fConversionFailureEvent.Dispose();
        }

        private void SendAnalytics()
        {
            // File.Exists returns false for a null path, so a missing document or a file that is
            // gone sends nothing.
            if (!System.IO.File.Exists(fDocument?.FileLocation))
                return;

            var length = new FileInfo(fDocument.FileLocation).Length;
            var extension = Path.GetExtension(fDocument.FileLocation);
            var dto = LoggingDtoBuilder.BuildForLauncherFileSelected(Side.ToString(), extension, length);
            TrackInsightsPubSub.Instance.TrackCustomRequest(dto);
        }

        /// <summary>
        /// Has two phases: a short locked phase that cancels the previous run and snapshots its
        /// inputs, then a thread that converts without holding the lock.
        /// </summary>
        private void RunComparePdfConversion()
        {
            IDocument document;
            string fileName, password;
            CancellationToken token;

            lock (fSyncLock)
            {
                try
                {
                    // kill any stale conversions
                    fCancelPdfConversion.Cancel();
                    // The token is copied to a local so the thread below tests its own run's
                    // source, not whichever source is current later.
                    fCancelPdfConversion = new CancellationTokenSource();
                    token = fCancelPdfConversion.Token;

                    // Resets the state of any earlier run. If one was converting, IsConverting
                    // goes false and then true again below.
                    IsConverting = false;
                    ErrorMessage = null;
                    // Clears the previous run's failure signal so waiters only see this run's
                    // outcome.
                    fConversionFailureEvent.Reset();

                    // Document, FileName and Password are read under the lock so the thread works
                    // with one consistent set, even if these properties change during conversion.
                    document = Document;
                    if (document == null)
                        return;

                    fileName = FileName;
                    password = Password;

                    IsConverting = true;
                }
                catch (Exception e)
                {
                    // A failure while preparing shows the generic error and signals failure; no
                    // thread is started.
                    ExceptionsPubSub.Instance.RequestHandling(e);
                    ErrorMessage = Localization.UnknownErrorMsg;
                    fConversionFailureEvent.Set();
                    return;
                }
            }

            Assert.That(document != null, SideName + "RunComparePdfConversion -> Document is null");
            Assert.That(fileName != null, SideName + "RunComparePdfConversion -> FileName is null");

            SafetyUtils.StartThreadWithExceptionCatching("Convert Failure", () =>
            {
                try
                {
                    //
                    // We do not really want to lock during PDF conversion because
                    // conversion can take a long time. So we only update state under
                    // the lock (fSyncLock) and not during conversion.
                    //

                    CompareFile loaded;
                    try
                    {
                        // Runs outside fSyncLock because it can take a long time; a newer run can
                        // start meanwhile and cancel this token.
                        loaded = PdfLoader.LoadFile(document, password);
                    }
                    catch (LornetecFileNotFoundException e)
                    {
                        Logger.Warn("FileNotFoundException", e);
                        lock (fSyncLock)
                        {
                            // If a newer run has started, this throws OperationCanceledException,
                            // which the outer catch swallows, leaving the newer run's state
                            // untouched.
                            token.ThrowIfCancellationRequested();
                            ErrorMessage = Localization.FileDoesNotExistErrorMsg;
                            fConversionFailureEvent.Set();
                            IsConverting = false;
                            return;
                        }
                    }
                    catch (LornetecIOException e)
                    {
                        Logger.Error("LornetecIOException", e);
                        lock (fSyncLock)
                        {
                            token.ThrowIfCancellationRequested();
                            // The localized text is followed by a blank line and the inner
                            // exception's message in quotes; with no inner exception the quotes
                            // are empty.
                            ErrorMessage = $"{Localization.CantAccessTheFileErrorMsg}\n\n\"{e.InnerException?.Message}\"";
                            fConversionFailureEvent.Set();
                            IsConverting = false;
                            return;
                        }
                    }
                    catch (PDFConversionInvalidPasswordException e)
                    {
                        Logger.Info("PDFConversionInvalidPasswordException", e);
                        lock (fSyncLock)
                        {
                            token.ThrowIfCancellationRequested();
                            // An empty password means the file was tried without one, so only the
                            // prompt is shown. A non-empty wrong password also shows the password
                            // error text.
                            ErrorMessage = (password == "") ? null : Localization.PasswordErrorMsg_CompareSelector;
                            NeedsPassword = true;
                            HasCorrectPassword = false;
                            fConversionFailureEvent.Set();
                            IsConverting = false;
                            return;
                        }
                    }
                    catch (PDFConversionException e)
                    {
                        Logger.Warn("PDFFFFConversionException", e);
                        lock (fSyncLock)
                        {
                            token.ThrowIfCancellationRequested();
                            // Uses the message the conversion exception carries for display.
                            ErrorMessage = e.FriendlyMessage;
                            fConversionFailureEvent.Set();
                            IsConverting = false;
                            return;
                        }
                    }

                    lock (fSyncLock)
                    {
                        // Checked again before the result is applied, so a run superseded during
                        // LoadFile never replaces the newer run's CompareFile.
                        token.ThrowIfCancellationRequested();

                        // Assigning through the property marks the new PDF as in use in PdfCache.
                        CompareFile = loaded;
                        // A hash known to need a password means this load succeeded with one, so
                        // the password is recorded as correct even if no prompt was shown.
                        if (PdfLoader.IsKnownToNeedPassword(CompareFile.OriginalFileHash))
                        {
                            HasCorrectPassword = true;
                            NeedsPassword = false;
                        }

                        IsConverting = false;

                        // A prompt still showing means the submitted password just worked, so the
                        // prompt is turned into a confirmed password.
                        if (NeedsPassword)
                        {
                            HasCorrectPassword = true;
                            NeedsPassword = false;
                        }
                    }
                }
                catch(OperationCanceledException) { }
                catch
                {
                    // Any other failure is shown as a generic error, unless a newer run has taken
                    // over, and then rethrown so the thread wrapper can handle it.
                    lock (fSyncLock)
                    {
                        if (!token.IsCancellationRequested)
                        {
                            ErrorMessage = Localization.UnknownErrorMsg;
                            fConversionFailureEvent.Set();
                            IsConverting = false;
                        }
                    }
                    // Rethrows after updating the state, whether or not the run was superseded.
                    throw;
                }
            });
        }
    }
}
