/*
 * Backs a page that sends short text commands to the hub over gRPC. Commands come from preset
 * buttons, from a space-separated list, or from a text block that is typed in or loaded from a
 * JSON file. Every send goes through SendToHub, which does nothing while HubConnected is false.
 * HubConnected is read from the gRPC client at construction and then kept current by the
 * GrpcConnectionChangedEvent subscription. The page class only takes its view model from
 * DataContext.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.Events;
using Torbenia.LineScan.LineView.Modules.SerialControls.Properties;

using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;

namespace Torbenia.LineScan.LineView.Modules.SerialControls
{
    /// <summary>
    /// Bindable state and commands for the page. Setters use SetProperty, so the bound controls
    /// refresh when values change.
    /// </summary>
    internal class SerialControlsPageViewModel : BindableBase
    {
        private Prism.Events.IEventAggregator _eventAggregator;
        private IG3lsHubGrpcClients _grpcService;

        /// <summary>
        /// Mirrors the hub connection. SendToHub returns early when this is false, so no user
        /// action reaches the hub while disconnected.
        /// </summary>
        private bool _hubConnected = false;
        private bool _camera_1_checked = false;
        private bool _camera_2_checked = false;
        private bool _camera_3_checked = false;
        private bool _camera_4_checked = false;

        /// <summary>
        /// Starts true to match the initial SelectedCamera of All.
        /// </summary>
        private bool _all_cameras_checked = true;

        private CameraSelection _selectedCamera = CameraSelection.All;

        /// <summary>
        /// Default list of three four-character commands separated by single spaces, which
        /// TXSingleCommands sends one at a time.
        /// </summary>
        private string _singleCommands = "L001 b001 *001";
        private string _blockData = null;
        /// <summary>
        /// Kept as text because it is bound to a text box. It is parsed to milliseconds in
        /// TXSingleCommands.
        /// </summary>
        private string _txPause = "100";
        /// <summary>
        /// Initial text shown before any four-character command has been sent. It already carries
        /// the prefix that the LastTXCommand setter adds.
        /// </summary>
        private string _lastCommand = "LAST TX COMMAND:  -";
        private string _dataRX = null;
        /// <summary>
        /// Records whether the offset warning has been shown. Until it is true, the offset buttons
        /// only show the warning and send nothing.
        /// </summary>
        private bool _shown = false;

        /// <summary>
        /// The numeric values match the camera numbers, and All is 0.
        /// </summary>
        public enum CameraSelection : int { All = 0, One = 1, Two = 2, Three = 3, Four = 4 }

        /// <summary>
        /// Subscribes to connection changes first, then reads the client's current state. This
        /// keeps HubConnected correct even before any change event arrives.
        /// </summary>
        public SerialControlsPageViewModel(Prism.Events.IEventAggregator ea, Torbenia.LineScan.LineView.Core.Services.LogService logService, IG3lsHubGrpcClients grpcService){
            _grpcService = grpcService;
            _eventAggregator = ea;

            // react to loss of connection
            _eventAggregator.GetEvent<GrpcConnectionChangedEvent>().Subscribe(connected => HubConnected = connected);
            var v = _grpcService.Connected;
            HubConnected = _grpcService.Connected;

            // Fixed path in the user's temp folder. ShowCommands rewrites this file each time
            // before opening it.
            this.PDF = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "sercom.pdf");

            Core.Log.Record(Core.Log.LineViewLogLevel.INFO, Core.Log.LineViewLogCategory.SYSTEM, "SerialControls Module constructed");
        }

        public string PDF { get; set; }

        public bool HubConnected { get => _hubConnected; set => SetProperty(ref _hubConnected, value); }
        /// <summary>
        /// The four camera setters and the All setter change SelectedCamera only when the box is
        /// checked. Unchecking a box leaves the selection as it was, so the last box checked wins.
        /// </summary>
        public bool Camera1Checked { get => _camera_1_checked; set { SetProperty(ref _camera_1_checked, value); if (value) { SelectedCamera = CameraSelection.One; } } }
        public bool Camera2Checked { get => _camera_2_checked; set { SetProperty(ref _camera_2_checked, value); if (value) { SelectedCamera = CameraSelection.Two; } } }
        public bool Camera3Checked { get => _camera_3_checked; set { SetProperty(ref _camera_3_checked, value); if (value) { SelectedCamera = CameraSelection.Three; } } }
        public bool Camera4Checked { get => _camera_4_checked; set { SetProperty(ref _camera_4_checked, value); if (value) { SelectedCamera = CameraSelection.Four; } } }

        public bool AllCamerasChecked { get => _all_cameras_checked; set { SetProperty(ref _all_cameras_checked, value); if (value) { SelectedCamera = CameraSelection.All; } } }
        private CameraSelection SelectedCamera { get => _selectedCamera; set => SetProperty(ref _selectedCamera, value); }

        public string SingleCommands { get => _singleCommands; set => SetProperty(ref _singleCommands, value); }
        public string TXPause { get => _txPause; set => SetProperty(ref _txPause, value); }
        public string BlockData { get => _blockData; set => SetProperty(ref _blockData, value); }
        /// <summary>
        /// The setter stores the value with the prefix added. The getter returns the prefixed text,
        /// e.g. setting "L001" stores "LAST TX COMMAND:  L001". Assigning the getter's value back
        /// would add the prefix twice.
        /// </summary>
        public string LastTXCommand { get => _lastCommand; set => SetProperty(ref _lastCommand, "LAST TX COMMAND:  " + value); }
        public string DataRX { get => _dataRX; set => SetProperty(ref _dataRX, value); }

        /// <summary>
        /// Held only in memory, so the offset warning appears again for each new view model
        /// instance.
        /// </summary>
        public bool Shown { get => _shown; set => SetProperty(ref _shown, value); }

        #region ICommand commands
        // regular DelegateCommands
        public DelegateCommand TXSingleCmd { get => _txSingles ?? (_txSingles = new DelegateCommand(TXSingleCommands));  }
        private DelegateCommand _txSingles;

        public DelegateCommand OpenFileCmd { get => _openFile ?? (_openFile = new DelegateCommand(OpenJSONFile)); }
        private DelegateCommand _openFile;

        public DelegateCommand TXBlockCmd { get => _txBlock ?? (_txBlock = new DelegateCommand(TXBlockData));  }
        private DelegateCommand _txBlock;

        public DelegateCommand ClearRXTextCmd { get => _clearRXText ?? (_clearRXText = new DelegateCommand(ClearRXData));  }
        private DelegateCommand _clearRXText;

        public DelegateCommand ShowCommandsCmd { get => _showCommands ?? (_showCommands = new DelegateCommand(ShowCommands));  }
        private DelegateCommand _showCommands;

        // Offset UP and DOWN buttons
        public DelegateCommand OffsetUPCmd { get => _offsetUp ?? (_offsetUp = new DelegateCommand(buttonOffsetUP_Click));  }
        private DelegateCommand _offsetUp;
        public DelegateCommand OffsetDownCmd { get => _offsetDown ?? (_offsetDown = new DelegateCommand(buttonOffsetDN_Click));  }
        private DelegateCommand _offsetDown;

        public DelegateCommand GetPreCalCmd { get => _getPreCal ?? (_getPreCal = new DelegateCommand(buttonPreCalRead_Click));  }
        private DelegateCommand _getPreCal;

        public DelegateCommand LightsONCmd { get => _lightsOn ?? (_lightsOn = new DelegateCommand(buttonLighON_Click));  }
        private DelegateCommand _lightsOn;

        public DelegateCommand LightsOFFCmd { get => _lightsOff ?? (_lightsOff = new DelegateCommand(buttonLightOFF_Click));  }
        private DelegateCommand _lightsOff;

        public DelegateCommand GetSerNumCmd { get => _getSerNum ?? (_getSerNum = new DelegateCommand(buttonSerNumRead_Click));  }
        private DelegateCommand _getSerNum;

        public DelegateCommand RedCmd { get => _red ?? (_red = new DelegateCommand(buttonRed_Click));  }
        private DelegateCommand _red;

        public DelegateCommand GreenCmd { get => _green ?? (_green = new DelegateCommand(buttonGreen_Click));  }
        private DelegateCommand _green;

        public DelegateCommand BlueCmd { get => _blue ?? (_blue = new DelegateCommand(buttonBlue_Click));  }
        private DelegateCommand _blue;

        public DelegateCommand YellowCmd { get => _yellow ?? (_yellow = new DelegateCommand(buttonYellow_Click));  }
        private DelegateCommand _yellow;

        public DelegateCommand MagentaCmd { get => _magenta ?? (_magenta = new DelegateCommand(buttonMagenta_Click));  }
        private DelegateCommand _magenta;

        public DelegateCommand CyanCmd { get => _cyan ?? (_cyan = new DelegateCommand(buttonCyan_Click));  }
        private DelegateCommand _cyan;

        public DelegateCommand WhiteCmd { get => _white ?? (_white = new DelegateCommand(buttonWhite_Click));  }
        private DelegateCommand _white;

        public DelegateCommand PulseCmd { get => _pulse ?? (_pulse = new DelegateCommand(buttonPulse_Click));  }
        private DelegateCommand _pulse;

        public DelegateCommand Dim10Cmd { get => _dim10 ?? (_dim10 = new DelegateCommand(buttonDim10_Click));  }
        private DelegateCommand _dim10;

        public DelegateCommand Dim20Cmd { get => _dim20 ?? (_dim20 = new DelegateCommand(buttonDim20_Click));  }
        private DelegateCommand _dim20;

        public DelegateCommand Dim50Cmd { get => _dim50 ?? (_dim50 = new DelegateCommand(buttonDim50_Click));  }
        private DelegateCommand _dim50;

        public DelegateCommand Dim70Cmd { get => _dim70 ?? (_dim70 = new DelegateCommand(buttonDim70_Click));  }
        private DelegateCommand _dim70;

        public DelegateCommand Dim80Cmd { get => _dim80 ?? (_dim80 = new DelegateCommand(buttonDim80_Click));  }
        private DelegateCommand _dim80;

        public DelegateCommand Dim100Cmd { get => _dim100 ?? (_dim100 = new DelegateCommand(buttonDim100_Click));  }
        private DelegateCommand _dim100;


        public DelegateCommand OffCmd { get => _off ?? (_off = new DelegateCommand(buttonOFF_Click));  }
        private DelegateCommand _off;

        public DelegateCommand VersionCmd { get => _version ?? (_version = new DelegateCommand(buttonVersion_Click));  }
        private DelegateCommand _version;

        public DelegateCommand ClockCmd { get => _clk ?? (_clk = new DelegateCommand(buttonCLKState_Click));  }
        private DelegateCommand _clk;

        public DelegateCommand SynchCmd { get => _synch ?? (_synch = new DelegateCommand(buttonSynch_Click));  }
        private DelegateCommand _synch;
        #endregion



        #region Event / Message handlers
        /// <summary>
        /// Appends a fixed string followed by a " | " separator to DataRX. Each += raises its own
        /// change notification.
        /// </summary>
        private void ReceivedFromHub()
        {
            string Data = "test data";
            DataRX += Data;
            DataRX += " | ";
        }
        #endregion

        #region helper methods
        /// <summary>
        /// Wraps the text in a SendRgbTestCommandRequest and calls the hub. When disconnected it
        /// returns silently, with no message and no log entry.
        /// </summary>
        private void SendToHub(string DataToSend)
        {
            if (!HubConnected) return;

            // Only four-character texts update the last-command display. For example, "L001" is
            // shown, but a JSON block or an empty string leaves the previous value.
            if (DataToSend.Length == 4) LastTXCommand = DataToSend;

            Torbenia.G3Ls.SendRgbTestCommandRequest req = new Torbenia.G3Ls.SendRgbTestCommandRequest();
            req.Command = DataToSend;

            try
            {
                // call the gRPC service to send the data to the serial manager
                _grpcService.HubInterface.SendRgbTestCommand(req);
            }
            catch (Exception E)
            {
                string err = "SerialControls: Error in SendToHub(): " + E.Message;
                Core.Log.Record(Core.Log.LineViewLogLevel.ERROR, Core.Log.LineViewLogCategory.SYSTEM, err);
                // Recognises the hub's length error by its message text and shows the actual
                // length sent. For example, "L01" reports "received command of length 3". Any
                // other failure shows the raw exception message. Both cases are logged first.
                if (E.Message.Contains(("[SERIAL_MANAGER] Expected a command of length 4;")))
                {
                    MessageBox.Show($"SendRgbTestCommand(): [SERIAL_MANAGER] Expected a command of length 4; received command of length {DataToSend.Length}", "SerialControls: Error in SendToHub()", MessageBoxButton.OK, MessageBoxImage.Error);
                } else
                {
                    MessageBox.Show(E.Message, "SerialControls: Error in SendToHub()", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// With no space, SingleCommands is sent as one command. Otherwise it is split and sent
        /// piece by piece with TXPause between sends. A null SingleCommands passes the empty check
        /// and throws on Contains inside the try, where it is logged.
        /// </summary>
        private void TXSingleCommands()
        {
            if (SingleCommands == string.Empty) return;

            try
            {
                if (SingleCommands.Contains(' ')) 
                {
                    int txDelay;
                    // If TXPause is not an integer, the pause falls back to 100 ms. The fallback
                    // is written back so the text box shows the value actually used.
                    if (!int.TryParse(TXPause, out txDelay))
                    {
                        txDelay = 100;
                        TXPause = txDelay.ToString();
                    }

                    // Splitting on one space means consecutive spaces produce empty entries. Those
                    // are still passed to SendToHub as empty strings.
                    string[] commands = SingleCommands.Split(' ');
                    for (int i = 0; i < commands.Length; i++)
                    {
                        SendToHub(commands[i]);

                        // There is no pause after the last command. At the default of 100, "L001
                        // b001 *001" sends three commands with two 100 ms sleeps in between. The
                        // sleeps run on the thread that invoked the command.
                        if (i != commands.Length - 1)
                            Thread.Sleep(txDelay);
                    }
                }
                else
                {
                    SendToHub(SingleCommands);
                }
            }
            catch (Exception E)
            {
                string err = "SerialControls: Error in TXSingleCommands(): " + E.Message;
                Core.Log.Record(Core.Log.LineViewLogLevel.ERROR, Core.Log.LineViewLogCategory.SYSTEM, err);
            }
        }

        /// <summary>
        /// Loads a file's text into BlockData for review or editing; it does not send anything. The
        /// same 1000-character limit is checked again in TXBlockData, because BlockData can also be
        /// typed in directly.
        /// </summary>
        private void OpenJSONFile()
        {
            try
            {
                OpenFileDialog openFileDialog;
                openFileDialog = new OpenFileDialog
                {
                    Title = "Select JSON pre-calibration File",
                    FileName = "",
                    DefaultExt = "*.json",
                    Filter = "JSON pre-calibration Files (*.json)|*.json|All files (*.*)|*.*"
                };
                if (openFileDialog.ShowDialog() == true)
                {
                    string data = File.ReadAllText(openFileDialog.FileName);
                    if (data == null || data == string.Empty)
                    {
                        MessageBox.Show("Selected file does not have valid text information.", "Open condensed JSON pre-cal file", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    // Rejects long files before they reach BlockData. A 1001-character file is
                    // refused and BlockData keeps its previous content.
                    if (data.Length > 1000)
                    {
                        MessageBox.Show("Selected file exceeds 1000 characters.\nMake sure JSON files are in minimal, condensed format.", "Open condensed JSON pre-cal file", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    BlockData = data;
                }
            }
            catch
            {
                // Any failure while reading the chosen file, such as a missing file or denied
                // access, ends here with a generic message and nothing logged.
                MessageBox.Show("Error while opening the pre-cal file", "Open condensed JSON pre-cal file", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        
        /// <summary>
        /// Sends the whole block as a single command after checking that it is not empty and is at
        /// most 1000 characters. Any hub rejection is reported by SendToHub's error dialog.
        /// </summary>
        private void TXBlockData()
        {
            if ((BlockData == null) || (BlockData == String.Empty))
            {
                MessageBox.Show("Block Data has not been set.\nType or paste the information into the block data filed.", "TX Block Data", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (BlockData.Length > 1000)
            {
                MessageBox.Show("Block Data cannot exceed 1000 characters.\nMake sure JSON files are in minimal, condensed format.", "TX Block Data", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            SendToHub(BlockData);
        }

        private void ClearRXData()
        {
            // Resets to an empty string rather than null, so later += appends start from empty
            // text.
            DataRX = "";
        }

        private void ShowCommands()
        {
            // Delete throws if the viewer still holds the file from an earlier open; the copy
            // already in the temp folder is then opened instead.
            try
            {
                if (System.IO.File.Exists(PDF)) File.Delete(PDF);
                // Copies the embedded PDF resource to the temp path on every call, replacing any
                // earlier copy.
                File.WriteAllBytes(PDF, Torbenia.LineScan.LineView.Modules.SerialControls.Properties.Resources.Serial_Commands_20230509);
            }
            catch (IOException E)
            {
                Core.Log.Record(Core.Log.LineViewLogLevel.ERROR, Core.Log.LineViewLogCategory.SYSTEM, "SerialControls: Error in ShowCommands(): " + E.Message);
            }
            Process.Start(PDF);
        }


        /// these methods are button clicks in the legacy program
        private void buttonOffsetUP_Click()
        {
            // The first press only shows the warning and drops the command. Later presses send
            // normally.
            if (!Shown)
            {
                ShowOffsetWarning();
                return;
            }

            SendToHub("O101");
        }
        private void buttonOffsetDN_Click()
        {
            if (!Shown)
            {
                ShowOffsetWarning();
                return;
            }

            SendToHub("O001");
        }

        private void buttonLighON_Click()
        {
            SendToHub("L001");
        }

        private void buttonYellow_Click()
        {
            SendToHub("y100");
        }

        private void buttonWhite_Click()
        {
            SendToHub("w100");
        }

        private void buttonOFF_Click()
        {
            SendToHub("o001");
        }

        /// <summary>
        /// Dim levels are zero-padded to three digits so every command stays four characters long,
        /// e.g. "%020".
        /// </summary>
        private void buttonDim100_Click()
        {
            SendToHub("%100");
        }
        private void buttonDim20_Click()
        {
            SendToHub("%020");
        }
        private void buttonDim10_Click()
        {
            SendToHub("%010");
        }
        private void buttonDim50_Click()
        {
            SendToHub("%050");
        }
        private void buttonDim70_Click()
        {
            SendToHub("%070");
        }
        private void buttonDim80_Click()
        {
            SendToHub("%080");
        }

        private void buttonCyan_Click()
        {
            SendToHub("c100");
        }

        private void buttonGreen_Click()
        {
            SendToHub("g100");
        }

        private void buttonBlue_Click()
        {
            SendToHub("b100");
        }

        private void buttonMagenta_Click()
        {
            SendToHub("m100");
        }

        private void buttonPulse_Click()
        {
            SendToHub("*001");
        }

        private void buttonLightOFF_Click()
        {
            SendToHub("L000");
        }

        private void buttonRed_Click()
        {
            SendToHub("r100");
        }

        private void buttonPreCalRead_Click()
        {
            SendToHub("PC_R");
        }

        private void buttonSerNumRead_Click()
        {
            SendToHub("SN_R");
        }

        /// <summary>
        /// The dashes pad single-letter commands to the four characters that SendToHub records as
        /// the last command.
        /// </summary>
        private void buttonVersion_Click()
        {
            SendToHub("v---");
        }
        private void buttonCLKState_Click()
        {
            SendToHub("?---");
        }

        private void buttonSynch_Click()
        {
            SendToHub("s---");
        }

        /// <summary>
        /// Sets Shown only after the dialog is closed. Both offset buttons share this flag, so one
        /// warning unlocks both.
        /// </summary>
        private void ShowOffsetWarning()
        {
            MessageBox.Show(
                $"It is better to adjust the signal offset from the Profile Viewer tab and see level changes in real time.\n\n" +
                $"This message will not be displayed again and offset buttons will be fully functional.",
                "SerialControls: Offset Control Warning",
                MessageBoxButton.OK, MessageBoxImage.Warning);
            Shown = true;

        }

        #endregion

    }


    /// <summary>
    /// Interaction logic for SerialControlsPage.xaml
    /// </summary>
    public partial class SerialControlsPage : UserControl
    {
        /// <summary>
        /// Reference to the view model taken from the page's DataContext.
        /// </summary>
        SerialControlsPageViewModel _viewModel;

        public SerialControlsPage()
        {
            InitializeComponent();

            // Read after InitializeComponent has applied the page's XAML. A DataContext of another
            // type makes this cast throw. A null DataContext leaves _viewModel null.
            _viewModel = (SerialControlsPageViewModel)DataContext;
        }
    }
}
