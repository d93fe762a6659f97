/*
 * Edits user-defined custom schedules: picks a schedule, sets its date rule (explicit dates, a
 * date range, or a weekly or monthly recurrence), manages its roles and their position counts, and
 * assigns a person or group to each position on each date. GetScheduleDates is the one place that
 * turns a schedule into concrete dates inside the display window. SetScheduleRows crosses those
 * dates with the schedule's roles and positions and looks up matching duties in the shared data
 * object. Changes to the date mode, frequency, monthly settings, start or end date, or removed
 * dates first delete this schedule's duties inside the window on dates the rule no longer yields,
 * then rebuild the rows. The selected weekday collection and the schedule's WeeklyDays are synced
 * both ways, with a flag that stops reloads from writing back. Each command's can-execute check
 * requires a non-expired program and edit access.
 */
using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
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

namespace NWS_Desktop.ViewModels.ScheduleViewModels;

/// <summary>
/// Used as DataContext by the schedule editor and also by the notes and user-selection dialogs it
/// opens, so those dialogs read and write this object's properties directly.
/// </summary>
class CustomSchedulesViewModel : ObservableObject {
    /// <summary>
    /// Plain property with no change notification; it is filled from the selected role before the
    /// notes dialog opens and copied back into the role after the dialog closes.
    /// </summary>
    public string SelectedNotes { get; set; } = "";
    private readonly NWSDataObject _nwsDataObject;
    /// <summary>
    /// True only while RefreshSelectedWeekdaysFromSchedule rebuilds the selected weekday list;
    /// SyncSelectedWeekdaysToSchedule returns early while it is set, so a reload never writes a
    /// half-built list back into the schedule.
    /// </summary>
    private bool _updatingSelectedWeekdays = false;
    private string _selectUserSearchText = "";
    public CustomSchedulesViewModel(NWSDataObject nwsDataObject) {
        this._nwsDataObject = nwsDataObject;
        // Display window runs from one month before today to four months after. Date generation,
        // row building and duty cleanup all happen only inside it, so duties outside it are never
        // shown or deleted by this view model.
        this.DisplayStartDate = DateTime.Today.AddMonths(-1).Date;
        this.DisplayEndDate = DateTime.Today.AddMonths(4).Date;
        this.Weekdays = new ObservableCollection<WeekdayDisplayItem>();
        for (int idx = 0; idx < 7; idx++) {
            // Lists the week Monday first: idx 0 gives (1 + 0) % 7 = 1 (Monday) and idx 6 gives (1
            // + 6) % 7 = 0 (Sunday). DayNames is indexed by the DayOfWeek number, so it must hold
            // at least seven names with Sunday at index 0.
            DayOfWeek day = (DayOfWeek)(((int)DayOfWeek.Monday + idx) % 7);
            this.Weekdays.Add(new WeekdayDisplayItem(day, this._nwsDataObject.UI.DayNames[(int)day]));
        }
        this._selectedWeekdays = new ObservableCollection<WeekdayDisplayItem>();
        // The list and its handler must exist before SelectedSchedule is set below, because that
        // setter calls RefreshSelectedWeekdaysFromSchedule, which detaches, clears and reattaches
        // on this collection.
        this._selectedWeekdays.CollectionChanged += SelectedWeekdays_CollectionChanged;
        // Starts on the first user schedule, or null when there is none. Going through the
        // property attaches the change handler and raises every dependent property.
        this.SelectedSchedule = this._nwsDataObject.SchedulesListUser.FirstOrDefault();
        // Needed even though the setter builds rows: when there are no schedules, null equals the
        // initial null, the setter does nothing, and only this call sets the empty row list.
        this.SetScheduleRows();
    }
    public DateTime DisplayStartDate { get; set; }
    public DateTime DisplayEndDate { get; set; }
    private Schedule? _selectedSchedule;
    public Schedule? SelectedSchedule {
        get { return this._selectedSchedule; }
        set {
            // The handler is moved from the old schedule to the new one so that date edits on a
            // schedule no longer shown cannot start cleanup, which always works against the
            // current SelectedSchedule.
            if (this._selectedSchedule != value) {
                if (this._selectedSchedule != null)
                    this._selectedSchedule.PropertyChanged -= SelectedSchedule_PropertyChanged;

                this._selectedSchedule = value;

                if (this._selectedSchedule != null)
                    this._selectedSchedule.PropertyChanged += SelectedSchedule_PropertyChanged;

                // Each of these getters reads SelectedSchedule, so all of them are raised again
                // when it changes.
                RaisePropertyChanged("SelectedSchedule");
                RaisePropertyChanged("Roles");
                RaisePropertyChanged("SelectedScheduleDateModeIndex");
                RaisePropertyChanged("IsDateModeSelectedDates");
                RaisePropertyChanged("IsDateModeDateRange");
                RaisePropertyChanged("IsDateModeRecurring");
                RaisePropertyChanged("SelectedScheduleFrequencyIndex");
                RaisePropertyChanged("IsWeeklyFrequency");
                RaisePropertyChanged("IsMonthlyFrequency");
                RaisePropertyChanged("SelectedMonthlyWeekOccurrenceIndex");
                RaisePropertyChanged("SelectedMonthlyWeekday");
                RaisePropertyChanged("IsScheduleSelected");
                // The weekday list is reloaded first so the picker shows the new schedule's
                // WeeklyDays; the reload is flagged and does not write back. Rows are then
                // rebuilt, keeping the row with the same date selected when the new schedule has
                // it.
                this.RefreshSelectedWeekdaysFromSchedule();
                this.SetScheduleRows();
            }
        }
    }
    public bool IsScheduleSelected => this.SelectedSchedule != null;

    private void SelectedSchedule_PropertyChanged(object? sender, PropertyChangedEventArgs? e) {
        // Only StartDate and EndDate changes matter here. Narrowing a range deletes this
        // schedule's duties on days dropped from the window; other property changes, such as a new
        // name, are ignored, and a null e fails both checks.
        if (e?.PropertyName == "StartDate" || e?.PropertyName == "EndDate") {
            this.DeleteDutiesForDatesNoLongerInSchedule();
            this.SetScheduleRows();
        }
    }

    /// <summary>
    /// Builds a new collection on every read, filtered from RolesList by schedule ID and kept in
    /// RolesList order. Because it is never the same instance, commands that change roles raise
    /// "Roles" to make bindings read it again, and each IndexOf call in the move checks works on a
    /// fresh copy.
    /// </summary>
    public ObservableCollection<Role> Roles {
        get {
            if (this.SelectedSchedule != null)
                return new ObservableCollection<Role>(this._nwsDataObject.RolesList.Where(x => x.ScheduleID == this.SelectedSchedule.ID));

            return new ObservableCollection<Role>();
        }
    }
    private Role? _selectedRole;
    public Role? SelectedRole {
        get { return this._selectedRole; }
        set {
            // Both SelectedRolePositions and IsRoleSelected read this role, so they are raised
            // along with it.
            if (this._selectedRole != value) {
                this._selectedRole = value;
                this.RaisePropertyChanged("SelectedRole");
                this.RaisePropertyChanged("SelectedRolePositions");
                this.RaisePropertyChanged("IsRoleSelected");
            }
        }
    }
    public bool IsRoleSelected => this.SelectedRole != null;
    private ObservableCollection<CustomScheduleDisplayRow> _scheduleRows = new ObservableCollection<CustomScheduleDisplayRow>();
    public ObservableCollection<CustomScheduleDisplayRow> ScheduleRows {
        get {
            return this._scheduleRows;
        }
        set {
            // SetScheduleRows always supplies a new collection, so every rebuild passes this check
            // and the grid gets the whole new set of rows.
            if (this._scheduleRows != value) {
                this._scheduleRows = value;
                this.RaisePropertyChanged("ScheduleRows");
            }
        }
    }
    private CustomScheduleDisplayRow? _selectedScheduleRow;
    public CustomScheduleDisplayRow? SelectedScheduleRow {
        get { return this._selectedScheduleRow; }
        set {
            // The role display list and the formatted date both come from this row, so they are
            // raised with it.
            if (this._selectedScheduleRow != value) {
                this._selectedScheduleRow = value;
                this.RaisePropertyChanged("SelectedScheduleRow");
                this.RaisePropertyChanged("SelectedScheduleRowRoleDisplays");
                this.RaisePropertyChanged("SelectedScheduleDateDisplay");
            }
        }
    }
    /// <summary>
    /// Returns an empty list instead of null when no row is selected, so bindings always get a
    /// list.
    /// </summary>
    public List<CustomScheduleRoleDisplay> SelectedScheduleRowRoleDisplays => this.SelectedScheduleRow?.RoleDisplays ?? new List<CustomScheduleRoleDisplay>();
    public string SelectedScheduleDateDisplay {
        get {
            if (this.SelectedScheduleRow != null)
                return this.SelectedScheduleRow.Date.ToString(this._nwsDataObject.Settings.ShortDateFormat);

            return "";
        }
    }
    private DateTime? _newSelectedDate;
    public DateTime? NewSelectedDate {
        get { return this._newSelectedDate; }
        set {
            if (this._newSelectedDate != value) {
                // Input for AddSelectedDate; only its date part is used, and the value stays set
                // after a date is added.
                this._newSelectedDate = value;
                this.RaisePropertyChanged("NewSelectedDate");
            }
        }
    }
    private DateTime? _selectedDateToRemove;
    public DateTime? SelectedDateToRemove {
        get { return this._selectedDateToRemove; }
        set {
            if (this._selectedDateToRemove != value) {
                // Input for RemoveSelectedDate; removal matches on the date part only, so any time
                // of day is ignored.
                this._selectedDateToRemove = value;
                this.RaisePropertyChanged("SelectedDateToRemove");
            }
        }
    }
    public int SelectedScheduleDateModeIndex {
        get {
            // The combo index is the numeric value of ScheduleDateMode, so the list order in the
            // view must match the enum values; -1 means no selection when no schedule is chosen.
            if (this.SelectedSchedule != null)
                return (int)this.SelectedSchedule.DateMode;

            return -1;
        }
        set {
            // A negative index, such as -1 for a cleared selection, changes nothing.
            if (this.SelectedSchedule == null || value < 0)
                return;

            ScheduleDateMode selectedMode = (ScheduleDateMode)value;

            // Switching mode clears the data the new mode does not use: SelectedDates clears the
            // start and end dates, DateRange clears the explicit list, and Recurring clears both.
            // Weekly days, frequency and monthly settings are left as they are in every mode.
            if (this.SelectedSchedule.DateMode != selectedMode) {
                this.SelectedSchedule.DateMode = selectedMode;

                if (selectedMode == ScheduleDateMode.SelectedDates) {
                    this.SelectedSchedule.StartDate = null;
                    this.SelectedSchedule.EndDate = null;
                }
                else if (selectedMode == ScheduleDateMode.DateRange) {
                    this.SelectedSchedule.SelectedDates = new List<DateTime>();
                }
                else if (selectedMode == ScheduleDateMode.Recurring) {
                    this.SelectedSchedule.SelectedDates = new List<DateTime>();
                    this.SelectedSchedule.StartDate = null;
                    this.SelectedSchedule.EndDate = null;
                }

                this.RaisePropertyChanged("SelectedScheduleDateModeIndex");
                this.RaisePropertyChanged("IsDateModeSelectedDates");
                this.RaisePropertyChanged("IsDateModeDateRange");
                this.RaisePropertyChanged("IsDateModeRecurring");
                // Cleanup runs after the mode is set, so it checks dates under the new rule. For
                // example, switching to SelectedDates with an empty list yields no dates, so every
                // duty of this schedule's roles inside the window is deleted.
                this.DeleteDutiesForDatesNoLongerInSchedule();
                this.SetScheduleRows();
            }
        }
    }
    /// <summary>
    /// Fixed Monday-to-Sunday items. SelectedWeekdays and SelectedMonthlyWeekday both look items up
    /// here by DayOfWeek, so the view sees the same instances in both lists.
    /// </summary>
    public ObservableCollection<WeekdayDisplayItem> Weekdays { get; }
    private ObservableCollection<WeekdayDisplayItem> _selectedWeekdays;
    public ObservableCollection<WeekdayDisplayItem> SelectedWeekdays {
        get => this._selectedWeekdays;
        set {
            // Replacing the collection moves the change handler to the new one, turns null into an
            // empty list, and at once overwrites the schedule's WeeklyDays from the new
            // collection.
            if (!ReferenceEquals(this._selectedWeekdays, value)) {
                if (this._selectedWeekdays != null)
                    this._selectedWeekdays.CollectionChanged -= SelectedWeekdays_CollectionChanged;

                this._selectedWeekdays = value ?? new ObservableCollection<WeekdayDisplayItem>();
                this._selectedWeekdays.CollectionChanged += SelectedWeekdays_CollectionChanged;
                this.SyncSelectedWeekdaysToSchedule();
                this.RaisePropertyChanged("SelectedWeekdays");
            }
        }
    }
    /// <summary>
    /// At most one of these three flags is true, and all three are false when no schedule is
    /// selected.
    /// </summary>
    public bool IsDateModeSelectedDates => this.SelectedSchedule != null && this.SelectedSchedule.DateMode == ScheduleDateMode.SelectedDates;
    public bool IsDateModeDateRange => this.SelectedSchedule != null && this.SelectedSchedule.DateMode == ScheduleDateMode.DateRange;
    public bool IsDateModeRecurring => this.SelectedSchedule != null && this.SelectedSchedule.DateMode == ScheduleDateMode.Recurring;
    /// <summary>
    /// Same index mapping as the date mode, using ScheduleFrequency values. Frequency only affects
    /// dates in Recurring mode, because GetScheduleDates handles the other two modes first.
    /// </summary>
    public int SelectedScheduleFrequencyIndex {
        get {
            if (this.SelectedSchedule != null)
                return (int)this.SelectedSchedule.Frequency;

            return -1;
        }
        set {
            if (this.SelectedSchedule == null || value < 0)
                return;

            ScheduleFrequency selectedFrequency = (ScheduleFrequency)value;

            if (this.SelectedSchedule.Frequency != selectedFrequency) {
                this.SelectedSchedule.Frequency = selectedFrequency;
                this.RaisePropertyChanged("SelectedScheduleFrequencyIndex");
                this.RaisePropertyChanged("IsWeeklyFrequency");
                this.RaisePropertyChanged("IsMonthlyFrequency");
                this.DeleteDutiesForDatesNoLongerInSchedule();
                this.SetScheduleRows();
            }
        }
    }
    /// <summary>
    /// Maps the stored occurrence to a list index: 1 to 4 become 0 to 3, -1 (the last matching
    /// weekday of the month) becomes 4, and any other stored value shows as no selection.
    /// </summary>
    public int SelectedMonthlyWeekOccurrenceIndex {
        get {
            if (this.SelectedSchedule == null || !this.SelectedSchedule.MonthlyWeekOccurrence.HasValue)
                return -1;
            if (this.SelectedSchedule.MonthlyWeekOccurrence.Value == 1)
                return 0;
            if (this.SelectedSchedule.MonthlyWeekOccurrence.Value == 2)
                return 1;
            if (this.SelectedSchedule.MonthlyWeekOccurrence.Value == 3)
                return 2;
            if (this.SelectedSchedule.MonthlyWeekOccurrence.Value == 4)
                return 3;
            if (this.SelectedSchedule.MonthlyWeekOccurrence.Value == -1)
                return 4;

            return -1;
        }
        set {
            if (this.SelectedSchedule == null || value < 0)
                return;

            // Reverse mapping: index 4 stores -1, and an index above 4 stores null, which makes
            // monthly recurrence produce no dates.
            int? selectedOccurrence = null;
            if (value == 0) selectedOccurrence = 1;
            else if (value == 1) selectedOccurrence = 2;
            else if (value == 2) selectedOccurrence = 3;
            else if (value == 3) selectedOccurrence = 4;
            else if (value == 4) selectedOccurrence = -1;

            if (this.SelectedSchedule.MonthlyWeekOccurrence != selectedOccurrence) {
                this.SelectedSchedule.MonthlyWeekOccurrence = selectedOccurrence;
                this.RaisePropertyChanged("SelectedMonthlyWeekOccurrenceIndex");
                this.DeleteDutiesForDatesNoLongerInSchedule();
                this.SetScheduleRows();
            }
        }
    }
    public bool IsWeeklyFrequency {
        get => this.SelectedSchedule != null && this.SelectedSchedule.Frequency == ScheduleFrequency.Weekly;
        set {
            // Acts only on true, so the false sent when the paired option is unchecked is ignored.
            // There is no equality check, so selecting Weekly again still runs cleanup and
            // rebuilds the rows.
            if (this.SelectedSchedule != null && value) {
                this.SelectedSchedule.Frequency = ScheduleFrequency.Weekly;
                this.RaisePropertyChanged("IsWeeklyFrequency");
                this.RaisePropertyChanged("IsMonthlyFrequency");
                this.DeleteDutiesForDatesNoLongerInSchedule();
                this.SetScheduleRows();
            }
        }
    }
    public bool IsMonthlyFrequency {
        get => this.SelectedSchedule != null && this.SelectedSchedule.Frequency == ScheduleFrequency.Monthly;
        set {
            // Mirror of IsWeeklyFrequency for the monthly option; it also acts only on true and
            // always runs cleanup.
            if (this.SelectedSchedule != null && value) {
                this.SelectedSchedule.Frequency = ScheduleFrequency.Monthly;
                this.RaisePropertyChanged("IsWeeklyFrequency");
                this.RaisePropertyChanged("IsMonthlyFrequency");
                this.DeleteDutiesForDatesNoLongerInSchedule();
                this.SetScheduleRows();
            }
        }
    }
    public WeekdayDisplayItem? SelectedMonthlyWeekday {
        get {
            if (this.SelectedSchedule == null || !this.SelectedSchedule.MonthlyWeekday.HasValue)
                return null;

            // Returns the shared Weekdays item for the stored day, so a selector bound to Weekdays
            // can match it by reference.
            return this.Weekdays.FirstOrDefault(x => x.DayOfWeek == this.SelectedSchedule.MonthlyWeekday.Value);
        }
        set {
            if (this.SelectedSchedule != null) {
                DayOfWeek? selectedWeekday = value?.DayOfWeek;

                if (this.SelectedSchedule.MonthlyWeekday != selectedWeekday) {
                    // Setting null clears MonthlyWeekday, and GetMonthlyScheduleDates then skips
                    // every month, so cleanup removes all of this schedule's duties inside the
                    // window.
                    this.SelectedSchedule.MonthlyWeekday = selectedWeekday;
                    this.RaisePropertyChanged("SelectedMonthlyWeekday");
                    this.DeleteDutiesForDatesNoLongerInSchedule();
                    this.SetScheduleRows();
                }
            }
        }
    }
    public int SelectedRolePositions {
        // Shows 1 when no role is selected, which is the same minimum SetScheduleRows uses for a
        // slot count.
        get => this.SelectedRole?.Positions ?? 1;
        set {
            if (this.SelectedRole == null)
                return;
            if (this.SelectedRole.Positions == value)
                return;

            // Lowering the count only rebuilds the rows. Duties with higher position numbers stay
            // in DutiesList but are no longer looked up, because rows only cover positions 1 to
            // Positions.
            this.SelectedRole.Positions = value;
            this.RaisePropertyChanged("SelectedRolePositions");
            this.SetScheduleRows();
        }
    }

    /// <summary>
    /// A new list is built on every read, with the three target types labelled from the program's
    /// UI text.
    /// </summary>
    public List<AssignToTypeItem> WeekendAssignmentAssignToTypes => new List<AssignToTypeItem>() {
        new AssignToTypeItem() {Type = AssignToTypes.Person, Text = this._nwsDataObject.ProgramUI.Person },
        new AssignToTypeItem() { Type = AssignToTypes.FieldServiceGroup, Text = this._nwsDataObject.ProgramUI.FieldServiceGroups },
        new AssignToTypeItem() { Type = AssignToTypes.OtherGroup, Text = this._nwsDataObject.ProgramUI.OtherGroups }
    };
    private string? _assignmentTitle;
    public string? AssignmentTitle {
        get { return this._assignmentTitle; }
        set {
            if (this._assignmentTitle != value) {
                this._assignmentTitle = value;
                this.RaisePropertyChanged("AssignmentTitle");
            }
        }
    }
    private List<SelectUserAssignment>? _selectUserList;
    public List<SelectUserAssignment>? SelectUserList {
        get { return this._selectUserList; }
        set {
            if (this._selectUserList != value) {
                this._selectUserList = value;
                this.RaisePropertyChanged("SelectUserList");
            }
        }
    }
    private SelectUserAssignment? _selectedUser;
    public SelectUserAssignment? SelectedUser {
        get { return this._selectedUser; }
        set {
            if (this._selectedUser != value) {
                this._selectedUser = value;
                this.RaisePropertyChanged("SelectedUser");
            }
        }
    }
    private string? _customUserName;
    public string? CustomUserName {
        get { return this._customUserName; }
        set {
            if (this._customUserName != value) {
                this._customUserName = value;
                this.RaisePropertyChanged("CustomUserName");
            }
        }
    }
    private AssignToTypes _selectedAssignToType;
    public AssignToTypes SelectedAssignToType {
        get { return this._selectedAssignToType; }
        set {
            if (this._selectedAssignToType != value) {
                this._selectedAssignToType = value;
                this.RaisePropertyChanged("SelectedAssignToType");
                // The candidate list depends on the type, so it is rebuilt whenever the type
                // changes.
                this.UpdateSelectUserList();
            }
        }
    }
    public string SelectUserSearchText {
        get => this._selectUserSearchText;
        set {
            if (this._selectUserSearchText == value)
                return;

            this._selectUserSearchText = value;
            this.RaisePropertyChanged("SelectUserSearchText");
            // Re-runs FilterSelectUserList on each item; the view is null until
            // UpdateSelectUserList first runs.
            this.SelectUserListView?.Refresh();
        }
    }
    /// <summary>
    /// Replaced on each UpdateSelectUserList call and set without change notification.
    /// </summary>
    public ICollectionView? SelectUserListView { get; private set; }
    public bool IsFreeTextSelected => false;

    /// <summary>
    /// Shared gate for every command: the program must not be expired and the user must have edit
    /// access to custom schedules.
    /// </summary>
    private bool CanEditCustomSchedulesExecute() =>
        this._nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired &&
        this._nwsDataObject.UserAccess.ScheduleCustomSchedulesAccess == ViewAccessTypes.Edit;

    /// <summary>
    /// Each read creates a new RelayCommand around the same execute and can-execute methods.
    /// </summary>
    public ICommand AddSchedule => new RelayCommand(AddScheduleExecute, CanAddScheduleExecute);
    private bool CanAddScheduleExecute() =>
        this.CanEditCustomSchedulesExecute();

    private void AddScheduleExecute() {
        if (this.CanAddScheduleExecute()) {
            // A new schedule starts in SelectedDates mode with an empty list, so it has no rows
            // until dates are added; its name is the localized schedule word in angle brackets.
            this.SelectedSchedule = new Schedule() {
                ID = this._nwsDataObject.ScheduleNextID(),
                Name = $"<{this._nwsDataObject.ProgramUI.Schedule}>",
                DateMode = ScheduleDateMode.SelectedDates,
                SelectedDates = new List<DateTime>()
            };

            this._nwsDataObject.AddUpdateSchedule(this.SelectedSchedule, false);
            // The setter has already refreshed weekdays and rows; they run again after
            // AddUpdateSchedule has been given the schedule.
            this.RefreshSelectedWeekdaysFromSchedule();
            this.SetScheduleRows();
        }
    }

    public ICommand RemoveSchedule => new RelayCommand(RemoveScheduleExecute, CanRemoveScheduleExecute);
    private bool CanRemoveScheduleExecute() =>
        this.CanEditCustomSchedulesExecute() &&
        this.SelectedSchedule != null;

    private void RemoveScheduleExecute() {
        if (this.CanRemoveScheduleExecute()) {
            Schedule scheduleToDelete = this.SelectedSchedule!;
            // Role IDs are captured before the roles are deleted, because the duty query below
            // still needs them afterwards.
            List<Role> rolesToDelete = this._nwsDataObject.RolesList.Where(x => x.ScheduleID == scheduleToDelete.ID).ToList();
            List<int> scheduleRoleIDs = rolesToDelete.Select(x => x.ID).ToList();

            this._nwsDataObject.DeleteSchedule(scheduleToDelete.ID);

            foreach (var role in rolesToDelete) {
                this._nwsDataObject.DeleteRole(role.ID);
            }
            // Deletes every duty of the removed roles, whatever its date, unlike the
            // window-limited cleanup. ToList takes a snapshot so the loop does not enumerate the
            // live DutiesList while deleting.
            foreach (var duty in this._nwsDataObject.DutiesList.Where(x => scheduleRoleIDs.Contains(x.CustomScheduleRoleID)).ToList()) {
                this._nwsDataObject.DeleteDuty(duty.ID);
            }

            // Moves to the first schedule in SchedulesListUser, or to null when the list is empty.
            this.SelectedSchedule = this._nwsDataObject.SchedulesListUser.FirstOrDefault();
            this.SetScheduleRows();
        }
    }

    public ICommand AddSelectedDate => new RelayCommand(AddSelectedDateExecute, CanAddSelectedDateExecute);
    private bool CanAddSelectedDateExecute() =>
        this.CanEditCustomSchedulesExecute() &&
        this.SelectedSchedule != null &&
        this.NewSelectedDate != null;

    private void AddSelectedDateExecute() {
        if (this.CanAddSelectedDateExecute()) {
            // Works on a copy and assigns a new list, so the schedule gets a new reference instead
            // of being changed in place.
            List<DateTime> selectedDates = this.SelectedSchedule!.SelectedDates?.ToList() ?? new List<DateTime>();
            DateTime newDateOnly = this.NewSelectedDate!.Value.Date;

            // Dates are stored without time and kept unique and sorted. For example, with days 3
            // and 10 of a month, adding day 7 gives 3, 7, 10; adding day 7 again changes nothing.
            // Adding a date cannot drop one, so no cleanup is needed.
            if (!selectedDates.Any(x => x.Date == newDateOnly)) {
                selectedDates.Add(newDateOnly);
                this.SelectedSchedule.SelectedDates = selectedDates.OrderBy(x => x.Date).ToList();

                // Raised so bindings that show the schedule's date list read the new list.
                this.RaisePropertyChanged("SelectedSchedule");
                this.SetScheduleRows();
            }
        }
    }

    public ICommand RemoveSelectedDate => new RelayCommand(RemoveSelectedDateExecute, CanRemoveSelectedDateExecute);
    private bool CanRemoveSelectedDateExecute() =>
        this.CanEditCustomSchedulesExecute() &&
        this.SelectedSchedule != null &&
        this.SelectedDateToRemove != null;

    private void RemoveSelectedDateExecute() {
        if (this.CanRemoveSelectedDateExecute()) {
            List<DateTime> selectedDates = this.SelectedSchedule!.SelectedDates?.ToList() ?? new List<DateTime>();
            // Removes every entry with the same date part as SelectedDateToRemove and keeps the
            // rest sorted.
            selectedDates = selectedDates.Where(x => x.Date != this.SelectedDateToRemove!.Value.Date).OrderBy(x => x.Date).ToList();

            this.SelectedSchedule.SelectedDates = selectedDates;
            // Deletes this schedule's duties on the removed date inside the window before the rows
            // are rebuilt.
            this.DeleteDutiesForDatesNoLongerInSchedule();

            this.RaisePropertyChanged("SelectedSchedule");
            this.SetScheduleRows();
        }
    }

    public ICommand AddRole => new RelayCommand(AddRoleExecute, CanAddRoleExecute);
    private bool CanAddRoleExecute() =>
        this.CanEditCustomSchedulesExecute() &&
        this.SelectedSchedule != null;

    private void AddRoleExecute() {
        if (this.CanAddRoleExecute()) {
            // The next order is one more than the highest existing Order, or 1 when there are no
            // roles. For example, orders 1, 2 and 5 give 6.
            int nextOrder = this.Roles.Any() ? this.Roles.Max(role => role.Order) + 1 : 1;
            // The new role becomes the selected role, named with the localized name word in angle
            // brackets and given one position.
            this.SelectedRole = new Role() {
                ID = this._nwsDataObject.RoleNextID(),
                Name = $"<{this._nwsDataObject.ProgramUI.Name}>",
                ScheduleID = this.SelectedSchedule!.ID,
                Positions = 1,
                Order = nextOrder
            };
            this._nwsDataObject.AddUpdateRole(this.SelectedRole, false);

            this.RaisePropertyChanged("Roles");
            this.SetScheduleRows();
        }
    }

    public ICommand RemoveRole => new RelayCommand(RemoveRoleExecute, CanRemoveRoleExecute);
    private bool CanRemoveRoleExecute() =>
        this.CanEditCustomSchedulesExecute() &&
        this.SelectedRole != null;

    private void RemoveRoleExecute() {
        if (this.CanRemoveRoleExecute()) {
            Role roleToDelete = this.SelectedRole!;
            this._nwsDataObject.DeleteRole(roleToDelete.ID);

            // Deletes all duties of the removed role, whatever their date, from a snapshot of
            // DutiesList.
            foreach (var duty in this._nwsDataObject.DutiesList.Where(x => x.CustomScheduleRoleID == roleToDelete.ID).ToList()) {
                this._nwsDataObject.DeleteDuty(duty.ID);
            }

            this.SelectedRole = null;
            // Renumbers the remaining roles 1 to n in Roles order. For example, orders 1, 3 and 4
            // left after a removal become 1, 2 and 3.
            this.NormalizeRoleOrders();

            this.RaisePropertyChanged("Roles");
            this.SetScheduleRows();
        }
    }

    public ICommand MoveRoleUp => new RelayCommand(MoveRoleUpExecute, CanMoveRoleUpExecute);
    private bool CanMoveRoleUpExecute() =>
        this.CanEditCustomSchedulesExecute() &&
        this.SelectedRole != null &&
        this.Roles.IndexOf(this.SelectedRole) > 0;

    private void MoveRoleUpExecute() {
        if (this.CanMoveRoleUpExecute()) {
            // The neighbour is found by position in Roles, which keeps RolesList order, and only
            // the two Order values are swapped; both Role objects stay in place.
            List<Role> orderedRoles = this.Roles.ToList();
            int currentIndex = orderedRoles.IndexOf(this.SelectedRole!);
            Role currentRole = orderedRoles[currentIndex];
            Role previousRole = orderedRoles[currentIndex - 1];

            (currentRole.Order, previousRole.Order) = (previousRole.Order, currentRole.Order);

            this.RaisePropertyChanged("Roles");
            this.SetScheduleRows();
            this.SelectedRole = currentRole;
        }
    }

    public ICommand MoveRoleDown => new RelayCommand(MoveRoleDownExecute, CanMoveRoleDownExecute);
    private bool CanMoveRoleDownExecute() =>
        this.CanEditCustomSchedulesExecute() &&
        this.SelectedRole != null &&
        this.Roles.IndexOf(this.SelectedRole) >= 0 &&
        this.Roles.IndexOf(this.SelectedRole) < this.Roles.Count - 1;

    private void MoveRoleDownExecute() {
        if (this.CanMoveRoleDownExecute()) {
            List<Role> orderedRoles = this.Roles.ToList();
            int currentIndex = orderedRoles.IndexOf(this.SelectedRole!);
            Role currentRole = orderedRoles[currentIndex];
            // Same swap as MoveRoleUp, but with the next role in Roles.
            Role nextRole = orderedRoles[currentIndex + 1];

            (currentRole.Order, nextRole.Order) = (nextRole.Order, currentRole.Order);

            this.RaisePropertyChanged("Roles");
            this.SetScheduleRows();
            this.SelectedRole = currentRole;
        }
    }

    public ICommand EditSelectedNotes => new RelayCommand(EditSelectedNotesExecute, CanEditSelectedNotesExecute);
    private bool CanEditSelectedNotesExecute() =>
        this.CanEditCustomSchedulesExecute() &&
        this.SelectedRole != null;

    private void EditSelectedNotesExecute() {
        // The notes go through SelectedNotes because the dialog is bound to this view model, not
        // to the role.
        this.SelectedNotes = this.SelectedRole!.Notes;

        EditNotesView editNotesView = new EditNotesView(this.SelectedRole.Name) {
            Owner = Application.Current.MainWindow,
            DataContext = this
        };
        // ShowDialog blocks until the dialog closes. The notes are then copied back whatever the
        // dialog result, so the dialog's own bindings decide what SelectedNotes holds.
        editNotesView.ShowDialog();

        this.SelectedRole.Notes = this.SelectedNotes;
    }

    public ICommand RefreshScheduleRows => new RelayCommand(RefreshScheduleRowsExecute, CanRefreshScheduleRowsExecute);
    private bool CanRefreshScheduleRowsExecute() =>
        this.CanEditCustomSchedulesExecute() &&
        this.SelectedSchedule != null;

    private void RefreshScheduleRowsExecute() {
        if (this.CanRefreshScheduleRowsExecute())
            this.SetScheduleRows();
    }

    public ICommand SelectDutyUser => new RelayCommand<CustomSchedulePositionDisplay>(SelectDutyUserExecute, CanSelectDutyUserExecute);
    private bool CanSelectDutyUserExecute(CustomSchedulePositionDisplay? selectedPosition) =>
        this.CanEditCustomSchedulesExecute() &&
        selectedPosition != null;

    private void SelectDutyUserExecute(CustomSchedulePositionDisplay? selectedPosition) {
        if (this.CanSelectDutyUserExecute(selectedPosition)) {
            // The position's role is looked up only among the current schedule's roles; if it is
            // not found, nothing happens.
            Role? selectedRole = this.Roles.FirstOrDefault(role => role.ID == selectedPosition!.RoleID);
            if (selectedRole == null)
                return;

            this.AssignmentTitle = selectedRole.Name;

            // An existing assignment must match the date part, role, position number and the
            // custom-schedule duty type.
            Duty? existingDuty = this._nwsDataObject.DutiesList.FirstOrDefault(duty =>
                duty.Date.Date == selectedPosition!.Date.Date &&
                duty.CustomScheduleRoleID == selectedPosition.RoleID &&
                duty.CustomSchedulePosition == selectedPosition.Position &&
                duty.Type == DutyTypes.CustomSchedule
            );
            if (existingDuty != null) {
                this.SelectedAssignToType = existingDuty.AssignTo;
                // The setter above only rebuilds the list when the type changes, so this call
                // makes sure the list is current even when the type is the same.
                this.UpdateSelectUserList();

                // A duty keeps either a person ID or a group ID in UserID, so the match uses the
                // field that fits the assign-to type.
                if (this.SelectedAssignToType == AssignToTypes.Person)
                    this.SelectedUser = this.SelectUserList?.FirstOrDefault(selectUser => selectUser.PersonID == existingDuty.UserID);
                else if (this.SelectedAssignToType == AssignToTypes.FieldServiceGroup || this.SelectedAssignToType == AssignToTypes.OtherGroup)
                    this.SelectedUser = this.SelectUserList?.FirstOrDefault(selectUser => selectUser.GroupID == existingDuty.UserID);
                else
                    this.SelectedUser = null;

                this.CustomUserName = existingDuty.UserName ?? "";
            }
            else {
                // With no existing duty, the dialog opens on persons with nothing selected.
                this.SelectedAssignToType = AssignToTypes.Person;
                this.UpdateSelectUserList();
                this.SelectedUser = null;
                this.CustomUserName = "";
            }

            SelectUserView selectUserView = new SelectUserView() {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            // Shows the dialog modally; only a true result saves the choice.
            bool? assigned = selectUserView.ShowDialog();

            // On cancel or close, the choice is dropped and the existing duty is left untouched.
            if (assigned != true) {
                this.SelectedUser = null;
                return;
            }

            // The chosen person or group ID, or 0 when nothing is selected. For example, if the
            // user cleared the selection and confirmed, this is 0.
            int assignmentId =
                this.SelectedAssignToType == AssignToTypes.Person ? this.SelectedUser?.PersonID ?? 0 :
                this.SelectedAssignToType == AssignToTypes.FieldServiceGroup || this.SelectedAssignToType == AssignToTypes.OtherGroup ? this.SelectedUser?.GroupID ?? 0 :
                0;

            if (existingDuty != null) {
                // A change of ID, type or name means the old duty is replaced. For example, with
                // an existing duty for person 12: choosing person 12 again with the same name
                // keeps it; choosing 15 deletes it and adds a new one; choosing nobody (ID 0)
                // deletes it and adds nothing, which removes the assignment.
                bool isChangingAssignment =
                    existingDuty.UserID != assignmentId ||
                    existingDuty.AssignTo != this.SelectedAssignToType ||
                    (existingDuty.UserName ?? "") != (this.CustomUserName ?? "");

                if (isChangingAssignment) {
                    this._nwsDataObject.DeleteDuty(existingDuty.ID);
                }
                else {
                    // The existing duty already matches the choice, so it is kept as it is.
                    assignmentId = 0;
                }
            }
            // A zero ID means either nothing was chosen or the existing duty already matches, so
            // no duty is added.
            if (assignmentId != 0) {
                // The new duty takes the position's date, role and position number, and its
                // UserName is always empty.
                Duty dutyToAdd = new Duty() {
                    ID = this._nwsDataObject.DutyNextID(),
                    Date = selectedPosition!.Date,
                    Type = DutyTypes.CustomSchedule,
                    AssignTo = this.SelectedAssignToType,
                    UserID = assignmentId,
                    CustomScheduleRoleID = selectedPosition.RoleID,
                    CustomSchedulePosition = selectedPosition.Position,
                    UserName = ""
                };
                this._nwsDataObject.AddUpdateDuty(dutyToAdd, false);
            }

            // Dialog state is reset so the next position starts clean, then rows are rebuilt to
            // show the new name.
            this.SelectedUser = null;
            this.CustomUserName = "";
            this.SetScheduleRows();
        }
    }

    public ICommand ClearSelectedUser => new RelayCommand(ClearSelectedUserExecute, CanClearSelectedUserExecute);
    private bool CanClearSelectedUserExecute() =>
        this.CanEditCustomSchedulesExecute() &&
        this.SelectedUser != null;

    private void ClearSelectedUserExecute() {
        if (this.CanClearSelectedUserExecute()) {
            this.CustomUserName = "";
            this.SelectedUser = null;
        }
    }

    private void UpdateSelectUserList() {
        // Persons are sorted by last name and then first name. Groups put their name in LastName
        // with an empty FirstName and are sorted by name. Any other type gives an empty list.
        if (this.SelectedAssignToType == AssignToTypes.Person)
            this.SelectUserList = this._nwsDataObject.PersonsListHere.Select(person => new SelectUserAssignment() {
                PersonID = person.PersonID,
                FirstName = person.FirstName,
                LastName = person.LastName,
            }).OrderBy(selectUser => selectUser.LastName).ThenBy(selectUser => selectUser.FirstName).ToList();
        else if (this.SelectedAssignToType == AssignToTypes.FieldServiceGroup)
            this.SelectUserList = this._nwsDataObject.FieldServiceGroupsList.Select(fieldServiceGroup => new SelectUserAssignment() {
                GroupID = fieldServiceGroup.ID,
                FirstName = "",
                LastName = fieldServiceGroup.Name
            }).OrderBy(selectUser => selectUser.LastName).ToList();
        else if (this.SelectedAssignToType == AssignToTypes.OtherGroup)
            this.SelectUserList = this._nwsDataObject.OtherGroupsList.Select(otherGroup => new SelectUserAssignment() {
                GroupID = otherGroup.ID,
                FirstName = "",
                LastName = otherGroup.Name
            }).OrderBy(selectUser => selectUser.LastName).ToList();
        else
            this.SelectUserList = new List<SelectUserAssignment>();

        // The list is new each time, so a new default view is fetched and the filter is attached
        // to it again.
        this.SelectUserListView = CollectionViewSource.GetDefaultView(this.SelectUserList);
        this.SelectUserListView.Filter = FilterSelectUserList;
    }

    /// <summary>
    /// Case-insensitive substring match on "First Last". For example, "n sm" matches "John Smith"
    /// because "john smith" contains it. Groups have an empty first name, so the text searched is "
    /// Name". A blank search shows every item.
    /// </summary>
    private bool FilterSelectUserList(object item) {
        if (item is not SelectUserAssignment selectUser)
            return false;
        if (string.IsNullOrWhiteSpace(this.SelectUserSearchText))
            return true;

        string fullName = $"{selectUser.FirstName} {selectUser.LastName}".ToLower();
        string searchText = this.SelectUserSearchText.ToLower();

        return fullName.Contains(searchText);
    }

    private List<Duty> GetDutiesForDatesNoLongerInSchedule(ScheduleDateMode? overrideDateMode = null) {
        if (this.SelectedSchedule == null)
            return new List<Duty>();

        List<int> roleIDs = this.Roles.Select(x => x.ID).ToList();
        // With an override mode, dates are worked out as if the schedule used that mode, without
        // changing the schedule.
        HashSet<DateTime> validScheduleDates = this.GetScheduleDates(this.SelectedSchedule, this.DisplayStartDate, this.DisplayEndDate, overrideDateMode)
            .Select(x => x.Date).Distinct().ToHashSet();

        // Only duties of this schedule's roles, dated inside the window, and on a day the rule no
        // longer yields are returned. For example, narrowing a range from days 1–10 to 1–5 returns
        // the duties on days 6 to 10.
        return this._nwsDataObject.DutiesList.Where(x =>
            roleIDs.Contains(x.CustomScheduleRoleID) &&
            x.Date.Date >= this.DisplayStartDate.Date &&
            x.Date.Date <= this.DisplayEndDate.Date &&
            !validScheduleDates.Contains(x.Date.Date)
        ).ToList();
    }

    /// <summary>
    /// Runs against the schedule's current settings, so callers change the settings first and call
    /// this afterwards.
    /// </summary>
    private void DeleteDutiesForDatesNoLongerInSchedule() {
        List<Duty> invalidDuties = this.GetDutiesForDatesNoLongerInSchedule();

        foreach (Duty duty in invalidDuties) {
            this._nwsDataObject.DeleteDuty(duty.ID);
        }
    }

    public void SetScheduleRows() {
        ObservableCollection<CustomScheduleDisplayRow> scheduleRows = new ObservableCollection<CustomScheduleDisplayRow>();

        // With no schedule, the grid is emptied and the row selection cleared.
        if (this.SelectedSchedule == null) {
            this.ScheduleRows = scheduleRows;
            this.SelectedScheduleRow = null;
            return;
        }

        DateTime displayStartDate = this.DisplayStartDate.Date;
        DateTime displayEndDate = this.DisplayEndDate.Date;
        // The selected date is saved before ScheduleRows and SelectedScheduleRow are replaced, so
        // the same date can be selected again afterwards.
        DateTime? previouslySelectedDate = this.SelectedScheduleRow?.Date.Date;
        List<DateTime> scheduleDates = this.GetScheduleDates(this.SelectedSchedule, displayStartDate, displayEndDate).OrderBy(x => x.Date).ToList();
        List<Role> roles = this._nwsDataObject.RolesList.Where(x => x.ScheduleID == this.SelectedSchedule.ID).ToList();

        foreach (DateTime scheduleDate in scheduleDates) {
            CustomScheduleDisplayRow scheduleRow = new CustomScheduleDisplayRow() {
                Date = scheduleDate.Date,
                DisplayDate = scheduleDate.ToString($"{this._nwsDataObject.Settings.ShortDateFormat} (ddd)", this._nwsDataObject.ProgramLanguageCultureInfo),
                RoleDisplays = new List<CustomScheduleRoleDisplay>()
            };

            foreach (Role role in roles) {
                // One display per role per date, with at least one slot even when Positions is 0
                // or negative.
                CustomScheduleRoleDisplay roleDisplay = new CustomScheduleRoleDisplay() {
                    RoleID = role.ID,
                    RoleName = role.Name,
                    Positions = Math.Max(1, role.Positions),
                    PositionDisplays = new List<CustomSchedulePositionDisplay>()
                };
                List<string> displayedNames = new List<string>();

                for (int positionNumber = 1; positionNumber <= Math.Max(1, role.Positions); positionNumber++) {
                    // The first duty matching the date part, role and position is used; the duty
                    // type is not checked here.
                    Duty? duty = this._nwsDataObject.DutiesList.FirstOrDefault(x =>
                        x.Date.Date == scheduleDate.Date &&
                        x.CustomScheduleRoleID == role.ID &&
                        x.CustomSchedulePosition == positionNumber
                    );
                    string dutyUserName = this._nwsDataObject.GetDutyUserName(duty);

                    roleDisplay.PositionDisplays.Add(new CustomSchedulePositionDisplay() {
                        Date = scheduleDate.Date,
                        RoleID = role.ID,
                        Position = positionNumber,
                        Duty = duty,
                        DisplayName = dutyUserName
                    });

                    // Blank names are skipped and repeats are kept once. For example, three
                    // positions filled by A, A and nobody give the grid text "A".
                    if (!string.IsNullOrWhiteSpace(dutyUserName) && !displayedNames.Contains(dutyUserName))
                        displayedNames.Add(dutyUserName);
                }

                roleDisplay.GridDisplayText = string.Join(Environment.NewLine, displayedNames);
                scheduleRow.RoleDisplays.Add(roleDisplay);
            }

            scheduleRows.Add(scheduleRow);
        }
        this.ScheduleRows = scheduleRows;
        // Keeps the previous date selected if it is still in the schedule, otherwise picks the
        // first row, or null when there are no rows.
        this.SelectedScheduleRow = ScheduleRows.FirstOrDefault(x => x.Date.Date == previouslySelectedDate) ?? ScheduleRows.FirstOrDefault();
    }

    /// <summary>
    /// Gives the roles orders 1 to n in their current Roles order, and writes only the values that
    /// change.
    /// </summary>
    private void NormalizeRoleOrders() {
        List<Role> orderedRoles = this.Roles.ToList();

        for (int idx = 0; idx < orderedRoles.Count; idx++) {
            Role role = orderedRoles[idx];
            int normalizedOrder = idx + 1;

            if (role.Order != normalizedOrder)
                role.Order = normalizedOrder;
        }
    }

    private List<DateTime> GetScheduleDates(Schedule schedule, DateTime startDate, DateTime endDate, ScheduleDateMode? overrideDateMode = null) {
        // An override mode replaces the schedule's own mode. Any mode other than SelectedDates and
        // DateRange falls through to the recurrence branches, which choose by Frequency; an
        // unknown frequency gives no dates.
        ScheduleDateMode dateModeToUse = overrideDateMode ?? schedule.DateMode;

        if (dateModeToUse == ScheduleDateMode.SelectedDates) {
            // Explicit dates are limited to the window, reduced to their date part, and returned
            // unique and sorted.
            return (schedule.SelectedDates ?? new List<DateTime>())
                .Where(x => x.Date >= startDate.Date && x.Date <= endDate.Date)
                .Select(x => x.Date)
                .Distinct()
                .OrderBy(x => x)
                .ToList();
        }
        else if (dateModeToUse == ScheduleDateMode.DateRange) {
            return this.GetDateRangeScheduleDates(schedule, startDate, endDate);
        }
        else if (schedule.Frequency == ScheduleFrequency.Weekly) {
            return this.GetWeeklyScheduleDates(schedule, startDate, endDate);
        }
        else if (schedule.Frequency == ScheduleFrequency.Monthly) {
            return this.GetMonthlyScheduleDates(schedule, startDate, endDate);
        }

        return new List<DateTime>();
    }

    private List<DateTime> GetDateRangeScheduleDates(Schedule schedule, DateTime startDate, DateTime endDate) {
        List<DateTime> scheduleDates = new List<DateTime>();

        // A range missing either bound gives no dates.
        if (!schedule.StartDate.HasValue || !schedule.EndDate.HasValue)
            return scheduleDates;

        // The range is clipped to the window. For example, a range from 5 days before the window
        // start to 3 days after it gives the window start plus the next 3 days, 4 dates in all.
        DateTime rangeStartDate = schedule.StartDate.Value.Date < startDate.Date ? startDate.Date : schedule.StartDate.Value.Date;
        DateTime rangeEndDate = schedule.EndDate.Value.Date > endDate.Date ? endDate.Date : schedule.EndDate.Value.Date;

        // A range that lies fully outside the window leaves start after end and gives no dates.
        if (rangeStartDate > rangeEndDate)
            return scheduleDates;

        for (DateTime scheduleDate = rangeStartDate; scheduleDate <= rangeEndDate; scheduleDate = scheduleDate.AddDays(1)) {
            scheduleDates.Add(scheduleDate.Date);
        }

        return scheduleDates;
    }

    private List<DateTime> GetWeeklyScheduleDates(Schedule schedule, DateTime startDate, DateTime endDate) {
        List<DateTime> scheduleDates = new List<DateTime>();
        // Repeated weekdays are collapsed; when no weekday is set, no dates are returned.
        List<DayOfWeek> weeklyDays = schedule.WeeklyDays?.Distinct().ToList() ?? new List<DayOfWeek>();

        if (!weeklyDays.Any())
            return scheduleDates;

        // Steps through every day of the window and keeps the days whose weekday is selected. For
        // example, Monday and Thursday give two dates in each full week.
        for (DateTime scheduleDate = startDate.Date; scheduleDate <= endDate.Date; scheduleDate = scheduleDate.AddDays(1)) {
            if (weeklyDays.Contains(scheduleDate.DayOfWeek) == true) {
                scheduleDates.Add(scheduleDate.Date);
            }
        }

        return scheduleDates.Distinct().OrderBy(x => x).ToList();
    }

    private List<DateTime> GetMonthlyScheduleDates(Schedule schedule, DateTime startDate, DateTime endDate) {
        List<DateTime> scheduleDates = new List<DateTime>();
        // Starts at the first day of the window's first month so that month is included, then
        // moves one month at a time up to the window end.
        for (DateTime monthCursor = new DateTime(startDate.Year, startDate.Month, 1); monthCursor <= endDate.Date; monthCursor = monthCursor.AddMonths(1)) {
            // Without both a weekday and an occurrence, no month produces a date.
            if (schedule.MonthlyWeekday == null)
                continue;

            if (schedule.MonthlyWeekOccurrence == null)
                continue;

            DateTime? monthlyWeekOccurrenceDate = this.GetMonthlyWeekOccurrenceDate(monthCursor.Year, monthCursor.Month, schedule.MonthlyWeekday.Value, schedule.MonthlyWeekOccurrence.Value);

            if (monthlyWeekOccurrenceDate == null)
                continue;
            // The date in the first or last month can fall outside the window, for example a first
            // Monday before the window start, and is then skipped.
            if (monthlyWeekOccurrenceDate.Value.Date < startDate.Date)
                continue;
            if (monthlyWeekOccurrenceDate.Value.Date > endDate.Date)
                continue;

            scheduleDates.Add(monthlyWeekOccurrenceDate.Value.Date);
        }

        return scheduleDates.Distinct().OrderBy(x => x).ToList();
    }

    private DateTime? GetMonthlyWeekOccurrenceDate(int year, int month, DayOfWeek weekday, int occurrence) {
        // -1 means the last matching weekday: walk back from the month's last day until the
        // weekday matches.
        if (occurrence == -1) {
            DateTime lastDayOfMonth = new DateTime(year, month, DateTime.DaysInMonth(year, month));

            while (lastDayOfMonth.DayOfWeek != weekday) {
                lastDayOfMonth = lastDayOfMonth.AddDays(-1);
            }

            return lastDayOfMonth.Date;
        }

        DateTime firstDayOfMonth = new DateTime(year, month, 1);

        // Walks forward from day 1 to the first matching weekday, which is always on one of days 1
        // to 7.
        while (firstDayOfMonth.DayOfWeek != weekday) {
            firstDayOfMonth = firstDayOfMonth.AddDays(1);
        }

        // Adds whole weeks. For example, in a month whose first Monday is day 6, occurrence 4
        // gives day 27. For occurrences 1 to 4 the result is at most day 28, so it always stays in
        // the month.
        DateTime occurrenceDate = firstDayOfMonth.AddDays((occurrence - 1) * 7);

        // Occurrences above 4 can spill into the next month, and 0 or other negative values go
        // back into the previous one; both return null.
        if (occurrenceDate.Month != month)
            return null;

        return occurrenceDate.Date;
    }

    private void RefreshSelectedWeekdaysFromSchedule() {
        // Both the flag and the detached handler stop Clear and each Add from reaching
        // SyncSelectedWeekdaysToSchedule, which would otherwise write an empty or partial list
        // into the schedule.
        this._updatingSelectedWeekdays = true;
        this._selectedWeekdays.CollectionChanged -= SelectedWeekdays_CollectionChanged;
        this._selectedWeekdays.Clear();

        if (this.SelectedSchedule?.WeeklyDays != null) {
            // Days are added Monday first; a stored day with no match in Weekdays is skipped.
            foreach (DayOfWeek weekday in this.SelectedSchedule.WeeklyDays.OrderBy(x => this.GetDayOfWeekSortOrder(x))) {
                WeekdayDisplayItem? weekdayItem = this.Weekdays.FirstOrDefault(x => x.DayOfWeek == weekday);

                if (weekdayItem != null)
                    this._selectedWeekdays.Add(weekdayItem);
            }
        }

        this._selectedWeekdays.CollectionChanged += SelectedWeekdays_CollectionChanged;
        this._updatingSelectedWeekdays = false;
        // Raised once, after the collection is fully rebuilt and the handler is attached again.
        this.RaisePropertyChanged("SelectedWeekdays");
    }

    /// <summary>
    /// Every add, remove or clear made by the user is written back to the schedule.
    /// </summary>
    private void SelectedWeekdays_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs? e) {
        this.SyncSelectedWeekdaysToSchedule();
    }

    private void SyncSelectedWeekdaysToSchedule() {
        if (this._updatingSelectedWeekdays || this.SelectedSchedule == null)
            return;

        // WeeklyDays is written as unique days, Monday first. For example, choosing Sunday and
        // then Tuesday stores Tuesday, Sunday. Null items are skipped.
        this.SelectedSchedule.WeeklyDays = this.SelectedWeekdays
            .Where(x => x != null)
            .Select(x => x.DayOfWeek)
            .Distinct()
            .OrderBy(x => this.GetDayOfWeekSortOrder(x))
            .ToList();

        // Only the rows are rebuilt here; duties on weekdays that were removed are not deleted.
        this.SetScheduleRows();
    }

    /// <summary>
    /// Ranks Monday as 1 through Saturday as 6; Sunday, like any other value, ranks 7.
    /// </summary>
    private int GetDayOfWeekSortOrder(DayOfWeek dayOfWeek) {
        if (dayOfWeek == DayOfWeek.Monday) return 1;
        if (dayOfWeek == DayOfWeek.Tuesday) return 2;
        if (dayOfWeek == DayOfWeek.Wednesday) return 3;
        if (dayOfWeek == DayOfWeek.Thursday) return 4;
        if (dayOfWeek == DayOfWeek.Friday) return 5;
        if (dayOfWeek == DayOfWeek.Saturday) return 6;
        return 7;
    }
}
