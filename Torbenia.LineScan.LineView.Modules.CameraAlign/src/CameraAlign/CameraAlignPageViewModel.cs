/*
 * Drives a camera-alignment page for four line cameras. Raw line data arrives either on demand
 * over gRPC or from published raw-data events while continuous scanning is on. Each camera's bytes
 * are copied into both a plot series and the alignment model, and tilt, rotation or pan analysis
 * then runs for one selected camera to produce state and corrective-action text. Camera check
 * boxes, plane shortcuts and the three check-mode toggles feed each other: setting any check mode
 * leaves exactly one camera checked, and every selection change re-applies series visibility
 * through RefreshPlot. Per-camera results persist in G3LSAln between scans and are combined into
 * system-wide OK flags.
 */
using Torbenia.G3Ls;
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.Events;
using static Torbenia.LineScan.LineView.Core.G3lsHubGrpcClientService;
using Google.Protobuf.WellKnownTypes;
using Microsoft.Win32;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using static Torbenia.LineScan.LineView.Core.G3LSAlignment;
using static Torbenia.LineScan.LineView.Core.Log;

namespace Torbenia.LineScan.LineView.Modules.CameraAlign
{
    /// <summary>
    /// Holds all page state as bindable properties; the line copies and the analysis run inside
    /// Dispatcher.Invoke, so bound texts and OxyPlot series are changed on the UI thread.
    /// </summary>
    internal class CameraAlignPageViewModel : BindableBase
    {
        /// <summary>
        /// Hub client, used directly for the on-demand raw-data call and the tracking-mode request,
        /// and read once in the constructor for the initial connection state.
        /// </summary>
        private IG3lsHubGrpcClients _grpcService;
        /// <summary>
        /// Used both to receive connection and raw-data events and to publish this module's looping
        /// requests.
        /// </summary>
        private IEventAggregator _eventAggregator;

        private const int LOOP_INTERVAL = 250;

        /// <summary>
        /// Backing fields for the commands; each is built on the first read of its property and
        /// reused afterwards.
        /// </summary>
        private DelegateCommand? _getRawData;
        private DelegateCommand? _reset_cam_config;
        private DelegateCommand? _loop_control;
        private DelegateCommand? _save_plot_to_pdf;

        // bool
        private bool _grpcConnected, 
            _camera_1_selected, _camera_2_selected, _camera_3_Selected, _camera_4_Selected, 
            _singleCameraSelected, _plane1, _plane2;
        /// <summary>
        /// True while continuous scanning is on; raw-data events are parsed only then.
        /// </summary>
        private bool _looping;
        /// <summary>
        /// Button caption; Start_Stop_Loop swaps it between START and STOP after toggling Looping.
        /// </summary>
        private string _looping_state_string = "Continuous Scan - START";
        private bool _not_looping = true;
        private bool _show_point_markers = false;
        /// <summary>
        /// Peak series are shown only when this is true and their camera is checked.
        /// </summary>
        private bool _plot_detected_peaks = true;


        // TILT
        private bool _systemTiltOK = false;
        private bool _systemRotationOK = false;
        private bool _systemPanOK = false;
        /// <summary>
        /// Per-camera and system texts start as UNKNOWN and change only when that camera is
        /// analysed in the matching mode.
        /// </summary>
        private string _cam1TiltText = "Camera 1 Tilt is UNKNOWN";
        private string _cam1TiltActionText = String.Empty;
        private string _cam2TiltText = "Camera 2 Tilt is UNKNOWN";
        private string _cam2TiltActionText = String.Empty;
        private string _cam3TiltText = "Camera 3 Tilt is UNKNOWN";
        private string _cam3TiltActionText = String.Empty;
        private string _cam4TiltText = "Camera 4 Tilt is UNKNOWN";
        private string _cam4TiltActionText = String.Empty;
        private string _systemTiltStateText = "System Tilt is UNKNOWN";
        private string _tiltMSG = String.Empty;

        // ROTATION
        private string _cam1RotationText = "Camera 1 Rotation is UNKNOWN";
        private string _cam1RotationActionText = String.Empty;
        private string _cam2RotationText = "Camera 2 Rotation is UNKNOWN";
        private string _cam2RotationActionText = String.Empty;
        private string _cam3RotationText = "Camera 3 Rotation is UNKNOWN";
        private string _cam3RotationActionText = String.Empty;
        private string _cam4RotationText = "Camera 4 Rotation is UNKNOWN";
        private string _cam4RotationActionText = String.Empty;
        private string _systemRotationStateText = "System Rotation is UNKNOWN";
        private string _rotationMSG = String.Empty;

        // PAN
        private string _cam1PanText = "Camera 1 Pan is UNKNOWN";
        private string _cam1PanActionText = String.Empty;
        private string _cam2PanText = "Camera 2 Pan is UNKNOWN";
        private string _cam2PanActionText = String.Empty;
        private string _cam3PanText = "Camera 3 Pan is UNKNOWN";
        private string _cam3PanActionText = String.Empty;
        private string _cam4PanText = "Camera 4 Pan is UNKNOWN";
        private string _cam4PanActionText = String.Empty;
        private string _systemPanStateText = "System Pan is UNKNOWN";
        private string _panMSG = String.Empty;

        /// <summary>
        /// Check-mode flags; ParseRawG3lsData runs tilt, else rotation, else pan analysis, taking
        /// only the first flag that is true.
        /// </summary>
        private bool _checkingTilt = false;
        private bool _checkingRotation = false;
        private bool _checkingPan = false;

        /// <summary>
        /// Reads the current connection state once, then keeps it current through
        /// GrpcConnectionChangedEvent. A failure while parsing one event frame is swallowed, and
        /// the next event is handled normally. G3LSAln and the plot model are created here, before
        /// InitializePlotModel adds the axes and the eight series that parsing and RefreshPlot rely
        /// on.
        /// </summary>
        public CameraAlignPageViewModel(IEventAggregator ea, IG3lsHubGrpcClients grpcService)
        {
            _grpcService = grpcService;
            _eventAggregator = ea;
            GRPCConnected = grpcService.Connected;

            _eventAggregator.GetEvent<GrpcConnectionChangedEvent>()
                .Subscribe((connected) =>
                {
                    GRPCConnected = (connected);
                });

            _eventAggregator.GetEvent<G3lsRawDataEvent>().Subscribe(g3lsRawData =>
            {
                // Frames arriving while not looping, or with a null payload, are dropped;
                // on-demand fetches go through GetRawData instead.
                if (Looping && g3lsRawData != null)
                {
                    try
                    {
                        ParseRawG3lsData(g3lsRawData);
                    }
                    catch (Exception ex) { /*doesn't matter*/ }
                }
            });

            // Looping is still false here, so no event can reach ParseRawG3lsData before the
            // series created below exist.
            G3LSAln = new G3LSAlignment();
            _plotModel = new PlotModel();
            InitializePlotModel();
            Log.Record(LineViewLogLevel.Debug, LineViewLogCategory.Info, "CameraAlignPage Module constructed");
        }


        #region UI Bindings

        #region Bindable Commands
        /// <summary>
        /// Commands have no CanExecute condition, so they can always be invoked.
        /// </summary>
        public DelegateCommand GetRawDataCommand { get { return _getRawData ?? (_getRawData = new DelegateCommand(GetRawData)); } }

        public DelegateCommand ResetCamConfigCommand { get => _reset_cam_config ?? (_reset_cam_config = new DelegateCommand(ResetCameraConfig)); }

        public DelegateCommand LoopControlCommand { get => _loop_control ?? (_loop_control = new DelegateCommand(Start_Stop_Loop)); }

        public DelegateCommand PrintToPDFCommand { get => _save_plot_to_pdf ?? (_save_plot_to_pdf = new DelegateCommand(PrintPlotToPDF)); }
        #endregion
        /// <summary>
        /// Per-camera alignment model: LineData receives each scan, and the Tilt, Rotation and Pan
        /// members hold peaks, scan ranges and states that persist across scans.
        /// </summary>
        public G3LSAlignment G3LSAln { get; set; }

        // Line series available in the plot
        public LineSeries Cam1Line { get; private set; }
        /// <summary>
        /// Line series plot the raw signal per pixel; all eight series are created hidden in
        /// InitializePlotModel and shown by RefreshPlot according to the camera selection.
        /// </summary>
        public LineSeries Cam2Line { get; private set; }
        public LineSeries Cam3Line { get; private set; }
        public LineSeries Cam4Line { get; private set; }
        /// <summary>
        /// Peak series are rebuilt by the analysis methods with one point per pixel of the scan
        /// range, at the line's value on a peak and at 1000 elsewhere.
        /// </summary>
        public LineSeries Cam1Peaks { get; private set; }
        public LineSeries Cam2Peaks { get; private set; }
        public LineSeries Cam3Peaks { get; private set; }
        public LineSeries Cam4Peaks { get; private set; }

        /// <summary>
        /// Mirrors the hub connection; set from the constructor and from
        /// GrpcConnectionChangedEvent.
        /// </summary>
        public bool GRPCConnected
        {
            get => _grpcConnected;
            set => SetProperty(ref _grpcConnected, value);
        }

        #region Camera Select Checked
        /// <summary>
        /// Each camera setter adjusts ActiveCamCount only when the value actually changes, then
        /// refreshes visibility without re-reading data; the refresh also runs when the value is
        /// unchanged.
        /// </summary>
        public bool Camera1Selected
        {
            get => _camera_1_selected;
            set
            {
                if (SetProperty(ref _camera_1_selected, value))
                    SetActiveCamerasCount(_camera_1_selected);
                RefreshPlot(false);
            }
        }
        public bool Camera2Selected
        {
            get => _camera_2_selected;
            set
            {
                if (SetProperty(ref _camera_2_selected, value))
                    SetActiveCamerasCount(_camera_2_selected);
                RefreshPlot(false);
            }
        }
        public bool Camera3Selected
        {
            get => _camera_3_Selected;
            set
            {
                if (SetProperty(ref _camera_3_Selected, value))
                    SetActiveCamerasCount(_camera_3_Selected);
                RefreshPlot(false);
            }
        }
        public bool Camera4Selected
        {
            get => _camera_4_Selected;
            set
            {
                if (SetProperty(ref _camera_4_Selected, value))
                    SetActiveCamerasCount(_camera_4_Selected);
                RefreshPlot(false);
            }
        }
        /// <summary>
        /// Running count of checked cameras, kept by SetActiveCamerasCount rather than recomputed
        /// from the four flags.
        /// </summary>
        private int ActiveCamCount { get; set; }
        /// <summary>
        /// True when exactly one camera is checked, which the view can use to gate single-camera
        /// actions.
        /// </summary>
        public bool SingleCameraSelected { get => _singleCameraSelected; set => SetProperty(ref _singleCameraSelected, value); }
        #endregion

        #region Plane Select Checked
        /// <summary>
        /// Setting Plane1 to true clears cameras 3 and 4 and checks camera 1; camera 2 keeps its
        /// state, and setting it to false changes no camera.
        /// </summary>
        public bool Plane1
        {
            get => _plane1;
            set
            {
                SetProperty(ref _plane1, value);
                if (_plane1)
                {
                    Camera3Selected = false;
                    Camera4Selected = false;
                    Camera1Selected = true;
                }
            }
        }
        /// <summary>
        /// Counterpart of Plane1: setting it to true clears cameras 1 and 2 and checks camera 3,
        /// leaving camera 4 as it was.
        /// </summary>
        public bool Plane2
        {
            get => _plane2;
            set
            {
                SetProperty(ref _plane2, value);
                if (_plane2)
                {
                    Camera1Selected = false;
                    Camera2Selected = false;
                    Camera3Selected = true;
                }
            }
        }

        #endregion

        /// <summary>
        /// Adds one for a check and subtracts one for an uncheck, clamped to 0..4. Example: with
        /// count 1, checking camera 2 gives 2 and SingleCameraSelected false; unchecking camera 1
        /// then gives 1 and true again.
        /// </summary>
        private void SetActiveCamerasCount(bool CheckState)
        {
            int count = ActiveCamCount;
            count += CheckState ? 1 : -1;
            ActiveCamCount = (count <= 0 ? 0 : count >= 4 ? 4 : count);
            SingleCameraSelected = (ActiveCamCount == 1);
        }

        /// <summary>
        /// Every set, even to the same value, publishes a ModuleLoopingRequestEvent for this module
        /// carrying the new value, and keeps NotLooping as its inverse for bindings.
        /// </summary>
        public bool Looping
        {
            get => _looping;
            set
            {
                SetProperty(ref _looping, value);
                NotLooping = !_looping;
                _eventAggregator.GetEvent<ModuleLoopingRequestEvent>()
                    .Publish(new(ModuleRequestToLoop.MODULE_CAMERA_ALIGNMENT, value));
            }
        }

        public string LoopStateString { get => _looping_state_string; set => SetProperty(ref _looping_state_string, value); }

        public bool NotLooping { get => _not_looping; set => SetProperty(ref _not_looping, value); }

        /// <summary>
        /// Applies the marker choice to every series in the model, peak series included; the
        /// LineSeries cast in the foreach holds because InitializePlotModel adds only LineSeries.
        /// </summary>
        public bool ShowPointMarkers
        {
            get => _show_point_markers;
            set
            {
                SetProperty(ref _show_point_markers, value);
                foreach (LineSeries series in _plotModel.Series)
                {
                    series.MarkerType = (_show_point_markers) ? MarkerType.Square : MarkerType.None;
                    series.MarkerSize = 2;
                }
                RefreshPlot(false);
            }
        }

        /// <summary>
        /// Only visibility changes, so RefreshPlot is told not to re-read series data.
        /// </summary>
        public bool PlotDetectedPeaks
        {
            get => _plot_detected_peaks;
            set
            {
                SetProperty(ref _plot_detected_peaks, value);
                RefreshPlot(false);
            }
        }
        // OxyPlots
        public PlotModel _plotModel { get; private set; }   // must be public for XAML to work
        /// <summary>
        /// Built in InitializePlotModel with the page's mouse bindings.
        /// </summary>
        public PlotController _plotController { get; private set; }

        #region TILT
        /// <summary>
        /// State text is prefixed with the camera name; action text is empty when the alignment
        /// model returns no corrective action.
        /// </summary>
        public string Cam1TiltStateText { get => _cam1TiltText; set => SetProperty(ref _cam1TiltText, value); }
        public string Cam1TiltActionText { get => _cam1TiltActionText; set => SetProperty(ref _cam1TiltActionText, value); }
        public string Cam2TiltStateText { get => _cam2TiltText; set => SetProperty(ref _cam2TiltText, value); }
        public string Cam2TiltActionText { get => _cam2TiltActionText; set => SetProperty(ref _cam2TiltActionText, value); }
        public string Cam3TiltStateText { get => _cam3TiltText; set => SetProperty(ref _cam3TiltText, value); }
        public string Cam3TiltActionText { get => _cam3TiltActionText; set => SetProperty(ref _cam3TiltActionText, value); }
        public string Cam4TiltStateText { get => _cam4TiltText; set => SetProperty(ref _cam4TiltText, value); }
        public string Cam4TiltActionText { get => _cam4TiltActionText; set => SetProperty(ref _cam4TiltActionText, value); }
        public string SystemTiltStateText { get => _systemTiltStateText; set => SetProperty(ref _systemTiltStateText, value); }
        /// <summary>
        /// True only when the last stored tilt state of all four cameras is OK.
        /// </summary>
        public bool SystemTiltOK { get => _systemTiltOK; set => SetProperty(ref _systemTiltOK, value); }
        /// <summary>
        /// Filled only when Core.Settings.IsDevelopment is set; it holds the message of whichever
        /// camera was analysed last.
        /// </summary>
        public string TiltDebugMSG { get => _tiltMSG; set => SetProperty(ref _tiltMSG, value); }

        #endregion

        #region ROTATION
        public string Cam1RotationStateText { get => _cam1RotationText; set => SetProperty(ref _cam1RotationText, value); }
        public string Cam1RotationActionText { get => _cam1RotationActionText; set => SetProperty(ref _cam1RotationActionText, value); }
        public string Cam2RotationStateText { get => _cam2RotationText; set => SetProperty(ref _cam2RotationText, value); }
        public string Cam2RotationActionText { get => _cam2RotationActionText; set => SetProperty(ref _cam2RotationActionText, value); }
        public string Cam3RotationStateText { get => _cam3RotationText; set => SetProperty(ref _cam3RotationText, value); }
        public string Cam3RotationActionText { get => _cam3RotationActionText; set => SetProperty(ref _cam3RotationActionText, value); }
        public string Cam4RotationStateText { get => _cam4RotationText; set => SetProperty(ref _cam4RotationText, value); }
        public string Cam4RotationActionText { get => _cam4RotationActionText; set => SetProperty(ref _cam4RotationActionText, value); }
        public string SystemRotationStateText { get => _systemRotationStateText; set => SetProperty(ref _systemRotationStateText, value); }
        public bool SystemRotationOK { get => _systemRotationOK; set => SetProperty(ref _systemRotationOK, value); }
        public string RotationDebugMSG { get => _rotationMSG; set => SetProperty(ref _rotationMSG, value); }

        #endregion

        #region PAN
        public string Cam1PanStateText { get => _cam1PanText; set => SetProperty(ref _cam1PanText, value); }
        public string Cam1PanActionText { get => _cam1PanActionText; set => SetProperty(ref _cam1PanActionText, value); }
        public string Cam2PanStateText { get => _cam2PanText; set => SetProperty(ref _cam2PanText, value); }
        public string Cam2PanActionText { get => _cam2PanActionText; set => SetProperty(ref _cam2PanActionText, value); }
        public string Cam3PanStateText { get => _cam3PanText; set => SetProperty(ref _cam3PanText, value); }
        public string Cam3PanActionText { get => _cam3PanActionText; set => SetProperty(ref _cam3PanActionText, value); }
        public string Cam4PanStateText { get => _cam4PanText; set => SetProperty(ref _cam4PanText, value); }
        public string Cam4PanActionText { get => _cam4PanActionText; set => SetProperty(ref _cam4PanActionText, value); }
        public string SystemPanStateText { get => _systemPanStateText; set => SetProperty(ref _systemPanStateText, value); }
        public bool SystemPanOK { get => _systemPanOK; set => SetProperty(ref _systemPanOK, value); }
        public string PanDebugMSG { get => _panMSG; set => SetProperty(ref _panMSG, value); }

        #endregion

        /// <summary>
        /// Any set of a check mode, true or false, runs RecheckCameraSelection, so exactly one
        /// camera is left checked for the analysis.
        /// </summary>
        public bool CheckingTilt
        {
            get => _checkingTilt;
            set
            {
                SetProperty(ref _checkingTilt, value);
                RecheckCameraSelection();
            }
        }
        public bool CheckingRotation
        {
            get => _checkingRotation;
            set
            {
                SetProperty(ref _checkingRotation, value);
                RecheckCameraSelection();
            }
        }

        public bool CheckingPan
        {
            get => _checkingPan;
            set
            {
                SetProperty(ref _checkingPan, value);
                RecheckCameraSelection();
            }
        }

        #endregion

        /// <summary>
        /// Fetches one frame synchronously over gRPC and parses it the same way as a looped event,
        /// whatever the value of Looping; the calling thread waits until the hub replies.
        /// </summary>
        private void GetRawData()
        {
            var g3lsRawData = _grpcService.HubInterface.GetG3lsRawData(new Empty());
            ParseRawG3lsData(g3lsRawData);
        }

        /// <summary>
        /// Null frames are ignored. Each camera's bytes are copied in order, up to
        /// G3LSAlignment.PlotRange of them, into the plot series (x = pixel index, y = byte value)
        /// and into that camera's LineData at the same index. Example: a 5-byte C1Line gives points
        /// (0,b0)..(4,b4) and overwrites LineData[0..4], while later LineData entries keep earlier
        /// values. An empty line clears the series but leaves LineData untouched. The plot is then
        /// refreshed with data re-read.
        /// </summary>
        private void ParseRawG3lsData(G3lsRawData g3lsRawData)
        {
            if (g3lsRawData == null) return;

            // Dispatcher.Invoke runs each block synchronously on the UI thread, so all four copies
            // complete in order before the analysis block below starts.
            Application.Current.Dispatcher.Invoke(() =>
            {
                Cam1Line.Points.Clear();
                if (g3lsRawData.C1Line.Length > 0)
                {
                    int plot_range = 0;
                    foreach (byte value in g3lsRawData.C1Line)
                    {
                        Cam1Line.Points.Add(new DataPoint(plot_range, value));
                        G3LSAln.Cam1.LineData[plot_range] = value;
                        ++plot_range;
                        // Stops after PlotRange values, so longer lines are truncated and at most
                        // PlotRange points are plotted and written.
                        if (plot_range == G3LSAlignment.PlotRange) break;
                    }
                }
            });
            Application.Current.Dispatcher.Invoke(() =>
            {
                Cam2Line.Points.Clear();
                if (g3lsRawData.C2Line.Length > 0)
                {
                    int plot_range = 0;
                    foreach (var value in g3lsRawData.C2Line)
                    {
                        Cam2Line.Points.Add(new DataPoint(plot_range, value));
                        G3LSAln.Cam2.LineData[plot_range] = value;
                        ++plot_range;
                        if (plot_range == G3LSAlignment.PlotRange) break;
                    }
                }
            });
            Application.Current.Dispatcher.Invoke(() =>
            {
                Cam3Line.Points.Clear();
                if (g3lsRawData.C3Line.Length > 0)
                {
                    int plot_range = 0;
                    foreach (var value in g3lsRawData.C3Line)
                    {
                        Cam3Line.Points.Add(new DataPoint(plot_range, value));
                        G3LSAln.Cam3.LineData[plot_range] = value;
                        plot_range++;
                        if (plot_range == G3LSAlignment.PlotRange) break;
                    }
                }
            });
            Application.Current.Dispatcher.Invoke(() =>
            {
                Cam4Line.Points.Clear();
                if (g3lsRawData.C4Line.Length > 0)
                {
                    int plot_range = 0;
                    foreach (var value in g3lsRawData.C4Line)
                    {
                        Cam4Line.Points.Add(new DataPoint(plot_range, value));
                        G3LSAln.Cam4.LineData[plot_range] = value;
                        plot_range++;
                        if (plot_range == G3LSAlignment.PlotRange) break;
                    }
                }
            });

            // Analysis reads the LineData just written and updates bound texts, so it also runs on
            // the dispatcher; only the first active mode runs.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (CheckingTilt) GetTiltData();
                else if (CheckingRotation) GetRotationData();
                else if (CheckingPan) GetPanData();
            });

            RefreshPlot(true);
        }

        /// <summary>
        /// Analyses only the first checked camera, in order 1 to 4. For that camera it replaces the
        /// tilt peaks with FindPeaks over the tilt scan range of LineData, rebuilds the peak
        /// series, updates its state and texts, and then recomputes the system flag from all four
        /// cameras.
        /// </summary>
        private void GetTiltData()
        {
            // Index of the next expected peak. Matching works only if FindPeaks returns peaks in
            // ascending pixel order inside the scan range; a peak the walk has already passed is
            // never matched, and the peaks after it are not reached.
            int j = 0;
            if (Camera1Selected == true)
            {
                G3LSAln.Cam1.Tilt.Peaks.Clear();
                G3LSAln.Cam1.Tilt.Peaks = G3LSAlignment.FindPeaks(G3LSAln.Cam1.Tilt.ScanRange, G3LSAln.Cam1.LineData);
                Cam1Peaks.Points.Clear();
                if (G3LSAln.Cam1.Tilt.Peaks.Count > 0)  // avoid overflowing the list index
                {
                    // Walks each pixel of the inclusive scan range. Peak pixels get the plotted
                    // signal value; other pixels get 1000, which is above the y-axis maximum of
                    // 300, so the visible parts are strokes running down to each peak. The walk
                    // stops at the last peak, so no points follow it. Cam1Line must hold a point
                    // at every peak pixel.
                    for (int i = G3LSAln.Cam1.Tilt.ScanRange.Start; i <= G3LSAln.Cam1.Tilt.ScanRange.End; i++)
                    {
                        if (i == G3LSAln.Cam1.Tilt.Peaks[j].Pixel)
                        {
                            Cam1Peaks.Points.Add(new DataPoint(i, Cam1Line.Points[i].Y));
                            G3LSAln.Cam1.Tilt.Peaks[j].Pixel = i;
                            ++j;
                            if (j == G3LSAln.Cam1.Tilt.Peaks.Count) break;
                        }
                        else
                        {
                            Cam1Peaks.Points.Add(new DataPoint(i, 1000));
                        }
                    }
                }
                // State is derived from the peaks just stored; StateText and CorrectiveActionText
                // both take that state, and a null action becomes an empty string.
                G3LSAln.Cam1.Tilt.DetermineState();
                Cam1TiltStateText = "Camera 1 Tilt: " + G3LSAln.Cam1.Tilt.StateText(G3LSAln.Cam1.Tilt.State);
                Cam1TiltActionText = G3LSAln.Cam1.Tilt.CorrectiveActionText(G3LSAln.Cam1.Tilt.State) ?? "";

                // The debug message is shared by all cameras, so it shows only the camera analysed
                // in this pass.
                if (Core.Settings.IsDevelopment) TiltDebugMSG = G3LSAln.Cam1.Tilt.DebugMessage;
            }
            else if (Camera2Selected == true)
            {
                G3LSAln.Cam2.Tilt.Peaks.Clear();
                G3LSAln.Cam2.Tilt.Peaks = G3LSAlignment.FindPeaks(G3LSAln.Cam2.Tilt.ScanRange, G3LSAln.Cam2.LineData);
                Cam2Peaks.Points.Clear();
                if (G3LSAln.Cam2.Tilt.Peaks.Count > 0)  // avoid overflowing the list index
                {
                    for (int i = G3LSAln.Cam2.Tilt.ScanRange.Start; i <= G3LSAln.Cam2.Tilt.ScanRange.End; i++)
                    {
                        if (i == G3LSAln.Cam2.Tilt.Peaks[j].Pixel)
                        {
                            Cam2Peaks.Points.Add(new DataPoint(i, Cam2Line.Points[i].Y));
                            G3LSAln.Cam2.Tilt.Peaks[j].Pixel = i;
                            ++j;
                            if (j == G3LSAln.Cam2.Tilt.Peaks.Count) break;
                        }
                        else
                        {
                            Cam2Peaks.Points.Add(new DataPoint(i, 1000));
                        }
                    }
                }
                G3LSAln.Cam2.Tilt.DetermineState();
                Cam2TiltStateText = "Camera 2 Tilt: " + G3LSAln.Cam2.Tilt.StateText(G3LSAln.Cam2.Tilt.State);
                Cam2TiltActionText = G3LSAln.Cam2.Tilt.CorrectiveActionText(G3LSAln.Cam2.Tilt.State) ?? "";
                if (Core.Settings.IsDevelopment) TiltDebugMSG = G3LSAln.Cam2.Tilt.DebugMessage;
            }
            else if (Camera3Selected == true)
            {
                G3LSAln.Cam3.Tilt.Peaks.Clear();
                G3LSAln.Cam3.Tilt.Peaks = G3LSAlignment.FindPeaks(G3LSAln.Cam3.Tilt.ScanRange, G3LSAln.Cam3.LineData);
                Cam3Peaks.Points.Clear();
                if (G3LSAln.Cam3.Tilt.Peaks.Count > 0)  // avoid overflowing the list index
                {
                    for (int i = G3LSAln.Cam3.Tilt.ScanRange.Start; i <= G3LSAln.Cam3.Tilt.ScanRange.End; i++)
                    {
                        if (i == G3LSAln.Cam3.Tilt.Peaks[j].Pixel)
                        {
                            Cam3Peaks.Points.Add(new DataPoint(i, Cam3Line.Points[i].Y));
                            G3LSAln.Cam3.Tilt.Peaks[j].Pixel = i;
                            ++j;
                            if (j == G3LSAln.Cam3.Tilt.Peaks.Count) break;
                        }
                        else
                        {
                            Cam3Peaks.Points.Add(new DataPoint(i, 1000));
                        }
                    }
                }
                G3LSAln.Cam3.Tilt.DetermineState();
                Cam3TiltStateText = "Camera 3 Tilt: " + G3LSAln.Cam3.Tilt.StateText(G3LSAln.Cam3.Tilt.State);
                Cam3TiltActionText = G3LSAln.Cam3.Tilt.CorrectiveActionText(G3LSAln.Cam3.Tilt.State) ?? "";
                if (Core.Settings.IsDevelopment) TiltDebugMSG = G3LSAln.Cam3.Tilt.DebugMessage;
            }
            else if (Camera4Selected == true)
            {
                G3LSAln.Cam4.Tilt.Peaks.Clear();
                G3LSAln.Cam4.Tilt.Peaks = G3LSAlignment.FindPeaks(G3LSAln.Cam4.Tilt.ScanRange, G3LSAln.Cam4.LineData);
                Cam4Peaks.Points.Clear();
                if (G3LSAln.Cam4.Tilt.Peaks.Count > 0)  // avoid overflowing the list index
                {
                    for (int i = G3LSAln.Cam4.Tilt.ScanRange.Start; i <= G3LSAln.Cam4.Tilt.ScanRange.End; i++)
                    {
                        if (i == G3LSAln.Cam4.Tilt.Peaks[j].Pixel)
                        {
                            Cam4Peaks.Points.Add(new DataPoint(i, Cam4Line.Points[i].Y));
                            G3LSAln.Cam4.Tilt.Peaks[j].Pixel = i;
                            ++j;
                            if (j == G3LSAln.Cam4.Tilt.Peaks.Count) break;
                        }
                        else
                        {
                            Cam4Peaks.Points.Add(new DataPoint(i, 1000));
                        }
                    }
                }
                G3LSAln.Cam4.Tilt.DetermineState();
                Cam4TiltStateText = "Camera 4 Tilt: " + G3LSAln.Cam4.Tilt.StateText(G3LSAln.Cam4.Tilt.State);
                Cam4TiltActionText = G3LSAln.Cam4.Tilt.CorrectiveActionText(G3LSAln.Cam4.Tilt.State) ?? "";
                if (Core.Settings.IsDevelopment) TiltDebugMSG = G3LSAln.Cam4.Tilt.DebugMessage;
            }

            // Uses every camera's IsOK, not just the one analysed now, so the result mixes this
            // fresh state with whatever the other three last stored.
            SystemTiltOK = (G3LSAln.Cam1.Tilt.IsOK && G3LSAln.Cam2.Tilt.IsOK && G3LSAln.Cam3.Tilt.IsOK && G3LSAln.Cam4.Tilt.IsOK);
            SystemTiltStateText = SystemTiltOK ? "System Tilt is OK" : "Some cameras need adjustment";

            RefreshPlot(true);
        }

        /// <summary>
        /// Same flow as GetTiltData, using each camera's Rotation scan range, peaks and state, with
        /// results sent to the rotation texts.
        /// </summary>
        private void GetRotationData()
        {
            int j = 0;
            if (Camera1Selected == true)
            {
                G3LSAln.Cam1.Rotation.Peaks.Clear();
                G3LSAln.Cam1.Rotation.Peaks = G3LSAlignment.FindPeaks(G3LSAln.Cam1.Rotation.ScanRange, G3LSAln.Cam1.LineData);
                Cam1Peaks.Points.Clear();
                if (G3LSAln.Cam1.Rotation.Peaks.Count > 0)  // avoid overflowing the list index
                {
                    for (int i = G3LSAln.Cam1.Rotation.ScanRange.Start; i <= G3LSAln.Cam1.Rotation.ScanRange.End; i++)
                    {
                        if (i == G3LSAln.Cam1.Rotation.Peaks[j].Pixel)
                        {
                            Cam1Peaks.Points.Add(new DataPoint(i, Cam1Line.Points[i].Y));
                            G3LSAln.Cam1.Rotation.Peaks[j].Pixel = i;
                            ++j;
                            if (j == G3LSAln.Cam1.Rotation.Peaks.Count) break;
                        }
                        else
                        {
                            Cam1Peaks.Points.Add(new DataPoint(i, 1000));
                        }
                    }
                }
                G3LSAln.Cam1.Rotation.DetermineState();
                Cam1RotationStateText = "Camera 1 Rotation: " + G3LSAln.Cam1.Rotation.StateText(G3LSAln.Cam1.Rotation.State);
                Cam1RotationActionText = G3LSAln.Cam1.Rotation.CorrectiveActionText(G3LSAln.Cam1.Rotation.State) ?? "";
                if (Core.Settings.IsDevelopment) RotationDebugMSG = G3LSAln.Cam1.Rotation.DebugMessage;
            }
            else if (Camera2Selected == true)
            {
                G3LSAln.Cam2.Rotation.Peaks.Clear();
                G3LSAln.Cam2.Rotation.Peaks = G3LSAlignment.FindPeaks(G3LSAln.Cam2.Rotation.ScanRange, G3LSAln.Cam2.LineData);
                Cam2Peaks.Points.Clear();
                if (G3LSAln.Cam2.Rotation.Peaks.Count > 0)  // avoid overflowing the list index
                {
                    for (int i = G3LSAln.Cam2.Rotation.ScanRange.Start; i <= G3LSAln.Cam2.Rotation.ScanRange.End; i++)
                    {
                        if (i == G3LSAln.Cam2.Rotation.Peaks[j].Pixel)
                        {
                            Cam2Peaks.Points.Add(new DataPoint(i, Cam2Line.Points[i].Y));
                            G3LSAln.Cam2.Rotation.Peaks[j].Pixel = i;
                            ++j;
                            if (j == G3LSAln.Cam2.Rotation.Peaks.Count) break;
                        }
                        else
                        {
                            Cam2Peaks.Points.Add(new DataPoint(i, 1000));
                        }
                    }
                }
                G3LSAln.Cam2.Rotation.DetermineState();
                Cam2RotationStateText = "Camera 2 Rotation: " + G3LSAln.Cam2.Rotation.StateText(G3LSAln.Cam2.Rotation.State);
                Cam2RotationActionText = G3LSAln.Cam2.Rotation.CorrectiveActionText(G3LSAln.Cam2.Rotation.State) ?? "";
                if (Core.Settings.IsDevelopment) RotationDebugMSG = G3LSAln.Cam2.Rotation.DebugMessage;
            }
            else if (Camera3Selected == true)
            {
                G3LSAln.Cam3.Rotation.Peaks.Clear();
                G3LSAln.Cam3.Rotation.Peaks = G3LSAlignment.FindPeaks(G3LSAln.Cam3.Rotation.ScanRange, G3LSAln.Cam3.LineData);
                Cam3Peaks.Points.Clear();
                if (G3LSAln.Cam3.Rotation.Peaks.Count > 0)  // avoid overflowing the list index
                {
                    for (int i = G3LSAln.Cam3.Rotation.ScanRange.Start; i <= G3LSAln.Cam3.Rotation.ScanRange.End; i++)
                    {
                        if (i == G3LSAln.Cam3.Rotation.Peaks[j].Pixel)
                        {
                            Cam3Peaks.Points.Add(new DataPoint(i, Cam3Line.Points[i].Y));
                            G3LSAln.Cam3.Rotation.Peaks[j].Pixel = i;
                            ++j;
                            if (j == G3LSAln.Cam3.Rotation.Peaks.Count) break;
                        }
                        else
                        {
                            Cam3Peaks.Points.Add(new DataPoint(i, 1000));
                        }
                    }
                }
                G3LSAln.Cam3.Rotation.DetermineState();
                Cam3RotationStateText = "Camera 3 Rotation: " + G3LSAln.Cam3.Rotation.StateText(G3LSAln.Cam3.Rotation.State);
                Cam3RotationActionText = G3LSAln.Cam3.Rotation.CorrectiveActionText(G3LSAln.Cam3.Rotation.State) ?? "";
                if (Core.Settings.IsDevelopment) RotationDebugMSG = G3LSAln.Cam3.Rotation.DebugMessage;
            }
            else if (Camera4Selected == true)
            {
                G3LSAln.Cam4.Rotation.Peaks.Clear();
                G3LSAln.Cam4.Rotation.Peaks = G3LSAlignment.FindPeaks(G3LSAln.Cam4.Rotation.ScanRange, G3LSAln.Cam4.LineData);
                Cam4Peaks.Points.Clear();
                if (G3LSAln.Cam4.Rotation.Peaks.Count > 0)  // avoid overflowing the list index
                {
                    for (int i = G3LSAln.Cam4.Rotation.ScanRange.Start; i <= G3LSAln.Cam4.Rotation.ScanRange.End; i++)
                    {
                        if (i == G3LSAln.Cam4.Rotation.Peaks[j].Pixel)
                        {
                            Cam4Peaks.Points.Add(new DataPoint(i, Cam4Line.Points[i].Y));
                            G3LSAln.Cam4.Rotation.Peaks[j].Pixel = i;
                            ++j;
                            if (j == G3LSAln.Cam4.Rotation.Peaks.Count) break;
                        }
                        else
                        {
                            Cam4Peaks.Points.Add(new DataPoint(i, 1000));
                        }
                    }
                }
                G3LSAln.Cam4.Rotation.DetermineState();
                Cam4RotationStateText = "Camera 4 Rotation: " + G3LSAln.Cam4.Rotation.StateText(G3LSAln.Cam4.Rotation.State);
                Cam4RotationActionText = G3LSAln.Cam4.Rotation.CorrectiveActionText(G3LSAln.Cam4.Rotation.State) ?? "";
                if (Core.Settings.IsDevelopment) RotationDebugMSG = G3LSAln.Cam4.Rotation.DebugMessage;
            }

            // As with tilt, combines the fresh result for one camera with the stored rotation
            // states of the other three.
            SystemRotationOK = (G3LSAln.Cam1.Rotation.IsOK && G3LSAln.Cam2.Rotation.IsOK && G3LSAln.Cam3.Rotation.IsOK && G3LSAln.Cam4.Rotation.IsOK);
            SystemRotationStateText = SystemRotationOK ? "System Rotation is OK" : "Some cameras need adjustment";

            RefreshPlot(true);
        }

        /// <summary>
        /// Finds pan peaks in three separate scan ranges of the camera's LineData and concatenates
        /// them first, second, third into Pan.Peaks. The peak-series walk then covers
        /// Pan.ScanRange, so that range must span all three, and the combined list must be in
        /// ascending pixel order for every peak to be matched. This helper is shared by all four
        /// cameras and leaves the text updates to GetPanData.
        /// </summary>
        private void ReadPanData(Camera TargetCamera, LineSeries PeaksPlotData, LineSeries LinePlotData)
        {
            int j = 0;
            TargetCamera.Pan.FirstScanPeaks.Clear();
            // FindPeaks resolves to G3LSAlignment.FindPeaks through the static using at the top.
            TargetCamera.Pan.FirstScanPeaks = FindPeaks(TargetCamera.Pan.FirstScanRange, TargetCamera.LineData);
            TargetCamera.Pan.SecondScanPeaks.Clear();
            TargetCamera.Pan.SecondScanPeaks = FindPeaks(TargetCamera.Pan.SecondScanRange, TargetCamera.LineData);
            TargetCamera.Pan.ThirdScanPeaks.Clear();
            TargetCamera.Pan.ThirdScanPeaks = FindPeaks(TargetCamera.Pan.ThirdScanRange, TargetCamera.LineData);
            // Peaks is reused rather than replaced, so it is cleared before the AddRange calls;
            // otherwise peaks from earlier frames would accumulate.
            TargetCamera.Pan.Peaks.Clear();
            TargetCamera.Pan.Peaks.AddRange(TargetCamera.Pan.FirstScanPeaks);
            TargetCamera.Pan.Peaks.AddRange(TargetCamera.Pan.SecondScanPeaks);
            TargetCamera.Pan.Peaks.AddRange(TargetCamera.Pan.ThirdScanPeaks);

            PeaksPlotData.Points.Clear();
            if (TargetCamera.Pan.Peaks.Count > 0)  // avoid overflowing the list index
            {
                for (int i = TargetCamera.Pan.ScanRange.Start; i <= TargetCamera.Pan.ScanRange.End; i++)
                {
                    if (i == TargetCamera.Pan.Peaks[j].Pixel)
                    {
                        PeaksPlotData.Points.Add(new DataPoint(i, LinePlotData.Points[i].Y));
                        ++j;
                        if (j == TargetCamera.Pan.Peaks.Count) break;
                    }
                    else PeaksPlotData.Points.Add(new DataPoint(i, 1000));
                }
            }
            // Pan state is computed from the combined peaks after the plot series has been
            // rebuilt.
            TargetCamera.Pan.DetermineState();
        }

        /// <summary>
        /// Runs ReadPanData for the first checked camera only, then updates that camera's pan texts
        /// and the system pan flag.
        /// </summary>
        private void GetPanData()
        {
            if (Camera1Selected == true)
            {
                ReadPanData(G3LSAln.Cam1, Cam1Peaks, Cam1Line);
                Cam1PanStateText = "Camera 1 Pan: " + G3LSAln.Cam1.Pan.StateText(G3LSAln.Cam1.Pan.State);
                Cam1PanActionText = G3LSAln.Cam1.Pan.CorrectiveActionText(G3LSAln.Cam1.Pan.State) ?? "";
                if (Core.Settings.IsDevelopment) PanDebugMSG = G3LSAln.Cam1.Pan.DebugMessage;
            }
            else if (Camera2Selected == true)
            {
                ReadPanData(G3LSAln.Cam2, Cam2Peaks, Cam2Line);
                Cam2PanStateText = "Camera 2 Pan: " + G3LSAln.Cam2.Pan.StateText(G3LSAln.Cam2.Pan.State);
                Cam2PanActionText = G3LSAln.Cam2.Pan.CorrectiveActionText(G3LSAln.Cam2.Pan.State) ?? "";
                if (Core.Settings.IsDevelopment) PanDebugMSG = G3LSAln.Cam2.Pan.DebugMessage;
            }
            else if (Camera3Selected == true)
            {
                ReadPanData(G3LSAln.Cam3, Cam3Peaks, Cam3Line);
                Cam3PanStateText = "Camera 3 Pan: " + G3LSAln.Cam3.Pan.StateText(G3LSAln.Cam3.Pan.State);
                Cam3PanActionText = G3LSAln.Cam3.Pan.CorrectiveActionText(G3LSAln.Cam3.Pan.State) ?? "";
                if (Core.Settings.IsDevelopment) PanDebugMSG = G3LSAln.Cam3.Pan.DebugMessage;
            }
            else if (Camera4Selected == true)
            {
                ReadPanData(G3LSAln.Cam4, Cam4Peaks, Cam4Line);
                Cam4PanStateText = "Camera 4 Pan: " + G3LSAln.Cam4.Pan.StateText(G3LSAln.Cam4.Pan.State);
                Cam4PanActionText = G3LSAln.Cam4.Pan.CorrectiveActionText(G3LSAln.Cam4.Pan.State) ?? "";
                if (Core.Settings.IsDevelopment) PanDebugMSG = G3LSAln.Cam4.Pan.DebugMessage;
            }

            // True only if the stored pan state of every camera is OK, including cameras not
            // analysed in this pass.
            SystemPanOK = (G3LSAln.Cam1.Pan.IsOK && G3LSAln.Cam2.Pan.IsOK && G3LSAln.Cam3.Pan.IsOK && G3LSAln.Cam4.Pan.IsOK);
            SystemPanStateText = SystemPanOK ? "System Pan is OK" : "Some cameras need adjustment";
            RefreshPlot(true);
        }

        /// <summary>
        /// Toggling Looping also publishes the looping request; the caption is then set from the
        /// new value.
        /// </summary>
        public void Start_Stop_Loop()
        {
            Looping = !Looping;
            LoopStateString = (Looping) ? "Continuous Scan - STOP" : "Continuous Scan - START";
        }

        private void ResetCameraConfig()
        {
            // Sets the hub's tracking mode to line data (the hub's schema has no exposure-time mode).
            _grpcService.SetTrackingMode(new SetTrackingModeRequest() { TrackingMode = TrackingMode.LineOfData });
        }

        /// <summary>
        /// Keeps the first checked camera in the order 1 to 4, or camera 1 when none is checked,
        /// and unchecks the rest. Example: with cameras 2 and 3 checked, CamID is 2; all four are
        /// cleared, then camera 2 is checked again, leaving ActiveCamCount at 1 and
        /// SingleCameraSelected true.
        /// </summary>
        private void RecheckCameraSelection()
        {
            int CamID;
            if (Camera1Selected) CamID = 1;
            else if (Camera2Selected) CamID = 2;
            else if (Camera3Selected) CamID = 3;
            else if (Camera4Selected) CamID = 4;
            else CamID = 1;

            // The chained assignment calls the setters from camera 4 down to camera 1, so each
            // real change updates ActiveCamCount and refreshes the plot.
            Camera1Selected = Camera2Selected = Camera3Selected = Camera4Selected = false;

            switch (CamID)
            {
                case (1): Camera1Selected = true; break;
                case (2): Camera2Selected = true; break;
                case (3): Camera3Selected = true; break;
                case (4): Camera4Selected = true; break;
                default: Camera1Selected = true; break;
            }
        }

        /// <summary>
        /// Returns without writing anything if the dialog is cancelled. Otherwise File.Create
        /// creates or overwrites the chosen file, and the plot model is exported at its current
        /// Width and Height; the using block closes the stream even if the export throws.
        /// </summary>
        private void PrintPlotToPDF()
        {
            // Declare variables
            string filepath = "";

            //Create SaveFileDialog
            SaveFileDialog sfd = new()
            {
                Title = "Save Plot to PDF",
                FileName = "",
                DefaultExt = "PDF",
                Filter = "PDF (*.PDF)|*.PDF|All files (*.*)|*.*",
            };

            // Launch SaveFileDialog by calling ShowDialog method
            if (sfd.ShowDialog() == true)
            {
                // Retrieve path from SaveFileDialog object
                filepath = sfd.FileName;
            }
            else return;

            using (var stream = File.Create(filepath))
            {
                PdfExporter pdfExp = new() { Width = _plotModel.Width, Height = _plotModel.Height, };
                pdfExp.Export(_plotModel, stream);
            }
        }

        /// <summary>
        /// Builds the plot once: legend, a pixel axis from 0 to G3LSAlignment.PlotRange, a signal
        /// axis from -10 to 300 that holds byte values 0 to 255, and eight series, four raw lines
        /// followed by four dotted peak series.
        /// </summary>
        private void InitializePlotModel()
        {
            _plotModel.LegendTitle = "Plot Legend";
            _plotModel.LegendOrientation = LegendOrientation.Horizontal;
            _plotModel.LegendPlacement = LegendPlacement.Inside;
            _plotModel.LegendPosition = LegendPosition.TopLeft;
            _plotModel.LegendBackground = OxyColor.FromAColor(200, OxyColors.White);
            _plotModel.LegendBorder = OxyColors.Black;

            var xAxis = new LinearAxis { Position = AxisPosition.Bottom, Maximum = G3LSAlignment.PlotRange, Minimum = 0, MajorGridlineStyle = LineStyle.Solid, MinorGridlineStyle = LineStyle.Dot, Title = "Pixel", IntervalLength = 100 };
            _plotModel.Axes.Add(xAxis);
            // With a minimum of -10, samples of 0 sit just above the bottom edge rather than on
            // it.
            var yAxis = new LinearAxis { Position = AxisPosition.Left, Maximum = 300, Minimum = -10, MajorGridlineStyle = LineStyle.Solid, MinorGridlineStyle = LineStyle.Dot, Title = "Signal", IntervalLength = 50 };
            _plotModel.Axes.Add(yAxis);

            Cam1Line = new LineSeries { Title = "Cam 1", IsVisible = false, Color = OxyColor.FromRgb(0, 0, 0), CanTrackerInterpolatePoints = false, StrokeThickness = 1 };
            _plotModel.Series.Add(Cam1Line);
            Cam2Line = new LineSeries { Title = "Cam 2", IsVisible = false, Color = OxyColor.FromRgb(255, 0, 0), CanTrackerInterpolatePoints = false, StrokeThickness = 1 };
            _plotModel.Series.Add(Cam2Line);
            Cam3Line = new LineSeries { Title = "Cam 3", IsVisible = false, Color = OxyColor.FromRgb(0, 0, 255), CanTrackerInterpolatePoints = false, StrokeThickness = 1 };
            _plotModel.Series.Add(Cam3Line);
            Cam4Line = new LineSeries { Title = "Cam 4", IsVisible = false, Color = OxyColor.FromRgb(200, 000, 255), CanTrackerInterpolatePoints = false, StrokeThickness = 1 };
            _plotModel.Series.Add(Cam4Line);
            // Each peak series uses a lighter shade of its camera's line colour, and a thicker
            // stroke than the raw lines.
            Cam1Peaks = new LineSeries { Title = "Cam 1 Peaks", LineStyle = LineStyle.Dot, IsVisible = false, Color = OxyColor.FromRgb(120, 120, 120), CanTrackerInterpolatePoints = false, StrokeThickness = 3 };
            _plotModel.Series.Add(Cam1Peaks);
            Cam2Peaks = new LineSeries { Title = "Cam 2 Peaks", LineStyle = LineStyle.Dot, IsVisible = false, Color = OxyColor.FromRgb(255, 120, 120), CanTrackerInterpolatePoints = false, StrokeThickness = 3 };
            _plotModel.Series.Add(Cam2Peaks);
            Cam3Peaks = new LineSeries { Title = "Cam 3 Peaks", LineStyle = LineStyle.Dot, IsVisible = false, Color = OxyColor.FromRgb(120, 120, 255), CanTrackerInterpolatePoints = false, StrokeThickness = 3 };
            _plotModel.Series.Add(Cam3Peaks);
            Cam4Peaks = new LineSeries { Title = "Cam 4 Peaks", LineStyle = LineStyle.Dot, IsVisible = false, Color = OxyColor.FromRgb(200, 120, 255), CanTrackerInterpolatePoints = false, StrokeThickness = 3 };
            _plotModel.Series.Add(Cam4Peaks);

            // Plot Mouse conbination configurations.
            var plotController = new PlotController();
            // Alt plus left drag zooms to a rectangle, Shift plus left drag pans, and a left
            // double-click resets the axes.
            plotController.BindMouseDown(OxyMouseButton.Left, OxyModifierKeys.Alt, PlotCommands.ZoomRectangle);
            plotController.BindMouseDown(OxyMouseButton.Left, OxyModifierKeys.Shift, PlotCommands.PanAt);
            plotController.BindMouseDown(OxyMouseButton.Left, OxyModifierKeys.None, 2, PlotCommands.ResetAt);
            _plotController = plotController;

            _plotModel.TrackerChanged += (sender, eventArgs) =>
            {
                var res = eventArgs.HitResult;
            };
        }

        private void HideAllSeries()
        {
            foreach (var series in _plotModel.Series) series.IsVisible = false;
        }

        /// <summary>
        /// Sets visibility from the camera flags, with peak series also requiring
        /// PlotDetectedPeaks, then invalidates the plot; true makes OxyPlot re-read series points,
        /// while false only redraws.
        /// </summary>
        private void RefreshPlot(bool UpdateData = true)    // UpdataData is false only when User requests an update of a selected camera series
        {
            HideAllSeries();
            Cam1Line.IsVisible = Camera1Selected;
            Cam2Line.IsVisible = Camera2Selected;
            Cam3Line.IsVisible = Camera3Selected;
            Cam4Line.IsVisible = Camera4Selected;
            Cam1Peaks.IsVisible = Camera1Selected && PlotDetectedPeaks;
            Cam2Peaks.IsVisible = Camera2Selected && PlotDetectedPeaks;
            Cam3Peaks.IsVisible = Camera3Selected && PlotDetectedPeaks;
            Cam4Peaks.IsVisible = Camera4Selected && PlotDetectedPeaks;

            _plotModel.InvalidatePlot(UpdateData);
        }
    }
}
