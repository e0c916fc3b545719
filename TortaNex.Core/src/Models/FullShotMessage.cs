/*
 * Bundles three ShotMessage views of one shot with its completion result, keyed by SimID, ShotID
 * and Timestamp.
 */
using System;

namespace TortaNex.Core.Models
{
    public class FullShotMessage : TypedMessage
    {
        public override string Type { get; set; } = "ShotMessageFull";
        public string SimID { get; set; }
        public long ShotID { get; set; }
        public long Timestamp { get; set; }
        public ShotMessage TracksMessage { get; set; }
        public ShotMessage CamMessage { get; set; }
        public ShotMessage CamMessageRaw { get; set; }
        public ShotCompleteMessage CompletedMessage { get; set; }

        /// <summary>
        /// All four message properties start as empty instances rather than null, so callers can
        /// set their fields without allocating them first.
        /// </summary>
        public FullShotMessage()
        {
            TracksMessage = new ShotMessage();
            CamMessage = new ShotMessage();
            CamMessageRaw = new ShotMessage();
            CompletedMessage = new ShotCompleteMessage();
        }
    }
}
