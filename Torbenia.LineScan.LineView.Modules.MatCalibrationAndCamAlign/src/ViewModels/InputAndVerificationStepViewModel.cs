/*
 * Backs the calibration step in which the user enters the image dimensions, watches each camera's
 * line signal against a predicted target pixel, and saves an adjusted system calibration to the
 * hub. Event-aggregator subscriptions feed it three kinds of input: middle-pixel messages, which
 * fill the plot and a per-camera dictionary; new pre-calibration data and initial curves; and
 * replacement-camera changes. The camera selection setters move the target-line annotation and
 * call RefreshPlot, which decides series visibility. Continue runs SaveCalibrationToHub. That
 * method needs all four middle pixels and parsable dimensions, shifts each curve so its middle
 * pixel maps to the floor-marker angle, writes and verifies the result, and then archives backup
 * files.
 */
using Torbenia.G3Ls;
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.EventArgs;
using Torbenia.LineScan.LineView.Core.Events;
using static Torbenia.LineScan.LineView.Core.G3LSAlignment;
using static Torbenia.LineScan.LineView.Core.G3LSCalibration;
using static Torbenia.LineScan.LineView.Core.G3LSLineViewEnums;
using static Torbenia.LineScan.LineView.Core.Log;
using Torbenia.LineScan.LineView.Core.Services;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.WellKnownTypes;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.ViewModels
{
    public class InputAndVerificationStepViewModel : BindableBase, IBaseStepViewModel, INotifyDataErrorInfo
    {

        /// <summary>
        /// Hub client. Its Connected flag seeds GRPCConnected once in the constructor. Every hub
        /// read and write made during the save goes through its HubInterface.
        /// </summary>
        private IG3lsHubGrpcClients _grpcService;
        private AwsService _awsService;
        /// <summary>
        /// Used in both directions. The constructor subscribes to six events that feed this step,
        /// and the commands and the save publish loop, navigation, stepper and manufacturing-info
        /// events back out. It is also passed to SaveCalToIniFile.
        /// </summary>
        private IEventAggregator _eventAggregator;
        /// <summary>
        /// Working pre-calibration. A NewPreCalibrationDataReadyForSteps event replaces the
        /// reference outright, and ParseNewInitialCalibrationData rewrites its camera curves. The
        /// save reads curves, VLO and HLO from it and then edits its CalibrationData in place.
        /// </summary>
        private PreCalibrationData _preCalibrationData;
        /// <summary>
        /// Snapshot taken at construction and not reassigned anywhere else in this class. Only the
        /// target-pixel prediction reads it.
        /// </summary>
        private PreCalibrationData _originalPreCalibrationData;

        Google.Protobuf.Collections.RepeatedField<CalCurvePoint> _initialCam1CalPoints;
        Google.Protobuf.Collections.RepeatedField<CalCurvePoint> _initialCam2CalPoints;
        Google.Protobuf.Collections.RepeatedField<CalCurvePoint> _initialCam3CalPoints;
        Google.Protobuf.Collections.RepeatedField<CalCurvePoint> _initialCam4CalPoints;

        /// <summary>
        /// Latest final-alignment message per camera. A new message for a camera overwrites the old
        /// one, so the save uses whichever middle pixel arrived last for each of the four keys.
        /// </summary>
        Dictionary<CameraSelection, FinalCameraAlignEventMessage> _finalMiddlePixelDictionary;

        /// <summary>
        /// These are static so that the instance initializer of camColorDict can read them, because
        /// a C# field initializer cannot refer to an instance field. The line series use the same
        /// colours, so the target line takes the colour of the selected camera's trace.
        /// </summary>
        private static OxyColor _cam1Color = OxyColor.FromRgb(0, 0, 0);
        private static OxyColor _cam2Color = OxyColor.FromRgb(255, 0, 0);
        private static OxyColor _cam3Color = OxyColor.FromRgb(0, 0, 255);
        private static OxyColor _cam4Color = OxyColor.FromRgb(200, 000, 255);

        /// <summary>
        /// Supplied by the owner and invoked only during a save. The order is: existing hub
        /// calibration, then the backup directory path, then the replacement flag, then the
        /// proposed calibration. Each is invoked with ?. so a null callback is skipped.
        /// </summary>
        private readonly Action<CalibrationData> _existingCalibrationDataCallback;
        private readonly Action<CalibrationData> _proposedCalibrationDataCallback;
        private readonly Action<string> _incompleteCalBackupDirStringCallback;
        private readonly Action<Boolean> _isCameraReplacementCallback;

        /// <summary>
        /// Both dictionaries get all four camera keys in the constructor. Afterwards keys are only
        /// overwritten, never removed. The flag decides whether the save takes a camera's curve
        /// from the replacement data or from the working pre-calibration.
        /// </summary>
        private Dictionary<CameraSelection, Boolean> _usingReplacementCamerasDict;
        private Dictionary<CameraSelection, ReplacementCameraData> _replacementCameraCalDataDict;

        /// <summary>
        /// AddAnnotations reads this with the indexer, so a selection outside these four keys would
        /// throw KeyNotFoundException.
        /// </summary>
        private Dictionary<CameraSelection, OxyColor> camColorDict = new Dictionary<CameraSelection, OxyColor>()
        {
            { CameraSelection.Camera1, _cam1Color},
            { CameraSelection.Camera2, _cam2Color},
            { CameraSelection.Camera3, _cam3Color},
            { CameraSelection.Camera4, _cam4Color},

        };

        /// <summary>
        /// Booth geometry shared with other steps. Width, height and gimbal recess feed the
        /// target-pixel prediction and the floor-marker angle. Together with the two plane
        /// distances, they are written into the calibration in hundredths. The whole object is
        /// passed on when navigating to low-level calibration.
        /// </summary>
        private readonly ISimDimensionState _state;

        #region Button Commands
        private DelegateCommand _loop_control; // starts or stops the image loop
        /// <summary>
        /// Each command is built on its first read and cached, so a view binding gets the same
        /// instance on every later read.
        /// </summary>
        public DelegateCommand LoopControlCommand => _loop_control ?? (_loop_control = new DelegateCommand(Start_Stop_Loop));
        private DelegateCommand _commandBackOverviewStepper;
        public DelegateCommand CommandBackOverviewStepper => _commandBackOverviewStepper ?? (_commandBackOverviewStepper = new DelegateCommand(BackOverviewAlignStepper));
        private DelegateCommand _commandContinueOverviewStepper;
        public DelegateCommand CommandContinueOverviewStepper => _commandContinueOverviewStepper ?? (_commandContinueOverviewStepper = new DelegateCommand(ContinueOverviewStepper));
        private DelegateCommand _commandLowLevelCal;
        public DelegateCommand CommandLowLevelCal => _commandLowLevelCal ?? (_commandLowLevelCal = new DelegateCommand(PerformLowLevelCalibration));
        #endregion

        #region Model Values

        /// <summary>
        /// Holds a LineData buffer and tilt state for each camera. UpdatePlotModelFromLineData
        /// fills the buffers from middle-pixel messages, and GetTiltData runs peak detection on
        /// them.
        /// </summary>
        public G3LSAlignment G3LSAln { get; set; }
        /// <summary>
        /// Built in InitializePlotModel and added to _plotModel as its first four series, followed
        /// by the four peak series. They are null until that call, so any code that touches them
        /// must run after construction.
        /// </summary>
        public LineSeries Cam1Line { get; private set; }
        public LineSeries Cam2Line { get; private set; }
        public LineSeries Cam3Line { get; private set; }
        public LineSeries Cam4Line { get; private set; }

        /// <summary>
        /// Dotted overlays whose points GetTiltData writes from the detected peaks. Their
        /// visibility follows both the camera's selection flag and PlotDetectedPeaks.
        /// </summary>
        public LineSeries Cam1Peaks { get; private set; }
        public LineSeries Cam2Peaks { get; private set; }
        public LineSeries Cam3Peaks { get; private set; }
        public LineSeries Cam4Peaks { get; private set; }

        private string _inputAndVerificationInstructions = "";
        public string InputAndVerificationInstructions
        {
            get { return _inputAndVerificationInstructions; }
            set { SetProperty(ref _inputAndVerificationInstructions, value); }
        }

        /// <summary>
        /// LoopStateString rewrites this label later. Start_Stop_Loop sets it from the new Looping
        /// value, StepEntered sets the STOP text and StepExited sets the START text.
        /// </summary>
        private string _looping_state_string = "Continuous Scan - STOP"; // used to label the "Loop" control button
        private bool _not_looping = true;
        /// <summary>
        /// Becomes true only after the hub has accepted and verified a calibration.
        /// SaveCalibrationToHub clears it at the start of every attempt.
        /// </summary>
        private bool _hubSaveSuccess = false;
        private bool _grpcConnected = false;
        private bool _debugViewVisible = false;
        private bool _isLLCVisible = false;

        /// <summary>
        /// The four flags are independent, so several cameras can be selected at once. RefreshPlot
        /// then shows each selected trace. The single target line keeps the pixel and colour of the
        /// camera selected last.
        /// </summary>
        private bool _camera_1_selected = false;
        private bool _camera_2_selected = false;
        private bool _camera_3_Selected = false;
        private bool _camera_4_Selected = false;

        #endregion

        #region Public View Data Bindings

        public bool HubSaveSuccess
        {
            get { return _hubSaveSuccess; }
            set
            {
                SetProperty(ref _hubSaveSuccess, value);

            }
        }

        public bool DebugViewVisible
        {
            get { return _debugViewVisible; }
            // DebugViewHidden is computed and has no backing field, so its change notice has to be
            // raised here by hand.
            set { SetProperty(ref _debugViewVisible, value); RaisePropertyChanged(nameof(DebugViewHidden)); }
        }

        public bool DebugViewHidden => !DebugViewVisible;

        public bool GRPCConnected
        {
            get { return _grpcConnected; }
            set
            {
                SetProperty(ref _grpcConnected, value);

            }
        }

        public bool IsLLCVisible
        {
            get { return _isLLCVisible; }
            set
            {
                SetProperty(ref _isLLCVisible, value);
                this.RaisePropertyChanged("IsLLCVisible");

            }
        }

        /// <summary>
        /// Selecting a camera moves the target line to its predicted pixel and colour. Deselecting
        /// only refreshes visibility.
        /// </summary>
        public bool Camera1Selected
        {
            get { return _camera_1_selected; }
            set
            {
                SetProperty(ref _camera_1_selected, value);
                if (value)
                {
                    // The order matters: the pixel is computed first because AddAnnotations reads
                    // TargetCenterPixelX. Swapped, the line would sit at the previous camera's
                    // pixel. If the hub is not connected or the prediction fails, the line stays
                    // at the old pixel but takes the new camera's colour.
                    UpdateCenterPixelValueFromCameraChanged(CameraSelection.Camera1);
                    AddAnnotations(TargetCenterPixelX, CameraSelection.Camera1);
                }

                // This also runs on deselect, so clearing the flag hides this camera's line and
                // peaks. Passing false only redraws and does not make OxyPlot re-read the series
                // points.
                RefreshPlot(false);
            }
        }

        public bool Camera2Selected
        {
            get { return _camera_2_selected; }
            set
            {
                SetProperty(ref _camera_2_selected, value);

                if (value)
                {
                    UpdateCenterPixelValueFromCameraChanged(CameraSelection.Camera2);
                    AddAnnotations(TargetCenterPixelX, CameraSelection.Camera2);
                }

                RefreshPlot(false);
            }
        }

        public bool Camera3Selected
        {
            get { return _camera_3_Selected; }
            set
            {
                SetProperty(ref _camera_3_Selected, value);
                if (value)
                {
                    UpdateCenterPixelValueFromCameraChanged(CameraSelection.Camera3);
                    AddAnnotations(TargetCenterPixelX, CameraSelection.Camera3);
                }
                RefreshPlot(false);
            }
        }

        public bool Camera4Selected
        {
            get { return _camera_4_Selected; }
            set
            {
                SetProperty(ref _camera_4_Selected, value);

                if (value)
                {
                    UpdateCenterPixelValueFromCameraChanged(CameraSelection.Camera4);
                    AddAnnotations(TargetCenterPixelX, CameraSelection.Camera4);
                }

                RefreshPlot(false);
            }
        }

        private bool _looping = false;

        /// <summary>
        /// Every set, even to the same value, publishes a loop request to the main window with the
        /// new state.
        /// </summary>
        public bool Looping
        {
            get { return _looping; }
            set
            {
                SetProperty(ref _looping, value);
                // NotLooping is kept as the inverse of Looping here. Nothing else in this class
                // sets it, apart from its own public setter.
                NotLooping = !_looping;

                //Inform main window we're starting or stopping a loop
                _eventAggregator.GetEvent<ModuleLoopingRequestEvent>().Publish(
                    new Tuple<G3lsHubGrpcClientService.ModuleRequestToLoop, bool>(
                        G3lsHubGrpcClientService.ModuleRequestToLoop.MODULE_MAT_CALIBRATION, value)
                    );
            }
        }

        public string LoopStateString
        {
            get { return _looping_state_string; }
            set { SetProperty(ref _looping_state_string, value); }
        }

        public bool NotLooping
        {
            get { return _not_looping; }
            set { SetProperty(ref _not_looping, value); }
        }

        private bool _show_point_markers = true;

        public bool ShowPointMarkers
        {
            get { return _show_point_markers; }
            set
            {
                SetProperty(ref _show_point_markers, value);
                // This assumes every series on the model is a LineSeries. Any other series type
                // would cause an invalid cast.
                foreach (LineSeries ls in _plotModel.Series)
                {
                    // Turning markers on uses squares and turning them off uses none. The size is
                    // reset to 2.0 on every change either way, and it has no visible effect while
                    // the type is None.
                    ls.MarkerType = _show_point_markers ? MarkerType.Square : MarkerType.None;
                    ls.MarkerSize = 2.0;
                }

                RefreshPlot(false);
            }
        }

        private bool _plot_detected_peaks = true;
        public bool PlotDetectedPeaks
        {
            get { return _plot_detected_peaks; }
            set
            {
                SetProperty(ref _plot_detected_peaks, value);

                // RefreshPlot ties peak-series visibility to this flag, so a redraw is enough to
                // show or hide the peaks of every selected camera.
                RefreshPlot(false);
            }
        }

        //Check for simulator dimension entries before enabling
        private bool _haveSimDimensions = false;
        public bool HaveSimDimensions
        {
            get { return _haveSimDimensions; }
            // DoNotHaveSimDimensions is computed from the same field, so its change notice is
            // raised here by hand.
            set { SetProperty(ref _haveSimDimensions, value); this.RaisePropertyChanged("DoNotHaveSimDimensions"); }
        }

        public bool DoNotHaveSimDimensions
        {
            get { return !_haveSimDimensions; }
        }

        private string _imageHeightText = "";
        public string ImageHeightText
        {
            get { return _imageHeightText; }
            // Every edit revalidates all three entries, not only this one, so each field's error
            // state and HaveSimDimensions are current after any keystroke. Example: height "2.5",
            // width "" and offset "0" flag the width as blank and leave HaveSimDimensions false.
            set { SetProperty(ref _imageHeightText, value); HaveSimDimensions = CheckIfAllInputsValid(); }
        }

        private string _imageWidthText = "";
        public string ImageWidthText
        {
            get { return _imageWidthText; }
            set { SetProperty(ref _imageWidthText, value); HaveSimDimensions = CheckIfAllInputsValid(); }
        }

        private string _imageOffsetFromFloorText = "";
        public string ImageOffsetFromFloorText
        {
            get { return _imageOffsetFromFloorText; }
            set { SetProperty(ref _imageOffsetFromFloorText, value); HaveSimDimensions = CheckIfAllInputsValid(); }
        }

        /// <summary>
        /// All three entries must parse. Height and width must be greater than 0, and the floor
        /// offset may be 0.
        /// </summary>
        private Boolean CheckIfAllInputsValid()
        {
            double imageHeight, imageWidth, imageOffsetFromFloor;
            Boolean isHeightValid = ValidateDecimal("ImageHeightText", ImageHeightText, out imageHeight);
            Boolean isWidthValid = ValidateDecimal("ImageWidthText", ImageWidthText, out imageWidth);
            Boolean isOffsetValid = ValidateDecimal("ImageOffsetFromFloorText", ImageOffsetFromFloorText, out imageOffsetFromFloor);

            // A value that parses but fails the range test records no error, so the field looks
            // valid while the result is false. Example: width "-1" parses to -1.0 and fails
            // imageWidth > 0. HaveSimDimensions becomes false with no message shown.
            return isHeightValid && isWidthValid && isOffsetValid &&
                imageHeight > 0 && imageWidth > 0 && imageOffsetFromFloor >= 0;
        }

        /// <summary>
        /// This records an error per key. An empty entry is flagged with a blank message, so the
        /// field is marked without text. A parsed entry clears its error. Parsing uses the current
        /// culture.
        /// </summary>
        private Boolean ValidateDecimal(string key, string value, out double outputValue)
        {
            Boolean isValid = false;
            outputValue = 0;
            // This throws NullReferenceException if value is null. The bound properties start as
            // "" and CleanStep resets them to "".
            if (value.Length == 0)
            {
                ICollection<string> validationErrors = new List<string>();
                validationErrors.Add("");
                // The indexer replaces any earlier list for the key, so each field holds at most
                // one message at a time.
                _validationErrors[key] = validationErrors;
                RaiseErrorsChanged(key);
            }
            else if (!Double.TryParse(value, out outputValue))
            {
                ICollection<string> validationErrors = new List<string>();
                validationErrors.Add("Please enter decimal value");
                _validationErrors[key] = validationErrors;
                RaiseErrorsChanged(key);
            }
            else
            {
                // Removing a key that is absent just returns false, so clearing a field that had
                // no error has no effect on the dictionary. ErrorsChanged is still raised for it.
                _validationErrors.Remove(key);
                RaiseErrorsChanged(key);
                isValid = true;
            }
            return isValid;
        }

        /// <summary>
        /// Errors keyed by property name. A key exists only while its field is blank or unparsable.
        /// A blank field holds a single empty message.
        /// </summary>
        private readonly Dictionary<string, ICollection<string>> _validationErrors = new Dictionary<string, ICollection<string>>();
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;
        /// <summary>
        /// WPF's binding engine responds to this event by calling GetErrors for the named property.
        /// With no subscribers, nothing is raised.
        /// </summary>
        private void RaiseErrorsChanged(string propertyName)
        {
            if (ErrorsChanged != null)
            {
                ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Returns null for an unknown property or one without errors. WPF then shows no error for
        /// it.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName) || !_validationErrors.ContainsKey(propertyName))
                return null;

            return _validationErrors[propertyName];
        }

        public bool HasErrors
        {
            // True while any of the three fields is blank or unparsable, including blank entries
            // that hold an empty message. Out-of-range values do not count, because they record no
            // error.
            get { return _validationErrors.Count > 0; }
        }

        private int _targetCenterPixelX;
        /// <summary>
        /// Set only by UpdateCenterPixelValueFromCameraChanged. Setting it does not move the line;
        /// AddAnnotations copies the value into the target-line annotation.
        /// </summary>
        public int TargetCenterPixelX
        {
            get { return _targetCenterPixelX; }
            set { SetProperty(ref _targetCenterPixelX, value); }
        }

        #endregion

        /// <summary>
        /// Created once in the constructor and then filled by InitializePlotModel with two axes,
        /// eight series and the target-line annotation. The private setter means only this class
        /// assigns it.
        /// </summary>
        public PlotModel _plotModel { get; private set; }
        public PlotController _plotController { get; private set; }

        /// <summary>
        /// Each camera's tilt state text and corrective action text start as placeholders. Only
        /// GetTiltData overwrites them, and only for the camera it analyses in that call.
        /// </summary>
        private string _cam1TiltText = "Camera 1 Tilt is UNKNOWN";
        public string Cam1TiltStateText
        {
            get { return _cam1TiltText; }
            set { SetProperty(ref _cam1TiltText, value); }
        }

        private string _cam1TiltActionText = string.Empty;
        public string Cam1TiltActionText
        {
            get { return _cam1TiltActionText; }
            set { SetProperty(ref _cam1TiltActionText, value); }
        }
        private string _cam2TiltText = "Camera 2 Tilt is UNKNOWN";
        public string Cam2TiltStateText
        {
            get { return _cam2TiltText; }
            set { SetProperty(ref _cam2TiltText, value); }
        }

        private string _cam2TiltActionText = string.Empty;
        public string Cam2TiltActionText
        {
            get { return _cam2TiltActionText; }
            set { SetProperty(ref _cam2TiltActionText, value); }
        }

        private string _cam3TiltText = "Camera 3 Tilt is UNKNOWN";
        public string Cam3TiltStateText
        {
            get { return _cam3TiltText; }
            set { SetProperty(ref _cam3TiltText, value); }
        }

        private string _cam3TiltActionText = string.Empty;
        public string Cam3TiltActionText
        {
            get { return _cam3TiltActionText; }
            set { SetProperty(ref _cam3TiltActionText, value); }
        }

        private string _cam4TiltText = "Camera 4 Tilt is UNKNOWN";
        public string Cam4TiltStateText
        {
            get { return _cam4TiltText; }
            set { SetProperty(ref _cam4TiltText, value); }
        }

        private string _cam4TiltActionText = string.Empty;
        public string Cam4TiltActionText
        {
            get { return _cam4TiltActionText; }
            set { SetProperty(ref _cam4TiltActionText, value); }
        }

        private string _systemTiltStateText = "System Tilt is UNKNOWN";
        public string SystemTiltStateText
        {
            get { return _systemTiltStateText; }
            set { SetProperty(ref _systemTiltStateText, value); }
        }


        /// <summary>
        /// Stays false until GetTiltData finds the tilt of all four cameras OK.
        /// </summary>
        private bool _systemTiltOK = false;
        public bool SystemTiltOK
        {
            get { return _systemTiltOK; }
            set { SetProperty(ref _systemTiltOK, value); }
        }

        private string _tiltMSG = string.Empty;
        public string TiltDebugMSG
        {
            get { return _tiltMSG; }
            set { SetProperty(ref _tiltMSG, value); }
        }

        /// <summary>
        /// The dictionary is created in the constructor with all four keys, so these lookups never
        /// miss.
        /// </summary>
        public bool UsingAnyReplacementCameras
        {
            get
            {
                return (
                    _usingReplacementCamerasDict[CameraSelection.Camera1] ||
                    _usingReplacementCamerasDict[CameraSelection.Camera2] ||
                    _usingReplacementCamerasDict[CameraSelection.Camera3] ||
                    _usingReplacementCamerasDict[CameraSelection.Camera4]
                    );
            }
        }
        /// <summary>
        /// Each pair exposes one flag and its negation. UpdateReplacementCameraProperties raises
        /// change notices for all nine derived properties whenever a replacement event changes a
        /// flag.
        /// </summary>
        public bool UsingCamera1Replacement => _usingReplacementCamerasDict[CameraSelection.Camera1];
        public bool NotUsingCamera1Replacement => !UsingCamera1Replacement;
        public bool UsingCamera2Replacement => _usingReplacementCamerasDict[CameraSelection.Camera2];
        public bool NotUsingCamera2Replacement => !UsingCamera2Replacement;
        public bool UsingCamera3Replacement => _usingReplacementCamerasDict[CameraSelection.Camera3];
        public bool NotUsingCamera3Replacement => !UsingCamera3Replacement;
        public bool UsingCamera4Replacement => _usingReplacementCamerasDict[CameraSelection.Camera4];
        public bool NotUsingCamera4Replacement => !UsingCamera4Replacement;

        public InputAndVerificationStepViewModel(
            IEventAggregator ea,
            IG3lsHubGrpcClients grpcService,
            AwsService awsService,
            PreCalibrationData preCalibration,
            ISimDimensionState state,
            Action<CalibrationData> existingCalibrationDataCallback,
            Action<CalibrationData> proposedCalibrationDataCallback,
            Action<string> incompleteCalBackupDirStringCallback,
            Action<bool> isCameraReplacementCallback
        )
        {
            // Dependencies and callbacks are stored first. The event handlers subscribed below
            // read several of these fields when they later run.
            _grpcService = grpcService;
            _awsService = awsService;
            _eventAggregator = ea;
            _existingCalibrationDataCallback = existingCalibrationDataCallback;
            _proposedCalibrationDataCallback = proposedCalibrationDataCallback;
            _incompleteCalBackupDirStringCallback = incompleteCalBackupDirStringCallback;
            _isCameraReplacementCallback = isCameraReplacementCallback;
            _state = state;

            // Initial connection state. The GrpcConnectionChangedEvent subscription below keeps it
            // current afterwards.
            GRPCConnected = grpcService.Connected;
            if (preCalibration == null)
            {
                _preCalibrationData = new PreCalibrationData();
                _originalPreCalibrationData = new PreCalibrationData();
            }
            else
            {
                // The working data and the original are constructed as two separate objects from
                // the supplied data, so reassigning the working reference leaves the original in
                // place. A null argument gives two default objects instead.
                _preCalibrationData = new PreCalibrationData(preCalibration);
                _originalPreCalibrationData = new PreCalibrationData(preCalibration);
            }

            // All four keys are created up front, because UsingAnyReplacementCameras, the Using
            // properties and the save index this dictionary without checking for a key.
            _usingReplacementCamerasDict = new Dictionary<CameraSelection, bool>
            {
                [CameraSelection.Camera1] = false,
                [CameraSelection.Camera2] = false,
                [CameraSelection.Camera3] = false,
                [CameraSelection.Camera4] = false
            };
            // Empty placeholders until a replacement event stores real data for a camera.
            _replacementCameraCalDataDict = new Dictionary<CameraSelection, ReplacementCameraData>
            {
                [CameraSelection.Camera1] = new ReplacementCameraData(),
                [CameraSelection.Camera2] = new ReplacementCameraData(),
                [CameraSelection.Camera3] = new ReplacementCameraData(),
                [CameraSelection.Camera4] = new ReplacementCameraData()
            };

            // Starts empty, so ReceivedAllMiddlePixels is false until messages for all four
            // cameras have arrived.
            _finalMiddlePixelDictionary = new Dictionary<CameraSelection, FinalCameraAlignEventMessage>();

            //Get Service State
            _eventAggregator.GetEvent<GrpcConnectionChangedEvent>().Subscribe((bool connected) =>
            {
                GRPCConnected = connected;
            });

            // The hub saves these data only when Continue is pressed. Until then the replacement
            // data only changes which initial curve is used.
            _eventAggregator.GetEvent<NewReplacementCameraDataRequestedEvent>().Subscribe((ReplacementCameraData replacementCameraData) =>
            {
                // Mark camera as being replaced
                _usingReplacementCamerasDict[replacementCameraData.CameraBoardInfo.CameraSelection] = true;
                // The camera key comes from the message's board info, so the flag and the stored
                // data always refer to the same camera.
                _replacementCameraCalDataDict[replacementCameraData.CameraBoardInfo.CameraSelection] = replacementCameraData;
                UpdateReplacementCameraProperties();

            });
            _eventAggregator.GetEvent<ClearReplacementCameraDataRequestedEvent>().Subscribe((CameraSelection cameraSelection) =>
            {
                // Clear Camera of being replaced
                _usingReplacementCamerasDict[cameraSelection] = false;
                // The entry is reset to an empty object rather than removed, which keeps all four
                // keys present for later lookups.
                _replacementCameraCalDataDict[cameraSelection] = new ReplacementCameraData();
                UpdateReplacementCameraProperties();
            });

            //Subscribe to updates from pre-calibration data
            _eventAggregator.GetEvent<NewPreCalibrationDataReadyForSteps>().Subscribe((preCalibrationData) =>
            {
                // Swaps in the new working data and recomputes the target pixel for the selected
                // camera.
                UpdateCenterPixelFromNewPreCalibrationData(preCalibrationData);
            });

            //Subscribe to new Calibration Data
            _eventAggregator.GetEvent<NewInitialCalibrationDataReadyForSteps>().Subscribe((initialCalibrationData) =>
            {
                ParseNewInitialCalibrationData(initialCalibrationData);
            });

            //Subscribe to new images
            _eventAggregator.GetEvent<FinalAlignmentMiddlePixelEvent>().Subscribe((FinalCameraAlignEventMessage camAlignment) =>
            {
                // The message is stored before plotting, so the save sees this middle pixel even
                // if the plot update throws.
                _finalMiddlePixelDictionary[camAlignment.CamSelection] = camAlignment;
                //Update plot model
                UpdatePlotModelFromLineData(camAlignment);
            });

            // Both models must exist before InitializePlotModel runs, because it adds series and
            // the annotation to _plotModel.
            G3LSAln = new G3LSAlignment();
            _plotModel = new PlotModel();
            InitializePlotModel();

            // The instruction text is loaded once, at construction, and is not reloaded when the
            // step is entered again.
            InputAndVerificationInstructions = InstructionParser.ParseInstructionFile("instructions/InputSimDimensionInstructions.txt");

            _initialCam1CalPoints = new RepeatedField<CalCurvePoint>();
            _initialCam2CalPoints = new RepeatedField<CalCurvePoint>();
            _initialCam3CalPoints = new RepeatedField<CalCurvePoint>();
            // This is what the code does as written: camera 3's field is assigned twice, and
            // camera 4's stays null until initial calibration data arrive.
            _initialCam3CalPoints = new RepeatedField<CalCurvePoint>();

            Log.Record(LineViewLogLevel.INFO, LineViewLogCategory.APPLICATION, "Input and Verification Step View Plane Module constructed");
        }

        /// <summary>
        ///  Update Model For new Camera Data
        /// </summary>
        /// <param name="finalCamAlignMessage"></param>
        private void UpdatePlotModelFromLineData(FinalCameraAlignEventMessage finalCamAlignMessage)
        {
            // These fresh objects are only placeholders. Each of the four camera cases replaces
            // them with the live series and camera model.
            LineSeries lineSeriesToUpdate = new LineSeries();
            G3LSAlignment.Camera cameraToUpdate = new G3LSAlignment.Camera();
            switch (finalCamAlignMessage.CamSelection)
            {
                case CameraSelection.Camera1:
                    lineSeriesToUpdate = Cam1Line;
                    cameraToUpdate = G3LSAln.Cam1;
                    break;
                case CameraSelection.Camera2:
                    lineSeriesToUpdate = Cam2Line;
                    cameraToUpdate = G3LSAln.Cam2;
                    break;
                case CameraSelection.Camera3:
                    lineSeriesToUpdate = Cam3Line;
                    cameraToUpdate = G3LSAln.Cam3;
                    break;
                case CameraSelection.Camera4:
                    lineSeriesToUpdate = Cam4Line;
                    cameraToUpdate = G3LSAln.Cam4;
                    break;
                default:
                    break;
            }
            // Points are changed on the UI thread because the plot may be rendering them. The
            // event can arrive from another thread.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                lineSeriesToUpdate.Points.Clear();
                // The whole stored buffer is zeroed first. A message shorter than the previous one
                // therefore leaves zeros past its end, not old samples.
                Array.Clear(cameraToUpdate.LineData, 0, cameraToUpdate.LineData.Length);
                if (finalCamAlignMessage.LineData.Length != 0)
                {
                    int index = 0;
                    foreach (int value in finalCamAlignMessage.LineData)
                    {
                        // x is the sample index and y is the raw value, so sample n plots at x =
                        // n.
                        lineSeriesToUpdate.Points.Add(new DataPoint(index, value));
                        // This assumes the camera's LineData array holds at least as many entries
                        // as are copied here. A longer message that has not reached PlotRange
                        // would overrun it.
                        cameraToUpdate.LineData[index] = value;
                        index++;
                        // The stored line is capped at PlotRange samples, which matches the x-axis
                        // maximum. Longer data is truncated.
                        if (index == G3LSAlignment.PlotRange)
                        {
                            break;
                        }
                    }
                }
            });

            // Passing true makes OxyPlot re-read the series points that were just replaced on the
            // UI thread.
            RefreshPlot(true);
        }

        /// <summary>
        /// Only the first selected camera, in order 1 to 4, is analysed. The system result still
        /// combines all four cameras' last known tilt state.
        /// </summary>
        private void GetTiltData()
        {
            // peakIndex is shared across the branches, but only one branch runs, so it always
            // starts at zero.
            int peakIndex = 0;
            // FindPeaks scans this camera's ScanRange in the stored LineData, and its result
            // replaces the Peaks list.
            if (Camera1Selected)
            {
                G3LSAln.Cam1.Tilt.Peaks.Clear();
                G3LSAln.Cam1.Tilt.Peaks = G3LSAlignment.FindPeaks(G3LSAln.Cam1.Tilt.ScanRange, G3LSAln.Cam1.LineData);

                Cam1Peaks.Points.Clear();
                if (G3LSAln.Cam1.Tilt.Peaks.Count > 0)
                {
                    // This walks the scan range and pairs each pixel with the next expected peak,
                    // assuming the peaks are sorted ascending and lie inside the range. Pixels
                    // that are not peaks get a flat value of 1000. That is above the y-axis
                    // maximum of 300, so only the peak points show within the plot.
                    for (int index = G3LSAln.Cam1.Tilt.ScanRange.Start; index <= G3LSAln.Cam1.Tilt.ScanRange.End; index++)
                    {
                        if (index == G3LSAln.Cam1.Tilt.Peaks[peakIndex].Pixel)
                        {
                            // This indexes the plotted line by pixel, so the scan range must lie
                            // within the points already received for this camera.
                            Cam1Peaks.Points.Add(new DataPoint(index, Cam1Line.Points[index].Y));
                            G3LSAln.Cam1.Tilt.Peaks[peakIndex].Pixel = index;
                            peakIndex++;
                            if (peakIndex == G3LSAln.Cam1.Tilt.Peaks.Count)
                                break;
                        }
                        else
                        {
                            Cam1Peaks.Points.Add(new DataPoint(index, 1000));
                        }
                    }
                }

                // The state is derived from the peaks just found, and the state and action texts
                // below are read from that state.
                G3LSAln.Cam1.Tilt.DetermineState();

                Cam1TiltStateText = "Camera 1 Tilt: " + G3LSAln.Cam1.Tilt.StateText(G3LSAln.Cam1.Tilt.State);
                // A null action text becomes empty, so the bound label shows nothing.
                Cam1TiltActionText = G3LSAln.Cam1.Tilt.CorrectiveActionText(G3LSAln.Cam1.Tilt.State) ?? "";
                if (Settings.IsDevelopment)
                {
                    TiltDebugMSG = G3LSAln.Cam1.Tilt.DebugMessage;
                }
            }
            else if (Camera2Selected)
            {
                G3LSAln.Cam2.Tilt.Peaks.Clear();
                G3LSAln.Cam2.Tilt.Peaks = G3LSAlignment.FindPeaks(G3LSAln.Cam2.Tilt.ScanRange, G3LSAln.Cam2.LineData);

                Cam2Peaks.Points.Clear();
                if (G3LSAln.Cam2.Tilt.Peaks.Count > 0)
                {
                    for (int index = G3LSAln.Cam2.Tilt.ScanRange.Start; index <= G3LSAln.Cam2.Tilt.ScanRange.End; index++)
                    {
                        if (index == G3LSAln.Cam2.Tilt.Peaks[peakIndex].Pixel)
                        {
                            Cam2Peaks.Points.Add(new DataPoint(index, Cam2Line.Points[index].Y));
                            G3LSAln.Cam2.Tilt.Peaks[peakIndex].Pixel = index;
                            peakIndex++;
                            if (peakIndex == G3LSAln.Cam2.Tilt.Peaks.Count)
                                break;
                        }
                        else
                        {
                            Cam2Peaks.Points.Add(new DataPoint(index, 1000));
                        }
                    }
                }

                G3LSAln.Cam2.Tilt.DetermineState();

                Cam2TiltStateText = "Camera 2 Tilt: " + G3LSAln.Cam2.Tilt.StateText(G3LSAln.Cam2.Tilt.State);
                Cam2TiltActionText = G3LSAln.Cam2.Tilt.CorrectiveActionText(G3LSAln.Cam2.Tilt.State) ?? "";
                if (Settings.IsDevelopment)
                {
                    TiltDebugMSG = G3LSAln.Cam2.Tilt.DebugMessage;
                }
            }
            else if (Camera3Selected)
            {
                G3LSAln.Cam3.Tilt.Peaks.Clear();
                G3LSAln.Cam3.Tilt.Peaks = G3LSAlignment.FindPeaks(G3LSAln.Cam3.Tilt.ScanRange, G3LSAln.Cam3.LineData);
                Cam3Peaks.Points.Clear();
                if (G3LSAln.Cam3.Tilt.Peaks.Count > 0)
                {
                    for (int index = G3LSAln.Cam3.Tilt.ScanRange.Start; index <= G3LSAln.Cam3.Tilt.ScanRange.End; index++)
                    {
                        if (index == G3LSAln.Cam3.Tilt.Peaks[peakIndex].Pixel)
                        {
                            Cam3Peaks.Points.Add(new DataPoint(index, Cam3Line.Points[index].Y));
                            G3LSAln.Cam3.Tilt.Peaks[peakIndex].Pixel = index;
                            peakIndex++;
                            if (peakIndex == G3LSAln.Cam3.Tilt.Peaks.Count)
                                break;
                        }
                        else
                        {
                            Cam3Peaks.Points.Add(new DataPoint(index, 1000));
                        }
                    }
                }

                G3LSAln.Cam3.Tilt.DetermineState();

                Cam3TiltStateText = "Camera 3 Tilt: " + G3LSAln.Cam3.Tilt.StateText(G3LSAln.Cam3.Tilt.State);
                Cam3TiltActionText = G3LSAln.Cam3.Tilt.CorrectiveActionText(G3LSAln.Cam3.Tilt.State) ?? "";
                if (Settings.IsDevelopment)
                {
                    TiltDebugMSG = G3LSAln.Cam3.Tilt.DebugMessage;
                }
            }
            else if (Camera4Selected)
            {
                G3LSAln.Cam4.Tilt.Peaks.Clear();
                G3LSAln.Cam4.Tilt.Peaks = G3LSAlignment.FindPeaks(G3LSAln.Cam4.Tilt.ScanRange, G3LSAln.Cam4.LineData);
                Cam4Peaks.Points.Clear();
                if (G3LSAln.Cam4.Tilt.Peaks.Count > 0)
                {
                    for (int index = G3LSAln.Cam4.Tilt.ScanRange.Start; index <= G3LSAln.Cam4.Tilt.ScanRange.End; index++)
                    {
                        if (index == G3LSAln.Cam4.Tilt.Peaks[peakIndex].Pixel)
                        {
                            Cam4Peaks.Points.Add(new DataPoint(index, Cam4Line.Points[index].Y));
                            G3LSAln.Cam4.Tilt.Peaks[peakIndex].Pixel = index;
                            peakIndex++;
                            if (peakIndex == G3LSAln.Cam4.Tilt.Peaks.Count)
                                break;
                        }
                        else
                        {
                            Cam4Peaks.Points.Add(new DataPoint(index, 1000));
                        }
                    }
                }

                G3LSAln.Cam4.Tilt.DetermineState();

                Cam4TiltStateText = "Camera 4 Tilt: " + G3LSAln.Cam4.Tilt.StateText(G3LSAln.Cam4.Tilt.State);
                Cam4TiltActionText = G3LSAln.Cam4.Tilt.CorrectiveActionText(G3LSAln.Cam4.Tilt.State) ?? "";
                if (Settings.IsDevelopment)
                {
                    TiltDebugMSG = G3LSAln.Cam4.Tilt.DebugMessage;
                }
            }

            SystemTiltOK = G3LSAln.Cam1.Tilt.IsOK && G3LSAln.Cam2.Tilt.IsOK && G3LSAln.Cam3.Tilt.IsOK && G3LSAln.Cam4.Tilt.IsOK;
            // Example: cameras 1 to 3 OK and camera 4 not OK gives SystemTiltOK false and the text
            // "Some cameras need adjustment".
            SystemTiltStateText = SystemTiltOK ? "System Tilt is OK" : "Some cameras need adjustment";

            RefreshPlot(true);
        }

        /// <summary>
        /// Predicts the pixel where the floor marker should appear for one camera. It uses that
        /// camera's curve from the original pre-calibration, VLO and HLO, and the booth geometry in
        /// _state. Without a hub connection nothing happens. Any failure is logged at INFO and
        /// swallowed, so callers never see an exception and TargetCenterPixelX keeps its old value.
        /// </summary>
        private void UpdateCenterPixelValueFromCameraChanged(G3Ls.CameraSelection camSelection)
        {
            try
            {
                // If we dont have a Hub connection, we cant update center pixels
                if (GRPCConnected)
                {

                    // This throws to the catch below, which only logs. TargetCenterPixelX then
                    // keeps its previous value.
                    if (_originalPreCalibrationData.CalibrationData == null)
                    {
                        throw new Exception("No precalibration data found");
                    }

                    // Missing settings give 0. VLO and HLO are hundredths, for example 1250 becomes
                    // 12.5.
                    int VLO = _originalPreCalibrationData.CalibrationData?.CameraSettings?.VLO ?? 0;
                    int HLO = _originalPreCalibrationData.CalibrationData?.CameraSettings?.HLO ?? 0;
                    double height = VLO / 100d;
                    double offset = HLO / 100d;
                    // Placeholder that the switch replaces. An unknown selection throws instead,
                    // and the catch logs it.
                    CameraCalData cameraCalData = new CameraCalData();

                    switch (camSelection)
                    {
                        case CameraSelection.Camera1:
                            cameraCalData = _originalPreCalibrationData.CalibrationData.Camera1CalData;
                            break;

                        case CameraSelection.Camera2:
                            cameraCalData = _originalPreCalibrationData.CalibrationData.Camera2CalData;
                            break;

                        case CameraSelection.Camera3:
                            cameraCalData = _originalPreCalibrationData.CalibrationData.Camera3CalData;
                            break;

                        case CameraSelection.Camera4:
                            cameraCalData = _originalPreCalibrationData.CalibrationData.Camera4CalData;
                            break;

                        default:
                            throw new System.Exception($"UpdateCenterPixelvalue: Failed to parse camera: {camSelection}");
                    }
                    // The predicted pixel always comes from the original pre-calibration curves,
                    // so later edits to _preCalibrationData do not move the target line.
                    TargetCenterPixelX = G3LSCalibration.FloorMarkerPeakPredictedPixel(
                        _state.BoothWidth, _state.BoothHeight, _state.GimbalRecessDepth, offset, height, 0.0, cameraCalData);
                }
            }
            catch (Exception ex)
            {
                Log.Record(LineViewLogLevel.INFO, LineViewLogCategory.APPLICATION, $"Error updating center pixel value from canera changed: {ex.Message}");
            }

        }
        /// <summary>
        /// Stores the new working data and refreshes the target pixel for the first selected camera
        /// in order 1 to 4, or for camera 1 when none is selected. AddAnnotations is not called
        /// here, so the drawn line moves only on the next selection or step entry.
        /// </summary>
        private void UpdateCenterPixelFromNewPreCalibrationData(PreCalibrationData preCalibrationData)
        {
            _preCalibrationData = preCalibrationData;
            // Update center pixel based on what is matched to current preCalibration
            G3Ls.CameraSelection currentCamSelection = G3Ls.CameraSelection.Camera1;
            if (Camera1Selected)
                currentCamSelection = G3Ls.CameraSelection.Camera1;
            else if (Camera2Selected)
                currentCamSelection = G3Ls.CameraSelection.Camera2;
            else if (Camera3Selected)
                currentCamSelection = G3Ls.CameraSelection.Camera3;
            else if (Camera4Selected)
                currentCamSelection = G3Ls.CameraSelection.Camera4;

            UpdateCenterPixelValueFromCameraChanged(currentCamSelection);
        }

        public void Start_Stop_Loop()
        {
            // The setter publishes the loop request, and the label is chosen after toggling.
            // Example: Looping goes from false to true, so the label reads STOP and offers to stop
            // the scan that is now running.
            Looping = !Looping;
            LoopStateString = Looping ? "Continuous Scan - STOP" : "Continuous Scan - START";
        }

        /// <summary>
        /// The replacement flags live in a dictionary, so no property setter can raise these
        /// notices. The two replacement event handlers call this after each change.
        /// </summary>
        private void UpdateReplacementCameraProperties()
        {
            RaisePropertyChanged(nameof(UsingAnyReplacementCameras));
            RaisePropertyChanged(nameof(UsingCamera1Replacement));
            RaisePropertyChanged(nameof(NotUsingCamera1Replacement));
            RaisePropertyChanged(nameof(UsingCamera2Replacement));
            RaisePropertyChanged(nameof(NotUsingCamera2Replacement));
            RaisePropertyChanged(nameof(UsingCamera3Replacement));
            RaisePropertyChanged(nameof(NotUsingCamera3Replacement));
            RaisePropertyChanged(nameof(UsingCamera4Replacement));
            RaisePropertyChanged(nameof(NotUsingCamera4Replacement));
        }

        /*
         * Button Callbacks
         */

        private void PerformLowLevelCalibration()
        {
            // Entries that do not parse are sent as 0 rather than blocking navigation.
            double imageHeightIn, imageWidthIn, imageOffsetIn;
            // Example: height "2.5", width "abc" and offset "" send 2.5, 0 and 0.
            NavigateToLLCParams llcParams = new NavigateToLLCParams()
            {
                State = _state,
                ImageHeightInInches = Double.TryParse(ImageHeightText, out imageHeightIn) ? imageHeightIn : 0,
                ImageWidthInInches = Double.TryParse(ImageWidthText, out imageWidthIn) ? imageWidthIn : 0,
                ImageFloorOffsetInInches = Double.TryParse(ImageOffsetFromFloorText, out imageOffsetIn) ? imageOffsetIn : 0
            };

            // Only publishes the parameters. The navigation itself is handled by whoever
            // subscribes to this event.
            _eventAggregator.GetEvent<NavigateToLowLevelCalEvent>().Publish(llcParams);
        }

        /// <summary>
        /// The center pixel is set again explicitly. If Camera1Selected was already true, the
        /// setter's SetProperty still runs, so this also covers the case where nothing changed.
        /// </summary>
        public void StepEntered()
        {
            // Each setter call redraws the plot. Camera 1 is selected first. Clearing the other
            // three then leaves the annotation alone, because deselecting never moves it.
            Camera1Selected = true;
            Camera2Selected = false;
            Camera3Selected = false;
            Camera4Selected = false;
            UpdateCenterPixelValueFromCameraChanged(CameraSelection.Camera1);
            AddAnnotations(TargetCenterPixelX, CameraSelection.Camera1);
            LoopStateString = "Continuous Scan - STOP";
        }

        public void StepExited()
        {
            LoopStateString = "Continuous Scan - START";
        }


        private void BackOverviewAlignStepper()
        {
            _eventAggregator.GetEvent<CalAndAlignOverviewStepperBackEvent>().Publish();
        }

        /// <summary>
        /// async void: exceptions inside the save are caught there. The stepper advances only on a
        /// successful save.
        /// </summary>
        private async void ContinueOverviewStepper()
        {
            // Continuing depends on the returned boolean, not on HubSaveSuccess. An early false,
            // such as missing middle pixels, keeps the user on this step.
            Boolean isSuccessfulSave = await SaveCalibrationToHub();
            if (isSuccessfulSave)
            {
                _eventAggregator.GetEvent<CalAndAlignOverviewStepperContinueEvent>().Publish();
            }
        }

        private async Task<Boolean> SaveCalibrationToHub()
        {
            // Cleared before any work, so a failed attempt never shows an earlier success.
            HubSaveSuccess = false;

            Boolean hubSavingSuccess = false;
            try
            {

                // Get the system height, stored as uint
                int VLO = _preCalibrationData.CalibrationData?.CameraSettings?.VLO ?? 0;
                int HLO = _preCalibrationData.CalibrationData?.CameraSettings?.HLO ?? 0;
                // Convert the uint to cm
                double height = VLO / 100d;
                double offset = HLO / 100d;

                // One target angle for all four cameras, computed from the booth geometry and the
                // working VLO and HLO.
                double floorMarkerAngle = G3LSCalibration.CalculateFloorMarkerAngle(_state.BoothWidth, _state.BoothHeight, _state.GimbalRecessDepth, offset, height, 0.0);
                // All four cameras must have reported a middle pixel. The dictionary lookups below
                // throw KeyNotFoundException otherwise.
                if (!ReceivedAllMiddlePixels())
                {
                    Log.Record(LineViewLogLevel.ERROR, LineViewLogCategory.APPLICATION, "Final Calibration: Not all middle pixels received");
                    MessageBox.Show("Not all middle pixels have been received.\n\n" +
                    "Please re-run Calibration\n\n", "Not All Middle Pixels Received",
                     MessageBoxButton.OK, MessageBoxImage.Information);
                    return false;
                }

                // All four keys were checked just above, so these lookups succeed.
                int cam1MiddlePixel = _finalMiddlePixelDictionary[CameraSelection.Camera1].MiddlePixel;
                int cam2MiddlePixel = _finalMiddlePixelDictionary[CameraSelection.Camera2].MiddlePixel;
                int cam3MiddlePixel = _finalMiddlePixelDictionary[CameraSelection.Camera3].MiddlePixel;
                int cam4MiddlePixel = _finalMiddlePixelDictionary[CameraSelection.Camera4].MiddlePixel;

                Log.Record(LineViewLogLevel.INFO, LineViewLogCategory.APPLICATION, $"Final Calibration: Cam1 Midle Pixel = {cam1MiddlePixel}");
                Log.Record(LineViewLogLevel.INFO, LineViewLogCategory.APPLICATION, $"Final Calibration: Cam2 Midle Pixel = {cam2MiddlePixel}");
                Log.Record(LineViewLogLevel.INFO, LineViewLogCategory.APPLICATION, $"Final Calibration: Cam3 Midle Pixel = {cam3MiddlePixel}");
                Log.Record(LineViewLogLevel.INFO, LineViewLogCategory.APPLICATION, $"Final Calibration: Cam4 Midle Pixel = {cam4MiddlePixel}");



                // Grab the initializaion calibration curve point values
                RepeatedField<CalCurvePoint> cam1InitialCalPoints = new RepeatedField<CalCurvePoint>();
                // When this camera's replacement flag is set, its own curve is used. Otherwise the
                // working pre-calibration curve is used.
                if (_usingReplacementCamerasDict[CameraSelection.Camera1])
                {
                    cam1InitialCalPoints = _replacementCameraCalDataDict[CameraSelection.Camera1].CameraCalData.CameraCurve;
                }
                else
                {
                    cam1InitialCalPoints = _preCalibrationData.CalibrationData.Camera1CalData.CameraCurve;
                }
                RepeatedField<CalCurvePoint> updatedCam1CalPoints = new RepeatedField<CalCurvePoint>();
                //We will be throwing away calibration curve angle values, and recalculating based on desired angle to hit the full screen
                double cam1OriginalAngle = CalAngle(cam1MiddlePixel, cam1InitialCalPoints);
                // Example: floorMarkerAngle 30.0 and a curve that gives 28.5 at the middle pixel
                // yield a correction of 1.5. Adding 1.5 to every point shifts the interpolated
                // curve evenly. CalAngle at the middle pixel on the new curve then gives exactly
                // 30.0, while every FPixel stays unchanged.
                double cam1AngleCorrection = floorMarkerAngle - cam1OriginalAngle;
                foreach (CalCurvePoint point in cam1InitialCalPoints)
                {
                    double newAngle = point.FAngle + cam1AngleCorrection;
                    // New points are built rather than edited, so this loop leaves the source
                    // curve's points unchanged.
                    CalCurvePoint calCurvePoint = new CalCurvePoint();
                    calCurvePoint.FPixel = point.FPixel;
                    calCurvePoint.FAngle = newAngle;
                    updatedCam1CalPoints.Add(calCurvePoint);
                }

                // Cameras 2 to 4 repeat the camera 1 curve shift with their own middle pixel.
                // floorMarkerAngle is the same for all of them.
                RepeatedField<CalCurvePoint> cam2InitialCalPoints = new RepeatedField<CalCurvePoint>();
                if (_usingReplacementCamerasDict[CameraSelection.Camera2])
                {
                    cam2InitialCalPoints = _replacementCameraCalDataDict[CameraSelection.Camera2].CameraCalData.CameraCurve;
                }
                else
                {
                    cam2InitialCalPoints = _preCalibrationData.CalibrationData.Camera2CalData.CameraCurve;
                }
                RepeatedField<CalCurvePoint> updatedCam2CalPoints = new RepeatedField<CalCurvePoint>();
                //We will be throwing away calibration curve angle values, and recalculating based on desired angle to hit the full screen
                double cam2OriginalAngle = CalAngle(cam2MiddlePixel, cam2InitialCalPoints);
                double cam2AngleCorrection = floorMarkerAngle - cam2OriginalAngle;
                foreach (CalCurvePoint point in cam2InitialCalPoints)
                {
                    double newAngle = point.FAngle + cam2AngleCorrection;
                    CalCurvePoint calCurvePoint = new CalCurvePoint();
                    calCurvePoint.FPixel = point.FPixel;
                    calCurvePoint.FAngle = newAngle;
                    updatedCam2CalPoints.Add(calCurvePoint);
                }


                RepeatedField<CalCurvePoint> cam3InitialCalPoints = new RepeatedField<CalCurvePoint>();
                if (_usingReplacementCamerasDict[CameraSelection.Camera3])
                {
                    cam3InitialCalPoints = _replacementCameraCalDataDict[CameraSelection.Camera3].CameraCalData.CameraCurve;
                }
                else
                {
                    cam3InitialCalPoints = _preCalibrationData.CalibrationData.Camera3CalData.CameraCurve;
                }
                RepeatedField<CalCurvePoint> updatedCam3CalPoints = new RepeatedField<CalCurvePoint>();
                //We will be throwing away calibration curve angle values, and recalculating based on desired angle to hit the full screen
                double cam3OriginalAngle = CalAngle(cam3MiddlePixel, cam3InitialCalPoints);
                double cam3AngleCorrection = floorMarkerAngle - cam3OriginalAngle;
                foreach (CalCurvePoint point in cam3InitialCalPoints)
                {
                    double newAngle = point.FAngle + cam3AngleCorrection;
                    CalCurvePoint calCurvePoint = new CalCurvePoint();
                    calCurvePoint.FPixel = point.FPixel;
                    calCurvePoint.FAngle = newAngle;
                    updatedCam3CalPoints.Add(calCurvePoint);
                }


                RepeatedField<CalCurvePoint> cam4InitialCalPoints = new RepeatedField<CalCurvePoint>();
                if (_usingReplacementCamerasDict[CameraSelection.Camera4])
                {
                    cam4InitialCalPoints = _replacementCameraCalDataDict[CameraSelection.Camera4].CameraCalData.CameraCurve;
                }
                else
                {
                    cam4InitialCalPoints = _preCalibrationData.CalibrationData.Camera4CalData.CameraCurve;
                }
                RepeatedField<CalCurvePoint> updatedCam4CalPoints = new RepeatedField<CalCurvePoint>();
                //We will be throwing away calibration curve angle values, and recalculating based on desired angle to hit the full screen
                double cam4OriginalAngle = CalAngle(cam4MiddlePixel, cam4InitialCalPoints);
                double cam4AngleCorrection = floorMarkerAngle - cam4OriginalAngle;
                foreach (CalCurvePoint point in cam4InitialCalPoints)
                {
                    double newAngle = point.FAngle + cam4AngleCorrection;
                    CalCurvePoint calCurvePoint = new CalCurvePoint();
                    calCurvePoint.FPixel = point.FPixel;
                    calCurvePoint.FAngle = newAngle;
                    updatedCam4CalPoints.Add(calCurvePoint);
                }

                // The local time forms the file names, and UTC forms the protobuf timestamp, which
                // requires a UTC DateTime.
                DateTime dt = DateTime.UtcNow.ToLocalTime();
                Timestamp ts = Timestamp.FromDateTime(DateTime.UtcNow);

                // First handle the new calibration
                // Upload the new system calibration to hub

                CalibrationData calibration = new CalibrationData();
                // This is the same object as _preCalibrationData.CalibrationData, not a copy. The
                // assignments below also change the in-memory pre-calibration, so a second save
                // starts from already adjusted curves. It also throws if CalibrationData is null.
                calibration = _preCalibrationData.CalibrationData;

                // Populate the Pre Cal items from whatever the state has
                calibration.Camera1CalData = GetCameraCalDataFromAdjustedClCurve(updatedCam1CalPoints);
                // Each adjusted curve is wrapped in a fresh CameraCalData. Fields of the previous
                // camera data other than the curve are therefore not carried into the new
                // calibration.
                calibration.Camera2CalData = GetCameraCalDataFromAdjustedClCurve(updatedCam2CalPoints);
                calibration.Camera3CalData = GetCameraCalDataFromAdjustedClCurve(updatedCam3CalPoints);
                calibration.Camera4CalData = GetCameraCalDataFromAdjustedClCurve(updatedCam4CalPoints);

                // Booth values are stored as integer hundredths and truncated by the cast.
                // Example: a width of 3.456 gives 345, not 346.
                calibration.Plane1Settings.P1Width = (int)(_state.BoothWidth * 100);
                calibration.Plane1Settings.P1Height = (int)(_state.BoothHeight * 100);

                int recessHundredths = (int)(_state.GimbalRecessDepth * 100);
                // The origin is half the booth width minus HLO plus the recess, all in hundredths
                // of the booth's unit. Example: a width of 3.00 (300), HLO 50 and a recess of 0.20
                // (20) give 300/2 - 50 + 20 = 120. HLO is used raw here, unlike the divided offset
                // above.
                calibration.Plane1Settings.XOrigin = calibration.Plane1Settings.P1Width / 2 - HLO + recessHundredths;
                calibration.Plane1Settings.P1GimbalWallRecess = recessHundredths;

                // Double.Parse throws on a bad entry. The catch below then shows the message and
                // the save fails, so valid dimensions must be entered before Continue.
                calibration.Plane3Settings.P3Width = (int)(Double.Parse(ImageWidthText) * 100);
                calibration.Plane3Settings.P3Height = (int)(Double.Parse(ImageHeightText) * 100);
                calibration.Plane3Settings.P3OffsetFromFloor = (int)(Double.Parse(ImageOffsetFromFloorText) * 100);

                // The plane distances use the same truncating hundredths conversion.
                calibration.DistancesSettings.P1P2Distance = (int)(_state.P1P2Distance * 100);
                calibration.DistancesSettings.P2P3Distance = (int)(_state.P2P3Distance * 100);

                // The same ts is stamped on the pre-calibration when replacement cameras are
                // saved, so both records carry one time.
                calibration.CalibrationDate = ts;

                // The putting, timeout, trigger and speed settings are overwritten with fixed
                // values on every save, whatever the pre-calibration held.
                calibration.PuttingSettings.RollMaxVelocity = 25.0;

                calibration.PuttingSettings.RollP1MaxHeight = 500;
                calibration.PuttingSettings.RollP2MaxHeight = 500;


                calibration.TimeoutSettings.SamePlaneTimeoutMilliseconds = 200;
                calibration.CameraSettings.TriggerThreshold = 4;
                calibration.BallSpeedSettings.TracksSpeedAdjustor = 0.97;

                // Copy existing calibration into local archive
                CalibrationData existingCalibration = _grpcService.HubInterface.GetSystemCalibration(new GetSystemCalibrationRequest()).CalibrationData;
                if (existingCalibration != null)
                {
                    _existingCalibrationDataCallback?.Invoke(existingCalibration);
                }

                string hostname = System.Environment.MachineName ?? "";
                string commonDirectoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "EltaZa", "G3LS", "Calibration");
                // The serial number is fetched from the hub. A failure here goes to the catch
                // before anything has been sent to the hub.
                string systemSerialNumber = _grpcService.HubInterface.GetManufacturingInfo(new GetManufacturingInfoRequest()).ManufacturingInfo.SystemSerialNumber;
                string testTimeString = dt.ToString(Constants.TEST_TIME_FORMAT_STRING);
                // Every file from this save shares this prefix. It is built from the host name,
                // the system serial and the local time formatted with TEST_TIME_FORMAT_STRING.
                string baseCalDataFileName = $"{hostname}_{systemSerialNumber}_{testTimeString}";

                string matCalUploadBackupFolder = Path.Combine(commonDirectoryPath, "MatCalUploadBackup");
                // The _INCOMPLETE suffix marks this run's backup folder. The path goes to the
                // owner through the callback below.
                string incompletedCalBackupDirectory = Path.Combine(matCalUploadBackupFolder, $"{baseCalDataFileName}_INCOMPLETE");

                // The .bin files hold binary protobuf and the .cal file is a copy of the INI
                // export. The .json files are written only when replacement cameras are used.
                string outputFilePathProtosystemCalibration = Path.Combine(incompletedCalBackupDirectory, $"{baseCalDataFileName}-SystemCalibration.bin");
                string outputFilePathIniCalibration = Path.Combine(incompletedCalBackupDirectory, $"{baseCalDataFileName}-SystemCalibration.cal");
                string outputFilePathPreCalibration = Path.Combine(incompletedCalBackupDirectory, $"{baseCalDataFileName}-PreCalibration.bin");
                string outputFilePathManufacturingInfo = Path.Combine(incompletedCalBackupDirectory, $"{baseCalDataFileName}-ManufacturingInfo.bin");
                string originalFilePathPreCalibration = Path.Combine(incompletedCalBackupDirectory, $"{baseCalDataFileName}-OriginalPreCalibrationBeforeCamReplacements.json");
                string originalFilePathManufacturingInfo = Path.Combine(incompletedCalBackupDirectory, $"{baseCalDataFileName}-OriginalManufacturingInfoBeforeCamReplacements.json");
                string updatedManufacturingInfoFilePath = Path.Combine(incompletedCalBackupDirectory, $"{baseCalDataFileName}-UpdatedManufacturingInfo.json");

                SetSystemCalibrationRequest setSystemCalibrationRequest = new SetSystemCalibrationRequest();
                setSystemCalibrationRequest.CalibrationData = calibration;
                // This is read from the hub, not taken from _preCalibrationData. Without
                // replacement cameras it is written to the backup file unchanged.
                PreCalibrationData preCalibrationDataToSave = _grpcService.HubInterface.RetrievePreCalibrationData(new RetrievePreCalibrationDataRequest()).PreCalibrationData;
                SavePreCalibrationDataRequest preCalibrationDataRequestToSave = new SavePreCalibrationDataRequest();
                preCalibrationDataRequestToSave.PreCalibrationData = preCalibrationDataToSave;

                // These stay empty unless replacement cameras are used. Only then are they filled
                // and written out as JSON.
                SavePreCalibrationDataRequest originalPreCalibrationDataBeforeReplacements = new SavePreCalibrationDataRequest();
                SetManufacturingInfoRequest manufacturingInfoBeforeCameraReplacements = new SetManufacturingInfoRequest();
                SetManufacturingInfoRequest updatedManufacturingInfo = new SetManufacturingInfoRequest();

                _incompleteCalBackupDirStringCallback?.Invoke(incompletedCalBackupDirectory);

                if (UsingAnyReplacementCameras)
                {
                    // Record the data sets before we update the replaced cameras
                    originalPreCalibrationDataBeforeReplacements = new SavePreCalibrationDataRequest(preCalibrationDataRequestToSave);
                    ManufacturingInfo manufacturingInfoToUpdate = _grpcService.HubInterface.GetManufacturingInfo(new GetManufacturingInfoRequest()).ManufacturingInfo;
                    manufacturingInfoBeforeCameraReplacements.ManufacturingInfo = manufacturingInfoToUpdate;
                    // This copy receives the new camera board values. The unmodified object is
                    // kept in manufacturingInfoBeforeCameraReplacements for the backup.
                    ManufacturingInfo manufacturingInfoUpdated = new ManufacturingInfo(manufacturingInfoToUpdate);

                    // All four flags are walked. Only the true ones change a pre-calibration curve
                    // and a board value in the copied manufacturing info.
                    foreach (KeyValuePair<CameraSelection, bool> cameraUsingReplacement in _usingReplacementCamerasDict)
                    {
                        if (cameraUsingReplacement.Value == true)
                        {
                            switch (cameraUsingReplacement.Key)
                            {
                                case CameraSelection.Camera1:
                                    // A new CameraCalData is built from the replacement data,
                                    // rather than the dictionary's object itself being stored.
                                    preCalibrationDataToSave.CalibrationData.Camera1CalData = new CameraCalData(_replacementCameraCalDataDict[cameraUsingReplacement.Key].CameraCalData);
                                    break;
                                case CameraSelection.Camera2:
                                    preCalibrationDataToSave.CalibrationData.Camera2CalData = new CameraCalData(_replacementCameraCalDataDict[cameraUsingReplacement.Key].CameraCalData);
                                    break;
                                case CameraSelection.Camera3:
                                    preCalibrationDataToSave.CalibrationData.Camera3CalData = new CameraCalData(_replacementCameraCalDataDict[cameraUsingReplacement.Key].CameraCalData);
                                    break;
                                case CameraSelection.Camera4:
                                    preCalibrationDataToSave.CalibrationData.Camera4CalData =  new CameraCalData(_replacementCameraCalDataDict[cameraUsingReplacement.Key].CameraCalData);
                                    break;
                                default:
                                    break;
                            }
                            // Update Manufacturing Info
                            UpdateSerialNumberFromReplacementCamera(ref manufacturingInfoUpdated, cameraUsingReplacement.Key);
                            
                            Log.Record(LineViewLogLevel.INFO, LineViewLogCategory.APPLICATION, $"Updated {cameraUsingReplacement.Key} with Replacement Camera data");

                        }
                    }

                    preCalibrationDataToSave.CalibrationData.CalibrationDate = ts;
                    preCalibrationDataRequestToSave.PreCalibrationData = preCalibrationDataToSave;
                    // The pre-calibration and the manufacturing info reach the hub before the
                    // system calibration is sent. If the later write or verification throws, these
                    // two stay saved on the hub.
                    _grpcService.HubInterface.SavePreCalibrationData(preCalibrationDataRequestToSave);
                    updatedManufacturingInfo.ManufacturingInfo = manufacturingInfoUpdated;
                    _grpcService.HubInterface.SetManufacturingInfo(updatedManufacturingInfo);
                }
                // Invoked on every save that gets this far, with true or false, not only when
                // replacements are used.
                _isCameraReplacementCallback?.Invoke(UsingAnyReplacementCameras);
                // Deprecated fields are reconciled before the callback and the hub write, so both
                // see the same request the hub is compared against.
                G3LSCalibration.UpdateCalibrationDataFromDeprecatedFields(ref setSystemCalibrationRequest);
                // The owner receives the request's calibration after the deprecated fields were
                // reconciled, which is the same object sent below.
                _proposedCalibrationDataCallback?.Invoke(setSystemCalibrationRequest.CalibrationData);
                // This throws if the read-back differs, so hubSavingSuccess stays false and the
                // stepper does not continue.
                SendAndVerifyCalToHub(setSystemCalibrationRequest);
                Log.Record(LineViewLogLevel.NOTIFY, LineViewLogCategory.GENERAL, $"Successfully sent camera calibration!(): {calibration}");

                // HubSaveSuccess is set only after the hub accepted and verified the calibration.
                // Failures in the file backups below still return false, even though the hub
                // already holds the new data.
                _grpcService.UpdateCalibrationData();

                // Both the local result and the bound property turn true together here.
                hubSavingSuccess = true;
                HubSaveSuccess = true;

                // Post camera replacement steps moving directories around instrumenting logs
                if (UsingAnyReplacementCameras)
                {
                    
                    // This must run before the new backup directory is created. Otherwise the
                    // INCOMPLETE folder for this run, which also starts with the host name, would
                    // be moved too.
                    MoveAllBackupsDuringCameraReplacement(matCalUploadBackupFolder, hostname);
                }


                // The directory path was already handed to the callback above, but the directory
                // is only created here.
                Directory.CreateDirectory(incompletedCalBackupDirectory);



                // Save Proto system calibration
                using (var output = File.Create(outputFilePathProtosystemCalibration))
                {
                    // The request written is the one that was sent to the hub and verified.
                    setSystemCalibrationRequest.WriteTo(output);
                }


                // SaveCalToIniFile returns the path of the file it wrote. That file is copied here
                // and overwrites any file of the same name.
                File.Copy(G3LSCalibration.SaveCalToIniFile(calibration, _eventAggregator), outputFilePathIniCalibration, overwrite: true);

                // Save Protobuf Pre Calibration
                using (var output = File.Create(outputFilePathPreCalibration))
                {
                    // With replacements, this holds the edited pre-calibration that was saved to
                    // the hub. Otherwise it holds the hub's unchanged copy.
                    preCalibrationDataRequestToSave.WriteTo(output);
                }


                // Save manufacturing info
                ManufacturingInfo mfgInfo = _grpcService.HubInterface.GetManufacturingInfo(new GetManufacturingInfoRequest()).ManufacturingInfo;
                using (var output = File.Create(outputFilePathManufacturingInfo))
                {
                    mfgInfo.WriteTo(output);
                }

                if (UsingAnyReplacementCameras)
                {
                    JsonFileHelper.WriteProtobufToJsonFile(originalPreCalibrationDataBeforeReplacements, originalFilePathPreCalibration);
                    JsonFileHelper.WriteProtobufToJsonFile(manufacturingInfoBeforeCameraReplacements, originalFilePathManufacturingInfo);
                    JsonFileHelper.WriteProtobufToJsonFile(updatedManufacturingInfo, updatedManufacturingInfoFilePath);
                }

                // Save lines for each camera to pdf, we save them all at once so we can reset the line selections back
                SaveAllLinesToPdfs(baseCalDataFileName, incompletedCalBackupDirectory);

                if (UsingAnyReplacementCameras)
                {
                    // Make sure we update manufacturing info in S3 if we are using replacements
                    _eventAggregator.GetEvent<UpdateManufacturingInfoEvent>().Publish();
                }
            }
            catch (Exception ex)
            {
                hubSavingSuccess = false;
                // Hub verification failures, hub call errors, bad dimension text and file errors
                // all end here. The exception text is shown and the method returns false.
                MessageBox.Show(ex.Message);

            }
            return hubSavingSuccess;
        }

        /// <summary>
        /// Replaces the camera board value of every entry whose selection matches. With no matching
        /// entry, nothing changes.
        /// </summary>
        private void UpdateSerialNumberFromReplacementCamera(ref ManufacturingInfo updatedManufacturingInfo, CameraSelection camSelection)
        {
            foreach (CameraBoardInfo cameraBoardInfo in updatedManufacturingInfo.CameraBoardInfo)
            {
                if (cameraBoardInfo.CameraSelection == camSelection)
                {
                    // The board value comes from the data stored by the replacement event for this
                    // camera.
                    cameraBoardInfo.CameraBoard = _replacementCameraCalDataDict[camSelection].CameraBoardInfo.CameraBoard;
                }
            }
        }
        /// <summary>
        /// Exports one PDF per camera by showing only that camera's line and peaks in turn.
        /// Afterwards each camera's previous line visibility is restored, and its peaks follow the
        /// line. File names are baseFileName with "Cam1Plot.pdf" through "Cam4Plot.pdf" appended
        /// directly. The export uses the model's current on-screen width and height.
        /// </summary>
        private List<string> SaveAllLinesToPdfs(string baseFileName, string matCalibrationFolderPath)
        {
            List<string> matCalibrationOutputFilePaths = new List<string>();
            // Captured before anything is hidden, because the steps below rewrite the visibility
            // of every series.
            Boolean cam1Visible = Cam1Line.IsVisible;
            Boolean cam2Visible = Cam2Line.IsVisible;
            Boolean cam3Visible = Cam3Line.IsVisible;
            Boolean cam4Visible = Cam4Line.IsVisible;

            // All eight series are hidden, so each PDF shows only the camera being exported.
            Cam1Line.IsVisible = false;
            Cam1Peaks.IsVisible = false;
            Cam2Line.IsVisible = false;
            Cam2Peaks.IsVisible = false;
            Cam3Line.IsVisible = false;
            Cam3Peaks.IsVisible = false;
            Cam4Line.IsVisible = false;
            Cam4Peaks.IsVisible = false;

            Cam1Line.IsVisible = true;
            Cam1Peaks.IsVisible = true;
            string cam1PdfFile = Path.Combine(matCalibrationFolderPath, $"{baseFileName}Cam1Plot.pdf");
            matCalibrationOutputFilePaths.Add(cam1PdfFile);
            using (var stream = File.Create(cam1PdfFile))
            {
                // The exporter renders the plot model itself into the stream.
                var pdfExporter = new PdfExporter { Width = _plotModel.Width, Height = _plotModel.Height };
                pdfExporter.Export(_plotModel, stream);
            }

            // Camera 1 is hidden before camera 2 is shown. The same swap repeats for cameras 3 and
            // 4.
            Cam1Line.IsVisible = false;
            Cam1Peaks.IsVisible = false;
            Cam2Line.IsVisible = true;
            Cam2Peaks.IsVisible = true;
            string cam2PdfFile = Path.Combine(matCalibrationFolderPath, $"{baseFileName}Cam2Plot.pdf");
            matCalibrationOutputFilePaths.Add(cam2PdfFile);
            using (var stream = File.Create(cam2PdfFile))
            {
                var pdfExporter = new PdfExporter { Width = _plotModel.Width, Height = _plotModel.Height };
                pdfExporter.Export(_plotModel, stream);
            }

            Cam2Line.IsVisible = false;
            Cam2Peaks.IsVisible = false;
            Cam3Line.IsVisible = true;
            Cam3Peaks.IsVisible = true;
            string cam3PdfFile = Path.Combine(matCalibrationFolderPath, $"{baseFileName}Cam3Plot.pdf");
            matCalibrationOutputFilePaths.Add(cam3PdfFile);
            using (var stream = File.Create(cam3PdfFile))
            {
                var pdfExporter = new PdfExporter { Width = _plotModel.Width, Height = _plotModel.Height };
                pdfExporter.Export(_plotModel, stream);
            }

            Cam3Line.IsVisible = false;
            Cam3Peaks.IsVisible = false;
            Cam4Line.IsVisible = true;
            Cam4Peaks.IsVisible = true;
            string cam4PdfFile = Path.Combine(matCalibrationFolderPath, $"{baseFileName}Cam4Plot.pdf");
            matCalibrationOutputFilePaths.Add(cam4PdfFile);
            using (var stream = File.Create(cam4PdfFile))
            {
                var pdfExporter = new PdfExporter { Width = _plotModel.Width, Height = _plotModel.Height };
                pdfExporter.Export(_plotModel, stream);
            }

            Cam4Line.IsVisible = false;
            Cam4Peaks.IsVisible = false;

            Cam1Line.IsVisible = cam1Visible;
            Cam1Peaks.IsVisible = cam1Visible;
            Cam2Line.IsVisible = cam2Visible;
            Cam2Peaks.IsVisible = cam2Visible;
            Cam3Line.IsVisible = cam3Visible;
            Cam3Peaks.IsVisible = cam3Visible;
            Cam4Line.IsVisible = cam4Visible;
            Cam4Peaks.IsVisible = cam4Visible;

            // RefreshPlot sets visibility from the selection flags again, which overrides the
            // restored values wherever the two differ.
            RefreshPlot(true);
            return matCalibrationOutputFilePaths;
        }

        /// <summary>
        /// Moves every direct subfolder of sourceDirectory whose name matches the host-name pattern
        /// into its _ReplacedCameras subfolder, creating that subfolder first if needed. Each match
        /// is moved whole, not copied, and nested folders are not searched.
        /// </summary>
        private void MoveAllBackupsDuringCameraReplacement(string sourceDirectory, string pcHostName)
        {
            Log.Record(LineViewLogLevel.INFO, LineViewLogCategory.GENERAL, "Moving up all backup directories in MatCalUploadBackup, as we're performing a camera replacement");
            string camReplacementDirectory = Path.Combine(sourceDirectory, "_ReplacedCameras");
            if (!Directory.Exists(camReplacementDirectory))
            {
                Directory.CreateDirectory(camReplacementDirectory);
            }

            // This is a regex anchored at the start. Characters in the host name that have regex
            // meaning are not escaped. The "_ReplacedCameras" folder does not start with the host
            // name, so it is never moved into itself.
            string searchPattern = "^" + pcHostName; // The string you are searching for

            // The list is taken once, before any move, so folders moved during the loop do not
            // change what is iterated.
            string[] directories = Directory.GetDirectories(sourceDirectory);


            foreach (string directory in directories)
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(directory);
                if (Regex.IsMatch(directoryInfo.Name, searchPattern))
                {
                    string newDirectoryPath = Path.Combine(camReplacementDirectory, Path.GetFileName(directory));
                    // Directory.Move throws IOException if a folder of that name already exists in
                    // _ReplacedCameras. The exception ends the save through its catch.
                    Directory.Move(directory, newDirectoryPath);
                    continue;
                }
            }
        }

        /// <summary>
        /// Checks only that each key is present, not the pixel values.
        /// </summary>
        private Boolean ReceivedAllMiddlePixels()
        {
            return _finalMiddlePixelDictionary.ContainsKey(CameraSelection.Camera1) &&
                _finalMiddlePixelDictionary.ContainsKey(CameraSelection.Camera2) &&
                _finalMiddlePixelDictionary.ContainsKey(CameraSelection.Camera3) &&
                _finalMiddlePixelDictionary.ContainsKey(CameraSelection.Camera4);
        }

        /// <summary>
        /// Writes the request, reads the hub's calibration back and compares the two. It returns
        /// normally only when they match, so the caller treats a normal return as success.
        /// </summary>
        private void SendAndVerifyCalToHub(SetSystemCalibrationRequest calDataToSaveRequest)
        {
            _grpcService.HubInterface.SetSystemCalibration(calDataToSaveRequest);

            // Read calibration data back to verify write
            Torbenia.G3Ls.CalibrationData hubCalData =
                    _grpcService.HubInterface.GetSystemCalibration(new GetSystemCalibrationRequest()).CalibrationData;
            // Equals is protobuf value equality over the whole message, so any field the hub
            // normalizes or drops counts as a failed write.
            if (!hubCalData.Equals(calDataToSaveRequest.CalibrationData))
            {
                // Something went wrong writing new calibration
                Log.Record(LineViewLogLevel.ERROR, LineViewLogCategory.APPLICATION, $"Failed to save Calibration data: Attempted to save {calDataToSaveRequest.ToString()}, but retrieved Pre Cal hub data: {hubCalData.ToString()}");
                throw new Exception("Failed to save Calibration data to hub");
            }
        }
        /// <summary>
        /// Wraps the adjusted points in a new CameraCalData. All other fields keep their defaults,
        /// and the count matches the number of points.
        /// </summary>
        private Torbenia.G3Ls.CameraCalData GetCameraCalDataFromAdjustedClCurve(RepeatedField<CalCurvePoint> calPoints)
        {
            Torbenia.G3Ls.CameraCalData cameraCalData = new Torbenia.G3Ls.CameraCalData();
            cameraCalData.CameraCurve.AddRange(calPoints);
            // The count always equals the number of points added. Example: 12 points give
            // NumCameraCurvePoints 12.
            cameraCalData.NumCameraCurvePoints = (uint)calPoints.Count;
            return cameraCalData;
        }
        /// <summary>
        /// Linear interpolation of the angle at dPixel over a curve of points assumed sorted by
        /// ascending FPixel. The segment is the first point whose FPixel exceeds dPixel and the
        /// point before it. Outside the curve the nearest end segment is extrapolated. Example:
        /// with points (100 px, 10.0°) and (200 px, 20.0°), dPixel 150 gives 15.0°, and dPixel 250
        /// gives 25.0° from the last segment. At least two points are required, or indexing [1]
        /// throws. Two points with the same FPixel divide by zero and give infinity or NaN.
        /// </summary>
        private double CalAngle(double dPixel, RepeatedField<CalCurvePoint> calPoints)
        {
            int index = 0;
            double angle;

            int count = calPoints.Count;
            // The loop stops at the first point strictly above dPixel, so a pixel equal to a
            // point's FPixel selects the segment that starts at that point. Example: points at
            // 100, 200 and 300 px with dPixel 200 give index 2. The segment is 200 to 300, and the
            // result is the angle of the 200 px point.
            for (index = 0; index < count; ++index)
            {
                if (calPoints[index].FPixel > dPixel)
                    break;
            }

            // dPixel is at or below the first point, so the first segment is extended backward.
            if (index == 0)
            {
                angle = calPoints[0].FAngle + (dPixel - calPoints[0].FPixel) * (calPoints[1].FAngle - calPoints[0].FAngle) / (calPoints[1].FPixel - calPoints[0].FPixel);
            }
            else if (index == count)
            {
                angle = calPoints[count - 2].FAngle + (dPixel - calPoints[count - 2].FPixel) * (calPoints[(count - 1)].FAngle - calPoints[count - 2].FAngle) / (calPoints[(count - 1)].FPixel - calPoints[count - 2].FPixel);
            }
            else
            {
                // Interior case: interpolate between the point before index and the point at
                // index.
                angle = calPoints[(index - 1)].FAngle + (dPixel - calPoints[(index - 1)].FPixel) * (calPoints[index].FAngle - calPoints[(index - 1)].FAngle) / (calPoints[index].FPixel - calPoints[(index - 1)].FPixel);
            }

            return angle;
        }
        /// <summary>
        /// FIRST maps to camera 1 and SECOND to camera 3. Other planes also give camera 1.
        /// </summary>
        private static CameraSelection GetFirstCameraSelection(G3lsPlane plane)
        {
            // The default covers every plane other than the two cases listed.
            CameraSelection firstCamSelection = CameraSelection.Camera1;
            switch (plane)
            {
                case G3lsPlane.PLANE_1:
                    firstCamSelection = CameraSelection.Camera1;
                    break;
                case G3lsPlane.PLANE_2:
                    firstCamSelection = CameraSelection.Camera3;
                    break;
                default:
                    break;

            }
            return firstCamSelection;
        }
        private void InitializePlotModel()
        {
            // The legend sits inside the plot area at the top left, laid out as one horizontal
            // row.
            _plotModel.LegendTitle = "Plot Legend";
            _plotModel.LegendOrientation = LegendOrientation.Horizontal;
            _plotModel.LegendPlacement = LegendPlacement.Inside;
            _plotModel.LegendPosition = LegendPosition.TopLeft;
            // An alpha of 200 out of 255 makes the legend background partly transparent.
            _plotModel.LegendBackground = OxyColor.FromAColor(200, OxyColors.White);
            _plotModel.LegendBorder = OxyColors.Black;

            // The x-axis spans exactly the stored line length, and panning and zooming are
            // disabled so the target line stays in view.
            LinearAxis xaxis = new LinearAxis
            {
                Position = AxisPosition.Bottom,
                Maximum = G3LSAlignment.PlotRange,
                Minimum = 0,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot,
                Title = "Pixel",
                IntervalLength = 100,
                IsPanEnabled = false,
                IsZoomEnabled = false
            };
            _plotModel.Axes.Add(xaxis);

            // Both limits are fixed and panning and zooming are off, so signal values above 300 or
            // below -10 fall outside the view.
            LinearAxis yaxis = new LinearAxis
            {
                Position = AxisPosition.Left,
                Maximum = 300,
                Minimum = -10,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot,
                Title = "Signal",
                IntervalLength = 50,
                IsPanEnabled = false,
                IsZoomEnabled = false
            };
            _plotModel.Axes.Add(yaxis);

            // All series start hidden. RefreshPlot shows them once a camera is selected.
            Cam1Line = new LineSeries
            {
                Title = "Cam 1",
                IsVisible = false,
                Color = _cam1Color,
                CanTrackerInterpolatePoints = false,
                StrokeThickness = 1.0
            };
            _plotModel.Series.Add(Cam1Line);

            Cam2Line = new LineSeries
            {
                Title = "Cam 2",
                IsVisible = false,
                Color = _cam2Color,
                CanTrackerInterpolatePoints = false,
                StrokeThickness = 1.0
            };
            _plotModel.Series.Add(Cam2Line);

            Cam3Line = new LineSeries
            {
                Title = "Cam 3",
                IsVisible = false,
                Color = _cam3Color,
                CanTrackerInterpolatePoints = false,
                StrokeThickness = 1.0
            };
            _plotModel.Series.Add(Cam3Line);

            Cam4Line = new LineSeries
            {
                Title = "Cam 4",
                IsVisible = false,
                Color = _cam4Color,
                CanTrackerInterpolatePoints = false,
                StrokeThickness = 1.0
            };
            _plotModel.Series.Add(Cam4Line);
            // The peak series are added after the four lines, so they are drawn on top of them.
            Cam1Peaks = new LineSeries
            {
                Title = "Cam 1 Peaks",
                LineStyle = LineStyle.Dot,
                IsVisible = false,
                Color = OxyColor.FromRgb(120, 120, 120),
                CanTrackerInterpolatePoints = false,
                StrokeThickness = 3.0
            };
            _plotModel.Series.Add(Cam1Peaks);

            Cam2Peaks = new LineSeries
            {
                Title = "Cam 2 Peaks",
                LineStyle = LineStyle.Dot,
                IsVisible = false,
                Color = OxyColor.FromRgb(255, 120, 120),
                CanTrackerInterpolatePoints = false,
                StrokeThickness = 3.0
            };
            _plotModel.Series.Add(Cam2Peaks);

            Cam3Peaks = new LineSeries
            {
                Title = "Cam 3 Peaks",
                LineStyle = LineStyle.Dot,
                IsVisible = false,
                Color = OxyColor.FromRgb(120, 120, 255),
                CanTrackerInterpolatePoints = false,
                StrokeThickness = 3.0
            };
            _plotModel.Series.Add(Cam3Peaks);

            Cam4Peaks = new LineSeries
            {
                Title = "Cam 4 Peaks",
                LineStyle = LineStyle.Dot,
                IsVisible = false,
                Color = OxyColor.FromRgb(200, 120, 255),
                CanTrackerInterpolatePoints = false,
                StrokeThickness = 3.0
            };
            _plotModel.Series.Add(Cam4Peaks);

            // AddAnnotations relies on this being annotation index 0. Adding another annotation
            // first would move the target line.
            LineAnnotation anno2 = new LineAnnotation
            {
                Type = LineAnnotationType.Vertical,
                StrokeThickness = 4,
                Text = "Target Line",
                TextLinePosition = 0.3,
                Color = OxyColor.FromRgb(0, 0, 0)
            };
            _plotModel.Annotations.Add(anno2);

            // A default controller, exposed next to the model.
            _plotController = new PlotController();
        }
        /// <summary>
        /// Moves and recolours the single target line. Nothing here invalidates the plot. The
        /// camera setters redraw right after calling it, and StepEntered relies on the next redraw.
        /// </summary>
        private void AddAnnotations(int XCoordinate, CameraSelection camSelection)
        {
            ((LineAnnotation)_plotModel.Annotations[0]).X = XCoordinate;
            ((LineAnnotation)_plotModel.Annotations[0]).Color = camColorDict[camSelection];
        }
        /// <summary>
        /// The curve in _preCalibrationData is replaced point by point for each camera that
        /// appears, so the save step uses the new initial curves. Cameras not listed keep their old
        /// curve. A null CalibrationData throws here.
        /// </summary>
        private void ParseNewInitialCalibrationData(InitialCalibrationData initialCalibrationData)
        {
            // Only the cameras that appear in the event are touched. Example: an event listing
            // cameras 1 and 3 rewrites those two curves and leaves cameras 2 and 4 as they were.
            foreach (InitialCalibrationData.CalCurveAndCamera cc in initialCalibrationData.GetCalCurveAndCameras())
            {
                switch (cc.cameraSelection)
                {
                    case CameraSelection.Camera1:
                        // The event's field reference is kept as it is.
                        _initialCam1CalPoints = cc.calCurvePoints;
                        // Cleared first, so the new points replace the old curve instead of being
                        // appended to it.
                        _preCalibrationData.CalibrationData.Camera1CalData.CameraCurve.Clear();
                        foreach (CalCurvePoint point in cc.calCurvePoints)
                        {
                            _preCalibrationData.CalibrationData.Camera1CalData.CameraCurve.Add(point);
                        }
                        break;
                    case CameraSelection.Camera2:
                        _initialCam2CalPoints = cc.calCurvePoints;
                        _preCalibrationData.CalibrationData.Camera2CalData.CameraCurve.Clear();
                        foreach (CalCurvePoint point in cc.calCurvePoints)
                        {
                            _preCalibrationData.CalibrationData.Camera2CalData.CameraCurve.Add(point);
                        }
                        break;
                    case CameraSelection.Camera3:
                        _initialCam3CalPoints = cc.calCurvePoints;
                        _preCalibrationData.CalibrationData.Camera3CalData.CameraCurve.Clear();
                        foreach (CalCurvePoint point in cc.calCurvePoints)
                        {
                            _preCalibrationData.CalibrationData.Camera3CalData.CameraCurve.Add(point);
                        }
                        break;
                    case CameraSelection.Camera4:
                        _initialCam4CalPoints = cc.calCurvePoints;
                        _preCalibrationData.CalibrationData.Camera4CalData.CameraCurve.Clear();
                        foreach (CalCurvePoint point in cc.calCurvePoints)
                        {
                            _preCalibrationData.CalibrationData.Camera4CalData.CameraCurve.Add(point);
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Works on the Series base type, so it hides every series whatever its kind.
        /// </summary>
        private void HideAllSeries()
        {
            foreach (OxyPlot.Series.Series series in _plotModel.Series)
            {
                series.IsVisible = false;
            }
        }

        /// <summary>
        /// Every series is hidden first, then only the selected cameras' lines, and their peaks if
        /// enabled, are shown again. This overrides any visibility set elsewhere.
        /// </summary>
        private void RefreshPlot(bool UpdateData = true)
        {
            HideAllSeries();

            Cam1Line.IsVisible = Camera1Selected;

            Cam2Line.IsVisible = Camera2Selected;

            Cam3Line.IsVisible = Camera3Selected;

            Cam4Line.IsVisible = Camera4Selected;

            Cam1Peaks.IsVisible = Camera1Selected && PlotDetectedPeaks;
            Cam2Peaks.IsVisible = Camera2Selected && PlotDetectedPeaks;
            Cam3Peaks.IsVisible = Camera3Selected && PlotDetectedPeaks;
            Cam4Peaks.IsVisible = Camera4Selected && PlotDetectedPeaks;

            // false only redraws. true also makes OxyPlot re-read the series data.
            _plotModel.InvalidatePlot(UpdateData);
        }

        /// <summary>
        /// Replacement data objects stay in _replacementCameraCalDataDict, but with the flags false
        /// they are never used. The views are not notified of the flag change.
        /// </summary>
        public void CleanStep()
        {
            // Each assignment reruns validation, so all three fields are flagged as blank and
            // HaveSimDimensions becomes false.
            ImageHeightText = "";
            ImageWidthText = "";
            ImageOffsetFromFloorText = "";

            // Only the text entries and these flags are reset. The selections, the middle pixels,
            // the plot data and the working pre-calibration are left as they are.
            _usingReplacementCamerasDict[CameraSelection.Camera1] = false;
            _usingReplacementCamerasDict[CameraSelection.Camera2] = false;
            _usingReplacementCamerasDict[CameraSelection.Camera3] = false;
            _usingReplacementCamerasDict[CameraSelection.Camera4] = false;
        }

    }
}
