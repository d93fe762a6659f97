// Stand-in for the LiveCharts library (core): the LiveCharts.Dtos namespace, which a file imports but takes no type from.
namespace LiveCharts.Dtos
{
    internal static class NamespaceAnchor
    {
    }
}
