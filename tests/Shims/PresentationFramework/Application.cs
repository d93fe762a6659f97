// Test-only shim of the WPF types the program's data classes load (see the project file).
namespace System.Windows
{
    public enum WindowState { Normal, Minimized, Maximized }

    public class StartupEventArgs : EventArgs { }

    public class ExitEventArgs : EventArgs { }

    /// <summary>No WPF application runs in the tests: Current is always null.</summary>
    public class Application
    {
        public static Application Current => null;

        protected virtual void OnStartup(StartupEventArgs e) { }

        protected virtual void OnExit(ExitEventArgs e) { }
    }
}
