/*
 * Backs the maintenance scheduling screens. A category chosen by index filters the task list, and
 * picking a task builds a month-by-month schedule that shows up to four assignees per month and
 * whether that month is marked done. Task, category and duty data live in the shared
 * NWSDataObject; this class holds the selections, plus the remembered month in _selectedDate,
 * which survives each rebuild. Commands add or delete categories and tasks. For each of the four
 * slots a command opens a modal dialog bound to this same object, then replaces that slot's duty
 * and rebuilds the schedule.
 */
using MicroMvvm;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.OtherViews;
using NWS_Desktop.Views.ScheduleViews;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace NWS_Desktop.ViewModels.ScheduleViewModels
{
    /// <summary>
    /// Computed properties have no backing field, so every setter that changes an input also raises
    /// the names of the values derived from it.
    /// </summary>
    public class MaintenanceViewModel : ObservableObject
    {
        /// <summary>
        /// File helpers bound to the same data store, created once in the constructor.
        /// </summary>
        private readonly FileWriter FileWriter;
        private readonly FileReader FileReader;

        /// <summary>
        /// Shared data store passed in by the caller; every category, task, duty and name lookup in
        /// this class reads from it or writes to it.
        /// </summary>
        private readonly NWSDataObject _nwsDataObject;
        private MaintenanceTaskCategory _selectedEditMaintenanceTaskCategory;
        private int _selectedMaintenanceTaskCategoryIndex;
        private MaintenanceTask _selectedMaintenanceTask;

        /// <summary>
        /// The schedule entry for the month in focus: one item of SelectedMaintenanceTaskSchedule,
        /// or null.
        /// </summary>
        private UpdateStatus _selectedMaintenanceTaskScheduleDisplay;
        /// <summary>
        /// Month the schedule keeps in focus, starting at the first day of the current month. It is
        /// updated only when a non-null entry is selected, so it outlasts a rebuild that clears the
        /// selection and lets the next rebuild pick the same month again.
        /// </summary>
        private DateTime _selectedDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);

        /// <summary>
        /// Position in the assign-to choice list. It is cast straight to AssignToTypes, so 0 means
        /// the enum member with value 0, and the list order must follow the enum values.
        /// </summary>
        private int _selectedAssignToTypeIndex = 0;
        /// <summary>
        /// Pickers for the assignable kinds; only the one that matches SelectedAssignToType is read
        /// when a duty is saved or compared.
        /// </summary>
        private Person _selectedPerson;
        private FieldServiceGroup _selectedFieldServiceGroup;
        private OtherGroup _selectedOtherGroup;
        private PublicSpeakerCongregation _selectedNeighborCongregation;

        /// <summary>
        /// No selection is made here, so the schedule collection stays empty until a task is
        /// chosen.
        /// </summary>
        public MaintenanceViewModel(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;

            FileWriter = new FileWriter(_nwsDataObject);
            FileReader = new FileReader(_nwsDataObject);
        }

        #region Properties

        /// <summary>
        /// Category under edit in the categories dialog. It is separate from the index-based
        /// selection, so editing it does not change which tasks are listed.
        /// </summary>
        public MaintenanceTaskCategory SelectedEditMaintenanceTaskCategory
        {
            get => _selectedEditMaintenanceTaskCategory;
            set
            {
                if (_selectedEditMaintenanceTaskCategory != value)
                {
                    _selectedEditMaintenanceTaskCategory = value;
                    RaisePropertyChanged(nameof(SelectedEditMaintenanceTaskCategory));
                }
            }
        }

        public int SelectedMaintenanceTaskCategoryIndex
        {
            get => _selectedMaintenanceTaskCategoryIndex;
            set
            {
                // Negative values are dropped, so a list control that reports -1 while it is
                // cleared leaves the last category in place. The names raised after the index are
                // all computed from it and would otherwise show stale values.
                if (_selectedMaintenanceTaskCategoryIndex != value && value >= 0)
                {
                    _selectedMaintenanceTaskCategoryIndex = value;
                    RaisePropertyChanged(nameof(SelectedMaintenanceTaskCategoryIndex));
                    RaisePropertyChanged(nameof(SelectedMaintenanceTaskCategory));
                    RaisePropertyChanged(nameof(IsMaintenanceTaskCategorySelected));
                    RaisePropertyChanged(nameof(MaintenanceTaskListByCategory));
                }
            }
        }

        public MaintenanceTaskCategory SelectedMaintenanceTaskCategory
        {
            // ElementAtOrDefault turns an index past the end, such as 0 on an empty category list,
            // into null instead of throwing.
            get => _nwsDataObject.MaintenanceTaskCategoriesList.ElementAtOrDefault(SelectedMaintenanceTaskCategoryIndex);
        }

        /// <summary>
        /// A category with an ID of 0 or less does not count as selected, even when it exists in
        /// the list.
        /// </summary>
        public bool IsMaintenanceTaskCategorySelected => SelectedMaintenanceTaskCategory != null && SelectedMaintenanceTaskCategory.ID > 0;

        /// <summary>
        /// Filtered and sorted afresh on each read, so code that adds, deletes or moves a task must
        /// raise this name for bound lists to update.
        /// </summary>
        public List<MaintenanceTask> MaintenanceTaskListByCategory => _nwsDataObject.MaintenanceTasksList.Where(x => x.CategoryID == SelectedMaintenanceTaskCategory?.ID).OrderBy(x => x.Name).ToList();

        public MaintenanceTask SelectedMaintenanceTask
        {
            get => _selectedMaintenanceTask;
            set
            {
                // Changing the task also rebuilds the month schedule. Setting null clears it
                // through the early exit in SetSelectedMaintenanceTaskSchedule.
                if (_selectedMaintenanceTask != value)
                {
                    _selectedMaintenanceTask = value;
                    RaisePropertyChanged(nameof(SelectedMaintenanceTask));
                    RaisePropertyChanged(nameof(IsMaintenanceTaskSelected));
                    RaisePropertyChanged(nameof(SelectedMaintenanceTaskMaintenanceTaskCategory));
                    SetSelectedMaintenanceTaskSchedule();
                }
            }
        }

        public bool IsMaintenanceTaskSelected => SelectedMaintenanceTask != null;

        public MaintenanceTaskCategory SelectedMaintenanceTaskMaintenanceTaskCategory
        {
            // Returns the first category whose ID equals the selected task's CategoryID.
            get => _nwsDataObject.MaintenanceTaskCategoriesList.FirstOrDefault(x => x.ID == SelectedMaintenanceTask?.CategoryID);
            set
            {
                // Moving a task writes its CategoryID directly and then refreshes the filtered
                // list, so a moved task drops out of the list for the category shown by index.
                if (SelectedMaintenanceTask != null && value.ID != SelectedMaintenanceTask.CategoryID)
                {
                    SelectedMaintenanceTask.CategoryID = value.ID;
                    RaisePropertyChanged(nameof(SelectedMaintenanceTaskMaintenanceTaskCategory));
                    RaisePropertyChanged(nameof(MaintenanceTaskListByCategory));
                }
            }
        }

        /// <summary>
        /// One entry per month for the selected task. Each rebuild replaces it as a whole rather
        /// than editing it item by item; the only in-place change is the Clear when no task is
        /// selected.
        /// </summary>
        private ObservableCollection<UpdateStatus> _selectedMaintenanceTaskSchedule = new ObservableCollection<UpdateStatus>();
        public ObservableCollection<UpdateStatus> SelectedMaintenanceTaskSchedule
        {
            get => _selectedMaintenanceTaskSchedule;
            set
            {
                if (_selectedMaintenanceTaskSchedule != value)
                {
                    _selectedMaintenanceTaskSchedule = value;
                    RaisePropertyChanged(nameof(SelectedMaintenanceTaskSchedule));
                }
            }
        }

        public UpdateStatus SelectedMaintenanceTaskScheduleDisplay
        {
            get => _selectedMaintenanceTaskScheduleDisplay;
            set
            {
                // Each rebuild creates new entry objects, so reselecting the same month still
                // passes this reference check and refreshes every dependent name.
                if (_selectedMaintenanceTaskScheduleDisplay != value)
                {
                    _selectedMaintenanceTaskScheduleDisplay = value;
                    RaisePropertyChanged(nameof(SelectedMaintenanceTaskScheduleDisplay));
                    RaisePropertyChanged(nameof(IsSelectedMaintenanceTaskScheduleDisplaySelected));
                    RaisePropertyChanged(nameof(SelectedMaintenanceTaskCompleted));
                    RaisePropertyChanged(nameof(CanSendEmail));

                    if (value != null)
                    {
                        _selectedDate = value.Date;
                    }

                    // Raised after _selectedDate is stored, so readers of the tuple see the new
                    // month.
                    RaisePropertyChanged(nameof(SelectedMaintenanceTaskIDAndDate));
                }
            }
        }

        public bool IsSelectedMaintenanceTaskScheduleDisplaySelected => _selectedMaintenanceTaskScheduleDisplay != null;

        public bool SelectedMaintenanceTaskCompleted
        {
            // True only when a task and a month entry are both selected and the task's completed
            // dates hold one whose Date equals the entry's day, which is the first of that month.
            get => SelectedMaintenanceTask != null && SelectedMaintenanceTaskScheduleDisplay != null && SelectedMaintenanceTask.DatesCompleted.Any(x => x.Date == SelectedMaintenanceTaskScheduleDisplay.Date.Date);
            set
            {
                // With no task or entry nothing is stored, but the notice and the rebuild still
                // run, so a bound check box returns to the computed false.
                if (SelectedMaintenanceTask != null && SelectedMaintenanceTaskScheduleDisplay != null)
                {
                    if (value) SelectedMaintenanceTask.AddDate(SelectedMaintenanceTaskScheduleDisplay.Date);
                    else SelectedMaintenanceTask.RemoveDate(SelectedMaintenanceTaskScheduleDisplay.Date);
                }

                RaisePropertyChanged(nameof(SelectedMaintenanceTaskCompleted));
                // The rebuild makes the Completed flag of the month entry match the stored dates,
                // then reselects the month from _selectedDate.
                SetSelectedMaintenanceTaskSchedule();
            }
        }

        public int SelectedAssignToTypeIndex
        {
            get => _selectedAssignToTypeIndex;
            set
            {
                // Negative values are ignored, as with the category index. After a change, both
                // the index and its enum view are raised.
                if (_selectedAssignToTypeIndex != value && value >= 0)
                {
                    _selectedAssignToTypeIndex = value;
                    RaisePropertyChanged(nameof(SelectedAssignToTypeIndex));
                    RaisePropertyChanged(nameof(SelectedAssignToType));
                }
            }
        }

        /// <summary>
        /// Example: index 2 yields the member whose value is 2. An index outside the enum's defined
        /// values still casts without error.
        /// </summary>
        public AssignToTypes SelectedAssignToType => (AssignToTypes)SelectedAssignToTypeIndex;

        public Person SelectedPerson
        {
            get => _selectedPerson;
            set
            {
                if (_selectedPerson != value)
                {
                    _selectedPerson = value;
                    RaisePropertyChanged(nameof(SelectedPerson));
                }
            }
        }

        public FieldServiceGroup SelectedFieldServiceGroup
        {
            get => _selectedFieldServiceGroup;
            set
            {
                if (_selectedFieldServiceGroup != value)
                {
                    _selectedFieldServiceGroup = value;
                    RaisePropertyChanged(nameof(SelectedFieldServiceGroup));
                }
            }
        }

        public OtherGroup SelectedOtherGroup
        {
            get => _selectedOtherGroup;
            set
            {
                if (_selectedOtherGroup != value)
                {
                    _selectedOtherGroup = value;
                    RaisePropertyChanged(nameof(SelectedOtherGroup));
                }
            }
        }

        public PublicSpeakerCongregation SelectedNeighborCongregation
        {
            get => _selectedNeighborCongregation;
            set
            {
                if (_selectedNeighborCongregation != value)
                {
                    _selectedNeighborCongregation = value;
                    RaisePropertyChanged(nameof(SelectedNeighborCongregation));
                }
            }
        }

        public bool CanSendEmail
        {
            // Any of the four name texts being non-blank enables sending. With no entry selected,
            // each operand falls back to the empty string, so the result is false.
            get => !string.IsNullOrWhiteSpace(SelectedMaintenanceTaskScheduleDisplay?.PrimaryText ?? "")
                || !string.IsNullOrWhiteSpace(SelectedMaintenanceTaskScheduleDisplay?.SecondaryText ?? "")
                || !string.IsNullOrWhiteSpace(SelectedMaintenanceTaskScheduleDisplay?.TertiaryText ?? "")
                || !string.IsNullOrWhiteSpace(SelectedMaintenanceTaskScheduleDisplay?.QuaternaryText ?? "");
        }

        /// <summary>
        /// Pairs the task ID (0 when no task is selected) with the remembered month rather than
        /// with the selected entry, so the month survives a cleared selection.
        /// </summary>
        public (int, DateTime) SelectedMaintenanceTaskIDAndDate => (SelectedMaintenanceTask?.ID ?? 0, _selectedDate);

        #endregion Properties

        /// <summary>
        /// Builds one UpdateStatus per month for the selected task, then reselects the month held
        /// in _selectedDate; the selection is null when that month lies outside the range. It is
        /// called after every change that can alter the task's duties or completion.
        /// </summary>
        public void SetSelectedMaintenanceTaskSchedule()
        {
            // If no maintenance task is selected, clear data and return.
            if (!IsMaintenanceTaskSelected)
            {
                SelectedMaintenanceTaskSchedule.Clear();
                SelectedMaintenanceTaskScheduleDisplay = null;
                return;
            }

            ObservableCollection<UpdateStatus> selectedDisplayList = new ObservableCollection<UpdateStatus>();

            // Start at beginning of last year, to end of next year
            for (DateTime date = new DateTime(DateTime.Now.Date.AddYears(-1).Year, 1, 1);
                date <= new DateTime(DateTime.Now.Date.AddYears(1).Year, 12, 1);
                date = date.AddMonths(1))
            {
                // One lookup per slot: the first duty for this task, slot type and exact day that
                // names either a user ID above 0 or a non-empty neighbor congregation ID. Loop
                // dates are first days, so only duties dated on the first of a month show up, and
                // a duty with neither reference is skipped.
                Duty dutyU1 = _nwsDataObject.DutiesList
                    .FirstOrDefault(x => x.Date.Date == date.Date
                    && (x.UserID > 0 || !string.IsNullOrEmpty(x.NeighborCongregationID))
                    && x.MaintenanceTaskID == SelectedMaintenanceTask.ID
                    && x.Type == DutyTypes.MaintenanceTaskU1);

                Duty dutyU2 = _nwsDataObject.DutiesList
                    .FirstOrDefault(x => x.Date.Date == date.Date
                    && (x.UserID > 0 || !string.IsNullOrEmpty(x.NeighborCongregationID))
                    && x.MaintenanceTaskID == SelectedMaintenanceTask.ID
                    && x.Type == DutyTypes.MaintenanceTaskU2);

                Duty dutyU3 = _nwsDataObject.DutiesList
                    .FirstOrDefault(x => x.Date.Date == date.Date
                    && (x.UserID > 0 || !string.IsNullOrEmpty(x.NeighborCongregationID))
                    && x.MaintenanceTaskID == SelectedMaintenanceTask.ID
                    && x.Type == DutyTypes.MaintenanceTaskU3);

                Duty dutyU4 = _nwsDataObject.DutiesList
                    .FirstOrDefault(x => x.Date.Date == date.Date
                    && (x.UserID > 0 || !string.IsNullOrEmpty(x.NeighborCongregationID))
                    && x.MaintenanceTaskID == SelectedMaintenanceTask.ID
                    && x.Type == DutyTypes.MaintenanceTaskU4);

                // A slot with no duty, or with an assignment kind not handled below, keeps the
                // empty string; for that slot CanSendEmail then stays false.
                string user1Name = "";
                string user2Name = "";
                string user3Name = "";
                string user4Name = "";

                // Turns the duty into a display name by its assignment kind. Person and both group
                // kinds use UserID, and the neighbor kind uses NeighborCongregationID. The
                // own-congregation kind ignores both IDs and shows the congregation's name. The
                // blocks that follow repeat this for slots two to four.
                if (dutyU1 != null)
                {
                    if (dutyU1.AssignTo == AssignToTypes.Person)
                    {
                        user1Name = _nwsDataObject.GetPersonName(dutyU1.UserID, NameFormats.DisplayName);
                    }
                    else if (dutyU1.AssignTo == AssignToTypes.FieldServiceGroup)
                    {
                        user1Name = _nwsDataObject.GetFieldServiceGroupName(dutyU1.UserID);
                    }
                    else if (dutyU1.AssignTo == AssignToTypes.OtherGroup)
                    {
                        user1Name = _nwsDataObject.GetOtherGroupName(dutyU1.UserID);
                    }
                    else if (dutyU1.AssignTo == AssignToTypes.NeighborCongregation)
                    {
                        user1Name = _nwsDataObject.GetPublicSpeakerCongregationName(dutyU1.NeighborCongregationID);
                    }
                    else if (dutyU1.AssignTo == AssignToTypes.MyCongregation)
                    {
                        user1Name = _nwsDataObject.Congregation.Name;
                    }
                }

                if (dutyU2 != null)
                {
                    if (dutyU2.AssignTo == AssignToTypes.Person)
                    {
                        user2Name = _nwsDataObject.GetPersonName(dutyU2.UserID, NameFormats.DisplayName);
                    }
                    else if (dutyU2.AssignTo == AssignToTypes.FieldServiceGroup)
                    {
                        user2Name = _nwsDataObject.GetFieldServiceGroupName(dutyU2.UserID);
                    }
                    else if (dutyU2.AssignTo == AssignToTypes.OtherGroup)
                    {
                        user2Name = _nwsDataObject.GetOtherGroupName(dutyU2.UserID);
                    }
                    else if (dutyU2.AssignTo == AssignToTypes.NeighborCongregation)
                    {
                        user2Name = _nwsDataObject.GetPublicSpeakerCongregationName(dutyU2.NeighborCongregationID);
                    }
                    else if (dutyU2.AssignTo == AssignToTypes.MyCongregation)
                    {
                        user2Name = _nwsDataObject.Congregation.Name;
                    }
                }

                if (dutyU3 != null)
                {
                    if (dutyU3.AssignTo == AssignToTypes.Person)
                    {
                        user3Name = _nwsDataObject.GetPersonName(dutyU3.UserID, NameFormats.DisplayName);
                    }
                    else if (dutyU3.AssignTo == AssignToTypes.FieldServiceGroup)
                    {
                        user3Name = _nwsDataObject.GetFieldServiceGroupName(dutyU3.UserID);
                    }
                    else if (dutyU3.AssignTo == AssignToTypes.OtherGroup)
                    {
                        user3Name = _nwsDataObject.GetOtherGroupName(dutyU3.UserID);
                    }
                    else if (dutyU3.AssignTo == AssignToTypes.NeighborCongregation)
                    {
                        user3Name = _nwsDataObject.GetPublicSpeakerCongregationName(dutyU3.NeighborCongregationID);
                    }
                    else if (dutyU3.AssignTo == AssignToTypes.MyCongregation)
                    {
                        user3Name = _nwsDataObject.Congregation.Name;
                    }
                }

                if (dutyU4 != null)
                {
                    if (dutyU4.AssignTo == AssignToTypes.Person)
                    {
                        user4Name = _nwsDataObject.GetPersonName(dutyU4.UserID, NameFormats.DisplayName);
                    }
                    else if (dutyU4.AssignTo == AssignToTypes.FieldServiceGroup)
                    {
                        user4Name = _nwsDataObject.GetFieldServiceGroupName(dutyU4.UserID);
                    }
                    else if (dutyU4.AssignTo == AssignToTypes.OtherGroup)
                    {
                        user4Name = _nwsDataObject.GetOtherGroupName(dutyU4.UserID);
                    }
                    else if (dutyU4.AssignTo == AssignToTypes.NeighborCongregation)
                    {
                        user4Name = _nwsDataObject.GetPublicSpeakerCongregationName(dutyU4.NeighborCongregationID);
                    }
                    else if (dutyU4.AssignTo == AssignToTypes.MyCongregation)
                    {
                        user4Name = _nwsDataObject.Congregation.Name;
                    }
                }

                // The month name and year are formatted with the program's language culture.
                // Completed uses the same day comparison as SelectedMaintenanceTaskCompleted.
                selectedDisplayList.Add(new UpdateStatus
                {
                    Date = date,
                    DisplayDate = date.ToString("MMMM yyyy", _nwsDataObject.ProgramLanguageCultureInfo),
                    PrimaryText = user1Name,
                    SecondaryText = user2Name,
                    TertiaryText = user3Name,
                    QuaternaryText = user4Name,
                    Completed = SelectedMaintenanceTask.DatesCompleted.Any(x => x.Date == date.Date)
                });
            }

            // Replacing the collection through the setter raises one change notice instead of one
            // per added item.
            SelectedMaintenanceTaskSchedule = selectedDisplayList;

            // Assigning a new entry object triggers the selection setter, which refreshes the
            // completion flag, the email state and the tuple for the rebuilt data.
            SelectedMaintenanceTaskScheduleDisplay = SelectedMaintenanceTaskSchedule.FirstOrDefault(x => x.Date.Date == _selectedDate.Date);
        }

        #region Helper

        /// <summary>
        /// Preloads the picker that matches the duty's assignment kind, so the dialog opens showing
        /// the current assignee. An ID that no longer resolves leaves that picker null. The
        /// own-congregation kind has no picker and sets nothing.
        /// </summary>
        private void SetExistingSelectedUser(Duty duty)
        {
            if (duty == null)
            {
                return;
            }

            if (duty.AssignTo == AssignToTypes.Person)
            {
                SelectedPerson = _nwsDataObject.PersonsList.FirstOrDefault(x => x.PersonID == duty.UserID);
            }
            else if (duty.AssignTo == AssignToTypes.FieldServiceGroup)
            {
                SelectedFieldServiceGroup = _nwsDataObject.FieldServiceGroupsList.FirstOrDefault(x => x.ID == duty.UserID);
            }
            else if (duty.AssignTo == AssignToTypes.OtherGroup)
            {
                SelectedOtherGroup = _nwsDataObject.OtherGroupsList.FirstOrDefault(x => x.ID == duty.UserID);
            }
            else if (duty.AssignTo == AssignToTypes.NeighborCongregation)
            {
                // Neighbor congregations are looked up in the list that also contains the own
                // congregation.
                SelectedNeighborCongregation = _nwsDataObject.PublicSpeakerCongregationsWithSelf.FirstOrDefault(x => x.ID == duty.NeighborCongregationID);
            }
        }

        /// <summary>
        /// Creates a duty for the selected task and month in the given slot, using the picker that
        /// matches SelectedAssignToType. Callers make sure a task and a month entry are selected,
        /// because both are dereferenced here.
        /// </summary>
        private void AddNewSelectUserDuty(DutyTypes dutyType)
        {
            int userID = 0;
            string congregationID = string.Empty;

            // Each branch also requires its picker to be set; a chosen kind with an empty picker
            // falls through to the final else and adds nothing. Person and group kinds fill
            // userID, and the congregation kinds fill congregationID.
            if (SelectedAssignToType == AssignToTypes.Person && SelectedPerson != null)
            {
                userID = SelectedPerson.PersonID;
            }
            else if (SelectedAssignToType == AssignToTypes.FieldServiceGroup && SelectedFieldServiceGroup != null)
            {
                userID = SelectedFieldServiceGroup.ID;
            }
            else if (SelectedAssignToType == AssignToTypes.OtherGroup && SelectedOtherGroup != null)
            {
                userID = SelectedOtherGroup.ID;
            }
            else if (SelectedAssignToType == AssignToTypes.NeighborCongregation && SelectedNeighborCongregation != null)
            {
                congregationID = SelectedNeighborCongregation.ID;
            }
            else if (SelectedAssignToType == AssignToTypes.MyCongregation)
            {
                congregationID = _nwsDataObject.Congregation.ID;
            }
            else // None was selected so do nothing
            {
                return;
            }

            // Catches a picked item whose ID is 0 or blank, so no duty is stored without a
            // reference; this matches the filter the schedule uses to find assigned duties.
            if (userID == 0 && string.IsNullOrWhiteSpace(congregationID))
            {
                return;
            }

            // The new duty takes the next free duty ID and the month entry's date, which is the
            // first of the month, so the schedule lookup finds it again.
            _nwsDataObject.AddUpdateDuty(new Duty
            {
                ID = _nwsDataObject.DutyNextID(),
                Date = SelectedMaintenanceTaskScheduleDisplay.Date,
                Type = dutyType,
                UserID = userID,
                NeighborCongregationID = congregationID,
                MaintenanceTaskID = SelectedMaintenanceTask.ID,
                AssignTo = SelectedAssignToType,
            }, false);
        }

        /// <summary>
        /// Decides whether the dialog result should replace the slot's duty. With no existing duty,
        /// any confirmed dialog counts as a change, and whether a duty is actually added is left to
        /// the checks in AddNewSelectUserDuty.
        /// </summary>
        private bool HasUserChanged(Duty duty)
        {
            if (duty == null)
            {
                return true;
            }

            // An assignment type that differs from the duty's always counts as a change. Otherwise
            // only the picker for the current assignment type is compared. If that picker is
            // empty, the lifted comparison with null gives true.
            if (duty.AssignTo != SelectedAssignToType)
            {
                return true;
            }

            if (SelectedAssignToType == AssignToTypes.Person)
            {
                return duty.UserID != SelectedPerson?.PersonID;
            }
            else if (SelectedAssignToType == AssignToTypes.FieldServiceGroup)
            {
                return duty.UserID != SelectedFieldServiceGroup?.ID;
            }
            else if (SelectedAssignToType == AssignToTypes.OtherGroup)
            {
                return duty.UserID != SelectedOtherGroup?.ID;
            }
            else
            {
                // Covers both congregation kinds. For the own-congregation kind, the neighbor
                // picker stays null after the reset in the slot commands, so a confirmed dialog
                // counts as a change and the duty is deleted and added again with the same data.
                return duty.NeighborCongregationID != SelectedNeighborCongregation?.ID;
            }
        }

        #endregion Helper

        #region ICommands

        /// <summary>
        /// Each read builds a new RelayCommand around the execute method and, for most commands
        /// below, a can-execute check.
        /// </summary>
        public ICommand OpenMaintenanceTaskCategories
        {
            get { return new RelayCommand(OpenMaintenanceTaskCategoriesExecute); }
        }

        /// <summary>
        /// Copies the list selection into the edit selection before opening the categories dialog,
        /// which binds to this same object and blocks until it is closed.
        /// </summary>
        private void OpenMaintenanceTaskCategoriesExecute()
        {
            if (SelectedMaintenanceTaskCategory != null)
            {
                SelectedEditMaintenanceTaskCategory = SelectedMaintenanceTaskCategory;
            }

            MaintenanceTaskCategoriesView maintenanceTaskCategoriesView = new MaintenanceTaskCategoriesView()
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this
            };

            maintenanceTaskCategoriesView.ShowDialog();
        }

        public ICommand NewMaintenanceTaskCategory
        {
            get { return new RelayCommand(NewMaintenanceTaskCategoryExecute, CanNewMaintenanceTaskCategoryExecute); }
        }

        private bool CanNewMaintenanceTaskCategoryExecute()
        {
            // Creating categories needs a program status other than expired and edit access to the
            // maintenance schedule; the other editing commands repeat these two checks.
            return _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired
                && _nwsDataObject.UserAccess.ScheduleMaintenanceAccess == ViewAccessTypes.Edit;
        }

        private void NewMaintenanceTaskCategoryExecute()
        {
            // Adds a category with the next ID and a bracketed placeholder name taken from the UI
            // texts.
            SelectedEditMaintenanceTaskCategory = new MaintenanceTaskCategory
            {
                ID = _nwsDataObject.MaintenanceTaskCategoriesNextID(),
                Name = "<" + _nwsDataObject.ProgramUI.Category + ">",
            };

            _nwsDataObject.AddUpdateMaintenanceTaskCategory(SelectedEditMaintenanceTaskCategory, false);
            // The category is stored before this lookup; without it FindIndex would return -1,
            // which the index setter ignores. The new category is selected by searching for its ID
            // rather than by assuming its position.
            SelectedMaintenanceTaskCategoryIndex = _nwsDataObject.MaintenanceTaskCategoriesList.FindIndex(x => x.ID == SelectedEditMaintenanceTaskCategory.ID);
        }

        public ICommand DeleteMaintenanceTaskCategory
        {
            get { return new RelayCommand(DeleteMaintenanceTaskCategoryExecute, CanDeleteMaintenanceTaskCategoryExecute); }
        }

        private bool CanDeleteMaintenanceTaskCategoryExecute()
        {
            // Requires a positive ID, so an entry with an ID of 0 or less cannot be deleted.
            return SelectedEditMaintenanceTaskCategory != null
                && SelectedEditMaintenanceTaskCategory.ID > 0
                && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired
                && _nwsDataObject.UserAccess.ScheduleMaintenanceAccess == ViewAccessTypes.Edit;
        }

        private void DeleteMaintenanceTaskCategoryExecute()
        {
            CustomWarningSmallView warning = new CustomWarningSmallView(_nwsDataObject.ProgramUI.WarningPermanentlyDeleteData, _nwsDataObject.ProgramUI.AreYouAbsolutelySure)
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this
            };
            bool? result = warning.ShowDialog();
            // Deletes only when the warning dialog returns true; closing it any other way leaves
            // the data untouched.
            if (result == true)
            {
                _nwsDataObject.DeleteMaintenanceTaskCategory(SelectedEditMaintenanceTaskCategory.ID);
                // Setting the index to 0 raises nothing when it was already 0, which is why the
                // task-list notice is raised explicitly.
                SelectedMaintenanceTaskCategoryIndex = 0;
                RaisePropertyChanged(nameof(MaintenanceTaskListByCategory));
            }
        }

        public ICommand NewMaintenanceTask
        {
            get { return new RelayCommand(NewMaintenanceTaskExecute, CanNewMaintenanceTaskExecute); }
        }

        private bool CanNewMaintenanceTaskExecute()
        {
            // Needs a category in range, because the new task takes that category's ID.
            return SelectedMaintenanceTaskCategory != null
                && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired
                && _nwsDataObject.UserAccess.ScheduleMaintenanceAccess == ViewAccessTypes.Edit;
        }

        private void NewMaintenanceTaskExecute()
        {
            // Under the Individual status only one task may exist across all categories. Example:
            // with zero tasks the first one is created; with one task the information dialog
            // appears and nothing is added.
            if (_nwsDataObject.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.Individual && _nwsDataObject.MaintenanceTasksList.Count >= 1)
            {
                CustomMessageInformationSmallView information = new CustomMessageInformationSmallView(_nwsDataObject.ProgramUI.FeatureAvailableInCongregationSilverOrGold)
                {
                    Owner = System.Windows.Application.Current.MainWindow,
                    DataContext = this
                };
                information.ShowDialog();
            }
            else
            {
                // Selecting the new task before storing it builds its schedule at once; the list
                // notice that follows lets it appear under the current category.
                SelectedMaintenanceTask = new MaintenanceTask
                {
                    ID = _nwsDataObject.MaintenanceTasksNextID(),
                    Name = "<" + _nwsDataObject.ProgramUI.Name + ">",
                    CategoryID = SelectedMaintenanceTaskCategory.ID,
                };

                _nwsDataObject.AddUpdateMaintenanceTask(SelectedMaintenanceTask, false);
                RaisePropertyChanged(nameof(MaintenanceTaskListByCategory));
            }
        }

        public ICommand DeleteMaintenanceTask
        {
            get { return new RelayCommand(DeleteMaintenanceTaskExecute, CanDeleteMaintenanceTaskExecute); }
        }

        private bool CanDeleteMaintenanceTaskExecute()
        {
            return SelectedMaintenanceTask != null
                && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired
                && _nwsDataObject.UserAccess.ScheduleMaintenanceAccess == ViewAccessTypes.Edit;
        }

        private void DeleteMaintenanceTaskExecute()
        {
            CustomWarningSmallView warning = new CustomWarningSmallView(_nwsDataObject.ProgramUI.WarningPermanentlyDeleteData, _nwsDataObject.ProgramUI.AreYouAbsolutelySure)
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this
            };
            bool? result = warning.ShowDialog();
            if (result == true)
            {
                _nwsDataObject.DeleteMaintenanceTask(SelectedMaintenanceTask.ID);
                // Clearing the selection after deletion empties the schedule and its selected
                // month entry through the task setter.
                SelectedMaintenanceTask = null;
                RaisePropertyChanged(nameof(MaintenanceTaskListByCategory));
            }
        }

        public ICommand SelectUser1
        {
            get { return new RelayCommand(SelectUser1Execute, CanSelectUser1Execute); }
        }

        private bool CanSelectUser1Execute()
        {
            // Each slot command needs a task and a month entry, because its execute method reads
            // both without null checks.
            return SelectedMaintenanceTask != null && SelectedMaintenanceTaskScheduleDisplay != null
                && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired
                && _nwsDataObject.UserAccess.ScheduleMaintenanceAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Assigns slot one of the selected month. The dialog binds to this object, so the pickers
        /// it edits are the ones reset and preloaded here. On confirm with a changed choice, the
        /// old duty is deleted before a new one is added, and the schedule is rebuilt.
        /// </summary>
        private void SelectUser1Execute()
        {
            // Under the Individual status the count covers maintenance duties of every task and
            // slot. Once four exist, even changing an already assigned slot shows the message
            // instead of the dialog.
            if (_nwsDataObject.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.Individual && _nwsDataObject.DutiesList.Count(x => HelperMethods.IsMaintenanceDuty(x.Type)) >= 4)
            {
                CustomMessageInformationSmallView information = new CustomMessageInformationSmallView(_nwsDataObject.ProgramUI.FeatureAvailableInCongregationSilverOrGold)
                {
                    Owner = System.Windows.Application.Current.MainWindow,
                    DataContext = this
                };
                information.ShowDialog();
            }
            else
            {
                // Resetting all four pickers first keeps an earlier slot's choice out of this
                // dialog. SelectedAssignToTypeIndex is not reset and keeps its last value when the
                // slot has no duty.
                SelectedPerson = null;
                SelectedFieldServiceGroup = null;
                SelectedOtherGroup = null;
                SelectedNeighborCongregation = null;

                // Uses the same filter as the schedule lookup, so the duty found here is the one
                // shown in this slot.
                Duty existingDuty = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == SelectedMaintenanceTaskScheduleDisplay.Date.Date
                    && (x.UserID > 0 || !string.IsNullOrEmpty(x.NeighborCongregationID))
                    && x.MaintenanceTaskID == SelectedMaintenanceTask.ID
                    && x.Type == DutyTypes.MaintenanceTaskU1);

                if (existingDuty != null)
                {
                    SelectedAssignToTypeIndex = (int)existingDuty.AssignTo;
                    SetExistingSelectedUser(existingDuty);
                }

                // Select New User
                MaintenanceSelectUserView selectUserView = new MaintenanceSelectUserView()
                {
                    Owner = System.Windows.Application.Current.MainWindow,
                    DataContext = this
                };
                bool? result = selectUserView.ShowDialog();
                // When the choice is unchanged, nothing is written. Example: after ClearUser
                // empties the pickers and the dialog is confirmed, HasUserChanged gives true, the
                // old duty is deleted and AddNewSelectUserDuty adds nothing, so the slot is left
                // empty.
                if (result == true && HasUserChanged(existingDuty))
                {
                    if (existingDuty != null)
                    {
                        _nwsDataObject.DeleteDuty(existingDuty.ID);
                    }

                    AddNewSelectUserDuty(DutyTypes.MaintenanceTaskU1);
                    SetSelectedMaintenanceTaskSchedule();
                }
            }
        }

        public ICommand SelectUser2
        {
            get { return new RelayCommand(SelectUser2Execute, CanSelectUser2Execute); }
        }

        private bool CanSelectUser2Execute()
        {
            return SelectedMaintenanceTask != null && SelectedMaintenanceTaskScheduleDisplay != null
                && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired
                && _nwsDataObject.UserAccess.ScheduleMaintenanceAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Same flow as slot one, using the MaintenanceTaskU2 duty type for both the lookup and the
        /// new duty.
        /// </summary>
        private void SelectUser2Execute()
        {
            if (_nwsDataObject.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.Individual && _nwsDataObject.DutiesList.Count(x => HelperMethods.IsMaintenanceDuty(x.Type)) >= 4)
            {
                CustomMessageInformationSmallView information = new CustomMessageInformationSmallView(_nwsDataObject.ProgramUI.FeatureAvailableInCongregationSilverOrGold)
                {
                    Owner = System.Windows.Application.Current.MainWindow,
                    DataContext = this
                };
                information.ShowDialog();
            }
            else
            {
                SelectedPerson = null;
                SelectedFieldServiceGroup = null;
                SelectedOtherGroup = null;
                SelectedNeighborCongregation = null;

                Duty existingDuty = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == SelectedMaintenanceTaskScheduleDisplay.Date.Date
                    && (x.UserID > 0 || !string.IsNullOrEmpty(x.NeighborCongregationID))
                    && x.MaintenanceTaskID == SelectedMaintenanceTask.ID
                    && x.Type == DutyTypes.MaintenanceTaskU2);

                if (existingDuty != null)
                {
                    SelectedAssignToTypeIndex = (int)existingDuty.AssignTo;
                    SetExistingSelectedUser(existingDuty);
                }

                // Select New User
                MaintenanceSelectUserView selectUserView = new MaintenanceSelectUserView()
                {
                    Owner = System.Windows.Application.Current.MainWindow,
                    DataContext = this
                };
                bool? result = selectUserView.ShowDialog();
                if (result == true && HasUserChanged(existingDuty))
                {
                    if (existingDuty != null)
                    {
                        _nwsDataObject.DeleteDuty(existingDuty.ID);
                    }

                    AddNewSelectUserDuty(DutyTypes.MaintenanceTaskU2);
                    SetSelectedMaintenanceTaskSchedule();
                }
            }
        }

        public ICommand SelectUser3
        {
            get { return new RelayCommand(SelectUser3Execute, CanSelectUser3Execute); }
        }

        private bool CanSelectUser3Execute()
        {
            return SelectedMaintenanceTask != null && SelectedMaintenanceTaskScheduleDisplay != null
                && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired
                && _nwsDataObject.UserAccess.ScheduleMaintenanceAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Same flow as slot one, using the MaintenanceTaskU3 duty type for both the lookup and the
        /// new duty.
        /// </summary>
        private void SelectUser3Execute()
        {
            if (_nwsDataObject.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.Individual && _nwsDataObject.DutiesList.Count(x => HelperMethods.IsMaintenanceDuty(x.Type)) >= 4)
            {
                CustomMessageInformationSmallView information = new CustomMessageInformationSmallView(_nwsDataObject.ProgramUI.FeatureAvailableInCongregationSilverOrGold)
                {
                    Owner = System.Windows.Application.Current.MainWindow,
                    DataContext = this
                };
                information.ShowDialog();
            }
            else
            {
                SelectedPerson = null;
                SelectedFieldServiceGroup = null;
                SelectedOtherGroup = null;
                SelectedNeighborCongregation = null;

                Duty existingDuty = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == SelectedMaintenanceTaskScheduleDisplay.Date.Date
                    && (x.UserID > 0 || !string.IsNullOrEmpty(x.NeighborCongregationID))
                    && x.MaintenanceTaskID == SelectedMaintenanceTask.ID
                    && x.Type == DutyTypes.MaintenanceTaskU3);

                if (existingDuty != null)
                {
                    SelectedAssignToTypeIndex = (int)existingDuty.AssignTo;
                    SetExistingSelectedUser(existingDuty);
                }

                // Select New User
                MaintenanceSelectUserView selectUserView = new MaintenanceSelectUserView()
                {
                    Owner = System.Windows.Application.Current.MainWindow,
                    DataContext = this
                };
                bool? result = selectUserView.ShowDialog();
                if (result == true && HasUserChanged(existingDuty))
                {
                    if (existingDuty != null)
                    {
                        _nwsDataObject.DeleteDuty(existingDuty.ID);
                    }

                    AddNewSelectUserDuty(DutyTypes.MaintenanceTaskU3);
                    SetSelectedMaintenanceTaskSchedule();
                }
            }
        }

        public ICommand SelectUser4
        {
            get { return new RelayCommand(SelectUser4Execute, CanSelectUser4Execute); }
        }

        private bool CanSelectUser4Execute()
        {
            return SelectedMaintenanceTask != null && SelectedMaintenanceTaskScheduleDisplay != null
                && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired
                && _nwsDataObject.UserAccess.ScheduleMaintenanceAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Same flow as slot one, using the MaintenanceTaskU4 duty type for both the lookup and the
        /// new duty.
        /// </summary>
        private void SelectUser4Execute()
        {
            if (_nwsDataObject.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.Individual && _nwsDataObject.DutiesList.Count(x => HelperMethods.IsMaintenanceDuty(x.Type)) >= 4)
            {
                CustomMessageInformationSmallView information = new CustomMessageInformationSmallView(_nwsDataObject.ProgramUI.FeatureAvailableInCongregationSilverOrGold)
                {
                    Owner = System.Windows.Application.Current.MainWindow,
                    DataContext = this
                };
                information.ShowDialog();
            }
            else
            {
                SelectedPerson = null;
                SelectedFieldServiceGroup = null;
                SelectedOtherGroup = null;
                SelectedNeighborCongregation = null;

                Duty existingDuty = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == SelectedMaintenanceTaskScheduleDisplay.Date.Date
                    && (x.UserID > 0 || !string.IsNullOrEmpty(x.NeighborCongregationID))
                    && x.MaintenanceTaskID == SelectedMaintenanceTask.ID
                    && x.Type == DutyTypes.MaintenanceTaskU4);

                if (existingDuty != null)
                {
                    SelectedAssignToTypeIndex = (int)existingDuty.AssignTo;
                    SetExistingSelectedUser(existingDuty);
                }

                // Select New User
                MaintenanceSelectUserView selectUserView = new MaintenanceSelectUserView()
                {
                    Owner = System.Windows.Application.Current.MainWindow,
                    DataContext = this
                };
                bool? result = selectUserView.ShowDialog();
                if (result == true && HasUserChanged(existingDuty))
                {
                    if (existingDuty != null)
                    {
                        _nwsDataObject.DeleteDuty(existingDuty.ID);
                    }

                    AddNewSelectUserDuty(DutyTypes.MaintenanceTaskU4);
                    SetSelectedMaintenanceTaskSchedule();
                }
            }
        }

        public ICommand ClearUser
        {
            get { return new RelayCommand(ClearUserExecute); }
        }

        /// <summary>
        /// Empties every picker. Whether this removes an assignment depends on the slot dialog
        /// being confirmed afterwards, as traced in the slot-one command.
        /// </summary>
        private void ClearUserExecute()
        {
            SelectedPerson = null;
            SelectedFieldServiceGroup = null;
            SelectedOtherGroup = null;
            SelectedNeighborCongregation = null;
        }

        #endregion ICommands
    }
}
