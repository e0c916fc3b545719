using TortaNex.Core.Models;
using MessagePack;

namespace TortaNex.Core.Interfaces
{
    /// <summary>
    /// Represents a sim configuration.
    /// </summary>
    [Union(0, typeof(SimConfig))]
    public interface ISimConfig
    {
        /// <summary>
        /// Gets or sets the sim Id.
        /// </summary>
        int SimId { get; set; }

        /// <summary>
        /// Gets or sets the model of the sim.
        /// </summary>
        string SimModel { get; set; }

        /// <summary>
        /// Gets or sets the tracking device.
        /// </summary>
        string TrackingDevice { get; set; }
        
        /// <summary>
        /// Gets or sets the tracking software version.
        /// </summary>
        string TrackingVersion { get; set; }

        /// <summary>
        /// Gets or sets the shot detection type.
        /// </summary>
        ShotDetectionType ShotDetectionType { get; set; }

        /// <summary>
        /// Gets or sets the swing detection type.
        /// </summary>
        SwingDetectionType SwingDetectionType { get; set; }

        /// <summary>
        /// Gets or sets the frame spacing.
        /// </summary>
        double FrameSpacing { get; set; }

        /// <summary>
        /// Gets or sets the image width.
        /// </summary>
        double ImageWidth { get; set; }

        /// <summary>
        /// Gets or sets the image height.
        /// </summary>
        double ImageHeight { get; set; }

        /// <summary>
        /// Gets or sets whether swing catalyst is enabled.
        /// </summary>
        bool SwingCatalystEnabled { get; set; }

        /// <summary>
        /// Gets or sets whether swing catalyst prompts on start or not.
        /// </summary>
        bool SwingCatalystPromptOnStart { get; set; }

        /// <summary>
        /// Gets or sets the tracking width.
        /// </summary>
        double TrackingWidth { get; set; }

        /// <summary>
        /// Gets or sets the tracking height.
        /// </summary>
        double TrackingHeight { get; set; }

        /// <summary>
        /// Gets or sets the distance between the tee and the screen.
        /// </summary>
        double TeeToScreen { get; set; }

        /// <summary>
        /// Gets or sets the centerline offset.
        /// </summary>
        double CenterlineOffset { get; set; }

        /// <summary>
        /// Gets or sets whether the simulator has an ion.
        /// </summary>
        bool IonEnabled { get; set; }

        /// <summary>
        /// Gets or sets whether the sim has two ions set in a swing plane configuration.
        /// </summary>
        bool DualIon { get; set; }
    }
}
