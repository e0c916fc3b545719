/*
 * Event data pairing tracking command parameters with the connection id of the requester. Both are
 * fixed at construction, and the id may be null.
 */
using System;
using TortaNex.Core.Models;

namespace TortaNex.Core.Api.Client;

public class TrackingCommandRequestEventArgs : EventArgs
{
    public TrackingCommandRequestEventArgs(TrackingCommandRequestParams trackingCommandRequestParams, string? requestConnectionId)
    {
        TrackingCommandRequestParams = trackingCommandRequestParams;
        RequestConnectionId = requestConnectionId;
    }

    public TrackingCommandRequestParams TrackingCommandRequestParams { get; }
    public string? RequestConnectionId { get; }
}
