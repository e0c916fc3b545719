/*
 * Handles the camera align page's input: keyboard shortcuts, digit-only text entry and camera
 * radio button checks, all working through the view model taken from the page's DataContext. The
 * constructor picks up that view model and sets the start state to tilt checking, plane 1 and
 * camera 1. The key handler does nothing until the view model reports a gRPC connection; after
 * that, F1 to F4 pick or toggle cameras, C starts or stops the loop, and Shift+H or Shift+Oem2
 * shows a shortcut list. A checked camera radio button bolds and reveals that camera's labels for
 * whichever check mode is active: tilt, rotation or pan.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Torbenia.LineScan.LineView.Modules.CameraAlign
{
    /// <summary>
    /// Interaction logic for CameraAlignPage.xaml
    /// </summary>
    public partial class CameraAlignPage : UserControl
    {
        private CameraAlignPageViewModel _viewModel;

        public CameraAlignPage()
        {
            InitializeComponent();
            // The view model must already be the DataContext once InitializeComponent returns; a
            // DataContext of another type throws InvalidCastException here, and a null one makes
            // the next line throw NullReferenceException.
            _viewModel = (CameraAlignPageViewModel)DataContext;
            // These defaults are set on the view model, not on controls, so any bound radio
            // buttons show tilt mode, plane 1 and camera 1 from the start.
            _viewModel.CheckingTilt = true;
            _viewModel.Plane1 = true;
            _viewModel.Camera1Selected = true;
        }


        // On key down event of the window, recognize common shortcut keys and perform operation.
        // F keys set camera selection radio buttons
        // Shift+H key shows keyboard shortcut pop-up window
        // C key used to start/stop continuous scanning
        private void AppControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Each flag is true if either the left or the right key is held, read from the live
            // keyboard state at the moment of the event.
            bool isAnyCtrlDown, isAnyAltDown, isAnyShiftDown;

            //Make sure g3ls Server is attached
            if (!_viewModel.GRPCConnected)
            {
                // While disconnected every shortcut is ignored, even the help box. The handler
                // never sets e.Handled, so in all cases the key still goes on to the focused
                // control.
                return;
            }

            // Are any keys down?
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                isAnyShiftDown = true;
            else
                isAnyShiftDown = false;

            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                isAnyCtrlDown = true;
            else
                isAnyCtrlDown = false;

            if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
                isAnyAltDown = true;
            else
                isAnyAltDown = false;

            // Normal press of F1, F2, F3, F4
            if (((e.Key == Key.F1) || (e.Key == Key.F2) || (e.Key == Key.F3) || (e.Key == Key.F4)) && (isAnyCtrlDown == false) && (isAnyAltDown == false) && (isAnyShiftDown == false))
            {
                // Make only one selection
                _viewModel.Camera1Selected = false;
                // Clearing all four flags before setting one leaves exactly one camera selected;
                // e.g. cameras 1 and 2 selected, then plain F3, gives only camera 3.
                _viewModel.Camera2Selected = false;
                _viewModel.Camera3Selected = false;
                _viewModel.Camera4Selected = false;

                if (e.Key == Key.F1) { _viewModel.Camera1Selected = true; }
                if (e.Key == Key.F2) { _viewModel.Camera2Selected = true;}
                if (e.Key == Key.F3) { _viewModel.Camera3Selected = true; }
                if (e.Key == Key.F4) { _viewModel.Camera4Selected = true; }

                return;
            }
            // Shift + press of F1, F2, F3, F4
            else if (( (e.Key == Key.F1) || (e.Key == Key.F2) || (e.Key == Key.F3) || (e.Key == Key.F4))  && (isAnyCtrlDown == false) && (isAnyAltDown == false) && (isAnyShiftDown == true))
            {
                // Toggle each key pressed
                if (e.Key == Key.F1) { _viewModel.Camera1Selected = !_viewModel.Camera1Selected; }
                // Each Shift+F key flips only its own camera, so several cameras can be selected
                // at once, or none: Shift+F1 with only camera 1 selected leaves no camera
                // selected.
                if (e.Key == Key.F2) { _viewModel.Camera2Selected = !_viewModel.Camera2Selected; }
                if (e.Key == Key.F3) { _viewModel.Camera3Selected = !_viewModel.Camera3Selected; }
                if (e.Key == Key.F4) { _viewModel.Camera4Selected = !_viewModel.Camera4Selected; }
                return;
            }
            else if (e.Key == Key.C)
            {
                // No modifier flags are checked here, so Shift+C or Ctrl+C also start or stop the
                // loop.
                _viewModel.Start_Stop_Loop();
            }
            else if ((e.Key == Key.Oem2) || (e.Key == Key.H))
            {
                // Only Shift with no Ctrl or Alt opens the list. Oem2 is the slash and question
                // mark key on a US keyboard, so Shift+Oem2 is the '?' key.
                if ((isAnyCtrlDown == false) && (isAnyAltDown == false) && (isAnyShiftDown == true))
                {
                    // MessageBox.Show is modal, so this handler does not return until the user
                    // closes the box.
                    MessageBox.Show(   "F1 [F2, F3, F4]\t\tSelect single camera\r\n"
                                     + "Shift+F1 [F2, F3, F4]\tSelect/deselect cameras\r\n"
                                     + "C\t\t\tStart/stop continuous scan\r\n"
                                     + "Ctrl+M\t\t\tShow Pixel Min/Max\r\n"
                                     + "Ctrl+O\t\t\tSignal offset adjustment\r\n"
                                     + "Ctrl+L\t\t\tContinuous line scan rate\r\n"
                                     + "Ctrl+P\t\t\tCamera/LEDs power\r\n"
                                     + "Ctrl+R\t\t\tReference plots\r\n"
                                     + "Ctrl+F\t\t\tSignal filters\r\n"
                                     + "Ctrl+Z\t\t\tRing buffer\r\n"
                                     + "Ctrl+B\t\t\tBaselines\r\n"
                                     + "Ctrl+T\t\t\tTracking\r\n"
                                     + "Ctrl+A\t\t\tMost used advanced controls\r\n",
                                     "KEYBOARD SHORTCUTS");
                } // isAnyAltDown == false...
            } // (e.Key == Key.Oem2)...
        }

        // Validation triggered on each key stroke. Text property always gets the value that the user sees, even when it is not final
        //
        // To verify text input, we could capture the PreviewTextInput event and check the text. This is the optimal event to check
        // for text input validation (instead of using the TextChanged event). The reason is of this recommendation that
        // PreviewTextInput supports all input methods and gets around some of the issues with the TextChanged event.
        // To check input validation of a masked text box, use the TextChanged event to check if the value of the TextBox.Text property is valid.
        // See https://msdn.microsoft.com/en-us/library/system.windows.controls.textbox.textchanged(v=vs.110)
        // and https://msdn.microsoft.com/en-us/library/system.windows.input.keyboard.previewtextinput#examples
        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            // The pattern matches any run of non-digit characters, so IsMatch is true if the typed
            // text holds even one of them. For example, "7" passes, while "-" or "7a" is rejected
            // as a whole.
            Regex regex = new Regex("[^0-9]+");
            // Setting Handled to true in PreviewTextInput cancels the text before the TextBox
            // receives it.
            e.Handled = regex.IsMatch(e.Text);
        }

        private void rbCamX_Checked(object sender, RoutedEventArgs e)
        {
            // The cast assumes this handler is attached only to RadioButtons; any other sender
            // throws InvalidCastException.
            RadioButton rb = (RadioButton)sender;
            string label;

            // Only one mode's labels change per check, in priority order: tilt, then rotation,
            // then pan. If none of the three flags is true, no label changes.
            if (_viewModel.CheckingTilt)
            {
                // All four cameras' tilt labels are reset first, so after the switch exactly one
                // state label is bold and one action label is visible. Hidden keeps each label's
                // layout space, so the panel does not shift.
                lblCam1TiltState.FontWeight     = FontWeights.Normal;
                lblCam1TiltAction.Visibility    = Visibility.Hidden;
                lblCam2TiltState.FontWeight     = FontWeights.Normal;
                lblCam2TiltAction.Visibility    = Visibility.Hidden;
                lblCam3TiltState.FontWeight     = FontWeights.Normal;
                lblCam3TiltAction.Visibility    = Visibility.Hidden;
                lblCam4TiltState.FontWeight     = FontWeights.Normal;
                lblCam4TiltAction.Visibility    = Visibility.Hidden;
                label = rb.Name;

                // The button is matched by its XAML name. A name other than rbCam1 to rbCam4 falls
                // through to default, which leaves all four cameras' labels reset.
                switch (label)
                {
                    case ("rbCam1"):
                        {
                            lblCam1TiltState.FontWeight     = FontWeights.Bold;
                            lblCam1TiltAction.Visibility    = Visibility.Visible;
                            break;
                        }
                    case ("rbCam2"):
                        {
                            lblCam2TiltState.FontWeight     = FontWeights.Bold;
                            lblCam2TiltAction.Visibility    = Visibility.Visible;
                            break;
                        }
                    case ("rbCam3"):
                        {
                            lblCam3TiltState.FontWeight     = FontWeights.Bold;
                            lblCam3TiltAction.Visibility    = Visibility.Visible;
                            break;
                        }
                    case ("rbCam4"):
                        {
                            lblCam4TiltState.FontWeight     = FontWeights.Bold;
                            lblCam4TiltAction.Visibility    = Visibility.Visible;
                            break;
                        }
                    default:
                        break;
                } // switch
            } // if (_viewModel.CheckingTilt)
            else if (_viewModel.CheckingRotation)
            {
                // The same reset-then-highlight steps as the tilt branch, applied to the rotation
                // labels.
                lblCam1RotationState.FontWeight     = FontWeights.Normal;
                lblCam1RotationAction.Visibility    = Visibility.Hidden;
                lblCam2RotationState.FontWeight     = FontWeights.Normal;
                lblCam2RotationAction.Visibility    = Visibility.Hidden;
                lblCam3RotationState.FontWeight     = FontWeights.Normal;
                lblCam3RotationAction.Visibility    = Visibility.Hidden;
                lblCam4RotationState.FontWeight     = FontWeights.Normal;
                lblCam4RotationAction.Visibility    = Visibility.Hidden;
                label                   = rb.Name;

                switch (label)
                {
                    case ("rbCam1"):
                        {
                            lblCam1RotationState.FontWeight     = FontWeights.Bold;
                            lblCam1RotationAction.Visibility    = Visibility.Visible;
                            break;
                        }
                    case ("rbCam2"):
                        {
                            lblCam2RotationState.FontWeight     = FontWeights.Bold;
                            lblCam2RotationAction.Visibility    = Visibility.Visible;
                            break;
                        }
                    case ("rbCam3"):
                        {
                            lblCam3RotationState.FontWeight     = FontWeights.Bold;
                            lblCam3RotationAction.Visibility    = Visibility.Visible;
                            break;
                        }
                    case ("rbCam4"):
                        {
                            lblCam4RotationState.FontWeight     = FontWeights.Bold;
                            lblCam4RotationAction.Visibility    = Visibility.Visible;
                            break;
                        }
                    default:
                        break;
                } // switch
            } // if (_viewModel.CheckingRotation)
            else if (_viewModel.CheckingPan)
            {
                // The same reset-then-highlight steps, applied to the pan labels.
                lblCam1PanState.FontWeight      = FontWeights.Normal;
                lblCam1PanAction.Visibility     = Visibility.Hidden;
                lblCam2PanState.FontWeight      = FontWeights.Normal;
                lblCam2PanAction.Visibility     = Visibility.Hidden;
                lblCam3PanState.FontWeight      = FontWeights.Normal;
                lblCam3PanAction.Visibility     = Visibility.Hidden;
                lblCam4PanState.FontWeight      = FontWeights.Normal;
                lblCam4PanAction.Visibility     = Visibility.Hidden;
                label = rb.Name;

                switch (label)
                {
                    case ("rbCam1"):
                        {
                            lblCam1PanState.FontWeight      = FontWeights.Bold;
                            lblCam1PanAction.Visibility     = Visibility.Visible;
                            break;
                        }
                    case ("rbCam2"):
                        {
                            lblCam2PanState.FontWeight  = FontWeights.Bold;
                            lblCam2PanAction.Visibility = Visibility.Visible;
                            break;
                        }
                    case ("rbCam3"):
                        {
                            lblCam3PanState.FontWeight  = FontWeights.Bold;
                            lblCam3PanAction.Visibility = Visibility.Visible;
                            break;
                        }
                    case ("rbCam4"):
                        {
                            lblCam4PanState.FontWeight  = FontWeights.Bold;
                            lblCam4PanAction.Visibility = Visibility.Visible;
                            break;
                        }
                    default:
                        break;
                } // switch
            } // if (_viewModel.CheckingPan)
        } // rbCamX_Checked
    } // class
} // namespace TORBENIA
