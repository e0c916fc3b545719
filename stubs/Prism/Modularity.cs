// Stand-in for Prism (Prism.Core/Prism.Wpf), which is not served here: only the members LineView calls.
using System;
using System.Collections.Generic;
using Prism.Ioc;

namespace Prism.Modularity
{
    public interface IModule
    {
        void RegisterTypes(IContainerRegistry containerRegistry);

        void OnInitialized(IContainerProvider containerProvider);
    }

    public interface IModuleCatalog
    {
        IModuleCatalog AddModule<T>() where T : IModule;
    }

    internal class ModuleCatalog : IModuleCatalog
    {
        internal List<Type> Modules { get; } = new List<Type>();

        public IModuleCatalog AddModule<T>() where T : IModule
        {
            Modules.Add(typeof(T));
            return this;
        }
    }
}
