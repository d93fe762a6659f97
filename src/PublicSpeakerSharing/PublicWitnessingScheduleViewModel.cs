/*
 * Drives a weekly public witnessing schedule screen. It also edits the locations, shifts and
 * reservation templates behind that schedule. All data lives in the owning
 * CongregationDataViewModel; this class holds only the user's selections. Those selections flow as
 * a cascade: SelectedWeek feeds the fourteen day/half-day summaries, SelectedDate and
 * SelectedTimeCategory rebuild the location list, the chosen location rebuilds its shifts, and the
 * chosen shift rebuilds its numbered positions. Assigning a person to a position opens a selection
 * dialog, and confirming it creates, changes or deletes a reservation before the cascade is
 * refreshed. A separate editor selection (SelectedPublicWitnessingLocation and
 * SelectedPublicWitnessingShift) edits location and shift definitions and supports copy/paste of
 * shifts; templates replay one week's assigned reservations over later weeks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Data;
using System.Windows;
using System.Windows.Input;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
namespace PublicSpeakerSharing
{
    public sealed partial class PublicWitnessingScheduleViewModel : ObservableObject
    {
        /// <summary>
        /// Monday-start weeks built once by the constructor. Its First and Last entries bound week
        /// navigation, and Last also caps how far a template is loaded.
        /// </summary>
        private List<DateTime> weeksList = new ();
        private DateTime selectedWeek;
        private readonly CongregationDataViewModel dataViewModel;
        /// <summary>
        /// Set by OpenSelectPublisher before the person list is built. When true,
        /// LoadSelectUserList offers only persons flagged UseForPublicWitnessingKeyPerson. The flag
        /// stays in force for any later reload caused by SelectedAssignToType.
        /// </summary>
        private bool selectingKeyPerson;
        /// <summary>
        /// ID of the shift whose position was last saved. UpdateScheduleShifts reselects this shift
        /// after the list is rebuilt, so the user stays on it after an assignment. It starts at 0,
        /// so no shift is reselected until a save has happened unless a shift has ID 0.
        /// </summary>
        private int lastEditedShiftId;
        private List<SelectUserAssignment> selectUserList = new ();
        /// <summary>
        /// Builds the week list and selects the current week. Weeks start at the Monday that
        /// HelperMethods.GetNextWeekday gives for the first day of the previous month, step by 7
        /// days, and stop before the first day of the month four months ahead. For a current month
        /// M, the list covers weeks from month M-1 through month M+3.
        /// </summary>
        public PublicWitnessingScheduleViewModel(CongregationDataViewModel owningViewModel)
        {
            // Assigned first because setting SelectedWeek at the end of the constructor calls
            // UpdateDisplayDate and the summary notifications, and those read settings and culture
            // from dataViewModel.
            dataViewModel = owningViewModel;
            DateTime x = DateTime.Now.Date.AddMonths(-1);
            DateTime y = DateTime.Now.Date.AddMonths(4);
            DateTime start = HelperMethods.GetNextWeekday(new DateTime(x.Year, x.Month, 1), DayOfWeek.Monday);
            // The bound is exclusive, so a Monday falling on the first day of month M+4 is not
            // included.
            for (DateTime i = start; i < new DateTime(y.Year, y.Month, 1); i = i.AddDays(7))
            {
                WeeksList.Add(i);
            }

            // Picks the week whose 7-day half-open range contains today. If none matches,
            // FirstOrDefault yields DateTime.MinValue. That equals the field's initial value, so
            // the setter does nothing and the day summaries stay empty through their MinValue
            // checks.
            SelectedWeek = (from week in WeeksList
                           where DateTime.Now.Date >= week.Date && DateTime.Now.Date < week.Date.AddDays(7)
                                       select week).FirstOrDefault();
        }

        /// <summary>
        /// Compared by reference in the setter, so changing the contents of the same list raises no
        /// notification.
        /// </summary>
        public List<DateTime> WeeksList
        {
            get
            {
                return weeksList;
            }

            set
            {
                if (weeksList != value)
                {
                    weeksList = value;
                    RaisePropertyChanged(StringResolver.GetString(-280715755));
                }
            }
        }

        /// <summary>
        /// Always one of the Mondays in WeeksList when changed through navigation, since the
        /// commands step by exactly 7 days from a list entry. Changing it does not clear
        /// SelectedDate; GoToPreviousWeek and GoToNextWeek do that themselves.
        /// </summary>
        public DateTime SelectedWeek
        {
            get
            {
                return selectedWeek;
            }

            set
            {
                if (selectedWeek != value)
                {
                    selectedWeek = value;
                    RaisePropertyChanged(StringResolver.GetString(-280697841));
                    // The range text is recomputed before the summaries are re-read, so both show
                    // the same week.
                    UpdateDisplayDate();
                    RaiseWeekScheduleChanged();
                }
            }
        }

        private string displayDate;
        /// <summary>
        /// Written only by UpdateDisplayDate; holds the Monday-to-Sunday range text for
        /// SelectedWeek.
        /// </summary>
        public string DisplayDate
        {
            get
            {
                return displayDate;
            }

            set
            {
                if (displayDate != value)
                {
                    displayDate = value;
                    RaisePropertyChanged(StringResolver.GetString(-280696931));
                }
            }
        }

        private DateTime selectedDate;
        /// <summary>
        /// The day chosen in the week grid; default(DateTime) means no day is chosen. Any change
        /// reloads the schedule locations, which also drops the chosen location, its shifts and its
        /// positions.
        /// </summary>
        public DateTime SelectedDate
        {
            get
            {
                return selectedDate;
            }

            set
            {
                if (selectedDate != value)
                {
                    selectedDate = value;
                    RaisePropertyChanged(StringResolver.GetString(-280696543));
                    RaisePropertyChanged(StringResolver.GetString(-280715650));
                    RaisePropertyChanged(StringResolver.GetString(-280719372));
                    RaisePropertyChanged(StringResolver.GetString(-280719569));
                    // Reloaded last so the notifications above have gone out before the location
                    // list and its dependent selections are replaced.
                    UpdateScheduleLocations();
                }
            }
        }

        private DayPart selectedTimeCategory;
        /// <summary>
        /// Morning and Afternoon split shifts by start hour: before 12 or from 12 on. Changing it
        /// reloads the locations for the current SelectedDate, like the SelectedDate setter does.
        /// </summary>
        public DayPart SelectedTimeCategory
        {
            get
            {
                return selectedTimeCategory;
            }

            set
            {
                if (selectedTimeCategory != value)
                {
                    selectedTimeCategory = value;
                    RaisePropertyChanged(StringResolver.GetString(-280696561));
                    RaisePropertyChanged(StringResolver.GetString(-280715650));
                    UpdateScheduleLocations();
                }
            }
        }

        /// <summary>
        /// A new one-entry list is built on every read; Person is the only assignment type offered.
        /// </summary>
        public List<AssignToTypeItem> SelectUserAssignToTypes
        {
            get
            {
                return new List<AssignToTypeItem>() { new AssignToTypeItem() { Type = AssignToTypes.Person, Text = dataViewModel.ProgramUI.Person } };
            }
        }

        private string selectUserViewTitle;
        public string SelectUserViewTitle
        {
            get
            {
                return selectUserViewTitle;
            }

            set
            {
                if (selectUserViewTitle != value)
                {
                    selectUserViewTitle = value;
                    RaisePropertyChanged(StringResolver.GetString(-280718978));
                }
            }
        }

        /// <summary>
        /// Replaced as a whole by LoadSelectUserList. Because the setter compares references, the
        /// new list always raises a notification.
        /// </summary>
        public List<SelectUserAssignment> SelectUserList
        {
            get
            {
                return selectUserList;
            }

            set
            {
                if (selectUserList != value)
                {
                    selectUserList = value;
                    RaisePropertyChanged(StringResolver.GetString(-280695906));
                }
            }
        }

        private SelectUserAssignment selectedUser;
        /// <summary>
        /// The person highlighted in the selection dialog. Null at save time means the position is
        /// cleared and any existing reservation for it is deleted.
        /// </summary>
        public SelectUserAssignment SelectedUser
        {
            get
            {
                return selectedUser;
            }

            set
            {
                if (selectedUser != value)
                {
                    selectedUser = value;
                    RaisePropertyChanged(StringResolver.GetString(-280696804));
                }
            }
        }

        private string selectUserSearchText = string.Empty;
        /// <summary>
        /// Each change re-runs FilterSelectUser through SelectUserListView.Refresh. The
        /// null-conditional call covers the time before the first LoadSelectUserList, when no view
        /// exists yet.
        /// </summary>
        public string SelectUserSearchText
        {
            get
            {
                return selectUserSearchText;
            }

            set
            {
                if (selectUserSearchText == value)
                {
                    return;
                }

                selectUserSearchText = value;
                RaisePropertyChanged(StringResolver.GetString(-280696727));
                SelectUserListView?.Refresh();
            }
        }

        private ICollectionView selectUserListView;
        /// <summary>
        /// Set only by LoadSelectUserList and raises no notification, so the dialog must be bound
        /// after the list has been loaded.
        /// </summary>
        public ICollectionView SelectUserListView
        {
            get
            {
                return selectUserListView;
            }

            private set
            {
                selectUserListView = value;
            }
        }

        private string customUserName = string.Empty;
        public string CustomUserName
        {
            get
            {
                return customUserName;
            }

            set
            {
                if (customUserName != value)
                {
                    customUserName = value;
                    RaisePropertyChanged(StringResolver.GetString(-280719185));
                }
            }
        }

        private AssignToTypes selectedAssignToType = AssignToTypes.Person;
        /// <summary>
        /// Each change rebuilds the person list. OpenSelectPublisher sets Person, which is usually
        /// already the value and then causes no reload; that is why it calls LoadSelectUserList
        /// itself afterwards.
        /// </summary>
        public AssignToTypes SelectedAssignToType
        {
            get
            {
                return selectedAssignToType;
            }

            set
            {
                if (selectedAssignToType != value)
                {
                    selectedAssignToType = value;
                    RaisePropertyChanged(StringResolver.GetString(-280719174));
                    RaisePropertyChanged(StringResolver.GetString(-280700794));
                    RaisePropertyChanged(StringResolver.GetString(-280719105));
                    LoadSelectUserList();
                }
            }
        }

        /// <summary>
        /// Constant false; SelectUserAssignToTypes offers only the Person type.
        /// </summary>
        public bool IsFreeTextSelected => false;

        public bool IsPersonSelected => SelectedAssignToType == AssignToTypes.Person;

        /// <summary>
        /// Choices for how many consecutive weeks a template is loaded over, from 1 to 8.
        /// </summary>
        public List<int> LoadTemplatePeriodsList => Enumerable.Range(1, 8).ToList();

        public string PeriodType => dataViewModel.ProgramUI.Weeks;

        private int loadTemplatePeriods = 1;
        /// <summary>
        /// Number of weeks OpenLoadTemplate covers, starting with SelectedWeek. The setter raises
        /// no notification.
        /// </summary>
        public int LoadTemplatePeriods
        {
            get
            {
                return loadTemplatePeriods;
            }

            set
            {
                loadTemplatePeriods = value;
            }
        }

        private PublicWitnessingTemplate selectedTemplate;
        public PublicWitnessingTemplate SelectedTemplate
        {
            get
            {
                return selectedTemplate;
            }

            set
            {
                if (selectedTemplate != value)
                {
                    selectedTemplate = value;
                    RaisePropertyChanged(StringResolver.GetString(-280706365));
                }
            }
        }

        private string newTemplateName = string.Empty;
        /// <summary>
        /// An empty name disables SaveAsTemplate. The name is reset to empty after a save.
        /// </summary>
        public string NewTemplateName
        {
            get
            {
                return newTemplateName;
            }

            set
            {
                if (newTemplateName != value)
                {
                    newTemplateName = value;
                    RaisePropertyChanged(StringResolver.GetString(-280716886));
                }
            }
        }

        /// <summary>
        /// Text heading for the chosen day and half-day. DateTime.MinValue, which the navigation
        /// commands set through default(DateTime), selects the no-date text. The time category
        /// label is taken from TimeCategories by the enum's integer value; ElementAtOrDefault gives
        /// null when the list is shorter.
        /// </summary>
        public string DisplaySelectedDate
        {
            get
            {
                if (SelectedDate == DateTime.MinValue)
                {
                    return dataViewModel.ProgramUI.NoDateSelected;
                }

                return dataViewModel.ProgramLanguageCultureInfo.DateTimeFormat.GetDayName(SelectedDate.DayOfWeek) + StringResolver.GetString(-280913476) + dataViewModel.ProgramUI.TimeCategories.ElementAtOrDefault((int)SelectedTimeCategory) + StringResolver.GetString(-280914452) + SelectedDate.ToString(dataViewModel.Settings.DateRangeFormat);
            }
        }

        private ObservableCollection<PublicWitnessingLocation> schedulePublicWitnessingLocations = new ();
        /// <summary>
        /// Rebuilt as a new collection by UpdateScheduleLocations. The second notification lets
        /// HasCartLocations, which depends on Count, be re-read.
        /// </summary>
        public ObservableCollection<PublicWitnessingLocation> SchedulePublicWitnessingLocations
        {
            get
            {
                return schedulePublicWitnessingLocations;
            }

            set
            {
                if (schedulePublicWitnessingLocations != value)
                {
                    schedulePublicWitnessingLocations = value;
                    RaisePropertyChanged(StringResolver.GetString(-280719518));
                    RaisePropertyChanged(StringResolver.GetString(-280719542));
                }
            }
        }

        public bool HasCartLocations => SchedulePublicWitnessingLocations.Count > 0;

        /// <summary>
        /// True when a location's availability range overlaps the selected Monday-to-Sunday week.
        /// For example, a location available only until the selected Monday still counts, since
        /// AvailableTo equals the week start.
        /// </summary>
        public bool HasActivePublicWitnessingLocations => dataViewModel.PublicWitnessingLocationsList.Any(a => a.AvailableFrom.Date <= SelectedWeek.Date.AddDays(6) && a.AvailableTo.Date >= SelectedWeek.Date);

        private PublicWitnessingLocation selectedSchedulePublicWitnessingLocation;
        /// <summary>
        /// The location chosen in the schedule view, as distinct from the editor's
        /// SelectedPublicWitnessingLocation. Changing it rebuilds the shift list for SelectedDate
        /// and SelectedTimeCategory.
        /// </summary>
        public PublicWitnessingLocation SelectedSchedulePublicWitnessingLocation
        {
            get
            {
                return selectedSchedulePublicWitnessingLocation;
            }

            set
            {
                if (selectedSchedulePublicWitnessingLocation != value)
                {
                    selectedSchedulePublicWitnessingLocation = value;
                    RaisePropertyChanged(StringResolver.GetString(-280719709));
                    RaisePropertyChanged(StringResolver.GetString(-280719372));
                    RaisePropertyChanged(StringResolver.GetString(-280719569));
                    UpdateScheduleShifts();
                }
            }
        }

        /// <summary>
        /// Rebuilt as a new collection by UpdateScheduleShifts, so the Count-based HasShifts is
        /// notified alongside it.
        /// </summary>
        private ObservableCollection<WitnessingSlot> schedulePublicWitnessingShifts = new ();
        public ObservableCollection<WitnessingSlot> SchedulePublicWitnessingShifts
        {
            get
            {
                return schedulePublicWitnessingShifts;
            }

            set
            {
                if (schedulePublicWitnessingShifts != value)
                {
                    schedulePublicWitnessingShifts = value;
                    RaisePropertyChanged(StringResolver.GetString(-280719728));
                    RaisePropertyChanged(StringResolver.GetString(-280719617));
                }
            }
        }

        public bool HasShifts => SchedulePublicWitnessingShifts.Count > 0;

        private WitnessingSlot selectedSchedulePublicWitnessingShift;
        /// <summary>
        /// Changing the schedule shift rebuilds the numbered positions from the reservations for
        /// SelectedDate.
        /// </summary>
        public WitnessingSlot SelectedSchedulePublicWitnessingShift
        {
            get
            {
                return selectedSchedulePublicWitnessingShift;
            }

            set
            {
                if (selectedSchedulePublicWitnessingShift != value)
                {
                    selectedSchedulePublicWitnessingShift = value;
                    RaisePropertyChanged(StringResolver.GetString(-280719665));
                    RaisePropertyChanged(StringResolver.GetString(-280719821));
                    UpdatePublicWitnessingPositions();
                }
            }
        }

        public bool IsSchedulePublicWitnessingShiftSelected => SelectedSchedulePublicWitnessingShift != null;

        /// <summary>
        /// All returns true on an empty collection, so with no shift selected this reports a full
        /// shift.
        /// </summary>
        public bool IsShiftFull => PublicWitnessingPositions.All(a => a.HasPerson);

        /// <summary>
        /// Cleared and refilled in place by UpdatePublicWitnessingPositions, which therefore raises
        /// its own notifications.
        /// </summary>
        private ObservableCollection<PersonSlot> publicWitnessingPositions = new ();
        public ObservableCollection<PersonSlot> PublicWitnessingPositions
        {
            get
            {
                return publicWitnessingPositions;
            }

            set
            {
                if (publicWitnessingPositions != value)
                {
                    publicWitnessingPositions = value;
                    RaisePropertyChanged(StringResolver.GetString(-280719775));
                    RaisePropertyChanged(StringResolver.GetString(-280719807));
                }
            }
        }

        private PersonSlot selectedPublicWitnessingPosition;
        /// <summary>
        /// Required, along with a location and a shift, before SelectPublisher can run. Its
        /// Position and KeyPerson drive the selection dialog and the reservation that is saved.
        /// </summary>
        public PersonSlot SelectedPublicWitnessingPosition
        {
            get
            {
                return selectedPublicWitnessingPosition;
            }

            set
            {
                if (selectedPublicWitnessingPosition != value)
                {
                    selectedPublicWitnessingPosition = value;
                    RaisePropertyChanged(StringResolver.GetString(-280719789));
                }
            }
        }

        private Person selectedPerson;
        public Person SelectedPerson
        {
            get
            {
                return selectedPerson;
            }

            set
            {
                if (selectedPerson != value)
                {
                    selectedPerson = value;
                    RaisePropertyChanged(StringResolver.GetString(-280633595));
                }
            }
        }

        private bool isSyncing;
        public bool IsSyncing
        {
            get
            {
                return isSyncing;
            }

            set
            {
                if (isSyncing != value)
                {
                    isSyncing = value;
                    RaisePropertyChanged(StringResolver.GetString(-280720968));
                }
            }
        }

        /// <summary>
        /// SelectedWeek is a Monday, so offsets 0 to 6 in this and the next thirteen getters reach
        /// Monday through Sunday. Each summary is computed on every read, which is why
        /// RaiseWeekScheduleChanged must be called after any change to reservations, shifts or
        /// disabled dates.
        /// </summary>
        public string MondayAM
        {
            get
            {
                if (!(SelectedWeek != DateTime.MinValue))
                {
                    return string.Empty;
                }

                return BuildScheduleSummary(SelectedWeek.Date, DayPart.Morning);
            }
        }

        public string MondayPM
        {
            get
            {
                if (!(SelectedWeek != DateTime.MinValue))
                {
                    return string.Empty;
                }

                return BuildScheduleSummary(SelectedWeek.Date, DayPart.Afternoon);
            }
        }

        public string TuesdayAM
        {
            get
            {
                if (!(SelectedWeek != DateTime.MinValue))
                {
                    return string.Empty;
                }

                return BuildScheduleSummary(SelectedWeek.Date.AddDays(1), DayPart.Morning);
            }
        }

        public string TuesdayPM
        {
            get
            {
                if (!(SelectedWeek != DateTime.MinValue))
                {
                    return string.Empty;
                }

                return BuildScheduleSummary(SelectedWeek.Date.AddDays(1), DayPart.Afternoon);
            }
        }

        public string WednesdayAM
        {
            get
            {
                if (!(SelectedWeek != DateTime.MinValue))
                {
                    return string.Empty;
                }

                return BuildScheduleSummary(SelectedWeek.Date.AddDays(2), DayPart.Morning);
            }
        }

        public string WednesdayPM
        {
            get
            {
                if (!(SelectedWeek != DateTime.MinValue))
                {
                    return string.Empty;
                }

                return BuildScheduleSummary(SelectedWeek.Date.AddDays(2), DayPart.Afternoon);
            }
        }

        public string ThursdayAM
        {
            get
            {
                if (!(SelectedWeek != DateTime.MinValue))
                {
                    return string.Empty;
                }

                return BuildScheduleSummary(SelectedWeek.Date.AddDays(3), DayPart.Morning);
            }
        }

        public string ThursdayPM
        {
            get
            {
                if (!(SelectedWeek != DateTime.MinValue))
                {
                    return string.Empty;
                }

                return BuildScheduleSummary(SelectedWeek.Date.AddDays(3), DayPart.Afternoon);
            }
        }

        public string FridayAM
        {
            get
            {
                if (!(SelectedWeek != DateTime.MinValue))
                {
                    return string.Empty;
                }

                return BuildScheduleSummary(SelectedWeek.Date.AddDays(4), DayPart.Morning);
            }
        }

        public string FridayPM
        {
            get
            {
                if (!(SelectedWeek != DateTime.MinValue))
                {
                    return string.Empty;
                }

                return BuildScheduleSummary(SelectedWeek.Date.AddDays(4), DayPart.Afternoon);
            }
        }

        public string SaturdayAM
        {
            get
            {
                if (!(SelectedWeek != DateTime.MinValue))
                {
                    return string.Empty;
                }

                return BuildScheduleSummary(SelectedWeek.Date.AddDays(5), DayPart.Morning);
            }
        }

        public string SaturdayPM
        {
            get
            {
                if (!(SelectedWeek != DateTime.MinValue))
                {
                    return string.Empty;
                }

                return BuildScheduleSummary(SelectedWeek.Date.AddDays(5), DayPart.Afternoon);
            }
        }

        public string SundayAM
        {
            get
            {
                if (!(SelectedWeek != DateTime.MinValue))
                {
                    return string.Empty;
                }

                return BuildScheduleSummary(SelectedWeek.Date.AddDays(6), DayPart.Morning);
            }
        }

        public string SundayPM
        {
            get
            {
                if (!(SelectedWeek != DateTime.MinValue))
                {
                    return string.Empty;
                }

                return BuildScheduleSummary(SelectedWeek.Date.AddDays(6), DayPart.Afternoon);
            }
        }

        private int selectedPublicWitnessingLocationFilterIndex;
        /// <summary>
        /// Chooses how the editor's location list is filtered: 0 shows all locations, 1 filters by
        /// cart number and 2 filters by field service location. The sub-filter index is not reset
        /// here, so an old index is applied to the new data list.
        /// </summary>
        public int SelectedPublicWitnessingLocationFilterIndex
        {
            get
            {
                return selectedPublicWitnessingLocationFilterIndex;
            }

            set
            {
                if (selectedPublicWitnessingLocationFilterIndex != value)
                {
                    selectedPublicWitnessingLocationFilterIndex = value;
                    RaisePropertyChanged(StringResolver.GetString(-280721016));
                    RaisePropertyChanged(StringResolver.GetString(-280703605));
                    RaisePropertyChanged(StringResolver.GetString(-280720902));
                    RaisePropertyChanged(StringResolver.GetString(-280721111));
                }
            }
        }

        public bool CanSelectSubFilter => SelectedPublicWitnessingLocationFilterIndex == 1 || SelectedPublicWitnessingLocationFilterIndex == 2;

        /// <summary>
        /// Builds the sub-filter choices for the current mode, always starting with key 0 for All.
        /// In cart mode each cart number appears once, keyed by the ID of the first location
        /// carrying it. In field service mode the keys are field service location IDs.
        /// Dictionary.Add throws on a duplicate key, so none of these IDs may be 0 or repeat.
        /// </summary>
        public Dictionary<int, string> PublicWitnessingLocationFilterDataList
        {
            get
            {
                var dataList = new Dictionary<int, string>() { { 0, dataViewModel.ProgramUI.All } };

                if (SelectedPublicWitnessingLocationFilterIndex == 1)
                {
                    foreach (var cart in dataViewModel.PublicWitnessingLocationsList.GroupBy(a => a.CartNumber).Select(a => a.First()).OrderBy(a => a.CartNumber).ToList())
                    {
                        dataList.Add(cart.ID, cart.CartNumber);
                    }
                }
                else if (SelectedPublicWitnessingLocationFilterIndex == 2)
                {
                    foreach (var location in dataViewModel.FieldServiceLocationsList)
                    {
                        dataList.Add(location.ID, location.Name);
                    }
                }

                return dataList;
            }
        }

        /// <summary>
        /// Field service mode test: a location passes when its LocationID equals the chosen key, or
        /// when the key is 0 (All).
        /// </summary>
        private bool MatchesLocationFilter(PublicWitnessingLocation a)
        {
            if (a.LocationID != SelectedPublicWitnessingLocationFilterData.Key)
            {
                return SelectedPublicWitnessingLocationFilterData.Key == 0;
            }

            return true;
        }

        private int selectedPublicWitnessingLocationFilterDataIndex;
        public int SelectedPublicWitnessingLocationFilterDataIndex
        {
            get
            {
                return selectedPublicWitnessingLocationFilterDataIndex;
            }

            set
            {
                if (selectedPublicWitnessingLocationFilterDataIndex != value)
                {
                    selectedPublicWitnessingLocationFilterDataIndex = value;
                    RaisePropertyChanged(StringResolver.GetString(-280721123));
                    RaisePropertyChanged(StringResolver.GetString(-280721077));
                    RaisePropertyChanged(StringResolver.GetString(-280721111));
                }
            }
        }

        /// <summary>
        /// Returns the entry at the chosen index in the dictionary's enumeration. An index past the
        /// end gives the default pair (0, null), which every filter treats as All.
        /// </summary>
        public KeyValuePair<int, string> SelectedPublicWitnessingLocationFilterData => PublicWitnessingLocationFilterDataList.ElementAtOrDefault(SelectedPublicWitnessingLocationFilterDataIndex);

        /// <summary>
        /// Only the unfiltered mode sorts, by cart number then LocationID; the filtered modes keep
        /// the list's own order.
        /// </summary>
        public List<PublicWitnessingLocation> PublicWitnessingLocationsListFiltered
        {
            get
            {
                if (SelectedPublicWitnessingLocationFilterIndex == 1)
                {
                    // Matching is by cart number text rather than by key, so every location
                    // sharing that cart number is shown. That includes locations other than the
                    // one whose ID became the key.
                    return dataViewModel.PublicWitnessingLocationsList.Where(a => a.CartNumber == SelectedPublicWitnessingLocationFilterData.Value || SelectedPublicWitnessingLocationFilterData.Key == 0).ToList();
                }
                else if (SelectedPublicWitnessingLocationFilterIndex == 2)
                {
                    return dataViewModel.PublicWitnessingLocationsList.Where(MatchesLocationFilter).ToList();
                }

                return dataViewModel.PublicWitnessingLocationsList.OrderBy(a => a.CartNumber).ThenBy(a => a.LocationID).ToList();
            }
        }

        private PublicWitnessingLocation selectedPublicWitnessingLocation;
        /// <summary>
        /// The location being edited. Its shifts are copied into a separate list sorted by day then
        /// start time. The editor list is therefore a snapshot and must be rebuilt after shifts are
        /// added or removed.
        /// </summary>
        public PublicWitnessingLocation SelectedPublicWitnessingLocation
        {
            get
            {
                return selectedPublicWitnessingLocation;
            }

            set
            {
                if (selectedPublicWitnessingLocation != value)
                {
                    selectedPublicWitnessingLocation = value;
                    RaisePropertyChanged(StringResolver.GetString(-280721222));
                    RaisePropertyChanged(StringResolver.GetString(-280721181));
                    RaisePropertyChanged(StringResolver.GetString(-280721206));

                    if (SelectedPublicWitnessingLocation != null)
                    {
                        SelectedPublicWitnessingLocationPublicWitnessingShifts = SelectedPublicWitnessingLocation.PublicWitnessingShifts.OrderBy(a => a.DayOfWeek).ThenBy(a => a.StartTimeTimeOfDay).ToList();
                    }
                    else
                    {
                        SelectedPublicWitnessingLocationPublicWitnessingShifts = new List<WitnessingSlot>();
                    }
                }
            }
        }

        /// <summary>
        /// Only reached through the getter below after it has checked that a location is selected.
        /// </summary>
        private bool MatchesSelectedLocationId(FieldServiceLocation a)
        {
            return a.ID == SelectedPublicWitnessingLocation.LocationID;
        }

        public bool IsPublicWitnessingLocationSelected
        {
            get
            {
                return SelectedPublicWitnessingLocation != null;
            }
        }

        /// <summary>
        /// Resolves the editor location's LocationID to a field service location, or null when none
        /// has that ID. The setter writes the new ID straight onto the location object and ignores
        /// null and unchanged values.
        /// </summary>
        public FieldServiceLocation SelectedPublicWitnessingLocationLocation
        {
            get
            {
                if (SelectedPublicWitnessingLocation == null)
                {
                    return null;
                }

                return dataViewModel.FieldServiceLocationsList.FirstOrDefault(MatchesSelectedLocationId);
            }

            set
            {
                if (SelectedPublicWitnessingLocation != null && value != null && SelectedPublicWitnessingLocation.LocationID != value.ID)
                {
                    SelectedPublicWitnessingLocation.LocationID = value.ID;
                    RaisePropertyChanged(StringResolver.GetString(-280721206));
                }
            }
        }

        private List<WitnessingSlot> selectedPublicWitnessingLocationPublicWitnessingShifts = new ();
        /// <summary>
        /// A sorted snapshot of the edited location's shifts. Replacing it also re-raises all shift
        /// detail notifications through RaiseSelectedShiftChanged.
        /// </summary>
        public List<WitnessingSlot> SelectedPublicWitnessingLocationPublicWitnessingShifts
        {
            get
            {
                return selectedPublicWitnessingLocationPublicWitnessingShifts;
            }

            set
            {
                if (selectedPublicWitnessingLocationPublicWitnessingShifts != value)
                {
                    selectedPublicWitnessingLocationPublicWitnessingShifts = value;
                    RaisePropertyChanged(StringResolver.GetString(-280721349));
                    RaiseSelectedShiftChanged();
                }
            }
        }

        private List<WitnessingSlot> copiedPublicWitnessingShifts = new ();
        /// <summary>
        /// Holds shifts taken by CopyAllPublicWitnessingShifts until PastePublicWitnessingShifts
        /// uses them and empties the list.
        /// </summary>
        public List<WitnessingSlot> CopiedPublicWitnessingShifts
        {
            get
            {
                return copiedPublicWitnessingShifts;
            }

            set
            {
                if (copiedPublicWitnessingShifts != value)
                {
                    copiedPublicWitnessingShifts = value;
                    RaisePropertyChanged(StringResolver.GetString(-280721282));
                }
            }
        }

        private WitnessingSlot selectedPublicWitnessingShift;
        /// <summary>
        /// The shift being edited. The detail properties below read and write this object directly.
        /// </summary>
        public WitnessingSlot SelectedPublicWitnessingShift
        {
            get
            {
                return selectedPublicWitnessingShift;
            }

            set
            {
                if (selectedPublicWitnessingShift != value)
                {
                    selectedPublicWitnessingShift = value;
                    RaisePropertyChanged(StringResolver.GetString(-280721317));
                    RaiseSelectedShiftChanged();
                }
            }
        }

        public bool IsPublicWitnessingShiftSelected => SelectedPublicWitnessingShift != null;

        /// <summary>
        /// DayOfWeek uses the numbering of System.DayOfWeek, where Sunday is 0, because schedule
        /// lookups compare it with (int)date.DayOfWeek. With no shift selected the getter shows 1.
        /// </summary>
        public int SelectedPublicWitnessingShiftDay
        {
            get
            {
                if (SelectedPublicWitnessingShift == null)
                {
                    return 1;
                }

                return SelectedPublicWitnessingShift.DayOfWeek;
            }

            set
            {
                if (SelectedPublicWitnessingShift != null && SelectedPublicWitnessingShift.DayOfWeek != value)
                {
                    SelectedPublicWitnessingShift.DayOfWeek = value;
                    // The location's UpdatePublicWitnessingShift is called after every detail edit
                    // in this group, right after the shift object is changed.
                    SelectedPublicWitnessingLocation?.UpdatePublicWitnessingShift();

                    RaisePropertyChanged(StringResolver.GetString(-280720505));
                    RaisePropertyChanged(StringResolver.GetString(-280721111));
                }
            }
        }

        /// <summary>
        /// Maximum number of positions for the shift. Lowering it below the key-person count pulls
        /// that count down to match. For example, MaxPersons 3 with KeyPersons 2, set to 1, leaves
        /// KeyPersons 1.
        /// </summary>
        public int SelectedPublicWitnessingShiftPersons
        {
            get
            {
                if (SelectedPublicWitnessingShift == null)
                {
                    return 0;
                }

                return SelectedPublicWitnessingShift.MaxPersons;
            }

            set
            {
                if (SelectedPublicWitnessingShift != null && SelectedPublicWitnessingShift.MaxPersons != value)
                {
                    SelectedPublicWitnessingShift.MaxPersons = value;

                    // MaxPersons has already been written above, so the KeyPersons setter's clamp
                    // compares against the new maximum.
                    if (value < SelectedPublicWitnessingShiftKeyPersons)
                    {
                        SelectedPublicWitnessingShiftKeyPersons = value;
                    }

                    SelectedPublicWitnessingLocation?.UpdatePublicWitnessingShift();

                    RaisePropertyChanged(StringResolver.GetString(-280720404));
                    RaisePropertyChanged(StringResolver.GetString(-280721111));
                }
            }
        }

        /// <summary>
        /// The key-person count is capped at the shift's MaxPersons. For example, with MaxPersons
        /// 2, setting 5 stores 2. In UpdatePublicWitnessingPositions the first KeyPersons positions
        /// become key positions.
        /// </summary>
        public int SelectedPublicWitnessingShiftKeyPersons
        {
            get
            {
                if (SelectedPublicWitnessingShift == null)
                {
                    return 0;
                }

                return SelectedPublicWitnessingShift.KeyPersons;
            }

            set
            {
                if (SelectedPublicWitnessingShift != null && SelectedPublicWitnessingShift.KeyPersons != value)
                {
                    if (value <= SelectedPublicWitnessingShiftPersons)
                    {
                        SelectedPublicWitnessingShift.KeyPersons = value;
                    }
                    else
                    {
                        SelectedPublicWitnessingShift.KeyPersons = SelectedPublicWitnessingShiftPersons;
                    }

                    SelectedPublicWitnessingLocation?.UpdatePublicWitnessingShift();

                    RaisePropertyChanged(StringResolver.GetString(-280720431));
                    RaisePropertyChanged(StringResolver.GetString(-280721111));
                }
            }
        }

        /// <summary>
        /// Setting a non-null start also moves the end to one hour later, through the EndTime
        /// property so its notifications and location update run. For example, 09:00 sets the end
        /// to 10:00. Setting null leaves the end as it was.
        /// </summary>
        public DateTime? SelectedPublicWitnessingShiftStartTime
        {
            get
            {
                if (SelectedPublicWitnessingShift == null)
                {
                    return null;
                }

                return SelectedPublicWitnessingShift.StartTime;
            }

            set
            {
                if (SelectedPublicWitnessingShift != null && SelectedPublicWitnessingShift.StartTime != value)
                {
                    SelectedPublicWitnessingShift.StartTime = value;

                    if (value != null)
                    {
                        SelectedPublicWitnessingShiftEndTime = value.Value.AddHours(1);
                    }

                    SelectedPublicWitnessingLocation?.UpdatePublicWitnessingShift();

                    RaisePropertyChanged(StringResolver.GetString(-280720633));
                    RaisePropertyChanged(StringResolver.GetString(-280721111));
                }
            }
        }

        /// <summary>
        /// The end can be set freely after the start; no ordering against StartTime is enforced
        /// here.
        /// </summary>
        public DateTime? SelectedPublicWitnessingShiftEndTime
        {
            get
            {
                if (SelectedPublicWitnessingShift == null)
                {
                    return null;
                }

                return SelectedPublicWitnessingShift.EndTime;
            }

            set
            {
                if (SelectedPublicWitnessingShift != null && SelectedPublicWitnessingShift.EndTime != value)
                {
                    SelectedPublicWitnessingShift.EndTime = value;

                    SelectedPublicWitnessingLocation?.UpdatePublicWitnessingShift();

                    RaisePropertyChanged(StringResolver.GetString(-280720534));
                    RaisePropertyChanged(StringResolver.GetString(-280721111));
                }
            }
        }

        /// <summary>
        /// True when the schedule location lists SelectedDate's day among its disabled dates. Only
        /// the date part is compared.
        /// </summary>
        public bool SelectedSchedulePublicWitnessingLocationIsDisabled
        {
            get
            {
                return SelectedSchedulePublicWitnessingLocation != null && SelectedSchedulePublicWitnessingLocation.DisabledDates.Any(a => a.Date.Date == SelectedDate.Date);
            }
        }

        /// <summary>
        /// Gives the label of the action the toggle command will take: Disable while the location
        /// is active on the date, Enable while it is disabled.
        /// </summary>
        public string SelectedSchedulePublicWitnessingLocationIsDisabledText
        {
            get
            {
                if (!SelectedSchedulePublicWitnessingLocationIsDisabled)
                {
                    return dataViewModel.ProgramUI.Disable;
                }

                return dataViewModel.ProgramUI.Enable;
            }
        }

        /// <summary>
        /// DayNames is indexed by System.DayOfWeek, so Monday is index 1 and Sunday is index 0.
        /// These labels use the congregation culture, while DisplaySelectedDate uses the program
        /// culture.
        /// </summary>
        public string Monday => dataViewModel.CongregationLanguageCultureInfo.DateTimeFormat.DayNames.ElementAtOrDefault(1);

        public string Tuesday => dataViewModel.CongregationLanguageCultureInfo.DateTimeFormat.DayNames.ElementAtOrDefault(2);

        public string Wednesday => dataViewModel.CongregationLanguageCultureInfo.DateTimeFormat.DayNames.ElementAtOrDefault(3);

        public string Thursday => dataViewModel.CongregationLanguageCultureInfo.DateTimeFormat.DayNames.ElementAtOrDefault(4);

        public string Friday => dataViewModel.CongregationLanguageCultureInfo.DateTimeFormat.DayNames.ElementAtOrDefault(5);

        public string Saturday => dataViewModel.CongregationLanguageCultureInfo.DateTimeFormat.DayNames.ElementAtOrDefault(6);

        public string Sunday => dataViewModel.CongregationLanguageCultureInfo.DateTimeFormat.DayNames.ElementAtOrDefault(0);

        /// <summary>
        /// Every read builds a new RelayCommand. Can-execute state comes from the predicate, not
        /// from stored state.
        /// </summary>
        public ICommand PreviousWeek
        {
            get
            {
                return new RelayCommand(GoToPreviousWeek, CanGoToPreviousWeek);
            }
        }

        public ICommand NextWeek
        {
            get
            {
                return new RelayCommand(GoToNextWeek, CanGoToNextWeek);
            }
        }

        /// <summary>
        /// Offered only when the app is enabled, shows public witnessing and allows reservations,
        /// the program status is not Expired, and the user has edit access to the field service
        /// schedule.
        /// </summary>
        public ICommand SyncAppReservations
        {
            get
            {
                return new RelayCommand(SyncReservationsFromApp, () => dataViewModel.CongregationApp.AppEnabled && dataViewModel.CongregationApp.AppShowPublicWitnessing && dataViewModel.CongregationApp.AppAllowReservations && dataViewModel.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && dataViewModel.UserAccess.ScheduleFieldServiceAccess == ViewAccessTypes.Edit);
            }
        }

        /// <summary>
        /// Opens the template picker with this view model as its context. On confirmation it clears
        /// reservations the template would collide with, writes the template's reservations into
        /// each week of the chosen span, then refreshes the shifts, positions and week summaries.
        /// </summary>
        public ICommand OpenLoadTemplate
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        // The logging scope stays open until the lambda ends, because of the using
                        // declaration.
                        using var operation = DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280798963), () => new { PWReservationTemplateID = SelectedTemplate?.ID });
                        var modal = new SelectPublicWitnessingTemplate() { Owner = Application.Current.MainWindow, DataContext = this };
                        var result = modal.ShowDialog();

                        if (result == true)
                        {
                            // Deletes reservations in the span whose shift appears anywhere in the
                            // template, so loading the same template twice does not double up. The
                            // span is SelectedWeek plus 7 × LoadTemplatePeriods days, end
                            // excluded. For example, 2 periods cover this Monday through next
                            // Sunday. ToList takes a snapshot before deleting from the source
                            // list.
                            foreach (var reservatoin in dataViewModel.PublicWitnessingReservationsList.Where(a => a.Date.Date >= SelectedWeek.Date && a.Date.Date < SelectedWeek.Date.AddDays(7 * LoadTemplatePeriods) && SelectedTemplate.PublicWitnessingReservations.Any(t => t.ShiftID == a.ShiftID)).ToList())
                            {
                                dataViewModel.DeleteReservation(reservatoin.ID, false);
                            }

                            var currentWeek = SelectedWeek.Date;
                            // Stops at the last week in WeeksList as well as at the period count.
                            // For example, on the second-to-last week with 4 periods, only two
                            // weeks are written.
                            while (currentWeek <= WeeksList.Last() && currentWeek < SelectedWeek.Date.AddDays(7 * LoadTemplatePeriods))
                            {
                                foreach (var reservation in SelectedTemplate.PublicWitnessingReservations)
                                {
                                    // Converts the template reservation's weekday into an offset
                                    // from Monday, with Sunday last. For example, Wednesday (3)
                                    // gives 2, and Sunday (0) gives 6.
                                    int day = 0;
                                    if (reservation.Date.DayOfWeek == DayOfWeek.Sunday)
                                    {
                                        day = 6;
                                    }
                                    else
                                    {
                                        day = (int)reservation.Date.DayOfWeek - 1;
                                    }

                                    // The template entry itself receives the new ID and date, and
                                    // the copy built on the next line carries them into the saved
                                    // reservation. Each week and each entry therefore gets a fresh
                                    // ID.
                                    reservation.ID = dataViewModel.NextReservationId();
                                    reservation.Date = currentWeek.AddDays(day);
                                    dataViewModel.SavePublicWitnessingReservation(new PublicWitnessingReservation(reservation), false, false);
                                }

                                currentWeek = currentWeek.AddDays(7);
                            }

                            // Refreshed in this order because positions depend on the selected
                            // shift and the summaries depend on all reservations.
                            UpdateScheduleShifts();
                            UpdatePublicWitnessingPositions();
                            RaiseWeekScheduleChanged();
                        }
                    },
                    () =>
                    {
                        return SelectedTemplate != null && dataViewModel.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && dataViewModel.UserAccess.ScheduleFieldServiceAccess == ViewAccessTypes.Edit;
                    });
            }
        }

        public ICommand SaveAsTemplate
        {
            get
            {
                return new RelayCommand(SaveWeekAsTemplate, CanSaveAsTemplate);
            }
        }

        public ICommand DeleteTemplate
        {
            get
            {
                return new RelayCommand(DeleteSelectedTemplate, CanDeleteTemplate);
            }
        }

        /// <summary>
        /// Toggles whether the schedule location is disabled on SelectedDate, after a confirmation
        /// dialog. Disabling also deletes that date's reservations on every shift of the location.
        /// Re-enabling only removes the disabled date and brings no reservations back.
        /// </summary>
        public ICommand EnableDisabledPublicWitnessingLocation
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        var modal = new NoticeDialog(dataViewModel.ProgramUI.AreYouSure, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this };
                        var result = modal.ShowDialog();

                        if (result == true)
                        {
                            // Decides the direction of the toggle from the location's own disabled
                            // dates, matched by date part only.
                            if (SelectedSchedulePublicWitnessingLocation.DisabledDates.Any(IsSelectedDate))
                            {
                                SelectedSchedulePublicWitnessingLocation.RemoveDisabledDate(SelectedDate);
                            }
                            else
                            {
                                SelectedSchedulePublicWitnessingLocation.AddDisabledDate(SelectedDate);

                                foreach (var shift in SelectedSchedulePublicWitnessingLocation.PublicWitnessingShifts)
                                {
                                    // ToList takes a snapshot so deleting reservations does not
                                    // change the sequence being filtered.
                                    foreach (var reservation in dataViewModel.PublicWitnessingReservationsList.Where(a => a.ShiftID == shift.ID && a.Date.Date == SelectedDate.Date).ToList())
                                    {
                                        dataViewModel.DeleteReservation(reservation.ID, false);
                                    }
                                }
                            }

                            RaisePropertyChanged(StringResolver.GetString(-280719372));
                            RaisePropertyChanged(StringResolver.GetString(-280719569));
                            RaiseWeekScheduleChanged();
                        }
                    },
                    () =>
                    {
                        return SelectedSchedulePublicWitnessingLocation != null && dataViewModel.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && dataViewModel.UserAccess.ScheduleFieldServiceAccess == ViewAccessTypes.Edit;
                    });
            }
        }

        public ICommand SelectPublisher
        {
            get
            {
                return new RelayCommand(OpenSelectPublisher, CanSelectPublisher);
            }
        }

        public ICommand ClearSelectedUser
        {
            get
            {
                return new RelayCommand(ClearUser, CanClearSelectedUser);
            }
        }

        /// <summary>
        /// Returns a separate command with the same action and predicate as ClearSelectedUser.
        /// </summary>
        public ICommand ClearSelectedPersonDisplay
        {
            get
            {
                return ClearSelectedUser;
            }
        }

        /// <summary>
        /// Creates a location available from now until one year later, selects it in the editor and
        /// saves it. Under the Individual program status, only one location is allowed; a second
        /// attempt shows a notice instead.
        /// </summary>
        public ICommand NewPublicWitnessingLocation
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        if (dataViewModel.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.Individual && dataViewModel.PublicWitnessingLocationsList.Count >= 1)
                        {
                            var modal = new MessageDialog2(dataViewModel.ProgramUI.FeatureAvailableInCongregationSilverOrGold) { Owner = Application.Current.MainWindow, DataContext = this };
                            modal.ShowDialog();
                            return;
                        }

                        var newPublicWitnessingLocation = new PublicWitnessingLocation()
                        {
                            ID = dataViewModel.GeneratePublicWitnessingLocationId(),
                            AvailableFrom = DateTime.Now,
                            AvailableTo = DateTime.Now.AddYears(1),
                        };
                        // Selecting the new location first gives the editor an empty shift list
                        // before the location is saved.
                        SelectedPublicWitnessingLocation = newPublicWitnessingLocation;
                        dataViewModel.SavePublicWitnessingLocation(newPublicWitnessingLocation, false);
                        RaisePropertyChanged(StringResolver.GetString(-280721111));
                    },
                    () =>
                    {
                        return dataViewModel.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && dataViewModel.UserAccess.ScheduleFieldServiceAccess == ViewAccessTypes.Edit;
                    });
            }
        }

        /// <summary>
        /// After a permanent-delete confirmation, removes every reservation on each shift of the
        /// edited location, then the location itself, and finally clears both editor selections.
        /// </summary>
        public ICommand DeletePublicWitnessingLocation
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        var modal = new MessageDialog5(dataViewModel.ProgramUI.WarningPermanentlyDeleteData, dataViewModel.ProgramUI.AreYouAbsolutelySure) { Owner = Application.Current.MainWindow, DataContext = this };
                        var result = modal.ShowDialog();

                        if (result == true)
                        {
                            foreach (var shift in SelectedPublicWitnessingLocation.PublicWitnessingShifts)
                            {
                                foreach (var reservation in dataViewModel.PublicWitnessingReservationsList.Where(a => a.ShiftID == shift.ID).ToList())
                                {
                                    dataViewModel.DeleteReservation(reservation.ID, false);
                                }
                            }

                            dataViewModel.DeletePublicWitnessingLocation(SelectedPublicWitnessingLocation.ID);
                            SelectedPublicWitnessingLocation = null;
                            SelectedPublicWitnessingShift = null;
                            RaisePropertyChanged(StringResolver.GetString(-280721111));
                        }
                    },
                    () =>
                    {
                        return SelectedPublicWitnessingLocation != null && dataViewModel.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && dataViewModel.UserAccess.ScheduleFieldServiceAccess == ViewAccessTypes.Edit;
                    });
            }
        }

        /// <summary>
        /// Adds a shift for today's weekday with two positions and no start or end time. The
        /// schedule queries need both times set, so the new shift does not appear on the schedule
        /// until its times are entered. Under the Individual status a location may hold only one
        /// shift.
        /// </summary>
        public ICommand AddPublicWitnessingShift
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        if (dataViewModel.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.Individual && SelectedPublicWitnessingLocation.PublicWitnessingShifts.Count >= 1)
                        {
                            var modal = new MessageDialog2(dataViewModel.ProgramUI.FeatureAvailableInCongregationSilverOrGold) { Owner = Application.Current.MainWindow, DataContext = this };
                            modal.ShowDialog();
                            return;
                        }

                        var newShift = new WitnessingSlot()
                        {
                            ID = dataViewModel.GeneratePublicWitnessingLocationId(),
                            DayOfWeek = (int)DateTime.Now.DayOfWeek,
                            PublicWitnessingLocationID = SelectedPublicWitnessingLocation.ID,
                            MaxPersons = 2
                        };

                        SelectedPublicWitnessingShift = newShift;
                        SelectedPublicWitnessingLocation.AddPublicWitnessingShift(newShift);

                        // The editor list is a sorted snapshot, so it is rebuilt to show the added
                        // shift.
                        SelectedPublicWitnessingLocationPublicWitnessingShifts = SelectedPublicWitnessingLocation.PublicWitnessingShifts.OrderBy(a => a.DayOfWeek).ThenBy(a => a.StartTimeTimeOfDay).ToList();
                    },
                    () =>
                    {
                        return SelectedPublicWitnessingLocation != null && dataViewModel.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && dataViewModel.UserAccess.ScheduleFieldServiceAccess == ViewAccessTypes.Edit;
                    });
            }
        }

        public ICommand DuplicatePublicWitnessingShift
        {
            get
            {
                return new RelayCommand(DuplicateShift, CanDuplicateShift);
            }
        }

        /// <summary>
        /// After confirmation, deletes every reservation on the edited shift, removes the shift
        /// from its location, clears the shift selection and rebuilds the sorted list.
        /// </summary>
        public ICommand RemovePublicWitnessingShift
        {
            get
            {
                return new RelayCommand(
                        () =>
                        {
                            var modal = new NoticeDialog(dataViewModel.ProgramUI.AreYouSure, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this };
                            var result = modal.ShowDialog();

                            if (result == true)
                            {
                                foreach (var reservation in dataViewModel.PublicWitnessingReservationsList.Where(a => a.ShiftID == SelectedPublicWitnessingShift.ID).ToList())
                                {
                                    dataViewModel.DeleteReservation(reservation.ID, false);
                                }

                                SelectedPublicWitnessingLocation.RemovePublicWitnessingShift(SelectedPublicWitnessingShift);
                                SelectedPublicWitnessingShift = null;
                                SelectedPublicWitnessingLocationPublicWitnessingShifts = SelectedPublicWitnessingLocation.PublicWitnessingShifts.OrderBy(a => a.DayOfWeek).ThenBy(a => a.StartTimeTimeOfDay).ToList();
                            }
                        },
                        () =>
                        {
                            return SelectedPublicWitnessingLocation != null && SelectedPublicWitnessingShift != null && dataViewModel.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && dataViewModel.UserAccess.ScheduleFieldServiceAccess == ViewAccessTypes.Edit;
                        });
            }
        }

        /// <summary>
        /// Removes every shift of the edited location, deleting each shift's reservations before
        /// the shift itself.
        /// </summary>
        public ICommand RemoveAllPublicWitnessingShifts
        {
            get
            {
                return new RelayCommand(
                         () =>
                         {
                             var modal = new NoticeDialog(dataViewModel.ProgramUI.AreYouSure, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this };
                             var result = modal.ShowDialog();

                             if (result == true)
                             {
                                 // Loops over a snapshot because RemovePublicWitnessingShift
                                 // changes the location's collection during the loop.
                                 foreach (var shift in SelectedPublicWitnessingLocation.PublicWitnessingShifts.ToList())
                                 {
                                     foreach (var reservation in dataViewModel.PublicWitnessingReservationsList.Where(a => a.ShiftID == shift.ID).ToList())
                                     {
                                         dataViewModel.DeleteReservation(reservation.ID, false);
                                     }

                                     SelectedPublicWitnessingLocation.RemovePublicWitnessingShift(shift);
                                 }

                                 SelectedPublicWitnessingLocationPublicWitnessingShifts = SelectedPublicWitnessingLocation.PublicWitnessingShifts.OrderBy(a => a.DayOfWeek).ThenBy(a => a.StartTimeTimeOfDay).ToList();
                             }
                         },
                         () =>
                         {
                             return SelectedPublicWitnessingLocation != null && dataViewModel.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && dataViewModel.UserAccess.ScheduleFieldServiceAccess == ViewAccessTypes.Edit;
                         });
            }
        }

        /// <summary>
        /// Copies the edited location's sorted shift list into the clipboard list and reports how
        /// many shifts were copied. The copied entries are the same shift objects; PasteShifts
        /// makes new shifts from them.
        /// </summary>
        public ICommand CopyAllPublicWitnessingShifts
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        CopiedPublicWitnessingShifts = SelectedPublicWitnessingLocationPublicWitnessingShifts.ToList();
                        var modal = new MessageDialog2(dataViewModel.ProgramUI.Copied + dataViewModel.ProgramUI.SPACECHAR + SelectedPublicWitnessingLocationPublicWitnessingShifts.Count.ToString() + dataViewModel.ProgramUI.SPACECHAR + dataViewModel.ProgramUI.Shifts) { Owner = Application.Current.MainWindow, DataContext = this };
                        modal.ShowDialog();
                    },
                    () =>
                    {
                        return SelectedPublicWitnessingLocationPublicWitnessingShifts.Count > 0;
                    });
            }
        }

        public ICommand PastePublicWitnessingShifts
        {
            get
            {
                // Needs both copied shifts and a target location being edited.
                return new RelayCommand(PasteShifts, () => { return CopiedPublicWitnessingShifts.Count > 0 && SelectedPublicWitnessingLocation != null; });
            }
        }

        /// <summary>
        /// Each day command sets SelectedDate and then SelectedTimeCategory. Each setter that sees
        /// a change reloads the locations, so choosing a new day and half-day reloads twice, and
        /// choosing the current one reloads nothing.
        /// </summary>
        public ICommand SelectMondayAM
        {
            get
            {
                return new RelayCommand(SelectMondayMorning);
            }
        }

        public ICommand SelectMondayPM
        {
            get
            {
                return new RelayCommand(SelectMondayAfternoon);
            }
        }

        public ICommand SelectTuesdayAM
        {
            get
            {
                return new RelayCommand(SelectTuesdayMorning);
            }
        }

        /// <summary>
        /// Does inline what the named Select…Morning and Select…Afternoon helpers do, for Tuesday
        /// afternoon.
        /// </summary>
        public ICommand SelectTuesdayPM
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        SelectedDate = SelectedWeek.AddDays(1);
                        SelectedTimeCategory = DayPart.Afternoon;
                    });
            }
        }

        public ICommand SelectWednesdayAM
        {
            get
            {
                return new RelayCommand(SelectWednesdayMorning);
            }
        }

        public ICommand SelectWednesdayPM
        {
            get
            {
                return new RelayCommand(SelectWednesdayAfternoon);
            }
        }

        public ICommand SelectThursdayAM
        {
            get
            {
                return new RelayCommand(SelectThursdayMorning);
            }
        }

        public ICommand SelectThursdayPM
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        SelectedDate = SelectedWeek.AddDays(3);
                        SelectedTimeCategory = DayPart.Afternoon;
                    });
            }
        }

        public ICommand SelectFridayAM
        {
            get
            {
                return new RelayCommand(SelectFridayMorning);
            }
        }

        public ICommand SelectFridayPM
        {
            get
            {
                return new RelayCommand(SelectFridayAfternoon);
            }
        }

        public ICommand SelectSaturdayAM
        {
            get
            {
                return new RelayCommand(SelectSaturdayMorning);
            }
        }

        public ICommand SelectSaturdayPM
        {
            get
            {
                return new RelayCommand(SelectSaturdayAfternoon);
            }
        }

        public ICommand SelectSundayAM
        {
            get
            {
                return new RelayCommand(SelectSundayMorning);
            }
        }

        public ICommand SelectSundayPM
        {
            get
            {
                return new RelayCommand(SelectSundayAfternoon);
            }
        }

        /// <summary>
        /// The field service location selected in the location list dialog. It is unrelated to the
        /// public witnessing selections above.
        /// </summary>
        private FieldServiceLocation selectedLocation;
        public FieldServiceLocation SelectedLocation
        {
            get
            {
                return selectedLocation;
            }

            set
            {
                if (selectedLocation != value)
                {
                    selectedLocation = value;
                    RaisePropertyChanged(StringResolver.GetString(-280718918));
                    RaisePropertyChanged(StringResolver.GetString(-280718957));
                }
            }
        }

        /// <summary>
        /// Only IDs greater than 0 count as editable, so entries with ID 0 or below cannot be
        /// deleted.
        /// </summary>
        public bool IsEditableLocationSelected
        {
            get
            {
                return SelectedLocation != null && SelectedLocation.ID > 0;
            }
        }

        public ICommand OpenLocations
        {
            get
            {
                return new RelayCommand(ShowLocations, CanOpenLocations);
            }
        }

        public ICommand NewLocation
        {
            get
            {
                return new RelayCommand(CreateLocation, CanCreateLocation);
            }
        }

        public ICommand DeleteLocation
        {
            get
            {
                return new RelayCommand(DeleteSelectedLocation, CanDeleteLocation);
            }
        }

        /// <summary>
        /// Used by UpdateScheduleShifts to restore the shift that was last assigned to.
        /// </summary>
        private bool IsLastEditedShift(WitnessingSlot a)
        {
            return a.ID == lastEditedShiftId;
        }

        /// <summary>
        /// Builds one row for the selection dialog. The away warning comes from
        /// HelperMethods.GetAwayWarningText for SelectedDate, and a non-blank warning marks the row
        /// Away. For persons with a non-zero ID, RecentThisAssignment is the date of their latest
        /// reservation of any shift, matched through MatchesPersonIDOrID. It stays null when they
        /// have none.
        /// </summary>
        private NWS_Desktop.Models.SelectUserAssignment CreateSelectUserAssignment(Person person)
        {
            var warningText = HelperMethods.GetAwayWarningText(dataViewModel, person, SelectedDate);
            DateTime? recentThisAssignment = null;

            if (person.ID != 0)
            {
                var previousAssignment = dataViewModel.PublicWitnessingReservationsList.OrderByDescending(r => r.Date).FirstOrDefault(r => person.MatchesPersonIDOrID(r.PersonID));
                if (previousAssignment != null)
                {
                    recentThisAssignment = previousAssignment.Date;
                }
            }

            return new SelectUserAssignment() { PersonID = person.ID, LegacyPersonID = person.LegacyPersonID, FirstName = person.FirstName, LastName = person.LastName, WarningText = warningText, Away = !string.IsNullOrWhiteSpace(warningText), RecentThisAssignment = recentThisAssignment };
        }

        /// <summary>
        /// Finds the reservation that fills the selected position: same day, same schedule shift
        /// and same position number. It needs both a selected shift and a selected position.
        /// </summary>
        private bool MatchesSelectedPosition(PublicWitnessingReservation a)
        {
            return a.Date.Date == SelectedDate.Date && a.ShiftID == SelectedSchedulePublicWitnessingShift.ID && a.Position == SelectedPublicWitnessingPosition.Position;
        }

        /// <summary>
        /// Half-open Monday-to-Sunday range: the following Monday is excluded.
        /// </summary>
        private bool IsInSelectedWeek(PublicWitnessingReservation a)
        {
            return a.Date.Date >= SelectedWeek.Date && a.Date.Date < SelectedWeek.Date.AddDays(7);
        }

        private bool HasNewTemplateName(PublicWitnessingTemplate a)
        {
            return a.Name == NewTemplateName;
        }

        /// <summary>
        /// Same week range, restricted to reservations with a positive person ID. Only these are
        /// copied into a saved template.
        /// </summary>
        private bool IsAssignedInSelectedWeek(PublicWitnessingReservation a)
        {
            return a.Date.Date >= SelectedWeek.Date && a.Date.Date < SelectedWeek.Date.AddDays(7) && a.PersonID > 0;
        }

        /// <summary>
        /// Logging payload holding the selected template's ID, or null when none is selected.
        /// </summary>
        private object GetTemplateLogData()
        {
            return new { PWReservationTemplateID = SelectedTemplate?.ID };
        }

        private bool IsSelectedDate(DateTime a)
        {
            return a.Date.Date == SelectedDate.Date;
        }

        /// <summary>
        /// The range runs from SelectedWeek to six days later, Monday to Sunday.
        /// </summary>
        private void UpdateDisplayDate()
        {
            DisplayDate = HelperMethods.GetDateRangeString(SelectedWeek, SelectedWeek.Date.AddDays(6), dataViewModel.Settings.DateRangeFormat, dataViewModel.ProgramLanguageCultureInfo, false, false);
        }

        /// <summary>
        /// Rebuilds the positions of the schedule shift in place. Positions are numbered 1 to
        /// MaxPersons, and the first KeyPersons of them are key positions. For example, MaxPersons
        /// 3 with KeyPersons 1 makes position 1 a key position and positions 2 and 3 ordinary ones.
        /// Each position shows the person from the reservation with the same day, shift and number.
        /// Without a selected shift the collection is left empty.
        /// </summary>
        private void UpdatePublicWitnessingPositions()
        {
            PublicWitnessingPositions.Clear();

            if (SelectedSchedulePublicWitnessingShift != null)
            {
                for (int i = 1; i < SelectedSchedulePublicWitnessingShift.MaxPersons + 1; i++)
                {
                    var pwPosition = new PersonSlot
                    {
                        Position = i,
                        KeyPerson = i <= SelectedSchedulePublicWitnessingShift.KeyPersons,
                    };

                    // Only positions up to MaxPersons are looked up, so a reservation on a higher
                    // position number does not appear here.
                    PublicWitnessingReservation? reservation = dataViewModel.PublicWitnessingReservationsList.FirstOrDefault(a => a.Date.Date == SelectedDate.Date && a.ShiftID == SelectedSchedulePublicWitnessingShift.ID && a.Position == i);

                    if (reservation != null)
                    {
                        pwPosition.PersonID = reservation.PersonID;
                        pwPosition.PersonName = dataViewModel.GetPersonLabel(reservation.PersonID, NameFormat.FirstLastInitial, false);
                    }

                    PublicWitnessingPositions.Add(pwPosition);
                }
            }

            // Raised by hand because the collection object stays the same, so its setter never
            // fires.
            RaisePropertyChanged(StringResolver.GetString(-280719775));
            RaisePropertyChanged(StringResolver.GetString(-280719807));
        }

        /// <summary>
        /// Builds the text for one week cell. Each location block has its name, the cart number
        /// wrapped in resolved delimiters, and a newline. That is followed either by the
        /// upper-cased Disabled label or by one line per shift giving the time range and the
        /// reservation count against MaxPersons. The count covers every reservation for the shift
        /// that day, whatever its position.
        /// </summary>
        private string BuildScheduleSummary(DateTime date, DayPart dayPart)
        {
            string s = string.Empty;
            foreach (PublicWitnessingLocation location in GetLocationsForDayPart(date, dayPart))
            {
                // Each block already ends with a newline, so this extra one leaves a blank line
                // between locations.
                if (!string.IsNullOrEmpty(s))
                {
                    s += Environment.NewLine;
                }

                // The name part is omitted when no field service location has the location's
                // LocationID.
                FieldServiceLocation? fieldServiceLocation = dataViewModel.FieldServiceLocationsList.FirstOrDefault(x => x.ID == location?.LocationID);
                if (fieldServiceLocation != null)
                {
                    s += fieldServiceLocation.Name;
                }

                if (!string.IsNullOrWhiteSpace(location.CartNumber))
                {
                    s += StringResolver.GetString(-280916585) + location.CartNumber + StringResolver.GetString(-280914433);
                }

                s += Environment.NewLine;

                List<DateTime> disabledDates = location.DisabledDates;
                if (disabledDates.Any(d => d.Date.Date == date.Date))
                {
                    s += (dataViewModel.ProgramUI.Disabled.ToUpper()) + Environment.NewLine;
                }
                else
                {
                    // GetShiftsForDayPart only returns shifts whose StartTime and EndTime are both
                    // set, which is what makes the .Value calls below succeed.
                    foreach (WitnessingSlot shift in GetShiftsForDayPart(location, date, dayPart).OrderBy(x => x.StartTimeTimeOfDay))
                    {
                        s += (shift.StartTime.Value.ToString(dataViewModel.Settings.TimeFormat) + StringResolver.GetString(-280913405) + shift.EndTime.Value.ToString(dataViewModel.Settings.TimeFormat));
                        int currentPublishers = dataViewModel.PublicWitnessingReservationsList.Count(r => r.Date.Date == date.Date && r.ShiftID == shift.ID);
                        s += StringResolver.GetString(-280916585) + currentPublishers.ToString() + StringResolver.GetString(-280942085) + shift.MaxPersons.ToString() + StringResolver.GetString(-280914433) + Environment.NewLine;
                    }
                }
            }

            return s;
        }

        /// <summary>
        /// Reloads the locations for the selected date and day part. The location selection is
        /// cleared, which also clears the shifts.
        /// </summary>
        private void UpdateScheduleLocations()
        {
            SchedulePublicWitnessingLocations = new ObservableCollection<PublicWitnessingLocation>(GetLocationsForDayPart(SelectedDate, SelectedTimeCategory));
            SelectedSchedulePublicWitnessingLocation = null;
            // Called explicitly because the setter above reloads shifts only when the selection
            // actually changes. When it was already null, this call still empties the old shift
            // list.
            UpdateScheduleShifts();
        }

        /// <summary>
        /// Reloads the shifts of the selected location for the selected date and day part, by start
        /// time. The shift last given an assignment stays selected when it is among them.
        /// </summary>
        private void UpdateScheduleShifts()
        {
            SchedulePublicWitnessingShifts = new ObservableCollection<WitnessingSlot>(GetShiftsForDayPart(SelectedSchedulePublicWitnessingLocation, SelectedDate, SelectedTimeCategory).OrderBy(a => a.StartTimeTimeOfDay));
            // FirstOrDefault yields null when the last edited shift is not in the new list. That
            // clears the shift selection, and through its setter the positions too.
            SelectedSchedulePublicWitnessingShift = SchedulePublicWitnessingShifts.FirstOrDefault(IsLastEditedShift);
        }

        /// <summary>
        /// Returns the locations ordered by display text whose availability includes the date, both
        /// ends inclusive by date. A location qualifies when it has a shift on that weekday with
        /// both times set, starting before 12 for Morning or at 12 or later for Afternoon. For
        /// example, a shift starting at 11:30 is morning and one at 12:00 is afternoon. The end
        /// time only needs to be present.
        /// </summary>
        private List<PublicWitnessingLocation> GetLocationsForDayPart(DateTime date, DayPart dayPart)
        {
            var publicWitnessingLocations = new List<PublicWitnessingLocation>();

            foreach (var location in dataViewModel.PublicWitnessingLocationsList.OrderBy(a => dataViewModel.GetLocationDisplayText(a.LocationID, false)))
            {
                if (date.Date < location.AvailableFrom.Date || date.Date > location.AvailableTo.Date)
                {
                    continue;
                }

                // The cast gives Sunday as 0, matching how shift DayOfWeek values are stored.
                if (dayPart == DayPart.Morning && location.PublicWitnessingShifts.Any(s => s.DayOfWeek == (int)date.DayOfWeek && s.StartTime != null && s.EndTime != null && s.StartTime.Value.Hour < 12))
                {
                    publicWitnessingLocations.Add(location);
                }
                else if (dayPart == DayPart.Afternoon)
                {
                    if (location.PublicWitnessingShifts.Any(s => s.DayOfWeek == (int)date.DayOfWeek && s.StartTime != null && s.EndTime != null && s.StartTime.Value.Hour >= 12))
                    {
                        publicWitnessingLocations.Add(location);
                    }
                }
            }

            return publicWitnessingLocations;
        }

        /// <summary>
        /// Applies the same weekday, both-times-set and start-hour rules as GetLocationsForDayPart,
        /// to one location on date d for day part e. A null location yields an empty list.
        /// </summary>
        private List<WitnessingSlot> GetShiftsForDayPart(PublicWitnessingLocation location, DateTime d, DayPart e)
        {
            List<WitnessingSlot> publicWitnessingShifts = new List<WitnessingSlot>();
            if (location != null)
            {
                if (e == DayPart.Morning)
                {
                    foreach (WitnessingSlot shift in location.PublicWitnessingShifts.Where(a => a.DayOfWeek == (int)d.DayOfWeek && a.StartTime != null && a.EndTime != null && a.StartTime.Value.Hour < 12))
                    {
                        publicWitnessingShifts.Add(shift);
                    }
                }
                else if (e == DayPart.Afternoon)
                {
                    foreach (WitnessingSlot shift in location.PublicWitnessingShifts.Where(a => a.DayOfWeek == (int)d.DayOfWeek && a.StartTime != null && a.EndTime != null && a.StartTime.Value.Hour >= 12))
                    {
                        publicWitnessingShifts.Add(shift);
                    }
                }
            }

            return publicWitnessingShifts;
        }

        /// <summary>
        /// Builds the dialog rows from the public witnessing persons, limited to
        /// key-person-eligible ones when selectingKeyPerson is set. Sorting on bool keys puts false
        /// first, so the order is: ordinary persons, then the person with ID
        /// PERSON_ID_NOT_AVAILABLE, then the person with ID PERSON_ID_CIRCUIT_OVERSEER. Ordinary
        /// persons go by RecentThisAssignment ascending, where null sorts first, so never-assigned
        /// persons lead, followed by the longest-unassigned.
        /// </summary>
        private void LoadSelectUserList()
        {
            List<Person> source = selectingKeyPerson ? dataViewModel.PersonsListPublicWitnessing.Where(a => a.UseForPublicWitnessingKeyPerson).ToList() : dataViewModel.PersonsListPublicWitnessing;
            SelectUserList = source.Select(CreateSelectUserAssignment).OrderBy(a => a.PersonID == ProgramConstants.PERSON_ID_CIRCUIT_OVERSEER).ThenBy(a => a.PersonID == ProgramConstants.PERSON_ID_NOT_AVAILABLE).ThenBy(a => a.RecentThisAssignment).ToList();
            // A new default view is taken for the new list and needs the filter attached again;
            // Refresh applies the current search text at once.
            SelectUserListView = CollectionViewSource.GetDefaultView(SelectUserList);
            SelectUserListView.Filter = FilterSelectUser;
            SelectUserListView.Refresh();
        }

        /// <summary>
        /// Case-insensitive match of the search text against "first last" and "last first", joined
        /// by the resolved separator. Blank search text shows every row, and non-row objects are
        /// hidden.
        /// </summary>
        private bool FilterSelectUser(object a)
        {
            var person = a as SelectUserAssignment;

            if (person == null)
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(SelectUserSearchText))
            {
                return true;
            }

            string filter = SelectUserSearchText.ToLower();
            string text = (person.FirstName + StringResolver.GetString(-280913476) + person.LastName).ToLower();
            string text2 = (person.LastName + StringResolver.GetString(-280913476) + person.FirstName).ToLower();

            return text.Contains(filter) || text2.Contains(filter);
        }

        /// <summary>
        /// Finds the dialog row for a position's current person. ID 0 means an empty position and
        /// returns null. Negative IDs match PersonID only, while positive IDs also match
        /// LegacyPersonID.
        /// </summary>
        private NWS_Desktop.Models.SelectUserAssignment FindSelectUser(int personId)
        {
            if (personId == 0)
            {
                return null;
            }

            if (personId < 0)
            {
                return SelectUserList.FirstOrDefault(a => a.PersonID == personId);
            }

            return SelectUserList.FirstOrDefault(a => a.PersonID == personId || a.LegacyPersonID == personId);
        }

        /// <summary>
        /// Writes the dialog result to the selected position. A chosen person with no reservation
        /// gets a new one. A different person replaces the PersonID on the existing reservation,
        /// which keeps its ID, date and position. The same person changes nothing. No person
        /// deletes any existing reservation. Afterwards the views are refreshed with the edited
        /// shift kept selected.
        /// </summary>
        private void SaveSelectedUser()
        {
            var existingReservation = dataViewModel.PublicWitnessingReservationsList.FirstOrDefault(MatchesSelectedPosition);

            if (SelectedUser != null)
            {
                if (existingReservation == null || existingReservation.PersonID != SelectedUser.PersonID)
                {
                    if (existingReservation != null && existingReservation.PersonID != SelectedUser.PersonID)
                    {
                        existingReservation.PersonID = SelectedUser.PersonID;
                    }
                    else
                    {
                        var newReservation = new PublicWitnessingReservation()
                        {
                            ID = dataViewModel.NextReservationId(),
                            Date = new DateTime(SelectedDate.Year, SelectedDate.Month, SelectedDate.Day, SelectedSchedulePublicWitnessingShift.StartTime.Value.Hour, SelectedSchedulePublicWitnessingShift.StartTime.Value.Minute, 0),
                            PersonID = SelectedUser.PersonID,
                            ShiftID = SelectedSchedulePublicWitnessingShift.ID,
                            Position = SelectedPublicWitnessingPosition.Position,
                        };

                        newReservation.EnsureExpiryDate();
                        dataViewModel.SavePublicWitnessingReservation(newReservation, false, false);
                    }
                }
            }
            else if (existingReservation != null)
            {
                dataViewModel.DeleteReservation(existingReservation.ID, false);
            }

            // Recorded before UpdateScheduleShifts so the rebuilt shift list reselects this shift
            // and its positions show the change.
            lastEditedShiftId = SelectedSchedulePublicWitnessingShift.ID;

            UpdateScheduleShifts();
            UpdatePublicWitnessingPositions();
            RaiseWeekScheduleChanged();
        }

        /// <summary>
        /// Re-raises the notifications for the editor's shift detail properties together after the
        /// edited shift or the shift list changes.
        /// </summary>
        private void RaiseSelectedShiftChanged()
        {
            RaisePropertyChanged(StringResolver.GetString(-280720545));
            RaisePropertyChanged(StringResolver.GetString(-280720505));
            RaisePropertyChanged(StringResolver.GetString(-280720404));
            RaisePropertyChanged(StringResolver.GetString(-280720431));
            RaisePropertyChanged(StringResolver.GetString(-280720633));
            RaisePropertyChanged(StringResolver.GetString(-280720534));
        }

        /// <summary>
        /// The week cell getters compute text on every read, so bound views only re-read them when
        /// notified. This raises seventeen notifications and must follow any change to
        /// reservations, shifts or disabled dates.
        /// </summary>
        private void RaiseWeekScheduleChanged()
        {
            RaisePropertyChanged(StringResolver.GetString(-280717277));
            RaisePropertyChanged(StringResolver.GetString(-280717264));
            RaisePropertyChanged(StringResolver.GetString(-280717311));
            RaisePropertyChanged(StringResolver.GetString(-280717295));
            RaisePropertyChanged(StringResolver.GetString(-280717215));
            RaisePropertyChanged(StringResolver.GetString(-280717197));
            RaisePropertyChanged(StringResolver.GetString(-280717235));
            RaisePropertyChanged(StringResolver.GetString(-280717220));
            RaisePropertyChanged(StringResolver.GetString(-280716369));
            RaisePropertyChanged(StringResolver.GetString(-280716356));
            RaisePropertyChanged(StringResolver.GetString(-280716403));
            RaisePropertyChanged(StringResolver.GetString(-280716388));
            RaisePropertyChanged(StringResolver.GetString(-280716305));
            RaisePropertyChanged(StringResolver.GetString(-280716292));
            RaisePropertyChanged(StringResolver.GetString(-280719542));
            RaisePropertyChanged(StringResolver.GetString(-280719617));
            RaisePropertyChanged(StringResolver.GetString(-280720763));
        }

        /// <summary>
        /// WeeksList is filled by the constructor with the weeks of several months, so First and
        /// Last have entries to return.
        /// </summary>
        private bool CanGoToPreviousWeek()
        {
            return SelectedWeek != WeeksList.First();
        }

        /// <summary>
        /// Moves back one week and drops the day, location, shift and position selections. Setting
        /// SelectedDate to default(DateTime) reloads the location list for that date before the
        /// remaining selections are cleared.
        /// </summary>
        private void GoToPreviousWeek()
        {
            SelectedWeek = SelectedWeek.AddDays(-7);
            SelectedDate = default(DateTime);
            SelectedSchedulePublicWitnessingLocation = null;
            SelectedSchedulePublicWitnessingShift = null;
            SelectedPublicWitnessingPosition = null;
        }

        private bool CanGoToNextWeek()
        {
            return SelectedWeek != WeeksList.Last();
        }

        private void GoToNextWeek()
        {
            SelectedWeek = SelectedWeek.AddDays(7);
            SelectedDate = default(DateTime);
            SelectedSchedulePublicWitnessingLocation = null;
            SelectedSchedulePublicWitnessingShift = null;
            SelectedPublicWitnessingPosition = null;
        }

        /// <summary>
        /// async void so a command can run it. After a confirmation dialog it awaits the app data
        /// import, then refreshes the shifts, positions and week cells with the imported
        /// reservations.
        /// </summary>
        private async void SyncReservationsFromApp()
        {
            if (new MessageDialog5(dataViewModel.ProgramUI.AreYouSure, dataViewModel.ProgramUI.AppDataAutomaticallyRefreshed) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() != true)
            {
                return;
            }

            await dataViewModel.AppConnector.AutomaticallyImportAppData(false, false);

            UpdateScheduleShifts();
            UpdatePublicWitnessingPositions();
            RaiseWeekScheduleChanged();
        }

        /// <summary>
        /// Enabled when the week has any reservation, assigned or not, and a name has been typed.
        /// Only the assigned reservations are copied by SaveWeekAsTemplate.
        /// </summary>
        private bool CanSaveAsTemplate()
        {
            return dataViewModel.PublicWitnessingReservationsList.Any(IsInSelectedWeek) && NewTemplateName != string.Empty && dataViewModel.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && dataViewModel.UserAccess.ScheduleFieldServiceAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Saves the selected week's assigned reservations as a named template. An existing
        /// template with the same name is deleted first, so the new one replaces it under a fresh
        /// ID. Each reservation is wrapped in a new PublicWitnessingReservation before being added.
        /// </summary>
        private void SaveWeekAsTemplate()
        {
            using var operation = DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280798907));
            var existing = dataViewModel.PublicWitnessingTemplatesList.FirstOrDefault(HasNewTemplateName);

            if (existing != null)
            {
                dataViewModel.DeleteTemplate(existing.ID);
            }

            var newTemplate = new PublicWitnessingTemplate
            {
                ID = dataViewModel.NextTemplateId(),
                Name = NewTemplateName,
            };

            foreach (var reservation in dataViewModel.PublicWitnessingReservationsList.Where(IsAssignedInSelectedWeek))
            {
                newTemplate.PublicWitnessingReservations.Add(new PublicWitnessingReservation(reservation));
            }

            dataViewModel.SaveTemplate(newTemplate, false);

            var modal = new MessageDialog2(NewTemplateName + dataViewModel.ProgramUI.SPACECHAR + dataViewModel.ProgramUI.Saved) { Owner = Application.Current.MainWindow, DataContext = this };
            modal.ShowDialog();

            // Selects the new template so it can be loaded at once. Clearing the name disables
            // SaveAsTemplate until another name is typed.
            SelectedTemplate = newTemplate;
            NewTemplateName = string.Empty;
        }

        private bool CanDeleteTemplate()
        {
            return SelectedTemplate != null && dataViewModel.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && dataViewModel.UserAccess.ScheduleFieldServiceAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Deletes the selected template after a permanent-delete confirmation; cancelling leaves
        /// it in place.
        /// </summary>
        private void DeleteSelectedTemplate()
        {
            using var operation = DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280799053), GetTemplateLogData);
            var modal = new MessageDialog5(dataViewModel.ProgramUI.WarningPermanentlyDeleteData, dataViewModel.ProgramUI.AreYouAbsolutelySure) { Owner = Application.Current.MainWindow, DataContext = this };
            var result = modal.ShowDialog();

            if (result == true)
            {
                dataViewModel.DeleteTemplate(SelectedTemplate.ID);
            }
        }

        private bool CanSelectPublisher()
        {
            return SelectedSchedulePublicWitnessingLocation != null && SelectedSchedulePublicWitnessingShift != null && SelectedPublicWitnessingPosition != null && dataViewModel.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && dataViewModel.UserAccess.ScheduleFieldServiceAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Prepares and shows the person dialog for the selected position. The search and
        /// assignment type are reset, and the title and key-person flag are set before
        /// LoadSelectUserList, because the loader reads selectingKeyPerson. The position's current
        /// person is preselected. SaveSelectedUser runs only when the dialog returns true.
        /// </summary>
        private void OpenSelectPublisher()
        {
            SelectUserSearchText = string.Empty;
            SelectedAssignToType = AssignToTypes.Person;

            if (SelectedPublicWitnessingPosition.KeyPerson)
            {
                SelectUserViewTitle = dataViewModel.ProgramUI.KeyPerson;
                selectingKeyPerson = true;
            }
            else
            {
                SelectUserViewTitle = dataViewModel.ProgramUI.SelectPerson;
                selectingKeyPerson = false;
            }

            LoadSelectUserList();
            SelectedUser = FindSelectUser(SelectedPublicWitnessingPosition.PersonID);

            var dialog = new SortableGridDialog() { Owner = Application.Current.MainWindow, DataContext = this };
            if (dialog.ShowDialog() == true)
            {
                SaveSelectedUser();
            }

            // Cleared on every exit so the next dialog starts with no selection and
            // ClearSelectedUser is disabled.
            SelectedUser = null;
        }

        private bool CanClearSelectedUser()
        {
            return SelectedUser != null;
        }

        private void ClearUser()
        {
            SelectedUser = null;
        }

        private bool CanDuplicateShift()
        {
            return SelectedPublicWitnessingShift != null && SelectedPublicWitnessingLocation != null && dataViewModel.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && dataViewModel.UserAccess.ScheduleFieldServiceAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Adds a copy of the edited shift on the same day with the same MaxPersons, starting at
        /// the source's end and lasting one hour. For example, 09:00–10:00 gives 10:00–11:00. When
        /// the source has no end time, the copy has no times at all. KeyPersons is not set here.
        /// Under the Individual status it only shows the notice, since this status allows one shift
        /// per location.
        /// </summary>
        private void DuplicateShift()
        {
            if (dataViewModel.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.Individual && SelectedPublicWitnessingLocation.PublicWitnessingShifts.Count >= 1)
            {
                var modal = new MessageDialog2(dataViewModel.ProgramUI.FeatureAvailableInCongregationSilverOrGold) { Owner = Application.Current.MainWindow, DataContext = this };
                modal.ShowDialog();
                return;
            }

            DateTime? startTime = null;
            DateTime? endTime = null;
            int day = SelectedPublicWitnessingShift.DayOfWeek;

            if (SelectedPublicWitnessingShift.EndTime.HasValue)
            {
                startTime = SelectedPublicWitnessingShift.EndTime;
                endTime = SelectedPublicWitnessingShift.EndTime.Value.AddHours(1);
            }

            var newShift = new WitnessingSlot()
            {
                ID = dataViewModel.GeneratePublicWitnessingLocationId(),
                DayOfWeek = day,
                StartTime = startTime,
                EndTime = endTime,
                PublicWitnessingLocationID = SelectedPublicWitnessingLocation.ID,
                MaxPersons = SelectedPublicWitnessingShift.MaxPersons
            };

            SelectedPublicWitnessingShift = newShift;
            SelectedPublicWitnessingLocation.AddPublicWitnessingShift(newShift);

            SelectedPublicWitnessingLocationPublicWitnessingShifts = SelectedPublicWitnessingLocation.PublicWitnessingShifts.OrderBy(a => a.DayOfWeek).ThenBy(a => a.StartTimeTimeOfDay).ToList();
        }

        /// <summary>
        /// Creates a new shift from each copied one through WitnessingSlot's copy constructor, with
        /// a fresh ID and the edited location's ID. Emptying the clipboard afterwards means each
        /// copy can be pasted once.
        /// </summary>
        private void PasteShifts()
        {
            foreach (var shift in CopiedPublicWitnessingShifts)
            {
                var newShift = new WitnessingSlot(shift);
                newShift.ID = dataViewModel.GeneratePublicWitnessingLocationId();
                newShift.PublicWitnessingLocationID = SelectedPublicWitnessingLocation.ID;
                SelectedPublicWitnessingLocation.AddPublicWitnessingShift(newShift);
            }

            CopiedPublicWitnessingShifts = new List<WitnessingSlot>();
            SelectedPublicWitnessingLocationPublicWitnessingShifts = SelectedPublicWitnessingLocation.PublicWitnessingShifts.OrderBy(a => a.DayOfWeek).ThenBy(a => a.StartTimeTimeOfDay).ToList();
        }

        /// <summary>
        /// Monday is SelectedWeek itself; the other helpers add 1 to 6 days for Tuesday to Sunday.
        /// </summary>
        private void SelectMondayMorning()
        {
            SelectedDate = SelectedWeek;
            SelectedTimeCategory = DayPart.Morning;
        }

        private void SelectMondayAfternoon()
        {
            SelectedDate = SelectedWeek;
            SelectedTimeCategory = DayPart.Afternoon;
        }

        private void SelectTuesdayMorning()
        {
            SelectedDate = SelectedWeek.AddDays(1);
            SelectedTimeCategory = DayPart.Morning;
        }

        private void SelectWednesdayMorning()
        {
            SelectedDate = SelectedWeek.AddDays(2);
            SelectedTimeCategory = DayPart.Morning;
        }

        private void SelectWednesdayAfternoon()
        {
            SelectedDate = SelectedWeek.AddDays(2);
            SelectedTimeCategory = DayPart.Afternoon;
        }

        private void SelectThursdayMorning()
        {
            SelectedDate = SelectedWeek.AddDays(3);
            SelectedTimeCategory = DayPart.Morning;
        }

        private void SelectFridayMorning()
        {
            SelectedDate = SelectedWeek.AddDays(4);
            SelectedTimeCategory = DayPart.Morning;
        }

        private void SelectFridayAfternoon()
        {
            SelectedDate = SelectedWeek.AddDays(4);
            SelectedTimeCategory = DayPart.Afternoon;
        }

        private void SelectSaturdayMorning()
        {
            SelectedDate = SelectedWeek.AddDays(5);
            SelectedTimeCategory = DayPart.Morning;
        }

        private void SelectSaturdayAfternoon()
        {
            SelectedDate = SelectedWeek.AddDays(5);
            SelectedTimeCategory = DayPart.Afternoon;
        }

        private void SelectSundayMorning()
        {
            SelectedDate = SelectedWeek.AddDays(6);
            SelectedTimeCategory = DayPart.Morning;
        }

        private void SelectSundayAfternoon()
        {
            SelectedDate = SelectedWeek.AddDays(6);
            SelectedTimeCategory = DayPart.Afternoon;
        }

        private bool CanOpenLocations()
        {
            return dataViewModel.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && dataViewModel.UserAccess.ScheduleFieldServiceAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Opens the location list dialog bound to this view model; its result is not used.
        /// </summary>
        private void ShowLocations()
        {
            var modal = new TextEntryDialog() { Owner = Application.Current.MainWindow, DataContext = this };
            modal.ShowDialog();
        }

        private bool CanCreateLocation()
        {
            return dataViewModel.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && dataViewModel.UserAccess.ScheduleFieldServiceAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Creates a field service location with a generated ID and a placeholder name built from
        /// resolved text around ProgramUI.Name. It is saved immediately and selected for editing.
        /// </summary>
        private void CreateLocation()
        {
            SelectedLocation = new FieldServiceLocation() { ID = dataViewModel.GenerateUniqueLocationId(), Name = StringResolver.GetString(-280926410) + dataViewModel.ProgramUI.Name + StringResolver.GetString(-280926402) };
            dataViewModel.SaveFieldServiceLocation(SelectedLocation, false);
        }

        private bool CanDeleteLocation()
        {
            return IsEditableLocationSelected && dataViewModel.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && dataViewModel.UserAccess.ScheduleFieldServiceAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Deletes the selected field service location after a permanent-delete confirmation, then
        /// clears the selection.
        /// </summary>
        private void DeleteSelectedLocation()
        {
            var modal = new MessageDialog5(dataViewModel.ProgramUI.WarningPermanentlyDeleteData, dataViewModel.ProgramUI.AreYouAbsolutelySure) { Owner = Application.Current.MainWindow, DataContext = this };
            var result = modal.ShowDialog();
            if (result == true)
            {
                dataViewModel.DeleteFieldServiceLocation(SelectedLocation.ID);
                SelectedLocation = null;
            }
        }
    }
}
