/*
 * Shows a modal update-progress window on the dispatcher and gives it a view model built around
 * the updater. The view model is initialised before the dialog opens and can close the window
 * through an event. When the window closes, the service unhooks its handlers, disposes the view
 * model and clears the window field.
 */
using System;
using System.Windows;
using Lornetec.CompareTool.CompareSelector;

namespace Lornetec.CompareTool.Updater
{
    public class UpdateProgressDialogService : IUpdateProgressDialogService
    {
        private readonly IUpdater updater;
        private readonly IDispatcherWrapper dispatcher;
        private UpdateProgressWindow progressWindow;

        public UpdateProgressDialogService(IUpdater updater, IDispatcherWrapper dispatcherWrapper)
        {
            this.updater = updater;
            this.dispatcher = dispatcherWrapper;
        }

        public void UpdateAndRestart(Window parentWindow = null)
        {
            // ShowDialog blocks until the window closes, so the whole dialog lifetime runs inside
            // this dispatcher call.
            this.dispatcher.Run(() =>
            {
                this.progressWindow = new UpdateProgressWindow();

                UpdateProgressWindowViewModel viewModel = GetViewModel(this.updater);
                progressWindow.DataContext = viewModel;
                if (parentWindow != null)
                {
                    this.progressWindow.Owner = parentWindow;
                    this.progressWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }

                // Lets the view model close the window itself, for example once its work is
                // finished.
                viewModel.CloseWindowEventHandler += this.progressWindow.CloseWindow;
                this.progressWindow.Closed += ProgressWindowClosed;
                // UpdateInit is called before ShowDialog because ShowDialog does not return until
                // the window has closed.
                viewModel.UpdateInit();

                this.progressWindow.ShowDialog();
            });
        }

        private UpdateProgressWindowViewModel GetViewModel(IUpdater updater)
        {
            return new UpdateProgressWindowViewModel(updater);
        }

        private void ProgressWindowClosed(object sender, EventArgs e)
        {
            if (this.progressWindow != null)
            {
                // Unsubscribes so the closed window no longer references this service, and its
                // view model from the updater; clearing the field lets a later call open a new window.
                this.progressWindow.Closed -= ProgressWindowClosed;
                (this.progressWindow.DataContext as IDisposable)?.Dispose();
            }

            // The field is cleared in every case, so a later call starts from a new window.
            this.progressWindow = null;
        }
    }
}
