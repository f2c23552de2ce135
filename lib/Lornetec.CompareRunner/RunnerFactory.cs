using Lornetec.CompareRunner.PDFCompare;
using Lornetec.Utilities.Core.Ioc;

namespace Lornetec.CompareRunner
{
    /// <summary>
    /// Finds the handler of a request type among the container's registrations.
    /// </summary>
    public class RunnerFactory
    {
        /// <summary>
        /// Null when no module registered a handler for the request type.
        /// </summary>
        public IRequestHandler<TRequest, TResponse> Create<TRequest, TResponse>()
        {
            return IocContainer.Instance.Get<IRequestHandler<TRequest, TResponse>>();
        }
    }
}
