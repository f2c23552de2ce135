/*
 * Code-behind for a window where the user picks a left and a right document and starts a
 * comparison of them. Files arrive through an open-file dialog, by dropping one or two files, or
 * as a dropped bookmark image written to a temporary file; these routes end in SetDocument, which
 * stores the file on the view model side and clears that side's password box. A dropped URL
 * containing localhost can swap the sides instead. The compare button waits on a background thread
 * for both sides to be ready, launches the comparison and records telemetry, then on the UI thread
 * either closes the window or resets the button. The folder of the last file chosen is kept in a
 * static field shared by every instance.
 */
using Lornetec.AppInsights;
using Lornetec.CompareRunner;
using Lornetec.CompareRunner.PDFCompare;
using Lornetec.ExceptionHandling;
using Lornetec.ExceptionHandling.Core;
using Lornetec.Utilities.Core;
using Lornetec.Utilities.Core.Diagnostics;
using Lornetec.Utilities.Core.Extensions;
using Lornetec.Utilities.Documents;
using Lornetec.Utilities.Windows;
using log4net;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using File = Lornetec.Utilities.Documents.File;
using Path = System.IO.Path;

namespace Lornetec.CompareTool.CompareSelector
{
    /// <summary>
    /// Interaction logic for CompareSelector.xaml
    /// </summary>
    public partial class CompareSelector : Window
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Folder of the last file chosen or dropped. Being static, it is shared by every instance
        /// of this window and outlives any one of them. It is read through GetWorkingDirectory.
        /// </summary>
        private static string _lastUsedDirectory;

        private readonly IDialogService _dialogService;
        private readonly CompareSelectorViewModel _viewModel;
        /// <summary>
        /// Backing field for IsDragging; the setter compares against it to skip repeated visual
        /// updates.
        /// </summary>
        private bool _isDragging;

        /// <summary>
        /// Longest time WaitForFiles blocks for both sides to become ready before throwing; read
        /// from the config at construction.
        /// </summary>
        private TimeSpan _filesLoadTimeout;


        public CompareSelector(CompareSelectorViewModel viewModel, IDialogService dialogService, CompareDesktopConfig compareDesktopConfig)
        {
            _filesLoadTimeout = compareDesktopConfig.FilesLoadTimeout;

            _dialogService = dialogService;

            InitializeComponent();
            // The view model becomes the DataContext for the XAML bindings and is also kept in
            // _viewModel for the handlers below.
            DataContext = _viewModel = viewModel;

            IsDragging = false;
        }

        private void FromComputerButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The click is marked handled before any work, so the routed event stops here even
                // if a later step throws.
                e.Handled = true;

                string initialDirectory = GetWorkingDirectory();
                // Each supported extension gets a leading star and they are joined by semicolons.
                // Example: a list of .docx and .xlsx gives the filter "Supported
                // files|*.docx;*.xlsx".
                var openFileDialog = new Microsoft.Win32.OpenFileDialog
                {
                    InitialDirectory = initialDirectory,
                    Filter = "Supported files|" + string.Join(";", FileExtensions.SupportedExtensions.Select(ext => "*" + ext))
                };

                bool dialogResult = false;
                // Both browse buttons are disabled while the modal dialog is open, and the finally
                // block re-enables them even if ShowDialog throws.
                LeftFromComputer.IsEnabled = false;
                RightFromComputer.IsEnabled = false;
                try
                {
                    // ShowDialog returns a nullable bool; null is treated like false, the same as
                    // cancel.
                    dialogResult = openFileDialog.ShowDialog().GetValueOrDefault();
                }
                finally
                {
                    LeftFromComputer.IsEnabled = true;
                    RightFromComputer.IsEnabled = true;
                }

                if (dialogResult)
                {
                    // The sender decides the side: only LeftFromComputer maps to Left, and any
                    // other sender, including null when the cast fails, maps to Right.
                    Button button = sender as Button;
                    var filePath = openFileDialog.FileName;

                    // IsExtensionSupported shows its own message for an unsupported type, so this
                    // only returns.
                    if (!IsExtensionSupported(filePath))
                    {
                        return;
                    }

                    var fileName = Path.GetFileName(filePath);
                    // Remembered so the next dialog opens in the same folder.
                    _lastUsedDirectory = Path.GetDirectoryName(filePath);
                    // Unlike GetFile, this File is built without the file's last write time.
                    var file = new File(fileName, filePath);
                    
                    if (button == LeftFromComputer)
                    {
                        // left side
                        SetDocument(file, SideEnum.Left);
                    }
                    else
                    {
                        // right side
                        SetDocument(file, SideEnum.Right);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionsPubSub.Instance.RequestHandling(ex);
            }
        }

        /// <summary>
        /// Returns null when a non-blank remembered folder no longer exists, so the dialog uses its
        /// own default. A null or blank value fails Directory.Exists but also the second test, so
        /// it is returned unchanged. Example: after the remembered folder is deleted, both tests
        /// are true and the result is null.
        /// </summary>
        private string GetWorkingDirectory()
        {
            if (!Directory.Exists(_lastUsedDirectory) && !string.IsNullOrWhiteSpace(_lastUsedDirectory))
            {
                return null;
            }
            return _lastUsedDirectory;
        }

        /// <summary>
        /// The window-level drop only clears the drag highlight; loading happens in
        /// CompareSelector_Drop, whose sender is compared against the drag zones.
        /// </summary>
        private void Window_Drop(object sender, DragEventArgs e)
        {
            try
            {
                IsDragging = false;
            }
            catch (Exception ex)
            {
                ExceptionsPubSub.Instance.RequestHandling(ex);
            }
        }

        /// <summary>
        /// Handles three kinds of drop data, checked in this order: file paths, an office metafile
        /// with a bookmark image, and a URL. Nothing is loaded while a comparison is running,
        /// though the highlight is still cleared first.
        /// </summary>
        private void CompareSelector_Drop(object sender, DragEventArgs e)
        {
            try
            {
                IsDragging = false;

                if (_viewModel.Comparing)
                {
                    return;
                }

                var border = sender as Border;
                // Any sender other than LeftDragZone, including one that is not a Border, targets
                // the right side.
                SideEnum whereToDrop = border == LeftDragZone ? SideEnum.Left : SideEnum.Right;

                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    // Passing true allows the data to be converted to the FileDrop format; the
                    // result is an array of full paths.
                    var files = e.Data.GetData(DataFormats.FileDrop, true) as string[];
                    Assert.That(files != null, $"Expecting {nameof(DataFormats.FileDrop)} data is not null.");

                    // Dropping three or more files does nothing.
                    if (files.Length == 1)
                    {
                        // drag and drop one file to load it on the determined side
                        string file1Path = files[0];

                        File file1 = GetFile(file1Path);
                        if (file1 != null)
                        {
                            SetDocument(file1, whereToDrop);
                        }
                    }
                    else if (files.Length == 2)
                    {
                        // drag and drop two files to fill both sides
                        string file1Path = files[1];
                        // With two files, the second path goes to the left and the first to the
                        // right, ignoring which zone received the drop. Each file is checked on
                        // its own, so one unsupported file still lets the other load.
                        File file1 = GetFile(file1Path);

                        if (file1 != null)
                        {
                            SetDocument(file1, SideEnum.Left);
                        }


                        string file2Path = files[0];
                        File file2 = GetFile(file2Path);

                        if (file2 != null)
                        {
                            SetDocument(file2, SideEnum.Right);
                        }
                    }
                }
                else if (e.Data.GetDataPresent("CF_OFFICE_METAFILE"))
                {
                    // Metafile data without the bookmark image stream cannot be loaded, so the
                    // drop ends with only a debug log.
                    if (!e.Data.GetDataPresent("CompareExtreme.Excel.BookmarkImage"))
                    {
                        Log.Debug("Could not find Excel Bookmark image, done.");
                        return;
                    }

                    var images = e.Data.GetData("CF_OFFICE_METAFILE") as MemoryStream;
                    Assert.That(images != null, $"Expecting {"CF_OFFICE_METAFILE"} is not null.");

                    // The whole stream is copied to a byte array and then to unmanaged memory so
                    // Marshal.PtrToStructure can read the header from it.
                    var metafile = new byte[images.Length];
                    images.Read(metafile, 0, metafile.Length);
                    images.Close();

                    // This unmanaged block is freed by hand on both exits below: before the early
                    // return on a wrong icon count, and after the extension data is read.
                    IntPtr ptr = Marshal.AllocHGlobal(metafile.Length);
                    Marshal.Copy(metafile, 0, ptr, metafile.Length);

                    var enhancedMetafileHeader = (ENHMETAHEADER3)Marshal.PtrToStructure(ptr, typeof(ENHMETAHEADER3));
                    Assert.That(enhancedMetafileHeader.nIcons != 0, "Unless corrupt the IntPtr is a pointer to the Enhanced metafile");


                    const uint nIcon = 1;
                    // Exactly one icon is accepted; any other count shows an info message, frees
                    // the buffer and stops.
                    if (enhancedMetafileHeader.nIcons != nIcon)
                    {
                        const string message = "Unable to drag and drop this Bookmark. Maybe this bookmark references a page from multiple documents, which is not supported.";
                        _dialogService.Info(message, GetType());
                        Marshal.FreeHGlobal(ptr);
                        return;
                    }

                    // get text data
                    var extensionData = (ENHMETAHEADER3EXT1)Marshal.PtrToStructure(ptr + 4, typeof(ENHMETAHEADER3EXT1));

                    // The extension structure was read from four bytes past the start of the
                    // block; once both structures are copied out the buffer is no longer needed.
                    // Its wszAuthor field is used below as the file name.
                    Marshal.FreeHGlobal(ptr);

                    // The name taken from wszAuthor must carry a supported extension, otherwise
                    // the usual unsupported-type message is shown.
                    if (!IsExtensionSupported(extensionData.wszAuthor))
                    {
                        return;
                    }

                    // The image bytes go to a temporary path built by Utils.GetTempFilePath from
                    // that name, and that path becomes the document's location.
                    string pathOfImages = Utils.GetTempFilePath(extensionData.wszAuthor);

                    using (FileStream bytes = System.IO.File.Create(pathOfImages))
                    {
                        var stream = e.Data.GetData("CompareExtreme.Excel.BookmarkImage") as MemoryStream;
                        Assert.That(stream != null, $"Stream data is case-sensitive: {"CompareExtreme.Excel.BookmarkImage"}");
                        // MemoryStream.WriteTo copies the stream's whole contents regardless of
                        // its current position.
                        stream.WriteTo(bytes);

                        bytes.Close();
                    }

                    // The File carries the name from wszAuthor and the temporary path holding the
                    // image.
                    var bookmarkPicture = new File(extensionData.wszAuthor, pathOfImages);
                    SetDocument(bookmarkPicture, whereToDrop);
                }
                else if (e.Data.GetDataPresent("UniformResourceLocator"))
                {
                    var url = e.Data.GetData("UniformResourceLocator") as string;
                    if (url == null)
                    {
                        return;
                    }

                    // URLs that do not contain localhost are ignored.
                    if (!url.Contains("localhost"))
                    {
                        return;
                    }

                    // && binds tighter than ||, so this swaps when a URL containing Right lands on
                    // a border named with Left, or a URL containing Left on one named with Right.
                    // Example: a Right URL dropped on a Left zone swaps; the same URL on a Right
                    // zone does nothing.
                    if (url.Contains("Right") && border.Name.Contains("Left") || url.Contains("Left") && border.Name.Contains("Right"))
                    {
                        SwapDocuments();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionsPubSub.Instance.RequestHandling(ex);
            }
        }

        /// <summary>
        /// Returns null for a null path or an unsupported extension, after IsExtensionSupported has
        /// shown its message. Otherwise it builds a File from the name, full path and last write
        /// time, and remembers the folder for the next open dialog.
        /// </summary>
        private File GetFile(string filePath)
        {
            if (filePath == null || !IsExtensionSupported(filePath))
            {
                return null;
            }

            var fileName = Path.GetFileName(filePath);
            _lastUsedDirectory = Path.GetDirectoryName(filePath);
            var file = new File(fileName, filePath, System.IO.File.GetLastWriteTime(filePath));

            return file;
        }

        /// <summary>
        /// Setting a side's Document also clears that side's password box, so a password typed for
        /// the previous file is not kept. Passing null empties the side, and a side other than Left
        /// or Right changes nothing.
        /// </summary>
        private void SetDocument(File file, SideEnum side)
        {
            if (side == SideEnum.Left)
            {
                _viewModel.LeftDocument.Document = file;
                ClearLeftPasswordBox();
            }
            else if (side == SideEnum.Right)
            {
                _viewModel.RightDocument.Document = file;
                ClearRightPasswordBox();
            }
        }

        /// <summary>
        /// Only the file name is passed on, so dots in folder names cannot affect the extension. On
        /// failure it shows an info dialog itself and returns false, so callers only need to stop.
        /// </summary>
        private bool IsExtensionSupported(string filePath)
        {
            var fileName = Path.GetFileName(filePath);
            var extension = fileName.GetExtension();

            if (extension.IsSupportedExtension())
            {
                return true;
            }

            // When GetExtension yields null the generic message is used; otherwise the extension
            // is quoted in the text.
            string message = extension == null
                ? "The file type is not supported. Please select a Word, Excel, or PowerPoint file."
                : $"The \"{extension}\" file type is not supported. Please select a Word, Excel, or PowerPoint file.";
            _dialogService.Info(message, GetType());
            return false;
        }

        private void CompareButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The button text changes first as feedback; it is restored on the same-file early
                // return and after any failed launch.
                _viewModel.CompareButtonContent = "Launching...";

                // The same-file check runs on the UI thread before any background work starts.
                if (_viewModel.DocumentsAreTheSame())
                {
                    _dialogService.Info("Compare can't run since the same file is on the left and right.", GetType());
                    _viewModel.CompareButtonContent = "Start Compare";
                    return;
                }

                // Comparing blocks new drops and drag starts during the launch; it is reset only
                // on failure, since success closes the window.
                _viewModel.Comparing = true;

                // Execute LaunchComparison on a background thread so this UI thread can update the display.
                SafetyUtils.StartThreadWithExceptionCatching(() =>
                {
                    // success stays false on every early or failing exit, including a false return
                    // from WaitForFiles, so the finally block resets the UI.
                    var success = false;
                    try
                    {
                        if (!WaitForFiles())
                        {
                            return;
                        }

                        // TelemetryBenchmark is given TrackStatistics as a callback taking a
                        // TimeSpan; the using block wraps only LaunchComparison, not the wait
                        // above.
                        using (new TelemetryBenchmark(TrackStatistics))
                        {
                            LaunchComparison();
                        }

                        success = true;
                    }
                    catch (Exception exc)
                    {
                        Log.Error(exc);
                        // Only a WorkerCommunicationException whose ShouldShowMessage is set has
                        // its FriendlyMessage shown; every other error gets the generic text.
                        var communicationEx = exc as WorkerCommunicationException;
                        var errorMessage = communicationEx != null && communicationEx.ShouldShowMessage
                            ? communicationEx.FriendlyMessage
                            : "There was a problem launching compare. Please try again or contact support.";

                        // This code runs on a background thread, so the error dialog is dispatched
                        // to the window's Dispatcher.
                        SafetyUtils.SafeInvoke(Dispatcher, () =>
                        {
                            _dialogService.Error(errorMessage, GetType());
                        });
                    }
                    finally
                    {
                        // Runs on the UI thread after both success and failure: the click is
                        // tracked first, then the window closes on success, or the Comparing flag
                        // and button text are reset.
                        SafetyUtils.SafeInvoke(Dispatcher, () =>
                        {
                            TrackButtonClick(success);

                            if (success)
                            {
                                Close();
                            }
                            else
                            {
                                _viewModel.Comparing = false;
                                _viewModel.CompareButtonContent = "Start Compare";
                            }
                        });
                    }
                });
            }
            catch (Exception ex)
            {
                ExceptionsPubSub.Instance.RequestHandling(ex);
            }
        }

        /// <summary>
        /// Every access is null-conditional, so a missing view model, side or CompareFile reports a
        /// size of 0 and a null extension instead of throwing. Any other exception is logged and
        /// swallowed, so tracking does not disturb the compare flow.
        /// </summary>
        private void TrackButtonClick(bool success)
        {
            try
            {
                CompareFile leftCompareFile = _viewModel?.LeftDocument?.CompareFile;
                CompareFile rightCompareFile = _viewModel?.RightDocument?.CompareFile;
                long leftDocumentSize = leftCompareFile?.FileSize ?? 0;
                long rightDocumentSize = rightCompareFile?.FileSize ?? 0;

                LoggingDto loggingDto =
                    LoggingDtoBuilder.BuildForLaunchComparisonClick(
                        success,
                        leftDocumentSize,
                        rightDocumentSize,
                        leftCompareFile?.FileExtension,
                        rightCompareFile?.FileExtension);

                TrackInsightsPubSub.Instance.TrackCustomRequest(loggingDto);
            }
            catch (Exception exception)
            {
                Log.Error("Error while Tracking data: ", exception);
            }
        }

        /// <summary>
        /// Reports the TimeSpan's TotalSeconds with both files' sizes and extensions. Unlike
        /// TrackButtonClick it dereferences without null checks; any exception, a null reference
        /// included, is logged and swallowed.
        /// </summary>
        private void TrackStatistics(TimeSpan executionTime)
        {
            try
            {
                CompareFile leftFile = _viewModel.LeftDocument.CompareFile;
                CompareFile rightFile = _viewModel.RightDocument.CompareFile;

                var leftDocumentSize = leftFile.FileSize;
                var rightDocumentSize = rightFile.FileSize;

                LoggingDto loggingDto =
                    LoggingDtoBuilder.BuildForLaunchComparison(
                        executionTime.TotalSeconds,
                        leftDocumentSize,
                        rightDocumentSize,
                        leftFile.FileExtension,
                        rightFile.FileExtension);

                TrackInsightsPubSub.Instance.TrackCustomRequest(loggingDto);
            }
            catch (Exception exception)
            {
                Log.Error("Error while Tracking data: ", exception);
            }
        }

        /// <summary>
        /// Waits for the files to be fully loaded, up to a timeout.
        /// </summary>
        /// <returns>True if the files are loaded, false if the wait timer expired.</returns>
        private bool WaitForFiles()
        {
            // When both sides are already ready there is no wait and the result is true.
            if (!_viewModel.BothPDFsReady)
            {
                // WaitAny returns the index of the first signalled handle: 0 means both ready, 1 a
                // left conversion failure, 2 a right one. Example: the right file fails to convert
                // first, so the result is 2 and the method returns false.
                var waitResult = WaitHandle.WaitAny(new WaitHandle[] { _viewModel.BothPDFsReadyEvent, _viewModel.LeftDocument.ConversionFailureEvent, _viewModel.RightDocument.ConversionFailureEvent }, _filesLoadTimeout);
                // A timeout is logged with the configured duration and then thrown as a
                // CompareException, which the caller's catch block turns into an error dialog.
                if (waitResult == WaitHandle.WaitTimeout)
                {
                    string message = $"The compare has not launched within the timeout of {_filesLoadTimeout}. This might be because a file is very large. Please try again.";
                    Log.Info(message);
                    throw new CompareException($"Load less files or check your network connection and allow us some time to convert and load the files. Then try again.");
                }

                if (waitResult != 0)
                {
                    // We don't have to report back to the user since we have already through the Error handler of the document.
                    return false;
                }

                // Reached only when the ready event won the wait.
                Assert.That(_viewModel.BothPDFsReady, "We should know that a file is ready to display before we do anything with it.");
            }

            return true;
        }

        private void LaunchComparison()
        {
            _viewModel.LaunchComparison();
        }

        /// <summary>
        /// Passing null empties the left side and clears its password box.
        /// </summary>
        private void RemoveLeftDocumentButton_Click(object sender, RoutedEventArgs e)
        {
            SetDocument(null, SideEnum.Left);
        }

        private void RemoveRightDocumentButton_Click(object sender, RoutedEventArgs e)
        {
            SetDocument(null, SideEnum.Right);
        }

        //---------------------------------------------
        // Drag and Drop
        //---------------------------------------------
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // No drag starts while a comparison is running.
                if (_viewModel.Comparing)
                {
                    return;
                }

                var fe = sender as FrameworkElement;
                Assert.That(fe != null, $"{nameof(sender)} should not be null.");

                // The data format name is myFormat followed by the element's Name. DoDragDrop
                // blocks until the drag operation ends.
                var data = new DataObject("myFormat" + fe.Name);
                DragDrop.DoDragDrop(fe, data, DragDropEffects.Move);
            }
            catch (Exception ex)
            {
                ExceptionsPubSub.Instance.RequestHandling(ex);
            }
        }

        private void CompareSelector_DragEnter(object sender, DragEventArgs e)
        {
            // Activate brings the window forward when something is dragged over it; all effects
            // are allowed here and the drop handler decides what to load.
            Activate();
            e.Effects = DragDropEffects.All;
            IsDragging = true;
        }

        private void CompareSelector_DragLeave(object sender, DragEventArgs e)
        {
            IsDragging = false;
        }

        /// <summary>
        /// While true the drag zone panels are shown with the dashed brush; while false they are
        /// collapsed and the zones get a solid MidnightBlue border. The setter is private, so only
        /// this window's handlers change it.
        /// </summary>
        public bool IsDragging
        {
            get => _isDragging;
            private set
            {
                // An unchanged value returns early, so repeated drag events do not redo the visual
                // updates.
                if (_isDragging == value)
                {
                    return;
                }

                _isDragging = value;
                if (value)
                {
                    LeftDragZonePanel.Visibility = Visibility.Visible;
                    RightDragZonePanel.Visibility = Visibility.Visible;

                    // The brush comes from this window's resources; the as cast yields null if
                    // that resource is not a DrawingBrush.
                    LeftDragZone.BorderBrush = Resources["DashedBorderBrush"] as DrawingBrush;
                    RightDragZone.BorderBrush = Resources["DashedBorderBrush"] as DrawingBrush;
                }
                else
                {
                    LeftDragZonePanel.Visibility = Visibility.Collapsed;
                    RightDragZonePanel.Visibility = Visibility.Collapsed;

                    LeftDragZone.BorderBrush = Brushes.MidnightBlue;
                    RightDragZone.BorderBrush = Brushes.MidnightBlue;
                }
            }
        }

        //---------------------------------------------
        // Swap between Left and Right
        //---------------------------------------------
        private void SwapButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SwapDocuments();
            }
            catch (Exception ex)
            {
                ExceptionsPubSub.Instance.RequestHandling(ex);
            }
        }

        /// <summary>
        /// After the view model swaps the documents, both password boxes are cleared, since each
        /// box's text was typed for the document that has now moved.
        /// </summary>
        private void SwapDocuments()
        {
            _viewModel.SwapDocuments();

            ClearPasswordBoxes();
        }


        //---------------------------------------------
        // Password functionality
        //---------------------------------------------
        private void LeftPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // PasswordBox.Password is not a dependency property and cannot be bound, so each
            // change is copied to the view model by hand.
            _viewModel.LeftDocument.EnteredPassword = LeftPasswordBox.Password;
        }

        private void RightPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            _viewModel.RightDocument.EnteredPassword = RightPasswordBox.Password;
        }

        private void ClearLeftPasswordBox()
        {
            // Setting Password raises PasswordChanged, which copies the empty value into the view
            // model.
            LeftPasswordBox.Password = "";
        }

        private void ClearRightPasswordBox()
        {
            RightPasswordBox.Password = "";
        }

        private void ClearPasswordBoxes()
        {
            ClearLeftPasswordBox();
            ClearRightPasswordBox();
        }

        private void LeftPasswordBox_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Enter submits only while the view model says the left side accepts password
                // entry; Handled keeps the key from going further.
                if (e.Key == Key.Return && _viewModel.LeftAcceptsPasswordEntry)
                {
                    _viewModel.LeftDocument.SubmitEnteredPassword();
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionsPubSub.Instance.RequestHandling(ex);
            }
        }

        private void RightPasswordBox_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return && _viewModel.RightAcceptsPasswordEntry)
                {
                    _viewModel.RightDocument.SubmitEnteredPassword();
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionsPubSub.Instance.RequestHandling(ex);
            }
        }

        private void PasswordEntryButtonLeft_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The button submits without the LeftAcceptsPasswordEntry check that the Enter key
                // uses.
                _viewModel.LeftDocument.SubmitEnteredPassword();
            }
            catch (Exception ex)
            {
                ExceptionsPubSub.Instance.RequestHandling(ex);
            }
        }

        private void PasswordEntryButtonRight_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // As on the left, the button submits without the RightAcceptsPasswordEntry check
                // applied to the Enter key.
                _viewModel.RightDocument.SubmitEnteredPassword();
            }
            catch (Exception ex)
            {
                ExceptionsPubSub.Instance.RequestHandling(ex);
            }
        }

        private void PasswordBox_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // NewValue arrives boxed and a null is treated as false. This handler serves both
                // password boxes: whichever becomes enabled takes focus so the user can type at
                // once.
                var newValue = (bool)(e.NewValue ?? false);
                if (newValue)
                {
                    var passwordBox = (PasswordBox)sender;
                    passwordBox.Focus();
                }
            }
            catch (Exception ex)
            {
                ExceptionsPubSub.Instance.RequestHandling(ex);
            }
        }

        private void LeftDockPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // object.Equals compares the boxed value with true without a cast; only a change
                // to visible moves focus into the left password box.
                if (object.Equals(e.NewValue, true))
                {
                    LeftPasswordBox.Focus();
                }
            }
            catch (Exception ex)
            {
                ExceptionsPubSub.Instance.RequestHandling(ex);
            }
        }

        private void RightDockPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Same rule for the right side: focus moves only when the panel becomes visible.
                if (object.Equals(e.NewValue, true))
                {
                    RightPasswordBox.Focus();
                }
            }
            catch (Exception ex)
            {
                ExceptionsPubSub.Instance.RequestHandling(ex);
            }
        }
    }
}
