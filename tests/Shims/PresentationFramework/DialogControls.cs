// Test-only shim: the buttons and scroll viewer a message dialog's constructor sets (its XAML does
// not load here, so they hold only what the code sets).
namespace System.Windows
{
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
}

namespace System.Windows.Controls
{
    public enum ScrollBarVisibility { Disabled, Auto, Hidden, Visible }

    public class Control : FrameworkElement
    {
        public VerticalAlignment VerticalContentAlignment { get; set; } = VerticalAlignment.Top;
    }

    public class Button : Control { }

    public class ScrollViewer : Control
    {
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; } = ScrollBarVisibility.Visible;
    }
}
