/*
 * Backs the memorial schedule editor. It reads the memorial schedule, its date, its roles and its
 * duties from the shared NWSDataObject, and turns them into RoleDisplays: one row per role, each
 * holding one entry per position with the person or group assigned to it. Commands add, remove and
 * reorder roles, edit role notes, and assign a duty to a position. The notes and assignment
 * commands open modal dialogs whose DataContext is this view model, so those dialogs read and
 * write state held here, such as SelectedNotes, SelectedAssignToType, SelectUserList, SelectedUser
 * and CustomUserName. Every command that changes roles or duties ends by calling SetRoleDisplays,
 * which rebuilds the rows from the data object.
 */
using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.ScheduleViews;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace NWS_Desktop.ViewModels.ScheduleViewModels
{
    internal class MemorialScheduleViewModel : ObservableObject
    {
        private readonly NWSDataObject _nwsDataObject;

        #region Constructor

        /// <summary>
        /// The constructor builds the role rows first and then the user list. Calling
        /// UpdateSelectUserList here means SelectUserListView is set before any dialog binds to it.
        /// </summary>
        public MemorialScheduleViewModel(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;

            SetRoleDisplays();
            UpdateSelectUserList();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Computed again on every read: the first schedule of type Memorial in SchedulesList, or
        /// null if there is none.
        /// </summary>
        public Schedule? MemorialSchedule => _nwsDataObject.SchedulesList.FirstOrDefault(schedule => schedule.Type == CustomScheduleTypes.Memorial);

        /// <summary>
        /// The earliest of the schedule's selected dates, with the time part removed. The cast to
        /// DateTime? makes FirstOrDefault return null rather than a default date when the schedule
        /// is missing, has no SelectedDates, or has none selected.
        /// </summary>
        public DateTime? MemorialDate =>
            MemorialSchedule?.SelectedDates?
                .OrderBy(selectedDate => selectedDate.Date)
                .Select(selectedDate => (DateTime?)selectedDate.Date)
                .FirstOrDefault()?
                .Date;

        /// <summary>
        /// Taken from the first Memorial congregation event that has both a start date and a start
        /// time. The event's date is not compared with MemorialDate.
        /// </summary>
        public DateTime? MemorialTime =>
            _nwsDataObject.CongregationEventsList
                .FirstOrDefault(x => x.Type == EventTypes.Memorial && x.StartDate.HasValue && x.StartTime.HasValue)?
                .StartTime;

        /// <summary>
        /// True only when there is a memorial schedule, at least one Memorial event with a start
        /// date, and at least one selected date.
        /// </summary>
        public bool HasMemorialSchedule => MemorialSchedule != null && _nwsDataObject.CongregationEventsList.Any(x => x.Type == EventTypes.Memorial && x.StartDate.HasValue) && MemorialDate.HasValue;

        /// <summary>
        /// Joins the long date ("D" format) and the time in the configured format. When
        /// MemorialTime is null, the null concatenates as empty, so the result is the date followed
        /// by a trailing space.
        /// </summary>
        public string MemorialDateTime => !this.HasMemorialSchedule ? ""
            : (MemorialDate!.Value.ToString("D") + " " + MemorialTime?.ToString(_nwsDataObject.Settings.TimeFormat));

        #endregion

        #region Observable Properties

        /// <summary>
        /// A new collection is built on each read, so changes must be signalled by raising Roles.
        /// Roles keep their order from RolesList; they are not sorted by Order. All index-based
        /// commands below use this order.
        /// </summary>
        public ObservableCollection<Role> Roles => MemorialSchedule is null ? new() : new(_nwsDataObject.RolesList.Where(role => role.ScheduleID == MemorialSchedule.ID));

        private Role? _selectedRole;
        /// <summary>
        /// Changing the selection also refreshes SelectedRolePositions and IsRoleSelected, because
        /// both are derived from it.
        /// </summary>
        public Role? SelectedRole
        {
            get { return _selectedRole; }
            set
            {
                if (_selectedRole != value)
                {
                    _selectedRole = value;
                    RaisePropertyChanged(nameof(SelectedRole));
                    RaisePropertyChanged(nameof(SelectedRolePositions));
                    RaisePropertyChanged(nameof(IsRoleSelected));
                }
            }
        }

        public bool IsRoleSelected => SelectedRole is not null;

        /// <summary>
        /// Reads 1 when no role is selected. Setting it writes straight into the selected Role and
        /// then rebuilds the rows, so the number of position entries follows the new count at once.
        /// </summary>
        public int SelectedRolePositions
        {
            get => SelectedRole?.Positions ?? 1;
            set
            {
                if (SelectedRole is null)
                {
                    return;
                }

                if (SelectedRole.Positions == value)
                {
                    return;
                }

                SelectedRole.Positions = value;
                RaisePropertyChanged(nameof(SelectedRolePositions));
                SetRoleDisplays();
            }
        }

        private ObservableCollection<MemorialScheduleRoleDisplay> _roleDisplays = new();

        public ObservableCollection<MemorialScheduleRoleDisplay> RoleDisplays
        {
            get { return _roleDisplays; }
            set
            {
                if (_roleDisplays != value)
                {
                    _roleDisplays = value;
                    RaisePropertyChanged(nameof(RoleDisplays));
                }
            }
        }

        /// <summary>
        /// The three assignee kinds offered by the assignment dialog, each labelled with its
        /// program UI text.
        /// </summary>
        public List<AssignToTypeItem> WeekendAssignmentAssignToTypes => new()
        {
            new AssignToTypeItem() { Type = AssignToTypes.Person, Text = _nwsDataObject.ProgramUI.Person },
            new AssignToTypeItem() { Type = AssignToTypes.FieldServiceGroup, Text = _nwsDataObject.ProgramUI.FieldServiceGroups },
            new AssignToTypeItem() { Type = AssignToTypes.OtherGroup, Text = _nwsDataObject.ProgramUI.OtherGroups }
        };

        private string? _assignmentTitle;

        public string? AssignmentTitle
        {
            get => _assignmentTitle;
            set
            {
                if (_assignmentTitle != value)
                {
                    _assignmentTitle = value;
                    RaisePropertyChanged(nameof(AssignmentTitle));
                }
            }
        }

        private List<SelectUserAssignment> _selectUserList = new();
        public List<SelectUserAssignment> SelectUserList
        {
            get { return _selectUserList; }
            set
            {
                if (_selectUserList != value)
                {
                    _selectUserList = value;
                    RaisePropertyChanged(nameof(SelectUserList));
                }
            }
        }

        private SelectUserAssignment? _selectedUser;
        public SelectUserAssignment? SelectedUser
        {
            get { return _selectedUser; }
            set
            {
                if (_selectedUser != value)
                {
                    _selectedUser = value;
                    RaisePropertyChanged(nameof(SelectedUser));
                }
            }
        }

        private string? _customUserName;

        public string? CustomUserName
        {
            get => _customUserName;
            set
            {
                if (_customUserName != value)
                {
                    _customUserName = value;
                    RaisePropertyChanged(nameof(CustomUserName));
                }
            }
        }

        private AssignToTypes _selectedAssignToType;
        /// <summary>
        /// A change rebuilds SelectUserList, so the dialog shows people or groups to match the
        /// chosen kind.
        /// </summary>
        public AssignToTypes SelectedAssignToType
        {
            get { return _selectedAssignToType; }
            set
            {
                if (_selectedAssignToType != value)
                {
                    _selectedAssignToType = value;
                    RaisePropertyChanged(nameof(SelectedAssignToType));
                    UpdateSelectUserList();
                }
            }
        }

        private string _selectUserSearchText = "";

        /// <summary>
        /// Each change re-runs FilterSelectUserList over the current view, narrowing the visible
        /// entries without rebuilding the list.
        /// </summary>
        public string SelectUserSearchText
        {
            get => _selectUserSearchText;
            set
            {
                if (_selectUserSearchText == value)
                {
                    return;
                }

                _selectUserSearchText = value;
                RaisePropertyChanged(nameof(SelectUserSearchText));
                SelectUserListView?.Refresh();
            }
        }

        /// <summary>
        /// The default collection view over SelectUserList. It is replaced whenever the list is
        /// rebuilt.
        /// </summary>
        public ICollectionView? SelectUserListView { get; private set; }

        /// <summary>
        /// The free-text option always reads false, so assignments go through SelectedUser.
        /// </summary>
        public bool IsFreeTextSelected => false;

        /// <summary>
        /// Holds the notes text while the notes dialog is open. It raises no change notification,
        /// so it must be set before the dialog binds to it.
        /// </summary>
        public string? SelectedNotes { get; set; } = "";

        #endregion

        #region Permissions

        /// <summary>
        /// The shared edit gate for every command: the program registration must not be expired,
        /// and the user needs edit access to congregation events.
        /// </summary>
        private bool CanEditMemorialScheduleExecute()
        {
            return _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.CongregationEventsAccess == ViewAccessTypes.Edit;
        }

        #endregion

        #region Commands

        public ICommand AddRole => new RelayCommand(AddRoleExecute, CanAddRoleExecute);

        private bool CanAddRoleExecute()
        {
            return CanEditMemorialScheduleExecute() && MemorialSchedule is not null;
        }

        private void AddRoleExecute()
        {
            if (!this.CanAddRoleExecute())
            {
                return;
            }

            // The new role goes after the current highest Order. For example, Orders 1, 2 and 5
            // give 6; with no roles the value is 1.
            var nextOrder = Roles.Any() ? Roles.Max(role => role.Order) + 1 : 1;

            // The new role gets the program's name text wrapped in angle brackets as a placeholder
            // name, and one position. It becomes the selection, so the user can rename it or set
            // its positions right away.
            this.SelectedRole = new Role
            {
                ID = _nwsDataObject.RoleNextID(),
                Name = $"<{_nwsDataObject.ProgramUI.Name}>",
                ScheduleID = this.MemorialSchedule!.ID,
                Positions = 1,
                Order = nextOrder
            };

            _nwsDataObject.AddUpdateRole(this.SelectedRole, false);

            this.RaisePropertyChanged(nameof(this.Roles));
            this.SetRoleDisplays();
        }

        public ICommand RemoveRole => new RelayCommand(RemoveRoleExecute, CanRemoveRoleExecute);

        private bool CanRemoveRoleExecute()
        {
            return CanEditMemorialScheduleExecute() && SelectedRole is not null;
        }

        private void RemoveRoleExecute()
        {
            if (!CanRemoveRoleExecute())
            {
                return;
            }

            var roleToDelete = this.SelectedRole!;

            // Deletes the role and then every duty that points to it, on any date. The duties are
            // collected with ToList first, so the loop does not enumerate DutiesList while
            // DeleteDuty may change it.
            _nwsDataObject.DeleteRole(roleToDelete.ID);

            var dutiesToDelete = _nwsDataObject.DutiesList
                .Where(x => x.CustomScheduleRoleID == roleToDelete.ID)
                .ToList();

            foreach (var duty in dutiesToDelete)
            {
                _nwsDataObject.DeleteDuty(duty.ID);
            }

            this.SelectedRole = null;
            // Renumbers the remaining roles 1..n so Order has no gap where the deleted role was.
            // For example, Orders 1, 3 and 4 become 1, 2 and 3.
            this.NormalizeRoleOrders();

            this.RaisePropertyChanged(nameof(this.Roles));
            this.SetRoleDisplays();
        }

        public ICommand MoveRoleUp => new RelayCommand(MoveRoleUpExecute, CanMoveRoleUpExecute);

        private bool CanMoveRoleUpExecute()
        {
            // Enabled only when the selected role is in Roles and is not the first one. IndexOf
            // returns -1 when it is not found, which also fails the test.
            return CanEditMemorialScheduleExecute() && this.SelectedRole is not null && this.Roles.IndexOf(this.SelectedRole) > 0;
        }

        private void MoveRoleUpExecute()
        {
            if (!CanMoveRoleUpExecute())
            {
                return;
            }

            var roles = this.Roles.ToList();
            var currentIndex = roles.IndexOf(this.SelectedRole!);
            var currentRole = roles[currentIndex];
            var previousRole = roles[currentIndex - 1];

            // Swaps the Order values of the selected role and the role just before it in Roles.
            // The objects keep their places in RolesList.
            var swappedOrder = currentRole.Order;
            currentRole.Order = previousRole.Order;
            previousRole.Order = swappedOrder;

            this.RaisePropertyChanged(nameof(this.Roles));
            this.SetRoleDisplays();
            // The selection is restored after the rows are rebuilt, so the selected role stays the
            // one just moved.
            this.SelectedRole = currentRole;
        }

        public ICommand MoveRoleDown => new RelayCommand(MoveRoleDownExecute, CanMoveRoleDownExecute);

        private bool CanMoveRoleDownExecute()
        {
            // The index >= 0 test stops a role that is not in Roles from passing the "not last"
            // check, since -1 would be below Count - 1.
            return this.CanEditMemorialScheduleExecute() && this.SelectedRole is not null && this.Roles.IndexOf(this.SelectedRole) >= 0 && this.Roles.IndexOf(this.SelectedRole) < this.Roles.Count - 1;
        }

        private void MoveRoleDownExecute()
        {
            if (!CanMoveRoleDownExecute())
            {
                return;
            }

            var roles = this.Roles.ToList();
            var currentIndex = roles.IndexOf(this.SelectedRole!);
            var currentRole = roles[currentIndex];
            var nextRole = roles[currentIndex + 1];

            // Mirrors MoveRoleUp, this time swapping Order with the next role in Roles.
            var swappedOrder = currentRole.Order;
            currentRole.Order = nextRole.Order;
            nextRole.Order = swappedOrder;

            this.RaisePropertyChanged(nameof(this.Roles));
            this.SetRoleDisplays();
            this.SelectedRole = currentRole;
        }

        public ICommand EditSelectedNotes => new RelayCommand(EditSelectedNotesExecute, CanEditSelectedNotesExecute);

        private bool CanEditSelectedNotesExecute()
        {
            return this.CanEditMemorialScheduleExecute() && this.SelectedRole is not null;
        }

        private void EditSelectedNotesExecute()
        {
            // Copies the role's notes into SelectedNotes so the dialog can edit them. After
            // ShowDialog returns, the text is written back whatever result the dialog gave.
            this.SelectedNotes = SelectedRole!.Notes;

            var editNotesView = new EditNotesView(SelectedRole.Name)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            editNotesView.ShowDialog();

            this.SelectedRole.Notes = this.SelectedNotes;
        }

        public ICommand SelectDutyUser => new RelayCommand<MemorialSchedulePositionDisplay>(SelectDutyUserExecute, CanSelectDutyUserExecute);

        /// <summary>
        /// Needs a memorial date as well, because the duty is found and created by that date.
        /// </summary>
        private bool CanSelectDutyUserExecute(MemorialSchedulePositionDisplay? selectedPosition)
        {
            return this.CanEditMemorialScheduleExecute()
                && selectedPosition is not null
                && this.MemorialDate.HasValue;
        }

        private void SelectDutyUserExecute(MemorialSchedulePositionDisplay? selectedPosition)
        {
            if (!CanSelectDutyUserExecute(selectedPosition))
            {
                return;
            }

            // The position entry carries only the role ID and the position number. The role is
            // looked up again, and if it is no longer in Roles, nothing happens.
            var role = this.Roles.FirstOrDefault(role => role.ID == selectedPosition!.RoleID);
            if (role is null)
            {
                return;
            }

            this.AssignmentTitle = role.Name;

            // The key for a duty is the date, the role, the position number and the CustomSchedule
            // type. SetRoleDisplays uses the same key, so the duty found here is the one shown in
            // that entry.
            var existingDuty = _nwsDataObject.DutiesList.FirstOrDefault(duty => duty.Date.Date == this.MemorialDate!.Value.Date && duty.CustomScheduleRoleID == selectedPosition!.RoleID && duty.CustomSchedulePosition == selectedPosition.Position && duty.Type == DutyTypes.CustomSchedule);
            if (existingDuty is not null)
            {
                // The setter rebuilds the list only when the kind actually changes. The explicit
                // call below makes sure the list is fresh before the current assignee is matched
                // in it.
                this.SelectedAssignToType = existingDuty.AssignTo;
                this.UpdateSelectUserList();

                if (this.SelectedAssignToType == AssignToTypes.Person)
                {
                    // A person is matched through PersonID, and a group through GroupID. In both
                    // cases the match is against the duty's UserID.
                    this.SelectedUser = this.SelectUserList.FirstOrDefault(x => x.PersonID == existingDuty.UserID);
                }
                else if (this.SelectedAssignToType == AssignToTypes.FieldServiceGroup || this.SelectedAssignToType == AssignToTypes.OtherGroup)
                {
                    this.SelectedUser = this.SelectUserList.FirstOrDefault(x => x.GroupID == existingDuty.UserID);
                }
                else
                {
                    this.SelectedUser = null;
                }

                this.CustomUserName = existingDuty.UserName ?? "";
            }
            else
            {
                // A position with no duty opens with the person list and nothing selected.
                this.SelectedAssignToType = AssignToTypes.Person;
                this.UpdateSelectUserList();
                this.SelectedUser = null;
                this.CustomUserName = "";
            }

            var selectUserView = new SelectUserView
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };

            bool? result = selectUserView.ShowDialog();

            // When the dialog is closed without a true result, the stored duty is left as it was.
            if (result != true)
            {
                this.SelectedUser = null;
                return;
            }

            // Resolves the chosen entry to an ID for the current kind. The value is 0 when nothing
            // is selected or the kind has no list.
            var selectedUserID = this.SelectedAssignToType switch
            {
                AssignToTypes.Person => this.SelectedUser?.PersonID ?? 0,
                AssignToTypes.FieldServiceGroup or AssignToTypes.OtherGroup => this.SelectedUser?.GroupID ?? 0,
                _ => 0
            };

            var keepExistingDuty = false;

            if (existingDuty is not null)
            {
                // A change in assignee, kind or name replaces the duty. When all three match, the
                // duty is kept as it is. For example, an existing duty for person 12 and an empty
                // selection give 0 ≠ 12: the duty is deleted and none is added, which clears the
                // position.
                if (existingDuty.UserID != selectedUserID || existingDuty.AssignTo != this.SelectedAssignToType || (existingDuty.UserName ?? "") != (this.CustomUserName ?? ""))
                {
                    _nwsDataObject.DeleteDuty(existingDuty.ID);
                }
                else
                {
                    keepExistingDuty = true;
                }
            }

            // A new duty is written only when someone was chosen and the old duty was not kept. An
            // ID of 0 therefore means the position is left empty.
            if (selectedUserID != 0 && !keepExistingDuty)
            {
                var newDuty = new Duty
                {
                    ID = _nwsDataObject.DutyNextID(),
                    Date = this.MemorialDate!.Value.Date,
                    Type = DutyTypes.CustomSchedule,
                    AssignTo = this.SelectedAssignToType,
                    UserID = selectedUserID,
                    CustomScheduleRoleID = selectedPosition!.RoleID,
                    CustomSchedulePosition = selectedPosition.Position,
                    UserName = ""
                };

                _nwsDataObject.AddUpdateDuty(newDuty, false);
            }

            // Clears the dialog state so the next position starts fresh, then rebuilds the rows to
            // show the new assignee.
            this.SelectedUser = null;
            this.CustomUserName = "";
            this.SetRoleDisplays();
        }

        public ICommand ClearSelectedUser => new RelayCommand(ClearSelectedUserExecute, CanClearSelectedUserExecute);

        private bool CanClearSelectedUserExecute()
        {
            return CanEditMemorialScheduleExecute() && this.SelectedUser is not null;
        }

        private void ClearSelectedUserExecute()
        {
            if (!CanClearSelectedUserExecute())
            {
                return;
            }

            this.CustomUserName = "";
            this.SelectedUser = null;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Sets each role's Order to its 1-based place in Roles, changing only the values that
        /// differ.
        /// </summary>
        private void NormalizeRoleOrders()
        {
            var orderedRoles = Roles.ToList();

            for (int i = 0; i < orderedRoles.Count; i++)
            {
                var role = orderedRoles[i];
                var expectedOrder = i + 1;

                if (role.Order != expectedOrder)
                {
                    role.Order = expectedOrder;
                }
            }
        }

        /// <summary>
        /// Rebuilds the dialog's list for the current kind. People are sorted by last name and then
        /// first name. Groups put their name in LastName with an empty FirstName, so one sort and
        /// one filter work for both.
        /// </summary>
        private void UpdateSelectUserList()
        {
            if (SelectedAssignToType == AssignToTypes.Person)
            {
                this.SelectUserList = _nwsDataObject.PersonsListHere
                .Select(person => new SelectUserAssignment
                {
                    PersonID = person.PersonID,
                    FirstName = person.FirstName,
                    LastName = person.LastName
                })
                .OrderBy(selectUser => selectUser.LastName)
                .ThenBy(selectUser => selectUser.FirstName)
                .ToList();
            }
            else if (SelectedAssignToType == AssignToTypes.FieldServiceGroup)
            {
                this.SelectUserList = _nwsDataObject.FieldServiceGroupsList
                .Select(fieldServiceGroup => new SelectUserAssignment
                {
                    GroupID = fieldServiceGroup.ID,
                    FirstName = "",
                    LastName = fieldServiceGroup.Name,
                })
                .OrderBy(selectUser => selectUser.LastName)
                .ToList();
            }
            else if (SelectedAssignToType == AssignToTypes.OtherGroup)
            {
                this.SelectUserList = _nwsDataObject.OtherGroupsList
                .Select(otherGroup => new SelectUserAssignment
                {
                    GroupID = otherGroup.ID,
                    FirstName = "",
                    LastName = otherGroup.Name,
                })
                .OrderBy(selectUser => selectUser.LastName)
                .ToList();
            }
            else
            {
                this.SelectUserList = new();
            }

            // A new list gets its own default view, so the filter is attached again every time.
            this.SelectUserListView = CollectionViewSource.GetDefaultView(this.SelectUserList);
            this.SelectUserListView.Filter = FilterSelectUserList;
        }

        /// <summary>
        /// Shows every entry when the search is blank. Otherwise it does a case-insensitive
        /// substring match on "first last". For example, "Ann" "Lee" becomes "ann lee", which
        /// matches the search "N L". A group named "North" becomes " north".
        /// </summary>
        private bool FilterSelectUserList(object item)
        {
            if (item is not SelectUserAssignment user)
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(this.SelectUserSearchText))
            {
                return true;
            }

            var value = $"{user.FirstName} {user.LastName}".ToLower();
            var text = this.SelectUserSearchText.ToLower();
            return value.Contains(text);
        }

        /// <summary>
        /// Rebuilds all rows from the data object and replaces RoleDisplays with a new collection.
        /// When there is no schedule or no memorial date, the collection is empty.
        /// </summary>
        public void SetRoleDisplays()
        {
            var roleDisplays = new ObservableCollection<MemorialScheduleRoleDisplay>();
            if (this.MemorialSchedule is null || this.MemorialDate is null)
            {
                this.RoleDisplays = roleDisplays;
                return;
            }

            foreach (var role in _nwsDataObject.RolesList.Where(role => role.ScheduleID == this.MemorialSchedule.ID).ToList())
            {
                var roleDisplay = new MemorialScheduleRoleDisplay
                {
                    RoleID = role.ID,
                    RoleName = role.Name,
                    PositionDisplays = new List<MemorialSchedulePositionDisplay>()
                };

                // Math.Max(1, …) gives every role at least one position entry, even when Positions
                // is 0 or negative. Positions = 3 gives entries 1, 2 and 3.
                for (int positionNumber = 1; positionNumber <= Math.Max(1, role.Positions); positionNumber++)
                {
                    var existingDuty = _nwsDataObject.DutiesList.FirstOrDefault(existingDuty =>
                        existingDuty.Date.Date == this.MemorialDate!.Value.Date &&
                        existingDuty.CustomScheduleRoleID == role.ID &&
                        existingDuty.CustomSchedulePosition == positionNumber &&
                        existingDuty.Type == DutyTypes.CustomSchedule);

                    // existingDuty is null for an unassigned position and is passed to
                    // GetDutyUserName as it is.
                    var userName = _nwsDataObject.GetDutyUserName(existingDuty);

                    roleDisplay.PositionDisplays.Add(new MemorialSchedulePositionDisplay
                    {
                        RoleID = role.ID,
                        Position = positionNumber,
                        Duty = existingDuty,
                        DisplayName = userName
                    });
                }

                roleDisplays.Add(roleDisplay);
            }

            this.RoleDisplays = roleDisplays;
            // Raised so views bound to Roles pick up changes to roles or their Order values.
            this.RaisePropertyChanged(nameof(Roles));
        }

        #endregion
    }

    /// <summary>
    /// One row of the schedule grid: a role's ID and name, plus one position entry per filled or
    /// open position.
    /// </summary>
    internal class MemorialScheduleRoleDisplay : ObservableObject
    {
        private int _roleID;

        public int RoleID
        {
            get { return _roleID; }
            set
            {
                if (_roleID != value)
                {
                    _roleID = value;
                    RaisePropertyChanged(nameof(RoleID));
                }
            }
        }

        private string? _roleName;

        public string? RoleName
        {
            get { return _roleName; }
            set
            {
                if (_roleName != value)
                {
                    _roleName = value;
                    RaisePropertyChanged(nameof(RoleName));
                }
            }
        }

        private List<MemorialSchedulePositionDisplay> _positionDisplays = new();

        public List<MemorialSchedulePositionDisplay> PositionDisplays
        {
            get { return _positionDisplays; }
            set
            {
                if (_positionDisplays != value)
                {
                    _positionDisplays = value;
                    RaisePropertyChanged(nameof(PositionDisplays));
                }
            }
        }
    }

    /// <summary>
    /// One position within a role. RoleID and Position are the key that SelectDutyUser uses to find
    /// or create the duty, Duty is the matching assignment or null, and DisplayName is the text
    /// shown for it.
    /// </summary>
    internal class MemorialSchedulePositionDisplay : ObservableObject
    {
        private int _roleID;

        public int RoleID
        {
            get { return _roleID; }
            set
            {
                if (_roleID != value)
                {
                    _roleID = value;
                    RaisePropertyChanged(nameof(RoleID));
                }
            }
        }

        private int _position;

        public int Position
        {
            get { return _position; }
            set
            {
                if (_position != value)
                {
                    _position = value;
                    RaisePropertyChanged(nameof(Position));
                }
            }
        }

        private string? _displayName;

        public string? DisplayName
        {
            get { return _displayName; }
            set
            {
                if (_displayName != value)
                {
                    _displayName = value;
                    RaisePropertyChanged(nameof(DisplayName));
                }
            }
        }

        private Duty? _duty;
        
        public Duty? Duty
        {
            get { return _duty; }
            set
            {
                if (_duty != value)
                {
                    _duty = value;
                    RaisePropertyChanged(nameof(Duty));
                }
            }
        }
    }
}
