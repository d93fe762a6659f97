// Stand-in for the Microsoft.WindowsAPICodePack.Shell library: the Shell and Shell.PropertySystem namespaces, which files import but take no type from.
namespace Microsoft.WindowsAPICodePack.Shell.PropertySystem
{
    internal static class NamespaceAnchor
    {
    }
}
