// Stand-in for Syncfusion.XlsIO: the program's files import this namespace and use none of its types, so it holds only a marker that lets the import resolve.
namespace Syncfusion.XlsIO
{
    internal static class NamespaceMarker
    {
    }
}
