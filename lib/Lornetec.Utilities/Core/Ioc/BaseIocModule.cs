namespace Lornetec.Utilities.Core.Ioc
{
    /// <summary>
    /// A set of registrations; Register adds them through _container.
    /// </summary>
    public abstract class BaseIocModule
    {
        protected IocRegistrar _container;

        public abstract void Register();

        internal void Register(IocRegistrar registrar)
        {
            _container = registrar;
            Register();
        }
    }
}
