/*
 * Lets pages read the state of the hub link: connection, hub and tracking states, the current
 * calibration and manufacturing info, and the error flags. Pages ask for work through
 * SetTrackingMode and the Update methods, without depending on the gRPC client class.
 */
using System;
using G3LS_Plugin;
using Torbenia.G3Ls;
using Torbenia.LineScan.LineView.Core.EventArgs;

namespace Torbenia.LineScan.LineView.Core
{
    /// <summary>
    /// The hub connection as the pages see it (implemented by G3lsHubGrpcClientService).
    /// </summary>
    public interface IG3lsHubGrpcClients
    {
        IG3lsHubMethods HubInterface { get; }
        bool Connected { get; }
        CalibrationData CurrentCalibration { get; }
        bool CurrentCalibrationValid { get; }
        ManufacturingInfo CurrentManufacturingInfo { get; }
        int RawDataPollRate { get; set; }
        HubStateEnum HubState { get; }
        TrackingStateEnum TrackingState { get; }
        bool CalibrationMismatch { get; }
        bool NeedToRunCalibration { get; }
        bool SystemError { get; }
        bool MissingPcCalFile { get; }
        bool LastCalibrationFailed { get; }

        /// <summary>
        /// Its arguments pair the calibration data with the validity flag, so a handler gets both
        /// values from the same event.
        /// </summary>
        event EventHandler<CalibrationDataEventArgs> CalibrationEventHandler;

        SetTrackingModeResponse SetTrackingMode(SetTrackingModeRequest setTrackingModeRequest);
        void UpdateCalibrationMismatch();
        void UpdateCalibrationData();
        void UpdateLocalSwuVersion(Version localSwuVersion);
    }
}
