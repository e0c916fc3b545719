/*
 * Code-behind for a calibration page that binds the view model's wall, floor and per-camera marker
 * and cal-point collections to data grids, fills the step-by-step instruction texts and filters
 * keyboard input. The view model is read from DataContext right after InitializeComponent, so the
 * XAML must already supply it. Grid commits, current-cell changes and mouse-up all call the view
 * model's UpdateMarkerValues. The _intializing flag keeps TextChanged handling from running before
 * that view model is assigned. Camera radio buttons choose which camera's panels are visible, and
 * Enter moves focus through fixed cycles of text boxes.
 */
namespace Torbenia.LineScan.LineView.Modules.FullCalibration
{
    using System;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using OxyPlot;
    using OxyPlot.Series;
    

    /// <summary>
    /// Interaction logic for FullCalibrationPage.xaml
    /// </summary>
    public partial class FullCalibrationPage : UserControl
    {
        /// <summary>
        /// Set once in the constructor from DataContext; every handler except the radio-button and
        /// Enter-key ones dereferences it.
        /// </summary>
        private FullCalibrationPageViewModel _thisViewModel;
        /// <summary>
        /// True only while InitializeComponent runs, so TextChanged events raised as XAML sets
        /// initial text return before touching the still-null _thisViewModel.
        /// </summary>
        private bool _intializing;

        public FullCalibrationPage()
        {
            _intializing = true;
            this.InitializeComponent();
            _intializing = false;
            // The cast throws if DataContext holds another type, and a null DataContext makes the
            // ItemsSource assignments below throw, so the view model must exist once
            // InitializeComponent returns.
            _thisViewModel = (FullCalibrationPageViewModel)this.DataContext;
            
            // Wall and floor grids share the same two handlers, so an edit in either grid triggers
            // the same UpdateMarkerValues call.
            this.dgWallMarkers.ItemsSource = this._thisViewModel.UIWallMarkersList;
            this.dgWallMarkers.CellEditEnding += this.DG_CellEditEnding_Event;
            this.dgWallMarkers.CurrentCellChanged += this.DG_CurrentCellChanged;

            this.dgFloorMarkers.ItemsSource = this._thisViewModel.UIFloorMarkersList;
            this.dgFloorMarkers.CellEditEnding += this.DG_CellEditEnding_Event;
            this.dgFloorMarkers.CurrentCellChanged += this.DG_CurrentCellChanged;
            

            // Each camera's grids bind straight to that camera's collections inside G3lsCal, so
            // edits land in those objects without going through UpdateMarkerValues.
            this.dgCam1Markers.ItemsSource = this._thisViewModel.G3lsCal.Cam1.Markers;
            this.dgCam2Markers.ItemsSource = this._thisViewModel.G3lsCal.Cam2.Markers;
            this.dgCam3Markers.ItemsSource = this._thisViewModel.G3lsCal.Cam3.Markers;
            this.dgCam4Markers.ItemsSource = this._thisViewModel.G3lsCal.Cam4.Markers;
            this.dgCam1CalPoints.ItemsSource = this._thisViewModel.G3lsCal.Cam1.CalPoints;
            this.dgCam2CalPoints.ItemsSource = this._thisViewModel.G3lsCal.Cam2.CalPoints;
            this.dgCam3CalPoints.ItemsSource = this._thisViewModel.G3lsCal.Cam3.CalPoints;
            this.dgCam4CalPoints.ItemsSource = this._thisViewModel.G3lsCal.Cam4.CalPoints;

            // Selects camera 1 at start; its Checked event is what leaves only camera 1's marker
            // and cal-point panels visible.
            this.rbCam1.IsChecked = true;

            this.txtStep0.Text = "ADVANCED FULL CALIBRATION:" +
            "\nStep #1" +
            "\nThis procedure assumes that the projected image has been adjusted and centered, and the cameras tilt, pan, and rotation have been already aligned.";

            this.txtStep0.Text += "\n\nOptionally, you can save the calibration curves obtained " +
            "during a full calibration as pre-calibration curves for future mat-calibrations.";
            this.txtStep1.Text = "Also optionally, you can modify the existing hub's manufacturing info.";
            this.txtStep1.Text += "\nIf you do modify manufacturing info, gather hub and cameras serial numbers and enter them below.";
            // Dimensions and marker distances in the later steps are all entered in hundredths of
            // an inch, so 12 feet is typed as 14400.
            this.txtStep2.Text = "Step #2: Enter simulator dimensions in 1/100inch";

            this.txtStep3.Text = "Step #3: Place the floor center marker first. Then place up to 6 markers to the left and the same amount of markers to the right of the center. Keep sets of left/right markers equidistant to the center. Enter the distances from the center marker in 1/100 inch on the table below. Enter distance = 0 for left/right markers that are not present.";
            this.txtStep4.Text = "Step #4: Place up to 4 markers on the left and right walls. You can use tape or hang Line Scan calibration lines. Enter the height if each marker in 1/100 inch on the table below. Enter height = 0 for markers that are not present.";

            this.txtStep5.Text = "Step #5: Make sure sim dimensions and marker locations entries from previous steps are correct. Then check the marker location and angle values for each camera.";
            this.txtStep6.Text = "Step #6: Click 'Get Line and Peaks Data' to detect signal peak values and re-populate each camera calibration fields. Repeat for all cameras.";
            this.txtStep7.Text = "Step #7: Verify for each camera that all peaks have been detected correctly and pixel values correlate to the detected peaks. Then Save Calibration.";


        }

        /// <summary>
        /// Builds a bit mask of held modifiers (Shift 1, Ctrl 2, Alt 4) from live keyboard state,
        /// not from e.KeyboardDevice modifiers.
        /// </summary>
        private void AppControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            int modifierKeysMask = 0;

            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                modifierKeysMask += 1;
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                modifierKeysMask += 2;
            if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
                modifierKeysMask += 4;

            // Only a mask of exactly 2 is handled: Ctrl+D toggles, but Ctrl+Shift+D gives 1+2=3
            // and is ignored.
            switch (modifierKeysMask)
            {
                case 2:
                {
                    if (e.Key == Key.D)
                    {
                        // Each Ctrl+D flips the mode, so pressing it twice returns to the starting
                        // state.
                        _thisViewModel.AdvancedCalibrationMode = !_thisViewModel.AdvancedCalibrationMode;
                    }
                    else if (e.Key == Key.Oem2 || e.Key == Key.H) //ctrl + '/' or 'h' 
                    {
                        // The help box lists only the Ctrl+D shortcut.
                        MessageBox.Show(
                            "Ctrl+D" + "\t\t\t" + "Enter advanced mode.\r\n",
                            "KEYBOARD SHORTCUTS"
                            );
                    }
                    break;
                }//Ctrl
            }
        }

        /// <summary>
        /// PreviewTextInput filter: marking the event handled blocks the typed text whenever it
        /// holds any character other than 0-9.
        /// </summary>
        private void WholeNumberValidation(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]");
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Allows only ASCII letters and digits; accented letters or a hyphen match the negated
        /// class and are blocked.
        /// </summary>
        private void AlphaNumericValidation(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9a-zA-Z]");
            e.Handled = regex.IsMatch(e.Text);
        }


        private void DecimalNumberValidation(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]");
            // Uses non-short-circuit &, so input is blocked only when it holds a non-digit and is
            // not exactly "."; "7" and "." pass, "-" is blocked.
            e.Handled = regex.IsMatch(e.Text) & e.Text != ".";
        }

        /// <summary>
        /// Universal event handler for combobox and datagrid editing.
        /// </summary>
        private void DG_CellEditEnding_Event(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Cancelled edits (Escape) skip the update. CellEditEnding fires before the edited
            // value reaches the bound item, and the current-cell and mouse-up handlers call
            // UpdateMarkerValues again afterward.
            if (e.EditAction == DataGridEditAction.Commit)
            {
                _thisViewModel.UpdateMarkerValues();
            }
        }

        /// <summary>
        /// Universal event handler for datagrid current cell changes.
        /// </summary>
        private void DG_CurrentCellChanged(object sender, EventArgs e)
        {
            // Runs on every cell move, including moves without any edit, so UpdateMarkerValues may
            // run many times per session.
            _thisViewModel.UpdateMarkerValues();
        }

        private void DG_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _thisViewModel.UpdateMarkerValues();
        }

        /// <summary>
        /// Hides all eight camera borders first, then shows the chosen camera's pair, so at most
        /// one camera's panels are visible; an unknown sender name leaves all hidden.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rb = (RadioButton)sender;
            this.bdCam1CalPoints.Visibility = Visibility.Collapsed;
            this.bdCam2CalPoints.Visibility = Visibility.Collapsed;
            this.bdCam3CalPoints.Visibility = Visibility.Collapsed;
            this.bdCam4CalPoints.Visibility = Visibility.Collapsed;
            this.bdCam1Markers.Visibility = Visibility.Collapsed;
            this.bdCam2Markers.Visibility = Visibility.Collapsed;
            this.bdCam3Markers.Visibility = Visibility.Collapsed;
            this.bdCam4Markers.Visibility = Visibility.Collapsed;

            switch (rb.Name)
            {
                case "rbCam1":
                    {
                        this.bdCam1CalPoints.Visibility = Visibility.Visible;
                        this.bdCam1Markers.Visibility = Visibility.Visible;
                        break;
                    }
                case "rbCam2":
                    {
                        this.bdCam2CalPoints.Visibility = Visibility.Visible;
                        this.bdCam2Markers.Visibility = Visibility.Visible;
                        break;
                    }
                case "rbCam3":
                    {
                        this.bdCam3CalPoints.Visibility = Visibility.Visible;
                        this.bdCam3Markers.Visibility = Visibility.Visible;
                        break;
                    }
                case "rbCam4":
                    {
                        this.bdCam4CalPoints.Visibility = Visibility.Visible;
                        this.bdCam4Markers.Visibility = Visibility.Visible;
                        break;
                    }
                default: { break; }
            }
        }


        /// <summary>
        /// Enter cycles dimension boxes P1 height, P1 width, P3 height, P3 width, P1P2, P2P3, back
        /// to P1 height, and serial boxes hub, cam1 to cam4, back to hub.
        /// </summary>
        private void textBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                switch (((TextBox)sender).Name)
                {
                    case "textBoxP1Height": { this.textBoxP1Width.Focus(); this.textBoxP1Width.SelectAll(); break; }
                    case "textBoxP1Width": { this.textBoxP3Height.Focus(); this.textBoxP3Height.SelectAll(); break; }
                    case "textBoxP3Height": { this.textBoxP3Width.Focus(); this.textBoxP3Width.SelectAll(); break; }
                    case "textBoxP3Width": { this.textBoxP1P2.Focus(); this.textBoxP1P2.SelectAll(); break; }
                    case "textBoxP1P2": { this.textBoxP2P3.Focus(); this.textBoxP2P3.SelectAll(); break; }
                    // Wrapping back to the first box focuses it without SelectAll, unlike the
                    // other moves.
                    case "textBoxP2P3": { this.textBoxP1Height.Focus(); break; }
                    case "txtHubSN": { this.txtCam1SN.Focus(); this.txtCam1SN.SelectAll(); break; }
                    case "txtCam1SN": { this.txtCam2SN.Focus(); this.txtCam2SN.SelectAll(); break; }
                    case "txtCam2SN": { this.txtCam3SN.Focus(); this.txtCam3SN.SelectAll(); break; }
                    case "txtCam3SN": { this.txtCam4SN.Focus(); this.txtCam4SN.SelectAll(); break; }
                    case "txtCam4SN": { this.txtHubSN.Focus(); break; }
                    // A box not in either cycle sends focus to textBoxP1Height.
                    default: { this.textBoxP1Height.Focus(); break; }
                }
            }
        }

        /// <summary>
        /// Recolors the sender on each text change by serial-number validity: black when
        /// ValidateSerialNumber accepts the text, red otherwise; a new brush is created per change.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_intializing)
            {
                return;
            }
            TextBox tBox = (TextBox)sender;
            if (_thisViewModel.ValidateSerialNumber(tBox.Text))
            {
                tBox.Foreground = new SolidColorBrush(Colors.Black);
            }
            else
            {
                tBox.Foreground = new SolidColorBrush(Colors.Red);
            }
        }
    }
}
