/*
 * Edits a visit schedule laid out as up to six days of five periods each, backed by the shared
 * CongregationDataViewModel. Choosing a language group resets the event, date and activity. Each
 * day-period command sets the time category and date and then picks the matching activity, and
 * most edits end in RaiseScheduleChanged so the grid's texts and highlight flags are read again.
 * Activities, field service meetings and locations are created, saved and deleted through
 * congregationData, with a confirmation dialog before each destructive step. A person-picker
 * dialog uses this same object as its data context, with a filtered, searchable list that
 * RefreshSelectUserList rebuilds.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Holds all selection state for the schedule screen and exposes it through change-notifying
    /// properties. Most setters compare the new value with the old one before assigning, so setting
    /// an unchanged value raises nothing and triggers no refresh. Several getters
    /// (CurrentActivities, the DayN texts, the picker option list) are computed again on every read
    /// rather than cached, so they always reflect the current contents of congregationData.
    /// </summary>
    internal sealed class COVisitScheduleViewModel : ObservableObject
    {
        /// <summary>
        /// The single data source for events, activities, persons, publisher reports, settings and
        /// UI texts. Every lookup, save and delete in this class goes through this reference; the
        /// view model keeps no copies of its own except the picker rows.
        /// </summary>
        private readonly CongregationDataViewModel congregationData;
        /// <summary>
        /// A position in congregationData.LanguageGroupsAnyMeeting, not a group ID. It starts at 0,
        /// so the first group in that list drives the initial event search in the constructor.
        /// </summary>
        private int selectedLanguageGroupIndex;
        /// <summary>
        /// Backing field for the event being scheduled. It stays null when ResetSelection finds no
        /// matching event, which turns off most commands because their CanExecute checks need an
        /// event.
        /// </summary>
        private CongregationEvent selectedCOEvent;
        /// <summary>
        /// The focused day of the event. Comparisons on it use its Date part, and GetDefaultTime
        /// takes only its year, month and day, so any time of day stored here has no effect.
        /// </summary>
        private DateTime selectedDate;
        /// <summary>
        /// Only the hour and minute of this value are pushed into the selected activity; its date
        /// part is never copied anywhere.
        /// </summary>
        private DateTime selectedTime;
        /// <summary>
        /// Together with selectedDate and the event, this picks one grid cell. CurrentActivities,
        /// NewActivity, SelectActivityForPeriod and CreateNoArrangementsActivity all work on that
        /// cell.
        /// </summary>
        private COVisitTimeCategories selectedTimeCategory;
        private COVisitActivity selectedActivity;
        /// <summary>
        /// Partner ID highlighted in the selected activity's partner list. RemoveCOPartner reads
        /// it, removes that ID and sets it back to null.
        /// </summary>
        private int? selectedCOPartnerID;
        /// <summary>
        /// Same role as selectedCOPartnerID, but for the wife-partner list used by
        /// RemoveCOWifePartner.
        /// </summary>
        private int? selectedCOWifePartnerID;
        private AssignToTypes selectedAssignToType;
        private string selectUserViewTitle;
        /// <summary>
        /// Rebuilt from scratch by RefreshSelectUserList, which also wraps this new instance in
        /// selectUserListView; both are only replaced there, and always together.
        /// </summary>
        private List<SelectUserAssignment> selectUserList;
        private ICollectionView selectUserListView;
        /// <summary>
        /// Chooses congregationData.PersonsListHere instead of PersonsListActive as the picker's
        /// base list. ShowSelectUserDialog sets it on each opening; only SelectPublisher for a
        /// Shepherding activity passes true.
        /// </summary>
        private bool useHereList;
        /// <summary>
        /// Starts empty so that FilterSelectUser lets every row through until the user types
        /// something.
        /// </summary>
        private string selectUserSearchText = string.Empty;
        /// <summary>
        /// The row chosen in the picker. Each command that opens the picker reads its PersonID
        /// after the dialog closes and then sets it back to null.
        /// </summary>
        private SelectUserAssignment selectedUser;
        /// <summary>
        /// Switch indices for GetPersonsByPersonFilter and FilterPersonsByAssignment.
        /// ShowSelectUserDialog sets both to 0 on each opening, meaning persons who have not moved,
        /// with no assignment restriction.
        /// </summary>
        private int selectedSelectUserPersonFilterIndex;
        private int selectedSelectUserAssignFilterIndex;
        /// <summary>
        /// The location row edited in the locations dialog. It is separate from any activity's
        /// LocationID; assigning it does not change the selected activity.
        /// </summary>
        private FieldServiceLocation selectedLocation;

        /// <summary>
        /// Calls ResetSelection at once, so a new instance already points at a current visit event
        /// for language group index 0, with a chosen date and no activity selected.
        /// </summary>
        public COVisitScheduleViewModel(CongregationDataViewModel congregationData)
        {
            this.congregationData = congregationData;
            ResetSelection();
        }

        public int SelectedLanguageGroupIndex
        {
            get
            {
                return selectedLanguageGroupIndex;
            }
            set
            {
                // The guard skips the reset when the same index is set again; without it,
                // selecting the same group would throw away the current event, date and activity.
                if (selectedLanguageGroupIndex != value)
                {
                    selectedLanguageGroupIndex = value;
                    // Three dependent notifications are raised before the reset. ResetSelection
                    // reads SelectedLanguageGroup, which is computed from the field just assigned,
                    // so the event search already uses the new group.
                    RaisePropertyChanged(StringResolver.GetString(-280625570));
                    RaisePropertyChanged(StringResolver.GetString(-280626759));
                    RaisePropertyChanged(StringResolver.GetString(-280626787));
                    ResetSelection();
                }
            }
        }

        /// <summary>
        /// ElementAtOrDefault returns null when the index is past the end of the list or negative,
        /// which is why callers use ?. on this value.
        /// </summary>
        public OtherGroup SelectedLanguageGroup
        {
            get
            {
                return congregationData.LanguageGroupsAnyMeeting.ElementAtOrDefault(SelectedLanguageGroupIndex);
            }
        }

        public bool IsLanguageGroupSelected
        {
            get
            {
                // With no group the lifted comparison null > 0 is false, and a group whose ID is
                // zero or negative also counts as not selected.
                return SelectedLanguageGroup?.ID > 0;
            }
        }

        public string DisplayDate
        {
            get
            {
                // With no event the display is empty instead of calling the helper with null
                // dates.
                if (SelectedCOEvent == null)
                {
                    return string.Empty;
                }
                // Falls back to the start date when EndDate is null, so a one-day event gets a
                // range whose two ends are the same day. The format and culture come from the
                // congregation's settings.
                return HelperMethods.GetDateRangeString(SelectedCOEvent.StartDate.Value.Date, (SelectedCOEvent.EndDate ?? SelectedCOEvent.StartDate.Value).Date, congregationData.Settings.DateRangeFormat, congregationData.ProgramLanguageCultureInfo, false, false);
            }
        }

        public CongregationEvent SelectedCOEvent
        {
            get
            {
                return selectedCOEvent;
            }
            set
            {
                // Changing the event raises two notifications but moves neither SelectedDate nor
                // SelectedActivity. ResetSelection and the day-period commands are what bring
                // those back in line with the event.
                if (selectedCOEvent != value)
                {
                    selectedCOEvent = value;
                    RaisePropertyChanged(StringResolver.GetString(-280696333));
                    RaisePropertyChanged(StringResolver.GetString(-280696375));
                }
            }
        }

        public bool IsCOEventSelected
        {
            get
            {
                return SelectedCOEvent != null;
            }
        }

        public DateTime SelectedDate
        {
            get
            {
                return selectedDate;
            }
            set
            {
                // The whole grid is refreshed on a date change, because the highlighted cell and
                // the period lists both depend on the date.
                if (selectedDate != value)
                {
                    selectedDate = value;
                    RaisePropertyChanged(StringResolver.GetString(-280696543));
                    RaiseScheduleChanged();
                }
            }
        }

        public DateTime SelectedTime
        {
            get
            {
                return selectedTime;
            }
            set
            {
                if (selectedTime != value)
                {
                    selectedTime = value;
                    RaisePropertyChanged(StringResolver.GetString(-280696526));
                    // Keeps the selected activity's clock time in step with the time picker.
                    // Example: the activity is at 09:30 and the user sets 10:15; hour and minute
                    // differ, so the activity is rewritten through HelperMethods.ChangeTime with
                    // 10 and 15. When hour and minute already match, as when SelectedActivity
                    // pushes its own time here, the activity is left alone.
                    if (SelectedActivity != null)
                    {
                        if (SelectedActivity.DateAndTime.Hour != value.Hour || SelectedActivity.DateAndTime.Minute != value.Minute)
                        {
                            SelectedActivity.DateAndTime = HelperMethods.ChangeTime(SelectedActivity.DateAndTime, value.Hour, value.Minute, 0, 0);
                        }
                    }
                    // Refreshes the grid even with no activity selected. The time then only sits
                    // in the field until an activity is chosen.
                    RaiseScheduleChanged();
                }
            }
        }

        public COVisitTimeCategories SelectedTimeCategory
        {
            get
            {
                return selectedTimeCategory;
            }
            set
            {
                if (selectedTimeCategory != value)
                {
                    // The category picks the period row within the day. A change re-queries every
                    // cell so that the highlight moves to the new row.
                    selectedTimeCategory = value;
                    RaisePropertyChanged(StringResolver.GetString(-280696561));
                    RaiseScheduleChanged();
                }
            }
        }

        public COVisitActivity SelectedActivity
        {
            get
            {
                return selectedActivity;
            }
            set
            {
                if (selectedActivity != value)
                {
                    selectedActivity = value;
                    // Six notifications cover the fields that depend on the activity. The
                    // SelectedTime sync below then writes the activity's own time, so the
                    // hour-and-minute check in the SelectedTime setter finds them equal and does
                    // not rewrite the activity.
                    RaisePropertyChanged(StringResolver.GetString(-280696480));
                    RaisePropertyChanged(StringResolver.GetString(-280696455));
                    RaisePropertyChanged(StringResolver.GetString(-280696496));
                    RaisePropertyChanged(StringResolver.GetString(-280696656));
                    RaisePropertyChanged(StringResolver.GetString(-280696683));
                    RaisePropertyChanged(StringResolver.GetString(-280696585));
                    // A null selection keeps the previous SelectedTime instead of clearing it, so
                    // the time picker still shows the last activity's time.
                    if (value != null)
                    {
                        SelectedTime = value.DateAndTime;
                    }
                    RaiseScheduleChanged();
                }
            }
        }

        public List<COVisitActivity> CurrentActivities
        {
            get
            {
                // Computed again on each read: filters the whole activity list down to the current
                // event, date and time category, then sorts by time. The "& iD.HasValue" test
                // makes this nullable equality, so with no event selected nothing matches, not
                // even activities whose EventID is 0.
                return congregationData.COVisitActivitiesList.Where((COVisitActivity a) =>
                {
                    int eventID = a.EventID;
                    int? iD = SelectedCOEvent?.ID;
                    if (eventID == iD.GetValueOrDefault() & iD.HasValue)
                    {
                        if (a.DateAndTime.Date == SelectedDate.Date)
                        {
                            return a.TimeCategory == SelectedTimeCategory;
                        }
                    }
                    return false;
                }).OrderBy(new Func<COVisitActivity, DateTime>(a => a.DateAndTime)).ToList();
            }
        }

        public bool IsActivitySelected
        {
            get
            {
                return SelectedActivity != null;
            }
        }

        public bool CanCheckNoArrangements
        {
            get
            {
                // True only when an event exists and SelectedDate falls within its start and end
                // days. A null StartDate or EndDate makes the lifted comparison false, so an event
                // without an end date never enables this.
                if (SelectedCOEvent != null && SelectedDate.Date >= SelectedCOEvent.StartDate?.Date && SelectedDate.Date <= SelectedCOEvent.EndDate?.Date)
                {
                    return true;
                }
                return false;
            }
        }

        public int SelectedActivityTypeIndex
        {
            get
            {
                if (SelectedActivity != null)
                {
                    // Exposes the activity type as its integer value for a selector bound by
                    // index. With no activity it reports 0.
                    return (int)SelectedActivity.Type;
                }
                return 0;
            }
            set
            {
                // Writes are ignored when no activity is selected or when the value is unchanged,
                // so the selector cannot create an activity by itself.
                if (SelectedActivity != null && (int)SelectedActivity.Type != value)
                {
                    SelectedActivity.Type = (COVisitActivityTypes)value;
                    // A type change affects two dependent displays and the grid text, hence two
                    // notifications followed by a full schedule refresh.
                    RaisePropertyChanged(StringResolver.GetString(-280696496));
                    RaisePropertyChanged(StringResolver.GetString(-280696656));
                    RaiseScheduleChanged();
                }
            }
        }

        public int SelectedActivityMeetingType
        {
            get
            {
                if (SelectedActivity != null)
                {
                    // Same index-style mapping as SelectedActivityTypeIndex, but for the meeting
                    // type. It matters to GetPeriodText only when the type is Meeting.
                    return (int)SelectedActivity.MeetingType;
                }
                return 0;
            }
            set
            {
                if (SelectedActivity != null && (int)SelectedActivity.MeetingType != value)
                {
                    SelectedActivity.MeetingType = (COVisitMeetingTypes)value;
                    RaisePropertyChanged(StringResolver.GetString(-280696683));
                    RaiseScheduleChanged();
                }
            }
        }

        public bool SelectedPeriodNoArrangements
        {
            get
            {
                // Reads as checked only when the selected activity itself has the NoArrangements
                // type. Another activity in the same cell does not affect it.
                if (SelectedActivity != null && SelectedActivity.Type == COVisitActivityTypes.NoArrangements)
                {
                    return true;
                }
                return false;
            }
            set
            {
                // Every write, true or false, asks for confirmation first; declining leaves the
                // data unchanged and raises nothing. Confirming true replaces the period's
                // activities with a single NoArrangements entry. Confirming false deletes the
                // selected activity, whatever its type, and clears the selection.
                if (new NoticeDialog(congregationData.ProgramUI.AreYouSure, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
                {
                    if (value)
                    {
                        CreateNoArrangementsActivity();
                    }
                    else if (SelectedActivity != null)
                    {
                        congregationData.DeleteVisitActivity(SelectedActivity.ID);
                        SelectedActivity = null;
                    }
                    RaiseScheduleChanged();
                }
            }
        }

        public COVisitActivityTypes SelectedActivityType
        {
            get
            {
                // Derived from SelectedActivityTypeIndex, so with no activity selected it is the
                // enum member whose value is 0.
                return (COVisitActivityTypes)SelectedActivityTypeIndex;
            }
        }

        public string Day1
        {
            get
            {
                // Header for the event's first day, formatted with a resolved pattern and the
                // program's culture. It is empty when there is no event or no start date.
                return SelectedCOEvent?.StartDate?.AddDays(0.0).ToString(StringResolver.GetString(-280696624), congregationData.ProgramLanguageCultureInfo) ?? string.Empty;
            }
        }

        public string Day2
        {
            get
            {
                // Start date plus one day. Example: a start on the 10th gives the 11th. Only
                // StartDate is read, so the header appears even when the event ends sooner.
                return SelectedCOEvent?.StartDate?.AddDays(1.0).ToString(StringResolver.GetString(-280696624), congregationData.ProgramLanguageCultureInfo) ?? string.Empty;
            }
        }

        public string Day3
        {
            get
            {
                // Start date plus two days. The ?. chain returns empty instead of throwing when
                // StartDate is null.
                return SelectedCOEvent?.StartDate?.AddDays(2.0).ToString(StringResolver.GetString(-280696624), congregationData.ProgramLanguageCultureInfo) ?? string.Empty;
            }
        }

        public string Day4
        {
            get
            {
                // Start date plus three days. For a two-day event this header still shows a date,
                // while its period cells stay empty because GetPeriodText checks EndDate.
                return SelectedCOEvent?.StartDate?.AddDays(3.0).ToString(StringResolver.GetString(-280696624), congregationData.ProgramLanguageCultureInfo) ?? string.Empty;
            }
        }

        public string Day5
        {
            get
            {
                // Start date plus four days, in the same format and culture as the other headers.
                return SelectedCOEvent?.StartDate?.AddDays(4.0).ToString(StringResolver.GetString(-280696624), congregationData.ProgramLanguageCultureInfo) ?? string.Empty;
            }
        }

        public string Day6
        {
            get
            {
                // Start date plus five days, the last column. Days past the sixth have no header
                // or cells in this view model.
                return SelectedCOEvent?.StartDate?.AddDays(5.0).ToString(StringResolver.GetString(-280696624), congregationData.ProgramLanguageCultureInfo) ?? string.Empty;
            }
        }

        public int? SelectedCOPartnerID
        {
            get
            {
                return selectedCOPartnerID;
            }
            set
            {
                int? num = selectedCOPartnerID;
                int? num2 = value;
                // Nullable comparison where two nulls count as equal and null versus 0 counts as
                // different. Example: old null, new 0 gives GetValueOrDefault 0 == 0 but HasValue
                // false != true, so the value is stored and a notification is raised.
                if (!(num.GetValueOrDefault() == num2.GetValueOrDefault() & num.HasValue == num2.HasValue))
                {
                    selectedCOPartnerID = value;
                    RaisePropertyChanged(StringResolver.GetString(-280696796));
                }
            }
        }

        public int? SelectedCOWifePartnerID
        {
            get
            {
                return selectedCOWifePartnerID;
            }
            set
            {
                int? num = selectedCOWifePartnerID;
                int? num2 = value;
                // Same nullable comparison as the partner setter. Setting null after a removal
                // raises one notification, and RemoveCOWifePartner's CanExecute then turns false.
                if (!(num.GetValueOrDefault() == num2.GetValueOrDefault() & num.HasValue == num2.HasValue))
                {
                    selectedCOWifePartnerID = value;
                    RaisePropertyChanged(StringResolver.GetString(-280696770));
                }
            }
        }

        public List<AssignToTypeItem> SelectUserAssignToTypes
        {
            get
            {
                // Builds a new one-item list on every read, so the picker offers only the Person
                // choice and no free-text entry.
                List<AssignToTypeItem> list = new List<AssignToTypeItem>();
                list.Add(new AssignToTypeItem
                {
                    Type = AssignToTypes.Person,
                    Text = congregationData.ProgramUI.Person
                });
                return list;
            }
        }

        public AssignToTypes SelectedAssignToType
        {
            get
            {
                return selectedAssignToType;
            }
            set
            {
                // Plain storage with no notification; nothing else in this class reads it.
                selectedAssignToType = value;
            }
        }

        public bool IsPersonSelected
        {
            get
            {
                // Fixed answers for the shared picker dialog: person mode is always on, free text
                // always off, and the person filters are always visible.
                return true;
            }
        }

        public bool IsFreeTextSelected
        {
            get
            {
                return false;
            }
        }

        public bool ShowSelectUserPersonFilters
        {
            get
            {
                return true;
            }
        }

        public string SelectUserViewTitle
        {
            get
            {
                return selectUserViewTitle;
            }
            // The title, list and view setters are private and raise nothing themselves. The
            // dialog gets the title because it is set before the dialog opens, and
            // RefreshSelectUserList raises one notification after rebuilding the list.
            private set
            {
                selectUserViewTitle = value;
            }
        }

        public List<SelectUserAssignment> SelectUserList
        {
            get
            {
                return selectUserList;
            }
            private set
            {
                selectUserList = value;
            }
        }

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

        public SelectUserAssignment SelectedUser
        {
            get
            {
                return selectedUser;
            }
            set
            {
                // Reference comparison on rows. RefreshSelectUserList creates new row objects, so
                // it re-finds the selection by PersonID instead of relying on this check.
                if (selectedUser != value)
                {
                    selectedUser = value;
                    RaisePropertyChanged(StringResolver.GetString(-280696804));
                }
            }
        }

        public string SelectUserSearchText
        {
            get
            {
                return selectUserSearchText;
            }
            set
            {
                if (!(selectUserSearchText == value))
                {
                    selectUserSearchText = value;
                    RaisePropertyChanged(StringResolver.GetString(-280696727));
                    // Refresh re-runs FilterSelectUser over the existing rows without rebuilding
                    // them. The null check covers the time before the first RefreshSelectUserList
                    // has created a view.
                    SelectUserListView?.Refresh();
                }
            }
        }

        public int SelectedSelectUserPersonFilterIndex
        {
            get
            {
                return selectedSelectUserPersonFilterIndex;
            }
            set
            {
                if (selectedSelectUserPersonFilterIndex != value)
                {
                    selectedSelectUserPersonFilterIndex = value;
                    RaisePropertyChanged(StringResolver.GetString(-280696766));
                    // A filter change rebuilds both the list and the view from congregationData
                    // instead of just refreshing, because these filters choose the source rows,
                    // while the search text only hides rows.
                    RefreshSelectUserList();
                }
            }
        }

        public int SelectedSelectUserAssignFilterIndex
        {
            get
            {
                return selectedSelectUserAssignFilterIndex;
            }
            set
            {
                if (selectedSelectUserAssignFilterIndex != value)
                {
                    selectedSelectUserAssignFilterIndex = value;
                    RaisePropertyChanged(StringResolver.GetString(-280695884));
                    // Same rebuild as the person filter. The two filters are applied one after the
                    // other, so their effects combine.
                    RefreshSelectUserList();
                }
            }
        }

        public ICommand ClearSelectedUser
        {
            get
            {
                // A new RelayCommand is built on every read. It can run only while a row is
                // selected, and it only clears the selection.
                return new RelayCommand(delegate ()
                {
                    SelectedUser = null;
                }, delegate ()
                {
                    return SelectedUser != null;
                });
            }
        }

        /// <summary>
        /// Prepares and shows the modal picker: it picks the base list, resets both filters and the
        /// search text, sets the title, rebuilds the list, preselects the current assignee, then
        /// opens the dialog with this object as its data context. It returns true only when the
        /// dialog reports a positive result; the caller then reads SelectedUser.
        /// </summary>
        private bool ShowSelectUserDialog(string title, int personId, bool useHerePersons)
        {
            useHereList = useHerePersons;
            // The filter indices are written to the fields, not through the properties, so opening
            // the dialog rebuilds the list once instead of once per filter setter.
            selectedSelectUserPersonFilterIndex = 0;
            selectedSelectUserAssignFilterIndex = 0;
            // Goes through the property so that any view left over from an earlier opening is
            // refreshed with the empty search text before it is replaced.
            SelectUserSearchText = string.Empty;
            SelectUserViewTitle = title;
            // Clearing the selection first means RefreshSelectUserList has no earlier pick to
            // restore.
            SelectedUser = null;
            RefreshSelectUserList();
            // Preselects the current assignee by either ID. The LegacyPersonID > 0 guard stops a
            // legacy ID of 0 from matching a personId of 0, which the partner commands pass.
            SelectedUser = SelectUserList.FirstOrDefault(a => a.PersonID == personId || (a.LegacyPersonID > 0 && a.LegacyPersonID == personId));
            SortableGridDialog dialog = new SortableGridDialog { Owner = Application.Current.MainWindow, DataContext = this };
            dialog.SetColumnVisible(false);
            // A dialog closed without a result gives null, which GetValueOrDefault turns into
            // false.
            return dialog.ShowDialog().GetValueOrDefault();
        }

        private void RefreshSelectUserList()
        {
            // Captured before the list is replaced, because the rows about to be created are new
            // objects.
            SelectUserAssignment previousSelection = SelectedUser;
            // Pipeline: base list, then person filter, then assignment filter, then sort by last
            // name and first name, then projection into picker rows that carry both IDs and both
            // name parts.
            SelectUserList = (
                from person in FilterPersonsByAssignment(GetPersonsByPersonFilter()).OrderBy(new Func<Person, string>(p => p.LastName)).ThenBy(new Func<Person, string>(p => p.FirstName))
                select new SelectUserAssignment
                {
                    PersonID = person.ID,
                    LegacyPersonID = person.LegacyPersonID,
                    FirstName = person.FirstName,
                    LastName = person.LastName
                }
            ).ToList();
            RaisePropertyChanged(StringResolver.GetString(-280695906));
            // A new default view is taken for the new list instance and given the search
            // predicate. Without this the dialog would keep filtering the old list.
            SelectUserListView = CollectionViewSource.GetDefaultView(SelectUserList);
            SelectUserListView.Filter = new Predicate<object>(FilterSelectUser);
            // Restores the selection by PersonID. When nothing was selected,
            // previousSelection?.PersonID is null and comparing an int with null is false, so the
            // selection stays empty.
            SelectedUser = SelectUserList.FirstOrDefault((SelectUserAssignment a) => a.PersonID == previousSelection?.PersonID);
        }

        private bool FilterSelectUser(object item)
        {
            // Rows that are not SelectUserAssignment are hidden.
            SelectUserAssignment selectUserAssignment = item as SelectUserAssignment;
            if (selectUserAssignment == null)
            {
                return false;
            }
            // Empty or whitespace-only search text shows every row.
            if (string.IsNullOrWhiteSpace(SelectUserSearchText))
            {
                return true;
            }
            // Looks for the search text anywhere in "first, separator, last" or "last, separator,
            // first", ignoring case under the current culture. Example: for first name Anna and
            // last name Berg, the text "berg" matches both forms and "ann" matches both as well.
            return (selectUserAssignment.FirstName + StringResolver.GetString(-280913476) + selectUserAssignment.LastName).IndexOf(SelectUserSearchText, StringComparison.CurrentCultureIgnoreCase) >= 0 || (selectUserAssignment.LastName + StringResolver.GetString(-280913476) + selectUserAssignment.FirstName).IndexOf(SelectUserSearchText, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        private List<Person> GetPersonsByPersonFilter()
        {
            // Base list: persons listed here or active persons, depending on the flag set when the
            // dialog opened.
            List<Person> list = (useHereList ? congregationData.PersonsListHere : congregationData.PersonsListActive);
            switch (SelectedSelectUserPersonFilterIndex)
            {
                case 0:
                    // Index 0 drops moved persons and puts non-removed before removed, then active
                    // before inactive, because false sorts before true. RefreshSelectUserList
                    // later sorts by name; LINQ ordering is stable, so this order only settles
                    // persons with identical names.
                    return list.Where((Person a) => !a.Moved).OrderBy(new Func<Person, bool>(a => a.Removed)).ThenBy(new Func<Person, bool>(a => a.Inactive)).ToList();
                case 1:
                    // Index 1 returns the base list instance itself, unfiltered; the later steps
                    // only read it.
                    return list;
                case 2:
                    // Indices 2 to 14 combine Privilege, Active, Regular and Gender. For example,
                    // index 4 keeps active persons whose privilege is not No and who are not
                    // Regular, and index 12 keeps active males who are neither E nor MS.
                    return list.Where((Person a) => !(a.Privilege == Privilege.No)).ToList();
                case 3:
                    return list.Where((Person a) => a.Active && !(a.Privilege == Privilege.No)).ToList();
                case 4:
                    return list.Where((Person a) => a.Active && a.Privilege != Privilege.No && !a.Regular).ToList();
                case 5:
                    return list.Where((Person a) => !a.Active && !(a.Privilege == Privilege.No)).ToList();
                case 6:
                    return list.Where((Person a) => a.Privilege == Privilege.UBP).ToList();
                case 7:
                    return list.Where((Person a) => a.Privilege == Privilege.No).ToList();
                case 8:
                    return list.Where((Person a) => a.Privilege != Privilege.No && !(a.Privilege == Privilege.UBP)).ToList();
                case 9:
                    return list.Where((Person a) => a.Privilege == Privilege.E).ToList();
                case 10:
                    return list.Where((Person a) => a.Privilege == Privilege.MS).ToList();
                case 11:
                    return list.Where((Person a) => a.Privilege == Privilege.E || a.Privilege == Privilege.MS).ToList();
                case 12:
                    return list.Where((Person a) => a.Active && a.Gender == Gender.Male && a.Privilege != Privilege.E && !(a.Privilege == Privilege.MS)).ToList();
                case 13:
                    return list.Where((Person a) => a.Gender == Gender.Male && a.Privilege != Privilege.No && !(a.Privilege == Privilege.UBP)).ToList();
                case 14:
                    return list.Where((Person a) => a.Gender == Gender.Female && a.Privilege != Privilege.No && !(a.Privilege == Privilege.UBP)).ToList();
                case 15:
                    // Indices 15 and 17 also count anyone with an AP publisher report dated in the
                    // current month, in addition to their stored pioneer status.
                    return list.Where(IsPioneerOrAuxiliaryPioneer).ToList();
                case 16:
                    return list.Where((Person a) => a.PioneerStatus == PioneerStatusTypes.RegularPioneer).ToList();
                case 17:
                    return list.Where(IsAuxiliaryPioneer).ToList();
                case 18:
                    return list.Where((Person a) => a.PioneerStatus == PioneerStatusTypes.SpecialPioneer).ToList();
                case 19:
                    return list.Where((Person a) => a.PioneerStatus == PioneerStatusTypes.FieldMissionary).ToList();
                case 20:
                    // Indices 20 and 21 select by group responsibility. Indices 22 to 38 each keep
                    // persons with one boolean flag set.
                    return list.Where((Person a) => a.GroupResponsibility == GroupResponsibilities.Overseer).ToList();
                case 21:
                    return list.Where((Person a) => a.GroupResponsibility == GroupResponsibilities.Assistant).ToList();
                case 22:
                    return list.Where((Person a) => a.FamilyHead).ToList();
                case 23:
                    return list.Where((Person a) => a.ElderlyInfirm).ToList();
                case 24:
                    return list.Where((Person a) => a.Child).ToList();
                case 25:
                    return list.Where((Person a) => a.Blind).ToList();
                case 26:
                    return list.Where((Person a) => a.Deaf).ToList();
                case 27:
                    return list.Where((Person a) => a.Incarcerated).ToList();
                case 28:
                    return list.Where((Person a) => a.CustomInformation1).ToList();
                case 29:
                    return list.Where((Person a) => a.Anointed).ToList();
                case 30:
                    return list.Where((Person a) => a.KingdomHallKey).ToList();
                case 31:
                    return list.Where((Person a) => a.CustomSpiritual1).ToList();
                case 32:
                    return list.Where((Person a) => a.CustomSpiritual2).ToList();
                case 33:
                    return list.Where((Person a) => a.CustomSpiritual3).ToList();
                case 34:
                    return list.Where((Person a) => a.CustomSpiritual4).ToList();
                case 35:
                    return list.Where((Person a) => a.CustomSpiritual5).ToList();
                case 36:
                    return list.Where((Person a) => a.CustomSpiritual6).ToList();
                case 37:
                    return list.Where((Person a) => a.CustomSpiritual7).ToList();
                case 38:
                    return list.Where((Person a) => a.DoesNotReportHere).ToList();
                case 39:
                    // Index 39 keeps removed persons who have not moved; index 40 keeps moved
                    // persons whether removed or not.
                    return list.Where((Person a) => !a.Moved && a.Removed).ToList();
                case 40:
                    return list.Where((Person a) => a.Moved).ToList();
                default:
                    // Any index outside 0 to 40 gives an empty list, so an unknown filter shows an
                    // empty picker instead of failing.
                    return new List<Person>();
            }
        }

        private bool IsPioneerOrAuxiliaryPioneer(Person person)
        {
            // True for any pioneer status other than None, or for an AP report this month.
            return person.PioneerStatus != PioneerStatusTypes.None || HasAuxiliaryPioneerReportThisMonth(person);
        }

        private bool IsAuxiliaryPioneer(Person person)
        {
            // Narrower than IsPioneerOrAuxiliaryPioneer: only the AuxiliaryPioneer status, or an
            // AP report this month.
            return person.PioneerStatus == PioneerStatusTypes.AuxiliaryPioneer || HasAuxiliaryPioneerReportThisMonth(person);
        }

        private bool HasAuxiliaryPioneerReportThisMonth(Person person)
        {
            // Scans every publisher report on each call, that is once per person under the filter.
            // It matches the person by ID, the report's month and year against the current clock,
            // and the AP flag. Example: in March, a report dated March of the previous year fails
            // the year test.
            return congregationData.PublisherReportsList.ToList().Any((PublisherReport report) => person.MatchesPersonIDOrID(report.PersonID) && report.Date.Month == DateTime.Now.Month && report.Date.Year == DateTime.Now.Year && report.AP);
        }

        private List<Person> FilterPersonsByAssignment(List<Person> persons)
        {
            // Second filtering stage, applied after the person filter. Index 0 passes the list
            // through, indices 1 to 43 each keep persons with one UseFor or CLMStudent flag set,
            // and any other index returns an empty list.
            switch (SelectedSelectUserAssignFilterIndex)
            {
                case 0:
                    return persons;
                case 1:
                    return persons.Where((Person p) => p.UseForChairman).ToList();
                case 2:
                    return persons.Where((Person p) => p.UseForAuxiliaryCounselor).ToList();
                case 3:
                    return persons.Where((Person p) => p.UseForPrayers).ToList();
                case 4:
                    return persons.Where((Person p) => p.UseForTreasuresTalk).ToList();
                case 5:
                    return persons.Where((Person p) => p.UseForTreasuresGems).ToList();
                case 6:
                    return persons.Where((Person p) => p.UseForTreasuresBR).ToList();
                case 7:
                    return persons.Where((Person p) => p.CLMStudent).ToList();
                case 8:
                    return persons.Where((Person p) => p.UseForApplyIC).ToList();
                case 9:
                    return persons.Where((Person p) => p.UseForApplyRV).ToList();
                case 10:
                    return persons.Where((Person p) => p.UseForApplyBS).ToList();
                case 11:
                    return persons.Where((Person p) => p.UseForApplyExplaining).ToList();
                case 12:
                    return persons.Where((Person p) => p.UseForApplyStudentTalk).ToList();
                case 13:
                    return persons.Where((Person p) => p.UseForApplyAssistant).ToList();
                case 14:
                    return persons.Where((Person p) => p.UseForLivingParts).ToList();
                case 15:
                    return persons.Where((Person p) => p.UseForCBS).ToList();
                case 16:
                    return persons.Where((Person p) => p.UseForCBSReader).ToList();
                case 17:
                    return persons.Where((Person p) => p.UseForPublicTalksLocal).ToList();
                case 18:
                    return persons.Where((Person p) => p.UseForPublicTalksAway).ToList();
                case 19:
                    return persons.Where((Person p) => p.UseForWeekendChairman).ToList();
                case 20:
                    return persons.Where((Person p) => p.UseForWatchtowerReader).ToList();
                case 21:
                    return persons.Where((Person p) => p.UseForCustomWeekendAssignment1).ToList();
                case 22:
                    return persons.Where((Person p) => p.UseForCustomWeekendAssignment2).ToList();
                case 23:
                    return persons.Where((Person p) => p.UseForHospitality).ToList();
                case 24:
                    return persons.Where((Person p) => p.UseForPublicWitnessing).ToList();
                case 25:
                    return persons.Where((Person p) => p.UseForConductFSGroups).ToList();
                case 26:
                    return persons.Where((Person p) => p.UseForCustomFS).ToList();
                case 27:
                    return persons.Where((Person p) => p.UseForFSPrayers).ToList();
                case 28:
                    return persons.Where((Person p) => p.UseForDuty1).ToList();
                case 29:
                    return persons.Where((Person p) => p.UseForDuty2).ToList();
                case 30:
                    return persons.Where((Person p) => p.UseForDuty3).ToList();
                case 31:
                    return persons.Where((Person p) => p.UseForDuty4).ToList();
                case 32:
                    return persons.Where((Person p) => p.UseForDuty5).ToList();
                case 33:
                    return persons.Where((Person p) => p.UseForDuty6).ToList();
                case 34:
                    return persons.Where((Person p) => p.UseForDuty7).ToList();
                case 35:
                    return persons.Where((Person p) => p.UseForDuty8).ToList();
                case 36:
                    return persons.Where((Person p) => p.UseForDuty9).ToList();
                case 37:
                    return persons.Where((Person p) => p.UseForMaintenance).ToList();
                case 38:
                    return persons.Where((Person p) => p.UseForCleaningType1).ToList();
                case 39:
                    return persons.Where((Person p) => p.UseForCleaningType2).ToList();
                case 40:
                    return persons.Where((Person p) => p.UseForCleaningType3).ToList();
                case 41:
                    return persons.Where((Person p) => p.UseForCleaningType4).ToList();
                case 42:
                    return persons.Where((Person p) => p.UseForGardenCareType1).ToList();
                case 43:
                    return persons.Where((Person p) => p.UseForGardenCareType2).ToList();
                default:
                    return new List<Person>();
            }
        }

        public ICommand SelectHost
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    // Preselects the current host. Confirming with no row selected stores 0 and so
                    // clears the host; cancelling changes nothing.
                    if (ShowSelectUserDialog(congregationData.ProgramUI.Host, SelectedCOEvent.COHostID, false))
                    {
                        SelectedCOEvent.COHostID = SelectedUser?.PersonID ?? 0;
                    }
                    // Cleared whether or not the dialog was confirmed, so the next picker opening
                    // starts clean. No grid refresh follows, because GetPeriodText does not show
                    // the host.
                    SelectedUser = null;
                }, delegate ()
                {
                    // Needs only an event; the host belongs to the event, not to an activity.
                    return IsCOEventSelected;
                });
            }
        }

        public ICommand SelectPublisher
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    // The base list switches to persons listed here only when the activity type is
                    // Shepherding. Confirming with nothing selected sets PublisherID to 0.
                    if (ShowSelectUserDialog(congregationData.ProgramUI.Publisher, SelectedActivity.PublisherID, SelectedActivity.Type == COVisitActivityTypes.Shepherding))
                    {
                        SelectedActivity.PublisherID = SelectedUser?.PersonID ?? 0;
                    }
                    SelectedUser = null;
                    // Refreshes the grid because GetPeriodText shows the publisher's name when no
                    // location or Shepherding partner takes priority.
                    RaiseScheduleChanged();
                }, delegate ()
                {
                    return IsActivitySelected;
                });
            }
        }

        /// <summary>
        /// Static lookup that needs no instance: returns the earliest Meeting activity of the given
        /// meeting type for this event whose day falls in the event's span (a single day when
        /// EndDate is null). It returns null when the event or its start date is missing, or when
        /// nothing matches.
        /// </summary>
        public static COVisitActivity FindMeetingActivity(CongregationDataViewModel congregationData, CongregationEvent congregationEvent, COVisitMeetingTypes meetingType)
        {
            if (congregationEvent == null || !congregationEvent.StartDate.HasValue)
            {
                return null;
            }
            return (
                from activity in congregationData.COVisitActivitiesList
                where activity.EventID == congregationEvent.ID && activity.Type == COVisitActivityTypes.Meeting && activity.MeetingType == meetingType && activity.DateAndTime.Date >= congregationEvent.StartDate.Value.Date && activity.DateAndTime.Date <= (congregationEvent.EndDate ?? congregationEvent.StartDate.Value).Date
                orderby activity.DateAndTime
                select activity
            ).FirstOrDefault();
        }

        public void ResetSelection()
        {
            // Chooses the first CircuitOverseer event, in list order, for the selected language
            // group whose start day is no earlier than seven days before today. Example: today is
            // the 10th, so an event starting the 4th qualifies (the 4th is on or after the 3rd)
            // and one starting the 2nd does not.
            SelectedCOEvent = congregationData.CongregationEventsList.FirstOrDefault((CongregationEvent a) => a.StartDate.HasValue && a.StartDate.Value.Date >= DateTime.Now.AddDays(-7.0).Date && a.Type == EventTypes.CircuitOverseer && a.LanguageGroupID == SelectedLanguageGroup?.ID);
            if (SelectedCOEvent != null)
            {
                // Uses today when today is inside the event, otherwise the start day. A null
                // EndDate makes the upper comparison false, so the start day is chosen. With no
                // event found, SelectedDate keeps its old value.
                DateTime selectedDate = ((DateTime.Today >= SelectedCOEvent.StartDate.Value.Date && DateTime.Today <= SelectedCOEvent.EndDate?.Date) ? DateTime.Today : SelectedCOEvent.StartDate.Value.Date);
                SelectedDate = selectedDate;
            }
            // The grid refresh runs before the activity is cleared. Clearing a non-null activity
            // triggers a second refresh through the SelectedActivity setter.
            RaiseScheduleChanged();
            SelectedActivity = null;
        }

        private void SelectActivityForPeriod()
        {
            // Selects the first activity in list order for the current event, date and category,
            // or null when the cell is empty. Unlike CurrentActivities it does not sort by time,
            // so with several activities the choice follows storage order.
            SelectedActivity = congregationData.COVisitActivitiesList.FirstOrDefault((COVisitActivity a) =>
            {
                int eventID = a.EventID;
                int? iD = SelectedCOEvent?.ID;
                if (eventID == iD.GetValueOrDefault() & iD.HasValue)
                {
                    if (a.DateAndTime.Date == SelectedDate.Date)
                    {
                        return a.TimeCategory == SelectedTimeCategory;
                    }
                }
                return false;
            });
        }

        private void CreateNoArrangementsActivity()
        {
            if (SelectedCOEvent != null)
            {
                // The new entry gets a fresh ID and is placed at the period's default clock time.
                // It is selected before the old entries are removed, so the selection never points
                // at a deleted activity.
                SelectedActivity = new COVisitActivity
                {
                    ID = congregationData.GenerateUniqueVisitActivityId(),
                    EventID = SelectedCOEvent.ID,
                    TimeCategory = SelectedTimeCategory,
                    Type = COVisitActivityTypes.NoArrangements,
                    DateAndTime = GetDefaultTime(SelectedDate, SelectedTimeCategory)
                };
                SelectedActivity.SetExpiryDate();
                // The cell's existing entries are collected with ToList before deleting, so the
                // deletions do not change the sequence being looped over. The new entry is saved
                // only afterward, so it is never among those deleted.
                foreach (COVisitActivity existingActivity in congregationData.COVisitActivitiesList.Where((COVisitActivity a) =>
                {
                    if (a.EventID == SelectedCOEvent.ID)
                    {
                        if (a.DateAndTime.Date == SelectedDate.Date)
                        {
                            return a.TimeCategory == SelectedTimeCategory;
                        }
                    }
                    return false;
                }).ToList())
                {
                    congregationData.DeleteVisitActivity(existingActivity.ID);
                }
                // Saved last, after the cell has been emptied, leaving the NoArrangements entry as
                // the cell's only activity.
                congregationData.SaveVisitActivity(SelectedActivity, false);
            }
        }

        private void RaiseScheduleChanged()
        {
            // Three summary notifications, then every cell text and every highlight flag. This is
            // the single refresh path used after any change to the schedule's content or
            // selection.
            RaisePropertyChanged(StringResolver.GetString(-280695819));
            RaisePropertyChanged(StringResolver.GetString(-280696931));
            RaisePropertyChanged(StringResolver.GetString(-280695864));
            RaiseDayPeriodTextsChanged();
            RaiseDayPeriodSelectionsChanged();
        }

        private string GetPeriodText(DateTime date, COVisitTimeCategories timeCategory)
        {
            // Cells outside the event's span are blank. StartDate and EndDate are nullable, so a
            // null bound makes its comparison false and that side is not checked.
            if (SelectedCOEvent == null || date.Date < SelectedCOEvent.StartDate || date.Date > SelectedCOEvent.EndDate)
            {
                return string.Empty;
            }
            string text = string.Empty;
            // Activities for this event, day and period, in time order, so the cell lists them
            // chronologically.
            List<COVisitActivity> activities = congregationData.COVisitActivitiesList.Where(delegate (COVisitActivity a)
                {
                    int eventID = a.EventID;
                    int? iD = SelectedCOEvent?.ID;
                    if (eventID == iD.GetValueOrDefault() & iD.HasValue)
                    {
                        if (a.DateAndTime.Date == date.Date)
                        {
                            return a.TimeCategory == timeCategory;
                        }
                    }
                    return false;
                }).OrderBy(new Func<COVisitActivity, DateTime>(a => a.DateAndTime)).ToList();
            foreach (COVisitActivity activity in activities)
            {
                if (activity.Type == COVisitActivityTypes.NoArrangements)
                {
                    // A NoArrangements entry shows only its label, without time or details.
                    text = text + congregationData.ProgramUI.NoArrangements + Environment.NewLine;
                }
                else
                {
                    // Clock time in the configured format, followed by the resolved separator.
                    string text2 = activity.DateAndTime.ToString(congregationData.Settings.TimeFormat) + StringResolver.GetString(-280913476);
                    // ElementAtOrDefault gives null for a type value past the end of the names
                    // list, which adds nothing to the text.
                    string text3 = congregationData.ProgramUI.COVisitActivitiesList.ElementAtOrDefault((int)activity.Type);
                    if (activity.Type == COVisitActivityTypes.Meeting)
                    {
                        // Meetings show their meeting-type name on its own line under the time,
                        // instead of the activity-type name.
                        text = text + text2 + Environment.NewLine + congregationData.ProgramUI.COVisitMeetingTypes.ElementAtOrDefault((int)activity.MeetingType) + Environment.NewLine;
                    }
                    else
                    {
                        text = text + text2 + StringResolver.GetString(-280913476) + text3 + Environment.NewLine;
                    }
                    // Adds at most one detail line, chosen in this order: location, then the first
                    // partner for a Shepherding activity, then the publisher.
                    if (activity.LocationID != 0)
                    {
                        text = text + congregationData.GetLocationDisplayText(activity.LocationID, false) + Environment.NewLine;
                    }
                    else if (activity.Type == COVisitActivityTypes.Shepherding && activity.COPartnersIDs.Count > 0)
                    {
                        text = text + congregationData.GetPersonLabel(activity.COPartnersIDs.FirstOrDefault<int>(), NameFormat.FullName, false) + Environment.NewLine;
                    }
                    else if (activity.PublisherID != 0)
                    {
                        text = text + congregationData.GetPersonLabel(activity.PublisherID, NameFormat.FullName, false) + Environment.NewLine;
                    }
                }
                // Puts a blank line between activities but not after the last. Example with two
                // entries: first text, line break, blank line, second text, line break.
                if (activity != activities.Last())
                {
                    text += Environment.NewLine;
                }
            }
            return text;
        }

        private DateTime GetDefaultTime(DateTime date, COVisitTimeCategories timeCategory)
        {
            // Fixed start times per period, on the given day: 12:30 for Lunch, 13:30 for
            // Afternoon, 17:30 for EveningMeal, 19:30 for Evening, and 09:30 for any other
            // category. Example: the 12th with Lunch gives 12:30 on the 12th; the time of day in
            // the date argument is dropped.
            DateTime result = new DateTime(date.Year, date.Month, date.Day, 9, 30, 0);
            if (timeCategory == COVisitTimeCategories.Lunch)
            {
                result = new DateTime(date.Year, date.Month, date.Day, 12, 30, 0);
            }
            else if (timeCategory == COVisitTimeCategories.Afternoon)
            {
                result = new DateTime(date.Year, date.Month, date.Day, 13, 30, 0);
            }
            else if (timeCategory == COVisitTimeCategories.EveningMeal)
            {
                result = new DateTime(date.Year, date.Month, date.Day, 17, 30, 0);
            }
            else if (timeCategory == COVisitTimeCategories.Evening)
            {
                result = new DateTime(date.Year, date.Month, date.Day, 19, 30, 0);
            }
            return result;
        }

        private void RaiseDayPeriodTextsChanged()
        {
            // Raises thirty notifications in a fixed list. A bound property whose name is not in
            // this list is not read again after a schedule change.
            RaisePropertyChanged(StringResolver.GetString(-280696032));
            RaisePropertyChanged(StringResolver.GetString(-280696008));
            RaisePropertyChanged(StringResolver.GetString(-280696046));
            RaisePropertyChanged(StringResolver.GetString(-280695946));
            RaisePropertyChanged(StringResolver.GetString(-280695980));
            RaisePropertyChanged(StringResolver.GetString(-280696146));
            RaisePropertyChanged(StringResolver.GetString(-280696186));
            RaisePropertyChanged(StringResolver.GetString(-280696168));
            RaisePropertyChanged(StringResolver.GetString(-280696068));
            RaisePropertyChanged(StringResolver.GetString(-280696110));
            RaisePropertyChanged(StringResolver.GetString(-280696268));
            RaisePropertyChanged(StringResolver.GetString(-280696308));
            RaisePropertyChanged(StringResolver.GetString(-280696218));
            RaisePropertyChanged(StringResolver.GetString(-280696198));
            RaisePropertyChanged(StringResolver.GetString(-280696232));
            RaisePropertyChanged(StringResolver.GetString(-280717902));
            RaisePropertyChanged(StringResolver.GetString(-280717942));
            RaisePropertyChanged(StringResolver.GetString(-280717844));
            RaisePropertyChanged(StringResolver.GetString(-280717888));
            RaisePropertyChanged(StringResolver.GetString(-280718042));
            RaisePropertyChanged(StringResolver.GetString(-280718024));
            RaisePropertyChanged(StringResolver.GetString(-280718064));
            RaisePropertyChanged(StringResolver.GetString(-280717974));
            RaisePropertyChanged(StringResolver.GetString(-280718002));
            RaisePropertyChanged(StringResolver.GetString(-280718164));
            RaisePropertyChanged(StringResolver.GetString(-280718202));
            RaisePropertyChanged(StringResolver.GetString(-280718178));
            RaisePropertyChanged(StringResolver.GetString(-280718096));
            RaisePropertyChanged(StringResolver.GetString(-280718124));
            RaisePropertyChanged(StringResolver.GetString(-280718294));
        }

        private void RaiseDayPeriodSelectionsChanged()
        {
            // Raises thirty-six notifications in a fixed list, run after the text notifications on
            // every schedule refresh.
            RaisePropertyChanged(StringResolver.GetString(-280718324));
            RaisePropertyChanged(StringResolver.GetString(-280718319));
            RaisePropertyChanged(StringResolver.GetString(-280718310));
            RaisePropertyChanged(StringResolver.GetString(-280718225));
            RaisePropertyChanged(StringResolver.GetString(-280718224));
            RaisePropertyChanged(StringResolver.GetString(-280718267));
            RaisePropertyChanged(StringResolver.GetString(-280718258));
            RaisePropertyChanged(StringResolver.GetString(-280718242));
            RaisePropertyChanged(StringResolver.GetString(-280717400));
            RaisePropertyChanged(StringResolver.GetString(-280717436));
            RaisePropertyChanged(StringResolver.GetString(-280717422));
            RaisePropertyChanged(StringResolver.GetString(-280717332));
            RaisePropertyChanged(StringResolver.GetString(-280717316));
            RaisePropertyChanged(StringResolver.GetString(-280717362));
            RaisePropertyChanged(StringResolver.GetString(-280717350));
            RaisePropertyChanged(StringResolver.GetString(-280717520));
            RaisePropertyChanged(StringResolver.GetString(-280717566));
            RaisePropertyChanged(StringResolver.GetString(-280717550));
            RaisePropertyChanged(StringResolver.GetString(-280717460));
            RaisePropertyChanged(StringResolver.GetString(-280717448));
            RaisePropertyChanged(StringResolver.GetString(-280717482));
            RaisePropertyChanged(StringResolver.GetString(-280717664));
            RaisePropertyChanged(StringResolver.GetString(-280717648));
            RaisePropertyChanged(StringResolver.GetString(-280717694));
            RaisePropertyChanged(StringResolver.GetString(-280717666));
            RaisePropertyChanged(StringResolver.GetString(-280717580));
            RaisePropertyChanged(StringResolver.GetString(-280717626));
            RaisePropertyChanged(StringResolver.GetString(-280717610));
            RaisePropertyChanged(StringResolver.GetString(-280717792));
            RaisePropertyChanged(StringResolver.GetString(-280717764));
            RaisePropertyChanged(StringResolver.GetString(-280717814));
            RaisePropertyChanged(StringResolver.GetString(-280717724));
            RaisePropertyChanged(StringResolver.GetString(-280717708));
            RaisePropertyChanged(StringResolver.GetString(-280717754));
            RaisePropertyChanged(StringResolver.GetString(-280717742));
            RaisePropertyChanged(StringResolver.GetString(-280718936));
        }

        public ICommand CopyToFieldServiceSchedule
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    // Asks for confirmation first, since existing field service meetings in the
                    // visit's dates are deleted.
                    if (new DetailMessageDialog(congregationData.ProgramUI.AreYouSure, congregationData.ProgramUI.ExistingFieldServiceScheduleWillBeReplaced) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
                    {
                        // Deletes every field service meeting whose day falls in the event span,
                        // not only ones created here. Doing this before copying means running the
                        // command twice does not produce duplicates.
                        foreach (FieldServiceMeeting fieldServiceMeeting in congregationData.FieldServiceMeetingsList.Where((FieldServiceMeeting a) => a.DateAndTime.Date >= SelectedCOEvent.StartDate.Value.Date && a.DateAndTime.Date <= SelectedCOEvent.EndDate.Value.Date).ToList<FieldServiceMeeting>())
                        {
                            congregationData.DeleteFieldServiceMeeting(fieldServiceMeeting.ID);
                        }
                        // Copies only FieldService activities of this event that fall in its date
                        // span.
                        foreach (COVisitActivity activity in congregationData.COVisitActivitiesList.Where((COVisitActivity a) =>
                        {
                            if (a.Type == COVisitActivityTypes.FieldService && a.EventID == SelectedCOEvent.ID)
                            {
                                if (a.DateAndTime.Date >= SelectedCOEvent.StartDate.Value.Date)
                                {
                                    return a.DateAndTime.Date <= SelectedCOEvent.EndDate.Value.Date;
                                }
                            }
                            return false;
                        }).ToList<COVisitActivity>())
                        {
                            // Each copy gets a new ID, the activity's time, location and notes,
                            // and the fixed circuit overseer person constant as conductor.
                            FieldServiceMeeting fieldServiceMeeting = new FieldServiceMeeting
                            {
                                ID = congregationData.GenerateFieldServiceMeetingId(),
                                DateAndTime = activity.DateAndTime,
                                ConductorPersonID = ProgramConstants.PERSON_ID_CIRCUIT_OVERSEER,
                                LocationID = activity.LocationID,
                                Notes = activity.Notes
                            };
                            congregationData.SaveFieldServiceMeeting(fieldServiceMeeting, false);
                        }
                        new MessageDialog2(congregationData.ProgramUI.Completed) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                    }
                }, delegate ()
                {
                    // Both dates must exist, because the action body reads StartDate.Value and
                    // EndDate.Value.
                    if (SelectedCOEvent != null && SelectedCOEvent.StartDate.HasValue)
                    {
                        return SelectedCOEvent.EndDate.HasValue;
                    }
                    return false;
                });
            }
        }

        public ICommand NewActivity
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    // New activity for the current cell at the period's default time, with a fresh
                    // ID.
                    COVisitActivity cOVisitActivity = new COVisitActivity
                    {
                        ID = congregationData.GenerateUniqueVisitActivityId(),
                        TimeCategory = SelectedTimeCategory,
                        EventID = SelectedCOEvent.ID,
                        DateAndTime = GetDefaultTime(SelectedDate, SelectedTimeCategory)
                    };
                    // Lunch and EveningMeal default to Meal and Evening defaults to Meeting.
                    // Morning and Afternoon keep the type's default value, for the user to choose.
                    if (SelectedTimeCategory == COVisitTimeCategories.Lunch || SelectedTimeCategory == COVisitTimeCategories.EveningMeal)
                    {
                        cOVisitActivity.Type = COVisitActivityTypes.Meal;
                    }
                    else if (SelectedTimeCategory == COVisitTimeCategories.Evening)
                    {
                        cOVisitActivity.Type = COVisitActivityTypes.Meeting;
                    }
                    // Saved and then selected, so the SelectedActivity setter syncs SelectedTime
                    // to the default time and the editor shows the new entry.
                    cOVisitActivity.SetExpiryDate();
                    congregationData.SaveVisitActivity(cOVisitActivity, false);
                    SelectedActivity = cOVisitActivity;
                    RaiseScheduleChanged();
                }, delegate ()
                {
                    // Enabled only when the event has both dates and SelectedDate lies within
                    // them. Example: event from the 10th to the 12th, selected date the 13th, so
                    // the command is disabled.
                    if (SelectedCOEvent != null && SelectedCOEvent.StartDate.HasValue && SelectedCOEvent.EndDate.HasValue && SelectedDate.Date >= SelectedCOEvent.StartDate.Value.Date)
                    {
                        return SelectedDate.Date <= SelectedCOEvent.EndDate.Value.Date;
                    }
                    return false;
                });
            }
        }

        public ICommand DeleteActivity
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    if (new NoticeDialog(congregationData.ProgramUI.AreYouSure, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
                    {
                        congregationData.DeleteVisitActivity(SelectedActivity.ID);
                    }
                    // The grid is refreshed whether or not the deletion was confirmed.
                    RaiseScheduleChanged();
                }, delegate ()
                {
                    return SelectedCOEvent != null && SelectedActivity != null;
                });
            }
        }

        public ICommand ClearActivity
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    // On confirmation, resets the publisher, both partner lists, the location and
                    // the notes on the selected object, keeping its type, time and category.
                    if (new NoticeDialog(congregationData.ProgramUI.AreYouSure, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
                    {
                        SelectedActivity.PublisherID = 0;
                        SelectedActivity.COPartnersIDs.Clear();
                        SelectedActivity.COWifePartnersIDs.Clear();
                        SelectedActivity.LocationID = 0;
                        SelectedActivity.Notes = string.Empty;
                    }
                    RaiseScheduleChanged();
                }, delegate ()
                {
                    return SelectedActivity != null;
                });
            }
        }

        public ICommand ClearLocation
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    // Only the location is reset. Unlike ClearActivity and ClearPublisher, the
                    // refresh happens only after confirmation.
                    if (new NoticeDialog(congregationData.ProgramUI.AreYouSure, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
                    {
                        SelectedActivity.LocationID = 0;
                        RaiseScheduleChanged();
                    }
                }, delegate ()
                {
                    return SelectedActivity != null;
                });
            }
        }

        public ICommand AddCOPartner
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    // Passes 0 as the current person, so no existing partner is preselected. The
                    // extra SelectedUser check skips adding when the dialog is confirmed with
                    // nothing picked.
                    if (ShowSelectUserDialog(congregationData.ProgramUI.COPartners, 0, false) && SelectedUser != null)
                    {
                        SelectedActivity.AddCOPartnersID(SelectedUser.PersonID);
                    }
                    SelectedUser = null;
                    RaiseScheduleChanged();
                }, () => SelectedActivity != null);
            }
        }

        public ICommand RemoveCOPartner
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    COVisitActivity selectedActivity = SelectedActivity;
                    int? selectedCOPartnerID = SelectedCOPartnerID;
                    // GetValueOrDefault is reached only through CanExecute, which requires a
                    // positive highlighted ID. The highlight is then reset so that the command
                    // disables again.
                    selectedActivity.RemoveCOPartnersID(selectedCOPartnerID.GetValueOrDefault());
                    selectedCOPartnerID = default(int?);
                    SelectedCOPartnerID = selectedCOPartnerID;
                    RaiseScheduleChanged();
                }, delegate ()
                {
                    if (SelectedActivity != null)
                    {
                        int? selectedCOPartnerID = SelectedCOPartnerID;
                        // Needs an activity and a highlighted ID greater than zero. Null or 0
                        // keeps the command disabled.
                        return selectedCOPartnerID.GetValueOrDefault() > 0 & selectedCOPartnerID.HasValue;
                    }
                    return false;
                });
            }
        }

        public ICommand AddCOWifePartner
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    // Same flow as AddCOPartner, but the chosen person goes into the wife-partner
                    // list, which GetPeriodText does not show.
                    if (ShowSelectUserDialog(congregationData.ProgramUI.COWifePartners, 0, false) && SelectedUser != null)
                    {
                        SelectedActivity.AddCOWifePartnersID(SelectedUser.PersonID);
                    }
                    SelectedUser = null;
                    RaiseScheduleChanged();
                }, () => SelectedActivity != null);
            }
        }

        public ICommand RemoveCOWifePartner
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    COVisitActivity selectedActivity = SelectedActivity;
                    int? selectedCOWifePartnerID = SelectedCOWifePartnerID;
                    // Removes the highlighted wife-partner ID and then clears the highlight
                    // through the property, so its notification updates the view.
                    selectedActivity.RemoveCOWifePartnersID(selectedCOWifePartnerID.GetValueOrDefault());
                    selectedCOWifePartnerID = default(int?);
                    SelectedCOWifePartnerID = selectedCOWifePartnerID;
                    RaiseScheduleChanged();
                }, delegate ()
                {
                    if (SelectedActivity != null)
                    {
                        int? selectedCOWifePartnerID = SelectedCOWifePartnerID;
                        return selectedCOWifePartnerID.GetValueOrDefault() > 0 & selectedCOWifePartnerID.HasValue;
                    }
                    return false;
                });
            }
        }

        public ICommand ClearPublisher
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    if (new NoticeDialog(congregationData.ProgramUI.AreYouSure, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
                    {
                        // Sets PublisherID to 0 only after confirmation; the grid refresh runs
                        // either way.
                        SelectedActivity.PublisherID = 0;
                    }
                    RaiseScheduleChanged();
                }, delegate ()
                {
                    return SelectedActivity != null;
                });
            }
        }

        public string Day1Morning
        {
            get
            {
                // Returns empty before StartDate.Value is read, then hands the event's first day
                // and Morning to GetPeriodText.
                if (SelectedCOEvent == null)
                {
                    return string.Empty;
                }
                return GetPeriodText(SelectedCOEvent.StartDate.Value.Date, COVisitTimeCategories.Morning);
            }
        }

        public string Day1Lunch
        {
            get
            {
                if (SelectedCOEvent == null)
                {
                    return string.Empty;
                }
                // The first day's Lunch cell, built by the same GetPeriodText path as the Morning
                // cell.
                return GetPeriodText(SelectedCOEvent.StartDate.Value.Date, COVisitTimeCategories.Lunch);
            }
        }

        public string Day1Afternoon
        {
            get
            {
                if (SelectedCOEvent == null)
                {
                    return string.Empty;
                }
                return GetPeriodText(SelectedCOEvent.StartDate.Value.Date, COVisitTimeCategories.Afternoon);
            }
        }

        public string Day1EveningMeal
        {
            get
            {
                if (SelectedCOEvent == null)
                {
                    return string.Empty;
                }
                return GetPeriodText(SelectedCOEvent.StartDate.Value.Date, COVisitTimeCategories.EveningMeal);
            }
        }

        public string Day1Evening
        {
            get
            {
                if (SelectedCOEvent == null)
                {
                    return string.Empty;
                }
                // The first day's Evening cell. Meetings usually fall here because NewActivity
                // gives Evening entries the Meeting type.
                return GetPeriodText(SelectedCOEvent.StartDate.Value.Date, COVisitTimeCategories.Evening);
            }
        }

        public bool Day1MorningSelected
        {
            get
            {
                // Highlight flag: true only when SelectedDate is the event's first day and the
                // category is Morning. AddDays(0.0) leaves the date unchanged.
                if (SelectedCOEvent != null && SelectedDate.Date == SelectedCOEvent.StartDate.Value.Date.AddDays(0.0))
                {
                    return SelectedTimeCategory == COVisitTimeCategories.Morning;
                }
                return false;
            }
        }

        public bool Day1LunchSelected
        {
            get
            {
                if (SelectedCOEvent != null && SelectedDate.Date == SelectedCOEvent.StartDate.Value.Date.AddDays(0.0))
                {
                    return SelectedTimeCategory == COVisitTimeCategories.Lunch;
                }
                return false;
            }
        }

        public bool Day1AfternoonSelected
        {
            get
            {
                if (SelectedCOEvent != null && SelectedDate.Date == SelectedCOEvent.StartDate.Value.Date.AddDays(0.0))
                {
                    return SelectedTimeCategory == COVisitTimeCategories.Afternoon;
                }
                return false;
            }
        }

        public bool Day1EveningMealSelected
        {
            get
            {
                if (SelectedCOEvent != null && SelectedDate.Date == SelectedCOEvent.StartDate.Value.Date.AddDays(0.0))
                {
                    return SelectedTimeCategory == COVisitTimeCategories.EveningMeal;
                }
                return false;
            }
        }

        public bool Day1EveningSelected
        {
            get
            {
                if (SelectedCOEvent != null && SelectedDate.Date == SelectedCOEvent.StartDate.Value.Date.AddDays(0.0))
                {
                    return SelectedTimeCategory == COVisitTimeCategories.Evening;
                }
                return false;
            }
        }

        public string Day2Morning
        {
            get
            {
                if (SelectedCOEvent == null)
                {
                    return string.Empty;
                }
                // Start day plus one. For a one-day event this date is past EndDate, so
                // GetPeriodText returns empty.
                return GetPeriodText(SelectedCOEvent.StartDate.Value.Date.AddDays(1.0), COVisitTimeCategories.Morning);
            }
        }

        public string Day2Lunch
        {
            get
            {
                if (SelectedCOEvent == null)
                {
                    return string.Empty;
                }
                return GetPeriodText(SelectedCOEvent.StartDate.Value.Date.AddDays(1.0), COVisitTimeCategories.Lunch);
            }
        }

        public string Day2Afternoon
        {
            get
            {
                if (SelectedCOEvent == null)
                {
                    return string.Empty;
                }
                return GetPeriodText(SelectedCOEvent.StartDate.Value.Date.AddDays(1.0), COVisitTimeCategories.Afternoon);
            }
        }

        public string Day2EveningMeal
        {
            get
            {
                if (SelectedCOEvent == null)
                {
                    return string.Empty;
                }
                return GetPeriodText(SelectedCOEvent.StartDate.Value.Date.AddDays(1.0), COVisitTimeCategories.EveningMeal);
            }
        }

        public string Day2Evening
        {
            get
            {
                if (SelectedCOEvent == null)
                {
                    return string.Empty;
                }
                return GetPeriodText(SelectedCOEvent.StartDate.Value.Date.AddDays(1.0), COVisitTimeCategories.Evening);
            }
        }

        public bool Day2MorningSelected
        {
            get
            {
                // True when SelectedDate is the day after the start and the period is Morning. Any
                // time of day in the start date is removed by .Date first.
                if (SelectedCOEvent != null && SelectedDate.Date == SelectedCOEvent.StartDate.Value.Date.AddDays(1.0))
                {
                    return SelectedTimeCategory == COVisitTimeCategories.Morning;
                }
                return false;
            }
        }

        public bool Day2LunchSelected
        {
            get
            {
                if (SelectedCOEvent != null && SelectedDate.Date == SelectedCOEvent.StartDate.Value.Date.AddDays(1.0))
                {
                    return SelectedTimeCategory == COVisitTimeCategories.Lunch;
                }
                return false;
            }
        }

        public bool Day2AfternoonSelected
        {
            get
            {
                if (SelectedCOEvent != null && SelectedDate.Date == SelectedCOEvent.StartDate.Value.Date.AddDays(1.0))
                {
                    return SelectedTimeCategory == COVisitTimeCategories.Afternoon;
                }
                return false;
            }
        }

        public bool Day2EveningMealSelected
        {
            get
            {
                if (SelectedCOEvent != null && SelectedDate.Date == SelectedCOEvent.StartDate.Value.Date.AddDays(1.0))
                {
                    return SelectedTimeCategory == COVisitTimeCategories.EveningMeal;
                }
                return false;
            }
        }

        public bool Day2EveningSelected
        {
            get
            {
                if (SelectedCOEvent != null && SelectedDate.Date == SelectedCOEvent.StartDate.Value.Date.AddDays(1.0))
                {
                    return SelectedTimeCategory == COVisitTimeCategories.Evening;
                }
                return false;
            }
        }

        public string Day3Morning
        {
            get
            {
                if (SelectedCOEvent == null)
                {
                    return string.Empty;
                }
                // Start day plus two. Example: an event from Tuesday to Thursday puts Thursday
                // here, inside the span, so the cell has text.
                return GetPeriodText(SelectedCOEvent.StartDate.Value.Date.AddDays(2.0), COVisitTimeCategories.Morning);
            }
        }

        public string Day3Lunch
        {
            get
            {
                if (SelectedCOEvent == null)
                {
                    return string.Empty;
                }
                return GetPeriodText(SelectedCOEvent.StartDate.Value.Date.AddDays(2.0), COVisitTimeCategories.Lunch);
            }
        }

        public string Day3Afternoon
        {
            get
            {
                if (SelectedCOEvent == null)
                {
                    return string.Empty;
                }
                return GetPeriodText(SelectedCOEvent.StartDate.Value.Date.AddDays(2.0), COVisitTimeCategories.Afternoon);
            }
        }

        public string Day3EveningMeal
        {
            get
            {
                if (SelectedCOEvent == null)
                {
                    return string.Empty;
                }
                return GetPeriodText(SelectedCOEvent.StartDate.Value.Date.AddDays(2.0), COVisitTimeCategories.EveningMeal);
            }
        }

        public string Day3Evening
        {
            get
            {
                if (SelectedCOEvent == null)
                {
                    return string.Empty;
                }
                return GetPeriodText(SelectedCOEvent.StartDate.Value.Date.AddDays(2.0), COVisitTimeCategories.Evening);
            }
        }

        public bool Day3MorningSelected
        {
            get
            {
                // Highlight for the third day's Morning. It only moves when SelectedDate or
                // SelectedTimeCategory changes and RaiseScheduleChanged runs.
                if (SelectedCOEvent != null && SelectedDate.Date == SelectedCOEvent.StartDate.Value.Date.AddDays(2.0))
                {
                    return SelectedTimeCategory == COVisitTimeCategories.Morning;
                }
                return false;
            }
        }

        public bool Day3LunchSelected
        {
            get
            {
                if (SelectedCOEvent != null && SelectedDate.Date == SelectedCOEvent.StartDate.Value.Date.AddDays(2.0))
                {
                    return SelectedTimeCategory == COVisitTimeCategories.Lunch;
                }
                return false;
            }
        }

        public bool Day3AfternoonSelected
        {
            get
            {
                if (SelectedCOEvent != null && SelectedDate.Date == SelectedCOEvent.StartDate.Value.Date.AddDays(2.0))
                {
                    return SelectedTimeCategory == COVisitTimeCategories.Afternoon;
                }
                return false;
            }
        }

        public bool Day3EveningMealSelected
        {
            get
            {
                if (SelectedCOEvent != null && SelectedDate.Date == SelectedCOEvent.StartDate.Value.Date.AddDays(2.0))
                {
                    return SelectedTimeCategory == COVisitTimeCategories.EveningMeal;
                }
                return false;
            }
        }

        public bool Day3EveningSelected
        {
            get
            {
                if (SelectedCOEvent != null && SelectedDate.Date == SelectedCOEvent.StartDate.Value.Date.AddDays(2.0))
                {
                    return SelectedTimeCategory == COVisitTimeCategories.Evening;
                }
                return false;
            }
        }

        public string Day4Morning
        {
            get
            {
                if (SelectedCOEvent == null)
                {
                    return string.Empty;
                }
                // Start day plus three. For the Tuesday-to-Thursday example this is Friday, past
                // EndDate, so the cell stays blank.
                return GetPeriodText(SelectedCOEvent.StartDate.Value.Date.AddDays(3.0), COVisitTimeCategories.Morning);
            }
        }

        public string Day4Lunch
        {
            get
            {
                if (SelectedCOEvent == null)
                {
                    return string.Empty;
                }
                return GetPeriodText(SelectedCOEvent.StartDate.Value.Date.AddDays(3.0), COVisitTimeCategories.Lunch);
            }
        }

        public string Day4Afternoon
        {
            get
            {
                if (SelectedCOEvent == null)
                {
                    return string.Empty;
                }
                return GetPeriodText(SelectedCOEvent.StartDate.Value.Date.AddDays(3.0), COVisitTimeCategories.Afternoon);
            }
        }

        public string Day4EveningMeal
        {
            get
            {
                if (SelectedCOEvent == null)
                {
                    return string.Empty;
                }
                return GetPeriodText(SelectedCOEvent.StartDate.Value.Date.AddDays(3.0), COVisitTimeCategories.EveningMeal);
            }
        }

        public string Day4Evening
        {
            get
            {
                if (SelectedCOEvent == null)
                {
                    return string.Empty;
                }
                return GetPeriodText(SelectedCOEvent.StartDate.Value.Date.AddDays(3.0), COVisitTimeCategories.Evening);
            }
        }

        public bool Day4MorningSelected
        {
            get
            {
                // Highlight for the fourth day's Morning. It can be true only after a day-4
                // command has run, and those commands are disabled when the day is past the
                // event's end.
                if (SelectedCOEvent != null && SelectedDate.Date == SelectedCOEvent.StartDate.Value.Date.AddDays(3.0))
                {
                    return SelectedTimeCategory == COVisitTimeCategories.Morning;
                }
                return false;
            }
        }

        public bool Day4LunchSelected
        {
            get
            {
                if (SelectedCOEvent != null && SelectedDate.Date == SelectedCOEvent.StartDate.Value.Date.AddDays(3.0))
                {
                    return SelectedTimeCategory == COVisitTimeCategories.Lunch;
                }
                return false;
            }
        }

        public bool Day4AfternoonSelected
        {
            get
            {
                if (SelectedCOEvent != null && SelectedDate.Date == SelectedCOEvent.StartDate.Value.Date.AddDays(3.0))
                {
                    return SelectedTimeCategory == COVisitTimeCategories.Afternoon;
                }
                return false;
            }
        }

        public bool Day4EveningMealSelected
        {
            get
            {
                if (SelectedCOEvent != null && SelectedDate.Date == SelectedCOEvent.StartDate.Value.Date.AddDays(3.0))
                {
                    return SelectedTimeCategory == COVisitTimeCategories.EveningMeal;
                }
                return false;
            }
        }

        public bool Day4EveningSelected
        {
            get
            {
                if (SelectedCOEvent != null && SelectedDate.Date == SelectedCOEvent.StartDate.Value.Date.AddDays(3.0))
                {
                    return SelectedTimeCategory == COVisitTimeCategories.Evening;
                }
                return false;
            }
        }

        public string Day5Morning
        {
            get
            {
                if (SelectedCOEvent == null)
                {
                    return string.Empty;
                }
                // Start day plus four. It uses the same range check in GetPeriodText as every
                // other cell.
                return GetPeriodText(SelectedCOEvent.StartDate.Value.Date.AddDays(4.0), COVisitTimeCategories.Morning);
            }
        }

        public string Day5Lunch
        {
            get
            {
                if (SelectedCOEvent == null)
                {
                    return string.Empty;
                }
                return GetPeriodText(SelectedCOEvent.StartDate.Value.Date.AddDays(4.0), COVisitTimeCategories.Lunch);
            }
        }

        public string Day5Afternoon
        {
            get
            {
                if (SelectedCOEvent == null)
                {
                    return string.Empty;
                }
                return GetPeriodText(SelectedCOEvent.StartDate.Value.Date.AddDays(4.0), COVisitTimeCategories.Afternoon);
            }
        }

        public string Day5EveningMeal
        {
            get
            {
                if (SelectedCOEvent == null)
                {
                    return string.Empty;
                }
                return GetPeriodText(SelectedCOEvent.StartDate.Value.Date.AddDays(4.0), COVisitTimeCategories.EveningMeal);
            }
        }

        public string Day5Evening
        {
            get
            {
                if (SelectedCOEvent == null)
                {
                    return string.Empty;
                }
                return GetPeriodText(SelectedCOEvent.StartDate.Value.Date.AddDays(4.0), COVisitTimeCategories.Evening);
            }
        }

        public bool Day5MorningSelected
        {
            get
            {
                // Highlight for the fifth day's Morning, keyed to start plus four days.
                if (SelectedCOEvent != null && SelectedDate.Date == SelectedCOEvent.StartDate.Value.Date.AddDays(4.0))
                {
                    return SelectedTimeCategory == COVisitTimeCategories.Morning;
                }
                return false;
            }
        }

        public bool Day5LunchSelected
        {
            get
            {
                if (SelectedCOEvent != null && SelectedDate.Date == SelectedCOEvent.StartDate.Value.Date.AddDays(4.0))
                {
                    return SelectedTimeCategory == COVisitTimeCategories.Lunch;
                }
                return false;
            }
        }

        public bool Day5AfternoonSelected
        {
            get
            {
                if (SelectedCOEvent != null && SelectedDate.Date == SelectedCOEvent.StartDate.Value.Date.AddDays(4.0))
                {
                    return SelectedTimeCategory == COVisitTimeCategories.Afternoon;
                }
                return false;
            }
        }

        public bool Day5EveningMealSelected
        {
            get
            {
                if (SelectedCOEvent != null && SelectedDate.Date == SelectedCOEvent.StartDate.Value.Date.AddDays(4.0))
                {
                    return SelectedTimeCategory == COVisitTimeCategories.EveningMeal;
                }
                return false;
            }
        }

        public bool Day5EveningSelected
        {
            get
            {
                if (SelectedCOEvent != null && SelectedDate.Date == SelectedCOEvent.StartDate.Value.Date.AddDays(4.0))
                {
                    return SelectedTimeCategory == COVisitTimeCategories.Evening;
                }
                return false;
            }
        }

        public string Day6Morning
        {
            get
            {
                if (SelectedCOEvent == null)
                {
                    return string.Empty;
                }
                // Start day plus five, the last day the grid shows.
                return GetPeriodText(SelectedCOEvent.StartDate.Value.Date.AddDays(5.0), COVisitTimeCategories.Morning);
            }
        }

        public string Day6Lunch
        {
            get
            {
                if (SelectedCOEvent == null)
                {
                    return string.Empty;
                }
                return GetPeriodText(SelectedCOEvent.StartDate.Value.Date.AddDays(5.0), COVisitTimeCategories.Lunch);
            }
        }

        public string Day6Afternoon
        {
            get
            {
                if (SelectedCOEvent == null)
                {
                    return string.Empty;
                }
                return GetPeriodText(SelectedCOEvent.StartDate.Value.Date.AddDays(5.0), COVisitTimeCategories.Afternoon);
            }
        }

        public string Day6EveningMeal
        {
            get
            {
                if (SelectedCOEvent == null)
                {
                    return string.Empty;
                }
                return GetPeriodText(SelectedCOEvent.StartDate.Value.Date.AddDays(5.0), COVisitTimeCategories.EveningMeal);
            }
        }

        public string Day6Evening
        {
            get
            {
                if (SelectedCOEvent == null)
                {
                    return string.Empty;
                }
                return GetPeriodText(SelectedCOEvent.StartDate.Value.Date.AddDays(5.0), COVisitTimeCategories.Evening);
            }
        }

        public bool Day6MorningSelected
        {
            get
            {
                // Highlight for the sixth day's Morning, keyed to start plus five days.
                if (SelectedCOEvent != null && SelectedDate.Date == SelectedCOEvent.StartDate.Value.Date.AddDays(5.0))
                {
                    return SelectedTimeCategory == COVisitTimeCategories.Morning;
                }
                return false;
            }
        }

        public bool Day6LunchSelected
        {
            get
            {
                if (SelectedCOEvent != null && SelectedDate.Date == SelectedCOEvent.StartDate.Value.Date.AddDays(5.0))
                {
                    return SelectedTimeCategory == COVisitTimeCategories.Lunch;
                }
                return false;
            }
        }

        public bool Day6AfternoonSelected
        {
            get
            {
                if (SelectedCOEvent != null && SelectedDate.Date == SelectedCOEvent.StartDate.Value.Date.AddDays(5.0))
                {
                    return SelectedTimeCategory == COVisitTimeCategories.Afternoon;
                }
                return false;
            }
        }

        public bool Day6EveningMealSelected
        {
            get
            {
                if (SelectedCOEvent != null && SelectedDate.Date == SelectedCOEvent.StartDate.Value.Date.AddDays(5.0))
                {
                    return SelectedTimeCategory == COVisitTimeCategories.EveningMeal;
                }
                return false;
            }
        }

        public bool Day6EveningSelected
        {
            get
            {
                if (SelectedCOEvent != null && SelectedDate.Date == SelectedCOEvent.StartDate.Value.Date.AddDays(5.0))
                {
                    return SelectedTimeCategory == COVisitTimeCategories.Evening;
                }
                return false;
            }
        }

        public ICommand SelectDay1Morning
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    // Sets the category before the date and then picks the activity.
                    // SelectActivityForPeriod needs both already set, and each setter refreshes
                    // the grid, so the highlight moves even when the cell turns out to be empty.
                    SelectedTimeCategory = COVisitTimeCategories.Morning;
                    // StartDate.Value may carry a time of day. Every comparison on SelectedDate
                    // uses .Date, so that time is ignored.
                    SelectedDate = SelectedCOEvent.StartDate.Value;
                    SelectActivityForPeriod();
                }, delegate ()
                {
                    if (SelectedCOEvent != null && SelectedCOEvent.StartDate.HasValue && SelectedCOEvent.EndDate.HasValue)
                    {
                        // Enabled only when the day lies inside the event. For day 1 this only
                        // needs the start to be on or before the end.
                        return SelectedCOEvent.StartDate.Value.Date.AddDays(0.0) <= SelectedCOEvent.EndDate.Value.Date;
                    }
                    return false;
                });
            }
        }

        public ICommand SelectDay1Lunch
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    SelectedTimeCategory = COVisitTimeCategories.Lunch;
                    SelectedDate = SelectedCOEvent.StartDate.Value;
                    SelectActivityForPeriod();
                }, delegate ()
                {
                    if (SelectedCOEvent != null && SelectedCOEvent.StartDate.HasValue && SelectedCOEvent.EndDate.HasValue)
                    {
                        return SelectedCOEvent.StartDate.Value.Date.AddDays(0.0) <= SelectedCOEvent.EndDate.Value.Date;
                    }
                    return false;
                });
            }
        }

        public ICommand SelectDay1Afternoon
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    SelectedTimeCategory = COVisitTimeCategories.Afternoon;
                    SelectedDate = SelectedCOEvent.StartDate.Value;
                    SelectActivityForPeriod();
                }, delegate ()
                {
                    if (SelectedCOEvent != null && SelectedCOEvent.StartDate.HasValue && SelectedCOEvent.EndDate.HasValue)
                    {
                        return SelectedCOEvent.StartDate.Value.Date.AddDays(0.0) <= SelectedCOEvent.EndDate.Value.Date;
                    }
                    return false;
                });
            }
        }

        public ICommand SelectDay1EveningMeal
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    SelectedTimeCategory = COVisitTimeCategories.EveningMeal;
                    SelectedDate = SelectedCOEvent.StartDate.Value;
                    SelectActivityForPeriod();
                }, delegate ()
                {
                    if (SelectedCOEvent != null && SelectedCOEvent.StartDate.HasValue && SelectedCOEvent.EndDate.HasValue)
                    {
                        return SelectedCOEvent.StartDate.Value.Date.AddDays(0.0) <= SelectedCOEvent.EndDate.Value.Date;
                    }
                    return false;
                });
            }
        }

        public ICommand SelectDay1Evening
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    SelectedTimeCategory = COVisitTimeCategories.Evening;
                    SelectedDate = SelectedCOEvent.StartDate.Value;
                    SelectActivityForPeriod();
                }, delegate ()
                {
                    if (SelectedCOEvent != null && SelectedCOEvent.StartDate.HasValue && SelectedCOEvent.EndDate.HasValue)
                    {
                        return SelectedCOEvent.StartDate.Value.Date.AddDays(0.0) <= SelectedCOEvent.EndDate.Value.Date;
                    }
                    return false;
                });
            }
        }

        public ICommand SelectDay2Morning
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    SelectedTimeCategory = COVisitTimeCategories.Morning;
                    SelectedDate = SelectedCOEvent.StartDate.Value.AddDays(1.0);
                    SelectActivityForPeriod();
                }, delegate ()
                {
                    if (SelectedCOEvent != null && SelectedCOEvent.StartDate.HasValue && SelectedCOEvent.EndDate.HasValue)
                    {
                        // Example: start the 10th and end the 11th gives the 11th, which is on or
                        // before the 11th, so day 2 is enabled; an event ending on the 10th
                        // disables it.
                        return SelectedCOEvent.StartDate.Value.Date.AddDays(1.0) <= SelectedCOEvent.EndDate.Value.Date;
                    }
                    return false;
                });
            }
        }

        public ICommand SelectDay2Lunch
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    SelectedTimeCategory = COVisitTimeCategories.Lunch;
                    SelectedDate = SelectedCOEvent.StartDate.Value.AddDays(1.0);
                    SelectActivityForPeriod();
                }, delegate ()
                {
                    if (SelectedCOEvent != null && SelectedCOEvent.StartDate.HasValue && SelectedCOEvent.EndDate.HasValue)
                    {
                        return SelectedCOEvent.StartDate.Value.Date.AddDays(1.0) <= SelectedCOEvent.EndDate.Value.Date;
                    }
                    return false;
                });
            }
        }

        public ICommand SelectDay2Afternoon
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    SelectedTimeCategory = COVisitTimeCategories.Afternoon;
                    SelectedDate = SelectedCOEvent.StartDate.Value.AddDays(1.0);
                    SelectActivityForPeriod();
                }, delegate ()
                {
                    if (SelectedCOEvent != null && SelectedCOEvent.StartDate.HasValue && SelectedCOEvent.EndDate.HasValue)
                    {
                        return SelectedCOEvent.StartDate.Value.Date.AddDays(1.0) <= SelectedCOEvent.EndDate.Value.Date;
                    }
                    return false;
                });
            }
        }

        public ICommand SelectDay2EveningMeal
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    SelectedTimeCategory = COVisitTimeCategories.EveningMeal;
                    SelectedDate = SelectedCOEvent.StartDate.Value.AddDays(1.0);
                    SelectActivityForPeriod();
                }, delegate ()
                {
                    if (SelectedCOEvent != null && SelectedCOEvent.StartDate.HasValue && SelectedCOEvent.EndDate.HasValue)
                    {
                        return SelectedCOEvent.StartDate.Value.Date.AddDays(1.0) <= SelectedCOEvent.EndDate.Value.Date;
                    }
                    return false;
                });
            }
        }

        public ICommand SelectDay2Evening
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    SelectedTimeCategory = COVisitTimeCategories.Evening;
                    SelectedDate = SelectedCOEvent.StartDate.Value.AddDays(1.0);
                    SelectActivityForPeriod();
                }, delegate ()
                {
                    if (SelectedCOEvent != null && SelectedCOEvent.StartDate.HasValue && SelectedCOEvent.EndDate.HasValue)
                    {
                        return SelectedCOEvent.StartDate.Value.Date.AddDays(1.0) <= SelectedCOEvent.EndDate.Value.Date;
                    }
                    return false;
                });
            }
        }

        public ICommand SelectDay3Morning
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    SelectedTimeCategory = COVisitTimeCategories.Morning;
                    SelectedDate = SelectedCOEvent.StartDate.Value.AddDays(2.0);
                    SelectActivityForPeriod();
                }, delegate ()
                {
                    if (SelectedCOEvent != null && SelectedCOEvent.StartDate.HasValue && SelectedCOEvent.EndDate.HasValue)
                    {
                        // Day 3 needs at least three days in the span. The Tuesday-to-Thursday
                        // example passes, and a Tuesday-to-Wednesday event does not.
                        return SelectedCOEvent.StartDate.Value.Date.AddDays(2.0) <= SelectedCOEvent.EndDate.Value.Date;
                    }
                    return false;
                });
            }
        }

        public ICommand SelectDay3Lunch
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    SelectedTimeCategory = COVisitTimeCategories.Lunch;
                    SelectedDate = SelectedCOEvent.StartDate.Value.AddDays(2.0);
                    SelectActivityForPeriod();
                }, delegate ()
                {
                    if (SelectedCOEvent != null && SelectedCOEvent.StartDate.HasValue && SelectedCOEvent.EndDate.HasValue)
                    {
                        return SelectedCOEvent.StartDate.Value.Date.AddDays(2.0) <= SelectedCOEvent.EndDate.Value.Date;
                    }
                    return false;
                });
            }
        }

        public ICommand SelectDay3Afternoon
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    SelectedTimeCategory = COVisitTimeCategories.Afternoon;
                    SelectedDate = SelectedCOEvent.StartDate.Value.AddDays(2.0);
                    SelectActivityForPeriod();
                }, delegate ()
                {
                    if (SelectedCOEvent != null && SelectedCOEvent.StartDate.HasValue && SelectedCOEvent.EndDate.HasValue)
                    {
                        return SelectedCOEvent.StartDate.Value.Date.AddDays(2.0) <= SelectedCOEvent.EndDate.Value.Date;
                    }
                    return false;
                });
            }
        }

        public ICommand SelectDay3EveningMeal
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    SelectedTimeCategory = COVisitTimeCategories.EveningMeal;
                    SelectedDate = SelectedCOEvent.StartDate.Value.AddDays(2.0);
                    SelectActivityForPeriod();
                }, delegate ()
                {
                    if (SelectedCOEvent != null && SelectedCOEvent.StartDate.HasValue && SelectedCOEvent.EndDate.HasValue)
                    {
                        return SelectedCOEvent.StartDate.Value.Date.AddDays(2.0) <= SelectedCOEvent.EndDate.Value.Date;
                    }
                    return false;
                });
            }
        }

        public ICommand SelectDay3Evening
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    SelectedTimeCategory = COVisitTimeCategories.Evening;
                    SelectedDate = SelectedCOEvent.StartDate.Value.AddDays(2.0);
                    SelectActivityForPeriod();
                }, delegate ()
                {
                    if (SelectedCOEvent != null && SelectedCOEvent.StartDate.HasValue && SelectedCOEvent.EndDate.HasValue)
                    {
                        return SelectedCOEvent.StartDate.Value.Date.AddDays(2.0) <= SelectedCOEvent.EndDate.Value.Date;
                    }
                    return false;
                });
            }
        }

        public ICommand SelectDay4Morning
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    SelectedTimeCategory = COVisitTimeCategories.Morning;
                    SelectedDate = SelectedCOEvent.StartDate.Value.AddDays(3.0);
                    SelectActivityForPeriod();
                }, delegate ()
                {
                    if (SelectedCOEvent != null && SelectedCOEvent.StartDate.HasValue && SelectedCOEvent.EndDate.HasValue)
                    {
                        // Day 4 needs the end to be at least three days after the start.
                        return SelectedCOEvent.StartDate.Value.Date.AddDays(3.0) <= SelectedCOEvent.EndDate.Value.Date;
                    }
                    return false;
                });
            }
        }

        public ICommand SelectDay4Lunch
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    SelectedTimeCategory = COVisitTimeCategories.Lunch;
                    SelectedDate = SelectedCOEvent.StartDate.Value.AddDays(3.0);
                    SelectActivityForPeriod();
                }, delegate ()
                {
                    if (SelectedCOEvent != null && SelectedCOEvent.StartDate.HasValue && SelectedCOEvent.EndDate.HasValue)
                    {
                        return SelectedCOEvent.StartDate.Value.Date.AddDays(3.0) <= SelectedCOEvent.EndDate.Value.Date;
                    }
                    return false;
                });
            }
        }

        public ICommand SelectDay4Afternoon
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    SelectedTimeCategory = COVisitTimeCategories.Afternoon;
                    SelectedDate = SelectedCOEvent.StartDate.Value.AddDays(3.0);
                    SelectActivityForPeriod();
                }, delegate ()
                {
                    if (SelectedCOEvent != null && SelectedCOEvent.StartDate.HasValue && SelectedCOEvent.EndDate.HasValue)
                    {
                        return SelectedCOEvent.StartDate.Value.Date.AddDays(3.0) <= SelectedCOEvent.EndDate.Value.Date;
                    }
                    return false;
                });
            }
        }

        public ICommand SelectDay4EveningMeal
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    SelectedTimeCategory = COVisitTimeCategories.EveningMeal;
                    SelectedDate = SelectedCOEvent.StartDate.Value.AddDays(3.0);
                    SelectActivityForPeriod();
                }, delegate ()
                {
                    if (SelectedCOEvent != null && SelectedCOEvent.StartDate.HasValue && SelectedCOEvent.EndDate.HasValue)
                    {
                        return SelectedCOEvent.StartDate.Value.Date.AddDays(3.0) <= SelectedCOEvent.EndDate.Value.Date;
                    }
                    return false;
                });
            }
        }

        public ICommand SelectDay4Evening
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    SelectedTimeCategory = COVisitTimeCategories.Evening;
                    SelectedDate = SelectedCOEvent.StartDate.Value.AddDays(3.0);
                    SelectActivityForPeriod();
                }, delegate ()
                {
                    if (SelectedCOEvent != null && SelectedCOEvent.StartDate.HasValue && SelectedCOEvent.EndDate.HasValue)
                    {
                        return SelectedCOEvent.StartDate.Value.Date.AddDays(3.0) <= SelectedCOEvent.EndDate.Value.Date;
                    }
                    return false;
                });
            }
        }

        public ICommand SelectDay5Morning
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    SelectedTimeCategory = COVisitTimeCategories.Morning;
                    SelectedDate = SelectedCOEvent.StartDate.Value.AddDays(4.0);
                    SelectActivityForPeriod();
                }, delegate ()
                {
                    if (SelectedCOEvent != null && SelectedCOEvent.StartDate.HasValue && SelectedCOEvent.EndDate.HasValue)
                    {
                        // Day 5 needs the end to be at least four days after the start.
                        return SelectedCOEvent.StartDate.Value.Date.AddDays(4.0) <= SelectedCOEvent.EndDate.Value.Date;
                    }
                    return false;
                });
            }
        }

        public ICommand SelectDay5Lunch
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    SelectedTimeCategory = COVisitTimeCategories.Lunch;
                    SelectedDate = SelectedCOEvent.StartDate.Value.AddDays(4.0);
                    SelectActivityForPeriod();
                }, delegate ()
                {
                    if (SelectedCOEvent != null && SelectedCOEvent.StartDate.HasValue && SelectedCOEvent.EndDate.HasValue)
                    {
                        return SelectedCOEvent.StartDate.Value.Date.AddDays(4.0) <= SelectedCOEvent.EndDate.Value.Date;
                    }
                    return false;
                });
            }
        }

        public ICommand SelectDay5Afternoon
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    SelectedTimeCategory = COVisitTimeCategories.Afternoon;
                    SelectedDate = SelectedCOEvent.StartDate.Value.AddDays(4.0);
                    SelectActivityForPeriod();
                }, delegate ()
                {
                    if (SelectedCOEvent != null && SelectedCOEvent.StartDate.HasValue && SelectedCOEvent.EndDate.HasValue)
                    {
                        return SelectedCOEvent.StartDate.Value.Date.AddDays(4.0) <= SelectedCOEvent.EndDate.Value.Date;
                    }
                    return false;
                });
            }
        }

        public ICommand SelectDay5EveningMeal
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    SelectedTimeCategory = COVisitTimeCategories.EveningMeal;
                    SelectedDate = SelectedCOEvent.StartDate.Value.AddDays(4.0);
                    SelectActivityForPeriod();
                }, delegate ()
                {
                    if (SelectedCOEvent != null && SelectedCOEvent.StartDate.HasValue && SelectedCOEvent.EndDate.HasValue)
                    {
                        return SelectedCOEvent.StartDate.Value.Date.AddDays(4.0) <= SelectedCOEvent.EndDate.Value.Date;
                    }
                    return false;
                });
            }
        }

        public ICommand SelectDay5Evening
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    SelectedTimeCategory = COVisitTimeCategories.Evening;
                    SelectedDate = SelectedCOEvent.StartDate.Value.AddDays(4.0);
                    SelectActivityForPeriod();
                }, delegate ()
                {
                    if (SelectedCOEvent != null && SelectedCOEvent.StartDate.HasValue && SelectedCOEvent.EndDate.HasValue)
                    {
                        return SelectedCOEvent.StartDate.Value.Date.AddDays(4.0) <= SelectedCOEvent.EndDate.Value.Date;
                    }
                    return false;
                });
            }
        }

        public ICommand SelectDay6Morning
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    SelectedTimeCategory = COVisitTimeCategories.Morning;
                    SelectedDate = SelectedCOEvent.StartDate.Value.AddDays(5.0);
                    SelectActivityForPeriod();
                }, delegate ()
                {
                    if (SelectedCOEvent != null && SelectedCOEvent.StartDate.HasValue && SelectedCOEvent.EndDate.HasValue)
                    {
                        // Day 6 needs the end to be at least five days after the start. Longer
                        // events have no commands past this day.
                        return SelectedCOEvent.StartDate.Value.Date.AddDays(5.0) <= SelectedCOEvent.EndDate.Value.Date;
                    }
                    return false;
                });
            }
        }

        public ICommand SelectDay6Lunch
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    SelectedTimeCategory = COVisitTimeCategories.Lunch;
                    SelectedDate = SelectedCOEvent.StartDate.Value.AddDays(5.0);
                    SelectActivityForPeriod();
                }, delegate ()
                {
                    if (SelectedCOEvent != null && SelectedCOEvent.StartDate.HasValue && SelectedCOEvent.EndDate.HasValue)
                    {
                        return SelectedCOEvent.StartDate.Value.Date.AddDays(5.0) <= SelectedCOEvent.EndDate.Value.Date;
                    }
                    return false;
                });
            }
        }

        public ICommand SelectDay6Afternoon
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    SelectedTimeCategory = COVisitTimeCategories.Afternoon;
                    SelectedDate = SelectedCOEvent.StartDate.Value.AddDays(5.0);
                    SelectActivityForPeriod();
                }, delegate ()
                {
                    if (SelectedCOEvent != null && SelectedCOEvent.StartDate.HasValue && SelectedCOEvent.EndDate.HasValue)
                    {
                        return SelectedCOEvent.StartDate.Value.Date.AddDays(5.0) <= SelectedCOEvent.EndDate.Value.Date;
                    }
                    return false;
                });
            }
        }

        public ICommand SelectDay6EveningMeal
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    SelectedTimeCategory = COVisitTimeCategories.EveningMeal;
                    SelectedDate = SelectedCOEvent.StartDate.Value.AddDays(5.0);
                    SelectActivityForPeriod();
                }, delegate ()
                {
                    if (SelectedCOEvent != null && SelectedCOEvent.StartDate.HasValue && SelectedCOEvent.EndDate.HasValue)
                    {
                        return SelectedCOEvent.StartDate.Value.Date.AddDays(5.0) <= SelectedCOEvent.EndDate.Value.Date;
                    }
                    return false;
                });
            }
        }

        public ICommand SelectDay6Evening
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    SelectedTimeCategory = COVisitTimeCategories.Evening;
                    SelectedDate = SelectedCOEvent.StartDate.Value.AddDays(5.0);
                    SelectActivityForPeriod();
                }, delegate ()
                {
                    if (SelectedCOEvent != null && SelectedCOEvent.StartDate.HasValue && SelectedCOEvent.EndDate.HasValue)
                    {
                        return SelectedCOEvent.StartDate.Value.Date.AddDays(5.0) <= SelectedCOEvent.EndDate.Value.Date;
                    }
                    return false;
                });
            }
        }

        public FieldServiceLocation SelectedLocation
        {
            get
            {
                return selectedLocation;
            }
            set
            {
                // Two notifications: the location itself and the flag that depends on it.
                if (selectedLocation != value)
                {
                    selectedLocation = value;
                    RaisePropertyChanged(StringResolver.GetString(-280718918));
                    RaisePropertyChanged(StringResolver.GetString(-280718957));
                }
            }
        }

        public bool IsEditableLocationSelected
        {
            get
            {
                // Locations from NewLocation get a generated ID, and only a positive ID allows
                // deletion. An ID of 0 or less counts as not editable.
                return SelectedLocation != null && SelectedLocation.ID > 0;
            }
        }

        public ICommand OpenLocations
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    new TextEntryDialog { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                }, delegate ()
                {
                    // The same gate as the other location commands: the program status must not be
                    // Expired and the user must have edit access to field service scheduling.
                    return congregationData.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && congregationData.UserAccess.ScheduleFieldServiceAccess == ViewAccessTypes.Edit;
                });
            }
        }

        public ICommand NewLocation
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    // The new location gets a generated ID and a placeholder name built from two
                    // resolved strings around ProgramUI.Name. It is saved at once, so it exists
                    // even if the dialog is closed without edits.
                    SelectedLocation = new FieldServiceLocation
                    {
                        ID = congregationData.GenerateUniqueLocationId(),
                        Name = StringResolver.GetString(-280926410) + congregationData.ProgramUI.Name + StringResolver.GetString(-280926402)
                    };
                    congregationData.SaveFieldServiceLocation(SelectedLocation, false);
                }, delegate ()
                {
                    return congregationData.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && congregationData.UserAccess.ScheduleFieldServiceAccess == ViewAccessTypes.Edit;
                });
            }
        }

        public ICommand DeleteLocation
        {
            get
            {
                return new RelayCommand(delegate ()
                {
                    // Uses the stronger two-text warning dialog. Clearing SelectedLocation
                    // afterward makes IsEditableLocationSelected false, which disables this
                    // command.
                    if (new MessageDialog5(congregationData.ProgramUI.WarningPermanentlyDeleteData, congregationData.ProgramUI.AreYouAbsolutelySure) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
                    {
                        congregationData.DeleteFieldServiceLocation(SelectedLocation.ID);
                        SelectedLocation = null;
                    }
                }, delegate ()
                {
                    // Needs an editable location plus the same status and access gate as creating
                    // one.
                    return IsEditableLocationSelected && congregationData.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && congregationData.UserAccess.ScheduleFieldServiceAccess == ViewAccessTypes.Edit;
                });
            }
        }
    }
}
