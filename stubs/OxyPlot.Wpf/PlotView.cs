// Stand-in for OxyPlot.Wpf, which is not served here: only the members LineView calls.
// The model is drawn by OxyPlot.Core through WpfRenderContext; mouse and key input go to the
// controller, which raises the model's events.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://oxyplot.org/wpf", "OxyPlot.Wpf")]

namespace OxyPlot.Wpf
{
    public class PlotView : Control, IPlotView
    {
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(nameof(Model), typeof(PlotModel), typeof(PlotView),
            new PropertyMetadata(null, (d, e) => ((PlotView)d).OnModelChanged((PlotModel)e.OldValue, (PlotModel)e.NewValue)));

        public static readonly DependencyProperty ControllerProperty = DependencyProperty.Register(nameof(Controller), typeof(IPlotController), typeof(PlotView));

        private IPlotController _defaultController;

        // Kept apart from the dependency property so that InvalidatePlot works from any thread.
        private PlotModel _currentModel;

        public PlotModel Model
        {
            get { return (PlotModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        public IPlotController Controller
        {
            get { return (IPlotController)GetValue(ControllerProperty); }
            set { SetValue(ControllerProperty, value); }
        }

        public PlotModel ActualModel => _currentModel;

        public IPlotController ActualController => Controller ?? (_defaultController ?? (_defaultController = new PlotController()));

        Model IView.ActualModel => ActualModel;

        IController IView.ActualController => ActualController;

        public OxyRect ClientArea => new OxyRect(0, 0, ActualWidth, ActualHeight);

        private void OnModelChanged(PlotModel oldModel, PlotModel newModel)
        {
            ((IPlotModel)oldModel)?.AttachPlotView(null);
            ((IPlotModel)newModel)?.AttachPlotView(this);
            _currentModel = newModel;
            InvalidatePlot(true);
        }

        public void InvalidatePlot(bool updateData = true)
        {
            PlotModel model = ActualModel;
            if (model != null)
            {
                lock (model.SyncRoot)
                {
                    ((IPlotModel)model).Update(updateData);
                }
            }
            Dispatcher.BeginInvoke(new Action(InvalidateVisual));
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            PlotModel model = ActualModel;
            drawingContext.DrawRectangle(WpfRenderContext.ToBrush(model?.Background ?? OxyColors.Transparent), null, new Rect(RenderSize));
            if (model != null && ActualWidth > 0 && ActualHeight > 0)
            {
                lock (model.SyncRoot)
                {
                    ((IPlotModel)model).Render(new WpfRenderContext(drawingContext), ActualWidth, ActualHeight);
                }
            }
        }

        /// <summary>
        /// No wheel, enter or leave events reach the controller here, so wheel zoom does not work
        /// as it does in OxyPlot's PlotView.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            CaptureMouse();
            var args = new OxyMouseDownEventArgs
            {
                Position = ToScreenPoint(e),
                ChangedButton = e.ChangedButton == MouseButton.Left ? OxyMouseButton.Left
                    : e.ChangedButton == MouseButton.Middle ? OxyMouseButton.Middle
                    : e.ChangedButton == MouseButton.Right ? OxyMouseButton.Right
                    : e.ChangedButton == MouseButton.XButton1 ? OxyMouseButton.XButton1 : OxyMouseButton.XButton2,
                ClickCount = e.ClickCount,
                ModifierKeys = ModifierKeys(),
            };
            e.Handled = ActualController.HandleMouseDown(this, args);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            e.Handled = ActualController.HandleMouseMove(this, new OxyMouseEventArgs { Position = ToScreenPoint(e), ModifierKeys = ModifierKeys() });
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            e.Handled = ActualController.HandleMouseUp(this, new OxyMouseEventArgs { Position = ToScreenPoint(e), ModifierKeys = ModifierKeys() });
            ReleaseMouseCapture();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Only Escape is passed on as itself; every other key reaches the controller as
            // Unknown, unlike OxyPlot, which maps the full keyboard.
            var args = new OxyKeyEventArgs { Key = e.Key == Key.Escape ? OxyKey.Escape : OxyKey.Unknown, ModifierKeys = ModifierKeys() };
            e.Handled = ActualController.HandleKeyDown(this, args);
        }

        private ScreenPoint ToScreenPoint(MouseEventArgs e)
        {
            Point position = e.GetPosition(this);
            return new ScreenPoint(position.X, position.Y);
        }

        private static OxyModifierKeys ModifierKeys()
        {
            var modifiers = OxyModifierKeys.None;
            if ((Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Shift) != 0) modifiers |= OxyModifierKeys.Shift;
            if ((Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Control) != 0) modifiers |= OxyModifierKeys.Control;
            if ((Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Alt) != 0) modifiers |= OxyModifierKeys.Alt;
            return modifiers;
        }

        /// <summary>
        /// Tracker and zoom-rectangle calls do nothing here, so hovering shows no tracker and a
        /// zoom drag draws no rectangle, where OxyPlot shows both.
        /// </summary>
        public void HideTracker()
        {
        }

        public void ShowTracker(TrackerHitResult trackerHitResult)
        {
        }

        public void SetClipboardText(string text)
        {
            Clipboard.SetText(text);
        }

        /// <summary>
        /// The cursor stays as it is, where OxyPlot switches it for pan and zoom.
        /// </summary>
        public void SetCursorType(CursorType cursorType)
        {
        }

        public void HideZoomRectangle()
        {
        }

        public void ShowZoomRectangle(OxyRect rectangle)
        {
        }
    }
}
