/*
 * Opens the settings window through the dispatcher wrapper and keeps at most one open: a later
 * Launch activates the existing window, and its Closed handler clears the field so the next Launch
 * builds a new one.
 */
using Lornetec.CompareTool.CompareSelector;

namespace Lornetec.CompareTool.SettingsWindow
{
    /// <summary>Opens the settings window; while it is open a second Launch brings it forward.</summary>
    public class SettingsWindowDialogService : ISettingsWindowDialogService
    {
        private readonly SettingsWindowViewModel viewModel;
        private readonly IDispatcherWrapper dispatcherWrapper;
        private SettingsWindow window;

        public SettingsWindowDialogService(SettingsWindowViewModel viewModel, IDispatcherWrapper dispatcherWrapper)
        {
            this.viewModel = viewModel;
            this.dispatcherWrapper = dispatcherWrapper;
        }

        public void Launch()
        {
            dispatcherWrapper.Run(() =>
            {
                if (window != null)
                {
                    window.Activate();
                    return;
                }

                // Each new window reuses the one view model, whose properties read the stored
                // settings, so a reopened window shows current values.
                window = new SettingsWindow { DataContext = viewModel };
                window.Closed += (sender, e) => window = null;
                window.Show();
            });
        }
    }
}
