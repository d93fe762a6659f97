/*
 * Holds one role assignment for data binding: its role ID, position, display name and duty. Each
 * setter stores the new value and raises a property-changed notification only when it differs from
 * the stored one, so assigning an equal value updates nothing.
 */
#nullable disable
using MicroMvvm;
using NWS_Desktop.Models;

internal sealed class RoleAssignmentViewModel : ObservableObject
{
    private int roleID;
    public int RoleID
    {
        get => roleID;
        set
        {
            if (roleID != value)
            {
                roleID = value;
                RaisePropertyChanged(nameof(RoleID));
            }
        }
    }

    private int position;
    public int Position
    {
        get => position;
        set
        {
            if (position != value)
            {
                position = value;
                RaisePropertyChanged(nameof(Position));
            }
        }
    }

    private string displayName;
    public string DisplayName
    {
        get => displayName;
        set
        {
            // Strings compare by value here, so an equal string raises no notification, while null
            // and empty count as different.
            if (displayName != value)
            {
                displayName = value;
                RaisePropertyChanged(nameof(DisplayName));
            }
        }
    }

    private Duty duty;
    public Duty Duty
    {
        get => duty;
        set
        {
            if (duty != value)
            {
                duty = value;
                RaisePropertyChanged(nameof(Duty));
            }
        }
    }
}
