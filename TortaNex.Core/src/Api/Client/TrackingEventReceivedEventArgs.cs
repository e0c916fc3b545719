/*
 * Event data carrying one tracking event, set once in the constructor.
 */
using System;
using TortaNex.Core.Models;

namespace TortaNex.Core.Api.Client;

public class TrackingEventReceivedEventArgs : EventArgs
{
    public TrackingEventReceivedEventArgs(TrackingEvent trackingEvent)
    {
        TrackingEvent = trackingEvent;
    }

    public TrackingEvent TrackingEvent { get; }
}
