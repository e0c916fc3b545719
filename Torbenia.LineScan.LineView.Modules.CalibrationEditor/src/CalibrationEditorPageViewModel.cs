/*
 * Loads, edits, compares and saves a line-scan hub's system calibration and pre-calibration for a
 * WPF page. The data comes from the hub over gRPC or from protobuf .bin files, and on-screen
 * values are kept in flat bindable properties. Loaders copy a protobuf message into those
 * properties and then set a source state, which drives the colored source label. Saving goes the
 * other way: it builds a new message from the properties, then writes it to the hub, to a local
 * backup folder and to Amazon S3 in that order. The save then reloads from the hub. On navigation,
 * a comparator view is built only when the gRPC service reports a calibration mismatch. Its hub
 * and PC copies are cached for the "take hub" and "take PC" commands.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Torbenia.G3Ls;
using G3LS_Plugin;
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.Services;
using Torbenia.LineScan.LineView.Core.Events;
using static Torbenia.LineScan.LineView.Core.G3LSCalibration;
using static Torbenia.LineScan.LineView.Core.Log;
using Renci.SshNet;
using System.Collections.ObjectModel;

namespace Torbenia.LineScan.LineView.Modules.CalibrationEditor
{
    /// <summary>
    /// View model shared by the system calibration, pre-calibration and comparator tabs. The two
    /// tab-switch actions are assigned by the view and are invoked without a null check, so they
    /// must be set before the page is first navigated to. Calibration values are held twice: once
    /// in the System* properties and once in the PreCal* properties. The two sets follow the same
    /// load and save pattern but have separate source states.
    /// </summary>
    class CalibrationEditorPageViewModel : BindableBase, INavigationAware
    {
        /// <summary>
        /// Records where the shown values came from and whether they were edited since. The loaders
        /// set FromHub or FromFile only after populating the fields. Any field setter then moves
        /// FromHub to FromHubModified and FromFile to FromFileModified through
        /// GetCalibrationDataModifiedState. Unknown stays Unknown until a loader runs, and a hub
        /// reset puts both tabs back to Unknown.
        /// </summary>
        private enum CalibrationDataState
        {
            Unknown = 0,
            FromHub,
            FromFile,
            FromHubModified,
            FromFileModified
        }

        /// <summary>
        /// Placeholder text for the comparator panes when a side lacks valid system or
        /// pre-calibration data. If only the other side is valid,
        /// UpdateCalibrationComparatorTextBoxes leaves this text in place.
        /// </summary>
        private static string PC_CALIBRATION_NOT_FOUND = "PC Calibration Data Not Found";
        private static string HUB_CALIBRATION_NOT_FOUND = "Hub Calibration Data Not Found";

        private IG3lsHubGrpcClients _grpcService;
        private AwsService _awsService;
        private IEventAggregator _eventAggregator;
        /// <summary>
        /// Runs workerUploadFeedback_DoWork after each load. BackgroundWorker allows only one run
        /// at a time, so a second load started within the one-second pause makes RunWorkerAsync
        /// throw InvalidOperationException.
        /// </summary>
        private BackgroundWorker workerUploadFeedback = new BackgroundWorker();

        private bool _hubConnected;
        private bool _calibrationEditorDialogOpen;
        private bool _calibrationEditorResultsVisible;
        private bool _calibrationEditorRawDataVisible;
        private bool _debugViewVisible;
        private bool _localSaveSuccess;
        private string _resetHubSerialNumber;
        private bool _hubSaveSuccess;
        private bool _awsSaveSuccess;
        /// <summary>
        /// The services come from the container. The connection event is subscribed before
        /// Connected is read, so the flag starts with the current state and later follows each
        /// published change.
        /// </summary>
        public CalibrationEditorPageViewModel(IEventAggregator ea, IG3lsHubGrpcClients grpcService, AwsService awsService)
        {
            _eventAggregator = ea;
            _grpcService = grpcService;
            _awsService = awsService;
            // Prism's default subscription runs this handler on the publisher's thread. That is
            // whichever thread raises GrpcConnectionChangedEvent.
            _eventAggregator.GetEvent<GrpcConnectionChangedEvent>().Subscribe((connected) =>
            {
                HubConnected = connected;
            });
            HubConnected = grpcService.Connected;
            // The worker's only job is the button toggle in workerUploadFeedback_DoWork.
            this.workerUploadFeedback.DoWork += new System.ComponentModel.DoWorkEventHandler(this.workerUploadFeedback_DoWork);
            Log.Record(LineViewLogLevel.Debug, LineViewLogCategory.Debug, "CalibrationPage Editor Module constructed");
        }

        #region Notifications
        /// <summary>
        /// Every hub command returns early while this is false. The setter also raises a change for
        /// HubConnectedAndSimSettingsParsed, because that property has no setter of its own to
        /// announce it.
        /// </summary>
        public bool HubConnected
        {
            get => _hubConnected;
            set
            {
                SetProperty(ref _hubConnected, value);
                RaisePropertyChanged(nameof(HubConnectedAndSimSettingsParsed));
            }
        }

        /// <summary>
        /// Always equal to HubConnected. Bindings on this name are refreshed through the
        /// HubConnected setter.
        /// </summary>
        public bool HubConnectedAndSimSettingsParsed => HubConnected;

        public IG3lsHubGrpcClients GrpcClientService => _grpcService;


        #region Calibration Comparator Fields
        /// <summary>
        /// Comparator pane texts. They hold either a placeholder, raw JSON, or JSON with differing
        /// lines marked by the separator.
        /// </summary>
        private string _hubCalibrationText = "";
        public string HubCalibrationText
        {
            get => _hubCalibrationText;
            set => SetProperty(ref _hubCalibrationText, value);
        }

        private string _pcCalibrationText = "";
        public string PcCalibrationText
        {
            get => _pcCalibrationText;
            set => SetProperty(ref _pcCalibrationText, value);
        }

        private string _comparatorPcCalDateString = "";
        public string ComparatorPcCalDateString
        {
            get => _comparatorPcCalDateString;
            set => SetProperty(ref _comparatorPcCalDateString, value);
        }

        private string _comparatorHubCalDateString = "";
        public string ComparatorHubCalDateString
        {
            get => _comparatorHubCalDateString;
            set => SetProperty(ref _comparatorHubCalDateString, value);
        }

        /// <summary>
        /// Set by the view. OnNavigatedTo and the two comparator "take" commands call them
        /// directly, so a null action throws NullReferenceException there.
        /// </summary>
        public Action ActionSetTabControlToCalibrationComparator { get; set; }
        public Action ActionSetTabControlToSystemCalibration { get; set; }
        #endregion

        /// <summary>
        /// Cleared and restored by the background worker about one second apart.
        /// </summary>
        private bool _buttonsEnabled = true;
        public bool ButtonsEnabled
        {
            get => _buttonsEnabled;
            set => SetProperty(ref _buttonsEnabled, value);
        }

        #region Sim Notifications
        public bool CalibrationEditorDialogOpen
        {
            get { return _calibrationEditorDialogOpen; }
            set { SetProperty(ref _calibrationEditorDialogOpen, value); }
        }

        /// <summary>
        /// Opening or closing the results view also opens or closes the shared dialog. The last
        /// visibility setter to run decides CalibrationEditorDialogOpen. For example, setting
        /// RawDataVisible to false while results are showing still closes the dialog.
        /// </summary>
        public bool CalibrationEditorResultsVisible
        {
            get { return _calibrationEditorResultsVisible; }
            set 
            {
                SetProperty(ref _calibrationEditorResultsVisible, value);
                CalibrationEditorDialogOpen = value;
            }
        }
        /// <summary>
        /// Shares CalibrationEditorDialogOpen with the results view, under the same last-writer
        /// rule.
        /// </summary>
        public bool CalibrationEditorRawDataVisible
        {
            get { return _calibrationEditorRawDataVisible; }
            set 
            { 
                SetProperty(ref _calibrationEditorRawDataVisible, value);
                CalibrationEditorDialogOpen = value;
            }
        }

        private string _calibrationEditorResultDialogLabel="";
        public string CalibrationEditorResultDialogLabel
        {
            get { return _calibrationEditorResultDialogLabel; }
            set { SetProperty(ref _calibrationEditorResultDialogLabel, value); }
        }
        private string _rawDataString = "";
        public bool DebugViewVisible
        {
            get { return _debugViewVisible; }
            set { SetProperty(ref _debugViewVisible, value); }
        }
        #region Reset Hub Method Notifies
        public string RawDataString
        {
            get { return _rawDataString; }
            set { SetProperty(ref _rawDataString, value); }
        }
        public bool LocalSaveSuccess
        {
            get => _localSaveSuccess;
            set
            {
                SetProperty(ref _localSaveSuccess, value);
                RaisePropertyChanged(nameof(LocalSaveFail));
            }
        }
        /// <summary>
        /// Raises ResetHubSerialNumberSet too, since that flag is computed from this text on each
        /// read.
        /// </summary>
        public string ResetHubSerialNumber
        {
            get => _resetHubSerialNumber;
            set
            {
                SetProperty(ref _resetHubSerialNumber, value);
                RaisePropertyChanged(nameof(ResetHubSerialNumberSet));
            }
        }
        /// <summary>
        /// True only when the whole text is in one of three forms: one letter, a space and twelve
        /// digits; exactly ten digits; or exactly twelve digits. "1234567890" and "A 123456789012"
        /// match, while eleven digits or a leading space do not. A null serial is false without
        /// running the pattern.
        /// </summary>
        public bool ResetHubSerialNumberSet
        {
            get
            {
                if (_resetHubSerialNumber == null)
                {
                    return false;
                }
                Regex serialNumberPattern = new Regex(@"(^[a-zA-Z]{1} \d{12}$|^[0-9]{10}$|^\d{12}$)");
                return serialNumberPattern.IsMatch(_resetHubSerialNumber);
            }
        }
        /// <summary>
        /// The three Fail flags are negations with no backing field. Each Success setter raises the
        /// matching Fail change, so a fresh instance shows all three as failed until a save sets
        /// them.
        /// </summary>
        public bool LocalSaveFail => !_localSaveSuccess;
        public bool HubSaveSuccess
        {
            get => _hubSaveSuccess;
            set
            {
                SetProperty(ref _hubSaveSuccess, value);
                RaisePropertyChanged(nameof(HubSaveFail));
            }
        }
        public bool HubSaveFail => !_hubSaveSuccess;
        public bool AwsSaveSuccess
        {
            get => _awsSaveSuccess;
            set
            {
                SetProperty(ref _awsSaveSuccess, value);
                RaisePropertyChanged(nameof(AwsSaveFail));
            }
        }
        public bool AwsSaveFail => !_awsSaveSuccess;

        #endregion
        private string _systemCalibrationDataSourceLabel="";
        public string SystemCalibrationDataSourceLabel
        {
            get { return _systemCalibrationDataSourceLabel; }
            set { SetProperty(ref _systemCalibrationDataSourceLabel, value); }
        }
        private Color _systemCalibrationDataSourceColor;
        public Color SystemCalibrationDataSourceColor
        {
            get { return _systemCalibrationDataSourceColor; }
            set { SetProperty(ref _systemCalibrationDataSourceColor, value); }
        }
        /// <summary>
        /// Setting the state always reruns the switch, even when the value is unchanged, so the
        /// label and color are reapplied. Hub maps to light green, file to light blue, either
        /// edited state to yellow and Unknown to pink. The default branch is reached only by an
        /// undefined enum value, which leaves the label as it was.
        /// </summary>
        private CalibrationDataState _systemCalDataState=CalibrationDataState.Unknown;
        CalibrationDataState SystemCalDataState 
        {
            get { return _systemCalDataState; }
            set
            {
                SetProperty(ref _systemCalDataState, value);
                switch (value)
                {
                    default:
                        break;
                    case CalibrationDataState.FromHub:
                        SystemCalibrationDataSourceLabel = "Loaded From Hub";
                        SystemCalibrationDataSourceColor = Colors.LightGreen;
                        break;
                    case CalibrationDataState.FromFile:
                        SystemCalibrationDataSourceLabel = "Loaded From File";
                        SystemCalibrationDataSourceColor = Colors.LightBlue;
                        break;
                    case  CalibrationDataState.FromHubModified:
                        SystemCalibrationDataSourceLabel = "Loaded from Hub - EDITED";
                        SystemCalibrationDataSourceColor = Colors.Yellow;
                        break;
                    case CalibrationDataState.FromFileModified:
                        SystemCalibrationDataSourceLabel = "Loaded from File - EDITED";
                        SystemCalibrationDataSourceColor = Colors.Yellow;
                        break;
                    case CalibrationDataState.Unknown:
                        SystemCalibrationDataSourceLabel = "UNKNWOWN";
                        SystemCalibrationDataSourceColor = Colors.Pink;
                        break;
                }
            }
            
        }
        /// <summary>
        /// Set to true when loading from a file if
        /// G3LSCalibration.UpdateCalibrationDataFromDeprecatedFields reports true. Only
        /// LoadSystemCalibrationFromHub resets it to false; a later file load never clears it.
        /// </summary>
        private bool _detectedLegacySystemCalibrationData;
        public bool DetectedLegacySystemCalibrationData
        {
            get { return _detectedLegacySystemCalibrationData; }
            set { SetProperty(ref _detectedLegacySystemCalibrationData, value); }
        }
        /// <summary>
        /// Follows the same pattern for pre-calibration: LoadPreCalibrationFromHub resets it and
        /// ParseBinaryPreCalibrationFile may set it.
        /// </summary>
        private bool _detectedLegacyPreCalibrationData;
        public bool DetectedLegacyPreCalibrationData
        {
            get { return _detectedLegacyPreCalibrationData; }
            set { SetProperty(ref _detectedLegacyPreCalibrationData, value); }
        }

        #region Pre-cal Tab Source Label
        private string _preCalibrationDataSourceLabel = "";
        public string PreCalibrationDataSourceLabel
        {
            get { return _preCalibrationDataSourceLabel; }
            set { SetProperty(ref _preCalibrationDataSourceLabel, value); }
        }
        private Color _preCalibrationDataSourceColor;
        public Color PreCalibrationDataSourceColor
        {
            get { return _preCalibrationDataSourceColor; }
            set { SetProperty(ref _preCalibrationDataSourceColor, value); }
        }

        /// <summary>
        /// Uses the same mapping as SystemCalDataState, but writes to the pre-calibration tab's
        /// label and color.
        /// </summary>
        private CalibrationDataState _preCalDataState=CalibrationDataState.Unknown;
        CalibrationDataState PreCalDataState
        {
            get { return _preCalDataState; }
            set
            {
                SetProperty(ref _preCalDataState, value);
                switch (value)
                {
                    default:
                        break;
                    case CalibrationDataState.FromHub:
                        PreCalibrationDataSourceLabel = "Loaded From Hub";
                        PreCalibrationDataSourceColor = Colors.LightGreen;
                        break;
                    case CalibrationDataState.FromFile:
                        PreCalibrationDataSourceLabel = "Loaded From File";
                        PreCalibrationDataSourceColor = Colors.LightBlue;
                        break;
                    case CalibrationDataState.FromHubModified:
                        PreCalibrationDataSourceLabel = "Loaded from Hub - EDITED";
                        PreCalibrationDataSourceColor = Colors.Yellow;
                        break;
                    case CalibrationDataState.FromFileModified:
                        PreCalibrationDataSourceLabel = "Loaded From File - EDITED";
                        PreCalibrationDataSourceColor = Colors.Yellow;
                        break;
                    case CalibrationDataState.Unknown:
                        PreCalibrationDataSourceLabel = "UNKNWOWN";
                        PreCalibrationDataSourceColor = Colors.Pink;
                        break;
                }
            }
        }
        #endregion

        #region Hub Notifications
        /// <summary>
        /// Backing fields for the system tab. Each one maps to a single field in a CalibrationData
        /// sub-message, as listed in PopulateSystemCalFieldsFromSytemCalibrationData and the save
        /// method.
        /// </summary>
        private int _systemHlo;
        private int _systemVlo;
        private int _systemC1StartPixel;
        private int _systemC1StopPixel;
        private int _systemC2StartPixel;
        private int _systemC2StopPixel;
        private int _systemC3StartPixel;
        private int _systemC3StopPixel;
        private int _systemC4StartPixel;
        private int _systemC4StopPixel;
        private int _systemBaselineOffset;
        private int _systemTriggerThreshold;
        private int _systemPlane1Width;
        private int _systemPlane1Height;
        private int _systemXOrigin;
        private int _gimbalRecess;
        private int _systemPlane3Width;
        private int _systemPlane3Height;
        private int _systemFloorOffset;
        private int _systemP1p2Distance;
        private int _systemP2p3Distance;
        private int _systemSamePlaneTimeoutInMs;
        private int _systemFullTimeoutInMs;
        private int _systemCamSyncInTicks;
        private double _systemTracksSpeedAdjuster;
        private int _systemRollP1MaxHeight;
        private int _systemRollP2MaxHeight;
        private double _systemRollMaxVelocity;
        private int _systemMaxSizeBaseball;
        private int _systemMaxSizeBasketball;
        private int _systemMaxSizeGolf;
        private int _systemMaxSizeSoccer;
        private int _systemMaxSizeHockey;
        private int _systemMaxSizeFootball;
        private int _systemMaxSizeOther;
        private string _systemCalibrationTimestamp = "";

        /// <summary>
        /// Per-camera curve rows. Loaders clear and refill these same instances, so a grid bound to
        /// them keeps its collection reference.
        /// </summary>
        private ObservableCollection<CalPoint> _systemCam1Curve=new ObservableCollection<CalPoint>();
        private ObservableCollection<CalPoint> _systemCam2Curve = new ObservableCollection<CalPoint>();
        private ObservableCollection<CalPoint> _systemCam3Curve = new ObservableCollection<CalPoint>();
        private ObservableCollection<CalPoint> _systemCam4Curve = new ObservableCollection<CalPoint>();
        /// <summary>
        /// Every system property setter goes through SetSystemCalibrationField. Assigning a value
        /// therefore also updates SystemCalDataState.
        /// </summary>
        public int SystemHLO
        {
            get => _systemHlo;
            set => SetSystemCalibrationField(ref _systemHlo, value, nameof(SystemHLO));
        }
        public string SystemCalibrationTimestamp
        {
            get => _systemCalibrationTimestamp;
            set => SetSystemCalibrationField(ref _systemCalibrationTimestamp, value, nameof(SystemCalibrationTimestamp));
        }
        public int SystemVLO
        {
            get => _systemVlo;
            set => SetSystemCalibrationField(ref _systemVlo, value, nameof(SystemVLO));
        }
        public int SystemC1StartPixel
        {
            get => _systemC1StartPixel;
            set => SetSystemCalibrationField(ref _systemC1StartPixel, value, nameof(SystemC1StartPixel));
        }
        public int SystemC1StopPixel
        {
            get => _systemC1StopPixel;
            set => SetSystemCalibrationField(ref _systemC1StopPixel, value, nameof(SystemC1StopPixel));
        }
        public int SystemC2StartPixel
        {
            get => _systemC2StartPixel;
            set => SetSystemCalibrationField(ref _systemC2StartPixel, value, nameof(SystemC2StartPixel));
        }
        public int SystemC2StopPixel
        {
            get => _systemC2StopPixel;
            set => SetSystemCalibrationField(ref _systemC2StopPixel, value, nameof(SystemC2StopPixel));
        }
        public int SystemC3StartPixel
        {
            get => _systemC3StartPixel;
            set => SetSystemCalibrationField(ref _systemC3StartPixel, value, nameof(SystemC3StartPixel));
        }
        public int SystemC3StopPixel
        {
            get => _systemC3StopPixel;
            set => SetSystemCalibrationField(ref _systemC3StopPixel, value, nameof(SystemC3StopPixel));
        }
        public int SystemC4StartPixel
        {
            get => _systemC4StartPixel;
            set => SetSystemCalibrationField(ref _systemC4StartPixel, value, nameof(SystemC4StartPixel));
        }
        public int SystemC4StopPixel
        {
            get => _systemC4StopPixel;
            set => SetSystemCalibrationField(ref _systemC4StopPixel, value, nameof(SystemC4StopPixel));
        }
        public int SystemBaselineOffset
        {
            get => _systemBaselineOffset;
            set => SetSystemCalibrationField(ref _systemBaselineOffset, value, nameof(SystemBaselineOffset));
        }
        public int SystemTriggerThreshold
        {
            get => _systemTriggerThreshold;
            set => SetSystemCalibrationField(ref _systemTriggerThreshold, value, nameof(SystemTriggerThreshold));
        }
        public int SystemPlane1Width
        {
            get => _systemPlane1Width;
            set => SetSystemCalibrationField(ref _systemPlane1Width, value, nameof(SystemPlane1Width));
        }
        public int SystemPlane1Height
        {
            get => _systemPlane1Height;
            set => SetSystemCalibrationField(ref _systemPlane1Height, value, nameof(SystemPlane1Height));
        }
        public int SystemXOrigin
        {
            get => _systemXOrigin;
            set => SetSystemCalibrationField(ref _systemXOrigin, value, nameof(SystemXOrigin));
        }
        public int SystemGimbalRecess
        {
            get => _gimbalRecess;
            set => SetSystemCalibrationField(ref _gimbalRecess, value, nameof(SystemGimbalRecess));
        }
        public int SystemPlane3Width
        {
            get => _systemPlane3Width;
            set => SetSystemCalibrationField(ref _systemPlane3Width, value, nameof(SystemPlane3Width));
        }
        public int SystemPlane3Height
        {
            get => _systemPlane3Height;
            set => SetSystemCalibrationField(ref _systemPlane3Height, value, nameof(SystemPlane3Height));
        }
        public int SystemFloorOffset
        {
            get => _systemFloorOffset;
            set => SetSystemCalibrationField(ref _systemFloorOffset, value, nameof(SystemFloorOffset));
        }
        public int SystemP1P2Distance
        {
            get => _systemP1p2Distance;
            set => SetSystemCalibrationField(ref _systemP1p2Distance, value, nameof(SystemP1P2Distance));
        }
        public int SystemP2P3Distance
        {
            get => _systemP2p3Distance;
            set => SetSystemCalibrationField(ref _systemP2p3Distance, value, nameof(SystemP2P3Distance));
        }
        public int SystemSamePlaneTimeout
        {
            get => _systemSamePlaneTimeoutInMs;
            set => SetSystemCalibrationField(ref _systemSamePlaneTimeoutInMs, value, nameof(SystemSamePlaneTimeout));
        }
        public int SystemFullShotTimeout
        {
            get => _systemFullTimeoutInMs;
            set => SetSystemCalibrationField(ref _systemFullTimeoutInMs, value, nameof(SystemFullShotTimeout));
        }
        public int SystemCamSyncInTicks
        {
            get => _systemCamSyncInTicks;
            set => SetSystemCalibrationField(ref _systemCamSyncInTicks, value, nameof(SystemCamSyncInTicks));
        }
        public double SystemTracksSpeedAdjuster
        {
            get => _systemTracksSpeedAdjuster;
            set => SetSystemCalibrationField(ref _systemTracksSpeedAdjuster, value, nameof(SystemTracksSpeedAdjuster));
        }
        public int SystemRollP1MaxHeight
        {
            get => _systemRollP1MaxHeight;
            set => SetSystemCalibrationField(ref _systemRollP1MaxHeight, value, nameof(SystemRollP1MaxHeight));
        }
        public int SystemRollP2MaxHeight
        {
            get => _systemRollP2MaxHeight;
            set => SetSystemCalibrationField(ref _systemRollP2MaxHeight, value, nameof(SystemRollP2MaxHeight));
        }
        public double SystemRollMaxVelocity
        {
            get => _systemRollMaxVelocity;
            set => SetSystemCalibrationField(ref _systemRollMaxVelocity, value, nameof(SystemRollMaxVelocity));
        }
        public int SystemMaxSizeBaseball
        {
            get => _systemMaxSizeBaseball;
            set => SetSystemCalibrationField(ref _systemMaxSizeBaseball, value, nameof(SystemMaxSizeBaseball));
        }
        public int SystemMaxSizeBasketball
        {
            get => _systemMaxSizeBasketball;
            set => SetSystemCalibrationField(ref _systemMaxSizeBasketball, value, nameof(SystemMaxSizeBasketball));
        }
        public int SystemMaxSizeGolf
        {
            get => _systemMaxSizeGolf;
            set => SetSystemCalibrationField(ref _systemMaxSizeGolf, value, nameof(SystemMaxSizeGolf));
        }
        public int SystemMaxSizeSoccer
        {
            get => _systemMaxSizeSoccer;
            set => SetSystemCalibrationField(ref _systemMaxSizeSoccer, value, nameof(SystemMaxSizeSoccer));
        }
        public int SystemMaxSizeHockey
        {
            get => _systemMaxSizeHockey;
            set => SetSystemCalibrationField(ref _systemMaxSizeHockey, value, nameof(SystemMaxSizeHockey));
        }
        public int SystemMaxSizeFootball
        {
            get => _systemMaxSizeFootball;
            set => SetSystemCalibrationField(ref _systemMaxSizeFootball, value, nameof(SystemMaxSizeFootball));
        }
        public int SystemMaxSizeOther
        {
            get => _systemMaxSizeOther;
            set => SetSystemCalibrationField(ref _systemMaxSizeOther, value, nameof(SystemMaxSizeOther));
        }

        /// <summary>
        /// The modified state is computed before SetProperty, whether or not the value actually
        /// changes. Assigning the value it already had still turns FromHub into FromHubModified.
        /// For that reason, loaders assign their final FromHub or FromFile state only after they
        /// finish populating.
        /// </summary>
        private bool SetSystemCalibrationField<T>(ref T field, T value, string propName)
        {
            SystemCalDataState = GetCalibrationDataModifiedState(SystemCalDataState);
            return (SetProperty(ref field, value, propName));
        }

        /// <summary>
        /// Replacing a whole curve collection through this setter marks the tab modified. Loaders
        /// write the backing field instead, so a load does not flag an edit.
        /// </summary>
        public ObservableCollection<CalPoint> SystemCam1Curve
        {
            get { return _systemCam1Curve; }
            set { SetSystemCalibrationField(ref _systemCam1Curve, value,nameof(SystemCam1Curve)); }
        }
        public ObservableCollection<CalPoint> SystemCam2Curve
        {
            get { return _systemCam2Curve; }
            set { SetSystemCalibrationField(ref _systemCam2Curve, value, nameof(SystemCam2Curve)); }
        }
        public ObservableCollection<CalPoint> SystemCam3Curve
        {
            get { return _systemCam3Curve; }
            set { SetSystemCalibrationField(ref _systemCam3Curve, value, nameof(SystemCam3Curve)); }
        }
        public ObservableCollection<CalPoint> SystemCam4Curve
        {
            get { return _systemCam4Curve; }
            set { SetSystemCalibrationField(ref _systemCam4Curve, value, nameof(SystemCam4Curve)); }
        }
        #endregion
        #region Precalibration Tab Notifications
        /// <summary>
        /// Rows for the pre-calibration marker grids. The labels are 1-based positions assigned on
        /// load and on add.
        /// </summary>
        private ObservableCollection<WallMarker_Int> _preCalibrationWallMarkers = new ObservableCollection<WallMarker_Int>();
        private ObservableCollection<FloorMarker_Int> _preCalibrationFloorMarkers = new ObservableCollection<FloorMarker_Int>();
        private string _preCalibrationTimestamp = "";
        /// <summary>
        /// PopulatePreCalFieldsFromPreCalibrationData fills PreCalCalibrationTimestamp, not this
        /// property.
        /// </summary>
        public string PreCalibrationTimestamp
        {
            get { return _preCalibrationTimestamp; }
            set { SetPreCalibrationField(ref _preCalibrationTimestamp, value, nameof(PreCalibrationTimestamp)); }
        }
        private int _preCalHlo;

        public int PreCalHLO
        {
            get => _preCalHlo;
            set => SetPreCalibrationField(ref _preCalHlo, value, nameof(PreCalHLO));
        }

        private string _preCalCalibrationTimestamp = "";
        public string PreCalCalibrationTimestamp
        {
            get => _preCalCalibrationTimestamp;
            set => SetPreCalibrationField(ref _preCalCalibrationTimestamp, value, nameof(PreCalCalibrationTimestamp));
        }

        private int _preCalVlo;

        public int PreCalVLO
        {
            get => _preCalVlo;
            set => SetPreCalibrationField(ref _preCalVlo, value, nameof(PreCalVLO));
        }

        private int _preCalC1StartPixel;

        public int PreCalC1StartPixel
        {
            get => _preCalC1StartPixel;
            set => SetPreCalibrationField(ref _preCalC1StartPixel, value, nameof(PreCalC1StartPixel));
        }

        private int _preCalC1StopPixel;

        public int PreCalC1StopPixel
        {
            get => _preCalC1StopPixel;
            set => SetPreCalibrationField(ref _preCalC1StopPixel, value, nameof(PreCalC1StopPixel));
        }

        private int _preCalC2StartPixel;

        public int PreCalC2StartPixel
        {
            get => _preCalC2StartPixel;
            set => SetPreCalibrationField(ref _preCalC2StartPixel, value, nameof(PreCalC2StartPixel));
        }

        private int _preCalC2StopPixel;

        public int PreCalC2StopPixel
        {
            get => _preCalC2StopPixel;
            set => SetPreCalibrationField(ref _preCalC2StopPixel, value, nameof(PreCalC2StopPixel));
        }

        private int _preCalC3StartPixel;

        public int PreCalC3StartPixel
        {
            get => _preCalC3StartPixel;
            set => SetPreCalibrationField(ref _preCalC3StartPixel, value, nameof(PreCalC3StartPixel));
        }

        private int _preCalC3StopPixel;

        public int PreCalC3StopPixel
        {
            get => _preCalC3StopPixel;
            set => SetPreCalibrationField(ref _preCalC3StopPixel, value, nameof(PreCalC3StopPixel));
        }

        private int _preCalC4StartPixel;

        public int PreCalC4StartPixel
        {
            get => _preCalC4StartPixel;
            set => SetPreCalibrationField(ref _preCalC4StartPixel, value, nameof(PreCalC4StartPixel));
        }

        private int _preCalC4StopPixel;

        public int PreCalC4StopPixel
        {
            get => _preCalC4StopPixel;
            set => SetPreCalibrationField(ref _preCalC4StopPixel, value, nameof(PreCalC4StopPixel));
        }

        private int _preCalBaselineOffset;

        public int PreCalBaselineOffset
        {
            get => _preCalBaselineOffset;
            set => SetPreCalibrationField(ref _preCalBaselineOffset, value, nameof(PreCalBaselineOffset));
        }

        private int _preCalTriggerThreshold;

        public int PreCalTriggerThreshold
        {
            get => _preCalTriggerThreshold;
            set => SetPreCalibrationField(ref _preCalTriggerThreshold, value, nameof(PreCalTriggerThreshold));
        }

        private int _preCalPlane1Width;

        public int PreCalPlane1Width
        {
            get => _preCalPlane1Width;
            set => SetPreCalibrationField(ref _preCalPlane1Width, value, nameof(PreCalPlane1Width));
        }

        private int _preCalPlane1Height;

        public int PreCalPlane1Height
        {
            get => _preCalPlane1Height;
            set => SetPreCalibrationField(ref _preCalPlane1Height, value, nameof(PreCalPlane1Height));
        }

        private int _preCalXOrigin;

        public int PreCalXOrigin
        {
            get => _preCalXOrigin;
            set => SetPreCalibrationField(ref _preCalXOrigin, value, nameof(PreCalXOrigin));
        }

        private int _preCalPlane3Width;

        public int PreCalPlane3Width
        {
            get => _preCalPlane3Width;
            set => SetPreCalibrationField(ref _preCalPlane3Width, value, nameof(PreCalPlane3Width));
        }

        private int _preCalPlane3Height;

        public int PreCalPlane3Height
        {
            get => _preCalPlane3Height;
            set => SetPreCalibrationField(ref _preCalPlane3Height, value, nameof(PreCalPlane3Height));
        }

        private int _preCalP1p2Distance;

        public int PreCalP1P2Distance
        {
            get => _preCalP1p2Distance;
            set => SetPreCalibrationField(ref _preCalP1p2Distance, value, nameof(PreCalP1P2Distance));
        }

        private int _preCalP2p3Distance;

        public int PreCalP2P3Distance
        {
            get => _preCalP2p3Distance;
            set => SetPreCalibrationField(ref _preCalP2p3Distance, value, nameof(PreCalP2P3Distance));
        }

        private int _preCalSamePlaneTimeoutInMs;

        public int PreCalSamePlaneTimeout
        {
            get => _preCalSamePlaneTimeoutInMs;
            set => SetPreCalibrationField(ref _preCalSamePlaneTimeoutInMs, value, nameof(PreCalSamePlaneTimeout));
        }

        private int _preCalFullTimeoutInMs;

        public int PreCalFullShotTimeout
        {
            get => _preCalFullTimeoutInMs;
            set => SetPreCalibrationField(ref _preCalFullTimeoutInMs, value, nameof(PreCalFullShotTimeout));
        }

        private int _preCalCamSyncInTicks;

        public int PreCalCamSyncInTicks
        {
            get => _preCalCamSyncInTicks;
            set => SetPreCalibrationField(ref _preCalCamSyncInTicks, value, nameof(PreCalCamSyncInTicks));
        }

        private double _preCalTracksSpeedAdjuster;

        public double PreCalTracksSpeedAdjuster
        {
            get => _preCalTracksSpeedAdjuster;
            set => SetPreCalibrationField(ref _preCalTracksSpeedAdjuster, value, nameof(PreCalTracksSpeedAdjuster));
        }

        private int _preCalRollP1MaxHeight;

        public int PreCalRollP1MaxHeight
        {
            get => _preCalRollP1MaxHeight;
            set => SetPreCalibrationField(ref _preCalRollP1MaxHeight, value, nameof(PreCalRollP1MaxHeight));
        }

        private int _preCalRollP2MaxHeight;

        public int PreCalRollP2MaxHeight
        {
            get => _preCalRollP2MaxHeight;
            set => SetPreCalibrationField(ref _preCalRollP2MaxHeight, value, nameof(PreCalRollP2MaxHeight));
        }

        private double _preCalRollMaxVelocity;

        public double PreCalRollMaxVelocity
        {
            get => _preCalRollMaxVelocity;
            set => SetPreCalibrationField(ref _preCalRollMaxVelocity, value, nameof(PreCalRollMaxVelocity));
        }

        private int _preCalMaxSizeBaseball;

        public int PreCalMaxSizeBaseball
        {
            get => _preCalMaxSizeBaseball;
            set => SetPreCalibrationField(ref _preCalMaxSizeBaseball, value, nameof(PreCalMaxSizeBaseball));
        }

        private int _preCalMaxSizeBasketball;

        public int PreCalMaxSizeBasketball
        {
            get => _preCalMaxSizeBasketball;
            set => SetPreCalibrationField(ref _preCalMaxSizeBasketball, value, nameof(PreCalMaxSizeBasketball));
        }

        private int _preCalMaxSizeGolf;

        public int PreCalMaxSizeGolf
        {
            get => _preCalMaxSizeGolf;
            set => SetPreCalibrationField(ref _preCalMaxSizeGolf, value, nameof(PreCalMaxSizeGolf));
        }

        private int _preCalMaxSizeSoccer;

        public int PreCalMaxSizeSoccer
        {
            get => _preCalMaxSizeSoccer;
            set => SetPreCalibrationField(ref _preCalMaxSizeSoccer, value, nameof(PreCalMaxSizeSoccer));
        }

        private int _preCalMaxSizeHockey;

        public int PreCalMaxSizeHockey
        {
            get => _preCalMaxSizeHockey;
            set => SetPreCalibrationField(ref _preCalMaxSizeHockey, value, nameof(PreCalMaxSizeHockey));
        }

        private int _preCalMaxSizeFootball;

        public int PreCalMaxSizeFootball
        {
            get => _preCalMaxSizeFootball;
            set => SetPreCalibrationField(ref _preCalMaxSizeFootball, value, nameof(PreCalMaxSizeFootball));
        }

        private int _preCalMaxSizeOther;

        public int PreCalMaxSizeOther
        {
            get => _preCalMaxSizeOther;
            set => SetPreCalibrationField(ref _preCalMaxSizeOther, value, nameof(PreCalMaxSizeOther));
        }
        /// <summary>
        /// Same rule as SetSystemCalibrationField, applied to PreCalDataState. Any assignment, even
        /// an unchanged one, marks the pre-calibration tab as edited.
        /// </summary>
        private bool SetPreCalibrationField<T>(ref T field, T value, string propName)
        {
            PreCalDataState = GetCalibrationDataModifiedState(PreCalDataState);
            return (SetProperty(ref field, value, propName));
        }

        /// <summary>
        /// Marker rows are edited in place by the add and remove commands. Those commands call
        /// UpdatedPreDataGrid themselves, because changing the collection does not run this setter.
        /// </summary>
        public ObservableCollection<WallMarker_Int> PreCalibrationWallMarkers
        {
            get { return _preCalibrationWallMarkers; }
            set { SetPreCalibrationField(ref _preCalibrationWallMarkers, value, nameof(PreCalibrationWallMarkers)); }
        }
        public ObservableCollection<FloorMarker_Int> PreCalibrationFloorMarkers
        {
            get { return _preCalibrationFloorMarkers; }
            set { SetPreCalibrationField(ref _preCalibrationFloorMarkers, value, nameof(PreCalibrationFloorMarkers)); }
        }


        private ObservableCollection<CalPoint> _preCalCam1Curve=new ObservableCollection<CalPoint>();
        private ObservableCollection<CalPoint> _preCalCam2Curve = new ObservableCollection<CalPoint>();
        private ObservableCollection<CalPoint> _preCalCam3Curve = new ObservableCollection<CalPoint>();
        private ObservableCollection<CalPoint> _preCalCam4Curve = new ObservableCollection<CalPoint>();

        public ObservableCollection<CalPoint> PreCalCam1Curve
        {
            get { return _preCalCam1Curve; }
            set { SetPreCalibrationField(ref _preCalCam1Curve, value, nameof(PreCalCam1Curve)); }
        }
        public ObservableCollection<CalPoint> PreCalCam2Curve
        {
            get { return _preCalCam2Curve; }
            set { SetPreCalibrationField(ref _preCalCam2Curve, value, nameof(PreCalCam2Curve)); }
        }
        public ObservableCollection<CalPoint> PreCalCam3Curve
        {
            get { return _preCalCam3Curve; }
            set { SetPreCalibrationField(ref _preCalCam3Curve, value, nameof(PreCalCam3Curve)); }
        }
        public ObservableCollection<CalPoint> PreCalCam4Curve
        {
            get { return _preCalCam4Curve; }
            set { SetPreCalibrationField(ref _preCalCam4Curve, value, nameof(PreCalCam4Curve)); }
        }

        #endregion
        #endregion
        #endregion

        #region Command Bindings
        private DelegateCommand _commandLoadSystemCalibrationFromHub;
        /// <summary>
        /// Each command is created on first read and cached. None supplies a CanExecute delegate,
        /// so Prism's DelegateCommand reports every one as always executable; the method behind
        /// each command does its own HubConnected check.
        /// </summary>
        public DelegateCommand CommandLoadSystemCalibrationFromHub =>
            _commandLoadSystemCalibrationFromHub ?? (_commandLoadSystemCalibrationFromHub = new DelegateCommand(LoadSystemCalibrationFromHub));
        private DelegateCommand _commandSaveEditedSystemCalibrationValuesToHub;
        public DelegateCommand CommandSaveEditedSystemCalibrationValuesToHub =>
            _commandSaveEditedSystemCalibrationValuesToHub ?? (_commandSaveEditedSystemCalibrationValuesToHub = new DelegateCommand(SaveEditedSystemCalibrationValuesToHub));
        private DelegateCommand _commandLoadSystemCalibrationFromFile;
        public DelegateCommand CommandLoadSystemCalibrationFromFile =>
            _commandLoadSystemCalibrationFromFile ?? (_commandLoadSystemCalibrationFromFile = new DelegateCommand(LoadSystemCalibrationFromFile));
        private DelegateCommand _commandShowRawSystemCalibration;
        public DelegateCommand CommandShowRawSystemCalibration =>
            _commandShowRawSystemCalibration ?? (_commandShowRawSystemCalibration = new DelegateCommand(ShowRawSystemCalibration));
        private DelegateCommand _commandResetHubManufacturingInfo;
        public DelegateCommand CommandResetHubManufacturingInfo =>
            _commandResetHubManufacturingInfo ?? (_commandResetHubManufacturingInfo = new DelegateCommand(ResetHubManufacturingInfo));
        private DelegateCommand _commandShowRawPreCalibration;
        public DelegateCommand CommandShowRawPreCalibration =>
            _commandShowRawPreCalibration ?? (_commandShowRawPreCalibration = new DelegateCommand(ShowRawPreCalibration));
        private DelegateCommand _commandLoadPreCalibrationFromHub;
        public DelegateCommand CommandLoadPreCalibrationFromHub =>
            _commandLoadPreCalibrationFromHub ?? (_commandLoadPreCalibrationFromHub = new DelegateCommand(LoadPreCalibrationFromHub));
        private DelegateCommand _commandSaveEditedPreCalibrationValuesToHub;
        public DelegateCommand CommandSaveEditedPreCalibrationValuesToHub =>
            _commandSaveEditedPreCalibrationValuesToHub ?? (_commandSaveEditedPreCalibrationValuesToHub = new DelegateCommand(SaveEditedPreCalibrationValuesToHub));
        private DelegateCommand _commandAddWallMarker;
        public DelegateCommand CommandAddWallMarker =>
            _commandAddWallMarker ?? (_commandAddWallMarker = new DelegateCommand(AddWallMarker));
        private DelegateCommand _commandRemoveWallMarker;
        public DelegateCommand CommandRemoveWallMarker =>
            _commandRemoveWallMarker ?? (_commandRemoveWallMarker = new DelegateCommand(RemoveWallMarker));

        private DelegateCommand _commandAddFloorMarker;
        public DelegateCommand CommandAddFloorMarker =>
            _commandAddFloorMarker ?? (_commandAddFloorMarker = new DelegateCommand(AddFloorMarker));
        private DelegateCommand _commandRemoveFloorMarker;
        public DelegateCommand CommandRemoveFloorMarker =>
            _commandRemoveFloorMarker ?? (_commandRemoveFloorMarker = new DelegateCommand(RemoveFloorMarker));
        private DelegateCommand _commandLoadPreCalibrationFromFile;
        public DelegateCommand CommandLoadPreCalibrationFromFile =>
            _commandLoadPreCalibrationFromFile ?? (_commandLoadPreCalibrationFromFile = new DelegateCommand(LoadPreCalibrationFromFile));

        private DelegateCommand _commandMakeCameraReplacements;
        public DelegateCommand CommandMakeCameraReplacements =>
            _commandMakeCameraReplacements ?? (_commandMakeCameraReplacements = new DelegateCommand(MakeCameraReplacements));

        private DelegateCommand _commandCloseResultsDialog;
        public DelegateCommand CommandCloseResultsDialog =>
            _commandCloseResultsDialog ?? (_commandCloseResultsDialog = new DelegateCommand(CloseResultsDialog));

        private DelegateCommand _commandComparatorTakeHubCalibration;
        public DelegateCommand CommandComparatorTakeHubCalibration =>
            _commandComparatorTakeHubCalibration ?? (_commandComparatorTakeHubCalibration = new DelegateCommand(ComparatorTakeHubCalibration));

        /// <summary>
        /// Hub-side copies captured by UpdateCalibrationComparatorTextBoxes and written back by
        /// ComparatorTakeHubCalibration. Until a comparator refresh runs, they are empty messages.
        /// </summary>
        private G3Ls.CalibrationData HubComparatorSystemCalibrationData = new CalibrationData();
        private G3Ls.PreCalibrationData HubComparatorPreCalibrationData = new G3Ls.PreCalibrationData();
        private DelegateCommand _commandComparatorTakePcCalibration;
        public DelegateCommand CommandComparatorTakePcCalibration =>
            _commandComparatorTakePcCalibration ?? (_commandComparatorTakePcCalibration = new DelegateCommand(ComparatorTakePcCalibration));

        /// <summary>
        /// PC backup copies captured by the comparator refresh and consumed by
        /// ComparatorTakePcCalibration.
        /// </summary>
        private G3Ls.CalibrationData PcComparatorSystemCalibrationData = new CalibrationData();
        private G3Ls.PreCalibrationData PcComparatorPreCalibrationData = new G3Ls.PreCalibrationData();
        #endregion
        #region Command methods


        /// <summary>
        /// Fetches the hub's system calibration and shows it. If the hub data fails the plugin's
        /// validity check, the current fields are left as they were. Otherwise the fields are
        /// repopulated, the state becomes FromHub and the button refresh is started.
        /// </summary>
        private void LoadSystemCalibrationFromHub()
        {
            if (!HubConnected)
            {
                return;
            }

            // A blocking gRPC call on the UI thread. Any RPC exception propagates from here to the
            // command's caller.
            var getSystemCalResp = _grpcService.HubInterface.GetSystemCalibration(new GetSystemCalibrationRequest());
            var sysCalData = getSystemCalResp.CalibrationData;

            // Cleared because data read from the hub is not passed through the deprecated-field
            // update in this path.
            DetectedLegacySystemCalibrationData = false;

            if (!G3LS_Plugin.Gen3LineScanPlugin.IsSystemCalibrationValid(sysCalData))
            {
                MessageBox.Show("No System Calibration Found on Hub", "No Calibration Found ", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
                // The order matters. Populating runs every setter, which would leave the state as
                // modified, so FromHub is assigned afterwards to override it.
                PopulateSystemCalFieldsFromSytemCalibrationData(sysCalData);
                SystemCalDataState = CalibrationDataState.FromHub;
                workerUploadFeedback.RunWorkerAsync();

        }
        /// <summary>
        /// Copies a CalibrationData message into the System* properties and curve collections. All
        /// sub-messages must be present: in C# protobuf an unset message field reads as null, and
        /// the first property read on it throws NullReferenceException. A null CalibrationDate
        /// leaves the previous timestamp text in place.
        /// </summary>
        private void PopulateSystemCalFieldsFromSytemCalibrationData(CalibrationData calibrationData)
        {
            if (calibrationData.CalibrationDate != null)
            {
                // ToDateTime yields a UTC DateTime, and ToLocalTime converts it to local time. The
                // format gives the month abbreviation, day, year and 12-hour time with AM/PM.
                // TimeZone.StandardName is appended, so the zone's standard name is shown even
                // during daylight saving time.
                var tempDate = calibrationData.CalibrationDate.ToDateTime();
                tempDate = tempDate.ToLocalTime();
                SystemCalibrationTimestamp = tempDate.ToString("MMM d yyyy h:mm:ss tt ") + TimeZone.CurrentTimeZone.StandardName;
            }
            SystemHLO = calibrationData.CameraSettings.HLO;
            SystemVLO = calibrationData.CameraSettings.VLO;
            SystemC1StartPixel = calibrationData.CameraSettings.C1StartPixel;
            SystemC1StopPixel = calibrationData.CameraSettings.C1StopPixel;
            SystemC2StartPixel = calibrationData.CameraSettings.C2StartPixel;
            SystemC2StopPixel = calibrationData.CameraSettings.C2StopPixel;
            SystemC3StartPixel = calibrationData.CameraSettings.C3StartPixel;
            SystemC3StopPixel = calibrationData.CameraSettings.C3StopPixel;
            SystemC4StartPixel = calibrationData.CameraSettings.C4StartPixel;
            SystemC4StopPixel = calibrationData.CameraSettings.C4StopPixel;
            SystemBaselineOffset = calibrationData.CameraSettings.BaselineOffset;
            SystemTriggerThreshold = calibrationData.CameraSettings.TriggerThreshold;
            SystemPlane1Width = calibrationData.Plane1Settings.P1Width;
            SystemPlane1Height = calibrationData.Plane1Settings.P1Height;
            SystemXOrigin = calibrationData.Plane1Settings.XOrigin;
            SystemGimbalRecess = calibrationData.Plane1Settings.P1GimbalWallRecess;

            SystemPlane3Width = calibrationData.Plane3Settings.P3Width;
            SystemPlane3Height = calibrationData.Plane3Settings.P3Height;
            SystemFloorOffset = calibrationData.Plane3Settings.P3OffsetFromFloor;
            SystemP1P2Distance = calibrationData.DistancesSettings.P1P2Distance;
            SystemP2P3Distance = calibrationData.DistancesSettings.P2P3Distance;
            SystemSamePlaneTimeout = calibrationData.TimeoutSettings.SamePlaneTimeoutMilliseconds;
            SystemFullShotTimeout = calibrationData.TimeoutSettings.FullShotTimeoutMilliseconds;
            SystemCamSyncInTicks = calibrationData.TimeoutSettings.CameraSyncInTicks;
            SystemTracksSpeedAdjuster = calibrationData.BallSpeedSettings.TracksSpeedAdjustor;
            SystemRollP1MaxHeight = calibrationData.PuttingSettings.RollP1MaxHeight;
            SystemRollP2MaxHeight = calibrationData.PuttingSettings.RollP2MaxHeight;
            SystemRollMaxVelocity = calibrationData.PuttingSettings.RollMaxVelocity;
            SystemMaxSizeBaseball = calibrationData.MaxObjectSizeSettings.Baseball;
            SystemMaxSizeBasketball = calibrationData.MaxObjectSizeSettings.Basketball;
            SystemMaxSizeGolf = calibrationData.MaxObjectSizeSettings.Golf;
            SystemMaxSizeSoccer = calibrationData.MaxObjectSizeSettings.Soccer;
            SystemMaxSizeHockey = calibrationData.MaxObjectSizeSettings.Hockey;
            SystemMaxSizeFootball = calibrationData.MaxObjectSizeSettings.Football;
            SystemMaxSizeOther = calibrationData.MaxObjectSizeSettings.Other;
            // Curves are refilled through the backing fields rather than the setters, so loading
            // them does not change SystemCalDataState. The explicit change notification keeps
            // bindings on the property name current.
            UpdateCalCurveFromCalibrationData(ref _systemCam1Curve, calibrationData.Camera1CalData.CameraCurve);
            RaisePropertyChanged(nameof(SystemCam1Curve));
            UpdateCalCurveFromCalibrationData(ref _systemCam2Curve, calibrationData.Camera2CalData.CameraCurve);
            RaisePropertyChanged(nameof(SystemCam2Curve));
            UpdateCalCurveFromCalibrationData(ref _systemCam3Curve, calibrationData.Camera3CalData.CameraCurve);
            RaisePropertyChanged(nameof(SystemCam3Curve));
            UpdateCalCurveFromCalibrationData(ref _systemCam4Curve, calibrationData.Camera4CalData.CameraCurve);
            RaisePropertyChanged(nameof(SystemCam4Curve));
        }

        /// <summary>
        /// Zeroes every system and pre-calibration value and empties all curves and marker lists.
        /// Each setter marks its tab as modified, or leaves it Unknown. The caller sets the states
        /// afterwards.
        /// </summary>
        private void ClearSystemAndPreCalFields()
        {
            #region Clear System Cal Fields
            SystemHLO = 0;
            SystemVLO = 0;
            SystemC1StartPixel = 0;
            SystemC1StopPixel = 0;
            SystemC2StartPixel = 0;
            SystemC2StopPixel = 0;
            SystemC3StartPixel = 0;
            SystemC3StopPixel = 0;
            SystemC4StartPixel = 0;
            SystemC4StopPixel = 0;
            SystemBaselineOffset = 0;
            SystemTriggerThreshold = 0;
            SystemPlane1Width = 0;
            SystemPlane1Height = 0;
            SystemXOrigin = 0;
            SystemGimbalRecess = 0;
            SystemPlane3Width = 0;
            SystemPlane3Height = 0;
            SystemP1P2Distance = 0;
            SystemP2P3Distance = 0;
            SystemFloorOffset = 0;
            SystemSamePlaneTimeout = 0;
            SystemFullShotTimeout = 0;
            SystemCamSyncInTicks = 0;
            SystemTracksSpeedAdjuster = 0;
            SystemRollP1MaxHeight = 0;
            SystemRollP2MaxHeight = 0;
            SystemRollMaxVelocity = 0;
            SystemMaxSizeBaseball = 0;
            SystemMaxSizeBasketball = 0;
            SystemMaxSizeGolf = 0;
            SystemMaxSizeSoccer = 0;
            SystemMaxSizeHockey = 0;
            SystemMaxSizeFootball = 0;
            SystemMaxSizeOther = 0;

            // Only curves are cleared here; the collection instances stay the same, so bound grids
            // stay attached.
            _systemCam1Curve.Clear();
            RaisePropertyChanged(nameof(SystemCam1Curve));
            _systemCam2Curve.Clear();
            RaisePropertyChanged(nameof(SystemCam2Curve));
            _systemCam3Curve.Clear();
            RaisePropertyChanged(nameof(SystemCam3Curve));
            _systemCam4Curve.Clear();
            RaisePropertyChanged(nameof(SystemCam4Curve));
            #endregion

            #region Clear Pre Cal Fields
            PreCalHLO = 0;

            PreCalVLO = 0;

            PreCalC1StartPixel = 0;

            PreCalC1StopPixel = 0;

            PreCalC2StartPixel = 0;

            PreCalC2StopPixel = 0;

            PreCalC3StartPixel = 0;

            PreCalC3StopPixel = 0;

            PreCalC4StartPixel = 0;

            PreCalC4StopPixel = 0;

            PreCalBaselineOffset = 0;

            PreCalTriggerThreshold = 0;

            PreCalPlane1Width = 0;

            PreCalPlane1Height = 0;

            PreCalXOrigin = 0;

            PreCalPlane3Width = 0;

            PreCalPlane3Height = 0;

            PreCalP1P2Distance = 0;

            PreCalP2P3Distance = 0;

            PreCalSamePlaneTimeout = 0;

            PreCalFullShotTimeout = 0;

            PreCalCamSyncInTicks = 0;

            PreCalTracksSpeedAdjuster = 0;

            PreCalRollP1MaxHeight = 0;

            PreCalRollP2MaxHeight = 0;

            PreCalRollMaxVelocity = 0;

            PreCalMaxSizeBaseball = 0;

            PreCalMaxSizeBasketball = 0;

            PreCalMaxSizeGolf = 0;

            PreCalMaxSizeSoccer = 0;

            PreCalMaxSizeHockey = 0;

            PreCalMaxSizeFootball = 0;

            PreCalMaxSizeOther = 0;

            _preCalCam1Curve.Clear();
            RaisePropertyChanged(nameof(PreCalCam1Curve));
            _preCalCam2Curve.Clear();
            RaisePropertyChanged(nameof(PreCalCam2Curve));
            _preCalCam3Curve.Clear();
            RaisePropertyChanged(nameof(PreCalCam3Curve));
            _preCalCam4Curve.Clear();
            RaisePropertyChanged(nameof(PreCalCam4Curve));

            // Goes through the getters, which return the live collections, so the marker grids
            // empty without any state change.
            PreCalibrationFloorMarkers.Clear();
            PreCalibrationWallMarkers.Clear();
            #endregion
        }


        /// <summary>
        /// Bridges the Action-based command to the Task method. Because this is async void, an
        /// exception escaping the awaited task is raised on the UI synchronization context rather
        /// than returned to the command.
        /// </summary>
        private async void SaveEditedSystemCalibrationValuesToHub()
        {
            await SaveEditedSystemCalibrationValuesToHubAsync();
        }

        /// <summary>
        /// Validates the edited system values, builds a fresh CalibrationData, saves it to the hub,
        /// PC and S3, and shows a results dialog. It then reloads from the hub, so the tab shows
        /// what the hub actually stored.
        /// </summary>
        private async Task SaveEditedSystemCalibrationValuesToHubAsync()
        {

            if (!HubConnected)
            {
                return;
            }


            // All three flags start false, so a validation failure below shows a dialog where
            // every destination failed.
            LocalSaveSuccess = false;
            HubSaveSuccess = false;
            AwsSaveSuccess = false;

            // Only two values are checked. A baseline offset of 0 is rejected. A trigger threshold
            // of 0 or above 15 is rejected: 16 fails and 7 passes. After either message, nothing
            // is saved, but the results dialog and the reload at the end still run.
            if (SystemBaselineOffset == 0)
            {
                MessageBox.Show("Please set the Baseline Offset to a non-zero number", "Zero Baseline Offset", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else if ((SystemTriggerThreshold == 0) || (SystemTriggerThreshold > 15))
            {
                var result = MessageBox.Show("Please set the Trigger Threshold a number between 1 and 15", "Invalid Trigger Threshold", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                // Get UTC timestamp
                var saveCalEditorStartDateTime = DateTime.UtcNow;
                // The same instant sets the stored CalibrationDate and, in the save method, the
                // backup folder name, so the two match. Timestamp.FromDateTime requires a UTC
                // DateTime, which UtcNow provides.
                var calTimestamp = Timestamp.FromDateTime(saveCalEditorStartDateTime);

                // C# protobuf message fields start as null, so every sub-message is created before
                // any of its fields are assigned.
                CalibrationData calibrationData = new CalibrationData();
                calibrationData.CameraSettings = new CameraSettings();
                calibrationData.Plane1Settings = new Plane1Settings();
                calibrationData.Plane3Settings = new Plane3Settings();
                calibrationData.DistancesSettings = new DistancesSettings();
                calibrationData.MaxObjectSizeSettings = new MaxObjectSizeSettings();
                calibrationData.TimeoutSettings = new TimeoutSettings();
                calibrationData.BallSpeedSettings = new BallSpeedSettings();
                calibrationData.PuttingSettings = new PuttingSettings();
                calibrationData.Camera1CalData = new CameraCalData();
                calibrationData.Camera2CalData = new CameraCalData();
                calibrationData.Camera3CalData = new CameraCalData();
                calibrationData.Camera4CalData = new CameraCalData();

                // A one-to-one copy of each on-screen value into the outgoing message. It mirrors
                // the field mapping used by the populate method.
                calibrationData.CameraSettings.HLO = SystemHLO;
                calibrationData.CameraSettings.VLO = SystemVLO;
                calibrationData.CameraSettings.C1StartPixel = SystemC1StartPixel;
                calibrationData.CameraSettings.C1StopPixel = SystemC1StopPixel;
                calibrationData.CameraSettings.C2StartPixel = SystemC2StartPixel;
                calibrationData.CameraSettings.C2StopPixel = SystemC2StopPixel;
                calibrationData.CameraSettings.C3StartPixel = SystemC3StartPixel;
                calibrationData.CameraSettings.C3StopPixel = SystemC3StopPixel;
                calibrationData.CameraSettings.C4StartPixel = SystemC4StartPixel;
                calibrationData.CameraSettings.C4StopPixel = SystemC4StopPixel;
                calibrationData.CameraSettings.BaselineOffset = SystemBaselineOffset;
                calibrationData.CameraSettings.TriggerThreshold = SystemTriggerThreshold;

                calibrationData.Plane1Settings.P1Width = SystemPlane1Width;
                calibrationData.Plane1Settings.P1Height = SystemPlane1Height;
                calibrationData.Plane1Settings.XOrigin = SystemXOrigin;
                calibrationData.Plane1Settings.P1GimbalWallRecess = SystemGimbalRecess;
                calibrationData.Plane3Settings.P3Width = SystemPlane3Width;
                calibrationData.Plane3Settings.P3Height = SystemPlane3Height;
                calibrationData.Plane3Settings.P3OffsetFromFloor = SystemFloorOffset;
                calibrationData.DistancesSettings.P1P2Distance = SystemP1P2Distance;
                calibrationData.DistancesSettings.P2P3Distance = SystemP2P3Distance;
                calibrationData.TimeoutSettings.SamePlaneTimeoutMilliseconds = SystemSamePlaneTimeout;
                calibrationData.TimeoutSettings.FullShotTimeoutMilliseconds = SystemFullShotTimeout;
                calibrationData.TimeoutSettings.CameraSyncInTicks = SystemCamSyncInTicks;
                calibrationData.BallSpeedSettings.TracksSpeedAdjustor = SystemTracksSpeedAdjuster;
                calibrationData.PuttingSettings.RollP1MaxHeight = SystemRollP1MaxHeight;
                calibrationData.PuttingSettings.RollP2MaxHeight = SystemRollP2MaxHeight;
                calibrationData.PuttingSettings.RollMaxVelocity = SystemRollMaxVelocity;
                calibrationData.MaxObjectSizeSettings.Baseball = SystemMaxSizeBaseball;
                calibrationData.MaxObjectSizeSettings.Basketball = SystemMaxSizeBasketball;
                calibrationData.MaxObjectSizeSettings.Golf = SystemMaxSizeGolf;
                calibrationData.MaxObjectSizeSettings.Soccer = SystemMaxSizeSoccer;
                calibrationData.MaxObjectSizeSettings.Hockey = SystemMaxSizeHockey;
                calibrationData.MaxObjectSizeSettings.Football = SystemMaxSizeFootball;
                calibrationData.MaxObjectSizeSettings.Other = SystemMaxSizeOther;

                // Stamped with the save time, not the original calibration time.
                calibrationData.CalibrationDate = calTimestamp;
                // Update all the cal curve fields from the user edits

                UpdateCalibrationDataFromCalCurve(ref calibrationData, _systemCam1Curve, CameraSelection.Camera1);
                // Camera1 was filled on the line just above. Each call replaces that camera's
                // curve points and point count with the rows currently in the grid.
                UpdateCalibrationDataFromCalCurve(ref calibrationData, _systemCam2Curve, CameraSelection.Camera2);
                UpdateCalibrationDataFromCalCurve(ref calibrationData, _systemCam3Curve, CameraSelection.Camera3);
                UpdateCalibrationDataFromCalCurve(ref calibrationData, _systemCam4Curve, CameraSelection.Camera4);
                // Applied to the outgoing message as well. Its boolean result is not used on this
                // path.
                G3LSCalibration.UpdateCalibrationDataFromDeprecatedFields(ref calibrationData);
                // Each destination reports separately. A hub failure still lets the PC and S3
                // stages run.
                var saveResult = await SaveSystemCalibrationToHubPcAws(calibrationData, saveCalEditorStartDateTime);
                HubSaveSuccess = saveResult.HubSaveResult;
                LocalSaveSuccess = saveResult.PcSaveResult;
                AwsSaveSuccess = saveResult.AwsSaveResult;
                // Called after the save attempts, whatever their outcome.
                _grpcService.UpdateCalibrationMismatch(); // Check for mismatch and update if needed
            }

            // Reached both after a save and after a validation failure. In the failure case the
            // dialog shows all three flags false.
            CalibrationEditorResultDialogLabel = "System Calibration Results";
            CalibrationEditorResultsVisible = true;

            // Replaces the edited fields with the hub's copy and sets the state to FromHub. If the
            // hub copy fails validation, a message appears and the edited values stay.
            LoadSystemCalibrationFromHub();// Re-load to verify hub's save
        }
        /// <summary>
        /// Success flags for the hub, PC-backup and S3 stages of one save. The default constructor
        /// arguments leave all three false.
        /// </summary>
        struct SaveResult
        {
            public bool HubSaveResult;
            public bool PcSaveResult;
            public bool AwsSaveResult;
            public SaveResult(bool _hubSaveresult = false, bool _pcSaveresult = false, bool _awsSaveResult = false)
            {
                this.HubSaveResult = _hubSaveresult;
                this.PcSaveResult = _pcSaveresult;
                this.AwsSaveResult = _awsSaveResult;
            }
        }
        /// <summary>
        /// Saves one system calibration to three destinations in sequence. Each stage has its own
        /// try, so a failure is logged and recorded as false without stopping the later stages. For
        /// example, if the hub is unreachable, the result can be hub false, PC true and S3 true.
        /// The manufacturing-info call that names the folder is outside every try, so an exception
        /// from it propagates to the caller.
        /// </summary>
        private async Task<SaveResult> SaveSystemCalibrationToHubPcAws(CalibrationData calibrationData,DateTime saveCalEditorStartDateTime)
        {

            var setSystemCalibrationRequest = new SetSystemCalibrationRequest { CalibrationData = calibrationData };


            bool hubSaveResult = false;
            bool pcSaveResult = false;
            bool awsSaveResult = false;


            #region Save to hub

            try
            {
                setSystemCalibrationRequest.CalibrationData = calibrationData;
                _grpcService.HubInterface.SetSystemCalibration(setSystemCalibrationRequest);
                // Refreshes the gRPC service's local copy right after the hub accepts the new
                // data. It runs only if SetSystemCalibration did not throw.
                _grpcService.UpdateCalibrationData();// Update the local copy
                hubSaveResult = true;
            }
            catch (Exception exc)
            {
                Log.Record(LineViewLogLevel.Error, LineViewLogCategory.HUB, "Calibration Editor - Failed to save to System Calibration to Hub: " + exc.Message);
            }
            #endregion Save to hub
            #region Save to PC

            // Together with the hub serial and the save time, this forms the backup folder and
            // file name, so backups from different PCs and hubs do not collide.
            var hostname = Environment.MachineName ?? "";
            // The backup root sits in a Calibration subfolder of the machine-wide application data
            // folder.
            var rootBackupDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "Northwind Sports", "G3LS", "Calibration");

            // Gets the manufacturing info saved on the logging device and obtains the hubs 
            //      serial number for a unique log file naming
            string systemSerialNumber = _grpcService.HubInterface.GetManufacturingInfo(
                    new GetManufacturingInfoRequest()).ManufacturingInfo.SystemSerialNumber;
            // The save start time is formatted with the shared project format, so all artifacts
            // from one save share the same suffix.
            string calEditorDateTimeString = saveCalEditorStartDateTime.ToString(Constants.TEST_TIME_FORMAT_STRING);
            // The parts are joined with underscores: machine name, serial, time. The bin file
            // below uses this name plus "-SystemCalibration.bin".
            var calEditorDirectoryName = hostname + "_" + systemSerialNumber + "_" + calEditorDateTimeString;
            var calEditorDataDirPath = Path.Combine(rootBackupDir, "CalibrationEditorBackup", "SystemCalibration", calEditorDirectoryName);
            var calEditorBinFilePath = Path.Combine(calEditorDataDirPath, calEditorDirectoryName + "-SystemCalibration.bin");
            try
            {
                // If the backup call throws, the folder and file below are not written and the PC
                // stage is reported as failed.
                _grpcService.HubInterface.BackupSystemCalibrationToPc(calibrationData);

                Directory.CreateDirectory(calEditorDataDirPath);

                // Write protobuf data to file
                using (var outputFile = File.Create(calEditorBinFilePath))
                {
                    // Writes the SetSystemCalibrationRequest wrapper rather than the bare
                    // CalibrationData. ParseBinaryFile tries this wrapper form first when the file
                    // is loaded back.
                    setSystemCalibrationRequest.WriteTo(outputFile);
                }

                // Save to the old ini file for backwards compatibility
                G3LSCalibration.SaveCalToIniFile(calibrationData, _eventAggregator);

                pcSaveResult = true;
            }
            catch (Exception exc)
            {
                Log.Record(LineViewLogLevel.Error, LineViewLogCategory.HUB, "Calibration Editor - Failed to save System Calibration to PC: " + exc.Message);
            }
            #endregion Save to PC
            #region Save to AWS
            try
            {
                Log.Record(LineViewLogLevel.Debug, LineViewLogCategory.AWS,"Sending System Calibration Editor files to AWS at path: editor-calibration/system-calibration/" + calEditorDirectoryName);
                // Uploads the file written in the PC stage. If that stage failed before the file
                // was created, the upload has nothing to send and this stage is logged as failed.
                await _awsService.SendToS3(calEditorBinFilePath,
                    "editor-calibration/system-calibration/" + calEditorDirectoryName, Path.GetFileName(calEditorBinFilePath));
                Log.Record(LineViewLogLevel.Debug, LineViewLogCategory.AWS, "AWS S3 Send Completed...");
                awsSaveResult = true;
            }
            catch (Exception exc)
            {
                Log.Record(LineViewLogLevel.Error, LineViewLogCategory.AWS, "Calibration Editor - Failed to upload System Calibration to AWS: " + exc.Message);
            }
            #endregion Save to AWS
            // Flags for the hub, PC and S3 stages, in that order.
            return new SaveResult(hubSaveResult, pcSaveResult, awsSaveResult);
        }
        /// <summary>
        /// Lets the user pick a .bin file and loads it into the system tab. Parse failures,
        /// including a rejected "precal" file name, are shown in a message box. On success the
        /// state becomes FromFile.
        /// </summary>
        private void LoadSystemCalibrationFromFile()
        {
            var calibrationFilePath = "";
            Microsoft.Win32.OpenFileDialog openFileDialog1 = new Microsoft.Win32.OpenFileDialog
            {
                Title = "Open G3LS System Calibration File",
                FileName = "", // Default file name
                DefaultExt = "*.bin", //Default file extension type
                Filter = "BIN Calibration Files (*.bin)|*.bin|All files (*.*)|*.*" //Filter files by extension
            };
            // Starts the dialog in the calibration folder only if that folder exists. On a default
            // Windows install this is the same tree the save path builds from
            // CommonApplicationData.
            if (Directory.Exists("C:\\ProgramData\\Northwind Sports\\G3LS\\Calibration")) 
            {
                openFileDialog1.InitialDirectory = "C:\\ProgramData\\Northwind Sports\\G3LS\\Calibration";
            }
            // ShowDialog returns a nullable bool. Cancel or closing the dialog gives false, which
            // returns without any change.
            if ((bool)openFileDialog1.ShowDialog())
            {
                calibrationFilePath = openFileDialog1.FileName;
            }
            else
            {
                return;
            }
            var fileExtension = System.IO.Path.GetExtension(calibrationFilePath);

            try
            {
                // The extension test is case-sensitive except for these two spellings. "cal.bin"
                // and "cal.Bin" are parsed, while "cal.BIN" goes to the message branch.
                if (fileExtension == ".Bin" || fileExtension == ".bin")
                {
                    ParseBinarySystemCalibrationFile(calibrationFilePath);
                    // Set after parsing, for the same reason as in the hub loader: populating
                    // would otherwise leave the state marked as edited.
                    SystemCalDataState = CalibrationDataState.FromFile;
                }
                else
                {
                    MessageBox.Show("Error parsing" + Path.GetFileName(calibrationFilePath) + " as a System calibration file\n\nMust supply a BIN file", "Incorrect System Calibration Format", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                // Starts even when the extension was rejected. A run already in progress makes
                // this throw, and the catch below then reports it as a parse error.
                workerUploadFeedback.RunWorkerAsync();
            }
            catch (Exception e)
            {
                MessageBox.Show("Error parsing " + Path.GetFileName(calibrationFilePath) + " as a System calibration file\n\n" + e.Message, "Incorrect System Calibration Format", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
        /// <summary>
        /// Shows the hub's current system calibration as indented JSON in the raw-data dialog.
        /// </summary>
        private void ShowRawSystemCalibration()
        {
            if (!HubConnected)
            {
                return;
            }

            var getSystemCalResp = _grpcService.HubInterface.GetSystemCalibration(new GetSystemCalibrationRequest());
            var sysCalData = getSystemCalResp.CalibrationData;

            // JsonFormatter.Settings(true) includes fields that hold default values, so zeros and
            // empty strings appear. The Newtonsoft round trip only adds indentation.
            string formatted = new JsonFormatter(new JsonFormatter.Settings(true)).Format(sysCalData);
            var parsed = JsonConvert.DeserializeObject(formatted);
            RawDataString = JsonConvert.SerializeObject(parsed, Newtonsoft.Json.Formatting.Indented);
            CalibrationEditorRawDataVisible = true;
        }
        /// <summary>
        /// After confirmation, writes the entered serial number to the hub. It then opens an SSH
        /// shell to wipe the hub's /data folder and reboot. The editor fields are cleared
        /// afterwards whether or not the reset succeeded.
        /// </summary>
        private void ResetHubManufacturingInfo()
        {
            if (!HubConnected)
            {
                return;
            }

            // OKCancel returns Cancel both for the Cancel button and for closing the box, so both
            // abort.
            if (MessageBox.Show("This will erase all information on the hub.\n" +
                "Make sure you’ve extracted pre-calibration for replacement cameras before proceeding.",
                "RESET HUB REQUEST",
                MessageBoxButton.OKCancel, MessageBoxImage.Warning) ==
                MessageBoxResult.Cancel)
            {
                return;
            }

            // Builds SSH connection details for the hub's fixed address, using the listed
            // authentication methods.
            ConnectionInfo connInfo = new ConnectionInfo(G3lsHubGrpcClientService.LINESCAN_HUB_IP, "root",
                new AuthenticationMethod[] { new PasswordAuthenticationMethod("root", "<password>"), new PrivateKeyAuthenticationMethod("rsa.key") });

            try
            {

                // The serial is written over gRPC before the SSH step. If SSH then fails, the hub
                // keeps the new serial but its data is not wiped. A null ResetHubSerialNumber
                // throws here, and the catch reports it as a failed reset.
                var setManufacturingInfoRequest = new SetManufacturingInfoRequest();
                var manufacturingInfo = new ManufacturingInfo();
                manufacturingInfo.SystemSerialNumber = ResetHubSerialNumber.ToString();
                setManufacturingInfoRequest.ManufacturingInfo = manufacturingInfo;
                _grpcService.HubInterface.SetManufacturingInfo(setManufacturingInfoRequest);

                using (var ssh = new SshClient(connInfo))
                {
                    ssh.Connect();
                    // The one-second pauses give the remote shell time to start and to take each
                    // line. This runs on the UI thread, so the window is frozen for about three
                    // seconds.
                    ShellStream shellStream = ssh.CreateShellStream(string.Empty, 0, 0, 0, 0, 0);
                    Thread.Sleep(1000);
                    // Deletes everything below /data except entries named HubManufacturingInfo.bin
                    // or lost+found. -mindepth 1 keeps /data itself, and "+" passes the matches to
                    // rm in batches.
                    shellStream.WriteLine("find /data -mindepth 1 ! -name 'HubManufacturingInfo.bin' ! -name 'lost+found' -exec rm -rf {} +");
                    Thread.Sleep(1000);
                    // The reboot drops the hub connection. The success box asks the user to wait
                    // for it to reconnect.
                    shellStream.WriteLine("reboot");
                    Thread.Sleep(1000);
                    ssh.Disconnect();
                }

                MessageBox.Show("Successfully Reset Hub for replacement" +
                    "\n\nHub will reboot, please wait until hub reconnects", "Reset Hub Succeeded",MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception exc)
            {
                MessageBox.Show("Failed to reset hub for replacement: " + exc.Message, "Reset Hub Failed",MessageBoxButton.OK,MessageBoxImage.Error);
            }
            // Runs after both success and failure. Clearing marks nothing edited, because the
            // states are set to Unknown immediately afterwards.
            ClearSystemAndPreCalFields();
            SystemCalDataState = CalibrationDataState.Unknown;
            PreCalDataState = CalibrationDataState.Unknown;
        }
        /// <summary>
        /// The pre-calibration counterpart of ShowRawSystemCalibration, with the same formatting
        /// steps.
        /// </summary>
        private void ShowRawPreCalibration()
        {
            if (!HubConnected)
            {
                return;
            }

            var getPreCalResp = _grpcService.HubInterface.RetrievePreCalibrationData(new RetrievePreCalibrationDataRequest());
            var preCalData = getPreCalResp.PreCalibrationData;

            string formatted = new JsonFormatter(new JsonFormatter.Settings(true)).Format(preCalData);
            var parsed = JsonConvert.DeserializeObject(formatted);
            RawDataString = JsonConvert.SerializeObject(parsed, Newtonsoft.Json.Formatting.Indented);
            CalibrationEditorRawDataVisible = true;
        }

        /// <summary>
        /// Reads a protobuf file in either of two layouts. It first tries the request wrapper, then
        /// the bare message. The callback accepts or rejects each candidate, so a parse that
        /// succeeds but yields an unusable message falls through to the next attempt. It returns
        /// null when the file is missing or both attempts are rejected.
        /// </summary>
        private T ParseBinaryFile<T, TRequest>(string fileName, Func<TRequest, T> extractData, Func<T, bool> callback)
            where T : class, IMessage<T>, new()
            where TRequest : class, IMessage<TRequest>, new()
        {
            if (!File.Exists(fileName))
            {
                return null;
            }

            // Try parsing as a wrapper first
            var parsedAsRequest = TryParseAsRequest<T, TRequest>(fileName, extractData);
            // A wrapper whose inner message is unset produces null from extractData and skips
            // straight to direct parsing.
            if (parsedAsRequest != null && callback(parsedAsRequest))
            {
                return parsedAsRequest;
            }

            // Try direct parsing
            var parsedDirectly = TryParseDirectly<T>(fileName);
            if (parsedDirectly != null && callback(parsedDirectly))
            {
                return parsedDirectly;
            }

            return null;
        }
        /// <summary>
        /// Parses the file as TRequest and extracts the inner message. A malformed stream makes
        /// MergeFrom throw, which is logged at Debug level and returned as null so the caller can
        /// try the bare format.
        /// </summary>
        private T TryParseAsRequest<T, TRequest>(string fileName, Func<TRequest, T> extractData)
            where T : class, IMessage<T>
            where TRequest : class, IMessage<TRequest>, new()
        {
            try
            {
                using (var inputStream = File.OpenRead(fileName))
                {
                    var request = new TRequest();
                    request.MergeFrom(inputStream);
                    return extractData(request);
                }
            }
            catch (Exception exception)
            {
                Log.Record(LineViewLogLevel.Debug, LineViewLogCategory.Debug,
                    $"Failed to parse {fileName}: {exception.Message} as {typeof(TRequest).Name} - attempting to parse as {typeof(T).Name}");
                return null;
            }
        }
        /// <summary>
        /// Parses the whole file as a bare T. A failure is logged at Debug level and returned as
        /// null.
        /// </summary>
        private T TryParseDirectly<T>(string fileName)
            where T : class, IMessage<T>, new()
        {
            try
            {
                using (var inputStream = File.OpenRead(fileName))
                {
                    var result = new T();
                    result.MergeFrom(inputStream);
                    return result;
                }
            }
            catch (Exception exception)
            {
                Log.Record(LineViewLogLevel.Debug, LineViewLogCategory.Debug,
                    $"Failed to parse {fileName}: {exception.Message} as {typeof(T).Name}");
                return null;
            }
        }
        /// <summary>
        /// Parses a system calibration file, upgrades deprecated fields, and populates the system
        /// tab. Any failure is raised as an exception for the caller's message box.
        /// </summary>
        private CalibrationData ParseBinarySystemCalibrationFile(string calFileName)
        {
            // The file name check is not case-sensitive. "Hub_PreCal.bin" becomes
            // "hub_precal.bin", which contains "precal" and is rejected before the file is read.
            if (calFileName.ToLower().Contains("precal"))
            {
                throw new Exception("CalibrationData is not valid");
            }
            // A candidate counts as system calibration only if it has CameraSettings.
            System.Func< CalibrationData,bool>  callack = (attemptedCalData) =>
            {
                if (attemptedCalData.CameraSettings==null)
                {
                    return false;
                }
                return true;
            };
                
            var calibrationData=ParseBinaryFile<CalibrationData, SetSystemCalibrationRequest>(calFileName,request=>request.CalibrationData, callack);
            if (calibrationData != null)
            {
                // A true result marks the loaded data as legacy for the UI. The upgraded message
                // is what gets displayed.
                if (G3LSCalibration.UpdateCalibrationDataFromDeprecatedFields(ref calibrationData))
                {
                    DetectedLegacySystemCalibrationData = true;
                }
                PopulateSystemCalFieldsFromSytemCalibrationData(calibrationData);
            }
            else
            {
                throw new Exception("CalibrationData is not valid");
            }
            return calibrationData;
        }

        /// <summary>
        /// Parses a pre-calibration file, which may be a SavePreCalibrationDataRequest wrapper or a
        /// bare PreCalibrationData. It upgrades deprecated fields and populates the pre-calibration
        /// tab. Unlike the system parser, it has no file name check.
        /// </summary>
        private PreCalibrationData ParseBinaryPreCalibrationFile(string calFileName)
        {
            // A candidate is accepted only if its inner CalibrationData has CameraSettings.
            System.Func<PreCalibrationData, bool> callack = (attemptedPreCalData) =>
            {
                if (attemptedPreCalData.CalibrationData.CameraSettings==null)
                {
                    return false;
                }
                return true;
            };
            var preCalData=ParseBinaryFile<PreCalibrationData, SavePreCalibrationDataRequest>(calFileName,request=>request.PreCalibrationData, callack);
            if (preCalData.CalibrationData.CameraSettings==null)
            {
                throw new Exception("PreCalibrationData is not valid");
            }
            var calData = preCalData.CalibrationData;
            // C# cannot pass a property by ref, so the inner message is copied to a local,
            // upgraded and assigned back.
            if (G3LSCalibration.UpdateCalibrationDataFromDeprecatedFields(ref calData))
            {
                DetectedLegacyPreCalibrationData = true;
            }
            preCalData.CalibrationData = calData;
            PopulatePreCalFieldsFromPreCalibrationData(preCalData);
            return preCalData;
        }
        /// <summary>
        /// A public hook for edits made inside the curve grids. Those edits change row objects in
        /// place and never reach a property setter, so the view must call this to mark the tab as
        /// edited.
        /// </summary>
        public void UpdatedSystemDataGrid()
        {
            SystemCalDataState= GetCalibrationDataModifiedState(SystemCalDataState);
        }
        public void UpdatedPreDataGrid()
        {
            PreCalDataState = GetCalibrationDataModifiedState(PreCalDataState);
        }
        /// <summary>
        /// Returns the edited form of a loaded state. FromHub becomes FromHubModified, FromFile
        /// becomes FromFileModified, edited states stay as they are, and Unknown stays Unknown.
        /// </summary>
        private CalibrationDataState GetCalibrationDataModifiedState(CalibrationDataState calDataState)
        {
            CalibrationDataState retVal = CalibrationDataState.Unknown;
            switch (calDataState)
            {
                case CalibrationDataState.FromHub:
                    retVal = CalibrationDataState.FromHubModified;
                    break;
                case CalibrationDataState.FromFile:
                    retVal = CalibrationDataState.FromFileModified;
                    break;
                case CalibrationDataState.FromHubModified:
                    retVal = CalibrationDataState.FromHubModified;
                    break;
                case CalibrationDataState.FromFileModified:
                    retVal = CalibrationDataState.FromFileModified;
                    break;
                case CalibrationDataState.Unknown:
                    break;
            }
            return retVal;
        }
        #region Pre-Cal Page Command bindings
        /// <summary>
        /// Fetches pre-calibration from the hub and populates the tab. The state becomes FromHub
        /// unless the hub returns no pre-calibration message.
        /// </summary>
        private void LoadPreCalibrationFromHub()
        {
            if (!HubConnected)
            {
                return;
            }

            var getPreCalResp = _grpcService.HubInterface.RetrievePreCalibrationData(new RetrievePreCalibrationDataRequest());
            var preCalData = getPreCalResp.PreCalibrationData;

            DetectedLegacyPreCalibrationData = false;

            // An unset message field in C# protobuf reads as null. This is the only check here: a
            // present message with missing sub-messages would fail inside the populate method.
            if (preCalData == null)
            {
                MessageBox.Show("No Pre Calibration Found on Hub", "No Pre Calibration Found ", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            PopulatePreCalFieldsFromPreCalibrationData(preCalData);
            // Assigned after populating, so the setters' modified marking is overridden.
            PreCalDataState = CalibrationDataState.FromHub;
            workerUploadFeedback.RunWorkerAsync();
        }
        /// <summary>
        /// Copies a PreCalibrationData into the PreCal* properties, curves and marker grids. The
        /// field mapping matches the system version except that gimbal recess and floor offset have
        /// no pre-calibration property, so they are neither shown nor written back on save.
        /// </summary>
        private void PopulatePreCalFieldsFromPreCalibrationData(PreCalibrationData preCalibrationData)
        {
            var calibrationData = preCalibrationData.CalibrationData;
            if (calibrationData.CalibrationDate != null)
            {
                var tempDate = calibrationData.CalibrationDate.ToDateTime();
                tempDate = tempDate.ToLocalTime();
                // Uses the same UTC-to-local conversion and format as the system timestamp. A
                // missing date keeps the previous text.
                PreCalCalibrationTimestamp = tempDate.ToString("MMM d yyyy h:mm:ss tt ") + TimeZone.CurrentTimeZone.StandardName;
            }
            PreCalHLO = calibrationData.CameraSettings.HLO;
            PreCalVLO = calibrationData.CameraSettings.VLO;
            PreCalC1StartPixel = calibrationData.CameraSettings.C1StartPixel;
            PreCalC1StopPixel = calibrationData.CameraSettings.C1StopPixel;
            PreCalC2StartPixel = calibrationData.CameraSettings.C2StartPixel;
            PreCalC2StopPixel = calibrationData.CameraSettings.C2StopPixel;
            PreCalC3StartPixel = calibrationData.CameraSettings.C3StartPixel;
            PreCalC3StopPixel = calibrationData.CameraSettings.C3StopPixel;
            PreCalC4StartPixel = calibrationData.CameraSettings.C4StartPixel;
            PreCalC4StopPixel = calibrationData.CameraSettings.C4StopPixel;
            PreCalBaselineOffset = calibrationData.CameraSettings.BaselineOffset;
            PreCalTriggerThreshold = calibrationData.CameraSettings.TriggerThreshold;
            PreCalPlane1Width = calibrationData.Plane1Settings.P1Width;
            PreCalPlane1Height = calibrationData.Plane1Settings.P1Height;
            PreCalXOrigin = calibrationData.Plane1Settings.XOrigin;
            PreCalPlane3Width = calibrationData.Plane3Settings.P3Width;
            PreCalPlane3Height = calibrationData.Plane3Settings.P3Height;
            PreCalP1P2Distance = calibrationData.DistancesSettings.P1P2Distance;
            PreCalP2P3Distance = calibrationData.DistancesSettings.P2P3Distance;
            PreCalSamePlaneTimeout = calibrationData.TimeoutSettings.SamePlaneTimeoutMilliseconds;
            PreCalFullShotTimeout = calibrationData.TimeoutSettings.FullShotTimeoutMilliseconds;
            PreCalCamSyncInTicks = calibrationData.TimeoutSettings.CameraSyncInTicks;
            PreCalTracksSpeedAdjuster = calibrationData.BallSpeedSettings.TracksSpeedAdjustor;
            PreCalRollP1MaxHeight = calibrationData.PuttingSettings.RollP1MaxHeight;
            PreCalRollP2MaxHeight = calibrationData.PuttingSettings.RollP2MaxHeight;
            PreCalRollMaxVelocity = calibrationData.PuttingSettings.RollMaxVelocity;
            PreCalMaxSizeBaseball = calibrationData.MaxObjectSizeSettings.Baseball;
            PreCalMaxSizeBasketball = calibrationData.MaxObjectSizeSettings.Basketball;
            PreCalMaxSizeGolf = calibrationData.MaxObjectSizeSettings.Golf;
            PreCalMaxSizeSoccer = calibrationData.MaxObjectSizeSettings.Soccer;
            PreCalMaxSizeHockey = calibrationData.MaxObjectSizeSettings.Hockey;
            PreCalMaxSizeFootball = calibrationData.MaxObjectSizeSettings.Football;
            PreCalMaxSizeOther = calibrationData.MaxObjectSizeSettings.Other;

            // Refilled through the backing fields, so curves do not change PreCalDataState.
            UpdateCalCurveFromCalibrationData(ref _preCalCam1Curve, calibrationData.Camera1CalData.CameraCurve);
            RaisePropertyChanged(nameof(PreCalCam1Curve));
            UpdateCalCurveFromCalibrationData(ref _preCalCam2Curve, calibrationData.Camera2CalData.CameraCurve);
            RaisePropertyChanged(nameof(PreCalCam2Curve));
            UpdateCalCurveFromCalibrationData(ref _preCalCam3Curve, calibrationData.Camera3CalData.CameraCurve);
            RaisePropertyChanged(nameof(PreCalCam3Curve));
            UpdateCalCurveFromCalibrationData(ref _preCalCam4Curve, calibrationData.Camera4CalData.CameraCurve);
            RaisePropertyChanged(nameof(PreCalCam4Curve));
            // Markers are labeled by their 1-based position in file order. Three floor markers
            // become "1", "2" and "3", each carrying its Distance.
            int n = 0;
            PreCalibrationFloorMarkers.Clear();
            foreach (var marker in preCalibrationData.FloorMarkers)
            {
                n++;
                PreCalibrationFloorMarkers.Add(new FloorMarker_Int(n.ToString(), marker.Distance));
            }
            n = 0;
            PreCalibrationWallMarkers.Clear();
            foreach (var marker in preCalibrationData.WallMarkers)
            {
                n++;
                // A wall marker's Distance from the file goes into the row's second constructor
                // argument. On save it is read back from Height.
                PreCalibrationWallMarkers.Add(new WallMarker_Int(n.ToString(), marker.Distance));
            }
        }

        /// <summary>
        /// An async void bridge for the pre-calibration save command. An exception escaping the
        /// awaited task is raised on the UI synchronization context.
        /// </summary>
        private async void SaveEditedPreCalibrationValuesToHub()
        {
            await SaveEditedPreCalibrationValuesToHubAsync();
        }
        /// <summary>
        /// Validates and saves the edited pre-calibration, including markers, to the hub, PC and
        /// S3. It then shows the results and reloads from the hub. Unlike the system save, a failed
        /// check returns immediately, so no dialog opens and no reload runs.
        /// </summary>
        private async Task SaveEditedPreCalibrationValuesToHubAsync()
        {
            if (!HubConnected)
            {
                return;
            }

            // All flags are reset before validation, so an early return leaves them false.
            LocalSaveSuccess = false;
            HubSaveSuccess = false;
            AwsSaveSuccess = false;

            var saveCalEditorStartDateTime = DateTime.UtcNow;
            var calTimestamp = Timestamp.FromDateTime(saveCalEditorStartDateTime);
            // Built before validation; on an early return the request is simply dropped.
            var savePreCalibrationDataRequest = new SavePreCalibrationDataRequest { PreCalibrationData = new PreCalibrationData() };

            // The same two checks as the system save: a baseline offset of 0 is rejected, and a
            // trigger threshold of 0 or above 15 is rejected.
            if (PreCalBaselineOffset == 0)
            {
                MessageBox.Show("Please set the Baseline Offset to a non-zero number", "Zero Baseline Offset", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if ((PreCalTriggerThreshold == 0) || (PreCalTriggerThreshold > 15))
            {
                MessageBox.Show("Please set the Trigger Threshold a number between 1 and 15", "Invalid Trigger Threshold", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Every sub-message is created explicitly, because C# protobuf message fields start as
            // null.
            CalibrationData calibrationData = new CalibrationData();
            calibrationData.CameraSettings = new CameraSettings();
            calibrationData.Plane1Settings = new Plane1Settings();
            calibrationData.Plane3Settings = new Plane3Settings();
            calibrationData.DistancesSettings = new DistancesSettings();
            calibrationData.MaxObjectSizeSettings = new MaxObjectSizeSettings();
            calibrationData.TimeoutSettings = new TimeoutSettings();
            calibrationData.BallSpeedSettings = new BallSpeedSettings();
            calibrationData.PuttingSettings = new PuttingSettings();
            calibrationData.Camera1CalData = new CameraCalData();
            calibrationData.Camera2CalData = new CameraCalData();
            calibrationData.Camera3CalData = new CameraCalData();
            calibrationData.Camera4CalData = new CameraCalData();

            calibrationData.CameraSettings.HLO = PreCalHLO;
            calibrationData.CameraSettings.VLO = PreCalVLO;
            calibrationData.CameraSettings.C1StartPixel = PreCalC1StartPixel;
            calibrationData.CameraSettings.C1StopPixel = PreCalC1StopPixel;
            calibrationData.CameraSettings.C2StartPixel = PreCalC2StartPixel;
            calibrationData.CameraSettings.C2StopPixel = PreCalC2StopPixel;
            calibrationData.CameraSettings.C3StartPixel = PreCalC3StartPixel;
            calibrationData.CameraSettings.C3StopPixel = PreCalC3StopPixel;
            calibrationData.CameraSettings.C4StartPixel = PreCalC4StartPixel;
            calibrationData.CameraSettings.C4StopPixel = PreCalC4StopPixel;
            calibrationData.CameraSettings.BaselineOffset = PreCalBaselineOffset;
            calibrationData.CameraSettings.TriggerThreshold = PreCalTriggerThreshold;

            calibrationData.Plane1Settings.P1Width = PreCalPlane1Width;
            calibrationData.Plane1Settings.P1Height = PreCalPlane1Height;
            calibrationData.Plane1Settings.XOrigin = PreCalXOrigin;
            calibrationData.Plane3Settings.P3Width = PreCalPlane3Width;
            calibrationData.Plane3Settings.P3Height = PreCalPlane3Height;
            calibrationData.DistancesSettings.P1P2Distance = PreCalP1P2Distance;
            calibrationData.DistancesSettings.P2P3Distance = PreCalP2P3Distance;
            calibrationData.TimeoutSettings.SamePlaneTimeoutMilliseconds = PreCalSamePlaneTimeout;
            calibrationData.TimeoutSettings.FullShotTimeoutMilliseconds = PreCalFullShotTimeout;
            calibrationData.TimeoutSettings.CameraSyncInTicks = PreCalCamSyncInTicks;
            calibrationData.BallSpeedSettings.TracksSpeedAdjustor = PreCalTracksSpeedAdjuster;
            calibrationData.PuttingSettings.RollP1MaxHeight = PreCalRollP1MaxHeight;
            calibrationData.PuttingSettings.RollP2MaxHeight = PreCalRollP2MaxHeight;
            calibrationData.PuttingSettings.RollMaxVelocity = PreCalRollMaxVelocity;
            calibrationData.MaxObjectSizeSettings.Baseball = PreCalMaxSizeBaseball;
            calibrationData.MaxObjectSizeSettings.Basketball = PreCalMaxSizeBasketball;
            calibrationData.MaxObjectSizeSettings.Golf = PreCalMaxSizeGolf;
            calibrationData.MaxObjectSizeSettings.Soccer = PreCalMaxSizeSoccer;
            calibrationData.MaxObjectSizeSettings.Hockey = PreCalMaxSizeHockey;
            calibrationData.MaxObjectSizeSettings.Football = PreCalMaxSizeFootball;
            calibrationData.MaxObjectSizeSettings.Other = PreCalMaxSizeOther;

            // The stored date is the save time. The same instant names the backup folder.
            calibrationData.CalibrationDate = calTimestamp;
            // Update all the cal curve fields from the user edits
            UpdateCalibrationDataFromCalCurve(ref calibrationData, _preCalCam1Curve, CameraSelection.Camera1);
            UpdateCalibrationDataFromCalCurve(ref calibrationData, _preCalCam2Curve, CameraSelection.Camera2);
            UpdateCalibrationDataFromCalCurve(ref calibrationData, _preCalCam3Curve, CameraSelection.Camera3);
            UpdateCalibrationDataFromCalCurve(ref calibrationData, _preCalCam4Curve, CameraSelection.Camera4);
            // Its result is ignored here. The legacy flag is set only when a file is loaded.
            G3LSCalibration.UpdateCalibrationDataFromDeprecatedFields(ref calibrationData);

            savePreCalibrationDataRequest.PreCalibrationData.CalibrationData = calibrationData;

            // Markers keep their on-screen order. Only the numeric value is saved; the row labels
            // are rebuilt from position on the next load.
            foreach (var floorMarker in PreCalibrationFloorMarkers)
            {
                var tempFloorMarker = new G3Ls.Marker();
                tempFloorMarker.Distance = floorMarker.Distance;
                savePreCalibrationDataRequest.PreCalibrationData.FloorMarkers.Add(tempFloorMarker);
            }

            foreach (var wallMarker in PreCalibrationWallMarkers)
            {
                var tempWallMarker = new G3Ls.Marker();
                // Wall rows store their value in Height, but the protobuf Marker has a single
                // Distance field for both marker kinds.
                tempWallMarker.Distance = wallMarker.Height;
                savePreCalibrationDataRequest.PreCalibrationData.WallMarkers.Add(tempWallMarker);
            }     

            // Each stage's outcome is copied straight to its flag, so the dialog can show any mix
            // of success and failure.
            var saveResult= await SavePreCalibrationToHubPcAws(savePreCalibrationDataRequest, saveCalEditorStartDateTime);
            HubSaveSuccess = saveResult.HubSaveResult;
            LocalSaveSuccess = saveResult.PcSaveResult;
            AwsSaveSuccess = saveResult.AwsSaveResult;
            _grpcService.UpdateCalibrationMismatch(); // Check for mismatch and update if needed

            CalibrationEditorResultDialogLabel = "Pre Calibration Results";
            CalibrationEditorResultsVisible = true;

            // -- Finally re-fetch the data as it was sent to Hub -- //
            LoadPreCalibrationFromHub();
        }
        /// <summary>
        /// Saves one pre-calibration request to the hub, the PC backup and S3, following the same
        /// stage rules as the system save. The hub call receives the whole request, and the PC
        /// backup call receives only the inner PreCalibrationData. The serial lookup for the folder
        /// name is outside every try, so an exception from it propagates.
        /// </summary>
        private async Task<SaveResult> SavePreCalibrationToHubPcAws(SavePreCalibrationDataRequest savePreCalibrationDataRequest, DateTime saveCalEditorStartDateTime)
        {
            bool hubSaveResult = false;
            bool pcSaveResult = false;
            bool awsSaveResult = false;

            #region Save to Hub
            try
            {
                _grpcService.HubInterface.SavePreCalibrationData(savePreCalibrationDataRequest);
                // note the hub saves/backs up the file automatically
                hubSaveResult = true;
            }
            catch(Exception exc)
            {
                Log.Record(LineViewLogLevel.Error, LineViewLogCategory.HUB, "Calibration Editor - Failed to save to Pre Calibration to Hub: " + exc.Message);
            }
            #endregion Save to Hub
            #region Save To PC
            var hostname = Environment.MachineName ?? "";
            var rootBackupDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Northwind Sports", "G3LS", "Calibration");

            // Gets the manufacturing info saved on the logging device and obtains the hubs 
            //      serial number for a unique log file naming
            string systemSerialNumber = _grpcService.HubInterface.GetManufacturingInfo(
                    new GetManufacturingInfoRequest()).ManufacturingInfo.SystemSerialNumber;
            string calEditorDateTimeString = saveCalEditorStartDateTime.ToString(Constants.TEST_TIME_FORMAT_STRING);
            var calEditorDirectoryName = hostname + "_" + systemSerialNumber + "_" + calEditorDateTimeString;
            // Uses the same naming scheme as the system backup, but under a PreCalibration folder
            // and with a "-PreCalibration.bin" file name.
            var calEditorDataDirPath = Path.Combine(rootBackupDir, "CalibrationEditorBackup", "PreCalibration", calEditorDirectoryName);
            var calEditorBinFilePath = Path.Combine(calEditorDataDirPath, calEditorDirectoryName + "-PreCalibration.bin");
            try
            {
                // A failure here skips the local file write and marks the PC stage as failed.
                _grpcService.HubInterface.BackupPreCalibrationToPc(savePreCalibrationDataRequest.PreCalibrationData);

                Directory.CreateDirectory(calEditorDataDirPath);

                // Write protobuf data to file
                using (var outputFile = File.Create(calEditorBinFilePath))
                {
                    // Writes the request wrapper, which is the first layout ParseBinaryFile tries.
                    savePreCalibrationDataRequest.WriteTo(outputFile);
                }
                pcSaveResult = true;
            }
            catch (Exception exc)
            {
                Log.Record(LineViewLogLevel.Error, LineViewLogCategory.HUB, "Calibration Editor - Failed to save Pre Calibration to PC: " + exc.Message);
            }
            #endregion Save To PC
            #region Save to AWS
            try
            {
                Log.Record(LineViewLogLevel.Debug, LineViewLogCategory.AWS,"Sending Pre Calibration Calibration Editor files to AWS at path: editor-calibration/pre-calibration/" + calEditorDirectoryName);

                // Sends the file from the PC stage to the pre-calibration key prefix. It fails and
                // is logged if that file was never written.
                await _awsService.SendToS3(calEditorBinFilePath, 
                    "editor-calibration/pre-calibration/" + calEditorDirectoryName, Path.GetFileName(calEditorBinFilePath));
                Log.Record(LineViewLogLevel.Debug, LineViewLogCategory.AWS, "AWS S3 Send Completed...");
                awsSaveResult = true;
            }
            catch (Exception exc)
            {
                Log.Record(LineViewLogLevel.Error, LineViewLogCategory.AWS, "Calibration Editor - Failed to upload Pre Calibration to AWS: " + exc.Message);
            }
            #endregion Save to AWS
            return new SaveResult(hubSaveResult, pcSaveResult, awsSaveResult);
        }
        /// <summary>
        /// Lets the user pick a .bin file and loads it as pre-calibration. Errors, including a
        /// missing CameraSettings, are shown in a message box. On success the state becomes
        /// FromFile.
        /// </summary>
        private void LoadPreCalibrationFromFile()
        {
            var preCalibrationFilePath="";
            Microsoft.Win32.OpenFileDialog openFileDialog1 = new Microsoft.Win32.OpenFileDialog
            {
                Title = "Open G3LS Pre Calibration File",
                FileName = "", // Default file name
                DefaultExt = "*.bin", //Default file extension type
                Filter = "BIN Calibration Files (*.bin)|*.bin|All files (*.*)|*.*" //Filter files by extension
            };
            if (Directory.Exists("C:\\ProgramData\\Northwind Sports\\G3LS\\Calibration"))
            {
                openFileDialog1.InitialDirectory = "C:\\ProgramData\\Northwind Sports\\G3LS\\Calibration";
            }
            if ((bool)openFileDialog1.ShowDialog())
            {
                preCalibrationFilePath = openFileDialog1.FileName;
            }
            else
            {
                return;
            }
            var fileExtension = Path.GetExtension(preCalibrationFilePath);
            try
            {
                // Accepts only ".bin" and ".Bin"; "x.BIN" gets the format message instead.
                if (fileExtension == ".Bin" || fileExtension == ".bin")
                {
                    ParseBinaryPreCalibrationFile(preCalibrationFilePath);
                    // Assigned after populating, so the state shows the file source rather than an
                    // edit.
                    PreCalDataState = CalibrationDataState.FromFile;
                }
                else
                {
                    MessageBox.Show("Error parsing" + Path.GetFileName(preCalibrationFilePath) + " as a Pre Calibration file\n\nMust supply a bin file", "Incorrect Pre Calibration Format", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                // Starts for both the accepted and the rejected extension. A run already in
                // progress throws, and the catch reports it.
                workerUploadFeedback.RunWorkerAsync();
            }
            catch (Exception e)
            {
                MessageBox.Show("Error parsing " + Path.GetFileName(preCalibrationFilePath) + " as a Pre calibration file\n\n" + e.Message, "File Not Pre Calibration File", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
        #region Make camera replacements
        /// <summary>
        /// Asks for a folder, usually the root of a removable drive. It then reads the hub's
        /// pre-calibration and camera-board serial numbers and writes one JSON file per camera with
        /// that camera's pre-calibration curve data.
        /// </summary>
        private void MakeCameraReplacements()
        {
            var usbRootDirectoryPath = "";

            using (System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog())
            {
                fbd.RootFolder = Environment.SpecialFolder.MyComputer;
                // A cancelled dialog or a blank path leaves usbRootDirectoryPath empty, and the
                // method returns.
                if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK && !string.IsNullOrWhiteSpace(fbd.SelectedPath))
                {
                    usbRootDirectoryPath = fbd.SelectedPath;
                }
            }

            if (usbRootDirectoryPath == "")
            {
                return;
            }

            // Get pre-cal data
            var preCalData = _grpcService.HubInterface.RetrievePreCalibrationData(new RetrievePreCalibrationDataRequest()).PreCalibrationData;
            // Get camera info

            var manufacturingInfo = _grpcService.HubInterface.GetManufacturingInfo(new GetManufacturingInfoRequest()).ManufacturingInfo;

            // Both RPCs run outside any try, so a connection error propagates from them. This
            // check only covers a response with no message.
            if (preCalData == null || manufacturingInfo==null)
            {
                MessageBox.Show("Failed to retrieve pre-cal data or manufacturing info from hub.\n\nProcess cannot continue.",
                    "WARNING", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Maps each camera slot to its board serial. Dictionary.Add throws ArgumentException
            // if the hub lists a slot twice, and the lookups below throw KeyNotFoundException if a
            // slot is missing.
            var camMfgInfo = new Dictionary<CameraSelection, string>();

            foreach (var camBoard in manufacturingInfo.CameraBoardInfo)
            {
                camMfgInfo.Add(camBoard.CameraSelection, camBoard.CameraBoard.SerialNumber);
            }

            // One time string is shared by all four cameras, so their folders carry the same
            // suffix.
            var replacementCameraTimestampUtc = DateTime.UtcNow;
            var replacementCameraDateTimeTimestamp = Timestamp.FromDateTime(replacementCameraTimestampUtc);
            var replacementCameraDateTimeString = replacementCameraTimestampUtc.ToString(Constants.TEST_TIME_FORMAT_STRING);

            var cam1ReplacementCalData = new ReplacementCameraData();
            var cam2ReplacementCalData = new ReplacementCameraData();
            var cam3ReplacementCalData = new ReplacementCameraData();
            var cam4ReplacementCalData = new ReplacementCameraData();

            #region Build Replacement Calibration Data JSON Files
            // The camera's curve data is taken by reference from the hub's pre-calibration
            // message, not rebuilt.
            cam1ReplacementCalData.CameraCalData = preCalData.CalibrationData.Camera1CalData;
            cam1ReplacementCalData.CameraBoardInfo = new CameraBoardInfo();
            cam1ReplacementCalData.CameraBoardInfo.CameraSelection = CameraSelection.Camera1;
            cam1ReplacementCalData.CameraBoardInfo.CameraBoard = new BoardInfo();
            cam1ReplacementCalData.CameraBoardInfo.CameraBoard.SerialNumber = camMfgInfo[CameraSelection.Camera1];

            cam2ReplacementCalData.CameraCalData = preCalData.CalibrationData.Camera2CalData;
            cam2ReplacementCalData.CameraBoardInfo = new CameraBoardInfo();
            cam2ReplacementCalData.CameraBoardInfo.CameraSelection = CameraSelection.Camera1;
            cam2ReplacementCalData.CameraBoardInfo.CameraBoard = new BoardInfo();
            cam2ReplacementCalData.CameraBoardInfo.CameraBoard.SerialNumber = camMfgInfo[CameraSelection.Camera2];

            cam3ReplacementCalData.CameraCalData = preCalData.CalibrationData.Camera3CalData;
            cam3ReplacementCalData.CameraBoardInfo = new CameraBoardInfo();
            cam3ReplacementCalData.CameraBoardInfo.CameraSelection = CameraSelection.Camera1;
            cam3ReplacementCalData.CameraBoardInfo.CameraBoard = new BoardInfo();
            cam3ReplacementCalData.CameraBoardInfo.CameraBoard.SerialNumber = camMfgInfo[CameraSelection.Camera3];

            cam4ReplacementCalData.CameraCalData = preCalData.CalibrationData.Camera4CalData;
            cam4ReplacementCalData.CameraBoardInfo = new CameraBoardInfo();
            cam4ReplacementCalData.CameraBoardInfo.CameraSelection = CameraSelection.Camera1;
            cam4ReplacementCalData.CameraBoardInfo.CameraBoard = new BoardInfo();
            cam4ReplacementCalData.CameraBoardInfo.CameraBoard.SerialNumber = camMfgInfo[CameraSelection.Camera4];
            #endregion

            // && stops at the first failure. If camera 2's save fails, cameras 3 and 4 are not
            // written, and the error box appears with camera 1's folder already on the drive.
            if (SaveReplacementCameraToPath(cam1ReplacementCalData, usbRootDirectoryPath, replacementCameraDateTimeString) &&
                SaveReplacementCameraToPath(cam2ReplacementCalData, usbRootDirectoryPath, replacementCameraDateTimeString) &&
                SaveReplacementCameraToPath(cam3ReplacementCalData, usbRootDirectoryPath, replacementCameraDateTimeString) &&
                SaveReplacementCameraToPath(cam4ReplacementCalData, usbRootDirectoryPath, replacementCameraDateTimeString))
            {
                MessageBox.Show("Saved Camera Replacement data to " + usbRootDirectoryPath, "Saved Successful", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                MessageBox.Show("Error saving Replacement Camera data to " + usbRootDirectoryPath + "\n\nSee log file for more info.", 
                    "ERROR", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Writes one camera's replacement data as JSON into its own folder under the chosen root.
        /// It returns false, and logs, on any exception. For a board serial "CB0042" and time
        /// string T, the file is "CB0042_T_ReplacementCameraPreCalData.json" inside folder
        /// "CB0042_T".
        /// </summary>
        private bool SaveReplacementCameraToPath(ReplacementCameraData replacementCameraData, string usbDriveFolderString,
            string replacementCameraDateTimeString)
        {
            var cameraSerialNumberDateTimeString = replacementCameraData.CameraBoardInfo.CameraBoard.SerialNumber +
                "_" + replacementCameraDateTimeString;
            var cameraFilenameString = cameraSerialNumberDateTimeString + "_ReplacementCameraPreCalData";
            // JSON File
            var preCalJsonFilePath = Path.Combine(usbDriveFolderString,
                cameraSerialNumberDateTimeString, cameraFilenameString + ".json");
            var cameraUsbDriveDataFolderPath = Path.Combine(usbDriveFolderString, cameraSerialNumberDateTimeString);

            try
            {
                if (!Directory.Exists(cameraUsbDriveDataFolderPath))
                {
                    Directory.CreateDirectory(cameraUsbDriveDataFolderPath);
                }
                // JsonFileHelper converts the protobuf message to JSON at the given path. Any
                // exception from it becomes a false result.
                JsonFileHelper.WriteProtobufToJsonFile(replacementCameraData, preCalJsonFilePath);
                return true;
            }
            catch (Exception e)
            {
                Log.Record(LineViewLogLevel.Error, LineViewLogCategory.Debug, "Replacement Camera Pre Calibration Flash Drive Save Failure: " + e.Message);
                return false;
            }
        }

        #endregion
        /// <summary>
        /// Hides both dialog views. Each setter also drives CalibrationEditorDialogOpen, so the
        /// dialog ends up closed.
        /// </summary>
        private void CloseResultsDialog()
        {
            CalibrationEditorResultsVisible = false;
            CalibrationEditorRawDataVisible = false;
        }
        #region Pre Calibration Wall and Floor Marker Command

        /// <summary>
        /// The new row gets the next 1-based label and a value of 0. With three rows, the new one
        /// is labeled "4". The tab is then marked as edited.
        /// </summary>
        private void AddWallMarker()
        {
            var wallMarkerIndex = PreCalibrationWallMarkers.Count + 1;
            PreCalibrationWallMarkers.Add(new WallMarker_Int(wallMarkerIndex.ToString(), 0));
            UpdatedPreDataGrid();
        }
        /// <summary>
        /// Removes the last row. With no rows, RemoveAt(-1) throws ArgumentOutOfRangeException.
        /// </summary>
        private void RemoveWallMarker()
        {
            PreCalibrationWallMarkers.RemoveAt(PreCalibrationWallMarkers.Count-1);
            UpdatedPreDataGrid();
        }

        /// <summary>
        /// Same as AddWallMarker, for the floor list.
        /// </summary>
        private void AddFloorMarker()
        {
            var floorMarkerIndex = PreCalibrationFloorMarkers.Count + 1;
            PreCalibrationFloorMarkers.Add(new FloorMarker_Int(floorMarkerIndex.ToString(), 0));
            UpdatedPreDataGrid();
        }
        /// <summary>
        /// Removes the last floor row. An empty list throws ArgumentOutOfRangeException.
        /// </summary>
        private void RemoveFloorMarker()
        {
            PreCalibrationFloorMarkers.RemoveAt(PreCalibrationFloorMarkers.Count - 1);
            UpdatedPreDataGrid();
        }
        #endregion
        #endregion

        #region Calibration comparator command bindings
        /// <summary>
        /// After a Yes, writes the cached hub copies of the system and pre-calibration back through
        /// both save paths. This re-stores them on the hub and creates PC and S3 backups. It relies
        /// on UpdateCalibrationComparatorTextBoxes having filled the cached copies first.
        /// </summary>
        private async void ComparatorTakeHubCalibration()
        {
            MessageBoxResult result = MessageBox.Show("Are you sure you'd like to use the Hub's calibration data?", "Confirm Hub Calibration",
                MessageBoxButton.YesNo, MessageBoxImage.Information);
            if (result.Equals(MessageBoxResult.Yes))
            {
                Log.Record(LineViewLogLevel.Debug, LineViewLogCategory.Debug, "CalibrationComparator - Confirmed taking hub calibration");

                // This local time only names the backup folders. The saved messages keep their own
                // CalibrationDate.
                var takeHubCalibrationDateTime = DateTime.Now;

                // The two saves run one after the other. The pre-calibration save starts even if
                // the system save's hub stage failed.
                var saveSystemCalibrationResult = await SaveSystemCalibrationToHubPcAws(HubComparatorSystemCalibrationData, takeHubCalibrationDateTime);
                var setPreCalibrationDataRequest = new SavePreCalibrationDataRequest { PreCalibrationData = HubComparatorPreCalibrationData };
                var savePreCalibrationResult = await SavePreCalibrationToHubPcAws(setPreCalibrationDataRequest, takeHubCalibrationDateTime);

                // A destination counts as successful only if both saves succeeded there. For
                // example, system hub true and pre-calibration hub false gives HubSaveSuccess
                // false.
                HubSaveSuccess = saveSystemCalibrationResult.HubSaveResult && savePreCalibrationResult.HubSaveResult;
                LocalSaveSuccess = saveSystemCalibrationResult.PcSaveResult && savePreCalibrationResult.PcSaveResult;
                AwsSaveSuccess = saveSystemCalibrationResult.AwsSaveResult && savePreCalibrationResult.AwsSaveResult;

                CalibrationEditorResultDialogLabel = "Calibration Comparator: Take Hub Calibration Results";
                CalibrationEditorResultsVisible = true;

                // Update and reload tcp connections
                _grpcService.UpdateCalibrationMismatch();
                // Moves the view to the system tab once the results dialog is open.
                ActionSetTabControlToSystemCalibration();
            }
            else if (result.Equals(MessageBoxResult.No))
            {
                Log.Record(LineViewLogLevel.Debug, LineViewLogCategory.Debug, "CalibrationComparator - Canceled taking hub calibration");
            }
        }
        /// <summary>
        /// The mirror of ComparatorTakeHubCalibration, using the cached PC backup copies. Those
        /// copies are filled only by UpdateCalibrationComparatorTextBoxes.
        /// </summary>
        private async void ComparatorTakePcCalibration()
        {
            MessageBoxResult result = MessageBox.Show("Are you sure you'd like to use the PC's backup calibration data?", "Confirm PC Calibration",
                MessageBoxButton.YesNo, MessageBoxImage.Information);
            if (result.Equals(MessageBoxResult.Yes))
            {
                Log.Record(LineViewLogLevel.Debug, LineViewLogCategory.Debug, "CalibrationComparator - Confirmed taking PC calibration");

                var takePcCalibrationDateTime = DateTime.Now;

                // The PC backup data is pushed to the hub and backed up again, in the same
                // sequence as the hub-side command.
                var saveSystemCalibrationResult = await SaveSystemCalibrationToHubPcAws(PcComparatorSystemCalibrationData, takePcCalibrationDateTime);
                var setPreCalibrationDataRequest = new SavePreCalibrationDataRequest { PreCalibrationData = PcComparatorPreCalibrationData };
                var savePreCalibrationResult = await SavePreCalibrationToHubPcAws(setPreCalibrationDataRequest, takePcCalibrationDateTime);

                // Each flag is set only when both the system and the pre-calibration save reached
                // that destination.
                HubSaveSuccess = saveSystemCalibrationResult.HubSaveResult && savePreCalibrationResult.HubSaveResult;
                LocalSaveSuccess = saveSystemCalibrationResult.PcSaveResult && savePreCalibrationResult.PcSaveResult;
                AwsSaveSuccess = saveSystemCalibrationResult.AwsSaveResult && savePreCalibrationResult.AwsSaveResult;

                CalibrationEditorResultDialogLabel = "Calibration Comparator: Take PC Calibration Results";
                CalibrationEditorResultsVisible = true;

                // Update and reload tcp connections
                _grpcService.UpdateCalibrationMismatch();
                ActionSetTabControlToSystemCalibration();
            }
            else if (result.Equals(MessageBoxResult.No))
            {
                Log.Record(LineViewLogLevel.Debug, LineViewLogCategory.Debug, "CalibrationComparator - Canceled taking hub calibration");
            }
        }

        #endregion
        #endregion


        #region Helper Method(s)

        /// <summary>
        /// Runs on a thread-pool thread. It disables the buttons, waits one second and re-enables
        /// them, so the page shows a visible pause after each load.
        /// </summary>
        private void workerUploadFeedback_DoWork(object sender, DoWorkEventArgs e)
        {
            // Toggle buttons off and on to force visible refresh
            ButtonsEnabled = false;
            System.Threading.Thread.Sleep(1000);
            ButtonsEnabled = true;
        }
        /// <summary>
        /// Clears the collection and refills it from the protobuf curve, with zero-based row
        /// indices. A curve with points (100, a) and (250, b) becomes rows 0 and 1. FPixel is cast
        /// to int, and the angle is copied unchanged.
        /// </summary>
        private void UpdateCalCurveFromCalibrationData(ref ObservableCollection<CalPoint> calPoints, Google.Protobuf.Collections.RepeatedField<CalCurvePoint> cameraCurveFromCalibration)
        {
            calPoints.Clear();
            var n = 0;
            foreach (var calCurvePoint in cameraCurveFromCalibration)
            {
                CalPoint cp = new CalPoint(n++, (int)calCurvePoint.FPixel, calCurvePoint.FAngle);
                calPoints.Add(cp);
            }
        }
        /// <summary>
        /// Writes grid rows into the matching camera's CameraCalData inside calibrationData. The
        /// row index is dropped, pixels are cast to uint, and NumCameraCurvePoints is set to the
        /// row count. That camera's CameraCalData must already exist.
        /// </summary>
        private void UpdateCalibrationDataFromCalCurve(ref CalibrationData calibrationData,
            ObservableCollection<CalPoint> calPoints, CameraSelection camSelection)
        {
            // The initial instance is replaced by the switch. The switch takes a reference to the
            // message's own CameraCalData, so the edits below land inside calibrationData.
            CameraCalData tempCameraCalData = new CameraCalData();
            switch (camSelection)
            {
                case (CameraSelection.Camera1):
                    tempCameraCalData = calibrationData.Camera1CalData;
                    break;
                case (CameraSelection.Camera2):
                    tempCameraCalData = calibrationData.Camera2CalData;
                    break;
                case (CameraSelection.Camera3):
                    tempCameraCalData = calibrationData.Camera3CalData;
                    break;
                case (CameraSelection.Camera4):
                    tempCameraCalData = calibrationData.Camera4CalData;
                    break;
                default:
                    // Any value other than the four cameras throws before anything is written.
                    throw new Exception("Bad Parameter to UpdateCalibratioNDataFromCalCurve");
            }

            // Replaces rather than merges, so rows deleted in the grid disappear from the saved
            // curve.
            tempCameraCalData.CameraCurve.Clear();
            foreach (var cp in calPoints)
            {
                var tempCp = new CalCurvePoint();
                tempCp.FAngle = cp.Angle;
                tempCp.FPixel = (uint)cp.Pixel;
                tempCameraCalData.CameraCurve.Add(tempCp);
            }
            // With five rows, the count is 5, matching the points just added.
            tempCameraCalData.NumCameraCurvePoints = (uint)calPoints.Count;
        }


        /// <summary>
        /// Fetches the PC backup and hub copies of both calibrations, caches them for the take
        /// commands, and renders each as JSON. When both sides are valid and have the same number
        /// of lines, differing lines are marked on both panes. Any exception is logged at Debug
        /// level and leaves the panes as they were.
        /// </summary>
        private void UpdateCalibrationComparatorTextBoxes()
        {
            try
            {
                var pcCalDataText = "";
                var hubCalDataText = "";
                string COMPARATOR_SEPERATOR_LINE = " <-------------------------------";
                // Default values are included, so both sides list the same fields and their lines
                // can be compared by position.
                var protobufJsonFormatter = new JsonFormatter(new JsonFormatter.Settings(true));


                // Excluding the timestamps, have the system AND pre cals been successfully gotten from the pc and hub
                var pcCalFoundAndValid = false;
                var hubCalFoundAndValid = false;
                #region PC CAL
                {
                    // These backup copies are cached even if invalid, which is why the take
                    // commands depend on this refresh.
                    PcComparatorSystemCalibrationData = _grpcService.HubInterface.GetPcBackupSystemCalibration();
                    var pcSystemCalDataValid = G3LS_Plugin.Gen3LineScanPlugin.IsSystemCalibrationValid(PcComparatorSystemCalibrationData);
                    PcComparatorPreCalibrationData = _grpcService.HubInterface.GetPcBackupPreCalibration();
                    var pcPreCalDataValid = G3LS_Plugin.Gen3LineScanPlugin.IsPreCalibrationValid(PcComparatorPreCalibrationData);

                    // Nested block so the same local names can be reused in the hub block below
                    if (!(pcSystemCalDataValid && pcPreCalDataValid))
                    {
                        // A side is shown as found only when both its system and pre-calibration
                        // data pass validation.
                        ComparatorPcCalDateString = "";
                        PcCalibrationText = PC_CALIBRATION_NOT_FOUND;
                    }
                    else
                    {
                        // Uses the same UTC-to-local conversion and format as the tab timestamps.
                        var tempDate = PcComparatorSystemCalibrationData.CalibrationDate.ToDateTime();
                        tempDate = tempDate.ToLocalTime();
                        ComparatorPcCalDateString = tempDate.ToString("MMM d yyyy h:mm:ss tt ") + TimeZone.CurrentTimeZone.StandardName;
                        // The Newtonsoft round trip re-indents the protobuf JSON with one field
                        // per line. That layout is what the line-by-line diff below relies on.
                        var sysCalJson = JsonConvert.SerializeObject(JsonConvert.DeserializeObject(protobufJsonFormatter.Format(PcComparatorSystemCalibrationData)), Newtonsoft.Json.Formatting.Indented);
                        var preCalJson = JsonConvert.SerializeObject(JsonConvert.DeserializeObject(protobufJsonFormatter.Format(PcComparatorPreCalibrationData)), Newtonsoft.Json.Formatting.Indented);
                        // The headers end in "\r\n", but the join uses "\n\n". The split below
                        // keeps that gap inside a single line.
                        pcCalDataText = "System Calibration:\r\n" + sysCalJson + "\n\nPre Calibration Data:\r\n" + preCalJson;
                        pcCalFoundAndValid = true;
                    }
                }
                #endregion
                #region HUB CAL
                {
                    // The hub copies are fetched the same way as in the editor tabs and cached for
                    // ComparatorTakeHubCalibration.
                    HubComparatorSystemCalibrationData = _grpcService.HubInterface.GetSystemCalibration(new GetSystemCalibrationRequest()).CalibrationData;
                    var validHubCal = G3LS_Plugin.Gen3LineScanPlugin.IsSystemCalibrationValid(HubComparatorSystemCalibrationData);
                    HubComparatorPreCalibrationData = _grpcService.HubInterface.RetrievePreCalibrationData(new RetrievePreCalibrationDataRequest()).PreCalibrationData;
                    var validHubPreCal = G3LS_Plugin.Gen3LineScanPlugin.IsPreCalibrationValid(HubComparatorPreCalibrationData);
                    // Nested block so the same local names can be reused from the PC block above
                    if (!(validHubCal && validHubPreCal))
                    {
                        // Clears the date and shows the placeholder, so a stale hub view is not
                        // left on screen.
                        ComparatorHubCalDateString = "";
                        HubCalibrationText = HUB_CALIBRATION_NOT_FOUND;
                    }
                    else
                    {
                        var tempDate = HubComparatorSystemCalibrationData.CalibrationDate.ToDateTime();
                        tempDate = tempDate.ToLocalTime();
                        ComparatorHubCalDateString = tempDate.ToString("MMM d yyyy h:mm:ss tt ") + TimeZone.CurrentTimeZone.StandardName;
                        var sysCalJson = JsonConvert.SerializeObject(JsonConvert.DeserializeObject(protobufJsonFormatter.Format(HubComparatorSystemCalibrationData)), Newtonsoft.Json.Formatting.Indented);
                        var preCalJson = JsonConvert.SerializeObject(JsonConvert.DeserializeObject(protobufJsonFormatter.Format(HubComparatorPreCalibrationData)), Newtonsoft.Json.Formatting.Indented);
                        hubCalDataText = "System Calibration:\r\n" + sysCalJson + "\n\nPre Calibration Data:\r\n" + preCalJson;
                        hubCalFoundAndValid = true;
                    }
                }
                #endregion
                // Diff markers are added only when both sides have valid data.
                if (hubCalFoundAndValid && pcCalFoundAndValid)// Not found catches
                {
                    List<string> pcCalDataTextLines = pcCalDataText.Split(new string[] { "\r\n" }, StringSplitOptions.None).ToList();
                    List<string> hubCalDataTextLines = hubCalDataText.Split(new string[] { "\r\n" }, StringSplitOptions.None).ToList();
                    String resultPc = "";
                    String resultHub = "";

                    // A different line count means the texts cannot be compared by position. Both
                    // are shown as they are, without markers.
                    if (pcCalDataTextLines.Count != hubCalDataTextLines.Count) //No successful calibration catch
                    {
                        PcCalibrationText = pcCalDataText;
                        HubCalibrationText = hubCalDataText;
                    }
                    else
                    {

                        int i = 0;
                        foreach (var s in pcCalDataTextLines)
                        {
                            if (s.Equals(hubCalDataTextLines[i]))
                            {
                                resultPc += s + "\r\n";
                                resultHub += s + "\r\n";
                            }
                            else
                            {
                                resultPc += s + COMPARATOR_SEPERATOR_LINE + "\r\n";
                                resultHub += hubCalDataTextLines[i] + COMPARATOR_SEPERATOR_LINE + "\r\n";
                            }
                            i++;
                        }
                        PcCalibrationText = resultPc;
                        HubCalibrationText = resultHub;
                    }
                }
                else if (hubCalFoundAndValid)
                {
                    HubCalibrationText = hubCalDataText;
                }
                else if (pcCalFoundAndValid)
                {
                    PcCalibrationText = pcCalDataText;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged at Debug level only, and both panes keep whatever was already
                // assigned.
                Log.Record(LineViewLogLevel.Debug, LineViewLogCategory.Debug, "Error displaying calibration comparator text: " + ex.Message);
            }
        }
        #endregion

        #region Navigation Aware

        /// <summary>
        /// Each time the page is shown, it opens either the comparator or the system tab, depending
        /// on the gRPC service's mismatch flag. The comparator is refreshed first, so its text and
        /// cached copies are current before the tab appears.
        /// </summary>
        void INavigationAware.OnNavigatedTo(NavigationContext navigationContext)
        {
            Log.Record(LineViewLogLevel.Debug, LineViewLogCategory.Debug, "Navigated to Calibration Editor");
            if (_grpcService.CalibrationMismatch)
            {
                UpdateCalibrationComparatorTextBoxes();
                ActionSetTabControlToCalibrationComparator();
            }
            else
            {
                ActionSetTabControlToSystemCalibration();
            }

        }

        /// <summary>
        /// Returning true makes Prism reuse this existing instance for every navigation to the
        /// page.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Only logs. Edited values and states stay as they are for the next visit.
        /// </summary>
        void INavigationAware.OnNavigatedFrom(NavigationContext navigationContext)
        {
            Log.Record(LineViewLogLevel.Debug, LineViewLogCategory.Debug, "Navigated from Calibration Editor");
        }
        #endregion
    }
}
