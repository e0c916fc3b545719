/*
 * Event data carrying a received ShotMessage, a flag marking it as an update and a source string.
 * It is settable only through the constructor.
 */
using System;

namespace TortaNex.Core.Models
{
    public class ReceivedShotDataEventArgs : EventArgs
    {
        public ShotMessage ShotMessage { get; private set; }
        public bool UpdateMessage { get; private set; }
        public string Source { get; private set; }

        public ReceivedShotDataEventArgs(ShotMessage shotMessage, bool updateMessage, string source)
        {
            ShotMessage = shotMessage;
            UpdateMessage = updateMessage;
            Source = source;
        }
    }
}
