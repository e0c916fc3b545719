/*
 * Drives Gen3LineScanPlugin against a local hub process on a free loopback port. It checks
 * initialization, stream shutdown, the PC backups of calibration data, the outcomes of
 * CheckCalibrationStatus, and shot handling. StartHubAndPlugin starts the hub with a chosen
 * software version string and returns a plugin bound to it. Each test then calls Initialize(true).
 * The plugin's log lines are captured in LogList for assertions, and Dispose stops the hub and
 * restores the moved-aside backup folder.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using G3LS_Plugin;
using Google.Protobuf.WellKnownTypes;
using Microsoft.Extensions.Logging;
using Torbenia.G3Ls;
using TortaNex.Core.Models;
using Xunit;

namespace LineView.Tests.G3Ls
{
    /// <summary>
    /// Runs the plugin against stubs/HubStandIn (under mono, on a free loopback port). The plugin's PC
    /// backup folder is fixed (CommonApplicationData/EltaZa/...): an existing one is moved aside and put back.
    /// </summary>
    [Collection("Core")] // other tests of the hub (LineView.Core) write the same folder
    public class Gen3LineScanPluginTests : IDisposable
    {
        private readonly MovedAside _backup = new MovedAside(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "EltaZa", "G3LS", "Calibration", "FullCalBackup"));
        private readonly LogList _log = new LogList();
        private HubStandInProcess _hub;

        /// <summary>
        /// Used both as the system calibration and inside the pre-calibration, so the backups
        /// written from either compare equal to it. Tests clone it before changing anything.
        /// </summary>
        private static readonly CalibrationData Calibration = new CalibrationData
        {
            CalibrationDate = Timestamp.FromDateTime(new DateTime(2024, 5, 1, 10, 0, 0, DateTimeKind.Utc)),
            CameraSettings = new CameraSettings { HLO = 396, VLO = 416, BaselineOffset = 20, TriggerThreshold = 4 },
            TimeoutSettings = new TimeoutSettings { SamePlaneTimeoutMilliseconds = 50, FullShotTimeoutMilliseconds = 500 },
            MaxObjectSizeSettings = new MaxObjectSizeSettings { Baseball = 600, Basketball = 1200, Golf = 350, Soccer = 1200, Hockey = 500, Football = 1000, Other = 1000 }
        };

        public void Dispose()
        {
            // _hub is still null if a test failed before starting the hub.
            _hub?.Dispose();
            _backup.Dispose();
        }

        private Gen3LineScanPlugin StartHubAndPlugin(string version)
        {
            var manufacturingInfo = new ManufacturingInfo { SystemSerialNumber = "G3-0001", HubSoftwareVersions = new HubSoftwareVersions { HubSoftwareVersion = version } };
            _hub = new HubStandInProcess(manufacturingInfo, Calibration, new PreCalibrationData { CalibrationData = Calibration });
            return _hub.Plugin(GameType.Golf, _log);
        }

        [Fact]
        public void ForcedInitializeConnectsOpensStreamsAndBacksUpOnNewPc_ShutdownClosesEveryStream()
        {
            // The version string carries a pre-release suffix. The log line expects it parsed to
            // 1.0.100, at which the hub is reported to lack the combined shot stream.
            var plugin = StartHubAndPlugin("1.0.100-rc2");

            Assert.True(plugin.Initialize(true));
            Assert.Contains(_log.Lines, l => l.StartsWith("Hub software: string=1.0.100-rc2, version=1.0.100"));
            Assert.Contains(_log.Lines, l => l.StartsWith("Hub does not support Combined Shot Stream"));

            // CalibrationPatch's path: a forced start skips CheckCalibrationStatus, then backs up.
            plugin.BackupSystemCalibrationToPc(plugin.GetSystemCalibration(new GetSystemCalibrationRequest()).CalibrationData);
            // The backup read back from the PC compares equal by protobuf value equality.
            Assert.Equal(Calibration, plugin.GetPcBackupSystemCalibration());

            Assert.True(plugin.Shutdown());
            // Camera, plane, shot, shot log, hub state, tracking state and detailed shot streams.
            SpinWait.SpinUntil(() => _log.Lines.Count(l => l.Contains("disconnected")) == 7, 5000);
            Assert.Equal(7, _log.Lines.Count(l => l.Contains("disconnected")));
        }

        [Fact]
        public void CheckCalibrationStatusComparesHubWithPcBackups()
        {
            IG3lsHubMethods hub = StartHubAndPlugin("1.0.160");
            Assert.True(hub.Initialize(true));
            var manufacturingInfo = hub.GetManufacturingInfo(new GetManufacturingInfoRequest()).ManufacturingInfo;
            CalibrationData HubCalibration() => hub.GetSystemCalibration(new GetSystemCalibrationRequest()).CalibrationData;

            // After a Valid check, all three PC backups equal what the hub holds.
            Assert.Equal(IG3lsHubMethods.CalibrationCheckResult.Valid, hub.CheckCalibrationStatus(HubCalibration(), manufacturingInfo));
            Assert.Equal(Calibration, hub.GetPcBackupSystemCalibration());
            Assert.Equal(Calibration, hub.GetPcBackupPreCalibration().CalibrationData);
            Assert.Equal(manufacturingInfo, hub.GetPcBackupManufacturingInfo());

            // Cloned so the shared static Calibration stays unchanged for the other tests.
            var recalibrated = Calibration.Clone();
            recalibrated.CameraSettings.HLO = 201;
            hub.SetSystemCalibration(new SetSystemCalibrationRequest { CalibrationData = recalibrated });
            Assert.Equal(recalibrated, HubCalibration());
            // The hub's calibration now differs from the PC backup in HLO alone.
            Assert.Equal(IG3lsHubMethods.CalibrationCheckResult.Mismatch, hub.CheckCalibrationStatus(HubCalibration(), manufacturingInfo));

            // An empty request leaves the hub without a system calibration.
            hub.SetSystemCalibration(new SetSystemCalibrationRequest());
            Assert.Equal(IG3lsHubMethods.CalibrationCheckResult.PromptToCalibration, hub.CheckCalibrationStatus(HubCalibration(), manufacturingInfo));

            // Once the pre-calibration is emptied too, the same check reports SystemError instead
            // of PromptToCalibration.
            hub.SavePreCalibrationData(new SavePreCalibrationDataRequest());
            Assert.Equal(IG3lsHubMethods.CalibrationCheckResult.SystemError, hub.CheckCalibrationStatus(HubCalibration(), manufacturingInfo));
            hub.Shutdown();
        }

        [Fact]
        public void AHubShotIsPassedOnWhenFsCoreGaveNoTrackingPlaneSpacing()
        {
            var calibration = Calibration.Clone();
            calibration.Plane1Settings = new Plane1Settings { P1Width = 8000 };
            calibration.Plane3Settings = new Plane3Settings { P3Width = 20000 };
            _hub = new HubStandInProcess(new ManufacturingInfo { SystemSerialNumber = "G3-0001", HubSoftwareVersions = new HubSoftwareVersions { HubSoftwareVersion = "1.0.160" } }, calibration, new PreCalibrationData { CalibrationData = calibration });
            // The options as G3lsHubGrpcClientService builds them when FS Core supplies no dimensions.
            var plugin = new Gen3LineScanPlugin(_log, new ShotHandlerOptions { HandlerEndpoint = _hub.Endpoint, GameType = GameType.Unknown, SwingHandlerShotsAllowedRequired = false, ThrottleShotDetection = false });
            Assert.True(plugin.Initialize(true));
            ShotMessage passedOn = null;
            // Keeps the last shot message raised, or null if none arrives.
            plugin.ShotDataReceived += (sender, e) => passedOn = e.ShotMessage;

            // The hub's shot stream hands each shot to this method.
            var shot = new G3lsShot { HorizontalAngle = 3, VelocityVector = new Point3d { Z = 1760 }, Plane1Event = new PlaneEvent(), Plane2Event = new PlaneEvent(), ScreenPosition = new Point3d(), Timestamp = Timestamp.FromDateTime(DateTime.UtcNow) };
            // The private method is found by its name string. If it is renamed, GetMethod returns
            // null and Invoke throws.
            typeof(Gen3LineScanPlugin).GetMethod("ProcessG3lsShot", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugin, new object[] { shot });
            plugin.Shutdown();

            // The hub shot's HorizontalAngle of 3 is expected to pass through unchanged as
            // BallDirection.
            Assert.Equal(3f, passedOn.BallDirection);
        }

        /// <summary>
        /// A logger that queues each formatted message. The concurrent queue lets lines logged from
        /// other threads be enqueued while the test reads.
        /// </summary>
        private class LogList : ILogger<Gen3LineScanPlugin>
        {
            public ConcurrentQueue<string> Lines { get; } = new ConcurrentQueue<string>();
            /// <summary>
            /// Returns null: scopes are not tracked.
            /// </summary>
            public IDisposable BeginScope<TState>(TState state) => null;
            public bool IsEnabled(LogLevel logLevel) => true;
            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter) => Lines.Enqueue(formatter(state, exception));
        }
    }
}
