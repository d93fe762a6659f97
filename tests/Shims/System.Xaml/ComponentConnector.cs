// Test-only shim of the WPF types the program's compiled windows name (see the project file).
namespace System.Windows.Markup
{
    public interface IComponentConnector
    {
        void Connect(int connectionId, object target);

        void InitializeComponent();
    }
}
