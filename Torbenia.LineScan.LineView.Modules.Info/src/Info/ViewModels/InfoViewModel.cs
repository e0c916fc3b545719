/*
 * Shows version, serial-number, calibration and log-level details for the connected hub, its four
 * cameras and the running LineView application, and lets the user change hub logging and reboot
 * the hub. The constructor subscribes to connection and manufacturing-info events, reads hub data
 * over gRPC when a connection already exists, checks the g3ls-managed plugin against a second copy
 * on disk, and works out the application version and mode text. Hub data flows from
 * `RetrieveHubManufacturingInfo` and `UpdateLogLevel` into bindable properties, and a disconnect
 * blanks them through `SetFieldsEmpty`. Rebooting runs a `BackgroundWorker` countdown while an SSH
 * session sends the reboot command.
 */
using Torbenia.G3Ls;
using Google.Protobuf.WellKnownTypes;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Renci.SshNet;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using static Torbenia.LineScan.LineView.Core.Log;
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.Events;
using g3ls = G3LS_Plugin;
using Torbenia.LineScan.LineView.Core.Services;

namespace Torbenia.LineScan.LineView.Modules.Info.ViewModels
{
    /// <summary>
    /// Prism view model for the info view; since `IsNavigationTarget` returns true, Prism reuses
    /// one instance, so the subscriptions made in the constructor last as long as that instance.
    /// </summary>
    public class InfoViewModel : BindableBase, INavigationAware
    {
        /// <summary>
        /// Injected gRPC client wrapper; every hub query and setting change in this class goes
        /// through its `HubInterface`.
        /// </summary>
        IG3lsHubGrpcClients _grpcService;

        IEventAggregator _eventAggregator;

        /// <summary>
        /// Display fields start empty, so bound text stays blank until the hub answers or the
        /// constructor fills it in.
        /// </summary>
        string _hubSerialNumber = "";
        string _calibrationDateTime = "";
        string _hubFpgaBitstream = "";
        string _g3lsHubAppVersion = "";
        string _g3lsManagedDllVersion = "";
        string _hubBspVersion = "";
        string _hubOsVersion = "";
        string _lineViewVersion = "";
        string _lineViewConfigurationString = "";

        /// <summary>
        /// Per-camera fields are filled by matching each response entry's `CameraSelection` to
        /// Camera1 through Camera4.
        /// </summary>
        string _cam1FwVer = "";
        string _cam2FwVer = "";
        string _cam3FwVer = "";
        string _cam4FwVer = "";

        string _cam1SerialNum = "";
        string _cam2SerialNum = "";
        string _cam3SerialNum = "";
        string _cam4SerialNum = "";

        /// <summary>
        /// Backing fields for the command properties, each created lazily on its first get.
        /// </summary>
        DelegateCommand _cmd_refresh_camera_info;
        DelegateCommand _cmd_set_log_level_debug;
        DelegateCommand _cmd_set_log_level_information;
        DelegateCommand<RingBufferCaptureLevel?> _command_set_rb_capture_level;
        DelegateCommand _commandNavigateToCalibrationEditor;
        DelegateCommand _commandRebootHub;
        DelegateCommand _showMismatchErrorDialogCommand;
        DelegateCommand<int> _commandShowRingBufferCaptureWarning;

        /// <summary>
        /// Defaults shown until `UpdateLogLevel` reads the real values from the hub.
        /// </summary>
        SysLogLevel _hubSysLogLevel = SysLogLevel.Information;

        bool _grpcConnected = false;

        bool _isLogLevelControlsVisible = false;

        RingBufferCaptureLevel _currentRingBufferCaptureLevel = RingBufferCaptureLevel.Off;

	    /// <summary>
	    /// Drives the reboot countdown bar; its `DoWork` handler is attached once in the
	    /// constructor.
	    /// </summary>
	    readonly BackgroundWorker RebootProgressBarWorker = new BackgroundWorker();

        int _rebootProgressBarProgress = 0;

        bool _rebootProgressVisible = false;

        /// <summary>
        /// The order here matters: subscriptions come first so later connection changes are caught,
        /// then any existing connection is read directly, then local version data is gathered.
        /// </summary>
        public InfoViewModel(IEventAggregator ea, IG3lsHubGrpcClients grpcService)
        {
            _grpcService = grpcService;
            _eventAggregator = ea;

            // On connect, both manufacturing info and log levels are fetched; on disconnect only
            // the hub and camera fields are cleared, so the calibration date and log levels keep
            // their last values.
            _eventAggregator.GetEvent<GrpcConnectionChangedEvent>().Subscribe((connected) =>
            {
                GrpcConnected = connected;

                if (connected == true)
                {
                    RetrieveHubManufacturingInfo();
                    UpdateLogLevel();
                }
                else
                {
                    SetFieldsEmpty();
                }
            });

            // Lets other modules ask for a re-read of manufacturing info, for example after hub
            // data has changed; log levels are not re-read here.
            _eventAggregator.GetEvent<UpdateManufacturingInfoEvent>().Subscribe(() =>
            {
                RetrieveHubManufacturingInfo();
            });

            // The subscription only reacts to later publications, so an existing connection is
            // read here directly.
            if (_grpcService.Connected == true)
            {
                RetrieveHubManufacturingInfo();
                UpdateLogLevel();
            }

            // Check for G3LS DLL mismatch.
            G3lsManagedDllVersion = Assembly.GetAssembly(typeof(g3ls.CameraEventArgs)).GetName().Version.ToString();
            // The comparison only runs when the second copy exists; otherwise the mismatch banner
            // stays collapsed.
            if (File.Exists($@"C:\TORBENIA\Tools\FS Core\g3ls-managed.dll"))
            {
                // Both sides use the file version resource of the DLL, not the assembly version
                // shown in `G3lsManagedDllVersion` just above.
                var lineViewPluginVersion = FileVersionInfo.GetVersionInfo(Assembly.GetAssembly(typeof(g3ls.CameraEventArgs)).Location);
                var core_version = FileVersionInfo.GetVersionInfo(@"C:\TORBENIA\Tools\FS Core\g3ls-managed.dll");
                // Exact string comparison, so any difference in the file version text counts as a
                // mismatch.
                if (lineViewPluginVersion.FileVersion != core_version.FileVersion)
                {
                    G3lsManagedDllVersionMismatchVisibility = Visibility.Visible;
                    G3lsManagedDllVersionMismathString =
                        "Detected differing versions of the g3ls plugin (g3ls-managed.dll) from LineView and FS Core.\n\nCurrent LineView plugin version: " +
                        lineViewPluginVersion.FileVersion + "\nFS Core plugin version: " +
                        core_version.FileVersion;
                }
            }

            // Uses the product version of the entry executable, not of this module's assembly.
            LineViewVersion = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).ProductVersion;
            LineViewConfigurationString = ParseLineViewConfiguration(Settings.LineViewMode);
            while (LineViewVersion.EndsWith(".0"))
            {
                LineViewVersion = LineViewVersion.Substring(0, LineViewVersion.Length - 2);
            }

            Record(LineViewLogLevel.Information, LineViewLogCategory.General, "Info Module constructed");

            // Shows the connection state as it is at the end of construction.
            GrpcConnected = _grpcService.Connected;

            // reboot handling
            RebootProgressBarWorker.DoWork += new DoWorkEventHandler(progressBarWork);
            
            // Shows the same address that `IssueRebootHubRequest` connects to over SSH.
            ExpectedHubIP = G3lsHubGrpcClientService.LINESCAN_HUB_IP;
        }
        /// <summary>
        /// Runs on the worker's thread and only simulates progress; it does not watch the hub. The
        /// bar fills in 100 equal steps and is hidden again when the loop ends.
        /// </summary>
        private void progressBarWork(object sender, DoWorkEventArgs e)
        {
            RebootProgressVisible = true;
            RebootProgressBarProgress = 0;

            var tot = 37000; // 37s total expected reboot time
            var count = 100;
            // Integer division gives 37000 / 100 = 370 ms per step, so 100 steps take about 37 s
            // and the progress ends at 100.
            var waitTime = tot / count;

            for (var i = 0; i < count; i++)
            {
                RebootProgressBarProgress = RebootProgressBarProgress + 1;
                Thread.Sleep(waitTime);

                // Cancellation is checked after each sleep, so stopping can take up to one 370 ms
                // step.
                if (RebootProgressBarWorker.CancellationPending == true)
                {
                    break;
                }
            }
            
            RebootProgressVisible = false;
        }

        /// <summary>
        /// Makes two blocking gRPC calls, for manufacturing info and for system calibration.
        /// Neither is inside a try block, so a failure propagates to the caller, which is the
        /// constructor or an event handler.
        /// </summary>
        private void RetrieveHubManufacturingInfo()
        {
            ManufacturingInfo m = _grpcService.HubInterface.GetManufacturingInfo(new GetManufacturingInfoRequest()).ManufacturingInfo;
            G3lsHubAppVersion = m.HubSoftwareVersions.HubSoftwareVersion;
            HubBspVersion = m.HubSoftwareVersions.HubBspVersion;
            HubFpgaBitstream = m.HubSoftwareVersions.HubFpgaVersion;
            HubSerialNumber = m.SystemSerialNumber;

            // An empty serial from the hub is shown as placeholder text instead of a blank.
            if (string.IsNullOrEmpty(HubSerialNumber))
            {
                HubSerialNumber = "No Serial Number Set";
            }

            var response = _grpcService.HubInterface.GetSystemCalibration(new GetSystemCalibrationRequest());

            // Both checks are needed: unset protobuf message fields read as null, and the
            // calibration date can be missing even when calibration data exists.
            if (response.CalibrationData != null && response.CalibrationData.CalibrationDate != null)
            {
                // `ToDateTime` yields a UTC value, so it is converted to local time before
                // formatting.
                DateTime CalibrationDateTimeLocal = response.CalibrationData.CalibrationDate.ToDateTime();
                CalibrationDateTimeLocal = CalibrationDateTimeLocal.ToLocalTime();
                // The format gives the abbreviated month, the day without padding, the year and a
                // 12-hour time with AM/PM, then a space and the zone's standard name, which is
                // used even while daylight saving time is in effect.
                CalibrationDateTime = CalibrationDateTimeLocal.ToString("MMM d yyyy h:mm:ss tt ") + TimeZone.CurrentTimeZone.StandardName;
            }
            else
            {
                CalibrationDateTime = "No Calibration Found";
            }

            // Entries for camera selections outside Camera1 to Camera4 are ignored, and cameras
            // missing from the response keep their previous values, since the fields are not reset
            // first.
            foreach (CameraBoardInfo c in m.CameraBoardInfo)
            {
                switch (c.CameraSelection)
                {
                    case CameraSelection.Camera1:
                        Cam1FwVer = c.CameraBoard.Version;
                        Cam1SerialNum = c.CameraBoard.SerialNumber;
                        break;
                    case CameraSelection.Camera2:
                        Cam2FwVer = c.CameraBoard.Version;
                        Cam2SerialNum = c.CameraBoard.SerialNumber;
                        break;
                    case CameraSelection.Camera3:
                        Cam3FwVer = c.CameraBoard.Version;
                        Cam3SerialNum = c.CameraBoard.SerialNumber;
                        break;
                    case CameraSelection.Camera4:
                        Cam4FwVer = c.CameraBoard.Version;
                        Cam4SerialNum = c.CameraBoard.SerialNumber;
                        break;
                }
            }

            // Applied after the loop, so a camera that is absent from the response and was never
            // filled also gets the placeholder.
            if (string.IsNullOrEmpty(Cam1SerialNum))
            {
                Cam1SerialNum = "No Serial Number Set";
            }

            if (string.IsNullOrEmpty(Cam2SerialNum))
            {
                Cam2SerialNum = "No Serial Number Set";
            }

            if (string.IsNullOrEmpty(Cam3SerialNum))
            {
                Cam3SerialNum = "No Serial Number Set";
            }

            if (string.IsNullOrEmpty(Cam4SerialNum))
            {
                Cam4SerialNum = "No Serial Number Set";
            }
        }

        /// <summary>
        /// Clears only hub and camera fields; the calibration date, log levels, LineView version
        /// and mismatch banner are left unchanged.
        /// </summary>
        private void SetFieldsEmpty()
        {
            G3lsHubAppVersion = "";
            HubBspVersion = "";
            HubFpgaBitstream = "";
            HubSerialNumber = "";

            Cam1FwVer = "";
            Cam2FwVer = "";
            Cam3FwVer = "";
            Cam4FwVer = "";

            Cam1SerialNum = "";
            Cam2SerialNum = "";
            Cam3SerialNum = "";
            Cam4SerialNum = "";
        }

        /// <summary>
        /// Each command property uses `??` to build its `DelegateCommand` once and return that same
        /// instance afterwards.
        /// </summary>
        public DelegateCommand RefreshCameraInfoCommand
        {
            get
            {
                return _cmd_refresh_camera_info ?? (_cmd_refresh_camera_info = new DelegateCommand(RefreshCameraInfo));
            }
        }

        public DelegateCommand CommandSetLogLevelDebug
        {
            get
            {
                return _cmd_set_log_level_debug ?? (_cmd_set_log_level_debug = new DelegateCommand(SetLogLevelDebug));
            }
        }
        public DelegateCommand CommandSetLogLevelInformation
        {
            get
            {
                return _cmd_set_log_level_information ?? (_cmd_set_log_level_information = new DelegateCommand(SetLogLevelInformation));
            }
        }

        /// <summary>
        /// Uses a nullable type parameter so a missing command parameter arrives as null, which
        /// `SetRingBufferCaptureLevel` then ignores.
        /// </summary>
        public DelegateCommand<RingBufferCaptureLevel?> CommandSetRBCaptureLevel
        {
            get
            {
                return _command_set_rb_capture_level ?? (_command_set_rb_capture_level = new DelegateCommand<RingBufferCaptureLevel?>(SetRingBufferCaptureLevel));
            }
        }

        public DelegateCommand CommandNavigateToCalibrationEditor
        {
            get
            {
                return _commandNavigateToCalibrationEditor ?? (_commandNavigateToCalibrationEditor = new DelegateCommand(NavigateToCalibrationEditor));
            }
        }

        public DelegateCommand CommandRebootHub
        {
            get
            {
                return _commandRebootHub ?? (_commandRebootHub = new DelegateCommand(RebootHub));
            }
        }

        public DelegateCommand ShowMismatchWarningDialogCommand
        {
            get
            {
                return _showMismatchErrorDialogCommand ??
                       (_showMismatchErrorDialogCommand = new DelegateCommand(ShowMismatchWarningDialog));
            }
        }

        public DelegateCommand<int> CommandShowRingBufferCaptureWarning
        {
            get
            {
                return _commandShowRingBufferCaptureWarning ?? (_commandShowRingBufferCaptureWarning =
                    new DelegateCommand<int>(ShowRingBufferCaptureWarning));
            }
        }
        /// <summary>
        /// Set false at the start of a reboot and updated again by the connection event.
        /// </summary>
        public bool GrpcConnected
        {
            get { return _grpcConnected; }
            set
            {
                SetProperty(ref _grpcConnected, value);
            }
        }

        /// <summary>
        /// The setter also raises change notification for `IsDebugViewVisible`, because that
        /// property has no setter of its own and is always the inverse.
        /// </summary>
        public bool IsLogLevelControlsVisible
        {
            get { return _isLogLevelControlsVisible; }
            set
            {
                SetProperty(ref _isLogLevelControlsVisible, value);
                RaisePropertyChanged(nameof(IsDebugViewVisible));
            }
        }
        public bool IsDebugViewVisible
        {
            get { return !_isLogLevelControlsVisible; }
        }

        public string HubSerialNumber
        {
            get { return _hubSerialNumber; }
            set
            {
                SetProperty(ref _hubSerialNumber, value);
            }
        }

        public string CalibrationDateTime
        {
            get { return _calibrationDateTime; }
            set
            {
                SetProperty(ref _calibrationDateTime, value);
            }
        }

        public string HubFpgaBitstream
        {
            get { return _hubFpgaBitstream; }
            set
            {
                SetProperty(ref _hubFpgaBitstream, value);
            }
        }

        public string G3lsHubAppVersion
        {
            get { return _g3lsHubAppVersion; }
            set
            {
                SetProperty(ref _g3lsHubAppVersion, value);
            }
        }

        public string G3lsManagedDllVersion
        {
            get { return _g3lsManagedDllVersion; }
            set
            {
                SetProperty(ref _g3lsManagedDllVersion, value);
            }
        }

        public string HubBspVersion
        {
            get { return _hubBspVersion; }
            set
            {
                SetProperty(ref _hubBspVersion, value);
            }
        }

        public string HubOsVersion
        {
            get { return _hubOsVersion; }
            set
            {
                SetProperty(ref _hubOsVersion, value);
            }
        }

        public string LineViewVersion
        {
            get { return _lineViewVersion; }
            set
            {
                SetProperty(ref _lineViewVersion, value);
            }
        }

        public string LineViewConfigurationString
        {
            get { return _lineViewConfigurationString; }
            set
            {
                SetProperty(ref _lineViewConfigurationString, value);
            }
        }

        public string Cam1FwVer
        {
            get { return _cam1FwVer; }
            set
            {
                SetProperty(ref _cam1FwVer, value);
            }
        }

        public string Cam2FwVer
        {
            get { return _cam2FwVer; }
            set
            {
                SetProperty(ref _cam2FwVer, value);
            }
        }

        public string Cam3FwVer
        {
            get { return _cam3FwVer; }
            set
            {
                SetProperty(ref _cam3FwVer, value);
            }
        }

        public string Cam4FwVer
        {
            get { return _cam4FwVer; }
            set
            {
                SetProperty(ref _cam4FwVer, value);
            }
        }

        public string Cam1SerialNum
        {
            get { return _cam1SerialNum; }
            set
            {
                SetProperty(ref _cam1SerialNum, value);
            }
        }

        public string Cam2SerialNum
        {
            get { return _cam2SerialNum; }
            set
            {
                SetProperty(ref _cam2SerialNum, value);
            }
        }

        public string Cam3SerialNum
        {
            get { return _cam3SerialNum; }
            set
            {
                SetProperty(ref _cam3SerialNum, value);
            }
        }

        public string Cam4SerialNum
        {
            get { return _cam4SerialNum; }
            set
            {
                SetProperty(ref _cam4SerialNum, value);
            }
        }
        /// <summary>
        /// Raises change notification for `HubSysLogLevelString` as well, because that text is
        /// derived from this value.
        /// </summary>
        public SysLogLevel HubSysLogLevel
        {
            get { return _hubSysLogLevel; }
            set 
            { 
                SetProperty(ref _hubSysLogLevel, value);
                RaisePropertyChanged(nameof(HubSysLogLevelString));
            }
        }

        /// <summary>
        /// Any level not in the eight cases below keeps the default text.
        /// </summary>
        public string HubSysLogLevelString
        {
            get
            {
                String level = "Unkown";
                switch (_hubSysLogLevel)
                {
                    case SysLogLevel.Emergency:
                        level = "Emergency";
                        break;
                    case SysLogLevel.Alert:
                        level = "Alert";
                        break;
                    case SysLogLevel.Critical:
                        level = "Critical";
                        break;
                    case SysLogLevel.Error:
                        level = "Error";
                        break;
                    case SysLogLevel.Warning:
                        level = "Warning";
                        break;
                    case SysLogLevel.Notification:
                        level = "Notification";
                        break;
                    case SysLogLevel.Information:
                        level = "Information";
                        break;
                    case SysLogLevel.Debug:
                        level = "Debug";
                        break;
                }
                return level;
            }
        }

        /// <summary>
        /// Raises change notification for the derived string as well, as `HubSysLogLevel` does.
        /// </summary>
        public RingBufferCaptureLevel CurrentRingBufferCaptureLevel
        {
            get { return _currentRingBufferCaptureLevel; }
            set 
            { 
                SetProperty(ref _currentRingBufferCaptureLevel, value);
                RaisePropertyChanged(nameof(CurrentRingBufferCaptureLevelString));
            }
        }

        /// <summary>
        /// Maps the four known levels to display text; other values fall back to "Unknown".
        /// </summary>
        public string CurrentRingBufferCaptureLevelString
        {
            get
            {
                string level = "Unknown";
                switch (_currentRingBufferCaptureLevel)
                {
                    case RingBufferCaptureLevel.Off:
                    level = "Off";
                        break;
                    case RingBufferCaptureLevel.OnlyMetadata:
                        level = "Only Metadata";
                        break;
                    case RingBufferCaptureLevel.FullDumpSamePlaneTimeout:
                        level = "Full - Same Plane Timeout";
                        break;
                    case RingBufferCaptureLevel.FullDumpEveryTimeout:
                        level = "Full - Every Timeout";
                        break;
                }
                return level;
            }
        }
        /// <summary>
        /// Bound to the view so the user can see the address the application expects the hub at.
        /// </summary>
        private string _expectedHubIP = "";
        public string ExpectedHubIP
        {
            get { return _expectedHubIP; }
            set
            {
                SetProperty(ref _expectedHubIP, value);
            }
        }

        /// <summary>
        /// Exposes the client wrapper itself so the view can bind to its state directly.
        /// </summary>
        public IG3lsHubGrpcClients GrpcService { get { return _grpcService; } }

        /// <summary>
        /// Written from the worker thread in `progressBarWork`, through `SetProperty`.
        /// </summary>
        public int RebootProgressBarProgress
        {
            get { return _rebootProgressBarProgress; }
            set
            {
                SetProperty(ref _rebootProgressBarProgress, value);
            }
        }

        public bool RebootProgressVisible
        {
            get { return _rebootProgressVisible; }
            set
            {
                SetProperty(ref _rebootProgressVisible, value);
            }
        }

        /// <summary>
        /// Filled only by the constructor's mismatch check and shown by
        /// `ShowMismatchWarningDialog`.
        /// </summary>
        private string _g3lsManagedDllVersionMismathString = "";

        public string G3lsManagedDllVersionMismathString
        {
            get { return _g3lsManagedDllVersionMismathString; }
            set
            {
                SetProperty(ref _g3lsManagedDllVersionMismathString, value);
            }
        }

        /// <summary>
        /// Starts collapsed; only the constructor makes it visible, and only when the two plugin
        /// file versions differ.
        /// </summary>
        private Visibility _g3lsManagedDllVersionMismatchVisibility = Visibility.Collapsed;

        public Visibility G3lsManagedDllVersionMismatchVisibility
        {
            get { return _g3lsManagedDllVersionMismatchVisibility; }
            set
            {
                SetProperty(ref _g3lsManagedDllVersionMismatchVisibility, value);
            }
        }

        /// <summary>
        /// Requests all four cameras but updates only firmware versions; serial numbers are not
        /// refreshed here. Cameras missing from the response keep their old values.
        /// </summary>
        private void RefreshCameraInfo()
        {
            var req = new GetCameraBoardInfoRequest();
            req.CameraSelections.Add(CameraSelection.Camera1);
            req.CameraSelections.Add(CameraSelection.Camera2);
            req.CameraSelections.Add(CameraSelection.Camera3);
            req.CameraSelections.Add(CameraSelection.Camera4);

            var response = _grpcService.HubInterface.GetCameraBoardInfo(req);
            foreach (var c in response.CameraBoardInfos)
            {
                switch (c.CameraSelection)
                {
                    case CameraSelection.Camera1:
                        Cam1FwVer = c.CameraBoard.Version;
                        break;
                    case CameraSelection.Camera2:
                        Cam2FwVer = c.CameraBoard.Version;
                        break;
                    case CameraSelection.Camera3:
                        Cam3FwVer = c.CameraBoard.Version;
                        break;
                    case CameraSelection.Camera4:
                        Cam4FwVer = c.CameraBoard.Version;
                        break;
                }
            }
        }

        /// <summary>
        /// Turns the operating mode into display text; a mode without a case returns an empty
        /// string.
        /// </summary>
        private static string ParseLineViewConfiguration(UserSettingsService.LineViewOperatingModes lineViewMode)
        {
            string tmpLineViewConfigurationString = "";
            switch (lineViewMode)
            {
                case UserSettingsService.LineViewOperatingModes.Development:
                    tmpLineViewConfigurationString = "Development";
                    break;
                case UserSettingsService.LineViewOperatingModes.Release:
                    tmpLineViewConfigurationString = "Release";
                    break;
                case UserSettingsService.LineViewOperatingModes.LensAlignment:
                    tmpLineViewConfigurationString = "Lens Alignment";
                    break;
                case UserSettingsService.LineViewOperatingModes.FullCameraAssembly:
                    tmpLineViewConfigurationString = "Full Camera Assebly";
                    break;
                case UserSettingsService.LineViewOperatingModes.HubFunctionalTests:
                    tmpLineViewConfigurationString = "Hub Functional Tests";
                    break;
                case UserSettingsService.LineViewOperatingModes.PreCalibration:
                    tmpLineViewConfigurationString = "Pre Calibration";
                    break;
            }
            return tmpLineViewConfigurationString;
        }

        /// <summary>
        /// Reads both the syslog level and the ring buffer capture level in one call. Any exception
        /// is caught and only logged, so the displayed levels keep their previous values.
        /// </summary>
        private void UpdateLogLevel()
        {
            try {
                var response = _grpcService.HubInterface.GetHubLogLevel(new GetHubLogLevelRequest());
                HubSysLogLevel = response.SyslogLevel;
                CurrentRingBufferCaptureLevel = response.RingBufferCaptureLevel;
            }
            catch (Exception)
            {
                Record(LineViewLogLevel.Information, LineViewLogCategory.General, "Failed to retrieve hub log level");
            }
        }

            /// <summary>
            /// Sends only the syslog level, then reads the levels back so the view shows what the
            /// hub reports instead of the requested value.
            /// </summary>
            private void SetLogLevelInformation()
            {
                var request = new SetHubLogLevelRequest();
                request.SyslogLevel = SysLogLevel.Information;
                _grpcService.HubInterface.SetHubLogLevel(request);
                UpdateLogLevel();
            }

            /// <summary>
            /// A null parameter does nothing. Every level except Off needs OK on a confirmation box
            /// before the request is sent, and afterwards the levels are read back from the hub.
            /// </summary>
            private void SetRingBufferCaptureLevel(RingBufferCaptureLevel? ringBufferCaptureLevel)
            {
                if (ringBufferCaptureLevel != null)
                {
                    string warningMessage = null;
                    string warningTitle = "Ring Buffer Capture Warning";
                    // The switch compares the nullable value against each constant; it cannot be
                    // null here because of the outer check.
                    switch (ringBufferCaptureLevel)
                    {
                        case RingBufferCaptureLevel.Off:
                            break;
                        case RingBufferCaptureLevel.OnlyMetadata:
                            warningMessage =
                                "After any timeout, output ring buffer metadata to SysLog - this does NOT write a file on the SD Card";
                            break;
                        case RingBufferCaptureLevel.FullDumpSamePlaneTimeout:
                            warningMessage = "After a Same Plane timeout, output the ring buffer metadata to syslog and write the DetailedShotCapture to the SD Card.\n\nDetailedShotCapture includes:\n• Camera Baselines\n• Ring Buffer Metadata\n• Raw ring buffer pixel values\n\nThese are written to a file on the SD Card at /data/RingBufferCapture";
                            break;
                        case RingBufferCaptureLevel.FullDumpEveryTimeout:
                            warningMessage = "After every timeout, output the ring buffer metadata to syslog and write DetailedShotCapture to the SD Card.\n\nDetailedShotCapture includes:\n• Camera Baselines\n• Ring Buffer Metadata\n• Raw ring buffer pixel values\n\nThese are written to a file on the SD Card at /data/RingBufferCapture.\n\nNote: This slows down performance drastically and can causes more issues capturing shots in multi-sport games.";
                            break;
                    }

                    // RingBufferCaptureLevel.Off has no message, so it is applied without a prompt.
                    // Choosing Cancel returns before any request is sent.
                    if (warningMessage != null)
                    {
                        if (MessageBox.Show(warningMessage,
                            warningTitle, MessageBoxButton.OKCancel) == MessageBoxResult.Cancel) return;
                    }

                    // Only the ring buffer field is set on this request; the syslog level is
                    // changed by the other two setters.
                    var request = new SetHubLogLevelRequest();
                    request.RingBufferCaptureLevel = ringBufferCaptureLevel.Value;
                    _grpcService.HubInterface.SetHubLogLevel(request);
                    UpdateLogLevel();
                }
            }

            /// <summary>
            /// Publishes an event with no payload; whatever listens for it handles the navigation
            /// itself.
            /// </summary>
            private void NavigateToCalibrationEditor()
            {
                _eventAggregator.GetEvent<NavigateToCalibrationEditorEvent>().Publish();
            }

            /// <summary>
            /// Marks the connection as down first so bound controls react at once, starts the
            /// countdown, and then runs the SSH work on the thread pool. Errors are handled inside
            /// `IssueRebootHubRequest`, which matters because an exception escaping an async void
            /// method could not be caught by the command caller. `RunWorkerAsync` throws if the
            /// worker is still busy.
            /// </summary>
            private async void RebootHub()
            {
                GrpcConnected = false;

                // start progress bar
                RebootProgressBarWorker.RunWorkerAsync();

                // Issue reboot request to hub
                await Task.Run(() => { IssueRebootHubRequest(); });
            }

            /// <summary>
            /// The first message box is started on its own task and not awaited, so the SSH steps
            /// go ahead without waiting for the user to close it.
            /// </summary>
            private void IssueRebootHubRequest()
            {
                Task.Run(() =>
                {
                    return MessageBox.Show("Sent reboot request to hub", "Reboot Request", MessageBoxButton.OK,
                        MessageBoxImage.Information);
                });

                try
                {
                    // Both a password and a private key method are supplied, and SSH.NET tries
                    // them when connecting. The key file name is relative to the current working
                    // directory, and a missing or unreadable file throws here and is handled by
                    // the catch below.
                    ConnectionInfo connectionInfo = new ConnectionInfo(G3lsHubGrpcClientService.LINESCAN_HUB_IP, "root",
                        new PasswordAuthenticationMethod("root", "<hub-password>"),
                        new PrivateKeyAuthenticationMethod("root", new PrivateKeyFile("rsa.key")));
                    using (SshClient client = new SshClient(connectionInfo))
                    {
                        client.Connect();

                        // Zero terminal sizes are passed, and the one-second pause gives the shell
                        // time to start before the command is written.
                        ShellStream stream = client.CreateShellStream(string.Empty, 0, 0, 0, 0, 0);
                        Thread.Sleep(1000);

                        stream.WriteLine("reboot");

                        // Give the command a moment to respond
                        Thread.Sleep(1000);

                        // Runs after the second pause, which gives the command a moment to be
                        // processed before the session is closed.
                        client.Disconnect();
                    }
                }
                catch (Exception e)
                {
                    // Reports any failure, whether in the key file, the connection or the stream,
                    // in a message box; the countdown bar keeps running regardless.
                    MessageBox.Show("Failed to Reboot Hub: " + e.Message, "Reboot Hub Failed", MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }
            }

            /// <summary>
            /// Mirrors `SetLogLevelInformation`, but sets the syslog level to Debug before reading
            /// the levels back.
            /// </summary>
            private void SetLogLevelDebug()
            {
                var request = new SetHubLogLevelRequest();
                request.SyslogLevel = SysLogLevel.Debug;
                _grpcService.HubInterface.SetHubLogLevel(request);
                UpdateLogLevel();
            }

            /// <summary>
            /// Only logs the navigation; hub data is refreshed by the connection events, not by
            /// navigation.
            /// </summary>
            void INavigationAware.OnNavigatedTo(NavigationContext navigationContext)
            {
                Record(LineViewLogLevel.Information, LineViewLogCategory.General, "Navigated to Info View");
            }

            /// <summary>
            /// Returning true makes Prism reuse this instance for every navigation to the view.
            /// </summary>
            public bool IsNavigationTarget(NavigationContext navigationContext)
            {
                return true;
            }

            /// <summary>
            /// Only logs; subscriptions and the worker are kept when the view is left.
            /// </summary>
            void INavigationAware.OnNavigatedFrom(NavigationContext navigationContext)
            {
                Record(LineViewLogLevel.Information, LineViewLogCategory.General, "Navigated from Info View Model");
            }

            /// <summary>
            /// handle user input on mismatched g3ls-managed plugins error dialog
            /// </summary>
            private void ShowMismatchWarningDialog()
            {
                MessageBox.Show(G3lsManagedDllVersionMismathString, "g3ls-managed dll mismatch", MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }

            private void ShowRingBufferCaptureWarning(int warningMessage)
            {
            }
    }
}
