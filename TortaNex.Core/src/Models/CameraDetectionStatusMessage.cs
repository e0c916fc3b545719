/*
 * Typed message reporting the camera's ball detection status, target-line offset and mount
 * location. Both constructors stamp it with the current UTC time.
 */
using System;

namespace TortaNex.Core.Models
{
    public class CameraDetectionStatusMessage : TypedMessage
    {
        /// <summary>
        /// Keeps Unknown when the parameterless constructor is used.
        /// </summary>
        public BallDetectionStatus CameraBallDetectionStatus { get; set; } = BallDetectionStatus.Unknown;
        public override string Type { get; set; } = "cameraDetectionStatus";

        public long Time { get; set; }
        public double TargetLineOffset { get; set; }
        public int CameraMountLocation { get; set; }

        public CameraDetectionStatusMessage()
        {
            // DateTime.UtcNow has a zero offset, so this gives milliseconds since the Unix epoch,
            // independent of the machine's time zone.
            Time = new DateTimeOffset(DateTime.UtcNow).ToUnixTimeMilliseconds();
        }

        public CameraDetectionStatusMessage(BallDetectionStatus ballStatus, double targetLineOffset, int cameraMountLocation)
        {
            Time = new DateTimeOffset(DateTime.UtcNow).ToUnixTimeMilliseconds();
            CameraBallDetectionStatus = ballStatus;
            TargetLineOffset = targetLineOffset;
            CameraMountLocation = cameraMountLocation;
        }
    }
}
