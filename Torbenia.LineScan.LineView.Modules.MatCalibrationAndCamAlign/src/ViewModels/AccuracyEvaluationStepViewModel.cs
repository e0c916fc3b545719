/*
 * Backs the accuracy-evaluation step of the calibration stepper, where entering the step drives a
 * shared tracking grid into a fresh full-screen test run. StepEntered sets two grid flags and then
 * executes the grid's restart, start and full-screen commands in that order, while StepExited only
 * clears the visibility flag. Continue and Back publish overview-stepper events for whatever
 * coordinates the steps, and Exit navigates the main calibration region back to the splash screen.
 * GRPCConnected mirrors the hub connection for bindings and is kept current by an event
 * subscription.
 */
using System;
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.Events;
using Torbenia.LineScan.LineView.Core.ViewModels;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using static Torbenia.LineScan.LineView.Core.Log;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.ViewModels
{
    public class AccuracyEvaluationStepViewModel : BindableBase, IBaseStepViewModel
    {
        private IG3lsHubGrpcClients _grpcService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IRegionManager _regionManager;

        public TrackingGridViewModel TrackingGridViewModel { get; }

        private bool pageVisible = false;

        private bool _grpcConnected;

        private readonly Func<string> _incompleteCalibrationBackupDirString;

        private DelegateCommand _commandContinueOverviewStepper;
        /// <summary>
        /// The command is created on first read and then cached, so every binding that reads this
        /// property gets the same DelegateCommand instance.
        /// </summary>
        public DelegateCommand CommandContinueOverviewStepper
        {
            get { return _commandContinueOverviewStepper ?? (_commandContinueOverviewStepper = new DelegateCommand(ContinueOverviewStepper)); }
        }

        private DelegateCommand _commandBackOverviewStepper;
        public DelegateCommand CommandBackOverviewStepper
        {
            get { return _commandBackOverviewStepper ?? (_commandBackOverviewStepper = new DelegateCommand(BackOverviewStepper)); }
        }

        private DelegateCommand _commandExitCalibrationStepper;
        public DelegateCommand CommandExitCalibrationStepper
        {
            get { return _commandExitCalibrationStepper ?? (_commandExitCalibrationStepper = new DelegateCommand(ExitCalibrationStepper)); }
        }

        public bool GRPCConnected
        {
            get { return _grpcConnected; }
            set { SetProperty(ref _grpcConnected, value); }
        }

        public AccuracyEvaluationStepViewModel(IRegionManager regionManager, IEventAggregator ea, IG3lsHubGrpcClients grpcService, TrackingGridViewModel trackingGridViewModel, Func<string> incompleteCalibrationBackupDirString)
        {
            _regionManager = regionManager;
            _grpcService = grpcService;
            _eventAggregator = ea;
            _incompleteCalibrationBackupDirString = incompleteCalibrationBackupDirString;

            TrackingGridViewModel = trackingGridViewModel;

            // The subscription is made before GRPCConnected is seeded from the client, so the flag
            // starts at the current connection state and then follows every
            // GrpcConnectionChangedEvent.
            _eventAggregator.GetEvent<GrpcConnectionChangedEvent>().Subscribe(connected => { this.GRPCConnected = connected; });
            GRPCConnected = _grpcService.Connected;

            Log.Record(LineViewLogLevel.Information, LineViewLogCategory.General, "Accuracy Evaluation View Module constructed");
        }

        private void ContinueOverviewStepper()
        {
            _eventAggregator.GetEvent<CalAndAlignOverviewStepperContinueEvent>().Publish();
        }

        private void BackOverviewStepper()
        {
            _eventAggregator.GetEvent<CalAndAlignOverviewStepperBackEvent>().Publish();
        }

        private void ExitCalibrationStepper()
        {
            // This replaces the content of MainCalibrationRegion with the CalibrationSplashScreen
            // view instead of publishing a stepper event.
            _regionManager.RequestNavigate("MainCalibrationRegion", "CalibrationSplashScreen");
        }

        public void StepEntered()
        {
            pageVisible = true;

            // Both grid flags are set before any command runs, so they already hold when the
            // restart, start and full-screen commands execute, and the restart always runs before
            // the start.
            TrackingGridViewModel.IsCurrentCalibrationValid = true;
            TrackingGridViewModel.IsInEventViewer = false;
            TrackingGridViewModel.RestartTestCommand.Execute();
            TrackingGridViewModel.StartTestCommand.Execute();
            TrackingGridViewModel.EnterFullScreenCommand.Execute();
        }

        public void StepExited()
        {
            pageVisible = false;
        }

        public void CleanStep()
        {
            return;
        }
    }
}
