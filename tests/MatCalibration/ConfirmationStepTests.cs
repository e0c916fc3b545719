using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using G3LS_Plugin;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Microsoft.Extensions.Logging.Abstractions;
using Prism.Events;
using Torbenia.G3Ls;
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.EventArgs;
using Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.ViewModels;
using TortaNex.Core.Models;
using Xunit;

namespace LineView.Tests.MatCalibration
{
    /// <summary>
    /// The wizard's last step (Confirmation) against the plugin and stubs/HubStandIn. The other steps
    /// and the Image Input save touch WPF (MessageBox, G3LSAlignment's settings dialog) and do not run
    /// under Mono. The plugin's PC backup folder is fixed: an existing one is moved aside and put back.
    /// </summary>
    [Collection("EltaZa backup folder")]
    public class ConfirmationStepTests : IDisposable
    {
        private static readonly string Root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "EltaZa");
        private static readonly string Backup = Path.Combine(Root, "G3LS", "Calibration", "FullCalBackup");
        private readonly bool _rootExisted = Directory.Exists(Root);
        private readonly string _saved = Backup + ".saved-by-tests";
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private Process _hub;

        public ConfirmationStepTests()
        {
            if (Directory.Exists(Backup))
            {
                Directory.Move(Backup, _saved);
            }
        }

        public void Dispose()
        {
            _hub?.Kill();
            Directory.Delete(_folder, true);
            string created = _rootExisted ? Backup : Root;
            if (Directory.Exists(created))
            {
                Directory.Delete(created, true);
            }
            if (Directory.Exists(_saved))
            {
                Directory.Move(_saved, Backup);
            }
        }

        [Fact]
        public void ConfirmationCompletesTheBackupFolderAndBacksTheCalibrationUpOnThePc()
        {
            var calibration = new CalibrationData
            {
                CalibrationDate = Timestamp.FromDateTime(new DateTime(2024, 5, 1, 10, 0, 0, DateTimeKind.Utc)),
                CameraSettings = new CameraSettings { HLO = 396, VLO = 1250, TriggerThreshold = 4 },
                TimeoutSettings = new TimeoutSettings { SamePlaneTimeoutMilliseconds = 200 },
                BallSpeedSettings = new BallSpeedSettings { TracksSpeedAdjustor = 0.97 },
                Plane1Settings = new Plane1Settings { P1Width = 30000, P1Height = 20000 }
            };
            var preCalibration = new PreCalibrationData { CalibrationData = calibration.Clone() };
            Directory.CreateDirectory(_folder);
            string state = Path.Combine(_folder, "hub.json");
            File.WriteAllText(state, $"{{\"calibration\":{JsonFormatter.Default.Format(calibration)},\"preCalibration\":{JsonFormatter.Default.Format(preCalibration)},\"manufacturingInfo\":{{\"systemSerialNumber\":\"G3-0001\",\"hubSoftwareVersions\":{{\"hubSoftwareVersion\":\"1.0.160\"}}}}}}");
            _hub = Process.Start(new ProcessStartInfo("mono", $"\"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HubStandIn.exe")}\" 0 \"{state}\"") { UseShellExecute = false, RedirectStandardOutput = true });
            var plugin = new Gen3LineScanPlugin(NullLogger<Gen3LineScanPlugin>.Instance, new ShotHandlerOptions { HandlerEndpoint = "127.0.0.1:" + _hub.StandardOutput.ReadLine().Split(' ').Last(), GameType = GameType.Golf });
            Assert.True(plugin.Initialize(true));

            // Image Input leaves its files in an _INCOMPLETE folder; no AWS endpoint is given here,
            // so the upload fails and is reported as such (uploads are tested in tests/Aws).
            string incomplete = Path.Combine(_folder, "PC_G3-0001_2024-05-01_10-00-00_INCOMPLETE");
            Directory.CreateDirectory(incomplete);
            var step = new ConfirmationStepViewModel(null, new EventAggregator(), null, new Hub(plugin), () => calibration, () => false, () => incomplete);
            step.StepEntered();

            Assert.True(Directory.Exists(Path.Combine(_folder, "PC_G3-0001_2024-05-01_10-00-00")));
            Assert.True(step.HubSaveSuccess && step.LocalSaveSuccess && step.AwsSaveFail && step.ShowSavedSuccess && step.InputAndVerificationDialogVisible);
            Assert.Equal(calibration, plugin.GetPcBackupSystemCalibration());
            Assert.Equal(preCalibration, plugin.GetPcBackupPreCalibration());
            plugin.Shutdown();
        }

        /// <summary>The hub connection as the program's G3lsHubGrpcClientService hands it to the steps.</summary>
        private class Hub : IG3lsHubGrpcClients
        {
            public Hub(IG3lsHubMethods hub) => HubInterface = hub;
            public IG3lsHubMethods HubInterface { get; }
            public bool Connected => true;
            public CalibrationData CurrentCalibration => null;
            public bool CurrentCalibrationValid => true;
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
            public SetTrackingModeResponse SetTrackingMode(SetTrackingModeRequest setTrackingModeRequest) => HubInterface.SetTrackingMode(setTrackingModeRequest);
            public void UpdateCalibrationMismatch() { }
            public void UpdateCalibrationData() { }
            public void UpdateLocalSwuVersion(Version localSwuVersion) { }
        }
    }
}
