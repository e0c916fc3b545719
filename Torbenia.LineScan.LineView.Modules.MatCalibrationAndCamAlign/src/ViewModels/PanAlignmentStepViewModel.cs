/*
 * Runs one camera's pan-alignment step. While looping, it takes each raw scan line published on
 * the event aggregator and plots the selected camera's bytes. It then finds peaks inside a pixel
 * window and reports the pan state, corrective text and signal levels. UpdateScanAndZoomRange
 * predicts that window from the pre-calibration settings, the booth dimensions in
 * ISimDimensionState and this camera's initial calibration curve; the settings and the curve both
 * arrive through events. StepEntered computes the window, zooms and shades the plot and starts
 * looping, and StepExited resets the signal statistics and stops. Each frame passes through
 * ParseRawG3lsData, GetPanData with ReadPanData, then UpdateSignalLevel, all sharing G3LSAln's
 * per-camera LineData and Pan objects and the plot model's series and annotations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.Events;
using static Torbenia.LineScan.LineView.Core.G3LSAlignment;
using static Torbenia.LineScan.LineView.Core.G3LSCalibration;
using static Torbenia.LineScan.LineView.Core.G3LSProfileCompare;
using static Torbenia.LineScan.LineView.Core.Log;
using Torbenia.G3Ls;
using OxyPlot;
using Google.Protobuf.Collections;
using OxyPlot.Series;
using OxyPlot.Axes;
using OxyPlot.Annotations;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.ViewModels
{
    public class PanAlignmentStepViewModel : BindableBase, IBaseStepViewModel
    {
        /// <summary>
        /// Example images for the pan step. _imageIndex indexes this array, and NextImage and
        /// PreviousImage wrap around its length, so adding an entry needs no other change.
        /// </summary>
        static string[] PAN_IMAGE_LIST = { "pack://siteoforigin:,,,/images/SamplePAN1.jpg", "pack://siteoforigin:,,,/images/SamplePAN3.png" };

        #region [Private Fields]

        private IEventAggregator _eventAggregator;
        private CameraSelection _cameraSelection;
        /// <summary>
        /// Working copy. Replacement and clear events overwrite its per-camera cal data, and
        /// UpdateScanAndZoomRange reads its CameraSettings.
        /// </summary>
        private PreCalibrationData _preCalibrationData;
        private readonly ISimDimensionState _state;
        /// <summary>
        /// Snapshot taken at construction and never written afterwards, so
        /// ClearReplacementCameraDataRequestedEvent can put a camera's cal data back after a
        /// replacement.
        /// </summary>
        private PreCalibrationData _originalPreCalibrationData;
        /// <summary>
        /// This camera's initial calibration curve points. It stays empty until
        /// NewInitialCalibrationDataReadyForSteps delivers an entry for this camera, and
        /// UpdateScanAndZoomRange passes it to the floor marker pixel prediction.
        /// </summary>
        private RepeatedField<CalCurvePoint> _initialCamCalPoints;
        private int _imageIndex = 0;
        private DelegateCommand _loop_control;
        private DelegateCommand _commandSpoofTargetCenterPixelX;
        private DelegateCommand _commandResetMin;
        private DelegateCommand _commandContinueOverviewStepper;
        private DelegateCommand _commandBackOverviewStepper;
        private DelegateCommand _commandNextImage;
        private DelegateCommand _commandPreviousImage;
        private bool _grpcConnected = false;
        private bool _debugViewVisible = false;
        private uint _signalLevelProgress = 0;
        private double _currentSignalLevel = 0.0;
        private double _maxSignalLevel = 0.0;
        /// <summary>
        /// Starts at the top of the 0 to 255 byte range so the first reading lowers it; ResetMin
        /// and StepExited set it back to 255.
        /// </summary>
        private double _minSignalLevel = 255;
        private double _trackingWidth = 0;

        private string _panInstructions = "";
        private string _cameraSelectionLabel = "";
        private bool _looping = false;
        private string _looping_state_string = "STOP";
        private bool _not_looping = true;
        private bool _show_point_markers = false;
        private bool _plot_detected_peaks = true;
        private int _startScanXPixel = 0;
        private int _stopScanXPixel = 0;
        private int _startZoomXPixel = 0;
        private int _stopZoomXPixel = 0;
        private string _camPanText = "Camera 1 Pan is UNKNOWN";
        private string _camPanActionText = String.Empty;
        private string _systemPanStateText = "System Pan is UNKNOWN";
        private bool _systemPanOK = false;
        private string _PanMSG = String.Empty;
        private string _panImageSrc = "";
        private bool _usingReplacementCameraPreCalData = false;
        #endregion

        #region [Constructor]
        /// <summary>
        /// Wires the step together: event subscriptions, the alignment object, the plot for the
        /// selected camera only, and the instruction text. The raw data handler ignores frames
        /// while Looping is false, which it is at construction. Looping becomes true through
        /// StepEntered or the loop command, after the plot series exist.
        /// </summary>
        public PanAlignmentStepViewModel(IEventAggregator ea, IG3lsHubGrpcClients grpcService, CameraSelection camSelection, PreCalibrationData preCalibration, ISimDimensionState state)
        {
            _eventAggregator = ea;
            // Takes the current connection state now; the subscription below keeps it in step
            // afterwards.
            GRPCConnected = grpcService.Connected;
            _cameraSelection = camSelection;
            _state = state;

            // Instantiate copy constructed PreCalibrationData object if it is given at construction, otherwise
            // create a new object. If it is copy constructed, also create another copy for original data that
            // this module is constructed with.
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
            

            // _imageIndex is 0 here, so the first example image is shown.
            this.PanImageSrc = PAN_IMAGE_LIST[_imageIndex];

            // Setup module titles
            switch (camSelection)
            {
                // A selection that matches none of these cases leaves the label empty.
                case CameraSelection.Camera1:
                    this.CameraSelectionLabel = "Camera 1";
                    break;
                case CameraSelection.Camera2:
                    this.CameraSelectionLabel = "Camera 2";
                    break;
                case CameraSelection.Camera3:
                    this.CameraSelectionLabel = "Camera 3";
                    break;
                case CameraSelection.Camera4:
                    this.CameraSelectionLabel = "Camera 4";
                    break;
            }

            _eventAggregator.GetEvent<GrpcConnectionChangedEvent>().Subscribe((bool connected) =>
            {
                GRPCConnected = connected;
            });

            // Frames are processed only while looping. Any exception thrown while parsing a frame
            // is discarded, so a bad frame loses that one update without stopping later ones.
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
                        ;// eat exception, likely mid-loop issue
                    }
                }
            });

            // Handle Replacement Camera PreCal Data Events
            _eventAggregator.GetEvent<NewReplacementCameraDataRequestedEvent>().Subscribe((replacementCameraData) =>
            {
                // The replacement is written into the working copy for whichever camera it names,
                // including cameras other than this module's. Only the banner flag below is
                // limited to this camera.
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
                // Display UI element only if the replacement data is for this module's camera
                if (replacementCameraData.CameraBoardInfo.CameraSelection == _cameraSelection)
                    this.UsingReplacementCameraPreCalData = true;
            });

            // Bring Back PreCalibration Data
            _eventAggregator.GetEvent<ClearReplacementCameraDataRequestedEvent>().Subscribe((CameraSelection cameraSelection) =>
            {
                // The restored value always comes from the construction-time snapshot, even if a
                // NewPreCalibrationDataReadyForSteps event has since replaced _preCalibrationData.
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
                // The banner clears only for this module's camera, matching how the replacement
                // handler sets it.
                if (cameraSelection == _cameraSelection)
                    this.UsingReplacementCameraPreCalData = false;
            });

            // New precal data ready event
            _eventAggregator.GetEvent<NewPreCalibrationDataReadyForSteps>().Subscribe(preCalibrationData =>
            {
                // Stores the new data and recomputes the scan and zoom windows at once.
                UpdateStartStopScanRangeFromNewPreCalibrationData(preCalibrationData);

            });

            _eventAggregator.GetEvent<NewInitialCalibrationDataReadyForSteps>().Subscribe(initialCalibrationData =>
            {
                // Stores this camera's curve points; the windows are recomputed only on the next
                // pre-calibration event or StepEntered.
                ParseNewInitialCalibrationData(initialCalibrationData);
            });

            // Initialize the alignment object
            G3LSAln = new G3LSAlignment();

            // Initialize plot model and controller
            InitializePlotModel(_cameraSelection);

            // Load instructions from file
            PanInstructions = InstructionParser.ParseInstructionFile("instructions/PanAlignInstructions.txt");

            // Empty until initial calibration data for this camera arrives.
            _initialCamCalPoints = new RepeatedField<CalCurvePoint>();

            Log.Record(LineViewLogLevel.INFORMATION, LineViewLogCategory.SYSTEM, CameraSelectionLabel + " Pan Step View Module constructed");
        }
        #endregion

        #region [Public Properties]
        /// <summary>
        /// Each command is created on first access and cached in its backing field, so bindings
        /// always get the same instance.
        /// </summary>
        public DelegateCommand LoopControlCommand
        {
            get
            {
                return this._loop_control ?? (_loop_control = new DelegateCommand(this.Start_Stop_Loop));
            }
        }

        /// <summary>
        /// Zooms and shades the current windows on demand, as StepEntered does, but without
        /// recomputing them or starting the loop.
        /// </summary>
        public DelegateCommand CommandSpoofTargetCenterPixelX
        {
            get
            {
                return this._commandSpoofTargetCenterPixelX ?? (_commandSpoofTargetCenterPixelX = new DelegateCommand(this.SpoofTargetCenterPixel));
            }
        }

        public DelegateCommand CommandResetMin
        {
            get
            {
                return this._commandResetMin ?? (_commandResetMin = new DelegateCommand(this.ResetMin));
            }
        }

        public DelegateCommand CommandContinueCameraAlignStepper
        {
            get
            {
                return this._commandContinueOverviewStepper ?? (_commandContinueOverviewStepper = new DelegateCommand(this.ContinueCameraAlignStepper));
            }
        }
        public DelegateCommand CommandBackCameraAlignStepper
        {
            get
            {
                return this._commandBackOverviewStepper ?? (_commandBackOverviewStepper = new DelegateCommand(this.BackCameraAlignStepper));
            }
        }
        public DelegateCommand CommandNextImage
        {
            get
            {
                return this._commandNextImage ?? (_commandNextImage = new DelegateCommand(this.NextImage));
            }
        }
        public DelegateCommand CommandPreviousImage
        {
            get
            {
                return this._commandPreviousImage ?? (_commandPreviousImage = new DelegateCommand(this.PreviousImage));
            }
        }

        /// <summary>
        /// Holds per-camera line data, peak lists and pan state. This instance creates its own in
        /// the constructor, and GetPanData combines all four cameras' Pan.IsOK from it.
        /// </summary>
        public G3LSAlignment G3LSAln { get; set; }

        /// <summary>
        /// InitializePlotModel creates only the selected camera's line and peak series and leaves
        /// the other six null. The code here therefore touches only the pair matching
        /// _cameraSelection.
        /// </summary>
        public LineSeries Cam1Line { get; private set; }
        public LineSeries Cam2Line { get; private set; }
        public LineSeries Cam3Line { get; private set; }
        public LineSeries Cam4Line { get; private set; }
        public LineSeries Cam1Peaks { get; private set; }
        public LineSeries Cam2Peaks { get; private set; }
        public LineSeries Cam3Peaks { get; private set; }
        public LineSeries Cam4Peaks { get; private set; }
        public string PanInstructions
        {
            get { return _panInstructions; }
            set { SetProperty(ref _panInstructions, value); }
        }

        public bool DebugViewVisible
        {
            get { return _debugViewVisible; }
            // Also raises DebugViewHidden, because that property is computed from this one and has
            // no setter of its own.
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
            get { return this._looping; }
            // Every assignment publishes a ModuleLoopingRequestEvent for the mat calibration
            // module, even when the value is unchanged, since the publish does not depend on
            // SetProperty's result. NotLooping is kept as the inverse for bindings.
            set
            {
                SetProperty(ref this._looping, value);
                NotLooping = !this._looping;


                _eventAggregator.GetEvent<ModuleLoopingRequestEvent>().Publish(
                    new Tuple<G3lsHubGrpcClientService.ModuleRequestToLoop, bool>(G3lsHubGrpcClientService.ModuleRequestToLoop.MODULE_MAT_CALIBRATION, value)
                    );
            }

        }
        public string LoopStateString
        {
            get { return _looping_state_string; }
            set { SetProperty(ref this._looping_state_string, value); }
        }
        public bool NotLooping
        {
            get { return _not_looping; }
            set { SetProperty(ref this._not_looping, value); }
        }
        public bool ShowPointMarkers
        {
            get { return _show_point_markers; }
            // Applies to every series in the plot model, which here are only this camera's line
            // and peak series. The marker size is set to 2 either way, and the refresh redraws
            // without reloading data.
            set
            {
                SetProperty(ref _show_point_markers, value);
                foreach (LineSeries series in _plotModel.Series)
                {
                    series.MarkerType = _show_point_markers ? MarkerType.Square : MarkerType.None;
                    series.MarkerSize = 2;
                }
                this.RefreshPlot(updateData: false);
            }
        }

        public bool PlotDetectedPeaks
        {
            get { return _plot_detected_peaks; }
            // Only changes whether the peak series is shown; RefreshPlot applies the change.
            set
            {
                SetProperty(ref _plot_detected_peaks, value);
                this.RefreshPlot(updateData: false);
            }
        }

        /// <summary>
        /// Scan window in pixels, set by UpdateScanAndZoomRange. ReadPanData searches for peaks
        /// inside it, UpdateSignalLevel widens it by 75 on each side, and AddAnnotations shades it.
        /// </summary>
        public int StartScanXPixel
        {
            get { return _startScanXPixel; }
            set { SetProperty(ref _startScanXPixel, value); }
        }
        public int StopScanXPixel
        {
            get { return _stopScanXPixel; }
            set { SetProperty(ref _stopScanXPixel, value); }
        }

        /// <summary>
        /// Bottom axis limits for ZoomToStartStopPixels, 150 pixels beyond each end of the scan
        /// window.
        /// </summary>
        public int StartZoomXPixel
        {
            get { return _startZoomXPixel; }
            set { SetProperty(ref _startZoomXPixel, value); }
        }
        public int StopZoomXPixel
        {
            get { return _stopZoomXPixel; }
            set { SetProperty(ref _stopZoomXPixel, value); }
        }

        /// <summary>
        /// Other methods read the annotations by index: 0 is the scan-window rectangle, 1 the
        /// average signal line and 2 the minimum line, in the order InitializePlotModel adds them.
        /// Axes[0] is the bottom pixel axis.
        /// </summary>
        public PlotModel _plotModel { get; private set; }
        public PlotController _plotController { get; private set; }

        public string CamPanStateText
        {
            get { return _camPanText; }
            set { SetProperty(ref _camPanText, value); }
        }
        public string CamPanActionText
        {
            get { return _camPanActionText; }
            set { SetProperty(ref _camPanActionText, value); }
        }
        public string SystemPanStateText
        {
            get { return _systemPanStateText; }
            set { SetProperty(ref _systemPanStateText, value); }
        }
        public bool SystemPanOK
        {
            get { return _systemPanOK; }
            set { SetProperty(ref _systemPanOK, value); }
        }
        public string PanDebugMSG
        {
            get { return _PanMSG; }
            set { SetProperty(ref _PanMSG, value); }
        }
        public string PanImageSrc
        {
            get { return _panImageSrc; }
            set { SetProperty(ref _panImageSrc, value); }
        }

        public bool UsingReplacementCameraPreCalData
        {
            get { return _usingReplacementCameraPreCalData; }
            set { SetProperty(ref _usingReplacementCameraPreCalData, value); }
        }
        #endregion

        #region [Private Methods]
        /// <summary>
        /// Runs on the event's thread. It copies the selected camera's bytes into that camera's
        /// line series, as (pixel, value) points, and into G3LSAln's LineData array for that
        /// camera. The analysis follows. Both copies are made inside one Dispatcher.Invoke, which
        /// blocks until the UI thread has run it, so GetPanData sees the finished frame.
        /// </summary>
        private void ParseRawG3lsData(G3lsRawData g3lsRawData)
        {
            if (g3lsRawData == null)
                return;

            // Placeholders that the switch replaces for each of the four cameras.
            LineSeries cameraLineSeries = new LineSeries();
            Google.Protobuf.ByteString lineByte = g3lsRawData.C1Line;
            int[] lineData = new int[2056];

            // Select line series to update, grab data either from camera selection label or by
            // what the user is set to
            switch (_cameraSelection)
            {
                case CameraSelection.Camera1:
                    cameraLineSeries = this.Cam1Line;
                    lineByte = g3lsRawData.C1Line;
                    // lineData refers to the camera's own array, so the writes below land directly
                    // in G3LSAln.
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
            }

            // Do We need to invoke... This method isn't threadsafe
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Points are rebuilt each frame so a point's index equals its pixel, which
                // ReadPanData relies on when it reads LinePlotData.Points[i].
                cameraLineSeries.Points.Clear();
                if (lineByte.Length > 0)
                {
                    int i = 0;
                    foreach (byte b in lineByte)
                    {
                        cameraLineSeries.Points.Add(new DataPoint(i, b));

                        lineData[i] = b;

                        i++;
                        // Bytes past PlotRange are ignored. A line shorter than the previous frame
                        // leaves the later LineData entries as they were, and an empty line only
                        // clears the plot.
                        if (i == G3LSAlignment.PlotRange)
                            break;
                    }
                }
            }));

            // Peak detection and state text run on the UI thread because they rewrite the peak
            // series and bound properties. The signal level update and final refresh then run on
            // the calling thread.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => GetPanData(_cameraSelection)));
            UpdateSignalLevel(_cameraSelection);
            RefreshPlot(updateData: true);
        }

        /// <summary>
        /// Analyses only the selected camera's pan, then recomputes the system flag from all four
        /// cameras in G3LSAln. The other three keep whatever state this instance's G3LSAln already
        /// holds for them, since nothing here updates them.
        /// </summary>
        private void GetPanData(CameraSelection cameraSelection)
        {


            if (cameraSelection == CameraSelection.Camera1)
            {
                ReadPanData(G3LSAln.Cam1, Cam1Peaks, Cam1Line);

                CamPanStateText = "Camera 1 Pan: " + G3LSAln.Cam1.Pan.StateText(G3LSAln.Cam1.Pan.State);
                // ?? turns a missing action text into an empty string so the bound text clears.
                CamPanActionText = G3LSAln.Cam1.Pan.CorrectiveActionText(G3LSAln.Cam1.Pan.State) ?? "";
                // Debug text is refreshed only when Settings.IsDevelopment is set; otherwise
                // PanDebugMSG keeps its last value.
                if (Settings.IsDevelopment)
                    PanDebugMSG = G3LSAln.Cam1.Pan.DebugMessage;

            }
            else if (cameraSelection == CameraSelection.Camera2)
            {
                ReadPanData(G3LSAln.Cam2, Cam2Peaks, Cam2Line);

                CamPanStateText = "Camera 2 Pan: " + G3LSAln.Cam2.Pan.StateText(G3LSAln.Cam2.Pan.State);
                CamPanActionText = G3LSAln.Cam2.Pan.CorrectiveActionText(G3LSAln.Cam2.Pan.State) ?? "";
                if (Settings.IsDevelopment)
                    PanDebugMSG = G3LSAln.Cam2.Pan.DebugMessage;
            }
            else if (cameraSelection == CameraSelection.Camera3)
            {
                ReadPanData(G3LSAln.Cam3, Cam3Peaks, Cam3Line);

                CamPanStateText = "Camera 3 Pan: " + G3LSAln.Cam3.Pan.StateText(G3LSAln.Cam3.Pan.State);
                CamPanActionText = G3LSAln.Cam3.Pan.CorrectiveActionText(G3LSAln.Cam3.Pan.State) ?? "";
                if (Settings.IsDevelopment)
                    PanDebugMSG = G3LSAln.Cam3.Pan.DebugMessage;
            }
            else if (cameraSelection == CameraSelection.Camera4)
            {
                ReadPanData(G3LSAln.Cam4, Cam4Peaks, Cam4Line);
                CamPanStateText = "Camera 4 Pan: " + G3LSAln.Cam4.Pan.StateText(G3LSAln.Cam4.Pan.State);
                CamPanActionText = G3LSAln.Cam4.Pan.CorrectiveActionText(G3LSAln.Cam4.Pan.State) ?? "";
                if (Settings.IsDevelopment)
                    PanDebugMSG = G3LSAln.Cam4.Pan.DebugMessage;
            }


            SystemPanOK = (G3LSAln.Cam1.Pan.IsOK && G3LSAln.Cam2.Pan.IsOK && G3LSAln.Cam3.Pan.IsOK && G3LSAln.Cam4.Pan.IsOK);
            SystemPanStateText = (SystemPanOK ? "System Pan is OK" : "Some cameras need adjustment");

            // This refresh comes before the one at the end of ParseRawG3lsData, and both redraw
            // with updated data.
            RefreshPlot(updateData: true);
        }

        /// <summary>
        /// Measures the selected camera's signal over the scan window widened by 75 pixels on each
        /// side. It prefers the peaks found by ReadPanData and falls back to averaging the plotted
        /// line when none lie in that range. It then updates the running maximum and minimum, the
        /// percentage progress and the two horizontal plot annotations.
        /// </summary>
        private void UpdateSignalLevel(CameraSelection cameraSelection)
        {
            // With a scan window of 815 to 1160, this range is 740 to 1235.
            var scanRange = new G3LSProfileCompare.ScanRange(StartScanXPixel - 75, StopScanXPixel + 75);
            List<G3LSAlignment.Peak> peaks = new List<G3LSAlignment.Peak>();
            LineSeries targetCamLine = new LineSeries();
            if (cameraSelection == CameraSelection.Camera1)
            {
                targetCamLine = Cam1Line;
                peaks = G3LSAln.Cam1.Pan.Peaks;
            }
            else if (cameraSelection == CameraSelection.Camera2)
            {
                targetCamLine = Cam2Line;
                peaks = G3LSAln.Cam2.Pan.Peaks;
            }
            else if (cameraSelection == CameraSelection.Camera3)
            {
                targetCamLine = Cam3Line;
                peaks = G3LSAln.Cam3.Pan.Peaks;
            }
            else if (cameraSelection == CameraSelection.Camera4)
            {
                targetCamLine = Cam4Line;
                peaks = G3LSAln.Cam4.Pan.Peaks;
            }
            else
            {
                // For an unknown selection, all signal values stay unchanged.
                return;
            }

            // Filters inclusively at both ends against the widened range, so peaks at 740 or 1235
            // in the example above are kept.
            peaks = FilterPeaksWithinScanRange(scanRange, peaks);

            if (peaks.Count > 0)
            {
                CurrentAverageSignalLevel = AverageSignalFromPeaks(peaks);
            }
            else
            {
                CurrentAverageSignalLevel = AverageSignalLevel(scanRange, targetCamLine);
            }

            // Both extremes accumulate across frames until StepExited resets them; ResetMin resets
            // the minimum only.
            if (CurrentAverageSignalLevel > MaxSignalLevel)
                MaxSignalLevel = CurrentAverageSignalLevel;
            if (CurrentAverageSignalLevel < MinSignalLevel)
                MinSignalLevel = CurrentAverageSignalLevel;

            // Update progress bar
            double sigLvlFrac = this.CurrentAverageSignalLevel / 255.0;
            // Maps 0 to 255 onto 0 to 100 and truncates. An average of 127.5 gives 0.5 and a
            // progress of 50, and an average of 200 gives 0.784 and a progress of 78.
            SignalLevelProgress = (uint)(sigLvlFrac * 100);

            // Casting truncates, so an average of 99.9 places the line at 99.
            UpdateMinAndAverageSignals((int)MinSignalLevel, (int)CurrentAverageSignalLevel);

        }

        /// <summary>
        /// Keeps the peaks whose Pixel lies between Start and End inclusive, in their original
        /// order, in a new list. The input list is not changed, and an empty input gives an empty
        /// result.
        /// </summary>
        private List<G3LSAlignment.Peak> FilterPeaksWithinScanRange(G3LSProfileCompare.ScanRange scanRange, List<G3LSAlignment.Peak> allPeaks)
        {
            List<G3LSAlignment.Peak> result = new List<G3LSAlignment.Peak>();
            foreach (G3LSAlignment.Peak p in allPeaks)
            {
                if (p.Pixel >= scanRange.Start && p.Pixel <= scanRange.End)
                {
                    result.Add(p);
                }
            }
            return result;
        }

        /// <summary>
        /// Sets the camera's pan scan window and fills FirstScanPeaks, SecondScanPeaks and
        /// ThirdScanPeaks from the same LineData and window. It concatenates them into Pan.Peaks,
        /// builds the peak plot series and finally calls Pan.DetermineState, after the window and
        /// peak lists have been replaced.
        /// </summary>
        private void ReadPanData(G3LSAlignment.Camera TargetCamera, LineSeries PeaksPlotData, LineSeries LinePlotData)
        {
            // peak counter index
            int peakCounter = 0;

            var scanRange = new G3LSAlignment.ScanRange(StartScanXPixel, StopScanXPixel);
            TargetCamera.Pan.ScanRange = scanRange;


            // Each list is cleared and then replaced by the list FindPeaks returns, with identical
            // arguments given all three times.
            TargetCamera.Pan.FirstScanPeaks.Clear();
            TargetCamera.Pan.FirstScanPeaks = FindPeaks(scanRange, TargetCamera.LineData);
            TargetCamera.Pan.SecondScanPeaks.Clear();
            TargetCamera.Pan.SecondScanPeaks = FindPeaks(scanRange, TargetCamera.LineData);
            TargetCamera.Pan.ThirdScanPeaks.Clear();
            TargetCamera.Pan.ThirdScanPeaks = FindPeaks(scanRange, TargetCamera.LineData);

            // Peaks holds the three lists back to back, so its count is the sum of theirs.
            TargetCamera.Pan.Peaks.Clear();
            TargetCamera.Pan.Peaks.AddRange(TargetCamera.Pan.FirstScanPeaks);
            TargetCamera.Pan.Peaks.AddRange(TargetCamera.Pan.SecondScanPeaks);
            TargetCamera.Pan.Peaks.AddRange(TargetCamera.Pan.ThirdScanPeaks);

            PeaksPlotData.Points.Clear();
            // Without peaks, the peak series is left empty.
            if (TargetCamera.Pan.Peaks.Count > 0)
            {
                // Emits one point per pixel of the window: the line's value where the pixel equals
                // the next expected peak, or 1000 elsewhere, which is above the 300 maximum of the
                // signal axis. Peaks are matched strictly in list order, so once the expected
                // pixel is behind the index, the loop runs on to End with placeholders.
                // LinePlotData.Points[i] assumes a point exists at index i for each pixel visited.
                for (int i = TargetCamera.Pan.ScanRange.Start; i <= TargetCamera.Pan.ScanRange.End; i++)
                {
                    if (i == TargetCamera.Pan.Peaks[peakCounter].Pixel)
                    {
                        PeaksPlotData.Points.Add(new DataPoint(i, LinePlotData.Points[i].Y));

                        peakCounter++;
                        // After the last listed peak the loop stops, so pixels beyond it get no
                        // placeholder points.
                        if (peakCounter == TargetCamera.Pan.Peaks.Count)
                            break;

                        continue;
                    }
                    PeaksPlotData.Points.Add(new DataPoint(i, 1000));
                }
            }

            TargetCamera.Pan.DetermineState();
        }
        #endregion

        #region [ICommand methods]
        public void Start_Stop_Loop()
        {
            Looping = !Looping;
            // The label shows the action of the next press: STOP while looping, START while
            // stopped.
            LoopStateString = Looping ? "STOP" : "START";
        }

        private void SpoofTargetCenterPixel()
        {
            ZoomToStartStopPixels(StartZoomXPixel, StopZoomXPixel);
            AddAnnotations(StartScanXPixel, StopScanXPixel);

        }
        private void ResetMin()
        {
            // Only the minimum resets; the maximum keeps accumulating until StepExited.
            MinSignalLevel = 255;
        }
        private void ContinueCameraAlignStepper()
        {
            // Publishes this module's camera along with the request, and the back command does the
            // same.
            _eventAggregator.GetEvent<SingleCameraAlignStepperContinueEvent>().Publish(_cameraSelection);
        }
        private void BackCameraAlignStepper()
        {
            _eventAggregator.GetEvent<SingleCameraAlignStepperBackEvent>().Publish(_cameraSelection);
        }
        private void NextImage()
        {
            this._imageIndex += 1;
            // With two images, index 1 becomes 2 and then 0 after the modulo.
            this._imageIndex %= PAN_IMAGE_LIST.Length;
            this.PanImageSrc = PAN_IMAGE_LIST[_imageIndex];
        }

        private void PreviousImage()
        {
            this._imageIndex--;
            // From index 0 this wraps to the last image.
            if (this._imageIndex < 0)
                this._imageIndex = PAN_IMAGE_LIST.Length - 1;
            this.PanImageSrc = PAN_IMAGE_LIST[_imageIndex];
        }
        #endregion

        /// <summary>
        /// Predicts the pixels of two floor markers with FloorMarkerPeakPredictedPixel. The inputs
        /// are the booth width, height and gimbal recess depth, the camera settings' HLO and VLO
        /// divided by 100, and this camera's initial calibration points. The scan window runs from
        /// the first prediction minus 85 to the second plus 60, and the zoom window extends 150
        /// further on each side. Predictions of 900 and 1100 give a scan window of 815 to 1160 and
        /// a zoom window of 665 to 1310.
        /// </summary>
        private void UpdateScanAndZoomRange()
        {
            // CalibrationData itself is dereferenced without a check, so it must be non-null
            // whenever _preCalibrationData is. When settings are missing, all four pixel
            // properties keep their previous values.
            if (_preCalibrationData == null || _preCalibrationData.CalibrationData.CameraSettings == null)
            {
                Log.Record(LineViewLogLevel.ERROR, LineViewLogCategory.SYSTEM, "Pan Alignment: No Pre-Calibration Data Found");
                return;
            }
            // Convert from G3Ls units to centimeters
            var hloInches = _preCalibrationData.CalibrationData.CameraSettings.HLO / 100.0;
            // HLO and VLO are divided by 100, so a setting of 1200 becomes 12.0.
            var vloInches = _preCalibrationData.CalibrationData.CameraSettings.VLO / 100.0;
            // The first marker offset follows the booth width: a width of 300 gives -150 + 8.25 =
            // -141.75.
            var floorMarkerDistanceFromCenter = -_state.BoothWidth / 2 + 8.25; // In centimeters
            // The second offset is fixed at -47.5 whatever the booth size.
            var floorMarkerDistanceFromCenter2 = -47.5; // Pan floor marker!

            // Scan Range Checks
            RepeatedField<CalCurvePoint> camCalPoints = new RepeatedField<CalCurvePoint>();
            // The new collection is replaced at once by the stored points, so an empty curve is
            // used if initial calibration data for this camera has not arrived.
            camCalPoints = this._initialCamCalPoints;
            var predictedPeakPixel = FloorMarkerPeakPredictedPixel(_state.BoothWidth, _state.BoothHeight, _state.GimbalRecessDepth, hloInches, vloInches, floorMarkerDistanceFromCenter, camCalPoints);
            var predictedPeakPixel2 = FloorMarkerPeakPredictedPixel(_state.BoothWidth, _state.BoothHeight, _state.GimbalRecessDepth, hloInches, vloInches, floorMarkerDistanceFromCenter2, camCalPoints);

            // Start stays at or below Stop only while the first prediction is no more than 145
            // pixels greater than the second; otherwise the peak loop in ReadPanData visits no
            // pixels.
            StartScanXPixel = predictedPeakPixel - 85;
            StopScanXPixel = predictedPeakPixel2 + 60;
            {
                Log.Record(LineViewLogLevel.INFORMATION, LineViewLogCategory.SYSTEM, $"Pan Alignment: Start Scan Pixel with DistanceFromCenter={floorMarkerDistanceFromCenter} is {StartScanXPixel}");
                Log.Record(LineViewLogLevel.INFORMATION, LineViewLogCategory.SYSTEM, $"Pan Alignment: Stop Scan Pixel with DistanceFromCenter={floorMarkerDistanceFromCenter2} is {StopScanXPixel}");
            }
            // Zoom limits are derived from the scan window just set, so they must follow it.
            StartZoomXPixel = StartScanXPixel - 150;
            StopZoomXPixel = StopScanXPixel + 150;
        }

        /// <summary>
        /// Sets the bottom pixel axis, Axes[0], to the given limits and requests a redraw with
        /// updated data.
        /// </summary>
        private void ZoomToStartStopPixels(int startXLocation, int stopXLocation)
        {
            _plotModel.Axes[0].Minimum = startXLocation;
            _plotModel.Axes[0].Maximum = stopXLocation;
            _plotModel.InvalidatePlot(updateData: true);
        }

        /// <summary>
        /// Moves the shaded rectangle, annotation 0, so it spans the given pixels; it does not
        /// request a redraw itself.
        /// </summary>
        private void AddAnnotations(int startXLocation, int endXLocation)
        {
            ((RectangleAnnotation)_plotModel.Annotations[0]).MinimumX = startXLocation;
            ((RectangleAnnotation)_plotModel.Annotations[0]).MaximumX = endXLocation;
        }

        /// <summary>
        /// Moves the average line, annotation 1, and the minimum line, annotation 2, to the given
        /// heights. The casts depend on the order in which InitializePlotModel adds annotations.
        /// </summary>
        private void UpdateMinAndAverageSignals(int minSignal, int avgSignal)
        {
            ((LineAnnotation)_plotModel.Annotations[1]).Y = avgSignal;
            ((LineAnnotation)_plotModel.Annotations[2]).Y = minSignal;
        }

        /// <summary>
        /// Stores the event's object itself, not a copy as the constructor makes, so later
        /// replacement and clear events write into that object.
        /// </summary>
        private void UpdateStartStopScanRangeFromNewPreCalibrationData(PreCalibrationData preCalibrationData)
        {
            _preCalibrationData = preCalibrationData;
            UpdateScanAndZoomRange();
        }

        /// <summary>
        /// Takes the curve of the entry whose camera matches this module. If several match, the
        /// last one wins; if none match, the previous points are kept.
        /// </summary>
        private void ParseNewInitialCalibrationData(InitialCalibrationData initialCalibrationData)
        {
            foreach (var v in initialCalibrationData.GetCalCurveAndCameras())
            {
                if (v.cameraSelection == this._cameraSelection)
                {
                    this._initialCamCalPoints = v.calCurvePoints;
                }
            }
        }

        #region [IBaseStepViewModel Implementation]
        /// <summary>
        /// The window is computed before the zoom and rectangle use it. Looping starts last, so
        /// frames are analysed against the new window.
        /// </summary>
        public void StepEntered()
        {
            UpdateScanAndZoomRange();
            ZoomToStartStopPixels(StartZoomXPixel, StopZoomXPixel);
            AddAnnotations(StartScanXPixel, StopScanXPixel);
            Looping = true;
        }
        /// <summary>
        /// Returns the statistics to their initial values and stops looping, which also publishes a
        /// stop request through the Looping setter.
        /// </summary>
        public void StepExited()
        {
            CurrentAverageSignalLevel = 0;
            MaxSignalLevel = 0;
            MinSignalLevel = 255;
            Looping = false;
        }
        #endregion

        #region OxyPlot Instantiations
        /// <summary>
        /// Builds the plot for one camera. It adds a bottom pixel axis from 0 to PlotRange, a left
        /// signal axis from -10 to 300, and three annotations whose order other methods rely on. It
        /// also sets up a controller with mouse bindings and hidden line and peak series for the
        /// selected camera only; RefreshPlot makes the series visible.
        /// </summary>
        private void InitializePlotModel(CameraSelection cameraSelection)
        {

            #region [ PLOT SETTINGS BEGIN ]
            _plotModel = new PlotModel();

            _plotModel.LegendTitle = "Plot Legend";
            _plotModel.LegendOrientation = LegendOrientation.Horizontal;
            _plotModel.LegendPlacement = LegendPlacement.Inside;
            _plotModel.LegendPosition = LegendPosition.TopLeft;
            _plotModel.LegendBackground = OxyColor.FromAColor(200, OxyColors.White);
            _plotModel.LegendBorder = OxyColors.Black;

            _plotModel.Axes.Add(new LinearAxis
            {
                Position = AxisPosition.Bottom,
                Maximum = G3LSAlignment.PlotRange,
                Minimum = 0,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot,
                Title = "Pixel",
                IntervalLength = 100
            });

            // The 1000 placeholder used by ReadPanData lies above this axis maximum of 300.
            _plotModel.Axes.Add(new LinearAxis
            {
                Position = AxisPosition.Left,
                Maximum = 300,
                Minimum = -10,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot,
                Title = "Signal",
                IntervalLength = 50
            });

            // Placeholder X span that AddAnnotations replaces with the scan window. The Y span
            // reaches past both axis limits so the band fills the plot height.
            _plotModel.Annotations.Add(new RectangleAnnotation()
            {
                MinimumY = -1000,
                MaximumY = 1100,
                MinimumX = 950,
                MaximumX = 1050,
                Fill = OxyColor.FromArgb(50, 3, 148, 135),
                StrokeThickness = 0
            });

            // Annotation 1, moved by UpdateMinAndAverageSignals to the current average.
            _plotModel.Annotations.Add(
                new LineAnnotation()
                {
                    Text = "Signal",
                    Type = LineAnnotationType.Horizontal,
                    LineStyle = LineStyle.Solid,
                    StrokeThickness = 2,
                    TextVerticalAlignment = OxyPlot.VerticalAlignment.Bottom,
                }
            );

            // Annotation 2, moved to the running minimum.
            _plotModel.Annotations.Add(
                new LineAnnotation()
                {
                    Text = "Minimum",
                    Type = LineAnnotationType.Horizontal,
                    Color = OxyColor.FromArgb(100, 15, 81, 0),
                    LineStyle = LineStyle.Solid,
                    StrokeThickness = 2,
                    TextLinePosition = 0.95,
                    TextVerticalAlignment = OxyPlot.VerticalAlignment.Bottom,
                }
            );

            _plotController = new PlotController();
            // Shift with a left drag zooms to a rectangle, Control with a left drag pans, and a
            // left double click resets the view.
            _plotController.BindMouseDown(OxyMouseButton.Left, OxyModifierKeys.Shift, PlotCommands.ZoomRectangle);
            _plotController.BindMouseDown(OxyMouseButton.Left, OxyModifierKeys.Control, PlotCommands.PanAt);
            _plotController.BindMouseDown(OxyMouseButton.Left, OxyModifierKeys.None, 2, PlotCommands.ResetAt);
            #endregion [ PLOT SETTINGS END ]

            #region [ LINES AND POINTS BEGIN ]
            // Both series start hidden and empty; ParseRawG3lsData and ReadPanData fill them, and
            // RefreshPlot shows them.
            switch (cameraSelection)
            {
                case CameraSelection.Camera1:
                    // Add Lines and Points to Plot View
                    Cam1Line = new LineSeries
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

                    Cam1Peaks = new LineSeries
                    {
                        Title = "Cam 1 Peaks",
                        LineStyle = LineStyle.Dot,
                        IsVisible = false,
                        Color = OxyColor.FromRgb(120, 120, 120),
                        CanTrackerInterpolatePoints = false,
                        StrokeThickness = 3,
                    };
                    _plotModel.Series.Add(Cam1Peaks);
                    break;
                case CameraSelection.Camera2:
                    // Add Lines and Points to Plot View
                    Cam2Line = new LineSeries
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

                    Cam2Peaks = new LineSeries
                    {
                        Title = "Cam 2 Peaks",
                        LineStyle = LineStyle.Dot,
                        IsVisible = false,
                        Color = OxyColor.FromRgb(255, 120, 120),
                        CanTrackerInterpolatePoints = false,
                        StrokeThickness = 3,
                    };
                    _plotModel.Series.Add(Cam2Peaks);
                    break;
                case CameraSelection.Camera3:
                    // Add Lines and Points to Plot View
                    Cam3Line = new LineSeries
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

                    Cam3Peaks = new LineSeries
                    {
                        Title = "Cam 3 Peaks",
                        LineStyle = LineStyle.Dot,
                        IsVisible = false,
                        Color = OxyColor.FromRgb(120, 120, 255),
                        CanTrackerInterpolatePoints = false,
                        StrokeThickness = 3,
                    };
                    _plotModel.Series.Add(Cam3Peaks);
                    break;
                case CameraSelection.Camera4:
                    // Add Lines and Points to Plot View
                    Cam4Line = new LineSeries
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

                    Cam4Peaks = new LineSeries
                    {
                        Title = "Cam 4 Peaks",
                        LineStyle = LineStyle.Dot,
                        IsVisible = false,
                        Color = OxyColor.FromRgb(200, 120, 255),
                        CanTrackerInterpolatePoints = false,
                        StrokeThickness = 3,
                    };
                    _plotModel.Series.Add(Cam4Peaks);
                    break;
            }

            #endregion [ LINES AND POINTS END ]
        }

        /// <summary>
        /// Hides every series in the plot model without requesting a redraw.
        /// </summary>
        private void HideAllSeries()
        {
            foreach (var series in _plotModel.Series)
            {
                series.IsVisible = false;
            }
        }

        /// <summary>
        /// Shows the selected camera's line, and its peaks only when PlotDetectedPeaks is set, then
        /// redraws. The display-option setters pass updateData false so the redraw does not reload
        /// series data.
        /// </summary>
        private void RefreshPlot(bool updateData = true)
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

            _plotModel.InvalidatePlot(updateData);
        }
        #endregion
        /// <summary>
        /// Only hides the debug view; the signal statistics and looping are handled by StepExited.
        /// </summary>
        public void CleanStep()
        {
            // Hide the debug view
            DebugViewVisible = false;
        }
    }
}
