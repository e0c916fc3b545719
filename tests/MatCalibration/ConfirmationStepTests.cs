using System;
using System.IO;
using Google.Protobuf.WellKnownTypes;
using Prism.Events;
using Torbenia.G3Ls;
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
        private readonly MovedAside _backup = new MovedAside(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "EltaZa", "G3LS", "Calibration", "FullCalBackup"));
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private HubStandInProcess _hub;

        public void Dispose()
        {
            _hub?.Dispose();
            Directory.Delete(_folder, true);
            _backup.Dispose();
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
            _hub = new HubStandInProcess(new ManufacturingInfo { SystemSerialNumber = "G3-0001", HubSoftwareVersions = new HubSoftwareVersions { HubSoftwareVersion = "1.0.160" } }, calibration, preCalibration);
            var plugin = _hub.Plugin(GameType.Golf);
            Assert.True(plugin.Initialize(true));

            // Image Input leaves its files in an _INCOMPLETE folder; no AWS endpoint is given here,
            // so the upload fails and is reported as such (uploads are tested in tests/Aws).
            string incomplete = Path.Combine(_folder, "PC_G3-0001_2024-05-01_10-00-00_INCOMPLETE");
            Directory.CreateDirectory(incomplete);
            var step = new ConfirmationStepViewModel(null, new EventAggregator(), null, new HubClients(plugin) { CurrentCalibrationValid = true }, () => calibration, () => false, () => incomplete);
            step.StepEntered();

            Assert.True(Directory.Exists(Path.Combine(_folder, "PC_G3-0001_2024-05-01_10-00-00")));
            Assert.True(step.HubSaveSuccess && step.LocalSaveSuccess && step.AwsSaveFail && step.ShowSavedSuccess && step.InputAndVerificationDialogVisible);
            Assert.Equal(calibration, plugin.GetPcBackupSystemCalibration());
            Assert.Equal(preCalibration, plugin.GetPcBackupPreCalibration());
            plugin.Shutdown();
        }
    }
}
