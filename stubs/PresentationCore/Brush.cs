// Stand-in for WPF's PresentationCore under Mono, which has no WPF: the brush type that LineView
// classes hold in fields, so that Mono can load those classes.
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows.Media
{
    public abstract class Brush
    {
    }
}

namespace System.Windows.Media
{
    public struct Color
    {
    }

    public static class Colors
    {
        public static Color LightGreen => new Color();
        public static Color LightBlue => new Color();
        public static Color Yellow => new Color();
        public static Color Pink => new Color();
    }
}
