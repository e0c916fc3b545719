/*
 * Runs a four-camera line-scan calibration page. The operator enters simulator and image
 * dimensions and marker positions, and G3LSCalibration derives per-camera calibration points from
 * them. Raw camera lines come from the hub over gRPC, either once through a command or repeatedly
 * while Looping is set; they are plotted with OxyPlot, and detected peaks fill in the pixel of
 * each calibration point. Selecting a camera sets one bit of a shared review mask and analysing it
 * sets another, and ReviewedAllCameras turns true only when all eight bits are set, unless
 * advanced mode bypasses that gate. Saving checks the inputs, builds a CalibrationData message,
 * writes it to the hub and reads it back, can overwrite the hub's pre-calibration and
 * manufacturing info, writes local backup files and uploads two of them to S3. It then either
 * reboots the hub over SSH and waits for reconnection, or asks the gRPC service to reload
 * calibration.
 */
using Torbenia.G3Ls;
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.Events;
using Torbenia.LineScan.LineView.Core.Services;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using Renci.SshNet;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Torbenia.LineScan.LineView.Modules.FullCalibration
{
	/// <summary>
	/// Prism's BindableBase supplies SetProperty, which stores the value and raises PropertyChanged
	/// only when the value differs from the old one.
	/// </summary>
	internal class FullCalibrationPageViewModel : BindableBase
	{
		private SetSystemCalibrationRequest SystemCalibrationFromCalData;

		private IG3lsHubGrpcClients _grpcService;

		private IEventAggregator _eventAggregator;

		/// <summary>
		/// Bit mask of review progress: bits 0x1 to 0x8 are set when cameras 1 to 4 are selected,
		/// and bits 0x10 to 0x80 when PerformPeakAnalysis runs for them, so 255 means every camera
		/// was both viewed and analysed. It is only ever ORed, never cleared, so progress survives
		/// deselecting a camera.
		/// </summary>
		private int _reviewCount;

		private AwsService _awsService;

		/// <summary>
		/// Runs PleaseWait_DoWork after a save that needs no reboot.
		/// </summary>
		private readonly BackgroundWorker _pleaseWait;


		/// <summary>
		/// Number of raw-data events skipped between processed ones while looping; the LoopPeriod
		/// setter derives it as the period divided by the poll rate.
		/// </summary>
		private int LOOP_COUNT;

		/// <summary>
		/// Counter for the raw-data event handler; it is compared against LOOP_COUNT and reset to
		/// zero each time a frame is processed.
		/// </summary>
		private int _rawDataLoopCount;

		/// <summary>
		/// Ticks once per second while the page waits for the hub to come back after a reboot.
		/// </summary>
		private DispatcherTimer _rebootTimer;

		private bool _hubConnected;

		private bool _advanced_cal_mode;

		/// <summary>
		/// Shared calibration state. The marker calculation writes angles and CalPoints into it,
		/// ProcessRawData fills each camera's LineData, peak analysis fills Peaks and CalPoint
		/// pixels, and the save reads all of them.
		/// </summary>
		public G3LSCalibration G3lsCal;

		/// <summary>
		/// Set through ref by UpdateMarkerValues; together with NumberOfFloorMarkers it gives the
		/// expected peak count per camera.
		/// </summary>
		public int NumberOfWallMarkers;

		/// <summary>
		/// Dimension fields hold raw text, and "0" means the value has not been entered.
		/// </summary>
		private string _simulator_height = "0";

		private string _simulator_width = "0";

		private string _image_height = "0";

		private string _image_width = "0";

		private string _p1p2_distance = "0";

		private string _p2p3_distance = "0";

		private string _vlo = "416";

		private string _hlo = "396";

		private int NumberOfFloorMarkers;

		private ObservableCollection<G3LSCalibration.WallMarker_Int> _wall_markers_list = new ObservableCollection<G3LSCalibration.WallMarker_Int>();

		private ObservableCollection<G3LSCalibration.FloorMarker_Int> _floor_markers_list = new ObservableCollection<G3LSCalibration.FloorMarker_Int>();

		private bool _cam1Selected;

		private bool _cam2Selected;

		private bool _cam3Selected;

		private bool _cam4Selected;

		private bool _plot_detected_peaks = true;

		private bool _show_plot_points;

		private bool _reviewed_all_cameras;

		private bool _looping;

		private string _loopPeriod;

		/// <summary>
		/// Bounds of the window passed to FindAllPeaks; they are parsed again on every analysis.
		/// </summary>
		private string _peakScanStart = "120";

		private string _peakScanEnd = "1000";

		private string _hubSerialNum = "";

		private string _cam1SerialNum = "";

		private string _cam2SerialNum = "";

		private string _cam3SerialNum = "";

		private string _cam4SerialNum = "";

		private bool gotSimDimensions;

		private string _saveProgress = "Save Calibration";

		private bool _localSaveSuccess;

		private bool _localSaveSuccessEditingPreCal;

		private bool _localSaveSuccessEditingManufInfo;

		private bool _hubSaveSuccess;

		private bool _awsSaveSuccess;

		private DelegateCommand _get_line_data_cmd;

		private DelegateCommand _save_cal;

		private DelegateCommand _populate_defaults;

		/// <summary>
		/// Seconds left in the post-reboot countdown; dispatcherTimer_Tick decrements it once per
		/// tick and restores it to 40 when the countdown ends.
		/// </summary>
		private int _rebootCount = 40;

		private bool _editHubPreCal;

		private bool _editHubManufacturingInfo;

		public bool HubConnected
		{
			get
			{
				return _hubConnected;
			}
			set
			{
				SetProperty<bool>(ref _hubConnected, value, "HubConnected");
			}
		}

		public bool AdvancedCalibrationMode
		{
			get
			{
				return _advanced_cal_mode;
			}
			set
			{
				SetProperty<bool>(ref _advanced_cal_mode, value, "AdvancedCalibrationMode");
				// Advanced mode forces both gates open. Leaving it recomputes them from the six
				// dimension strings and the review mask, so the gates close again if inputs are
				// still incomplete.
				if (_advanced_cal_mode)
				{
					GotSimDimensions = true;
					ReviewedAllCameras = true;
				}
				else
				{
					// A dimension counts as entered when its string differs from "0". Empty or
					// non-numeric text passes this check, and int.Parse throws later when the
					// value is used.
					GotSimDimensions = _simulator_height != "0" && _simulator_width != "0" && _image_height != "0" && _image_width != "0" && _p1p2_distance != "0" && _p2p3_distance != "0";
					ReviewedAllCameras = _reviewCount == 255;
				}
			}
		}

		public string SimulatorHeight
		{
			get
			{
				return _simulator_height;
			}
			set
			{
				SetProperty<string>(ref _simulator_height, value, "SimulatorHeight");
				if (_advanced_cal_mode)
				{
					GotSimDimensions = true;
				}
				else
				{
					GotSimDimensions = _simulator_height != "0" && _simulator_width != "0" && _image_height != "0" && _image_width != "0" && _p1p2_distance != "0" && _p2p3_distance != "0";
				}
				// Height and width are inputs to UpdateMarkerValues, so they refresh the markers
				// once the gate is open. Assigning GotSimDimensions true above has already run it
				// once, so this is a second run with the same inputs.
				if (GotSimDimensions)
				{
					UpdateMarkerValues();
				}
			}
		}

		public string SimulatorWidth
		{
			get
			{
				return _simulator_width;
			}
			set
			{
				SetProperty<string>(ref _simulator_width, value, "SimulatorWidth");
				if (_advanced_cal_mode)
				{
					GotSimDimensions = true;
				}
				else
				{
					GotSimDimensions = _simulator_height != "0" && _simulator_width != "0" && _image_height != "0" && _image_width != "0" && _p1p2_distance != "0" && _p2p3_distance != "0";
				}
				if (GotSimDimensions)
				{
					UpdateMarkerValues();
				}
			}
		}

		/// <summary>
		/// Image size and the two distances only toggle the gate; they are not inputs to
		/// UpdateMarkerValues and are read again only when saving.
		/// </summary>
		public string ImageHeight
		{
			get
			{
				return _image_height;
			}
			set
			{
				SetProperty<string>(ref _image_height, value, "ImageHeight");
				if (_advanced_cal_mode)
				{
					GotSimDimensions = true;
				}
				else
				{
					GotSimDimensions = _simulator_height != "0" && _simulator_width != "0" && _image_height != "0" && _image_width != "0" && _p1p2_distance != "0" && _p2p3_distance != "0";
				}
			}
		}

		public string ImageWidth
		{
			get
			{
				return _image_width;
			}
			set
			{
				SetProperty<string>(ref _image_width, value, "ImageWidth");
				if (_advanced_cal_mode)
				{
					GotSimDimensions = true;
				}
				else
				{
					GotSimDimensions = _simulator_height != "0" && _simulator_width != "0" && _image_height != "0" && _image_width != "0" && _p1p2_distance != "0" && _p2p3_distance != "0";
				}
			}
		}

		public string P1P2Distance
		{
			get
			{
				return _p1p2_distance;
			}
			set
			{
				SetProperty<string>(ref _p1p2_distance, value, "P1P2Distance");
				if (_advanced_cal_mode)
				{
					GotSimDimensions = true;
				}
				else
				{
					GotSimDimensions = _simulator_height != "0" && _simulator_width != "0" && _image_height != "0" && _image_width != "0" && _p1p2_distance != "0" && _p2p3_distance != "0";
				}
			}
		}

		public string P2P3Distance
		{
			get
			{
				return _p2p3_distance;
			}
			set
			{
				SetProperty<string>(ref _p2p3_distance, value, "P2P3Distance");
				if (_advanced_cal_mode)
				{
					GotSimDimensions = true;
				}
				else
				{
					GotSimDimensions = _simulator_height != "0" && _simulator_width != "0" && _image_height != "0" && _image_width != "0" && _p1p2_distance != "0" && _p2p3_distance != "0";
				}
			}
		}

		public string VLO
		{
			get
			{
				return _vlo;
			}
			set
			{
				SetProperty<string>(ref _vlo, value, "VLO");
				// VLO and HLO are parsed on every change and passed to the marker calculation even
				// when the dimension gate is closed; a non-numeric entry makes int.Parse throw out
				// of this setter.
				UpdateMarkerValues();
			}
		}

		public string HLO
		{
			get
			{
				return _hlo;
			}
			set
			{
				SetProperty<string>(ref _hlo, value, "HLO");
				UpdateMarkerValues();
			}
		}

		/// <summary>
		/// Bound to the marker grid and passed to CalculateValuesWithRecess; InitializeMarkersLists
		/// refills this same instance instead of replacing it.
		/// </summary>
		public ObservableCollection<G3LSCalibration.WallMarker_Int> UIWallMarkersList
		{
			get
			{
				return _wall_markers_list;
			}
			set
			{
				SetProperty<ObservableCollection<G3LSCalibration.WallMarker_Int>>(ref _wall_markers_list, value, "UIWallMarkersList");
			}
		}

		public ObservableCollection<G3LSCalibration.FloorMarker_Int> UIFloorMarkersList
		{
			get
			{
				return _floor_markers_list;
			}
			set
			{
				SetProperty<ObservableCollection<G3LSCalibration.FloorMarker_Int>>(ref _floor_markers_list, value, "UIFloorMarkersList");
			}
		}

		/// <summary>
		/// Expected number of peaks per camera. SaveFullCalibrationAsync compares each camera's
		/// peak count with it and writes it as NumCameraCurvePoints.
		/// </summary>
		private int NumberOfAllMarkers => NumberOfWallMarkers + NumberOfFloorMarkers;

		/// <summary>
		/// Single plot shared by all eight series; InitializePlotModel fills it and RefreshPlot
		/// decides which series are visible.
		/// </summary>
		public PlotModel _calPlotModel { get; private set; }

		public PlotController _calPlotController { get; private set; }

		public bool Cam1Selected
		{
			get
			{
				return _cam1Selected;
			}
			set
			{
				SetProperty<bool>(ref _cam1Selected, value, "Cam1Selected");
				// Selecting camera 1 sets bit 0x1 of the review mask, and deselecting leaves the
				// bit set. The plot is redrawn without reloading points because only visibility
				// changed.
				if (_cam1Selected)
				{
					_reviewCount |= 1;
					ReviewedAllCameras = _reviewCount == 255;
				}
				RefreshPlot(UpdateData: false);
			}
		}

		public bool Cam2Selected
		{
			get
			{
				return _cam2Selected;
			}
			set
			{
				SetProperty<bool>(ref _cam2Selected, value, "Cam2Selected");
				if (_cam2Selected)
				{
					_reviewCount |= 2;
					ReviewedAllCameras = _reviewCount == 255;
				}
				RefreshPlot(UpdateData: false);
			}
		}

		public bool Cam3Selected
		{
			get
			{
				return _cam3Selected;
			}
			set
			{
				SetProperty<bool>(ref _cam3Selected, value, "Cam3Selected");
				if (_cam3Selected)
				{
					_reviewCount |= 4;
					ReviewedAllCameras = _reviewCount == 255;
				}
				RefreshPlot(UpdateData: false);
			}
		}

		public bool Cam4Selected
		{
			get
			{
				return _cam4Selected;
			}
			set
			{
				SetProperty<bool>(ref _cam4Selected, value, "Cam4Selected");
				if (_cam4Selected)
				{
					_reviewCount |= 8;
					ReviewedAllCameras = _reviewCount == 255;
				}
				RefreshPlot(UpdateData: false);
			}
		}

		/// <summary>
		/// Raw signal for each camera, refilled by ProcessRawData; PerformPeakAnalysis reads its Y
		/// values by pixel index.
		/// </summary>
		public LineSeries Cam1Line { get; private set; }

		public LineSeries Cam2Line { get; private set; }

		public LineSeries Cam3Line { get; private set; }

		public LineSeries Cam4Line { get; private set; }

		/// <summary>
		/// Peak overlay for each camera, rebuilt by PerformPeakAnalysis with one point per pixel up
		/// to the last peak.
		/// </summary>
		public LineSeries Cam1Peaks { get; private set; }

		public LineSeries Cam2Peaks { get; private set; }

		public LineSeries Cam3Peaks { get; private set; }

		public LineSeries Cam4Peaks { get; private set; }

		public bool PlotDetectedPeaks
		{
			get
			{
				return _plot_detected_peaks;
			}
			set
			{
				SetProperty<bool>(ref _plot_detected_peaks, value, "PlotDetectedPeaks");
				// Only toggles the visibility of the peak overlays through RefreshPlot; the
				// detected peaks themselves are kept.
				RefreshPlot(UpdateData: false);
			}
		}

		public bool ShowPlotPoints
		{
			get
			{
				return _show_plot_points;
			}
			set
			{
				SetProperty<bool>(ref _show_plot_points, value, "ShowPlotPoints");
				// The foreach casts every series to LineSeries, which holds because
				// InitializePlotModel adds only LineSeries; adding a series of another type would
				// make this cast throw. Markers are switched on all eight series, hidden ones
				// included.
				foreach (LineSeries item in _calPlotModel.Series)
				{
					item.MarkerType = ((!_show_plot_points) ? MarkerType.None : MarkerType.Square);
					item.MarkerSize = 2.0;
				}
				RefreshPlot(UpdateData: false);
			}
		}

		public bool ReviewedAllCameras
		{
			get
			{
				return _reviewed_all_cameras;
			}
			set
			{
				SetProperty<bool>(ref _reviewed_all_cameras, value, "ReviewedAllCameras");
			}
		}

		public bool Looping
		{
			get
			{
				return _looping;
			}
			set
			{
				SetProperty<bool>(ref _looping, value, "Looping");
				// Publishes the new state together with this module's identifier; the raw-data
				// handler in the constructor processes frames only while Looping is true.
				_eventAggregator.GetEvent<ModuleLoopingRequestEvent>().Publish(new Tuple<G3lsHubGrpcClientService.ModuleRequestToLoop, bool>(G3lsHubGrpcClientService.ModuleRequestToLoop.MODULE_FULL_CALIBRATION, value));
			}
		}

		public string LoopPeriod
		{
			get
			{
				return _loopPeriod;
			}
			set
			{
				SetProperty<string>(ref _loopPeriod, value, "LoopPeriod");
				// Uses the service's default poll rate when disconnected, so the constructor's
				// initial "500" works before any connection exists.
				int pollRateMs = ((!_grpcService.Connected) ? G3lsHubGrpcClientService.DEFAULT_RAW_DATA_POLL_RATE : _grpcService.RawDataPollRate);
				int periodMs = int.Parse(_loopPeriod);
				// Periods shorter than one poll interval are raised to that interval. The
				// recursive assignment computes LOOP_COUNT as 1, and the outer call then sets the
				// same value. Non-numeric text makes int.Parse throw.
				if (periodMs < pollRateMs)
				{
					periodMs = pollRateMs;
					LoopPeriod = $"{periodMs}";
				}
				// Integer division: at an example 100 ms poll rate, 500 ms gives 5 and 250 ms
				// gives 2. The handler then processes one event out of every LOOP_COUNT + 1.
				LOOP_COUNT = periodMs / pollRateMs;
			}
		}

		public bool GotSimDimensions
		{
			get
			{
				return gotSimDimensions;
			}
			set
			{
				SetProperty<bool>(ref gotSimDimensions, value, "GotSimDimensions");
				// Assigning true always recomputes the markers, even when the value did not
				// change, because the check reads the field rather than the result of SetProperty.
				if (gotSimDimensions)
				{
					UpdateMarkerValues();
				}
			}
		}

		public string PeakScanStart
		{
			get
			{
				return _peakScanStart;
			}
			set
			{
				SetProperty<string>(ref _peakScanStart, value, "PeakScanStart");
				UpdateMarkerValues();
			}
		}

		public string PeakScanEnd
		{
			get
			{
				return _peakScanEnd;
			}
			set
			{
				SetProperty<string>(ref _peakScanEnd, value, "PeakScanEnd");
				UpdateMarkerValues();
			}
		}

		public bool LocalSaveSuccess
		{
			get
			{
				return _localSaveSuccess;
			}
			set
			{
				SetProperty<bool>(ref _localSaveSuccess, value, "LocalSaveSuccess");
			}
		}

		private bool LocalSaveSuccessEditingPreCal
		{
			get
			{
				return _localSaveSuccessEditingPreCal;
			}
			set
			{
				SetProperty<bool>(ref _localSaveSuccessEditingPreCal, value, "LocalSaveSuccessEditingPreCal");
			}
		}

		private bool LocalSaveSuccessEditingManufInfo
		{
			get
			{
				return _localSaveSuccessEditingManufInfo;
			}
			set
			{
				SetProperty<bool>(ref _localSaveSuccessEditingManufInfo, value, "LocalSaveSuccessEditingManufInfo");
			}
		}

		public bool HubSaveSuccess
		{
			get
			{
				return _hubSaveSuccess;
			}
			set
			{
				SetProperty<bool>(ref _hubSaveSuccess, value, "HubSaveSuccess");
			}
		}

		public bool AwsSaveSuccess
		{
			get
			{
				return _awsSaveSuccess;
			}
			set
			{
				SetProperty<bool>(ref _awsSaveSuccess, value, "AwsSaveSuccess");
			}
		}

		public DelegateCommand GetLineDataCmd
		{
			get
			{
				// Commands are created on the first read of the property and reused afterwards;
				// none of them supplies a CanExecute check.
				return _get_line_data_cmd ??= new DelegateCommand(GetLineData);
			}
		}

		public DelegateCommand SaveCalCmd
		{
			get
			{
				return _save_cal ??= new DelegateCommand(SaveFullCalibration);
			}
		}

		public DelegateCommand PopulateDefaultsCmd
		{
			get
			{
				return _populate_defaults ??= new DelegateCommand(PopulateDefaults);
			}
		}

		public string HubSerialNum
		{
			get
			{
				return _hubSerialNum;
			}
			set
			{
				SetProperty<string>(ref _hubSerialNum, value, "HubSerialNum");
				// GotAllSerialNumbers and ReadyToStart are computed from the serials, so every
				// serial setter raises change notifications for both.
				RaisePropertyChanged("GotAllSerialNumbers");
				RaisePropertyChanged("ReadyToStart");
			}
		}

		public string Cam1SerialNum
		{
			get
			{
				return _cam1SerialNum;
			}
			set
			{
				SetProperty<string>(ref _cam1SerialNum, value, "Cam1SerialNum");
				RaisePropertyChanged("GotAllSerialNumbers");
				RaisePropertyChanged("ReadyToStart");
			}
		}

		public string Cam2SerialNum
		{
			get
			{
				return _cam2SerialNum;
			}
			set
			{
				SetProperty<string>(ref _cam2SerialNum, value, "Cam2SerialNum");
				RaisePropertyChanged("GotAllSerialNumbers");
				RaisePropertyChanged("ReadyToStart");
			}
		}

		public string Cam3SerialNum
		{
			get
			{
				return _cam3SerialNum;
			}
			set
			{
				SetProperty<string>(ref _cam3SerialNum, value, "Cam3SerialNum");
				RaisePropertyChanged("GotAllSerialNumbers");
				RaisePropertyChanged("ReadyToStart");
			}
		}

		public string Cam4SerialNum
		{
			get
			{
				return _cam4SerialNum;
			}
			set
			{
				SetProperty<string>(ref _cam4SerialNum, value, "Cam4SerialNum");
				RaisePropertyChanged("GotAllSerialNumbers");
				RaisePropertyChanged("ReadyToStart");
			}
		}

		public bool EditHubPreCal
		{
			get
			{
				return _editHubPreCal;
			}
			set
			{
				SetProperty<bool>(ref _editHubPreCal, value, "EditHubPreCal");
			}
		}

		public bool EditHubManufacturingInfo
		{
			get
			{
				return _editHubManufacturingInfo;
			}
			set
			{
				SetProperty<bool>(ref _editHubManufacturingInfo, value, "EditHubManufacturingInfo");
				// ReadyToStart depends on this flag, so its binding is refreshed here as well.
				RaisePropertyChanged("ReadyToStart");
			}
		}

		/// <summary>
		/// True only when the hub serial and all four camera serials match one of the formats in
		/// ValidateSerialNumber; the "Not Found" placeholder never matches.
		/// </summary>
		private bool GotAllSerialNumbers
		{
			get
			{
				if (ValidateSerialNumber(HubSerialNum) && ValidateSerialNumber(Cam1SerialNum) && ValidateSerialNumber(Cam2SerialNum) && ValidateSerialNumber(Cam3SerialNum))
				{
					return ValidateSerialNumber(Cam4SerialNum);
				}
				return false;
			}
		}

		/// <summary>
		/// Blocks starting only while manufacturing info is being edited; otherwise the serials do
		/// not matter and the result is always true.
		/// </summary>
		public bool ReadyToStart
		{
			get
			{
				if (EditHubManufacturingInfo)
				{
					return GotAllSerialNumbers;
				}
				return true;
			}
		}

		public string SaveProgress
		{
			get
			{
				return _saveProgress;
			}
			set
			{
				SetProperty<string>(ref _saveProgress, value, "SaveProgress");
			}
		}

		public int RebootCount
		{
			get
			{
				return _rebootCount;
			}
			set
			{
				SetProperty<int>(ref _rebootCount, value, "RebootCount");
			}
		}

		/// <summary>
		/// Wires the event subscriptions first, then builds state in the order the setters need:
		/// marker lists and G3lsCal before UpdateMarkerValues, and the gRPC service before
		/// LoopPeriod, whose setter reads it.
		/// </summary>
		public FullCalibrationPageViewModel(IEventAggregator ea, IG3lsHubGrpcClients grpcService, AwsService awsService)
		{
			_pleaseWait = new BackgroundWorker();
			_eventAggregator = ea;
			_grpcService = grpcService;
			_awsService = awsService;
			_eventAggregator.GetEvent<TestCompletedEvent>().Subscribe(delegate
			{
			});
			// Every connection change updates the flag, and a reconnect reloads the serials; the
			// reboot countdown watches HubConnected to detect that the hub is back.
			_eventAggregator.GetEvent<GrpcConnectionChangedEvent>().Subscribe(delegate(bool connected)
			{
				HubConnected = connected;
				if (HubConnected)
				{
					RetrieveHubManufacturingInfo();
				}
			});
			_eventAggregator.GetEvent<G3lsRawDataEvent>().Subscribe(delegate(G3lsRawData g3lsRawData)
			{
				// Post-increment: with LOOP_COUNT 5 the counter runs 0 to 5 and only the sixth
				// event passes, after which it restarts at 0. Frames are counted even while not
				// looping.
				if (_rawDataLoopCount++ >= LOOP_COUNT)
				{
					_rawDataLoopCount = 0;
					if (Looping && g3lsRawData != null)
					{
						// ProcessRawData marshals its own plot updates to the dispatcher. Peak
						// analysis changes the plot series directly, so it is invoked on the
						// dispatcher as well.
						try
						{
							ProcessRawData(g3lsRawData);
							Application.Current.Dispatcher.Invoke(PerformPeakAnalysis);
						}
						catch
						{
							// A failure in either step stops looping, and the Looping setter
							// publishes that stop.
							if (Looping)
							{
								Looping = false;
							}
						}
					}
				}
			});
			_eventAggregator.GetEvent<UpdateManufacturingInfoEvent>().Subscribe(delegate
			{
				RetrieveHubManufacturingInfo();
			});
			// When the hub is already connected, the serials are shown without waiting for a
			// connection-change event.
			if (_grpcService.Connected)
			{
				RetrieveHubManufacturingInfo();
			}
			HubConnected = grpcService.Connected;
			InitializeMarkersLists();
			G3lsCal = new G3LSCalibration();
			_calPlotModel = new PlotModel();
			InitializePlotModel();
			// Runs with every dimension still at "0", filling G3lsCal and the marker counts from
			// the default markers before anything is entered.
			UpdateMarkerValues();
			// Sets the initial 500 ms loop period and, through the setter, LOOP_COUNT.
			LoopPeriod = "500";
			// One-second ticks drive the reboot countdown; only RebootHub starts the timer.
			_rebootTimer = new DispatcherTimer(DispatcherPriority.Render);
			_rebootTimer.Tick += dispatcherTimer_Tick;
			_rebootTimer.Interval = new TimeSpan(0, 0, 1);
			_pleaseWait.DoWork += PleaseWait_DoWork;
			global::Torbenia.LineScan.LineView.Core.Log.Record(global::Torbenia.LineScan.LineView.Core.Log.LineViewLogLevel.Debug, global::Torbenia.LineScan.LineView.Core.Log.LineViewLogCategory.Hardware, "Full CalibrationPage Module constructed");
		}

		public void UpdateMarkerValues()
		{
			// Parses width, height, HLO and VLO on each call, so any non-numeric value throws
			// FormatException to the caller. The derived values come back through ref into G3lsCal
			// and the two marker counts.
			G3LSCalibration.CalculateValuesWithRecess(int.Parse(SimulatorWidth), int.Parse(SimulatorHeight), 0, int.Parse(HLO), int.Parse(VLO), UIWallMarkersList, UIFloorMarkersList, ref G3lsCal, ref NumberOfWallMarkers, ref NumberOfFloorMarkers);
		}

		private void InitializeMarkersLists()
		{
			// Clears and refills the bound collections in place, so views keep their binding.
			UIWallMarkersList.Clear();
			// Wall defaults step down by 2400 from 9600 to 2400, and floor defaults step up by
			// 1800 to 7200; the 5th and 6th floor entries start at 0.
			G3LSCalibration.WallMarker_Int wallMarker = new G3LSCalibration.WallMarker_Int("Highest Marker", 9600);
			UIWallMarkersList.Add(wallMarker);
			wallMarker = new G3LSCalibration.WallMarker_Int("Wall Marker #2", 7200);
			UIWallMarkersList.Add(wallMarker);
			wallMarker = new G3LSCalibration.WallMarker_Int("Wall Marker #3", 4800);
			UIWallMarkersList.Add(wallMarker);
			wallMarker = new G3LSCalibration.WallMarker_Int("Lowest Marker", 2400);
			UIWallMarkersList.Add(wallMarker);
			UIFloorMarkersList.Clear();
			G3LSCalibration.FloorMarker_Int floorMarker = new G3LSCalibration.FloorMarker_Int("1st left/right markers from center", 1800);
			UIFloorMarkersList.Add(floorMarker);
			floorMarker = new G3LSCalibration.FloorMarker_Int("2nd left/right markers from center", 3600);
			UIFloorMarkersList.Add(floorMarker);
			floorMarker = new G3LSCalibration.FloorMarker_Int("3rd left/right markers from center", 5400);
			UIFloorMarkersList.Add(floorMarker);
			floorMarker = new G3LSCalibration.FloorMarker_Int("4th left/right markers from center", 7200);
			UIFloorMarkersList.Add(floorMarker);
			floorMarker = new G3LSCalibration.FloorMarker_Int("5th left/right markers from center", 0);
			UIFloorMarkersList.Add(floorMarker);
			floorMarker = new G3LSCalibration.FloorMarker_Int("6th left/right markers from center", 0);
			UIFloorMarkersList.Add(floorMarker);
		}

		private void GetLineData()
		{
			// GetRawData returns null when disconnected or on a gRPC error. ProcessRawData then
			// leaves the plot untouched, but peak analysis still runs over the previous LineData.
			G3lsRawData rawData = GetRawData();
			ProcessRawData(rawData);
			PerformPeakAnalysis();
		}

		private void ProcessRawData(G3lsRawData newRawData)
		{
			// A null frame changes nothing; the previous lines and LineData stay.
			if (newRawData == null)
			{
				return;
			}
			// Plot series are changed only on the dispatcher thread, because this method is also
			// called from the raw-data event handler.
			Application.Current.Dispatcher.Invoke(delegate
			{
				Cam1Line.Points.Clear();
				// LineData is zeroed first, so an empty or short camera line leaves the remaining
				// pixels at 0 instead of old samples.
				Array.Clear(G3lsCal.Cam1.LineData, 0, G3lsCal.Cam1.LineData.Length);
				if (newRawData.C1Line.Length != 0)
				{
					int pixel = 0;
					foreach (byte sample in newRawData.C1Line)
					{
						Cam1Line.Points.Add(new DataPoint(pixel, sample));
						G3lsCal.Cam1.LineData[pixel] = sample;
						pixel++;
						// Copies at most PlotRange samples, which matches the pixel axis maximum
						// set in InitializePlotModel.
						if (pixel == G3LSCalibration.PlotRange)
						{
							break;
						}
					}
				}
			});
			Application.Current.Dispatcher.Invoke(delegate
			{
				Cam2Line.Points.Clear();
				Array.Clear(G3lsCal.Cam2.LineData, 0, G3lsCal.Cam2.LineData.Length);
				if (newRawData.C2Line.Length != 0)
				{
					int pixel = 0;
					foreach (byte sample in newRawData.C2Line)
					{
						Cam2Line.Points.Add(new DataPoint(pixel, sample));
						G3lsCal.Cam2.LineData[pixel] = sample;
						pixel++;
						if (pixel == G3LSCalibration.PlotRange)
						{
							break;
						}
					}
				}
			});
			Application.Current.Dispatcher.Invoke(delegate
			{
				Cam3Line.Points.Clear();
				Array.Clear(G3lsCal.Cam3.LineData, 0, G3lsCal.Cam3.LineData.Length);
				if (newRawData.C3Line.Length != 0)
				{
					int pixel = 0;
					foreach (byte sample in newRawData.C3Line)
					{
						Cam3Line.Points.Add(new DataPoint(pixel, sample));
						G3lsCal.Cam3.LineData[pixel] = sample;
						pixel++;
						if (pixel == G3LSCalibration.PlotRange)
						{
							break;
						}
					}
				}
			});
			Application.Current.Dispatcher.Invoke(delegate
			{
				Cam4Line.Points.Clear();
				Array.Clear(G3lsCal.Cam4.LineData, 0, G3lsCal.Cam4.LineData.Length);
				if (newRawData.C4Line.Length != 0)
				{
					int pixel = 0;
					foreach (byte sample in newRawData.C4Line)
					{
						Cam4Line.Points.Add(new DataPoint(pixel, sample));
						G3lsCal.Cam4.LineData[pixel] = sample;
						pixel++;
						if (pixel == G3LSCalibration.PlotRange)
						{
							break;
						}
					}
				}
			});
			// Reloads the point data into the plot after all four series are rebuilt.
			RefreshPlot();
		}

		/// <summary>
		/// Analyses only the first selected camera, checked in order 1 to 4. It sets that camera's
		/// upper review bit, replaces its peak list with FindAllPeaks over the scan window, and
		/// copies the peak pixels into its CalPoints in order.
		/// </summary>
		private void PerformPeakAnalysis()
		{
			// Shared cursor into the peak list. The walk needs the peaks ordered by ascending
			// pixel, because it only advances when the current pixel equals the next peak's pixel.
			int peakIndex = 0;
			if (Cam1Selected)
			{
				_reviewCount |= 0x10;
				G3lsCal.Cam1.Peaks.Clear();
				G3lsCal.Cam1.Peaks = G3LSCalibration.FindAllPeaks(int.Parse(PeakScanStart), int.Parse(PeakScanEnd), G3lsCal.Cam1.LineData);
				Cam1Peaks.Points.Clear();
				if (G3lsCal.Cam1.Peaks.Count > 0)
				{
					// Example: peaks at 157 and 230 put pixels 0 to 156 at Y 1000 and pixel 157 at
					// the line's signal, with CalPoints[0].Pixel = 157. Pixels 158 to 229 then go
					// to 1000, pixel 230 sets CalPoints[1].Pixel = 230, and the walk stops. Peaks
					// beyond CalPoints.Count are plotted but not stored; with fewer peaks, the
					// remaining CalPoints keep their earlier pixels.
					for (int i = 0; i < G3lsCal.Cam1.LineData.Length; i++)
					{
						if (i == G3lsCal.Cam1.Peaks[peakIndex].Pixel)
						{
							Cam1Peaks.Points.Add(new DataPoint(i, Cam1Line.Points[i].Y));
							if (peakIndex < G3lsCal.Cam1.CalPoints.Count)
							{
								G3lsCal.Cam1.CalPoints[peakIndex].Pixel = i;
							}
							peakIndex++;
							if (peakIndex == G3lsCal.Cam1.Peaks.Count)
							{
								break;
							}
						}
						else
						{
							// 1000 lies above the signal axis maximum of 300, so between peaks the
							// dotted overlay sits outside the visible range.
							Cam1Peaks.Points.Add(new DataPoint(i, 1000.0));
						}
					}
				}
			}
			else if (Cam2Selected)
			{
				_reviewCount |= 0x20;
				G3lsCal.Cam2.Peaks.Clear();
				G3lsCal.Cam2.Peaks = G3LSCalibration.FindAllPeaks(int.Parse(PeakScanStart), int.Parse(PeakScanEnd), G3lsCal.Cam2.LineData);
				Cam2Peaks.Points.Clear();
				if (G3lsCal.Cam2.Peaks.Count > 0)
				{
					for (int j = 0; j < G3lsCal.Cam2.LineData.Length; j++)
					{
						if (j == G3lsCal.Cam2.Peaks[peakIndex].Pixel)
						{
							Cam2Peaks.Points.Add(new DataPoint(j, Cam2Line.Points[j].Y));
							if (peakIndex < G3lsCal.Cam2.CalPoints.Count)
							{
								G3lsCal.Cam2.CalPoints[peakIndex].Pixel = j;
							}
							peakIndex++;
							if (peakIndex == G3lsCal.Cam2.Peaks.Count)
							{
								break;
							}
						}
						else
						{
							Cam2Peaks.Points.Add(new DataPoint(j, 1000.0));
						}
					}
				}
			}
			else if (Cam3Selected)
			{
				_reviewCount |= 0x40;
				G3lsCal.Cam3.Peaks.Clear();
				G3lsCal.Cam3.Peaks = G3LSCalibration.FindAllPeaks(int.Parse(PeakScanStart), int.Parse(PeakScanEnd), G3lsCal.Cam3.LineData);
				Cam3Peaks.Points.Clear();
				if (G3lsCal.Cam3.Peaks.Count > 0)
				{
					for (int k = 0; k < G3lsCal.Cam3.LineData.Length; k++)
					{
						if (k == G3lsCal.Cam3.Peaks[peakIndex].Pixel)
						{
							Cam3Peaks.Points.Add(new DataPoint(k, Cam3Line.Points[k].Y));
							if (peakIndex < G3lsCal.Cam3.CalPoints.Count)
							{
								G3lsCal.Cam3.CalPoints[peakIndex].Pixel = k;
							}
							peakIndex++;
							if (peakIndex == G3lsCal.Cam3.Peaks.Count)
							{
								break;
							}
						}
						else
						{
							Cam3Peaks.Points.Add(new DataPoint(k, 1000.0));
						}
					}
				}
			}
			else if (Cam4Selected)
			{
				_reviewCount |= 0x80;
				G3lsCal.Cam4.Peaks.Clear();
				G3lsCal.Cam4.Peaks = G3LSCalibration.FindAllPeaks(int.Parse(PeakScanStart), int.Parse(PeakScanEnd), G3lsCal.Cam4.LineData);
				Cam4Peaks.Points.Clear();
				if (G3lsCal.Cam4.Peaks.Count > 0)
				{
					for (int l = 0; l < G3lsCal.Cam4.LineData.Length; l++)
					{
						if (l == G3lsCal.Cam4.Peaks[peakIndex].Pixel)
						{
							Cam4Peaks.Points.Add(new DataPoint(l, Cam4Line.Points[l].Y));
							if (peakIndex < G3lsCal.Cam4.CalPoints.Count)
							{
								G3lsCal.Cam4.CalPoints[peakIndex].Pixel = l;
							}
							peakIndex++;
							if (peakIndex == G3lsCal.Cam4.Peaks.Count)
							{
								break;
							}
						}
						else
						{
							Cam4Peaks.Points.Add(new DataPoint(l, 1000.0));
						}
					}
				}
			}
			// Recomputed here because this call may have set the last of the eight bits.
			ReviewedAllCameras = _reviewCount == 255;
			RefreshPlot();
		}

		/// <summary>
		/// Returns null both when disconnected and when the gRPC call throws; the error is logged,
		/// not rethrown.
		/// </summary>
		private G3lsRawData GetRawData()
		{
			G3lsRawData result = null;
			try
			{
				if (_grpcService.Connected)
				{
					result = _grpcService.HubInterface.GetG3lsRawData(new Empty());
				}
			}
			catch (Exception ex)
			{
				global::Torbenia.LineScan.LineView.Core.Log.Record(global::Torbenia.LineScan.LineView.Core.Log.LineViewLogLevel.Error, global::Torbenia.LineScan.LineView.Core.Log.LineViewLogCategory.General, "GetRawData() -> GRPC Error: " + ex.Message);
				return result;
			}
			return result;
		}

		/// <summary>
		/// async void wrapper so the parameterless DelegateCommand can start the save; an exception
		/// escaping the awaited task is rethrown on the captured synchronization context instead of
		/// being returned.
		/// </summary>
		private async void SaveFullCalibration()
		{
			await SaveFullCalibrationAsync();
		}

		/// <summary>
		/// Validation runs first, and each failed check returns before any side effect; only the
		/// peak-count check lets the operator continue. Saving then runs three independent stages,
		/// hub, PC and S3, each with its own success flag, so one stage failing does not skip the
		/// next.
		/// </summary>
		private async Task SaveFullCalibrationAsync()
		{
			// Angles come from the marker calculation. A zero or negative value on any CalPoint
			// fails that camera, and the message sends the operator back to the dimension and
			// marker steps.
			bool cam1Ok = CheckAngleValues(1);
			bool cam2Ok = CheckAngleValues(2);
			bool cam3Ok = CheckAngleValues(3);
			bool cam4Ok = CheckAngleValues(4);
			if (!cam1Ok || !cam2Ok || !cam3Ok || !cam4Ok)
			{
				MessageBox.Show("Unexpected angle values for one or more cameras:\n" + "\tCam1 - " + (cam1Ok ? "OK" : "BAD") + "\n" + "\tCam2 - " + (cam2Ok ? "OK" : "BAD") + "\n" + "\tCam3 - " + (cam3Ok ? "OK" : "BAD") + "\n" + "\tCam4 - " + (cam4Ok ? "OK" : "BAD") + "\n" + "\nAngle values should not be zero or negative." + "\nReview dimensions entered on step #2 and marker locations entered on steps #3 and #4.", "INVALID ANGLE VALUES", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}
			// Counts detected peaks, not CalPoints, so pixel values typed in by hand need the OK
			// override here.
			cam1Ok = G3lsCal.Cam1.Peaks.Count == NumberOfAllMarkers;
			cam2Ok = G3lsCal.Cam2.Peaks.Count == NumberOfAllMarkers;
			cam3Ok = G3lsCal.Cam3.Peaks.Count == NumberOfAllMarkers;
			cam4Ok = G3lsCal.Cam4.Peaks.Count == NumberOfAllMarkers;
			if (!cam1Ok || !cam2Ok || !cam3Ok || !cam4Ok)
			{
				// Cancel is the default button, so pressing Enter aborts the save.
				if (MessageBox.Show("Unexpected number of peaks for one or more cameras:\n" + "\tCam1 - " + (cam1Ok ? "OK" : "BAD") + "\n" + "\tCam2 - " + (cam2Ok ? "OK" : "BAD") + "\n" + "\tCam3 - " + (cam3Ok ? "OK" : "BAD") + "\n" + "\tCam4 - " + (cam4Ok ? "OK" : "BAD") + "\n" + "\nPress CANCEL if you want to try automatic peak detection Step #6 again.\n" + "\nPress OK to continue if you manually entered the pixel values for all peaks and want to bypass automatic peak detection.", "MISSING PEAKS", MessageBoxButton.OKCancel, MessageBoxImage.Asterisk, MessageBoxResult.Cancel) == MessageBoxResult.Cancel)
				{
					return;
				}
			}
			// A pixel of 0 counts as unassigned; this check runs after the override, so
			// hand-entered values are still checked.
			cam1Ok = CheckPeakValues(1);
			cam2Ok = CheckPeakValues(2);
			cam3Ok = CheckPeakValues(3);
			cam4Ok = CheckPeakValues(4);
			if (!cam1Ok || !cam2Ok || !cam3Ok || !cam4Ok)
			{
				MessageBox.Show("Pixel Number value for the peaks of one or more cameras have not been assigned a valid number.\n" + "\tCam1 - " + (cam1Ok ? "OK" : "BAD") + "\n" + "\tCam2 - " + (cam2Ok ? "OK" : "BAD") + "\n" + "\tCam3 - " + (cam3Ok ? "OK" : "BAD") + "\n" + "\tCam4 - " + (cam4Ok ? "OK" : "BAD") + "\n" + "\nRun automatic peak detection again or review and manually edit the pixel number values for all cameras.", "INVALID PEAK PIXEL VALUES", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}
			// Checked again here because the save command has no CanExecute tied to ReadyToStart.
			if (EditHubManufacturingInfo && !GotAllSerialNumbers)
			{
				MessageBox.Show("Please enter hub and cameras valid serial number.", "EDITING HUB MANUFACTURING INFO", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}
			// Defaults to No, and a single confirmation covers both factory edits.
			if (EditHubPreCal || EditHubManufacturingInfo)
			{
				if (MessageBox.Show("You are about to modify the hub's factory-made pre-calibration and/or manufacturing info.\n\n" + "Are you sure you want to continue?", "OVERWRITING HUB INFO", MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No) == MessageBoxResult.No)
				{
					return;
				}
			}
			try
			{
				// Flags are reset for each attempt, so the summary reflects this run only.
				LocalSaveSuccess = false;
				HubSaveSuccess = false;
				AwsSaveSuccess = false;
				SaveProgress = "Working...";
				// File names use local time while the stored calibration date is UTC;
				// Timestamp.FromDateTime accepts only UTC DateTime values, hence the separate
				// UtcNow.
				DateTime utcNow = DateTime.UtcNow;
				DateTime localNow = utcNow.ToLocalTime();
				Timestamp calibrationDate = Timestamp.FromDateTime(DateTime.UtcNow);
				CalibrationData calibrationData = new CalibrationData();
				CameraSettings cameraSettings = new CameraSettings();
				// Only HLO and VLO come from the page; the other camera settings below are fixed
				// values written on every save.
				cameraSettings.HLO = int.Parse(HLO);
				cameraSettings.VLO = int.Parse(VLO);
				cameraSettings.C1StartPixel = 100;
				cameraSettings.C1StopPixel = 1100;
				cameraSettings.C2StartPixel = 100;
				cameraSettings.C2StopPixel = 1100;
				cameraSettings.C3StartPixel = 100;
				cameraSettings.C3StopPixel = 1100;
				cameraSettings.C4StartPixel = 100;
				cameraSettings.C4StopPixel = 1100;
				cameraSettings.TriggerThreshold = 4;
				cameraSettings.BaselineOffset = 20;
				calibrationData.CameraSettings = cameraSettings;
				Plane1Settings plane1Settings = new Plane1Settings();
				// Plane sizes and distances are parsed again here, so the strings must still be
				// valid integers; a bad value throws into the outer catch.
				plane1Settings.P1Width = int.Parse(SimulatorWidth);
				plane1Settings.P1Height = int.Parse(SimulatorHeight);
				// The plane 1 X origin is taken from camera 1's derived X.
				plane1Settings.XOrigin = G3lsCal.Cam1.X;
				calibrationData.Plane1Settings = plane1Settings;
				Plane3Settings plane3Settings = new Plane3Settings();
				plane3Settings.P3Width = int.Parse(ImageWidth);
				plane3Settings.P3Height = int.Parse(ImageHeight);
				calibrationData.Plane3Settings = plane3Settings;
				DistancesSettings distancesSettings = new DistancesSettings();
				distancesSettings.P1P2Distance = int.Parse(P1P2Distance);
				distancesSettings.P2P3Distance = int.Parse(P2P3Distance);
				calibrationData.DistancesSettings = distancesSettings;
				MaxObjectSizeSettings maxObjectSizeSettings = new MaxObjectSizeSettings();
				maxObjectSizeSettings.Baseball = 600;
				maxObjectSizeSettings.Basketball = 1200;
				maxObjectSizeSettings.Golf = 350;
				maxObjectSizeSettings.Soccer = 1200;
				maxObjectSizeSettings.Hockey = 500;
				maxObjectSizeSettings.Football = 1000;
				maxObjectSizeSettings.Other = 1000;
				calibrationData.MaxObjectSizeSettings = maxObjectSizeSettings;
				TimeoutSettings timeoutSettings = new TimeoutSettings();
				timeoutSettings.SamePlaneTimeoutMilliseconds = 200;
				timeoutSettings.FullShotTimeoutMilliseconds = 1000;
				timeoutSettings.CameraSyncInTicks = 325;
				calibrationData.TimeoutSettings = timeoutSettings;
				calibrationData.BallSpeedSettings = new BallSpeedSettings();
				PuttingSettings puttingSettings = new PuttingSettings();
				puttingSettings.RollMaxVelocity = 25.0;
				puttingSettings.RollP1MaxHeight = 500;
				puttingSettings.RollP2MaxHeight = 500;
				calibrationData.PuttingSettings = puttingSettings;
				calibrationData.G3LsPluginSettings = new G3lsPluginSettings();
				// Each camera's curve lists every CalPoint as an angle and pixel pair, in
				// CalPoints order.
				CameraCalData cameraCalData = new CameraCalData();
				foreach (G3LSCalibration.CalPoint calPoint in G3lsCal.Cam1.CalPoints)
				{
					cameraCalData.CameraCurve.Add(MakeCalCurvePointFromCalPoint(calPoint.Angle, (uint)calPoint.Pixel));
				}
				// Set from the marker count, not from how many points were added above.
				cameraCalData.NumCameraCurvePoints = (uint)NumberOfAllMarkers;
				calibrationData.Camera1CalData = cameraCalData;
				cameraCalData = new CameraCalData();
				foreach (G3LSCalibration.CalPoint calPoint in G3lsCal.Cam2.CalPoints)
				{
					cameraCalData.CameraCurve.Add(MakeCalCurvePointFromCalPoint(calPoint.Angle, (uint)calPoint.Pixel));
				}
				cameraCalData.NumCameraCurvePoints = (uint)NumberOfAllMarkers;
				calibrationData.Camera2CalData = cameraCalData;
				cameraCalData = new CameraCalData();
				foreach (G3LSCalibration.CalPoint calPoint in G3lsCal.Cam3.CalPoints)
				{
					cameraCalData.CameraCurve.Add(MakeCalCurvePointFromCalPoint(calPoint.Angle, (uint)calPoint.Pixel));
				}
				cameraCalData.NumCameraCurvePoints = (uint)NumberOfAllMarkers;
				calibrationData.Camera3CalData = cameraCalData;
				cameraCalData = new CameraCalData();
				foreach (G3LSCalibration.CalPoint calPoint in G3lsCal.Cam4.CalPoints)
				{
					cameraCalData.CameraCurve.Add(MakeCalCurvePointFromCalPoint(calPoint.Angle, (uint)calPoint.Pixel));
				}
				cameraCalData.NumCameraCurvePoints = (uint)NumberOfAllMarkers;
				calibrationData.Camera4CalData = cameraCalData;
				calibrationData.CalibrationDate = calibrationDate;
				// Machine name, hub serial and local time make a base name that names the backup
				// folder and every file in it, for example "BENCH1_1234567890_" followed by the
				// formatted time.
				string machineName = Environment.MachineName ?? "";
				string calibrationFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Contoso Systems", "G3LS", "Calibration");
				// Read from the hub before anything is saved; if this call throws, the outer catch
				// ends the whole save with nothing written.
				string hubSerialNumber = _grpcService.HubInterface.GetManufacturingInfo(new GetManufacturingInfoRequest()).ManufacturingInfo.SystemSerialNumber;
				string timeText = localNow.ToString(global::Torbenia.LineScan.LineView.Core.Constants.TEST_TIME_FORMAT_STRING);
				string fileBaseName = machineName + "_" + hubSerialNumber + "_" + timeText;
				// All backups of one save share a folder named after the base name, under
				// FullCalUploadBackup.
				string backupFolder = Path.Combine(Path.Combine(calibrationFolder, "FullCalUploadBackup"), fileBaseName);
				string binFilePath = Path.Combine(backupFolder, fileBaseName + "-SystemCalibration.bin");
				string jsonFilePath = Path.Combine(backupFolder, fileBaseName + "-SystemCalibration.json");
				string calFilePath = Path.Combine(backupFolder, fileBaseName + "-SystemCalibration.cal");
				SetSystemCalibrationRequest calibrationRequest = new SetSystemCalibrationRequest();
				calibrationRequest.CalibrationData = calibrationData;
				// Adjusts the request through ref before it is sent to the hub, written to files
				// and uploaded.
				G3LSCalibration.UpdateCalibrationDataFromDeprecatedFields(ref calibrationRequest);
				try
				{
					// Throws if the read-back differs, which skips both factory edits and leaves
					// HubSaveSuccess false.
					SendAndVerifyCalToHub(calibrationRequest);
					global::Torbenia.LineScan.LineView.Core.Log.Record(global::Torbenia.LineScan.LineView.Core.Log.LineViewLogLevel.Error, global::Torbenia.LineScan.LineView.Core.Log.LineViewLogCategory.General, string.Format("Successfully sent camera calibration!(): {0}", calibrationData));
					HubSaveSuccess = true;
					if (EditHubPreCal)
					{
						// Each factory edit must succeed for HubSaveSuccess to stay true.
						HubSaveSuccess = ModifyHubPreCalData(calibrationData, backupFolder, fileBaseName);
					}
					if (EditHubManufacturingInfo)
					{
						// The manufacturing edit runs even if the pre-cal edit failed. The call is
						// the left operand of &&, so it is never short-circuited, and the earlier
						// result is kept.
						HubSaveSuccess = ModifyHubManufacturingInfoData(backupFolder, fileBaseName) && HubSaveSuccess;
					}
				}
				catch (Exception ex)
				{
					global::Torbenia.LineScan.LineView.Core.Log.Record(global::Torbenia.LineScan.LineView.Core.Log.LineViewLogLevel.Critical, global::Torbenia.LineScan.LineView.Core.Log.LineViewLogCategory.General, "Full Calibration - Failed saving to Hub: " + ex.Message);
				}
				try
				{
					// CreateDirectory does nothing if a factory edit has already made the folder.
					Directory.CreateDirectory(backupFolder);
					using (FileStream fileStream = File.Create(binFilePath))
					{
						// The .bin file holds the whole request serialized as protobuf binary.
						calibrationRequest.WriteTo(fileStream);
					}
					// SaveCalToIniFile returns the path of the file it wrote; a copy goes into the
					// backup folder, overwriting any file with the same name.
					File.Copy(G3LSCalibration.SaveCalToIniFile(calibrationData, null), calFilePath, true);
					JsonFileHelper.WriteProtobufToJsonFile(calibrationRequest, jsonFilePath);
					_grpcService.HubInterface.BackupSystemCalibrationToPc(calibrationRequest.CalibrationData);
					// Edited pre-cal and manufacturing info were already backed up by the Modify
					// methods, so the hub's current copies are backed up only when they were not
					// edited.
					if (!EditHubPreCal)
					{
						PreCalibrationData preCalibrationData = _grpcService.HubInterface.RetrievePreCalibrationData(new RetrievePreCalibrationDataRequest()).PreCalibrationData;
						if (preCalibrationData != null)
						{
							_grpcService.HubInterface.BackupPreCalibrationToPc(preCalibrationData);
						}
					}
					if (!EditHubManufacturingInfo)
					{
						ManufacturingInfo manufacturingInfo = _grpcService.HubInterface.GetManufacturingInfo(new GetManufacturingInfoRequest()).ManufacturingInfo;
						if (manufacturingInfo != null)
						{
							_grpcService.HubInterface.BackupManufacturingInfoToPc(manufacturingInfo);
						}
					}
					// Local success also requires the PC backup of each requested factory edit to
					// have succeeded, as recorded by those methods.
					LocalSaveSuccess = true;
					if (EditHubPreCal)
					{
						LocalSaveSuccess = LocalSaveSuccess & LocalSaveSuccessEditingPreCal;
					}
					if (EditHubManufacturingInfo)
					{
						LocalSaveSuccess = LocalSaveSuccess & LocalSaveSuccessEditingManufInfo;
					}
					if (LocalSaveSuccess)
					{
						global::Torbenia.LineScan.LineView.Core.Log.Record(global::Torbenia.LineScan.LineView.Core.Log.LineViewLogLevel.Debug, global::Torbenia.LineScan.LineView.Core.Log.LineViewLogCategory.General, "Full Calibration - Saved files Locally successfully:" + fileBaseName);
					}
				}
				catch (Exception ex)
				{
					global::Torbenia.LineScan.LineView.Core.Log.Record(global::Torbenia.LineScan.LineView.Core.Log.LineViewLogLevel.Critical, global::Torbenia.LineScan.LineView.Core.Log.LineViewLogCategory.General, "Full Calibration - Failed to save to PC: " + ex.Message);
					LocalSaveSuccess = false;
				}
				try
				{
					// Uploads the .bin and .json files under a key prefix named after the base
					// name; the .cal file is not uploaded. The uploads run after the local stage
					// whatever its outcome.
					await _awsService.SendToS3(binFilePath, "mat-calibration/" + fileBaseName, Path.GetFileName(binFilePath));
					await _awsService.SendToS3(jsonFilePath, "mat-calibration/" + fileBaseName, Path.GetFileName(jsonFilePath));
					AwsSaveSuccess = true;
					global::Torbenia.LineScan.LineView.Core.Log.Record(global::Torbenia.LineScan.LineView.Core.Log.LineViewLogLevel.Debug, global::Torbenia.LineScan.LineView.Core.Log.LineViewLogCategory.Aws, "AWS S3 Full Calibration - Send Completed...");
				}
				catch (Exception ex)
				{
					global::Torbenia.LineScan.LineView.Core.Log.Record(global::Torbenia.LineScan.LineView.Core.Log.LineViewLogLevel.Critical, global::Torbenia.LineScan.LineView.Core.Log.LineViewLogCategory.Aws, "AWS S3 Full Calibration - Failed to upload to AWS: " + ex.Message);
				}
				string results = "Full Calibration process results:\n";
				results = results + "\tSave data to hub\t - " + (HubSaveSuccess ? "SUCCESS" : "FAILED") + "\n";
				results = results + "\tSave data to PC\t - " + (LocalSaveSuccess ? "SUCCESS" : "FAILED") + "\n";
				results = results + "\tSave data to AWS\t - " + (AwsSaveSuccess ? "SUCCESS" : "FAILED") + "\n\n";
				// The reboot notice is added only when the hub accepted the data and a factory
				// edit was requested, which matches the branch below.
				if (HubSaveSuccess && (EditHubPreCal || EditHubManufacturingInfo))
				{
					results += "The hub will reboot to finalize the calibration process...";
				}
				// The modal summary is shown before any follow-up, so the reboot or reload starts
				// only after the operator closes it.
				MessageBox.Show(results, "FULL CALIBRATION", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				// Factory data edits take effect only after a reboot. Otherwise the client reloads
				// the calibration and shows a short progress message. A failed hub save does neither.
				if (!HubSaveSuccess)
				{
					SaveProgress = "Save Calibration";
				}
				else if (EditHubPreCal || EditHubManufacturingInfo)
				{
					// RebootHub blocks while it talks to the hub over SSH, then hands off to the
					// countdown timer.
					RebootHub();
				}
				else
				{
					_grpcService.UpdateCalibrationData();
					// Starts the progress messages on a background thread. RunWorkerAsync throws
					// InvalidOperationException if the previous run is still busy, which lands in
					// the outer catch.
					_pleaseWait.RunWorkerAsync();
				}
			}
			catch (Exception ex)
			{
				// Reached for failures outside the three stage catches, such as parse errors or
				// the serial-number lookup.
				string message = "Full Calibration - SaveCalToFile() failed: " + ex.Message;
				MessageBox.Show(message, "ERROR", MessageBoxButton.OK, MessageBoxImage.Hand);
				global::Torbenia.LineScan.LineView.Core.Log.Record(global::Torbenia.LineScan.LineView.Core.Log.LineViewLogLevel.Error, global::Torbenia.LineScan.LineView.Core.Log.LineViewLogCategory.General, message);
				SaveProgress = "Save Calibration";
			}
		}

		/// <summary>
		/// Writes, then reads back. Generated protobuf messages compare by value, so any field the
		/// hub changed or dropped raises an exception that carries both versions.
		/// </summary>
		private void SendAndVerifyCalToHub(SetSystemCalibrationRequest calDataToSaveRequest)
		{
			_grpcService.HubInterface.SetSystemCalibration(calDataToSaveRequest);
			CalibrationData hubCalibrationData = _grpcService.HubInterface.GetSystemCalibration(new GetSystemCalibrationRequest()).CalibrationData;
			if (!hubCalibrationData.Equals(calDataToSaveRequest.CalibrationData))
			{
				throw new Exception("Failed to save Calibration data: Attempted to save " + calDataToSaveRequest?.ToString() + ", but retrieved Cal hub data: " + hubCalibrationData?.ToString());
			}
		}

		/// <summary>
		/// Maps a CalPoint's angle and pixel onto the protobuf curve point.
		/// </summary>
		private CalCurvePoint MakeCalCurvePointFromCalPoint(double Angle, uint Pixel)
		{
			return new CalCurvePoint
			{
				FAngle = Angle,
				FPixel = Pixel
			};
		}

		/// <summary>
		/// Returns false at the first CalPoint of the camera whose Pixel is 0; an empty list or an
		/// index outside 1 to 4 returns true.
		/// </summary>
		private bool CheckPeakValues(int CameraIndex)
		{
			switch (CameraIndex)
			{
			case 1:
				foreach (G3LSCalibration.CalPoint calPoint in G3lsCal.Cam1.CalPoints)
				{
					if (calPoint.Pixel == 0)
					{
						return false;
					}
				}
				break;
			case 2:
				foreach (G3LSCalibration.CalPoint calPoint in G3lsCal.Cam2.CalPoints)
				{
					if (calPoint.Pixel == 0)
					{
						return false;
					}
				}
				break;
			case 3:
				foreach (G3LSCalibration.CalPoint calPoint in G3lsCal.Cam3.CalPoints)
				{
					if (calPoint.Pixel == 0)
					{
						return false;
					}
				}
				break;
			case 4:
				foreach (G3LSCalibration.CalPoint calPoint in G3lsCal.Cam4.CalPoints)
				{
					if (calPoint.Pixel == 0)
					{
						return false;
					}
				}
				break;
			}
			return true;
		}

		/// <summary>
		/// Returns false at the first CalPoint with a zero or negative Angle; as in
		/// CheckPeakValues, an empty list or an unknown index passes.
		/// </summary>
		private bool CheckAngleValues(int CameraIndex)
		{
			switch (CameraIndex)
			{
			case 1:
				foreach (G3LSCalibration.CalPoint calPoint in G3lsCal.Cam1.CalPoints)
				{
					if (calPoint.Angle <= 0.0)
					{
						return false;
					}
				}
				break;
			case 2:
				foreach (G3LSCalibration.CalPoint calPoint in G3lsCal.Cam2.CalPoints)
				{
					if (calPoint.Angle <= 0.0)
					{
						return false;
					}
				}
				break;
			case 3:
				foreach (G3LSCalibration.CalPoint calPoint in G3lsCal.Cam3.CalPoints)
				{
					if (calPoint.Angle <= 0.0)
					{
						return false;
					}
				}
				break;
			case 4:
				foreach (G3LSCalibration.CalPoint calPoint in G3lsCal.Cam4.CalPoints)
				{
					if (calPoint.Angle <= 0.0)
					{
						return false;
					}
				}
				break;
			}
			return true;
		}

		/// <summary>
		/// Backs up the hub's existing pre-calibration, writes the new calibration as
		/// pre-calibration, and backs that up to the PC. Returns false only when the hub write or
		/// its verification fails, or on an earlier error; a failed PC backup still returns true
		/// and is reported through LocalSaveSuccessEditingPreCal instead.
		/// </summary>
		private bool ModifyHubPreCalData(CalibrationData CalibrationData, string CalUploadBackupFolder, string FileBaseName)
		{
			try
			{
				Directory.CreateDirectory(CalUploadBackupFolder);
				// Existing data is saved as -Existing_PreCalibration .json and .bin before it is
				// overwritten; nothing is saved if the hub returns none.
				string existingPreCalBackupBasePath = Path.Combine(CalUploadBackupFolder, FileBaseName + "-Existing_PreCalibration");
				PreCalibrationData preCalibrationData = _grpcService.HubInterface.RetrievePreCalibrationData(new RetrievePreCalibrationDataRequest()).PreCalibrationData;
				if (preCalibrationData != null)
				{
					JsonFileHelper.WriteProtobufToJsonFile(preCalibrationData, existingPreCalBackupBasePath + ".json");
					// The .bin wraps the old calibration in a SetSystemCalibrationRequest, the
					// same message shape as the main .bin file.
					SetSystemCalibrationRequest existingRequest = new SetSystemCalibrationRequest();
					existingRequest.CalibrationData = preCalibrationData.CalibrationData;
					using (FileStream fileStream = File.Create(existingPreCalBackupBasePath + ".bin"))
					{
						existingRequest.WriteTo(fileStream);
					}
				}
				// The new pre-calibration carries only CalibrationData, the same object that was
				// sent as the system calibration.
				PreCalibrationData newPreCalibrationData = new PreCalibrationData();
				newPreCalibrationData.CalibrationData = CalibrationData;
				try
				{
					SaveAndVerifyPreCalToHub(newPreCalibrationData);
				}
				catch (Exception ex)
				{
					global::Torbenia.LineScan.LineView.Core.Log.Record(global::Torbenia.LineScan.LineView.Core.Log.LineViewLogLevel.Error, global::Torbenia.LineScan.LineView.Core.Log.LineViewLogCategory.Hardware, "Full Calibration - ModifyHubPreCalData() Failure saving to hub: " + ex.Message);
					// A failed or mismatched hub write returns false and leaves the PC-side flag
					// untouched.
					return false;
				}
				try
				{
					string path = Path.Combine(CalUploadBackupFolder, FileBaseName + "-New_PreCalibration.json");
					SavePreCalibrationDataRequest savePreCalibrationDataRequest = new SavePreCalibrationDataRequest();
					savePreCalibrationDataRequest.PreCalibrationData = newPreCalibrationData;
					JsonFileHelper.WriteProtobufToJsonFile(savePreCalibrationDataRequest, path);
					_grpcService.HubInterface.BackupPreCalibrationToPc(savePreCalibrationDataRequest.PreCalibrationData);
					LocalSaveSuccessEditingPreCal = true;
					return true;
				}
				catch (Exception ex)
				{
					global::Torbenia.LineScan.LineView.Core.Log.Record(global::Torbenia.LineScan.LineView.Core.Log.LineViewLogLevel.Error, global::Torbenia.LineScan.LineView.Core.Log.LineViewLogCategory.Hardware, "Full Calibration - ModifyHubPreCalData() Failure saving to PC: " + ex.Message);
					LocalSaveSuccessEditingPreCal = false;
					return true;
				}
			}
			catch (Exception ex)
			{
				global::Torbenia.LineScan.LineView.Core.Log.Record(global::Torbenia.LineScan.LineView.Core.Log.LineViewLogLevel.Error, global::Torbenia.LineScan.LineView.Core.Log.LineViewLogCategory.Hardware, "Full Calibration - ModifyHubPreCalData() error: " + ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Same backup, write, verify and PC-backup sequence as ModifyHubPreCalData, applied to the
		/// manufacturing info with the serials entered on the page.
		/// </summary>
		private bool ModifyHubManufacturingInfoData(string CalUploadBackupFolder, string FileBaseName)
		{
			try
			{
				Directory.CreateDirectory(CalUploadBackupFolder);
				string existingManufInfoBackupBasePath = Path.Combine(CalUploadBackupFolder, FileBaseName + "-Existing_ManufacturingInfo");
				ManufacturingInfo manufacturingInfo = _grpcService.HubInterface.GetManufacturingInfo(new GetManufacturingInfoRequest()).ManufacturingInfo;
				if (manufacturingInfo != null)
				{
					JsonFileHelper.WriteProtobufToJsonFile(manufacturingInfo, existingManufInfoBackupBasePath + ".json");
					SetManufacturingInfoRequest existingRequest = new SetManufacturingInfoRequest();
					// Clone keeps the backed-up copy separate from later changes.
					existingRequest.ManufacturingInfo = manufacturingInfo.Clone();
					using (FileStream fileStream = File.Create(existingManufInfoBackupBasePath + ".bin"))
					{
						existingRequest.WriteTo(fileStream);
					}
				}
				// Fetched again rather than reusing the backed-up object, so the edits below start
				// from the hub's current info and keep its other fields; a null result throws into
				// the outer catch and returns false.
				ManufacturingInfo newManufacturingInfo = _grpcService.HubInterface.GetManufacturingInfo(new GetManufacturingInfoRequest()).ManufacturingInfo;
				// Camera entries are rebuilt from scratch: exactly four, one per camera, all
				// sharing camera 1's manufactured timestamp.
				newManufacturingInfo.CameraBoardInfo.Clear();
				CameraBoardInfo cam1BoardInfo = new CameraBoardInfo();
				cam1BoardInfo.CameraSelection = CameraSelection.Camera1;
				cam1BoardInfo.CameraBoard = new BoardInfo();
				cam1BoardInfo.CameraBoard.SerialNumber = Cam1SerialNum;
				cam1BoardInfo.CameraBoard.ManufacturedDate = Timestamp.FromDateTime(DateTime.UtcNow);
				newManufacturingInfo.CameraBoardInfo.Add(cam1BoardInfo);
				CameraBoardInfo cam2BoardInfo = new CameraBoardInfo();
				cam2BoardInfo.CameraSelection = CameraSelection.Camera2;
				cam2BoardInfo.CameraBoard = new BoardInfo();
				cam2BoardInfo.CameraBoard.SerialNumber = Cam2SerialNum;
				cam2BoardInfo.CameraBoard.ManufacturedDate = cam1BoardInfo.CameraBoard.ManufacturedDate;
				newManufacturingInfo.CameraBoardInfo.Add(cam2BoardInfo);
				CameraBoardInfo cam3BoardInfo = new CameraBoardInfo();
				cam3BoardInfo.CameraSelection = CameraSelection.Camera3;
				cam3BoardInfo.CameraBoard = new BoardInfo();
				cam3BoardInfo.CameraBoard.SerialNumber = Cam3SerialNum;
				cam3BoardInfo.CameraBoard.ManufacturedDate = cam1BoardInfo.CameraBoard.ManufacturedDate;
				newManufacturingInfo.CameraBoardInfo.Add(cam3BoardInfo);
				CameraBoardInfo cam4BoardInfo = new CameraBoardInfo();
				cam4BoardInfo.CameraSelection = CameraSelection.Camera4;
				cam4BoardInfo.CameraBoard = new BoardInfo();
				cam4BoardInfo.CameraBoard.SerialNumber = Cam4SerialNum;
				cam4BoardInfo.CameraBoard.ManufacturedDate = cam1BoardInfo.CameraBoard.ManufacturedDate;
				newManufacturingInfo.CameraBoardInfo.Add(cam4BoardInfo);
				// The hub serial comes from HubSerialNum, which SaveFullCalibrationAsync has
				// already checked with ValidateSerialNumber.
				newManufacturingInfo.SystemSerialNumber = HubSerialNum;
				try
				{
					SetManufacturingInfoRequest setManufacturingInfoRequest = new SetManufacturingInfoRequest();
					setManufacturingInfoRequest.ManufacturingInfo = newManufacturingInfo;
					SaveAndVerifyManufacturingInfo(setManufacturingInfoRequest);
				}
				catch (Exception ex)
				{
					global::Torbenia.LineScan.LineView.Core.Log.Record(global::Torbenia.LineScan.LineView.Core.Log.LineViewLogLevel.Error, global::Torbenia.LineScan.LineView.Core.Log.LineViewLogCategory.Hardware, "Full Calibration - ModifyHubManufacturingInfoData() Failure saving to hub: " + ex.Message);
					return false;
				}
				try
				{
					string path = Path.Combine(CalUploadBackupFolder, FileBaseName + "-New_ManufacturingInfo.json");
					JsonFileHelper.WriteProtobufToJsonFile(newManufacturingInfo, path);
					_grpcService.HubInterface.BackupManufacturingInfoToPc(newManufacturingInfo);
					LocalSaveSuccessEditingManufInfo = true;
					return true;
				}
				catch (Exception ex)
				{
					global::Torbenia.LineScan.LineView.Core.Log.Record(global::Torbenia.LineScan.LineView.Core.Log.LineViewLogLevel.Error, global::Torbenia.LineScan.LineView.Core.Log.LineViewLogCategory.Hardware, "Full Calibration - ModifyHubManufacturingInfoData() Failure saving to PC: " + ex.Message);
					LocalSaveSuccessEditingManufInfo = false;
					// The hub already holds the new info, so a PC-side failure still returns true.
					return true;
				}
			}
			catch (Exception ex)
			{
				global::Torbenia.LineScan.LineView.Core.Log.Record(global::Torbenia.LineScan.LineView.Core.Log.LineViewLogLevel.Error, global::Torbenia.LineScan.LineView.Core.Log.LineViewLogCategory.Hardware, "Full Calibration - ModifyHubManufacturingInfoData() error: " + ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Verification compares only the four camera cal data fields, not the whole
		/// pre-calibration message.
		/// </summary>
		private void SaveAndVerifyPreCalToHub(PreCalibrationData preCalDataToSave)
		{
			SavePreCalibrationDataRequest input = new SavePreCalibrationDataRequest();
			input.PreCalibrationData = preCalDataToSave;
			_grpcService.HubInterface.SavePreCalibrationData(input);
			PreCalibrationData preCalibrationData = _grpcService.HubInterface.RetrievePreCalibrationData(new RetrievePreCalibrationDataRequest()).PreCalibrationData;
			if (!preCalibrationData.CalibrationData.Camera1CalData.Equals(preCalDataToSave.CalibrationData.Camera1CalData) || !preCalibrationData.CalibrationData.Camera2CalData.Equals(preCalDataToSave.CalibrationData.Camera2CalData) || !preCalibrationData.CalibrationData.Camera3CalData.Equals(preCalDataToSave.CalibrationData.Camera3CalData) || !preCalibrationData.CalibrationData.Camera4CalData.Equals(preCalDataToSave.CalibrationData.Camera4CalData))
			{
				throw new Exception("Failed to save Pre-Calibration data: Attempted to save " + preCalDataToSave?.ToString() + ", but retrieved Pre Cal hub data: " + preCalibrationData?.ToString());
			}
		}

		/// <summary>
		/// Compares the whole message after the write; the caller does not use the returned
		/// request.
		/// </summary>
		private SetManufacturingInfoRequest SaveAndVerifyManufacturingInfo(SetManufacturingInfoRequest setManufacturingInfoRequest)
		{
			_grpcService.HubInterface.SetManufacturingInfo(setManufacturingInfoRequest);
			ManufacturingInfo manufacturingInfo = _grpcService.HubInterface.GetManufacturingInfo(new GetManufacturingInfoRequest()).ManufacturingInfo;
			if (!manufacturingInfo.Equals(setManufacturingInfoRequest.ManufacturingInfo))
			{
				throw new Exception("Failed to save Manufacturing data: Attempted to save " + setManufacturingInfoRequest.ManufacturingInfo?.ToString() + ", but retrieved Pre Cal hub data: " + manufacturingInfo?.ToString());
			}
			return setManufacturingInfoRequest;
		}

		/// <summary>
		/// Fills the five serial properties from the hub, and each setter refreshes the readiness
		/// bindings. Camera serials are overwritten only for entries the hub returns, so a camera
		/// missing from the list keeps its previous value unless that value is empty.
		/// </summary>
		private void RetrieveHubManufacturingInfo()
		{
			ManufacturingInfo manufacturingInfo = _grpcService.HubInterface.GetManufacturingInfo(new GetManufacturingInfoRequest()).ManufacturingInfo;
			HubSerialNum = manufacturingInfo.SystemSerialNumber;
			// Empty serials become "Not Found", which ValidateSerialNumber rejects, so editing
			// manufacturing info stays blocked until a real serial is typed.
			if (string.IsNullOrEmpty(HubSerialNum))
			{
				HubSerialNum = "Not Found";
			}
			foreach (CameraBoardInfo item in manufacturingInfo.CameraBoardInfo)
			{
				switch (item.CameraSelection)
				{
				case CameraSelection.Camera1:
					Cam1SerialNum = item.CameraBoard.SerialNumber;
					break;
				case CameraSelection.Camera2:
					Cam2SerialNum = item.CameraBoard.SerialNumber;
					break;
				case CameraSelection.Camera3:
					Cam3SerialNum = item.CameraBoard.SerialNumber;
					break;
				case CameraSelection.Camera4:
					Cam4SerialNum = item.CameraBoard.SerialNumber;
					break;
				}
			}
			if (string.IsNullOrEmpty(Cam1SerialNum))
			{
				Cam1SerialNum = "Not Found";
			}
			if (string.IsNullOrEmpty(Cam2SerialNum))
			{
				Cam2SerialNum = "Not Found";
			}
			if (string.IsNullOrEmpty(Cam3SerialNum))
			{
				Cam3SerialNum = "Not Found";
			}
			if (string.IsNullOrEmpty(Cam4SerialNum))
			{
				Cam4SerialNum = "Not Found";
			}
		}

		/// <summary>
		/// HubConnected is cleared before the countdown starts, so the timer can tell when the
		/// connection event reports the hub back.
		/// </summary>
		private void RebootHub()
		{
			if (IssueRebootHubRequest())
			{
				HubConnected = false;
				_rebootTimer.Start();
			}
		}

		/// <summary>
		/// Returns true once the reboot command has been written, without waiting for the hub to go
		/// down; errors are shown, logged and return false.
		/// </summary>
		private bool IssueRebootHubRequest()
		{
			ConnectionInfo connectionInfo = new ConnectionInfo(G3lsHubGrpcClientService.LINESCAN_HUB_IP, "root", new AuthenticationMethod[2]
			{
				new PasswordAuthenticationMethod("root", "HUB_PASSWORD_PLACEHOLDER"),
				new PrivateKeyAuthenticationMethod("rsa.key", Array.Empty<PrivateKeyFile>())
			});
			try
			{
				using (SshClient sshClient = new SshClient(connectionInfo))
				{
					sshClient.Connect();
					// The command is written as a line on an interactive shell stream; the
					// one-second sleeps before and after writing block the calling thread for
					// about two seconds.
					ShellStream shellStream = sshClient.CreateShellStream(string.Empty, 0u, 0u, 0u, 0u, 0);
					Thread.Sleep(1000);
					shellStream.WriteLine("reboot");
					Thread.Sleep(1000);
					sshClient.Disconnect();
				}
				return true;
			}
			catch (Exception e)
			{
				MessageBox.Show("Failed to Reboot Hub: " + e.Message, "Reboot Hub Failed", MessageBoxButton.OK, MessageBoxImage.Hand);
				global::Torbenia.LineScan.LineView.Core.Log.Record(global::Torbenia.LineScan.LineView.Core.Log.LineViewLogLevel.Error, global::Torbenia.LineScan.LineView.Core.Log.LineViewLogCategory.Hardware, "IssueRebootHubRequest() - Failed to Reboot Hub: " + e.Message);
			}
			return false;
		}

		/// <summary>
		/// Shows the count, then decrements it. Starting from 40, the message reads 40 down to 0,
		/// and the tick that takes the count to -1 stops the timer, so without a reconnect the wait
		/// lasts 41 one-second ticks. A reconnect stops it at the next tick.
		/// </summary>
		private void dispatcherTimer_Tick(object sender, EventArgs e)
		{
			SaveProgress = $"Rebooting {RebootCount}";
			RebootCount--;
			if (HubConnected || RebootCount < 0)
			{
				_rebootTimer.Stop();
				// The count is restored for the next reboot and the button text is reset.
				RebootCount = 40;
				SaveProgress = "Save Calibration";
				MessageBox.Show("Close LineView and return to SysTool or Contoso Toolbox to finish transferring calibration data.", "FULL CALIBRATION", MessageBoxButton.OK, MessageBoxImage.Asterisk);
			}
		}

		/// <summary>
		/// Runs on the BackgroundWorker thread, so the two-second sleeps do not block the UI. It
		/// shows two status texts, restores the button text and then shows the closing message.
		/// </summary>
		private void PleaseWait_DoWork(object sender, DoWorkEventArgs e)
		{
			SaveProgress = "Please wait...";
			Thread.Sleep(2000);
			SaveProgress = "Done!";
			Thread.Sleep(2000);
			SaveProgress = "Save Calibration";
			MessageBox.Show("Close LineView and return to SysTool or Contoso Toolbox to finish transferring calibration data.", "FULL CALIBRATION", MessageBoxButton.OK, MessageBoxImage.Asterisk);
		}

		/// <summary>
		/// Accepts three formats: ten digits ("1234567890"), one letter then a space then twelve
		/// digits ("A 123456789012"), or twelve digits. A null argument makes Regex.IsMatch throw
		/// ArgumentNullException, which the catch turns into false.
		/// </summary>
		public bool ValidateSerialNumber(string serialNumber)
		{
			// In .NET patterns, \d matches any Unicode decimal digit, and $ also matches before a
			// final newline.
			string tenDigitPattern = "^\\d{10}$";
			string letterSpaceTwelveDigitPattern = "^[a-zA-Z]{1} \\d{12}$";
			string twelveDigitPattern = "^\\d{12}$";
			try
			{
				if (!Regex.IsMatch(serialNumber, tenDigitPattern, RegexOptions.IgnoreCase))
				{
					if (!Regex.IsMatch(serialNumber, letterSpaceTwelveDigitPattern, RegexOptions.IgnoreCase))
					{
						return Regex.IsMatch(serialNumber, twelveDigitPattern, RegexOptions.IgnoreCase);
					}
					return true;
				}
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Resets the markers and sets the default dimensions, with each setter recomputing the
		/// gate and markers, then assigns default peak pixels for each camera. VLO and HLO keep
		/// their current values.
		/// </summary>
		private void PopulateDefaults()
		{
			InitializeMarkersLists();
			SimulatorHeight = "11300";
			SimulatorWidth = "19150";
			ImageHeight = "10250";
			ImageWidth = "18075";
			P1P2Distance = "4850";
			P2P3Distance = "1400";
			// Runs once more after all six dimensions are set, so CalPoints reflect the final
			// values before pixels are written into them.
			UpdateMarkerValues();
			// Thirteen defaults per camera, looked up by CalPoint.Index - 1, so Index is treated
			// as 1-based; an Index above 13 throws IndexOutOfRangeException, which the catch below
			// reports in a message.
			int[] cam1DefaultPeakPixels = new int[13]
			{
				157, 230, 301, 368, 465, 499, 539, 585, 643, 707,
				784, 869, 960
			};
			int[] cam2DefaultPeakPixels = new int[13]
			{
				142, 214, 286, 353, 453, 487, 527, 577,
				632, 701, 777, 864, 961
			};
			int[] cam3DefaultPeakPixels = new int[13]
			{
				158, 230, 300, 367, 464, 498, 537, 584,
				641, 705, 781, 868, 962
			};
			int[] cam4DefaultPeakPixels = new int[13]
			{
				152, 226, 296, 363, 462, 496, 538, 585,
				641, 710, 786, 872, 963
			};
			try
			{
				foreach (G3LSCalibration.CalPoint calPoint in G3lsCal.Cam1.CalPoints)
				{
					calPoint.Pixel = cam1DefaultPeakPixels[calPoint.Index - 1];
				}
				foreach (G3LSCalibration.CalPoint calPoint in G3lsCal.Cam2.CalPoints)
				{
					calPoint.Pixel = cam2DefaultPeakPixels[calPoint.Index - 1];
				}
				foreach (G3LSCalibration.CalPoint calPoint in G3lsCal.Cam3.CalPoints)
				{
					calPoint.Pixel = cam3DefaultPeakPixels[calPoint.Index - 1];
				}
				foreach (G3LSCalibration.CalPoint calPoint in G3lsCal.Cam4.CalPoints)
				{
					calPoint.Pixel = cam4DefaultPeakPixels[calPoint.Index - 1];
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("Failed to populate pro-2 default marker locations and/or peak values:\n" + ex.Message, "FULL CALIBRATION");
			}
		}

		/// <summary>
		/// Builds the two axes, four line series, four peak overlays and a controller for mouse
		/// gestures; every series starts hidden until RefreshPlot shows the selected camera.
		/// </summary>
		private void InitializePlotModel()
		{
			// The pixel axis spans 0 to PlotRange, which matches the number of samples
			// ProcessRawData copies.
			LinearAxis pixelAxis = new LinearAxis();
			pixelAxis.Position = AxisPosition.Bottom;
			pixelAxis.Maximum = G3LSCalibration.PlotRange;
			pixelAxis.Minimum = 0.0;
			pixelAxis.MajorGridlineStyle = LineStyle.Solid;
			pixelAxis.MinorGridlineStyle = LineStyle.Dot;
			pixelAxis.Title = "Pixel";
			pixelAxis.IntervalLength = 100.0;
			_calPlotModel.Axes.Add(pixelAxis);
			LinearAxis signalAxis = new LinearAxis();
			signalAxis.Position = AxisPosition.Left;
			// The signal axis spans -10 to 300.
			signalAxis.Maximum = 300.0;
			signalAxis.Minimum = -10.0;
			signalAxis.MajorGridlineStyle = LineStyle.Solid;
			signalAxis.MinorGridlineStyle = LineStyle.Dot;
			signalAxis.Title = "Signal";
			signalAxis.IntervalLength = 50.0;
			_calPlotModel.Axes.Add(signalAxis);
			// Line series are added in camera order, followed by the peak overlays; ShowPlotPoints
			// relies on every series being a LineSeries.
			LineSeries cam1Line = new LineSeries();
			cam1Line.Title = "Cam 1";
			cam1Line.IsVisible = false;
			cam1Line.Color = OxyColor.FromRgb((byte)0, (byte)0, (byte)0);
			cam1Line.CanTrackerInterpolatePoints = false;
			cam1Line.StrokeThickness = 1.0;
			Cam1Line = cam1Line;
			_calPlotModel.Series.Add(Cam1Line);
			LineSeries cam2Line = new LineSeries();
			cam2Line.Title = "Cam 2";
			cam2Line.IsVisible = false;
			cam2Line.Color = OxyColor.FromRgb((byte)255, (byte)0, (byte)0);
			cam2Line.CanTrackerInterpolatePoints = false;
			cam2Line.StrokeThickness = 1.0;
			Cam2Line = cam2Line;
			_calPlotModel.Series.Add(Cam2Line);
			LineSeries cam3Line = new LineSeries();
			cam3Line.Title = "Cam 3";
			cam3Line.IsVisible = false;
			cam3Line.Color = OxyColor.FromRgb((byte)0, (byte)0, (byte)255);
			cam3Line.CanTrackerInterpolatePoints = false;
			cam3Line.StrokeThickness = 1.0;
			Cam3Line = cam3Line;
			_calPlotModel.Series.Add(Cam3Line);
			LineSeries cam4Line = new LineSeries();
			cam4Line.Title = "Cam 4";
			cam4Line.IsVisible = false;
			cam4Line.Color = OxyColor.FromRgb((byte)200, (byte)0, (byte)255);
			cam4Line.CanTrackerInterpolatePoints = false;
			cam4Line.StrokeThickness = 1.0;
			Cam4Line = cam4Line;
			_calPlotModel.Series.Add(Cam4Line);
			// Peak overlays are dotted and three times as thick as the signal lines.
			LineSeries cam1Peaks = new LineSeries();
			cam1Peaks.Title = "Cam 1 Peaks";
			cam1Peaks.LineStyle = LineStyle.Dot;
			cam1Peaks.IsVisible = false;
			cam1Peaks.Color = OxyColor.FromRgb((byte)120, (byte)120, (byte)120);
			cam1Peaks.CanTrackerInterpolatePoints = false;
			cam1Peaks.StrokeThickness = 3.0;
			Cam1Peaks = cam1Peaks;
			_calPlotModel.Series.Add(Cam1Peaks);
			LineSeries cam2Peaks = new LineSeries();
			cam2Peaks.Title = "Cam 2 Peaks";
			cam2Peaks.LineStyle = LineStyle.Dot;
			cam2Peaks.IsVisible = false;
			cam2Peaks.Color = OxyColor.FromRgb((byte)255, (byte)120, (byte)120);
			cam2Peaks.CanTrackerInterpolatePoints = false;
			cam2Peaks.StrokeThickness = 3.0;
			Cam2Peaks = cam2Peaks;
			_calPlotModel.Series.Add(Cam2Peaks);
			LineSeries cam3Peaks = new LineSeries();
			cam3Peaks.Title = "Cam 3 Peaks";
			cam3Peaks.LineStyle = LineStyle.Dot;
			cam3Peaks.IsVisible = false;
			cam3Peaks.Color = OxyColor.FromRgb((byte)120, (byte)120, (byte)255);
			cam3Peaks.CanTrackerInterpolatePoints = false;
			cam3Peaks.StrokeThickness = 3.0;
			Cam3Peaks = cam3Peaks;
			_calPlotModel.Series.Add(Cam3Peaks);
			LineSeries cam4Peaks = new LineSeries();
			cam4Peaks.Title = "Cam 4 Peaks";
			cam4Peaks.LineStyle = LineStyle.Dot;
			cam4Peaks.IsVisible = false;
			cam4Peaks.Color = OxyColor.FromRgb((byte)200, (byte)120, (byte)255);
			cam4Peaks.CanTrackerInterpolatePoints = false;
			cam4Peaks.StrokeThickness = 3.0;
			Cam4Peaks = cam4Peaks;
			_calPlotModel.Series.Add(Cam4Peaks);
			// Alt-drag zooms to a rectangle, Shift-drag pans, and a left double-click resets the
			// axes.
			PlotController plotController = new PlotController();
			plotController.BindMouseDown(OxyMouseButton.Left, OxyModifierKeys.Alt, PlotCommands.ZoomRectangle);
			plotController.BindMouseDown(OxyMouseButton.Left, OxyModifierKeys.Shift, PlotCommands.PanAt);
			plotController.BindMouseDown(OxyMouseButton.Left, OxyModifierKeys.None, 2, PlotCommands.ResetAt);
			_calPlotController = plotController;
			_calPlotModel.MouseDown += delegate(object sender, OxyMouseDownEventArgs eventArgs)
			{
				_ = eventArgs.ClickCount;
			};
			_calPlotModel.TrackerChanged += delegate(object sender, TrackerEventArgs eventArgs)
			{
				_ = eventArgs.HitResult;
			};
		}

		/// <summary>
		/// Only visibility changes; the series points stay in place.
		/// </summary>
		private void HideAllSeries()
		{
			foreach (Series item in _calPlotModel.Series)
			{
				item.IsVisible = false;
			}
		}

		private void RefreshPlot(bool UpdateData = true)
		{
			// Everything is hidden first. Each camera's line then shows when the camera is
			// selected, and its peak overlay only when peaks are also enabled; several cameras can
			// show at once.
			HideAllSeries();
			Cam1Line.IsVisible = Cam1Selected;
			Cam2Line.IsVisible = Cam2Selected;
			Cam3Line.IsVisible = Cam3Selected;
			Cam4Line.IsVisible = Cam4Selected;
			Cam1Peaks.IsVisible = Cam1Selected && PlotDetectedPeaks;
			Cam2Peaks.IsVisible = Cam2Selected && PlotDetectedPeaks;
			Cam3Peaks.IsVisible = Cam3Selected && PlotDetectedPeaks;
			Cam4Peaks.IsVisible = Cam4Selected && PlotDetectedPeaks;
			// true makes OxyPlot re-read the series points, while false only redraws; callers pass
			// false when only visibility or markers changed.
			_calPlotModel.InvalidatePlot(UpdateData);
		}
	}
}
