/*
 * Runs a maintenance-schedule screen: the user picks a task category by its index in the shared
 * category list, then a task in that category. For that task a month-by-month grid is built, with
 * each row showing up to four assignees (slots U1 to U4) taken from the shared duty list and
 * whether the month is marked completed. All data lives in the CongregationDataViewModel passed
 * in, and this class reads its lists and calls its save and delete methods. Choosing a slot opens
 * a dialog with candidates of one assignee kind, sorted so those who held the task longest ago
 * come first and filtered by search text. On confirmation the old duty for that slot is deleted, a
 * new one is saved and the grid is rebuilt, with selectedDate keeping the same month selected.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    public sealed partial class MaintenanceScheduleViewModel :
        ObservableObject
    {
        /// <summary>
        /// Shared data source for every list, lookup, save and delete in this class. It is set once
        /// in the constructor and never replaced.
        /// </summary>
        private readonly CongregationDataViewModel context;

        /// <summary>
        /// Nothing is loaded here. The schedule stays empty until a task is selected, which
        /// triggers RebuildSchedule.
        /// </summary>
        public MaintenanceScheduleViewModel(CongregationDataViewModel a)
        {
            context = a;
        }

        /// <summary>
        /// Category being edited in the category dialog. It is kept apart from the index-based
        /// selection, so a newly created category can be edited before the list selection moves to
        /// it.
        /// </summary>
        private MaintenanceTaskCategory selectedEditMaintenanceTaskCategory;

        public MaintenanceTaskCategory SelectedEditMaintenanceTaskCategory
        {
            get { return selectedEditMaintenanceTaskCategory; }
            set
            {
                if (selectedEditMaintenanceTaskCategory != value)
                {
                    selectedEditMaintenanceTaskCategory = value;
                    RaisePropertyChanged(ResourceStrings.GetString(-280716720));
                }
            }
        }

        private int selectedMaintenanceTaskCategoryIndex;

        /// <summary>
        /// Negative values are ignored, so a list control reporting -1 for "nothing selected"
        /// leaves the previous index in place. On a real change it raises notifications for the
        /// four values derived from the index.
        /// </summary>
        public int SelectedMaintenanceTaskCategoryIndex
        {
            get { return selectedMaintenanceTaskCategoryIndex; }
            set
            {
                if (selectedMaintenanceTaskCategoryIndex != value && value >= 0)
                {
                    selectedMaintenanceTaskCategoryIndex = value;
                    RaisePropertyChanged(ResourceStrings.GetString(-280721990));
                    RaisePropertyChanged(ResourceStrings.GetString(-280721937));
                    RaisePropertyChanged(ResourceStrings.GetString(-280721963));
                    RaisePropertyChanged(ResourceStrings.GetString(-280722115));
                }
            }
        }

        /// <summary>
        /// ElementAtOrDefault returns null when the index is past the end of the list. For example,
        /// index 3 with three categories gives null, and the task list and
        /// IsMaintenanceTaskCategorySelected then treat that as no selection.
        /// </summary>
        public MaintenanceTaskCategory SelectedMaintenanceTaskCategory
        {
            get { return context.MaintenanceTaskCategoriesList.ElementAtOrDefault(SelectedMaintenanceTaskCategoryIndex); }
        }

        /// <summary>
        /// A category with ID 0 or below counts as not selected, even when it is present in the
        /// list.
        /// </summary>
        public bool IsMaintenanceTaskCategorySelected
        {
            get { return SelectedMaintenanceTaskCategory != null && SelectedMaintenanceTaskCategory.ID > 0; }
        }

        /// <summary>
        /// Builds a new list on every read. With no category selected, IsInSelectedCategory
        /// compares each CategoryID with null, so the result is empty.
        /// </summary>
        public List<MaintenanceTask> MaintenanceTaskListByCategory
        {
            get
            {
                return context.MaintenanceTasksList.Where(IsInSelectedCategory).OrderBy(
                    x => x.Name
                ).ToList();
            }
        }

        private MaintenanceTask selectedMaintenanceTask;

        /// <summary>
        /// Any change rebuilds the schedule at once. Setting null clears the grid and the row
        /// selection.
        /// </summary>
        public MaintenanceTask SelectedMaintenanceTask
        {
            get { return selectedMaintenanceTask; }
            set
            {
                if (selectedMaintenanceTask != value)
                {
                    selectedMaintenanceTask = value;
                    RaisePropertyChanged(ResourceStrings.GetString(-280722151));
                    RaisePropertyChanged(ResourceStrings.GetString(-280722049));
                    RaisePropertyChanged(ResourceStrings.GetString(-280722081));
                    RebuildSchedule();
                }
            }
        }

        public bool IsMaintenanceTaskSelected
        {
            get { return SelectedMaintenanceTask != null; }
        }

        /// <summary>
        /// The getter finds the category whose ID equals the selected task's CategoryID, and
        /// returns null when no task is selected. The setter changes CategoryID on the task object
        /// in place and then notifies, so the task list for the current category is re-read.
        /// </summary>
        public MaintenanceTaskCategory SelectedMaintenanceTaskMaintenanceTaskCategory
        {
            get
            {
                return context.MaintenanceTaskCategoriesList.FirstOrDefault(IsSelectedTaskCategory);
            }
            set
            {
                if (SelectedMaintenanceTask != null && value.ID != SelectedMaintenanceTask.CategoryID)
                {
                    SelectedMaintenanceTask.CategoryID = value.ID;
                    RaisePropertyChanged(ResourceStrings.GetString(-280722081));
                    RaisePropertyChanged(ResourceStrings.GetString(-280722115));
                }
            }
        }

        /// <summary>
        /// RebuildSchedule replaces this collection with a new one for each task. It is only
        /// cleared in place when no task is selected.
        /// </summary>
        private ObservableCollection<UpdateStatus> selectedMaintenanceTaskSchedule = new ObservableCollection<UpdateStatus>();

        public ObservableCollection<UpdateStatus> SelectedMaintenanceTaskSchedule
        {
            get
            {
                return selectedMaintenanceTaskSchedule;
            }
            set
            {
                if (selectedMaintenanceTaskSchedule != value)
                {
                    selectedMaintenanceTaskSchedule = value;
                    RaisePropertyChanged(ResourceStrings.GetString(-280722294));
                }
            }
        }

        private UpdateStatus selectedMaintenanceTaskScheduleDisplay;
        /// <summary>
        /// Starts as the first day of the current month. It records which month row to reselect
        /// after each rebuild. It only updates when a non-null row is selected, so clearing the row
        /// selection keeps the last month.
        /// </summary>
        private DateTime selectedDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);

        public UpdateStatus SelectedMaintenanceTaskScheduleDisplay
        {
            get { return selectedMaintenanceTaskScheduleDisplay; }
            set
            {
                if (selectedMaintenanceTaskScheduleDisplay != value)
                {
                    selectedMaintenanceTaskScheduleDisplay = value;
                    RaisePropertyChanged(ResourceStrings.GetString(-280722192));
                    RaisePropertyChanged(ResourceStrings.GetString(-280722393));
                    RaisePropertyChanged(ResourceStrings.GetString(-280722404));
                    RaisePropertyChanged(ResourceStrings.GetString(-280722363));
                    // A null row leaves selectedDate unchanged, so a rebuild after clearing picks
                    // the same month again.
                    if (value != null)
                    {
                        selectedDate = value.Date;
                    }
                    RaisePropertyChanged(ResourceStrings.GetString(-280722346));
                }
            }
        }

        public bool IsSelectedMaintenanceTaskScheduleDisplaySelected
        {
            get { return selectedMaintenanceTaskScheduleDisplay != null; }
        }

        /// <summary>
        /// The getter compares each completed date's date part with the selected row's date, which
        /// is the first of its month. The setter adds or removes that row date on the task.
        /// </summary>
        public bool SelectedMaintenanceTaskCompleted
        {
            get
            {
                return SelectedMaintenanceTask != null
                && SelectedMaintenanceTaskScheduleDisplay != null
                && SelectedMaintenanceTask.DatesCompleted.Any(
                            a => a.Date == SelectedMaintenanceTaskScheduleDisplay.Date.Date
                        );
            }
            set
            {
                if (SelectedMaintenanceTask != null && SelectedMaintenanceTaskScheduleDisplay != null)
                {
                    if (value)
                    {
                        SelectedMaintenanceTask.AddDate(SelectedMaintenanceTaskScheduleDisplay.Date);
                    }
                    else
                    {
                        SelectedMaintenanceTask.RemoveDate(SelectedMaintenanceTaskScheduleDisplay.Date);
                    }
                }

                // These run even when no task or month is selected. The rebuild replaces every
                // UpdateStatus, so the completed flag on the grid is refreshed too.
                RaisePropertyChanged(ResourceStrings.GetString(-280722404));
                RebuildSchedule();
            }
        }

        /// <summary>
        /// Builds a fresh list on every read, with five assignee kinds in a fixed order. Labels
        /// come from UiLabelResolver for the current UI text.
        /// </summary>
        public List<AssignToTypeItem> SelectUserAssignToTypes
        {
            get
            {
                return new List<AssignToTypeItem>()
                {
                    new AssignToTypeItem()
                    {
                        Type = AssignToTypes.Person,
                        Text = UiLabelResolver.GetAssignToLabel(context.ProgramUI, AssignToTypes.Person, false)
                    },
                    new AssignToTypeItem()
                    {
                        Type = AssignToTypes.FieldServiceGroup,
                        Text = UiLabelResolver.GetAssignToLabel(context.ProgramUI, AssignToTypes.FieldServiceGroup, false)
                    },
                    new AssignToTypeItem()
                    {
                        Type = AssignToTypes.OtherGroup,
                        Text = UiLabelResolver.GetAssignToLabel(context.ProgramUI, AssignToTypes.OtherGroup, false)
                    },
                    new AssignToTypeItem()
                    {
                        Type = AssignToTypes.NeighborCongregation,
                        Text = UiLabelResolver.GetAssignToLabel(context.ProgramUI, AssignToTypes.NeighborCongregation, false)
                    },
                    new AssignToTypeItem()
                    {
                        Type = AssignToTypes.MyCongregation,
                        Text = UiLabelResolver.GetAssignToLabel(context.ProgramUI, AssignToTypes.MyCongregation, false)
                    }
                };
            }
        }

        private string selectUserViewTitle;

        public string SelectUserViewTitle
        {
            get { return selectUserViewTitle; }
            set
            {
                if (selectUserViewTitle != value)
                {
                    selectUserViewTitle = value;
                    RaisePropertyChanged(ResourceStrings.GetString(-280718978));
                }
            }
        }

        private List<SelectUserAssignment> selectUserList = new List<SelectUserAssignment>();

        /// <summary>
        /// Notifies only on a new reference. RefreshSelectUserList always assigns a new list, so
        /// every refresh notifies.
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
                    RaisePropertyChanged(ResourceStrings.GetString(-280695906));
                }
            }
        }

        private SelectUserAssignment selectedUser;

        public SelectUserAssignment SelectedUser
        {
            get { return selectedUser; }
            set
            {
                if (selectedUser != value)
                {
                    selectedUser = value;
                    RaisePropertyChanged(ResourceStrings.GetString(-280696804));
                }
            }
        }

        private string selectUserSearchText = string.Empty;

        /// <summary>
        /// Refreshing the view re-runs FilterSelectUser against the new text. The null check covers
        /// the time before the first RefreshSelectUserList creates the view.
        /// </summary>
        public string SelectUserSearchText
        {
            get { return selectUserSearchText; }
            set
            {
                if (selectUserSearchText == value)
                {
                    return;
                }

                selectUserSearchText = value;
                RaisePropertyChanged(ResourceStrings.GetString(-280696727));
                SelectUserListView?.Refresh();
            }
        }

        private ICollectionView selectUserListView;

        /// <summary>
        /// Replaced on each RefreshSelectUserList with the default view of the new list. The
        /// private setter raises no change notification.
        /// </summary>
        public ICollectionView SelectUserListView
        {
            get { return selectUserListView; }
            private set { selectUserListView = value; }
        }

        private string customUserName = string.Empty;

        public string CustomUserName
        {
            get { return customUserName; }
            set
            {
                if (customUserName != value)
                {
                    customUserName = value;
                    RaisePropertyChanged(ResourceStrings.GetString(-280719185));
                }
            }
        }

        private AssignToTypes selectedAssignToType;

        /// <summary>
        /// A real change rebuilds the candidate list for the new kind. Setting the value it already
        /// holds does nothing, so callers that need fresh candidates call RefreshSelectUserList
        /// themselves.
        /// </summary>
        public AssignToTypes SelectedAssignToType
        {
            get { return selectedAssignToType; }
            set
            {
                if (selectedAssignToType != value)
                {
                    selectedAssignToType = value;
                    RaisePropertyChanged(ResourceStrings.GetString(-280719174));
                    RaisePropertyChanged(ResourceStrings.GetString(-280700794));
                    RaisePropertyChanged(ResourceStrings.GetString(-280719105));
                    RefreshSelectUserList();
                }
            }
        }

        /// <summary>
        /// Always false. No free-text assignee kind is offered.
        /// </summary>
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
                return SelectedAssignToType == AssignToTypes.Person;
            }
        }

        /// <summary>
        /// True when a row is selected and at least one of its four assignee texts is non-blank.
        /// For example, a row with only QuaternaryText set still gives true.
        /// </summary>
        public bool CanSendEmail
        {
            get
            {
                if (SelectedMaintenanceTaskScheduleDisplay != null)
                {
                    return !(string.IsNullOrWhiteSpace(SelectedMaintenanceTaskScheduleDisplay?.PrimaryText ?? string.Empty)
                        && string.IsNullOrWhiteSpace(SelectedMaintenanceTaskScheduleDisplay?.SecondaryText ?? string.Empty)
                        && string.IsNullOrWhiteSpace(SelectedMaintenanceTaskScheduleDisplay?.TertiaryText ?? string.Empty)
                        && string.IsNullOrWhiteSpace(SelectedMaintenanceTaskScheduleDisplay?.QuaternaryText ?? string.Empty)
                        );
                }

                return false;
            }
        }

        /// <summary>
        /// Uses 0 as the task ID when no task is selected. It pairs that ID with the remembered
        /// month, not with the row object.
        /// </summary>
        public (int, DateTime) SelectedMaintenanceTaskIDAndDate
        {
            get
            {
                return (SelectedMaintenanceTask?.ID ?? 0, selectedDate);
            }
        }

        /// <summary>
        /// Rebuilds the grid as 36 monthly rows when today falls in year Y: January of Y-1 through
        /// December of Y+1. Each row gets the four slot assignees for the selected task and its
        /// completed flag. It then reselects the row matching selectedDate.
        /// </summary>
        public void RebuildSchedule()
        {
            // With no task, the collection is emptied in place and the row selection is dropped.
            // selectedDate is left as it was.
            if (!IsMaintenanceTaskSelected)
            {
                SelectedMaintenanceTaskSchedule.Clear();
                SelectedMaintenanceTaskScheduleDisplay = null;
                return;
            }

            var schedule = new ObservableCollection<UpdateStatus>();

            // Only the year of this value is used, so the day and month it lands on do not matter.
            var lastYear = DateTime.Now.Date.AddYears(-1);
            var month = new DateTime(lastYear.Year, 1, 1);

            // The bound is inclusive, so December of next year is the last row. It is recomputed
            // from DateTime.Now on every pass.
            while (month <= new DateTime(DateTime.Now.Date.AddYears(1).Year, 12, 1))
            {
                var monthDate = month.Date;

                // Each slot takes the first matching duty. Any other duty for the same month, task
                // and slot is not shown.
                Duty U1 = FindDuty(monthDate, DutyTypes.MaintenanceTaskU1);
                Duty U2 = FindDuty(monthDate, DutyTypes.MaintenanceTaskU2);
                Duty U3 = FindDuty(monthDate, DutyTypes.MaintenanceTaskU3);
                Duty U4 = FindDuty(monthDate, DutyTypes.MaintenanceTaskU4);

                schedule.Add(
                        new UpdateStatus()
                        {
                            Date = month,
                            DisplayDate = month.ToString(ResourceStrings.GetString(-280908459), context.ProgramLanguageCultureInfo),
                            PrimaryText = GetAssigneeName(U1),
                            SecondaryText = GetAssigneeName(U2),
                            TertiaryText = GetAssigneeName(U3),
                            QuaternaryText = GetAssigneeName(U4),
                            Completed = SelectedMaintenanceTask.DatesCompleted.Any(a => a.Date == monthDate)
                        }
                    );

                month = month.AddMonths(1);
            };

            // Assigning a new collection raises its notification. If no row matches selectedDate,
            // for example a remembered month outside the 36-month range, the row selection becomes
            // null.
            SelectedMaintenanceTaskSchedule = schedule;
            SelectedMaintenanceTaskScheduleDisplay = SelectedMaintenanceTaskSchedule.FirstOrDefault(IsSelectedScheduleDate);
        }

        /// <summary>
        /// A duty matches when its date part equals the month date, it has an assignee (a positive
        /// UserID or a non-empty NeighborCongregationID), it belongs to the selected task, and its
        /// type is the requested slot. Callers must ensure a task is selected.
        /// </summary>
        private Duty FindDuty(DateTime a, DutyTypes d)
        {
            return context.DutiesList.FirstOrDefault(
                                x => x.Date.Date == a.Date
                                && (x.UserID > 0 || !string.IsNullOrEmpty(x.NeighborCongregationID))
                                && x.MaintenanceTaskID == SelectedMaintenanceTask.ID
                                && x.Type == d
                            );
        }

        /// <summary>
        /// Turns a duty into display text according to its AssignTo kind. A null duty or an
        /// unlisted kind gives an empty string. MyCongregation ignores the duty's IDs and shows the
        /// current congregation's name.
        /// </summary>
        private string GetAssigneeName(Duty a)
        {
            if (a == null)
            {
                return string.Empty;
            }

            if (a.AssignTo == AssignToTypes.Person)
            {
                return context.GetPersonLabel(a.UserID, NameFormat.AssignToType, false);
            }

            if (a.AssignTo == AssignToTypes.FieldServiceGroup)
            {
                return context.GetFieldServiceGroupName(a.UserID);
            }

            if (a.AssignTo == AssignToTypes.OtherGroup)
            {
                return context.GetOtherGroupName(a.UserID);
            }

            if (a.AssignTo == AssignToTypes.NeighborCongregation)
            {
                return context.GetCongregationNameForAssignment(a.NeighborCongregationID, null);
            }

            if (a.AssignTo == AssignToTypes.MyCongregation)
            {
                return context.Congregation.Name;
            }

            return string.Empty;
        }

        /// <summary>
        /// Lists the candidates of the chosen kind, those who last held the selected task longest
        /// ago (or never) first.
        /// </summary>
        private void RefreshSelectUserList()
        {
            // Starts empty, so an assignee kind not handled below leaves the dialog with no
            // candidates.
            var users = new List<SelectUserAssignment>();
            if (SelectedAssignToType == AssignToTypes.Person)
            {
                // MatchesPersonIDOrID lets duties stored under either of a person's IDs count
                // toward that person's last-held date.
                users = context.PersonsListMaintenance.Select(p => new SelectUserAssignment { PersonID = p.ID, LegacyPersonID = p.LegacyPersonID, FirstName = p.FirstName, LastName = p.LastName, RecentThisAssignment = GetLastTaskDate(x => x.AssignTo == AssignToTypes.Person && p.MatchesPersonIDOrID(x.UserID)) }).ToList();
            }
            else if (SelectedAssignToType == AssignToTypes.FieldServiceGroup)
            {
                users = context.FieldServiceGroupsList.Select(g => new SelectUserAssignment { GroupID = g.ID, Name = g.Name, RecentThisAssignment = GetLastTaskDate(x => x.AssignTo == AssignToTypes.FieldServiceGroup && x.UserID == g.ID) }).ToList();
            }
            else if (SelectedAssignToType == AssignToTypes.OtherGroup)
            {
                users = context.OtherGroupsList.Select(g => new SelectUserAssignment { GroupID = g.ID, Name = g.Name, RecentThisAssignment = GetLastTaskDate(x => x.AssignTo == AssignToTypes.OtherGroup && x.UserID == g.ID) }).ToList();
            }
            else if (SelectedAssignToType == AssignToTypes.NeighborCongregation)
            {
                // The current congregation is left out here. It is offered under MyCongregation
                // instead.
                users = context.PublicSpeakerCongregationsList.Where(c => c.ID != context.Congregation.ID).Select(c => new SelectUserAssignment { NeighborCongregationID = c.ID, Name = c.Name, RecentThisAssignment = GetLastTaskDate(x => x.AssignTo == AssignToTypes.NeighborCongregation && x.NeighborCongregationID == c.ID) }).ToList();
            }
            else if (SelectedAssignToType == AssignToTypes.MyCongregation)
            {
                // A single entry. Its last-held date comes from any MyCongregation duty for this
                // task, whatever IDs that duty holds.
                users.Add(new SelectUserAssignment { NeighborCongregationID = context.Congregation.ID, Name = context.Congregation.Name, RecentThisAssignment = GetLastTaskDate(x => x.AssignTo == AssignToTypes.MyCongregation) });
            }

            // Ordering by a nullable date puts null first. Candidates who never held the task
            // therefore lead, followed by older dates before newer ones.
            SelectUserList = users.OrderBy(x => x.RecentThisAssignment).ToList();
            // A new list gets a new default view, so the filter has to be attached again after
            // every rebuild.
            SelectUserListView = System.Windows.Data.CollectionViewSource.GetDefaultView(SelectUserList);
            SelectUserListView.Filter = FilterSelectUser;
            SelectUserListView.Refresh();
        }

        /// <summary>
        /// Returns the latest date of a maintenance-type duty for the selected task that meets
        /// match, or null if there is none. With no task selected, the ID comparison against null
        /// fails, so the result is always null.
        /// </summary>
        private DateTime? GetLastTaskDate(Func<Duty, bool> match)
        {
            return context.DutiesList.Where(x => x.MaintenanceTaskID == SelectedMaintenanceTask?.ID && HelperMethods.IsMaintenanceDuty(x.Type) && match(x)).OrderByDescending(x => x.Date).FirstOrDefault()?.Date;
        }

        /// <summary>
        /// Items that are not SelectUserAssignment are hidden, and blank search text shows
        /// everything. Otherwise the match is a case-insensitive substring test against "first
        /// last", "last first" (each joined with the resource separator) and Name. For group or
        /// congregation entries, the null first and last names concatenate as empty strings.
        /// </summary>
        private bool FilterSelectUser(object a)
        {
            if (a is SelectUserAssignment assignment == false)
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(SelectUserSearchText))
            {
                return true;
            }

            var searchText = SelectUserSearchText.ToLower();
            var firstLast = (assignment.FirstName + ResourceStrings.GetString(-280913476) + assignment.LastName).ToLower();
            var lastFirst = (assignment.LastName + ResourceStrings.GetString(-280913476) + assignment.FirstName).ToLower();
            var name = (assignment.Name ?? string.Empty).ToLower();

            return firstLast.Contains(searchText) || lastFirst.Contains(searchText) || name.Contains(searchText);
        }

        /// <summary>
        /// Restores the dialog state from an existing duty. The list is refreshed explicitly
        /// because setting an unchanged kind does not refresh it. If no candidate matches the
        /// stored IDs, SelectedUser stays null.
        /// </summary>
        private void LoadDutySelection(Duty a)
        {
            if (a == null)
            {
                return;
            }

            SelectedAssignToType = a.AssignTo;

            RefreshSelectUserList();

            if (a.AssignTo == AssignToTypes.Person)
            {
                // A person duty may hold either the current or the legacy person ID, so both are
                // checked.
                SelectedUser = SelectUserList.FirstOrDefault(
                    x => x.PersonID == a.UserID || x.LegacyPersonID == a.UserID
                );
            }
            else if (a.AssignTo == AssignToTypes.FieldServiceGroup || a.AssignTo == AssignToTypes.OtherGroup)
            {
                SelectedUser = SelectUserList.FirstOrDefault(
                    x => x.GroupID == a.UserID
                );
            }
            else if (a.AssignTo == AssignToTypes.NeighborCongregation || a.AssignTo == AssignToTypes.MyCongregation)
            {
                SelectedUser = SelectUserList.FirstOrDefault(
                    x => x.NeighborCongregationID == a.NeighborCongregationID
                );
            }
        }

        /// <summary>
        /// Works out the assignee IDs from the dialog state and saves a new duty for the selected
        /// row and slot. It returns without saving when no candidate is chosen or both IDs end up
        /// empty. For example, a cleared Person selection falls through to the final else and saves
        /// nothing.
        /// </summary>
        private void SaveSelectedDuty(DutyTypes a)
        {
            var userId = 0;
            var congregationId = string.Empty;

            if (SelectedAssignToType == AssignToTypes.Person && SelectedUser != null)
            {
                userId = SelectedUser.PersonID;
            }
            else if (SelectedAssignToType == AssignToTypes.FieldServiceGroup || SelectedAssignToType == AssignToTypes.OtherGroup)
            {
                if (SelectedUser != null)
                {
                    userId = SelectedUser.GroupID;
                }
                else
                {
                    return;
                }
            }
            else if (SelectedAssignToType == AssignToTypes.NeighborCongregation && SelectedUser != null)
            {
                congregationId = SelectedUser.NeighborCongregationID;
            }
            else if (SelectedAssignToType == AssignToTypes.MyCongregation && SelectedUser != null)
            {
                // My-congregation duties store the own congregation ID in NeighborCongregationID.
                // That keeps them non-empty, so FindDuty still treats them as assigned.
                congregationId = context.Congregation.ID;
            }
            else
            {
                return;
            }

            if (userId == 0 && string.IsNullOrWhiteSpace(congregationId))
            {
                return;
            }

            // Every save gets a newly generated duty ID. SelectUser removes the duty it replaces
            // before calling this method.
            context.SaveDuty(
                new Duty()
                {
                    ID = context.GenerateUniqueDutyId(),
                    Date = SelectedMaintenanceTaskScheduleDisplay.Date,
                    Type = a,
                    UserID = userId,
                    NeighborCongregationID = congregationId,
                    MaintenanceTaskID = SelectedMaintenanceTask.ID,
                    AssignTo = SelectedAssignToType,
                },
                false
            );
        }

        /// <summary>
        /// Reports whether the dialog's choice differs from the existing duty. A null SelectedUser
        /// always compares as different for an existing duty. So confirming after ClearUser deletes
        /// the old duty, and SaveSelectedDuty then saves nothing, which leaves the slot empty.
        /// </summary>
        private bool HasSelectionChanged(Duty a)
        {
            if (a == null)
            {
                return SelectedUser != null;
            }

            if (a.AssignTo != SelectedAssignToType)
            {
                return true;
            }

            if (SelectedAssignToType == AssignToTypes.Person)
            {
                // Either of the person's IDs counts as the same person, which matches how
                // LoadDutySelection found them.
                return a.UserID != SelectedUser?.PersonID && a.UserID != SelectedUser?.LegacyPersonID;
            }

            if (SelectedAssignToType == AssignToTypes.FieldServiceGroup || SelectedAssignToType == AssignToTypes.OtherGroup)
            {
                return a.UserID != SelectedUser?.GroupID;
            }

            if (SelectedAssignToType == AssignToTypes.NeighborCongregation)
            {
                return a.NeighborCongregationID != SelectedUser?.NeighborCongregationID;
            }

            if (SelectedAssignToType == AssignToTypes.MyCongregation)
            {
                return SelectedUser == null || a.NeighborCongregationID != context.Congregation.ID;
            }

            return true;
        }

        /// <summary>
        /// Opens the assignee dialog for one slot of the selected row and, on OK, replaces the
        /// slot's duty if the choice changed. It relies on the CanSelectUser guards having ensured
        /// that a task and a row are selected.
        /// </summary>
        private void SelectUser(DutyTypes a)
        {
            DutyTypes dutyType = a;

            // For the Individual status, once four or more maintenance duties exist across all
            // tasks, no slot can be edited. This includes replacing an existing assignment.
            if (context.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.Individual
                && context.DutiesList.Count(
                        x => HelperMethods.IsMaintenanceDuty(x.Type)
                    ) >= 4)
            {
                new MessageDialog2(context.ProgramUI.FeatureAvailableInCongregationSilverOrGold)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog();
                return;
            }

            SelectUserViewTitle = context.ProgramUI.Maintenance;

            SelectUserSearchText = string.Empty;
            CustomUserName = string.Empty;

            SelectedUser = null;
            // If the kind was already Person, this setter does nothing. The next line therefore
            // refreshes the candidates explicitly.
            SelectedAssignToType = AssignToTypes.Person;

            RefreshSelectUserList();

            // Uses the same criteria as FindDuty, so the dialog starts from the assignee the grid
            // shows for this slot.
            var existingDuty = context.DutiesList.FirstOrDefault(
                    x =>
                    {
                        if (x.Date.Date == SelectedMaintenanceTaskScheduleDisplay.Date.Date)
                        {
                            if (x.UserID > 0 || !string.IsNullOrEmpty(x.NeighborCongregationID))
                            {
                                if (x.MaintenanceTaskID == SelectedMaintenanceTask.ID)
                                {
                                    return x.Type == dutyType;
                                }
                            }
                        }

                        return false;
                    });

            if (existingDuty != null)
            {
                LoadDutySelection(existingDuty);
            }

            var dialog = new SortableGridDialog()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };

            var result = dialog.ShowDialog();

            // Nothing is written on Cancel or when the choice matches the existing duty. The old
            // duty is deleted first so the slot holds at most the newly saved one.
            if (result.GetValueOrDefault() && HasSelectionChanged(existingDuty))
            {
                if (existingDuty != null)
                {
                    context.DeleteDutyById(existingDuty.ID);
                }

                SaveSelectedDuty(dutyType);
                RebuildSchedule();
            }

            // Clears the dialog state so the next slot starts fresh, even though the assignee kind
            // is kept.
            SelectedUser = null;
            CustomUserName = string.Empty;
        }

        /// <summary>
        /// Each command getter builds a new RelayCommand on every read.
        /// </summary>
        public ICommand OpenMaintenanceTaskCategories
        {
            get
            {
                return new RelayCommand(OpenCategories);
            }
        }

        /// <summary>
        /// Seeds the edit selection from the current category when one exists. Otherwise the
        /// previous edit target is kept.
        /// </summary>
        private void OpenCategories()
        {
            if (SelectedMaintenanceTaskCategory != null)
            {
                SelectedEditMaintenanceTaskCategory = SelectedMaintenanceTaskCategory;
            }

            var dialog = new CategoryListDialog()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };

            dialog.ShowDialog();
        }

        public ICommand NewMaintenanceTaskCategory
        {
            get
            {
                return new RelayCommand(CreateCategory, CanCreateCategory);
            }
        }

        private bool CanCreateCategory()
        {
            // An expired status disables editing no matter what the user's access rights are.
            return context.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired
            && context.UserAccess.ScheduleMaintenanceAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Saves a category with a placeholder name built around the localized Category label, then
        /// moves the list selection to it. If FindIndex returns -1, the index setter ignores it and
        /// the selection stays put.
        /// </summary>
        private void CreateCategory()
        {
            SelectedEditMaintenanceTaskCategory = new MaintenanceTaskCategory()
            {
                ID = context.NextCategoryId(),
                Name = ResourceStrings.GetString(-280926410) + context.ProgramUI.Category + ResourceStrings.GetString(-280926402),
            };

            context.SaveCategory(SelectedEditMaintenanceTaskCategory, false);

            SelectedMaintenanceTaskCategoryIndex = context.MaintenanceTaskCategoriesList.FindIndex(
                    a => a.ID == SelectedEditMaintenanceTaskCategory.ID
                );
        }

        public ICommand DeleteMaintenanceTaskCategory
        {
            get
            {
                return new RelayCommand(ConfirmDeleteCategory, CanDeleteCategory);
            }
        }

        /// <summary>
        /// Categories with ID 0 or below cannot be deleted.
        /// </summary>
        private bool CanDeleteCategory()
        {
            return SelectedEditMaintenanceTaskCategory != null
                && SelectedEditMaintenanceTaskCategory.ID > 0
                && context.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired
                && context.UserAccess.ScheduleMaintenanceAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Asks for confirmation before deleting the edited category, then resets the selection to
        /// the first category.
        /// </summary>
        private void ConfirmDeleteCategory()
        {
            if (
                new MessageDialog5(context.ProgramUI.WarningPermanentlyDeleteData, context.ProgramUI.AreYouAbsolutelySure)
                { Owner = Application.Current.MainWindow, DataContext = this }
                .ShowDialog().GetValueOrDefault()
            )
            {
                context.DeleteCategory(SelectedEditMaintenanceTaskCategory.ID);
                SelectedMaintenanceTaskCategoryIndex = 0;

                // If the index was already 0 the setter raises nothing, so the task list is
                // refreshed explicitly.
                RaisePropertyChanged(ResourceStrings.GetString(-280722115));
            }
        }

        /// <summary>
        /// Creating a task needs a selected category, because the new task takes that category's
        /// ID.
        /// </summary>
        public ICommand NewMaintenanceTask
        {
            get
            {
                return new RelayCommand(
                    CreateTask,
                    () => { return SelectedMaintenanceTaskCategory != null && context.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired
                        && context.UserAccess.ScheduleMaintenanceAccess == ViewAccessTypes.Edit; }
                );
            }
        }

        private void CreateTask()
        {
            // For the Individual status, only one task may exist in total.
            if (context.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.Individual && context.MaintenanceTasksList.Count >= 1)
            {
                new MessageDialog2(context.ProgramUI.FeatureAvailableInCongregationSilverOrGold)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog();
                return;
            }

            // Selecting the new task before saving it rebuilds the grid for it right away, with
            // all slots empty.
            SelectedMaintenanceTask = new MaintenanceTask()
            {
                ID = context.NextTaskId(),
                Name = ResourceStrings.GetString(-280926410) + context.ProgramUI.Name + ResourceStrings.GetString(-280926402),
                CategoryID = SelectedMaintenanceTaskCategory.ID,
            };

            context.SaveTask(SelectedMaintenanceTask, false);

            RaisePropertyChanged(ResourceStrings.GetString(-280722115));
        }

        public ICommand DeleteMaintenanceTask
        {
            get
            {
                return new RelayCommand(ConfirmDeleteTask, CanDeleteTask);
            }
        }

        private bool CanDeleteTask()
        {
            return SelectedMaintenanceTask != null
                && context.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired
                && context.UserAccess.ScheduleMaintenanceAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// After confirmation the task is deleted. Clearing the selection then empties the grid
        /// through RebuildSchedule.
        /// </summary>
        private void ConfirmDeleteTask()
        {
            if (
                new MessageDialog5(context.ProgramUI.WarningPermanentlyDeleteData, context.ProgramUI.AreYouAbsolutelySure)
                { Owner = Application.Current.MainWindow, DataContext = this }
                .ShowDialog().GetValueOrDefault()
            )
            {
                context.DeleteTask(SelectedMaintenanceTask.ID);
                SelectedMaintenanceTask = null;

                RaisePropertyChanged(ResourceStrings.GetString(-280722115));
            }
        }

        /// <summary>
        /// The four slot commands share the same guard and differ only in the DutyTypes value
        /// passed to SelectUser.
        /// </summary>
        public ICommand SelectUser1
        {
            get
            {
                return new RelayCommand(SelectUserForSlot1, CanSelectUser1);
            }
        }

        private bool CanSelectUser1()
        {
            return SelectedMaintenanceTask != null && SelectedMaintenanceTaskScheduleDisplay != null && context.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired
                        && context.UserAccess.ScheduleMaintenanceAccess == ViewAccessTypes.Edit;
        }

        private void SelectUserForSlot1()
        {
            SelectUser(DutyTypes.MaintenanceTaskU1);
        }

        public ICommand SelectUser2
        {
            get
            {
                return new RelayCommand(SelectUserForSlot2, CanSelectUser2);
            }
        }

        private bool CanSelectUser2()
        {
            return SelectedMaintenanceTask != null && SelectedMaintenanceTaskScheduleDisplay != null && context.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired
                        && context.UserAccess.ScheduleMaintenanceAccess == ViewAccessTypes.Edit;
        }

        private void SelectUserForSlot2()
        {
            SelectUser(DutyTypes.MaintenanceTaskU2);
        }

        public ICommand SelectUser3
        {
            get
            {
                return new RelayCommand(SelectUserForSlot3, CanSelectUser3);
            }
        }

        private bool CanSelectUser3()
        {
            return SelectedMaintenanceTask != null && SelectedMaintenanceTaskScheduleDisplay != null && context.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired
                        && context.UserAccess.ScheduleMaintenanceAccess == ViewAccessTypes.Edit;
        }

        private void SelectUserForSlot3()
        {
            SelectUser(DutyTypes.MaintenanceTaskU3);
        }

        public ICommand SelectUser4
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        SelectUser(DutyTypes.MaintenanceTaskU4);
                    },
                    CanSelectUser4
                );
            }
        }

        private bool CanSelectUser4()
        {
            return SelectedMaintenanceTask != null && SelectedMaintenanceTaskScheduleDisplay != null && context.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired
                        && context.UserAccess.ScheduleMaintenanceAccess == ViewAccessTypes.Edit;
        }

        public ICommand ClearSelectedUser
        {
            get
            {
                return new RelayCommand(ClearUser, CanClearSelectedUser);
            }
        }

        private bool CanClearSelectedUser()
        {
            return SelectedUser != null;
        }

        /// <summary>
        /// Only the dialog state changes here. The stored duty is removed later, when the dialog is
        /// confirmed and HasSelectionChanged reports the difference.
        /// </summary>
        private void ClearUser()
        {
            SelectedUser = null;
            CustomUserName = string.Empty;
        }

        /// <summary>
        /// When no category is selected the comparison is against null, so no task matches.
        /// </summary>
        private bool IsInSelectedCategory(MaintenanceTask a)
        {
            return a.CategoryID == SelectedMaintenanceTaskCategory?.ID;
        }

        private bool IsSelectedTaskCategory(MaintenanceTaskCategory a)
        {
            return a.ID == SelectedMaintenanceTask?.CategoryID;
        }

        /// <summary>
        /// Compares date parts only, so a time of day stored on either side does not stop the row
        /// from being reselected.
        /// </summary>
        private bool IsSelectedScheduleDate(UpdateStatus a)
        {
            return a.Date.Date == selectedDate.Date;
        }
    }
}
