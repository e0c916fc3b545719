using Torbenia.LineScan.LineView.Core.ViewModels;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Wpf;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using EllipseAnnotation = OxyPlot.Annotations.EllipseAnnotation;

namespace Torbenia.LineScan.LineView.Core.Views
{
    /// <summary>
    /// Interaction logic for TrackingGridView.xaml
    /// </summary>
    public partial class TrackingGridView : UserControl
    {
        private ScrollViewer basicScrollView;
        private ScrollViewer advancedScrollView;
        private ScrollViewer accuracyEvalBasicScrollView;
        private TrackingGridViewModel _viewModel;

        public TrackingGridView()
        {
            InitializeComponent();
            // DataContext may not be set yet at construction, so BindViewModel reads it again on
            // Loaded.
            _viewModel = (TrackingGridViewModel)this.DataContext;

            // Call our method, passing in the control by name, casting the object as a ScrollViewer
            basicScrollView = this.FindName("BasicScrollViewer") as ScrollViewer;
            advancedScrollView = this.FindName("AdvancedScrollViewer") as ScrollViewer;
            accuracyEvalBasicScrollView = this.FindName("AccuracyEvalBasicScrollViewer") as ScrollViewer;

            this.Loaded += BindViewModel;
        }


        /// <summary>
        /// Scrolls all three consoles to the end whenever any of them gets new text from its
        /// binding.
        /// </summary>
        public void TextBlockChanged(object sender, DataTransferEventArgs args)
        {
            // Ensures we always scroll to the next available callout
            basicScrollView.ScrollToEnd();
            advancedScrollView.ScrollToEnd();
            accuracyEvalBasicScrollView.ScrollToEnd();
        }

        private void AppControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Each modifier sets its own bit, so any of Shift, Ctrl or Alt with D toggles the
            // debug view. D pressed alone does nothing.
            int shift = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift) ? 0b_00000001 : 0b_00000000;
            int control = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl) ? 0b_00000010 : 0b_00000000;
            int alt = Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt) ? 0b_00000100 : 0b_00000000;

            int modifiers = shift | alt | control;

            if (e.Key == Key.D && modifiers > 0)
            {
                _viewModel.IsDebugVisible = !_viewModel.IsDebugVisible;
            }
        }

        /// <summary>
        /// Loaded can fire more than once; the null check keeps the first handler and does not add
        /// another.
        /// </summary>
        private void BindViewModel(object sender, System.EventArgs e)
        {
            _viewModel = (TrackingGridViewModel)this.DataContext;
            
            if (_viewModel.CheckIfPointOverlapsControls == null)
            {
                _viewModel.CheckIfPointOverlapsControls = (EllipseAnnotation point) =>
                {
                    // Runs on the UI thread, because the plot transforms and the hit test need the
                    // visual tree, and the caller may be on another thread.
                    TrackingGridPlotView.Dispatcher.Invoke(() =>
                    {
                        if (IsScatterPointOverlappingGrid(TrackingGridPlotView, ControlsGrid, point))
                        {
                            Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.LIFETIME, $"Point {point.X}, {point.Y} is overlapping controls");
                            // Moves the controls to the opposite outer column of the plot. The
                            // point is not tested again there, so a point under both positions
                            // makes them swap on every call.
                            if (Grid.GetColumn(ControlsGrid) == 0)
                            {
                                Grid.SetColumn(ControlsGrid, 4);
                            }
                            else
                            {
                                Grid.SetColumn(ControlsGrid, 0);
                            }
                        }
                        else
                        {
                            Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.LIFETIME, $"Point {point.X}, {point.Y} is not overlapping controls");
                        }
                    });
                };
            }

            if (_viewModel.ResetControlsPosition == null)
            {
                // The controls start in column 0 and are put back there whenever the view model
                // calls ResetControlsPosition.
                Grid.SetColumn(ControlsGrid, 0);
                _viewModel.ResetControlsPosition = () =>
                {
                    ControlsGrid.Dispatcher.Invoke(() => Grid.SetColumn(ControlsGrid, 0));
                };
            }
        }

        /// <summary>
        /// Returns the point in ControlsGrid coordinates no matter which grid the caller passes.
        /// ActualModel must exist and must have default axes.
        /// </summary>
        public Point TransformScatterPointToGridCoordinates(PlotView plotView, EllipseAnnotation scatterPoint)
        {
            // Get the coordinates of the scatter plot point in the plot view
            var xAxis = plotView.ActualModel.DefaultXAxis;
            var yAxis = plotView.ActualModel.DefaultYAxis;
            // Transform gives plot-view pixel coordinates, which is the input TransformToVisual
            // expects.
            var pointInPlotViewSpace = xAxis.Transform(scatterPoint.X, scatterPoint.Y, yAxis);

            // Convert the point from the plot view to screen coordinates
            var pointInScreenSpace = new Point(pointInPlotViewSpace.X, pointInPlotViewSpace.Y);

            // Convert the screen coordinates to the coordinate system of the target Grid
            var pointInGridSpace = plotView.TransformToVisual(ControlsGrid).Transform(pointInScreenSpace);

            return pointInGridSpace;
        }

        /// <summary>
        /// The hit test reports true only when the point lands on a hit-testable child inside the
        /// grid, not merely inside the grid's bounds. Only the centre is tested, so the ellipse's
        /// size plays no part.
        /// </summary>
        public bool IsScatterPointOverlappingGrid(PlotView plotView, Grid grid, EllipseAnnotation ellipseAnnotation)
        {
            // Convert the ellipse annotation from data space to grid space
            var pointInGridSpace = TransformScatterPointToGridCoordinates(plotView, ellipseAnnotation);

            // Perform the hit test to check if the point is over the grid
            return System.Windows.Media.VisualTreeHelper.HitTest(grid, pointInGridSpace) != null;
        }
    }
}
