// Stand-in for Prism (Prism.Core/Prism.Wpf), which is not served here: only the members LineView calls.
using System;

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        T Resolve<T>();

        object Resolve(Type type);
    }

    public interface IContainerRegistry
    {
        IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom;

        IContainerRegistry RegisterSingleton<T>();

        IContainerRegistry RegisterInstance<T>(T instance);

        /// <summary>Makes the view a navigation target under its type name.</summary>
        IContainerRegistry RegisterForNavigation<TView>();
    }

    /// <summary>The application's container, for what XAML attributes build (view models, regions).</summary>
    internal static class ContainerLocator
    {
        internal static IContainerProvider Current { get; set; }
    }
}
