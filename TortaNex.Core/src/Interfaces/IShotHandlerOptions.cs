using TortaNex.Core.Models;

namespace TortaNex.Core.Interfaces
{
    /// <summary>
    /// Provides all of the options for a <see cref="IShotHandler"/>.
    /// </summary>
    public interface IShotHandlerOptions
    {
        /// <summary>
        /// Whether to throttle repeated shot incoming shots
        /// </summary>
        bool? ThrottleShotDetection { get; set; }

        /// <summary>
        /// Whether we are looking for incoming shots even if we don't see a swing.
        /// </summary>
        bool? SwingHandlerShotsAllowedRequired { get; set; }
        /// <summary>
        /// The amount of time (seconds) to throttle another shot being processed after a successful shot already happened.
        /// </summary>
        float? ShotDetectionThrottleInSeconds { get; set; }

        /// <summary>
        /// How long we should look for shots at all before stopping (in milliseconds).
        /// </summary>
        int? ShotDetectionTimeoutInMilliseconds { get; set; }

        /// <summary>
        /// The tracked object's size in inches.
        /// </summary>
        float? TrackedObjectSizeInInches { get; set; }

        /// <summary>
        /// The distance between the tee and the hitting screen in inches.
        /// </summary>
        float? DistanceFromTeeToScreenInInches { get; set; }

        /// <summary>
        /// The width of the tracked area in inches.
        /// </summary>
        float? TrackingWidthInInches { get; set; }

        /// <summary>
        /// The X coordinate of the baseball's location along the projected tracking plane.
        /// </summary>
        float? XPlaneCoordinateOverride { get; set; }
        /// <summary>
        /// The spacing between tracking planes.
        /// </summary>
        float? TrackingPlaneSpacingInInches { get; set; }

        /// <summary>
        /// The defined launch angle modifier.
        /// </summary>
        float? LaunchAngleModifier { get; set; }

        /// <summary>
        /// The game type.
        /// </summary>
        GameType? GameType { get; set; }

        /// <summary>
        /// The endpoint location of this particular shot handler.
        /// </summary>
        string HandlerEndpoint { get; set; }

        /// <summary>
        /// The shot detection type for this shot handler.
        /// </summary>
        ShotDetectionType ShotDetectionType { get; set; }

        /// <summary>
        /// Updates the shot handler options with the given options.
        /// </summary>
        /// <param name="options">The options to load from.</param>
        void UpdateFromExisting(IShotHandlerOptions options);

        /// <summary>
        /// This is a plain bool, unlike the nullable options above, so it has no null state to mark
        /// it as unset. Units differ between related options. ShotDetectionThrottleInSeconds is in
        /// seconds and ShotDetectionTimeoutInMilliseconds is in milliseconds, so a throttle of 1.5
        /// and a timeout of 1500 cover the same span.
        /// </summary>
        bool IsHardwareSimulationMode { get; set; }
    }
}
