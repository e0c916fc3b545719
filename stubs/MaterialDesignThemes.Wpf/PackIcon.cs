// Stand-in for MaterialDesignThemes (MaterialDesignThemes.Wpf), which is not served here: only the members LineView calls.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MaterialDesignThemes.Wpf
{
    /// <summary>
    /// Only two kinds exist here; the library names thousands.
    /// </summary>
    public enum PackIconKind
    {
        CheckCircle,
        CloseCircle
    }

    /// <summary>A disc in Foreground with a white tick (CheckCircle) or cross (CloseCircle).</summary>
    public class PackIcon : Control
    {
        public static readonly DependencyProperty KindProperty = DependencyProperty.Register(nameof(Kind), typeof(PackIconKind), typeof(PackIcon),
            new FrameworkPropertyMetadata(PackIconKind.CheckCircle, FrameworkPropertyMetadataOptions.AffectsRender));

        static PackIcon()
        {
            WidthProperty.OverrideMetadata(typeof(PackIcon), new FrameworkPropertyMetadata(16.0));
            HeightProperty.OverrideMetadata(typeof(PackIcon), new FrameworkPropertyMetadata(16.0));
        }

        public PackIconKind Kind
        {
            get { return (PackIconKind)GetValue(KindProperty); }
            set { SetValue(KindProperty, value); }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            double r = Math.Min(ActualWidth, ActualHeight) / 2;
            var c = new Point(ActualWidth / 2, ActualHeight / 2);
            drawingContext.DrawEllipse(Foreground, null, c, r, r);
            // The mark is painted white here; in the library's glyphs it is a cut-out through
            // which the background shows.
            var pen = new Pen(Brushes.White, r / 4);
            if (Kind == PackIconKind.CheckCircle)
            {
                drawingContext.DrawLine(pen, c + new Vector(-r * 0.45, 0), c + new Vector(-r * 0.1, r * 0.35));
                drawingContext.DrawLine(pen, c + new Vector(-r * 0.1, r * 0.35), c + new Vector(r * 0.5, -r * 0.3));
            }
            else
            {
                drawingContext.DrawLine(pen, c + new Vector(-r * 0.4, -r * 0.4), c + new Vector(r * 0.4, r * 0.4));
                drawingContext.DrawLine(pen, c + new Vector(-r * 0.4, r * 0.4), c + new Vector(r * 0.4, -r * 0.4));
            }
        }
    }
}
