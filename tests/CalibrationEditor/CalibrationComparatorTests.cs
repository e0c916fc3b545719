using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using G3LS_Plugin;
using Google.Protobuf.WellKnownTypes;
using Prism.Events;
using Prism.Regions;
using Torbenia.G3Ls;
using Torbenia.LineScan.LineView.Core.Services;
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
        /// <summary>
        /// Field initializers run before the constructor body, so the real backup folder is already
        /// moved aside when the plugin writes the backups below.
        /// </summary>
        private readonly MovedAside _backup = new MovedAside(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "EltaZa", "G3LS", "Calibration", "FullCalBackup"));
        private readonly HubStandInProcess _hub;
        private readonly Gen3LineScanPlugin _plugin;

        public CalibrationComparatorTests()
        {
            var pc = new CalibrationData { CalibrationDate = Timestamp.FromDateTime(new DateTime(2024, 5, 1, 0, 0, 0, DateTimeKind.Utc)), CameraSettings = new CameraSettings { HLO = 396, VLO = 416 } };
            var hub = pc.Clone();
            // Clone leaves the PC object untouched, so the only difference between the two sides
            // is HLO: 201 on the hub, 396 on the PC.
            hub.CameraSettings.HLO = 201;
            var preCalibration = new PreCalibrationData { CalibrationData = pc };
            _hub = new HubStandInProcess(new ManufacturingInfo { HubSoftwareVersions = new HubSoftwareVersions { HubSoftwareVersion = "1.0.160" } }, hub, preCalibration);
            _plugin = _hub.Plugin();
            _plugin.Initialize(true);
            // These backups are the PC side of the comparison that the view model reads.
            _plugin.BackupSystemCalibrationToPc(pc);
            _plugin.BackupPreCalibrationToPc(preCalibration);
        }

        public void Dispose()
        {
            _plugin.Shutdown();
            _hub.Dispose();
            // The folder is put back last, after the plugin is shut down and no longer writes into
            // it.
            _backup.Dispose();
        }

        [Fact]
        public void NavigatingOnAMismatchShowsHubAndPcWithTheDifferingLineMarked()
        {
            var type = System.Type.GetType("Torbenia.LineScan.LineView.Modules.CalibrationEditor.CalibrationEditorPageViewModel, Torbenia.LineScan.LineView.Modules.CalibrationEditor", true);
            // Activator matches a constructor by the argument types in this order.
            // GetUninitializedObject creates the AwsService without running its constructor, so
            // none of its fields are set.
            var vm = Activator.CreateInstance(type, new EventAggregator(), new HubClients(_plugin) { CalibrationMismatch = true }, FormatterServices.GetUninitializedObject(typeof(AwsService)));
            bool comparatorShown = false;
            // Replaces the tab-switching action with a flag, so the test can see that the
            // comparator was requested without any view.
            type.GetProperty("ActionSetTabControlToCalibrationComparator").SetValue(vm, (Action)(() => comparatorShown = true));

            ((INavigationAware)vm).OnNavigatedTo(null);

            // The null context only works while OnNavigatedTo does not read the context on this
            // path.
            Assert.True(comparatorShown);
            string hubText = (string)type.GetProperty("HubCalibrationText").GetValue(vm);
            string pcText = (string)type.GetProperty("PcCalibrationText").GetValue(vm);
            Assert.Contains("\"HLO\": 201", hubText);
            Assert.Contains("\"HLO\": 396", pcText);
            // Exactly one marked line per side, because only HLO differs; a second marker would
            // mean another field was reported as different.
            Assert.Single(Regex.Matches(hubText, " <-----"));
            Assert.Single(Regex.Matches(pcText, " <-----"));
        }
    }
}
