/*
 * View model for one camera's tilt-alignment step. The constructor keeps two pre-calibration
 * instances, a working one and an original one, builds the plot, and subscribes to
 * event-aggregator events. While Looping is true, each raw frame is copied into the selected
 * camera's plot series and G3LSAln LineData, then GetTiltData finds peaks in the ScanRange and
 * updates the tilt texts. Replacement and clear events swap per-camera calibration data between
 * the two instances and recompute TargetCenterPixelX. Commands toggle looping, move the stepper
 * and cycle the instruction images.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Torbenia.G3Ls;
using Prism.Commands;
using Prism.Events;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using Torbenia.LineScan.LineView.Core;
using Google.Protobuf;
using Google.Protobuf.Collections;
using System.Diagnostics;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.ViewModels
{
    /// <summary>
    /// The view model for the Tilt View
    /// </summary>
    public partial class TiltAlignmentStepViewModel : Prism.Mvvm.BindableBase, IBaseStepViewModel
    {
        private IEventAggregator _eventAggregator;
        private CameraSelection _cameraSelection;
        /// <summary>
        /// Working calibration data. Replacement events edit it, and both target-pixel computation
        /// and initial calibration read it.
        /// </summary>
        private PreCalibrationData _preCalibrationData;
        /// <summary>
        /// Kept unchanged after construction and used to restore a camera's calibration data when
        /// its replacement is cleared.
        /// </summary>
        private PreCalibrationData _originalPreCalibrationData;
        /// <summary>
        /// Index into TILT_IMAGE_LIST. It starts at 0, and the image commands keep it inside the
        /// array bounds.
        /// </summary>
        private int _imageIndex;
        private readonly ISimDimensionState _state;
        private DelegateCommand _loop_control;
        private DelegateCommand _commandSpoofTargetCenterPixelX;
        private DelegateCommand _commandContinueOverviewStepper;
        private DelegateCommand _commandBackOverviewStepper;
        private DelegateCommand _commandNextImage;
        private DelegateCommand _commandPreviousImage;
        private bool _grpcConnected;
        private bool _debugViewVisible;
        private bool _looping;
        /// <summary>
        /// Predicted pixel of the floor-marker peak. It is 0 until
        /// UpdateCenterPixelValueFromCameraChanged succeeds.
        /// </summary>
        private int _targetCenterPixelX;
        private bool _systemTiltOK;
        private bool _usingReplacementCameraPreCalData;
        private string _tiltInstructions = "";
        private string _cameraSelectionLabel = "Camera Unknown";
        private string _looping_state_string = "STOP";
        private bool _not_looping = true;
        private bool _show_point_markers = true;
        private bool _plot_detected_peaks = true;
        private string _camTiltText = "Camera UNKNOWN Tilt is UNKNOWN";
        private string _camTiltActionText = string.Empty;
        private string _systemTiltStateText = "System Tilt is UNKNOWN";
        private string _tiltMSG = string.Empty;
        private string _tiltImageSrc = "";

        public TiltAlignmentStepViewModel(IEventAggregator ea, IG3lsHubGrpcClients grpcService, CameraSelection camSelection, PreCalibrationData preCalibration, ISimDimensionState state)
        {
            //subscribe to events from GRPC
            _eventAggregator = ea;
            // Initial connection state, later kept current by GrpcConnectionChangedEvent.
            // Target-pixel recomputation does nothing while this is false.
            GRPCConnected = grpcService.Connected;

            this._cameraSelection = camSelection;
            this._state = state;

            // Both instances are built from the same source. A null argument gives two default
            // instances, whose CalibrationData the target computation checks for null.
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

            // _imageIndex is still 0 here, so the first image is shown.
            this.TiltImageSrc = TILT_IMAGE_LIST[_imageIndex];

            // The label also starts the construction log line. An unknown selection keeps "Camera
            // Unknown".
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
                default:
                    break;
            }

            _eventAggregator.GetEvent<Core.Events.GrpcConnectionChangedEvent>().Subscribe(
                connected =>
                {
                    this.GRPCConnected = connected;
                });

            // Frames are ignored unless Looping is true. Any exception from parsing is discarded,
            // and the next frame is handled as usual.
            _eventAggregator.GetEvent<Core.Events.G3lsRawDataEvent>().Subscribe(
                g3lsRawData => {
                    if (Looping && g3lsRawData != null)
                    {
                        try
                        {
                            ParseRawG3lsData(g3lsRawData);
                        }
                        catch
                        {
                        }
                    }
                });

            // Replaces only the named camera's data in the working copy, and a selection matching
            // no case changes nothing. The target pixel is recomputed only when the named camera
            // is this step's camera.
            _eventAggregator.GetEvent<Core.Events.NewReplacementCameraDataRequestedEvent>().Subscribe(
                replacementCameraData => {
                    switch (replacementCameraData.CameraBoardInfo.CameraSelection)
                    {
                        case CameraSelection.Camera1:
                            this._preCalibrationData.CalibrationData.Camera1CalData = replacementCameraData.CameraCalData;
                            break;
                        case CameraSelection.Camera2:
                            this._preCalibrationData.CalibrationData.Camera2CalData = replacementCameraData.CameraCalData;
                            break;
                        case CameraSelection.Camera3:
                            this._preCalibrationData.CalibrationData.Camera3CalData = replacementCameraData.CameraCalData;
                            break;
                        case CameraSelection.Camera4:
                            this._preCalibrationData.CalibrationData.Camera4CalData = replacementCameraData.CameraCalData;
                            break;
                    }

                    //update the pixel position with saved cal table (if the current camera has been changed)
                    if (replacementCameraData.CameraBoardInfo.CameraSelection == this._cameraSelection)
                    {
                        UsingReplacementCameraPreCalData = true;
                        UpdateCenterPixelFromNewPreCalibrationData(this._preCalibrationData);
                    }
                });

            // Restores the named camera's data from the original instance. As with replacement,
            // only this step's camera triggers a recomputation and clears
            // UsingReplacementCameraPreCalData.
            _eventAggregator.GetEvent<Core.Events.ClearReplacementCameraDataRequestedEvent>().Subscribe(
                cameraSelection => {
                    switch (cameraSelection)
                    {
                        case CameraSelection.Camera1:
                            this._preCalibrationData.CalibrationData.Camera1CalData = this._originalPreCalibrationData.CalibrationData.Camera1CalData;
                            break;
                        case CameraSelection.Camera2:
                            this._preCalibrationData.CalibrationData.Camera2CalData = this._originalPreCalibrationData.CalibrationData.Camera2CalData;
                            break;
                        case CameraSelection.Camera3:
                            this._preCalibrationData.CalibrationData.Camera3CalData = this._originalPreCalibrationData.CalibrationData.Camera3CalData;
                            break;
                        case CameraSelection.Camera4:
                            this._preCalibrationData.CalibrationData.Camera4CalData = this._originalPreCalibrationData.CalibrationData.Camera4CalData;
                            break;
                    }

                    //update the pixel position with saved cal table (if the current camera has been changed)
                    if (cameraSelection == this._cameraSelection)
                    {
                        UsingReplacementCameraPreCalData = false;
                        UpdateCenterPixelFromNewPreCalibrationData(this._preCalibrationData);
                    }
                });

            // The target pixel is recomputed from a working copy of the newly published data.
            _eventAggregator.GetEvent<Core.Events.NewPreCalibrationDataReadyForSteps>().Subscribe(
                (preCalibrationData) => {
                    // The working instance is replaced wholesale, so replacement data applied
                    // earlier is no longer in it. UsingReplacementCameraPreCalData is left as it
                    // was.
                    UpdateCenterPixelFromNewPreCalibrationData(new PreCalibrationData(preCalibrationData));
                });

            //initialize alignment object
            G3LSAln = new G3LSAlignment();
            // The series properties are null until this runs. Raw frames cannot reach them before
            // then because Looping starts false.
            InitializePlotModel(_cameraSelection);

            //read instructions
            TiltInstructions = InstructionParser.ParseInstructionFile("instructions/TiltAlignInstructions.txt");

            Core.Log.Record(
                Core.Log.LineViewLogLevel.Debug,
                Core.Log.LineViewLogCategory.Cal,
                CameraSelectionLabel + " Rotation Step View Plane Module constructed");
        }

        /// <summary>
        /// Each command is created on the first get and the same instance is returned afterwards.
        /// </summary>
        public DelegateCommand LoopControlCommand
        {
            get { return _loop_control ?? (_loop_control = new DelegateCommand(Start_Stop_Loop)); }
        }

        public DelegateCommand CommandSpoofTargetCenterPixelX
        {
            get { return _commandSpoofTargetCenterPixelX ?? (_commandSpoofTargetCenterPixelX = new DelegateCommand(SpoofTargetCenterPixel)); }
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

        /// <summary>
        /// Holds each camera's LineData, ScanRange, peaks and tilt state. This instance owns its
        /// own object and shares it with no other step.
        /// </summary>
        public G3LSAlignment G3LSAln { get; set; }

        /// <summary>
        /// Only the selected camera's Line and Peaks series are non-null.
        /// </summary>
        public LineSeries Cam1Line { get; private set; }
        public LineSeries Cam2Line { get; private set; }
        public LineSeries Cam3Line { get; private set; }
        public LineSeries Cam4Line { get; private set; }

        public LineSeries Cam1Peaks { get; private set; }
        public LineSeries Cam2Peaks { get; private set; }
        public LineSeries Cam3Peaks { get; private set; }
        public LineSeries Cam4Peaks { get; private set; }

        public string TiltInstructions
        {
            get { return _tiltInstructions; }
            set { this.SetProperty(ref _tiltInstructions, value); }
        }

        /// <summary>
        /// Also raises the change for DebugViewHidden, which is computed from this value. When
        /// true, the initial calibration falls back to the target pixel if it does not find exactly
        /// one peak.
        /// </summary>
        public bool DebugViewVisible
        {
            get { return _debugViewVisible; }
            set
            {
                this.SetProperty(ref _debugViewVisible, value);
                RaisePropertyChanged(nameof(DebugViewHidden));
            }
        }

        public bool DebugViewHidden
        {
            get { return !DebugViewVisible; }
        }

        public bool GRPCConnected
        {
            get { return _grpcConnected; }
            set { this.SetProperty(ref _grpcConnected, value); }
        }

        public string CameraSelectionLabel
        {
            get { return _cameraSelectionLabel; }
            set { this.SetProperty(ref _cameraSelectionLabel, value); }
        }

        /// <summary>
        /// Every set, even one that does not change the value, republishes the mat-calibration loop
        /// request and refreshes NotLooping.
        /// </summary>
        public bool Looping
        {
            get { return _looping; }
            set
            {
                this.SetProperty(ref _looping, value);
                NotLooping = !_looping;
                _eventAggregator.GetEvent<Core.Events.ModuleLoopingRequestEvent>().Publish(
                    new Tuple<G3lsHubGrpcClientService.ModuleRequestToLoop, bool>(G3lsHubGrpcClientService.ModuleRequestToLoop.MODULE_MAT_CALIBRATION, value));
            }
        }

        public string LoopStateString
        {
            get { return _looping_state_string; }
            set { this.SetProperty(ref _looping_state_string, value); }
        }

        public bool NotLooping
        {
            get { return _not_looping; }
            set { this.SetProperty(ref _not_looping, value); }
        }

        /// <summary>
        /// Applies to every series in the plot, including the peak series, which start without
        /// markers, and resets the marker size to 2 each time. RefreshPlot(false) redraws with the
        /// changed markers.
        /// </summary>
        public bool ShowPointMarkers
        {
            get { return _show_point_markers; }
            set
            {
                this.SetProperty(ref _show_point_markers, value);
                foreach (LineSeries series in _plotModel.Series)
                {
                    series.MarkerType = _show_point_markers ? MarkerType.Square : MarkerType.None;
                    series.MarkerSize = 2;
                }
                RefreshPlot(false);
            }
        }

        /// <summary>
        /// Stores the flag and redraws without reloading data.
        /// </summary>
        public bool PlotDetectedPeaks
        {
            get { return _plot_detected_peaks; }
            set
            {
                this.SetProperty(ref _plot_detected_peaks, value);
                RefreshPlot(false);
            }
        }

        /// <summary>
        /// Read by ZoomToPixel, AddAnnotations and the peak window used by the initial calibration.
        /// </summary>
        public int TargetCenterPixelX
        {
            get { return _targetCenterPixelX; }
            set { this.SetProperty(ref _targetCenterPixelX, value); }
        }

        public string CamTiltStateText
        {
            get { return _camTiltText; }
            set { this.SetProperty(ref _camTiltText, value); }
        }

        public string CamTiltActionText
        {
            get { return _camTiltActionText; }
            set { this.SetProperty(ref _camTiltActionText, value); }
        }

        public string SystemTiltStateText
        {
            get { return _systemTiltStateText; }
            set { this.SetProperty(ref _systemTiltStateText, value); }
        }

        public bool SystemTiltOK
        {
            get { return _systemTiltOK; }
            set { this.SetProperty(ref _systemTiltOK, value); }
        }

        public string TiltDebugMSG
        {
            get { return _tiltMSG; }
            set { this.SetProperty(ref _tiltMSG, value); }
        }

        public string TiltImageSrc
        {
            get { return _tiltImageSrc; }
            set { this.SetProperty(ref _tiltImageSrc, value); }
        }

        public bool UsingReplacementCameraPreCalData
        {
            get { return _usingReplacementCameraPreCalData; }
            set { this.SetProperty(ref _usingReplacementCameraPreCalData, value); }
        }

        //Callback for the science run tilt Module
        private void ParseRawG3lsData(G3lsRawData g3lsRawData)
        {
            if (g3lsRawData == null)
            {
                return;
            }

            // Placeholder values that the switch below replaces for any known camera.
            LineSeries cameraLineSeries = new LineSeries();

            ByteString lineByte = g3lsRawData.C1Line;
            int[] lineData = new int[2056];

            // Picks the selected camera's series, its byte line from the frame, and the array
            // returned by its LineData. That array is cleared and written in place rather than
            // replaced.
            switch (_cameraSelection)
            {
                case CameraSelection.Camera1:
                    cameraLineSeries = this.Cam1Line;
                    lineByte = g3lsRawData.C1Line;
                    lineData = G3LSAln.Cam1.LineData;

                    break;
                case CameraSelection.Camera2:
                    cameraLineSeries = this.Cam2Line;
                    lineByte = g3lsRawData.C2Line;
                    lineData = G3LSAln.Cam2.LineData;

                    break;
                case CameraSelection.Camera3:
                    cameraLineSeries = this.Cam3Line;
                    lineByte = g3lsRawData.C3Line;
                    lineData = G3LSAln.Cam3.LineData;

                    break;
                case CameraSelection.Camera4:
                    cameraLineSeries = this.Cam4Line;
                    lineByte = g3lsRawData.C4Line;
                    lineData = G3LSAln.Cam4.LineData;

                    break;
                default:
                    break;
            }

            // Invoke is synchronous, so the copy has finished before GetTiltData is dispatched
            // below.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                cameraLineSeries.Points.Clear();
                Array.Clear(lineData, 0, lineData.Length);

                // Copying stops at PlotRange samples, so a longer line is truncated and a shorter
                // one leaves the tail of lineData cleared.
                if (lineByte.Length > 0)
                {
                    // Each byte becomes both the point (i, b) and lineData[i]. For example, byte
                    // 200 at index 5 gives the point (5, 200). Point indexes therefore equal pixel
                    // numbers, which GetTiltData relies on when it reads Line.Points[i].
                    int i = 0;
                    foreach (byte b in lineByte)
                    {
                        cameraLineSeries.Points.Add(new DataPoint(i, b));
                        lineData[i] = b;
                        i++;

                        if (i == G3LSAlignment.PlotRange)
                        {
                            break;
                        }
                    }
                }
            }));

            // Peak search and the text updates also run on the UI thread. RefreshPlot then runs on
            // the calling thread.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => GetTiltData(_cameraSelection)));
            RefreshPlot(true);
        }

        /// <summary>
        /// For the selected camera, this replaces the tilt peaks with FindPeaks over the ScanRange
        /// and rebuilds the peak series. It then asks the tilt object for its state and shows the
        /// state and corrective-action texts. Each of the four branches does the same steps for one
        /// camera.
        /// </summary>
        private void GetTiltData(CameraSelection camSelection)
        {
            int j = 0;

            if (camSelection == CameraSelection.Camera1)
            {
                G3LSAln.Cam1.Tilt.Peaks.Clear();
                G3LSAln.Cam1.Tilt.Peaks = G3LSAlignment.FindPeaks(G3LSAln.Cam1.Tilt.ScanRange, G3LSAln.Cam1.LineData);
                Cam1Peaks.Points.Clear();

                if (G3LSAln.Cam1.Tilt.Peaks.Count > 0)
                {
                    // Walks the ScanRange in order and expects peaks in ascending pixel order
                    // within it. At the next expected peak (index j) it plots the real signal;
                    // elsewhere it plots 1000, above the axis, so the dotted line drops from
                    // off-chart to each peak. It stops after the last peak. For a range of 974 to
                    // 1074 with one peak at 1020, that is 46 off-chart points followed by the
                    // peak.
                    for (int i = G3LSAln.Cam1.Tilt.ScanRange.Start; i <= G3LSAln.Cam1.Tilt.ScanRange.End; i++)
                    {
                        if (i == G3LSAln.Cam1.Tilt.Peaks[j].Pixel)
                        {
                            Cam1Peaks.Points.Add(new DataPoint(i, Cam1Line.Points[i].Y));
                            G3LSAln.Cam1.Tilt.Peaks[j].Pixel = i;
                            j++;
                            if (j == G3LSAln.Cam1.Tilt.Peaks.Count)
                            {
                                break;
                            }
                        }
                        else
                            Cam1Peaks.Points.Add(new DataPoint(i, 1000));
                    }
                }

                // State is derived from the peaks just found. A null corrective action is shown as
                // an empty string.
                G3LSAln.Cam1.Tilt.DetermineState();

                CamTiltStateText = "Camera 1 Tilt: " + G3LSAln.Cam1.Tilt.StateText(G3LSAln.Cam1.Tilt.State);
                CamTiltActionText = G3LSAln.Cam1.Tilt.CorrectiveActionText(G3LSAln.Cam1.Tilt.State) ?? "";

                // The debug text is updated only in development builds.
                if (Settings.IsDevelopment)
                {
                    TiltDebugMSG = G3LSAln.Cam1.Tilt.DebugMessage;
                }
            }
            else if (camSelection == CameraSelection.Camera2)
            {
                // Same steps as the camera 1 branch, using camera 2's ScanRange, LineData and
                // series.
                G3LSAln.Cam2.Tilt.Peaks.Clear();
                G3LSAln.Cam2.Tilt.Peaks = G3LSAlignment.FindPeaks(G3LSAln.Cam2.Tilt.ScanRange, G3LSAln.Cam2.LineData);
                Cam2Peaks.Points.Clear();

                if (G3LSAln.Cam2.Tilt.Peaks.Count > 0)
                {
                    for (int i = G3LSAln.Cam2.Tilt.ScanRange.Start; i <= G3LSAln.Cam2.Tilt.ScanRange.End; i++)
                    {
                        if (i == G3LSAln.Cam2.Tilt.Peaks[j].Pixel)
                        {
                            Cam2Peaks.Points.Add(new DataPoint(i, Cam2Line.Points[i].Y));
                            G3LSAln.Cam2.Tilt.Peaks[j].Pixel = i;
                            j++;
                            if (j == G3LSAln.Cam2.Tilt.Peaks.Count)
                            {
                                break;
                            }
                        }
                        else
                            Cam2Peaks.Points.Add(new DataPoint(i, 1000));
                    }
                }

                G3LSAln.Cam2.Tilt.DetermineState();

                CamTiltStateText = "Camera 2 Tilt: " + G3LSAln.Cam2.Tilt.StateText(G3LSAln.Cam2.Tilt.State);
                CamTiltActionText = G3LSAln.Cam2.Tilt.CorrectiveActionText(G3LSAln.Cam2.Tilt.State) ?? "";

                if (Settings.IsDevelopment)
                {
                    TiltDebugMSG = G3LSAln.Cam2.Tilt.DebugMessage;
                }
            }
            else if (camSelection == CameraSelection.Camera3)
            {
                // Same steps as the camera 1 branch, using camera 3's data and series.
                G3LSAln.Cam3.Tilt.Peaks.Clear();
                G3LSAln.Cam3.Tilt.Peaks = G3LSAlignment.FindPeaks(G3LSAln.Cam3.Tilt.ScanRange, G3LSAln.Cam3.LineData);
                Cam3Peaks.Points.Clear();
                if (G3LSAln.Cam3.Tilt.Peaks.Count > 0)
                {
                    for (int i = G3LSAln.Cam3.Tilt.ScanRange.Start; i <= G3LSAln.Cam3.Tilt.ScanRange.End; i++)
                    {
                        if (i == G3LSAln.Cam3.Tilt.Peaks[j].Pixel)
                        {
                            Cam3Peaks.Points.Add(new DataPoint(i, Cam3Line.Points[i].Y));
                            G3LSAln.Cam3.Tilt.Peaks[j].Pixel = i;
                            j++;
                            if (j == G3LSAln.Cam3.Tilt.Peaks.Count)
                            {
                                break;
                            }
                        }
                        else
                            Cam3Peaks.Points.Add(new DataPoint(i, 1000));
                    }
                }

                G3LSAln.Cam3.Tilt.DetermineState();

                CamTiltStateText = "Camera 3 Tilt: " + G3LSAln.Cam3.Tilt.StateText(G3LSAln.Cam3.Tilt.State);
                CamTiltActionText = G3LSAln.Cam3.Tilt.CorrectiveActionText(G3LSAln.Cam3.Tilt.State) ?? "";

                if (Settings.IsDevelopment)
                {
                    TiltDebugMSG = G3LSAln.Cam3.Tilt.DebugMessage;
                }
            }
            else if (camSelection == CameraSelection.Camera4)
            {
                // Same steps as the camera 1 branch, using camera 4's data and series.
                G3LSAln.Cam4.Tilt.Peaks.Clear();
                G3LSAln.Cam4.Tilt.Peaks = G3LSAlignment.FindPeaks(G3LSAln.Cam4.Tilt.ScanRange, G3LSAln.Cam4.LineData);
                Cam4Peaks.Points.Clear();
                if (G3LSAln.Cam4.Tilt.Peaks.Count > 0)
                {
                    for (int i = G3LSAln.Cam4.Tilt.ScanRange.Start; i <= G3LSAln.Cam4.Tilt.ScanRange.End; i++)
                    {
                        if (i == G3LSAln.Cam4.Tilt.Peaks[j].Pixel)
                        {
                            Cam4Peaks.Points.Add(new DataPoint(i, Cam4Line.Points[i].Y));
                            G3LSAln.Cam4.Tilt.Peaks[j].Pixel = i;
                            j++;
                            if (j == G3LSAln.Cam4.Tilt.Peaks.Count)
                            {
                                break;
                            }
                        }
                        else
                            Cam4Peaks.Points.Add(new DataPoint(i, 1000));
                    }
                }

                G3LSAln.Cam4.Tilt.DetermineState();

                CamTiltStateText = "Camera 4 Tilt: " + G3LSAln.Cam4.Tilt.StateText(G3LSAln.Cam4.Tilt.State);
                CamTiltActionText = G3LSAln.Cam4.Tilt.CorrectiveActionText(G3LSAln.Cam4.Tilt.State) ?? "";

                if (Settings.IsDevelopment)
                {
                    TiltDebugMSG = G3LSAln.Cam4.Tilt.DebugMessage;
                }
            }

            // Combines IsOK from all four cameras in this instance's G3LSAln, although this method
            // runs DetermineState only for the selected camera.
            SystemTiltOK = G3LSAln.Cam1.Tilt.IsOK && G3LSAln.Cam2.Tilt.IsOK && G3LSAln.Cam3.Tilt.IsOK && G3LSAln.Cam4.Tilt.IsOK;
            SystemTiltStateText = SystemTiltOK ? "System Tilt is OK" : "Some cameras need adjustment";
            RefreshPlot(true);
        }

        /// <summary>
        /// Recomputes TargetCenterPixelX from booth geometry, the pre-calibration HLO and VLO
        /// (divided by 100), and the chosen camera's calibration data. It does nothing while
        /// disconnected. A missing CalibrationData or an unknown camera throws inside the try, the
        /// exception is discarded, and the old target stays. The parameter, not the field, picks
        /// the camera.
        /// </summary>
        private void UpdateCenterPixelValueFromCameraChanged(CameraSelection camSelection)
        {
            try 
            { 

                if (GRPCConnected)
                {
                    if (_preCalibrationData.CalibrationData == null)
                    {
                        throw new Exception("No precalibration data found");
                    }

                    // Missing CameraSettings give 0 for both offsets.
                    int cameraPreCalVLO = _preCalibrationData.CalibrationData?.CameraSettings?.VLO ?? 0;
                    int cameraPreCalHLO = _preCalibrationData.CalibrationData?.CameraSettings?.HLO ?? 0;

                    double PreCalVLODouble = cameraPreCalVLO / 100d;
                    double preCalHLODouble = cameraPreCalHLO / 100d;

                    // Placeholder that the switch replaces; the default case throws instead.
                    CameraCalData cameraCalData = new CameraCalData();
                    switch (camSelection)
                    {
                        case CameraSelection.Camera1:
                            cameraCalData = _preCalibrationData.CalibrationData.Camera1CalData;
                            break;
                        case CameraSelection.Camera2:
                            cameraCalData = _preCalibrationData.CalibrationData.Camera2CalData;
                            break;
                        case CameraSelection.Camera3:
                            cameraCalData = _preCalibrationData.CalibrationData.Camera3CalData;
                            break;
                        case CameraSelection.Camera4:
                            cameraCalData = _preCalibrationData.CalibrationData.Camera4CalData;
                            break;
                        default:
                            throw new Exception(String.Format("UpdateCenterPixelvalue: Failed to parse camera: {0}", camSelection));
                    }
                    // Uses the same inputs, including the trailing 0, as the middle-angle
                    // computation in RunInitialCalibration.
                    TargetCenterPixelX = G3LSCalibration.FloorMarkerPeakPredictedPixel(this._state.BoothWidth, this._state.BoothHeight, this._state.GimbalRecessDepth, preCalHLODouble, PreCalVLODouble, 0, cameraCalData);

                }

            }            
            catch (Exception)
            {

            }

        }
        private void UpdateCenterPixelFromNewPreCalibrationData(PreCalibrationData preCalibrationData)
        {
            // Later initial calibrations also read the data set here.
            this._preCalibrationData = preCalibrationData;
            UpdateCenterPixelValueFromCameraChanged(this._cameraSelection);

        }

        /// <summary>
        /// ICommand for spoofing button to update ONLY for text
        /// </summary>
        private void SpoofTargetCenterPixel()
        {
            // Re-applies zoom and annotations for the current target without recomputing it, which
            // also resets every camera's ScanRange.
            ZoomToPixel(TargetCenterPixelX);
            AddAnnotations(TargetCenterPixelX);
        }

        /// <summary>
        /// ICommand for continuing the camera align stepper
        /// </summary>
        private void ContinueCameraAlignStepper()
        {
            // Publishes this step's camera with the event, as the Back command does.
            _eventAggregator.GetEvent<Core.Events.SingleCameraAlignStepperContinueEvent>().Publish(_cameraSelection);
        }

        /// <summary>
        /// ICommand for going back to the Overview
        /// </summary>
        private void BackCameraAlignStepper()
        {
            _eventAggregator.GetEvent<Core.Events.SingleCameraAlignStepperBackEvent>().Publish(_cameraSelection);
        }

        private void NextImage()
        {
            // Wraps forward: with five entries, index 4 becomes 0.
            _imageIndex = ++_imageIndex % TILT_IMAGE_LIST.Length;
            TiltImageSrc = TILT_IMAGE_LIST[_imageIndex];
        }

        private void PreviousImage()
        {
            // Wraps backward: index 0 becomes Length - 1.
            _imageIndex--;
            if (_imageIndex < 0)
            {
                _imageIndex = TILT_IMAGE_LIST.Length - 1;
            }
            TiltImageSrc = TILT_IMAGE_LIST[_imageIndex];
        }

        /// <summary>
        /// Toggles looping and sets the label to the next action, "STOP" while looping and "START"
        /// otherwise.
        /// </summary>
        public void Start_Stop_Loop()
        {
            Looping = !Looping;
            LoopStateString = Looping ? "STOP" : "START";
        }
    }
}
