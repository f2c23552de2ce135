/*
 * Each helper wraps the action in RunSafely, which hands any exception to
 * ExceptionsPubSub.Instance.RequestHandling, so the exception never reaches the dispatcher or ends
 * the thread.
 */
using System;
using System.Threading;
using System.Windows.Threading;

namespace Lornetec.ExceptionHandling
{
    /// <summary>
    /// Runs work on the dispatcher or a new background thread; an exception it throws is reported
    /// to ExceptionsPubSub instead of escaping.
    /// </summary>
    public static class SafetyUtils
    {
        public static void SafeBeginInvoke(Dispatcher dispatcher, Action action)
        {
            // BeginInvoke only queues the work and returns. The action then runs later on the
            // dispatcher's thread.
            dispatcher.BeginInvoke(new Action(() => RunSafely(action)));
        }

        public static void SafeInvoke(Dispatcher dispatcher, Action action)
        {
            // Invoke blocks until the action has run. A failure is reported, not rethrown, so the
            // caller cannot tell that it failed.
            dispatcher.Invoke(() => RunSafely(action));
        }

        public static void StartThreadWithExceptionCatching(Action action)
        {
            StartThreadWithExceptionCatching(null, action);
        }

        public static void StartThreadWithExceptionCatching(string threadName, Action action)
        {
            // As a background thread it does not keep the process alive at exit. The one-argument
            // overload leaves the thread without a name.
            new Thread(() => RunSafely(action)) { Name = threadName, IsBackground = true }.Start();
        }

        private static void RunSafely(Action action)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                ExceptionsPubSub.Instance.RequestHandling(exception);
            }
        }
    }
}
