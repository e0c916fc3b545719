/*
 * Plain data holder for an alarm; only this class or subclasses set Timestamp.
 */
using System;

namespace Torbenia.LineScan.LineView.Core
{
    public class Alarm
    {        
        public bool Active { get; set; }
        public string Message { get; set; }
        public IoPointBase Io { get; set; }
        public DateTime Timestamp { get; protected set; }
    }
}
