/*
 * Code-behind for the layout mat step view; it only builds the control from its markup.
 */
using System.Windows.Controls;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.Views
{
    /// <summary>
    /// Interaction logic for LayoutMatStepView.xaml
    /// </summary>
    public partial class LayoutMatStepView : UserControl
    {
        public LayoutMatStepView()
        {
            InitializeComponent();
        }
    }
}
