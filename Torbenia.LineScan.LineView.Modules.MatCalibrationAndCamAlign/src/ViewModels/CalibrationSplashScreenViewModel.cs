/*
 * Calibration splash screen that mirrors the hub's gRPC connection state and offers three exits.
 * It can open the calibration stepper, open the backup-and-restore stepper, or request a hub
 * firmware update through an event. The connection state comes from GrpcConnectionChangedEvent and
 * from the client at construction, and GRPCDisconnected is derived from the same field. Navigation
 * targets the same MainCalibrationRegion that the root view model controls.
 */
using Torbenia.LineScan.LineView.Core.Events;
using Torbenia.LineScan.LineView.Core;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Linq;
using Torbenia.G3Ls;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.ViewModels
{
    public class CalibrationSplashScreenViewModel : BindableBase, INavigationAware
    {
        IG3lsHubGrpcClients _grpcService;
        IEventAggregator _eventAggregator;
        private readonly IRegionManager _regionManager;

        private bool _grpcConnected;
        public bool GRPCConnected
        {
            get => _grpcConnected;
            set
            {
                SetProperty(ref _grpcConnected, value);
                // GRPCDisconnected has no field of its own, so its change must be announced
                // whenever the connected flag is set.
                RaisePropertyChanged(nameof(GRPCDisconnected));
            }

        }

        /// <summary>
        /// Exposes the client itself so the view can bind to its members directly.
        /// </summary>
        public IG3lsHubGrpcClients GrpcService
        {
            get { return _grpcService; }
        }

        public bool GRPCDisconnected { get { return !_grpcConnected; } }


        DelegateCommand _commandContinue;
        public DelegateCommand CommandContinue => _commandContinue ?? (_commandContinue = new DelegateCommand(HandleContinue));

        DelegateCommand _commandBackupAndRestoreCalibration;
        public DelegateCommand CommandBackupAndRestoreCalibration => _commandBackupAndRestoreCalibration ?? (_commandBackupAndRestoreCalibration = new DelegateCommand(HandleBackupAndRestoreCalibration));

        DelegateCommand _commandRequestUpdateHubFirmware;
        public DelegateCommand CommandRequestUpdateHubFirmware => _commandRequestUpdateHubFirmware ?? (_commandRequestUpdateHubFirmware = new DelegateCommand(RequestUpdateHubFirmware));


        public CalibrationSplashScreenViewModel( IRegionManager regionManager, IEventAggregator ea, IG3lsHubGrpcClients grpcService)
        {
            _regionManager = regionManager;
            _grpcService = grpcService;
            _eventAggregator = ea;
            _eventAggregator.GetEvent<GrpcConnectionChangedEvent>().Subscribe((connected) =>
            {
                GRPCConnected = connected;
            }); // subscribe to connect

            // Seeds the flag with the current state, because the event only reports later changes.
            GRPCConnected = _grpcService.Connected;

            Log.Record(Log.LineViewLogLevel.Notification, Log.LineViewLogCategory.Startup, $"Calibration Splash Screen View Module constructed");
        }


        private void HandleContinue()
        {
            // When disconnected, no tracking-mode request is sent, but the stepper still opens.
            if (_grpcService.Connected)
            {
                // TrackingMode.LineOfData is set before the stepper opens so the hub is in
                // calibration mode when steps begin.
                SetTrackingModeRequest request = new SetTrackingModeRequest();
                request.TrackingMode = TrackingMode.LineOfData;
                _grpcService.SetTrackingMode(request);
            }

            // Navigation follows in both branches, after the tracking-mode call when there is one.
            _regionManager.RequestNavigate("MainCalibrationRegion", "MainCalibrationStepperView");
        }
        private void HandleBackupAndRestoreCalibration() 
        {
            _regionManager.RequestNavigate("MainCalibrationRegion", "RestoreCalibrationStepperView");
        }
        private void RequestUpdateHubFirmware() 
        {
            // The event carries no payload. The update itself is left to whichever subscriber
            // handles it.
            _eventAggregator.GetEvent<RequestSwuUpdateEvent>().Publish();
        }

        // INavigationAware interface methods
        public void OnNavigatedTo(NavigationContext navigationContext)
        {

        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true; // Allow navigation to this view from the region
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }


    }
}
