using System;
using System.Threading;

namespace Lornetec.Utilities
{
    /// <summary>
    /// Keeps one copy of the application running. A second copy with the same name signals the
    /// first, which raises AnotherApplicationWasStarted, and then throws
    /// AnotherApplicationExistsException.
    /// </summary>
    public class ApplicationMutex : IDisposable
    {
        private readonly Mutex _mutex;
        private readonly EventWaitHandle _startedSignal;
        private readonly RegisteredWaitHandle _signalWait;

        public event EventHandler AnotherApplicationWasStarted;

        public ApplicationMutex(string name)
        {
            bool createdNew;
            try
            {
                // The signal exists before the mutex, so a second copy always finds it.
                _startedSignal = new EventWaitHandle(false, EventResetMode.AutoReset, name + ".Started");
                _mutex = new Mutex(true, name, out createdNew);
            }
            catch (Exception e)
            {
                _startedSignal?.Dispose();
                throw new ApplicationMutexException($"Cannot create the application mutex '{name}'.", e);
            }

            if (!createdNew)
            {
                _mutex.Dispose();
                _startedSignal.Set();
                _startedSignal.Dispose();
                throw new AnotherApplicationExistsException($"Another application holds the mutex '{name}'.");
            }

            _signalWait = ThreadPool.RegisterWaitForSingleObject(_startedSignal,
                (state, timedOut) => AnotherApplicationWasStarted?.Invoke(this, EventArgs.Empty), null, Timeout.Infinite, false);
        }

        public void Dispose()
        {
            _signalWait.Unregister(null);
            _startedSignal.Dispose();
            _mutex.ReleaseMutex();
            _mutex.Dispose();
        }
    }

    public class ApplicationMutexException : Exception
    {
        public ApplicationMutexException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }

    public class AnotherApplicationExistsException : ApplicationMutexException
    {
        public AnotherApplicationExistsException(string message)
            : base(message)
        {
        }
    }
}
