// Stand-in for the G3LS hub (the four-camera line-scan device that LineView reaches over gRPC on
// port 8085). A gRPC server on the generated G3lsService.G3lsServiceBase: the unary calls keep the
// hub's state (what a Set stores, the matching Get returns), GetTime gives the clock, a raw-data
// frame is the seeded one with its number counting up, and the event streams stay open (with no
// shots, no events) until the client ends them.
// Usage: mono HubStandIn.exe PORT STATE.json   (PORT 0 picks a free port; the chosen one is printed)
// STATE.json: {"calibration":{CalibrationData},"preCalibration":{PreCalibrationData},
//              "manufacturingInfo":{ManufacturingInfo},"cameraConfigurations":[{CameraConfiguration},...],
//              "rawData":{G3lsRawData}} in protobuf JSON; a missing part is unset or empty.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Torbenia.G3Ls;
using Torbenia.G3Ls.Rpc;

namespace HubStandIn
{
    public class Program
    {
        public static void Main(string[] args)
        {
            var server = new Server
            {
                Services = { G3lsService.BindService(new Hub(args[1])) },
                Ports = { new ServerPort("127.0.0.1", int.Parse(args[0]), ServerCredentials.Insecure) }
            };
            server.Start();
            Console.WriteLine($"listening on {server.Ports.First().BoundPort}");
            Thread.Sleep(Timeout.Infinite);
        }
    }

    public class Hub : G3lsService.G3lsServiceBase
    {
        private CalibrationData _calibration;
        private PreCalibrationData _preCalibration;
        private ManufacturingInfo _manufacturingInfo;
        private TrackingMode _trackingMode;
        private Timestamp _frameCountResetTime = Timestamp.FromDateTime(DateTime.UtcNow);
        private int _frameNumber;
        private SysLogLevel _sysLogLevel;
        private RingBufferCaptureLevel _ringBufferCaptureLevel;
        private readonly Dictionary<CameraSelection, CameraConfiguration> _cameraConfigurations = new Dictionary<CameraSelection, CameraConfiguration>();
        private readonly G3lsRawData _rawData;

        public Hub(string stateFile)
        {
            JObject state;
            using (var reader = new JsonTextReader(new StreamReader(stateFile)) { DateParseHandling = DateParseHandling.None })
            {
                state = JObject.Load(reader);
            }
            _calibration = Parse<CalibrationData>(state["calibration"]);
            _preCalibration = Parse<PreCalibrationData>(state["preCalibration"]);
            _manufacturingInfo = Parse<ManufacturingInfo>(state["manufacturingInfo"]);
            _rawData = Parse<G3lsRawData>(state["rawData"]) ?? new G3lsRawData();
            foreach (var configuration in state["cameraConfigurations"]?.Select(Parse<CameraConfiguration>) ?? Enumerable.Empty<CameraConfiguration>())
            {
                _cameraConfigurations[configuration.CameraSelect] = configuration;
            }
        }

        private static T Parse<T>(JToken json) where T : IMessage, new()
        {
            return json == null ? default : JsonParser.Default.Parse<T>(json.ToString());
        }

        private static async Task OpenUntilCancelled(ServerCallContext context)
        {
            try
            {
                await Task.Delay(Timeout.Infinite, context.CancellationToken);
            }
            catch (TaskCanceledException)
            {
            }
        }

        public override Task<Timestamp> GetTime(Empty request, ServerCallContext context) => Task.FromResult(Timestamp.FromDateTime(DateTime.UtcNow));

        public override Task<ClientConnectResponse> ClientConnect(ClientConnectRequest request, ServerCallContext context) => Task.FromResult(new ClientConnectResponse());

        public override Task<ClientDisconnectResponse> ClientDisconnect(ClientDisconnectRequest request, ServerCallContext context) => Task.FromResult(new ClientDisconnectResponse());

        public override Task<GetSystemCalibrationResponse> GetSystemCalibration(GetSystemCalibrationRequest request, ServerCallContext context) => Task.FromResult(new GetSystemCalibrationResponse { CalibrationData = _calibration });

        public override Task<SetSystemCalibrationResponse> SetSystemCalibration(SetSystemCalibrationRequest request, ServerCallContext context)
        {
            _calibration = request.CalibrationData;
            return Task.FromResult(new SetSystemCalibrationResponse());
        }

        public override Task<RetrievePreCalibrationDataResponse> RetrievePreCalibrationData(RetrievePreCalibrationDataRequest request, ServerCallContext context) => Task.FromResult(new RetrievePreCalibrationDataResponse { PreCalibrationData = _preCalibration });

        public override Task<SavePreCalibrationDataResponse> SavePreCalibrationData(SavePreCalibrationDataRequest request, ServerCallContext context)
        {
            _preCalibration = request.PreCalibrationData;
            return Task.FromResult(new SavePreCalibrationDataResponse());
        }

        public override Task<GetManufacturingInfoResponse> GetManufacturingInfo(GetManufacturingInfoRequest request, ServerCallContext context) => Task.FromResult(new GetManufacturingInfoResponse { ManufacturingInfo = _manufacturingInfo });

        public override Task<SetManufacturingInfoResponse> SetManufacturingInfo(SetManufacturingInfoRequest request, ServerCallContext context)
        {
            _manufacturingInfo = request.ManufacturingInfo;
            return Task.FromResult(new SetManufacturingInfoResponse());
        }

        public override Task<GetCameraBoardInfoResponse> GetCameraBoardInfo(GetCameraBoardInfoRequest request, ServerCallContext context)
        {
            var response = new GetCameraBoardInfoResponse();
            response.CameraBoardInfos.Add(_manufacturingInfo?.CameraBoardInfo.Where(b => request.CameraSelections.Count == 0 || request.CameraSelections.Contains(b.CameraSelection)) ?? Enumerable.Empty<CameraBoardInfo>());
            return Task.FromResult(response);
        }

        public override Task<SetTrackingModeResponse> SetTrackingMode(SetTrackingModeRequest request, ServerCallContext context)
        {
            _trackingMode = request.TrackingMode;
            _frameCountResetTime = Timestamp.FromDateTime(DateTime.UtcNow);
            return Task.FromResult(new SetTrackingModeResponse { FrameCountResetTime = _frameCountResetTime });
        }

        public override Task<GetTrackingModeResponse> GetTrackingMode(GetTrackingModeRequest request, ServerCallContext context) => Task.FromResult(new GetTrackingModeResponse { TrackingMode = _trackingMode, FrameCountResetTime = _frameCountResetTime });

        public override Task<GetCurrentHubSystemStateResponse> GetCurrentHubSystemState(GetCurrentHubSystemStateRequest request, ServerCallContext context) => Task.FromResult(new GetCurrentHubSystemStateResponse { HubSystemState = _trackingMode == TrackingMode.NotSet ? HubStateEnum.StateStandby : HubStateEnum.StateNormalTracking });

        public override Task<G3lsRawData> GetG3lsRawData(Empty request, ServerCallContext context)
        {
            G3lsRawData frame = _rawData.Clone();
            frame.FrameNumber = Interlocked.Increment(ref _frameNumber);
            return Task.FromResult(frame);
        }

        public override Task<StartRingBufferDumpResponse> StartRingBufferDump(StartRingBufferDumpRequest request, ServerCallContext context) => Task.FromResult(new StartRingBufferDumpResponse());

        public override async Task<StopRingBufferDumpResponse> StopRingBufferDump(StopRingBufferDumpRequest request, ServerCallContext context) => new StopRingBufferDumpResponse { G3LsRawData = await GetG3lsRawData(new Empty(), context) };

        public override Task<GetBaselineResponse> GetBaseline(GetBaselineRequest request, ServerCallContext context) => Task.FromResult(new GetBaselineResponse());

        public override Task<GetCameraConfigurationResponse> GetCameraConfiguration(GetCameraConfigurationRequest request, ServerCallContext context)
        {
            var response = new GetCameraConfigurationResponse();
            response.CameraConfiguration.Add(_cameraConfigurations.Values.Where(c => request.CamerasToGet.Count == 0 || request.CamerasToGet.Contains(c.CameraSelect)));
            return Task.FromResult(response);
        }

        public override Task<SetCameraConfigurationResponse> SetCameraConfiguration(SetCameraConfigurationRequest request, ServerCallContext context)
        {
            foreach (var configuration in request.CameraConfiguration)
            {
                _cameraConfigurations[configuration.CameraSelect] = configuration;
            }
            return Task.FromResult(new SetCameraConfigurationResponse());
        }

        public override Task<GetHubLogLevelResponse> GetHubLogLevel(GetHubLogLevelRequest request, ServerCallContext context) => Task.FromResult(new GetHubLogLevelResponse { SyslogLevel = _sysLogLevel, RingBufferCaptureLevel = _ringBufferCaptureLevel });

        public override Task<SetHubLogLevelResponse> SetHubLogLevel(SetHubLogLevelRequest request, ServerCallContext context)
        {
            _sysLogLevel = request.HasSyslogLevel ? request.SyslogLevel : _sysLogLevel;
            _ringBufferCaptureLevel = request.HasRingBufferCaptureLevel ? request.RingBufferCaptureLevel : _ringBufferCaptureLevel;
            return Task.FromResult(new SetHubLogLevelResponse());
        }

        public override Task<SendRgbTestCommandResponse> SendRgbLedTestCommand(SendRgbTestCommandRequest request, ServerCallContext context) => Task.FromResult(new SendRgbTestCommandResponse());

        public override Task<SetCameraSignalOffsetResponse> SetCameraSignalOffset(SetCameraSignalOffsetRequest request, ServerCallContext context) => Task.FromResult(new SetCameraSignalOffsetResponse());

        public override Task<SetTrackingLEDsResponse> SetTrackingLEDs(SetTrackingLEDsRequest request, ServerCallContext context) => Task.FromResult(new SetTrackingLEDsResponse());

        public override Task<SetCameraPowerControlResponse> SetCameraPowerControl(SetCameraPowerControlRequest request, ServerCallContext context) => Task.FromResult(new SetCameraPowerControlResponse());

        public override Task<SetShotGeneratorConfigurationResponse> SetShotGeneratorConfiguration(SetShotGeneratorConfigurationRequest request, ServerCallContext context) => Task.FromResult(new SetShotGeneratorConfigurationResponse());

        public override Task GetShotStream(Empty request, IServerStreamWriter<G3lsShot> responseStream, ServerCallContext context) => OpenUntilCancelled(context);

        public override Task GetPlaneEventStream(GetPlaneEventStreamRequest request, IServerStreamWriter<GetPlaneEventStreamResponse> responseStream, ServerCallContext context) => OpenUntilCancelled(context);

        public override Task GetCameraEventStream(GetCameraEventStreamRequest request, IServerStreamWriter<GetCameraEventStreamResponse> responseStream, ServerCallContext context) => OpenUntilCancelled(context);

        public override Task GetShotLogStream(GetShotLogStreamRequest request, IServerStreamWriter<GetShotLogStreamResponse> responseStream, ServerCallContext context) => OpenUntilCancelled(context);

        public override Task GetCombinedShotDataStream(GetCombinedShotDataStreamRequest request, IServerStreamWriter<GetCombinedShotDataStreamResponse> responseStream, ServerCallContext context) => OpenUntilCancelled(context);

        public override Task GetHubSystemStateStream(GetHubSystemStateStreamRequest request, IServerStreamWriter<GetHubSystemStateStreamResponse> responseStream, ServerCallContext context) => OpenUntilCancelled(context);

        public override Task GetTrackingStateStream(GetTrackingStateStreamRequest request, IServerStreamWriter<GetTrackingStateStreamResponse> responseStream, ServerCallContext context) => OpenUntilCancelled(context);

        public override Task GetDetailedShotDataStream(GetDetailedShotDataStreamRequest request, IServerStreamWriter<GetDetailedShotDataStreamResponse> responseStream, ServerCallContext context) => OpenUntilCancelled(context);
    }
}
