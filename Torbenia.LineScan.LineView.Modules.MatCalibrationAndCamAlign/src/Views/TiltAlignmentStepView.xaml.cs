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
    /// Interaction logic for TiltAlignmentStepView.xaml
    /// </summary>
    public partial class TiltAlignmentStepView : UserControl
    {
        /// <summary>
        /// Set only through DataContextChanged, so it stays null until the first change.
        /// </summary>
        TiltAlignmentStepViewModel viewModel;
        public TiltAlignmentStepView()
        {
            InitializeComponent();

            // Find the viewmodel for this view. This will be used
            // when a key is pressed down.
            this.DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// The cast throws if the new context is not a TiltAlignmentStepViewModel.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            /// Once data context is changed and connected to the correct viewmodel we should update this viewmodel
            /// so the PreviewKeyDown events works correctly.
            viewModel = (TiltAlignmentStepViewModel)this.DataContext;
        }


        /// <summary>
        /// This function deals with keyboard inputs for the Stepper
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AppControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            /// Process the keys only when GRPC is connected. 
            if(!viewModel.GRPCConnected)
            {
                // No shortcuts are handled until the connection reports as up.
                return;
            }


            // Lets determine what modifers are pressed:
            int shiftPressed = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift) ? 1 << 0 : 0;
            int ctrlPressed = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl) ? 1 << 1 : 0;
            int altPressed = Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt) ? 1 << 2 : 0;

            // Shift is 1, Ctrl is 2 and Alt is 4, so any held modifier gives a value above zero.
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
            // Rejects any composed text that contains a non-digit character.
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Gives the navigation buttons focus after load.
        /// </summary>
        private void AppControl_TiltLoaded(object sender, RoutedEventArgs e)

        {
            // Set focus for navigation buttons.
            btnContinuous.Focus();
        }
    }
}
