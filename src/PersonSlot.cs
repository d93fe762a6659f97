/*
 * Holds one numbered position in a duty list: its place, whether it is a key slot, and the
 * assigned person's ID and name. Only PersonName notifies bindings, and it also raises HasPerson,
 * which is true when the name is neither null nor empty.
 */
using System;
using MicroMvvm;

public sealed class PersonSlot : ObservableObject
{
    #region "Properties"

    private int _Position;
    public int Position
    {
        get { return _Position; }
        set
        {
            _Position = value;
        }
    }

    private bool _KeyPerson;
    public bool KeyPerson
    {
        get { return _KeyPerson; }
        set
        {
            _KeyPerson = value;
        }
    }

    private int _PersonID;
    public int PersonID
    {
        get { return _PersonID; }
        set
        {
            _PersonID = value;
        }
    }

    private string _PersonName;
    public string PersonName
    {
        get { return _PersonName; }
        set
        {
            if (_PersonName != value)
            {
                _PersonName = value;
                RaisePropertyChanged("PersonName");
                RaisePropertyChanged("HasPerson");
            }
        }
    }

    public bool HasPerson
    {
        get
        {
            // A new slot has a null name, so HasPerson starts false.
            return !String.IsNullOrEmpty(this.PersonName);
        }
    }
    #endregion
}
