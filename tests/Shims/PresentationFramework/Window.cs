// Test-only shim: the program's dialog windows load here, and a test answers one the way its user
// would (Window.Answer sets what the dialog's controls bind and gives its result). A dialog no test
// answers fails the test, as no one is there to answer it.
namespace System.Windows
{
    public partial class FrameworkElement : UIElement
    {
        public object DataContext { get; set; }

        public string Name { get; set; }

        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(FrameworkElement));
    }

    public partial class Window : Controls.ContentControl
    {
        /// <summary>The test's answer to the next dialog shown: given the window, it returns the result.</summary>
        public static Func<Window, bool?> Answer { get; set; }

        public Window Owner { get; set; }

        public string Title { get; set; }

        public bool? DialogResult { get; set; }

        public SizeToContent SizeToContent { get; set; }

        public bool? ShowDialog() => Answer != null ? Answer(this) : throw new InvalidOperationException("A test opened the dialog " + GetType().Name);

        public void Close() { }

        protected virtual void OnMouseLeftButtonDown(Input.MouseButtonEventArgs e) { }

        public void DragMove() { }
    }
}
