/*
 * Checks a live line-scan profile against a reference profile for each camera and records pass or
 * fail. Initialize must run first: it stores the INI section name, loads the settings from
 * LineView.ini and writes the file back, then creates the cameras, the low-pass filter and the
 * scan ranges that the comparisons read. Compare then takes a camera whose LinePeaksPlot and
 * ReferencePeaksPlot have been filled. It finds peaks in both plots and matches them in order by
 * position and amplitude. It also checks the signal level pixel by pixel over a range, after
 * optional filtering. Results land in the Camera's flags, fault numbers and debug texts, which
 * ResultMessage summarises. All settings are static and shared by every camera.
 */
using static Torbenia.LineScan.LineView.Core.G3LSAlignment;
using IniParser;
using IniParser.Exceptions;
using IniParser.Model;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices.ComTypes;

namespace Torbenia.LineScan.LineView.Core
{
    public static class G3LSProfileCompare
    {
        //==========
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
            /// Parses "start,end" text: "200,1200" gives Start 200 and End 1200. Whitespace around
            /// each number is accepted, anything after a second comma is ignored, and text without
            /// a comma makes the [1] access throw.
            /// </summary>
            public ScanRange(string Range)
            {
                string[] Range_split = Range.Split(new char[] { ',' });
                Start = int.Parse(Range_split[0]);
                End = int.Parse(Range_split[1]);
            }
        }

        //==========
        public class Peak
        {
            /// <summary>
            /// Position of the peak in the line, counted by point order, not by the plot's X value.
            /// </summary>
            public int Pixel;
            /// <summary>
            /// Sample value at Pixel, truncated to int by FindPeaks.
            /// </summary>
            public int Amplitude;

            public Peak(int NewPixelValue, int NewAmplitudeValue)
            {
                Pixel = NewPixelValue;
                Amplitude = NewAmplitudeValue;
            }
        }

        //==========
        public class Camera
        {
            /// <summary>
            /// Compare replaces both peak lists with fresh ones from FindPeaks on each run, so
            /// holding a reference to an old list will not show new results.
            /// </summary>
            public List<Peak> LinePeaks { get; set; } = new List<Peak>();
            public List<Peak> ReferencePeaks { get; set; } = new List<Peak>();

            /// <summary>
            /// The live profile, one point per pixel; the comparisons index Points by position, so
            /// the order of points matters and X is ignored.
            /// </summary>
            public LineSeries LinePeaksPlot = new LineSeries();
            public LineSeries ReferencePeaksPlot { get; set; } = new LineSeries();

            public string ResultMessage()
            {
                string ResultMsg;

                // A location suffix is added only for a test that failed and is enabled. With peak
                // 3 and pixel 57 both failing, the result is "FAIL @ Peak 3 @ Pixel 57". With both
                // tests disabled, "ALL TESTS DISABLED" replaces PASS or FAIL.
                string PeakFail = PeakTestPassed ? "" : $" @ Peak {FaultingPeakNumber}" ;
                string SignalFail = SignalLevelTestPassed ? "" : $" @ Pixel {FaultingPixelNumber}" ;

                string FailMessage = "FAIL";
                FailMessage += G3LSProfileCompare.UsePeakComparison ? PeakFail : "";
                FailMessage += G3LSProfileCompare.UseLSignalLevelComparison ? SignalFail : "";

                ResultMsg = TestPassed ? "PASS" : FailMessage;
                ResultMsg = (!G3LSProfileCompare.UsePeakComparison & !G3LSProfileCompare.UseLSignalLevelComparison) ? "ALL TESTS DISABLED" : ResultMsg;

                return ResultMsg;
            }

            /// <summary>
            /// Both results start false, so a new Camera reports FAIL until Compare has set them.
            /// </summary>
            private bool _peakTestPassed = false;
            private bool _signalTestPassed = false;
            /// <summary>
            /// True only when both results are true. Each setter forces the other result to true
            /// when that other test is disabled, so a run with one test off can still pass. For
            /// example, with peaks off, setting SignalLevelTestPassed to true also sets
            /// _peakTestPassed to true.
            /// </summary>
            public bool TestPassed
            {
                get { return (PeakTestPassed & SignalLevelTestPassed); }
            }

            public bool PeakTestPassed
            {
                get { return _peakTestPassed; }
                set { 
                    _peakTestPassed = value; 
                    _signalTestPassed = UseLSignalLevelComparison ? _signalTestPassed : true;  //if we disabled SignalLevelTest, pass it.
                }
            }

            public bool SignalLevelTestPassed
            {
                get { return _signalTestPassed; }
                set { 
                    _signalTestPassed = value; 
                    _peakTestPassed = UsePeakComparison ? _peakTestPassed : true;  //if we disabled PeakTest, pass it.
                }
            }

            

            /// <summary>
            /// Set only when the signal test fails and never cleared on a pass, so it is meaningful
            /// only while SignalLevelTestPassed is false.
            /// </summary>
            public int FaultingPixelNumber { get; set; }
            /// <summary>
            /// One-based index of the first mismatched peak pair, or -1 when the peak counts
            /// differ; a later pass does not clear it.
            /// </summary>
            public int FaultingPeakNumber { get; set; }

            /// <summary>
            /// Filled by PeaksCompare with either the failing pair's values or the reason no
            /// pairing was possible.
            /// </summary>
            public string PeaksDebugMessage { get; set; }
            public string SignalDebugMessage { get; set; }
        }

        //==========
        public static int PlotRange { get; set; } = 1500; //need this value publicly available
        /// <summary>
        /// Like the other settings here, this default is replaced by ReadIniParameters when the INI
        /// has the key, and is written into the INI when the section is missing.
        /// </summary>
        public static int LineLength { get; set; } = 2048;

        /// <summary>
        /// Ranges are kept as "start,end" text so they round-trip through the INI unchanged;
        /// Initialize turns them into ScanRange objects only after the file has been read.
        /// </summary>
        private static string SIGNAL_LEVEL_SCAN_RANGE { get; set; } = "10,200";
        /// <summary>
        /// Largest allowed absolute difference between the filtered live sample and the filtered
        /// reference sample at one pixel.
        /// </summary>
        private static int SignalLevelTolerance { get; set; } = 4;

        private static string PEAK_SCAN_RANGE { get; set; } = "200,1200";
        /// <summary>
        /// Number of samples in each window that FindPeaks compares a candidate with; it is also
        /// how far the scan skips ahead after a peak is found.
        /// </summary>
        private static int PeakDetectionHalfWidth { get; set; } = 8;
        /// <summary>
        /// Minimum height a non-clipped peak must reach above the averaged level of its
        /// neighbouring windows.
        /// </summary>
        private static int PeakDetectionMinAmplitude { get; set; } = 12;
        /// <summary>
        /// Largest pixel offset allowed between a live peak and its paired reference peak.
        /// </summary>
        private static int PeakLocationTolerance { get; set; } = 4;
        /// <summary>
        /// Amplitude margin for a paired peak; how it applies depends on AllowLargerPeaks.
        /// </summary>
        private static int PeakAmplitudeTolerance { get; set; } = 15;

        /// <summary>
        /// IIR low-pass coefficient: each output moves this fraction of the way from the previous
        /// output toward the new sample.
        /// </summary>
        private static double FilterWeight { get; set; } = 0.6;
        /// <summary>
        /// Turns filtering in SignalLevelCompare on or off; the filter type itself is always
        /// IIR_LP, as set by Initialize.
        /// </summary>
        private static bool UseLPFilter { get; set; } = true;
        private static bool UsePeakComparison { get; set; } = true;
        /// <summary>
        /// When true, a live peak fails on amplitude only by being too small; when false, a
        /// difference in either direction beyond the tolerance fails.
        /// </summary>
        private static bool AllowLargerPeaks { get; set; } = true;
        private static bool UseLSignalLevelComparison { get; set; } = true;

        /// <summary>
        /// Read from the INI and written back to it like the other settings.
        /// </summary>
        public static int GUIRefreshRate { get; set; } = 10;

        private static ScanRange SignalLevelScanRange { get; set; }
        /// <summary>
        /// Null until Initialize builds it from PEAK_SCAN_RANGE; FindPeaks dereferences it, so peak
        /// comparison needs Initialize first.
        /// </summary>
        public static ScanRange PeakScanRange { get; set; }

        /// <summary>
        /// Name of the INI section to read, also used as the title of every message box shown here.
        /// </summary>
        private static string INIHeader { get; set; }

        //==========
        public static Camera Cam1;
        /// <summary>
        /// Cam1 to Cam3 are created only by Initialize and stay null before it runs.
        /// </summary>
        public static Camera Cam2;
        public static Camera Cam3;
        
        //==========
        public static string LENS_ALIGNMENT_HEADER_STRING = "Lens_Align_Mode";
        public static string FULL_CAMERA_ASSEMBLY_HEADER_STRING = "Full_Camera_Assembly";
        public static string HUB_FUNCTIONAL_TEST_HEADER_STRING = "Hub_Functional_Test";
        //==========
        public static Camera Cam4 = new Camera();

        //==========
        private static Filters Filter { get; set; }
        /// <summary>
        /// Applies one selected discrete filter to a series in place. The series' points are
        /// replaced with filtered values, and X is reset to the point index.
        /// </summary>
        private class Filters
        {
            public enum FilterTypes 
            {
                NONE,
                IIR_LP,
                FIR_LP3,
                FIR_LP5,
                IIR_HP,
                FIR_HP3,
                FIR_HP5
            };

            public Filters(FilterTypes NewFilterType, double NewFilterWeight)
            {
                FilterType = NewFilterType;
                FilterWeight = NewFilterWeight;
            }

            public FilterTypes FilterType { get; set; }
            public double FilterWeight { get; set; }

            //Discrete filter functions
            private double IIR_LP_Filter(double y_1, double x, double coef)
            {
                // With coef 0.6, a previous output of 100 and a sample of 200, the result is 100 +
                // 0.6 * 100 = 160.
                return y_1 + coef * (x - y_1);
            }
            private double IIR_HP_Filter(double y_1, double x, double x_1, double coef)
            {
                // Passes the sample-to-sample change plus a scaled copy of the previous output, so
                // a constant input decays toward zero when coef is below 1.
                return coef * (y_1 + x - x_1);
            }
            private double FIR_LP3_Filter(double y_1, double x, double y_plus1)
            {
                double cn_minus1 = 0.25, cn_0 = 0.5, cn_plus1 = 0.25; //theoretical coef of resultant window
                // The weights sum to 1, so a flat run of 100 stays 100 while a single spike is
                // spread over three points.
                return cn_minus1 * y_1 + cn_0 * x + cn_plus1 * y_plus1;
            }
            private double FIR_LP5_Filter(double y_1, double y_2, double x, double y_plus1, double y_plus2)
            {
                double cn_minus2 = 0.0625, cn_minus1 = 0.25, cn_0 = 0.375, cn_plus1 = 0.25, cn_plus2 = 0.0625; //theoretical coef of resultant window
                return cn_minus2 * y_2 + cn_minus1 * y_2 + cn_0 * x + cn_plus1 * y_plus1 + cn_plus2 * y_plus2;
            }
            private double FIR_HP3_Filter(double y_1, double x, double y_plus1)
            {
                double cn_minus1 = -0.125, cn_0 = 0.5, cn_plus1 = -0.125; //theoretical coef of resultant window
                return cn_minus1 * y_1 + cn_0 * x + cn_plus1 * y_plus1;
            }
            private double FIR_HP5_Filter(double y_1, double y_2, double x, double y_plus1, double y_plus2)
            {
                double cn_minus2 = -0.03125, cn_minus1 = -0.0625, cn_0 = 0.375, cn_plus1 = -0.0625, cn_plus2 = -0.03125; //theoretical coef of resultant window
                return cn_minus2 * y_2 + cn_minus1 * y_2 + cn_0 * x + cn_plus1 * y_plus1 + cn_plus2 * y_plus2;
            }


            /// <summary>
            /// The points are copied out first and the series is then rebuilt, so the FIR cases
            /// read original neighbours from the copy while the IIR cases carry their state from
            /// the previous output.
            /// </summary>
            public void ApplyFilters(LineSeries TargetSeries)
            {
                // With NONE the series is left untouched, including its original X values.
                if(FilterType == FilterTypes.NONE)
                {
                    return;
                }

                DataPoint[] RefPoints = TargetSeries.Points.ToArray();
                TargetSeries.Points.Clear();

                double Y = 0;
                double Y_1 = 0;
                double OriginalY_1 = 0;
                double Y_plus1 = 0;

                //apply filter
                for (int i = 0; i < RefPoints.Length; i++)
                {
                    // Despite its name, Y_plus1 holds the current sample here; the FIR cases read
                    // their neighbours straight from RefPoints.
                    Y_plus1 = RefPoints[i].Y;
                    switch (FilterType)
                    {
                        case FilterTypes.IIR_LP:
                            if (i == 0)
                            {
                                // The filter starts from zero, so the first output is only the
                                // weighted sample. With weight 0.6 and samples 100, 100, the
                                // outputs are 60 and then 60 + 0.6 * 40 = 84.
                                Y = Y_plus1 * FilterWeight;
                                Y_1 = Y; //for the next iteration
                            }
                            else
                            {
                                Y = IIR_LP_Filter(Y_1, Y_plus1, FilterWeight); //remember y_n-1 is from the last iteration
                                Y_1 = Y;
                            }
                            break;
                        case FilterTypes.IIR_HP:
                            if (i == 0)
                            {
                                // The high-pass passes the first sample through unchanged and
                                // remembers it as the previous input.
                                Y = Y_plus1;
                                OriginalY_1 = Y_plus1; //for the next iteration
                                Y_1 = Y;
                            }
                            else
                            {
                                Y = IIR_HP_Filter(Y_1, Y_plus1, OriginalY_1, FilterWeight);
                                OriginalY_1 = Y_plus1;
                                Y_1 = Y;
                            }
                            break;
                        case FilterTypes.FIR_LP3:
                            // At the edges there is no full window, so Y keeps its last value: 0
                            // for the first point, and the previous output for the final point.
                            if (i > 0 && i < RefPoints.Length-1)
                            {
                                Y = FIR_LP3_Filter(RefPoints[i - 1].Y, RefPoints[i].Y, RefPoints[i + 1].Y);
                            }
                            break;
                        case FilterTypes.FIR_LP5:
                            // Here the first two outputs are 0 and the last two repeat the last
                            // computed value.
                            if (i > 1 && i < RefPoints.Length - 2)
                            {
                                Y = FIR_LP5_Filter(RefPoints[i - 2].Y, RefPoints[i - 1].Y, RefPoints[i].Y, RefPoints[i + 1].Y, RefPoints[i + 2].Y);
                            }
                            break;
                        case FilterTypes.FIR_HP3:
                            if (i > 0 && i < RefPoints.Length - 1)
                            {
                                Y = FIR_HP3_Filter(RefPoints[i - 1].Y, RefPoints[i].Y, RefPoints[i + 1].Y);
                            }
                            break;
                        case FilterTypes.FIR_HP5:
                            if (i > 1 && i < RefPoints.Length - 2)
                            {
                                Y = FIR_HP5_Filter(RefPoints[i - 2].Y, RefPoints[i - 1].Y, RefPoints[i].Y, RefPoints[i + 1].Y, RefPoints[i + 2].Y);
                            }
                            break;
                    }
                    // X is rewritten as the point index, so any original X spacing is lost.
                    TargetSeries.Points.Add(new DataPoint(Convert.ToDouble(i), Y));
                }
            }
        }

        //==========
        public static void Initialize(string NewINIHeader)
        {
            // The header must be set before reading, because ReadIniParameters looks up this
            // section and creates it if it is missing.
            INIHeader = NewINIHeader;
            ReadIniParameters();

            // Initialize replaces all four cameras, so any results or plots held in the previous
            // Camera objects are dropped.
            Cam1 = new Camera();
            Cam2 = new Camera();
            Cam3 = new Camera();
            Cam4 = new Camera();
            // The filter is built after the INI read, so the configured LP_FILTER_WEIGHT takes
            // effect; a weight changed later is not seen by this Filter.
            Filter = new Filters(Filters.FilterTypes.IIR_LP, FilterWeight);
            // The range strings are parsed after the INI read for the same reason; a malformed
            // range from the file throws here, out of Initialize.
            PeakScanRange = new ScanRange(PEAK_SCAN_RANGE);
            SignalLevelScanRange = new ScanRange(SIGNAL_LEVEL_SCAN_RANGE);

            Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.LIFETIME, "G3LSProfileCompare completed initialization with header: " + NewINIHeader);
        }

        //==========
        private static void ReadIniParameters()
        {
            // Settings live in a fixed subfolder of CommonApplicationData, which is created if it
            // is missing so that the final write has somewhere to go.
            string ProfileCompareINIPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"EltaZa\G3LS");
            if (!Directory.Exists(ProfileCompareINIPath))
            {
                Directory.CreateDirectory(ProfileCompareINIPath);
            }
            string ProfileCompareINIFile = Path.Combine(ProfileCompareINIPath, "LineView.ini");

            var parser = new FileIniDataParser();
            // Section and key lookups ignore case, and keys are written as KEY=VALUE with no
            // spaces around the equals sign.
            parser.Parser.Configuration.CaseInsensitive = true;
            parser.Parser.Configuration.AssigmentSpacer = "";

            // An empty IniData makes a missing file behave like a missing section: defaults are
            // added below and the final write creates the file.
            IniData data = new IniData();
            if (File.Exists(ProfileCompareINIFile))
            {
                try
                {
                    data = parser.ReadFile(ProfileCompareINIFile);
                }
                catch (Exception ex)
                {
                    Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.LIFETIME, "G3LSProfileCompare -> Error parsing INI file: " + ex.Message);
                    MessageBox.Show($"Error parsing settings file: \n\n{ex.Message}\n\nContact Brightfield Sports for more information.", INIHeader, MessageBoxButton.OK, MessageBoxImage.Error);
                    // After a parse error nothing is read and nothing is written, so every setting
                    // keeps its built-in default and the file is left as it was.
                    return;
                }
            }

            // When the section is missing, the current defaults are put into data, so the reads
            // below get the same values back and WriteFile saves the new section.
            if (!data.Sections.ContainsSection(INIHeader))
            {
                Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.LIFETIME, "G3LSProfileCompare -> No INI header found \"" + INIHeader + "\": will attempt creating header.");
                try
                {
                    Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.LIFETIME, "G3LSProfileCompare -> No INI header found \"" + INIHeader + "\", adding because in debug mode");
                    // Booleans are written through bool.ToString as "True" or "False", which is
                    // what the private ParseBool below expects.
                    data[INIHeader]["USE_PEAK_COMPARISON"] = UsePeakComparison.ToString();
                    data[INIHeader]["ALLOW_LARGER_PEAKS"] = AllowLargerPeaks.ToString();
                    data[INIHeader]["USE_SIGNAL_LEVEL_COMPARISON"] = UseLSignalLevelComparison.ToString();
                    data[INIHeader]["USE_LP_FILTER"] = UseLPFilter.ToString();
                    // The weight is written with two decimals in the current culture, for example
                    // "0.60" or "0,60"; the private ParseDouble reads it back with the same
                    // culture.
                    data[INIHeader]["LP_FILTER_WEIGHT"] = String.Format("{0:0.00}", FilterWeight);
                    data[INIHeader]["LINE_LENGTH"] = LineLength.ToString();
                    data[INIHeader]["PLOT_RANGE"] = PlotRange.ToString();
                    data[INIHeader]["PEAK_SCAN_RANGE"] = PEAK_SCAN_RANGE;
                    data[INIHeader]["PEAK_DETECTION_HALF_WIDTH"] = PeakDetectionHalfWidth.ToString();
                    data[INIHeader]["PEAK_DETECTION_MIN_AMPLITUDE"] = PeakDetectionMinAmplitude.ToString();
                    data[INIHeader]["PEAK_AMPLITUDE_TOLERANCE"] = PeakAmplitudeTolerance.ToString();
                    data[INIHeader]["PEAK_LOCATION_TOLERANCE"] = PeakLocationTolerance.ToString();
                    data[INIHeader]["SIGNAL_LEVEL_SCAN_RANGE"] = SIGNAL_LEVEL_SCAN_RANGE;
                    data[INIHeader]["SIGNAL_LEVEL_TOLERANCE"] = SignalLevelTolerance.ToString();
                    data[INIHeader]["GUI_REFRESH_RATE"] = GUIRefreshRate.ToString();
                }
                catch
                {
                    Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.LIFETIME, "G3LSProfileCompare -> Error crating INI header \"" + INIHeader + "\": showing waring");
                    MessageBox.Show("Settings file present but header is missing.\n" +
                                     "Error creating default header.\n\n" +
                                     "You may need to reinstall this application.\n\n" +
                                     "Contact Brightfield Sports for more information.", INIHeader, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }

            try
            {
                Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.LIFETIME, "G3LSProfileCompare -> found INI header \"" + INIHeader + "\".");
                // A missing key reads as null and keeps the current value, so a partial section
                // works. A malformed value throws into the catch below: settings before it are
                // already updated, those after it keep their defaults, and the file is not
                // written.
                UsePeakComparison = ParseBool(data[INIHeader]["USE_PEAK_COMPARISON"], UsePeakComparison);
                AllowLargerPeaks = ParseBool(data[INIHeader]["ALLOW_LARGER_PEAKS"], AllowLargerPeaks);
                UseLSignalLevelComparison = ParseBool(data[INIHeader]["USE_SIGNAL_LEVEL_COMPARISON"], UseLSignalLevelComparison);
                UseLPFilter = ParseBool(data[INIHeader]["USE_LP_FILTER"], UseLPFilter);
                FilterWeight = ParseDouble(data[INIHeader]["LP_FILTER_WEIGHT"], FilterWeight);
                LineLength = ParseInt(data[INIHeader]["LINE_LENGTH"], LineLength);
                PlotRange = ParseInt(data[INIHeader]["PLOT_RANGE"], PlotRange);
                PEAK_SCAN_RANGE = ParseString(data[INIHeader]["PEAK_SCAN_RANGE"], PEAK_SCAN_RANGE);
                PeakDetectionHalfWidth = ParseInt(data[INIHeader]["PEAK_DETECTION_HALF_WIDTH"], PeakDetectionHalfWidth);
                PeakDetectionMinAmplitude = ParseInt(data[INIHeader]["PEAK_DETECTION_MIN_AMPLITUDE"], PeakDetectionMinAmplitude);
                PeakAmplitudeTolerance = ParseInt(data[INIHeader]["PEAK_AMPLITUDE_TOLERANCE"], PeakAmplitudeTolerance);
                PeakLocationTolerance = ParseInt(data[INIHeader]["PEAK_LOCATION_TOLERANCE"], PeakLocationTolerance);
                SIGNAL_LEVEL_SCAN_RANGE = ParseString(data[INIHeader]["SIGNAL_LEVEL_SCAN_RANGE"], SIGNAL_LEVEL_SCAN_RANGE);
                SignalLevelTolerance = ParseInt(data[INIHeader]["SIGNAL_LEVEL_TOLERANCE"], SignalLevelTolerance);
                GUIRefreshRate = ParseInt(data[INIHeader]["GUI_REFRESH_RATE"], GUIRefreshRate);
                
                // The file is rewritten as ASCII on every successful load, which also saves any
                // defaults added above.
                parser.WriteFile(ProfileCompareINIFile, data, Encoding.ASCII);
            }
            catch
            {
                MessageBox.Show("File and header are present but failed to read or write to file.\n\n" +
                                "You may need to reinstall this application.\n\n" +
                                "Contact Brightfield Sports for more information.", INIHeader, MessageBoxButton.OK, MessageBoxImage.Information);
                Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.LIFETIME, "G3LSProfileCompare -> failed to read or write to INI");
            }
        }

        //==========
        private static int ParseInt(string iniParsedData, int defaultIntValue)
        {
            int iniParsedDataInt = 0;
            if (iniParsedData == null)
            {
                iniParsedDataInt = defaultIntValue;
            }
            else
            {
                // Unlike the helper class, failures here are caught by the caller's try block in
                // ReadIniParameters.
                iniParsedDataInt = int.Parse(iniParsedData);
            }

            return (iniParsedDataInt);
        }

        //==========
        private static bool ParseBool(string iniParsedData, bool defaultBoolValue)
        {
            bool iniParsedDataBool = false;
            if (iniParsedData == null) 
            { 
                iniParsedDataBool = defaultBoolValue;
            }
            else
            {
                // Unlike G3LSIniParserHelper.ParseBool, this expects "True" or "False" in any case
                // and throws on "1" or "0".
                iniParsedDataBool = bool.Parse(iniParsedData);
            }

            return (iniParsedDataBool);
        }

        //==========
        private static double ParseDouble(string iniParsedData, double defaultDoubleValue)
        {
            double iniParsedDataDouble = 0;
            if (iniParsedData == null)
            {
                iniParsedDataDouble = defaultDoubleValue;
            }
            else
            {
                // Uses the current culture, unlike the helper's invariant parse; this matches how
                // LP_FILTER_WEIGHT is written above.
                iniParsedDataDouble = double.Parse(iniParsedData);
            }

            return (iniParsedDataDouble);
        }

        //==========
        private static string ParseString(string iniParsedData, string defaultStringValue)
        {
            string iniParsedDataString = "";
            if (iniParsedData == null)
            {
                iniParsedDataString = defaultStringValue;
            }
            else
            {
                iniParsedDataString = iniParsedData;
            }

            return (iniParsedDataString);
        }

        //==========
        public static void Compare(Camera TargetCamera)
        {
            // A disabled test is not run here; its flag still becomes true through the other
            // test's setter, as described in Camera.
            if(UsePeakComparison)
            {
                // Peaks are found again from the plots on every call, and the old lists are
                // cleared before being replaced.
                TargetCamera.LinePeaks.Clear();
                TargetCamera.LinePeaks = FindPeaks(TargetCamera.LinePeaksPlot);
                TargetCamera.ReferencePeaks.Clear();
                TargetCamera.ReferencePeaks = FindPeaks(TargetCamera.ReferencePeaksPlot);
                PeaksCompare(TargetCamera);
            }

            // The signal test runs whatever the peak result was, so one call can record both
            // failures.
            if(UseLSignalLevelComparison)
            {
                SignalLevelCompare(TargetCamera);
            }
        }

        //==========
        private static List<Peak> FindPeaks(LineSeries TargetOxyPlotLine)
        {
            // Y values are truncated to int and stored by position, so pixel numbers mean
            // positions in Points.
            int[] _LineIntArray = new int[TargetOxyPlotLine.Points.Count];
            int _Index = 0;
            foreach (var i in TargetOxyPlotLine.Points)
            {
                _LineIntArray[_Index] = (int)i.Y;
                _Index++;
            }

            List<Peak> _Peaks = new List<Peak>();

            // An inverted range gives no peaks, which PeaksCompare then reports as "No signal
            // peaks." or " No reference peaks."
            if (PeakScanRange.Start > PeakScanRange.End)
            {
                return _Peaks;
            }

            int ScanEnd = PeakScanRange.End;
            if (ScanEnd == 0 || ScanEnd > _LineIntArray.Length)
            {
                // Only this scan is cut to the line; the shared PeakScanRange stays as set.
                ScanEnd = _LineIntArray.Length;
            }

            int Length = _LineIntArray.Length;
            // The candidate peak is always CurrentPixelNumber + 1. The loop stops at Length - 2 so
            // that index is valid, and End is inclusive.
            for (int CurrentPixelNumber = Math.Max(PeakScanRange.Start, 0); CurrentPixelNumber <= Math.Min(ScanEnd, (Length - 2)); CurrentPixelNumber++)
            {
                //check if there is a LocalMax:  y_x < y_x+1 | y_x+1 > y_x+2
                if (_LineIntArray[CurrentPixelNumber + 1] > _LineIntArray[CurrentPixelNumber])
                {
                    // A run of 255s counts as one peak at its middle. For 255 at indices 10 to 13
                    // and 200 at 14, N reaches 4, the peak is put at 10 + 2 = 12, and scanning
                    // resumes at 15. A run of 255 that lasts to the end of the line adds no peak.
                    if (_LineIntArray[CurrentPixelNumber + 1] == 255) //clipped signal peak
                    {
                        int N = 0;
                        do
                        {
                            N++;
                            if (_LineIntArray[Math.Min(CurrentPixelNumber + 1 + N, Length - 1)] < 255)
                            {
                                if (N > 1)
                                {
                                    int MiddleIndex = Convert.ToInt32((CurrentPixelNumber + 1) + Math.Max(N / 2, 1));
                                    _Peaks.Add(new Peak(MiddleIndex, _LineIntArray[MiddleIndex]));
                                    CurrentPixelNumber = Math.Min(CurrentPixelNumber + 1 + N, Length - 1); //jump to last/latest observation of 255
                                    break;
                                }
                                else
                                {
                                    _Peaks.Add(new Peak(CurrentPixelNumber + 1, _LineIntArray[CurrentPixelNumber + 1]));
                                    CurrentPixelNumber = Math.Min(CurrentPixelNumber + 2, Length - 1);
                                    break;
                                }
                            }
                        } while ((CurrentPixelNumber + 1 + N) <= (Length - 1));
                    }
                    else //valid peak candidate
                    {
                        // The signal rises into the candidate and does not rise after it, so a
                        // non-clipped flat top is taken at its first sample.
                        if (_LineIntArray[Math.Min(CurrentPixelNumber + 2, Length - 1)] <= _LineIntArray[Math.Min(CurrentPixelNumber + 1, Length - 1)])
                        {
                            //Look left: around xx_reading
                            int[] Mleft = _LineIntArray.Skip(CurrentPixelNumber - PeakDetectionHalfWidth + 1).Take(PeakDetectionHalfWidth).ToArray();

                            //Look right: around xx_reading + 3
                            int[] Mright = _LineIntArray.Skip(CurrentPixelNumber + 2).Take(PeakDetectionHalfWidth).ToArray();

                            //Clipped check
                            int MleftMax = (Mleft.Length > 2) ? Mleft.Max() : 255;
                            // A window of two or fewer samples, which happens near the line ends,
                            // counts as 255, so a candidate there passes only if it is 255 itself.
                            int MrightMax = (Mright.Length > 2) ? Mright.Max() : 255;

                            //Look left extra
                            int[] Mleft2 = _LineIntArray.Skip((CurrentPixelNumber + 1) - 2 * PeakDetectionHalfWidth).Take(PeakDetectionHalfWidth).ToArray();

                            //Look right extra
                            int[] Mright2 = _LineIntArray.Skip(CurrentPixelNumber + 2 + 2 * PeakDetectionHalfWidth).Take(PeakDetectionHalfWidth).ToArray();

                            int MleftAvg = (Mleft2.Length > 2) ? (int)Mleft.Average() : 255;
                            int MrightAvg = (Mright2.Length > 2) ? (int)Mright.Average() : 255;
                            // With averages of 40 and 50 the base is 45, so a candidate of 57
                            // clears the default minimum of 12 and one of 56 does not.
                            int BaseAverage = (MleftAvg + MrightAvg) / 2;

                            // The candidate must be at least every sample in both neighbour
                            // windows and stand at least PeakDetectionMinAmplitude above the base.
                            if (_LineIntArray[CurrentPixelNumber + 1] >= MleftMax && _LineIntArray[CurrentPixelNumber + 1] >= MrightMax && (_LineIntArray[CurrentPixelNumber + 1] - BaseAverage) >= PeakDetectionMinAmplitude)
                            {
                                _Peaks.Add(new Peak(CurrentPixelNumber + 1, _LineIntArray[CurrentPixelNumber + 1]));
                                // With the peak at 100 the scan goes on from 108, so the next
                                // candidate checked is 109 and any second peak within half-width
                                // pixels of the first is not reported.
                                CurrentPixelNumber = Math.Min(CurrentPixelNumber + PeakDetectionHalfWidth, Length - 1); //jump a window

                            }
                        }
                    }
                }
            }
            return _Peaks;
        }

        //==========
        public static double AverageSignalLevel(ScanRange PlotRange, LineSeries TargetOxyPlotLine)
        {
            int[] _LineIntArray = new int[TargetOxyPlotLine.Points.Count];
            int _Index = 0;
            foreach (var i in TargetOxyPlotLine.Points)
            {
                _LineIntArray[_Index] = (int)i.Y;
                _Index++;
            }

            // The PlotRange parameter hides the static property here. Samples from Start through
            // End - 1 are averaged, so "10,200" gives 190 samples. A range lying past the data
            // leaves nothing to average, and Average then throws InvalidOperationException.
            return (_LineIntArray.Skip(PlotRange.Start).Take(PlotRange.End - PlotRange.Start).ToArray().Average());
        }

        /// <summary>
        /// Averages the amplitudes of G3LSAlignment.Peak items, a type separate from this class's
        /// Peak; an empty list gives 0 instead of an error.
        /// </summary>
        public static double AverageSignalFromPeaks(List<G3LSAlignment.Peak> peaks)
        {
            double signalSum = 0;
            double averageSignal = 0;
            if (peaks.Count > 0) 
            {
                foreach (G3LSAlignment.Peak peak in peaks)
                {
                    signalSum += peak.Amplitude;
                }
                averageSignal = signalSum / peaks.Count;
            }    
            return averageSignal;
        }

        //==========
        private static void SignalLevelCompare(Camera TargetCamera)
        {
            //copy LineSeries to a new temporary one in order to aply filtering
            LineSeries TestTempSeries = new LineSeries();
            LineSeries RefTempSeries = new LineSeries();

            // The points are copied into new series because ApplyFilters clears and rebuilds its
            // target; filtering in place would change the plotted lines.
            TestTempSeries.Points.AddRange(TargetCamera.LinePeaksPlot.Points);
            RefTempSeries.Points.AddRange(TargetCamera.ReferencePeaksPlot.Points);

            //Apply LowPass or HighPass filter if needed
            if (UseLPFilter)
            {
                // Both series go through the same filter so they are compared like for like; the
                // IIR state lives in each ApplyFilters call, so nothing carries over between the
                // two.
                Filter.ApplyFilters(TestTempSeries);
                Filter.ApplyFilters(RefTempSeries);
            }


            //flat/line calibration compare
            for (int i = SignalLevelScanRange.Start; i < SignalLevelScanRange.End; i++)
            {
                // Indices past the end of the reference or of the live line are skipped.
                if (TargetCamera.ReferencePeaksPlot.Points.Count >= (i + 1) && TestTempSeries.Points.Count >= (i + 1))
                {
                    //first if on current index
                    if (Math.Abs(TestTempSeries.Points[i].Y - RefTempSeries.Points[i].Y) > SignalLevelTolerance)
                    {
                        //if first is out of tolerance, check previous index
                        if (Math.Abs(TestTempSeries.Points[Math.Max(0, i - 1)].Y - RefTempSeries.Points[i].Y) > SignalLevelTolerance)
                        {
                            //if previous is out of tolerance, check next index
                            if (Math.Abs(TestTempSeries.Points[Math.Min(TestTempSeries.Points.Count - 1, i + 1)].Y - RefTempSeries.Points[i].Y) > SignalLevelTolerance)
                            {
                                //neither index match tolerance
                                TargetCamera.FaultingPixelNumber = i;
                                // The first failing pixel ends the scan. Setting false here also
                                // forces the peak result to true when peak comparison is disabled.
                                TargetCamera.SignalLevelTestPassed = false;
                                // End in this message is exclusive: "10,200" checks pixels 10
                                // through 199.
                                TargetCamera.SignalDebugMessage = $"Range [{SignalLevelScanRange.Start}:{SignalLevelScanRange.End}] - Diff > {SignalLevelTolerance} @ {i}";
                                return;
                            }
                        }
                    }
                }
            }

            // Reached when every pixel in range matched the reference at i, i - 1 or i + 1. For
            // example, reference 100 with live 110 at i but 103 at i - 1 passes with tolerance 4.
            // Pixels beyond either series are treated as matching.
            TargetCamera.SignalLevelTestPassed = true;
            TargetCamera.SignalDebugMessage = "Signal test OK :)";
        }

        //==========
        private static void PeaksCompare(Camera TargetCamera)
        {
            if (!UsePeakComparison)
            {
                TargetCamera.PeakTestPassed = false;
                TargetCamera.PeaksDebugMessage = "PeaksCompare is disabled.";
                return;
            }

            // Either list empty fails outright, and the message says which side was empty;
            // FaultingPeakNumber is left as it was.
            if (TargetCamera.LinePeaks.Count == 0 | TargetCamera.ReferencePeaks.Count == 0)
            {
                TargetCamera.PeakTestPassed = false;
                TargetCamera.PeaksDebugMessage = "";
                TargetCamera.PeaksDebugMessage += TargetCamera.LinePeaks.Count == 0 ? "No signal peaks." : "";
                TargetCamera.PeaksDebugMessage += TargetCamera.ReferencePeaks.Count == 0 ? " No reference peaks." : "";
                return;
            }

            // Different counts make pairing impossible, which is why the fault number is -1 and
            // not a peak index.
            if (TargetCamera.LinePeaks.Count != TargetCamera.ReferencePeaks.Count)
            {
                TargetCamera.PeakTestPassed = false;
                TargetCamera.FaultingPeakNumber = -1;
                TargetCamera.PeaksDebugMessage = $"{TargetCamera.LinePeaks.Count} signal peaks vs {TargetCamera.ReferencePeaks.Count} reference peaks";
                return;
            }

            // Peaks are paired by order, the first live peak with the first reference peak,
            // because both lists are built by left-to-right scans.
            int Index = 0;
            bool TestFailed;
            foreach (Peak p in TargetCamera.LinePeaks)
            {
                // A live peak at 503 against a reference at 500 passes with the default tolerance
                // of 4, and one at 505 fails.
                bool PixelFail = Math.Abs(p.Pixel - TargetCamera.ReferencePeaks[Index].Pixel) > PeakLocationTolerance;

                if (AllowLargerPeaks)
                {
                    // With reference 100 and tolerance 15, a live value of 85 passes, 84 fails,
                    // and any larger value passes.
                    TestFailed = p.Amplitude < TargetCamera.ReferencePeaks[Index].Amplitude - PeakAmplitudeTolerance;
                } else
                {
                    // With reference 100 and tolerance 15, only values from 85 through 115 pass.
                    TestFailed = Math.Abs(p.Amplitude - TargetCamera.ReferencePeaks[Index].Amplitude) > PeakAmplitudeTolerance;
                }

                if (PixelFail | TestFailed)
                {
                    TargetCamera.PeakTestPassed = false;
                    // The peak number is one-based, matching "Peak#" in the debug text and "@
                    // Peak" in ResultMessage.
                    TargetCamera.FaultingPeakNumber = Index + 1;
                    TargetCamera.PeaksDebugMessage = $"Peak#{Index+1}: Signal {p.Amplitude}@{p.Pixel} Ref {TargetCamera.ReferencePeaks[Index].Amplitude}@{TargetCamera.ReferencePeaks[Index].Pixel}";
                    return;
                }
                Index++;
            }
            // Reached only when every pair matched in both position and amplitude.
            TargetCamera.PeakTestPassed = true;
            TargetCamera.PeaksDebugMessage = "Peaks test OK :)";
        }
    }
}
