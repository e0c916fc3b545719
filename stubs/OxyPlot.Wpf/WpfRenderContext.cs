// Stand-in for OxyPlot.Wpf, which is not served here: draws what OxyPlot.Core renders onto a
// WPF DrawingContext (lines, polygons, text and clipping; ellipses and rectangles come through
// RenderContextBase as polygons).
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace OxyPlot.Wpf
{
    internal class WpfRenderContext : RenderContextBase
    {
        private readonly DrawingContext _drawingContext;
        private bool _clipped;

        public WpfRenderContext(DrawingContext drawingContext)
        {
            _drawingContext = drawingContext;
        }

        internal static Brush ToBrush(OxyColor color)
        {
            var brush = new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B));
            brush.Freeze();
            return brush;
        }

        private static Pen ToPen(OxyColor stroke, double thickness, double[] dashArray, LineJoin lineJoin)
        {
            if (!stroke.IsVisible() || thickness <= 0)
            {
                return null;
            }
            var pen = new Pen(ToBrush(stroke), thickness)
            {
                LineJoin = lineJoin == LineJoin.Round ? PenLineJoin.Round : lineJoin == LineJoin.Bevel ? PenLineJoin.Bevel : PenLineJoin.Miter
            };
            if (dashArray != null)
            {
                pen.DashStyle = new DashStyle(dashArray, 0);
            }
            pen.Freeze();
            return pen;
        }

        private static Geometry ToGeometry(IList<ScreenPoint> points, bool closed)
        {
            var geometry = new StreamGeometry();
            using (StreamGeometryContext context = geometry.Open())
            {
                context.BeginFigure(new Point(points[0].X, points[0].Y), closed, closed);
                context.PolyLineTo(points.Skip(1).Select(p => new Point(p.X, p.Y)).ToList(), true, false);
            }
            geometry.Freeze();
            return geometry;
        }

        /// <summary>
        /// The aliased flag is ignored here and in DrawPolygon, so every edge is anti-aliased,
        /// where OxyPlot's WPF context turns anti-aliasing off for aliased shapes.
        /// </summary>
        public override void DrawLine(IList<ScreenPoint> points, OxyColor stroke, double thickness, double[] dashArray, LineJoin lineJoin, bool aliased)
        {
            Pen pen = ToPen(stroke, thickness, dashArray, lineJoin);
            if (pen != null && points.Count > 1)
            {
                _drawingContext.DrawGeometry(null, pen, ToGeometry(points, false));
            }
        }

        public override void DrawPolygon(IList<ScreenPoint> points, OxyColor fill, OxyColor stroke, double thickness, double[] dashArray, LineJoin lineJoin, bool aliased)
        {
            if (points.Count > 1)
            {
                _drawingContext.DrawGeometry(fill.IsVisible() ? ToBrush(fill) : null, ToPen(stroke, thickness, dashArray, lineJoin), ToGeometry(points, true));
            }
        }

        private static FormattedText Format(string text, OxyColor fill, string fontFamily, double fontSize, double fontWeight)
        {
            var typeface = new Typeface(new FontFamily(fontFamily ?? "Segoe UI"), FontStyles.Normal, FontWeight.FromOpenTypeWeight((int)fontWeight), FontStretches.Normal);
            return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, fontSize, ToBrush(fill), 1.0);
        }

        /// <summary>
        /// maxSize is ignored, so long text is drawn in full where OxyPlot's context clips it to
        /// that size.
        /// </summary>
        public override void DrawText(ScreenPoint p, string text, OxyColor fill, string fontFamily, double fontSize, double fontWeight, double rotate,
            HorizontalAlignment halign, VerticalAlignment valign, OxySize? maxSize)
        {
            if (string.IsNullOrEmpty(text) || fontSize <= 0 || !fill.IsVisible())
            {
                return;
            }
            FormattedText formatted = Format(text, fill, fontFamily, fontSize, fontWeight);
            double dx = halign == HorizontalAlignment.Center ? -formatted.Width / 2 : halign == HorizontalAlignment.Right ? -formatted.Width : 0;
            double dy = valign == VerticalAlignment.Middle ? -formatted.Height / 2 : valign == VerticalAlignment.Bottom ? -formatted.Height : 0;
            _drawingContext.PushTransform(new TranslateTransform(p.X, p.Y));
            _drawingContext.PushTransform(new RotateTransform(rotate));
            _drawingContext.DrawText(formatted, new Point(dx, dy));
            _drawingContext.Pop();
            _drawingContext.Pop();
        }

        public override OxySize MeasureText(string text, string fontFamily, double fontSize, double fontWeight)
        {
            if (string.IsNullOrEmpty(text) || fontSize <= 0)
            {
                return OxySize.Empty;
            }
            FormattedText formatted = Format(text, OxyColors.Black, fontFamily, fontSize, fontWeight);
            return new OxySize(formatted.Width, formatted.Height);
        }

        public override bool SetClip(OxyRect clippingRectangle)
        {
            ResetClip();
            _drawingContext.PushClip(new RectangleGeometry(new Rect(clippingRectangle.Left, clippingRectangle.Top, clippingRectangle.Width, clippingRectangle.Height)));
            _clipped = true;
            return true;
        }

        public override void ResetClip()
        {
            if (_clipped)
            {
                _drawingContext.Pop();
                _clipped = false;
            }
        }
    }
}
