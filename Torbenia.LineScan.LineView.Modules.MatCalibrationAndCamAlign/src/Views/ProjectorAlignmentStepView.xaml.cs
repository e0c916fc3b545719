using Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.ViewModels;
using System.Windows;
using System.Windows.Controls;
using Key = System.Windows.Input.Key;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using Keyboard = System.Windows.Input.Keyboard;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.Views
{
    /// <summary>
    /// Interaction logic for ProjectorAlignmentStepView.xaml
    /// </summary>
    public partial class ProjectorAlignmentStepView : UserControl
    {
        /// <summary>
        /// Taken from DataContext in the constructor and refreshed on every DataContext change; the
        /// key handler uses it without a null check.
        /// </summary>
        ProjectorAlignmentStepViewModel viewModel;

        public ProjectorAlignmentStepView()
        {
            InitializeComponent();

            // Find the viewmodel for this view. This will be used
            // when a key is pressed down.
            viewModel = (ProjectorAlignmentStepViewModel)this.DataContext;
            this.DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// Fires whenever DataContext changes; a context that is not a
        /// ProjectorAlignmentStepViewModel makes the cast throw.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            /// Once data context is changed and connected to the correct viewmodel we should update this viewmodel
            /// so the PreviewKeyDown events works correctly.
            viewModel = (ProjectorAlignmentStepViewModel)this.DataContext;
        }


        /// <summary>
        /// This function deals with keyboard inputs for the Stepper
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AppControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Lets determine what modifers are pressed:
            int shiftPressed = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift) ? 1 << 0 : 0;
            // The modifier flags are worked out here but none of them affect the key handling
            // below.
            int ctrlPressed = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl) ? 1 << 1 : 0;
            int altPressed = Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt) ? 1 << 2 : 0;

            // Key interactions for ProjectorAlignment View
            if (e.Key == Key.Escape)
            {
                // Escape leaves full screen whatever modifiers are held, with no check on the
                // connection state.
                viewModel.RequestExitFullScreen();
            }
        }
    }
}
