namespace TortaNex.Core.Interfaces
{
    /// <summary>
    /// Represents the options needed for a shot.
    /// </summary>
    public interface IFakeShotRequestOptions
    {
        /// <summary>
        /// Gets the ball direction/yaw.
        /// </summary>
        double BallDirection { get; }

        /// <summary>
        /// Gets the ball speed.
        /// </summary>
        double BallSpeed { get; }

        /// <summary>
        /// Gets the launch angle.
        /// </summary>
        double LaunchAngle { get; }

        /// <summary>
        /// Gets the side spin.
        /// </summary>
        double SideSpin { get; }

        /// <summary>
        /// Gets the systool's X offset.
        /// </summary>
        double? SystoolXOffset { get; }
    }
}
