namespace TortaNex.Core.Models
{
    /// <summary>
    /// Represents all of SeltaNix's swing detection type.
    /// </summary>
    public enum SwingDetectionType
    {
        /// <summary>
        /// None is 0. Numbers differ from ShotDetectionType, for example LaunchMonitor is 3 here
        /// and 4 there, so never cast one enum to the other.
        /// </summary>
        None = 0,

        /// <summary>
        /// Represents camera swing analysis.
        /// </summary>
        Ion = 1,

        /// <summary>
        /// Represents fake swing analysis.
        /// </summary>
        Fake = 2,

        /// <summary>
        /// Represents launch monitor swing analysis.
        /// </summary>
        LaunchMonitor = 3,
        /// <summary>
        /// Represents an legacy swing analysis type, invoking the default as defined in config.
        /// </summary>
        Default = 4,
    }
}
