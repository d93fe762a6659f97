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

        public static MessageBoxResult Show(string messageBoxText) => throw new InvalidOperationException(messageBoxText);

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon) =>
            throw new InvalidOperationException(messageBoxText);
    }

    /// <summary>A style a screen picks from the resources (none are loaded here).</summary>
    public sealed class Style { }

    /// <summary>The tests' application: no window, and its dispatcher runs work at once.</summary>
    public class Application : Threading.DispatcherObject
    {
        public static Application Current { get; } = new Application();

        public Window MainWindow { get; set; }

        /// <summary>
        /// A window's XAML: a URI that names no layout compiled into the program fails as in WPF; else
        /// nothing is read, as no window shows here; its elements are handed to its Connect (see
        /// ComponentConnections), and each other named control the window keeps (a field of a control
        /// type these shims carry) is made empty, as loading would make it.
        /// </summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            ComponentResources.Locate(component, resourceLocator);
            ComponentConnections.Connect(component);
            foreach (var field in component.GetType().GetFields(Reflection.BindingFlags.Instance | Reflection.BindingFlags.NonPublic | Reflection.BindingFlags.Public))
            {
                Type type;
                try { type = field.FieldType; } catch (TypeLoadException) { continue; } // a control no shim carries
                if (typeof(UIElement).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null && field.GetValue(component) == null)
                    field.SetValue(component, Activator.CreateInstance(type));
            }
        }

        /// <summary>No resources are loaded here: every key finds nothing.</summary>
        public object TryFindResource(object resourceKey) => null;

        protected virtual void OnStartup(StartupEventArgs e) { }

        protected virtual void OnExit(ExitEventArgs e) { }
    }
}
