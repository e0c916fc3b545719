// Stand-in for Prism (Prism.Core/Prism.Wpf), which is not served here: only the members LineView calls.
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using Unity;
using Unity.Injection;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Mvvm")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Regions")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Unity")]
[assembly: XmlnsPrefix("http://prismlibrary.com/", "prism")]

namespace Prism.Unity
{
    /// <summary>
    /// On start: builds the container with the Prism services, calls RegisterTypes and
    /// ConfigureModuleCatalog, creates the shell, then builds each module through the container and
    /// calls its RegisterTypes and OnInitialized, and last OnInitialized (which shows the shell).
    /// </summary>
    public abstract class PrismApplication : Application
    {
        public IContainerProvider Container { get; private set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            var container = new UnityContainerExtension();
            Container = container;
            ContainerLocator.Current = container;
            container.RegisterSingleton<IEventAggregator, EventAggregator>();
            container.RegisterSingleton<IRegionManager, RegionManager>();
            RegisterTypes(container);

            var moduleCatalog = new ModuleCatalog();
            ConfigureModuleCatalog(moduleCatalog);

            var shell = CreateShell();
            if (shell != null)
            {
                MainWindow = shell;
            }
            foreach (var moduleType in moduleCatalog.Modules)
            {
                var module = (IModule)container.Resolve(moduleType);
                module.RegisterTypes(container);
                module.OnInitialized(container);
            }
            OnInitialized();
        }

        protected abstract Window CreateShell();

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected virtual void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
        }

        protected virtual void OnInitialized()
        {
            MainWindow?.Show();
        }
    }

    /// <summary>Prism's registry and provider handed on to the Unity container.</summary>
    internal class UnityContainerExtension : IContainerRegistry, IContainerProvider
    {
        private readonly IUnityContainer _unity = new UnityContainer();

        public UnityContainerExtension()
        {
            _unity.RegisterInstance<IContainerProvider>(this);
            _unity.RegisterInstance<IContainerRegistry>(this);
        }

        public IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom
        {
            _unity.RegisterSingleton<TFrom, TTo>();
            return this;
        }

        public IContainerRegistry RegisterSingleton<T>()
        {
            _unity.RegisterSingleton<T>();
            return this;
        }

        public IContainerRegistry RegisterInstance<T>(T instance)
        {
            _unity.RegisterInstance<T>(instance);
            return this;
        }

        public IContainerRegistry RegisterForNavigation<TView>()
        {
            // Views are built through their public constructor; Unity alone would also take an internal one.
            ConstructorInfo constructor = typeof(TView).GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            _unity.RegisterType<object, TView>(typeof(TView).Name, new InjectionConstructor(constructor.GetParameters().Select(p => (object)p.ParameterType).ToArray()));
            return this;
        }

        internal object ResolveNavigationTarget(string name) => _unity.Resolve(typeof(object), name);

        public T Resolve<T>() => _unity.Resolve<T>();

        public object Resolve(Type type) => _unity.Resolve(type);
    }
}
