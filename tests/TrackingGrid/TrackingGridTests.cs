/*
 * Exercises TrackingGridViewModel against a HubStandInProcess and a real targets CSV. Each test
 * gets a newly created, empty accuracy folder, a hub process with only a software version, and an
 * initialized plugin. NewViewModel builds a view model on that plugin, and HubTrackingMode reads
 * the mode back from the hub so that commands can be checked by their effect there. The tests
 * cover loading the targets file and writing its defaults, the tracking-mode commands, and shots
 * raised through the plugin. They also cover the start, re-arm and speed-gate path of an
 * evaluation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using G3LS_Plugin;
using Prism.Events;
using Torbenia.G3Ls;
using Torbenia.LineScan.LineView.Core.ViewModels;
using Xunit;

namespace LineView.Tests.TrackingGrid
{
    /// <summary>
    /// The tracking grid (Event Viewer and the calibration's accuracy step) against stubs/HubStandIn,
    /// with FS Core absent (default games). The targets file lives in CommonApplicationData/EltaZa/G3LS/
    /// Accuracy Evaluation (an existing folder is moved aside and put back). Scoring a shot that passes
    /// the speed gate measures text with WPF, so only the gate runs here.
    /// </summary>
    public class TrackingGridTests : IDisposable
    {
        private static readonly string Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "EltaZa", "G3LS", "Accuracy Evaluation");
        private static readonly string TargetsFile = Path.Combine(Folder, "accuracy_targets.csv");
        /// <summary>
        /// This is the CSV column order. The row -1500,3000,1800,480,160,50,300,6.5,45 gives a
        /// warning threshold of 50, an error threshold of 300 and speeds from 6.5 to 45, as
        /// asserted below.
        /// </summary>
        private const string Header = "X,Y,RedDiameter,YellowDiameter,GreenDiameter,PlaneAlignmentThresholdWarning,PlaneAlignmentThresholdError,MinimumShotSpeed,MaximumShotSpeed";
        /// <summary>
        /// Field initializers run before the constructor body, so the folder that the constructor
        /// creates starts empty and has no targets file.
        /// </summary>
        private readonly MovedAside _folder = new MovedAside(Folder);
        private readonly HubStandInProcess _hub = new HubStandInProcess(new ManufacturingInfo { HubSoftwareVersions = new HubSoftwareVersions { HubSoftwareVersion = "1.0.160" } });
        private readonly Gen3LineScanPlugin _plugin;

        public TrackingGridTests()
        {
            Directory.CreateDirectory(Folder);
            _plugin = _hub.Plugin();
            _plugin.Initialize(true);
        }

        public void Dispose()
        {
            _plugin.Shutdown();
            _hub.Dispose();
            _folder.Dispose();
        }

        private TrackingGridViewModel NewViewModel() => new TrackingGridViewModel(new EventAggregator(), new HubClients(_plugin), null, null);

        private TrackingMode HubTrackingMode => _plugin.GetTrackingMode(new GetTrackingModeRequest()).TrackingMode;

        [Fact]
        public void TargetsComeFromTheFileAndTheDefaultsAreWrittenWhenItIsMissing()
        {
            // With no file present, the view model loads nine default targets and writes them out;
            // one header plus nine rows gives the ten lines counted.
            Assert.Equal(9, NewViewModel().targets.Count);
            Assert.Equal(Header, File.ReadLines(TargetsFile).First());
            Assert.Equal(10, File.ReadLines(TargetsFile).Count());

            // This overwrites the defaults with two targets. A new view model rereads the file and
            // starts on the first target, hence "1 / 2".
            File.WriteAllText(TargetsFile, Header + "\n-1500,3000,1800,480,160,50,300,6.5,45\n1500,0,1200,480,160,50,300,6.5,45\n");
            var vm = NewViewModel();
            Assert.Equal("1 / 2", vm.TargetsProgressText);
            var first = vm.currentAccuracyTarget;
            Assert.Equal((-1500, 3000, 1800, 50.0, 300.0, 6.5, 45.0), (first.X, first.Y, first.RedDiameter, first.PlaneAlignmentThresholdWarning, first.PlaneAlignmentThresholdError, first.MinimumShotSpeed, first.MaximumShotSpeed));
            Assert.Equal(1500, vm.targets[1].X);
        }

        [Fact]
        public void TrackingModeCommandsReachTheHub()
        {
            var vm = NewViewModel();
            vm.EnterPlane1TrackingCommand.Execute();
            Assert.Equal(TrackingMode.TrackingPlane1, HubTrackingMode);
            vm.EnterNormalTrackingCommand.Execute();
            Assert.Equal(TrackingMode.NormalTracking, HubTrackingMode);
            vm.EnterStandbyCommand.Execute();
            // Standby leaves the hub's tracking mode as NotSet.
            Assert.Equal(TrackingMode.NotSet, HubTrackingMode);
        }

        [Fact]
        public void HubShotsAreShownInTheEventViewer()
        {
            var vm = NewViewModel();
            vm.SwitchToAdvancedModeCommand.Execute();
            var shot = new G3lsShot { BallSpeedMph = 42, VelocityVector = new Point3d { Z = 40 }, ScreenPosition = new Point3d { X = 250, Y = 3100 }, Plane1Event = new PlaneEvent { EventObjectSize = 7 }, Plane2Event = new PlaneEvent { EventObjectSize = 9 } };
            // The shot is raised through the plugin, and the view model receives it through
            // HubClients; the assertions follow at once with no waiting.
            _plugin.OnRawShotDataReceived(new G3lsShotEventArgs(shot));
            Assert.Contains("Got Shot 1", vm.BasicConsoleText);
            Assert.Contains("Speed: 42 mph", vm.AdvancedConsoleText);
            // The size range comes from the two planes' EventObjectSize values, 7 and 9.
            Assert.Equal((7, 9), (vm.MinSize, vm.MaxSize));
        }

        [Fact]
        public void AShotSlowerThanTheTargetsMinimumIsNotScored()
        {
            // A single target whose speed gate runs from 60 to 90 mph.
            File.WriteAllText(TargetsFile, Header + "\n0,3000,1800,480,160,100,2000,60,90\n");
            var vm = NewViewModel();
            var raised = new List<string>();
            vm.PropertyChanged += (sender, args) => raised.Add(args.PropertyName);
            // Starting the test and acknowledging the instructions moves the hub into normal
            // tracking and the view model into waiting for a shot.
            vm.StartTestCommand.Execute();
            vm.AcknowledgeStartInstructionsCommand.Execute();
            Assert.Equal(TrackingMode.NormalTracking, HubTrackingMode);
            Assert.Equal(TrackingGridViewModel.EvaluationState.WAITING_FOR_SHOT, vm.evaluationState);
            // The handler above recorded the PropertyChanged notification for the state change.
            Assert.Contains(nameof(vm.evaluationState), raised);

            // "Unsure or No Circle" before any shot or camera event re-arms the same target.
            vm.TargetUsureCommand.Execute();
            Assert.Equal("1 / 1", vm.TargetsProgressText);

            // The simulated shot flies at 50 mph.
            vm.SimulateShotCommand.Execute();
            // 50 mph is below the target's minimum of 60, so the state becomes SLOW_SHOT and
            // nothing is added to results.
            Assert.Equal(TrackingGridViewModel.EvaluationState.SLOW_SHOT, vm.evaluationState);
            Assert.Empty(vm.results);
        }
    }
}
