// Stand-in for the WPF.EventCalendar library: namespaces that files import but take no type from.
namespace WPF.EventCalendar.Controls
{
    internal static class NamespaceAnchor
    {
    }
}

namespace WPF.EventCalendar.Models
{
    internal static class NamespaceAnchor
    {
    }
}

namespace WPF.EventCalendar.Business_Objects
{
    internal static class NamespaceAnchor
    {
    }
}

namespace WPFCalendar
{
    internal static class NamespaceAnchor
    {
    }
}
