using TortaNex.Core.Interfaces;
using System.Runtime.CompilerServices;

namespace TortaNex.Core.Models
{
    /// <summary>
    /// A class intended to be displayed and updated by a UI for testing purposes with a simulated shot data
    /// </summary>
    public class NewFakeShotRequestOptions : IFakeShotRequestOptions
    {
        /// <summary>
        /// Plain storage with no flooring, clamping or change notification, unlike
        /// FakeShotRequestOptions.
        /// </summary>
        public double BallDirection { get; set; }
        public double BallSpeed { get; set; }
        public double LaunchAngle { get; set; }
        public double SideSpin { get; set; }
        public double? SystoolXOffset { get; set; }
    }
}
