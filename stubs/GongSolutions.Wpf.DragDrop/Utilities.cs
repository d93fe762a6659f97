// Stand-in for the GongSolutions.Wpf.DragDrop library: the .Utilities namespace, which files import but take no type from.
namespace GongSolutions.Wpf.DragDrop.Utilities
{
    internal static class NamespaceAnchor
    {
    }
}
