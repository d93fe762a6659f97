/*
 * Edits user-defined schedules and the people or groups assigned to them. The selected schedule's
 * date mode, recurrence settings, weekdays and roles are exposed for binding. RebuildScheduleRows
 * turns these settings into a grid of dated rows, with one cell per role position, and the
 * assignments are stored as duties in the shared congregation data. When a setter changes which
 * dates a schedule produces, it calls RemoveDutiesOutsideSchedule before RebuildScheduleRows, so
 * duties on dates that no longer occur are deleted before the rows are regenerated. SelectDutyUser
 * opens a picker whose list RefreshSelectUserList builds from person filters, assignment filters
 * and each candidate's latest earlier duty in the same role.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

#pragma warning disable CA2208



namespace PublicSpeakerSharing {
    
    
    internal sealed partial class ScheduleViewModel : ObservableObject {
        
        /// <summary>
        /// The shared data store. Every schedule, role, duty, person and group this class reads or
        /// writes is reached through it; the only local copy is the built row collection.
        /// </summary>
        private readonly CongregationDataViewModel congregationData;
        
        /// <summary>
        /// Set while LoadSelectedWeekdays refills selectedWeekdays. SaveSelectedWeekdays checks it
        /// so that a half-built list is not written back to the schedule during the refill.
        /// </summary>
        private bool isLoadingWeekdays;
        
        /// <summary>
        /// Lower bound of the window that clips DateRange, WeekRange and Recurring dates. It also
        /// limits which duties RemoveDutiesOutsideSchedule may delete.
        /// </summary>
        private DateTime displayStartDate;

        /// <summary>
        /// Inclusive upper bound of the same window, compared by calendar day.
        /// </summary>
        private DateTime displayEndDate;
        
        /// <summary>
        /// Its PropertyChanged is subscribed only while this schedule is the selected one; the
        /// SelectedSchedule setter moves the handler when the selection changes.
        /// </summary>
        private Schedule selectedSchedule;
        
        private Role selectedRole;
        
        /// <summary>
        /// The grid row in focus. RebuildScheduleRows restores it by date after it replaces the row
        /// collection.
        /// </summary>
        private DayDisplayModel selectedScheduleRow;
        
        /// <summary>
        /// Day picked for adding in SelectedDates mode. While it is null, AddSelectedDate cannot
        /// execute.
        /// </summary>
        private System.Nullable<DateTime> newSelectedDate;
        
        /// <summary>
        /// Day picked for removal. IsNotDateToRemove reads its Value, so it must be set before
        /// removal runs.
        /// </summary>
        private System.Nullable<DateTime> selectedDateToRemove;
        
        /// <summary>
        /// Built once in the constructor and never replaced. LoadSelectedWeekdays and
        /// SelectedMonthlyWeekday hand out entries from this list, so selections refer to these
        /// same instances.
        /// </summary>
        private readonly ObservableCollection<MeetingDayOption> weekdays;
        
        /// <summary>
        /// Multi-selection bound to the weekly recurrence days. Its CollectionChanged handler
        /// writes the days back to the schedule.
        /// </summary>
        private ObservableCollection<MeetingDayOption> selectedWeekdays;
        
        private string selectUserViewTitle;
        
        private List<SelectUserAssignment> selectUserList;
        
        private SelectUserAssignment selectedUser;
        
        private string customUserName;
        
        private AssignToTypes selectedAssignToType;
        
        /// <summary>
        /// Role of the cell that SelectDutyUser opened. While it is 0, GetRecentAssignmentDate
        /// returns null for everyone.
        /// </summary>
        private int currentRoleId;
        
        /// <summary>
        /// Day of the cell being edited. GetRecentAssignmentDate skips duties on this day, so the
        /// cell's own duty does not count as a recent assignment.
        /// </summary>
        private DateTime currentDutyDate;
        
        /// <summary>
        /// Index into the switch in GetPersonsByPersonFilter. It starts at 0, which lists everyone
        /// who has not moved.
        /// </summary>
        private int selectedSelectUserPersonFilterIndex;
        
        /// <summary>
        /// Index into the switch in ApplyAssignFilter. It starts at 0, which applies no assignment
        /// filter.
        /// </summary>
        private int selectedSelectUserAssignFilterIndex;
        
        /// <summary>
        /// View over SelectUserList, filtered by FilterSelectUser. RefreshSelectUserList replaces
        /// it each time the list is rebuilt.
        /// </summary>
        private ICollectionView selectUserListView;
        
        private ObservableCollection<DayDisplayModel> scheduleRows;
        
        private string selectedNotes;
        
        private string selectUserSearchText;
        
        public ScheduleViewModel(CongregationDataViewModel congregationData) {
            this.congregationData = congregationData;
            // The working window runs from one month before today to four months after.
            this.displayStartDate = DateTime.Today.AddMonths(-1).Date;
            this.displayEndDate = DateTime.Today.AddMonths(4).Date;
            // The week is listed Monday first, so Sunday comes last.
            this.weekdays = new ObservableCollection<MeetingDayOption>();
            // Worked values: idx 0 gives (1 + 0) % 7 = 1, which is Monday; idx 6 gives (1 + 6) % 7
            // = 0, which is Sunday. Day names come from the program language culture, not the
            // system culture.
            for (int idx = 0; idx < 7; idx++) {
                DayOfWeek day = (DayOfWeek)(((int)DayOfWeek.Monday + idx) % 7);
                this.weekdays.Add(new MeetingDayOption(day, congregationData.ProgramLanguageCultureInfo.DateTimeFormat.GetDayName(day)));
            }
            this.selectedWeekdays = new ObservableCollection<MeetingDayOption>();
            // Subscribed before a schedule is selected, because LoadSelectedWeekdays, called from
            // the SelectedSchedule setter, detaches and reattaches this same handler.
            this.selectedWeekdays.CollectionChanged += new NotifyCollectionChangedEventHandler(this.OnSelectedWeekdaysChanged);
            // Assigned through the property so the first schedule's weekdays and rows are loaded.
            // If no schedules exist, the value stays null, the setter sees no change, and no rows
            // are built here.
            this.SelectedSchedule = congregationData.SchedulesListUser.FirstOrDefault();
        }
        
        public DateTime DisplayStartDate {
            get {
                return this.displayStartDate;
            }
            // Only stores the value. Rows and the duty clean-up use it the next time they run.
            set {
                this.displayStartDate = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the DisplayEndDate for ScheduleViewModel.
        /// </summary>
        public DateTime DisplayEndDate {
            get {
                return this.displayEndDate;
            }
            set {
                this.displayEndDate = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the SelectedSchedule for ScheduleViewModel.
        /// </summary>
        public Schedule SelectedSchedule {
            get {
                return this.selectedSchedule;
            }
            set {
                // Reference comparison, so assigning the same schedule again does nothing,
                // including no rebuild.
                if ((this.selectedSchedule != value)) {
                    // The handler moves from the old schedule to the new one. Without this, edits
                    // to a schedule that is no longer selected would still trigger rebuilds here.
                    if ((this.selectedSchedule != null)) {
                        this.selectedSchedule.PropertyChanged -= new PropertyChangedEventHandler(this.OnSelectedSchedulePropertyChanged);
                    }
                    this.selectedSchedule = value;
                    if ((this.selectedSchedule != null)) {
                        this.selectedSchedule.PropertyChanged += new PropertyChangedEventHandler(this.OnSelectedSchedulePropertyChanged);
                    }
                    // Notifies every binding that depends on the schedule. The property names are
                    // resolved at runtime.
                    this.RaisePropertyChanged(StringResolver.GetString(-280718461));
                    this.RaisePropertyChanged(StringResolver.GetString(-280826521));
                    this.RaisePropertyChanged(StringResolver.GetString(-280718440));
                    this.RaisePropertyChanged(StringResolver.GetString(-280718396));
                    this.RaisePropertyChanged(StringResolver.GetString(-280718374));
                    this.RaisePropertyChanged(StringResolver.GetString(-280718532));
                    this.RaisePropertyChanged(StringResolver.GetString(-280718570));
                    this.RaisePropertyChanged(StringResolver.GetString(-280718467));
                    this.RaisePropertyChanged(StringResolver.GetString(-280718505));
                    this.RaisePropertyChanged(StringResolver.GetString(-280718670));
                    this.RaisePropertyChanged(StringResolver.GetString(-280718710));
                    this.RaisePropertyChanged(StringResolver.GetString(-280718611));
                    this.RaisePropertyChanged(StringResolver.GetString(-280718636));
                    this.RaisePropertyChanged(StringResolver.GetString(-280718805));
                    // Weekdays are loaded with isLoadingWeekdays set, so loading does not write
                    // back. Rows are then rebuilt for the new schedule. Switching schedules
                    // deletes no duties.
                    this.LoadSelectedWeekdays();
                    this.RebuildScheduleRows();
                }
            }
        }
        
        public bool IsScheduleSelected {
            get {
                return (this.SelectedSchedule != null);
            }
        }
        
        /// <summary>
        /// Reacts only to two schedule property names resolved at runtime. For either one, duties
        /// in the window that now fall on unscheduled days are deleted first, then the rows are
        /// rebuilt.
        /// </summary>
        private void OnSelectedSchedulePropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (((e.PropertyName == StringResolver.GetString(-280942699)) 
                        || (e.PropertyName == StringResolver.GetString(-280942619)))) {
                this.RemoveDutiesOutsideSchedule();
                this.RebuildScheduleRows();
            }
        }
        
        /// <summary>
        /// Builds a new collection on every read. It holds the same Role instances as RolesList, in
        /// RolesList order, because it is not sorted by Order here. IndexOf therefore works on
        /// references returned by earlier reads.
        /// </summary>
        public ObservableCollection<Role> Roles {
            get {
                if ((this.SelectedSchedule != null)) {
                    // IsRoleInSelectedSchedule reads SelectedSchedule.ID, which is why the null
                    // check comes first.
                    return new ObservableCollection<Role>(this.congregationData.RolesList.Where(this.IsRoleInSelectedSchedule));
                }
                return new ObservableCollection<Role>();
            }
        }
        
        public Role SelectedRole {
            get {
                return this.selectedRole;
            }
            set {
                // Reference comparison. Reassigning the same role raises no notifications.
                if ((this.selectedRole != value)) {
                    this.selectedRole = value;
                    this.RaisePropertyChanged(StringResolver.GetString(-280718846));
                    this.RaisePropertyChanged(StringResolver.GetString(-280718817));
                    this.RaisePropertyChanged(StringResolver.GetString(-280718733));
                }
            }
        }
        
        public bool IsRoleSelected {
            get {
                return (this.SelectedRole != null);
            }
        }
        
        /// <summary>
        /// Gets or sets the ScheduleRows for ScheduleViewModel.
        /// </summary>
        public ObservableCollection<DayDisplayModel> ScheduleRows {
            get {
                return this.scheduleRows;
            }
            set {
                if ((this.scheduleRows != value)) {
                    this.scheduleRows = value;
                    this.RaisePropertyChanged(StringResolver.GetString(-280718770));
                }
            }
        }
        
        public DayDisplayModel SelectedScheduleRow {
            get {
                return this.selectedScheduleRow;
            }
            set {
                if ((this.selectedScheduleRow != value)) {
                    this.selectedScheduleRow = value;
                    this.RaisePropertyChanged(StringResolver.GetString(-280718757));
                    this.RaisePropertyChanged(StringResolver.GetString(-280715843));
                    this.RaisePropertyChanged(StringResolver.GetString(-280715877));
                }
            }
        }
        
        public List<RoleViewModel> SelectedScheduleRowRoleDisplays {
            get {
                // Yields an empty list rather than null when no row is selected.
                return (this.SelectedScheduleRow?.RoleDisplays ?? new List<RoleViewModel>());
            }
        }
        
        /// <summary>
        /// Gets the SelectedScheduleDateDisplay for ScheduleViewModel.
        /// </summary>
        public string SelectedScheduleDateDisplay {
            get {
                if ((this.SelectedScheduleRow != null)) {
                    // In WeekRange mode the row date is a week's Monday, so the label spans that
                    // Monday through the following Sunday, for example Monday 3rd to Sunday 9th.
                    if ((this.SelectedSchedule?.DateMode == ScheduleDateMode.WeekRange)) {
                        return HelperMethods.GetDateRangeString(this.SelectedScheduleRow.Date, this.SelectedScheduleRow.Date.AddDays(6), this.congregationData.Settings.DateRangeFormat, this.congregationData.ProgramLanguageCultureInfo, false, false);
                    }
                    // All other modes show the single day, using a format string resolved at
                    // runtime and the program culture.
                    return this.SelectedScheduleRow.Date.ToString(StringResolver.GetString(-280941436), this.congregationData.ProgramLanguageCultureInfo);
                }
                return string.Empty;
            }
        }
        
        public System.Nullable<DateTime> NewSelectedDate {
            get {
                return this.newSelectedDate;
            }
            set {
                if ((this.newSelectedDate != value)) {
                    this.newSelectedDate = value;
                    this.RaisePropertyChanged(StringResolver.GetString(-280715835));
                }
            }
        }
        
        public System.Nullable<DateTime> SelectedDateToRemove {
            get {
                return this.selectedDateToRemove;
            }
            set {
                if ((this.selectedDateToRemove != value)) {
                    this.selectedDateToRemove = value;
                    this.RaisePropertyChanged(StringResolver.GetString(-280715821));
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the SelectedScheduleDateModeIndex for ScheduleViewModel.
        /// </summary>
        public int SelectedScheduleDateModeIndex {
            get {
                // The index is the mode's position in GetDateModes: SelectedDates 0, DateRange 1,
                // WeekRange 2, Recurring 3. Without a schedule it is -1.
                if ((this.SelectedSchedule != null)) {
                    return this.GetDateModes().IndexOf(this.SelectedSchedule.DateMode);
                }
                return -1;
            }
            set {
                // Indexes outside the list, such as -1 sent by a cleared selector, are ignored.
                if (((this.SelectedSchedule == null) 
                            || ((value < 0) 
                            || (value >= this.GetDateModes().Count)))) {
                    return;
                }
                ScheduleDateMode dateMode = this.GetDateModes()[value];
                if ((this.SelectedSchedule.DateMode != dateMode)) {
                    this.SelectedSchedule.DateMode = dateMode;
                    // Switching modes clears whatever the new mode does not use. SelectedDates
                    // drops the start and end dates, the two ranges drop the date list, and
                    // Recurring drops both. Weekly days, frequency and monthly settings are kept.
                    if ((dateMode == ScheduleDateMode.SelectedDates)) {
                        this.SelectedSchedule.StartDate = null;
                        this.SelectedSchedule.EndDate = null;
                    }
                    else if (((dateMode == ScheduleDateMode.DateRange) 
                                || (dateMode == ScheduleDateMode.WeekRange))) {
                        this.SelectedSchedule.SelectedDates = new List<DateTime>();
                    }
                    else if ((dateMode == ScheduleDateMode.Recurring)) {
                        this.SelectedSchedule.SelectedDates = new List<DateTime>();
                        this.SelectedSchedule.StartDate = null;
                        this.SelectedSchedule.EndDate = null;
                    }
                    this.RaisePropertyChanged(StringResolver.GetString(-280718440));
                    this.RaisePropertyChanged(StringResolver.GetString(-280718396));
                    this.RaisePropertyChanged(StringResolver.GetString(-280718374));
                    this.RaisePropertyChanged(StringResolver.GetString(-280718532));
                    this.RaisePropertyChanged(StringResolver.GetString(-280718570));
                    this.RaisePropertyChanged(StringResolver.GetString(-280718467));
                    // Runs after the new mode is stored, so GetScheduledDates evaluates the new
                    // mode. Duties in the window on days the new mode does not produce are
                    // deleted.
                    this.RemoveDutiesOutsideSchedule();
                    this.RebuildScheduleRows();
                }
            }
        }
        
        /// <summary>
        /// Returns a fresh list on each call. Its order defines the index mapping used by
        /// SelectedScheduleDateModeIndex.
        /// </summary>
        private List<ScheduleDateMode> GetDateModes() {
            return new List<ScheduleDateMode>() {
                    ScheduleDateMode.SelectedDates,
                    ScheduleDateMode.DateRange,
                    ScheduleDateMode.WeekRange,
                    ScheduleDateMode.Recurring};
        }
        
        public ObservableCollection<MeetingDayOption> Weekdays {
            get {
                return this.weekdays;
            }
        }
        
        public ObservableCollection<MeetingDayOption> SelectedWeekdays {
            get {
                return this.selectedWeekdays;
            }
            set {
                if ((this.selectedWeekdays != value)) {
                    if ((this.selectedWeekdays != null)) {
                        this.selectedWeekdays.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.OnSelectedWeekdaysChanged);
                    }
                    // A null assignment becomes an empty collection, so the handler always has a
                    // collection to attach to.
                    this.selectedWeekdays = (value ?? new ObservableCollection<MeetingDayOption>());
                    this.selectedWeekdays.CollectionChanged += new NotifyCollectionChangedEventHandler(this.OnSelectedWeekdaysChanged);
                    // Replacing the collection writes the days to the schedule immediately.
                    // SaveSelectedWeekdays also rebuilds the rows.
                    this.SaveSelectedWeekdays();
                    this.RaisePropertyChanged(StringResolver.GetString(-280715980));
                }
            }
        }
        
        public bool IsDateModeSelectedDates {
            get {
                return ((this.SelectedSchedule != null) 
                            && (this.SelectedSchedule.DateMode == ScheduleDateMode.SelectedDates));
            }
        }
        
        public bool IsDateModeDateRange {
            get {
                return ((this.SelectedSchedule != null) 
                            && (this.SelectedSchedule.DateMode == ScheduleDateMode.DateRange));
            }
        }
        
        public bool IsDateModeWeekRange {
            get {
                return ((this.SelectedSchedule != null) 
                            && (this.SelectedSchedule.DateMode == ScheduleDateMode.WeekRange));
            }
        }
        
        /// <summary>
        /// Gets the IsDateModeDateRangeOrWeekRange for ScheduleViewModel.
        /// </summary>
        public bool IsDateModeDateRangeOrWeekRange {
            get {
                return (this.IsDateModeDateRange || this.IsDateModeWeekRange);
            }
        }
        
        public bool IsDateModeRecurring {
            get {
                return ((this.SelectedSchedule != null) 
                            && (this.SelectedSchedule.DateMode == ScheduleDateMode.Recurring));
            }
        }
        
        public int SelectedScheduleFrequencyIndex {
            get {
                if ((this.SelectedSchedule != null)) {
                    // The index is the enum's underlying value, so any list bound to it must
                    // follow the declaration order of ScheduleFrequency.
                    return ((int)(this.SelectedSchedule.Frequency));
                }
                return -1;
            }
            set {
                if (((this.SelectedSchedule == null) 
                            || (value < 0))) {
                    return;
                }
                ScheduleFrequency frequency = ((ScheduleFrequency)(value));
                if ((this.SelectedSchedule.Frequency != frequency)) {
                    this.SelectedSchedule.Frequency = frequency;
                    this.RaisePropertyChanged(StringResolver.GetString(-280718505));
                    this.RaisePropertyChanged(StringResolver.GetString(-280718670));
                    this.RaisePropertyChanged(StringResolver.GetString(-280718710));
                    // A frequency change can move every recurring date, so duties left off the new
                    // dates in the window are removed before the rebuild.
                    this.RemoveDutiesOutsideSchedule();
                    this.RebuildScheduleRows();
                }
            }
        }
        
        public int SelectedMonthlyWeekOccurrenceIndex {
            get {
                // Maps the stored occurrence to a list position: 1→0, 2→1, 3→2, 4→3, and -1 (last
                // weekday of the month)→4. Any other stored value shows as no selection.
                if (((this.SelectedSchedule == null) 
                            || !this.SelectedSchedule.MonthlyWeekOccurrence.HasValue)) {
                    return -1;
                }
                if ((this.SelectedSchedule.MonthlyWeekOccurrence == 1)) {
                    return 0;
                }
                if ((this.SelectedSchedule.MonthlyWeekOccurrence == 2)) {
                    return 1;
                }
                if ((this.SelectedSchedule.MonthlyWeekOccurrence == 3)) {
                    return 2;
                }
                if ((this.SelectedSchedule.MonthlyWeekOccurrence == 4)) {
                    return 3;
                }
                if ((this.SelectedSchedule.MonthlyWeekOccurrence == -1)) {
                    return 4;
                }
                return -1;
            }
            set {
                if (((this.SelectedSchedule == null) 
                            || (value < 0))) {
                    return;
                }
                // Indexes above 4 leave occurrence null. That clears the setting, and
                // GetMonthlyDates then produces no dates.
                System.Nullable<int> occurrence = null;
                if ((value == 0)) {
                    occurrence = 1;
                }
                else if ((value == 1)) {
                    occurrence = 2;
                }
                else if ((value == 2)) {
                    occurrence = 3;
                }
                else if ((value == 3)) {
                    occurrence = 4;
                }
                else if ((value == 4)) {
                    occurrence = -1;
                }
                // Nullable comparison, so changing between null and a value also counts as a
                // change.
                if ((this.SelectedSchedule.MonthlyWeekOccurrence != occurrence)) {
                    this.SelectedSchedule.MonthlyWeekOccurrence = occurrence;
                    this.RaisePropertyChanged(StringResolver.GetString(-280718611));
                    this.RemoveDutiesOutsideSchedule();
                    this.RebuildScheduleRows();
                }
            }
        }
        
        public bool IsWeeklyFrequency {
            get {
                return ((this.SelectedSchedule != null) 
                            && (this.SelectedSchedule.Frequency == ScheduleFrequency.Weekly));
            }
            set {
                // False is ignored. A radio pair unchecking this option therefore does nothing,
                // and only the option being checked sets the frequency. The rebuild runs even when
                // the frequency was already Weekly.
                if (((this.SelectedSchedule != null) 
                            && value)) {
                    this.SelectedSchedule.Frequency = ScheduleFrequency.Weekly;
                    this.RaisePropertyChanged(StringResolver.GetString(-280718670));
                    this.RaisePropertyChanged(StringResolver.GetString(-280718710));
                    this.RemoveDutiesOutsideSchedule();
                    this.RebuildScheduleRows();
                }
            }
        }
        
        public bool IsMonthlyFrequency {
            get {
                return ((this.SelectedSchedule != null) 
                            && (this.SelectedSchedule.Frequency == ScheduleFrequency.Monthly));
            }
            set {
                // Same pattern as IsWeeklyFrequency: only a true value sets Monthly, followed by
                // duty clean-up and a rebuild.
                if (((this.SelectedSchedule != null) 
                            && value)) {
                    this.SelectedSchedule.Frequency = ScheduleFrequency.Monthly;
                    this.RaisePropertyChanged(StringResolver.GetString(-280718670));
                    this.RaisePropertyChanged(StringResolver.GetString(-280718710));
                    this.RemoveDutiesOutsideSchedule();
                    this.RebuildScheduleRows();
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the SelectedMonthlyWeekday for ScheduleViewModel.
        /// </summary>
        public MeetingDayOption SelectedMonthlyWeekday {
            get {
                if ((this.SelectedSchedule?.MonthlyWeekday == null)) {
                    return null;
                }
                // Returns the matching instance from Weekdays, so a selector bound to Weekdays
                // recognises it as one of its own items.
                return this.Weekdays.FirstOrDefault(option =>
                                (option.DayOfWeek == this.SelectedSchedule.MonthlyWeekday.Value));
            }
            set {
                if ((this.SelectedSchedule != null)) {
                    // A null option clears the monthly weekday. The schedule then yields no
                    // monthly dates.
                    System.Nullable<System.DayOfWeek> weekday = value?.DayOfWeek;
                    if ((this.SelectedSchedule.MonthlyWeekday != weekday)) {
                        this.SelectedSchedule.MonthlyWeekday = weekday;
                        this.RaisePropertyChanged(StringResolver.GetString(-280718636));
                        this.RemoveDutiesOutsideSchedule();
                        this.RebuildScheduleRows();
                    }
                }
            }
        }
        
        public int SelectedRolePositions {
            get {
                // Reads as 1 when no role is selected.
                return (this.SelectedRole?.Positions ?? 1);
            }
            set {
                if ((this.SelectedRole == null)) {
                    return;
                }
                if ((this.SelectedRole.Positions == value)) {
                    return;
                }
                this.SelectedRole.Positions = value;
                this.RaisePropertyChanged(StringResolver.GetString(-280718817));
                // Only rebuilds the rows. Duties stored for positions above a lowered count are
                // not deleted; they just no longer appear.
                this.RebuildScheduleRows();
            }
        }
        
        /// <summary>
        /// Edit buffer for ExecuteEditSelectedNotes, which copies the role's notes in and back out
        /// around the dialog.
        /// </summary>
        public string SelectedNotes {
            get {
                return this.selectedNotes;
            }
            set {
                this.selectedNotes = value;
            }
        }
        
        public List<AssignToTypeItem> SelectUserAssignToTypes {
            get {
                // A new list on each read, in the order Person, field service groups, other
                // groups, free text, with labels from the program UI texts.
                return new List<AssignToTypeItem>(){new AssignToTypeItem(){Type = AssignToTypes.Person, Text = this.congregationData.ProgramUI.Person}, new AssignToTypeItem(){Type = AssignToTypes.FieldServiceGroup, Text = this.congregationData.ProgramUI.FieldServiceGroups}, new AssignToTypeItem(){Type = AssignToTypes.OtherGroup, Text = this.congregationData.ProgramUI.OtherGroups}, new AssignToTypeItem(){Type = AssignToTypes.FreeText, Text = this.congregationData.ProgramUI.FreeText}};
            }
        }
        
        public string SelectUserViewTitle {
            get {
                return this.selectUserViewTitle;
            }
            set {
                if ((this.selectUserViewTitle != value)) {
                    this.selectUserViewTitle = value;
                    this.RaisePropertyChanged(StringResolver.GetString(-280718978));
                }
            }
        }
        
        public List<SelectUserAssignment> SelectUserList {
            get {
                return this.selectUserList;
            }
            set {
                if ((this.selectUserList != value)) {
                    this.selectUserList = value;
                    this.RaisePropertyChanged(StringResolver.GetString(-280695906));
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the SelectedUser for ScheduleViewModel.
        /// </summary>
        public SelectUserAssignment SelectedUser {
            get {
                return this.selectedUser;
            }
            set {
                if ((this.selectedUser != value)) {
                    this.selectedUser = value;
                    this.RaisePropertyChanged(StringResolver.GetString(-280696804));
                }
            }
        }
        
        public string CustomUserName {
            get {
                return this.customUserName;
            }
            set {
                if ((this.customUserName != value)) {
                    this.customUserName = value;
                    this.RaisePropertyChanged(StringResolver.GetString(-280719185));
                }
            }
        }
        
        public AssignToTypes SelectedAssignToType {
            get {
                return this.selectedAssignToType;
            }
            set {
                if ((this.selectedAssignToType != value)) {
                    this.selectedAssignToType = value;
                    this.RaisePropertyChanged(StringResolver.GetString(-280719174));
                    this.RaisePropertyChanged(StringResolver.GetString(-280700794));
                    this.RaisePropertyChanged(StringResolver.GetString(-280719105));
                    // Rebuilds the candidate list for the new target type. RefreshSelectUserList
                    // also clears the free-text name or the selection, depending on the type.
                    this.RefreshSelectUserList();
                }
            }
        }
        
        /// <summary>
        /// Gets the IsFreeTextSelected for ScheduleViewModel.
        /// </summary>
        public bool IsFreeTextSelected {
            get {
                return (this.SelectedAssignToType == AssignToTypes.FreeText);
            }
        }
        
        /// <summary>
        /// Gets the IsPersonSelected for ScheduleViewModel.
        /// </summary>
        public bool IsPersonSelected {
            get {
                return (this.SelectedAssignToType == AssignToTypes.Person);
            }
        }
        
        /// <summary>
        /// Gets the ShowSelectUserPersonFilters for ScheduleViewModel.
        /// </summary>
        public bool ShowSelectUserPersonFilters {
            get {
                // Constant, so the person filters are shown for every assignment type.
                return true;
            }
        }
        
        public int SelectedSelectUserPersonFilterIndex {
            get {
                return this.selectedSelectUserPersonFilterIndex;
            }
            set {
                if ((this.selectedSelectUserPersonFilterIndex != value)) {
                    this.selectedSelectUserPersonFilterIndex = value;
                    this.RaisePropertyChanged(StringResolver.GetString(-280696766));
                    // Group lists ignore the person filters, so a rebuild is needed only when
                    // persons are listed.
                    if (this.IsPersonSelected) {
                        this.RefreshSelectUserList();
                    }
                }
            }
        }
        
        public int SelectedSelectUserAssignFilterIndex {
            get {
                return this.selectedSelectUserAssignFilterIndex;
            }
            set {
                if ((this.selectedSelectUserAssignFilterIndex != value)) {
                    this.selectedSelectUserAssignFilterIndex = value;
                    this.RaisePropertyChanged(StringResolver.GetString(-280695884));
                    if (this.IsPersonSelected) {
                        this.RefreshSelectUserList();
                    }
                }
            }
        }
        
        public string SelectUserSearchText {
            get {
                return this.selectUserSearchText;
            }
            set {
                if ((this.selectUserSearchText == value)) {
                    return;
                }
                this.selectUserSearchText = value;
                this.RaisePropertyChanged(StringResolver.GetString(-280696727));
                // Re-runs FilterSelectUser over the existing view without rebuilding the list, so
                // recent-assignment dates are not recomputed.
                this.SelectUserListView?.Refresh();
            }
        }
        
        public ICollectionView SelectUserListView {
            get {
                return this.selectUserListView;
            }
            private set {
                this.selectUserListView = value;
            }
        }
        
        public bool HasCustomSchedules {
            get {
                return (this.congregationData.SchedulesListUser.Count > 0);
            }
        }
        
        /// <summary>
        /// Gets the HasRoles for ScheduleViewModel.
        /// </summary>
        public bool HasRoles {
            get {
                return (this.Roles.Count > 0);
            }
        }
        
        /// <summary>
        /// Gets the HasDates for ScheduleViewModel.
        /// </summary>
        public bool HasDates {
            get {
                return (this.ScheduleRows.Count > 0);
            }
        }
        
        /// <summary>
        /// Every command's can-execute check includes this: the program status must not be Expired
        /// and the user needs Edit access to custom schedules.
        /// </summary>
        private bool CanEdit() {
            return ((this.congregationData.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired) 
                        && (this.congregationData.UserAccess.ScheduleCustomSchedulesAccess == ViewAccessTypes.Edit));
        }
        
        /// <summary>
        /// Gets the AddSchedule for ScheduleViewModel.
        /// </summary>
        public ICommand AddSchedule {
            get {
                // A new command object is created on each read.
                return new RelayCommand(this.ExecuteAddSchedule, this.CanAddSchedule);
            }
        }
        
        private bool CanAddSchedule() {
            return this.CanEdit();
        }
        
        private void ExecuteAddSchedule() {
            if (!this.CanAddSchedule()) {
                return;
            }
            // A new schedule starts in SelectedDates mode with an empty list. Assigning it here
            // already loads weekdays and rebuilds rows through the setter.
            this.SelectedSchedule = new Schedule() {
                    ID = this.congregationData.GenerateUniqueScheduleId(),
                    Name = (StringResolver.GetString(-280926410) + (this.congregationData.ProgramUI.Schedule + StringResolver.GetString(-280926402))),
                    DateMode = ScheduleDateMode.SelectedDates,
                    SelectedDates = new List<DateTime>()};
            this.congregationData.SaveSchedule(this.SelectedSchedule, false);
            // Runs again after the save, so weekdays and rows are reloaded once the schedule is
            // stored.
            this.LoadSelectedWeekdays();
            this.RebuildScheduleRows();
        }
        
        /// <summary>
        /// Gets the RemoveSchedule for ScheduleViewModel.
        /// </summary>
        public ICommand RemoveSchedule {
            get {
                return new RelayCommand(this.ExecuteRemoveSchedule, this.CanRemoveSchedule);
            }
        }
        
        private bool CanRemoveSchedule() {
            return (this.CanEdit() 
                        && (this.SelectedSchedule != null));
        }
        
        /// <summary>
        /// Deletes the schedule, its roles and the duties of those roles, then selects the first
        /// remaining schedule, or none.
        /// </summary>
        private void ExecuteRemoveSchedule() {
            if (!this.CanRemoveSchedule()) {
                return;
            }
            Schedule schedule = this.SelectedSchedule;
            // The role IDs are taken before deletion, because the roles are gone afterwards.
            List<Role> roles = this.congregationData.RolesList.Where(role =>
                        (role.ScheduleID == schedule.ID)).ToList();
            // The schedule is deleted first, then each role collected beforehand, then that role's
            // duties.
            this.congregationData.DeleteSchedule(schedule.ID);
            foreach (Role role in roles) {
                this.congregationData.DeleteRole(role.ID);
                // The duty query is copied with ToList before deleting, so DutiesList is not
                // enumerated while entries are removed from it.
                foreach (Duty duty in this.congregationData.DutiesList.Where(d =>
                            (d.CustomScheduleRoleID == role.ID)).ToList()) {
                    this.congregationData.DeleteDutyById(duty.ID);
                }
            }
            // Becomes null when no schedules remain. The setter then builds an empty row set.
            this.SelectedSchedule = this.congregationData.SchedulesListUser.FirstOrDefault();
            this.RebuildScheduleRows();
        }
        
        /// <summary>
        /// Gets the AddSelectedDate for ScheduleViewModel.
        /// </summary>
        public ICommand AddSelectedDate {
            get {
                return new RelayCommand(this.ExecuteAddSelectedDate, this.CanAddSelectedDate);
            }
        }
        
        private bool CanAddSelectedDate() {
            if ((this.CanEdit() 
                        && (this.SelectedSchedule != null))) {
                // Adding needs a picked day, besides edit rights and a selected schedule.
                return this.NewSelectedDate.HasValue;
            }
            return false;
        }
        
        private void ExecuteAddSelectedDate() {
            if (!this.CanAddSelectedDate()) {
                return;
            }
            // Works on a copy, so a new list is assigned through the schedule's SelectedDates
            // property rather than the existing one being changed in place.
            List<DateTime> dates = (this.SelectedSchedule.SelectedDates?.ToList() ?? new List<DateTime>());
            DateTime newDate = this.NewSelectedDate.Value.Date;
            // Duplicates are judged by calendar day. Adding 5 March at 18:00 when 5 March is
            // already listed changes nothing. An added day removes no duties, so no clean-up runs
            // here.
            if (!dates.Any(date =>
                        (date.Date == newDate))) {
                dates.Add(newDate);
                this.SelectedSchedule.SelectedDates = dates.OrderBy(date =>
                        date.Date).ToList();
                this.RaisePropertyChanged(StringResolver.GetString(-280718461));
                this.RebuildScheduleRows();
            }
        }
        
        /// <summary>
        /// Gets the RemoveSelectedDate for ScheduleViewModel.
        /// </summary>
        public ICommand RemoveSelectedDate {
            get {
                return new RelayCommand(this.ExecuteRemoveSelectedDate, this.CanRemoveSelectedDate);
            }
        }
        
        private bool CanRemoveSelectedDate() {
            if ((this.CanEdit() 
                        && (this.SelectedSchedule != null))) {
                return this.SelectedDateToRemove.HasValue;
            }
            return false;
        }
        
        private void ExecuteRemoveSelectedDate() {
            if (!this.CanRemoveSelectedDate()) {
                return;
            }
            // Asks for confirmation. A null or false dialog result aborts without changes.
            if (!new NoticeDialog(congregationData.ProgramUI.AreYouSure, string.Empty, string.Empty) {
                        Owner = Application.Current.MainWindow,
                        DataContext = this}.ShowDialog().GetValueOrDefault()) {
                return;
            }
            List<DateTime> dates = (this.SelectedSchedule.SelectedDates?.ToList() ?? new List<DateTime>());
            // Drops every entry on the same calendar day as SelectedDateToRemove and keeps the
            // rest in date order.
            dates = dates.Where(this.IsNotDateToRemove).OrderBy(date =>
                        date.Date).ToList();
            this.SelectedSchedule.SelectedDates = dates;
            // Duties on the removed day are deleted only if that day lies inside the display
            // window.
            this.RemoveDutiesOutsideSchedule();
            this.RaisePropertyChanged(StringResolver.GetString(-280718461));
            this.RebuildScheduleRows();
        }
        
        /// <summary>
        /// Gets the AddRole for ScheduleViewModel.
        /// </summary>
        public ICommand AddRole {
            get {
                return new RelayCommand(this.ExecuteAddRole, this.CanAddRole);
            }
        }
        
        private bool CanAddRole() {
            return (this.CanEdit() 
                        && (this.SelectedSchedule != null));
        }
        
        private void ExecuteAddRole() {
            if (!this.CanAddRole()) {
                return;
            }
            // The new role's order is one above the highest existing order. For orders 1, 2 and 5
            // the new role gets 6; the first role of a schedule gets 1.
            int order = (this.Roles.Any() ? (this.Roles.Max(role =>
                        role.Order) + 1) : 1);
            // Assigned through SelectedRole so the new role becomes the selected one and its
            // bindings are notified.
            this.SelectedRole = new Role() {
                    ID = this.congregationData.GenerateUniqueRoleId(),
                    Name = (StringResolver.GetString(-280926410) + (this.congregationData.ProgramUI.Role + StringResolver.GetString(-280926402))),
                    ScheduleID = this.SelectedSchedule.ID,
                    Positions = 1,
                    Order = order};
            this.congregationData.SaveRole(this.SelectedRole, false);
            this.RaisePropertyChanged(StringResolver.GetString(-280826521));
            this.RebuildScheduleRows();
        }
        
        /// <summary>
        /// Gets the RemoveRole for ScheduleViewModel.
        /// </summary>
        public ICommand RemoveRole {
            get {
                return new RelayCommand(this.ExecuteRemoveRole, this.CanRemoveRole);
            }
        }
        
        private bool CanRemoveRole() {
            return (this.CanEdit() 
                        && (this.SelectedRole != null));
        }
        
        private void ExecuteRemoveRole() {
            if (!this.CanRemoveRole()) {
                return;
            }
            // Same confirmation pattern as date removal: only a true result proceeds.
            if (!new NoticeDialog(congregationData.ProgramUI.AreYouSure, string.Empty, string.Empty) {
                        Owner = Application.Current.MainWindow,
                        DataContext = this}.ShowDialog().GetValueOrDefault()) {
                return;
            }
            Role role = this.SelectedRole;
            this.congregationData.DeleteRole(role.ID);
            // Snapshot with ToList before deleting, as in schedule removal.
            foreach (Duty duty in this.congregationData.DutiesList.Where(d =>
                        (d.CustomScheduleRoleID == role.ID)).ToList()) {
                this.congregationData.DeleteDutyById(duty.ID);
            }
            this.SelectedRole = null;
            // Closes the gap left by the deleted role. With orders 1, 2, 3 and role 2 removed, the
            // remaining two become 1 and 2.
            this.RenumberRoles();
            this.RaisePropertyChanged(StringResolver.GetString(-280826521));
            this.RebuildScheduleRows();
        }
        
        /// <summary>
        /// Gets the MoveRoleUp for ScheduleViewModel.
        /// </summary>
        public ICommand MoveRoleUp {
            get {
                return new RelayCommand(this.ExecuteMoveRoleUp, this.CanMoveRoleUp);
            }
        }
        
        private bool CanMoveRoleUp() {
            return ((this.CanEdit() 
                        && (this.SelectedRole != null)) 
                        && (this.Roles.IndexOf(this.SelectedRole) > 0));
        }
        
        private void ExecuteMoveRoleUp() {
            if (!this.CanMoveRoleUp()) {
                return;
            }
            // Roles is rebuilt on each read, so it is copied once and the index is taken from that
            // copy.
            List<Role> roles = this.Roles.ToList();
            int index = roles.IndexOf(this.SelectedRole);
            Role current = roles[index];
            Role other = roles[(index - 1)];
            // Only the Order values of the two roles are swapped. Their positions in Roles still
            // follow RolesList.
            int order = current.Order;
            current.Order = other.Order;
            other.Order = order;
            this.RaisePropertyChanged(StringResolver.GetString(-280826521));
            this.RebuildScheduleRows();
            this.SelectedRole = current;
        }
        
        /// <summary>
        /// Gets the MoveRoleDown for ScheduleViewModel.
        /// </summary>
        public ICommand MoveRoleDown {
            get {
                return new RelayCommand(this.ExecuteMoveRoleDown, this.CanMoveRoleDown);
            }
        }
        
        private bool CanMoveRoleDown() {
            return ((this.CanEdit() 
                        && (this.SelectedRole != null)) 
                        && ((this.Roles.IndexOf(this.SelectedRole) >= 0) 
                        && (this.Roles.IndexOf(this.SelectedRole) < (this.Roles.Count - 1))));
        }
        
        private void ExecuteMoveRoleDown() {
            if (!this.CanMoveRoleDown()) {
                return;
            }
            List<Role> roles = this.Roles.ToList();
            int index = roles.IndexOf(this.SelectedRole);
            Role current = roles[index];
            Role other = roles[(index + 1)];
            int order = current.Order;
            current.Order = other.Order;
            other.Order = order;
            this.RaisePropertyChanged(StringResolver.GetString(-280826521));
            this.RebuildScheduleRows();
            this.SelectedRole = current;
        }
        
        /// <summary>
        /// Gets the EditSelectedNotes for ScheduleViewModel.
        /// </summary>
        public ICommand EditSelectedNotes {
            get {
                return new RelayCommand(this.ExecuteEditSelectedNotes, this.CanEditSelectedNotes);
            }
        }
        
        private bool CanEditSelectedNotes() {
            return (this.CanEdit() 
                        && (this.SelectedRole != null));
        }
        
        private void ExecuteEditSelectedNotes() {
            // The role's notes are copied into SelectedNotes, the window edits that buffer, and
            // the buffer is written back after the window closes, whatever its result.
            this.SelectedNotes = this.SelectedRole.Notes;
            new MessageWindow(this.SelectedRole.Name) {
                    Owner = Application.Current.MainWindow,
                    DataContext = this}.ShowDialog();
            this.SelectedRole.Notes = this.SelectedNotes;
        }
        
        /// <summary>
        /// Gets the RefreshScheduleRows for ScheduleViewModel.
        /// </summary>
        public ICommand RefreshScheduleRows {
            get {
                // Rebuilds with the current window and data, for example after DisplayStartDate
                // has been set directly.
                return new RelayCommand(new Action(() => {
                    if (!this.CanRefreshScheduleRows()) {
                        return;
                    }
                    this.RebuildScheduleRows();
                }), this.CanRefreshScheduleRows);
            }
        }
        
        private bool CanRefreshScheduleRows() {
            return (this.CanEdit() 
                        && (this.SelectedSchedule != null));
        }
        
        /// <summary>
        /// Gets the SelectDutyUser for ScheduleViewModel.
        /// </summary>
        public ICommand SelectDutyUser {
            get {
                return new RelayCommand<DutyAssignment>(new Action<DutyAssignment>((DutyAssignment cell) => {
                    if (!this.CanSelectDutyUser(cell)) {
                        return;
                    }
                    // The cell's role must belong to the selected schedule; otherwise nothing
                    // opens.
                    Role role = this.Roles.FirstOrDefault(r =>
                                (r.ID == cell.RoleID));
                    if ((role == null)) {
                        return;
                    }
                    this.SelectUserViewTitle = role.Name;
                    // Stored before any list refresh, so recent-assignment dates are computed for
                    // this role and exclude this day.
                    this.currentRoleId = cell.RoleID;
                    this.currentDutyDate = cell.Date.Date;
                    // The existing duty is matched by day, role, position and the CustomSchedule
                    // duty type.
                    Duty existingDuty = this.congregationData.DutiesList.FirstOrDefault(duty =>
                                ((duty.Date.Date == cell.Date.Date) 
                                            && ((duty.CustomScheduleRoleID == cell.RoleID) 
                                            && ((duty.CustomSchedulePosition == cell.Position) 
                                            && (duty.Type == DutyTypes.CustomSchedule)))));
                    if ((existingDuty != null)) {
                        // Setting the type refreshes the list only when the type changes. The
                        // explicit refresh covers an unchanged type, so the list reflects the new
                        // currentRoleId.
                        this.SelectedAssignToType = existingDuty.AssignTo;
                        this.RefreshSelectUserList();
                        if ((this.SelectedAssignToType == AssignToTypes.Person)) {
                            // A person is matched on either the current or the legacy ID stored in
                            // the duty.
                            this.SelectedUser = this.SelectUserList.FirstOrDefault(user =>
                                        ((user.PersonID == existingDuty.UserID) 
                                                    || (user.LegacyPersonID == existingDuty.UserID)));
                        }
                        else if (((this.SelectedAssignToType == AssignToTypes.FieldServiceGroup) 
                                    || (this.SelectedAssignToType == AssignToTypes.OtherGroup))) {
                            this.SelectedUser = this.SelectUserList.FirstOrDefault(user =>
                                        (user.GroupID == existingDuty.UserID));
                        }
                        else {
                            this.SelectedUser = null;
                        }
                        // Loads the stored free-text name, or an empty string when it is null.
                        this.CustomUserName = (existingDuty.UserName ?? string.Empty);
                    }
                    else {
                        // An empty cell opens on persons with nothing selected.
                        this.SelectedAssignToType = AssignToTypes.Person;
                        this.RefreshSelectUserList();
                        this.SelectedUser = null;
                        this.CustomUserName = string.Empty;
                    }
                    // Cancelling clears the pick and leaves the stored duty untouched.
                    if (!new SortableGridDialog() {
                                Owner = Application.Current.MainWindow,
                                DataContext = this}.ShowDialog().GetValueOrDefault()) {
                        this.SelectedUser = null;
                        return;
                    }
                    // The chosen ID is the person's ID, the group's ID, or 0 for free text or when
                    // nothing was picked.
                    int userId = 
                      ((this.SelectedAssignToType == AssignToTypes.Person) 
                            ? (this.SelectedUser?.PersonID ?? 0) 
                            : ((this.SelectedAssignToType == AssignToTypes.FieldServiceGroup) 
                            || (this.SelectedAssignToType == AssignToTypes.OtherGroup)) 
                                ? (this.SelectedUser?.GroupID ?? 0) 
                                : 0);
                    string freeText = 
                      ((this.SelectedAssignToType == AssignToTypes.FreeText) 
                            ? this.CustomUserName 
                            : string.Empty);
                    if ((existingDuty != null)) {
                        // The old duty counts as changed if the ID, the target type or the name
                        // differs, comparing blank and null names as equal.
                        bool changed = 
                          ((existingDuty.UserID != userId) 
                                || ((existingDuty.AssignTo != this.SelectedAssignToType) 
                                || ((existingDuty.UserName ?? string.Empty) != (this.CustomUserName ?? string.Empty))));
                        if (changed) {
                            // A changed duty is deleted, and a new one is saved below only if
                            // there is a value. Example: person 12 assigned, selection cleared, so
                            // userId and free text are empty; the duty is deleted, nothing
                            // replaces it, and the cell is cleared.
                            this.congregationData.DeleteDutyById(existingDuty.ID);
                        }
                        else {
                            // Nothing differs, so the existing duty is kept and no new one is saved.
                            userId = 0;
                            freeText = string.Empty;
                        }
                    }
                    // A new duty is saved for a non-zero userId, or otherwise for non-blank free
                    // text.
                    if ((userId != 0)) {
                        // The new duty takes the cell's day, role and position, so
                        // RebuildScheduleRows finds it in the same cell.
                        this.congregationData.SaveDuty(new Duty() {
                                ID = this.congregationData.GenerateUniqueDutyId(),
                                Date = cell.Date,
                                Type = DutyTypes.CustomSchedule,
                                AssignTo = this.SelectedAssignToType,
                                UserID = userId,
                                CustomScheduleRoleID = cell.RoleID,
                                CustomSchedulePosition = cell.Position}, false);
                    }
                    else if (!string.IsNullOrWhiteSpace(freeText)) {
                        // Free text is saved under the name field with no user ID.
                        this.congregationData.SaveDuty(new Duty() {
                                ID = this.congregationData.GenerateUniqueDutyId(),
                                Date = cell.Date,
                                Type = DutyTypes.CustomSchedule,
                                AssignTo = this.SelectedAssignToType,
                                CustomScheduleRoleID = cell.RoleID,
                                CustomSchedulePosition = cell.Position,
                                UserName = freeText}, false);
                    }
                    // Clears the dialog state so the next cell does not inherit this pick.
                    this.SelectedUser = null;
                    this.CustomUserName = string.Empty;
                    this.RebuildScheduleRows();
                }), this.CanSelectDutyUser);
            }
        }
        
        private bool CanSelectDutyUser(DutyAssignment cell) {
            return (this.CanEdit() 
                        && (cell != null));
        }
        
        /// <summary>
        /// Gets the ClearSelectedUser for ScheduleViewModel.
        /// </summary>
        public ICommand ClearSelectedUser {
            get {
                return new RelayCommand(this.ExecuteClearSelectedUser, this.CanClearSelectedUser);
            }
        }
        
        private bool CanClearSelectedUser() {
            // Clearing is possible when either a list entry is picked or a non-blank name is
            // typed.
            return (this.CanEdit() 
                        && ((this.SelectedUser != null) 
                        || !string.IsNullOrWhiteSpace(this.CustomUserName)));
        }
        
        private void ExecuteClearSelectedUser() {
            if (!this.CanClearSelectedUser()) {
                return;
            }
            this.CustomUserName = string.Empty;
            this.SelectedUser = null;
        }
        
        private List<Person> GetFilteredPersons() {
            // The person filter is applied first, then the assignment filter, then sorting by last
            // and first name.
            return this.ApplyAssignFilter(this.GetPersonsByPersonFilter()).OrderBy(p =>
                    p.LastName).ThenBy(p =>
                    p.FirstName).ToList();
        }
        
        /// <summary>
        /// Index 0 and indexes 39–40 read all persons; the other indexes read only PersonsListHere.
        /// Index 1 returns that list itself.
        /// </summary>
        private List<Person> GetPersonsByPersonFilter() {
            List<Person> here = this.congregationData.PersonsListHere;
            List<Person> all = this.congregationData.PersonsList;
            switch (this.SelectedSelectUserPersonFilterIndex) {
                case 0:
                    // False sorts before true, so people who are removed or inactive come last.
                    return all.Where(p =>
                            !p.Moved).OrderBy(p =>
                            p.Removed).ThenBy(p =>
                            p.Inactive).ToList();
                case 1:
                    return here;
                case 2:
                    return here.Where(p =>
                            !(p.Privilege == Privilege.No)).ToList();
                case 3:
                    return here.Where(p =>
                            (p.Active 
                                        && !(p.Privilege == Privilege.No))).ToList();
                case 4:
                    return here.Where(p =>
                            (p.Active 
                                        && ((p.Privilege != Privilege.No) 
                                        && !p.Regular))).ToList();
                case 5:
                    return here.Where(p =>
                            (!p.Active 
                                        && !(p.Privilege == Privilege.No))).ToList();
                case 6:
                    return here.Where(p =>
                            (p.Privilege == Privilege.UBP)).ToList();
                case 7:
                    return here.Where(p =>
                            (p.Privilege == Privilege.No)).ToList();
                case 8:
                    return here.Where(p =>
                            ((p.Privilege != Privilege.No) 
                                        && (p.Privilege != Privilege.UBP))).ToList();
                case 9:
                    return here.Where(p =>
                            (p.Privilege == Privilege.E)).ToList();
                case 10:
                    return here.Where(p =>
                            (p.Privilege == Privilege.MS)).ToList();
                case 11:
                    return here.Where(p =>
                            ((p.Privilege == Privilege.E) 
                                        || (p.Privilege == Privilege.MS))).ToList();
                case 12:
                    return here.Where(p =>
                            ((p.Active 
                                        && (p.Gender == Gender.Male)) 
                                        && ((p.Privilege != Privilege.E) 
                                        && (p.Privilege != Privilege.MS)))).ToList();
                case 13:
                    return here.Where(p =>
                            ((p.Gender == Gender.Male) 
                                        && ((p.Privilege != Privilege.No) 
                                        && (p.Privilege != Privilege.UBP)))).ToList();
                case 14:
                    return here.Where(p =>
                            ((p.Gender == Gender.Female) 
                                        && ((p.Privilege != Privilege.No) 
                                        && (p.Privilege != Privilege.UBP)))).ToList();
                case 15:
                    // Matches any pioneer status other than None, or an auxiliary flag on a report
                    // this month.
                    return here.Where(this.IsPioneerOrAuxiliaryThisMonth).ToList();
                case 16:
                    return here.Where(p =>
                            (p.PioneerStatus == PioneerStatusTypes.RegularPioneer)).ToList();
                case 17:
                    // Reports match on month and year of the current local clock, so the result
                    // shifts at the start of each month.
                    return here.Where(p =>
                            ((p.PioneerStatus == PioneerStatusTypes.AuxiliaryPioneer) 
                                        || this.congregationData.PublisherReportsList.ToList().Any(report =>
                                (p.MatchesPersonIDOrID(report.PersonID) 
                                            && ((report.Date.Month == DateTime.Now.Month) 
                                            && ((report.Date.Year == DateTime.Now.Year) 
                                            && report.AP)))))).ToList();
                case 18:
                    return here.Where(p =>
                            (p.PioneerStatus == PioneerStatusTypes.SpecialPioneer)).ToList();
                case 19:
                    return here.Where(p =>
                            (p.PioneerStatus == PioneerStatusTypes.FieldMissionary)).ToList();
                case 20:
                    return here.Where(p =>
                            (p.GroupResponsibility == GroupResponsibilities.Overseer)).ToList();
                case 21:
                    return here.Where(p =>
                            (p.GroupResponsibility == GroupResponsibilities.Assistant)).ToList();
                case 22:
                    return here.Where(p =>
                            p.FamilyHead).ToList();
                case 23:
                    return here.Where(p =>
                            p.ElderlyInfirm).ToList();
                case 24:
                    return here.Where(p =>
                            p.Child).ToList();
                case 25:
                    return here.Where(p =>
                            p.Blind).ToList();
                case 26:
                    return here.Where(p =>
                            p.Deaf).ToList();
                case 27:
                    return here.Where(p =>
                            p.Incarcerated).ToList();
                case 28:
                    return here.Where(p =>
                            p.CustomInformation1).ToList();
                case 29:
                    return here.Where(p =>
                            p.Anointed).ToList();
                case 30:
                    return here.Where(p =>
                            p.KingdomHallKey).ToList();
                case 31:
                    return here.Where(p =>
                            p.CustomSpiritual1).ToList();
                case 32:
                    return here.Where(p =>
                            p.CustomSpiritual2).ToList();
                case 33:
                    return here.Where(p =>
                            p.CustomSpiritual3).ToList();
                case 34:
                    return here.Where(p =>
                            p.CustomSpiritual4).ToList();
                case 35:
                    return here.Where(p =>
                            p.CustomSpiritual5).ToList();
                case 36:
                    return here.Where(p =>
                            p.CustomSpiritual6).ToList();
                case 37:
                    return here.Where(p =>
                            p.CustomSpiritual7).ToList();
                case 38:
                    return here.Where(p =>
                            p.DoesNotReportHere).ToList();
                // Index 39 lists people removed but not moved; index 40 lists everyone who has
                // moved, from the full list.
                case 39:
                    return all.Where(p =>
                            (!p.Moved && p.Removed)).ToList();
                case 40:
                    return all.Where(p =>
                            p.Moved).ToList();
                // Unknown indexes give an empty list rather than an unfiltered one.
                default:
                    return new List<Person>();
            }
        }
        
        private List<Person> ApplyAssignFilter(List<Person> persons) {
            switch (this.SelectedSelectUserAssignFilterIndex) {
                case 0:
                    // Index 0 passes the persons list through unchanged.
                    return persons;
                case 1:
                    return persons.Where(p =>
                            p.UseForChairman).ToList();
                case 2:
                    return persons.Where(p =>
                            p.UseForAuxiliaryCounselor).ToList();
                case 3:
                    return persons.Where(p =>
                            p.UseForPrayers).ToList();
                case 4:
                    return persons.Where(p =>
                            p.UseForTreasuresTalk).ToList();
                case 5:
                    return persons.Where(p =>
                            p.UseForTreasuresGems).ToList();
                case 6:
                    return persons.Where(p =>
                            p.UseForTreasuresBR).ToList();
                case 7:
                    return persons.Where(p =>
                            p.CLMStudent).ToList();
                case 8:
                    return persons.Where(p =>
                            p.UseForApplyIC).ToList();
                case 9:
                    return persons.Where(p =>
                            p.UseForApplyRV).ToList();
                case 10:
                    return persons.Where(p =>
                            p.UseForApplyBS).ToList();
                case 11:
                    return persons.Where(p =>
                            p.UseForApplyExplaining).ToList();
                case 12:
                    return persons.Where(p =>
                            p.UseForApplyStudentTalk).ToList();
                case 13:
                    return persons.Where(p =>
                            p.UseForApplyAssistant).ToList();
                case 14:
                    return persons.Where(p =>
                            p.UseForLivingParts).ToList();
                case 15:
                    return persons.Where(p =>
                            p.UseForCBS).ToList();
                case 16:
                    return persons.Where(p =>
                            p.UseForCBSReader).ToList();
                case 17:
                    return persons.Where(p =>
                            p.UseForPublicTalksLocal).ToList();
                case 18:
                    return persons.Where(p =>
                            p.UseForPublicTalksAway).ToList();
                case 19:
                    return persons.Where(p =>
                            p.UseForWeekendChairman).ToList();
                case 20:
                    return persons.Where(p =>
                            p.UseForWatchtowerReader).ToList();
                case 21:
                    return persons.Where(p =>
                            p.UseForCustomWeekendAssignment1).ToList();
                case 22:
                    return persons.Where(p =>
                            p.UseForCustomWeekendAssignment2).ToList();
                case 23:
                    return persons.Where(p =>
                            p.UseForHospitality).ToList();
                case 24:
                    return persons.Where(p =>
                            p.UseForPublicWitnessing).ToList();
                case 25:
                    return persons.Where(p =>
                            p.UseForConductFSGroups).ToList();
                case 26:
                    return persons.Where(p =>
                            p.UseForCustomFS).ToList();
                case 27:
                    return persons.Where(p =>
                            p.UseForFSPrayers).ToList();
                case 28:
                    return persons.Where(p =>
                            p.UseForDuty1).ToList();
                case 29:
                    return persons.Where(p =>
                            p.UseForDuty2).ToList();
                case 30:
                    return persons.Where(p =>
                            p.UseForDuty3).ToList();
                case 31:
                    return persons.Where(p =>
                            p.UseForDuty4).ToList();
                case 32:
                    return persons.Where(p =>
                            p.UseForDuty5).ToList();
                case 33:
                    return persons.Where(p =>
                            p.UseForDuty6).ToList();
                case 34:
                    return persons.Where(p =>
                            p.UseForDuty7).ToList();
                case 35:
                    return persons.Where(p =>
                            p.UseForDuty8).ToList();
                case 36:
                    return persons.Where(p =>
                            p.UseForDuty9).ToList();
                case 37:
                    return persons.Where(p =>
                            p.UseForMaintenance).ToList();
                case 38:
                    return persons.Where(p =>
                            p.UseForCleaningType1).ToList();
                case 39:
                    return persons.Where(p =>
                            p.UseForCleaningType2).ToList();
                case 40:
                    return persons.Where(p =>
                            p.UseForCleaningType3).ToList();
                case 41:
                    return persons.Where(p =>
                            p.UseForCleaningType4).ToList();
                case 42:
                    return persons.Where(p =>
                            p.UseForGardenCareType1).ToList();
                case 43:
                    return persons.Where(p =>
                            p.UseForGardenCareType2).ToList();
                // As with the person filter, an unknown index empties the list.
                default:
                    return new List<Person>();
            }
        }
        
        private void RefreshSelectUserList() {
            // The current pick is remembered so it can be found again, by ID, in the rebuilt list.
            SelectUserAssignment previousUser = this.SelectedUser;
            // Free text has no candidates, so the pick is cleared and the list emptied.
            if ((this.SelectedAssignToType == AssignToTypes.FreeText)) {
                this.SelectedUser = null;
                this.SelectUserList = new List<SelectUserAssignment>();
            }
            else if ((this.SelectedAssignToType == AssignToTypes.Person)) {
                // Every list-based type clears the typed name, so only one kind of assignee is
                // held at a time.
                this.CustomUserName = string.Empty;
                this.SelectUserList = this.GetFilteredPersons().Select(person =>
                            new SelectUserAssignment() {
                                    PersonID = person.ID,
                                    LegacyPersonID = person.LegacyPersonID,
                                    FirstName = person.FirstName,
                                    LastName = person.LastName,
                                    RecentThisAssignment = this.GetRecentAssignmentDate(AssignToTypes.Person, person.ID)})
                            .ToList();
            }
            else if ((this.SelectedAssignToType == AssignToTypes.FieldServiceGroup)) {
                this.CustomUserName = string.Empty;
                // Group entries carry only GroupID and Name, and their recent dates are looked up
                // under the same group type.
                this.SelectUserList = this.congregationData.FieldServiceGroupsList.Select(group =>
                        new SelectUserAssignment() {
                                GroupID = group.ID,
                                Name = group.Name,
                                RecentThisAssignment = this.GetRecentAssignmentDate(AssignToTypes.FieldServiceGroup, group.ID)}).OrderBy(user =>
                        user.Name).ToList();
            }
            else if ((this.SelectedAssignToType == AssignToTypes.OtherGroup)) {
                this.CustomUserName = string.Empty;
                this.SelectUserList = this.congregationData.OtherGroupsList.Select(group =>
                        new SelectUserAssignment() {
                                GroupID = group.ID,
                                Name = group.Name,
                                RecentThisAssignment = this.GetRecentAssignmentDate(AssignToTypes.OtherGroup, group.ID)}).OrderBy(user =>
                        user.Name).ToList();
            }
            else {
                this.SelectUserList = new List<SelectUserAssignment>();
            }
            // Entries with no recent date sort first, because a null date sorts before any value.
            // Then the oldest assignment comes first, then last, first and group name. The group
            // lists' earlier name sort is superseded, with name left as the final tie-breaker.
            this.SelectUserList = this.SelectUserList.OrderBy(user =>
                    user.RecentThisAssignment).ThenBy(user =>
                    user.LastName).ThenBy(user =>
                    user.FirstName).ThenBy(user =>
                    user.Name).ToList();
            // A new default view is taken over the new list, and the filter is set on it before
            // refreshing.
            this.SelectUserListView = CollectionViewSource.GetDefaultView(this.SelectUserList);
            this.SelectUserListView.Filter = new Predicate<object>(this.FilterSelectUser);
            this.SelectUserListView.Refresh();
            // A legacy ID is compared only when it is above 0, so people who both have legacy ID 0
            // do not match each other.
            if (((previousUser != null) 
                        && (this.SelectedAssignToType == AssignToTypes.Person))) {
                this.SelectedUser = this.SelectUserList.FirstOrDefault(user =>
                            ((user.PersonID == previousUser.PersonID) 
                                        || ((previousUser.LegacyPersonID > 0) 
                                        && (user.LegacyPersonID == previousUser.LegacyPersonID))));
            }
            else if (((previousUser != null) 
                        && ((this.SelectedAssignToType == AssignToTypes.FieldServiceGroup) 
                        || (this.SelectedAssignToType == AssignToTypes.OtherGroup)))) {
                // Groups are matched by GroupID alone.
                this.SelectedUser = this.SelectUserList.FirstOrDefault(user =>
                            (user.GroupID == previousUser.GroupID));
            }
        }
        
        private System.Nullable<DateTime> GetRecentAssignmentDate(AssignToTypes assignTo, int id) {
            // Returns null until SelectDutyUser has set a role.
            if ((this.currentRoleId == 0)) {
                return null;
            }
            Duty duty = null;
            if ((assignTo == AssignToTypes.Person)) {
                // The ID is resolved to a person first, so duties stored under either the current
                // or the legacy ID count.
                Person person = this.congregationData.PersonsList.FirstOrDefault(p =>
                            p.MatchesPersonIDOrID(id));
                // Takes the latest CustomSchedule duty for the same role held by this person on
                // any other day.
                duty = this.congregationData.DutiesList.Where(d =>
                            (((person != null) 
                                        && ((d.Type == DutyTypes.CustomSchedule) 
                                        && ((d.CustomScheduleRoleID == this.currentRoleId) 
                                        && ((d.AssignTo == AssignToTypes.Person) 
                                        && (d.Date.Date != this.currentDutyDate.Date))))) 
                                        && person.MatchesPersonIDOrID(d.UserID))).OrderByDescending(d =>
                        d.Date).FirstOrDefault();
            }
            else if (((assignTo == AssignToTypes.FieldServiceGroup) 
                        || (assignTo == AssignToTypes.OtherGroup))) {
                // Groups compare the stored ID directly, and the target type must match as well.
                duty = this.congregationData.DutiesList.Where(d =>
                            ((d.Type == DutyTypes.CustomSchedule) 
                                        && ((d.CustomScheduleRoleID == this.currentRoleId) 
                                        && ((d.AssignTo == assignTo) 
                                        && ((d.Date.Date != this.currentDutyDate.Date) 
                                        && (d.UserID == id)))))).OrderByDescending(d =>
                        d.Date).FirstOrDefault();
            }
            return duty?.Date;
        }
        
        private bool FilterSelectUser(object item) {
            // Items that are not SelectUserAssignment are hidden.
            SelectUserAssignment user = (item as SelectUserAssignment);
            if ((user == null)) {
                return false;
            }
            // A blank search shows every entry.
            if (string.IsNullOrWhiteSpace(this.SelectUserSearchText)) {
                return true;
            }
            // Both sides are lower-cased, so matching ignores case. The person's name is built
            // from first and last name joined by a runtime-resolved separator, and the group Name
            // is checked as well.
            string search = this.SelectUserSearchText.ToLower();
            string fullName = (user.FirstName 
                        + StringResolver.GetString(-280913476) 
                        + user.LastName).ToLower();
            string name = (user.Name ?? string.Empty).ToLower();
            return (fullName.Contains(search) || name.Contains(search));
        }
        
        /// <summary>
        /// A null dateMode means the schedule's own mode. Only duties of this schedule's roles
        /// inside the window and on unscheduled days are returned. Example: weekly Tuesdays changed
        /// to Thursdays; a Tuesday duty in the window is returned, while one dated before
        /// DisplayStartDate is kept.
        /// </summary>
        private List<Duty> GetDutiesOutsideSchedule(System.Nullable<ScheduleDateMode> dateMode) {
            if ((this.SelectedSchedule == null)) {
                return new List<Duty>();
            }
            // Roles is empty when no schedule is selected, but the null check above returns even
            // earlier.
            List<int> roleIds = this.Roles.Select(role =>
                        role.ID).ToList();
            // A set of calendar days, so each duty is checked against it without scanning the
            // list.
            HashSet<DateTime> scheduledDates = new HashSet<DateTime>(ScheduleViewModel.GetScheduledDates(this.SelectedSchedule, this.DisplayStartDate, this.DisplayEndDate, dateMode).Select(date =>
                        date.Date).Distinct());
            return this.congregationData.DutiesList.Where(duty =>
                        ((roleIds.Contains(duty.CustomScheduleRoleID) 
                                    && ((duty.Date.Date >= this.DisplayStartDate.Date) 
                                    && (duty.Date.Date <= this.DisplayEndDate.Date))) 
                                    && !scheduledDates.Contains(duty.Date.Date))).ToList();
        }
        
        private void RemoveDutiesOutsideSchedule() {
            // Passes null, so the schedule's current mode decides which days are kept.
            foreach (Duty duty in this.GetDutiesOutsideSchedule(null)) {
                this.congregationData.DeleteDutyById(duty.ID);
            }
        }
        
        public void RebuildScheduleRows() {
            ObservableCollection<DayDisplayModel> rows = new ObservableCollection<DayDisplayModel>();
            // Without a schedule, the grid gets an empty collection and no selection.
            if ((this.SelectedSchedule == null)) {
                this.ScheduleRows = rows;
                this.SelectedScheduleRow = null;
                return;
            }
            // The selected row's day is taken before the rows are replaced, so it can be selected
            // again afterwards.
            System.Nullable<DateTime> previousDate = this.SelectedScheduleRow?.Date.Date;
            List<DateTime> dates = ScheduleViewModel.GetScheduledDates(this.SelectedSchedule, this.DisplayStartDate, this.DisplayEndDate, null).OrderBy(date =>
                        date.Date).ToList();
            // Roles are read in RolesList order, so columns follow that list rather than the Order
            // values.
            List<Role> roles = this.congregationData.RolesList.Where(role =>
                        (role.ScheduleID == this.SelectedSchedule.ID)).ToList();
            foreach (DateTime date in dates) {
                DayDisplayModel row = new DayDisplayModel();
                row.Date = date.Date;
                // WeekRange rows show the Monday-to-Sunday span; other modes show the short date
                // format plus a suffix resolved at runtime.
                row.DisplayDate = ((this.SelectedSchedule.DateMode == ScheduleDateMode.WeekRange) 
                            ? HelperMethods.GetDateRangeString(date, date.AddDays(6), this.congregationData.Settings.DateRangeFormat, this.congregationData.ProgramLanguageCultureInfo, false, false) 
                            : date.ToString(this.congregationData.Settings.ShortDateFormat + StringResolver.GetString(-280716019), this.congregationData.ProgramLanguageCultureInfo));
                row.RoleDisplays = new List<RoleViewModel>();
                foreach (Role role in roles) {
                    RoleViewModel roleDisplay = new RoleViewModel();
                    roleDisplay.RoleID = role.ID;
                    roleDisplay.RoleName = role.Name;
                    // At least one position is shown, even when Positions is 0 or negative.
                    roleDisplay.Positions = System.Math.Max(1, role.Positions);
                    roleDisplay.PositionDisplays = new List<DutyAssignment>();
                    List<string> names = new List<string>();
                    for (int position = 1; (position <= System.Math.Max(1, role.Positions)); position = (position + 1)) {
                        // Position numbers run from 1 to the position count and must equal the
                        // duty's stored position.
                        Duty duty = this.congregationData.DutiesList.FirstOrDefault(d =>
                                ((d.Date.Date == date.Date) 
                                            && ((d.CustomScheduleRoleID == role.ID) 
                                            && (d.CustomSchedulePosition == position))));
                        string displayName = this.congregationData.GetAssigneeName(duty, NameFormat.LastNameFirstName);
                        roleDisplay.PositionDisplays.Add(new DutyAssignment() {
                                Date = date.Date,
                                RoleID = role.ID,
                                Position = position,
                                Duty = duty,
                                DisplayName = displayName});
                        // The summary text lists distinct non-blank names, one per line. A person
                        // in positions 1 and 2 appears once.
                        if ((!string.IsNullOrWhiteSpace(displayName) 
                                    && !names.Contains(displayName))) {
                            names.Add(displayName);
                        }
                    }
                    roleDisplay.GridDisplayText = string.Join(Environment.NewLine, names);
                    row.RoleDisplays.Add(roleDisplay);
                }
                rows.Add(row);
            }
            this.ScheduleRows = rows;
            // Selects the row for the previous day if it still exists, otherwise the first row,
            // otherwise null.
            this.SelectedScheduleRow = (this.ScheduleRows.FirstOrDefault(row =>
                        (previousDate.HasValue 
                                    && (row.Date.Date == previousDate.Value))) ?? this.ScheduleRows.FirstOrDefault());
            this.RaisePropertyChanged(StringResolver.GetString(-280716016));
            this.RaisePropertyChanged(StringResolver.GetString(-280715925));
            this.RaisePropertyChanged(StringResolver.GetString(-280715912));
        }
        
        private void RenumberRoles() {
            List<Role> roles = this.Roles.ToList();
            // Orders become 1 to n in Roles order, and only values that differ are written.
            for (int index = 0; (index < roles.Count); index = (index + 1)) {
                Role role = roles[index];
                int order = (index + 1);
                if ((role.Order != order)) {
                    role.Order = order;
                }
            }
        }
        
        /// <summary>
        /// The override lets a caller evaluate another mode without changing the schedule.
        /// Recurring is not checked by name: it falls through to the frequency checks, and an
        /// unknown frequency yields no dates.
        /// </summary>
        internal static List<DateTime> GetScheduledDates(Schedule schedule, DateTime rangeStart, DateTime rangeEnd, System.Nullable<ScheduleDateMode> dateModeOverride) {
            ScheduleDateMode dateMode = (dateModeOverride ?? schedule.DateMode);
            if ((dateMode == ScheduleDateMode.SelectedDates)) {
                // Selected dates ignore the window. A listed day a year ahead still produces a
                // row.
                return (schedule.SelectedDates ?? new List<DateTime>()).Select(date =>
                        date.Date).Distinct().OrderBy(date =>
                        date).ToList();
            }
            if ((dateMode == ScheduleDateMode.DateRange)) {
                return ScheduleViewModel.GetDateRangeDates(schedule, rangeStart, rangeEnd);
            }
            if ((dateMode == ScheduleDateMode.WeekRange)) {
                return ScheduleViewModel.GetWeekRangeDates(schedule, rangeStart, rangeEnd);
            }
            if ((schedule.Frequency == ScheduleFrequency.Weekly)) {
                return ScheduleViewModel.GetWeeklyDates(schedule, rangeStart, rangeEnd);
            }
            if ((schedule.Frequency == ScheduleFrequency.Monthly)) {
                return ScheduleViewModel.GetMonthlyDates(schedule, rangeStart, rangeEnd);
            }
            return new List<DateTime>();
        }
        
        private static List<DateTime> GetDateRangeDates(Schedule schedule, DateTime rangeStart, DateTime rangeEnd) {
            List<DateTime> dates = new List<DateTime>();
            // Both ends are required. Missing either one yields no dates.
            if ((!schedule.StartDate.HasValue || !schedule.EndDate.HasValue)) {
                return dates;
            }
            DateTime scheduleStart = schedule.StartDate.Value;
            // Clips the schedule range to the window, inclusive. Example: schedule 1–31 January
            // with a window starting 15 January gives the days 15 to 31.
            DateTime start = ((scheduleStart.Date < rangeStart.Date) 
                        ? rangeStart.Date 
                        : schedule.StartDate.Value.Date);
            DateTime scheduleEnd = schedule.EndDate.Value;
            DateTime end = ((scheduleEnd.Date > rangeEnd.Date) 
                        ? rangeEnd.Date 
                        : schedule.EndDate.Value.Date);
            // No overlap between range and window gives an empty list.
            if ((start > end)) {
                return dates;
            }
            for (DateTime day = start; (day <= end); day = day.AddDays(1)) {
                dates.Add(day.Date);
            }
            return dates;
        }
        
        private static List<DateTime> GetWeekRangeDates(Schedule schedule, DateTime rangeStart, DateTime rangeEnd) {
            List<DateTime> dates = new List<DateTime>();
            if ((!schedule.StartDate.HasValue || !schedule.EndDate.HasValue)) {
                return dates;
            }
            DateTime start = schedule.StartDate.Value.Date;
            DateTime end = schedule.EndDate.Value.Date;
            if ((start > end)) {
                return dates;
            }
            // Walks weeks from the Monday that HelperMethods.GetMondayOfWeek returns for the start
            // date, stopping after the schedule end or the window end.
            for (DateTime monday = HelperMethods.GetMondayOfWeek(start); ((monday <= end) 
                        && (monday <= rangeEnd.Date)); monday = monday.AddDays(7)) {
                // A week is kept if its Sunday is on or after the window start, so a week only
                // partly inside the window still counts.
                if ((monday.AddDays(6) >= rangeStart.Date)) {
                    dates.Add(monday.Date);
                }
            }
            return dates;
        }
        
        private static List<DateTime> GetWeeklyDates(Schedule schedule, DateTime rangeStart, DateTime rangeEnd) {
            List<DateTime> dates = new List<DateTime>();
            // Duplicate days are removed. A null or empty day list gives no dates.
            List<DayOfWeek> weeklyDays = (schedule.WeeklyDays?.Distinct().ToList() ?? new List<DayOfWeek>());
            if (!CollectionHelpers.HasElements(weeklyDays)) {
                return dates;
            }
            // Every day in the window whose weekday is selected is added, for example each Tuesday
            // and Thursday.
            for (DateTime day = rangeStart.Date; (day <= rangeEnd.Date); day = day.AddDays(1)) {
                if (weeklyDays.Contains(day.DayOfWeek)) {
                    dates.Add(day.Date);
                }
            }
            return dates.Distinct().OrderBy(date =>
                    date).ToList();
        }
        
        private static List<DateTime> GetMonthlyDates(Schedule schedule, DateTime rangeStart, DateTime rangeEnd) {
            List<DateTime> dates = new List<DateTime>();
            // Steps through months from the first of rangeStart's month, so the start month is
            // checked even when the window begins mid-month.
            for (DateTime month = new DateTime(rangeStart.Year, rangeStart.Month, 1); (month <= rangeEnd.Date); month = month.AddMonths(1)) {
                if ((schedule.MonthlyWeekday.HasValue 
                            && schedule.MonthlyWeekOccurrence.HasValue)) {
                    // Both the weekday and the occurrence must be set; otherwise no month yields a
                    // date.
                    System.Nullable<DateTime> date = ScheduleViewModel.GetNthWeekdayOfMonth(month.Year, month.Month, schedule.MonthlyWeekday.Value, schedule.MonthlyWeekOccurrence.Value);
                    // A date before rangeStart is dropped, such as a 2nd Tuesday earlier in the
                    // start month.
                    if ((date.HasValue 
                                && ((date.Value.Date >= rangeStart.Date) 
                                && (date.Value.Date <= rangeEnd.Date)))) {
                        dates.Add(date.Value.Date);
                    }
                }
            }
            return dates.Distinct().OrderBy(date =>
                    date).ToList();
        }
        
        private static System.Nullable<DateTime> GetNthWeekdayOfMonth(int year, int month, DayOfWeek dayOfWeek, int occurrence) {
            // -1 means last: the search steps back from the month's last day to the requested
            // weekday, at most six steps.
            if ((occurrence == -1)) {
                DateTime last = new DateTime(year, month, DateTime.DaysInMonth(year, month));
                for (; (last.DayOfWeek != dayOfWeek); last = last.AddDays(-1)) {
                }
                return last.Date;
            }
            DateTime first = new DateTime(year, month, 1);
            // Finds the first matching weekday, at most on day 7.
            for (; (first.DayOfWeek != dayOfWeek); first = first.AddDays(1)) {
            }
            // Adds whole weeks. Example: first Monday on the 6th, occurrence 4 gives the 27th.
            DateTime result = first.AddDays(((occurrence - 1) 
                        * 7));
            // Occurrences 1 to 4 reach at most day 28, so only larger values can spill into the
            // next month and yield null.
            if ((result.Month != month)) {
                return null;
            }
            return result.Date;
        }
        
        private void LoadSelectedWeekdays() {
            // The flag and the detached handler both keep Clear and Add from writing back to the
            // schedule.
            this.isLoadingWeekdays = true;
            this.selectedWeekdays.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.OnSelectedWeekdaysChanged);
            this.selectedWeekdays.Clear();
            // Days are added Monday first, using entries from Weekdays; days not found there are
            // skipped.
            if ((this.SelectedSchedule?.WeeklyDays != null)) {
                foreach (DayOfWeek day in this.SelectedSchedule.WeeklyDays.OrderBy(d =>
                            this.GetWeekdaySortOrder(d))) {
                    MeetingDayOption option = this.Weekdays.FirstOrDefault(o =>
                            (o.DayOfWeek == day));
                    if ((option != null)) {
                        this.selectedWeekdays.Add(option);
                    }
                }
            }
            this.selectedWeekdays.CollectionChanged += new NotifyCollectionChangedEventHandler(this.OnSelectedWeekdaysChanged);
            this.isLoadingWeekdays = false;
            this.RaisePropertyChanged(StringResolver.GetString(-280715980));
        }
        
        private void OnSelectedWeekdaysChanged(object sender, NotifyCollectionChangedEventArgs e) {
            this.SaveSelectedWeekdays();
        }
        
        private void SaveSelectedWeekdays() {
            // Ignores changes during loading or when no schedule is selected.
            if ((this.isLoadingWeekdays 
                        || (this.SelectedSchedule == null))) {
                return;
            }
            // Nulls and duplicates are dropped, the days are stored Monday first, and then the
            // rows are rebuilt.
            this.SelectedSchedule.WeeklyDays = this.SelectedWeekdays.Where(option =>
                        (option != null)).Select(option =>
                        option.DayOfWeek).Distinct().OrderBy(day =>
                        this.GetWeekdaySortOrder(day)).ToList();
            this.RebuildScheduleRows();
        }
        
        private int GetWeekdaySortOrder(DayOfWeek day) {
            // Monday is 1 through Saturday 6; Sunday and any other value are 7, so Sunday sorts
            // last.
            switch (day) {
                case DayOfWeek.Monday:
                    return 1;
                case DayOfWeek.Tuesday:
                    return 2;
                case DayOfWeek.Wednesday:
                    return 3;
                case DayOfWeek.Thursday:
                    return 4;
                case DayOfWeek.Friday:
                    return 5;
                case DayOfWeek.Saturday:
                    return 6;
                default:
                    return 7;
            }
        }
        
        private bool IsRoleInSelectedSchedule(Role role) {
            // Needs a selected schedule; Roles checks this before calling it.
            return (role.ScheduleID == this.SelectedSchedule.ID);
        }
        
        private bool IsNotDateToRemove(DateTime date) {
            // Reads SelectedDateToRemove.Value, so it is only called after CanRemoveSelectedDate
            // has confirmed a value is set.
            return (date.Date != this.SelectedDateToRemove.Value.Date);
        }
        
        private bool IsPioneerOrAuxiliaryThisMonth(Person person) {
            // Any pioneer status other than None matches at once. Otherwise an auxiliary flag on
            // one of the person's reports for the current month and year is required.
            return ((person.PioneerStatus != PioneerStatusTypes.None) 
                        || this.congregationData.PublisherReportsList.ToList().Any(report =>
                (person.MatchesPersonIDOrID(report.PersonID) 
                            && ((report.Date.Month == DateTime.Now.Month) 
                            && ((report.Date.Year == DateTime.Now.Year) 
                            && report.AP)))));
        }
    }
}
