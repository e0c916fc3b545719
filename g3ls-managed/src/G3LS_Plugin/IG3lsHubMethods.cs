/*
 * Declares the hub operations as one synchronous interface: the events deliver pushed data such as
 * shots, plane and camera events and state changes, each in its own EventArgs wrapper, while the
 * request/response calls mirror the hub's protobuf messages one to one. The last group compares
 * calibration data with manufacturing info and keeps copies of calibration and manufacturing data
 * on the PC, each Backup call paired with a GetPcBackup read. Because the type extends
 * IShotHandler, an implementation must meet both contracts.
 */
using Torbenia.G3Ls;
using TortaNex.Core.Interfaces;
using Google.Protobuf.WellKnownTypes;
using System;

namespace G3LS_Plugin
{
    /// <summary>
    /// The hub calls that LineView and CalibrationPatch make through the plugin (or its mock).
    /// </summary>
    public interface IG3lsHubMethods : IShotHandler
    {
        /// <summary>
        /// Valid through SystemError take the values 0 to 3; PcCalibrationMismatch and
        /// RunCalibration are aliases equal to Mismatch (1) and PromptToCalibration (2), so
        /// comparisons treat them as the same value, a switch cannot list an alias beside its
        /// target, and ToString on 1 or 2 may give either name.
        /// </summary>
        enum CalibrationCheckResult
        {
            Valid,
            Mismatch,
            PromptToCalibration,
            SystemError,
            PcCalibrationMismatch = Mismatch,
            RunCalibration = PromptToCalibration
        }

        event EventHandler<G3lsShotEventArgs> G3lsShotDataReceived;
        /// <summary>
        /// The two plane events share PlaneEventArgs, whose payload does not say which plane it
        /// came from.
        /// </summary>
        event EventHandler<PlaneEventArgs> Plane1EventReceived;
        event EventHandler<PlaneEventArgs> Plane2EventReceived;
        event EventHandler<ShotLogEventArgs> ShotLogEventReceived;
        event EventHandler<CameraEventArgs> CameraEventReceived;
        event EventHandler<HubStateEventArgs> HubStateEventReceived;
        event EventHandler<TrackingStateEventArgs> TrackingStateEventReceived;
        event EventHandler<DetailedShotDataEventArgs> DetailedShotDataReceived;

        /// <summary>
        /// A default argument is taken from the type the caller uses, so a call through this
        /// interface passes false unless told otherwise, whatever default an implementation
        /// declares.
        /// </summary>
        bool Initialize(bool forceInitialize = false);
        /// <summary>
        /// GetTime is the only member that accepts a deadline; none of the other calls has a time
        /// limit in its signature.
        /// </summary>
        Timestamp GetTime(Empty request, DateTime? deadline = null);
        G3lsRawData GetG3lsRawData(Empty request);
        GetManufacturingInfoResponse GetManufacturingInfo(GetManufacturingInfoRequest request);
        SetManufacturingInfoResponse SetManufacturingInfo(SetManufacturingInfoRequest request);
        GetSystemCalibrationResponse GetSystemCalibration(GetSystemCalibrationRequest request);
        SetSystemCalibrationResponse SetSystemCalibration(SetSystemCalibrationRequest request);
        RetrievePreCalibrationDataResponse RetrievePreCalibrationData(RetrievePreCalibrationDataRequest request);
        SavePreCalibrationDataResponse SavePreCalibrationData(SavePreCalibrationDataRequest request);
        GetCameraConfigurationResponse GetCameraConfiguration(GetCameraConfigurationRequest request);
        SetCameraConfigurationResponse SetCameraConfiguration(SetCameraConfigurationRequest request);
        GetCameraBoardInfoResponse GetCameraBoardInfo(GetCameraBoardInfoRequest request);
        GetHubLogLevelResponse GetHubLogLevel(GetHubLogLevelRequest request);
        SetHubLogLevelResponse SetHubLogLevel(SetHubLogLevelRequest request);
        SetCameraSignalOffsetResponse SetCameraSignalOffset(SetCameraSignalOffsetRequest request);
        GetTrackingModeResponse GetTrackingMode(GetTrackingModeRequest request);
        SetTrackingModeResponse SetTrackingMode(SetTrackingModeRequest request);
        SendRgbTestCommandResponse SendRgbTestCommand(SendRgbTestCommandRequest request);
        SetShotGeneratorConfigurationResponse SetShotGeneratorConfiguration(SetShotGeneratorConfigurationRequest request);
        StartRingBufferDumpResponse StartRingBufferDump(StartRingBufferDumpRequest request);
        StopRingBufferDumpResponse StopRingBufferDump(StopRingBufferDumpRequest request);
        SetTrackingLEDsResponse SetTrackingLEDs(SetTrackingLEDsRequest request);
        SetCameraPowerControlResponse SetCameraPowerControl(SetCameraPowerControlRequest request);
        GetCurrentHubSystemStateResponse GetCurrentHubSystemState(GetCurrentHubSystemStateRequest request);
        GetBaselineResponse GetBaseline(GetBaselineRequest request);

        bool IsSystemCalibrationValid(CalibrationData calibrationData);
        bool IsPreCalibrationValid(PreCalibrationData preCalibrationData);
        CalibrationCheckResult CheckCalibrationStatus(CalibrationData hubSystemCalibration, ManufacturingInfo hubManufacturingInfo);
        void BackupSystemCalibrationToPc(CalibrationData systemCalibrationData);
        void BackupPreCalibrationToPc(PreCalibrationData preCalibrationData);
        void BackupManufacturingInfoToPc(ManufacturingInfo manufacturingInfo);
        CalibrationData GetPcBackupSystemCalibration();
        PreCalibrationData GetPcBackupPreCalibration();
        ManufacturingInfo GetPcBackupManufacturingInfo();
    }
}
