using System;
using System.IO;
using System.Linq;
using System.Reflection;
using G3LS_Plugin;
using Prism.Events;
using Torbenia.G3Ls;
using Torbenia.LineScan.LineView.Core;
using Xunit;

namespace LineView.Tests.LowLevelCalibration
{
    /// <summary>
    /// Low Level Calibration's Save (SaveLowLevelCalibrationAsync) against stubs/HubStandIn on a free
    /// loopback port. The command itself ends in WPF message boxes, so the tests run its non-WPF steps
    /// in the same order: build the CalibrationData, then SaveNewCalibrationToHub.
    /// </summary>
    public class SaveTests : IDisposable
    {
        private static readonly Type ViewModel = Type.GetType("Torbenia.LineScan.LineView.Modules.LowLevelCalibration.LowLevelCalibrationPageViewModel, Torbenia.LineScan.LineView.Modules.LowLevelCalibration", true);
        private readonly string _backupDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly HubStandInProcess _hub = new HubStandInProcess(new ManufacturingInfo { SystemSerialNumber = "1234567890", HubSoftwareVersions = new HubSoftwareVersions { HubSoftwareVersion = "2.4.17" } });
        private readonly Gen3LineScanPlugin _plugin;
        private readonly object _vm;

        public SaveTests()
        {
            _plugin = _hub.Plugin();
            Assert.True(_plugin.Initialize(true));
            _vm = Activator.CreateInstance(ViewModel, new EventAggregator(), new HubClients(_plugin) { RawDataPollRate = 80 }, null);
        }

        public void Dispose()
        {
            _plugin.Shutdown();
            _hub.Dispose();
            if (Directory.Exists(_backupDir))
            {
                Directory.Delete(_backupDir, true);
            }
        }

        private object Call(string name, params object[] args) => ViewModel.GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(_vm, args);

        private void Set(string name, object value) => ViewModel.GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(_vm, value);

        [Fact]
        public void SaveSendsTheBoothMarkerAnglesAndPeakPixelsToTheHub()
        {
            // The App.config keys are missing here, as the page's boxes may leave them: set them first.
            Set("FloorMarkerSpacing", "18");
            Set("MinFloorMarkerDistanceFromWallInches", "18");
            Set("MinWallMarkerDistanceFromCameraInches", "17");
            Set("CalLineNumberOfBalls", "4");
            foreach (var (name, inches) in new[] { ("SimulatorHeight", "113"), ("SimulatorWidth", "191.5"), ("GimbalRecessDepth", "0.5"), ("ImageHeight", "102.5"),
                ("ImageWidth", "180.75"), ("ImageFloorOffset", "0"), ("P1P2Distance", "47.5"), ("P2P3Distance", "14") })
            {
                Set(name, inches);
            }
            var cal = (G3LSCalibration)ViewModel.GetField("G3lsCal").GetValue(_vm);
            // Markers laid out from the booth: walls at 96/72/48/24", floor at 0 and +-18/36/54/72": 13 per camera.
            Assert.Equal(13, cal.Cam1.CalPoints.Count);
            foreach (var point in new[] { cal.Cam1, cal.Cam2, cal.Cam3, cal.Cam4 }.SelectMany(c => c.CalPoints))
            {
                point.Pixel = 100 + 60 * point.Index;
            }

            object[] data = { new CalibrationData() };
            Call("LoadDefaultCalibrationSettings", data);
            Call("WriteNewSimDimensions", data);
            Call("WriteNewCalibrationCurves", data);
            Assert.True((bool)Call("SaveNewCalibrationToHub", new SetSystemCalibrationRequest { CalibrationData = (CalibrationData)data[0] }));

            var onHub = _plugin.GetSystemCalibration(new GetSystemCalibrationRequest()).CalibrationData;
            // Hundredths of an inch; cameras at x = +-(9575 - 396 + 50) = 9229, y = 11300 - 416 = 10884.
            Assert.Equal(new[] { 19150, 11300, 9229, 50, 18075, 10250, 4750, 1400, 396, 416 }, new[] { onHub.Plane1Settings.P1Width, onHub.Plane1Settings.P1Height,
                onHub.Plane1Settings.XOrigin, onHub.Plane1Settings.P1GimbalWallRecess, onHub.Plane3Settings.P3Width, onHub.Plane3Settings.P3Height,
                onHub.DistancesSettings.P1P2Distance, onHub.DistancesSettings.P2P3Distance, onHub.CameraSettings.HLO, onHub.CameraSettings.VLO });
            Assert.Equal(13u, onHub.Camera4CalData.NumCameraCurvePoints);
            var highestWall = onHub.Camera1CalData.CameraCurve[0];
            var floorCenter = onHub.Camera2CalData.CameraCurve[8];
            Assert.Equal((160u, 3.9063, 640u, 49.7039), (highestWall.FPixel, highestWall.FAngle, floorCenter.FPixel, floorCenter.FAngle));
        }

        [Fact]
        public void AFailedPreCalibrationWriteIsAFailedSaveEvenWhenTheManufacturingInfoIsWritten()
        {
            Set("EditHubPreCal", true);
            Set("EditHubManufacturingInfo", true);
            Set("HubSerialNum", "0987654321");
            Set("LLCUploadBackupDir", _backupDir);
            Set("LLCFileNameBase", "t");
            // Keeps the manufacturing info's PC backups (after its hub write) from leaving this folder.
            Directory.CreateDirectory(Path.Combine(_backupDir, "t-New_ManufacturingInfo.json"));

            // A calibration without camera curves: the hub keeps it, but the pre-calibration check of the curves fails.
            Assert.False((bool)Call("SaveNewCalibrationToHub", new SetSystemCalibrationRequest { CalibrationData = new CalibrationData() }));
            Assert.Equal("0987654321", _plugin.GetManufacturingInfo(new GetManufacturingInfoRequest()).ManufacturingInfo.SystemSerialNumber);
        }
    }
}
