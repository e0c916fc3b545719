namespace TortaNex.Core.Models
{
    /// <summary>
    /// The location of the ball within the play area
    /// </summary>
    public enum BallLocation
    {
        /// <summary>
        /// Unknown is 0, so an unset BallLocation reads as Unknown.
        /// </summary>
        Unknown,
        Green,
        Fairway,
        FirstCutRough,
        Rough,
        Tee,
        Hazard,
        Water,
        Fringe
    }
}
