/*
 * Backs a field service scheduling screen that shows either a Monday-first month calendar of 42
 * cells or a one-week grid of morning and afternoon slots, and edits the meetings held in the
 * shared NWSDataObject. Changing the selected month, week, date or time category reloads
 * FieldServiceMeetings through UpdateFieldServiceMeetingsList, which selects the first meeting;
 * selecting a meeting loads its time, groups, location, territories, notes and assignments into
 * the editor properties through UpdateSelectedFieldServiceMeetingData. Edits made through those
 * properties write straight onto the selected meeting object and then call UpdateDayText, which
 * rebuilds the calendar cells or raises change notices for the fourteen weekly slot strings.
 * Commands add, duplicate, copy, paste and delete meetings, load and save templates, copy a week
 * into a circuit overseer visit, and pick people through modal dialogs whose DataContext is this
 * object.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using MicroMvvm;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.OtherViews;
using NWS_Desktop.Views.ScheduleViews;

namespace NWS_Desktop.ViewModels.ScheduleViewModels
{
    class FieldServiceScheduleViewModel : ObservableObject
    {
        /// <summary>
        /// Every list of meetings, templates, locations, territories and people is read from and
        /// written to this object, and its Settings.ScheduleFieldServiceByMonth flag picks month or
        /// week mode for most members below.
        /// </summary>
        readonly NWSDataObject _nwsDataObject;

        /// <summary>
        /// Kept so SelectPublisherOKExecute can close the person picker that SelectConductorExecute
        /// or SelectCustomExecute opened modally.
        /// </summary>
        ScheduleSelectOnePersonView scheduleSelectOnePersonView;
        
        /// <summary>
        /// Set by the two picker commands before the dialog opens; CreatePersonDisplayList uses it
        /// to choose which people list to search, and SelectPublisherOKExecute uses it to choose
        /// whether ConductorID or CustomAssignmentPersonID receives the chosen person.
        /// </summary>
        AssignmentTypes selectedAssignmentType;

        /// <summary>
        /// Fills the calendar cells, builds the list of selectable Mondays, then picks the current
        /// week and month; the SelectedWeek and SelectedMonth setters already reload the meeting
        /// list and the grid text, so no separate load call follows.
        /// </summary>
        public FieldServiceScheduleViewModel(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;

            // Six rows of seven days; UpdateMonthDisplay fills at most 37 of them (an offset of up
            // to six plus 31 days) and leaves the rest blank. UpdateMonthDisplay, HideLastRow and
            // SelectDayExecute index these cells by position, so the count must stay 42.
            for (int i = 1; i <= 42; i++)
            {
                FieldServiceScheduleByMonthDays.Add(new DayViewModel());
            }

            // The week list runs from the Monday that GetNextWeekday returns for the first of last
            // month up to, but not including, the first of the month four months ahead. Example:
            // on 15 March the loop starts at the Monday returned for 1 February and stops before 1
            // July, so weekly navigation and template loading stay inside that span.
            System.DateTime firstMonth = System.DateTime.Now.Date.AddMonths(-1);
            System.DateTime endMonth = System.DateTime.Now.Date.AddMonths(4);
            for (System.DateTime week = HelperMethods.GetNextWeekday(new System.DateTime(firstMonth.Year, firstMonth.Month, 1), System.DayOfWeek.Monday); week < new System.DateTime(endMonth.Year, endMonth.Month, 1); week = week.AddDays(7))
            {
                WeeksList.Add(week);
            }

            // Picks the Monday whose seven-day span holds today; if none matches, FirstOrDefault
            // leaves DateTime.MinValue, which the weekly slot getters treat as no week.
            // SelectedWeek is set before SelectedMonth, so its setter runs UpdateDayText and
            // UpdateFieldServiceMeetingsList while SelectedMonth and SelectedDate still hold their
            // defaults.
            SelectedWeek = WeeksList.FirstOrDefault(x => System.DateTime.Now.Date >= x.Date && System.DateTime.Now.Date < x.Date.AddDays(7).Date);
            SelectedMonth = new System.DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, 1);

            // The field initializer creates the groups collection without a handler, so the
            // constructor attaches OnCollectionChanged here; later replacements through the
            // SelectedFieldServiceGroups setter move the handler themselves.
            SelectedFieldServiceGroups.CollectionChanged += OnCollectionChanged;
        }

        //Top Controls (Selected Month, Selected Week, Selected Date, Selected Time Category)
        public bool ScheduleFieldServiceByMonth
        {
            get { return _nwsDataObject.Settings.ScheduleFieldServiceByMonth; }
            set
            {
                // Writes the mode straight into the shared settings, then refreshes the header and
                // grid and runs SwapScheduleWeekToMonth to reset the selected date, meeting and
                // template for the new mode. UpdateDayText runs before the swap, so the grid is
                // first redrawn in the new mode with the selection left from the old one.
                if (_nwsDataObject.Settings.ScheduleFieldServiceByMonth != value)
                {
                    _nwsDataObject.Settings.ScheduleFieldServiceByMonth = value;

                    RaisePropertyChanged("ScheduleFieldServiceByMonth");
                    RaisePropertyChanged("DisplayDate");

                    UpdateDayText();

                    SwapScheduleWeekToMonth();
                }
            }
        }
        /// <summary>
        /// Pool of 42 cell view models created once in the constructor; UpdateMonthDisplay rewrites
        /// their Day and DayText in place rather than replacing the list, so this setter does not
        /// run during month changes.
        /// </summary>
        List<DayViewModel> _fieldServiceScheduleByMonthDays = new List<DayViewModel>();
        public List<DayViewModel> FieldServiceScheduleByMonthDays
        {
            get { return _fieldServiceScheduleByMonthDays; }
            set
            {
                if (_fieldServiceScheduleByMonthDays != value)
                {
                    _fieldServiceScheduleByMonthDays = value;
                    RaisePropertyChanged("FieldServiceScheduleByMonthDays");
                }
            }
        }
        /// <summary>
        /// Cell 35 is the first cell of the sixth row; when UpdateMonthDisplay left it without a
        /// day number, the month fits in five rows. Example: a 31-day month starting on a Wednesday
        /// fills cells 2 to 32, so cell 35 is empty and this returns true.
        /// </summary>
        public bool HideLastRow
        {
            get { return !FieldServiceScheduleByMonthDays[35].Day.HasValue; }
        }
        /// <summary>
        /// Mondays built once in the constructor; CanPreviousPeriodExecute and CanNextPeriodExecute
        /// compare SelectedWeek with its first and last entries, and weekly template loading stops
        /// after its last entry.
        /// </summary>
        List<System.DateTime> _weeksList = new List<System.DateTime>();
        public List<System.DateTime> WeeksList
        {
            get { return _weeksList; }
            set
            {
                if (_weeksList != value)
                {
                    _weeksList = value;
                    RaisePropertyChanged("WeeksList");
                }
            }
        }
        System.DateTime _selectedMonth;
        /// <summary>
        /// Where this class sets it, it is always the first day of a month. Its setter rebuilds the
        /// calendar cells and reloads the meeting list for the unchanged SelectedDate; the period
        /// commands then move SelectedDate, whose setter reloads again.
        /// </summary>
        public System.DateTime SelectedMonth
        {
            get { return _selectedMonth; }
            set
            {
                if (_selectedMonth != value)
                {
                    _selectedMonth = value;
                    RaisePropertyChanged("SelectedMonth");
                    UpdateMonthDisplay();
                    UpdateFieldServiceMeetingsList();
                    RaisePropertyChanged("DisplayDate");
                }
            }
        }
        System.DateTime _selectedWeek;
        /// <summary>
        /// Holds the Monday that starts the shown week; the weekly slot getters add 0 to 6 days to
        /// it. Changing it also changes ShowCopyToCOSchedule, because that check looks for an event
        /// starting the day after this Monday.
        /// </summary>
        public System.DateTime SelectedWeek
        {
            get { return _selectedWeek; }
            set
            {
                if (_selectedWeek != value)
                {
                    _selectedWeek = value;
                    RaisePropertyChanged("SelectedWeek");
                    RaisePropertyChanged("DisplayDate");
                    RaisePropertyChanged("ShowCopyToCOSchedule");
                    UpdateDayText();
                    UpdateFieldServiceMeetingsList();
                }
            }
        }
        System.DateTime _selectedDate;
        /// <summary>
        /// The day whose meetings appear in FieldServiceMeetings; DateTime.MinValue means no day is
        /// chosen, which disables adding and pasting meetings. Meetings are matched to it by date
        /// part only.
        /// </summary>
        public System.DateTime SelectedDate
        {
            get { return _selectedDate; }
            set
            {
                if (_selectedDate != value)
                {
                    _selectedDate = value;
                    RaisePropertyChanged("SelectedDate");
                    RaisePropertyChanged("DisplaySelectedDate");
                    UpdateFieldServiceMeetingsList();
                }
            }
        }
        /// <summary>
        /// Header text: month name and year in month mode, or the Monday-to-Sunday range built by
        /// GetDateRangeString in week mode, both formatted with the program language culture.
        /// </summary>
        public string DisplayDate
        {
            get
            {
                if (_nwsDataObject.Settings.ScheduleFieldServiceByMonth)
                {
                    return SelectedMonth.ToString("MMMM yyyy", _nwsDataObject.ProgramLanguageCultureInfo);
                }
                else
                {
                    return HelperMethods.GetDateRangeString(SelectedWeek, SelectedWeek.Date.AddDays(6), _nwsDataObject.Settings.DateRangeFormat, _nwsDataObject.ProgramLanguageCultureInfo);
                }
            }
        }
        /// <summary>
        /// With no day chosen the translated no-date text is shown. In week mode the text also
        /// names the half of the day by using the TimeCategories value as an index into the
        /// program's translated list; ElementAtOrDefault gives null rather than throwing if the
        /// list is shorter, and null concatenates as empty text.
        /// </summary>
        public string DisplaySelectedDate
        {
            get
            {
                if (SelectedDate != System.DateTime.MinValue)
                {
                    if (_nwsDataObject.Settings.ScheduleFieldServiceByMonth)
                    {
                        return _nwsDataObject.ProgramLanguageCultureInfo.DateTimeFormat.GetDayName(SelectedDate.DayOfWeek) + ", " + SelectedDate.ToString(_nwsDataObject.Settings.DateRangeFormat, _nwsDataObject.ProgramLanguageCultureInfo);
                    }
                    else
                    {
                        return _nwsDataObject.ProgramLanguageCultureInfo.DateTimeFormat.GetDayName(SelectedDate.DayOfWeek) + " " + _nwsDataObject.ProgramUI.TimeCategories.ElementAtOrDefault((int)SelectedTimeCategory) + ", " + SelectedDate.ToString(_nwsDataObject.Settings.DateRangeFormat, _nwsDataObject.ProgramLanguageCultureInfo);
                    }
                }
                else
                {
                    return _nwsDataObject.ProgramUI.NoDateSelected;
                }
            }
        }
        TimeCategories _selectedTimeCategory;
        /// <summary>
        /// Chooses the morning or afternoon half of SelectedDate in week mode; the filters split
        /// the halves at noon, so 11:59 is AM and 12:00 is PM. Month mode ignores it when filtering
        /// meetings.
        /// </summary>
        public TimeCategories SelectedTimeCategory
        {
            get { return _selectedTimeCategory; }
            set
            {
                if (_selectedTimeCategory != value)
                {
                    _selectedTimeCategory = value;
                    RaisePropertyChanged("SelectedTimeCategory");
                    RaisePropertyChanged("DisplaySelectedDate");
                    UpdateFieldServiceMeetingsList();
                }
            }
        }
        /// <summary>
        /// True only in week mode when some circuit overseer visit event starts on the Tuesday of
        /// SelectedWeek; CopyToCOScheduleExecute uses the same match but also requires the event to
        /// have an end date.
        /// </summary>
        public bool ShowCopyToCOSchedule
        {
            get { return _nwsDataObject.CongregationEventsList.Any(x => x.Type == CongregationEventTypes.CircuitOverseerVisit && x.StartDate.HasValue && x.StartDate.Value.Date == SelectedWeek.AddDays(1).Date) && !_nwsDataObject.Settings.ScheduleFieldServiceByMonth; }
        }

        //Copy/Paste Controls
        string _searchPersonNameText;
        /// <summary>
        /// Filters the person picker as the user types; each change rebuilds PersonDisplayList
        /// through CreatePersonDisplayList, which reads the selected meeting's date, so a meeting
        /// has to be selected whenever this changes.
        /// </summary>
        public string SearchPersonNameText
        {
            get { return _searchPersonNameText; }
            set
            {
                if (_searchPersonNameText != value)
                {
                    _searchPersonNameText = value;
                    RaisePropertyChanged("SearchPersonNameText");
                    CreatePersonDisplayList();
                }
            }
        }

        //Load Templates
        public List<int> LoadTemplatePeriodsList
        {
            // Choices for how many periods a template is loaded into: one to eight weeks in week
            // mode but a single month in month mode, which is why SwapScheduleWeekToMonth resets
            // LoadTemplatePeriods to 1.
            get
            {
                if (!ScheduleFieldServiceByMonth)
                {
                    return Enumerable.Range(1, 8).ToList();
                }
                else
                {
                    return Enumerable.Range(1, 1).ToList();
                }            
            }
        }
        /// <summary>
        /// Translated unit label for the period count, weeks or months depending on the mode.
        /// </summary>
        public string PeriodType
        {
            get
            {
                if (!ScheduleFieldServiceByMonth)
                {
                    return _nwsDataObject.ProgramUI.Weeks;
                }
                else
                {
                    return _nwsDataObject.ProgramUI.Months;
                } 
            }
        }
        /// <summary>
        /// Only templates saved in the current mode are offered, since weekly templates are placed
        /// by weekday offset and monthly ones by day of month. The list is rebuilt on every read,
        /// so callers raise a change notice for it after saving, deleting or switching mode.
        /// </summary>
        public List<FieldServiceTemplate> FieldServiceTemplates
        {
            get
            {
                return _nwsDataObject.FieldServiceTemplatesList.Where(x => x.IsMonthly == ScheduleFieldServiceByMonth).OrderBy(x => x.Name).ToList();
            }
        }
        /// <summary>
        /// Number of periods that OpenLoadTemplateExecute clears and fills, counted from
        /// SelectedMonth or SelectedWeek.
        /// </summary>
        int _loadTemplatePeriods = 1;
        public int LoadTemplatePeriods
        {
            get { return _loadTemplatePeriods; }
            set
            {
                if (_loadTemplatePeriods != value)
                {
                    _loadTemplatePeriods = value;
                    RaisePropertyChanged("LoadTemplatePeriods");
                }
            }
        }
        /// <summary>
        /// Template that OpenLoadTemplate applies and DeleteTemplate removes; both commands are
        /// disabled while it is null.
        /// </summary>
        FieldServiceTemplate _selectedTemplate;
        public FieldServiceTemplate SelectedTemplate
        {
            get { return _selectedTemplate; }
            set
            {
                if (_selectedTemplate != value)
                {
                    _selectedTemplate = value;
                    RaisePropertyChanged("SelectedTemplate");
                }
            }
        }
        /// <summary>
        /// Name for SaveAsTemplate; a blank or whitespace name disables that command, and a name
        /// matching an existing template of the same mode replaces that template.
        /// </summary>
        string _newTemplateName = "";
        public string NewTemplateName
        {
            get { return _newTemplateName; }
            set
            {
                if (_newTemplateName != value)
                {
                    _newTemplateName = value;
                    RaisePropertyChanged("NewTemplateName");
                }
            }
        }

        //Schedule for Selected Date and Time Category
        ObservableCollection<FieldServiceMeeting> _fieldServiceMeetings;
        /// <summary>
        /// Meetings for SelectedDate (and, in week mode, for the selected half of the day) ordered
        /// by time; UpdateFieldServiceMeetingsList replaces it with a new collection on every
        /// selection change.
        /// </summary>
        public ObservableCollection<FieldServiceMeeting> FieldServiceMeetings
        {
            get { return _fieldServiceMeetings; }
            set
            {
                if (_fieldServiceMeetings != value)
                {
                    _fieldServiceMeetings = value;
                    RaisePropertyChanged("FieldServiceMeetings");
                }
            }
        }
        List<FieldServiceMeeting> _copiedFieldServiceMeetings = new List<FieldServiceMeeting>();
        /// <summary>
        /// Clipboard for copy and paste: CopyAllFieldServiceMeetingsExecute fills it from the
        /// current slot and PasteFieldServiceMeetingsExecute empties it after one paste.
        /// </summary>
        public List<FieldServiceMeeting> CopiedFieldServiceMeetings
        {
            get { return _copiedFieldServiceMeetings; }
            set
            {
                if (_copiedFieldServiceMeetings != value)
                {
                    _copiedFieldServiceMeetings = value;
                    RaisePropertyChanged("CopiedFieldServiceMeetings");
                }
            }
        }
        FieldServiceMeeting _selectedFieldServiceMeeting;
        /// <summary>
        /// A non-null meeting loads its details into the editor properties; selecting null raises
        /// notices only for this property and IsFieldServiceMeetingSelected, so the editor
        /// properties get no change notice.
        /// </summary>
        public FieldServiceMeeting SelectedFieldServiceMeeting
        {
            get { return _selectedFieldServiceMeeting; }
            set
            {
                if (_selectedFieldServiceMeeting != value)
                {
                    _selectedFieldServiceMeeting = value;
                    RaisePropertyChanged("SelectedFieldServiceMeeting");
                    RaisePropertyChanged("IsFieldServiceMeetingSelected");
                    if (value != null)
                    {
                        UpdateSelectedFieldServiceMeetingData();
                    }
                }
            }
        }
        public bool IsFieldServiceMeetingSelected
        {
            get
            {
                if (SelectedFieldServiceMeeting != null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        //Selected Field Service Meeting Data (and its dependent Objects/Business Logic)
        Assignment _conductorAssignment;
        /// <summary>
        /// Assignment record of type FieldServiceConductor linked to the selected meeting, set by
        /// SetFieldServiceMeetingAssignments; the conductor name shown below follows from its
        /// UserID.
        /// </summary>
        public Assignment ConductorAssignment
        {
            get { return _conductorAssignment; }
            set
            {
                if (_conductorAssignment != value)
                {
                    _conductorAssignment = value;
                    RaisePropertyChanged("ConductorAssignment");
                    RaisePropertyChanged("SelectedFieldServiceMeetingConductorName");
                }
            }
        }
        /// <summary>
        /// Empty when the meeting has no conductor assignment record, even if the meeting's own
        /// ConductorID is set.
        /// </summary>
        public string SelectedFieldServiceMeetingConductorName
        {
            get
            {
                if (ConductorAssignment != null)
                {
                    return _nwsDataObject.GetPersonName(ConductorAssignment.UserID, NameFormats.DisplayName);
                }
                else
                {
                    return "";
                }
            }
        }
        Assignment _customAssignment;
        public Assignment CustomAssignment
        {
            get { return _customAssignment; }
            set
            {
                if (_customAssignment != value)
                {
                    _customAssignment = value;
                    RaisePropertyChanged("CustomAssignment");
                    RaisePropertyChanged("SelectedFieldServiceMeetingCustomName");
                }
            }
        }
        public string SelectedFieldServiceMeetingCustomName
        {
            get
            {
                if (CustomAssignment != null)
                {
                    return _nwsDataObject.GetPersonName(CustomAssignment.UserID, NameFormats.DisplayName);
                }
                else
                {
                    return "";
                }
            }
        }
        /// <summary>
        /// Reads assignment records tied to the selected meeting's ID, not the meeting's
        /// ConductorID and CustomAssignmentPersonID fields. Both are cleared first so a meeting
        /// without records shows no names; if several records of one type match, the last one in
        /// AssignmentsList wins.
        /// </summary>
        void SetFieldServiceMeetingAssignments()
        {
            ConductorAssignment = null;
            CustomAssignment = null;
            if (SelectedFieldServiceMeeting != null)
            {
                foreach (var assignment in _nwsDataObject.AssignmentsList.Where(x => x.FieldServiceMeetingID == SelectedFieldServiceMeeting.ID))
                {
                    if (assignment.Type == AssignmentTypes.FieldServiceConductor)
                    {
                        ConductorAssignment = assignment;
                    }
                    else if (assignment.Type == AssignmentTypes.CustomFieldService)
                    {
                        CustomAssignment = assignment;
                    }
                }
            }
        }
        System.DateTime _selectedFieldServiceMeetingTime;
        /// <summary>
        /// Rewrites only the hour and minute of the selected meeting, and only when they differ, so
        /// loading a meeting's own time through UpdateSelectedFieldServiceMeetingData leaves the
        /// meeting untouched. Example: a meeting at 9:30 set to 10:15 becomes 10:15 on the same
        /// date; the grid text is refreshed either way.
        /// </summary>
        public System.DateTime SelectedFieldServiceMeetingTime
        {
            get { return _selectedFieldServiceMeetingTime; }
            set
            {
                if (_selectedFieldServiceMeetingTime != value)
                {
                    _selectedFieldServiceMeetingTime = value;
                    RaisePropertyChanged("SelectedFieldServiceMeetingTime");
                    if (SelectedFieldServiceMeeting != null)
                    {
                        if (SelectedFieldServiceMeeting.DateAndTime.Hour != value.Hour ||
                            SelectedFieldServiceMeeting.DateAndTime.Minute != value.Minute)
                        {
                            SelectedFieldServiceMeeting.DateAndTime = HelperMethods.ChangeTime(SelectedFieldServiceMeeting.DateAndTime, value.Hour, value.Minute, 0, 0);
                        }
                    }
                    UpdateDayText();
                }
            }
        }
        
        /// <summary>
        /// Groups checked for the selected meeting. Edits to the collection are copied back as IDs
        /// by OnCollectionChanged, but replacing the whole collection raises no CollectionChanged,
        /// so a swap never rewrites a meeting's groups.
        /// </summary>
        ObservableCollection<FieldServiceGroup> _selectedFieldServiceGroups = new ObservableCollection<FieldServiceGroup>();
        public ObservableCollection<FieldServiceGroup> SelectedFieldServiceGroups
        {
            get { return _selectedFieldServiceGroups; }
            set
            {
                if (_selectedFieldServiceGroups != value)
                {
                    // The handler moves from the old collection to the new one so edits to a
                    // discarded collection no longer reach the meeting; null becomes an empty
                    // collection so there is always one to attach to.
                    if (_selectedFieldServiceGroups != null)
                    {
                        _selectedFieldServiceGroups.CollectionChanged -= OnCollectionChanged;
                    }
                    _selectedFieldServiceGroups = value ?? new ObservableCollection<FieldServiceGroup>();
                    _selectedFieldServiceGroups.CollectionChanged += OnCollectionChanged;
                    RaisePropertyChanged("SelectedFieldServiceGroups");
                }
            }
        }

        /// <summary>
        /// Runs on every add, remove or reset of the checked groups and replaces the meeting's
        /// group ID list with a new collection in the order of SelectedFieldServiceGroups, then
        /// redraws the grid so the group names show in the slot text.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (SelectedFieldServiceMeeting != null)
            {
                SelectedFieldServiceMeeting.FieldServiceGroupIDs = new ObservableCollection<int>(SelectedFieldServiceGroups.Select(x => x.ID));
            }
            UpdateDayText();
        }

        /// <summary>
        /// Looked up by ID on each read, so a LocationID of 0 or of a deleted location reads as
        /// null. The setter ignores null and an unchanged ID; ClearLocation is what sets the ID
        /// back to 0.
        /// </summary>
        public FieldServiceLocation SelectedFieldServiceMeetingLocation
        {
            get
            {
                if (SelectedFieldServiceMeeting != null)
                {
                    return _nwsDataObject.FieldServiceLocationsList.FirstOrDefault(x => x.ID == SelectedFieldServiceMeeting.LocationID);
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (SelectedFieldServiceMeeting != null && value != null)
                {
                    if (SelectedFieldServiceMeeting.LocationID != value.ID)
                    {
                        SelectedFieldServiceMeeting.LocationID = value.ID;
                        RaisePropertyChanged("SelectedFieldServiceMeetingLocation");
                        UpdateDayText();
                    }
                }
            }
        }

        //Schedule Select Person View (that opens when selecting the Conductor or Custom assignment
        List<SelectUserAssignment> _personDisplayList = new List<SelectUserAssignment>();
        /// <summary>
        /// Dialog title set just before the picker is created; it raises no change notice, so it
        /// only takes effect because the view is built after it is set.
        /// </summary>
        public string ScheduleSelectPersonTitle { get; set; }
        /// <summary>
        /// Rows shown in the person picker; CreatePersonDisplayList clears this list in place,
        /// refills it, then replaces it with a sorted copy so bindings pick up the result through
        /// the change notice.
        /// </summary>
        public List<SelectUserAssignment> PersonDisplayList
        {
            get { return _personDisplayList; }
            set
            {
                if (_personDisplayList != value)
                {
                    _personDisplayList = value;
                    RaisePropertyChanged("PersonDisplayList");
                }
            }
        }
        SelectUserAssignment _selectedPersonDisplay;
        /// <summary>
        /// Person highlighted in the picker; SelectPublisherOKExecute stores its PersonID, or 0
        /// when it is null, so ClearSelectedPersonDisplay followed by OK removes the person from
        /// the meeting.
        /// </summary>
        public SelectUserAssignment SelectedPersonDisplay
        {
            get { return _selectedPersonDisplay; }
            set
            {
                if (_selectedPersonDisplay != value)
                {
                    _selectedPersonDisplay = value;
                    RaisePropertyChanged("SelectedPersonDisplay");
                }
            }
        }

        //Territory.
        public Territory SelectedFieldServiceMeetingTerritory
        {
            // Matches TerritoryID1 against the territory list, so an ID of 0 or an unknown ID
            // reads as null; the second and third territory properties repeat this for
            // TerritoryID2 and TerritoryID3.
            get
            {
                if (SelectedFieldServiceMeeting != null)
                {
                    return _nwsDataObject.TerritoriesList.FirstOrDefault(x => x.ID == SelectedFieldServiceMeeting.TerritoryID1);
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // Writes the new territory's ID only when a meeting is selected and the ID
                // changes, then redraws the grid so the territory code appears in the slot text.
                if (SelectedFieldServiceMeeting != null && SelectedFieldServiceMeeting.TerritoryID1 != value.ID)
                {
                    SelectedFieldServiceMeeting.TerritoryID1 = value.ID;
                    RaisePropertyChanged("SelectedFieldServiceMeetingTerritory");
                    UpdateDayText();
                }
            }
        }
        public Territory SelectedFieldServiceMeetingTerritory2
        {
            get
            {
                if (SelectedFieldServiceMeeting != null)
                {
                    return _nwsDataObject.TerritoriesList.FirstOrDefault(x => x.ID == SelectedFieldServiceMeeting.TerritoryID2);
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (SelectedFieldServiceMeeting != null && SelectedFieldServiceMeeting.TerritoryID2 != value.ID)
                {
                    SelectedFieldServiceMeeting.TerritoryID2 = value.ID;
                    RaisePropertyChanged("SelectedFieldServiceMeetingTerritory2");
                    UpdateDayText();
                }
            }
        }
        public Territory SelectedFieldServiceMeetingTerritory3
        {
            get
            {
                if (SelectedFieldServiceMeeting != null)
                {
                    return _nwsDataObject.TerritoriesList.FirstOrDefault(x => x.ID == SelectedFieldServiceMeeting.TerritoryID3);
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (SelectedFieldServiceMeeting != null && SelectedFieldServiceMeeting.TerritoryID3 != value.ID)
                {
                    SelectedFieldServiceMeeting.TerritoryID3 = value.ID;
                    RaisePropertyChanged("SelectedFieldServiceMeetingTerritory3");
                    UpdateDayText();
                }
            }
        }

        //Notes for Field Service Meeting
        public string SelectedFieldServiceMeetingNotes
        {
            // Notes are read and written directly on the selected meeting; with no meeting the
            // text is empty and edits are dropped.
            get
            {
                if (SelectedFieldServiceMeeting != null)
                {
                    return SelectedFieldServiceMeeting.Notes;
                }
                else
                {
                    return "";
                }
            }
            set
            {
                if (SelectedFieldServiceMeeting != null)
                {
                    if (SelectedFieldServiceMeeting.Notes != value)
                    {
                        SelectedFieldServiceMeeting.Notes = value;
                        RaisePropertyChanged("SelectedFieldServiceMeetingNotes");
                        UpdateDayText();
                    }
                }
            }
        }

        //Weekly Schedule Grid Item Labels
        public string Monday
        {
            // DateTimeFormatInfo.DayNames starts with Sunday at index 0, so Monday is index 1 and
            // Sunday below takes index 0; these labels use the congregation language culture,
            // while the header dates use the program language culture.
            get
            {
                return _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.DayNames.ElementAtOrDefault(1);
            }
        }
        public string Tuesday
        {
            get
            {
                return _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.DayNames.ElementAtOrDefault(2);
            }
        }
        public string Wednesday
        {
            get
            {
                return _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.DayNames.ElementAtOrDefault(3);
            }
        }
        public string Thursday
        {
            get
            {
                return _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.DayNames.ElementAtOrDefault(4);
            }
        }
        public string Friday
        {
            get
            {
                return _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.DayNames.ElementAtOrDefault(5);
            }
        }
        public string Saturday
        {
            get
            {
                return _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.DayNames.ElementAtOrDefault(6);
            }
        }
        public string Sunday
        {
            get
            {
                return _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.DayNames.ElementAtOrDefault(0);
            }
        }
        /// <summary>
        /// Each of the fourteen slot strings formats the meetings on SelectedWeek plus a day offset
        /// (Monday 0 to Sunday 6) in the AM or PM half; with no week selected they are empty.
        /// UpdateDayText raises change notices for all of them together.
        /// </summary>
        public string MondayAM
        {
            get
            {
                if (SelectedWeek != System.DateTime.MinValue)
                {
                    return GetFieldServiceMeetingDisplay(SelectedWeek.Date);
                }
                else
                {
                    return "";
                }
            }
        }
        public string MondayPM
        {
            get
            {
                if (SelectedWeek != System.DateTime.MinValue)
                {
                    return GetFieldServiceMeetingDisplay(SelectedWeek.Date, TimeCategories.PM);
                }
                else
                {
                    return "";
                }
            }
        }
        public string TuesdayAM
        {
            get
            {
                if (SelectedWeek != System.DateTime.MinValue)
                {
                    return GetFieldServiceMeetingDisplay(SelectedWeek.Date.AddDays(1));
                }
                else
                {
                    return "";
                }
            }
        }
        public string TuesdayPM
        {
            get
            {
                if (SelectedWeek != System.DateTime.MinValue)
                {
                    return GetFieldServiceMeetingDisplay(SelectedWeek.Date.AddDays(1), TimeCategories.PM);
                }
                else
                {
                    return "";
                }
            }
        }
        public string WednesdayAM
        {
            get
            {
                if (SelectedWeek != System.DateTime.MinValue)
                {
                    return GetFieldServiceMeetingDisplay(SelectedWeek.Date.AddDays(2));
                }
                else
                {
                    return "";
                }
            }
        }
        public string WednesdayPM
        {
            get
            {
                if (SelectedWeek != System.DateTime.MinValue)
                {
                    return GetFieldServiceMeetingDisplay(SelectedWeek.Date.AddDays(2), TimeCategories.PM);
                }
                else
                {
                    return "";
                }
            }
        }
        public string ThursdayAM
        {
            get
            {
                if (SelectedWeek != System.DateTime.MinValue)
                {
                    return GetFieldServiceMeetingDisplay(SelectedWeek.Date.AddDays(3));
                }
                else
                {
                    return "";
                }
            }
        }
        public string ThursdayPM
        {
            get
            {
                if (SelectedWeek != System.DateTime.MinValue)
                {
                    return GetFieldServiceMeetingDisplay(SelectedWeek.Date.AddDays(3), TimeCategories.PM);
                }
                else
                {
                    return "";
                }
            }
        }
        public string FridayAM
        {
            get
            {
                if (SelectedWeek != System.DateTime.MinValue)
                {
                    return GetFieldServiceMeetingDisplay(SelectedWeek.Date.AddDays(4));
                }
                else
                {
                    return "";
                }
            }
        }
        public string FridayPM
        {
            get
            {
                if (SelectedWeek != System.DateTime.MinValue)
                {
                    return GetFieldServiceMeetingDisplay(SelectedWeek.Date.AddDays(4), TimeCategories.PM);
                }
                else
                {
                    return "";
                }
            }
        }
        public string SaturdayAM
        {
            get
            {
                if (SelectedWeek != System.DateTime.MinValue)
                {
                    return GetFieldServiceMeetingDisplay(SelectedWeek.Date.AddDays(5));
                }
                else
                {
                    return "";
                }
            }
        }
        public string SaturdayPM
        {
            get
            {
                if (SelectedWeek != System.DateTime.MinValue)
                {
                    return GetFieldServiceMeetingDisplay(SelectedWeek.Date.AddDays(5), TimeCategories.PM);
                }
                else
                {
                    return "";
                }
            }
        }
        public string SundayAM
        {
            get
            {
                if (SelectedWeek != System.DateTime.MinValue)
                {
                    return GetFieldServiceMeetingDisplay(SelectedWeek.Date.AddDays(6));
                }
                else
                {
                    return "";
                }
            }
        }
        public string SundayPM
        {
            get
            {
                if (SelectedWeek != System.DateTime.MinValue)
                {
                    return GetFieldServiceMeetingDisplay(SelectedWeek.Date.AddDays(6), TimeCategories.PM);
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Each command getter builds a new RelayCommand on every read, pairing an execute method
        /// with the can-execute check that follows it.
        /// </summary>
        public ICommand PreviousPeriod
        {
            get { return new RelayCommand(PreviousPeriodExecute, CanPreviousPeriodExecute); }
        }
        /// <summary>
        /// In month mode the earliest reachable month is the previous calendar month: going back is
        /// allowed only while SelectedMonth is after its first day. Example: in March, February can
        /// be shown but January cannot. In week mode the limit is the first Monday in WeeksList.
        /// </summary>
        bool CanPreviousPeriodExecute()
        {
            if (_nwsDataObject.Settings.ScheduleFieldServiceByMonth)
            {
                if (SelectedMonth.Date > new System.DateTime(System.DateTime.Now.AddMonths(-1).Year, System.DateTime.Now.AddMonths(-1).Month, 1))
                {
                    return true;
                }
                else
                {
                    return false;
                }         
            }
            else
            {
                return SelectedWeek != WeeksList.First();
            }
        }
        /// <summary>
        /// Moves the shown period back and keeps the selected day at the same position, one month
        /// or seven days earlier; AddMonths clamps the day, so 31 March becomes 28 or 29 February.
        /// A MinValue date is left alone because moving it earlier would throw.
        /// </summary>
        void PreviousPeriodExecute()
        {
            if (_nwsDataObject.Settings.ScheduleFieldServiceByMonth)
            {
                SelectedMonth = SelectedMonth.AddMonths(-1);
                if (SelectedDate != System.DateTime.MinValue)
                {
                    SelectedDate = SelectedDate.AddMonths(-1);
                }
            }
            else
            {
                SelectedWeek = SelectedWeek.AddDays(-7);
                if (SelectedDate != System.DateTime.MinValue)
                {
                    SelectedDate = SelectedDate.AddDays(-7);
                }
            }
        }
        public ICommand NextPeriod
        {
            get { return new RelayCommand(NextPeriodExecute, CanNextPeriodExecute); }
        }
        /// <summary>
        /// Month mode allows moving forward while SelectedMonth is before the first of the month
        /// three months ahead, so the latest month shown is three months from now; week mode stops
        /// at the last Monday in WeeksList.
        /// </summary>
        bool CanNextPeriodExecute()
        {
            if (_nwsDataObject.Settings.ScheduleFieldServiceByMonth)
            {
                if (SelectedMonth.Date < new System.DateTime(System.DateTime.Now.AddMonths(3).Year, System.DateTime.Now.AddMonths(3).Month, 1))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return SelectedWeek != WeeksList.Last();
            }
        }
        /// <summary>
        /// Mirrors PreviousPeriodExecute forward; the period setter reloads meetings for the old
        /// date first, then the SelectedDate setter reloads them for the moved date.
        /// </summary>
        void NextPeriodExecute()
        {
            if (_nwsDataObject.Settings.ScheduleFieldServiceByMonth)
            {
                SelectedMonth = SelectedMonth.AddMonths(1);
                if (SelectedDate != System.DateTime.MinValue)
                {
                    SelectedDate = SelectedDate.AddMonths(1);
                }
            }
            else
            {
                SelectedWeek = SelectedWeek.AddDays(7);
                if (SelectedDate != System.DateTime.MinValue)
                {
                    SelectedDate = SelectedDate.AddDays(7);
                }
            }
        }

        public ICommand CopyToCOSchedule
        {
            get { return new RelayCommand(CopyToCOScheduleExecute, CanCopyToCOScheduleExecute); }
        }
        /// <summary>
        /// Always enabled; whether a matching visit exists is checked only by ShowCopyToCOSchedule
        /// and inside the execute method.
        /// </summary>
        bool CanCopyToCOScheduleExecute()
        {
            return true;
        }
        /// <summary>
        /// After confirmation, finds the visit event starting on the Tuesday of SelectedWeek that
        /// also has an end date, deletes its field service activities and adds one per meeting
        /// dated from its start to its end, both days included. The completion message appears
        /// after confirmation even when no event matched.
        /// </summary>
        void CopyToCOScheduleExecute()
        {
            CustomQuestionSmallView customQuestionView = new CustomQuestionSmallView(_nwsDataObject.ProgramUI.AreYouSure,
                _nwsDataObject.ProgramUI.ExistingCOVisitFieldServiceActivitiesWillBeReplaced)
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this
            };
            var result = customQuestionView.ShowDialog();
            if (result == true)
            {
                var coVisitEvent = _nwsDataObject.CongregationEventsList.FirstOrDefault(x => x.Type == CongregationEventTypes.CircuitOverseerVisit && x.StartDate.HasValue && x.StartDate.Value.Date == SelectedWeek.Date.AddDays(1) && x.EndDate.HasValue);
                if (coVisitEvent != null)
                {
                    //delete any existing fs activities for the co visit
                    foreach (var activity in _nwsDataObject.COVisitActivitiesList.Where(x => x.EventID == coVisitEvent.ID && x.Type == COVisitActivityTypes.FieldService).ToList())
                    {
                        // Deleting inside this loop is possible because the query was copied with
                        // ToList, so removals do not disturb the enumeration.
                        _nwsDataObject.DeleteCOVisitActivity(activity.ID);
                    }
                    //add new ones
                    foreach (var fieldServiceMeeting in _nwsDataObject.FieldServiceMeetingsList.Where(x => x.DateAndTime.Date >= coVisitEvent.StartDate.Value.Date && x.DateAndTime.Date <= coVisitEvent.EndDate.Value.Date))
                    {
                        // Each activity takes the meeting's time, location and notes; meetings
                        // before noon become Morning and the rest Afternoon, so 11:30 is Morning
                        // and 12:00 is Afternoon. Groups, conductor and territories are not set
                        // here.
                        var coVisitActivity = new COVisitActivity()
                        {
                            ID = _nwsDataObject.COVisitActivitiesNextID(),
                            EventID = coVisitEvent.ID,
                            DateAndTime = fieldServiceMeeting.DateAndTime,
                            Type = COVisitActivityTypes.FieldService,
                            TimeCategory = fieldServiceMeeting.DateAndTime.Hour < 12 ? COVisitTimeCategories.Morning : COVisitTimeCategories.Afternoon,
                            LocationID = fieldServiceMeeting.LocationID,
                            Notes = fieldServiceMeeting.Notes
                        };
                        _nwsDataObject.AddUpdateCOVisitActivity(coVisitActivity, false);
                    }
                }

                var customMessageView = new CustomMessageInformationSmallView(_nwsDataObject.ProgramUI.Completed)
                {
                    Owner = System.Windows.Application.Current.MainWindow,
                    DataContext = this
                };
                customMessageView.ShowDialog();
            }
        }

        public ICommand OpenLoadTemplate
        {
            get { return new RelayCommand(OpenLoadTemplateExecute, CanOpenLoadTemplateExecute); }
        }
        bool CanOpenLoadTemplateExecute()
        {
            return SelectedTemplate != null;
        }
        /// <summary>
        /// Opens the load dialog bound to this object; on OK it first deletes every meeting in the
        /// target range, then adds meetings built from the template with new IDs, so loading
        /// replaces rather than merges. The range is LoadTemplatePeriods months from SelectedMonth,
        /// or LoadTemplatePeriods times seven days from SelectedWeek.
        /// </summary>
        void OpenLoadTemplateExecute()
        {
            ScheduleLoadTemplateView scheduleLoadTemplateView = new ScheduleLoadTemplateView
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this
            };
            var result = scheduleLoadTemplateView.ShowDialog();            
            if (result == true)
            {
                if (ScheduleFieldServiceByMonth)
                {
                    // ToList snapshots the matching meetings so DeleteFieldServiceMeeting can
                    // remove them from the list while the loop runs.
                    foreach (var fieldServiceMeeting in _nwsDataObject.FieldServiceMeetingsList.Where(x => x.DateAndTime.Date >= SelectedMonth.Date && x.DateAndTime.Date < SelectedMonth.AddMonths(LoadTemplatePeriods).Date).ToList())
                    {
                        _nwsDataObject.DeleteFieldServiceMeeting(fieldServiceMeeting.ID);
                    }
                }
                else
                {
                    foreach (var fieldServiceMeeting in _nwsDataObject.FieldServiceMeetingsList.Where(x => x.DateAndTime.Date >= SelectedWeek.Date && x.DateAndTime.Date < SelectedWeek.Date.AddDays(7 * LoadTemplatePeriods)).ToList())
                    {
                        _nwsDataObject.DeleteFieldServiceMeeting(fieldServiceMeeting.ID);
                    }
                }

                if (ScheduleFieldServiceByMonth)
                {
                    // Monthly templates are shifted so weekdays line up: the first template
                    // meeting's weekday is found in the target month and every meeting moves by
                    // the same number of days. Example: if the first template meeting is on
                    // Tuesday the 3rd and GetNextWeekday gives Tuesday the 6th, moveDaysCount is
                    // 3, so a meeting on the 17th lands on the 20th.
                    var firstSelectedTemplateMeeting = SelectedTemplate.FieldServiceMeetings.OrderBy(x => x.DateAndTime).FirstOrDefault();
                    var dayOfWeek = firstSelectedTemplateMeeting.DateAndTime.DayOfWeek;
                    var firstWeekday = HelperMethods.GetNextWeekday(SelectedMonth, dayOfWeek);
                    var moveDaysCount = firstWeekday.Day - firstSelectedTemplateMeeting.DateAndTime.Day;

                    foreach (var fieldServiceMeeting in SelectedTemplate.FieldServiceMeetings)
                    {
                        // Template days past the end of the target month are skipped before the
                        // DateTime is built, since a day such as 31 in a 30-day month would make
                        // the constructor throw; meetings that the shift pushes outside the month
                        // are dropped as well.
                        if (fieldServiceMeeting.DateAndTime.Day <= System.DateTime.DaysInMonth(SelectedMonth.Year, SelectedMonth.Month))
                        {
                            var newFieldServiceMeeting = new FieldServiceMeeting(fieldServiceMeeting, false)
                            {
                                ID = _nwsDataObject.FieldServiceMeetingsNextID()
                            };
                            newFieldServiceMeeting.DateAndTime = new System.DateTime(SelectedMonth.Year, SelectedMonth.Month, newFieldServiceMeeting.DateAndTime.Day, newFieldServiceMeeting.DateAndTime.Hour, newFieldServiceMeeting.DateAndTime.Minute, 0).AddDays(moveDaysCount);
                            if (newFieldServiceMeeting.DateAndTime.Date >= SelectedMonth.Date && newFieldServiceMeeting.DateAndTime.Date < SelectedMonth.AddMonths(1).Date)
                            {
                                _nwsDataObject.AddUpdateFieldServiceMeeting(newFieldServiceMeeting, false);
                            }
                        }
                    }
                }
                else
                {
                    // The weekly template is repeated once per week for LoadTemplatePeriods weeks;
                    // newWeek moves in seven-day steps from SelectedWeek, and the loop stops once
                    // it passes the last Monday in WeeksList.
                    for (System.DateTime newWeek = SelectedWeek.Date; newWeek < SelectedWeek.Date.AddDays(7 * LoadTemplatePeriods); newWeek = newWeek.AddDays(7))
                    {
                        if (newWeek.Date > WeeksList.Last().Date)
                        {
                            break;
                        }

                        foreach (var fieldServiceMeeting in SelectedTemplate.FieldServiceMeetings)
                        {
                            var newFieldServiceMeeting = new FieldServiceMeeting(fieldServiceMeeting, false);

                            // Template meetings keep only their weekday and time; the weekday
                            // becomes an offset from Monday, with Sunday moved to the end.
                            // Example: a Saturday 14:00 template meeting has DayOfWeek 6, so the
                            // offset is 5 and it lands on newWeek plus five days at 14:00.
                            int moveDaysCount = 0;
                            if (newFieldServiceMeeting.DateAndTime.DayOfWeek == System.DayOfWeek.Sunday)
                            {
                                moveDaysCount = 6;
                            }
                            else
                            {
                                moveDaysCount = (int)newFieldServiceMeeting.DateAndTime.DayOfWeek - 1;
                            }

                            newFieldServiceMeeting.ID = _nwsDataObject.FieldServiceMeetingsNextID();
                            newFieldServiceMeeting.DateAndTime = new System.DateTime(newWeek.AddDays(moveDaysCount).Year, newWeek.AddDays(moveDaysCount).Month, newWeek.AddDays(moveDaysCount).Day, newFieldServiceMeeting.DateAndTime.Hour, newFieldServiceMeeting.DateAndTime.Minute, 0);
                            _nwsDataObject.AddUpdateFieldServiceMeeting(newFieldServiceMeeting, false);
                        }
                    }
                }

                UpdateDayText();
            }
        }

        public ICommand SaveAsTemplate
        {
            get { return new RelayCommand(SaveAsTemplateExecute, CanSaveAsTemplateExecute); }
        }
        /// <summary>
        /// Saving needs a non-blank name and at least one meeting in the shown period, which is the
        /// calendar month of SelectedMonth or the seven days from SelectedWeek.
        /// </summary>
        bool CanSaveAsTemplateExecute()
        {
            if (ScheduleFieldServiceByMonth == true &&
                _nwsDataObject.FieldServiceMeetingsList.Any(x => x.DateAndTime.Year == SelectedMonth.Year && x.DateAndTime.Month == SelectedMonth.Month) &&
                !string.IsNullOrWhiteSpace(NewTemplateName))
            {
                return true;
            }
            else if (ScheduleFieldServiceByMonth == false &&
                _nwsDataObject.FieldServiceMeetingsList.Any(x => x.DateAndTime.Date >= SelectedWeek.Date && x.DateAndTime.Date < SelectedWeek.Date.AddDays(7)) &&
                !string.IsNullOrWhiteSpace(NewTemplateName))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Deletes any template with the same name and mode, then fills a new template with a
        /// FieldServiceMeeting built from each meeting of the shown period and stores it under the
        /// next free template ID.
        /// </summary>
        void SaveAsTemplateExecute()
        {
            var existingTemplate = _nwsDataObject.FieldServiceTemplatesList.FirstOrDefault(x => x.Name == NewTemplateName && x.IsMonthly == ScheduleFieldServiceByMonth);
            if (existingTemplate != null)
            {
                _nwsDataObject.DeleteFieldServiceTemplate(existingTemplate.ID);
            }

            var newTemplate = new FieldServiceTemplate()
            {
                ID = _nwsDataObject.FieldServiceTemplatesNextID(),
                Name = NewTemplateName,
                IsMonthly = ScheduleFieldServiceByMonth
            };
            if (ScheduleFieldServiceByMonth == true)
            {
                foreach (var fieldServiceMeeting in _nwsDataObject.FieldServiceMeetingsList.Where(x => x.DateAndTime.Year == SelectedMonth.Year && x.DateAndTime.Month == SelectedMonth.Month))
                {
                    newTemplate.FieldServiceMeetings.Add(new FieldServiceMeeting(fieldServiceMeeting, false));
                }
            }
            else
            {
                foreach (var fieldServiceMeeting in _nwsDataObject.FieldServiceMeetingsList.Where(x => x.DateAndTime.Date >= SelectedWeek.Date && x.DateAndTime.Date < SelectedWeek.Date.AddDays(7)))
                {
                    newTemplate.FieldServiceMeetings.Add(new FieldServiceMeeting(fieldServiceMeeting, false));
                }
            }
            _nwsDataObject.AddUpdateFieldServiceTemplate(newTemplate, false);

            var customMessageView = new CustomMessageInformationSmallView(NewTemplateName + _nwsDataObject.ProgramUI.SPACECHAR + _nwsDataObject.ProgramUI.Saved)
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this
            };
            customMessageView.ShowDialog();

            // Selecting the saved template makes it ready to load at once; the change notice for
            // FieldServiceTemplates follows so the new entry appears in the rebuilt list.
            SelectedTemplate = newTemplate;
            NewTemplateName = "";
            RaisePropertyChanged("FieldServiceTemplates");
        }

        public ICommand DeleteTemplate
        {
            get { return new RelayCommand(DeleteTemplateExecute, CanDeleteTemplateExecute); }
        }
        bool CanDeleteTemplateExecute()
        {
            return SelectedTemplate != null;
        }
        /// <summary>
        /// The template is deleted only when the warning dialog returns true; the template list
        /// notice is raised in both cases.
        /// </summary>
        void DeleteTemplateExecute()
        {
            CustomWarningSmallView mySB = new CustomWarningSmallView(_nwsDataObject.ProgramUI.WarningPermanentlyDeleteData, _nwsDataObject.ProgramUI.AreYouAbsolutelySure)
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this
            };

            var result = mySB.ShowDialog();
            if (result == true)
            {
                _nwsDataObject.DeleteFieldServiceTemplate(SelectedTemplate.ID);
            }
            RaisePropertyChanged("FieldServiceTemplates");
        }

        public ICommand AddFieldServiceMeeting
        {
            get { return new RelayCommand(AddFieldServiceMeetingExecute, CanAddFieldServiceMeetingExecute); }
        }
        bool CanAddFieldServiceMeetingExecute()
        {
            // A day must be chosen, which happens by clicking a week slot in week mode or a filled
            // calendar cell in month mode.
            if (SelectedDate != DateTime.MinValue)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Replacing SelectedFieldServiceGroups with a new collection, instead of clearing it,
        /// raises no CollectionChanged, so the meeting still selected keeps its group IDs. New
        /// meetings start on SelectedDate at 9:30, or at 13:30 when the PM half is selected.
        /// </summary>
        void AddFieldServiceMeetingExecute()
        {
            SelectedFieldServiceGroups = new ObservableCollection<FieldServiceGroup>();

            DateTime newDate = new System.DateTime(SelectedDate.Year, SelectedDate.Month, SelectedDate.Day, 9, 30, 0);
            if (SelectedTimeCategory == TimeCategories.PM)
            {
                newDate = new System.DateTime(SelectedDate.Year, SelectedDate.Month, SelectedDate.Day, 13, 30, 0);
            }

            var newFieldServiceMeeting = new FieldServiceMeeting()
            {
                ID = _nwsDataObject.FieldServiceMeetingsNextID(),
                DateAndTime = newDate
            };
            _nwsDataObject.AddUpdateFieldServiceMeeting(newFieldServiceMeeting, false);

            UpdateFieldServiceMeetingsList();

            // Re-reads the meeting from the shared list by ID so the selection is the instance
            // held there, falling back to the local one; selecting it after the reload overrides
            // the first-meeting selection that UpdateFieldServiceMeetingsList made.
            SelectedFieldServiceMeeting = _nwsDataObject.FieldServiceMeetingsList.FirstOrDefault(x => x.ID == newFieldServiceMeeting.ID) ?? newFieldServiceMeeting;

            UpdateDayText();
            UpdateSelectedFieldServiceMeetingData();
        }

        public ICommand DuplicateFieldServiceMeeting
        {
            get { return new RelayCommand(DuplicateFieldServiceMeetingExecute, CanDuplicateFieldServiceMeetingExecute); }
        }
        bool CanDuplicateFieldServiceMeetingExecute()
        {
            return (SelectedFieldServiceMeeting != null);
        }
        /// <summary>
        /// The duplicate is built from the selected meeting and placed one hour later, so 9:30
        /// yields 10:30 and 11:30 yields 12:30, which in week mode falls into the PM half.
        /// UpdateFieldServiceMeetingsList runs after the selection and reselects the first meeting
        /// of the current slot.
        /// </summary>
        void DuplicateFieldServiceMeetingExecute()
        {
            var duplicateFieldServiceMeeting = new FieldServiceMeeting(SelectedFieldServiceMeeting, true);
            duplicateFieldServiceMeeting.ID = _nwsDataObject.FieldServiceMeetingsNextID();
            duplicateFieldServiceMeeting.DateAndTime = duplicateFieldServiceMeeting.DateAndTime.AddHours(1);
            _nwsDataObject.AddUpdateFieldServiceMeeting(duplicateFieldServiceMeeting, false);

            SelectedFieldServiceMeeting = duplicateFieldServiceMeeting;
            UpdateFieldServiceMeetingsList();
            UpdateDayText();
            UpdateSelectedFieldServiceMeetingData();
        }

        public ICommand RemoveFieldServiceMeeting
        {
            get { return new RelayCommand(RemoveFieldServiceMeetingExecute, CanRemoveFieldServiceMeetingExecute); }
        }
        bool CanRemoveFieldServiceMeetingExecute()
        {
            if (SelectedFieldServiceMeeting != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Deletes the selected meeting only after the warning is confirmed, then reloads the slot,
        /// which selects its first remaining meeting or null.
        /// </summary>
        void RemoveFieldServiceMeetingExecute()
        {
            CustomWarningSmallView mySB = new CustomWarningSmallView(_nwsDataObject.ProgramUI.WarningPermanentlyDeleteData, _nwsDataObject.ProgramUI.AreYouAbsolutelySure)
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this
            };

            var result = mySB.ShowDialog();
            if (result == true)
            {
                _nwsDataObject.DeleteFieldServiceMeeting(SelectedFieldServiceMeeting.ID);
                UpdateFieldServiceMeetingsList();
                UpdateDayText();
            }
        }

        public ICommand CopyAllFieldServiceMeetings
        {
            get { return new RelayCommand(CopyAllFieldServiceMeetingsExecute, CanCopyAllFieldServiceMeetingsExecute); }
        }
        bool CanCopyAllFieldServiceMeetingsExecute()
        {
            // FieldServiceMeetings is first filled in the constructor, because setting
            // SelectedMonth away from its default always reloads the list, so the count can be
            // read here.
            if (FieldServiceMeetings.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// ToList makes a new list of the same meeting objects, so later slot changes do not alter
        /// what was copied; the message reports how many meetings that was.
        /// </summary>
        void CopyAllFieldServiceMeetingsExecute()
        {
            CopiedFieldServiceMeetings = FieldServiceMeetings.ToList(); ;
            CustomMessageInformationSmallView customMessage = new CustomMessageInformationSmallView(_nwsDataObject.ProgramUI.Copied + _nwsDataObject.ProgramUI.SPACECHAR + FieldServiceMeetings.Count.ToString() + _nwsDataObject.ProgramUI.SPACECHAR + _nwsDataObject.ProgramUI.FieldServiceMeetings)
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this
            };
            customMessage.ShowDialog();
        }

        public ICommand PasteFieldServiceMeetings
        {
            get { return new RelayCommand(PasteFieldServiceMeetingsExecute, CanPasteFieldServiceMeetingsExecute); }
        }
        bool CanPasteFieldServiceMeetingsExecute()
        {
            // Pasting needs something copied and a chosen day; the half of the day does not matter
            // because the times come from the copied meetings.
            if (CopiedFieldServiceMeetings.Count > 0)
            {
                if (SelectedDate != DateTime.MinValue)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Each copied meeting is rebuilt on SelectedDate with its own hour and minute and a new
        /// ID, so pasting a 9:30 and a 14:00 meeting onto a Friday gives Friday 9:30 and 14:00
        /// whichever half is selected. The clipboard is emptied afterwards, so each copy pastes
        /// once.
        /// </summary>
        void PasteFieldServiceMeetingsExecute()
        {
            foreach(var fieldServiceMeeting in CopiedFieldServiceMeetings)
            {
                var newFieldServiceMeeting = new FieldServiceMeeting(fieldServiceMeeting, true);
                newFieldServiceMeeting.ID = _nwsDataObject.FieldServiceMeetingsNextID();
                newFieldServiceMeeting.DateAndTime = new System.DateTime(SelectedDate.Year, SelectedDate.Month, SelectedDate.Day, fieldServiceMeeting.DateAndTime.Hour, fieldServiceMeeting.DateAndTime.Minute, 0);
                _nwsDataObject.AddUpdateFieldServiceMeeting(newFieldServiceMeeting, false);
            }
            CopiedFieldServiceMeetings = new List<FieldServiceMeeting>();
            UpdateFieldServiceMeetingsList();
            UpdateDayText();
        }

        public ICommand ClearLocation
        {
            get { return new RelayCommand(ClearLocationExecute, CanClearLocationExecute); }
        }
        bool CanClearLocationExecute()
        {
            return SelectedFieldServiceMeeting != null;
        }
        /// <summary>
        /// After confirmation sets LocationID to 0, which the location lookups read as no location,
        /// then reloads the editor and redraws the grid.
        /// </summary>
        void ClearLocationExecute()
        {
            CustomAreYouSure mySB = new CustomAreYouSure()
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this
            };
            var result = mySB.ShowDialog();
            if (result == true)
            {
                SelectedFieldServiceMeeting.LocationID = 0;
                UpdateSelectedFieldServiceMeetingData();
                UpdateDayText();
            }
        }

        public ICommand ClearTerritory
        {
            get { return new RelayCommand(ClearTerritoryExecute, CanClearTerritoryExecute); }
        }
        bool CanClearTerritoryExecute()
        {
            return SelectedFieldServiceMeeting != null;
        }
        void ClearTerritoryExecute()
        {
            CustomAreYouSure mySB = new CustomAreYouSure()
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this
            };
            var result = mySB.ShowDialog();
            if (result == true)
            {
                // All three territory IDs are set to 0 in one step, which the territory lookups
                // read as none.
                SelectedFieldServiceMeeting.TerritoryID1 = SelectedFieldServiceMeeting.TerritoryID2 = SelectedFieldServiceMeeting.TerritoryID3 = 0;
                UpdateSelectedFieldServiceMeetingData();
                UpdateDayText();
            }
        }

        public ICommand ClearSelectedPersonDisplay
        {
            get { return new RelayCommand(ClearSelectedPersonDisplayExecute, CanClearSelectedPersonDisplayExecute); }
        }
        bool CanClearSelectedPersonDisplayExecute()
        {
            return SelectedPersonDisplay != null;
        }
        void ClearSelectedPersonDisplayExecute()
        {
            SelectedPersonDisplay = null;
        }

        public ICommand SelectMondayAM
        {
            get { return new RelayCommand(SelectMondayAMExecute); }
        }
        /// <summary>
        /// Each slot command sets SelectedDate to the Monday plus the slot's day offset and then
        /// the half of the day; both setters reload FieldServiceMeetings when their value changes,
        /// so the list left shown matches both.
        /// </summary>
        void SelectMondayAMExecute()
        {
            SelectedDate = SelectedWeek;
            SelectedTimeCategory = TimeCategories.AM;
        }

        public ICommand SelectMondayPM
        {
            get { return new RelayCommand(SelectMondayPMExecute); }
        }
        void SelectMondayPMExecute()
        {
            SelectedDate = SelectedWeek;
            SelectedTimeCategory = TimeCategories.PM;
        }

        public ICommand SelectTuesdayAM
        {
            get { return new RelayCommand(SelectTuesdayAMExecute); }
        }
        void SelectTuesdayAMExecute()
        {
            SelectedDate = SelectedWeek.AddDays(1);
            SelectedTimeCategory = TimeCategories.AM;
        }

        public ICommand SelectTuesdayPM
        {
            get { return new RelayCommand(SelectTuesdayPMExecute); }
        }
        void SelectTuesdayPMExecute()
        {
            SelectedDate = SelectedWeek.AddDays(1);
            SelectedTimeCategory = TimeCategories.PM;
        }

        public ICommand SelectWednesdayAM
        {
            get { return new RelayCommand(SelectWednesdayAMExecute); }
        }
        void SelectWednesdayAMExecute()
        {
            SelectedDate = SelectedWeek.AddDays(2);
            SelectedTimeCategory = TimeCategories.AM;
        }

        public ICommand SelectWednesdayPM
        {
            get { return new RelayCommand(SelectWednesdayPMExecute); }
        }
        void SelectWednesdayPMExecute()
        {
            SelectedDate = SelectedWeek.AddDays(2);
            SelectedTimeCategory = TimeCategories.PM;
        }

        public ICommand SelectThursdayAM
        {
            get { return new RelayCommand(SelectThursdayAMExecute); }
        }
        void SelectThursdayAMExecute()
        {
            SelectedDate = SelectedWeek.AddDays(3);
            SelectedTimeCategory = TimeCategories.AM;
        }

        public ICommand SelectThursdayPM
        {
            get { return new RelayCommand(SelectThursdayPMExecute); }
        }
        void SelectThursdayPMExecute()
        {
            SelectedDate = SelectedWeek.AddDays(3);
            SelectedTimeCategory = TimeCategories.PM;
        }

        public ICommand SelectFridayAM
        {
            get { return new RelayCommand(SelectFridayAMExecute); }
        }
        void SelectFridayAMExecute()
        {
            SelectedDate = SelectedWeek.AddDays(4);
            SelectedTimeCategory = TimeCategories.AM;
        }

        public ICommand SelectFridayPM
        {
            get { return new RelayCommand(SelectFridayPMExecute); }
        }
        void SelectFridayPMExecute()
        {
            SelectedDate = SelectedWeek.AddDays(4);
            SelectedTimeCategory = TimeCategories.PM;
        }

        public ICommand SelectSaturdayAM
        {
            get { return new RelayCommand(SelectSaturdayAMExecute); }
        }
        void SelectSaturdayAMExecute()
        {
            SelectedDate = SelectedWeek.AddDays(5);
            SelectedTimeCategory = TimeCategories.AM;
        }

        public ICommand SelectSaturdayPM
        {
            get { return new RelayCommand(SelectSaturdayPMExecute); }
        }
        void SelectSaturdayPMExecute()
        {
            SelectedDate = SelectedWeek.AddDays(5);
            SelectedTimeCategory = TimeCategories.PM;
        }

        public ICommand SelectSundayAM
        {
            get { return new RelayCommand(SelectSundayAMExecute); }
        }
        void SelectSundayAMExecute()
        {
            SelectedDate = SelectedWeek.AddDays(6);
            SelectedTimeCategory = TimeCategories.AM;
        }

        public ICommand SelectSundayPM
        {
            get { return new RelayCommand(SelectSundayPMExecute); }
        }
        void SelectSundayPMExecute()
        {
            SelectedDate = SelectedWeek.AddDays(6);
            SelectedTimeCategory = TimeCategories.PM;
        }

        public ICommand SelectDay
        {
            get { return new RelayCommand<string>(SelectDayExecute); }
        }
        /// <summary>
        /// The parameter is the cell index as text; text that does not parse leaves day at 0, the
        /// first cell. Padding cells have no Day, so clicking them keeps the current date;
        /// otherwise the date becomes that day of SelectedMonth.
        /// </summary>
        void SelectDayExecute(string dayString)
        {
            int day = 0;
            int.TryParse(dayString, out day);
            if (FieldServiceScheduleByMonthDays[day].Day != null)
            {
                SelectedDate = new DateTime(SelectedMonth.Year, SelectedMonth.Month, FieldServiceScheduleByMonthDays[day].Day.Value);
            }
        }

        FieldServiceLocation _selectedLocation;
        /// <summary>
        /// Location chosen in the locations dialog, kept apart from the selected meeting's
        /// location.
        /// </summary>
        public FieldServiceLocation SelectedLocation
        {
            get { return _selectedLocation; }
            set
            {
                if (_selectedLocation != value)
                {
                    _selectedLocation = value;
                    RaisePropertyChanged("SelectedLocation");
                    RaisePropertyChanged("IsEditableLocationSelected");
                }
            }
        }
        /// <summary>
        /// Only locations with an ID above 0 count as editable, so an entry with ID 0 or less
        /// cannot be deleted.
        /// </summary>
        public bool IsEditableLocationSelected
        {
            get
            {
                if (SelectedLocation != null && SelectedLocation.ID > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public ICommand OpenLocations
        {
            get { return new RelayCommand(OpenLocationsExecute, CanOpenLocationsExecute); }
        }
        bool CanOpenLocationsExecute()
        {
            // Location editing needs a program status other than Expired and edit access to shared
            // field service meeting data; the new, delete and person picker commands repeat the
            // same two checks.
            return _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.FieldServiceMeeting);
        }
        void OpenLocationsExecute()
        {
            LocationsView scheduleLocationsView = new LocationsView
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this
            };
            scheduleLocationsView.ShowDialog();
        }
        public ICommand NewLocation
        {
            get { return new RelayCommand(NewLocationExecute, CanNewLocationExecute); }
        }
        bool CanNewLocationExecute()
        {
            return _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.FieldServiceMeeting);
        }
        /// <summary>
        /// Stores a placeholder location at once under the next free ID and makes it the selected
        /// location; its name is the translated word for name wrapped in angle brackets.
        /// </summary>
        void NewLocationExecute()
        {
            var newLocation = new FieldServiceLocation()
            {
                ID = _nwsDataObject.FieldServiceLocationsNextID(),
                Name = "<" + _nwsDataObject.ProgramUI.Name+ ">"
            };
            SelectedLocation = newLocation;
            _nwsDataObject.AddUpdateFieldServiceLocation(SelectedLocation, false);
        }

        public ICommand DeleteLocation
        {
            get { return new RelayCommand(DeleteLocationExecute, CanDeleteLocationExecute); }
        }
        bool CanDeleteLocationExecute()
        {
            return IsEditableLocationSelected && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.FieldServiceMeeting);
        }
        void DeleteLocationExecute()
        {
            CustomWarningSmallView mySB = new CustomWarningSmallView(_nwsDataObject.ProgramUI.WarningPermanentlyDeleteData, _nwsDataObject.ProgramUI.AreYouAbsolutelySure)
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this
            };

            var result = mySB.ShowDialog();
            if (result == true)
            {
                // SelectedLocation is cleared after deletion so IsEditableLocationSelected turns
                // false and the delete command disables.
                _nwsDataObject.DeleteFieldServiceLocation(SelectedLocation.ID);
                SelectedLocation = null;
            }
        }

        public ICommand SelectConductor
        {
            get { return new RelayCommand(SelectConductorExecute, CanSelectConductorExecute); }
        }
        bool CanSelectConductorExecute()
        {
            return SelectedFieldServiceMeeting != null && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.FieldServiceMeeting);
        }
        /// <summary>
        /// Clearing the search text may already rebuild the list with the previous assignment type,
        /// so the list is built again after selectedAssignmentType is set. The person in the
        /// meeting's ConductorID is preselected, and the picker stays open modally until
        /// SelectPublisherOK closes it.
        /// </summary>
        void SelectConductorExecute()
        {
            SearchPersonNameText = "";
            ScheduleSelectPersonTitle = _nwsDataObject.ProgramUI.Conductor;
            selectedAssignmentType = AssignmentTypes.FieldServiceConductor;
            CreatePersonDisplayList();
            SelectedPersonDisplay = PersonDisplayList.FirstOrDefault(x => x.PersonID == SelectedFieldServiceMeeting.ConductorID);
            scheduleSelectOnePersonView = new ScheduleSelectOnePersonView()
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this
            };
            scheduleSelectOnePersonView.ShowDialog();
        }
        
        public ICommand SelectCustom
        {
            get { return new RelayCommand(SelectCustomExecute, CanSelectCustomExecute); }
        }
        bool CanSelectCustomExecute()
        {
            return SelectedFieldServiceMeeting != null && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.FieldServiceMeeting);
        }
        /// <summary>
        /// Same flow as SelectConductorExecute for the custom assignment, with the congregation's
        /// custom assignment name as title and CustomAssignmentPersonID for the preselection.
        /// </summary>
        void SelectCustomExecute()
        {
            SearchPersonNameText = "";
            ScheduleSelectPersonTitle = _nwsDataObject.CongregationSchedule.CustomFSAssignmentName;
            selectedAssignmentType = AssignmentTypes.CustomFieldService;
            CreatePersonDisplayList();
            SelectedPersonDisplay = PersonDisplayList.FirstOrDefault(x => x.PersonID == SelectedFieldServiceMeeting.CustomAssignmentPersonID);
            scheduleSelectOnePersonView = new ScheduleSelectOnePersonView()
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this
            };
            scheduleSelectOnePersonView.ShowDialog();
        }

        public ICommand SelectPublisherOK
        {
            get { return new RelayCommand(SelectPublisherOKExecute); }
        }
        /// <summary>
        /// Closes the picker and writes the chosen PersonID, or 0 when none is chosen, into the
        /// field matching selectedAssignmentType; any type other than FieldServiceConductor goes to
        /// CustomAssignmentPersonID. These are the meeting's own fields, while the name labels read
        /// assignment records.
        /// </summary>
        void SelectPublisherOKExecute()
        {
            scheduleSelectOnePersonView?.Close();

            if (selectedAssignmentType == AssignmentTypes.FieldServiceConductor)
            {
                if (SelectedPersonDisplay != null)
                {
                    SelectedFieldServiceMeeting.ConductorID = SelectedPersonDisplay.PersonID;
                }
                else
                {
                    SelectedFieldServiceMeeting.ConductorID = 0;
                }
            }
            else
            {
                if (SelectedPersonDisplay != null)
                {
                    SelectedFieldServiceMeeting.CustomAssignmentPersonID = SelectedPersonDisplay.PersonID;
                }
                else
                {
                    SelectedFieldServiceMeeting.CustomAssignmentPersonID = 0;
                }
            }
            UpdateSelectedFieldServiceMeetingData();
            UpdateDayText();
        }

        //Helpers
        void SwapScheduleWeekToMonth()
        {
            // Runs after the mode flag flips: the selected date jumps to the first of
            // SelectedMonth or the Monday of SelectedWeek, the meeting selection is cleared, and
            // template choices reset because the template list, period list and unit label all
            // depend on the mode; LoadTemplatePeriods returns to 1 because month mode offers only
            // 1.
            if (_nwsDataObject.Settings.ScheduleFieldServiceByMonth)
            {
                SelectedDate = SelectedMonth;
            }
            else
            {
                SelectedDate = SelectedWeek;
            }
            SelectedFieldServiceMeeting = null;
            RaisePropertyChanged("FieldServiceTemplates");
            RaisePropertyChanged("LoadTemplatePeriodsList");
            RaisePropertyChanged("PeriodType");
            RaisePropertyChanged("ShowCopyToCOSchedule");
            SelectedTemplate = null;
            LoadTemplatePeriods = 1;
        }
        /// <summary>
        /// Rebuilds FieldServiceMeetings from the shared list for SelectedDate, the whole day in
        /// month mode or split at noon in week mode, then selects the first meeting, or null when
        /// the slot is empty.
        /// </summary>
        void UpdateFieldServiceMeetingsList()
        {
            if (ScheduleFieldServiceByMonth)
            {
                FieldServiceMeetings = _nwsDataObject.FieldServiceMeetingsList.Where(x => x.DateAndTime.Date == SelectedDate.Date).OrderBy(x => x.DateAndTime).ToObservableCollection();
            }
            else
            {
                if (SelectedTimeCategory == TimeCategories.AM)
                {
                    FieldServiceMeetings = _nwsDataObject.FieldServiceMeetingsList.Where(x => x.DateAndTime.Date == SelectedDate.Date && x.DateAndTime.Hour < 12).OrderBy(x => x.DateAndTime).ToObservableCollection();
                }
                else
                {
                    FieldServiceMeetings = _nwsDataObject.FieldServiceMeetingsList.Where(x => x.DateAndTime.Date == SelectedDate.Date && x.DateAndTime.Hour >= 12).OrderBy(x => x.DateAndTime).ToObservableCollection();
                }
            }

            SelectedFieldServiceMeeting = FieldServiceMeetings.FirstOrDefault();
        }
        /// <summary>
        /// Builds the text of one calendar cell or week slot: for each meeting the time in the
        /// settings format, group names in parentheses, then lines for the conductor, location and
        /// territory codes, with a blank line between meetings. The conductor comes from the
        /// meeting's ConductorID and the conductors list, not from assignment records.
        /// </summary>
        string GetFieldServiceMeetingDisplay(System.DateTime date, TimeCategories timeCategory = TimeCategories.AM)
        {
            string result = "";

            List<FieldServiceMeeting> displayFieldServiceMeetings = new List<FieldServiceMeeting>();
            if (ScheduleFieldServiceByMonth)
            {
                displayFieldServiceMeetings = _nwsDataObject.FieldServiceMeetingsList.Where(x => x.DateAndTime.Date == date.Date).OrderBy(x => x.DateAndTime).ToList();
            }
            else
            {
                if (timeCategory == TimeCategories.AM)
                {
                    displayFieldServiceMeetings = _nwsDataObject.FieldServiceMeetingsList.Where(x => x.DateAndTime.Date == date.Date && x.DateAndTime.Hour < 12).OrderBy(x => x.DateAndTime).ToList();
                }
                else
                {
                    displayFieldServiceMeetings = _nwsDataObject.FieldServiceMeetingsList.Where(x => x.DateAndTime.Date == date.Date && x.DateAndTime.Hour >= 12).OrderBy(x => x.DateAndTime).ToList();
                }
            }

            foreach (var fieldServiceMeeting in displayFieldServiceMeetings)
            {
                // FirstOrDefault returns the same object on each pass, so this reference
                // comparison is true for every meeting after the first, and only those get the
                // blank-line separator.
                if (fieldServiceMeeting != displayFieldServiceMeetings.FirstOrDefault())
                {
                    result += System.Environment.NewLine + System.Environment.NewLine;
                }

                result += fieldServiceMeeting.DateAndTime.ToString(_nwsDataObject.Settings.TimeFormat);
                string groupNames = "";
                foreach (var groupID in fieldServiceMeeting.FieldServiceGroupIDs)
                {
                    string groupName = _nwsDataObject.GetFieldServiceGroupName(groupID);
                    if (!string.IsNullOrEmpty(groupName))
                    {
                        groupNames += groupName + ", ";                        
                    }
                }
                // Each kept name carries a trailing comma and space; trimming the space and then
                // the comma turns "A, B, " into "A, B" before it is wrapped in parentheses. Groups
                // whose name comes back empty are left out.
                if (!string.IsNullOrWhiteSpace(groupNames))
                {
                    result += " (" + groupNames.TrimEnd(' ').TrimEnd(',') + ")";
                }

                Person person = _nwsDataObject.PersonListFieldServiceConductors.FirstOrDefault(x => x.PersonID == fieldServiceMeeting.ConductorID);
                if (person != null)
                {
                    result += System.Environment.NewLine + person.DisplayName;
                }

                FieldServiceLocation fieldServiceLocation = _nwsDataObject.FieldServiceLocationsList.FirstOrDefault(x => x.ID == fieldServiceMeeting.LocationID);
                if (fieldServiceLocation != null)
                {
                    result += System.Environment.NewLine + fieldServiceLocation.Name;
                }

                // Each territory is written as its category code, a dash and its display number,
                // or just the number when its category is not found; codes R and B with numbers 12
                // and 3 give "R-12 B-3" once the trailing space is trimmed.
                string territories = "";
                var territory1 = _nwsDataObject.TerritoriesList.FirstOrDefault(x => x.ID == fieldServiceMeeting.TerritoryID1);
                if (territory1 != null)
                {
                    var territory1Category = _nwsDataObject.TerritoryCategoriesList.FirstOrDefault(x => x.ID == territory1.CategoryID);
                    if (territory1Category != null)
                    {
                        territories += territory1Category.Code + "-" + territory1.DisplayNumber + " ";
                    }
                    else
                    {
                        territories += territory1.DisplayNumber + " ";
                    }
                }
                var territory2 = _nwsDataObject.TerritoriesList.FirstOrDefault(x => x.ID == fieldServiceMeeting.TerritoryID2);
                if (territory2 != null)
                {
                    var territory2Category = _nwsDataObject.TerritoryCategoriesList.FirstOrDefault(x => x.ID == territory2.CategoryID);
                    if (territory2Category != null)
                    {
                        territories += territory2Category.Code + "-" + territory2.DisplayNumber + " ";
                    }
                    else
                    {
                        territories += territory2.DisplayNumber + " ";
                    }
                }
                var territory3 = _nwsDataObject.TerritoriesList.FirstOrDefault(x => x.ID == fieldServiceMeeting.TerritoryID3);
                if (territory3 != null)
                {
                    var territory3Category = _nwsDataObject.TerritoryCategoriesList.FirstOrDefault(x => x.ID == territory3.CategoryID);
                    if (territory3Category != null)
                    {
                        territories += territory3Category.Code + "-" + territory3.DisplayNumber + " ";
                    }
                    else
                    {
                        territories += territory3.DisplayNumber + " ";
                    }
                }
                if (!string.IsNullOrWhiteSpace(territories))
                {
                    result += System.Environment.NewLine + territories.Trim(' ');
                }
            }

            return result;
        }
        /// <summary>
        /// Loads the selected meeting into the editor: the time setter finds the time already equal
        /// and so does not rewrite the meeting, and groups are resolved from IDs against the full
        /// group list. The change notices run even with no meeting, so bound fields re-read their
        /// empty values.
        /// </summary>
        void UpdateSelectedFieldServiceMeetingData()
        {
            if (SelectedFieldServiceMeeting != null)
            {
                SelectedFieldServiceMeetingTime = SelectedFieldServiceMeeting.DateAndTime;
                if (SelectedFieldServiceMeeting.FieldServiceGroupIDs != null && _nwsDataObject.FieldServiceGroupsList != null)
                {
                    SelectedFieldServiceGroups = _nwsDataObject.FieldServiceGroupsList.Where(x => SelectedFieldServiceMeeting.FieldServiceGroupIDs.Contains(x.ID)).ToObservableCollection();
                }
                else
                {
                    SelectedFieldServiceGroups = new ObservableCollection<FieldServiceGroup>();
                }
            }

            RaisePropertyChanged("SelectedFieldServiceMeetingTime");
            RaisePropertyChanged("SelectedFieldServiceMeetingLocation");
            RaisePropertyChanged("SelectedFieldServiceMeetingTerritory");
            RaisePropertyChanged("SelectedFieldServiceMeetingTerritory2");
            RaisePropertyChanged("SelectedFieldServiceMeetingTerritory3");
            RaisePropertyChanged("SelectedFieldServiceMeetingNotes");
            SetFieldServiceMeetingAssignments();
        }
        /// <summary>
        /// Month mode rewrites all 42 cells; week mode only raises notices, and the fourteen slot
        /// getters rebuild their text when read.
        /// </summary>
        void UpdateDayText()
        {
            if (ScheduleFieldServiceByMonth)
            {
                UpdateMonthDisplay();
            }
            else
            {
                RaisePropertyChanged("MondayAM");
                RaisePropertyChanged("MondayPM");
                RaisePropertyChanged("TuesdayAM");
                RaisePropertyChanged("TuesdayPM");
                RaisePropertyChanged("WednesdayAM");
                RaisePropertyChanged("WednesdayPM");
                RaisePropertyChanged("ThursdayAM");
                RaisePropertyChanged("ThursdayPM");
                RaisePropertyChanged("FridayAM");
                RaisePropertyChanged("FridayPM");
                RaisePropertyChanged("SaturdayAM");
                RaisePropertyChanged("SaturdayPM");
                RaisePropertyChanged("SundayAM");
                RaisePropertyChanged("SundayPM");
            }
        }
        /// <summary>
        /// Lays the month out Monday-first: DayOfWeek counts Sunday as 0, so Sunday maps to offset
        /// 6 and other days to DayOfWeek minus 1. Example: a 31-day month starting on Saturday gets
        /// offset 5 and fills cells 5 to 35, so cell 35 is used and HideLastRow turns false.
        /// </summary>
        void UpdateMonthDisplay()
        {
            int firstWeekday = (int)SelectedMonth.DayOfWeek;
            if (firstWeekday == 0)
            {
                firstWeekday = 6;
            }
            else
            {
                firstWeekday = firstWeekday - 1;
            }

            int totalDaysInMonth = System.DateTime.DaysInMonth(SelectedMonth.Year, SelectedMonth.Month);
            int day = 1;

            for(int i= 0; i < 42; i++)
            {
                if (i >= firstWeekday && day <= totalDaysInMonth)
                {
                    FieldServiceScheduleByMonthDays[i].Day = day;
                    FieldServiceScheduleByMonthDays[i].DayText = GetFieldServiceMeetingDisplay(new System.DateTime(SelectedMonth.Year, SelectedMonth.Month, day));
                    day += 1;
                }
                else
                {
                    FieldServiceScheduleByMonthDays[i].Day = null;
                    FieldServiceScheduleByMonthDays[i].DayText = "";
                }
            }
            RaisePropertyChanged("HideLastRow");
        }
        /// <summary>
        /// Builds picker rows from the conductor or custom-assignment people list, keeping people
        /// whose first, last or display name contains the search text, ignoring case. Each row
        /// carries the away warning for the selected meeting's date and time, and a non-blank
        /// warning also marks the row Away. The final sort also places the person with the circuit
        /// overseer ID after everyone else.
        /// </summary>
        void CreatePersonDisplayList()
        {
            PersonDisplayList.Clear();

            var people = new List<Person>();
            if (selectedAssignmentType == AssignmentTypes.FieldServiceConductor)
            {
                people = _nwsDataObject.PersonListFieldServiceConductors;
            }
            else
            {
                people = _nwsDataObject.PersonListFieldServiceCustomAssignment;
            }

            foreach (var person in people)
            {
                if (string.IsNullOrWhiteSpace(SearchPersonNameText) || person.FirstName.ToLower().Contains(SearchPersonNameText.ToLower()) || person.LastName.ToLower().Contains(SearchPersonNameText.ToLower()) || person.DisplayName.ToLower().Contains(SearchPersonNameText.ToLower()))
                {
                    string warningText = HelperMethods.GetAwayWarningText(_nwsDataObject, person, SelectedFieldServiceMeeting.DateAndTime);
                    System.DateTime? tempDate = null;
                    // Finds the person's latest assignment of the same type on the same weekday as
                    // the selected meeting. Only assignments linked to a field service meeting are
                    // counted.
                    var mostRecentAssignment = _nwsDataObject.AssignmentsList.Where(x => x.UserID == person.PersonID && x.Type == selectedAssignmentType && x.Date.DayOfWeek == SelectedFieldServiceMeeting.DateAndTime.DayOfWeek && _nwsDataObject.FieldServiceMeetings.Any(y => y.ID == x.FieldServiceMeetingID)).OrderByDescending(x => x.Date).FirstOrDefault();
                    if (mostRecentAssignment != null)
                    {
                        tempDate = mostRecentAssignment.Date;
                    }
                    SelectUserAssignment personDisplay = new SelectUserAssignment()
                    {
                        PersonID = person.PersonID,
                        FirstName = person.FirstName,
                        LastName = person.LastName,
                        WarningText = warningText,
                        Away = !string.IsNullOrWhiteSpace(warningText),
                        RecentThisAssignment = tempDate
                    };
                    PersonDisplayList.Add(personDisplay);
                }
            }
            //Sort people by date of the most recent assignment, people without assignments first.
            PersonDisplayList = PersonDisplayList.OrderBy(x => x.PersonID == ProgramConstants.PERSON_ID_CIRCUIT_OVERSEER).ThenBy(x => x.RecentThisAssignment).ToList();
        }
    }
}
