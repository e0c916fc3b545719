/*
 * Connects the restore-calibration stepper control to its view model. The constructor reads the
 * view model from DataContext right after InitializeComponent. It installs forward and back
 * navigation actions only when the view model has none yet. Each action tells the leaving step's
 * view model StepExited and the arriving step's StepEntered, then moves the stepper. Stepper step
 * changes are passed on to the view model.
 */
using Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.ViewModels;
using MaterialDesignExtensions.Controls;
using System.Windows.Controls;


namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.Views
{
    /// <summary>
    /// Interaction logic for RestoreCalibrationStepperView.xaml
    /// </summary>
    public partial class RestoreCalibrationStepperView : UserControl
    {

        /// <summary>
        /// Read once in the constructor and not refreshed if DataContext changes later.
        /// </summary>
        RestoreCalibrationStepperViewModel _thisViewModel;


        public RestoreCalibrationStepperView()
        {
            InitializeComponent();
            // DataContext must already hold a RestoreCalibrationStepperViewModel here; if it is
            // null, the next line throws, and any other type fails the cast.
            _thisViewModel = (RestoreCalibrationStepperViewModel)this.DataContext;
            // An action that is already set is left in place rather than replaced.
            if (_thisViewModel.RestoreCalibrationNavigatgeForward == null)
            {
                _thisViewModel.RestoreCalibrationNavigatgeForward = new System.Action(() =>
                {
                    try
                    {
                        // If a step's content is not an IBaseStepViewModel, the cast throws; the
                        // empty catch swallows this so navigation still goes ahead.
                        IBaseStepViewModel activeStepViewModel = ((IBaseStepViewModel)restoreCalibrationStepper.Controller?.ActiveStep?.Content);
                        activeStepViewModel?.StepExited();
                    }
                    catch
                    {

                    }

                    try
                    {
                        // NextStep is read before Continue runs, so it still names the step about
                        // to become active.
                        IBaseStepViewModel nextStepViewModel = ((IBaseStepViewModel)restoreCalibrationStepper.Controller?
                                                            .NextStep?.Content);
                        nextStepViewModel?.StepEntered();
                    }
                    catch
                    {

                    }
                    // Runs even when either notification failed.
                    restoreCalibrationStepper.Continue();
                });
            }

            if (_thisViewModel.RestoreCalibrationNavigatgeBack == null)
            {
                _thisViewModel.RestoreCalibrationNavigatgeBack = new System.Action(() =>
                {
                    try
                    {
                        IBaseStepViewModel activeStepViewModel = ((IBaseStepViewModel)restoreCalibrationStepper.Controller?.ActiveStep?.Content);
                        activeStepViewModel?.StepExited();
                    }
                    catch
                    {

                    }
                    try
                    {
                        // As in the forward action, PreviousStep is read before Back changes the
                        // active step.
                        IBaseStepViewModel previousStepViewModel = ((IBaseStepViewModel)restoreCalibrationStepper.Controller?
                                                                .PreviousStep?.Content);
                        previousStepViewModel?.StepEntered();
                    }
                    catch
                    {

                    }
                    restoreCalibrationStepper.Back();
                });
            }


            // Called only after both navigation actions have been assigned.
            _thisViewModel.UpdateCallbackActions();
        }

        private void restoreCalibrationStepper_ActiveStepChanged(object sender, ActiveStepChangedEventArgs args)
        {
            // Passes the stepper's sender and event arguments to the view model unchanged.
            _thisViewModel.ActiveStepChanged(sender, args);
        }
    }
}
