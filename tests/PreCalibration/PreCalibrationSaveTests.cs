/*
 * Runs the pre-calibration page's save against a HubStandInProcess and checks what reaches the
 * hub. The constructor copies the shipped PreCalibration.ini into the CommonApplicationData folder
 * that the view model reads. It then starts the hub process with only manufacturing info and
 * initializes a plugin on it. The test builds the view model through reflection and fills each
 * camera's peaks and calibration-point pixels from the view model's own expected floor-marker
 * lists. It then awaits the private save and reads the result back through the plugin. Dispose
 * shuts the plugin down, ends the process and lets MovedAside restore the folder.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using G3LS_Plugin;
using Prism.Events;
using Torbenia.G3Ls;
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.Services;
using Xunit;

namespace LineView.Tests.PreCalibration
{
    /// <summary>
    /// The standard pre-calibration's save (CommandSavePreCalibration) against stubs/HubStandIn, with
    /// the PreCalibration.ini that the PreCalibration module ships, which the view model reads from
    /// CommonApplicationData/Northwind Sim (an existing folder is moved aside and put back). The frame
    /// capture needs WPF's dispatcher, so each camera's peaks are set to the ini's expected pixels, as
    /// a passing run leaves them.
    /// </summary>
    public class PreCalibrationSaveTests : IDisposable
    {
        private static readonly string Root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Northwind Sim");
        /// <summary>
        /// Field initializers run before the constructor body, so any existing folder is moved
        /// aside before the ini folder is created under it.
        /// </summary>
        private readonly MovedAside _root = new MovedAside(Root);
        private readonly HubStandInProcess _hub;
        private readonly Gen3LineScanPlugin _plugin;

        public PreCalibrationSaveTests()
        {
            var iniFolder = Directory.CreateDirectory(Path.Combine(Root, "G3LS", "Pre Calibration")).FullName;
            // File.Copy here does not overwrite; the target is new because the folder above it was
            // just moved aside.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PreCalibration.ini"), Path.Combine(iniFolder, "PreCalibration.ini"));
            var info = new ManufacturingInfo { SystemSerialNumber = "100000000001", HubSoftwareVersions = new HubSoftwareVersions { HubSoftwareVersion = "1.0.160" } };
            _hub = new HubStandInProcess(info);
            _plugin = _hub.Plugin();
            _plugin.Initialize(true);
        }

        public void Dispose()
        {
            _plugin.Shutdown();
            _hub.Dispose();
            _root.Dispose();
        }

        [Fact]
        public async Task SaveWritesTheIniStationAndTheFoundPeaksToTheHub()
        {
            var type = Type.GetType("Torbenia.LineScan.LineView.Modules.PreCalibration.PreCalibrationPageViewModel, Torbenia.LineScan.LineView.Modules.PreCalibration", true);
            // The AwsService is made with FormatterServices.GetUninitializedObject, so no
            // constructor runs and all of its fields keep their default values.
            var vm = Activator.CreateInstance(type, new EventAggregator(), new HubClients(_plugin), FormatterServices.GetUninitializedObject(typeof(AwsService)));
            // This runs before G3lsCal is read; the count assertion below ties each camera's
            // calibration points to the matching expected list.
            type.GetMethod("UpdateMarkerValues").Invoke(vm, null);
            var cal = (G3LSCalibration)type.GetField("G3lsCal").GetValue(vm);
            var cameras = new[] { cal.Cam1, cal.Cam2, cal.Cam3, cal.Cam4 };
            for (int c = 0; c < 4; c++)
            {
                // The lists are private and numbered per camera, so c + 1 maps the zero-based loop
                // index to names ExpectedCam1FloorMarkerList through ExpectedCam4FloorMarkerList.
                var expected = (List<int>)type.GetField($"ExpectedCam{c + 1}FloorMarkerList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(vm);
                Assert.Equal(expected.Count, cameras[c].CalPoints.Count);
                // Peaks are replaced with one Peak per expected pixel, each passing false as its
                // second argument, and point i's Pixel is then set to expected[i].
                cameras[c].Peaks = new ObservableCollection<G3LSCalibration.Peak>(expected.Select(p => new G3LSCalibration.Peak(p, false)));
                for (int i = 0; i < expected.Count; i++)
                {
                    cameras[c].CalPoints[i].Pixel = expected[i];
                }
            }

            // Invoke returns the private method's Task as object, so it is cast and awaited; the
            // assertions then run only after the save has finished.
            await (Task)type.GetMethod("SavePreCalibrationAsync", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, null);

            Assert.True((bool)type.GetProperty("HubSaveSuccess").GetValue(vm));
            var saved = _plugin.RetrievePreCalibrationData(new RetrievePreCalibrationDataRequest()).PreCalibrationData.CalibrationData;
            Assert.Equal(11300, saved.Plane1Settings.P1Height);
            Assert.Equal(4, saved.CameraSettings.TriggerThreshold);
            // Camera 1's curve must equal the ini's expected pixels in order, because each point's
            // Pixel was set from that list above.
            Assert.Equal(new uint[] { 157, 230, 301, 368, 465, 499, 539, 585, 643, 707, 784, 869, 960 }, saved.Camera1CalData.CameraCurve.Select(p => p.FPixel));
            Assert.Equal(cal.Cam4.CalPoints.Select(p => p.Angle), saved.Camera4CalData.CameraCurve.Select(p => p.FAngle));
            // The hub started with no camera board info, so four entries, one per camera, show
            // that the save also wrote the manufacturing info.
            Assert.Equal(4, _plugin.GetManufacturingInfo(new GetManufacturingInfoRequest()).ManufacturingInfo.CameraBoardInfo.Count);
        }
    }
}
