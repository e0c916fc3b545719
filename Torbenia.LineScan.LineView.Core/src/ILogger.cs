namespace Torbenia.LineScan.LineView.Core
{
    /// <summary>
    /// A sink for LineView log entries (LogService).
    /// </summary>
    public interface ILogger
    {
        void Log(Log.LineViewLogLevel level, Log.LineViewLogCategory category, string message);
    }
}
