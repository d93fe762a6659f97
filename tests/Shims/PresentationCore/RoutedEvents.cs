// Test-only shim of WPF's routed events: an element keeps the handlers added for each event and
// RaiseEvent calls them, as WPF does for an element with no parent (no tree is built here).
using System.Collections.Generic;

namespace System.Windows
{
    public enum RoutingStrategy { Tunnel, Bubble, Direct }

    public sealed class RoutedEvent
    {
        internal RoutedEvent(string name, RoutingStrategy routingStrategy, Type handlerType, Type ownerType)
        {
            Name = name;
            RoutingStrategy = routingStrategy;
            HandlerType = handlerType;
            OwnerType = ownerType;
        }

        public string Name { get; }

        public RoutingStrategy RoutingStrategy { get; }

        public Type HandlerType { get; }

        public Type OwnerType { get; }

        public override string ToString() => Name;
    }

    public static class EventManager
    {
        public static RoutedEvent RegisterRoutedEvent(string name, RoutingStrategy routingStrategy, Type handlerType, Type ownerType) =>
            new RoutedEvent(name ?? throw new ArgumentNullException(nameof(name)), routingStrategy, handlerType ?? throw new ArgumentNullException(nameof(handlerType)), ownerType ?? throw new ArgumentNullException(nameof(ownerType)));
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
        public RoutedEventArgs() { }

        public RoutedEventArgs(RoutedEvent routedEvent) => RoutedEvent = routedEvent;

        public RoutedEventArgs(RoutedEvent routedEvent, object source)
        {
            RoutedEvent = routedEvent;
            Source = OriginalSource = source;
        }

        public RoutedEvent RoutedEvent { get; set; }

        public bool Handled { get; set; }

        public object Source { get; set; }

        public object OriginalSource { get; private set; }

        internal void SetSources(object source)
        {
            Source ??= source;
            OriginalSource ??= source;
        }

        protected virtual void InvokeEventHandler(Delegate genericHandler, object genericTarget)
        {
            if (genericHandler is RoutedEventHandler handler) handler(genericTarget, this);
            else genericHandler.DynamicInvoke(genericTarget, this);
        }

        internal void Invoke(Delegate handler, object target) => InvokeEventHandler(handler, target);
    }

    public partial class UIElement
    {
        private readonly Dictionary<RoutedEvent, List<(Delegate Handler, bool HandledEventsToo)>> handlers = new();

        public static readonly RoutedEvent PreviewMouseDownEvent = EventManager.RegisterRoutedEvent("PreviewMouseDown", RoutingStrategy.Tunnel, typeof(Input.MouseButtonEventHandler), typeof(UIElement));

        public event Input.MouseButtonEventHandler PreviewMouseDown { add => AddHandler(PreviewMouseDownEvent, value, false); remove => RemoveHandler(PreviewMouseDownEvent, value); }

        public void AddHandler(RoutedEvent routedEvent, Delegate handler) => AddHandler(routedEvent, handler, false);

        public void AddHandler(RoutedEvent routedEvent, Delegate handler, bool handledEventsToo)
        {
            if (routedEvent == null) throw new ArgumentNullException(nameof(routedEvent));
            if (handler == null) throw new ArgumentNullException(nameof(handler));
            if (!routedEvent.HandlerType.IsInstanceOfType(handler)) throw new ArgumentException("Handler type is mismatched.", nameof(handler));
            if (!handlers.TryGetValue(routedEvent, out var list)) handlers[routedEvent] = list = new();
            list.Add((handler, handledEventsToo));
        }

        public void RemoveHandler(RoutedEvent routedEvent, Delegate handler)
        {
            if (routedEvent == null) throw new ArgumentNullException(nameof(routedEvent));
            if (handler == null) throw new ArgumentNullException(nameof(handler));
            if (!handlers.TryGetValue(routedEvent, out var list)) return;
            int index = list.FindLastIndex(a => a.Handler == handler);
            if (index >= 0) list.RemoveAt(index);
        }

        public void RaiseEvent(RoutedEventArgs e)
        {
            if (e == null) throw new ArgumentNullException(nameof(e));
            if (e.RoutedEvent == null) throw new InvalidOperationException("RoutedEventArgs must have a non-null RoutedEvent associated with it.");
            e.SetSources(this);
            if (!handlers.TryGetValue(e.RoutedEvent, out var list)) return;
            // The handlers present when the event is raised run, even those removed by an earlier one.
            foreach (var (handler, handledEventsToo) in list.ToArray())
            {
                if (!e.Handled || handledEventsToo) e.Invoke(handler, this);
            }
        }
    }
}

namespace System.Windows.Input
{
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
}
