using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using G3LS_Plugin;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Microsoft.Extensions.Logging.Abstractions;
using Prism.Events;
using Prism.Regions;
using Torbenia.G3Ls;
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.EventArgs;
using Torbenia.LineScan.LineView.Core.Services;
using TortaNex.Core.Models;
using Xunit;

namespace LineView.Tests.CalibrationEditor
{
    /// <summary>
    /// The calibration editor's hub-versus-PC comparator, shown on navigation when the service reports
    /// a mismatch: the hub (stubs/HubStandIn) and the plugin's PC backup (CommonApplicationData/EltaZa,
    /// moved aside and put back) differ in HLO only.
    /// </summary>
    [Collection("EltaZa backup folder")]
    public class CalibrationComparatorTests : IDisposable
    {
        private static readonly string Root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "EltaZa");
        private static readonly string Backup = Path.Combine(Root, "G3LS", "Calibration", "FullCalBackup");
        private readonly bool _rootExisted = Directory.Exists(Root);
        private readonly string _saved = Backup + ".saved-by-tests";
        private readonly string _stateFile = Path.GetTempFileName();
        private readonly Process _hub;
        private readonly Gen3LineScanPlugin _plugin;

        public CalibrationComparatorTests()
        {
            if (Directory.Exists(Backup))
            {
                Directory.Move(Backup, _saved);
            }
            var pc = new CalibrationData { CalibrationDate = Timestamp.FromDateTime(new DateTime(2024, 5, 1, 0, 0, 0, DateTimeKind.Utc)), CameraSettings = new CameraSettings { HLO = 396, VLO = 416 } };
            var hub = pc.Clone();
            hub.CameraSettings.HLO = 201;
            var preCalibration = new PreCalibrationData { CalibrationData = pc };
            File.WriteAllText(_stateFile, $"{{\"calibration\":{JsonFormatter.Default.Format(hub)},\"preCalibration\":{JsonFormatter.Default.Format(preCalibration)},"
                + "\"manufacturingInfo\":{\"hubSoftwareVersions\":{\"hubSoftwareVersion\":\"1.0.160\"}}}");
            _hub = Process.Start(new ProcessStartInfo("mono", $"\"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HubStandIn.exe")}\" 0 \"{_stateFile}\"") { UseShellExecute = false, RedirectStandardOutput = true });
            _plugin = new Gen3LineScanPlugin(NullLogger<Gen3LineScanPlugin>.Instance, new ShotHandlerOptions { HandlerEndpoint = "127.0.0.1:" + _hub.StandardOutput.ReadLine().Split(' ').Last() });
            _plugin.Initialize(true);
            _plugin.BackupSystemCalibrationToPc(pc);
            _plugin.BackupPreCalibrationToPc(preCalibration);
        }

        public void Dispose()
        {
            _plugin.Shutdown();
            _hub.Kill();
            _hub.WaitForExit();
            File.Delete(_stateFile);
            Directory.Delete(_rootExisted ? Backup : Root, true);
            if (Directory.Exists(_saved))
            {
                Directory.Move(_saved, Backup);
            }
        }

        [Fact]
        public void NavigatingOnAMismatchShowsHubAndPcWithTheDifferingLineMarked()
        {
            var type = System.Type.GetType("Torbenia.LineScan.LineView.Modules.CalibrationEditor.CalibrationEditorPageViewModel, Torbenia.LineScan.LineView.Modules.CalibrationEditor", true);
            var vm = Activator.CreateInstance(type, new EventAggregator(), new MismatchedHub(_plugin), FormatterServices.GetUninitializedObject(typeof(AwsService)));
            bool comparatorShown = false;
            type.GetProperty("ActionSetTabControlToCalibrationComparator").SetValue(vm, (Action)(() => comparatorShown = true));

            ((INavigationAware)vm).OnNavigatedTo(null);

            Assert.True(comparatorShown);
            string hubText = (string)type.GetProperty("HubCalibrationText").GetValue(vm);
            string pcText = (string)type.GetProperty("PcCalibrationText").GetValue(vm);
            Assert.Contains("\"HLO\": 201", hubText);
            Assert.Contains("\"HLO\": 396", pcText);
            Assert.Single(Regex.Matches(hubText, " <-----"));
            Assert.Single(Regex.Matches(pcText, " <-----"));
        }

        private class MismatchedHub : IG3lsHubGrpcClients
        {
            public MismatchedHub(IG3lsHubMethods hub) => HubInterface = hub;
            public IG3lsHubMethods HubInterface { get; }
            public bool Connected => true;
            public CalibrationData CurrentCalibration => null;
            public bool CurrentCalibrationValid => false;
            public ManufacturingInfo CurrentManufacturingInfo => null;
            public int RawDataPollRate { get; set; } = 50;
            public HubStateEnum HubState => default;
            public TrackingStateEnum TrackingState => default;
            public bool CalibrationMismatch => true;
            public bool NeedToRunCalibration => false;
            public bool SystemError => false;
            public bool MissingPcCalFile => false;
            public bool LastCalibrationFailed => false;
            public event EventHandler<CalibrationDataEventArgs> CalibrationEventHandler { add { } remove { } }
            public SetTrackingModeResponse SetTrackingMode(SetTrackingModeRequest request) => HubInterface.SetTrackingMode(request);
            public void UpdateCalibrationMismatch() { }
            public void UpdateCalibrationData() { }
            public void UpdateLocalSwuVersion(Version localSwuVersion) { }
        }
    }
}
