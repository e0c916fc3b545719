/*
 * Describes one detected swing, covering detection type, time, club, face and path angles, and
 * spin and putting values. SwingDetectedEventArgs wraps it so it can be raised through a standard
 * .NET event.
 */
using System;

namespace TortaNex.Core.Models
{
    public class SwingDetectedEventArgs : EventArgs
    {
        public SwingDetectedEvent SwingDetectedEvent { get; set; }

        public SwingDetectedEventArgs(SwingDetectedEvent swingDetectedEvent) => this.SwingDetectedEvent = swingDetectedEvent;
    }

    public class SwingDetectedEvent
    {
        public SwingDetectionType DetectionType { get; set; }
        public DateTime DetectedAt { get; set; }
        public GolfClubType ClubType { get; set; }
        /// <summary>
        /// ClubHeadSpeed_KPH and ClubHeadSpeed_MPH are independent settable values; nothing here
        /// derives one from the other or keeps them in step.
        /// </summary>
        public float ClubHeadSpeed_KPH { get; set; }
        public float ClubHeadSpeed_MPH { get; set; }
        public float ClubFacePreImpactAngle { get; set; }
        public float ClubFacePostImpactAngle { get; set; }

        public float ClubPathAngle { get; set; }
        public float Backspin { get; set; }
        public float Sidespin { get; set; }
        public float SpinAxis { get; set; }
        public float SpinRate { get; set; }
        public float MeasurementTime { get; set; }
        public float PuttingBallDirection { get; set; }
        public float PuttingBallSpeed_MPH { get; set; }

        public SwingDetectedEvent() { }
    }
}
