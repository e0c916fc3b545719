/*
 * Drives a WPF tracking screen that shows live hub events on an OxyPlot chart and three text
 * consoles, and runs a step-by-step accuracy evaluation against a list of screen targets. Hub
 * shots, plane events, camera events, shot logs and calibration data arrive through handlers wired
 * in the constructor. In advanced mode they feed the consoles and plot; in accuracy-evaluation
 * mode a shot moves evaluationState from WAITING_FOR_SHOT to SHOT_RECEIVED. Button commands then
 * record a per-target result and a history row, move through the targets and, after the last one,
 * compute a pass, warning or fail verdict and draw it on the plot. Completion raises
 * AccuracyEvaluationComplete, whose own handler archives settings, history and a plot image and
 * uploads the first two to S3.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using CsvHelper;
using TortaNex.Core.Api.Client;
using TortaNex.Core.Api.GameConfig;
using TortaNex.Core.Models;
using Torbenia.G3Ls;
using Torbenia.LineScan.LineView.Core.AccuracyEvaluation;
using Torbenia.LineScan.LineView.Core.EventArgs;
using Torbenia.LineScan.LineView.Core.Events;
using Torbenia.LineScan.LineView.Core.Services;
using Newtonsoft.Json;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
namespace Torbenia.LineScan.LineView.Core.ViewModels
{
    /// <summary>
    /// Holds both the advanced-mode live view and the accuracy evaluation. CurrentTrackingGridState
    /// decides which of the two incoming shots feed. Every normal-tracking request built here reads
    /// the timeout and size limit from _activeGame, so a game must be selected before those paths
    /// run.
    /// </summary>
    public class TrackingGridViewModel : BindableBase
    {
        /// <summary>
        /// Identifies which verification button was pressed. ButtonClickedEnumToString turns the
        /// value into the text stored in each history row.
        /// </summary>
        public enum AccuracyButtonClicked
        {
            OK,
            UNSURE,
            FAILURE,
            PLANE_ALIGNMENT_FAILURE
        }

        /// <summary>
        /// Outcome passed to AccuracyEvaluationComplete; its name also ends the history folder name
        /// built in HandleAccuracyEvaluationCompleteAsync. HandleLastShot sends EVENT_VIEWER when
        /// IsInEventViewer is true, and the validation buttons send SUCCESS or FAIL.
        /// </summary>
        public enum AccuracyEvaluationCompletionStatus
        {
            SUCCESS,
            INCOMPLETE,
            FAIL,
            EVENT_VIEWER
        }

        /// <summary>
        /// Overall verdict set by GetFinalResultFromResults. finalAccuracyResultString turns it
        /// into the verification text, and HandleLastShot uses TEST_FAILED to block saving
        /// calibration.
        /// </summary>
        enum AccuracyEvaluationFinalTestResult
        {
            TEST_PASSED,
            TEST_WARNING,
            TEST_FAILED
        }

        /// <summary>
        /// Steps of the accuracy evaluation. The evaluationState setter maps each step to
        /// instruction text, and the Is...Visible properties derive panel visibility from it. Only
        /// WAITING_FOR_SHOT lets HandleShotReceived act on an incoming shot.
        /// </summary>
        public enum EvaluationState
        {
            TEST_NOT_STARTED,
            WARN_USER_CLEAR_AERA,
            WAITING_FOR_SHOT,
            SHOT_RECEIVED,
            SHOWING_VERIFICATION_SCREEN,
            TEST_COMPLETE,
            SLOW_SHOT,
            FAST_SHOT
        }
        enum LastTrackingModeSelected
        {
            LAST_TRACKING_MODE_STANDBY,
            LAST_TRACKING_MODE_NORMAL,
            LAST_TRACKING_MODE_PLANE_1,
            LAST_TRACKING_MODE_PLANE_2
        };
        /// <summary>
        /// Selects the path HandleShotReceived takes: ACCURACY_EVALUATION drives the target state
        /// machine, and ADVANCED_MODE feeds the consoles and plot.
        /// </summary>
        enum TrackingGridState
        {
            ACCURACY_EVALUATION,
            ADVANCED_MODE
        }

        /// <summary>
        /// Kept as the inverse of PlaneModeIsActive by that property's setter, which also raises
        /// its change notice. Assigning it directly leaves the two out of step and raises nothing.
        /// </summary>
        public bool NotPlaneModeIsActive { get; set; } = true;
        /// <summary>
        /// Cap on newline characters per console text. When a new line pushes the count past it,
        /// the AddLineTo...Console methods clip the start of the text.
        /// </summary>
        private static int MAX_CONSOLE_LINES = 200;
        /// <summary>
        /// Setting this first raises change notices for the two Is...State flags, then runs side
        /// effects. Entering accuracy evaluation hides the legend and clears consoles and plot
        /// series. Entering advanced mode restarts the test, which clears annotations and returns
        /// evaluationState to WARN_USER_CLEAR_AERA; it then asks the view to reset its controls and
        /// shows the legend. The backing field starts at ACCURACY_EVALUATION without these side
        /// effects running.
        /// </summary>
        private TrackingGridState CurrentTrackingGridState
        {
            get
            {
                return _currentTrackingGridState;
            }
            set
            {
                _currentTrackingGridState = value;
                RaisePropertyChanged(nameof(IsAccuracyEvaluationState));
                RaisePropertyChanged(nameof(IsAdvancedModeState));
                switch (value)
                {
                    case TrackingGridState.ACCURACY_EVALUATION:
                        _plotModel.IsLegendVisible = false;
                        ClearEventViewerGUI();
                        break;

                    case TrackingGridState.ADVANCED_MODE:
                        RestartTest();
                        ResetControlsPosition?.Invoke();
                        _plotModel.IsLegendVisible = true;
                        break;
                }
            }
        }
        /// <summary>
        /// Number shown in the "Got Shot" and "Shot N Received" console lines. Advanced mode
        /// increments it after logging each shot, and a hub disconnect sets it to 0.
        /// </summary>
        private int shotCount = 1;

        /// <summary>
        /// When true, HandleLastShot ends the run directly at TEST_COMPLETE and raises completion
        /// with EVENT_VIEWER, instead of showing the save/abort verification screen.
        /// </summary>
        public bool IsInEventViewer
        {
            get { return _isInEventViewer; }
            set
            {
                SetProperty(ref _isInEventViewer, value);
            }
        }
        bool _isInEventViewer;

        public bool IsAccuracyEvaluationState { get { return CurrentTrackingGridState == TrackingGridState.ACCURACY_EVALUATION; } }
        public bool IsAdvancedModeState { get { return CurrentTrackingGridState == TrackingGridState.ADVANCED_MODE; } }

        private TrackingGridState _currentTrackingGridState;

        public IG3lsHubGrpcClients GrpcService { get { return _grpcService; } }

        /// <summary>
        /// Hub client: the source of every live event handled here and the target of every
        /// SetTrackingMode request.
        /// </summary>
        IG3lsHubGrpcClients _grpcService;
        /// <summary>
        /// Used only by the completion handler, to upload the archived result files.
        /// </summary>
        AwsService _awsService;
        /// <summary>
        /// Carries connection-change and full-screen events. Full-screen entry and exit go through
        /// it rather than setting PlotFullScreen directly.
        /// </summary>
        IEventAggregator _eventAggregator;

        /// <summary>
        /// Each command is created on first read and cached in its matching _cmd_ field, so
        /// bindings get the same instance on every read.
        /// </summary>
        public DelegateCommand EnterStandbyCommand { get { return _cmd_enter_standby ?? (_cmd_enter_standby = new DelegateCommand(EnterStandby)); } }
        public DelegateCommand EnterNormalTrackingCommand { get { return _cmd_enter_normal_tracking ?? (_cmd_enter_normal_tracking = new DelegateCommand(EnterNormalTrackingAndClearGUI)); } }
        public DelegateCommand EnterPlane1TrackingCommand { get { return _cmd_enter_plane_1_tracking ?? (_cmd_enter_plane_1_tracking = new DelegateCommand(EnterPlane1Tracking)); } }
        public DelegateCommand EnterPlane2TrackingCommand { get { return _cmd_enter_plane_2_tracking ?? (_cmd_enter_plane_2_tracking = new DelegateCommand(EnterPlane2Tracking)); } }
        public DelegateCommand ClearConsoleTextsCommand { get { return _cmd_clear_console_texts ?? (_cmd_clear_console_texts = new DelegateCommand(ClearEventViewerGUI)); } }
        public DelegateCommand EnterFullScreenCommand { get { return _cmd_enter_full_screen ?? (_cmd_enter_full_screen = new DelegateCommand(EnterFullScreen)); } }
        public DelegateCommand ExitFullScreenCommand { get { return _cmd_exit_full_screen ?? (_cmd_exit_full_screen = new DelegateCommand(ExitFullScreen)); } }
        public DelegateCommand RestartCamerasCommand { get { return _cmd_restart_cameras ?? (_cmd_restart_cameras = new DelegateCommand(RestartCameras)); } }

        /// <summary>
        /// Takes its parameter from the view. TestSimultaneousTimeout casts it to bool, so any
        /// argument that is not a boxed bool throws.
        /// </summary>
        public DelegateCommand<object> ToggleSimultaneousTest { get { return _cmd_test_simultaneous_timeout ?? (_cmd_test_simultaneous_timeout = new DelegateCommand<object>(TestSimultaneousTimeout)); } }
        public DelegateCommand StartTestCommand { get { return _cmd_start_test ?? (_cmd_start_test = new DelegateCommand(StartTest)); } }
        public DelegateCommand AcknowledgeStartInstructionsCommand { get { return _cmd_acknowledge_start_instructions ?? (_cmd_acknowledge_start_instructions = new DelegateCommand(AcknowledgeStartInstructions)); } }
        public DelegateCommand RestartTestCommand { get { return _cmd_restart_test ?? (_cmd_restart_test = new DelegateCommand(RestartTest)); } }
        /// <summary>
        /// The three verification buttons. Success records a Green result, failure records a Red
        /// one, and unsure records history only and repeats the same target.
        /// </summary>
        public DelegateCommand TargetSuccessCommand { get { return _cmd_target_success ?? (_cmd_target_success = new DelegateCommand(TargetShotConfirmed)); } }
        public DelegateCommand TargetUsureCommand { get { return _cmd_target_usure ?? (_cmd_target_usure = new DelegateCommand(UnsureShot)); } }
        public DelegateCommand TargetFailureCommand { get { return _cmd_target_failure ?? (_cmd_target_failure = new DelegateCommand(ShotFailed)); } }
        /// <summary>
        /// Feeds a fabricated shot through the same handlers as real hub data; see SimulateShot.
        /// </summary>
        public DelegateCommand SimulateShotCommand { get { return _cmd_simulate_shot ?? (_cmd_simulate_shot = new DelegateCommand(SimulateShot)); } }
        public DelegateCommand OpenTargetsFileCommand { get { return _cmd_open_targets_file ?? (_cmd_open_targets_file = new DelegateCommand(OpenTargetsFile)); } }
        public DelegateCommand SwitchToAdvancedModeCommand { get { return _cmd_switch_to_advanced_mode ?? (_cmd_switch_to_advanced_mode = new DelegateCommand(SwitchToAdvancedMode)); } }
        public DelegateCommand SwitchToAccuracyEvaluationModeCommand { get { return _cmd_switch_to_accuracy_evaluation_mode ?? (_cmd_switch_to_accuracy_evaluation_mode = new DelegateCommand(SwitchToAccuracyEvaluation)); } }

        /// <summary>
        /// Final save and abort buttons on the verification screen. Both raise
        /// AccuracyEvaluationComplete, with SUCCESS or FAIL.
        /// </summary>
        public DelegateCommand ValidationPassCommand { get { return _cmd_validation_pass ?? (_cmd_validation_pass = new DelegateCommand(ValidationPass)); } }
        public DelegateCommand ValidationFailCommand { get { return _cmd_validation_fail ?? (_cmd_validation_fail = new DelegateCommand(ValidationFail)); } }

        /// <summary>
        /// Value component of each ScatterPoint, one per series, set by AddShotToPlot and
        /// AddPlaneEventToPlot.
        /// </summary>
        const int PLANE_1_PLOT_VALUE = 1;
        const int PLANE_2_PLOT_VALUE = 2;
        const int SCREEN_PLOT_VALUE = 3;

        DelegateCommand _cmd_enter_standby, _cmd_enter_normal_tracking, _cmd_enter_plane_1_tracking, _cmd_enter_plane_2_tracking, _cmd_clear_console_texts, _cmd_enter_full_screen, _cmd_exit_full_screen, _cmd_restart_cameras;

        DelegateCommand<object> _cmd_test_simultaneous_timeout;

        DelegateCommand _cmd_start_test, _cmd_acknowledge_start_instructions, _cmd_restart_test, _cmd_target_success, _cmd_target_usure, _cmd_target_failure, _cmd_simulate_shot;

        DelegateCommand _cmd_open_targets_file, _cmd_switch_to_advanced_mode, _cmd_switch_to_accuracy_evaluation_mode;

        DelegateCommand _cmd_validation_pass, _cmd_validation_fail;
        /// <summary>
        /// Plot annotations reused across shots. The red circle marks the current target, and the
        /// yellow and green circles are centred on the reported ball position.
        /// AddPlaneAnnotationFromTarget replaces the text annotation with a new instance on each
        /// shot.
        /// </summary>
        private TextAnnotation _planeAlignmentAnnotation;
        private EllipseAnnotation _redCircleAnnotation;
        private EllipseAnnotation _yellowCircleAnnotation;
        private EllipseAnnotation _greenCircleAnnotation;

        /// <summary>
        /// Chart model bound by the view. Axes[0] is X and Axes[1] is Y because of their insertion
        /// order in InitializePlotModel, and the rescale methods index them that way.
        /// </summary>
        public PlotModel _plotModel { get; private set; }
        public PlotController _plotController { get; private set; }

		/// <summary>
		/// Size, in plot units, of the alignment label box. Only GetOffsets uses these.
		/// </summary>
		const int PLANE_ANNOTATION_WIDTH = 1000;
		const int PLANE_ANNOTATION_HEIGHT = 1000;

		/// <summary>
		/// One series per source. Each add clears all three series first, so the plot shows only
		/// the latest shot or plane event.
		/// </summary>
		ScatterSeries plane1PointSeries;
        ScatterSeries plane2PointSeries;
        ScatterSeries screenPointSeries;

		/// <summary>
		/// Grid placement for the plot and the controls panel. PlotFullScreen rewrites these values
		/// to switch between the normal and full-screen layouts.
		/// </summary>
		int _oxyPlotColumn = 1;
        public int OxyPlotColumn
        {
            get { return _oxyPlotColumn; }
            set
            {
                SetProperty(ref _oxyPlotColumn, value);
            }
        }

		int _oxyPlotRow = 1;
        public int OxyPlotRow
        {
            get { return _oxyPlotRow; }
            set
            {
                SetProperty(ref _oxyPlotRow, value);
            }
        }

		int _OxyPlotColumnSpan = 4;
        public int OxyPlotColumnSpan
        {
            get { return _OxyPlotColumnSpan; }
            set
            {
                SetProperty(ref _OxyPlotColumnSpan, value);
            }
        }

		int _OxyPlotRowSpan = 6;
        public int OxyPlotRowSpan
        {
            get { return _OxyPlotRowSpan; }
            set
            {
                SetProperty(ref _OxyPlotRowSpan, value);
            }
        }

        int _ControlsColumn;
        public int ControlsColumn
        {
            get { return _ControlsColumn; }
            set
            {
                SetProperty(ref _ControlsColumn, value);
            }
        }

		int _ControlsColumnSpan = 2;
        public int ControlsColumnSpan
        {
            get { return _ControlsColumnSpan; }
            set
            {
                SetProperty(ref _ControlsColumnSpan, value);
            }
        }

		int _ControlsRowSpan = 5;
        public int ControlsRowSpan
        {
            get { return _ControlsRowSpan; }
            set
            {
                SetProperty(ref _ControlsRowSpan, value);
            }
        }
        /// <summary>
        /// Running minimum and maximum of reported object sizes. MinSize starts at 5000 and MaxSize
        /// at 0 so that the first reported size replaces both, and ClearEventViewerGUI restores
        /// these starting values.
        /// </summary>
        int _minSize = 5000;
        int _maxSize = 0;
        bool _showMinMaxValues = false;

        /// <summary>
        /// Screen size and floor offset copied from the calibration's Plane3Settings. They stay 0
        /// until calibration data arrives in the constructor or in HandleCalibrationEventData.
        /// </summary>
        private int ScreenWidthHundredthInches { get; set; }
        private int ScreenHeightHundredthInches { get; set; }
        private int ImageFloorOffsetHundredthInches { get; set; }

        public int MinSize
        {
            get { return _minSize; }
            set
            {
                SetProperty(ref _minSize, value);
            }
        }
        public int MaxSize
        {
            get { return _maxSize; }
            set
            {
                SetProperty(ref _maxSize, value);
            }
        }
        public bool ShowMinMaxValues
        {
            get { return _showMinMaxValues; }
            set
            {
                SetProperty(ref _showMinMaxValues, value);
            }
        }

        /// <summary>
        /// When false, each shot in advanced mode re-sends a normal-tracking request to the hub.
        /// When true (the default), the hub mode is left unchanged after a shot.
        /// </summary>
        public bool ManualRestartCameras
        {
            get { return _ManualRestartCameras; }
            set
            {
                SetProperty(ref _ManualRestartCameras, value);
            }
        }
        bool _ManualRestartCameras = true;

        /// <summary>
        /// When true, HandlePlaneReceived lowers each plane event's YLocation by
        /// ImageFloorOffsetHundredthInches before logging and plotting it.
        /// </summary>
        public bool ApplyImageFloorOffset
        {
            get { return _applyImageFloorOffset; }
            set
            {
                SetProperty(ref _applyImageFloorOffset, value);
            }
        }
        bool _applyImageFloorOffset;

        /// <summary>
        /// Set true by the plane-1, plane-2 and detailed modes and false by standby and normal
        /// tracking. It decides whether single plane events are plotted in HandlePlaneReceived.
        /// </summary>
        public bool PlaneModeIsActive
        {
            get { return _planeModeIsActive; }
            set
            {
                SetProperty(ref _planeModeIsActive, value);
                NotPlaneModeIsActive = !_planeModeIsActive;
                RaisePropertyChanged(nameof(NotPlaneModeIsActive));
                //set Image Plane3 floor adjusted to off, when Golf/Game Sim mode is active, as it is not applicable then
                if (_planeModeIsActive == false)
                {
                    ApplyImageFloorOffset = false;
                }
            }
        }
        bool _planeModeIsActive;

        /// <summary>
        /// Game configuration whose timeout and size feed every normal-tracking request. It is an
        /// element of gameConfigs, so edits made through GameSpecificSizeInches and
        /// GameSpecificTimeoutMs change that list entry for the rest of the session.
        /// </summary>
        GameConfigResponseDto _activeGame;

        /// <summary>
        /// Labels for the game picker, one per loaded config, with " (Default)" appended while the
        /// built-in defaults are in use. ActiveSportTypeString's setter strips the suffix again
        /// before matching.
        /// </summary>
        public List<string> SportTypeStrings
        {
            get
            {
                var list = new List<string>();
                foreach (var config in gameConfigs)
                {
                    list.Add(_usingDefaultGames ? $"{config.GameType} (Default)" : $"{config.GameType}");
                }
                return list;
            }
        }
        public string ActiveSportTypeString
        {
            // Returns an empty string while no game is active.
            get => _activeGame == null ? "" : _usingDefaultGames? $"{_activeGame.GameType} (Default)" : $"{_activeGame.GameType}";
            set
            {
                // Matching compares GameType.ToString() with the label minus " (Default)". For
                // example, "Golf (Default)" becomes "Golf" and selects the Golf entry. A label
                // with no match logs an error and falls back to the first config. If no configs
                // are loaded but a game was active, normal tracking is started again with that
                // unchanged previous game.
                var prevGame = _activeGame;
                if (gameConfigs != null)
                {
                    string configWithoutDefault = value.Replace(" (Default)", "");
                    var matchingGames = gameConfigs.Where(gameConfig => gameConfig.GameType.ToString() == configWithoutDefault);
                    if (matchingGames.Count() == 0)
                    {
                        Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.GENERAL, $"Could not find game config for {value}");
                        _activeGame = gameConfigs.First(); //Default to the first game config
                    }
                    else
                    {
                        _activeGame = matchingGames.First(); //Select the first matching game config
                    }
                    RaisePropertyChanged(nameof(GameSpecificSizeInches));
                    RaisePropertyChanged(nameof(GameSpecificTimeoutMs));
                }
                else if (prevGame != null)
                {
                    //Default to Normal mode
                    EnterNormalTrackingAndClearGUI();
                }
            }
        }
        /// <summary>
        /// Both game-specific properties return 0 and ignore writes while no game is active.
        /// Otherwise a write takes effect at the next tracking request built from _activeGame.
        /// </summary>
        public float GameSpecificSizeInches
        {
            get => _activeGame == null ? 0 : _activeGame.TrackedObjectSizeInInches;
            set
            {
                if (_activeGame != null)
                    _activeGame.TrackedObjectSizeInInches = value;
            }
        }
        public int GameSpecificTimeoutMs
        {
            get => _activeGame == null ? 0 : _activeGame.ShotDetectionTimeoutInMilliseconds;
            set
            {
                if (_activeGame != null)
                    _activeGame.ShotDetectionTimeoutInMilliseconds = value;
            }
        }

        public bool EnterStandbyButtonEnabled { get { return true; } }
        public bool EnterPlaneTrackingButtonEnabled { get { return true; } }
        /// <summary>
        /// Reads the hub client's state on every get. The Enter... methods raise this change notice
        /// after sending each mode request.
        /// </summary>
        public bool TrackingIsStandby { get { return _grpcService.TrackingState == TrackingStateEnum.StateTrackingNotTracking; } }

        /// <summary>
        /// Layout values are set before the flag. Full screen moves the plot to column 0 spanning 6
        /// columns and shrinks the controls to 3 rows; normal layout restores column 1 spanning 4
        /// columns and 5 control rows. The two button visibilities swap to match. The full-screen
        /// event subscriber in the constructor sets this property.
        /// </summary>
        public bool PlotFullScreen
        {
            get { return _plotFullScreen; }
            set
            {
                if (value == true)
                {
                    ExitFullScreenButtonVisibility = Visibility.Visible;
                    EnterFullScreenButtonVisibility = Visibility.Hidden;
                    OxyPlotColumn = 0;
                    OxyPlotColumnSpan = 6;
                    OxyPlotRowSpan = 6;
                    ControlsColumnSpan = 1;
                    ControlsRowSpan = 3;
                }
                else
                {
                    EnterFullScreenButtonVisibility = Visibility.Visible;
                    ExitFullScreenButtonVisibility = Visibility.Hidden;
                    OxyPlotColumn = 1;
                    OxyPlotColumnSpan = 4;
                    OxyPlotRowSpan = 6;
                    ControlsColumnSpan = 1;
                    ControlsRowSpan = 5;
                }
                SetProperty(ref _plotFullScreen, value);
            }
        }

        bool _plotFullScreen;

        public Visibility EnterFullScreenButtonVisibility
        {
            get { return _enterFullScreenButtonVisibility; }
            set
            {
                SetProperty(ref _enterFullScreenButtonVisibility, value);
            }
        }

        public Visibility ExitFullScreenButtonVisibility
        {
            get { return _exitFullScreenButtonVisibility; }
            set
            {
                SetProperty(ref _exitFullScreenButtonVisibility, value);
            }
        }

        private Visibility _enterFullScreenButtonVisibility, _exitFullScreenButtonVisibility;

        /// <summary>
        /// Callbacks supplied by the view. CheckIfPointOverlapsControls receives the red or yellow
        /// circle after it moves, and ResetControlsPosition runs when advanced mode is entered.
        /// Either may be null and is checked before use.
        /// </summary>
        public System.Action<EllipseAnnotation> CheckIfPointOverlapsControls { get; set; }
        public System.Action ResetControlsPosition { get; set; }

        public bool HubConnected
        {
            get { return _hubConnected; }
            set
            {
                SetProperty(ref _hubConnected, value);
            }
        }
        bool _hubConnected;

        /// <summary>
        /// Three rolling text logs bound to the view: a short one, a detailed one and one of object
        /// sizes. Each is rebuilt as a new string for every appended line.
        /// </summary>
        public string BasicConsoleText
        {
            get { return _basicConsoleText; }
            set
            {
                SetProperty(ref _basicConsoleText, value);
            }
        }
        string _basicConsoleText = "";

        public string AdvancedConsoleText
        {
            get { return _advancedConsoleText; }
            set
            {
                SetProperty(ref _advancedConsoleText, value);
            }
        }
        string _advancedConsoleText = "";

        public string SizeFilterConsoleText
        {
            get { return _sizeFilterConsoleText; }
            set
            {
                SetProperty(ref _sizeFilterConsoleText, value);
            }
        }
        string _sizeFilterConsoleText = "";

        /// <summary>
        /// Copied from the hub client whenever a connection comes up.
        /// </summary>
        public bool IsCurrentCalibrationValid
        {
            get { return _isCurrentCalibrationValid; }
            set
            {
                SetProperty(ref _isCurrentCalibrationValid, value);
            }
        }
        bool _isCurrentCalibrationValid;

        public bool IsDebugVisible
        {
            get { return _isDebugVisible; }
            set
            {
                SetProperty(ref _isDebugVisible, value);
            }
        }
        bool _isDebugVisible;

        /// <summary>
        /// Set by ToggleSimultaneousTest. While true, every camera event blocks its handler for
        /// just over the same-plane timeout and then requests normal tracking again.
        /// </summary>
        bool _isTestingSimultaneousTimeoutCrash;

        /// <summary>
        /// True when the REST API gave no usable game list and createDefaultGameTypes was used
        /// instead. It adds the " (Default)" suffix to the picker labels.
        /// </summary>
        bool _usingDefaultGames = false;
        TortaNex.Core.Api.Client.IApiRestClient _tortanexClientApi;
        IList<GameConfigResponseDto> gameConfigs;

        /// <summary>
        /// Declared as a public delegate field, not an event. Outside code can therefore invoke it,
        /// or replace the whole handler list, including the handler the constructor adds.
        /// </summary>
        public System.EventHandler<AccuracyEvaluationCompletionStatus> AccuracyEvaluationComplete;

        /// <summary>
        /// targets comes from the CSV file or the built-in defaults and is walked by currentIndex.
        /// results gets one entry per Green or Red verdict and is cleared by StartTest.
        /// </summary>
        public List<AccuracyEvaluationTarget> targets = new List<AccuracyEvaluationTarget>();
        public List<AccuracyEvaluationTargetResult> results = new List<AccuracyEvaluationTargetResult>();

        /// <summary>
        /// Target currently being shot at, reassigned from targets whenever the index moves. Until
        /// the constructor loads targets it is an empty instance, and InitializePlotModel sizes the
        /// circles from that instance.
        /// </summary>
        public AccuracyEvaluationTarget currentAccuracyTarget = new AccuracyEvaluationTarget();

        /// <summary>
        /// Pre-filled with empty sub-objects so the button handlers can read positions and plane
        /// events before any real shot has arrived.
        /// </summary>
        G3lsShot latestG3lsShot = new G3lsShot() { ScreenPosition = new Point3d(), VelocityVector = new Point3d(), Plane1Event = new PlaneEvent(), Plane2Event = new PlaneEvent() };
        /// <summary>
        /// Seeded with all four camera keys so indexer lookups do not throw. A null value means
        /// that camera has not reported yet; this stops AddPlaneAnnotationFromTarget and leaves
        /// blank fields in history rows.
        /// </summary>
        Dictionary<CameraSelection, CameraEvent> latestCameraEvents = new Dictionary<CameraSelection, CameraEvent> { [CameraSelection.Camera1] = null, [CameraSelection.Camera2] = null, [CameraSelection.Camera3] = null, [CameraSelection.Camera4] = null };
        /// <summary>
        /// One row per verification button press. The completion handler writes the rows to CSV and
        /// clears the list afterwards, and StartTest also clears it.
        /// </summary>
        List<AccuracyEvalHistoryItem> accuracyEvalHistory = new List<AccuracyEvalHistoryItem>();

        /// <summary>
        /// Per-plane misalignment in inches, set by AddPlaneAnnotationFromTarget only when all four
        /// camera events are present. AddResultToResultsList copies both values into each result.
        /// </summary>
        private double lastP1MisalignmentInches;
        private double lastP2MisalignmentInches;

        private int _currentIndex;
        /// <summary>
        /// The setter raises TargetsProgressText so the "n / total" label follows every index
        /// change.
        /// </summary>
        private int currentIndex
        {
            get { return _currentIndex; }
            set
            {
                _currentIndex = value;
                RaisePropertyChanged(nameof(TargetsProgressText));
            }
        }

        /// <summary>
        /// Alignment verdict for the current shot; setting it refreshes the warning text and
        /// colour. It is reset to Pass by StartTest, before each next target, and at the last shot.
        /// </summary>
        public AccuracyEvaluationTargetResult.PlaneAlignmentResultStatus CurrentPlaneAlignmentState
        {
            get { return _planeAlignmentState; }
            set
            {
                SetProperty(ref _planeAlignmentState, value);
                RaisePropertyChanged(nameof(PlaneAlignmentWarningText));
                RaisePropertyChanged(nameof(PlaneAlignmentWarningColor));
            }
        }

        /// <summary>
        /// Warn and Fail show the same message, and Pass shows nothing.
        /// </summary>
        public string PlaneAlignmentWarningText
        {
            get
            {
                switch (CurrentPlaneAlignmentState)
                {
                    case AccuracyEvaluationTargetResult.PlaneAlignmentResultStatus.Pass:
                        return "";
                    case AccuracyEvaluationTargetResult.PlaneAlignmentResultStatus.Warn:
                        return "Camera Alignment Failure\nPlease end test, re-align cameras (pan & rotation) and re-calibrate";
                    case AccuracyEvaluationTargetResult.PlaneAlignmentResultStatus.Fail:
                        return "Camera Alignment Failure\nPlease end test, re-align cameras (pan & rotation) and re-calibrate";
                    default:
                        return "Unknown";
                }
            }
        }

        /// <summary>
        /// Fail and any other unlisted value both use the error brush.
        /// </summary>
        public Brush PlaneAlignmentWarningColor
        {
            get
            {
                switch (CurrentPlaneAlignmentState)
                {
                    case AccuracyEvaluationTargetResult.PlaneAlignmentResultStatus.Pass:
                        return OK_BRUSH;
                    case AccuracyEvaluationTargetResult.PlaneAlignmentResultStatus.Warn:
                        return WARNING_BRUSH;

                    case AccuracyEvaluationTargetResult.PlaneAlignmentResultStatus.Fail:
                    default:
                        return ERROR_BRUSH;
                }
            }
        }

        AccuracyEvaluationTargetResult.PlaneAlignmentResultStatus _planeAlignmentState = AccuracyEvaluationTargetResult.PlaneAlignmentResultStatus.Pass;

        /// <summary>
        /// SimulateShot matches these three strings literally. If one is renamed, its switch falls
        /// through and the simulated misalignment stays 0.
        /// </summary>
        public ObservableCollection<string> PlaneAlignmentTestOptions
        {
            get { return _planeAlignmentTestOptions; }
            set
            {
                SetProperty(ref _planeAlignmentTestOptions, value);
            }
        }
        ObservableCollection<string> _planeAlignmentTestOptions;

        public string SelectedPlaneAlignmentTestOption
        {
            get { return _selectedPlaneAlignmentTestOption; }
            set
            {
                SetProperty(ref _selectedPlaneAlignmentTestOption, value);
            }
        }
        string _selectedPlaneAlignmentTestOption;

        /// <summary>
        /// Starts true. HandleLastShot sets it false when the final verdict is TEST_FAILED and true
        /// otherwise.
        /// </summary>
        public bool CanSaveCalibration
        {
            get { return _canSaveCalibration; }
            set
            {
                SetProperty(ref _canSaveCalibration, value);
            }
        }
        bool _canSaveCalibration = true;

        /// <summary>
        /// Does nothing when the value is unchanged, so repeated assignments do not rerun the text
        /// updates. Each state writes its instruction text; WAITING_FOR_SHOT, SLOW_SHOT and
        /// FAST_SHOT also set ButtonText. Afterwards the visibility flags are re-announced.
        /// </summary>
        public EvaluationState evaluationState
        {
            get { return _evaluationState; }
            set
            {
                if (_evaluationState != value)
                {
                    _evaluationState = value;
                    RaisePropertyChanged(nameof(evaluationState));
                    switch (value)
                    {
                        case EvaluationState.TEST_NOT_STARTED:
                            AccuracyEvaluationInstructions = "";
                            break;

                        case EvaluationState.WARN_USER_CLEAR_AERA:
                            AccuracyEvaluationInstructions = "Before proceeding, clear tracking area of any objects or calibration markers.";
                            break;

                        case EvaluationState.WAITING_FOR_SHOT:
                            // A target on Y = 0 gets putting instructions and any other height
                            // gets throwing instructions. In the built-in defaults the floor row
                            // sits at Y = 0.
                            if (currentAccuracyTarget.Y == 0)
                            {
                                AccuracyEvaluationInstructions = "Stand aligned with red circle.\r\n" +
                                    "Putt at the center of the red circle.\r\n" +
                                    "Pick up the ball after your putt.";
                            }
                            else
                            {
                                AccuracyEvaluationInstructions = "Stand aligned with red circle.\r\n" +
                                    "Throw at the center of the red circle.\r\n" +
                                    "Pick up the ball after your throw.";
                            }
                            ButtonText = "Unsure or\nNo Circle";
                            break;

                        case EvaluationState.SHOT_RECEIVED:
                            AccuracyEvaluationInstructions = "Which color circle did the physical ball hit?";
                            break;

                        case EvaluationState.SHOWING_VERIFICATION_SCREEN:
                            // Reads fullTestResult, so that field must be set before this state is
                            // entered, as HandleLastShot does.
                            AccuracyEvaluationInstructions = finalAccuracyResultString();
                            break;

                        case EvaluationState.TEST_COMPLETE:
                            AccuracyEvaluationInstructions = "Validation Complete";
                            break;

                        case EvaluationState.SLOW_SHOT:
                            AccuracyEvaluationInstructions = "SHOT TOO SLOW.\nPlease repeat with a faster shot.";
                            ButtonText = "Try Again";
                            break;

                        case EvaluationState.FAST_SHOT:
                            AccuracyEvaluationInstructions = "SHOT TOO FAST.\nPlease repeat with a slower shot.";
                            ButtonText = "Try Again";
                            break;
                    }

                    RaisePropertyChanged(nameof(IsInstructionsVisible));
                    RaisePropertyChanged(nameof(IsTargetAndStatusVisible));
                    RaisePropertyChanged(nameof(isRestartTestVisible));
                    RaisePropertyChanged(nameof(IsConsoleVisible));
                    RaisePropertyChanged(nameof(ButtonText));
                }
            }
        }
        public string ButtonText
        {
            get { return _buttonText; }
            set
            {
                SetProperty(ref _buttonText, value);
            }
        }
        string _buttonText = "Unsure or\nNo Circle";

        AccuracyEvaluationFinalTestResult fullTestResult;

        /// <summary>
        /// Builds the verification text from fullTestResult. Only TEST_PASSED tells the user that
        /// Save updates calibration on the hub.
        /// </summary>
        string finalAccuracyResultString()
        {
            var finalResultString = "";

            switch (fullTestResult)
            {
                case AccuracyEvaluationFinalTestResult.TEST_PASSED:
                    finalResultString = "Test result: Passed";
                    finalResultString += "\r\n\r\nPlease choose Save or Abort";
                    finalResultString += "\r\n\r\nSave will update calibration on the hub";
                    break;

                case AccuracyEvaluationFinalTestResult.TEST_WARNING:
                    finalResultString = "Test result: Plane Alignment Warning";
                    finalResultString += "\r\n\r\nTest passed with a warning.";
                    finalResultString += "\r\nIt is recommended to run calibration again.\nCarefully adjust cameras tilt, rotation, and panning to improve Plane Alignment.";
                    break;

                case AccuracyEvaluationFinalTestResult.TEST_FAILED:
                    finalResultString = "Test result: Failed";
                    finalResultString += "\r\n\r\nTest failed and calibration cannot be saved.";
                    finalResultString += "\r\nRun calibration again.\nEnsure correct sim model selection and verify Tracking Width and Height values.\nMeasure Image dimensions accurately.\nCarefully adjust cameras tilt/rotation/panning, and projector alignment.";
                    break;


                default:
                    finalResultString = "Test result: Unknown";
                    finalResultString += "\r\n\r\nUnknown State";
                    break;
            }

            return finalResultString;
        }

        /// <summary>
        /// Visibility rules: instructions show in every state except TEST_NOT_STARTED; target and
        /// status show in the shot states and on the verification screen; restart shows once the
        /// run is past the clear-area warning; the console shows only while shots are being taken
        /// or rejected.
        /// </summary>
        public bool IsInstructionsVisible { get { return evaluationState == EvaluationState.WARN_USER_CLEAR_AERA || evaluationState == EvaluationState.WAITING_FOR_SHOT || evaluationState == EvaluationState.SHOT_RECEIVED || evaluationState == EvaluationState.SHOWING_VERIFICATION_SCREEN || evaluationState == EvaluationState.TEST_COMPLETE || evaluationState == EvaluationState.SLOW_SHOT || evaluationState == EvaluationState.FAST_SHOT; } }
        public bool IsTargetAndStatusVisible { get { return evaluationState == EvaluationState.WAITING_FOR_SHOT || evaluationState == EvaluationState.SHOT_RECEIVED || evaluationState == EvaluationState.SHOWING_VERIFICATION_SCREEN || evaluationState == EvaluationState.SLOW_SHOT || evaluationState == EvaluationState.FAST_SHOT; } }
        public bool isRestartTestVisible { get { return evaluationState != EvaluationState.WARN_USER_CLEAR_AERA && evaluationState != EvaluationState.TEST_NOT_STARTED; } }
        public bool IsConsoleVisible { get { return evaluationState == EvaluationState.WAITING_FOR_SHOT || evaluationState == EvaluationState.SHOT_RECEIVED || evaluationState == EvaluationState.SLOW_SHOT || evaluationState == EvaluationState.FAST_SHOT; } }
        EvaluationState _evaluationState = EvaluationState.TEST_NOT_STARTED;

        /// <summary>
        /// One-based progress. For example, currentIndex 2 with nine targets reads "3 / 9".
        /// </summary>
        public string TargetsProgressText { get { return $"{currentIndex + 1} / {targets.Count}"; } }

        public string AccuracyEvaluationInstructions { get { return accuracyEvaluationInstructions; } set { SetProperty(ref accuracyEvaluationInstructions, value); } }
        private string accuracyEvaluationInstructions = "";

		/// <summary>
		/// OK, warning and error colours are each defined both as WPF brushes and as OxyPlot
		/// colours, so the banner and the plot labels match: white, a pale yellow, and light coral.
		/// </summary>
		private static Color OK_COLOR = Color.FromRgb(0xFF, 0xFF, 0xFF);
        private static OxyColor OK_OXY_COLOR = OxyColor.FromRgb(0xFF, 0xFF, 0xFF);
        private static Brush OK_BRUSH = new SolidColorBrush(OK_COLOR);

		private static Color WARNING_COLOR = Color.FromRgb(0xFF, 0xFF, 145);
		private static OxyColor WARNING_OXY_COLOR = OxyColor.FromRgb(0xFF, 0xFF, 145);
		private static Brush WARNING_BRUSH = new SolidColorBrush(WARNING_COLOR);

		private static Color ERROR_COLOR = System.Windows.Media.Colors.LightCoral;
        private static OxyColor ERROR_OXY_COLOR = OxyColors.LightCoral;
        private static Brush ERROR_BRUSH = new SolidColorBrush(ERROR_COLOR);

        private static Color GREEN_COLOR = System.Windows.Media.Colors.LightGreen;
        private static OxyColor GREEN_OXY_COLOR = OxyColors.LightGreen;

        /// <summary>
        /// Defaults used only when the REST API provides no usable game list. Sizes are in inches
        /// and timeouts in milliseconds.
        /// </summary>
        private static float DEFAULT_BASEBALL_SIZE_INCHES = 3.0f;
        private static int DEFAULT_BASEBALL_TIMEOUT_MS = 250;
        private static float DEFAULT_BASKETBALL_SIZE_INCHES = 10.0f;
        private static int DEFAULT_BASKETBALL_TIMEOUT_MS = 500;
        private static float DEFAULT_BOCCE_SIZE_INCHES = 7.0f;
        private static int DEFAULT_BOCCE_TIMEOUT_MS = 500;
        private static float DEFAULT_CARNIVILLE_SIZE_INCHES = 7.0f;
        private static int DEFAULT_CARNIVILLE_TIMEOUT_MS = 250;
        private static float DEFAULT_CRICKET_SIZE_INCHES = 3.0f;
        private static int DEFAULT_CRICKET_TIMEOUT_MS = 250;
        private static float DEFAULT_RUGBY_SIZE_INCHES = 11.5f;
        private static int DEFAULT_RUGBY_TIMEOUT_MS = 250;
        private static float DEFAULT_ZOMBIE_SIZE_INCHES = 7.0f;
        private static int DEFAULT_ZOMBIE_TIMEOUT_MS = 250;
        private static float DEFAULT_OTHER_SIZE_INCHES = 11.5f;
        private static int DEFAULT_OTHER_TIMEOUT_MS = 500;
        private static float DEFAULT_FOOTBALL_SIZE_INCHES = 11f;
        private static int DEFAULT_FOOTBALL_TIMEOUT_MS = 250;
        private static float DEFAULT_LACROSSE_SIZE_INCHES = 3f;
        private static int DEFAULT_LACROSSE_TIMEOUT_MS = 250;
        private static float DEFAULT_GOLF_SIZE_INCHES = 1.7f;
        private static int DEFAULT_GOLF_TIMEOUT_MS = 1000;
        private static float DEFAULT_HOCKEY_SIZE_INCHES = 3.0f;
        private static int DEFAULT_HOCKEY_TIMEOUT_MS = 500;
        private static float DEFAULT_SOCCER_SIZE_INCHES = 9.5f;
        private static int DEFAULT_SOCCER_TIMEOUT_MS = 500;
        private static float DEFAULT_NONE_SIZE_INCHES = 0.0f;
        /// <summary>
        /// Multipliers that GetSizeFilter applies to the tracked object size to get the maximum
        /// object size sent to the hub.
        /// </summary>
        private static float SIZE_MULTIPLIER = 2.0f;
        private static float SIZE_GOLF_MULTIPLIER = 2.5f;
        private static int DEFAULT_NONE_TIMEOUT_MS = 0;

        /// <summary>
        /// Accuracy files live under the machine-wide common application data folder: the targets
        /// CSV, LastTestResult.json, and a History subfolder holding one folder per run.
        /// </summary>
        private static string ACCURACY_EALUATION_FOLDER_PATH = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"EltaZa\G3LS\Accuracy Evaluation");
        private static string ACCURACY_EVALUATION_FILE_PATH = Path.Combine(ACCURACY_EALUATION_FOLDER_PATH, "accuracy_targets.csv");
        private static string ACCURACY_EVALUATION_HISTORY_FOLDER_PATH = Path.Combine(ACCURACY_EALUATION_FOLDER_PATH, "History");

        /// <summary>
        /// Order matters here. Hub handlers and the plot are set up before games and targets load,
        /// so InitializePlotModel sees the placeholder target. ActiveSportTypeString is set only
        /// after gameConfigs is filled, because its setter searches that list.
        /// </summary>
        public TrackingGridViewModel(IEventAggregator ea, IG3lsHubGrpcClients grpcService, TortaNex.Core.Api.Client.IApiRestClient tortanexCliet, AwsService awsService)
        {
            _eventAggregator = ea;
            _grpcService = grpcService;
            _awsService = awsService;
            _tortanexClientApi = tortanexCliet;

            // "Ok" is preselected, so simulated shots start with misalignment below both
            // thresholds.
            PlaneAlignmentTestOptions = new ObservableCollection<string> { "Ok", "Warning", "Error" };
            SelectedPlaneAlignmentTestOption = PlaneAlignmentTestOptions[0];

            _eventAggregator.GetEvent<TestCompletedEvent>().Subscribe((data) =>
            {

            });

            // On disconnect the shot counter resets and full screen is left. On connect the
            // calibration validity flag is refreshed from the hub.
            _eventAggregator.GetEvent<Events.GrpcConnectionChangedEvent>().Subscribe((bool connected) =>
            {
                HubConnected = connected;


                if (!connected)
                {
                    shotCount = 0;
                    if (this.PlotFullScreen)
                        this.ExitFullScreen();
                }
                else
                {
                    IsCurrentCalibrationValid = _grpcService.CurrentCalibrationValid;
                }
            });
            // Every full-screen change lands here. Entering sets the layout first and then fits
            // the axes to the screen; leaving restores the default axes before the layout.
            _eventAggregator.GetEvent<Events.FullScreenRequestEvent>().Subscribe((bool fullScreen) =>
            {
                if (fullScreen)
                {
                    PlotFullScreen = true;
                    ReScalePlotAxisToFullScreen();
                }
                else
                {
                    ReScalePlotAxisToDefault();
                    PlotFullScreen = false;
                }
            });


            // Calibration updates refresh the screen size and floor offset used by the full-screen
            // axes and by the plane Y adjustment.
            _grpcService.CalibrationEventHandler += new System.EventHandler<CalibrationDataEventArgs>(HandleCalibrationEventData);

            //Check the initial state of the GRPC hub connection
            HubConnected = grpcService.Connected;
            // When the hub is already connected and its calibration is valid, screen size and
            // floor offset are read from it immediately.
            if (_grpcService.Connected)
            {
                HubConnected = true;

                //Check the data is valid before we attempt to pull in sizes
                if (_grpcService.CurrentCalibrationValid)
                {
                    UpdateScreenDimensionsFromPlane3Data(_grpcService.CurrentCalibration.Plane3Settings);
                }
            }
            // All five live hub streams are wired here; one plane handler serves both plane 1 and
            // plane 2.
            _grpcService.HubInterface.G3lsShotDataReceived += new System.EventHandler<G3LS_Plugin.G3lsShotEventArgs>(HandleShotReceived);
            _grpcService.HubInterface.Plane1EventReceived += new System.EventHandler<G3LS_Plugin.PlaneEventArgs>(HandlePlaneReceived);
            _grpcService.HubInterface.Plane2EventReceived += new System.EventHandler<G3LS_Plugin.PlaneEventArgs>(HandlePlaneReceived);
            _grpcService.HubInterface.CameraEventReceived += new System.EventHandler<G3LS_Plugin.CameraEventArgs>(HandleCameraEventReceived);
            _grpcService.HubInterface.ShotLogEventReceived += new System.EventHandler<G3LS_Plugin.ShotLogEventArgs>(HandleShotLogReceived);

            // The model must exist before InitializePlotModel runs. PlotFullScreen = false then
            // sets the normal layout and button visibilities.
            _plotModel = new PlotModel();
            InitializePlotModel();
            PlotFullScreen = false;

            //Get any custom Game Configs
            try
            {
                // The API list is kept only if areGameConfigsValid accepts it. Otherwise, or if
                // the call throws, the built-in defaults are used and flagged.
                gameConfigs = _tortanexClientApi.GetGameConfig();

                if (!areGameConfigsValid(gameConfigs))
                {
                    Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.LIFETIME, $"Event Viewer: Couldn't get games from FS Core API: Using defaults");
                    _usingDefaultGames = true;
                    gameConfigs = createDefaultGameTypes();
                }
                RaisePropertyChanged(nameof(SportTypeStrings));
            }
            catch (Exception ex)
            {
                Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.LIFETIME, "Failed to get came config from TortaNex API: " + ex.Message);
                _usingDefaultGames = true;
                gameConfigs = createDefaultGameTypes();
                RaisePropertyChanged(nameof(SportTypeStrings));
            }

            // EltaZa is chosen at start-up. Since the defaults always include it, a match is
            // found whenever defaults are in use.
            ActiveSportTypeString = GameType.Golf.ToString();

            //Check the accuracy targets file against hardcoded values
            if (File.Exists(ACCURACY_EVALUATION_FILE_PATH))
            {
                // Targets come from the CSV when it exists, with CsvHelper mapping columns to
                // AccuracyEvaluationTarget properties by header name. Any read or parse error is
                // logged and empties the list, so the defaults below take over.
                try
                {
                    using (var reader = new StreamReader(ACCURACY_EVALUATION_FILE_PATH))
                    using (var csv = new CsvReader(reader, CultureInfo.InvariantCulture))
                    {
                        targets = csv.GetRecords<AccuracyEvaluationTarget>().ToList();
                    }
                }
                catch
                {
                    Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.LIFETIME, "Failed to load Accuracy Targets");
                    targets.Clear();
                }
            }

            // A missing, empty or unreadable file leads to the nine built-in targets, which
            // LoadDefaultAccuracyTargets also writes back to the CSV.
            if (targets.Count == 0)
            {
                targets = LoadDefaultAccuracyTargets();
                Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.LIFETIME, "Loaded default accuracy targets");
            }

            // Starts on the first target. ElementAt(0) needs a non-empty list, which the step
            // above ensures by falling back to the defaults.
            results.Clear();
            currentIndex = 0;
            currentAccuracyTarget = targets.ElementAt(currentIndex);

            // Create history folder if it doesn't exist
            Directory.CreateDirectory(ACCURACY_EVALUATION_HISTORY_FOLDER_PATH);

            // The class subscribes to its own completion delegate so that completed runs are
            // archived by HandleAccuracyEvaluationCompleteAsync.
            AccuracyEvaluationComplete += HandleAccuracyEvaluationCompleteAsync;

            Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.LIFETIME, "EventViewer Module constructed");
        }

        /// <summary>
        /// Runs for each completion status. Because it is async void, it runs synchronously up to
        /// its first await, so the JSON, CSV and PNG files exist before the raiser's next
        /// statement; only the S3 uploads continue later. A failed sim config call or a missing
        /// SimulatorId makes simId 0.
        /// </summary>
        async private void HandleAccuracyEvaluationCompleteAsync(object sender, AccuracyEvaluationCompletionStatus e)
        {
            TortaNex.Core.Api.Config.ConfigResponseDto simConfig = null;
            try
            {
                simConfig = _tortanexClientApi.GetSimConfig();
            }
            catch (Exception ex)
            {
                Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.GENERAL, "Could not get the sim config from FS Core: " + ex.Message);
            }

            var simId = 0;
            var settingsFileName = "accuracy_test_sim_settings_and_calibration.json";
            var testResultFileName = "accuracy_test_results.csv";
            if (simConfig != null)
            {
                simId = simConfig.SimulatorId.GetValueOrDefault();
            }
            var simIdBaseFolderName = simId.ToString();
            // The run folder is History/<simId>/<local time as yyyy-MM-dd_HH-mm-ss_><status>, for
            // example History/0/<timestamp>_FAIL when no sim config was available.
            var accuracyEvalBaseName = Path.Combine($"{DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss_")}{e.ToString()}");
            string historyFolderPath = Path.Combine(ACCURACY_EVALUATION_HISTORY_FOLDER_PATH, simIdBaseFolderName, accuracyEvalBaseName);

            // Create history folder if it doesn't exist
            Directory.CreateDirectory(historyFolderPath);

            //Save sim settings and calibration data
            var jsonHelper = new JsonFileHelper();
            var simSettingsPath = Path.Combine(historyFolderPath, settingsFileName);
            // Stores the timestamp, the sim config, the status name under failedReason, and the
            // hub's current calibration in one JSON document.
            jsonHelper.WriteJsonFile(simSettingsPath,
                                new
                                {
                                    currentTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                                    simConfig,
                                    failedReason = e.ToString(),
                                    CalibrationData = _grpcService.CurrentCalibration
                                });

            //Save test results
            string csvFilePath = Path.Combine(historyFolderPath, testResultFileName);
            // Writes every history row collected since StartTest. A write error is logged and
            // shown, and the remaining archive steps still run.
            try
            {
                using (var csvWriter = new StreamWriter(csvFilePath))
                using (var csv = new CsvWriter(csvWriter, CultureInfo.InvariantCulture))
                {
                    csv.WriteRecords(accuracyEvalHistory);
                }
            }
            catch (Exception ex)
            {
                Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.GENERAL, "Error writing accuracy evaluation targets to file: " + ex.Message);
                MessageBox.Show("Error writing accuracy evaluation history", "Error writing accuracy evaluation history");
            }

            // The plot image is saved only in the local folder; the uploads below send only the
            // JSON and the CSV.
            var plotFilePath = Path.Combine(historyFolderPath, "accuracy_plot.png");
            ExportPlotToPng(plotFilePath);

            // Both files go under the key prefix accuracy-evaluation/<simId>/<folder name>. An
            // upload error is logged, and the history is cleared either way.
            try
            {
                //Send files to AWS
                await _awsService.SendToS3(simSettingsPath, "accuracy-evaluation/" + simIdBaseFolderName + "/" + accuracyEvalBaseName, Path.GetFileName(simSettingsPath));
                await _awsService.SendToS3(csvFilePath, "accuracy-evaluation/" + simIdBaseFolderName + "/" + accuracyEvalBaseName, Path.GetFileName(csvFilePath));
            }
            catch (Exception ex)
            {
                Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.GENERAL, "Error uploading accuracy evaluation results to AWS: " + ex.Message);
            }
            accuracyEvalHistory.Clear();
        }

        /// <summary>
        /// Renders at the on-screen plot-area size, scaled up so the smaller side reaches 800 while
        /// keeping the aspect ratio. For 400 by 600 the factor is max(2, 1.33) = 2, giving 800 by
        /// 1200. For 1000 by 500 it is max(0.8, 1.6) = 1.6, giving 1600 by 800. A 900 by 900 area
        /// is exported as it is.
        /// </summary>
        private void ExportPlotToPng(string plotFilePath)
        {
            var width = _plotModel.PlotArea.Width;
            var height = _plotModel.PlotArea.Height;
            var scaleFactor = 800.0;
            var factor = 1.0;
            if (width < scaleFactor || height < scaleFactor)
            {
                factor = Math.Max(scaleFactor / width, scaleFactor / height);
                width = width * factor;
                height = height * factor;
            }

            using (var stream = File.Create(plotFilePath))
            {
                var pngExporter = new OxyPlot.Wpf.PngExporter { Width = (int)width, Height = (int)height, Background = OxyColors.White };
                pngExporter.Export(_plotModel, stream);
            }
        }

        /// <summary>
        /// Lets other code ask the view to reset the controls panel through the view-supplied
        /// callback.
        /// </summary>
        public void RequestResetControlsPosition()
        {
            ResetControlsPosition?.Invoke();
        }

        /// <summary>
        /// Accepts a list only if it is non-null, non-empty and holds at least two different
        /// GameType values. [Golf, Soccer] passes, while [Golf] and [Golf, Golf] are rejected.
        /// </summary>
        private static bool areGameConfigsValid(IList<GameConfigResponseDto> gameConfigs)
        {
            return gameConfigs != null && gameConfigs.Count > 0 && gameConfigs.Any(gameConfig => !(gameConfig.GameType == gameConfigs.First().GameType));
        }

        /// <summary>
        /// Thirteen configs, one per listed GameType. GameType.Unknown takes the OTHER size and
        /// timeout.
        /// </summary>
        List<GameConfigResponseDto> createDefaultGameTypes()
        {
            return new List<GameConfigResponseDto>
            {
                new GameConfigResponseDto() { GameType = GameType.Baseball, TrackedObjectSizeInInches = DEFAULT_BASEBALL_SIZE_INCHES, ShotDetectionTimeoutInMilliseconds = DEFAULT_BASEBALL_TIMEOUT_MS },
                new GameConfigResponseDto() { GameType = GameType.Basketball, TrackedObjectSizeInInches = DEFAULT_BASKETBALL_SIZE_INCHES, ShotDetectionTimeoutInMilliseconds = DEFAULT_BASKETBALL_TIMEOUT_MS },
                new GameConfigResponseDto() { GameType = GameType.Bocce, TrackedObjectSizeInInches = DEFAULT_BOCCE_SIZE_INCHES, ShotDetectionTimeoutInMilliseconds = DEFAULT_BOCCE_TIMEOUT_MS },
                new GameConfigResponseDto() { GameType = GameType.Carniville, TrackedObjectSizeInInches = DEFAULT_CARNIVILLE_SIZE_INCHES, ShotDetectionTimeoutInMilliseconds = DEFAULT_CARNIVILLE_TIMEOUT_MS },
                new GameConfigResponseDto() { GameType = GameType.Cricket, TrackedObjectSizeInInches = DEFAULT_CRICKET_SIZE_INCHES, ShotDetectionTimeoutInMilliseconds = DEFAULT_CARNIVILLE_TIMEOUT_MS },
                new GameConfigResponseDto() { GameType = GameType.Rugby, TrackedObjectSizeInInches = DEFAULT_RUGBY_SIZE_INCHES, ShotDetectionTimeoutInMilliseconds = DEFAULT_RUGBY_TIMEOUT_MS },
                new GameConfigResponseDto() { GameType = GameType.Zombie, TrackedObjectSizeInInches = DEFAULT_ZOMBIE_SIZE_INCHES, ShotDetectionTimeoutInMilliseconds = DEFAULT_ZOMBIE_TIMEOUT_MS },
                new GameConfigResponseDto() { GameType = GameType.Lacrosse, TrackedObjectSizeInInches = DEFAULT_LACROSSE_SIZE_INCHES, ShotDetectionTimeoutInMilliseconds = DEFAULT_LACROSSE_TIMEOUT_MS },
                new GameConfigResponseDto() { GameType = GameType.Unknown, TrackedObjectSizeInInches = DEFAULT_OTHER_SIZE_INCHES, ShotDetectionTimeoutInMilliseconds = DEFAULT_OTHER_TIMEOUT_MS },
                new GameConfigResponseDto() { GameType = GameType.Football, TrackedObjectSizeInInches = DEFAULT_FOOTBALL_SIZE_INCHES, ShotDetectionTimeoutInMilliseconds = DEFAULT_FOOTBALL_TIMEOUT_MS },
                new GameConfigResponseDto() { GameType = GameType.Golf, TrackedObjectSizeInInches = DEFAULT_GOLF_SIZE_INCHES, ShotDetectionTimeoutInMilliseconds = DEFAULT_GOLF_TIMEOUT_MS },
                new GameConfigResponseDto() { GameType = GameType.Hockey, TrackedObjectSizeInInches = DEFAULT_HOCKEY_SIZE_INCHES, ShotDetectionTimeoutInMilliseconds = DEFAULT_HOCKEY_TIMEOUT_MS },
                new GameConfigResponseDto() { GameType = GameType.Soccer, TrackedObjectSizeInInches = DEFAULT_SOCCER_SIZE_INCHES, ShotDetectionTimeoutInMilliseconds = DEFAULT_SOCCER_TIMEOUT_MS },
            };
        }

        /// <summary>
        /// Every shot is stored as latestG3lsShot first, even one that is then ignored. In accuracy
        /// mode a shot counts only in WAITING_FOR_SHOT, and its Z velocity is checked against the
        /// target's limits. With limits of 6 and 60, a Z of 4 gives SLOW_SHOT, 75 gives FAST_SHOT,
        /// and 50 draws the circles and moves to SHOT_RECEIVED.
        /// </summary>
        void HandleShotReceived(object sender, G3LS_Plugin.G3lsShotEventArgs args)
        {
            latestG3lsShot = args.Shot;
            switch (CurrentTrackingGridState)
            {
                case TrackingGridState.ACCURACY_EVALUATION:
                    {
                        if (evaluationState == EvaluationState.WAITING_FOR_SHOT)
                        {
                            if (latestG3lsShot.VelocityVector.Z < currentAccuracyTarget.MinimumShotSpeed)
                            {
                                evaluationState = EvaluationState.SLOW_SHOT;
                                // break leaves the switch and skips rendering. The state stays
                                // SLOW_SHOT, and later shots are ignored until something moves it
                                // back to WAITING_FOR_SHOT.
                                break;
                            }
                            if (latestG3lsShot.VelocityVector.Z > currentAccuracyTarget.MaximumShotSpeed)
                            {
                                evaluationState = EvaluationState.FAST_SHOT;
                                break;
                            }

                            RenderTargetsFromShot(latestG3lsShot);
                            evaluationState = EvaluationState.SHOT_RECEIVED;
                        }
                        break;
                    }

                // Advanced mode logs and plots every shot regardless of evaluationState.
                case TrackingGridState.ADVANCED_MODE:
                    {
                        AddShotToBasicConsole(latestG3lsShot);
                        AddShotToAdvancedConsole(latestG3lsShot);
                        AddPlanesFromSuccessfulShot(latestG3lsShot);
                        AddShotToPlot(latestG3lsShot);

                        // Incremented after the console lines, so the number printed is the count
                        // before this shot.
                        shotCount++;

                        // Like the other normal-tracking requests, this needs _activeGame to be
                        // set.
                        if (ManualRestartCameras == false)
                        {
                            //Set the hub back into "Normal" mode
                            SetTrackingModeRequest trackingModeRequest = new SetTrackingModeRequest();
                            trackingModeRequest.TrackingMode = TrackingMode.NormalTracking;
                            trackingModeRequest.FullShotTimeoutMilliseconds = _activeGame.ShotDetectionTimeoutInMilliseconds;
                            // The size limit sent to the hub is the tracked object size times a
                            // multiplier. For example, EltaZa is 1.7 * 2.5 = 4.25 inches and
                            // baseball is 3 * 2.0 = 6 inches.
                            trackingModeRequest.MaxObjectSizeInches = _activeGame.TrackedObjectSizeInInches * GetSizeFilter(_activeGame.GameType);

                            _grpcService.SetTrackingMode(trackingModeRequest);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Plane events go to all three consoles but are plotted only while a plane mode is active.
        /// The floor offset changes the event object itself, so every later step sees the adjusted
        /// Y. With YLocation 1500 and an offset of 200 the result is 1300; YLocation 100 is clamped
        /// to 0.
        /// </summary>
        void HandlePlaneReceived(object sender, G3LS_Plugin.PlaneEventArgs args)
        {
            PlaneEvent planeEvent = args.theEvent;

            if ((ApplyImageFloorOffset == true))
            {
                // if P3-Image-Offset feature is turned-On, then use the P3OffsetFromFloor value to adjust the Event's ScreenPosition.Y value
                // the Y screen position value where ball hit on P3 shall be adjusted using P3OffsetFromFloor value,
                // if P3OffsetFromFloor > 0 then Y screen position should be subtracted and
                // if P3OffsetFromFloor < 0 then Y screen position should be added.
                int P3AdjustedYScreenPosition = Math.Max(0, planeEvent.YLocation - ImageFloorOffsetHundredthInches);

                Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.GENERAL,
                           $"TrackingGridViewModel: Plane3 height adjustment (ScreenPos.Y): P3-Floor-Offset-Value = {ImageFloorOffsetHundredthInches}"
                           + $"  Calculated-Y-Value = {planeEvent.YLocation}"
                           + $"  Adjusted-Y-Value = {P3AdjustedYScreenPosition}");

                planeEvent.YLocation = P3AdjustedYScreenPosition;
            }

            AddPlaneEventToBasicConsole(planeEvent);
            AddPlaneEventToAdvancedConsole(planeEvent);
            AddPlaneEventToSizeFilterConsole(planeEvent);
            if (PlaneModeIsActive)
            {
                AddPlaneEventToPlot(planeEvent);
            }
        }
        /// <summary>
        /// With the simultaneous-timeout test on, Thread.Sleep holds the handler's thread for
        /// SamePlaneTimeoutMilliseconds + 1, for example 51 ms for a 50 ms timeout, and then normal
        /// tracking is requested again. The event is then stored per camera, so the alignment label
        /// and the history rows use the newest event from each camera.
        /// </summary>
        void HandleCameraEventReceived(object sender, G3LS_Plugin.CameraEventArgs args)
        {
            if (_isTestingSimultaneousTimeoutCrash)
            {
                System.Threading.Thread.Sleep(_grpcService.CurrentCalibration.TimeoutSettings.SamePlaneTimeoutMilliseconds + 1);

                //Send the hub back to normal mode to get it going again.
                SetTrackingModeRequest trackingModeRequest = new SetTrackingModeRequest();
                trackingModeRequest.TrackingMode = TrackingMode.NormalTracking;
                trackingModeRequest.FullShotTimeoutMilliseconds = _activeGame.ShotDetectionTimeoutInMilliseconds;
                trackingModeRequest.MaxObjectSizeInches = _activeGame.TrackedObjectSizeInInches * GetSizeFilter(_activeGame.GameType);

                _grpcService.SetTrackingMode(trackingModeRequest);
            }
            CameraEvent cameraEvent = args.theEvent;
            latestCameraEvents[cameraEvent.CameraSelection] = cameraEvent;
            // The camera number printed is the CameraSelection integer value plus one.
            AddLineToBasicConsole("Got camera " + ((int)cameraEvent.CameraSelection + 1));
            var cameraString = $"FrameNumber={cameraEvent.FrameCount}, StartPixel={cameraEvent.StartPixel}, StopPixel={cameraEvent.StopPixel}, Timestamp={cameraEvent.Timestamp}";
            AddLineToAdvancedConsole("Got camera " + ((int)cameraEvent.CameraSelection + 1) + ": " + cameraString);
        }

        /// <summary>
        /// Only logs with exactly one message are interpreted; any other log is dropped without
        /// output.
        /// </summary>
        void HandleShotLogReceived(object sender, G3LS_Plugin.ShotLogEventArgs args)
        {
            ShotLog theLog = args.theEvent;

            if (theLog.ShotLogMessages.Count != 1)
            {
                return;
            }

            FilterMessageBasedOnLogs(theLog.ShotLogMessages.First());
        }

        /// <summary>
        /// Checks lower-cased keywords in a fixed order, and the first match wins; a message
        /// containing both "large" and "sync" is reported as too large. The regexes are
        /// case-sensitive and pull numbers out of the expected wording. When they fail, a generic
        /// line is printed instead.
        /// </summary>
        void FilterMessageBasedOnLogs(string logString)
        {
            if (logString.ToLower().Contains("same plane timeout"))
            {
                // "Same plane timeout after 40 ms waiting for camera 3" yields 40 and 3, producing
                // "Same plane timeout: timed out waiting for Camera 3", with " after 40 ms"
                // appended in the advanced console. The camera number must end the string.
                string timeoutPattern = @"(?<= after\s)\d+(?=\s*ms)";  // Pattern for "XXX ms"
                string cameraPattern = @"(?<=camera\s)\d+$";
                Match timeoutMatch = Regex.Match(logString, timeoutPattern);
                Match cameraMatch = Regex.Match(logString, cameraPattern);

                if (timeoutMatch.Success && cameraMatch.Success)
                {
                    //Basic console
                    var basicString = $"Same plane timeout: timed out waiting for Camera {cameraMatch.Value}";
                    AddLineToBasicConsole(basicString);
                    //Advanced console
                    AddLineToAdvancedConsole(basicString + " after " + timeoutMatch.Value + " ms");
                }
                else
                {
                    AddLineToBasicConsole("Timeout waiting for next camera");
                    AddLineToAdvancedConsole("Timeout waiting for next camera");
                }
            }
            else if (logString.ToLower().Contains("full shot timeout"))
            {
                // The full-shot case prints the same basic line either way; only the advanced line
                // gains the duration.
                string timeoutPattern = @"(?<= after\s)\d+(?=\s*ms)";  // Pattern for "XXX ms"
                Match timeoutMatch = Regex.Match(logString, timeoutPattern);
                var defaultString = "Full shot timeout";
                if (timeoutMatch.Success)
                {
                    AddLineToBasicConsole(defaultString);
                    AddLineToAdvancedConsole(defaultString + " after " + timeoutMatch.Value + " ms");
                }
                else
                {
                    AddLineToBasicConsole(defaultString);
                    AddLineToAdvancedConsole(defaultString);
                }
            }
            else if (logString.ToLower().Contains("large"))
            {
                // The advanced console gets the raw message with the "[SHOT_CALCULATOR] " prefix
                // removed.
                AddLineToBasicConsole("Plane 1 object too large");
                AddLineToAdvancedConsole(logString.Replace("[SHOT_CALCULATOR] ", ""));
            }
            else if (logString.ToLower().Contains("restarting tracking"))
            {
                //This only occurs when in single camera mode.
                AddLineToBasicConsole("Restarting cameras");
                AddLineToAdvancedConsole("Restarting cameras");
            }
            else if (logString.ToLower().Contains("sync"))
            {
                //Extract plane number: Plane X is out of synch
                var planeNumberPattern = @"(?<=Plane\s)\d+(?=\s*is)";
                //Differential: Differential = XXX, >>>
                var synchPattern = @"(?<=Differential = )\d+";
                //PlaneSynchInMs: Max Sync Time = XXXX
                var maxSynchPattern = @"(?<=Max Sync Time = )\d+";

                // "sync" also matches "synch". "Plane 2 is out of synch, Differential = 15, Max
                // Sync Time = 10" gives "Plane 2 out of synch" and, in the advanced console,
                // "PlaneSynchInMs=10ms, got 15ms". All three numbers must be found for the
                // detailed text.
                Match planeNumberMatch = Regex.Match(logString, planeNumberPattern);
                Match synchMatch = Regex.Match(logString, synchPattern);
                Match maxSynchMatch = Regex.Match(logString, maxSynchPattern);
                if (planeNumberMatch.Success && synchMatch.Success && maxSynchMatch.Success)
                {
                    AddLineToBasicConsole($"Plane {planeNumberMatch.Value} out of synch");
                    AddLineToAdvancedConsole($"Plane {planeNumberMatch.Value} out of synch - PlaneSynchInMs={maxSynchMatch.Value}ms, got {synchMatch.Value}ms");
                }
                else
                {
                    AddLineToBasicConsole("Plane out of synch");
                    AddLineToAdvancedConsole("Plane out of synch");
                }
            }
        }

        /// <summary>
        /// Invalid calibration data is ignored, and the previous dimensions are kept.
        /// </summary>
        void HandleCalibrationEventData(object sender, CalibrationDataEventArgs args)
        {
            if (args.IsCalDataValid)
            {
                UpdateScreenDimensionsFromPlane3Data(args.CalData.Plane3Settings);
            }
        }

        void AddShotToBasicConsole(G3lsShot shot)
        {
            AddLineToBasicConsole($"Got Shot {shotCount}");
        }

        void AddPlaneEventToBasicConsole(PlaneEvent planeEvent)
        {
            AddLineToBasicConsole($"Got plane {planeEvent.PlaneNumber}");
        }

        void AddPlaneEventToAdvancedConsole(PlaneEvent planeEvent)
        {
            AddLineToAdvancedConsole($"Got plane {planeEvent.PlaneNumber}: ({planeEvent.XLocation}, {planeEvent.YLocation}, {planeEvent.ZLocation}), ObjectSize={planeEvent.EventObjectSize}");
        }

        /// <summary>
        /// Plane events feed the running minimum and maximum as well as the size log.
        /// </summary>
        void AddPlaneEventToSizeFilterConsole(PlaneEvent planeEvent)
        {
            AddLineToSizeFilterConsole($"plane {planeEvent.PlaneNumber}: {planeEvent.EventObjectSize}");
            UpdateMinMaxSizes(planeEvent.EventObjectSize);
        }

        /// <summary>
        /// Positions are divided by 100 to print inches. Each plane's estimated misalignment
        /// converts its tick differential with the shot's Z velocity and divides the result, in
        /// hundredths, by 100; console logging is off for these calls, so only the debug log
        /// records the conversion.
        /// </summary>
        void AddShotToAdvancedConsole(G3lsShot shot)
        {
            AddLineToAdvancedConsole($"Shot {shotCount} Received");
            AddLineToAdvancedConsole($"Speed: {shot.BallSpeedMph:0.##} mph");
            AddLineToAdvancedConsole($"Velocity Vector: [{shot.VelocityVector.X:0.##}, {shot.VelocityVector.Y:0.##}, {shot.VelocityVector.Z:0.##}] mph");
            AddLineToAdvancedConsole($"Vertical Angle: {shot.VerticalAngle:0.##} deg.");
            AddLineToAdvancedConsole($"Horizontal Angle: {shot.HorizontalAngle:0.##} deg.");
            AddLineToAdvancedConsole($"Screen Position: [{shot.ScreenPosition.X / 100.0:0.##}\", {shot.ScreenPosition.Y / 100.0:0.##}\", {shot.ScreenPosition.Z / 100.0:0.##}\"]");
            AddLineToAdvancedConsole($"GUID: {shot.Guid}");
            AddLineToAdvancedConsole($"Timestamp: {shot.Timestamp}");
            AddLineToAdvancedConsole("Plane 1 Event:");
            AddLineToAdvancedConsole($"  X Location: {shot.Plane1Event.XLocation / 100.0:0.##}\"");
            AddLineToAdvancedConsole($"  Y Location: {shot.Plane1Event.YLocation / 100.0:0.##}\"");
            AddLineToAdvancedConsole($"  Event Time: {shot.Plane1Event.EventTime / 10000.0} sec");
            AddLineToAdvancedConsole("  Object Size: " + shot.Plane1Event.EventObjectSize.ToString());
            AddLineToAdvancedConsole($"  Highest Cam Time: {shot.Plane1Event.HighestCamTime / 2500.0} sec");
            AddLineToAdvancedConsole($"  Lowest Cam Time: {shot.Plane1Event.LowestCamTime / 2500.0} sec");
            AddLineToAdvancedConsole($"  Time Differential: {shot.Plane1Event.PlaneTimeDifferential / 2500.0} sec");
            AddLineToAdvancedConsole($"  Estimated misalignment: {ConvertPlaneTimeDifferentialAndVelocityToDistance(shot.Plane1Event.PlaneTimeDifferential, shot.VelocityVector.Z, false, 1) / 100:0.00} inches ");

            AddLineToAdvancedConsole("Plane 2 Event:");
            AddLineToAdvancedConsole($"  X Location: {shot.Plane2Event.XLocation / 100.0:0.##}\"");
            AddLineToAdvancedConsole($"  Y Location: {shot.Plane2Event.YLocation / 100.0:0.##}\"");
            AddLineToAdvancedConsole($"  Event Time: {shot.Plane2Event.EventTime / 10000.0} sec");
            AddLineToAdvancedConsole("  Object Size: " + shot.Plane2Event.EventObjectSize.ToString());
            AddLineToAdvancedConsole($"  Highest Cam Time: {shot.Plane2Event.HighestCamTime / 2500.0} sec");
            AddLineToAdvancedConsole($"  Lowest Cam Time: {shot.Plane2Event.LowestCamTime / 2500.0} sec");
            AddLineToAdvancedConsole($"  Time Differential: {shot.Plane2Event.PlaneTimeDifferential / 2500.0} sec");
            AddLineToAdvancedConsole($"  Estimated misalignment: {ConvertPlaneTimeDifferentialAndVelocityToDistance(shot.Plane2Event.PlaneTimeDifferential, shot.VelocityVector.Z, false, 2) / 100:0.00} inches ");


            AddLineToAdvancedConsole(Environment.NewLine);
        }
        /// <summary>
        /// Advanced-mode shots add both planes' object sizes to the size log and to the running
        /// minimum and maximum.
        /// </summary>
        void AddPlanesFromSuccessfulShot(G3lsShot shot)
        {
            AddLineToSizeFilterConsole($"Plane 1: {shot.Plane1Event.EventObjectSize}");
            UpdateMinMaxSizes(shot.Plane1Event.EventObjectSize);
            AddLineToSizeFilterConsole($"Plane 2: {shot.Plane2Event.EventObjectSize}");
            UpdateMinMaxSizes(shot.Plane2Event.EventObjectSize);
        }

        /// <summary>
        /// Appends the line; if the newline count then exceeds MAX_CONSOLE_LINES,
        /// clipFirstLineOfString cuts the text once. The Advanced and SizeFilter variants follow
        /// the same steps.
        /// </summary>
        void AddLineToBasicConsole(string line)
        {
            var newString = BasicConsoleText + line + Environment.NewLine;
            if (CountStringLines(newString) > MAX_CONSOLE_LINES)
            {
                newString = clipFirstLineOfString(newString);
            }
            BasicConsoleText = newString;
        }

        void AddLineToAdvancedConsole(string line)
        {
            var newString = AdvancedConsoleText + line + Environment.NewLine;
            if (CountStringLines(newString) > MAX_CONSOLE_LINES)
            {
                newString = clipFirstLineOfString(newString);
            }
            AdvancedConsoleText = newString;
        }

        void AddLineToSizeFilterConsole(string line)
        {
            var newString = SizeFilterConsoleText + line + Environment.NewLine;
            if (CountStringLines(newString) > MAX_CONSOLE_LINES)
            {
                newString = clipFirstLineOfString(newString);
            }
            SizeFilterConsoleText = newString;
        }

        /// <summary>
        /// Counts newline characters only, so a CRLF pair and a bare LF each count once.
        /// </summary>
        int CountStringLines(string fullText)
        {
            int count = 0;
            for (int i = 0; i < fullText.Length; i++)
                if (fullText[i] == '\n')
                    count++;
            return count;
        }

        /// <summary>
        /// Both checks run, so the first value after a reset sets the minimum and maximum together.
        /// With the 5000 and 0 starting values, a size of 40 makes both MaxSize and MinSize 40.
        /// ShowMinMaxValues turns on at the first update.
        /// </summary>
        void UpdateMinMaxSizes(int objectSize)
        {
            //Update Min/Max
            if (objectSize > MaxSize)
            {
                MaxSize = (objectSize);
                ShowMinMaxValues = true;
            }
            if (objectSize < MinSize)
            {
                MinSize = objectSize;
                ShowMinMaxValues = true;
            }
        }

        /// <summary>
        /// Cuts at the index of the first Environment.NewLine plus one. A text without that
        /// sequence gets IndexOf -1 + 1 = 0 and is returned whole.
        /// </summary>
        string clipFirstLineOfString(string fullText)
        {
            return fullText.Substring(fullText.IndexOf(Environment.NewLine) + 1);
        }

        /// <summary>
        /// Shows only the latest shot: the series are cleared, then the plane 1, plane 2 and screen
        /// positions are added with a NaN size, so each series' MarkerSize applies.
        /// </summary>
        void AddShotToPlot(G3lsShot shot)
        {
            plane1PointSeries.Points.Clear();
            plane2PointSeries.Points.Clear();
            screenPointSeries.Points.Clear();

            PlaneEvent plane1Event = shot.Plane1Event;
            plane1PointSeries.Points.Add(new ScatterPoint(plane1Event.XLocation, plane1Event.YLocation, double.NaN, PLANE_1_PLOT_VALUE));
            plane1PointSeries.ActualPoints.Append(new ScatterPoint(plane1Event.XLocation, plane1Event.YLocation, double.NaN, double.NaN));

            PlaneEvent plane2Event = shot.Plane2Event;
            plane2PointSeries.Points.Add(new ScatterPoint(plane2Event.XLocation, plane2Event.YLocation, double.NaN, PLANE_2_PLOT_VALUE));
            plane2PointSeries.ActualPoints.Append(new ScatterPoint(plane2Event.XLocation, plane2Event.YLocation, double.NaN, double.NaN));

            screenPointSeries.Points.Add(new ScatterPoint(shot.ScreenPosition.X, shot.ScreenPosition.Y, double.NaN, SCREEN_PLOT_VALUE));
            screenPointSeries.ActualPoints.Append(new ScatterPoint(shot.ScreenPosition.X, shot.ScreenPosition.Y, double.NaN, double.NaN));

            _plotModel.InvalidatePlot(true);
        }

        /// <summary>
        /// Only plane numbers 1 and 2 are drawn; any other number leaves the plot empty after the
        /// clear.
        /// </summary>
        void AddPlaneEventToPlot(PlaneEvent planeEvent)
        {
            plane1PointSeries.Points.Clear();
            plane2PointSeries.Points.Clear();
            screenPointSeries.Points.Clear();


            if (planeEvent.PlaneNumber == 1)
            {
                plane1PointSeries.Points.Add(new ScatterPoint(planeEvent.XLocation, planeEvent.YLocation, double.NaN, PLANE_1_PLOT_VALUE));
                plane1PointSeries.ActualPoints.Append(new ScatterPoint(planeEvent.XLocation, planeEvent.YLocation, double.NaN, double.NaN));
            }
            else if (planeEvent.PlaneNumber == 2)
            {
                plane2PointSeries.Points.Add(new ScatterPoint(planeEvent.XLocation, planeEvent.YLocation, double.NaN, PLANE_2_PLOT_VALUE));
                plane2PointSeries.ActualPoints.Append(new ScatterPoint(planeEvent.XLocation, planeEvent.YLocation, double.NaN, double.NaN));
            }


            _plotModel.InvalidatePlot(true);
        }

        /// <summary>
        /// Standby sends TrackingMode.NotSet with no timeout or size, after clearing the consoles
        /// and plot series.
        /// </summary>
        void EnterStandby()
        {
            this.PlaneModeIsActive = false;

            ClearEventViewerGUI();

            SetTrackingModeRequest trackingModeRequest = new SetTrackingModeRequest();
            trackingModeRequest.TrackingMode = TrackingMode.NotSet;

            _grpcService.SetTrackingMode(trackingModeRequest);

            RaisePropertyChanged(nameof(TrackingIsStandby));
        }

        /// <summary>
        /// Unlike EnterNormalTrackingAndClearGUI, this keeps the consoles and plot series. The
        /// accuracy-evaluation steps and RestartCameras use this form.
        /// </summary>
        void EnterNormalTracking()
        {
            this.PlaneModeIsActive = false;
            SetTrackingModeRequest trackingModeRequest = new SetTrackingModeRequest();
            trackingModeRequest.TrackingMode = TrackingMode.NormalTracking;
            trackingModeRequest.FullShotTimeoutMilliseconds = _activeGame.ShotDetectionTimeoutInMilliseconds;
            trackingModeRequest.MaxObjectSizeInches = _activeGame.TrackedObjectSizeInInches * GetSizeFilter(_activeGame.GameType);

            _grpcService.SetTrackingMode(trackingModeRequest);

            RaisePropertyChanged(nameof(TrackingIsStandby));
        }

        //Clear plot, console, etc. then enter normal mode
        void EnterNormalTrackingAndClearGUI()
        {
            // Bound to the normal-tracking button and also used when game configs are missing. It
            // sends the same request as EnterNormalTracking, after clearing the GUI.
            this.PlaneModeIsActive = false;

            ClearEventViewerGUI();
            SetTrackingModeRequest trackingModeRequest = new SetTrackingModeRequest();
            trackingModeRequest.TrackingMode = TrackingMode.NormalTracking;
            trackingModeRequest.FullShotTimeoutMilliseconds = _activeGame.ShotDetectionTimeoutInMilliseconds;
            trackingModeRequest.MaxObjectSizeInches = _activeGame.TrackedObjectSizeInInches * GetSizeFilter(_activeGame.GameType);

            _grpcService.SetTrackingMode(trackingModeRequest);

            RaisePropertyChanged(nameof(TrackingIsStandby));
        }

        /// <summary>
        /// Sends NotSet and then TrackingPlane1, reusing the same request object in that order; the
        /// request carries no timeout or size. EnterPlane2Tracking follows the same two steps.
        /// </summary>
        void EnterPlane1Tracking()
        {
            this.PlaneModeIsActive = true;
            ClearEventViewerGUI();
            SetTrackingModeRequest trackingModeRequest = new SetTrackingModeRequest();

            trackingModeRequest.TrackingMode = TrackingMode.NotSet;
            _grpcService.SetTrackingMode(trackingModeRequest);

            trackingModeRequest.TrackingMode = TrackingMode.TrackingPlane1;
            _grpcService.SetTrackingMode(trackingModeRequest);

            RaisePropertyChanged(nameof(TrackingIsStandby));
        }

        void EnterPlane2Tracking()
        {
            this.PlaneModeIsActive = true;
            ClearEventViewerGUI();
            SetTrackingModeRequest trackingModeRequest = new SetTrackingModeRequest();

            trackingModeRequest.TrackingMode = TrackingMode.NotSet;
            _grpcService.SetTrackingMode(trackingModeRequest);

            trackingModeRequest.TrackingMode = TrackingMode.TrackingPlane2;
            _grpcService.SetTrackingMode(trackingModeRequest);

            RaisePropertyChanged(nameof(TrackingIsStandby));
        }

        /// <summary>
        /// Called from RestartCameras when the hub reports DetailedShotMode. Unlike the plane
        /// modes, it sends the mode directly without a NotSet first and raises no TrackingIsStandby
        /// notice.
        /// </summary>
        void EnterDetailedShotCaptureTracking()
        {
            this.PlaneModeIsActive = true;
            ClearEventViewerGUI();
            SetTrackingModeRequest trackingModeRequest = new SetTrackingModeRequest();

            trackingModeRequest.TrackingMode = TrackingMode.DetailedShotMode;
            _grpcService.SetTrackingMode(trackingModeRequest);
        }

        /// <summary>
        /// Clears the plot series and all three consoles and resets the size minimum and maximum.
        /// Annotations are left alone, so targets drawn by the evaluation stay on the plot.
        /// </summary>
        void ClearEventViewerGUI()
        {
            plane1PointSeries.Points.Clear();
            plane2PointSeries.Points.Clear();
            screenPointSeries.Points.Clear();
            BasicConsoleText = "";
            AdvancedConsoleText = "";
            SizeFilterConsoleText = "";

            //Min/Max values
            MinSize = 5000;
            MaxSize = 0;
            ShowMinMaxValues = false;

            _plotModel.InvalidatePlot(true);
        }

        /// <summary>
        /// Avoids publishing another full-screen request when the plot is already full screen.
        /// </summary>
        void EnterFullScreenIfNotAlready()
        {
            if (PlotFullScreen == false)
            {
                EnterFullScreen();
            }

        }

        /// <summary>
        /// Publishes to the aggregator; the constructor's subscriber, and any other subscriber,
        /// does the actual layout and axis change.
        /// </summary>
        void EnterFullScreen()
        {
            _eventAggregator.GetEvent<Events.FullScreenRequestEvent>().Publish(true);
        }

        void ExitFullScreen()
        {
            _eventAggregator.GetEvent<Events.FullScreenRequestEvent>().Publish(false);
        }

        /// <summary>
        /// Axes use the same units as screen positions: X spans -9000 to 9000 and Y 0 to 10800,
        /// with gridlines every 1200 and panning and zoom turned off.
        /// </summary>
        void InitializePlotModel()
        {
            _plotModel.PlotAreaBorderThickness = new OxyThickness(3d, 3d, 3d, 3d);
            _plotModel.PlotMargins = new OxyThickness(10, 10, 10, 10);
            _plotModel.Background = OxyColors.White;
            var xAxis = new LinearAxis()
            {
                Position = AxisPosition.Bottom,
                AxislineStyle = LineStyle.Solid,
                MajorGridlineStyle = LineStyle.Solid,
                Minimum = -9000.0,
                Maximum = 9000.0,
                MajorStep = 1200.0,
                PositionAtZeroCrossing = true,
                TickStyle = TickStyle.Inside,
                IsPanEnabled = false,
                IsZoomEnabled = false,
                MinorGridlineThickness = 0,
                LabelFormatter = x => x.ToString(),
            };
            _plotModel.Axes.Add(xAxis);

            var yAxis = new LinearAxis()
            {
                Position = AxisPosition.Left,
                AxislineStyle = LineStyle.Solid,
                MajorGridlineStyle = LineStyle.Solid,
                Minimum = 0.0,
                Maximum = 10800.0,
                MajorStep = 1200.0,
                PositionAtZeroCrossing = true,
                TickStyle = TickStyle.Crossing,
                IsPanEnabled = false,
                IsZoomEnabled = false,
                MinorGridlineThickness = 0,
                LabelFormatter = x => x.ToString(),
            };
            _plotModel.Axes.Add(yAxis);

            _plotController = new PlotController();


            // Series are added in the order plane 1, plane 2, screen, which also sets the legend
            // order.
            plane1PointSeries = new ScatterSeries
            {
                MarkerFill = OxyColors.Red,
                BinSize = 8,
                MarkerSize = 6,
                MarkerType = MarkerType.Square,
                Title = "Plane 1"
            };
            _plotModel.Series.Add(plane1PointSeries);
            plane2PointSeries = new ScatterSeries
            {
                MarkerFill = OxyColors.Blue,
                BinSize = 8,
                MarkerSize = 6,
                MarkerType = MarkerType.Square,
                Title = "Plane 2"
            };
            _plotModel.Series.Add(plane2PointSeries);
            screenPointSeries = new ScatterSeries
            {
                MarkerFill = OxyColors.Green,
                BinSize = 8,
                MarkerStrokeThickness = 0,
                MarkerSize = 6,
                MarkerType = MarkerType.Square,
                Title = "Screen"
            };
            _plotModel.Series.Add(screenPointSeries);



            // The three circles are created here from currentAccuracyTarget but not added to the
            // plot. RenderUpdatedRedTarget and RenderTargetsFromShot reposition, resize and add
            // them later.
            var targetX = currentAccuracyTarget.X;
            var targetY = currentAccuracyTarget.Y;
            var sizeRedCircle = currentAccuracyTarget.RedDiameter;
            var sizeYellowCircle = currentAccuracyTarget.YellowDiameter;
            var sizeGreenCircle = currentAccuracyTarget.GreenDiameter;
            _redCircleAnnotation = new EllipseAnnotation
            {
                Fill = OxyColor.FromRgb(0xFF, 0x0, 0x00),
                Stroke = OxyColor.FromRgb(255, 0x0, 0x0),
                StrokeThickness = 1,
                X = targetX,
                Y = targetY,
                Width = sizeRedCircle,
                Height = sizeRedCircle
            };

            _yellowCircleAnnotation = new EllipseAnnotation
            {
                Fill = OxyColor.FromRgb(0xFF, 0xFF, 0x0),
                Stroke = OxyColor.FromRgb(0xFF, 0xFF, 0x0),
                StrokeThickness = 1,
                X = targetX,
                Y = targetY,
                Width = sizeYellowCircle,
                Height = sizeYellowCircle
            };

            _greenCircleAnnotation = new EllipseAnnotation
            {
                Fill = OxyColor.FromRgb(0x0, 0xFF, 0x0),
                Stroke = OxyColor.FromRgb(0x0, 0xFF, 0x0),
                StrokeThickness = 1,
                X = targetX,
                Y = targetY,
                Width = sizeGreenCircle,
                Height = sizeGreenCircle
            };

            // Pressing Escape in the plot leaves full screen through HandlePlotKeyboardPress.
            _plotModel.KeyDown += HandlePlotKeyboardPress;

            // Placeholder label; AddPlaneAnnotationFromTarget replaces this instance with a new
            // one for each shot.
            _planeAlignmentAnnotation = new TextAnnotation { Background = OxyColor.FromRgb(255, 255, 255) };
            _planeAlignmentAnnotation.FontSize = 12;
            _planeAlignmentAnnotation.Text = "Alignment:\nP1: XX\nP2: XX";


            _plotModel.IsLegendVisible = false;
        }

        void HandlePlotKeyboardPress(object sender, OxyKeyEventArgs eventArgs)
        {
            // Handle key presses
            if (eventArgs.Key == OxyKey.Escape)
            {
                Console.WriteLine("Escape Pressed");
                this.ExitFullScreen();
            }
        }

        /// <summary>
        /// Fits the axes to the calibrated screen, with X centred on 0 and Y running up from the
        /// floor. A 12000 by 6750 screen gives X from -6000 to 6000 and Y from 0 to 6750. Labels
        /// are blanked, and integer halving drops the remainder of an odd width.
        /// </summary>
        void ReScalePlotAxisToFullScreen()
        {
            //Remove the PlotBorder, make the PlotArea bigger
            _plotModel.PlotAreaBorderThickness = new OxyThickness(0d, 0d, 0d, 0d);
            _plotModel.PlotMargins = new OxyThickness(0, 0, 0, 0);
            _plotModel.Background = OxyColors.LightGray;

            var primaryXaxis = _plotModel.Axes[0];
            primaryXaxis.Minimum = -ScreenWidthHundredthInches / 2;
            primaryXaxis.Maximum = ScreenWidthHundredthInches / 2;
            primaryXaxis.LabelFormatter = x => "";

            var primaryYaxis = _plotModel.Axes[1];
            primaryYaxis.Minimum = 0;
            primaryYaxis.Maximum = ScreenHeightHundredthInches;
            primaryYaxis.LabelFormatter = x => "";
        }

        /// <summary>
        /// Restores the border, margins, background, ranges and labels set in InitializePlotModel.
        /// </summary>
        void ReScalePlotAxisToDefault()
        {
            //add the PlotBorder,
            _plotModel.PlotAreaBorderThickness = new OxyThickness(3d, 3d, 3d, 3d);
            _plotModel.PlotMargins = new OxyThickness(10, 10, 10, 10);
            _plotModel.Background = OxyColors.White;

            var primaryXaxis = _plotModel.Axes[0];
            primaryXaxis.Minimum = -9000;
            primaryXaxis.Maximum = 9000;
            primaryXaxis.LabelFormatter = x => x.ToString();

            var primaryYaxis = _plotModel.Axes[1];
            primaryYaxis.Minimum = 0;
            primaryYaxis.Maximum = 10800;
            primaryYaxis.LabelFormatter = x => x.ToString();
        }

        void UpdateScreenDimensionsFromPlane3Data(Plane3Settings plane3Settings)
        {
            ScreenWidthHundredthInches = plane3Settings.P3Width;
            ScreenHeightHundredthInches = plane3Settings.P3Height;
            ImageFloorOffsetHundredthInches = plane3Settings.P3OffsetFromFloor;
        }

        /// <summary>
        /// Asks the hub for its current mode and re-sends that same mode through the matching Enter
        /// method. A mode not listed in the switch does nothing.
        /// </summary>
        void RestartCameras()
        {
            var curTrackingMode = _grpcService.HubInterface.GetTrackingMode(new GetTrackingModeRequest());

            switch (curTrackingMode.TrackingMode)
            {
                case TrackingMode.NotSet:
                    EnterStandby();
                    break;
                case TrackingMode.NormalTracking:
                    EnterNormalTracking();
                    break;
                case TrackingMode.TrackingPlane1:
                    EnterPlane1Tracking();
                    break;
                case TrackingMode.TrackingPlane2:
                    EnterPlane2Tracking();
                    break;
                case TrackingMode.DetailedShotMode:
                    EnterDetailedShotCaptureTracking();
                    break;
            }



        }
        void TestSimultaneousTimeout(object state)
        {
            // A null or non-bool state throws here, so the toggle must pass a bool.
            this._isTestingSimultaneousTimeoutCrash = (bool)state;
        }

        /// <summary>
        /// EltaZa uses a 2.5 multiplier and every other game 2.0.
        /// </summary>
        private static float GetSizeFilter(GameType gameType)
        {
            float sizeFilter = SIZE_MULTIPLIER;
            if (gameType == GameType.Golf)
            {
                sizeFilter = SIZE_GOLF_MULTIPLIER;
            }
            return sizeFilter;
        }
        /// <summary>
        /// Builds nine targets. Five sit on the floor row Y = 0 at X -4200, -2600, 0, 2600 and
        /// 4200; three sit at Y 8400 at X -4200, 0 and 4200; and one sits at (0, 3000). Floor
        /// targets use the ...FULL red diameter and thresholds, the others the ...HALF values, and
        /// every target has speed limits of 6 and 60.
        /// </summary>
        List<AccuracyEvaluationTarget> LoadDefaultAccuracyTargets()
        {
            int REDDIAMETERFULL = 1200;
            int REDDIAMETERHALF = 1800;
            int YELLOWDIAMETERHALF = 480;
            int GREENDIAMETERHALF = 160;
            int PLANEALIGNMENTTHRESHOLDWARNINGFULL = 2000;
            int PLANEALIGNMENTTHRESHOLDERRORFULL = 100;
            int PLANEALIGNMENTTHRESHOLDWARNINGHALF = 2000;
            int PLANEALIGNMENTTHRESHOLDERRORHALF = 100;
            double MINIMUMSHOTSPEEDTHRESHOLD = 6.0;
            double MAXIMUMSHOTSPEEDTHRESHOLD = 60.0;

            // Define accuracy evaluation targets
            List<AccuracyEvaluationTarget> targets = new List<AccuracyEvaluationTarget>
            {
                // X Y RedDiameter YellowDiameter GreenDiameter PlaneAlignmentThresholdWarning PlaneAlignmentThresholdError
                new AccuracyEvaluationTarget()
                {
                    X = -4200,
                    Y = 0,
                    RedDiameter = REDDIAMETERFULL,
                    YellowDiameter = YELLOWDIAMETERHALF,
                    GreenDiameter = GREENDIAMETERHALF,
                    PlaneAlignmentThresholdWarning = PLANEALIGNMENTTHRESHOLDWARNINGFULL,
                    PlaneAlignmentThresholdError = PLANEALIGNMENTTHRESHOLDERRORFULL,
                    MinimumShotSpeed = MINIMUMSHOTSPEEDTHRESHOLD,
                    MaximumShotSpeed = MAXIMUMSHOTSPEEDTHRESHOLD
                },
                new AccuracyEvaluationTarget()
                {
                    X = -4200,
                    Y = 8400,
                    RedDiameter = REDDIAMETERHALF,
                    YellowDiameter = YELLOWDIAMETERHALF,
                    GreenDiameter = GREENDIAMETERHALF,
                    PlaneAlignmentThresholdWarning = PLANEALIGNMENTTHRESHOLDWARNINGHALF,
                    PlaneAlignmentThresholdError = PLANEALIGNMENTTHRESHOLDERRORHALF,
                    MinimumShotSpeed = MINIMUMSHOTSPEEDTHRESHOLD,
                    MaximumShotSpeed = MAXIMUMSHOTSPEEDTHRESHOLD
                },
                new AccuracyEvaluationTarget()
                {
                    X = -2600,
                    Y = 0,
                    RedDiameter = REDDIAMETERFULL,
                    YellowDiameter = YELLOWDIAMETERHALF,
                    GreenDiameter = GREENDIAMETERHALF,
                    PlaneAlignmentThresholdWarning = PLANEALIGNMENTTHRESHOLDWARNINGFULL,
                    PlaneAlignmentThresholdError = PLANEALIGNMENTTHRESHOLDERRORFULL,
                    MinimumShotSpeed = MINIMUMSHOTSPEEDTHRESHOLD,
                    MaximumShotSpeed = MAXIMUMSHOTSPEEDTHRESHOLD
                },
                new AccuracyEvaluationTarget()
                {
                    X = 0,
                    Y = 0,
                    RedDiameter = REDDIAMETERFULL,
                    YellowDiameter = YELLOWDIAMETERHALF,
                    GreenDiameter = GREENDIAMETERHALF,
                    PlaneAlignmentThresholdWarning = PLANEALIGNMENTTHRESHOLDWARNINGFULL,
                    PlaneAlignmentThresholdError = PLANEALIGNMENTTHRESHOLDERRORFULL,
                    MinimumShotSpeed = MINIMUMSHOTSPEEDTHRESHOLD,
                    MaximumShotSpeed = MAXIMUMSHOTSPEEDTHRESHOLD
                },
                new AccuracyEvaluationTarget()
                {
                    X = 0,
                    Y = 3000,
                    RedDiameter = REDDIAMETERHALF,
                    YellowDiameter = YELLOWDIAMETERHALF,
                    GreenDiameter = GREENDIAMETERHALF,
                    PlaneAlignmentThresholdWarning = PLANEALIGNMENTTHRESHOLDWARNINGHALF,
                    PlaneAlignmentThresholdError = PLANEALIGNMENTTHRESHOLDERRORHALF,
                    MinimumShotSpeed = MINIMUMSHOTSPEEDTHRESHOLD,
                    MaximumShotSpeed = MAXIMUMSHOTSPEEDTHRESHOLD
                },
                new AccuracyEvaluationTarget()
                {
                    X = 0,
                    Y = 8400,
                    RedDiameter = REDDIAMETERHALF,
                    YellowDiameter = YELLOWDIAMETERHALF,
                    GreenDiameter = GREENDIAMETERHALF,
                    PlaneAlignmentThresholdWarning = PLANEALIGNMENTTHRESHOLDWARNINGHALF,
                    PlaneAlignmentThresholdError = PLANEALIGNMENTTHRESHOLDERRORHALF,
                    MinimumShotSpeed = MINIMUMSHOTSPEEDTHRESHOLD,
                    MaximumShotSpeed = MAXIMUMSHOTSPEEDTHRESHOLD
                },
                new AccuracyEvaluationTarget()
                {
                    X = 2600,
                    Y = 0,
                    RedDiameter = REDDIAMETERFULL,
                    YellowDiameter = YELLOWDIAMETERHALF,
                    GreenDiameter = GREENDIAMETERHALF,
                    PlaneAlignmentThresholdWarning = PLANEALIGNMENTTHRESHOLDWARNINGFULL,
                    PlaneAlignmentThresholdError = PLANEALIGNMENTTHRESHOLDERRORFULL,
                    MinimumShotSpeed = MINIMUMSHOTSPEEDTHRESHOLD,
                    MaximumShotSpeed = MAXIMUMSHOTSPEEDTHRESHOLD
                },
                new AccuracyEvaluationTarget()
                {
                    X = 4200,
                    Y = 0,
                    RedDiameter = REDDIAMETERFULL,
                    YellowDiameter = YELLOWDIAMETERHALF,
                    GreenDiameter = GREENDIAMETERHALF,
                    PlaneAlignmentThresholdWarning = PLANEALIGNMENTTHRESHOLDWARNINGFULL,
                    PlaneAlignmentThresholdError = PLANEALIGNMENTTHRESHOLDERRORFULL,
                    MinimumShotSpeed = MINIMUMSHOTSPEEDTHRESHOLD,
                    MaximumShotSpeed = MAXIMUMSHOTSPEEDTHRESHOLD
                },
                new AccuracyEvaluationTarget()
                {
                    X = 4200,
                    Y = 8400,
                    RedDiameter = REDDIAMETERHALF,
                    YellowDiameter = YELLOWDIAMETERHALF,
                    GreenDiameter = GREENDIAMETERHALF,
                    PlaneAlignmentThresholdWarning = PLANEALIGNMENTTHRESHOLDWARNINGHALF,
                    PlaneAlignmentThresholdError = PLANEALIGNMENTTHRESHOLDERRORHALF,
                    MinimumShotSpeed = MINIMUMSHOTSPEEDTHRESHOLD,
                    MaximumShotSpeed = MAXIMUMSHOTSPEEDTHRESHOLD
                }
            };

            // Creates the folder if it is missing, so the CSV write below has somewhere to go.
            if (Directory.Exists(ACCURACY_EALUATION_FOLDER_PATH) == false)
            {
                Directory.CreateDirectory(ACCURACY_EALUATION_FOLDER_PATH);
            }

            // A write failure is logged and shown in a message box, but the list is still returned
            // and used for this session.
            try
            {
                using (var writer = new StreamWriter(ACCURACY_EVALUATION_FILE_PATH))
                using (var csv = new CsvWriter(writer, CultureInfo.InvariantCulture))
                {
                    csv.WriteRecords(targets);
                }
            }
            catch (Exception ex)
            {
                Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.GENERAL, "Error writing accuracy evaluation targets to file: " + ex.Message);
                MessageBox.Show("Error reading/writing Accuracy Evaluation Targets File", "Error reading/writing accuracy evaluation targets to file. Make sure file isn't opened");
            }

            return targets;
        }

        /// <summary>
        /// Switching to advanced mode runs the test restart inside the CurrentTrackingGridState
        /// setter.
        /// </summary>
        void SwitchToAdvancedMode() { CurrentTrackingGridState = TrackingGridState.ADVANCED_MODE; }
        /// <summary>
        /// Entering accuracy evaluation also forces full screen, where targets are drawn against
        /// the screen-sized axes.
        /// </summary>
        void SwitchToAccuracyEvaluation()
        {
            CurrentTrackingGridState = TrackingGridState.ACCURACY_EVALUATION;
            EnterFullScreenIfNotAlready();
        }

        /// <summary>
        /// Resets results, consoles, annotations, alignment state, index and history for a new run.
        /// It then goes full screen and waits at WARN_USER_CLEAR_AERA until
        /// AcknowledgeStartInstructions is called.
        /// </summary>
        void StartTest()
        {
            results.Clear();
            EnterFullScreenIfNotAlready();
            BasicConsoleText = "";
            AdvancedConsoleText = "";
            _plotModel.Annotations.Clear();
            CurrentPlaneAlignmentState = AccuracyEvaluationTargetResult.PlaneAlignmentResultStatus.Pass;
            currentIndex = 0;

            accuracyEvalHistory.Clear();

            currentAccuracyTarget = targets.ElementAt(currentIndex);
            evaluationState = EvaluationState.WARN_USER_CLEAR_AERA;
        }

        /// <summary>
        /// Draws the first red target and re-arms normal tracking with the active game's limits.
        /// evaluationState is set last, so a shot that arrives during the first two steps is
        /// ignored.
        /// </summary>
        void AcknowledgeStartInstructions()
        {
            RenderUpdatedRedTarget();
            EnterNormalTracking();

            evaluationState = EvaluationState.WAITING_FOR_SHOT;
        }

        /// <summary>
        /// Hides annotations first, then StartTest clears them again and restarts from the first
        /// target.
        /// </summary>
        void RestartTest()
        {
            HideTargets();

            StartTest();
        }

        /// <summary>
        /// Compares the current element with the list's last element using Equals.
        /// </summary>
        bool IsLastTarget()
        {
            return targets.ElementAt(currentIndex).Equals(targets.Last());
        }

        /// <summary>
        /// Snapshots the target, the button verdict, the current alignment state and both
        /// misalignment values. The misalignment values come from AddPlaneAnnotationFromTarget,
        /// which updates them only when all four camera events are present.
        /// </summary>
        void AddResultToResultsList(AccuracyEvaluationTargetResult.ButtonPressResultStatus buttonPressResult)
        {

            var result = new AccuracyEvaluationTargetResult()
            {
                Target = currentAccuracyTarget,
                ButtonPressResult = buttonPressResult,
                PlaneAlignmentResult = CurrentPlaneAlignmentState,
                P1MisalignmentInches = lastP1MisalignmentInches,
                P2MisalignmentInches = lastP2MisalignmentInches
            };
            results.Add(result);
        }

        /// <summary>
        /// Handles three cases. An empty list logs and stops. The last target ends the run through
        /// HandleLastShot. Otherwise annotations are cleared, tracking is re-armed, the index
        /// advances (wrapping to 0 past the end), and the next red target is drawn before returning
        /// to WAITING_FOR_SHOT.
        /// </summary>
        void ProgressAccuracyEvaluation()
        {

            if (targets.Count == 0)
            {
                Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.GENERAL, "targets are empty");
                return;
            }
            else if (IsLastTarget())
            {
                HandleLastShot();
            }
            else
            {
                CurrentPlaneAlignmentState = AccuracyEvaluationTargetResult.PlaneAlignmentResultStatus.Pass;

                _plotModel.Annotations.Clear();
                _plotModel.InvalidatePlot(true);
                EnterNormalTracking();

                currentIndex++;
                if (currentIndex >= targets.Count)
                {
                    currentIndex = 0;
                }
                currentAccuracyTarget = targets.ElementAt(currentIndex);

                RenderUpdatedRedTarget();
                evaluationState = EvaluationState.WAITING_FOR_SHOT;
            }

        }

        /// <summary>
        /// Moves the shared red circle to the current target and sizes it by RedDiameter. It is
        /// added only if absent, because the same instance is reused for every target. The view is
        /// then offered the circle so it can move its controls away from it.
        /// </summary>
        void RenderUpdatedRedTarget()
        {
            EnterFullScreenIfNotAlready();
            _redCircleAnnotation.X = currentAccuracyTarget.X;
            _redCircleAnnotation.Y = currentAccuracyTarget.Y;
            _redCircleAnnotation.Width = currentAccuracyTarget.RedDiameter;
            _redCircleAnnotation.Height = currentAccuracyTarget.RedDiameter;
            if (!_plotModel.Annotations.Contains(_redCircleAnnotation))
            {
                _plotModel.Annotations.Add(_redCircleAnnotation);
            }

            _plotModel.InvalidatePlot(true);

            if (CheckIfPointOverlapsControls != null)
            {
                CheckIfPointOverlapsControls(_redCircleAnnotation);
            }
        }

        /// <summary>
        /// Removes every annotation, including the reusable circles; the render methods add them
        /// back as needed.
        /// </summary>
        void HideTargets()
        {
            // Clear the existing annotations
            _plotModel.Annotations.Clear();
            _plotModel.InvalidatePlot(true);
        }

        /// <summary>
        /// The alignment label is computed first, so CurrentPlaneAlignmentState is current before
        /// the user judges the shot. Yellow and green circles are centred on the reported ball
        /// position and sized from the target, while the red circle stays on the target. Only the
        /// yellow circle is passed to the overlap callback.
        /// </summary>
        void RenderTargetsFromShot(G3lsShot shot)
        {
            AddPlaneAnnotationFromTarget(currentAccuracyTarget, shot);

            _yellowCircleAnnotation.X = shot.ScreenPosition.X;
            _yellowCircleAnnotation.Y = shot.ScreenPosition.Y;
            _yellowCircleAnnotation.Width = currentAccuracyTarget.YellowDiameter;
            _yellowCircleAnnotation.Height = currentAccuracyTarget.YellowDiameter;
            if (!_plotModel.Annotations.Contains(_yellowCircleAnnotation))
            {
                _plotModel.Annotations.Add(_yellowCircleAnnotation);
            }

            _greenCircleAnnotation.X = shot.ScreenPosition.X;
            _greenCircleAnnotation.Y = shot.ScreenPosition.Y;
            _greenCircleAnnotation.Width = currentAccuracyTarget.GreenDiameter;
            _greenCircleAnnotation.Height = currentAccuracyTarget.GreenDiameter;
            if (!_plotModel.Annotations.Contains(_greenCircleAnnotation))
            {
                _plotModel.Annotations.Add(_greenCircleAnnotation);
            }

            if (CheckIfPointOverlapsControls != null)
            {
                CheckIfPointOverlapsControls(_yellowCircleAnnotation);
            }

            _plotModel.InvalidatePlot(true);
        }

        /// <summary>
        /// Needs the latest event from each of the four cameras; without them a message box is
        /// shown and the alignment state and misalignment values are left unchanged. Otherwise the
        /// plane time differentials and Z velocity give distances in hundredths, stored as inches;
        /// for example, 105.6 hundredths is shown as 1.1 inches.
        /// </summary>
        void AddPlaneAnnotationFromTarget(AccuracyEvaluationTarget currentAccuracyTarget, G3lsShot shot)
        {
            (var offsetX, var offsetY) = GetOffsets(currentAccuracyTarget);

            if (latestCameraEvents[CameraSelection.Camera1] == null ||
                latestCameraEvents[CameraSelection.Camera2] == null ||
                latestCameraEvents[CameraSelection.Camera3] == null ||
                latestCameraEvents[CameraSelection.Camera4] == null)
            {
                //Don't attempt to render if we don't have all 4 cameras events
                MessageBox.Show("Camera Events are null", "Camera Events are null");
                return;
            }

            int p1MisalignmentFrames = shot.Plane1Event.PlaneTimeDifferential;
            int p2MisalignmentFrames = shot.Plane2Event.PlaneTimeDifferential;
            (var planeAlignmentState, var distance1, var distance2) = GetPlaneAlignmentState(shot, p1MisalignmentFrames, p2MisalignmentFrames, currentAccuracyTarget);
            CurrentPlaneAlignmentState = planeAlignmentState;

            lastP1MisalignmentInches = distance1 / 100.0;
            lastP2MisalignmentInches = distance2 / 100.0;
            var physicalBallPointText = $"Alignment:\nP1: {lastP1MisalignmentInches:F1}\"\nP2: {lastP2MisalignmentInches:F1}\"";

            // Measure the width and height of the text
            double fontSize = 12;
            Typeface typeface = new Typeface(new FontFamily("Arial"), FontStyles.Normal, System.Windows.FontWeights.Normal, FontStretches.Normal);
            var formattedText = new FormattedText(physicalBallPointText,
                System.Globalization.CultureInfo.CurrentUICulture,
                FlowDirection.LeftToRight,
                typeface,
                fontSize,
                Brushes.Black,
                1);
            // The label is centred above the red circle at target Y + half the red diameter + 300
            // + half of (text height + 10). For Y 0, a diameter of 1200 and a text height of 40,
            // that is 0 + 600 + 300 + 25 = 925.
            double textHeight = formattedText.Height;

            double padding = 5; // Adjust the padding value as needed

            double xPos = currentAccuracyTarget.X; // X-coordinate of the point

            double yPos = currentAccuracyTarget.Y; // Y-coordinate of the point

            double circleDiameter = currentAccuracyTarget.RedDiameter; // Circle diameter

            double textYPos = yPos + circleDiameter / 2 + 300; // Position the text a bit above the circle

            // The background follows the alignment verdict: error colour on Fail, warning colour
            // on Warn, white otherwise.
            OxyColor backgroundColour = CurrentPlaneAlignmentState == AccuracyEvaluationTargetResult.PlaneAlignmentResultStatus.Fail ? ERROR_OXY_COLOR : CurrentPlaneAlignmentState == AccuracyEvaluationTargetResult.PlaneAlignmentResultStatus.Warn ? WARNING_OXY_COLOR : OK_OXY_COLOR;

            _planeAlignmentAnnotation = new TextAnnotation()
            {
                Text = physicalBallPointText,
                TextColor = OxyColors.Black,
                Font = "Arial",
                FontSize = fontSize,
                TextPosition = new DataPoint(xPos, textYPos + (textHeight + 2 * padding) / 2),
                TextHorizontalAlignment = OxyPlot.HorizontalAlignment.Center,
                TextVerticalAlignment = OxyPlot.VerticalAlignment.Middle,
                Background = backgroundColour
            };


            if (!_plotModel.Annotations.Contains(_planeAlignmentAnnotation))
            {
                _plotModel.Annotations.Add(_planeAlignmentAnnotation);
            }
        }

        (AccuracyEvaluationTargetResult.PlaneAlignmentResultStatus, double, double) GetPlaneAlignmentState(G3lsShot shot, int p1MisalignmentFrames, int p2MisalignmentFrames, AccuracyEvaluationTarget target)
        {
            // Both distances are in hundredths of an inch and are logged to the basic console. The
            // error threshold is checked first, so one plane over it gives Fail even if the other
            // plane is fine; the warning threshold is checked only when neither plane exceeds the
            // error threshold. Both comparisons are strict, so a distance equal to a threshold
            // does not trip it.
            var distance1 = ConvertPlaneTimeDifferentialAndVelocityToDistance(p1MisalignmentFrames, shot.VelocityVector.Z, logToBasicConsole: true, planeNumber: 1);
            var distance2 = ConvertPlaneTimeDifferentialAndVelocityToDistance(p2MisalignmentFrames, shot.VelocityVector.Z, logToBasicConsole: true, planeNumber: 2);
            var currentAlignmentState = AccuracyEvaluationTargetResult.PlaneAlignmentResultStatus.Pass;
            if ((distance1 > target.PlaneAlignmentThresholdError || distance2 > target.PlaneAlignmentThresholdError))
            {
                currentAlignmentState = AccuracyEvaluationTargetResult.PlaneAlignmentResultStatus.Fail;
            }
            else if ((distance1 > target.PlaneAlignmentThresholdWarning || distance2 > target.PlaneAlignmentThresholdWarning))
            {
                currentAlignmentState = AccuracyEvaluationTargetResult.PlaneAlignmentResultStatus.Warn;
            }

            return (currentAlignmentState, distance1, distance2);
        }

        //Inches = (deltaTime in ticks / 2500 ticks per sec) * (inch/sec)
        double ConvertPlaneTimeDifferentialAndVelocityToDistance(double planeTimeDifferentialTicks, double velocityZ, bool logToBasicConsole = false, int planeNumber = 0)
        {
            // Worked example: 30 mph is 528 inches per second, and a differential of 5 ticks is
            // 0.002 s, so the distance is 1.056 inches, returned as 105.6 hundredths. The sign of
            // the differential carries through, so a negative differential gives a negative
            // distance.
            const double mphToIpsConversion = 17.6; //  1 mph = 17.6 inches per second.

            //Z velocity parameter from hub is in miles per hour, so convert to inches per sec (1 mph = 17.6 inch/sec) 
            double velocityZ_mph = velocityZ;
            double velocityZ_inchperSec = velocityZ_mph * mphToIpsConversion;
            double planeTimeDifferentialSec = planeTimeDifferentialTicks / 2500.0; //2500 frames/sec
            //Distance = Velocity * Time
            double distanceInches = velocityZ_inchperSec * planeTimeDifferentialSec;
            double distance100thInches = distanceInches * 100;

            if (logToBasicConsole)
            {
                AddLineToBasicConsole($"P{planeNumber} estimated misalignment: {distanceInches:0.00)} inches");
            }

            // The debug log is written on every call, including the history and advanced-console
            // calls that skip the basic-console line.
            Log.Record(Log.LineViewLogLevel.DEBUG, Log.LineViewLogCategory.LIFETIME, $"PLANE{planeNumber} MISALIGNMENT: Vz = {velocityZ_mph} mph = {velocityZ_inchperSec} inch/sec || DeltaT = {planeTimeDifferentialTicks} frames = {planeTimeDifferentialSec} sec || Estimated misalignment = {distanceInches:0.00)} inches");

            return distance100thInches;
        }

        /// <summary>
        /// Inverse of ConvertPlaneTimeDifferentialAndVelocityToDistance: 1 mph is 1760 hundredths
        /// of an inch per second, and seconds times 1000 / 0.4 gives ticks at 2500 per second. For
        /// 300 hundredths at 50 mph, 300 / 88000 s × 2500 = 8.52, truncated to 8 ticks. Converting
        /// 8 ticks back gives 281.6, so a round trip can lose up to one tick.
        /// </summary>
        int ConvertDistanceAndVelocityToPlaneTimeDifferentialTicks(double distance100thInches, double velocityZ)
        {
            double mphToIpsConversion = 5280.0 / 3600.0 * 12.0 * 100.0; //  1 mph = (5280/3600)ft/sec = (5280/3600)*12*100 100th inch/sec.
            //Velocity = 100th inch/sec
            double velocity100thinchPerSec = velocityZ * mphToIpsConversion;
            double distance = distance100thInches;
            double secOffset = distance / velocity100thinchPerSec;
            double ticksOffset = secOffset * 1000 / 0.4;
            return (int)ticksOffset;
        }

        (double offsetX, double offsetY) GetOffsets(AccuracyEvaluationTarget target)
        {
            // Picks a corner offset by quadrant, splitting at X = 0 and half the screen height; a
            // point on a boundary takes the first matching branch. With a screen height of 10800
            // and a red diameter of 1200, a target at (-4200, 0) gets (600, 600) and one at (4200,
            // 8400) gets (-1600, -1600). Without calibration the half height is 0.
            double offsetX = 0;
            double offsetY = 0;
            var redCircleRadius = (target.RedDiameter / 2);
            var halfOfScreenHeight = ScreenHeightHundredthInches / 2;
            if (target.X <= 0 && target.Y <= halfOfScreenHeight)
            {
                offsetX = redCircleRadius;
                offsetY = redCircleRadius;
            }
            else if (target.X <= 0 && target.Y >= halfOfScreenHeight)
            {
                offsetX = redCircleRadius;
                offsetY = -redCircleRadius - PLANE_ANNOTATION_HEIGHT;
            }
            else if (target.X >= 0 && target.Y >= halfOfScreenHeight)
            {
                offsetX = -redCircleRadius - PLANE_ANNOTATION_WIDTH;
                offsetY = -redCircleRadius - PLANE_ANNOTATION_HEIGHT;
            }
            else if (target.X >= 0 && target.Y <= halfOfScreenHeight)
            {
                offsetX = -redCircleRadius - PLANE_ANNOTATION_WIDTH;
                offsetY = redCircleRadius;
            }
            return (offsetX, offsetY);
        }

        /// <summary>
        /// Records the press in history, adds a Green result and moves on. This method, ShotFailed
        /// and UnsureShot all read latestG3lsShot, the most recent shot received.
        /// </summary>
        void TargetShotConfirmed()
        {
            AddButtonClickToHistory(AccuracyButtonClicked.OK, currentAccuracyTarget, latestG3lsShot);
            AddResultToResultsList(AccuracyEvaluationTargetResult.ButtonPressResultStatus.Green);
            ProgressAccuracyEvaluation();
        }

        /// <summary>
        /// Order matters here. Targets are hidden before the validation circles are drawn, and
        /// fullTestResult is set before SHOWING_VERIFICATION_SCREEN reads it or the completion
        /// event fires. LastTestResult.json is written on both paths.
        /// </summary>
        void HandleLastShot()
        {
            CurrentPlaneAlignmentState = AccuracyEvaluationTargetResult.PlaneAlignmentResultStatus.Pass;
            HideTargets();
            fullTestResult = GetFinalResultFromResults(results);
            ShowValidationTargets();
            SaveLastAccuracyTestResult(GetTestResult());

            _plotModel.InvalidatePlot(true);

            if (IsInEventViewer == true)
            {
                //We only want to record accuracy eval if we're in the event viewer, but need to call it/handle it in the the Hub Test View Model as well
                evaluationState = EvaluationState.TEST_COMPLETE;
                OnAccuracyEvaluationComplete(AccuracyEvaluationCompletionStatus.EVENT_VIEWER);
            }
            else
            {
                CanSaveCalibration = fullTestResult != AccuracyEvaluationFinalTestResult.TEST_FAILED;

                evaluationState = EvaluationState.SHOWING_VERIFICATION_SCREEN;
            }
        }

        /// <summary>
        /// A Red press or a plane Fail ends the scan with TEST_FAILED. A Warn sets TEST_WARNING but
        /// keeps scanning, since a later result may fail. [Green/Pass, Green/Warn, Red/Pass] gives
        /// TEST_FAILED, [Green/Pass, Green/Warn] gives TEST_WARNING, and an empty list passes.
        /// </summary>
        AccuracyEvaluationFinalTestResult GetFinalResultFromResults(List<AccuracyEvaluationTargetResult> results)
        {
            AccuracyEvaluationFinalTestResult finalResult = AccuracyEvaluationFinalTestResult.TEST_PASSED;
            foreach (var result in results)
            {
                if ((result.ButtonPressResult == AccuracyEvaluationTargetResult.ButtonPressResultStatus.Red) || (result.PlaneAlignmentResult == AccuracyEvaluationTargetResult.PlaneAlignmentResultStatus.Fail))
                {
                    finalResult = AccuracyEvaluationFinalTestResult.TEST_FAILED;
                    break;
                }
                else if (result.PlaneAlignmentResult == AccuracyEvaluationTargetResult.PlaneAlignmentResultStatus.Warn)
                {
                    finalResult = AccuracyEvaluationFinalTestResult.TEST_WARNING;
                }
            }

            return finalResult;
        }

        /// <summary>
        /// Draws one numbered circle per result at its target: light coral for Red presses and
        /// light green otherwise. For Warn or Fail results, planes at or above the warning
        /// threshold converted to inches are listed. With a threshold of 150 hundredths (1.5
        /// inches), P1 at 1.8 and P2 at 0.9 gives the text "P1: 1.8". The label colour is then
        /// derived from those inch values.
        /// </summary>
        void ShowValidationTargets()
        {
            // Add markers for each target with their index
            foreach (var result in results)
            {
                // IndexOf gives the position of this result, so numbering follows the order of the
                // results list.
                var index = results.IndexOf(result) + 1; // Adding 1 to start the index from 1
                OxyColor color = OxyColors.White;
                string annotation = "";
                AccuracyEvaluationTargetResult.PlaneAlignmentResultStatus planeAlignmentResult = AccuracyEvaluationTargetResult.PlaneAlignmentResultStatus.Unknown;

                if (result.ButtonPressResult == AccuracyEvaluationTargetResult.ButtonPressResultStatus.Red)
                {
                    color = ERROR_OXY_COLOR;
                }
                else
                {
                    color = GREEN_OXY_COLOR;
                }

                if (result.PlaneAlignmentResult == AccuracyEvaluationTargetResult.PlaneAlignmentResultStatus.Fail ||
                    result.PlaneAlignmentResult == AccuracyEvaluationTargetResult.PlaneAlignmentResultStatus.Warn)
                {
                    var planeAlignmentThresholdWarning = result.Target.PlaneAlignmentThresholdWarning / 100.0;
                    var planeAlignmentThresholdError = result.Target.PlaneAlignmentThresholdError / 100.0;

                    // Add the annotation if either value is above the threshold
                    if (result.P1MisalignmentInches >= planeAlignmentThresholdWarning)
                    {
                        if (!string.IsNullOrEmpty(annotation)) annotation += "\r\n";
                        annotation += $"P1: {result.P1MisalignmentInches:F1}\"";
                    }
                    if (result.P2MisalignmentInches >= planeAlignmentThresholdWarning)
                    {
                        if (!string.IsNullOrEmpty(annotation)) annotation += "\r\n";
                        annotation += $"P2: {result.P2MisalignmentInches:F1}\"";
                    }

                    if (!string.IsNullOrEmpty(annotation))
                    {
                        if (result.P1MisalignmentInches >= planeAlignmentThresholdError || result.P2MisalignmentInches >= planeAlignmentThresholdError)
                        {
                            planeAlignmentResult = AccuracyEvaluationTargetResult.PlaneAlignmentResultStatus.Fail;
                        }
                        else if (result.P1MisalignmentInches >= planeAlignmentThresholdWarning || result.P2MisalignmentInches >= planeAlignmentThresholdWarning)
                        {
                            planeAlignmentResult = AccuracyEvaluationTargetResult.PlaneAlignmentResultStatus.Warn;
                        }
                        else
                        {
                            planeAlignmentResult = AccuracyEvaluationTargetResult.PlaneAlignmentResultStatus.Pass;
                        }
                    }
                }
                ShowValidationAnnotation(result.Target, color, index, annotation, planeAlignmentResult);
            }
        }

        // 1.0, 0.5, 0
        double GetTestResult()
        {
            // Applies the same rules as GetFinalResultFromResults, expressed as a number: 1.0 for
            // pass, 0.5 for warning, 0 for failure. This number is what LastTestResult.json
            // stores.
            var testResult = 1.0; //Pass
            foreach (var result in results)
            {
                if ((result.ButtonPressResult == AccuracyEvaluationTargetResult.ButtonPressResultStatus.Red) || (result.PlaneAlignmentResult == AccuracyEvaluationTargetResult.PlaneAlignmentResultStatus.Fail))
                {
                    testResult = 0;
                    break;
                }
                else if (result.PlaneAlignmentResult == AccuracyEvaluationTargetResult.PlaneAlignmentResultStatus.Warn)
                {
                    testResult = 0.5;
                }
            }

            return testResult;
        }

        /// <summary>
        /// Overwrites LastTestResult.json in the accuracy folder on every finished run, with the
        /// result and the local time. A write error is not caught here and propagates to
        /// HandleLastShot.
        /// </summary>
        void SaveLastAccuracyTestResult(double testResult)
        {
            var accuracyEvaluationResult = new AccuracyTestResult()
            {
                Result = testResult,
                TestDate = DateTime.Now
            };

            // Serialize the AccuracyTestResult to JSON
            string json = JsonConvert.SerializeObject(accuracyEvaluationResult, Formatting.Indented);

            // Write the JSON string to a file
            using (var streamWriter = new StreamWriter(Path.Combine(ACCURACY_EALUATION_FOLDER_PATH, "LastTestResult.json")))
            {
                streamWriter.Write(json);
            }
        }

        void ValidationPass()
        {
            // The completion event runs first, so its synchronous archiving finishes before the
            // state becomes TEST_COMPLETE; ValidationFail follows the same order.
            OnAccuracyEvaluationComplete(AccuracyEvaluationCompletionStatus.SUCCESS);
            evaluationState = EvaluationState.TEST_COMPLETE;
        }
        void ValidationFail()
        {
            OnAccuracyEvaluationComplete(AccuracyEvaluationCompletionStatus.FAIL);
            evaluationState = EvaluationState.TEST_COMPLETE;
        }

        /// <summary>
        /// Adds a filled circle of the red diameter, a bold index label, and an optional note above
        /// the circle. A target on Y = 0 anchors the index by its bottom edge; other targets centre
        /// it. The note sits at Y + radius + 200 + half of (text height + 10), and Unknown uses the
        /// OK background. The plot is invalidated here only when a note is added, and
        /// HandleLastShot invalidates once after all circles.
        /// </summary>
        void ShowValidationAnnotation(AccuracyEvaluationTarget target, OxyColor color, int index, string annotation = "", AccuracyEvaluationTargetResult.PlaneAlignmentResultStatus planeAlignmentResultStatus = AccuracyEvaluationTargetResult.PlaneAlignmentResultStatus.Unknown)
        {
            // Add a circle annotation
            var annotation1 = new EllipseAnnotation
            {
                Fill = color,
                Stroke = color,
                StrokeThickness = 1,
                X = target.X,
                Y = target.Y,
                Width = target.RedDiameter,
                Height = target.RedDiameter
            };
            _plotModel.Annotations.Add(annotation1);

            // Add a text annotation with the index
            var indexAnnotation = new TextAnnotation
            {
                Text = index.ToString(),
                TextPosition = new DataPoint(target.X, target.Y),
                TextHorizontalAlignment = OxyPlot.HorizontalAlignment.Center,
                TextVerticalAlignment = target.Y == 0 ? OxyPlot.VerticalAlignment.Bottom : OxyPlot.VerticalAlignment.Middle,
                TextColor = OxyColors.Black,
                Background = OxyColors.Transparent,
                Stroke = OxyColors.Transparent,
                FontSize = 18,
                FontWeight = 700
            };
            _plotModel.Annotations.Add(indexAnnotation);

            // Add an optional annotation above
            if (!string.IsNullOrEmpty(annotation))
            {
                // Measure the width and height of the text
                double fontSize = 12;
                Typeface typeface = new Typeface(new FontFamily("Arial"), FontStyles.Normal, System.Windows.FontWeights.Normal, FontStretches.Normal);
                var formattedText = new FormattedText(annotation,
                    System.Globalization.CultureInfo.CurrentUICulture,
                    FlowDirection.LeftToRight,
                    typeface,
                    fontSize,
                    Brushes.Black,
                    1);
                double textHeight = formattedText.Height;

                double padding = 5; // Adjust the padding value as needed

                double xPos = target.X; // X-coordinate of the point

                double yPos = target.Y; // Y-coordinate of the point

                double circleDiameter = target.RedDiameter; // Circle diameter

                double textYPos = yPos + circleDiameter / 2 + 200; // Position the text a bit above the circle

                OxyColor backgroundColour;
                switch (planeAlignmentResultStatus)
                {
                    case AccuracyEvaluationTargetResult.PlaneAlignmentResultStatus.Unknown:
                    case AccuracyEvaluationTargetResult.PlaneAlignmentResultStatus.Pass:
                        backgroundColour = OK_OXY_COLOR;
                        break;
                    case AccuracyEvaluationTargetResult.PlaneAlignmentResultStatus.Warn:
                        backgroundColour = WARNING_OXY_COLOR;
                        break;
                    case AccuracyEvaluationTargetResult.PlaneAlignmentResultStatus.Fail:
                        backgroundColour = ERROR_OXY_COLOR;
                        break;
                    default:
                        backgroundColour = OK_OXY_COLOR;
                        break;
                }

                var annotationalert = new TextAnnotation
                {
                    Text = annotation,
                    TextPosition = new DataPoint(xPos, textYPos + (textHeight + 2 * padding) / 2),
                    TextHorizontalAlignment = OxyPlot.HorizontalAlignment.Center,
                    TextVerticalAlignment = OxyPlot.VerticalAlignment.Middle,
                    TextColor = OxyColors.Black,
                    Background = backgroundColour,
                    Font = "Arial",
                    FontSize = fontSize,
                };
                _plotModel.Annotations.Add(annotationalert);

                _plotModel.InvalidatePlot(true);
            }


        }

        /// <summary>
        /// No result is added, so the same target is repeated. History gets an UNSURE row,
        /// annotations are cleared, the red circle is redrawn and tracking is re-armed before
        /// returning to WAITING_FOR_SHOT.
        /// </summary>
        void UnsureShot()
        {
            AddButtonClickToHistory(AccuracyButtonClicked.UNSURE, currentAccuracyTarget, latestG3lsShot);
            _plotModel.Annotations.Clear();

            RenderUpdatedRedTarget();
            _plotModel.InvalidatePlot(true);
            EnterNormalTracking();
            evaluationState = EvaluationState.WAITING_FOR_SHOT;

            EnterFullScreenIfNotAlready();
        }

        /// <summary>
        /// A camera that has not reported leaves its fields empty. Distances are stored in
        /// hundredths of an inch, next to the raw tick differentials.
        /// </summary>
        private void AddButtonClickToHistory(AccuracyButtonClicked buttonClicked, AccuracyEvaluationTarget currentTarget, G3lsShot shot, string error = "")
        {
            //Cam1
            var cam1Evt = latestCameraEvents[CameraSelection.Camera1];
            var cam1String = $"CAM1, FrameNumber={cam1Evt?.FrameCount}, StartPixel={cam1Evt?.StartPixel}, StopPixel={cam1Evt?.StopPixel}, NumberOfScans={cam1Evt?.ScanCount}";
            //Cam2
            var cam2Evt = latestCameraEvents[CameraSelection.Camera2];
            var cam2String = $"CAM2, FrameNumber={cam2Evt?.FrameCount}, StartPixel={cam2Evt?.StartPixel}, StopPixel={cam2Evt?.StopPixel}, NumberOfScans={cam2Evt?.ScanCount}";
            //Cam3
            var cam3Evt = latestCameraEvents[CameraSelection.Camera3];
            var cam3String = $"CAM3, FrameNumber={cam3Evt?.FrameCount}, StartPixel={cam3Evt?.StartPixel}, StopPixel={cam3Evt?.StopPixel}, NumberOfScans={cam3Evt?.ScanCount}";
            //Cam4
            var cam4Evt = latestCameraEvents[CameraSelection.Camera4];
            var cam4String = $"CAM4, FrameNumber={cam4Evt?.FrameCount}, StartPixel={cam4Evt?.StartPixel}, StopPixel={cam4Evt?.StopPixel}, NumberOfScans={cam4Evt?.ScanCount}";

            // The two alignment-error fields recompute distances from the shot itself,
            // independently of lastP1MisalignmentInches and lastP2MisalignmentInches, so they are
            // filled even when the four-camera check stopped the label.
            var history = new AccuracyEvalHistoryItem()
            {
                ButtonClicked = ButtonClickedEnumToString(buttonClicked),
                TargetX = currentTarget.X,
                TargetY = currentTarget.Y,
                BallPositionX = shot.ScreenPosition.X,
                BallPositionY = shot.ScreenPosition.Y,
                RedDiameter = currentTarget.RedDiameter,
                YellowDiameter = currentTarget.YellowDiameter,
                GreenDiameter = currentTarget.GreenDiameter,
                PlaneAlignmentThresholdWarning = currentTarget.PlaneAlignmentThresholdWarning,
                PlaneAlignmentThresholdError = currentTarget.PlaneAlignmentThresholdError,
                VelocityZ = shot.VelocityVector.Z,
                Plane1DifferentialMs = shot.Plane1Event.PlaneTimeDifferential,
                Plane2DifferentialMs = shot.Plane2Event.PlaneTimeDifferential,
                Plane1AlignmentError100thInches = ConvertPlaneTimeDifferentialAndVelocityToDistance(shot.Plane1Event.PlaneTimeDifferential, shot.VelocityVector.Z),
                Plane2AlignmentError100thInches = ConvertPlaneTimeDifferentialAndVelocityToDistance(shot.Plane2Event.PlaneTimeDifferential, shot.VelocityVector.Z),
                Camera1EventString = cam1String,
                Camera2EventString = cam2String,
                Camera3EventString = cam3String,
                Camera4EventString = cam4String,
                Error = error
            };

            accuracyEvalHistory.Add(history);
        }

        /// <summary>
        /// Labels written to the ButtonClicked history column. OK covers hits on either the green
        /// or the yellow circle.
        /// </summary>
        string ButtonClickedEnumToString(AccuracyButtonClicked buttonClicked)
        {
            switch (buttonClicked)
            {
                case AccuracyButtonClicked.OK:
                    return "Green / Yellow";
                case AccuracyButtonClicked.UNSURE:
                    return "Unsure / No Circle";
                case AccuracyButtonClicked.FAILURE:
                    return "Red";
                case AccuracyButtonClicked.PLANE_ALIGNMENT_FAILURE:
                    return "Plane Alignment Failure";
                default:
                    return "Unknown";
            }
        }

        void OnAccuracyEvaluationComplete(AccuracyEvaluationCompletionStatus status)
        {
            // Call the AccuracyEvaluationComplete event when the evaluation is complete
            AccuracyEvaluationComplete?.Invoke(this, status);
        }
        /// <summary>
        /// Records a Red verdict, which makes the final result TEST_FAILED, then moves to the next
        /// target or ends the run.
        /// </summary>
        void ShotFailed()
        {
            AddButtonClickToHistory(AccuracyButtonClicked.FAILURE, currentAccuracyTarget, latestG3lsShot);
            AddResultToResultsList(AccuracyEvaluationTargetResult.ButtonPressResultStatus.Red);
            ProgressAccuracyEvaluation();
        }

        /// <summary>
        /// Fabricates a shot exactly on the current target at 50 mph, inside the default speed
        /// limits of 6 and 60. Misalignment in hundredths is drawn per option: "Ok" from [0,
        /// smaller threshold), "Warning" from [smaller, larger), and "Error" from [error threshold,
        /// error threshold + 500), with upper bounds exclusive as in Random.Next.
        /// </summary>
        void SimulateShot()
        {
            var rand = new Random();
            double velocityZ = 50.0;
            double alignmentErrorInchesP1 = 0.0;
            double alignmentErrorInchesP2 = 0.0;
            var middleWarning = (int)Math.Max(currentAccuracyTarget.PlaneAlignmentThresholdWarning, currentAccuracyTarget.PlaneAlignmentThresholdError);
            var middleError = (int)Math.Min(currentAccuracyTarget.PlaneAlignmentThresholdWarning, currentAccuracyTarget.PlaneAlignmentThresholdError);
            var maxError = (int)currentAccuracyTarget.PlaneAlignmentThresholdError + 500;
            switch (SelectedPlaneAlignmentTestOption)
            {
                case "Ok":
                    alignmentErrorInchesP1 = rand.Next(0, middleError);
                    alignmentErrorInchesP2 = rand.Next(0, middleError);
                    break;

                case "Warning":
                    alignmentErrorInchesP1 = rand.Next(middleError, middleWarning);
                    alignmentErrorInchesP2 = rand.Next(middleError, middleWarning);
                    break;

                case "Error":
                    alignmentErrorInchesP1 = rand.Next((int)currentAccuracyTarget.PlaneAlignmentThresholdError, maxError);
                    alignmentErrorInchesP2 = rand.Next((int)currentAccuracyTarget.PlaneAlignmentThresholdError, maxError);
                    break;
            }

            // The tick differentials go into the plane events and into the FirstActiveFrame gap of
            // the second camera in each pair. The four fake camera events pass through the real
            // handler, so latestCameraEvents is complete when the alignment label is drawn. For
            // example, 300 hundredths becomes 8 ticks and reads back as 281.6.
            int timeDifferentialP1 = ConvertDistanceAndVelocityToPlaneTimeDifferentialTicks(alignmentErrorInchesP1, velocityZ);
            int timeDifferentialP2 = ConvertDistanceAndVelocityToPlaneTimeDifferentialTicks(alignmentErrorInchesP2, velocityZ);

            //Camera 1,2
            HandleCameraEventReceived(null, new G3LS_Plugin.CameraEventArgs(new CameraEvent() { CameraSelection = CameraSelection.Camera1, FrameCount = 1234, StartPixel = 10, StopPixel = 15, ScanCount = 2, FirstActiveFrame = 1000 }));
            HandleCameraEventReceived(null, new G3LS_Plugin.CameraEventArgs(new CameraEvent() { CameraSelection = CameraSelection.Camera2, FrameCount = 1236, StartPixel = 20, StopPixel = 25, ScanCount = 3, FirstActiveFrame = 1000 + timeDifferentialP1 }));
            //Camera 3,4
            HandleCameraEventReceived(null, new G3LS_Plugin.CameraEventArgs(new CameraEvent() { CameraSelection = CameraSelection.Camera3, FrameCount = 1334, StartPixel = 30, StopPixel = 35, ScanCount = 4, FirstActiveFrame = 2000 }));
            HandleCameraEventReceived(null, new G3LS_Plugin.CameraEventArgs(new CameraEvent() { CameraSelection = CameraSelection.Camera4, FrameCount = 1336, StartPixel = 40, StopPixel = 45, ScanCount = 6, FirstActiveFrame = 2000 + timeDifferentialP2 }));

            var shot = new G3lsShot()
            {
                ScreenPosition = new Point3d
                {
                    X = currentAccuracyTarget.X,
                    Y = currentAccuracyTarget.Y,
                    Z = 0,
                },
                Plane1Event = new PlaneEvent()
                {
                    XLocation = currentAccuracyTarget.X,
                    YLocation = currentAccuracyTarget.Y,
                    ZLocation = 0,
                    PlaneTimeDifferential = timeDifferentialP1,
                },
                Plane2Event = new PlaneEvent()
                {
                    XLocation = currentAccuracyTarget.X,
                    YLocation = currentAccuracyTarget.Y,
                    ZLocation = 0,
                    PlaneTimeDifferential = timeDifferentialP2,
                },
                VelocityVector = new Point3d
                {
                    X = 0,
                    Y = 0,
                    Z = velocityZ,
                }

            };

            // Goes through HandleShotReceived, so during evaluation it acts only in
            // WAITING_FOR_SHOT, and in advanced mode it is logged, plotted and may re-arm tracking
            // like a real shot.
            HandleShotReceived(null, new G3LS_Plugin.G3lsShotEventArgs(shot));
        }

        /// <summary>
        /// Opens the folder that holds the targets CSV in the shell, not the file itself. If the
        /// folder is missing, a warning names the expected file path.
        /// </summary>
        void OpenTargetsFile()
        {
            // Check if the folder exists and open it
            if (Directory.Exists(ACCURACY_EALUATION_FOLDER_PATH))
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo()
                {
                    FileName = ACCURACY_EALUATION_FOLDER_PATH,
                    UseShellExecute = true,
                    Verb = "open"
                });
            }
            else
            {
                MessageBox.Show("Accuracy Evaluation file not found at " + ACCURACY_EVALUATION_FILE_PATH, "No Accuracy Eval File Found", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }
}
