// Stand-in for the MicroMvvm library: base class that raises PropertyChanged.
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace MicroMvvm
{
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the named property (the caller's name when left out). A name that
        /// is no property of this object (the program names many by hidden strings) is raised as given,
        /// then once more for all properties (the empty name), so every binding reads its value again.
        /// </summary>
        public void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            if (!string.IsNullOrEmpty(propertyName) && GetType().GetMember(propertyName, MemberTypes.Property, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).Length == 0)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
            }
        }
    }
}
