// Test-only shim: what the import result window's constructor reaches (its size and place, its read-only box and the
// binding of the box's text), with real WPF's names and members. A binding set in code is kept on its element, so a test
// reads what the box shows through it (BindingOperations.GetBinding), as WPF would; nothing is drawn.
namespace System.Windows
{
    public enum WindowStartupLocation { Manual, CenterScreen, CenterOwner }

    public partial class Window
    {
        public WindowStartupLocation WindowStartupLocation { get; set; }
    }

    public partial class FrameworkElement
    {
        internal readonly Collections.Generic.Dictionary<DependencyProperty, Data.BindingBase> Bindings = new();

        public double Width { get; set; }

        public double Height { get; set; }

        public Data.BindingExpressionBase SetBinding(DependencyProperty dp, Data.BindingBase binding)
        {
            Bindings[dp ?? throw new ArgumentNullException(nameof(dp))] = binding ?? throw new ArgumentNullException(nameof(binding));
            return new Data.BindingExpressionBase();
        }
    }

    public sealed class PropertyPath
    {
        public PropertyPath(string path, params object[] pathParameters) => Path = path;

        public string Path { get; set; }
    }
}

namespace System.Windows.Controls.Primitives
{
    public abstract class TextBoxBase : Control
    {
        public bool IsReadOnly { get; set; }

        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; } = ScrollBarVisibility.Hidden;
    }
}

namespace System.Windows.Data
{
    public enum BindingMode { TwoWay, OneWay, OneTime, OneWayToSource, Default }

    public abstract class BindingBase { }

    public class Binding : BindingBase
    {
        public Binding(string path) => Path = new PropertyPath(path);

        public PropertyPath Path { get; set; }

        public BindingMode Mode { get; set; } = BindingMode.Default;
    }

    public class BindingExpressionBase
    {
        internal BindingExpressionBase() { }
    }

    public static class BindingOperations
    {
        public static Binding GetBinding(DependencyObject target, DependencyProperty dp) =>
            target is FrameworkElement element && element.Bindings.TryGetValue(dp, out BindingBase binding) ? binding as Binding : null;
    }
}
