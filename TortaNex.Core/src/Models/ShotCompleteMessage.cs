/*
 * Typed message reporting the outcome of a completed shot: distances, hole-out, flight figures,
 * ball location and optionally the ShotMessage it came from. Each constructor sets a larger subset
 * of fields. Anything left unset keeps its default: AccountID "0", numbers 0, references null. No
 * constructor sets ShowIon3PostShotScreen, so it stays false unless assigned afterwards.
 */
namespace TortaNex.Core.Models
{
    public class ShotCompleteMessage : TypedMessage
    {
        public override string Type { get; set; } = "ShotCompleteMessage";
        public string AccountID { get; set; } = "0";
        public float DistanceToPin { get; set; }
        public bool BallInHole { get; set; }
        public float CarryDistance { get; set; }
        public float TotalDistance { get; set; }
        public float SideCarry { get; set; }
        public float SideTotal { get; set; }
        public float Apex { get; set; }
        public float Curve { get; set; }
        public float AirTime { get; set; }
        public BallLocation BallLocation { get; set; }
        public bool ShowIon3PostShotScreen { get; set; }
        public ShotMessage ShotData { get; set; }

        public ShotCompleteMessage()
        {
        }

        /// <summary>
        /// AccountID stays "0", and ShotData and the side, apex, curve and air-time values keep
        /// their defaults.
        /// </summary>
        public ShotCompleteMessage(float distanceToPin, bool ballInHole, float carryDistance, float totalDistance, BallLocation ballLocation)
        {
            DistanceToPin = distanceToPin;
            BallInHole = ballInHole;
            CarryDistance = carryDistance;
            TotalDistance = totalDistance;
            BallLocation = ballLocation;
        }

        /// <summary>
        /// SideCarry, SideTotal, Apex, Curve and AirTime stay 0.
        /// </summary>
        public ShotCompleteMessage(string accountID, float distanceToPin, bool ballInHole, float carryDistance, float totalDistance, BallLocation ballLocation, ShotMessage shotData)
        {
            AccountID = accountID;
            DistanceToPin = distanceToPin;
            BallInHole = ballInHole;
            CarryDistance = carryDistance;
            TotalDistance = totalDistance;
            BallLocation = ballLocation;
            ShotData = shotData;
        }

        /// <summary>
        /// Sets every outcome field. Only ShowIon3PostShotScreen and Type keep their defaults.
        /// </summary>
        public ShotCompleteMessage(string accountID, float distanceToPin, bool ballInHole, float carryDistance, float totalDistance, BallLocation ballLocation, ShotMessage shotData, float sideCarry, float sideTotal, float apex, float curve, float airTime)
        {
            AccountID = accountID;
            DistanceToPin = distanceToPin;
            BallInHole = ballInHole;
            CarryDistance = carryDistance;
            TotalDistance = totalDistance;
            BallLocation = ballLocation;
            ShotData = shotData;
            SideCarry = sideCarry;
            SideTotal = sideTotal;
            Apex = apex;
            Curve = curve;
            AirTime = airTime;
        }
    }
}
