using Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.ViewModels;
using System.Windows;
using System.Windows.Controls;
using Key = System.Windows.Input.Key;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using Keyboard = System.Windows.Input.Keyboard;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.Views
{
    /// <summary>
    /// Interaction logic for CameraOverviewView.xaml
    /// </summary>
    public partial class CameraOverviewView : UserControl
    {
        /// <summary>
        /// Captured from the first non-null DataContext and kept after that.
        /// </summary>
        CameraOverviewViewModel viewModel;

        public CameraOverviewView()
        {
            InitializeComponent();

            // Find the viewmodel for this view. This will be used
            // when a key is pressed down.
            this.DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// Once a view model has been stored, later DataContext changes are ignored, unlike the
        /// other step views.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            /// Once data context is changed and connected to the correct viewmodel we should update this viewmodel
            /// so the PreviewKeyDown events works correctly.
            if (viewModel == null)
            {
                viewModel = (CameraOverviewViewModel)this.DataContext;
            }
        }

        /// <summary>
        /// Works out the modifier state but does not act on any key.
        /// </summary>
        private void AppControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Lets determine what modifers are pressed:
            int shiftPressed = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift) ? 1 << 0 : 0;
            int ctrlPressed = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl) ? 1 << 1 : 0;
            int altPressed = Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt) ? 1 << 2 : 0;

            int modifierLogic = shiftPressed | altPressed | ctrlPressed;
        }
    }
}
