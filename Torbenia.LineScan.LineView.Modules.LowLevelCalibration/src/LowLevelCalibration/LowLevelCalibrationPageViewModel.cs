using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Torbenia.G3Ls;
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.EventArgs;
using Torbenia.LineScan.LineView.Core.Events;
using static Torbenia.LineScan.LineView.Core.Log;
using Torbenia.LineScan.LineView.Core.Services;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Renci.SshNet;

namespace Torbenia.LineScan.LineView.Modules.LowLevelCalibration
{
    class LowLevelCalibrationPageViewModel : BindableBase, INavigationAware
    {

        //Private Vars - Some of these are used for the model properties above with value setter/getters
        private SetSystemCalibrationRequest SystemCalibrationFromCalData;
        private IG3lsHubGrpcClients _grpcService;
        private IEventAggregator _eventAggregator;
        private int _reviewCount = 0;
        private AwsService _awsService;

        public G3LSCalibration G3lsCal;
        public int NumberOfWallMarkers = 0;
        private int NumberOfFloorMarkers = 0;

        // Flag for looping web request
        private int LOOP_COUNT;
        private int _rawDataLoopCount = 0;

        private readonly DispatcherTimer _rebootTimer;
        private readonly BackgroundWorker _pleaseWait = new System.ComponentModel.BackgroundWorker();
        private bool _hubConnected;

        //Bindable fields TAB-1
        #region TAB-1 - Model and Plot property fields and setters and getters for the view

        //Calibration fields
        private bool _advanced_cal_mode = false;
        private string _simulator_height = "X";
        private string _simulator_width = "X";
        private string _image_height = "X";
        private string _image_floor_offset = "X";

        private string _image_width = "X";
        private string _p1p2_distance = "X";
        private string _p2p3_distance = "X";

        private string _vlo = "4.16";
        private string _hlo = "3.96";
        private string _gimbalRecessDepth = "X";
        private string _floorMarkerSpacing = ConfigurationManager.AppSettings["FloorMarkerSpacingIntegerInches"];
        private string _minFloorMarkerDistanceFromWallInches = ConfigurationManager.AppSettings["MinFloorMarkerDistanceFromWallIntegerInches"];
        private string _minWallMarkerDistanceFromCameraInches = ConfigurationManager.AppSettings["MinWallMarkerDistanceFromCameraIntegerInches"];
        private string _calLineNumberOfBalls = ConfigurationManager.AppSettings["CalLineNumberOfBallsInteger"];

        private ObservableCollection<G3LSCalibration.WallMarker_Double> _wall_markers_list = new ObservableCollection<G3LSCalibration.WallMarker_Double>();
        private ObservableCollection<G3LSCalibration.FloorMarker_Double> _floor_markers_list = new ObservableCollection<G3LSCalibration.FloorMarker_Double>();

        //Plot fields
        public PlotModel _calPlotModel { get; private set; }
        public PlotController _calPlotController { get; private set; }
        private bool _cam1Selected = false, _cam2Selected = false, _cam3Selected = false, _cam4Selected = false;
        private bool _show_plot_points = false;
        private bool _reviewed_all_cameras = false;

        #endregion




        //Bindable fields TAB-2
        #region TAB-2 - View bindable properties

        //Loop field

        private bool _looping;
        private string _loopPeriod;


        //Peak detection configuration
        private bool _plot_detected_peaks = true;
        private string _peakScanStart = "120";
        private string _peakScanEnd = "1000";

        bool? _localSaveSuccess = false, _awsSaveSuccess = false;


        //hub and cameras serial numbers
        private string _hubSerialNum = "";
        private string _cam1SerialNum = "";
        private string _cam2SerialNum = "";
        private string _cam3SerialNum = "";
        private string _cam4SerialNum = "";

        //BOOLS
        bool gotSimDimensions = false;
        bool _localSaveSuccessEditingPreCal = false, _localSaveSuccessEditingManufInfo = false;
        bool _hubSaveSuccess = false, _editHubPreCal = false, _editHubManufacturingInfo = false;

        //Save button content
        string _saveProgress = "Save Calibration";



        #endregion






        //Constructor
        public LowLevelCalibrationPageViewModel(IEventAggregator ea, IG3lsHubGrpcClients grpcService, AwsService awsService)
        {

            
            _eventAggregator = ea;
            _grpcService = grpcService;
            _awsService = awsService;

            //ACCESS THESE VARIABLES IN THE EVENT | when there might be a change in their value (subscribed events requires a nested lambda for some reason)
            _eventAggregator.GetEvent<TestCompletedEvent>().Subscribe(data => { });
            _eventAggregator.GetEvent<GrpcConnectionChangedEvent>().Subscribe(connected =>
            {   //Subscribing to the event that tells us the hub connection state has changed (connect, disconnect)
                HubConnected = connected;

                if (HubConnected) 
                {   //If the hub is not connected, assigning it will be delegated to the grpcConnection event binder with an HubConnected = true
                    RetrieveHubManufacturingInfo(); //Get the info from the hub
                    SetHubMode();                   //Set the hub to the calibration mode (automatically sets a special color on the LED)
                }
            });

            _eventAggregator.GetEvent<G3lsRawDataEvent>().Subscribe((g3lsRawData) =>
            {
                if (_rawDataLoopCount++ >= LOOP_COUNT)
                {
                    _rawDataLoopCount = 0;
                    if (Looping
                        && g3lsRawData != null)
                    {
                        try
                        {
                            ProcessRawData(g3lsRawData);
                            Application.Current.Dispatcher.Invoke(new Action(PerformPeakAnalysis));
                        }
                        catch (Exception)
                        {
                            // Just catch for now.
                            if (Looping)
                            {
                                Looping = false;
                            }
                        }
                    }
                }

            });

            //ACCESS THESE VARIABLES IN THE EVENT | when there might be a change in their value (subscribed events requires a nested lambda for some reason)
            _eventAggregator.GetEvent<UpdateManufacturingInfoEvent>().Subscribe(() => RetrieveHubManufacturingInfo());   //Get the info from the hub

            if (_grpcService.Connected)
            {
                RetrieveHubManufacturingInfo();     //Get the info from the hub
                SetHubMode();                       //Set the hub to the calibration mode (automatically sets a special color on the LED)
            }

            //Update property that indicated hub connection, binds to the tab so that new information can be shown with the new hub
            HubConnected = grpcService.Connected;

            //Initializes the two lists that contain the numeric dimention of the markers' locations 
            //The lists are displayed on the user dataGird in the step #3 and #4 of the calibration
            InitializeMarkersLists();


            G3lsCal = new G3LSCalibration();

            _calPlotModel = new PlotModel();
            InitializePlotModel();                                  //Setting up the pixel vs signal plot

            UpdateMarkerValues();                                   //Update higher granularity dimention tables G3lsCal

            LoopPeriod = "500";                                     //Loop period trigger in ms


            _rebootTimer = new DispatcherTimer(DispatcherPriority.Render);  //For the reboot progress animation
            _rebootTimer.Tick += dispatcherTimer_Tick;                      //Create delegate for dispatcherTimer_Tick
            _rebootTimer.Interval = new TimeSpan(0, 0, 1);                  //Tick once per second

 
            _pleaseWait.DoWork += new DoWorkEventHandler(PleaseWait_DoWork);    //For the reboot progress animation

            Log.Record(LineViewLogLevel.Base, LineViewLogCategory.Module, "Low Level CalibrationPage Module constructed");
        }


        #region BOOL FOR HUB CONNECTION STATUS
        /// <summary>
        /// Property that represents the hub connection status, gets binded to the tab for tinting purposes
        /// </summary>
        public bool HubConnected
        {
            get { return _hubConnected; }
            set { SetProperty(ref _hubConnected, value); }
        }
        #endregion






        #region TAB-1 - Bindable fields

        #region BOOL FOR ADVANCED CALIBRATION MODE STATUS
        /// <summary>
        /// Property that turn on/off the advance calibration modality (bypasses the step-by-step guide)
        /// </summary>
        public bool AdvancedCalibrationMode
        {
            get { return _advanced_cal_mode; }
            set
            {
                SetProperty(ref _advanced_cal_mode, value);
                if (_advanced_cal_mode)
                {
                    //Advance mode -> Do not check which step the user is in, just analyze the final results
                    GotSimDimensions = true;
                    ReviewedAllCameras = true;
                }
                else
                {
                    //Guide mode -> Check the user actions in the different steps
                    GotSimDimensions = CheckSimDimensions();
                    ReviewedAllCameras = _reviewCount == 0xff;
                }
            }
        }
        #endregion


        #region STRING MAIN SYSTEM CAL PARAMETERS FIELDS
        /// <summary>
        /// String containing the simulator height value, bound to the text boxes
        /// </summary>
        public string SimulatorHeight { get => _simulator_height; set { SetProperty(ref _simulator_height, value); if (_advanced_cal_mode) { GotSimDimensions = true; } else { GotSimDimensions = CheckSimDimensions(); } if (GotSimDimensions) { UpdateMarkerValues(); } } }

        /// <summary>
        /// String containing the simulator width value, bound to the text boxes
        /// </summary>
        public string SimulatorWidth { get => _simulator_width; set { SetProperty(ref _simulator_width, value); if (_advanced_cal_mode) { GotSimDimensions = true; } else { GotSimDimensions = CheckSimDimensions(); } if (GotSimDimensions) { UpdateMarkerValues(); } } }

        /// <summary>
        /// String containing the image field height value, bound to the text boxes
        /// </summary>
        public string ImageHeight { get => _image_height; set { SetProperty(ref _image_height, value); if (_advanced_cal_mode) { GotSimDimensions = true; } else { GotSimDimensions = CheckSimDimensions(); } } }

        /// <summary>
        /// String containing the image field height floor offset value, bound to the text boxes
        /// </summary>
        public string ImageFloorOffset { get => _image_floor_offset; set { SetProperty(ref _image_floor_offset, value); if (_advanced_cal_mode) { GotSimDimensions = true; } else { GotSimDimensions = CheckSimDimensions(); } } }

        /// <summary>
        /// String containing the image field width value, bound to the text boxes
        /// </summary>
        public string ImageWidth { get => _image_width; set { SetProperty(ref _image_width, value); if (_advanced_cal_mode) { GotSimDimensions = true; } else { GotSimDimensions = CheckSimDimensions(); } } }

        /// <summary>
        /// String containing the Lino2 target line inches distance value, bound to the text boxes
        /// </summary>
        public string P1P2Distance { get => _p1p2_distance; set { SetProperty(ref _p1p2_distance, value); if (_advanced_cal_mode) { GotSimDimensions = true; } else { GotSimDimensions = CheckSimDimensions(); } } }

        /// <summary>
        /// String containing the Line2 Line3 distance, bound to the text boxes
        /// </summary>
        public string P2P3Distance { get => _p2p3_distance; set { SetProperty(ref _p2p3_distance, value); if (_advanced_cal_mode) { GotSimDimensions = true; } else { GotSimDimensions = CheckSimDimensions(); } } }

        /// <summary>
        /// String VLO contains the vertical lash-up position of the gimballs, bound to the text boxes
        /// </summary>
        public string VLO { get => _vlo; set { SetProperty(ref _vlo, value); UpdateMarkerValues(); } }

        /// <summary>
        /// String HLO contains the horizontal lash-up position of the gimballs, bound to the text boxes
        /// </summary>
        public string HLO { get => _hlo; set { SetProperty(ref _hlo, value); UpdateMarkerValues(); } }

        /// <summary>
        /// String GimbalRecessDepth contains the a value that represents the width (inches) of the gimbal recess, bound to the text boxes
        /// </summary>
        public string GimbalRecessDepth { get => _gimbalRecessDepth; set { SetProperty(ref _gimbalRecessDepth, value); if (_advanced_cal_mode) { GotSimDimensions = true; } else { GotSimDimensions = CheckSimDimensions(); } } }

        /// <summary>
        /// String FloorMarkerSpacing contains the info about how far the floor markers are separated when they are placed along the floor (inches), bound to the text boxes
        /// </summary>
        public string FloorMarkerSpacing { get => _floorMarkerSpacing; set { SetProperty(ref _floorMarkerSpacing, value); if (_advanced_cal_mode) { GotSimDimensions = true; } else { GotSimDimensions = CheckSimDimensions(); } } }
        
        /// <summary>
        /// String MinFloorMarkerDistanceFromWallInches contains the info about what should be the distance of the first floor marker from the edge of the booth (inches), bound to the text boxes
        /// </summary>
        public string MinFloorMarkerDistanceFromWallInches { get => _minFloorMarkerDistanceFromWallInches; set { SetProperty(ref _minFloorMarkerDistanceFromWallInches, value); if (_advanced_cal_mode) { GotSimDimensions = true; } else { GotSimDimensions = CheckSimDimensions(); } } }

        /// <summary>
        /// String MinWallMarkerDistanceFromCameraInches contains the info about what should be the min distance of the wall markers from the cameras (inches), bound to the text boxes
        /// </summary>
        public string MinWallMarkerDistanceFromCameraInches { get => _minWallMarkerDistanceFromCameraInches; set { SetProperty(ref _minWallMarkerDistanceFromCameraInches, value); if (_advanced_cal_mode) { GotSimDimensions = true; } else { GotSimDimensions = CheckSimDimensions(); } } }

        /// <summary>
        /// String CalLineNumberOfBalls contains the info about how many markers does the user ought to hang up along the wall. The wall markers are separated by an empty line, and at each end there is an additional empty line markers
        /// </summary>
        public string CalLineNumberOfBalls { get => _calLineNumberOfBalls; set { SetProperty(ref _calLineNumberOfBalls, value); if (_advanced_cal_mode) { GotSimDimensions = true; } else { GotSimDimensions = CheckSimDimensions(); } } }

        #endregion

        #region MARKERS TABLES AND GRANULARITY FIELD
        /// <summary>
        /// Field containing all the coarse granularity dimentions, rising or final ( centimeters)
        /// Bound to the table UIWallMarkersList
        /// </summary>
        public ObservableCollection<G3LSCalibration.WallMarker_Double> UIWallMarkersList { get => _wall_markers_list; set => SetProperty(ref _wall_markers_list, value); }
        
        /// <summary>
        /// Field containing all the coarse granularity dimentions, rising or final (inches)
        /// Bound to the table UIFloorMarkersList
        /// </summary>
        public ObservableCollection<G3LSCalibration.FloorMarker_Double> UIFloorMarkersList { get => _floor_markers_list; set => SetProperty(ref _floor_markers_list, value); }
        
        /// <summary>
        /// Property that represents the total number of markers (= wall markers + floor markers)
        /// </summary>
        private int NumberOfAllMarkers { get => NumberOfWallMarkers + NumberOfFloorMarkers; }
        #endregion




        #region PLOT ADJUSTING FIELDS
        //Bool for checkboxes to show the camera lines on plot
        public bool Cam1Selected
        {
            get { return _cam1Selected; }
            set { SetProperty(ref _cam1Selected, value); if (_cam1Selected) { _reviewCount |= 1; ReviewedAllCameras = _reviewCount == 0xff; } RefreshPlot(false); }
        }
        public bool Cam2Selected
        {
            get { return _cam2Selected; }
            set { SetProperty(ref _cam2Selected, value); if (_cam2Selected) { _reviewCount |= 2; ReviewedAllCameras = _reviewCount == 0xff; } RefreshPlot(false); }
        }

        public bool Cam3Selected
        {
            get { return _cam3Selected; }
            set { SetProperty(ref _cam3Selected, value); if (_cam3Selected) { _reviewCount |= 4; ReviewedAllCameras = _reviewCount == 0xff; } RefreshPlot(false); }
        }

        public bool Cam4Selected
        {
            get { return _cam4Selected; }
            set { SetProperty(ref _cam4Selected, value); if (_cam4Selected) { _reviewCount |= 8; ReviewedAllCameras = _reviewCount == 0xff; } RefreshPlot(false); }
        }

        //Line series for the cameras
        public LineSeries Cam1Line { get; private set; }
        public LineSeries Cam2Line { get; private set; }
        public LineSeries Cam3Line { get; private set; }
        public LineSeries Cam4Line { get; private set; }


        //Peaks series
        public LineSeries Cam1Peaks { get; private set; }
        public LineSeries Cam2Peaks { get; private set; }
        public LineSeries Cam3Peaks { get; private set; }
        public LineSeries Cam4Peaks { get; private set; }
        public bool PlotDetectedPeaks
        {
            get { return _plot_detected_peaks; }
            set { SetProperty(ref _plot_detected_peaks, value); RefreshPlot(false); }
        }


        //Draw points on the cameras line plot
        public bool ShowPlotPoints
        {
            get { return _show_plot_points; }
            set
            {
                SetProperty(ref _show_plot_points, value);
                foreach (LineSeries item in _calPlotModel.Series)
                {
                    item.MarkerType = _show_plot_points ? MarkerType.Square : MarkerType.None;
                    item.MarkerSize = 2.0;
                }
                RefreshPlot(false);
            }
        }
        #endregion


        #region BOOL GETTING ALL CAM VALUES ONLY FROM HUB
        public bool ReviewedAllCameras { get => _reviewed_all_cameras; set { SetProperty(ref _reviewed_all_cameras, value); } }
        #endregion




        #endregion

        #region TAB-2 - Bindable fields
        #region LOOP FIELDS AND PERIOD

        //Bool to track looping - pull data from the hub
        public bool Looping
        {
            get { return _looping; }
            set
            {
                SetProperty(ref _looping, value);
                _eventAggregator.GetEvent<ModuleLoopingRequestEvent>().Publish(new Tuple<G3lsHubGrpcClientService.ModuleRequestToLoop, bool>(G3lsHubGrpcClientService.ModuleRequestToLoop.MODULE_LOW_LEVEL_CALIBRATION, value));
            }
        }

        //Number of milliseconds between each request
        public string LoopPeriod
        {
            get { return _loopPeriod; }
            set
            {
                SetProperty(ref _loopPeriod, value);
                int hubRate;
                if (_grpcService.Connected)
                {
                    hubRate = _grpcService.RawDataPollRate;
                }
                else
                {
                    hubRate = G3lsHubGrpcClientService.DEFAULT_RAW_DATA_POLL_RATE;
                }
                int requestedRate = int.Parse(_loopPeriod);
                if (requestedRate < hubRate)
                {
                    requestedRate = hubRate;
                    LoopPeriod = requestedRate.ToString();
                }
                LOOP_COUNT = requestedRate / hubRate;
            }
        }
        #endregion


        #region BOOLS USED FOR SETTING UP SERIAL NUMBERS, CALIBRATION MODE, AND VERIFYING CHECKLIST

        //Properties for manipulating user's driven operations
        //All these properties used in different refresh calls, they are bind to the view whenever needed
        public bool GotSimDimensions
        {
            get => gotSimDimensions;
            set
            {
                SetProperty(ref gotSimDimensions, value);
                if (gotSimDimensions)
                {
                    AutoLocateMarkers();
                    UpdateMarkerValues();
                }
            }
        }

        private bool LocalSaveSuccessEditingPreCal
        {
            get => _localSaveSuccessEditingPreCal;
            set
            {
                SetProperty(ref _localSaveSuccessEditingPreCal, value);
            }
        }
        private bool LocalSaveSuccessEditingManufInfo
        {
            get => _localSaveSuccessEditingManufInfo;
            set
            {
                SetProperty(ref _localSaveSuccessEditingManufInfo, value);
            }
        }
        public bool HubSaveSuccess
        {
            get => _hubSaveSuccess;
            set
            {
                SetProperty(ref _hubSaveSuccess, value);
            }
        }
        #endregion


        #region STRING PEAK PIXEL POSITION SCAN BOUNDARIES
        public string PeakScanStart
        {
            get { return _peakScanStart; }
            set { SetProperty(ref _peakScanStart, value); }
        }
        public string PeakScanEnd
        {
            get { return _peakScanEnd; }
            set { SetProperty(ref _peakScanEnd, value); }
        }
        #endregion


        #region NULLABLE BOOLS SAVE TO PC AND AWS STATUS
        /// <summary>
        /// Property that represents the save status (nullable bool)
        /// </summary>
        public bool? LocalSaveSuccess
        {
            get { return _localSaveSuccess; }
            set
            {
                SetProperty(ref _localSaveSuccess, value);
            }
        }

        public bool? AwsSaveSuccess
        {
            get { return _awsSaveSuccess; }
            set
            {
                SetProperty(ref _awsSaveSuccess, value);
            }
        }
        #endregion


        #region STRING HUB AND CAM SERIAL NUMBERS

        public string HubSerialNum
        {
            get { return _hubSerialNum; }
            set { SetProperty(ref _hubSerialNum, value); RaisePropertyChanged(nameof(GotAllSerialNumbers)); RaisePropertyChanged(nameof(ReadyToStart)); }
        }
        public string Cam1SerialNum
        {
            get { return _cam1SerialNum; }
            set { SetProperty(ref _cam1SerialNum, value); RaisePropertyChanged(nameof(GotAllSerialNumbers)); RaisePropertyChanged(nameof(ReadyToStart)); }
        }
        public string Cam2SerialNum
        {
            get { return _cam2SerialNum; }
            set { SetProperty(ref _cam2SerialNum, value); RaisePropertyChanged(nameof(GotAllSerialNumbers)); RaisePropertyChanged(nameof(ReadyToStart)); }
        }
        public string Cam3SerialNum
        {
            get { return _cam3SerialNum; }
            set { SetProperty(ref _cam3SerialNum, value); RaisePropertyChanged(nameof(GotAllSerialNumbers)); RaisePropertyChanged(nameof(ReadyToStart)); }
        }
        public string Cam4SerialNum
        {
            get { return _cam4SerialNum; }
            set { SetProperty(ref _cam4SerialNum, value); RaisePropertyChanged(nameof(GotAllSerialNumbers)); RaisePropertyChanged(nameof(ReadyToStart)); }
        }
        #endregion


        #region BOOL SAVE TO HUB CHECK
        /// <summary>
        /// Property tied to checkBox_EditHubPreCalibration, it sets user readiness on whether new calibration data should be saved to hub or not, default is false
        /// </summary>
        public bool EditHubPreCal
        {
            get => _editHubPreCal;
            set
            {
                SetProperty(ref _editHubPreCal, value);
            }
        }
        /// <summary>
        /// Property tied to checkBox_EditHubManufacturingInfo, it sets user readiness on whether  manufacturing info should be saved to cam or not, default is false
        /// </summary>
        public bool EditHubManufacturingInfo
        {
            get => _editHubManufacturingInfo;

            set
            {
                SetProperty(ref _editHubManufacturingInfo, value);
                RaisePropertyChanged(nameof(ReadyToStart));
            }
        }

        /// <summary>
        /// GotAllSerialNumbers property is true if we get back correct SNs values from all the cams, it does that once the page is visually loaded and the hub readied
        /// </summary>
        private bool GotAllSerialNumbers
        {
            get { return ValidateSerialNumber(HubSerialNum) && ValidateSerialNumber(Cam1SerialNum) && ValidateSerialNumber(Cam2SerialNum) && ValidateSerialNumber(Cam3SerialNum) && ValidateSerialNumber(Cam4SerialNum); }
        }

        /// <summary>
        /// ReadyToStart property is the ack that tells user that it can start the calibration process if EditHubManufacturingInfo is checked 
        /// </summary>
        public bool ReadyToStart
        {
            get { return (!EditHubManufacturingInfo || GotAllSerialNumbers); }
        }
        #endregion


        #region STRING SAVE CALIBRATION BUTTON CONTENT FIELD AND DELAY ON REBOOT STEP-BY-STEP COUNTER

        public string SaveProgress
        {
            get { return _saveProgress; }
            set { SetProperty(ref _saveProgress, value); }
        }
        public int RebootCount
        {
            get { return _rebootCount; }
            set { SetProperty(ref _rebootCount, value); }
        }
        #endregion




        //Regular property without bindable fields, but yet quite relevant throughout the calibration process
        #region STRING MISCELLANEOUS BASE DIR AND FILENAMES FOR SAVING CALIBRATION DATA
        private string LLCFileNameBase { get; set; }
        private string LLCUploadBackupDir { get; set; }
        private string LLCLocalBinaryBackupFileName { get; set; }
        private string LLCLocalJSONBackupFileName { get; set; }
        private string LLCLocalIniBackupFileName { get; set; }

        #endregion
        #endregion




        #region ICOMMAND for Executing UI Interactions

        DelegateCommand _get_line_data_cmd;
        public DelegateCommand GetLineDataCmd
        {
            get
            {
                return _get_line_data_cmd ??
                    (_get_line_data_cmd = new DelegateCommand(GetLineData));
            }
        }

        DelegateCommand _save_LLC_cal;
        public DelegateCommand SaveLLCalCmd
        {
            get
            {
                return _save_LLC_cal ??
                    (_save_LLC_cal = new DelegateCommand(SaveLowLevelCalibration));
            }
        }


        DelegateCommand _populate_defaults;
        public DelegateCommand PopulateDefaultsCmd
        {
            get
            {
                return _populate_defaults ??
                    (_populate_defaults = new DelegateCommand(PopulateDefaults));
            }
        }
        #endregion



        #region LOW LEVEL CALIBRATION ALGORITHM METHODS
        //Method to populate the floor and wall markers lists, based on user input
        public void AutoLocateMarkers()
        {
            //Verify whether we can actually auto-populate the hanger markers lists based on simulator dimensions
            if (!GotSimDimensions) { return; }

            if (!CheckSimDimensions()) { return; }


            //If we have simulator dimensions and may auto populate the hanger lists
            //Get user-edited floor marker values
            int minFloorMarkerDistanceInches = int.Parse(MinFloorMarkerDistanceFromWallInches);
            int FloorMarkerSpacingInches;
            if (!int.TryParse(FloorMarkerSpacing, out FloorMarkerSpacingInches)) { return; }

            //Easier to calculate the layout if we think of it as a center mark (0 Offset), plus some number of marks either way from the center
            int floorMarkerHalfCount = (int)(((double.Parse(SimulatorWidth) / 2) - minFloorMarkerDistanceInches) / FloorMarkerSpacingInches);

            //Populate floor marks list
            UIFloorMarkersList.Clear();
            G3LSCalibration.FloorMarker_Double floorMarker;
            int numFloorMarksAdded = 0;

            for (int i = 1; i <= floorMarkerHalfCount; i++)
            {
                floorMarker = new G3LSCalibration.FloorMarker_Double(string.Format("#{0} left/right markers from center", i), FloorMarkerSpacingInches * i);
                UIFloorMarkersList.Add(floorMarker);
                numFloorMarksAdded++;
            }

            if (numFloorMarksAdded > 0)
            {
                //Verify odd or even count of floor marks and add the center (0 Offset) point properly
                for (int i = 1; i <= (2 % numFloorMarksAdded); i++)
                {
                    floorMarker = new G3LSCalibration.FloorMarker_Double(string.Format("#{0} left/right markers from center", numFloorMarksAdded + i), 0);
                    UIFloorMarkersList.Add(floorMarker);
                }
            }





            //Get the user-edited wall marker values
            int minWallMarkerDistanceInches = int.Parse(MinWallMarkerDistanceFromCameraInches);
            int calLineNumberOfBalls;
            if (!int.TryParse(CalLineNumberOfBalls, out calLineNumberOfBalls)) { return; }
            if (calLineNumberOfBalls <= 0) { return; }
            int wallMarkerSpacingInches = (int)((double.Parse(SimulatorHeight) - minWallMarkerDistanceInches) / calLineNumberOfBalls);

            //Populate wall marks list
            UIWallMarkersList.Clear();
            numFloorMarksAdded = 0;
            for (int i = calLineNumberOfBalls; i >= 1; i--)
            {
                string title;
                if (i == 1)
                {
                    title = "Lowest Marker";
                }
                else if (i == calLineNumberOfBalls)
                {
                    title = "Highest Marker";
                }
                else
                {
                    title = string.Format("Wall Marker #{0}", i);
                }
                G3LSCalibration.WallMarker_Double wallMarker = new G3LSCalibration.WallMarker_Double(title, wallMarkerSpacingInches * i);
                UIWallMarkersList.Add(wallMarker);
                numFloorMarksAdded++;
            }

            if (numFloorMarksAdded > 0)
            {
                //Verify odd or even count of wall marks and add the lowest of them (0 Offset) point properly
                for (int i = 1; i <= (2 % numFloorMarksAdded); i++)
                {
                    G3LSCalibration.WallMarker_Double wallMarker = new G3LSCalibration.WallMarker_Double(string.Format("Wall Marker #{0}", numFloorMarksAdded + i), 0);
                    UIWallMarkersList.Add(wallMarker);
                }
            }


            //Update the level of marker positional granularity (inches or centimeters)
            UpdateMarkerValues();
        }



        //Method to update tables G3lsCal.CameraX.Dimentions = filed containing marker locations in requested UI units (inches or centimeters)
        public void UpdateMarkerValues()
        {
            //Verify wether we can at least intialize the locations tables
            if (!GotSimDimensions) { return; }
            if (!CheckSimDimensions()) { return; }

            G3LSCalibration.CalculateValues_Double(
                double.Parse(SimulatorWidth),
                double.Parse(SimulatorHeight),
                double.Parse(GimbalRecessDepth),
                double.Parse(HLO),
                double.Parse(VLO),
                UIWallMarkersList,
                UIFloorMarkersList,
                ref G3lsCal,
                ref NumberOfWallMarkers,
                ref NumberOfFloorMarkers
            );
        }



        //Method to initialize two collections that contain location of the system markers, initial default values hardcoded for default booth 
        void InitializeMarkersLists()
        {
            UIWallMarkersList.Clear();
            G3LSCalibration.WallMarker_Double wallMarker = new G3LSCalibration.WallMarker_Double("Highest Marker", 96);
            UIWallMarkersList.Add(wallMarker);
            wallMarker = new G3LSCalibration.WallMarker_Double("Wall Marker #2", 72);
            UIWallMarkersList.Add(wallMarker);
            wallMarker = new G3LSCalibration.WallMarker_Double("Wall Marker #3", 48);
            UIWallMarkersList.Add(wallMarker);
            wallMarker = new G3LSCalibration.WallMarker_Double("Lowest Marker", 24);
            UIWallMarkersList.Add(wallMarker);
            wallMarker = new G3LSCalibration.WallMarker_Double("Wall Marker #5", 0);
            UIWallMarkersList.Add(wallMarker);
            wallMarker = new G3LSCalibration.WallMarker_Double("Wall Marker #6", 0);
            UIWallMarkersList.Add(wallMarker);



            UIFloorMarkersList.Clear();
            G3LSCalibration.FloorMarker_Double floorMarkers = new G3LSCalibration.FloorMarker_Double("1st left/right markers from center", 18);
            UIFloorMarkersList.Add(floorMarkers);
            floorMarkers = new G3LSCalibration.FloorMarker_Double("2nd left/right markers from center", 36);
            UIFloorMarkersList.Add(floorMarkers);
            floorMarkers = new G3LSCalibration.FloorMarker_Double("3rd left/right markers from center", 54);
            UIFloorMarkersList.Add(floorMarkers);
            floorMarkers = new G3LSCalibration.FloorMarker_Double("4th left/right markers from center", 72);
            UIFloorMarkersList.Add(floorMarkers);
            floorMarkers = new G3LSCalibration.FloorMarker_Double("5th left/right markers from center", 0);
            UIFloorMarkersList.Add(floorMarkers);
            floorMarkers = new G3LSCalibration.FloorMarker_Double("6th left/right markers from center", 0);
            UIFloorMarkersList.Add(floorMarkers);
        }


        //Method to get the image from the hub and update plot
        void GetLineData()
        {

            G3lsRawData newRawData;

            //Get the raw data from the hub
            newRawData = GetRawData();
            ProcessRawData(newRawData);


            //It gets the peaks once its on the interface in the user application
            PerformPeakAnalysis();
        }


        //Method to process G3lsRawData raw data and display it onto the PLOT UI element
        private void ProcessRawData(G3lsRawData newRawData)
        {

            //Raw data may not be null, if so we'll just return silently
            if (newRawData == null) { return; }

            //Camera 1 Plot
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                Cam1Line.Points.Clear();
                Array.Clear(G3lsCal.Cam1.LineData, 0, G3lsCal.Cam1.LineData.Length);
                if (newRawData.C1Line?.Length > 0)
                {
                    int i = 0;
                    foreach (var sample in newRawData.C1Line)
                    {
                        Cam1Line.Points.Add(new DataPoint(i, (double)sample));
                        G3lsCal.Cam1.LineData[i] = sample;
                        i++;
                        if (i == G3LSCalibration.PlotRange)
                        {
                            break;
                        }
                    }
                }
            }));

            //Camera 2 Plot
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                Cam2Line.Points.Clear();
                Array.Clear(G3lsCal.Cam2.LineData, 0, G3lsCal.Cam2.LineData.Length);
                if (newRawData.C2Line?.Length > 0)
                {
                    int i = 0;
                    foreach (var sample in newRawData.C2Line)
                    {
                        Cam2Line.Points.Add(new DataPoint(i, (double)sample));
                        G3lsCal.Cam2.LineData[i] = sample;
                        i++;
                        if (i == G3LSCalibration.PlotRange)
                        {
                            break;
                        }
                    }
                }
            }));
            //Camera 3 Plot
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                Cam3Line.Points.Clear();
                Array.Clear(G3lsCal.Cam3.LineData, 0, G3lsCal.Cam3.LineData.Length);
                if (newRawData.C3Line?.Length > 0)
                {
                    int i = 0;
                    foreach (var sample in newRawData.C3Line)
                    {
                        Cam3Line.Points.Add(new DataPoint(i, (double)sample));
                        G3lsCal.Cam3.LineData[i] = sample;
                        i++;
                        if (i == G3LSCalibration.PlotRange)
                        {
                            break;
                        }
                    }
                }
            }));

            //Camera 4 Plot
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                Cam4Line.Points.Clear();
                Array.Clear(G3lsCal.Cam4.LineData, 0, G3lsCal.Cam4.LineData.Length);
                if (newRawData.C4Line?.Length > 0)
                {
                    int i = 0;
                    foreach (var sample in newRawData.C4Line)
                    {
                        Cam4Line.Points.Add(new DataPoint(i, (double)sample));
                        G3lsCal.Cam4.LineData[i] = sample;
                        i++;
                        if (i == G3LSCalibration.PlotRange)
                        {
                            break;
                        }
                    }
                }
            }));


            //Refresh plot with the new information
            RefreshPlot();
        }


        //Method to perfdorm peak analysis on the stream of shots coming back from the hub => line view phys,
        private void PerformPeakAnalysis()
        {

            int Index = 0;

            if (Cam1Selected)
            {

                //Checks wether we may move on: only when all cameras has shown real shots
                _reviewCount |= (1 << 4);

                //Get new peaks
                G3lsCal.Cam1.Peaks.Clear();
                G3lsCal.Cam1.Peaks = G3LSCalibration.FindAllPeaks(int.Parse(PeakScanStart), int.Parse(PeakScanEnd), G3lsCal.Cam1.LineData);

                //Clear plot peaks
                Cam1Peaks.Points.Clear();

                //There are peaks?
                if (G3lsCal.Cam1.Peaks.Count > 0)
                {
                    for (int i = 0; i < G3lsCal.Cam1.LineData.Length; i++)
                    {
                        //Are they on the index we want?
                        if (i == G3lsCal.Cam1.Peaks[Index].Pixel)
                        {
                            //Add a peak to this point
                            Cam1Peaks.Points.Add(new DataPoint(i, Cam1Line.Points[i].Y));

                            //Update the pixel of the corresponding calibration point
                            if (Index < G3lsCal.Cam1.CalPoints.Count)
                            {
                                G3lsCal.Cam1.CalPoints[Index].Pixel = i;
                            }

                            //Update the number of peaks searched so far
                            Index++;

                            //Break if we recognized all the peaks
                            if (Index == G3lsCal.Cam1.Peaks.Count)
                            {
                                break;
                            }
                            continue;
                        }

                        //If there are no peaks in the position i, we draw a fixed line on the CalPlot instead, representing that there is no peak here
                        Cam1Peaks.Points.Add(new DataPoint(i, 1000));
                    }
                }
            }
            else if (Cam2Selected)
            {

                //Checks wether we may move on: only when all cameras has shown real shots
                _reviewCount |= (1 << 5);

                //Get new peaks
                G3lsCal.Cam2.Peaks.Clear();
                G3lsCal.Cam2.Peaks = G3LSCalibration.FindAllPeaks(int.Parse(PeakScanStart), int.Parse(PeakScanEnd), G3lsCal.Cam2.LineData);

                //Clear plot peaks
                Cam2Peaks.Points.Clear();

                //There are peaks?
                if (G3lsCal.Cam2.Peaks.Count > 0)
                {
                    for (int i = 0; i < G3lsCal.Cam2.LineData.Length; i++)
                    {
                        //Are they on the index we want?
                        if (i == G3lsCal.Cam2.Peaks[Index].Pixel)
                        {
                            //Add a peak to this point
                            Cam2Peaks.Points.Add(new DataPoint(i, Cam2Line.Points[i].Y));

                            //Update the pixel of the corresponding calibration point
                            if (Index < G3lsCal.Cam2.CalPoints.Count)
                            {
                                G3lsCal.Cam2.CalPoints[Index].Pixel = i;
                            }

                            //Update the number of peaks searched so far
                            Index++;

                            //Break if we recognized all the peaks
                            if (Index == G3lsCal.Cam2.Peaks.Count)
                            {
                                break;
                            }
                            continue;
                        }

                        //If there are no peaks in the position i, we draw a fixed line on the CalPlot instead, representing that there is no peak here
                        Cam2Peaks.Points.Add(new DataPoint(i, 1000));
                    }
                }


            }
            else if (Cam3Selected)
            {

                //Checks wether we may move on: only when all cameras has shown real shots
                _reviewCount |= (1 << 6);

                //Get new peaks
                G3lsCal.Cam3.Peaks.Clear();
                G3lsCal.Cam3.Peaks = G3LSCalibration.FindAllPeaks(int.Parse(PeakScanStart), int.Parse(PeakScanEnd), G3lsCal.Cam3.LineData);

                //Clear plot peaks
                Cam3Peaks.Points.Clear();

                //There are peaks?
                if (G3lsCal.Cam3.Peaks.Count > 0)
                {
                    for (int i = 0; i < G3lsCal.Cam3.LineData.Length; i++)
                    {
                        //Are they on the index we want?
                        if (i == G3lsCal.Cam3.Peaks[Index].Pixel)
                        {
                            //Add a peak to this point
                            Cam3Peaks.Points.Add(new DataPoint(i, Cam3Line.Points[i].Y));

                            //Update the pixel of the corresponding calibration point
                            if (Index < G3lsCal.Cam3.CalPoints.Count)
                            {
                                G3lsCal.Cam3.CalPoints[Index].Pixel = i;
                            }

                            //Update the number of peaks searched so far
                            Index++;

                            //Break if we recognized all the peaks
                            if (Index == G3lsCal.Cam3.Peaks.Count)
                            {
                                break;
                            }
                            continue;
                        }

                        //If there are no peaks in the position i, we draw a fixed line on the CalPlot instead, representing that there is no peak here
                        Cam3Peaks.Points.Add(new DataPoint(i, 1000));
                    }

                }
            }
            else if (Cam4Selected)
            {

                //Checks wether we may move on: only when all cameras has shown real shots
                _reviewCount |= (1 << 7);

                //Get new peaks
                G3lsCal.Cam4.Peaks.Clear();
                G3lsCal.Cam4.Peaks = G3LSCalibration.FindAllPeaks(int.Parse(PeakScanStart), int.Parse(PeakScanEnd), G3lsCal.Cam4.LineData);

                //Clear plot peaks
                Cam4Peaks.Points.Clear();

                //There are peaks?
                if (G3lsCal.Cam4.Peaks.Count > 0)
                {
                    for (int i = 0; i < G3lsCal.Cam4.LineData.Length; i++)
                    {
                        //Are they on the index we want?
                        if (i == G3lsCal.Cam4.Peaks[Index].Pixel)
                        {
                            //Add a peak to this point
                            Cam4Peaks.Points.Add(new DataPoint(i, Cam4Line.Points[i].Y));

                            //Update the pixel of the corresponding calibration point
                            if (Index < G3lsCal.Cam4.CalPoints.Count)
                            {
                                G3lsCal.Cam4.CalPoints[Index].Pixel = i;
                            }

                            //Update the number of peaks searched so far
                            Index++;

                            //Break if we recognized all the peaks
                            if (Index == G3lsCal.Cam4.Peaks.Count)
                            {
                                break;
                            }
                            continue;
                        }

                        //If there are no peaks in the position i, we draw a fixed line on the CalPlot instead, representing that there is no peak here
                        Cam4Peaks.Points.Add(new DataPoint(i, 1000));
                    }

                }
            }
            ReviewedAllCameras = _reviewCount == 0xff;
            RefreshPlot();
        }


        //Method to get raw data from the hub grpcService
        private G3lsRawData GetRawData()
        {

            //You cannot get raw data unless you have a good grpc connection
            G3lsRawData tempRawData = null;
            try
            {
                if (_grpcService.Connected)
                {
                    tempRawData = _grpcService.HubInterface.GetG3lsRawData(new Empty());
                }
            }
            catch (Exception e)
            {
                Log.Record(LineViewLogLevel.Debug, LineViewLogCategory.ApplicationMain, "GetRawData() -> GRPC Error: " + e.Message);
                return tempRawData;
            }
            return tempRawData;
        }


        /// <summary>
        /// Command handler that starts the low level calibration save process
        /// </summary>
        private async void SaveLowLevelCalibration()
        {
            await SaveLowLevelCalibrationAsync();
        }

        /// <summary>
        /// Validates the calibration values, builds the new calibration data and saves it to the hub, the PC and AWS
        /// </summary>
        private async Task SaveLowLevelCalibrationAsync()
        {
            try
            {
                //Get the user acknowledgement that the calibration is working properly (peak values must be correct for example)
                if (!CheckAngleValues(1) || !CheckAngleValues(2) || !CheckAngleValues(3) || !CheckAngleValues(4))
                {
                    MessageBox.Show("Unexpected angle values for one or more cameras:\n" +
                        "\tCam1 - " + ((CheckAngleValues(1)) ? ("OK\n") : ("BAD\n")) +
                        "\tCam2 - " + ((CheckAngleValues(2)) ? ("OK\n") : ("BAD\n")) +
                        "\tCam3 - " + ((CheckAngleValues(3)) ? ("OK\n") : ("BAD\n")) +
                        "\tCam4 - " + ((CheckAngleValues(4)) ? ("OK\n") : ("BAD\n")) +
                        "\nAngle values cannot be zero or negative, and must be incremental." +
                        "\nReview dimensions entered on step #2 and marker locations entered on steps #3 and #4.",
                        "INVALID ANGLE VALUES", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }

                // caller should call SetNumMarkers()
                if (G3lsCal.Cam1.Peaks.Count != NumberOfAllMarkers || G3lsCal.Cam2.Peaks.Count != NumberOfAllMarkers || G3lsCal.Cam3.Peaks.Count != NumberOfAllMarkers || G3lsCal.Cam4.Peaks.Count != NumberOfAllMarkers)
                {
                    if (MessageBox.Show("Unexpected number of peaks for one or more cameras:\n" +
                        "\tCam1 - " + ((G3lsCal.Cam1.Peaks.Count != NumberOfAllMarkers) ? ("BAD\n") : ("OK\n")) +
                        "\tCam2 - " + ((G3lsCal.Cam2.Peaks.Count != NumberOfAllMarkers) ? ("BAD\n") : ("OK\n")) +
                        "\tCam3 - " + ((G3lsCal.Cam3.Peaks.Count != NumberOfAllMarkers) ? ("BAD\n") : ("OK\n")) +
                        "\tCam4 - " + ((G3lsCal.Cam4.Peaks.Count != NumberOfAllMarkers) ? ("BAD\n") : ("OK\n")) +
                        "\nPress CANCEL if you want to try automatic peak detection Step #6 again.\n" +
                        "\nPress OK to continue if you manually entered the pixel values for all peaks and want to bypass automatic peak detection.",
                        "MISSING PEAKS", MessageBoxButton.OKCancel, MessageBoxImage.Information, MessageBoxResult.Cancel) == MessageBoxResult.Cancel)
                    {
                        return;
                    }
                }


                //Calibration curves has been tested / verified / edited only when CheckPeakValues has been called, usually explained on the help text near start button
                if (!CheckPeakValues(1) || !CheckPeakValues(2) || !CheckPeakValues(3) || !CheckPeakValues(4))
                {
                    MessageBox.Show("Pixel Number value for the peaks of one or more cameras have not been assigned a valid number.\n" +
                         "\tCam1 - " + ((CheckPeakValues(1)) ? ("OK\n") : ("BAD\n")) +
                         "\tCam2 - " + ((CheckPeakValues(2)) ? ("OK\n") : ("BAD\n")) +
                         "\tCam3 - " + ((CheckPeakValues(3)) ? ("OK\n") : ("BAD\n")) +
                         "\tCam4 - " + ((CheckPeakValues(4)) ? ("OK\n") : ("BAD\n")) +
                        "\nRun automatic peak detection again or review and manually edit the pixel number values for all cameras.",
                        "INVALID PEAK PIXEL VALUES", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }


                //Validate system Hub and Cams serial numbers
                if (EditHubManufacturingInfo && !GotAllSerialNumbers)
                {
                    MessageBox.Show("Please enter hub and cameras valid serial number.",
                        "EDITING HUB MANUFACTURING INFO", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }


                //Validate user overwriting
                if (EditHubPreCal || EditHubManufacturingInfo)
                {
                    if (MessageBox.Show("You are about to modify the hub's factory-made pre-calibration and/or manufacturing info.\n\n" +
                        "Are you sure you want to continue?",
                        "OVERWRITING HUB INFO", MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No) == MessageBoxResult.No)
                    {
                        return;
                    }
                }


                //Set up the right vars for buiding the directories and filenames moving forward
                SetDirectoriesAndFileNames();

                // ready to do hub and local save work
                LocalSaveSuccess = false;
                HubSaveSuccess = false;
                AwsSaveSuccess = false;
                SaveProgress = "Working...";

                //First new calData to send to hub is an empty container
                CalibrationData NewLLCData = new CalibrationData();

                //Load new calData with the old default values
                LoadDefaultCalibrationSettings(ref NewLLCData);

                //Add the simulator dimensions to the new calibration data container
                WriteNewSimDimensions(ref NewLLCData);

                //Add the new calibration curve calculations (based on the sim dimensions to the calibration data to save)
                WriteNewCalibrationCurves(ref NewLLCData);

                //Update calibration date
                WriteNewCalibrationTimestamp(ref NewLLCData);

                //When we a properly loaded SetSystemCalibrationRequest container (which we call from calibration data), we are ready to save to hub
                SystemCalibrationFromCalData = new SetSystemCalibrationRequest();
                SystemCalibrationFromCalData.CalibrationData = NewLLCData;

                //Update the calibration data from the deprecated fields before saving to the hub
                G3LSCalibration.UpdateCalibrationDataFromDeprecatedFields(ref SystemCalibrationFromCalData);

                //Save new calibration data to hub withguard of failure status
                HubSaveSuccess = SaveNewCalibrationToHub(SystemCalibrationFromCalData);

                //If we made it up here, there were no errors saving the data to the hub
                if (HubSaveSuccess)
                {

                    //Save to the file system if all checks out
                    LocalSaveSuccess = SaveNewCalibrationToPC(SystemCalibrationFromCalData);

                    //Upload the backup files to AWS
                    AwsSaveSuccess = await UploadToAWSAsync();
                }
                else
                {
                    //Discard future results
                    LocalSaveSuccess = null;
                    AwsSaveSuccess = null;
                }

                //Final Feedback for support know about the status of the calibration process (which operations we were able to complete)
                string lowLevelCalibrationFinishReport = "Low Level Calibration process results:\n";
                lowLevelCalibrationFinishReport += "\tSave data to hub\t- " + (HubSaveSuccess ? "SUCCESS" : "FAILED") + "\n";
                if (LocalSaveSuccess != null)
                {
                    lowLevelCalibrationFinishReport += "\tSave data to PC\t- " + (LocalSaveSuccess.Value ? "SUCCESS" : "FAILED") + "\n";
                }
                else
                {
                    lowLevelCalibrationFinishReport += "\tSave data to PC\t- SKIPPED\n";
                }
                if (AwsSaveSuccess != null)
                {
                    lowLevelCalibrationFinishReport += "\tSave data to AWS\t- " + (AwsSaveSuccess.Value ? "SUCCESS" : "FAILED") + "\n\n";
                }
                else
                {
                    lowLevelCalibrationFinishReport += "\tSave data to AWS\t- SKIPPED\n";
                }
                if (HubSaveSuccess && (EditHubPreCal || EditHubManufacturingInfo))
                {
                    lowLevelCalibrationFinishReport += "The hub will reboot to finalize the calibration process...";
                }


                MessageBox.Show(lowLevelCalibrationFinishReport, "LOW LEVEL CALIBRATION", MessageBoxButton.OK, MessageBoxImage.Information);

                if (!HubSaveSuccess)
                {
                    //Hub save failed
                    SaveProgress = "Save Calibration";
                }
                else
                {
                    if (EditHubPreCal || EditHubManufacturingInfo)
                    {
                        //Powercycle cameras if Cal or Manufacturing Info was updated in hub
                        SaveProgress = "Please wait...";

                        //Different behavior process when reboot is needed
                        RebootHub();
                    }
                    else
                    {
                        //With reboot method we do not need to update the hub, it provides its own internal update, so we update the configuration here 
                        _grpcService.UpdateCalibrationData();

                        //Delegated work in separate thread
                        _pleaseWait.RunWorkerAsync();
                    }
                }
            }
            catch (Exception e)
            {
                string exceptionStr = "Low Level Calibration - SaveCalToFile() failed: " + e.Message;
                MessageBox.Show(exceptionStr, "ERROR", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Record(LineViewLogLevel.Debug, LineViewLogCategory.ApplicationMain, exceptionStr);
                SaveProgress = "Save Calibration";
            }
        }

        private void SetDirectoriesAndFileNames()
        {
            //Get the machine name for allow us distinguish all the cals done by each member of the team
            string MachineName = System.Environment.MachineName ?? "";

            //Get our base directory to copy all the files we ultimately create for backup
            string CommonDataFolder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Sim Vendor", "G3LS", "Calibration");

            //Get hub manufacturing info
            string SystemSerialNum = _grpcService.HubInterface.GetManufacturingInfo(new GetManufacturingInfoRequest()).ManufacturingInfo.SystemSerialNumber;

            //Get time of now Utc then turn local
            System.DateTime currentTime = System.DateTime.UtcNow.ToLocalTime();

            //Parse the time of the calibration according to the pattern in Constants static class
            string currentDateTime = currentTime.ToString(Constants.TEST_TIME_FORMAT_STRING);

            //Get file name base like: MACHINENAME_SYSTEMSERIAL_DATETIME
            LLCFileNameBase = (MachineName + "_" + SystemSerialNum + "_" + currentDateTime);

            //Find ALL subdirectories for the low level files
            string LowLevelCalBackupCalBaseDir = System.IO.Path.Combine(CommonDataFolder, "LowLevelCalUploadBackup");
            LLCUploadBackupDir = System.IO.Path.Combine(LowLevelCalBackupCalBaseDir, LLCFileNameBase);
            LLCLocalBinaryBackupFileName = System.IO.Path.Combine(LLCUploadBackupDir, LLCFileNameBase + "-SystemCalibration.bin");
            LLCLocalJSONBackupFileName = System.IO.Path.Combine(LLCUploadBackupDir, LLCFileNameBase + "-SystemCalibration.json");
            LLCLocalIniBackupFileName = System.IO.Path.Combine(LLCUploadBackupDir, LLCFileNameBase + "-SystemCalibration.cal");
        }

        //Method to populate revoved-deprecate values, sets the calibrationData container fields with them to save to hub, while awaiting for its edition to the desired values in the future
        private void LoadDefaultCalibrationSettings(ref CalibrationData NewLLCData)
        {
            //Will set the the upper and lower boundaries by pixel number and pixel ball speed cut off values field contained in calibrationData container
            CameraSettings cameraSettings = new CameraSettings();

            //Contains the info of the gimbals lash-up position is stored gets sent to the hub so taht when it dynamically detects the balls, it will draw some boundaries 
            cameraSettings.HLO = (int)(double.Parse(HLO) * 100);
            cameraSettings.VLO = (int)(double.Parse(VLO) * 100);

            //When it comes to pixel and ball speed, we do not modify the values
            cameraSettings.C1StartPixel = 100;
            cameraSettings.C1StopPixel = 1100;
            cameraSettings.C2StartPixel = 100;
            cameraSettings.C2StopPixel = 1100;
            cameraSettings.C3StartPixel = 100;
            cameraSettings.C3StopPixel = 1100;
            cameraSettings.C4StartPixel = 100;
            cameraSettings.C4StopPixel = 1100;

            //Trigger threshold value controls what level the IR emitter will go for triggering the ball inside of the gimball the lens of the cameras is disposed on
            cameraSettings.TriggerThreshold = 4;

            //Add to offsets to the bound pixel values
            cameraSettings.BaselineOffset = 20;

            //Save the former data to ot overwrite it inside of the hub
            NewLLCData.CameraSettings = cameraSettings;
            MaxObjectSizeSettings maxObjectSizeSettings = new MaxObjectSizeSettings();
            maxObjectSizeSettings.Baseball = 600;
            maxObjectSizeSettings.Basketball = 1200;
            maxObjectSizeSettings.Golf = 350;
            maxObjectSizeSettings.Soccer = 1200;
            maxObjectSizeSettings.Hockey = 500;
            maxObjectSizeSettings.Football = 1000;
            maxObjectSizeSettings.Other = 1000;
            NewLLCData.MaxObjectSizeSettings = maxObjectSizeSettings;

            //Timeout settings
            TimeoutSettings timeoutSettings = new TimeoutSettings();
            timeoutSettings.SamePlaneTimeoutMilliseconds = 200;
            timeoutSettings.FullShotTimeoutMilliseconds = 1000;
            timeoutSettings.CameraSyncInTicks = 325;
            NewLLCData.TimeoutSettings = timeoutSettings;

            //These parameters provide a ball spped region for the hub no not follow a par with evry shot to happen, keep them as the deprecated ones
            BallSpeedSettings ballSpeedSettings = new BallSpeedSettings();
            NewLLCData.BallSpeedSettings = ballSpeedSettings;

            //These parameters are no ised to calibrate shots on green, so keep them as they were initially given
            PuttingSettings putSettings = new PuttingSettings();
            putSettings.RollMaxVelocity = 25;
            putSettings.RollP1MaxHeight = 500;
            putSettings.RollP2MaxHeight = 500;
            NewLLCData.PuttingSettings = putSettings;

            //Will get the bound values for magnitudes the hub can output of different distances in its configuration
            G3lsPluginSettings g3lsPluginSettings = new G3lsPluginSettings();
            NewLLCData.G3LsPluginSettings = g3lsPluginSettings;
        }

        //Laod to be saved calibration container with the New system dimensions
        private void WriteNewSimDimensions(ref CalibrationData NewLLCData)
        {
            //Plane 1 Settings
            Plane1Settings p1Settings = new Plane1Settings();

            //Ony these variables get set from the calibration data summary on the first tab of LLC, therefore we update the simulator dimentions infrastructure
            p1Settings.P1Width = (int)(double.Parse(SimulatorWidth) * 100);
            p1Settings.P1Height = (int)(double.Parse(SimulatorHeight) * 100);
            p1Settings.XOrigin = G3lsCal.Cam1.X;

            //Yet the value of gimbal recess info is dounf on LLC tab 1
            p1Settings.P1GimbalWallRecess = (int)(double.Parse(GimbalRecessDepth) * 100);

            //Save to the variable container sent to the hub
            NewLLCData.Plane1Settings = p1Settings;


            //Plane 3 Settings
            Plane3Settings p3Settings = new Plane3Settings();

            //Modif it on LLC tab 1
            p3Settings.P3Width = (int)(double.Parse(ImageWidth) * 100);
            p3Settings.P3Height = (int)(double.Parse(ImageHeight) * 100);

            //Modif it on LLC tab 1
            p3Settings.P3OffsetFromFloor = (int)(double.Parse(ImageFloorOffset) * 100);

            //Save to the variable container sent to the hub
            NewLLCData.Plane3Settings = p3Settings;


            //Other Plane Settings - Distances
            DistancesSettings distSettings = new DistancesSettings();

            //Modif it on LLC tab 1
            distSettings.P1P2Distance = (int)(double.Parse(P1P2Distance) * 100);
            distSettings.P2P3Distance = (int)(double.Parse(P2P3Distance) * 100);

            //Save to the variable container sent to the hub
            NewLLCData.DistancesSettings = distSettings;
        }

        //Laod to be saved calibration container with the New cameras dimensions
        private void WriteNewCalibrationCurves(ref CalibrationData NewLLCData)
        {
            //Camera 1
            CameraCalData camCal1 = new CameraCalData();
            foreach (G3LSCalibration.CalPoint calPoint in G3lsCal.Cam1.CalPoints)
            {
                camCal1.CameraCurve.Add(MakeCalCurvePointFromCalPoint(calPoint.Angle, (uint)calPoint.Pixel));
            }
            camCal1.NumCameraCurvePoints = (uint)NumberOfAllMarkers;
            NewLLCData.Camera1CalData = camCal1;


            //Camera 2
            CameraCalData camCal2 = new CameraCalData();
            foreach (G3LSCalibration.CalPoint calPoint in G3lsCal.Cam2.CalPoints)
            {
                camCal2.CameraCurve.Add(MakeCalCurvePointFromCalPoint(calPoint.Angle, (uint)calPoint.Pixel));
            }
            camCal2.NumCameraCurvePoints = (uint)NumberOfAllMarkers;
            NewLLCData.Camera2CalData = camCal2;


            //Camera 3
            CameraCalData camCal3 = new CameraCalData();
            foreach (G3LSCalibration.CalPoint calPoint in G3lsCal.Cam3.CalPoints)
            {
                camCal3.CameraCurve.Add(MakeCalCurvePointFromCalPoint(calPoint.Angle, (uint)calPoint.Pixel));
            }
            camCal3.NumCameraCurvePoints = (uint)NumberOfAllMarkers;
            NewLLCData.Camera3CalData = camCal3;


            //Camera 4
            CameraCalData camCal4 = new CameraCalData();
            foreach (G3LSCalibration.CalPoint calPoint in G3lsCal.Cam4.CalPoints)
            {
                camCal4.CameraCurve.Add(MakeCalCurvePointFromCalPoint(calPoint.Angle, (uint)calPoint.Pixel));
            }
            camCal4.NumCameraCurvePoints = (uint)NumberOfAllMarkers;
            NewLLCData.Camera4CalData = camCal4;
        }

        //Method to write new date fo calibration completion into Timestamp object
        private void WriteNewCalibrationTimestamp(ref CalibrationData NewLLCData)
        {
            NewLLCData.CalibrationDate = Google.Protobuf.WellKnownTypes.Timestamp.FromDateTime(System.DateTime.UtcNow);
        }


        /// <summary>
        /// Method that sents a request to the hub to save the Low Level Calibratin Curves, it does not use SetCameraCalibrationAsync because SetSystemCalibrationRequest is the most up to date message version 
        /// </summary>
        private bool SaveNewCalibrationToHub(SetSystemCalibrationRequest SystemCalibrationRequest)
        {
            bool hubSaveSuccess = false;

            //Save to hub - Try to send and verify the cal
            try
            {
                SendAndVerifyCalToHub(SystemCalibrationRequest);

                Log.Record(LineViewLogLevel.Debug, LineViewLogCategory.ApplicationMain, string.Format("Successfully sent camera calibration!(): {0}", SystemCalibrationRequest.CalibrationData));

                //Get success
                hubSaveSuccess = true;

                //Change here what files to save to en the hub
                if (EditHubPreCal)
                {
                    // Overwrite new precal to hub
                    hubSaveSuccess = ModifyHubPreCalData(SystemCalibrationRequest.CalibrationData, LLCUploadBackupDir, LLCFileNameBase);
                }
                if (EditHubManufacturingInfo)
                {
                    // Overwrite manufacturing info in hub; a failed pre-cal write above stays a failure
                    hubSaveSuccess &= ModifyHubManufacturingInfoData(LLCUploadBackupDir, LLCFileNameBase);
                }
            }
            catch (Exception hubException)
            {
                Log.Record(LineViewLogLevel.Error, LineViewLogCategory.ApplicationMain, "Low Level Calibration - Failed saving to Hub: " + hubException.Message);

                hubSaveSuccess = false;
            }

            return hubSaveSuccess;
        }

        /// <summary>
        /// Method that saves the new calibration data and the existing hub info as backup files on the PC
        /// </summary>
        private bool SaveNewCalibrationToPC(SetSystemCalibrationRequest SystemCalibrationRequest)
        {
            //Save to the file system
            bool successLocalSave = false;
            try
            {
                //Write .bin file to disk
                // Save the current local generated files
                Directory.CreateDirectory(LLCUploadBackupDir);
                using (var writer = File.Create(LLCLocalBinaryBackupFileName))
                {
                    SystemCalibrationRequest.WriteTo(writer);
                }
                File.Copy(G3LSCalibration.SaveCalToIniFile(SystemCalibrationRequest.CalibrationData), LLCLocalIniBackupFileName, true);
                JsonFileHelper.WriteProtobufToJsonFile(SystemCalibrationRequest, LLCLocalJSONBackupFileName);
                _grpcService.HubInterface.BackupSystemCalibrationToPc(SystemCalibrationRequest.CalibrationData);

                //Write existing pre-cal to disk for backup,
                //Even when we do not edit the info ourself, it is still important to have a local backup
                if (!EditHubPreCal)
                {
                    var existingPreCalibrationData = _grpcService.HubInterface.RetrievePreCalibrationData(new RetrievePreCalibrationDataRequest()).PreCalibrationData;
                    if (existingPreCalibrationData != null)
                    {
                        _grpcService.HubInterface.BackupPreCalibrationToPc(existingPreCalibrationData);
                    }
                }

                //Write existing manufacturing info to disk,
                if (!EditHubManufacturingInfo)
                {
                    var existingManufacturingInfo = _grpcService.HubInterface.GetManufacturingInfo(new GetManufacturingInfoRequest()).ManufacturingInfo;
                    if (existingManufacturingInfo != null)
                    {
                        _grpcService.HubInterface.BackupManufacturingInfoToPc(existingManufacturingInfo);
                    }
                }

                successLocalSave = true;

                if (EditHubPreCal)
                {
                    successLocalSave &= LocalSaveSuccessEditingPreCal;
                }
                if (EditHubManufacturingInfo)
                {
                    successLocalSave &= LocalSaveSuccessEditingManufInfo;
                }

                if (successLocalSave)
                {
                    string s = "Low Level Calibration - Saved files Locally successfully:" + LLCFileNameBase;

                    Log.Record(LineViewLogLevel.Base, LineViewLogCategory.ApplicationMain, s);
                }
            }
            catch (Exception localException)
            {
                //If we could not save the new calibration to disk, we have to acknowledge it
                Log.Record(LineViewLogLevel.Error, LineViewLogCategory.ApplicationMain, "Low Level Calibration - Failed to save to PC: " + localException.Message);
                successLocalSave = false;
            }

            return successLocalSave;
        }

        /// <summary>
        /// Method that sents Low Level Calibration Curves and files backup containing the new dimensions to AWS for future support analysis
        /// </summary>
        private async Task<bool> UploadToAWSAsync()
        {
            bool successAwsSend;

            //Send to AWS S3
            try
            {
                await _awsService.SendToS3(LLCLocalBinaryBackupFileName, "mat-calibration/" + LLCFileNameBase, Path.GetFileName(LLCLocalBinaryBackupFileName)); //System cal in custom format with protobuf message.
                await _awsService.SendToS3(LLCLocalJSONBackupFileName, "mat-calibration/" + LLCFileNameBase, Path.GetFileName(LLCLocalJSONBackupFileName)); //System cal in custom format plus summary info.

                successAwsSend = true;

                Log.Record(LineViewLogLevel.Base, LineViewLogCategory.CloudSubmit, "AWS S3 Low Level Calibration - Send Completed...");
            }
            catch (Exception awsException)
            {
                successAwsSend = false;

                Log.Record(LineViewLogLevel.Error, LineViewLogCategory.CloudSubmit, "AWS S3 Low Level Calibration - Failed to upload to AWS: " + awsException.Message);
            }

            return successAwsSend;
        }


        /// <summary>
        /// This is a central method that checks cal values of the cam upon overwriting, used in SaveCalToFile
        /// </summary>
        private void SendAndVerifyCalToHub(SetSystemCalibrationRequest calDataToSaveRequest)
        {

            //Save the cal to the cam an the hub
            _grpcService.HubInterface.SetSystemCalibration(calDataToSaveRequest);


            //Now that we saved the cal curves, we just retrieve them back to make sure we stored them in the hub
            CalibrationData calDatafromHub = _grpcService.HubInterface.GetSystemCalibration(new GetSystemCalibrationRequest()).CalibrationData;
            if (!calDatafromHub.Equals(calDataToSaveRequest.CalibrationData))
            {
                //If they do not get back the same cal data we request to save, throw an exception that will guide to the failure message in the gui
                throw new Exception("Failed to save Calibration data: Attempted to save " + calDataToSaveRequest.ToString() + ", but retrieved Cal hub data: " + calDatafromHub.ToString());
            }


        }

        /// <summary>
        /// Auxiliar method for getting the cal curves of the cameras, takes a pair (angle, pixel pos) and combines them in a unique cal point protobuf object
        /// </summary>
        private CalCurvePoint MakeCalCurvePointFromCalPoint(double Angle, uint Pixel)
        {
            return new CalCurvePoint()
            {
                FAngle = Angle,
                FPixel = Pixel
            };
        }


        /// <summary>
        /// Validate the peak pixel values of a camera, they must be greater than zero
        /// </summary>
        /// <returns></returns>
        private bool CheckPeakValues(int CameraIndex)
        {
            switch (CameraIndex)
            {
                case 1:
                    foreach (G3LSCalibration.CalPoint calPoint in G3lsCal.Cam1.CalPoints)
                    {
                        if (calPoint.Pixel <= 0)
                        {
                            return false;
                        }
                    }
                    break;
                case 2:
                    foreach (G3LSCalibration.CalPoint calPoint in G3lsCal.Cam2.CalPoints)
                    {
                        if (calPoint.Pixel <= 0)
                        {
                            return false;
                        }
                    }
                    break;
                case 3:
                    foreach (G3LSCalibration.CalPoint calPoint in G3lsCal.Cam3.CalPoints)
                    {
                        if (calPoint.Pixel <= 0)
                        {
                            return false;
                        }
                    }
                    break;
                case 4:
                    foreach (G3LSCalibration.CalPoint calPoint in G3lsCal.Cam4.CalPoints)
                    {
                        if (calPoint.Pixel <= 0)
                        {
                            return false;
                        }
                    }
                    break;
            }

            return true;
        }


        /// <summary>
        /// Validate markers location physical values, the valid angle values should be organized in dynamically increasing order, cannot have zero or negative values as well
        /// </summary>
        /// <returns></returns>
        private bool CheckAngleValues(int CameraIndex)
        {
            double previousValue = 0.0;

            switch (CameraIndex)
            {
                case 1:
                    foreach (var calPoint in G3lsCal.Cam1.CalPoints)
                    {
                        if ((calPoint.Angle <= 0.0) || (calPoint.Angle <= previousValue))
                        {
                            return false;
                        }

                        previousValue = calPoint.Angle;
                    }
                    break;
                case 2:
                    foreach (var calPoint in G3lsCal.Cam2.CalPoints)
                    {
                        if ((calPoint.Angle <= 0.0) || (calPoint.Angle <= previousValue))
                        {
                            return false;
                        }

                        previousValue = calPoint.Angle;
                    }
                    break;
                case 3:
                    foreach (var calPoint in G3lsCal.Cam3.CalPoints)
                    {
                        if ((calPoint.Angle <= 0.0) || (calPoint.Angle <= previousValue))
                        {
                            return false;
                        }

                        previousValue = calPoint.Angle;
                    }
                    break;
                case 4:
                    foreach (var calPoint in G3lsCal.Cam4.CalPoints)
                    {
                        if ((calPoint.Angle <= 0.0) || (calPoint.Angle <= previousValue))
                        {
                            return false;
                        }

                        previousValue = calPoint.Angle;
                    }
                    break;
            }

            return true;
        }


        /// <summary>
        /// Validate user input for calibration dimension fields
        /// </summary>
        private bool CheckSimDimensions()
        {
            double tempHeight = 0.0, tempWidth = 0.0, tempImageHeight = 0.0, tempImageWidth = 0.0, tempP1P2 = 0.0,
                tempP2P3 = 0.0, tempGimbalRecess = 0.0;
            bool success, inrange;

            success = Double.TryParse(_simulator_height, out tempHeight) &&
                Double.TryParse(_simulator_width, out tempWidth) &&
                Double.TryParse(_image_height, out tempImageHeight) &&
                Double.TryParse(_image_width, out tempImageWidth) &&
                Double.TryParse(_p1p2_distance, out tempP1P2) &&
                Double.TryParse(_p2p3_distance, out tempP2P3) &&
                Double.TryParse(_gimbalRecessDepth, out tempGimbalRecess) &&
                Double.TryParse(_image_floor_offset, out tempGimbalRecess);
            inrange = (tempHeight > 0.0) &&
                (tempWidth > 0.0) &&
                (tempImageHeight > 0.0) &&
                (tempImageWidth > 0.0) &&
                (tempP1P2 > 0.0) &&
                (tempP2P3 > 0.0);

            return success && inrange;
        }


        /// <summary>
        /// Convenient method to overwrite hub pre-calibration data which is not part of the calibration data object, but rather a independent structure 
        /// </summary>
        private bool ModifyHubPreCalData(CalibrationData CalibrationData, string CalUploadBackupFolder, string FileBaseName)
        {
            try
            {
                // Make sure the directory exists
                Directory.CreateDirectory(CalUploadBackupFolder);

                // Copy old pre-calibration data (read from the hub) locally with its corresponding file name in the subdirectory
                string oldPreCalUploadFileName = Path.Combine(CalUploadBackupFolder, FileBaseName + "-Existing_PreCalibration");
                var output = _grpcService.HubInterface.RetrievePreCalibrationData(new RetrievePreCalibrationDataRequest()).PreCalibrationData;

                if (output != null)
                {
                    // Write .json backup file to disk
                    JsonFileHelper.WriteProtobufToJsonFile(output, oldPreCalUploadFileName + ".json"); //System cal in custom format plus summary info.

                    //Create a new .bin file
                    SetSystemCalibrationRequest newRet = new SetSystemCalibrationRequest
                    {
                        CalibrationData = output.CalibrationData,
                    };
                    using (var writer = File.Create(oldPreCalUploadFileName + ".bin"))
                    {
                        newRet.WriteTo(writer);
                    }
                }

                //Create an empty PreCalibrationData container to hold the new cal curves locally, and for using it in the next step
                PreCalibrationData preCalibrationData = new PreCalibrationData();
                preCalibrationData.CalibrationData = CalibrationData;  //New cal curves are loaded into the container


                //Save new pre-calibration data to the hub using SavePreCalibrationDataRequest object and verifying the curves were saved
                try
                {
                    SaveAndVerifyPreCalToHub(preCalibrationData);
                }
                catch (Exception hubSaveException)
                {
                    //Couldn't save to the hub
                    Log.Record(LineViewLogLevel.Debug, LineViewLogCategory.Module, "Low Level Calibration - ModifyHubPreCalData() Failure saving to hub: " + hubSaveException.Message);
                    return false;
                }


                //Now the New PreCalibrationData is saved to the hub and verified, just write it as backup as well on the file system
                try
                {
                    // Write .json backup file to disk
                    string newPreCalUploadFileName = Path.Combine(CalUploadBackupFolder, FileBaseName + "-New_PreCalibration.json"); //New precal json on the fly
                    SavePreCalibrationDataRequest req = new SavePreCalibrationDataRequest
                    {
                        PreCalibrationData = preCalibrationData
                    };
                    JsonFileHelper.WriteProtobufToJsonFile(req, newPreCalUploadFileName);


                    //Update entry on disk with the newly created PreCalibrationData object loaded with the new Cal Curves (not necessary really, but good practive for sake of backup)
                    _grpcService.HubInterface.BackupPreCalibrationToPc(req.PreCalibrationData);


                    //Made successfully the task of pre-cal modification and saved it to file system
                    LocalSaveSuccessEditingPreCal = true;
                }
                catch (Exception localSaveException)
                {
                    //Couldn't save to the file system, we had to acknowledge it
                    Log.Record(LineViewLogLevel.Debug, LineViewLogCategory.Module, "Low Level Calibration - ModifyHubPreCalData() Failure saving to PC: " + localSaveException.Message);
                    LocalSaveSuccessEditingPreCal = false;
                }

                //Pre-cal was already save to the hub regardless the status fo the file system save attempt
                return true;
            }
            catch (Exception e)
            {
                Log.Record(LineViewLogLevel.Debug, LineViewLogCategory.Module, "Low Level Calibration - ModifyHubPreCalData() error: " + e.Message);
                return false;
            }
        }
        /// <summary>
        /// Convenient method to overwrite hub manufacturing info data which is not part of the calibration data object, but rather a independent structure also 
        /// </summary>
        private bool ModifyHubManufacturingInfoData(string CalUploadBackupFolder, string FileBaseName)
        {
            try
            {
                // Make sure the directory exists
                Directory.CreateDirectory(CalUploadBackupFolder);

                // Copy old manufacturing info data (read from the hub) locally with its corresponding file name in the subdirectory
                string oldManufacturingInfoUploadFileName = Path.Combine(CalUploadBackupFolder, FileBaseName + "-Existing_ManufacturingInfo");
                var output = _grpcService.HubInterface.GetManufacturingInfo(new GetManufacturingInfoRequest()).ManufacturingInfo;
                
                if (output != null)
                {
                    // Write .json backup file to disk
                    JsonFileHelper.WriteProtobufToJsonFile(output, oldManufacturingInfoUploadFileName + ".json");
                    //Create a new .bin file
                    SetManufacturingInfoRequest req = new SetManufacturingInfoRequest
                    {
                        ManufacturingInfo = output.Clone()
                    };
                    using (var writer = File.Create(oldManufacturingInfoUploadFileName + ".bin"))
                    {
                        req.WriteTo(writer);
                    }
                }

                //Get existing ManufacturingInfo data contained in the hub
                var ManufacturingInfoFromHub = _grpcService.HubInterface.GetManufacturingInfo(new GetManufacturingInfoRequest()).ManufacturingInfo;

                //Clear and edit the old values with the new user input
                ManufacturingInfoFromHub.CameraBoardInfo.Clear();

                //Cam1 structure
                var cam1ManufacturingInfo = new CameraBoardInfo();
                cam1ManufacturingInfo.CameraSelection = CameraSelection.Camera1; //Cam1
                cam1ManufacturingInfo.CameraBoard = new BoardInfo();
                cam1ManufacturingInfo.CameraBoard.SerialNumber = Cam1SerialNum;
                cam1ManufacturingInfo.CameraBoard.ManufacturedDate = Timestamp.FromDateTime(DateTime.UtcNow);
                ManufacturingInfoFromHub.CameraBoardInfo.Add(cam1ManufacturingInfo);


                //Cam2 structure
                var cam2ManufacturingInfo = new CameraBoardInfo();
                cam2ManufacturingInfo.CameraSelection = CameraSelection.Camera2;
                cam2ManufacturingInfo.CameraBoard = new BoardInfo();
                cam2ManufacturingInfo.CameraBoard.SerialNumber = Cam2SerialNum;
                cam2ManufacturingInfo.CameraBoard.ManufacturedDate = cam1ManufacturingInfo.CameraBoard.ManufacturedDate;
                ManufacturingInfoFromHub.CameraBoardInfo.Add(cam2ManufacturingInfo);


                //Cam3 structure
                var cam3ManufacturingInfo = new CameraBoardInfo();
                cam3ManufacturingInfo.CameraSelection = CameraSelection.Camera3;
                cam3ManufacturingInfo.CameraBoard = new BoardInfo();
                cam3ManufacturingInfo.CameraBoard.SerialNumber = Cam3SerialNum;
                cam3ManufacturingInfo.CameraBoard.ManufacturedDate = cam1ManufacturingInfo.CameraBoard.ManufacturedDate;
                ManufacturingInfoFromHub.CameraBoardInfo.Add(cam3ManufacturingInfo);

                //Cam4 structure
                var cam4ManufacturingInfo = new CameraBoardInfo();
                cam4ManufacturingInfo.CameraSelection = CameraSelection.Camera4;
                cam4ManufacturingInfo.CameraBoard = new BoardInfo();
                cam4ManufacturingInfo.CameraBoard.SerialNumber = Cam4SerialNum;
                cam4ManufacturingInfo.CameraBoard.ManufacturedDate = cam1ManufacturingInfo.CameraBoard.ManufacturedDate;
                ManufacturingInfoFromHub.CameraBoardInfo.Add(cam4ManufacturingInfo);

                //System serial
                ManufacturingInfoFromHub.SystemSerialNumber = HubSerialNum;


                //Send manufacturing info data to hub
                try
                {
                    var setManufacturingInfoRequest = new SetManufacturingInfoRequest
                    {
                        ManufacturingInfo = ManufacturingInfoFromHub
                    };
                    SaveAndVerifyManufacturingInfo(setManufacturingInfoRequest);
                }
                catch (Exception saveHubException)
                {
                    // Couldn't save to the hub
                    Log.Record(LineViewLogLevel.Debug, LineViewLogCategory.Module, "Low Level Calibration - ModifyHubManufacturingInfoData() Failure saving to hub: " + saveHubException.Message);
                    return false;
                }


                //Now the New ManufacturingInfoData is saved to the hub and verified, just write it as backup as well on the file system
                try
                {
                    // Write .json backup file to disk
                    string newManufUploadFileName = Path.Combine(CalUploadBackupFolder, FileBaseName + "-New_ManufacturingInfo.json");
                    JsonFileHelper.WriteProtobufToJsonFile(ManufacturingInfoFromHub, newManufUploadFileName);


                    //Update entry on disk with the newly edited ManufacturingInfo object (for sake of backup)
                    _grpcService.HubInterface.BackupManufacturingInfoToPc(ManufacturingInfoFromHub);


                    //Made successfully the task of manufacturing info modification and saved it to file system
                    LocalSaveSuccessEditingManufInfo = true;
                }
                catch (Exception localSaveException)
                {
                    //Did not save to the file system, but since this is not as important as  to save to hub successfully, we just print the error
                    Log.Record(LineViewLogLevel.Debug, LineViewLogCategory.Module, "Low Level Calibration - ModifyHubManufacturingInfoData() Failure saving to PC: " + localSaveException.Message);
                    LocalSaveSuccessEditingManufInfo = false;
                }

                //Manufacturing info was saved to the hub regardless the status fo the file system save attempt
                return true;
            }
            catch (Exception e)
            {
                Log.Record(LineViewLogLevel.Debug, LineViewLogCategory.Module, "Low Level Calibration - ModifyHubManufacturingInfoData() error: " + e.Message);
                return false;
            }
        }


        /// <summary>
        /// Method to save Pre Calibration Data and verify it once it is successfully saved
        /// </summary>
        private void SaveAndVerifyPreCalToHub(PreCalibrationData preCalDataToSave)
        {
            //Create the non-empty request
            SavePreCalibrationDataRequest preCalDataToSaveRequest = new SavePreCalibrationDataRequest
            {
                PreCalibrationData = preCalDataToSave
            };

            //Save to the cam and the hub
            _grpcService.HubInterface.SavePreCalibrationData(preCalDataToSaveRequest);

            //Now that we saved the precalibration curves, we just retrieve them back to make sure we stored them in the hub
            PreCalibrationData preCalDatafromHub = _grpcService.HubInterface.RetrievePreCalibrationData(new RetrievePreCalibrationDataRequest()).PreCalibrationData;
            if (!preCalDatafromHub.CalibrationData.Camera1CalData.Equals(preCalDataToSave.CalibrationData.Camera1CalData) ||
                !preCalDatafromHub.CalibrationData.Camera2CalData.Equals(preCalDataToSave.CalibrationData.Camera2CalData) ||
                !preCalDatafromHub.CalibrationData.Camera3CalData.Equals(preCalDataToSave.CalibrationData.Camera3CalData) ||
                !preCalDatafromHub.CalibrationData.Camera4CalData.Equals(preCalDataToSave.CalibrationData.Camera4CalData))
            {
                //If they do not get back the same cal data we request to save, throw an exception that will guide to the failure message in the gui
                throw new Exception("Failed to save Pre-Calibration data: Attempted to save " + preCalDataToSave.ToString() + ", but retrieved Pre Cal hub data: " + preCalDatafromHub.ToString());
            }
        }

        /// <summary>
        /// Method to save Manufacturing Data and verify it once it is successfully saved
        /// </summary>
        private SetManufacturingInfoRequest SaveAndVerifyManufacturingInfo(SetManufacturingInfoRequest setManufacturingInfoRequest)
        {
            //Save to the cam and the hub
            _grpcService.HubInterface.SetManufacturingInfo(setManufacturingInfoRequest);

            //Now that we saved the manufcturing info, we just retrieve them back to make sure we stored them in the hub
            ManufacturingInfo manufacturingInfoFromHub = _grpcService.HubInterface.GetManufacturingInfo(new GetManufacturingInfoRequest()).ManufacturingInfo;
            if (!manufacturingInfoFromHub.Equals(setManufacturingInfoRequest.ManufacturingInfo))
            {
                //If they do not get back the same cal data we request to save, throw an exception that will guide to the failure message in the gui
                throw new Exception("Failed to save Manufacturing data: Attempted to save " + setManufacturingInfoRequest.ManufacturingInfo.ToString() + ", but retrieved Pre Cal hub data: " + manufacturingInfoFromHub.ToString());
            }

            return setManufacturingInfoRequest;
        }


        //Method to ge manufacturing info from the hub via gRPC
        private void RetrieveHubManufacturingInfo()
        {
            var output = _grpcService.HubInterface.GetManufacturingInfo(new GetManufacturingInfoRequest()).ManufacturingInfo;
            HubSerialNum = output.SystemSerialNumber;

            if (string.IsNullOrEmpty(HubSerialNum))
            {
                HubSerialNum = "Not Found";
            }

            foreach (var cameraBoardInfo in output.CameraBoardInfo)
            {
                switch (cameraBoardInfo.CameraSelection)
                {
                    case CameraSelection.Camera1:
                        {
                            Cam1SerialNum = cameraBoardInfo.CameraBoard.SerialNumber;
                        }
                        break;
                    case CameraSelection.Camera2:
                        {
                            Cam2SerialNum = cameraBoardInfo.CameraBoard.SerialNumber;
                        }
                        break;
                    case CameraSelection.Camera3:
                        {
                            Cam3SerialNum = cameraBoardInfo.CameraBoard.SerialNumber;
                        }
                        break;
                    case CameraSelection.Camera4:
                        {
                            Cam4SerialNum = cameraBoardInfo.CameraBoard.SerialNumber;
                        }
                        break;
                }
            }

            if (string.IsNullOrEmpty(Cam1SerialNum))
            {
                Cam1SerialNum = "Not Found";
            }

            if (string.IsNullOrEmpty(Cam2SerialNum))
            {
                Cam2SerialNum = "Not Found";
            }

            if (string.IsNullOrEmpty(Cam3SerialNum))
            {
                Cam3SerialNum = "Not Found";
            }

            if (string.IsNullOrEmpty(Cam4SerialNum))
            {
                Cam4SerialNum = "Not Found";
            }
        }


        //Method to issue the reboot hub command and notify the hub is off, and start a timer to track when it comes back
        private void RebootHub()
        {
            if (IssueRebootHubRequest())
            {
                HubConnected = false; //This will tell that the hub went off. When the hub comes back, and gRPC connection is regained, the code that subscribes to GrpcConnectionChangedEvent event will asynchronously change it to true
                _rebootTimer.Start();
            }
        }

        //Method to issue the reboot using the ssh library
        private bool IssueRebootHubRequest()
        {

            // Open a SSH Client connection (to reboot the hub)
            ConnectionInfo ConnNfo = new ConnectionInfo(G3lsHubGrpcClientService.LINESCAN_HUB_IP, "root",
                new AuthenticationMethod[]
                    {
                        // Pasword based authentication
                        new PasswordAuthenticationMethod("root", "<ssh-password>"),
                        new PrivateKeyAuthenticationMethod("rsa.key")
            });


            try
            {
                // Open a new SSH client, which will read the connection info above, is open
                using (var sshclient = new SshClient(ConnNfo))
                {
                    sshclient.Connect();

                    // For doing the reboot through a ssh shell, you need to create a stream flow
                    var shellStream = sshclient.CreateShellStream(string.Empty, 0, 0, 0, 0, 0);

                    // Let the stream build up before doind the reboot
                    Thread.Sleep(1000);

                    // Write command on shell client and sling a second to let it happen
                    shellStream.WriteLine("reboot"); //Hardcoded string

                    // Let reboot happen for a second before permanently disconnecting
                    Thread.Sleep(1000);
                    sshclient.Disconnect();
                }

                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show("Failed to Reboot Hub: " + e.Message, "Reboot Hub Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Record(LineViewLogLevel.Debug, LineViewLogCategory.Module, "IssueRebootHubRequest() - Failed to Reboot Hub: " + e.Message);
                return false;
            }
        }


        //Periodic count until the hub comes back (gRPC is connected and the isHubConnected bool property becomes true)
        int _rebootCount = 40; //40 seconds before enforcing a manual reboot
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            SaveProgress = string.Format("Rebooting {0}", RebootCount);
            RebootCount--;
            if (HubConnected || (RebootCount < 0))
            {
                _rebootTimer.Stop();
                RebootCount = 40;
                SaveProgress = "Save Calibration";
                MessageBox.Show("Close LineView and return to SysTool or Vendor Toolbox to finish transferring calibration data.",
                    "LOW LEVEL CALIBRATION", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
        private void PleaseWait_DoWork(object sender, DoWorkEventArgs e)
        {
            SaveProgress = "Please wait...";
            Thread.Sleep(2000);
            SaveProgress = "Done!";
            MessageBox.Show("Close LineView and return to SysTool or Vendor Toolbox to finish transferring calibration data.",
                "LOW LEVEL CALIBRATION", MessageBoxButton.OK, MessageBoxImage.Information);
            SaveProgress = "Save Calibration";
        }

        //Regex method to test all the serial numbers' formats
        public bool ValidateSerialNumber(string serialNumber)
        {
            string pattern1 = @"^\d{10}$";
            string pattern2 = @"^[a-zA-Z]{1} \d{12}$";
            string pattern3 = @"^\d{12}$";

            try
            {
                return (Regex.IsMatch(serialNumber, pattern1, RegexOptions.IgnoreCase) || Regex.IsMatch(serialNumber, pattern2, RegexOptions.IgnoreCase) || Regex.IsMatch(serialNumber, pattern3, RegexOptions.IgnoreCase));
            }
            catch
            {
                return false;
            }
        }


        //Method to populate the additional data that the user do not enter on the GUI
        private void PopulateDefaults()
        {
            SimulatorHeight = "113.0";
            SimulatorWidth = "191.50";
            ImageHeight = "102.50";
            ImageWidth = "180.75";
            P1P2Distance = "47.50";
            P2P3Distance = "14.0";
            GimbalRecessDepth = "0.0";
            ImageFloorOffset = "0.0";

            InitializeMarkersLists();
            UpdateMarkerValues();

            int[] camera1Peaks = new[] { 157, 230, 301, 368, 465, 499, 539, 585, 643, 707, 784, 869, 960 };
            int[] camera2Peaks = new[] { 142, 214, 286, 353, 453, 487, 527, 577, 632, 701, 777, 864, 961 };
            int[] camera3Peaks = new[] { 158, 230, 300, 367, 464, 498, 537, 584, 641, 705, 781, 868, 962 };
            int[] camera4Peaks = new[] { 152, 226, 296, 363, 462, 496, 538, 585, 641, 710, 786, 872, 963 };
            try
            {
                foreach (G3LSCalibration.CalPoint calPoint in G3lsCal.Cam1.CalPoints)
                {
                    calPoint.Pixel = camera1Peaks[calPoint.Index - 1];
                }
                foreach (G3LSCalibration.CalPoint calPoint in G3lsCal.Cam2.CalPoints)
                {
                    calPoint.Pixel = camera2Peaks[calPoint.Index - 1];
                }
                foreach (G3LSCalibration.CalPoint calPoint in G3lsCal.Cam3.CalPoints)
                {
                    calPoint.Pixel = camera3Peaks[calPoint.Index - 1];
                }
                foreach (G3LSCalibration.CalPoint calPoint in G3lsCal.Cam4.CalPoints)
                {
                    calPoint.Pixel = camera4Peaks[calPoint.Index - 1];
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to populate pro-2 default marker locations and/or peak values:\n" + ex.Message, "LOW LEVEL CALIBRATION");
            }

        }

        //Method to put the hub in the calibration mode
        private void SetHubMode()
        {
            // The hub's schema has no alignment-aid mode; line-of-data mode delivers the raw lines analysed here.
            _grpcService.SetTrackingMode(new SetTrackingModeRequest() { TrackingMode = TrackingMode.LineOfData });
            _grpcService.HubInterface.SendRgbTestCommand(new SendRgbTestCommandRequest { Command = "c050" });

        }

        //Method to receive INavigationAware values... from where it was called in the app
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext.Parameters.ContainsKey("navigateToLLCParams"))
            {
                // collect system info from SystemInformation page
                var request = navigationContext.Parameters.GetValue<NavigateToLLCParams>("navigateToLLCParams");

                SimulatorHeight = request.State.BoothHeight.ToString();
                SimulatorWidth = request.State.BoothWidth.ToString();
                GimbalRecessDepth = request.State.GimbalRecessDepth.ToString();
                P1P2Distance = request.State.P1P2Distance.ToString();
                P2P3Distance = request.State.P2P3Distance.ToString();
                ImageWidth = request.ImageWidthInInches.ToString();
                ImageHeight = request.ImageHeightInInches.ToString();
                ImageFloorOffset = request.ImageFloorOffsetInInches.ToString();
            }
        }
        //Method to receive INavigationAware values...
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        //Method to receive INavigationAware values...
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }


        /// <summary>
        /// Method for UI plot initializations
        /// </summary>
        private void InitializePlotModel()
        {
            //Define axes
            LinearAxis x = new LinearAxis();
            {
                x.Position = AxisPosition.Bottom;
                x.Maximum = G3LSCalibration.PlotRange;
                x.Minimum = 0;
                x.MajorGridlineStyle = LineStyle.Solid;
                x.MinorGridlineStyle = LineStyle.Dot;
                x.Title = "Pixel";
                x.IntervalLength = 100;
            }
            _calPlotModel.Axes.Add(x);

            LinearAxis y = new LinearAxis();
            {
                y.Position = AxisPosition.Left;
                y.Maximum = (100 * 3); //3 highest markers above floor markers;
                y.Minimum = -10;
                y.MajorGridlineStyle = LineStyle.Solid;
                y.MinorGridlineStyle = LineStyle.Dot;
                y.Title = "Signal";
                y.IntervalLength = 50;
            }
            _calPlotModel.Axes.Add(y);


            //Camera lines
            Cam1Line = new LineSeries
            {
                Title = "Cam 1",
                IsVisible = false,
                Color = OxyColor.FromRgb(0, 0, 0),
                CanTrackerInterpolatePoints = false,
                StrokeThickness = 1
            };
            _calPlotModel.Series.Add(Cam1Line);

            Cam2Line = new LineSeries
            {
                Title = "Cam 2",
                IsVisible = false,
                Color = OxyColor.FromRgb(255, 0, 0),
                CanTrackerInterpolatePoints = false,
                StrokeThickness = 1
            };
            _calPlotModel.Series.Add(Cam2Line);

            Cam3Line = new LineSeries
            {
                Title = "Cam 3",
                IsVisible = false,
                Color = OxyColor.FromRgb(0, 0, 255),
                CanTrackerInterpolatePoints = false,
                StrokeThickness = 1
            };
            _calPlotModel.Series.Add(Cam3Line);

            Cam4Line = new LineSeries
            {
                Title = "Cam 4",
                IsVisible = false,
                Color = OxyColor.FromRgb(200, 0, 255),
                CanTrackerInterpolatePoints = false,
                StrokeThickness = 1
            };
            _calPlotModel.Series.Add(Cam4Line);

            //Peaks
            Cam1Peaks = new LineSeries
            {
                Title = "Cam 1 Peaks",
                LineStyle = LineStyle.Dot,
                IsVisible = false,
                Color = OxyColor.FromRgb(120, 120, 120),
                CanTrackerInterpolatePoints = false,
                StrokeThickness = 3
            };
            _calPlotModel.Series.Add(Cam1Peaks);

            Cam2Peaks = new LineSeries
            {
                Title = "Cam 2 Peaks",
                LineStyle = LineStyle.Dot,
                IsVisible = false,
                Color = OxyColor.FromRgb(255, 120, 120),
                CanTrackerInterpolatePoints = false,
                StrokeThickness = 3
            };
            _calPlotModel.Series.Add(Cam2Peaks);

            Cam3Peaks = new LineSeries
            {
                Title = "Cam 3 Peaks",
                LineStyle = LineStyle.Dot,
                IsVisible = false,
                Color = OxyColor.FromRgb(120, 120, 255),
                CanTrackerInterpolatePoints = false,
                StrokeThickness = 3
            };
            _calPlotModel.Series.Add(Cam3Peaks);

            Cam4Peaks = new LineSeries
            {
                Title = "Cam 4 Peaks",
                LineStyle = LineStyle.Dot,
                IsVisible = false,
                Color = OxyColor.FromRgb(200, 120, 255),
                CanTrackerInterpolatePoints = false,
                StrokeThickness = 3
            };
            _calPlotModel.Series.Add(Cam4Peaks);


            //Controls
            var controller = new PlotController();
            controller.BindMouseDown(OxyMouseButton.Left, OxyModifierKeys.Alt, PlotCommands.ZoomRectangle);
            controller.BindMouseDown(OxyMouseButton.Left, OxyModifierKeys.Shift, PlotCommands.PanAt);
            controller.BindMouseDown(OxyMouseButton.Left, OxyModifierKeys.None, 2, PlotCommands.ResetAt);
            _calPlotController = controller;
            _calPlotModel.MouseDown += (sender, eventArgs) =>
            {
                var ClickCount = eventArgs.ClickCount;
            };
            _calPlotModel.TrackerChanged += (sender, eventArgs) =>
            {
                var Hr = eventArgs.HitResult;
            };
        }



        /// <summary>
        /// Method to hide all the series in the plot
        /// </summary>
        private void HideAllSeries()
        {
            foreach (var serie in _calPlotModel.Series)
            {
                serie.IsVisible = false;
            }
        }


        /// <summary>
        /// Method to set refresh the plot to make any changes become visible, for example, let plot shots from a specific camera
        /// </summary>
        /// <param name="UpdateData"></param>
        private void RefreshPlot(bool UpdateData = true)
        {
            HideAllSeries();
            Cam1Line.IsVisible = Cam1Selected;
            Cam2Line.IsVisible = Cam2Selected;
            Cam3Line.IsVisible = Cam3Selected;
            Cam4Line.IsVisible = Cam4Selected;
            Cam1Peaks.IsVisible = ((Cam1Selected == true) && (PlotDetectedPeaks == true));
            Cam2Peaks.IsVisible = Cam2Selected && PlotDetectedPeaks;
            Cam3Peaks.IsVisible = Cam3Selected && PlotDetectedPeaks;
            Cam4Peaks.IsVisible = Cam4Selected && PlotDetectedPeaks;

            _calPlotModel.InvalidatePlot(UpdateData);
        }
        #endregion
    }
}
