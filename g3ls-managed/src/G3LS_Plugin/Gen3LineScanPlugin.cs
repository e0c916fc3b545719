/*
 * Connects the host program to a line-scan hub over gRPC, checks the hub's calibration against
 * protobuf backups on the PC, and turns the hub's streamed data into .NET events. Initialize must
 * run first. It builds the one gRPC client that every forwarding method and stream uses, reads the
 * hub calibration and software version, and opens the streams only when the calibration checks out
 * or when forced. Each stream has its own background read loop that raises events. Shots go
 * through ProcessG3lsShot, which converts units with the stored hub calibration and the injected
 * options, then notifies the swing handler and raises ShotDataReceived and G3lsShotDataReceived.
 * StartWaitingForShot pushes the remembered tracking mode and size limits to the hub, and the
 * tracking-state stream keeps IsWaitingForShot in step with what the hub reports.
 */
using Torbenia.G3Ls;
using Torbenia.G3Ls.Rpc;
using TortaNex.Core;
using TortaNex.Core.Interfaces;
using TortaNex.Core.Models;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace G3LS_Plugin
{
    /// <summary>
    /// Serves both the hub command interface and the shot-handler contract. Hub commands are
    /// forwarded to a single gRPC client, and shot-handler duties are met by raising events. Most
    /// members depend on state that Initialize sets up: the client, the hub calibration and the hub
    /// version. Calling them before Initialize reaches a null client or calibration.
    /// </summary>
    public class Gen3LineScanPlugin : IG3lsHubMethods, IShotHandler, IDisposable
    {
        #region private_fields

        /// <summary>
        /// Shared by all instances. It is advanced once for each non-null shot formatted by
        /// ConvertG3lsShotToString, so the numbering continues across calls and across plugin
        /// instances.
        /// </summary>
        private static int TestShotCount = 0;

        /// <summary>
        /// Default endpoint that Initialize uses when the options are null or their HandlerEndpoint
        /// is null, empty or whitespace.
        /// </summary>
        private static string HUB_IP_ADDRESS_AND_PORT = "192.168.222.5:8085";
        private static string LOCALHOST_IP_ADDRESS_AND_PORT = "127.0.0.1:8085";
        private static string TEST_SERVER_IP_ADDRESS_AND_PORT = "192.168.222.45:8085";

        /// <summary>
        /// Fallback values that UpdateLegacySystemCalibration writes only into calibration fields
        /// that are exactly zero. A non-zero value already present is never replaced by these.
        /// </summary>
        private static int DEFAULT_BASELINE_OFFSET = 20;
        private static int DEFAULT_MAX_BASEBALL_SIZE = 600;
        private static int DEFAULT_MAX_BASKETBALL_SIZE = 1200;
        private static int DEFAULT_MAX_GOLF_SIZE = 350;
        private static int DEFAULT_MAX_SOCCER_SIZE = 1200;
        private static int DEFAULT_MAX_HOCKEY_SIZE = 500;
        private static int DEFAULT_MAX_FOOTBALL_SIZE = 1000;
        private static int DEFAULT_MAX_OTHER_SIZE = 1000;
        private static int DEFAULT_MAX_OBJECT_SIZE = 1200;

        /// <summary>
        /// Multiplied by the tracked object size to give MaxObjectSizeInches in
        /// StartWaitingForShot. The golf sport uses the larger golf factor on the next line; every
        /// other sport, including the default value when the sport is unset, uses this one.
        /// </summary>
        private static float G3LS_MAX_OBJECT_FACTOR = 2f;
        private static float G3LS_MAX_GOLF_OBJECT_FACTOR = 2.5f;

        /// <summary>
        /// Folder under the machine-wide application data directory that holds every calibration
        /// backup. The file paths below are combined from it once, when the type is first loaded.
        /// </summary>
        private static string PathToFullCalibrationBackup = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "EltaZa", "G3LS", "Calibration", "FullCalBackup");

        /// <summary>
        /// The JSON copies are only ever read, as a fallback when the matching .bin file is missing
        /// or unreadable. Nothing here writes JSON, so after the first binary backup exists the
        /// JSON files are no longer consulted.
        /// </summary>
        private static string SYSTEM_CALIBRATION_BACKUP_JSON_FILENAME = Path.Combine(PathToFullCalibrationBackup, "SystemCalibrationBackup.json");
        private static string PRE_CALIBRATION_BACKUP_JSON_FILENAME = Path.Combine(PathToFullCalibrationBackup, "PreCalibrationBackup.json");
        private static string MANUFACTURING_INFO_BACKUP_FILENAME = Path.Combine(PathToFullCalibrationBackup, "ManufacturingInfobackup.json");

        /// <summary>
        /// Protobuf binary backups. The Backup...ToPc methods write them, and the GetPcBackup...
        /// methods try them before the JSON files.
        /// </summary>
        private static string SYSTEM_CALIBRATION_BACKUP_BIN_FILENAME = Path.Combine(PathToFullCalibrationBackup, "SystemCalibrationBackup.bin");
        private static string PRE_CALIBRATION_BACKUP_BIN_FILENAME = Path.Combine(PathToFullCalibrationBackup, "PreCalibrationBackup.bin");
        private static string MANUFACTURING_INFO_BIN_FILENAME = Path.Combine(PathToFullCalibrationBackup, "ManufacturingInfobackup.bin");

        /// <summary>
        /// Hubs whose parsed version is at or above this get the single combined shot stream. Lower
        /// versions get separate camera, plane and shot streams. A hub reporting exactly 0.0.0 is
        /// also given the combined stream.
        /// </summary>
        private static Version MIN_COMBINED_SHOT_DATA_STREAM_VERSION = new Version(1, 0, 152);
        private static Version DEVELOPMENT_VERSION = new Version(0, 0, 0);

        /// <summary>
        /// Receives each detected shot when its camera is available. Its AllowShots value can block
        /// shots when IsSwingHandlerRequired is true. Dispose sets this field to null.
        /// </summary>
        private ISwingHandler _swingHandler;
        private ILogger _logger;
        /// <summary>
        /// Null when the plugin is built with either one-argument constructor. Most reads use ?.
        /// and fall back to 0 or null, so missing options give zero limits rather than errors,
        /// except in IsSwingHandlerRequired.
        /// </summary>
        private readonly IShotHandlerOptions _options;
        /// <summary>
        /// Left null by the one-argument constructors. The options constructor defaults it to golf.
        /// </summary>
        private GameType? _gameType;
        private SportType? _sportType;
        private bool _isInitialized;

        /// <summary>
        /// A new channel and client are built on each Initialize call that runs its body. Every hub
        /// request and every stream goes through whichever client was built last.
        /// </summary>
        private G3lsService.G3lsServiceClient _serviceClient;

        /// <summary>
        /// Each stream has three parts: a task running its read loop, the server-streaming call
        /// that loop reads, and a token source passed to Task.Run. The matching Stop... method
        /// disposes the call, cancels the token and drops the task.
        /// </summary>
        private Task<bool> _shotEventHandlerTask;
        private Task<bool> _planeEventHandlerTask;
        private Task<bool> _shotLogEventHandlerTask;
        private Task<bool> _cameraEventHandlerTask;
        private Task<bool> _combinedShotDataTask;
        private Task<bool> _hubStateEventHandlerTask;
        private Task<bool> _trackingStateEventHandlerTask;
        private Task<bool> _detailedShotEventHandlerTask;
        private AsyncServerStreamingCall<G3lsShot> _g3lsShotEventStream;
        private AsyncServerStreamingCall<GetPlaneEventStreamResponse> _planeEventStream;
        private AsyncServerStreamingCall<GetShotLogStreamResponse> _shotLogEventStream;
        private AsyncServerStreamingCall<GetCameraEventStreamResponse> _cameraEventStream;
        private AsyncServerStreamingCall<GetCombinedShotDataStreamResponse> _combinedShotDataEventStream;
        private AsyncServerStreamingCall<GetHubSystemStateStreamResponse> _hubStateStream;
        private AsyncServerStreamingCall<GetTrackingStateStreamResponse> _trackingStateStream;
        private AsyncServerStreamingCall<GetDetailedShotDataStreamResponse> _detailedShotDataStream;
        /// <summary>
        /// Tracking mode sent with every StartWaitingForShot. InitializeCameras and
        /// SetTrackingMode(int) change it; it starts as normal tracking.
        /// </summary>
        private TrackingMode _lastTrackingMode = TrackingMode.NormalTracking;
        /// <summary>
        /// Each token is handed to Task.Run only. Cancelling it therefore keeps a loop from
        /// starting but does not interrupt one already awaiting data; a running loop ends when its
        /// streaming call is disposed.
        /// </summary>
        private CancellationTokenSource _ctsShotHandler = new CancellationTokenSource();
        private CancellationTokenSource _ctsPlaneHandler = new CancellationTokenSource();
        private CancellationTokenSource _ctsShotLogEventHandler = new CancellationTokenSource();
        private CancellationTokenSource _ctsEventHandler = new CancellationTokenSource();
        private CancellationTokenSource _ctsCombinedShotEventHandler = new CancellationTokenSource();
        private CancellationTokenSource _ctsStateHandler = new CancellationTokenSource();
        private CancellationTokenSource _ctsTrackingStateHandler = new CancellationTokenSource();
        private CancellationTokenSource _ctsDetailedShotHandler = new CancellationTokenSource();
        /// <summary>
        /// Stays at an empty Version (0.0 with build unset) if the hub's version string fails to
        /// parse. That value is neither at least 1.0.152 nor equal to 0.0.0, so such a hub gets the
        /// separate legacy streams.
        /// </summary>
        private Version CurrentHubSoftwareVersion = new Version();

        private Stopwatch stopWatch = new Stopwatch();

        /// <summary>
        /// Hub system calibration read in Initialize. ProcessG3lsShot and the screen-size getters
        /// read its plane widths and heights, so it must be set before shots arrive. The legacy
        /// upgrade in CheckCalibrationStatus edits the same nested message objects, so filled-in
        /// defaults show up here too.
        /// </summary>
        private CalibrationData hubSystemCalibrationData;

        /// <summary>
        /// Subtracted from a Y position before the gravity term in the launch-angle and thrown-ball
        /// formulas.
        /// </summary>
        private const float FLOORY = 0.8399f;

        /// <summary>
        /// Converts inches per second to miles per hour. For example, 1760 in/s × 0.0568182 ≈ 100
        /// mph.
        /// </summary>
        private const float InchesPerSecondToMilesPerHour = 0.0568182f;
        /// <summary>
        /// Multiplied by the factor above, the result is about 1.0000003, so converting to inches
        /// per second and back leaves a speed practically unchanged.
        /// </summary>
        private const float MilesPerHourToInchesPerSecond = 17.6f; // 1 / InchesPerSecondToMilesPerHour
        /// <summary>
        /// Evaluates to -768. The formulas use -2 × this value, so 1536 × height is added to velY²
        /// under the square root.
        /// </summary>
        private const double GravityInInchesPerSecond = -32 * 12 * 2;
        /// <summary>
        /// Degrees per radian, applied to the results of Math.Atan and Math.Atan2.
        /// </summary>
        private const float RadiansToDegrees = 57.2958f;

        /// <summary>
        /// Integer tracking modes used by the int-based methods (InitializeCameras, SetTrackingMode
        /// and GetTrackingMode). The conversion helpers below map them to and from the gRPC
        /// TrackingMode.
        /// </summary>
        public enum LegacyTrackingMode
        {
            TM_NORMAL = 0,
            TM_CAL1 = 1,
            TM_CAL2 = 2,
            TM_REBOUND = 3
        }

        #endregion private_fields

        #region public_properties
        public bool IsInitialized { get => _isInitialized; }
        /// <summary>
        /// Set true only after SetTrackingMode reaches the hub in StartWaitingForShot.
        /// StopWaitingForShot and injected shots clear it, and the tracking-state stream can change
        /// it at any time from a background thread.
        /// </summary>
        public bool IsWaitingForShot { get; private set; } = false;
        public bool IsInIonPuttingMode { get; set; }
        public bool IsInSimulationMode { get; set; }
        /// <summary>
        /// Always null in this class.
        /// </summary>
        public SensorAccuracy Accuracy { get => null; }
        private bool IsSwingHandlerPresent => _swingHandler != null;
        /// <summary>
        /// Throws ArgumentNullException when the options' SwingHandlerShotsAllowedRequired or the
        /// game type is null, and needs a non-null options object to read at all. Otherwise it is
        /// true only for golf, with a swing handler set and that option true. ProcessG3lsShot
        /// evaluates it for every shot.
        /// </summary>
        private bool IsSwingHandlerRequired => _options.SwingHandlerShotsAllowedRequired == null
            ? throw new ArgumentNullException(nameof(_options.SwingHandlerShotsAllowedRequired),
                "SwingHandlerShotsAllowedRequired cannot be null")
            : _gameType == null
                ? throw new ArgumentNullException(nameof(_gameType), "_gameType cannot be null")
                : IsSwingHandlerPresent
                  && _options.SwingHandlerShotsAllowedRequired.Value
                  && _gameType == GameType.Golf;
        /// <summary>
        /// False when no swing handler is set.
        /// </summary>
        public bool IsSwingHandlerCameraAvailable => _swingHandler?.IsCameraAvailable ?? false;
        public bool StopWaitingForShotAfterShot { get; set; }

        #endregion public_properties
        #region public_methods

        public String Name => "G3LineScanPlugin";
        public String Description => "A plugin for Gen3 Linescan hardware";
        public String Version => "0.1.0-alpha.1";
        public ShotDetectionType DetectionType => ShotDetectionType.Gen3Linescan;

        /// <summary>
        /// All of these events are raised from background stream loops, so their handlers run on
        /// thread-pool threads rather than the caller's. ShotDataReceived carries the converted
        /// ShotMessage for each accepted hub shot and for each injected shot.
        /// </summary>
        public event EventHandler<ReceivedShotDataEventArgs> ShotDataReceived;

        public event EventHandler<G3lsShotEventArgs> G3lsShotDataReceived;

        /// <summary>
        /// Plane events are routed by PlaneNumber: 1 goes to this event and 2 to
        /// Plane2EventReceived. Any other number is only logged.
        /// </summary>
        public event EventHandler<PlaneEventArgs> Plane1EventReceived;

        public event EventHandler<PlaneEventArgs> Plane2EventReceived;

        public event EventHandler<ShotLogEventArgs> ShotLogEventReceived;

        public event EventHandler<CameraEventArgs> CameraEventReceived;

        public event EventHandler<HubStateEventArgs> HubStateEventReceived;

        public event EventHandler<TrackingStateEventArgs> TrackingStateEventReceived;

        public event EventHandler<DetailedShotDataEventArgs> DetailedShotDataReceived;

        /// <summary>
        /// Leaves the options, game type and sport unset. As a result StartWaitingForShot sends the
        /// default sport with zero size and timeout, and reading IsSwingHandlerRequired throws.
        /// </summary>
        public Gen3LineScanPlugin(ILogger logger)
        {
            _logger = logger;
        }

        public Gen3LineScanPlugin(ILogger<Gen3LineScanPlugin> logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// With null options the game type falls back to golf and the sport to SportGolf. A game
        /// type outside the mapped set gives SportOther.
        /// </summary>
        public Gen3LineScanPlugin(ILogger<Gen3LineScanPlugin> logger, IShotHandlerOptions shotHandlerOptions)
        {
            _logger = logger;

            _options = shotHandlerOptions;
            _gameType = _options?.GameType ?? GameType.Golf;
            _sportType = ConvertGameTypeToSportType(_gameType ?? GameType.Golf);
        }

        /// <summary>
        /// Same as Initialize(false), so the calibration check must pass before any stream opens.
        /// </summary>
        public bool Initialize()
        {
            return Initialize(false);
        }

        /// <summary>
        ///   Initializes a connection to the LineScan2 hardware via grpc.
        /// </summary>
        public bool Initialize(bool forceInitialize = false)
        {
            // Once initialized, this skips everything and returns true. A second call therefore
            // neither reconnects, rereads the calibration nor reopens the streams.
            if (!_isInitialized)
            {
                // Log message indicating start of Init
                _logger?.LogInformation($"Hello from {Name} - Initializing GameType of {_gameType ?? (GameType)(-1)}"
                                        + $" (SportType of {_sportType})"
                                        + $", ObjectSize={_options?.TrackedObjectSizeInInches}"
                                        + $" (Will send {G3LS_MAX_OBJECT_FACTOR} * {_options?.TrackedObjectSizeInInches} = {G3LS_MAX_OBJECT_FACTOR * _options?.TrackedObjectSizeInInches} to hub)"
                                        + $", TimeoutMs={_options?.ShotDetectionTimeoutInMilliseconds}");

                // Any failure below, whether in the connect, time, calibration or manufacturing
                // calls, is logged and rethrown. _isInitialized stays false unless it had already
                // been set just before the streams were opened.
                try
                {
                    // Use the host's IP if provided, otherwise use the default
                    string hostIpAndPort = HUB_IP_ADDRESS_AND_PORT;
                    // A null, empty or whitespace HandlerEndpoint keeps the default hub endpoint.
                    if (!string.IsNullOrWhiteSpace(_options?.HandlerEndpoint))
                    {
                        hostIpAndPort = _options.HandlerEndpoint;
                    }

                    // Create and test communications with the client (client has to be created before initializing controller)
                    Channel channel = new Channel(hostIpAndPort, ChannelCredentials.Insecure);
                    // The channel uses insecure credentials. The client replaces any earlier one,
                    // and every later hub call and stream uses it.
                    _serviceClient = new G3lsService.G3lsServiceClient(channel);

                    // Tell hub to expect api commands
                    ClientConnectRequest clientConnectReqest = new ClientConnectRequest();
                    // The ClientConnect response isn't examined. A failure here shows up only as
                    // an exception, which the catch below logs and rethrows.
                    _serviceClient.ClientConnect(clientConnectReqest);

                    // Get time stamp directly from client - note init needs to complete before this can be called
                    Timestamp timestamp = _serviceClient.GetTime(new Empty());
                    _logger?.LogInformation($"Hub time is {timestamp}");

                    // Stored in the field for later shot conversions and the screen-size getters,
                    // then passed to the calibration check.
                    GetSystemCalibrationResponse systemCalibrationResponse = _serviceClient.GetSystemCalibration(new GetSystemCalibrationRequest());
                    hubSystemCalibrationData = systemCalibrationResponse.CalibrationData;

                    GetManufacturingInfoResponse manufacturingInfoResponse = _serviceClient.GetManufacturingInfo(new GetManufacturingInfoRequest());
                    ManufacturingInfo hubManufacturingInfo = manufacturingInfoResponse.ManufacturingInfo;

                    string versionString = hubManufacturingInfo.HubSoftwareVersions.HubSoftwareVersion;
                    string pattern = @"^(\d+)\.(\d+)\.(\d+)"; //  X.Y.Z with X as Major Y as Minor and Z as Patch

                    // The pattern is anchored only at the start, so trailing text is allowed:
                    // "1.0.152-rc3" parses as 1.0.152, while "v1.0.152" fails to match.
                    Match matches = Regex.Match(versionString, pattern);
                    if (matches.Success)
                    {
                        // A digit group too large for int makes int.Parse throw OverflowException,
                        // which the outer catch logs and rethrows.
                        int major = int.Parse(matches.Groups[1].Value);
                        int minor = int.Parse(matches.Groups[2].Value);
                        int patch = int.Parse(matches.Groups[3].Value);
                        CurrentHubSoftwareVersion = new Version(major, minor, patch);
                        _logger?.LogInformation($"Hub software: string={versionString}, version={CurrentHubSoftwareVersion}");
                    }
                    else
                    {
                        // The version keeps its empty default, which selects the separate legacy
                        // streams.
                        _logger?.LogError("Hub version of " + versionString + " does not match versioning regex");
                    }

                    // Forcing skips the calibration check entirely and opens the streams even when
                    // no valid calibration exists anywhere.
                    if (forceInitialize)
                    {
                        _isInitialized = true;
                        EstablishStreamConnections();
                    }
                    else
                    {
                        // Check the calibration status
                        IG3lsHubMethods.CalibrationCheckResult calibrationCheckResult = CheckCalibrationStatus(hubSystemCalibrationData, hubManufacturingInfo);

                        // Only Valid opens the streams. Every other result leaves the plugin
                        // uninitialized, so Initialize returns false while the new gRPC client is
                        // already in place.
                        switch (calibrationCheckResult)
                        {
                            case IG3lsHubMethods.CalibrationCheckResult.Valid:
                                _isInitialized = true;
                                EstablishStreamConnections();
                                break;

                            case IG3lsHubMethods.CalibrationCheckResult.Mismatch:
                            // Fall through

                            case IG3lsHubMethods.CalibrationCheckResult.PromptToCalibration:
                            // Fall through

                            case IG3lsHubMethods.CalibrationCheckResult.SystemError:
                            // Fall through

                            default:
                                _logger?.LogError($"calibration status not valid: calibrationCheckResult={calibrationCheckResult}");
                                _isInitialized = false;
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logger?.LogInformation("Failed to connect to client: " + ex.Message);
                    throw;
                }
            }

            return _isInitialized;
        }

        /// <summary>
        /// Decides from hub and PC copies. Valid and equal system calibrations give Valid; valid
        /// but different ones give Mismatch. A valid hub calibration with no valid PC copy is
        /// backed up to the PC, along with the pre-calibration and manufacturing info, and gives
        /// Valid. A hub with only pre-calibration gives PromptToCalibration; nothing valid gives
        /// SystemError. PC pre-calibration validity only appears in the log.
        /// </summary>
        public IG3lsHubMethods.CalibrationCheckResult CheckCalibrationStatus(CalibrationData hubSystemCalibration, ManufacturingInfo hubManufacturingInfo)
        {
            // Starts as SystemError. Each branch below assigns its result as its last step, so an
            // exception anywhere, caught at the end, returns SystemError.
            IG3lsHubMethods.CalibrationCheckResult calibrationCheckResult = IG3lsHubMethods.CalibrationCheckResult.SystemError;

            try
            {
                // Ensure the PC directory where we'll backup the calibration to is created
                if (!Directory.Exists(PathToFullCalibrationBackup))
                {
                    // Each backup call also creates this folder, so this only matters before the
                    // first write.
                    Directory.CreateDirectory(PathToFullCalibrationBackup);
                }

                // Get the Hub system calibration from the hub
                bool isSystemCalibrationValidOnHub = IsSystemCalibrationValid(hubSystemCalibration);
                // Zero fields of a valid hub calibration are filled with defaults in memory only;
                // nothing here writes them back to the hub. The comparison with the PC copy
                // therefore uses the filled values.
                if (isSystemCalibrationValidOnHub && IsSystemCalibrationLegacy(hubSystemCalibration))
                {
                    UpdateLegacySystemCalibration(ref hubSystemCalibration);
                }

                // Get the Hub pre-calibration from the hub
                RetrievePreCalibrationDataResponse hubPreCalibrationDataResponse = _serviceClient.RetrievePreCalibrationData(new RetrievePreCalibrationDataRequest());
                // Read from the hub on every check. An RPC failure here ends the check with
                // SystemError.
                PreCalibrationData hubPreCalibrationData = hubPreCalibrationDataResponse.PreCalibrationData;
                bool isPreCalibrationValidOnHub = IsPreCalibrationValid(hubPreCalibrationData);
                if (isPreCalibrationValidOnHub && IsPreCalibrationLegacy(hubPreCalibrationData))
                {
                    UpdateLegacyPreCalibration(ref hubPreCalibrationData);
                }

                // Get the calibration from the PC
                CalibrationData pcSystemCalibration = GetPcBackupSystemCalibration();
                // PC copies are upgraded the same way as the hub copies. Unlike those, they are
                // also rewritten to disk as binary right away.
                bool isSystemCalibrationValidOnPc = IsSystemCalibrationValid(pcSystemCalibration);
                if (isSystemCalibrationValidOnPc && IsSystemCalibrationLegacy(pcSystemCalibration))
                {
                    UpdateLegacySystemCalibration(ref pcSystemCalibration);
                    BackupSystemCalibrationToPc(pcSystemCalibration);
                }

                // Get the pre-calibration from the PC
                PreCalibrationData pcPreCalibrationData = GetPcBackupPreCalibration();
                bool isPreCalibrationValidOnPc = IsPreCalibrationValid(pcPreCalibrationData);
                if (isPreCalibrationValidOnPc && IsPreCalibrationLegacy(pcPreCalibrationData))
                {
                    UpdateLegacyPreCalibration(ref pcPreCalibrationData);
                    BackupPreCalibrationToPc(pcPreCalibrationData);
                }

                // Get the manufacturing info from the PC
                ManufacturingInfo pcManufacturingInfo = GetPcBackupManufacturingInfo();
                // Only a null check, so any backup that loads counts as valid.
                bool isManufacturingInfoValidOnPc = IsManufacturingInfoValid(pcManufacturingInfo);

                _logger?.LogInformation($"Calibration Status: hubSystemCalValid={isSystemCalibrationValidOnHub}, hubPreCalValid={isPreCalibrationValidOnHub}, pcSystemCalValid={isSystemCalibrationValidOnPc}, pcPreCalValid={isPreCalibrationValidOnPc}, pcManufacturingInfoValid={isManufacturingInfoValidOnPc}");

                if (isSystemCalibrationValidOnHub)
                {
                    if (isSystemCalibrationValidOnPc)
                    {
                        // Generated protobuf messages compare by field values, including nested
                        // messages. A difference in any field, however small, gives Mismatch.
                        if (!hubSystemCalibration.Equals(pcSystemCalibration))
                        {
                            // Text prompt to call tech support - Loss of calibration requires reset of PC backup calibration and perform calibration
                            _logger.LogError("CheckCalibrationStatus - Calibration Mismatch found - please resolve in lineview");

                            calibrationCheckResult = IG3lsHubMethods.CalibrationCheckResult.Mismatch;
                        }
                        else
                        {
                            // System is likely operating properly and has a backup of it's calibration. We can return "Valid" and start the plugin.
                            _logger.LogInformation("CheckCalibrationStatus - Calibrations matched");
                            // Manufacturing info is backed up on this path only when the PC has
                            // none; an existing PC copy is never refreshed.
                            if (!isManufacturingInfoValidOnPc) // if we have no PC manufacturing info, try backing up the one from the hub
                            {
                                _logger.LogInformation("No hub manufacturing info ");
                                BackupManufacturingInfoToPc(hubManufacturingInfo);
                            }

                            calibrationCheckResult = IG3lsHubMethods.CalibrationCheckResult.Valid;
                        }
                    }
                    else
                    { // Not valid on the PC
                      // Start the plugin - We need to backup the Hub system calibration and the precalibration
                        _logger.LogInformation("CheckCalibrationStatus - No calibrations found on PC, but found on hub - backing up calibrations from Hub to the PC");
                        // Overwrites any older pre-calibration and manufacturing backups. The hub
                        // pre-calibration is copied even if IsPreCalibrationValid judged it
                        // invalid.
                        BackupSystemCalibrationToPc(hubSystemCalibration);
                        BackupPreCalibrationToPc(hubPreCalibrationData);
                        BackupManufacturingInfoToPc(hubManufacturingInfo);

                        _logger.LogInformation("CheckCalibrationStatus - Backups complete. Returning CalibrationCheckResult.Valid");
                        calibrationCheckResult = IG3lsHubMethods.CalibrationCheckResult.Valid;
                    }
                }
                else if (isPreCalibrationValidOnHub)
                {
                    // Reached whenever the hub system calibration is invalid, whatever the PC
                    // backups hold.
                    _logger.LogError($"CheckCalibrationStatus - Hub has pre-cal but not system cal - need to prompt to run calibration");
                    calibrationCheckResult = IG3lsHubMethods.CalibrationCheckResult.PromptToCalibration;
                }
                else
                {
                    // No way to recalibrate - call tech support
                    _logger.LogError($"CheckCalibrationStatus - Nothing anywhere on system - SYSTEM ERROR - Contact Tech Support");
                    calibrationCheckResult = IG3lsHubMethods.CalibrationCheckResult.SystemError;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError($"CheckCalibrationStatus threw error {ex.Message}. Returnin {calibrationCheckResult}");
            }

            return calibrationCheckResult;
        }

        /// <summary>
        /// A old Legacy CalibrationData will return true if any of these fields is zero
        /// CameraSettings.BaselineOffset
        /// CameraSettings.TriggerThreshold
        /// TimeoutSettings.SamePlaneTimeoutMilliseconds
        /// TimeoutSettings.FullShotTimeoutMilliseconds
        /// MaxObjectSizeSettings.Baseball
        /// MaxObjectSizeSettings.Basketball
        /// MaxObjectSizeSettings.Golf
        /// MaxObjectSizeSettings.Soccer
        /// MaxObjectSizeSettings.Hockey
        /// MaxObjectSizeSettings.Football
        /// MaxObjectSizeSettings.Other
        /// </summary>
        public bool IsSystemCalibrationLegacy(CalibrationData systemCalibration)
        {
            // Callers here use it only on calibrations already judged valid by date. A null nested
            // settings message throws NullReferenceException, which CheckCalibrationStatus turns
            // into SystemError.
            return systemCalibration.CameraSettings.BaselineOffset == 0 ||
                   systemCalibration.CameraSettings.TriggerThreshold == 0 ||
                   systemCalibration.TimeoutSettings.SamePlaneTimeoutMilliseconds == 0 ||
                   systemCalibration.TimeoutSettings.FullShotTimeoutMilliseconds == 0 ||
                   systemCalibration.MaxObjectSizeSettings.Baseball == 0 ||
                   systemCalibration.MaxObjectSizeSettings.Basketball == 0 ||
                   systemCalibration.MaxObjectSizeSettings.Golf == 0 ||
                   systemCalibration.MaxObjectSizeSettings.Soccer == 0 ||
                   systemCalibration.MaxObjectSizeSettings.Hockey == 0 ||
                   systemCalibration.MaxObjectSizeSettings.Football == 0 ||
                   systemCalibration.MaxObjectSizeSettings.Other == 0;
        }

        /// <summary>
        /// Update our Legacy CalibrationData from the LineScan2 software.
        ///
        /// Fills the following fields when they are zero
        /// 
        /// BaselineOffset                      <- DEFAULT_BASELINE_OFFSET
        /// TriggerThreshold                    <- MinPixelLength
        /// SamePlaneTimeoutMilliseconds        <- PlaneInMilliseconds
        /// FullShotTimeoutMilliseconds         <- EventInMilliseconds
        /// Baseball                            <- DEFAULT_MAX_BASEBALL_SIZE
        /// Basketball                          <- DEFAULT_MAX_BASKETBALL_SIZE
        /// Golf                                <- DEFAULT_MAX_GOLF_SIZE
        /// Soccer                              <- DEFAULT_MAX_SOCCER_SIZE
        /// Hockey                              <- DEFAULT_MAX_HOCKEY_SIZE
        /// Football                            <- DEFAULT_MAX_FOOTBALL_SIZE
        /// Other                               <- DEFAULT_MAX_OTHER_SIZE
        /// </summary>
        public void UpdateLegacySystemCalibration(ref CalibrationData hubSystemCalibration)
        {
            // The nested messages are changed in place, so every holder of this CalibrationData,
            // including the plugin's stored hub calibration, sees the new values. For example,
            // TriggerThreshold 0 with MinPixelLength 12 becomes 12.
            CameraSettings cameraSettings = hubSystemCalibration.CameraSettings;
            cameraSettings.BaselineOffset = cameraSettings.BaselineOffset != 0 ? cameraSettings.BaselineOffset : DEFAULT_BASELINE_OFFSET;
            // If MinPixelLength is also zero, the threshold stays zero and the data still counts
            // as legacy on the next check.
            cameraSettings.TriggerThreshold = cameraSettings.TriggerThreshold != 0 ? cameraSettings.TriggerThreshold : cameraSettings.MinPixelLength;

            TimeoutSettings timeoutSettings = hubSystemCalibration.TimeoutSettings;
            // The older timeout fields supply the newer ones. A zero same-plane timeout takes
            // PlaneInMilliseconds, and a zero full-shot timeout takes EventInMilliseconds, even if
            // those are zero too.
            timeoutSettings.SamePlaneTimeoutMilliseconds = timeoutSettings.SamePlaneTimeoutMilliseconds != 0 ? timeoutSettings.SamePlaneTimeoutMilliseconds : timeoutSettings.PlaneInMilliseconds;
            timeoutSettings.FullShotTimeoutMilliseconds = timeoutSettings.FullShotTimeoutMilliseconds != 0 ? timeoutSettings.FullShotTimeoutMilliseconds : timeoutSettings.EventInMilliseconds;

            MaxObjectSizeSettings maxObjectSizeSettings = hubSystemCalibration.MaxObjectSizeSettings;
            // Each size is replaced only when zero. For example, Golf 0 becomes 350, while Golf
            // 300 stays 300.
            maxObjectSizeSettings.Baseball = maxObjectSizeSettings.Baseball != 0 ? maxObjectSizeSettings.Baseball : DEFAULT_MAX_BASEBALL_SIZE;
            maxObjectSizeSettings.Basketball = maxObjectSizeSettings.Basketball != 0 ? maxObjectSizeSettings.Basketball : DEFAULT_MAX_BASKETBALL_SIZE;
            maxObjectSizeSettings.Golf = maxObjectSizeSettings.Golf != 0 ? maxObjectSizeSettings.Golf : DEFAULT_MAX_GOLF_SIZE;
            maxObjectSizeSettings.Soccer = maxObjectSizeSettings.Soccer != 0 ? maxObjectSizeSettings.Soccer : DEFAULT_MAX_SOCCER_SIZE;
            maxObjectSizeSettings.Hockey = maxObjectSizeSettings.Hockey != 0 ? maxObjectSizeSettings.Hockey : DEFAULT_MAX_HOCKEY_SIZE;
            maxObjectSizeSettings.Football = maxObjectSizeSettings.Football != 0 ? maxObjectSizeSettings.Football : DEFAULT_MAX_FOOTBALL_SIZE;
            maxObjectSizeSettings.Other = maxObjectSizeSettings.Other != 0 ? maxObjectSizeSettings.Other : DEFAULT_MAX_OTHER_SIZE;
        }

        /// <summary>
        /// Check the CalibrationData() from PreCalibration() to see if it is a legacy calibration
        /// </summary>
        public bool IsPreCalibrationLegacy(PreCalibrationData preCalibration)
        {
            // Callers check IsPreCalibrationValid first, which guarantees the embedded
            // CalibrationData exists. Passing a pre-calibration without one throws
            // NullReferenceException.
            return IsSystemCalibrationLegacy(preCalibration.CalibrationData);
        }

        /// <summary>
        /// Update a legacy PreCalibrationData data set from the LineScan2
        /// </summary>
        public void UpdateLegacyPreCalibration(ref PreCalibrationData preCalibration)
        {
            // The in-place edits already reach the embedded message. Assigning it back keeps the
            // pre-calibration in step even if the ref call had replaced the object.
            CalibrationData legacyCalibrationData = preCalibration.CalibrationData;
            UpdateLegacySystemCalibration(ref legacyCalibrationData);
            preCalibration.CalibrationData = legacyCalibrationData;
        }

        // Write the system calibration to the PC
        public void BackupSystemCalibrationToPc(CalibrationData systemCalibrationData)
        {
            BackupObjectAsBinaryWireFormatToPc(systemCalibrationData, SYSTEM_CALIBRATION_BACKUP_BIN_FILENAME);
        }

        // Write the pre-calibration data to the PC
        public void BackupPreCalibrationToPc(PreCalibrationData preCalibrationData)
        {
            BackupObjectAsBinaryWireFormatToPc(preCalibrationData, PRE_CALIBRATION_BACKUP_BIN_FILENAME);
        }

        // Write the manufacturing info to the PC
        public void BackupManufacturingInfoToPc(ManufacturingInfo manufacturingInfo)
        {
            BackupObjectAsBinaryWireFormatToPc(manufacturingInfo, MANUFACTURING_INFO_BIN_FILENAME);
        }

        // Write the hubUnit to the PC
        private void BackupObjectAsBinaryWireFormatToPc(Google.Protobuf.IMessage objectToBackup, string backupFileName)
        {
            // Creates the folder if missing, so a backup works even outside
            // CheckCalibrationStatus. File.Create then replaces any existing file's contents.
            Directory.CreateDirectory(PathToFullCalibrationBackup);
            using (FileStream outputStream = File.Create(backupFileName))
            {
                // Writes protobuf binary wire format, which GetPcBackupFromBin reads back with
                // MergeFrom.
                objectToBackup.WriteTo(outputStream);
            }
        }

        // Get the PC backup system calibration
        public CalibrationData GetPcBackupSystemCalibration()
        {
            // Null when the .bin file is missing or fails to parse. The JSON file is then tried,
            // and null is returned if that fails too.
            CalibrationData systemCalibrationData = GetPcBackupFromBin<CalibrationData>(SYSTEM_CALIBRATION_BACKUP_BIN_FILENAME);
            if (systemCalibrationData == null)
            {
                _logger.LogInformation($"No BIN file {SYSTEM_CALIBRATION_BACKUP_BIN_FILENAME} - reading JSON file {SYSTEM_CALIBRATION_BACKUP_JSON_FILENAME}");
                systemCalibrationData = GetPcBackupFromJson<CalibrationData>(SYSTEM_CALIBRATION_BACKUP_JSON_FILENAME);
            }

            return systemCalibrationData;
        }

        // Get the PC backup pre-calibration
        public PreCalibrationData GetPcBackupPreCalibration()
        {
            // Same binary-then-JSON order as the system calibration backup, with null when both
            // fail.
            PreCalibrationData preCalibrationData = GetPcBackupFromBin<PreCalibrationData>(PRE_CALIBRATION_BACKUP_BIN_FILENAME);
            if (preCalibrationData == null)
            {
                _logger.LogInformation($"No BIN file {PRE_CALIBRATION_BACKUP_BIN_FILENAME} - reading JSON file {PRE_CALIBRATION_BACKUP_JSON_FILENAME}");
                preCalibrationData = GetPcBackupFromJson<PreCalibrationData>(PRE_CALIBRATION_BACKUP_JSON_FILENAME);
            }

            return preCalibrationData;
        }

        // Get the PC backup manufacturing info
        public ManufacturingInfo GetPcBackupManufacturingInfo()
        {
            // Same binary-then-JSON order. A null result makes IsManufacturingInfoValid false,
            // which lets CheckCalibrationStatus back up the hub's copy.
            ManufacturingInfo manufacturingInfoData = GetPcBackupFromBin<ManufacturingInfo>(MANUFACTURING_INFO_BIN_FILENAME);
            if (manufacturingInfoData == null)
            {
                _logger.LogInformation($"No BIN file {MANUFACTURING_INFO_BIN_FILENAME} - reading JSON file {MANUFACTURING_INFO_BACKUP_FILENAME}");
                manufacturingInfoData = GetPcBackupFromJson<ManufacturingInfo>(MANUFACTURING_INFO_BACKUP_FILENAME);
            }

            return manufacturingInfoData;
        }

        public T GetPcBackupFromBin<T>(string pcFileName) where T : class, Google.Protobuf.IMessage, new()
        {
            // A missing file returns null, since T is constrained to a class.
            if (!File.Exists(pcFileName))
            {
                return default;
            }

            try
            {
                using (FileStream inputStream = File.OpenRead(pcFileName))
                {
                    // MergeFrom on a fresh instance reads the whole stream. An empty file gives an
                    // empty message; for calibration types its unset date later counts as invalid.
                    T newObject = new T();
                    newObject.MergeFrom(inputStream);
                    return newObject;
                }
            }
            catch (Exception ex)
            {
                // Parse and I/O errors are logged at information level and give null, so the
                // caller falls back to JSON.
                _logger.LogInformation($"Error Opening {pcFileName}: {ex.Message}");
                return default;
            }
        }

        /// <summary>
        /// Get a PC backup in the form of a JsonFile of type <typeparamref name="T"/>
        /// </summary>
        public T GetPcBackupFromJson<T>(string pcFileName) where T : class, Google.Protobuf.IMessage, new()
        {
            // Stays null unless parsing succeeds, so every failure path, including a missing file,
            // returns null.
            T calibrationData = null;

            if (!File.Exists(pcFileName))
            {
                return default;
            }

            try
            {
                using (StreamReader file = new StreamReader(pcFileName))
                {
                    try
                    {
                        // Build a JsonParser.Settings that is capable of parsing 100 levels of
                        // nested object data. This is needed for the FULL CAL Clubs definitions.
                        //
                        // CAVEAT - Use this settings when parsing & instantiating the objects.
                        //
                        Google.Protobuf.JsonParser.Settings jsonParserSettings = new Google.Protobuf.JsonParser.Settings(recursionLimit: 100);
                        Google.Protobuf.JsonParser parser = new Google.Protobuf.JsonParser(jsonParserSettings);
                        string json_calibration_data = file.ReadToEnd();

                        // Read the file in JSON. Perform automated mapping of the JSON file to the G3LS Kit Calibration Data Object.
                        calibrationData = parser.Parse<T>(json_calibration_data);
                    }
                    catch (Exception ex)
                    {
                        // Malformed JSON or JSON that doesn't parse as T lands here. The null
                        // result stands, while the file is still closed.
                        _logger.LogInformation($"Error Parsing {pcFileName} as {typeof(T)}: {ex.Message}");
                    }
                    finally
                    {
                        file.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors opening or reading the file are caught here, separately from parse
                // errors.
                _logger.LogInformation($"Error Opening {pcFileName}: {ex.Message}");
            }

            return calibrationData;
        }

        /// <summary>
        /// Only disposes the streams and drops the swing handler. It sends no ClientDisconnect and
        /// doesn't change _isInitialized; Shutdown does those.
        /// </summary>
        public void Dispose()
        {
            _logger.LogTrace("Dispose called");
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _swingHandler = null;

                try
                {
                    // Disposing a gRPC call cancels it if it is still running. The loop reading it
                    // then gets an RpcException from MoveNext and exits through its own catch.
                    _g3lsShotEventStream?.Dispose();
                    _planeEventStream?.Dispose();
                    _shotLogEventStream?.Dispose();
                    _cameraEventStream?.Dispose();
                    _hubStateStream?.Dispose();
                    _trackingStateStream?.Dispose();
                    _detailedShotDataStream?.Dispose();
                    _combinedShotDataEventStream?.Dispose();
                }
                catch (Exception exception)
                {
                    _logger.LogError($"a(n) {{exceptiontype}} was caught while calling 'Dispose()' on one of the streams: {{@exception}}", exception.GetType(), exception);
                }
            }
        }

        /// <summary>
        /// Always returns true. The flag is cleared before anything can fail, and an
        /// already-shut-down plugin also reports true.
        /// </summary>
        public bool Shutdown()
        {
            _logger.LogTrace("Shutdown called");

            if (IsInitialized)
            {
                try
                {
                    // Cleared first, so a failing disconnect still leaves the plugin marked shut
                    // down and lets a later Initialize run its full body again.
                    _isInitialized = false;

                    if (IsWaitingForShot)
                    {
                        StopWaitingForShot();
                    }

                    var disconnectRequest = new ClientDisconnectRequest();
                    // Bounded by a two-second deadline. On DeadlineExceeded or any other error,
                    // the catch below logs it and the rest of this block is skipped.
                    _serviceClient.ClientDisconnect(disconnectRequest, deadline: DateTime.UtcNow.AddSeconds(2));

                    _g3lsShotEventStream?.Dispose();
                    _planeEventStream?.Dispose();
                    _shotLogEventStream?.Dispose();
                    _cameraEventStream?.Dispose();
                    _combinedShotDataEventStream?.Dispose();
                    _hubStateStream?.Dispose();
                    _trackingStateStream?.Dispose();
                    _detailedShotDataStream?.Dispose();
                }
                catch (Exception exception)
                {
                    _logger.LogError("A(n) {ExceptionType} was caught while calling 'StopWaitingForShot' for g3ls controller. Details: {@Exception}", exception.GetType(), exception);
                }
            }
            else
            {
                _logger.LogWarning("The g3ls is already shutdown");
            }

            return !IsInitialized;
        }

        /// <summary>
        /// Sends sport, the remembered tracking mode, the object size limit and the timeout to the
        /// hub in one SetTrackingMode call. For example, golf with size 2 sends 5 (2 × 2.5), and
        /// basketball with size 10 sends 20 (10 × 2). Null options send 0 for both size and
        /// timeout.
        /// </summary>
        public bool StartWaitingForShot()
        {
            // Cleared first, so any failure leaves it false and the method returns false.
            IsWaitingForShot = false;

            try
            {
                var request = new SetTrackingModeRequest
                {
                    SportType = _sportType.GetValueOrDefault(),
                    TrackingMode = _lastTrackingMode,
                    MaxObjectSizeInches = (_options?.TrackedObjectSizeInInches * (_sportType.GetValueOrDefault() == SportType.SportGolf ? G3LS_MAX_GOLF_OBJECT_FACTOR : G3LS_MAX_OBJECT_FACTOR)) ?? 0,
                    FullShotTimeoutMilliseconds = _options?.ShotDetectionTimeoutInMilliseconds ?? 0
                };

                _logger.LogInformation($"StartWaitingForShot is being called with the following parameters: TrackingMode={_lastTrackingMode}"
                    + $", MaxObjectSizeInches={request.MaxObjectSizeInches}"
                    + $", FullShotTimeoutMilliseconds={request.FullShotTimeoutMilliseconds}"
                    + $", SportType(legacy)={request.SportType}");

                // Exceptions are logged but not rethrown, so the return value is the only sign of
                // failure.
                _serviceClient.SetTrackingMode(request);

                IsWaitingForShot = true;
            }
            catch (Exception exception)
            {
                _logger.LogError("A(n) {ExceptionType} was caught while calling 'StartWaitingForShot' for g3ls controller. Details: {@Exception}", exception.GetType(), exception);
            }

            return IsWaitingForShot;
        }

        /// <summary>
        /// Only clears the local flag and sends nothing to the hub, so it always returns true. The
        /// tracking-state stream may set the flag again when the hub reports tracking.
        /// </summary>
        public bool StopWaitingForShot()
        {
            _logger.LogTrace("StopWaitingForShot called");
            IsWaitingForShot = false;
            return !IsWaitingForShot;
        }

        /// <summary>
        /// The optional deadline is passed to the gRPC call; null means the call waits without a
        /// deadline.
        /// </summary>
        public Timestamp GetTime(Empty request, DateTime? deadline = null)
        {
            return _serviceClient.GetTime(request, deadline: deadline);
        }

        public Empty SetTime(Timestamp timestamp)
        {
            return _serviceClient.SetTime(timestamp);
        }

        #region IG3lsHubMethodc interface functions

        /// <summary>
        /// Each of these forwards one request to the hub client unchanged and returns its response.
        /// An RPC failure reaches the caller as RpcException, and calling before Initialize hits a
        /// null client.
        /// </summary>
        public GetSystemConfigurationResponse GetSystemConfiguration(GetSystemConfigurationRequest request)
        {
            return _serviceClient.GetSystemConfiguration(request);
        }

        public SetSystemConfigurationResponse SetSystemConfiguration(SetSystemConfigurationRequest request)
        {
            return _serviceClient.SetSystemConfiguration(request);
        }

        public GetManufacturingInfoResponse GetManufacturingInfo(GetManufacturingInfoRequest request)
        {
            return _serviceClient.GetManufacturingInfo(request);
        }

        public SetManufacturingInfoResponse SetManufacturingInfo(SetManufacturingInfoRequest request)
        {
            return _serviceClient.SetManufacturingInfo(request);
        }

        public StartRingBufferDumpResponse StartRingBufferDump(StartRingBufferDumpRequest request)
        {
            return _serviceClient.StartRingBufferDump(request);
        }

        public StopRingBufferDumpResponse StopRingBufferDump(StopRingBufferDumpRequest request)
        {
            return _serviceClient.StopRingBufferDump(request);
        }

        public GetBaselineResponse GetBaseline(GetBaselineRequest request)
        {
            return _serviceClient.GetBaseline(request);
        }

        public SetBaselineResponse SetBaseline(SetBaselineRequest request)
        {
            return _serviceClient.SetBaseline(request);
        }

        public GetCameraConfigurationResponse GetCameraConfiguration(GetCameraConfigurationRequest request)
        {
            return _serviceClient.GetCameraConfiguration(request);
        }

        public SetCameraConfigurationResponse SetCameraConfiguration(SetCameraConfigurationRequest request)
        {
            return _serviceClient.SetCameraConfiguration(request);
        }

        public GetCameraBoardInfoResponse GetCameraBoardInfo(GetCameraBoardInfoRequest request)
        {
            return _serviceClient.GetCameraBoardInfo(request);
        }

        public GetCurrentHubSystemStateResponse GetCurrentHubSystemState(GetCurrentHubSystemStateRequest request)
        {
            return _serviceClient.GetCurrentHubSystemState(request);
        }

        public GetSystemCalibrationResponse GetSystemCalibration(GetSystemCalibrationRequest request)
        {
            return _serviceClient.GetSystemCalibration(request);
        }

        public SetSystemCalibrationResponse SetSystemCalibration(SetSystemCalibrationRequest request)
        {
            return _serviceClient.SetSystemCalibration(request);
        }

        public GetActiveClubResponse GetActiveClub(GetActiveClubRequest request)
        {
            return _serviceClient.GetActiveClub(request);
        }

        public SetActiveClubResponse SetActiveClub(SetActiveClubRequest request)
        {
            return _serviceClient.SetActiveClub(request);
        }

        public SetTrackingLEDsResponse SetTrackingLEDs(SetTrackingLEDsRequest request)
        {
            return _serviceClient.SetTrackingLEDs(request);
        }

        public SetCameraSignalOffsetResponse SetCameraSignalOffset(SetCameraSignalOffsetRequest request)
        {
            return _serviceClient.SetCameraSignalOffset(request);
        }

        public GetHubLogLevelResponse GetHubLogLevel(GetHubLogLevelRequest request)
        {
            return _serviceClient.GetHubLogLevel(request);
        }

        public SetHubLogLevelResponse SetHubLogLevel(SetHubLogLevelRequest request)
        {
            return _serviceClient.SetHubLogLevel(request);
        }

        public SavePreCalibrationDataResponse SavePreCalibrationData(SavePreCalibrationDataRequest request)
        {
            return _serviceClient.SavePreCalibrationData(request);
        }

        public RetrievePreCalibrationDataResponse RetrievePreCalibrationData(RetrievePreCalibrationDataRequest request)
        {
            return _serviceClient.RetrievePreCalibrationData(request);
        }

        /// <summary>
        /// Forwards to the client's SendRgbLedTestCommand, whose name differs from this method's.
        /// </summary>
        public SendRgbTestCommandResponse SendRgbTestCommand(SendRgbTestCommandRequest request)
        {
            return _serviceClient.SendRgbLedTestCommand(request);
        }

        public SetShotGeneratorConfigurationResponse SetShotGeneratorConfiguration(SetShotGeneratorConfigurationRequest request)
        {
            return _serviceClient.SetShotGeneratorConfiguration(request);
        }

        public SetCameraPowerControlResponse SetCameraPowerControl(SetCameraPowerControlRequest request)
        {
            return _serviceClient.SetCameraPowerControl(request);
        }

        #endregion IG3lsHubMethodc interface functions

        #region ZoomIonMethods
        /// <summary>
        /// Only records the mapped mode for the next StartWaitingForShot and always returns true.
        /// TM_REBOUND and integers outside the enum map to TrackingMode.NotSet.
        /// </summary>
        public bool InitializeCameras(int trackMode, int sport)
        {
            var mode = ConvertLegacyTrackingModeToGrpcMode((LegacyTrackingMode)trackMode);
            _lastTrackingMode = mode;
            _logger.LogInformation($"InitializeCameras() with Track Mode: {mode}");
            return true;
        }

        /// <summary>
        /// Same as StopWaitingForShot: it always returns true without contacting the hub.
        /// </summary>
        public bool StopCameras()
        {
            return StopWaitingForShot();
        }

        /// <summary>
        /// Returns at once. The stop, a 10 ms pause and the restart run on the thread pool, and the
        /// restart's result is discarded.
        /// </summary>
        public void RestartCameras()
        {
            _ = Task.Run(new Action(() => { HandleDelayedRestartCameras(); }));
        }

        private void HandleDelayedRestartCameras()
        {
            StopWaitingForShot();
            Thread.Sleep(10);
            StartWaitingForShot();
        }

        /// <summary>
        /// Runs synchronously on the caller's thread and blocks for about 5 ms. The new mode
        /// reaches the hub only through the StartWaitingForShot call at the end.
        /// </summary>
        public void SetTrackingMode(int mode)
        {
            StopWaitingForShot();
            Thread.Sleep(5);

            var grpcTrackingMode = ConvertLegacyTrackingModeToGrpcMode((LegacyTrackingMode)mode);
            _lastTrackingMode = grpcTrackingMode;

            StartWaitingForShot();
        }

        /// <summary>
        /// Reports the mode this plugin last recorded or sent, not the hub's current mode. NotSet
        /// and LineOfData are reported as TM_NORMAL.
        /// </summary>
        public int GetTrackingMode()
        {
            return (int)ConvertGrpcTrackingModeToLegacyMode(_lastTrackingMode);
        }

        /// <summary>
        /// Returns 0 before Initialize has read the hub calibration.
        /// </summary>
        public UInt32 GetScreenHeight()
        {
            return (uint)(hubSystemCalibrationData?.Plane3Settings.P3Height ?? 0);
        }

        public UInt32 GetScreenWidth()
        {
            return (uint)(hubSystemCalibrationData?.Plane3Settings.P3Width ?? 0);
        }

        /// <summary>
        /// ProcessG3lsShot reads the field on every shot, so replacing the handler takes effect
        /// from the next shot.
        /// </summary>
        public void SetSwingHandler(ISwingHandler swingHandler)
        {
            _logger.LogTrace("SetIonHandler called");
            _swingHandler = swingHandler;
        }

        /// <summary>
        /// Feeds a ShotMessage through the same outputs as a real shot without contacting the hub.
        /// The outputs run in order: the swing handler, ShotDataReceived with a source tagged
        /// SIMULATED-, then G3lsShotDataReceived with a shot built from the message. A null message
        /// only logs a warning and returns false.
        /// </summary>
        public bool InjectSimulatedShot(ShotMessage sm, ShotDetectedEvent shotDetectedEvent = null)
        {
            _logger.LogTrace("InjectSimulatedShot called with the following args: [ShotMessage: {@ShotMessage}]", sm);

            var result = false;
            if (sm != null)
            {
                var currentTime = DateTime.UtcNow;

                // A caller-supplied event is used as given. Otherwise one is built from the
                // message, stamped with the current UTC time.
                shotDetectedEvent ??= new ShotDetectedEvent()
                {
                    DetectionType = DetectionType,
                    Speed = sm.BallSpeed,
                    LaunchAngle = sm.LaunchAngle,
                    LaunchDirection = sm.BallDirection,
                    ScreenCollision_X = sm.ScreenCollisionX,
                    ScreenCollision_Y = sm.ScreenCollisionY,
                    ScreenFrame_X = sm.ScreenFrameX,
                    ScreenFrame_Y = sm.ScreenFrameY,
                    TeeFrame_X = sm.TeeFrameX,
                    TeeFrame_Y = sm.TeeFrameY,
                    Velocity_X = sm.VelocityX,
                    Velocity_Y = sm.VelocityY,
                    Velocity_Z = sm.VelocityZ,
                    RecommendPuttDetected = sm.RecommendPuttDetected,
                    DetectedAt = currentTime
                };

                // Unlike hub shots, no AllowShots gate is applied to injected shots.
                DetectShotOnSwingHandler(shotDetectedEvent);

                OnShotDataReceived(new ReceivedShotDataEventArgs(sm, false, $"SIMULATED-{Name} - {sm.GetHashCode()}"));

                _logger.LogInformation("ShotMessage Sent: {@ShotMessage}", sm);

                // Backspin and plane locations are truncated to int, so 2500.9 rpm becomes 2500.
                // The tee frame fills plane 1 and the screen frame fills plane 2, with Z set to 0.
                var g3lsShot = new G3lsShot
                {
                    Timestamp = Timestamp.FromDateTime(currentTime),
                    BallSpeedMph = sm.BallSpeed,
                    BackspinRpm = (int)sm.BackSpin,
                    VelocityVector = new Point3d { X = sm.VelocityX, Y = sm.VelocityY, Z = sm.VelocityZ },
                    VerticalAngle = sm.LaunchAngle,
                    HorizontalAngle = sm.BallDirection,
                    ScreenPosition = new Point3d { X = sm.ScreenCollisionX, Y = sm.ScreenCollisionY, Z = 0 },
                    Plane1Event = new PlaneEvent { PlaneNumber = 1, XLocation = (int)sm.TeeFrameX, YLocation = (int)sm.TeeFrameY, ZLocation = 0 },
                    Plane2Event = new PlaneEvent { PlaneNumber = 2, XLocation = (int)sm.ScreenFrameX, YLocation = (int)sm.ScreenFrameY, ZLocation = 0 }
                };

                var g3lsShotEventArgs = new G3lsShotEventArgs(g3lsShot);
                G3lsShotDataReceived?.Invoke(this, g3lsShotEventArgs);

                result = true;
                // Marks the plugin as no longer waiting; the hub is not told.
                IsWaitingForShot = false;
            }
            else
            {
                _logger.LogWarning("InjectSimulatedShot called with a null ShotMessage");
            }

            return result;
        }

        /// <summary>
        /// Lets outside code raise G3lsShotDataReceived with a shot of its own. No conversion and
        /// no swing-handler call happen.
        /// </summary>
        public void OnRawShotDataReceived(G3lsShotEventArgs e)
        {
            G3lsShotDataReceived?.Invoke(this, e);
        }

        /// <summary>
        /// Picks one shot-data path by hub version, then always opens the shot log, hub state,
        /// tracking state and detailed shot streams. Each Start call opens its call before starting
        /// the loop that reads it.
        /// </summary>
        private void EstablishStreamConnections()
        {
            if (DoesHubSupportCombinedShotDataStream())
            {
                _logger?.LogInformation("Hub supports Combined Shot Stream, chosing to start combined stream");
                StartCombinedShotDataEventStream();
            }
            else
            {
                _logger?.LogInformation("Hub does not support Combined Shot Stream. Using Legacy shot data streams instead");
                StartCameraEventStream();
                StartPlaneEventStream();
                StartShotStream();
            }

            StartShotLogEventStream();
            StartHubStateEventStream();
            StartTrackingStateStream();
            StartDetailedShotEventStream();
        }

        private bool DoesHubSupportCombinedShotDataStream()
        {
            // For example, 1.0.152 and 1.1.0 qualify and 1.0.151 does not. 0.0.0 qualifies, while
            // an unparsed version (0.0 with build unset) does not.
            return CurrentHubSoftwareVersion >= MIN_COMBINED_SHOT_DATA_STREAM_VERSION || CurrentHubSoftwareVersion == DEVELOPMENT_VERSION;
        }

        /// <summary>
        /// Handle the interaction with the swing handler.
        /// </summary>
        private void DetectShotOnSwingHandler(ShotDetectedEvent shotDetectedEvent)
        {
            _logger.LogTrace("DetectShotOnSwingHandler called with the following args: [shotDetectedEvent: {@ShotDetectedEvent}]", shotDetectedEvent);

            // When the camera isn't available, the shot still continues to the other events and
            // only a warning is logged.
            if (IsSwingHandlerCameraAvailable)
            {
                _swingHandler.ShotDetected(shotDetectedEvent);
            }
            else
            {
                _logger.LogWarning("A shot was detected on the Gen3LineScan handler but the swing handler is not available");
            }
        }

        // Legacy plugin function wrapper
        public void OnShotDataReceived(ReceivedShotDataEventArgs e)
        {
            // Invokes subscribers synchronously on the calling thread, so an exception from a
            // subscriber propagates back to the caller.
            ShotDataReceived?.Invoke(this, e);
        }

        /// <summary>
        /// Helper function for reading G3LS Data
        /// </summary>
        public static String ConvertG3lsShotToString(G3lsShot shot)
        {
            // A null shot returns an empty string and doesn't advance the counter.
            String dataString = "";

            if (shot != null)
            {
                // Pre-incremented, so the first formatted shot is numbered 1.
                dataString += "Shot " + (++TestShotCount) + "\n";
                dataString ??= "";
                dataString += "Speed: " + shot.BallSpeedMph + " mph\n";
                // Velocity and angles are printed with two decimals using the current culture. For
                // example, 12.3456 prints as 12.35.
                dataString += "Velocity Vector: ["
                        + string.Format("{0:0.00}", shot.VelocityVector.X) + ", "
                        + string.Format("{0:0.00}", shot.VelocityVector.Y) + ", "
                        + string.Format("{0:0.00}", shot.VelocityVector.Z) + "]\n";
                dataString += "Vertical Angle: " + string.Format("{0:0.00}", shot.VerticalAngle) + "\n";
                dataString += "Horizontal Angle: " + string.Format("{0:0.00}", shot.HorizontalAngle) + "\n";
                // Screen position and plane fields use default formatting. VelocityVector,
                // ScreenPosition and both plane events must be set, or this throws
                // NullReferenceException.
                dataString += "Screen Position: ["
                        + shot.ScreenPosition.X + ", "
                        + shot.ScreenPosition.Y + ", "
                        + shot.ScreenPosition.Z + "]\n";
                dataString += "GUID: " + shot.Guid + "\n";
                dataString += "Plane 1 Event:" + "\n";
                dataString += "  X Location: " + shot.Plane1Event.XLocation + "\n";
                dataString += "  Y Location: " + shot.Plane1Event.YLocation + "\n";
                dataString += "  Event Time: " + shot.Plane1Event.EventType + "\n";
                dataString += "  Highest Cam Time: " + shot.Plane1Event.HighestCamTime + "\n";
                dataString += "  Lowest Cam Time: " + shot.Plane1Event.LowestCamTime + "\n";
                dataString += "  Object Size: " + shot.Plane1Event.EventObjectSize + "\n";
                dataString += "  Plane Time Differential: " + shot.Plane1Event.PlaneTimeDifferential + "\n";
                dataString += "Plane 2 Event:" + "\n";
                dataString += "  X Location: " + shot.Plane2Event.XLocation + "\n";
                dataString += "  Y Location: " + shot.Plane2Event.YLocation + "\n";
                dataString += "  Event Time: " + shot.Plane2Event.EventType + "\n";
                dataString += "  Highest Cam Time: " + shot.Plane2Event.HighestCamTime + "\n";
                dataString += "  Lowest Cam Time: " + shot.Plane2Event.LowestCamTime + "\n";
                dataString += "  Object Size: " + shot.Plane2Event.EventObjectSize + "\n";
                dataString += "  Plane Time Differential: " + shot.Plane2Event.PlaneTimeDifferential + "\n";
            }

            return dataString;
        }

        public static SportType ConvertGameTypeToSportType(GameType gameType)
        {
            // Baseball and any other value fall through to SportOther.
            return gameType switch
            {
                GameType.Basketball => SportType.SportBasketball,
                GameType.Football => SportType.SportFootball,
                GameType.Golf => SportType.SportGolf,
                GameType.Soccer => SportType.SportSoccer,
                GameType.Hockey => SportType.SportHockey,
                _ => SportType.SportOther,
            };
        }

        /// <summary>
        /// The explicit interface members forward to the static checks, so interface and static
        /// callers get the same rule.
        /// </summary>
        bool IG3lsHubMethods.IsSystemCalibrationValid(CalibrationData calibrationData)
        {
            return IsSystemCalibrationValid(calibrationData);
        }

        /// <summary>
        /// Indicate if the Calibration Data has a valid calibration timestamp. False if it's never been set,
        /// which is represented as January 1, 1970, or duration = 0
        /// </summary>
        public static bool IsSystemCalibrationValid(CalibrationData calibrationData)
        {
            // A null message or an unset date gives false.
            var calibrationDate = calibrationData?.CalibrationDate;
            if (calibrationDate == null)
            {
                return false;
            }

            // Timestamp equality compares seconds and nanos. Only a date exactly at Unix time zero
            // counts as never set; any other value, even one second later, counts as valid.
            return calibrationDate != Timestamp.FromDateTimeOffset(DateTimeOffset.FromUnixTimeMilliseconds(0));
        }

        bool IG3lsHubMethods.IsPreCalibrationValid(PreCalibrationData preCalibrationData)
        {
            return IsPreCalibrationValid(preCalibrationData);
        }

        public static bool IsPreCalibrationValid(PreCalibrationData preCalibrationData)
        {
            // Also needs the embedded CalibrationData; otherwise the rule matches the system
            // check.
            var calibrationDate = preCalibrationData?.CalibrationData?.CalibrationDate;
            if (calibrationDate == null)
            {
                return false;
            }

            return calibrationDate != Timestamp.FromDateTimeOffset(DateTimeOffset.FromUnixTimeMilliseconds(0));
        }

        public static bool IsManufacturingInfoValid(ManufacturingInfo manufacturingInfo)
        {
            // Since copying this data set is not a critical function, and failing to copy it
            // shouldn't not keep the hub from running, we only test for !=null
            return manufacturingInfo != null;
        }

        private static TrackingMode ConvertLegacyTrackingModeToGrpcMode(LegacyTrackingMode legacyMode)
        {
            // Starts at NotSet, so TM_REBOUND and any integer outside the enum map to it.
            TrackingMode mode = TrackingMode.NotSet;

            switch (legacyMode)
            {
                case LegacyTrackingMode.TM_NORMAL: mode = TrackingMode.NormalTracking; break;
                case LegacyTrackingMode.TM_CAL1: mode = TrackingMode.TrackingPlane1; break;
                case LegacyTrackingMode.TM_CAL2: mode = TrackingMode.TrackingPlane2; break;
                case LegacyTrackingMode.TM_REBOUND: break;
            }

            return mode;
        }

        private static LegacyTrackingMode ConvertGrpcTrackingModeToLegacyMode(TrackingMode grpcTrackingMode)
        {
            // Starts at TM_NORMAL, so LineOfData, NotSet and unknown modes are reported as normal.
            LegacyTrackingMode mode = LegacyTrackingMode.TM_NORMAL;

            switch (grpcTrackingMode)
            {
                case TrackingMode.NormalTracking: mode = LegacyTrackingMode.TM_NORMAL; break;
                case TrackingMode.TrackingPlane1: mode = LegacyTrackingMode.TM_CAL1; break;
                case TrackingMode.TrackingPlane2: mode = LegacyTrackingMode.TM_CAL2; break;
                case TrackingMode.LineOfData: break;
            }

            return mode;
        }

        private static double GetBallSpeed(double velX, double velY, double velZ)
        {
            // Takes the velocity's magnitude in inches per second and converts it to mph. For
            // example, (1760, 0, 0) gives about 100.
            return Math.Sqrt(velX * velX + velY * velY + velZ * velZ) * InchesPerSecondToMilesPerHour;
        }

        /// <summary>
        /// Angle in degrees from run (the horizontal speed from X and Z) and rise (√(velY² + 1536 ×
        /// height above FLOORY)). For example, velY 0 at height 6 gives rise √9216 = 96; with run
        /// 960 that is atan(0.1) ≈ 5.71°.
        /// </summary>
        private static double GetLaunchAngle(double velX, double velY, double velZ, double posY)
        {
            // Make sure we don't get a Divide by 0 Exception. This occurs if the whole object falls short of the "Tee Plane"
            if (velX == 0 && velY == 0 && velZ == 0)
            {
                return 0d;
            }

            double ypos2;
            double rise;
            double run;

            ypos2 = posY - FLOORY;


            // Heights below FLOORY are clamped to zero, so the value under the square root is
            // never below velY².
            if (ypos2 < 0)
            {
                ypos2 = 0d;
            }

            run = Math.Sqrt(velX * velX + velZ * velZ);
            rise = Math.Sqrt(velY * velY - 2 * GravityInInchesPerSecond * ypos2);

            // A zero run with a non-zero rise divides to infinity, and Atan of that gives exactly
            // 90°.
            return Math.Atan(rise / run) * RadiansToDegrees;
        }

        /// <summary>
        /// Converts mph to inches per second. For example, 100 becomes 1760.
        /// </summary>
        private static float CalcLinescanVelocityValue(float val)
        {
            return val*MilesPerHourToInchesPerSecond;
        }

        /// <summary>
        /// Returns the converted G3 shot value.
        /// Converted values are:
        /// XPosition:
        /// - Use the Width of the Tracking Width in this case
        /// - Add 1/2 the Tracker Width so that it's centered at position 0
        /// YPosition
        /// - Simple conversion, no need to offset since we're centered for Y already (camera offset in Y doesn't exist)
        /// </summary>
        /// <param name="val">The value of the shot to convert.</param>
        /// <param name="x">If true, this shot was an X value.</param>
        /// <param name="tracksWidth">If this shot was an X value, need the width of the tracker in Inches</param>
        private static float CalcLinescanTrackValue(float val, bool x, float tracksWidth = 0f)
        {
            // Divides the hub value by 100 and, for X, adds half the given width. For example, X
            // 2500 with width 60 gives 25 + 30 = 55, and Y 2500 gives 25.
            var convertedShot = val / 100f;
            if (x)
            {
                // x camera position is shifted -.5 * Tracker width. Since the camera is at -.5.W and the plane was centered at 0.
                // therefore we need to offset it here
                convertedShot += tracksWidth / 2f;
            }

            return convertedShot;
        }

        /// <summary>
        /// Degrees from the offset of posX relative to half the width plus camOffset, over
        /// distToScreen. For example, posX 40, width 60, offset 0 and distance 100 give atan2(10,
        /// 100) ≈ 5.71°. Points on the other side of the reference give negative angles.
        /// </summary>
        public static double GetBallDirection(double posX, double distToScreen, double tracksWidth, double camOffset)
        {
            // Works out the angle from the tracking display to the screen.

            return Math.Atan2(posX - (tracksWidth / 2 + camOffset), distToScreen) * RadiansToDegrees;
        }

        /// <summary>
        /// True when speed is under 25 mph, vertical velocity rounds to 0 and screen Y rounds to at
        /// most 2. Math.Round uses banker's rounding here, so 2.5 becomes 2 and passes, and a
        /// velocity of 0.5 rounds to 0.
        /// </summary>
        private static bool RecommendPuttDetected(float ballSpeed, float velocityY, float screenCollisionY)
        {
            return ballSpeed < 25 && Math.Round(velocityY, 0) == 0 && Math.Round(screenCollisionY, 0) <= 2;
        }

        private static bool RecommendThrownBall(double velocity_X, double velocity_Y, double velocity_Z, double screenCollision_Y, double teeToScreen) 
        {
            return CheckIfThrownBall(velocity_X, velocity_Y, velocity_Z, screenCollision_Y, teeToScreen);
        }

        /// <summary>
        /// Flags a shot whose predicted travel distance is more than 24 inches past or short of the
        /// tee-to-screen distance. For example, velY 0 at height 6 above FLOORY gives time 96 / 768
        /// = 0.125. With velZ 1000 the distance is 125, so a tee-to-screen of 120 gives false and
        /// 90 gives true.
        /// </summary>
        private static bool CheckIfThrownBall(double velX, double velY, double velZ, double posY, double teeToScreenInInches)
        {
            // Make sure we don't get a Divide by 0 Exception. This occurs if the whole object falls short of the "Tee Plane"
            if (velX == 0 && velY == 0 && velZ == 0)
            {
                return false;
            }

            // If posY is below FLOORY and velY is small, the root is NaN. dist is then NaN, both
            // comparisons fail, and the result is false.
            double time = (Math.Sqrt(velY * velY - 2 * GravityInInchesPerSecond * (posY - FLOORY)) - velY) / -GravityInInchesPerSecond;
            double dist = time * velZ;

            return dist > teeToScreenInInches + 24 || dist < teeToScreenInInches - 24;
        }

        #endregion ZoomIonMethods

        /// <summary>
        /// These forward to the hub client. ClientDisconnect here has no deadline, unlike the call
        /// in Shutdown.
        /// </summary>
        public ClientConnectResponse ClientConnect(ClientConnectRequest request)
        {
            return _serviceClient.ClientConnect(request);
        }

        public ClientDisconnectResponse ClientDisconnect(ClientDisconnectRequest request)
        {
            return _serviceClient.ClientDisconnect(request);
        }

        public G3lsRawData GetG3lsRawData(Empty request)
        {
            return _serviceClient.GetG3lsRawData(request);
        }

        /// <summary>
        /// Asks the hub for its mode, unlike the int GetTrackingMode, which reports the locally
        /// remembered one.
        /// </summary>
        public GetTrackingModeResponse GetTrackingMode(GetTrackingModeRequest request)
        {
            return _serviceClient.GetTrackingMode(request);
        }

        /// <summary>
        /// Sends the request as given. It doesn't update the remembered mode or IsWaitingForShot.
        /// </summary>
        public SetTrackingModeResponse SetTrackingMode(SetTrackingModeRequest request)
        {
            return _serviceClient.SetTrackingMode(request);
        }

        public Grpc.Core.AsyncUnaryCall<SetTrackingModeResponse> SetTrackingModeAsync(SetTrackingModeRequest request)
        {
            return _serviceClient.SetTrackingModeAsync(request);
        }

        #endregion public_methods

        #region private_methods

        /// <summary>
        /// Legacy shot path for hubs without the combined stream. The call is stored before the
        /// loop starts, so the loop always finds it set.
        /// </summary>
        public void StartShotStream()
        {
            _logger?.LogInformation("Connecting to shot stream");
            _g3lsShotEventStream = _serviceClient.GetShotStream(new Empty());
            _shotEventHandlerTask = Task.Run(() => { return ShotEventHandler(); }, _ctsShotHandler.Token);
        }

        /// <summary>
        /// Valid only after StartShotStream; before that the call field is null. Disposing the call
        /// is what ends the running loop.
        /// </summary>
        public void StopShotStream()
        {
            _g3lsShotEventStream.Dispose();
            _ctsShotHandler.Cancel();
            _shotEventHandlerTask = null;
        }

        private async Task<bool> ShotEventHandler()
        {
            var result = false;
            try
            {
                // Runs until the hub ends the stream or the call fails. Each shot is processed
                // inline, so slow subscribers delay the next read.
                while (await _g3lsShotEventStream.ResponseStream.MoveNext())
                {
                    var currentShot = _g3lsShotEventStream.ResponseStream.Current;
                    ProcessG3lsShot(currentShot);
                }
            }
            catch (RpcException exception)
            {
                // This also covers cancellation caused by Dispose or Shutdown. The loop ends here
                // and nothing restarts it.
                _logger.LogInformation("Shot Stream disconnected: {@RpcException}", exception);
                _g3lsShotEventStream.Dispose();
            }
            catch (Exception exception)
            {
                // Any other exception, including one from ProcessG3lsShot or a subscriber, also
                // ends the loop. The combined stream instead skips a failed shot and keeps
                // reading.
                _logger.LogError("A(n) {ExceptionType} was caught while processing a shot event from g3ls hub stream. Details: {@Exception}", exception.GetType(), exception);
            }

            return result;
        }

        /// <summary>
        /// Turns one hub shot into the plugin's outputs. It checks the swing-handler gate, converts
        /// velocities and positions, derives speed, angle, direction and the putt and thrown-ball
        /// hints. It then notifies the swing handler, ShotDataReceived and G3lsShotDataReceived, in
        /// that order. A blocked shot produces none of these and re-arms the hub instead.
        /// </summary>
        private void ProcessG3lsShot(G3lsShot currentShot)
        {
            _logger?.LogInformation("Shot Received: {@CurrentShot}", currentShot);

            // Shots pass when no swing handler is required. When one is required, they pass only
            // if the handler exists and allows shots. Evaluating the requirement throws when the
            // options or game type are missing.
            var isSwingHandlerPresentAndEnabled = IsSwingHandlerRequired ? _swingHandler?.AllowShots ?? false : true;
            if (isSwingHandlerPresentAndEnabled)
            {
                // We want to grab hubSystemCalibrationData here because we might have loaded a new calibration since we initialized.
                var trackingWidthInches = (float)(hubSystemCalibrationData.Plane1Settings.P1Width / 100.0);
                var screenWidthInches = (float)(hubSystemCalibrationData.Plane3Settings.P3Width / 100.0);

                _logger?.LogInformation($"trackingWidthInches - from hubSystemCalibrationData.Plane1Settings.P1Width: {trackingWidthInches}");
                // The options' tracking width is only logged; the hub calibration drives the
                // conversion.
                if (_options != null)
                {
                    _logger?.LogInformation($"TrackingWidthInches - from ShotHandlerOptions: {_options.TrackingWidthInInches}");
                }

                // Each hub velocity component goes through the mph-to-inches-per-second factor, so
                // 10 becomes 176.
                var velocityX = CalcLinescanVelocityValue((float)currentShot.VelocityVector.X);
                var velocityY = CalcLinescanVelocityValue((float)currentShot.VelocityVector.Y);
                var velocityZ = CalcLinescanVelocityValue((float)currentShot.VelocityVector.Z);
                _logger?.LogInformation($"Received Velocity: ({currentShot.VelocityVector.X}, {currentShot.VelocityVector.Y}, {currentShot.VelocityVector.Z}), Converted Velocity in Inches per Second: ({velocityX}, {velocityY}, {velocityZ})");

                var teeFrameX = CalcLinescanTrackValue(currentShot.Plane1Event.XLocation, true, trackingWidthInches);
                var teeFrameY = CalcLinescanTrackValue(currentShot.Plane1Event.YLocation, false);
                _logger?.LogInformation($"Received Tee Frame: ({currentShot.Plane1Event.XLocation}, {currentShot.Plane1Event.YLocation}), Converted Tee Frame: ({teeFrameX}, {teeFrameY})");

                var screenFrameX = CalcLinescanTrackValue(currentShot.Plane2Event.XLocation, true, trackingWidthInches);
                var screenFrameY = CalcLinescanTrackValue(currentShot.Plane2Event.YLocation, false);
                _logger?.LogInformation($"Received Screen Frame: ({currentShot.Plane2Event.XLocation}, {currentShot.Plane2Event.YLocation}), Converted Screen Frame: ({screenFrameX}, {screenFrameY})");

                var screenCollisionX = CalcLinescanTrackValue((float)currentShot.ScreenPosition.X, true, screenWidthInches);
                var screenCollisionY = CalcLinescanTrackValue((float)currentShot.ScreenPosition.Y, false);
                _logger?.LogInformation($"Received Screen Collision: ({currentShot.ScreenPosition.X}, {currentShot.ScreenPosition.Y}), Converted Screen Collision (using image width): ({screenCollisionX}, {screenCollisionY})");

                // Sidespin is always sent as 0; backspin is passed through from the hub.
                var sideSpin = 0;
                var backSpin = currentShot.BackspinRpm;

                // Recomputed from the converted vector rather than taken from BallSpeedMph.
                // Because the round-trip factor is about 1.0000003, it equals the hub vector's
                // magnitude: (30, 40, 0) gives about 50.
                var ballSpeed = (float)GetBallSpeed(velocityX, velocityY, velocityZ);
                _logger?.LogInformation($"Received ball speed: {currentShot.BallSpeedMph}, Calculated ball speed: {ballSpeed}");

                // Uses Physics.GetLaunchAngle with the screen collision Y as the height. The hub's
                // VerticalAngle is only logged.
                var launchAngle = (float)Physics.GetLaunchAngle((double)velocityX, (double)velocityY, (double)velocityZ, (double)screenCollisionY);
                _logger?.LogInformation("Received launch angle was: {0}, Calculated launch angle was: {1}", currentShot.VerticalAngle, launchAngle);
                // A null or zero modifier leaves the angle unchanged. A modifier of 1.1 turns 20°
                // into 22°.
                if (_options?.LaunchAngleModifier != null && _options?.LaunchAngleModifier != 0)
                {
                    launchAngle *= _options.LaunchAngleModifier.Value;
                }

                // With TrackingPlaneSpacingInInches set, direction comes from the screen and tee
                // frame X values. Otherwise the hub's HorizontalAngle is used as received.
                var launchDirection = _options?.TrackingPlaneSpacingInInches != null
                    ? (float)Physics.GetBallDirection((double)screenFrameX, (double)teeFrameX, (double)_options.TrackingPlaneSpacingInInches.Value)
                    : (float)currentShot.HorizontalAngle;
                _logger?.LogInformation($"Received launch direction was: {currentShot.HorizontalAngle}, Calculated launch direction was {launchDirection}");

                // With no options the tee-to-screen distance is 0, so any predicted travel over 24
                // inches is flagged as thrown.
                var demoHandThrownBall = RecommendThrownBall(velocityX, velocityY, velocityZ, screenCollisionY, _options?.DistanceFromTeeToScreenInInches ?? 0);
                _logger?.LogInformation($"RecommendThrownBall: {demoHandThrownBall}");

                var recommendPuttDetected = RecommendPuttDetected(ballSpeed, velocityY, screenCollisionY);
                _logger?.LogInformation($"RecommendPuttDetected: {recommendPuttDetected} (called with the following args: [ballSpeed: {ballSpeed}, velocityYInchesPerSecond: {velocityY}, screenCollisionY: {screenCollisionY}])");

                // The event time is the PC's receive time. The ShotMessage timestamp below comes
                // from the hub.
                var detectedAt = DateTime.UtcNow;
                var shotDetectedEvent = new ShotDetectedEvent
                {
                    DetectionType = DetectionType,
                    Speed = ballSpeed,
                    LaunchAngle = launchAngle,
                    LaunchDirection = launchDirection,
                    ScreenCollision_X = screenCollisionX,
                    ScreenCollision_Y = screenCollisionY,
                    ScreenFrame_X = screenFrameX,
                    ScreenFrame_Y = screenFrameY,
                    TeeFrame_X = teeFrameX,
                    TeeFrame_Y = teeFrameY,
                    Velocity_X = velocityX,
                    Velocity_Y = velocityY,
                    Velocity_Z = velocityZ,
                    RecommendPuttDetected = recommendPuttDetected,
                    DetectedAt = detectedAt
                };

                DetectShotOnSwingHandler(shotDetectedEvent);
                _logger?.LogInformation("ShotDetectedEvent Sent: {@ShotDetectedEvent}", shotDetectedEvent);

                // Timestamp is the hub's shot time in Unix milliseconds UTC. SystemObject and
                // TrackingUsed carry fixed tags.
                var message = new ShotMessage
                {
                    BackSpin = backSpin,
                    BallDirection = launchDirection,
                    BallSpeed = ballSpeed,
                    DemoHandThrownBall = demoHandThrownBall,
                    LaunchAngle = launchAngle,
                    RecommendPuttDetected = recommendPuttDetected,
                    ScreenCollisionX = screenCollisionX,
                    ScreenCollisionY = screenCollisionY,
                    ScreenFrameX = screenFrameX,
                    ScreenFrameY = screenFrameY,
                    SideSpin = sideSpin,
                    SystemObject = "g3ls-data",
                    Timestamp = new DateTimeOffset(currentShot.Timestamp.ToDateTime()).ToUniversalTime().ToUnixTimeMilliseconds(),
                    TrackingUsed = "g3ls-data",
                    TeeFrameX = teeFrameX,
                    TeeFrameY = teeFrameY,
                    VelocityX = velocityX,
                    VelocityY = velocityY,
                    VelocityZ = velocityZ
                };

                // The source tag combines Name with the shot's hash code.
                OnShotDataReceived(new ReceivedShotDataEventArgs(message, false, $"{Name} - {currentShot.GetHashCode()}"));
                _logger?.LogInformation("ShotMessage Sent: {@ShotMessage}", message);

                // The raw hub shot, unconverted, goes out last.
                var g3lsShotEventArgs = new G3lsShotEventArgs(currentShot);
                G3lsShotDataReceived?.Invoke(this, g3lsShotEventArgs);
            }
            else
            {
                _logger?.LogWarning("Shot data was received, but the swing handler is not allowing shots");

                // A shot blocked by the swing handler resends the tracking settings so the hub
                // keeps tracking. A failure is only logged.
                var startedWaitingForShot = StartWaitingForShot();
                if (!startedWaitingForShot)
                {
                    _logger?.LogWarning("Unable to start waiting for a shot after detecting a shot with a swing handler not allowing shots");
                }
            }
        }

        /// <summary>
        /// Legacy path: plane events arrive here only for hubs without the combined stream.
        /// </summary>
        public void StartPlaneEventStream()
        {
            _logger?.LogInformation("Connecting to plane event stream");
            _planeEventStream = _serviceClient.GetPlaneEventStream(new GetPlaneEventStreamRequest());
            _planeEventHandlerTask = Task.Run(() => { return PlaneEventHandler(); }, _ctsPlaneHandler.Token);
        }

        /// <summary>
        /// Valid only after StartPlaneEventStream, since the call field is null before that.
        /// </summary>
        public void StopPlaneEventStream()
        {
            _planeEventStream.Dispose();
            _ctsPlaneHandler.Cancel();
            _planeEventHandlerTask = null;
        }

        private async Task<bool> PlaneEventHandler()
        {
            var result = false;

            try
            {
                while (await _planeEventStream.ResponseStream.MoveNext())
                {
                    var planeEvent = _planeEventStream.ResponseStream.Current.PlaneEvent;

                    _logger.LogInformation("Plane Event Received: {@PlaneEvent}", planeEvent);

                    // Plane numbers other than 1 and 2 are logged and dropped.
                    switch (planeEvent.PlaneNumber)
                    {
                        case 1:
                            Plane1EventReceived?.Invoke(this, new PlaneEventArgs(planeEvent));
                            break;

                        case 2:
                            Plane2EventReceived?.Invoke(this, new PlaneEventArgs(planeEvent));
                            break;
                    }
                }

                // Reached only when the hub ends the stream normally.
                result = true;
            }
            catch (RpcException exception)
            {
                // Non-RPC exceptions, such as one thrown by a subscriber, aren't caught here. They
                // end the loop and leave the stored task with that exception.
                _logger.LogInformation("Plane Event Stream disconnected: {@RpcException}", exception);
                _planeEventStream.Dispose();
            }

            return result;
        }

        public void StartCameraEventStream()
        {
            _logger?.LogInformation("Connecting to camera event stream");
            _cameraEventStream = _serviceClient.GetCameraEventStream(new GetCameraEventStreamRequest());
            // The camera loop is handed the general event token, not a camera-specific one.
            _cameraEventHandlerTask = Task.Run(() => { return CameraEventHandler(); }, _ctsEventHandler.Token);
        }

        /// <summary>
        /// Valid only after StartCameraEventStream, since the call field is null before that.
        /// </summary>
        public void StopCameraEventStream()
        {
            _cameraEventStream.Dispose();
            _ctsEventHandler.Cancel();
            _cameraEventHandlerTask = null;
        }

        private async Task<bool> CameraEventHandler()
        {
            var result = false;

            try
            {
                // Each camera event is logged and raised as received, with no filtering.
                while (await _cameraEventStream.ResponseStream.MoveNext())
                {
                    var cameraEvent = _cameraEventStream.ResponseStream.Current.CameraEvent;

                    _logger.LogInformation("Camera Event Received: {@CameraEvent}", cameraEvent);

                    CameraEventReceived?.Invoke(this, new CameraEventArgs(cameraEvent));
                }

                result = true;
            }
            catch (RpcException exception)
            {
                _logger.LogInformation("Camera Event Stream disconnected: {@RpcException}", exception);
                _cameraEventStream.Dispose();
            }

            return result;
        }

        /// <summary>
        /// Handles a combined shot data stream. The combined shot data stream is capable of returning Camera Events,
        /// Plane Events, Shot Logs, and g3lsShots.
        /// </summary>
        public void StartCombinedShotDataEventStream()
        {
            _logger?.LogInformation("Connecting to combined shot data event stream");
            _combinedShotDataEventStream = _serviceClient.GetCombinedShotDataStream(new GetCombinedShotDataStreamRequest());
            // One loop fans this stream's messages out to the same events the separate camera,
            // plane, shot and shot log streams raise.
            _combinedShotDataTask = Task.Run(() => { return CombinedShotDataEventHandler(); }, _ctsCombinedShotEventHandler.Token);
        }

        /// <summary>
        /// Valid only after StartCombinedShotDataEventStream. The loop's finally also disposes the
        /// call, so it may already be disposed.
        /// </summary>
        public void StopCombinedShotDataEventStream()
        {
            _combinedShotDataEventStream.Dispose();
            _ctsCombinedShotEventHandler.Cancel();
            _combinedShotDataTask = null;
        }

        private async Task<bool> CombinedShotDataEventHandler()
        {
            var result = false;

            try
            {
                while (await _combinedShotDataEventStream.ResponseStream.MoveNext())
                {
                    var combinedShotDataEvent = _combinedShotDataEventStream.ResponseStream.Current.CombinedShotData;

                    _logger.LogTrace("Combined Shot Data Log: {@CombinedShotDataLog}", combinedShotDataEvent);

                    // Dispatches on which oneof field is set. None, or any case not listed, is
                    // ignored.
                    switch (combinedShotDataEvent.ShotDataCase)
                    {
                        case CombinedShotData.ShotDataOneofCase.CameraEvent:
                            _logger.LogInformation("Camera Event Received: {@CameraEvent}", combinedShotDataEvent.CameraEvent);
                            CameraEventReceived?.Invoke(this, new CameraEventArgs(combinedShotDataEvent.CameraEvent));

                            break;

                        case CombinedShotData.ShotDataOneofCase.PlaneEvent:
                            var planeEvent = combinedShotDataEvent.PlaneEvent;
                            _logger.LogInformation("Plane Event Received: {@PlaneEvent}", planeEvent);

                            switch (planeEvent.PlaneNumber)
                            {
                                case 1:
                                    Plane1EventReceived?.Invoke(this, new PlaneEventArgs(planeEvent));
                                    break;

                                case 2:
                                    Plane2EventReceived?.Invoke(this, new PlaneEventArgs(planeEvent));
                                    break;
                            }

                            break;

                        case CombinedShotData.ShotDataOneofCase.G3LsShot:
                            // A failing shot is logged and skipped, so later messages keep
                            // flowing.
                            try
                            {
                                ProcessG3lsShot(combinedShotDataEvent.G3LsShot);
                            }
                            catch (Exception exception)
                            {
                                _logger.LogError("A(n) {ExceptionType} was caught while processing a shot from the combined shot data stream. Details: {@Exception}", exception.GetType(), exception);
                            }

                            break;

                        case CombinedShotData.ShotDataOneofCase.ShotLog:
                            _logger.LogInformation("Shot Log Received: {@ShotLog}", combinedShotDataEvent.ShotLog);
                            ShotLogEventReceived?.Invoke(this, new ShotLogEventArgs(combinedShotDataEvent.ShotLog));

                            break;

                        case CombinedShotData.ShotDataOneofCase.None:

                            break;
                    }
                }

                result = true;
            }
            catch (RpcException exception) when (exception.StatusCode == StatusCode.Unimplemented)
            {
                // Unimplemented means the hub doesn't offer this RPC. It is logged without the
                // exception details, and neither catch opens the separate streams.
                _logger.LogInformation($"CombinedShotDataStream received exception with status code: {exception.StatusCode}");
            }
            catch (RpcException exception)
            {
                // Other RPC errors, including cancellation from disposal, end the loop and leave
                // the result false.
                _logger.LogInformation("Combined Shot Data stream disconnected: {@RpcException}", exception);
            }
            finally
            {
                // Disposed on every exit. Non-RPC exceptions still propagate afterwards and end
                // the task with that exception.
                _combinedShotDataEventStream.Dispose();
            }

            return result;
        }

        public void StartHubStateEventStream()
        {
            _logger?.LogInformation("Connecting to hub state stream");
            _hubStateStream = _serviceClient.GetHubSystemStateStream(new GetHubSystemStateStreamRequest());
            // Opens the hub state call and starts the loop that raises HubStateEventReceived.
            _hubStateEventHandlerTask = Task.Run(() => { return HubStateEventHandler(); }, _ctsStateHandler.Token);
        }

        public void StopHubStateEventStream()
        {
            _hubStateStream.Dispose();
            _ctsStateHandler.Cancel();
            _hubStateEventHandlerTask = null;
        }

        private async Task<bool> HubStateEventHandler()
        {
            bool result = false;

            try
            {
                // Each state is passed on as received. No local field changes, unlike the
                // tracking-state stream.
                while (await _hubStateStream.ResponseStream.MoveNext())
                {
                    HubStateEnum hubState = _hubStateStream.ResponseStream.Current.HubSystemState;

                    _logger.LogInformation($"Hub State Received: {hubState}");

                    HubStateEventReceived?.Invoke(this, new HubStateEventArgs(hubState));
                }

                result = true;
            }
            catch (RpcException exception)
            {
                _logger.LogInformation("Hub State Event Stream disconnected: " + exception.Message);
                _hubStateStream.Dispose();
            }

            return result;
        }

        public void StartTrackingStateStream()
        {
            _logger?.LogInformation("Connecting to tracking state stream");
            _trackingStateStream = _serviceClient.GetTrackingStateStream(new GetTrackingStateStreamRequest());
            // Opens the tracking state call, whose loop also keeps IsWaitingForShot current.
            _trackingStateEventHandlerTask = Task.Run(() => TrackingStateEventHandler(), _ctsTrackingStateHandler.Token);
        }

        /// <summary>
        /// Valid only after StartTrackingStateStream. Once stopped, IsWaitingForShot no longer
        /// follows the hub.
        /// </summary>
        public void StopTrackingStateStream()
        {
            _trackingStateStream.Dispose();
            _ctsTrackingStateHandler.Cancel();
            _trackingStateEventHandlerTask = null;
        }

        private async Task<bool> TrackingStateEventHandler()
        {
            bool result = false;

            try
            {
                while (await _trackingStateStream.ResponseStream.MoveNext())
                {
                    TrackingStateEnum trackingState = _trackingStateStream.ResponseStream.Current.TrackingState;
                    // Updated before the event fires, so handlers reading IsWaitingForShot see the
                    // new value.
                    UpdateIsWaitingForShotFromTrackingState(trackingState);

                    _logger.LogInformation($"Tracking State: {trackingState}");

                    TrackingStateEventReceived?.Invoke(this, new TrackingStateEventArgs(trackingState));
                }

                result = true;
            }
            catch (RpcException exception)
            {
                _logger.LogInformation("Tracking State Event Stream disconnected: {@RpcException}", exception);
                _trackingStateStream.Dispose();
            }

            return result;
        }

        /// <summary>
        /// NotTracking clears the flag, and Started or ShotProcessing sets it. Any other state
        /// leaves it unchanged.
        /// </summary>
        private void UpdateIsWaitingForShotFromTrackingState(TrackingStateEnum trackingState)
        {
            switch (trackingState)
            {
                case TrackingStateEnum.StateTrackingNotTracking:
                    IsWaitingForShot = false;
                    break;

                case TrackingStateEnum.StateTrackingStarted:
                case TrackingStateEnum.StateTrackingShotProcessing:
                    IsWaitingForShot = true;
                    break;

                default:
                    break;
            }
        }

        public void StartShotLogEventStream()
        {
            _logger?.LogInformation("Connecting to shot log stream");
            _shotLogEventStream = _serviceClient.GetShotLogStream(new GetShotLogStreamRequest());
            // Opened for every hub, including those that also use the combined stream.
            _shotLogEventHandlerTask = Task.Run(() => { return ShotLogEventHandler(); }, _ctsShotLogEventHandler.Token);
        }

        public void StopShotLogEventStream()
        {
            _shotLogEventStream.Dispose();
            _ctsShotLogEventHandler.Cancel();
            _shotLogEventHandlerTask = null;
        }

        private async Task<bool> ShotLogEventHandler()
        {
            var result = false;

            try
            {
                // Each shot log is logged and raised as ShotLogEventReceived, with no filtering.
                while (await _shotLogEventStream.ResponseStream.MoveNext())
                {
                    var shotLogEvent = _shotLogEventStream.ResponseStream.Current.ShotLog;

                    _logger.LogInformation("Shot Log Received: {@ShotLog}", shotLogEvent);

                    ShotLogEventReceived?.Invoke(this, new ShotLogEventArgs(shotLogEvent));
                }

                result = true;
            }
            catch (RpcException exception)
            {
                _logger.LogInformation("Shot Log Event Stream disconnected: {@RpcException}", exception);
                _shotLogEventStream.Dispose();
            }

            return result;
        }

        public void StartDetailedShotEventStream()
        {
            _logger?.LogInformation("Connecting to Detailed Shot Data stream");
            _detailedShotDataStream = _serviceClient.GetDetailedShotDataStream(new GetDetailedShotDataStreamRequest());
            // Opened for every hub regardless of version.
            _detailedShotEventHandlerTask = Task.Run(() => { return DetailedShotEventHandler(); }, _ctsDetailedShotHandler.Token);
        }

        public void StopDetailedShotEventStream()
        {
            _detailedShotDataStream.Dispose();
            _ctsDetailedShotHandler.Cancel();
            _detailedShotEventHandlerTask = null;
        }

        private async Task<bool> DetailedShotEventHandler()
        {
            var result = false;

            try
            {
                while (await _detailedShotDataStream.ResponseStream.MoveNext())
                {
                    var detailedShotDataEvent = _detailedShotDataStream.ResponseStream.Current.DetailedShotData;

                    // Only the arrival is logged, not the contents, unlike the other streams.
                    _logger.LogInformation($"Detailed Shot Data received");

                    DetailedShotDataReceived?.Invoke(this, new DetailedShotDataEventArgs(detailedShotDataEvent));
                }

                result = true;
            }
            catch (RpcException exception)
            {
                _logger.LogInformation("Detailed Shot Data Stream disconnected: {@RpcException}", exception);
                _detailedShotDataStream.Dispose();
            }

            return result;
        }

        #endregion private_methods
    }
}
