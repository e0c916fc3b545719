/*
 * Passes the plugin's Microsoft.Extensions.Logging calls on to the application's Log.Record. Each
 * message is built with the caller's formatter and recorded at INFO under GENERAL with a
 * "Gen3LineScanPlugin: " prefix, whatever level was requested.
 */
using System;
using G3LS_Plugin;
using Microsoft.Extensions.Logging;

namespace Torbenia.LineScan.LineView.Core
{
    public class G3LSPluginLogger : ILogger<Gen3LineScanPlugin>
    {
        public IDisposable BeginScope<TState>(TState state)
        {
            // Scopes are not supported; a using block around the result is still valid, because C#
            // skips Dispose on a null resource.
            return null;
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            // This always reports true, matching Log, which records every message it is given.
            return true;
        }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            var str = formatter(state, exception);

            Torbenia.LineScan.LineView.Core.Log.Record(Torbenia.LineScan.LineView.Core.Log.LineViewLogLevel.INFO, Torbenia.LineScan.LineView.Core.Log.LineViewLogCategory.GENERAL, $"Gen3LineScanPlugin: {str}");
        }
    }
}
