using Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.ViewModels;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Key = System.Windows.Input.Key;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using Keyboard = System.Windows.Input.Keyboard;
using TextCompositionEventArgs = System.Windows.Input.TextCompositionEventArgs;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.Views
{
    /// <summary>
    /// Interaction logic for RotationAlignmentStepView.xaml
    /// </summary>
    public partial class RotationAlignmentStepView : UserControl
    {
        /// <summary>
        /// Set only when DataContext changes; the key handler reads it without a null check.
        /// </summary>
        RotationAlignmentStepViewModel viewModel;

        public RotationAlignmentStepView()
        {
            InitializeComponent();

            // Find the viewmodel for this view. This will be used
            // when a key is pressed down.
            this.DataContextChanged += OnDataContextChanged;
        }


        /// <summary>
        /// The cast throws if the new context is not a RotationAlignmentStepViewModel.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            /// Once data context is changed and connected to the correct viewmodel we should update this viewmodel
            /// so the PreviewKeyDown events works correctly.
            viewModel = (RotationAlignmentStepViewModel)this.DataContext;
        }

        /// <summary>
        /// This function deals with keyboard inputs for the Stepper
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AppControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Keys are ignored until the connection reports as up.
            if (!viewModel.GRPCConnected)
            {
                return;
            }

            // Lets determine what modifers are pressed:
            int shiftPressed = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift) ? 1 << 0 : 0;
            int ctrlPressed = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl) ? 1 << 1 : 0;
            int altPressed = Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt) ? 1 << 2 : 0;

            // Shift is 1, Ctrl is 2 and Alt is 4, so for example Shift+Ctrl gives 3.
            int modifierLogic = shiftPressed | altPressed | ctrlPressed;

            if (e.Key == Key.D && modifierLogic > 0)
            {
                // Toggle on off debug info
                viewModel.DebugViewVisible = !viewModel.DebugViewVisible;
            }
        }


        // Prevent user inputting non number inputs.
        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            // Only composed text made entirely of digits is let through.
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Gives the navigation buttons focus once the view has loaded.
        /// </summary>
        private void AppControl_RotationLoaded(object sender, RoutedEventArgs e)

        {
            // Set focus for navigation buttons.
            btnContinuous.Focus();
        }
    }
}
