/*
 * Full record of one detected shot. Combined speed, direction and launch angle sit alongside
 * Camera, Tracks and Initial variants, with spin breakdowns, screen and tee frame positions,
 * velocities, confidences, frame counters, timing stamps and an optional mapped image with its
 * size.
 */
using System;
using TortaNex.Core.Interfaces;

namespace TortaNex.Core.Models
{
    public class ShotMessage : TypedMessage
    {
        public override string Type { get; set; } = "ShotMessage";
        public bool RecommendPuttDetected { get; set; }
        /// <summary>
        /// &amp;&amp; short-circuits, so Options is dereferenced only when RecommendPuttDetected is
        /// true. In that case a null Options throws NullReferenceException.
        /// </summary>
        public bool RecommendPutt => RecommendPuttDetected && Options.PuttDetectionEnabled;
        public float BallDirection { get; set; }
        public float BallDirectionCamera { get; set; }
        public float BallDirectionTracks { get; set; }
        public float BallSpeed { get; set; }
        public float BallSpeedCamera { get; set; }
        public float BallSpeedTracks { get; set; }
        /// <summary>
        /// Nullable so that an absent initial value can be told apart from 0; the same applies to
        /// LaunchAngleInitial and VelocitiesXWithRemovedStartingPosition.
        /// </summary>
        public float? BallSpeedInitial { get; set; }
        public float LaunchAngle { get; set; }
        public float LaunchAngleCamera { get; set; }
        public float LaunchAngleTracks { get; set; }
        public float? LaunchAngleInitial { get; set; }
        public float SpinAxis { get; set; }
        public float SpinRateDimpled { get; set; }
        public float SpinRateRounded { get; set; }
        public float SpinRateTotal { get; set; }
        public float SpinRateTotalTracks { get; set; }
        public float SpinRateCameraVerticalBased { get; set; }
        public float SpinRateCameraPeakHorizontal { get; set; }
        public float SpinRateCameraPeakVertical { get; set; }
        public float SpinRateCameraWeightedDiameter { get; set; }
        public float ScreenCollisionX { get; set; }
        public float ScreenCollisionY { get; set; }
        public float ScreenFrameX { get; set; }
        public float ScreenFrameY { get; set; }
        public float TeeFrameX { get; set; }
        public float TeeFrameY { get; set; }
        public float VelocityX { get; set; }
        public float VelocityY { get; set; }
        public float VelocityZ { get; set; }
        public float DetectionConfidence { get; set; }
        public float SpeedConfidence { get; set; }
        public float LaunchWidth { get; set; }
        public float? VelocitiesXWithRemovedStartingPosition { get; set; }
        public long NumberOfFramesProcessed { get; set; }
        public long StartFrameWhenIndicatedMotion { get; set; }
        public long EndFrame { get; set; }
        /// <summary>
        /// Typed as the interface, so any IShotHandlerOptions implementation, such as
        /// ShotHandlerOptions or SwingHandlerOptions, can be attached. It starts null.
        /// </summary>
        public IShotHandlerOptions Options { get; set; }
        public long Timestamp { get; set; }
        public long TimestampSpeedCalculates { get; set; }
        public long TimestampLatencyCameraToCalculate { get; set; }
        public Byte[] MappedImage { get; set; }
        /// <summary>
        /// Width and height default to 0 and are set independently of MappedImage.
        /// </summary>
        public int MappedImageWidth { get; set; } = 0;
        public int MappedImageHeight { get; set; } = 0;
        public string CoordinateSystem { get; set; } = "Right-Handed";
    }
}
