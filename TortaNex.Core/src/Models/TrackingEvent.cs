/*
 * Reports a step in the tracking lifecycle, one of initialized, started, stopped or shut down,
 * together with its result status.
 */
namespace TortaNex.Core.Models
{
    public class TrackingEvent
    {
        public enum EventTypes
        {
            TrackingInitialized,
            TrackingStarted,
            TrackingStopped,
            TrackingShutdown
        }

        public EventTypes EventType { get; set; }
        public ResultType EventStatus { get; set; }

        /// <summary>
        /// Until EventType is set, a new instance reports TrackingInitialized, the enum's zero
        /// value.
        /// </summary>
        public TrackingEvent() { }
    }
}
