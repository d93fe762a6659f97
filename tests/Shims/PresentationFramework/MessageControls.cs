// Test-only shim: the controls a message window's constructor reaches (its buttons and the scroller of a long text), with
// real WPF's names and members; nothing is drawn.
namespace System.Windows
{
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
}

namespace System.Windows.Controls
{
    public enum ScrollBarVisibility { Disabled, Auto, Hidden, Visible }

    public class Control : FrameworkElement
    {
        public Media.Brush Background { get; set; }

        public VerticalAlignment VerticalContentAlignment { get; set; } = VerticalAlignment.Top;
    }

    public class ContentControl : Control
    {
        public object Content { get; set; }
    }

    public class Button : Primitives.ButtonBase { }

    public class ScrollViewer : ContentControl
    {
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; } = ScrollBarVisibility.Visible;
    }
}
