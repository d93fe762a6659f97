// Test-only shim: the main window's Loaded and Closing, which the main view model hooks. A test
// raises Loaded (RaiseEvent) as the window's loading would; no window closes here.
namespace System.Windows
{
    public partial class FrameworkElement
    {
        public static readonly RoutedEvent LoadedEvent = EventManager.RegisterRoutedEvent("Loaded", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(FrameworkElement));

        public event RoutedEventHandler Loaded { add => AddHandler(LoadedEvent, value, false); remove => RemoveHandler(LoadedEvent, value); }
    }

    public partial class Window
    {
        public event ComponentModel.CancelEventHandler Closing;
    }
}
