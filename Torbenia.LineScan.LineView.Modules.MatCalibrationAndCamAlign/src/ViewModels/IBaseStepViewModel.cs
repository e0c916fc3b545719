using MaterialDesignExtensions.Controls;
using MaterialDesignExtensions.Model;
using Prism.Mvvm;
using Prism.Regions;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.ViewModels
{
    /// <summary>
    /// Entry and exit hooks for each step. The main stepper compares instances of this type to find
    /// which step was shown before.
    /// </summary>
    public interface IBaseStepViewModel
    {
        /// <summary>
        /// How the step will do something when the user enters the step
        /// </summary>
        void StepEntered();

        /// <summary>
        /// How the step will handle the user attempting to exit the step
        /// </summary>
        void StepExited();
    }
}
