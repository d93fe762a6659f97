// Test-only shim: a stacking panel a window names (the Join dialog's names side by side); nothing is laid out here.
namespace System.Windows.Controls
{
    public class StackPanel : Panel { }
}
