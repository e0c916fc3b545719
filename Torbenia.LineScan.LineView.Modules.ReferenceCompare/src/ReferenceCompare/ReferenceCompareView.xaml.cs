/*
 * Code-behind for a WPF user control that turns Ctrl key shortcuts into toggles on the view model
 * and pulls focus back to the user-name and serial-number boxes. The key handler relies on
 * DataContext already holding a ReferenceCompareViewModel once InitializeComponent returns;
 * otherwise _viewModel is null.
 */
using System.Windows;
using System.Windows.Controls;

using System.Windows.Input;

namespace Torbenia.LineScan.LineView.Modules.ReferenceCompare
{
  /// <summary>
  /// Interaction logic for ReferenceCompareView.xaml
  /// </summary>
  public partial class ReferenceCompareView: UserControl
  {
    private ReferenceCompareViewModel _viewModel;

    public ReferenceCompareView()
    {
      this.InitializeComponent();

      // Read only once, so a DataContext assigned later is not seen by the key handler.
      _viewModel = (ReferenceCompareViewModel)DataContext;
      txtUserName.Focus();
    }

    private void AppControl_PreviewKeyDown(object sender, KeyEventArgs e)
    {

      const int SHIFT = 1;
      const int CTRL = 2;
      const int ALT = 4;

      // Modifiers are packed as bit flags, and each check below needs Ctrl alone, so Ctrl+Shift+C
      // toggles nothing.
      var modifiers = ((Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) ? SHIFT : 0) |
                      ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) ? CTRL : 0) |
                      ((Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt)) ? ALT : 0);

      // Looping toggles only while AppIsReady is true; the other shortcuts have no such guard.
      if (e.Key == Key.C && (modifiers == CTRL) && _viewModel.AppIsReady)
      {
        _viewModel.Looping = !_viewModel.Looping;
      }

      if (e.Key == Key.R && (modifiers == CTRL))
      {
        _viewModel.ShowReferences = !_viewModel.ShowReferences;
      }

      if (e.Key == Key.D && (modifiers == CTRL))
      {
        _viewModel.ShowDebugControls = !_viewModel.ShowDebugControls;
      }

      if (((e.Key == Key.OemQuestion) || (e.Key == Key.H)) && (modifiers == CTRL))
      {
        string keys = "";
        keys += "Ctrl+d\t\t\tToggle Debug Controls" + "\r\n";
        keys += "Ctrl+r\t\t\tToggle Reference Plots" + "\r\n";
        keys += "Ctrl+c\t\t\tToggle Looping" + "\r\n";

        MessageBox.Show(keys, "KEYBOARD SHORTCUTS");
      }
    }
    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
      txtUserName.Focus();
    }

    private void txtSerialNumber_TextChanged(object sender, TextChangedEventArgs e)
    {
      // Clearing the box pulls focus back to it.
      if (txtSerialNumber.Text == "")
      {
        txtSerialNumber.Focus();
      }
    }

    private void txtUserName_TextChanged(object sender, TextChangedEventArgs e)
    {
      if (txtUserName.Text == "")
      {
        txtUserName.Focus();
      }
    }
  }//end of class
}//end of namespace
