/*
 * Tests the calibration helpers of G3LSCalibration with inputs built inline and results asserted
 * directly. The first test writes a CalibrationData to an INI file and reads its keys back. The
 * middle tests compute camera positions and marker angles from booth dimensions, then interpolate
 * a predicted pixel between the calibration-curve points that bracket an angle. The last test
 * finds peaks on a synthetic scan line. Only the first test touches the file system, and it
 * deletes the file it wrote in a finally block.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Google.Protobuf.WellKnownTypes;
using IniParser;
using Prism.Events;
using Torbenia.G3Ls;
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.Events;
using Xunit;

namespace LineView.Tests.Core
{
    [Collection("Core")]
    public class CalibrationTests
    {
        [Fact]
        public void SaveCalToIniFileWritesTheCalibrationAndTellsTheService()
        {
            // Every settings group the writer is asserted on is filled. Only camera 2 gets curve
            // points, so the tests can check both a point count of 0 and of 2, and the
            // "pixel,angle" form of point_2.
            var cal = new CalibrationData
            {
                CameraSettings = new CameraSettings { VLO = 1200, HLO = 900, C1StartPixel = 110, C4StopPixel = 1090, BaselineOffset = 20, TriggerThreshold = 4 },
                Plane1Settings = new Plane1Settings { P1Width = 14700, P1Height = 11050, XOrigin = 7149, P1GimbalWallRecess = 250 },
                Plane3Settings = new Plane3Settings { P3Height = 700, P3Width = 3000, P3OffsetFromFloor = 5 },
                DistancesSettings = new DistancesSettings { P1P2Distance = 4000, P2P3Distance = 1200 },
                PuttingSettings = new PuttingSettings { RollP1MaxHeight = 500, RollP2MaxHeight = 510, RollMaxVelocity = 25.5 },
                TimeoutSettings = new TimeoutSettings { SamePlaneTimeoutMilliseconds = 200, FullShotTimeoutMilliseconds = 1000, CameraSyncInTicks = 325 },
                CalibrationDate = Timestamp.FromDateTime(new System.DateTime(2024, 5, 6, 7, 8, 9, System.DateTimeKind.Utc)),
                Camera1CalData = new CameraCalData(),
                Camera3CalData = new CameraCalData(),
                Camera4CalData = new CameraCalData(),
                Camera2CalData = new CameraCalData { NumCameraCurvePoints = 2, CameraCurve = { new CalCurvePoint { FPixel = 100, FAngle = 12.5 }, new CalCurvePoint { FPixel = 900, FAngle = 80.25 } } }
            };
            var events = new EventAggregator();
            int published = 0;
            // Counts publications of UpdateMissingPcCalFileEvent; the save is expected to raise it
            // exactly once.
            events.GetEvent<UpdateMissingPcCalFileEvent>().Subscribe(() => published++);

            // The save picks the path itself and returns it; only the file name is asserted, as a
            // fixed name.
            string path = G3LSCalibration.SaveCalToIniFile(cal, events);
            try
            {
                var parser = new FileIniDataParser();
                // Case-insensitive reading is needed because the assertions use sections spelled
                // in mixed case, such as "cameras", "Putting" and "Calibration Date".
                parser.Parser.Configuration.CaseInsensitive = true;
                var ini = parser.ReadFile(path);
                Assert.Equal("CAMERAS_G3LS.CAL", Path.GetFileName(path));
                Assert.Equal("1200", ini["cameras"]["VLO"]);
                Assert.Equal("900", ini["cameras"]["HLO"]);
                Assert.Equal("110", ini["cameras"]["C1 start pixel"]);
                Assert.Equal("1090", ini["cameras"]["C4 stop pixel"]);
                Assert.Equal("250", ini["plane1"]["recess_depth"]);
                Assert.Equal("5", ini["plane3"]["floor_offset"]);
                Assert.Equal("1200", ini["distances"]["p2-p3"]);
                Assert.Equal("25.5", ini["Putting"]["Roll_Max_Vel"]);
                Assert.Equal("325", ini["Timeouts"]["CameraSyncInTicks"]);
                // The timestamp is expected in round-trip UTC form, down to seconds, with a Z
                // suffix.
                Assert.Equal("2024-05-06T07:08:09Z", ini["Calibration Date"]["calibrationDateTime"]);
                Assert.Equal("0", ini["camera1"]["points"]);
                Assert.Equal("2", ini["camera2"]["points"]);
                Assert.Equal("900,80.25", ini["camera2"]["point_2"]);
                Assert.Equal(1, published);
            }
            finally
            {
                // Runs even when an assertion fails, so no calibration file is left behind.
                File.Delete(path);
            }
        }

        [Fact]
        public void CalculateValuesPlacesCamerasAndMarkerAngles()
        {
            // 100" x 50" booth, 2" recess, HLO 5", VLO 10": cameras at x = +-(5000 - 500 + 200) = 4700,
            // y = 5000 - 1000 = 4000 hundredths; angles are atan(dy/dx) of each marker.
            var cal = new G3LSCalibration();
            int walls = 0, floors = 0;
            var wallMarkers = new ObservableCollection<G3LSCalibration.WallMarker_Double> { new G3LSCalibration.WallMarker_Double("W1", 20), new G3LSCalibration.WallMarker_Double("W2", 0) };
            var floorMarkers = new ObservableCollection<G3LSCalibration.FloorMarker_Double> { new G3LSCalibration.FloorMarker_Double("F1", 30) };

            // walls and floors are set through ref. The assertions expect 1 and 3, although two
            // wall markers and one floor marker are passed, so they are not the list lengths.
            G3LSCalibration.CalculateValues_Double(100, 50, 2, 5, 10, wallMarkers, floorMarkers, ref cal, ref walls, ref floors);

            // Cam2 mirrors Cam1 across x = 0, and Cam4 shares Cam1's height of 4000.
            Assert.Equal(new[] { 4700, 4000, -4700, 4000 }, new[] { cal.Cam1.X, cal.Cam1.Y, cal.Cam2.X, cal.Cam4.Y });
            Assert.Equal(1, walls);
            Assert.Equal(3, floors);
            var expected = new[] { "11.6503", "27.4509", "40.3998", "66.9744" };
            // Marker angles come back as strings with four decimals. Cam1 and Cam2 get the same
            // list because the cameras sit symmetrically.
            Assert.Equal(expected, cal.Cam1.Markers.Select(m => m.Angle));
            Assert.Equal(expected, cal.Cam2.Markers.Select(m => m.Angle));
            Assert.Equal(new[] { 5000, 3000, 0, -3000 }, cal.Cam2.Markers.Select(m => m.X));
            // No Cam3 point gets a pixel from the calculation. Cam4's third point holds, as a
            // double, the same angle that appears as a string in the marker lists.
            Assert.All(cal.Cam3.CalPoints, p => Assert.Equal(0, p.Pixel));
            Assert.Equal(40.3998, cal.Cam4.CalPoints[2].Angle);
        }

        [Fact]
        public void FloorMarkerAngleAndPredictedPixelFollowTheCalCurve()
        {
            // Horizontal distance 50 - 5 + 2 - 30 = 17, height 50 - 10 = 40: atan(40/17) = 66.9745 degrees;
            // a marker past the camera (distance -13) gives 180 - 71.9958.
            Assert.Equal(66.9745, G3LSCalibration.CalculateFloorMarkerAngle(100, 50, 2, 5, 10, 30), 4);
            // The last argument of 4 compares to four decimal places.
            Assert.Equal(108.0042, G3LSCalibration.CalculateFloorMarkerAngle(100, 50, 2, 5, 10, 60), 4);

            var curve = new Google.Protobuf.Collections.RepeatedField<CalCurvePoint>
            {
                new CalCurvePoint { FPixel = 100, FAngle = 10 }, new CalCurvePoint { FPixel = 200, FAngle = 20 }, new CalCurvePoint { FPixel = 400, FAngle = 40 }
            };
            // The angle 30 lies between the curve's 20 and 40, so the bracket skips the 100-pixel
            // point. Item1 is the lower point and Item2 the upper.
            var bracket = G3LSCalibration.GetStartStopCalPointsFromAngle(curve, 30);
            Assert.Equal(200u, bracket.Item1.FPixel);
            Assert.Equal(400u, bracket.Item2.FPixel);
            // 200 + (400 - 200) / (40 - 20) * (30 - 20) = 300
            Assert.Equal(300, G3LSCalibration.FloorMarkerPeakPredictedPixel(30, bracket.Item1, bracket.Item2));
        }

        [Fact]
        public void FindAllPeaksFindsAPeakAndTheMiddleOfASaturatedRun()
        {
            // Background 20; a peak 40-60-80-60-40 centred on 50; pixels 80..83 saturated at 255.
            int[] line = Enumerable.Repeat(20, 100).ToArray();
            // A five-pixel peak rising above the background of 20 with its maximum at 50.
            line[48] = 40; line[49] = 60; line[50] = 80; line[51] = 60; line[52] = 40;
            for (int i = 80; i <= 83; i++)
            {
                line[i] = 255;
            }

            // The ordinary peak is reported at its apex. The four-pixel saturated run 80..83 is
            // reported at 82, so an even-length run resolves to the upper of its two middle
            // pixels.
            Assert.Equal(new[] { 50, 82 }, G3LSCalibration.FindAllPeaks(0, 0, line).Select(p => p.Pixel));
        }
    }
}
