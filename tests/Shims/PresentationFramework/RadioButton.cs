// Test-only shim: one choice of a group (the Join dialog's primary or guest circuit); checking it raises Checked.
namespace System.Windows.Controls
{
    public class RadioButton : Primitives.ToggleButton { }
}
