/*
 * Plain record of a finished shot's outcome, with the same ten outcome fields as
 * ShotCompleteMessage but without account, shot data, type or post-shot flag.
 */
namespace TortaNex.Core.Models
{
    public class ShotCompletedEvent
    {
        public BallLocation BallLocation { get; set; }
        public bool BallInHole { get; set; }
        public float DistanceToPin { get; set; }
        public float CarryDistance { get; set; }
        public float TotalDistance { get; set; }
        public float SideCarry { get; set; }
        public float SideTotal { get; set; }
        public float Apex { get; set; }
        public float Curve { get; set; }
        public float AirTime { get; set; }
    }
}
