/*
 * Gathers log entries from three sources and passes each through Record: application calls, shot
 * reports published on the Prism event aggregator, and syslog messages received over UDP. Record
 * hands an entry to Rx subscribers only when it passes the optional level and category filters. It
 * then writes the entry to one of two log4net loggers at the matching level. Syslog entries from
 * hosts whose name contains "g3ls" also go into the trace history and the app logger, while other
 * hosts go to the system logger. The shared state is the Rx subject, guarded by subjectLock, and
 * the filter settings that every Record call reads; once Close has run, no further entries reach
 * subscribers.
 */
using Torbenia.LineScan.LineView.Core.Events;
using Torbenia.G3Ls;
using Prism.Events;
using System;
using System.Net;
using System.Reactive.Subjects;
using log4net;
using log4net.Config;
using System.Reflection;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Linq;
using SyslogDecode.Udp;
using SyslogDecode.Model;

namespace Torbenia.LineScan.LineView.Core.Services
{
    /// <summary>
    /// Acts as the log sink that entries are recorded into, as an observable stream of Log entries
    /// for the UI, and as an observer of plain strings that it turns into INFO entries.
    /// </summary>
    public class LogService : ILogger, IObservable<Log>, IObserver<string>
    {
        /// <summary>
        /// Guards the subject so that publishing, subscribing and completion never run at the same
        /// time; Record holds it for both the publish and the log4net write.
        /// </summary>
        private readonly object subjectLock = new object();
        /// <summary>
        /// Fans each accepted entry out to every current subscriber; entries recorded before a
        /// subscriber joined are not replayed to it.
        /// </summary>
        private Subject<Log> subject;
        /// <summary>
        /// Built with Constants.TRACE_UI_DEPTH; only syslog entries from "g3ls" hosts are added
        /// here.
        /// </summary>
        private LimitedObservableCollection<Log> _trace_history;
        /// <summary>
        /// Receives entries from RecordLineViewer, from shot logs and from syslog messages of
        /// "g3ls" hosts.
        /// </summary>
        private ILog _log4netHubAppLog;
        /// <summary>
        /// Receives syslog messages from every host whose name does not contain "g3ls".
        /// </summary>
        private ILog _log4netHubSystemLog;
        /// <summary>
        /// Stays null until StartSyslogPipeline succeeds, which is why Close and StopSyslogPipeline
        /// use the null-conditional call.
        /// </summary>
        private SyslogUdpPipeline _syslogPipeline = null;
        private Prism.Events.IEventAggregator _eventAggregator;
        private Log.LineViewLogLevel _active_log_level_filter;
        /// <summary>
        /// Starts at LIFETIME, but it has an effect only once LogCategoryFilterEnable is set.
        /// </summary>
        private Log.LineViewLogCategory _active_log_category_filter = Core.Log.LineViewLogCategory.LIFETIME;

        /// <summary>
        /// The shot-log subscription is made here, so shot reports published on ShotLogEvent are
        /// logged from construction onward with no further call needed.
        /// </summary>
        public LogService(ILog log4netHubAppLog, ILog log4NetHubSystemLog, Prism.Events.IEventAggregator ea)
        {
            _eventAggregator = ea;

            subject = new Subject<Log>();
            _trace_history = new LimitedObservableCollection<Log>(Constants.TRACE_UI_DEPTH);

            _log4netHubAppLog = log4netHubAppLog;
            _log4netHubSystemLog = log4NetHubSystemLog;

            _eventAggregator.GetEvent<ShotLogEvent>().Subscribe(shotLog =>
            {
                ProcessShotLog(shotLog);
            });
        }

        /// <summary>
        /// Runs for each syslog message the pipeline parses and maps the syslog severity onto the
        /// application's five levels before recording it.
        /// </summary>
        private void OnSyslogItemProcessed(object sender, SyslogDecode.Common.ItemEventArgs<ParsedSyslogMessage> args)
        {
            var message = args.Item;

            // Eight syslog severities fold into five levels: Emergency, Alert and Critical all
            // become FATAL, and Notice is treated as WARNING.
            var severityDict = new Dictionary<Severity, Log.LineViewLogLevel>
            {
                { SyslogDecode.Model.Severity.Emergency, Core.Log.LineViewLogLevel.FATAL },
                { SyslogDecode.Model.Severity.Alert, Core.Log.LineViewLogLevel.FATAL },
                { SyslogDecode.Model.Severity.Critical, Core.Log.LineViewLogLevel.FATAL },
                { SyslogDecode.Model.Severity.Error, Core.Log.LineViewLogLevel.ERROR },
                { SyslogDecode.Model.Severity.Warning, Core.Log.LineViewLogLevel.WARNING },
                { SyslogDecode.Model.Severity.Notice, Core.Log.LineViewLogLevel.WARNING },
                { SyslogDecode.Model.Severity.Informational, Core.Log.LineViewLogLevel.INFO },
                { SyslogDecode.Model.Severity.Debug, Core.Log.LineViewLogLevel.DEBUG }
            };

            var logLevel = severityDict[message.Severity];
            // When the header carries no timestamp, the entry is stamped with the local receive
            // time. The text falls back from the parsed message to the source message and then to
            // an empty string, so the Log never receives null text.
            var log = new Log(
                logLevel,
                Core.Log.LineViewLogCategory.SYSLOG,
                message.Header?.Timestamp ?? DateTime.Now,
                message.Message ?? message.Source?.Message ?? string.Empty);

            // The match is case-sensitive and substring-based. A host named "lab-g3ls-01" counts,
            // but "G3LS-01" does not, and a missing header or host name counts as not matching.
            bool isG3L = message.Header?.HostName?.Contains("g3ls") == true;
            if (isG3L)
            {
                // Only G3L messages are added to the trace history. Both branches still go through
                // Record, so messages from either host type reach subscribers under the same
                // filters.
                _trace_history.Add(log);
                Record(log, _log4netHubAppLog);
            }
            else
            {
                Record(log, _log4netHubSystemLog);
            }
        }

        /// <summary>
        /// Read by Record on every call; it matters only while one of the two filter flags is
        /// enabled.
        /// </summary>
        public Log.LineViewLogLevel ActiveLogLevelFilter
        {
            get { return _active_log_level_filter; }
            set { _active_log_level_filter = value; }
        }

        /// <summary>
        /// Compared for exact equality with each entry's category in Record when category filtering
        /// applies.
        /// </summary>
        public Log.LineViewLogCategory ActiveLogCategoryFilter
        {
            get { return _active_log_category_filter; }
            set { _active_log_category_filter = value; }
        }

        /// <summary>
        /// Together with LogCategoryFilterEnable, it picks which branch of Record decides whether
        /// an entry reaches subscribers.
        /// </summary>
        public bool LogLevelFilerEnable { get; set; }

        public bool LogCategoryFilterEnable { get; set; }

        /// <summary>
        /// Sends an entry built by the caller through the filters and into the app logger.
        /// </summary>
        public void RecordLineViewer(Log trace)
        {
            Record(trace, _log4netHubAppLog);
        }

        /// <summary>
        /// Dumps every calibration value as its own DEBUG entry in the CALIBRATION category.
        /// Bracketed header lines separate the sections, so a reader can tell which block each
        /// value came from.
        /// </summary>
        public void LogCalibrationData(CalibrationData calibrationData)
        {
            // These lines go through the static Core.Log.Record rather than this instance's Record
            // method.
            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "[Camera Settings]");
            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "HLO: " + calibrationData.CameraSettings.HLO.ToString());
            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "VLO: " + calibrationData.CameraSettings.VLO.ToString());
            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "c1 start pixel: " + calibrationData.CameraSettings.C1StartPixel.ToString());
            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "c1 stop pixel: " + calibrationData.CameraSettings.C1StopPixel.ToString());
            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "c2 start pixel: " + calibrationData.CameraSettings.C2StartPixel.ToString());
            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "c2 stop pixel: " + calibrationData.CameraSettings.C2StopPixel.ToString());
            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "c3 start pixel: " + calibrationData.CameraSettings.C3StartPixel.ToString());
            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "c3 stop pixel: " + calibrationData.CameraSettings.C3StopPixel.ToString());
            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "c4 start pixel: " + calibrationData.CameraSettings.C4StartPixel.ToString());
            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "c4 stop pixel: " + calibrationData.CameraSettings.C4StopPixel.ToString());
            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "baseline offset: " + calibrationData.CameraSettings.BaselineOffset.ToString());
            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "trigger threshold: " + calibrationData.CameraSettings.TriggerThreshold.ToString());

            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "[Plane 1 Settings]");
            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "p1 width: " + calibrationData.Plane1Settings.P1Width.ToString());
            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "p1 height: " + calibrationData.Plane1Settings.P1Height.ToString());
            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "x origin: " + calibrationData.Plane1Settings.XOrigin.ToString());

            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "[Distance Settings]");
            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "p1 - p2 distance: " + calibrationData.DistancesSettings.P1P2Distance.ToString());
            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "p2 - p3 distance: " + calibrationData.DistancesSettings.P2P3Distance.ToString());

            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "[Max Object Sizes]");
            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "baseball: " + calibrationData.MaxObjectSizeSettings.Baseball.ToString());
            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "basketball: " + calibrationData.MaxObjectSizeSettings.Basketball.ToString());
            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "golf: " + calibrationData.MaxObjectSizeSettings.Golf.ToString());
            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "soccer: " + calibrationData.MaxObjectSizeSettings.Soccer.ToString());
            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "hockey: " + calibrationData.MaxObjectSizeSettings.Hockey.ToString());
            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "football: " + calibrationData.MaxObjectSizeSettings.Football.ToString());
            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "other: " + calibrationData.MaxObjectSizeSettings.Other.ToString());

            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "[Timeout Settings]");
            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "same plane timeout in milliseconds " + calibrationData.TimeoutSettings.SamePlaneTimeoutMilliseconds.ToString());
            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "full shot timeout in milliseconds: " + calibrationData.TimeoutSettings.FullShotTimeoutMilliseconds.ToString());
            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "camera sync in ticks: " + calibrationData.TimeoutSettings.CameraSyncInTicks.ToString());

            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "[Putting Settings]");
            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "roll p1 max height: " + calibrationData.PuttingSettings.RollP1MaxHeight.ToString());
            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "roll p2 max height: " + calibrationData.PuttingSettings.RollP2MaxHeight.ToString());
            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "roll max velocity: " + calibrationData.PuttingSettings.RollMaxVelocity.ToString());

            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "[Camera 1 Cal Data]");
            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "num curve points: " + calibrationData.Camera1CalData.NumCameraCurvePoints.ToString());
            // NumCameraCurvePoints sets the loop count, so CameraCurve must hold at least that
            // many points, or ElementAt throws ArgumentOutOfRangeException. Each point is logged
            // as its pixel followed by its angle.
            for (int i = 0; i < calibrationData.Camera1CalData.NumCameraCurvePoints; i++)
            {
                Log(Core.Log.LineViewLogLevel.DEBUG,
                    Core.Log.LineViewLogCategory.CALIBRATION,
                    "[: " +
                    calibrationData.Camera1CalData.CameraCurve.ElementAt(i).FPixel.ToString() +
                    "] [" + calibrationData.Camera1CalData.CameraCurve.ElementAt(i).FAngle.ToString() +
                    "]");
            }

            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "[Camera 2 Cal Data]");
            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "num curve points: " + calibrationData.Camera2CalData.NumCameraCurvePoints.ToString());
            // Same per-point dump as camera 1, with the count taken from camera 2's own header
            // value.
            for (int i = 0; i < calibrationData.Camera2CalData.NumCameraCurvePoints; i++)
            {
                Log(Core.Log.LineViewLogLevel.DEBUG,
                    Core.Log.LineViewLogCategory.CALIBRATION,
                    "[: " +
                    calibrationData.Camera2CalData.CameraCurve.ElementAt(i).FPixel.ToString() +
                    "] [" + calibrationData.Camera2CalData.CameraCurve.ElementAt(i).FAngle.ToString() +
                    "]");
            }

            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "[Camera 3 Cal Data]");
            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "num curve points: " + calibrationData.Camera3CalData.NumCameraCurvePoints.ToString());
            // Same per-point dump, driven by camera 3's NumCameraCurvePoints.
            for (int i = 0; i < calibrationData.Camera3CalData.NumCameraCurvePoints; i++)
            {
                Log(Core.Log.LineViewLogLevel.DEBUG,
                    Core.Log.LineViewLogCategory.CALIBRATION,
                    "[: " +
                    calibrationData.Camera3CalData.CameraCurve.ElementAt(i).FPixel.ToString() +
                    "] [" + calibrationData.Camera3CalData.CameraCurve.ElementAt(i).FAngle.ToString() +
                    "]");
            }

            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "[Camera 4 Cal Data]");
            Log(Core.Log.LineViewLogLevel.DEBUG,
                Core.Log.LineViewLogCategory.CALIBRATION,
                "num curve points: " + calibrationData.Camera4CalData.NumCameraCurvePoints.ToString());
            // Same per-point dump, driven by camera 4's NumCameraCurvePoints.
            for (int i = 0; i < calibrationData.Camera4CalData.NumCameraCurvePoints; i++)
            {
                Log(Core.Log.LineViewLogLevel.DEBUG,
                    Core.Log.LineViewLogCategory.CALIBRATION,
                    "[: " +
                    calibrationData.Camera4CalData.CameraCurve.ElementAt(i).FPixel.ToString() +
                    "] [" + calibrationData.Camera4CalData.CameraCurve.ElementAt(i).FAngle.ToString() +
                    "]");
            }
        }

        /// <summary>
        /// Decides whether subscribers see the entry and then, without regard to the filters,
        /// writes it to the given log4net logger. Filtering therefore changes only what the UI
        /// stream shows, never what reaches the log files.
        /// </summary>
        public void Record(Log trace, ILog _log4net)
        {
            // Subscribers run their OnNext while this lock is held, so a slow subscriber delays
            // every other Record call.
            lock (subjectLock)
            {
                // With neither filter enabled, every entry is published.
                if ((LogLevelFilerEnable == true || LogCategoryFilterEnable == true) == false)
                {
                    subject.OnNext(trace);
                }
                else if (ActiveLogLevelFilter == Core.Log.LineViewLogLevel.DEBUG)
                {
                    if (LogCategoryFilterEnable == false
                        || ActiveLogCategoryFilter == trace.LogCategory)
                    {
                        subject.OnNext(trace);
                    }
                }
                else if (LogLevelFilerEnable == false
                    && LogCategoryFilterEnable == true)
                {
                    if (ActiveLogCategoryFilter == trace.LogCategory)
                    {
                        subject.OnNext(trace);
                    }
                }
                else if (LogLevelFilerEnable == true
                    && LogCategoryFilterEnable == false)
                {
                    if (ActiveLogLevelFilter == trace.LogLevel)
                    {
                        subject.OnNext(trace);
                    }
                }
                else if (LogLevelFilerEnable == true
                    && LogCategoryFilterEnable == true)
                {
                    if (ActiveLogLevelFilter == trace.LogLevel
                        && ActiveLogCategoryFilter == trace.LogCategory)
                    {
                        subject.OnNext(trace);
                    }
                }

                // Writes at the log4net level that corresponds to the entry's own level, so
                // log4net's configured thresholds apply on top. A level with no case here reaches
                // subscribers but is not written to log4net.
                switch (trace.LogLevel)
                {
                    case Core.Log.LineViewLogLevel.DEBUG:
                        // When an exception is present, the two-argument overload is used so that
                        // log4net can render the exception alongside the message.
                        if (trace.Exception != null)
                        {
                            _log4net.Debug(trace.ToString(), trace.Exception);
                        }
                        else
                        {
                            _log4net.Debug(trace.ToString());
                        }
                        break;

                    case Core.Log.LineViewLogLevel.ERROR:
                        if (trace.Exception != null)
                        {
                            _log4net.Error(trace.ToString(), trace.Exception);
                        }
                        else
                        {
                            _log4net.Error(trace.ToString());
                        }
                        break;

                    case Core.Log.LineViewLogLevel.FATAL:
                        if (trace.Exception != null)
                        {
                            _log4net.Fatal(trace.ToString(), trace.Exception);
                        }
                        else
                        {
                            _log4net.Fatal(trace.ToString());
                        }
                        break;

                    case Core.Log.LineViewLogLevel.INFO:
                        if (trace.Exception != null)
                        {
                            _log4net.Info(trace.ToString(), trace.Exception);
                        }
                        else
                        {
                            _log4net.Info(trace.ToString());
                        }
                        break;

                    case Core.Log.LineViewLogLevel.WARNING:
                        if (trace.Exception != null)
                        {
                            _log4net.Warn(trace.ToString(), trace.Exception);
                        }
                        else
                        {
                            _log4net.Warn(trace.ToString());
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the collection exposed by the limited history, so UI bindings see the syslog
        /// entries that were added to it.
        /// </summary>
        public ObservableCollection<Log> TraceHistory
        {
            get { return _trace_history.GetObservableCollection(); }
        }

        /// <summary>
        /// After OnCompleted, the Rx subject ignores further OnNext calls and completes new
        /// subscribers at once, so nothing recorded afterward reaches the UI stream. The pipeline
        /// is only stopped here, not disposed.
        /// </summary>
        public void Close()
        {
            lock (subjectLock)
            {
                subject.OnCompleted();
            }
            _syslogPipeline?.Stop();
        }

        /// <summary>
        /// Forwards to the static Core.Log.Record, and LogCalibrationData uses it for every line.
        /// </summary>
        public void Log(
            Log.LineViewLogLevel level,
            Log.LineViewLogCategory category,
            String message)
        {
            Core.Log.Record(level, category, message);
        }
        #region IObservable<Log> implementation

        /// <summary>
        /// Subscribe to the Log observable.
        /// </summary>
        /// <param name="observer">An observer object that subscribes to the Log subject.</param>
        /// <returns>An observer object that is subscribed to the Log subject.</returns>
        public IDisposable Subscribe(IObserver<Log> observer)
        {
            // Taking the lock means a subscription cannot be added halfway through a publish in
            // Record.
            lock (subjectLock)
            {
                return subject.Subscribe(observer);
            }
        }

        /// <summary>
        /// Subscribe to the Log observable.
        /// </summary>
        /// <param name="onNext">The action to take when a log is recorded.</param>
        /// <returns>An observer object that is subscribed to the Log subject.</returns>
        public IDisposable Subscribe(Action<Log> onNext)
        {
            // Uses the Rx Subscribe extension, which wraps the action in an observer with no error
            // or completion handling of its own.
            lock (subjectLock)
            {
                return subject.Subscribe(onNext);
            }
        }

        #endregion

        /// <summary>
        /// Completion and errors from the string source are ignored; only OnNext has an effect.
        /// </summary>
        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
        }

        /// <summary>
        /// Every string pushed in becomes an INFO entry in the GENERAL category.
        /// </summary>
        public void OnNext(string message)
        {
            Core.Log.Record(Core.Log.LineViewLogLevel.INFO, Core.Log.LineViewLogCategory.GENERAL, message);
        }

        /// <summary>
        /// The property must be set before Configure is called, because Configure reloads the XML
        /// configuration from the application's config file. Any appender settings that read LogDir
        /// are then evaluated again with the new value.
        /// </summary>
        public void ChangeLogDir(string logDir)
        {
            log4net.GlobalContext.Properties["LogDir"] = logDir;
            log4net.Config.XmlConfigurator.Configure();
        }

        /// <summary>
        /// LogDir must already be set, for example through ChangeLogDir. The result joins that
        /// directory and the fixed file name with a Windows backslash.
        /// </summary>
        public string GetLogFileName()
        {
            return log4net.GlobalContext.Properties["LogDir"].ToString() + "\\LineView-App-Log.txt";
        }

        /// <summary>
        /// Writes one shot report as a sequence of DEBUG entries in the app log. Each line goes
        /// through Record separately, so with the level filter enabled and set to ERROR, none of
        /// these lines reach subscribers, yet all of them still reach the log file.
        /// </summary>
        private void ProcessShotLog(ShotLog shotLog)
        {
            WriteShotLogLine("----------------------------------------------------------------------");
            WriteShotLogLine("--------------------- Shot #" + shotLog.ShotNumber.ToString() + " - Sense Event # " + shotLog.SenseEvent.ToString() + " ---------------------");
            WriteShotLogLine("----------------------------------------------------------------------");
            // The detailed block is written only for a positive ball speed. A shot with speed 0
            // still gets the banner and its message strings.
            if (shotLog.Shot.BallSpeedMph > 0)
            {
                var shot = shotLog.Shot;

                WriteShotLogLine("Shot Info");
                WriteShotLogLine("Speed: " + shot.BallSpeedMph.ToString() + " mph");
                WriteShotLogLine("Velocity Vector: [" +
                    shot.VelocityVector.X.ToString() + ", " +
                    shot.VelocityVector.Y.ToString() + ", " +
                    shot.VelocityVector.Z.ToString() + "]");
                WriteShotLogLine("Vertical Angle: " + shot.VerticalAngle.ToString());
                WriteShotLogLine("Horizontal Angle: " + shot.HorizontalAngle.ToString());
                WriteShotLogLine("Screen Position: [" +
                    shot.ScreenPosition.X.ToString() + ", " +
                    shot.ScreenPosition.Y.ToString() + ", " +
                    shot.ScreenPosition.Z.ToString() + "]");
                WriteShotLogLine("GUID: " + shot.Guid);
                WriteShotLogLine("Timestamp: " + shot.Timestamp?.ToString());
                WriteShotLogLine("Plane 1 Event:");
                WriteShotLogLine("  X Location: " + shot.Plane1Event.XLocation.ToString());
                WriteShotLogLine("  Y Location: " + shot.Plane1Event.YLocation.ToString());
                WriteShotLogLine("  Event Time: " + shot.Plane1Event.EventTime.ToString());
                WriteShotLogLine("  Highest Cam Time: " + shot.Plane1Event.HighestCamTime.ToString());
                WriteShotLogLine("  Lowest Cam Time: " + shot.Plane1Event.LowestCamTime.ToString());
                WriteShotLogLine("  Object Size: " + shot.Plane1Event.EventObjectSize.ToString());
                WriteShotLogLine("  Plane Time Differential: " + shot.Plane1Event.PlaneTimeDifferential.ToString());
                WriteShotLogLine("Plane 2 Event:");
                WriteShotLogLine("  X Location: " + shot.Plane2Event.XLocation.ToString());
                WriteShotLogLine("  Y Location: " + shot.Plane2Event.YLocation.ToString());
                WriteShotLogLine("  Event Time: " + shot.Plane2Event.EventTime.ToString());
                WriteShotLogLine("  Highest Cam Time: " + shot.Plane2Event.HighestCamTime.ToString());
                WriteShotLogLine("  Lowest Cam Time: " + shot.Plane2Event.LowestCamTime.ToString());
                WriteShotLogLine("  Object Size: " + shot.Plane2Event.EventObjectSize.ToString());
                WriteShotLogLine("  Plane Time Differential: " + shot.Plane2Event.PlaneTimeDifferential.ToString());
                // Each size is appended followed by ", ". For sizes 1.5 and 2, the line reads
                // "Object Sizes: [1.5, 2, ".
                string objSizes = "Object Sizes: [";
                foreach (double objSize in shot.ObjectSizes)
                {
                    objSizes += objSize.ToString() + ", ";
                }
                // An empty size list produces no line at all, rather than a bare prefix.
                if (shot.ObjectSizes.Count > 0)
                {
                    WriteShotLogLine(objSizes);
                }
            }
            WriteShotLogLine("Shot Log Strings:");
            // These message strings are written in every case, whether or not the shot details
            // above were logged.
            foreach (string shotLogLine in shotLog.ShotLogMessages)
            {
                WriteShotLogLine(shotLogLine);
            }
            WriteShotLogLine("Metadta in Ring Buffer");
        }

        /// <summary>
        /// Each line is timestamped when it is written, not when the shot occurred, and is recorded
        /// as DEBUG in the GENERAL category to the app logger.
        /// </summary>
        private void WriteShotLogLine(string shotLogLine)
        {
            DateTime timestamp = DateTime.Now;
            Log.LineViewLogLevel logLevel = Core.Log.LineViewLogLevel.DEBUG;
            Log.LineViewLogCategory category = Core.Log.LineViewLogCategory.GENERAL;
            Record(new Log(logLevel, category, timestamp, shotLogLine), _log4netHubAppLog);
        }

        /// <summary>
        /// Listens for syslog over UDP port 514 on all local addresses. The handler is attached
        /// before Start, so no message can be parsed without a listener in place.
        /// </summary>
        public void StartSyslogPipeline()
        {
            try
            {
                _syslogPipeline = new SyslogUdpPipeline(IPAddress.Any, 514);
                _syslogPipeline.StreamParser.ItemProcessed += OnSyslogItemProcessed;
                _syslogPipeline.Start();
            }
            catch (Exception ex)
            {
                var message = "Couldn't start syslog pipeline. Error = " + ex.Message;
                Core.Log.Record(Core.Log.LineViewLogLevel.WARNING, Core.Log.LineViewLogCategory.SYSLOG, message);
            }
        }
        /// <summary>
        /// Both calls are null-conditional, so calling this before StartSyslogPipeline has
        /// succeeded does nothing.
        /// </summary>
        public void StopSyslogPipeline()
        {
            _syslogPipeline?.Stop();
            _syslogPipeline?.Dispose();
        }
    }
}
