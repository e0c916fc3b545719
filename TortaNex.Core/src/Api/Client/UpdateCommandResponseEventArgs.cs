/*
 * Event data carrying an update command result together with its creation time.
 */
using System;
using TortaNex.Core.Models;

namespace TortaNex.Core.Api.Client;

public class UpdateCommandResponseEventArgs : EventArgs
{
    public UpdateCommandResponseEventArgs(UpdateCommandResult updateCommandResult, DateTime? createdAt = null)
    {
        UpdateCommandResult = updateCommandResult;
        // When no time is passed, CreatedAt is the UTC time at construction, so it records when
        // the object was built.
        CreatedAt = createdAt ?? DateTime.UtcNow;
    }

    public UpdateCommandResult UpdateCommandResult { get; }
    public DateTime CreatedAt { get; private set; }
}
