// Test-only shim: the named controls a message dialog's constructor reaches (its buttons and scrolling text).
namespace System.Windows
{
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
}

namespace System.Windows.Controls
{
    public enum ScrollBarVisibility { Disabled, Auto, Hidden, Visible }

    public class Control : FrameworkElement
    {
        public VerticalAlignment VerticalContentAlignment { get; set; }
    }

    public class ContentControl : Control { }

    public class Button : ContentControl { }

    public class ScrollViewer : ContentControl
    {
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }
    }
}
