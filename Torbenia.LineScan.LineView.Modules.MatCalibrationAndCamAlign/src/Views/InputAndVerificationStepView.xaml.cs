/*
 * Code-behind for the input and verification step. It tracks its InputAndVerificationStepViewModel
 * through DataContext changes and toggles the view model's IsLLCVisible on Ctrl+D while
 * GRPCConnected is true. Enter cycles focus through the image height, image width and floor offset
 * boxes.
 */
using Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.ViewModels;
using MaterialDesignThemes.Wpf;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.Views
{
    /// <summary>
    /// Interaction logic for InputAndVerificationStepView.xaml
    /// </summary>
    public partial class InputAndVerificationStepView : UserControl
    {
        InputAndVerificationStepViewModel viewModel;

        public InputAndVerificationStepView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            viewModel = (InputAndVerificationStepViewModel)DataContext;
        }

        /// <summary>
        /// Uses the tunnelling preview event, so the shortcut is seen before child controls handle
        /// the key. Nothing happens unless the view model reports a connection.
        /// </summary>
        private void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!viewModel.GRPCConnected)
                return;

            // Each modifier contributes its ModifierKeys bit when either its left or right key is
            // held, and 0 otherwise.
            var shiftPressed = (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) ? (int)ModifierKeys.Shift : 0;
            var ctrlPressed = (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) ? (int)ModifierKeys.Control : 0;
            var altPressed = (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt)) ? (int)ModifierKeys.Alt : 0;

            // Example: Ctrl alone gives Control (2), while Ctrl+Shift gives 6 and fails the exact
            // match below, so only plain Ctrl+D toggles.
            int modifierKeyPressedByteMask = (int)ModifierKeys.None | shiftPressed | ctrlPressed | altPressed;

            if ((e.Key == Key.D) && (modifierKeyPressedByteMask == ((int)ModifierKeys.Control)))
            {
                viewModel.IsLLCVisible = !viewModel.IsLLCVisible;
            }
        }

        private void textBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter) {
                // Cycles by control Name from height to width to floor offset and back to height.
                // An unknown box gets focus on height without its text being selected.
                string theTextBoxName = ((System.Windows.Controls.TextBox)sender).Name;
                switch (theTextBoxName) {
                    case "txtImageHeight":
                        txtImageWidth.Focus();
                        txtImageWidth.SelectAll();
                        break;
                    case "txtImageWidth":
                        txtFloorOffset.Focus();
                        txtFloorOffset.SelectAll();
                        break;
                    case "txtFloorOffset":
                        txtImageHeight.Focus();
                        txtImageHeight.SelectAll();
                        break;
                    default:
                        txtImageHeight.Focus();
                        break;
                }
            }
        }
    }
}
