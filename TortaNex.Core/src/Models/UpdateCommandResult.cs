/*
 * Reports the outcome of an update command, with optional update availability and count. The class
 * is serializable with MessagePack, using property names as keys.
 */
using MessagePack;
using System;

namespace TortaNex.Core.Models
{
    [MessagePackObject(keyAsPropertyName: true)]
    public class UpdateCommandResult
    {
        public UpdateCommandResult()
        {
        }

        public UpdateCommandResult(UpdateCommand updateCommand, ResultType resultType, bool? updatesAvailable = null, int? updateCount = null, DateTime? createdAt = null)
        {
            UpdateCommand = updateCommand;
            ResultType = resultType;
            // A null updatesAvailable or updateCount stays null rather than becoming false or
            // zero.
            UpdatesAvailable = updatesAvailable;
            UpdateCount = updateCount;
            // A null createdAt is replaced with the current UTC time at construction.
            CreatedAt = createdAt ?? DateTime.UtcNow;
        }

        public UpdateCommand UpdateCommand { get; set; }
        public ResultType ResultType { get; set; }
        public bool? UpdatesAvailable { get; set; }
        public int? UpdateCount { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
