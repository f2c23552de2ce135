using System;

namespace Lornetec.ExceptionHandling
{
    /// <summary>
    /// The one place exceptions are reported to; subscribers log and report them.
    /// </summary>
    public class ExceptionsPubSub
    {
        public static ExceptionsPubSub Instance { get; } = new ExceptionsPubSub();

        public event EventHandler<ExceptionEventArgs> HandlingRequested;

        public event EventHandler<ExceptionEventArgs> HandlingAccessViolationRequested;

        /// <summary>
        /// An AccessViolationException goes to HandlingAccessViolationRequested, any other to
        /// HandlingRequested.
        /// </summary>
        public void RequestHandling(Exception exception)
        {
            var args = new ExceptionEventArgs(exception);
            if (exception is AccessViolationException)
            {
                HandlingAccessViolationRequested?.Invoke(this, args);
            }
            else
            {
                HandlingRequested?.Invoke(this, args);
            }
        }
    }

    public class ExceptionEventArgs : EventArgs
    {
        public ExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }
}
