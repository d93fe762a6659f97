// Test-only shim of the WPF types the program's data classes load (see the project file).
namespace System.Windows.Input
{
    /// <summary>Commands' can-execute notices; there are no controls to ask again here.</summary>
    public static class CommandManager
    {
        public static event EventHandler RequerySuggested;

        public static void InvalidateRequerySuggested() => RequerySuggested?.Invoke(null, EventArgs.Empty);
    }
}
