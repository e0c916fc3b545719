using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using G3LS_Plugin;
using Google.Protobuf;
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
    [Collection("Core")] // other tests of the hub (018) write the same folder
    public class Gen3LineScanPluginTests : IDisposable
    {
        private static readonly string Root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "EltaZa");
        private static readonly string Backup = Path.Combine(Root, "G3LS", "Calibration", "FullCalBackup");
        private readonly bool _rootExisted = Directory.Exists(Root);
        private readonly string _saved = Backup + ".saved-by-tests";
        private readonly string _stateFile = Path.GetTempFileName();
        private readonly LogList _log = new LogList();
        private Process _hub;

        private static readonly CalibrationData Calibration = new CalibrationData
        {
            CalibrationDate = Timestamp.FromDateTime(new DateTime(2024, 5, 1, 10, 0, 0, DateTimeKind.Utc)),
            CameraSettings = new CameraSettings { HLO = 396, VLO = 416, BaselineOffset = 20, TriggerThreshold = 4 },
            TimeoutSettings = new TimeoutSettings { SamePlaneTimeoutMilliseconds = 50, FullShotTimeoutMilliseconds = 500 },
            MaxObjectSizeSettings = new MaxObjectSizeSettings { Baseball = 600, Basketball = 1200, Golf = 350, Soccer = 1200, Hockey = 500, Football = 1000, Other = 1000 }
        };

        public Gen3LineScanPluginTests()
        {
            if (Directory.Exists(Backup))
            {
                Directory.Move(Backup, _saved);
            }
        }

        public void Dispose()
        {
            _hub?.Kill();
            File.Delete(_stateFile);
            if (Directory.Exists(Backup))
            {
                Directory.Delete(Backup, true);
            }
            if (Directory.Exists(_saved))
            {
                Directory.Move(_saved, Backup);
            }
            // Folders the test made above the backup folder go too, unless others wrote into them meanwhile.
            for (var dir = Path.GetDirectoryName(Backup); !_rootExisted && dir.StartsWith(Root) && !Directory.EnumerateFileSystemEntries(dir).Any(); dir = Path.GetDirectoryName(dir))
            {
                Directory.Delete(dir);
            }
        }

        private Gen3LineScanPlugin StartHubAndPlugin(string version)
        {
            var manufacturingInfo = new ManufacturingInfo { SystemSerialNumber = "G3-0001", HubSoftwareVersions = new HubSoftwareVersions { HubSoftwareVersion = version } };
            File.WriteAllText(_stateFile, $"{{\"calibration\":{JsonFormatter.Default.Format(Calibration)},\"preCalibration\":{JsonFormatter.Default.Format(new PreCalibrationData { CalibrationData = Calibration })},\"manufacturingInfo\":{JsonFormatter.Default.Format(manufacturingInfo)}}}");
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HubStandIn.exe");
            _hub = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" 0 \"{_stateFile}\"") { UseShellExecute = false, RedirectStandardOutput = true });
            var port = _hub.StandardOutput.ReadLine().Split(' ').Last();
            return new Gen3LineScanPlugin(_log, new ShotHandlerOptions { HandlerEndpoint = $"127.0.0.1:{port}", GameType = GameType.Golf });
        }

        [Fact]
        public void ForcedInitializeConnectsOpensStreamsAndBacksUpOnNewPc_ShutdownClosesEveryStream()
        {
            var plugin = StartHubAndPlugin("1.0.100-rc2");

            Assert.True(plugin.Initialize(true));
            Assert.Contains(_log.Lines, l => l.StartsWith("Hub software: string=1.0.100-rc2, version=1.0.100"));
            Assert.Contains(_log.Lines, l => l.StartsWith("Hub does not support Combined Shot Stream"));

            // CalibrationPatch's path: a forced start skips CheckCalibrationStatus, then backs up.
            plugin.BackupSystemCalibrationToPc(plugin.GetSystemCalibration(new GetSystemCalibrationRequest()).CalibrationData);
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

            Assert.Equal(IG3lsHubMethods.CalibrationCheckResult.Valid, hub.CheckCalibrationStatus(HubCalibration(), manufacturingInfo));
            Assert.Equal(Calibration, hub.GetPcBackupSystemCalibration());
            Assert.Equal(Calibration, hub.GetPcBackupPreCalibration().CalibrationData);
            Assert.Equal(manufacturingInfo, hub.GetPcBackupManufacturingInfo());

            var recalibrated = Calibration.Clone();
            recalibrated.CameraSettings.HLO = 201;
            hub.SetSystemCalibration(new SetSystemCalibrationRequest { CalibrationData = recalibrated });
            Assert.Equal(recalibrated, HubCalibration());
            Assert.Equal(IG3lsHubMethods.CalibrationCheckResult.Mismatch, hub.CheckCalibrationStatus(HubCalibration(), manufacturingInfo));

            hub.SetSystemCalibration(new SetSystemCalibrationRequest());
            Assert.Equal(IG3lsHubMethods.CalibrationCheckResult.PromptToCalibration, hub.CheckCalibrationStatus(HubCalibration(), manufacturingInfo));

            hub.SavePreCalibrationData(new SavePreCalibrationDataRequest());
            Assert.Equal(IG3lsHubMethods.CalibrationCheckResult.SystemError, hub.CheckCalibrationStatus(HubCalibration(), manufacturingInfo));
            hub.Shutdown();
        }

        private class LogList : ILogger<Gen3LineScanPlugin>
        {
            public ConcurrentQueue<string> Lines { get; } = new ConcurrentQueue<string>();
            public IDisposable BeginScope<TState>(TState state) => null;
            public bool IsEnabled(LogLevel logLevel) => true;
            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter) => Lines.Enqueue(formatter(state, exception));
        }
    }
}
