// Test-only shim: the view a screen refreshes over the list it shows; no list shows here, so a
// refresh has nothing to redraw.
namespace System.Windows.Data
{
    public class CollectionViewSource
    {
        public static ComponentModel.ICollectionView GetDefaultView(object source) => source == null ? null : new ListView();

        private sealed class ListView : ComponentModel.ICollectionView
        {
            public Predicate<object> Filter { get; set; }

            public Collections.ObjectModel.ObservableCollection<ComponentModel.GroupDescription> GroupDescriptions { get; } = new();

            public void Refresh() { }
        }
    }
}
