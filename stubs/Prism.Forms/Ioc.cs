// Replacement for Prism's container layer (Prism is not served here); hands on to Microsoft.Extensions.DependencyInjection.
using System;
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;

namespace Prism
{
    /// <summary>
    /// Lets the platform project add its own services before the app registers its types.
    /// </summary>
    public interface IPlatformInitializer
    {
        void RegisterTypes(Prism.Ioc.IContainerRegistry containerRegistry);
    }
}

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        T Resolve<T>();

        object Resolve(Type type, params object[] arguments);
    }

    public interface IContainerRegistry
    {
        void RegisterInstance<T>(T instance);

        void RegisterSingleton<TFrom, TTo>() where TTo : TFrom;

        void RegisterForNavigation<TView>(string name = null);
    }

    class ContainerExtension : IContainerRegistry, IContainerProvider
    {
        readonly ServiceCollection _services = new ServiceCollection();
        readonly Dictionary<string, Type> _pages = new Dictionary<string, Type>();
        IServiceProvider _provider;

        IServiceProvider Provider => _provider ??= _services.BuildServiceProvider();

        public void RegisterInstance<T>(T instance) => _services.AddSingleton(typeof(T), instance);

        public void RegisterSingleton<TFrom, TTo>() where TTo : TFrom => _services.AddSingleton(typeof(TFrom), typeof(TTo));

        public void RegisterForNavigation<TView>(string name = null) => _pages[name ?? typeof(TView).Name] = typeof(TView);

        public T Resolve<T>() => (T)Resolve(typeof(T));

        /// <summary>
        /// Registered services come from the container; other types are built with their
        /// constructor arguments taken from the given values first, then from the container.
        /// </summary>
        public object Resolve(Type type, params object[] arguments)
        {
            if (arguments.Length == 0 && Provider.GetService(type) is object service)
            {
                return service;
            }
            return ActivatorUtilities.CreateInstance(Provider, type, arguments);
        }

        internal Type GetPageType(string name) =>
            _pages.TryGetValue(name, out var type) ? type : throw new KeyNotFoundException($"No page registered for navigation as '{name}'");
    }
}
