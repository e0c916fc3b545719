using System.Windows.Controls;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.Views
{
    /// <summary>
    /// Second step of the restore wizard: shows the chosen backup and the direction of the copy.
    /// </summary>
    public partial class ConfirmRestoreCalibrationStepView : UserControl
    {
        public ConfirmRestoreCalibrationStepView()
        {
            InitializeComponent();
        }
    }
}
