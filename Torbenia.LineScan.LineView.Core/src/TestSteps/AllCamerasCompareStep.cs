/*
 * Runs a hub functional check that compares each camera's live line against a stored reference
 * profile. It reads one raw line per camera from the hub over gRPC and loads a reference file that
 * has four columns per pixel. G3LSProfileCompare then gives each camera a pass/fail verdict. The
 * raw and reference LineSeries are created once by InitializeHubFunctionalPlotModel and are shared
 * state for each run: the parse and read methods fill them, the compare objects receive them,
 * PrintCameraToPlot exports one PDF per camera, and the finally block empties them. RunStep wraps
 * the synchronous compare, and per-camera failures are collected in cameraCompareError for
 * FailReason.
 */
using Torbenia.G3Ls;
using Torbenia.LineScan.LineView.Core.Services;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Enum = System.Enum;
using Grpc.Core;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Axes;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Torbenia.LineScan.LineView.Core.TestSteps
{
    /// <summary>
    /// Compares the four hub cameras to the reference profile
    /// </summary>
    public class AllCamerasCompareStep : StepBase
    {
        private XElement _element;

        /// <summary>
        /// Used for the connection check and for both hub calls, raw line data and camera board
        /// info.
        /// </summary>
        private IG3lsHubGrpcClients _g3lsGrpcClients;

        private AwsService _awsService;

        // higher plot pixel max was causing significant performance issues during calibration steps
        private const int PLOT_PIXEL_MAX = 1500;

        /// <summary>
        /// Bare file name; the full path below is the one actually opened by
        /// ReadHubFunctionalCamerasRefFile.
        /// </summary>
        public static readonly string HUB_FUNCTIONAL_REFERENCE_CLD_FILE = "HUB_FUNCTIONAL_REF.CLD";
        /// <summary>
        /// A writable static, so assigning it changes the reference file that every instance reads.
        /// </summary>
        public static string HubFunctionalReferenceCldFileAndPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "Contoso Devices",
            "G3LS",
            "Hub Functional",
            HUB_FUNCTIONAL_REFERENCE_CLD_FILE);

        /// <summary>
        /// Section name handed to G3LSProfileCompare.Initialize at the start of each compare.
        /// </summary>
        private static readonly String profileCompareIniHeader = "HUB_FUNCTIONAL_COMPARE";

        /// <summary>
        /// Delegate that RunStep invokes; the constructor points it at CompareAllFourCameras.
        /// </summary>
        private Func<Task<bool>> run_func;

        #region Raw Scope Plot

        /// <summary>
        /// Owns all ten series; one model is reused for every camera, with visibility switched per
        /// export.
        /// </summary>
        private PlotModel _hubFunctionalPlotModel { get; set; }
        /// <summary>
        /// Raw camera series, thin lines, refilled from hub data on each run and cleared
        /// afterwards.
        /// </summary>
        public LineSeries _hubFunctionalCam1Line { get; private set; }
        public LineSeries _hubFunctionalCam2Line { get; private set; }
        public LineSeries _hubFunctionalCam3Line { get; private set; }
        public LineSeries _hubFunctionalCam4Line { get; private set; }

        /// <summary>
        /// Reference series, all drawn in the same green at stroke 3, so only the title tells them
        /// apart.
        /// </summary>
        public LineSeries _hubFunctionalCam1RefLine { get; private set; }
        public LineSeries _hubFunctionalCam2RefLine { get; private set; }
        public LineSeries _hubFunctionalCam3RefLine { get; private set; }
        public LineSeries _hubFunctionalCam4RefLine { get; private set; }
        /// <summary>
        /// These two series are added to the plot hidden, and they are not in the per-camera maps,
        /// so PrintCameraToPlot never changes their visibility.
        /// </summary>
        public LineSeries Cam1Peaks { get; private set; }
        public LineSeries Cam1RefPeaks { get; private set; }

        /// <summary>
        /// Compare object per camera; the entries are re-read from G3LSProfileCompare after
        /// Initialize in each run, so Compare always gets the current Cam1 to Cam4 objects.
        /// </summary>
        private Dictionary<CameraSelection, G3LSProfileCompare.Camera> compareCameraDictionary = new Dictionary<CameraSelection, G3LSProfileCompare.Camera>
        {
            { CameraSelection.Camera1, G3LSProfileCompare.Cam1 },
            { CameraSelection.Camera2, G3LSProfileCompare.Cam2 },
            { CameraSelection.Camera3, G3LSProfileCompare.Cam3 },
            { CameraSelection.Camera4, G3LSProfileCompare.Cam4 }
        };

        /// <summary>
        /// Lets the loops index series by camera instead of naming each field; filled in the
        /// constructor.
        /// </summary>
        private Dictionary<CameraSelection, LineSeries> _rawCameraLines = new Dictionary<CameraSelection, LineSeries>();
        private Dictionary<CameraSelection, LineSeries> _referenceCameraLines = new Dictionary<CameraSelection, LineSeries>();
        #endregion
        /// <summary>
        /// InitializeHubFunctionalPlotModel must run before the two maps are filled, because the
        /// series properties are null until then and the first Points access would throw
        /// NullReferenceException.
        /// </summary>
        public AllCamerasCompareStep(XElement element, IG3lsHubGrpcClients g3lsGrpcClients, G3lsReportService g3lsReportService, AwsService awsService, IEventAggregator eventAggregator)
           : base(element, g3lsReportService, eventAggregator)
        {
            _element = element;
            _g3lsGrpcClients = g3lsGrpcClients;
            _awsService = awsService;

            Name = "Compare Cameras to Ref. Profile";
            NameBase = Name;
            Visible = true;
            ShortDescription = "Compares the 4 cameras connected to the hub to the reference profile";

            run_func = CompareAllFourCameras;
            InitializeHubFunctionalPlotModel();
            _rawCameraLines[CameraSelection.Camera1] = _hubFunctionalCam1Line;
            _rawCameraLines[CameraSelection.Camera2] = _hubFunctionalCam2Line;
            _rawCameraLines[CameraSelection.Camera3] = _hubFunctionalCam3Line;
            _rawCameraLines[CameraSelection.Camera4] = _hubFunctionalCam4Line;
            _referenceCameraLines[CameraSelection.Camera1] = _hubFunctionalCam1RefLine;
            _referenceCameraLines[CameraSelection.Camera2] = _hubFunctionalCam2RefLine;
            _referenceCameraLines[CameraSelection.Camera3] = _hubFunctionalCam3RefLine;
            _referenceCameraLines[CameraSelection.Camera4] = _hubFunctionalCam4RefLine;
        }

        /// <summary>
        /// Clears the stored value string, then lets the base class perform its own reset.
        /// </summary>
        protected override void ResetThis()
        {
            _value = "";

            base.ResetThis();
        }

        /// <summary>
        /// Cancellation takes priority over the pass state. A passing step reports null. A failure
        /// from the connection check or an exception leaves cameraCompareError empty, so the
        /// message ends right after the colon.
        /// </summary>
        public override string FailReason
        {
            get
            {
                string retVal = null;
                if (_cancellationToken.IsCancellationRequested)
                {
                    retVal = "Cancelled: Stop button pressed or Hub unplugged";
                }
                else
                {
                    if (Passing)
                    {
                        retVal = null;
                    }
                    else
                    {
                        retVal = "Failed to compare all 4 cameras to reference: " + cameraCompareError;
                    }
                }
                return retVal;
            }
        }

        private string _value = "";
        public string Value { get => _value; }

        /// <summary>
        /// Built up as entries such as "Camera2 failed comparison test: msg; "; emptied at the
        /// start of every compare.
        /// </summary>
        private string cameraCompareError { get; set; }

        /// <summary>
        /// Runs synchronously and returns already-completed tasks, which is why RunStep can read
        /// Result directly.
        /// </summary>
        private Task<bool> CompareAllFourCameras()
        {
            var allCamerasPass = true;
            // Reset so FailReason reports only this run's camera errors.
            cameraCompareError = "";
            // This return comes before the try, so the finally clearing does not run; that is
            // harmless because nothing has been added to the series at this point.
            if (!_g3lsGrpcClients.Connected)
            {
                Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.GENERAL,
                    $"Hub SN {Settings.GlobalValues["HubSerialNumber"]} does not have gRPC connection, not running AllCamerasCompareStep");
                return Task.FromResult(false);
            }
            try
            {
                // Blocking gRPC call with an empty request; an RPC failure falls into the catch
                // below and yields false.
                G3lsRawData g3lsRawData = _g3lsGrpcClients.HubInterface.GetG3lsRawData(new Empty());
                // Order matters: raw points and reference points must both be in the series before
                // Compare reads them.
                ParseRawG3lsDataForHubFunctionalCompare(g3lsRawData);
                // read in reference file
                ReadHubFunctionalCamerasRefFile();
                // initialize compare code
                G3LSProfileCompare.Initialize(profileCompareIniHeader);
                compareCameraDictionary[CameraSelection.Camera1] = G3LSProfileCompare.Cam1;
                compareCameraDictionary[CameraSelection.Camera2] = G3LSProfileCompare.Cam2;
                compareCameraDictionary[CameraSelection.Camera3] = G3LSProfileCompare.Cam3;
                compareCameraDictionary[CameraSelection.Camera4] = G3LSProfileCompare.Cam4;

                // get camera boards versions
                Dictionary<CameraSelection, string> camBoardsVersions = new Dictionary<CameraSelection, string>();
                // request version from 4 camera boards
                var camBoardInfoRequest = new GetCameraBoardInfoRequest();
                camBoardInfoRequest.CameraSelections.Add(CameraSelection.Camera1);
                camBoardInfoRequest.CameraSelections.Add(CameraSelection.Camera2);
                camBoardInfoRequest.CameraSelections.Add(CameraSelection.Camera3);
                camBoardInfoRequest.CameraSelections.Add(CameraSelection.Camera4);
                var camBoardInfoResponse = _g3lsGrpcClients.HubInterface.GetCameraBoardInfo(camBoardInfoRequest);
                // Versions are recorded only when exactly four boards answer; a duplicate
                // CameraSelection in the response would make Add throw.
                if (camBoardInfoResponse.CameraBoardInfos.Count == 4)
                {
                    foreach (var camBoardInfo in camBoardInfoResponse.CameraBoardInfos)
                    {
                        camBoardsVersions.Add(camBoardInfo.CameraSelection, camBoardInfo.CameraBoard.Version);
                    }
                }
                // Iterates every CameraSelection value. Each value must have entries in the two
                // series maps, in compareCameraDictionary and in camBoardsVersions, otherwise the
                // indexer throws and the catch returns false.
                foreach (CameraSelection camSelection in Enum.GetValues(typeof(CameraSelection)))
                {
                    //// compare the specified camera
                    // pass in data to the plot
                    compareCameraDictionary[camSelection].LinePeaksPlot = _rawCameraLines[camSelection];
                    compareCameraDictionary[camSelection].ReferencePeaksPlot = _referenceCameraLines[camSelection];
                    G3LSProfileCompare.Compare(compareCameraDictionary[camSelection]);
                    var compareResult = compareCameraDictionary[camSelection].TestPassed;
                    var compareResultMessage = compareCameraDictionary[camSelection].ResultMessage();
                    // When the board info count was not four, camBoardsVersions is empty, and this
                    // lookup throws KeyNotFoundException, which ends the whole run as a failure.
                    Log.Record(Log.LineViewLogLevel.DEBUG, Log.LineViewLogCategory.GENERAL,
                        $"{camSelection} Firmware Version: {camBoardsVersions[camSelection]}");
                    if (compareResult)
                    {
                        Log.Record(Log.LineViewLogLevel.DEBUG, Log.LineViewLogCategory.GENERAL,
                            $"{camSelection} passed comparison test");
                    }
                    else
                    {
                        // Example: a failing third camera appends "Camera3 failed comparison test:
                        // <message>; " to the running error text.
                        var errorString = $"{camSelection} failed comparison test: {compareResultMessage}";
                        Log.Record(Log.LineViewLogLevel.DEBUG, Log.LineViewLogCategory.GENERAL, errorString);

                        cameraCompareError += errorString + "; ";
                        // A single failure fails the step, but the loop goes on so every camera is
                        // still compared and exported.
                        allCamerasPass = false;
                    }
                    // Print selected camera results to plot
                    PrintCameraToPlot(camSelection);
                }

                return Task.FromResult(allCamerasPass);

            }
            catch (Exception e)
            {
                // Any exception ends the step as failed; error text already gathered for earlier
                // cameras stays in cameraCompareError.
                Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.GENERAL, "Error comparing 4 cameras to reference profiles: " + e.Message);
                return Task.FromResult(false);
            }
            // wipe the raw plot data
            finally
            {
                // Runs on success and on exception, after the PDFs are written. Because both fill
                // methods only append points, skipping this clear would stack the next run's data
                // onto this run's data.
                foreach (CameraSelection camSelection in Enum.GetValues(typeof(CameraSelection)))
                {
                    _rawCameraLines[camSelection].Points.Clear();
                    _referenceCameraLines[camSelection].Points.Clear();
                }
            }
        }
        /// <summary>
        /// Each byte of the camera's line becomes one point (pixel index, byte value), so bytes
        /// [12, 40] give (0,12) and (1,40). Unlike the reference read, this loop is not capped at
        /// PLOT_PIXEL_MAX.
        /// </summary>
        private void ParseRawG3lsDataForHubFunctionalCompare(G3lsRawData g3lsRawData)
        {
            if (g3lsRawData == null)
            {
                // The caller's catch turns this into a failed step.
                throw new Exception("Raw data passed into ParseRawG3lsData() is null");
            }

            foreach (CameraSelection camSelection in Enum.GetValues(typeof(CameraSelection)))
            {
                var pixel = 0;
                // ByteString enumerates its bytes, so each value lies in 0 to 255, within the
                // signal axis range of -10 to 300.
                foreach (byte cameraValue in GetRawLineFromCameraSelection(camSelection, g3lsRawData))
                {
                    _rawCameraLines[camSelection].Points.Add(new DataPoint(pixel, cameraValue));
                    pixel += 1;
                }
            }
        }

        // read in the 4 camera results which each of which are looking at a sphere
        private void ReadHubFunctionalCamerasRefFile()
        {
            // make sure folder exists
            var hubFunctionalFolder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Contoso Devices\\G3LS\\Hub Functional");
            // The folder is created if it is missing, but the reference file itself is still
            // required, and its absence throws below.
            if (!Directory.Exists(hubFunctionalFolder))
            {
                Directory.CreateDirectory(hubFunctionalFolder);
            }
            // open the reference data file
            if (!File.Exists(HubFunctionalReferenceCldFileAndPath))
            {
                // Propagates to CompareAllFourCameras, which logs the message and fails the step.
                throw new Exception("reference file not found for one of the 4 cameras. check for " + HubFunctionalReferenceCldFileAndPath);
            }
            // The first line of the file is a header and is read and discarded before the data
            // loop.
            StreamReader sr = new StreamReader(HubFunctionalReferenceCldFileAndPath);

            // first line, no point, read second line
            var junk = sr.ReadLine();

            try
            {
                // read in reference file and populate reference lines
                for (var pixel = 0; (!sr.EndOfStream) & (pixel <= PLOT_PIXEL_MAX); pixel++)
                {
                    // Each data line holds four space-separated values, in columns 0 to 3 for
                    // cameras 1 to 4. The pixel index runs from 0 to PLOT_PIXEL_MAX inclusive, so
                    // at most 1501 data lines are read.
                    var line = sr.ReadLine();
                    var values = line.Split(' ');
                    // Convert.ToByte throws on text that is not numeric or lies outside 0 to 255,
                    // and a line with fewer than four fields throws IndexOutOfRangeException;
                    // either case ends the loop.
                    _referenceCameraLines[CameraSelection.Camera1].Points.Add(new DataPoint(pixel, Convert.ToByte(values[0])));
                    _referenceCameraLines[CameraSelection.Camera2].Points.Add(new DataPoint(pixel, Convert.ToByte(values[1])));
                    _referenceCameraLines[CameraSelection.Camera3].Points.Add(new DataPoint(pixel, Convert.ToByte(values[2])));
                    _referenceCameraLines[CameraSelection.Camera4].Points.Add(new DataPoint(pixel, Convert.ToByte(values[3])));
                }
            }
            // close file and move on
            catch (Exception e)
            {
                // A bad line stops the read but keeps the points already added, so the compare
                // still runs against a partial reference; the error is logged only at debug level.
                Log.Record(Log.LineViewLogLevel.DEBUG, Log.LineViewLogCategory.GENERAL, "AllCamerasCompareStep - ReadRefFile - Error reading reference data lines: " + e.Message);
            }
            finally
            {
                if (sr != null)
                {
                    // Releases the file handle whether the loop finished or stopped early.
                    sr.Close();
                }
            }
        }
        /// <summary>
        /// Shows only the chosen camera's raw and reference series, then exports the model. For
        /// example, Camera3 writes Camera3_Plot.pdf into the ResultsFolder global, and File.Create
        /// overwrites any earlier file of that name.
        /// </summary>
        private void PrintCameraToPlot(CameraSelection camSelectionToPrint)
        {
            // make sure other camera isn't visible
            foreach (CameraSelection camSelection in Enum.GetValues(typeof(CameraSelection)))
            {
                _rawCameraLines[camSelection].IsVisible = (camSelection == camSelectionToPrint);
                _referenceCameraLines[camSelection].IsVisible = (camSelection == camSelectionToPrint);
            }
            // Passing true makes the model update its data from the series before the export
            // renders it.
            _hubFunctionalPlotModel.InvalidatePlot(true);
            // save the results as a pdf (appended with camera name, such as "Cam1")
            using (FileStream plot_stream = File.Create(Path.Combine((String)Settings.GlobalValues["ResultsFolder"],
                $"{camSelectionToPrint}_Plot.pdf")))
            {
                var pdfExporter = new PdfExporter { Width = 1504, Height = 527 };
                pdfExporter.Export(_hubFunctionalPlotModel, plot_stream);
            }
        }
        /// <summary>
        /// The bottom axis spans pixels 0 to PLOT_PIXEL_MAX and the left axis spans signal -10 to
        /// 300, so byte values from 0 to 255 fit with margin. Every series starts hidden and is
        /// made visible only by PrintCameraToPlot.
        /// </summary>
        private void InitializeHubFunctionalPlotModel()
        {
            // Create Hub Functional Plot Model
            _hubFunctionalPlotModel = new PlotModel();
            _hubFunctionalPlotModel.LegendTitle = "Plot Legend";
            _hubFunctionalPlotModel.LegendOrientation = LegendOrientation.Horizontal;
            _hubFunctionalPlotModel.LegendPlacement = LegendPlacement.Inside;
            _hubFunctionalPlotModel.LegendPosition = LegendPosition.TopLeft;
            // Alpha 200 out of 255 keeps the legend mostly opaque so it stays readable over lines
            // in the top-left corner.
            _hubFunctionalPlotModel.LegendBackground = OxyColor.FromAColor(200, OxyColors.White);
            _hubFunctionalPlotModel.LegendBorder = OxyColors.Black;
            // Create pixel axis
            var pixelAxis = new LinearAxis();
            pixelAxis.Position = AxisPosition.Bottom;
            pixelAxis.Maximum = PLOT_PIXEL_MAX;
            pixelAxis.Minimum = 0;
            pixelAxis.MajorGridlineStyle = LineStyle.Solid;
            pixelAxis.MinorGridlineStyle = LineStyle.Dot;
            pixelAxis.Title = "Pixel";
            pixelAxis.IntervalLength = 100;
            _hubFunctionalPlotModel.Axes.Add(pixelAxis);
            // Create signal axis
            var signalAxis = new LinearAxis();
            signalAxis.Position = AxisPosition.Left;
            signalAxis.Maximum = 300;
            signalAxis.Minimum = -10;
            signalAxis.MajorGridlineStyle = LineStyle.Solid;
            signalAxis.MinorGridlineStyle = LineStyle.Dot;
            signalAxis.Title = "Signal";
            signalAxis.IntervalLength = 50;
            _hubFunctionalPlotModel.Axes.Add(signalAxis);
            // add the line series on the plot we want to show
            // Cam 1
            _hubFunctionalCam1Line = new LineSeries();
            _hubFunctionalCam1Line.Title = "Cam 1";
            _hubFunctionalCam1Line.IsVisible = false;
            _hubFunctionalCam1Line.Color = OxyColor.FromRgb(0, 0, 0);
            // With interpolation off, the tracker snaps to real samples instead of showing values
            // between pixels.
            _hubFunctionalCam1Line.CanTrackerInterpolatePoints = false;
            _hubFunctionalCam1Line.StrokeThickness = 1;
            _hubFunctionalPlotModel.Series.Add(_hubFunctionalCam1Line);
            // Cam 2
            _hubFunctionalCam2Line = new LineSeries();
            _hubFunctionalCam2Line.Title = "Cam 2";
            _hubFunctionalCam2Line.IsVisible = false;
            _hubFunctionalCam2Line.Color = OxyColor.FromRgb(255, 0, 0);
            _hubFunctionalCam2Line.CanTrackerInterpolatePoints = false;
            _hubFunctionalCam2Line.StrokeThickness = 1;
            _hubFunctionalPlotModel.Series.Add(_hubFunctionalCam2Line);
            // Cam 3
            _hubFunctionalCam3Line = new LineSeries();
            _hubFunctionalCam3Line.Title = "Cam 3";
            _hubFunctionalCam3Line.IsVisible = false;
            _hubFunctionalCam3Line.Color = OxyColor.FromRgb(0, 0, 255);
            _hubFunctionalCam3Line.CanTrackerInterpolatePoints = false;
            _hubFunctionalCam3Line.StrokeThickness = 1;
            _hubFunctionalPlotModel.Series.Add(_hubFunctionalCam3Line);
            // Cam 4
            _hubFunctionalCam4Line = new LineSeries();
            _hubFunctionalCam4Line.Title = "Cam 4";
            _hubFunctionalCam4Line.IsVisible = false;
            _hubFunctionalCam4Line.Color = OxyColor.FromRgb(200, 0, 255);
            _hubFunctionalCam4Line.CanTrackerInterpolatePoints = false;
            _hubFunctionalCam4Line.StrokeThickness = 1;
            _hubFunctionalPlotModel.Series.Add(_hubFunctionalCam4Line);
            // Cam 1 Ref
            _hubFunctionalCam1RefLine = new LineSeries();
            _hubFunctionalCam1RefLine.Title = "Cam 1 Reference";
            _hubFunctionalCam1RefLine.LineStyle = LineStyle.Automatic;
            _hubFunctionalCam1RefLine.IsVisible = false;
            _hubFunctionalCam1RefLine.Color = OxyColor.FromRgb(0, 125, 10);
            _hubFunctionalCam1RefLine.CanTrackerInterpolatePoints = false;
            _hubFunctionalCam1RefLine.StrokeThickness = 3;
            _hubFunctionalPlotModel.Series.Add(_hubFunctionalCam1RefLine);
            // Cam 2 Ref
            _hubFunctionalCam2RefLine = new LineSeries();
            _hubFunctionalCam2RefLine.Title = "Cam 2 Reference";
            _hubFunctionalCam2RefLine.IsVisible = false;
            _hubFunctionalCam2RefLine.Color = OxyColor.FromRgb(0, 125, 10);
            _hubFunctionalCam2RefLine.CanTrackerInterpolatePoints = false;
            _hubFunctionalCam2RefLine.StrokeThickness = 3;
            _hubFunctionalPlotModel.Series.Add(_hubFunctionalCam2RefLine);
            // Cam 3 Ref
            _hubFunctionalCam3RefLine = new LineSeries();
            _hubFunctionalCam3RefLine.Title = "Cam 3 Reference";
            _hubFunctionalCam3RefLine.IsVisible = false;
            _hubFunctionalCam3RefLine.Color = OxyColor.FromRgb(0, 125, 10);
            _hubFunctionalCam3RefLine.CanTrackerInterpolatePoints = false;
            _hubFunctionalCam3RefLine.StrokeThickness = 3;
            _hubFunctionalPlotModel.Series.Add(_hubFunctionalCam3RefLine);
            // Cam 4 Ref
            _hubFunctionalCam4RefLine = new LineSeries();
            _hubFunctionalCam4RefLine.Title = "Cam 4 Reference";
            _hubFunctionalCam4RefLine.IsVisible = false;
            _hubFunctionalCam4RefLine.Color = OxyColor.FromRgb(0, 125, 10);
            _hubFunctionalCam4RefLine.CanTrackerInterpolatePoints = false;
            _hubFunctionalCam4RefLine.StrokeThickness = 3;
            _hubFunctionalPlotModel.Series.Add(_hubFunctionalCam4RefLine);
            // Cam 1 Calculated Peaks
            Cam1Peaks = new LineSeries();
            Cam1Peaks.Title = "Cam 1 Peaks";
            Cam1Peaks.LineStyle = LineStyle.Dot;
            Cam1Peaks.IsVisible = false;
            Cam1Peaks.Color = OxyColor.FromRgb(120, 120, 120);
            Cam1Peaks.CanTrackerInterpolatePoints = false;
            Cam1Peaks.StrokeThickness = 3;
            _hubFunctionalPlotModel.Series.Add(Cam1Peaks);
            // Cam 1 Ref Peaks from reference file
            Cam1RefPeaks = new LineSeries();
            Cam1RefPeaks.Title = "Cam 1 Reference Peaks";
            Cam1RefPeaks.LineStyle = LineStyle.Dot;
            Cam1RefPeaks.IsVisible = false;
            Cam1RefPeaks.Color = OxyColor.FromRgb(0, 125, 10);
            Cam1RefPeaks.CanTrackerInterpolatePoints = false;
            Cam1RefPeaks.StrokeThickness = 3;
            _hubFunctionalPlotModel.Series.Add(Cam1RefPeaks);
        }
        /// <summary>
        /// Status is Running during the call, then Passed or Failed. Reading t.Result does not
        /// block, because run_func returns a task that is already complete.
        /// </summary>
        protected override Task<bool> RunStep()
        {
            Status = TestStatus.Running;
            Task<bool> t = run_func.Invoke();
            Status = (t.Result ? TestStatus.Passed : TestStatus.Failed);
            return t;
        }

        /// <summary>
        /// Camera1 to Camera3 are matched explicitly; the default branch handles Camera4 and also
        /// any other enum value, so any such value receives C4Line.
        /// </summary>
        private static ByteString GetRawLineFromCameraSelection(CameraSelection camSelection, G3lsRawData rawData)
        {
            ByteString retLine = null;
            switch (camSelection)
            {
                case CameraSelection.Camera1:
                    retLine = rawData.C1Line;
                    break;
                case CameraSelection.Camera2:
                    retLine = rawData.C2Line;
                    break;
                case CameraSelection.Camera3:
                    retLine = rawData.C3Line;
                    break;
                default:
                    retLine = rawData.C4Line;
                    break;
            }

            return retLine;
        }
    }
}
