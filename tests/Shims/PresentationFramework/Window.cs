// Test-only shim of the WPF window the screens' commands name (their dialogs): no window opens here.
namespace System.Windows
{
    public class FrameworkElement : Threading.DispatcherObject
    {
        public object DataContext { get; set; }
    }

    /// <summary>No one is there to answer: a dialog shown in a test fails it.</summary>
    public class Window : FrameworkElement
    {
        public Window Owner { get; set; }

        public bool? DialogResult { get; set; }

        public bool? ShowDialog() => throw new InvalidOperationException(GetType().Name);
    }
}
