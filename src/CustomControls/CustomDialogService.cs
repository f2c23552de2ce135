/*
 * Shows modal message and question dialogs. Each public method passes its work to the injected
 * dispatcher wrapper's Run. That work builds a CustomDialogServiceWindowViewModel, wraps it in a
 * CustomDialogServiceWindow and blocks in ShowDialog until the window closes. The view model's
 * close delegate is wired to the window's CloseWindow, and the window's Closed event clears the
 * shared field that holds the current window. The question methods read the answer from the view
 * model's IsAccepted after the modal loop returns.
 */
using System;
using System.Reflection;
using System.Windows;
using Lornetec.CompareTool.CompareSelector;
using Lornetec.ExceptionHandling;
using Lornetec.Utilities.Windows;
using log4net;

namespace Lornetec.CompareTool.CustomControls
{
    public class CustomDialogService : IDialogService
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        private readonly IDispatcherWrapper _dispatcherWrapper;
        /// <summary>
        /// Holds the most recently created dialog window and is cleared when a window closes. A
        /// dialog opened while another is still showing overwrites this reference.
        /// </summary>
        private CustomDialogServiceWindow _customDialogServiceWindow;

        public CustomDialogService(IDispatcherWrapper dispatcherWrapper)
        {
            _dispatcherWrapper = dispatcherWrapper;
        }

        public void Info(string msg, Type parentType = null)
        {
            _dispatcherWrapper.Run(() => ShowMessageBox(msg, MessageBoxImage.Information, parentType));
        }

        public void Error(string msg, Type parentType = null)
        {
            _dispatcherWrapper.Run(() => ShowMessageBox(msg, MessageBoxImage.Error, parentType));
        }

        public void Warn(string msg, Type parentType = null)
        {
            _dispatcherWrapper.Run(() => ShowMessageBox(msg, MessageBoxImage.Warning, parentType));
        }

        public bool AskYesNoQuestion(string msg, Type parentType = null)
        {
            // The steps run in this order because ShowDialog blocks: the close delegate and Closed
            // handler must be attached before it, or no button could close the window.
            return _dispatcherWrapper.Run(() =>
            {
                var viewModel = new CustomDialogServiceWindowViewModel(MessageBoxButton.YesNo,
                    MessageBoxImage.Question, msg);
                _customDialogServiceWindow = CreateCustomWindow(viewModel, parentType);
                viewModel.CloseWindowEventHandler += _customDialogServiceWindow.CloseWindow;
                _customDialogServiceWindow.Closed += CustomDialogServiceWindowOnClosed;
                _customDialogServiceWindow.ShowDialog();
                // IsAccepted stays null when the dialog closes through Cancel (labelled "No" in a
                // YesNo dialog) or the title bar, so those cases return false.
                return viewModel.IsAccepted ?? false;
            });
        }

        public bool? AskYesNoCancelQuestion(string msg, Type parentType = null, string okButtonText = null,
            string noButtonText = null)
        {
            return _dispatcherWrapper.Run(() =>
            {
                var viewModel = new CustomDialogServiceWindowViewModel(MessageBoxButton.YesNoCancel,
                    MessageBoxImage.Question, msg, okButtonText, noButtonText);
                _customDialogServiceWindow = CreateCustomWindow(viewModel, parentType);
                viewModel.CloseWindowEventHandler += _customDialogServiceWindow.CloseWindow;
                _customDialogServiceWindow.Closed += CustomDialogServiceWindowOnClosed;
                _customDialogServiceWindow.ShowDialog();
                // Returns true for Yes, false for the No button, and null for Cancel or any close
                // that runs neither the accept nor the no command.
                return viewModel.IsAccepted;
            });
        }

        /// <summary>
        /// Failures are logged and handed to ExceptionsPubSub rather than rethrown, so callers of
        /// Info, Warn and Error never see them; the two question methods have no such catch.
        /// </summary>
        private void ShowMessageBox(string msg, MessageBoxImage image, Type parentType = null)
        {
            try
            {
                var viewModel = new CustomDialogServiceWindowViewModel(MessageBoxButton.OK, image, msg);
                _customDialogServiceWindow = CreateCustomWindow(viewModel, parentType);
                viewModel.CloseWindowEventHandler += _customDialogServiceWindow.CloseWindow;
                _customDialogServiceWindow.Closed += CustomDialogServiceWindowOnClosed;
                _customDialogServiceWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                ExceptionsPubSub.Instance.RequestHandling(ex);
            }
        }

        private void SetWindowStartupLocation(CustomDialogServiceWindow window)
        {
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        /// <summary>
        /// The owner is the first window in Application.Windows whose own type, or whose non-null
        /// DataContext type, exactly equals windowType; subclasses do not match. For example,
        /// passing the type of a main view model picks the window bound to it and centers the
        /// dialog on that window.
        /// </summary>
        private CustomDialogServiceWindow CreateCustomWindow(CustomDialogServiceWindowViewModel viewModel,
            Type windowType = null)
        {
            var window = new CustomDialogServiceWindow
            {
                DataContext = viewModel,
                ShowInTaskbar = false,
                Topmost = true
            };
            // Application.Current can be null, for example when no WPF Application object exists;
            // the dialog is then centered on the screen.
            var application = Application.Current;
            if (windowType != null && application != null)
            {
                Window owner = null;
                foreach (Window window1 in application.Windows)
                    if (window1.DataContext != null && window1.DataContext.GetType() == windowType ||
                        window1.GetType() == windowType)
                    {
                        owner = window1;
                        break;
                    }

                if (owner != null)
                {
                    window.Owner = owner;
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
                else
                {
                    SetWindowStartupLocation(window);
                }
            }
            else
            {
                SetWindowStartupLocation(window);
            }

            return window;
        }

        /// <summary>
        /// Detaches from whichever window the field currently holds and clears the field, so the
        /// service keeps no reference to a closed dialog.
        /// </summary>
        private void CustomDialogServiceWindowOnClosed(object sender, EventArgs e)
        {
            if (_customDialogServiceWindow != null)
                _customDialogServiceWindow.Closed -= CustomDialogServiceWindowOnClosed;
            _customDialogServiceWindow = null;
        }
    }
}
