// Test-only shim: the mouse event the program's dialog windows handle (they load; none opens here).
namespace System.Windows.Input
{
    public class MouseButtonEventArgs : EventArgs { }
}
