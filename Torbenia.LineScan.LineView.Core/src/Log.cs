using System;
using Torbenia.LineScan.LineView.Core.Services;
using Torbenia.G3Ls;

namespace Torbenia.LineScan.LineView.Core
{
    public class Log
    {
        #region Member Variables
        /// <summary>
        /// Values run from 0 in listed order (FATAL = 0, INFO = 4); inserting or reordering members
        /// changes their numeric values.
        /// </summary>
        public enum LineViewLogLevel { FATAL, ERROR, WARNING, DEBUG, INFO,
            CRITICAL = FATAL, Critical = FATAL, Error = ERROR, WARN = WARNING, Warn = WARNING, Warning = WARNING, WRN = WARNING,
            Debug = DEBUG, DBG = DEBUG, Trace = DEBUG, TRACE = DEBUG,
            Info = INFO, Information = INFO, INFORMATION = INFO, Notification = INFO, NOTIFY = INFO, Base = INFO };
        /// <summary>
        /// The same rule applies: numeric values follow declaration order.
        /// </summary>
        public enum LineViewLogCategory { GENERAL, LIFETIME, NAVIGATION, NETWORK, DATABASE, CLOUD, USERACCOUNT, SPROXY, CALIBRATION, SYSLOG,
            HMI, APPLICATION, Spec, INSTALLER, SYSTEM, Module, Internal, Hardware, OTHER, Exception, UI, File, Debug, Info,
            General = GENERAL, GENRL = GENERAL, G = GENERAL, Lifetime = LIFETIME, Startup = LIFETIME, INIT = LIFETIME,
            Calibration = CALIBRATION, Cal = CALIBRATION, Aws = CLOUD, AWS = CLOUD, CloudSubmit = CLOUD, Grpc = NETWORK,
            USER = USERACCOUNT, Auth = USERACCOUNT, Application = APPLICATION, APP = APPLICATION, ApplicationMain = APPLICATION,
            System = SYSTEM, GUI = UI, HUB = Hardware };

        public LineViewLogLevel LogLevel { get; set; }
        public LineViewLogCategory LogCategory { get; set; }
        /// <summary>
        /// Null until Initialize runs; every static helper checks it with ?. and does nothing while
        /// it is null.
        /// </summary>
        protected static LogService Service { get; private set; }

        public DateTime Timestamp { get; protected set; }
        public string Message { get; protected set; }
        public Exception Exception { get; protected set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructs a new log object with an explicit timestamp.
        /// </summary>
        /// <param name="level">Log level to record with this log.</param>
        /// <param name="category">Log category to register with this log.</param>
        /// <param name="timestamp">Time of the log.</param>
        /// <param name="message">Log to record.</param>
        /// <param name="exception">Exception descriptor to record with this log.</param>
        public Log(LineViewLogLevel level, LineViewLogCategory category, DateTime timestamp, string message, Exception exception = null)
        {
            this.LogLevel = level;
            this.LogCategory = category;
            this.Timestamp = timestamp;
            this.Message = message;
            this.Exception = exception;
        }

        /// <summary>
        /// Constructs a new log object from the given parameters.
        /// </summary>
        /// <param name="level">Log level to record with this log.</param>
        /// <param name="category">Log category to register with this log.</param>
        /// <param name="message">Log to record.</param>
        /// <param name="e">(Optional) Exception descriptor to record with this log.</param>
        protected Log(LineViewLogLevel level, LineViewLogCategory category, string message, Exception e = null)
        {
            this.LogLevel = level;
            this.LogCategory = category;
            // Local time, not UTC.
            this.Timestamp = DateTime.Now;
            this.Message = message;
            this.Exception = e;
        }

        /// <summary>
        /// Constructs a new formatted log object from the given parameters.
        /// </summary>
        /// <param name="level">Log level to record with this log.</param>
        /// <param name="category">Log category to register with this log.</param>
        /// <param name="format">String format containing the logged message.</param>
        /// <param name="e">Optional exception.</param>
        /// <param name="args">Optional format arguments.</param>
        protected Log(LineViewLogLevel level, LineViewLogCategory category, string format, Exception e = null, params Object[] args)
        {
            this.LogLevel = level;
            this.LogCategory = category;
            this.Timestamp = DateTime.Now;
            // Braces in format are parsed, so "{0}" with no args throws FormatException.
            this.Message = String.Format(format, args);
            this.Exception = e;
        }
        #endregion

        /// <summary>
        /// Override of ToString() method to allow for serialization.
        /// </summary>
        /// <returns>String containing a truncated version of the elements within the log entry.</returns>
        public override string ToString()
        {
            // Only the short time is shown, so the date is dropped and the exception is left out;
            // a null Message throws NullReferenceException.
            return this.Timestamp.ToShortTimeString() + " " + this.LogLevel.ToString() + " " + this.LogCategory.ToString() + " - " + this.Message.ToString();
        }

        /// <summary>
        /// Sets the static log service reference in the Log class.  This must be called before the static
        /// log functions can be used.
        /// </summary>
        /// <param name="service">Reference to active log service object.</param>
        public static void Initialize(LogService service)
        {
            // Can be called again; later records go to the newest service.
            Service = service;
        }

        /// <summary>
        /// Record a log.
        /// </summary>
        /// <param name="level">Log level to record with this log.</param>
        /// <param name="category">Log category to register with this log.</param>
        /// <param name="message">Log to record.</param>
        public static void Record(LineViewLogLevel level, LineViewLogCategory category, string message)
        {
            // This three-argument call binds to the plain-message constructor, because normal form
            // beats the params form, so braces in message stay literal text.
            Service?.RecordLineViewer(new Log(level, category, message));
        }

        /// <summary>
        /// Records calibration data with the log service.
        /// </summary>
        /// <param name="calibrationData">calibration data</param>
        public static void RecordCalibrationData(CalibrationData calibrationData)
        {
            Service?.LogCalibrationData(calibrationData);
        }

        /// <summary>
        /// Changes the logging destination directory.
        /// </summary>
        /// <param name="logDir">log destination directory</param>
        public static void ChangeLogDir(string logDir)
        {
            Service?.ChangeLogDir(logDir);
        }
    }
}
