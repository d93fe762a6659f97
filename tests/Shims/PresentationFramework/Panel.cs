// Test-only shim: the base of WPF's layout panels (Grid, StackPanel) a window's named parts are; nothing is laid out here.
namespace System.Windows.Controls
{
    public abstract class Panel : FrameworkElement { }
}
