/*
 * Backs a window that shows two compared documents side by side, and links its buttons to save,
 * print, export and settings actions. The commands built in the constructor call private methods.
 * Requests from the browser view come back through the StateChanges subscription into
 * OnStateChanged, which starts the same save and print paths and clears each request flag once it
 * has been handled. PDF export runs the comparison runner on a worker thread and remembers the
 * result path in exportDestination, so a later export can copy that file instead of running again.
 * Telemetry events go to TrackInsightsPubSub throughout.
 */
using System;
using System.IO;
using System.Windows;
using Lornetec.AppInsights;
using Lornetec.CompareRunner;
using Lornetec.CompareRunner.Messages;
using Lornetec.CompareRunner.PDFCompare;
using Lornetec.CompareTool.CompareSelector;
using Lornetec.CompareTool.CustomControls;
using Lornetec.CompareTool.Notifications;
using Lornetec.CompareTool.SettingsWindow;
using Lornetec.ExceptionHandling;
using Lornetec.Utilities;
using Lornetec.Utilities.Core.Extensions;
using Lornetec.Utilities.Windows;
using Lornetec.WPF;
using log4net;

namespace Lornetec.CompareTool.ComparisonDisplay
{
    public class CompareWindowViewModel : LornetecViewModelBase
    {
        /// <summary>
        /// Side keys passed to saveSideToPdfOperation and to the print telemetry event; SaveSide
        /// and ExportDialogForSide expect one of these two values.
        /// </summary>
        private const String LeftSide = "left";
        private const String RightSide = "right";
        private readonly CompareViewBrowserState compareViewBrowserState;
        private Boolean showDebugTools;
        private Boolean syncScrollEnabled;
        private readonly ISaveFileDialogService saveFileDialogService;
        private readonly ComparisonWindowContext context;
        private readonly IPrintPdfService printPdfService;
        private readonly OfficeLauncher officeLauncher;
        private readonly IDialogService dialogService;
        private readonly IDispatcherWrapper dispatcherWrapper;
        private readonly ComparisonRenderingWatch renderingWatch;
        private readonly INotificationManager notificationManager;
        private readonly RunnersSet runnersSet;
        private readonly SaveSideToPdfOperation saveSideToPdfOperation;
        private readonly MainUiLauncher mainUiLauncher;
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Path of the last successful export result. ExportAsPdf reuses this file while it still
        /// exists on disk. It is written on the export worker thread and read by later ExportAsPdf
        /// calls.
        /// </summary>
        private String exportDestination;

        public Boolean ShowDebugTools
        {
            // The setter below raises PropertyChanged on every assignment, even when the value is
            // the same.
            get => showDebugTools;
            set
            {
                showDebugTools = value;
                RaisePropertyChanged("ShowDebugTools");
            }
        }

        public Boolean SyncScrollEnabled
        {
            get => syncScrollEnabled;
            set
            {
                // OnStateChanged feeds the browser's SyncScroll value back into this setter. The
                // early return means a value that already matches is neither written back to
                // compareViewBrowserState nor announced again.
                if (syncScrollEnabled == value)
                    return;
                syncScrollEnabled = value;
                compareViewBrowserState.SyncScroll = value;
                RaisePropertyChanged("SyncScrollEnabled");
            }
        }

        public String StartNewComparisonLabel => Localization.StartNewComparisonLabel_CompareSelectorDisplay;

        public String StartNewComparisonTooltip => Localization.StartNewComparisonTooltip_CompareSelectorDisplay;

        public String SaveLeftLabel => Localization.SaveLeftLabel_CompareSelectorDisplay;

        public String SaveLeftTooltip => Localization.SaveLeftTooltip_CompareSelectorDisplay;

        public String SaveRightLabel => Localization.SaveRightLabel_CompareSelectorDisplay;

        public String SaveRightTooltip => Localization.SaveRightTooltip_CompareSelectorDisplay;

        public String PrintLeftLabel => Localization.PrintLeftLabel_CompareSelectorDisplay;

        public String PrintLeftTooltip => Localization.PrintLeftTooltip_CompareSelectorDisplay;

        public String PrintRightLabel => Localization.PrintRightLabel_CompareSelectorDisplay;

        public String PrintRightTooltip => Localization.PrintRightTooltip_CompareSelectorDisplay;

        public String ExportAsTrackChangesLabel => Localization.ExportAsTrackChangesLabel_CompareSelectorDisplay;

        public String ExportAsTrackChangesTooltip => Localization.ExportAsTrackChangesTooltip_CompareSelectorDisplay;

        public String ExportAsPdfLabel => Localization.ExportAsPdfLabel_CompareSelectorDisplay;

        public String ExportAsPdfTooltip => Localization.ExportAsPdfTooltip_CompareSelectorDisplay;

        public String SettingsLabel => Localization.SettingsLabel_CompareSelectorDisplay;

        public String SyncScrollLabel => Localization.SyncScrollLabel_CompareSelectorDisplay;

        public String SyncScrollTooltip => Localization.SyncScrollTooltip_CompareSelectorDisplay;

        public String StartTourLabel => Localization.StartTourLabel_CompareSelectorDisplay;

        public String StartTourTooltip => Localization.StartTourTooltip_CompareSelectorDisplay;

        public String UserManualLabel => Localization.UserManualLabel_CompareSelectorDisplay;

        public String UserManualTooltip => Localization.UserManualTooltip_CompareSelectorDisplay;

        public SafeCommand StartNewComparisonCommand { get; }

        public SafeCommand SettingsCommand { get; }

        /// <summary>
        /// A new SafeCommand is built on each read of this property, and the same holds for
        /// ToggleSyncScroll.
        /// </summary>
        public SafeCommand StartTourCommand => new SafeCommand(StartTour);

        public SafeCommand SaveLeftCommand { get; }

        public SafeCommand SaveRightCommand { get; }

        public SafeCommand PrintLeftCommand { get; }

        public SafeCommand PrintRightCommand { get; }

        public SafeCommand ManualCommand { get; }

        public SafeCommand ShowDevToolsCommand { get; }

        public SafeCommand ExportToTrackedChangesCommand { get; }

        public SafeCommand ExportAsPdfCommand { get; }

        public SafeCommand CloseCommand { get; }

        public SafeCommand ToggleSyncScroll => new SafeCommand(ToggleSyncScrollAction);

        public event EventHandler CloseFromMenuRequested;

        public CompareWindowViewModel(
            CompareViewBrowserState compareViewBrowserState,
            GlobalCefSetup globalCefSetup,
            ISaveFileDialogService saveFileDialogService,
            ComparisonWindowContext comparisonWindowContext,
            IPrintPdfService printPdfService,
            OfficeLauncher officeLauncher,
            ISettingsWindowDialogService settingsWindowDialogService,
            IDialogService dialogService,
            IDispatcherWrapper dispatcherWrapper,
            ComparisonRenderingWatch renderingWatch,
            INotificationManager notificationManager,
            RunnersSet runnersSet,
            SaveSideToPdfOperation saveSideToPdfOperation,
            MainUiLauncher mainUiLauncher)
        {
            // Assigned through the property, so PropertyChanged is already raised during
            // construction.
            ShowDebugTools = globalCefSetup.ShowCefDebugTools;
            this.compareViewBrowserState = compareViewBrowserState;
            this.saveFileDialogService = saveFileDialogService;
            context = comparisonWindowContext;
            this.printPdfService = printPdfService;
            this.officeLauncher = officeLauncher;
            this.dialogService = dialogService;
            this.dispatcherWrapper = dispatcherWrapper;
            this.renderingWatch = renderingWatch;
            this.notificationManager = notificationManager;
            this.runnersSet = runnersSet;
            this.saveSideToPdfOperation = saveSideToPdfOperation;
            this.mainUiLauncher = mainUiLauncher;
            // From here on, changes in the browser state are handled by OnStateChanged.
            this.compareViewBrowserState.StateChanges.Subscribe(OnStateChanged);
            ShowDevToolsCommand = new SafeCommand(ShowDevTools);
            SaveLeftCommand = new SafeCommand(ExportPdfLeft);
            SaveRightCommand = new SafeCommand(ExportPdfRight);
            PrintLeftCommand = new SafeCommand(PrintPdfLeft);
            PrintRightCommand = new SafeCommand(PrintPdfRight);
            // Process.Start is given the path of the manual file in the UserManual folder under
            // the application base directory, so the shell opens it with the associated program.
            ManualCommand = new SafeCommand(() => System.Diagnostics.Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UserManual", Constants.WorkingUserManualFile)));
            StartNewComparisonCommand = new SafeCommand(StartNewComparison);
            SettingsCommand = new SafeCommand(settingsWindowDialogService.Launch);
            // The can-execute delegate always returns true, so export stays enabled whatever the
            // window state.
            ExportToTrackedChangesCommand = new SafeCommand(ExportToTrackedChanges, () => true);
            ExportAsPdfCommand = new SafeCommand(ExportAsPdf, () => true);
            CloseCommand = new SafeCommand(Close);
            // A view-shown event is sent once each time a view model is created.
            var openWindowEvent = LoggingDtoBuilder.BuildForViewShown(StatisticsEventName.ComparisonView.ToString());
            TrackInsightsPubSub.Instance.TrackCustomRequest(openWindowEvent);
        }

        private void ExportPdfLeft()
        { SaveSide(LeftSide, PdfFileName); }

        private void SaveSide(string side, string exportedDocumentName)
        {
            // The result is a nullable Boolean. Only an explicit false shows the warning; null and
            // true pass silently.
            var saveResult = saveSideToPdfOperation.SaveSide(side, exportedDocumentName);
            if (saveResult != null && saveResult.Value == false)
                dialogService.Warn(Localization.SaveSideErrorMsg);
        }

        private void StartNewComparison()
        {
            var compareItemsToolOpenWindowEvent = LoggingDtoBuilder.BuildForLauncherOpen(CompareUiWindowName.CompareFilePickerView.ToString());
            TrackInsightsPubSub.Instance.TrackCustomRequest(compareItemsToolOpenWindowEvent);
            mainUiLauncher.Launch();
        }

        /// <summary>
        /// Despite the name, this prints the side. It runs the highlight step, reports the outcome,
        /// and on success reads the result file into memory, sends the bytes to the printer and
        /// then deletes the file. On failure nothing is printed and the telemetry event records
        /// false.
        /// </summary>
        private void ExportDialogForSide(string side)
        {
            var response = saveSideToPdfOperation.RunHighlightForSide(side);
            var printSideEvent = LoggingDtoBuilder.BuildForPrintSide(side, response.Success);
            TrackInsightsPubSub.Instance.TrackCustomRequest(printSideEvent);
            if (!response.Success)
                return;
            var resultFilePath = response.ResultFilePath;
            SendDocumentToPrinter(File.ReadAllBytes(resultFilePath));
            File.Delete(resultFilePath);
        }

        /// <summary>
        /// Each change is matched by its property name. The names are different, so at most one of
        /// the blocks below acts on a given change.
        /// </summary>
        private void OnStateChanged(StateChange stateChange)
        {
            if(stateChange.PropertyName == "SyncScroll")
                SyncScrollEnabled = (Boolean) stateChange.NewValue;

            if (string.Equals(stateChange.PropertyName, "TogglePrinting"))
            {
                // The value arrives boxed and is cast to ToggleState. Because the handled request
                // is reset to Nothing below, a Nothing value is ignored here.
                var toggle = (ToggleState) stateChange.NewValue;

                if (toggle == ToggleState.Nothing)
                    return;

                if (toggle == ToggleState.LeftTrue)
                {
                    ExportDialogForSide(LeftSide);
                    // Clearing the flag to Nothing lets the same side be requested again later.
                    // Without the reset, a repeat request for the same side would not change the
                    // value.
                    this.compareViewBrowserState.TogglePrinting = (int)ToggleState.Nothing;
                }

                if (toggle == ToggleState.RightTrue)
                {
                    ExportDialogForSide(RightSide);
                    this.compareViewBrowserState.TogglePrinting = (int)ToggleState.Nothing;
                }
            }

            if (string.Equals(stateChange.PropertyName, "ToggleSaving"))
            {
                var toggle = (ToggleState) stateChange.NewValue;

                if (toggle == ToggleState.Nothing)
                    return;

                if (toggle == ToggleState.LeftTrue)
                {
                    // The left side is saved under the older comparison file's name and the right
                    // side under the newer one's. For example, an older path ending in
                    // report_v1.docx gives report_v1.docx.
                    SaveSide(LeftSide, PdfFileName);
                    compareViewBrowserState.ToggleSaving = (int)ToggleState.Nothing;
                }
                else if (toggle == ToggleState.RightTrue)
                {
                    SaveSide(RightSide, RightFileName);
                    compareViewBrowserState.ToggleSaving = (int)ToggleState.Nothing;
                }
            }

            if (stateChange.PropertyName == "BothDocsRendered")
            {
                // Both documents have rendered, so both cache keys are marked together.
                this.renderingWatch.MarkAsRendered(context.TempFilesSet.LeftFileCacheKey, context.TempFilesSet.RightFileCacheKey);
            }
        }

        private void SendDocumentToPrinter(byte[] outfileArr) => printPdfService.Print(outfileArr);

        /// <summary>
        /// The name of the left document, taken from the older comparison path. ExportAsPdf also
        /// uses it for the default export name and the runner request.
        /// </summary>
        private String PdfFileName => Path.GetFileName(LaunchContext.OlderComparisonFilePath);

        private ComparisonLaunchContext LaunchContext => context.LaunchContext;

        private String RightFileName => Path.GetFileName(context.LaunchContext.NewerComparisonFilePath);

        public void Close() => CloseFromMenuRequested?.Invoke(this, EventArgs.Empty);

        private void ExportAsPdf()
        {
            String comparisonResultFile = null;
            // The save dialog runs through dispatcherWrapper and its result is captured in the
            // local variable. A cancelled or empty choice makes CopyExportResultFile return
            // without copying.
            dispatcherWrapper.Run(() =>
            {
                comparisonResultFile = saveFileDialogService.GetPathFromDialog(Localization.ExportAsPdfLabel_CompareSelectorDisplay, $"{PdfFileName.GetWithoutExtension()}_vs_{RightFileName.GetWithoutExtension()}", CompareRunner.Constants.Constants.PDF_FILE_FILTER);
            });

            // A cached result is reused only when the path is set and the file is still on disk.
            // Otherwise the export runs again, even if no destination was chosen in the dialog,
            // and its result is kept in exportDestination for the next call.
            if (!String.IsNullOrWhiteSpace(exportDestination) && File.Exists(exportDestination))
            {
                CopyExportResultFile(comparisonResultFile);
            }
            else
            {
                //run the export on a separate thread
                SafetyUtils.StartThreadWithExceptionCatching($"{GetType()} RunComparison Thread",
                    () =>
                    {
                        bool exportResult = false;
                        LoggingDto loggingEvent;
                        try
                        {
                            // TrackExportToPdfStatistics is handed to TelemetryBenchmark as the
                            // timing callback for this block. The copy below runs after the block
                            // closes, outside the timed scope.
                            using (new TelemetryBenchmark(TrackExportToPdfStatistics))
                            {
                                // Names the cached left and right renderings, their display names,
                                // and the change list and scroll map temp files produced for this
                                // comparison.
                                var message = new ExportComparisonRequest(
                                    context.TempFilesSet.LeftFileCacheKey,
                                    context.TempFilesSet.RightFileCacheKey,
                                    PdfFileName,
                                    RightFileName,
                                    context.TempFilesSet.ChangelistTmpFile,
                                    context.TempFilesSet.ScrollmapTmpFile
                                );
                                var resp = runnersSet.Run<ExportComparisonRequest, ExportComparisonResponse>(message);
                                exportResult = resp.Success;
                                // On a failed export exportDestination is left as it was; the
                                // user is told and the telemetry below reports the false result.
                                if (exportResult)
                                    exportDestination = resp.ResultFilePath;
                            }
                            // This runs on the worker thread, so the error dialog is sent through
                            // dispatcherWrapper. CopyExportResultFile does the same for its
                            // notification.
                            if (exportResult)
                                CopyExportResultFile(comparisonResultFile);
                            else
                                dispatcherWrapper.Run(() => dialogService.Error(Localization.ExportToPdfErrorMsg));
                        }
                        catch (Exception e)
                        {
                            // Any exception from the runner or the copy is logged, passed to the
                            // shared exception handler and shown as the export error. Execution
                            // then continues to the click telemetry below.
                            log.Error(e);
                            ExceptionsPubSub.Instance.RequestHandling(e);
                            dispatcherWrapper.Run(() =>
                            {
                                dialogService.Error(Localization.ExportToPdfErrorMsg);
                            });
                        }
                        // exportResult comes only from the runner response. If the runner
                        // succeeded but the copy then threw, the event still reports true.
                        loggingEvent = LoggingDtoBuilder.BuildForExportToPDFClick(exportResult);
                        TrackInsightsPubSub.Instance.TrackCustomRequest(loggingEvent);
                    });
            }
        }

        /// <summary>
        /// Reports the elapsed time in seconds as a fraction; for example, 1500 ms is sent as 1.5.
        /// Exceptions are logged and swallowed so that a telemetry failure cannot end the export.
        /// </summary>
        private void TrackExportToPdfStatistics(TimeSpan executionTime)
        {
            try
            {
                var loggingEvent = LoggingDtoBuilder.BuildForExportToPdf(executionTime.TotalSeconds);
                TrackInsightsPubSub.Instance.TrackCustomRequest(loggingEvent);
            }
            catch (Exception e)
            {
                log.Error("Exception tracking export to PDF file statistics", e);
            }
        }

        /// <summary>
        /// Returns at once when the user chose no destination. Otherwise it copies the cached
        /// result over any existing file at that path, then shows a balloon whose action opens the
        /// folder that holds the file.
        /// </summary>
        private void CopyExportResultFile(string comparisonResultFile)
        {
            if (string.IsNullOrWhiteSpace(comparisonResultFile))
                return;

            File.Copy(exportDestination, comparisonResultFile, true);

            dispatcherWrapper.Run(() =>
            {
                // This runs through dispatcherWrapper because the worker-thread path calls this
                // method as well as the direct cached-copy path.
                notificationManager.ShowBalloonMessageWithCustomAction(comparisonResultFile, "Export comparison to PDF", NotificationType.Info, () => System.Diagnostics.Process.Start(Path.GetDirectoryName(comparisonResultFile)));
            });
        }

        private void ExportToTrackedChanges()
        {
            // LauncherRules decides from the two original file paths. When they cannot be compared
            // in Office, the user gets the message below instead of a worker thread.
            if (CanCompareWithMsOffice())
            {
                SafetyUtils.StartThreadWithExceptionCatching($"{GetType()} CompareOfficeFiles Thread", CompareOfficeFiles);
            }
            else
            {
                log.Debug($"Cannot compare office filetypes. Left: {LaunchContext.Left.OriginalFilePath} Right: {LaunchContext.Right.OriginalFilePath}");
                ShowCannotComparewithMsOfficeMessage();
            }
        }

        /// <summary>
        /// Runs on its own thread and compares the temporary Office copies, not the original files.
        /// Only CompareException is caught here; other exceptions leave before the telemetry line.
        /// </summary>
        private void CompareOfficeFiles()
        {
            var operationResult = true;
            try
            {
                officeLauncher.LaunchOfficeCompare(LaunchContext.Left.TempOfficeFile.FilePath, LaunchContext.Right.TempOfficeFile.FilePath);
            }
            catch (CompareException compareException)
            {
                operationResult = false;
                // The dialog, the logging and the hand-off to the exception handler all run inside
                // the dispatcher call.
                dispatcherWrapper.Run(() =>
                {
                    dialogService.Error(compareException.FriendlyMessage);
                    log.Error(compareException);
                    ExceptionsPubSub.Instance.RequestHandling(compareException);
                });
            }

            // The event reports false only when a CompareException was caught.
            var loggingEvent = LoggingDtoBuilder.BuildForExportToTrackChanges(operationResult);
            TrackInsightsPubSub.Instance.TrackCustomRequest(loggingEvent);
        }

        private void ShowCannotComparewithMsOfficeMessage()
        {
            // The trailing CRLF is part of the text passed to dialogService.Info.
            var message = "Lornetec cannot export a comparison using track changes for files with different extensions.\r\n";

            dialogService.Info(message);
        }

        private Boolean CanCompareWithMsOffice()
        {
            return LauncherRules.CanCompareWithOffice(LaunchContext.Left.OriginalFilePath, LaunchContext.Right.OriginalFilePath);
        }
        
        private void ExportPdfRight()
        { SaveSide(RightSide, RightFileName); }

        private void StartTour()
        {
            // Starting the tour is requested through the shared browser state, not from the view
            // model itself.
            compareViewBrowserState.StartTour = true;
        }

        private void ToggleSyncScrollAction()
        {
            // Goes through the property, so the browser state is updated and PropertyChanged is
            // raised.
            SyncScrollEnabled = !SyncScrollEnabled;
        }

        private void ShowDevTools()
        {
            // This only turns the tools on; no code in this class sets ShowDebugTools back to
            // false.
            ShowDebugTools = true;
        }

        /// <summary>
        /// The print buttons and the browser's TogglePrinting request share ExportDialogForSide, so
        /// both report the same print-side telemetry.
        /// </summary>
        private void PrintPdfLeft()
        {
            ExportDialogForSide(LeftSide);
        }

        private void PrintPdfRight()
        {
            ExportDialogForSide(RightSide);
        }
    }
}
