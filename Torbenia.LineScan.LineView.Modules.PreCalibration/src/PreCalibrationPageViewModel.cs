using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

using Torbenia.G3Ls;

using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;

using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Google.Protobuf.WellKnownTypes;
using Torbenia.LineScan.LineView.Modules.PreCalibration.Properties;
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.Events;
using IniParser;
using IniParser.Model;
using IniParser.Parser;
using Torbenia.LineScan.LineView.Core.Services;
using static Torbenia.LineScan.LineView.Core.Log;

namespace Torbenia.LineScan.LineView.Modules.PreCalibration
{
    /// <summary>
    /// View model behind the page. As a Prism BindableBase its SetProperty raises change
    /// notifications, INotifyDataErrorInfo carries serial-number validation, and INavigationAware
    /// sets the hub's tracking mode when the page is shown.
    /// </summary>
    class PreCalibrationPageViewModel : BindableBase, INotifyDataErrorInfo, INavigationAware
    {

        /// <summary>
        /// Every hub call in this class goes through this field: raw data, manufacturing info,
        /// pre-calibration save and retrieve, and tracking mode.
        /// </summary>
        private IG3lsHubGrpcClients _grpcService;
        /// <summary>
        /// Used for the S3 uploads at the end of both save flows and for the initial AwsConnected
        /// value.
        /// </summary>
        private AwsService _awsService;
        private IEventAggregator _eventAggregator;
        /// <summary>
        /// Review bit mask. Selecting cameras 1 to 4 sets bits 0 to 3, and each PerformPeakAnalysis
        /// pass sets bits 4 to 7. ReviewedAllCameras turns true only at 0xFF. Bits are only ever
        /// added with |=, so once the mask is full it stays full for this instance.
        /// </summary>
        private int _reviewCount = 0;

        /// <summary>
        /// Expected peak pixels for camera 1, in the order CalculateValues lays out markers: wall
        /// points, negative-x floor points, the intersection, then positive-x floor points.
        /// CheckCameraPeaksMatchExpected pairs these with detected peaks by index, allowing
        /// ExpectedCam1Tolerance either way. The other cameras use the matching fields below.
        /// </summary>
        List<int> ExpectedCam1FloorMarkerList;
        int ExpectedCam1Tolerance;
        List<int> ExpectedCam2FloorMarkerList;
        int ExpectedCam2Tolerance;
        List<int> ExpectedCam3FloorMarkerList;
        int ExpectedCam3Tolerance;
        List<int> ExpectedCam4FloorMarkerList;
        int ExpectedCam4Tolerance;

        /// <summary>
        /// S3 key prefix for replacement-camera uploads. The full folder is this name, a slash,
        /// then "&lt;camera serial&gt;_&lt;time&gt;".
        /// </summary>
        private static string REPLACEMENT_CAM_PRE_CALIBRATION_S3_FOLDER_NAME = "replacement-cam-pre-calibration";

        /// <summary>
        /// Target interval between processed raw-data frames. The constructor divides it by the hub
        /// poll rate to get LOOP_COUNT.
        /// </summary>
        private const int UPDATE_RATE_MS = 500;
        /// <summary>
        /// Number of raw-data events to let pass between processed ones. The constructor replaces
        /// the 6 with UPDATE_RATE_MS / RawDataPollRate.
        /// </summary>
        private int LOOP_COUNT = 6;
        /// <summary>
        /// Counter for the raw-data throttle. It is reset to 0 whenever a frame is let through.
        /// </summary>
        private int _rawDataLoopCount = 0;
        /// <summary>
        /// Folder under the machine-wide application data path. It holds PreCalibration.ini and the
        /// PreCalUploadBackup folder of saved runs.
        /// </summary>
        private string PreCalibrationFolderPath;
        private string PreCalibrationIniFilePath;
        private string ReplacementCameraCalFolderPath;
        /// <summary>
        /// Log written by the update client. It is deleted before each run so dispatcherTimer_Tick
        /// reads only this run's lines.
        /// </summary>
        private string _swuLogFile;
        /// <summary>
        /// The running update client. It stays null until RunSWU starts one, and the timer tick
        /// reads HasExited from it.
        /// </summary>
        private Process _swuProcess = null;
        /// <summary>
        /// One-second timer that updates SWUProgress while the client runs and then counts down the
        /// reboot. RunSWU uses its IsEnabled as the guard against starting twice.
        /// </summary>
        private DispatcherTimer _swuTimer;
        /// <summary>
        /// Seconds counted up while the client process is still running, shown as "Updating n".
        /// </summary>
        private int _swuCountUpdate;
        /// <summary>
        /// Seconds left in the countdown after the client exits. It starts at 90 and is shown as
        /// "Rebooting n".
        /// </summary>
        private int _swuCountReboot;

        private const string PRE_CAL_MODIFIED_INI_HEADR = "Pre_Calibration_Station_Info";

        /// <summary>
        /// Fixed values written into CameraSettings.VLO and HLO when saving. They are used in place
        /// of the ini-loaded VLO and HLO that CalculateValues uses for geometry.
        /// </summary>
        private const int G3LS_VLO = 416;
        private const int G3LS_HLO = 396;

        /// <summary>
        /// Calibration state for all four cameras: line samples, detected peaks, markers and
        /// calibration points. ProcessRawData, CalculateValues and PerformPeakAnalysis fill it, and
        /// the save flows read it.
        /// </summary>
        public G3LSCalibration G3lsCal;
        private string _hubSerial = "";

        /// <summary>
        /// System serial of the hub. It is filled from the hub's manufacturing info on connect or
        /// typed in the serial dialog, and each change revalidates every serial.
        /// </summary>
        public string HubSerial
        {
            get
            {
                return _hubSerial;
            }
            set
            {
                SetProperty(ref _hubSerial, value);
                UpdateSerialsAreValid();
            }
        }

        private bool _hubConnected = false;

        /// <summary>
        /// The setter also notifies HubConnectedAndSimSettingsParsed, because that property is
        /// derived from this one.
        /// </summary>
        public bool HubConnected
        {
            get
            {
                return _hubConnected;
            }
            set
            {
                SetProperty(ref _hubConnected, value);
                RaisePropertyChanged("HubConnectedAndSimSettingsParsed");
            }
        }

        private bool _awsConnected = false;

        /// <summary>
        /// The setter also notifies AwsNotConnected, its negation, so the view can bind either
        /// form.
        /// </summary>
        public bool AwsConnected
        {
            get
            {
                return _awsConnected;
            }
            set
            {
                SetProperty(ref _awsConnected, value);
                RaisePropertyChanged("AwsNotConnected");
            }
        }

        public bool AwsNotConnected
        {
            get
            {
                return !_awsConnected;
            }
        }

        /// <summary>
        /// True only while the hub is connected and the ini file parsed all the way through the
        /// expected peak lists. A parse failure or a zero marker count keeps it false.
        /// </summary>
        public bool HubConnectedAndSimSettingsParsed
        {
            get
            {
                return HubConnected && GotSimDimensionsAndMarkers;
            }
        }

        private bool _allSerialNumbersGathered = false;

        /// <summary>
        /// True while all four camera serials and the hub serial pass validation.
        /// UpdateSerialsAreValid recomputes it; RunPreCalibration opens the serial dialog while it
        /// is false.
        /// </summary>
        public bool AllSerialNumbersGathered
        {
            get
            {
                return _allSerialNumbersGathered;
            }
            set
            {
                SetProperty(ref _allSerialNumbersGathered, value);
            }
        }

        private bool _replacementSerialNumbersGathered = false;

        /// <summary>
        /// True while the replacement serial is valid. It gates RunSingleCameraPreCalibration the
        /// same way AllSerialNumbersGathered gates the full run.
        /// </summary>
        public bool ReplacementSerialNumbersGathered
        {
            get
            {
                return _replacementSerialNumbersGathered;
            }
            set
            {
                SetProperty(ref _replacementSerialNumbersGathered, value);
            }
        }

        private string _operatorNameIDTextBoxValue = "";
        /// <summary>
        /// Operator name or ID. It is written into both report files as typed, without validation.
        /// </summary>
        public string OperatorNameIDTextBoxValue
        {
            get
            {
                return _operatorNameIDTextBoxValue;
            }

            set
            {
                SetProperty(ref _operatorNameIDTextBoxValue, value);
            }
        }

        private bool _showPreCalibrationSaveResultDialog = false;
        public bool ShowPreCalibrationSaveResultDialog
        {
            get
            {
                return _showPreCalibrationSaveResultDialog;
            }

            set
            {
                SetProperty(ref _showPreCalibrationSaveResultDialog, value);
                RaisePropertyChanged("ShowEitherInputSerialDialog");
            }
        }


        private bool _showReplacementCameraPreCalibrationSaveResultDialog = false;

        public bool ShowReplacementCameraPreCalibrationSaveResultDialog
        {
            get
            {
                return _showReplacementCameraPreCalibrationSaveResultDialog;
            }

            set
            {
                SetProperty(ref _showReplacementCameraPreCalibrationSaveResultDialog, value);
                RaisePropertyChanged("ShowEitherInputSerialDialog");
            }
        }

        //Wall and floor markers will be added together to get a total number of markers that can be used throughout the app
        public int NumberOfWallMarkers;
        /// <summary>
        /// Floor marker count. It is loaded from Floor_Marker_Count, then overwritten by
        /// CalculateValues with the number of floor-plane points placed. That is two per nonzero
        /// distance plus one for the intersection, so 3 distances give 7.
        /// </summary>
        private int NumberOfFloorMarkers;

        /// <summary>
        /// Total marker points. After CalculateValues with 2 wall heights and 3 floor distances,
        /// all nonzero, this is 2 + 7 = 9, the same length as each expected peak list.
        /// </summary>
        private int NumberOfAllMarkers
        {
            get
            {
                return NumberOfWallMarkers + NumberOfFloorMarkers;
            }
        }

        public PlotModel _calPlotModel { get; private set; }
        public PlotController _calPlotController { get; private set; }

        private bool _cam1Selected = true;
        /// <summary>
        /// Camera 1 starts selected, but the setter does not run for this default. Bit 0 of
        /// _reviewCount is set only once Cam1Selected is assigned true, for example through
        /// CameraSelectionChanged.
        /// </summary>
        public bool Cam1Selected
        {
            get
            {
                return _cam1Selected;
            }
            set
            {
                SetProperty(ref _cam1Selected, value);
                if (_cam1Selected)
                {
                    // Records camera 1 as viewed. Deselecting leaves the bit set.
                    _reviewCount |= 0b0001;
                    ReviewedAllCameras = _reviewCount == 0xFF;
                }
                // Passing false redraws without re-reading the series points, because only
                // visibility changed.
                RefreshPlot(false);
            }
        }

        private bool _cam2Selected = false;
        public bool Cam2Selected
        {
            get
            {
                return _cam2Selected;
            }
            set
            {
                SetProperty(ref _cam2Selected, value);
                if (_cam2Selected)
                {
                    _reviewCount |= 0b0010;
                    ReviewedAllCameras = _reviewCount == 0xFF;
                }
                RefreshPlot(false);
            }
        }
        private bool _cam3Selected = false;
        public bool Cam3Selected
        {
            get
            {
                return _cam3Selected;
            }
            set
            {
                SetProperty(ref _cam3Selected, value);
                if (_cam3Selected)
                {
                    _reviewCount |= 0b0100;
                    ReviewedAllCameras = _reviewCount == 0xFF;
                }
                RefreshPlot(false);
            }
        }
        private bool _cam4Selected = false;
        public bool Cam4Selected
        {
            get
            {
                return _cam4Selected;
            }
            set
            {
                SetProperty(ref _cam4Selected, value);
                if (_cam4Selected)
                {
                    _reviewCount |= 0b1000;
                    ReviewedAllCameras = _reviewCount == 0xFF;
                }
                RefreshPlot(false);
            }
        }

        private bool _showAllCamerasSelected = false;
        /// <summary>
        /// Shows all four line and peak series together. It sets no review bit.
        /// </summary>
        public bool ShowAllCamerasSelected
        {
            get
            {
                return _showAllCamerasSelected;
            }
            set
            {
                SetProperty(ref _showAllCamerasSelected, value);
                RefreshPlot(false);
            }
        }

        /// <summary>
        /// Signal line for each camera, one point per pixel index with the sample as y.
        /// ProcessRawData fills it and RefreshPlot toggles its visibility.
        /// </summary>
        public LineSeries Cam1Line { get; private set; }
        public LineSeries Cam2Line { get; private set; }
        public LineSeries Cam3Line { get; private set; }
        public LineSeries Cam4Line { get; private set; }
        /// <summary>
        /// Peak series for each camera. PerformPeakAnalysis rebuilds it with one point per pixel up
        /// to the last detected peak, and it is drawn dotted.
        /// </summary>
        public LineSeries Cam1Peaks { get; private set; }
        public LineSeries Cam2Peaks { get; private set; }
        public LineSeries Cam3Peaks { get; private set; }
        public LineSeries Cam4Peaks { get; private set; }

        private bool _plot_detected_peaks = true;

        /// <summary>
        /// Decides whether peak series are shown next to the visible lines. RefreshPlot ANDs it
        /// into each peak series' visibility.
        /// </summary>
        public bool PlotDetectedPeaks
        {
            get
            {
                return _plot_detected_peaks;
            }

            set
            {
                SetProperty(ref _plot_detected_peaks, value);
                RefreshPlot(false);
            }
        }

        private bool _reviewed_all_cameras = false;
        /// <summary>
        /// Recomputed from _reviewCount in the camera setters and at the end of
        /// PerformPeakAnalysis.
        /// </summary>
        public bool ReviewedAllCameras
        {
            get
            {
                return _reviewed_all_cameras;
            }
            set
            {
                SetProperty(ref _reviewed_all_cameras, value);
            }
        }

        private bool _looping = false;
        /// <summary>
        /// Switching looping on or off is announced through ModuleLoopingRequestEvent. While it is
        /// on, the throttled raw-data subscription keeps reprocessing frames.
        /// </summary>
        public bool Looping
        {
            get
            {
                return _looping;
            }
            set
            {
                SetProperty(ref _looping, value);
                // Published on every set, both on and off, tagged as the pre-calibration module's
                // request.
                _eventAggregator.GetEvent<ModuleLoopingRequestEvent>().Publish(new Tuple<G3lsHubGrpcClientService.ModuleRequestToLoop, bool>(G3lsHubGrpcClientService.ModuleRequestToLoop.MODULE_PRE_CALIBRATION, value));
                if (_looping)
                {
                    // Runs one cycle at once so the plot updates without waiting for the throttled
                    // event. UpdateMarkerValues must come before PerformPeakAnalysis, because it
                    // resets every calibration point's pixel to 0 and would otherwise wipe the
                    // detected pixels.
                    var g3lsRawData = GetRawData();
                    ProcessRawData(g3lsRawData);
                    UpdateMarkerValues();
                    PerformPeakAnalysis();
                    ShowSavedSuccess = false;
                    ShowSavedFailed = false;
                }
            }
        }

        private bool gotSimDimensionsAndMarkers = false;
        /// <summary>
        /// Set only at the very end of LoadSimDimensionsAndMarkerLocationsFromIni, after the four
        /// expected peak lists are read.
        /// </summary>
        public bool GotSimDimensionsAndMarkers
        {
            get
            {
                return gotSimDimensionsAndMarkers;
            }
            set
            {
                SetProperty(ref gotSimDimensionsAndMarkers, value);
            }
        }

        private int _simulator_height = 0;
        /// <summary>
        /// Simulator height from Sim_Settings. CalculateValues places every camera at
        /// SimulatorHeight - VLO, and the save writes this value as Plane1 height.
        /// </summary>
        public int SimulatorHeight
        {
            get
            {
                return _simulator_height;
            }
            set
            {
                SetProperty(ref _simulator_height, value);
            }
        }

        private int _simulator_width = 0;
        /// <summary>
        /// Simulator width. Cameras sit at plus or minus (SimulatorWidth / 2 - HLO) and wall
        /// markers at plus or minus SimulatorWidth / 2, both using integer division.
        /// </summary>
        public int SimulatorWidth
        {
            get
            {
                return _simulator_width;
            }
            set
            {
                SetProperty(ref _simulator_width, value);
            }
        }

        private int _image_height = 0;
        /// <summary>
        /// Image size from the ini, saved as Plane3 height and width.
        /// </summary>
        public int ImageHeight
        {
            get
            {
                return _image_height;
            }
            set
            {
                SetProperty(ref _image_height, value);
            }
        }

        private int _image_width = 0;
        public int ImageWidth
        {
            get
            {
                return _image_width;
            }
            set
            {
                SetProperty(ref _image_width, value);
            }
        }
        private int _p1p2_distance = 0;
        /// <summary>
        /// Plane distances from the ini, copied unchanged into DistancesSettings on save.
        /// </summary>
        public int P1P2Distance
        {
            get
            {
                return _p1p2_distance;
            }
            set
            {
                SetProperty(ref _p1p2_distance, value);
            }
        }
        private int _p2p3_distance = 0;
        public int P2P3Distance
        {
            get
            {
                return _p2p3_distance;
            }
            set
            {
                SetProperty(ref _p2p3_distance, value);
            }
        }
        private int _vlo = 0;
        /// <summary>
        /// Vertical offset from the ini. It feeds only the geometry in CalculateValues; the saved
        /// CameraSettings.VLO comes from G3LS_VLO.
        /// </summary>
        public int VLO
        {
            get
            {
                return _vlo;
            }
            set
            {
                SetProperty(ref _vlo, value);
            }
        }
        private int _hlo = 0;
        /// <summary>
        /// Horizontal offset from the ini, used the same way as VLO: geometry only, with G3LS_HLO
        /// saved instead.
        /// </summary>
        public int HLO
        {
            get
            {
                return _hlo;
            }
            set
            {
                SetProperty(ref _hlo, value);
            }
        }

        private int _c1StartPixel = 0;
        /// <summary>
        /// Pixel window bounds per camera, from the Start_Stop_Pixels section. They are written
        /// into CameraSettings on save and listed by ShowPreCalDialog.
        /// </summary>
        public int C1StartPixel
        {
            get
            {
                return _c1StartPixel;
            }
            set
            {
                SetProperty(ref _c1StartPixel, value);
            }
        }
        private int _c1StopPixel = 0;
        public int C1StopPixel
        {
            get
            {
                return _c1StopPixel;
            }
            set
            {
                SetProperty(ref _c1StopPixel, value);
            }
        }
        private int _c2StartPixel = 0;
        public int C2StartPixel
        {
            get
            {
                return _c2StartPixel;
            }
            set
            {
                SetProperty(ref _c2StartPixel, value);
            }
        }
        private int _c2StopPixel = 0;
        public int C2StopPixel
        {
            get
            {
                return _c2StopPixel;
            }
            set
            {
                SetProperty(ref _c2StopPixel, value);
            }
        }
        private int _c3StartPixel = 0;
        public int C3StartPixel
        {
            get
            {
                return _c3StartPixel;
            }
            set
            {
                SetProperty(ref _c3StartPixel, value);
            }
        }
        private int _c3StopPixel = 0;
        public int C3StopPixel
        {
            get
            {
                return _c3StopPixel;
            }
            set
            {
                SetProperty(ref _c3StopPixel, value);
            }
        }
        private int _c4StartPixel = 0;
        public int C4StartPixel
        {
            get
            {
                return _c4StartPixel;
            }
            set
            {
                SetProperty(ref _c4StartPixel, value);
            }
        }
        private int _c4StopPixel = 0;
        public int C4StopPixel
        {
            get
            {
                return _c4StopPixel;
            }
            set
            {
                SetProperty(ref _c4StopPixel, value);
            }
        }
        private int _threshold = 0;
        public int Threshold
        {
            get
            {
                return _threshold;
            }
            set
            {
                SetProperty(ref _threshold, value);
            }
        }
        private int _minPixelLength = 0;
        /// <summary>
        /// Saved as CameraSettings.TriggerThreshold.
        /// </summary>
        public int MinPixelLength
        {
            get
            {
                return _minPixelLength;
            }
            set
            {
                SetProperty(ref _minPixelLength, value);
            }
        }
        private int _planeTimeoutMs = 0;
        /// <summary>
        /// Plane and event timeouts and CameraSyncTicks are copied into TimeoutSettings when
        /// saving.
        /// </summary>
        public int PlaneTimeoutMs
        {
            get
            {
                return _planeTimeoutMs;
            }
            set
            {
                SetProperty(ref _planeTimeoutMs, value);
            }
        }
        private int _eventTimeoutMs = 0;
        public int EventTimeoutMs
        {
            get
            {
                return _eventTimeoutMs;
            }
            set
            {
                SetProperty(ref _eventTimeoutMs, value);
            }
        }
        private int _puttTimeoutMs = 0;
        public int PuttTimeoutMs
        {
            get
            {
                return _puttTimeoutMs;
            }
            set
            {
                SetProperty(ref _puttTimeoutMs, value);
            }
        }
        private int _cameraSyncTicks = 0;
        public int CameraSyncTicks
        {
            get
            {
                return _cameraSyncTicks;
            }
            set
            {
                SetProperty(ref _cameraSyncTicks, value);
            }
        }

        public bool _showDebugInfo = false;

        /// <summary>
        /// The setter also raises HideDebugInfo, which is its negation.
        /// </summary>
        public bool ShowDebugInfo
        {
            get
            {
                return _showDebugInfo;
            }
            set
            {
                SetProperty(ref _showDebugInfo, value);
                RaisePropertyChanged("HideDebugInfo");
            }
        }

        public bool HideDebugInfo
        {
            get
            {
                return !_showDebugInfo;
            }
        }

        private bool _showInputSerialDialog = false;

        /// <summary>
        /// Flag for the four-camera serial dialog. It raises ShowEitherInputSerialDialog, which ORs
        /// all four dialog flags.
        /// </summary>
        public bool ShowInputSerialDialog
        {
            get
            {
                return _showInputSerialDialog;
            }
            set
            {
                SetProperty(ref _showInputSerialDialog, value);
                RaisePropertyChanged("ShowEitherInputSerialDialog");
            }
        }

        private bool _hasPreCalibrationRan = false;

        /// <summary>
        /// Set after a full run. It is cleared on hub disconnect and after each save attempt that
        /// passes the peak checks.
        /// </summary>
        public bool HasPreCalibrationRan
        {
            get
            {
                return _hasPreCalibrationRan;
            }
            set
            {
                SetProperty(ref _hasPreCalibrationRan, value);
            }
        }

        public bool _showSavedSuccess = false;

        public bool ShowSavedSuccess
        {
            get
            {
                return _showSavedSuccess;
            }
            set
            {
                SetProperty(ref _showSavedSuccess, value);
            }
        }
        public bool _showSavedFailed = false;

        public bool ShowSavedFailed
        {
            get
            {
                return _showSavedFailed;
            }
            set
            {
                SetProperty(ref _showSavedFailed, value);
            }
        }

        private string _swuProgress = "Update Hub FW";
        /// <summary>
        /// Text of the update button. The timer tick rewrites it every second and puts this default
        /// back at the end.
        /// </summary>
        public string SWUProgress
        {
            get
            {
                return _swuProgress;
            }
            set
            {
                SetProperty(ref _swuProgress, value);
            }
        }

        private bool _swuUpdateNotInProgress = true;
        /// <summary>
        /// False from a successful client start until the reboot countdown ends, so the view can
        /// disable the update command.
        /// </summary>
        public bool SwuUpdateNotInProgress
        {
            get
            {
                return _swuUpdateNotInProgress;
            }
            set
            {
                SetProperty(ref _swuUpdateNotInProgress, value);
            }
        }

        private bool _showSingleCameraInputSerialDialog = false;

        public bool ShowSingleCameraInputSerialDialog
        {
            get
            {
                return _showSingleCameraInputSerialDialog;
            }
            set
            {
                SetProperty(ref _showSingleCameraInputSerialDialog, value);
                RaisePropertyChanged("ShowEitherInputSerialDialog");
            }
        }

        private bool _hasSingleCameraPreCalibrationRan = false;

        public bool HasSingleCameraPreCalibrationRan
        {
            get
            {
                return _hasSingleCameraPreCalibrationRan;
            }
            set
            {
                SetProperty(ref _hasSingleCameraPreCalibrationRan, value);
                RaisePropertyChanged("ShowEitherInputSerialDialog");
            }
        }


        public bool _showSingleCameraSavedSuccess = false;

        public bool ShowSingleCameraSavedSuccess
        {
            get
            {
                return _showSingleCameraSavedSuccess;
            }
            set
            {
                SetProperty(ref _showSingleCameraSavedSuccess, value);
                RaisePropertyChanged("ShowEitherInputSerialDialog");
            }
        }

        private bool _localSaveSuccess = false;

        /// <summary>
        /// Save step flags for the results dialog. Each setter also raises its negated twin so the
        /// view can bind either form.
        /// </summary>
        public bool LocalSaveSuccess
        {
            get
            {
                return _localSaveSuccess;
            }
            set
            {
                SetProperty(ref _localSaveSuccess, value);
                RaisePropertyChanged("LocalSaveFail");
            }
        }

        public bool LocalSaveFail
        {
            get
            {
                return !_localSaveSuccess;
            }
        }
        private bool _hubSaveSuccess = false;

        public bool HubSaveSuccess
        {
            get
            {
                return _hubSaveSuccess;
            }
            set
            {
                SetProperty(ref _hubSaveSuccess, value);
                RaisePropertyChanged("HubSaveFail");
            }
        }

        public bool HubSaveFail
        {
            get
            {
                return !_hubSaveSuccess;
            }
        }
        private bool _awsSaveSuccess = false;

        public bool AwsSaveSuccess
        {
            get
            {
                return _awsSaveSuccess;
            }
            set
            {
                SetProperty(ref _awsSaveSuccess, value);
                RaisePropertyChanged("AwsSaveFail");
            }
        }

        public bool AwsSaveFail
        {
            get
            {
                return !_awsSaveSuccess;
            }
        }

        /// <summary>
        /// Outcome of a save step that may be skipped. Only the flash drive copy uses it.
        /// </summary>
        private enum PreCalTestStepResult
        {
            TEST_FAILED,
            TEST_PASSED,
            TEST_SKIPPED,
        }

        private PreCalTestStepResult _flashDriveStepResult = PreCalTestStepResult.TEST_FAILED;

        /// <summary>
        /// One enum backs three booleans, so the setter raises all three.
        /// </summary>
        private PreCalTestStepResult FlashDriveStepResult
        {
            get
            {
                return _flashDriveStepResult;
            }
            set
            {
                SetProperty(ref _flashDriveStepResult, value);
                RaisePropertyChanged("FlashDriveSaveSuccess");
                RaisePropertyChanged("FlashDriveSaveFail");
                RaisePropertyChanged("FlashDriveSaveSkipped");
            }
        }

        public bool FlashDriveSaveSuccess
        {
            get
            {
                return _flashDriveStepResult == PreCalTestStepResult.TEST_PASSED;
            }
        }

        public bool FlashDriveSaveFail
        {
            get
            {
                return _flashDriveStepResult == PreCalTestStepResult.TEST_FAILED;
            }
        }

        public bool FlashDriveSaveSkipped
        {
            get
            {
                return _flashDriveStepResult == PreCalTestStepResult.TEST_SKIPPED;
            }
        }

        public bool _showSingleCameraSavedFailed = false;

        public bool ShowSingleCameraSavedFailed
        {
            get
            {
                return _showSingleCameraSavedFailed;
            }
            set
            {
                SetProperty(ref _showSingleCameraSavedFailed, value);
            }
        }

        /// <summary>
        /// True while either serial entry dialog or either save result dialog is open.
        /// </summary>
        public bool ShowEitherInputSerialDialog
        {
            get
            {
                return ShowInputSerialDialog || ShowSingleCameraInputSerialDialog || ShowPreCalibrationSaveResultDialog || ShowReplacementCameraPreCalibrationSaveResultDialog;
            }
        }

        private bool _standardSelected = true;

        /// <summary>
        /// Choosing this mode resets the plot to camera 1 through CameraSelectionChanged;
        /// SingleCameraReplacementSelected below does the same.
        /// </summary>
        public bool StandardSelected
        {
            get
            {
                return _standardSelected;
            }
            set
            {
                SetProperty(ref _standardSelected, value);
                if (_standardSelected)
                {
                    CameraSelectionChanged(CameraSelection.Camera1);
                }
            }
        }

        private bool _singleCameraReplacementSelected = false;

        public bool SingleCameraReplacementSelected
        {
            get
            {
                return _singleCameraReplacementSelected;
            }
            set
            {
                SetProperty(ref _singleCameraReplacementSelected, value);
                if (_singleCameraReplacementSelected)
                {
                    CameraSelectionChanged(CameraSelection.Camera1);
                }
            }
        }

        private string _cam1Serial = "";
        private string _cam2Serial = "";
        private string _cam3Serial = "";
        private string _cam4Serial = "";
        private string _replacementCameraSerial = "";
        private string _usbDriveFolderString = "";
        public string Cam1Serial
        {
            get
            {
                return _cam1Serial;
            }
            set
            {
                SetProperty(ref _cam1Serial, value);
                UpdateSerialsAreValid();
            }
        }

        public string Cam2Serial
        {
            get
            {
                return _cam2Serial;
            }
            set
            {
                SetProperty(ref _cam2Serial, value);
                UpdateSerialsAreValid();
            }
        }

        public string Cam3Serial
        {
            get
            {
                return _cam3Serial;
            }
            set
            {
                SetProperty(ref _cam3Serial, value);
                UpdateSerialsAreValid();
            }
        }

        public string Cam4Serial
        {
            get
            {
                return _cam4Serial;
            }
            set
            {
                SetProperty(ref _cam4Serial, value);
                UpdateSerialsAreValid();
            }
        }

        /// <summary>
        /// Serial of the single camera being replaced. It is validated on each change and cleared
        /// after each replacement save that reaches its end.
        /// </summary>
        public string ReplacementCameraSerial
        {
            get
            {
                return _replacementCameraSerial;
            }
            set
            {
                SetProperty(ref _replacementCameraSerial, value);
                UpdateSerialsAreValid();
            }
        }

        /// <summary>
        /// Destination folder for the replacement USB copy. An empty value makes that step report
        /// skipped.
        /// </summary>
        public string UsbDriveFolderString
        {
            get
            {
                return _usbDriveFolderString;
            }
            set
            {
                SetProperty(ref _usbDriveFolderString, value);
                RaisePropertyChanged("UsbDriveFolderSet");
                UpdateSerialsAreValid();
            }
        }

        public bool UsbDriveFolderSet
        {
            get
            {
                return !string.IsNullOrEmpty(UsbDriveFolderString);
            }
        }

        /// <summary>
        /// Recomputes both gating flags from scratch. A full run needs all four camera serials and
        /// the hub serial valid; a replacement run needs only the replacement serial. Each check
        /// also updates the error entry for its property.
        /// </summary>
        private void UpdateSerialsAreValid()
        {
            bool cam1Valid = ValidateSerialNumber(Cam1Serial, "Cam1Serial");
            bool cam2Valid = ValidateSerialNumber(Cam2Serial, "Cam2Serial");
            bool cam3Valid = ValidateSerialNumber(Cam3Serial, "Cam3Serial");
            bool cam4Valid = ValidateSerialNumber(Cam4Serial, "Cam4Serial");
            bool replacementCameraValid = ValidateSerialNumber(ReplacementCameraSerial, "ReplacementCameraSerial");
            bool hubValid = ValidateSerialNumber(HubSerial, "HubSerial");
            // This check only sets or clears the UsbDriveFolderString error. Its result gates
            // neither flag, but the entry counts toward HasErrors while no folder is chosen.
            bool usbDriveValid = ValidateFolderEmpty(UsbDriveFolderString, "UsbDriveFolderString");
            AllSerialNumbersGathered = cam1Valid && cam2Valid && cam3Valid && cam4Valid && hubValid;
            ReplacementSerialNumbersGathered = replacementCameraValid;
        }

        /// <summary>
        /// Checks one serial and records the result under serialNumKey in _validationErrors,
        /// raising ErrorsChanged so bound fields redraw. Example: "123456789012" passes, while
        /// "12345678901" (11 digits) and "12345678901A" fail.
        /// </summary>
        private bool ValidateSerialNumber(string serialNumber, string serialNumKey)
        {
            // Any earlier entry is removed first, so the key ends up present only when this call
            // finds the value invalid.
            _validationErrors.Remove(serialNumKey);
            RaiseErrorsChanged(serialNumKey);
            string serialNumberPattern = "^\\d{12}$"; // Matches exactly 12 digits
            bool valid;
            try
            {
                // A null serial makes Regex.IsMatch throw ArgumentNullException, which the catch
                // turns into invalid. IgnoreCase has no effect on a pattern made only of digits.
                valid = Regex.IsMatch(serialNumber, serialNumberPattern, RegexOptions.IgnoreCase);
            }
            catch (Exception)
            {
                valid = false;
            }

            if (!valid)
            {
                // The error list holds a single empty message. The binding sees an error on the
                // field but gets no text to display.
                ICollection<string> errorMsgList = new List<string>();
                errorMsgList.Add("");
                _validationErrors[serialNumKey] = errorMsgList;
                RaiseErrorsChanged(serialNumKey);
            }
            else
            {
                if (_validationErrors.ContainsKey(serialNumKey))
                {
                    _validationErrors.Remove(serialNumKey);
                    RaiseErrorsChanged(serialNumKey);
                }
            }

            return valid;
        }

        /// <summary>
        /// Same bookkeeping as ValidateSerialNumber. A folder string counts as valid whenever it is
        /// neither null nor empty; whether the folder exists is not checked.
        /// </summary>
        private bool ValidateFolderEmpty(string folderName, string folderNameKey)
        {
            _validationErrors.Remove(folderNameKey);
            RaiseErrorsChanged(folderNameKey);
            bool valid;
            try
            {
                valid = !string.IsNullOrEmpty(folderName);
            }
            catch (Exception)
            {
                valid = false;
            }

            if (!valid)
            {
                ICollection<string> errorMsgList = new List<string>();
                errorMsgList.Add("");
                _validationErrors[folderNameKey] = errorMsgList;
                RaiseErrorsChanged(folderNameKey);
            }
            else
            {
                if (_validationErrors.ContainsKey(folderNameKey))
                {
                    _validationErrors.Remove(folderNameKey);
                    RaiseErrorsChanged(folderNameKey);
                }
            }

            return valid;
        }

        // It is not important in this example what type of objects are contained in the dictionary.
        private readonly Dictionary<string, ICollection<string>> _validationErrors = new Dictionary<string, ICollection<string>>();

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// Called after each change to _validationErrors so WPF re-reads GetErrors for that
        /// property.
        /// </summary>
        private void RaiseErrorsChanged(string propertyName)
        {
            if (ErrorsChanged != null)
            {
                ErrorsChanged.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Returning null means no errors, including for a null or empty property name, so no error
        /// is ever reported for the object as a whole.
        /// </summary>
        public System.Collections.IEnumerable GetErrors(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName) ||
              !_validationErrors.ContainsKey(propertyName))
            {
                return null;
            }

            return _validationErrors[propertyName];
        }

        /// <summary>
        /// True while any key is present. It stays true while any serial is invalid or no USB
        /// folder is chosen.
        /// </summary>
        public bool HasErrors
        {
            get
            {
                return _validationErrors.Count > 0;
            }
        }

        DelegateCommand _commandRunPreCalibration;

        public DelegateCommand CommandRunPreCalibration
        {
            get
            {
                // Each command is built on its first read and cached, so bindings always get the
                // same instance. The same pattern repeats for every command below.
                return _commandRunPreCalibration ??= new DelegateCommand(RunPreCalibration);
            }
        }
        DelegateCommand _commandSWU;

        public DelegateCommand CommandSWU
        {
            get
            {
                return _commandSWU ??= new DelegateCommand(RunSWU);
            }
        }
        DelegateCommand _commandShowScanSerialDialog;

        public DelegateCommand CommandShowScanSerialDialog
        {
            get
            {
                return _commandShowScanSerialDialog ??= new DelegateCommand(ShowScanSerialNumbersDialog);
            }
        }
        DelegateCommand _commandSaveScanSerialDialog;

        public DelegateCommand CommandSaveScanSerialDialog
        {
            get
            {
                return _commandSaveScanSerialDialog ??= new DelegateCommand(SaveScanSerialNumbersDialog);
            }
        }
        DelegateCommand _commandCancelScanSerialDialog;

        public DelegateCommand CommandCancelScanSerialDialog
        {
            get
            {
                return _commandCancelScanSerialDialog ??= new DelegateCommand(CancelScanSerialNumbersDialog);
            }
        }

        DelegateCommand _commandSavePreCalibration;

        public DelegateCommand CommandSavePreCalibration
        {
            get
            {
                return _commandSavePreCalibration ??= new DelegateCommand(SavePreCalibration);
            }
        }

        DelegateCommand _commandRunSingleCameraPreCalibration;

        public DelegateCommand CommandRunSingleCameraPreCalibration
        {
            get
            {
                return _commandRunSingleCameraPreCalibration ??= new DelegateCommand(RunSingleCameraPreCalibration);
            }
        }
        DelegateCommand _commandShowSingleCameraScanSerialDialog;

        public DelegateCommand CommandShowSingleCameraScanSerialDialog
        {
            get
            {
                return _commandShowSingleCameraScanSerialDialog ??= new DelegateCommand(ShowSingleCameraScanSerialNumbersDialog);
            }
        }

        DelegateCommand _commandSelectUsbDrive;
        public DelegateCommand CommandSelectUsbDrive
        {
            get
            {
                return _commandSelectUsbDrive ??= new DelegateCommand(SelectUsbDrive);
            }
        }


        DelegateCommand _commandClearUsbDrive;
        public DelegateCommand CommanClearUsbDrive
        {
            get
            {
                return _commandClearUsbDrive ??= new DelegateCommand(ClearUsbDrive);
            }
        }
        DelegateCommand _commandSaveSingleCameraScanSerialDialog;

        public DelegateCommand CommandSaveSingleCameraScanSerialDialog
        {
            get
            {
                return _commandSaveSingleCameraScanSerialDialog ??= new DelegateCommand(SaveSingleCameraScanSerialNumbersDialog);
            }
        }
        DelegateCommand _commandCancelSingleCameraScanSerialDialog;

        public DelegateCommand CommandCancelSingleCameraScanSerialDialog
        {
            get
            {
                return _commandCancelSingleCameraScanSerialDialog ??= new DelegateCommand(CancelSingleCameraScanSerialNumbersDialog);
            }
        }

        DelegateCommand _commandSaveSingleCameraPreCalibration;

        public DelegateCommand CommandSaveSingleCameraPreCalibration
        {
            get
            {
                return _commandSaveSingleCameraPreCalibration ??= new DelegateCommand(SaveSingleCameraPreCalibration);
            }
        }

        DelegateCommand _commandLoadFromFile;

        public DelegateCommand CommandLoadFromFile
        {
            get
            {
                return _commandLoadFromFile ??= new DelegateCommand(LoadFromFile);
            }
        }

        DelegateCommand _commandSetCamera1Active;

        public DelegateCommand CommandSetCamera1Active
        {
            get
            {
                return _commandSetCamera1Active ??= new DelegateCommand(SetCam1Active);
            }
        }
        DelegateCommand _commandSetCamera2Active;

        public DelegateCommand CommandSetCamera2Active
        {
            get
            {
                return _commandSetCamera2Active ??= new DelegateCommand(SetCam2Active);
            }
        }
        DelegateCommand _commandSetCamera3Active;

        public DelegateCommand CommandSetCamera3Active
        {
            get
            {
                return _commandSetCamera3Active ??= new DelegateCommand(SetCam3Active);
            }
        }
        DelegateCommand _commandSetCamera4Active;

        public DelegateCommand CommandSetCamera4Active
        {
            get
            {
                return _commandSetCamera4Active ??= new DelegateCommand(SetCam4Active);
            }
        }

        DelegateCommand _commandSetAllCamerasActive;

        public DelegateCommand CommandSetAllCamerasActive
        {
            get
            {
                return _commandSetAllCamerasActive ??= new DelegateCommand(SetAllCamerasActive);
            }
        }

        DelegateCommand _commandShowPreCal;

        public DelegateCommand CommandShowPreCal
        {
            get
            {
                return _commandShowPreCal ??= new DelegateCommand(ShowPreCalDialog);
            }
        }

        DelegateCommand _commandCloseSaveResultsDialog;

        public DelegateCommand CommandCloseSaveResultsDialog
        {
            get
            {
                return _commandCloseSaveResultsDialog ??= new DelegateCommand(CloseSaveResultsDialog);
            }
        }

        /// <summary>
        /// Sets up paths, subscribes to hub, AWS and raw-data events, and reads the current
        /// connection state. It then builds the plot, derives the throttle, loads the ini and runs
        /// a first validation pass.
        /// </summary>
        public PreCalibrationPageViewModel(IEventAggregator ea, IG3lsHubGrpcClients grpcService, AwsService awsService)
        {
            // Both folders sit under the machine-wide common application data folder, so every
            // user of the station shares the ini and the backups.
            PreCalibrationFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Northwind Sim", "G3LS", "Pre Calibration");
            PreCalibrationIniFilePath = Path.Combine(PreCalibrationFolderPath, "PreCalibration.ini");
            ReplacementCameraCalFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Northwind Sim", "G3LS", "Replacement Camera Pre Calibration");

            _eventAggregator = ea;
            _grpcService = grpcService;
            _awsService = awsService;

            // storage for expected reference markers associated with their camera
            ExpectedCam1FloorMarkerList = new List<int>();
            ExpectedCam2FloorMarkerList = new List<int>();
            ExpectedCam3FloorMarkerList = new List<int>();
            ExpectedCam4FloorMarkerList = new List<int>();

            // On connect, serials are refreshed from the hub. On disconnect, every hub-derived
            // serial is blanked, which through UpdateSerialsAreValid clears
            // AllSerialNumbersGathered, and a finished run is discarded.
            _eventAggregator.GetEvent<GrpcConnectionChangedEvent>().Subscribe((connected) =>
            {
                HubConnected = connected;
                if (HubConnected)
                {
                    UpdateSerialNumbersFromConnectedHub();
                }
                else
                {
                    Cam1Serial = "";
                    Cam2Serial = "";
                    Cam3Serial = "";
                    Cam4Serial = "";
                    HubSerial = "";
                    HasPreCalibrationRan = false;
                    return;
                }
            });

            // Only mirrors the flag; uploads still run whether or not AWS reports being
            // authenticated.
            _eventAggregator.GetEvent<AwsConnectionChangedEvent>().Subscribe((connected) =>
            {
                AwsConnected = connected;
            });

            // Throttled live update. The counter is compared before it is incremented. With
            // LOOP_COUNT 5, the counter reads 0 to 5 on six events that are skipped; the seventh
            // sees 6 > 5 and is processed, so one frame in LOOP_COUNT + 2 is used.
            _eventAggregator.GetEvent<G3lsRawDataEvent>().Subscribe((G3lsRawData g3lsRawData) =>
            {
                //Loop rate
                if (_rawDataLoopCount++ > LOOP_COUNT)
                {
                    _rawDataLoopCount = 0;
                    // Frames are dropped unless looping is on. This path does not call
                    // UpdateMarkerValues, so calibration point angles stay as last computed.
                    if (Looping && g3lsRawData != null)
                    {
                        ShowSavedSuccess = false;
                        ShowSavedFailed = false;
                        // Any exception from plotting or peak analysis is swallowed, so one bad
                        // frame does not end the subscription.
                        try
                        {
                            ProcessRawData(g3lsRawData);
                            // ProcessRawData marshals its own plot updates. PerformPeakAnalysis is
                            // marshalled here because it edits the peak series and reads the line
                            // series that ProcessRawData filled on the UI thread.
                            Application.Current.Dispatcher.Invoke(PerformPeakAnalysis);
                        }
                        catch
                        {
                        }
                    }
                }
            });

            // The initial state is read directly, because connection events may have fired before
            // this view model existed.
            HubConnected = grpcService.Connected;
            AwsConnected = awsService.Authenticated;
            if (HubConnected)
            {
                UpdateSerialNumbersFromConnectedHub();
            }

            // Created before InitializePlotModel and before any raw data can reach ProcessRawData,
            // which writes into its LineData arrays.
            G3lsCal = new G3LSCalibration();
            _calPlotModel = new PlotModel();
            InitializePlotModel();
            // Integer division: a 100 ms poll rate gives 5. A rate above 500 ms gives 0, which
            // lets every second frame through. A rate of 0 throws DivideByZeroException here.
            LOOP_COUNT = UPDATE_RATE_MS / _grpcService.RawDataPollRate;
            // The marker and expected peak lists are appended to, so this load relies on running
            // once against empty lists.
            LoadSimDimensionsAndMarkerLocationsFromIni();
            // First validation pass, so empty serial fields show their error state before anything
            // is typed.
            UpdateSerialsAreValid();

            Log.Record(LineViewLogLevel.INFO, LineViewLogCategory.NAVIGATION, "Pre CalibrationPage Module constructed");

            // A DispatcherTimer ticks on the dispatcher of the thread that creates it, so the tick
            // handler can set bound properties directly.
            _swuTimer = new DispatcherTimer(DispatcherPriority.Render);
            _swuTimer.Tick += dispatcherTimer_Tick;
            _swuTimer.Interval = new TimeSpan(0, 0, 1); // 1 second update rate = 90 seconds = 1.5 minutes to complete

        }

        /// <summary>
        /// Computes camera positions from the simulator size and offsets, lays out the expected
        /// marker points for each camera pair, and rebuilds their Markers and CalPoints. Cameras 1
        /// and 3 share one position and marker set, as do cameras 2 and 4, mirrored across x = 0.
        /// Every calibration point gets its marker's angle and pixel 0; PerformPeakAnalysis fills
        /// the pixels later.
        /// </summary>
        private static void CalculateValues(
            int SimulatorWidth,
            int SimulatorHeight,
            int HLO,
            int VLO,
            ObservableCollection<G3LSCalibration.WallMarker_Int> UIWallMarkersList,
            ObservableCollection<G3LSCalibration.FloorMarker_Int> UIFloorMarkersList,
            ref G3LSCalibration G3lsCal,
            ref int NumberOfWallMarkers,
            ref int NumberOfFloorMarkers)
        {
            // Example: width 4000 and HLO 396 give Cam1.X = Cam3.X = 2000 - 396 = 1604, and the
            // line below gives Cam2.X = Cam4.X = -1604. Height 3000 and VLO 416 give every camera
            // Y = 2584.
            G3lsCal.Cam1.X = G3lsCal.Cam3.X = SimulatorWidth / 2 - HLO;
            G3lsCal.Cam3.Y = G3lsCal.Cam4.Y = SimulatorHeight - VLO;
            // Cam is the geometry source for the first pair. Cam1 and Cam3 have equal X and Y, so
            // angles computed from Cam1 also hold for Cam3.
            var Cam = G3lsCal.Cam1;
            var OtherCam = G3lsCal.Cam2;
            Cam.Y = OtherCam.Y = SimulatorHeight - VLO;
            G3lsCal.Cam2.X = G3lsCal.Cam4.X = -1 * G3lsCal.Cam1.X;
            // Points are collected in the order peaks are expected: wall heights, floor points on
            // the negative-x side in reverse list order, the floor and wall intersection, then
            // floor points on the positive-x side in list order. CheckCameraPeaksMatchExpected
            // depends on this order.
            var markers = new ObservableCollection<G3LSCalibration.Marker>();

            // Running 1-based marker number across every group of this pair.
            int MarkerNum = 0;
            foreach (var item in UIWallMarkersList)
            {
                // A zero height counts as no marker and is skipped without using up a number.
                if (item.Height != 0)
                {
                    MarkerNum++;
                    // Wall points for the first pair sit on the negative edge, x =
                    // -(SimulatorWidth / 2).
                    int x = -1 * (SimulatorWidth / 2);
                    int y = item.Height;
                    // For this pair the angle arguments are (Cam.Y - y, Cam.X - x); the second
                    // pair uses (y - Cam.Y, Cam.X - x). GetCalibrationAngle itself is defined in
                    // G3LSCalibration.
                    var angle = G3LSCalibration.GetCalibrationAngle((Cam.Y - y), (Cam.X - x));
                    var marker = new G3LSCalibration.Marker(MarkerNum, x, y, angle, false, false);
                    markers.Add(marker);
                }
            }
            //This block will add the excepted peak at the outside edge of the freeview plane
            NumberOfWallMarkers = MarkerNum;
            // Walked from the end of the list so the point nearest the end comes first. Zero
            // distances are skipped.
            for (int i = UIFloorMarkersList.Count - 1; i >= 0; i--)
            {
                var item = UIFloorMarkersList[i];

                if (UIFloorMarkersList[i].Distance != 0)
                {
                    MarkerNum++;
                    int x = -1 * item.Distance;
                    int y = 0;
                    var angle = G3LSCalibration.GetCalibrationAngle((Cam.Y - y), (Cam.X - x));
                    var marker = new G3LSCalibration.Marker(MarkerNum, x, y, angle, true, false);
                    markers.Add(marker);
                }
            }

            //This block will add the expected peak at the intercept of the floor and wall planes
            MarkerNum++;
            // The intersection point at (0, 0) is always added, even with no floor markers, and it
            // is the only point flagged with both booleans true.
            var MiddleX = 0;
            var MiddleY = 0;
            var middleangle = G3LSCalibration.GetCalibrationAngle((Cam.Y - MiddleY), (Cam.X - MiddleX));
            var middlemarker = new G3LSCalibration.Marker(MarkerNum, 0, 0, middleangle, true, true);
            markers.Add(middlemarker);

            //This block will add the excepted peak at the inside edge of the freeview plane
            foreach (var item in UIFloorMarkersList)
            {
                if (item.Distance != 0)
                {
                    // These mirror the negative-x points at x = +distance, taken in list order.
                    MarkerNum++;
                    int x = item.Distance;
                    int y = 0;
                    var angle = G3LSCalibration.GetCalibrationAngle((Cam.Y - y), (Cam.X - x));
                    var marker = new G3LSCalibration.Marker(MarkerNum, x, y, angle, true, false);
                    markers.Add(marker);
                }
            }

            //Update the marker graphic overlay
            NumberOfFloorMarkers = MarkerNum - NumberOfWallMarkers;
            // NumberOfFloorMarkers, set just above, now counts every floor-plane point: with 3
            // nonzero distances it is 3 + 1 + 3 = 7.
            G3lsCal.Cam1.Markers.Clear();
            G3lsCal.Cam3.Markers.Clear();
            foreach (var item in markers)
            {
                G3lsCal.Cam1.Markers.Add(item);
                G3lsCal.Cam3.Markers.Add(item);
            }

            // One calibration point per marker, numbered from 1, with the marker's angle and pixel
            // 0. Clear discards any pixels from an earlier analysis.
            int calibrationPoints = 0;
            G3lsCal.Cam1.CalPoints.Clear();
            G3lsCal.Cam3.CalPoints.Clear();
            foreach (var item in markers)
            {
                calibrationPoints++;
                G3lsCal.Cam1.CalPoints.Add(new G3LSCalibration.CalPoint(calibrationPoints, 0, item.Angle));
                G3lsCal.Cam3.CalPoints.Add(new G3LSCalibration.CalPoint(calibrationPoints, 0, item.Angle));
            }


            // do vertical (Speed) Cams
            Cam = G3lsCal.Cam2;
            // Second pair. Cam2 shares Y with Cam1 and has the negated X, so this repeats the
            // layout mirrored. Cam4 shares X and Y with Cam2, so it takes Cam2's angles.
            markers = new ObservableCollection<G3LSCalibration.Marker>();

            MarkerNum = 0;
            foreach (var item in UIWallMarkersList)
            {
                if (item.Height != 0)
                {
                    MarkerNum++;
                    // Wall points for this pair sit on the positive edge, x = SimulatorWidth / 2.
                    int x = SimulatorWidth / 2;
                    int y = item.Height;
                    var angle = G3LSCalibration.GetCalibrationAngle((y - Cam.Y), (Cam.X - x));
                    var marker = new G3LSCalibration.Marker(MarkerNum, x, y, angle, false, false);
                    markers.Add(marker);
                }
            }

            // Floor points for this pair: x = +distance in reverse list order, then the
            // intersection, then x = -distance in list order. NumberOfWallMarkers and
            // NumberOfFloorMarkers keep the values from the first pair.
            for (int i = UIFloorMarkersList.Count - 1; i >= 0; i--)
            {
                var item = UIFloorMarkersList[i];

                if (UIFloorMarkersList[i].Distance != 0)
                {
                    MarkerNum++;
                    int x = item.Distance;
                    int y = 0;
                    var angle = G3LSCalibration.GetCalibrationAngle((y - Cam.Y), (Cam.X - x));
                    var marker = new G3LSCalibration.Marker(MarkerNum, x, y, angle, true, false);
                    markers.Add(marker);
                }
            }

            MarkerNum++;
            MiddleX = 0;
            MiddleY = 0;
            middleangle = G3LSCalibration.GetCalibrationAngle((MiddleY - Cam.Y), (Cam.X - MiddleX));
            middlemarker = new G3LSCalibration.Marker(MarkerNum, 0, 0, middleangle, true, true);
            markers.Add(middlemarker);

            foreach (var item in UIFloorMarkersList)
            {
                if (item.Distance != 0)
                {
                    MarkerNum++;
                    int x = -1 * item.Distance;
                    int y = 0;
                    var angle = G3LSCalibration.GetCalibrationAngle((y - Cam.Y), (Cam.X - x));
                    var marker = new G3LSCalibration.Marker(MarkerNum, x, y, angle, true, false);
                    markers.Add(marker);
                }
            }

            // Cameras 2 and 4 get the same point list, just as cameras 1 and 3 did above.
            G3lsCal.Cam2.Markers.Clear();
            G3lsCal.Cam4.Markers.Clear();
            foreach (var item in markers)
            {
                G3lsCal.Cam2.Markers.Add(item);
                G3lsCal.Cam4.Markers.Add(item);
            }

            calibrationPoints = 0;
            G3lsCal.Cam2.CalPoints.Clear();
            G3lsCal.Cam4.CalPoints.Clear();
            foreach (var item in markers)
            {
                calibrationPoints++;
                G3lsCal.Cam2.CalPoints.Add(new G3LSCalibration.CalPoint(calibrationPoints, 0, item.Angle));
                G3lsCal.Cam4.CalPoints.Add(new G3LSCalibration.CalPoint(calibrationPoints, 0, item.Angle));
            }
        }

        /// <summary>
        /// Wraps the static CalculateValues with this instance's ini values and marker lists. It
        /// writes through ref into G3lsCal and both marker counts, and resets every calibration
        /// point's pixel to 0.
        /// </summary>
        public void UpdateMarkerValues()
        {
            CalculateValues(
                SimulatorWidth,
                SimulatorHeight,
                HLO,
                VLO,
                _wall_markers_list,
                _floor_markers_list,
                ref G3lsCal,
                ref NumberOfWallMarkers,
                ref NumberOfFloorMarkers);
        }

        /// <summary>
        /// Deselects everything first so exactly one camera stays selected; each setter redraws
        /// without data, and the last call redraws with data. A selection value not listed in the
        /// switch leaves nothing selected.
        /// </summary>
        public void CameraSelectionChanged(CameraSelection camSelection)
        {
            Cam1Selected = false;
            Cam2Selected = false;
            Cam3Selected = false;
            Cam4Selected = false;
            ShowAllCamerasSelected = false;

            // Setting the chosen camera true also sets its review bit in _reviewCount.
            switch (camSelection)
            {
                case CameraSelection.Camera1:
                    Cam1Selected = true;
                    break;
                case CameraSelection.Camera2:
                    Cam2Selected = true;
                    break;
                case CameraSelection.Camera3:
                    Cam3Selected = true;
                    break;
                case CameraSelection.Camera4:
                    Cam4Selected = true;
                    break;
            }

            RefreshPlot();
        }

        /// <summary>
        /// Reads PreCalibration.ini into the settings properties, the marker lists and the four
        /// expected peak lists. A missing key gives null and ParseInt throws; a non-numeric value
        /// throws FormatException. Either way the catch logs and shows a message box, and values
        /// read before the failure stay in place.
        /// </summary>
        private void LoadSimDimensionsAndMarkerLocationsFromIni()
        {
            try
            {
                // ReadFile throws if the file is missing or malformed, which also lands in the
                // catch below.
                IniData ini_data = new FileIniDataParser().ReadFile(PreCalibrationIniFilePath);

                string sim_section = "Sim_Settings";
                string pixels_section = "Start_Stop_Pixels";
                string expected_cam1_section = "Expected_Peaks_1";
                string expected_cam2_section = "Expected_Peaks_2";
                string expected_cam3_section = "Expected_Peaks_3";
                string expected_cam4_section = "Expected_Peaks_4";

                // Key names must match the ini text character for character, including their
                // capitalisation as written here.
                SimulatorHeight = ParseInt(ini_data[sim_section]["Simulator_Height"]);
                SimulatorWidth = ParseInt(ini_data[sim_section]["Simulator_Width"]);
                ImageHeight = ParseInt(ini_data[sim_section]["Image_Height"]);
                ImageWidth = ParseInt(ini_data[sim_section]["Image_Width"]);
                P1P2Distance = ParseInt(ini_data[sim_section]["P1_P2_Distance"]);
                P2P3Distance = ParseInt(ini_data[sim_section]["P2_P3_Distance"]);
                VLO = ParseInt(ini_data[sim_section]["VLO"]);
                HLO = ParseInt(ini_data[sim_section]["HLO"]);
                Threshold = ParseInt(ini_data[sim_section]["Threshold"]);
                MinPixelLength = ParseInt(ini_data[sim_section]["MinPixelLength"]);
                PlaneTimeoutMs = ParseInt(ini_data[sim_section]["PlaneTimeoutInMilliseconds"]);
                EventTimeoutMs = ParseInt(ini_data[sim_section]["EventTimeoutInMIlliseconds"]);
                PuttTimeoutMs = ParseInt(ini_data[sim_section]["PuttTimeoutsInMIlliseconds"]);
                CameraSyncTicks = ParseInt(ini_data[sim_section]["CameraSyncInTicks"]);
                C1StartPixel = ParseInt(ini_data[pixels_section]["C1_Start_Pixel"]);
                C1StopPixel = ParseInt(ini_data[pixels_section]["C1_Stop_Pixel"]);
                C2StartPixel = ParseInt(ini_data[pixels_section]["C2_Start_Pixel"]);
                C2StopPixel = ParseInt(ini_data[pixels_section]["C2_Stop_Pixel"]);
                C3StartPixel = ParseInt(ini_data[pixels_section]["C3_Start_Pixel"]);
                C3StopPixel = ParseInt(ini_data[pixels_section]["C3_Stop_Pixel"]);
                C4StartPixel = ParseInt(ini_data[pixels_section]["C4_Start_Pixel"]);
                C4StopPixel = ParseInt(ini_data[pixels_section]["C4_Stop_Pixel"]);

                // Floor markers come from the Floor_Markers section; their count decides how many
                // Marker_n_Distance keys are read.
                NumberOfFloorMarkers = ParseInt(ini_data["Floor_Markers"]["Floor_Marker_Count"]);

                // With no floor markers the method returns here. Wall markers and expected peaks
                // are not read, and GotSimDimensionsAndMarkers stays false.
                if (NumberOfFloorMarkers == 0)
                {
                    return;
                }

                // Reads keys Marker_1_Distance to Marker_n_Distance and keeps each label with its
                // value.
                for (int i = 1; i <= NumberOfFloorMarkers; i++)
                {
                    var floor_marker_label = string.Format("Marker_{0}_Distance", i);
                    var floor_distance = ParseInt(ini_data["Floor_Markers"][floor_marker_label]);
                    _floor_markers_list.Add(new G3LSCalibration.FloorMarker_Int(floor_marker_label, floor_distance));
                }

                NumberOfWallMarkers = ParseInt(ini_data["Wall_Markers"]["Wall_Marker_Count"]);

                // The same early exit applies to a zero wall count, again leaving
                // GotSimDimensionsAndMarkers false.
                if (NumberOfWallMarkers == 0)
                {
                    return;
                }

                for (int i = 1; i <= NumberOfWallMarkers; i++)
                {
                    var wall_marker_label = string.Format("Marker_{0}_Height", i);
                    var wall_height = ParseInt(ini_data["Wall_Markers"][wall_marker_label]);
                    _wall_markers_list.Add(new G3LSCalibration.WallMarker_Int(wall_marker_label, wall_height));
                }

                //Extended plane and land plane are expected every time, so 2*floor + 1 + wall
                var NumListMembersForExpectedPeaks = (NumberOfFloorMarkers * 2) + 1 + NumberOfWallMarkers;

                // Each camera's Expected_Peaks_n section holds one tolerance and one key per
                // expected peak.
                ExpectedCam1Tolerance = ParseInt(ini_data[expected_cam1_section]["tolerance"]);
                ExpectedCam2Tolerance = ParseInt(ini_data[expected_cam2_section]["tolerance"]);
                ExpectedCam3Tolerance = ParseInt(ini_data[expected_cam3_section]["tolerance"]);
                ExpectedCam4Tolerance = ParseInt(ini_data[expected_cam4_section]["tolerance"]);

                // Keys run from "1" up to the count computed above. With 3 floor and 2 wall
                // markers that is 2 * 3 + 1 + 2 = 9 keys per section, matching the points
                // CalculateValues places when no distance or height is zero.
                for (int i = 1; i <= NumListMembersForExpectedPeaks; i++)
                {
                    var label = string.Format("{0}", i);
                    var CamFloorMarkerForCam1 = ParseInt(ini_data[expected_cam1_section][label]);
                    var CamFloorMarkerForCam2 = ParseInt(ini_data[expected_cam2_section][label]);
                    var CamFloorMarkerForCam3 = ParseInt(ini_data[expected_cam3_section][label]);
                    var CamFloorMarkerForCam4 = ParseInt(ini_data[expected_cam4_section][label]);
                    ExpectedCam1FloorMarkerList.Add(CamFloorMarkerForCam1);
                    ExpectedCam2FloorMarkerList.Add(CamFloorMarkerForCam2);
                    ExpectedCam3FloorMarkerList.Add(CamFloorMarkerForCam3);
                    ExpectedCam4FloorMarkerList.Add(CamFloorMarkerForCam4);
                    Core.Log.Record(LineViewLogLevel.INFO, LineViewLogCategory.NAVIGATION, String.Format("Expected Peak #{0} Cam1: {1}, Cam2: {2}, Cam3: {3}, Cam4: {4}", i, CamFloorMarkerForCam1, CamFloorMarkerForCam2, CamFloorMarkerForCam3, CamFloorMarkerForCam4));
                }

                // Reached only when every section and key parsed.
                GotSimDimensionsAndMarkers = true;
                return;
            }
            catch (Exception e)
            {
                // The message gives the expected path so the operator can check where the file
                // should be.
                Log.Record(LineViewLogLevel.CRITICAL, LineViewLogCategory.NAVIGATION, "Pre CalibrationPage Module failed to parse pre calibration file " + PreCalibrationIniFilePath + " : " + e.Message);
                MessageBox.Show("Pre Calibration file is expected to be found at " + PreCalibrationIniFilePath + "\n" + "Verify ini file is preset and named correctly", "Failed to open Pre Calibration File", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Shared by every ini read. A null string, which is what a missing key gives, throws
        /// ArgumentNullException so the loader's catch reports the file. Anything else goes to
        /// int.Parse, which throws on text that is not an integer.
        /// </summary>
        private int ParseInt(string iniParsedData)
        {
            int val = 0;
            if (iniParsedData == null)
            {
                throw new ArgumentNullException("Parse Int Error");
            }
            val = int.Parse(iniParsedData);
            return val;
        }

        /// <summary>
        /// Same null rule as ParseInt; UInt32.Parse also rejects negative numbers.
        /// </summary>
        private UInt32 ParseUint(string iniParsedData)
        {
            UInt32 val = 0;
            if (iniParsedData == null)
            {
                throw new ArgumentNullException("Parse Uint Error");
            }
            val = UInt32.Parse(iniParsedData);
            return val;
        }

        /// <summary>
        /// Any integer other than 0 counts as true and "0" as false; non-numeric text throws
        /// FormatException.
        /// </summary>
        private bool ParseBool(string iniParsedData)
        {
            bool val = false;
            if (iniParsedData == null)
            {
                throw new ArgumentNullException("Parse bool Error");
            }
            val = int.Parse(iniParsedData) == 0 ? false : true;
            return val;
        }

        /// <summary>
        /// Same null rule. double.Parse follows the current culture's decimal separator.
        /// </summary>
        private double ParseDouble(string iniParsedData)
        {
            double val = 0;
            if (iniParsedData == null)
            {
                throw new ArgumentNullException("Parse double Error");
            }
            val = double.Parse(iniParsedData);
            return val;
        }

        private string ParseString(string iniParsedData)
        {
            string val = "";
            if (iniParsedData == null)
            {
                throw new ArgumentNullException("Parse string Error");
            }
            val = iniParsedData;
            return val;
        }

        /// <summary>
        /// Marker heights and distances from the ini, with their key labels. CalculateValues reads
        /// them and SavePreCalibrationAsync copies them into the saved request.
        /// </summary>
        private ObservableCollection<G3LSCalibration.WallMarker_Int> _wall_markers_list = new ObservableCollection<G3LSCalibration.WallMarker_Int>();

        private ObservableCollection<G3LSCalibration.FloorMarker_Int> _floor_markers_list = new ObservableCollection<G3LSCalibration.FloorMarker_Int>();

        /// <summary>
        /// Copies each camera board serial the hub reports into Cam1Serial to Cam4Serial by its
        /// CameraSelection, then the system serial into HubSerial; each assignment revalidates. A
        /// camera the hub does not report keeps its previous serial.
        /// </summary>
        private void UpdateSerialNumbersFromConnectedHub()
        {
            foreach (CameraBoardInfo camBoardInfo in _grpcService.HubInterface.GetManufacturingInfo(new GetManufacturingInfoRequest()).ManufacturingInfo.CameraBoardInfo)
            {
                switch (camBoardInfo.CameraSelection)
                {
                    case CameraSelection.Camera1:
                        Cam1Serial = camBoardInfo.CameraBoard.SerialNumber;
                        break;
                    case CameraSelection.Camera2:
                        Cam2Serial = camBoardInfo.CameraBoard.SerialNumber;
                        break;
                    case CameraSelection.Camera3:
                        Cam3Serial = camBoardInfo.CameraBoard.SerialNumber;
                        break;
                    case CameraSelection.Camera4:
                        Cam4Serial = camBoardInfo.CameraBoard.SerialNumber;
                        break;
                }
            }

            // Manufacturing info is requested again here rather than reused from the loop above.
            HubSerial = _grpcService.HubInterface.GetManufacturingInfo(new GetManufacturingInfoRequest()).ManufacturingInfo.SystemSerialNumber;
        }

        /// <summary>
        /// Full run for four cameras. Without valid serials it opens the serial dialog instead.
        /// Otherwise it stops looping and runs the same fetch, plot, marker and peak sequence as
        /// the Looping setter.
        /// </summary>
        private void RunPreCalibration()
        {
            if (!AllSerialNumbersGathered)
            {
                ShowScanSerialNumbersDialog();
                return;
            }

            // Line-of-data tracking mode is requested before sampling, and only while connected.
            if (_grpcService.Connected)
            {
                _grpcService.SetTrackingMode(new SetTrackingModeRequest { TrackingMode = TrackingMode.LineOfData });
            }
            //stop looping if already Looping 
            Looping = false;

            // A null result, from being disconnected or from a gRPC error, makes ProcessRawData
            // return early, so the analysis below reruns on the previous samples.
            var g3lsRawData = GetRawData();
            ProcessRawData(g3lsRawData);
            UpdateMarkerValues();
            // Must follow UpdateMarkerValues, which has just reset every calibration pixel to 0.
            PerformPeakAnalysis();
            ShowSavedSuccess = false;
            ShowSavedFailed = false;
            // Marks a full run as done; SavePreCalibrationAsync clears it again.
            HasPreCalibrationRan = true;
        }

        /// <summary>
        /// Replacement run, gated on the replacement serial alone. It still samples and analyses
        /// all four cameras, but the replacement save checks and saves only camera 1.
        /// </summary>
        private void RunSingleCameraPreCalibration()
        {
            if (!ReplacementSerialNumbersGathered)
            {
                ShowSingleCameraScanSerialNumbersDialog();
                return;
            }

            if (_grpcService.Connected)
            {
                _grpcService.SetTrackingMode(new SetTrackingModeRequest { TrackingMode = TrackingMode.LineOfData });
            }

            //stop looping if already Looping 
            Looping = false;

            var g3lsRawData = GetRawData();
            ProcessRawData(g3lsRawData);
            UpdateMarkerValues();
            PerformPeakAnalysis();
            ShowSavedSuccess = false;
            ShowSavedFailed = false;
            // Raises ShowEitherInputSerialDialog as well as this flag.
            HasSingleCameraPreCalibrationRan = true;
        }

        /// <summary>
        /// Asks for an update file, publishes SwupdateInitiatedEvent, deletes the old client log
        /// and starts swupdate_client.exe from the application folder with a hidden window;
        /// dispatcherTimer_Tick then follows progress. A click while the timer is running, or a
        /// cancelled dialog, does nothing.
        /// </summary>
        private void RunSWU()
        {
            if (_swuTimer.IsEnabled) { return; }

            string swuFile = "";

            var dialog = new Microsoft.Win32.OpenFileDialog()
            {
                Title = "Open SWU file",
                FileName = "",
                DefaultExt = "*.swu",
                Filter = "SWU File (*.swu)|*.swu|All files (*.*)|*.*"
            };

            // Show open file dialog box
            bool? result = dialog.ShowDialog();

            // Process open file dialog box results
            if (result == true)
            {
                // Open document
                swuFile = dialog.FileName;
            }
            else
            {
                return;  // user cancelled dialog
            }

            // Published before the client starts, so listeners hear it even if the start then
            // fails.
            _eventAggregator.GetEvent<SwupdateInitiatedEvent>().Publish();

            // Fixed log path shared with the client through its --log argument.
            _swuLogFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Northwind Sim", "Logs", "swupdate_client.log");
            if (File.Exists(_swuLogFile)) { File.Delete(_swuLogFile); }

            _swuProcess = new Process();
            _swuProcess.StartInfo.FileName = Path.Combine(AppContext.BaseDirectory, "swupdate_client.exe");
            // UseShellExecute lets Windows launch the executable from its path, and the Hidden
            // window style keeps its window out of view.
            _swuProcess.StartInfo.UseShellExecute = true;
            _swuProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

            // Spin off a timeout auto compare for 90 seconds
            _swuProcess.StartInfo.Arguments = "\"" + swuFile + "\" " + G3lsHubGrpcClientService.LINESCAN_HUB_IP + " 8080 --timeout=90 --log=\"" + _swuLogFile + "\"";

            // The arguments set above are the quoted update file, the hub address from
            // G3lsHubGrpcClientService, port 8080, a 90-second timeout and the quoted log path.
            try
            {
                _swuCountUpdate = 0;
                // The reboot countdown starts at 90 and runs only after the client process has
                // exited.
                _swuCountReboot = 90;
                // If Start returns false, the UI state stays unchanged and the timer is not
                // started. An exception goes to the catch, which logs, shows a message box and
                // re-enables the update command.
                if (_swuProcess.Start())
                {
                    SwuUpdateNotInProgress = false;
                    _swuTimer.Start();
                    Log.Record(LineViewLogLevel.INFO, LineViewLogCategory.INSTALLER, "SWU process has started. Payload is: " + Path.GetFileName(swuFile));
                }
            }
            catch
            {
                Log.Record(LineViewLogLevel.CRITICAL, LineViewLogCategory.INSTALLER, "SWU FAILED: SWU Python script failed to run.");
                MessageBox.Show("SWU Python script failed to run.", "SWU FAILED", MessageBoxButton.OK, MessageBoxImage.Error);
                SwuUpdateNotInProgress = true;
            }
        }

        /// <summary>
        /// While the client runs, shows "Updating n", counting up each second. After it exits it
        /// shows "Rebooting 90" down to "Rebooting 0"; on that last tick the counter reaches -1,
        /// the timer stops and the default text returns, so the countdown spans 91 ticks. It then
        /// scans the log for the success line, and the result is only logged.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            if (!_swuProcess.HasExited)
            {
                SWUProgress = String.Format("Updating {0}", _swuCountUpdate);
                _swuCountUpdate++;
            }
            else
            {
                SWUProgress = String.Format("Rebooting {0}", _swuCountReboot);
                _swuCountReboot--;

                if (_swuCountReboot < 0)
                {
                    _swuTimer.Stop();
                    SWUProgress = "Update Hub FW";

                    //Check results in log
                    bool hasSucceeded = false;
                    try
                    {
                        // A missing or locked log makes ReadAllLines throw, which counts as
                        // failure.
                        string[] txt = File.ReadAllLines(_swuLogFile);
                        foreach (string s in txt)
                        {
                            // A line only has to contain this text; any such line marks success.
                            if (s.Contains("INFO:swupdate:SWUPDATE successful"))
                            {
                                hasSucceeded = true;
                            }
                        }
                    }
                    catch
                    {
                        hasSucceeded = false;
                    }

                    if (hasSucceeded)
                    {
                        Log.Record(LineViewLogLevel.INFO, LineViewLogCategory.INSTALLER, "SWU process completed successfully.");
                    }
                    else
                    {
                        Log.Record(LineViewLogLevel.INFO, LineViewLogCategory.INSTALLER, "SWU process failed or did not complete.");
                    }

                    // The update command is re-enabled whether or not the update succeeded.
                    SwuUpdateNotInProgress = true;
                }
            }
        }

        /// <summary>
        /// Opening the dialog also hides any earlier save banner.
        /// </summary>
        private void ShowScanSerialNumbersDialog()
        {
            ShowSavedSuccess = false;
            ShowSavedFailed = false;
            ShowInputSerialDialog = true;
        }

        /// <summary>
        /// Both save and cancel only close the dialog. The serials are bound directly to the
        /// properties and validated as they are typed, so cancelling keeps what was entered.
        /// </summary>
        private void SaveScanSerialNumbersDialog()
        {
            ShowInputSerialDialog = false;
        }

        private void CancelScanSerialNumbersDialog()
        {
            ShowInputSerialDialog = false;
        }

        /// <summary>
        /// Same as ShowScanSerialNumbersDialog, but opens the replacement serial dialog.
        /// </summary>
        private void ShowSingleCameraScanSerialNumbersDialog()
        {
            ShowSavedSuccess = false;
            ShowSavedFailed = false;
            ShowSingleCameraInputSerialDialog = true;
        }

        /// <summary>
        /// Lets the operator pick the USB folder, starting from My Computer. Only an OK with a
        /// non-blank path replaces the folder; cancelling keeps the previous choice.
        /// </summary>
        private void SelectUsbDrive()
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.RootFolder = Environment.SpecialFolder.MyComputer;

                System.Windows.Forms.DialogResult result = dialog.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK && !string.IsNullOrWhiteSpace(dialog.SelectedPath))
                {
                    UsbDriveFolderString = dialog.SelectedPath;
                    UpdateSerialsAreValid();
                }
            }
        }

        /// <summary>
        /// With the folder cleared, the next replacement save reports the flash drive step as
        /// skipped.
        /// </summary>
        private void ClearUsbDrive()
        {
            UsbDriveFolderString = "";
            UpdateSerialsAreValid();
        }

        private void SaveSingleCameraScanSerialNumbersDialog()
        {
            ShowSingleCameraInputSerialDialog = false;
        }

        private void CancelSingleCameraScanSerialNumbersDialog()
        {
            ShowSingleCameraInputSerialDialog = false;
        }

        /// <summary>
        /// async void so a command can start the save. Exceptions not caught inside
        /// SavePreCalibrationAsync would surface on the WPF dispatcher.
        /// </summary>
        private async void SavePreCalibration()
        {
            await SavePreCalibrationAsync();
        }

        /// <summary>
        /// Loads a saved pre-calibration request from a JSON file and sends it straight to the hub,
        /// without the peak checks or read-back used by SavePreCalibrationAsync. Parse and hub
        /// errors are logged and shown.
        /// </summary>
        private void LoadFromFile()
        {
            string filePath = "";

            var dialog = new Microsoft.Win32.OpenFileDialog()
            {
                Title = "Open G3LS Pre Calibration File",
                FileName = "",
                DefaultExt = "*.json",
                Filter = "JSON Pre Calibration Files (*.json)|*.json|All files (*.*)|*.*"
            };

            // Show open file dialog box
            bool? result = dialog.ShowDialog();

            // Process open file dialog box results
            if (result == true)
            {
                // Open document
                filePath = dialog.FileName;
            }
            else
            {
                return;  // user cancelled dialog
            }

            // The using disposes the reader even if an exception escapes.
            using (StreamReader sr = new StreamReader(filePath))
            {
                try
                {
                    // Settings(100) sets the parser's recursion limit to 100 nesting levels.
                    JsonParser jsonParser = new JsonParser(new JsonParser.Settings(100));
                    string jsonContent = sr.ReadToEnd();
                    // The text must be protobuf JSON of a SavePreCalibrationDataRequest, such as
                    // the .json backups SavePreCalibrationAsync writes. If PreCalibrationData or
                    // CalibrationData is missing, the check below throws NullReferenceException,
                    // which the catch reports.
                    SavePreCalibrationDataRequest savePreCalibrationDataRequest = jsonParser.Parse<SavePreCalibrationDataRequest>(jsonContent);
                    //If CalibrationDate is never set it will cause Hub to fail validation.  Add calibration date now.
                    if (savePreCalibrationDataRequest.PreCalibrationData.CalibrationData.CalibrationDate == null)
                    {
                        Timestamp timestamp = Timestamp.FromDateTime(DateTime.UtcNow);
                        savePreCalibrationDataRequest.PreCalibrationData.CalibrationData.CalibrationDate = timestamp;
                    }

                    // The hub call is not followed by a read-back here.
                    _grpcService.HubInterface.SavePreCalibrationData(savePreCalibrationDataRequest);
                }
                catch (Exception e)
                {
                    // Every parse or hub failure is logged and shown with a prefixed message.
                    Log.Record(LineViewLogLevel.CRITICAL, LineViewLogCategory.NAVIGATION, "Error Parsing JSON: " + e.Message);
                    MessageBox.Show("Error Parsing JSON: " + e.Message, "Load Pre Calibration File", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally
                {
                    sr.Close();
                }
            }
        }

        /// <summary>
        /// Save flow. It checks peaks for cameras 1 to 4 in order and stops at the first failure
        /// with only ShowSavedFailed set. It then builds the request, writes it to the hub with
        /// verification, saves it locally and uploads it. Hub, local and upload steps each have
        /// their own catch and flag, so one failing does not stop the next; ShowSavedSuccess marks
        /// that the flow reached its end, not that every step passed.
        /// </summary>
        private async Task SavePreCalibrationAsync()
        {
            // All three step flags start at failed for this attempt, and each is set true only
            // when its step completes.
            LocalSaveSuccess = false;
            HubSaveSuccess = false;
            AwsSaveSuccess = false;

            // Each camera is checked against its own expected list and tolerance; a mismatch also
            // shows its own message box.
            if (!CheckCameraPeaksMatchExpected(
                G3lsCal.Cam1.Peaks,
                ExpectedCam1FloorMarkerList, ExpectedCam1Tolerance,
                CameraSelection.Camera1,
                C1StartPixel, C1StopPixel))
            {
                ShowSavedFailed = true;
                return;
            }

            if (!CheckCameraPeaksMatchExpected(
                G3lsCal.Cam2.Peaks,
                ExpectedCam2FloorMarkerList, ExpectedCam2Tolerance,
                CameraSelection.Camera2,
                C2StartPixel, C2StopPixel))
            {
                ShowSavedFailed = true;
                return;
            }

            if (!CheckCameraPeaksMatchExpected(
                G3lsCal.Cam3.Peaks,
                ExpectedCam3FloorMarkerList, ExpectedCam3Tolerance,
                CameraSelection.Camera3,
                C3StartPixel, C3StopPixel))
            {
                ShowSavedFailed = true;
                return;
            }

            if (!CheckCameraPeaksMatchExpected(
                G3lsCal.Cam4.Peaks,
                ExpectedCam4FloorMarkerList, ExpectedCam4Tolerance,
                CameraSelection.Camera4,
                C4StartPixel, C4StopPixel))
            {
                ShowSavedFailed = true;
                return;
            }

            // Errors outside the three inner try blocks, such as a failed manufacturing info read
            // from the hub, land in the outer catch and set ShowSavedFailed.
            try
            {
                // One timestamp serves as CalibrationDate and as the time in the backup folder and
                // file names.
                DateTime utcNow = DateTime.UtcNow;
                Timestamp timestamp = Timestamp.FromDateTime(utcNow);
                PreCalibrationData preCalData = new PreCalibrationData();
                preCalData.CalibrationData = new CalibrationData();
                preCalData.CalibrationData.CameraSettings = new CameraSettings();
                preCalData.CalibrationData.Plane1Settings = new Plane1Settings();
                preCalData.CalibrationData.Plane3Settings = new Plane3Settings();
                preCalData.CalibrationData.DistancesSettings = new DistancesSettings();
                preCalData.CalibrationData.MaxObjectSizeSettings = new MaxObjectSizeSettings();
                preCalData.CalibrationData.TimeoutSettings = new TimeoutSettings();
                preCalData.CalibrationData.BallSpeedSettings = new BallSpeedSettings();
                preCalData.CalibrationData.PuttingSettings = new PuttingSettings();
                preCalData.CalibrationData.Camera1CalData = new CameraCalData();
                preCalData.CalibrationData.Camera2CalData = new CameraCalData();
                preCalData.CalibrationData.Camera3CalData = new CameraCalData();
                preCalData.CalibrationData.Camera4CalData = new CameraCalData();
                // Every nested message was created just above, before any of its fields are set.
                preCalData.CalibrationData.CalibrationDate = timestamp;
                preCalData.CalibrationData.Plane1Settings.P1Height = SimulatorHeight;
                preCalData.CalibrationData.Plane1Settings.P1Width = SimulatorWidth;
                preCalData.CalibrationData.Plane3Settings.P3Height = ImageHeight;
                preCalData.CalibrationData.Plane3Settings.P3Width = ImageWidth;
                preCalData.CalibrationData.DistancesSettings.P1P2Distance = P1P2Distance;
                preCalData.CalibrationData.DistancesSettings.P2P3Distance = P2P3Distance;
                // These are the fixed constants, not the ini-loaded VLO and HLO.
                preCalData.CalibrationData.CameraSettings.VLO = G3LS_VLO;
                preCalData.CalibrationData.CameraSettings.HLO = G3LS_HLO;
                preCalData.CalibrationData.CameraSettings.C1StartPixel = C1StartPixel;
                preCalData.CalibrationData.CameraSettings.C1StopPixel = C1StopPixel;
                preCalData.CalibrationData.CameraSettings.C2StartPixel = C2StartPixel;
                preCalData.CalibrationData.CameraSettings.C2StopPixel = C2StopPixel;
                preCalData.CalibrationData.CameraSettings.C3StartPixel = C3StartPixel;
                preCalData.CalibrationData.CameraSettings.C3StopPixel = C3StopPixel;
                preCalData.CalibrationData.CameraSettings.C4StartPixel = C4StartPixel;
                preCalData.CalibrationData.CameraSettings.C4StopPixel = C4StopPixel;
                // TriggerThreshold takes its value from MinPixelLength in the ini.
                preCalData.CalibrationData.CameraSettings.TriggerThreshold = MinPixelLength;
                preCalData.CalibrationData.CameraSettings.BaselineOffset = 20;
                preCalData.CalibrationData.TimeoutSettings.SamePlaneTimeoutMilliseconds = PlaneTimeoutMs;
                preCalData.CalibrationData.TimeoutSettings.FullShotTimeoutMilliseconds = EventTimeoutMs;
                preCalData.CalibrationData.TimeoutSettings.CameraSyncInTicks = CameraSyncTicks;

                // Each camera's curve is its calibration points: angles from CalculateValues and
                // pixels from the last PerformPeakAnalysis. These replace the empty CameraCalData
                // objects created above.
                preCalData.CalibrationData.Camera1CalData = GetCalDataFromCalPoints(G3lsCal.Cam1.CalPoints);
                preCalData.CalibrationData.Camera2CalData = GetCalDataFromCalPoints(G3lsCal.Cam2.CalPoints);
                preCalData.CalibrationData.Camera3CalData = GetCalDataFromCalPoints(G3lsCal.Cam3.CalPoints);
                preCalData.CalibrationData.Camera4CalData = GetCalDataFromCalPoints(G3lsCal.Cam4.CalPoints);

                // Floor distances and wall heights are both stored in Marker.Distance, in ini
                // order, including zero values that CalculateValues skipped.
                foreach (var item in _floor_markers_list)
                {
                    Marker floorMarker = new Marker();
                    floorMarker.Distance = item.Distance;
                    preCalData.FloorMarkers.Add(floorMarker);
                }

                foreach (var item in _wall_markers_list)
                {
                    Marker wallMarker = new Marker();
                    wallMarker.Distance = item.Height;
                    preCalData.WallMarkers.Add(wallMarker);
                }

                SavePreCalibrationDataRequest savePreCalibrationDataRequest = new SavePreCalibrationDataRequest();

                savePreCalibrationDataRequest.PreCalibrationData = preCalData;

                //Save Manufacturing Cam and Hub Serial Numbers
                Timestamp timeNow = Timestamp.FromDateTime(DateTime.UtcNow);
                // Starts from the hub's current manufacturing info so its other fields are kept.
                // All camera board entries are dropped and four new ones are added with the
                // entered serials and the current time as ManufacturedDate.
                ManufacturingInfo manufacturingInfo = _grpcService.HubInterface.GetManufacturingInfo(new GetManufacturingInfoRequest()).ManufacturingInfo;
                manufacturingInfo.CameraBoardInfo.Clear();

                CameraBoardInfo cameraBoardInfoFor1 = new CameraBoardInfo();
                cameraBoardInfoFor1.CameraSelection = CameraSelection.Camera1;
                cameraBoardInfoFor1.CameraBoard = new BoardInfo();
                cameraBoardInfoFor1.CameraBoard.SerialNumber = Cam1Serial;
                cameraBoardInfoFor1.CameraBoard.ManufacturedDate = timeNow;
                manufacturingInfo.CameraBoardInfo.Add(cameraBoardInfoFor1);

                CameraBoardInfo cameraBoardInfoFor2 = new CameraBoardInfo();
                cameraBoardInfoFor2.CameraSelection = CameraSelection.Camera2;
                cameraBoardInfoFor2.CameraBoard = new BoardInfo();
                cameraBoardInfoFor2.CameraBoard.SerialNumber = Cam2Serial;
                cameraBoardInfoFor2.CameraBoard.ManufacturedDate = timeNow;
                manufacturingInfo.CameraBoardInfo.Add(cameraBoardInfoFor2);

                CameraBoardInfo cameraBoardInfoFor3 = new CameraBoardInfo();
                cameraBoardInfoFor3.CameraSelection = CameraSelection.Camera3;
                cameraBoardInfoFor3.CameraBoard = new BoardInfo();
                cameraBoardInfoFor3.CameraBoard.SerialNumber = Cam3Serial;
                cameraBoardInfoFor3.CameraBoard.ManufacturedDate = timeNow;
                manufacturingInfo.CameraBoardInfo.Add(cameraBoardInfoFor3);

                CameraBoardInfo cameraBoardInfoFor4 = new CameraBoardInfo();
                cameraBoardInfoFor4.CameraSelection = CameraSelection.Camera4;
                cameraBoardInfoFor4.CameraBoard = new BoardInfo();
                cameraBoardInfoFor4.CameraBoard.SerialNumber = Cam4Serial;
                cameraBoardInfoFor4.CameraBoard.ManufacturedDate = timeNow;
                manufacturingInfo.CameraBoardInfo.Add(cameraBoardInfoFor4);

                // HubSerial, whether taken from the hub or typed, replaces the system serial.
                manufacturingInfo.SystemSerialNumber = HubSerial;

                // The same request is sent to the hub, written as .bin and .json, and used for the
                // report's camera lines.
                SetManufacturingInfoRequest setManufacturingInfoRequest = new SetManufacturingInfoRequest();
                setManufacturingInfoRequest.ManufacturingInfo = manufacturingInfo;

                // Pre-calibration is sent first. If its read-back fails, the exception skips the
                // manufacturing info save and HubSaveSuccess stays false.
                try
                {
                    //Throws exception if it fails and quits
                    //Save pre cal to Hub
                    SaveAndVerifyPreCalToHub(preCalData);
                    //Save Manufacturing Info to Hub
                    SaveAndVerifyManufacturingInfo(setManufacturingInfoRequest);
                    //Let UI know the save was a success
                    HubSaveSuccess = true;
                }
                catch (Exception e)
                {
                    // A hub failure is only logged; the local save and the upload still run.
                    Log.Record(LineViewLogLevel.CRITICAL, LineViewLogCategory.NAVIGATION, "Pre Calibration Hub Save Failure: " + e.Message);
                }

                //Save data locally as json and bin file
                //Save and upload to AWS
                string hubSerial = _grpcService.HubInterface.GetManufacturingInfo(new GetManufacturingInfoRequest()).ManufacturingInfo.SystemSerialNumber;
                // The serial used in names is read back from the hub at this point, after the save
                // attempt. Names follow "<serial>_<time>", with the time formatted by
                // Constants.TEST_TIME_FORMAT_STRING.
                string beginTimeString = utcNow.ToString(Constants.TEST_TIME_FORMAT_STRING);
                string onlySerialNumberAndDateBaseName = hubSerial + "_" + beginTimeString;
                string preCalibrationRequestBaseFileName = onlySerialNumberAndDateBaseName + "_PreCalibrationRequest";
                // Each save gets its own folder under PreCalUploadBackup, named like its files.
                string preCalibrationLocalBackupFolder = Path.Combine(PreCalibrationFolderPath, "PreCalUploadBackup", onlySerialNumberAndDateBaseName);
                if (!Directory.Exists(preCalibrationLocalBackupFolder))
                {
                    Directory.CreateDirectory(preCalibrationLocalBackupFolder);
                }

                string preCalibrationLocalBinaryBackupFileName = Path.Combine(preCalibrationLocalBackupFolder, preCalibrationRequestBaseFileName + ".bin");
                string preCalibrationLocalJSONBackupFileName = Path.Combine(preCalibrationLocalBackupFolder, preCalibrationRequestBaseFileName + ".json");
                string preCalibrationLocalReportLogFileName = Path.Combine(preCalibrationLocalBackupFolder, onlySerialNumberAndDateBaseName + "-Pre-Calibration-Report.log");

                string manufacturingInfoRequestBaseFileName = onlySerialNumberAndDateBaseName + "_ManufacturingInfoRequest";
                string manufacturingInfoLocalBinaryBackupFileName = Path.Combine(preCalibrationLocalBackupFolder, manufacturingInfoRequestBaseFileName + ".bin");
                string manufacturingInfoLocalJSONBackupFileName = Path.Combine(preCalibrationLocalBackupFolder, manufacturingInfoRequestBaseFileName + ".json");
                List<string> pdfFileNames = new List<string>();
                // Writes the request as protobuf binary and JSON, one PDF per camera plot, a text
                // report, then the manufacturing request as binary and JSON. LocalSaveSuccess is
                // set only if all of them finish.
                try
                {
                    Directory.CreateDirectory(preCalibrationLocalBackupFolder);

                    using (var output = File.Create(preCalibrationLocalBinaryBackupFileName))
                    {
                        //Binary file for Hub
                        savePreCalibrationDataRequest.WriteTo(output);
                    }
                    //Json file for visibility in case we do need to modify
                    JsonFileHelper.WriteProtobufToJsonFile(savePreCalibrationDataRequest, preCalibrationLocalJSONBackupFileName);
                    //Save Line Plots as Pdf Files
                    pdfFileNames = SaveAllLinesToPdfs(onlySerialNumberAndDateBaseName, preCalibrationLocalBackupFolder);

                    //Report File
                    StreamWriter sw = new StreamWriter(preCalibrationLocalReportLogFileName, false);
                    // A null machine name is written as empty.
                    string computerName = Environment.MachineName ?? "";
                    sw.Write("");
                    sw.WriteLine("Pre Calibration Report");
                    sw.WriteLine("Hub Serial Number: " + HubSerial);
                    sw.WriteLine("Operator Name: " + OperatorNameIDTextBoxValue);
                    sw.WriteLine("Date-Time: " + beginTimeString);
                    sw.WriteLine("System: " + computerName);
                    // Writes one firmware line and one serial line for each camera board in the
                    // request sent to the hub.
                    foreach (var cameraBoardInfo in setManufacturingInfoRequest.ManufacturingInfo.CameraBoardInfo)
                    {
                        sw.WriteLine($"Camera {cameraBoardInfo.CameraSelection} Firmware: {cameraBoardInfo.CameraBoard.Version}");
                        sw.WriteLine($"Camera {cameraBoardInfo.CameraSelection} Serial Number: {cameraBoardInfo.CameraBoard.SerialNumber}");
                    }
                    sw.WriteLine("");
                    sw.Close();

                    // protobuf binary form of the manufacturing request, next to its JSON copy
                    // below.
                    using (var output = File.Create(manufacturingInfoLocalBinaryBackupFileName))
                    {
                        //Binary file for Hub
                        setManufacturingInfoRequest.WriteTo(output);
                    }
                    //Json file for visibility in case we do need to modify
                    JsonFileHelper.WriteProtobufToJsonFile(setManufacturingInfoRequest, manufacturingInfoLocalJSONBackupFileName);

                    // Reached only if every local file above was written.
                    LocalSaveSuccess = true;
                }
                catch (Exception e)
                {
                    Log.Record(LineViewLogLevel.CRITICAL, LineViewLogCategory.NAVIGATION, "Pre Calibration Local Save Failure: " + e.Message);
                }

                // Uploads go to "pre-calibration/<serial>_<time>", each file under its local file
                // name.
                Log.Record(LineViewLogLevel.INFO, LineViewLogCategory.CLOUD, "Sending Pre Calibration to AWS at path: " + "pre-calibration/" + onlySerialNumberAndDateBaseName);
                // Uploads run one after another. The first failure, including a file the local
                // step did not create, ends the remaining uploads in the catch.
                try
                {
                    //Add manufacturing Info local file paths
                    await _awsService.SendToS3(preCalibrationLocalBinaryBackupFileName, "pre-calibration/" + onlySerialNumberAndDateBaseName, Path.GetFileName(preCalibrationLocalBinaryBackupFileName));
                    await _awsService.SendToS3(preCalibrationLocalJSONBackupFileName, "pre-calibration/" + onlySerialNumberAndDateBaseName, Path.GetFileName(preCalibrationLocalJSONBackupFileName));
                    await _awsService.SendToS3(manufacturingInfoLocalBinaryBackupFileName, "pre-calibration/" + onlySerialNumberAndDateBaseName, Path.GetFileName(manufacturingInfoLocalBinaryBackupFileName));
                    await _awsService.SendToS3(manufacturingInfoLocalJSONBackupFileName, "pre-calibration/" + onlySerialNumberAndDateBaseName, Path.GetFileName(manufacturingInfoLocalJSONBackupFileName));
                    await _awsService.SendToS3(preCalibrationLocalReportLogFileName, "pre-calibration/" + onlySerialNumberAndDateBaseName, Path.GetFileName(preCalibrationLocalReportLogFileName));
                    foreach (var s in pdfFileNames)
                    {
                        await _awsService.SendToS3(s, "pre-calibration/" + onlySerialNumberAndDateBaseName, Path.GetFileName(s));
                    }

                    Log.Record(LineViewLogLevel.INFO, LineViewLogCategory.CLOUD, "PreCalibration AWS S3 Send Completed...");
                    // Set only after every file, PDFs included, has uploaded.
                    AwsSaveSuccess = true;
                }
                catch (Exception e)
                {
                    Log.Record(LineViewLogLevel.CRITICAL, LineViewLogCategory.CLOUD, "PreCalibration Failed to upload to AWS: " + e.Message);
                }

                // Tells other modules to re-read manufacturing info, whether or not the hub save
                // succeeded.
                _eventAggregator.GetEvent<UpdateManufacturingInfoEvent>().Publish();

                ShowSavedSuccess = true;
            }
            catch (Exception e)
            {
                ShowSavedFailed = true;
                Log.Record(LineViewLogLevel.WARNING, LineViewLogCategory.INSTALLER, "Failed to SavePreCalibration(): " + e.Message);
            }

            // The results dialog opens after every attempt that passed the peak checks, including
            // one that hit the outer catch.
            ShowPreCalibrationSaveResultDialog = true;
            HasPreCalibrationRan = false;
        }

        /// <summary>
        /// async void entry point for the replacement save command, following the same pattern as
        /// SavePreCalibration.
        /// </summary>
        private async void SaveSingleCameraPreCalibration()
        {
            await SaveSingleCameraPreCalibrationAsync();
        }

        /// <summary>
        /// Save as ini.
        /// Enable resource file content and arrays
        /// Update cal data
        /// </summary>
        /// <param name="replacementCameraData"></param>
        /// <param name="replacementCalFilePath"></param>
        public static void SaveCameraReplacementAsIni(ReplacementCameraData replacementCameraData, string replacementCalFilePath)
        {
            // Writes the embedded default replacement template into the Calibration folder, parses
            // it as INI, replaces its Camera_Cal_Data section with the curve and sets the serial,
            // then writes the result to replacementCalFilePath. The template copy itself is left
            // as written.
            string filename = Path.Combine([Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Northwind Sim", "G3LS", "Calibration" , "REPLACEMENT_CAMERA_CALIBRATION.CAL"]);
            string calFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Northwind Sim", "G3LS", "Calibration");

            if (!Directory.Exists(calFolderPath))
            {
                Directory.CreateDirectory(calFolderPath);
            }

            // filename is already a full path, so Path.Combine returns it unchanged and filePath
            // equals filename.
            var filePath = Path.Combine(calFolderPath, filename);

            // Any earlier file is removed so the template is written fresh.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            //Copy default resource file to the calibration file path
            File.WriteAllBytes(filePath, Resources.g3ls_default_cam_replacement);

            FileIniDataParser parser = new FileIniDataParser();
            parser.Parser.Configuration.CaseInsensitive = true;
            // Keys are matched case-insensitively, and the written file has no spaces around '='.
            parser.Parser.Configuration.AssigmentSpacer = "";

            IniData ini_data = new IniData();
            // Parses the fresh template copy; a missing Camera_Cal_Data or Camera_Board_Info
            // section would make the lines below fail.
            ini_data = parser.ReadFile(filePath);

            CameraCalData replacementCamCalData = replacementCameraData.CameraCalData;

            // All old curve keys are removed first, so a shorter curve leaves no stale point keys
            // behind.
            ini_data.Sections["Camera_Cal_Data"].RemoveAllKeys();
            // "points" holds the curve length. A curve of 3 points writes points=3, then keys
            // point_1 to point_3.
            ini_data["Camera_Cal_Data"]["points"] = replacementCamCalData.NumCameraCurvePoints.ToString();

            int curvePointNumber = 1;
            foreach (var item in replacementCamCalData.CameraCurve)
            {
                // Each value is "pixel,angle", numbered in curve order from 1.
                ini_data["Camera_Cal_Data"][string.Format("point_{0}", curvePointNumber++)] = string.Format("{0},{1}", item.FPixel, item.FAngle);
            }

            ini_data.Sections["Camera_Board_Info"]["serial_number"] = replacementCameraData.CameraBoardInfo.CameraBoard.SerialNumber;
            // Written to the caller's path, not back to the template path.
            parser.WriteFile(replacementCalFilePath, ini_data, null);
        }

        /// <summary>
        /// Exports one PDF per camera by showing only that camera's line and peak series and
        /// exporting the shared plot model, then hiding them again; it returns the four paths in
        /// camera order. Afterwards RefreshPlot recomputes visibility from the selection
        /// properties, so the final view follows Cam*Selected and PlotDetectedPeaks.
        /// </summary>
        private List<string> SaveAllLinesToPdfs(string baseFileName, string destinationPath)
        {
            List<string> fileNames = new List<string>();

            //Determine Original Camera Selections
            bool cam1selected = Cam1Line.IsVisible;
            // Only line visibility is recorded; peak series are later restored to match their
            // line.
            bool cam2selected = Cam2Line.IsVisible;
            bool cam3selected = Cam3Line.IsVisible;
            bool cam4selected = Cam4Line.IsVisible;

            //Set all lines to invisible
            Cam1Line.IsVisible = false;
            Cam1Peaks.IsVisible = false;
            Cam2Line.IsVisible = false;
            Cam2Peaks.IsVisible = false;
            Cam3Line.IsVisible = false;
            Cam3Peaks.IsVisible = false;
            Cam4Line.IsVisible = false;
            Cam4Peaks.IsVisible = false;

            //activate one at a time and save each camera's plot to pdf

            //Cam1

            Cam1Line.IsVisible = true;
            Cam1Peaks.IsVisible = true;
            // File names are the base name plus "Cam1Plot.pdf" with no separator, for example
            // "<serial>_<time>Cam1Plot.pdf".
            var cam1PdfFileName = Path.Combine(destinationPath, baseFileName + "Cam1Plot.pdf");
            fileNames.Add(cam1PdfFileName);

            using (var fileStream = File.Create(cam1PdfFileName))
            {
                // Width and Height are the model's current rendered size, so each PDF matches the
                // plot on screen.
                new PdfExporter { Width = _calPlotModel.Width, Height = _calPlotModel.Height }.Export(_calPlotModel, fileStream);
            }

            //Cam2

            Cam1Line.IsVisible = false;
            Cam1Peaks.IsVisible = false;
            Cam2Line.IsVisible = true;
            Cam2Peaks.IsVisible = true;

            var cam2PdfFileName = Path.Combine(destinationPath, baseFileName + "Cam2Plot.pdf");
            fileNames.Add(cam2PdfFileName);

            using (var fileStream = File.Create(cam2PdfFileName))
            {
                new PdfExporter { Width = _calPlotModel.Width, Height = _calPlotModel.Height }.Export(_calPlotModel, fileStream);
            }

            //Cam3

            Cam2Line.IsVisible = false;
            Cam2Peaks.IsVisible = false;
            Cam3Line.IsVisible = true;
            Cam3Peaks.IsVisible = true;

            var cam3PdfFileName = Path.Combine(destinationPath, baseFileName + "Cam3Plot.pdf");
            fileNames.Add(cam3PdfFileName);

            using (var fileStream = File.Create(cam3PdfFileName))
            {
                new PdfExporter { Width = _calPlotModel.Width, Height = _calPlotModel.Height }.Export(_calPlotModel, fileStream);
            }

            //Cam4

            Cam3Line.IsVisible = false;
            Cam3Peaks.IsVisible = false;
            Cam4Line.IsVisible = true;
            Cam4Peaks.IsVisible = true;

            string cam4PdfFileName = Path.Combine(destinationPath, baseFileName + "Cam4Plot.pdf");
            fileNames.Add(cam4PdfFileName);

            using (var fileStream = File.Create(cam4PdfFileName))
            {
                new PdfExporter { Width = _calPlotModel.Width, Height = _calPlotModel.Height }.Export(_calPlotModel, fileStream);
            }

            // Hidden again before the recorded visibility is put back below.
            Cam4Line.IsVisible = false;
            Cam4Peaks.IsVisible = false;

            //Revert back to initial Camera Selection
            Cam1Line.IsVisible = cam1selected;
            Cam1Peaks.IsVisible = cam1selected;
            Cam2Line.IsVisible = cam2selected;
            Cam2Peaks.IsVisible = cam2selected;
            Cam3Line.IsVisible = cam3selected;
            Cam3Peaks.IsVisible = cam3selected;
            Cam4Line.IsVisible = cam4selected;
            Cam4Peaks.IsVisible = cam4selected;

            // Redraws with data; RefreshPlot also resets every series from the selection
            // properties.
            RefreshPlot(UpdateData: true);

            return fileNames;
        }

        /// <summary>
        /// Shows camera 1's line and peaks and exports the model to the given path. Other series
        /// keep their current visibility, and camera 1 stays visible afterwards. Returns the path
        /// it was given.
        /// </summary>
        private string SaveReplacementCameraPlotToPdf(string replacementPlotFileName)
        {
            //Cam1
            Cam1Line.IsVisible = true;
            Cam1Peaks.IsVisible = true;

            // File.Create overwrites any file already at this path.
            using (var fileStream = File.Create(replacementPlotFileName))
            {
                new PdfExporter { Width = _calPlotModel.Width, Height = _calPlotModel.Height }.Export(_calPlotModel, fileStream);
            }

            return replacementPlotFileName;
        }

        /// <summary>
        /// Replacement save. It checks only camera 1's peaks, builds ReplacementCameraData from
        /// camera 1's curve and the replacement serial, writes local files and a PDF, optionally
        /// copies to the USB folder, uploads, and then clears the USB folder and serial for the
        /// next camera. Nothing is written to the hub.
        /// </summary>
        private async Task SaveSingleCameraPreCalibrationAsync()
        {
            LocalSaveSuccess = false;
            // The flash drive result starts as failed, so an exception during the copy leaves it
            // failed rather than skipped.
            FlashDriveStepResult = PreCalTestStepResult.TEST_FAILED;
            AwsSaveSuccess = false;

            // Camera 1 must match its expected list and tolerance. On failure no results dialog
            // opens.
            if (!CheckCameraPeaksMatchExpected(G3lsCal.Cam1.Peaks, ExpectedCam1FloorMarkerList, ExpectedCam1Tolerance, CameraSelection.Camera1, C1StartPixel, C1StopPixel))
            {
                ShowSavedFailed = true;
                return;
            }

            // Errors outside the inner try blocks, such as a failed folder creation below, land in
            // the outer catch and set ShowSavedFailed.
            try
            {
                //Save Manufacturing Cam and Hub Serial Numbers
                ReplacementCameraData replacementCameraData = new ReplacementCameraData();
                // The curve comes from camera 1's calibration points, so the replacement board is
                // calibrated in camera 1's position.
                replacementCameraData.CameraCalData = GetCalDataFromCalPoints(G3lsCal.Cam1.CalPoints);
                replacementCameraData.CameraBoardInfo = new CameraBoardInfo();
                replacementCameraData.CameraBoardInfo.CameraSelection = CameraSelection.Camera1;
                replacementCameraData.CameraBoardInfo.CameraBoard = new BoardInfo();
                replacementCameraData.CameraBoardInfo.CameraBoard.SerialNumber = ReplacementCameraSerial;
                replacementCameraData.CameraCalData = GetCalDataFromCalPoints(G3lsCal.Cam1.CalPoints);

                //Save data locally as json and bin file
                //Save and upload to AWS
                string camSerial = ReplacementCameraSerial;
                DateTime utcNow = DateTime.UtcNow;
                Timestamp timestamp = Timestamp.FromDateTime(utcNow);
                string beginTimeString = utcNow.ToString(Constants.TEST_TIME_FORMAT_STRING);
                // Names use the camera serial rather than the hub serial: "<camera
                // serial>_<time>".
                string onlySerialNumberAndDateBaseName = camSerial + "_" + beginTimeString;
                string replacementCameraCalBaseFileName = onlySerialNumberAndDateBaseName + "_ReplacementCameraPreCalData";
                // Each replacement save gets its own folder under
                // ReplacementCamPreCalCalUploadBackup.
                string replacementCamCalLocalBackupFolder = Path.Combine(ReplacementCameraCalFolderPath, "ReplacementCamPreCalCalUploadBackup", onlySerialNumberAndDateBaseName);
                if (!Directory.Exists(replacementCamCalLocalBackupFolder))
                {
                    Directory.CreateDirectory(replacementCamCalLocalBackupFolder);
                }

                string replacementCamCalLocalBinaryFileName = Path.Combine(replacementCamCalLocalBackupFolder, replacementCameraCalBaseFileName + ".bin");
                string replacementCamCalLocalJSONBackupFileName = Path.Combine(replacementCamCalLocalBackupFolder, replacementCameraCalBaseFileName + ".json");
                string replacementCamCalLocalReportLogFileName = Path.Combine(replacementCamCalLocalBackupFolder, onlySerialNumberAndDateBaseName + "-Replacement_Camera_Pre_Calibration_Report.log");
                string replacementPdfFileName = Path.Combine(replacementCamCalLocalBackupFolder, onlySerialNumberAndDateBaseName + "-Replacement_Camera_Pre_Calibration_Plot.pdf");
                string pdfFileName = "";

                try
                {
                    Directory.CreateDirectory(replacementCamCalLocalBackupFolder);

                    using (var output = File.Create(replacementCamCalLocalBinaryFileName))
                    {
                        //Binary file for Hub
                        replacementCameraData.WriteTo(output);
                    }
                    //Json file for visibility in case we do need to modify
                    JsonFileHelper.WriteProtobufToJsonFile(replacementCameraData, replacementCamCalLocalJSONBackupFileName);

                    // pdfFileName stays empty if the local step fails before this line, and
                    // uploading it then fails in the upload catch.
                    pdfFileName = SaveReplacementCameraPlotToPdf(replacementPdfFileName);

                    //Report File
                    StreamWriter sw = new StreamWriter(replacementCamCalLocalReportLogFileName, false);
                    string computerName = Environment.MachineName ?? "";
                    sw.Write("");
                    sw.WriteLine("Replacement Camera Pre Calibration Report");
                    sw.WriteLine("Hub Serial Number: " + HubSerial);
                    sw.WriteLine("Operator Name: " + OperatorNameIDTextBoxValue);
                    sw.WriteLine("Date-Time: " + beginTimeString);
                    sw.WriteLine("System: " + computerName);
                    // The report records where the USB copy went, or that no folder was chosen.
                    if (!string.IsNullOrEmpty(UsbDriveFolderString))
                    {
                        sw.WriteLine("Location of USB Upload: " + UsbDriveFolderString + "");
                    }
                    else
                    {
                        sw.WriteLine("User did not select a USB Flash drive upload folder");
                    }
                    sw.WriteLine("");
                    sw.Close();

                    // Reached only when the binary, JSON, PDF and report were all written.
                    LocalSaveSuccess = true;

                }
                catch (Exception e)
                {
                    Log.Record(LineViewLogLevel.CRITICAL, LineViewLogCategory.NAVIGATION, "Replacement Camera Pre Calibration Local Save Failure: " + e.Message);
                }

                //Save to Flash Drive if selected
                try
                {
                    // Files are copied from the local backup, so this step needs the local save to
                    // have written them. Copies are renamed to the bare "<serial>_<time>" base
                    // name and overwrite existing files.
                    if (!string.IsNullOrEmpty(UsbDriveFolderString))
                    {
                        string usbSavePath = Path.Combine(UsbDriveFolderString, onlySerialNumberAndDateBaseName);
                        if (!Directory.Exists(usbSavePath))
                        {
                            Directory.CreateDirectory(usbSavePath);
                        }

                        //Copy the files to the USB drive
                        File.Copy(replacementCamCalLocalBinaryFileName,
                            Path.Combine(usbSavePath, onlySerialNumberAndDateBaseName + ".bin"), true);
                        File.Copy(replacementCamCalLocalJSONBackupFileName,
                            Path.Combine(usbSavePath, onlySerialNumberAndDateBaseName + ".json"), true);

                        FlashDriveStepResult = PreCalTestStepResult.TEST_PASSED;
                    }
                    else
                    {
                        // No folder chosen counts as skipped rather than failed.
                        FlashDriveStepResult = PreCalTestStepResult.TEST_SKIPPED;
                    }
                }
                catch (Exception e)
                {
                    Log.Record(LineViewLogLevel.CRITICAL, LineViewLogCategory.NAVIGATION, "Replacement Camera Pre Calibration Flash Drive Save Failure: " + e.Message);
                }

                // S3 folder is REPLACEMENT_CAM_PRE_CALIBRATION_S3_FOLDER_NAME plus "/<camera
                // serial>_<time>".
                Log.Record(LineViewLogLevel.INFO, LineViewLogCategory.CLOUD, "Sending Replacement Camera Pre Calibration to AWS at path: " + REPLACEMENT_CAM_PRE_CALIBRATION_S3_FOLDER_NAME + "/" + onlySerialNumberAndDateBaseName);
                try
                {
                    await _awsService.SendToS3(replacementCamCalLocalBinaryFileName, REPLACEMENT_CAM_PRE_CALIBRATION_S3_FOLDER_NAME + "/" + onlySerialNumberAndDateBaseName, Path.GetFileName(replacementCamCalLocalBinaryFileName));
                    await _awsService.SendToS3(replacementCamCalLocalJSONBackupFileName, REPLACEMENT_CAM_PRE_CALIBRATION_S3_FOLDER_NAME + "/" + onlySerialNumberAndDateBaseName, Path.GetFileName(replacementCamCalLocalJSONBackupFileName));
                    await _awsService.SendToS3(replacementCamCalLocalReportLogFileName, REPLACEMENT_CAM_PRE_CALIBRATION_S3_FOLDER_NAME + "/" + onlySerialNumberAndDateBaseName, Path.GetFileName(replacementCamCalLocalReportLogFileName));
                    await _awsService.SendToS3(pdfFileName, REPLACEMENT_CAM_PRE_CALIBRATION_S3_FOLDER_NAME + "/" + onlySerialNumberAndDateBaseName, Path.GetFileName(pdfFileName));
                    // The ini used for this run is uploaded as well, alongside the data, report
                    // and plot.
                    await _awsService.SendToS3(PreCalibrationIniFilePath, REPLACEMENT_CAM_PRE_CALIBRATION_S3_FOLDER_NAME + "/" + onlySerialNumberAndDateBaseName, Path.GetFileName(PreCalibrationIniFilePath));

                    Log.Record(LineViewLogLevel.INFO, LineViewLogCategory.CLOUD, "Replacement Camera Pre calibration AWS S3 Send Completed...");
                    AwsSaveSuccess = true;
                }
                catch (Exception e)
                {
                    Log.Record(LineViewLogLevel.CRITICAL, LineViewLogCategory.CLOUD, "Replacement Camera Pre Calibration Failed to upload to AWS: " + e.Message);
                }

                // Published here too, although this flow writes nothing to the hub.
                _eventAggregator.GetEvent<UpdateManufacturingInfoEvent>().Publish();

                ShowSavedSuccess = true;
                // Clearing both fields revalidates, so ReplacementSerialNumbersGathered turns
                // false and the next camera needs its serial entered.
                UsbDriveFolderString = "";
                ReplacementCameraSerial = "";
            }
            catch (Exception e)
            {
                // The same log text as the full save is used for this flow's outer failure.
                ShowSavedFailed = true;
                Log.Record(LineViewLogLevel.WARNING, LineViewLogCategory.INSTALLER, "Failed to SavePreCalibration(): " + e.Message);
            }

            // The results dialog opens after every attempt that passed the peak check.
            ShowReplacementCameraPreCalibrationSaveResultDialog = true;
            HasSingleCameraPreCalibrationRan = false;
        }

        /// <summary>
        /// Passes only if the detected peak count equals the expected count and every peak at index
        /// i lies within expected[i] plus or minus the tolerance, ends included. Example: expected
        /// 812 with tolerance 5 accepts 807 to 817 and rejects 818. The first failure is logged,
        /// shown in a message box and ends the check; the two counts are logged at CRITICAL level
        /// before any comparison.
        /// </summary>
        private bool CheckCameraPeaksMatchExpected(ObservableCollection<G3LSCalibration.Peak> peakData, List<int> expectedCameraPeaks, int expectedTolerance, CameraSelection camSelection, int startPixel, int stopPixel)
        {
            bool pass = true;

            Log.Record(LineViewLogLevel.CRITICAL, LineViewLogCategory.INSTALLER, String.Format("{0} Expected: Camera Peaks: {1}, Calculated Camera Peaks: {2}",
                camSelection, expectedCameraPeaks.Count, peakData.Count));

            // Peaks and expected values are paired by index, so the counts must be equal before
            // any pixel is compared.
            if (peakData.Count != expectedCameraPeaks.Count)
            {
                pass = false;
                string errMsg = string.Format("{0} Pre Calibration Number of Peaks Failure:\nExpected {1} peaks - found {2}", camSelection, expectedCameraPeaks.Count, peakData.Count);
                Log.Record(LineViewLogLevel.CRITICAL, LineViewLogCategory.INSTALLER, errMsg);
                MessageBox.Show(errMsg, "Pre Calibration: Number of Peaks Failure", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false; //exit parsing if these don't match as other logic is critical issue
            }
            else
            {
                pass = true;
            }

            if (pass)
            {
                for (int i = 0; i < peakData.Count; i++)
                {
                    var peak = peakData[i];
                    var expectedPeak = expectedCameraPeaks[i];

                    // Both bounds are inclusive.
                    if (peak.Pixel < expectedPeak - expectedTolerance || peak.Pixel > expectedPeak + expectedTolerance)
                    {
                        pass = false;
                        string errMsg = string.Format("Pre Calibration Pixel Peak Failure\nCamera {0} peak # {1} expected value: {2}, peak value {3} (tolerance = {4})", camSelection, i + 1, expectedPeak, peak.Pixel, expectedTolerance);
                        Log.Record(LineViewLogLevel.CRITICAL, LineViewLogCategory.INSTALLER, errMsg);
                        MessageBox.Show(errMsg, "Pre Calibration: Pixel Peak failure", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return false;
                    }
                }
            }

            return pass;
        }

        /// <summary>
        /// Sends the data to the hub, reads it back and throws if any of the four camera curves
        /// differs. Only the curves are compared; the other settings are not checked.
        /// </summary>
        private void SaveAndVerifyPreCalToHub(PreCalibrationData preCalDataToSave)
        {
            //PreCal save
            SavePreCalibrationDataRequest savePreCalibrationDataRequest = new SavePreCalibrationDataRequest();
            savePreCalibrationDataRequest.PreCalibrationData = preCalDataToSave;
            // The request built here is separate from the one SavePreCalibrationAsync writes to
            // disk, but both carry the same PreCalibrationData.
            _grpcService.HubInterface.SavePreCalibrationData(savePreCalibrationDataRequest);

            // Cal value verification 
            PreCalibrationData retrievedPreCalibration = _grpcService.HubInterface.RetrievePreCalibrationData(new RetrievePreCalibrationDataRequest()).PreCalibrationData;

            // Protobuf messages compare by value, so every point's pixel and angle must come back
            // exactly as sent.
            if (!retrievedPreCalibration.CalibrationData.Camera1CalData.Equals(preCalDataToSave.CalibrationData.Camera1CalData) ||
                !retrievedPreCalibration.CalibrationData.Camera2CalData.Equals(preCalDataToSave.CalibrationData.Camera2CalData) ||
                !retrievedPreCalibration.CalibrationData.Camera3CalData.Equals(preCalDataToSave.CalibrationData.Camera3CalData) ||
                !retrievedPreCalibration.CalibrationData.Camera4CalData.Equals(preCalDataToSave.CalibrationData.Camera4CalData))
            {
                throw new Exception("Failed to save Pre-Calibration data: Attempted to save " + preCalDataToSave.ToString() +
                    ", but retrieved Pre Cal hub data: " + retrievedPreCalibration.ToString());
            }
        }

        /// <summary>
        /// Sends manufacturing info, reads it back and throws unless the whole message equals what
        /// was sent, so a hub that changes or adds any field fails the check. Returns the request
        /// unchanged.
        /// </summary>
        private SetManufacturingInfoRequest SaveAndVerifyManufacturingInfo(SetManufacturingInfoRequest setManufacturingInfoRequest)
        {
            //Manufacturing Info Save
            _grpcService.HubInterface.SetManufacturingInfo(setManufacturingInfoRequest);

            // Verification
            ManufacturingInfo retrievedManufacturingInfo = _grpcService.HubInterface.GetManufacturingInfo(new GetManufacturingInfoRequest()).ManufacturingInfo;
            if (!retrievedManufacturingInfo.Equals(setManufacturingInfoRequest.ManufacturingInfo))
            {
                throw new Exception("Failed to save Manufacturing data: Attempted to save " + setManufacturingInfoRequest.ManufacturingInfo.ToString() +
                   ", but retrieved Pre Cal hub data: " + retrievedManufacturingInfo.ToString());
            }

            return setManufacturingInfoRequest;
        }

        /// <summary>
        /// Converts calibration points into a protobuf curve in the same order, with their count as
        /// NumCameraCurvePoints. A negative Pixel makes Convert.ToUInt32 throw OverflowException.
        /// </summary>
        private static CameraCalData GetCalDataFromCalPoints(ObservableCollection<G3LSCalibration.CalPoint> calPoints)
        {
            CameraCalData camCalData = new CameraCalData();
            camCalData.NumCameraCurvePoints = (uint)calPoints.Count;

            foreach (var item in calPoints)
            {
                CalCurvePoint calCurvePoint = new CalCurvePoint();
                calCurvePoint.FAngle = item.Angle;
                calCurvePoint.FPixel = Convert.ToUInt32(item.Pixel);
                camCalData.CameraCurve.Add(calCurvePoint);
            }

            return camCalData;
        }

        /// <summary>
        /// Command targets for the camera buttons; each resets the selection through
        /// CameraSelectionChanged.
        /// </summary>
        private void SetCam1Active()
        {
            CameraSelectionChanged(CameraSelection.Camera1);
        }

        private void SetCam2Active()
        {
            CameraSelectionChanged(CameraSelection.Camera2);
        }

        private void SetCam3Active()
        {
            CameraSelectionChanged(CameraSelection.Camera3);
        }

        private void SetCam4Active()
        {
            CameraSelectionChanged(CameraSelection.Camera4);
        }

        /// <summary>
        /// Adds all cameras on top of the current selection and leaves the single-camera flags as
        /// they are.
        /// </summary>
        private void SetAllCamerasActive()
        {
            ShowAllCamerasSelected = true;
            RefreshPlot();
        }

        /// <summary>
        /// Reads the stored pre-calibration from the hub and shows it in a message box: calibration
        /// date, wall and floor marker values, and the four curves. The start and stop pixel lines
        /// print this view model's ini values, not fields from the hub data.
        /// </summary>
        private void ShowPreCalDialog()
        {
            //Pull values from the hub directly
            RetrievePreCalibrationDataRequest request = new RetrievePreCalibrationDataRequest();
            PreCalibrationData preCalData = _grpcService.HubInterface.RetrievePreCalibrationData(request).PreCalibrationData;
            // Only a missing PreCalibrationData is handled here; the hub call above has no catch.
            if (preCalData == null)
            {
                MessageBox.Show("Failed to retrieve pre-calibration data from hub.", "Pre Calibration ", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            string _preCalHubFromDBString = "Pre Calibration Data from connected hub:\n\n";
            DateTime dt = preCalData.CalibrationData.CalibrationDate.ToDateTime();
            _preCalHubFromDBString += "Pre Cal Date Time: " + dt.ToString(Constants.TEST_TIME_FORMAT_STRING) + "\n\n";
            _preCalHubFromDBString += string.Format("C1 Start: {0}\n", C1StartPixel);
            _preCalHubFromDBString += string.Format("C1 Stop: {0}\n", C1StopPixel);
            _preCalHubFromDBString += string.Format("C2 Start: {0}\n", C2StartPixel);
            _preCalHubFromDBString += string.Format("C2 Stop: {0}\n", C2StopPixel);
            _preCalHubFromDBString += string.Format("C3 Start: {0}\n", C3StartPixel);
            _preCalHubFromDBString += string.Format("C3 Stop: {0}\n", C3StopPixel);
            _preCalHubFromDBString += string.Format("C4 Start: {0}\n", C4StartPixel);
            _preCalHubFromDBString += string.Format("C4 Stop: {0}\n\n", C4StopPixel);

            _preCalHubFromDBString += "Wall Markers:\n";
            // The marker lines print Marker.Distance, which SavePreCalibrationAsync fills with
            // wall heights and floor distances.
            foreach (var item in preCalData.WallMarkers)
            {
                _preCalHubFromDBString += string.Format("{0}\n", item.Distance);
            }

            _preCalHubFromDBString += "\nFloor Markers:\n";
            foreach (var item in preCalData.FloorMarkers)
            {
                _preCalHubFromDBString += string.Format("{0}\n", item.Distance);
            }

            _preCalHubFromDBString += "\nCam 1 Curve:\n";
            foreach (var item in preCalData.CalibrationData.Camera1CalData.CameraCurve)
            {
                _preCalHubFromDBString += string.Format("pixel = {0}, angle = {1}\n", item.FPixel, item.FAngle);
            }

            _preCalHubFromDBString += "\nCam 2 Curve:\n";
            foreach (var item in preCalData.CalibrationData.Camera2CalData.CameraCurve)
            {
                _preCalHubFromDBString += string.Format("pixel = {0}, angle = {1}\n", item.FPixel, item.FAngle);
            }

            _preCalHubFromDBString += "\nCam 3 Curve:\n";
            foreach (var item in preCalData.CalibrationData.Camera3CalData.CameraCurve)
            {
                _preCalHubFromDBString += string.Format("pixel = {0}, angle = {1}\n", item.FPixel, item.FAngle);
            }

            _preCalHubFromDBString += "\nCam 4 Curve:\n";
            foreach (var item in preCalData.CalibrationData.Camera4CalData.CameraCurve)
            {
                _preCalHubFromDBString += string.Format("pixel = {0}, angle = {1}\n", item.FPixel, item.FAngle);
            }

            MessageBox.Show(_preCalHubFromDBString, "Pre Calibration ", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Clears both result flags, so whichever results dialog is open closes.
        /// </summary>
        private void CloseSaveResultsDialog()
        {
            ShowPreCalibrationSaveResultDialog = false;
            ShowReplacementCameraPreCalibrationSaveResultDialog = false;
        }

        /// <summary>
        /// Copies each camera's raw line into its plot series and its LineData array on the UI
        /// thread, then redraws; the sample index becomes the x value. A null frame changes
        /// nothing, so LineData keeps the previous samples.
        /// </summary>
        private void ProcessRawData(G3lsRawData newRawData)
        {
            if (newRawData == null)
            {
                return;
            }


            // Dispatcher.Invoke blocks until the UI thread has run the block, so all four cameras
            // are updated before RefreshPlot below.
            Application.Current.Dispatcher.Invoke(() =>
            {
                //Calibration Info & Plots
                Cam1Line.Points.Clear();
                // LineData is zeroed in full before copying, so a shorter line leaves zeros after
                // its end rather than old samples.
                Array.Clear(G3lsCal.Cam1.LineData, 0, G3lsCal.Cam1.LineData.Length);
                if (newRawData.C1Line.Length > 0)
                {
                    int i = 0;
                    foreach (var item in newRawData.C1Line)
                    {
                        // At most PlotRange samples are copied; the break below stops at that
                        // count.
                        Cam1Line.Points.Add(new DataPoint(i, item));
                        G3lsCal.Cam1.LineData[i] = item;
                        // Stops at PlotRange points. LineData entries beyond the received length
                        // stay cleared.
                        if (++i == G3LSCalibration.PlotRange)
                        {
                            break;
                        }
                    }
                }
            });
            Application.Current.Dispatcher.Invoke(() =>
            {
                //Calibration Info & Plots
                Cam2Line.Points.Clear();
                Array.Clear(G3lsCal.Cam2.LineData, 0, G3lsCal.Cam2.LineData.Length);
                if (newRawData.C2Line.Length > 0)
                {
                    int i = 0;
                    foreach (var item in newRawData.C2Line)
                    {
                        Cam2Line.Points.Add(new DataPoint(i, item));
                        G3lsCal.Cam2.LineData[i] = item;
                        if (++i == G3LSCalibration.PlotRange)
                        {
                            break;
                        }
                    }
                }
            });
            Application.Current.Dispatcher.Invoke(() =>
            {
                //Calibration Info & Plots
                Cam3Line.Points.Clear();
                Array.Clear(G3lsCal.Cam3.LineData, 0, G3lsCal.Cam3.LineData.Length);
                if (newRawData.C3Line.Length > 0)
                {
                    int i = 0;
                    foreach (var item in newRawData.C3Line)
                    {
                        Cam3Line.Points.Add(new DataPoint(i, item));
                        G3lsCal.Cam3.LineData[i] = item;
                        if (++i == G3LSCalibration.PlotRange)
                        {
                            break;
                        }
                    }
                }
            });
            Application.Current.Dispatcher.Invoke(() =>
            {
                //Calibration Info & Plots
                Cam4Line.Points.Clear();
                Array.Clear(G3lsCal.Cam4.LineData, 0, G3lsCal.Cam4.LineData.Length);
                if (newRawData.C4Line.Length > 0)
                {
                    int i = 0;
                    foreach (var item in newRawData.C4Line)
                    {
                        Cam4Line.Points.Add(new DataPoint(i, item));
                        G3lsCal.Cam4.LineData[i] = item;
                        if (++i == G3LSCalibration.PlotRange)
                        {
                            break;
                        }
                    }
                }
            });

            // Called with its default of true, so the plot re-reads the new series points.
            RefreshPlot();

        }

        /// <summary>
        /// For each camera, finds peaks in LineData, rebuilds the peak series and writes each
        /// peak's pixel into the matching calibration point, then updates ReviewedAllCameras and
        /// redraws. It runs after ProcessRawData and, for a fresh run, after UpdateMarkerValues.
        /// </summary>
        private void PerformPeakAnalysis()
        {
            int j = 0;
            // Each camera's pass sets one high bit of _reviewCount: 0x10 for camera 1 up to 0x80
            // for camera 4.
            _reviewCount |= 0b00010000;
            G3lsCal.Cam1.Peaks.Clear();
            // Peaks is replaced by the collection FindAllPeaks returns; the Clear above only
            // empties the old one.
            G3lsCal.Cam1.Peaks = G3LSCalibration.FindAllPeaks(G3lsCal.Cam1.LineData);
            //CalPoints values are now set when markers are updated and do not change during FindAllPeaks
            //See FindAllPeaks(...) for more details

            //Plot
            Cam1Peaks.Points.Clear();
            // Pixel indices are walked while matching Peaks[j] in turn, so peaks must be in
            // ascending pixel order and within LineData. A peak that is not is never matched, and
            // the peaks after it go unrecorded.
            if (G3lsCal.Cam1.Peaks.Count > 0)
            {
                for (int i = 0; i < G3lsCal.Cam1.LineData.Length; i++)
                {
                    // Example: peaks at 100 and 250 add points 0 to 99 at 1000, point 100 at the
                    // signal value, 101 to 249 at 1000 and point 250 at the signal value, then the
                    // loop stops. Pixel 100 goes to CalPoints[0] and 250 to CalPoints[1].
                    if (i == G3lsCal.Cam1.Peaks[j].Pixel)
                    {
                        // Reads Cam1Line.Points[i], so the line series must already hold at least
                        // i + 1 points from ProcessRawData.
                        Cam1Peaks.Points.Add(new DataPoint(i, Cam1Line.Points[i].Y));
                        // Peaks beyond the number of calibration points are plotted but not
                        // stored. With fewer peaks, the remaining points keep pixel 0 from
                        // CalculateValues, or earlier values if the markers were not rebuilt.
                        if (j < G3lsCal.Cam1.CalPoints.Count)
                        {
                            G3lsCal.Cam1.CalPoints[j].Pixel = i;
                        }
                        // Stops right after the last peak, so the peak series ends at that pixel.
                        if (++j == G3lsCal.Cam1.Peaks.Count)
                        {
                            break;
                        }
                    }
                    else
                    {
                        // Non-peak pixels get y = 1000, above the y-axis maximum of 300, so the
                        // dotted series appears as drops from the top of the plot down to each
                        // peak.
                        Cam1Peaks.Points.Add(new DataPoint(i, 1000));
                    }
                }
            }
            /********************************************************/

            j = 0;
            // Cameras 2, 3 and 4 follow the same steps with their own bit, data and series.
            _reviewCount |= 0b00100000;
            G3lsCal.Cam2.Peaks.Clear();
            G3lsCal.Cam2.Peaks = G3LSCalibration.FindAllPeaks(G3lsCal.Cam2.LineData);
            //CalPoints values are now set when markers are updated and do not change during FindAllPeaks
            //See FindAllPeaks(...) for more details

            //Plot
            Cam2Peaks.Points.Clear();
            if (G3lsCal.Cam2.Peaks.Count > 0)
            {
                for (int i = 0; i < G3lsCal.Cam2.LineData.Length; i++)
                {
                    if (i == G3lsCal.Cam2.Peaks[j].Pixel)
                    {
                        Cam2Peaks.Points.Add(new DataPoint(i, Cam2Line.Points[i].Y));
                        if (j < G3lsCal.Cam2.CalPoints.Count)
                        {
                            G3lsCal.Cam2.CalPoints[j].Pixel = i;
                        }
                        if (++j == G3lsCal.Cam2.Peaks.Count)
                        {
                            break;
                        }
                    }
                    else
                    {
                        Cam2Peaks.Points.Add(new DataPoint(i, 1000));
                    }
                }
            }
            /********************************************************/

            j = 0;
            _reviewCount |= 0b01000000;
            G3lsCal.Cam3.Peaks.Clear();
            G3lsCal.Cam3.Peaks = G3LSCalibration.FindAllPeaks(G3lsCal.Cam3.LineData);
            //CalPoints values are now set when markers are updated and do not change during FindAllPeaks
            //See FindAllPeaks(...) for more details

            //Plot
            Cam3Peaks.Points.Clear();
            if (G3lsCal.Cam3.Peaks.Count > 0)
            {
                for (int i = 0; i < G3lsCal.Cam3.LineData.Length; i++)
                {
                    if (i == G3lsCal.Cam3.Peaks[j].Pixel)
                    {
                        Cam3Peaks.Points.Add(new DataPoint(i, Cam3Line.Points[i].Y));
                        if (j < G3lsCal.Cam3.CalPoints.Count)
                        {
                            G3lsCal.Cam3.CalPoints[j].Pixel = i;
                        }
                        if (++j == G3lsCal.Cam3.Peaks.Count)
                        {
                            break;
                        }
                    }
                    else
                    {
                        Cam3Peaks.Points.Add(new DataPoint(i, 1000));
                    }
                }
            }
            /********************************************************/

            j = 0;
            _reviewCount |= 0b10000000;
            G3lsCal.Cam4.Peaks.Clear();
            G3lsCal.Cam4.Peaks = G3LSCalibration.FindAllPeaks(G3lsCal.Cam4.LineData);
            //CalPoints values are now set when markers are updated and do not change during FindAllPeaks
            //See FindAllPeaks(...) for more details

            //Plot
            Cam4Peaks.Points.Clear();
            if (G3lsCal.Cam4.Peaks.Count > 0)
            {
                for (int i = 0; i < G3lsCal.Cam4.LineData.Length; i++)
                {
                    if (i == G3lsCal.Cam4.Peaks[j].Pixel)
                    {
                        Cam4Peaks.Points.Add(new DataPoint(i, Cam4Line.Points[i].Y));
                        if (j < G3lsCal.Cam4.CalPoints.Count)
                        {
                            G3lsCal.Cam4.CalPoints[j].Pixel = i;
                        }
                        if (++j == G3lsCal.Cam4.Peaks.Count)
                        {
                            break;
                        }
                    }
                    else
                    {
                        Cam4Peaks.Points.Add(new DataPoint(i, 1000));
                    }
                }
            }

            // True only once all four cameras have been viewed and a peak pass has run.
            ReviewedAllCameras = _reviewCount == 0xFF;
            // Redraws with data so the rebuilt peak series appear.
            RefreshPlot();
        }

        /// <summary>
        /// Returns the current raw frame from the hub, or null when not connected or when the call
        /// throws; errors are logged at WARNING level.
        /// </summary>
        private G3lsRawData GetRawData()
        {
            G3lsRawData result = null;
            try
            {
                if (_grpcService.Connected)
                {
                    result = _grpcService.HubInterface.GetG3lsRawData(new Google.Protobuf.WellKnownTypes.Empty());
                }
            }
            catch (Exception e)
            {
                Log.Record(LineViewLogLevel.WARNING, LineViewLogCategory.INSTALLER, "GetRawData() -> GRPC Error: " + e.Message);
                return result;
            }

            return result;
        }

        /// <summary>
        /// True unless a calibration point of the given camera, 1 to 4, still has pixel 0. Any
        /// other index returns true.
        /// </summary>
        private bool CheckPeakValues(int CameraIndex)
        {
            switch (CameraIndex)
            {
                case 1:
                    foreach (var item in G3lsCal.Cam1.CalPoints)
                    {
                        if (item.Pixel == 0)
                        {
                            return false;
                        }
                    }
                    break;
                case 2:
                    foreach (var item in G3lsCal.Cam2.CalPoints)
                    {
                        if (item.Pixel == 0)
                        {
                            return false;
                        }
                    }
                    break;
                case 3:
                    foreach (var item in G3lsCal.Cam3.CalPoints)
                    {
                        if (item.Pixel == 0)
                        {
                            return false;
                        }
                    }
                    break;
                case 4:
                    foreach (var item in G3lsCal.Cam4.CalPoints)
                    {
                        if (item.Pixel == 0)
                        {
                            return false;
                        }
                    }
                    break;
                default:
                    break;
            }

            return true;
        }

        /// <summary>
        /// Arriving at the page requests line-of-data tracking mode while the hub is connected.
        /// </summary>
        void INavigationAware.OnNavigatedTo(NavigationContext navigationContext)
        {
            Log.Record(LineViewLogLevel.INFO, LineViewLogCategory.NAVIGATION, "Navigated to PreCalibration");
            if (_grpcService.Connected)
            {
                _grpcService.SetTrackingMode(new SetTrackingModeRequest { TrackingMode = TrackingMode.LineOfData });
            }
        }

        /// <summary>
        /// Returning true makes Prism reuse this instance for every navigation to the page.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Only logs; looping and tracking mode are left as they are.
        /// </summary>
        void INavigationAware.OnNavigatedFrom(NavigationContext navigationContext)
        {
            Log.Record(LineViewLogLevel.INFO, LineViewLogCategory.NAVIGATION, "Navigated from PreCalibration");
        }

        /// <summary>
        /// Builds the plot: a pixel x axis from 0 to PlotRange, a signal y axis from -10 to 300,
        /// four line series and four dotted peak series, all hidden until RefreshPlot shows them.
        /// The controller adds Shift-drag zoom, Ctrl-drag pan and double-click reset.
        /// </summary>
        private void InitializePlotModel()
        {
            var xAxis = new LinearAxis
            {
                Position = AxisPosition.Bottom,
                Maximum = G3LSCalibration.PlotRange,
                Minimum = 0,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot,
                Title = "Pixel",
                IntervalLength = 100,
            };

            _calPlotModel.Axes.Add(xAxis);

            // The fixed y range of -10 to 300 is what lets the 1000 placeholders in the peak
            // series fall off the top.
            var yAxis = new LinearAxis
            {
                Position = AxisPosition.Left,
                Maximum = 300,
                Minimum = -10,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot,
                Title = "Signal",
                IntervalLength = 50,
            };

            _calPlotModel.Axes.Add(yAxis);

            //These are the adtually series that get the data added to them, see ProcessRawData()
            Cam1Line = new LineSeries
            {
                Title = "Cam 1",
                IsVisible = false,
                Color = OxyColor.FromRgb(0, 0, 0),
                CanTrackerInterpolatePoints = false,
                StrokeThickness = 1,
            };
            _calPlotModel.Series.Add(Cam1Line);

            Cam2Line = new LineSeries
            {
                Title = "Cam 2",
                IsVisible = false,
                Color = OxyColor.FromRgb(255, 0, 0),
                CanTrackerInterpolatePoints = false,
                StrokeThickness = 1,
            };
            _calPlotModel.Series.Add(Cam2Line);

            Cam3Line = new LineSeries
            {
                Title = "Cam 3",
                IsVisible = false,
                Color = OxyColor.FromRgb(0, 0, 255),
                CanTrackerInterpolatePoints = false,
                StrokeThickness = 1,
            };
            _calPlotModel.Series.Add(Cam3Line);

            Cam4Line = new LineSeries
            {
                Title = "Cam 4",
                IsVisible = false,
                Color = OxyColor.FromRgb(200, 0, 255),
                CanTrackerInterpolatePoints = false,
                StrokeThickness = 1,
            };
            _calPlotModel.Series.Add(Cam4Line);

            Cam1Peaks = new LineSeries
            {
                Title = "Cam 1 Peaks",
                LineStyle = LineStyle.Dot,
                IsVisible = false,
                Color = OxyColor.FromRgb(120, 120, 120),
                CanTrackerInterpolatePoints = false,
                StrokeThickness = 3,
            };
            _calPlotModel.Series.Add(Cam1Peaks);

            Cam2Peaks = new LineSeries
            {
                Title = "Cam 2 Peaks",
                LineStyle = LineStyle.Dot,
                IsVisible = false,
                Color = OxyColor.FromRgb(255, 120, 120),
                CanTrackerInterpolatePoints = false,
                StrokeThickness = 3,
            };
            _calPlotModel.Series.Add(Cam2Peaks);

            Cam3Peaks = new LineSeries
            {
                Title = "Cam 3 Peaks",
                LineStyle = LineStyle.Dot,
                IsVisible = false,
                Color = OxyColor.FromRgb(120, 120, 255),
                CanTrackerInterpolatePoints = false,
                StrokeThickness = 3,
            };
            _calPlotModel.Series.Add(Cam3Peaks);

            Cam4Peaks = new LineSeries
            {
                Title = "Cam 4 Peaks",
                LineStyle = LineStyle.Dot,
                IsVisible = false,
                Color = OxyColor.FromRgb(200, 120, 255),
                CanTrackerInterpolatePoints = false,
                StrokeThickness = 3,
            };
            _calPlotModel.Series.Add(Cam4Peaks);

            var plotController = new PlotController();
            // A left drag with Shift held draws a zoom rectangle, and with Control held pans the
            // plot.
            plotController.BindMouseDown(OxyMouseButton.Left, OxyModifierKeys.Shift, PlotCommands.ZoomRectangle);
            plotController.BindMouseDown(OxyMouseButton.Left, OxyModifierKeys.Control, PlotCommands.PanAt);
            // The 2 is the click count, so a double left click resets the axes.
            plotController.BindMouseDown(OxyMouseButton.Left, OxyModifierKeys.None, 2, PlotCommands.ResetAt);
            _calPlotController = plotController;
        }

        /// <summary>
        /// Hides every series in the model, peaks included, before RefreshPlot decides what to
        /// show.
        /// </summary>
        private void HideAllSeries()
        {
            foreach (var item in _calPlotModel.Series)
            {
                item.IsVisible = false;
            }
        }

        /// <summary>
        /// Hides every series, then shows each camera's line when that camera or all cameras are
        /// selected, and its peaks only if PlotDetectedPeaks is also on.
        /// </summary>
        private void RefreshPlot(bool UpdateData = true)
        {
            HideAllSeries();

            Cam1Line.IsVisible = Cam1Selected || ShowAllCamerasSelected;
            Cam2Line.IsVisible = Cam2Selected || ShowAllCamerasSelected;
            Cam3Line.IsVisible = Cam3Selected || ShowAllCamerasSelected;
            Cam4Line.IsVisible = Cam4Selected || ShowAllCamerasSelected;
            Cam1Peaks.IsVisible = (Cam1Selected || ShowAllCamerasSelected) && PlotDetectedPeaks;
            Cam2Peaks.IsVisible = (Cam2Selected || ShowAllCamerasSelected) && PlotDetectedPeaks;
            Cam3Peaks.IsVisible = (Cam3Selected || ShowAllCamerasSelected) && PlotDetectedPeaks;
            Cam4Peaks.IsVisible = (Cam4Selected || ShowAllCamerasSelected) && PlotDetectedPeaks;

            // True re-reads series points; the property setters pass false because only visibility
            // changed.
            _calPlotModel.InvalidatePlot(UpdateData);
        }
    }
}
