/*
 * Code-behind that lets Enter move focus through the booth input boxes in a fixed cycle: P1
 * height, P1 width, P1–P2, P2–P3, recess, then back to P1 height. It selects each target box's
 * text so that typing replaces the old value.
 */
using Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.ViewModels;
using MaterialDesignThemes.Wpf;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.Views
{
    /// <summary>
    /// Interaction logic for BoothInputStepView.xaml
    /// </summary>
    public partial class BoothInputStepView : UserControl
    {
        public BoothInputStepView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Acts on key release and only for Enter. The sender is cast to TextBox, so this handler
        /// attached to any other control type would throw.
        /// </summary>
        private void textBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Dispatches on the control's Name, so renaming a box without changing these
                // strings sends it to the default case.
                string theTextBoxName = ((System.Windows.Controls.TextBox)sender).Name;
                switch (theTextBoxName)
                {
                    case "textBoxP1Height":
                        textBoxP1Width.Focus();
                        textBoxP1Width.SelectAll();
                        break;
                    case "textBoxP1Width":
                        textBoxP1P2.Focus();
                        textBoxP1P2.SelectAll();
                        break;
                    case "textBoxP1P2":
                        textBoxP2P3.Focus();
                        textBoxP2P3.SelectAll();
                        break;
                    case "textBoxP2P3":
                        textBoxRecess.Focus();
                        textBoxRecess.SelectAll();
                        break;
                    case "textBoxRecess":
                        textBoxP1Height.Focus();
                        textBoxP1Height.SelectAll();
                        break;
                    // An unrecognised box falls back to the first box, without selecting its text.
                    default:
                        textBoxP1Height.Focus();
                        break;
                }
            }
        }
    }
}
