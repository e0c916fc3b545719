/*
 * Event data pairing a ShotCompleteMessage with an int client id. The constructor takes the
 * message first and the id second.
 */
using System;
namespace TortaNex.Core.Models
{
    public class ShotCompleteReceivedEventArgs : EventArgs
    {
        public int ClientID { get; private set; }
        public ShotCompleteMessage Message { get; private set; }

        public ShotCompleteReceivedEventArgs(ShotCompleteMessage message, int clientId)
        {
            Message = message;
            ClientID = clientId;
        }
    }
}
