/*
 * Event data carrying a ball detection status, a target-line offset and an optional message. It is
 * settable only through the constructors.
 */
using System;

namespace TortaNex.Core.Models
{
    public class BallStatusEventArgs : EventArgs
    {
        public BallDetectionStatus Status { get; private set; }
        public float TargetLineOffset { get; private set; }
        /// <summary>
        /// Stays empty when the two-argument constructor is used.
        /// </summary>
        public string Message { get; private set; } = "";

        public BallStatusEventArgs(BallDetectionStatus status, float offset)
        {
            Status = status;
            TargetLineOffset = offset;
        }

        public BallStatusEventArgs(BallDetectionStatus status, float offset, string message)
        {
            Status = status;
            TargetLineOffset = offset;
            Message = message;
        }
    }
}
