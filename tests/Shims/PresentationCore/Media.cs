// Test-only shim of the WPF types the program's data classes load (see the project file).
namespace System.Windows
{
    public enum Visibility { Visible, Hidden, Collapsed }
}

namespace System.Windows.Media
{
    public abstract class Brush { }

    public class BrushConverter : System.ComponentModel.TypeConverter { }

    public sealed class SolidColorBrush : Brush { }

    public static class Brushes
    {
        public static SolidColorBrush Black { get; } = new SolidColorBrush();

        public static SolidColorBrush White { get; } = new SolidColorBrush();

        public static SolidColorBrush Transparent { get; } = new SolidColorBrush();
    }
}
