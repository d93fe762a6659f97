/*
 * Runs the memorial arrangements screen. It finds the memorial schedule and its date in the shared
 * CongregationDataViewModel and lists the roles of that schedule. An editor can add, remove,
 * reorder and annotate roles, and can give each numbered position of a role to a person, a group
 * or free text. Role and duty changes go straight to the congregation data through SaveRole,
 * DeleteRole, SaveDuty and DeleteDutyById, and RefreshRoleDisplays then rebuilds the grid of role
 * slots. Choosing an assignee opens a dialog bound to this same object, with a candidate list
 * built by RefreshSelectUserList and narrowed by search text. Every edit command is gated by
 * CanEdit.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

namespace PublicSpeakerSharing
{
    internal sealed class MemorialArrangementsViewModel : ObservableObject
    {
        /// <summary>
        /// Shared source of schedules, roles, duties, persons, groups, settings and access rights;
        /// every query and save in this class goes through it.
        /// </summary>
        private readonly CongregationDataViewModel congregationData;
        private NWS_Desktop.Models.Role selectedRole;
        private string selectUserViewTitle;
        private System.Collections.Generic.List<NWS_Desktop.Models.SelectUserAssignment> selectUserList;
        private NWS_Desktop.Models.SelectUserAssignment selectedUser;
        private string customUserName;
        private NWS_Desktop.UI_Objects.Enums.AssignToTypes selectedAssignToType;
        private System.ComponentModel.ICollectionView selectUserListView;
        /// <summary>
        /// These three fields identify the role, position and date of the slot whose assignee
        /// dialog is open. IsCurrentlyEditedDuty uses them so that the duty already in that slot is
        /// left out of each candidate's "most recent" date.
        /// </summary>
        private int editingRoleId;
        private int editingPosition;
        private System.DateTime editingDate;
        private int selectedPersonFilterIndex;
        private int selectedAssignFilterIndex;
        /// <summary>
        /// Scratch copy of the selected role's notes while the notes dialog is open; it is written
        /// back to the role only after the dialog closes.
        /// </summary>
        private string selectedNotes = string.Empty;
        private System.Collections.ObjectModel.ObservableCollection<RoleViewModel2> roleDisplays = new System.Collections.ObjectModel.ObservableCollection<RoleViewModel2>();
        private string selectUserSearchText = string.Empty;

        /// <summary>
        /// Both lists are built at once so the grid and the candidate list hold data before the
        /// view binds. The candidate list starts from the default value of the assign-to type and
        /// both filter indexes at zero.
        /// </summary>
        public MemorialArrangementsViewModel(CongregationDataViewModel data)
        {
            congregationData = data;
            RefreshRoleDisplays();
            RefreshSelectUserList();
        }
        /// <summary>
        /// Looked up again on every access, so a memorial schedule added or removed elsewhere is
        /// seen without a refresh; null when the congregation has no schedule of the memorial type.
        /// </summary>
        public NWS_Desktop.Models.Schedule MemorialSchedule { get { return congregationData.SchedulesList.FirstOrDefault(f => f.Type == NWS_Desktop.UI_Objects.Enums.CustomScheduleTypes.Memorial); } }
        public DateTime? MemorialDate
        {
            // Takes the earliest of the schedule's selected dates. For example, selected dates of
            // 14 April and 2 April give 2 April. Null when there is no schedule or it has no
            // selected dates.
            get
            {
                if (MemorialSchedule?.SelectedDates == null || !MemorialSchedule.SelectedDates.Any()) return null;
                return MemorialSchedule.SelectedDates.OrderBy(a => a.Date).FirstOrDefault().Date;
            }
        }
        public DateTime? MemorialTime
        {
            // Reads the start time of the first memorial event that has both a start date and a
            // start time; null when no event has both.
            get
            {
                return congregationData.CongregationEventsList.FirstOrDefault(a => a.Type == NWS_Desktop.UI_Objects.Enums.EventTypes.Memorial && a.StartDate.HasValue && a.StartTime.HasValue)?.StartTime;
            }
        }
        public bool HasMemorialSchedule
        {
            // True only when all three hold: a memorial schedule exists, a memorial event with a
            // start date exists, and the schedule has a selected date.
            get
            {
                if (MemorialSchedule == null) return false;
                if (!congregationData.CongregationEventsList.Any(a => a.Type == NWS_Desktop.UI_Objects.Enums.EventTypes.Memorial && a.StartDate.HasValue)) return false;
                return MemorialDate.HasValue;
            }
        }
        public string MemorialDateTime
        {
            get
            {
                // Joins the formatted memorial date, a resolved separator and the time in the
                // congregation's time format. When there is no event time, the null-conditional
                // call yields null and the concatenation adds nothing, so only the date and
                // separator remain.
                if (!HasMemorialSchedule) return string.Empty;
                return MemorialDate.Value.ToString(StringResolver.GetString(-280941436)) + StringResolver.GetString(-280913476) + MemorialTime?.ToString(congregationData.Settings.TimeFormat);
            }
        }
        public ObservableCollection<NWS_Desktop.Models.Role> Roles
        {
            // Builds a new collection on each read, holding the RolesList entries whose ScheduleID
            // matches the memorial schedule, in RolesList order and not sorted by Order. The move
            // commands find the selected role's place in this order.
            get
            {
                if (MemorialSchedule == null) return new ObservableCollection<NWS_Desktop.Models.Role>();
                return new ObservableCollection<NWS_Desktop.Models.Role>(congregationData.RolesList.Where(a => a.ScheduleID == MemorialSchedule.ID));
            }
        }
        public NWS_Desktop.Models.Role SelectedRole
        {
            get => selectedRole;
            set
            {
                // On a real change, raises three change notifications so that bindings which
                // depend on the selected role are re-read.
                if (selectedRole != value)
                {
                    selectedRole = value;
                    RaisePropertyChanged(StringResolver.GetString(-280718846));
                    RaisePropertyChanged(StringResolver.GetString(-280718817));
                    RaisePropertyChanged(StringResolver.GetString(-280718733));
                }
            }
        }
        public bool IsRoleSelected { get { return SelectedRole != null; } }
        public int SelectedRolePositions
        {
            // Falls back to 1 when nothing is selected, which matches the single slot
            // RefreshRoleDisplays shows for any role.
            get { return SelectedRole?.Positions ?? 1; }
            set
            {
                // Changes the role model directly and rebuilds the displays so the number of slots
                // follows. For example, going from 2 to 3 adds an empty third position to that
                // role's row.
                if (SelectedRole == null) return;
                if (SelectedRole.Positions == value) return;
                SelectedRole.Positions = value;
                RaisePropertyChanged(StringResolver.GetString(-280718817));
                RefreshRoleDisplays();
            }
        }
        public string SelectedNotes
        {
            get => selectedNotes;
            // Raises no change notification; the notes dialog reads the value when it opens and
            // ExecuteEditNotes reads it back after the dialog closes.
            set
            {
                selectedNotes = value;
            }
        }
        public ObservableCollection<RoleViewModel2> RoleDisplays
        {
            get => roleDisplays;
            set
            {
                // Only the whole collection is swapped; RefreshRoleDisplays always assigns a new
                // instance, so this notification is what updates the grid.
                if (roleDisplays != value)
                {
                    roleDisplays = value;
                    RaisePropertyChanged(StringResolver.GetString(-280719249));
                }
            }
        }
        public List<NWS_Desktop.Models.AssignToTypeItem> SelectUserAssignToTypes
        {
            get
            {
                // Builds a new list on each read with the four assign-to choices, in the order
                // shown in the dialog, labelled with the program's UI texts.
                return new List<NWS_Desktop.Models.AssignToTypeItem>
                {
                    new NWS_Desktop.Models.AssignToTypeItem { Type = NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person, Text = congregationData.ProgramUI.Person },
                    new NWS_Desktop.Models.AssignToTypeItem { Type = NWS_Desktop.UI_Objects.Enums.AssignToTypes.FieldServiceGroup, Text = congregationData.ProgramUI.FieldServiceGroups },
                    new NWS_Desktop.Models.AssignToTypeItem { Type = NWS_Desktop.UI_Objects.Enums.AssignToTypes.OtherGroup, Text = congregationData.ProgramUI.OtherGroups },
                    new NWS_Desktop.Models.AssignToTypeItem { Type = NWS_Desktop.UI_Objects.Enums.AssignToTypes.FreeText, Text = congregationData.ProgramUI.FreeText }
                };
            }
        }
        public string SelectUserViewTitle
        {
            get => selectUserViewTitle;
            set
            {
                if (selectUserViewTitle != value)
                {
                    selectUserViewTitle = value;
                    RaisePropertyChanged(StringResolver.GetString(-280718978));
                }
            }
        }
        public System.Collections.Generic.List<NWS_Desktop.Models.SelectUserAssignment> SelectUserList
        {
            get => selectUserList;
            set
            {
                if (selectUserList != value)
                {
                    selectUserList = value;
                    RaisePropertyChanged(StringResolver.GetString(-280695906));
                }
            }
        }
        public NWS_Desktop.Models.SelectUserAssignment SelectedUser
        {
            get => selectedUser;
            set
            {
                if (selectedUser != value)
                {
                    selectedUser = value;
                    RaisePropertyChanged(StringResolver.GetString(-280696804));
                }
            }
        }
        public string CustomUserName
        {
            get => customUserName;
            set
            {
                if (customUserName != value)
                {
                    customUserName = value;
                    RaisePropertyChanged(StringResolver.GetString(-280719185));
                }
            }
        }
        public NWS_Desktop.UI_Objects.Enums.AssignToTypes SelectedAssignToType
        {
            get => selectedAssignToType;
            set
            {
                if (selectedAssignToType != value)
                {
                    // Besides this property's own notification, two more are raised so that
                    // bindings which depend on the assign-to type are re-read. The candidate list
                    // is then rebuilt for the new type.
                    selectedAssignToType = value;
                    RaisePropertyChanged(StringResolver.GetString(-280719174));
                    RaisePropertyChanged(StringResolver.GetString(-280700794));
                    RaisePropertyChanged(StringResolver.GetString(-280719105));
                    RefreshSelectUserList();
                }
            }
        }
        public string SelectUserSearchText
        {
            get => selectUserSearchText;
            set
            {
                // Changing the text re-runs FilterSelectUser over the current view; the list
                // itself is not rebuilt.
                if (selectUserSearchText == value) return;
                selectUserSearchText = value;
                RaisePropertyChanged(StringResolver.GetString(-280696727));
                SelectUserListView?.Refresh();
            }
        }
        public ICollectionView SelectUserListView
        {
            get => selectUserListView;
            // Replaced on every RefreshSelectUserList, because each rebuild creates a new list and
            // so a new default view.
            private set
            {
                selectUserListView = value;
            }
        }
        public bool IsFreeTextSelected { get { return SelectedAssignToType == NWS_Desktop.UI_Objects.Enums.AssignToTypes.FreeText; } }
        public bool IsPersonSelected { get { return SelectedAssignToType == NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person; } }
        /// <summary>
        /// Always true, so the person filter controls are never hidden by this property.
        /// </summary>
        public bool ShowSelectUserPersonFilters { get { return true; } }
        public int SelectedSelectUserPersonFilterIndex
        {
            get => selectedPersonFilterIndex;
            set
            {
                if (selectedPersonFilterIndex != value)
                {
                    selectedPersonFilterIndex = value;
                    RaisePropertyChanged(StringResolver.GetString(-280696766));
                    // The person filter only shapes person lists, so the rebuild happens only when
                    // the Person type is active. With a group type, the index is stored and
                    // applied the next time Person is chosen.
                    if (IsPersonSelected)
                    {
                        RefreshSelectUserList();
                    }
                }
            }
        }
        public int SelectedSelectUserAssignFilterIndex
        {
            get => selectedAssignFilterIndex;
            set
            {
                if (selectedAssignFilterIndex != value)
                {
                    selectedAssignFilterIndex = value;
                    RaisePropertyChanged(StringResolver.GetString(-280695884));
                    // Same rule as the person filter index: it is stored always, but the list is
                    // rebuilt only for the Person type.
                    if (IsPersonSelected)
                    {
                        RefreshSelectUserList();
                    }
                }
            }
        }

        /// <summary>
        /// An expired program status blocks editing whatever the access level; otherwise editing
        /// needs Edit access to congregation events.
        /// </summary>
        private bool CanEdit()
        {
            if (congregationData.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.Expired) return false;
            return congregationData.UserAccess.CongregationEventsAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Each read returns a new RelayCommand; its can-execute check is re-evaluated from current
        /// state, so no command object holds state.
        /// </summary>
        public ICommand AddRole
        {
            get
            {
                return new RelayCommand(ExecuteAddRole, CanAddRole);
            }
        }
        private bool CanAddRole()
        {
            // A role needs a memorial schedule to attach to, so adding stays disabled until one
            // exists.
            return CanEdit() && MemorialSchedule != null;
        }
        private void ExecuteAddRole()
        {
            // Checked again here because the command can be invoked directly, not only through
            // CanExecute.
            if (!CanAddRole()) return;
            // The new role goes after the highest existing Order. For example, orders 1, 2 and 5
            // give 6; with no roles it starts at 1.
            var nextOrder = Roles.Any() ? Roles.Max(a => a.Order) + 1 : 1;
            // The new role is selected before it is saved, so the details panel shows it at once
            // and the save and display refresh work on the same instance.
            SelectedRole = new NWS_Desktop.Models.Role
            {
                ID = congregationData.GenerateUniqueRoleId(),
                Name = StringResolver.GetString(-280926410) + congregationData.ProgramUI.Role + StringResolver.GetString(-280926402),
                ScheduleID = MemorialSchedule.ID,
                Positions = 1,
                Order = nextOrder,
                Memorial = true
            };
            // The role is saved before RefreshRoleDisplays runs, because the displays are rebuilt
            // from RolesList.
            congregationData.SaveRole(SelectedRole, false);
            RaisePropertyChanged(StringResolver.GetString(-280826521));
            RefreshRoleDisplays();
        }
        public ICommand RemoveRole
        {
            get
            {
                return new RelayCommand(ExecuteRemoveRole, CanRemoveRole);
            }
        }
        private bool CanRemoveRole()
        {
            return CanEdit() && SelectedRole != null;
        }
        private void ExecuteRemoveRole()
        {
            // Checked again here because the command can be invoked directly, not only through
            // CanExecute.
            if (!CanRemoveRole()) return;

            // The selected role is captured first because SelectedRole is cleared further down,
            // and the duty cleanup still needs its ID.
            NWS_Desktop.Models.Role role = SelectedRole;
            congregationData.DeleteRole(role.ID);

            // Duties tied to the deleted role are gathered into a list before any deletion, so the
            // deletes do not change the sequence being enumerated. Without this cleanup they would
            // remain in DutiesList pointing at a role that no longer exists.
            var roleDuties = congregationData.DutiesList.Where(a => a.CustomScheduleRoleID == role.ID).ToList();
            foreach (NWS_Desktop.Models.Duty duty in roleDuties) congregationData.DeleteDutyById(duty.ID);

            SelectedRole = null;
            // Closes the gap in Order left by the removed role. For example, roles ordered 1, 2, 3
            // with the second removed become 1 and 2.
            RenumberRoles();
            RaisePropertyChanged(StringResolver.GetString(-280826521));
            RefreshRoleDisplays();
        }
        public ICommand MoveRoleUp
        {
            get
            {
                return new RelayCommand(ExecuteMoveRoleUp, CanMoveRoleUp);
            }
        }
        private bool CanMoveRoleUp()
        {
            // A role can move up only when it is found in the Roles list and is not the first
            // entry.
            return CanEdit() && SelectedRole != null && Roles.IndexOf(SelectedRole) > 0;
        }
        private void ExecuteMoveRoleUp()
        {
            if (!CanMoveRoleUp()) return;
            // Moving swaps the Order values of the selected role and its neighbour instead of
            // moving list entries. For example, A (order 1) above B (order 2) becomes B 1 and A 2
            // when B moves up. The roles are changed in place and nothing is saved here.
            var roles = Roles.ToList();
            var index = roles.IndexOf(SelectedRole);
            var current = roles[index];
            var other = roles[index - 1];
            var order = current.Order;
            current.Order = other.Order;
            other.Order = order;
            RaisePropertyChanged(StringResolver.GetString(-280826521));
            RefreshRoleDisplays();
            // Sets the selection back to the same role that was moved, after the displays are
            // rebuilt.
            SelectedRole = current;
        }

        public ICommand MoveRoleDown
        {
            get
            {
                return new RelayCommand(ExecuteMoveRoleDown, CanMoveRoleDown);
            }
        }
        private bool CanMoveRoleDown()
        {
            // A role can move down only when it is in the list and not the last entry; both index
            // checks read a freshly built Roles collection.
            return CanEdit() && SelectedRole != null && Roles.IndexOf(SelectedRole) >= 0 && Roles.IndexOf(SelectedRole) < Roles.Count - 1;
        }
        private void ExecuteMoveRoleDown()
        {
            if (!CanMoveRoleDown()) return;
            // Mirror of moving up: the selected role swaps Order with the entry after it.
            var roles = Roles.ToList();
            var index = roles.IndexOf(SelectedRole);
            var current = roles[index];
            var other = roles[index + 1];
            var order = current.Order;
            current.Order = other.Order;
            other.Order = order;
            RaisePropertyChanged(StringResolver.GetString(-280826521));
            RefreshRoleDisplays();
            SelectedRole = current;
        }
        public ICommand EditSelectedNotes
        {
            get
            {
                return new RelayCommand(ExecuteEditNotes, CanEditNotes);
            }
        }
        private bool CanEditNotes()
        {
            return CanEdit() && SelectedRole != null;
        }
        private void ExecuteEditNotes()
        {
            // Loads the role's notes into the bound scratch field, shows a modal notes window
            // owned by the main window with this object as its data context, and copies the result
            // back to the role. The copy back happens whatever way the window was closed.
            SelectedNotes = SelectedRole.Notes;
            var notesWindow = new MessageWindow(SelectedRole.Name);
            notesWindow.Owner = System.Windows.Application.Current.MainWindow;
            notesWindow.DataContext = this;
            notesWindow.ShowDialog();
            SelectedRole.Notes = SelectedNotes;
        }
        public ICommand SelectDutyUser
        {
            get
            {
                // Opens the assignee dialog for one slot and applies the choice. The slot is a
                // role ID plus a position on the memorial date.
                return new RelayCommand<RoleAssignmentViewModel>((RoleAssignmentViewModel assignment) => {

                    if (!CanSelectDutyUser(assignment)) return;

                    // The role is looked up among the memorial schedule's roles; a slot whose role
                    // is no longer there is ignored.
                    NWS_Desktop.Models.Role role = Roles.FirstOrDefault(a => a.ID == assignment.RoleID);

                    if (role == null) return;

                    SelectUserViewTitle = role.Name;
                    // Clearing the search first refreshes the current view, so the dialog opens
                    // with no stale text filter.
                    SelectUserSearchText = string.Empty;

                    // The slot being edited is recorded before the list is rebuilt, so that
                    // GetMostRecentAssignmentDate leaves this slot's own duty out of the
                    // candidates' history.
                    editingRoleId = assignment.RoleID;
                    editingPosition = assignment.Position;
                    editingDate = MemorialDate.Value.Date;

                    // Finds the duty already filling this slot, if any: a custom schedule duty
                    // matching the memorial date, role and position.
                    NWS_Desktop.Models.Duty existingDuty = congregationData.DutiesList.FirstOrDefault(a => a.Date.Date == MemorialDate.Value.Date && a.CustomScheduleRoleID == assignment.RoleID && a.CustomSchedulePosition == assignment.Position && a.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.CustomSchedule);
                    if (existingDuty != null)
                    {
                        // The setter rebuilds the list only when the type actually changes, so an
                        // explicit rebuild follows so that the history reflects the slot just
                        // recorded.
                        SelectedAssignToType = existingDuty.AssignTo;
                        RefreshSelectUserList();
                        if (SelectedAssignToType == NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person)
                        {
                            // The current person is matched on either ID form, because a duty's
                            // UserID may hold a person's ID or their legacy ID.
                            SelectedUser = SelectUserList.FirstOrDefault(a => a.PersonID == existingDuty.UserID || a.LegacyPersonID == existingDuty.UserID);
                        }
                        else if (SelectedAssignToType == NWS_Desktop.UI_Objects.Enums.AssignToTypes.FieldServiceGroup || SelectedAssignToType == NWS_Desktop.UI_Objects.Enums.AssignToTypes.OtherGroup)
                        {
                            SelectedUser = SelectUserList.FirstOrDefault(a => a.GroupID == existingDuty.UserID);
                        }
                        else
                        {
                            SelectedUser = null;
                        }
                        // The stored free text is restored for every type. A rebuild for a
                        // non-free-text type clears it, but it is set again here after the
                        // rebuild.
                        CustomUserName = existingDuty.UserName ?? string.Empty;
                    }
                    else
                    {
                        // An empty slot opens on the Person type with nothing selected and no free
                        // text.
                        SelectedAssignToType = NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person;
                        RefreshSelectUserList();
                        SelectedUser = null;
                        CustomUserName = string.Empty;
                    }

                    var selectDialog = new SortableGridDialog();
                    selectDialog.Owner = System.Windows.Application.Current.MainWindow;
                    selectDialog.DataContext = this;

                    // ShowDialog returns a nullable bool, so only an explicit true counts as
                    // confirmed; cancelling or closing leaves the duties untouched.
                    bool confirmed = selectDialog.ShowDialog() == true;
                    if (!confirmed)
                    {
                        SelectedUser = null;
                        return;
                    }

                    // An assigneeId of 0 means no person or group was chosen. That is the case for
                    // free text, and for Person or group types with no selection.
                    int assigneeId = 0;
                    if (SelectedAssignToType == NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person)
                    {
                        assigneeId = SelectedUser?.PersonID ?? 0;
                    }
                    else if (SelectedAssignToType == NWS_Desktop.UI_Objects.Enums.AssignToTypes.FieldServiceGroup || SelectedAssignToType == NWS_Desktop.UI_Objects.Enums.AssignToTypes.OtherGroup)
                    {
                        assigneeId = SelectedUser?.GroupID ?? 0;
                    }
                    // Free text is only carried for the FreeText type, so a name typed earlier is
                    // not stored with a person or group.
                    string freeText = SelectedAssignToType == NWS_Desktop.UI_Objects.Enums.AssignToTypes.FreeText ? CustomUserName : string.Empty;

                    if (existingDuty != null)
                    {

                        // Compares the assignee ID, the type and the free text, treating a null
                        // stored name as empty. For example, if the slot held person 12 and person
                        // 15 is confirmed, it differs and the old duty is deleted before the new
                        // one is saved.
                        bool changed = (existingDuty.UserID != assigneeId) || (existingDuty.AssignTo != SelectedAssignToType) || ((existingDuty.UserName ?? string.Empty) != (freeText ?? string.Empty));
                        if (changed)
                        {
                            // The old duty is deleted whether or not a replacement follows. If
                            // Person is confirmed with nobody selected, assigneeId is 0 and
                            // freeText is empty, so the slot is simply cleared.
                            congregationData.DeleteDutyById(existingDuty.ID);
                        }
                        else
                        {
                            // Nothing differs, so the existing duty is kept and no new one is saved.
                            assigneeId = 0;
                            freeText = string.Empty;
                        }
                    }

                    // A chosen person or group is saved with that ID and an empty name. Otherwise
                    // non-blank free text is saved with UserID 0. When neither holds, nothing is
                    // saved.
                    if (assigneeId != 0)
                    {
                        congregationData.SaveDuty(new NWS_Desktop.Models.Duty() { ID = congregationData.GenerateUniqueDutyId(), Date = MemorialDate.Value.Date, Type = NWS_Desktop.UI_Objects.Enums.DutyTypes.CustomSchedule, AssignTo = SelectedAssignToType, UserID = assigneeId, CustomScheduleRoleID = assignment.RoleID, CustomSchedulePosition = assignment.Position, UserName = string.Empty }, false);
                    }
                    else if (!string.IsNullOrWhiteSpace(freeText))
                    {
                        congregationData.SaveDuty(new NWS_Desktop.Models.Duty() { ID = congregationData.GenerateUniqueDutyId(), Date = MemorialDate.Value.Date, Type = NWS_Desktop.UI_Objects.Enums.DutyTypes.CustomSchedule, AssignTo = SelectedAssignToType, UserID = 0, CustomScheduleRoleID = assignment.RoleID, CustomSchedulePosition = assignment.Position, UserName = freeText }, false);
                    }

                    // Clears the dialog state for the next use and rebuilds the grid so the slot
                    // shows its new assignee or appears empty.
                    SelectedUser = null;
                    CustomUserName = string.Empty;
                    RefreshRoleDisplays();
                }, CanSelectDutyUser);
            }

        }

        /// <summary>
        /// Requires edit rights, a slot to act on and a memorial date, because the duty is dated
        /// from MemorialDate.Value.
        /// </summary>
        private bool CanSelectDutyUser(RoleAssignmentViewModel assignment)
        {
            if (!CanEdit()) return false;
            if (assignment == null) return false;
            return MemorialDate.HasValue;
        }
        public ICommand ClearSelectedUser
        {
            get
            {
                return new RelayCommand(ExecuteClearSelectedUser, CanClearSelectedUser);
            }
        }
        private bool CanClearSelectedUser()
        {
            // Enabled only when there is something to clear: a selected entry, or free text that
            // is not blank.
            return CanEdit() && (SelectedUser != null || !string.IsNullOrWhiteSpace(CustomUserName));
        }
        private void ExecuteClearSelectedUser()
        {
            if (!CanClearSelectedUser()) return;
            // Only resets the dialog's choice; the stored duty changes only when the dialog is
            // confirmed.
            CustomUserName = string.Empty;
            SelectedUser = null;
        }
        /// <summary>
        /// Sets Order to 1, 2, 3 and so on, following the Roles list order, and writes only to
        /// roles whose value differs. Nothing is saved here.
        /// </summary>
        private void RenumberRoles()
        {
            var roles = Roles.ToList();
            for (int i = 0; i < roles.Count; i++)
            {
                NWS_Desktop.Models.Role a = roles[i];
                int order = i + 1;
                if (a.Order != order) a.Order = order;
            }
        }
        private System.Collections.Generic.List<NWS_Desktop.Models.Person> GetFilteredPersons()
        {
            // The person filter runs first and the assign filter second, and the result is sorted
            // by last name and then first name. Because OrderBy is stable, people with the same
            // name keep the order the person filter gave them.
            return ApplyAssignFilter(GetPersonsByPersonFilter()).OrderBy(a => a.LastName).ThenBy(a => a.FirstName).ToList();
        }
        private System.Collections.Generic.List<NWS_Desktop.Models.Person> GetPersonsByPersonFilter()
        {
            // Most filters start from PersonsListHere. Cases 0, 39 and 40 use the full PersonsList
            // so that removed or moved people can be reached. Any index outside 0 to 40 gives an
            // empty list.
            var personsHere = congregationData.PersonsListHere;
            var allPersons = congregationData.PersonsList;
            switch (SelectedSelectUserPersonFilterIndex)
            {
                case 0:
                    // Everyone who has not moved, with removed and then inactive people sorted
                    // after the others; the later name sort keeps that order only among people
                    // with equal names.
                    return allPersons.Where(a => !a.Moved).OrderBy(a => a.Removed).ThenBy(a => a.Inactive).ToList();
                case 1:
                    return personsHere;
                case 2:
                    return personsHere.Where(a => !(a.Privilege == NWS_Desktop.UI_Objects.Enums.Privilege.No)).ToList();
                case 3:
                    return personsHere.Where(a => a.Active && !(a.Privilege == NWS_Desktop.UI_Objects.Enums.Privilege.No)).ToList();
                case 4:
                    return personsHere.Where(a => a.Active && a.Privilege != NWS_Desktop.UI_Objects.Enums.Privilege.No && !a.Regular).ToList();
                case 5:
                    return personsHere.Where(a => !a.Active && !(a.Privilege == NWS_Desktop.UI_Objects.Enums.Privilege.No)).ToList();
                case 6:
                    return personsHere.Where(a => a.Privilege == NWS_Desktop.UI_Objects.Enums.Privilege.UBP).ToList();
                case 7:
                    return personsHere.Where(a => a.Privilege == NWS_Desktop.UI_Objects.Enums.Privilege.No).ToList();
                case 8:
                    return personsHere.Where(a => a.Privilege != NWS_Desktop.UI_Objects.Enums.Privilege.No && !(a.Privilege == NWS_Desktop.UI_Objects.Enums.Privilege.UBP)).ToList();
                case 9:
                    return personsHere.Where(a => a.Privilege == NWS_Desktop.UI_Objects.Enums.Privilege.E).ToList();
                case 10:
                    return personsHere.Where(a => a.Privilege == NWS_Desktop.UI_Objects.Enums.Privilege.MS).ToList();
                case 11:
                    return personsHere.Where(a => a.Privilege == NWS_Desktop.UI_Objects.Enums.Privilege.E || a.Privilege == NWS_Desktop.UI_Objects.Enums.Privilege.MS).ToList();
                case 12:
                    return personsHere.Where(a => a.Active && a.Gender == NWS_Desktop.UI_Objects.Enums.Gender.Male && a.Privilege != NWS_Desktop.UI_Objects.Enums.Privilege.E && a.Privilege != NWS_Desktop.UI_Objects.Enums.Privilege.MS).ToList();
                case 13:
                    return personsHere.Where(a => a.Gender == NWS_Desktop.UI_Objects.Enums.Gender.Male && a.Privilege != NWS_Desktop.UI_Objects.Enums.Privilege.No && !(a.Privilege == NWS_Desktop.UI_Objects.Enums.Privilege.UBP)).ToList();
                case 14:
                    return personsHere.Where(a => a.Gender == NWS_Desktop.UI_Objects.Enums.Gender.Female && a.Privilege != NWS_Desktop.UI_Objects.Enums.Privilege.No && !(a.Privilege == NWS_Desktop.UI_Objects.Enums.Privilege.UBP)).ToList();
                case 15:
                    // Besides anyone with a pioneer status, a person also qualifies through a
                    // publisher report for the current calendar month with the AP flag set,
                    // matched by either ID form.
                    return personsHere.Where(a => a.PioneerStatus != NWS_Desktop.UI_Objects.Enums.PioneerStatusTypes.None || congregationData.PublisherReportsList.ToList().Any(report => a.MatchesPersonIDOrID(report.PersonID) && report.Date.Month == DateTime.Now.Month && report.Date.Year == DateTime.Now.Year && report.AP)).ToList();
                case 16:
                    return personsHere.Where(a => a.PioneerStatus == NWS_Desktop.UI_Objects.Enums.PioneerStatusTypes.RegularPioneer).ToList();
                case 17:
                    // Same report test as index 15, but the standing status must be auxiliary
                    // pioneer.
                    return personsHere.Where(a => a.PioneerStatus == NWS_Desktop.UI_Objects.Enums.PioneerStatusTypes.AuxiliaryPioneer || congregationData.PublisherReportsList.ToList().Any(report => a.MatchesPersonIDOrID(report.PersonID) && report.Date.Month == DateTime.Now.Month && report.Date.Year == DateTime.Now.Year && report.AP)).ToList();
                case 18:
                    return personsHere.Where(a => a.PioneerStatus == NWS_Desktop.UI_Objects.Enums.PioneerStatusTypes.SpecialPioneer).ToList();
                case 19:
                    return personsHere.Where(a => a.PioneerStatus == NWS_Desktop.UI_Objects.Enums.PioneerStatusTypes.FieldMissionary).ToList();
                case 20:
                    return personsHere.Where(a => a.GroupResponsibility == NWS_Desktop.UI_Objects.Enums.GroupResponsibilities.Overseer).ToList();
                case 21:
                    return personsHere.Where(a => a.GroupResponsibility == NWS_Desktop.UI_Objects.Enums.GroupResponsibilities.Assistant).ToList();
                case 22:
                    return personsHere.Where(a => a.FamilyHead).ToList();
                case 23:
                    return personsHere.Where(a => a.ElderlyInfirm).ToList();
                case 24:
                    return personsHere.Where(a => a.Child).ToList();
                case 25:
                    return personsHere.Where(a => a.Blind).ToList();
                case 26:
                    return personsHere.Where(a => a.Deaf).ToList();
                case 27:
                    return personsHere.Where(a => a.Incarcerated).ToList();
                case 28:
                    return personsHere.Where(a => a.CustomInformation1).ToList();
                case 29:
                    return personsHere.Where(a => a.Anointed).ToList();
                case 30:
                    return personsHere.Where(a => a.KingdomHallKey).ToList();
                case 31:
                    return personsHere.Where(a => a.CustomSpiritual1).ToList();
                case 32:
                    return personsHere.Where(a => a.CustomSpiritual2).ToList();
                case 33:
                    return personsHere.Where(a => a.CustomSpiritual3).ToList();
                case 34:
                    return personsHere.Where(a => a.CustomSpiritual4).ToList();
                case 35:
                    return personsHere.Where(a => a.CustomSpiritual5).ToList();
                case 36:
                    return personsHere.Where(a => a.CustomSpiritual6).ToList();
                case 37:
                    return personsHere.Where(a => a.CustomSpiritual7).ToList();
                case 38:
                    return personsHere.Where(a => a.DoesNotReportHere).ToList();
                case 39:
                    // Reads the full list so that removed people, who would not be reached through
                    // PersonsListHere, can be offered.
                    return allPersons.Where(a => !a.Moved && a.Removed).ToList();
                case 40:
                    return allPersons.Where(a => a.Moved).ToList();
                default:
                    return new System.Collections.Generic.List<NWS_Desktop.Models.Person>();
            }
        }
        private System.Collections.Generic.List<NWS_Desktop.Models.Person> ApplyAssignFilter(System.Collections.Generic.List<NWS_Desktop.Models.Person> a)
        {
            // Index 0 passes the list through unchanged. Every other index keeps people with one
            // assignment flag set, and an index outside 0 to 43 gives an empty list.
            switch (SelectedSelectUserAssignFilterIndex)
            {
                case 0:
                    return a;
                case 1:
                    return a.Where(p => p.UseForChairman).ToList();
                case 2:
                    return a.Where(p => p.UseForAuxiliaryCounselor).ToList();
                case 3:
                    return a.Where(p => p.UseForPrayers).ToList();
                case 4:
                    return a.Where(p => p.UseForTreasuresTalk).ToList();
                case 5:
                    return a.Where(p => p.UseForTreasuresGems).ToList();
                case 6:
                    return a.Where(p => p.UseForTreasuresBR).ToList();
                case 7:
                    return a.Where(p => p.CLMStudent).ToList();
                case 8:
                    return a.Where(p => p.UseForApplyIC).ToList();
                case 9:
                    return a.Where(p => p.UseForApplyRV).ToList();
                case 10:
                    return a.Where(p => p.UseForApplyBS).ToList();
                case 11:
                    return a.Where(p => p.UseForApplyExplaining).ToList();
                case 12:
                    return a.Where(p => p.UseForApplyStudentTalk).ToList();
                case 13:
                    return a.Where(p => p.UseForApplyAssistant).ToList();
                case 14:
                    return a.Where(p => p.UseForLivingParts).ToList();
                case 15:
                    return a.Where(p => p.UseForCBS).ToList();
                case 16:
                    return a.Where(p => p.UseForCBSReader).ToList();
                case 17:
                    return a.Where(p => p.UseForPublicTalksLocal).ToList();
                case 18:
                    return a.Where(p => p.UseForPublicTalksAway).ToList();
                case 19:
                    return a.Where(p => p.UseForWeekendChairman).ToList();
                case 20:
                    return a.Where(p => p.UseForWatchtowerReader).ToList();
                case 21:
                    return a.Where(p => p.UseForCustomWeekendAssignment1).ToList();
                case 22:
                    return a.Where(p => p.UseForCustomWeekendAssignment2).ToList();
                case 23:
                    return a.Where(p => p.UseForHospitality).ToList();
                case 24:
                    return a.Where(p => p.UseForPublicWitnessing).ToList();
                case 25:
                    return a.Where(p => p.UseForConductFSGroups).ToList();
                case 26:
                    return a.Where(p => p.UseForCustomFS).ToList();
                case 27:
                    return a.Where(p => p.UseForFSPrayers).ToList();
                case 28:
                    return a.Where(p => p.UseForDuty1).ToList();
                case 29:
                    return a.Where(p => p.UseForDuty2).ToList();
                case 30:
                    return a.Where(p => p.UseForDuty3).ToList();
                case 31:
                    return a.Where(p => p.UseForDuty4).ToList();
                case 32:
                    return a.Where(p => p.UseForDuty5).ToList();
                case 33:
                    return a.Where(p => p.UseForDuty6).ToList();
                case 34:
                    return a.Where(p => p.UseForDuty7).ToList();
                case 35:
                    return a.Where(p => p.UseForDuty8).ToList();
                case 36:
                    return a.Where(p => p.UseForDuty9).ToList();
                case 37:
                    return a.Where(p => p.UseForMaintenance).ToList();
                case 38:
                    return a.Where(p => p.UseForCleaningType1).ToList();
                case 39:
                    return a.Where(p => p.UseForCleaningType2).ToList();
                case 40:
                    return a.Where(p => p.UseForCleaningType3).ToList();
                case 41:
                    return a.Where(p => p.UseForCleaningType4).ToList();
                case 42:
                    return a.Where(p => p.UseForGardenCareType1).ToList();
                case 43:
                    return a.Where(p => p.UseForGardenCareType2).ToList();
                default:
                    return new System.Collections.Generic.List<NWS_Desktop.Models.Person>();
            }
        }
        private void RefreshSelectUserList()
        {
            // The current selection is kept so it can be selected again in the rebuilt list, for
            // example when a filter index changes while a person is chosen.
            var previousUser = SelectedUser;
            // Free text has no candidates, so both the selection and the list are cleared. Each
            // list type instead clears any free text, so only one kind of assignee is held at a
            // time.
            if (SelectedAssignToType == NWS_Desktop.UI_Objects.Enums.AssignToTypes.FreeText)
            {
                SelectedUser = null;
                SelectUserList = new System.Collections.Generic.List<NWS_Desktop.Models.SelectUserAssignment>();
            }
            else if (SelectedAssignToType == NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person)
            {
                CustomUserName = string.Empty;
                // Each candidate carries both IDs and the date this person last held a memorial
                // role, which is used to order the list.
                SelectUserList = GetFilteredPersons().Select(a => new NWS_Desktop.Models.SelectUserAssignment { PersonID = a.ID, LegacyPersonID = a.LegacyPersonID, FirstName = a.FirstName, LastName = a.LastName, RecentThisAssignment = GetMostRecentAssignmentDate(NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person, a.ID) }).ToList();
            }
            else if (SelectedAssignToType == NWS_Desktop.UI_Objects.Enums.AssignToTypes.FieldServiceGroup)
            {
                CustomUserName = string.Empty;
                SelectUserList = congregationData.FieldServiceGroupsList.Select(a => new NWS_Desktop.Models.SelectUserAssignment { GroupID = a.ID, Name = a.Name, RecentThisAssignment = GetMostRecentAssignmentDate(NWS_Desktop.UI_Objects.Enums.AssignToTypes.FieldServiceGroup, a.ID) }).OrderBy(a => a.Name).ToList();
            }
            else if (SelectedAssignToType == NWS_Desktop.UI_Objects.Enums.AssignToTypes.OtherGroup)
            {
                CustomUserName = string.Empty;
                SelectUserList = congregationData.OtherGroupsList.Select(a => new NWS_Desktop.Models.SelectUserAssignment { GroupID = a.ID, Name = a.Name, RecentThisAssignment = GetMostRecentAssignmentDate(NWS_Desktop.UI_Objects.Enums.AssignToTypes.OtherGroup, a.ID) }).OrderBy(a => a.Name).ToList();
            }
            else
            {
                SelectUserList = new System.Collections.Generic.List<NWS_Desktop.Models.SelectUserAssignment>();
            }
            // Sorts by the last memorial assignment date, oldest first. Candidates with no such
            // assignment have a null date and sort before everyone else, then ties go by last,
            // first and group name. For example, candidates never assigned come first.
            SelectUserList = SelectUserList.OrderBy(a => a.RecentThisAssignment).ThenBy(a => a.LastName).ThenBy(a => a.FirstName).ThenBy(a => a.Name).ToList();
            // The list is new on each rebuild, so its default view is new too and needs the filter
            // attached again before refreshing.
            SelectUserListView = CollectionViewSource.GetDefaultView(SelectUserList);
            SelectUserListView.Filter = FilterSelectUser;
            SelectUserListView.Refresh();

            // A person is selected again if either their ID matches or a positive legacy ID
            // matches. A group is selected again by group ID. With free text the selection stays
            // cleared.
            if (previousUser != null && SelectedAssignToType == NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person)
            {
                SelectedUser = SelectUserList.FirstOrDefault(a => a.PersonID == previousUser.PersonID || (previousUser.LegacyPersonID > 0 && a.LegacyPersonID == previousUser.LegacyPersonID));
            }
            else if (previousUser != null)
            {
                if (SelectedAssignToType == NWS_Desktop.UI_Objects.Enums.AssignToTypes.FieldServiceGroup || SelectedAssignToType == NWS_Desktop.UI_Objects.Enums.AssignToTypes.OtherGroup)
                {
                    SelectedUser = SelectUserList.FirstOrDefault(a => a.GroupID == previousUser.GroupID);
                }
            }
        }
        /// <summary>
        /// Returns the most recent date on which the given assignee held any role of the memorial
        /// schedule, across all dates, or null if never. The slot being edited is left out so its
        /// current holder is not counted.
        /// </summary>
        private System.DateTime? GetMostRecentAssignmentDate(NWS_Desktop.UI_Objects.Enums.AssignToTypes a, int d)
        {
            var assigneeId = d;
            // Without a memorial schedule there are no roles to check, so no history is reported.
            if (MemorialSchedule == null) return null;
            var roleIds = Roles.Select(x => x.ID).ToList();
            NWS_Desktop.Models.Duty lastDuty = null;
            if (a == NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person)
            {
                // The person record is looked up so the duty match can accept either of that
                // person's IDs. If no record matches, the person is null, the predicate never
                // passes and the result is null.
                NWS_Desktop.Models.Person person = congregationData.PersonsList.FirstOrDefault(p => p.MatchesPersonIDOrID(assigneeId));
                lastDuty = congregationData.DutiesList.Where(duty => person != null && duty.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.CustomSchedule && roleIds.Contains(duty.CustomScheduleRoleID) && duty.AssignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person && !IsCurrentlyEditedDuty(duty) && person.MatchesPersonIDOrID(duty.UserID)).OrderByDescending(duty => duty.Date).FirstOrDefault();
            }
            else if (a == NWS_Desktop.UI_Objects.Enums.AssignToTypes.FieldServiceGroup || a == NWS_Desktop.UI_Objects.Enums.AssignToTypes.OtherGroup)
            {
                // Groups match on the exact UserID, and also on the duty's AssignTo equalling the
                // given type, so a field service group and an other group with the same ID are
                // kept apart.
                lastDuty = congregationData.DutiesList.Where(duty => duty.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.CustomSchedule && roleIds.Contains(duty.CustomScheduleRoleID) && duty.AssignTo == a && !IsCurrentlyEditedDuty(duty) && duty.UserID == assigneeId).OrderByDescending(duty => duty.Date).FirstOrDefault();
            }
            return lastDuty?.Date;
        }

        private bool IsCurrentlyEditedDuty(NWS_Desktop.Models.Duty a)
        {
            // The date is compared on its day only, so a stored time of day does not stop the
            // edited slot from being recognised.
            return a.Date.Date == editingDate.Date && a.CustomScheduleRoleID == editingRoleId && a.CustomSchedulePosition == editingPosition;
        }

        private bool FilterSelectUser(object a)
        {
            // Items that are not candidates are hidden, and a blank search shows every candidate.
            if (!(a is NWS_Desktop.Models.SelectUserAssignment item)) return false;
            if (string.IsNullOrWhiteSpace(SelectUserSearchText)) return true;
            // Lowercasing both sides makes the match case-insensitive. The search matches inside
            // the first and last name joined by the resolved separator, or inside the group name.
            var search = SelectUserSearchText.ToLower();
            var fullName = (item.FirstName + StringResolver.GetString(-280913476) + item.LastName).ToLower();
            var name = (item.Name ?? string.Empty).ToLower();
            return fullName.Contains(search) || name.Contains(search);
        }

        /// <summary>
        /// Builds a new collection with one row per memorial role and one slot per position. Each
        /// slot holds the duty found for that date, role and position, and the assignee name the
        /// congregation data gives for it.
        /// </summary>
        public void RefreshRoleDisplays()
        {
            var displays = new System.Collections.ObjectModel.ObservableCollection<RoleViewModel2>();
            // Without a schedule or a date there is nothing to date the duties by, so an empty
            // grid is shown.
            if (MemorialSchedule == null || !MemorialDate.HasValue)
            {
                RoleDisplays = displays;
                return;
            }

            var memorialRoles = congregationData.RolesList.Where(r => r.ScheduleID == MemorialSchedule.ID).ToList();
            foreach (NWS_Desktop.Models.Role role in memorialRoles)
            {
                var roleView = new RoleViewModel2
                {
                    RoleID = role.ID,
                    RoleName = role.Name,
                    PositionDisplays = new System.Collections.Generic.List<RoleAssignmentViewModel>()
                };
                // A role always shows at least one slot. For example, Positions of 0 shows 1 slot
                // and Positions of 3 shows slots 1, 2 and 3.
                for (int position = 1; position <= Math.Max(1, role.Positions); position++)
                {
                    NWS_Desktop.Models.Duty duty = congregationData.DutiesList.FirstOrDefault(x => x.Date.Date == MemorialDate.Value.Date && x.CustomScheduleRoleID == role.ID && x.CustomSchedulePosition == position && x.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.CustomSchedule);
                    // The duty may be null for an empty slot and is passed as found; the name
                    // shown is whatever GetAssigneeName returns for it.
                    string displayName = congregationData.GetAssigneeName(duty, NWS_Desktop.UI_Objects.Enums.NameFormat.FullName);
                    roleView.PositionDisplays.Add(new RoleAssignmentViewModel { RoleID = role.ID, Position = position, Duty = duty, DisplayName = displayName });
                }
                displays.Add(roleView);
            }
            RoleDisplays = displays;
            // Raised again after the swap so that a binding which depends on the role list is
            // re-read along with the grid.
            RaisePropertyChanged(StringResolver.GetString(-280826521));
        }
    }
}
