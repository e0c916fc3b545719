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
    /// Interaction logic for PanAlignmentStepView.xaml
    /// </summary>
    public partial class PanAlignmentStepView : UserControl
    {
        /// <summary>
        /// Set in the constructor and again on each DataContext change; the key handler reads it
        /// without a null check.
        /// </summary>
        PanAlignmentStepViewModel viewModel;

        public PanAlignmentStepView()
        {
            InitializeComponent();

            // Find the viewmodel for this view. This will be used
            // when a key is pressed down.
            viewModel = (PanAlignmentStepViewModel)this.DataContext;
            this.DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// The cast throws if the new DataContext is not a PanAlignmentStepViewModel.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            /// Once data context is changed and connected to the correct viewmodel we should update this viewmodel
            /// so the PreviewKeyDown events works correctly.
            viewModel = (PanAlignmentStepViewModel)this.DataContext;
        }


        /// <summary>
        /// This function deals with keyboard inputs for the Stepper
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AppControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            /// Process the keys only when GRPC is connected. 
            if (!viewModel.GRPCConnected)
            {
                // Returning here skips every shortcut, including the debug toggle, until the
                // connection reports as up.
                return;
            }


            // Lets determine what modifers are pressed:
            int shiftPressed = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift) ? 1 << 0 : 0;
            int ctrlPressed = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl) ? 1 << 1 : 0;
            int altPressed = Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt) ? 1 << 2 : 0;


            // Shift is 1, Ctrl is 2 and Alt is 4, so for example Ctrl+Alt gives 6 and any held
            // modifier gives a value above zero.
            int modifierLogic = shiftPressed | altPressed | ctrlPressed;

            // D with no modifier is ignored, so plain typing of D is not taken as a shortcut.
            if (e.Key == Key.D && modifierLogic > 0)
            {
                // Toggle on off debug info
                viewModel.DebugViewVisible = !viewModel.DebugViewVisible;
            }
        }

        // Prevent user inputting non number inputs.
        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            // Matches any run of non-digits, so composed text such as "-", "." or "1a" is rejected
            // as a whole; pasted text does not pass through this check.
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Gives the navigation buttons keyboard focus once the view has loaded.
        /// </summary>
        private void AppControl_PanLoaded(object sender, RoutedEventArgs e)

        {
            // Set focus for navigation buttons.
            btnContinuous.Focus();
        }
    }
}
