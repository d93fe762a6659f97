// Stand-in for Syncfusion.Pdf: the program's files import these namespaces and use none of their types, so each holds only a marker that lets the import resolve.
namespace Syncfusion.Pdf
{
    internal static class NamespaceMarker
    {
    }
}

namespace Syncfusion.Pdf.Graphics
{
    internal static class NamespaceMarker
    {
    }
}

namespace Syncfusion.Pdf.Grid
{
    internal static class NamespaceMarker
    {
    }
}

namespace Syncfusion.Pdf.Parsing
{
    internal static class NamespaceMarker
    {
    }
}

namespace Syncfusion.Windows.PdfConverter
{
    internal static class NamespaceMarker
    {
    }
}
