using System;
using System.Collections.Generic;
using System.Windows.Input;
using log4net;
using Prism.Events;
using Torbenia.G3Ls;
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.Services;
using Torbenia.LineScan.LineView.Modules;
using Xunit;

namespace LineView.Tests.LogPage
{
    /// <summary>
    /// LogPageViewModel (internal, in the Log module's assembly) is built as AutoWire builds it: with the
    /// event aggregator, the LogService and the hub connection.
    /// </summary>
    [Collection("Core")]
    public class LogPageTests
    {
        /// <summary>
        /// Looked up by full name because the type is internal; a rename makes this null and every
        /// test fail in NewPage.
        /// </summary>
        private static readonly Type PageViewModel = typeof(LogModule).Assembly.GetType("Torbenia.LineScan.LineView.Modules.Log.LogPageViewModel");
        private readonly LogService _service;

        public LogPageTests()
        {
            string repository = Guid.NewGuid().ToString("N");
            // A new, randomly named repository for each test instance keeps these loggers apart
            // from other tests' loggers.
            LogManager.CreateRepository(repository).Configured = true;
            _service = new LogService(LogManager.GetLogger(repository, "app"), LogManager.GetLogger(repository, "system"), new EventAggregator());
        }

        /// <summary>
        /// Activator finds only public constructors, so the page needs a public one taking the
        /// aggregator, the LogService and the hub, in that order.
        /// </summary>
        private object NewPage(HubClients hub) => Activator.CreateInstance(PageViewModel, new EventAggregator(), _service, hub);

        private static object Get(object page, string name) => PageViewModel.GetProperty(name).GetValue(page);

        [Fact]
        public void CategoryFilterSwitchesTheServiceCategoryFilter()
        {
            var page = NewPage(new HubClients(null) { Connected = false });
            // The filter is set by its display text; Database must select the DATABASE category
            // and turn the level filter off.
            PageViewModel.GetProperty("SelectedLogCategoryFilter").SetValue(page, "Database");

            Assert.True(_service.LogCategoryFilterEnable);
            Assert.False(_service.LogLevelFilerEnable);
            Assert.Equal(Log.LineViewLogCategory.DATABASE, _service.ActiveLogCategoryFilter);
        }

        [Fact]
        public void HubSyslogLevelIsShownAndSetOnTheHub()
        {
            var hub = new HubStandInProcess(new ManufacturingInfo { HubSoftwareVersions = new HubSoftwareVersions { HubSoftwareVersion = "1.0.0" } });
            var plugin = hub.Plugin();
            try
            {
                plugin.Initialize(true);
                var page = NewPage(new HubClients(plugin));
                Assert.Equal("Emergency", Get(page, "HubSysLogLevel"));

                ((ICommand)Get(page, "CommaandSetLogLevelDebug")).Execute(null);
                Assert.Equal("Debug", Get(page, "HubSysLogLevel"));
                // The level is read back from the hub itself, not just from the page's label.
                Assert.Equal(SysLogLevel.Debug, plugin.GetHubLogLevel(new GetHubLogLevelRequest()).SyslogLevel);

                // A hub that no longer answers leaves the label as it was, and the command returns.
                hub.Dispose();
                ((ICommand)Get(page, "CommaandSetLogLevelInformation")).Execute(null);
                Assert.Equal("Debug", Get(page, "HubSysLogLevel"));
            }
            finally
            {
                plugin.Shutdown();
                hub.Dispose();
            }
        }

        [Fact]
        public void TurningLiveViewOnShowsTheHistoryOnce()
        {
            _service.TraceHistory.Add(new Log(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.SYSLOG, DateTime.Now, "camd: camera 2 lost"));
            var page = NewPage(new HubClients(null) { Connected = false });

            // The history entry was added before the page existed, so turning live view on must
            // copy it in; Assert.Single shows it arrives once.
            PageViewModel.GetProperty("LiveViewChecked").SetValue(page, true);

            Assert.Equal("camd: camera 2 lost", Assert.Single((IEnumerable<Log>)Get(page, "Log")).Message);
        }
    }
}
