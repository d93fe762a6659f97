// Test-only shim: the base of WPF's elements, whose values a window's code clears (a dialog's fixed height). No
// property values are kept here, so clearing one leaves nothing to clear.
namespace System.Windows
{
    public class DependencyObject : Threading.DispatcherObject
    {
        public void ClearValue(DependencyProperty dp) => ArgumentNullException.ThrowIfNull(dp);
    }
}
