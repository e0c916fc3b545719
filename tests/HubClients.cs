/*
 * Implements IG3lsHubGrpcClients around an already connected plugin, so pages and steps can be
 * handed a hub without the gRPC client service. Only HubInterface and SetTrackingMode reach the
 * plugin. Every other member returns a fixed value or does nothing.
 */
using System;
using G3LS_Plugin;
using Torbenia.G3Ls;
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.EventArgs;

namespace LineView.Tests
{
    /// <summary>The hub connection as the program's G3lsHubGrpcClientService hands it to pages and steps: the plugin, connected.</summary>
    public class HubClients : IG3lsHubGrpcClients
    {
        public HubClients(IG3lsHubMethods hub) => HubInterface = hub;
        public IG3lsHubMethods HubInterface { get; }
        /// <summary>
        /// Starts true, as the plugin is expected to be connected already.
        /// </summary>
        public bool Connected { get; set; } = true;
        public CalibrationData CurrentCalibration => null;
        public bool CurrentCalibrationValid { get; set; }
        public ManufacturingInfo CurrentManufacturingInfo => null;
        public int RawDataPollRate { get; set; } = 50;
        public HubStateEnum HubState => default;
        public TrackingStateEnum TrackingState => default;
        public bool CalibrationMismatch { get; set; }
        public bool NeedToRunCalibration => false;
        public bool SystemError => false;
        public bool MissingPcCalFile => false;
        public bool LastCalibrationFailed => false;
        /// <summary>
        /// Empty accessors: subscribing does nothing, so no handler is ever called.
        /// </summary>
        public event EventHandler<CalibrationDataEventArgs> CalibrationEventHandler { add { } remove { } }
        public SetTrackingModeResponse SetTrackingMode(SetTrackingModeRequest request) => HubInterface.SetTrackingMode(request);
        /// <summary>
        /// The three update methods do nothing and change no state.
        /// </summary>
        public void UpdateCalibrationMismatch() { }
        public void UpdateCalibrationData() { }
        public void UpdateLocalSwuVersion(Version localSwuVersion) { }
    }
}
