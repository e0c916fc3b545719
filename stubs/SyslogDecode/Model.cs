// Stand-in for SyslogDecode, which is not served here: only the members LineView calls.
using System;

namespace SyslogDecode.Model
{
    public enum Severity
    {
        Emergency = 0,
        Alert = 1,
        Critical = 2,
        Error = 3,
        Warning = 4,
        Notice = 5,
        Informational = 6,
        Debug = 7
    }

    public class SyslogHeader
    {
        public DateTime? Timestamp { get; set; }
        public string HostName { get; set; }
    }

    /// <summary>The datagram's text as it was received.</summary>
    public class RawSyslogMessage
    {
        public string Message { get; set; }
    }

    public class ParsedSyslogMessage
    {
        public Severity Severity { get; set; }
        public SyslogHeader Header { get; set; }
        public string Message { get; set; }
        public RawSyslogMessage Source { get; set; }
    }
}

namespace SyslogDecode.Common
{
    public class ItemEventArgs<T> : EventArgs
    {
        public ItemEventArgs(T item)
        {
            Item = item;
        }

        public T Item { get; }
    }
}
