/*
 * Backs the hub functional test page by wrapping a TestSequencer, re-raising its property changes
 * as its own bindable properties and turning its state into Start and Stop button enablement.
 * Operator name entry drives both the sequencer's operator field and an INotifyDataErrorInfo error
 * that keeps Start disabled until a name is present. Hub gRPC and AWS status come from aggregator
 * events plus an initial read in the constructor. A background loop keeps retrying an SSH session
 * to the hub to report its status. The start, stop, prompt confirm, prompt cancel and startup
 * commands are created on first access and reused.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using Prism.Commands;
using Prism.Mvvm;
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.TestSteps;
using Prism.Events;
using Torbenia.LineScan.LineView.Core.Events;
using Renci.SshNet;
using Torbenia.LineScan.LineView.Core.Services;
using System.Collections;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace Torbenia.LineScan.LineView.Modules.HubFunctional
{
    public class HubFunctionalPageViewModel : BindableBase, INotifyDataErrorInfo
    {
        IEventAggregator _eventAggregator;

        TestSequencer _test_sequencer;
        IG3lsHubGrpcClients _grpcClients;
        G3lsReportService _g3lsReportService;



        /// <summary>
        /// This passes through to the sequencer, and change notifications for it arrive via
        /// testSequencerPropertyChanged rather than from this getter.
        /// </summary>
        public Core.TestSteps.IStep Sequencer
        {
            get
            {
                return _test_sequencer.Sequencer;
            }
        }

        public TestSequencer.State CurrentState
        {
            get
            {
                return _test_sequencer.CurrentState;
            }
        }


        // Instructions
        // =======================
        public string Instructions
        {
            get
            {
                return _test_sequencer.Instructions;
            }
        }


        public Core.TestSteps.TaskPromptEventArgs Prompt
        {
            get { return _test_sequencer.Prompt; }
        }


        // PromptOpen
        // ----------
        bool? isOpen = null;
        /// <summary>
        /// A set overrides the derived value for one read only: the next read returns the stored
        /// value and clears it, and later reads fall back to whether a Prompt exists. Example:
        /// Prompt is non-null and the view sets false, so isOpen becomes false and a change is
        /// raised. The binding then reads false once, and any further read gives true again.
        /// </summary>
        public bool PromptOpen
        {
            get
            {
                if (!isOpen.HasValue)
                    return Prompt != null;

                var v = isOpen.Value;
                isOpen = null;
                return v;
            }
            set
            {
                // The comparison goes through the getter, which also clears any pending override
                // before the new one is stored.
                if (value != PromptOpen)
                {
                    isOpen = value;
                    RaisePropertyChanged();
                }
            }
        }


        // PromptText
        // ----------
        string _prompt_text;
        public string PromptText
        {
            get { return _prompt_text; }
            set
            {
                if (_prompt_text != value)
                {
                    _prompt_text = value;
                    RaisePropertyChanged();
                }
            }
        }

        // Connected UI Status
        // -------------------

        // Hub gRPC Connection
        public bool _hubGrpcConnected = false;
        public bool HubGrpcConnected
        {
            get { return _hubGrpcConnected; }
            set
            {
                SetProperty(ref _hubGrpcConnected, value);
                // Both visibility properties are computed from the field, so they must be
                // re-announced whenever it is set.
                RaisePropertyChanged(nameof(HubGrpcConnectedVisibility));
                RaisePropertyChanged(nameof(HubGrpcNotConnectedVisibility));
            }
        }

        // Aws Connectoin 
        public bool _awsConnected = false;
        public bool AwsConnected
        {
            get { return _awsConnected; }
            set
            {
                SetProperty(ref _awsConnected, value);
                RaisePropertyChanged(nameof(AwsNotConnected));
            }
        }
        public bool AwsNotConnected
        {
            get { return !_awsConnected; }
        }




        // HUB NOT Connected Visiolbity (Red X visibility)
        public Visibility HubGrpcNotConnectedVisibility
        {
            get
            {
                // This is Visible only while the gRPC link is down, and HubGrpcConnectedVisibility
                // always gives the opposite value.
                var visibility = Visibility.Collapsed;
                if (!_hubGrpcConnected)
                {
                    visibility = Visibility.Visible;
                }
                return visibility;
            }
        }

        // HUB Connected Visiolbity (Gren checkbox and banner visibility)
        public Visibility HubGrpcConnectedVisibility
        {
            get
            {
                var visibility = Visibility.Collapsed;
                if (_hubGrpcConnected)
                {
                    visibility = Visibility.Visible;
                }

                return visibility;
            }
        }

        public bool _hubSshConnected = false;
        public bool HubSshConnected
        {
            get { return _hubSshConnected; }
            set
            {
                SetProperty(ref _hubSshConnected, value);
                RaisePropertyChanged(nameof(HubSshConnectedVisibility));
                RaisePropertyChanged(nameof(HubSshNotConnectedVisibility));
            }
        }

        // HUB Connected Visiolbity (Gren checkbox and banner visibility)
        public Visibility HubSshConnectedVisibility
        {
            get
            {
                var visibility = Visibility.Collapsed;

                if (_hubSshConnected)
                {
                    visibility = Visibility.Visible;
                }

                return visibility;
            }
        }

        // HUB NOT Connected Visiolbity (Red X visibility)
        public Visibility HubSshNotConnectedVisibility
        {
            get
            {
                var visibility = Visibility.Collapsed;


                if (!_hubSshConnected)
                {
                    visibility = Visibility.Visible;
                }

                return visibility;
            }
        }

        /// <summary>
        /// This initial text is shown until UpdateConnectedUi replaces it with the hub's
        /// manufacturing info.
        /// </summary>
        private string _hubInfo = "1234";
        public string HubInfo
        {
            get { return _hubInfo; }
            set
            {
                SetProperty(ref _hubInfo, value);
            }
        }

        private bool _gotUserName = false;
        public bool GotUserName
        {
            get { return _gotUserName; }
            set
            {
                SetProperty(ref _gotUserName, value);
                // True removes the error for the operator field, while false stores a one-message
                // error list. Either way ErrorsChanged is raised so the bound text box refreshes,
                // and HasErrors follows whether any entry remains.
                if (_gotUserName)
                {
                    _validationErrors.Remove(nameof(OperatorNameIDTextBoxValue));
                    RaiseErrorsChanged(nameof(OperatorNameIDTextBoxValue));

                }
                else
                {
                    ICollection<string> validationErrors;
                    validationErrors = new List<string>();
                    validationErrors.Add("Please Enter Operator Name or ID");
                    _validationErrors[nameof(OperatorNameIDTextBoxValue)] = validationErrors;
                    RaiseErrorsChanged(nameof(OperatorNameIDTextBoxValue));
                }
                // Start depends on this flag as well as on AutomateIsEnabled.
                RaisePropertyChanged(nameof(StartIsEnabled));

            }
        }

        private string _operatorNameIDTextBoxValue = "";
        public string OperatorNameIDTextBoxValue
        {
            get
            {
                return _operatorNameIDTextBoxValue;
            }
            set
            {
                SetProperty(ref _operatorNameIDTextBoxValue, value);
                // Any non-empty text, even whitespace alone, counts as a name.
                GotUserName = _operatorNameIDTextBoxValue.Length == 0 ? false : true;
                // The sequencer receives the raw text on every edit, including empty text.
                _test_sequencer.OperatorNameId = _operatorNameIDTextBoxValue;
            }
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;
        private void RaiseErrorsChanged(string propertyName)
        {
            if (ErrorsChanged != null)
            {
                ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The dictionary is keyed by property name, and in this class only the operator field ever
        /// gets an entry.
        /// </summary>
        private readonly Dictionary<string, ICollection<string>> _validationErrors = new Dictionary<string, ICollection<string>>();
        public IEnumerable GetErrors(string propertyName)
        {
            // This returns null, not an empty list, for an empty name and for properties with no
            // stored error.
            if (string.IsNullOrEmpty(propertyName) || !_validationErrors.ContainsKey(propertyName)) return null;
            return _validationErrors[propertyName];
        }
        public bool HasErrors
        {
            // This is true while any property has an entry.
            get { return _validationErrors.Count > 0; }
        }

        bool _automateIsEnabled = true;
        bool _stopIsEnabled = true;

        public HubFunctionalPageViewModel(TestSequencer testSequencer, IEventAggregator agg, Core.Services.AwsService awsService, IG3lsHubGrpcClients grpcClients, Core.G3lsReportService g3lsReportService)
        {
            _grpcClients = grpcClients;            
            _g3lsReportService = g3lsReportService;

            _eventAggregator = agg;
            
            _test_sequencer = testSequencer;
            // From here on, this object's forwarded properties and button flags stay in step with
            // the sequencer.
            testSequencer.PropertyChanged += testSequencerPropertyChanged;
            RaisePropertyChanged(nameof(PromptOpen));

            // The event carries the new connected flag, and UpdateConnectedUi refreshes hub info
            // and stops a running test on disconnect.
            _eventAggregator.GetEvent<GrpcConnectionChangedEvent>().Subscribe(connected =>
            {
                UpdateConnectedUi(connected);
            });

            _eventAggregator.GetEvent<AwsConnectionChangedEvent>().Subscribe((connected) =>
            {
                AwsConnected = connected;
            });


            // Initial status is read directly because these subscriptions only see events
            // published after this point.
            UpdateConnectedUi(_grpcClients.Connected);
            AwsConnected = awsService.Authenticated;
            // A missing reference CLD file only warns: it logs, shows a blocking message box, and
            // construction continues.
            if (!File.Exists(AllCamerasCompareStep.HubFunctionalReferenceCldFileAndPath))
            {
                Log.Record(Log.LineViewLogLevel.WARN, Log.LineViewLogCategory.USER, "Failed to find file " + AllCamerasCompareStep.HubFunctionalReferenceCldFileAndPath);
                MessageBox.Show("Error loading the following Hub Functional CLD File: \n\n" + AllCamerasCompareStep.HubFunctionalReferenceCldFileAndPath + "\n\n" +
                
                    "Please make sure file is present before running hub functional tests",
                   "Hub Functional CLD File Not Found",
                   MessageBoxButton.OK, MessageBoxImage.Hand);
                 
            }
            Log.Record(Log.LineViewLogLevel.DEBUG, Log.LineViewLogCategory.USER, "HubFunctional Module constructed");

            // The page starts with the operator error set and Start disabled, because the setter
            // runs its false branch.
            GotUserName = false;
            // The monitor loop never exits and runs on a thread-pool thread, so its status updates
            // arrive off the UI thread.
            Task.Run(() => { MonitorSshConnectionStatus();});
            
        }


        /// <summary>
        /// This re-raises forwarded sequencer notifications under this object's matching property
        /// names and ignores all other names.
        /// </summary>
        void testSequencerPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(TestSequencer.Sequencer))
            {
                RaisePropertyChanged(nameof(Sequencer));
            }
            else if (args.PropertyName == nameof(TestSequencer.Instructions))
            {
                RaisePropertyChanged(nameof(Instructions));
            }
            else if (args.PropertyName == nameof(TestSequencer.AutomateLabel))
            {
                RaisePropertyChanged(nameof(AutomateLabel));
            }
            else if (args.PropertyName == nameof(TestSequencer.Prompt))
            {
                RaisePropertyChanged(nameof(Prompt));
                // PromptOpen falls back to Prompt != null, so it must be re-announced whenever
                // Prompt changes.
                RaisePropertyChanged(nameof(PromptOpen));
            }
            else if (args.PropertyName == nameof(TestSequencer.CurrentState))
            {
                // Init and Done enable both buttons, ExecutingSteps leaves only Stop enabled, and
                // Stopping and DataUpload disable both. Any other state keeps the previous flags.
                switch(_test_sequencer.CurrentState)
                {
                    case TestSequencer.State.Init:
                        AutomateIsEnabled = true;
                        StopIsEnabled = true;
                        break;
                    case TestSequencer.State.ExecutingSteps:
                        AutomateIsEnabled = false;
                        StopIsEnabled = true;
                        break;
                    case TestSequencer.State.Stopping:
                        AutomateIsEnabled = false;
                        StopIsEnabled = false;
                        break;
                    case TestSequencer.State.DataUpload:
                        AutomateIsEnabled = false;
                        StopIsEnabled = false;
                        break;
                    case TestSequencer.State.Done:
                        AutomateIsEnabled = true;
                        StopIsEnabled = true;
                        break;
                }
            }
        }



        public bool AutomateIsEnabled
        {
            get { return _automateIsEnabled; }
            set
            {
                SetProperty(ref _automateIsEnabled, value);
                // Start is derived from this flag and GotUserName, so it is re-announced here.
                RaisePropertyChanged(nameof(StartIsEnabled));
            }
        }
        public bool StartIsEnabled 
        {
            // Example: with the sequencer in ExecutingSteps and a name entered, this gives false
            // && true = false.
            get { return AutomateIsEnabled && GotUserName; }
        }

        public bool StopIsEnabled
        {
            get { return _stopIsEnabled; }
            set
            {
                SetProperty(ref _stopIsEnabled, value);
            }
        }

        
        

        public string AutomateLabel
        {
            get { return _test_sequencer.AutomateLabel; }
        }

        DelegateCommand _automate_command;
        public DelegateCommand AutomateCommand
        {
            get
            {
                // The command is created on first read and then reused, so bindings always see the
                // same instance, and the other commands follow the same pattern.
                return _automate_command ?? (_automate_command = new DelegateCommand(Automate));
            }
        }

        public async void Automate()
        {
            // StartTest runs on a thread-pool thread so the UI thread is not blocked by it, and
            // its return value is discarded.
            await Task.Run(() => { return _test_sequencer.StartTest(); });
        }

        DelegateCommand _stop_command;
        public DelegateCommand StopCommand
        {
            get
            {
                return _stop_command ?? (_stop_command = new DelegateCommand(Stop));
            }
        }
        public void Stop()
        {
            Log.Record(Log.LineViewLogLevel.DEBUG, Log.LineViewLogCategory.USER, "Stop button pressed");
            // This only asks the sequencer to stop, and the button states here change only when
            // the sequencer reports a new CurrentState.
            _test_sequencer.AskStopTest();
        }
        
        DelegateCommand _prompt_confirm;
        public DelegateCommand PromptConfirm
        {
            get
            {
                return _prompt_confirm ?? (_prompt_confirm = new DelegateCommand(Confirm));
            }
        }

        public void Confirm()
        {
            
            if ((Prompt != null))
            {
                // Text prompts receive the typed value, while other prompts are just confirmed.
                // PromptText is then cleared so the next prompt starts empty.
                if(Prompt.StringInput)
                {
                    Prompt.OnSendValue(PromptText);
                }
                else
                {
                    Prompt.OnConfirmed();
                }
                PromptText = "";
            }
        }
        DelegateCommand _prompt_cancel;


        public DelegateCommand PromptCancel
        {
            get
            {
                return _prompt_cancel ?? (_prompt_cancel = new DelegateCommand(Cancel));
            }
        }

        public void Cancel()
        {
            // The call is ignored unless a prompt is open and shows a cancel button.
            if ((Prompt != null) && (Prompt.CancelButtonVisible))
            {
                Prompt.OnCancel();
            }
            
            
        }
        
        DelegateCommand _startup_command;
        public DelegateCommand StartupCommand
        {
            get
            {
                return _startup_command ?? (_startup_command = new DelegateCommand(Startup));
            }
        }

        public void Startup()
        {
            // This runs each time the page's Loaded event fires, via StartupCommand.
            _test_sequencer.HaveReturned();
        }

        public void UpdateConnectedUi(bool connected) 
        {
            // Hub info is fetched only on connect, so on disconnect the last value stays
            // displayed.
            if (connected)
            {
                // This is a blocking gRPC call, and on the event path it runs on whichever thread
                // published the event.
                HubInfo = _grpcClients.HubInterface.GetManufacturingInfo(new G3Ls.GetManufacturingInfoRequest()).ToString();
               
            }
            HubGrpcConnected = connected;
            if (!HubGrpcConnected)
            {
                // Losing the gRPC link stops any test in progress.
                _test_sequencer.StopTest();
            }
        }

        /// <summary>
        /// Reconnect loop: connect with a 5 second timeout, poll IsConnected once per second, then
        /// reconnect after a drop. A failed connect sets the status false and retries after a
        /// second.
        /// </summary>
        private void MonitorSshConnectionStatus()
        {
            while(true)
            {
                try
                {
                    // Built on each attempt: a missing rsa.key (read here) is a failed attempt.
                    var ConnectionInformation = new ConnectionInfo(
                        Core.G3lsHubGrpcClientService.LINESCAN_HUB_IP,
                        "root",
                        new AuthenticationMethod[] {new PasswordAuthenticationMethod("root", "<hub-ssh-password>"),
                                                    new PrivateKeyAuthenticationMethod("root", new PrivateKeyFile("rsa.key"))});
                    ConnectionInformation.Timeout = TimeSpan.FromSeconds(5);
                    // Disposing the client at the end of each pass lets the outer loop build a
                    // fresh one.
                    using (var sshClient = new SshClient(ConnectionInformation))
                    {
                        sshClient.Connect();
                        // The flag is set once connected and is not reset when the link drops, but
                        // the next attempt either sets it again or lands in the catch.
                        HubSshConnected = sshClient.IsConnected;
                        // The loop polls once a second, and when the link drops the client is
                        // closed and the outer loop reconnects at once.
                        while(sshClient.IsConnected)
                        {
                            System.Threading.Thread.Sleep(1000);
                        }
                        sshClient.Disconnect();
                    }
                }
                catch (Exception)
                {
                    // This catch covers connect timeouts, authentication failures and a missing
                    // key file alike, and the pause limits retries to about one per second.
                    HubSshConnected = false;
                    System.Threading.Thread.Sleep(1000);
                }
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;
    }

}
