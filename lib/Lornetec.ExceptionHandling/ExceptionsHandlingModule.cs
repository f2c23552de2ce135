/*
 * Registers ExceptionsProcessor in the container as a single shared instance.
 */
using Lornetec.Utilities.Core.Ioc;

namespace Lornetec.ExceptionHandling
{
    public class ExceptionsHandlingModule : BaseIocModule
    {
        public override void Register()
        {
            _container.RegisterSingleton<ExceptionsProcessor>();
        }
    }
}
