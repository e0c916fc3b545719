using System;
using System.Threading;
using System.Timers;
using System.Windows;

using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;

using Torbenia.G3Ls;
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.Events;
using static Torbenia.LineScan.LineView.Core.Log;

using static Torbenia.LineScan.LineView.Core.G3LSLineViewEnums;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.ViewModels
{
    public class LayoutMatStepViewModel : BindableBase, IBaseStepViewModel
    {
        private IG3lsHubGrpcClients _grpcService;
        private IEventAggregator _eventAggregator;
        private readonly IRegionManager _regionManager;

        private G3lsPlane _plane;
        private bool pageVisible = false;

        private bool _grpcConnected = false;
        private bool _navigationEnabled = false;

        private DelegateCommand _commandContinueOverviewStepper;
        private DelegateCommand _commandBackOverviewStepper;
        private DelegateCommand _commandExitOverviewStepper;
        private DelegateCommand _commandLigtsOnOff;

        public bool IsPlane1 => (_plane == G3lsPlane.PLANE_1);

        public bool IsPlane2 => (_plane == G3lsPlane.PLANE_2);

        private bool LightsAreOn { get; set; } = true;

        public bool GRPCConnected
        {
            get => _grpcConnected;

            set
            {
                SetProperty(ref _grpcConnected, value);
            }
        }

        private string _plane1LayoutInstructions = "";

        public string Plane1LayoutInstructions
        {
            get { return _plane1LayoutInstructions; }
            set { SetProperty(ref _plane1LayoutInstructions, value); }
        }

        private string _plane2LayoutInstructions = "";

        public string Plane2LayoutInstructions
        {
            get { return _plane2LayoutInstructions; }
            set { SetProperty(ref _plane2LayoutInstructions, value); }
        }

        public bool NavigationEnabled
        {
            get => _navigationEnabled;

            set
            {
                SetProperty(ref _navigationEnabled, value);
            }
        }

        public DelegateCommand CommandContinueOverviewStepper
        {
            get
            {
                if (_commandContinueOverviewStepper == null)
                    _commandContinueOverviewStepper = new DelegateCommand(ContinueOverviewStepper);
                return _commandContinueOverviewStepper;
            }
        }

        public DelegateCommand CommandBackCameraAlignStepper
        {
            get
            {
                if (_commandBackOverviewStepper == null)
                    _commandBackOverviewStepper = new DelegateCommand(BackCameraAlignStepper);
                return _commandBackOverviewStepper;
            }
        }

        public DelegateCommand CommandExitOverviewStepper
        {
            get
            {
                if (_commandExitOverviewStepper == null)
                    _commandExitOverviewStepper = new DelegateCommand(ExitOverviewStepper);
                return _commandExitOverviewStepper;
            }
        }

        public DelegateCommand CommandLightsOnOff
        {
            get
            {
                if (_commandLigtsOnOff == null)
                    _commandLigtsOnOff = new DelegateCommand(LightsOnOff);
                return _commandLigtsOnOff;
            }
        }

        public LayoutMatStepViewModel(IRegionManager regionManager, IEventAggregator ea, IG3lsHubGrpcClients grpcService, G3lsPlane plane, PreCalibrationData preCalData)
        {
            _regionManager = regionManager;
            _grpcService = grpcService;

            _eventAggregator = ea;

            _plane = plane;

            RaisePropertyChanged("IsPlane1");
            RaisePropertyChanged("IsPlane2");

            if (preCalData != null)
            {
                NavigationEnabled = true;
            }

            // Connect to events here
            _eventAggregator.GetEvent<GrpcConnectionChangedEvent>().Subscribe((connected) =>
            {
                GRPCConnected = connected;
            });

            Plane1LayoutInstructions = InstructionParser.ParseInstructionFile("instructions/LayoutMatPlane1Instructions.txt");
            Plane2LayoutInstructions = InstructionParser.ParseInstructionFile("instructions/LayoutMatPlane2Instructions.txt");

            GRPCConnected = _grpcService.Connected;

            Log.Record(LineViewLogLevel.WARN, LineViewLogCategory.GUI, $"Layout Mat Step Plane {_plane} View Module constructed");
            
        }

        private void ContinueOverviewStepper()
        {
            LightsAreOn = false;
            LightsOnOff();
            _eventAggregator.GetEvent<CalAndAlignOverviewStepperContinueEvent>().Publish();
        }

        private void BackCameraAlignStepper()
        {
            LightsAreOn = false;
            LightsOnOff();
            _eventAggregator.GetEvent<CalAndAlignOverviewStepperBackEvent>().Publish();
        }

        private void ExitOverviewStepper()
        {
            LightsAreOn = false;
            LightsOnOff();
            _regionManager.RequestNavigate("MainCalibrationRegion", "CalibrationSplashScreen");
        }

        private void LightsOnOff()
        {
            SendRgbTestCommandRequest request = new SendRgbTestCommandRequest();

            try
            {
                if (LightsAreOn)
                {
                    request.Command = "L000";
                    _grpcService.HubInterface.SendRgbTestCommand(request);
                    Thread.Sleep(800);
                    request.Command = "%001";
                    _grpcService.HubInterface.SendRgbTestCommand(request);
                    LightsAreOn = false;
                }
                else
                {
                    request.Command = "L001";
                    _grpcService.HubInterface.SendRgbTestCommand(request);
                    Thread.Sleep(800);
                    request.Command = "%100";
                    _grpcService.HubInterface.SendRgbTestCommand(request);
                    LightsAreOn = true;
                }
            }
            catch
            {
#if DEBUG
                Console.WriteLine($"SendRgbTestCommand failed");
#endif
            }
        }

        // IBaseStepViewModel implementations

        // Called when step is entered
        public void StepEntered()
        {
            pageVisible = true;
        }

        // Called when the step is exited
        public void StepExited()
        {
            pageVisible = false;
        }

        public void CleanStep()
        {
        }
    }
}
