/*
 * Event data carrying a tracking command result together with its creation time.
 */
using System;
using TortaNex.Core.Models;

namespace TortaNex.Core.Api.Client;

public class TrackingCommandResponseEventArgs : EventArgs
{
    public TrackingCommandResponseEventArgs(TrackingCommandResult trackingCommandResult, DateTime? createdAt = null)
    {
        TrackingCommandResult = trackingCommandResult;
        // Without an explicit time, CreatedAt is the UTC time when this object is constructed, not
        // when any handler reads it.
        CreatedAt = createdAt ?? DateTime.UtcNow;
    }

    public TrackingCommandResult TrackingCommandResult { get; }
    public DateTime CreatedAt { get; private set; }
}
