// Test-only shim of the command manager the program's commands notify (nothing listens here), and
// the mouse event the program's dialog windows handle (they load; none opens here).
namespace System.Windows.Input
{
    public static class CommandManager
    {
        public static event EventHandler RequerySuggested { add { } remove { } }

        public static void InvalidateRequerySuggested() { }
    }

    public class MouseButtonEventArgs : EventArgs { }
}
