/*
 * Drives a screen that checks live camera line profiles against a stored reference profile, then
 * records a pass or fail result for one serial number. Raw frames come either from the hub's
 * raw-data event (only while Looping) or from a direct gRPC fetch. ParseRawG3lsData copies them
 * onto OxyPlot series on the UI thread, and CompareProfiles judges camera 1 through
 * G3LSProfileCompare. The runtime mode selects the reference file, folders, serial-number pattern,
 * comparer header and DynamoDB table, and setting it reloads the reference. A run goes: serial
 * prompt, confirm (one fetch, then looping), then submit success or failure, which stops looping,
 * writes local artifacts, uploads them to S3 and DynamoDB, and clears the serial. GotPCBInfo gates
 * both comparison and plot visibility, and AppIsReady needs both a gRPC connection and a loaded
 * reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Media;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Amazon.DynamoDBv2.Model;
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Modules.ReferenceCompare;
using OxyPlot;
using Torbenia.LineScan.LineView.Core.Services;
using Torbenia.G3Ls;
using static Torbenia.LineScan.LineView.Core.G3lsHubGrpcClientService;
using Google.Protobuf.WellKnownTypes;
using G3LS_Plugin;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Annotations;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Torbenia.LineScan.LineView.Core.Events;
using Google.Protobuf;
using System.Windows.Threading;
using System.Windows.Media.Media3D;

namespace Torbenia.LineScan.LineView.Modules.ReferenceCompare
{
	// The "ErrorsChanged" event, along with the "GetErrors" method and the "HasErrors" property are what is required to support WPF validation
	// By inheriting from the "INotifyDataErrorInfo" interface, you automatically need to define the "ErrorsChanged" event and the "HasErrors" property
	public class ReferenceCompareViewModel : BindableBase, INotifyDataErrorInfo
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IG3lsHubGrpcClients _grpcService;
        private readonly AwsService _awsService;
        /// <summary>
        /// Upper bound of the pixel axis; ReadRefFile also reads at most indexes 0 to 1500, so at
        /// most 1501 data lines of a reference file are used.
        /// </summary>
        private const int PLOT_PIXEL_MAX = 1500;
        /// <summary>
        /// Created in the constructor over the report service and event aggregator; used only when
        /// a result is submitted, to start, fill and stop one report.
        /// </summary>
        private VexosReportGenerator _vexosReportGenerator;
        private G3lsReportService _g3lsReportService;

        /// <summary>
        /// Shared by the serial prompt and the results dialog: each of their setters copies its own
        /// value here, so this flag follows whichever was set last.
        /// </summary>
        private bool _isPromptOpen;
        private bool _isScanSerialNumberVisible;
        private bool _isResultsVisible;


		/// <summary>
		/// Command backing fields stay null until the matching property is first read, which then
		/// creates and caches the DelegateCommand.
		/// </summary>
		private DelegateCommand? _shift_up;
        private DelegateCommand? _shift_down;
        private DelegateCommand? _save_ref_file;
        private DelegateCommand? _submit_results_success;
        private DelegateCommand? _submit_results_failure;
        private DelegateCommand? _query_and_save_ref;
        private DelegateCommand? _read_ref_file;
        private DelegateCommand? _getRawData;
        private DelegateCommand? _loop_control;
        private DelegateCommand? _start_reference_compare;
        private DelegateCommand? confirm_serialnumber_prompt;
        private DelegateCommand? cancel_serialnumber_prompt;
        private DelegateCommand? command_close_results_dialog;

        /// <summary>
        /// Starts as UNDEFINED (the enum's first value) until the constructor assigns a real mode
        /// through the property setter.
        /// </summary>
        private ReferenceCompareRuntimeType _referenceCompareRuntimeMode;

        /// <summary>
        /// Order matters here: the plot series must exist before the mode is assigned, because the
        /// mode setter reads the reference file and refreshes the plot, and both touch Cam1Line and
        /// the reference series.
        /// </summary>
        public ReferenceCompareViewModel(IEventAggregator ea, IG3lsHubGrpcClients grpcService, G3lsReportService g3LsReportService, AwsService awsService)
        {
            _eventAggregator = ea;
            _grpcService = grpcService;
            _awsService = awsService;
            _g3lsReportService = g3LsReportService;

            _eventAggregator.GetEvent<TestCompletedEvent>().Subscribe(data => { });

            // On every reconnect the cameras are switched back to line tracking mode. The operator
            // field loses its "......" placeholder, which is then validated so the error shows at
            // once.
            _eventAggregator.GetEvent<GrpcConnectionChangedEvent>().Subscribe(connected =>
            {
                GRPCConnected = connected;
                if (connected)
                {
                    SetCamerasLineMode();
                    if (OperatorNameIDTextBoxValue == "......")
                    {
                        OperatorNameIDTextBoxValue = "";
                        ValidateOperatorNameId(OperatorNameIDTextBoxValue);
                    }
                }
            });

            _eventAggregator.GetEvent<AwsConnectionChangedEvent>().Subscribe(connected =>
            {
                AwsConnected = connected;
            });

            // Frames are only processed while continuous scanning is on. Any exception from
            // parsing, comparing or plotting is swallowed, so one bad frame does not reach the
            // event publisher.
            _eventAggregator.GetEvent<G3lsRawDataEvent>().Subscribe(g3lsRawData =>
            {
                if (Looping && g3lsRawData != null)
                {
                    try
                    {
                        ParseRawG3lsData(g3lsRawData);
                    }
                    catch
                    {
                    }
                }
            });

            // Built before the mode switch below, for the ordering reason given on the
            // constructor.
            _plotModel = new PlotModel();
            InitializePlotModel();
            _vexosReportGenerator = new VexosReportGenerator(_g3lsReportService, _eventAggregator);

            // Seeds both connection flags from the services' current state, since the change
            // events above only report later transitions.
            GRPCConnected = grpcService.Connected;
            AwsConnected = awsService.Authenticated;
            if (GRPCConnected)
            {
                SetCamerasLineMode();
            }
            // A frozen brush can be read from threads other than the one that created it. This
            // matters because the pass/fail brush may be bound while comparisons run off the UI
            // thread.
            _lensAlignmentPassFailColor.Freeze();

            // ENGINEERING runs as lens alignment but also shows the mode toggle and debug
            // controls. CAMERA_ASSEMBLY hides the offset controls, and any other operating mode
            // stops construction with an exception.
            switch (Settings.LineViewMode)
            {
                case UserSettingsService.LineViewOperatingModes.LENS_ALIGNMENT:
                    ReferenceCompareRuntimeMode = ReferenceCompareRuntimeType.LENS_ALIGNMENT;
                    ResultsLabelText = "Lens Alignment Results Submitted";
                    break;
                case UserSettingsService.LineViewOperatingModes.CAMERA_ASSEMBLY:
                    ReferenceCompareRuntimeMode = ReferenceCompareRuntimeType.CAMERA_ASSEMBLY;
                    ResultsLabelText = "Camera Assembly Results Submitted";
                    ShowOffsetLevelControls = false;
                    break;
                case UserSettingsService.LineViewOperatingModes.ENGINEERING:
                    ReferenceCompareRuntimeMode = ReferenceCompareRuntimeType.LENS_ALIGNMENT;
                    ResultsLabelText = "Lens Alignment Results Submitted";
                    ReferenceModeRuntimeToggleVisibility = Visibility.Visible;
                    ShowDebugControls = true;
                    break;
                default:
                    throw new Exception("Reference Compare in UNKNOWN state");
            }

            // The initial value "......" has no letter, so this records the operator-name error
            // and the field shows invalid before anything is typed.
            ValidateOperatorNameId(OperatorNameIDTextBoxValue);

            // Both version strings end up in the result log and in the DynamoDB item written by
            // SubmitResults.
            G3lsManagedDllVersion = Assembly.GetAssembly(typeof(G3LS_Plugin.CameraEventArgs)).GetName().Version.ToString();
            LineViewVersion = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).FileVersion;
        }


        //This code enables Validation --->>> Complete Block ///////////////////////////////////////////////////////////////////////////////////////////////////////

		// A dictionary of Key and List of Errors which will be updated one by one by the "Validate*" methods below
		private readonly Dictionary<string, ICollection<string>> _validationErrors = new Dictionary<string, ICollection<string>>();

		/// <summary>
		/// Part of INotifyDataErrorInfo; raised each time a property's error list in
		/// _validationErrors is added or removed.
		/// </summary>
		public event EventHandler<DataErrorsChangedEventArgs>? ErrorsChanged;

		// This is just a RaisErrorsChanged method that can be shared by the below validation methods
		private void RaiseErrorsChanged(string propertyName)
    {
			// Does nothing when no view has subscribed yet.
			if (ErrorsChanged != null)
				ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Returns null both for an empty property name and for a property with no recorded errors;
		/// otherwise it returns the stored list for that key.
		/// </summary>
		public IEnumerable GetErrors(string propertyName)
		{
			if (string.IsNullOrEmpty(propertyName) || !_validationErrors.ContainsKey(propertyName))
			{
				return null;
			}

			return _validationErrors[propertyName];
		}

		/// <summary>
		/// True while any key remains in the dictionary; valid input removes its key, so it becomes
		/// false once both fields pass.
		/// </summary>
		public bool HasErrors => _validationErrors.Count > 0;

		public bool IsPromptOpen
        {
            get => _isPromptOpen;
			set => SetProperty(ref _isPromptOpen, value);

        }
        /// <summary>
        /// Opening or closing the serial prompt also drives the shared IsPromptOpen flag.
        /// </summary>
        public bool IsScanSerialNumberVisible
        {
            get => _isScanSerialNumberVisible;
			set
            {
                SetProperty(ref _isScanSerialNumberVisible, value);
                IsPromptOpen = value;
			}

        }
        private string _resultsLabelText = "";
        public string ResultsLabelText
        {
            get => _resultsLabelText;
			set => SetProperty(ref _resultsLabelText, value);
        }
        /// <summary>
        /// Set true by SubmitResults once the local and AWS steps have run; CloseResultsDialog
        /// clears it, which also clears IsPromptOpen.
        /// </summary>
        public bool IsResultsVisible
        {
            get => _isResultsVisible;
			set
            {
                SetProperty(ref _isResultsVisible, value);
				IsPromptOpen = value;
			}
        }


		public DelegateCommand ShiftProfileUpCommand
		{
			get
			{
				return _shift_up ?? (_shift_up = new DelegateCommand(ShiftProfileUp));
			}
		}

		public DelegateCommand ShiftProfileDnCommand
		{
			get
			{
				return _shift_down ?? (_shift_down = new DelegateCommand(ShiftProfileDown));
			}
		}

		public DelegateCommand SaveRefCommand
		{
			get
			{
				return _save_ref_file ?? (_save_ref_file = new DelegateCommand(SaveReferenceLines));
			}
		}
		public DelegateCommand SubmitResultsSuccessCommand
		{
			get
			{
				return _submit_results_success ?? (_submit_results_success = new DelegateCommand(SubmitSuccess));
			}
		}
		public DelegateCommand SubmitResultsFailureCommand
		{
			get
			{
				return _submit_results_failure ?? (_submit_results_failure = new DelegateCommand(SubmitFailure));
			}
		}

		public DelegateCommand QueryAndSaveRefCommand
        {
            get
            {
                return _query_and_save_ref ?? (_query_and_save_ref = new DelegateCommand(QueryAndSaveReferenceLines));
            }
        }

        public DelegateCommand ReadRefFileCommand
        {
            get
            {
                return _read_ref_file ?? (_read_ref_file = new DelegateCommand(ReadRefFile));
            }
        }

        public DelegateCommand GetRawDataCommand
        {
            get
            {
                return _getRawData ?? (_getRawData = new DelegateCommand(GetRawData));
            }
        }

        public DelegateCommand LoopControlCommand
        {
            get
            {
                return _loop_control ?? (_loop_control = new DelegateCommand(ToggleLoop));
            }
        }

        public DelegateCommand StartReferenceCompareCommand
        {
            get
            {
                return _start_reference_compare ?? (_start_reference_compare = new DelegateCommand(StartReferenceCompare));
            }
        }

        public DelegateCommand ConfirmSerialNumberPromptCommnad
        {
            get
            {
                return confirm_serialnumber_prompt ?? (confirm_serialnumber_prompt = new DelegateCommand(ConfirmSerialNumberPrompt));
            }

        }

        public DelegateCommand CancelSerialNumberPromptCommnad
        {
            get
            {
                return cancel_serialnumber_prompt ?? (cancel_serialnumber_prompt = new DelegateCommand(CancelSerialNumberPrompt));
            }

        }

        public DelegateCommand CommandCloseResultsDialog
        {
            get
            {
                return command_close_results_dialog ?? (command_close_results_dialog = new DelegateCommand(CloseResultsDialog));
            }

        }


        // OxyPlot items
        public PlotModel _plotModel { get; private set; }
        /// <summary>
        /// Its mouse bindings are set at the end of InitializePlotModel.
        /// </summary>
        public PlotController _plotController { get; private set; }
        /// <summary>
        /// Live profiles, one point per pixel with the raw byte as Y; ParseRawG3lsData rewrites
        /// them on the UI thread.
        /// </summary>
        public LineSeries Cam1Line { get; private set; }
        public LineSeries Cam2Line { get; private set; }
        public LineSeries Cam3Line { get; private set; }
        public LineSeries Cam4Line { get; private set; }
        /// <summary>
        /// Reference profiles filled from a reference file or copied from the live lines by
        /// SaveReferenceLines.
        /// </summary>
        public LineSeries Cam1RefLine { get; private set; }
        public LineSeries Cam2RefLine { get; private set; }
        public LineSeries Cam3RefLine { get; private set; }
        public LineSeries Cam4RefLine { get; private set; }

        /// <summary>
        /// Peak markers for camera 1, rebuilt by TransferPeaksToPlot after each comparison.
        /// </summary>
        public LineSeries Cam1Peaks { get; private set; }
        public LineSeries Cam1RefPeaks { get; private set; }

        public string G3lsManagedDllVersion { get; private set; }
        public string LineViewVersion { get; private set; }

        /// <summary>
        /// UNDEFINED is the first and lowest value; the dropdown skips it, and every mode switch in
        /// this class throws on it.
        /// </summary>
        public enum ReferenceCompareRuntimeType
        {
            [Description("Undefined")]
            UNDEFINED,
			[Description("Lens Alignment")]
			LENS_ALIGNMENT,
            [Description("Full Camera Assembly")]
            CAMERA_ASSEMBLY
        }

		/// <summary>
		/// Setting a mode picks the comparer's section header and the results label. It then
		/// reloads the default reference file without a dialog and only afterwards initializes
		/// G3LSProfileCompare with that header.
		/// </summary>
		public ReferenceCompareRuntimeType ReferenceCompareRuntimeMode
        {
			get => _referenceCompareRuntimeMode;
			set
			{
				SetProperty(ref _referenceCompareRuntimeMode, value);
				string G3LS_PROFILE_COMPARE_SECTION_HEADER = "UNKNOWN";

				switch (value)
				{
					case ReferenceCompareRuntimeType.LENS_ALIGNMENT:
						G3LS_PROFILE_COMPARE_SECTION_HEADER = G3LSProfileCompare.LENS_ALIGNMENT_HEADER_STRING;
						ResultsLabelText = "Lens Alignment Results Submitted";
						break;
					case ReferenceCompareRuntimeType.CAMERA_ASSEMBLY:
						G3LS_PROFILE_COMPARE_SECTION_HEADER = G3LSProfileCompare.FULL_CAMERA_ASSEMBLY_HEADER_STRING;
						ResultsLabelText = "Camera Assembly Results Submitted";
						break;
					case ReferenceCompareRuntimeType.UNDEFINED:
					default:
						// The value is already stored by SetProperty when this throws, because the
						// switch runs after it.
						throw new Exception("Reference Compare in UNKNOWN state");
				}

				// This flag makes ReadRefFile load the fixed per-mode file instead of showing an
				// open dialog; it is reset right after.
				ControlIsInitializing = true;
				ReadRefFile();
				ControlIsInitializing = false;

				G3LSProfileCompare.Initialize(G3LS_PROFILE_COMPARE_SECTION_HEADER);
            }
        }

		/// <summary>
		/// Enum.GetValues returns values in ascending order, so Skip(1) drops UNDEFINED and leaves
		/// LENS_ALIGNMENT and CAMERA_ASSEMBLY.
		/// </summary>
		public IEnumerable<ReferenceCompareRuntimeType> DropdownReferenceCompareRuntimeTypes
		{
			get { return System.Enum.GetValues(typeof(ReferenceCompareRuntimeType)).Cast<ReferenceCompareRuntimeType>().Skip(1).ToArray(); }
		}


		/// <summary>
		/// Hidden by default; only the ENGINEERING operating mode makes the mode toggle visible.
		/// </summary>
		private Visibility _referenceModeRuntimeToggleVisible = Visibility.Hidden;
		public Visibility ReferenceModeRuntimeToggleVisibility
        {
			get => _referenceModeRuntimeToggleVisible;
			set => SetProperty(ref _referenceModeRuntimeToggleVisible, value);
		}

        public int ButtonID { get; set; }

        private bool _looping;
        /// <summary>
        /// Each assignment, even one that repeats the current value, republishes the looping
        /// request for this module. It also flips NotLooping and the button text.
        /// </summary>
        public bool Looping
        {
            get => _looping;
            set
            {
                SetProperty(ref _looping, value);
                NotLooping = !value;
                LoopStateString = value ? "Continuous Scan - STOP" : "Continuous Scan - START";
                // The tuple tags the request with this module and carries the new looping state.
                _eventAggregator.GetEvent<ModuleLoopingRequestEvent>().Publish(new Tuple<ModuleRequestToLoop, bool>(ModuleRequestToLoop.MODULE_REFERENCE_COMPARE, value));
            }
        }

        private bool _not_looping = true;
        public bool NotLooping
        {
            get => _not_looping;
            set => SetProperty(ref _not_looping, value);
        }

        private string _looping_state_string = "Continuous Scan - START";
        public string LoopStateString
        {
            get => _looping_state_string;
            set => SetProperty(ref _looping_state_string, value);
        }

        /// <summary>
        /// Camera 1 starts checked; RefreshPlot never shows any camera 1 series while this is
        /// false.
        /// </summary>
        private bool _camera_1_checked = true;
        public bool Camera1Checked
        {
            get => _camera_1_checked;
            set
            {
                // When live points exist the plot is not refreshed here, so visibility changes
                // only at the next RefreshPlot.
                SetProperty(ref _camera_1_checked, value);
                // Add a refresh if need be
                if (Cam1Line.Points.Count == 0)
                    RefreshPlot(false);
            }
        }

        private bool _grpcConnected;
        /// <summary>
        /// Recomputes AppIsReady. For example, connected with no reference loaded gives false, and
        /// it becomes true only once ReferenceFileLoaded also turns true.
        /// </summary>
        public bool GRPCConnected
        {
            get => _grpcConnected;
            set
            {
                SetProperty(ref _grpcConnected, value);
                AppIsReady = _grpcConnected && ReferenceFileLoaded;
            }
        }


		private bool _awsConnected;
		/// <summary>
		/// AwsNotConnected is derived, so its change is raised by hand.
		/// </summary>
		public bool AwsConnected
        {
			get => _awsConnected;

			set
            {
                SetProperty(ref _awsConnected, value);

				RaisePropertyChanged("AwsNotConnected");
			}

        }

		public bool AwsNotConnected => !_awsConnected;

		private bool _showReferences = false;

        /// <summary>
        /// The three display toggles redraw with RefreshPlot(false), which changes only which
        /// series are visible without recomputing data.
        /// </summary>
        public bool ShowReferences
        {
            get => _showReferences;
			set
            {
                SetProperty(ref _showReferences, value);
				RefreshPlot(false);
			}

        }

        private bool _showLinePeaks = false;

        public bool ShowLinePeaks
        {
            get => _showLinePeaks;
			set
            {
                SetProperty(ref _showLinePeaks, value);
				RefreshPlot(false);
			}
        }

        private bool _showRefPeaks = false;

        public bool ShowRefPeaks
        {
            get => _showRefPeaks;
			set
            {
                SetProperty(ref _showRefPeaks, value);
				RefreshPlot(false);
			}
        }
        private bool _referenceFileLoaded;
        private bool _appIsReady;
        /// <summary>
        /// True only when gRPC is connected and a reference file is loaded; the GRPCConnected and
        /// ReferenceFileLoaded setters both recompute it.
        /// </summary>
        public bool AppIsReady
        {
            get => _appIsReady;
            set => SetProperty(ref _appIsReady, value);
        }

        /// <summary>
        /// Set by ReadRefFile and SaveReferenceLines; every assignment recomputes AppIsReady.
        /// </summary>
        private bool ReferenceFileLoaded
        {
            get => _referenceFileLoaded;
            set
            {
                SetProperty(ref _referenceFileLoaded, value);
                AppIsReady = _referenceFileLoaded & GRPCConnected;
            }
        }

        private bool _lens_align_passed = false;
        /// <summary>
        /// Copied from the comparer's camera 1 result each time CompareProfiles runs a comparison.
        /// </summary>
        public bool LensAlignPassed
        {
            get => _lens_align_passed;
            set => SetProperty(ref _lens_align_passed, value);
        }
        private string _signal_debug_msg;

        public string SignalDebugMSG
        {
            get => _signal_debug_msg;
            set => SetProperty(ref _signal_debug_msg, value);
        }

        private string _peaks_debug_msg;

        public string PeaksDebugMSG
        {
            get => _peaks_debug_msg;
            set => SetProperty(ref _peaks_debug_msg, value);
        }


        /// <summary>
        /// Per-mode subfolder and default reference file names, used by SaveReferenceLines and
        /// ReadRefFile under the common application data folder.
        /// </summary>
        private string LENS_ALIGNMENT_FOLDER_NAME = "Lens Alignment";
        private string LENS_ALIGNMENT_REF_FILE_NAME = "LENS_ALIGNMENT_REF.cld";
        private string CAMERA_ASSEMBLY_FOLDER_NAME = "Camera Assembly";
        private string CAMERA_ASSEMBLY_REF_FILE_NAME = "CAMERA_ASSEMBLY_REF.cld";

		private bool LoadReferenceFile { get; set; }

		/// <summary>
		/// Gray means no judgement yet; CompareProfiles replaces it with frozen green, red or gray
		/// brushes.
		/// </summary>
		private Brush _lensAlignmentPassFailColor = new SolidColorBrush(Colors.Gray);
		public Brush LensAlignmentPassFailColor
		{
			get
			{
				return _lensAlignmentPassFailColor;
			}
			set
			{
				SetProperty(ref _lensAlignmentPassFailColor, value);
			}
		}

		private string _lens_align_message = "PASS/FAIL";
		public string LensAlignmentMessage
		{
			get
			{
				return _lens_align_message;
			}
			set
			{
				SetProperty(ref _lens_align_message, value);
			}
		}

        
		/// <summary>
		/// Only true while the mode setter calls ReadRefFile.
		/// </summary>
		public bool ControlIsInitializing { get; set; }

		private bool _gotUserName;
        public bool GotUserName
        {
            get => _gotUserName;
            set
            {
                SetProperty(ref _gotUserName, value);
            }
        }
        private string _operatorNameIDTextBoxValue = "......";
        /// <summary>
        /// A name change re-validates the name and then recomputes GotPCBInfo, so fixing the name
        /// alone can enable a serial that is already valid.
        /// </summary>
        public string OperatorNameIDTextBoxValue
        {
            get => _operatorNameIDTextBoxValue;
            set
            {
                SetProperty(ref _operatorNameIDTextBoxValue, value);
                GotUserName = ValidateOperatorNameId(value);
                GotPCBInfo = ValidateSerialNumber(PCBSerialNumberTextBoxValue) & GotUserName;
            }
        }

		private bool _gotPCBInfo;
		/// <summary>
		/// True only when both the serial and the operator name pass validation. It gates
		/// comparisons in CompareProfiles and every series in RefreshPlot, and submitting forces it
		/// false.
		/// </summary>
		public bool GotPCBInfo
        {
			get => _gotPCBInfo;
			set
            {
                SetProperty(ref _gotPCBInfo, value);
            }
		}
		private string _pcbSerialNumberTextBoxValue = "";
		/// <summary>
		/// A serial change recomputes GotPCBInfo using the last name result, so an empty serial
		/// (for example after cancel or submit) makes it false.
		/// </summary>
		public string PCBSerialNumberTextBoxValue
        {
            get
            {
                return _pcbSerialNumberTextBoxValue;
            }
            set
            {
                SetProperty(ref _pcbSerialNumberTextBoxValue, value);
                GotPCBInfo = ValidateSerialNumber(value) & GotUserName;
			}
        }
        private string _confirmedSerialNumberTextBoxValue = "";

        /// <summary>
        /// Snapshot of the serial taken when the prompt is confirmed. The result files, S3 folder,
        /// DynamoDB item and report all use it, so it must stay set until SubmitResults finishes
        /// saving.
        /// </summary>
        public string ConfirmedSerialNumberTextBoxValue
        {
            get => _confirmedSerialNumberTextBoxValue;
            set
            {
                SetProperty(ref _confirmedSerialNumberTextBoxValue, value);
            }
        }

        private bool _localSaveSuccess;
        /// <summary>
        /// LocalSaveFail and AwsSaveFail are derived, so their changes are raised by hand.
        /// </summary>
        public bool LocalSaveSuccess
        {
            get => _localSaveSuccess;
            set
            {
				SetProperty(ref _localSaveSuccess, value);
				RaisePropertyChanged("LocalSaveFail");
			}
        }
		public bool LocalSaveFail => !_localSaveSuccess;

		private bool _awsSaveSuccess;
		public bool AwsSaveSuccess
		{
            get => _awsSaveSuccess;

			set
			{
                SetProperty(ref _awsSaveSuccess, value);

				RaisePropertyChanged("AwsSaveFail");
			}

		}

		public bool AwsSaveFail => !_awsSaveSuccess;

        private bool _showDebugControls;
        public bool ShowDebugControls
        {
            get => _showDebugControls;
            set
            {
                SetProperty(ref _showDebugControls, value);
			}
        }

        /// <summary>
        /// Set false only for the camera assembly operating mode.
        /// </summary>
        private bool _showOffsetLevelControls = true;

		public bool ShowOffsetLevelControls
        {
            get => _showOffsetLevelControls;
            set
            {
                SetProperty(ref _showOffsetLevelControls, value);
            }
        }

        //field to count the number of profiles loaded to throttle UI updates
        private int _guiRefreshRate;

        /* ------------------------------------------------------------------ */
        /* Here is where the validation functions begin                       */

        private bool ValidateSerialNumber(string serialNumber)
		{
			// 1) Clear existing errors for this property/field
			_validationErrors.Remove("PCBSerialNumberTextBoxValue");

			// 2) Raise the error change for this property as ErrorChanged Event in the View with the related binding
			//     WPF View watches for this event to be executed so that it can then call the GetErrors method
			RaiseErrorsChanged("PCBSerialNumberTextBoxValue");

			// 3) Perform the required validation with Regex and generate errors as needed
			string lens_alignment_serialnumber_reg_ex = @"^[a-zA-Z]{6}\d{17}$";
            // Lens alignment needs 6 letters followed by 17 digits, so 23 characters. For example
            // "abcdef12345678901234567" passes. Camera assembly needs exactly 12 digits:
            // "123456789012" passes and "12345678901" fails.
            string camera_assembly_serialnumber_reg_ex = @"^\d{12}$";
            bool isValid;
            // The pattern follows the current runtime mode, so the same text can be valid in one
            // mode and invalid in the other.
            bool isLensAlignmentRuntime = ReferenceCompareRuntimeMode == ReferenceCompareRuntimeType.LENS_ALIGNMENT ? true : false;

            // A null serial makes Regex.IsMatch throw, and the catch turns that into an invalid
            // result.
            try
			{
				// Bypass SN check for development
				if (Settings.IsDevelopment && serialNumber.Equals("test", StringComparison.OrdinalIgnoreCase))
				{
					isValid = true;
				}
				else if (isLensAlignmentRuntime)
				{/// Lens Alignment Serial Number Validation
					isValid = Regex.IsMatch(serialNumber, lens_alignment_serialnumber_reg_ex, RegexOptions.IgnoreCase);
				}
				else
				{/// All other Serial Number Validation
					isValid = Regex.IsMatch(serialNumber, camera_assembly_serialnumber_reg_ex, RegexOptions.IgnoreCase);
				}
			}
			catch (Exception ex)
			{
				isValid = false;
			}

			// The error text depends on the mode and is stored under the bound property's name so
			// the view shows it on that text box.
			if (isValid == false)
			{
				ICollection<string> errors = new List<string>();
				if (isLensAlignmentRuntime)
				{
					errors.Add("Sensor PCBA serial number must be\nformatted as SENSORRRRRRRWWYYXXXNNNN.");
				}
				else
				{
					errors.Add("Camera assembly serial number\nmust be 12 digits long.");
				}


				_validationErrors["PCBSerialNumberTextBoxValue"] = errors;
				RaiseErrorsChanged("PCBSerialNumberTextBoxValue");
			}
			else
			{
				if (_validationErrors.ContainsKey("PCBSerialNumberTextBoxValue"))
				{
					_validationErrors.Remove("PCBSerialNumberTextBoxValue");
					RaiseErrorsChanged("PCBSerialNumberTextBoxValue");
				}
			}

			return isValid;
		}

		/// <summary>
		/// Requires at least one ASCII letter anywhere and a length of 5 or more. For example
		/// "ab12" fails on length, "12345" fails for want of a letter, and "jdoe1" passes.
		/// </summary>
		private bool ValidateOperatorNameId(string opreatorNameId)
		{
			// 3) Perform the required validation with Regex and generate errors as needed
			string nameLetterPattern = "[a-zA-Z]"; // anything with at least one character
			bool isValid;

			try
			{
				isValid = Regex.IsMatch(opreatorNameId, nameLetterPattern, RegexOptions.IgnoreCase);
				// The length check runs after the letter check and overrides it, so one message
				// covers both rules.
				if (opreatorNameId.Length <= 4)
					isValid = false;
			}
			catch (Exception ex)
			{
				isValid = false;
			}

			if (isValid == false)
			{
				ICollection<string> errors = new List<string>();
				errors.Add("Name must be at least 5 characters");


				_validationErrors["OperatorNameIDTextBoxValue"] = errors;
				RaiseErrorsChanged("OperatorNameIDTextBoxValue");
			}
			else
			{
				if (_validationErrors.ContainsKey("OperatorNameIDTextBoxValue"))
				{
					_validationErrors.Remove("OperatorNameIDTextBoxValue");
					RaiseErrorsChanged("OperatorNameIDTextBoxValue");
				}
			}

			return isValid;

		}

		//This code enables Validation --->>> Complete Block ///////////////////////////////////////////////////////////////////////////////////////////////////////

		private void GetRawData()
        {
            // Does nothing when disconnected. Otherwise it makes a blocking gRPC call for one
            // frame and parses it straight away, comparison and redraw included.
            if (GRPCConnected)
            {
                G3lsRawData g3lsRawData = _grpcService.HubInterface.GetG3lsRawData(new Empty());
                ParseRawG3lsData(g3lsRawData);
            }
        }

        /// <summary>
        /// Sends a fixed RGB test command to the hub; it is used when a compare starts and again
        /// when the serial is confirmed.
        /// </summary>
        private void TurnOffLightPipeLeds()
        {
            var sendRgbTestCommandRequest = new SendRgbTestCommandRequest();
            sendRgbTestCommandRequest.Command = "o000";
            _grpcService.HubInterface.SendRgbTestCommand(sendRgbTestCommandRequest);
        }

        private void ToggleLoop()
        {
            Looping = !Looping;
        }

		/// <summary>
		/// Only opens the serial prompt; no data is fetched until the serial is confirmed.
		/// </summary>
		private void StartReferenceCompare()
        {
            IsScanSerialNumberVisible = true;
            TurnOffLightPipeLeds();
        }

        /// <summary>
        /// The serial is copied to the confirmed field before fetching. The first frame is compared
        /// while Looping is still false, so the throttle in CompareProfiles does not skip it;
        /// setting Looping afterwards starts continuous frames.
        /// </summary>
        private void ConfirmSerialNumberPrompt()
        {
            TurnOffLightPipeLeds();
            IsScanSerialNumberVisible = false;
            ConfirmedSerialNumberTextBoxValue = PCBSerialNumberTextBoxValue;
            GetRawData();
            Looping = true;
        }

        /// <summary>
        /// Clearing the serial re-runs validation, and the empty text fails, so GotPCBInfo becomes
        /// false.
        /// </summary>
        private void CancelSerialNumberPrompt()
        {
            IsScanSerialNumberVisible = false;
            PCBSerialNumberTextBoxValue = "";
        }

        private void CloseResultsDialog()
        {
            IsResultsVisible = false;
        }

        /// <summary>
        /// Sends a camera 1 signal offset request through the hub; the up and down methods differ
        /// only in the step value sent.
        /// </summary>
        private void ShiftProfileUp()
        {
            Torbenia.G3Ls.CameraSelection camSelect = Torbenia.G3Ls.CameraSelection.Camera1;
            Torbenia.G3Ls.SetCameraSignalOffsetRequest sendOffsetRequest = new Torbenia.G3Ls.SetCameraSignalOffsetRequest();
            sendOffsetRequest.CameraSelection = camSelect;
            sendOffsetRequest.SignalOffsetSteps = 101;
            _grpcService.HubInterface.SetCameraSignalOffset(sendOffsetRequest);
        }

        private void ShiftProfileDown()
        {
            Torbenia.G3Ls.CameraSelection camSelect = Torbenia.G3Ls.CameraSelection.Camera1;
            Torbenia.G3Ls.SetCameraSignalOffsetRequest sendOffsetRequest = new Torbenia.G3Ls.SetCameraSignalOffsetRequest();
            sendOffsetRequest.CameraSelection = camSelect;
            sendOffsetRequest.SignalOffsetSteps = 1;
            _grpcService.HubInterface.SetCameraSignalOffset(sendOffsetRequest);
        }

        /// <summary>
        /// Requires the four live lines to hold the same number of points and throws otherwise. For
        /// example 1500, 1500, 1499 and 1500 throws, and four empty lines give 0.
        /// </summary>
        private int AllPlotLinesPointCount()
        {
            int count = Cam1Line.Points.Count;
            if (Cam2Line.Points.Count != count || Cam3Line.Points.Count != count || Cam4Line.Points.Count != count)
            {
                throw new Exception("Raw Line points are not equal");
            }
            return count;

        }
        /// <summary>
        /// Same rule for the four reference lines, which the save paths need because they index all
        /// four at each row.
        /// </summary>
        private int AllReferenceLinesPointCoint()
        {
            int count = Cam1RefLine.Points.Count;
            if (Cam2RefLine.Points.Count != count || Cam3RefLine.Points.Count != count || Cam4RefLine.Points.Count != count)
            {
                throw new Exception("Reference Line points are not equal");
            }
            return count;

        }
        /// <summary>
        /// Overwrites the reference with the current live lines and writes them to a file the user
        /// picks. It does nothing while looping, so the lines being saved are not replaced
        /// mid-copy; failures are logged as warnings.
        /// </summary>
        private void SaveReferenceLines()
        {

            if (Looping)
            {
                return;
            }
            StreamWriter sw = null;
            try
            {
                // Counted before the dialog, so unequal live lines throw and log a warning without
                // ever showing it.
                int point_count = AllPlotLinesPointCount();
                string file_full_path;

		        // Generate the Date-Time String
                string dateTimeString = string.Format("{0:yyyyMMdd-HHmmss}", DateTime.Now);
                string pcName = Environment.MachineName ?? "";

                string USR_MODULE_SUBFOLDER;

                switch (ReferenceCompareRuntimeMode)
                {
                    case ReferenceCompareRuntimeType.LENS_ALIGNMENT:
                        USR_MODULE_SUBFOLDER = LENS_ALIGNMENT_FOLDER_NAME;
                        break;
                    case ReferenceCompareRuntimeType.CAMERA_ASSEMBLY:
                        USR_MODULE_SUBFOLDER = CAMERA_ASSEMBLY_FOLDER_NAME;
                        break;
                    default:
                        throw new Exception("Reference Compare in UNKNOWN state");
                }

                // Defaults the dialog to the same per-mode folder that ReadRefFile loads from at
                // startup, so saving there as the default file name makes it the startup
                // reference.
                var initial_folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Brightfield Labs\\G3LS\\" + USR_MODULE_SUBFOLDER);
				
				// Create target folder if missing
                if (!Directory.Exists(initial_folder)) {
					Directory.CreateDirectory(initial_folder);
				}

                var saveFileDialog1 = new Microsoft.Win32.SaveFileDialog
                {
                    Title = "Save Plots From 4 Cameras to Reference File",
                    FileName = "MASTER",
                    Filter = "Camera Line files (*.CLD)|*.CLD|All files (*.*)|*.*",
                    DefaultExt = "CLD",
                    InitialDirectory = initial_folder
                };
                if (saveFileDialog1.ShowDialog() == true)
                {
                    file_full_path = saveFileDialog1.FileName;
                }
                else
                {
                    return;
                }
                // Existing files are deleted and the writer opens with append false, so the new
                // file never keeps old rows.
                if (File.Exists(file_full_path))
                {
                    File.Delete(file_full_path);
                }
                sw = new StreamWriter(file_full_path, false);

                // The reference series are cleared and refilled in the same loop that writes the
                // file, so the plot and the file hold the same rows.
                Cam1RefLine.Points.Clear();
                Cam2RefLine.Points.Clear();
                Cam3RefLine.Points.Clear();
                Cam4RefLine.Points.Clear();
                sw.Write("");
                sw.Write("System: " + pcName + " Date-Time: " + dateTimeString);
                sw.WriteLine();
                string str = string.Empty;
                // Each row has four space-separated camera values. For example, Y values 12, 200,
                // 7 and 255 become "012 200 007 255", which ReadRefFile parses back as bytes after
                // skipping the header line.
                for (int i = 0; i < point_count; i++)
                {
                    Cam1RefLine.Points.Add(Cam1Line.Points[i]);
                    Cam2RefLine.Points.Add(Cam2Line.Points[i]);
                    Cam3RefLine.Points.Add(Cam3Line.Points[i]);
                    Cam4RefLine.Points.Add(Cam4Line.Points[i]);
                    str = RefPointValue(Cam1Line.Points[i]) + " " + RefPointValue(Cam2Line.Points[i]) + " " + RefPointValue(Cam3Line.Points[i]) + " " + RefPointValue(Cam4Line.Points[i]);
                    sw.Write(str);
                    sw.WriteLine();
                }

                // Setting ShowReferences also triggers a visibility-only refresh; the final
                // RefreshPlot(true) then redraws with the new data.
                ReferenceFileLoaded = true;
                ShowReferences = true;
                Camera1Checked = true;
                RefreshPlot(true);
            }
            catch (Exception ex)
            {
                Log.Record(Log.LineViewLogLevel.WARN, Log.LineViewLogCategory.OTHER, "Error saving reference data lines: " + ex.Message);
            }
            finally
            {
                if (sw != null)
                {
                    sw.Close();
                }
            }
        }

        /// <summary>
        /// Turning looping off first means the raw-data subscription stops replacing the live lines
        /// while they are written out. It also publishes the stop request.
        /// </summary>
        private void SaveRawAndReferenceDataToLog(string logDirectory, string serialNumber, string dateTimeString)
        {
            if (Looping)
            {
                Looping = false;
            }
            
            // Save Plot Lines
            string file_full_path = logDirectory + "\\RawLine.CLD";
            SaveTestDatatLines(file_full_path, dateTimeString);

            // Save Reference Lines
            file_full_path = logDirectory + "\\ReferenceLine.CLD";
            SaveTestReferenceLines(file_full_path, dateTimeString);
        }

        /// <summary>
        /// Writes a plain text summary for one run, with a mode-specific file name. Its exceptions
        /// are not caught here, so a failure ends the local-save block in SubmitResults and leaves
        /// LocalSaveSuccess false.
        /// </summary>
        private void SaveResultLog(string logDirectory, string serialNumber, string dateTimeString, string operatorIdName, string cameraFirmwareVersion, string pcName, bool passed)
		{
			string log_msg;
			string test_results_log_filename;

			switch (ReferenceCompareRuntimeMode) {
                case ReferenceCompareRuntimeType.LENS_ALIGNMENT:
					test_results_log_filename = Path.Combine(logDirectory, "Lens_Align_Test_Results.log");
					log_msg = "Lens Alignment Log File for SN " + serialNumber;
					break;
                case ReferenceCompareRuntimeType.CAMERA_ASSEMBLY:
					test_results_log_filename = Path.Combine(logDirectory, "Full_Camera_Assembly_Test_Results.log");
					log_msg = "Full Camera Assembly Log File for SN " + serialNumber;
					break;
                default:
					throw new Exception("Reference Compare in UNKNOWN state");
			}

			// Write-only data Log file
			StreamWriter sw = new StreamWriter(test_results_log_filename, false);
			sw.Write("");
			sw.WriteLine(log_msg);
			sw.WriteLine("Date-Time: " + dateTimeString);
			sw.WriteLine("System: " + pcName);
			sw.WriteLine("Operator ID / Name: " + operatorIdName);
			sw.WriteLine("Camera Firmware Version: " + cameraFirmwareVersion);
			sw.WriteLine("LineView version: " + LineViewVersion);
			sw.WriteLine("g3ls-managed.dll version: " + G3lsManagedDllVersion);
			sw.WriteLine("");
			// Fault details are read from the comparer's camera 1 state, so they describe the most
			// recent comparison rather than a stored result.
			sw.WriteLine(string.Format("Passed Result: {0}", passed));
            if (!passed)
            {
                sw.WriteLine(string.Format("Faulting Peak: {0}", G3LSProfileCompare.Cam1.FaultingPeakNumber));
                sw.WriteLine(string.Format("Faulting Pixel: {0}", G3LSProfileCompare.Cam1.FaultingPixelNumber));
            }
			sw.Close();
		}

		private async void SubmitSuccess()
        {
            /*
                Depending on Opertator Mode, submit the results to AWS DynamoDB
                Report results to VEXOS to be used for SN tracking
             */
            
            // Clear the PCB number as soon as the submit button is clicked
            GotPCBInfo = false;
            // GotPCBInfo is cleared before awaiting, so frames that arrive during the upload are
            // not judged and the plot hides. The serial fields are cleared afterwards; clearing
            // the serial text re-validates it and leaves GotPCBInfo false.
            await SubmitResults(true);

            // Clear out validation textbox
            ConfirmedSerialNumberTextBoxValue = "";
            PCBSerialNumberTextBoxValue = "";
        }

        private async void SubmitFailure()
        {
            /*
                Depending on Opertator Mode, submit the results to AWS DynamoDB
                Report results to VEXOS to be used for SN tracking
             */

            // Clear the PCB number as soon as the submit button is clicked
            GotPCBInfo = false;
            // Same sequence as SubmitSuccess, with the result recorded as failed.
            await SubmitResults(false);

            // Clear out validation textbox
            ConfirmedSerialNumberTextBoxValue = "";
            PCBSerialNumberTextBoxValue = "";
        }

        /// <summary>
        /// Runs the local save first and the AWS upload second, each in its own try, so a local
        /// failure still attempts AWS with whatever files were written. Exceptions before those
        /// blocks, such as from the gRPC query or folder creation, skip both and the results
        /// dialog.
        /// </summary>
        private async Task SubmitResults(bool passed)
        {
            try
            {
                // Both flags start false and each is set true only at the end of its own block, so
                // the dialog shows which parts succeeded.
                LocalSaveSuccess = false;
                AwsSaveSuccess = false;

				DateTime dt = DateTime.Now;
                // This one timestamp names the log folder and S3 prefix and fills the result log
                // and DynamoDB item, so every artifact of a run shares it.
                string TestDateTimeString = dt.ToString(Constants.TEST_TIME_FORMAT_STRING);
                string pcName = Environment.MachineName ?? "";

				string testStationFolderName = "";
                string cameraBoardVersion = "UNKNOWN";

				var getCameraBoardInfoRequest = new GetCameraBoardInfoRequest();
				getCameraBoardInfoRequest.CameraSelections.Add(Torbenia.G3Ls.CameraSelection.Camera1);
				var camVersionInfo = _grpcService.HubInterface.GetCameraBoardInfo(getCameraBoardInfoRequest);
				// The board version is used only when exactly one camera board info comes back;
				// otherwise "UNKNOWN" is recorded.
				if (camVersionInfo.CameraBoardInfos.Count == 1)
				{
					cameraBoardVersion = camVersionInfo.CameraBoardInfos.First().CameraBoard.Version;
				}
				switch (ReferenceCompareRuntimeMode)
				{
					case ReferenceCompareRuntimeType.LENS_ALIGNMENT:
						testStationFolderName = "lens-alignment";
						break;
					case ReferenceCompareRuntimeType.CAMERA_ASSEMBLY:
						testStationFolderName = "camera-assembly";
						break;
					default:
						throw new Exception("Reference Compare in UNKNOWN state");
				}



				// Names the run folder from serial plus time, for example "123456789012_" followed
				// by the formatted timestamp. It becomes both the local subfolder and the S3 key
				// prefix under the station folder.
				string s3LogFolder = ConfirmedSerialNumberTextBoxValue + "_" + TestDateTimeString;

				/* Setup the directory and the string log file*/
				// Generate the Log Subfolder for all conversation logging

				string logDirectory = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), "G3lsLogData", testStationFolderName, s3LogFolder);
				// The folder lives under the user profile at G3lsLogData, station folder, run
				// folder; CreateDirectory also creates any missing parent folders.
				Directory.CreateDirectory(logDirectory);

				// Save the plot from the Reference Compare App
				string plotFullpath = logDirectory + "\\Plot.pdf";
				// Steps run in order: plot PDF, raw and reference lines, result log, then report.
				// The first exception skips the rest and leaves LocalSaveSuccess false.
				try
				{
					using (var fs = File.Create(plotFullpath))
					{
						// Exports at the plot's current on-screen size, so the PDF matches what
						// the operator sees.
						var exporter = new PdfExporter { Width = _plotModel.Width, Height = _plotModel.Height };
						exporter.Export(_plotModel, fs);
					}

					// Save Raw and Reference Data to file
					SaveRawAndReferenceDataToLog(logDirectory, ConfirmedSerialNumberTextBoxValue, TestDateTimeString);

					// Save the test results
					SaveResultLog(logDirectory, ConfirmedSerialNumberTextBoxValue, TestDateTimeString, OperatorNameIDTextBoxValue, cameraBoardVersion, pcName, passed);

					// Save Vexos Report
					SaveVexosReport(passed, logDirectory);
					LocalSaveSuccess = true;
				}
				catch (Exception ex)
				{
					Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.OTHER, "Reference Compare - Failed to save System Calibration to PC: " + ex.Message);
				}

                /* Now AWS S3 files */
                try
                {
                    // Upload to AWS S3
                    string[] artifacts = Directory.GetFiles(logDirectory, "*", SearchOption.AllDirectories);

                    // Every file in the run folder, including subfolders, is sent with the key
                    // station/run folder/file name, and its URL is built from the bucket root plus
                    // that same key.
                    List<String> uris = new List<String>();
                    foreach (string artifact in artifacts)
                    {
                        Log.Record(Log.LineViewLogLevel.DEBUG, Log.LineViewLogCategory.AWS, "AWS S3 Send: " + artifacts?.ToString());

                        await _awsService.SendToS3(artifact, testStationFolderName + "/" + s3LogFolder, Path.GetFileName(artifact));
                        uris.Add(_awsService.GetS3BucketRootUrl() + testStationFolderName + "/" + s3LogFolder + "/" + Path.GetFileName(artifact));

                        Log.Record(Log.LineViewLogLevel.DEBUG, Log.LineViewLogCategory.AWS, "AWS S3 Send Completed...");
                    }

                    // DynamoDB 
                    var item = new Dictionary<string, AttributeValue>
                        {
                            { "cameraSerial", new AttributeValue { S = ConfirmedSerialNumberTextBoxValue } },
                            { "timestamp", new AttributeValue { S = TestDateTimeString } },
                            { "pcSystem", new AttributeValue { S = pcName } },
                            { "cameraFirmwareVersion", new AttributeValue { S = cameraBoardVersion } },
							{ "LineViewVersion", new AttributeValue { S = LineViewVersion } },
							{ "G3lsManagedVersion", new AttributeValue { S = G3lsManagedDllVersion } },
							{ "operatorNameId", new AttributeValue { S = OperatorNameIDTextBoxValue } },
                            { "allTestsPassed", new AttributeValue { BOOL = passed } },
                            { "FaultingPeakNumber", new AttributeValue { S = G3LSProfileCompare.Cam1.FaultingPeakNumber.ToString() } },
                            { "FaultingPixelNumber", new AttributeValue { S = G3LSProfileCompare.Cam1.FaultingPixelNumber.ToString() } },
                            { "testArtifactUrl", new AttributeValue
                                {
                                    SS = uris
                                }
                            }
                        };

                    // The item goes to the lens alignment or camera assembly table according to
                    // the current mode. AwsSaveSuccess is set only after that upload, so an
                    // S3-only success still reports AWS as failed.
                    switch (ReferenceCompareRuntimeMode)
                    {
                        case ReferenceCompareRuntimeType.LENS_ALIGNMENT:
                            await _awsService.UploadToLensAlignmentTable(item);
                            break;
                        case ReferenceCompareRuntimeType.CAMERA_ASSEMBLY:
                            await _awsService.UploadToCameraAsseblyTable(item);
                            break;
                        default:
                            throw new Exception("Reference Compare in UNKNOWN state");
                    }

                    Log.Record(Log.LineViewLogLevel.DEBUG, Log.LineViewLogCategory.AWS, "Reference Compare AWS DynamoDB Upload completed...");
                    AwsSaveSuccess = true;
                }
                catch (Exception ex)
                {
                    Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.AWS, "Reference Compare Failed to upload to AWS: " + ex.Message);
                }

                // Show success dialog
                IsResultsVisible = true;
            }
            catch (Exception ex)
            {
                Log.Record(Log.LineViewLogLevel.WARN, Log.LineViewLogCategory.OTHER, "Error submitting resulsts: " + ex.Message);
            }

            // Clear out validation textbox
            ConfirmedSerialNumberTextBoxValue = "";
            // ConfirmedSerialNumberTextBoxValue is cleared only after every save and upload,
            // because they read it. Since GotPCBInfo is false by now, this refresh hides all
            // series.
            RefreshPlot(true);

        }

        /// <summary>
        /// Resets the report service with a fresh timestamp and records the run folder in the
        /// global settings before starting the report file. It then adds one result and stops the
        /// report with the mode-specific call.
        /// </summary>
        private void SaveVexosReport(bool passed, string localLogFolder)
        {
            // Using the results we found in CompareProfiles(), record them with the VEXOS api using the VexosReportGenerator

            // Start the Report
            _g3lsReportService.Reset(DateTime.Now.ToString(Constants.TEST_TIME_FORMAT_STRING));
			Settings.GlobalValues["VexosReportPath"] = localLogFolder;
			_vexosReportGenerator.StartReportFile();

            // Any mode other than LENS_ALIGNMENT is named as the full camera assembly test.
            string testName = ReferenceCompareRuntimeMode == ReferenceCompareRuntimeType.LENS_ALIGNMENT ? "Lens_Alignment" : "Full_Camera_Assembly";
            bool isFaultTest = !passed;
            string faultingItem = "";
            // On failure the faulting item reads, for example, "Faulting Peak: 3; Faulting Pixel:
            // 812"; on success it stays empty.
            if (!passed)
            {
                faultingItem += string.Format("Faulting Peak: {0}; ", G3LSProfileCompare.Cam1.FaultingPeakNumber);
                faultingItem += string.Format("Faulting Pixel: {0}", G3LSProfileCompare.Cam1.FaultingPixelNumber);
            }
            string testStation = "G3LS.ReferenceCompare";

            // Add the result
            _vexosReportGenerator.ManuallyAddResult(testName, isFaultTest, testStation, faultingItem);

            // Stop the report
            if(ReferenceCompareRuntimeMode.Equals(ReferenceCompareRuntimeType.LENS_ALIGNMENT))
                _vexosReportGenerator.StopReportLensAlignmentReport(ConfirmedSerialNumberTextBoxValue, OperatorNameIDTextBoxValue);
            else if(ReferenceCompareRuntimeMode.Equals(ReferenceCompareRuntimeType.CAMERA_ASSEMBLY))
                _vexosReportGenerator.StopReportFullCameraAssemblyReport(ConfirmedSerialNumberTextBoxValue, OperatorNameIDTextBoxValue);
        }

		/// <summary>
		/// Refuses while looping; otherwise it fetches one frame and passes it to
		/// SaveReferenceLines, which still asks for a file name.
		/// </summary>
		private void QueryAndSaveReferenceLines()
        {
            if (Looping)
            {
                return;
            }
            GetRawData();
            SaveReferenceLines();
        }

        /// <summary>
        /// Writes the live lines with a header holding the machine, time, confirmed serial and
        /// operator. Unequal line lengths throw before the file is opened, so the error reaches the
        /// caller instead of the warning log.
        /// </summary>
        private void SaveTestDatatLines(string FileFullPath, string dateTime)
        {
            if (!Directory.Exists(Path.GetDirectoryName(FileFullPath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FileFullPath));
            }
            // If the lines are empty, new raw data is fetched and counted again.
            int point_count = AllPlotLinesPointCount();
            // GetRawData does nothing when disconnected, so the count can stay 0 and only the
            // header line is written.
            if (point_count == 0)
            {
                GetRawData();
                point_count = AllPlotLinesPointCount();
            }
            string pcName = Environment.MachineName ?? "";
            StreamWriter sw = new StreamWriter(FileFullPath, false);
            try
            {
                sw.Write("");
                sw.Write("TEST DATA LINES - System: " + pcName + "  Date-Time: " + dateTime + "  PCB Serial Number: " + ConfirmedSerialNumberTextBoxValue + "  Operator: " + OperatorNameIDTextBoxValue);
                sw.WriteLine();
                string str = string.Empty;
                for (int i = 0; i < point_count; i++)
                {
                    str = RefPointValue(Cam1Line.Points[i]) + " " + RefPointValue(Cam2Line.Points[i]) + " " + RefPointValue(Cam3Line.Points[i]) + " " + RefPointValue(Cam4Line.Points[i]);
                    sw.Write(str);
                    sw.WriteLine();
                }
            }
            catch (Exception ex)
            {
                Log.Record(Log.LineViewLogLevel.WARN, Log.LineViewLogCategory.OTHER, "Error saving reference data lines: " + ex.Message);
            }
            finally
            {
                if (sw != null)
                {
                    sw.Close();
                }
            }
        }

        /// <summary>
        /// Writes the reference lines in the same row format. Unequal reference lengths throw
        /// before the file is opened.
        /// </summary>
        private void SaveTestReferenceLines(string FileFullPath, string dateTime)
        {
            if (!Directory.Exists(Path.GetDirectoryName(FileFullPath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FileFullPath));
            }
            // A fetched frame fills only the live lines, so when no reference is loaded only the
            // header line is written.
            int point_count = AllReferenceLinesPointCoint();
            if (point_count == 0)
            {
                GetRawData();
            }
            string pcName = Environment.MachineName ?? "";
            StreamWriter sw = new StreamWriter(FileFullPath, false);
            try
            {
                sw.Write("");
                sw.Write("REFERENCE LINES - System: " + pcName + "  Date-Time: " + dateTime + "  PCB Serial Number: " + ConfirmedSerialNumberTextBoxValue + "  Operator: " + OperatorNameIDTextBoxValue);
                sw.WriteLine();
                string str = string.Empty;
                for (int i = 0; i < point_count; i++)
                {
                    str = RefPointValue(Cam1RefLine.Points[i]) + " " + RefPointValue(Cam2RefLine.Points[i]) + " " + RefPointValue(Cam3RefLine.Points[i]) + " " + RefPointValue(Cam4RefLine.Points[i]);
                    sw.Write(str);
                    sw.WriteLine();
                }
            }
            catch (Exception ex)
            {
                Log.Record(Log.LineViewLogLevel.WARN, Log.LineViewLogCategory.OTHER, "Error saving reference data lines: " + ex.Message);
            }
            finally
            {
                if (sw != null)
                {
                    sw.Close();
                }
            }
        }

        /// <summary>
        /// The cast truncates toward zero and the format pads to three digits, so 7.9 becomes
        /// "007". Values above 999 print more digits.
        /// </summary>
        private string RefPointValue(DataPoint DP)
        {
            return string.Format("{0:000}", (int)DP.Y);
        }
		/// <summary>
		/// Loads four reference lines from a file. During mode initialization it uses the fixed
		/// per-mode file; otherwise it asks the user through an open dialog, and cancelling leaves
		/// the current reference untouched.
		/// </summary>
		public void ReadRefFile()
        {

            string USR_MODULE_SUBFOLDER;
            string REF_CLD_FILENAME;

			switch (ReferenceCompareRuntimeMode)
            {
                case ReferenceCompareRuntimeType.LENS_ALIGNMENT:
                    USR_MODULE_SUBFOLDER = LENS_ALIGNMENT_FOLDER_NAME;
                    REF_CLD_FILENAME = LENS_ALIGNMENT_REF_FILE_NAME;
                    break;
                case ReferenceCompareRuntimeType.CAMERA_ASSEMBLY:
                    USR_MODULE_SUBFOLDER = CAMERA_ASSEMBLY_FOLDER_NAME;
                    REF_CLD_FILENAME = CAMERA_ASSEMBLY_REF_FILE_NAME;
                    break;
                default:
                    throw new Exception("Reference Compare in UNKNOWN state");
            }

            string target_folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Brightfield Labs\\G3LS\\" + USR_MODULE_SUBFOLDER);
            string file_full_path;

            // The initialization path creates the folder if needed and never shows a file dialog;
            // the mode setter relies on this when it runs from the constructor.
            if (ControlIsInitializing)
            {
				// Create target folder if missing
                if (!Directory.Exists(target_folder))
                {
                    Directory.CreateDirectory(target_folder);
                }

                file_full_path = Path.Combine(target_folder, REF_CLD_FILENAME);
                // A missing default file shows an information box and marks the reference as not
                // loaded. It returns before the plot refresh, so the previous reference points
                // stay in the series.
                if (!File.Exists(file_full_path))
                {
                    MessageBox.Show(USR_MODULE_SUBFOLDER + " Master References File not found.\n\n"
									+ @"Please create and place a Reference CLD File at the following location:" + "\n\n" 
									+ file_full_path + "\n\n" +
									@"Contact Brightfield Labs for more information.",
									@USR_MODULE_SUBFOLDER.ToUpper(), MessageBoxButton.OK, MessageBoxImage.Information);
                    ReferenceFileLoaded = false;
                    return;
                }
                ReferenceFileLoaded = true;
            }
            else
            {
                var openFileDialog1 = new Microsoft.Win32.OpenFileDialog
                {
                    Title = "Open Reference Profiles File",
                    FileName = "",
                    Filter = "Camera Line files (*.CLD)|*.CLD|All files (*.*)|*.*",
                    DefaultExt = "CLD",
                    InitialDirectory = target_folder
                };
                if (openFileDialog1.ShowDialog() == true)
                {
                    file_full_path = openFileDialog1.FileName;
                }
                else
                {
                    return;
                }
			}

			// The first line is the header written by the save methods and is skipped. The series
			// are cleared before parsing, so an unreadable file leaves only the rows read before
			// the failure.
			StreamReader sr = new StreamReader(file_full_path);
            sr.ReadLine();
            Cam1RefLine.Points.Clear();
            Cam2RefLine.Points.Clear();
            Cam3RefLine.Points.Clear();
            Cam4RefLine.Points.Clear();
            try
            {
                // Stops at end of file or after index 1500. Each row must have four values from 0
                // to 255: a missing value or an out-of-range number throws and is logged as a
                // warning.
                for (int i = 0; ((!sr.EndOfStream) & (i <= PLOT_PIXEL_MAX)); i++)
                {
                    string[] words = sr.ReadLine().Split(' ');
                    Cam1RefLine.Points.Add(new DataPoint(i, Convert.ToByte(words[0])));
                    Cam2RefLine.Points.Add(new DataPoint(i, Convert.ToByte(words[1])));
                    Cam3RefLine.Points.Add(new DataPoint(i, Convert.ToByte(words[2])));
                    Cam4RefLine.Points.Add(new DataPoint(i, Convert.ToByte(words[3])));
                }
                ReferenceFileLoaded = true;
            }
            catch (Exception ex)
            {
                Log.Record(Log.LineViewLogLevel.WARN, Log.LineViewLogCategory.OTHER, "Error reading reference data lines: " + ex.Message);

            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
                // Runs even after a parse failure, so whatever rows were read are shown. The
                // reference series still needs Camera1Checked and GotPCBInfo to become visible.
                ShowReferences = true;
                RefreshPlot(true);
            }
        }

        private string MakeSignalInfoString(string Title, int Pixel, int Signal, int Minimum, int Maximum)
        {
            return string.Format("Scan Real Time Values:\n{0}\nPixel: {1}:\nSignal: {2}\nMinimum: {3}\nMaximum: {4}", Title, Pixel, Signal, Minimum, Maximum);
        }

        /// <summary>
        /// Point X is the byte's index in the frame and Y is its value; an empty camera line leaves
        /// that series empty.
        /// </summary>
        private void ParseRawG3lsData(G3lsRawData? g3lsRawData)
        {
            if (g3lsRawData is null)
                return;

            // OxyPlot series points are changed on the UI thread. Invoke blocks until each line is
            // rebuilt, so all four are complete before CompareProfiles reads camera 1.
            Application.Current.Dispatcher.Invoke(() =>
            {
                Cam1Line.Points.Clear();
                if (g3lsRawData.C1Line.Length > 0)
                {
                    int pixel = 0;
                    foreach (byte b in g3lsRawData.C1Line)
                    {
                        Cam1Line.Points.Add(new DataPoint(pixel, b));
                        ++pixel;
                    }
                }
            });
            Application.Current.Dispatcher.Invoke(() =>
            {
                Cam2Line.Points.Clear();
                if (g3lsRawData.C2Line.Length > 0)
                {
                    int pixel = 0;
                    foreach (byte b in g3lsRawData.C2Line)
                    {
                        Cam2Line.Points.Add(new DataPoint(pixel, b));
                        ++pixel;
                    }
                }
            });
            Application.Current.Dispatcher.Invoke(() =>
            {
                Cam3Line.Points.Clear();
                if (g3lsRawData.C3Line.Length > 0)
                {
                    int pixel = 0;
                    foreach (byte b in g3lsRawData.C3Line)
                    {
                        Cam3Line.Points.Add(new DataPoint(pixel, b));
                        ++pixel;
                    }
                }
            });
            Application.Current.Dispatcher.Invoke(() =>
            {
                Cam4Line.Points.Clear();
                if (g3lsRawData.C4Line.Length > 0)
                {
                    int pixel = 0;
                    foreach (byte b in g3lsRawData.C4Line)
                    {
                        Cam4Line.Points.Add(new DataPoint(pixel, b));
                        ++pixel;
                    }
                }
            });

            CompareProfiles();
            RefreshPlot(true);
        }

		/// <summary>
		/// Runs the comparer on camera 1 against its reference only when serial and operator are
		/// valid; otherwise it resets the verdict to gray "PASS/FAIL".
		/// </summary>
		private void CompareProfiles()
        {
            if (GotPCBInfo)
            {
                //Throttle the GUI refresh rate otherwise the software PCs cannot process the data fast enough
                _guiRefreshRate++;
                //Only refresh ever N profiles if Looping
                if (Looping & (_guiRefreshRate <= G3LSProfileCompare.GUIRefreshRate)) 
                {
                    return;
                }
                // An early return above also skips the peak transfer, but ParseRawG3lsData still
                // redraws the live lines for every frame.
                _guiRefreshRate = 0;

                // Update the ths State here
				G3LSProfileCompare.Cam1.LinePeaksPlot = Cam1Line;
				G3LSProfileCompare.Cam1.ReferencePeaksPlot = Cam1RefLine;
				// The comparer reads the live and reference series just assigned, then exposes the
				// verdict, message, fault position and debug text copied below.
				G3LSProfileCompare.Compare(G3LSProfileCompare.Cam1);
				LensAlignPassed = G3LSProfileCompare.Cam1.TestPassed;
                LensAlignmentMessage = G3LSProfileCompare.Cam1.ResultMessage();
				SignalDebugMSG = G3LSProfileCompare.Cam1.SignalDebugMessage;
				PeaksDebugMSG = G3LSProfileCompare.Cam1.PeaksDebugMessage;


				// New brushes are frozen because this code can run on the raw-data event's thread
				// while the view reads the brush on the UI thread.
				if (LensAlignPassed) {
					var color = new SolidColorBrush(Colors.Green);
					color.Freeze();
					LensAlignmentPassFailColor = color;
				}
				else
				{
					var color = new SolidColorBrush(Colors.Red);
					color.Freeze();
					LensAlignmentPassFailColor = color;
				}
			}
            else
            {
                LensAlignmentMessage = "PASS/FAIL";
				var color = new SolidColorBrush(Colors.Gray);
                color.Freeze();
				LensAlignmentPassFailColor = color;
			}

			// Transfer of Cam 1 Peak results
			Application.Current.Dispatcher.Invoke(() =>
			{
				// Peak series are rebuilt on the UI thread from the comparer's peak lists within
				// its scan range.
				TransferPeaksToPlot(Cam1Peaks, G3LSProfileCompare.PeakScanRange.Start, G3LSProfileCompare.PeakScanRange.End, G3LSProfileCompare.Cam1.LinePeaks, Cam1Line.Points);
				TransferPeaksToPlot(Cam1RefPeaks, G3LSProfileCompare.PeakScanRange.Start, G3LSProfileCompare.PeakScanRange.End, G3LSProfileCompare.Cam1.ReferencePeaks, Cam1RefLine.Points);
			});
        }

        /// <summary>
        /// Walks pixels from ScanStart upward and adds the signal value at each pixel that matches
        /// the next peak, with Y 1000 (above the axis maximum of 300) everywhere else. For example,
        /// range 10 to 15 with peaks at 11 and 13 gives (10,1000), (11,signal), (12,1000),
        /// (13,signal), then stops.
        /// </summary>
        private void TransferPeaksToPlot(LineSeries TargetPlot, int ScanStart, int ScanEnd, List<G3LSProfileCompare.Peak> PeaksList, List<DataPoint> SignalPoints)
        {
            int index = 0;
            TargetPlot.Points.Clear();

            if (PeaksList.Count > 0)
            {
                // The walk expects peaks sorted by pixel inside the scan range. A peak that is
                // never matched leaves every later point at 1000 up to ScanEnd.
                for (int i = ScanStart; i <= ScanEnd; i++)
                {
                    if (i == PeaksList[index].Pixel)
                    {
						TargetPlot.Points.Add(new DataPoint(i, SignalPoints[i].Y));
						PeaksList[index].Pixel = i;
						index++;
						if (index == PeaksList.Count)
						{
							break;
						}
					}
                    else
                    {
						TargetPlot.Points.Add(new DataPoint(i, 1000));
					}
                }
            }
        }

        /// <summary>
        /// Requests line-of-data tracking for the cameras. The constructor and every reconnect call
        /// it, so a reconnected hub gets the mode again.
        /// </summary>
        private void SetCamerasLineMode()
        {
            _grpcService.SetTrackingMode(new SetTrackingModeRequest() { TrackingMode = TrackingMode.LineOfData });
        }

        private bool ValidUserName(string UserName)
        {
            Regex r = new Regex(@"[0-9a-zA-Z]");
            return ((UserName.Length > 4) && r.IsMatch(UserName));
        }

        /// <summary>
        /// Builds the axes, ten hidden series and the mouse bindings. Visibility is later decided
        /// only by RefreshPlot, so series stay hidden until it runs with the right flags.
        /// </summary>
        private void InitializePlotModel()
        {
            _plotModel.LegendTitle = "Plot Legend";
            _plotModel.LegendOrientation = LegendOrientation.Horizontal;
            _plotModel.LegendPlacement = LegendPlacement.Inside;
            _plotModel.LegendPosition = LegendPosition.TopLeft;
            _plotModel.LegendBackground = OxyColor.FromAColor(200, OxyColors.White);
            _plotModel.LegendBorder = OxyColors.Black;

            // X covers pixels 0 to PLOT_PIXEL_MAX.
            LinearAxis horizontalAxis = new LinearAxis
            {
                Position = AxisPosition.Bottom,
                Maximum = PLOT_PIXEL_MAX,
                Minimum = 0,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot,
                Title = "Pixel",
                IntervalLength = 100
            };
            _plotModel.Axes.Add(horizontalAxis);

            // Y spans -10 to 300, which covers byte values 0 to 255 and leaves the 1000 filler in
            // the peak series off-screen.
            LinearAxis verticalAxis = new LinearAxis
            {
                Position = AxisPosition.Left,
                Maximum = 300,
                Minimum = -10,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot,
                Title = "Signal",
                IntervalLength = 50,
            };
            _plotModel.Axes.Add(verticalAxis);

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

            // All four reference series share one green and a thicker stroke than the live lines.
            Cam1RefLine = new LineSeries
            {
                Title = "Cam 1 Reference",
                LineStyle = LineStyle.Automatic,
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

            // Dotted peak series; together with the 1000 filler points, each detected peak shows
            // as a line dropping from above the view down to its signal.
            Cam1Peaks = new LineSeries
            {
                Title = "Cam 1 Peaks",
                LineStyle = LineStyle.Dot,
                IsVisible = false,
                Color = OxyColor.FromRgb(120, 120, 120),
                CanTrackerInterpolatePoints = false,
                StrokeThickness = 3

            };
            _plotModel.Series.Add(Cam1Peaks);

            Cam1RefPeaks = new LineSeries
            {
                Title = "Cam 1 Reference Peaks",
                LineStyle = LineStyle.Dot,
                IsVisible = false,
                Color = OxyColor.FromRgb(0, 125, 10),
                CanTrackerInterpolatePoints = false,
                StrokeThickness = 3

            };
            _plotModel.Series.Add(Cam1RefPeaks);

            //Attach the defaults to the plot controller called _plotController
            _plotController = new PlotController();
            // Alt plus left drag zooms to a rectangle, Shift plus left drag pans, and a left
            // double click resets the view.
            _plotController.BindMouseDown(OxyMouseButton.Left, OxyModifierKeys.Alt, PlotCommands.ZoomRectangle);
            _plotController.BindMouseDown(OxyMouseButton.Left, OxyModifierKeys.Shift, PlotCommands.PanAt);
            _plotController.BindMouseDown(OxyMouseButton.Left, OxyModifierKeys.None, 2, PlotCommands.ResetAt);
        }

        private void HideAllSeries()
        {
            foreach (var series in _plotModel.Series)
            {
                series.IsVisible = false;
            }
        }

        /// <summary>
        /// Hides every series, then shows only the camera 1 series allowed by the toggles. Every
        /// camera 1 series also needs GotPCBInfo, so nothing is drawn until serial and name are
        /// valid. The argument is passed to InvalidatePlot to choose whether series data is updated
        /// before drawing.
        /// </summary>
        private void RefreshPlot(bool UpdateData = true)
        {
            HideAllSeries();
            Cam1Line.IsVisible = Camera1Checked & GotPCBInfo;
            Cam1RefLine.IsVisible = Camera1Checked & ShowReferences & GotPCBInfo;
            Cam1Peaks.IsVisible = Camera1Checked & ShowLinePeaks & GotPCBInfo;
            Cam1RefPeaks.IsVisible = Camera1Checked & ShowRefPeaks & GotPCBInfo;
            _plotModel.InvalidatePlot(UpdateData);
        }
    }
}
