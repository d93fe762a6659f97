/*
 * Holds one assignment's date, role ID, position, display name and Duty model as observable
 * properties; each setter stores a new value and raises a change notification carrying the
 * property's name, so anything listening to this object sees the update.
 */
using NWS_Desktop.Models;
using MicroMvvm;
using System;
using System.Windows;

internal sealed class DutyAssignment : ObservableObject
{
    private DateTime _date;
    private int _roleID;
    private int _position;
    private string _displayName;
    private NWS_Desktop.Models.Duty _duty;

    public DutyAssignment() { }

    public DateTime Date
    {
        get { return _date; }
        // The inequality guard skips the notification when the same value is assigned again, so
        // listeners hear only of real changes; all five setters follow this pattern.
        set { if (_date != value) { _date = value; RaisePropertyChanged(nameof(Date)); } }
    }

    public int RoleID
    {
        get { return _roleID; }
        set { if (_roleID != value) { _roleID = value; RaisePropertyChanged(nameof(RoleID)); } }
    }

    public int Position
    {
        get { return _position; }
        set { if (_position != value) { _position = value; RaisePropertyChanged(nameof(Position)); } }
    }

    public string DisplayName
    {
        get { return _displayName; }
        set { if (_displayName != value) { _displayName = value; RaisePropertyChanged(nameof(DisplayName)); } }
    }

    public NWS_Desktop.Models.Duty Duty
    {
        get { return _duty; }
        set { if (_duty != value) { _duty = value; RaisePropertyChanged(nameof(Duty)); } }
    }
}
