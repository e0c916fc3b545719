/*
 * Collects five booth measurements as text and checks that each one is a decimal in
 * invariant-culture format. Each value that parses is written into the shared ISimDimensionState.
 * Every measurement setter revalidates all five fields, so AllInputsValid and the per-field errors
 * reported through INotifyDataErrorInfo always reflect the whole form. The continue and back
 * commands only publish overview-stepper events and leave navigation to their subscribers.
 * CleanStep blanks every field, and that reset goes back through the same validation.
 */
using System;
using Torbenia.LineScan.LineView.Core.Events;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using MaterialDesignExtensions.Controls;
using MaterialDesignExtensions.Model;
using System.Collections.Generic;
using System.ComponentModel;
using Torbenia.LineScan.LineView.Core;
namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.ViewModels
{
    public class BoothInputStepViewModel : BindableBase, IBaseStepViewModel, INotifyDataErrorInfo
    {
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;
        private bool _navigationEnabled = true;
        private string _boothInputInstructions = "";
        private string _boothWidth = "";
        private string _boothHeight = "";
        private string _recessDepth = "";
        private string _p1P2 = "";
        private string _p2P3 = "";
        private bool _allInputsValid = false;
        private readonly ISimDimensionState _state;
        /// <summary>
        /// Maps a property name to its error messages. A key is present only while that field is
        /// empty or fails to parse, so HasErrors is true exactly then.
        /// </summary>
        private readonly Dictionary<string, ICollection<string>> _validationErrors = new Dictionary<string, ICollection<string>>();

        public bool NavigationEnabled { get => _navigationEnabled; set => SetProperty(ref _navigationEnabled, value); }

        public string BoothInputInstructions { get => _boothInputInstructions; set => SetProperty(ref _boothInputInstructions, value); }
        public bool AllInputsValid { get => _allInputsValid; set => SetProperty(ref _allInputsValid, value); }
        public string BoothWidth
        {
            get => _boothWidth;
            set
            {
                SetProperty(ref _boothWidth, value);
                // Runs after SetProperty so the check reads the new text. It revalidates all five
                // fields, not only this one.
                AllInputsValid = CheckIfAllInputsValid();
            }
        }
        public string BoothHeight
        {
            get => _boothHeight;
            set
            {
                SetProperty(ref _boothHeight, value);
                AllInputsValid = CheckIfAllInputsValid();
            }
        }
        public string RecessDepth
        {
            get => _recessDepth;
            set
            {
                SetProperty(ref _recessDepth, value);
                AllInputsValid = CheckIfAllInputsValid();
            }
        }
        public string P1P2
        {
            get => _p1P2;
            set
            {
                SetProperty(ref _p1P2, value);
                AllInputsValid = CheckIfAllInputsValid();
            }
        }
        public string P2P3
        {
            get => _p2P3;
            set
            {
                SetProperty(ref _p2P3, value);
                AllInputsValid = CheckIfAllInputsValid();
            }
        }
        private DelegateCommand _commandContinueOverviewStepper;
        public DelegateCommand CommandContinueOverviewStepper => _commandContinueOverviewStepper ?? (_commandContinueOverviewStepper = new DelegateCommand(ContinueOverviewStepper));
        private DelegateCommand _commandBackCalibrationStepper;

        public DelegateCommand CommandBackCalibrationStepper => _commandBackCalibrationStepper ?? (_commandBackCalibrationStepper = new DelegateCommand(BackCalibrationStepper));

        public BoothInputStepViewModel(IRegionManager regionManager, IEventAggregator ea, ISimDimensionState state)
        {
            _regionManager = regionManager;
            _eventAggregator = ea;
            _state = state;
            // The instruction text is loaded once, at construction, from a relative path.
            BoothInputInstructions = InstructionParser.ParseInstructionFile("instructions/BoothInputInstructions.txt");

        }

        void ContinueOverviewStepper()
        {
            _eventAggregator.GetEvent<CalAndAlignOverviewStepperContinueEvent>().Publish();
        }

        void BackCalibrationStepper()
        {
            _eventAggregator.GetEvent<CalAndAlignOverviewStepperBackEvent>().Publish();
        }

        public void StepEntered()
        {
        }

        public void StepExited()
        {
        }

        /// <summary>
        /// Each assignment goes through its property setter. After this call every field holds an
        /// error entry with an empty message, and AllInputsValid is false.
        /// </summary>
        public void CleanStep()
        {
            BoothWidth = "";
            BoothHeight = "";
            RecessDepth = "";
            P1P2 = "";
            P2P3 = "";
        }

        /// <summary>
        /// State is written only for fields that parse, so on a partly invalid form it can still
        /// hold older values. The physical-limit check still decides correctly, because it only
        /// counts when all five fields parsed, and then state holds exactly the current values.
        /// Example: width "2.5", height "3", depth "0", and distances "1" and "1.2" pass, since
        /// only the recess depth may be zero. Width "-1" parses but fails the limit.
        /// </summary>
        private bool CheckIfAllInputsValid()
        {
            bool boothWidthValid = ValidateDecimal(nameof(BoothWidth), BoothWidth , out double BoothWidthDouble);
            if(boothWidthValid) _state.BoothWidth = BoothWidthDouble;

            bool boothHeightValid = ValidateDecimal(nameof(BoothHeight), BoothHeight, out double BoothHeightDouble);
            if (boothHeightValid) _state.BoothHeight = BoothHeightDouble;
            
            bool recessDepthValid = ValidateDecimal(nameof(RecessDepth), RecessDepth, out double RecessDepthDouble);
            if (recessDepthValid) _state.GimbalRecessDepth = RecessDepthDouble;
   
            bool p1P2Valid = ValidateDecimal(nameof(P1P2), P1P2, out double p1p2Double);
            if (p1P2Valid) _state.P1P2Distance = p1p2Double;
            
            bool p2P3Valid = ValidateDecimal(nameof(P2P3), P2P3, out double p2p3Double);
            if (p2P3Valid) _state.P2P3Distance = p2p3Double;
            
            bool inputsValid = boothWidthValid && boothHeightValid && recessDepthValid && p1P2Valid && p2P3Valid;
            bool inputsMeetPhysicalLimitations = _state.BoothWidth > 0 && _state.BoothHeight > 0 && _state.GimbalRecessDepth >= 0 && _state.P1P2Distance > 0 && _state.P1P2Distance > 0 && _state.P2P3Distance > 0;
            return inputsValid && inputsMeetPhysicalLimitations;
        }

        /// <summary>
        /// Empty text gets an error entry with an empty message, which marks the field invalid
        /// without showing any text. Text that fails parsing gets a readable message, and success
        /// removes the key. ErrorsChanged is raised in all three cases, and parsed stays 0.0 unless
        /// parsing succeeds.
        /// </summary>
        private bool ValidateDecimal(string key, string value , out double parsed)
        {
            bool isValid = false;
            parsed = 0.0;
            if (value.Length == 0)
            {
                _validationErrors[key] = new List<string>() { "" };
                RaiseErrorsChanged(key);
            }
            else if (double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out parsed)) 
            {
                _validationErrors.Remove(key);
                RaiseErrorsChanged(key);
                isValid = true;
            }
            else
            {
                _validationErrors[key] = new List<string>() { "Please enter decimal value" };
                RaiseErrorsChanged(key);
            }
            return isValid;
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        private void RaiseErrorsChanged(string propertyName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns null for a blank name or for a field without errors, which binding treats as no
        /// errors. Errors for the whole object are not reported.
        /// </summary>
        public System.Collections.IEnumerable GetErrors(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName) || !_validationErrors.ContainsKey(propertyName))
                return null;

            return _validationErrors[propertyName];
        }

        public bool HasErrors => _validationErrors.Count > 0;
    }
}
