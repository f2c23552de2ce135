/*
 * Holds at most one selector window in a field: the factory supplies a fresh view model for each
 * new window, and that window's Closed handler clears the field and releases the view model's
 * documents.
 */
using System;
using Lornetec.CompareRunner;
using Lornetec.Utilities.Windows;

namespace Lornetec.CompareTool.CompareSelector
{
    /// <summary>
    /// Shows the compare selector on the UI thread; while one is open, Launch brings it forward.
    /// </summary>
    public class CompareSelectorLauncher : ICompareSelectorLauncher
    {
        private readonly IDispatcherWrapper dispatcherWrapper;
        private readonly Func<CompareSelectorViewModel> viewModelFactory;
        private readonly IDialogService dialogService;
        private readonly CompareDesktopConfig compareDesktopConfig;
        private CompareSelector window;

        public CompareSelectorLauncher(IDispatcherWrapper dispatcherWrapper, Func<CompareSelectorViewModel> viewModelFactory,
            IDialogService dialogService, CompareDesktopConfig compareDesktopConfig)
        {
            this.dispatcherWrapper = dispatcherWrapper;
            this.viewModelFactory = viewModelFactory;
            this.dialogService = dialogService;
            this.compareDesktopConfig = compareDesktopConfig;
        }

        public void Launch()
        {
            // Through DispatcherWrapper this runs synchronously on the UI thread, so the window
            // field is read and written there only and Launch returns after the window is shown.
            dispatcherWrapper.Run(() =>
            {
                if (window == null)
                {
                    var viewModel = viewModelFactory();
                    window = new CompareSelector(viewModel, dialogService, compareDesktopConfig);
                    window.Closed += (sender, args) =>
                    {
                        // Without this, the next Launch would reuse the closed window instead of
                        // building one.
                        window = null;
                        viewModel.ReleaseDocuments();
                    };
                    window.Show();
                }

                // Runs for a new or an existing window, bringing it to the front.
                window.Activate();
            });
        }
    }
}
