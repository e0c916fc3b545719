/*
 * Holds the simulator configuration in a MessagePack-serializable form. It is built from the same
 * settings and tracking configuration as SimBoothDataMessage, plus the shot detection, swing
 * detection and putting modes. With keyAsPropertyName set, each property name serves as its key in
 * the serialized map, so renaming a property changes what is written and read.
 * TrackingCommandResult carries an instance of this class.
 */
using MessagePack;

namespace TortaNex.Core.Models
{
    [MessagePackObject(keyAsPropertyName: true)]
    public class SimConfig : Interfaces.ISimConfig
    {
        public int SimId { get; set; }
        public string SimModel { get; set; }
        public string TrackingDevice { get; set; }
        public string TrackingVersion { get; set; }
        public ShotDetectionType ShotDetectionType { get; set; }
        public SwingDetectionType SwingDetectionType { get; set; }
        public PuttingMode PuttingMode { get; set; }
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

        /// <summary>
        /// Lets an empty instance be created and then filled property by property.
        /// </summary>
        public SimConfig() { }

        /// <summary>
        /// Calls GetTrackingConfig once. SimId, TrackingDevice, the three mode values,
        /// CenterlineOffset and DualIon come from settings directly; the rest come from the
        /// tracking configuration.
        /// </summary>
        public SimConfig(Interfaces.IFSCoreSettings settings)
        {
            var trackingConfiguration = settings.GetTrackingConfig();
            SimId = settings.SimID;
            SimModel = trackingConfiguration.SimModel;
            TrackingDevice = settings.TrackingDevice;
            TrackingVersion = trackingConfiguration.TrackingVersion;
            ShotDetectionType = settings.ShotDetectionType;
            SwingDetectionType = settings.SwingDetectionType;
            PuttingMode = settings.PuttingMode;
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
