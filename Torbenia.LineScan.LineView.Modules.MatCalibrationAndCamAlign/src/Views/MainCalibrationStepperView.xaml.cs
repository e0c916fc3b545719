/*
 * Code-behind that connects MainCalibrationStepperViewModel to the matCalAndAlignOverviewStepper
 * control. It supplies the continue and back delegates that the view model calls, and forwards the
 * control's active-step changes back to the view model. Before the stepper moves, the step being
 * left is told it exited and the step being reached is told it entered.
 */
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.ViewModels;
using MaterialDesignExtensions.Controls;
using MaterialDesignExtensions.Model;
using Prism.Events;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.Views
{
    /// <summary>
    /// Interaction logic for MainCalibrationStepperView.xaml
    /// </summary>
    public partial class MainCalibrationStepperView : UserControl
    {
        MainCalibrationStepperViewModel _thisViewModel;

        public MainCalibrationStepperView()
        {
            InitializeComponent();
            // The DataContext must already be a MainCalibrationStepperViewModel when
            // InitializeComponent returns. Otherwise the cast throws, or _thisViewModel is null
            // and the next line fails.
            _thisViewModel = (MainCalibrationStepperViewModel)DataContext;

            // Delegates are assigned only when none exist, so one assigned earlier keeps its
            // behavior.
            if (_thisViewModel.RequestContinueStepper == null)
            {
                _thisViewModel.RequestContinueStepper = new System.Action(() =>
                {
                    // Runs before Continue so that ActiveStep and NextStep still refer to the
                    // steps being left and entered. A failure here, such as content that is not an
                    // IBaseStepViewModel, is swallowed so the stepper still moves.
                    try
                    {
                        ((IBaseStepViewModel)matCalAndAlignOverviewStepper.Controller?.ActiveStep?.Content)?.StepExited();
                    }
                    catch (Exception)
                    {

                    }

                    try
                    {
                        ((IBaseStepViewModel)matCalAndAlignOverviewStepper.Controller?.NextStep?.Content)?.StepEntered();
                    }
                    catch (Exception)
                    {

                    }


                    matCalAndAlignOverviewStepper.Continue();
                });
            }
            if (_thisViewModel.RequestBackStepper == null)
            {
                _thisViewModel.RequestBackStepper = new System.Action(() =>
                {
                    // Uses the same order as continue, with PreviousStep as the step being
                    // entered.
                    try
                    {
                        ((IBaseStepViewModel)matCalAndAlignOverviewStepper.Controller?.ActiveStep?.Content)?.StepExited();
                    }
                    catch (Exception)
                    {

                    }

                    try
                    {
                        ((IBaseStepViewModel)matCalAndAlignOverviewStepper.Controller?.PreviousStep?.Content)?.StepEntered();
                    }
                    catch (Exception)
                    {

                    }


                    matCalAndAlignOverviewStepper.Back();
                });
            }
            if (_thisViewModel.ResetCalAndAlignStepper == null)
            {
                // An empty action, so calls from the view model do nothing instead of hitting a
                // null delegate.
                _thisViewModel.ResetCalAndAlignStepper = new System.Action(() =>
                {

                });
            }
        }

        void MatCalAndAlignOverviewStepper_ActiveStepChanged(object sender, ActiveStepChangedEventArgs args)
        {
            // Passes the stepper's active-step change to the view model unchanged.
            _thisViewModel.ActiveStepChanged(args);
        }
    }
}
