// Stand-in for the MicroMvvm library: base class that raises PropertyChanged.
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MicroMvvm
{
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raises PropertyChanged for the named property (the caller's name when left out).</summary>
        public void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
