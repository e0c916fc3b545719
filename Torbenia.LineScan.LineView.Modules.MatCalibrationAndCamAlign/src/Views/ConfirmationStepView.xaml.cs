using System.Windows.Controls;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.Views
{
    /// <summary>
    /// Last step of the calibration wizard: shows the results of saving the calibration (hub, PC
    /// backup, upload). Its DataContext is the ConfirmationStepViewModel of the stepper.
    /// </summary>
    public partial class ConfirmationStepView : UserControl
    {
        public ConfirmationStepView()
        {
            InitializeComponent();
        }
    }
}
