/*
 * Cloud-bound wrapper tying a shot and its completion result to sim, game, database and player ids
 * and a session. It implements ITypedMessage directly, so Type is a plain property with its own
 * default.
 */
using TortaNex.Core.Interfaces;
using System;

namespace TortaNex.Core.Models
{
    public class CloudShotMessage : ITypedMessage
    {
        public string Type { get; set; } = "ShotMessageCloud";

        public int SimID { get; set; }
        public int GameID { get; set; }
        public int DbID { get; set; }
        public int PlayerID { get; set; }
        /// <summary>
        /// Defaults to the string "0". The int ids default to 0, and both message references start
        /// null.
        /// </summary>
        public string SessionID { get; set; } = "0";
        public ShotMessage ShotMessage { get; set; }
        public ShotCompleteMessage CompletedMessage { get; set; }
    }
}
