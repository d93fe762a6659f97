/*
 * Drives a field service schedule screen that shows either one Monday-to-Sunday week split into
 * morning and afternoon cells, or a month grid of 42 day cells, depending on a shared setting.
 * Every change of month, week, date, part of day or meeting detail writes straight into the
 * congregation data object and then rebuilds the display text through RefreshSchedule or
 * RefreshMonthSchedule, while LoadFieldServiceMeetings reloads the editable list for the selected
 * date and half day. Commands move between periods, add, duplicate, copy, paste and remove
 * meetings, save and load templates, copy a week into a circuit overseer visit, and pick a
 * conductor or custom assignee through a shared person list whose filter follows the search text.
 * Selection state is kept in fields that feed each other. Setting SelectedDate or
 * SelectedTimeCategory reloads meetings. Choosing a meeting fills the time and group editors, with
 * the group change handler detached while they are refilled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;

namespace PublicSpeakerSharing
{
    sealed partial class FieldServiceScheduleViewModel2 : ObservableObject
    {
        /// <summary>
        /// Holds the settings, meetings, templates, locations, people, territories and ProgramUI
        /// strings that every property and command reads and writes; this class itself keeps only
        /// selection and display state on top of it.
        /// </summary>
        private readonly CongregationDataViewModel congregationData;

        /// <summary>
        /// Set by SelectConductor or SelectCustom before the person list is built, and read by
        /// LoadSelectUserList and CreateSelectUserAssignment to pick the candidate list and the
        /// assignment type whose history is checked; it raises no change notification.
        /// </summary>
        private NWS_Desktop.UI_Objects.Enums.AssignmentTypes selectUserAssignmentType;
        /// <summary>
        /// The 42 cells of the month grid (six rows of seven, Monday first); the constructor
        /// creates them once and RefreshMonthSchedule rewrites their Day and DayText in place
        /// rather than replacing the list.
        /// </summary>
        private System.Collections.Generic.List<DayViewModel> fieldServiceScheduleByMonthDays = new System.Collections.Generic.List<DayViewModel>();
        /// <summary>
        /// Mondays that start each week the weekly view can show; its first and last entries bound
        /// the previous and next commands and the weeks a template may fill.
        /// </summary>
        private System.Collections.Generic.List<System.DateTime> weeksList = new System.Collections.Generic.List<System.DateTime>();
        private System.DateTime selectedMonth;
        private System.DateTime selectedWeek;
        private System.DateTime selectedDate;
        private NWS_Desktop.UI_Objects.Enums.DayPart selectedTimeCategory;
        /// <summary>
        /// Number of weeks (1 to 8) or months (only 1 is offered) that a template load replaces,
        /// starting at the selected period.
        /// </summary>
        private int loadTemplatePeriods = 1;
        private NWS_Desktop.Models.FieldServiceTemplate selectedTemplate;
        private string newTemplateName = string.Empty;
        private System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.FieldServiceMeeting> fieldServiceMeetings;
        /// <summary>
        /// The meetings held by CopyAllFieldServiceMeetings until the next paste, which emptied
        /// this list again.
        /// </summary>
        private System.Collections.Generic.List<NWS_Desktop.Models.FieldServiceMeeting> copiedFieldServiceMeetings = new System.Collections.Generic.List<NWS_Desktop.Models.FieldServiceMeeting>();
        private NWS_Desktop.Models.FieldServiceMeeting selectedFieldServiceMeeting;
        private System.DateTime selectedFieldServiceMeetingTime;
        /// <summary>
        /// Groups ticked for the selected meeting; its CollectionChanged handler copies their IDs
        /// back to the meeting, so it is readonly and only its contents change.
        /// </summary>
        private readonly System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.FieldServiceGroup> selectedFieldServiceGroups = new System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.FieldServiceGroup>();
        private string selectUserViewTitle;

        /// <summary>
        /// Candidates shown in the person picker; SelectUserListView is rebuilt over each new list
        /// so the search filter applies to it.
        /// </summary>
        private System.Collections.Generic.List<NWS_Desktop.Models.SelectUserAssignment> selectUserList = new System.Collections.Generic.List<NWS_Desktop.Models.SelectUserAssignment>();
        private NWS_Desktop.Models.SelectUserAssignment selectedUser;
        private string selectUserSearchText = string.Empty;
        private System.ComponentModel.ICollectionView selectUserListView;
        private string customUserName = string.Empty;
        private NWS_Desktop.UI_Objects.Enums.AssignToTypes selectedAssignToType;

        private NWS_Desktop.Models.FieldServiceLocation selectedLocation;

        /// <summary>
        /// Display text for the fourteen cells of the weekly view, one per day and half day,
        /// written only by RefreshSchedule.
        /// </summary>
        private string mondayAM = string.Empty;
        private string mondayPM = string.Empty;
        private string tuesdayAM = string.Empty;
        private string tuesdayPM = string.Empty;
        private string wednesdayAM = string.Empty;
        private string wednesdayPM = string.Empty;
        private string thursdayAM = string.Empty;
        private string thursdayPM = string.Empty;
        private string fridayAM = string.Empty;
        private string fridayPM = string.Empty;
        private string saturdayAM = string.Empty;
        private string saturdayPM = string.Empty;
        private string sundayAM = string.Empty;
        private string sundayPM = string.Empty;

        /// <summary>
        /// Builds the grid cells and the range of weeks, hooks the group handler, then selects
        /// today's week and this month, which also fills the schedule and the meeting list through
        /// the setters.
        /// </summary>
        public FieldServiceScheduleViewModel2(CongregationDataViewModel congregationData)
        {
            this.congregationData = congregationData;

            // Always 42 cells, enough for a 31-day month that starts on a Sunday and so spills
            // into a sixth row.
            for (int i = 1; i <= 42; i++)
            {
                FieldServiceScheduleByMonthDays.Add(new DayViewModel());
            }

            // The week range runs from the previous month to before the first of the month four
            // months ahead; for a date of 15 March it starts at the Monday that GetNextWeekday
            // returns for 1 February and stops before 1 July.
            DateTime dateTime = DateTime.Now;
            var date_abs = dateTime.Date.AddMonths(-1);
            dateTime = DateTime.Now;
            var date_abe = dateTime.Date.AddMonths(4);

            // Each step adds 7 days, so every entry keeps the weekday of this first date, and the
            // week commands depend on that to treat SelectedWeek as a Monday.
            DateTime dateTime1 = HelperMethods.GetNextWeekday(new DateTime(date_abs.Year, date_abs.Month, 1), DayOfWeek.Monday);
            for (DateTime date = dateTime1; date < new DateTime(date_abe.Year, date_abe.Month, 1); date = date.AddDays(7))
            {
                this.WeeksList.Add(date);
            }

            // Hooked before SelectedWeek is set so that group edits made after the first load are
            // written back to the selected meeting.
            this.SelectedFieldServiceGroups.CollectionChanged += SelectedFieldServiceGroups_CollectionChanged;

            // Picks the week whose seven days contain today, that is the entry with Monday on or
            // before today and today before Monday plus 7.
            this.SelectedWeek = WeeksList.FirstOrDefault(by => DateTime.Now.Date >= by.Date && DateTime.Now.Date < by.Date.AddDays(7));
            DateTime dateTime2 = DateTime.Now;
            int year = dateTime2.Year;
            dateTime2 = DateTime.Now;
            // The field still holds default(DateTime) here, so this assignment always runs the
            // setter, which loads meetings and, in month mode, fills the grid.
            this.SelectedMonth = new DateTime(year, dateTime2.Month, 1);
        }
        #region For Schedule by months
        /// <summary>
        /// Reads and writes the shared setting directly, so switching modes here changes the mode
        /// for every other reader of the settings.
        /// </summary>
        public bool ScheduleFieldServiceByMonth
        {
            get
            {
                return this.congregationData.Settings.ScheduleFieldServiceByMonth;
            }
            set
            {
                if (this.congregationData.Settings.ScheduleFieldServiceByMonth != value)
                {
                    this.congregationData.Settings.ScheduleFieldServiceByMonth = value;
                    RaisePropertyChanged("ScheduleFieldServiceByMonth");
                    RaisePropertyChanged("DisplayDate");
                    // The schedule is rebuilt for the new mode before ResetSelection moves
                    // SelectedDate to the start of the current month or week and clears the
                    // meeting and template choices.
                    this.RefreshSchedule();
                    this.ResetSelection();
                }
            }
        }

        public List<DayViewModel> FieldServiceScheduleByMonthDays
        {
            get
            {
                return this.fieldServiceScheduleByMonthDays;
            }
            set
            {
                if (this.fieldServiceScheduleByMonthDays != value)
                {
                    this.fieldServiceScheduleByMonthDays = value;
                    RaisePropertyChanged("FieldServiceScheduleByMonthDays");
                }
            }
        }

        /// <summary>
        /// Cell 35 is the first cell of the sixth row; when it has no day the whole row is empty,
        /// so a 30-day month starting on a Monday fills cells 0 to 29 and hides the row, while a
        /// 31-day month starting on a Saturday puts day 31 into cell 35 and keeps it.
        /// </summary>
        public bool HideLastRow
        {
            get
            {
                return !this.FieldServiceScheduleByMonthDays[35].Day.HasValue;
            }
        }

        public List<DateTime> WeeksList
        {
            get
            {
                return this.weeksList;
            }
            set
            {
                if (this.weeksList != value)
                {
                    this.weeksList = value;
                    RaisePropertyChanged("WeeksList");
                }
            }
        }

        public DateTime SelectedMonth
        {
            get
            {
                return this.selectedMonth;
            }
            set
            {
                if (this.selectedMonth != value)
                {
                    this.selectedMonth = value;
                    RaisePropertyChanged("SelectedMonth");

                    // The month grid is only rebuilt in month mode; in week mode changing the
                    // month just reloads the meeting list for the unchanged date.
                    if (this.ScheduleFieldServiceByMonth)
                        this.RefreshMonthSchedule();
                    this.LoadFieldServiceMeetings();

                    RaisePropertyChanged("DisplayDate");
                }
            }
        }

        public DateTime SelectedWeek
        {
            get
            {
                return this.selectedWeek;
            }
            set
            {
                if (this.selectedWeek != value)
                {
                    this.selectedWeek = value;
                    RaisePropertyChanged("SelectedWeek");

                    RaisePropertyChanged("DisplayDate");
                    // Raising PreviousPeriod makes the binding fetch a new command from the
                    // getter, so its CanExecute is checked again against the new week.
                    RaisePropertyChanged("PreviousPeriod");
                    // RefreshSchedule handles both modes, so the week view text or the month grid
                    // is redrawn for the new week.
                    this.RefreshSchedule();
                    this.LoadFieldServiceMeetings();
                }
            }
        }

        public DateTime SelectedDate
        {
            get
            {
                return this.selectedDate;
            }
            set
            {
                if (this.selectedDate != value)
                {
                    this.selectedDate = value;
                    RaisePropertyChanged("SelectedDate");

                    RaisePropertyChanged("DisplaySelectedDate");
                    // Every change of date reloads the meeting list, so a date shift in the period
                    // commands reloads it a second time after the period setter did.
                    this.LoadFieldServiceMeetings();
                }
            }
        }

        public string DisplayDate
        {
            get
            {
                // Month mode shows the month name and year; week mode shows the Monday-to-Sunday
                // range built from SelectedWeek and six days later.
                if (this.congregationData.Settings.ScheduleFieldServiceByMonth)
                    return this.SelectedMonth.ToString("MMMM yyyy", this.congregationData.ProgramLanguageCultureInfo);
                else
                    return HelperMethods.GetDateRangeString(this.SelectedWeek, this.SelectedWeek.Date.AddDays(6), this.congregationData.Settings.DateRangeFormat, this.congregationData.ProgramLanguageCultureInfo);
            }
        }

        public string DisplaySelectedDate
        {
            get
            {
                // default(DateTime) means no date is chosen; otherwise month mode shows weekday
                // and date, and week mode adds the name of the half day taken from TimeCategories
                // at the index of the DayPart value.
                if (this.SelectedDate != default(DateTime))
                {
                    if (this.congregationData.Settings.ScheduleFieldServiceByMonth)
                        return string.Concat(this.congregationData.ProgramLanguageCultureInfo.DateTimeFormat.GetDayName(this.SelectedDate.DayOfWeek), ": ", this.SelectedDate.ToString(this.congregationData.Settings.DateRangeFormat, this.congregationData.ProgramLanguageCultureInfo));
                    else
                        return string.Concat(this.congregationData.ProgramLanguageCultureInfo.DateTimeFormat.GetDayName(this.SelectedDate.DayOfWeek), " ", this.congregationData.ProgramUI.TimeCategories.ElementAtOrDefault((int)this.SelectedTimeCategory), ": ", this.SelectedDate.ToString(this.congregationData.Settings.DateRangeFormat, this.congregationData.ProgramLanguageCultureInfo));
                }
                else
                {
                    return this.congregationData.ProgramUI.NoDateSelected;
                }
            }
        }

        /// <summary>
        /// Morning or afternoon of SelectedDate; together they choose which meetings
        /// LoadFieldServiceMeetings lists and which default time a new meeting gets.
        /// </summary>
        public DayPart SelectedTimeCategory
        {
            get
            {
                return this.selectedTimeCategory;
            }
            set
            {
                if (this.selectedTimeCategory != value)
                {
                    this.selectedTimeCategory = value;
                    RaisePropertyChanged("SelectedTimeCategory");

                    RaisePropertyChanged("DisplaySelectedDate");
                    this.LoadFieldServiceMeetings();
                }
            }
        }
        #endregion

        /// <summary>
        /// True only in week mode and only when some circuit overseer visit event overlaps the
        /// selected week, as judged by IsEventInSelectedWeek.
        /// </summary>
        public bool ShowCopyToCOSchedule
        {
            get
            {
                return this.congregationData.CongregationEventsList.Any(IsEventInSelectedWeek) && !this.congregationData.Settings.ScheduleFieldServiceByMonth;
            }
        }

        #region Load Template
        /// <summary>
        /// Week mode offers 1 to 8 weeks to fill from a template; month mode offers only 1 month.
        /// </summary>
        public List<int> LoadTemplatePeriodsList
        {
            get
            {
                if (!this.ScheduleFieldServiceByMonth)
                    return Enumerable.Range(1, 8).ToList();
                else
                    return Enumerable.Range(1, 1).ToList();
            }
        }

        public string PeriodType
        {
            get
            {
                if (!this.ScheduleFieldServiceByMonth)
                    return this.congregationData.ProgramUI.Weeks;
                else
                    return this.congregationData.ProgramUI.Months;
            }
        }

        /// <summary>
        /// Lists only templates saved in the current mode (monthly or weekly), sorted by name, and
        /// is rebuilt on each read, so callers raise its name to refresh the list.
        /// </summary>
        public List<FieldServiceTemplate> FieldServiceTemplates
        {
            get
            {
                return this.congregationData.FieldServiceTemplatesList.Where(MatchesTemplateMode).OrderBy(a => a.Name).ToList();
            }
        }

        public int LoadTemplatePeriods
        {
            get
            {
                return this.loadTemplatePeriods;
            }
            set
            {
                if (this.loadTemplatePeriods != value)
                {
                    this.loadTemplatePeriods = value;
                    RaisePropertyChanged("LoadTemplatePeriods");
                }
            }
        }

        public FieldServiceTemplate SelectedTemplate
        {
            get
            {
                return this.selectedTemplate;
            }
            set
            {
                if (this.selectedTemplate != value)
                {
                    this.selectedTemplate = value;
                    RaisePropertyChanged("SelectedTemplate");
                }
            }
        }

        public string NewTemplateName
        {
            get
            {
                return this.newTemplateName;
            }
            set
            {
                if (this.newTemplateName != value)
                {
                    this.newTemplateName = value;
                    RaisePropertyChanged("NewTemplateName");
                }
            }
        }
        #endregion

        #region Field Service Meeting
        /// <summary>
        /// Reloads the meetings shown for the selected date and part of the day (AM before noon,
        /// PM from noon), in time order.
        /// </summary>
        private void LoadFieldServiceMeetings()
        {
            // The two boolean tests must agree: with AM selected a meeting at 11:59 gives true and
            // true and stays, one at 12:00 gives false and true and is dropped; with PM selected
            // the same comparison keeps only hours 12 and later.
            this.FieldServiceMeetings = new ObservableCollection<NWS_Desktop.Models.FieldServiceMeeting>(this.congregationData.FieldServiceMeetingsList
                .Where(m => m.DateAndTime.Date == this.SelectedDate.Date && (m.DateAndTime.Hour < 12) == (this.SelectedTimeCategory == NWS_Desktop.UI_Objects.Enums.DayPart.AM))
                .OrderBy(m => m.DateAndTime));
        }

        /// <summary>
        /// Replaced by a new collection on each load rather than edited, so bindings get a fresh
        /// list and the current meeting selection is left as it was.
        /// </summary>
        public ObservableCollection<NWS_Desktop.Models.FieldServiceMeeting> FieldServiceMeetings
        {
            get
            {
                return this.fieldServiceMeetings;
            }
            set
            {
                if (this.fieldServiceMeetings != value)
                {
                    this.fieldServiceMeetings = value;
                    RaisePropertyChanged("FieldServiceMeetings");
                }
            }
        }

        /// <summary>
        /// Holds the same meeting objects as the list they were copied from; pasting creates new
        /// meetings from them rather than moving these.
        /// </summary>
        public List<NWS_Desktop.Models.FieldServiceMeeting> CopiedFieldServiceMeetings
        {
            get
            {
                return this.copiedFieldServiceMeetings;
            }
            set
            {
                if (this.copiedFieldServiceMeetings != value)
                {
                    this.copiedFieldServiceMeetings = value;
                    RaisePropertyChanged("CopiedFieldServiceMeetings");
                }
            }
        }

        public FieldServiceMeeting SelectedFieldServiceMeeting
        {
            get
            {
                return this.selectedFieldServiceMeeting;
            }
            set
            {
                if (this.selectedFieldServiceMeeting != value)
                {
                    this.selectedFieldServiceMeeting = value;
                    RaisePropertyChanged("SelectedFieldServiceMeeting");
                    RaisePropertyChanged("IsFieldServiceMeetingSelected");

                    // Refreshes the time, groups and other editor fields so they show the newly
                    // chosen meeting.
                    this.RefreshSelectedFieldServiceMeeting();
                }
            }
        }

        public bool IsFieldServiceMeetingSelected
        {
            get
            {
                return this.SelectedFieldServiceMeeting != null;
            }
        }

        /// <summary>
        /// Resolves the conductor ID through GetPersonLabel with a surname-first name format; empty
        /// when no meeting is selected.
        /// </summary>
        public string SelectedFieldServiceMeetingConductorName
        {
            get
            {
                if (this.SelectedFieldServiceMeeting == null)
                    return string.Empty;

                return this.congregationData.GetPersonLabel(this.SelectedFieldServiceMeeting.ConductorPersonID, NameFormat.SECONDLASTNAMEFIRSTNAME, false);
            }
        }

        public string SelectedFieldServiceMeetingCustomName
        {
            get
            {
                if (this.SelectedFieldServiceMeeting == null)
                    return string.Empty;

                return this.congregationData.GetPersonLabel(this.SelectedFieldServiceMeeting.CustomAssignmentPersonID, NameFormat.SECONDLASTNAMEFIRSTNAME, false);
            }
        }

        /// <summary>
        /// Holds the whole DateTime of the selected meeting, but only its hour and minute are
        /// written back, so the meeting keeps its date.
        /// </summary>
        public DateTime SelectedFieldServiceMeetingTime
        {
            get
            {
                return this.selectedFieldServiceMeetingTime;
            }
            set
            {
                if (this.selectedFieldServiceMeetingTime != value)
                {
                    this.selectedFieldServiceMeetingTime = value;
                    RaisePropertyChanged("SelectedFieldServiceMeetingTime");

                    if (this.SelectedFieldServiceMeeting != null)
                    {
                        // The meeting is only rewritten when hour or minute differ;
                        // RefreshSelectedFieldServiceMeeting sets this property from the meeting
                        // itself, which passes this test unchanged but still reaches
                        // RefreshSchedule below.
                        if (this.SelectedFieldServiceMeeting.DateAndTime.Hour != value.Hour || this.SelectedFieldServiceMeeting.DateAndTime.Minute != value.Minute)
                            this.SelectedFieldServiceMeeting.DateAndTime = HelperMethods.ChangeTime(this.SelectedFieldServiceMeeting.DateAndTime, value.Hour, value.Minute, 0, 0);
                    }

                    this.RefreshSchedule();
                }
            }
        }

        public ObservableCollection<FieldServiceGroup> SelectedFieldServiceGroups
        {
            get
            {
                return this.selectedFieldServiceGroups;
            }
        }

        /// <summary>
        /// Replaces the meeting's group ID list with the IDs of the groups now ticked, then redraws
        /// the schedule; RefreshSelectedFieldServiceMeeting detaches this handler while it clears
        /// and refills the collection, so that refill does not write an empty list back to the
        /// meeting.
        /// </summary>
        private void SelectedFieldServiceGroups_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (this.SelectedFieldServiceMeeting != null)
            {
                this.SelectedFieldServiceMeeting.FieldServiceGroupIDs = new ObservableCollection<int>(this.SelectedFieldServiceGroups.Select(a => a.ID));
            }

            this.RefreshSchedule();
        }

        /// <summary>
        /// Looks the location up by the meeting's LocationID; the setter ignores null and unchanged
        /// values, so it cannot clear a location (ClearLocation does that).
        /// </summary>
        public FieldServiceLocation SelectedFieldServiceMeetingLocation
        {
            get
            {
                if (this.SelectedFieldServiceMeeting == null)
                    return null;

                return this.congregationData.FieldServiceLocationsList.FirstOrDefault(a => a.ID == this.SelectedFieldServiceMeeting.LocationID);
            }
            set
            {
                if (this.SelectedFieldServiceMeeting != null && value != null && this.SelectedFieldServiceMeeting.LocationID != value.ID)
                {
                    this.SelectedFieldServiceMeeting.LocationID = value.ID;
                    RaisePropertyChanged("SelectedFieldServiceMeetingLocation");
                    this.RefreshSchedule();
                }
            }
        }

        /// <summary>
        /// Only one choice, Person, is built here.
        /// </summary>
        public List<AssignToTypeItem> SelectUserAssignToTypes
        {
            get
            {
                return new List<AssignToTypeItem>() { new AssignToTypeItem() { Type = AssignToTypes.Person, Text = this.congregationData.ProgramUI.Person } };
            }
        }

        public string SelectUserViewTitle
        {
            get
            {
                return this.selectUserViewTitle;
            }
            set
            {
                if (this.selectUserViewTitle != value)
                {
                    this.selectUserViewTitle = value;
                    RaisePropertyChanged("SelectUserViewTitle");
                }
            }
        }

        public List<NWS_Desktop.Models.SelectUserAssignment> SelectUserList
        {
            get
            {
                return this.selectUserList;
            }
            set
            {
                if (this.selectUserList != value)
                {
                    this.selectUserList = value;
                    RaisePropertyChanged("SelectUserList");
                }
            }
        }

        public NWS_Desktop.Models.SelectUserAssignment SelectedUser
        {
            get
            {
                return this.selectedUser;
            }
            set
            {
                if (this.selectedUser != value)
                {
                    this.selectedUser = value;
                    RaisePropertyChanged("SelectedUser");
                }
            }
        }

        /// <summary>
        /// Each new search text reruns FilterSelectUser over the current view; before the first
        /// list load the view is null and nothing is filtered.
        /// </summary>
        public string SelectUserSearchText
        {
            get
            {
                return this.selectUserSearchText;
            }
            set
            {
                if (this.selectUserSearchText != value)
                {
                    this.selectUserSearchText = value;
                    RaisePropertyChanged("SelectUserSearchText");

                    this.SelectUserListView?.Refresh();
                }
            }
        }

        /// <summary>
        /// Set only by LoadSelectUserList, which builds a new view over each new SelectUserList.
        /// </summary>
        public System.ComponentModel.ICollectionView SelectUserListView
        {
            get
            {
                return this.selectUserListView;
            }
            private set
            {
                this.selectUserListView = value;
            }
        }

        public string CustomUserName
        {
            get
            {
                return this.customUserName;
            }
            set
            {
                if (this.customUserName != value)
                {
                    this.customUserName = value;
                    RaisePropertyChanged("CustomUserName");
                }
            }
        }

        public NWS_Desktop.UI_Objects.Enums.AssignToTypes SelectedAssignToType
        {
            get
            {
                return this.selectedAssignToType;
            }
            set
            {
                // Changing the assign-to type reloads the candidate list, so SelectConductor and
                // SelectCustom load it once here when the type changes and again by their own
                // call.
                if (this.selectedAssignToType != value)
                {
                    this.selectedAssignToType = value;
                    RaisePropertyChanged("SelectedAssignToType");
                    RaisePropertyChanged("IsPersonSelected");
                    RaisePropertyChanged("IsFreeTextSelected");

                    this.LoadSelectUserList();
                }
            }
        }

        public bool IsFreeTextSelected
        {
            get
            {
                return false;
            }
        }

        public bool IsPersonSelected
        {
            get
            {
                return this.SelectedAssignToType == AssignToTypes.Person;
            }
        }

        /// <summary>
        /// Territory 1 is found by IsTerritory1, which reads SelectedFieldServiceMeeting; the null
        /// check above is what lets that predicate run.
        /// </summary>
        public NWS_Desktop.Models.Territory SelectedFieldServiceMeetingTerritory
        {
            get
            {
                if (this.SelectedFieldServiceMeeting == null)
                    return null;

                return this.congregationData.TerritoriesList.FirstOrDefault(IsTerritory1);
            }
            set
            {
                if (this.SelectedFieldServiceMeeting != null)
                {
                    // The new territory's ID replaces the old one and the schedule text is
                    // redrawn; the same pattern holds for territories 2 and 3 below.
                    if (this.SelectedFieldServiceMeeting.TerritoryID1 != value.ID)
                    {
                        this.SelectedFieldServiceMeeting.TerritoryID1 = value.ID;
                        RaisePropertyChanged("SelectedFieldServiceMeetingTerritory");
                        this.RefreshSchedule();
                    }
                }
            }
        }

        public NWS_Desktop.Models.Territory SelectedFieldServiceMeetingTerritory2
        {
            get
            {
                if (this.SelectedFieldServiceMeeting == null)
                    return null;

                return this.congregationData.TerritoriesList.FirstOrDefault(a => a.ID == this.SelectedFieldServiceMeeting.TerritoryID2);
            }
            set
            {
                if (this.SelectedFieldServiceMeeting != null)
                {
                    if (this.SelectedFieldServiceMeeting.TerritoryID2 != value.ID)
                    {
                        this.SelectedFieldServiceMeeting.TerritoryID2 = value.ID;
                        RaisePropertyChanged("SelectedFieldServiceMeetingTerritory2");
                        this.RefreshSchedule();
                    }
                }
            }
        }

        public NWS_Desktop.Models.Territory SelectedFieldServiceMeetingTerritory3
        {
            get
            {
                if (this.SelectedFieldServiceMeeting == null)
                    return null;

                return this.congregationData.TerritoriesList.FirstOrDefault(IsTerritory3);
            }
            set
            {
                if (this.SelectedFieldServiceMeeting != null)
                {
                    if (this.SelectedFieldServiceMeeting.TerritoryID3 != value.ID)
                    {
                        this.SelectedFieldServiceMeeting.TerritoryID3 = value.ID;
                        RaisePropertyChanged("SelectedFieldServiceMeetingTerritory3");
                        this.RefreshSchedule();
                    }
                }
            }
        }

        /// <summary>
        /// Notes are written to the meeting as they change, and each change redraws the schedule
        /// text.
        /// </summary>
        public string SelectedFieldServiceMeetingNotes
        {
            get
            {
                if (this.SelectedFieldServiceMeeting == null)
                    return string.Empty;

                return this.SelectedFieldServiceMeeting.Notes;
            }
            set
            {
                if (this.SelectedFieldServiceMeeting != null)
                {
                    if (this.SelectedFieldServiceMeeting.Notes != value)
                    {
                        this.SelectedFieldServiceMeeting.Notes = value;
                        RaisePropertyChanged("SelectedFieldServiceMeetingNotes");
                        this.RefreshSchedule();
                    }
                }
            }
        }

        /// <summary>
        /// DayNames is indexed from Sunday as 0, which matches the DayOfWeek values; these names
        /// use the congregation culture, while the date texts above use the program culture.
        /// </summary>
        public string Monday
        {
            get
            {
                return this.congregationData.CongregationLanguageCultureInfo.DateTimeFormat.DayNames.ElementAtOrDefault((int)DayOfWeek.Monday);
            }
        }

        public string Tuesday
        {
            get
            {
                return this.congregationData.CongregationLanguageCultureInfo.DateTimeFormat.DayNames.ElementAtOrDefault((int)DayOfWeek.Tuesday);
            }
        }

        public string Wednesday
        {
            get
            {
                return this.congregationData.CongregationLanguageCultureInfo.DateTimeFormat.DayNames.ElementAtOrDefault((int)DayOfWeek.Wednesday);
            }
        }

        public string Thursday
        {
            get
            {
                return this.congregationData.CongregationLanguageCultureInfo.DateTimeFormat.DayNames.ElementAtOrDefault((int)DayOfWeek.Thursday);
            }
        }

        public string Friday
        {
            get
            {
                return this.congregationData.CongregationLanguageCultureInfo.DateTimeFormat.DayNames.ElementAtOrDefault((int)DayOfWeek.Friday);
            }
        }

        public string Saturday
        {
            get
            {
                return this.congregationData.CongregationLanguageCultureInfo.DateTimeFormat.DayNames.ElementAtOrDefault((int)DayOfWeek.Saturday);
            }
        }

        public string Sunday
        {
            get
            {
                return this.congregationData.CongregationLanguageCultureInfo.DateTimeFormat.DayNames.ElementAtOrDefault((int)DayOfWeek.Sunday);
            }
        }

        /// <summary>
        /// The fourteen cell properties below only store text and raise a change when it differs,
        /// so RefreshSchedule can set all of them and only changed cells update.
        /// </summary>
        public string MondayAM
        {
            get
            {
                return this.mondayAM;
            }
            set
            {
                if (this.mondayAM != value)
                {
                    this.mondayAM = value;
                    RaisePropertyChanged("MondayAM");
                }
            }
        }

        public string MondayPM
        {
            get
            {
                return this.mondayPM;
            }
            set
            {
                if (this.mondayPM != value)
                {
                    this.mondayPM = value;
                    RaisePropertyChanged("MondayPM");
                }
            }
        }

        public string TuesdayAM
        {
            get
            {
                return this.tuesdayAM;
            }
            set
            {
                if (this.tuesdayAM != value)
                {
                    this.tuesdayAM = value;
                    RaisePropertyChanged("TuesdayAM");
                }
            }
        }

        public string TuesdayPM
        {
            get
            {
                return this.tuesdayPM;
            }
            set
            {
                if (this.tuesdayPM != value)
                {
                    this.tuesdayPM = value;
                    RaisePropertyChanged("TuesdayPM");
                }
            }
        }

        public string WednesdayAM
        {
            get
            {
                return this.wednesdayAM;
            }
            set
            {
                if (this.wednesdayAM != value)
                {
                    this.wednesdayAM = value;
                    RaisePropertyChanged("WednesdayAM");
                }
            }
        }

        public string WednesdayPM
        {
            get
            {
                return this.wednesdayPM;
            }
            set
            {
                if (this.wednesdayPM != value)
                {
                    this.wednesdayPM = value;
                    RaisePropertyChanged("WednesdayPM");
                }
            }
        }

        public string ThursdayAM
        {
            get
            {
                return this.thursdayAM;
            }
            set
            {
                if (this.thursdayAM != value)
                {
                    this.thursdayAM = value;
                    RaisePropertyChanged("ThursdayAM");
                }
            }
        }

        public string ThursdayPM
        {
            get
            {
                return this.thursdayPM;
            }
            set
            {
                if (this.thursdayPM != value)
                {
                    this.thursdayPM = value;
                    RaisePropertyChanged("ThursdayPM");
                }
            }
        }

        public string FridayAM
        {
            get
            {
                return this.fridayAM;
            }
            set
            {
                if (this.fridayAM != value)
                {
                    this.fridayAM = value;
                    RaisePropertyChanged("FridayAM");
                }
            }
        }

        public string FridayPM
        {
            get
            {
                return this.fridayPM;
            }
            set
            {
                if (this.fridayPM != value)
                {
                    this.fridayPM = value;
                    RaisePropertyChanged("FridayPM");
                }
            }
        }

        public string SaturdayAM
        {
            get
            {
                return this.saturdayAM;
            }
            set
            {
                if (this.saturdayAM != value)
                {
                    this.saturdayAM = value;
                    RaisePropertyChanged("SaturdayAM");
                }
            }
        }

        public string SaturdayPM
        {
            get
            {
                return this.saturdayPM;
            }
            set
            {
                if (this.saturdayPM != value)
                {
                    this.saturdayPM = value;
                    RaisePropertyChanged("SaturdayPM");
                }
            }
        }

        public string SundayAM
        {
            get
            {
                return this.sundayAM;
            }
            set
            {
                if (this.sundayAM != value)
                {
                    this.sundayAM = value;
                    RaisePropertyChanged("SundayAM");
                }
            }
        }

        public string SundayPM
        {
            get
            {
                return this.sundayPM;
            }
            set
            {
                if (this.sundayPM != value)
                {
                    this.sundayPM = value;
                    RaisePropertyChanged("SundayPM");
                }
            }
        }
        #endregion

        #region Commands
        #region Create/Duplicate/Remove
        /// <summary>
        /// Each read builds a new RelayCommand around the same two methods; the week setter raises
        /// this name so the button state is checked again.
        /// </summary>
        public ICommand PreviousPeriod
        {
            get
            {
                return new RelayCommand(this.GoToPreviousPeriod, this.CanGoToPreviousPeriod);
            }
        }

        private bool CanGoToPreviousPeriod()
        {
            // Month mode may go back while the selected month is after the first of last month,
            // and forward while it is before the first of the month three ahead; in March that
            // allows February to June. Week mode is bounded by the first and last entries of
            // WeeksList.
            if ((this.congregationData.Settings.ScheduleFieldServiceByMonth && this.SelectedMonth > new DateTime(DateTime.Now.AddMonths(-1).Year, DateTime.Now.AddMonths(-1).Month, 1)) || (!this.congregationData.Settings.ScheduleFieldServiceByMonth && this.SelectedWeek != this.WeeksList.First()))
                return true;
            else
                return false;
        }

        private void GoToPreviousPeriod()
        {
            if (this.congregationData.Settings.ScheduleFieldServiceByMonth)
            {
                // The month is changed before the date, so the meeting list is loaded once with
                // the old date and again after the date moves.
                this.SelectedMonth = this.SelectedMonth.AddMonths(-1);

                // Shifting by a month keeps the day when it exists; AddMonths clamps it otherwise,
                // so 31 March becomes 28 or 29 February.
                if (this.SelectedDate != DateTime.MinValue)
                    this.SelectedDate = this.SelectedDate.AddMonths(-1);
            }
            else
            {
                // Moving by seven days keeps the selected weekday, so the same cell of the new
                // week stays selected.
                this.SelectedWeek = this.SelectedWeek.AddDays(-7);

                if (this.SelectedDate != DateTime.MinValue)
                    this.SelectedDate = this.SelectedDate.AddDays(-7);
            }
        }

        public ICommand NextPeriod
        {
            get
            {
                return new RelayCommand(this.GoToNextPeriod, this.CanGoToNextPeriod);
            }
        }

        private bool CanGoToNextPeriod()
        {
            if ((this.congregationData.Settings.ScheduleFieldServiceByMonth && this.SelectedMonth < new DateTime(DateTime.Now.AddMonths(3).Year, DateTime.Now.AddMonths(3).Month, 1)) || (!this.congregationData.Settings.ScheduleFieldServiceByMonth && this.SelectedWeek != this.WeeksList.Last()))
                return true;
            else
                return false;
        }

        private void GoToNextPeriod()
        {
            if (this.congregationData.Settings.ScheduleFieldServiceByMonth)
            {
                this.SelectedMonth = this.SelectedMonth.AddMonths(1);
                // As when going back, SelectedDate is only shifted when a date is selected.
                if (this.SelectedDate != DateTime.MinValue)
                    this.SelectedDate = this.SelectedDate.AddMonths(1);
            }
            else
            {
                // The week moves before the date for the same reason as in GoToPreviousPeriod:
                // both setters reload meetings.
                this.SelectedWeek = this.SelectedWeek.AddDays(7);
                if (this.SelectedDate != DateTime.MinValue)
                    this.SelectedDate = this.SelectedDate.AddDays(7);
            }
        }

        public ICommand CopyToCOSchedule
        {
            get
            {
                return new RelayCommand(this.CopyToCOScheduleExecute, this.CanCopyToCOSchedule);
            }
        }

        private bool CanCopyToCOSchedule()
        {
            return this.SelectedWeek != null ? true : false;
        }

        /// <summary>
        /// After confirmation, replaces the field service activities of the overlapping visit event
        /// with one activity per field service meeting inside the event's start and end dates, then
        /// shows a completed message even when no event was found.
        /// </summary>
        private void CopyToCOScheduleExecute()
        {
            var dialog = new DetailMessageDialog(this.congregationData.ProgramUI.AreYouSure, this.congregationData.ProgramUI.ExistingCOVisitFieldServiceActivitiesWillBeReplaced)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }; 
            
            var result = dialog.ShowDialog();
            
            if (result != null && result.Value)
            {
                // Only events with an end date qualify here, because the range filters below read
                // EndDate.Value.
                var sWeek = this.congregationData.CongregationEventsList.FirstOrDefault(IsCompletedEventInSelectedWeek);

                if (sWeek != null)
                {
                    // ToList takes a snapshot first so deletions do not change the sequence being
                    // enumerated; only activities of this event, of field service type and within
                    // the event dates are removed.
                    foreach (COVisitActivity i in this.congregationData.COVisitActivitiesList.Where(a => a.EventID == sWeek.ID && a.Type == COVisitActivityTypes.FieldService && a.DateAndTime.Date >= sWeek.StartDate.Value.Date && a.DateAndTime.Date <= sWeek.EndDate.Value.Date).ToList())
                    {
                        this.congregationData.DeleteVisitActivity(i.ID);
                    }

                    // Meetings are chosen by date alone within the event's start and end days, so
                    // a visit of Tuesday to Sunday copies the meetings of those six days.
                    foreach (FieldServiceMeeting i in this.congregationData.FieldServiceMeetingsList.Where(a => a.DateAndTime.Date >= sWeek.StartDate.Value.Date && a.DateAndTime.Date <= sWeek.EndDate.Value.Date))
                    {
                        COVisitActivity cVisitActivity = new COVisitActivity()
                        {
                            ID = this.congregationData.GenerateUniqueVisitActivityId(),
                            EventID = sWeek.ID,
                            DateAndTime = i.DateAndTime,
                            Type = COVisitActivityTypes.FieldService,
                            TimeCategory = i.DateAndTime.Hour < 12 ? COVisitTimeCategories.Morning : COVisitTimeCategories.Afternoon,
                            LocationID = i.LocationID,
                            Notes = i.Notes
                        };

                        // SetExpiryDate is called on each activity before it is saved.
                        cVisitActivity.SetExpiryDate();

                        this.congregationData.SaveVisitActivity(cVisitActivity, false);
                    }
                }

                var dialog1 = new MessageDialog2(this.congregationData.ProgramUI.Completed)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                };

                dialog1.ShowDialog();
            }
        }

        #region Load Template
        public ICommand OpenLoadTemplate
        {
            get
            {
                // The command can run only with a template selected, which the log data methods
                // below that read SelectedTemplate.ID rely on.
                return new RelayCommand(this.LoadTemplateExecute, () => { return this.SelectedTemplate != null; });
            }
        }

        /// <summary>
        /// In a logged operation, confirms through a dialog, deletes the meetings of the target
        /// range, then recreates the template's meetings there; month mode maps them by weekday and
        /// week of month, week mode by weekday offset from Monday, and every outcome is logged.
        /// </summary>
        private void LoadTemplateExecute()
        {
            using (DiagnosticLogHelper.BeginOperation("FieldService.LoadTemplate.Execute", new Func<object>(this.LoadTemplateLogData)))
            {
                // A monthly template with no meetings is logged as skipped and no dialog opens; a
                // weekly template with no meetings still opens the dialog.
                if (this.ScheduleFieldServiceByMonth && !CollectionHelpers.HasElements(this.SelectedTemplate.FieldServiceMeetings))
                {
                    DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Skipped, "FieldService.LoadTemplate.Execute", new Func<object>(this.LoadTemplateNoMeetingsLogData));
                }
                else
                {
                    var dialog = new NWS_Desktop.Views.ScheduleViews.ScheduleLoadTemplateView()
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    };
                    var result = dialog.ShowDialog();
                    if (result != null && result.Value)
                    {
                        // The comparison log is written after the user confirms and before any
                        // meeting is deleted.
                        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Comparison, "FieldService.LoadTemplate.Execute", new Func<object>(this.LoadTemplateComparisonLogData));
                        if (this.ScheduleFieldServiceByMonth)
                        {
                            // Deletes meetings from the selected month up to LoadTemplatePeriods
                            // months later; ToList snapshots them before deletion.
                            foreach (var i in this.congregationData.FieldServiceMeetingsList.Where(IsInLoadMonthRange).ToList())
                            {
                                this.congregationData.DeleteFieldServiceMeeting(i.ID);
                            }
                        }
                        else
                        {
                            // Deletes meetings from the selected Monday up to 7 times
                            // LoadTemplatePeriods days later; two periods from 3 June clear 3 to
                            // 16 June.
                            foreach (var i in this.congregationData.FieldServiceMeetingsList.Where(IsInLoadWeekRange).ToList())
                            {
                                this.congregationData.DeleteFieldServiceMeeting(i.ID);
                            }
                        }

                        if (this.ScheduleFieldServiceByMonth)
                        {
                            // The template's month is taken from its first meeting; its first day
                            // is needed to tell whether that month had a fifth occurrence of a
                            // weekday.
                            var meetings = this.SelectedTemplate.FieldServiceMeetings.First();
                            var day = new DateTime(meetings.DateAndTime.Year, meetings.DateAndTime.Month, 1);
                            // Template meetings are indexed by weekday and then by week of month,
                            // so a meeting on the second Tuesday of the template month lands under
                            // Tuesday, week 2.
                            Dictionary<DayOfWeek, Dictionary<int, List<FieldServiceMeeting>>> templateDaysOfWeek = this.SelectedTemplate.FieldServiceMeetings.GroupBy(a => a.DateAndTime.DayOfWeek).ToDictionary(a => a.Key, a => a.GroupBy(d => HelperMethods.GetWeekOfMonth(d.DateAndTime)).ToDictionary(d => d.Key, d => d.ToList()));
                            // Walks every day of the selected month and copies in the template
                            // meetings of the same weekday and week of month.
                            for (DateTime date = this.SelectedMonth.Date; date < this.SelectedMonth.Date.AddMonths(1); date = date.AddDays(1))
                            {
                                if (templateDaysOfWeek.TryGetValue(date.DayOfWeek, out Dictionary<int, List<FieldServiceMeeting>> templateMeetings))
                                {
                                    var weekOfTheMonth = HelperMethods.GetWeekOfMonth(date);
                                    // A fifth week with no template entry falls back to week 4
                                    // only when the template month had no fifth such weekday: if
                                    // GetNextWeekday gives the 7th for a Tuesday, adding 28
                                    // reaches the 35th, past the end of a 30-day month, so the
                                    // week-4 Tuesday meetings are reused.
                                    if (templateMeetings.TryGetValue(weekOfTheMonth, out List<FieldServiceMeeting> templateMeeting) || (weekOfTheMonth == 5 && (HelperMethods.GetNextWeekday(day, date.DayOfWeek)).AddDays(28) >= day.AddMonths(1) && templateMeetings.TryGetValue(4, out templateMeeting)))
                                    {
                                        foreach (var i in templateMeeting)
                                        {
                                            var insert = new FieldServiceMeeting(i, false)
                                            {
                                                ID = this.congregationData.GenerateFieldServiceMeetingId()
                                            };
                                            // Keeps the template meeting's hour and minute on the
                                            // target date, with seconds set to zero.
                                            insert.DateAndTime = new DateTime(date.Year, date.Month, date.Day, i.DateAndTime.Hour, i.DateAndTime.Minute, 0);
                                            this.congregationData.SaveFieldServiceMeeting(insert, false);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Fills each week of the range in turn, stepping by seven days from
                            // the selected Monday.
                            for (DateTime date = this.SelectedWeek.Date; date < this.SelectedWeek.Date.AddDays(7 * this.LoadTemplatePeriods); date = date.AddDays(7))
                            {
                                // Weeks after the last entry of WeeksList are not filled, so eight
                                // weeks loaded near the end of the range can stop early, after the
                                // deletion above already cleared them.
                                if (date.Date > this.WeeksList.Last().Date)
                                    break;

                                foreach (var i in this.SelectedTemplate.FieldServiceMeetings)
                                {
                                    var insert = new FieldServiceMeeting(i, false);

                                    // Converts the template meeting's weekday into days after
                                    // Monday: Monday gives 0, Saturday 5 and Sunday 6.
                                    var day = insert.DateAndTime.DayOfWeek == DayOfWeek.Sunday ? 6 : (int)insert.DateAndTime.DayOfWeek - 1;

                                    insert.ID = this.congregationData.GenerateFieldServiceMeetingId();
                                    // A Sunday template meeting on a week starting 3 June is
                                    // placed on 9 June at its own hour and minute.
                                    insert.DateAndTime = new DateTime(date.AddDays(day).Year, date.AddDays(day).Month, date.AddDays(day).Day, insert.DateAndTime.Hour, insert.DateAndTime.Minute, 0);
                                    this.congregationData.SaveFieldServiceMeeting(insert, false);
                                }
                            }
                        }

                        // Only the schedule text is redrawn here; the editable meeting list is not
                        // reloaded by this command.
                        this.RefreshSchedule();

                        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.OperationCompleted, "FieldService.LoadTemplate.Execute", new Func<object>(() => new
                        {
                            Reason = StringResolver.GetString(-280774505),
                            TemplateID = this.SelectedTemplate.ID
                        }));
                    }
                    else
                    {
                        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Skipped, "FieldService.LoadTemplate.Execute", new Func<object>(this.LoadTemplateCancelledLogData));
                    }
                }
            }
        }
        #endregion

        public ICommand SaveAsTemplate
        {
            get
            {
                return new RelayCommand(this.SaveAsTemplateExecute, this.CanSaveAsTemplate);
            }
        }
        
        /// <summary>
        /// Saving needs at least one meeting in the selected month or week, depending on the mode,
        /// and a name that is not blank.
        /// </summary>
        private bool CanSaveAsTemplate()
        {
            return (this.ScheduleFieldServiceByMonth && this.congregationData.FieldServiceMeetingsList.Any(IsInSelectedMonth) || (!this.ScheduleFieldServiceByMonth && this.congregationData.FieldServiceMeetingsList.Any(IsInSelectedWeek))) &&
                !string.IsNullOrWhiteSpace(this.NewTemplateName);
        }

        private void SaveAsTemplateExecute()
        {
            using (DiagnosticLogHelper.BeginOperation("FieldService.SaveTemplate.Execute", () => new
            {
                IsMonthly = this.ScheduleFieldServiceByMonth
            }))
            {
                // An existing template with the same name and the same mode is deleted first, so
                // saving under a used name replaces it with a new ID instead of adding a
                // duplicate.
                var dialogQuestion = this.congregationData.FieldServiceTemplatesList.FirstOrDefault(IsSameTemplate);

                if (dialogQuestion != null)
                {
                    this.congregationData.DeleteFieldServiceTemplate(dialogQuestion.ID);
                }

                var template = new FieldServiceTemplate()
                {
                    ID = this.congregationData.GenerateFieldServiceTemplateId(),
                    Name = this.NewTemplateName,
                    IsMonthly = this.ScheduleFieldServiceByMonth
                };

                // Month mode copies every meeting of the selected calendar month; week mode copies
                // those from Monday up to but not including the next Monday.
                if (this.ScheduleFieldServiceByMonth)
                {
                    foreach (var meeting in this.congregationData.FieldServiceMeetingsList.Where(IsInSelectedMonthForTemplate))
                    {
                        template.FieldServiceMeetings.Add(new FieldServiceMeeting(meeting, false));
                    }
                }
                else
                {
                    foreach (var meeting in this.congregationData.FieldServiceMeetingsList.Where(a => a.DateAndTime.Date >= this.SelectedWeek.Date && a.DateAndTime.Date < this.SelectedWeek.Date.AddDays(7)))
                    {
                        template.FieldServiceMeetings.Add(new FieldServiceMeeting(meeting, false));
                    }
                }

                this.congregationData.SaveFieldServiceTemplate(template, false);

                var info = new MessageDialog2(this.NewTemplateName + this.congregationData.ProgramUI.SPACECHAR + this.congregationData.ProgramUI.Saved)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                };
                info.ShowDialog();

                // The new template becomes the selection and the name box is cleared, which also
                // disables SaveAsTemplate until a new name is typed.
                this.SelectedTemplate = template;
                this.NewTemplateName = string.Empty;

                RaisePropertyChanged("FieldServiceTemplates");
            }
        }

        public ICommand DeleteTemplate
        {
            get
            {
                return new RelayCommand(this.DeleteTemplateExecute, this.CanDeleteTemplate);
            }
        }

        private bool CanDeleteTemplate()
        {
            return this.SelectedTemplate != null ? true : false;
        }
        
        /// <summary>
        /// Asks for confirmation and deletes the selected template; the template list is re-raised
        /// whether or not the user confirmed.
        /// </summary>
        private void DeleteTemplateExecute()
        {
            using (DiagnosticLogHelper.BeginOperation("FieldService.DeleteTemplate.Execute", new Func<object>(this.DeleteTemplateLogData)))
            {
                var dialog = new MessageDialog5(this.congregationData.ProgramUI.WarningPermanentlyDeleteData, this.congregationData.ProgramUI.AreYouAbsolutelySure)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                };
                var result = dialog.ShowDialog();
                if (result != null && result.Value)
                {
                    this.congregationData.DeleteFieldServiceTemplate(this.SelectedTemplate.ID);
                }

                RaisePropertyChanged("FieldServiceTemplates");
            }
        }

        public ICommand AddFieldServiceMeeting
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // New meetings start at 9:30 for a morning or 13:30 for an afternoon, times
                    // that fall on the same side of noon as SelectedTimeCategory, so the new
                    // meeting appears in the list reloaded below.
                    var insert = new FieldServiceMeeting()
                    {
                        ID = this.congregationData.GenerateFieldServiceMeetingId(),
                        DateAndTime = new DateTime(this.SelectedDate.Year, this.SelectedDate.Month, this.SelectedDate.Day, 9, 30, 0)
                    };
                    if (this.SelectedTimeCategory == DayPart.PM)
                        insert.DateAndTime = new DateTime(this.SelectedDate.Year, this.SelectedDate.Month, this.SelectedDate.Day, 13, 30, 0);

                    this.congregationData.SaveFieldServiceMeeting(insert, false);

                    this.LoadFieldServiceMeetings();

                    // Selects the meeting stored under the new ID, falling back to the object just
                    // created when the lookup finds none.
                    this.SelectedFieldServiceMeeting = this.congregationData.FieldServiceMeetingsList.FirstOrDefault(a => a.ID == insert.ID) ?? insert;
                    this.RefreshSchedule();
                    // Called again after RefreshSchedule so the editor properties are raised once
                    // the schedule text is rebuilt.
                    this.RefreshSelectedFieldServiceMeeting();
                }, this.CanAddFieldServiceMeeting);
            }
        }

        private bool CanAddFieldServiceMeeting()
        {
            return this.SelectedDate != default(DateTime);
        }

        public ICommand DuplicateFieldServiceMeeting
        {
            get
            {
                return new RelayCommand(this.DuplicateFieldServiceMeetingExecute, this.CanDuplicateFieldServiceMeeting);
            }
        }
        
        private bool CanDuplicateFieldServiceMeeting()
        {
            return this.SelectedFieldServiceMeeting != null ? true : false;
        }

        private void DuplicateFieldServiceMeetingExecute()
        {
            // The copy gets a new ID and starts one hour later, so an 11:30 meeting is duplicated
            // at 12:30 and then belongs to the afternoon list rather than the one shown.
            var insert = new FieldServiceMeeting(this.SelectedFieldServiceMeeting, true)
            {
                ID = this.congregationData.GenerateFieldServiceMeetingId()
            };
            insert.DateAndTime = insert.DateAndTime.AddHours(1);

            this.congregationData.SaveFieldServiceMeeting(insert, false);

            // The copy is selected before the list is reloaded, so the selection survives even
            // when the copy falls outside the reloaded half day.
            this.SelectedFieldServiceMeeting = insert;
            this.LoadFieldServiceMeetings();
            this.RefreshSchedule();
            this.RefreshSelectedFieldServiceMeeting();
        }

        public ICommand RemoveFieldServiceMeeting
        {
            get
            {
                return new RelayCommand(this.RemoveFieldServiceMeetingExecute, this.CanRemoveFieldServiceMeeting);
            }
        }
        
        private bool CanRemoveFieldServiceMeeting()
        {
            return this.SelectedFieldServiceMeeting != null ? true : false;
        }

        /// <summary>
        /// Deletes the selected meeting after a permanent-delete warning, then reloads the list and
        /// redraws the schedule; the selection itself is not cleared here.
        /// </summary>
        private void RemoveFieldServiceMeetingExecute()
        {
            var dialog = new MessageDialog5(this.congregationData.ProgramUI.WarningPermanentlyDeleteData, this.congregationData.ProgramUI.AreYouAbsolutelySure)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            var result = dialog.ShowDialog();
            if (result != null && result.Value)
            {
                this.congregationData.DeleteFieldServiceMeeting(this.SelectedFieldServiceMeeting.ID);

                this.LoadFieldServiceMeetings();
                this.RefreshSchedule();
            }
        }

        public ICommand CopyAllFieldServiceMeetings
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Takes a new list holding the meetings now shown, so later reloads of
                    // FieldServiceMeetings do not change what will be pasted.
                    this.CopiedFieldServiceMeetings = this.FieldServiceMeetings.ToList();

                    var dialog = new MessageDialog2(this.congregationData.ProgramUI.Copied + this.congregationData.ProgramUI.SPACECHAR + this.FieldServiceMeetings.Count.ToString() + this.congregationData.ProgramUI.SPACECHAR + this.congregationData.ProgramUI.FieldServiceMeetings)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    };
                    dialog.ShowDialog();
                }, () => { return this.FieldServiceMeetings.Count > 0; });
            }
        }

        public ICommand PasteFieldServiceMeetings
        {
            get
            {
                return new RelayCommand(this.PasteFieldServiceMeetingsExecute, this.CanPasteFieldServiceMeetings);
            }
        }

        private bool CanPasteFieldServiceMeetings()
        {
            return this.CopiedFieldServiceMeetings.Count > 0 && this.SelectedDate != default(DateTime) ? true : false;
        }

        /// <summary>
        /// Creates a new meeting with a new ID for each copied one on SelectedDate, keeping its
        /// hour and minute; afternoon meetings copied into a morning selection still land in the
        /// afternoon.
        /// </summary>
        private void PasteFieldServiceMeetingsExecute()
        {
            foreach (FieldServiceMeeting i in this.CopiedFieldServiceMeetings)
            {
                var insert = new FieldServiceMeeting(i, true)
                {
                    ID = this.congregationData.GenerateFieldServiceMeetingId()
                };
                insert.DateAndTime = new DateTime(this.SelectedDate.Year, this.SelectedDate.Month, this.SelectedDate.Day, i.DateAndTime.Hour, i.DateAndTime.Minute, 0);

                this.congregationData.SaveFieldServiceMeeting(insert, false);
            }

            // Clearing the copied list disables paste until something is copied again.
            this.CopiedFieldServiceMeetings = new List<NWS_Desktop.Models.FieldServiceMeeting>();

            this.LoadFieldServiceMeetings();
            this.RefreshSchedule();
        }
        #endregion

        public ICommand ClearLocation
        {
            get
            {
                return new RelayCommand(this.ClearLocationExecute, this.CanClearLocation);
            }
        }

        private bool CanClearLocation()
        {
            return this.SelectedFieldServiceMeeting != null ? true : false;
        }

        /// <summary>
        /// Detaches the location from the selected meeting after confirmation; the refresh call
        /// re-raises SelectedFieldServiceMeetingLocation so the editor shows the change.
        /// </summary>
        private void ClearLocationExecute()
        {
            var dialogQuestion = new NoticeDialog(congregationData.ProgramUI.AreYouSure, string.Empty, string.Empty)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            var result = dialogQuestion.ShowDialog();
            if (result != null && result.Value)
            {
                this.SelectedFieldServiceMeeting.LocationID = 0;
                this.RefreshSelectedFieldServiceMeeting();
                this.RefreshSchedule();
            }
        }

        public ICommand ClearTerritory
        {
            get
            {
                return new RelayCommand(this.ClearTerritoryExecute, this.CanClearTerritory);
            }
        }

        private bool CanClearTerritory()
        {
            return this.SelectedFieldServiceMeeting != null ? true : false;
        }

        private void ClearTerritoryExecute()
        {
            var dialogQuestion = new NoticeDialog(congregationData.ProgramUI.AreYouSure, string.Empty, string.Empty)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            var result = dialogQuestion.ShowDialog();
            if (result != null && result.Value)
            {
                // Sets all three territory IDs to 0; BuildMeetingsText skips IDs that are not
                // positive, so no territory numbers are shown for this meeting afterwards.
                this.SelectedFieldServiceMeeting.TerritoryID2 = this.SelectedFieldServiceMeeting.TerritoryID3 = this.SelectedFieldServiceMeeting.TerritoryID1 = 0;
                this.RefreshSelectedFieldServiceMeeting();
                this.RefreshSchedule();
            }
        }

        #region Select Conductor & FS Assignments
        public ICommand ClearSelectedUser
        {
            get
            {
                return new RelayCommand(this.ClearSelectedUserExecute, this.CanClearSelectedUser);
            }
        }

        private bool CanClearSelectedUser()
        {
            return this.SelectedUser != null;
        }
        
        /// <summary>
        /// Leaves the picker with no selection, so confirming the dialog stores person ID 0 on the
        /// meeting.
        /// </summary>
        private void ClearSelectedUserExecute()
        {
            this.SelectedUser = null;
        }
        #endregion

        #region Assign on the schedule by double clicking a grid on the week view going across the columns

        /// <summary>
        /// Each day command below selects SelectedWeek plus the day's offset from Monday and the
        /// matching half day; the date is set before the half day, so the meeting list is reloaded
        /// twice.
        /// </summary>
        public ICommand SelectMondayAM
        {
            get
            {
                return new RelayCommand(this.SelectMondayAMExecute);
            }
        }

        private void SelectMondayAMExecute()
        {
            this.SelectedDate = this.SelectedWeek;
            this.SelectedTimeCategory = DayPart.AM;
        }

        public ICommand SelectMondayPM
        {
            get
            {
                return new RelayCommand(this.SelectMondayPMExecute);
            }
        }

        private void SelectMondayPMExecute()
        {
            this.SelectedDate = this.SelectedWeek;
            this.SelectedTimeCategory = DayPart.PM;
        }

        public ICommand SelectTuesdayAM
        {
            get
            {
                return new RelayCommand(this.SelectTuesdayAMExecute);
            }
        }

        private void SelectTuesdayAMExecute()
        {
            // Tuesday is one day after the Monday held in SelectedWeek; Wednesday to Sunday use
            // offsets 2 to 6.
            this.SelectedDate = this.SelectedWeek.AddDays(1);
            this.SelectedTimeCategory = DayPart.AM;
        }

        public ICommand SelectTuesdayPM
        {
            get
            {
                return new RelayCommand(() =>
                {
                    this.SelectedDate = this.SelectedWeek.AddDays(1);
                    this.SelectedTimeCategory = DayPart.PM;
                });
            }
        }

        public ICommand SelectWednesdayAM
        {
            get 
            {
                return new RelayCommand(this.SelectWednesdayAMExecute);
            }
        }

        private void SelectWednesdayAMExecute()
        {
            this.SelectedDate = this.SelectedWeek.AddDays(2);
            this.SelectedTimeCategory = DayPart.AM;
        }

        public ICommand SelectWednesdayPM
        {
            get
            {
                return new RelayCommand(this.SelectWednesdayPMExecute);
            }
        }

        private void SelectWednesdayPMExecute()
        {
            this.SelectedDate = this.SelectedWeek.AddDays(2);
            this.SelectedTimeCategory = DayPart.PM;
        }

        public ICommand SelectThursdayAM
        {
            get
            {
                return new RelayCommand(this.SelectThursdayAMExecute);
            }
        }

        private void SelectThursdayAMExecute()
        {
            this.SelectedDate = this.SelectedWeek.AddDays(3);
            this.SelectedTimeCategory = DayPart.AM;
        }

        public ICommand SelectThursdayPM
        {
            get
            {
                return new RelayCommand(() =>
                {
                    this.SelectedDate = this.SelectedWeek.AddDays(3);
                    this.SelectedTimeCategory = DayPart.PM;
                });
            }
        }

        public ICommand SelectFridayAM
        {
            get
            {
                return new RelayCommand(this.SelectFridayAMExecute);
            }
        }

        private void SelectFridayAMExecute()
        {
            this.SelectedDate = this.SelectedWeek.AddDays(4);
            this.SelectedTimeCategory = DayPart.AM;
        }

        public ICommand SelectFridayPM
        {
            get
            {
                return new RelayCommand(this.SelectFridayPMExecute);
            }
        }

        private void SelectFridayPMExecute()
        {
            this.SelectedDate = this.SelectedWeek.AddDays(4);
            this.SelectedTimeCategory = DayPart.PM;
        }

        public ICommand SelectSaturdayAM
        {
            get
            {
                return new RelayCommand(this.SelectSaturdayAMExecute);
            }
        }

        private void SelectSaturdayAMExecute()
        {
            this.SelectedDate = this.SelectedWeek.AddDays(5);
            this.SelectedTimeCategory = DayPart.AM;
        }

        public ICommand SelectSaturdayPM
        {
            get
            {
                return new RelayCommand(this.SelectSaturdayPMExecute);
            }
        }

        private void SelectSaturdayPMExecute()
        {
            this.SelectedDate = this.SelectedWeek.AddDays(5);
            this.SelectedTimeCategory = DayPart.PM;
        }

        public ICommand SelectSundayAM
        {
            get
            {
                return new RelayCommand(this.SelectSundayAMExecute);
            }
        }

        private void SelectSundayAMExecute()
        {
            this.SelectedDate = this.SelectedWeek.AddDays(6);
            this.SelectedTimeCategory = DayPart.AM;
        }

        public ICommand SelectSundayPM
        {
            get
            {
                return new RelayCommand(this.SelectSundayPMExecute);
            }
        }

        private void SelectSundayPMExecute()
        {
            this.SelectedDate = this.SelectedWeek.AddDays(6);
            this.SelectedTimeCategory = DayPart.PM;
        }
        #endregion

        public ICommand SelectDay
        {
            get
            {
                // The parameter is a grid cell index from 0 to 41 as text; a value that does not
                // parse leaves the index at 0.
                return new RelayCommand<string>((a) =>
                {
                    int.TryParse(a, out var day);

                    // Only cells that hold a day number select a date; clicks on the blank cells
                    // before day 1 or after the month's end do nothing.
                    if (FieldServiceScheduleByMonthDays[day].Day.HasValue)
                    {
                        this.SelectedDate = new DateTime(SelectedMonth.Year, SelectedMonth.Month, FieldServiceScheduleByMonthDays[day].Day.Value);
                    }
                });
            }
        }

        #region Locations CRUD

        public FieldServiceLocation SelectedLocation
        {
            get
            {
                return this.selectedLocation;
            }
            set
            {
                if (this.selectedLocation != value)
                {
                    this.selectedLocation = value;
                    RaisePropertyChanged("SelectedLocation");
                    RaisePropertyChanged("IsEditableLocationSelected");
                }
            }
        }

        /// <summary>
        /// Only locations with a positive ID count as editable, and deletion requires this.
        /// </summary>
        public bool IsEditableLocationSelected
        {
            get
            {
                return this.SelectedLocation != null && this.SelectedLocation.ID > 0;
            }
        }

        public ICommand OpenLocations
        {
            get
            {
                return new RelayCommand(this.OpenLocationsExecute, this.CanOpenLocations);
            }
        }

        private bool CanOpenLocations()
        {
            // Editing locations requires a program status other than Expired and edit rights on
            // field service meeting data, the same test used by the other location and assignment
            // commands.
            return this.congregationData.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && AccessRules.CanEditDataType(this.congregationData, DataTypes.FieldServiceMeeting);
        }

        private void OpenLocationsExecute()
        {
            var dialog = new TextEntryDialog()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            dialog.ShowDialog();
        }

        public ICommand NewLocation
        {
            get
            {
                return new RelayCommand(this.NewLocationExecute, this.CanAddLocation);
            }
        }

        private bool CanAddLocation()
        {
            return this.congregationData.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && AccessRules.CanEditDataType(this.congregationData, DataTypes.FieldServiceMeeting);
        }

        /// <summary>
        /// Creates and saves a location at once with a new ID and a placeholder name made of
        /// ProgramUI.Name in angle brackets, and selects it for editing.
        /// </summary>
        private void NewLocationExecute()
        {
            this.SelectedLocation = new FieldServiceLocation()
            {
                ID = this.congregationData.GenerateUniqueLocationId(),
                Name = "<" + this.congregationData.ProgramUI.Name + ">"
            };

            this.congregationData.SaveFieldServiceLocation(this.SelectedLocation, false);
        }

        public ICommand DeleteLocation
        {
            get
            {
                return new RelayCommand(this.DeleteLocationExecute, this.CanDeleteLocation);
            }
        }

        private bool CanDeleteLocation()
        {
            return this.IsEditableLocationSelected && this.congregationData.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && AccessRules.CanEditDataType(this.congregationData, DataTypes.FieldServiceMeeting);
        }

        private void DeleteLocationExecute()
        {
            var dialog = new MessageDialog5(this.congregationData.ProgramUI.WarningPermanentlyDeleteData, this.congregationData.ProgramUI.AreYouAbsolutelySure)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            var result = dialog.ShowDialog();
            if (result != null && result.Value)
            {
                this.congregationData.DeleteFieldServiceLocation(this.SelectedLocation.ID);

                // The selection is cleared only after a confirmed deletion, which also disables
                // DeleteLocation again.
                this.SelectedLocation = null;
            }
        }
        #endregion

        public ICommand SelectConductor
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The search is cleared before the list is loaded, so the new view starts
                    // unfiltered.
                    this.SelectUserSearchText = string.Empty;
                    this.SelectUserViewTitle = this.congregationData.ProgramUI.Conductor;
                    // The assignment type is set before the list loads because
                    // CreateSelectUserAssignment reads it to find each person's most recent
                    // conductor assignment.
                    this.selectUserAssignmentType = AssignmentTypes.FieldServiceConductor;
                    this.SelectedAssignToType = AssignToTypes.Person;
                    this.LoadSelectUserList();
                    // The current conductor is preselected when the meeting's conductor ID matches
                    // either a person's ID or legacy ID.
                    this.SelectedUser = this.SelectUserList.FirstOrDefault(IsConductor);

                    var dialog = new SortableGridDialog()
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    };
                    var result = dialog.ShowDialog();
                    if (result != null && result.Value)
                    {
                        // Confirming with no person selected stores 0, which removes the conductor
                        // from the meeting.
                        SelectedFieldServiceMeeting.ConductorPersonID = SelectedUser?.PersonID ?? 0;
                    }
                    // SelectedUser is cleared whether or not the dialog was confirmed, so the next
                    // picker starts from the meeting's stored value.
                    SelectedUser = null;

                    this.RefreshSelectedFieldServiceMeeting();
                    this.RefreshSchedule();
                }, this.CanSelectConductor);

            }
        }

        private bool CanSelectConductor()
        {
            return this.SelectedFieldServiceMeeting != null && this.congregationData.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && AccessRules.CanEditDataType(this.congregationData, DataTypes.FieldServiceMeeting);
        }

        public ICommand SelectCustom
        {
            get
            {
                return new RelayCommand(this.SelectCustomExecute, this.CanSelectCustom);
            }
        }

        private bool CanSelectCustom()
        {
            return this.SelectedFieldServiceMeeting != null && this.congregationData.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && AccessRules.CanEditDataType(this.congregationData, DataTypes.FieldServiceMeeting);
        }

        /// <summary>
        /// Same sequence as SelectConductor, but for the custom assignment: its own title,
        /// assignment type, candidate list and stored person ID.
        /// </summary>
        private void SelectCustomExecute()
        {
            this.SelectUserSearchText = string.Empty;
            this.SelectUserViewTitle = this.congregationData.CongregationSchedule.CustomFSAssignmentName;
            this.selectUserAssignmentType = AssignmentTypes.CustomFieldService;
            this.SelectedAssignToType = AssignToTypes.Person;
            this.LoadSelectUserList();
            this.SelectedUser = this.SelectUserList.FirstOrDefault(IsCustomAssignee);

            var dialog = new SortableGridDialog()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            var result = dialog.ShowDialog();
            if (result != null && result.Value)
            {
                SelectedFieldServiceMeeting.CustomAssignmentPersonID = SelectedUser?.PersonID ?? 0;
            }
            SelectedUser = null;

            this.RefreshSelectedFieldServiceMeeting();
            this.RefreshSchedule();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Moves SelectedDate to the first day of the selected month or to the selected Monday,
        /// clears the meeting and template choices, and raises the list properties so bindings
        /// reread them for the current mode.
        /// </summary>
        private void ResetSelection()
        {
            if (this.congregationData.Settings.ScheduleFieldServiceByMonth)
                this.SelectedDate = this.SelectedMonth;
            else
                this.SelectedDate = this.SelectedWeek;

            this.SelectedFieldServiceMeeting = null;

            RaisePropertyChanged("FieldServiceTemplates");
            RaisePropertyChanged("FieldServiceMeetings");
            RaisePropertyChanged("FieldServiceGroups");
            RaisePropertyChanged("SelectedDate");

            // The template is cleared after the template list is raised because
            // FieldServiceTemplates only offers templates of the current mode.
            this.SelectedTemplate = null;
            this.LoadTemplatePeriods = 1;
        }

        /// <summary>
        /// A date with no meetings gets an empty list, and BuildMeetingsText returns an empty
        /// string for it; GetMonthDayText below does the same for month cells.
        /// </summary>
        private string GetWeekCellText(DateTime date, Dictionary<DateTime, List<FieldServiceMeeting>> meetingsByDate, Dictionary<int, Territory> territories, Dictionary<int, string> groupNames, Dictionary<int, string> conductorNames, Dictionary<int, string> locationNames)
        {
            var meetings1 = (meetingsByDate.TryGetValue(date.Date, out var meetings)) ? meetings : new List<FieldServiceMeeting>();
            return this.BuildMeetingsText(meetings1, territories, groupNames, conductorNames, locationNames);
        }

        private string GetMonthDayText(DateTime date, Dictionary<DateTime, List<FieldServiceMeeting>> meetingsByDate, Dictionary<int, Territory> territories, Dictionary<int, string> groupNames, Dictionary<int, string> conductorNames, Dictionary<int, string> locationNames)
        {
            var meetings1 = (meetingsByDate.TryGetValue(date.Date, out var meetings)) ? meetings : new List<FieldServiceMeeting>();
            return this.BuildMeetingsText(meetings1, territories, groupNames, conductorNames, locationNames);
        }

        /// <summary>
        /// Builds one text block per meeting, separated by a blank line: the time in the configured
        /// format, then group names, conductor, location and territory numbers, each added only
        /// when found and not empty.
        /// </summary>
        private string BuildMeetingsText(List<FieldServiceMeeting> meetings, Dictionary<int, Territory> territories, Dictionary<int, string> groupNames, Dictionary<int, string> conductorNames, Dictionary<int, string> locationNames)
        {
            var text = string.Empty;
            foreach (var meeting in meetings)
            {
                if (text.Length > 0)
                {
                    text += Environment.NewLine + Environment.NewLine;
                }
                text += meeting.DateAndTime.ToString(this.congregationData.Settings.TimeFormat);

                var groups = string.Empty;
                // A meeting with a null group ID list is treated as having no groups.
                foreach (var groupID in meeting.FieldServiceGroupIDs ?? new ObservableCollection<int>())
                {
                    if (groupNames.TryGetValue(groupID, out var groupName) && !string.IsNullOrEmpty(groupName))
                    {
                        groups += groupName + ", ";
                    }
                }
                if (!string.IsNullOrWhiteSpace(groups))
                {
                    // Group names are collected as "A, B, " and the trailing space and comma are
                    // trimmed, giving "A, B" before it is appended after three spaces.
                    text += "   " + groups.TrimEnd(' ').TrimEnd(',') + ")";
                }

                // Conductor IDs are looked up in a map that holds both person IDs and legacy IDs,
                // so meetings using either form show a name.
                if (conductorNames.TryGetValue(meeting.ConductorPersonID, out var conductor) && !string.IsNullOrEmpty(conductor))
                {
                    text += Environment.NewLine + conductor;
                }

                if (locationNames.TryGetValue(meeting.LocationID, out var location) && !string.IsNullOrEmpty(location))
                {
                    text += Environment.NewLine + location;
                }

                var places = string.Empty;
                // Territory IDs of 0 or less are skipped; the found territories' display numbers
                // are joined by single spaces on one line.
                if (meeting.TerritoryID1 > 0 && territories.TryGetValue(meeting.TerritoryID1, out var territory))
                {
                    places += this.congregationData.GetDbTerritoryDisplayNumberById(territory.ID, territory) + " ";
                }
                if (meeting.TerritoryID2 > 0 && territories.TryGetValue(meeting.TerritoryID2, out var territory2))
                {
                    places += this.congregationData.GetDbTerritoryDisplayNumberById(territory2.ID, territory2) + " ";
                }
                if (meeting.TerritoryID3 > 0 && territories.TryGetValue(meeting.TerritoryID3, out var territory3))
                {
                    places += this.congregationData.GetDbTerritoryDisplayNumberById(territory3.ID, territory3) + " ";
                }
                if (!string.IsNullOrWhiteSpace(places))
                {
                    text += Environment.NewLine + places.Trim(' ');
                }
            }
            return text;
        }

        /// <summary>
        /// Copies the selected meeting's time and groups into the editor state and raises every
        /// editor property; with no meeting selected the time stays as it was and the group list is
        /// emptied.
        /// </summary>
        private void RefreshSelectedFieldServiceMeeting()
        {
            if (this.SelectedFieldServiceMeeting != null)
            {
                this.SelectedFieldServiceMeetingTime = this.SelectedFieldServiceMeeting.DateAndTime;
            }

            // The handler is removed while the groups are cleared and refilled, and re-added in
            // finally even if the refill throws, so the meeting's group IDs are not overwritten by
            // the interim empty collection.
            this.SelectedFieldServiceGroups.CollectionChanged -= SelectedFieldServiceGroups_CollectionChanged;
            try
            {
                this.SelectedFieldServiceGroups.Clear();
                if (this.SelectedFieldServiceMeeting?.FieldServiceGroupIDs != null && this.congregationData.FieldServiceGroupsList != null)
                {
                    foreach (var fsGroup in this.congregationData.FieldServiceGroupsList.Where(IsGroupOfSelectedMeeting))
                    {
                        this.SelectedFieldServiceGroups.Add(fsGroup);
                    }
                }
            }
            finally
            {
                this.SelectedFieldServiceGroups.CollectionChanged += SelectedFieldServiceGroups_CollectionChanged;
            }

            RaisePropertyChanged("SelectedFieldServiceMeetingTime");
            RaisePropertyChanged("SelectedFieldServiceMeetingLocation");
            RaisePropertyChanged("SelectedFieldServiceMeetingTerritory");
            RaisePropertyChanged("SelectedFieldServiceMeetingTerritory2");
            RaisePropertyChanged("SelectedFieldServiceMeetingTerritory3");
            RaisePropertyChanged("SelectedFieldServiceMeetingNotes");
            RaisePropertyChanged("SelectedFieldServiceMeetingConductorName");
            RaisePropertyChanged("SelectedFieldServiceMeetingCustomName");
        }
        /// <summary>
        /// Redraws the visible schedule; month mode delegates to RefreshMonthSchedule, week mode
        /// rebuilds all fourteen cell texts from lookups built once per call.
        /// </summary>
        private void RefreshSchedule()
        {
            if (this.ScheduleFieldServiceByMonth)
            {
                this.RefreshMonthSchedule();
                return;
            }

            var weekStartDate = this.SelectedWeek.Date;
            var weekEndDate = this.SelectedWeek.Date.AddDays(7);
            // Grouping by ID before ToDictionary keeps the first entry for a repeated ID instead
            // of throwing on a duplicate key.
            var territories = this.congregationData.TerritoriesList.GroupBy(a => a.ID).ToDictionary(a => a.Key, a => a.First());
            var groupNames = this.congregationData.FieldServiceGroupsList.GroupBy(a => a.ID).ToDictionary(a => a.Key, a => a.First().Name);
            var locationNames = this.congregationData.FieldServiceLocationsList.GroupBy(a => a.ID, a => a.Name).ToDictionary(a => a.Key, a => a.First());
            var conductorNames = this.BuildConductorNames();
            // Meetings are taken from Monday up to the next Monday and sorted by time, so each
            // cell lists its meetings in time order.
            var allMeetings = this.congregationData.FieldServiceMeetingsList.Where(a => a.DateAndTime.Date >= weekStartDate && a.DateAndTime.Date < weekEndDate).OrderBy(a => a.DateAndTime).ToList();
            // Meetings before 12:00 go to the morning cells and those from 12:00 on to the
            // afternoon cells, each keyed by date.
            var meetingsAM = allMeetings.Where(a => a.DateAndTime.Hour < 12).GroupBy(a => a.DateAndTime.Date).ToDictionary(a => a.Key, a => a.ToList());
            var meetingsPM = allMeetings.Where(a => a.DateAndTime.Hour >= 12).GroupBy(a => a.DateAndTime.Date).ToDictionary(a => a.Key, a => a.ToList());

            this.MondayAM = this.GetWeekCellText(this.SelectedWeek.Date, meetingsAM, territories, groupNames, conductorNames, locationNames);
            this.MondayPM = this.GetWeekCellText(this.SelectedWeek.Date, meetingsPM, territories, groupNames, conductorNames, locationNames);
            this.TuesdayAM = this.GetWeekCellText(this.SelectedWeek.Date.AddDays(1), meetingsAM, territories, groupNames, conductorNames, locationNames);
            this.TuesdayPM = this.GetWeekCellText(this.SelectedWeek.Date.AddDays(1), meetingsPM, territories, groupNames, conductorNames, locationNames);
            this.WednesdayAM = this.GetWeekCellText(this.SelectedWeek.Date.AddDays(2), meetingsAM, territories, groupNames, conductorNames, locationNames);
            this.WednesdayPM = this.GetWeekCellText(this.SelectedWeek.Date.AddDays(2), meetingsPM, territories, groupNames, conductorNames, locationNames);
            this.ThursdayAM = this.GetWeekCellText(this.SelectedWeek.Date.AddDays(3), meetingsAM, territories, groupNames, conductorNames, locationNames);
            this.ThursdayPM = this.GetWeekCellText(this.SelectedWeek.Date.AddDays(3), meetingsPM, territories, groupNames, conductorNames, locationNames);
            this.FridayAM = this.GetWeekCellText(this.SelectedWeek.Date.AddDays(4), meetingsAM, territories, groupNames, conductorNames, locationNames);
            this.FridayPM = this.GetWeekCellText(this.SelectedWeek.Date.AddDays(4), meetingsPM, territories, groupNames, conductorNames, locationNames);
            this.SaturdayAM = this.GetWeekCellText(this.SelectedWeek.Date.AddDays(5), meetingsAM, territories, groupNames, conductorNames, locationNames);
            this.SaturdayPM = this.GetWeekCellText(this.SelectedWeek.Date.AddDays(5), meetingsPM, territories, groupNames, conductorNames, locationNames);
            this.SundayAM = this.GetWeekCellText(this.SelectedWeek.Date.AddDays(6), meetingsAM, territories, groupNames, conductorNames, locationNames);
            this.SundayPM = this.GetWeekCellText(this.SelectedWeek.Date.AddDays(6), meetingsPM, territories, groupNames, conductorNames, locationNames);
        }

        /// <summary>
        /// Fills the 42 grid cells for SelectedMonth, placing day 1 under its weekday in a
        /// Monday-first layout and blanking the cells before and after the month.
        /// </summary>
        private void RefreshMonthSchedule()
        {
            var territories = this.congregationData.TerritoriesList.GroupBy(a => a.ID).ToDictionary(a => a.Key, a => a.First());
            var groupNames = this.congregationData.FieldServiceGroupsList.GroupBy(a => a.ID).ToDictionary(a => a.Key, a => a.First().Name);
            var locationNames = this.congregationData.FieldServiceLocationsList.GroupBy(a => a.ID, a => a.Name).ToDictionary(a => a.Key, a => a.First());
            var conductorNames = this.BuildConductorNames();
            
            var meetingsByDate = this.congregationData.FieldServiceMeetingsList.Where(a => a.DateAndTime.Date >= this.SelectedMonth.Date && a.DateAndTime.Date < this.SelectedMonth.Date.AddMonths(1)).OrderBy(a => a.DateAndTime).GroupBy(a => a.DateAndTime.Date).ToDictionary(a => a.Key, a => a.ToList());

            // Converts DayOfWeek to a Monday-first column: Sunday, value 0, becomes 6 and every
            // other day moves down one, so a month starting on Wednesday (3) begins in cell 2.
            var firstDayOfWeek = (int)this.SelectedMonth.DayOfWeek;
            if (firstDayOfWeek == 0)
                firstDayOfWeek = 6;
            else
                firstDayOfWeek = firstDayOfWeek - 1;

            var daysInMonth = DateTime.DaysInMonth(this.SelectedMonth.Year, this.SelectedMonth.Month);

            var day = 1;
            // With day 1 in cell 2 and 31 days, cells 2 to 32 get days 1 to 31 and cells 0, 1 and
            // 33 to 41 are blanked.
            for (var i = 0; i < 42; i++)
            {
                if (i >= firstDayOfWeek && day <= daysInMonth)
                {
                    var date = new DateTime(this.SelectedMonth.Year, this.SelectedMonth.Month, day);
                    this.FieldServiceScheduleByMonthDays[i].Day = day;
                    this.FieldServiceScheduleByMonthDays[i].DayText = this.GetMonthDayText(date, meetingsByDate, territories, groupNames, conductorNames, locationNames);
                    day++;
                }
                else
                {
                    this.FieldServiceScheduleByMonthDays[i].Day = null;
                    this.FieldServiceScheduleByMonthDays[i].DayText = string.Empty;
                }
            }

            // Raised because the selected date's text also depends on the month mode shown here.
            RaisePropertyChanged("DisplaySelectedDate");
        }

        /// <summary>
        /// Rebuilds the candidate list for the current assignment type and puts a new filtered view
        /// over it.
        /// </summary>
        private void LoadSelectUserList()
        {
            var users = this.selectUserAssignmentType == AssignmentTypes.FieldServiceConductor ? this.congregationData.PersonListFieldServiceConductors : this.congregationData.PersonListFieldServiceCustomAssignment;

            // Ordering by a boolean puts false first, so the person with the circuit overseer ID
            // comes last; within each part, people with no recent assignment (null) come before
            // those with one, and older dates before newer ones.
            this.SelectUserList = users.Select(this.CreateSelectUserAssignment).OrderBy(a => a.PersonID == ProgramConstants.PERSON_ID_CIRCUIT_OVERSEER).ThenBy(a => a.RecentThisAssignment).ToList();

            this.SelectUserListView = CollectionViewSource.GetDefaultView(this.SelectUserList);
            // The filter is set on the default view of the new list, so it follows the current
            // SelectUserSearchText at each refresh.
            this.SelectUserListView.Filter = FilterSelectUser;

            this.SelectUserListView.Refresh();
        }

        /// <summary>
        /// Hides items that are not SelectUserAssignment objects, shows all people when the search
        /// is blank, and otherwise matches the lower-cased search inside "first last" or "last
        /// first", so "smith j" finds a person named John Smith.
        /// </summary>
        private bool FilterSelectUser(object item)
        {
            if (!(item is NWS_Desktop.Models.SelectUserAssignment person))
                return false;

            if (string.IsNullOrWhiteSpace(this.SelectUserSearchText))
                return true;

            var search = this.SelectUserSearchText.ToLower();
            var name = (person.FirstName + this.congregationData.ProgramUI.SPACECHAR + person.LastName).ToLower();
            var name2 = (person.LastName + this.congregationData.ProgramUI.SPACECHAR + person.FirstName).ToLower();

            return name.Contains(search) || name2.Contains(search);
        }

        /// <summary>
        /// Maps both the ID and the legacy ID of each conductor to the display name, skipping zero
        /// and keeping the first name stored for a key.
        /// </summary>
        private Dictionary<int, string> BuildConductorNames()
        {
            var conductorNamesCache = new Dictionary<int, string>();
            foreach (var person in this.congregationData.PersonListFieldServiceConductors)
            {
                int? key = new int?(person.ID);
                int? key2 = new int?(person.LegacyPersonID);

                if (key.HasValue && key.Value != 0 && !conductorNamesCache.ContainsKey(key.Value))
                {
                    conductorNamesCache.Add(key.Value, person.DisplayName);
                }
                if (key2.HasValue && key2.Value != 0 && !conductorNamesCache.ContainsKey(key2.Value))
                {
                    conductorNamesCache.Add(key2.Value, person.DisplayName);
                }
            }

            return conductorNamesCache;
        }

        /// <summary>
        /// An event overlaps the week when it starts before the next Monday and ends on or after
        /// this Monday; with no end date the start date counts as its end. An event of 6 to 11 June
        /// overlaps the week starting 10 June.
        /// </summary>
        private bool IsEventInSelectedWeek(CongregationEvent congregationEvent)
        {
            return congregationEvent.Type == CongregationEventTypes.CircuitOverseerVisit && congregationEvent.StartDate != null && congregationEvent.StartDate.Value.Date < this.SelectedWeek.Date.AddDays(7) && 
                (congregationEvent.EndDate ?? congregationEvent.StartDate.Value).Date >= this.SelectedWeek.Date;
        }

        private bool MatchesTemplateMode(FieldServiceTemplate template)
        {
            return template.IsMonthly == this.ScheduleFieldServiceByMonth;
        }

        private bool IsTerritory1(Territory territory)
        {
            return territory.ID == this.SelectedFieldServiceMeeting.TerritoryID1;
        }

        private bool IsTerritory3(Territory territory)
        {
            return territory.ID == this.SelectedFieldServiceMeeting.TerritoryID3;
        }

        /// <summary>
        /// Same overlap test as IsEventInSelectedWeek, but it also requires an end date, which
        /// CopyToCOScheduleExecute reads.
        /// </summary>
        private bool IsCompletedEventInSelectedWeek(CongregationEvent congregationEvent)
        {
            return congregationEvent.Type == CongregationEventTypes.CircuitOverseerVisit && congregationEvent.StartDate != null && congregationEvent.StartDate.Value.Date < this.SelectedWeek.Date.AddDays(7) && 
                (congregationEvent.EndDate ?? congregationEvent.StartDate.Value).Date >= this.SelectedWeek.Date && congregationEvent.EndDate != null;
        }

        /// <summary>
        /// Uses a null-conditional read so the log data can be built even with no template
        /// selected.
        /// </summary>
        private object LoadTemplateLogData()
        {
            return new
            {
                TemplateID = this.SelectedTemplate?.ID
            };
        }

        /// <summary>
        /// Reads SelectedTemplate.ID directly; it is used only after LoadTemplateExecute has
        /// started with a template set.
        /// </summary>
        private object LoadTemplateNoMeetingsLogData()
        {
            return new
            {
                Reason = StringResolver.GetString(-280774492),
                TemplateID = this.SelectedTemplate.ID
            };
        }

        /// <summary>
        /// Records the template, the mode, the period count and the range that the following
        /// deletion covers, matching IsInLoadMonthRange and IsInLoadWeekRange; DeleteCount holds
        /// the number of meetings in the template.
        /// </summary>
        private object LoadTemplateComparisonLogData()
        {
            var templateID = this.SelectedTemplate.ID;
            var isMonthly = this.ScheduleFieldServiceByMonth;
            var periods = this.LoadTemplatePeriods;
            var rangeStart = this.ScheduleFieldServiceByMonth ? this.SelectedMonth.Date : this.SelectedWeek.Date.Date;
            var rangeEnd = this.ScheduleFieldServiceByMonth ? this.SelectedMonth.Date.AddMonths(periods) : this.SelectedWeek.Date.Date.AddDays(7 * this.LoadTemplatePeriods);
            var deleteCount = this.SelectedTemplate.FieldServiceMeetings.Count;
            
            return new
            {
                TemplateID = templateID,
                IsMonthly = isMonthly,
                Periods = periods,
                RangeStart = rangeStart,
                RangeEnd = rangeEnd,
                DeleteCount = deleteCount
            };
        }

        /// <summary>
        /// The range runs from the selected month's first day up to the same day
        /// LoadTemplatePeriods months later, excluding that end date.
        /// </summary>
        private bool IsInLoadMonthRange(FieldServiceMeeting meeting)
        {
            return meeting.DateAndTime.Date >= this.SelectedMonth.Date && meeting.DateAndTime.Date < this.SelectedMonth.Date.AddMonths(this.LoadTemplatePeriods);
        }

        private bool IsInLoadWeekRange(FieldServiceMeeting meeting)
        {
            return meeting.DateAndTime.Date >= this.SelectedWeek.Date && meeting.DateAndTime.Date < this.SelectedWeek.Date.AddDays(7 * this.LoadTemplatePeriods);
        }

        private object LoadTemplateCancelledLogData()
        {
            return new
            {
                Reason = StringResolver.GetString(-280774471),
                TemplateID = this.SelectedTemplate.ID
            };
        }

        /// <summary>
        /// Compares year and month, so every meeting of the calendar month counts whatever its
        /// time.
        /// </summary>
        private bool IsInSelectedMonth(FieldServiceMeeting meeting)
        {
            return meeting.DateAndTime.Year == this.SelectedMonth.Year && meeting.DateAndTime.Month == this.SelectedMonth.Month;
        }

        private bool IsInSelectedWeek(FieldServiceMeeting meeting)
        {
            return meeting.DateAndTime.Date >= this.SelectedWeek.Date && meeting.DateAndTime.Date < this.SelectedWeek.Date.AddDays(7);
        }

        /// <summary>
        /// Template names match exactly and case-sensitively, and only within the same mode, so a
        /// weekly and a monthly template can share a name.
        /// </summary>
        private bool IsSameTemplate(FieldServiceTemplate template)
        {
            return template.Name == this.NewTemplateName && template.IsMonthly == this.ScheduleFieldServiceByMonth;
        }

        private bool IsInSelectedMonthForTemplate(FieldServiceMeeting meeting)
        {
            return meeting.DateAndTime.Year == this.SelectedMonth.Year && meeting.DateAndTime.Month == this.SelectedMonth.Month;
        }

        private object DeleteTemplateLogData()
        {
            return new
            {
                TemplateID = this.SelectedTemplate?.ID
            };
        }

        /// <summary>
        /// Matches on either ID form because the meeting may hold a person ID or a legacy ID;
        /// IsCustomAssignee below does the same for the custom assignee.
        /// </summary>
        private bool IsConductor(NWS_Desktop.Models.SelectUserAssignment user)
        {
            return user.PersonID == this.SelectedFieldServiceMeeting.ConductorPersonID || user.LegacyPersonID == this.SelectedFieldServiceMeeting.ConductorPersonID;
        }

        private bool IsCustomAssignee(NWS_Desktop.Models.SelectUserAssignment user)
        {
            return user.PersonID == this.SelectedFieldServiceMeeting.CustomAssignmentPersonID || user.LegacyPersonID == this.SelectedFieldServiceMeeting.CustomAssignmentPersonID;
        }

        /// <summary>
        /// Match meetings on the selected date, the last two also split at noon as
        /// LoadFieldServiceMeetings does.
        /// </summary>
        private bool IsOnSelectedDate(FieldServiceMeeting meeting)
        {
            return meeting.DateAndTime.Date == this.SelectedDate.Date;
        }

        private bool IsOnSelectedDateAM(FieldServiceMeeting meeting)
        {
            return meeting.DateAndTime.Date == this.SelectedDate.Date && meeting.DateAndTime.Hour < 12;
        }

        private bool IsOnSelectedDatePM(FieldServiceMeeting meeting)
        {
            return meeting.DateAndTime.Date == this.SelectedDate.Date && meeting.DateAndTime.Hour >= 12;
        }

        /// <summary>
        /// Only called after RefreshSelectedFieldServiceMeeting has checked that a meeting and its
        /// group ID list are present.
        /// </summary>
        private bool IsGroupOfSelectedMeeting(FieldServiceGroup group)
        {
            return this.SelectedFieldServiceMeeting.FieldServiceGroupIDs.Contains(group.ID);
        }

        /// <summary>
        /// Wraps a person for the picker with an away warning for the meeting's date and the date
        /// of their most recent assignment of the current type.
        /// </summary>
        private NWS_Desktop.Models.SelectUserAssignment CreateSelectUserAssignment(NWS_Desktop.Models.Person person)
        {
            // With no meeting selected the warning is empty and the person is not marked away.
            var warningText = this.SelectedFieldServiceMeeting == null ? string.Empty : HelperMethods.GetAwayWarningText(this.congregationData, person, this.SelectedFieldServiceMeeting.DateAndTime);

            DateTime? recentThisAssignment = null;
            if (this.SelectedFieldServiceMeeting != null)
            {
                // Counts only assignments of the current type, on the same weekday as the selected
                // meeting and tied to a meeting that still exists, then keeps the latest date; for
                // a Saturday meeting, past Tuesday assignments are ignored.
                var recent = this.congregationData.AssignmentsList.Where(y => person.MatchesPersonIDOrID(y.UserID) && y.Type == this.selectUserAssignmentType && y.Date.DayOfWeek == this.SelectedFieldServiceMeeting.DateAndTime.DayOfWeek && this.congregationData.FieldServiceMeetings.Any(a => a.ID == y.FieldServiceMeetingID)).OrderByDescending(y => y.Date).FirstOrDefault();
                if (recent != null)
                    recentThisAssignment = recent.Date;
            }

            return new SelectUserAssignment()
            {
                PersonID = person.ID,
                LegacyPersonID = person.LegacyPersonID,
                FirstName = person.FirstName,
                LastName = person.LastName,
                WarningText = warningText,
                Away = !string.IsNullOrWhiteSpace(warningText),
                RecentThisAssignment = recentThisAssignment
            };
        }
        #endregion
    }
}
