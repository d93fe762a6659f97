// Stand-in for Syncfusion WPF assemblies (not the vendor's libraries): namespaces the program's files
// import without using a type from them. Each needs one type so that the using directives compile.
namespace Syncfusion.Windows.Controls
{
    /// <summary>Only makes the namespace exist; nothing in the program uses it.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace Syncfusion.Windows.Controls.Input
{
    /// <summary>Only makes the namespace exist; nothing in the program uses it.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace Syncfusion.Windows.Controls.Grid
{
    /// <summary>Only makes the namespace exist; nothing in the program uses it.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace Syncfusion.UI.Xaml.Grid
{
    /// <summary>Only makes the namespace exist; nothing in the program uses it.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace Syncfusion.UI.Xaml.TreeGrid
{
    /// <summary>Only makes the namespace exist; nothing in the program uses it.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace Syncfusion.UI.Xaml.Scheduler
{
    /// <summary>Only makes the namespace exist; nothing in the program uses it.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace Syncfusion.Tools.Controls
{
    /// <summary>Only makes the namespace exist; nothing in the program uses it.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace Syncfusion.Data
{
    /// <summary>Only makes the namespace exist; nothing in the program uses it.</summary>
    public static class NamespaceMarker
    {
    }
}
