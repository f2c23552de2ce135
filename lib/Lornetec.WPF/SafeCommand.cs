using System;
using System.Windows.Input;
using Lornetec.ExceptionHandling;

namespace Lornetec.WPF
{
    /// <summary>
    /// A command whose action never throws to the caller: an exception is reported to
    /// ExceptionsPubSub instead.
    /// </summary>
    public class SafeCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public SafeCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// Raised whenever WPF re-queries commands.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute?.Invoke() ?? true;
        }

        public void Execute(object parameter)
        {
            try
            {
                _execute();
            }
            catch (Exception exception)
            {
                ExceptionsPubSub.Instance.RequestHandling(exception);
            }
        }
    }
}
