/*
 * Backs the log page: it mirrors entries from LogService into a bound collection, turns filter
 * strings chosen in the view into enum values that it pushes into LogService, and shows and sets
 * the hub's syslog level over gRPC. At construction it subscribes NewEntry to LogService and loads
 * TraceHistory, then reads the hub level if the gRPC client is connected and re-reads it on each
 * GrpcConnectionChangedEvent. New entries are added only while live view is on, and are marshalled
 * onto the UI dispatcher; turning live view on first reloads the whole history. Setting
 * IsSyslogEnabled starts or stops LogService's syslog pipeline through the class's own
 * PropertyChanged handler.
 */
using System;
using System.Collections.Generic;
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.Events;
using Torbenia.LineScan.LineView.Core.Services;
using System.Collections.ObjectModel;
using System.Diagnostics;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System.Windows.Threading;

namespace Torbenia.LineScan.LineView.Modules.Log
{
    internal class LogPageViewModel : BindableBase
    {
        /// <summary>
        /// Index 0 is All, meaning no filter; each other member's underlying value is one more than
        /// the LogService value it is turned into by ActiveLogLevelFilter, and
        /// LogCategoryFilterEnum follows the same scheme.
        /// </summary>
        public enum LogLevelFilterEnum { All, Fatal, Error, Warning, Debug, Info };
        public enum LogCategoryFilterEnum { All, General, Lifetime, Navigation, Network, Database, Cloud, UserAccount };

        /// <summary>
        /// Holds the handle returned by LogService.Subscribe for NewEntry.
        /// </summary>
        private IDisposable traceSub = null;
        private LogService _logService;
        private IEventAggregator _eventAggregator;
        private IG3lsHubGrpcClients _grpcService;

        private bool _hubConnected;
        public bool HubConnected { get => _hubConnected; set { SetProperty(ref _hubConnected, value); } }

        /// <summary>
        /// _log is the store that clear, refresh and live entries act on; Log exposes its
        /// observable view for binding, and LogPage hooks scrolling to that view's
        /// CollectionChanged.
        /// </summary>
        private LimitedObservableCollection<Core.Log> _log = new LimitedObservableCollection<Core.Log>(Constants.TRACE_UI_DEPTH);
        public ObservableCollection<Core.Log> Log { get { return _log.GetObservableCollection(); } }

        private bool _liveViewChecked = false;
        /// <summary>
        /// Turning live view on first reloads the service's history, so entries logged while it was
        /// off still appear. NewEntry reads the backing field directly.
        /// </summary>
        public bool LiveViewChecked {
            get => _liveViewChecked; 
            set {
                _liveViewChecked = value;
                if (_liveViewChecked)
                {
                    RefreshLog();
                    // Only the label goes through SetProperty, so it is the value that tells the
                    // view the switch took effect.
                    LiveViewLabel = "Live View: Active";
                }
                else
                    LiveViewLabel = "Live View: Inactive";
            }
        }
        private string _liveViewLabel = "Live View: Inactive";
        public string LiveViewLabel { get => _liveViewLabel; set { SetProperty(ref _liveViewLabel, value); } }

        private string _hubSysLogLevel = "Informational";
        public string HubSysLogLevel { get => _hubSysLogLevel; set { SetProperty(ref _hubSysLogLevel, value); } }

        public string SelectedLogLevelFilter
        {
            // Returns the enum name, so any string accepted by the setter reads back unchanged.
            get { return ActiveLogLevelFilter.ToString(); }
            set
            {
                // Compares the text with each enum name in turn; text that matches none, such as
                // null, leaves the current filter as it was. Assigning ActiveLogLevelFilter is
                // what pushes the choice into LogService.
                if (value == LogLevelFilterEnum.All.ToString()) ActiveLogLevelFilter = LogLevelFilterEnum.All;
                else if (value == LogLevelFilterEnum.Fatal.ToString()) ActiveLogLevelFilter = LogLevelFilterEnum.Fatal;
                else if (value == LogLevelFilterEnum.Error.ToString()) ActiveLogLevelFilter = LogLevelFilterEnum.Error;
                else if (value == LogLevelFilterEnum.Warning.ToString()) ActiveLogLevelFilter = LogLevelFilterEnum.Warning;
                else if (value == LogLevelFilterEnum.Debug.ToString()) ActiveLogLevelFilter = LogLevelFilterEnum.Debug;
                else if (value == LogLevelFilterEnum.Info.ToString()) ActiveLogLevelFilter = LogLevelFilterEnum.Info;
            }
        }

        public string SelectedLogCategoryFilter
        {
            get { return ActiveCategoryLevelFilter.ToString(); }
            set
            {
                // Same matching as for log levels, against the category names; unmatched text
                // leaves the category filter unchanged.
                if (value == LogCategoryFilterEnum.All.ToString()) ActiveCategoryLevelFilter = LogCategoryFilterEnum.All;
                else if (value == LogCategoryFilterEnum.General.ToString()) ActiveCategoryLevelFilter = LogCategoryFilterEnum.General;
                else if (value == LogCategoryFilterEnum.Lifetime.ToString()) ActiveCategoryLevelFilter = LogCategoryFilterEnum.Lifetime;
                else if (value == LogCategoryFilterEnum.Navigation.ToString()) ActiveCategoryLevelFilter = LogCategoryFilterEnum.Navigation;
                else if (value == LogCategoryFilterEnum.Network.ToString()) ActiveCategoryLevelFilter = LogCategoryFilterEnum.Network;
                else if (value == LogCategoryFilterEnum.Cloud.ToString()) ActiveCategoryLevelFilter = LogCategoryFilterEnum.Cloud;
                else if (value == LogCategoryFilterEnum.Database.ToString()) ActiveCategoryLevelFilter = LogCategoryFilterEnum.Database;
                else if (value == LogCategoryFilterEnum.UserAccount.ToString()) ActiveCategoryLevelFilter = LogCategoryFilterEnum.UserAccount;
            }
        }

        private LogLevelFilterEnum _active_log_level_filter = LogLevelFilterEnum.All;
        public LogLevelFilterEnum ActiveLogLevelFilter
        {
            get { return _active_log_level_filter; }
            set
            {
                _active_log_level_filter = value;
                // Nothing here reloads _log and no change notification is raised; only the field
                // and LogService's filter state change.
                switch (_active_log_level_filter)
                {
                    case LogLevelFilterEnum.All:
                        // All only turns the filter off and leaves LogService's previous
                        // ActiveLogLevelFilter in place.
                        _logService.LogLevelFilerEnable = false;
                        break;

                    default:
                        _logService.LogLevelFilerEnable = true;
                        // The cast binds before the subtraction: the filter value is cast to
                        // LineViewLogLevel and then decremented, so Fatal (1) becomes
                        // LineViewLogLevel value 0 and Info (5) becomes 4.
                        _logService.ActiveLogLevelFilter = (Core.Log.LineViewLogLevel)_active_log_level_filter - 1;
                        break;
                }
            }
        }

        private LogCategoryFilterEnum _active_log_category = LogCategoryFilterEnum.All;
        public LogCategoryFilterEnum ActiveCategoryLevelFilter
        {
            get { return _active_log_category; }
            set
            {
                _active_log_category = value;
                switch (_active_log_category)
                {
                    case LogCategoryFilterEnum.All:
                        _logService.LogCategoryFilterEnable = false;
                        break;

                    default:
                        _logService.LogCategoryFilterEnable = true;
                        // Same shift by one: General (1) becomes LineViewLogCategory value 0,
                        // Database (5) becomes 4 and UserAccount (7) becomes 6.
                        _logService.ActiveLogCategoryFilter = (Core.Log.LineViewLogCategory)_active_log_category - 1;
                        break;
                }
            }
        }
        private DelegateCommand _clearCommand;
        public DelegateCommand ClearCommand
        {
            // Each command is created on first get and reused afterwards, so bindings always see
            // one instance; the other command properties follow the same pattern.
            get { return _clearCommand ?? (_clearCommand = new DelegateCommand(ClearLog)); }
        }

        private DelegateCommand _cmd_set_log_level_debug;
        public DelegateCommand CommaandSetLogLevelDebug
        {
            get { return _cmd_set_log_level_debug ?? (_cmd_set_log_level_debug = new DelegateCommand(SetLogLevelDebug)); }
        }

        private DelegateCommand _cmd_set_log_level_information;
        public DelegateCommand CommaandSetLogLevelInformation
        {
            get { return _cmd_set_log_level_information ?? (_cmd_set_log_level_information = new DelegateCommand(SetLogLevelInformation)); }
        }

        private void ClearLog()
        {
            // Empties only the display; TraceHistory is untouched, so Refresh or switching live
            // view on brings the entries back.
            _log.Clear();
        }

        private DelegateCommand _refreshCommand;
        public DelegateCommand RefreshCommand
        {
            get { return _refreshCommand ?? (_refreshCommand = new DelegateCommand(RefreshLog)); }
        }

        /// <summary>
        /// Replaces what is shown with every entry in TraceHistory, so no entry is shown twice.
        /// </summary>
        private void RefreshLog()
        {
            _log.Clear();
            foreach (var t in _logService.TraceHistory)
                _log.Add(t);
        }

        private DelegateCommand _openLogFileCommand;
        public DelegateCommand OpenLogFileCommand
        {
            get { return _openLogFileCommand ?? (_openLogFileCommand = new DelegateCommand(OpenLogFile)); }
        }

        private void OpenLogFile()
        {
            string filepath = _logService.GetLogFileName();

            try
            {
                // Process.Start is given the file path itself; any exception it throws is caught
                // and recorded at Info level in the Lifetime category, with the path and message,
                // so the command never rethrows it.
                Process.Start(filepath);
            }
            catch (Exception ex)
            {
                Core.Log.Record(Core.Log.LineViewLogLevel.Info, Core.Log.LineViewLogCategory.Lifetime, "Failed to open log file: " + filepath + " " + ex.Message);
            }
        }

        private bool _isSyslogEnabled;
        public bool IsSyslogEnabled
        {
            get => _isSyslogEnabled;
            // Prism's SetProperty raises PropertyChanged only when the value actually differs, so
            // HandlePropertyChanged starts or stops the syslog pipeline once per real toggle.
            set => SetProperty(ref _isSyslogEnabled, value);
        }

        public LogPageViewModel(IEventAggregator ea, LogService logService, IG3lsHubGrpcClients grpcService)
        {
            // Subscribed before the history load below; while live view is off NewEntry ignores
            // entries, so this initial load is the only fill until Refresh is run or live view is
            // switched on.
            traceSub = logService.Subscribe(NewEntry);
            _logService = logService;
            _grpcService = grpcService;
            RefreshLog();

            _eventAggregator = ea;
            // Prism delivers this on the publishing thread by default; on connect the level is
            // re-read from the hub before HubConnected is updated, and on disconnect the label
            // shows Disconnected.
            _eventAggregator.GetEvent<GrpcConnectionChangedEvent>().Subscribe(connected =>
            {
                if (connected)
                {
                    UpdateLogLevel();
                }
                else
                {
                    HubSysLogLevel = "Disconnected";
                }
                HubConnected = connected;
            });
            // Covers a connection that was already up before this subscription existed, since the
            // event handler only sees events published after subscribing.
            if (_grpcService.Connected)
            {
                UpdateLogLevel();
            }
            else
            {
                HubSysLogLevel = "Disconnected";
            }
            HubConnected = _grpcService.Connected;

            Core.Log.Record(Core.Log.LineViewLogLevel.Info, Core.Log.LineViewLogCategory.Lifetime, "Log Module constructed");
            // Hooked at the end of the constructor; the handler acts only on IsSyslogEnabled,
            // which starts false, so the pipeline is untouched until the view changes it.
            PropertyChanged += HandlePropertyChanged;
        }

        /// <summary>
        /// Built anew on every get from the enum names, so each string matches one that
        /// SelectedLogLevelFilter parses; CategoryLevels does the same for categories.
        /// </summary>
        public List<string> LogLevels => new List<string>
        {
            LogLevelFilterEnum.All.ToString(),
            LogLevelFilterEnum.Fatal.ToString(),
            LogLevelFilterEnum.Error.ToString(),
            LogLevelFilterEnum.Warning.ToString(),
            LogLevelFilterEnum.Debug.ToString(),
            LogLevelFilterEnum.Info.ToString()
        };

        public List<string> CategoryLevels => new List<string>
        {
            LogCategoryFilterEnum.All.ToString(),
            LogCategoryFilterEnum.General.ToString(),
            LogCategoryFilterEnum.Lifetime.ToString(),
            LogCategoryFilterEnum.Navigation.ToString(),
            LogCategoryFilterEnum.Network.ToString(),
            LogCategoryFilterEnum.Database.ToString(),
            LogCategoryFilterEnum.Cloud.ToString(),
            LogCategoryFilterEnum.UserAccount.ToString()
        };

        private void NewEntry(Core.Log trace)
        {
            // Only add to list if the view is checked
            if (_liveViewChecked)
                System.Windows.Application.Current.Dispatcher.Invoke(() => { _log.Add(trace); });
        }

        private void UpdateLogLevel()
        {
            try
            {
                var req = new Torbenia.G3Ls.GetHubLogLevelRequest { };
                // Blocking gRPC call; a reply level not listed below falls to default and leaves
                // HubSysLogLevel as it was, for example still Disconnected.
                var reply = _grpcService.HubInterface.GetHubLogLevel(req);

                switch (reply.SyslogLevel)
                {
                    default:
                        break;
                    case Torbenia.G3Ls.SysLogLevel.Emergency:
                        HubSysLogLevel = "Emergency";
                        break;
                    case Torbenia.G3Ls.SysLogLevel.Alert:
                        HubSysLogLevel = "Alert";
                        break;
                    case Torbenia.G3Ls.SysLogLevel.Critical:
                        HubSysLogLevel = "Critical";
                        break;
                    case Torbenia.G3Ls.SysLogLevel.Error:
                        HubSysLogLevel = "Error";
                        break;
                    case Torbenia.G3Ls.SysLogLevel.Warning:
                        HubSysLogLevel = "Warning";
                        break;
                    case Torbenia.G3Ls.SysLogLevel.Notification:
                        HubSysLogLevel = "Notification";
                        break;
                    case Torbenia.G3Ls.SysLogLevel.Information:
                        HubSysLogLevel = "Information";
                        break;
                    case Torbenia.G3Ls.SysLogLevel.Debug:
                        HubSysLogLevel = "Debug";
                        break;
                }
            }
            catch (Exception)
            {
                // Any exception from the call is recorded here and likewise leaves the label
                // unchanged.
                Core.Log.Record(Core.Log.LineViewLogLevel.Info, Core.Log.LineViewLogCategory.Lifetime, "Failed to retrieve hub log level");
            }
        }

        private void SetLogLevelInformation()
        {
            // Set the log level
            var set_log_level_req = new Torbenia.G3Ls.SetHubLogLevelRequest { };
            set_log_level_req.SyslogLevel = Torbenia.G3Ls.SysLogLevel.Information;
            try
            {
                // The reply is not inspected; whether the call succeeds or fails, UpdateLogLevel
                // below reads the level back, so the label shows what the hub reports rather than
                // what was requested.
                var r = _grpcService.HubInterface.SetHubLogLevel(set_log_level_req);
            }
            catch (Exception)
            {
                Core.Log.Record(Core.Log.LineViewLogLevel.Info, Core.Log.LineViewLogCategory.Lifetime, "Failed to set hub log level");
            }
            UpdateLogLevel();
        }

        private void SetLogLevelDebug()
        {
            // Set the log level
            var set_log_level_req = new Torbenia.G3Ls.SetHubLogLevelRequest { };
            set_log_level_req.SyslogLevel = Torbenia.G3Ls.SysLogLevel.Debug;
            try
            {
                // Same flow as SetLogLevelInformation, requesting Debug instead.
                var r = _grpcService.HubInterface.SetHubLogLevel(set_log_level_req);
            }
            catch (Exception)
            {
                Core.Log.Record(Core.Log.LineViewLogLevel.Info, Core.Log.LineViewLogCategory.Lifetime, "Failed to set hub log level");
            }
            UpdateLogLevel();
        }

        private void HandlePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // PropertyChanged is raised for every bindable property here; only a change of
            // IsSyslogEnabled has an effect.
            if (e.PropertyName == nameof(IsSyslogEnabled))
            {
                if (IsSyslogEnabled)
                    _logService.StartSyslogPipeline();
                else
                    _logService.StopSyslogPipeline();
            }
        }
    }
}
