/*
 * Reports the outcome of a tracking command, optionally with the resulting SimConfig. The class is
 * serializable with MessagePack, using property names as keys.
 */
using MessagePack;
using System;

namespace TortaNex.Core.Models
{
    [MessagePackObject(keyAsPropertyName: true)]
    public class TrackingCommandResult
    {
        public TrackingCommandResult()
        {
        }

        public TrackingCommandResult(TrackingCommand trackingCommand, ResultType resultType, SimConfig simConfig = null, DateTime? createdAt = null)
        {
            TrackingCommand = trackingCommand;
            ResultType = resultType;
            SimConfig = simConfig;
            // A null createdAt is replaced with the current UTC time, so a result built without a
            // time is stamped at construction.
            CreatedAt = createdAt ?? DateTime.UtcNow;
        }

        public TrackingCommand TrackingCommand { get; set; }
        public ResultType ResultType { get; set; }
        public SimConfig SimConfig { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
