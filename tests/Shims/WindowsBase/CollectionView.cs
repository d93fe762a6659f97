// Test-only shim of the WPF types the program's screens load (see the project file).
namespace System.ComponentModel
{
    public interface ICollectionView
    {
        Predicate<object> Filter { get; set; }

        Collections.ObjectModel.ObservableCollection<GroupDescription> GroupDescriptions { get; }

        void Refresh();
    }
}

namespace System.Windows
{
    /// <summary>An object that can be made read-only (a map image); here it only says so.</summary>
    public abstract class Freezable : Threading.DispatcherObject
    {
        public bool IsFrozen { get; private set; }

        public void Freeze() => IsFrozen = true;
    }
}
