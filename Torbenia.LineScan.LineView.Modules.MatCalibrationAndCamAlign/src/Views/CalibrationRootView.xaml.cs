using System.Windows.Controls;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.Views
{
    /// <summary>
    /// Hosts the region MainCalibrationRegion, in which the splash screen, the calibration wizard
    /// and the restore wizard are shown.
    /// </summary>
    public partial class CalibrationRootView : UserControl
    {
        public CalibrationRootView()
        {
            InitializeComponent();
        }
    }
}
