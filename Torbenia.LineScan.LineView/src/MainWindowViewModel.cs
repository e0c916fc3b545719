/*
 * Hosts the main window state for a WPF Prism application: it chooses which tabs are visible from
 * the Settings mode flags, sizes the window from the primary screen resolution, and turns
 * event-aggregator messages into navigation of "ContentRegion" or into hub connection status text
 * and colour. It also runs hub firmware updates. At construction it finds swupdate_client.exe and
 * the single .swu file in the install folder and passes that file's version to the gRPC service.
 * ContinueDialog then starts the client process, one background worker moves a timed progress bar,
 * and the process Exited handler either starts a second, reboot worker or records failure.
 * CurrentUpdateFirmwareState is the shared state that drives the dialog's five boolean flags, and
 * the constructor must run before ContinueDialog because it fills in the SWU folder and file
 * fields that the launch uses.
 */
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.Events;
using Torbenia.LineScan.LineView.Core.EventArgs;
using Torbenia.LineScan.LineView.Core.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using static Torbenia.LineScan.LineView.Core.Log;

namespace Torbenia.LineScan.LineView
{
    /// <summary>
    /// View model whose setters all go through SetProperty, so bindings are notified only when a
    /// stored value actually changes.
    /// </summary>
    public class MainWindowViewModel : BindableBase
    {
        private readonly IRegionManager _regionManager;
        /// <summary>
        /// Used only by ConnectToAws.
        /// </summary>
        private AwsService _awsService;
        /// <summary>
        /// Used to report the local SWU version, to shut down the hub interface on window close,
        /// and, when it is the concrete service type, to read mock mode.
        /// </summary>
        private IG3lsHubGrpcClients _grpcService;
        private IEventAggregator _eventAggregator;

        /// <summary>
        /// Recorded by the constructor as Maximized on small screens or Normal otherwise, then
        /// handed to RequestExitFullScreen so leaving full screen returns to the window state the
        /// app started with.
        /// </summary>
        private WindowState _startupWindowState;

        /// <summary>
        /// Replaced with a new Process on each ContinueDialog; the Exited handler reads its exit
        /// code, and the update worker polls HasExited and may Kill it.
        /// </summary>
        private Process _swuProcess;
        /// <summary>
        /// Full path of the single .swu file, set only when RetriveSwuFileVersionInInstallDirectory
        /// finds exactly one; otherwise it stays null.
        /// </summary>
        private string _swuFileName;
        /// <summary>
        /// Set only on the release-mode path of RetriveSwuFileVersionInInstallDirectory.
        /// </summary>
        private String _swuDirectory;

        #region UI Visibility

        /// <summary>
        /// Each of these backs a tab visibility property and is assigned once in the constructor
        /// from the Settings mode flags.
        /// </summary>
        private Visibility _profileViewerVisibility;
        private Visibility _llcVisibility;
        private Visibility _preCalibrationVisibility;
        private Visibility _MatCalibrationAndCamAlignVisibility;
        private Visibility _logTabVisibility;
        private Visibility _calibrationEditorVisibility;
        private Visibility _cameraAlignmentVisibility;
        private Visibility _eventViewerVisibility;
        private Visibility _referenceCompareVisibility;
        private Visibility _hubFunctionalVisibility;
        private Visibility _serialControlsVisibility;

        // application window width/height
        private int _mainWindowWidth = Constants.WIDE_MAIN_WINDOW_WIDTH;
        /// <summary>
        /// These wide defaults stay in effect unless the primary screen is below 1920x1080, in
        /// which case the constructor replaces them with the small constants.
        /// </summary>
        private int _mainWindowHeight = Constants.WIDE_MAIN_WINDOW_HEIGHT;
        #endregion

        /// <summary>
        /// True in development or release mode; bound by the view to decide whether calibration
        /// error prompts are offered.
        /// </summary>
        private bool _canShowCalibrationErrors;

        /// <summary>
        /// Opens the firmware update dialog: ShowUpdateHubFirmware and RequestSwuUpdateEvent set it
        /// true, and CancelDialog is the only code here that sets it false.
        /// </summary>
        private bool _mainDialogVisible;
        private readonly BackgroundWorker _hubUpdateProgressBarWorker;
        private readonly BackgroundWorker _hubRebootProgressBarWorker;
        /// <summary>
        /// Shared by both workers; each resets it to 0 when it starts and raises it by one per
        /// step, to at most 100.
        /// </summary>
        private int _hubUpdateProgressBarProgress;

        /// <summary>
        /// Starts out matching the disconnected branch of UpdateConnectedStatus until the first
        /// GrpcConnectionChangedEvent arrives.
        /// </summary>
        private string _hubConnectedStatusText = "Hub Status: Disconnected";
        private Color _hubConnectedStatusColor = Colors.Red;
        public int MainWindowWidth
        {
            get => _mainWindowWidth;
            set
            {
                SetProperty(ref _mainWindowWidth, value);
            }
        }
        public int MainWindowHeight
        {
            get => _mainWindowHeight;
            set
            {
                SetProperty(ref _mainWindowHeight, value);
            }
        }

        public Visibility ProfileViewerVisibility
        {
            get => _profileViewerVisibility;
            set
            {
                SetProperty(ref _profileViewerVisibility, value);
            }
        }
        public Visibility LLCVisibility
        {
            get => _llcVisibility;
            set
            {
                SetProperty(ref _llcVisibility, value);
            }
        }
        public Visibility PreCalibrationVisibility
        {
            get => _preCalibrationVisibility;
            set
            {
                SetProperty(ref _preCalibrationVisibility, value);
            }
        }
        public Visibility MatCalibrationAndCamAlignVisibility
        {
            get => _MatCalibrationAndCamAlignVisibility;
            set
            {
                SetProperty(ref _MatCalibrationAndCamAlignVisibility, value);
            }
        }
        public Visibility LogTabVisibility
        {
            get => _logTabVisibility;
            set
            {
                SetProperty(ref _logTabVisibility, value);
            }
        }
        public Visibility CalibrationEditorVisibility
        {
            get => _calibrationEditorVisibility;
            set
            {
                SetProperty(ref _calibrationEditorVisibility, value);
            }
        }
        public Visibility CameraAlignmentVisibility
        {
            get => _cameraAlignmentVisibility;
            set
            {
                SetProperty(ref _cameraAlignmentVisibility, value);
            }
        }
        public Visibility EventViewerVisibility
        {
            get => _eventViewerVisibility;
            set
            {
                SetProperty(ref _eventViewerVisibility, value);
            }
        }
        public Visibility ReferenceCompareVisibility
        {
            get => _referenceCompareVisibility;
            set
            {
                SetProperty(ref _referenceCompareVisibility, value);
            }
        }
        public Visibility HubFunctionalVisibility
        {
            get => _hubFunctionalVisibility;
            set
            {
                SetProperty(ref _hubFunctionalVisibility, value);
            }
        }
        public Visibility SerialControlsVisibility
        {
            get => _serialControlsVisibility;
            set
            {
                SetProperty(ref _serialControlsVisibility, value);
            }
        }
        public bool CanShowCalibrationErrors
        {
            get => _canShowCalibrationErrors;
            set
            {
                SetProperty(ref _canShowCalibrationErrors, value);
            }
        }
        public bool MainDialogVisible
        {
            get => _mainDialogVisible;
            set
            {
                SetProperty(ref _mainDialogVisible, value);
            }
        }

        /// <summary>
        /// The workers use ++ on this property, which reads it and then calls the setter, so every
        /// step raises one change notification.
        /// </summary>
        public int HubUpdateProgressBarProgress
        {
            get => _hubUpdateProgressBarProgress;
            set
            {
                SetProperty(ref _hubUpdateProgressBarProgress, value);
            }
        }

        /// <summary>
        /// Update lifecycle: NotStarted when the dialog opens, UpdateSwuUpdateClientInProgress
        /// after Continue, UpdateRebootInProgress after exit code 0, then UpdateSuccess when the
        /// reboot bar finishes. UpdateFailure is reached from a failed start, an exception, a
        /// nonzero exit code or the timeout kill.
        /// </summary>
        public enum UpdateFirmwareState
        {
            NotStarted,
            UpdateSwuUpdateClientInProgress,
            UpdateRebootInProgress,
            UpdateSuccess,
            UpdateFailure
        };

        private UpdateFirmwareState _updateFirmwareState;
        public UpdateFirmwareState CurrentUpdateFirmwareState
        {
            get => _updateFirmwareState;
            set
            {
                // The five UpdateState flags are computed from this field and have no backing
                // fields of their own, so they must be raised by hand here or the dialog panels
                // bound to them would not switch.
                SetProperty(ref _updateFirmwareState, value);
                RaisePropertyChanged("UpdateStateNotStarted");
                RaisePropertyChanged("UpdateStateSwuUpdateClientInProgress");
                RaisePropertyChanged("UpdateStateRebootInProgress");
                RaisePropertyChanged("UpdateStateSuccess");
                RaisePropertyChanged("UpdateStateFailure");
            }
        }
        /// <summary>
        /// Each flag is true for exactly one enum value, so only one is true at any time; this lets
        /// XAML show one panel per state with plain boolean bindings.
        /// </summary>
        public bool UpdateStateNotStarted
        {
            get
            {
                return CurrentUpdateFirmwareState == UpdateFirmwareState.NotStarted;
            }
        }
        public bool UpdateStateSwuUpdateClientInProgress
        {
            get
            {
                return CurrentUpdateFirmwareState == UpdateFirmwareState.UpdateSwuUpdateClientInProgress;
            }
        }
        public bool UpdateStateRebootInProgress
        {
            get
            {
                return CurrentUpdateFirmwareState == UpdateFirmwareState.UpdateRebootInProgress;
            }
        }
        public bool UpdateStateSuccess
        {
            get
            {
                return CurrentUpdateFirmwareState == UpdateFirmwareState.UpdateSuccess;
            }
        }
        public bool UpdateStateFailure
        {
            get
            {
                return CurrentUpdateFirmwareState == UpdateFirmwareState.UpdateFailure;
            }
        }

        public IG3lsHubGrpcClients GrpcClientService
        {
            get { return _grpcService; }
        }
        /// <summary>
        /// Both null (no callback set) and false lead the navigation helpers below to fall back to
        /// Navigate with a page name.
        /// </summary>
        public Func<string, bool> ForceNavigateToItem { get; set; } // the return is if force navigation was successful or not
        public DelegateCommand WindowClosing { get; private set; }
        public DelegateCommand<string> NavigateCommand { get; private set; }


        #region Commands


        /// <summary>
        /// Each command is created on the first read of its property and cached, so later reads
        /// return the same instance.
        /// </summary>
        private DelegateCommand _navigateToCalibrationMismatchCommand;
        public DelegateCommand NavigateToCalibrationMismatchCommand =>
            _navigateToCalibrationMismatchCommand ?? (_navigateToCalibrationMismatchCommand = new DelegateCommand(NavigateToCalibrationEditor));

        private DelegateCommand _navigateToMatCalibrationCommand;
        public DelegateCommand NavigateToMatCalibrationCommand =>
            _navigateToMatCalibrationCommand ?? (_navigateToMatCalibrationCommand = new DelegateCommand(NavigateToMatCalibration));

        private DelegateCommand _showSystemErrorCommand;
        public DelegateCommand ShowSystemErrorCommand =>
            _showSystemErrorCommand ?? (_showSystemErrorCommand = new DelegateCommand(ShowSystemErrorDialog));

        private DelegateCommand _updateHubFirmwareCommand;
        public DelegateCommand ShowUpdateHubFirmwareCommand =>
            _updateHubFirmwareCommand ?? (_updateHubFirmwareCommand = new DelegateCommand(ShowUpdateHubFirmware));

        private DelegateCommand _showLastCalibrationFailedCommand;
        public DelegateCommand ShowLastCalibrationFailedCommand =>
            _showLastCalibrationFailedCommand ?? (_showLastCalibrationFailedCommand = new DelegateCommand(ShowLastCalibrationFailed));

        private DelegateCommand _mainDialogCancelCommand;
        public DelegateCommand MainDialogCancelCommand =>
            _mainDialogCancelCommand ?? (_mainDialogCancelCommand = new DelegateCommand(CancelDialog));

        private DelegateCommand _mainDialogContinueCommand;
        public DelegateCommand MainDialogContinueCommand =>
            _mainDialogContinueCommand ?? (_mainDialogContinueCommand = new DelegateCommand(ContinueDialog));

        /// <summary>
        /// Assigned by the view; both are invoked with ?., so a full-screen request is silently
        /// ignored until the view sets them.
        /// </summary>
        public Action RequestEnterFullScreen;
        public Action<WindowState> RequestExitFullScreen;

        #endregion Commands
        /// <summary>
        /// Stores the services and sets up the event subscriptions, tab visibility, window size and
        /// SWU version lookup. It sets Application.Current.MainWindow size or state directly, so
        /// the main window must already exist, and in release mode it can show a warning box before
        /// returning.
        /// </summary>
        public MainWindowViewModel(IEventAggregator eventAggregator, IRegionManager regionManager, AwsService awsService, IG3lsHubGrpcClients grpcService)
        {
            _regionManager = regionManager;
            _awsService = awsService;
            _eventAggregator = eventAggregator;
            _grpcService = grpcService;

            // Mock mode is read only from the concrete service type; for any other implementation
            // MockModeActive stays false.
            if (_grpcService is G3lsHubGrpcClientService realGrpcService)
            {
                MockModeActive = realGrpcService.IsMockModeEnabled;
            }

            NavigateCommand = new DelegateCommand<string>(Navigate);

            eventAggregator.GetEvent<FullScreenRequestEvent>().Subscribe(HandleFullScreenRequest);

            // Development mode shows every tab. Release mode alone shows only the profile viewer,
            // event viewer and mat calibration tabs and enables calibration errors, and the other
            // flags each add their own tabs.
            ProfileViewerVisibility = Settings.IsDevelopment || Settings.IsModeRelease ? Visibility.Visible : Visibility.Collapsed;
            LLCVisibility = Settings.IsDevelopment ? Visibility.Visible : Visibility.Collapsed;
            CameraAlignmentVisibility = Settings.IsDevelopment ? Visibility.Visible : Visibility.Collapsed;
            EventViewerVisibility = Settings.IsDevelopment || Settings.IsModeRelease ? Visibility.Visible : Visibility.Collapsed;
            ReferenceCompareVisibility = Settings.IsDevelopment || Settings.IsLensAlignment || Settings.IsFullCameraAssembly ? Visibility.Visible : Visibility.Collapsed;
            HubFunctionalVisibility = Settings.IsDevelopment || Settings.IsHubFunctionalTests ? Visibility.Visible : Visibility.Collapsed;
            PreCalibrationVisibility = Settings.IsDevelopment || Settings.IsPreCalibration ? Visibility.Visible : Visibility.Collapsed;
            MatCalibrationAndCamAlignVisibility = Settings.IsDevelopment || Settings.IsModeRelease ? Visibility.Visible : Visibility.Collapsed;
            LogTabVisibility = Settings.IsDevelopment ? Visibility.Visible : Visibility.Collapsed;
            CalibrationEditorVisibility = Settings.IsDevelopment ? Visibility.Visible : Visibility.Collapsed;
            CanShowCalibrationErrors = Settings.IsDevelopment || Settings.IsModeRelease;
            SerialControlsVisibility = Settings.IsDevelopment ? Visibility.Visible : Visibility.Collapsed;
            // connection status
            eventAggregator.GetEvent<GrpcConnectionChangedEvent>().Subscribe((bool connected) => UpdateConnectedStatus(connected));
            // Turns the status yellow with "Updating" whenever any publisher signals that an
            // update has started.
            eventAggregator.GetEvent<SwupdateInitiatedEvent>().Subscribe(() => HandleSwuUpdateStarted());

            // A screen below 1920x1080 gets the small size and a maximized window; larger screens
            // get the wide size in a normal window.
            if (IsResolutionLessThan1080())
            {
                Log.Record(LineViewLogLevel.DEBUG, LineViewLogCategory.APP, "MainWindow: Setting screen height to small resolution");
                MainWindowHeight = Constants.SMALL_MAIN_WINDOW_HEIGHT;
                MainWindowWidth = Constants.SMALL_MAIN_WINDOW_WIDTH;
                _startupWindowState = WindowState.Maximized;
                Application.Current.MainWindow.WindowState = _startupWindowState;
            }
            else
            {
                // On the large-screen path the size is pushed onto the window directly, in
                // addition to the bound properties.
                _startupWindowState = WindowState.Normal;
                Application.Current.MainWindow.Height = MainWindowHeight;
                Application.Current.MainWindow.Width = MainWindowWidth;
            }
            // Each of these lets other views request navigation through the aggregator instead of
            // holding a reference to this view model.
            _eventAggregator.GetEvent<NavigateToCalibrationEditorEvent>().Subscribe(NavigateToCalibrationEditor);
            _eventAggregator.GetEvent<NavigateToLowLevelCalEvent>().Subscribe((NavigateToLLCParams llcParams) => NavigateToLowLevelCal(llcParams));
            _eventAggregator.GetEvent<NavigateToSerialControlsEvent>().Subscribe(NavigateToSerialCommands);
            // Does the same as ShowUpdateHubFirmware: resets the state so the start panel shows,
            // then opens the dialog.
            _eventAggregator.GetEvent<RequestSwuUpdateEvent>().Subscribe(() => { CurrentUpdateFirmwareState = UpdateFirmwareState.NotStarted; MainDialogVisible = true; });

            // Outside release mode, or when no usable .swu file is found, this reports version
            // 0.0.0.
            _grpcService.UpdateLocalSwuVersion(RetriveSwuFileVersionInInstallDirectory());
            // Each worker only does timed progress; the Exited handler starts the reboot worker
            // after a successful update.
            _hubUpdateProgressBarWorker = new BackgroundWorker();
            _hubUpdateProgressBarWorker.DoWork += UpdateProgressBarWork;

            _hubRebootProgressBarWorker = new BackgroundWorker();
            _hubRebootProgressBarWorker.DoWork += RebootProgressBarWork;

            WindowClosing = new DelegateCommand(OnWindowClosing);
        }

        /// <summary>
        /// Runs when the window closes and shuts down the hub interface held by the gRPC service.
        /// </summary>
        private void OnWindowClosing()
        {
            _grpcService.HubInterface.Shutdown();
        }

        /// <summary>
        /// Either dimension below the threshold is enough: 1920x1050 returns true because 1050 &lt;
        /// 1080, while 2560x1440 returns false.
        /// </summary>
        private bool IsResolutionLessThan1080()
        {
            bool isLowResolution = false;
            double currentWidth = System.Windows.SystemParameters.PrimaryScreenWidth;
            double currentHeight = System.Windows.SystemParameters.PrimaryScreenHeight;

            Log.Record(LineViewLogLevel.DEBUG,
                LineViewLogCategory.APP,
                $"MainWindow: In Release Mode - Screen Width =: {currentWidth}, Screen Height = {currentHeight}");

            if (currentWidth < 1920 || currentHeight < 1080)
            {
                // Need to resize the window
                isLowResolution = true;
            }
            return isLowResolution;
        }

        /// <summary>
        /// Awaits the service's connection, so any exception it throws reaches the caller.
        /// </summary>
        public async Task ConnectToAws()
        {
            await _awsService.ConnectToAwsServicesAsync();
        }

        /// <summary>
        /// Maps the connection flag to text and colour: true gives Connected in lime, false gives
        /// Disconnected in red.
        /// </summary>
        private void UpdateConnectedStatus(bool connected)
        {
            if (connected)
            {
                HubConnectedStatusText = "Hub Status: Connected";
                HubConnectedStatusColor = Colors.Lime;
            }
            else
            {
                HubConnectedStatusText = "Hub Status: Disconnected";
                HubConnectedStatusColor = Colors.Red;
            }
        }
        /// <summary>
        /// Called both by SwupdateInitiatedEvent and directly from ContinueDialog.
        /// </summary>
        private void HandleSwuUpdateStarted()
        {
            HubConnectedStatusText = "Hub Status: Updating";
            HubConnectedStatusColor = Colors.Yellow;
        }
        /// <summary>
        /// Runs synchronously on the UI dispatcher, since the event may be published from another
        /// thread. Exiting passes the recorded startup state so the view can restore Maximized or
        /// Normal.
        /// </summary>
        private void HandleFullScreenRequest(bool requestFullScreen)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                var mainWindow = Application.Current.MainWindow;
                if (requestFullScreen)
                {
                    RequestEnterFullScreen?.Invoke();
                }
                else
                {
                    RequestExitFullScreen?.Invoke(_startupWindowState);
                }
            });
        }
        /// <summary>
        /// A null path is ignored; otherwise the region manager navigates ContentRegion to the view
        /// registered under that name.
        /// </summary>
        public void Navigate(string navigatePath)
        {
            if (navigatePath != null)
                _regionManager.RequestNavigate("ContentRegion", navigatePath);
        }

        public string AppVersionString
        {
            get => Constants.APP_VERSION_STRING;
        }

        public string MainRegionName
        {
            get => Constants.MAIN_REGION_NAME;
        }

        public bool LoggedIn
        {
            // Always returns true.
            get => true;
        }

        public string HubConnectedStatusText
        {
            get => _hubConnectedStatusText;
            set
            {
                SetProperty(ref _hubConnectedStatusText, value);
            }
        }
        public Color HubConnectedStatusColor
        {
            get => _hubConnectedStatusColor;
            set
            {
                SetProperty(ref _hubConnectedStatusColor, value);
            }
        }

        /// <summary>
        /// First asks the view to select its tab item. If ForceNavigateToItem is unset, or returns
        /// false, it navigates ContentRegion to the page instead.
        /// </summary>
        private void NavigateToCalibrationEditor()
        {
            bool? wasForceNavigationSuccessful = ForceNavigateToItem?.Invoke("ItemCalibrationEditor");
            if (wasForceNavigationSuccessful != true)
            {
                Navigate("CalibrationEditorPage");
            }
        }

        /// <summary>
        /// Goes straight to the page without trying ForceNavigateToItem, and passes the parameters
        /// under the key "navigateToLLCParams", which the receiving page must read with the same
        /// key.
        /// </summary>
        private void NavigateToLowLevelCal(Core.EventArgs.NavigateToLLCParams llcParams)
        {
            NavigationParameters navigationParams = new NavigationParameters();
            navigationParams.Add("navigateToLLCParams", llcParams);
            _regionManager.RequestNavigate("ContentRegion", "LowLevelCalibrationPage", navigationParams);
        }

        /// <summary>
        /// Same tab-first, page-fallback pattern as NavigateToCalibrationEditor, with
        /// ItemSerialControls falling back to SerialControlsPage.
        /// </summary>
        private void NavigateToSerialCommands()
        {
            bool? wasForceNavigationSuccessful = ForceNavigateToItem?.Invoke("ItemSerialControls");
            if (wasForceNavigationSuccessful != true)
            {
                Navigate("SerialControlsPage");
            }
        }

        /// <summary>
        /// Same pattern again: ItemMatCalibrationAndCamAlign falls back to CalibrationRootView.
        /// </summary>
        private void NavigateToMatCalibration()
        {
            bool? wasForceNavigationSuccessful = ForceNavigateToItem?.Invoke("ItemMatCalibrationAndCamAlign");
            if (wasForceNavigationSuccessful != true)
            {
                Navigate("CalibrationRootView");
            }
        }

        /// <summary>
        /// Shows a modal warning box, so the command does not return until the user presses OK.
        /// </summary>
        private void ShowSystemErrorDialog()
        {
            MessageBox.Show("Hub does not contain pre calibration or system calibration - please contact tech support", "No Calibration Found", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// Resets to NotStarted first, so a dialog left in success or failure from an earlier run
        /// opens on its start panel.
        /// </summary>
        private void ShowUpdateHubFirmware()
        {
            CurrentUpdateFirmwareState = UpdateFirmwareState.NotStarted;
            MainDialogVisible = true;
        }

        private void ShowLastCalibrationFailed()
        {
            MessageBox.Show("Accuracy Evaluation failed. Re-Calibrate Now", "Last Calibration Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// Only hides the dialog; it does not touch _swuProcess or the workers.
        /// </summary>
        private void CancelDialog()
        {
            MainDialogVisible = false;
        }

        /// <summary>
        /// Marks the update as running, starts swupdate_client.exe against the hub, and hands
        /// progress to the update worker; later steps happen in _swuProcess_Exited.
        /// </summary>
        private void ContinueDialog()
        {
            CurrentUpdateFirmwareState = UpdateFirmwareState.UpdateSwuUpdateClientInProgress;
            HandleSwuUpdateStarted();
            // Run the SWU process
            string swuLogDateString = "swupdate_client_" + DateTime.Now.ToString(Torbenia.LineScan.LineView.Core.Constants.TEST_TIME_FORMAT_STRING) + ".log";
            // The log name is built from the current time; any existing file with the same name is
            // deleted first, so the client writes a fresh log.
            string swuLogFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Northwind Sports\Logs", swuLogDateString);
            if (File.Exists(swuLogFilePath))
                File.Delete(swuLogFilePath);
            _swuProcess = new Process();
            // Without EnableRaisingEvents the Exited handler would never run, and the state would
            // never leave the in-progress value.
            _swuProcess.EnableRaisingEvents = true;
            _swuProcess.Exited += _swuProcess_Exited;
            _swuProcess.OutputDataReceived += _swuProcess_OutputDataReceived;
            try
            {
                // Outside release mode _swuDirectory is unset: Combine throws and the catch reports
                // the failure.
                _swuProcess.StartInfo.FileName = Path.Combine(_swuDirectory, "swupdate_client.exe");
                _swuProcess.StartInfo.UseShellExecute = true;
                _swuProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                // timeout is 90 seconds, the progress bar will be 90 seconds as well
                _swuProcess.StartInfo.Arguments = "\"" + _swuFileName + "\" " + G3lsHubGrpcClientService.LINESCAN_HUB_IP + " 8080 --timeout=90 --log=\"" + swuLogFilePath + "\"";
                // Only a successful start launches the progress worker; a false result goes
                // straight to failure.
                if (_swuProcess.Start())
                {
                    _hubUpdateProgressBarWorker.RunWorkerAsync();
                    Torbenia.LineScan.LineView.Core.Log.Record(LineViewLogLevel.DEBUG, Torbenia.LineScan.LineView.Core.Log.LineViewLogCategory.HUB, $"SWU process has started. Payload is: {Path.GetFileName(swuLogFilePath)}");
                }
                else
                {
                    CurrentUpdateFirmwareState = UpdateFirmwareState.UpdateFailure;
                    Torbenia.LineScan.LineView.Core.Log.Record(LineViewLogLevel.ERROR, Torbenia.LineScan.LineView.Core.Log.LineViewLogCategory.HUB, "SWU FAILED: SWU Python script failed to run.");
                }
            }
            catch (Exception ex)
            {
                // Any exception while building the path or starting the process ends in failure,
                // and no worker is started.
                CurrentUpdateFirmwareState = UpdateFirmwareState.UpdateFailure;
                Torbenia.LineScan.LineView.Core.Log.Record(LineViewLogLevel.ERROR, Torbenia.LineScan.LineView.Core.Log.LineViewLogCategory.HUB, $"SWU FAILED: Exception Thrown: {ex.Message}");
            }
        }

        /// <summary>
        /// Logs each output line at TRACE level.
        /// </summary>
        private void _swuProcess_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            Torbenia.LineScan.LineView.Core.Log.Record(LineViewLogLevel.TRACE, LineViewLogCategory.APP, $"Received SWU output: {e.Data}");
        }

        /// <summary>
        /// Runs when the client exits: it stops the update bar, then decides the next state from
        /// the exit code.
        /// </summary>
        private void _swuProcess_Exited(object sender, System.EventArgs e)
        {
            try
            {
                // InvalidOperationException from CancelAsync is ignored and anything else is
                // logged; in both cases the exit code is still checked below.
                _hubUpdateProgressBarWorker.CancelAsync();
            }
            catch (InvalidOperationException) { }
            catch (Exception ex)
            {
                Torbenia.LineScan.LineView.Core.Log.Record(LineViewLogLevel.ERROR, LineViewLogCategory.APP, $"CancelAsync of UpdateProgressBarWorker threw the following error: {ex.Message}");
            }

            // the exit code will tell us if the swu client was successfull or not. if zero, then success
            if (_swuProcess.ExitCode == 0)
            {
                // here we will start the reboot progress bar
                _hubRebootProgressBarWorker.RunWorkerAsync();
                // Set after the reboot worker starts; that worker resets the shared progress to 0.
                CurrentUpdateFirmwareState = UpdateFirmwareState.UpdateRebootInProgress;
            }
            else
            {
                // failure case - we will have an overlay that has some text on it to explain that the process failed
                CurrentUpdateFirmwareState = UpdateFirmwareState.UpdateFailure;
            }
        }
        /// <summary>
        /// 100 steps of 90000 / 100 = 900 ms give about 90 s. The increment comes before each
        /// sleep, so the bar shows 1 at once. If the client exits after 30 s, progress is about 34
        /// when the HasExited check ends the loop.
        /// </summary>
        private void UpdateProgressBarWork(object sender, DoWorkEventArgs e)
        {
            HubUpdateProgressBarProgress = 0;
            int sleepValue = 90000 / 100; // 1.5 Minutes to sleep in milliseconds

            for (int i = 0; i < 100; ++i)
            {
                ++HubUpdateProgressBarProgress;
                System.Threading.Thread.Sleep(sleepValue);
                if (_hubUpdateProgressBarWorker.CancellationPending)
                {
                    return;
                }
                if (_swuProcess.HasExited)
                {
                    return;
                }
            }
            // Reached only when all 100 steps pass without cancellation or exit; the process is
            // then killed and the update marked failed.
            Torbenia.LineScan.LineView.Core.Log.Record(LineViewLogLevel.ERROR, Torbenia.LineScan.LineView.Core.Log.LineViewLogCategory.APP, "swu-update client failed to exit before 125 seconds: Killing process");
            _swuProcess.Kill();
            CurrentUpdateFirmwareState = UpdateFirmwareState.UpdateFailure;
        }

        /// <summary>
        /// A fixed timed wait of 100 steps of 900 ms, sleeping before each increment, so the bar
        /// reaches 100 at the end. Success is set when the loop ends, and nothing here queries the
        /// hub.
        /// </summary>
        private void RebootProgressBarWork(object sender, DoWorkEventArgs e)
        {
            HubUpdateProgressBarProgress = 0;
            int sleepValue = 90000 / 100; // 1.5 Minutes to sleep in milliseconds

            for (int i = 0; i < 100; ++i)
            {
                System.Threading.Thread.Sleep(sleepValue);
                ++HubUpdateProgressBarProgress;
                if (_hubRebootProgressBarWorker.CancellationPending)
                {
                    break;
                }
            }
            CurrentUpdateFirmwareState = UpdateFirmwareState.UpdateSuccess;
        }

        /// <summary>
        /// Returns 0.0.0 when not in release mode, when the client exe is missing (after a warning
        /// box), when there is not exactly one .swu file, or when the name does not match. As side
        /// effects it sets _swuDirectory and _swuFileName, which ContinueDialog later uses.
        /// </summary>
        private System.Version RetriveSwuFileVersionInInstallDirectory()
        {
            System.Version swuVersion = new System.Version(0, 0, 0);

            if (!Settings.IsModeRelease)
            {
                // We are not running in release mode - Thus we won't have a file to attempt to get a version on
                // Leave it as 0.0.0
                Torbenia.LineScan.LineView.Core.Log.Record(LineViewLogLevel.DEBUG, LineViewLogCategory.APP, $"Not running in release mode, therefore no need to check for SWU version");
                return swuVersion;
            }

            // We are running in release mode - lets look for the SWU file in our install directory
            _swuDirectory = Path.Combine(AppContext.BaseDirectory, "SWU");
            // The client's presence is checked before the payload, so a missing exe returns early
            // even if a .swu file exists.
            if (!File.Exists(Path.Combine(_swuDirectory, "swupdate_client.exe")))
            {
                Torbenia.LineScan.LineView.Core.Log.Record(LineViewLogLevel.ERROR, LineViewLogCategory.APP, $"Failed to find swupdate_client.exe at {_swuDirectory} ");
                MessageBox.Show($"Failed to find swupdate_client.exe\n{_swuDirectory}.\nThe program will continue, but it is recommended to re-install LineView", "Warning",
                                MessageBoxButton.OK, MessageBoxImage.Warning);
                return swuVersion;
            }

            // We found swupdate_client.exe
            string[] files = Directory.GetFiles(_swuDirectory, "*.swu", SearchOption.TopDirectoryOnly);
            // Zero files or two or more both fall back to 0.0.0, and _swuFileName then stays
            // unset.
            if (files.Length != 1)
            {
                // We didn't find the SWU file - leave it at the default version of 0.0.0
                Torbenia.LineScan.LineView.Core.Log.Record(LineViewLogLevel.ERROR, LineViewLogCategory.APP, $"Found {files.Length} SWU files in {_swuDirectory}");
                return swuVersion;
            }
            _swuFileName = files[0];
            Torbenia.LineScan.LineView.Core.Log.Record(LineViewLogLevel.DEBUG, LineViewLogCategory.APP, $"Found SWU file {_swuFileName} in {_swuDirectory}");

            // We found an SWU file in our directory, pull the version from the file names
            // Assume that files follow the format "DEBUG___IMG_11.4.4_2022-06-22.swu"
            Regex rx = new Regex(@"DEBUG___IMG_(\d+\.\d+\.\d+)");
            // The match runs on the full path, and the single capture group takes the three dotted
            // numbers: a name containing DEBUG___IMG_2.10.3 gives Version 2.10.3.
            Match match = rx.Match(_swuFileName);
            if (match.Success && match.Groups.Count >= 2)
            {
                string version = match.Groups[1].Value;
                Log.Record(LineViewLogLevel.TRACE, LineViewLogCategory.APP, $"Parsed version {version}");
                // A number too large for an int makes the Version constructor throw, and this
                // method does not catch it.
                swuVersion = new System.Version(version);
            }

            return swuVersion;
        }

        /// <summary>
        /// Assigned in the constructor from the concrete gRPC service; it stays false for any other
        /// service type.
        /// </summary>
        public bool MockModeActive
        {
            get => _mockModeActive;
            set => SetProperty(ref _mockModeActive, value);
        }

        private bool _mockModeActive;
    }
}
