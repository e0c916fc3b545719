// Stand-in for Prism (Prism.Core/Prism.Wpf), which is not served here: only the members LineView calls.
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using Prism.Ioc;

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// This stub invokes the event directly, whereas Prism routes it through a virtual
        /// OnPropertyChanged that subclasses can override.
        /// </summary>
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Sets a view's DataContext, while the attribute is set, to the view model that the container
    /// builds: X.Views.FooView gives X.ViewModels.FooViewModel, FooPage gives FooPageViewModel, and the
    /// view's own namespace is tried too.
    /// </summary>
    public static class ViewModelLocator
    {
        /// <summary>
        /// Registered here as bool with default false; Prism registers it as a nullable bool with
        /// default null.
        /// </summary>
        public static readonly DependencyProperty AutoWireViewModelProperty = DependencyProperty.RegisterAttached(
            "AutoWireViewModel", typeof(bool), typeof(ViewModelLocator), new PropertyMetadata(false, AutoWireViewModelChanged));

        public static bool GetAutoWireViewModel(DependencyObject obj)
        {
            return (bool)obj.GetValue(AutoWireViewModelProperty);
        }

        public static void SetAutoWireViewModel(DependencyObject obj, bool value)
        {
            obj.SetValue(AutoWireViewModelProperty, value);
        }

        private static void AutoWireViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue || !(d is FrameworkElement view) || ContainerLocator.Current == null)
            {
                return;
            }
            var viewType = view.GetType();
            string suffix = viewType.Name.EndsWith("View") ? "Model" : "ViewModel";
            var viewModelType = viewType.Assembly.GetType(viewType.FullName.Replace(".Views.", ".ViewModels.") + suffix)
                ?? viewType.Assembly.GetType(viewType.FullName + suffix);
            if (viewModelType != null)
            {
                view.DataContext = ContainerLocator.Current.Resolve(viewModelType);
            }
        }
    }
}
