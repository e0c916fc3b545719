// Stand-in for SyslogDecode, which is not served here: only the members LineView calls.
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using SyslogDecode.Common;
using SyslogDecode.Model;

namespace SyslogDecode.Parsing
{
    /// <summary>
    /// Parses the header of an RFC 5424 or RFC 3164 message: &lt;PRI&gt; gives facility * 8 +
    /// severity, then the timestamp and host name; the rest is the message.
    /// </summary>
    public class SyslogStreamParser
    {
        private static readonly Regex Rfc5424 = new Regex(@"^1 (\S+) (\S+) \S+ \S+ \S+ (?:-|(?:\[(?:[^\]\\]|\\.)*\])+) ?(.*)$", RegexOptions.Singleline);
        private static readonly Regex Rfc3164 = new Regex(@"^([A-Z][a-z]{2} [ \d]\d \d\d:\d\d:\d\d) (\S+) (.*)$", RegexOptions.Singleline);

        public event EventHandler<ItemEventArgs<ParsedSyslogMessage>> ItemProcessed;

        public void Process(string text)
        {
            ItemProcessed?.Invoke(this, new ItemEventArgs<ParsedSyslogMessage>(Parse(text)));
        }

        public static ParsedSyslogMessage Parse(string text)
        {
            var message = new ParsedSyslogMessage { Source = new RawSyslogMessage { Message = text }, Header = new SyslogHeader() };
            text = text.TrimEnd('\r', '\n', '\0');
            // A message without <PRI> counts as user.notice (RFC 3164 4.3.3).
            int priority = 13;
            Match pri = Regex.Match(text, @"^<(\d{1,3})>");
            if (pri.Success)
            {
                priority = int.Parse(pri.Groups[1].Value);
                text = text.Substring(pri.Length);
            }
            message.Severity = (Severity)(priority % 8);
            message.Message = text;

            Match match = Rfc5424.Match(text);
            if (match.Success)
            {
                if (DateTimeOffset.TryParse(match.Groups[1].Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTimeOffset timestamp))
                {
                    message.Header.Timestamp = timestamp.LocalDateTime;
                }
                message.Header.HostName = match.Groups[2].Value == "-" ? null : match.Groups[2].Value;
                message.Message = match.Groups[3].Value.TrimStart('\uFEFF');
                return message;
            }
            match = Rfc3164.Match(text);
            if (match.Success)
            {
                if (DateTime.TryParseExact(match.Groups[1].Value.Replace("  ", " "), "MMM d HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime timestamp))
                {
                    message.Header.Timestamp = timestamp;
                }
                message.Header.HostName = match.Groups[2].Value;
                message.Message = match.Groups[3].Value;
            }
            return message;
        }
    }
}
