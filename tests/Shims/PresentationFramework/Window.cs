// Test-only shim of the WPF types the program's data classes load (see the project file).
namespace System.Windows
{
    /// <summary>Named by screens' error paths; no window opens in the tests.</summary>
    public class FrameworkElement : Threading.DispatcherObject
    {
        public object DataContext { get; set; }
    }

    public class Window : FrameworkElement
    {
        public Window Owner { get; set; }

        public bool? DialogResult { get; set; }

        public bool? ShowDialog() => throw new InvalidOperationException("A window was opened in a test.");
    }
}
