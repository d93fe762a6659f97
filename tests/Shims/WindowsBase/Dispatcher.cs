// Test-only shim of the WPF types the program's data classes load (see the project file).
namespace System.Windows.Threading
{
    public class DispatcherObject
    {
        public Dispatcher Dispatcher { get; } = new Dispatcher();
    }

    /// <summary>The tests have no UI thread: work handed over runs at once on the caller's thread.</summary>
    public class Dispatcher
    {
        public void Invoke(Action callback) => callback();
    }
}
