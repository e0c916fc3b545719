// Stand-in for WPF's PresentationCore under Mono, which has no WPF: the brush, colour and visibility
// types that LineView classes hold in fields, so that Mono can load those classes.
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public enum Visibility { Visible, Hidden, Collapsed }
}

namespace System.Windows.Media
{
    public abstract class Brush
    {
    }

    public struct Color
    {
        public byte A, R, G, B;

        public static Color FromRgb(byte r, byte g, byte b) => new Color { A = 255, R = r, G = g, B = b };
    }

    public static class Colors
    {
        public static Color LightCoral => Color.FromRgb(0xF0, 0x80, 0x80);
        public static Color LightGreen => Color.FromRgb(0x90, 0xEE, 0x90);
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color) => Color = color;

        public Color Color { get; }
    }
}
