/*
 * Event data for a server status reply, whose result is null when the constructor receives none.
 */
using System;
using TortaNex.Core.Models;

namespace TortaNex.Core.Api.Client;

public class GetServerStatusResponseEventArgs : EventArgs
{
    public GetServerStatusResponseEventArgs(GetServerStatusResult? getServerStatusResult = null)
    {
        GetServerStatusResult = getServerStatusResult;
    }

    public GetServerStatusResult? GetServerStatusResult { get; private set; }
}
