// Test-only shim: what WPF's buttons share: the Click event, which a test raises (RaiseEvent with ClickEvent) as a
// user's click does; its handlers, wired by the window's compiled layout, run.
namespace System.Windows.Controls.Primitives
{
    public abstract class ButtonBase : ContentControl
    {
        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ButtonBase));

        public event RoutedEventHandler Click { add => AddHandler(ClickEvent, value); remove => RemoveHandler(ClickEvent, value); }
    }
}
