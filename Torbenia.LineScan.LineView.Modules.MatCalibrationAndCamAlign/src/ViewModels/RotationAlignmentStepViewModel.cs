/*
 * Drives one camera's rotation-alignment step. While looping, it takes each raw line frame
 * published on the event aggregator, plots the selected camera's byte profile, finds peaks inside
 * a scan pixel window and turns that camera's rotation state into status and corrective-action
 * text. The scan window comes from three inputs delivered by events: the pre-calibration camera
 * settings, the booth geometry from ISimDimensionState and the initial calibration curve points.
 * It is recomputed on step entry or when new pre-calibration data arrives. A running average,
 * minimum and maximum signal level feed a progress bar and two horizontal plot lines. StepEntered
 * starts looping after the window and zoom are set, and StepExited resets the levels and stops
 * looping.
 */
using Torbenia.G3Ls;
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.Events;
using Google.Protobuf.Collections;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using Prism.Events;
using Prism.Commands;
using Prism.Mvvm;
using System.Collections.Generic;
using System.Windows;
using System;
using LineAnnotation = OxyPlot.Annotations.LineAnnotation;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.ViewModels
{
    public class RotationAlignmentStepViewModel : BindableBase, IBaseStepViewModel
    {
        // Dependencies
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Fixed for the life of the instance; it picks which camera payload, series pair and
        /// alignment slot every handler uses.
        /// </summary>
        private readonly CameraSelection _cameraSelection;
        /// <summary>
        /// Working copy. The replacement-camera events swap its per-camera calibration entries, and
        /// NewPreCalibrationDataReadyForSteps replaces it as a whole.
        /// </summary>
        private PreCalibrationData _preCalibrationData;
        /// <summary>
        /// A separate instance built from the same constructor argument and never reassigned, so
        /// the clear event can put back a camera's original calibration entry.
        /// </summary>
        private readonly PreCalibrationData _originalPreCalibrationData;
        /// <summary>
        /// Calibration curve points for this camera only, used to predict the scan window pixels.
        /// It is empty until NewInitialCalibrationDataReadyForSteps supplies a matching entry.
        /// </summary>
        private RepeatedField<CalCurvePoint> _initialCamCalPoints;

        // Plot data
        public LineSeries Cam1Line { get; private set; }
        /// <summary>
        /// InitializePlotModel creates the line and peak series only for the selected camera. The
        /// other camera properties stay null and are only touched in branches for their own camera.
        /// </summary>
        public LineSeries Cam2Line { get; private set; }
        public LineSeries Cam3Line { get; private set; }
        public LineSeries Cam4Line { get; private set; }
        public LineSeries Cam1Peaks { get; private set; }
        public LineSeries Cam2Peaks { get; private set; }
        public LineSeries Cam3Peaks { get; private set; }
        public LineSeries Cam4Peaks { get; private set; }
        /// <summary>
        /// Index into ROTATION_IMAGE_LIST. It starts at 0 and NextImage and PreviousImage keep it
        /// within the array.
        /// </summary>
        private int _imageIndex;
        /// <summary>
        /// Supplies booth width, booth height and gimbal recess depth for the scan window
        /// prediction.
        /// </summary>
        private readonly ISimDimensionState _state;

        // Commands
        private DelegateCommand _loop_control;
        private DelegateCommand _commandSpoofTargetCenterPixelX;
        private DelegateCommand _commandResetMin;
        private DelegateCommand _commandContinueOverviewStepper;
        private DelegateCommand _commandBackOverviewStepper;
        private DelegateCommand _commandNextImage;
        private DelegateCommand _commandPreviousImage;

        // Backing fields
        private bool _grpcConnected;
        private bool _debugViewVisible;
        private uint _signalLevelProgress;
        private double _currentSignalLevel;
        private double _maxSignalLevel;
        private bool _looping;
        private bool _show_point_markers;
        private int _startScanXPixel;
        private int _stopScanXPixel;
        private int _startZoomXPixel;
        private int _stopZoomXPixel;
        private bool _systemRotationOK;
        private bool _usingReplacementCameraPreCalData;
        private string _rotationInstructions = "";
        /// <summary>
        /// Starts at the largest byte value, 255, so the first real average can only lower it.
        /// ResetMin and StepExited restore it to 255.
        /// </summary>
        private double _minSignalLevel = 255;
        private string _cameraSelectionLabel = "";
        /// <summary>
        /// Button label naming the action the loop button would take. After Start_Stop_Loop runs it
        /// reads STOP while looping and START otherwise.
        /// </summary>
        private string _looping_state_string = "STOP";
        private bool _not_looping = true;
        private bool _plot_detected_peaks = true;
        private string _camRotationText = "Camera 1 Rotation is UNKNOWN";
        private string _camRotationActionText = string.Empty;
        private string _systemRotationStateText = "System Rotation is UNKNOWN";
        private string _rotationMSG = string.Empty;
        private string _rotationImageSrc = "";

        /// <summary>
        /// Help images cycled by NextImage and PreviousImage; each entry is a pack URI resolved
        /// against the application's site of origin.
        /// </summary>
        private static readonly string[] ROTATION_IMAGE_LIST =
        {
            "pack://siteoforigin:,,,/images/SampleROT1.jpg",
            "pack://siteoforigin:,,,/images/SampleROT2.png",
        };

        /// <summary>
        /// Builds the working and original pre-calibration instances, wires every event
        /// subscription and then creates the plot model for the selected camera. Looping starts
        /// false, so raw frames published before StepEntered are ignored.
        /// </summary>
        public RotationAlignmentStepViewModel(IEventAggregator ea, IG3lsHubGrpcClients grpcService, CameraSelection camSelection, PreCalibrationData preCalibration, ISimDimensionState state)
        {
            _eventAggregator = ea;
            GRPCConnected = grpcService.Connected;
            _cameraSelection = camSelection;
            _state = state;

            // A null argument falls back to two default-constructed instances instead of leaving
            // the fields null.
            if (preCalibration != null)
            {
                _preCalibrationData = new PreCalibrationData(preCalibration);
                _originalPreCalibrationData = new PreCalibrationData(preCalibration);
            }
            else
            {
                _preCalibrationData = new PreCalibrationData();
                _originalPreCalibrationData = new PreCalibrationData();
            }

            // Shows the first help image, since _imageIndex is still 0 here.
            RotationImageSrc = ROTATION_IMAGE_LIST[_imageIndex];

            // A value outside the four cameras leaves the label empty.
            switch (camSelection)
            {
                case CameraSelection.Camera1:
                    CameraSelectionLabel = "Camera 1";
                    break;
                case CameraSelection.Camera2:
                    CameraSelectionLabel = "Camera 2";
                    break;
                case CameraSelection.Camera3:
                    CameraSelectionLabel = "Camera 3";
                    break;
                case CameraSelection.Camera4:
                    CameraSelectionLabel = "Camera 4";
                    break;
            }

            // The constructor reads the connection flag only once, so later connection changes
            // reach the view through this handler.
            _eventAggregator.GetEvent<GrpcConnectionChangedEvent>().Subscribe(connected =>
            {
                GRPCConnected = connected;
            });

            // Frames are only processed while looping, and a null payload never reaches
            // ParseRawG3lsData.
            _eventAggregator.GetEvent<G3lsRawDataEvent>().Subscribe(g3lsRawData =>
            {
                if (Looping && g3lsRawData != null)
                {
                    // Any exception from parsing is discarded here, so it does not propagate to
                    // the publisher and that frame is simply dropped.
                    try
                    {
                        ParseRawG3lsData(g3lsRawData);
                    }
                    catch
                    {
                    }
                }
            });

            // Writes the replacement calibration into the working copy for whichever camera the
            // message names, including cameras other than this step's. Only a match with this
            // step's camera sets UsingReplacementCameraPreCalData.
            _eventAggregator.GetEvent<NewReplacementCameraDataRequestedEvent>().Subscribe(replacementCameraData =>
            {
                switch (replacementCameraData.CameraBoardInfo.CameraSelection)
                {
                    case CameraSelection.Camera1:
                        _preCalibrationData.CalibrationData.Camera1CalData = replacementCameraData.CameraCalData;
                        break;
                    case CameraSelection.Camera2:
                        _preCalibrationData.CalibrationData.Camera2CalData = replacementCameraData.CameraCalData;
                        break;
                    case CameraSelection.Camera3:
                        _preCalibrationData.CalibrationData.Camera3CalData = replacementCameraData.CameraCalData;
                        break;
                    case CameraSelection.Camera4:
                        _preCalibrationData.CalibrationData.Camera4CalData = replacementCameraData.CameraCalData;
                        break;
                }

                if (replacementCameraData.CameraBoardInfo.CameraSelection == _cameraSelection)
                {
                    UsingReplacementCameraPreCalData = true;
                }
            });

            // Restores the named camera's entry from _originalPreCalibrationData. The flag is
            // cleared only when the named camera is this step's camera.
            _eventAggregator.GetEvent<ClearReplacementCameraDataRequestedEvent>().Subscribe(cameraSelection =>
            {
                switch (cameraSelection)
                {
                    case CameraSelection.Camera1:
                        _preCalibrationData.CalibrationData.Camera1CalData = _originalPreCalibrationData.CalibrationData.Camera1CalData;
                        break;
                    case CameraSelection.Camera2:
                        _preCalibrationData.CalibrationData.Camera2CalData = _originalPreCalibrationData.CalibrationData.Camera2CalData;
                        break;
                    case CameraSelection.Camera3:
                        _preCalibrationData.CalibrationData.Camera3CalData = _originalPreCalibrationData.CalibrationData.Camera3CalData;
                        break;
                    case CameraSelection.Camera4:
                        _preCalibrationData.CalibrationData.Camera4CalData = _originalPreCalibrationData.CalibrationData.Camera4CalData;
                        break;
                }

                if (cameraSelection == _cameraSelection)
                {
                    UsingReplacementCameraPreCalData = false;
                }
            });

            // Replaces the working copy and recomputes the scan and zoom pixels. The plot zoom and
            // shaded rectangle are not moved until StepEntered or the zoom command runs.
            _eventAggregator.GetEvent<NewPreCalibrationDataReadyForSteps>().Subscribe(preCalibrationData =>
            {
                UpdateStartStopScanRangeFromNewPreCalibrationData(preCalibrationData);
            });

            // Stores this camera's curve points. The scan window uses them the next time
            // UpdateScanAndZoomRange runs; it is not recomputed here.
            _eventAggregator.GetEvent<NewInitialCalibrationDataReadyForSteps>().Subscribe(initialCalibrationData =>
            {
                ParseNewInitialCalibrationData(initialCalibrationData);
            });

            // This object must exist before any frame is parsed, because ParseRawG3lsData writes
            // into its per-camera LineData arrays and reads their Rotation state.
            G3LSAln = new G3LSAlignment();
            InitializePlotModel(_cameraSelection);
            // The instruction text is read once at construction from a relative path.
            RotationInstructions = InstructionParser.ParseInstructionFile("instructions/RotationAlignInstructions.txt");
            // Starts empty; the initial-calibration handler replaces it when data for this camera
            // arrives.
            _initialCamCalPoints = new RepeatedField<CalCurvePoint>();

            Log.Record(Log.LineViewLogLevel.DBG, Log.LineViewLogCategory.GENRL, CameraSelectionLabel + " Rotation Step View Module constructed");
        }

        public DelegateCommand LoopControlCommand
        {
            // Each command is created on first access, and the same instance is returned on every
            // later access.
            get { return _loop_control ?? (_loop_control = new DelegateCommand(Start_Stop_Loop)); }
        }

        public DelegateCommand CommandSpoofTargetCenterPixelX
        {
            get { return _commandSpoofTargetCenterPixelX ?? (_commandSpoofTargetCenterPixelX = new DelegateCommand(SpoofTargetCenterPixel)); }
        }

        public DelegateCommand CommandResetMin
        {
            get { return _commandResetMin ?? (_commandResetMin = new DelegateCommand(ResetMin)); }
        }

        public DelegateCommand CommandContinueCameraAlignStepper
        {
            get { return _commandContinueOverviewStepper ?? (_commandContinueOverviewStepper = new DelegateCommand(ContinueCameraAlignStepper)); }
        }

        public DelegateCommand CommandBackCameraAlignStepper
        {
            get { return _commandBackOverviewStepper ?? (_commandBackOverviewStepper = new DelegateCommand(BackCameraAlignStepper)); }
        }

        public DelegateCommand CommandNextImage
        {
            get { return _commandNextImage ?? (_commandNextImage = new DelegateCommand(NextImage)); }
        }

        public DelegateCommand CommandPreviousImage
        {
            get { return _commandPreviousImage ?? (_commandPreviousImage = new DelegateCommand(PreviousImage)); }
        }

        public G3LSAlignment G3LSAln { get; set; }

        public string RotationInstructions
        {
            get { return _rotationInstructions; }
            set { SetProperty(ref _rotationInstructions, value); }
        }

        public bool DebugViewVisible
        {
            get { return _debugViewVisible; }
            // Also raises a change for DebugViewHidden, whose getter is derived and has no backing
            // field, so bindings to either property stay in step.
            set
            {
                SetProperty(ref _debugViewVisible, value);
                RaisePropertyChanged("DebugViewHidden");
            }
        }

        public bool DebugViewHidden
        {
            get { return !DebugViewVisible; }
        }

        /// <summary>
        /// Percentage, 0 to 100, of the 255 byte range; UpdateSignalLevel computes it from the
        /// current average.
        /// </summary>
        public uint SignalLevelProgress
        {
            get { return _signalLevelProgress; }
            set { SetProperty(ref _signalLevelProgress, value); }
        }

        public double CurrentAverageSignalLevel
        {
            get { return _currentSignalLevel; }
            set { SetProperty(ref _currentSignalLevel, value); }
        }

        public double MaxSignalLevel
        {
            get { return _maxSignalLevel; }
            set { SetProperty(ref _maxSignalLevel, value); }
        }

        public double MinSignalLevel
        {
            get { return _minSignalLevel; }
            set { SetProperty(ref _minSignalLevel, value); }
        }

        public bool GRPCConnected
        {
            get { return _grpcConnected; }
            set { SetProperty(ref _grpcConnected, value); }
        }

        public string CameraSelectionLabel
        {
            get { return _cameraSelectionLabel; }
            set { SetProperty(ref _cameraSelectionLabel, value); }
        }

        public bool Looping
        {
            get { return _looping; }
            // Every assignment publishes a ModuleLoopingRequestEvent for the mat-calibration
            // module with the new value, even when SetProperty finds it unchanged. NotLooping is
            // kept as the inverse.
            set
            {
                SetProperty(ref _looping, value);
                NotLooping = !_looping;
                _eventAggregator.GetEvent<ModuleLoopingRequestEvent>().Publish(new Tuple<G3lsHubGrpcClientService.ModuleRequestToLoop, bool>(G3lsHubGrpcClientService.ModuleRequestToLoop.MODULE_MAT_CALIBRATION, value));
            }
        }
        public string LoopStateString
        {
            get { return _looping_state_string; }
            set { SetProperty(ref _looping_state_string, value); }
        }

        public bool NotLooping
        {
            get { return _not_looping; }
            set { SetProperty(ref _not_looping, value); }
        }

        public bool ShowPointMarkers
        {
            get
            {
                return _show_point_markers;
            }
            // Applies square markers, or none, to every series in the plot model, then redraws
            // without re-reading data because only styling changed. The foreach casts each series
            // to LineSeries, which holds as long as InitializePlotModel adds only LineSeries.
            set
            {
                SetProperty(ref _show_point_markers, value);
                foreach (LineSeries series in _plotModel.Series)
                {
                    series.MarkerType = _show_point_markers ? MarkerType.Square : MarkerType.None;
                    series.MarkerSize = 2;
                }
                RefreshPlot(false);
            }
        }

        public bool PlotDetectedPeaks
        {
            get
            {
                return _plot_detected_peaks;
            }
            set
            {
                // RefreshPlot applies the peak-series visibility. It is called with false because
                // the points themselves are unchanged.
                SetProperty(ref _plot_detected_peaks, value);
                RefreshPlot(false);
            }
        }

        // Plot Data
        public int StartScanXPixel
        {
            // Inclusive pixel window used for peak search and for fallback averaging, set by
            // UpdateScanAndZoomRange.
            get { return _startScanXPixel; }
            set { SetProperty(ref _startScanXPixel, value); }
        }

        public int StopScanXPixel
        {
            get { return _stopScanXPixel; }
            set { SetProperty(ref _stopScanXPixel, value); }
        }

        public int StartZoomXPixel
        {
            // Plot zoom window: the scan window widened by 150 pixels on each side.
            get { return _startZoomXPixel; }
            set { SetProperty(ref _startZoomXPixel, value); }
        }

        public int StopZoomXPixel
        {
            get { return _stopZoomXPixel; }
            set { SetProperty(ref _stopZoomXPixel, value); }
        }

        // Setup OxyPlot properties
        public PlotModel _plotModel { get; private set; }
        /// <summary>
        /// Replaces OxyPlot's default mouse bindings with the ones set in InitializePlotModel.
        /// </summary>
        public PlotController _plotController { get; private set; }

        // Rotation Properties
        public string CamRotationStateText
        {
            get { return _camRotationText; }
            set { SetProperty(ref _camRotationText, value); }
        }

        public string CamRotationActionText
        {
            get { return _camRotationActionText; }
            set { SetProperty(ref _camRotationActionText, value); }
        }

        public string SystemRotationStateText
        {
            get { return _systemRotationStateText; }
            set { SetProperty(ref _systemRotationStateText, value); }
        }

        public bool SystemRotationOK
        {
            // True only when all four camera rotation states held in G3LSAln report IsOK.
            get { return _systemRotationOK; }
            set { SetProperty(ref _systemRotationOK, value); }
        }

        public string RotationDebugMSG
        {
            get { return _rotationMSG; }
            set { SetProperty(ref _rotationMSG, value); }
        }

        public string RotationImageSrc
        {
            get { return _rotationImageSrc; }
            set { SetProperty(ref _rotationImageSrc, value); }
        }

        public bool UsingReplacementCameraPreCalData
        {
            // Only the replacement and clear events change this, and only when they name this
            // step's camera.
            get { return _usingReplacementCameraPreCalData; }
            set { SetProperty(ref _usingReplacementCameraPreCalData, value); }
        }

        /// <summary>
        ///  Calculates the rotation data when we recieved G3ls LineData
        /// </summary>
        /// <param name="g3lsRawData"></param>
        private void ParseRawG3lsData(G3lsRawData g3lsRawData)
        {
            if (g3lsRawData == null)
                return;

            // These defaults matter only if _cameraSelection is not one of the four cameras. Each
            // case below replaces the series, the payload and the array.
            LineSeries cameraLineSeries = new LineSeries();
            Google.Protobuf.ByteString lineByte = g3lsRawData.C1Line;
            int[] lineData = new int[2056];

            // Assign appropriate line data and pixels based on selected line
            switch (_cameraSelection)
            {
                case CameraSelection.Camera1:
                    cameraLineSeries = Cam1Line;
                    lineByte = g3lsRawData.C1Line;
                    // lineData refers to the alignment's own array for this camera, so filling it
                    // below fills G3LSAln.Cam1.LineData, which FindPeaks later reads. The same
                    // holds for the other cases.
                    lineData = G3LSAln.Cam1.LineData;
                    break;
                case CameraSelection.Camera2:
                    cameraLineSeries = Cam2Line;
                    lineByte = g3lsRawData.C2Line;
                    lineData = G3LSAln.Cam2.LineData;
                    break;
                case CameraSelection.Camera3:
                    cameraLineSeries = Cam3Line;
                    lineByte = g3lsRawData.C3Line;
                    lineData = G3LSAln.Cam3.LineData;
                    break;
                case CameraSelection.Camera4:
                    cameraLineSeries = Cam4Line;
                    lineByte = g3lsRawData.C4Line;
                    lineData = G3LSAln.Cam4.LineData;
                    break;
            }

            // Invoke runs synchronously on the UI thread, so the series points and line array are
            // fully rebuilt before GetRotationData runs.
            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
            {
                // Clear previous Data
                cameraLineSeries.Points.Clear();
                // Zeroes the whole array so that pixels past the end of a shorter frame read as 0
                // instead of keeping the previous frame's values.
                Array.Clear(lineData, 0, lineData.Length);

                // Set up the new Camera Line Data
                if (lineByte.Length > 0)
                {
                    // Each byte becomes one point with its index as X, and the same value goes
                    // into lineData. At most G3LSAlignment.PlotRange bytes are taken, so lineData
                    // must hold at least that many entries, or the frame's length if that is
                    // smaller.
                    int counter = 0;
                    foreach (byte imageByte in lineByte)
                    {
                        cameraLineSeries.Points.Add(new DataPoint(counter, imageByte));
                        lineData[counter] = (int)imageByte;
                        counter++;
                        if (counter == G3LSAlignment.PlotRange)
                            break;
                    }
                }
            }));

            // Peak detection and the rotation text also run on the UI thread. The signal level is
            // computed afterwards so that it can use the peaks just found.
            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() => GetRotationData(_cameraSelection)));
            UpdateSignalLevel(_cameraSelection);

            // Redraw the plot with the new data
            RefreshPlot();
        }

        /// <summary>
        /// Finds peaks for the selected camera inside the current scan window, builds the peak
        /// marker series, updates that camera's rotation texts and then recomputes the overall
        /// system state. The four branches differ only in which camera slot and series they use.
        /// </summary>
        private void GetRotationData(CameraSelection cameraSelection)
        {
            int peakCounter = 0;
            // Built from the properties at call time, so a scan window changed by
            // UpdateScanAndZoomRange applies from the next frame.
            var lineScanRange = new G3LSAlignment.ScanRange(StartScanXPixel, StopScanXPixel);

            // Only replot if we are showing the correct line, not every time
            if (cameraSelection == CameraSelection.Camera1)
            {
                G3LSAln.Cam1.Rotation.Peaks.Clear();
                // The returned list replaces the cleared one. UpdateSignalLevel later reads this
                // same Peaks list.
                G3LSAln.Cam1.Rotation.Peaks = G3LSAlignment.FindPeaks(lineScanRange, G3LSAln.Cam1.LineData);

                // The marker series gets one point per pixel walked: the line's value at a peak
                // pixel and 1000 elsewhere. Because the Y axis ends at 300, the non-peak points
                // lie off the chart, so each peak shows as a dotted stroke rising from the signal.
                // Example: with peaks at 410 and 415 and the walk starting at 400, pixels 400 to
                // 409 get 1000, 410 gets its signal, 411 to 414 get 1000 and 415 gets its signal,
                // then the walk stops.
                Cam1Peaks.Points.Clear();
                if (G3LSAln.Cam1.Rotation.Peaks.Count > 0)
                {
                    // The test only compares against the next expected peak, so peaks must be
                    // sorted by ascending pixel and fall inside the Rotation.ScanRange walked
                    // here. Cam1Line must also hold a point at each peak pixel.
                    for (int i = G3LSAln.Cam1.Rotation.ScanRange.Start; i <= G3LSAln.Cam1.Rotation.ScanRange.End; i++)
                    {
                        if (i == G3LSAln.Cam1.Rotation.Peaks[peakCounter].Pixel)
                        {
                            Cam1Peaks.Points.Add(new DataPoint(i, Cam1Line.Points[i].Y));
                            G3LSAln.Cam1.Rotation.Peaks[peakCounter].Pixel = i;
                            peakCounter++;
                            if (peakCounter == G3LSAln.Cam1.Rotation.Peaks.Count)
                                break;
                        }
                        else
                        {
                            Cam1Peaks.Points.Add(new DataPoint(i, 1000));
                        }
                    }
                }
                // DetermineState runs after Peaks is replaced, so State, and the texts derived
                // from it, reflect this frame. A null corrective-action text shows as empty.
                G3LSAln.Cam1.Rotation.DetermineState();
                CamRotationStateText = "Camera 1 Rotation: " + G3LSAln.Cam1.Rotation.StateText(G3LSAln.Cam1.Rotation.State);
                CamRotationActionText = (G3LSAln.Cam1.Rotation.CorrectiveActionText(G3LSAln.Cam1.Rotation.State) ?? "");

                // The debug message is copied only when Settings.IsDevelopment is set; otherwise
                // RotationDebugMSG keeps its last value.
                if (LineView.Core.Settings.IsDevelopment)
                {
                    RotationDebugMSG = G3LSAln.Cam1.Rotation.DebugMessage;
                }
            }
            // Only replot if we are showing the correct line, not every time
            else if (cameraSelection == CameraSelection.Camera2)
            {
                // Same sequence as the Camera 1 branch, using the Cam2 alignment slot and series.
                G3LSAln.Cam2.Rotation.Peaks.Clear();
                G3LSAln.Cam2.Rotation.Peaks = G3LSAlignment.FindPeaks(lineScanRange, G3LSAln.Cam2.LineData);

                Cam2Peaks.Points.Clear();
                if (G3LSAln.Cam2.Rotation.Peaks.Count > 0)
                {
                    for (int i = G3LSAln.Cam2.Rotation.ScanRange.Start; i <= G3LSAln.Cam2.Rotation.ScanRange.End; i++)
                    {
                        if (i == G3LSAln.Cam2.Rotation.Peaks[peakCounter].Pixel)
                        {
                            Cam2Peaks.Points.Add(new DataPoint(i, Cam2Line.Points[i].Y));
                            G3LSAln.Cam2.Rotation.Peaks[peakCounter].Pixel = i;
                            peakCounter++;
                            if (peakCounter == G3LSAln.Cam2.Rotation.Peaks.Count)
                                break;
                        }
                        else
                        {
                            Cam2Peaks.Points.Add(new DataPoint(i, 1000));
                        }
                    }
                }
                G3LSAln.Cam2.Rotation.DetermineState();
                CamRotationStateText = "Camera 2 Rotation: " + G3LSAln.Cam2.Rotation.StateText(G3LSAln.Cam2.Rotation.State);
                CamRotationActionText = (G3LSAln.Cam2.Rotation.CorrectiveActionText(G3LSAln.Cam2.Rotation.State) ?? "");

                if (LineView.Core.Settings.IsDevelopment)
                {
                    RotationDebugMSG = G3LSAln.Cam2.Rotation.DebugMessage;
                }
            }
            // Only replot if we are showing the correct line, not every time
            else if (cameraSelection == CameraSelection.Camera3)
            {
                // Same sequence as the Camera 1 branch, using the Cam3 alignment slot and series.
                G3LSAln.Cam3.Rotation.Peaks.Clear();
                G3LSAln.Cam3.Rotation.Peaks = G3LSAlignment.FindPeaks(lineScanRange, G3LSAln.Cam3.LineData);

                Cam3Peaks.Points.Clear();
                if (G3LSAln.Cam3.Rotation.Peaks.Count > 0)
                {
                    for (int i = G3LSAln.Cam3.Rotation.ScanRange.Start; i <= G3LSAln.Cam3.Rotation.ScanRange.End; i++)
                    {
                        if (i == G3LSAln.Cam3.Rotation.Peaks[peakCounter].Pixel)
                        {
                            Cam3Peaks.Points.Add(new DataPoint(i, Cam3Line.Points[i].Y));
                            G3LSAln.Cam3.Rotation.Peaks[peakCounter].Pixel = i;
                            peakCounter++;
                            if (peakCounter == G3LSAln.Cam3.Rotation.Peaks.Count)
                                break;
                        }
                        else
                        {
                            Cam3Peaks.Points.Add(new DataPoint(i, 1000));
                        }
                    }
                }
                G3LSAln.Cam3.Rotation.DetermineState();
                CamRotationStateText = "Camera 3 Rotation: " + G3LSAln.Cam3.Rotation.StateText(G3LSAln.Cam3.Rotation.State);
                CamRotationActionText = (G3LSAln.Cam3.Rotation.CorrectiveActionText(G3LSAln.Cam3.Rotation.State) ?? "");

                if (LineView.Core.Settings.IsDevelopment)
                {
                    RotationDebugMSG = G3LSAln.Cam3.Rotation.DebugMessage;
                }
            }
            // Only replot if we are showing the correct line, not every time
            else if (cameraSelection == CameraSelection.Camera4)
            {
                // Same sequence as the Camera 1 branch, using the Cam4 alignment slot and series.
                G3LSAln.Cam4.Rotation.Peaks.Clear();
                G3LSAln.Cam4.Rotation.Peaks = G3LSAlignment.FindPeaks(lineScanRange, G3LSAln.Cam4.LineData);

                Cam4Peaks.Points.Clear();
                if (G3LSAln.Cam4.Rotation.Peaks.Count > 0)
                {
                    for (int i = G3LSAln.Cam4.Rotation.ScanRange.Start; i <= G3LSAln.Cam4.Rotation.ScanRange.End; i++)
                    {
                        if (i == G3LSAln.Cam4.Rotation.Peaks[peakCounter].Pixel)
                        {
                            Cam4Peaks.Points.Add(new DataPoint(i, Cam4Line.Points[i].Y));
                            G3LSAln.Cam4.Rotation.Peaks[peakCounter].Pixel = i;
                            peakCounter++;
                            if (peakCounter == G3LSAln.Cam4.Rotation.Peaks.Count)
                                break;
                        }
                        else
                        {
                            Cam4Peaks.Points.Add(new DataPoint(i, 1000));
                        }
                    }
                }
                G3LSAln.Cam4.Rotation.DetermineState();
                CamRotationStateText = "Camera 4 Rotation: " + G3LSAln.Cam4.Rotation.StateText(G3LSAln.Cam4.Rotation.State);
                CamRotationActionText = (G3LSAln.Cam4.Rotation.CorrectiveActionText(G3LSAln.Cam4.Rotation.State) ?? "");

                if (LineView.Core.Settings.IsDevelopment)
                {
                    RotationDebugMSG = G3LSAln.Cam4.Rotation.DebugMessage;
                }
            }

            // Determine if all cameras overall system rotation state is good
            var allCamsOK = G3LSAln.Cam1.Rotation.IsOK && G3LSAln.Cam2.Rotation.IsOK && G3LSAln.Cam3.Rotation.IsOK && G3LSAln.Cam4.Rotation.IsOK;

            // Only the selected camera's state was refreshed above. The other three are read as
            // they currently stand in this instance's G3LSAln.
            SystemRotationOK = allCamsOK;
            SystemRotationStateText = allCamsOK ? "System Rotation is OK" : "Some cameras need adjustment";

            // Invalidates with a data update so the new peak points are drawn; ParseRawG3lsData
            // refreshes once more afterwards.
            RefreshPlot();
        }

        /// <summary>
        /// Averages the signal for the selected camera, tracks the running extremes, converts the
        /// average to a percentage and moves the two signal lines on the plot.
        /// </summary>
        private void UpdateSignalLevel(CameraSelection cameraSelection)
        {
            // The fallback averaging window uses the same scan pixels as peak detection.
            var scanRange = new G3LSProfileCompare.ScanRange(StartScanXPixel, StopScanXPixel);
            // Every camera branch replaces these placeholders. Any other selection returns before
            // any property changes.
            var peaks = new List<G3LSAlignment.Peak>();
            var lineseries = new LineSeries();

            // Get the signal level from the cameras peaks if possible, otherwise just the point
            if (cameraSelection == CameraSelection.Camera1)
            {
                lineseries = Cam1Line;
                peaks = G3LSAln.Cam1.Rotation.Peaks;

            }
            else if (cameraSelection == CameraSelection.Camera2)
            {
                lineseries = Cam2Line;
                peaks = G3LSAln.Cam2.Rotation.Peaks;
            }   
            else if (cameraSelection == CameraSelection.Camera3)
            {
                lineseries = Cam3Line;
                peaks = G3LSAln.Cam3.Rotation.Peaks;
            }
            else if (cameraSelection == CameraSelection.Camera4)
            {
                lineseries = Cam4Line;
                peaks = G3LSAln.Cam4.Rotation.Peaks;
            }
            else
            {
                return;
            }

            // Average the Peak Levels to present to user
            if (peaks.Count > 0)
            {
                // With peaks found, the average comes from the peaks. With none, it falls back to
                // averaging the line series across the scan window.
                CurrentAverageSignalLevel = G3LSProfileCompare.AverageSignalFromPeaks(peaks);
            }
            else
            {
                CurrentAverageSignalLevel = G3LSProfileCompare.AverageSignalLevel(scanRange, lineseries);
            }
            
            // Update the max level
            if (CurrentAverageSignalLevel > MaxSignalLevel)
            {
                // MaxSignalLevel starts at 0 and only rises until StepExited resets it.
                MaxSignalLevel = CurrentAverageSignalLevel;
            }

            // Update the min level
            if (CurrentAverageSignalLevel < MinSignalLevel)
            {
                // MinSignalLevel only falls until ResetMin or StepExited puts it back to 255. In
                // the steps that follow, an average of 200 gives 200/255 ≈ 0.784, and the uint
                // cast truncates 78.4 to a progress of 78. The minimum and the average are also
                // truncated to int before they position the plot lines.
                MinSignalLevel = CurrentAverageSignalLevel;
            }

            // Normalize between full range and percent of range
            double normSignal = (CurrentAverageSignalLevel / 255); 

            // Update the progress bar
            SignalLevelProgress = ((uint)(normSignal * 100));

            // Update the charted status of the minsignal
            UpdateMinAndAverageSignals((int)MinSignalLevel, (int)CurrentAverageSignalLevel);
        }

        // Methods
        public void Start_Stop_Loop()
        {
            // Toggles through the Looping setter, so each press also publishes the looping
            // request. The label is then set to the action the button would now perform.
            Looping = !Looping;
            LoopStateString = (Looping ? "STOP" : "START");
        }

        private void SpoofTargetCenterPixel()
        {
            // Moves both the zoom and the shaded rectangle to the zoom pixels. The rectangle
            // change appears at the next plot invalidation.
            ZoomToStartStopPixels(StartZoomXPixel, StopZoomXPixel);
            AddAnnotations(StartZoomXPixel, StopZoomXPixel);
        }

        private void ResetMin()
        {
            // 255 is the top of the byte range, so the next processed average becomes the new
            // minimum.
            MinSignalLevel = 255;
        }

        private void ContinueCameraAlignStepper()
        {
            // Publishes this step's camera; advancing the stepper is left to the subscriber.
            // BackCameraAlignStepper does the same with the back event.
            _eventAggregator.GetEvent<SingleCameraAlignStepperContinueEvent>().Publish(_cameraSelection);
        }

        private void BackCameraAlignStepper()
        {
            _eventAggregator.GetEvent<SingleCameraAlignStepperBackEvent>().Publish(_cameraSelection);
        }

        private void NextImage()
        {
            // Wraps forward: with two images, index 1 goes back to 0.
            _imageIndex = (_imageIndex + 1) % ROTATION_IMAGE_LIST.Length;
            RotationImageSrc = ROTATION_IMAGE_LIST[_imageIndex];
        }

        private void PreviousImage()
        {
            // Wraps backward: from index 0 it goes to the last index.
            _imageIndex -= 1;
            if (_imageIndex < 0)
                _imageIndex = ROTATION_IMAGE_LIST.Length - 1;

            RotationImageSrc = ROTATION_IMAGE_LIST[_imageIndex];
        }

        /// <summary>
        /// Predicts the pixels where the floor marker peak would appear at two distances from
        /// center, then pads them into scan and zoom windows. Without camera settings it logs a
        /// warning and leaves the previous pixels in place.
        /// </summary>
        private void UpdateScanAndZoomRange()
        {
            if (_preCalibrationData == null || _preCalibrationData.CalibrationData.CameraSettings == null)
            {
                Log.Record(Log.LineViewLogLevel.WRN, Log.LineViewLogCategory.GENRL, "Rotation Alignment: No Pre-Calibration Data Found");
                return;
            }

            //Looking at the PixelCenter looking on the Floor
            var hlo = _preCalibrationData.CalibrationData.CameraSettings.HLO / 100.0;
            // HLO above and VLO here are both divided by 100.0. The .0 keeps the division in
            // floating point.
            var vlo = _preCalibrationData.CalibrationData.CameraSettings.VLO / 100.0;

            //Set to the Current Known target Center
            double distanceFromCenter = 47.5;

            //Calculate the start/stop 'scan' pixel based on the Camera cal data
            double max = (_state.BoothWidth / 2.0) - 8.25;

            // use predicted Pixel as predicted peak of pixel
            var FDcMinPixel = G3LSCalibration.FloorMarkerPeakPredictedPixel(_state.BoothWidth, _state.BoothHeight, _state.GimbalRecessDepth, hlo, vlo, distanceFromCenter, _initialCamCalPoints);
            // The far distance is half the booth width less 8.25; for a booth width of 120 that
            // gives 51.75. Both predictions use the same booth geometry, camera settings and curve
            // points for this camera.
            var FDcMaxPixel = G3LSCalibration.FloorMarkerPeakPredictedPixel(_state.BoothWidth, _state.BoothHeight, _state.GimbalRecessDepth, hlo, vlo, max, _initialCamCalPoints);

            // Pads the window unevenly: 60 pixels before the near prediction and 85 after the far
            // one. Example: predictions of 700 and 1300 give a scan window of 640 to 1385, and the
            // zoom below then spans 490 to 1535.
            StartScanXPixel = FDcMinPixel - 60;
            StopScanXPixel = FDcMaxPixel + 85;
            Log.Record(Log.LineViewLogLevel.DBG, Log.LineViewLogCategory.GENRL, $"Rotation Alignment: Start Scan Pixel with DistanceFromCenter={distanceFromCenter} is {FDcMinPixel}, after buffer is {StartScanXPixel} ");
            Log.Record(Log.LineViewLogLevel.DBG, Log.LineViewLogCategory.GENRL, $"Rotation Alignment: Stop Scan Pixel with DistanceFromCenter={max} is {FDcMaxPixel} after buffer is {StopScanXPixel}");


            // zoom 300 pixel total, +/-150
            StartZoomXPixel = (StartScanXPixel - 150);
            StopZoomXPixel = (StopScanXPixel + 150);
        }

        /// <summary>
        /// Zooms in the graph to a specific pixel region
        /// </summary>
        /// <param name="startXLocation">starting pixel</param>
        /// <param name="stopXLocation">ending pixel</param>
        private void ZoomToStartStopPixels(int startXLocation, int stopXLocation)
        {
            // Axes[0] is the X axis because InitializePlotModel adds it first. Invalidating with
            // true redraws with the new limits.
            _plotModel.Axes[0].Minimum = startXLocation;
            _plotModel.Axes[0].Maximum = stopXLocation;
            _plotModel.InvalidatePlot(true);
        }

        /// <summary>
        /// Moves only the X extent of the shaded rectangle, Annotations[0]. The cast depends on the
        /// annotation order set in InitializePlotModel, and the change is drawn at the next
        /// invalidation.
        /// </summary>
        private void AddAnnotations(int startXLocation, int endXLocation)
        {
            // Annotation 1 is the scan rectangle
            ((RectangleAnnotation)_plotModel.Annotations[0]).MinimumX = startXLocation;
            ((RectangleAnnotation)_plotModel.Annotations[0]).MaximumX = endXLocation;
        }

        /// <summary>
        /// Positions the average line and the minimum line, Annotations[1] and [2] in the order
        /// InitializePlotModel adds them. The final RefreshPlot in ParseRawG3lsData draws them.
        /// </summary>
        private void UpdateMinAndAverageSignals(int minSignal, int avgSignal)
        {
            // Annotation 1 is the average signal threshhold, annotation 2 is the minimum signal threshhold
            ((LineAnnotation)_plotModel.Annotations[1]).Y = avgSignal;
            ((LineAnnotation)_plotModel.Annotations[2]).Y = minSignal;
        }

        private void UpdateStartStopScanRangeFromNewPreCalibrationData(PreCalibrationData preCalibrationData)
        {
            // Keeps the published object itself as the working copy, replacing the one built in
            // the constructor. Later replacement and clear events then edit this object.
            _preCalibrationData = preCalibrationData;
            UpdateScanAndZoomRange();
        }

        private void ParseNewInitialCalibrationData(G3LSCalibration.InitialCalibrationData initialCalibrationData)
        {
            // Scans every curve/camera pair. If several match this camera the last one wins; if
            // none match, the previous points stay.
            foreach (var item in initialCalibrationData.GetCalCurveAndCameras())
            {
                if (item.cameraSelection == _cameraSelection)
                {
                    _initialCamCalPoints = item.calCurvePoints;
                }
            }
        }

        // Step Methods
        public void StepEntered()
        {
            // Order matters: the window is recomputed first so the zoom and rectangle use the new
            // pixels, and looping starts last so incoming frames already see them.
            UpdateScanAndZoomRange();
            ZoomToStartStopPixels(StartZoomXPixel, StopZoomXPixel);
            AddAnnotations(StartScanXPixel, StopScanXPixel);
            Looping = true;
        }

        public void StepExited()
        {
            // Resets the running levels so the next entry starts fresh. Setting Looping false also
            // publishes the stop request.
            CurrentAverageSignalLevel = 0;
            MaxSignalLevel = 0;
            MinSignalLevel = 255;
            Looping = false;
        }

        /// <summary>
        /// Builds the plot model with the X axis first, then the Y axis, then three annotations in
        /// a fixed order that later index-based casts depend on. Only the selected camera's line
        /// and peak series are created, and both stay hidden until RefreshPlot shows them.
        /// </summary>
        private void InitializePlotModel(CameraSelection cameraSelection)
        {
            _plotModel = new PlotModel();
            _plotModel.LegendTitle = "Plot Legend";
            _plotModel.LegendOrientation = OxyPlot.LegendOrientation.Horizontal;
            _plotModel.LegendPlacement = OxyPlot.LegendPlacement.Inside;
            _plotModel.LegendPosition = OxyPlot.LegendPosition.TopLeft;
            _plotModel.LegendBackground = OxyColor.FromAColor(200, OxyColors.White);
            _plotModel.LegendBorder = OxyColors.Black;

            // Setup Axes with default values
            var xAxis = new LinearAxis
            {
                Position = AxisPosition.Bottom,
                Maximum = G3LSAlignment.PlotRange,
                Minimum = 0,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot,
                Title = "Pixel",
                IntervalLength = 100
            };
            _plotModel.Axes.Add(xAxis);

            // The Y range of -10 to 300 covers the byte signal range with a margin; peak-series
            // filler points at 1000 fall above it.
            var yAxis = new LinearAxis
            {
                Position = AxisPosition.Left,
                Maximum = 300,
                Minimum = -10,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot,
                Title = "Signal",
                IntervalLength = 50
            };
            _plotModel.Axes.Add(yAxis);

            // Add Annotations: scan rectangle, average signal line, minimum signal line
            var scanrect = new RectangleAnnotation
            {
                MinimumY = -1000,
                MaximumY = 1100,
                MinimumX = 950,
                MaximumX = 1050,
                Fill = OxyColor.FromArgb(50, 3, 148, 135),
                StrokeThickness = 0
            };
            // The initial X extent of 950 to 1050 is replaced on step entry. The Y extent reaches
            // far past both axis ends, so the band spans the full plot height.
            _plotModel.Annotations.Add(scanrect);

            // No Y is set here. UpdateMinAndAverageSignals positions this line and the next one on
            // every processed frame.
            _plotModel.Annotations.Add(new LineAnnotation{
                Text = "Signal",
                Type = LineAnnotationType.Horizontal,
                LineStyle = LineStyle.Solid,
                StrokeThickness = 2,
                TextVerticalAlignment = OxyPlot.VerticalAlignment.Bottom,
            });
            _plotModel.Annotations.Add(new LineAnnotation
            {
                Text = "Minimum",
                Type = LineAnnotationType.Horizontal,
                Color = OxyColor.FromArgb(100, 15, 81, 0),
                LineStyle = LineStyle.Solid,
                StrokeThickness = 2,
                TextLinePosition = 0.95,
                TextVerticalAlignment = OxyPlot.VerticalAlignment.Bottom,
            });

            // Setup the PlotController (replaces default controller that has some annoying functions for users)
            var plotController = new PlotController();

            // Alt with a left drag zooms to a rectangle, Shift with a left drag pans, and a left
            // double click resets the axes.
            plotController.BindMouseDown(OxyMouseButton.Left, OxyModifierKeys.Alt, PlotCommands.ZoomRectangle);
            plotController.BindMouseDown(OxyMouseButton.Left, OxyModifierKeys.Shift, PlotCommands.PanAt);
            plotController.BindMouseDown(OxyMouseButton.Left, OxyModifierKeys.None, 2, PlotCommands.ResetAt);
            this._plotController = plotController;

            // A selection outside the four cameras adds no series.
            switch (cameraSelection)
            {
                case CameraSelection.Camera1:
                    Cam1Line = new LineSeries()
                    {
                        Title = "Cam 1",
                        IsVisible = false,
                        Color = OxyColor.FromRgb(0, 0, 0),
                        CanTrackerInterpolatePoints = false,
                        StrokeThickness = 1,
                        MarkerType = MarkerType.Square,
                        MarkerSize = 2
                    };
                    _plotModel.Series.Add(Cam1Line);

                    // The peak series uses a dotted line and a heavier stroke than the raw line.
                    Cam1Peaks = new LineSeries()
                    {
                        Title = "Cam 1 Peaks",
                        LineStyle = LineStyle.Dot,
                        IsVisible = false,
                        Color = OxyColor.FromRgb(120, 120, 120),
                        CanTrackerInterpolatePoints = false,
                        StrokeThickness = 3
                    };
                    _plotModel.Series.Add(Cam1Peaks);
                    break;
                case CameraSelection.Camera2:
                    Cam2Line = new LineSeries()
                    {
                        Title = "Cam 2",
                        IsVisible = false,
                        Color = OxyColor.FromRgb(255, 0, 0),
                        CanTrackerInterpolatePoints = false,
                        StrokeThickness = 1,
                        MarkerType = MarkerType.Square,
                        MarkerSize = 2
                    };
                    _plotModel.Series.Add(Cam2Line);

                    Cam2Peaks = new LineSeries()
                    {
                        Title = "Cam 2 Peaks",
                        LineStyle = LineStyle.Dot,
                        IsVisible = false,
                        Color = OxyColor.FromRgb(255, 120, 120),
                        CanTrackerInterpolatePoints = false,
                        StrokeThickness = 3
                    };
                    _plotModel.Series.Add(Cam2Peaks);
                    break;
                case CameraSelection.Camera3:
                    Cam3Line = new LineSeries()
                    {
                        Title = "Cam 3",
                        IsVisible = false,
                        Color = OxyColor.FromRgb(0, 0, 255),
                        CanTrackerInterpolatePoints = false,
                        StrokeThickness = 1,
                        MarkerType = MarkerType.Square,
                        MarkerSize = 2
                    };
                    _plotModel.Series.Add(Cam3Line);

                    Cam3Peaks = new LineSeries()
                    {
                        Title = "Cam 3 Peaks",
                        LineStyle = LineStyle.Dot,
                        IsVisible = false,
                        Color = OxyColor.FromRgb(120, 120, 255),
                        CanTrackerInterpolatePoints = false,
                        StrokeThickness = 3
                    };
                    _plotModel.Series.Add(Cam3Peaks);
                    break;
                case CameraSelection.Camera4:
                    Cam4Line = new LineSeries()
                    {
                        Title = "Cam 4",
                        IsVisible = false,
                        Color = OxyColor.FromRgb(200, 0, 255),
                        CanTrackerInterpolatePoints = false,
                        StrokeThickness = 1,
                        MarkerType = MarkerType.Square,
                        MarkerSize = 2
                    };
                    _plotModel.Series.Add(Cam4Line);

                    Cam4Peaks = new LineSeries()
                    {
                        Title = "Cam 4 Peaks",
                        LineStyle = LineStyle.Dot,
                        IsVisible = false,
                        Color = OxyColor.FromRgb(200, 120, 255),
                        CanTrackerInterpolatePoints = false,
                        StrokeThickness = 3
                    };
                    _plotModel.Series.Add(Cam4Peaks);
                    break;

            }
        }

        /// <summary>
        /// Makes the selected camera's line visible, and its peak series visible only while
        /// PlotDetectedPeaks is set, then invalidates. With UpdateData true OxyPlot re-reads the
        /// series points; with false it only redraws, which is enough for styling changes.
        /// </summary>
        private void RefreshPlot(bool UpdateData = true)
        {
            switch (_cameraSelection)
            {
                case CameraSelection.Camera1:
                    Cam1Line.IsVisible = _cameraSelection == CameraSelection.Camera1;
                    Cam1Peaks.IsVisible = (_cameraSelection == CameraSelection.Camera1) && PlotDetectedPeaks;
                    break;
                case CameraSelection.Camera2:
                    Cam2Line.IsVisible = _cameraSelection == CameraSelection.Camera2;
                    Cam2Peaks.IsVisible = (_cameraSelection == CameraSelection.Camera2) && PlotDetectedPeaks;
                    break;
                case CameraSelection.Camera3:
                    Cam3Line.IsVisible = _cameraSelection == CameraSelection.Camera3;
                    Cam3Peaks.IsVisible = (_cameraSelection == CameraSelection.Camera3) && PlotDetectedPeaks;
                    break;
                case CameraSelection.Camera4:
                    Cam4Line.IsVisible = _cameraSelection == CameraSelection.Camera4;
                    Cam4Peaks.IsVisible = (_cameraSelection == CameraSelection.Camera4) && PlotDetectedPeaks;
                    break;
            }

            _plotModel.InvalidatePlot(UpdateData);
        }

        public void CleanStep()
        {
            // Only resets the debug view flag; StepExited handles the loop state and the signal
            // levels.
            DebugViewVisible = false;
        }
    }
}
