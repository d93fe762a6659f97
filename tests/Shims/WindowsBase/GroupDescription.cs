// Test-only shim: how a collection view groups its items (a screen groups its weeks by month).
using System.Collections.ObjectModel;
using System.Globalization;

namespace System.ComponentModel
{
    public abstract class GroupDescription
    {
        public ObservableCollection<object> GroupNames { get; } = new();

        public abstract object GroupNameFromItem(object item, int level, CultureInfo culture);

        public virtual bool NamesMatch(object groupName, object itemName) => Equals(groupName, itemName);
    }
}
