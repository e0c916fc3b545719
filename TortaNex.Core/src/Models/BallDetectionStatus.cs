namespace TortaNex.Core.Models
{
    /// <summary>
    /// Represents the number of balls currently detected.
    /// </summary>
    public enum BallDetectionStatus
    {
        /// <summary>
        /// NoBall is 0, so a default value reads as NoBall, not Unknown.
        /// </summary>
        NoBall,
        OneBall,
        MultipleBalls,
        Unknown
    }
}
