namespace TortaNex.Core.Models
{
    /// <summary>
    /// Represents all of SeltaNix's shot detection type.
    /// </summary>
    public enum ShotDetectionType
    {
        /// <summary>
        /// None is 0, so an unset value means no shot detection. Numbers are explicit, so add new
        /// types after Default = 6 to keep every existing number.
        /// </summary>
        None = 0,
        
        /// <summary>
        /// Represents DSP V6 shot detection.
        /// </summary>
        Dsp = 1,

        /// <summary>
        /// Represents Ion Launch Detection's linescan shot detection (included with V2.5 firmware).
        /// </summary>
        Linescan = 2,

        /// <summary>
        /// Represents fake shot detection.
        /// </summary>
        Fake = 3,

        /// <summary>
        /// Represents launch monitor shot detection.
        /// </summary>
        LaunchMonitor = 4,
        
        /// <summary>
        /// Represents gen 3 linescan V3.1 (gen 3) shot detection.
        /// </summary>
        Gen3Linescan = 5,

        /// <summary>
        /// Represents an legacy shot detection method, will automatically reference what is defined in config.
        /// </summary>
        Default = 6,
    }
}
