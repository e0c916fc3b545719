/*
 * Builds and updates the OxyPlot chart for the tilt step. InitializePlotModel runs once from the
 * constructor. It creates the pixel and signal axes, a shaded band, a vertical target line, and a
 * signal series plus a peak series for the selected camera only. The other methods depend on that
 * fixed layout. ZoomToPixel treats Axes[0] as the pixel axis, and AddAnnotations casts
 * Annotations[0] and Annotations[1] to the band and the line, so the order of the Add calls
 * matters. AddAnnotations also writes the same ±50 pixel window into every camera's tilt
 * ScanRange, which GetTiltData later scans for peaks.
 */
using System;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using Torbenia.G3Ls;
using Torbenia.LineScan.LineView.Core;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.ViewModels
{
    /// <summary>
    /// Not really a view model partial, just more convienent to put this here
    /// Holds all the plot logic for the plot mode.
    /// </summary>
    public partial class TiltAlignmentStepViewModel
    {
        /// <summary>
        /// Image paths that NextImage and PreviousImage cycle through, starting from index 0 in the
        /// constructor. The array is static, so every instance shares it.
        /// </summary>
        private static String[] TILT_IMAGE_LIST = { "pack://siteoforigin:,,,/images/SampleTILT0.jpg", "pack://siteoforigin:,,,/images/SampleTILT1.png", "pack://siteoforigin:,,,/images/SampleTILT2.png", "pack://siteoforigin:,,,/images/SampleTILT3.png", "pack://siteoforigin:,,,/images/SampleTILT4.png"};

        /// <summary>
        /// The one plot model the view binds to. It is null until InitializePlotModel runs, and
        /// members that read it, such as ShowPointMarkers and RefreshPlot, need it set.
        /// </summary>
        public PlotModel _plotModel { get; private set; }
        public PlotController _plotController { get; private set; }

        /// <summary>
        /// Only one plot model and controller need to be initialized
        /// </summary>
        private void InitializePlotModel(CameraSelection cameraSelection)
        {
            _plotModel = new PlotModel();

            _plotModel.LegendTitle = "Plot Legend";
            _plotModel.LegendOrientation = LegendOrientation.Horizontal;
            _plotModel.LegendPlacement = LegendPlacement.Inside;
            _plotModel.LegendPosition = LegendPosition.TopLeft;
            _plotModel.LegendBackground = OxyColor.FromAColor(200, OxyColors.White);
            _plotModel.LegendBorder = OxyColors.Black;

            // Pixel axis from 0 to PlotRange with pan and zoom turned off, so only ZoomToPixel
            // changes its range. It has to be the first axis added because ZoomToPixel reaches it
            // as Axes[0].
            var horizonAxis = new LinearAxis
            {
                Position = AxisPosition.Bottom,
                Maximum = G3LSAlignment.PlotRange,
                Minimum = 0,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot,
                Title = "Pixel",
                IntervalLength = 100,
                IsPanEnabled = false,
                IsZoomEnabled = false
            };
            _plotModel.Axes.Add(horizonAxis);

            // Signal axis fixed at -10 to 300. Raw samples are bytes (0 to 255), so every sample
            // fits. The 1000 placeholders that GetTiltData puts in the peak series sit above the
            // visible range.
            LinearAxis vertAxis = new LinearAxis
            {
                Position = AxisPosition.Left,
                Maximum = 300,
                Minimum = -10,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot,
                Title = "Signal",
                IntervalLength = 50,
                IsPanEnabled = false,
                IsZoomEnabled = false
            };
            _plotModel.Axes.Add(vertAxis);

            // Band covering Y from -1000 to 1000, which is more than the full visible height. Its
            // X limits are left unset here and filled in by AddAnnotations, which expects this to
            // be Annotations[0].
            RectangleAnnotation rect = new RectangleAnnotation
            {
                MinimumY = -1000,
                MaximumY = 1000,
                Fill = OxyColor.FromArgb(50, 3, 148, 135),
                StrokeThickness = 0
            };
            _plotModel.Annotations.Add(rect);

            // Vertical target line with no X yet. AddAnnotations moves it to the target pixel and
            // expects it to be Annotations[1].
            LineAnnotation Line = new LineAnnotation
            {
                Type = LineAnnotationType.Vertical,

                StrokeThickness = 4,
                Text = "Target Line",
                TextLinePosition = 0.3
            };
            _plotModel.Annotations.Add(Line);

            _plotController = new PlotController();

            // Only the selected camera gets series. The other cameras' Line and Peaks properties
            // stay null, so any code that touches them must switch on the same selection. An
            // unknown selection adds no series at all.
            switch (cameraSelection)
            {
                case CameraSelection.Camera1:
                    // Created hidden, and RefreshPlot makes it visible. The square markers match
                    // the default of ShowPointMarkers being true.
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

                    // The peak series has no markers and uses a dotted, thicker line. GetTiltData
                    // fills it with the real signal value at each peak pixel and 1000 everywhere
                    // else.
                    Cam1Peaks = new LineSeries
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
                        StrokeThickness = 3
                    };
                    _plotModel.Series.Add(Cam2Peaks);
                    break;

                case CameraSelection.Camera3:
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
                        StrokeThickness = 3
                    };
                    _plotModel.Series.Add(Cam3Peaks);
                    break;

                case CameraSelection.Camera4:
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
                        StrokeThickness = 3
                    };
                    _plotModel.Series.Add(Cam4Peaks);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sets the pixel axis to a 300-pixel window centred on the target. For example, a target
        /// of 1024 gives 874 to 1174. InvalidatePlot(true) redraws the chart with the new limits.
        /// </summary>
        private void ZoomToPixel(int targetCenterPixelX)
        {
            _plotModel.Axes[0].Minimum = targetCenterPixelX - 150;
            _plotModel.Axes[0].Maximum = targetCenterPixelX + 150;
            _plotModel.InvalidatePlot(true);
        }

        /// <summary>
        /// Centres the band on the target with a half-width of 50 and puts the line on the target.
        /// It then gives every camera, not only the selected one, the same ScanRange. For a target
        /// of 1024, both the band and the ScanRange run from 974 to 1074, and GetTiltData walks
        /// that range inclusively (101 pixels). Nothing is redrawn here; the change shows at the
        /// next InvalidatePlot.
        /// </summary>
        private void AddAnnotations(int XCoordinate)
        {
            ((RectangleAnnotation)_plotModel.Annotations[0]).MinimumX = XCoordinate - 50;
            ((RectangleAnnotation)_plotModel.Annotations[0]).MaximumX = XCoordinate + 50;
            ((LineAnnotation)_plotModel.Annotations[1]).X = XCoordinate;

            G3LSAln.Cam1.Tilt.ScanRange = new G3LSAlignment.ScanRange(XCoordinate - 50, XCoordinate + 50);
            G3LSAln.Cam2.Tilt.ScanRange = new G3LSAlignment.ScanRange(XCoordinate - 50, XCoordinate + 50);
            G3LSAln.Cam3.Tilt.ScanRange = new G3LSAlignment.ScanRange(XCoordinate - 50, XCoordinate + 50);
            G3LSAln.Cam4.Tilt.ScanRange = new G3LSAlignment.ScanRange(XCoordinate - 50, XCoordinate + 50);
        }

        /// <summary>
        /// Makes the selected camera's two series visible on every call, then invalidates the plot.
        /// Pass UpdateData as false when only styling changed (as ShowPointMarkers does), and as
        /// true after new samples arrive.
        /// </summary>
        private void RefreshPlot(bool UpdateData = true)
        {
            switch (_cameraSelection)
            {
                case CameraSelection.Camera1:
                    Cam1Line.IsVisible = true;
                    Cam1Peaks.IsVisible = true;
                    break;
                case CameraSelection.Camera2:
                    Cam2Line.IsVisible = true;
                    Cam2Peaks.IsVisible = true;
                    break;
                case CameraSelection.Camera3:
                    Cam3Line.IsVisible = true;
                    Cam3Peaks.IsVisible = true;
                    break;
                case CameraSelection.Camera4:
                    Cam4Line.IsVisible = true;
                    Cam4Peaks.IsVisible = true;
                    break;
                default:
                    break;
            }

            _plotModel.InvalidatePlot(UpdateData);
        }

    }
}
