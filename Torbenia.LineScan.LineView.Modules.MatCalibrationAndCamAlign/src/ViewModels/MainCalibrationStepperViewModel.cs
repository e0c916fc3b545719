/*
 * Runs a multi-step wizard for calibration and camera alignment, and acts as a Prism navigation
 * target. The constructor fetches pre-calibration data from the hub when connected and builds one
 * view model per step. It links the steps through shared dimension state and through callbacks
 * that carry calibration data from the image input step to the accuracy and confirmation steps.
 * Event aggregator messages and the tracking grid's completion event drive moving forward, moving
 * back, resetting and leaving the wizard. When accuracy evaluation fails or the user exits, the
 * previous calibration is written back to the hub and to the ini file, and the incomplete backup
 * folder is renamed or deleted.
 */
using Torbenia.G3Ls;
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.Events;
using Torbenia.LineScan.LineView.Core.Services;
using Torbenia.LineScan.LineView.Core.ViewModels;
using MaterialDesignExtensions.Controls;
using MaterialDesignExtensions.Model;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.ViewModels
{
    /// <summary>
    /// Owns every step view model for the wizard's lifetime and holds the calibration values that
    /// pass between the steps.
    /// </summary>
    class MainCalibrationStepperViewModel : BindableBase, INavigationAware
    {
        /// <summary>
        /// Used to subscribe to wizard events in the constructor and to publish full-screen and
        /// exit requests.
        /// </summary>
        private IEventAggregator _eventAggregator;

        /// <summary>
        /// Hub client; its Connected flag gates the pre-calibration fetch in the constructor and
        /// the work done in OnNavigatedTo.
        /// </summary>
        private IG3lsHubGrpcClients _grpcService;

        /// <summary>
        /// Must be assigned before a continue event or a successful accuracy evaluation arrives, as
        /// both invoke it directly.
        /// </summary>
        public Action RequestContinueStepper { get; set; }

        /// <summary>
        /// Invoked for every back event, so it must be assigned before the first one is published.
        /// </summary>
        public Action RequestBackStepper { get; set; }

        /// <summary>
        /// Invoked when the hub connection is reported lost, to return the wizard to its start.
        /// </summary>
        public Action ResetCalAndAlignStepper { get; set; }

        /// <summary>
        /// Starts as an empty instance so the steps always receive an object, and is replaced by
        /// the hub's data when connected at construction or on reconnect. Steps keep the instance
        /// they got at construction; later data reaches them through the published event.
        /// </summary>
        PreCalibrationData preCalData;

        // Tracking Parameters
        private double _trackingWidth, _trackingHeight;

        /// <summary>
        /// Both values are filled only through callbacks from the image input step. Until that step
        /// reports them, RevertCalibration has nothing to restore and leaves the hub alone.
        /// </summary>
        private CalibrationData existingCalibrationData, proposedCalibrationData;
        /// <summary>
        /// Set by the image input step's callback and read by the confirmation step through a
        /// lambda, so the confirmation step sees the value current when it asks.
        /// </summary>
        private bool isUsingAnyCameraReplacement = false;
        /// <summary>
        /// Path of the backup folder for the calibration in progress, as reported by the image
        /// input step. The accuracy and confirmation steps read it through lambdas, and
        /// RenameIncompleteCalibration rewrites it after moving the folder, so later readers get
        /// the new path.
        /// </summary>
        private string incompleteCalibrationBackupDirString;

        #region Step ViewModels
        private BoothInputStepViewModel _boothInputStepViewModel;
        public BoothInputStepViewModel BoothInputStepViewModel { get { return _boothInputStepViewModel; } }
        /// <summary>
        /// One dimension state object shared by the booth input, camera align and image input
        /// steps, so values entered in one step are seen by the others; OnNavigatedFrom zeroes it.
        /// </summary>
        private readonly ISimDimensionState _state;
        private LayoutMatStepViewModel _plane1LayoutMatStepViewModel;
        public LayoutMatStepViewModel plane1LayoutMatStepViewModel { get { return _plane1LayoutMatStepViewModel; } }
        private CameraAlignStepViewModel _camera1AlignStepViewModel;
        public CameraAlignStepViewModel Camera1AlignStepViewModel { get { return _camera1AlignStepViewModel; } }
        private CameraAlignStepViewModel _camera2AlignStepViewModel;
        public CameraAlignStepViewModel Camera2AlignStepViewModel { get { return _camera2AlignStepViewModel; } }
        private CameraAlignStepViewModel _camera3AlignStepViewModel;
        public CameraAlignStepViewModel Camera3AlignStepViewModel { get { return _camera3AlignStepViewModel; } }
        private CameraAlignStepViewModel _camera4AlignStepViewModel;
        public CameraAlignStepViewModel Camera4AlignStepViewModel { get { return _camera4AlignStepViewModel; } }
        private LayoutMatStepViewModel _plane2LayoutMatStepViewModel;
        public LayoutMatStepViewModel plane2LayoutMatStepViewModel { get { return _plane2LayoutMatStepViewModel; } }
        /// <summary>
        /// Injected grid whose AccuracyEvaluationComplete event decides whether the wizard
        /// continues or reverts.
        /// </summary>
        public TrackingGridViewModel TrackingGridViewModel { get; }
        private ProjectorAlignmentStepViewModel _projectorAlignmentStepViewModel;
        public ProjectorAlignmentStepViewModel ProjectorAlignmentStepViewModel
        { get { return _projectorAlignmentStepViewModel; } }
        private InputAndVerificationStepViewModel _inputAndVerificationStepViewModel;
        public InputAndVerificationStepViewModel InputAndVerificationStepViewModel
        { get { return _inputAndVerificationStepViewModel; } }
        private AccuracyEvaluationStepViewModel _accuracyEvaluationStepViewModel;
        public AccuracyEvaluationStepViewModel AccuracyEvaluationStepViewModel
        { get { return _accuracyEvaluationStepViewModel; } }
        private ConfirmationStepViewModel _confirmationStepViewModel;
        public ConfirmationStepViewModel ConfirmationStepViewModel
        { get { return _confirmationStepViewModel; } }
        #endregion

        #region Binding Properties
        private bool _accuracyEvaluationActive = false;
        /// <summary>
        /// True while the accuracy evaluation step is the active step; ActiveStepChanged keeps it
        /// current.
        /// </summary>
        public bool AccuracyEvaluationActive
        {
            get { return _accuracyEvaluationActive; }
            set { 
                SetProperty(ref _accuracyEvaluationActive, value);
                // SetProperty raises a change only for this property, so the inverse property is
                // raised by hand to keep bindings to it in step.
                RaisePropertyChanged(nameof(AccuracyEvaluationInactive));
            }
        }
        public bool AccuracyEvaluationInactive
        {
            get { return !AccuracyEvaluationActive; }
        }

        /// <summary>
        /// Header texts for the stepper. LayoutMatTitle serves both layout steps, which differ only
        /// by their second-level title.
        /// </summary>
        public string BoothInputTitle { get { return "Booth Input"; } }
        public string LayoutMatTitle { get { return "Layout Tape"; } }
        public string Camera1AlignTitle { get { return "Cam 1"; } }
        public string Camera2AlignTitle { get { return "Cam 2"; } }
        public string Camera3AlignTitle { get { return "Cam 3"; } }
        public string Camera4AlignTitle { get { return "Cam 4"; } }
        public string ProjectorAlignmentTitle { get { return "Align Projector"; } }
        public string InputAndValidationTitle { get { return "Image Input"; } }
        public string AccuracyEvaluationTitle { get { return "Accuracy Eval"; } }
        public string FinalConfirmation { get { return "Confirmation"; } }

        #region Commands
        private DelegateCommand _commandExitCalibration;
        /// <summary>
        /// Created on first access and reused afterwards, so every binding gets the same command
        /// instance.
        /// </summary>
        public DelegateCommand CommandExitCalibration
        {
            get
            {
                return _commandExitCalibration ??
                    (_commandExitCalibration = new DelegateCommand(ExitCalibration));
            }
        }

        /// <summary>
        /// Builds a new list of eleven Step objects on each read, but each one wraps the same step
        /// view model created in the constructor. The list order is plane 1 layout, booth input,
        /// cameras 1 and 2, plane 2 layout, cameras 3 and 4, projector, image input, accuracy
        /// evaluation, confirmation.
        /// </summary>
        public IEnumerable<IStep> Steps
        {
            get
            {
                return new List<IStep> {
                    new Step {Header = new StepTitleHeader() {
                                        FirstLevelTitle = LayoutMatTitle,
                                        SecondLevelTitle = "Plane 1"},
                        Content = _plane1LayoutMatStepViewModel},
                    new Step { Header = new StepTitleHeader() {
                                        FirstLevelTitle = BoothInputTitle},
                                        Content = _boothInputStepViewModel,},
                    new Step { Header = new StepTitleHeader() {
                                        FirstLevelTitle = Camera1AlignTitle},
                                        Content = _camera1AlignStepViewModel,},
                    new Step { Header = new StepTitleHeader() {
                                        FirstLevelTitle = Camera2AlignTitle},
                                        Content = _camera2AlignStepViewModel},
                    new Step {Header = new StepTitleHeader() {
                                        FirstLevelTitle = LayoutMatTitle,
                                        SecondLevelTitle = "Plane 2"},
                        Content = _plane2LayoutMatStepViewModel},
                    new Step { Header = new StepTitleHeader() {
                                        FirstLevelTitle = Camera3AlignTitle},
                                        Content = _camera3AlignStepViewModel},
                    new Step { Header = new StepTitleHeader() {
                                        FirstLevelTitle = Camera4AlignTitle},
                                        Content = _camera4AlignStepViewModel},
                    new Step { Header = new StepTitleHeader() {
                                        FirstLevelTitle = ProjectorAlignmentTitle},
                                        Content = _projectorAlignmentStepViewModel},
                    new Step { Header = new StepTitleHeader() {
                                        FirstLevelTitle = InputAndValidationTitle},
                                        Content = _inputAndVerificationStepViewModel},
                    new Step { Header = new StepTitleHeader() {
                                        FirstLevelTitle = AccuracyEvaluationTitle},
                                        Content = _accuracyEvaluationStepViewModel},
                    new Step { Header = new StepTitleHeader() {
                                        FirstLevelTitle = FinalConfirmation},
                                        Content = _confirmationStepViewModel}
                };
            }
        }
        #endregion
        #endregion

        #region Constructor
        /// <summary>
        /// The hub is queried before any step is built. With a connection, the layout, camera and
        /// image input steps start with the hub's pre-calibration data; without one they get the
        /// empty default.
        /// </summary>
        public MainCalibrationStepperViewModel(IRegionManager regionManager, IEventAggregator ea, IG3lsHubGrpcClients grpcService, AwsService awsService, TrackingGridViewModel trackingGridViewModel)
        {
            _eventAggregator = ea;

            _grpcService = grpcService;

            TrackingGridViewModel = trackingGridViewModel;
            // Subscribed before any step exists; results are handled in
            // OnAccuracyEvaluationResultReceived.
            TrackingGridViewModel.AccuracyEvaluationComplete += OnAccuracyEvaluationResultReceived;

            _state = new SimDimensionState();

            preCalData = new PreCalibrationData();

            if (_grpcService.Connected)
            {
                var request = new RetrievePreCalibrationDataRequest();
                var reply = _grpcService.HubInterface.RetrievePreCalibrationData(request);
                preCalData = reply.PreCalibrationData;
            }

            _boothInputStepViewModel = new BoothInputStepViewModel(regionManager, ea, _state);
            _plane1LayoutMatStepViewModel = new LayoutMatStepViewModel(regionManager, ea, grpcService, G3LSLineViewEnums.G3lsPlane.PLANE_1, preCalData);
            _camera1AlignStepViewModel = new CameraAlignStepViewModel(ea, grpcService, CameraSelection.Camera1, preCalData, _state);
            _camera2AlignStepViewModel = new CameraAlignStepViewModel(ea, grpcService, CameraSelection.Camera2, preCalData, _state);
            _plane2LayoutMatStepViewModel = new LayoutMatStepViewModel(regionManager, ea, grpcService, G3LSLineViewEnums.G3lsPlane.PLANE_2, preCalData);
            _camera3AlignStepViewModel = new CameraAlignStepViewModel(ea, grpcService, CameraSelection.Camera3, preCalData, _state);
            _camera4AlignStepViewModel = new CameraAlignStepViewModel(ea, grpcService, CameraSelection.Camera4, preCalData, _state);
            _projectorAlignmentStepViewModel = new ProjectorAlignmentStepViewModel(ea, grpcService);
            // The four callbacks let the image input step write straight into this view model's
            // fields. The lambdas given to the accuracy and confirmation steps read those fields
            // at call time, so they see what the image input step reported last, not the values
            // held at construction.
            _inputAndVerificationStepViewModel = new InputAndVerificationStepViewModel(ea, grpcService, awsService, preCalData, _state, 
                (existingCalData) => existingCalibrationData = existingCalData, 
                (proposedCalData) => proposedCalibrationData = proposedCalData,
                (incompleteCalBackupDirStr) => incompleteCalibrationBackupDirString = incompleteCalBackupDirStr,
                (isUsingAnyCamReplacement) => isUsingAnyCameraReplacement = isUsingAnyCamReplacement);

            _accuracyEvaluationStepViewModel = new AccuracyEvaluationStepViewModel(regionManager, ea, grpcService, 
                trackingGridViewModel, 
                () => incompleteCalibrationBackupDirString);

            _confirmationStepViewModel = new ConfirmationStepViewModel(regionManager, ea, awsService, grpcService, 
                () => proposedCalibrationData,
                () => isUsingAnyCameraReplacement,
                () => incompleteCalibrationBackupDirString);

            // Continue and back events from any publisher are forwarded to the Action properties.
            _eventAggregator.GetEvent<CalAndAlignOverviewStepperContinueEvent>().Subscribe(() => { RequestContinueStepper(); });
            _eventAggregator.GetEvent<CalAndAlignOverviewStepperBackEvent>().Subscribe(() => { RequestBackStepper(); });

            // On reconnect the pre-calibration data is fetched again and published to the steps;
            // on disconnect the whole wizard is reset.
            _eventAggregator.GetEvent<GrpcConnectionChangedEvent>().Subscribe((connected) =>
            {
                if (connected)
                {
                    var request = new RetrievePreCalibrationDataRequest();
                    var reply = _grpcService.HubInterface.RetrievePreCalibrationData(request);
					// The field is refreshed too, so CheckForPreCalibration tests the hub's current data.
					preCalData = reply.PreCalibrationData;
                    _eventAggregator.GetEvent<NewPreCalibrationDataReadyForSteps>().Publish(preCalData);
                }
                else
                {
                    ResetCalAndAlignStepper();
                }
            });

            Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.System, $"Mat Calibration and Cam Align Module constructed");
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Leaves full screen before acting on the result, so the normal layout returns whatever
        /// the outcome. Success moves to the next step. Failure and any unlisted status take the
        /// same path: revert, mark the backup folder as failed, call UpdateCalibrationMismatch and
        /// return to the calibration root.
        /// </summary>
        private void OnAccuracyEvaluationResultReceived(object sender, TrackingGridViewModel.AccuracyEvaluationCompletionStatus accuracyEvaluationStatus)
        {
            TrackingGridViewModel.PlotFullScreen = false;
            _eventAggregator.GetEvent<FullScreenRequestEvent>().Publish(false); // revert back to normal screen size

            switch (accuracyEvaluationStatus)
            {
                case TrackingGridViewModel.AccuracyEvaluationCompletionStatus.SUCCESS:
                    Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.System, "Accuracy Evaluation: Passed");
                    RequestContinueStepper();
                    break;
                case TrackingGridViewModel.AccuracyEvaluationCompletionStatus.FAIL:
                    Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.System, "Accuracy Evaluation: Failed or Aborted");
                    MessageBox.Show($"Calibration Aborted\r\nReverted Calibration on Hub", "Calibration Aborted", MessageBoxButton.OK, MessageBoxImage.Hand);

                    // The hub and ini file are restored first; then the backup folder is renamed,
                    // e.g. a path ending in Cal_INCOMPLETE becomes one ending in Cal_FAILED.
                    RevertCalibration();
                    RenameIncompleteCalibration("_FAILED");

                    _grpcService.UpdateCalibrationMismatch();

                    _eventAggregator.GetEvent<ExitToRootCalibration>().Publish();
                    break;
                default:
                    Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.System, "Accuracy Evaluation Status Unknown");
                    MessageBox.Show($"Accuracy Evaluation Status Unknown", "Accuracy Evaluation Status Unknown", MessageBoxButton.OK, MessageBoxImage.Asterisk);

                    RevertCalibration();
                    RenameIncompleteCalibration("_FAILED");

                    _grpcService.UpdateCalibrationMismatch();

                    _eventAggregator.GetEvent<ExitToRootCalibration>().Publish();
                    break;
            }
        }

        /// <summary>
        /// Does nothing until the image input step has reported the existing calibration, or after
        /// OnNavigatedFrom has cleared it. Otherwise it sends that data to the hub, calls
        /// UpdateCalibrationData on the client, and writes the same data to the ini file, so hub
        /// and local file hold the same calibration.
        /// </summary>
        private void RevertCalibration()
        {
            if (existingCalibrationData == null)
                return;

            var request = new SetSystemCalibrationRequest { CalibrationData = existingCalibrationData };
            _grpcService.HubInterface.SetSystemCalibration(request);
            _grpcService.UpdateCalibrationData();

            G3LSCalibration.SaveCalToIniFile(existingCalibrationData, _eventAggregator);

            Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.System, $"Mat Calibration and Cam Align Module reverted calibration data to existing calibration");
        }

        /// <summary>
        /// Replace works on the whole path string, so every occurrence of _INCOMPLETE is swapped,
        /// e.g. ...\Cal_INCOMPLETE with _FAILED gives ...\Cal_FAILED. The field is updated after
        /// the move so later readers find the folder. Directory.Exists returns false for a null or
        /// missing path, and the user then gets a warning instead.
        /// </summary>
        private void RenameIncompleteCalibration(string renameString)
        {
            if (Directory.Exists(incompleteCalibrationBackupDirString))
            {
                var newPath = incompleteCalibrationBackupDirString.Replace("_INCOMPLETE", renameString);
                Directory.Move(incompleteCalibrationBackupDirString, newPath);
                incompleteCalibrationBackupDirString = newPath;
            }
            else
            {
                Log.Record(Log.LineViewLogLevel.WARNING, Log.LineViewLogCategory.System, $"RenameIncompleteCalibration(): Cannot find folder {incompleteCalibrationBackupDirString}");

                MessageBox.Show($"Cannot find folder\n{incompleteCalibrationBackupDirString}", "Accuracy Evaluation", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Deletes the backup folder and all its contents; a null or missing path is skipped
        /// without a message. The exit path uses this, while the failure path renames the folder
        /// instead.
        /// </summary>
        private void RemoveIncompleteCalibration()
        {
            if (Directory.Exists(incompleteCalibrationBackupDirString))
            {
                Directory.Delete(incompleteCalibrationBackupDirString, true);
            }
        }
        /// <summary>
        /// Each arrival puts the hub in normal tracking mode and warns if no pre-calibration is
        /// present; while disconnected nothing happens.
        /// </summary>
        void INavigationAware.OnNavigatedTo(NavigationContext navigationContext)
        {
            Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.System, $"Navigated to Mat Calibration & Camera Align");

            if (_grpcService.Connected)
            {
                var trackingModeRequest = new SetTrackingModeRequest { TrackingMode = TrackingMode.NormalTracking };
                _grpcService.SetTrackingMode(trackingModeRequest);

                CheckForPreCalibration();
            }
        }

        /// <summary>
        /// Returning true lets Prism reuse this instance for each navigation to the view. The step
        /// view models and their state therefore persist across visits and are reset only in
        /// OnNavigatedFrom.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Zeroes the shared dimensions and forgets the existing calibration, so RevertCalibration
        /// does nothing until the image input step reports it again. Then each listed step is asked
        /// to clean itself.
        /// </summary>
        void INavigationAware.OnNavigatedFrom(NavigationContext navigationContext)
        {
            Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.System, $"Navigated from Mat Calibration & Camera Align");

            _state.BoothWidth = 0;
            _state.BoothHeight = 0;
            _state.GimbalRecessDepth = 0;
            _state.P1P2Distance = 0;
            _state.P2P3Distance = 0;
            existingCalibrationData = null;

            _boothInputStepViewModel.CleanStep();
            _plane1LayoutMatStepViewModel.CleanStep();
            _camera1AlignStepViewModel.CleanStep();
            _camera2AlignStepViewModel.CleanStep();
            _plane2LayoutMatStepViewModel.CleanStep();
            _camera3AlignStepViewModel.CleanStep();
            _camera4AlignStepViewModel.CleanStep();
            _projectorAlignmentStepViewModel.CleanStep();
            _inputAndVerificationStepViewModel.CleanStep();
            _accuracyEvaluationStepViewModel.CleanStep();
        }

        /// <summary>
        /// Compares references, not types, so only the four camera align instances built in the
        /// constructor match.
        /// </summary>
        internal bool IsPreviousStepCameraAlign(IBaseStepViewModel stepViewModel)
        {
            return stepViewModel == _camera1AlignStepViewModel || 
            stepViewModel == _camera2AlignStepViewModel || 
            stepViewModel == _camera3AlignStepViewModel || 
            stepViewModel == _camera4AlignStepViewModel;
        }

        public void CheckForPreCalibration()
        {
            // Null here means the hub reply carried no pre-calibration data. Until a hub has
            // connected the field keeps the empty default, so this test does not fire.
            if ((preCalData is null))
            {
                // Only shows a message; this method neither stops navigation nor changes any
                // state.
                MessageBox.Show($"No pre-calibration was found on hub. Please assure a pre-calibration is " +
                    $"loaded onto the hub then re-launch this tool.", "No Pre Calibration Found on Hub", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        #region Active step handling
        /// <summary>
        /// Compares the content's exact type, so only the accuracy evaluation step turns the flag
        /// on, and every other step turns it off.
        /// </summary>
        public void ActiveStepChanged(ActiveStepChangedEventArgs args)
        {
            Console.WriteLine($"Active step changed: {args.Step.Content.GetType()}");

            if (args.Step.Content.GetType() == typeof(AccuracyEvaluationStepViewModel))
            {
                AccuracyEvaluationActive = true;
            }
            else
            {
                AccuracyEvaluationActive = false;
            }
        }

        #endregion

        /// <summary>
        /// Nothing happens unless the user answers Yes. Unlike the failure path, the backup folder
        /// is deleted rather than renamed, and full screen is left before returning to the
        /// calibration root. The closing message appears after the exit event has been published.
        /// </summary>
        private void ExitCalibration()
        {
            if(MessageBox.Show($"Exiting now will discard your calibration and revert to the previous calibration - do you want to exit?", "Confirm Abandon Calibration", MessageBoxButton.YesNo, MessageBoxImage.Exclamation).Equals(MessageBoxResult.Yes))
            {
                RevertCalibration();
                RemoveIncompleteCalibration();
                _grpcService.UpdateCalibrationMismatch();

                _eventAggregator.GetEvent<FullScreenRequestEvent>().Publish(false);
                _eventAggregator.GetEvent<ExitToRootCalibration>().Publish();

                MessageBox.Show($"Calibration discarded, reverting back to previous calibration", "Calibration Reverted", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }
        #endregion
    }
}
