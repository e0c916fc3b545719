using System.Windows.Controls;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.Views
{
    /// <summary>
    /// Start screen of the calibration region: starts the calibration wizard, the restore wizard or
    /// a hub firmware update.
    /// </summary>
    public partial class CalibrationSplashScreen : UserControl
    {
        public CalibrationSplashScreen()
        {
            InitializeComponent();
        }
    }
}
