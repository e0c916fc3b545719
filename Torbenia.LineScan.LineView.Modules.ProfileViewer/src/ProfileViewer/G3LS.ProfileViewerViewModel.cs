/*
 * Prism view model behind a four-camera line-scan profile plot. It gets byte lines from a hub over
 * gRPC: on demand, from a raw-data event while looping, from a ring-buffer dump, or from a
 * detailed shot. Each byte becomes an OxyPlot DataPoint with X as the pixel index, may be
 * filtered, and is redrawn. All series share one PlotModel; RefreshPlot sets their visibility from
 * the check boxes and decodes frame metadata through UpdateFrameData. Tracking flags are cached in
 * _localCameraConfigurations, sent to the hub on change, and copied back to the UI under
 * _synchingUI.
 */
using System;
using System.Collections.Generic;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using System.Threading.Tasks;

using System.Windows;
using System.Windows.Threading;
using Torbenia.LineScan.LineView.Core;
using Microsoft.Win32;
using OxyPlot;
using OxyPlot.Series;
using Prism.Commands;
using Prism.Regions;
using System.Windows.Media;
using OxyPlot.Axes;
using System.Text;
using System.IO;
using System.Windows.Documents;
using OxyPlot.Annotations;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.Linq;
using Prism.Mvvm;
using Prism.Ioc;
using Prism.Events;
using System.IO.Ports;
using Torbenia.LineScan.LineView.Core.Events;
using static Torbenia.LineScan.LineView.Core.G3lsHubGrpcClientService;
using IniParser;
using Torbenia.G3Ls;
using static Torbenia.LineScan.LineView.Core.Log;

namespace Torbenia.LineScan.LineView.Modules.ProfileViewer
{
    /// <summary>
    /// Implements INavigationAware so Prism reports when the profile view is shown or left. The
    /// visibility flag kept from those calls decides whether a new gRPC connection also switches
    /// the hub to LineOfData tracking.
    /// </summary>
    public class ProfileViewerViewModel : BindableBase, INavigationAware
    {
        private IEventAggregator _eventAggregator;
        private IG3lsHubGrpcClients _grpcService;
        public IG3lsHubGrpcClients GrpcService{ get { return _grpcService; }}

        /// <summary>
        /// Cached copy of the four camera configurations read from the hub. The Set*State methods
        /// edit these objects in place and send clones, so the cache matches what was last sent.
        /// The connection handler treats an empty list as "not yet loaded".
        /// </summary>
        private List<CameraConfiguration> _localCameraConfigurations = new List<CameraConfiguration>();

        /// <summary>
        /// Pixels in one camera line. All paging, frame slicing and metadata decoding cut the byte
        /// streams into blocks of this size, so 100 ring-buffer frames span 204800 points on the
        /// pixel axis.
        /// </summary>
        private const Int32 LINE_PIXEL_NUMBER = 2048;

        /// <summary>
        /// Tracker state: the pixel and series under the cursor, plus the lowest and highest signal
        /// seen there. TrackerChanged sets them, and UpdateMinMax widens the min and max each time
        /// new data is plotted.
        /// </summary>
        private Int32 _tracking_signalMin;
        private Int32 _tracking_signalMax;
        private Int32 _tracking_signalValue;
        private Int32 _tracking_pixelValue;
        private String _tracking_SeriesTitle;

        /// <summary>
        /// True while SynchTrackingControlFlagsUI copies hub flags into bound properties. Their
        /// setters then update only the UI and do not send the same state back to the hub.
        /// </summary>
        private Boolean _synchingUI = false;

        /// <summary>
        /// Whole detailed-shot ring buffers, one per camera, with points numbered across all
        /// frames. ZoomToIndexOfRingBuffer copies one 2048-point frame at a time from these into
        /// the visible series.
        /// </summary>
        private List<DataPoint> _ringBufferCam1Line = new List<DataPoint>();
        private List<DataPoint> _ringBufferCam2Line = new List<DataPoint>();
        private List<DataPoint> _ringBufferCam3Line = new List<DataPoint>();
        private List<DataPoint> _ringBufferCam4Line = new List<DataPoint>();

        /// <summary>
        /// Last detailed shot received or loaded. SaveDetailedShotToFileCommand writes it back out
        /// in protobuf form.
        /// </summary>
        private DetailedShotData _detailedShotData = new DetailedShotData();
        /// <summary>
        /// Per-frame metadata from the detailed shot, one list per camera.
        /// DetermineFirstActiveFrame compares the four lists index by index.
        /// </summary>
        private List<SingleFrameMetaData> _cam1LineMetadata = new List<SingleFrameMetaData>();
        private List<SingleFrameMetaData> _cam2LineMetadata = new List<SingleFrameMetaData>();
        private List<SingleFrameMetaData> _cam3LineMetadata = new List<SingleFrameMetaData>();
        private List<SingleFrameMetaData> _cam4LineMetadata = new List<SingleFrameMetaData>();

        private string _linuxTime = "Linux time: Unknown";
        private string _zinq_file_pointer_string = "Open file first";
        private bool profileViewVisible;
        /// <summary>
        /// Set once a ring-buffer or detailed-shot file has been loaded. Together with the hub's
        /// ring-buffer-dump state it enables metadata decoding in UpdateFrameData. Nothing in this
        /// class sets it back to false.
        /// </summary>
        private bool RingBufferDataFileLoaded = false;
        private bool _not_looping = true;
        private string _looping_state_string = "Continuous Scan - START";
        private bool _ring_buffer_dump_inactive = true;
        private string _static_tracker_value = "Cam \nPixel: \nSignal:\n ";
        private string _current_signal_value = "Cam \nPixel: \nSignal: \nMinimum: \nMaximum:\n ";
        private int _scrollChange = 50;
        private string filter_weight_string = "IIR Weight: 0.50";
        /// <summary>
        /// Coefficient passed to the IIR filters. FilterWeight keeps FilterWeightString in step,
        /// using two decimals.
        /// </summary>
        private double _filter_weight = 0.5;
        private bool _filter_off = true;

        private bool _pwr1=true;
        private bool _pwr2=true;
        private bool _pwr3=true;
        private bool _pwr4=true;
        private bool _led1 = true;
        private bool _led2 = true;
        private bool _led3 = true;
        private bool _led4 = true;
        /// <summary>
        /// Poll interval as text. LoopInterval parses it and hands it to the gRPC service's
        /// RawDataPollRate.
        /// </summary>
        private string _loop_interval = "80";
        /// <summary>
        /// Command backing fields. Each is created the first time its public property is read.
        /// </summary>
        private DelegateCommand _getTime;
        private DelegateCommand _getRawData;
        private DelegateCommand _loop_control;
        private DelegateCommand _readRBFile;
        private DelegateCommand _next_rb_line;
        private DelegateCommand _prev_rb_line;
        private DelegateCommand _save_plot_to_pdf;
        private DelegateCommand _opamp_gain;
        private DelegateCommand _shift_up;
        private DelegateCommand _shift_down;
        private DelegateCommand _save_ref_file;
        private DelegateCommand _save_raw_file;
        private DelegateCommand _query_and_save_ref;
        private DelegateCommand _read_ref_file;
        private DelegateCommand _load_lines_from_file;
        private DelegateCommand _request_new_baselines;
        private DelegateCommand _request_baselines;
        private DelegateCommand _request_start_ring_buffer_dump;
        private DelegateCommand _request_stop_ring_buffer_dump;
        private DelegateCommand<string> _led_control;
        private DelegateCommand _all_leds_on;
        private DelegateCommand _all_leds_off;
        private DelegateCommand<string> _pwr_control;
        private DelegateCommand _set_trigger_mode_bits;
        private DelegateCommand _set_end_of_line_mode_bits;
        private DelegateCommand _enter_end_of_line_mode_command;
        private DelegateCommand _command_test_shot_generator_ramp_up;
        private DelegateCommand _command_test_shot_generator_ramp_down;
        private DelegateCommand _command_test_shot_generator_shot;
        private DelegateCommand _command_stop_shot_generator_test;
        private DelegateCommand _command_update_tracking_config;
        private DelegateCommand _command_arm_detailed_shot_mode;
        private DelegateCommand _next_rb_frame_and_pan;
        private DelegateCommand _prev_rb_frame_and_pan;
        private DelegateCommand _reset_rb_frame_and_pan;
        private DelegateCommand _save_detailed_shot_to_file_command;
        private DelegateCommand _load_detailed_shot_from_file_command;
        private DelegateCommand _navigateToSerialCommands;

        /// <summary>
        /// PollForSystemStateChanges sets this to true for about one second, then back to false.
        /// </summary>
        private bool streamActive;
        /// <summary>
        /// Op codes that SendShotGeneratorFromOpCode places in byte 3 of the test waveform.
        /// </summary>
        private const Byte CONSTANT_OP_CODE = 0x00;
        private const Byte RAMP_UP_OP_CODE = 0x01;
        private const Byte RAMP_DOWN_OP_CODE = 0x05;
        private const Byte STEP_UP_OP_CODE = 0x03;
        private const Byte STEP_DOWN_OP_CODE = 0x07;

        private bool _camera_1_checked;
        private bool _camera_2_checked;
        private bool _camera_3_checked;
        private bool _camera_4_checked;
        /// <summary>
        /// While true, G3lsRawDataEvent payloads are parsed and plotted, and the save and load file
        /// commands return without acting.
        /// </summary>
        private bool _looping=false;
        private bool _ring_buffer_dump_active = false;
        private bool _grpcConnected = false;
        private bool _showReferences = false;
        private bool _showBaselines = false;
        private bool _showComparator = false;
        private bool _show_point_markers = false;
        /// <summary>
        /// Current filter choice. Each filter check-box property sets it only when its own box
        /// turns on, so the box checked last wins.
        /// </summary>
        private FilterType _dataFilter = FilterType.NONE;
        private bool _iir_lp;
        private bool _iir_hp;
        private bool _fir_lp3;
        private bool _fir_lp5;
        private bool _fir_hp3;
        private bool _fir_hp5;
        private bool _isDebugVisible = false;

        /// <summary>
        /// Metadata that UpdateFrameData decodes from the current frame, bound to the UI. All
        /// fields except RbFrameNumber are zeroed unless exactly one camera is checked.
        /// </summary>
        private UInt32 _rbFrameNumber;
        private UInt32 _rbtriggerFrame;
        private UInt32 _rbstartPixel;
        private UInt32 _rbstopPixel;
        private UInt32 _rblongestRun;
        private UInt32 _rbpixelsSet;
        private UInt32 _rbfirstActiveFrame;
        private bool _ringBufferLoaded;
        /// <summary>
        /// Detailed-shot frame shown in the plot. The increment and decrement commands keep it
        /// between 0 and 249.
        /// </summary>
        private int _ringBufferFrameIndex;
        private bool _triggerInterrupt = false;

        private bool _singleCameraSelected;
        private static Int32 REF_MAX_DIFF = 10;

        /// <summary>
        /// The Cam*Line series are only created by InitializePlotModel near the end of this
        /// constructor. Anything that reaches ParseRawG3lsData or a camera setter before that point
        /// would find those properties still null.
        /// </summary>
        public ProfileViewerViewModel(IEventAggregator ea, IG3lsHubGrpcClients grpcService)
        {
            _eventAggregator = ea;
            _grpcService = grpcService;
            // TestCompletedEvent is subscribed with an empty handler, so its payloads have no
            // effect here.
            _eventAggregator.GetEvent<TestCompletedEvent>().Subscribe(data => { });
            // Every connection change updates the flag. On connect, tracking mode is set to
            // LineOfData only if this view is showing, the build is in release mode, and debug
            // controls are hidden. The camera configuration is fetched, or replaced with defaults,
            // only while the local cache is still empty, so later reconnects keep the cached copy.
            _eventAggregator.GetEvent<GrpcConnectionChangedEvent>().Subscribe(connected =>
            {
                GRPCConnected = connected;
                if (connected)
                {
                    if (profileViewVisible && Settings.IsModeRelease && !IsDebugVisible)
                    {
                        _grpcService.SetTrackingMode(new SetTrackingModeRequest { TrackingMode = TrackingMode.LineOfData });
                    }
                    if (_localCameraConfigurations.Count == 0)
                    {
                        GetOrMakeCameraConfig();
                        PollForSystemStateChanges();
                        UpdateSystemState();
                    }
                }
            });
            // Hub raw lines are plotted only while Looping is on. Parsing is sent to the WPF
            // dispatcher at ApplicationIdle priority because it changes series bound to the plot.
            // Invoke blocks the publishing thread until the parse has run, and any exception is
            // swallowed so later events are still handled.
            _eventAggregator.GetEvent<G3lsRawDataEvent>().Subscribe(g3lsRawData =>
            {
                if (Looping && g3lsRawData != null)
                {
                    try
                    {
                        Application.Current.Dispatcher.Invoke(() => ParseRawG3lsData(g3lsRawData), DispatcherPriority.ApplicationIdle);
                    }
                    catch
                    {
                    }
                }
            });
            // Starts from the service's current state, since the subscription above only hears
            // about later changes.
            GRPCConnected = grpcService.Connected;
            // Detailed shots arrive through the hub interface's own .NET event, not through the
            // aggregator. The handler runs on whichever thread raises that event.
            _grpcService.HubInterface.DetailedShotDataReceived += HandleDetailedShotDataReceived;
            _plotModel = new PlotModel();
            InitializePlotModel();
            ReadModeFromINI();
            // Debug controls follow the development setting. If the service is connected, setting
            // this also loads the camera configuration into the tracking check boxes.
            IsDebugVisible = Settings.IsDevelopment;
            _ringBufferCam1Line = new List<DataPoint>();
        }

        #region Public Data

        /// <summary>
        /// Controller given to the plot view. InitializePlotModel binds its mouse gestures.
        /// </summary>
        public PlotController _plotController { get; private set; }
        /// <summary>
        /// Single plot model that holds all twelve series. Axes[0] is the bottom pixel axis, which
        /// paging and frame decoding read.
        /// </summary>
        public PlotModel _plotModel { get; private set; }


        /// <summary>
        /// Live camera lines, one point per byte. X is the pixel index, or a running index across
        /// frames for ring-buffer data.
        /// </summary>
        public LineSeries Cam1Line { get; private set; }
        public LineSeries Cam2Line { get; private set; }
        public LineSeries Cam3Line { get; private set; }
        public LineSeries Cam4Line { get; private set; }
        /// <summary>
        /// Baselines fetched by RequestBaselines. They are shown only when ShowBaselines is on and
        /// exactly one camera is checked.
        /// </summary>
        public LineSeries Cam1BaseLine { get; private set; }
        public LineSeries Cam2BaseLine { get; private set; }
        public LineSeries Cam3BaseLine { get; private set; }
        public LineSeries Cam4BaseLine { get; private set; }
        /// <summary>
        /// References, filled from CLD files, from saved live lines, or from detailed-shot baseline
        /// data. They are shown only when ShowReferences is on and exactly one camera is checked.
        /// </summary>
        public LineSeries Cam1RefLine { get; private set; }
        public LineSeries Cam2RefLine { get; private set; }
        public LineSeries Cam3RefLine { get; private set; }
        public LineSeries Cam4RefLine { get; private set; }

        /// <summary>
        /// Each command is created on first binding and reused after that.
        /// </summary>
        public DelegateCommand GetTimeCommand => _getTime ?? (_getTime = new DelegateCommand(GetTime));

        public DelegateCommand GetRawDataCommand => _getRawData ?? (_getRawData = new DelegateCommand(GetRawData));

        public DelegateCommand LoopControlCommand => _loop_control ?? (_loop_control = new DelegateCommand(Start_Stop_Loop));

        public DelegateCommand ReadRBFileCommand => _readRBFile ?? (_readRBFile = new DelegateCommand(ReadRingBufferZynqFile));

        public DelegateCommand NextRBLineCommand => _next_rb_line ?? (_next_rb_line = new DelegateCommand(NextRingBufferLine));

        public DelegateCommand PrevRBLineCommand => _prev_rb_line ?? (_prev_rb_line = new DelegateCommand(PreviousRingBufferLine));

        public DelegateCommand PrintToPDFCommand => _save_plot_to_pdf ?? (_save_plot_to_pdf = new DelegateCommand(PrintPlotToPDF));

        public DelegateCommand OpAmpGainCommand => _opamp_gain ?? (_opamp_gain = new DelegateCommand(OpampGain));

        public DelegateCommand ShiftProfileUpCommand => _shift_up ?? (_shift_up = new DelegateCommand(ShiftProfileUp));

        public DelegateCommand ShiftProfileDnCommand => _shift_down ?? (_shift_down = new DelegateCommand(ShiftProfileDown));

        public DelegateCommand SaveRefCommand=> _save_ref_file ?? (_save_ref_file = new DelegateCommand(SaveReferenceLines));
        public DelegateCommand SaveRawCommand=> _save_raw_file ?? (_save_raw_file = new DelegateCommand(SaveRawLines));
        public DelegateCommand QueryAndSaveRefCommand => _query_and_save_ref ?? (_query_and_save_ref = new DelegateCommand(QueryAndSaveReferenceLines));
        public DelegateCommand ReadRefFileCommand => _read_ref_file ?? (_read_ref_file = new DelegateCommand(ReadRefFile));

        public DelegateCommand LoadLinesFromFileCommand => _load_lines_from_file ?? (_load_lines_from_file = new DelegateCommand(LoadLinesFromFile));

        public DelegateCommand RequestNewBaselinesCommand => _request_new_baselines ?? (_request_new_baselines = new DelegateCommand(RequestNewBaselines));

        public DelegateCommand RequestBaselinesCommand => _request_baselines ?? (_request_baselines = new DelegateCommand(RequestBaselines));
        public DelegateCommand RequestRBStartDumpCommand => _request_start_ring_buffer_dump ?? 
            (_request_start_ring_buffer_dump = new DelegateCommand(RequestRingBufferStartDump));
        public DelegateCommand RequestRBStopDumpCommand => _request_stop_ring_buffer_dump ??
        (_request_stop_ring_buffer_dump = new DelegateCommand(RequestRingBufferStopDump));

        public DelegateCommand<string> LEDControlCommand => _led_control ?? (_led_control = new DelegateCommand<string>(LEDControl));

        public DelegateCommand AllLEDsOnCommand => _all_leds_on ?? (_all_leds_on = new DelegateCommand(AllLedsOn));
        public DelegateCommand AllLEDsOffCommand => _all_leds_off ?? (_all_leds_off = new DelegateCommand(AllLedsOff));
        public DelegateCommand<string> PWRControlCommand => _pwr_control ?? (_pwr_control = new DelegateCommand<string>(PWRControl));
        public DelegateCommand SetTriggerModeBitsCommand => _set_trigger_mode_bits ?? (_set_trigger_mode_bits = new DelegateCommand(SetTriggerModeBits));
        public DelegateCommand SetEndOfLineBitsCommand => _set_end_of_line_mode_bits ?? (_set_end_of_line_mode_bits = new DelegateCommand(SetEndOfLineModeBits));
        public DelegateCommand EnterEndOfLineModeCommand => _enter_end_of_line_mode_command ?? (_enter_end_of_line_mode_command = new DelegateCommand(EnterEndOfLineMode));
        public DelegateCommand CommandTestShotGeneratorRampUp => _command_test_shot_generator_ramp_up 
            ?? (_command_test_shot_generator_ramp_up = new DelegateCommand(TestShotGeneratorRampUp));


        public DelegateCommand CommandTestShotGeneratorRampDown => _command_test_shot_generator_ramp_down 
            ?? (_command_test_shot_generator_ramp_down = new DelegateCommand(TestShotGeneratorRampDown));

        public DelegateCommand CommandTestShotGeneratorShot => _command_test_shot_generator_shot
            ?? (_command_test_shot_generator_shot = new DelegateCommand(TestShotGeneratorShot));

        public DelegateCommand CommandStopShotGeneratorTest => _command_stop_shot_generator_test
            ?? (_command_stop_shot_generator_test = new DelegateCommand(StopShotGeneratorTest));

        public DelegateCommand CommandUpdateTrackingConfig => _command_update_tracking_config
            ?? (_command_update_tracking_config = new DelegateCommand(GetCameraConfigAndUpdateTrackingUI));
        public DelegateCommand CommandArmDetailedShotMode => _command_arm_detailed_shot_mode
            ?? (_command_arm_detailed_shot_mode = new DelegateCommand(ArmDetailedShotMode));

        public DelegateCommand NextRingBufferFrameAndPan => _next_rb_frame_and_pan ?? (_next_rb_frame_and_pan = new DelegateCommand(this.IncrementRingBufferIndexAndPan));
        public DelegateCommand PrevRingBufferFrameAndPan => _prev_rb_frame_and_pan ?? (_prev_rb_frame_and_pan = new DelegateCommand(this.DecrementRingBufferIndexAndPan));
        public DelegateCommand ResetRingBufferFrameAndPan => _reset_rb_frame_and_pan ?? (_reset_rb_frame_and_pan = new DelegateCommand(this.ResetRingBufferIndexAndPan));


        public DelegateCommand SaveDetailedShotToFileCommand => _save_detailed_shot_to_file_command ??
            (_save_detailed_shot_to_file_command = new DelegateCommand(SaveDetailedShotDataToDisk));

        public DelegateCommand LoadDetailedShotFromFileCommand => _load_detailed_shot_from_file_command ??
            (_load_detailed_shot_from_file_command = new DelegateCommand(LoadDetailedShotDataFromDisk));

        public DelegateCommand CommandNavigateToSerialControls => _navigateToSerialCommands ??
            (_navigateToSerialCommands = new DelegateCommand(LoadSerialControls));



        /// <summary>
        /// Number of checked cameras. SetActiveCamerasCount adjusts it on each toggle instead of
        /// recounting, and clamps it to 0 to 4.
        /// </summary>
        private int ActiveCamCount { get; set; }
        public int ButtonID { get; set; }

        /// <summary>
        /// If this camera's series is empty, the setter first fetches a fresh line from the hub, on
        /// uncheck as well as check; GetRawData calls the hub directly. It then adjusts the active
        /// count and redraws without re-reading data. The count changes on every set, even when the
        /// value did not change.
        /// </summary>
        public bool Camera1Checked
        {
            get => _camera_1_checked;
            set
            {
                SetProperty(ref _camera_1_checked, value);
                if (Cam1Line.Points.Count == 0)
                {
                    this.GetRawData();
                }
                SetActiveCamerasCount(_camera_1_checked);
                RefreshPlot(false);
            }
        }
        /// <summary>
        /// Same steps as Camera1Checked, for camera 2.
        /// </summary>
        public bool Camera2Checked
        {
            get => _camera_2_checked;
            set
            {
                SetProperty(ref _camera_2_checked, value);
                if (Cam2Line.Points.Count == 0)
                {
                    this.GetRawData();
                }
                SetActiveCamerasCount(_camera_2_checked);
                RefreshPlot(false);
            }
        }
        /// <summary>
        /// Same steps as Camera1Checked, for camera 3.
        /// </summary>
        public bool Camera3Checked
        {
            get => _camera_3_checked;
            set
            {
                SetProperty(ref _camera_3_checked, value);
                if (Cam3Line.Points.Count == 0)
                {
                    this.GetRawData();
                }
                SetActiveCamerasCount(_camera_3_checked);
                RefreshPlot(false);
            }
        }
        /// <summary>
        /// Same steps as Camera1Checked, for camera 4.
        /// </summary>
        public bool Camera4Checked
        {
            get => _camera_4_checked;
            set
            {
                SetProperty(ref _camera_4_checked, value);
                if (Cam4Line.Points.Count == 0)
                {
                    this.GetRawData();
                }
                SetActiveCamerasCount(_camera_4_checked);
                RefreshPlot(false);
            }
        }

        public String LinuxTime
        {
            get => _linuxTime;
            set => SetProperty(ref _linuxTime, value);
        }
        public String ZinqFilePointerString
        {
            get => _zinq_file_pointer_string;
            set => SetProperty(ref _zinq_file_pointer_string, value);
        }

        /// <summary>
        /// Every set also flips NotLooping and publishes ModuleLoopingRequestEvent with
        /// MODULE_PROFILE_VIEWER and the new value. The publish happens even when the value is
        /// unchanged.
        /// </summary>
        public bool Looping
        {
            get => _looping;
            set
            {
                SetProperty(ref _looping, value);
                NotLooping = !_looping;
                this._eventAggregator.GetEvent<ModuleLoopingRequestEvent>().Publish(new Tuple<ModuleRequestToLoop, bool>(ModuleRequestToLoop.MODULE_PROFILE_VIEWER, value));
            }
        }
        public bool NotLooping
        {
            get => _not_looping;
            set => SetProperty(ref _not_looping, value);
        }

        public String LoopStateString
        {
            get => _looping_state_string;
            set => SetProperty(ref _looping_state_string, value);
        }

        /// <summary>
        /// Keeps RingBufferDumpInactive as the inverse, so the view can bind to either state.
        /// </summary>
        public bool RingBufferDumpActive
        {
            get => _ring_buffer_dump_active;
            set
            {
                SetProperty(ref _ring_buffer_dump_active, value);
                RingBufferDumpInactive = !_ring_buffer_dump_active;
            }
        }
        public bool RingBufferDumpInactive
        {
            get => _ring_buffer_dump_inactive;
            set => SetProperty(ref _ring_buffer_dump_inactive, value);
        }


        public bool GRPCConnected
        {
            get => _grpcConnected;
            set => SetProperty(ref _grpcConnected, value);
        }

        public bool ShowReferences
        {
            get => _showReferences; 
            set
            {
                SetProperty(ref _showReferences, value);
                RefreshPlot(false);
            }
        }
        public bool ShowBaselines
        {
            get => _showBaselines;
            set
            {
                SetProperty(ref _showBaselines, value);
                RefreshPlot(false);
            }
        }

        /// <summary>
        /// A user change sends the comparator flag to every cached camera config; during
        /// SynchTrackingControlFlagsUI only the local state changes. The series titles change with
        /// the flag, and UpdateMinMax finds the tracked series by title. Every set, including the
        /// sync from the hub, ends by fetching a fresh raw line.
        /// </summary>
        public bool ShowComparatorOutput
        {
            get => _showComparator;
            set
            {
                SetProperty(ref _showComparator, value);
                if (!_synchingUI)
                {
                    SetComparatorState(_showComparator);
                }
                Cam1Line.Title = _showComparator ? "Cam 1 Comparator" : "Cam 1";
                Cam2Line.Title = _showComparator ? "Cam 2 Comparator" : "Cam 2";
                Cam3Line.Title = _showComparator ? "Cam 3 Comparator" : "Cam 3";
                Cam4Line.Title = _showComparator ? "Cam 4 Comparator" : "Cam 4";

                this.GetRawData();
            }
        }

        /// <summary>
        /// Applies to every series in the model, baselines and references included. Marker size is
        /// always 2.
        /// </summary>
        public bool ShowPointMarkers
        {
            get => _show_point_markers;
            set
            {
                SetProperty(ref _show_point_markers, value);
                foreach (LineSeries ls in _plotModel.Series)
                {
                    ls.MarkerType = _show_point_markers ? MarkerType.Square : MarkerType.None;
                    ls.MarkerSize = 2;
                }
                RefreshPlot(false);
            }
        }

        public String StaticTrackerValueString
        {
            get => _static_tracker_value;
            set
            {
                if (value == "@RESET") { value = "Cam \nPixel: \nSignal:\n "; };
                SetProperty(ref _static_tracker_value, value);
            }

        }
        public String RealTimeSignalValueString
        {
            get => _current_signal_value;
            set
            {
                if (value == "@RESET") { value = "\nCam \nPixel: \nSignal: \nMinimum: \nMaximum:\n "; }
                SetProperty(ref _current_signal_value, value);
            }
        }

        public FilterType DataFilter
        {
            get => _dataFilter;
            set => SetProperty(ref _dataFilter, value);
        }

        public int ScrollChange
        {
            get => _scrollChange;
            set => SetProperty(ref _scrollChange, value);
        }

        public String FilterWeightString
        {
            get => filter_weight_string;
            set
            {
                if (value == "@RESET")
                {
                    FilterWeight = 0.5;
                    value = "IIR Weight: 0.50";
                }
                SetProperty(ref filter_weight_string, value);
            }
        }
        /// <summary>
        /// Formats the weight with two decimals, so 0.3 shows as "IIR Weight: 0.30". The filter
        /// change takes effect on the next parsed line.
        /// </summary>
        public double FilterWeight
        {
            get => _filter_weight;
            set
            {
                SetProperty(ref _filter_weight, value);
                FilterWeightString = String.Format("IIR Weight: {0:0.00}",_filter_weight);
            }
        }

        /// <summary>
        /// Radio-style filter selectors. Only a box turning on changes DataFilter; turning a box
        /// off keeps the previous choice until another box turns on.
        /// </summary>
        public bool Filter_OFF
        {
            get => _filter_off;
            set
            {
                SetProperty(ref _filter_off, value);
                if (_filter_off)
                {
                    DataFilter = FilterType.NONE;
                }
            }
        }
        public bool IIR_LP
        {
            get => _iir_lp;
            set
            {
                SetProperty(ref _iir_lp, value);
                if (_iir_lp)
                {
                    DataFilter = FilterType.IIR_LP;
                }
            }
        }
        public bool IIR_HP
        {
            get => _iir_hp;
            set
            {
                SetProperty(ref _iir_hp, value);
                if (_iir_hp)
                {
                    DataFilter = FilterType.IIR_HP;
                }
            }
        }
        public bool FIR_LP3
        {
            get => _fir_lp3;
            set
            {
                SetProperty(ref _fir_lp3, value);
                if (_fir_lp3)
                {
                    DataFilter = FilterType.FIR_LP3;
                }
            }
        }

        public bool FIR_LP5
        {
            get => _fir_lp5;
            set
            {
                SetProperty(ref _fir_lp5, value);
                if (_fir_lp5)
                {
                    DataFilter = FilterType.FIR_LP5;
                }
            }
        }

        public bool FIR_HP3
        {
            get => _fir_hp3;
            set
            {
                SetProperty(ref _fir_hp3, value);
                if (_fir_hp3)
                {
                    DataFilter = FilterType.FIR_HP3;
                }
            }
        }

        public bool FIR_HP5
        {
            get => _fir_hp5;
            set
            {
                SetProperty(ref _fir_hp5, value);
                if (_fir_hp5)
                {
                    DataFilter = FilterType.FIR_HP5;
                }
            }
        }

        public bool PWR1Checked
        {
            get => _pwr1;
            set => SetProperty(ref _pwr1, value);
        }

        public bool PWR2Checked
        {
            get => _pwr2;
            set => SetProperty(ref _pwr2, value);
        }

        public bool PWR3Checked
        {
            get => _pwr3;
            set => SetProperty(ref _pwr3, value);
        }
        public bool PWR4Checked
        {
            get => _pwr4;
            set => SetProperty(ref _pwr4, value);
        }

        public bool LED1Checked
        {
            get => _led1;
            set => SetProperty(ref _led1, value);
        }

        public bool LED2Checked
        {
            get => _led2;
            set => SetProperty(ref _led2, value);
        }

        public bool LED3Checked
        {
            get => _led3;
            set => SetProperty(ref _led3, value);
        }
        public bool LED4Checked
        {
            get => _led4;
            set => SetProperty(ref _led4, value);
        }

        /// <summary>
        /// "80" sets the service poll rate to 80. Int32.Parse throws on text that is not an
        /// integer, and by then the field has already been updated.
        /// </summary>
        public String LoopInterval
        {
            get => _loop_interval;
            set
            {
                SetProperty(ref _loop_interval, value);
                _grpcService.RawDataPollRate = Int32.Parse(value);
            }
        }

        /// <summary>
        /// Shot generator parameters as text. SendShotGeneratorFromOpCode parses each one to a byte
        /// and uses 0 when parsing fails, for example for "300" or "abc".
        /// </summary>
        private String _shotGeneratorOpCodeN = "255";
        private String _shotGeneratorOpCodeA = "0";
        private String _shotGeneratorOpCodeB = "255";

        public String ShotGeneratorOpCodeN
        {
            get => _shotGeneratorOpCodeN;
            set => SetProperty(ref _shotGeneratorOpCodeN, value);
        }

        public String ShotGeneratorOpCodeA
        {
            get => _shotGeneratorOpCodeA;
            set => SetProperty(ref _shotGeneratorOpCodeA, value);
        }

        public String ShotGeneratorOpCodeB
        {
            get => _shotGeneratorOpCodeB;
            set => SetProperty(ref _shotGeneratorOpCodeB, value);
        }

        /// <summary>
        /// Showing the debug controls while connected reloads the camera configuration, so the
        /// tracking check boxes match the hub.
        /// </summary>
        public Boolean IsDebugVisible
        {
            get => _isDebugVisible;
            set 
            { 
                SetProperty(ref _isDebugVisible, value);
                if (value && _grpcService.Connected)
                {
                    GetCameraConfigAndUpdateTrackingUI();
                }
            }
        }

        public uint RbFrameNumber
        {
            get => _rbFrameNumber;
            set => SetProperty(ref _rbFrameNumber, value);
        }

        public uint RbTriggerFrame
        {
            get => _rbtriggerFrame;
            set => SetProperty(ref _rbtriggerFrame, value);
        }
        public uint RbStartPixel
        {
            get => _rbstartPixel;
            set => SetProperty(ref _rbstartPixel, value);
        }
        public uint RbStopPixel
        {
            get => _rbstopPixel;
            set => SetProperty(ref _rbstopPixel, value);
        }
        public uint RbLongestRun
        {
            get => _rblongestRun;
            set => SetProperty(ref _rblongestRun, value);
        }
        public uint RbPixelsSet
        {
            get => _rbpixelsSet;
            set => SetProperty(ref _rbpixelsSet, value);
        }
        public uint RbFirstActiveFrame
        {
            get => _rbfirstActiveFrame;
            set => SetProperty(ref _rbfirstActiveFrame, value);
        }

        private string _detailedShotResultString = "";
        public string DetailedShotResultString
        {
            get => _detailedShotResultString;
            set => SetProperty(ref _detailedShotResultString, value);
        }
        public bool RingBufferLoaded
        {
            get => _ringBufferLoaded;
            set => SetProperty(ref _ringBufferLoaded, value);
        }

        /// <summary>
        /// Every set reloads the visible series with that frame from the detailed-shot buffers and
        /// redraws, even when the index did not change. All four buffers must hold at least (index
        /// + 1) * 2048 points, or GetRange throws.
        /// </summary>
        public int RingBufferFrameIndex
        {
            get => _ringBufferFrameIndex;
            set
            {
                SetProperty(ref _ringBufferFrameIndex, value);
                ZoomToIndexOfRingBuffer(RingBufferFrameIndex);
                RefreshPlot(true);
            }
        }

        /// <summary>
        /// Trigger and EOL interrupts are kept opposite. When the new value equals the EOL flag,
        /// the EOL setter is called with the inverse; it then finds the flags differ and stops. For
        /// example, setting trigger to true while EOL is true sends trigger on and EOL off, and
        /// EOLInterruptEnable = false then sends the same pair again.
        /// </summary>
        public bool TriggerInterruptEnable
        {
            get => _triggerInterrupt;
            set
            {
                SetProperty(ref _triggerInterrupt, value); 
                if (!_synchingUI)
                {
                    SetTriggerInterruptState(_triggerInterrupt);
                }
                if (_eolInterrupt == value)
                {
                    EOLInterruptEnable = !value;
                }
            }
        }

        private Boolean _eolInterrupt = true;
        /// <summary>
        /// Same rule as TriggerInterruptEnable, seen from the EOL side. Each send writes both flags
        /// to every cached config.
        /// </summary>
        public Boolean EOLInterruptEnable
        {
            get => _eolInterrupt;
            set
            {
                SetProperty(ref _eolInterrupt, value);
                if (!_synchingUI)
                {
                    SetEOLInterruptState(_eolInterrupt);
                }
                if (_triggerInterrupt == value)
                {
                    TriggerInterruptEnable = !value;
                }
            }

        }

        private Boolean _truncate = true;

        /// <summary>
        /// Truncate flag for all four cameras. It is sent to the hub unless the change comes from
        /// SynchTrackingControlFlagsUI.
        /// </summary>
        public Boolean TruncateEnable
        {
            get => _truncate;
            set
            {
                SetProperty(ref _truncate, value);
                if (!_synchingUI)
                {
                    SetTruncateState(_truncate);
                }
            }

        }

        private Brush _lensAlignmentPassFailColor = new SolidColorBrush(Colors.Gray);
        public Brush LensAlignmentPassFailColor
        {
            get => _lensAlignmentPassFailColor;
            set => SetProperty(ref _lensAlignmentPassFailColor, value);
        }

        private String _lens_align_message = "PASS/FAIL";
        public String LensAlignmentMessage
        {
            get => _lens_align_message;
            set => SetProperty(ref _lens_align_message, value);
        }

        private Visibility _lensAlingMsgVisibility = Visibility.Hidden;
        public Visibility LensAlingMessageVisibility
        {
            get => _lensAlingMsgVisibility;
            set => SetProperty(ref _lensAlingMsgVisibility, value);
        }

        public Boolean ControlIsInitializing { get; set; }
        private Int32 FaultingPixelNumber { get; set; }
        private Boolean LensAlignUseFilters { get; set; }
        private Double LensAlignUseFilterWeight { get; set; }
        public Boolean SingleCameraSelected
        {
            get => _singleCameraSelected;
            set => SetProperty(ref _singleCameraSelected, value);
        }

        private Brush _captureShotArmedStatusColor;
        public Brush CaptureShotArmedStatusColor
        {
            get => _captureShotArmedStatusColor;
            set => SetProperty(ref _captureShotArmedStatusColor, value);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// async void so a command can start it. GetTimeAsync contains no await, so the gRPC call
        /// runs synchronously on the caller's thread.
        /// </summary>
        private async void GetTime()
        {
           await GetTimeAsync();
        }
        /// <summary>
        /// Returns true only when the label holds a real time. The failure text doubles as the
        /// sentinel compared at the end, so changing one copy of that string without the others
        /// would make a failure look like success.
        /// </summary>
        private async Task<Boolean> GetTimeAsync()
        {
            if (_grpcService.Connected)
            {
                try
                {
                    var my_response = _grpcService.HubInterface.GetTime(new Empty());

                    // ToDiagnosticString renders the protobuf response as JSON text.
                    String ts = my_response.ToDiagnosticString();
                    LinuxTime = "Linux time: " + ts;
                }
                catch (Exception e)
                {
                    Log.Record(LineViewLogLevel.DEBUG, LineViewLogCategory.Grpc, "ERROR -> GetTimeAsync(): " + e.Message);
                    LinuxTime = "Linux time: Unknown";
                }
            }
            else
            {
                LinuxTime = "Linux time: Unknown";
            }
            return LinuxTime != "Linux time: Unknown";
        }
        /// <summary>
        /// Keeps streamActive true for about one second. The await returns control to the caller at
        /// once, so the connection handler goes on to UpdateSystemState without waiting.
        /// </summary>
        private async void PollForSystemStateChanges()
        {
            this.streamActive = true;
            await Task.Delay(1000);
            streamActive = false;
            return;
        }

        /// <summary>
        /// Asks the hub for its system state and discards the value. Exceptions from the call reach
        /// the connection handler.
        /// </summary>
        private void UpdateSystemState()
        {
            var localRequest = new GetCurrentHubSystemStateRequest();
            _ = _grpcService.HubInterface.GetCurrentHubSystemState(localRequest).HubSystemState;
            return;
        }
        /// <summary>
        /// Pulls the current lines from the hub synchronously, then plots them through the same
        /// path as streamed data.
        /// </summary>
        private void GetRawData()
        {

            var response = _grpcService.HubInterface.GetG3lsRawData(new Empty());
            ParseRawG3lsData(response);
        }
        /// <summary>
        /// Rebuilds each camera series from its byte string, one point per byte at X = index, so a
        /// 2048-byte line gives X 0 to 2047. An empty string leaves that camera's series empty. A
        /// null payload leaves every series as it was.
        /// </summary>
        private void ParseRawG3lsData(G3lsRawData g3lsRawData)
        {
            if (g3lsRawData == null) { return; }
            Cam1Line.Points.Clear();
            if (g3lsRawData.C1Line.Length != 0)
            {
                int i1 = 0;
                foreach (byte b in g3lsRawData.C1Line)
                {
                    Cam1Line.Points.Add(new DataPoint(i1, b));
                    i1++;
                }
            }
            Cam2Line.Points.Clear();
            if (g3lsRawData.C2Line.Length != 0)
            {
                int i2 = 0;
                foreach (byte b in g3lsRawData.C2Line)
                {
                    Cam2Line.Points.Add(new DataPoint(i2, b));
                    i2++;
                }
            }
            Cam3Line.Points.Clear();
            if (g3lsRawData.C3Line.Length != 0)
            {
                Cam3Line.Points.Clear();
                int i3 = 0;
                foreach (byte b in g3lsRawData.C3Line)
                {
                    Cam3Line.Points.Add(new DataPoint(i3, b));
                    i3++;
                }

            }
            Cam4Line.Points.Clear();
            if (g3lsRawData.C4Line.Length != 0)
            {
                Cam4Line.Points.Clear();
                int i4 = 0;
                foreach (byte b in g3lsRawData.C4Line)
                {
                    Cam4Line.Points.Add(new DataPoint(i4, b));
                    i4++;
                }
            }
            // Filters run only after all four series are filled. ApplyFilters numbers X from 0,
            // which matches the indices used above.
            if (DataFilter != FilterType.NONE)
            {
                ApplyFilters(Cam1Line, DataFilter, FilterWeight);
                ApplyFilters(Cam2Line, DataFilter, FilterWeight);
                ApplyFilters(Cam3Line, DataFilter, FilterWeight);
                ApplyFilters(Cam4Line, DataFilter, FilterWeight);
            }
            // Redraws, then updates the readout for the tracked pixel from the new data.
            RefreshPlot(true);
            UpdateMinMax();
        }

        /// <summary>
        /// Toggles streaming and relabels the button with the action the next click will take.
        /// </summary>
        public void Start_Stop_Loop()
        {
            this.Looping = !Looping;
            this.LoopStateString = Looping ? "Continuous Scan - STOP" : "Continuous Scan - START";
        }

        private void ReadRingBufferZynqFile()
        {
            try
            {
                string filePath = "";
                OpenFileDialog dlg = new OpenFileDialog
                {
                    Title = "Open Gen 3 Linescan ring buffer dump file",
                    FileName = "",
                    DefaultExt = "*.ZRB", // Default file extension
                    Filter = "Zynq Gen 3 LS Ring Buffer (*.ZRB)|*.ZRB" + "|All files (*.*)|*.*" // Filter files by extension
                };

                if (dlg.ShowDialog() == true)
                {
                    filePath = dlg.FileName;
                }
                else { return; }

                RingBufferData ringBufferData1 = null;
                // The StreamReader is used only for its BaseStream. The binder limits which types
                // the formatter will create.
                using (StreamReader reader = new StreamReader(filePath))
                {
                    var binaryFormatter = new BinaryFormatter { Binder = new RingBufferDataBinder() };
                    try
                    {
                        ringBufferData1 = (RingBufferData)binaryFormatter.Deserialize(reader.BaseStream);
                    }
                    catch (SerializationException ex)
                    {
                        Log.Record(LineViewLogLevel.WARNING, LineViewLogCategory.UI, "Failed to parse as RingBufferData (" + ex.ToString() + "\n" + ex.Source + ") - attempting to parse as serialized protobuf");
                    }
                }
                // A new reader is opened because the first attempt may have consumed part of the
                // stream.
                if (ringBufferData1 == null) // couldn't find RingBufferData
                {
                    using (StreamReader reader = new StreamReader(filePath))
                    {
                        try
                        {
                            var tmpRbDump = new StopRingBufferDumpResponse();
                            tmpRbDump = StopRingBufferDumpResponse.Parser.ParseFrom(reader.BaseStream);
                            ringBufferData1 = new RingBufferData();
                            // Only camera 1's length sets the count. The loop below indexes all
                            // four vectors up to that length, so a shorter vector for another
                            // camera throws there, and the error is logged after the series were
                            // cleared.
                            ringBufferData1.numCameraBytesInBuffer = tmpRbDump.G3LsRawData.C1Line.Length;
                            ringBufferData1.cam1LineVector = new List<byte>(tmpRbDump.G3LsRawData.C1Line.ToByteArray());
                            ringBufferData1.cam2LineVector = new List<byte>(tmpRbDump.G3LsRawData.C2Line.ToByteArray());
                            ringBufferData1.cam3LineVector = new List<byte>(tmpRbDump.G3LsRawData.C3Line.ToByteArray());
                            ringBufferData1.cam4LineVector = new List<byte>(tmpRbDump.G3LsRawData.C4Line.ToByteArray());
                        }
                        catch (SerializationException ex)
                        {
                            throw new SerializationException(ex.ToString() + "\n" + ex.Source);
                        }
                    }
                }
                Cam1Line.Points.Clear();
                Cam2Line.Points.Clear();
                Cam3Line.Points.Clear();
                Cam4Line.Points.Clear();

                for (int i = 0; i < ringBufferData1.numCameraBytesInBuffer; i++)
                {
                    Cam1Line.Points.Add(new DataPoint(i, ringBufferData1.cam1LineVector[i]));
                    Cam2Line.Points.Add(new DataPoint(i, ringBufferData1.cam2LineVector[i]));
                    Cam3Line.Points.Add(new DataPoint(i, ringBufferData1.cam3LineVector[i]));
                    Cam4Line.Points.Add(new DataPoint(i, ringBufferData1.cam4LineVector[i]));
                }

                // Axes[0] is the pixel axis. Reset returns it to its configured 0 to 2048 range,
                // which is the first line.
                _plotModel.Axes[0].Reset();
                ZinqFilePointerString = "Ring Buffer Line 1";
                RingBufferDataFileLoaded = true;
                RefreshPlot(true);
                UpdateMinMax();
                UpdateFrameData((int)_plotModel.Axes[0].ActualMinimum);
            }
            catch (Exception err)
            {
                Log.Record(LineViewLogLevel.ERROR, LineViewLogCategory.Exception, "error parsing file: " + err.Message);
            }
        }

        /// <summary>
        /// Resolves only RingBufferData and generic byte lists, matched by type-name prefix; the
        /// assembly name is ignored. Any other type name in the stream throws. The caller catches
        /// that SerializationException and then tries the protobuf format.
        /// </summary>
        private sealed class RingBufferDataBinder : SerializationBinder
        {
            public override System.Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(RingBufferData).FullName)
                {
                    return typeof(RingBufferData);
                }
                if (typeName.StartsWith("System.Collections.Generic.List`1[[System.Byte,", StringComparison.Ordinal))
                {
                    return typeof(List<byte>);
                }
                throw new SerializationException("Unexpected type in ring buffer file: " + typeName);
            }
        }

        /// <summary>
        /// Moves the pixel axis forward one line. The new start is the current maximum rounded down
        /// to a multiple of 2048, so a view of 0 to 2048 becomes 2048 to 4096, while a zoomed view
        /// of 0 to 2000 snaps to 0 to 2048. Paging stops once the maximum reaches 100 lines
        /// (204800).
        /// </summary>
        private void NextRingBufferLine()
        {
            if (_plotModel.Axes[0].ActualMaximum < 100 * LINE_PIXEL_NUMBER)
            {
                int plotMin = (int)(_plotModel.Axes[0].ActualMaximum - _plotModel.Axes[0].ActualMaximum % LINE_PIXEL_NUMBER);
                _plotModel.Axes[0].Zoom(plotMin, plotMin + LINE_PIXEL_NUMBER);

                ZinqFilePointerString = String.Format("Ring Buffer Line {0}", _plotModel.Axes[0].ActualMaximum / LINE_PIXEL_NUMBER);
                RefreshPlot(true);
                UpdateFrameData(plotMin);
            }
        }

        /// <summary>
        /// Moves back one line from the line boundary at or below the current minimum. A view of
        /// 4096 to 6144 gives plotMin 4096 and a new view of 2048 to 4096. Does nothing while the
        /// minimum is below 2048.
        /// </summary>
        private void PreviousRingBufferLine()
        {
            if (_plotModel.Axes[0].ActualMinimum >= LINE_PIXEL_NUMBER)
            {
                int plotMin = (int)(_plotModel.Axes[0].ActualMinimum - _plotModel.Axes[0].ActualMinimum % LINE_PIXEL_NUMBER);
                _plotModel.Axes[0].Zoom(plotMin - LINE_PIXEL_NUMBER, plotMin);

                ZinqFilePointerString = String.Format("Ring Buffer Line {0}", _plotModel.Axes[0].ActualMaximum / LINE_PIXEL_NUMBER);
                RefreshPlot(true);
                UpdateFrameData(plotMin - LINE_PIXEL_NUMBER);
            }
        }

        /// <summary>
        /// Decodes frame metadata embedded in the plotted bytes. Only camera 1 supplies
        /// RbFrameNumber. The other fields come from the single checked camera, or are zeroed when
        /// no camera or several cameras are checked.
        /// </summary>
        private void UpdateFrameData(int plotMin)
        {
            // Decoding runs only for loaded files or while the hub is in its ring-buffer-dump
            // state; otherwise the method returns at once.
            if (!RingBufferDataFileLoaded && _grpcService.HubState != HubStateEnum.StateRingBufferDump) { return; }
            // Takes the 2048 points of the line that holds plotMin, or the first line when camera
            // 1's series does not reach that far (live data after a file). GetRange throws if a
            // series holds fewer than 2048 points.
            int lineStart = plotMin - plotMin % LINE_PIXEL_NUMBER;
            // Example: a plotMin of 5000 gives lineStart 4096. That is kept only if camera 1 holds
            // at least 6144 points.
            if (lineStart < 0 || lineStart + LINE_PIXEL_NUMBER > Cam1Line.Points.Count) { lineStart = 0; }
            var tempPointsArray1 = Cam1Line.Points.GetRange(lineStart, LINE_PIXEL_NUMBER);
            var  tempPointsArray2 = Cam2Line.Points.GetRange(lineStart, LINE_PIXEL_NUMBER);
            var tempPointsArray3 = Cam3Line.Points.GetRange(lineStart, LINE_PIXEL_NUMBER);
            var tempPointsArray4 = Cam4Line.Points.GetRange(lineStart, LINE_PIXEL_NUMBER);

            // Y values are cast back to bytes, and FromBytes reads each camera's 2048 bytes on its
            // own.
            FrameMetaData cam1FrameData = FromBytes(tempPointsArray1.Select(p => (byte)p.Y).ToArray());
            FrameMetaData cam2FrameData = FromBytes(tempPointsArray2.Select(p => (byte)p.Y).ToArray());
            FrameMetaData cam3FrameData = FromBytes(tempPointsArray3.Select(p => (byte)p.Y).ToArray());
            FrameMetaData cam4FrameData = FromBytes(tempPointsArray4.Select(p => (byte)p.Y).ToArray());

            this.RbFrameNumber = cam1FrameData.FrameNumber;

            if (IsOnlyOneCameraSelected())
            {
            FrameMetaData activeCameraFrame;
            if (Camera1Checked)
            {
              activeCameraFrame = cam1FrameData;
            }
            else if (Camera2Checked)
            {
              activeCameraFrame = cam2FrameData;
            }
            else if (Camera3Checked)
            {
              activeCameraFrame = cam3FrameData;
            }
            else
            {
              activeCameraFrame = cam4FrameData;
            }
            this.RbTriggerFrame = activeCameraFrame.TriggerFrame;
            this.RbStartPixel = activeCameraFrame.StartPixel;
            this.RbStopPixel = activeCameraFrame.StopPixel;
            this.RbLongestRun = activeCameraFrame.LongestRun;
            this.RbPixelsSet = activeCameraFrame.PixelsSet;
            this.RbFirstActiveFrame = activeCameraFrame.FirstActiveFrame;
            }
            else
            {
              this.RbTriggerFrame = 0;
              this.RbStartPixel = 0;
              this.RbStopPixel = 0;
              this.RbLongestRun = 0;
              this.RbPixelsSet = 0;
              this.RbFirstActiveFrame = 0;
            }
        }

        /// <summary>
        /// The index changes only when all four detailed-shot buffers hold data, because
        /// ZoomToIndexOfRingBuffer slices all four.
        /// </summary>
        private void ResetRingBufferIndexAndPan()
        {
            if (_ringBufferCam1Line.Count > 0 && _ringBufferCam2Line.Count > 0 && _ringBufferCam3Line.Count > 0 && _ringBufferCam4Line.Count > 0)
            {
                this.RingBufferFrameIndex = 0;
            }
        }

        private void IncrementRingBufferIndexAndPan()
        {
            if (_ringBufferCam1Line.Count > 0 && _ringBufferCam2Line.Count > 0 && _ringBufferCam3Line.Count > 0 && _ringBufferCam4Line.Count > 0)
            {
                // Keeps the index at 249 or below. A buffer shorter than (index + 1) * 2048 points
                // still makes the slice in ZoomToIndexOfRingBuffer throw.
                if (this.RingBufferFrameIndex < 249)
                {
                    this.RingBufferFrameIndex++;
                }
            }
        }

        private void DecrementRingBufferIndexAndPan()
        {
            if (_ringBufferCam1Line.Count > 0 && _ringBufferCam2Line.Count > 0 && _ringBufferCam3Line.Count > 0 && _ringBufferCam4Line.Count > 0)
            {
                if (this.RingBufferFrameIndex > 0)
                {
                    this.RingBufferFrameIndex--;
                }
            }
        }

        /// <summary>
        /// Copies one frame from each detailed-shot buffer into the visible series. For frame 3 it
        /// takes points 6144 to 8191. If a buffer is shorter than the requested slice, GetRange
        /// throws after the visible series have already been cleared.
        /// </summary>
        private void ZoomToIndexOfRingBuffer(int index)
        {
            Cam1Line.Points.Clear();
            Cam2Line.Points.Clear();
            Cam3Line.Points.Clear();
            Cam4Line.Points.Clear();

            List<DataPoint> tmp = new List<DataPoint>();
            tmp = _ringBufferCam1Line.GetRange(index * LINE_PIXEL_NUMBER, LINE_PIXEL_NUMBER);
            // The modulo folds X back to 0 to 2047 (6144 becomes 0), so every frame plots over the
            // same pixel axis. ShiftList rotates whole frames, so the original X values stay
            // frame-aligned.
            tmp = tmp.Select(dp => new DataPoint(dp.X % LINE_PIXEL_NUMBER, dp.Y)).ToList();
            Cam1Line.Points.AddRange(tmp);

            tmp = _ringBufferCam2Line.GetRange(index * LINE_PIXEL_NUMBER, LINE_PIXEL_NUMBER);
            tmp = tmp.Select(dp => new DataPoint(dp.X % LINE_PIXEL_NUMBER, dp.Y)).ToList();
            Cam2Line.Points.AddRange(tmp);

            tmp = _ringBufferCam3Line.GetRange(index * LINE_PIXEL_NUMBER, LINE_PIXEL_NUMBER);
            tmp = tmp.Select(dp => new DataPoint(dp.X % LINE_PIXEL_NUMBER, dp.Y)).ToList();
            Cam3Line.Points.AddRange(tmp);

            tmp = _ringBufferCam4Line.GetRange(index * LINE_PIXEL_NUMBER, LINE_PIXEL_NUMBER);
            tmp = tmp.Select(dp => new DataPoint(dp.X % LINE_PIXEL_NUMBER, dp.Y)).ToList();
            Cam4Line.Points.AddRange(tmp);
        }

        /// <summary>
        /// Reads eight UInt32 fields, in machine byte order, from the frame trailer at bytes 2000,
        /// 2004, and so on up to 2028. StartPixel and StopPixel have 56 subtracted as unsigned
        /// values, so a raw 50 wraps to 4294967290. An array shorter than 2032 bytes makes
        /// BitConverter throw.
        /// </summary>
        private static FrameMetaData FromBytes(byte[] bytes)
        {
            return new FrameMetaData()
            {
                FrameNumber = BitConverter.ToUInt32(bytes, 2000),
                TriggerFrame = BitConverter.ToUInt32(bytes, 2004),
                StartPixel = BitConverter.ToUInt32(bytes, 2008) - 56u,
                StopPixel = BitConverter.ToUInt32(bytes, 2012) - 56u,
                LongestRun = BitConverter.ToUInt32(bytes, 2016),
                PixelsSet = BitConverter.ToUInt32(bytes, 2020),
                Config = BitConverter.ToUInt32(bytes, 2024),
                FirstActiveFrame = BitConverter.ToUInt32(bytes, 2028),
            };
        }

        /// <summary>
        /// Moves the running count by one for each toggle, clamps it to 0 to 4, then records
        /// whether exactly one camera is selected. Starting at 0, checking cameras 1 and 2 and then
        /// unchecking 1 gives 1, 2, 1, so SingleCameraSelected is true again.
        /// </summary>
        private void SetActiveCamerasCount(Boolean CheckState)
        {
            int count = ActiveCamCount;
            count = CheckState ? ++count : --count;
            ActiveCamCount = count <= 0 ? 0 : count >= 4 ? 4 : count;
            SingleCameraSelected = ActiveCamCount == 1;
        }

        /// <summary>
        /// Exports the plot at its current on-screen size. File.Create overwrites an existing file.
        /// </summary>
        private void PrintPlotToPDF()
        {
            String filePath = "";
            SaveFileDialog dlg = new SaveFileDialog
            {
                Title = "Save Plot to PDF",
                FileName = "",
                DefaultExt = "PDF", // Default file extension
                Filter = "PDF (*.PDF)|*.PDF" + "|All files (*.*)|*.*" // Filter files by extension
            };
            if (dlg.ShowDialog() == true)
            {
                filePath = dlg.FileName;
            }
            else { return; }
            using (Stream stream = File.Create(filePath))
            {
                var pdfExporter = new PdfExporter { Width = _plotModel.Width, Height = _plotModel.Height };
                pdfExporter.Export(_plotModel, stream);
            }

        }
        private void OpampGain()
        {

        }

        /// <summary>
        /// Sends a signal-offset request with step value 101 for the first checked camera;
        /// ShiftProfileDown sends 1. GetSingleCameraSelected throws when no camera is checked, and
        /// nothing here catches it.
        /// </summary>
        private void ShiftProfileUp()
        {
            var checkedCamera = GetSingleCameraSelected();
            var setSignalOffsetRequest = new SetCameraSignalOffsetRequest();
            setSignalOffsetRequest.CameraSelection = checkedCamera;
            setSignalOffsetRequest.SignalOffsetSteps = 101;
            _grpcService.HubInterface.SetCameraSignalOffset(setSignalOffsetRequest);
        }

        private void ShiftProfileDown()
        {
            var checkedCamera = GetSingleCameraSelected();
            var localRequest = new SetCameraSignalOffsetRequest();
            localRequest.CameraSelection = checkedCamera;
            localRequest.SignalOffsetSteps = 1;
            var localResponse = _grpcService.HubInterface.SetCameraSignalOffset(localRequest);
        }

        /// <summary>
        /// Returns the lowest-numbered checked camera, so with cameras 2 and 4 checked it returns
        /// Camera2. When no camera is checked it logs and throws instead of returning the initial
        /// Camera1.
        /// </summary>
        private CameraSelection GetSingleCameraSelected()
        {
            CameraSelection checkedCamera = CameraSelection.Camera1;
            if (Camera1Checked)
            {
                checkedCamera = CameraSelection.Camera1;
            }
            else if (Camera2Checked)
            {
                checkedCamera = CameraSelection.Camera2;
            }
            else if (Camera3Checked)
            {
                checkedCamera = CameraSelection.Camera3;
            }
            else if (Camera4Checked)
            {
                checkedCamera = CameraSelection.Camera4;
            }
            else
            {
                Log.Record(LineViewLogLevel.CRITICAL, LineViewLogCategory.Exception, "Error selecting camera - none selected");
                throw new Exception("Error selecting camera");
            }
            return checkedCamera;
        }

        /// <summary>
        /// Counts the check boxes directly, adding each boolean as 0 or 1, without using
        /// ActiveCamCount.
        /// </summary>
        private bool IsOnlyOneCameraSelected()
        {
            return Convert.ToInt16(Camera1Checked) + Convert.ToInt16(Camera2Checked) + Convert.ToInt16(Camera3Checked) + Convert.ToInt16(Camera4Checked) == 1;
        }

        #region References and Baselines

        /// <summary>
        /// Returns the shared point count only when all four camera series have the same length,
        /// otherwise 0. SaveLines treats 0 as the signal to fetch fresh data from the hub.
        /// </summary>
        private int AllPlotLinesPointCount()
        {
            int cnt = Cam1Line.Points.Count;
            if (Cam2Line.Points.Count != cnt || Cam3Line.Points.Count != cnt || Cam4Line.Points.Count != cnt)
            {
                return 0;
            }
            return cnt;
        }

        private void SaveReferenceLines()
        {
            SaveLines("REF");
        }

        private void SaveRawLines()
        {
            SaveLines("RAW");
        }

        /// <summary>
        /// Writes the four camera series to a CLD text file and copies them into the reference
        /// series. The file has one header line, then one line per pixel with four three-digit
        /// values, such as "012 255 000 097". Does nothing while streaming. If the series lengths
        /// differ, it fetches from the hub and saves as REF whatever Mode was passed.
        /// </summary>
        private void SaveLines(String Mode)
        {
            if (Looping) { return; }
            int cnt = AllPlotLinesPointCount();
            if (cnt == 0) // no matching points so query the hub
            {
                QueryAndSaveReferenceLines();
                return;
            }
            String filePath = "";
            var time = String.Format("{0:yyyyMMdd-HHmmss}", DateTime.Now);
            var comp = Environment.MachineName ?? "";
            SaveFileDialog dlg = new SaveFileDialog
            {
                Title = "Save Plots From 4 Cameras to " + Mode + " File",
                FileName = comp + "-" + time + "-" + Mode,
                DefaultExt = "CLD",
                Filter = "Camera Line files (*.CLD)|*.CLD" + "|All files (*.*)|*.*"
            };
            if (dlg.ShowDialog() == true)
            {
                filePath = dlg.FileName;
            }
            else { return; }
            // The writer is created before the try, so the finally closes it even if a write
            // fails. The reference series are cleared first, so a failed save leaves them partly
            // filled.
            var dataFile = new StreamWriter(filePath, false);

            Cam1RefLine.Points.Clear();
            Cam2RefLine.Points.Clear();
            Cam3RefLine.Points.Clear();
            Cam4RefLine.Points.Clear();
            try
            {
                dataFile.Write("");
                dataFile.Write("System: " + comp + " Date-Time: " + time);
                dataFile.WriteLine();
                String line = String.Empty;
                // Reference points reuse the live DataPoint values, so their X stays 0 to cnt - 1.
                for (int p = 0; p < cnt; p++)
                {
                    Cam1RefLine.Points.Add(Cam1Line.Points[p]);
                    Cam2RefLine.Points.Add(Cam2Line.Points[p]);
                    Cam3RefLine.Points.Add(Cam3Line.Points[p]);
                    Cam4RefLine.Points.Add(Cam4Line.Points[p]);
                    line = RefPointValue(Cam1Line.Points[p]) + " " + RefPointValue(Cam2Line.Points[p]) + " " + RefPointValue(Cam3Line.Points[p]) + " " + RefPointValue(Cam4Line.Points[p]);
                    dataFile.Write(line);
                    dataFile.WriteLine();
                }
                // Redraws only if references are showing, because the new reference points would
                // not be visible otherwise.
                if (ShowReferences) { RefreshPlot(true); }
            }
            catch (Exception err)
            {
                Log.Record(LineViewLogLevel.ERROR, LineViewLogCategory.Exception, "Error saving reference data lines: " + err.Message);
            }
            finally
            {
                if (dataFile != null) dataFile.Close();
            }
        }

        /// <summary>
        /// Fetches a fresh line first. If the series still differ in length, nothing is saved,
        /// which keeps SaveLines from calling back here without end.
        /// </summary>
        private void QueryAndSaveReferenceLines()
        {
            if (Looping) { return; }
            GetRawData();
            if (AllPlotLinesPointCount() == 0) { return; }
            SaveReferenceLines();
        }

        /// <summary>
        /// Truncates Y to an integer and pads it to three digits, so 7.9 becomes "007". Filtered
        /// values are saved truncated.
        /// </summary>
        private String RefPointValue(DataPoint DP)
        {
            return String.Format("{0:000}", (Int32)DP.Y);
        }

        /// <summary>
        /// Reads a CLD file back into the live camera series. It skips the header, then reads up to
        /// 2048 lines of four space-separated bytes. A line with fewer than four fields, or a value
        /// outside 0 to 255, throws; the error is logged and the points read so far remain. The
        /// plot is redrawn in every case.
        /// </summary>
        public void LoadLinesFromFile()
        {
            if (Looping) { return; }
            String filePath = "";
            OpenFileDialog dlg = new OpenFileDialog
            {
                Title = "Open Profiles File",
                FileName = "",
                DefaultExt = "CLD", // Default file extension
                Filter = "Camera Line files (*.CLD)|*.CLD" + "|All files (*.*)|*.*" // Filter files by extension
            };
            if (dlg.ShowDialog() == true)
            {
                filePath = dlg.FileName;
            }
            else { return; }

            var dataFile = new StreamReader(filePath);
            dataFile.ReadLine();
            Cam1Line.Points.Clear();
            Cam2Line.Points.Clear();
            Cam3Line.Points.Clear();
            Cam4Line.Points.Clear();
            try
            {
                // The non-short-circuit & evaluates both conditions. The loop stops at end of file
                // or after 2048 pixels, whichever comes first.
                for (int p = 0; !dataFile.EndOfStream & p < LINE_PIXEL_NUMBER; p++)
                {
                    String[] s = dataFile.ReadLine().Split(' ');
                    Cam1Line.Points.Add(new DataPoint(p, Convert.ToByte(s[0])));
                    Cam2Line.Points.Add(new DataPoint(p, Convert.ToByte(s[1])));
                    Cam3Line.Points.Add(new DataPoint(p, Convert.ToByte(s[2])));
                    Cam4Line.Points.Add(new DataPoint(p, Convert.ToByte(s[3])));
                }
            }
            catch (Exception err)
            {
                Log.Record(LineViewLogLevel.ERROR, LineViewLogCategory.Exception, "Error reading raw lines from file: " + err.Message);
            }
            finally
            {
                if (dataFile != null) dataFile.Close();
                RefreshPlot(false);
            }
        }

        public void ReadRefFile()
        {
            if (Looping) { return; }
            String filePath = "";
            OpenFileDialog dlg = new OpenFileDialog
            {
                Title = "Open Reference Profiles File",
                FileName = "",
                DefaultExt = "CLD", // Default file extension
                Filter = "Camera Line files (*.CLD)|*.CLD" + "|All files (*.*)|*.*" // Filter files by extension
            };
            if (dlg.ShowDialog() == true)
            {
                filePath = dlg.FileName;
            }
            else { return; }

            var dataFile = new StreamReader(filePath);
            dataFile.ReadLine();
            Cam1RefLine.Points.Clear();
            Cam2RefLine.Points.Clear();
            Cam3RefLine.Points.Clear();
            Cam4RefLine.Points.Clear();
            try
            {
                for (int p = 0; !dataFile.EndOfStream & p < LINE_PIXEL_NUMBER; p++)
                {
                    String[] s = dataFile.ReadLine().Split(' ');
                    Cam1RefLine.Points.Add(new DataPoint(p, Convert.ToByte(s[0])));
                    Cam2RefLine.Points.Add(new DataPoint(p, Convert.ToByte(s[1])));
                    Cam3RefLine.Points.Add(new DataPoint(p, Convert.ToByte(s[2])));
                    Cam4RefLine.Points.Add(new DataPoint(p, Convert.ToByte(s[3])));
                }
                // With a full 2048-line file, ElementAt(p) always reads the first copy, because
                // appended points land after index 2047.
                for (int line = 1; line < 100; line++)
                {
                    for (int p = 0; p < LINE_PIXEL_NUMBER; p++)
                    {
                        Cam1RefLine.Points.Add(new DataPoint(Cam1RefLine.Points.ElementAt(p).X + (line * LINE_PIXEL_NUMBER), Cam1RefLine.Points.ElementAt(p).Y));
                        Cam2RefLine.Points.Add(new DataPoint(Cam2RefLine.Points.ElementAt(p).X + (line * LINE_PIXEL_NUMBER), Cam2RefLine.Points.ElementAt(p).Y));
                        Cam3RefLine.Points.Add(new DataPoint(Cam3RefLine.Points.ElementAt(p).X + (line * LINE_PIXEL_NUMBER), Cam3RefLine.Points.ElementAt(p).Y));
                        Cam4RefLine.Points.Add(new DataPoint(Cam4RefLine.Points.ElementAt(p).X + (line * LINE_PIXEL_NUMBER), Cam4RefLine.Points.ElementAt(p).Y));
                    }
                }
            }
            catch (Exception err)
            {
                Log.Record(LineViewLogLevel.ERROR, LineViewLogCategory.Exception, "Error reading reference data lines: " + err.Message);
            }
            finally
            {
                if (dataFile != null)
                    dataFile.Close();
                if (ShowReferences) { RefreshPlot(false); }
            }

        }

        /// <summary>
        /// Asks the hub to generate new baselines before returning them. RequestBaselines() returns
        /// the existing ones.
        /// </summary>
        private void RequestNewBaselines()
        {
            RequestBaselines(true);
        }

        private void RequestBaselines()
        {
            RequestBaselines(false);
        }

        /// <summary>
        /// Requests baselines for all four cameras and rebuilds the baseline series. Each entry is
        /// routed by its CameraSelect, so the order of the response does not matter. A camera
        /// missing from the response ends with an empty series. A null response keeps the old
        /// baselines but still redraws.
        /// </summary>
        private void RequestBaselines(bool MakeNewBaselines)
        {
            List<CameraSelection> cameras = new List<CameraSelection>{CameraSelection.Camera1, CameraSelection.Camera2,
                                                              CameraSelection.Camera3, CameraSelection.Camera4};
            var localRequest = new GetBaselineRequest{ ShouldGenerateNewBaseline = MakeNewBaselines };
            localRequest.CamerasToGet.AddRange(cameras);
            var localResponse = _grpcService.HubInterface.GetBaseline(localRequest);
            if (localResponse != null)
            {
                Cam1BaseLine.Points.Clear();
                Cam2BaseLine.Points.Clear();
                Cam3BaseLine.Points.Clear();
                Cam4BaseLine.Points.Clear();
                foreach (BaselineData b in localResponse.Baselines)
                {
                    if (b.BaselineData_.Length != 0)
                    {
                        int i = 0;
                        foreach (byte v in b.BaselineData_)
                        {
                            switch (b.CameraSelect)
                            {
                                case CameraSelection.Camera1: Cam1BaseLine.Points.Add(new DataPoint(i, v)); break;
                                case CameraSelection.Camera2: Cam2BaseLine.Points.Add(new DataPoint(i, v)); break;
                                case CameraSelection.Camera3: Cam3BaseLine.Points.Add(new DataPoint(i, v)); break;
                                case CameraSelection.Camera4: Cam4BaseLine.Points.Add(new DataPoint(i, v)); break;
                                default: break;
                            }
                            i++;
                        }
                    }
                }
            }
            RefreshPlot(true);
        }

        /// <summary>
        /// Asks the hub to start capturing 100 ring-buffer frames and switches the UI into dump
        /// mode. The reply is not examined.
        /// </summary>
        public void RequestRingBufferStartDump()
        {
            StartRingBufferDumpRequest request = new StartRingBufferDumpRequest();
            request.NumRingBufferFrames = 100;
            var response = _grpcService.HubInterface.StartRingBufferDump(request);

            RingBufferDumpActive = true;
        }

        /// <summary>
        /// Stops the dump and plots each camera's whole buffer as one long series. It then saves
        /// the buffer twice under the chosen base name: a BinaryFormatter .ZRB file that
        /// ReadRingBufferZynqFile can reload, and a .txt file listing each camera frame by frame.
        /// Cancelling the dialog keeps the plotted data but writes nothing.
        /// </summary>
        public void RequestRingBufferStopDump()
        {
            StopRingBufferDumpRequest request = new StopRingBufferDumpRequest();
            G3lsRawData g3LsRawData = _grpcService.HubInterface.StopRingBufferDump(request).G3LsRawData;
            RingBufferData ringBufferData1 = new RingBufferData();
            ringBufferData1.cam1LineVector = new List<byte>();
            ringBufferData1.cam2LineVector = new List<byte>();
            ringBufferData1.cam3LineVector = new List<byte>();
            ringBufferData1.cam4LineVector = new List<byte>();

            // A missing payload shows an error box and clears the dump state before any series are
            // touched.
            if (g3LsRawData == null)
            {
                MessageBox.Show("Failed to retrieve ring buffer dump from hub", "Ring Buffer Dump Failure ", MessageBoxButton.OK, MessageBoxImage.Error);
                this.RingBufferDumpActive = false;
                return;
            }
            
            Cam1Line.Points.Clear();
            Cam2Line.Points.Clear();
            Cam3Line.Points.Clear();
            Cam4Line.Points.Clear();

            if (g3LsRawData.C1Line.Length != 0)
            {
                int i1 = 0;
                foreach (byte b in g3LsRawData.C1Line)
                {
                    ringBufferData1.cam1LineVector.Add(b);
                    Cam1Line.Points.Add(new DataPoint(i1, b));
                    i1++;
                }
            }

            if (g3LsRawData.C2Line.Length != 0)
            {
                int i2 = 0;
                foreach (byte b in g3LsRawData.C2Line)
                {
                    ringBufferData1.cam2LineVector.Add(b);
                    Cam2Line.Points.Add(new DataPoint(i2, b));
                    i2++;
                }
            }

            if (g3LsRawData.C3Line.Length != 0)
            {
                int i3 = 0;
                foreach (byte b in g3LsRawData.C3Line)
                {
                    ringBufferData1.cam3LineVector.Add(b);
                    Cam3Line.Points.Add(new DataPoint(i3, b));
                    i3++;
                }

            }

            if (g3LsRawData.C4Line.Length != 0)
            {
                int i4 = 0;
                foreach (byte b in g3LsRawData.C4Line)
                {
                    ringBufferData1.cam4LineVector.Add(b);
                    Cam4Line.Points.Add(new DataPoint(i4, b));
                    i4++;
                }
            }

            // The frame count in the text file comes from camera 1 only: 204800 bytes / 2048 = 100
            // frames.
            ringBufferData1.numCameraBytesInBuffer = g3LsRawData.C1Line.Length;

            var time = String.Format("{0:yyyyMMdd-HHmmss}", DateTime.Now);
            var comp = Environment.MachineName ?? "";
            SaveFileDialog dlg = new SaveFileDialog
            {
                Title = "Save Ring Buffer to Files",
                FileName = comp + "-" + time + "-RingBufferDump",
            };
            String filePath;
            if (dlg.ShowDialog() == true)
            {
                filePath = dlg.FileName;
            }
            else
            {
                this.RingBufferDumpActive = false;
                return;
            }

            BinaryFormatter bf = new BinaryFormatter();
            // .ZRB and .txt are appended to the chosen name, so a name that already has an
            // extension gets a second one.
            FileStream writeBin = new FileStream(filePath + ".ZRB", FileMode.Create, FileAccess.Write);
            bf.Serialize(writeBin, ringBufferData1);
            writeBin.Close();

            using (StreamWriter outputFile = new StreamWriter(new FileStream(filePath + ".txt", FileMode.Create), System.Text.Encoding.UTF8))
            {
                outputFile.WriteLine("Ring Buffer Dump");
                outputFile.WriteLine("Number of Frames: " + (ringBufferData1.numCameraBytesInBuffer / LINE_PIXEL_NUMBER).ToString());

                outputFile.WriteLine("Camera 1 Ring Buffer");
                // i advances one whole frame at a time and stops before a partial frame at the
                // end. With 5000 bytes it writes frames starting at 0 and 2048 and leaves out the
                // last 904 bytes.
                for (int i = 0; i <= (ringBufferData1.cam1LineVector.Count - LINE_PIXEL_NUMBER); i += LINE_PIXEL_NUMBER)
                {
                    var cameraRingBufferFrame = ringBufferData1.cam1LineVector.Skip(i).Take(LINE_PIXEL_NUMBER).ToArray();
                    // string.Join over the byte array prints decimal values separated by spaces.
                    string lineStr = string.Join(" ", cameraRingBufferFrame);
                    outputFile.WriteLine(lineStr);
                }

                outputFile.WriteLine("Camera 2 Ring Buffer");
                for (int i = 0; i <= (ringBufferData1.cam2LineVector.Count - LINE_PIXEL_NUMBER); i += LINE_PIXEL_NUMBER)
                {
                    var cameraRingBufferFrame = ringBufferData1.cam2LineVector.Skip(i).Take(LINE_PIXEL_NUMBER).ToArray();
                    string lineStr = string.Join(" ", cameraRingBufferFrame);
                    outputFile.WriteLine(lineStr);
                }

                outputFile.WriteLine("Camera 3 Ring Buffer");
                for (int i = 0; i <= (ringBufferData1.cam3LineVector.Count - LINE_PIXEL_NUMBER); i += LINE_PIXEL_NUMBER)
                {
                    var cameraRingBufferFrame = ringBufferData1.cam3LineVector.Skip(i).Take(LINE_PIXEL_NUMBER).ToArray();
                    string lineStr = string.Join(" ", cameraRingBufferFrame);
                    outputFile.WriteLine(lineStr);
                }

                outputFile.WriteLine("Camera 4 Ring Buffer");
                for (int i = 0; i <= (ringBufferData1.cam4LineVector.Count - LINE_PIXEL_NUMBER); i += LINE_PIXEL_NUMBER)
                {
                    var cameraRingBufferFrame = ringBufferData1.cam4LineVector.Skip(i).Take(LINE_PIXEL_NUMBER).ToArray();
                    string lineStr = string.Join(" ", cameraRingBufferFrame);
                    outputFile.WriteLine(lineStr);
                }

                outputFile.Close();
            }

            RefreshPlot(true);
            // Resets the paging label, so a double-click after a dump leaves it as it is.
            ZinqFilePointerString = String.Format("Open file first");
            UpdateMinMax();
            this.RingBufferDumpActive = false;
        }

        private String MakeSignalInfoString(String Title, Int32 Pixel, Int32 Signal, Int32 Minimum, Int32 Maximum)
        {
            return String.Format("{0}\nPixel: {1}\nSignal: {2}\nMinimum: {3}\nMaximum: {4}", Title, Pixel, Signal, Minimum, Maximum);
        }

        /// <summary>
        /// Re-reads the tracked pixel on the tracked series after new data and widens the running
        /// min and max. Reference and baseline series reset the readout instead. Nothing happens
        /// until the tracker has hit a series. A tracked pixel beyond the new series length makes
        /// the indexer throw.
        /// </summary>
        private void UpdateMinMax()
        {
            if (_tracking_SeriesTitle == null) { return; }
            if (_tracking_SeriesTitle.Contains("Reference") || _tracking_SeriesTitle.Contains("Baseline"))
            {
                RealTimeSignalValueString = "@RESET";
                return;
            }
            foreach (LineSeries line in _plotModel.Series)
            {
                // The series is matched by title, so after ShowComparatorOutput renames the lines,
                // no series matches and the previous values are shown again.
                if (line.Title == _tracking_SeriesTitle)
                {
                    if (!line.IsVisible || line.Points.Count == 0) { break; }
                    _tracking_signalValue = (int)line.Points[_tracking_pixelValue].Y;
                    _tracking_signalMax = Math.Max(_tracking_signalMax, _tracking_signalValue);
                    _tracking_signalMin = Math.Min(_tracking_signalMin, _tracking_signalValue);
                    break;
                }
            }
            RealTimeSignalValueString = MakeSignalInfoString(_tracking_SeriesTitle, _tracking_pixelValue, _tracking_signalValue, _tracking_signalMin, _tracking_signalMax);
        }

        #endregion
        #region Filtering

        /// <summary>
        /// First-order low-pass that moves the previous output a fraction coef toward the input.
        /// With y_1 = 100, x = 200 and coef = 0.5, the result is 150.
        /// </summary>
        private double IIR_LP_Filter(double y_1, double x, double coef)
        {
            return y_1 + coef * (x - y_1);
        }

        /// <summary>
        /// First-order high-pass: coef * (y_1 + x - x_1). With y_1 = 10, x = 50, x_1 = 40 and coef
        /// = 0.5, the result is 10.
        /// </summary>
        private double IIR_HP_Filter(double y_1, double x, double x_1, double coef)
        {
            return coef * (y_1 + x - x_1);
        }

        /// <summary>
        /// Three-tap kernel [0.25, 0.5, 0.25], which sums to 1, so a flat signal passes unchanged.
        /// The samples 100, 200, 100 give 150.
        /// </summary>
        private double FIR_LP3_Filter(double y_1, double x, double y_plus1)
        {
            Double coef1 = 0.25;
            Double coef2 = 0.5;
            return (coef1 * y_1) + (coef2 * x) + (coef1 * y_plus1);
        }

        /// <summary>
        /// ApplyFilters passes i-2 as y_1 and i-1 as y_2. The weights are 1/16, 1/4, 3/8, 1/4, 1/16
        /// from i-2 to i+2, which are symmetric and sum to 1.
        /// </summary>
        private double FIR_LP5_Filter(double y_1, double y_2, double x, double y_plus1, double y_plus2)
        {
            Double coef1 = 0.0625;
            Double coef2 = 0.25;
            Double coef4 = 0.375;
            return coef1 * y_1 + coef2 * y_2 + coef4 * x + coef2 * y_plus1 + coef1 * y_plus2;
        }

        /// <summary>
        /// Weights [-0.125, 0.5, -0.125] sum to 0.25, so a flat signal of 100 becomes 25.
        /// </summary>
        private double FIR_HP3_Filter(double y_1, double x, double y_plus1)
        {
            double coef1 = -0.125;
            double coef2 = 0.5;
            return coef1 * y_1 + coef2 * x + coef1 * y_plus1;
        }

        /// <summary>
        /// Weights [-1/32, -1/16, 3/8, -1/16, -1/32] sum to 0.1875, so a flat signal of 100 becomes
        /// 18.75.
        /// </summary>
        private double FIR_HP5_Filter(double y_1, double y_2, double x, double y_plus1, double y_plus2)
        {
            double coef1 = -0.03125;
            double coef2 = -0.0625;
            double coef4 = 0.375;
            return coef1 * y_1 + coef2 * y_2 + coef4 * x + coef2 * y_plus1 + coef1 * y_plus2;
        }

        /// <summary>
        /// Replaces a series' points with filtered values and numbers X as 0 to n - 1. IIR filters
        /// run left to right and carry the previous output. FIR filters compute y only inside their
        /// range check, so the first one or two outputs are 0 and the last ones repeat the last
        /// value computed.
        /// </summary>
        private void ApplyFilters(LineSeries TargetSeries, FilterType AppliedFilterType, Double AppliedFilterWeight)
        {
            if (AppliedFilterType == FilterType.NONE) { return; }
            // Copies the points first, because the series is cleared and refilled while the loop
            // reads the original samples.
            DataPoint[] dataPointArray = TargetSeries.Points.ToArray();
            TargetSeries.Points.Clear();

            double y = 0;
            double previousOutput = 0;
            double sample = 0;
            double previousInput = 0;
            for (int i = 0; i < dataPointArray.Length; i++)
            {
                sample = dataPointArray[i].Y;
                switch (AppliedFilterType)
                {
                    case FilterType.IIR_LP:
                        if (i == 0)
                        {
                            // The first IIR low-pass output is the sample times the weight, so
                            // weight 0.5 and a first sample of 120 give 60.
                            y = sample * AppliedFilterWeight;
                            previousOutput = y;
                            break;
                        }
                        y = IIR_LP_Filter(previousOutput, sample, AppliedFilterWeight);
                        previousOutput = y;
                        break;
                    case FilterType.IIR_HP:
                        if (i == 0)
                        {
                            // The IIR high-pass passes the first sample through and uses it as
                            // both the previous input and the previous output.
                            y = sample;
                            previousInput = sample;
                            previousOutput = y;
                            break;
                        }
                        y = IIR_HP_Filter(previousOutput, sample, previousInput, AppliedFilterWeight);
                        previousInput = sample;
                        previousOutput = y;
                        break;
                    case FilterType.FIR_LP3:
                        if (i > 0 && i < dataPointArray.Length - 1)
                        {
                            y = FIR_LP3_Filter(dataPointArray[i - 1].Y, dataPointArray[i].Y, dataPointArray[i + 1].Y);
                        }
                        break;
                    case FilterType.FIR_LP5:
                        if (i > 1 && i < dataPointArray.Length - 2)
                        {
                            y = FIR_LP5_Filter(dataPointArray[i - 2].Y, dataPointArray[i - 1].Y, dataPointArray[i].Y, dataPointArray[i + 1].Y, dataPointArray[i + 2].Y);
                        }
                        break;
                    case FilterType.FIR_HP3:
                        if (i > 0 && i < dataPointArray.Length - 1)
                        {
                            y = FIR_HP3_Filter(dataPointArray[i - 1].Y, dataPointArray[i].Y, dataPointArray[i + 1].Y);
                        }
                        break;
                    case FilterType.FIR_HP5:
                        if  (i > 1 && i < dataPointArray.Length - 2)
                        {
                            y = FIR_HP5_Filter(dataPointArray[i - 2].Y, dataPointArray[i - 1].Y, dataPointArray[i].Y, dataPointArray[i + 1].Y, dataPointArray[i + 2].Y);
                        }
                        break;
                    default:
                        break;
                }
                TargetSeries.Points.Add(new DataPoint(i, y));
            }
        }

        #endregion
        #region Hardware Control

        /// <summary>
        /// Sends one LED request for camera "1" to "4", using the check box the binding has already
        /// updated. Any other non-null ID still sends a request, with the LED off and CameraIndex
        /// left at its default. A null ID sends nothing.
        /// </summary>
        public void LEDControl(String CamID)
        {
            if (CamID != null)
            {
                var localRequest = new SetTrackingLEDsRequest();
                var trackingLedRequest = new TrackingLedRequest { TrackingLedStatus = TrackingLedStatus.TrackingLedOff };

                switch (CamID)
                {
                    case "1":
                        trackingLedRequest.CameraIndex = CameraSelection.Camera1;
                        trackingLedRequest.TrackingLedStatus = LED1Checked ? TrackingLedStatus.TrackingLedOn : TrackingLedStatus.TrackingLedOff;
                        break;
                    case "2":
                        trackingLedRequest.CameraIndex = CameraSelection.Camera2;
                        trackingLedRequest.TrackingLedStatus = LED2Checked ? TrackingLedStatus.TrackingLedOn : TrackingLedStatus.TrackingLedOff;
                        break;
                    case "3":
                        trackingLedRequest.CameraIndex = CameraSelection.Camera3;
                        trackingLedRequest.TrackingLedStatus = LED3Checked ? TrackingLedStatus.TrackingLedOn : TrackingLedStatus.TrackingLedOff;
                        break;
                    case "4":
                        trackingLedRequest.CameraIndex = CameraSelection.Camera4;
                        trackingLedRequest.TrackingLedStatus = LED4Checked ? TrackingLedStatus.TrackingLedOn : TrackingLedStatus.TrackingLedOff;
                        break;
                    default:
                        break;
                }
                localRequest.TrackingLedRequests.Add(trackingLedRequest);

                var localResponse = _grpcService.HubInterface.SetTrackingLEDs(localRequest);
            }
        }

        /// <summary>
        /// Sets the check boxes before calling LEDControl, because LEDControl reads them. This
        /// sends four separate requests.
        /// </summary>
        public void AllLedsOn()
        {
            LED1Checked = true;
            LED2Checked = true;
            LED3Checked = true;
            LED4Checked = true;
            this.LEDControl("1");
            this.LEDControl("2");
            this.LEDControl("3");
            this.LEDControl("4");
        }

        public void AllLedsOff()
        {
            LED1Checked = false;
            LED2Checked = false;
            LED3Checked = false;
            LED4Checked = false;
            this.LEDControl("1");
            this.LEDControl("2");
            this.LEDControl("3");
            this.LEDControl("4");
        }

        /// <summary>
        /// Sends the power check box state for the given camera. An unknown ID sends power off for
        /// Camera1, the initial values.
        /// </summary>
        public void PWRControl(String CamID)
        {
            if (CamID != null)
            {
                Boolean CamPwrEnable = false;
                CameraSelection cameraSelection = CameraSelection.Camera1;
                switch (CamID)
                {
                    case "1":
                        CamPwrEnable = PWR1Checked;
                        cameraSelection = CameraSelection.Camera1;
                        break;
                    case "2":
                        CamPwrEnable = PWR2Checked;
                        cameraSelection = CameraSelection.Camera2;
                        break;
                    case "3":
                        CamPwrEnable = PWR3Checked;
                        cameraSelection = CameraSelection.Camera3;
                        break;
                    case "4":
                        CamPwrEnable = PWR4Checked;
                        cameraSelection = CameraSelection.Camera4;
                        break;
                    default:
                        break;
                }

                var localRequest = new SetCameraPowerControlRequest { CameraSelection = cameraSelection, PowerEnable = CamPwrEnable };

                _grpcService.HubInterface.SetCameraPowerControl(localRequest);
            }
        }

        /// <summary>
        /// Reads every camera's configuration and turns on the comparator, trigger interrupt and
        /// truncation, with the end-of-line interrupt off. Start and stop pixels and the trigger
        /// threshold come from the service's current calibration. All configs go back in one
        /// request, then the cache and check boxes are reloaded. A returned camera that is not one
        /// of the four dictionary keys throws KeyNotFoundException.
        /// </summary>
        private void SetTriggerModeBits()
        {
            var channel = _grpcService.HubInterface;
            var camConfigRequest = new GetCameraConfigurationRequest();
            camConfigRequest.CamerasToGet.Add(CameraSelection.Camera1);
            camConfigRequest.CamerasToGet.Add(CameraSelection.Camera2);
            camConfigRequest.CamerasToGet.Add(CameraSelection.Camera3);
            camConfigRequest.CamerasToGet.Add(CameraSelection.Camera4);
            var camConfigResponse = channel.GetCameraConfiguration(camConfigRequest);
            var cameraSettings = this._grpcService.CurrentCalibration.CameraSettings;
            Dictionary<CameraSelection, int> startPixels = new Dictionary<CameraSelection, int>
            {
                { CameraSelection.Camera1,  cameraSettings.C1StartPixel },
                { CameraSelection.Camera2,  cameraSettings.C2StartPixel },
                { CameraSelection.Camera3,  cameraSettings.C3StartPixel },
                { CameraSelection.Camera4,  cameraSettings.C4StartPixel }
            };

            Dictionary<CameraSelection, int> stopPixels = new Dictionary<CameraSelection, int>
            {
                { CameraSelection.Camera1,  cameraSettings.C1StopPixel },
                { CameraSelection.Camera2,  cameraSettings.C2StopPixel },
                { CameraSelection.Camera3,  cameraSettings.C3StopPixel },
                { CameraSelection.Camera4,  cameraSettings.C4StopPixel }
            };
            var cameraConfigRequest = new SetCameraConfigurationRequest();
            foreach (var cameraConfig in camConfigResponse.CameraConfiguration)
            {
                // The protobuf copy constructor gives a separate object to edit, so the response
                // entries stay as received.
                CameraConfiguration newConfig = new CameraConfiguration(cameraConfig);
                newConfig.ComparatorEnabled = true;
                newConfig.EndOfLineInterruptEnabled = false;
                newConfig.TriggerInterruptEnabled = true;
                newConfig.TruncateEnabled = true;
                newConfig.StartPixel = (UInt32)startPixels[cameraConfig.CameraSelect];
                newConfig.StopPixel = (UInt32)stopPixels[cameraConfig.CameraSelect];
                newConfig.TriggerThreshold = (UInt32)this._grpcService.CurrentCalibration.CameraSettings.TriggerThreshold;
                cameraConfigRequest.CameraConfiguration.Add(newConfig);
            }
            _grpcService.HubInterface.SetCameraConfiguration(cameraConfigRequest);
            this.GetOrMakeCameraConfig();
        }

        /// <summary>
        /// The opposite settings to trigger mode: comparator, trigger interrupt and truncation off,
        /// end-of-line interrupt on. The pixel range and threshold are sent back as the hub
        /// reported them.
        /// </summary>
        private void SetEndOfLineModeBits()
        {
            var channel = _grpcService.HubInterface;
            var camConfigRequest = new GetCameraConfigurationRequest();
            camConfigRequest.CamerasToGet.Add(CameraSelection.Camera1);
            camConfigRequest.CamerasToGet.Add(CameraSelection.Camera2);
            camConfigRequest.CamerasToGet.Add(CameraSelection.Camera3);
            camConfigRequest.CamerasToGet.Add(CameraSelection.Camera4);
            var camConfigResponse = channel.GetCameraConfiguration(camConfigRequest);
            var cameraConfigRequest = new SetCameraConfigurationRequest();
            foreach (var cameraConfig in camConfigResponse.CameraConfiguration)
            {
                CameraConfiguration newConfig = new CameraConfiguration(cameraConfig);
                newConfig.ComparatorEnabled = false;
                newConfig.EndOfLineInterruptEnabled = true;
                newConfig.TriggerInterruptEnabled = false;
                newConfig.TruncateEnabled = false;
                cameraConfigRequest.CameraConfiguration.Add(newConfig);
            }
            _grpcService.HubInterface.SetCameraConfiguration(cameraConfigRequest);
            this.GetOrMakeCameraConfig();
        }

        /// <summary>
        /// Edits the cached configs in place and sends clones, so the cache matches what was sent.
        /// With an empty cache the request carries no configurations.
        /// </summary>
        private void SetComparatorState(Boolean NewState)
        {
            SetCameraConfigurationRequest localRequest = new SetCameraConfigurationRequest();
            foreach (CameraConfiguration cc in _localCameraConfigurations)
            {
                cc.ComparatorEnabled = NewState;
                localRequest.CameraConfiguration.Add(cc.Clone());
            }
            _grpcService.HubInterface.SetCameraConfiguration(localRequest);
        }

        /// <summary>
        /// Switches the hub to LineOfData tracking through the service wrapper, not HubInterface,
        /// then reloads the configs so the check boxes show the flags after the mode change.
        /// </summary>
        private void EnterEndOfLineMode()
        {
            SetTrackingModeRequest trackingModeRequest = new SetTrackingModeRequest();
            trackingModeRequest.TrackingMode = TrackingMode.LineOfData;
            this._grpcService.SetTrackingMode(trackingModeRequest);
            this.GetOrMakeCameraConfig();
        }

        private void TestShotGeneratorRampUp()
        {
            SendShotGeneratorFromOpCode(RAMP_UP_OP_CODE);
        }

        private void TestShotGeneratorRampDown()
        {
            SendShotGeneratorFromOpCode(RAMP_DOWN_OP_CODE);
        }

        private void TestShotGeneratorShot()
        {
            SendShotGeneratorFromOpCode(STEP_UP_OP_CODE);
        }

        /// <summary>
        /// Builds a 4096-byte waveform whose bytes 0 to 3 are B, A, N and the op code, with the
        /// rest zero. The same waveform goes to all four cameras with the generator enabled. With
        /// the defaults N = 255, A = 0, B = 255 and RAMP_UP, the waveform starts 255, 0, 255, 1.
        /// </summary>
        private void SendShotGeneratorFromOpCode(byte firstOpCode)
        {
            var localRequest = new SetShotGeneratorConfigurationRequest();
            localRequest.ShotGeneratorConfiguration = new ShotGeneratorConfiguration();

            byte[] data = new byte[4096];
            data[3] = firstOpCode;
            byte opCodeN = 0;
            Byte.TryParse(this.ShotGeneratorOpCodeN, out opCodeN);
            data[2] = opCodeN;
            byte opCodeA = 0;
            Byte.TryParse(this.ShotGeneratorOpCodeA, out opCodeA);
            data[1] = opCodeA;
            byte opCodeB = 0;
            Byte.TryParse(this.ShotGeneratorOpCodeB, out opCodeB);
            data[0] = opCodeB;
            localRequest.ShotGeneratorConfiguration.Enabled = true;
            localRequest.ShotGeneratorConfiguration.Cam1Waveform = Google.Protobuf.ByteString.CopyFrom(data);
            localRequest.ShotGeneratorConfiguration.Cam2Waveform = Google.Protobuf.ByteString.CopyFrom(data);
            localRequest.ShotGeneratorConfiguration.Cam3Waveform = Google.Protobuf.ByteString.CopyFrom(data);
            localRequest.ShotGeneratorConfiguration.Cam4Waveform = Google.Protobuf.ByteString.CopyFrom(data);

            _grpcService.HubInterface.SetShotGeneratorConfiguration(localRequest);
        }

        /// <summary>
        /// Sends a disabled generator configuration with no waveforms.
        /// </summary>
        private void StopShotGeneratorTest()
        {
            var localRequest = new SetShotGeneratorConfigurationRequest();
            localRequest.ShotGeneratorConfiguration = new ShotGeneratorConfiguration();
            localRequest.ShotGeneratorConfiguration.Enabled = false;
            _grpcService.HubInterface.SetShotGeneratorConfiguration(localRequest);
        }

        /// <summary>
        /// Loads the four camera configurations into the cache. If all four report the same
        /// CameraSelect, or ForceDefaultConfig is set, they are replaced with one default per
        /// camera and sent to the hub. The method ends by syncing the tracking check boxes. The
        /// response must hold at least four configs or the indexing throws.
        /// </summary>
        private void GetOrMakeCameraConfig(Boolean ForceDefaultConfig = false)
        {
            List<CameraSelection> cameras = new List<CameraSelection>{CameraSelection.Camera1, CameraSelection.Camera2,
                                                              CameraSelection.Camera3, CameraSelection.Camera4};
            var localRequest = new GetCameraConfigurationRequest();
            localRequest.CamerasToGet.AddRange(cameras);
            var localResponse = _grpcService.HubInterface.GetCameraConfiguration(localRequest);

            if (localResponse != null)
            {
                _localCameraConfigurations.Clear();
                _localCameraConfigurations.Add(localResponse.CameraConfiguration[0]);
                _localCameraConfigurations.Add(localResponse.CameraConfiguration[1]);
                _localCameraConfigurations.Add(localResponse.CameraConfiguration[2]);
                _localCameraConfigurations.Add(localResponse.CameraConfiguration[3]);
            }
            // & and | do not short-circuit, and & binds tighter than |, so this test reads (all
            // four CameraSelect values equal) OR ForceDefaultConfig.
            if ((_localCameraConfigurations[0].CameraSelect == _localCameraConfigurations[1].CameraSelect)
                        & (_localCameraConfigurations[1].CameraSelect == _localCameraConfigurations[2].CameraSelect)
                        & (_localCameraConfigurations[2].CameraSelect == _localCameraConfigurations[3].CameraSelect) | ForceDefaultConfig)
            {
                // The default covers the full 0 to 2048 range with threshold 15 and only the
                // end-of-line interrupt on. One template is retargeted for each camera and cloned
                // twice each time, so the request and the cache hold separate objects.
                var cc = new CameraConfiguration
                {
                    CameraSelect = CameraSelection.Camera1,
                    StartPixel = 0,
                    StopPixel = LINE_PIXEL_NUMBER,
                    TriggerThreshold = 15,
                    TruncateEnabled = false,
                    ComparatorEnabled = false,
                    EndOfLineInterruptEnabled = true,
                    TriggerInterruptEnabled = false,
                    DataGeneratorConfiguration = DataGeneratorConfiguration.DataIn,
                };
                _localCameraConfigurations.Clear();
                var localSetRequest = new SetCameraConfigurationRequest();
                localSetRequest.CameraConfiguration.Add(cc.Clone());
                _localCameraConfigurations.Add(cc.Clone());
                cc.CameraSelect = CameraSelection.Camera2;
                localSetRequest.CameraConfiguration.Add(cc.Clone());
                _localCameraConfigurations.Add(cc.Clone());
                cc.CameraSelect = CameraSelection.Camera3;
                localSetRequest.CameraConfiguration.Add(cc.Clone());
                _localCameraConfigurations.Add(cc.Clone());
                cc.CameraSelect = CameraSelection.Camera4;
                localSetRequest.CameraConfiguration.Add(cc.Clone());
                _localCameraConfigurations.Add(cc.Clone());
                _grpcService.HubInterface.SetCameraConfiguration(localSetRequest);
            }
            SynchTrackingControlFlagsUI();
        }

        /// <summary>
        /// Same read as GetOrMakeCameraConfig, without the default fallback. Used when the debug
        /// panel opens and by CommandUpdateTrackingConfig.
        /// </summary>
        private void GetCameraConfigAndUpdateTrackingUI()
        {
            List<CameraSelection> cameras = new List<CameraSelection>{CameraSelection.Camera1, CameraSelection.Camera2,
                                                              CameraSelection.Camera3, CameraSelection.Camera4};
            var localRequest = new GetCameraConfigurationRequest();
            localRequest.CamerasToGet.AddRange(cameras);
            var localResponse = _grpcService.HubInterface.GetCameraConfiguration(localRequest);

            if (localResponse != null)
            {
                _localCameraConfigurations.Clear();
                _localCameraConfigurations.Add(localResponse.CameraConfiguration[0]);
                _localCameraConfigurations.Add(localResponse.CameraConfiguration[1]);
                _localCameraConfigurations.Add(localResponse.CameraConfiguration[2]);
                _localCameraConfigurations.Add(localResponse.CameraConfiguration[3]);
            }
            SynchTrackingControlFlagsUI();

        }

        /// <summary>
        /// Puts the hub into detailed shot mode with a maximum object size of 11.5 and a 1000 ms
        /// full-shot timeout. Shots are handled by HandleDetailedShotDataReceived when the hub
        /// raises DetailedShotDataReceived.
        /// </summary>
        private void ArmDetailedShotMode()
        {
            SetTrackingModeRequest request = new SetTrackingModeRequest();
            request.TrackingMode = TrackingMode.DetailedShotMode;
            request.MaxObjectSizeInches = 11.5;
            request.FullShotTimeoutMilliseconds = 1000;
            _grpcService.HubInterface.SetTrackingMode(request);
        }

        /// <summary>
        /// Sets the trigger interrupt to NewState and the end-of-line interrupt to the opposite on
        /// every cached config, so the hub never gets both on or both off from here.
        /// </summary>
        private void SetTriggerInterruptState(Boolean NewState)
        {
            SetCameraConfigurationRequest localRequest = new SetCameraConfigurationRequest();
            foreach (CameraConfiguration cc in _localCameraConfigurations)
            {
                cc.TriggerInterruptEnabled = NewState;
                cc.EndOfLineInterruptEnabled = !NewState;
                localRequest.CameraConfiguration.Add(cc.Clone());
            }
            _grpcService.HubInterface.SetCameraConfiguration(localRequest);
        }

        private void SetEOLInterruptState(Boolean NewState)
        {
            SetCameraConfigurationRequest localRequest = new SetCameraConfigurationRequest();
            foreach (CameraConfiguration cc in _localCameraConfigurations)
            {
                cc.EndOfLineInterruptEnabled = NewState;
                cc.TriggerInterruptEnabled = !NewState;
                localRequest.CameraConfiguration.Add(cc.Clone());
            }
            _grpcService.HubInterface.SetCameraConfiguration(localRequest);
        }

        /// <summary>
        /// Same in-place-edit-and-clone pattern for the truncate flag only.
        /// </summary>
        private void SetTruncateState(Boolean NewState)
        {
            SetCameraConfigurationRequest localRequest = new SetCameraConfigurationRequest();
            foreach (CameraConfiguration cc in _localCameraConfigurations)
            {
                cc.TruncateEnabled = NewState;
                localRequest.CameraConfiguration.Add(cc.Clone());
            }
            _grpcService.HubInterface.SetCameraConfiguration(localRequest);
        }

        /// <summary>
        /// Copies camera 1's flags into the bound properties as the value for all four cameras; the
        /// guard keeps the setters from sending changes back. Setting TriggerInterruptEnable can
        /// flip EOLInterruptEnable through its exclusivity rule, so the explicit EOL assignment
        /// that follows sets the final value. Setting ShowComparatorOutput here also fetches a raw
        /// line.
        /// </summary>
        private void SynchTrackingControlFlagsUI()
        {
            _synchingUI = true;
            if (_localCameraConfigurations.Count > 0)
            {
                ShowComparatorOutput = _localCameraConfigurations[0].ComparatorEnabled;
                TriggerInterruptEnable = _localCameraConfigurations[0].TriggerInterruptEnabled;
                EOLInterruptEnable = _localCameraConfigurations[0].EndOfLineInterruptEnabled;
                TruncateEnable = _localCameraConfigurations[0].TruncateEnabled;
            }
            _synchingUI = false;
        }
        #endregion

        /// <summary>
        /// Creates the settings folder under common application data if it is missing. Then sets up
        /// an INI parser for LineView.ini that ignores case and puts no spaces around "=".
        /// </summary>
        private void ReadModeFromINI()
        {
            var LVAppDataFolder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Example Vendor\\G3LS");
            if (!System.IO.Directory.Exists(LVAppDataFolder))
            {
                System.IO.Directory.CreateDirectory(LVAppDataFolder);
            }
            String iniFile = System.IO.Path.Combine(LVAppDataFolder, "LineView.ini");
            FileIniDataParser parser = new FileIniDataParser();
            parser.Parser.Configuration.CaseInsensitive = true;
            parser.Parser.Configuration.AssigmentSpacer = "";
        }

        /// <summary>
        /// Publishes NavigateToSerialControlsEvent; this class does not navigate itself.
        /// </summary>
        private void LoadSerialControls()
        {
            this._eventAggregator.GetEvent<NavigateToSerialControlsEvent>().Publish();
        }

        /// <summary>
        /// Adds the pixel axis first, then the signal axis, then twelve hidden series grouped as
        /// cameras, baselines and references. Other methods reach the pixel axis as Axes[0], so the
        /// order in which the axes are added matters.
        /// </summary>
        private void InitializePlotModel()
        {
            #region Plot model

            _plotModel.LegendTitle = "Plot Legend";
            _plotModel.LegendOrientation = LegendOrientation.Horizontal;
            _plotModel.LegendPlacement = LegendPlacement.Inside;
            _plotModel.LegendPosition = LegendPosition.TopLeft;
            _plotModel.LegendBackground = OxyColor.FromAColor(200, OxyColors.White);
            _plotModel.LegendBorder = OxyColors.Black;


            var linearAxis1 = new LinearAxis();
            linearAxis1.Position = AxisPosition.Bottom;
            // The view starts at one line, 0 to 2048. Ring-buffer data extends beyond this and is
            // paged by zooming.
            linearAxis1.Maximum = LINE_PIXEL_NUMBER * 1;
            linearAxis1.Minimum = 0.0;
            linearAxis1.MajorGridlineStyle = LineStyle.Solid;
            linearAxis1.MinorGridlineStyle = LineStyle.Dot;
            linearAxis1.Title = "Pixel";
            linearAxis1.IntervalLength = 100;
            _plotModel.Axes.Add(linearAxis1);

            var linearAxis2 = new LinearAxis();
            linearAxis2.Position = AxisPosition.Left;
            // A range of -10 to 300 leaves a margin around byte values 0 to 255.
            linearAxis2.Maximum = 300;
            linearAxis2.Minimum = -10;
            linearAxis2.MajorGridlineStyle = LineStyle.Solid;
            linearAxis2.MinorGridlineStyle = LineStyle.Dot;
            linearAxis2.Title = "Signal";
            linearAxis2.IntervalLength = 50;
            _plotModel.Axes.Add(linearAxis2);

            #region Line series
            //Initialize the line series
            Cam1Line = new LineSeries
            {
                Title = "Cam 1",
                IsVisible = false,
                Color = OxyColor.FromRgb(0, 0, 0),
                CanTrackerInterpolatePoints = false,
                StrokeThickness = 1
            };
            _plotModel.Series.Add(Cam1Line);
            Cam2Line = new LineSeries
            {
                Title = "Cam 2",
                IsVisible = false,
                Color = OxyColor.FromRgb(255, 0, 0),
                CanTrackerInterpolatePoints = false,
                StrokeThickness = 1
            };
            _plotModel.Series.Add(Cam2Line);
            Cam3Line = new LineSeries
            {
                Title = "Cam 3",
                IsVisible = false,
                Color = OxyColor.FromRgb(0, 0, 255),
                CanTrackerInterpolatePoints = false,
                StrokeThickness = 1
            };
            _plotModel.Series.Add(Cam3Line);
            Cam4Line = new LineSeries
            {
                Title = "Cam 4",
                IsVisible = false,
                Color = OxyColor.FromRgb(200, 0, 255),
                CanTrackerInterpolatePoints = false,
                StrokeThickness = 1
            };
            _plotModel.Series.Add(Cam4Line);

            Cam1BaseLine = new LineSeries
            {
                Title = "Cam 1 Baseline",
                IsVisible = false,
                Color = OxyColor.FromRgb(255, 100, 0),
                CanTrackerInterpolatePoints = false,
                StrokeThickness = 3
            };
            _plotModel.Series.Add(Cam1BaseLine);
            Cam2BaseLine = new LineSeries
            {
                Title = "Cam 2 Baseline",
                IsVisible = false,
                Color = OxyColor.FromRgb(255, 100, 0),
                CanTrackerInterpolatePoints = false,
                StrokeThickness = 3
            };
            _plotModel.Series.Add(Cam2BaseLine);
            Cam3BaseLine = new LineSeries
            {
                Title = "Cam 3 Baseline",
                IsVisible = false,
                Color = OxyColor.FromRgb(255, 100, 0),
                CanTrackerInterpolatePoints = false,
                StrokeThickness = 3
            };
            _plotModel.Series.Add(Cam3BaseLine);
            Cam4BaseLine = new LineSeries
            {
                Title = "Cam 4 Baseline",
                IsVisible = false,
                Color = OxyColor.FromRgb(255, 100, 0),
                CanTrackerInterpolatePoints = false,
                StrokeThickness = 3
            };
            _plotModel.Series.Add(Cam4BaseLine);

            Cam1RefLine = new LineSeries
            {
                Title = "Cam 1 Reference",
                IsVisible = false,
                Color = OxyColor.FromRgb(0, 125, 10),
                CanTrackerInterpolatePoints = false,
                StrokeThickness = 3
            };
            _plotModel.Series.Add(Cam1RefLine);
            Cam2RefLine = new LineSeries
            {
                Title = "Cam 2 Reference",
                IsVisible = false,
                Color = OxyColor.FromRgb(0, 125, 10),
                CanTrackerInterpolatePoints = false,
                StrokeThickness = 3
            };
            _plotModel.Series.Add(Cam2RefLine);
            Cam3RefLine = new LineSeries
            {
                Title = "Cam 3 Reference",
                IsVisible = false,
                Color = OxyColor.FromRgb(0, 125, 10),
                CanTrackerInterpolatePoints = false,
                StrokeThickness = 3
            };
            _plotModel.Series.Add(Cam3RefLine);
            Cam4RefLine = new LineSeries
            {
                Title = "Cam 4 Reference",
                IsVisible = false,
                Color = OxyColor.FromRgb(0, 125, 10),
                CanTrackerInterpolatePoints = false,
                StrokeThickness = 3
            };
            _plotModel.Series.Add(Cam4RefLine);
            #endregion // line series

            #endregion // Plot model
            // Alt-drag zooms to a rectangle, Shift-drag pans, and a left double-click resets the
            // axes.
            var controller = new PlotController();
            controller.BindMouseDown(OxyMouseButton.Left, OxyModifierKeys.Alt, PlotCommands.ZoomRectangle);
            controller.BindMouseDown(OxyMouseButton.Left, OxyModifierKeys.Shift, PlotCommands.PanAt);
            controller.BindMouseDown(OxyMouseButton.Left, OxyModifierKeys.None, 2, PlotCommands.ResetAt);
            this._plotController = controller;

            _plotModel.MouseDown += delegate (object sender, OxyMouseDownEventArgs eventArgs)
            {
                if (eventArgs.ClickCount == 2)
                {
                    ZinqFilePointerString = ZinqFilePointerString != "Open file first" ? "Ring Buffer Line 1" : ZinqFilePointerString;
                    UpdateFrameData(0);
                }
            };
            // A tracker hit records the pixel and series for UpdateMinMax and restarts the min and
            // max at the hit value. Hits on reference or baseline series clear the live readout
            // instead.
            _plotModel.TrackerChanged += delegate (object sender, TrackerEventArgs eventArgs)
            {
                if (eventArgs.HitResult != null)
                {
                    StaticTrackerValueString = eventArgs.HitResult.Text ?? "";
                    _tracking_pixelValue = (Int32)eventArgs.HitResult.DataPoint.X;
                    _tracking_SeriesTitle = eventArgs.HitResult.Series.Title;
                    if (_tracking_SeriesTitle.Contains("Reference") || _tracking_SeriesTitle.Contains("Baseline"))
                    {
                        RealTimeSignalValueString = "@RESET";
                        return;
                    }
                    _tracking_signalMax = _tracking_signalMin = (Int32)eventArgs.HitResult.DataPoint.Y;
                    RealTimeSignalValueString = MakeSignalInfoString(eventArgs.HitResult.Series.Title, _tracking_pixelValue, (Int32)eventArgs.HitResult.DataPoint.Y, _tracking_signalMin, _tracking_signalMax);
                }
            };
        }

        private void HideAllSeries()
        {
            foreach (var ls in _plotModel.Series) { ls.IsVisible = false; }
        }

        /// <summary>
        /// Recomputes visibility for all twelve series. Camera lines follow their check boxes;
        /// baselines and references appear only when their toggle is on and exactly one camera is
        /// checked. UpdateData is passed to InvalidatePlot so the series data is re-read on the
        /// next render.
        /// </summary>
        private void RefreshPlot(Boolean UpdateData = true)
        {
            HideAllSeries();
            Cam1Line.IsVisible = Camera1Checked;
            Cam2Line.IsVisible = Camera2Checked;
            Cam3Line.IsVisible = Camera3Checked;
            Cam4Line.IsVisible = Camera4Checked;
            Cam1BaseLine.IsVisible = Camera1Checked && ShowBaselines && ActiveCamCount == 1;
            Cam2BaseLine.IsVisible = Camera2Checked && ShowBaselines && ActiveCamCount == 1;
            Cam3BaseLine.IsVisible = Camera3Checked && ShowBaselines && ActiveCamCount == 1;
            Cam4BaseLine.IsVisible = Camera4Checked && ShowBaselines && ActiveCamCount == 1;
            Cam1RefLine.IsVisible = Camera1Checked && ShowReferences && ActiveCamCount == 1;
            Cam2RefLine.IsVisible = Camera2Checked && ShowReferences && ActiveCamCount == 1;
            Cam3RefLine.IsVisible = Camera3Checked && ShowReferences && ActiveCamCount == 1;
            Cam4RefLine.IsVisible = Camera4Checked && ShowReferences && ActiveCamCount == 1;
            _plotModel.InvalidatePlot(UpdateData);
            // After a file load or during a dump, every redraw also runs UpdateFrameData, which
            // needs at least 2048 points in every camera series.
            UpdateFrameData((int)_plotModel.Axes[0].ActualMinimum);

        }

        /// <summary>
        /// Unpacks the event payload. This runs on the thread that raised the event, and
        /// ParseDetailedShotData edits plotted series directly.
        /// </summary>
        private void HandleDetailedShotDataReceived(object sender, G3LS_Plugin.DetailedShotDataEventArgs eventArgs)
        {
            var detailedShotData = eventArgs.theDetailedShot;
            ParseDetailedShotData(detailedShotData);
        }

        /// <summary>
        /// Replaces each camera's ring buffer, reference series (taken from the shot's baseline)
        /// and metadata with the shot's contents, and shows the result text. It then rotates all
        /// four buffers so the frame with the earliest first-active frame comes first, stores the
        /// shot for saving, and shows frame 0. Cameras missing from the shot keep their previous
        /// buffers.
        /// </summary>
        private void ParseDetailedShotData(DetailedShotData detailedShotData)
        {
            List<DetailedCameraData> detailedCameraData = new List<DetailedCameraData>(detailedShotData.DetailedCameraData);
            foreach (var cameraData in detailedCameraData)
            {
                var cameraLinePoints = new List<DataPoint>();
                var cameraReferenceLinePoints = new List<DataPoint>();
                var cameraMetadata = new List<SingleFrameMetaData>();

                // Each call fills new lists, so the buffers below are swapped in whole and never
                // mixed with earlier shots.
                UpdateCameraDataFromDetailedShotData(ref cameraLinePoints, ref cameraReferenceLinePoints, ref cameraMetadata, cameraData);

                switch (cameraData.CameraSelection)
                {
                    case CameraSelection.Camera1:
                        this._ringBufferCam1Line.Clear();
                        this._ringBufferCam1Line.AddRange(cameraLinePoints);
                        this.Cam1RefLine.Points.Clear();
                        this.Cam1RefLine.Points.AddRange(cameraReferenceLinePoints);
                        this._cam1LineMetadata.Clear();
                        this._cam1LineMetadata.AddRange(cameraMetadata);
                        break;
                    case CameraSelection.Camera2:
                        this._ringBufferCam2Line.Clear();
                        this._ringBufferCam2Line.AddRange(cameraLinePoints);
                        this.Cam2RefLine.Points.Clear();
                        this.Cam2RefLine.Points.AddRange(cameraReferenceLinePoints);
                        this._cam2LineMetadata.Clear();
                        this._cam2LineMetadata.AddRange(cameraMetadata);
                        break;
                    case CameraSelection.Camera3:
                        this._ringBufferCam3Line.Clear();
                        this._ringBufferCam3Line.AddRange(cameraLinePoints);
                        this.Cam3RefLine.Points.Clear();
                        this.Cam3RefLine.Points.AddRange(cameraReferenceLinePoints);
                        this._cam3LineMetadata.Clear();
                        this._cam3LineMetadata.AddRange(cameraMetadata);
                        break;
                    case CameraSelection.Camera4:
                        this._ringBufferCam4Line.Clear();
                        this._ringBufferCam4Line.AddRange(cameraLinePoints);
                        this.Cam4RefLine.Points.Clear();
                        this.Cam4RefLine.Points.AddRange(cameraReferenceLinePoints);
                        this._cam4LineMetadata.Clear();
                        this._cam4LineMetadata.AddRange(cameraMetadata);
                        break;
                }
            }

            switch (detailedShotData.DetailedShotResult)
            {
                case DetailedShotResult.SuccessfulShot:
                    this.DetailedShotResultString = "Complete Shot";
                    break;
                case DetailedShotResult.SamePlaneTimeout:
                    this.DetailedShotResultString = "Same Plane Timeout";
                    break;
                case DetailedShotResult.FullShotTimeout:
                    this.DetailedShotResultString = "Full Shot Timeout";
                    break;
                case DetailedShotResult.ShotCalculationError:
                    this.DetailedShotResultString = "Shot Calculation Error";
                    break;
                default:
                    this.DetailedShotResultString = "Unknown Result";
                    break;
            }

            // Turning references on redraws before the buffers are rotated; the final RefreshPlot
            // shows the shifted data.
            this.ShowReferences = true;

            int firstActiveFrameIndex = this.DetermineFirstActiveFrame();

            
            // Index 0 means either no active frame was found or it is already first, so no
            // rotation is needed.
            if (firstActiveFrameIndex != 0)
            {
                List<DataPoint> tempList = new List<DataPoint>();

                tempList = ShiftList(this._ringBufferCam1Line, firstActiveFrameIndex);
                this._ringBufferCam1Line.Clear();
                this._ringBufferCam1Line.AddRange(tempList);
                
                tempList = ShiftList(this._ringBufferCam2Line, firstActiveFrameIndex);
                this._ringBufferCam2Line.Clear();
                this._ringBufferCam2Line.AddRange(tempList);

                tempList = ShiftList(this._ringBufferCam3Line, firstActiveFrameIndex);
                this._ringBufferCam3Line.Clear();
                this._ringBufferCam3Line.AddRange(tempList);

                tempList = ShiftList(this._ringBufferCam4Line, firstActiveFrameIndex);
                this._ringBufferCam4Line.Clear();
                this._ringBufferCam4Line.AddRange(tempList);
            }

            this._detailedShotData = detailedShotData;

            this.RingBufferLoaded = true;
            // Sets index 0, which reloads the view even if the index was already 0, because the
            // setter always reloads. This happens only when all four buffers are non-empty;
            // otherwise the visible series keep their earlier contents.
            ResetRingBufferIndexAndPan();
            UpdateFrameData((int)_plotModel.Axes[0].ActualMinimum);
            this.RefreshPlot(true);
        }

        /// <summary>
        /// Writes the last detailed shot in protobuf binary form, which
        /// LoadDetailedShotDataFromDisk can parse back. The suggested name is the local time in the
        /// app's test time format plus "_Detailed_Shot.bin". The folder under common application
        /// data is created if missing. Saving before any shot writes an empty message.
        /// </summary>
        private void SaveDetailedShotDataToDisk()
        {
            String LVAppDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Example Vendor", "G3LS", "Detailed Shot Data");
            string suggestedFileName = Path.Combine(new[] { DateTime.UtcNow.ToLocalTime().ToString(Constants.TEST_TIME_FORMAT_STRING) + "_Detailed_Shot.bin" });

            Directory.CreateDirectory(LVAppDataFolder);
            SaveFileDialog dlg = new SaveFileDialog
            {
                Title = "Save Detaild Shot to Disk",
                DefaultExt = ".bin", // Default file extension
                Filter = "Detailed Shot Bin (*.bin)|*.bin" + "|All files (*.*)|*.*", // Filter files by extension
                InitialDirectory = LVAppDataFolder,
                FileName = suggestedFileName,
            };
            String saveFilePath;
            if (dlg.ShowDialog() == true)
            {
                saveFilePath = dlg.FileName;
            }
            else
            {
                return;
            }

            using (Stream stream = File.Create(saveFilePath))
            {
                this._detailedShotData.WriteTo(stream);
            }
        }

        /// <summary>
        /// Parses the file as DetailedShotData and passes it through ParseDetailedShotData as if it
        /// had just arrived. RingBufferDataFileLoaded is set first so UpdateFrameData will decode
        /// metadata. Only SerializationException is rewrapped; other parse errors propagate to the
        /// command's caller.
        /// </summary>
        private void LoadDetailedShotDataFromDisk()
        {
            String filePath = "";
            OpenFileDialog dlg = new OpenFileDialog
            {
                Title = "Open Detailed Shot Data",
                FileName = "",
                DefaultExt = "*.bin", // Default file extension
                Filter = "Detailed Shot Data (*.bin)|*.bin" + "|All files (*.*)|*.*" // Filter files by extension
            };
            if (dlg.ShowDialog() == true)
            {
                filePath = dlg.FileName;
            }
            else { return; }

            using (StreamReader detailedDataStream = new StreamReader(filePath))
            {
                try
                {
                    var tmpDetailedData = DetailedShotData.Parser.ParseFrom(detailedDataStream.BaseStream);
                    this.RingBufferDataFileLoaded = true;
                    ParseDetailedShotData(tmpDetailedData);
                }
                catch (SerializationException ex)
                {
                    throw new SerializationException(ex.ToString() + "\n" + ex.Source);
                }
            }
        }

        /// <summary>
        /// Searches the per-frame metadata of all four cameras for the smallest non-zero
        /// FirstActiveFrame that equals its own FrameNumber, and returns that frame's index. If
        /// cameras 1 and 3 both report frame 7, at indices 12 and 40, index 12 is returned, because
        /// the strict comparison keeps the first one found. Returns 0 when nothing matches or the
        /// four metadata lists differ in length.
        /// </summary>
        private int DetermineFirstActiveFrame()
        {
            UInt32 lowestActiveFrame = UInt32.MaxValue;
            int lowestActiveFrameIndex = 0;
            if (this._cam1LineMetadata.Count == this._cam2LineMetadata.Count && 
                this._cam1LineMetadata.Count == this._cam3LineMetadata.Count &&
                this._cam1LineMetadata.Count == this._cam4LineMetadata.Count) // all cameras should have the same metadata count. Finding the FA frame in any will be equal to all linescan cameras.
            {
                for (int i = 0; i < _cam1LineMetadata.Count; i++)
                {
                    var fa1 = _cam1LineMetadata[i].FirstActiveFrame;
                    var fn1 = _cam1LineMetadata[i].FrameNumber;
                    var fa2 = _cam2LineMetadata[i].FirstActiveFrame;
                    var fn2 = _cam2LineMetadata[i].FrameNumber;
                    var fa3 = _cam3LineMetadata[i].FirstActiveFrame;
                    var fn3 = _cam3LineMetadata[i].FrameNumber;
                    var fa4 = _cam4LineMetadata[i].FirstActiveFrame;
                    var fn4 = _cam4LineMetadata[i].FrameNumber;

                    if (fa1 != 0 && fa1 < lowestActiveFrame && fa1 == fn1)
                    {
                        lowestActiveFrame = fa1;
                        lowestActiveFrameIndex = i;
                    }
                    if (fa2 != 0 && fa2 < lowestActiveFrame && fa2 == fn2)
                    {
                        lowestActiveFrame = fa2;
                        lowestActiveFrameIndex = i;
                    }
                    if (fa3 != 0 && fa3 < lowestActiveFrame && fa3 == fn3)
                    {
                        lowestActiveFrame = fa3;
                        lowestActiveFrameIndex = i;
                    }
                    if (fa4 != 0 && fa4 < lowestActiveFrame && fa4 == fn4)
                    {
                        lowestActiveFrame = fa4;
                        lowestActiveFrameIndex = i;
                    }
                }
                
                Log.Record(LineViewLogLevel.DEBUG, LineViewLogCategory.Grpc, String.Format("Lowest active frame was found at Frame Number {0}, at index {1}", lowestActiveFrame, lowestActiveFrameIndex));
            }
            else
            {
                Log.Record(LineViewLogLevel.DEBUG, LineViewLogCategory.Grpc, String.Format("Metadata from Detailed Shot Data is not all equal: 1={0}, 2={1}, 3={2}, 4={3}", this._cam1LineMetadata.Count, this._cam2LineMetadata.Count, this._cam3LineMetadata.Count, this._cam4LineMetadata.Count));
            }

            return lowestActiveFrameIndex;
        }

        /// <summary>
        /// Rotates a list left by whole frames, moving startIndex * 2048 items from the front to
        /// the back. With 100 frames and startIndex 3, items 6144 onward come first, followed by 0
        /// to 6143. Throws when the start lies outside the list, which includes any start on an
        /// empty list.
        /// </summary>
        private static List<T> ShiftList<T>(List<T> originalList, int startIndex)
        {
            // start index is a frame index, convert it to a pixel position
            var startPixel = startIndex * LINE_PIXEL_NUMBER;
            if (startPixel < 0 || startPixel >= originalList.Count)
            {
                throw new ArgumentOutOfRangeException("startPixel", "Start index must be within the bounds of the list.");
            }

            List<T> firstPart = originalList.GetRange(startPixel, originalList.Count - startPixel);
            List<T> secondPart = originalList.GetRange(0, startPixel);
            firstPart.AddRange(secondPart);

            return firstPart;
        }

        /// <summary>
        /// Fills three lists owned by the caller from one camera's shot data. Raw bytes become
        /// points numbered across all frames, baseline bytes become reference points, and metadata
        /// entries are copied. Each list is cleared first, so passing a used list replaces its
        /// contents instead of adding to them.
        /// </summary>
        private void UpdateCameraDataFromDetailedShotData(ref List<DataPoint> cameraLinePoints, ref List<DataPoint> cameraReferenceLinePoints, ref List<SingleFrameMetaData> cameraMetadata, DetailedCameraData detailedCamData)
        {
            cameraLinePoints.Clear();
            int i = 0;
            foreach (var b in detailedCamData.RawRingBufferLines)
            {
                cameraLinePoints.Add(new DataPoint(i, b));
                i++;
            }

            cameraReferenceLinePoints.Clear();
            i = 0;
            foreach (var b in detailedCamData.BaselineData.BaselineData_)
            {
                cameraReferenceLinePoints.Add(new DataPoint(i, b));
                i++;
            }

            cameraMetadata.Clear();
            foreach (var m in detailedCamData.Metadata)
            {
                cameraMetadata.Add(m);
            }
        }
        #endregion

        #region NavigationAware
        /// <summary>
        /// Each time the view is shown in release mode, with debug controls hidden and a live
        /// connection, the hub goes back to LineOfData tracking. The visibility flag set here lets
        /// later reconnects do the same.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (Settings.IsModeRelease && !IsDebugVisible && GRPCConnected)
            {
                this._grpcService.SetTrackingMode(new SetTrackingModeRequest { TrackingMode = TrackingMode.LineOfData});
            }
            profileViewVisible = true;
        }

        /// <summary>
        /// Returning true makes Prism reuse this instance for every navigation to the view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Clearing the flag stops reconnects from changing the tracking mode while the view is
            // hidden.
            profileViewVisible = false;
        }

        #endregion

        /// <summary>
        /// Filter choices read by ApplyFilters. NONE skips filtering, and each other value selects
        /// one branch of its switch.
        /// </summary>
        public enum FilterType
        {
            NONE = 0,
            IIR_LP = 1,
            FIR_LP3 = 2,
            FIR_LP5 = 3,
            IIR_HP = 4,
            FIR_HP3 = 5,
            FIR_HP5 = 6,
        }
    }
}
