using System;

using Prism.Mvvm;
using Prism.Regions;
using Prism.Commands;
using Prism.Events;

using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.Events;
using static Torbenia.LineScan.LineView.Core.Log;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.ViewModels
{
    /// <summary>
    /// These classes define the view model that data-links the Projector Alignment Step of the Line View state machine
    /// which shows the instructions for aligning the projector.
    /// </summary>
    /// <remarks>
    /// The following classes operate according to the MVVM pattern.
    /// </remarks>

    #region ====== Projector Alignment Step View Model ======


   public class ProjectorAlignmentStepViewModel : BindableBase, IBaseStepViewModel
    {

        #region Data Properties

        private bool _isStepFullScreen;
        /// <summary>
        /// Setting this always raises the change notification for IsStepNotFullScreen too, because
        /// that property is derived and has no setter of its own to raise it.
        /// </summary>
        public bool IsStepFullScreen
        {
            get
            {
                return _isStepFullScreen;
            }
            set
            {
                SetProperty(ref _isStepFullScreen, value);
                RaisePropertyChanged(nameof(IsStepNotFullScreen));
            }
        }

        public bool IsStepNotFullScreen
        {
            get
            {
                return !_isStepFullScreen;
            }
        }

        /// <summary>
        /// Accessor for testing connection to the G3LS gRPC host
        /// </summary>
        private bool _grpcConnected;
        public bool GRPCConnected
        {
            get
            {
                return _grpcConnected;
            }
            set
            {
                SetProperty(ref _grpcConnected, value);
            }
        }

        private string _projectorAlignmentInstructions = "";
        public string ProjectorAlignmentInstructions
        {
            get
            {
                return _projectorAlignmentInstructions;
            }
            set
            {
                SetProperty(ref _projectorAlignmentInstructions, value);
            }
        }

        #endregion

        #region Delegate Commands

        private DelegateCommand _requestEnterFullScreenCommand;
        public DelegateCommand RequestEnterFullScreenCommand =>
            _requestEnterFullScreenCommand ?? (_requestEnterFullScreenCommand = new DelegateCommand(RequestEnterFullScreen));


        private DelegateCommand _requestExitFullScreenCommand;
        public DelegateCommand RequestExitFullScreenCommand =>
            _requestExitFullScreenCommand ?? (_requestExitFullScreenCommand = new DelegateCommand(RequestExitFullScreen));



        // Commands
        private DelegateCommand _commandContinueOverviewStepper;
        private DelegateCommand _commandBackOverviewStepper;

        public DelegateCommand CommandContinueOverviewStepper
        {
            get
            {
                return _commandContinueOverviewStepper ?? (_commandContinueOverviewStepper = new DelegateCommand(ContinueOverviewStepper));
            }
        }

        public DelegateCommand CommandBackCameraAlignStepper
        {
            get
            {
                return _commandBackOverviewStepper ?? (_commandBackOverviewStepper = new DelegateCommand(BackCameraAlignStepper));
            }
        }


        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ea"></param>
        /// <param name="grpcService"></param>
        public ProjectorAlignmentStepViewModel(IEventAggregator ea, IG3lsHubGrpcClients grpcService)
        {
            _grpcService = grpcService;
            _eventAggregator = ea;

            // Setup grpc indicator
            _eventAggregator.GetEvent<GrpcConnectionChangedEvent>().Subscribe(connected => { GRPCConnected = connected; });

            // Track full screen
            _eventAggregator.GetEvent<FullScreenRequestEvent>().Subscribe(isFullScreen => { IsStepFullScreen = isFullScreen; });

            // Seeds the indicator with the current state, because the event above only reports
            // later changes.
            GRPCConnected = _grpcService.Connected;

            // The relative path is resolved against the process working directory when the view
            // model is constructed.
            ProjectorAlignmentInstructions = InstructionParser.ParseInstructionFile(@"instructions/ProjectorAlignmentInstructions.txt");

            Log.Record(LineViewLogLevel.Info, LineViewLogCategory.HMI,
                $"Projector Alignment Step View Module constructed");
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// Requests the Step to do all the things needed for the step when the StepView state is entered.
        /// </summary>
        public void StepEntered()
        {
        }

        /// <summary>
        /// Requests the Step to do all the things needed for the step when the StepView state is exited.
        /// </summary>
        public void StepExited()
        {
        }

        /// <summary>
        /// Requests the Step to enter full screen mode.
        /// </summary>
        public void RequestEnterFullScreen()
        {

            _eventAggregator.GetEvent<FullScreenRequestEvent>().Publish(true);

        }

        /// <summary>
        /// Requests the Step to exit full screen mode.
        /// </summary>
        public void RequestExitFullScreen()
        {
            _eventAggregator.GetEvent<FullScreenRequestEvent>().Publish(false);
        }


        /// <summary>
        /// Requests the overview stepper to continue to the next step.
        /// </summary>
        private void ContinueOverviewStepper()
        {
            _eventAggregator.GetEvent<CalAndAlignOverviewStepperContinueEvent>().Publish();

        }


        /// <summary>
        /// Requests the overview stepper to go back to the previous step.
        /// </summary>
        private void BackCameraAlignStepper()
        {
            _eventAggregator.GetEvent<CalAndAlignOverviewStepperBackEvent>().Publish();

        }

        public void CleanStep()
        {
        }

        #endregion

        #region Private Data Members

        // Used to access the G3LS hub
        private IG3lsHubGrpcClients _grpcService;

        // Used to publish and subscribe to events
        private IEventAggregator _eventAggregator;

        #endregion
    }

    #endregion
}
