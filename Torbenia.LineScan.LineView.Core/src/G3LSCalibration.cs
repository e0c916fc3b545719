/*
 * Builds and saves the calibration for four line-scan cameras. It loads peak-detection settings
 * from an INI file into static fields and finds intensity peaks in a camera line. It predicts the
 * pixel where a floor marker should appear, from the room geometry and a camera's calibration
 * curve. It builds marker lists and starting cal curves for the cameras, and writes a full
 * calibration INI from an embedded template. In practice the constructor must run first, because
 * it loads the static settings that FindAllPeaks and new Camera line buffers read, and every new
 * instance reloads them for all callers.
 */
using Torbenia.G3Ls;
using Torbenia.LineScan.LineView.Core.Events;
using Google.Protobuf.Collections;
using IniParser;
using IniParser.Model;
using Prism.Events;
using Prism.Mvvm;
using SyslogDecode;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;

namespace Torbenia.LineScan.LineView.Core
{
    public class G3LSCalibration
    {
        /// <summary>
        /// Full path of the calibration file under the common application data folder;
        /// SaveCalToIniFile writes this file and returns this path. It is a mutable static, so
        /// changing it affects every later save.
        /// </summary>
        public static string CAL_FILE_PATH_STRING = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Example Sports", "G3LS", "Calibration", "CAMERAS_G3LS.CAL");
        /// <summary>
        /// Pixel bounds for the peak search, parsed from text such as "0,1200" into Start 0 and End
        /// 1200.
        /// </summary>
        private class ScanRange
        {
            #region Properties
            public int Start { get; set; }
            public int End { get; set; }
            #endregion

            #region Constructors

            public ScanRange(int Start, int End)
            {
                this.Start = Start;
                this.End = End;
            }
            /// <summary>
            /// Expects "start,end". Text without a comma throws IndexOutOfRangeException,
            /// non-numeric parts throw FormatException, and any parts after a second comma are
            /// ignored.
            /// </summary>
            public ScanRange(string Range)
            {
                string[] scanRange = Range.Split(',');
                this.Start = int.Parse(scanRange[0]);
                this.End = int.Parse(scanRange[1]);
            }
            #endregion
        }
        /// <summary>
        /// Defaults that stay in use until ReadLLCParameters replaces them from the LLC section of
        /// LineView.ini. They are static, so every instance and the static peak search share
        /// whichever values were loaded last.
        /// </summary>
        private static int PLOT_RANGE = 1500;
        private static int LINE_LENGTH = 2048;
        private static string PEAK_SCAN_RANGE { get; set; } = "0,1200";
        private static int PEAK_DETECTION_HALF_WIDTH = 8;
        private static int PEAK_DETECTION_MIN_AMPLITUDE = 15;
        public static int PlotRange { get { return PLOT_RANGE; } }
        /// <summary>
        /// Built from PEAK_SCAN_RANGE in the constructor after the INI has been read. The
        /// one-argument FindAllPeaks reads it, so that overload needs at least one instance to have
        /// been constructed first.
        /// </summary>
        private static ScanRange PeakScanRange { get; set; }
        /// <summary>
        /// A detected peak at a pixel index of the line; FindAllPeaks always sets BottomCenter to
        /// false.
        /// </summary>
        public class Peak
        {
            #region Properties
            public int Pixel { get; set; }
            public bool BottomCenter { get; set; }
            #endregion

            #region Constructors
            public Peak(int NewPixNumber, bool NewIsBottomCenter)
            {
                this.Pixel = NewPixNumber;
                this.BottomCenter = NewIsBottomCenter;
            }
            #endregion
        };
        /// <summary>
        /// One calibration target in the frame used by CalculateValuesWithRecess: X and Y are its
        /// position, and Angle is the degree text from GetCalibrationAngle. Only Index can change
        /// after construction, and changing it raises no change notification.
        /// </summary>
        public class Marker : BindableBase
        {
            #region Properties

            public int Index { get; set; }
            public int X { get; }
            public int Y { get; }
            public string Angle { get; }
            public bool OnFloor { get; }
            public bool CenterMarker { get; }
            #endregion

            #region Constructors

            public Marker(int New_Index, int New_X, int New_Y, string NewAngle, bool NewIsonFloor, bool NewIsCenterMarker)
            {
                this.Index = New_Index;
                this.X = New_X;
                this.Y = New_Y;
                this.Angle = NewAngle;
                this.OnFloor = NewIsonFloor;
                this.CenterMarker = NewIsCenterMarker;
            }
            #endregion
        };
        /// <summary>
        /// Bindable wall marker height; Height raises change notification through SetProperty.
        /// CalculateValues_Double fills these _Int variants with values already scaled by 100.
        /// </summary>
        public class WallMarker_Int : BindableBase
        {
            #region Fields
            private int _height;
            #endregion

            #region Properties
            public string Description { get; }
            public int Height
            {
                get => this._height;
                set => SetProperty<int>(ref this._height, value);
            }
            #endregion

            #region Constructors
            public WallMarker_Int(string New_Description, int New_Height)
            {
                this.Description = New_Description;
                this.Height = New_Height;
            }
            #endregion
        };
        /// <summary>
        /// Floor marker distance from the floor center; CalculateValuesWithRecess places a marker
        /// at both -Distance and +Distance.
        /// </summary>
        public class FloorMarker_Int : BindableBase
        {
            #region Fields
            private int _distance;
            #endregion

            #region Properties
            public string Description { get; }
            public int Distance
            {
                get => this._distance;
                set => SetProperty<int>(ref this._distance, value);
            }
            #endregion
            #region Constructors
            public FloorMarker_Int(string New_Description, int New_Distance)
            {
                this.Description = New_Description;
                this.Distance = New_Distance;
            }
            #endregion
        };
        /// <summary>
        /// Double counterparts of the marker types, taken as input by CalculateValues_Double before
        /// scaling.
        /// </summary>
        public class WallMarker_Double : BindableBase
        {
            #region Fields
            private double _height;
            #endregion
            #region Properties
            public string Description { get; }
            public double Height
            {
                get => this._height;
                set => SetProperty<double>(ref this._height, value);
            }
            #endregion
            #region Constructors
            public WallMarker_Double(string New_Description, double New_Height)
            {
                this.Description = New_Description;
                this.Height = New_Height;
            }
            #endregion
        };
        public class FloorMarker_Double : BindableBase
        {
            #region Fields
            private double _distance;
            #endregion
            #region Properties
            public string Description { get; }
            public double Distance
            {
                get => this._distance;
                set => SetProperty<double>(ref this._distance, value);
            }
            #endregion
            #region Constructors
            public FloorMarker_Double(string New_Description, double New_Distance)
            {
                this.Description = New_Description;
                this.Distance = New_Distance;
            }
            #endregion
        };
        /// <summary>
        /// One point of a camera's starting calibration curve. Pixel is bindable so it can be
        /// filled in later, while Angle is fixed at construction. CalculateValuesWithRecess creates
        /// these with pixel 0 and the marker's angle.
        /// </summary>
        public class CalPoint : BindableBase
        {
            #region Fields
            private int _pixel_number;
            private double _angle;
            #endregion

            #region Properties
            public int Index { get; }
            public int Pixel
            {
                get => this._pixel_number;
                set => SetProperty<int>(ref this._pixel_number, value);
            }
            public double Angle => this._angle;
            #endregion

            #region Constructors
            public CalPoint()
            {
                this.Index = 0;
                this.Pixel = 0;
                this._angle = 0.0f;
            }
            /// <summary>
            /// Parses the angle with the current culture, the same culture GetCalibrationAngle
            /// formatted it with; text that cannot be parsed throws.
            /// </summary>
            public CalPoint(int New_Index, int New_Pix, string New_Angle_string)
            {
                this.Index = New_Index;
                this.Pixel = New_Pix;
                this._angle = double.Parse(New_Angle_string);
            }

            public CalPoint(int New_Index, int New_Pix, double New_Angle_double)
            {
                this.Index = New_Index;
                this.Pixel = New_Pix;
                this._angle = New_Angle_double;
            }
            #endregion
        }

        /// <summary>
        /// Per-camera state: its X/Y position in the marker frame, a line buffer, markers, starting
        /// cal points and detected peaks. Markers and CalPoints raise change notification only when
        /// the collection itself is replaced.
        /// </summary>
        public class Camera : BindableBase
        {
            #region Fields
            private ObservableCollection<CalPoint> _cal_points;
            private ObservableCollection<Marker> _markers;
            #endregion

            #region Properties
            public int X { get; set; }
            public int Y { get; set; }
            public int[] LineData { get; set; }
            public ObservableCollection<CalPoint> CalPoints
            {
                get => this._cal_points;
                set => this.SetProperty<ObservableCollection<CalPoint>>(ref this._cal_points, value);
            }
            public ObservableCollection<Marker> Markers
            {
                get => this._markers;
                set => this.SetProperty<ObservableCollection<Marker>>(ref this._markers, value);
            }
            public ObservableCollection<Peak> Peaks { get; set; }
            public int MidMarkerPix { get; set; }
            public int MidPix { get; set; }
            public int MissingPeaks { get; set; }
            #endregion

            #region Constructors
            public Camera()
            {
                this.X = 0;
                this.Y = 0;
                this.MissingPeaks = 0;
                // Sized from PLOT_RANGE as it stands now. This is why the constructor reads the
                // INI before creating cameras; a later reload does not resize buffers that already
                // exist.
                this.LineData = new int[PLOT_RANGE];
                this.CalPoints = new ObservableCollection<CalPoint>();
                this.Peaks = new ObservableCollection<Peak>();
                this.Markers = new ObservableCollection<Marker>();
            }
            #endregion
        };

        /// <summary>
        /// In CalculateValuesWithRecess, Cam1 and Cam3 get the master marker set and Cam2 and Cam4
        /// get the mirrored slave set.
        /// </summary>
        public Camera Cam1;
        public Camera Cam2;
        public Camera Cam3;
        public Camera Cam4;
        /// <summary>
        /// Collects camera selections paired with their calibration curves. GetCalCurveAndCameras
        /// hands out the live list, so changes callers make to it show up here.
        /// </summary>
        public class InitialCalibrationData
        {
            private List<CalCurveAndCamera> calCurveAndCameras;

            public InitialCalibrationData()
            {
                calCurveAndCameras = new List<CalCurveAndCamera>();
            }

            public void AddCalCurveAndCamera(CalCurveAndCamera calCurveAndCamera)
            {
                calCurveAndCameras.Add(calCurveAndCamera);
            }

            public List<CalCurveAndCamera> GetCalCurveAndCameras()
            {
                return calCurveAndCameras;
            }

            /// <summary>
            /// Pairs one camera selection with its curve points.
            /// </summary>
            public struct CalCurveAndCamera
            {
                public CameraSelection cameraSelection;
                public RepeatedField<CalCurvePoint> calCurvePoints;
            }
        }
        /// <summary>
        /// Order matters here: the INI settings load before the cameras size their line buffers
        /// from PLOT_RANGE, and before PeakScanRange is parsed from PEAK_SCAN_RANGE.
        /// </summary>
        public G3LSCalibration()
        {
            ReadLLCParameters();
            this.Cam1 = new Camera();
            this.Cam2 = new Camera();
            this.Cam3 = new Camera();
            this.Cam4 = new Camera();
            // An invalid PEAK_SCAN_RANGE read from the INI throws here, so construction fails.
            PeakScanRange = new ScanRange(PEAK_SCAN_RANGE); ;
        }

        /// <summary>
        /// Loads the LLC settings from LineView.ini in a fixed folder under common application
        /// data, creating the folder if needed. A missing file counts as empty, so the defaults get
        /// written out. A file that fails to parse shows an error box and returns without writing,
        /// which leaves the static values as they were.
        /// </summary>
        private void ReadLLCParameters()
        {
            // Create data directory
            string strDirData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"EltaZa\G3LS");
            if (!Directory.Exists(strDirData))
            {
                Directory.CreateDirectory(strDirData);
            }

            string m_strFileIni = Path.Combine(strDirData, "LineView.ini");
            FileIniDataParser iniParser = new FileIniDataParser();
            // Section and key lookups ignore case, and values are written as key=value with no
            // spaces around the equals sign.
            iniParser.Parser.Configuration.CaseInsensitive = true;
            iniParser.Parser.Configuration.AssigmentSpacer = "";
            // Starts empty, so a missing file behaves like a file without an LLC section.
            IniData parsedData = new IniData();
            if (File.Exists(m_strFileIni))
            {
                try
                {
                    parsedData = iniParser.ReadFile(m_strFileIni);
                }
                catch (Exception exp)
                {
                    Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.LIFETIME, string.Format("G3LSCalibration -> Error parsing INI file: {0}",exp.Message));

                    System.Windows.MessageBox.Show("Error parsing settings file: \n\n" + exp.Message + "\n\n" + "Contact Example Sports for more information.", "G3LS CALIBRATION", MessageBoxButton.OK, MessageBoxImage.Error);
                    // Returning here skips the rewrite below, so the file that failed to parse
                    // stays as it was.
                    return;
                }
            }

            // Fills a missing LLC section with the current defaults, so the reads below find
            // values and the rewrite saves them.
            if (!(parsedData.Sections.ContainsSection("LLC")))
            {
                parsedData["LLC"]["LINE_LENGTH"] = LINE_LENGTH.ToString();
                parsedData["LLC"]["PLOT_RANGE"] = PLOT_RANGE.ToString();
                parsedData["LLC"]["PEAK_SCAN_RANGE"] = PEAK_SCAN_RANGE.ToString();
                parsedData["LLC"]["PEAK_DETECTION_HALF_WIDTH"] = PEAK_DETECTION_HALF_WIDTH.ToString();
                parsedData["LLC"]["PEAK_DETECTION_MIN_AMPLITUDE"] = PEAK_DETECTION_MIN_AMPLITUDE.ToString();
            }

            // A key absent from an existing section reads as null and keeps the current value. A
            // non-numeric value throws FormatException out of the constructor.
            LINE_LENGTH = ParseInt(parsedData["LLC"]["LINE_LENGTH"], LINE_LENGTH);
            PLOT_RANGE = ParseInt(parsedData["LLC"]["PLOT_RANGE"], PLOT_RANGE);
            PEAK_SCAN_RANGE = ParseString(parsedData["LLC"]["PEAK_SCAN_RANGE"], PEAK_SCAN_RANGE);
            PEAK_DETECTION_HALF_WIDTH = ParseInt(parsedData["LLC"]["PEAK_DETECTION_HALF_WIDTH"], PEAK_DETECTION_HALF_WIDTH);
            PEAK_DETECTION_MIN_AMPLITUDE = ParseInt(parsedData["LLC"]["PEAK_DETECTION_MIN_AMPLITUDE"], PEAK_DETECTION_MIN_AMPLITUDE);



            // The file is rewritten on every load, in ASCII, so a first run leaves a file holding
            // all five LLC keys.
            iniParser.WriteFile(m_strFileIni, parsedData, Encoding.ASCII);

        }
        /// <summary>
        /// Returns the default for null, otherwise int.Parse of the text; for example "1500" gives
        /// 1500 and "abc" throws.
        /// </summary>
        private int ParseInt(string iniParsedData, int defaultIntValue)
        {
            int value = 0;
            if (iniParsedData == null)
            {
                value = defaultIntValue;
            }
            else
            {
                value = int.Parse(iniParsedData);
            }
            return value;
        }
        /// <summary>
        /// Returns the text unchanged, or the default when it is null. An empty value is kept as
        /// empty, and that later makes ScanRange throw.
        /// </summary>
        private static string ParseString(string iniParsedData, string defaultStringValue)
        {
            string value = "";
            if (iniParsedData == null)
            {
                value = defaultStringValue;
            }
            else
            {
                value = iniParsedData;
            }
            return value;
        }
        /// <summary>
        /// Scans a line of intensities that saturate at 255 for peaks between StartOfScan and
        /// EndOfScan. At each rising edge it either centres on a run of 255 samples, or tests an
        /// unsaturated local maximum against PEAK_DETECTION_HALF_WIDTH samples on each side and a
        /// baseline. After each accepted peak the scan jumps ahead so the same peak is not reported
        /// twice.
        /// </summary>
        public static ObservableCollection<Peak> FindAllPeaks(int StartOfScan/*pixel*/, int EndOfScan/*pixel*/, int[] TargetLineData)
        {
            ObservableCollection<Peak> PeakInstances = new ObservableCollection<Peak>();
            // A reversed range gives an empty list. An EndOfScan of 0, or one past the end, means
            // scanning to the end of the line.
            if (StartOfScan > EndOfScan) return PeakInstances;
            if (EndOfScan == 0 || EndOfScan > TargetLineData.Length) EndOfScan = TargetLineData.Length;
            int MaxPix = TargetLineData.Length;
            // The bound keeps idx+1 inside the array. With the default range 0,1200 on a long
            // enough line, the candidate pixels are 1 through 1201.
            for (int idx = (int)Math.Max(StartOfScan, 0); idx <= Math.Min(EndOfScan, MaxPix - 2); idx++)
            {
                if (TargetLineData[(idx + 1)] > TargetLineData[(idx)])//rising edge
                {
                    // Saturated case: counts how far the run of 255 continues. For example, with
                    // idx 100, samples 101–103 at 255 and sample 104 at 40, wid reaches 3. The
                    // peak is 100+1+1 = 102, the middle of the run, and the scan resumes at 105.
                    if (TargetLineData[(idx + 1)] == 255)
                    {   //look for a flat line across 255, saturated bottom because of 'nice' targets
                        // If the run of 255 reaches the end of the line, the loop ends without
                        // adding a peak.
                        int wid = 0;
                        do
                        {
                            wid++;
                            if (TargetLineData[Math.Min(idx + 1 + wid, MaxPix - 1)] < 255)
                            {
                                if (wid > 1)
                                {
                                    int mid = Convert.ToInt32(idx + 1 + Math.Max(wid / 2, 1));  // center of 255 line
                                    PeakInstances.Add(new Peak(mid, false));
                                    idx = (int)Math.Min(idx + 1 + wid, MaxPix - 1);
                                    break;
                                }
                                else
                                {
                                    // A single 255 sample is its own peak; idx moves to idx+2, and
                                    // the loop increment resumes the scan at idx+3.
                                    PeakInstances.Add(new Peak(idx + 1, false));
                                    idx = (int)Math.Min(idx + 2, MaxPix - 1);
                                    break;
                                }
                            }
                        }
                        while (idx + 1 + wid <= MaxPix - 1);
                    }
                    else if (TargetLineData[Math.Min(idx + 2, MaxPix - 1)] <= TargetLineData[Math.Min(idx + 1, MaxPix - 1)])
                    {
                        // Reached only for a rising edge into a sample that the next sample does
                        // not exceed, that is, a local maximum below 255.
                        int avgLeft, avgRight, restLeft, restRight, offset;
                        // With half width 8, the left window is idx-7..idx and the right window is
                        // idx+2..idx+9, on either side of the candidate at idx+1. Near pixel 0 a
                        // negative Skip count starts from element 0, so the left window shifts
                        // instead of shrinking; near the end of the line the right window gets cut
                        // short.
                        int[] arLeft = TargetLineData.Skip(idx - PEAK_DETECTION_HALF_WIDTH + 1).Take(PEAK_DETECTION_HALF_WIDTH).ToArray();
                        int[] arRight = TargetLineData.Skip(idx + 2).Take(PEAK_DETECTION_HALF_WIDTH).ToArray();
                        // A window of two or fewer samples counts as 255, which an unsaturated
                        // candidate can never reach, so such a candidate is rejected.
                        int maxLeft = arLeft.Length > 2 ? arLeft.Max() : 255;
                        int maxRight = arRight.Length > 2 ? arRight.Max() : 255;

                        // The outer windows lie one half width further out on each side. Their
                        // length only decides whether restLeft and restRight take the averages on
                        // the next lines or fall back to 255. offset, the mean of the two, serves
                        // as the baseline.
                        int[] arRestLeft = TargetLineData.Skip(idx + 1 - 2 * PEAK_DETECTION_HALF_WIDTH).Take(PEAK_DETECTION_HALF_WIDTH).ToArray();
                        int[] arRestRight = TargetLineData.Skip(idx + 2 + 2 * PEAK_DETECTION_HALF_WIDTH).Take(PEAK_DETECTION_HALF_WIDTH).ToArray();
                        restLeft = arRestLeft.Length > 2 ? (int)arLeft.Average() : 255;
                        restRight = arRestRight.Length > 2 ? (int)arRight.Average() : 255;
                        offset = (int)(restLeft + restRight) / 2;

                        // Example with the defaults: candidate 120, neighbours at most 118, offset
                        // 60. Then 120 - 60 = 60 ≥ 15, so the peak is added and idx jumps 8
                        // further before the loop increment.
                        if ((TargetLineData[idx + 1] >= maxLeft) && (TargetLineData[idx + 1] >= maxRight) && (((int)TargetLineData[idx + 1] - offset) >= PEAK_DETECTION_MIN_AMPLITUDE))
                        {
                            PeakInstances.Add(new Peak(idx + 1, false));
                            idx = Math.Min(idx + PEAK_DETECTION_HALF_WIDTH, MaxPix - 1);
                        }
                    }
                }
            }
            return (PeakInstances);
        }
        /// <summary>
        /// Uses the scan range loaded from the INI.
        /// </summary>
        public static ObservableCollection<Peak> FindAllPeaks(int[] TargetLineData)
        {
            return (FindAllPeaks(PeakScanRange.Start, PeakScanRange.End, TargetLineData));
        }

        /// <summary>
        /// Returns the angle in degrees, from 0 to 180, at which a camera sees a floor point the
        /// given distance from the floor center. The camera sits SimulatorWidth/2 - HLO + recess
        /// from the center horizontally and SimulatorHeight - VLO above the floor. Example: width
        /// 120, height 100, recess 2, HLO 10, VLO 8 and distance 20 give horizontal 32 and height
        /// 92, so atan(92/32) ≈ 70.8°.
        /// </summary>
        public static double CalculateFloorMarkerAngle(double SimulatorWidthInches, double SimulatorHeightInches, double GimbalRecessDepthInches, double HLOInches, double VLOInches, double TargetMarkerDistanceFromFloorCenter)
        {
            Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.CALIBRATION, $"CalculateFloorMarkerAngle: SimulatorWidthInches={SimulatorWidthInches}, SimulatorHeightInches={SimulatorHeightInches}, GimbalRecessDepthInches={GimbalRecessDepthInches}, HLOInches ={HLOInches}, VLOInches={VLOInches}, TargetMarkerDistanceFromFloorCenter={TargetMarkerDistanceFromFloorCenter}");

            // An out-of-range distance is only logged; the angle is still computed.
            if (Math.Abs(TargetMarkerDistanceFromFloorCenter) > SimulatorWidthInches / 2)
            {
                Log.Record(Log.LineViewLogLevel.WARNING, Log.LineViewLogCategory.CALIBRATION, $"CalculateFloorMarkerAngle(): distance of target marker is outside range past the simulator walls: {TargetMarkerDistanceFromFloorCenter} > {SimulatorWidthInches / 2}");
            }

            double HorizontalDistance = SimulatorWidthInches / 2 - HLOInches + GimbalRecessDepthInches - TargetMarkerDistanceFromFloorCenter;
            double ImpactHeight = SimulatorHeightInches - VLOInches;

            double computedAngle;
            if (HorizontalDistance == 0)
            {// If camera is horizontal towards the floor, angle is 90.
                computedAngle = 90.0;
            }
            else
            {
                // Atan alone gives -90..90, and adding 180 to negative results maps them into
                // 90..180. Example: horizontal -8 with height 92 gives atan(-11.5) ≈ -85.0,
                // reported as 95.0.
                computedAngle = Math.Atan(ImpactHeight / HorizontalDistance) * 180 / Math.PI;
                // Add 180 when inferior to 0
                if (computedAngle < 0)
                    computedAngle += 180;
            }

            Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.CALIBRATION, $"CalculateFloorMarkerAngle: Returning {computedAngle}");
            return computedAngle;
        }

        /// <summary>
        /// Linear interpolation (or extrapolation) of the pixel between two curve points by angle,
        /// truncated toward zero. Example: start (100 px, 60°), end (300 px, 80°) and target 70.8°
        /// give 100 + (200/20)·10.8 = 208.
        /// </summary>
        public static int FloorMarkerPeakPredictedPixel(double TargetMarkerAngle, CalCurvePoint CalPointStart, CalCurvePoint CalPointEnd)
        {
            Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.CALIBRATION, $"FloorMarkerPeakPredictPixel: TargetMarkerAngle={TargetMarkerAngle}, CalPointStart=({CalPointStart.FPixel}, {CalPointStart.FAngle}), CalPointEnd=({CalPointEnd.FPixel}, {CalPointEnd.FAngle})");

            double AngleStart;
            double AngleStop;
            try
            {
                AngleStart = CalPointStart.FAngle;
                AngleStop = CalPointEnd.FAngle;
            }
            catch
            {
                Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.CALIBRATION, "FloorMarkerPeakPredictedPixel(): error parsing string to double.");
                return -1;
            }

            // An angle outside the pair is only warned about; the pixel is extrapolated along the
            // same line.
            if (TargetMarkerAngle < AngleStart ||
                TargetMarkerAngle > AngleStop)
            {
                Log.Record(Log.LineViewLogLevel.WARNING, Log.LineViewLogCategory.CALIBRATION, $"FloorMarkerPeakPredictedPixel(): target marker angle ({TargetMarkerAngle}) is outside interpolation range[{AngleStart},{AngleStop}]. Reported angle will be extrapolated and potentially not accurate.");
            }

            //get position of floor marker pixel from calpoints
            int FMPixel = (int)(CalPointStart.FPixel + ((CalPointEnd.FPixel - CalPointStart.FPixel) / (AngleStop - AngleStart)) * (TargetMarkerAngle - AngleStart));

            Log.Record(Log.LineViewLogLevel.WARNING, Log.LineViewLogCategory.CALIBRATION, $"FloorMarkerPeakPredictedPixel(): Returning {FMPixel}");

            return FMPixel;
        }

        /// <summary>
        /// Convenience overload that takes the curve from a camera's calibration data.
        /// </summary>
        public static int FloorMarkerPeakPredictedPixel(double SimulatorWidthInches, double SimulatorHeightInches, double GimbalRecessDepthInches, double HLOInches, double VLOInches, double TargetMarkerDistanceFromFloorCenterInches, CameraCalData camCalData)
        {
            return G3LSCalibration.FloorMarkerPeakPredictedPixel(SimulatorWidthInches, SimulatorHeightInches, GimbalRecessDepthInches, HLOInches, VLOInches, TargetMarkerDistanceFromFloorCenterInches, camCalData.CameraCurve);
        }
        /// <summary>
        /// Computes the floor marker's viewing angle, picks the curve points that bracket it, then
        /// interpolates the pixel. A curve of fewer than three points makes the bracket lookup
        /// throw.
        /// </summary>
        public static int FloorMarkerPeakPredictedPixel(double SimulatorWidthInches, double SimulatorHeightInches, double GimbalRecessDepthInches, double HLOInches, double VLOInches, double TargetMarkerDistanceFromFloorCenterInches, RepeatedField<CalCurvePoint> camCalPoints)
        {
            //get angle that floor marker is seen at
            double angle = G3LSCalibration.CalculateFloorMarkerAngle(SimulatorWidthInches, SimulatorHeightInches, GimbalRecessDepthInches, HLOInches, VLOInches, TargetMarkerDistanceFromFloorCenterInches);
            Tuple<CalCurvePoint, CalCurvePoint> startStopCalPoints = G3LSCalibration.GetStartStopCalPointsFromAngle(camCalPoints, angle);

            //return angle and predicted pixel
            return G3LSCalibration.FloorMarkerPeakPredictedPixel(angle, startStopCalPoints.Item1, startStopCalPoints.Item2);
        }

        /// <summary>
        /// Finds the two consecutive curve points whose angles bracket targetAngle, assuming the
        /// angles ascend along the curve. Below the first angle it returns the first two points,
        /// and above the last angle the last two, so the caller extrapolates from the nearest
        /// segment. Inside the range it takes the first pair with start ≤ target &lt; end.
        /// </summary>
        public static Tuple<CalCurvePoint, CalCurvePoint> GetStartStopCalPointsFromAngle(RepeatedField<CalCurvePoint> cameraCalPoints, double targetAngle)
        {
            CalCurvePoint StartPoint = new CalCurvePoint();
            CalCurvePoint EndPoint = new CalCurvePoint();

            //get cal points that bracket angle
            Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.CALIBRATION, $"GetStartStopCalPointsFromAngle: cameralCalPoints={cameraCalPoints}, targetAngle={targetAngle}");

            // Two or fewer points throw, so callers need at least three.
            if (cameraCalPoints.Count <= 2)
            {
                throw new Exception($"GetStartStopCalPointsFromAngle: Cannot find start/stop points with cal curve of size {cameraCalPoints.Count}");
            }

            //initialize defautl (return of points bracketing curve
            if (targetAngle < cameraCalPoints.ElementAt(0).FAngle)
            {
                StartPoint = cameraCalPoints.ElementAt(0);
                EndPoint = cameraCalPoints.ElementAt(1);
            }
            else if (targetAngle > cameraCalPoints.Last().FAngle)
            {
                StartPoint = cameraCalPoints.ElementAt(cameraCalPoints.Count - 2);
                EndPoint = cameraCalPoints.ElementAt(cameraCalPoints.Count - 1);
            }
            else
            {
                //iteratively look for first point
                for (int pointIdx = 1; pointIdx < (cameraCalPoints.Count); pointIdx++)
                {
                    CalCurvePoint eP = cameraCalPoints.ElementAt(pointIdx);
                    CalCurvePoint sP = cameraCalPoints.ElementAt(pointIdx - 1);

                    // Because the end test is strict, a target exactly equal to the last angle
                    // matches no pair, and both points keep their freshly constructed values.
                    if (sP.FAngle <= targetAngle && eP.FAngle > targetAngle)
                    {
                        StartPoint = sP;
                        EndPoint = eP;
                        break;
                    }
                }
            }

            //log warning if no points found
            if (StartPoint.FAngle == 0 || EndPoint.FAngle == 0)
            {
                Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.CALIBRATION, $"GetStartStopCalPointsFromAngle: Failed to find angle within cameraCalPoints StartPoint.Angle={StartPoint.FAngle}, EndPoint.Angle={EndPoint.FAngle}");
            }

            // The pair is returned even after the error log, so callers get whatever points were
            // chosen.
            Tuple<CalCurvePoint, CalCurvePoint> targetPoints = new Tuple<CalCurvePoint, CalCurvePoint>(StartPoint, EndPoint);
            Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.CALIBRATION, $"GetStartStopCalPointsFromAngle: Returning [(StartPoint.Angle={StartPoint.FAngle}, StartPoint.Pixel={StartPoint.FPixel}), (EndPoint.Angle={EndPoint.FAngle}, EndPoint.Pixel={EndPoint.FPixel})]");
            return targetPoints;
        }

        /// <summary>
        /// Scales every length by 100 and truncates to int (for example 12.345 becomes 1234), then
        /// calls CalculateValuesWithRecess. Marker descriptions carry over unchanged.
        /// </summary>
        public static void CalculateValues_Double(
             double SimulatorWidth, double SimulatorHeight, double RecessDepth, double HLO, double VLO,
             ObservableCollection<WallMarker_Double> UIWallMarkersList,
             ObservableCollection<FloorMarker_Double> UIFloorMarkersList,
            ref G3LSCalibration G3lsCal,
            ref int NumberOfWallMarkers,
            ref int NumberOfFloorMarkers
        )
        {
            int SimulatorWidth_Int = (int)(SimulatorWidth * 100);
            int SimulatorHeight_Int = (int)(SimulatorHeight * 100);
            int RecessDepth_Int = (int)(RecessDepth * 100);
            int HLO_Int = (int)(HLO * 100);
            int VLO_Int = (int)(VLO * 100);

            ObservableCollection<WallMarker_Int> UIWallMarkersList_Int = new ObservableCollection<WallMarker_Int>();
            foreach (WallMarker_Double WM in UIWallMarkersList)
            {
                WallMarker_Int WM_I = new WallMarker_Int(WM.Description, (int)(WM.Height * 100));
                UIWallMarkersList_Int.Add(WM_I);
            }

            ObservableCollection<FloorMarker_Int> UIFloorMarkersList_Int = new ObservableCollection<FloorMarker_Int>();
            foreach (FloorMarker_Double FM in UIFloorMarkersList)
            {
                FloorMarker_Int FM_I = new FloorMarker_Int(FM.Description, (int)(FM.Distance * 100));
                UIFloorMarkersList_Int.Add(FM_I);
            }

            CalculateValuesWithRecess(SimulatorWidth_Int, SimulatorHeight_Int, RecessDepth_Int, HLO_Int, VLO_Int, UIWallMarkersList_Int, UIFloorMarkersList_Int,
                ref G3lsCal,
                ref NumberOfWallMarkers,
                ref NumberOfFloorMarkers
            );
        }

        /// <summary>
        /// Places the cameras and builds each camera's ordered marker list and matching starting
        /// cal curve. Coordinates put the floor center at x 0, the floor at y 0 and the walls at
        /// ±SimulatorWidth/2. Zero heights or distances are skipped, markers are numbered from 1 in
        /// list order, and each cal point takes its marker's index and angle with pixel 0.
        /// </summary>
        public static void CalculateValuesWithRecess(
             int SimulatorWidth, int SimulatorHeight, int RecessDepth, int HLO, int VLO,
             ObservableCollection<WallMarker_Int> UIWallMarkersList,
             ObservableCollection<FloorMarker_Int> UIFloorMarkersList,
            ref G3LSCalibration G3lsCal,
            ref int NumberOfWallMarkers,
            ref int NumberOfFloorMarkers
        )
        {
            //setup camera coordinates xy
            G3lsCal.Cam1.X = G3lsCal.Cam3.X = (SimulatorWidth / 2) - HLO + RecessDepth;
            // Example: width 12000, recess 200, HLO 1000, height 10000 and VLO 800 put Cam1 and
            // Cam3 at x 5200 and Cam2 and Cam4 at x -5200, all four at y 9200.
            Camera master_cam = G3lsCal.Cam1;
            Camera slave_cam = G3lsCal.Cam2;
            G3lsCal.Cam3.Y = G3lsCal.Cam4.Y = SimulatorHeight - VLO;
            master_cam.Y = slave_cam.Y = G3lsCal.Cam3.Y;
            G3lsCal.Cam2.X = G3lsCal.Cam4.X = -G3lsCal.Cam1.X;

            //build list of markers for master
            ObservableCollection<Marker> MarkersList = new ObservableCollection<Marker>();
            int MI = 0;
            foreach (WallMarker_Int WM in UIWallMarkersList)
            {
                if (WM.Height != 0)
                {
                    MI++;
                    // Master wall markers lie on the wall at -SimulatorWidth/2. With the numbers
                    // above, a marker at height 5000 gives atan((9200-5000)/(5200+6000)) ≈ 20.56°.
                    int x_va = (-1 * SimulatorWidth / 2);
                    int y_va = WM.Height;
                    string angle_str = GetCalibrationAngle(master_cam.Y - y_va, master_cam.X - x_va);
                    Marker Marker = new Marker(MI, x_va, y_va, angle_str, false, false);
                    MarkersList.Add(Marker);
                }
            }

            // Wall markers come first, so their count equals the current index.
            NumberOfWallMarkers = MI;
            // Floor markers on the negative side are added in reverse list order, then the center,
            // then the positive side in list order, so each nonzero distance gives two markers.
            for (int fmIndex = UIFloorMarkersList.Count - 1; fmIndex >= 0; fmIndex--)
            {
                FloorMarker_Int FM = UIFloorMarkersList[fmIndex];
                if (UIFloorMarkersList[fmIndex].Distance != 0)
                {
                    MI++;
                    int x_va = (-1 * FM.Distance);
                    int y_va = 0;
                    string angle_str = G3LSCalibration.GetCalibrationAngle(master_cam.Y - y_va, master_cam.X - x_va);
                    Marker Marker = new Marker(MI, x_va, y_va, angle_str, true, false);
                    MarkersList.Add(Marker);
                }
            }

            MI++;
            int center_x_va = 0;
            int center_y_va = 0;
            // The center marker is always added, flagged as on the floor and as the center; with
            // the example numbers its angle is atan(9200/5200) ≈ 60.5°.
            string center_angle_str = GetCalibrationAngle(master_cam.Y - center_y_va, master_cam.X - center_x_va);
            Marker center_Marker = new Marker(MI, 0, 0, center_angle_str, true, true);
            MarkersList.Add(center_Marker);

            foreach (FloorMarker_Int FM in UIFloorMarkersList)
            {
                if (FM.Distance != 0)
                {
                    MI++;
                    int x_va = FM.Distance;
                    int y_va = 0;
                    string angle_str = GetCalibrationAngle(master_cam.Y - y_va, master_cam.X - x_va);
                    Marker Marker = new Marker(MI, x_va, 0, angle_str, true, false);
                    MarkersList.Add(Marker);
                }
            }

            // This count includes the center marker: two nonzero floor distances give 2·2 + 1 = 5.
            NumberOfFloorMarkers = MI - NumberOfWallMarkers;

            //fill camera markers with marker list
            G3lsCal.Cam1.Markers.Clear();
            G3lsCal.Cam3.Markers.Clear();
            // Cam1 and Cam3 receive the same Marker objects, so an Index change made through one
            // camera shows on the other.
            foreach (Marker marker in MarkersList)
            {
                G3lsCal.Cam1.Markers.Add(marker);
                G3lsCal.Cam3.Markers.Add(marker);
            }

            //create initial cal curve for master
            MI = 0;
            G3lsCal.Cam1.CalPoints.Clear();
            G3lsCal.Cam3.CalPoints.Clear();

            foreach (Marker marker in MarkersList)
            {
                MI++;
                // Pixels start at 0, to be filled in later; the angle text is parsed back to a
                // double.
                G3lsCal.Cam1.CalPoints.Add(new CalPoint(MI, 0, marker.Angle));
                G3lsCal.Cam3.CalPoints.Add(new CalPoint(MI, 0, marker.Angle));
            }

            //build list of markers for slave
            ObservableCollection<Marker> SlaveMarkersList = new ObservableCollection<Marker>();
            MI = 0;
            foreach (WallMarker_Int WM in UIWallMarkersList)
            {
                if (WM.Height != 0)
                {
                    MI++;
                    // Slave markers mirror the master's: the wall at +SimulatorWidth/2, the
                    // positive floor side first in reverse order, then the center, then the
                    // negative side. For wall markers both deltas are negative, so a wall marker
                    // at the same height gets the same angle as the master's, for example 20.56°
                    // again.
                    int x_va = (SimulatorWidth / 2);
                    int y_va = WM.Height;
                    string angle_str = GetCalibrationAngle(y_va - slave_cam.Y, slave_cam.X - x_va);
                    Marker Marker = new Marker(MI, x_va, y_va, angle_str, false, false);
                    SlaveMarkersList.Add(Marker);
                }
            }
            for (int fmIndex = UIFloorMarkersList.Count - 1; fmIndex >= 0; fmIndex--)
            {
                FloorMarker_Int FM = UIFloorMarkersList[fmIndex];
                if (UIFloorMarkersList[fmIndex].Distance != 0)
                {
                    MI++;
                    int x_va = FM.Distance;
                    int y_va = 0;
                    string angle_str = GetCalibrationAngle(y_va - slave_cam.Y, slave_cam.X - x_va);
                    Marker Marker = new Marker(MI, x_va, y_va, angle_str, true, false);
                    SlaveMarkersList.Add(Marker);
                }
            }

            MI++;
            center_x_va = 0;
            center_y_va = 0;
            center_angle_str = GetCalibrationAngle(center_y_va - slave_cam.Y, slave_cam.X - center_x_va);
            center_Marker = new Marker(MI, 0, 0, center_angle_str, true, true);
            SlaveMarkersList.Add(center_Marker);

            foreach (FloorMarker_Int FM in UIFloorMarkersList)
            {
                if (FM.Distance != 0)
                {
                    MI++;
                    int x_va = (-1 * FM.Distance);
                    int y_va = 0;
                    string angle_str = GetCalibrationAngle(y_va - slave_cam.Y, slave_cam.X - x_va);
                    Marker Marker = new Marker(MI, x_va, y_va, angle_str, true, false);
                    SlaveMarkersList.Add(Marker);
                }
            }

            //fill camera markers with marker list
            G3lsCal.Cam2.Markers.Clear();
            G3lsCal.Cam4.Markers.Clear();
            // Cam2 and Cam4 share the slave Marker objects in the same way.
            foreach (Marker marker in SlaveMarkersList)
            {
                G3lsCal.Cam2.Markers.Add(marker);
                G3lsCal.Cam4.Markers.Add(marker);
            }

            //create initial cal curve for slave
            MI = 0;
            G3lsCal.Cam2.CalPoints.Clear();
            G3lsCal.Cam4.CalPoints.Clear();

            foreach (Marker marker in SlaveMarkersList)
            {
                MI++;
                G3lsCal.Cam2.CalPoints.Add(new CalPoint(MI, 0, marker.Angle));
                G3lsCal.Cam4.CalPoints.Add(new CalPoint(MI, 0, marker.Angle));
            }
        }
        /// <summary>
        /// Returns atan(DeltaY/DeltaX) in degrees, so within -90..90, as text with four decimals in
        /// the current culture; for example 4200 and 11200 give about 20.556.
        /// </summary>
        public static string GetCalibrationAngle(double DeltaY, double DeltaX)
        {
            return ((Math.Atan(DeltaY / DeltaX) * 180 / 3.1416).ToString("0.0000"));
        }

        /// <summary>
        /// Writes a complete calibration file. It replaces any existing file with the embedded
        /// template, loads it, and overwrites the setup, camera, plane, distance, putting, timeout
        /// and date keys from calibrationData. It then refills each camera section with its curve
        /// points, saves, optionally publishes UpdateMissingPcCalFileEvent, and returns the path.
        /// </summary>
        public static string SaveCalToIniFile(CalibrationData calibrationData, IEventAggregator eventAggregator = null)
        {
            // Create data directory
            string strDirData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Example Sports\G3LS\Calibration");
            if (!Directory.Exists(strDirData))
            {
                Directory.CreateDirectory(strDirData);
            }

            // CAL_FILE_PATH_STRING is already a rooted path, so Path.Combine returns it unchanged
            // and the file lands in the folder created above.
            string m_strFileIni = Path.Combine(strDirData, CAL_FILE_PATH_STRING);
            if (File.Exists(m_strFileIni))
            {
                File.Delete(m_strFileIni);
            }

            // Because writing starts from the template, any key not set below keeps the template's
            // value.
            File.WriteAllBytes(m_strFileIni, Properties.Resources.g3ls_demo_cal);


            FileIniDataParser iniParser = new FileIniDataParser();
            iniParser.Parser.Configuration.CaseInsensitive = true;
            iniParser.Parser.Configuration.AssigmentSpacer = "";

            IniData parsedData = new IniData();
            parsedData = iniParser.ReadFile(m_strFileIni);


            parsedData["SYSTEM SETUP"]["user name"] = Environment.MachineName;
            parsedData["SYSTEM SETUP"]["generated by"] = "LineView Calibration Module";
            // In this format string "/" and ":" stand for the culture's date and time separators.
            parsedData["SYSTEM SETUP"]["date/time"] = string.Format("{0:yyyy/MM/dd_HH:mm}", DateTime.Now);
            parsedData["cameras"]["VLO"] = calibrationData.CameraSettings.VLO.ToString();
            parsedData["cameras"]["HLO"] = calibrationData.CameraSettings.HLO.ToString();
            parsedData["cameras"]["C1 start pixel"] = calibrationData.CameraSettings.C1StartPixel.ToString();
            parsedData["cameras"]["C1 stop pixel"] = calibrationData.CameraSettings.C1StopPixel.ToString();
            parsedData["cameras"]["C2 start pixel"] = calibrationData.CameraSettings.C2StartPixel.ToString();
            parsedData["cameras"]["C2 stop pixel"] = calibrationData.CameraSettings.C2StopPixel.ToString();
            parsedData["cameras"]["C3 start pixel"] = calibrationData.CameraSettings.C3StartPixel.ToString();
            parsedData["cameras"]["C3 stop pixel"] = calibrationData.CameraSettings.C3StopPixel.ToString();
            parsedData["cameras"]["C4 start pixel"] = calibrationData.CameraSettings.C4StartPixel.ToString();
            parsedData["cameras"]["C4 stop pixel"] = calibrationData.CameraSettings.C4StopPixel.ToString();

            // camera cal data
            parsedData["cameras"]["baseline offset"] = calibrationData.CameraSettings.BaselineOffset.ToString();
            parsedData["cameras"]["trigger threshold"] = calibrationData.CameraSettings.TriggerThreshold.ToString();

            //Plane 1 cal data
            parsedData["plane1"]["width"] = calibrationData.Plane1Settings.P1Width.ToString();
            parsedData["plane1"]["height"] = calibrationData.Plane1Settings.P1Height.ToString();
            parsedData["plane1"]["xorigin"] = calibrationData.Plane1Settings.XOrigin.ToString();
            parsedData["plane1"]["recess_depth"] = calibrationData.Plane1Settings.P1GimbalWallRecess.ToString();

            //Plane 3 cal data
            parsedData["plane3"]["height"] = calibrationData.Plane3Settings.P3Height.ToString();
            parsedData["plane3"]["width"] = calibrationData.Plane3Settings.P3Width.ToString();
            parsedData["plane3"]["floor_offset"] = calibrationData.Plane3Settings.P3OffsetFromFloor.ToString();

            //distance between plane cal data
            parsedData["distances"]["p1-p2"] = calibrationData.DistancesSettings.P1P2Distance.ToString();
            parsedData["distances"]["p2-p3"] = calibrationData.DistancesSettings.P2P3Distance.ToString();

            //putting cal data
            parsedData["Putting"]["Roll_P1_Max_Height"] = calibrationData.PuttingSettings.RollP1MaxHeight.ToString();
            parsedData["Putting"]["Roll_P2_Max_Height"] = calibrationData.PuttingSettings.RollP2MaxHeight.ToString();
            parsedData["Putting"]["Roll_Max_Vel"] = calibrationData.PuttingSettings.RollMaxVelocity.ToString();

            //timeout features cal data

            parsedData["Timeouts"]["plane"] = calibrationData.TimeoutSettings.SamePlaneTimeoutMilliseconds.ToString();
            parsedData["Timeouts"]["event"] = calibrationData.TimeoutSettings.FullShotTimeoutMilliseconds.ToString();
            parsedData["Timeouts"]["CameraSyncInTicks"] = calibrationData.TimeoutSettings.CameraSyncInTicks.ToString();

            //save calibration date time
            parsedData["Calibration Date"]["calibrationDateTime"] = calibrationData.CalibrationDate.ToString().Replace("\"","");

            // Each camera section is emptied and refilled, and each must already exist in the
            // template. The points count comes from NumCameraCurvePoints, while the point_N keys
            // below come from the actual curve, numbered from 1 as "pixel,angle".
            parsedData.Sections["camera1"].RemoveAllKeys();
            parsedData["camera1"]["points"] = calibrationData.Camera1CalData.NumCameraCurvePoints.ToString();

            parsedData.Sections["camera2"].RemoveAllKeys();
            parsedData["camera2"]["points"] = calibrationData.Camera2CalData.NumCameraCurvePoints.ToString();

            parsedData.Sections["camera3"].RemoveAllKeys();
            parsedData["camera3"]["points"] = calibrationData.Camera3CalData.NumCameraCurvePoints.ToString();

            parsedData.Sections["camera4"].RemoveAllKeys();
            parsedData["camera4"]["points"] = calibrationData.Camera4CalData.NumCameraCurvePoints.ToString();

            // Example: a curve of (100, 60.5) then (300, 80) writes point_1=100,60.5 and
            // point_2=300,80.
            int camPointIndex = 1;
            foreach (CalCurvePoint point in calibrationData.Camera1CalData.CameraCurve)
                parsedData["camera1"][$"point_{camPointIndex++}"] = $"{point.FPixel},{point.FAngle}";

            camPointIndex = 1;
            foreach (CalCurvePoint point in calibrationData.Camera2CalData.CameraCurve)
                parsedData["camera2"][$"point_{camPointIndex++}"] = $"{point.FPixel},{point.FAngle}";

            camPointIndex = 1;
            foreach (CalCurvePoint point in calibrationData.Camera3CalData.CameraCurve)
                parsedData["camera3"][$"point_{camPointIndex++}"] = $"{point.FPixel},{point.FAngle}";

            camPointIndex = 1;
            foreach (CalCurvePoint point in calibrationData.Camera4CalData.CameraCurve)
                parsedData["camera4"][$"point_{camPointIndex++}"] = $"{point.FPixel},{point.FAngle}";

            iniParser.WriteFile(m_strFileIni, parsedData, null);

            // notify updateMissingPcCalFileEvent
            if (eventAggregator != null)
            {
                // Publishes only when an aggregator is passed; the save itself does not depend on
                // it.
                eventAggregator.GetEvent<UpdateMissingPcCalFileEvent>().Publish();
            }

            return CAL_FILE_PATH_STRING;
        }

        /// <summary>
        /// Passes the request's CalibrationData to the overload below; its bool result is dropped.
        /// </summary>
        public static void UpdateCalibrationDataFromDeprecatedFields(ref SetSystemCalibrationRequest setSystemCalibrationRequest)
        {
            CalibrationData calData = setSystemCalibrationRequest.CalibrationData;
            UpdateCalibrationDataFromDeprecatedFields(ref calData);
        }

        /// <summary>
        /// <para>
        /// Fills the current fields from their deprecated counterparts (and vice versa) when they are zero.
        /// CalibrationData:
        /// * BaselineOffset -> Threshold
        /// * TriggerThreshold -> MinPixelLength
        /// * SamePlaneTimeoutMilliseconds -> PlaneInMilliseconds
        /// * FullShotTimeoutMilliseconds -> EventInMilliseconds
        /// </para>
        /// </summary>
        /// <param name="calData">G3LS Calibration Data</param>
        /// <returns>True, if values were updated</returns>
        public static bool UpdateCalibrationDataFromDeprecatedFields(ref CalibrationData calData)
        {
            bool valueUpdated = false;

            // The four checks starting here fill the current fields and set the return flag,
            // treating a current value of 0 as unset. For example, TriggerThreshold 0 with
            // MinPixelLength 12 becomes 12.
            if (calData.CameraSettings.BaselineOffset == 0)
            {
                //this value had never been configuirable
                calData.CameraSettings.BaselineOffset = Constants.DEFAULT_BASELINE_OFFSET;
                valueUpdated = true;
            }

            if (calData.CameraSettings.TriggerThreshold == 0)
            {
                calData.CameraSettings.TriggerThreshold = calData.CameraSettings.MinPixelLength;
                valueUpdated = true;
            }

            if (calData.TimeoutSettings.SamePlaneTimeoutMilliseconds == 0)
            {
                calData.TimeoutSettings.SamePlaneTimeoutMilliseconds = calData.TimeoutSettings.PlaneInMilliseconds;
                valueUpdated = true;
            }

            if (calData.TimeoutSettings.FullShotTimeoutMilliseconds == 0)
            {
                calData.TimeoutSettings.FullShotTimeoutMilliseconds = calData.TimeoutSettings.EventInMilliseconds;
                valueUpdated = true;
            }

            // These lines fill the deprecated fields from the current ones. They run after the
            // forward fill, so Threshold picks up the defaulted BaselineOffset, and they do not
            // set the flag. If both fields of a pair are 0, both stay 0.
            if (calData.CameraSettings.Threshold == 0) { calData.CameraSettings.Threshold = calData.CameraSettings.BaselineOffset; }
            if (calData.CameraSettings.MinPixelLength == 0) { calData.CameraSettings.MinPixelLength = calData.CameraSettings.TriggerThreshold; }
            if (calData.TimeoutSettings.PlaneInMilliseconds == 0) { calData.TimeoutSettings.PlaneInMilliseconds = calData.TimeoutSettings.SamePlaneTimeoutMilliseconds; }
            if (calData.TimeoutSettings.EventInMilliseconds == 0) { calData.TimeoutSettings.EventInMilliseconds = calData.TimeoutSettings.FullShotTimeoutMilliseconds; }

            // As of 2.1.3 Scaling Factor Y values were added
            if (calData.Plane1Settings == null) { calData.Plane1Settings = new Plane1Settings(); }
            // The Y scaling factors are overwritten with defaults on every call, whatever they
            // held before, without setting the flag.
            calData.Plane1Settings.P1ScalingFactorY = Constants.DEFAULT_P1_SCALING_FACTORY_Y;
            if (calData.Plane2Settings == null) { calData.Plane2Settings = new Plane2Settings(); }
            calData.Plane2Settings.P2ScalingFactorY = Constants.DEFAULT_P2_SCALING_FACTORY_Y;

            // if tracksSpeedAdjustor is zero in calData, set the default
            // prevents changes in swing speed
            if (calData.BallSpeedSettings.TracksSpeedAdjustor == 0)
            {
                // Zero counts as unset here too, and this change does set the flag.
                calData.BallSpeedSettings.TracksSpeedAdjustor = Constants.DEFAULT_TRACKS_SPEED_ADJUSTOR;
                valueUpdated = true;
            }

            return valueUpdated;
        }
    }
}
