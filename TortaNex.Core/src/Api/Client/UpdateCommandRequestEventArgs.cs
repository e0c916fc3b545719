/*
 * Event data pairing an update command with the connection id of the requester, which may be null.
 * Both are set at construction.
 */
using System;
using TortaNex.Core.Models;

namespace TortaNex.Core.Api.Client;

public class UpdateCommandRequestEventArgs : EventArgs
{
    public UpdateCommandRequestEventArgs(UpdateCommand updateCommand, string? requestConnectionId)
    {
        UpdateCommand = updateCommand;
        RequestConnectionId = requestConnectionId;
    }

    public UpdateCommand UpdateCommand { get; }
    public string? RequestConnectionId { get; }
}
