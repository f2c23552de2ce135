/*
 * Wraps the Autofac ContainerBuilder that IocContainer.LoadAndStart creates and hands to each
 * module; the registrations take effect once that builder is built.
 */
using Autofac;

namespace Lornetec.Utilities.Core.Ioc
{
    /// <summary>
    /// Registration helpers over the container builder that modules are handed.
    /// </summary>
    public class IocRegistrar
    {
        internal IocRegistrar(ContainerBuilder builder)
        {
            Builder = builder;
        }

        public ContainerBuilder Builder { get; }

        public void RegisterSingleton<T>()
        {
            // One instance is shared for the container's life.
            Builder.RegisterType<T>().SingleInstance();
        }

        public void RegisterSingleton<TService, TImplementation>() where TImplementation : TService
        {
            // Resolvable only as TService, since As replaces registering the type as itself.
            Builder.RegisterType<TImplementation>().As<TService>().SingleInstance();
        }

        public void RegisterTransient<T>()
        {
            // A new instance is made on every resolve.
            Builder.RegisterType<T>().InstancePerDependency();
        }
    }
}
