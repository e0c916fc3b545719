/*
 * Decides, for each of four line-scan cameras, whether tilt, rotation and pan are within tolerance
 * by looking at where brightness peaks fall along one line of pixel intensities. The constructor
 * first loads thresholds from an INI file into shared static fields, writing the current values
 * back when the settings section is missing. It then builds four Camera objects whose Tilt,
 * Rotation and Pan checks copy those values and the wall each camera faces. FindPeaks turns a line
 * of intensities into a list of peaks inside a scan window, in ascending pixel order. The caller
 * fills each check's peak lists and then calls DetermineState, which sets State, IsOK and
 * DebugMessage; StateText and CorrectiveActionText turn a state into the text shown to the
 * operator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.IO;
using System.Text;
using IniParser;
using IniParser.Model;

namespace Torbenia.LineScan.LineView.Core
{
    /// <summary>
    /// The settings live in static fields, so every instance shares them. Each new instance
    /// re-reads the INI file and overwrites them for all instances, including the FindPeaks
    /// thresholds.
    /// </summary>
    public class G3LSAlignment
    {
        static int PLOT_RANGE = 1500;   //range of data to plot on image
        static int LINE_LENGTH = 2048;  //Line length to parse along with images
        static int PEAK_DETECTION_HALF_WIDTH = 8;     // peak detection: both sides of pixel with highest amplitude on peack should be lower by at least this value
        static int PEAK_DETECTION_MIN_AMPLITUDE = 10; //peak detection: the pixel with highest amplitude need to be brighter than the average above at least this number
        /// <summary>
        /// Tilt settings are the large and small expected gaps between two peaks, the pixel the
        /// reference peak should land on, the allowed pixel error, and the scan window. The window
        /// is a "start,end" string that ScanRange parses, so "890,1050" gives Start 890 and End
        /// 1050.
        /// </summary>
        static int TILT_LARGE_DELTA = 40;
        static int TILT_SMALL_DELTA = 20;
        static int TILT_EXPECTED_PIXEL = 980;
        static int TILT_PIXEL_TOLERANCE = 5;
        static string TILT_SCAN_RANGE = "890,1050";
        /// <summary>
        /// Rotation uses the same kind of gaps, target pixel and window as tilt. It adds an
        /// amplitude tolerance for comparing the two outer peaks when three peaks are found.
        /// </summary>
        static int ROTATION_LARGE_DELTA = 40;
        static int ROTATION_SMALL_DELTA = 20;
        static int ROTATION_EXPECTED_PIXEL = 980;
        static int ROTATION_PIXEL_TOLERANCE = 5;
        static string ROTATION_SCAN_RANGE = "890,1050";
        static int ROTATION_AMPLITUDE_TOLERANCE = 10;
        /// <summary>
        /// Pan looks for three markers, each with its own window and expected pixel. The defaults
        /// place them in increasing order (510, 620, 781). The index-based marker matching in
        /// Pan.DetermineState assumes that order.
        /// </summary>
        static int PAN_LARGE_DELTA = 30;
        static int PAN_SMALL_DELTA = 15;
        static string PAN_FIRST_SCAN_RANGE = "480,540";
        static int PAN_FIRST_EXPECTED_PIXEL = 510;
        static string PAN_SECOND_SCAN_RANGE = "580,660";
        static int PAN_SECOND_EXPECTED_PIXEL = 620;
        static string PAN_THIRD_SCAN_RANGE = "720,840";
        static int PAN_THIRD_EXPECTED_PIXEL = 781;
        static int PAN_PIXEL_TOLERANCE = 5;
        static int PAN_AMPLITUDE_TOLERANCE = 10;

        /// <summary>
        /// Camera sizes each LineData array from this value. It reflects the INI only after
        /// ReadIniParameters has run, which the G3LSAlignment constructor does before creating any
        /// camera.
        /// </summary>
        public static int PlotRange
        {
            get { return PLOT_RANGE; }
        }

        /// <summary>
        /// There is one Camera per position. Cam1 and Cam3 are set up as facing the right wall and
        /// Cam2 and Cam4 the left, which mirrors the pan directions.
        /// </summary>
        public Camera Cam1;
        public Camera Cam2;
        public Camera Cam3;
        public Camera Cam4;

        /// <summary>
        /// The INI read comes first because the Camera constructor and every check constructor
        /// below copy the static values when they are created. Objects built before the read would
        /// keep the hard-coded defaults.
        /// </summary>
        public G3LSAlignment()
        {
            //try reding thresholds from INI
            ReadIniParameters();

            // Each new Camera allocates LineData with the PlotRange value that is current at this
            // point.
            Cam1 = new Camera();
            Cam2 = new Camera();
            Cam3 = new Camera();
            Cam4 = new Camera();

            // Each check parses its scan range string here. A range from the INI that is not two
            // comma-separated integers makes this constructor throw.
            Cam1.Tilt = new Tilt(TILT_LARGE_DELTA, TILT_SMALL_DELTA, TILT_EXPECTED_PIXEL, TILT_PIXEL_TOLERANCE, TILT_SCAN_RANGE, CameraWalls.Right);
            Cam2.Tilt = new Tilt(TILT_LARGE_DELTA, TILT_SMALL_DELTA, TILT_EXPECTED_PIXEL, TILT_PIXEL_TOLERANCE, TILT_SCAN_RANGE, CameraWalls.Left);
            Cam3.Tilt = new Tilt(TILT_LARGE_DELTA, TILT_SMALL_DELTA, TILT_EXPECTED_PIXEL, TILT_PIXEL_TOLERANCE, TILT_SCAN_RANGE, CameraWalls.Right);
            Cam4.Tilt = new Tilt(TILT_LARGE_DELTA, TILT_SMALL_DELTA, TILT_EXPECTED_PIXEL, TILT_PIXEL_TOLERANCE, TILT_SCAN_RANGE, CameraWalls.Left);

            Cam1.Rotation = new Rotation(ROTATION_LARGE_DELTA, ROTATION_SMALL_DELTA, ROTATION_EXPECTED_PIXEL, ROTATION_PIXEL_TOLERANCE, ROTATION_AMPLITUDE_TOLERANCE, ROTATION_SCAN_RANGE, CameraWalls.Right);
            Cam2.Rotation = new Rotation(ROTATION_LARGE_DELTA, ROTATION_SMALL_DELTA, ROTATION_EXPECTED_PIXEL, ROTATION_PIXEL_TOLERANCE, ROTATION_AMPLITUDE_TOLERANCE, ROTATION_SCAN_RANGE, CameraWalls.Left);
            Cam3.Rotation = new Rotation(ROTATION_LARGE_DELTA, ROTATION_SMALL_DELTA, ROTATION_EXPECTED_PIXEL, ROTATION_PIXEL_TOLERANCE, ROTATION_AMPLITUDE_TOLERANCE, ROTATION_SCAN_RANGE, CameraWalls.Right);
            Cam4.Rotation = new Rotation(ROTATION_LARGE_DELTA, ROTATION_SMALL_DELTA, ROTATION_EXPECTED_PIXEL, ROTATION_PIXEL_TOLERANCE, ROTATION_AMPLITUDE_TOLERANCE, ROTATION_SCAN_RANGE, CameraWalls.Left);

            // Pan receives all three windows and expected pixels and derives one overall window
            // from them. The constructor creates its four peak lists, so they start empty.
            Cam1.Pan = new Pan(PAN_LARGE_DELTA, PAN_SMALL_DELTA, PAN_FIRST_EXPECTED_PIXEL, PAN_SECOND_EXPECTED_PIXEL, PAN_THIRD_EXPECTED_PIXEL, PAN_PIXEL_TOLERANCE, PAN_AMPLITUDE_TOLERANCE, PAN_FIRST_SCAN_RANGE, PAN_SECOND_SCAN_RANGE, PAN_THIRD_SCAN_RANGE, CameraWalls.Right);
            Cam2.Pan = new Pan(PAN_LARGE_DELTA, PAN_SMALL_DELTA, PAN_FIRST_EXPECTED_PIXEL, PAN_SECOND_EXPECTED_PIXEL, PAN_THIRD_EXPECTED_PIXEL, PAN_PIXEL_TOLERANCE, PAN_AMPLITUDE_TOLERANCE, PAN_FIRST_SCAN_RANGE, PAN_SECOND_SCAN_RANGE, PAN_THIRD_SCAN_RANGE, CameraWalls.Left);
            Cam3.Pan = new Pan(PAN_LARGE_DELTA, PAN_SMALL_DELTA, PAN_FIRST_EXPECTED_PIXEL, PAN_SECOND_EXPECTED_PIXEL, PAN_THIRD_EXPECTED_PIXEL, PAN_PIXEL_TOLERANCE, PAN_AMPLITUDE_TOLERANCE, PAN_FIRST_SCAN_RANGE, PAN_SECOND_SCAN_RANGE, PAN_THIRD_SCAN_RANGE, CameraWalls.Right);
            Cam4.Pan = new Pan(PAN_LARGE_DELTA, PAN_SMALL_DELTA, PAN_FIRST_EXPECTED_PIXEL, PAN_SECOND_EXPECTED_PIXEL, PAN_THIRD_EXPECTED_PIXEL, PAN_PIXEL_TOLERANCE, PAN_AMPLITUDE_TOLERANCE, PAN_FIRST_SCAN_RANGE, PAN_SECOND_SCAN_RANGE, PAN_THIRD_SCAN_RANGE, CameraWalls.Left);
        }
        
        /// <summary>
        /// Loads every threshold from the "Camera_Align_Mode" section of LineView.ini, creating the
        /// folder and the section from the current values when they are absent, and then writes the
        /// data back. Failures are reported with a message box and a log entry instead of being
        /// thrown. An exception partway through the key reads leaves the statics read so far
        /// updated and the rest unchanged.
        /// </summary>
        private void ReadIniParameters()
        {
            // The settings folder sits under the machine-wide common application data folder. It
            // is created when missing so that the later WriteFile has a place to create the file.
            string filePath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "EltaZa\\G3LS");
            if (!System.IO.Directory.Exists(filePath))
            {
                System.IO.Directory.CreateDirectory(filePath);
            }

            //INI file to read values for LED setting/exposure and setting values
            string fileName = System.IO.Path.Combine(filePath, "LineView.ini");

            FileIniDataParser myIniParserManager = new FileIniDataParser();
            // Section and key names are matched without regard to case, so a hand-edited file with
            // different casing still reads.
            myIniParserManager.Parser.Configuration.CaseInsensitive = true;
            myIniParserManager.Parser.Configuration.AssigmentSpacer = ""; //forcing this to nothing, to avoid writing spaces as default

            // Parsing starts from empty data, so a missing file takes the same path as a file
            // without the section. The section is built from the current values and the file is
            // then created by the write at the end.
            IniData iniParsedData = new IniData();
            if (System.IO.File.Exists(fileName))
            {
                //there is a file but it may or may not have contents or have the right header
                try
                {
                    iniParsedData = myIniParserManager.ReadFile(fileName);
                }
                catch (Exception ex)
                {
                    //file is corrupt - can't do much about it 
                    Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.LIFETIME, "G3LSAlingment -> Error parsing INI file: " + ex.Message);
                    // MessageBox.Show is modal, so construction waits until the user dismisses the
                    // parse error.
                    MessageBox.Show("Error parsing settings file: \n\n" + ex.Message + "\n\n" +
                        "Contact BriteTix for more information.",
                        "CAMERA ALIGNMENT", MessageBoxButton.OK, MessageBoxImage.Error);
                    // On a parse error the method returns before any section is built or anything
                    // is written. The statics keep their current values and the unreadable file is
                    // left untouched.
                    return;
                }
            }


            // Reached both when no file existed and when the file parsed but has no such section.
            if (!iniParsedData.Sections.ContainsSection("Camera_Align_Mode"))
            {
                Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.LIFETIME, "G3LSAlignment -> No INI header found \"Camera_Align_Mode\": will attempt creating header.");
                //there isn't this header or failed to read file - create it and save to make sure it's in the file
                //NOTES: tempting to base this headher creation on the default parameters but we don't want to mix phyisical vs logical locations
                //       program is supposed to work based on INI values (or at least it is bad design if it doesn't)
                //       as opposed to other G3LS which we have cascade of defaults store in hardocde or assembly config

                try
                {
                    // Writes the current static values. On the first construction these are the
                    // hard-coded defaults; on later constructions they are whatever the previous
                    // read left.
                    iniParsedData["Camera_Align_Mode"]["LINE_LENGTH"] = LINE_LENGTH.ToString();
                    iniParsedData["Camera_Align_Mode"]["PLOT_RANGE"] = PLOT_RANGE.ToString();

                    iniParsedData["Camera_Align_Mode"]["PEAK_DETECTION_HALF_WIDTH"] = PEAK_DETECTION_HALF_WIDTH.ToString();
                    iniParsedData["Camera_Align_Mode"]["PEAK_DETECTION_MIN_AMPLITUDE"] = PEAK_DETECTION_MIN_AMPLITUDE.ToString();

                    iniParsedData["Camera_Align_Mode"]["TILT_LARGE_DELTA"] = TILT_LARGE_DELTA.ToString();
                    iniParsedData["Camera_Align_Mode"]["TILT_SMALL_DELTA"] = TILT_SMALL_DELTA.ToString();
                    iniParsedData["Camera_Align_Mode"]["TILT_EXPECTED_PIXEL"] = TILT_EXPECTED_PIXEL.ToString();
                    iniParsedData["Camera_Align_Mode"]["TILT_PIXEL_TOLERANCE"] = TILT_PIXEL_TOLERANCE.ToString();
                    iniParsedData["Camera_Align_Mode"]["TILT_SCAN_RANGE"] = TILT_SCAN_RANGE;
                    

                    iniParsedData["Camera_Align_Mode"]["ROTATION_LARGE_DELTA"] = ROTATION_LARGE_DELTA.ToString();
                    iniParsedData["Camera_Align_Mode"]["ROTATION_SMALL_DELTA"] = ROTATION_SMALL_DELTA.ToString();
                    iniParsedData["Camera_Align_Mode"]["ROTATION_EXPECTED_PIXEL"] = ROTATION_EXPECTED_PIXEL.ToString();
                    iniParsedData["Camera_Align_Mode"]["ROTATION_PIXEL_TOLERANCE"] = ROTATION_PIXEL_TOLERANCE.ToString();
                    iniParsedData["Camera_Align_Mode"]["ROTATION_AMPLITUDE_TOLERANCE"] = ROTATION_AMPLITUDE_TOLERANCE.ToString();
                    iniParsedData["Camera_Align_Mode"]["ROTATION_SCAN_RANGE"] = ROTATION_SCAN_RANGE;
                    

                    iniParsedData["Camera_Align_Mode"]["PAN_LARGE_DELTA"] = PAN_LARGE_DELTA.ToString();
                    iniParsedData["Camera_Align_Mode"]["PAN_SMALL_DELTA"] = PAN_SMALL_DELTA.ToString();
                    iniParsedData["Camera_Align_Mode"]["PAN_PIXEL_TOLERANCE"] = PAN_PIXEL_TOLERANCE.ToString();
                    iniParsedData["Camera_Align_Mode"]["PAN_AMPLITUDE_TOLERANCE"] = PAN_AMPLITUDE_TOLERANCE.ToString();

                    iniParsedData["Camera_Align_Mode"]["PAN_FIRST_EXPECTED_PIXEL"] = PAN_FIRST_EXPECTED_PIXEL.ToString();
                    iniParsedData["Camera_Align_Mode"]["PAN_FIRST_SCAN_RANGE"] = PAN_FIRST_SCAN_RANGE;
                    iniParsedData["Camera_Align_Mode"]["PAN_SECOND_EXPECTED_PIXEL"] = PAN_SECOND_EXPECTED_PIXEL.ToString();
                    iniParsedData["Camera_Align_Mode"]["PAN_SECOND_SCAN_RANGE"] = PAN_SECOND_SCAN_RANGE;
                    iniParsedData["Camera_Align_Mode"]["PAN_THIRD_EXPECTED_PIXEL"] = PAN_THIRD_EXPECTED_PIXEL.ToString();
                    iniParsedData["Camera_Align_Mode"]["PAN_THIRD_SCAN_RANGE"] = PAN_THIRD_SCAN_RANGE;
                }
                catch
                {
                    //for some reason we can't create the head so we'll have to use defaults and risk bad measurements
                    Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.LIFETIME, "G3LSAlignment -> Error crating INI header \"Camera_Align_Mode\": showing waring");

                    // Even after this warning the reading block below still runs, and its own
                    // catch handles any failure there.
                    MessageBox.Show("Settings file present but header is missing.\nError creating default header.\n\n" +
                    "If you proceed, alignment results may be incorrect.\n\n" +
                    "Contact BriteTix for more information.",
                    "CAMERA ALIGNMENT", MessageBoxButton.OK, MessageBoxImage.Information);

                }
            }
            
            //when we can, we reload the output file in case we created it for the first time
            try
            {
                Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.LIFETIME, "G3LSAlignment -> found INI header \"Camera_Align_Mode\".");

                // Every numeric key goes through ParseInt, so a missing key keeps the current
                // value. A present key with non-numeric text throws, which skips the rest of this
                // block, including the write.
                LINE_LENGTH = ParseInt(iniParsedData["Camera_Align_Mode"]["LINE_LENGTH"], LINE_LENGTH);
                PLOT_RANGE = ParseInt(iniParsedData["Camera_Align_Mode"]["PLOT_RANGE"], PLOT_RANGE);
                PEAK_DETECTION_HALF_WIDTH = ParseInt(iniParsedData["Camera_Align_Mode"]["PEAK_DETECTION_HALF_WIDTH"], PEAK_DETECTION_HALF_WIDTH);
                PEAK_DETECTION_MIN_AMPLITUDE = ParseInt(iniParsedData["Camera_Align_Mode"]["PEAK_DETECTION_MIN_AMPLITUDE"], PEAK_DETECTION_MIN_AMPLITUDE);
                TILT_LARGE_DELTA = ParseInt(iniParsedData["Camera_Align_Mode"]["TILT_LARGE_DELTA"], TILT_LARGE_DELTA);
                TILT_SMALL_DELTA = ParseInt(iniParsedData["Camera_Align_Mode"]["TILT_SMALL_DELTA"], TILT_SMALL_DELTA);
                TILT_EXPECTED_PIXEL = ParseInt(iniParsedData["Camera_Align_Mode"]["TILT_EXPECTED_PIXEL"], TILT_EXPECTED_PIXEL);
                TILT_PIXEL_TOLERANCE = ParseInt(iniParsedData["Camera_Align_Mode"]["TILT_PIXEL_TOLERANCE"], TILT_PIXEL_TOLERANCE);
                // Range strings keep their current default when the key is missing.
                TILT_SCAN_RANGE = iniParsedData["Camera_Align_Mode"]["TILT_SCAN_RANGE"] ?? TILT_SCAN_RANGE;
                ROTATION_LARGE_DELTA = ParseInt(iniParsedData["Camera_Align_Mode"]["ROTATION_LARGE_DELTA"], ROTATION_LARGE_DELTA);
                ROTATION_SMALL_DELTA = ParseInt(iniParsedData["Camera_Align_Mode"]["ROTATION_SMALL_DELTA"], ROTATION_SMALL_DELTA);
                ROTATION_EXPECTED_PIXEL = ParseInt(iniParsedData["Camera_Align_Mode"]["ROTATION_EXPECTED_PIXEL"], ROTATION_EXPECTED_PIXEL);
                ROTATION_PIXEL_TOLERANCE = ParseInt(iniParsedData["Camera_Align_Mode"]["ROTATION_PIXEL_TOLERANCE"], ROTATION_PIXEL_TOLERANCE);
                ROTATION_AMPLITUDE_TOLERANCE = ParseInt(iniParsedData["Camera_Align_Mode"]["ROTATION_AMPLITUDE_TOLERANCE"], ROTATION_AMPLITUDE_TOLERANCE);
                ROTATION_SCAN_RANGE = iniParsedData["Camera_Align_Mode"]["ROTATION_SCAN_RANGE"] ?? ROTATION_SCAN_RANGE;
                PAN_LARGE_DELTA = ParseInt(iniParsedData["Camera_Align_Mode"]["PAN_LARGE_DELTA"], PAN_LARGE_DELTA);
                PAN_SMALL_DELTA = ParseInt(iniParsedData["Camera_Align_Mode"]["PAN_SMALL_DELTA"], PAN_SMALL_DELTA);
                PAN_PIXEL_TOLERANCE = ParseInt(iniParsedData["Camera_Align_Mode"]["PAN_PIXEL_TOLERANCE"], PAN_PIXEL_TOLERANCE);
                PAN_AMPLITUDE_TOLERANCE = ParseInt(iniParsedData["Camera_Align_Mode"]["PAN_AMPLITUDE_TOLERANCE"], PAN_AMPLITUDE_TOLERANCE);
                PAN_FIRST_EXPECTED_PIXEL = ParseInt(iniParsedData["Camera_Align_Mode"]["PAN_FIRST_EXPECTED_PIXEL"], PAN_FIRST_EXPECTED_PIXEL);
                PAN_FIRST_SCAN_RANGE = iniParsedData["Camera_Align_Mode"]["PAN_FIRST_SCAN_RANGE"] ?? PAN_FIRST_SCAN_RANGE;
                PAN_SECOND_EXPECTED_PIXEL = ParseInt(iniParsedData["Camera_Align_Mode"]["PAN_SECOND_EXPECTED_PIXEL"], PAN_SECOND_EXPECTED_PIXEL);
                PAN_SECOND_SCAN_RANGE = iniParsedData["Camera_Align_Mode"]["PAN_SECOND_SCAN_RANGE"] ?? PAN_SECOND_SCAN_RANGE;
                PAN_THIRD_EXPECTED_PIXEL = ParseInt(iniParsedData["Camera_Align_Mode"]["PAN_THIRD_EXPECTED_PIXEL"], PAN_THIRD_EXPECTED_PIXEL);
                // After the last key, the whole data set is written back as ASCII without spaces
                // around '='. This creates the file on the first run and rewrites it on every
                // later construction.
                PAN_THIRD_SCAN_RANGE = iniParsedData["Camera_Align_Mode"]["PAN_THIRD_SCAN_RANGE"] ?? PAN_THIRD_SCAN_RANGE;

                //save to file if we have to
                myIniParserManager.WriteFile(fileName, iniParsedData, Encoding.ASCII);

            }
            catch {

                // A failure here, from a non-numeric value or from the write, is only reported.
                // Construction continues with whatever values had been set by then.
                MessageBox.Show("File and header are present but failed to read or write to file.\n\n" +
                    "If you proceed, alignment results may be incorrect.\n\n" +
                    "Contact BriteTix for more information.",
                    "CAMERA ALIGNMENT", MessageBoxButton.OK, MessageBoxImage.Information);

                Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.LIFETIME, "G3LSAlignment -> failed to read or write to INI");
            }
        

        }

        /// <summary>
        /// Returns the default only when the key is absent (null). Any text that is present goes
        /// through int.Parse, so a value such as "abc" throws, and the caller's catch handles it.
        /// </summary>
        private static int ParseInt(string iniParsedData, int defaultIntValue)
        {
            int outputVar = 0;
            if (iniParsedData == null)
            {
                outputVar = defaultIntValue;
            }
            else
            {
                outputVar = int.Parse(iniParsedData);
            }
            return outputVar;
        }


        /// <summary>
        /// Pixel window used by FindPeaks. FindPeaks may overwrite End when it is 0 or past the end
        /// of the line, and that change stays on this object.
        /// </summary>
        public class ScanRange
        {
            public int Start { get; set; }
            public int End { get; set; }

            public ScanRange(int Start, int End)
            {
                this.Start = Start;
                this.End = End;
            }

            /// <summary>
            /// Expects "start,end" with two integers; "480,540" gives Start 480 and End 540. Parts
            /// after a second comma are ignored. A string without a comma, or with non-numeric
            /// parts, throws.
            /// </summary>
            public ScanRange(string Range)
            {
                string[] split = Range.Split(',');
                Start = int.Parse(split[0]);
                End = int.Parse(split[1]);

            }
        }

        /// <summary>
        /// One detected peak: its pixel index in the line and the intensity at that pixel.
        /// </summary>
        public class Peak
        {
            public int Pixel;
            public int Amplitude;

            public Peak(int NewPixelValue, int NewAmplitudeValue)
            {
                Pixel = NewPixelValue;
                Amplitude = NewAmplitudeValue;
            }

        }

        /// <summary>
        /// Tilt check for one camera. Peaks holds the peaks found in the tilt window, and
        /// DetermineState grades the reference peak's distance from the expected pixel as OK, High
        /// or Low, or gives Unknown or Error when the peak pattern cannot be read.
        /// </summary>
        public class Tilt
        {
            public enum States
            {
                Unknown,
                High,
                Low,
                OK,
                Error
            }

            /// <summary>
            /// Expected in ascending pixel order, as FindPeaks returns them. DetermineState picks
            /// peaks by index and measures the gap as Peaks[1] minus Peaks[0].
            /// </summary>
            public List<Peak> Peaks = new List<Peak>();

            /// <summary>
            /// Starts as Unknown and changes only inside DetermineState, which also sets IsOK.
            /// </summary>
            private States _state = States.Unknown;
            public States State
            {
                get { return _state; }
            }

            /// <summary>
            /// Set once by the constructor; the tilt state logic does not read it.
            /// </summary>
            public CameraWalls CameraWall { get; }

            /// <summary>
            /// The public setter allows the window to be replaced after construction, and FindPeaks
            /// may change its End.
            /// </summary>
            public ScanRange ScanRange { get; set; }

            public int PeaksNumber
            {
                get { return Peaks.Count; }
            }

            private int LargeDelta { get; }
            private int SmallDelta { get; }
            private int ExpectedPixelValue { get; }
            private int Tolerance { get; }
            
            private bool _isOK = false;
            public bool IsOK
            {
                get { return _isOK; }
            }

      

            /// <summary>
            /// Error, and any value without its own case, both show "ERROR".
            /// </summary>
            public string StateText(States CurrentState)
            {
                string var = string.Empty;
                switch (CurrentState)
                {
                    case States.High:
                        var = "HIGH";
                        break;
                    case States.Low:
                        var = "LOW";
                        break;
                    case States.OK:
                        var = "OK";
                        break;
                    case States.Unknown:
                        var = "UNKNOWN";
                        break;
                    default:
                        var = "ERROR";
                        break;

                }

                return var;
            }

            /// <summary>
            /// A reference peak right of the expected pixel (High) is corrected clockwise and one
            /// to the left (Low) counterclockwise. Unknown and Error ask for the mat to be
            /// repositioned, and OK needs no action.
            /// </summary>
            public string CorrectiveActionText(States CurrentState)
            {
                string outputVar = string.Empty;
                switch (CurrentState)
                {
                    case States.High:
                        outputVar = "Turn Tilt Screw CLOCKWISE";
                        break;
                    case States.Low:
                        outputVar = "Turn Tilt Screw COUNTERCLOCKWISE";
                        break;
                    case States.OK:
                        outputVar = string.Empty;
                        break;
                    case States.Unknown:
                        outputVar = "Position mat correctly";
                        break;
                    case States.Error:
                        outputVar = "Position mat correctly";
                        break;
                    default:
                        outputVar = "?";
                        break;

                }

                return outputVar;
            }

            public string DebugMessage { get; set; }
            
            /// <summary>
            /// Copies the thresholds and parses the scan window. The peak list starts empty and is
            /// filled by the caller.
            /// </summary>
            public Tilt(int NewLargeDelta, int NewSmallDelta, int NewExpectedTilt, int NewTolerance, string NewScanRange, CameraWalls NewCameraLocation)
            {
                LargeDelta = NewLargeDelta;
                SmallDelta = NewSmallDelta;
                ExpectedPixelValue = NewExpectedTilt;
                Tolerance = NewTolerance;
                ScanRange = new ScanRange(NewScanRange);
                CameraWall = NewCameraLocation;
            }

            /// <summary>
            /// More than three peaks gives Unknown and IsOK false.
            /// </summary>
            public void DetermineState()
            {
                // Cleared first so that a message from an earlier call does not survive. Paths
                // that set no message leave it empty.
                DebugMessage = "";

                if (PeaksNumber == 0)
                {
                    _isOK = false;
                    _state = States.Error; // error - could not find any peak in the tilt range
                    DebugMessage = "No tilt peaks found";

                }
                else if (PeaksNumber == 1)
                {
                    // With one peak, that peak is the reference. With expected pixel 980 and
                    // tolerance 5, a peak at 984 is OK, one at 990 is High (10 pixels right) and
                    // one at 970 is Low.
                    _isOK = Math.Abs((Peaks[0].Pixel - ExpectedPixelValue)) <= Tolerance;
                    if (_isOK)
                    {
                        _state = States.OK;
                    }
                    else
                    {
                        _state = Peaks[0].Pixel > ExpectedPixelValue ? States.High : States.Low;
                        DebugMessage = String.Format("1 peak found @{0} - expected @{1}", Peaks[0].Pixel, ExpectedPixelValue);
                    }
                }
                else if (PeaksNumber == 2)
                {
                    //which peak matches expected position?
                    Peak MainPeak;

                    // With two peaks, the gap decides which peak is the reference. With the
                    // defaults, peaks at 975 and 996 are 21 apart, within 5 of the small delta 20,
                    // so the left peak 975 is used and reads OK. Peaks at 950 and 992 are 42
                    // apart, matching the large delta 40, so the right peak 992 is used and reads
                    // High. The small gap is tested first, so it wins when both match.
                    if (Math.Abs((Peaks[1].Pixel - Peaks[0].Pixel) - (SmallDelta)) <= Tolerance)
                    {
                        //small delta - set small peak as tilt reference
                        MainPeak = Peaks[0];
                    }
                    else if (Math.Abs((Peaks[1].Pixel - Peaks[0].Pixel) - (LargeDelta)) <= Tolerance)
                    {
                        //large delta - set large peak as tilt reference
                        MainPeak = Peaks[1];
                    }
                    else
                    {
                        _isOK = false;
                        _state = States.Unknown; // had multiple peaks but the positions don't match configurations - some other uknown reflection on the corners of the mat
                        DebugMessage = "2 peaks out of small/large deltas";
                        return;
                    }

                    // Applies the same tolerance rule as the single-peak case to the chosen
                    // reference. The sign of the difference gives High or Low.
                    _isOK = Math.Abs((MainPeak.Pixel - ExpectedPixelValue)) <= Tolerance;
                    if (_isOK)
                    {
                        _state = States.OK;
                    }
                    else
                    {
                        _state = MainPeak.Pixel > ExpectedPixelValue ? States.High : States.Low;
                    }
                }
                else if (PeaksNumber == 3) //top reference corner lines
                {
                    // With three peaks, the middle one is the reference and the outer two are
                    // ignored.
                    _isOK = Math.Abs((Peaks[1].Pixel - ExpectedPixelValue)) <= Tolerance;
                    if (_isOK)
                    {
                        _state = States.OK;
                    }
                    else
                    {
                        _state = Peaks[1].Pixel > ExpectedPixelValue ? States.High : States.Low;
                    }
                }
                else
                {
                    // Four or more peaks are not interpreted.
                    _isOK = false;
                    _state = States.Unknown;
                    DebugMessage = String.Format("{0} tilt peaks found", PeaksNumber);
                }
            }
        }

        /// <summary>
        /// Rotation check for one camera. A full OK needs three peaks whose outer brightness
        /// matches. One peak on target is only Acceptable, and two peaks with the main one on
        /// target give a direction to correct.
        /// </summary>
        public class Rotation
        {
            public enum States
            {
                Unknown,
                CW,
                CCW,
                OK,
                Acceptable,
                Error
            }

            /// <summary>
            /// Ascending order is assumed here too. The two-peak case uses the gap Peaks[1] minus
            /// Peaks[0], and the three-peak case treats Peaks[1] as the middle peak.
            /// </summary>
            public List<Peak> Peaks = new List<Peak>();

            private States _state = States.Unknown;
            public States State
            {
                get { return _state; }
            }

            public CameraWalls CameraWall { get; }
            public ScanRange ScanRange { get; set; }
            public int PeaksNumber
            {
                get { return Peaks.Count; }
            }
            private int LargeDelta { get; }
            private int SmallDelta { get; }
            private int ExpectedPixelValue { get; }
            private int PixelTolerance { get; }
            /// <summary>
            /// Largest allowed brightness difference between the left and right outer peaks in the
            /// three-peak case.
            /// </summary>
            private int AmplitudTolerance { get; }

            private bool _isOK = false;
            public bool IsOK
            {
                get { return _isOK; }
            }


            /// <summary>
            /// Error, and any value without its own case, both show "ERROR".
            /// </summary>
            public string StateText(States CurrentState)
            {
                string var = string.Empty;
                switch (CurrentState)
                {
                    case States.CCW:
                        var = "CCW";
                        break;
                    case States.CW:
                        var = "CW";
                        break;
                    case States.OK:
                        var = "OK";
                        break;
                    case States.Acceptable:
                        var = "ACCEPTABLE";
                        break;
                    case States.Unknown:
                        var = "UNKNOWN";
                        break;
                    default:
                        var = "ERROR";
                        break;

                }

                return var;
            }

            /// <summary>
            /// CCW is corrected by rotating clockwise and CW by rotating counterclockwise. OK and
            /// Acceptable need no action, and Error asks for the tilt to be checked first.
            /// </summary>
            public string CorrectiveActionText(States CurrentState)
            {
                string outputVar = string.Empty;
                switch (CurrentState)
                {
                    case States.CCW:
                        outputVar = "Rotate Camera CLOCKWISE";
                        break;
                    case States.CW:
                        outputVar = "Rotate Camera COUNTERCLOCKWISE";
                        break;
                    case States.OK:
                        outputVar = string.Empty;
                        break;
                    case States.Acceptable:
                        outputVar = string.Empty;
                        break;
                    case States.Unknown:
                        outputVar = "Position mat correctly";
                        break;
                    case States.Error:
                        outputVar = "Review Tilt and position mat correctly";
                        break;
                    default:
                        outputVar = "?";
                        break;

                }

                return outputVar;
            }

            public string DebugMessage { get; set; }

            /// <summary>
            /// Copies the thresholds and parses the scan window. The peak list starts empty and is
            /// filled by the caller.
            /// </summary>
            public Rotation(int NewLargeDelta, int NewSmallDelta, int NewExpectedRotation, int NewPixelTolerance, int NewAmplitudeTolerance, string NewScanRange, CameraWalls NewCameraLocation)
            {
                LargeDelta = NewLargeDelta;
                SmallDelta = NewSmallDelta;
                ExpectedPixelValue = NewExpectedRotation;
                PixelTolerance = NewPixelTolerance;
                AmplitudTolerance = NewAmplitudeTolerance;
                ScanRange = new ScanRange(NewScanRange);
                CameraWall = NewCameraLocation;
            }

            /// <summary>
            /// More than three rotation peaks gives Unknown and IsOK false.
            /// </summary>
            public void DetermineState()
            {
                // Cleared first so that a message from an earlier call does not survive. Paths
                // that set no message leave it empty.
                DebugMessage = "";

                if (PeaksNumber == 0)
                {
                    _isOK = false;
                    _state = States.Error; // error - could not find any peak in the rotation range
                    DebugMessage = "No rotation peaks found";

                }
                else if (PeaksNumber == 1)
                {
                    // One peak on target gives Acceptable with IsOK true, so callers that test
                    // only IsOK treat it like OK, while the state text still tells the two apart.
                    // Off target, a single peak is an Error rather than a direction.
                    _isOK = Math.Abs((Peaks[0].Pixel - ExpectedPixelValue)) <= PixelTolerance;
                    if (_isOK)
                    {
                        _state = States.Acceptable;
                    }
                    else
                    {
                        _state = States.Error;
                        DebugMessage = "Single rotation peak out of range";
                    }

                }
                else if (PeaksNumber == 2)
                {
                    //which peak matches expected position?
                    Peak MainPeak;
                    Peak SidePeak;
                    Boolean PositiveOrientation = false;

                    // A gap near the small delta makes the left peak the side marker and the right
                    // one the main peak, giving CW. A gap near the large delta makes the left peak
                    // the main one, giving CCW. With the defaults, peaks at 960 and 981 (gap 21)
                    // give main peak 981.
                    if (Math.Abs((Peaks[1].Pixel - Peaks[0].Pixel) - (SmallDelta)) <= PixelTolerance)
                    {
                        //small delta if we have 2 peaks it mean the peak on the  left is our side marker
                        SidePeak = Peaks[0];
                        MainPeak = Peaks[1];
                        PositiveOrientation = true;
                    }
                    else if (Math.Abs((Peaks[1].Pixel - Peaks[0].Pixel) - (LargeDelta)) <= PixelTolerance)
                    {
                        //large delta
                        SidePeak = Peaks[1];
                        MainPeak = Peaks[0];
                        PositiveOrientation = false;
                    }
                    else
                    {
                        _isOK = false;
                        _state = States.Error; // had multiple peaks but the positions don't match configurations - some other uknown reflection on the corners of the mat
                        DebugMessage = "2 peaks out of small/large deltas";
                        return;
                    }

                    // Two peaks never give IsOK true. With the main peak on target, the state only
                    // gives the direction to correct; 981 against expected 980 with tolerance 5
                    // yields CW for the small-gap case. Off target, the result is Error.
                    if (Math.Abs((MainPeak.Pixel-ExpectedPixelValue)) <= PixelTolerance)
                    {
                        //otherwise we are looking at 2 peaks - main one is a the right expected location
                        _isOK = false;
                        _state = PositiveOrientation ? States.CW : States.CCW; ;
                    }
                    else
                    {
                        //otherwise we found 2 peaks but something is wrong
                        _isOK = false;
                        _state = States.Error; // something is wrong with the 2 peaks - then none of them matches where we are expecting the left column
                        DebugMessage = String.Format("2 peaks but main @{0} is out of tolerance", MainPeak.Pixel);
                    }
                }
                else if (PeaksNumber == 3)
                {
                    //with 3 peaks we are looking at 1 peak on the left rail, 1 on the middle
                    //and 1 on the right, as long as the left and right peaks are identical 
                    //we are having a rotation close to perfect, otherwise the line with more amplitude will off about 1.5 degrees

                    if (Math.Abs((Peaks[1].Pixel - ExpectedPixelValue)) <= PixelTolerance)
                    {
                        // With three peaks and the middle on target, the outer brightness decides.
                        // With tolerance 10, left 120 and right 128 give OK. Left 120 and right
                        // 135 differ by 15, and the brighter right side gives CW; a brighter left
                        // side gives CCW.
                        if(Math.Abs(Peaks[2].Amplitude- Peaks[0].Amplitude) <= AmplitudTolerance)
                        {
                            _isOK = true; //Measuring Amplitude which can be too sensitive
                            _state = States.OK;

                        }
                        else
                        {
                            _isOK = false; //Measuring Amplitude which can be too sensitive
                            _state = Peaks[2].Amplitude > Peaks[0].Amplitude ? States.CW : States.CCW;

                        }

                        // Set for both outcomes, with the left amplitude first.
                        DebugMessage = String.Format("3 peaks: side ampliteds are {0}vs{1}", Peaks[0].Amplitude, Peaks[2].Amplitude);
                    }
                    else
                    {
                        _isOK = false;
                        _state = States.Error;
                        DebugMessage = String.Format("3 peaks and peak@{0} is out of tolerance", Peaks[1].Pixel);

                    }     
                }
                else
                {
                    // Four or more peaks are not interpreted.
                    _isOK = false;
                    _state = States.Unknown;
                    DebugMessage = String.Format("{0} rotation peaks found", PeaksNumber);
                }

            }
        }

        /// <summary>
        /// Pan check for one camera. Peaks are held both per window (FirstScanPeaks,
        /// SecondScanPeaks, ThirdScanPeaks) and as one combined list in Peaks. DetermineState finds
        /// the three middle markers in the combined list and judges direction from extra peaks on
        /// one side of them, with the camera's wall choosing between Outward and Inward.
        /// </summary>
        public class Pan
        {
            public enum States
            {
                Unknown,
                Outward,
                Inward,
                OK,
                Error
            }

            private States _state = States.Unknown;
            public States State
            {
                get { return _state; }
            }

            public CameraWalls CameraWall { get; }
            public ScanRange FirstScanRange { get; set; }
            public List<Peak> FirstScanPeaks { get; set; }
            public ScanRange SecondScanRange { get; set; }
            public List<Peak> SecondScanPeaks { get; set; }
            public ScanRange ThirdScanRange { get; set; }
            public List<Peak> ThirdScanPeaks { get; set; }
            /// <summary>
            /// Combined list that DetermineState reads alongside the three per-window lists. It
            /// counts and matches markers in this list, then sorts extras from the per-window
            /// lists.
            /// </summary>
            public List<Peak> Peaks { get; set; }
            public ScanRange ScanRange { get; set; }
            public int FirstPeaksNumber
            {
                get { return FirstScanPeaks.Count; }
            }
            public int SecondPeaksNumber
            {
                get { return SecondScanPeaks.Count; }
            }
            public int ThirdPeaksNumber
            {
                get { return ThirdScanPeaks.Count; }
            }
            public int PeaksNumber
            {
                get { return Peaks.Count; }
            }
            private int LargeDelta { get; }
            private int SmallDelta { get; }
            private int FirstExpectedPixelValue { get; }
            private int SecondExpectedPixelValue { get; }
            private int ThirdExpectedPixelValue { get; }
            private int PixelTolerance { get; }
            private int AmplitudTolerance { get; }

            private bool _isOK = false;
            public bool IsOK
            {
                get { return _isOK; }
            }


            public string StateText(States CurrentState)
            {
                string var = string.Empty;
                switch (CurrentState)
                {
                    case States.Outward:
                        var = "OUTWARD";
                        break;
                    case States.Inward:
                        var = "INWARD";
                        break;
                    case States.OK:
                        var = "OK";
                        break;
                    case States.Unknown:
                        var = "UNKNOWN";
                        break;
                    default:
                        var = "ERROR";
                        break;

                }

                return var;
            }

            /// <summary>
            /// Outward and Inward map to opposite screw directions on the two walls. Outward is
            /// clockwise for a right-wall camera and counterclockwise for a left-wall one, and
            /// Inward is the reverse.
            /// </summary>
            public string CorrectiveActionText(States CurrentState)
            {
                string outputVar = string.Empty;
                switch (CurrentState)
                {
                    case States.Outward:
                        if (CameraWall == CameraWalls.Right)
                            outputVar = "Turn Pan Screw CLOCKWISE";
                        else
                            outputVar = "Turn Pan Screw COUNTERCLOCKWISE";
                        break;
                    case States.Inward:
                        if (CameraWall == CameraWalls.Right)
                            outputVar = "Turn Pan Screw COUNTERCLOCKWISE";
                        else
                            outputVar = "Turn Pan Screw CLOCKWISE";
                        break;
                    case States.OK:
                        outputVar = string.Empty;
                        break;
                    case States.Unknown:
                        outputVar = "Position mat correctly";
                        break;
                    case States.Error:
                        outputVar = "Position mat correctly";
                        break;
                    default:
                        outputVar = "?";
                        break;

                }

                return outputVar;
            }

            public string DebugMessage { get; set; }

            /// <summary>
            /// Builds the three windows, the spanning window and four empty peak lists, so the
            /// count properties work before any peaks are added.
            /// </summary>
            public Pan(int NewLargeDelta, int NewSmallDelta, int NewFirstExpectedPan, int NewSecondExpectedPan, int NewThirdExpectedPan, int NewPixelTolerance, int NewAmplitudeTolerance, string NewFirstScanRange, string NewSecondScanRange, string NewThirdScanRange, CameraWalls NewCameraLocation)
            {
                LargeDelta = NewLargeDelta;
                SmallDelta = NewSmallDelta;
                FirstExpectedPixelValue = NewFirstExpectedPan;
                SecondExpectedPixelValue = NewSecondExpectedPan;
                ThirdExpectedPixelValue = NewThirdExpectedPan;
                PixelTolerance = NewPixelTolerance;
                AmplitudTolerance = NewAmplitudeTolerance;
                FirstScanRange = new ScanRange(NewFirstScanRange);
                SecondScanRange = new ScanRange(NewSecondScanRange);
                ThirdScanRange = new ScanRange(NewThirdScanRange);
                // The spanning window runs from the first window's start to the third window's
                // end; with the default windows it is 480 to 840.
                ScanRange = new ScanRange(FirstScanRange.Start, ThirdScanRange.End);
                CameraWall = NewCameraLocation;
                FirstScanPeaks = new List<Peak>();
                SecondScanPeaks = new List<Peak>();
                ThirdScanPeaks = new List<Peak>();
                Peaks = new List<Peak>();

            }

            public void DetermineState()
            {
                DebugMessage = "";

                // Fewer than 3 or more than 9 combined peaks are rejected before any per-window
                // check or marker matching.
                if (PeaksNumber < 3 || PeaksNumber > 9)
                {
                    _isOK = false;
                    _state = States.Error;
                    DebugMessage = "Unexpected number of peaks";
                }
                else if (FirstPeaksNumber == 0 || SecondPeaksNumber == 0 || ThirdPeaksNumber == 0)
                {
                    // Reached when any one window has no peaks, even if the others have several.
                    _isOK = false;
                    _state = States.Error;
                    DebugMessage = "None of the middle markers are visible";
                }
                else if (PeaksNumber == 3 && FirstPeaksNumber == 1 && SecondPeaksNumber == 1 && ThirdPeaksNumber == 1)
                {

                    // With exactly one peak per window, each peak must be strictly closer than the
                    // tolerance to its own expected pixel, unlike the <= used by Tilt and
                    // Rotation. With tolerance 5, 513 against 510 passes and 515 fails. A failure
                    // is reported as Error, not as a direction.
                    _isOK = (Math.Abs((Peaks[0].Pixel - FirstExpectedPixelValue)) < PixelTolerance &&
                            Math.Abs((Peaks[1].Pixel - SecondExpectedPixelValue)) < PixelTolerance &&
                            Math.Abs((Peaks[2].Pixel - ThirdExpectedPixelValue)) < PixelTolerance);

                    _state = _isOK ? States.OK : States.Error;
                    DebugMessage = "3 peaks but one or more out of tolerance";

                }
                else if (PeaksNumber > 3)
                {
                    //find the 3 peaks which matches the center markers
                    bool FirstMiddleFound = false;
                    bool SecondMiddleFound = false;
                    bool ThirdMiddleFound = false;

                    // Walks the combined list and, for each marker, takes the first peak strictly
                    // within tolerance of its expected pixel. The list fills in the order peaks
                    // are met. With ascending peaks and ascending expected pixels, indexes 0, 1
                    // and 2 are the first, second and third markers, which the loops below rely
                    // on.
                    List<Peak> TempListOfPeaks = new List<Peak>();
                    foreach (Peak tempPeak in Peaks)
                    {
                        if (!FirstMiddleFound && Math.Abs((FirstExpectedPixelValue - tempPeak.Pixel)) < PixelTolerance)
                        {
                            //this is first peak to be added in the middle correctly
                            TempListOfPeaks.Add(tempPeak);
                            FirstMiddleFound = true;
                        }

                        if ((!SecondMiddleFound) && (Math.Abs((SecondExpectedPixelValue - tempPeak.Pixel)) < PixelTolerance))
                        {
                            //this is second peak to be added in the middle correctly
                            TempListOfPeaks.Add(tempPeak);
                            SecondMiddleFound = true;
                        }

                        if ((!ThirdMiddleFound) && (Math.Abs((ThirdExpectedPixelValue - tempPeak.Pixel)) < PixelTolerance))
                        {
                            //this is third peak to be added in the middle correctly
                            TempListOfPeaks.Add(tempPeak);
                            ThirdMiddleFound = true;
                        }
                    }

                    // All three markers must be found; otherwise no direction can be judged.
                    if(!(FirstMiddleFound && SecondMiddleFound && ThirdMiddleFound))
                    {
                        //nothing to add - can't align camera based on what we have
                        _isOK = false;
                        _state = States.Error;
                        DebugMessage = String.Format("Peaks>3 but found middle {0}-{1}-{2}", FirstMiddleFound, SecondMiddleFound, ThirdMiddleFound);
                        return;
                    }
                    
                    //find the extra peaks which are NOT in the middle range so we ignore the lamps on the walls

                    List<Peak> OutOfRangePeaksOnFirstRange= new List<Peak>();
                    List<Peak> OutOfRangePeaksOnSecondRange = new List<Peak>();

                    // Each window's peaks are split around that window's own marker. Peaks left of
                    // it go to the first list, peaks right of it go to the second, and the marker
                    // itself (equal pixel) goes to neither. The lists hold peaks before and after
                    // the markers, not peaks per window.
                    foreach (Peak TempPeak in FirstScanPeaks)
                    {
                        if (TempPeak.Pixel < TempListOfPeaks[0].Pixel)
                            OutOfRangePeaksOnFirstRange.Add(TempPeak);
                        if (TempPeak.Pixel > TempListOfPeaks[0].Pixel)
                            OutOfRangePeaksOnSecondRange.Add(TempPeak);
                    }
                    foreach (Peak TempPeak in SecondScanPeaks)
                    {
                        if (TempPeak.Pixel < TempListOfPeaks[1].Pixel)
                            OutOfRangePeaksOnFirstRange.Add(TempPeak);
                        if (TempPeak.Pixel > TempListOfPeaks[1].Pixel)
                            OutOfRangePeaksOnSecondRange.Add(TempPeak);
                    }
                    foreach (Peak TempPeak in ThirdScanPeaks)
                    {
                        if (TempPeak.Pixel < TempListOfPeaks[2].Pixel)
                            OutOfRangePeaksOnFirstRange.Add(TempPeak);
                        if (TempPeak.Pixel > TempListOfPeaks[2].Pixel)
                            OutOfRangePeaksOnSecondRange.Add(TempPeak);
                    }


                    //when we have multiple peaks we are looking at the "ideal" target with 3 dark peaks
                    //to the sides of mit dark peaks we have X additional peaks which we are asumming
                    //are reflections on the mat - we can increase the robustness of the system 
                    //by exploring the reported number (this may heavily depend on mat's design)

                    if ((OutOfRangePeaksOnFirstRange.Count>0 && OutOfRangePeaksOnSecondRange.Count>0) || (OutOfRangePeaksOnFirstRange.Count == 0 && OutOfRangePeaksOnSecondRange.Count == 0))
                    {
                        //something is wrong - reported peaks both before and after center markers, or none at all
                        _isOK = false;
                        _state = States.Error;
                        DebugMessage = "Peaks>3 but not before/after range";


                    }
                    else if (OutOfRangePeaksOnFirstRange.Count > 0)
                    {
                        // Extras only before the markers. With the defaults, window peaks 495 and
                        // 511, then 619, then 781 give markers 511, 619 and 781 plus one extra at
                        // 495. A right-wall camera then reads Outward and a left-wall camera
                        // Inward.
                        _isOK = false;
                        _state = (CameraWall == CameraWalls.Right) ? States.Outward : States.Inward; ;
                        DebugMessage = String.Format("{0} peaks before middle markers", OutOfRangePeaksOnFirstRange.Count);
                    }
                    else if (OutOfRangePeaksOnSecondRange.Count > 0)
                    {
                        // Extras only after the markers give the mirror result: Inward on the
                        // right wall and Outward on the left.
                        _isOK = false;
                        _state = (CameraWall == CameraWalls.Right) ? States.Inward : States.Outward; ;
                        DebugMessage = String.Format("{0} peaks after middle markers", OutOfRangePeaksOnSecondRange.Count);
                    }

                    else
                    {
                        _isOK = false;
                        _state = States.Error;
                        DebugMessage = "Peaks>3 - unknown error";

                    }
                }
            }
        }

        /// <summary>
        /// Groups the three checks for one camera with the line of intensities they are measured
        /// on. LineData is sized from PlotRange when the camera is created, so a later INI change
        /// does not resize it.
        /// </summary>
        public class Camera
        {
            public Tilt Tilt { get; set; }
            public Rotation Rotation { get; set; }
            public Pan Pan { get; set; }

            public int[] LineData { get; set; }

            public Camera()
            {
                LineData = new int[PlotRange];
            }


        }

        /// <summary>
        /// The wall a camera faces. Within this class only Pan reads it, to mirror its directions
        /// and corrective text.
        /// </summary>
        public enum CameraWalls
        {
            Unknown,
            Left,
            Right
        }

        /// <summary>
        /// Plain data holder with a camera selection, a middle pixel and line data; it has no
        /// behavior of its own.
        /// </summary>
        public class FinalCameraAlignEventMessage
        {
            public Torbenia.G3Ls.CameraSelection CamSelection;
            public int MiddlePixel;
            public int[] LineData;
        }

        /// <summary>
        /// Scans TargetLineData from Range.Start towards Range.End and returns local brightness
        /// maxima. Saturated tops (value 255) are placed at the middle of their run without further
        /// tests. Any other top must be at least as bright as the PEAK_DETECTION_HALF_WIDTH pixels
        /// on each side and must stand PEAK_DETECTION_MIN_AMPLITUDE above a local background. The
        /// static thresholds are used as last loaded.
        /// </summary>
        public static List<Peak> FindPeaks(ScanRange Range, int[] TargetLineData)
        {

            List<Peak> Peaks = new List<Peak>();

            // A reversed range yields no peaks.
            if (Range.Start > Range.End)
                return Peaks;

            // An End of 0, or one past the line, means scan to the end of the line. This writes
            // into the caller's ScanRange object, so the clamped End stays on it afterwards.
            if (Range.End == 0 || Range.End > TargetLineData.Length)
                Range.End = TargetLineData.Length;

            // The loop stops at Length minus 2 so that i + 1 is always a valid index. A candidate
            // peak at i + 1 is examined whenever the line rises from i to i + 1.
            int TargetLineDataLength = TargetLineData.Length;

            //cap the end to allow +2 in the for process below
            for (int i = Math.Max(Range.Start, 0); (i <= Math.Min(Range.End, (TargetLineDataLength - 2))); i++) 
            {
                //if we are going up
                if (TargetLineData[i + 1] > TargetLineData[i])
                {
                    //we found a peak now
                    //we need to find what is the highest peak so we go to the end 
                    //of this upward zone (none inclusive)

                    if(TargetLineData[i + 1]==255)
                    {
                        //if the pixel is saturated we'll try to find the middle between left and right 
                        //"corners" of the peak

                        int PixelRightCap = 0;
                        
                        // Saturated top: counts forward from i + 1 until a pixel below 255 is
                        // found, so PixelRightCap ends one past the saturated run. A run of only
                        // one saturated pixel is taken at i + 1 itself. If the run reaches the end
                        // of the line, the loop exits without adding a peak.
                        do
                        {
                            PixelRightCap++;

                            //right side of the saturated range
                            if (TargetLineData[Math.Min(i + 1 + PixelRightCap, TargetLineDataLength - 1)] < 255)
                            {
                                //found the right corner of the highest amplitutde
                                //now we can find the middle to find the left corner of the saturate area
                                if(PixelRightCap>1)
                                {
                                    //we are looking at a saturated pixel - we'll move to the middle of that area
                                    int SaturatedPixel = Convert.ToInt32((i+1) + (Math.Max(PixelRightCap / 2, 1)));
                                    // With i = 100, pixels 101 to 104 at 255 and pixel 105 at 200,
                                    // PixelRightCap ends at 4 and the peak lands at 101 + 4/2 =
                                    // 103. i then moves to 105, past the run.
                                    Peaks.Add(new Peak(SaturatedPixel, TargetLineData[SaturatedPixel]));


                                    i = Math.Min(i + 1 + PixelRightCap, TargetLineDataLength - 1);
                                    
                                }
                                else
                                {
                                    //not saturated or only saturated for 1 pixel

                                    //found the highest amplitude point
                                    Peaks.Add(new Peak(i + 1, TargetLineData[i + 1]));


                                    //jump starting at the end of the detected positive peak 
                                    i = Math.Min(i + 2, TargetLineDataLength - 1);
                                    
                                }


                                //doing nothing - we are just skipping the full peak (going up and down) to look for new upward strips in the data
                                break;
                            }
                        }
                        while ((i + 1 + PixelRightCap) <= (TargetLineDataLength - 1));

                    }
                    else if (TargetLineData[Math.Min(i + 2,TargetLineDataLength-1)] <= TargetLineData[Math.Min(i + 1, TargetLineDataLength - 1)])
                    {
                        
                        //analyze the data around the window
                        int[] WindowDataLeft = TargetLineData.Skip(i - PEAK_DETECTION_HALF_WIDTH +1 ).Take(PEAK_DETECTION_HALF_WIDTH).ToArray();
                        // Non-saturated top, where the next pixel does not rise further. The left
                        // window is the HALF_WIDTH pixels ending at i and the right window the
                        // HALF_WIDTH pixels starting at i + 2, so the top pixel is in neither.
                        // Near the start, Skip with a negative count skips nothing, so the left
                        // window becomes the first pixels of the line.
                        int[] WindowDataRight = TargetLineData.Skip(i + 2 ).Take(PEAK_DETECTION_HALF_WIDTH).ToArray();

                        // A window of two pixels or fewer counts as 255, which a non-saturated top
                        // cannot reach. Tops whose right window is that short, in the last three
                        // pixels of the line, are therefore never reported.
                        int WindowDataMaxAmplitudeLeft = WindowDataLeft.Length > 2 ? WindowDataLeft.Max() : 255;
                        int WindowDataMaxAmplitudeRight = WindowDataRight.Length > 2  ? WindowDataRight.Max() : 255;

                        int[] WindowDataOut1 = TargetLineData.Skip(i + 1 - (2*PEAK_DETECTION_HALF_WIDTH) ).Take(PEAK_DETECTION_HALF_WIDTH).ToArray();
                        int[] WindowDataOut2 = TargetLineData.Skip(i + 2 + (2* PEAK_DETECTION_HALF_WIDTH) ).Take(PEAK_DETECTION_HALF_WIDTH).ToArray();

                        int BackgroundAmplitudeLeft = WindowDataOut1.Length > 2 ? (int)WindowDataLeft.Average() : 255;
                        int BackgroundAmplitudeRight = WindowDataOut2.Length > 2 ? (int)WindowDataRight.Average() : 255;

                        // The background is the mean of the two side values, so a side set to 255
                        // raises it. With MIN_AMPLITUDE 10, side values of 60 and 70 give 65, and
                        // a top of 100 clears it by 35. After a hit, i jumps HALF_WIDTH ahead so
                        // the falling side of the same peak is not tested again; a top that fails
                        // the test is passed over and scanning continues.
                        int BackgroundAmplitude = (BackgroundAmplitudeLeft + BackgroundAmplitudeRight) / 2;            


                        //was this window actually heigher than neightboors and that intensity is not due to noise or reflection
                        //of the mat - checking ramge
                        if (TargetLineData[i + 1] >= WindowDataMaxAmplitudeLeft && TargetLineData[i + 1] >= WindowDataMaxAmplitudeRight && (TargetLineData[i+1]-BackgroundAmplitude)>= PEAK_DETECTION_MIN_AMPLITUDE)
                        {
                            //found the highest amplitude point
                            Peaks.Add(new Peak(i + 1, TargetLineData[i + 1]));

                            //jump starting at the end of the window
                            i = Math.Min(i + PEAK_DETECTION_HALF_WIDTH, TargetLineDataLength - 1);
                        }

                    }
                }
            }

            // Peaks come out in ascending pixel order because i never moves backwards and each
            // peak is added at or beyond i + 1.
            return Peaks;

        }

        
    }
}
