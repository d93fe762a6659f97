// Test-only shim: how a window sizes itself to its content (a dialog's rename layout follows its height).
namespace System.Windows
{
    public enum SizeToContent { Manual, Width, Height, WidthAndHeight }
}
