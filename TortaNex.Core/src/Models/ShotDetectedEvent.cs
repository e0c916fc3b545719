/*
 * Flattened event form of a detected shot, built either empty or from a ShotMessage. Some fields
 * are renamed on the way: BallSpeed becomes Speed and BallDirection becomes LaunchDirection.
 */
using TortaNex.Core.Interfaces;
using System;

namespace TortaNex.Core.Models
{
    public class ShotDetectedEvent
    {
        public ShotDetectionType DetectionType { get; set; }
        public float Speed { get; set; }
        public float LaunchAngle { get; set; }
        public float LaunchDirection { get; set; }
        public float ScreenCollision_X { get; set; }
        public float ScreenCollision_Y { get; set; }
        public float ScreenFrame_X { get; set; }
        public float ScreenFrame_Y { get; set; }
        public float TeeFrame_X { get; set; }
        public float TeeFrame_Y { get; set; }
        public float Velocity_X { get; set; }
        public float Velocity_Y { get; set; }
        public float Velocity_Z { get; set; }

        public bool RecommendPuttDetected { get; set; }

        public DateTime DetectedAt { get; set; }
        /// <summary>
        /// A plain property with its own default, since this class does not derive from
        /// TypedMessage.
        /// </summary>
        public string Type { get; set; } = "ShotData";

        public ShotDetectedEvent()
        {
        }

        /// <summary>
        /// Reads shotMessage without a null check, so a null argument throws
        /// NullReferenceException.
        /// </summary>
        public ShotDetectedEvent(ShotMessage shotMessage)
        {
            // Case-insensitive enum parse. When SystemObject is null or names no member,
            // DetectionType keeps its default value. Numeric strings also parse.
            if (Enum.TryParse(shotMessage.SystemObject, true, out ShotDetectionType shotDetectionType))
            {
                DetectionType = shotDetectionType;
            }

            Speed = shotMessage.BallSpeed;
            LaunchAngle = shotMessage.LaunchAngle;
            LaunchDirection = shotMessage.BallDirection;
            ScreenCollision_X = shotMessage.ScreenCollisionX;
            ScreenCollision_Y = shotMessage.ScreenCollisionY;
            ScreenFrame_X = shotMessage.ScreenFrameX;
            ScreenFrame_Y = shotMessage.ScreenFrameY;
            TeeFrame_X = shotMessage.TeeFrameX;
            TeeFrame_Y = shotMessage.TeeFrameY;
            Velocity_X = shotMessage.VelocityX;
            Velocity_Y = shotMessage.VelocityY;
            Velocity_Z = shotMessage.VelocityZ;
            // Copies the raw flag rather than RecommendPutt, so Options is never read here and may
            // be null.
            RecommendPuttDetected = shotMessage.RecommendPuttDetected;
            // Timestamp is taken as Unix milliseconds and converted to a UTC DateTime; 0 maps to
            // the Unix epoch.
            DetectedAt = DateTimeOffset.FromUnixTimeMilliseconds(shotMessage.Timestamp).UtcDateTime;
        }
    }
}
