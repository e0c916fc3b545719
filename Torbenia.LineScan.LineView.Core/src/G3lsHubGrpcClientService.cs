/*
 * Keeps the application's link to the line-scan hub through a plugin interface, or through an
 * in-process mock when the MockHubConnection app setting is true. A background monitor task wakes
 * once per second and steps a small state machine: it pings the hub, initializes the plugin,
 * starts a heartbeat timer and a raw-data polling loop, and on reaching Ready reads calibration,
 * firmware and manufacturing info. Each state change is published as a GrpcConnectionChangedEvent
 * through the Prism event aggregator. Hub-state and tracking-state events from the plugin are
 * turned into bindable display properties. Modules ask for raw camera lines by event, and those
 * requests decide whether the polling loop fetches and republishes them.
 */
using Torbenia.G3Ls;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Torbenia.LineScan.LineView.Core.Events;
using Torbenia.LineScan.LineView.Core.EventArgs;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Windows;
using System.Net.NetworkInformation;
using System.Configuration;
using System.Windows.Media;
using System.Windows.Controls;
using Prism.Events;
using Logger = Microsoft.Extensions.Logging.ILogger;
using System.IO;
using G3LS_Plugin;
using TortaNex.Core.Models;
using System.Linq;
using TortaNex.Core.Interfaces;
using TortaNex.Core.Api.Client;

namespace Torbenia.LineScan.LineView.Core
{
	public class G3lsHubGrpcClientService : BindableBase, IG3lsHubGrpcClients
	{
		/// <summary>
		/// Sleep between passes of the monitor loop, so every state change takes at least one
		/// second.
		/// </summary>
		private const int LOOP_INTERVAL_MS = 1000;
		/// <summary>
		/// Timeout in milliseconds handed to Ping.Send for each reachability check of the hub
		/// address.
		/// </summary>
		private const int PING_TIMEOUT_MS = 1000;
		private const int CHANNEL_CONNECT_TIMEOUT_SECONDS = 60;
		private const int CHANNEL_CONNECT_TIMEOUT_MILLISECONDS = 200;
		/// <summary>
		/// Period of the heartbeat timer; its first callback fires at once because the due time is
		/// 0.
		/// </summary>
		private const int HEARTBEAT_INTERVAL_MS = 2000;
		private const int HEARTBEAT_TIMEOUT_MS = 2000;
		/// <summary>
		/// Heartbeat compares the failure count with this value using "&gt;", so with 0 the first
		/// deadline-exceeded heartbeat already requests a disconnect.
		/// </summary>
		private const int MAX_HEARTBEAT_FAILURES = 0;
		/// <summary>
		/// Milliseconds the raw-data loop waits after each pass; 80 gives at most about 12 passes
		/// per second.
		/// </summary>
		public const int DEFAULT_RAW_DATA_POLL_RATE = 80;
		/// <summary>
		/// Seed for both firmware version fields; it parses to Version 0.0.0 until real values are
		/// assigned.
		/// </summary>
		public const string DEFAULT_HUB_FIRMWARE_STRING = "0.0.0";
		/// <summary>
		/// Consecutive heartbeat deadline failures. A successful heartbeat resets it, and so does
		/// every pass the monitor makes through NotConnected.
		/// </summary>
		private int _heartbeatErrorCount;

		/// <summary>
		/// Used both to publish connection, shot-log and raw-data events and to receive looping,
		/// disconnect and missing-file requests.
		/// </summary>
		private IEventAggregator _eventAggregator;
		/// <summary>
		/// Created on each entry to the Connected state; Heartbeat disposes it through this field
		/// when it asks for a disconnect.
		/// </summary>
		private Timer _heartbeatTimer;

		/*
		 * Conditional properties like these are intended for Mock mode. Only submit values when not in Mock mode.
		 */

		private bool _calibrationMismatch;
		/// <summary>
		/// Set only by UpdateCalibrationMismatch when the check returns PcCalibrationMismatch.
		/// Unlike the mock-aware flags, its getter reports the stored value even in mock mode, and
		/// the setter raises PropertyChanged on every assignment, even when the value is unchanged.
		/// </summary>
		public bool CalibrationMismatch
		{
			get
			{
				return _calibrationMismatch;
			}
			set { _calibrationMismatch = value; RaisePropertyChanged(nameof(CalibrationMismatch)); }
		}
	
		// Used for checking multiple error messages at app startup in Shell.CheckAppState()
		private bool _lastCalibrationFailed;
		/// <summary>
		/// Reset to false at the start of UpdateCalibrationMismatch and raised to true only by
		/// UpdateLastCalibrationFailed. The setter notifies on every assignment, even when the
		/// value does not change.
		/// </summary>
		public bool LastCalibrationFailed
		{
			get
			{
				return _lastCalibrationFailed;
			}
			set { _lastCalibrationFailed = value; RaisePropertyChanged(nameof(LastCalibrationFailed)); }
		}

		private bool _needToRunCalibration;
		/// <summary>
		/// Set when the calibration check returns RunCalibration. In mock mode the getter reports
		/// false whatever was stored.
		/// </summary>
		public bool NeedToRunCalibration
		{
			get
			{
				if (ENABLE_MOCK_MODE)
				{
					return false;
				}
				return _needToRunCalibration;
			}
			set { _needToRunCalibration = value; RaisePropertyChanged(nameof(NeedToRunCalibration)); }
		}

		private System.Version _hubFirmwareVersion = new System.Version(DEFAULT_HUB_FIRMWARE_STRING);
		/// <summary>
		/// Filled only by UpdateHubFirmwareMatchLocalSwu in release mode, so outside release mode
		/// it stays at 0.0.0.
		/// </summary>
		public System.Version HubFirmwareVersion
		{
			get
			{
				return _hubFirmwareVersion;
			}
			set
			{
				SetProperty(ref _hubFirmwareVersion, value);
			}
		}

		private bool _hubFirmwareVersionMismatchLocalSwuVersion;
		/// <summary>
		/// True only in release mode when the hub's trimmed version differs from
		/// LocalFirmwareVersion. The mock getter always reports false.
		/// </summary>
		public bool HubFirmwareVersionMismatchLocalSwuVersion
		{
			get
			{
				if (ENABLE_MOCK_MODE)
				{
					return false;
				}
				return _hubFirmwareVersionMismatchLocalSwuVersion;
			}
			set
			{
				SetProperty(ref _hubFirmwareVersionMismatchLocalSwuVersion, value);
			}
		}

		private System.Version _localFirmwareVersion = new System.Version(DEFAULT_HUB_FIRMWARE_STRING);
		/// <summary>
		/// Supplied from outside through UpdateLocalSwuVersion; it is the reference the hub version
		/// is compared against.
		/// </summary>
		public System.Version LocalFirmwareVersion
		{
			get
			{
				return _localFirmwareVersion;
			}
			set
			{
				SetProperty(ref _localFirmwareVersion, value);
			}
		}

		private bool _systemError;
		/// <summary>
		/// Raised when the calibration check returns SystemError or any result the switch does not
		/// list; the mock getter hides it.
		/// </summary>
		public bool SystemError
		{
			get
			{
				if (ENABLE_MOCK_MODE)
				{
					return false;
				}
				return _systemError;
			}
			set { _systemError = value; RaisePropertyChanged(nameof(SystemError)); }
		}

		private bool _missingPcCalFile;
		/// <summary>
		/// True when the calibration file at G3LSCalibration.CAL_FILE_PATH_STRING is absent. It is
		/// refreshed on a Valid calibration check and whenever an UpdateMissingPcCalFileEvent
		/// arrives.
		/// </summary>
		public bool MissingPcCalFile
		{
			get
			{
				return _missingPcCalFile;
			}
			set { SetProperty(ref _missingPcCalFile, value); }
		}

		private Brush _hubStateBrush;
		/// <summary>
		/// Written only by the TrackingState setter, so it stays null until the first
		/// tracking-state event; mock mode always shows light green.
		/// </summary>
		public Brush HubStateBrush
		{
			get
			{
				if (ENABLE_MOCK_MODE)
				{
					return Brushes.LightGreen;
				}
				return _hubStateBrush;

			}
			set { SetProperty(ref _hubStateBrush, value); }
		}

		private string _hubStateString = "Unknown";
		/// <summary>
		/// Both the HubState and TrackingState setters write this label, so it shows whichever of
		/// the two events arrived last.
		/// </summary>
		public string HubStateString
		{
			get
			{
				if (ENABLE_MOCK_MODE)
				{
					return "Standby";
				}
				return _hubStateString;

			}
			set { SetProperty(ref _hubStateString, value); }
		}

		private string _hubTrackingStateString = "Unknown";
		public string HubTrackingStateString
		{
			get
			{
				return _hubTrackingStateString;
			}
			set { SetProperty(ref _hubTrackingStateString, value); }
		}

		private bool _detailedShotTrackingActive;
		/// <summary>
		/// Derived inside the HubState setter: true only for StateDetailedShotTracking and false
		/// for every other value.
		/// </summary>
		public bool DetailedShotTrackingActive
		{
			get {
				return _detailedShotTrackingActive;
			}
			set
			{
				SetProperty(ref _detailedShotTrackingActive, value);
			}
		}

		private HubStateEnum _hubState;
		public HubStateEnum HubState
		{
			get
			{
				if (ENABLE_MOCK_MODE)
				{
					return HubStateEnum.StateStandby;
				}
				return _hubState;
			}
			// Maps the incoming state to a display label and recomputes
			// DetailedShotTrackingActive. A value with no case keeps the label "Unknown" and
			// clears the flag. Example: Standby to Baseline gives the label "Baseline", a false
			// flag, and a disabled normal-tracking button.
			set
			{
				string strState = "Unknown";
				switch (value)
				{
					case HubStateEnum.StateDetailedShotTracking:
						strState = "Detailed Tracking";
						DetailedShotTrackingActive = true;
						break;
					case HubStateEnum.StateStandby:
						strState = "Standby";
						DetailedShotTrackingActive = false;
						break;
					case HubStateEnum.StateBaseline:
						strState = "Baseline";
						DetailedShotTrackingActive = false;
						break;
					case HubStateEnum.StateNormalTracking:
						strState = "Normal Tracking";
						DetailedShotTrackingActive = false;
						break;
					case HubStateEnum.StatePlane1Tracking:
						strState = "Plane 1 Tracking";
						DetailedShotTrackingActive = false;
						break;
					case HubStateEnum.StatePlane2Tracking:
						strState = "Plane 2 Tracking";
						DetailedShotTrackingActive = false;
						break;
					default:
						DetailedShotTrackingActive = false;
						break;
				}
				// The label is assigned before the state is stored, so listeners that react to
				// HubState already find the matching text.
				_ = HubStateString = strState;
				// SetProperty notifies only when the value changes, but the button property below
				// is raised on every assignment because it has no setter of its own.
				SetProperty(ref _hubState, value);
				RaisePropertyChanged(nameof(EnterNormalTrackingButtonEnabled));
			}
		}

		private TrackingStateEnum _trackingState;
		public TrackingStateEnum TrackingState
		{
			get
			{
				if (ENABLE_MOCK_MODE)
				{
					return TrackingStateEnum.StateTrackingNotTracking;
				}
				return _trackingState;
			}
			// Starts from orange, which stays for any value without a case. NotTracking gives
			// indian red, Started light green and ShotProcessing yellow, and each of these also
			// rewrites HubStateString. An unlisted value changes only the brush.
			set
			{
				Brush eventBrush = Brushes.Orange;
				switch (value)
				{
					case TrackingStateEnum.StateTrackingNotTracking:
						eventBrush = Brushes.IndianRed;
						_ = HubStateString = "Not Tracking";
						break;
					case TrackingStateEnum.StateTrackingStarted:
						eventBrush = Brushes.LightGreen;
						HubStateString = "Tracking";
						break;
					case TrackingStateEnum.StateTrackingShotProcessing:
						eventBrush = Brushes.Yellow;
						HubStateString = "Processing";
						break;
				}
				HubStateBrush = eventBrush;
				SetProperty(ref _trackingState, value);

			}
		}

		/// <summary>
		/// Derived from HubState alone: true only in Standby or NormalTracking, and always true in
		/// mock mode.
		/// </summary>
		public bool EnterNormalTrackingButtonEnabled
		{
			get
			{
				if (ENABLE_MOCK_MODE)
				{
					return true;
				}
				return this.HubState == HubStateEnum.StateStandby || this.HubState == HubStateEnum.StateNormalTracking;
			}
		}

		private ConnectionState _connectionState;
		/// <summary>
		/// Read by UI and other services from any thread; the mutex pairs this read with the
		/// monitor's writes of the state fields.
		/// </summary>
		public ConnectionState State
		{
			get
			{
				if (ENABLE_MOCK_MODE)
				{
					return ConnectionState.Ready;
				}

				/*
				 * GrpcClientService::State does not require async thread math because it just returns state
				 */
				this._monitorTaskMutex.WaitOne();
				ConnectionState tempState = this._connectionState;
				this._monitorTaskMutex.ReleaseMutex();

				return tempState;
			}
		}

		private ConnectionState _nextConnectionState;
		/// <summary>
		/// Proposed next state. The monitor loop and the heartbeat timer callback both set it, and
		/// the loop copies it into _connectionState at the end of each pass.
		/// </summary>
		private ConnectionState NextState
		{
			get
			{
				/*
				 * GrpcClientService::NextState::get does not require async thread math because it just returns state
				 */
				this._monitorTaskMutex.WaitOne();
				ConnectionState tempState = this._nextConnectionState;
				this._monitorTaskMutex.ReleaseMutex();

				return tempState;
			}
			set
			{
				this._monitorTaskMutex.WaitOne();
				this._nextConnectionState = value;
				this._monitorTaskMutex.ReleaseMutex();
			}
		}

		/// <summary>
		/// Only Ready counts as connected. Connected lasts a single loop pass before Ready, so it
		/// is reported here as not connected.
		/// </summary>
		public bool Connected
		{
			get
			{
				if (ENABLE_MOCK_MODE)
				{
					return true;
				}

				this._monitorTaskMutex.WaitOne();
				ConnectionState tempState = this._connectionState;
				this._monitorTaskMutex.ReleaseMutex();

				bool connected = false;
				if (tempState == ConnectionState.Ready)
				{
					connected = true;
				}

				return connected;
			}
		}

		private ManufacturingInfo _currentManufacturingInfo;
		/// <summary>
		/// An empty ManufacturingInfo until the monitor reaches Ready; the constructor's disconnect
		/// subscription replaces it with an empty one again.
		/// </summary>
		public ManufacturingInfo CurrentManufacturingInfo
		{
			get
			{
				return this._currentManufacturingInfo;
			}
		}

		/// <summary>
		/// Every hub call in this class goes through this property. Because ENABLE_MOCK_MODE is
		/// static readonly, the choice between mock and plugin is fixed for the life of the
		/// process.
		/// </summary>
		public G3LS_Plugin.IG3lsHubMethods HubInterface
		{
			get
			{
				if (ENABLE_MOCK_MODE)
				{
					return _mockHubInterface;
				}
				return _hubInterface;
			}
		}

		/// <summary>
		/// Read from Settings once, at type initialization. PingHost reads this field on every
		/// pass, but the endpoint string is built from it only once in the constructor, so a later
		/// assignment changes the ping target and not the plugin endpoint.
		/// </summary>
		public static string LINESCAN_HUB_IP = Settings.OperatingHubIP;
		private string LINESCAN_HUB_IP_AND_PORT;
		/// <summary>
		/// Fixed port joined to the hub IP in the constructor, giving the form "host:8085".
		/// </summary>
		private static string LINESCAN_HUB_PORT = "8085";
		private int _rawDataPollRate = DEFAULT_RAW_DATA_POLL_RATE;
		/// <summary>
		/// Read again on every pass of the raw-data loop, so a new value applies from the next
		/// wait. There is no range check; the value goes straight to Task.Delay.
		/// </summary>
		public int RawDataPollRate
		{
			get
			{
				return this._rawDataPollRate;
			}
			set
			{
				this._rawDataPollRate = value;
			}
		}

		/// <summary>
		/// The constructor adds all seven modules with false, so the indexer reads in the polling
		/// loop always find a key; the looping-request subscription then flips individual entries.
		/// </summary>
		private Dictionary<ModuleRequestToLoop, bool> ModuleLoopingStatus;

		/// <summary>
		/// Read once from app.config at type initialization; see GetEnableMockModeFromConfig for
		/// how the text is interpreted.
		/// </summary>
		private static readonly bool ENABLE_MOCK_MODE = GetEnableMockModeFromConfig();
		private readonly G3LS_Plugin.IG3lsHubMethods _hubInterface;
		private readonly G3LS_Plugin.IG3lsHubMethods _mockHubInterface;

		/// <summary>
		/// Raised by every call to UpdateCalibrationData, whether or not the calibration changed.
		/// </summary>
		public event EventHandler<CalibrationDataEventArgs> CalibrationEventHandler;

		Torbenia.G3Ls.CalibrationData _currentCalibration;
		/// <summary>
		/// Null until UpdateCalibrationData first runs, which is on reaching Ready, or at
		/// construction in mock mode.
		/// </summary>
		public Torbenia.G3Ls.CalibrationData CurrentCalibration
		{
			get
			{
				return _currentCalibration;
			}
		}

		bool _currentCalibrationValid = false;
		/// <summary>
		/// Set by UpdateCalibrationData from the plugin's static validity check; mock mode always
		/// reports true.
		/// </summary>
		public bool CurrentCalibrationValid
		{
			get
			{
				if (ENABLE_MOCK_MODE)
				{
					return true;
				}
				return _currentCalibrationValid;
			}
		}

		public bool IsMockModeEnabled
		{
			get { return ENABLE_MOCK_MODE; }
		}

		/// <summary>
		/// The order matters. The module table and endpoint come first, then the external settings
		/// lookup, which may show a dialog or end the process. The plugin and mock are built next,
		/// then the event subscriptions, then an initial HubState so the labels are filled. Plugin
		/// events are hooked before the monitor starts.
		/// </summary>
		public G3lsHubGrpcClientService(IEventAggregator ea, IApiRestClient apiRestClient)
		{
			this.ModuleLoopingStatus = new Dictionary<ModuleRequestToLoop, bool>();
			this.ModuleLoopingStatus.Add(ModuleRequestToLoop.MODULE_PROFILE_VIEWER, false);
			this.ModuleLoopingStatus.Add(ModuleRequestToLoop.MODULE_REFERENCE_COMPARE, false);
			this.ModuleLoopingStatus.Add(ModuleRequestToLoop.MODULE_CAMERA_ALIGNMENT, false);
			this.ModuleLoopingStatus.Add(ModuleRequestToLoop.MODULE_FULL_CALIBRATION, false);
			this.ModuleLoopingStatus.Add(ModuleRequestToLoop.MODULE_PRE_CALIBRATION, false);
			this.ModuleLoopingStatus.Add(ModuleRequestToLoop.MODULE_MAT_CALIBRATION, false);
			this.ModuleLoopingStatus.Add(ModuleRequestToLoop.MODULE_LOW_LEVEL_CALIBRATION, false);


			
			_currentManufacturingInfo = new ManufacturingInfo();
			// Built once here and handed to the plugin as its handler endpoint.
			LINESCAN_HUB_IP_AND_PORT = $"{LINESCAN_HUB_IP}:{LINESCAN_HUB_PORT}";

			G3LSPluginLogger logger = new G3LSPluginLogger();

			// Each of the three values stays null when the external application is missing or its
			// API call fails.
			var tortaNexSettings = RetrieveTortaNexSettings(apiRestClient);
			float? distanceFromTeeScreenInInches = tortaNexSettings.distanceFromTeeScreenInInches;
			float? trackingWidthInInches = tortaNexSettings.trackingWidthInInches;
			float? trackingPlaneSpacingInInches = tortaNexSettings.trackingPlaneSpacingInInches;

			// Options for the real plugin: shot throttling and swing-handler requirements are off,
			// the game type is Unknown, and the three geometry values may be null.
			TortaNex.Core.Interfaces.IShotHandlerOptions detectorOptions = new TortaNex.Core.Models.ShotHandlerOptions()
			{
				ThrottleShotDetection = false,
				SwingHandlerShotsAllowedRequired = false,
				GameType = TortaNex.Core.Models.GameType.Unknown,
				DistanceFromTeeToScreenInInches = distanceFromTeeScreenInInches,
				TrackingWidthInInches = trackingWidthInInches,
				TrackingPlaneSpacingInInches = trackingPlaneSpacingInInches, 
				HandlerEndpoint = LINESCAN_HUB_IP_AND_PORT
			};

			// The real plugin is constructed even in mock mode; HubInterface simply never returns
			// it then.
			this._hubInterface = new G3LS_Plugin.Gen3LineScanPlugin(logger, detectorOptions);

			this._mockHubInterface = new MockG3lsHubMethods();
			this._eventAggregator = ea;
			// On a published disconnect the cached manufacturing info is replaced with an empty
			// one, so CurrentManufacturingInfo no longer carries the previous hub's values.
			this._eventAggregator.GetEvent<GrpcConnectionChangedEvent>().Subscribe(
				connected =>
				{
					if (!connected)
					{
						this._currentManufacturingInfo = new ManufacturingInfo();
					}
				});

			// Each request is a pair of module and flag. Assigning through the indexer overwrites
			// the entry, so repeated requests for the same module are harmless.
			this._eventAggregator.GetEvent<ModuleLoopingRequestEvent>().Subscribe(
				loopingRequest =>
				{
					/*
					 * Event aggregator event that updates looping status for a module who wants status
					 */
					ModuleRequestToLoop module = loopingRequest.Item1;
					bool isLooping = loopingRequest.Item2;
					this.ModuleLoopingStatus[module] = isLooping;
				});

			this._eventAggregator.GetEvent<UpdateMissingPcCalFileEvent>().Subscribe(
				() =>
				{
					// Lets other code force a recheck of the calibration file without running the
					// whole calibration check.
					this.MissingPcCalFile = IsCalFileMissingFromPc();
				}
			);

			// Assigned before the plugin events are hooked, so HubStateString starts as "Standby"
			// and not "Unknown".
			this.HubState = HubStateEnum.StateStandby;

			// These handlers run on whatever thread the plugin raises its events on; the setters
			// raise PropertyChanged from that thread.
			this.HubInterface.HubStateEventReceived += HandleHubSystemStateChanged;
			this.HubInterface.TrackingStateEventReceived += HandleTrackingStateChanged;
			// Shot-log events are not stored here; the payload is republished unchanged as a
			// ShotLogEvent.
			this.HubInterface.ShotLogEventReceived += (sender, args) => this._eventAggregator.GetEvent<ShotLogEvent>().Publish(args.theEvent);
			// Returns at once; the connection work happens on a pool thread.
			this.StartMonitor();
			if (ENABLE_MOCK_MODE)
			{
				// In mock mode the calibration is loaded right away, while the monitor still has
				// to ping the configured IP before it reaches Ready.
				this.UpdateCalibrationData();
			}
		}

		/// <summary>
		/// Asks the external application's REST client for the simulator configuration, but only
		/// when its executable exists at a fixed path. Any failure routes through ProcessFSCErrors
		/// and leaves the values null. On success the three doubles become nullable floats;
		/// FrameSpacing becomes the tracking plane spacing.
		/// </summary>
		private (float? distanceFromTeeScreenInInches, float? trackingWidthInInches, float? trackingPlaneSpacingInInches) RetrieveTortaNexSettings(IApiRestClient apiRestClient)
		{
			float? distanceFromTeeScreenInInches = null;
			float? trackingWidthInInches = null;
			float? trackingPlaneSpacingInInches = null;

			if (File.Exists("C:\\TORBENIA\\Tools\\FS Core\\FS Core.exe"))
			{
				try
				{
					Log.Record(Log.LineViewLogLevel.DEBUG, Log.LineViewLogCategory.LIFETIME, $"G3lsHubGrpcSerVice.cs: about to call simConfig = apiRestClient.GetSimConfig();");
					var simConfig = apiRestClient.GetSimConfig();

					distanceFromTeeScreenInInches = (float?)simConfig.DistanceFromTeeToScreen;
					trackingWidthInInches = (float?)simConfig.TrackingWidth;
					trackingPlaneSpacingInInches = (float?)simConfig.FrameSpacing;
				}
				catch (Exception ex)
				{
					Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.LIFETIME, $"Failed to get sim config: {ex.Message}");
					// May end the process, depending on the run mode; if it returns, the method
					// carries on with null values.
					ProcessFSCErrors();
				}
			}
			else
			{
				Log.Record(Log.LineViewLogLevel.WARNING, Log.LineViewLogCategory.LIFETIME, $"TortaNex executable is not present. Bypassed calling dim dimensions from TortaNex.");
				ProcessFSCErrors();
			}
			Log.Record(Log.LineViewLogLevel.DEBUG, Log.LineViewLogCategory.LIFETIME, $"FSC API results: distanceFromTeeScreenInInches={distanceFromTeeScreenInInches}  trackingWidthInInches={trackingWidthInInches}  trackingPlaneSpacingInInches={trackingPlaneSpacingInInches}");

			return (distanceFromTeeScreenInInches, trackingWidthInInches, trackingPlaneSpacingInInches);
		}

		/// <summary>
		/// Release mode shows a stop dialog and exits with code 1. Development mode asks Yes or No,
		/// exits on No and continues on Yes. Any other mode only logs. Release is checked first, so
		/// it wins if both flags are set. The dialogs are modal and block the calling constructor.
		/// </summary>
		private void ProcessFSCErrors()
		{
			// This was a condition that deserves a obtrusive user alert followed by harsh closure of app.
			if (Settings.IsModeRelease)
			{
				MessageBox.Show("Failed communicating to TortaNex. Make sure latest TortaNex is installed and running.", $"FS Core not installed or not online.", MessageBoxButton.OK, MessageBoxImage.Stop);

				Log.Record(Log.LineViewLogLevel.DEBUG, Log.LineViewLogCategory.LIFETIME, $"Running in Release Mode. App will forcibly exit.");
				Environment.Exit(1);
			}

			else if (Settings.IsDevelopment)
			{
				string titleStr = $"FS Core not installed or not online.";

				if (MessageBox.Show($"Failed communicating to TortaNex. Make sure latest TortaNex is installed and running.\r\n\r\nDo you want to run LineView with limited functionality?\r\n\r\nNote that shot tracking functionality of Event Viewer or Accuracy Testing will fail.", titleStr, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
				{
					Log.Record(Log.LineViewLogLevel.DEBUG, Log.LineViewLogCategory.LIFETIME, $"Running in Development Mode. User chose to exit.");
					Environment.Exit(1);
				}

				Log.Record(Log.LineViewLogLevel.DEBUG, Log.LineViewLogCategory.LIFETIME, $"Running in Development Mode. User chose to continue.");
			}
			else
			{
				Log.Record(Log.LineViewLogLevel.DEBUG, Log.LineViewLogCategory.LIFETIME, $"Not running in Release or in Development Modes. App continues loading...");
			}
		}


		/// <summary>
		/// Guards the connection state fields. A Mutex belongs to the thread that acquired it, so
		/// each accessor acquires and releases it within a single call on the same thread.
		/// </summary>
		private Mutex _monitorTaskMutex = new Mutex();
		/// <summary>
		/// watches for and handles Disconnect
		/// </summary>
		public void StartMonitor()
		{
			// The monitor task is always running
			Task.Run(() =>
			{
				Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.LIFETIME, $"GRPC Connection Monitor Started...");
				bool looking = true;
				// Keeps the result of the last connect attempt across passes; only the
				// NotConnected case assigns it and the Ready case reads it.
				bool connected = false;

				while (looking)
				{
					// ping at LOOP_INTERVAL_MS
					Thread.Sleep(LOOP_INTERVAL_MS);

					// Each pass handles the current state once and proposes the next one; the
					// change itself is applied after the switch.
					switch (this._connectionState)
					{
						case ConnectionState.Unknown:
							// Unknown always moves to NotConnected on the next pass, so connecting
							// begins about one second after start or after a disconnect.
							this.NextState = ConnectionState.NotConnected;
							break;

						case ConnectionState.NotConnected:
							// Cleared here so a fresh connection starts counting heartbeat
							// failures from zero.
							this._heartbeatErrorCount = 0;
							// If the ping or the initialization fails, the state stays
							// NotConnected and the attempt repeats next pass without publishing
							// anything. A powered-off hub therefore costs one ping timeout per
							// pass.
							if (PingHost(LINESCAN_HUB_IP) == true)
							{
								connected = this.ConnectG3lsHub();
								if (connected == true)
								{
									this.NextState = ConnectionState.Connected;
								}
							}
							break;

						// Entering Connected starts the heartbeat timer at once (due time 0) and
						// starts the raw-data polling loop unless the last one still runs. The
						// state then moves straight on to Ready, so this case runs once per
						// successful connect.
						case ConnectionState.Connected:
							// The Timer reference must be kept in this field, because Heartbeat
							// disposes it through the field when it asks for a disconnect.
							this._heartbeatTimer = new Timer(new TimerCallback(Heartbeat), null, 0, HEARTBEAT_INTERVAL_MS);
							if (!this._rawDataPolling)
							{
								this._rawDataPolling = true;
								Task.Run(() =>
								{
									this.ExecutePollForRawData();
								});
							}
							this._nextConnectionState = ConnectionState.Ready;
							break;

						case ConnectionState.Ready:
							if (connected == false)
							{
								// Shuts the plugin down before falling back to NotConnected, where
								// the ping and connect cycle starts again.
								this.Disconnect();
								this._nextConnectionState = ConnectionState.NotConnected;
							}
							break;

						case ConnectionState.Disconnect:
							// After shutdown the state goes to Unknown. Trace from a heartbeat
							// timeout: Disconnect, Unknown, NotConnected, Connected, then Ready.
							// Each step is one pass, so reconnecting takes at least four seconds
							// after the Disconnect pass. Subscribers receive a false for each of
							// the non-Ready steps.
							this.Disconnect();
							this.NextState = ConnectionState.Unknown;
							break;
					}

					// One publish per actual change; a pass that stays in the same state publishes
					// nothing.
					if (this.NextState != this._connectionState)
					{
						/*
						 * Write out State Change for Debug purposes, and Publish whether we are in a Ready/UnReady state
						 */
						this._connectionState = this.NextState;
						Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.LIFETIME, $"GRPC Connection State: {this._connectionState.ToString()}");
						bool ready = (this._connectionState == ConnectionState.Ready);

						if (ready)
						{
							// if we achieved connection to G3LS, read calibration, check it, and send update about state
							this.UpdateCalibrationData();
							this.UpdateHubFirmwareMatchLocalSwu();
							this._currentManufacturingInfo = this.HubInterface.GetManufacturingInfo(new GetManufacturingInfoRequest()).ManufacturingInfo;
							Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.LIFETIME, $"GRPC Connected to Hub {this._currentManufacturingInfo.SystemSerialNumber}");
						}
						this._eventAggregator.GetEvent<GrpcConnectionChangedEvent>().Publish(ready);
					}
				}
				return;
			});

			return;
		}

		public async void AttachShotLogStream()
		{
			var request = new Google.Protobuf.WellKnownTypes.Empty();
			var shotLogRequest = new GetShotLogStreamRequest();
			await Task.Delay(1000);
		}

		/// <summary>
		/// Forces plugin initialization, and on success runs the full calibration check. An
		/// exception from either step gives false, including one thrown by the calibration check
		/// after initialization had already succeeded.
		/// </summary>
		public bool ConnectG3lsHub()
		{
			bool connected = false;
			try
			{
				if (this.HubInterface.Initialize(true))
				{
					connected = true;
					this.UpdateCalibrationMismatch();
				}
			}
			catch (Exception)
			{
				connected = false;
			}
			return connected;
		}

		/// <summary>
		/// This loop runs until the first exception from the hub call and then stops for good. A
		/// later pass through the Connected state starts a new loop only once this one has stopped;
		/// a loop that outlives a reconnect goes on polling the reconnected hub.
		/// </summary>
		private bool _rawDataPolling;
		/// <summary>
		/// Runs on a pool thread started from the Connected state. Each pass checks the module
		/// table, fetches and publishes at most one raw frame, then waits RawDataPollRate
		/// milliseconds.
		/// </summary>
		private async void ExecutePollForRawData()
		{
			bool looping = true;
			while (looping == true)
			{
				/*
				 * Raw data is only requested while at least one module has registered for looping
				 * through the ModuleLoopingRequestEvent.
				 */

				try
				{
					/*
					 * ModuleLoopingStatus maps each module to whether it currently requests looping.
					 */
					if (this.ModuleLoopingStatus[ModuleRequestToLoop.MODULE_PROFILE_VIEWER] |
						this.ModuleLoopingStatus[ModuleRequestToLoop.MODULE_REFERENCE_COMPARE] |
						this.ModuleLoopingStatus[ModuleRequestToLoop.MODULE_CAMERA_ALIGNMENT] |
						this.ModuleLoopingStatus[ModuleRequestToLoop.MODULE_FULL_CALIBRATION] |
						this.ModuleLoopingStatus[ModuleRequestToLoop.MODULE_PRE_CALIBRATION] |
						this.ModuleLoopingStatus[ModuleRequestToLoop.MODULE_MAT_CALIBRATION] |
						this.ModuleLoopingStatus[ModuleRequestToLoop.MODULE_LOW_LEVEL_CALIBRATION])
					{
						// Reached only while at least one module flag is true. With none set, the
						// loop still wakes every RawDataPollRate milliseconds but makes no hub
						// call. Example: after the profile viewer sends true, at the default of 80
						// ms it requests at most about 12 frames per second.
						Google.Protobuf.WellKnownTypes.Empty request = new Google.Protobuf.WellKnownTypes.Empty();
						var reply = this.HubInterface.GetG3lsRawData(request);

						// With Prism's default publisher-thread option, subscribers run on this
						// pool thread unless they subscribed with another thread option.
						this._eventAggregator.GetEvent<G3lsRawDataEvent>().Publish(reply);
					}
				}
				catch(Exception)
				{
					looping = false;
				}

				// The wait also follows the failing pass, so the loop ends one poll interval after
				// the exception.
				await Task.Delay(this.RawDataPollRate);
			}
			this._rawDataPolling = false;
		}

		/// <summary>
		/// Clears all four status flags first, so each call reflects only the current check. It
		/// then reads the hub's calibration and manufacturing info and lets the plugin classify
		/// them; each result sets at most one flag. Hub call exceptions propagate to the caller,
		/// and ConnectG3lsHub turns them into a failed connect.
		/// </summary>
		public void UpdateCalibrationMismatch()
		{
			this.CalibrationMismatch = false;
			this.NeedToRunCalibration = false; 
			this.SystemError = false;
			this.LastCalibrationFailed = false;

			Torbenia.G3Ls.CalibrationData hubSystemCalibration = this.HubInterface.GetSystemCalibration(new GetSystemCalibrationRequest()).CalibrationData;
			ManufacturingInfo hubManufacturingInfo = this.HubInterface.GetManufacturingInfo(new GetManufacturingInfoRequest()).ManufacturingInfo;

			G3LS_Plugin.IG3lsHubMethods.CalibrationCheckResult calResult = this.HubInterface.CheckCalibrationStatus(hubSystemCalibration, hubManufacturingInfo);

			switch (calResult)
			{
				case G3LS_Plugin.IG3lsHubMethods.CalibrationCheckResult.Valid:
					// Valid means further that the Pc has a Backup and that the Pc Backup passed a System Calibration Comparison with the Hub / Model
					// Unless the PcCalFile is present UI wants to give cause for concern
					this.MissingPcCalFile = IsCalFileMissingFromPc();
					break;

				case G3LS_Plugin.IG3lsHubMethods.CalibrationCheckResult.PcCalibrationMismatch:
					this.CalibrationMismatch = true;
					break;

				case G3LS_Plugin.IG3lsHubMethods.CalibrationCheckResult.RunCalibration:
					this.NeedToRunCalibration = true;
					break;

				case G3LS_Plugin.IG3lsHubMethods.CalibrationCheckResult.SystemError:
				// Unrecognized results are treated like SystemError, so a new result value with no
				// case also raises SystemError.
				default:
					this.SystemError = true;
					break;
			}

			// This should be kept after the main calibration check as this is updating elsewhere if there is an issue
			this.UpdateLastCalibrationFailed();
		}

		/// <summary>
		/// Looks in the common application data folder for mat-calibration upload backups and takes
		/// the newest subfolder by last write time. If its name contains "FAILED" or "WARNING"
		/// (case-sensitive), LastCalibrationFailed becomes true. It never sets false itself, and a
		/// missing or empty folder leaves the flag as the caller reset it.
		/// </summary>
		private void UpdateLastCalibrationFailed()
		{
			string matCalibrationUploadDir = Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
				"EltaZa",
				"G3LS",
				"Calibration",
				"MatCalUploadBackup"
			);

			if (!Directory.Exists(matCalibrationUploadDir))
			{
				return;
			}

			var backupDirectories = new DirectoryInfo(matCalibrationUploadDir)
				.GetDirectories()
				.Select(dir => new { Directory = dir, LastModified = dir.LastWriteTime })
				.OrderByDescending(dir => dir.LastModified)
				.ToList();

			if (backupDirectories.Count == 0)
			{
				return;
			}

			// Safe after the count check; the list is sorted newest first, so this is the most
			// recently written backup. Example: folders "runA" and a newer "runB_FAILED" make the
			// flag true.
			var latestBackupDirectory = backupDirectories
				.FirstOrDefault()
				.Directory;

			if (latestBackupDirectory.Name.Contains("FAILED") || latestBackupDirectory.Name.Contains("WARNING"))
			{
				this.LastCalibrationFailed = true;
			}
		}

		/// <summary>
		/// Only stores the version. The mismatch flag is recomputed on the next transition to
		/// Ready, not here.
		/// </summary>
		public void UpdateLocalSwuVersion(System.Version localSwuVersion)
		{
			this.LocalFirmwareVersion = localSwuVersion;
		}

		/// <summary>
		/// True when the calibration file does not exist at the plugin's fixed path.
		/// </summary>
		private bool IsCalFileMissingFromPc()
		{
			return (File.Exists(G3LSCalibration.CAL_FILE_PATH_STRING) == false) ? true : false;
		}

		/// <summary>
		/// The cast succeeds for both the plugin and the mock; the mock's explicit Shutdown returns
		/// true. The return value is not used.
		/// </summary>
		private void Disconnect()
		{
			((IShotHandler)HubInterface).Shutdown();
		}

		/// <summary>
		/// Ping a host
		/// </summary>
		public static bool PingHost(string nameOrAddress)
		{
			bool pingable = false;
			Ping pinger = null;

			try
			{
				pinger = new Ping();
				PingReply reply = pinger.Send(nameOrAddress, PING_TIMEOUT_MS);
				pingable = reply.Status == IPStatus.Success;
			}
			catch (PingException)
			{
				// Discard PingExceptions and return false
			}
			finally
			{
				if (pinger != null)
				{
					pinger.Dispose();
				}
			}

			return pingable;
		}

		public static System.Version GetHubFirmwareVersionFromString(string hubVersionString)
		{

			return System.Version.Parse(TrimVersionString(hubVersionString));

		}

		/// <summary>
		/// Keeps the first three dot-separated parts and cuts the third at its first non-digit; any
		/// fourth or later part is dropped. The first two parts are passed through unchecked.
		/// </summary>
		private static string TrimVersionString(string inputString)
		{
			string[] parsedStrParts = inputString.Split('.');

			if(parsedStrParts.Length < 3)
			{
				throw new Exception($"Failed to parse {inputString} - split between periods is less than 3");
			}
			string patch = parsedStrParts[2];
			for(int i = 0; i < patch.Length; i++)
			{
				if(!Char.IsDigit(patch[i]))
				{
					patch = patch.Substring(0, i);
					break;
				}
			}
			return $"{parsedStrParts[0]}.{parsedStrParts[1]}.{patch}";
		}

		/// <summary>
		/// Fetches the hub's system calibration, judges it with the plugin's static validity check
		/// even in mock mode, and stores both before raising the event. Hub call exceptions
		/// propagate.
		/// </summary>
		public void UpdateCalibrationData()
		{
			var response = this.HubInterface.GetSystemCalibration(new GetSystemCalibrationRequest());
			this._currentCalibration = response.CalibrationData;
			this._currentCalibrationValid = Gen3LineScanPlugin.IsSystemCalibrationValid(this._currentCalibration);

			// Pass stored calibration anytime received.
			CalibrationEventHandler?.Invoke(this, new CalibrationDataEventArgs(this._currentCalibration, this._currentCalibrationValid));
		}

		private void UpdateHubFirmwareMatchLocalSwu()
		{
			if(!Settings.IsModeRelease)
			{
				this.HubFirmwareVersionMismatchLocalSwuVersion = false;
				return;
			}

			string hubVersionString = this.HubInterface.GetManufacturingInfo(new GetManufacturingInfoRequest()).ManufacturingInfo.HubSoftwareVersions.HubSoftwareVersion;
			this.HubFirmwareVersion = GetHubFirmwareVersionFromString(hubVersionString);

			if (this.LocalFirmwareVersion == null)
			{
				this.HubFirmwareVersionMismatchLocalSwuVersion = false;
			}
			else
			{
				this.HubFirmwareVersionMismatchLocalSwuVersion = (this.HubFirmwareVersion.CompareTo(this.LocalFirmwareVersion) != 0) ? true : false;
			}
		}

		/// <summary>
		/// Runs on a timer pool thread every two seconds. A successful GetTime clears the failure
		/// count. A deadline-exceeded error counts as a failure, and any other exception disposes
		/// the timer and requests a disconnect at once. The monitor loop applies the request on its
		/// next pass.
		/// </summary>
		private void Heartbeat(object info)
		{
			try
			{
				var request = new Empty();
				// The half-second deadline lies well inside the two-second period, so a call that
				// honors it finishes before the next tick.
				var reply = this.HubInterface.GetTime(request, DateTime.UtcNow.AddSeconds(0.5));
				this._heartbeatErrorCount = 0;
			}
			catch (RpcException e) when (e.StatusCode == StatusCode.DeadlineExceeded)
			{
				Log.Record(Log.LineViewLogLevel.WARNING, Log.LineViewLogCategory.LIFETIME, "GRPC Heartbeat failure!");
				this._heartbeatErrorCount++;
				if (this._heartbeatErrorCount > MAX_HEARTBEAT_FAILURES)
				{
					// Disposing stops further ticks; the monitor creates a new timer on the next
					// entry to Connected.
					this._heartbeatTimer.Dispose();
					this.NextState = ConnectionState.Disconnect;
					Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.LIFETIME, "GRPC Heartbeat timed out!  Disconnecting channels...");
				}
			}
			catch (Exception e)
			{
				Log.Record(Log.LineViewLogLevel.WARNING, Log.LineViewLogCategory.LIFETIME, "GRPC Heartbeat error: ! " + e.Message);
				this._heartbeatTimer.Dispose();
				this.NextState = ConnectionState.Disconnect;
			}
		}

		/// <summary>
		/// Forwards plugin hub-state events into the HubState setter, which updates the label, the
		/// detailed-tracking flag and the button state.
		/// </summary>
		private void HandleHubSystemStateChanged(object sender, HubStateEventArgs args)
		{
			this.HubState = args.theEvent;
		}

		/// <summary>
		/// Forwards plugin tracking-state events into the TrackingState setter, which updates the
		/// brush and the label.
		/// </summary>
		private void HandleTrackingStateChanged(object sender, TrackingStateEventArgs args)
		{
			this.TrackingState = args.theEvent;
		}

		/// <summary>
		/// Exceptions from the hub call never leave this method. On failure it logs, shows a
		/// blocking message box and returns a new empty response, which the caller receives just as
		/// it would a real one.
		/// </summary>
		public SetTrackingModeResponse SetTrackingMode(SetTrackingModeRequest setTrackingModeRequest)
		{
			SetTrackingModeResponse response = new SetTrackingModeResponse();
			try
			{
				response = this.HubInterface.SetTrackingMode(setTrackingModeRequest);
			}
			catch (Exception ex)
			{
				Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.LIFETIME, $"Failed to set tracking mode: {ex.Message}");
				MessageBox.Show("Failed to set tracking mode - check cameras are powered and connected", "Failed to Set Tracking Mode", MessageBoxButton.OK, MessageBoxImage.Stop);
			}

			
			return response;
		}

		/// <summary>
		/// True only when the MockHubConnection setting parses as a boolean true. bool.TryParse
		/// ignores case, so "TRUE" enables mock mode. A missing, empty or unparsable value gives
		/// false.
		/// </summary>
		private static bool GetEnableMockModeFromConfig()
		{
			try
			{
				return bool.TryParse(ConfigurationManager.AppSettings["MockHubConnection"], out bool enabled) && enabled;
			}
			catch
			{
				// Default to false if anything goes wrong or the setting isn't present
				return false;
			}
		}

		private class MockG3lsHubMethods : G3LS_Plugin.IG3lsHubMethods
		{


			/// <summary>
			/// None of these events is raised anywhere in the class, so subscribers are stored and
			/// never called.
			/// </summary>
			public event EventHandler<G3LS_Plugin.G3lsShotEventArgs> G3lsShotDataReceived;
			public event EventHandler<G3LS_Plugin.PlaneEventArgs> Plane1EventReceived;
			public event EventHandler<G3LS_Plugin.PlaneEventArgs> Plane2EventReceived;
			public event EventHandler<G3LS_Plugin.ShotLogEventArgs> ShotLogEventReceived;
			public event EventHandler<G3LS_Plugin.CameraEventArgs> CameraEventReceived;
			public event EventHandler<G3LS_Plugin.HubStateEventArgs> HubStateEventReceived;
			public event EventHandler<G3LS_Plugin.TrackingStateEventArgs> TrackingStateEventReceived;
			public event EventHandler<G3LS_Plugin.DetailedShotDataEventArgs> DetailedShotDataReceived;

			/// <summary>
			/// The explicit IShotHandler event has empty accessors, so subscriptions through that
			/// interface are discarded.
			/// </summary>
			event EventHandler<ReceivedShotDataEventArgs> IShotHandler.ShotDataReceived
			{
				add { }
				remove { }
			}


			/// <summary>
			/// All stream start and stop methods do nothing, because the mock has no streams to
			/// open.
			/// </summary>
			public void StartShotStream()
			{
				// Mock method implementation
			}

			public void StopShotStream()
			{
				// Mock method implementation
			}

			public void StartPlaneEventStream()
			{
				// Mock method implementation
			}

			public void StopPlaneEventStream()
			{
				// Mock method implementation
			}

			public void StartShotLogEventStream()
			{
				// Mock method implementation
			}

			public void StopShotLogEventStream()
			{
				// Mock method implementation
			}

			public void StartCameraEventStream()
			{
				// Mock method implementation
			}

			public void StopCameraEventStream()
			{
				// Mock method implementation
			}

			public void StartCombinedShotDataEventStream()
			{
				// Mock method implementation
			}

			public void StopCombinedShotDataEventStream()
			{
				// Mock method implementation
			}

			public void StartHubStateEventStream()
			{
				// Mock method implementation
			}

			public void StopHubStateEventStream()
			{
				// Mock method implementation
			}

			public void StartDetailedShotEventStream()
			{
				// Mock method implementation
			}

			public void StopDetailedShotEventStream()
			{
				// Mock method implementation
			}

			/// <summary>
			/// Always succeeds, so in mock mode ConnectG3lsHub succeeds once the ping to the
			/// configured IP does.
			/// </summary>
			public bool Initialize(bool forceInitialize = false)
			{
				return true;
			}

			public void Shutdown()
			{
				// Mock method implementation
			}

			/// <summary>
			/// Ignores the deadline and returns the current UTC time, so heartbeats never fail in
			/// mock mode.
			/// </summary>
			public Timestamp GetTime(Empty request, DateTime? deadline = null)
			{
				return Timestamp.FromDateTime(DateTime.UtcNow);
			}

			public Empty SetTime(Timestamp request)
			{
				return new Empty();
			}

			public GetSystemConfigurationResponse GetSystemConfiguration(GetSystemConfigurationRequest request)
			{
				return new GetSystemConfigurationResponse();
			}

			public SetSystemConfigurationResponse SetSystemConfiguration(SetSystemConfigurationRequest request)
			{
				return new SetSystemConfigurationResponse();
			}

			/// <summary>
			/// Fixed serial number and version "1.0.0"; in release mode the firmware check parses
			/// this into 1.0.0.
			/// </summary>
			public GetManufacturingInfoResponse GetManufacturingInfo(GetManufacturingInfoRequest request)
			{
				return new GetManufacturingInfoResponse
				{
					ManufacturingInfo = new ManufacturingInfo
					{
						SystemSerialNumber = "MOCK-HUB-001",
						HubSoftwareVersions = new HubSoftwareVersions
						{
							HubSoftwareVersion = "1.0.0"
						}
					}
				};
			}

			public SetManufacturingInfoResponse SetManufacturingInfo(SetManufacturingInfoRequest request)
			{
				return new SetManufacturingInfoResponse();
			}

			public ClientConnectResponse ClientConnect(ClientConnectRequest request)
			{
				return new ClientConnectResponse();
			}

			public ClientDisconnectResponse ClientDisconnect(ClientDisconnectRequest request)
			{
				return new ClientDisconnectResponse();
			}

			public GetShotLogStreamResponse GetShotLogStream(GetShotLogStreamRequest request)
			{
				return new GetShotLogStreamResponse
				{
					ShotLog = new ShotLog()
				};
			}

			/// <summary>
			/// Builds two 2048-byte lines. c1 repeats 0 to 255, and c2 is c1 shifted by 128 modulo
			/// 256. Examples: index 0 gives 0 and 128, index 200 gives 200 and 72, index 300 gives
			/// 44 and 172. FrameNumber is always 1.
			/// </summary>
			public G3lsRawData GetG3lsRawData(Empty request)
			{
				const int lineLength = 2048;
				
				// raw testing alternate line colors for camera 1 (c1Line) and camera 2 (c2Line)
				byte[] c1Line = new byte[lineLength];   // Camera 1 - C1Line (Port 0) - Odd line (1-indexed)
				byte[] c2Line = new byte[lineLength];   // Camera 2 - C2Line (Port 1) - Even line (1-indexed)
				
				// Fill lines with alternating patterns for visualization
				for (int i = 0; i < lineLength; i++)
				{
					// Camera 1: ascending gradient
					c1Line[i] = (byte)(i % 256);
					
					// Camera 2: descending gradient (inverted)
					c2Line[i] = (byte)((i + 128) % 256);
				}
				
				// ByteString.CopyFrom copies the arrays, so each call returns independent buffers.
				return new G3lsRawData
				{
					FrameNumber = 1,
					LineLengthPx = lineLength,
					C1Line = Google.Protobuf.ByteString.CopyFrom(c1Line),
					C2Line = Google.Protobuf.ByteString.CopyFrom(c2Line),
				};
			}

			public StartRingBufferDumpResponse StartRingBufferDump(StartRingBufferDumpRequest request)
			{
				return new StartRingBufferDumpResponse();
			}

			public StopRingBufferDumpResponse StopRingBufferDump(StopRingBufferDumpRequest request)
			{
				return new StopRingBufferDumpResponse();
			}

			public GetBaselineResponse GetBaseline(GetBaselineRequest request)
			{
				return new GetBaselineResponse();
			}

			public SetBaselineResponse SetBaseline(SetBaselineRequest request)
			{
				return new SetBaselineResponse();
			}

			/// <summary>
			/// Reports four cameras, each covering the full pixel range 0 to 2047 with the same
			/// threshold and all options enabled.
			/// </summary>
			public GetCameraConfigurationResponse GetCameraConfiguration(GetCameraConfigurationRequest request)
			{
				return new GetCameraConfigurationResponse
				{
					CameraConfiguration =
					{
						new CameraConfiguration
						{
							CameraSelect = CameraSelection.Camera1,
							StartPixel = 0,
							StopPixel = 2047,
							TriggerThreshold = 128,
							TruncateEnabled = true,
							ComparatorEnabled = true,
							EndOfLineInterruptEnabled = true,
							TriggerInterruptEnabled = true
						},
						new CameraConfiguration
						{
							CameraSelect = CameraSelection.Camera2,
							StartPixel = 0,
							StopPixel = 2047,
							TriggerThreshold = 128,
							TruncateEnabled = true,
							ComparatorEnabled = true,
							EndOfLineInterruptEnabled = true,
							TriggerInterruptEnabled = true
						},
						new CameraConfiguration
						{
							CameraSelect = CameraSelection.Camera3,
							StartPixel = 0,
							StopPixel = 2047,
							TriggerThreshold = 128,
							TruncateEnabled = true,
							ComparatorEnabled = true,
							EndOfLineInterruptEnabled = true,
							TriggerInterruptEnabled = true
						},
						new CameraConfiguration
						{
							CameraSelect = CameraSelection.Camera4,
							StartPixel = 0,
							StopPixel = 2047,
							TriggerThreshold = 128,
							TruncateEnabled = true,
							ComparatorEnabled = true,
							EndOfLineInterruptEnabled = true,
							TriggerInterruptEnabled = true
						}
					}
				};
			}

			public SetCameraConfigurationResponse SetCameraConfiguration(SetCameraConfigurationRequest request)
			{
				return new SetCameraConfigurationResponse();
			}

			public GetCameraBoardInfoResponse GetCameraBoardInfo(GetCameraBoardInfoRequest request)
			{
				return new GetCameraBoardInfoResponse();
			}

			public GetTrackingModeResponse GetTrackingMode(GetTrackingModeRequest request)
			{
				return new GetTrackingModeResponse
				{
					TrackingMode = TrackingMode.NormalTracking
				};
			}

			public SetTrackingModeResponse SetTrackingMode(SetTrackingModeRequest request)
			{
				return new SetTrackingModeResponse();
			}

			/// <summary>
			/// Wraps already completed tasks with a success status and empty metadata, so awaiting
			/// the call finishes immediately.
			/// </summary>
			public AsyncUnaryCall<SetTrackingModeResponse> SetTrackingModeAsync(SetTrackingModeRequest request)
			{
				return new AsyncUnaryCall<SetTrackingModeResponse>(
					Task.FromResult(new SetTrackingModeResponse()),
					Task.FromResult(new Metadata()),
					() => { return Status.DefaultSuccess; },
					() => { return new Metadata(); },
					() => { }
				);
			}

			/// <summary>
			/// Always reports Standby, matching the mock-mode value of the HubState getter.
			/// </summary>
			public GetCurrentHubSystemStateResponse GetCurrentHubSystemState(GetCurrentHubSystemStateRequest request)
			{
				return new GetCurrentHubSystemStateResponse
				{
					HubSystemState = HubStateEnum.StateStandby
				};
			}

			/// <summary>
			/// Holds the last calibration passed to SetSystemCalibration, so a set followed by a
			/// get returns the same object reference.
			/// </summary>
			CalibrationData lastSetCalibrationData = null;
			public SetSystemCalibrationResponse SetSystemCalibration(SetSystemCalibrationRequest request)
			{
				lastSetCalibrationData = request.CalibrationData;
				return new SetSystemCalibrationResponse();
			}

			/// <summary>
			/// Returns the stored calibration once one has been set; before that it returns the
			/// fixed sample below.
			/// </summary>
			public GetSystemCalibrationResponse GetSystemCalibration(GetSystemCalibrationRequest request)
			{
				if (lastSetCalibrationData != null)
				{
					return new GetSystemCalibrationResponse { CalibrationData = lastSetCalibrationData };
				}
				return new GetSystemCalibrationResponse
				{
					CalibrationData = new CalibrationData
					{
						CameraSettings = new CameraSettings
						{
							Port = 0,
							Mode = 0,
							CeilingMounted = false,
							GolfChannelMode = false,
							HLO = 396,
							VLO = 416,
							FloorOffset = 0,
							C1StartPixel = 100,
							C1StopPixel = 1100,
							C2StartPixel = 100,
							C2StopPixel = 1100,
							C3StartPixel = 100,
							C3StopPixel = 1100,
							C4StartPixel = 100,
							C4StopPixel = 1100,
							Threshold = 20,
							BaselineOffset = 20,
							MinPixelLength = 5,
							TriggerThreshold = 4,
							LeftSideGain = 0,
							RightSideGain = 0,
							Encrypted = false,
							FastTrigger = 0
						},
						Plane1Settings = new Plane1Settings
						{
							P1Width = 14400,
							P1Height = 10800,
							XOrigin = 6804,
							YOrigin = 0,
							GolfChannelDistanceBetweenCamsP1P2 = 0,
							GolfChannelP1Height = 0,
							P1ScalingFactorY = 1
						},
						Plane2Settings = new Plane2Settings
						{
							GolfChannelP2Height = 0,
							P2ScalingFactorY = 1
						},
						Plane3Settings = new Plane3Settings
						{
							P3Width = 12000,
							P3Height = 12400,
							P3Offset = 0
						},
						DistancesSettings = new DistancesSettings
						{
							P1P2Distance = 4000,
							P2P3Distance = 2000,
							CurvedScreenDepth = 0
						},
						MaxObjectSizeSettings = new MaxObjectSizeSettings
						{
							Baseball = 600,
							Basketball = 1200,
							Golf = 350,
							Soccer = 1200,
							Hockey = 500,
							Football = 1000,
							Other = 1000
						},
						TimeoutSettings = new TimeoutSettings
						{
							PlaneInMilliseconds = 500,
							SamePlaneTimeoutMilliseconds = 200,
							EventInMilliseconds = 1000,
							FullShotTimeoutMilliseconds = 1000,
							PuttsInMilliseconds = 0,
							CameraSyncInTicks = 325
						},
						BallSpeedSettings = new BallSpeedSettings
						{
							VerticalAngleScaler050 = 0,
							VerticalAngleScaler5075 = 0,
							VerticalAngleScaler75100 = 0,
							VerticalAngleScaler100125 = 0,
							VerticalAngleScaler125150 = 0,
							VerticalAngleScaler150Up = 0,
							SpeedVectorScaler050 = 0,
							SpeedVectorScaler5075 = 0,
							SpeedVectorScaler75100 = 0,
							SpeedVectorScaler100125 = 0,
							SpeedVectorScaler125150 = 0,
							SpeedVectorScaler150Up = 0,
							DhBallSpeedFirstRampCoef = 0,
							DhBallSpeedSecondRampCoef = 0
						},
						PuttingSettings = new PuttingSettings
						{
							RollP1MaxHeight = 500,
							RollP2MaxHeight = 500,
							RollMaxVelocity = 25,
							PuttingModeNotRequired = false
						},
						Camera1CalData = new CameraCalData
						{
							NumCameraCurvePoints = 13,
							CameraCurve =
							{
								new CalCurvePoint { FPixel = 181, FAngle = 7.125438213f },
								new CalCurvePoint { FPixel = 263, FAngle = 15.14543819f },
								new CalCurvePoint { FPixel = 342, FAngle = 22.60543823f },
								new CalCurvePoint { FPixel = 415, FAngle = 29.33543777f },
								new CalCurvePoint { FPixel = 496, FAngle = 36.77543640f },
								new CalCurvePoint { FPixel = 535, FAngle = 40.44543839f },
								new CalCurvePoint { FPixel = 583, FAngle = 44.75543976f },
								new CalCurvePoint { FPixel = 639, FAngle = 49.83543777f },
								new CalCurvePoint { FPixel = 704, FAngle = 55.80543899f },
								new CalCurvePoint { FPixel = 781, FAngle = 62.75543976f },
								new CalCurvePoint { FPixel = 867, FAngle = 70.70543670f },
								new CalCurvePoint { FPixel = 961, FAngle = 79.49543762f },
								new CalCurvePoint { FPixel = 1057, FAngle = 88.81543731f }
							}
						},
						Camera2CalData = new CameraCalData
						{
							NumCameraCurvePoints = 13,
							CameraCurve =
							{
								new CalCurvePoint { FPixel = 178, FAngle = 7.619256019f },
								new CalCurvePoint { FPixel = 261, FAngle = 15.58925628f },
								new CalCurvePoint { FPixel = 339, FAngle = 22.98925591f },
								new CalCurvePoint { FPixel = 411, FAngle = 29.65925598f },
								new CalCurvePoint { FPixel = 492, FAngle = 37.08925628f },
								new CalCurvePoint { FPixel = 533, FAngle = 40.75925445f },
								new CalCurvePoint { FPixel = 581, FAngle = 45.05925750f },
								new CalCurvePoint { FPixel = 638, FAngle = 50.12925720f },
								new CalCurvePoint { FPixel = 706, FAngle = 56.06925582f },
								new CalCurvePoint { FPixel = 781, FAngle = 62.96925735f },
								new CalCurvePoint { FPixel = 866, FAngle = 70.82925415f },
								new CalCurvePoint { FPixel = 959, FAngle = 79.51925659f },
								new CalCurvePoint { FPixel = 1055, FAngle = 88.71925354f }
							}
						},
						Camera3CalData = new CameraCalData
						{
							NumCameraCurvePoints = 13,
							CameraCurve =
							{
								new CalCurvePoint { FPixel = 184, FAngle = 7.614283084f },
								new CalCurvePoint { FPixel = 267, FAngle = 15.58428287f },
								new CalCurvePoint { FPixel = 345, FAngle = 22.98428345f },
								new CalCurvePoint { FPixel = 418, FAngle = 29.65428352f },
								new CalCurvePoint { FPixel = 499, FAngle = 37.08428192f },
								new CalCurvePoint { FPixel = 539, FAngle = 40.75428390f },
								new CalCurvePoint { FPixel = 587, FAngle = 45.05428314f },
								new CalCurvePoint { FPixel = 644, FAngle = 50.12428283f },
								new CalCurvePoint { FPixel = 712, FAngle = 56.06428146f },
								new CalCurvePoint { FPixel = 786, FAngle = 62.96428298f },
								new CalCurvePoint { FPixel = 872, FAngle = 70.82427978f },
								new CalCurvePoint { FPixel = 965, FAngle = 79.51428222f },
								new CalCurvePoint { FPixel = 1060, FAngle = 88.71428680f }
							}
						},
						Camera4CalData = new CameraCalData
						{
							NumCameraCurvePoints = 13,
							CameraCurve =
							{
								new CalCurvePoint { FPixel = 184, FAngle = 7.117124557f },
								new CalCurvePoint { FPixel = 266, FAngle = 15.13712501f },
								new CalCurvePoint { FPixel = 345, FAngle = 22.59712410f },
								new CalCurvePoint { FPixel = 418, FAngle = 29.32712555f },
								new CalCurvePoint { FPixel = 498, FAngle = 36.76712417f },
								new CalCurvePoint { FPixel = 537, FAngle = 40.43712615f },
								new CalCurvePoint { FPixel = 585, FAngle = 44.74712371f },
								new CalCurvePoint { FPixel = 641, FAngle = 49.82712554f },
								new CalCurvePoint { FPixel = 706, FAngle = 55.79712295f },
								new CalCurvePoint { FPixel = 782, FAngle = 62.74712371f },
								new CalCurvePoint { FPixel = 868, FAngle = 70.69712829f },
								new CalCurvePoint { FPixel = 961, FAngle = 79.48712158f },
								new CalCurvePoint { FPixel = 1057, FAngle = 88.80712127f }
							}
						},
						CalibrationDate = Timestamp.FromDateTime(DateTime.Parse("2024-08-15T13:53:49.627463300Z").ToUniversalTime())
					}
				};
			}

			public GetActiveClubResponse GetActiveClub(GetActiveClubRequest request)
			{
				return new GetActiveClubResponse();
			}

			public SetActiveClubResponse SetActiveClub(SetActiveClubRequest request)
			{
				return new SetActiveClubResponse();
			}

			public SetTrackingLEDsResponse SetTrackingLEDs(SetTrackingLEDsRequest request)
			{
				return new SetTrackingLEDsResponse();
			}

			public SetCameraSignalOffsetResponse SetCameraSignalOffset(SetCameraSignalOffsetRequest request)
			{
				return new SetCameraSignalOffsetResponse();
			}

			public GetHubLogLevelResponse GetHubLogLevel(GetHubLogLevelRequest request)
			{
				return new GetHubLogLevelResponse
				{
					SyslogLevel = SysLogLevel.Information
				};
			}

			public SetHubLogLevelResponse SetHubLogLevel(SetHubLogLevelRequest request)
			{
				return new SetHubLogLevelResponse();
			}

			public SendRgbTestCommandResponse SendRgbTestCommand(SendRgbTestCommandRequest request)
			{
				return new SendRgbTestCommandResponse();
			}

			public SetShotGeneratorConfigurationResponse SetShotGeneratorConfiguration(SetShotGeneratorConfigurationRequest request)
			{
				return new SetShotGeneratorConfigurationResponse();
			}

			public SetCameraPowerControlResponse SetCameraPowerControl(SetCameraPowerControlRequest request)
			{
				return new SetCameraPowerControlResponse();
			}

			public SavePreCalibrationDataResponse SavePreCalibrationData(SavePreCalibrationDataRequest request)
			{
				return new SavePreCalibrationDataResponse();
			}

			/// <summary>
			/// Ignores the request and always returns this fixed pre-calibration; it is not tied to
			/// SavePreCalibrationData or to the stored system calibration.
			/// </summary>
			public RetrievePreCalibrationDataResponse RetrievePreCalibrationData(RetrievePreCalibrationDataRequest request)
			{
				return new RetrievePreCalibrationDataResponse
				{
					PreCalibrationData = new PreCalibrationData
					{
						CalibrationData = new CalibrationData
						{
							CameraSettings = new CameraSettings
							{
								Port = 0,
								Mode = 0,
								CeilingMounted = false,
								GolfChannelMode = false,
								HLO = 396,
								VLO = 416,
								FloorOffset = 0,
								C1StartPixel = 100,
								C1StopPixel = 1100,
								C2StartPixel = 100,
								C2StopPixel = 1100,
								C3StartPixel = 100,
								C3StopPixel = 1100,
								C4StartPixel = 100,
								C4StopPixel = 1100,
								Threshold = 20,
								BaselineOffset = 20,
								MinPixelLength = 5,
								TriggerThreshold = 5,
								LeftSideGain = 0,
								RightSideGain = 0,
								Encrypted = false,
								FastTrigger = 0
							},
							Plane1Settings = new Plane1Settings
							{
								P1Width = 10728,
								P1Height = 7795,
								XOrigin = 0,
								YOrigin = 0,
								GolfChannelDistanceBetweenCamsP1P2 = 0,
								GolfChannelP1Height = 0,
								P1ScalingFactorY = 1
							},
							Plane2Settings = new Plane2Settings
							{
								GolfChannelP2Height = 0,
								P2ScalingFactorY = 1
							},
							Plane3Settings = new Plane3Settings
							{
								P3Width = 10,
								P3Height = 10,
								P3Offset = 0
							},
							DistancesSettings = new DistancesSettings
							{
								P1P2Distance = 4000,
								P2P3Distance = 10,
								CurvedScreenDepth = 0
							},
							MaxObjectSizeSettings = new MaxObjectSizeSettings
							{
								Baseball = 600,
								Basketball = 1200,
								Golf = 350,
								Soccer = 1200,
								Hockey = 500,
								Football = 1000,
								Other = 1000
							},
							TimeoutSettings = new TimeoutSettings
							{
								PlaneInMilliseconds = 500,
								SamePlaneTimeoutMilliseconds = 500,
								EventInMilliseconds = 1000,
								FullShotTimeoutMilliseconds = 1000,
								PuttsInMilliseconds = 0,
								CameraSyncInTicks = 325
							},
							BallSpeedSettings = new BallSpeedSettings
							{
								VerticalAngleScaler050 = 0,
								VerticalAngleScaler5075 = 0,
								VerticalAngleScaler75100 = 0,
								VerticalAngleScaler100125 = 0,
								VerticalAngleScaler125150 = 0,
								VerticalAngleScaler150Up = 0,
								SpeedVectorScaler050 = 0,
								SpeedVectorScaler5075 = 0,
								SpeedVectorScaler75100 = 0,
								SpeedVectorScaler100125 = 0,
								SpeedVectorScaler125150 = 0,
								SpeedVectorScaler150Up = 0,
								DhBallSpeedFirstRampCoef = 0,
								DhBallSpeedSecondRampCoef = 0
							},
							PuttingSettings = new PuttingSettings
							{
								RollP1MaxHeight = 0,
								RollP2MaxHeight = 0,
								RollMaxVelocity = 0,
								PuttingModeNotRequired = false
							},
							Camera1CalData = new CameraCalData
							{
								NumCameraCurvePoints = 13,
								CameraCurve =
								{
									new CalCurvePoint { FPixel = 181, FAngle = 7.099999905f },
									new CalCurvePoint { FPixel = 263, FAngle = 15.11999989f },
									new CalCurvePoint { FPixel = 342, FAngle = 22.57999992f },
									new CalCurvePoint { FPixel = 415, FAngle = 29.30999947f },
									new CalCurvePoint { FPixel = 496, FAngle = 36.75f },
									new CalCurvePoint { FPixel = 535, FAngle = 40.41999817f },
									new CalCurvePoint { FPixel = 583, FAngle = 44.72999954f },
									new CalCurvePoint { FPixel = 639, FAngle = 49.81000137f },
									new CalCurvePoint { FPixel = 704, FAngle = 55.77999878f },
									new CalCurvePoint { FPixel = 781, FAngle = 62.72999954f },
									new CalCurvePoint { FPixel = 867, FAngle = 70.68000030f },
									new CalCurvePoint { FPixel = 961, FAngle = 79.47000122f },
									new CalCurvePoint { FPixel = 1057, FAngle = 88.79000091f }
								}
							},
							Camera2CalData = new CameraCalData
							{
								NumCameraCurvePoints = 13,
								CameraCurve =
								{
									new CalCurvePoint { FPixel = 178, FAngle = 7.599999905f },
									new CalCurvePoint { FPixel = 261, FAngle = 15.56999969f },
									new CalCurvePoint { FPixel = 339, FAngle = 22.96999931f },
									new CalCurvePoint { FPixel = 411, FAngle = 29.63999939f },
									new CalCurvePoint { FPixel = 492, FAngle = 37.06999969f },
									new CalCurvePoint { FPixel = 533, FAngle = 40.7400016f },
									new CalCurvePoint { FPixel = 581, FAngle = 45.04000091f },
									new CalCurvePoint { FPixel = 638, FAngle = 50.11000061f },
									new CalCurvePoint { FPixel = 706, FAngle = 56.04999923f },
									new CalCurvePoint { FPixel = 781, FAngle = 62.95000076f },
									new CalCurvePoint { FPixel = 866, FAngle = 70.80999755f },
									new CalCurvePoint { FPixel = 959, FAngle = 79.5f },
									new CalCurvePoint { FPixel = 1055, FAngle = 88.69999694f }
								}
							},
							Camera3CalData = new CameraCalData
							{
								NumCameraCurvePoints = 13,
								CameraCurve =
								{
									new CalCurvePoint { FPixel = 184, FAngle = 7.599999905f },
									new CalCurvePoint { FPixel = 267, FAngle = 15.56999969f },
									new CalCurvePoint { FPixel = 345, FAngle = 22.96999931f },
									new CalCurvePoint { FPixel = 418, FAngle = 29.63999939f },
									new CalCurvePoint { FPixel = 499, FAngle = 37.06999969f },
									new CalCurvePoint { FPixel = 539, FAngle = 40.7400016f },
									new CalCurvePoint { FPixel = 587, FAngle = 45.04000091f },
									new CalCurvePoint { FPixel = 644, FAngle = 50.11000061f },
									new CalCurvePoint { FPixel = 712, FAngle = 56.04999923f },
									new CalCurvePoint { FPixel = 786, FAngle = 62.95000076f },
									new CalCurvePoint { FPixel = 872, FAngle = 70.80999755f },
									new CalCurvePoint { FPixel = 965, FAngle = 79.5f },
									new CalCurvePoint { FPixel = 1060, FAngle = 88.69999694f }
								}
							},
							Camera4CalData = new CameraCalData
							{
								NumCameraCurvePoints = 13,
								CameraCurve =
								{
									new CalCurvePoint { FPixel = 184, FAngle = 7.099999905f },
									new CalCurvePoint { FPixel = 266, FAngle = 15.11999989f },
									new CalCurvePoint { FPixel = 345, FAngle = 22.57999992f },
									new CalCurvePoint { FPixel = 418, FAngle = 29.30999947f },
									new CalCurvePoint { FPixel = 498, FAngle = 36.75f },
									new CalCurvePoint { FPixel = 537, FAngle = 40.41999817f },
									new CalCurvePoint { FPixel = 585, FAngle = 44.72999954f },
									new CalCurvePoint { FPixel = 641, FAngle = 49.81000137f },
									new CalCurvePoint { FPixel = 706, FAngle = 55.77999878f },
									new CalCurvePoint { FPixel = 782, FAngle = 62.72999954f },
									new CalCurvePoint { FPixel = 868, FAngle = 70.68000030f },
									new CalCurvePoint { FPixel = 961, FAngle = 79.47000122f },
									new CalCurvePoint { FPixel = 1057, FAngle = 88.79000091f }
								}
							},
							CalibrationDate = Timestamp.FromDateTime(DateTime.Parse("2023-04-20T16:10:39.078894700Z").ToUniversalTime())
						},
						FloorMarkers =
						{
							new Marker { Distance = 1200 },
							new Marker { Distance = 2400 },
							new Marker { Distance = 3600 },
							new Marker { Distance = 4800 }
						},
						WallMarkers =
						{
							new Marker { Distance = 6000 },
							new Marker { Distance = 4500 },
							new Marker { Distance = 3000 },
							new Marker { Distance = 1500 }
						}
					}
				};
			}

			/// <summary>
			/// Both validity checks accept any input, null included.
			/// </summary>
			public bool IsSystemCalibrationValid(CalibrationData calibrationData)
			{
				return true;
			}

			public bool IsPreCalibrationValid(PreCalibrationData preCalibrationData)
			{
				return true;
			}

			/// <summary>
			/// Always Valid, so in mock mode UpdateCalibrationMismatch always takes the Valid
			/// branch and only rechecks the calibration file on the PC.
			/// </summary>
			public G3LS_Plugin.IG3lsHubMethods.CalibrationCheckResult CheckCalibrationStatus(CalibrationData hubSystemCalibration, ManufacturingInfo hubManufacturingInfo)
			{
				return G3LS_Plugin.IG3lsHubMethods.CalibrationCheckResult.Valid;
			}

			/// <summary>
			/// The backup writers do nothing, so the backup getters below never return what was
			/// passed in.
			/// </summary>
			public void BackupSystemCalibrationToPc(CalibrationData systemCalibrationData)
			{
				// Mock method implementation
			}

			public void BackupPreCalibrationToPc(PreCalibrationData preCalibrationData)
			{
				// Mock method implementation
			}

			public void BackupManufacturingInfoToPc(ManufacturingInfo manufacturingnInfo)
			{
				// Mock method implementation
			}

			/// <summary>
			/// Returns an empty calibration whatever has been backed up or set.
			/// </summary>
			public CalibrationData GetPcBackupSystemCalibration()
			{
				return new CalibrationData();
			}

			public PreCalibrationData GetPcBackupPreCalibration()
			{
				return new PreCalibrationData();
			}

			/// <summary>
			/// Returns the same serial number and version as GetManufacturingInfo.
			/// </summary>
			public ManufacturingInfo GetPcBackupManufacturingInfo()
			{
				return new ManufacturingInfo
				{
					SystemSerialNumber = "MOCK-HUB-001",
					HubSoftwareVersions = new HubSoftwareVersions
					{
						HubSoftwareVersion = "1.0.0"
					}
				};
			}

			// Mock IShotHandler properties and methods
			public string DetectionType => "Gen3Linescan";
			/// <summary>
			/// Fixed IShotHandler state: always initialized, connected and calibrated, and never
			/// waiting or tracking.
			/// </summary>
			public bool IsInitialized => true;
			public bool IsWaitingForShot => false;
			public bool IsInSimulationMode { get; set; } = false;
			public bool IsSwingHandlerCameraAvailable => true;
			public bool StopWaitingForShotAfterShot => true;
			public string Accuracy => "High";

			// Mock IShotHandler events
			#pragma warning disable 67
			public event EventHandler ShotDataReceived;
			#pragma warning restore 67


			// Mock IShotHandler methods
			public bool Initialize()
			{
				return true;
			}

			public bool StartWaitingForShot()
			{
				return true;
			}

			public bool StopWaitingForShot()
			{
				return true;
			}

			public void SetSwingHandler(object swingHandler)
			{
				// Mock method implementation
			}

			public bool InjectSimulatedShot(object shotMessage, object shotDetectedEvent = null)
			{
				return true;
			}

			public void OnShotDataReceived(object e)
			{
				// Mock method implementation
			}

			public void Dispose()
			{
				// Mock method implementation
			}

			/// <summary>
			/// This is the Shutdown that the service's Disconnect reaches through its IShotHandler
			/// cast.
			/// </summary>
			bool IShotHandler.Shutdown()
			{
				return true;
			}

			public void SetSwingHandler(TortaNex.Core.Interfaces.ISwingHandler swingHandler)
			{
				// Mock method implementation
			}

			public bool InjectSimulatedShot(ShotMessage shotMessage, ShotDetectedEvent shotDetectedEvent = null)
			{
				return true;
			}

			public void OnShotDataReceived(ReceivedShotDataEventArgs e)
			{
				// Mock method implementation
			}

			public bool IsTracking => false;

			public bool IsCalibrated => true;

			public bool IsConnected => true;

			/// <summary>
			/// The explicit interface members return the default enum values, while the public
			/// string and text members above return fixed strings.
			/// </summary>
			ShotDetectionType IShotHandler.DetectionType => default(ShotDetectionType);

			public bool IsInIonPuttingMode { get; set; }

			SensorAccuracy IShotHandler.Accuracy => default(SensorAccuracy);
		}

		/// <summary>
		/// States of the monitor loop. Normal flow is Unknown, NotConnected, Connected, then Ready.
		/// Disconnect is requested by the heartbeat and is followed by Unknown.
		/// </summary>
		public enum ConnectionState
		{
			Unknown = 0,
			NotConnected = 1,
			Connected = 2,
			Ready = 3,
			Disconnect = 4,
		}

		/// <summary>
		/// Keys of ModuleLoopingStatus. A new member must be added both to the constructor's table
		/// and to the condition in ExecutePollForRawData before it can affect polling.
		/// </summary>
		public enum ModuleRequestToLoop
		{
			MODULE_PROFILE_VIEWER = 0,
			MODULE_REFERENCE_COMPARE = 1,
			MODULE_CAMERA_ALIGNMENT = 2,
			MODULE_FULL_CALIBRATION = 3,
			MODULE_PRE_CALIBRATION = 4,
			MODULE_MAT_CALIBRATION = 5,
			MODULE_LOW_LEVEL_CALIBRATION = 6,
		}
	}
}
