using System.Windows.Controls;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.Views
{
    /// <summary>
    /// Last step of the restore wizard: shows whether the copy (PC to hub or hub to PC) succeeded.
    /// </summary>
    public partial class ResultsRestoreCalibrationStepView : UserControl
    {
        public ResultsRestoreCalibrationStepView()
        {
            InitializeComponent();
        }
    }
}
