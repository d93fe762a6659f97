/*
 * One numbered position in a public witnessing shift, holding the assigned person and a key-person
 * flag.
 */
using MicroMvvm;
using System;

namespace NWS_Desktop.Models
{
    public class PublicWitnessingPosition : ObservableObject
    {
        public int Position { get; set; }
        public bool KeyPerson { get; set; }
        public int PersonID { get; set; }
        public string PersonName
        {
            get { return _personName; }
            set
            {
                if (_personName != value)
                {
                    _personName = value;
                    RaisePropertyChanged();
                    // HasPerson is computed from PersonName, so its change is raised here as well.
                    // Without it, bindings to HasPerson would keep a stale value.
                    RaisePropertyChanged("HasPerson");
                }
            }
        }
        private string _personName;
        public bool HasPerson
        {
            // A null name and an empty name both count as no person.
            get { return (!String.IsNullOrEmpty(PersonName)); }
        }
    }
}
