// Test-only shim of the WPF types the program's data classes load (see the project file).
namespace System.Windows
{
    public enum WindowState { Normal, Minimized, Maximized }

    public class StartupEventArgs : EventArgs { }

    public class ExitEventArgs : EventArgs { }

    public enum MessageBoxButton { OK, OKCancel, YesNoCancel = 3, YesNo }

    public enum MessageBoxImage { None, Error = 16, Question = 32, Warning = 48, Information = 64 }

    public enum MessageBoxResult { None, OK, Cancel, Yes = 6, No }

    [Flags]
    public enum MessageBoxOptions { None, DefaultDesktopOnly = 0x20000 }

    /// <summary>No one is there to answer: a message shown in a test fails it.</summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options) =>
            throw new InvalidOperationException(messageBoxText);
    }

    /// <summary>The tests' application: no window, and its dispatcher runs work at once.</summary>
    public class Application : Threading.DispatcherObject
    {
        public static Application Current { get; } = new Application();

        public Window MainWindow { get; set; }

        /// <summary>A window's XAML: nothing to load, as no window shows here.</summary>
        public static void LoadComponent(object component, Uri resourceLocator) { }

        protected virtual void OnStartup(StartupEventArgs e) { }

        protected virtual void OnExit(ExitEventArgs e) { }
    }
}
