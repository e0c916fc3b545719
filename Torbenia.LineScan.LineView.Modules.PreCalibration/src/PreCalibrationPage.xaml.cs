/*
 * View that only loads its XAML; it has no code-behind logic.
 */
using System.Windows.Controls;

namespace Torbenia.LineScan.LineView.Modules.PreCalibration
{
    public partial class PreCalibrationPage : UserControl
    {
        public PreCalibrationPage()
        {
            InitializeComponent();
        }
    }
}
