// Test-only shim: a layout grid a window names (the Join dialog's first layout); nothing is laid out here.
namespace System.Windows.Controls
{
    public class Grid : Panel { }
}
