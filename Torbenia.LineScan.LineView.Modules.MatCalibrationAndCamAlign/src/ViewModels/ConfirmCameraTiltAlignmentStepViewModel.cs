/*
 * Drives one camera's tilt-confirmation step. While continuous scanning is on, each raw line frame
 * from the event aggregator is unpacked for the selected camera into a plot series and a
 * per-camera buffer in G3LSAln. Peaks inside a ±50 pixel window around TargetCenterPixelX then set
 * the tilt texts, the single-peak flag and the system-wide tilt flag. TargetCenterPixelX is
 * predicted from a working precalibration copy and the booth geometry, and is recomputed whenever
 * replacement or new precalibration data is published. StepEntered predicts the target, places the
 * plot window and scan ranges, then starts looping; StepExited stops looping and publishes the
 * detected middle pixel with the line data for final calibration.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Torbenia.G3Ls;
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.Events;
using Google.Protobuf;
using Google.Protobuf.Collections;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.ViewModels
{
    /// <summary>
    /// Bound to one camera chosen at construction. Only that camera's line and peak series are
    /// created, and the per-camera switches below pick that camera's series, bytes and buffers.
    /// </summary>
    public class ConfirmCameraTiltAlignmentStepViewModel : BindableBase, IBaseStepViewModel
    {
        private IEventAggregator _eventAggregator;
        private CameraSelection _cameraSelection;
        /// <summary>
        /// Working copy that the replacement-camera handlers edit in place and that the
        /// target-pixel prediction reads. It is replaced by a new object when new precalibration
        /// data is published.
        /// </summary>
        private PreCalibrationData _preCalibrationData;
        /// <summary>
        /// Construction-time copy, used only to restore a camera's entry when its replacement is
        /// cleared. Later published precalibration data does not update it.
        /// </summary>
        private PreCalibrationData _originalPreCalibrationData;
        /// <summary>
        /// Supplies booth width, booth height and gimbal recess depth to the target-pixel
        /// prediction.
        /// </summary>
        private readonly ISimDimensionState _state;

        /**********************************COMMANDS************************************/
        private DelegateCommand _loop_control;
        /// <summary>
        /// Backing fields for the commands below, each created on first access.
        /// </summary>
        private DelegateCommand _commandSpoofTargetCenterPixelX;
        private DelegateCommand _commandContinueOverviewStepper;
        private DelegateCommand _commandBackOverviewStepper;

        private string _confirmTiltInstructions = "";
        private bool _singlePeakInScanRange;
        /// <summary>
        /// While true, the single-peak check always passes and the saved middle pixel is
        /// TargetCenterPixelX itself rather than a detected peak.
        /// </summary>
        private bool _debugViewVisible;
        private bool _grpcConnected;
        private string _cameraSelectionLabel = "Camera Unknown";
        /// <summary>
        /// Gates frame parsing in the raw data handler; _not_looping mirrors its inverse for
        /// bindings.
        /// </summary>
        private bool _looping;
        private string _looping_state_string = "Continuous Scan - STOP";
        private bool _not_looping = true;
        private bool _show_point_markers = true;
        private bool _plot_detected_peaks = true;
        /// <summary>
        /// Predicted pixel of the floor marker peak. It is the centre of both the ±50 pixel scan
        /// window and the ±150 pixel plot window.
        /// </summary>
        private int _targetCenterPixelX;
        private string _camTiltText = "Camera UNKNOWN Tilt is UNKNOWN";
        private string _camTiltActionText = String.Empty;
        private string _systemTiltStateText = "System Tilt is UNKNOWN";
        private bool _systemTiltOK;
        private string _tiltMSG = String.Empty;
        /// <summary>
        /// True while this step's camera uses calibration data from a replacement-camera event
        /// instead of the construction-time data.
        /// </summary>
        private bool _usingReplacementCameraPreCalData;

        public ConfirmCameraTiltAlignmentStepViewModel(IEventAggregator ea,
                                                       IG3lsHubGrpcClients grpcService,
                                                       CameraSelection camSelection,
                                                       PreCalibrationData preCalibration,
                                                       ISimDimensionState state)
        {
            _eventAggregator = ea;
            // Starting connection state; later changes arrive through GrpcConnectionChangedEvent.
            // The target prediction does nothing while this is false.
            GRPCConnected = grpcService.Connected;
            _cameraSelection = camSelection;
            _state = state;

            // Two independent copies are made so that replacement edits to the working copy leave
            // the original available for restoring. A null argument yields two default instances.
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

            // Any other selection leaves the label at its default text.
            switch (camSelection)
            {
                case CameraSelection.Camera1: CameraSelectionLabel = "Camera 1"; break;
                case CameraSelection.Camera2: CameraSelectionLabel = "Camera 2"; break;
                case CameraSelection.Camera3: CameraSelectionLabel = "Camera 3"; break;
                case CameraSelection.Camera4: CameraSelectionLabel = "Camera 4"; break;
            }

            _eventAggregator.GetEvent<GrpcConnectionChangedEvent>().Subscribe(connected =>
            {
                GRPCConnected = connected;
            });

            // Frames are handled only while Looping is true. Any exception from parsing is caught
            // and dropped inside this handler, so it does not reach the publisher.
            _eventAggregator.GetEvent<G3lsRawDataEvent>().Subscribe(g3lsRawData =>
            {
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

            // Writes the replacement entry into the working copy for whichever camera it names.
            // Only when it names this step's camera does it set the flag and recompute the target.
            // The working copy itself is passed on, so it stays the same instance.
            _eventAggregator.GetEvent<NewReplacementCameraDataRequestedEvent>().Subscribe(replacementCameraData =>
            {
                switch (replacementCameraData.CameraBoardInfo.CameraSelection)
                {
                    case CameraSelection.Camera1: _preCalibrationData.CalibrationData.Camera1CalData = replacementCameraData.CameraCalData; break;
                    case CameraSelection.Camera2: _preCalibrationData.CalibrationData.Camera2CalData = replacementCameraData.CameraCalData; break;
                    case CameraSelection.Camera3: _preCalibrationData.CalibrationData.Camera3CalData = replacementCameraData.CameraCalData; break;
                    case CameraSelection.Camera4: _preCalibrationData.CalibrationData.Camera4CalData = replacementCameraData.CameraCalData; break;
                }
                if (replacementCameraData.CameraBoardInfo.CameraSelection == _cameraSelection)
                {
                    UsingReplacementCameraPreCalData = true;
                    UpdateCenterPixelFromNewPreCalibrationData(_preCalibrationData);
                }
            });

            // Restores the named camera's entry from the construction-time copy. For this step's
            // camera, it then clears the replacement flag and recomputes the target.
            _eventAggregator.GetEvent<ClearReplacementCameraDataRequestedEvent>().Subscribe(cameraSelection =>
            {
                switch (cameraSelection)
                {
                    case CameraSelection.Camera1: _preCalibrationData.CalibrationData.Camera1CalData = _originalPreCalibrationData.CalibrationData.Camera1CalData; break;
                    case CameraSelection.Camera2: _preCalibrationData.CalibrationData.Camera2CalData = _originalPreCalibrationData.CalibrationData.Camera2CalData; break;
                    case CameraSelection.Camera3: _preCalibrationData.CalibrationData.Camera3CalData = _originalPreCalibrationData.CalibrationData.Camera3CalData; break;
                    case CameraSelection.Camera4: _preCalibrationData.CalibrationData.Camera4CalData = _originalPreCalibrationData.CalibrationData.Camera4CalData; break;
                }
                if (cameraSelection == _cameraSelection)
                {
                    UsingReplacementCameraPreCalData = false;
                    UpdateCenterPixelFromNewPreCalibrationData(_preCalibrationData);
                }
            });

            // Unlike the replacement handlers, this makes the working copy a new object built from
            // the published data. UsingReplacementCameraPreCalData is left as it was.
            _eventAggregator.GetEvent<NewPreCalibrationDataReadyForSteps>().Subscribe(preCalibrationData =>
            {
                // The center pixel is recomputed from a working copy of the newly published data.
                UpdateCenterPixelFromNewPreCalibrationData(new PreCalibrationData(preCalibrationData));
            });

            // AddAnnotations, frame parsing and tilt detection all read and write the per-camera
            // entries of this object.
            G3LSAln = new G3LSAlignment();
            // Builds only the selected camera's series; the other Cam*Line and Cam*Peaks
            // properties stay null.
            InitializePlotModel(_cameraSelection);
            ConfirmTiltInstructions = InstructionParser.ParseInstructionFile("instructions/ConfirmAlignmentInstructions.txt");
            Log.Record(Log.LineViewLogLevel.Debug, Log.LineViewLogCategory.General, CameraSelectionLabel + " Rotation Step View Plane Module constructed");
        }

        /// <summary>
        /// Each command is created on first access and then reused.
        /// </summary>
        public DelegateCommand LoopControlCommand => _loop_control ?? (_loop_control = new DelegateCommand(Start_Stop_Loop));
        public DelegateCommand CommandSpoofTargetCenterPixelX => _commandSpoofTargetCenterPixelX ?? (_commandSpoofTargetCenterPixelX = new DelegateCommand(SpoofTargetCenterPixel));
        public DelegateCommand CommandContinueCameraAlignStepper => _commandContinueOverviewStepper ?? (_commandContinueOverviewStepper = new DelegateCommand(ContinueCameraAlignStepper));
        public DelegateCommand CommandBackCameraAlignStepper => _commandBackOverviewStepper ?? (_commandBackOverviewStepper = new DelegateCommand(BackCameraAlignStepper));

        /**********************************VARIABLE BINDINGS************************************/

        public G3LSAlignment G3LSAln { get; set; }

        public LineSeries Cam1Line { get; private set; }
        public LineSeries Cam2Line { get; private set; }
        public LineSeries Cam3Line { get; private set; }
        public LineSeries Cam4Line { get; private set; }
        public LineSeries Cam1Peaks { get; private set; }
        public LineSeries Cam2Peaks { get; private set; }
        public LineSeries Cam3Peaks { get; private set; }
        public LineSeries Cam4Peaks { get; private set; }

        public string ConfirmTiltInstructions
        {
            get { return _confirmTiltInstructions; }
            set { SetProperty(ref _confirmTiltInstructions, value, "ConfirmTiltInstructions"); }
        }

        public bool SinglePeakInScanRange
        {
            get { return _singlePeakInScanRange; }
            set { SetProperty(ref _singlePeakInScanRange, value, "SinglePeakInScanRange"); }
        }

        /// <summary>
        /// Raises DebugViewHidden explicitly because that property is computed from this one.
        /// Turning the view on forces SinglePeakInScanRange true at once. Turning it off leaves the
        /// flag set until the next frame re-evaluates it.
        /// </summary>
        public bool DebugViewVisible
        {
            get { return _debugViewVisible; }
            set
            {
                SetProperty(ref _debugViewVisible, value, "DebugViewVisible");
                base.RaisePropertyChanged("DebugViewHidden");
                if (value)
                {
                    SinglePeakInScanRange = true;
                }
            }
        }

        public bool DebugViewHidden => !DebugViewVisible;

        public bool GRPCConnected
        {
            get { return _grpcConnected; }
            set { SetProperty(ref _grpcConnected, value, "GRPCConnected"); }
        }

        public string CameraSelectionLabel
        {
            get { return _cameraSelectionLabel; }
            set { SetProperty(ref _cameraSelectionLabel, value, "CameraSelectionLabel"); }
        }

        /// <summary>
        /// The setter keeps NotLooping in step. It publishes the mat-calibration loop request on
        /// every assignment, even when SetProperty finds the value unchanged.
        /// </summary>
        public bool Looping
        {
            get { return _looping; }
            set
            {
                SetProperty(ref _looping, value, "Looping");
                NotLooping = !_looping;

                _eventAggregator.GetEvent<ModuleLoopingRequestEvent>().Publish(new Tuple<G3lsHubGrpcClientService.ModuleRequestToLoop, bool>(G3lsHubGrpcClientService.ModuleRequestToLoop.MODULE_MAT_CALIBRATION, value));
            }
        }

        public string LoopStateString
        {
            get { return _looping_state_string; }
            set { SetProperty(ref _looping_state_string, value, "LoopStateString"); }
        }

        public bool NotLooping
        {
            get { return _not_looping; }
            set { SetProperty(ref _not_looping, value, "NotLooping"); }
        }

        /// <summary>
        /// Applies the marker choice to every series in the plot model, peak series included, then
        /// redraws without reprocessing data.
        /// </summary>
        public bool ShowPointMarkers
        {
            get { return _show_point_markers; }
            set
            {
                SetProperty(ref _show_point_markers, value, "ShowPointMarkers");
                foreach (LineSeries lineSeries in _plotModel.Series)
                {
                    lineSeries.MarkerType = _show_point_markers ? MarkerType.Square : MarkerType.None;
                    lineSeries.MarkerSize = 2.0;
                }
                RefreshPlot(UpdateData: false);
            }
        }

        /// <summary>
        /// RefreshPlot reads this to show or hide the peak series; changing it only redraws.
        /// </summary>
        public bool PlotDetectedPeaks
        {
            get { return _plot_detected_peaks; }
            set
            {
                SetProperty(ref _plot_detected_peaks, value, "PlotDetectedPeaks");
                RefreshPlot(UpdateData: false);
            }
        }

        /// <summary>
        /// Set by the prediction in UpdateCenterPixelValueFromCameraChanged. The plot window and
        /// scan ranges follow a new value only when ZoomToPixel and AddAnnotations run, through
        /// StepEntered or the spoof command.
        /// </summary>
        public int TargetCenterPixelX
        {
            get { return _targetCenterPixelX; }
            set { SetProperty(ref _targetCenterPixelX, value, "TargetCenterPixelX"); }
        }

        /*******************************************GRAPH DATA AND VARIABLES**********************************************/
        [field: NonSerialized]
        public PlotModel _plotModel { get; private set; }
        [field: NonSerialized]
        public PlotController _plotController { get; private set; }

        /*******************************************Tilt Detection Variables**********************************************/
        public string CamTiltStateText
        {
            get { return _camTiltText; }
            set { SetProperty(ref _camTiltText, value, "CamTiltStateText"); }
        }

        public string CamTiltActionText
        {
            get { return _camTiltActionText; }
            set { SetProperty(ref _camTiltActionText, value, "CamTiltActionText"); }
        }

        public string SystemTiltStateText
        {
            get { return _systemTiltStateText; }
            set { SetProperty(ref _systemTiltStateText, value, "SystemTiltStateText"); }
        }

        /// <summary>
        /// True only when the tilt entries of all four cameras in G3LSAln report OK, not just this
        /// step's camera.
        /// </summary>
        public bool SystemTiltOK
        {
            get { return _systemTiltOK; }
            set { SetProperty(ref _systemTiltOK, value, "SystemTiltOK"); }
        }

        /*******************************************Common MSG BOX**********************************************/
        public string TiltDebugMSG
        {
            get { return _tiltMSG; }
            set { SetProperty(ref _tiltMSG, value, "TiltDebugMSG"); }
        }

        public bool UsingReplacementCameraPreCalData
        {
            get { return _usingReplacementCameraPreCalData; }
            set { SetProperty(ref _usingReplacementCameraPreCalData, value, "UsingReplacementCameraPreCalData"); }
        }

        /*******************************************METHODS********************************************************/
        private void ParseRawG3lsData(G3lsRawData g3lsRawData)
        {
            // Copies the selected camera's bytes into both the plot series and the buffer from
            // G3LSAln, then runs tilt detection, the single-peak check and a data redraw. Both
            // stages run synchronously on the UI dispatcher because they change plot series and
            // bound properties.
            if (g3lsRawData == null)
            {
                return;
            }

            // These starting values are replaced by the switch for each of the four camera values.
            LineSeries cameraLineSeries = new LineSeries();
            ByteString lineByte = g3lsRawData.C1Line;
            int[] lineData = new int[2056];

            switch (_cameraSelection)
            {
                case CameraSelection.Camera1:
                    cameraLineSeries = Cam1Line;
                    lineByte = g3lsRawData.C1Line;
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

            // Clears the series and zeroes the buffer first, so an empty frame leaves an empty
            // series and a flat buffer. Points are added in pixel order from 0, which lets
            // GetTiltData index Cam*Line.Points by pixel.
            Application.Current.Dispatcher.Invoke(() =>
            {
                cameraLineSeries.Points.Clear();
                Array.Clear(lineData, 0, lineData.Length);

                if (lineByte.Length != 0)
                {
                    int pixel = 0;
                    foreach (byte data in lineByte)
                    {
                        cameraLineSeries.Points.Add(new DataPoint((double)pixel, (double)data));
                        lineData[pixel] = data;
                        pixel++;

                        // The return leaves only this lambda: bytes beyond PlotRange are not
                        // copied, and the second dispatcher call still runs.
                        if (pixel == G3LSAlignment.PlotRange)
                        {
                            return;
                        }
                    }
                }
            });
            // Detection runs only after the buffer is filled. GetTiltData refreshes the plot
            // itself, and this call redraws again after the single-peak check.
            Application.Current.Dispatcher.Invoke(() =>
            {
                GetTiltData(_cameraSelection);
                UpdateIfSinglePeakInScanRange(_cameraSelection);
                RefreshPlot(UpdateData: true);
            });
        }

        /// <summary>
        /// Counts the peaks G3LSCalibration finds in TargetCenterPixelX±50 of the camera's buffer;
        /// with a target of 1000 the window is 950 to 1050. Exactly one peak, or an open debug
        /// view, sets the flag true.
        /// </summary>
        private void UpdateIfSinglePeakInScanRange(CameraSelection cameraSelection)
        {
            int[] rawData = new int[2056];

            switch (cameraSelection)
            {
                case CameraSelection.Camera1: rawData = G3LSAln.Cam1.LineData; break;
                case CameraSelection.Camera2: rawData = G3LSAln.Cam2.LineData; break;
                case CameraSelection.Camera3: rawData = G3LSAln.Cam3.LineData; break;
                case CameraSelection.Camera4: rawData = G3LSAln.Cam4.LineData; break;
            }

            // the scan range from TargetCenterPixelX - 50 to TargetCenterPixelX + 50 should contain a single peak
            ObservableCollection<G3LSCalibration.Peak> allPeaks = G3LSCalibration.FindAllPeaks(TargetCenterPixelX - 50, TargetCenterPixelX + 50, rawData);
            SinglePeakInScanRange = allPeaks.Count == 1 || DebugViewVisible;
        }

        /// <summary>
        /// For the selected camera only, this recomputes peaks in that camera's ScanRange, rebuilds
        /// its peak series, and gets its tilt state and texts. It then recomputes the system flag
        /// from all four entries. The four branches differ only in the camera they touch.
        /// </summary>
        private void GetTiltData(CameraSelection camSelection)
        {
            // Index into Peaks of the next peak the scan-range walk expects; only one camera
            // branch runs per call.
            int PixelCounter = 0;
            if (camSelection == CameraSelection.Camera1)
            {
                G3LSAln.Cam1.Tilt.Peaks.Clear();
                G3LSAln.Cam1.Tilt.Peaks = G3LSAlignment.FindPeaks(G3LSAln.Cam1.Tilt.ScanRange, G3LSAln.Cam1.LineData);
                Cam1Peaks.Points.Clear();
                if (G3LSAln.Cam1.Tilt.Peaks.Count > 0)
                {
                    // Walks the scan range once and matches peaks in list order, so it relies on
                    // Peaks being in ascending pixel order. Peak pixels take the signal from
                    // Cam1Line at that index; other pixels are plotted at 1000, above the Y axis's
                    // fixed 300 maximum. The walk stops after the last peak. Example: range 950 to
                    // 1050 with peaks at 980 and 1010 puts 950 to 979 and 981 to 1009 at 1000,
                    // real values at 980 and 1010, and nothing after 1010.
                    for (int i = G3LSAln.Cam1.Tilt.ScanRange.Start; i <= G3LSAln.Cam1.Tilt.ScanRange.End; i++)
                    {
                        if (i == G3LSAln.Cam1.Tilt.Peaks[PixelCounter].Pixel)
                        {
                            Cam1Peaks.Points.Add(new DataPoint(i, Cam1Line.Points[i].Y));
                            G3LSAln.Cam1.Tilt.Peaks[PixelCounter].Pixel = i;
                            PixelCounter++;
                            if (PixelCounter == G3LSAln.Cam1.Tilt.Peaks.Count)
                            {
                                break;
                            }
                        }
                        else
                        {
                            Cam1Peaks.Points.Add(new DataPoint(i, 1000.0));
                        }
                    }
                }
                // DetermineState runs on the freshly found Peaks before State is read for the
                // texts. A null action text becomes empty, and the debug message is copied only in
                // development builds.
                G3LSAln.Cam1.Tilt.DetermineState();
                CamTiltStateText = "Camera 1 Tilt: " + G3LSAln.Cam1.Tilt.StateText(G3LSAln.Cam1.Tilt.State);
                CamTiltActionText = G3LSAln.Cam1.Tilt.CorrectiveActionText(G3LSAln.Cam1.Tilt.State) ?? "";
                if (Settings.IsDevelopment)
                {
                    TiltDebugMSG = G3LSAln.Cam1.Tilt.DebugMessage;
                }
            }
            else if (camSelection == CameraSelection.Camera2)
            {
                // Same steps as the Camera 1 branch, applied to Camera 2's tilt entry, buffer and
                // series.
                G3LSAln.Cam2.Tilt.Peaks.Clear();
                G3LSAln.Cam2.Tilt.Peaks = G3LSAlignment.FindPeaks(G3LSAln.Cam2.Tilt.ScanRange, G3LSAln.Cam2.LineData);
                Cam2Peaks.Points.Clear();
                if (G3LSAln.Cam2.Tilt.Peaks.Count > 0)
                {
                    for (int i = G3LSAln.Cam2.Tilt.ScanRange.Start; i <= G3LSAln.Cam2.Tilt.ScanRange.End; i++)
                    {
                        if (i == G3LSAln.Cam2.Tilt.Peaks[PixelCounter].Pixel)
                        {
                            Cam2Peaks.Points.Add(new DataPoint(i, Cam2Line.Points[i].Y));
                            G3LSAln.Cam2.Tilt.Peaks[PixelCounter].Pixel = i;
                            PixelCounter++;
                            if (PixelCounter == G3LSAln.Cam2.Tilt.Peaks.Count)
                            {
                                break;
                            }
                        }
                        else
                        {
                            Cam2Peaks.Points.Add(new DataPoint(i, 1000.0));
                        }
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
                // Same steps as the Camera 1 branch, applied to Camera 3's tilt entry, buffer and
                // series.
                G3LSAln.Cam3.Tilt.Peaks.Clear();
                G3LSAln.Cam3.Tilt.Peaks = G3LSAlignment.FindPeaks(G3LSAln.Cam3.Tilt.ScanRange, G3LSAln.Cam3.LineData);
                Cam3Peaks.Points.Clear();
                if (G3LSAln.Cam3.Tilt.Peaks.Count > 0)
                {
                    for (int i = G3LSAln.Cam3.Tilt.ScanRange.Start; i <= G3LSAln.Cam3.Tilt.ScanRange.End; i++)
                    {
                        if (i == G3LSAln.Cam3.Tilt.Peaks[PixelCounter].Pixel)
                        {
                            Cam3Peaks.Points.Add(new DataPoint(i, Cam3Line.Points[i].Y));
                            G3LSAln.Cam3.Tilt.Peaks[PixelCounter].Pixel = i;
                            PixelCounter++;
                            if (PixelCounter == G3LSAln.Cam3.Tilt.Peaks.Count)
                            {
                                break;
                            }
                        }
                        else
                        {
                            Cam3Peaks.Points.Add(new DataPoint(i, 1000.0));
                        }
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
                // Same steps as the Camera 1 branch, applied to Camera 4's tilt entry, buffer and
                // series.
                G3LSAln.Cam4.Tilt.Peaks.Clear();
                G3LSAln.Cam4.Tilt.Peaks = G3LSAlignment.FindPeaks(G3LSAln.Cam4.Tilt.ScanRange, G3LSAln.Cam4.LineData);
                Cam4Peaks.Points.Clear();
                if (G3LSAln.Cam4.Tilt.Peaks.Count > 0)
                {
                    for (int i = G3LSAln.Cam4.Tilt.ScanRange.Start; i <= G3LSAln.Cam4.Tilt.ScanRange.End; i++)
                    {
                        if (i == G3LSAln.Cam4.Tilt.Peaks[PixelCounter].Pixel)
                        {
                            Cam4Peaks.Points.Add(new DataPoint(i, Cam4Line.Points[i].Y));
                            G3LSAln.Cam4.Tilt.Peaks[PixelCounter].Pixel = i;
                            PixelCounter++;
                            if (PixelCounter == G3LSAln.Cam4.Tilt.Peaks.Count)
                            {
                                break;
                            }
                        }
                        else
                        {
                            Cam4Peaks.Points.Add(new DataPoint(i, 1000.0));
                        }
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

            // Cameras other than the selected one are not re-evaluated here, so their IsOK values
            // are whatever their tilt entries currently hold.
            SystemTiltOK = G3LSAln.Cam1.Tilt.IsOK && G3LSAln.Cam2.Tilt.IsOK && G3LSAln.Cam3.Tilt.IsOK && G3LSAln.Cam4.Tilt.IsOK;
            SystemTiltStateText = SystemTiltOK ? "System Tilt is OK" : "Some cameras need adjustment";
            RefreshPlot(UpdateData: true);
        }

        /// <summary>
        /// When camera changed, precal data should be refreshed in UI
        /// </summary>
        private void UpdateCenterPixelValueFromCameraChanged(CameraSelection camSelection)
        {
            // The prediction runs only while connected. Any exception, including missing
            // calibration data or an unknown camera, is caught here and leaves TargetCenterPixelX
            // unchanged.
            try
            {
                if (GRPCConnected)
                {
                    if (_preCalibrationData.CalibrationData == null) throw new Exception("No precalibration data found");
                    int vlo = _preCalibrationData.CalibrationData?.CameraSettings?.VLO ?? 0;
                    int hlo = _preCalibrationData.CalibrationData?.CameraSettings?.HLO ?? 0;
                    // VLO and HLO are stored in hundredths of an inch. For example, VLO 250 becomes
                    // 2.5 in and HLO -125 becomes -1.25 in. Missing settings fall back to 0.
                    double vloInches = vlo / 100.0;
                    double hloInches = hlo / 100.0;
                    CameraCalData camCalData = new CameraCalData();
                    // Picks the working copy's calibration entry for the camera; replacement
                    // events may have changed it.
                    switch (camSelection)
                    {
                        case CameraSelection.Camera1: camCalData = _preCalibrationData.CalibrationData.Camera1CalData; break;
                        case CameraSelection.Camera2: camCalData = _preCalibrationData.CalibrationData.Camera2CalData; break;
                        case CameraSelection.Camera3: camCalData = _preCalibrationData.CalibrationData.Camera3CalData; break;
                        case CameraSelection.Camera4: camCalData = _preCalibrationData.CalibrationData.Camera4CalData; break;
                        default: throw new Exception(string.Format("UpdateCenterPixelvalue: Failed to parse camera: {0}", camSelection));
                    }
                    // Takes booth width, booth height and gimbal recess depth from _state, the
                    // offsets in inches, and the selected camera's entry. The result centres the
                    // scan and plot windows only once ZoomToPixel and AddAnnotations run.
                    TargetCenterPixelX = G3LSCalibration.FloorMarkerPeakPredictedPixel(_state.BoothWidth, _state.BoothHeight, _state.GimbalRecessDepth, hloInches, vloInches, 0.0, camCalData);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Adopts the given object itself as the working copy, then recomputes the target for this
        /// step's camera.
        /// </summary>
        private void UpdateCenterPixelFromNewPreCalibrationData(PreCalibrationData preCalibrationData)
        {
            _preCalibrationData = preCalibrationData;
            UpdateCenterPixelValueFromCameraChanged(_cameraSelection);
        }

        /// <summary>
        /// Applies the current TargetCenterPixelX to the plot window, the annotations and all four
        /// scan ranges without recomputing it.
        /// </summary>
        private void SpoofTargetCenterPixel()
        {
            ZoomToPixel(TargetCenterPixelX);
            AddAnnotations(TargetCenterPixelX);
        }

        /// <summary>
        /// Publishes the single-camera continue event with this camera, then the overview continue
        /// event, in that order.
        /// </summary>
        private void ContinueCameraAlignStepper()
        {
            _eventAggregator.GetEvent<SingleCameraAlignStepperContinueEvent>().Publish(_cameraSelection);
            _eventAggregator.GetEvent<CalAndAlignOverviewStepperContinueEvent>().Publish();
        }

        private void BackCameraAlignStepper()
        {
            _eventAggregator.GetEvent<SingleCameraAlignStepperBackEvent>().Publish(_cameraSelection);
        }

        /// <summary>
        /// Toggles through the Looping setter, which also publishes the loop request. The button
        /// text then names the action now available.
        /// </summary>
        public void Start_Stop_Loop()
        {
            Looping = !Looping;
            LoopStateString = Looping ? "Continuous Scan - STOP" : "Continuous Scan - START";
        }

        /// <summary>
        /// Order matters. The target is predicted first, then the plot window and scan ranges are
        /// placed around it, and only then does looping start. That way, frames parsed from then on
        /// are analysed against the new scan ranges.
        /// </summary>
        public void StepEntered()
        {
            UpdateCenterPixelValueFromCameraChanged(_cameraSelection);
            ZoomToPixel(TargetCenterPixelX);
            AddAnnotations(TargetCenterPixelX);
            Looping = true;
            LoopStateString = "Continuous Scan - STOP";
        }

        /// <summary>
        /// Stops looping before saving. An exception from the save, raised when the peak count is
        /// not one and the debug view is hidden, propagates out of this method.
        /// </summary>
        public void StepExited()
        {
            Looping = false;
            LoopStateString = "Continuous Scan - START";
            SaveCameraMiddlePixelForFinalCalibration(_cameraSelection);
        }

        /// <summary>
        /// Picks the middle pixel for final calibration. With the debug view open it is
        /// TargetCenterPixelX itself. Otherwise exactly one peak must lie in TargetCenterPixelX±50,
        /// or an exception is thrown. The published message carries the camera, that pixel and the
        /// buffer from G3LSAln.
        /// </summary>
        private void SaveCameraMiddlePixelForFinalCalibration(CameraSelection cameraSelection)
        {
            int peakPixel = 0;
            int[] lineData = new int[2056];

            switch (cameraSelection)
            {
                case CameraSelection.Camera1: lineData = G3LSAln.Cam1.LineData; break;
                case CameraSelection.Camera2: lineData = G3LSAln.Cam2.LineData; break;
                case CameraSelection.Camera3: lineData = G3LSAln.Cam3.LineData; break;
                case CameraSelection.Camera4: lineData = G3LSAln.Cam4.LineData; break;
            }
            // Uses the same ±50 window and peak finder as UpdateIfSinglePeakInScanRange, so for
            // the same buffer the save agrees with the flag the view shows.
            ObservableCollection<G3LSCalibration.Peak> allPeaks = G3LSCalibration.FindAllPeaks(TargetCenterPixelX - 50, TargetCenterPixelX + 50, lineData);

            if (DebugViewVisible)
            {
                peakPixel = TargetCenterPixelX;
            }
            else if (allPeaks.Count == 1)
            {
                peakPixel = allPeaks.ElementAt(0).Pixel;
            }
            else
            {
                throw new Exception(string.Format("Camera 1 found {0} peaks. Expected 1 peak", allPeaks.Count));
            }

            G3LSAlignment.FinalCameraAlignEventMessage finalAlignMessage = new G3LSAlignment.FinalCameraAlignEventMessage();
            finalAlignMessage.CamSelection = cameraSelection;
            finalAlignMessage.MiddlePixel = peakPixel;
            finalAlignMessage.LineData = lineData;

            _eventAggregator.GetEvent<FinalAlignmentMiddlePixelEvent>().Publish(finalAlignMessage);
        }

        /// <summary>
        /// Interpolates the angle for a pixel from the calibration curve points
        /// </summary>
        private double CalAngle(double dPixel, RepeatedField<CalCurvePoint> calPoints)
        {
            // Finds j, the first point whose FPixel exceeds dPixel, then interpolates linearly
            // between points j-1 and j. Before the first point or past the last, it extrapolates
            // from the first two or the last two points. It needs at least two points sorted by
            // FPixel. Example with (0,10), (100,20), (200,40): pixel 150 gives j=2 and
            // 20+50*20/100=30; pixel -50 gives j=0 and 5; pixel 250 gives j=3 and 50.
            int j = 0;
            double dAngle;
            int pointCount = calPoints.Count;
            j = 0;
            while (j < pointCount)
            {
                if (calPoints[j].FPixel > dPixel) break;
                j++;
            }

            if (j == 0)
            {
                dAngle = calPoints[0].FAngle + (dPixel - calPoints[0].FPixel) * (calPoints[1].FAngle - calPoints[0].FAngle) / (calPoints[1].FPixel - calPoints[0].FPixel);
            }
            else if (j == pointCount)
            {
                dAngle = calPoints[pointCount - 2].FAngle + (dPixel - calPoints[pointCount - 2].FPixel) * (calPoints[pointCount - 1].FAngle - calPoints[pointCount - 2].FAngle) / (calPoints[pointCount - 1].FPixel - calPoints[pointCount - 2].FPixel);
            }
            else
            {
                dAngle = calPoints[j - 1].FAngle + (dPixel - calPoints[j - 1].FPixel) * (calPoints[j].FAngle - calPoints[j - 1].FAngle) / (calPoints[j].FPixel - calPoints[j - 1].FPixel);
            }
            return dAngle;
        }

        private void InitializePlotModel(CameraSelection cameraSelection)
        {
            //Plot Model
            _plotModel = new PlotModel();
            // Axis and annotation order here is relied on elsewhere. Axes[0] is the pixel axis
            // that ZoomToPixel moves; Annotations[0] is the scan-range rectangle and
            // Annotations[1] the target line, both used by AddAnnotations.
            _plotModel.LegendTitle = "Plot Legend";
            _plotModel.LegendOrientation = LegendOrientation.Horizontal;
            _plotModel.LegendPlacement = LegendPlacement.Inside;
            _plotModel.LegendPosition = LegendPosition.TopLeft;
            _plotModel.LegendBackground = OxyColor.FromAColor(200, OxyColors.White);
            _plotModel.LegendBorder = OxyColors.Black;

            //X Axis
            LinearAxis x_axis_bottom = new LinearAxis();
            x_axis_bottom.Position = AxisPosition.Bottom;
            x_axis_bottom.Maximum = (double)G3LSAlignment.PlotRange;
            x_axis_bottom.Minimum = 0.0;
            x_axis_bottom.MajorGridlineStyle = LineStyle.Solid;
            x_axis_bottom.MinorGridlineStyle = LineStyle.Dot;
            x_axis_bottom.Title = "Pixel";
            x_axis_bottom.IntervalLength = 100.0;
            // Pan and zoom are disabled on both axes, so the visible pixel window changes only
            // through ZoomToPixel.
            x_axis_bottom.IsPanEnabled = false;
            x_axis_bottom.IsZoomEnabled = false;
            _plotModel.Axes.Add(x_axis_bottom);

            //Y Axis
            LinearAxis y_axis_left = new LinearAxis();
            y_axis_left.Position = AxisPosition.Left;
            // The Y range is fixed at -10 to 300, so GetTiltData's filler points at 1000 fall
            // outside it.
            y_axis_left.Maximum = 300.0;
            y_axis_left.Minimum = -10.0;
            y_axis_left.MajorGridlineStyle = LineStyle.Solid;
            y_axis_left.MinorGridlineStyle = LineStyle.Dot;
            y_axis_left.Title = "Signal";
            y_axis_left.IntervalLength = 50.0;
            y_axis_left.IsPanEnabled = false;
            y_axis_left.IsZoomEnabled = false;
            _plotModel.Axes.Add(y_axis_left);

            //Annotation
            RectangleAnnotation rectangleAnnotation = new RectangleAnnotation();
            // Spanning -1000 to 1000 keeps the band full height over the fixed Y axis. Its X
            // extent is set later by AddAnnotations.
            rectangleAnnotation.MinimumY = -1000.0;
            rectangleAnnotation.MaximumY = 1000.0;
            rectangleAnnotation.Fill = OxyColor.FromArgb(50, 3, 148, 135);
            rectangleAnnotation.StrokeThickness = 0.0;

            _plotModel.Annotations.Add(rectangleAnnotation);

            //Annotation
            LineAnnotation lineAnnotation = new LineAnnotation();
            // Its X position is set by AddAnnotations.
            lineAnnotation.Type = LineAnnotationType.Vertical;
            lineAnnotation.StrokeThickness = 4.0;
            lineAnnotation.Text = "Target Line";
            lineAnnotation.TextLinePosition = 0.3;

            _plotModel.Annotations.Add(lineAnnotation);

            //Plot Controller
            _plotController = new PlotController();

            // Only the selected camera's line and peak series are added, both hidden until
            // RefreshPlot shows them. The line series starts with square markers to match the
            // ShowPointMarkers default.
            switch (cameraSelection)
            {
                case CameraSelection.Camera1:
                {
                    //Line Series
                    LineSeries lineSeriesCam1 = new LineSeries();
                    lineSeriesCam1.Title = "Cam 1";
                    lineSeriesCam1.IsVisible = false;
                    lineSeriesCam1.Color = OxyColor.FromRgb(0, 0, 0);
                    lineSeriesCam1.CanTrackerInterpolatePoints = false;
                    lineSeriesCam1.StrokeThickness = 1.0;
                    lineSeriesCam1.MarkerType = MarkerType.Square;
                    lineSeriesCam1.MarkerSize = 2.0;
                    Cam1Line = lineSeriesCam1;
                    _plotModel.Series.Add(Cam1Line);

                    // The peak series gets no markers here; ShowPointMarkers later sets markers on
                    // every series, this one included.
                    LineSeries lineSeriesCam1Peaks = new LineSeries();
                    lineSeriesCam1Peaks.Title = "Cam 1 Peaks";
                    lineSeriesCam1Peaks.LineStyle = LineStyle.Dot;
                    lineSeriesCam1Peaks.IsVisible = false;
                    lineSeriesCam1Peaks.Color = OxyColor.FromRgb(120, 120, 120);
                    lineSeriesCam1Peaks.CanTrackerInterpolatePoints = false;
                    lineSeriesCam1Peaks.StrokeThickness = 3.0;
                    Cam1Peaks = lineSeriesCam1Peaks;
                    _plotModel.Series.Add(Cam1Peaks);
                    break;
                }
                case CameraSelection.Camera2:
                {
                    //Line Series
                    LineSeries lineSeriesCam2 = new LineSeries();
                    lineSeriesCam2.Title = "Cam 2";
                    lineSeriesCam2.IsVisible = false;
                    lineSeriesCam2.Color = OxyColor.FromRgb(255, 0, 0);
                    lineSeriesCam2.CanTrackerInterpolatePoints = false;
                    lineSeriesCam2.StrokeThickness = 1.0;
                    lineSeriesCam2.MarkerType = MarkerType.Square;
                    lineSeriesCam2.MarkerSize = 2.0;
                    Cam2Line = lineSeriesCam2;
                    _plotModel.Series.Add(Cam2Line);

                    LineSeries lineSeriesCam2Peaks = new LineSeries();
                    lineSeriesCam2Peaks.Title = "Cam 2 Peaks";
                    lineSeriesCam2Peaks.LineStyle = LineStyle.Dot;
                    lineSeriesCam2Peaks.IsVisible = false;
                    lineSeriesCam2Peaks.Color = OxyColor.FromRgb(255, 120, 120);
                    lineSeriesCam2Peaks.CanTrackerInterpolatePoints = false;
                    lineSeriesCam2Peaks.StrokeThickness = 3.0;
                    Cam2Peaks = lineSeriesCam2Peaks;
                    _plotModel.Series.Add(Cam2Peaks);
                    break;
                }
                case CameraSelection.Camera3:
                {
                    //Line Series
                    LineSeries lineSeriesCam3 = new LineSeries();
                    lineSeriesCam3.Title = "Cam 3";
                    lineSeriesCam3.IsVisible = false;
                    lineSeriesCam3.Color = OxyColor.FromRgb(0, 0, 255);
                    lineSeriesCam3.CanTrackerInterpolatePoints = false;
                    lineSeriesCam3.StrokeThickness = 1.0;
                    lineSeriesCam3.MarkerType = MarkerType.Square;
                    lineSeriesCam3.MarkerSize = 2.0;
                    Cam3Line = lineSeriesCam3;
                    _plotModel.Series.Add(Cam3Line);

                    LineSeries lineSeriesCam3Peaks = new LineSeries();
                    lineSeriesCam3Peaks.Title = "Cam 3 Peaks";
                    lineSeriesCam3Peaks.LineStyle = LineStyle.Dot;
                    lineSeriesCam3Peaks.IsVisible = false;
                    lineSeriesCam3Peaks.Color = OxyColor.FromRgb(120, 120, 255);
                    lineSeriesCam3Peaks.CanTrackerInterpolatePoints = false;
                    lineSeriesCam3Peaks.StrokeThickness = 3.0;
                    Cam3Peaks = lineSeriesCam3Peaks;
                    _plotModel.Series.Add(Cam3Peaks);
                    break;
                }
                case CameraSelection.Camera4:
                {
                    //Line Series
                    LineSeries lineSeriesCam4 = new LineSeries();
                    lineSeriesCam4.Title = "Cam 4";
                    lineSeriesCam4.IsVisible = false;
                    lineSeriesCam4.Color = OxyColor.FromRgb(200, 0, 255);
                    lineSeriesCam4.CanTrackerInterpolatePoints = false;
                    lineSeriesCam4.StrokeThickness = 1.0;
                    lineSeriesCam4.MarkerType = MarkerType.Square;
                    lineSeriesCam4.MarkerSize = 2.0;
                    Cam4Line = lineSeriesCam4;
                    _plotModel.Series.Add(Cam4Line);

                    LineSeries lineSeriesCam4Peaks = new LineSeries();
                    lineSeriesCam4Peaks.Title = "Cam 4 Peaks";
                    lineSeriesCam4Peaks.LineStyle = LineStyle.Dot;
                    lineSeriesCam4Peaks.IsVisible = false;
                    lineSeriesCam4Peaks.Color = OxyColor.FromRgb(200, 120, 255);
                    lineSeriesCam4Peaks.CanTrackerInterpolatePoints = false;
                    lineSeriesCam4Peaks.StrokeThickness = 3.0;
                    Cam4Peaks = lineSeriesCam4Peaks;
                    _plotModel.Series.Add(Cam4Peaks);
                    break;
                }
            }
        }

        /// <summary>
        /// Sets a 300-pixel window centred on the target; for example, target 1000 gives 850 to
        /// 1150. It then redraws with a data update.
        /// </summary>
        private void ZoomToPixel(int targetCenterPixelX)
        {
            _plotModel.Axes[0].Minimum = (double)(targetCenterPixelX - 150);
            _plotModel.Axes[0].Maximum = (double)(targetCenterPixelX + 150);

            _plotModel.InvalidatePlot(true);
        }

        /// <summary>
        /// Places the annotations and scan ranges around the given pixel
        /// </summary>
        /// <param name="XCoordinate">Target center pixel</param>
        private void AddAnnotations(int XCoordinate)
        {
            //Rectangle annotation covers the scan range
            RectangleAnnotation annotation = (RectangleAnnotation)_plotModel.Annotations[0];
            // The shaded band and every camera's scan range share the same ±50 pixel window;
            // target 1000 gives 950 to 1050.
            annotation.MinimumX = (double)(XCoordinate - 50);
            annotation.MaximumX = (double)(XCoordinate + 50);

            //Line annotation marks the target position
            LineAnnotation lineAnnotation = (LineAnnotation)_plotModel.Annotations[1];
            lineAnnotation.X = (double)XCoordinate;

            // All four cameras' scan ranges are set, though GetTiltData reads only the selected
            // camera's.
            G3LSAln.Cam1.Tilt.ScanRange = new G3LSAlignment.ScanRange(XCoordinate - 50, XCoordinate + 50);
            G3LSAln.Cam2.Tilt.ScanRange = new G3LSAlignment.ScanRange(XCoordinate - 50, XCoordinate + 50);
            G3LSAln.Cam3.Tilt.ScanRange = new G3LSAlignment.ScanRange(XCoordinate - 50, XCoordinate + 50);
            G3LSAln.Cam4.Tilt.ScanRange = new G3LSAlignment.ScanRange(XCoordinate - 50, XCoordinate + 50);
        }

        private void RefreshPlot(bool UpdateData = true)
        {
            // Within each case the comparison is always true, so the line series is shown and the
            // peak series follows PlotDetectedPeaks.
            switch (_cameraSelection)
            {
                case CameraSelection.Camera1:
                    Cam1Line.IsVisible = _cameraSelection == CameraSelection.Camera1;
                    Cam1Peaks.IsVisible = _cameraSelection == CameraSelection.Camera1 && PlotDetectedPeaks;
                    break;
                case CameraSelection.Camera2:
                    Cam2Line.IsVisible = _cameraSelection == CameraSelection.Camera2;
                    Cam2Peaks.IsVisible = _cameraSelection == CameraSelection.Camera2 && PlotDetectedPeaks;
                    break;
                case CameraSelection.Camera3:
                    Cam3Line.IsVisible = _cameraSelection == CameraSelection.Camera3;
                    Cam3Peaks.IsVisible = _cameraSelection == CameraSelection.Camera3 && PlotDetectedPeaks;
                    break;
                case CameraSelection.Camera4:
                    Cam4Line.IsVisible = _cameraSelection == CameraSelection.Camera4;
                    Cam4Peaks.IsVisible = _cameraSelection == CameraSelection.Camera4 && PlotDetectedPeaks;
                    break;
            }

            // False only redraws; true also makes the plot re-read the series points.
            _plotModel.InvalidatePlot(UpdateData);
        }

        /// <summary>
        /// Hides the debug view; SinglePeakInScanRange is not reset here and is next updated by an
        /// incoming frame.
        /// </summary>
        internal void CleanStep()
        {
            DebugViewVisible = false;
        }
    }
}
