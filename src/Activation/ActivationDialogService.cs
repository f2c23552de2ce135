/*
 * Keeps at most one activation wizard window open, and closes it from either the window or its
 * view model. ShowActivationForm either creates the window and a fresh view model through the
 * dispatcher wrapper or brings the existing window into view. CloseActivateForm detaches the
 * handlers, closes the window and clears both fields, so the next show builds new ones. One lock
 * guards both fields across the two methods.
 */
using Lornetec.CompareTool.CompareSelector;
using System.Windows;

namespace Lornetec.CompareTool.Activation
{

    public class ActivationDialogService : IActivationDialogService
    {
        private readonly IDispatcherWrapper _dispatcherWrapper;
        private readonly ActivationWizardWindowViewModel.Factory windowViewModelFactory;

        private readonly object _lock;

        private ActivationWizardWindow _activationWizardWindow = null;

        private ActivationWizardWindowViewModel _wizardWindowViewModel;

        public ActivationDialogService(
            IDispatcherWrapper dispatcherWrapper,
            ActivationWizardWindowViewModel.Factory factory
        )
        {
            this._dispatcherWrapper = dispatcherWrapper;
            this.windowViewModelFactory = factory;
            this._lock = new object();
        }

        public void ShowActivationForm()
        {
            lock (_lock)
            {
                if (_activationWizardWindow != null)
                {
                    _dispatcherWrapper.Run(() => _activationWizardWindow.BringIntoView());
                }
                else
                {
                    _dispatcherWrapper.Run(() =>
                    {
                        // The field is assigned inside the dispatcher action, so the null check in
                        // this method only sees the window once that action has run.
                        _activationWizardWindow = new ActivationWizardWindow()
                        {
                            WindowStartupLocation = WindowStartupLocation.CenterScreen
                        };

                        _wizardWindowViewModel = windowViewModelFactory();

                        _activationWizardWindow.DataContext = _wizardWindowViewModel;

                        // Both a user closing the window and the view model raising its close
                        // event go to CloseActivateForm.
                        _activationWizardWindow.Closed += HandleWindowClosed;
                        _wizardWindowViewModel.CloseWindowEventHandler += HandleWindowClosed;

                        _activationWizardWindow.Show();
                    });
                }
            }
        }
        
        private void HandleWindowClosed(object sender, System.EventArgs e)
        {
            CloseActivateForm();
        }

        public void CloseActivateForm()
        {
            lock (_lock)
            {
                if (_activationWizardWindow == null)
                    return;

                // Handlers are detached before Close, so the Closed event raised by Close does not
                // call back into this method for a second pass.
                _activationWizardWindow.Closed -= HandleWindowClosed;
                _wizardWindowViewModel.CloseWindowEventHandler -= HandleWindowClosed;

                _dispatcherWrapper.Run(() => _activationWizardWindow.Close());

                // Clearing both fields makes later calls return early and lets the next show
                // create a new window and view model.
                _activationWizardWindow = null;
                _wizardWindowViewModel = null;
            }
        }
    }
}
