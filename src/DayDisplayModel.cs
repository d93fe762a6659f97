/*
 * Holds one day's date, its display text and the role view models shown for it, and notifies bound
 * views when any of these is replaced.
 */
using MicroMvvm;
using System;
using System.Collections.Generic;

internal sealed class DayDisplayModel : ObservableObject
{
    private DateTime _date;
    private string _displayDate;
    private List<RoleViewModel> _roleDisplays = new List<RoleViewModel>();
    public DayDisplayModel()
    {
    }
    public DateTime Date
    {
        get { return _date; }
        set { if (_date != value) { _date = value; base.RaisePropertyChanged(StringResolver.GetString(-280950048)); } }
    }
    public string DisplayDate
    {
        get { return _displayDate; }
        set { if (_displayDate != value) { _displayDate = value; base.RaisePropertyChanged(StringResolver.GetString(-280696931)); } }
    }
    public List<RoleViewModel> RoleDisplays
    {
        get { return _roleDisplays; }
        // The comparison is by reference, so adding to or removing from the current list raises no
        // notification; only assigning a different list does.
        set { if (_roleDisplays != value) { _roleDisplays = value; base.RaisePropertyChanged(StringResolver.GetString(-280719249)); } }
    }
}
