/*
 * Holds user-facing text as public const strings, grouped by the screen or feature that shows
 * them, with a suffix naming that group. Every member is a const, so its value is compiled into
 * each assembly that reads it, and a reworded string reaches a caller only after that caller is
 * rebuilt. Strings written as several parts joined with + become a single constant at compile
 * time. Line breaks are written inline as \n or \r\n, so callers show them exactly as given.
 */
namespace Lornetec.CompareTool
{
    /// <summary>
    /// This class contains all Localization strings for this project
    /// </summary>
    public static class Localization
    {
        /// <summary>
        /// Notification service
        /// </summary>
        public const string ActivationBalloonTitleMsg = "Thanks for activating ElraVan!";
        /// <summary>
        /// Holds the same text as TrayIconTooltipMsg but is a separate constant, so either one can
        /// be reworded without changing the other.
        /// </summary>
        public const string ActivationBalloonContentMsg = "Click here to start a comparison";
        public const string TrayIconTooltipMsg = "Click here to start a comparison";
        /// <summary>
        /// The product name is written into the text rather than read from AppName, so a rename
        /// must also edit this and every other string that spells it out.
        /// </summary>
        public const string TrayIconNotActivatedTooltipMsg = "ElraVan is not activated. Click here to activate it";

        /// <summary>
        /// APP name and title
        /// </summary>
        public const string AppName = "ElraVan";

        /// <summary>
        /// CompareSelector
        /// </summary>
        public const string DragElementMsg_CompareSelector = "Or drag here";
        public const string LeftDocumentHeader_CompareSelector = "Older Document";
        /// <summary>
        /// The left and right subheaders hold identical text but stay separate constants, so each
        /// side can be relabeled on its own.
        /// </summary>
        public const string LeftDocumentSubHeader_CompareSelector = "Select Document";
        public const string RightDocumentSubHeader_CompareSelector = "Select Document";
        public const string RightDocumentHeader_CompareSelector = "Newer Document";
        public const string DropFileHere_CompareSelector = "Drop document here";
        /// <summary>
        /// These three password strings form one prompt: a notice, a placeholder for the input box,
        /// and the message shown after a wrong password.
        /// </summary>
        public const string PasswordLabel_CompareSelector = "This document is password-protected.";
        public const string PasswordPlaceholderLabel_CompareSelector = "Enter document password";
        public const string PasswordErrorMsg_CompareSelector = "That password doesn’t match. Try again?";
        /// <summary>
        /// The leading underscore follows the WPF access-key convention: where this is used as a
        /// WPF control's content, C becomes the Alt shortcut and the underscore is not drawn.
        /// </summary>
        public const string CompareButtonContent_CompareSelector = "_Compare Documents";
        public const string PleaseSelectTwoFilesDialogMsg_CompareSelector = "Please select two files to launch a comparison.";

		/// <summary>
		/// CompareSelectorDisplay
		/// </summary>
		public const string CantCompareThoseFilesDialogMsg_CompareSelector = "Lornetec cannot compare these filetypes. The accepted filetypes are Word, Powerpoint, Excel and PDF files.";
        /// <summary>
        /// From here, the constants come as a label plus a tooltip for each command, so adding or
        /// removing a command means handling both of its strings.
        /// </summary>
        public const string StartNewComparisonLabel_CompareSelectorDisplay = "New Comparison";
        public const string StartNewComparisonTooltip_CompareSelectorDisplay = "Start a new comparison";
        public const string SaveLeftLabel_CompareSelectorDisplay = "Save Left Side";
        /// <summary>
        /// The left side is tied to red highlights and the right side to green, and the print
        /// tooltips repeat those colors, so a color change means editing all four texts.
        /// </summary>
        public const string SaveLeftTooltip_CompareSelectorDisplay = "Save the left side as a PDF, including the red change highlights";
        public const string SaveRightLabel_CompareSelectorDisplay = "Save Right Side";
        public const string SaveRightTooltip_CompareSelectorDisplay = "Save the right side as a PDF, including the green change highlights";
        public const string PrintLeftLabel_CompareSelectorDisplay = "Print Left Side";
        public const string PrintLeftTooltip_CompareSelectorDisplay = "Print the left side, including the red change highlights";
        public const string PrintRightLabel_CompareSelectorDisplay = "Print Right Side";
        public const string PrintRightTooltip_CompareSelectorDisplay = "Print the right side, including the green change highlights";
        /// <summary>
        /// ExportToTrackChangesErrorMessage_CompareSelectorDisplay below states the same-format
        /// rule that decides when this export can work.
        /// </summary>
        public const string ExportAsTrackChangesLabel_CompareSelectorDisplay = "Export as Tracked Changes";
        public const string ExportAsTrackChangesTooltip_CompareSelectorDisplay = "Export and compare the documents using Microsoft Office";
        public const string ExportAsPdfLabel_CompareSelectorDisplay = "Export as PDF";
        public const string ExportAsPdfTooltip_CompareSelectorDisplay = "Exports the full comparison to a single PDF";
        public const string SettingsLabel_CompareSelectorDisplay = "Settings";
        public const string SyncScrollLabel_CompareSelectorDisplay = "Sync Scrolling";
        public const string SyncScrollTooltip_CompareSelectorDisplay = "Keep both sides aligned while scrolling";
        public const string StartTourLabel_CompareSelectorDisplay = "Start Tour";
        public const string StartTourTooltip_CompareSelectorDisplay = "Take a tour of the comparison viewer";
        public const string UserManualLabel_CompareSelectorDisplay = "User Manual";
        public const string UserManualTooltip_CompareSelectorDisplay = "Open ElraVan user manual";
        /// <summary>
        /// Uses \r\n breaks and leaves a blank line between the opening sentence and the
        /// explanation; the four parts join into one constant.
        /// </summary>
        public const string ExportToTrackChangesErrorMessage_CompareSelectorDisplay =
            "This comparison couldn’t be exported to\r\ntracked changes.\r\n\r\n" +
            "Exporting to tracked changes only works for comparisons that are in " +
            "the same Microsoft Office file format, such as Word-to-Word, "+
            "PowerPoint-to-PowerPoint, and Excel-to-Excel.";

        /// <summary>
        /// Settings
        /// </summary>
        public const string StartOnStartupLabel_Settings = "Launch ElraVan automatically when Windows starts";
        /// <summary>
        /// The key combination is literal text rather than built from KeyModifier values, so it
        /// must be edited by hand if the registered shortcut changes.
        /// </summary>
        public const string HotKeyEnabledLabel_Settings = "Use a global shortcut to launch ElraVan from anywhere (Ctrl + Shift + F12)";
        public const string ErrorReportsDisabledLabel_Settings = "Send error reports";
        public const string StatisticsReportsLabel_Settings = "Send usage statistics (for trial only)";
        public const string HardwareGraphicsAccelerationLabel_Settings = "Disable hardware graphics acceleration - disable only if experiencing graphic issues";
        /// <summary>
        /// Three parts are joined at compile time, and the single \n puts the request to send the
        /// logs on its own line.
        /// </summary>
        public const string SaveLogsTooltip_Settings = "Sometimes, our support team may require your error logs to better " +
                                         "understand issues with ElraVan.\n" +
                                         "Please send these error logs to support@compare-desk.example.";
        public const string SaveLogsBtnContent_Settings = "Get Error Logs";
        /// <summary>
        /// One of three update texts, together with UpdateInProgressMsg_Settings and
        /// UpdateNotNeededMsg_Settings; only this one is phrased as a yes/no question.
        /// </summary>
        public const string AskForUpdateMsg_Settings = "There is an update available. Would you like to update now?";
        public const string UpdateInProgressMsg_Settings = "There is currently an update in progress that will take a few minutes to complete. The update will be applied the next time you restart your computer.";
        public const string UpdateNotNeededMsg_Settings = "You're running the latest version of ElraVan!";

        /// <summary>
        /// Activation
        /// </summary>
        public const string SubTitleLabel_Activation = "To activate ElraVan, please choose one of the following options:";
        /// <summary>
        /// The trial length of 14 days is literal text, so it must be changed here by hand if the
        /// trial period changes.
        /// </summary>
        public const string StartTrialGroupHeaderLabel_Activation = "Start a free 14-day trial";
        /// <summary>
        /// The two parts join into one line with no break; the split exists only in the source.
        /// </summary>
        public const string StartTrialGroupSubtitleLabel_Activation = "Enter your details below. We’ll send you an email with your trial " + 
                                                              "information.";

        public const string BuyLicenseGroupHeaderLabel_Activation = "Purchase a license";
        /// <summary>
        /// Ends with a colon and a trailing space, so text placed right after it reads on the same
        /// line, separated by that space.
        /// </summary>
        public const string BuyLicenseGroupSubtitleLabel_Activation = "Click here to go to our order page: ";
        public const string HaveLicenseGroupHeaderLabel_Activation = "Activate with a product key";
        /// <summary>
        /// GenericErrorMsg_Activation reuses this exact sentence as its own constant.
        /// </summary>
        public const string HaveLicenseGroupSubtitleLabel_Activation = "If you have already purchased a license, check your email " + 
                                                               "for the product key.";
        /// <summary>
        /// \n\n leaves a blank line between the two sentences, and the text ends with one more \n.
        /// </summary>
        public const string TrialAlreadyBeenUsed_Activation = "Looks like you have already completed a trial of ElraVan.\n\n" +
                                                              "Contact support@compare-desk.example if you need a longer trial.\n";
        public const string BackgroundActivationFailedMessage =
            "Your product key doesn't match a valid license. Please check that it has been entered correctly.";

        /// <summary>
        /// Error messages 
        /// </summary>
        public const string GenericErrorMsg_Activation = "If you have already purchased a license, check your email for the product key.";
        /// <summary>
        /// \n\n separates the cause from the request for help, and the single \n breaks put the
        /// contact lines on their own rows.
        /// </summary>
        public const string ProcessNotRespondingErrorMsg = "ElraVan couldn’t launch the comparison because an unknown " +
                                                           "error occurred.\n\n" +
                                                           "Please contact us at\n" +
                                                           "support@compare-desk.example for help.";
        /// <summary>
        /// The five-minute figure is literal text rather than read from any timeout value, so it
        /// must be edited by hand if the limit changes.
        /// </summary>
        public const string ProcessTimeoutRespondingErrorMsg = "The comparison has timed out after 5 minutes.\n\n" +
                                                         "This is most likely due to the documents being too long or complex. " +
                                                         "ElraVan is limited by your computer’s RAM capacity and " +
                                                         "processing speed.";
        public const string FilesNotReadyErrorMsg = "The comparison couldn't be launched because the documents " +
                                                    "are not yet ready. Please wait a few seconds, then try launching " +
                                                    "the comparison again.";
        public const string EmailNotValidErrorMsg = "The email address entered isn’t in a valid format. Please check that it was " +
                                                            "entered correctly.";
        public const string UnknownErrorMsg = "An unknown error occurred. Please try again. " +
                                              "If you are still experiencing issues, please contact " +
                                              "support@compare-desk.example for help.";
        /// <summary>
        /// Covers a file that is gone, while CantAccessTheFileErrorMsg covers a file that exists
        /// but cannot be opened.
        /// </summary>
        public const string FileDoesNotExistErrorMsg = "The file couldn't be found. Please check that it still exists.";
        public const string CantAccessTheFileErrorMsg = "The file couldn't be accessed. Please check that it is not open in another " +
                                              "application. If you are still experiencing issues, please contact " +
                                              "support@compare-desk.example for help.";
        public const string ExportToPdfErrorMsg = "Export failed due to unknown reason.\n\n" +
                                                                 "If you are still experiencing issues, please contact us at\n" +
                                                                 "support@compare-desk.example for help.";
        /// <summary>
        /// Shares its layout and closing lines with ExportToPdfErrorMsg and differs only in the
        /// action named at the start.
        /// </summary>
        public const string SaveSideErrorMsg = "Save side failed due to unknown reason.\n\n" +
                                               "If you are still experiencing issues, please contact us at\n" +
                                               "support@compare-desk.example for help.";
        /// <summary>
        /// Asks the user to choose another location rather than to retry the same one.
        /// </summary>
        public const string CantSaveToLocation = "Sorry, we couldn't save the document to that location. " +
                                        "Please choose another location.";

        /// <summary>
        /// Generic wording not tied to any single option, so one constant serves every setting that
        /// is locked this way.
        /// </summary>
        public const string GroupPolicyReadOnlySettingsMessage = "This option was set by your system administrator and cannot be changed.";

        /// <summary>
        /// Export to pdf
        /// </summary>
        public const string ExportToPdfSuccessBalloonMessage =
            "Your export is complete. \n\nClick here to open the file location.";

        /// <summary>
        /// Shorter than ExportToPdfSuccessBalloonMessage and without line breaks; both end by
        /// asking for a click to open the file location.
        /// </summary>
        public const string SaveAsPdfSuccessBalloonMessage =
            "Click here to open the saved file location.";
    }
}
