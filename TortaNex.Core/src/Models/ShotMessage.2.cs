/*
 * Carries the measurements of one shot as a typed message whose Type defaults to "shotData": ball
 * launch, spin, club, velocity and screen values plus tracking metadata. The two ways to copy it
 * differ. DuplicateMessage clones each property declared here, keeping Type, the IDs and the
 * timestamp. The copy constructor goes through UpdateShot, which tags the new message
 * "shotUpdateData" and copies only SystemObject and the ball, club, velocity and frame
 * measurements. Fields that UpdateShot skips keep their defaults in the copy.
 */
using System;

namespace TortaNex.Core.Models
{
    public class ShotMessage : TypedMessage
    {
        public bool RecommendPuttDetected { get; set; }
		public int ShotID { get; set; }
        public int SimID { get; set; }
        public long Timestamp { get; set; }
        public float BallSpeed { get; set; }
        public float LaunchAngle { get; set; }
        public float BallDirection { get; set; }
        public float SpinAxis { get; set; }
        public float SpinRate { get; set; }
        public float ScreenCollisionX { get; set; }
        public float ScreenCollisionY { get; set; }
        public float BackSpin { get; set; }
        public float SideSpin { get; set; }

        public float ClubAngleFace { get; set; }
        public float ClubAnglePath { get; set; }
        public float ClubHeadSpeed { get; set; }

        /// <summary>
        /// Overrides TypedMessage.Type so that a newly created shot message is tagged "shotData";
        /// UpdateShot replaces this tag.
        /// </summary>
        public override string Type { get; set; } = "shotData";
        public string SystemObject { get; set; } = "tracks";
        /// <summary>
        /// TrackingUsed and CamUsed read "none" until a producer sets them, and the copy
        /// constructor leaves them that way.
        /// </summary>
        public string TrackingUsed { get; set; } = "none";
        public string CamUsed { get; set; } = "none";
        public bool DemoHandThrownBall { get; set; }

        public double ThrownBallOriginX { get; set; }
        public double ThrownBallOriginY { get; set; }
        public double ThrownBallOriginZ { get; set; }
        public GolfClubType ClubUsed { get; set; }
        public float VelocityX { get; set; }
        public float VelocityY { get; set; }
        public float VelocityZ { get; set; }
        public float TeeFrameX { get; set; }
        public float TeeFrameY { get; set; }
        public float ScreenFrameX { get; set; }
        public float ScreenFrameY { get; set; }




        public ShotMessage()
        {

        }

        /// <summary>
        /// Builds an update message from an existing shot. ShotID, SimID, Timestamp, ClubUsed,
        /// TrackingUsed, CamUsed, RecommendPuttDetected and the thrown-ball fields are not carried
        /// over, so afterward ShotID is 0 and TrackingUsed is "none".
        /// </summary>
        public ShotMessage(ShotMessage sm)
        {
            UpdateShot(sm);
        }
        /// <summary>
        /// A full property-by-property copy that includes Type, so duplicating an update message
        /// keeps "shotUpdateData". A property added to the class needs to be added here as well, or
        /// it will be dropped from duplicates.
        /// </summary>
        public ShotMessage DuplicateMessage()
        {
            var newShotMessage = new ShotMessage
            {
                BackSpin = BackSpin,
                BallDirection = BallDirection,
                BallSpeed = BallSpeed,
                CamUsed = CamUsed,
                ClubAngleFace = ClubAngleFace,
                ClubAnglePath = ClubAnglePath,
                ClubHeadSpeed = ClubHeadSpeed,
                ClubUsed = ClubUsed,
                DemoHandThrownBall = DemoHandThrownBall,
                ThrownBallOriginX = ThrownBallOriginX,
                ThrownBallOriginY = ThrownBallOriginY,
                ThrownBallOriginZ = ThrownBallOriginZ,
                LaunchAngle = LaunchAngle,
                RecommendPuttDetected = RecommendPuttDetected,
                ScreenCollisionX = ScreenCollisionX,
                ScreenCollisionY = ScreenCollisionY,
                ScreenFrameX = ScreenFrameX,
                ScreenFrameY = ScreenFrameY,
                ShotID = ShotID,
                SideSpin = SideSpin,
                SimID = SimID,
                SpinAxis = SpinAxis,
                SpinRate = SpinRate,
                SystemObject = SystemObject,
                TeeFrameX = TeeFrameX,
                TeeFrameY = TeeFrameY,
                Timestamp = Timestamp,
                TrackingUsed = TrackingUsed,
                Type = Type,
                VelocityX = VelocityX,
                VelocityY = VelocityY,
                VelocityZ = VelocityZ
            };

            return newShotMessage;
        }

        private void UpdateShot(ShotMessage sm)
        {
            // Type is set unconditionally, so a message made by the copy constructor is always
            // "shotUpdateData", whatever the source's Type was.
            Type = "shotUpdateData";
            SystemObject = sm.SystemObject;
            BallSpeed = sm.BallSpeed;
            LaunchAngle = sm.LaunchAngle;
            BallDirection = sm.BallDirection;
            SpinAxis = sm.SpinAxis;
            SpinRate = sm.SpinRate;
            ScreenCollisionX = sm.ScreenCollisionX;
            ScreenCollisionY = sm.ScreenCollisionY;
            BackSpin = sm.BackSpin;
            SideSpin = sm.SideSpin;
            ClubAngleFace = sm.ClubAngleFace;
            ClubAnglePath = sm.ClubAnglePath;
            ClubHeadSpeed = sm.ClubHeadSpeed;
            VelocityX = sm.VelocityX;
            VelocityY = sm.VelocityY;
            VelocityZ = sm.VelocityZ;
            TeeFrameX = sm.TeeFrameX;
            TeeFrameY = sm.TeeFrameY;
            ScreenFrameX = sm.ScreenFrameX;
            ScreenFrameY = sm.ScreenFrameY;
        }
    }
}
