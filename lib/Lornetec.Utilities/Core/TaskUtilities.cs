using System;
using System.Threading.Tasks;

namespace Lornetec.Utilities.Core
{
    public static class TaskUtilities
    {
        private static Action<Exception> _exceptionHandler;

        /// <summary>
        /// Sets the handler that exceptions of tasks started by Run are reported to.
        /// </summary>
        public static void WithExceptionsHadling(Action<Exception> handler)
        {
            _exceptionHandler = handler;
        }

        public static Task Run(Action action)
        {
            var task = Task.Run(action);
            task.ContinueWith(t => _exceptionHandler?.Invoke(t.Exception.GetBaseException()), TaskContinuationOptions.OnlyOnFaulted);
            return task;
        }
    }
}
