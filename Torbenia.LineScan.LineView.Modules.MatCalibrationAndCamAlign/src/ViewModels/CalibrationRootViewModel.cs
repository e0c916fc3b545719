/*
 * Hosts the calibration region and sends it back to the splash screen in three cases: when this
 * view is navigated to, when the gRPC connection drops, or when an ExitToRootCalibration event is
 * published. The connection state is read into GRPCConnected once, at construction. The
 * subscriptions react only to a lost connection and to the exit request.
 */
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.Events;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Linq;
using System.Windows;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.ViewModels
{
    public class CalibrationRootViewModel : BindableBase, INavigationAware
    {
        IG3lsHubGrpcClients _grpcService;
        IEventAggregator _eventAggregator;
        private readonly IRegionManager _regionManager;



        private bool _grpcConnected;
        public bool GRPCConnected
        {
            get => _grpcConnected;
            set => SetProperty(ref _grpcConnected, value);
        }

        public CalibrationRootViewModel(IRegionManager regionManager, IEventAggregator ea, IG3lsHubGrpcClients grpcService)
        {
            _regionManager = regionManager;
            _grpcService = grpcService;
            _eventAggregator = ea;


            GRPCConnected = _grpcService.Connected;

            // Prism runs these handlers on the publishing thread by default, so navigation is
            // marshalled onto the WPF dispatcher before the region is touched.
            _eventAggregator.GetEvent<GrpcConnectionChangedEvent>().Subscribe((connected) =>
            {
                // A reconnection (true) is ignored here.
                if (!connected)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ShowSplashScreen();
                    });
                }
            }); // subscribe to disconnect

            _eventAggregator.GetEvent<ExitToRootCalibration>().Subscribe(() =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ShowSplashScreen();
                });
            });

            Log.Record(Log.LineViewLogLevel.Notification, Log.LineViewLogCategory.Startup, $"Calibration Splash Screen View Module constructed");
        }

        // INavigationAware interface methods
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            ShowSplashScreen();
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true; // Allow navigation to this view from the region
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        private void ShowSplashScreen()
        {
            // The region and view names must match the names registered with the region manager,
            // or the request does nothing visible.
            _regionManager.RequestNavigate("MainCalibrationRegion", "CalibrationSplashScreen");
        }


    }
}
