/*
 * Backs a cleaning schedule screen. It shows weekly rows built from the duties held in the shared
 * CongregationDataViewModel and lets the user choose who does each of eight cleaning task units on
 * a row, or fill many weeks at once. A select command sets SelectedDutyType and SelectedTypeName
 * and then calls ShowDialog. ShowDialog loads any saved duty, builds the candidate list and its
 * filtered view, and on confirmation replaces the duty. Auto-assign first clears the chosen units
 * from a start date onward, then fills each date with the candidate who held the same task longest
 * ago. Every change goes through SaveDuty or DeleteDutyById on the shared model, and the handlers
 * then call SetCleaningSchedule so the rows show it.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace PublicSpeakerSharing
{
    sealed partial class CleaningScheduleViewModel2 : ObservableObject
    {
        #region Declarations

        /// <summary>
        /// Shared data source for duties, people, groups, congregations, settings and UI labels.
        /// Every save and delete goes through it, so this class keeps no duty list of its own.
        /// </summary>
        private readonly CongregationDataViewModel _vm;


        /// <summary>
        /// Starts at the current time and is overwritten with the selected row's date each time a
        /// non-null row is selected.
        /// </summary>
        private DateTime _displayMinDate = DateTime.Now;
        private ObservableCollection<EventInfo> _cleaningSchedule = [];
        private EventInfo? _selectedDisplayCleaningSchedule;
        private List<SelectUserAssignment> _selectUserList = [];
        private string? _selectUserViewTitle;
        private string _selectUserSearchText = string.Empty;
        private SelectUserAssignment? _selectedUser;
        private ICollectionView? _selectUserListView;
        private string _customUserName = string.Empty;
        /// <summary>
        /// Defaults to Person, the same kind ShowDialog sets when the row has no saved duty.
        /// </summary>
        private AssignToTypes _selectedAssignToType = AssignToTypes.Person;
        private DutyTypes _selectedDutyType;
        private string? _selectedTypeName;
        #endregion

        /// <summary>
        /// Nothing is loaded here; CleaningSchedule stays empty until SetCleaningSchedule runs.
        /// </summary>
        public CleaningScheduleViewModel2(CongregationDataViewModel vm)
        {
            _vm = vm;
        }

        #region Properties
        public ObservableCollection<EventInfo> CleaningSchedule
        {
            get { return _cleaningSchedule; }
            set
            {
                if (_cleaningSchedule != value)
                {
                    _cleaningSchedule = value;
                    RaisePropertyChanged(nameof(CleaningSchedule));
                }
            }
        }

        /// <summary>
        /// Selecting a row notifies the properties derived from it, so the date header and command
        /// states refresh. The candidate list itself is rebuilt only by SetSelectUserList.
        /// </summary>
        public EventInfo? SelectedDisplayCleaningSchedule
        {
            get { return _selectedDisplayCleaningSchedule; }
            set
            {
                if (_selectedDisplayCleaningSchedule != value)
                {
                    _selectedDisplayCleaningSchedule = value;
                    RaisePropertyChanged(nameof(SelectedDisplayCleaningSchedule));
                    RaisePropertyChanged(nameof(IsSelectedDisplayCleaningScheduleSelected));
                    RaisePropertyChanged(nameof(DisplayDate));
                    RaisePropertyChanged(nameof(SelectUserList));
                    if (value is not null)
                        _displayMinDate = value.Date;
                }
            }
        }

        public bool IsSelectedDisplayCleaningScheduleSelected
        {
            get { return SelectedDisplayCleaningSchedule is not null; }
        }

        /// <summary>
        /// Index 0 means weekly rows and 1 means per-meeting rows, as GetDateTimeDescription and
        /// AutoAssignDuties read it. The value lives on the shared CongregationSchedule. Negative
        /// values, such as the -1 a WPF selector reports when nothing is chosen, are ignored. A
        /// real change rebuilds every row because the date labels depend on it.
        /// </summary>
        public int SelectedAssignByIndex
        {
            get { return _vm.CongregationSchedule.CleaningAssignByPeriod; }
            set
            {
                if (_vm.CongregationSchedule.CleaningAssignByPeriod != value && value >= 0)
                {
                    _vm.CongregationSchedule.CleaningAssignByPeriod = value;
                    SetCleaningSchedule();
                }
            }
        }

        /// <summary>
        /// Built anew on each read. Each entry pairs an AssignToTypes value with its label;
        /// FreeText takes a plain label instead of going through UiLabelResolver.
        /// </summary>
        public List<AssignToTypeItem> SelectUserAssignToTypes
        {
            get
            {
                return [new AssignToTypeItem() { Type = AssignToTypes.Person, Text = UiLabelResolver.GetAssignToLabel(_vm.ProgramUI, AssignToTypes.Person, true) },
                        new AssignToTypeItem() { Type = AssignToTypes.FieldServiceGroup, Text = UiLabelResolver.GetAssignToLabel(_vm.ProgramUI, AssignToTypes.FieldServiceGroup, true) },
                        new AssignToTypeItem() { Type = AssignToTypes.OtherGroup, Text = UiLabelResolver.GetAssignToLabel(_vm.ProgramUI, AssignToTypes.OtherGroup, true) },
                        new AssignToTypeItem() { Type = AssignToTypes.NeighborCongregation, Text = UiLabelResolver.GetAssignToLabel(_vm.ProgramUI, AssignToTypes.NeighborCongregation, true) },
                        new AssignToTypeItem() { Type = AssignToTypes.MyCongregation, Text = UiLabelResolver.GetAssignToLabel(_vm.ProgramUI, AssignToTypes.MyCongregation, true) },
                        new AssignToTypeItem() { Type = AssignToTypes.FreeText, Text = _vm.ProgramUI.FreeText }
                       ];
            }
        }

        public string? SelectUserViewTitle
        {
            get { return _selectUserViewTitle; }
            set
            {
                if (_selectUserViewTitle != value)
                {
                    _selectUserViewTitle = value;
                    RaisePropertyChanged(nameof(SelectUserViewTitle));
                }
            }
        }
        /// <summary>
        /// Always replaced as a whole rather than edited in place, so SelectUserListView must be
        /// rebuilt with it, which SetSelectUserList does.
        /// </summary>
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
        public SelectUserAssignment? SelectedUser
        {
            get { return _selectedUser; }
            set
            {
                if (_selectedUser != value)
                {
                    _selectedUser = value;
                    RaisePropertyChanged(nameof(SelectedUser));
                    RaisePropertyChanged(nameof(IsUserSelected));
                }
            }
        }
        /// <summary>
        /// True when a candidate is picked or a non-blank free-text name is typed, so both of those
        /// setters raise it.
        /// </summary>
        public bool IsUserSelected
        {
            get { return SelectedUser != null || !string.IsNullOrWhiteSpace(CustomUserName); }
        }
        /// <summary>
        /// Each change re-runs SelectUserListFilter over the current view. Equal text returns early
        /// so no needless refresh happens.
        /// </summary>
        public string SelectUserSearchText
        {
            get { return _selectUserSearchText; }
            set
            {
                if (_selectUserSearchText == value)
                    return;

                _selectUserSearchText = value;
                RaisePropertyChanged(nameof(SelectUserSearchText));

                SelectUserListView?.Refresh();
            }
        }

        /// <summary>
        /// Assigned only in SetSelectUserList, together with a new list. It is null before the
        /// first rebuild, hence the null-conditional Refresh in the search setter.
        /// </summary>
        public ICollectionView? SelectUserListView
        {
            get { return _selectUserListView; }
            private set { _selectUserListView = value; }
        }

        public string CustomUserName
        {
            get { return _customUserName; }
            set
            {
                if (_customUserName != value)
                {
                    _customUserName = value;
                    RaisePropertyChanged(nameof(CustomUserName));
                    RaisePropertyChanged(nameof(IsUserSelected));
                }
            }
        }

        /// <summary>
        /// A change raises every flag derived from the kind and rebuilds the candidate list for the
        /// new kind. Setting the same value does nothing, so a caller that needs a fresh list must
        /// call SetSelectUserList itself.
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
                    RaisePropertyChanged(nameof(SelectedAssignToTypeIndex));
                    RaisePropertyChanged(nameof(IsAssignedToPerson));
                    RaisePropertyChanged(nameof(IsFreeTextSelected));
                    RaisePropertyChanged(nameof(IsPersonSelected));
                    RaisePropertyChanged(nameof(IsAssignedToCongregation));

                    SetSelectUserList();
                }
            }
        }

        /// <summary>
        /// The index is the enum's integer value, so it lines up with positions in
        /// SelectUserAssignToTypes only while that list keeps enum order. Negative indices are
        /// ignored.
        /// </summary>
        public int SelectedAssignToTypeIndex
        {
            get { return (int)SelectedAssignToType; }
            set
            {
                if (value >= 0 && (int)SelectedAssignToType != value)
                {
                    SelectedAssignToType = (AssignToTypes)value;
                }
            }
        }

        public bool IsFreeTextSelected => SelectedAssignToType == AssignToTypes.FreeText;
        public bool IsPersonSelected => SelectedAssignToType == AssignToTypes.Person;
        public bool IsAssignedToPerson => SelectedAssignToType == AssignToTypes.Person;
        public bool IsAssignedToCongregation => SelectedAssignToType == AssignToTypes.MyCongregation;

        /// <summary>
        /// Set by each select command just before ShowDialog; it raises no change notification.
        /// </summary>
        public DutyTypes SelectedDutyType
        {
            get { return _selectedDutyType; }
            set
            {
                _selectedDutyType = value;
            }
        }

        /// <summary>
        /// Copied into SelectUserViewTitle when the dialog opens; raises no change notification.
        /// </summary>
        public string? SelectedTypeName
        {
            get { return _selectedTypeName; }
            set
            {
                _selectedTypeName = value;
            }
        }

        /// <summary>
        /// Empty when no row is selected. Otherwise the row date is formatted without the weekday
        /// name, unlike the row labels.
        /// </summary>
        public string DisplayDate
        {
            get
            {
                if (SelectedDisplayCleaningSchedule is null) return string.Empty;

                return GetDateTimeDescription(SelectedDisplayCleaningSchedule.Date, false);
            }
        }

        /// <summary>
        /// Choices 1 to 12 for the auto-assign dialog; AutoAssignDuties shows how a period becomes
        /// a set of dates.
        /// </summary>
        public List<int> AutoAssignPeriodsAvailable
        {
            get { return Enumerable.Range(1, 12).ToList(); }
        }

        /// <summary>
        /// Defaults to 4 and is passed to AutoAssignDuties as autoAssignPeriod.
        /// </summary>
        private int _selectedAutoAssignPeriod = 4;
        public int SelectedAutoAssignPeriod
        {
            get { return _selectedAutoAssignPeriod; }
            set
            {
                if (_selectedAutoAssignPeriod != value)
                {
                    _selectedAutoAssignPeriod = value;
                    RaisePropertyChanged(nameof(SelectedAutoAssignPeriod));
                }
            }
        }

        /// <summary>
        /// Follows the same index rule as SelectedAssignByIndex: 0 shows the weeks label, any other
        /// value the meetings label.
        /// </summary>
        public string AutoAssignPeriodType
        {
            get { return _vm.CongregationSchedule.CleaningAssignByPeriod == 0 ? _vm.ProgramUI.Weeks : _vm.ProgramUI.Meetings; }
        }

        /// <summary>
        /// Per-unit flags bound by the auto-assign dialog. Only type 1 unit 1 and type 2 unit 1
        /// start ticked, and none of these flags raises change notification.
        /// </summary>
        private bool _autoAssignCleaningType1U1 = true;
        public bool AutoAssignCleaningType1U1
        {
            get { return _autoAssignCleaningType1U1; }
            set { _autoAssignCleaningType1U1 = value; }
        }

        private bool _autoAssignCleaningType1U2;
        public bool AutoAssignCleaningType1U2
        {
            get { return _autoAssignCleaningType1U2; }
            set { _autoAssignCleaningType1U2 = value; }
        }

        private bool _autoAssignCleaningType2U1 = true;
        public bool AutoAssignCleaningType2U1
        {
            get { return _autoAssignCleaningType2U1; }
            set { _autoAssignCleaningType2U1 = value; }
        }

        private bool _autoAssignCleaningType2U2;
        public bool AutoAssignCleaningType2U2
        {
            get { return _autoAssignCleaningType2U2; }
            set { _autoAssignCleaningType2U2 = value; }
        }

        private bool _autoAssignCleaningType3U1;
        public bool AutoAssignCleaningType3U1
        {
            get { return _autoAssignCleaningType3U1; }
            set { _autoAssignCleaningType3U1 = value; }
        }

        private bool _autoAssignCleaningType3U2;
        public bool AutoAssignCleaningType3U2
        {
            get { return _autoAssignCleaningType3U2; }
            set { _autoAssignCleaningType3U2 = value; }
        }

        private bool _autoAssignCleaningType4U1;
        public bool AutoAssignCleaningType4U1
        {
            get { return _autoAssignCleaningType4U1; }
            set { _autoAssignCleaningType4U1 = value; }
        }

        private bool _autoAssignCleaningType4U2;
        public bool AutoAssignCleaningType4U2
        {
            get { return _autoAssignCleaningType4U2; }
            set { _autoAssignCleaningType4U2 = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns the first duty of that type on the same calendar day that IsValidDuty accepts.
        /// Comparing the Date parts ignores the time of day.
        /// </summary>
        private Duty? GetCleaningDuty(DateTime date, DutyTypes type)
        {
            return _vm.DutiesList.FirstOrDefault(x => x.Date.Date == date.Date && IsValidDuty(x) && x.Type == type);
        }

        /// <summary>
        /// A duty counts as filled when it has a nonzero user or group ID, a congregation ID, or a
        /// free-text name; any one of these is enough.
        /// </summary>
        private bool IsValidDuty(Duty duty)
        {
            return duty.UserID != 0 || !string.IsNullOrWhiteSpace(duty.NeighborCongregationID) || !string.IsNullOrWhiteSpace(duty.UserName);
        }

        /// <summary>
        /// Maps a duty to display text by its AssignTo kind: person label, group name, congregation
        /// name, own congregation name or free text. A null duty or any other kind gives an empty
        /// string.
        /// </summary>
        private string GetAssignedToDescription(Duty? duty)
        {
            if (duty is null) return string.Empty;

            if (duty.AssignTo == AssignToTypes.Person)
                return _vm.GetPersonLabel(duty.UserID, NameFormat.FullName, false);
            if (duty.AssignTo == AssignToTypes.FieldServiceGroup)
                return _vm.GetFieldServiceGroupName(duty.UserID);
            if (duty.AssignTo == AssignToTypes.OtherGroup)
                return _vm.GetOtherGroupName(duty.UserID);
            if (duty.AssignTo == AssignToTypes.NeighborCongregation)
                return _vm.GetCongregationNameForAssignment(duty.NeighborCongregationID, null);
            if (duty.AssignTo == AssignToTypes.MyCongregation)
                return _vm.Congregation.Name;
            if (duty.AssignTo == AssignToTypes.FreeText)
                return duty.UserName ?? string.Empty;


            return string.Empty;
        }

        /// <summary>
        /// Weekly mode (index 0) shows the seven-day range that starts at date, e.g. a Saturday
        /// through the following Friday. Meeting mode turns a Monday into the midweek meeting time
        /// and any other day into the weekend meeting time. It then appends the abbreviated day
        /// name in the program culture and a period.
        /// </summary>
        private string GetDateTimeDescription(DateTime date, bool includeWeekDayName, CongregationEvent? calendarEvent = null)
        {
            if (SelectedAssignByIndex == 0) // week
                return HelperMethods.GetDateRangeString(date, date.AddDays(6), _vm.Settings.DateRangeFormat, _vm.ProgramLanguageCultureInfo, includeWeekDayName);

            if (date.DayOfWeek == DayOfWeek.Monday)
            {
                var dateTime = HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(date.Date, _vm);
                // A MeetingDayChange event moves the midweek label to the event start only when
                // that start falls on neither Saturday nor Sunday.
                if (calendarEvent?.Type == EventTypes.MeetingDayChange && calendarEvent is not null && calendarEvent.StartDate.HasValue && (calendarEvent is null || calendarEvent.StartDate.Value.DayOfWeek != DayOfWeek.Saturday) && (calendarEvent is null || calendarEvent.StartDate.Value.DayOfWeek != DayOfWeek.Sunday))
                    dateTime = calendarEvent.StartDate.Value;

                return dateTime.ToString(_vm.Settings.ShortDateFormat) + " " + (_vm.ProgramLanguageCultureInfo.DateTimeFormat.GetAbbreviatedDayName(dateTime.DayOfWeek)) + ".";
            }
            else
            {
                var dateTime = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(date.Date, _vm);
                // The weekend label takes the event start only when it falls on Saturday or
                // Sunday, so one event moves only one of the two meetings.
                if (calendarEvent?.Type == EventTypes.MeetingDayChange && calendarEvent is not null && calendarEvent.StartDate.HasValue && ((calendarEvent is not null && calendarEvent.StartDate.Value.DayOfWeek == DayOfWeek.Saturday) || (calendarEvent is not null && calendarEvent.StartDate.Value.DayOfWeek == DayOfWeek.Sunday)))
                    dateTime = calendarEvent.StartDate.Value;

                return dateTime.ToString(_vm.Settings.ShortDateFormat) + " " + (_vm.ProgramLanguageCultureInfo.DateTimeFormat.GetAbbreviatedDayName(dateTime.DayOfWeek)) + ".";
            }
        }

        /// <summary>
        /// Rebuilds the cleaning schedule rows: one per week, keyed by its Saturday, from four weeks
        /// before the current week to 26 weeks after it. Each row's summary names who cleans.
        /// </summary>
        public void SetCleaningSchedule()
        {
            // Worked example: on a Wednesday, (6 - 3 + 7) % 7 - 7 = -4 steps back to the previous
            // Saturday; on a Saturday the result is 0 - 7 = -7, a full week back. The extra -28
            // days then go four more weeks back. DateTime.Today has no time part, so every row
            // date is midnight.
            DateTime saturday = DateTime.Today.AddDays(((int)DayOfWeek.Saturday - (int)DateTime.Today.DayOfWeek + 7) % 7 - 7).AddDays(-28);
            var rows = new ObservableCollection<EventInfo>();
            // Thirty rows, each dated 7 days after the previous one.
            for (int week = 0; week < 30; week++, saturday = saturday.AddDays(7))
            {
                var date = saturday;
                // The summary joins the user names of all cleaning duties dated exactly on that
                // row's Saturday, ordered by duty type and separated by commas.
                rows.Add(new EventInfo { Date = date, DisplayDate = GetDateTimeDescription(date, true), Summary = string.Join(", ", _vm.DutiesList.Where(d => d.Date.Date == date && HelperMethods.IsCleaningDuty(d.Type)).OrderBy(d => d.Type).Select(_vm.GetDutyUserName)) });
            }
            // Assigning one new collection raises CleaningSchedule once rather than once per row.
            CleaningSchedule = rows;
        }

        /// <summary>
        /// Without a selected row the list is emptied, but the view and filter are still rebuilt,
        /// so bindings never keep a view over an old list.
        /// </summary>
        private void SetSelectUserList()
        {
            if (SelectedDisplayCleaningSchedule is null)
            {
                SelectUserList = [];
                SelectUserListView = System.Windows.Data.CollectionViewSource.GetDefaultView(SelectUserList);
                SelectUserListView.Filter = SelectUserListFilter;
                SelectUserListView.Refresh();
                return;
            }

            // The dialog path never excludes candidates already cleaning that day; only
            // auto-assign passes true.
            SetSelectUserList(SelectedDisplayCleaningSchedule.Date, SelectedDutyType, SelectedAssignToType, false);
        }

        private void SetSelectUserList(DateTime date, DutyTypes dutyType, AssignToTypes assignTo, bool excludeAssignedOnDate)
        {
            SelectUserList = GetSelectUserList(date, dutyType, assignTo, excludeAssignedOnDate);
            // GetDefaultView returns the view tied to this list instance, so each new list needs
            // the filter attached again. Refresh applies it at once.
            SelectUserListView = System.Windows.Data.CollectionViewSource.GetDefaultView(SelectUserList);
            SelectUserListView.Filter = SelectUserListFilter;
            SelectUserListView.Refresh();
        }

        /// <summary>
        /// Candidates of the given kind for a cleaning task, those who held it longest ago (or never) first.
        /// </summary>
        private List<SelectUserAssignment> GetSelectUserList(DateTime date, DutyTypes dutyType, AssignToTypes assignTo, bool excludeAssignedOnDate)
        {
            // FreeText and any other kind leave the list empty, so auto-assign finds no one for
            // them.
            List<SelectUserAssignment> list = [];
            // People come from PersonsListHere and must be enabled for the unit's cleaning type;
            // groups are not filtered. Neighbor congregations exclude the program's own
            // congregation, which has its own MyCongregation entry.
            if (assignTo == AssignToTypes.Person)
                list = _vm.PersonsListHere.Where(x => IsPersonValidForCleaning(x, dutyType)).Select(x => new SelectUserAssignment { PersonID = x.ID, LegacyPersonID = x.LegacyPersonID, FirstName = x.FirstName, LastName = x.LastName, RecentThisAssignment = GetLastAssignedDate(dutyType, assignTo, x.ID, string.Empty) }).ToList();
            else if (assignTo == AssignToTypes.FieldServiceGroup)
                list = _vm.FieldServiceGroupsList.Select(x => new SelectUserAssignment { GroupID = x.ID, Name = x.Name, RecentThisAssignment = GetLastAssignedDate(dutyType, assignTo, x.ID, string.Empty) }).ToList();
            else if (assignTo == AssignToTypes.OtherGroup)
                list = _vm.OtherGroupsList.Select(x => new SelectUserAssignment { GroupID = x.ID, Name = x.Name, RecentThisAssignment = GetLastAssignedDate(dutyType, assignTo, x.ID, string.Empty) }).ToList();
            else if (assignTo == AssignToTypes.NeighborCongregation)
                list = _vm.PublicSpeakerCongregationsList.Where(x => x.ID != _vm.Congregation.ID).Select(x => new SelectUserAssignment { NeighborCongregationID = x.ID, Name = x.Name, RecentThisAssignment = GetLastAssignedDate(dutyType, assignTo, 0, x.ID) }).ToList();
            else if (assignTo == AssignToTypes.MyCongregation)
                list = [new SelectUserAssignment { NeighborCongregationID = _vm.Congregation.ID, Name = _vm.Congregation.Name, RecentThisAssignment = GetLastAssignedDate(dutyType, assignTo, 0, _vm.Congregation.ID) }];

            // Used by auto-assign. It drops any candidate who already holds a cleaning duty of any
            // type on that day.
            if (excludeAssignedOnDate)
                list = list.Where(x => !IsAssignedOnDate(date, assignTo, assignTo == AssignToTypes.Person ? x.PersonID : x.GroupID, x.NeighborCongregationID)).ToList();

            // OrderBy on a nullable date puts null (never assigned) first and then the oldest
            // date, e.g. never, then an older date, then a newer one. Ties keep their source
            // order.
            return list.OrderBy(x => x.RecentThisAssignment).ToList();
        }

        /// <summary>
        /// Gives the task on that date to the first candidate not already cleaning that day; nothing is saved when there is none.
        /// </summary>
        private void AutoAssignUser(DateTime date, DutyTypes dutyType, AssignToTypes assignTo)
        {
            // Each saved duty is visible to the next call, so filling unit 1 and unit 2 on the
            // same day picks two different candidates when enough exist.
            var user = GetSelectUserList(date, dutyType, assignTo, true).FirstOrDefault();
            if (user is null) return;

            // People are stored by PersonID and groups by GroupID. Congregations carry their ID in
            // NeighborCongregationID, and UserName is left unset.
            _vm.SaveDuty(new Duty { ID = _vm.GenerateUniqueDutyId(), Date = date, Type = dutyType, UserID = assignTo == AssignToTypes.Person ? user.PersonID : user.GroupID, NeighborCongregationID = user.NeighborCongregationID, AssignTo = assignTo }, false);
        }

        /// <summary>
        /// Objects that are not candidates are hidden; blank search text shows every candidate.
        /// </summary>
        private bool SelectUserListFilter(object obj)
        {
            if (obj is not SelectUserAssignment selectUserAssignment) return false;

            if (string.IsNullOrWhiteSpace(SelectUserSearchText))
                return true;

            // Matching is a lower-cased substring test on first-last, last-first and Name. For
            // example, "lee a" matches a candidate with LastName Lee and FirstName Ann through the
            // last-first string.
            var searchText = SelectUserSearchText.ToLower();
            var firstLast = (selectUserAssignment.FirstName + " " + selectUserAssignment.LastName).ToLower();
            var lastFirst = (selectUserAssignment.LastName + " " + selectUserAssignment.FirstName).ToLower();
            var name = (selectUserAssignment.Name ?? string.Empty).ToLower();

            return firstLast.Contains(searchText)
                || lastFirst.Contains(searchText)
                || name.Contains(searchText);
        }

        /// <summary>
        /// Units 1 and 2 of a type share one per-person flag; any other duty type is rejected.
        /// </summary>
        private bool IsPersonValidForCleaning(Person person, DutyTypes dutyType)
        {
            if (dutyType == DutyTypes.CleaningType1U1 || dutyType == DutyTypes.CleaningType1U2)
                return person.UseForCleaningType1;
            if (dutyType == DutyTypes.CleaningType2U1 || dutyType == DutyTypes.CleaningType2U2)
                return person.UseForCleaningType2;
            if (dutyType == DutyTypes.CleaningType3U1 || dutyType == DutyTypes.CleaningType3U2)
                return person.UseForCleaningType3;
            if (dutyType == DutyTypes.CleaningType4U1 || dutyType == DutyTypes.CleaningType4U2)
                return person.UseForCleaningType4;

            return false;
        }

        /// <summary>
        /// Finds the latest duty of either unit of the same cleaning type, so rotation treats U1
        /// and U2 as one task. People match through MatchesPersonIDOrID against PersonsList, so a
        /// duty saved under either ID counts, and a person absent from PersonsList matches nothing.
        /// Groups match on UserID within the same kind, congregations on NeighborCongregationID.
        /// Returns null when nothing matches or the kind is FreeText.
        /// </summary>
        public DateTime? GetLastAssignedDate(DutyTypes dutyType, AssignToTypes assignTo, int userID, string neighborCongregationID)
        {
            var dutyTypes = GetSingleDutyTypes(dutyType);

            Duty? assignment = null;

            if (assignTo == AssignToTypes.Person)
            {
                var person = _vm.PersonsList.FirstOrDefault(x => x.MatchesPersonIDOrID(userID));

                assignment = _vm.DutiesList
                    .Where(x => person is not null && x.AssignTo == AssignToTypes.Person && person.MatchesPersonIDOrID(x.UserID) && dutyTypes.Contains(x.Type))
                    .OrderByDescending(x => x.Date)
                        .FirstOrDefault();
            }
            else if (assignTo == AssignToTypes.FieldServiceGroup || assignTo == AssignToTypes.OtherGroup)
            {
                assignment = _vm.DutiesList
                    .Where(x => x.AssignTo == assignTo && x.UserID == userID && dutyTypes.Contains(x.Type))
                    .OrderByDescending(c => c.Date)
                        .FirstOrDefault();
            }
            else if (assignTo == AssignToTypes.NeighborCongregation || assignTo == AssignToTypes.MyCongregation)
            {
                assignment = _vm.DutiesList
                    .Where(x => x.AssignTo == assignTo && x.NeighborCongregationID == neighborCongregationID && dutyTypes.Contains(x.Type))
                    .OrderByDescending(c => c.Date)
                        .FirstOrDefault();
            }

            return assignment?.Date;
        }

        /// <summary>
        /// Any type that is not in groups 1 to 3 falls through to the type 4 pair.
        /// </summary>
        private List<DutyTypes> GetSingleDutyTypes(DutyTypes dutyType)
        {
            if (dutyType == DutyTypes.CleaningType1U1 || dutyType == DutyTypes.CleaningType1U2)
                return [DutyTypes.CleaningType1U1, DutyTypes.CleaningType1U2];
            if (dutyType == DutyTypes.CleaningType2U1 || dutyType == DutyTypes.CleaningType2U2)
                return [DutyTypes.CleaningType2U1, DutyTypes.CleaningType2U2];
            if (dutyType == DutyTypes.CleaningType3U1 || dutyType == DutyTypes.CleaningType3U2)
                return [DutyTypes.CleaningType3U1, DutyTypes.CleaningType3U2];

            return [DutyTypes.CleaningType4U1, DutyTypes.CleaningType4U2];
        }

        /// <summary>
        /// True when the candidate already holds a cleaning duty of any type on that calendar day.
        /// It uses the same matching rules as GetLastAssignedDate, and other kinds give false.
        /// </summary>
        private bool IsAssignedOnDate(DateTime date, AssignToTypes assignTo, int userID, string neighborCongregationID)
        {
            if (assignTo == AssignToTypes.Person)
            {
                return _vm.DutiesList.Any(x => x.Date.Date == date.Date && x.AssignTo == AssignToTypes.Person && _vm.PersonsList.Any(y => y.MatchesPersonIDOrID(userID) && y.MatchesPersonIDOrID(x.UserID)) && HelperMethods.IsCleaningDuty(x.Type));
            }
            else if (assignTo == AssignToTypes.FieldServiceGroup || assignTo == AssignToTypes.OtherGroup)
            {
                return _vm.DutiesList.Any(x => x.Date.Date == date.Date && x.AssignTo == assignTo && x.UserID == userID && HelperMethods.IsCleaningDuty(x.Type));
            }
            else if (assignTo == AssignToTypes.NeighborCongregation || assignTo == AssignToTypes.MyCongregation)
            {
                return _vm.DutiesList.Any(x => x.Date.Date == date.Date && x.AssignTo == assignTo && x.NeighborCongregationID == neighborCongregationID && HelperMethods.IsCleaningDuty(x.Type));
            }

            return false;
        }

        /// <summary>
        /// Every ticked unit is filled with candidates of the same assignType kind.
        /// </summary>
        public void AutoAssignDuties(DateTime startingDate, int autoAssignPeriod, AssignToTypes assignType, bool ct1U1, bool ct1U2, bool ct2U1, bool ct2U2, bool ct3U1, bool ct3U2, bool ct4U1, bool ct4U2)
        {
            // The span closes when the method returns, after all clearing and saving.
            using var span = DiagnosticLogHelper.BeginOperation("CleaningScheduleAutoAssign", () => new { StartDate = startingDate });

            // Existing cleaning duties of each chosen task unit are removed from the starting date
            // onward, with no end date, before any new ones are made, so the picks below see only
            // what is kept from earlier dates.
            ClearCleaningForPeriod(startingDate, ct1U1, ct1U2, ct2U1, ct2U2, ct3U1, ct3U2, ct4U1, ct4U2);

            // The bound is inclusive: a period of 4 visits startingDate plus 0, 7, 14, 21 and 28
            // days, which is five dates. Units are filled in a fixed order from type 1 unit 1 to
            // type 4 unit 2, so earlier units get first pick of the least recently used
            // candidates.
            for (var date = startingDate; date <= startingDate.AddDays(7 * autoAssignPeriod); date = date.AddDays(7))
            {
                if (ct1U1) AutoAssignUser(date, DutyTypes.CleaningType1U1, assignType);
                if (ct1U2) AutoAssignUser(date, DutyTypes.CleaningType1U2, assignType);
                if (ct2U1) AutoAssignUser(date, DutyTypes.CleaningType2U1, assignType);
                if (ct2U2) AutoAssignUser(date, DutyTypes.CleaningType2U2, assignType);
                if (ct3U1) AutoAssignUser(date, DutyTypes.CleaningType3U1, assignType);
                if (ct3U2) AutoAssignUser(date, DutyTypes.CleaningType3U2, assignType);
                if (ct4U1) AutoAssignUser(date, DutyTypes.CleaningType4U1, assignType);
                if (ct4U2) AutoAssignUser(date, DutyTypes.CleaningType4U2, assignType);

                // Meeting mode fills a second date each week with the same units.
                if (SelectedAssignByIndex == 1) // meeting
                {
                    // A Monday start uses date + 5 days; any other start uses
                    // HelperMethods.GetNextWeekday toward Monday. Row dates are Saturdays, so a
                    // start taken from a row goes the GetNextWeekday way.
                    var dateMidweek = date.AddDays(5);
                    if (date.DayOfWeek != DayOfWeek.Monday)
                        dateMidweek = HelperMethods.GetNextWeekday(date, DayOfWeek.Monday);

                    if (ct1U1) AutoAssignUser(dateMidweek, DutyTypes.CleaningType1U1, assignType);
                    if (ct1U2) AutoAssignUser(dateMidweek, DutyTypes.CleaningType1U2, assignType);
                    if (ct2U1) AutoAssignUser(dateMidweek, DutyTypes.CleaningType2U1, assignType);
                    if (ct2U2) AutoAssignUser(dateMidweek, DutyTypes.CleaningType2U2, assignType);
                    if (ct3U1) AutoAssignUser(dateMidweek, DutyTypes.CleaningType3U1, assignType);
                    if (ct3U2) AutoAssignUser(dateMidweek, DutyTypes.CleaningType3U2, assignType);
                    if (ct4U1) AutoAssignUser(dateMidweek, DutyTypes.CleaningType4U1, assignType);
                    if (ct4U2) AutoAssignUser(dateMidweek, DutyTypes.CleaningType4U2, assignType);
                }
            }
        }

        /// <summary>
        /// Compares dates by calendar day and clears every matching duty on or after startingDate.
        /// </summary>
        private void ClearCleaningForPeriod(DateTime startingDate, bool ct1U1, bool ct1U2, bool ct2U1, bool ct2U2, bool ct3U1, bool ct3U2, bool ct4U1, bool ct4U2)
        {
            // Only the units whose flag is set are cleared, so an unticked unit keeps its duties.
            if (ct1U1 || ct1U2)
            {
                // The matches are copied with ToList before deleting, so the loop does not
                // enumerate a list that the deletes may change.
                foreach (var existing in _vm.DutiesList.Where(x => x.Date.Date >= startingDate.Date && ((ct1U1 && x.Type == DutyTypes.CleaningType1U1) || (ct1U2 && x.Type == DutyTypes.CleaningType1U2))).ToList())
                    _vm.DeleteDutyById(existing.ID);
            }

            if (ct2U1 || ct2U2)
            {
                foreach (var existing in _vm.DutiesList.Where(x => x.Date.Date >= startingDate.Date && ((ct2U1 && x.Type == DutyTypes.CleaningType2U1) || (ct2U2 && x.Type == DutyTypes.CleaningType2U2))).ToList())
                    _vm.DeleteDutyById(existing.ID);
            }

            if (ct3U1 || ct3U2)
            {
                foreach (var existing in _vm.DutiesList.Where(x => x.Date.Date >= startingDate.Date && ((ct3U1 && x.Type == DutyTypes.CleaningType3U1) || (ct3U2 && x.Type == DutyTypes.CleaningType3U2))).ToList())
                    _vm.DeleteDutyById(existing.ID);
            }

            if (ct4U1 || ct4U2)
            {
                foreach (var existing in _vm.DutiesList.Where(x => x.Date.Date >= startingDate.Date && ((ct4U1 && x.Type == DutyTypes.CleaningType4U1) || (ct4U2 && x.Type == DutyTypes.CleaningType4U2))).ToList())
                    _vm.DeleteDutyById(existing.ID);
            }
        }

        /// <summary>
        /// Restores the dialog from a saved duty. Setting SelectedAssignToType rebuilds the list
        /// only when the kind changes, so the explicit SetSelectUserList makes the list current for
        /// this row and duty type before matching.
        /// </summary>
        private void LoadExistingCleaning(Duty duty)
        {
            if (duty is null) return;

            SelectedAssignToType = duty.AssignTo;

            SetSelectUserList();

            if (duty.AssignTo == AssignToTypes.Person)
            {
                // A person duty may hold either the current or the legacy ID, so both are checked.
                // No match leaves SelectedUser null, e.g. when the person is no longer enabled for
                // this cleaning type.
                SelectedUser = SelectUserList.FirstOrDefault(users =>
                    users.PersonID == duty.UserID || users.LegacyPersonID == duty.UserID);
            }
            else if (duty.AssignTo == AssignToTypes.FieldServiceGroup || duty.AssignTo == AssignToTypes.OtherGroup)
            {
                SelectedUser = SelectUserList.FirstOrDefault(users =>
                    users.GroupID == duty.UserID);
            }
            else if (duty.AssignTo == AssignToTypes.NeighborCongregation || duty.AssignTo == AssignToTypes.MyCongregation)
            {
                SelectedUser = SelectUserList.FirstOrDefault(users =>
                    users.NeighborCongregationID == duty.NeighborCongregationID);
            }
            else if (duty.AssignTo == AssignToTypes.FreeText)
            {
                // Free text has no list entry, so the stored name goes to CustomUserName.
                CustomUserName = duty.UserName ?? string.Empty;
            }
        }

        /// <summary>
        /// Builds a duty for the selected row from the field that suits the kind. Any kind other
        /// than FreeText with no candidate picked returns without saving.
        /// </summary>
        private void AddCleaningDuty(DutyTypes type)
        {
            int userID = 0;
            string neighborCongregationID = string.Empty;
            string userName = string.Empty;

            if (SelectedAssignToType == AssignToTypes.Person && SelectedUser != null)
            {
                userID = SelectedUser.PersonID;
            }
            else if (SelectedAssignToType == AssignToTypes.FieldServiceGroup || SelectedAssignToType == AssignToTypes.OtherGroup)
            {
                if (SelectedUser != null)
                    userID = SelectedUser.GroupID;
            }
            else if (SelectedAssignToType == AssignToTypes.NeighborCongregation && SelectedUser != null)
            {
                neighborCongregationID = SelectedUser.NeighborCongregationID;
            }
            else if (SelectedAssignToType == AssignToTypes.MyCongregation && SelectedUser != null)
            {
                // The own congregation is stored by the program's congregation ID rather than by
                // the picked entry's field.
                neighborCongregationID = _vm.Congregation.ID;
            }
            else if (SelectedAssignToType == AssignToTypes.FreeText)
            {
                userName = CustomUserName ?? string.Empty;
            }
            else
            {
                return;
            }

            // Nothing is saved when every identifying field is empty, e.g. a blank free-text name
            // or group ID 0.
            if (userID == 0 && string.IsNullOrWhiteSpace(neighborCongregationID) && string.IsNullOrWhiteSpace(userName))
                return;

            // Depends on a selected row; it is reached only from ShowDialog, which the select
            // commands run only when a row is selected.
            var duty = new Duty()
            {
                ID = _vm.GenerateUniqueDutyId(),
                Date = SelectedDisplayCleaningSchedule!.Date,
                Type = type,
                UserID = userID,
                NeighborCongregationID = neighborCongregationID,
                UserName = userName,
                AssignTo = SelectedAssignToType
            };

            _vm.SaveDuty(duty, false);
        }

        /// <summary>
        /// Compares the saved duty with the dialog state, and a different kind always counts as a
        /// change. With no saved duty, any pick or typed name counts. For a person, the duty is
        /// unchanged when its ID equals the picked person's ID or legacy ID.
        /// </summary>
        private bool HasSelectionChanged(Duty? duty)
        {
            if (duty is null)
                return SelectedUser is not null || !string.IsNullOrWhiteSpace(CustomUserName);

            if (duty.AssignTo != SelectedAssignToType)
                return true;

            if (SelectedAssignToType == AssignToTypes.Person)
                return duty.UserID != SelectedUser?.PersonID && duty.UserID != SelectedUser?.LegacyPersonID;

            if (SelectedAssignToType == AssignToTypes.FieldServiceGroup || SelectedAssignToType == AssignToTypes.OtherGroup)
                return duty.UserID != SelectedUser?.GroupID;

            if (SelectedAssignToType == AssignToTypes.NeighborCongregation)
                return duty.NeighborCongregationID != SelectedUser?.NeighborCongregationID;

            // For the own congregation, clearing the pick counts as a change, as does a stored ID
            // that differs from the program's congregation.
            if (SelectedAssignToType == AssignToTypes.MyCongregation)
                return SelectedUser is null || duty.NeighborCongregationID != _vm.Congregation.ID;

            if (SelectedAssignToType == AssignToTypes.FreeText)
                return (duty.UserName ?? string.Empty) != (CustomUserName ?? string.Empty);

            return true;
        }

        /// <summary>
        /// Resets the title, search and picks, and loads the saved duty for this row date and duty
        /// type when one exists. Otherwise it starts at Person with a fresh list. It then shows the
        /// dialog bound to this instance.
        /// </summary>
        private void ShowDialog()
        {
            SelectUserViewTitle = SelectedTypeName;
            SelectUserSearchText = string.Empty;
            SelectedUser = null;
            CustomUserName = string.Empty;

            // Takes the first duty of this type on that day, whether or not IsValidDuty accepts
            // it.
            var existingDuty = _vm.DutiesList.FirstOrDefault(x => x.Date.Date == SelectedDisplayCleaningSchedule!.Date.Date && x.Type == SelectedDutyType);
            if (existingDuty is not null)
            {
                LoadExistingCleaning(existingDuty);
            }
            else
            {
                SelectedAssignToType = AssignToTypes.Person;
                SetSelectUserList();
            }

            var frm = new SortableGridDialog
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };

            // Only a confirmed dialog with a real change writes anything. The old duty is deleted
            // before the new one is added, so if AddCleaningDuty saves nothing, e.g. the pick was
            // cleared, the assignment is simply removed.
            if (frm.ShowDialog() == true && HasSelectionChanged(existingDuty))
            {
                if (existingDuty != null)
                    _vm.DeleteDutyById(existingDuty.ID);

                AddCleaningDuty(SelectedDutyType);
                SetCleaningSchedule();
            }

            // Picks are cleared after closing so the next opening starts empty.
            SelectedUser = null;
            CustomUserName = string.Empty;
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each read returns a new RelayCommand. The eight select commands differ only in duty type
        /// and label, and units 1 and 2 share their type's label from CongregationSchedule.
        /// </summary>
        public System.Windows.Input.ICommand SelectCleaningType1U1
        {
            get { return new RelayCommand(CmdSelectCleaningType1U1, CanCmdSelectCleaningType1U1); }
        }

        /// <summary>
        /// A selected row is needed because ShowDialog reads its date.
        /// </summary>
        private bool CanCmdSelectCleaningType1U1()
        {
            return SelectedDisplayCleaningSchedule is not null;
        }

        private void CmdSelectCleaningType1U1()
        {
            SelectedDutyType = DutyTypes.CleaningType1U1;
            SelectedTypeName = _vm.CongregationSchedule.CleaningType1;
            ShowDialog();
        }

        public System.Windows.Input.ICommand SelectCleaningType1U2
        {
            get { return new RelayCommand(CmdSelectCleaningType1U2, CanCmdSelectCleaningType1U2); }
        }

        private bool CanCmdSelectCleaningType1U2()
        {
            return SelectedDisplayCleaningSchedule is not null;
        }

        private void CmdSelectCleaningType1U2()
        {
            SelectedDutyType = DutyTypes.CleaningType1U2;
            SelectedTypeName = _vm.CongregationSchedule.CleaningType1;
            ShowDialog();
        }

        public System.Windows.Input.ICommand SelectCleaningType2U1
        {
            get { return new RelayCommand(CmdSelectCleaningType2U1, CanCmdSelectCleaningType2U1); }
        }

        private bool CanCmdSelectCleaningType2U1()
        {
            return SelectedDisplayCleaningSchedule is not null;
        }

        private void CmdSelectCleaningType2U1()
        {
            SelectedDutyType = DutyTypes.CleaningType2U1;
            SelectedTypeName = _vm.CongregationSchedule.CleaningType2;
            ShowDialog();
        }

        public System.Windows.Input.ICommand SelectCleaningType2U2
        {
            get { return new RelayCommand(CmdSelectCleaningType2U2, CanCmdSelectCleaningType2U2); }
        }

        private bool CanCmdSelectCleaningType2U2()
        {
            return SelectedDisplayCleaningSchedule is not null;
        }

        private void CmdSelectCleaningType2U2()
        {
            SelectedDutyType = DutyTypes.CleaningType2U2;
            SelectedTypeName = _vm.CongregationSchedule.CleaningType2;
            ShowDialog();
        }

        public System.Windows.Input.ICommand SelectCleaningType3U1
        {
            get { return new RelayCommand(CmdSelectCleaningType3U1, CanCmdSelectCleaningType3U1); }
        }

        private bool CanCmdSelectCleaningType3U1()
        {
            return SelectedDisplayCleaningSchedule is not null;
        }

        private void CmdSelectCleaningType3U1()
        {
            SelectedDutyType = DutyTypes.CleaningType3U1;
            SelectedTypeName = _vm.CongregationSchedule.CleaningType3;
            ShowDialog();
        }

        public System.Windows.Input.ICommand SelectCleaningType3U2
        {
            get { return new RelayCommand(CmdSelectCleaningType3U2, CanCmdSelectCleaningType3U2); }
        }

        private bool CanCmdSelectCleaningType3U2()
        {
            return SelectedDisplayCleaningSchedule is not null;
        }

        private void CmdSelectCleaningType3U2()
        {
            SelectedDutyType = DutyTypes.CleaningType3U2;
            SelectedTypeName = _vm.CongregationSchedule.CleaningType3;
            ShowDialog();
        }

        public System.Windows.Input.ICommand SelectCleaningType4U1
        {
            get { return new RelayCommand(CmdSelectCleaningType4U1, CanCmdSelectCleaningType4U1); }
        }

        private bool CanCmdSelectCleaningType4U1()
        {
            return SelectedDisplayCleaningSchedule is not null;
        }

        private void CmdSelectCleaningType4U1()
        {
            SelectedDutyType = DutyTypes.CleaningType4U1;
            SelectedTypeName = _vm.CongregationSchedule.CleaningType4;
            ShowDialog();
        }

        public System.Windows.Input.ICommand SelectCleaningType4U2
        {
            get { return new RelayCommand(CmdSelectCleaningType4U2, CanCmdSelectCleaningType4U2); }
        }

        private bool CanCmdSelectCleaningType4U2()
        {
            return SelectedDisplayCleaningSchedule is not null;
        }

        private void CmdSelectCleaningType4U2()
        {
            SelectedDutyType = DutyTypes.CleaningType4U2;
            SelectedTypeName = _vm.CongregationSchedule.CleaningType4;
            ShowDialog();
        }

        /// <summary>
        /// Enabled under the same test as IsUserSelected.
        /// </summary>
        public System.Windows.Input.ICommand ClearSelectedUser
        {
            get { return new RelayCommand(CmdClearSelectedUser, CanCmdClearSelectedUser); }
        }

        private bool CanCmdClearSelectedUser()
        {
            return SelectedUser is not null || !string.IsNullOrWhiteSpace(CustomUserName);
        }

        private void CmdClearSelectedUser()
        {
            SelectedUser = null;
            CustomUserName = string.Empty;
        }

        /// <summary>
        /// A second name for the same clear command.
        /// </summary>
        public System.Windows.Input.ICommand ClearUser
        {
            get { return ClearSelectedUser; }
        }

        public System.Windows.Input.ICommand AutoAssign
        {
            get { return new RelayCommand(CmdAutoAssign, CanCmdAutoAssign); }
        }

        private bool CanCmdAutoAssign()
        {
            return SelectedDisplayCleaningSchedule is not null;
        }

        /// <summary>
        /// The dialog edits SelectedAutoAssignPeriod, the kind and the unit flags through bindings
        /// on this instance. On OK, filling starts at the selected row's date and the rows are
        /// rebuilt.
        /// </summary>
        private void CmdAutoAssign()
        {
            var autoAssignCleaning = new AutoAssignCleaning
            {
                Owner = Application.Current.MainWindow,
                DataContext = this,
            };

            if (autoAssignCleaning.ShowDialog() == true)
            {
                AutoAssignDuties(
                 SelectedDisplayCleaningSchedule!.Date,
                 SelectedAutoAssignPeriod,
                 SelectedAssignToType,
                 AutoAssignCleaningType1U1,
                 AutoAssignCleaningType1U2,
                 AutoAssignCleaningType2U1,
                 AutoAssignCleaningType2U2,
                 AutoAssignCleaningType3U1,
                 AutoAssignCleaningType3U2,
                 AutoAssignCleaningType4U1,
                 AutoAssignCleaningType4U2
                 );
                SetCleaningSchedule();
            }
        }

        public System.Windows.Input.ICommand ClearAll
        {
            get { return new RelayCommand(CmdClearAll, CanCmdClearAll); }
        }

        /// <summary>
        /// Besides a selected row, the command requires a program status other than Expired and
        /// edit access to the cleaning schedule.
        /// </summary>
        private bool CanCmdClearAll()
        {
            return SelectedDisplayCleaningSchedule is not null
                && _vm.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired
                && _vm.UserAccess.ScheduleCleaningAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// After a second confirmation, this deletes every cleaning duty of any type dated on the
        /// selected row's day; duties on other dates are kept.
        /// </summary>
        private void CmdClearAll()
        {
            var warning = new MessageDialog5(_vm.ProgramUI.WarningPermanentlyDeleteData, _vm.ProgramUI.AreYouAbsolutelySure)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };

            if (warning.ShowDialog() == true)
            {
                foreach (var duty in _vm.DutiesList.Where(x => x.Date.Date == SelectedDisplayCleaningSchedule!.Date.Date && HelperMethods.IsCleaningDuty(x.Type)).ToList())
                {
                    _vm.DeleteDutyById(duty.ID);
                }
                SetCleaningSchedule();
            }
        }

        public System.Windows.Input.ICommand OpenDescription
        {
            get { return new RelayCommand(CmdOpenDescription); }
        }

        /// <summary>
        /// Opens a modal read-only window that uses this instance as its data context.
        /// </summary>
        private void CmdOpenDescription()
        {
            var frm = new ReadOnlyWindow
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };

            frm.ShowDialog();
        }
        #endregion
    }
}
