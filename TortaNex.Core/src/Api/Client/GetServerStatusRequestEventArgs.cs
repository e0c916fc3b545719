/*
 * Event data holding the connection id of whoever requested server status, which may be null.
 */
using System;

namespace TortaNex.Core.Api.Client;

public class GetServerStatusRequestEventArgs : EventArgs
{
    public GetServerStatusRequestEventArgs(string? requestConnectionId)
    {
        RequestConnectionId = requestConnectionId;
    }

    public string? RequestConnectionId { get; }
}
