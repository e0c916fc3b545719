namespace TortaNex.Core.Models
{
    /// <summary>
    /// Represents the components of SeltaNix's tracking system.
    /// </summary>
    public enum TrackingSystemComponent
    {
        /// <summary>
        /// Represents the shot tracking subsystem.
        /// </summary>
        ShotTracking,

        /// <summary>
        /// Represents the swing tracking subsystem.
        /// </summary>
        SwingTracking
    }
}
