/*
 * Bootstraps the Prism WPF application. The constructor hooks the global exception handlers and
 * trims the version string. RegisterTypes sets up settings, log4net and the static Log facade,
 * then registers the shared services. ConfigureModuleCatalog picks modules from the mode flags in
 * Settings and logs each one through that facade. CreateShell builds and keeps the main window,
 * OnInitialized shows its first page, and PrismApplication_Exit closes the log service.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.Services;
using Torbenia.LineScan.LineView.Modules;
using log4net.Core;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using TortaNex.Core.Api.Client;
using Torbenia.LineScan.LineView.Core.ViewModels;

using static Torbenia.LineScan.LineView.Core.Log;
using log4net;
using log4net.Config;
namespace Torbenia.LineScan.LineView
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        /// <summary>
        /// Set in CreateShell and used later by OnInitialized to call SetFirstPage.
        /// </summary>
        private MainWindow _mainWindow;
        private MainWindowViewModel _mainWindowViewModel;
        /// <summary>
        /// Created in RegisterTypes and kept here so PrismApplication_Exit can close the same
        /// instance that Log forwards to.
        /// </summary>
        private LogService _logService;
        private UserSettingsService _settings;
        /// <summary>
        /// Built directly rather than by the container, then registered as an instance, so every
        /// resolve returns this object.
        /// </summary>
        private AwsService _awsService;
        private G3lsReportService _g3lsReportService;
        /// <summary>
        /// Logger named after the declaring type (App), found by reflection; passed to LogService
        /// as its first logger.
        /// </summary>
        private static readonly ILog _log4netHubAppLog = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Logger looked up by a fixed name; passed to LogService as its second logger.
        /// </summary>
        private static readonly ILog _log4netHubSystemLog = LogManager.GetLogger("hubSystemLogFileAppender");


        public App()
        {
            // Hooked first, so unhandled exceptions from the rest of startup are routed to
            // ShowUnhandledException.
            this.SetupUnhandledExceptionHandling();

            string version = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).FileVersion;
            while (version.EndsWith(".0"))
            {
                version = version.Substring(0, version.Length - 2);
            }
            // Stored in the shared Constants so other code reads the trimmed form.
            Constants.APP_VERSION_STRING = version;
            
          
        }

        protected override Window CreateShell()
        {
            // The window and its view model are resolved separately and joined through
            // SetViewModel. The returned window becomes the shell.
            this._mainWindow = Container.Resolve<MainWindow>();
            this._mainWindowViewModel = Container.Resolve<MainWindowViewModel>();
            this._mainWindow.SetViewModel(this._mainWindowViewModel);
            return this._mainWindow;
        }

        /// <summary>
        /// Settings first (the module catalog, the hub service and TestSequencer read them), then
        /// log4net and the LogService, then the services the pages' constructors ask for.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            _settings = new UserSettingsService();
            Settings.Initialize(_settings);

            // Set before XmlConfigurator.Configure, so a config that references the LogDir
            // property sees the path under CommonApplicationData.
            GlobalContext.Properties["LogDir"] = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"EltaZa\Logs");
            XmlConfigurator.Configure();
            // Runs after log4net is configured and removes a folder literally named "(null)" in
            // the working directory.
            CleanupDefaultLogDirectory();
            // The single event aggregator is shared by LogService, AwsService and
            // G3lsReportService.
            var eventAggregator = Container.Resolve<IEventAggregator>();
            _logService = new LogService(_log4netHubAppLog, _log4netHubSystemLog, eventAggregator);
            // Points the static Log facade at this service. Log.Record in ConfigureModuleCatalog
            // and ShowUnhandledException depends on this call.
            Log.Initialize(_logService);
            containerRegistry.RegisterInstance(_logService);

            // Both URLs come from the app.config appSettings. A missing key yields null.
            containerRegistry.RegisterInstance<IApiRestClient>(new ApiRestClient(new ApiClientOptions
            {
                Url = ConfigurationManager.AppSettings["TortaNexUrl"],
                ApiUrl = ConfigurationManager.AppSettings["TortaNexApiUrl"]
            }));
            // Registered by type, so the container builds one instance on first resolve, unlike
            // the instances created above.
            containerRegistry.RegisterSingleton<IG3lsHubGrpcClients, G3lsHubGrpcClientService>();
            _awsService = new AwsService(eventAggregator);
            containerRegistry.RegisterInstance(_awsService);
            _g3lsReportService = new G3lsReportService(eventAggregator);
            containerRegistry.RegisterInstance(_g3lsReportService);
            // Singletons, so every page that asks for TestSequencer or TrackingGridViewModel
            // shares one object.
            containerRegistry.RegisterSingleton<TestSequencer>();
            containerRegistry.RegisterSingleton<TrackingGridViewModel>();
        }

        private void CleanupDefaultLogDirectory()
        {
            try
            {
                // Recursive delete. The empty catch swallows every failure, including a missing
                // folder.
                Directory.Delete("(null)", true);
            }
            catch
            {
                // We don't care.
            }
        }

        protected override void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
            // InfoModule is added in every mode. The modules are added in the order written here.
            moduleCatalog.AddModule<InfoModule>();
            Log.Record(LineViewLogLevel.Trace, LineViewLogCategory.Spec, string.Format("Config: {0}, configured Info Module", Settings.LineViewMode));

            // IsDevelopment appears in every condition below, so development mode adds all eleven
            // modules. IsModeRelease alone adds seven: Info, Profile Viewer, Low Level
            // Calibration, Event Viewer, Mat Calibration, Calibration Editor and Serial Controls.
            if (Settings.IsDevelopment || Settings.IsModeRelease)
            {
                moduleCatalog.AddModule<ProfileViewerModule>();
                Log.Record(LineViewLogLevel.Trace, LineViewLogCategory.Spec, string.Format("Config: {0}, configured Profile Viewer Module", Settings.LineViewMode));
            }
            if (Settings.IsDevelopment || Settings.IsModeRelease)
            {
                moduleCatalog.AddModule<LowLevelCalibrationModule>();
                Log.Record(LineViewLogLevel.Trace, LineViewLogCategory.Spec, string.Format("Config: {0}, configured Low Level Calibration Module", Settings.LineViewMode));
            }
            if (Settings.IsDevelopment || Settings.IsModeRelease)
            {
                moduleCatalog.AddModule<EventViewerModule>();
                Log.Record(LineViewLogLevel.Trace, LineViewLogCategory.Spec, string.Format("Config: {0}, configured Event Viewer Module", Settings.LineViewMode));
            }
            // Reference Compare is the only module chosen by the lens alignment or full camera
            // assembly flags.
            if (Settings.IsDevelopment || Settings.IsLensAlignment || Settings.IsFullCameraAssembly)
            {
                moduleCatalog.AddModule<ReferenceCompareModule>();
                Log.Record(LineViewLogLevel.Trace, LineViewLogCategory.Spec, string.Format("Config: {0}, configured Reference Compare Module", Settings.LineViewMode));
            }
            if (Settings.IsDevelopment || Settings.IsHubFunctionalTests)
            {
                moduleCatalog.AddModule<HubFunctionalModule>();
                Log.Record(LineViewLogLevel.Trace, LineViewLogCategory.Spec, string.Format("Config: {0}, configured Hub Functional Tests Module", Settings.LineViewMode));
            }
            // Camera Align is added only in development mode.
            if (Settings.IsDevelopment)
            {
                moduleCatalog.AddModule<CameraAlignModule>();
                Log.Record(LineViewLogLevel.Trace, LineViewLogCategory.Spec, string.Format("Config: {0}, configured Camera Align Module", Settings.LineViewMode));
            }
            if (Settings.IsDevelopment || Settings.IsPreCalibration)
            {
           
            
                moduleCatalog.AddModule<PreCalibrationModule>();
                Log.Record(LineViewLogLevel.Trace, LineViewLogCategory.Spec, string.Format("Config: {0}, configured Pre Calibration Module", Settings.LineViewMode));
            }
            if (Settings.IsDevelopment || Settings.IsModeRelease)
            {
                moduleCatalog.AddModule<MatCalibrationAndCamAlignModule>();
                Log.Record(LineViewLogLevel.Trace, LineViewLogCategory.Spec, string.Format("Config: {0}, configured Mat Calibration and Camera Alignment Module", Settings.LineViewMode));
            }
           
            // Calibration Editor, like Info, has no mode condition.
            moduleCatalog.AddModule<CalibrationEditorModule>();
            Log.Record(LineViewLogLevel.Trace, LineViewLogCategory.Spec, string.Format("Config: {0}, configured Calibration Editor Module", Settings.LineViewMode));
            Log.Record(LineViewLogLevel.Trace, LineViewLogCategory.Spec, "Module catalog configured...");

            if (Settings.IsDevelopment || Settings.IsModeRelease)
            {
                moduleCatalog.AddModule<SerialControlsModule>();
                Log.Record(LineViewLogLevel.Trace, LineViewLogCategory.Spec, string.Format("Config: {0}, configured Serial Controls Module", Settings.LineViewMode));
            }
        }


        protected override void OnInitialized()
        {
            // Runs after CreateShell, so _mainWindow is already set when SetFirstPage is called.
            base.OnInitialized();
            this._mainWindow.SetFirstPage();
        }
        /// <summary>
        /// This method connects any loose unhandled exception 
        /// handlers that may still be active.
        /// </summary>
        private void SetupUnhandledExceptionHandling()
        {
            // ExceptionObject may not be an Exception. The "as" cast then passes null, and the
            // message shows an empty exception text. This handler and the task handler pass false,
            // so they only show an OK box.
            AppDomain.CurrentDomain.UnhandledException += (sender, args) =>
                this.ShowUnhandledException(args.ExceptionObject as Exception, "AppDomain.CurrentDomain.UnhandledException", false);

            TaskScheduler.UnobservedTaskException += (sender, args) =>
                this.ShowUnhandledException(args.Exception, "TaskScheduler.UnobservedTaskException", false);

            // Only the dispatcher path passes true, which asks the user whether to shut down.
            Dispatcher.UnhandledException += (sender, args) =>
            {
                // prevent application from crashing
                // if the debugger is attached, this won't take lower priority
                // because there is no reason to 'handle' this exception, so it may
                // still crash the app when debugging, but close normally otherwise.
                if (!Debugger.IsAttached)
                {
                    // Marking the exception handled keeps it from ending the app. This happens
                    // only when no debugger is attached.
                    args.Handled = true;
                }
                    this.ShowUnhandledException(args.Exception, "Dispatcher.UnhandledException", true);
            };
        }

        /// <summary>
        /// Main Unhandled Exception method. All UnhandledExceptions in any thread
        /// will be routed here for disposition.
        /// </summary>
        private void ShowUnhandledException(Exception e, string unhandledExceptionType, bool promptUserForShutdown)
        {
            // bail out if the debugger is attached
            if (Debugger.IsAttached)
            {
                // With a debugger attached, nothing is logged or shown for any of the three
                // sources.
                return;
            }
            var messageBoxTitle = $"Unexpected Error Occurred: { unhandledExceptionType }";
            var messageBoxMessage = $"The following exception occurred:\n\n{ e }";
            var messageBoxButtons = MessageBoxButton.OK;

            // Logged before the message box, so the record exists whatever the user picks.
            Log.Record(LineViewLogLevel.Error, LineViewLogCategory.Spec, messageBoxTitle + "\n" + messageBoxMessage);

            if (promptUserForShutdown)
            {
                messageBoxMessage += "\n\nNormally the app would die now. Should we let it die?";
                messageBoxButtons = MessageBoxButton.YesNo;
            }

            // An OK-only box can never return Yes, so Shutdown is reachable only through the
            // dispatcher prompt.
            if (MessageBox.Show(messageBoxMessage, messageBoxTitle, messageBoxButtons) == MessageBoxResult.Yes)
            {
                Application.Current.Shutdown();
            }
        }

        private void PrismApplication_Exit(object sender, ExitEventArgs e)
        {
            // Closes the LogService built in RegisterTypes, the one the static Log facade writes
            // through.
            this._logService.Close();
            
        }
    }
}
