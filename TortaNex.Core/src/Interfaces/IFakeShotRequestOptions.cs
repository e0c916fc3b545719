namespace TortaNex.Core.Interfaces
{
    /// <summary>
    /// An interface for the IFakeShotRequestOptions since it's used by LMCore, HSSim, and GameHandler. Since it could reside in multiple places, this creates a common ancestor that can be used in the specific handlers.
    /// </summary>
    public interface IFakeShotRequestOptions
    {
        /// <summary>
        /// FakeShotRequestOptions floors values and raises change events when they are set.
        /// NewFakeShotRequestOptions stores them as given.
        /// </summary>
        double BallDirection { get; set; }
        double BallSpeed { get; set; }
        double LaunchAngle { get; set; }
        double SideSpin { get; set; }
        double? SystoolXOffset { get; set; }
    }
}
