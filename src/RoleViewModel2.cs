/*
 * Holds a role's ID, name and list of position entries as bindable properties. A setter raises a
 * change notification, with a resolved property name, only when it receives a different value.
 */
using MicroMvvm;
using System.Collections.Generic;

internal sealed class RoleViewModel2 : ObservableObject
{
    private int roleID;
    private string roleName;
    /// <summary>
    /// Starts as an empty list, so PositionDisplays is not null until it is replaced.
    /// </summary>
    private List<RoleAssignmentViewModel> positionDisplays = new List<RoleAssignmentViewModel>();

    public int RoleID
    {
        get { return roleID; }
        set
        {
            if (roleID != value)
            {
                roleID = value;
                RaisePropertyChanged(StringResolver.GetString(-280719240));
            }
        }
    }

    public string RoleName
    {
        get { return roleName; }
        set
        {
            if (roleName != value)
            {
                roleName = value;
                RaisePropertyChanged(StringResolver.GetString(-280719281));
            }
        }
    }

    public List<RoleAssignmentViewModel> PositionDisplays
    {
        get { return positionDisplays; }
        set
        {
            // The list is compared by reference, so adding or removing items in place raises no
            // notification, and only assigning another list does.
            if (positionDisplays != value)
            {
                positionDisplays = value;
                RaisePropertyChanged(StringResolver.GetString(-280719268));
            }
        }
    }
}
