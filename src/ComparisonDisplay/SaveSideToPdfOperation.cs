/*
 * Saves one side of a comparison as a highlighted PDF. SaveSide first asks the runners set to
 * produce a highlighted file for that side, using the window's changelist temp file and that
 * side's cache key. On the dispatcher it then shows a save dialog, reports the outcome and moves
 * the produced file to the chosen path. On success a balloon notification appears, and its action
 * opens the folder of the saved file.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Lornetec.CompareRunner.Messages;
using Lornetec.CompareRunner.PDFCompare;
using Lornetec.CompareTool.CompareSelector;
using Lornetec.CompareTool.Notifications;
using Lornetec.ExceptionHandling;
using Lornetec.Utilities.Core.Extensions;
using Lornetec.Utilities.Windows;
using log4net;

namespace Lornetec.CompareTool.ComparisonDisplay
{
    public class SaveSideToPdfOperation
    {
        private readonly ILog _logger;
        private readonly RunnersSet _runnersSet;
        private readonly IDispatcherWrapper _dispatcherWrapper;
        private readonly ISaveFileDialogService _saveFileDialogService;
        private readonly IDialogService _dialogService;
        private readonly INotificationManager _notificationManager;
        private readonly ComparisonWindowContext _comparisonWindowContext;

        public SaveSideToPdfOperation(RunnersSet runnersSet,
                                      IDispatcherWrapper dispatcherWrapper,
                                      ISaveFileDialogService saveFileDialogService,
                                      IDialogService dialogService,
                                      INotificationManager notificationManager,
                                      ComparisonWindowContext comparisonWindowContext)
        {
            _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

            _runnersSet = runnersSet;
            _dispatcherWrapper = dispatcherWrapper;
            _saveFileDialogService = saveFileDialogService;
            _dialogService = dialogService;
            _notificationManager = notificationManager;
            _comparisonWindowContext = comparisonWindowContext;
        }

        /// <summary>
        /// Returns false when the highlight run or the dispatched step throws, and null when no
        /// usable path was chosen. Once a path is chosen it returns true, because errors during the
        /// move are handled inside SaveProcessedFileToUserLocation.
        /// </summary>
        public bool? SaveSide(string side, string fileName)
        {
            bool? result = null;
            try
            {
                // The highlight runs before the dialog opens, so a failed run returns false
                // without asking the user for a path.
                var response = RunHighlightForSide(side);

                string targetPath = null;
                _dispatcherWrapper.Run(() =>
                {
                    // For a file name whose form without extension is report and the side left,
                    // the suggested name is report_left.pdf.
                    targetPath = _saveFileDialogService.GetPathFromDialog(
                        $"Save {side.ToTitleCase()} PDF as...",
                        $"{fileName.GetWithoutExtension()}_{side}.pdf",
                        CompareRunner.Constants.Constants.PDF_FILE_FILTER);

                    // A null or blank path counts as no save. The outcome report is sent in both
                    // cases before the lambda returns.
                    var wasSaveSuccessful = !string.IsNullOrWhiteSpace(targetPath);

                    var outcomeReport = LoggingDtoBuilder.BuildForSaveSide(side, wasSaveSuccessful);
                    TrackInsightsPubSub.Instance.TrackCustomRequest(outcomeReport);

                    if (!wasSaveSuccessful)
                        return;

                    SaveProcessedFileToUserLocation(response, targetPath);
                    result = true;
                });
            }
            catch (Exception exception)
            {
                _logger.Error(exception);
                ExceptionsPubSub.Instance.RequestHandling(exception);
                return false;
            }

            return result;
        }

        public HighlightPdfResponse RunHighlightForSide(string side)
        {
            var request = GetHighlightRequest(side);
            return _runnersSet.Run<HighlightPdfRequest, HighlightPdfResponse>(request);
        }

        private void SaveProcessedFileToUserLocation(HighlightPdfResponse response, string targetPath)
        {
            try
            {
                // A file already at the target is deleted first because File.Move throws when the
                // destination exists. The produced file is moved rather than copied, so afterwards
                // it is gone from its original path.
                if (System.IO.File.Exists(targetPath))
                {
                    System.IO.File.Delete(targetPath);
                } 

                System.IO.File.Move(response.ResultFilePath, targetPath);

                _dispatcherWrapper.Run(() => _notificationManager.ShowBalloonMessageWithCustomAction(
                    "Extracted PDF has been saved successfully.", "Success",
                    NotificationType.Info, 
                    () => OpenSavedDirectory(targetPath)));
            }
            catch (Exception exception)
            {
                // Every exception here is logged, but only the listed types lead to a warning
                // dialog. Any other exception stops at the log entry.
                _logger.Warn("A known exception occured.", exception);
                if (exception is ArgumentNullException
                    || exception is ArgumentException
                    || exception is UnauthorizedAccessException
                    || exception is System.IO.PathTooLongException
                    || exception is System.IO.DirectoryNotFoundException
                    || exception is System.IO.IOException
                    || exception is NotSupportedException)
                {
                    _dialogService.Warn("The PDF could not be saved at the selected location.", null);
                }
            }
        }

        /// <summary>
        /// Opens the folder containing the saved file. If the folder cannot be opened,
        /// the failure is logged and the user is not informed explicitly.
        /// </summary>
        private void OpenSavedDirectory(string targetPath)
        {
            try
            {
                // GetDirectoryName gives null or an empty string for a root or empty path, and
                // then nothing is opened. Otherwise Process.Start opens the folder in the shell.
                var directoryChanges = System.IO.Path.GetDirectoryName(targetPath);
                if (!String.IsNullOrWhiteSpace(directoryChanges))
                    Process.Start(directoryChanges);
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                _logger.Error("Cannot open file because pdf application is missing or because the .pdf file handler is missing or incorrectly registered at the system.", e);
            }
            catch (System.IO.FileNotFoundException e)
            {
                _logger.Error("Directory containing the file to open possibly no longer exists.", e);
            }
        }

        private HighlightPdfRequest GetHighlightRequest(string side)
        {
            var tmpChangelistFile = _comparisonWindowContext.TempFilesSet.ChangelistTmpFile;
            // Any side other than the LEFT_SIDE constant takes the right file's cache key, so an
            // unexpected side string falls to the right.
            var fileCacheKey = side == CompareRunner.Constants.Constants.LEFT_SIDE 
                ? _comparisonWindowContext.TempFilesSet.LeftFileCacheKey 
                : _comparisonWindowContext.TempFilesSet.RightFileCacheKey;

            return new HighlightPdfRequest(tmpChangelistFile, fileCacheKey, side);
        }
    }
}
