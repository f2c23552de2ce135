using System;

namespace Lornetec.CompareRunner.PDFCompare
{
    /// <summary>
    /// Runs comparison requests in this process, each by the handler registered for its type.
    /// </summary>
    public class RunnersSet
    {
        private readonly RunnerFactory _runnerFactory;

        public RunnersSet(RunnerFactory runnerFactory)
        {
            _runnerFactory = runnerFactory;
        }

        /// <summary>
        /// A missing or failing handler gives a WorkerCommunicationException; its message is shown
        /// to the user when the handler failed with a CompareException.
        /// </summary>
        public TResponse Run<TRequest, TResponse>(TRequest request)
        {
            var handler = _runnerFactory.Create<TRequest, TResponse>();
            if (handler == null)
            {
                throw new WorkerCommunicationException($"No handler is registered for {typeof(TRequest).Name}.", CompareErrorStrings.GenericError22004, false, null);
            }

            try
            {
                return handler.Handle(request);
            }
            catch (Exception e)
            {
                var compareException = e as CompareException;
                throw new WorkerCommunicationException($"{typeof(TRequest).Name} failed: {e.Message}", compareException?.FriendlyMessage ?? CompareErrorStrings.GenericError22004, compareException != null, e);
            }
        }
    }
}
