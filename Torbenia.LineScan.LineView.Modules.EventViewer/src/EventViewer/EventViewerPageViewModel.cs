/*
 * Backs the event viewer page with a shared tracking grid view model and the hub client. Prism
 * calls OnNavigatedTo each time the page is shown. It copies the hub's calibration validity into
 * the grid model, marks the grid as being in the event viewer, and warns when a connected hub has
 * no valid calibration. IsNavigationTarget returns true, so Prism reuses the existing page
 * instance.
 */
using System.Windows;
using Prism.Events;
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.ViewModels;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;

namespace Torbenia.LineScan.LineView.Modules.EventViewer
{
    public class EventViewerPageViewModel : BindableBase, INavigationAware
    {
        private IG3lsHubGrpcClients _grpcService;
        private IEventAggregator _eventAggregator;

        private readonly IContainerProvider _containerProvider;

        public TrackingGridViewModel TrackingGridViewModel
        {
            get;
        }

        
        public EventViewerPageViewModel(IEventAggregator ea, IG3lsHubGrpcClients grpcService, TrackingGridViewModel trackingGridViewModel)
        {
            _eventAggregator = ea;
            _grpcService = grpcService;
            TrackingGridViewModel = trackingGridViewModel;

            Log.Record(Log.LineViewLogLevel.Trace, Log.LineViewLogCategory.UI, "EventViewer Module constructed");
        }

        void INavigationAware.OnNavigatedTo(NavigationContext navigationContext)
        {
            Log.Record(Log.LineViewLogLevel.Trace, Log.LineViewLogCategory.UI, "Navigated to Event Viewer");

            // This is refreshed on every navigation, so the grid sees the hub's current
            // calibration state rather than the state at construction.
            TrackingGridViewModel.IsCurrentCalibrationValid = _grpcService.CurrentCalibrationValid;
            TrackingGridViewModel.IsInEventViewer = true;

            // Because Connected is required, no warning appears while the hub is disconnected,
            // whatever the calibration flag says.
            if (_grpcService.Connected && (!_grpcService.CurrentCalibrationValid))
            {
                MessageBox.Show("Hub does not have a valid calibration - please run calibration before attempting to use Event Viewer", "No Calibration Found", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        void INavigationAware.OnNavigatedFrom(NavigationContext navigationContext)
        {
            Log.Record(Log.LineViewLogLevel.Trace, Log.LineViewLogCategory.UI, "Navigated from Event Viewer");
        }
    }
}
