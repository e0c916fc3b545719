/*
 * Snapshots booth configuration into a "boothData" message at construction. SimID, TrackingDevice,
 * CenterlineOffset and DualIon come straight from the settings object. Every other value comes
 * from the tracking configuration that settings.GetTrackingConfig returns, which is fetched once.
 * Because the values are copied into plain properties, later changes to the settings do not reach
 * an existing message.
 */
using TortaNex.Core.Interfaces;
using TortaNex.Core.Models;
using System;

namespace TortaNex.Core.Models
{
    public class SimBoothDataMessage : TypedMessage
    {
        public int SimID { get; set; }
        public string SimModel { get; set; }
        public string TrackingDevice { get; set; }
        public string TrackingVersion { get; set; }
        public double FrameSpacing { get; set; }
        public double ImageWidth { get; set; }
        public double ImageHeight { get; set; }
        public bool SwingCatalystEnabled { get; set; }
        public bool SwingCatalystPromptOnStart { get; set; }
        public double TrackingWidth { get; set; }
        public double TrackingHeight { get; set; }
        public double TeeToScreen { get; set; }
        public double CenterlineOffset { get; set; }
        public bool IonEnabled { get; set; }
        public bool DualIon { get; set; }

        public override string Type { get; set; } = "boothData";

        /// <summary>
        /// This is the only constructor, so each instance is built from a settings object.
        /// SimConfig reads the same fields and also adds the shot detection, swing detection and
        /// putting modes.
        /// </summary>
        public SimBoothDataMessage(IFSCoreSettings settings)
        {
            var trackingConfiguration = settings.GetTrackingConfig();
            SimID = settings.SimID;
            SimModel = trackingConfiguration.SimModel;
            TrackingDevice = settings.TrackingDevice;
            TrackingVersion = trackingConfiguration.TrackingVersion;
            FrameSpacing = trackingConfiguration.FrameSpacing;
            ImageWidth = trackingConfiguration.ImageWidth;
            ImageHeight = trackingConfiguration.ImageHeight;
            SwingCatalystEnabled = trackingConfiguration.SwingCatalystEnabled;
            SwingCatalystPromptOnStart = trackingConfiguration.SwingCatalystPromptOnStart;
            TrackingWidth = trackingConfiguration.TrackingWidth;
            TrackingHeight = trackingConfiguration.TrackingHeight;
            TeeToScreen = trackingConfiguration.TeeToScreen;
            CenterlineOffset = settings.CenterlineOffset;
            IonEnabled = trackingConfiguration.IonEnabled;
            DualIon = settings.DualIon;
        }
    }
}
