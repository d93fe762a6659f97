// Test-only shim: the base of WPF's one-child elements (Border); nothing is drawn here.
namespace System.Windows.Controls
{
    public class Decorator : FrameworkElement { }
}
