/*
 * Hosts the hub functional test view. On load it runs the view model's startup command. It also
 * scrolls its tests list to each vertical offset published through the scroll event, moving that
 * work onto the UI thread when needed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Torbenia.LineScan.LineView.Modules.HubFunctional;
using Prism.Events;
using Torbenia.LineScan.LineView.Core.Events;


namespace Torbenia.LineScan.LineView.Modules.HubFunctional
{
    /// <summary>
    /// Interaction logic for HubFunctionalPage.xaml
    /// </summary>
    public partial class HubFunctionalPage : UserControl
    {
        HubFunctionalPageViewModel _hubFunctionalPageViewModel;

        public HubFunctionalPage(IEventAggregator eventAggregator)
        {
            InitializeComponent();
            // This is read after InitializeComponent because the XAML supplies the DataContext,
            // and the cast expects that DataContext to be the view model.
            _hubFunctionalPageViewModel = (HubFunctionalPageViewModel)this.DataContext;
            this.Loaded += new RoutedEventHandler(HubFunctionalPage_Loaded);
            eventAggregator.GetEvent<HubFunctionalPageScrollEvent>().Subscribe(HubFunctionalPage_Scrolled);
        }

        private void HubFunctionalPage_Loaded(object sender, RoutedEventArgs e)
        {
            _hubFunctionalPageViewModel.StartupCommand.Execute();
        }

        private delegate void HubFunctionalPage_Scrolled_UIDelegate(double scrollOffset);

        private void HubFunctionalPage_Scrolled(double scrollOffset)
        {
            // Publishers may call from a worker thread, so such calls are re-queued on the UI
            // dispatcher with the same offset.
            if (!this.TestsScrollViewer.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new HubFunctionalPage_Scrolled_UIDelegate(HubFunctionalPage_Scrolled), scrollOffset);
                return;
            }
            this.TestsScrollViewer.ScrollToVerticalOffset(scrollOffset);
        }
    }
}
