// Stand-in for Prism (Prism.Core/Prism.Wpf), which is not served here: only the members LineView calls.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Prism.Ioc;

namespace Prism.Regions
{
    public interface IRegionManager
    {
        void RequestNavigate(string regionName, string source);

        void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters);
    }

    public interface INavigationAware
    {
        bool IsNavigationTarget(NavigationContext navigationContext);

        void OnNavigatedTo(NavigationContext navigationContext);

        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    public class NavigationContext
    {
        internal NavigationContext(NavigationParameters parameters)
        {
            Parameters = parameters;
        }

        public NavigationParameters Parameters { get; }
    }

    public class NavigationParameters
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void Add(string key, object value) => _values.Add(key, value);

        public bool ContainsKey(string key) => _values.ContainsKey(key);

        public T GetValue<T>(string key) => _values.TryGetValue(key, out object value) ? (T)value : default(T);
    }

    /// <summary>
    /// A region is a ContentControl marked with RegionName. Navigating shows the view registered
    /// for the target name (RegisterForNavigation), reusing the region's earlier instance when it
    /// accepts the navigation; a request for a region not yet shown waits until it registers.
    /// </summary>
    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, RegionNameChanged));

        private readonly IContainerProvider _container;
        private readonly Dictionary<string, ContentControl> _regions = new Dictionary<string, ContentControl>();
        private readonly Dictionary<string, Dictionary<string, object>> _views = new Dictionary<string, Dictionary<string, object>>();
        private readonly Dictionary<string, (string Source, NavigationParameters Parameters)> _pending = new Dictionary<string, (string, NavigationParameters)>();

        public RegionManager(IContainerProvider container)
        {
            _container = container;
        }

        public static string GetRegionName(DependencyObject obj)
        {
            return (string)obj.GetValue(RegionNameProperty);
        }

        public static void SetRegionName(DependencyObject obj, string value)
        {
            obj.SetValue(RegionNameProperty, value);
        }

        private static void RegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a ContentControl becomes a region here, and only once ContainerLocator resolves
            // this RegionManager. Prism's region adapters also turn ItemsControl and Selector
            // hosts into regions.
            if (d is ContentControl host && e.NewValue is string name && ContainerLocator.Current?.Resolve(typeof(IRegionManager)) is RegionManager manager)
            {
                manager.AddRegion(name, host);
            }
        }

        private void AddRegion(string name, ContentControl host)
        {
            _regions[name] = host;
            _views[name] = new Dictionary<string, object>();
            if (_pending.TryGetValue(name, out var request))
            {
                _pending.Remove(name);
                Navigate(name, request.Source, request.Parameters);
            }
        }

        public void RequestNavigate(string regionName, string source)
        {
            RequestNavigate(regionName, source, null);
        }

        public void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters)
        {
            if (_regions.ContainsKey(regionName))
            {
                Navigate(regionName, source, navigationParameters);
            }
            else
            {
                _pending[regionName] = (source, navigationParameters);
            }
        }

        private void Navigate(string regionName, string source, NavigationParameters parameters)
        {
            var context = new NavigationContext(parameters ?? new NavigationParameters());
            var host = _regions[regionName];
            var views = _views[regionName];
            // The source string is matched whole as the view key. Prism instead reads it as a URI,
            // finds the view by its path and adds any query string to the navigation parameters.
            bool reuse = views.TryGetValue(source, out object view);
            if (reuse)
            {
                ForNavigationAware(view, aware => reuse &= aware.IsNavigationTarget(context));
            }
            if (!reuse)
            {
                view = ((Prism.Unity.UnityContainerExtension)_container).ResolveNavigationTarget(source);
                views[source] = view;
            }
            if (host.Content != null)
            {
                ForNavigationAware(host.Content, aware => aware.OnNavigatedFrom(context));
            }
            host.Content = view;
            ForNavigationAware(view, aware => aware.OnNavigatedTo(context));
        }

        // As Prism does, both the view and its view model (DataContext) are told.
        private static void ForNavigationAware(object view, System.Action<INavigationAware> action)
        {
            if (view is INavigationAware aware)
            {
                action(aware);
            }
            if (view is FrameworkElement element && element.DataContext is INavigationAware viewModel)
            {
                action(viewModel);
            }
        }
    }
}
