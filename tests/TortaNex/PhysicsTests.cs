using TortaNex.Core;
using Xunit;

namespace LineView.Tests.TortaNex
{
    public class PhysicsTests
    {
        [Fact]
        public void ShotWorkedOutByHand()
        {
            // vy 100 in/s at ball-centre height: sqrt(100² + 2·386.089·0.8399) = 103.19 in/s up, 100 in/s forward.
            Assert.Equal(45.90, Physics.GetLaunchAngle(0, 100, 100, 0.8399), 2);
            // 10 in sideways over 10 in between the planes is 45° to the right.
            Assert.Equal(45.0, Physics.GetBallDirection(10, 0, 10), 3);
            // 1760 in/s is 100 mph.
            Assert.Equal(100.0, Physics.GetBallSpeed(0, 0, 1760), 3);
        }

        [Fact]
        public void BallBelowCentreThatDoesNotRiseHasNoLaunch()
        {
            Assert.Equal(0, Physics.GetLaunchAngle(0, 0.1, 500, 0.5));
            Assert.Equal(0, Physics.GetLaunchAngle(0, 0, 0, 5));
        }
    }
}
