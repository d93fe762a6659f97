/*
 * A bindable name-and-selection pair: setting either property stores the value and raises a change
 * notification so bound views refresh.
 */
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;

internal sealed class SelectableItem : ObservableObject
{
    public SelectableItem()
    {
    }

    //Constructor
    public SelectableItem(string name, bool isSelected)
    {
        Name = name;
        IsSelected = isSelected;
    }

    //Properties
    private string name;
    public string Name
    {
        get { return name; }
        set
        {
            name = value;
            // The property name passed here comes from the string resolver, so it must resolve to
            // the bound property's name.
            RaisePropertyChanged(StringResolver.GetString(-280931618));
        }
    }

    private bool isSelected;
    public bool IsSelected
    {
        get { return isSelected; }
        set
        {
            isSelected = value;
            RaisePropertyChanged(StringResolver.GetString(-280759511));
        }
    }
}
