// Stand-in for Spire.Doc: namespaces the files import without using any of their types; each holds only a marker so the import resolves.
namespace Spire.Doc.Tables
{
    internal static class NamespaceMarker
    {
    }
}

namespace Spire.Doc.Reporting
{
    internal static class NamespaceMarker
    {
    }
}

namespace Spire.Doc.Fields.Shapes
{
    internal static class NamespaceMarker
    {
    }
}
