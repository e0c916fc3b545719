/*
 * Sends both Microsoft.Extensions.Logging calls and plain strings to one static log4net logger,
 * always at Debug level. The constructor sets the LogDir global property under the common
 * application data folder before loading the XML configuration, so that configuration can refer to
 * it.
 */
using System;
using System.IO;
using System.Reflection;
using log4net;
using log4net.Config;
using Microsoft.Extensions.Logging;

namespace CalibrationPatch
{
    public class CalibrationPatchLogger : Microsoft.Extensions.Logging.ILogger<G3LS_Plugin.Gen3LineScanPlugin>
    {
        public CalibrationPatchLogger()
        {
            log4net.GlobalContext.Properties["LogDir"] = 
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Contoso Sports\Logs\");
            XmlConfigurator.Configure();
        }

        public IDisposable BeginScope<TState>(TState state)
        { 
            // No scope object is kept; a using block over this null result still runs, since using
            // skips Dispose on null.
            return null;
        }

        /// <summary>
        /// Always true, matching Log, which writes every message it is given.
        /// </summary>
        public bool IsEnabled(LogLevel logLevel)
        {
            return true;
        }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            // The log level and event id are ignored, and a null formatter result is written as an
            // empty string.
            _log4netHubAppLog.Debug(formatter(state, exception) ?? "");
        }

        public void Log(string logString)
        {
            _log4netHubAppLog.Debug(logString ?? "");
        }

        //HubApp Log
        private static readonly log4net.ILog _log4netHubAppLog = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
    }   
}
