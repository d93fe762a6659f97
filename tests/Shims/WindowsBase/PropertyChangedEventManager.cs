// Test-only shim of WPF's weak listener to one property's change notices: it holds the handler's
// object weakly, and stops listening once that object is gone.
using System.Reflection;

namespace System.ComponentModel
{
    public class PropertyChangedEventManager
    {
        /// <summary>An empty name listens to every property; a notice with an empty name reaches every listener.</summary>
        public static void AddHandler(INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> handler, string propertyName)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            if (handler == null) throw new ArgumentNullException(nameof(handler));
            var target = new WeakReference(handler.Target);
            bool isStatic = handler.Target == null;
            MethodInfo method = handler.Method;
            PropertyChangedEventHandler listener = null;
            listener = (sender, e) =>
            {
                if (!string.IsNullOrEmpty(propertyName) && !string.IsNullOrEmpty(e.PropertyName) && e.PropertyName != propertyName) return;
                object instance = target.Target;
                if (!isStatic && instance == null)
                {
                    source.PropertyChanged -= listener;
                    return;
                }
                method.Invoke(instance, new object[] { sender, e });
            };
            source.PropertyChanged += listener;
        }
    }
}
