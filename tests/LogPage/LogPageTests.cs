using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Input;
using G3LS_Plugin;
using log4net;
using Microsoft.Extensions.Logging.Abstractions;
using Prism.Events;
using Torbenia.G3Ls;
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.EventArgs;
using Torbenia.LineScan.LineView.Core.Services;
using Torbenia.LineScan.LineView.Modules;
using TortaNex.Core.Models;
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
        private static readonly Type PageViewModel = typeof(LogModule).Assembly.GetType("Torbenia.LineScan.LineView.Modules.Log.LogPageViewModel");
        private readonly LogService _service;

        public LogPageTests()
        {
            string repository = Guid.NewGuid().ToString("N");
            LogManager.CreateRepository(repository).Configured = true;
            _service = new LogService(LogManager.GetLogger(repository, "app"), LogManager.GetLogger(repository, "system"), new EventAggregator());
        }

        private object NewPage(HubClients hub) => Activator.CreateInstance(PageViewModel, new EventAggregator(), _service, hub);

        private static object Get(object page, string name) => PageViewModel.GetProperty(name).GetValue(page);

        [Fact]
        public void CategoryFilterSwitchesTheServiceCategoryFilter()
        {
            var page = NewPage(new HubClients());
            PageViewModel.GetProperty("SelectedLogCategoryFilter").SetValue(page, "Database");

            Assert.True(_service.LogCategoryFilterEnable);
            Assert.False(_service.LogLevelFilerEnable);
            Assert.Equal(Log.LineViewLogCategory.DATABASE, _service.ActiveLogCategoryFilter);
        }

        [Fact]
        public void HubSyslogLevelIsShownAndSetOnTheHub()
        {
            string state = Path.GetTempFileName();
            File.WriteAllText(state, "{\"manufacturingInfo\":{\"hubSoftwareVersions\":{\"hubSoftwareVersion\":\"1.0.0\"}}}");
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HubStandIn.exe");
            var process = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" 0 \"{state}\"") { UseShellExecute = false, RedirectStandardOutput = true });
            var plugin = new Gen3LineScanPlugin(NullLogger<Gen3LineScanPlugin>.Instance, new ShotHandlerOptions { HandlerEndpoint = "127.0.0.1:" + process.StandardOutput.ReadLine().Split(' ').Last() });
            try
            {
                plugin.Initialize(true);
                var page = NewPage(new HubClients { HubInterface = plugin, Connected = true });
                Assert.Equal("Emergency", Get(page, "HubSysLogLevel"));

                ((ICommand)Get(page, "CommaandSetLogLevelDebug")).Execute(null);
                Assert.Equal("Debug", Get(page, "HubSysLogLevel"));
                Assert.Equal(SysLogLevel.Debug, plugin.GetHubLogLevel(new GetHubLogLevelRequest()).SyslogLevel);
            }
            finally
            {
                plugin.Shutdown();
                process.Kill();
                File.Delete(state);
            }
        }

        private class HubClients : IG3lsHubGrpcClients
        {
            public IG3lsHubMethods HubInterface { get; set; }
            public bool Connected { get; set; }
            public CalibrationData CurrentCalibration => null;
            public bool CurrentCalibrationValid => false;
            public ManufacturingInfo CurrentManufacturingInfo => null;
            public int RawDataPollRate { get; set; }
            public HubStateEnum HubState => default;
            public TrackingStateEnum TrackingState => default;
            public bool CalibrationMismatch => false;
            public bool NeedToRunCalibration => false;
            public bool SystemError => false;
            public bool MissingPcCalFile => false;
            public bool LastCalibrationFailed => false;
            public event EventHandler<CalibrationDataEventArgs> CalibrationEventHandler { add { } remove { } }
            public SetTrackingModeResponse SetTrackingMode(SetTrackingModeRequest setTrackingModeRequest) => throw new NotImplementedException();
            public void UpdateCalibrationMismatch() => throw new NotImplementedException();
            public void UpdateCalibrationData() => throw new NotImplementedException();
            public void UpdateLocalSwuVersion(Version localSwuVersion) => throw new NotImplementedException();
        }
    }
}
