/*
 * Keeps a rolling schedule of duty assignments and lets the user pick, auto-fill or clear the
 * people for each duty part. SetDutiesSchedule builds 30 weeks of rows, either one per week or a
 * Monday and a Saturday row per week, and the selected row's stored duties are copied into the
 * twenty Duty properties for display. The select commands fill a candidate list with
 * GetDutyPersonList, show a grid dialog, and write back only the parts whose person changed,
 * through SetDutyAssigment. All duty and person data is read from and written to the shared
 * CongregationDataViewModel. Every change ends with DisplayDuties, which rebuilds the rows,
 * reselects RangeStart's date and reloads the Duty properties, in that order.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using GongSolutions.Wpf.DragDrop;
using MicroMvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    internal sealed partial class DashboardShiftManagerViewModel : ObservableObject
    {
        /// <summary>
        /// Shared data source: every duty, person, schedule setting and UI string read or written
        /// here goes through this object, so changes made elsewhere to its lists show up the next
        /// time this class queries them.
        /// </summary>
        private readonly CongregationDataViewModel NWSSettings;
        /// <summary>
        /// Date of the row last edited. While it has a value, SelectDutiesForToday selects the row
        /// with exactly that date instead of the row holding the current moment. It is set before
        /// each DisplayDuties call that follows an edit.
        /// </summary>
        private DateTime? _RangeStart;
        /// <summary>
        /// Holds the part-one type of the duty whose dialog was opened last. It stands for the
        /// whole duty group: GetDutyPersonList and GetLastDutyDate treat all parts of a group
        /// alike, so one candidate list serves every part in the dialog, and it is reused when
        /// SelectedRecentTypeIndex changes.
        /// </summary>
        private DutyTypes _SelectedPersonForDuties;
        /// <summary>
        /// Starts as an empty collection, so SelectedDisplayDuties can take its Count before
        /// SetDutiesSchedule has run and simply returns null.
        /// </summary>
        private ObservableCollection<DailyReportModel> _DutiesSchedule = new ObservableCollection<DailyReportModel>();
        /// <summary>
        /// Index into DutiesSchedule. It is -1 when FindIndex finds no row, and that makes
        /// SelectedDisplayDuties null and disables the commands that need a row.
        /// </summary>
        private int _SelectedDisplayDutiesIndex;
        private List<PersonWarning> _SelectDutyPersonList;
        private PersonWarning _SelectedDutyPerson1Item;
        private PersonWarning _SelectedDutyPerson2Item;
        private PersonWarning _SelectedDutyPerson3Item;
        private PersonWarning _SelectedDutyPerson4Item;
        /// <summary>
        /// Index into the two-entry RecentTypes list. It is cast straight to DutyMatchModes, so the
        /// order of the RecentTypes entries has to match that enum's values.
        /// </summary>
        private int _SelectedRecentTypeIndex;
        /// <summary>
        /// Number of weeks auto-assign covers, counted from the selected row. The dialog offers 1
        /// to 12 through AutoAssignWeeksAvailable.
        /// </summary>
        private int _AutoAssignWeeks = 3;
        /// <summary>
        /// One flag per duty part that auto-assign should fill. Only the first part of duty one is
        /// on by default. Duty four has four parts and every other duty has two, giving twenty
        /// flags.
        /// </summary>
        private bool _AutoAssignDuty1P1 = true;
        private bool _AutoAssignDuty1P2;
        private bool _AutoAssignDuty2P1;
        private bool _AutoAssignDuty2P2;
        private bool _AutoAssignDuty3P1;
        private bool _AutoAssignDuty3P2;
        private bool _AutoAssignDuty4P1;
        private bool _AutoAssignDuty4P2;
        private bool _AutoAssignDuty4P3;
        private bool _AutoAssignDuty4P4;
        private bool _AutoAssignDuty5P1;
        private bool _AutoAssignDuty5P2;
        private bool _AutoAssignDuty6P1;
        private bool _AutoAssignDuty6P2;
        private bool _AutoAssignDuty7P1;
        private bool _AutoAssignDuty7P2;
        private bool _AutoAssignDuty8P1;
        private bool _AutoAssignDuty8P2;
        private bool _AutoAssignDuty9P1;
        private bool _AutoAssignDuty9P2;
        /// <summary>
        /// When true, auto-assign leaves a part alone if any duty with a non-zero UserID already
        /// exists for that date and type.
        /// </summary>
        private bool _CheckForExistingAssignment = true;

        /// <summary>
        /// Nothing is loaded here. DutiesSchedule stays empty until SetDutiesSchedule runs, and a
        /// row is selected only after SelectDutiesForToday or a change of SelectedDutiesAssignBy.
        /// </summary>
        public DashboardShiftManagerViewModel(CongregationDataViewModel congregationData)
        {
            NWSSettings = congregationData;
        }

        /// <summary>
        /// Private and raises no change notification, because it only steers which row is
        /// reselected after a rebuild.
        /// </summary>
        private DateTime? RangeStart
        {
            get => _RangeStart;
            set
            {
                if (_RangeStart != value)
                {
                    _RangeStart = value;
                }
            }
        }

        /// <summary>
        /// Replaced as a whole by SetDutiesSchedule, so the setter's notification is what makes the
        /// bound list refresh.
        /// </summary>
        public ObservableCollection<DailyReportModel> DutiesSchedule { get { return _DutiesSchedule; } set { if (_DutiesSchedule != value) { _DutiesSchedule = value; RaisePropertyChanged(nameof(DutiesSchedule)); } } }
        /// <summary>
        /// A new row changes the date, range text, event name and grouping-dependent layout, so
        /// each dependent property is notified. The row's stored duties are then loaded into the
        /// Duty properties. Setting the same index again does none of this.
        /// </summary>
        public int SelectedDisplayDutiesIndex { get { return _SelectedDisplayDutiesIndex; } set { if (_SelectedDisplayDutiesIndex != value) { _SelectedDisplayDutiesIndex = value; RaisePropertyChanged(nameof(SelectedDisplayDutiesIndex)); RaisePropertyChanged(nameof(DisplayDate)); RaisePropertyChanged(nameof(SpecialEventName)); RaisePropertyChanged(nameof(SelectedDutyAssignByPeriod)); RaisePropertyChanged("DisplayRowHeight"); LoadSelectedDisplayDuties(); } } }
        /// <summary>
        /// Bounds-checked, so an index of -1 or one past the end gives null rather than an
        /// exception. Null here is the signal most commands use to disable themselves.
        /// </summary>
        public DailyReportModel SelectedDisplayDuties { get { return SelectedDisplayDutiesIndex < 0 || SelectedDisplayDutiesIndex >= DutiesSchedule.Count() ? null : DutiesSchedule[SelectedDisplayDutiesIndex]; } }
        /// <summary>
        /// Empty text when no row is selected. Otherwise it is formatted like the row labels, with
        /// no event override.
        /// </summary>
        public string DisplayDate { get { return SelectedDisplayDuties == null ? string.Empty : GetDisplayRange(SelectedDisplayDuties.Date, maybeForPrinting: false, null); } }
        /// <summary>
        /// Backed by the congregation's stored schedule setting, not a local field, so the choice
        /// is shared with the rest of the program. It is cast to ScheduleGroupings by
        /// SelectedDutyAssignByPeriod.
        /// </summary>
        public int SelectedDutiesAssignBy
        {
            get => NWSSettings.CongregationSchedule.DutiesAssignByPeriod;
            set
            {
                // Negative values and the unchanged value are ignored, so the delete prompt below
                // cannot repeat for a value that is already stored.
                if (NWSSettings.CongregationSchedule.DutiesAssignByPeriod == value || value < 0) { return; }

                // Collects dated duties of the types HelperMethods.IsPlatformDuty accepts whose
                // date is not a Monday. Weekly rows all start on a Monday, so none of these duties
                // would have a row once the grouping becomes 0.
                var dutiesOfType = NWSSettings.DutiesList.Where(x => x.Date != default && HelperMethods.IsPlatformDuty(x.Type) && x.Date.DayOfWeek != DayOfWeek.Monday).ToList();
                // The prompt appears only when switching to 0 and such duties exist. For example,
                // a single duty stored on a Saturday row is enough to trigger it. Switching to any
                // other value skips straight to saving.
                if (value == 0 && CollectionHelpers.HasElements(dutiesOfType))
                {
                    // Switching to weekly, any duties not on the start of the week will be removed
                    bool? selection = new MessageDialog5(NWSSettings.ProgramUI.WarningPermanentlyDeleteData,
                        NWSSettings.ProgramUI.AreYouAbsolutelySure)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this,
                    }.ShowDialog();

                    // Declining leaves the setting unchanged. Re-raising both properties makes the
                    // bound selector read the stored value again and snap back.
                    if (selection != true)
                    {
                        RaisePropertyChanged(nameof(SelectedDutyAssignByPeriod));
                        RaisePropertyChanged(nameof(SelectedDutiesAssignBy));
                        return;
                    }

                    // The off-grid duties are deleted before the new grouping is stored, so
                    // nothing is stored unless the user confirmed.
                    foreach (var duty in dutiesOfType)
                    {
                        NWSSettings.DeleteDutyById(duty.ID);
                    }
                }

                // Stores the value, then rebuilds the rows, because the row layout and the labels
                // both depend on the grouping.
                NWSSettings.CongregationSchedule.DutiesAssignByPeriod = value;
                RaisePropertyChanged(nameof(SelectedDutyAssignByPeriod));
                RaisePropertyChanged(nameof(SelectedDutiesAssignBy));
                DisplayDuties();
            }
        }
        /// <summary>
        /// Integer setting viewed as the grouping enum. Comparisons elsewhere cast both sides to
        /// int.
        /// </summary>
        public ScheduleGroupings SelectedDutyAssignByPeriod { get { return (ScheduleGroupings)SelectedDutiesAssignBy; } }
        /// <summary>
        /// Null when no row is selected. Otherwise it is whatever event FindEventForWeek returns
        /// for the row's date.
        /// </summary>
        private CongregationEvent SpecialEvent { get { return SelectedDisplayDuties == null ? null : NWSSettings.FindEventForWeek(SelectedDisplayDuties.Date, -2); } }
        /// <summary>
        /// Localized event-type name wrapped in square brackets. It is empty when there is no
        /// event.
        /// </summary>
        public string SpecialEventName { get { if (SpecialEvent == null) { return string.Empty; } else { return "[ " + NWSSettings.ProgramUI.EventTypes[HelperMethods.EventTypeToIndex(SpecialEvent.Type)] + " ]"; } } }

        /// <summary>
        /// Each Duty property holds, for the selected row's date, the first stored duty of its type
        /// with a non-zero UserID, or null. LoadSelectedDisplayDuties sets all twenty of them
        /// together.
        /// </summary>
        private Duty _Duty1P1;
        public Duty Duty1P1 { get { return _Duty1P1; } set { if (_Duty1P1 != value) { _Duty1P1 = value; RaisePropertyChanged(nameof(Duty1P1)); } } }
        private Duty _Duty1P2;
        public Duty Duty1P2 { get { return _Duty1P2; } set { if (_Duty1P2 != value) { _Duty1P2 = value; RaisePropertyChanged(nameof(Duty1P2)); } } }
        private Duty _Duty2P1;
        public Duty Duty2P1 { get { return _Duty2P1; } set { if (_Duty2P1 != value) { _Duty2P1 = value; RaisePropertyChanged(nameof(Duty2P1)); } } }
        private Duty _Duty2P2;
        public Duty Duty2P2 { get { return _Duty2P2; } set { if (_Duty2P2 != value) { _Duty2P2 = value; RaisePropertyChanged(nameof(Duty2P2)); } } }
        private Duty _Duty3P1;
        public Duty Duty3P1 { get { return _Duty3P1; } set { if (_Duty3P1 != value) { _Duty3P1 = value; RaisePropertyChanged(nameof(Duty3P1)); } } }
        private Duty _Duty3P2;
        public Duty Duty3P2 { get { return _Duty3P2; } set { if (_Duty3P2 != value) { _Duty3P2 = value; RaisePropertyChanged(nameof(Duty3P2)); } } }
        private Duty _Duty4P1;
        public Duty Duty4P1 { get { return _Duty4P1; } set { if (_Duty4P1 != value) { _Duty4P1 = value; RaisePropertyChanged(nameof(Duty4P1)); } } }
        private Duty _Duty4P2;
        public Duty Duty4P2 { get { return _Duty4P2; } set { if (_Duty4P2 != value) { _Duty4P2 = value; RaisePropertyChanged(nameof(Duty4P2)); } } }
        private Duty _Duty4P3;
        public Duty Duty4P3 { get { return _Duty4P3; } set { if (_Duty4P3 != value) { _Duty4P3 = value; RaisePropertyChanged(nameof(Duty4P3)); } } }
        private Duty _Duty4P4;
        public Duty Duty4P4 { get { return _Duty4P4; } set { if (_Duty4P4 != value) { _Duty4P4 = value; RaisePropertyChanged(nameof(Duty4P4)); } } }
        private Duty _Duty5P1;
        public Duty Duty5P1 { get { return _Duty5P1; } set { if (_Duty5P1 != value) { _Duty5P1 = value; RaisePropertyChanged(nameof(Duty5P1)); } } }
        private Duty _Duty5P2;
        public Duty Duty5P2 { get { return _Duty5P2; } set { if (_Duty5P2 != value) { _Duty5P2 = value; RaisePropertyChanged(nameof(Duty5P2)); } } }
        private Duty _Duty6P1;
        public Duty Duty6P1 { get { return _Duty6P1; } set { if (_Duty6P1 != value) { _Duty6P1 = value; RaisePropertyChanged(nameof(Duty6P1)); } } }
        private Duty _Duty6P2;
        public Duty Duty6P2 { get { return _Duty6P2; } set { if (_Duty6P2 != value) { _Duty6P2 = value; RaisePropertyChanged(nameof(Duty6P2)); } } }
        private Duty _Duty7P1;
        public Duty Duty7P1 { get { return _Duty7P1; } set { if (_Duty7P1 != value) { _Duty7P1 = value; RaisePropertyChanged(nameof(Duty7P1)); } } }
        private Duty _Duty7P2;
        public Duty Duty7P2 { get { return _Duty7P2; } set { if (_Duty7P2 != value) { _Duty7P2 = value; RaisePropertyChanged(nameof(Duty7P2)); } } }
        private Duty _Duty8P1;
        public Duty Duty8P1 { get { return _Duty8P1; } set { if (_Duty8P1 != value) { _Duty8P1 = value; RaisePropertyChanged(nameof(Duty8P1)); } } }
        private Duty _Duty8P2;
        public Duty Duty8P2 { get { return _Duty8P2; } set { if (_Duty8P2 != value) { _Duty8P2 = value; RaisePropertyChanged(nameof(Duty8P2)); } } }
        private Duty _Duty9P1;
        public Duty Duty9P1 { get { return _Duty9P1; } set { if (_Duty9P1 != value) { _Duty9P1 = value; RaisePropertyChanged(nameof(Duty9P1)); } } }
        private Duty _Duty9P2;
        public Duty Duty9P2 { get { return _Duty9P2; } set { if (_Duty9P2 != value) { _Duty9P2 = value; RaisePropertyChanged(nameof(Duty9P2)); } } }
        /// <summary>
        /// Dialog selection for part one. When the dialog closes with OK, it is resolved to a
        /// Person and compared with the person assigned when the dialog opened.
        /// </summary>
        public PersonWarning SelectedDutyPerson1Item { get { return _SelectedDutyPerson1Item; } set { if (_SelectedDutyPerson1Item != value) { _SelectedDutyPerson1Item = value; RaisePropertyChanged(nameof(SelectedDutyPerson1Item)); } } }
        /// <summary>
        /// Candidate list bound to the dialog grids. GetAssignedDutyPerson also searches it to turn
        /// a stored UserID back into a row, so it has to be filled before the selected items are
        /// set.
        /// </summary>
        public List<PersonWarning> SelectDutyPersonList { get => _SelectDutyPersonList; set { if (_SelectDutyPersonList != value) { _SelectDutyPersonList = value; RaisePropertyChanged(nameof(SelectDutyPersonList)); } } }
        public PersonWarning SelectedDutyPerson2Item { get { return _SelectedDutyPerson2Item; } set { if (_SelectedDutyPerson2Item != value) { _SelectedDutyPerson2Item = value; RaisePropertyChanged(nameof(SelectedDutyPerson2Item)); } } }
        public PersonWarning SelectedDutyPerson3Item { get { return _SelectedDutyPerson3Item; } set { if (_SelectedDutyPerson3Item != value) { _SelectedDutyPerson3Item = value; RaisePropertyChanged(nameof(SelectedDutyPerson3Item)); } } }
        public PersonWarning SelectedDutyPerson4Item { get { return _SelectedDutyPerson4Item; } set { if (_SelectedDutyPerson4Item != value) { _SelectedDutyPerson4Item = value; RaisePropertyChanged(nameof(SelectedDutyPerson4Item)); } } }

        private string _SelectedDutyName;
        /// <summary>
        /// Duty name shown as the dialog title. It is set from the congregation's configured name
        /// for that duty.
        /// </summary>
        public string SelectedDutyName { get { return _SelectedDutyName; } set { if (_SelectedDutyName != value) { _SelectedDutyName = value; RaisePropertyChanged(nameof(SelectedDutyName)); } } }
        private List<string> _RecentTypes;
        /// <summary>
        /// Labels for the recency filter. Entry one is for this duty and entry two is for any duty;
        /// AutoAssignAction replaces the first label with a generic one.
        /// </summary>
        public List<string> RecentTypes { get => _RecentTypes; set { if (_RecentTypes != value) { _RecentTypes = value; RaisePropertyChanged(nameof(RecentTypes)); } } }
        /// <summary>
        /// Switching the recency filter changes what GetLastDutyDate counts as the last duty, so
        /// the candidate list is rebuilt for the current row and duty. This needs a selected row,
        /// because SelectedDisplayDuties.Date is read.
        /// </summary>
        public int SelectedRecentTypeIndex { get { return _SelectedRecentTypeIndex; } set { if (_SelectedRecentTypeIndex != value) { _SelectedRecentTypeIndex = value; RaisePropertyChanged(nameof(SelectedRecentTypeIndex)); RaisePropertyChanged(nameof(SelectedDutyRecentFilterType)); SelectDutyPersonList = GetDutyPersonList(SelectedDisplayDuties.Date, _SelectedPersonForDuties, false); } } }
        public DutyMatchModes SelectedDutyRecentFilterType { get { return (DutyMatchModes)SelectedRecentTypeIndex; } }
        /// <summary>
        /// A fresh list of the values 1 through 12 on each read.
        /// </summary>
        public List<int> AutoAssignWeeksAvailable { get { return Enumerable.Range(1, 12).ToList(); } }
        public int AutoAssignWeeks { get { return _AutoAssignWeeks; } set { if (_AutoAssignWeeks != value) { _AutoAssignWeeks = value; RaisePropertyChanged(nameof(AutoAssignWeeks)); } } }
        /// <summary>
        /// These flags are plain properties without change notification. The dialog writes them
        /// through binding, and setting them from code would not refresh the dialog.
        /// </summary>
        public bool AutoAssignDuty1P1 { get => _AutoAssignDuty1P1; set => _AutoAssignDuty1P1 = value; }
        public bool AutoAssignDuty1P2 { get => _AutoAssignDuty1P2; set => _AutoAssignDuty1P2 = value; }
        public bool AutoAssignDuty2P1 { get => _AutoAssignDuty2P1; set => _AutoAssignDuty2P1 = value; }
        public bool AutoAssignDuty2P2 { get => _AutoAssignDuty2P2; set => _AutoAssignDuty2P2 = value; }
        public bool AutoAssignDuty3P1 { get => _AutoAssignDuty3P1; set => _AutoAssignDuty3P1 = value; }
        public bool AutoAssignDuty3P2 { get => _AutoAssignDuty3P2; set => _AutoAssignDuty3P2 = value; }
        public bool AutoAssignDuty4P1 { get => _AutoAssignDuty4P1; set => _AutoAssignDuty4P1 = value; }
        public bool AutoAssignDuty4P2 { get => _AutoAssignDuty4P2; set => _AutoAssignDuty4P2 = value; }
        public bool AutoAssignDuty4P3 { get => _AutoAssignDuty4P3; set => _AutoAssignDuty4P3 = value; }
        public bool AutoAssignDuty4P4 { get => _AutoAssignDuty4P4; set => _AutoAssignDuty4P4 = value; }
        public bool AutoAssignDuty5P1 { get => _AutoAssignDuty5P1; set => _AutoAssignDuty5P1 = value; }
        public bool AutoAssignDuty5P2 { get => _AutoAssignDuty5P2; set => _AutoAssignDuty5P2 = value; }
        public bool AutoAssignDuty6P1 { get => _AutoAssignDuty6P1; set => _AutoAssignDuty6P1 = value; }
        public bool AutoAssignDuty6P2 { get => _AutoAssignDuty6P2; set => _AutoAssignDuty6P2 = value; }
        public bool AutoAssignDuty7P1 { get => _AutoAssignDuty7P1; set => _AutoAssignDuty7P1 = value; }
        public bool AutoAssignDuty7P2 { get => _AutoAssignDuty7P2; set => _AutoAssignDuty7P2 = value; }
        public bool AutoAssignDuty8P1 { get => _AutoAssignDuty8P1; set => _AutoAssignDuty8P1 = value; }
        public bool AutoAssignDuty8P2 { get => _AutoAssignDuty8P2; set => _AutoAssignDuty8P2 = value; }
        public bool AutoAssignDuty9P1 { get => _AutoAssignDuty9P1; set => _AutoAssignDuty9P1 = value; }
        public bool AutoAssignDuty9P2 { get => _AutoAssignDuty9P2; set => _AutoAssignDuty9P2 = value; }

        /// <summary>
        /// Same plain pattern. Its value is read only by PerformAutoAssign.
        /// </summary>
        public bool CheckForExistingAssignment { get => _CheckForExistingAssignment; set => _CheckForExistingAssignment = value; }

        /// <summary>
        /// Builds the label for a row. Weekly grouping gives the range from the date to six days
        /// later, Monday through Sunday. Otherwise a Monday becomes the congregation's midweek
        /// meeting date/time and any other day becomes the weekend meeting date/time, each shown as
        /// short date plus abbreviated day name. Calls in this file pass null for anEvent, so their
        /// labels always use the helper's date.
        /// </summary>
        private string GetDisplayRange(DateTime date, bool maybeForPrinting, CongregationEvent anEvent)
        {
            if ((int)SelectedDutyAssignByPeriod == (int)ScheduleGroupings.Week)
            {
                return HelperMethods.GetDateRangeString(date, date.AddDays(6), NWSSettings.Settings.DateRangeFormat, NWSSettings.ProgramLanguageCultureInfo, maybeForPrinting, false);
            }
            else if (date.DayOfWeek == DayOfWeek.Monday)
            {
                var plannedMeetingDateTime = HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(date.Date, NWSSettings);
                // A meeting-day-change event moves the midweek label only when its start falls on
                // a weekday. A weekend start is left to the weekend branch.
                if (anEvent?.Type == EventTypes.MeetingDayChange && anEvent.StartDate.HasValue && anEvent.StartDate.Value.DayOfWeek != DayOfWeek.Saturday && anEvent.StartDate.Value.DayOfWeek != DayOfWeek.Sunday)
                {
                    plannedMeetingDateTime = anEvent.StartDate.Value;
                }
                return plannedMeetingDateTime.ToString(NWSSettings.Settings.ShortDateFormat) + " [" + NWSSettings.ProgramLanguageCultureInfo.DateTimeFormat.GetAbbreviatedDayName(plannedMeetingDateTime.DayOfWeek) + "]";
            }
            else
            {
                // Every non-Monday row is treated as a weekend row. SetDutiesSchedule creates only
                // Monday and Saturday rows.
                var plannedMeetingDateTime = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(date.Date, NWSSettings);
                if (anEvent?.Type == EventTypes.MeetingDayChange && anEvent.StartDate.HasValue && (anEvent.StartDate.Value.DayOfWeek == DayOfWeek.Saturday || anEvent.StartDate.Value.DayOfWeek == DayOfWeek.Sunday))
                {
                    plannedMeetingDateTime = anEvent.StartDate.Value;
                }
                return plannedMeetingDateTime.ToString(NWSSettings.Settings.ShortDateFormat) + " [" + NWSSettings.ProgramLanguageCultureInfo.DateTimeFormat.GetAbbreviatedDayName(plannedMeetingDateTime.DayOfWeek) + "]";
            }
        }

        /// <summary>
        /// Finds the first stored duty for the date and type, then the candidate whose PersonID, or
        /// rank set from LegacyPersonID, equals its UserID. It returns null if there is no duty or
        /// the assigned person is not in SelectDutyPersonList. In that case the dialog shows the
        /// part empty, and because both the original and the final person resolve to null, an OK
        /// leaves the stored duty untouched.
        /// </summary>
        private PersonWarning GetAssignedDutyPerson(DateTime date, DutyTypes dutyType)
        {
            var dutyAssigned = NWSSettings.DutiesList.FirstOrDefault(x => x.Date.Date == date.Date && x.Type == dutyType);
            return dutyAssigned == null
                ? null
                : SelectDutyPersonList.FirstOrDefault(x => x.PersonID == dutyAssigned.UserID || x.GetRank() == dutyAssigned.UserID);

        }

        /// <summary>
        /// Every duty of this type on this date is deleted first, which also removes any
        /// duplicates. A new duty, with the person's name, is saved only when a person is given, so passing null clears the
        /// part.
        /// </summary>
        private void SetDutyAssigment(DateTime date, DutyTypes dutyType, Person person)
        {
            var dt = date;
            var dty = dutyType;
            // ToList takes a snapshot of the matching duties before any deletion runs.
            var dutyAssignedForDate = NWSSettings.DutiesList.Where(db => db.Date.Date == dt.Date && db.Type == dty).ToList();
            foreach (var duty in dutyAssignedForDate)
            {
                NWSSettings.DeleteDutyById(duty.ID);
            }

            if (person != null)
            {
                // The new duty is dated with the row date passed in and gets a freshly generated
                // ID. It stores both the person's ID and display name.
                NWSSettings.SaveDuty(new Duty { ID = NWSSettings.GenerateUniqueDutyId(), Date = dt, Type = dty, UserID = person.ID, UserName = person.DisplayName }, false);
            }
        }

        /// <summary>
        /// Resolves a dialog row to the Person object in PersonsListHere. A null row, or an ID that
        /// matches nobody, gives null, which SetDutyAssigment treats as clearing the part.
        /// </summary>
        private Person GetPersonFromDutyPerson (PersonWarning person)
        {
            return person == null
                ? null
                : NWSSettings.PersonsListHere.FirstOrDefault(x => x.MatchesPersonIDOrID(person.PersonID));
        }

        /// <summary>
        /// Rebuilds the rows of the duties schedule, from four weeks before the current week to 26
        /// weeks after it. Weekly grouping gives one row per week, starting on its Monday; otherwise
        /// each week has a midweek (Monday) and a weekend (Saturday) row.
        /// </summary>
        public void SetDutiesSchedule()
        {
            // Finds this week's Monday, then goes back four weeks. ((int)DayOfWeek + 6) % 7 counts
            // the days since Monday: for a Wednesday (3) it is (3+6)%7 = 2, so two days back; for
            // a Sunday (0) it is 6. The time part is midnight, since Today is used.
            DateTime monday = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7)).AddDays(-28);
            bool weekly = (int)SelectedDutyAssignByPeriod == (int)ScheduleGroupings.Week;
            var rows = new ObservableCollection<DailyReportModel>();
            // Thirty weeks in all. Indexes 0 to 3 are the four earlier weeks, 4 is the current
            // week, and 5 to 29 are the 25 weeks that follow.
            for (int week = 0; week < 30; week++, monday = monday.AddDays(7))
            {
                // Weekly grouping adds only the Monday. Otherwise Monday and Monday plus five days
                // (Saturday) are added, giving 60 rows instead of 30.
                foreach (DateTime date in weekly ? new[] { monday } : new[] { monday, monday.AddDays(5) })
                {
                    rows.Add(new DailyReportModel { Date = date, DisplayDate = GetDisplayRange(date, false, null) });
                }
            }
            // Replacing the collection leaves the old index pointing into new rows, which is why
            // callers reselect right after.
            DutiesSchedule = rows;
        }

        private void DisplayDuties()
        {
            // Order matters: rows first, then the index against the new rows, then the Duty
            // properties for whichever row is now selected.
            SetDutiesSchedule();
            SelectDutiesForToday();
            // The index may not change, so the selected row's parts are read again here.
            LoadSelectedDisplayDuties();
        }

        /// <summary>
        /// Fills the chosen duty parts on every schedule entry from the start date for the given
        /// number of weeks, each with the first listed person (longest without the duty) who is
        /// not away and has no other part or duty at that meeting. With CheckForExistingAssignment
        /// set, parts already filled are kept.
        /// </summary>
        private void PerformAutoAssign(DateTime startDate, int weeks, ScheduleGroupings grouping, List<int> dutyTypes, bool maybeEnforceTimeRestraints)
        {
            // Takes row dates in the half-open range [startDate, startDate + 7·weeks). For a
            // Monday start and 3 weeks, that covers 21 days, which is three rows in weekly
            // grouping or six in meeting grouping. Dates beyond the 30-week schedule are never
            // reached.
            var dates = DutiesSchedule.Select(x => x.Date).Where(x => x.Date >= startDate.Date && x.Date < startDate.Date.AddDays(7 * weeks)).ToList();
            foreach (var date in dates)
            {
                // dutyTypes holds ints. The explicit type in the foreach casts each one to
                // DutyTypes. Parts are filled in list order for each date.
                foreach (DutyTypes dutyType in dutyTypes)
                {
                    // A row whose UserID is 0 does not count as filled, so it is overwritten.
                    if (CheckForExistingAssignment && NWSSettings.DutiesList.Any(x => x.Date.Date == date.Date && x.Type == dutyType && x.UserID != 0))
                        continue;

                    // The list is rebuilt for each date and part, after any save made earlier in
                    // this loop. The first entry wins, and the list is sorted oldest last duty
                    // first, with people who have none at the front. Future or recent warnings
                    // (FlagTwo, FlagThree) do not exclude anyone.
                    var candidate = GetDutyPersonList(date, dutyType, maybeEnforceTimeRestraints).FirstOrDefault(x => !x.Away && !x.WarningPartThisMeeting && !x.FlagOne);
                    // With no usable candidate, the part keeps whatever it had.
                    if (candidate != null)
                        SetDutyAssigment(date, dutyType, GetPersonFromDutyPerson(candidate));
                }
            }
        }

        /// <summary>
        /// With RangeStart set, it selects the row of that exact date. Otherwise it selects the
        /// first row whose 7-day span holds the current moment. In meeting grouping the spans
        /// overlap, so from Monday to Friday the previous Saturday's row comes first, and on
        /// Saturday or Sunday this week's Monday row does. No match gives -1.
        /// </summary>
        public void SelectDutiesForToday()
        {
            if (RangeStart.HasValue)
            {
                SelectedDisplayDutiesIndex = DutiesSchedule.ToList().FindIndex(x => x.Date.Date == RangeStart.Value.Date);
            }
            else
            {
                SelectedDisplayDutiesIndex = DutiesSchedule.ToList().FindIndex(x => DateTime.Now >= x.Date && DateTime.Now < x.Date.AddDays(7));
            }
        }

        /// <summary>
        /// CanExecute for the select commands: they need a selected row.
        /// </summary>
        private bool ShouldExecuteSaveAssignment()
        {
            return SelectedDisplayDuties != null;
        }

        /// <summary>
        /// The getter creates a new RelayCommand on every read.
        /// </summary>
        public ICommand SelectDuty1Persons { get { return new RelayCommand(SelectDuty1PersonsAction, ShouldExecuteSaveAssignment); } }
        void SelectDuty1PersonsAction()
        {
            // Has to be set before the dialog helper runs, because that helper builds the
            // candidate list from this field.
            _SelectedPersonForDuties = DutyTypes.Duty1P1;
            ShowSelectDutyPersonDialog(NWSSettings.CongregationSchedule.Duty1Name, DutyTypes.Duty1P1, DutyTypes.Duty1P2, DutyTypes.Unknown, DutyTypes.Unknown);
        }

        /// <summary>
        /// Same pattern for duty two: two parts, so parts three and four are Unknown.
        /// </summary>
        public ICommand SelectDuty2Persons { get { return new RelayCommand(() => { _SelectedPersonForDuties = DutyTypes.Duty2P1; ShowSelectDutyPersonDialog(NWSSettings.CongregationSchedule.Duty2Name, DutyTypes.Duty2P1, DutyTypes.Duty2P2, DutyTypes.Unknown, DutyTypes.Unknown); }, ShouldExecuteSaveAssignment); } }

        public ICommand SelectDuty3Persons { get { return new RelayCommand(() => { _SelectedPersonForDuties = DutyTypes.Duty3P1; ShowSelectDutyPersonDialog(NWSSettings.CongregationSchedule.Duty3Name, DutyTypes.Duty3P1, DutyTypes.Duty3P2, DutyTypes.Unknown, DutyTypes.Unknown); }, ShouldExecuteSaveAssignment); } }

        /// <summary>
        /// Duty four is the only duty with four parts, so it passes real types for parts three and
        /// four and gets the larger dialog.
        /// </summary>
        public ICommand SelectDuty4Persons { get { return new RelayCommand(SelectDuty4PersonsAction, ShouldExecuteSaveAssignment); } }
        void SelectDuty4PersonsAction()
        {
            _SelectedPersonForDuties = DutyTypes.Duty4P1;
            ShowSelectDutyPersonDialog(NWSSettings.CongregationSchedule.Duty4Name, DutyTypes.Duty4P1, DutyTypes.Duty4P2, DutyTypes.Duty4P3, DutyTypes.Duty4P4);
        }

        public ICommand SelectDuty5Persons { get { return new RelayCommand(() => { _SelectedPersonForDuties = DutyTypes.Duty5P1; ShowSelectDutyPersonDialog(NWSSettings.CongregationSchedule.Duty5Name, DutyTypes.Duty5P1, DutyTypes.Duty5P2, DutyTypes.Unknown, DutyTypes.Unknown); }, ShouldExecuteSaveAssignment); } }

        public ICommand SelectDuty6Persons { get { return new RelayCommand(SelectDuty6PersonsAction, ShouldExecuteSaveAssignment); } }
        void SelectDuty6PersonsAction()
        {
            _SelectedPersonForDuties = DutyTypes.Duty6P1;
            ShowSelectDutyPersonDialog(NWSSettings.CongregationSchedule.Duty6Name, DutyTypes.Duty6P1, DutyTypes.Duty6P2, DutyTypes.Unknown, DutyTypes.Unknown);
        }

        public ICommand SelectDuty7Persons { get { return new RelayCommand(SelectDuty7PersonsAction, ShouldExecuteSaveAssignment); } }
        void SelectDuty7PersonsAction()
        {
            _SelectedPersonForDuties = DutyTypes.Duty7P1;
            ShowSelectDutyPersonDialog(NWSSettings.CongregationSchedule.Duty7Name, DutyTypes.Duty7P1, DutyTypes.Duty7P2, DutyTypes.Unknown, DutyTypes.Unknown);
        }

        public ICommand SelectDuty8Persons { get { return new RelayCommand(() => { _SelectedPersonForDuties = DutyTypes.Duty8P1; ShowSelectDutyPersonDialog(NWSSettings.CongregationSchedule.Duty8Name, DutyTypes.Duty8P1, DutyTypes.Duty8P2, DutyTypes.Unknown, DutyTypes.Unknown); }, ShouldExecuteSaveAssignment); } }

        public ICommand SelectDuty9Persons { get { return new RelayCommand(() => { _SelectedPersonForDuties = DutyTypes.Duty9P1; ShowSelectDutyPersonDialog(NWSSettings.CongregationSchedule.Duty9Name, DutyTypes.Duty9P1, DutyTypes.Duty9P2, DutyTypes.Unknown, DutyTypes.Unknown); }, ShouldExecuteSaveAssignment); } }

        /// <summary>
        /// Fills the dialog state, shows a modal dialog, and on OK saves only the parts whose
        /// person changed, then rebuilds the view. The candidate list comes from
        /// _SelectedPersonForDuties, so the caller must set that first. Both grids share that one
        /// list.
        /// </summary>
        private void ShowSelectDutyPersonDialog(string selectedDuty, DutyTypes partOneType, DutyTypes partTwoType, DutyTypes partThreeType, DutyTypes partFourType)
        {
            SelectedDutyName = selectedDuty;
            RecentTypes = new List<string> { NWSSettings.ProgramUI.Recent + NWSSettings.ProgramUI.SPACECHAR + selectedDuty, NWSSettings.ProgramUI.Recent + NWSSettings.ProgramUI.SPACECHAR + NWSSettings.ProgramUI.AnyDuty };
            // Built before the selected items, because GetAssignedDutyPerson looks people up in
            // this list.
            SelectDutyPersonList = GetDutyPersonList(SelectedDisplayDuties.Date, _SelectedPersonForDuties, false);
            SelectedDutyPerson1Item = GetAssignedDutyPerson(SelectedDisplayDuties.Date, partOneType);
            SelectedDutyPerson2Item = GetAssignedDutyPerson(SelectedDisplayDuties.Date, partTwoType);

            // The people assigned on opening are kept as Person references so they can be compared
            // after the dialog. Two lookups on the same list return the same object, so unchanged
            // parts compare equal.
            var originalPartOnePerson = GetPersonFromDutyPerson(SelectedDutyPerson1Item);
            var originalPartTwoPerson = GetPersonFromDutyPerson(SelectedDutyPerson2Item);
            Person originalPartThreePerson = null;
            Person originalPartFourPerson = null;
            // Unknown as the part-three type marks a two-part duty. Items 3 and 4 are then left as
            // they were and not compared.
            if ((int)partThreeType != (int)DutyTypes.Unknown)
            {
                SelectedDutyPerson3Item = GetAssignedDutyPerson(SelectedDisplayDuties.Date, partThreeType);
                SelectedDutyPerson4Item = GetAssignedDutyPerson(SelectedDisplayDuties.Date, partFourType);
                originalPartThreePerson = GetPersonFromDutyPerson(SelectedDutyPerson3Item);
                originalPartFourPerson = GetPersonFromDutyPerson(SelectedDutyPerson4Item);
            }

            bool? dialogResult;
            if ((int)partThreeType != (int)DutyTypes.Unknown)
            {
                // Four-part duties use DataGridsDialog, and two-part duties use DualGridDialog,
                // with this object as DataContext for both.
                dialogResult = new DataGridsDialog { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            }
            else
            {
                dialogResult = new DualGridDialog { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            }

            // Only OK writes anything. After Cancel the selected items may differ from storage,
            // but nothing is saved.
            if (dialogResult == true)
            {
                // Remembers the edited row so the rebuild reselects it.
                RangeStart = SelectedDisplayDuties.Date;
                // Reference comparison: a changed person replaces the part, and a person cleared
                // to null deletes it through SetDutyAssigment.
                if (originalPartOnePerson != GetPersonFromDutyPerson(SelectedDutyPerson1Item))
                {
                    SetDutyAssigment(RangeStart.Value, partOneType, GetPersonFromDutyPerson(SelectedDutyPerson1Item));
                }

                if (originalPartTwoPerson != GetPersonFromDutyPerson(SelectedDutyPerson2Item))
                {
                    SetDutyAssigment(RangeStart.Value, partTwoType, GetPersonFromDutyPerson(SelectedDutyPerson2Item));
                }

                if ((int)partThreeType != (int)DutyTypes.Unknown && originalPartThreePerson != GetPersonFromDutyPerson(SelectedDutyPerson3Item))
                {
                    SetDutyAssigment(RangeStart.Value, partThreeType, GetPersonFromDutyPerson(SelectedDutyPerson3Item));
                }

                if ((int)partThreeType != (int)DutyTypes.Unknown && originalPartFourPerson != GetPersonFromDutyPerson(SelectedDutyPerson4Item))
                {
                    SetDutyAssigment(RangeStart.Value, partFourType, GetPersonFromDutyPerson(SelectedDutyPerson4Item));
                }

                DisplayDuties();
            }
        }

        // Clear SelectedDutyPerson1Item
        public ICommand ClearPerson1 { get { return new RelayCommand(() => { SelectedDutyPerson1Item = null; }, () => { return SelectedDutyPerson1Item != null; }); } }
        // Clear SelectedDutyPerson2Item
        public ICommand ClearPerson2 { get { return new RelayCommand(ClearPerson2Action, ClearPerson2CanExecute); } }
        /// <summary>
        /// Disabled when there is nothing to clear. Clearing changes only the dialog selection;
        /// storage changes only after OK.
        /// </summary>
        bool ClearPerson2CanExecute() { return SelectedDutyPerson2Item != null; }
        void ClearPerson2Action() { SelectedDutyPerson2Item = null; }
        // Clear SelectedDutyPerson3Item
        public ICommand ClearPerson3 { get { return new RelayCommand(ClearPerson3Action, ClearPerson3CanExecute); } }
        /// <summary>
        /// Same pattern for part three, which is only shown for four-part duties.
        /// </summary>
        bool ClearPerson3CanExecute() { return SelectedDutyPerson3Item != null; }
        void ClearPerson3Action() { SelectedDutyPerson3Item = null; }
        // Clear SelectedDutyPerson4Item
        public ICommand ClearPerson4 { get { return new RelayCommand(ClearPerson4Action, () => { return SelectedDutyPerson4Item != null; }); } }
        /// <summary>
        /// Same pattern for part four.
        /// </summary>
        void ClearPerson4Action() { SelectedDutyPerson4Item = null; }

        public ICommand AutoAssign { get { return new RelayCommand(AutoAssignAction, AutoAssignCanExecute); } }
        /// <summary>
        /// Needs a selected row, since the selected row's date is where auto-assign starts.
        /// </summary>
        bool AutoAssignCanExecute() { return SelectedDisplayDuties != null; }
        void AutoAssignAction()
        {
            // The diagnostic scope opened here covers the dialog and the whole assignment and ends
            // when the using block exits.
            using (DiagnosticLogHelper.BeginOperation("AutoAssignAction"))
            {
                // Replaces the recency labels with generic ones for the auto-assign dialog.
                RecentTypes = new List<string> { NWSSettings.ProgramUI.RecentDuty, NWSSettings.ProgramUI.Recent + NWSSettings.ProgramUI.SPACECHAR + NWSSettings.ProgramUI.AnyDuty };
                // The dialog binds to this object, so the weeks count, the part flags and
                // CheckForExistingAssignment are set through it.
                var autoAssignDialog = new SimpleDialog3 { Owner = Application.Current.MainWindow, DataContext = this };
                if (autoAssignDialog.ShowDialog() == true)
                {
                    RangeStart = SelectedDisplayDuties.Date;

                    // Collected in fixed order from Duty1P1 to Duty9P2. That order decides which
                    // part gets the first choice of candidates on each date.
                    var allTypes = new List<int>();
                    if (AutoAssignDuty1P1) { allTypes.Add((int)DutyTypes.Duty1P1); }
                    if (AutoAssignDuty1P2) { allTypes.Add((int)DutyTypes.Duty1P2); }
                    if (AutoAssignDuty2P1) { allTypes.Add((int)DutyTypes.Duty2P1); }
                    if (AutoAssignDuty2P2) { allTypes.Add((int)DutyTypes.Duty2P2); }
                    if (AutoAssignDuty3P1) { allTypes.Add((int)DutyTypes.Duty3P1); }
                    if (AutoAssignDuty3P2) { allTypes.Add((int)DutyTypes.Duty3P2); }
                    if (AutoAssignDuty4P1) { allTypes.Add((int)DutyTypes.Duty4P1); }
                    if (AutoAssignDuty4P2) { allTypes.Add((int)DutyTypes.Duty4P2); }
                    if (AutoAssignDuty4P3) { allTypes.Add((int)DutyTypes.Duty4P3); }
                    if (AutoAssignDuty4P4) { allTypes.Add((int)DutyTypes.Duty4P4); }
                    if (AutoAssignDuty5P1) { allTypes.Add((int)DutyTypes.Duty5P1); }
                    if (AutoAssignDuty5P2) { allTypes.Add((int)DutyTypes.Duty5P2); }
                    if (AutoAssignDuty6P1) { allTypes.Add((int)DutyTypes.Duty6P1); }
                    if (AutoAssignDuty6P2) { allTypes.Add((int)DutyTypes.Duty6P2); }
                    if (AutoAssignDuty7P1) { allTypes.Add((int)DutyTypes.Duty7P1); }
                    if (AutoAssignDuty7P2) { allTypes.Add((int)DutyTypes.Duty7P2); }
                    if (AutoAssignDuty8P1) { allTypes.Add((int)DutyTypes.Duty8P1); }
                    if (AutoAssignDuty8P2) { allTypes.Add((int)DutyTypes.Duty8P2); }
                    if (AutoAssignDuty9P1) { allTypes.Add((int)DutyTypes.Duty9P1); }
                    if (AutoAssignDuty9P2) { allTypes.Add((int)DutyTypes.Duty9P2); }

                    // Passes false, so no time restraints: candidate filtering is limited to the
                    // per-meeting flags in PerformAutoAssign.
                    PerformAutoAssign(RangeStart.Value, AutoAssignWeeks, SelectedDutyAssignByPeriod, allTypes, false);

                    DisplayDuties();
                }
            }
        }

        public ICommand ClearDuties { get { return new RelayCommand(ClearDutiesAction, ClearDutiesCanExecute); } }
        /// <summary>
        /// Needs a selected row, whose date is the one cleared.
        /// </summary>
        bool ClearDutiesCanExecute() { return SelectedDisplayDuties != null; }
        void ClearDutiesAction()
        {
            // Plain confirmation; nothing is deleted unless it returns true.
            var confirmDialog = new NoticeDialog(NWSSettings.ProgramUI.AreYouSure, string.Empty, string.Empty)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this,
            };
            if (confirmDialog.ShowDialog() == true)
            {
                RangeStart = SelectedDisplayDuties.Date;
                // Deletes only duties dated exactly on the selected row, of the types
                // IsPlatformDuty accepts. In meeting grouping, clearing a Monday row leaves that
                // week's Saturday row intact.
                ClearWeeklyDuties(RangeStart.Value);

                DisplayDuties();
            }
        }

        /// <summary>
        /// With no selected row, the Duty properties keep their previous values instead of being
        /// cleared. Each lookup skips duties whose UserID is 0, so such placeholders show as empty.
        /// </summary>
        private void LoadSelectedDisplayDuties()
        {
            if (SelectedDisplayDuties != null)
            {
                Duty1P1 = (NWSSettings.DutiesList.FirstOrDefault(a => a.Date.Date == SelectedDisplayDuties.Date.Date && a.UserID != 0 && a.Type == DutyTypes.Duty1P1));
                Duty1P2 = (NWSSettings.DutiesList.FirstOrDefault(a => a.Date.Date == SelectedDisplayDuties.Date.Date && a.UserID != 0 && a.Type == DutyTypes.Duty1P2));

                Duty2P1 = (NWSSettings.DutiesList.FirstOrDefault(a => a.Date.Date == SelectedDisplayDuties.Date.Date && a.UserID != 0 && a.Type == DutyTypes.Duty2P1));
                Duty2P2 = (NWSSettings.DutiesList.FirstOrDefault(a => a.Date.Date == SelectedDisplayDuties.Date.Date && a.UserID != 0 && a.Type == DutyTypes.Duty2P2));
                Duty3P1 = (NWSSettings.DutiesList.FirstOrDefault(a => a.Date.Date == SelectedDisplayDuties.Date.Date && a.UserID != 0 && a.Type == DutyTypes.Duty3P1));
                Duty3P2 = (NWSSettings.DutiesList.FirstOrDefault(a => a.Date.Date == SelectedDisplayDuties.Date.Date && a.UserID != 0 && a.Type == DutyTypes.Duty3P2));
                Duty4P1 = (NWSSettings.DutiesList.FirstOrDefault(a => a.Date.Date == SelectedDisplayDuties.Date.Date && a.UserID != 0 && a.Type == DutyTypes.Duty4P1));
                Duty4P2 = (NWSSettings.DutiesList.FirstOrDefault(a => a.Date.Date == SelectedDisplayDuties.Date.Date && a.UserID != 0 && a.Type == DutyTypes.Duty4P2));
                Duty4P3 = (NWSSettings.DutiesList.FirstOrDefault(a => a.Date.Date == SelectedDisplayDuties.Date.Date && a.UserID != 0 && a.Type == DutyTypes.Duty4P3));
                Duty4P4 = (NWSSettings.DutiesList.FirstOrDefault(a => a.Date.Date == SelectedDisplayDuties.Date.Date && a.UserID != 0 && a.Type == DutyTypes.Duty4P4));
                Duty5P1 = (NWSSettings.DutiesList.FirstOrDefault(a => a.Date.Date == SelectedDisplayDuties.Date.Date && a.UserID != 0 && a.Type == DutyTypes.Duty5P1));
                Duty5P2 = (NWSSettings.DutiesList.FirstOrDefault(a => a.Date.Date == SelectedDisplayDuties.Date.Date && a.UserID != 0 && a.Type == DutyTypes.Duty5P2));
                Duty6P1 = (NWSSettings.DutiesList.FirstOrDefault(a => a.Date.Date == SelectedDisplayDuties.Date.Date && a.UserID != 0 && a.Type == DutyTypes.Duty6P1));
                Duty6P2 = (NWSSettings.DutiesList.FirstOrDefault(a => a.Date.Date == SelectedDisplayDuties.Date.Date && a.UserID != 0 && a.Type == DutyTypes.Duty6P2));
                Duty7P1 = (NWSSettings.DutiesList.FirstOrDefault(a => a.Date.Date == SelectedDisplayDuties.Date.Date && a.UserID != 0 && a.Type == DutyTypes.Duty7P1));
                Duty7P2 = (NWSSettings.DutiesList.FirstOrDefault(a => a.Date.Date == SelectedDisplayDuties.Date.Date && a.UserID != 0 && a.Type == DutyTypes.Duty7P2));
                Duty8P1 = (NWSSettings.DutiesList.FirstOrDefault(a => a.Date.Date == SelectedDisplayDuties.Date.Date && a.UserID != 0 && a.Type == DutyTypes.Duty8P1));
                Duty8P2 = (NWSSettings.DutiesList.FirstOrDefault(a => a.Date.Date == SelectedDisplayDuties.Date.Date && a.UserID != 0 && a.Type == DutyTypes.Duty8P2));
                Duty9P1 = (NWSSettings.DutiesList.FirstOrDefault(a => a.Date.Date == SelectedDisplayDuties.Date.Date && a.UserID != 0 && a.Type == DutyTypes.Duty9P1));
                Duty9P2 = (NWSSettings.DutiesList.FirstOrDefault(a => a.Date.Date == SelectedDisplayDuties.Date.Date && a.UserID != 0 && a.Type == DutyTypes.Duty9P2));
            }
        }

        private void ClearWeeklyDuties(DateTime startOfWeek)
        {
            // ToList snapshots the matches before deleting them.
            foreach (var duty in NWSSettings.DutiesList.Where(x => x.Date.Date == startOfWeek.Date && HelperMethods.IsPlatformDuty(x.Type)).ToList())
            {
                NWSSettings.DeleteDutyById(duty.ID);
            }
        }

        /// <summary> Possible Users from PersonList for this Event Type, prioritized from oldest to most recent </summary>
        private List<PersonWarning> GetDutyPersonList(DateTime date, DutyTypes dutyType, bool maybeEnforceTimeRestraints)
        {
            // Despite its name, plannedMidweekMeetingDateTime becomes the weekend meeting time for
            // a Saturday row. For any other day, such as a weekly Monday row, the first branch
            // applies; a date on any other weekday is kept unchanged.
            var startOfWeek = date;
            var plannedMidweekMeetingDateTime = startOfWeek;
            if (startOfWeek.DayOfWeek == DayOfWeek.Monday)
            {
                plannedMidweekMeetingDateTime = HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(startOfWeek, NWSSettings);
            }
            else if (startOfWeek.DayOfWeek == DayOfWeek.Saturday)
            {
                plannedMidweekMeetingDateTime = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(startOfWeek, NWSSettings);
            }

            // Which meetings are they available for.
            IEnumerable<Person> filteredPersons = NWSSettings.PersonsListHere.Where(day => (int)SelectedDutyAssignByPeriod == (int)ScheduleGroupings.Week
                                                        || day.DutyAvailableMeetings == (int)DutyAvailableMeetings.AllMeetings
                                                        || (day.DutyAvailableMeetings == (int)DutyAvailableMeetings.MidweekMeeting && startOfWeek.DayOfWeek == DayOfWeek.Monday)
                                                        || (day.DutyAvailableMeetings == (int)DutyAvailableMeetings.WeekendMeeting && startOfWeek.DayOfWeek == DayOfWeek.Saturday));
            // Who's eligible for what type of duties
            if (dutyType == DutyTypes.Duty1P1 || dutyType == DutyTypes.Duty1P2)
            {
                filteredPersons = filteredPersons.Where(day => day.UseForDuty1);
            }
            else if (dutyType == DutyTypes.Duty2P1 || dutyType == DutyTypes.Duty2P2)
            {
                filteredPersons = filteredPersons.Where(day => day.UseForDuty2);
            }
            else if (dutyType == DutyTypes.Duty3P1 || dutyType == DutyTypes.Duty3P2)
            {
                filteredPersons = filteredPersons.Where(day => day.UseForDuty3);
            }
            else if (dutyType == DutyTypes.Duty4P1 || dutyType == DutyTypes.Duty4P2 || dutyType == DutyTypes.Duty4P3 || dutyType == DutyTypes.Duty4P4)
            {
                filteredPersons = filteredPersons.Where(day => day.UseForDuty4);
            }
            else if (dutyType == DutyTypes.Duty5P1 || dutyType == DutyTypes.Duty5P2)
            {
                filteredPersons = filteredPersons.Where(day => day.UseForDuty5);
            }
            else if (dutyType == DutyTypes.Duty6P1 || dutyType == DutyTypes.Duty6P2)
            {
                filteredPersons = filteredPersons.Where(day => day.UseForDuty6);
            }
            else if (dutyType == DutyTypes.Duty7P1 || dutyType == DutyTypes.Duty7P2)
            {
                filteredPersons = filteredPersons.Where(day => day.UseForDuty7);
            }
            else if (dutyType == DutyTypes.Duty8P1 || dutyType == DutyTypes.Duty8P2)
            {
                filteredPersons = filteredPersons.Where(day => day.UseForDuty8);
            }
            else if (dutyType == DutyTypes.Duty9P1 || dutyType == DutyTypes.Duty9P2)
            {
                filteredPersons = filteredPersons.Where(day => day.UseForDuty9);
            }

            // Weekly grouping checks conflicts over date to date + 6. Meeting grouping starts at
            // the meeting date/time and leaves weekEndDate at its default value.
            DateTime weekStartDate = default, weekEndDate = default;
            if ((int)SelectedDutyAssignByPeriod == (int)ScheduleGroupings.Week)
            {
                weekStartDate = date;
                weekEndDate = weekStartDate.AddDays(6);
            }
            else
            {
                weekStartDate = plannedMidweekMeetingDateTime;
            }

            // Only when requested, people are dropped if they have a part or duty at this meeting,
            // are away at the meeting time, or fall under the minimum gap. A future duty gives a
            // negative week count, which is also below the minimum. For example, with a minimum of
            // 4, a last duty 14 days earlier gives 2 and the person is dropped.
            if (maybeEnforceTimeRestraints)
            {
                filteredPersons = filteredPersons.Where(day => !GetExistingDutyWarningCheckResults(day, weekStartDate, weekEndDate)
                                                        && !NWSSettings.IsPersonAwayOn(day.ID, plannedMidweekMeetingDateTime)
                                                        && !(GetCurrentWeeksBeforeScheduledDutyDate(date, GetLastDutyDate(day, dutyType)) < NWSSettings.Settings.MinimumTimeBetweenDuties)).ToList();
            }

            var matchingPersonList = new List<PersonWarning>();
            foreach (var freeDay in filteredPersons)
            {
                string warning = string.Empty;
                bool thisAway = false;
                bool thisPartThisMeeting = false;
                bool thisDutyThisMeeting = false;
                bool thisFutureDuty = false;
                bool thisRecentDuty = false;

                // Last duty date under the current recency filter. It may lie after date, since
                // GetLastDutyDate has no date limit.
                var scheduledDate = GetLastDutyDate(freeDay, dutyType);
                var currentWeeksBeforeNextDuty = GetCurrentWeeksBeforeScheduledDutyDate(date, scheduledDate);

                // Being away takes precedence: when it applies, the part, duty and gap checks are
                // skipped, so Away is the only flag set.
                var awayWarning = HelperMethods.GetAwayWarningText(NWSSettings, freeDay, plannedMidweekMeetingDateTime, weekEndDate);
                if (!string.IsNullOrWhiteSpace(awayWarning))
                {
                    thisAway = true;
                    warning = awayWarning;
                }
                else
                {
                    var partWarning = HelperMethods.GetExistingPartWarningText(NWSSettings, freeDay, weekStartDate, weekEndDate);
                    if (!string.IsNullOrWhiteSpace(partWarning))
                    {
                        thisPartThisMeeting = true;
                        warning = partWarning;
                    }

                    // A duty clash is added even after a part clash, with the two texts on
                    // separate lines.
                    var dutyWarning = HelperMethods.GetExistingDutyWarningText(NWSSettings, freeDay, weekStartDate, weekEndDate);
                    if (!string.IsNullOrWhiteSpace(dutyWarning))
                    {
                        thisDutyThisMeeting = true;
                        warning = string.IsNullOrWhiteSpace(warning) ? dutyWarning : warning + Environment.NewLine + dutyWarning;
                    }

                    // A negative count means the last duty falls after this date. For example, a
                    // duty 10 days later gives days = -10 and (int)(-10/7) = -1, so with a minimum
                    // of 4 this reads as a future duty of 1 week. Its text is used only when there
                    // is no other warning.
                    if (currentWeeksBeforeNextDuty < 0 && -currentWeeksBeforeNextDuty < NWSSettings.Settings.MinimumTimeBetweenDuties)
                    {
                        thisFutureDuty = true;
                        if (string.IsNullOrWhiteSpace(warning))
                        {
                            warning = NWSSettings.ProgramUI.FutureDuty + " [" + (-currentWeeksBeforeNextDuty).ToString() + NWSSettings.ProgramUI.SPACECHAR + NWSSettings.ProgramUI.WeeksLOWERCASE + "]";
                        }
                    }
                    else if (currentWeeksBeforeNextDuty > 0 && currentWeeksBeforeNextDuty < NWSSettings.Settings.MinimumTimeBetweenDuties)
                    {
                        thisRecentDuty = true;
                        if (string.IsNullOrWhiteSpace(warning))
                        {
                            warning = NWSSettings.ProgramUI.RecentDuty + " [" + currentWeeksBeforeNextDuty.ToString() + NWSSettings.ProgramUI.SPACECHAR + NWSSettings.ProgramUI.WeeksLOWERCASE + "]";
                        }
                    }
                }

                // The flags map as follows: FlagOne is a duty at this meeting, FlagTwo a future
                // duty too close, FlagThree a recent duty too close. PerformAutoAssign excludes on
                // Away, WarningPartThisMeeting and FlagOne.
                var personWarning = new PersonWarning
                {
                    Away = thisAway,
                    WarningPartThisMeeting = thisPartThisMeeting,
                    FlagOne = thisDutyThisMeeting,
                    FlagTwo = thisFutureDuty,
                    FlagThree = thisRecentDuty,
                    WarningText = warning,
                    PersonID = freeDay.ID
                };
                // The rank taken from LegacyPersonID is the second ID that GetAssignedDutyPerson
                // matches against a stored UserID.
                personWarning.SetRank(freeDay.LegacyPersonID);
                personWarning.FirstName = freeDay.FirstName;
                personWarning.LastName = freeDay.LastName;
                personWarning.HappenedDate = GetLastDutyDate(freeDay, dutyType);
                matchingPersonList.Add(personWarning);
            }

            // Ascending by last duty date. The default comparer puts null (no matching duty)
            // first, so people who never had the duty lead, followed by those whose last duty is
            // oldest.
            return matchingPersonList.OrderBy(x => x.HappenedDate).ToList();
        }

        /// <summary>
        /// Returns the latest stored duty date for the person, either across every duty type
        /// IsPlatformDuty accepts or within the duty's own group, depending on the recency filter.
        /// Future duties are included. A type outside the groups gives null.
        /// </summary>
        public DateTime? GetLastDutyDate(Person freeDay, DutyTypes dutyType)
        {
            Duty matchingDuty = null;
            if (SelectedDutyRecentFilterType == DutyMatchModes.AnyDuty)
            {
                matchingDuty = NWSSettings.DutiesList.Where(a => freeDay.MatchesPersonIDOrID(a.UserID) && HelperMethods.IsPlatformDuty(a.Type)).OrderByDescending(a => a.Date).FirstOrDefault(); // any duty w/ any part
            }
            else if (dutyType == DutyTypes.Duty1P1 || dutyType == DutyTypes.Duty1P2)
            {
                matchingDuty = NWSSettings.DutiesList.Where(a => freeDay.MatchesPersonIDOrID(a.UserID) && (a.Type == DutyTypes.Duty1P1 || a.Type == DutyTypes.Duty1P2)).OrderByDescending(a => a.Date).FirstOrDefault(); // Duty1 w/ either part
            }
            else if (dutyType == DutyTypes.Duty2P1 || dutyType == DutyTypes.Duty2P2)
            {
                matchingDuty = NWSSettings.DutiesList.Where(a => freeDay.MatchesPersonIDOrID(a.UserID) && (a.Type == DutyTypes.Duty2P1 || a.Type == DutyTypes.Duty2P2)).OrderByDescending(a => a.Date).FirstOrDefault(); // Duty2 w/ either part
            }
            else if (dutyType == DutyTypes.Duty3P1 || dutyType == DutyTypes.Duty3P2)
            {
                matchingDuty = NWSSettings.DutiesList.Where(a => freeDay.MatchesPersonIDOrID(a.UserID) && (a.Type == DutyTypes.Duty3P1 || a.Type == DutyTypes.Duty3P2)).OrderByDescending(a => a.Date).FirstOrDefault(); // Duty3 w/ either part
            }
            else if (dutyType == DutyTypes.Duty4P1 || dutyType == DutyTypes.Duty4P2 || dutyType == DutyTypes.Duty4P3 || dutyType == DutyTypes.Duty4P4)
            {
                matchingDuty = NWSSettings.DutiesList.Where(a => freeDay.MatchesPersonIDOrID(a.UserID) && (a.Type == DutyTypes.Duty4P1 || a.Type == DutyTypes.Duty4P2 || a.Type == DutyTypes.Duty4P3 || a.Type == DutyTypes.Duty4P4)).OrderByDescending(a => a.Date).FirstOrDefault(); // Duty4 w/ any part
            }
            else if (dutyType == DutyTypes.Duty5P1 || dutyType == DutyTypes.Duty5P2)
            {
                matchingDuty = NWSSettings.DutiesList.Where(a => freeDay.MatchesPersonIDOrID(a.UserID) && (a.Type == DutyTypes.Duty5P1 || a.Type == DutyTypes.Duty5P2)).OrderByDescending(a => a.Date).FirstOrDefault(); // Duty5 w/ either part
            }
            else if (dutyType == DutyTypes.Duty6P1 || dutyType == DutyTypes.Duty6P2)
            {
                matchingDuty = NWSSettings.DutiesList.Where(a => freeDay.MatchesPersonIDOrID(a.UserID) && (a.Type == DutyTypes.Duty6P1 || a.Type == DutyTypes.Duty6P2)).OrderByDescending(a => a.Date).FirstOrDefault(); // Duty6 w/ either part
            }
            else if (dutyType == DutyTypes.Duty7P1 || dutyType == DutyTypes.Duty7P2)
            {
                matchingDuty = NWSSettings.DutiesList.Where(a => freeDay.MatchesPersonIDOrID(a.UserID) && (a.Type == DutyTypes.Duty7P1 || a.Type == DutyTypes.Duty7P2)).OrderByDescending(a => a.Date).FirstOrDefault(); // Duty7 w/ either part
            }
            else if (dutyType == DutyTypes.Duty8P1 || dutyType == DutyTypes.Duty8P2)
            {
                matchingDuty = NWSSettings.DutiesList.Where(a => freeDay.MatchesPersonIDOrID(a.UserID) && (a.Type == DutyTypes.Duty8P1 || a.Type == DutyTypes.Duty8P2)).OrderByDescending(a => a.Date).FirstOrDefault(); // Duty8 w/ either part
            }
            else if (dutyType == DutyTypes.Duty9P1 || dutyType == DutyTypes.Duty9P2)
            {
                matchingDuty = NWSSettings.DutiesList.Where(a => freeDay.MatchesPersonIDOrID(a.UserID) && (a.Type == DutyTypes.Duty9P1 || a.Type == DutyTypes.Duty9P2)).OrderByDescending(a => a.Date).FirstOrDefault(); // Duty9 w/ either part
            }

            // In meeting grouping, the stored row date is converted to the actual meeting
            // date/time: Monday rows become the midweek meeting and any other day the weekend
            // meeting. Weekly grouping returns the stored date as is.
            if (matchingDuty != null && NWSSettings.CongregationSchedule.DutiesAssignByPeriod == (int)ScheduleGroupings.Meeting)
            {
                DateTime startDate = default;
                if (matchingDuty.Date.DayOfWeek == DayOfWeek.Monday)
                {
                    startDate = HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(matchingDuty.Date, NWSSettings);
                }
                else
                {
                    startDate = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(matchingDuty.Date, NWSSettings);
                }

                return startDate;
            }

            return matchingDuty?.Date;
        }

        /// <summary>
        /// Counts whole weeks from scheduledDate up to date. A positive result means the last duty
        /// came before date, and a negative one means after. A gap of 1 to 6 days counts as ±1
        /// rather than 0, and larger gaps truncate toward zero, so 13 days gives 1 and 14 gives 2.
        /// Zero days gives 0.
        /// </summary>
        private int GetCurrentWeeksBeforeScheduledDutyDate(DateTime date, DateTime? scheduledDate)
        {
            if (scheduledDate != null && scheduledDate.HasValue)
            {
                double days = (date.Date - scheduledDate.Value.Date).TotalDays;
                if (days > 0 && days < 7)
                {
                    return 1;
                }
                else if (days < 0 && days > -7)
                {
                    return -1;
                }

                return (int)(days / 7);
            }
            else
            {
                // With no history the gap counts as 12 weeks, so such a person is treated as
                // recent only if MinimumTimeBetweenDuties is above 12.
                return 12;
            }
        }

        /// <summary>
        /// True when either helper returns non-blank warning text. The part check runs first and
        /// short-circuits the duty check.
        /// </summary>
        private bool GetExistingDutyWarningCheckResults(Person person, DateTime plannedMeetingDateTime, DateTime weekEndDate)
        {
            string warning;
            warning = HelperMethods.GetExistingPartWarningText(NWSSettings, person, plannedMeetingDateTime, weekEndDate);
            if (!string.IsNullOrWhiteSpace(warning))
            {
                return true;
            }

            warning = HelperMethods.GetExistingDutyWarningText(NWSSettings, person, plannedMeetingDateTime, weekEndDate);
            if (!string.IsNullOrWhiteSpace(warning))
            {
                return true;
            }

            return false;
        }

        /// <summary> Clear the duty assignments of these types on this Date and all future Dates (including this Date) </summary>
        private void ClearPersonFromDutiesRoster(DateTime date, List<int> types)
        {
            // Turns the int codes back into DutyTypes so they can be compared with each stored
            // duty's Type.
            var dutyTypes = types.Select(x => (DutyTypes)x).ToList();
            // Covers the given date and every later one, regardless of weekday. The snapshot is
            // taken before deleting.
            foreach (var duty in NWSSettings.DutiesList.Where(a => a.Date.Date >= date.Date && dutyTypes.Contains(a.Type)).ToList())
            {
                NWSSettings.DeleteDutyById(duty.ID);
            }
        }

        /// <summary>
        /// Counts the people in PersonsListHere for whom CanDoDuty returns true for the given type
        /// code.
        /// </summary>
        private int GetPersonCountForDutyType(int dutyType)
        {
            return NWSSettings.PersonsListHere.Count(x => x.CanDoDuty((DutyTypes)dutyType));
        }

        void ShowCampPersonCountErrorDialog()
        {
            // Modal warning owned by the main window, showing the localized not-enough-persons
            // text.
            new MustHaveCountPersonOrMoreCampaignWarning(NWSSettings.ProgramUI.AutoAssignNotEnoughPersonsAvailable) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
        }
    }
}
