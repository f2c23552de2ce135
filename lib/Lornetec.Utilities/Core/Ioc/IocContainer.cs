using System;
using Autofac;

namespace Lornetec.Utilities.Core.Ioc
{
    /// <summary>
    /// The application's Autofac container. LoadAndStart builds it from the given modules; each
    /// call replaces the previous container.
    /// </summary>
    public class IocContainer : IDisposable
    {
        private IContainer _container;

        public static IocContainer Instance { get; } = new IocContainer();

        public void LoadAndStart(params BaseIocModule[] modules)
        {
            var registrar = new IocRegistrar(new ContainerBuilder());
            foreach (var module in modules)
            {
                module.Register(registrar);
            }

            var previous = _container;
            _container = registrar.Builder.Build();
            previous?.Dispose();
        }

        /// <summary>
        /// Returns the registered instance, or null (default) when the type is not registered.
        /// </summary>
        public T Get<T>()
        {
            var instance = Get(typeof(T));
            return instance == null ? default : (T)instance;
        }

        public object Get(Type type)
        {
            return _container?.ResolveOptional(type);
        }

        /// <summary>
        /// Opens a child scope; the configuration adds registrations that only the scope sees.
        /// </summary>
        public ILifetimeScope BeginLifetimeScope(Action<ContainerBuilder> configuration)
        {
            return _container.BeginLifetimeScope(configuration);
        }

        public void Dispose()
        {
            _container?.Dispose();
            _container = null;
        }
    }
}
