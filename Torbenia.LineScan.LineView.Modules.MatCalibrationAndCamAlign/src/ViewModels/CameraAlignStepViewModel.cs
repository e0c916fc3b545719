/*
 * Builds a nested stepper that aligns one selected camera in five fixed steps: overview, tilt,
 * rotation, pan and tilt confirmation. Each step's content is a child view model created here with
 * the same event aggregator, gRPC client, camera selection, pre-calibration data and dimension
 * state, so all steps share that data. Continue and back requests arrive as events tagged with a
 * camera, and only the instance for that camera acts on them, through delegates its host must
 * assign. Finish hands control back to the outer calibration stepper, and CleanStep resets every
 * child.
 */
using MaterialDesignExtensions.Model;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Windows;
using Torbenia.LineScan.LineView.Core.Events;
using Torbenia.G3Ls;
using Torbenia.LineScan.LineView.Core;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.ViewModels
{
    class CameraAlignStepViewModel : BindableBase, IBaseStepViewModel
    {
        #region Fields
        private IEventAggregator _eventAggregator;
        private IG3lsHubGrpcClients _grpcService;
        private CameraSelection _camSelection;
        private PreCalibrationData _preCalibrationData;

        private Step _cameraOverviewStep, _tiltStep, _rotationStep, _panStep, _confirmStep;
        private CameraOverviewViewModel _singleCameraOverviewViewModel;
        private TiltAlignmentStepViewModel _singleCameraTiltStepViewModel;
        public RotationAlignmentStepViewModel _singleCameraRotationStepViewModel;
        private PanAlignmentStepViewModel _singleCameraPanStepViewModel;
        private ConfirmCameraTiltAlignmentStepViewModel _singleCameraConfirmCamerTiltAlignmentStepViewModel;

        private string _cameraStringSecondTitle = "Unknown Camera";

        #region Stepper and Actions

        /// <summary>
        /// These delegates are null until the host assigns them. The event handlers below call them
        /// without a null check, so they must be set before a matching continue or back event is
        /// published.
        /// </summary>
        public System.Action RequestContinueStepper { get; set; }
        public System.Action RequestBackStepper { get; set; }
        public System.Action<Step> PutStepperToLastStep {  get; set; }
        public System.Action ResetCalAndAlignStepper { get; set; }

        public CameraAlignStepViewModel(IEventAggregator ea, IG3lsHubGrpcClients grpcService, CameraSelection camSelection, PreCalibrationData preCalibration, ISimDimensionState state)
        {
            _eventAggregator = ea;
            _grpcService = grpcService;
            _camSelection = camSelection;
            _preCalibrationData = preCalibration;

            // Any selection not listed keeps "Unknown Camera" as the second-level title.
            switch (camSelection)
            {
                case CameraSelection.Camera1:
                    _cameraStringSecondTitle = "Camera 1";
                    break;
                case CameraSelection.Camera2:
                    _cameraStringSecondTitle = "Camera 2";
                    break;
                case CameraSelection.Camera3:
                    _cameraStringSecondTitle = "Camera 3";
                    break;
                case CameraSelection.Camera4:
                    _cameraStringSecondTitle = "Camera 4";
                    break;

            }

            _singleCameraOverviewViewModel = new CameraOverviewViewModel(ea, camSelection);
            _singleCameraTiltStepViewModel = new TiltAlignmentStepViewModel(ea, grpcService, _camSelection, _preCalibrationData, state);
            _singleCameraRotationStepViewModel = new RotationAlignmentStepViewModel(ea, grpcService, _camSelection,_preCalibrationData, state);
            _singleCameraPanStepViewModel = new PanAlignmentStepViewModel(ea, grpcService, _camSelection, _preCalibrationData, state);
            _singleCameraConfirmCamerTiltAlignmentStepViewModel = new ConfirmCameraTiltAlignmentStepViewModel(ea, grpcService, _camSelection, _preCalibrationData, state);

            // The first-level titles are constant expression-bodied properties, so reading them
            // here during construction gives their final text.
            _cameraOverviewStep = new Step { Header = new StepTitleHeader { FirstLevelTitle = CameraOverviewTitle, SecondLevelTitle = _cameraStringSecondTitle }, Content = _singleCameraOverviewViewModel };
            _tiltStep = new Step { Header = new StepTitleHeader { FirstLevelTitle = TiltAdjustmentTitle, SecondLevelTitle = _cameraStringSecondTitle }, Content = _singleCameraTiltStepViewModel };
            _rotationStep = new Step { Header = new StepTitleHeader { FirstLevelTitle = RotationTitle, SecondLevelTitle = _cameraStringSecondTitle }, Content = _singleCameraRotationStepViewModel };
            _panStep = new Step { Header = new StepTitleHeader { FirstLevelTitle = PanAlignmentTitle, SecondLevelTitle = _cameraStringSecondTitle }, Content = _singleCameraPanStepViewModel };
            _confirmStep = new Step { Header = new StepTitleHeader { FirstLevelTitle = ConfirmTiltTitle, SecondLevelTitle = _cameraStringSecondTitle }, Content = _singleCameraConfirmCamerTiltAlignmentStepViewModel };



            // Several instances, one per camera, can be subscribed at once. Comparing the event's
            // camera with _camSelection makes only the matching stepper move.
            _eventAggregator.GetEvent<SingleCameraAlignStepperContinueEvent>().Subscribe((cameraSelection) =>
            {
                if (cameraSelection == _camSelection) RequestContinueStepper();
            });
            _eventAggregator.GetEvent<SingleCameraAlignStepperBackEvent>().Subscribe((cameraSelection) =>
            {
                if (cameraSelection == _camSelection) RequestBackStepper();
            });

            Log.Record(Log.LineViewLogLevel.Notification, Log.LineViewLogCategory.Startup, $"Mat Calibration and Cam Align Module constructed");
        }

        #endregion
        #region Property Declarations
        public CameraOverviewViewModel SingleCameraOverviewViewModel { get => _singleCameraOverviewViewModel;  }
        public TiltAlignmentStepViewModel SingleCameraTiltStepViewModel { get => _singleCameraTiltStepViewModel; }
        public RotationAlignmentStepViewModel SingleCameraRotationStepViewModel { get => _singleCameraRotationStepViewModel; }
        public PanAlignmentStepViewModel SingleCameraPanStepViewModel { get => _singleCameraPanStepViewModel; }
        public ConfirmCameraTiltAlignmentStepViewModel SingleCameraConfirmCamerTiltAlignmentStepViewModel { get => _singleCameraConfirmCamerTiltAlignmentStepViewModel; }
        public string CameraOverviewTitle => "Camera Overview";
        public string TiltAdjustmentTitle => "Tilt Alignment";
        public string RotationTitle => "Rotation Alignment";
        public string PanAlignmentTitle => "Pan Alignment";
        public string ConfirmTiltTitle => "Confirm Tilt";

        /// <summary>
        /// A new list is built on each read, and its order is the order in which the stepper shows
        /// the steps.
        /// </summary>
        public IEnumerable<IStep> Steps => new List<IStep>
            {
                _cameraOverviewStep,
                _tiltStep,
                _rotationStep,
                _panStep,
                _confirmStep
            };

        #endregion
        #region Interface Methods
        public void StepEntered()
        {
            _singleCameraOverviewViewModel.StepEntered();
        }

        /// <summary>
        /// Unlike StepEntered, this also moves the stepper straight to the confirm step, using the
        /// delegate the host supplied.
        /// </summary>
        public void StepEnteredFromBeginning()
        {
            _singleCameraOverviewViewModel.StepEntered();
            // Jump straight to the Confirm step
            PutStepperToLastStep(_confirmStep);
        } 

        public void StepExited()
        {

        }

        /// <summary>
        /// Exits the pan child explicitly, then publishes the overview continue event so the outer
        /// stepper moves past this camera.
        /// </summary>
        public void Finish()
        {
            _singleCameraPanStepViewModel.StepExited();
            _eventAggregator.GetEvent<CalAndAlignOverviewStepperContinueEvent>().Publish();
        }

        /// <summary>
        /// Resets all five children, in step order.
        /// </summary>
        public void CleanStep()
        {
            _singleCameraOverviewViewModel.CleanStep();
            _singleCameraTiltStepViewModel.CleanStep();
            _singleCameraRotationStepViewModel.CleanStep();
            _singleCameraPanStepViewModel.CleanStep();
            _singleCameraConfirmCamerTiltAlignmentStepViewModel.CleanStep();
        }
    }
    #endregion
    #endregion
}
