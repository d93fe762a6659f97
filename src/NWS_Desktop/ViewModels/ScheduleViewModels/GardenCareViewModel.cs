/*
 * Drives the garden care schedule screen. It turns the shared duty list into one row per week or
 * month, each row carrying assignee names for four slots (two per garden care type), and lets the
 * user pick, auto-assign or clear assignees. All reads and writes go through the NWSDataObject
 * passed in. Every edit is followed by SetGardenCareSchedule, which rebuilds the rows from scratch
 * and reselects the row at or after the last selected date. The slot commands fill candidate
 * lists, preselect the stored assignee and open a dialog bound to this object, replacing the duty
 * only when the choice changed. Auto assignment repeatedly takes the first candidate of lists
 * sorted by how long ago each last served.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.Views.OtherViews;
using NWS_Desktop.Views.ScheduleViews;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;

namespace NWS_Desktop.ViewModels.ScheduleViewModels
{
    /// <summary>
    /// Serves as DataContext of each dialog it opens (warning, select-user and auto-assign), so
    /// choices made there land in this object's Selected... properties before the commands act on
    /// them.
    /// </summary>
    internal class GardenCareViewModel : ObservableObject
    {
        #region Initialize
        /// <summary>
        /// Holds duties, people, groups, congregation settings and UI strings; every query and edit
        /// in this class goes through it, and it is only set in the constructor.
        /// </summary>
        private readonly NWSDataObject _nwsDataObject;

        /// <summary>
        /// Date of the last selected row. After each rebuild it is used to reselect the first row
        /// on or after it, so the selection survives SetGardenCareSchedule replacing every row
        /// object. It starts at the current time.
        /// </summary>
        private DateTime _selectedDate = DateTime.Now;

        /// <summary>
        /// Empty until the first SetGardenCareSchedule call fills it.
        /// </summary>
        private ObservableCollection<ScheduleRow> _gardenCareSchedule = new ObservableCollection<ScheduleRow>();
        private ScheduleRow _selectedDisplayGardenCareSchedule;
        /// <summary>
        /// Backing index for SelectedAssignToType. It is not reset between slot dialogs, so a slot
        /// without a stored duty opens with the type chosen last.
        /// </summary>
        private int _selectedAssignToTypeIndex;
        private List<Person> _personsList;
        private Person _selectedPerson;
        private List<FieldServiceGroup> _fieldServiceGroupsList;
        private FieldServiceGroup _selectedFieldServiceGroup;
        private List<OtherGroup> _otherGroupsList;
        private OtherGroup _selectedOtherGroup;
        private PublicSpeakerCongregation _selectedNeighborCongregation;

        /// <summary>
        /// Decide which of the four slots SetAutoAssign fills; only type 1, slot 1 starts enabled.
        /// Slots left off are still cleared from the start date onward.
        /// </summary>
        public bool AutoAssignGardenCareType1U1 { get; set; } = true;
        public bool AutoAssignGardenCareType1U2 { get; set; }
        public bool AutoAssignGardenCareType2U1 { get; set; }
        public bool AutoAssignGardenCareType2U2 { get; set; }

        /// <summary>
        /// Number of weeks or months SetAutoAssign covers, 4 by default; AutoAssignPeriodsAvailable
        /// offers 1 to 12.
        /// </summary>
        private int _selectedAutoAssignPeriod = 4;

        public GardenCareViewModel(NWSDataObject nwsDataObject)
        {
            // Builds no rows; SetGardenCareSchedule has to be called before the schedule shows
            // anything.
            _nwsDataObject = nwsDataObject;    
        }


        /// <summary>
        /// Period index stored in the congregation schedule. Elsewhere in this class 0 is treated
        /// as weeks, and any other value as months.
        /// </summary>
        public int SelectedAssignByPeriodIndex
        {
            get
            {
                return _nwsDataObject.CongregationSchedule.GardenCareAssignByPeriod;
            }
            // Rows are matched to duties by exact date, and the two periods use different row
            // dates, so a change of period needs confirmation. On OK every garden care duty is
            // deleted, the new period is stored and the rows are rebuilt. On cancel only a change
            // notice is raised, which makes the bound control read back the unchanged stored
            // value.
            set
            {
                if (_nwsDataObject.CongregationSchedule.GardenCareAssignByPeriod != value)
                {
                    var result = new CustomWarningSmallView(_nwsDataObject.ProgramUI.WarningPermanentlyDeleteData, _nwsDataObject.ProgramUI.AreYouAbsolutelySure)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this,
                    }.ShowDialog();

                    if (result == true)
                    {
                        // ToList takes a snapshot so the loop does not enumerate DutiesList while
                        // DeleteDuty works on it.
                        foreach (var duty in _nwsDataObject.DutiesList.Where(x => HelperMethods.IsGardenCareDuty(x.Type)).ToList())
                        {
                            _nwsDataObject.DeleteDuty(duty.ID);
                        }

                        _nwsDataObject.CongregationSchedule.GardenCareAssignByPeriod = value;
                        RaisePropertyChanged("SelectedAssignByPeriodIndex");
                        // SelectedGardenCareAssignByPeriod is computed from the index, so it needs
                        // its own notice.
                        RaisePropertyChanged("SelectedGardenCareAssignByPeriod");
                        SetGardenCareSchedule();
                    }
                    else
                    {
                        RaisePropertyChanged("SelectedAssignByPeriodIndex");
                    }
                }
            }
        }

        /// <summary>
        /// Typed view of the period index, cast directly, so stored values must match the enum's
        /// numeric values.
        /// </summary>
        public PublicSpeakerSharing.AssignByPeriodTypes SelectedGardenCareAssignByPeriod
        {
            get { return (PublicSpeakerSharing.AssignByPeriodTypes)SelectedAssignByPeriodIndex; }
        }


        public ObservableCollection<ScheduleRow> GardenCareSchedule
        {
            get
            {
                return _gardenCareSchedule;
            }
            set
            {
                if (_gardenCareSchedule != value)
                {
                    _gardenCareSchedule = value;
                    RaisePropertyChanged("GardenCareSchedule");
                }
            }
        }

        public ScheduleRow SelectedDisplayGardenCareSchedule
        {
            get
            {
                return _selectedDisplayGardenCareSchedule;
            }
            // Setting a row also raises notices for the derived
            // IsSelectedDisplayGardenCareScheduleSelected and DisplayDate. A null value (no rows,
            // or no row after the remembered date) leaves _selectedDate as it was, so the next
            // rebuild still aims at the old date.
            set
            {
                if (_selectedDisplayGardenCareSchedule != value)
                {
                    _selectedDisplayGardenCareSchedule = value;

                    RaisePropertyChanged("SelectedDisplayGardenCareSchedule");
                    RaisePropertyChanged("IsSelectedDisplayGardenCareScheduleSelected");
                    RaisePropertyChanged("DisplayDate");

                    if (value != null)
                    {
                        _selectedDate = value.Date;
                    }           
                }
            }
        }

        public bool IsSelectedDisplayGardenCareScheduleSelected
        {
            get
            {
                return SelectedDisplayGardenCareSchedule != null;
            }
        }

        public int SelectedAssignToTypeIndex
        {
            get
            {
                return _selectedAssignToTypeIndex;
            }
            set
            {
                // Negative values are ignored, such as the -1 a WPF selector reports with nothing
                // selected, so the last valid type stays. Choosing MyCongregation puts a
                // placeholder congregation carrying this congregation's ID into
                // SelectedNeighborCongregation. AddNewSelectUserDuty and HasUserChanged need it
                // non-null for that type.
                if (_selectedAssignToTypeIndex != value && value >= 0)
                {
                    _selectedAssignToTypeIndex = value;
                    RaisePropertyChanged("SelectedAssignToTypeIndex");
                    RaisePropertyChanged("SelectedAssignToType");

                    if (SelectedAssignToType == AssignToTypes.MyCongregation)
                    {
                        SelectedNeighborCongregation = new PublicSpeakerCongregation() { ID = _nwsDataObject.Congregation.ID };
                    }
                }
            }
        }

        public AssignToTypes SelectedAssignToType
        {
            get
            {
                return (AssignToTypes)SelectedAssignToTypeIndex;
            }
        }

        /// <summary>
        /// Slot being edited or auto-assigned. CreateUserLists reads it to pick the candidate
        /// filter and the history it sorts by.
        /// </summary>
        public DutyTypes SelectedDutyType { get; set; }

        /// <summary>
        /// Caption for the select-user dialog: the type 1 name for both type 1 slots, the type 2
        /// name for both type 2 slots.
        /// </summary>
        public string SelectedTypeName { get; set; }

        public List<Person> PersonsList
        {
            get
            {
                return _personsList;
            }
            set
            {
                if(_personsList != value)
                {
                    _personsList = value;
                    RaisePropertyChanged("PersonsList");
                }
            }
        }

        public Person SelectedPerson
        {
            get
            {
                return _selectedPerson;
            }
            set
            {
                if (_selectedPerson != value)
                {
                    _selectedPerson = value;
                    RaisePropertyChanged("SelectedPerson");
                }
            }
        }

        public List<FieldServiceGroup> FieldServiceGroupsList
        {
            get
            {
                return _fieldServiceGroupsList;
            }
            set
            {
                if (_fieldServiceGroupsList != value)
                {
                    _fieldServiceGroupsList = value;
                    RaisePropertyChanged("FieldServiceGroupsList");
                }
            }
        }

        public FieldServiceGroup SelectedFieldServiceGroup
        {
            get
            {
                return _selectedFieldServiceGroup;
            }
            set
            {
                if (_selectedFieldServiceGroup != value)
                {
                    _selectedFieldServiceGroup = value;
                    RaisePropertyChanged("SelectedFieldServiceGroup");
                }
            }
        }

        public List<OtherGroup> OtherGroupsList
        {
            get
            {
                return _otherGroupsList;
            }
            set
            {
                if (_otherGroupsList != value)
                {
                    _otherGroupsList = value;
                    RaisePropertyChanged("OtherGroupsList");
                }
            }
        }

        public OtherGroup SelectedOtherGroup
        {
            get
            {
                return _selectedOtherGroup;
            }
            set
            {
                if (_selectedOtherGroup != value)
                {
                    _selectedOtherGroup = value;
                    RaisePropertyChanged("SelectedOtherGroup");
                }
            }
        }

        public PublicSpeakerCongregation SelectedNeighborCongregation
        {
            get
            {
                return _selectedNeighborCongregation;
            }
            set
            {
                if (_selectedNeighborCongregation != value)
                {
                    _selectedNeighborCongregation = value;
                    RaisePropertyChanged("SelectedNeighborCongregation");
                }
            }
        }

        /// <summary>
        /// Returns a new list of 1 to 12 on each read.
        /// </summary>
        public List<int> AutoAssignPeriodsAvailable
        {
            get
            {
                return Enumerable.Range(1, 12).ToList();
            }
        }

        public int SelectedAutoAssignPeriod
        {
            get
            {
                return _selectedAutoAssignPeriod;
            }
            set
            {
                if (_selectedAutoAssignPeriod != value)
                {
                    _selectedAutoAssignPeriod = value;
                    RaisePropertyChanged("SelectedAutoAssignPeriod");
                }
            }
        }

        /// <summary>
        /// Unit label for the auto-assign period: weeks when the stored period is 0, months for any
        /// other value.
        /// </summary>
        public string AutoAssignPeriodType
        {
            get
            {
                if (_nwsDataObject.CongregationSchedule.GardenCareAssignByPeriod == 0)
                {
                    return _nwsDataObject.ProgramUI.Weeks;
                }
                else
                {
                    return _nwsDataObject.ProgramUI.Months;
                }
            }
        }

        #endregion



        /// <summary>
        /// Header text for the selected row, built the same way as the row's own DisplayDate in
        /// SetGardenCareSchedule. For weeks it is a range from the row date to six days later, so a
        /// Monday row ends on Sunday. For months it is the month name and year in the program's
        /// culture. It is empty when no row is selected.
        /// </summary>
        public string DisplayDate
        {
            get
            {
                if (SelectedDisplayGardenCareSchedule != null)
                {
                    if (SelectedGardenCareAssignByPeriod == PublicSpeakerSharing.AssignByPeriodTypes.Week)
                    {
                        return HelperMethods.GetDateRangeString(SelectedDisplayGardenCareSchedule.Date, SelectedDisplayGardenCareSchedule.Date.AddDays(6), _nwsDataObject.Settings.DateRangeFormat, _nwsDataObject.ProgramLanguageCultureInfo);
                    }
                    else
                    {
                        return SelectedDisplayGardenCareSchedule.Date.ToString("MMMM yyyy", _nwsDataObject.ProgramLanguageCultureInfo);
                    }
                }
                
                return "";
            }
        }

        #region Set Garden Care Schedule
        /// <summary>
        /// Rebuilds the whole row list from DutiesList, and must run after any change to garden
        /// care duties, because rows hold copied names rather than links to duties. Weekly mode
        /// walks week by week from about three months back to six months ahead, roughly 39 rows.
        /// Monthly mode walks first days of months from three months back to nine months ahead,
        /// about 13 rows.
        /// </summary>
        public void SetGardenCareSchedule()
        {
            var gardenCareSchedule = new ObservableCollection<ScheduleRow>();

            // Week rows start on the Monday GetNextWeekday returns for the date three months back.
            // Duties created from a row use that row's Date, so they match again on the next
            // rebuild.
            var date = HelperMethods.GetNextWeekday(DateTime.Now.Date.AddMonths(-3), DayOfWeek.Monday);
            var endDate = DateTime.Now.AddMonths(6);

            // Monthly rows start on the first day of the month three months back; in month 5 the
            // first row is the first of month 2.
            if (SelectedGardenCareAssignByPeriod == PublicSpeakerSharing.AssignByPeriodTypes.Month)
            {
                date = new DateTime(DateTime.Now.Date.AddMonths(-3).Year, DateTime.Now.Date.AddMonths(-3).Month, 1);
                endDate = DateTime.Now.AddMonths(9);
            }

            while(date < endDate)
            {
                // One duty per slot per row. A duty counts only if its date equals the row date
                // exactly and it names a user or a congregation; if several match, the first in
                // DutiesList wins. In monthly mode a duty therefore shows only if it is dated the
                // first of the month.
                var duty1U1 = _nwsDataObject.DutiesList.Where(x => x.Date.Date == date.Date && (x.UserID != 0 || x.NeighborCongregationID != "") && x.Type == DutyTypes.GardenCareType1U1).ToList().FirstOrDefault();
                var duty1U2 = _nwsDataObject.DutiesList.Where(x => x.Date.Date == date.Date && (x.UserID != 0 || x.NeighborCongregationID != "") && x.Type == DutyTypes.GardenCareType1U2).ToList().FirstOrDefault();
                var duty2U1 = _nwsDataObject.DutiesList.Where(x => x.Date.Date == date.Date && (x.UserID != 0 || x.NeighborCongregationID != "") && x.Type == DutyTypes.GardenCareType2U1).ToList().FirstOrDefault();
                var duty2U2 = _nwsDataObject.DutiesList.Where(x => x.Date.Date == date.Date && (x.UserID != 0 || x.NeighborCongregationID != "") && x.Type == DutyTypes.GardenCareType2U2).ToList().FirstOrDefault();

                // An empty name marks an unassigned slot.
                var userName1U1 = "";
                var userName1U2 = "";
                var userName2U1 = "";
                var userName2U2 = "";

                if (duty1U1 != null)
                {
                    userName1U1 = GetGardenCareUserName(duty1U1);
                }

                if (duty1U2 != null)
                {
                    userName1U2 = GetGardenCareUserName(duty1U2);
                }

                if (duty2U1 != null)
                {
                    userName2U1 = GetGardenCareUserName(duty2U1);
                }

                if (duty2U2 != null)
                {
                    userName2U2 = GetGardenCareUserName(duty2U2);
                }

                // ScheduleRow's FirstName, LastName, Address1 and Address2 carry the names for
                // slots 1U1, 1U2, 2U1 and 2U2 in that order, so column bindings read these fields.
                gardenCareSchedule.Add(new ScheduleRow()
                {
                    Date = date,
                    DisplayDate = SelectedGardenCareAssignByPeriod == PublicSpeakerSharing.AssignByPeriodTypes.Week 
                    ? HelperMethods.GetDateRangeString(date, date.AddDays(6), _nwsDataObject.Settings.DateRangeFormat, _nwsDataObject.ProgramLanguageCultureInfo) 
                    : date.ToString("MMMM yyyy", _nwsDataObject.ProgramLanguageCultureInfo),
                    FirstName = userName1U1,
                    LastName = userName1U2,
                    Address1 = userName2U1,
                    Address2 = userName2U2,
                });

                // Step by the same unit as the start date so every row date stays a Monday or a
                // first of month.
                if (SelectedGardenCareAssignByPeriod == PublicSpeakerSharing.AssignByPeriodTypes.Week)
                {
                    date = date.AddDays(7);
                }
                else
                {
                    date = date.AddMonths(1);
                }
            }

            // Replacing the collection raises one change notice rather than one per row. The
            // selection then moves to the first new row on or after the remembered date, since the
            // old row objects are gone.
            GardenCareSchedule = gardenCareSchedule;
            SelectedDisplayGardenCareSchedule = GardenCareSchedule.Where(x => x.Date >= _selectedDate).FirstOrDefault();
        }

        /// <summary>
        /// Resolves a display name by AssignTo. UserID holds a person, field service group or other
        /// group ID depending on that type. Neighbor congregations use NeighborCongregationID, and
        /// MyCongregation shows this congregation's own name. Any other AssignTo value gives an
        /// empty string.
        /// </summary>
        private string GetGardenCareUserName(Duty duty)
        {
            if (duty.AssignTo == AssignToTypes.Person)
            {
                return _nwsDataObject.GetPersonName(duty.UserID, NameFormats.DisplayName);
            }
            else if (duty.AssignTo == AssignToTypes.FieldServiceGroup)
            {
                return _nwsDataObject.GetFieldServiceGroupName(duty.UserID);
            }
            else if (duty.AssignTo == AssignToTypes.OtherGroup)
            {
                return _nwsDataObject.GetOtherGroupName(duty.UserID);
            }
            else if (duty.AssignTo == AssignToTypes.NeighborCongregation)
            {
                return _nwsDataObject.GetPublicSpeakerCongregationName(duty.NeighborCongregationID);
            }
            else if (duty.AssignTo == AssignToTypes.MyCongregation)
            {
                return _nwsDataObject.Congregation.Name;
            }

            return "";
        }

        /// <summary>
        /// Fills the three candidate lists for SelectedDutyType. Persons are filtered by the flag
        /// for the slot's garden care type; groups are not filtered. Each list is ordered by the
        /// date of the candidate's latest duty of the same type (either slot, via IsSameType). A
        /// null date sorts before any date, so those never assigned come first. Example: A last
        /// served in week 10, B never, C in week 6 gives B, C, A.
        /// </summary>
        private void CreateUserLists()
        {
            if (SelectedDutyType == DutyTypes.GardenCareType1U1 || SelectedDutyType == DutyTypes.GardenCareType1U2)
            {
                PersonsList = _nwsDataObject.PersonsListHere.Where(x => x.UseForGardenCareType1)
                    .OrderBy(x => _nwsDataObject.DutiesList.Where(y => y.UserID == x.PersonID && IsSameType(y.Type, SelectedDutyType))
                    .OrderByDescending(a => a.Date).FirstOrDefault()?.Date).ToList();
            }
            else
            {
                PersonsList = _nwsDataObject.PersonsListHere.Where(x => x.UseForGardenCareType2)
                    .OrderBy(x => _nwsDataObject.DutiesList.Where(y => y.UserID == x.PersonID && IsSameType(y.Type, SelectedDutyType))
                    .OrderByDescending(a => a.Date).FirstOrDefault()?.Date).ToList();
            }

            FieldServiceGroupsList = _nwsDataObject.FieldServiceGroupsList
                .OrderBy(x => _nwsDataObject.DutiesList.Where(y => y.UserID == x.ID && IsSameType(y.Type, SelectedDutyType))
                .OrderByDescending(a => a.Date).FirstOrDefault()?.Date).ToList();

            OtherGroupsList = _nwsDataObject.OtherGroupsList
                .OrderBy(x => _nwsDataObject.DutiesList.Where(y => y.UserID == x.ID && IsSameType(y.Type, SelectedDutyType))
                .OrderByDescending(a => a.Date).FirstOrDefault()?.Date).ToList();
        }

        #endregion

    
        /// <summary>
        /// Clears every garden care duty from startDate onward, then walks one period at a time,
        /// adding a duty to each enabled slot for the chosen assignee type. Only Person,
        /// FieldServiceGroup and OtherGroup are auto-assigned; for congregation types future duties
        /// are cleared and nothing is added. An empty candidate list leaves the slot empty.
        /// </summary>
        public void SetAutoAssign(DateTime startDate, int autoAssignPeriod, AssignToTypes dutyAssignedToType)
        {
            ClearFutureAssignments(startDate);

            var date = startDate;
            // Example: weekly with autoAssignPeriod 4 gives startDate plus 28 days, so the loop
            // fills startDate and the next three weeks.
            var endDate = _nwsDataObject.CongregationSchedule.GardenCareAssignByPeriod == 0 ? startDate.AddDays(7 * autoAssignPeriod) : startDate.AddMonths(autoAssignPeriod);

            // The end is capped at the horizon SetGardenCareSchedule displays, nine months ahead
            // for months and six for weeks, so no duties are created beyond the last row.
            if (_nwsDataObject.CongregationSchedule.GardenCareAssignByPeriod == 1 && endDate > DateTime.Now.AddMonths(9))
            {
                endDate = DateTime.Now.AddMonths(9);
            }
            else if (_nwsDataObject.CongregationSchedule.GardenCareAssignByPeriod == 0 && endDate > DateTime.Now.AddMonths(6))
            {
                endDate = DateTime.Now.AddMonths(6);
            }

            while (date < endDate)
            {
                // CreateUserLists is rerun for each slot and period, so the order is recomputed
                // from DutiesList each time. If AddUpdateDuty adds to DutiesList, the person just
                // given slot 1 sorts behind the others for slot 2 in the same period, because
                // IsSameType pools both slots of a type.
                if (AutoAssignGardenCareType1U1)
                {
                    SelectedDutyType = DutyTypes.GardenCareType1U1;
                    CreateUserLists();

                    // The first entry is the candidate who has gone longest without this garden
                    // care type.
                    if(dutyAssignedToType == AssignToTypes.Person && PersonsList.FirstOrDefault() != null)
                    {
                        _nwsDataObject.AddUpdateDuty(new Duty() { ID = _nwsDataObject.DutyNextID(), Date = date.Date, Type = SelectedDutyType, UserID = PersonsList.FirstOrDefault().PersonID, AssignTo = dutyAssignedToType }, false);
                    }
                    else if(dutyAssignedToType == AssignToTypes.FieldServiceGroup && FieldServiceGroupsList.FirstOrDefault() != null)
                    {
                        _nwsDataObject.AddUpdateDuty(new Duty() { ID = _nwsDataObject.DutyNextID(), Date = date.Date, Type = SelectedDutyType, UserID = FieldServiceGroupsList.FirstOrDefault().ID, AssignTo = dutyAssignedToType }, false);
                    }
                    else if (dutyAssignedToType == AssignToTypes.OtherGroup && OtherGroupsList.FirstOrDefault() != null)
                    {
                        _nwsDataObject.AddUpdateDuty(new Duty() { ID = _nwsDataObject.DutyNextID(), Date = date.Date, Type = SelectedDutyType, UserID = OtherGroupsList.FirstOrDefault().ID, AssignTo = dutyAssignedToType }, false);
                    }
                }

                if (AutoAssignGardenCareType1U2)
                {
                    SelectedDutyType = DutyTypes.GardenCareType1U2;
                    CreateUserLists();

                    if (dutyAssignedToType == AssignToTypes.Person && PersonsList.FirstOrDefault() != null)
                    {
                        _nwsDataObject.AddUpdateDuty(new Duty() { ID = _nwsDataObject.DutyNextID(), Date = date.Date, Type = SelectedDutyType, UserID = PersonsList.FirstOrDefault().PersonID, AssignTo = dutyAssignedToType }, false);
                    }
                    else if (dutyAssignedToType == AssignToTypes.FieldServiceGroup && FieldServiceGroupsList.FirstOrDefault() != null)
                    {
                        _nwsDataObject.AddUpdateDuty(new Duty() { ID = _nwsDataObject.DutyNextID(), Date = date.Date, Type = SelectedDutyType, UserID = FieldServiceGroupsList.FirstOrDefault().ID, AssignTo = dutyAssignedToType }, false);
                    }
                    else if (dutyAssignedToType == AssignToTypes.OtherGroup && OtherGroupsList.FirstOrDefault() != null)
                    {
                        _nwsDataObject.AddUpdateDuty(new Duty() { ID = _nwsDataObject.DutyNextID(), Date = date.Date, Type = SelectedDutyType, UserID = OtherGroupsList.FirstOrDefault().ID, AssignTo = dutyAssignedToType }, false);
                    }
                }

                if (AutoAssignGardenCareType2U1)
                {
                    SelectedDutyType = DutyTypes.GardenCareType2U1;
                    CreateUserLists();

                    if (dutyAssignedToType == AssignToTypes.Person && PersonsList.FirstOrDefault() != null)
                    {
                        _nwsDataObject.AddUpdateDuty(new Duty() { ID = _nwsDataObject.DutyNextID(), Date = date.Date, Type = SelectedDutyType, UserID = PersonsList.FirstOrDefault().PersonID, AssignTo = dutyAssignedToType }, false);
                    }
                    else if (dutyAssignedToType == AssignToTypes.FieldServiceGroup && FieldServiceGroupsList.FirstOrDefault() != null)
                    {
                        _nwsDataObject.AddUpdateDuty(new Duty() { ID = _nwsDataObject.DutyNextID(), Date = date.Date, Type = SelectedDutyType, UserID = FieldServiceGroupsList.FirstOrDefault().ID, AssignTo = dutyAssignedToType }, false);
                    }
                    else if (dutyAssignedToType == AssignToTypes.OtherGroup && OtherGroupsList.FirstOrDefault() != null)
                    {
                        _nwsDataObject.AddUpdateDuty(new Duty() { ID = _nwsDataObject.DutyNextID(), Date = date.Date, Type = SelectedDutyType, UserID = OtherGroupsList.FirstOrDefault().ID, AssignTo = dutyAssignedToType }, false);
                    }
                }

                if (AutoAssignGardenCareType2U2)
                {
                    SelectedDutyType = DutyTypes.GardenCareType2U2;
                    CreateUserLists();

                    if (dutyAssignedToType == AssignToTypes.Person && PersonsList.FirstOrDefault() != null)
                    {
                        _nwsDataObject.AddUpdateDuty(new Duty() { ID = _nwsDataObject.DutyNextID(), Date = date.Date, Type = SelectedDutyType, UserID = PersonsList.FirstOrDefault().PersonID, AssignTo = dutyAssignedToType }, false);
                    }
                    else if (dutyAssignedToType == AssignToTypes.FieldServiceGroup && FieldServiceGroupsList.FirstOrDefault() != null)
                    {
                        _nwsDataObject.AddUpdateDuty(new Duty() { ID = _nwsDataObject.DutyNextID(), Date = date.Date, Type = SelectedDutyType, UserID = FieldServiceGroupsList.FirstOrDefault().ID, AssignTo = dutyAssignedToType }, false);
                    }
                    else if (dutyAssignedToType == AssignToTypes.OtherGroup && OtherGroupsList.FirstOrDefault() != null)
                    {
                        _nwsDataObject.AddUpdateDuty(new Duty() { ID = _nwsDataObject.DutyNextID(), Date = date.Date, Type = SelectedDutyType, UserID = OtherGroupsList.FirstOrDefault().ID, AssignTo = dutyAssignedToType }, false);
                    }
                }

                // Steps a week or a month, matching the row step in SetGardenCareSchedule, so
                // duties started from a row date land on later row dates.
                date = _nwsDataObject.CongregationSchedule.GardenCareAssignByPeriod == 0 ? date.AddDays(7) : date.AddMonths(1);
            }
        }

        /// <summary>
        /// Deletes all four garden care slots dated on or after date, including slots whose
        /// auto-assign flag is off. The list is copied first so deleting does not disturb the
        /// enumeration.
        /// </summary>
        private void ClearFutureAssignments(DateTime date)
        {
            foreach (var assignment in _nwsDataObject.DutiesList.Where(x => x.Date.Date >= date.Date && HelperMethods.IsGardenCareDuty(x.Type)).ToList())
            {
                _nwsDataObject.DeleteDuty(assignment.ID);
            }
        }

        #region Right Panel

        /// <summary>
        /// Preselects the stored assignee for the dialog. Persons are looked up in the data
        /// object's full PersonsList, not only in the filtered candidate list. MyCongregation gets
        /// a placeholder congregation with this congregation's ID, as in SelectedAssignToTypeIndex.
        /// </summary>
        private void SetExistingSelectedUser(Duty duty)
        {
            if (duty == null)
            {
                return;
            }

            if(duty.AssignTo == AssignToTypes.Person)
            {
                SelectedPerson = _nwsDataObject.PersonsList.Where(x => x.PersonID == duty.UserID).FirstOrDefault();
            }
            else if (duty.AssignTo == AssignToTypes.FieldServiceGroup)
            {
                SelectedFieldServiceGroup = _nwsDataObject.FieldServiceGroupsList.Where(x => x.ID == duty.UserID).FirstOrDefault();
            }
            else if (duty.AssignTo == AssignToTypes.OtherGroup)
            {
                SelectedOtherGroup = _nwsDataObject.OtherGroupsList.Where(x => x.ID == duty.UserID).FirstOrDefault();
            }
            else if (duty.AssignTo == AssignToTypes.NeighborCongregation)
            {
                SelectedNeighborCongregation = _nwsDataObject.PublicSpeakerCongregationsList.Where(x => x.ID == duty.NeighborCongregationID).FirstOrDefault();
            }
            else if (duty.AssignTo == AssignToTypes.MyCongregation)
            {
                SelectedNeighborCongregation = new PublicSpeakerCongregation() { ID = _nwsDataObject.Congregation.ID };
            }
        }

        /// <summary>
        /// Adds one duty for the selected row's date from whichever selection matches
        /// SelectedAssignToType. If that selection is null nothing is added, so the slot stays
        /// empty after the caller has deleted the old duty. It needs
        /// SelectedDisplayGardenCareSchedule set, which the commands' CanExecute checks ensure.
        /// </summary>
        private void AddNewSelectUserDuty(DutyTypes dutyType)
        {
            if(SelectedAssignToType == AssignToTypes.Person && SelectedPerson != null)
            {
                _nwsDataObject.AddUpdateDuty(new Duty() { ID = _nwsDataObject.DutyNextID(), Date = SelectedDisplayGardenCareSchedule.Date, Type = dutyType, UserID = SelectedPerson.PersonID, AssignTo = SelectedAssignToType }, false);                    
            }
            else if (SelectedAssignToType == AssignToTypes.FieldServiceGroup && SelectedFieldServiceGroup != null)
            {
                _nwsDataObject.AddUpdateDuty(new Duty() { ID = _nwsDataObject.DutyNextID(), Date = SelectedDisplayGardenCareSchedule.Date, Type = dutyType, UserID = SelectedFieldServiceGroup.ID, AssignTo = SelectedAssignToType }, false);
            }
            else if (SelectedAssignToType == AssignToTypes.OtherGroup && SelectedOtherGroup != null)
            {
                _nwsDataObject.AddUpdateDuty(new Duty() { ID = _nwsDataObject.DutyNextID(), Date = SelectedDisplayGardenCareSchedule.Date, Type = dutyType, UserID = SelectedOtherGroup.ID, AssignTo = SelectedAssignToType }, false);
            }
            else if (SelectedAssignToType == AssignToTypes.NeighborCongregation && SelectedNeighborCongregation != null)
            {
                _nwsDataObject.AddUpdateDuty(new Duty() { ID = _nwsDataObject.DutyNextID(), Date = SelectedDisplayGardenCareSchedule.Date, Type = dutyType, NeighborCongregationID = SelectedNeighborCongregation.ID, AssignTo = SelectedAssignToType }, false);
            }
            else if (SelectedAssignToType == AssignToTypes.MyCongregation && SelectedNeighborCongregation != null)
            {
                // MyCongregation stores PERSON_ID_NONE as the user plus this congregation's ID.
                // The row lookup then finds the duty through the non-empty congregation ID, and
                // GetGardenCareUserName shows the congregation name.
                _nwsDataObject.AddUpdateDuty(new Duty() { ID = _nwsDataObject.DutyNextID(), Date = SelectedDisplayGardenCareSchedule.Date, Type = dutyType, UserID = ProgramConstants.PERSON_ID_NONE, NeighborCongregationID = _nwsDataObject.Congregation.ID, AssignTo = SelectedAssignToType }, false);
            }
        }

        /// <summary>
        /// Decides whether the dialog result should replace the stored duty, and a missing duty
        /// counts as changed. For each type the stored ID is compared with the current selection's
        /// ID. A null selection never matches, so confirming with the selection cleared counts as a
        /// change: the duty is deleted and none is added. For MyCongregation only a change of
        /// AssignTo counts.
        /// </summary>
        private bool HasUserChanged(Duty duty)
        {
            if(duty == null)
            {
                return true;
            }

            if (SelectedAssignToType == AssignToTypes.Person)
            {
                return !(duty.UserID == SelectedPerson?.PersonID);
            }
            else if (SelectedAssignToType == AssignToTypes.FieldServiceGroup)
            {
                return !(duty.UserID == SelectedFieldServiceGroup?.ID);
            }
            else if (SelectedAssignToType == AssignToTypes.OtherGroup)
            {
                return !(duty.UserID == SelectedOtherGroup?.ID);
            }
            else if (SelectedAssignToType == AssignToTypes.NeighborCongregation)
            {
                return !(duty.NeighborCongregationID == SelectedNeighborCongregation?.ID);
            }
            else if (SelectedAssignToType == AssignToTypes.MyCongregation && SelectedNeighborCongregation != null)
            {
                return duty.AssignTo != AssignToTypes.MyCongregation;
            }

            return true;
        }

        /// <summary>
        /// Treats both slots of a type as one pool for assignment history: 1U1 against 1U2 gives
        /// true, 1U1 against 2U1 false, and any non-garden type false.
        /// </summary>
        private bool IsSameType(DutyTypes checkType, DutyTypes selectedDutyType)
        {
            if(checkType == DutyTypes.GardenCareType1U1 || checkType == DutyTypes.GardenCareType1U2)
            {
                if (selectedDutyType == DutyTypes.GardenCareType1U1  || selectedDutyType == DutyTypes.GardenCareType1U2)
                {
                    return true;
                }
            }

            if (checkType == DutyTypes.GardenCareType2U1 || checkType == DutyTypes.GardenCareType2U2)
            {
                if (selectedDutyType == DutyTypes.GardenCareType2U1 || selectedDutyType == DutyTypes.GardenCareType2U2)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region Commands

        /// <summary>
        /// Each read creates a new RelayCommand around the same handlers.
        /// </summary>
        public ICommand SelectGardenType1U1
        {
            get => new RelayCommand(SelectGardenType1U1Execute, CanSelectGardenType1U1Execute);
        }

        /// <summary>
        /// Enabled only with a row selected and a program status other than Expired.
        /// </summary>
        private bool CanSelectGardenType1U1Execute()
        {
            return SelectedDisplayGardenCareSchedule != null && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired;
        }

        /// <summary>
        /// Flow for type 1, slot 1. It resets all selections, builds candidate lists, finds the
        /// stored duty for the row date and slot, and preselects its assign type and assignee. On
        /// OK with a changed choice it deletes the old duty, adds the new one and rebuilds the
        /// rows.
        /// </summary>
        private void SelectGardenType1U1Execute()
        {
            SelectedDutyType = DutyTypes.GardenCareType1U1;
            SelectedTypeName = _nwsDataObject.CongregationSchedule.GardenCareType1;

            SelectedPerson = null;
            SelectedFieldServiceGroup = null;
            SelectedOtherGroup = null;
            SelectedNeighborCongregation = null;

            CreateUserLists();

            var duty = _nwsDataObject.DutiesList.Where(x => (x.Date.Date == SelectedDisplayGardenCareSchedule.Date.Date) && (x.UserID != 0 || !string.IsNullOrEmpty(x.NeighborCongregationID)) && x.Type == DutyTypes.GardenCareType1U1).FirstOrDefault();

            if (duty != null)
            {
                // Restores the stored assign type; a slot without a duty keeps the type chosen
                // last.
                SelectedAssignToTypeIndex = (int)duty.AssignTo;
                SetExistingSelectedUser(duty);
            }

            // The index setter only sets the placeholder when the index actually changes, and the
            // selection was cleared above, so it is set again here.
            if (SelectedAssignToType == AssignToTypes.MyCongregation)
            {
                SelectedNeighborCongregation = new PublicSpeakerCongregation() { ID = _nwsDataObject.Congregation.ID };
            }

            var result = new GardenCareSelectUserView()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this,

            }.ShowDialog();

            // Deleting before adding leaves at most one duty from this dialog per slot and date.
            if (result == true && HasUserChanged(duty))
            {
                if(duty != null)
                {
                    _nwsDataObject.DeleteDuty(duty.ID);
                }

                AddNewSelectUserDuty(DutyTypes.GardenCareType1U1);
                SetGardenCareSchedule();
            }
        }

        public ICommand SelectGardenType1U2
        {
            get => new RelayCommand(SelectGardenType1U2Execute, CanSelectGardenType1U2Execute);
        }

        private bool CanSelectGardenType1U2Execute()
        {
            return SelectedDisplayGardenCareSchedule != null && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired;
        }

        /// <summary>
        /// Same flow as type 1, slot 1, for slot 2; the caption is still the type 1 name.
        /// </summary>
        private void SelectGardenType1U2Execute()
        {
            SelectedDutyType = DutyTypes.GardenCareType1U2;
            SelectedTypeName = _nwsDataObject.CongregationSchedule.GardenCareType1;

            CreateUserLists();

            SelectedPerson = null;
            SelectedFieldServiceGroup = null;
            SelectedOtherGroup = null;
            SelectedNeighborCongregation = null;

            var duty = _nwsDataObject.DutiesList.Where(x => (x.Date.Date == SelectedDisplayGardenCareSchedule.Date.Date) && (x.UserID != 0 || !string.IsNullOrEmpty(x.NeighborCongregationID)) && x.Type == DutyTypes.GardenCareType1U2).FirstOrDefault();

            if (duty != null)
            {
                SelectedAssignToTypeIndex = (int)duty.AssignTo;
                SetExistingSelectedUser(duty);
            }

            if (SelectedAssignToType == AssignToTypes.MyCongregation)
            {
                SelectedNeighborCongregation = new PublicSpeakerCongregation() { ID = _nwsDataObject.Congregation.ID };
            }

            var result = new GardenCareSelectUserView()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this,

            }.ShowDialog();

            if (result == true && HasUserChanged(duty))
            {
                if (duty != null)
                {
                    _nwsDataObject.DeleteDuty(duty.ID);
                }

                AddNewSelectUserDuty(DutyTypes.GardenCareType1U2);
                SetGardenCareSchedule();
            }
        }

        public ICommand SelectGardenType2U1
        {
            get => new RelayCommand(SelectGardenType2U1Execute, CanSelectGardenType2U1Execute);
        }

        private bool CanSelectGardenType2U1Execute()
        {
            return SelectedDisplayGardenCareSchedule != null && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired;
        }

        /// <summary>
        /// Same flow for type 2, slot 1, captioned with the type 2 name.
        /// </summary>
        private void SelectGardenType2U1Execute()
        {
            SelectedDutyType = DutyTypes.GardenCareType2U1;
            SelectedTypeName = _nwsDataObject.CongregationSchedule.GardenCareType2;

            CreateUserLists();

            SelectedPerson = null;
            SelectedFieldServiceGroup = null;
            SelectedOtherGroup = null;
            SelectedNeighborCongregation = null;

            var duty = _nwsDataObject.DutiesList.Where(x => (x.Date.Date == SelectedDisplayGardenCareSchedule.Date.Date) && (x.UserID != 0 || !string.IsNullOrEmpty(x.NeighborCongregationID)) && x.Type == DutyTypes.GardenCareType2U1).FirstOrDefault();

            if (duty != null)
            {
                SelectedAssignToTypeIndex = (int)duty.AssignTo;
                SetExistingSelectedUser(duty);
            }

            if (SelectedAssignToType == AssignToTypes.MyCongregation)
            {
                SelectedNeighborCongregation = new PublicSpeakerCongregation() { ID = _nwsDataObject.Congregation.ID };
            }

            var result = new GardenCareSelectUserView()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this,

            }.ShowDialog();

            if (result == true && HasUserChanged(duty))
            {
                if (duty != null)
                {
                    _nwsDataObject.DeleteDuty(duty.ID);
                }

                AddNewSelectUserDuty(DutyTypes.GardenCareType2U1);
                SetGardenCareSchedule();
            }
        }


        public ICommand SelectGardenType2U2
        {
            get => new RelayCommand(SelectGardenType2U2Execute, CanSelectGardenType2U2Execute);
        }

        private bool CanSelectGardenType2U2Execute()
        {
            return SelectedDisplayGardenCareSchedule != null && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired;
        }

        /// <summary>
        /// Same flow for type 2, slot 2, captioned with the type 2 name.
        /// </summary>
        private void SelectGardenType2U2Execute()
        {
            SelectedDutyType = DutyTypes.GardenCareType2U2;
            SelectedTypeName = _nwsDataObject.CongregationSchedule.GardenCareType2;

            CreateUserLists();

            SelectedPerson = null;
            SelectedFieldServiceGroup = null;
            SelectedOtherGroup = null;
            SelectedNeighborCongregation = null;

            var duty = _nwsDataObject.DutiesList.Where(x => (x.Date.Date == SelectedDisplayGardenCareSchedule.Date.Date) && (x.UserID != 0 || !string.IsNullOrEmpty(x.NeighborCongregationID)) && x.Type == DutyTypes.GardenCareType2U2).FirstOrDefault();

            if (duty != null)
            {
                SelectedAssignToTypeIndex = (int)duty.AssignTo;
                SetExistingSelectedUser(duty);
            }

            if (SelectedAssignToType == AssignToTypes.MyCongregation)
            {
                SelectedNeighborCongregation = new PublicSpeakerCongregation() { ID = _nwsDataObject.Congregation.ID };
            }

            var result = new GardenCareSelectUserView()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this,

            }.ShowDialog();

            if (result == true && HasUserChanged(duty))
            {
                if (duty != null)
                {
                    _nwsDataObject.DeleteDuty(duty.ID);
                }

                AddNewSelectUserDuty(DutyTypes.GardenCareType2U2);
                SetGardenCareSchedule();
            }
        }

        public ICommand ClearUser
        {
            get => new RelayCommand(ClearUserExecute, CanClearUserExecute);
        }

        /// <summary>
        /// Enabled while any of the four selections is set.
        /// </summary>
        private bool CanClearUserExecute()
        {
            return SelectedPerson != null || SelectedFieldServiceGroup != null || SelectedOtherGroup != null || SelectedNeighborCongregation != null;
        }

        /// <summary>
        /// Clears only the selections held here; DutiesList is untouched until a slot command
        /// deletes or adds a duty.
        /// </summary>
        private void ClearUserExecute()
        {
            SelectedPerson = null;
            SelectedFieldServiceGroup = null;
            SelectedOtherGroup = null;
            SelectedNeighborCongregation = null;
        }

        public ICommand AutoAssign
        {
            get => new RelayCommand(AutoAssignExecute, CanAutoAssignExecute);
        }

        /// <summary>
        /// Besides a selected row and a non-expired program, it requires ScheduleCleaningAccess to
        /// be Edit.
        /// </summary>
        private bool CanAutoAssignExecute()
        {
            return SelectedDisplayGardenCareSchedule != null && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.ScheduleCleaningAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Uses the flags, period and assign type as they stand when the dialog closes with OK. It
        /// auto-assigns from the selected row's date and then rebuilds the rows.
        /// </summary>
        private void AutoAssignExecute()
        {
            var result = new GardenCareAutoAssignView()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this,

            }.ShowDialog();

            if (result == true)
            {
                SetAutoAssign(SelectedDisplayGardenCareSchedule.Date, SelectedAutoAssignPeriod, SelectedAssignToType);
                SetGardenCareSchedule();
            }
        }


        public ICommand ClearAll
        {
            get => new RelayCommand(ClearAllExecute, CanClearAllExecute);
        }

        private bool CanClearAllExecute()
        {
            return SelectedDisplayGardenCareSchedule != null && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.ScheduleCleaningAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// After confirmation, deletes every garden care duty on the selected row's date only, for
        /// all four slots, then rebuilds the rows.
        /// </summary>
        private void ClearAllExecute()
        {
            var result = new CustomWarningSmallView(_nwsDataObject.ProgramUI.WarningPermanentlyDeleteData, _nwsDataObject.ProgramUI.AreYouAbsolutelySure)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this,
            }.ShowDialog();

            if (result == true)
            {
                foreach (var duty in _nwsDataObject.DutiesList.Where(x => x.Date.Date == SelectedDisplayGardenCareSchedule.Date.Date && HelperMethods.IsGardenCareDuty(x.Type)).ToList())
                {
                    _nwsDataObject.DeleteDuty(duty.ID);
                }

                SetGardenCareSchedule();
            }
        }
        #endregion
    }
}
