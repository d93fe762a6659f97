// Test-only shim: a border a window names (the Join dialog's rename panel); nothing is drawn here.
namespace System.Windows.Controls
{
    public class Border : Decorator { }
}
