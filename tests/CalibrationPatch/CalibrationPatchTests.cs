using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Torbenia.G3Ls;
using Torbenia.G3Ls.Rpc;
using Xunit;

namespace LineView.Tests.CalibrationPatch
{
    /// <summary>
    /// Runs CalibrationPatch.exe under mono as a user does, against stubs/HubStandIn on a free loopback port: a copy
    /// of the exe in a temporary working folder, its .config pointing HandlerEndpoint at the stand-in. What a run
    /// writes under CommonApplicationData (PC backups, .CAL file, log) is moved aside first and put back after.
    /// </summary>
    public class CalibrationPatchTests : IDisposable
    {
        private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        private static readonly string Data = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        private static readonly string Backups = Path.Combine(Data, "EltaZa", "G3LS", "Calibration", "FullCalBackup");
        private static readonly string CalFile = Path.Combine(Data, "Example Sports", "G3LS", "Calibration", "CAMERAS_G3LS.CAL");
        /// <summary>
        /// The three folders are moved aside before each test, so a test starts without them.
        /// Asserts such as "no .CAL file, no backup" rely on that.
        /// </summary>
        private readonly MovedAside[] _written = new[] { Backups, Path.GetDirectoryName(CalFile), Path.Combine(Data, "Contoso Sports") }.Select(p => new MovedAside(p)).ToArray();
        /// <summary>
        /// GetRandomFileName only makes up a name; the constructor creates the folder.
        /// </summary>
        private readonly string _work = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// Both stay null until StartHub runs, and Dispose uses ?. so that cleanup still works in a
        /// test that fails earlier.
        /// </summary>
        private HubStandInProcess _hub;
        private Channel _channel;

        /// <summary>
        /// Shared by every test and cloned before any change. A default run changes HLO 201 to 396,
        /// VLO 93 to 416, the trigger threshold 5 to 4 and the speed adjustor 1.0 to 0.97.
        /// </summary>
        private static readonly CalibrationData Unpatched = new CalibrationData
        {
            CalibrationDate = Timestamp.FromDateTime(new DateTime(2024, 5, 1, 10, 0, 0, DateTimeKind.Utc)),
            CameraSettings = new CameraSettings { HLO = 201, VLO = 93, TriggerThreshold = 5, BaselineOffset = 20 },
            BallSpeedSettings = new BallSpeedSettings { TracksSpeedAdjustor = 1.0 },
            Plane1Settings = new Plane1Settings(), Plane3Settings = new Plane3Settings(), DistancesSettings = new DistancesSettings(),
            PuttingSettings = new PuttingSettings(), TimeoutSettings = new TimeoutSettings(),
            Camera1CalData = new CameraCalData(), Camera2CalData = new CameraCalData(), Camera3CalData = new CameraCalData(), Camera4CalData = new CameraCalData()
        };

        public CalibrationPatchTests()
        {
            Directory.CreateDirectory(_work);
            File.Copy(Path.Combine(Bin, "CalibrationPatch.exe"), Path.Combine(_work, "CalibrationPatch.exe"));
        }

        public void Dispose()
        {
            // The channel is shut down before the hub process it talks to is stopped.
            _channel?.ShutdownAsync().Wait();
            _hub?.Dispose();
            Directory.Delete(_work, true);
            foreach (var folder in _written)
            {
                folder.Dispose();
            }
        }

        private void StartHub()
        {
            var manufacturingInfo = new ManufacturingInfo { SystemSerialNumber = "G3LS-0001", HubSoftwareVersions = new HubSoftwareVersions { HubSoftwareVersion = "1.0.160" } };
            _hub = new HubStandInProcess(manufacturingInfo, Unpatched, new PreCalibrationData { CalibrationData = Unpatched });
            var endpoint = _hub.Endpoint;
            // Only an exact match of key="HandlerEndpoint" value="" is replaced. If the built
            // config spells that attribute text differently, Replace changes nothing and the exe
            // runs with an empty endpoint.
            File.WriteAllText(Path.Combine(_work, "CalibrationPatch.exe.config"), File.ReadAllText(Path.Combine(Bin, "CalibrationPatch.exe.config"))
                .Replace("key=\"HandlerEndpoint\" value=\"\"", $"key=\"HandlerEndpoint\" value=\"{endpoint}\""));
            // A separate channel to the same endpoint, so the test reads what the hub holds after
            // a run.
            _channel = new Channel(endpoint, ChannelCredentials.Insecure);
        }

        private CalibrationData HubCalibration() => new G3lsService.G3lsServiceClient(_channel).GetSystemCalibration(new GetSystemCalibrationRequest()).CalibrationData;

        private int Run(string args = "")
        {
            // Redirecting standard output requires UseShellExecute to be false.
            var start = new ProcessStartInfo("mono", "CalibrationPatch.exe " + args) { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = _work };
            // MONO_IOMAP lets the exe's Windows-style paths resolve under mono. MONO_PATH points
            // at the bin folder because only the exe is copied into the working folder.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables["MONO_PATH"] = Bin;
            using (var run = Process.Start(start))
            {
                // Output is drained before waiting, so the child cannot block on a full pipe. The
                // 30-second limit then fails a hung run instead of stalling the test.
                run.StandardOutput.ReadToEnd();
                Assert.True(run.WaitForExit(30000));
                return run.ExitCode;
            }
        }

        [Fact]
        public void DefaultRunPatchesTheHubAndWritesTheCalFileAndBackups_APatchedHubIsLeftAsItIs()
        {
            StartHub();
            var patched = Unpatched.Clone();
#pragma warning disable CS0612
            // CS0612 is the obsolete-member warning that MinPixelLength raises.
            patched.CameraSettings.MinPixelLength = 4;
#pragma warning restore CS0612
            patched.CameraSettings.TriggerThreshold = 4;
            patched.CameraSettings.HLO = 396;
            patched.CameraSettings.VLO = 416;
            patched.BallSpeedSettings.TracksSpeedAdjustor = 0.97;

            Assert.Equal(0, Run());
            Assert.Equal(patched, HubCalibration());
            var cal = File.ReadAllLines(CalFile);
            Assert.Contains("HLO=396", cal);
            Assert.Contains("VLO=416", cal);
            Assert.Contains("trigger threshold=4", cal);
            // The system backup holds the patched calibration, while the pre-calibration backup
            // keeps the unpatched one the hub had before the run.
            Assert.Equal(patched, CalibrationData.Parser.ParseFrom(File.ReadAllBytes(Path.Combine(Backups, "SystemCalibrationBackup.bin"))));
            Assert.Equal(Unpatched, PreCalibrationData.Parser.ParseFrom(File.ReadAllBytes(Path.Combine(Backups, "PreCalibrationBackup.bin"))).CalibrationData);
            Assert.Equal("G3LS-0001", ManufacturingInfo.Parser.ParseFrom(File.ReadAllBytes(Path.Combine(Backups, "ManufacturingInfobackup.bin"))).SystemSerialNumber);

            // An existing pre-calibration backup is kept.
            File.WriteAllBytes(Path.Combine(Backups, "PreCalibrationBackup.bin"), new byte[0]);
            // A second run on an already patched hub leaves the hub equal to patched. It also
            // leaves the zero-byte pre-calibration file as it is, so an existing backup is not
            // overwritten.
            Assert.Equal(0, Run());
            Assert.Equal(patched, HubCalibration());
            Assert.Empty(File.ReadAllBytes(Path.Combine(Backups, "PreCalibrationBackup.bin")));
        }

        [Fact]
        public void AdjustorValueIsWrittenAsGiven_ANegativeOneExits122AndChangesNothing()
        {
            StartHub();

            // An adjustor of -1 exits with 122 before anything is written: the hub is unchanged
            // and no .CAL file or system backup appears.
            Assert.Equal(122, Run("adjustorvalue=-1"));
            Assert.Equal(Unpatched, HubCalibration());
            Assert.False(File.Exists(CalFile));
            Assert.False(File.Exists(Path.Combine(Backups, "SystemCalibrationBackup.bin")));

            // 0.95 is stored as given, not combined with the default 0.97.
            Assert.Equal(0, Run("adjustorvalue=0.95"));
            Assert.Equal(0.95, HubCalibration().BallSpeedSettings.TracksSpeedAdjustor);
        }

        [Fact]
        public void TargetVersionPatchesOnlyWhenTheLineViewExecutableHasThatVersion()
        {
            StartHub();
            // With no LineView executable present, a four-part version gives 133, while the
            // three-part 1.2.3 gives 122, the same code as an invalid adjustor.
            Assert.Equal(133, Run("targetversion=1.2.3.4"));
            Assert.Equal(122, Run("targetversion=1.2.3"));

            // An executable whose FileVersion is known. Under mono with MONO_IOMAP, File.Exists finds the code's
            // Windows path as a file of that literal name in the working folder, and FileVersionInfo reads that one
            // after checking that the path, mapped to folders, exists too: it stands under both names.
            var lineView = Path.Combine(Bin, "log4net.dll");
            // The copy is placed under the mapped folders and, below, under the literal backslash
            // name, as the comment above requires.
            var folders = Path.Combine(_work, "C:", "Contoso", "Tools", "G3LS LineView");
            Directory.CreateDirectory(folders);
            File.Copy(lineView, Path.Combine(folders, "Torbenia.LineScan.LineView.exe"));
            // cp, since a mono process with MONO_IOMAP cannot create a name with backslashes.
            Process.Start(new ProcessStartInfo("cp", $"\"{lineView}\" \"C:\\Contoso\\Tools\\G3LS LineView\\Torbenia.LineScan.LineView.exe\"") { UseShellExecute = false, WorkingDirectory = _work }).WaitForExit();

            // With the executable present but a different version, the run exits 155 and leaves
            // the hub unchanged.
            Assert.Equal(155, Run("targetversion=1.2.3.4"));
            Assert.Equal(Unpatched, HubCalibration());
            // The copy's real FileVersion matches, so the run exits 0 and patches HLO from 201 to
            // 396.
            Assert.Equal(0, Run("targetversion=" + FileVersionInfo.GetVersionInfo(lineView).FileVersion));
            Assert.Equal(396, HubCalibration().CameraSettings.HLO);
        }

        [Fact]
        public void WithoutTheHubItExits177()
        {
            // StartHub still runs so the config holds an endpoint; the hub is then stopped so
            // nothing answers there.
            StartHub();
            _hub.Stop();

            Assert.Equal(177, Run());
        }
    }
}
