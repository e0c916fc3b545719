/*
 * Code-behind that connects CameraAlignStepViewModel to the cameraAlignStepper control by filling
 * the view model's callback delegates whenever DataContext changes. The continue and back
 * callbacks tell the current step's view model it is exited and the target step's view model it is
 * entered, then move the stepper. The reset callback does nothing, and the last-step callback only
 * stores the requested step, which the next context change discards.
 */
using Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.ViewModels;
using MaterialDesignExtensions.Controls;
using MaterialDesignExtensions.Model;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.Views
{
    /// <summary>
    /// Interaction logic for CameraAlignStepView.xaml
    /// </summary>
    public partial class CameraAlignStepView : UserControl
    {
        CameraAlignStepViewModel _thisViewModel;
        Step lastStepToNavigateTo = null;
        public CameraAlignStepView()
        {
            InitializeComponent();
            
            DataContextChanged += OnDataContextChanged;
          
            // The DataContextChanged handler repeats this cast and does all of the callback
            // wiring, so a null context here is harmless.
            _thisViewModel = (CameraAlignStepViewModel)DataContext;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            _thisViewModel = (CameraAlignStepViewModel)DataContext;

            if (_thisViewModel != null)
            {
                // Each delegate is assigned only while it is null, so a view model that already
                // holds its callbacks keeps them across context changes.
                if (_thisViewModel.RequestContinueStepper == null)
                {
                    _thisViewModel.RequestContinueStepper = () => {
                        // An InvalidOperationException from StepExited aborts the continue and
                        // shows its message, leaving the stepper where it is. Any other exception,
                        // including a failed cast when a step's content is not an
                        // IBaseStepViewModel, is ignored and navigation goes on.
                        try
                        {
                            ((IBaseStepViewModel)cameraAlignStepper.Controller?.ActiveStep?.Content)?.StepExited();
                        }
                        catch (System.InvalidOperationException iex)
                        {
                            System.Windows.MessageBox.Show(iex.Message ?? "", "Continue Failed", MessageBoxButton.OK, MessageBoxImage.Information);
                            return;
                        }
                        catch { }

                        // Errors from StepEntered are swallowed, so the stepper still continues.
                        try
                        {
                            ((IBaseStepViewModel)cameraAlignStepper.Controller?.NextStep?.Content)?.StepEntered();
                        }
                        catch { }
                        cameraAlignStepper.Continue();
                        return;
                    };
                }

                if (_thisViewModel.RequestBackStepper == null)
                {
                    // Unlike continue, going back never stops: every exception from StepExited or
                    // StepEntered is ignored.
                    _thisViewModel.RequestBackStepper = () => {
                        try
                        {
                            ((IBaseStepViewModel)cameraAlignStepper.Controller?.ActiveStep?.Content)?.StepExited();
                        }
                        catch { }

                        try
                        {
                            ((IBaseStepViewModel)cameraAlignStepper.Controller?.PreviousStep?.Content)?.StepEntered();
                        }
                        catch { }
                        cameraAlignStepper.Back();
                        return;
                    };
                }

                if (_thisViewModel.ResetCalAndAlignStepper == null)
                {
                    _thisViewModel.ResetCalAndAlignStepper = () =>
                    {
                        return;
                    };
                }

                if (_thisViewModel.PutStepperToLastStep == null)
                {
                    _thisViewModel.PutStepperToLastStep = (step) =>
                    {
                        // Only records the step; the stepper is not moved here.
                        lastStepToNavigateTo = step;
                        return;
                    };
                }

                // Any stored step is discarded on each context change without being navigated to.
                if(lastStepToNavigateTo != null)
                {
                    lastStepToNavigateTo = null;
                }
               
            }
            else
            {
                // A null DataContext makes the stepper go back one step.
                cameraAlignStepper.Back();
            }
        }
    }
}
