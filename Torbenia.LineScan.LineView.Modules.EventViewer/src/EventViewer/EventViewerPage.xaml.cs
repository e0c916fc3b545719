/*
 * Code-behind for the event viewer page. It caches the basic and advanced scroll viewers after the
 * XAML loads, and its data-transfer handler scrolls both to the end so the newest text stays in
 * view.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Torbenia.LineScan.LineView.Modules.EventViewer
{
    /// <summary>
    /// Interaction logic for EventViewerPage.xaml
    /// </summary>
    public partial class EventViewerPage : UserControl
    {
        ScrollViewer basicScrollView;
        ScrollViewer advancedScrollView;

        EventViewerPageViewModel _viewModel;
        public EventViewerPage()
        {
            // This must run first, because it builds the named elements that FindName looks up
            // below and applies any DataContext the XAML sets.
            InitializeComponent();

            _viewModel = (EventViewerPageViewModel)DataContext;
            basicScrollView = FindName("BasicScrollViewer") as ScrollViewer;
            advancedScrollView = FindName("AdvancedScrollViewer") as ScrollViewer;
        }

        public void TextBlockChanged(object sender, DataTransferEventArgs args)
        {
            basicScrollView.ScrollToEnd();
            advancedScrollView.ScrollToEnd();
        }
    }
}
