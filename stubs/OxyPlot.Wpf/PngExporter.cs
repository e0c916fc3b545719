// Stand-in for OxyPlot.Wpf, which is not served here: only the members LineView calls.
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace OxyPlot.Wpf
{
    public class PngExporter
    {
        public int Width { get; set; } = 700;
        public int Height { get; set; } = 400;
        public OxyColor Background { get; set; } = OxyColors.White;

        public void Export(IPlotModel model, Stream stream)
        {
            var visual = new DrawingVisual();
            using (DrawingContext drawingContext = visual.RenderOpen())
            {
                drawingContext.DrawRectangle(WpfRenderContext.ToBrush(Background), null, new Rect(0, 0, Width, Height));
                model.Update(true);
                model.Render(new WpfRenderContext(drawingContext), Width, Height);
            }
            // Resolution is fixed at 96 dpi here; OxyPlot's exporter has a Resolution setting.
            var bitmap = new RenderTargetBitmap(Width, Height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            encoder.Save(stream);
        }
    }
}
