/*
 * Code-behind for a WPF calibration page. It binds the view model's wall, floor and per-camera
 * marker and calibration-point collections to data grids, fills in the step-by-step instruction
 * text, and handles keyboard and input events. The view model comes from the DataContext set while
 * the markup loads, and the handlers that act on data reach it through _thisViewModel. Edits in
 * the wall and floor grids trigger UpdateMarkerValues, the camera radio buttons choose which
 * camera's two panels are visible, and pressing Enter in a text box moves focus around fixed
 * cycles. Preview-input filters block keystrokes by regex before they reach a text box.
 */
using System;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

using System.Windows.Threading;

namespace Torbenia.LineScan.LineView.Modules.LowLevelCalibration
{
    /// <summary>
    /// Interaction logic for LowLevelCalibrationPage.xaml
    /// </summary>
    public partial class LowLevelCalibrationPage : UserControl
    {
        /// <summary>
        /// Assigned once in the constructor from DataContext and stays null until then, so no
        /// handler that uses it may run during InitializeComponent.
        /// </summary>
        private LowLevelCalibrationPageViewModel _thisViewModel;
        /// <summary>
        /// True only while InitializeComponent runs; TextBox_TextChanged returns at once while it
        /// is set.
        /// </summary>
        private bool _intializing = false; // flag to prevent text validations during initialization

        public LowLevelCalibrationPage()
        {
            _intializing = true;                                            // prevent text validations during initialization

            // Initial Text values from the markup raise TextChanged here, before _thisViewModel is
            // assigned, so the flag keeps the handler away from the still-null field.
            InitializeComponent();

            _intializing = false;

            // The markup loaded above must have set the DataContext to this view model type,
            // because the lines below dereference it immediately.
            _thisViewModel = (LowLevelCalibrationPageViewModel)this.DataContext;

            // Only the wall and floor grids report edits back to the view model; the camera grids
            // below are bound without edit handlers.
            this.dgWallMarkers.ItemsSource = _thisViewModel.UIWallMarkersList;
            this.dgWallMarkers.CellEditEnding += DG_CellEditEnding_Event;
            this.dgWallMarkers.CurrentCellChanged += DG_CurrentCellChanged;

            this.dgFloorMarkers.ItemsSource = _thisViewModel.UIFloorMarkersList;
            this.dgFloorMarkers.CellEditEnding += DG_CellEditEnding_Event;
            this.dgFloorMarkers.CurrentCellChanged += DG_CurrentCellChanged;

            // Each camera grid pair is bound to that camera's own Markers and CalPoints
            // collections, and RadioButton_Checked shows one camera's pair at a time.
            this.dgCam1Markers.ItemsSource = _thisViewModel.G3lsCal.Cam1.Markers;
            this.dgCam2Markers.ItemsSource = _thisViewModel.G3lsCal.Cam2.Markers;
            this.dgCam3Markers.ItemsSource = _thisViewModel.G3lsCal.Cam3.Markers;
            this.dgCam4Markers.ItemsSource = _thisViewModel.G3lsCal.Cam4.Markers;

            this.dgCam1CalPoints.ItemsSource = _thisViewModel.G3lsCal.Cam1.CalPoints;
            this.dgCam2CalPoints.ItemsSource = _thisViewModel.G3lsCal.Cam2.CalPoints;
            this.dgCam3CalPoints.ItemsSource = _thisViewModel.G3lsCal.Cam3.CalPoints;
            this.dgCam4CalPoints.ItemsSource = _thisViewModel.G3lsCal.Cam4.CalPoints;

            // Starts with camera 1 selected; RadioButton_Checked picks panels by the button name
            // "rbCam1".
            this.rbCam1.IsChecked = true;

            this.txtStep0.Text = "ADVANCED LOW LEVEL CALIBRATION (LLC):" + "\n\n" + "Step #1" + "\n" + "This procedure assumes that the ";
            this.txtStep0.Text = this.txtStep0.Text + "projected image has been keystone-corrected and centered, and also that the cameras tilt, pan, and rotation have been adjusted.";

            this.txtStep0.Text = this.txtStep0.Text + "\n\n" + "Optionally, you can save the calibration curves obtained during LLC as pre-calibration curves for future regular calibrations.";
            this.txtStep1.Text = "Also optionally, you can modify the existing hub's manufacturing info.";
            this.txtStep1.Text = this.txtStep1.Text + "\n" + "Gather the new serial numbers for the hub and cameras and enter them below.";

            this.txtStep2.Text = "Step #2: Enter simulator dimensions in DECIMAL INCHES";
            this.txtStep3.Text = "Step #3: Place the floor center marker first. Then place more markers to the left and to the right of the center. ";
            this.txtStep3.Text = this.txtStep3.Text + "Keep left/right markers in sets equidistant to the center. Use the marker distances suggested on the table below, ";
            this.txtStep3.Text = this.txtStep3.Text + "or enter new values in DECIMAL INCHES. Enter distance = 0 for left/right markers that are not present.";

            // CalLineNumberOfBalls is read once here, so the instruction text does not follow
            // later changes to that value.
            this.txtStep4.Text = "Step #4: Place up to " + _thisViewModel.CalLineNumberOfBalls + " markers on the walls under each camera. ";
            this.txtStep4.Text = this.txtStep4.Text + "Use the marker heights suggested on the table below, or enter new height values in DECIMAL INCHES. Enter height = 0 for markers that are not present.";

            this.txtStep5.Text = "Step #5: Make sure sim dimensions and marker location entries from previous steps are correct. ";
            this.txtStep5.Text = this.txtStep5.Text + "Then check the marker location and angle values for each camera.";

            this.txtStep6.Text = "Step #6: Click 'Get Line and Peaks Data' to detect signal peak values and re-populate each camera calibration fields. Repeat steps #5 and #6 for all cameras.";
            this.txtStep7.Text = "Step #7: Verify for each camera that all peaks have been detected correctly and pixel values correlate to the detected peaks. Then click 'Save Calibration'.";
        }

        private void AppControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Builds a modifier bitmask with Shift as 1, Ctrl as 2 and Alt as 4; for example,
            // Ctrl+Shift held together gives 3.
            int mod = (Keyboard.IsKeyDown(Key.LeftShift) | Keyboard.IsKeyDown(Key.RightShift)) ? 1 << 0 : 0;
                mod = mod | ((Keyboard.IsKeyDown(Key.LeftCtrl) | Keyboard.IsKeyDown(Key.RightCtrl)) ? 1 << 1 : 0);
                mod = mod | ((Keyboard.IsKeyDown(Key.LeftAlt) | Keyboard.IsKeyDown(Key.RightAlt)) ? 1 << 2 : 0);

            // Requires Ctrl alone: mod must equal exactly 2, so Ctrl+Shift+D (mod 3) does not
            // toggle advanced mode.
            if ((e.Key == Key.D) && mod == (1 << 1))
            {
                _thisViewModel.AdvancedCalibrationMode = !_thisViewModel.AdvancedCalibrationMode;
            }
            else if ((e.Key == Key.Oem2 || e.Key == Key.H) && mod == (1 << 1))
            {
                // Shown for Ctrl+Oem2 or Ctrl+H, again with no other modifier held.
                String sMessage =
                    "Ctrl+D\t\t\t" + "Enter advanced mode." + "\r\n";

                MessageBox.Show(sMessage, "KEYBOARD SHORTCUTS");
            }
        }

        /// <summary>
        /// Setting Handled to true cancels the typed text, so any character outside 0-9 never
        /// reaches the box.
        /// </summary>
        private void WholeNumberValidation(object sender, TextCompositionEventArgs e)
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^0-9]");
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Lets only ASCII letters and digits through, for example "A7" but not "-".
        /// </summary>
        private void AlphaNumericValidation(object sender, TextCompositionEventArgs e)
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^0-9a-zA-Z]");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void DecimalNumberValidation(object sender, TextCompositionEventArgs e)
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^0-9]");
            // Digits and "." pass while everything else is blocked: "7" does not match and is
            // allowed, "." matches but is exempted, and "-" matches and is rejected.
            e.Handled = (regex.IsMatch(e.Text) && e.Text != ".");
        }

        /// <summary>
        /// A cancelled edit leaves the marker values alone; only a committed edit triggers a
        /// recompute.
        /// </summary>
        private void DG_CellEditEnding_Event(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (e.EditAction == DataGridEditAction.Commit)
            {
                _thisViewModel.UpdateMarkerValues();
            }
        }

        /// <summary>
        /// Moving to another cell also recomputes, so values are refreshed even when no commit
        /// event occurs.
        /// </summary>
        private void DG_CurrentCellChanged(object sender, EventArgs e)
        {
            _thisViewModel.UpdateMarkerValues();
        }

        /// <summary>
        /// Releasing the mouse over a grid also triggers the recompute.
        /// </summary>
        private void DG_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _thisViewModel.UpdateMarkerValues();
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // All eight camera panels are hidden first, so at most one camera's pair is visible
            // when the switch below finishes.
            this.bdCam1CalPoints.Visibility = System.Windows.Visibility.Hidden;
            this.bdCam2CalPoints.Visibility = System.Windows.Visibility.Hidden;
            this.bdCam3CalPoints.Visibility = System.Windows.Visibility.Hidden;
            this.bdCam4CalPoints.Visibility = System.Windows.Visibility.Hidden;

            this.bdCam1Markers.Visibility = System.Windows.Visibility.Hidden;
            this.bdCam2Markers.Visibility = System.Windows.Visibility.Hidden;
            this.bdCam3Markers.Visibility = System.Windows.Visibility.Hidden;
            this.bdCam4Markers.Visibility = System.Windows.Visibility.Hidden;

            // Chooses by control name, so renaming a radio button in the markup without updating
            // these cases leaves every panel hidden, as the default case does.
            switch (((RadioButton)sender).Name)
            {
                case "rbCam1":
                    this.bdCam1CalPoints.Visibility = System.Windows.Visibility.Visible;
                    this.bdCam1Markers.Visibility = System.Windows.Visibility.Visible;
                    break;
                case "rbCam2":
                    this.bdCam2CalPoints.Visibility = System.Windows.Visibility.Visible;
                    this.bdCam2Markers.Visibility = System.Windows.Visibility.Visible;
                    break;
                case "rbCam3":
                    this.bdCam3CalPoints.Visibility = System.Windows.Visibility.Visible;
                    this.bdCam3Markers.Visibility = System.Windows.Visibility.Visible;
                    break;
                case "rbCam4":
                    this.bdCam4CalPoints.Visibility = System.Windows.Visibility.Visible;
                    this.bdCam4Markers.Visibility = System.Windows.Visibility.Visible;
                    break;
                default:
                    break;
            }
        }

        private void textBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter moves focus in two cycles: P1Height, P1Width, Recess, ImageFloorOffset,
                // P3Height, P3Width, P1P2, P2P3, then back to P1Height; and the hub serial box,
                // camera 1 to 4 serial boxes, then the hub again.
                switch (((TextBox)sender).Name)
                {
                    case "textBoxP1Height":
                        this.textBoxP1Width.Focus();
                        this.textBoxP1Width.SelectAll();
                        break;
                    case "textBoxP1Width":
                        this.textBoxRecess.Focus();
                        this.textBoxRecess.SelectAll();
                        break;
                    case "textBoxRecess":
                        this.textBoxImageFloorOffset.Focus();
                        this.textBoxImageFloorOffset.SelectAll();
                        break;
                    case "textBoxP3Height":
                        this.textBoxP3Width.Focus();
                        this.textBoxP3Width.SelectAll();
                        break;
                    case "textBoxImageFloorOffset":
                        this.textBoxP3Height.Focus();
                        this.textBoxP3Height.SelectAll();
                        break;
                    case "textBoxP3Width":
                        this.textBoxP1P2.Focus();
                        this.textBoxP1P2.SelectAll();
                        break;
                    case "textBoxP1P2":
                        this.textBoxP2P3.Focus();
                        this.textBoxP2P3.SelectAll();
                        break;
                    case "textBoxP2P3":
                        this.textBoxP1Height.Focus();
                        this.textBoxP1Height.SelectAll();
                        break;
                    case "txtHubSN":
                        this.txtCam1SN.Focus();
                        this.txtCam1SN.SelectAll();
                        break;
                    case "txtCam1SN":
                        this.txtCam2SN.Focus();
                        this.txtCam2SN.SelectAll();
                        break;
                    case "txtCam2SN":
                        this.txtCam3SN.Focus();
                        this.txtCam3SN.SelectAll();
                        break;
                    case "txtCam3SN":
                        this.txtCam4SN.Focus();
                        this.txtCam4SN.SelectAll();
                        break;
                    case "txtCam4SN":
                        // Unlike the other steps, returning to the hub box does not select its
                        // text.
                        this.txtHubSN.Focus();
                        break;
                    case "PeakScanStart":
                        // Focus moves to the button before the command runs, because a default
                        // TextBox binding updates its source on lost focus and this pushes the
                        // typed scan limit first.
                        this.btnGetLines.Focus();
                        _thisViewModel.GetLineDataCmd.Execute();
                        break;
                    case "PeakScanEnd":
                        this.btnGetLines.Focus();
                        _thisViewModel.GetLineDataCmd.Execute();
                        break;
                    default:
                        // Any other text box that raises this event sends focus back to the start
                        // of the dimension cycle.
                        this.textBoxP1Height.Focus();
                        break;
                }
            }
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Skipped during InitializeComponent because _thisViewModel is not yet set.
            if (_intializing) return;

            TextBox text = (TextBox)sender;
            // Colours the text by the view model's serial-number check, black when it passes and
            // red when it fails; the text itself is never changed or blocked here.
            if (_thisViewModel.ValidateSerialNumber(text.Text)) text.Foreground = new SolidColorBrush(Colors.Black);
            else text.Foreground = new SolidColorBrush(Colors.Red);
        }
    }
}
