/*
 * WPF code-behind that reads its view model from the data context once, focuses a text input when
 * loaded, and, while a gRPC connection is reported, toggles log level controls on D pressed with
 * Shift, Ctrl or Alt.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Torbenia.LineScan.LineView.Modules.Info.ViewModels;

namespace Torbenia.LineScan.LineView.Modules.Info.Views
{
    /// <summary>
    /// Interaction logic for InfoView.xaml
    /// </summary>
    public partial class InfoView : UserControl
    {
        InfoViewModel viewModel;

        public InfoView()
        {
            InitializeComponent();
            // The field is set only here, right after InitializeComponent, so a data context
            // assigned later is not seen by the key handler.
            viewModel = (InfoViewModel)this.DataContext;
        }

        private void AppControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if(!viewModel.GrpcConnected)
            {
                return;
            }

            // Shift, Ctrl and Alt set bits 1, 2 and 4, so Ctrl+Alt gives 6; below, only whether
            // the mask is nonzero matters.
            uint modifiers = 0;
            modifiers |= Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)  ? (uint)1 : 0;
            modifiers |= Keyboard.IsKeyDown(Key.LeftCtrl)  || Keyboard.IsKeyDown(Key.RightCtrl)   ? (uint)2 : 0; 
            modifiers |= Keyboard.IsKeyDown(Key.LeftAlt)   || Keyboard.IsKeyDown(Key.RightAlt)    ? (uint)4 : 0;

            // Ctrl-D, Ctrl-Alt-D, Shift-Ctrl-D, etc. --> Log Level controls visibility
            if (e.Key == Key.D && modifiers > 0)
            {
                viewModel.IsLogLevelControlsVisible = !viewModel.IsLogLevelControlsVisible;
                return;
            }
        }

        private void AppControl_OnLoaded(object sender, RoutedEventArgs e)
        {
            fpgaBitstreamTextInput.Focus();
        }
    }
}
