/*
 * Drives G3LSAlignment's tilt, rotation and pan checks, and G3LSProfileCompare, with synthetic
 * lines from Line. Each check gets peaks from FindPeaks over its scan range, DetermineState sets
 * its state, and CorrectiveActionText turns a state into an instruction. Compare loads a live and
 * a reference line into a camera's two plots and compares them.
 */
using System.Linq;
using OxyPlot;
using OxyPlot.Series;
using Torbenia.LineScan.LineView.Core;
using Xunit;

namespace LineView.Tests.Core
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, so these never overlap with other
    /// Core tests, which matters because G3LSProfileCompare is set up through a static Initialize.
    /// </summary>
    [Collection("Core")]
    public class AlignmentAndCompareTests
    {
        /// <summary>A 1500-pixel line at 40 with a 5-pixel peak (top = height) at each given pixel.</summary>
        private static int[] Line(params (int Pixel, int Height)[] peaks)
        {
            int[] line = Enumerable.Repeat(40, 1500).ToArray();
            foreach (var (pixel, height) in peaks)
            {
                // Each peak covers pixel-2 to pixel+2, so pixel must lie in 2..1497 or the writes
                // go out of bounds; peaks fewer than 5 apart overwrite each other, the later one
                // winning.
                line[pixel - 2] = line[pixel + 2] = 60;
                // For height 120 the shoulders are (60+120)/2 = 90, giving 40, 60, 90, 120, 90,
                // 60, 40 around the pixel.
                line[pixel - 1] = line[pixel + 1] = (60 + height) / 2;
                line[pixel] = height;
            }
            return line;
        }

        [Fact]
        public void TiltRotationAndPanGiveStatesAndInstructions()
        {
            var alignment = new G3LSAlignment();

            // Tilt expects its peak at 980 +-5: one at 990 is high; peaks 40 apart take the right one.
            var tilt = alignment.Cam1.Tilt;
            tilt.Peaks = G3LSAlignment.FindPeaks(tilt.ScanRange, Line((990, 120)));
            tilt.DetermineState();
            Assert.Equal(G3LSAlignment.Tilt.States.High, tilt.State);
            Assert.Equal("Turn Tilt Screw CLOCKWISE", tilt.CorrectiveActionText(tilt.State));
            tilt.Peaks = G3LSAlignment.FindPeaks(tilt.ScanRange, Line((940, 120), (980, 120)));
            tilt.DetermineState();
            Assert.True(tilt.IsOK);
            // Four peaks after that OK scan are no longer OK.
            tilt.Peaks = G3LSAlignment.FindPeaks(tilt.ScanRange, Line((900, 120), (940, 120), (980, 120), (1020, 120)));
            tilt.DetermineState();
            // The tuple checks both values in one assert: even right after an OK scan, four peaks
            // set IsOK to false and State to Unknown.
            Assert.Equal((false, G3LSAlignment.Tilt.States.Unknown), (tilt.IsOK, tilt.State));

            // Rotation: three peaks with the middle one in place; the brighter right rail means CW.
            var rotation = alignment.Cam1.Rotation;
            rotation.Peaks = G3LSAlignment.FindPeaks(rotation.ScanRange, Line((940, 80), (980, 120), (1020, 120)));
            rotation.DetermineState();
            Assert.Equal(G3LSAlignment.Rotation.States.CW, rotation.State);
            Assert.Equal("Rotate Camera COUNTERCLOCKWISE", rotation.CorrectiveActionText(rotation.State));
            // A fourth peak at 900 leaves a state the check cannot name, although the three peaks
            // from before are still there.
            rotation.Peaks = G3LSAlignment.FindPeaks(rotation.ScanRange, Line((900, 120), (940, 80), (980, 120), (1020, 120)));
            rotation.DetermineState();
            Assert.Equal(G3LSAlignment.Rotation.States.Unknown, rotation.State);

            // Pan: the three middle markers at 510/620/781 are OK; an extra one before them is outward
            // on the right wall (camera 1) and inward on the left wall (camera 2).
            foreach (var (camera, extra) in new[] { (alignment.Cam1, 0), (alignment.Cam2, 0), (alignment.Cam1, 490), (alignment.Cam2, 490) })
            {
                var pan = camera.Pan;
                // The extra peak at 490 ends at 492 and the one at 510 starts at 508, so the two
                // stay apart and give four markers.
                int[] line = extra == 0 ? Line((510, 120), (620, 120), (781, 120)) : Line((extra, 120), (510, 120), (620, 120), (781, 120));
                pan.FirstScanPeaks = G3LSAlignment.FindPeaks(pan.FirstScanRange, line);
                pan.SecondScanPeaks = G3LSAlignment.FindPeaks(pan.SecondScanRange, line);
                pan.ThirdScanPeaks = G3LSAlignment.FindPeaks(pan.ThirdScanRange, line);
                pan.Peaks = pan.FirstScanPeaks.Concat(pan.SecondScanPeaks).Concat(pan.ThirdScanPeaks).ToList();
                pan.DetermineState();
                Assert.Equal(extra == 0 ? G3LSAlignment.Pan.States.OK : camera == alignment.Cam1 ? G3LSAlignment.Pan.States.Outward : G3LSAlignment.Pan.States.Inward, pan.State);
            }
            // Cam1's Pan last ran in the third case (extra 490), so its state is Outward, whose
            // instruction is clockwise.
            Assert.Equal("Turn Pan Screw CLOCKWISE", alignment.Cam1.Pan.CorrectiveActionText(alignment.Cam1.Pan.State));
        }

        private static G3LSProfileCompare.Camera Compare(int[] live, int[] reference)
        {
            G3LSProfileCompare.Initialize(G3LSProfileCompare.LENS_ALIGNMENT_HEADER_STRING);
            var camera = new G3LSProfileCompare.Camera();
            // Select's index becomes each point's x, so pixel n of the line is the point (n,
            // value).
            camera.LinePeaksPlot.Points.AddRange(live.Select((y, x) => new DataPoint(x, y)));
            camera.ReferencePeaksPlot.Points.AddRange(reference.Select((y, x) => new DataPoint(x, y)));
            G3LSProfileCompare.Compare(camera);
            return camera;
        }

        [Fact]
        public void ProfileCompareMatchesALineWithItsReference()
        {
            int[] reference = Line((300, 120), (600, 120), (900, 120));

            // A first peak 6 higher than the reference (126 against 120) still passes, so that
            // much height difference is tolerated.
            Assert.Equal("PASS", Compare(Line((300, 126), (600, 120), (900, 120)), reference).ResultMessage());
            // Moving the second peak 10 pixels right fails, and peaks are counted from 1, left to
            // right.
            Assert.Equal("FAIL @ Peak 2", Compare(Line((300, 120), (610, 120), (900, 120)), reference).ResultMessage());
            Assert.Equal("FAIL @ Peak 3", Compare(Line((300, 120), (600, 120), (900, 90)), reference).ResultMessage());
        }

        [Fact]
        public void ProfileCompareFailsALineShorterThanItsReference()
        {
            // A camera that sends no line is a failed compare, not an exception.
            var camera = Compare(new int[0], Line((300, 120), (600, 120), (900, 120)));
            Assert.False(camera.TestPassed);
            Assert.Equal("No signal peaks.", camera.PeaksDebugMessage);
        }
    }
}
