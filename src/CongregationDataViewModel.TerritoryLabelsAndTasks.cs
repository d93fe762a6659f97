/*
 * Keeps the view model's collections of territory areas, territory labels, user tasks, automatic
 * tasks and email templates, and the steps that load, add, delete and reset them. Loaded records
 * that have not expired are registered with DiagnosticLogHelper, subscribed to a change handler
 * and added to their observable collection on the WPF dispatcher thread. Each edit writes one UTC
 * timestamp to both the collection's entry in DataTimestamps and the item, sets the collection's
 * flag, schedules a log write and, when sharing is on, schedules a sync. Labels and user tasks are
 * soft-deleted through Delete and then hidden by the filtered lists, while automatic tasks are
 * removed outright. New IDs are random nine-digit numbers checked against the collections already
 * in memory.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

public sealed partial class CongregationDataViewModel : ObservableObject
{
    #region Public Variables

    #region Territory

    /// <summary>
    /// Gives the collection entry and every area the same new timestamp, looping over a copy of the
    /// collection rather than the live one.
    /// </summary>
    public void UpdateTerritoryAreaTimestamps()
    {
        DataTimestamps.TerritoryAreasTimestamp = HelperMethods.GetTimestampUtcNow;

        foreach (var item in TerritoryAreas.ToList())
            item.Timestamp = DataTimestamps.TerritoryAreasTimestamp;
    }

    /// <summary>
    /// A remote delete leaves the timestamp at -1 and a local-only reset leaves it at 0, so later
    /// code can tell the two cases apart.
    /// </summary>
    public void ResetTerritoryAreas(bool deleteRemote)
    {
        using var _ = DiagnosticLogHelper.BeginOperation("TerritoryAreasClear");
        TerritoryAreas.Clear();

        if (deleteRemote)
            DataTimestamps.TerritoryAreasTimestamp = -1;
        else
            DataTimestamps.TerritoryAreasTimestamp = 0;

        areasDirty = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Random.Next excludes its upper bound, so candidates run from 100000000 to 999999999 and
    /// always have nine digits. After 1000 candidates that all collide, the method throws instead
    /// of looping forever.
    /// </summary>
    public int GenerateUniqueAreaId()
    {
        for (var i = 0; i < 1000; i++)
        {
            var newNumber = RandomSource.Next(100000000, 1000000000);

            // The check runs against the full TerritoryAreas collection rather than a filtered
            // list.
            if (!TerritoryAreas.Any(a => a.ID == newNumber))
                return newNumber;
        }

        throw new InvalidOperationException("Failed to generate a unique ID!");
    }

    /// <summary>
    /// Looks the ID up in TerritoryAreasList and returns an empty string when nothing matches, so
    /// callers get no null.
    /// </summary>
    public string GetTerritoryAreaName(int ID)
    {
        var tempArea = TerritoryAreasList.FirstOrDefault(area => area.ID == ID);

        if (tempArea is not null)
            return tempArea.Name;

        return string.Empty;
    }

    #endregion

    #region TerritoryLabels

    public ObservableCollection<TerritoryLabel> TerritoryLabels
    {
        get => territoryLabels;
        // Notification fires only when a different collection instance is assigned; adding to or
        // removing from the same instance does not pass through here.
        set
        {
            if (territoryLabels != value)
            {
                territoryLabels = value;
                RaisePropertyChanged(nameof(TerritoryLabels));
            }
        }
    }

    /// <summary>
    /// Builds a new list on each read and leaves out soft-deleted labels, so bindings must be
    /// re-notified after a delete to drop the label.
    /// </summary>
    public List<TerritoryLabel> TerritoryLabelsList => TerritoryLabels.Where(a => !a.Deleted).ToList();

    /// <summary>
    /// Exceptions are caught, logged and returned as (false, text), and the text includes the full
    /// exception. Labels added before a failure stay in the collection, so a failed load can leave
    /// a partial set.
    /// </summary>
    public (bool success, string errorText) LoadTerritoryLabels(bool showErrorIfNotFound)
    {
        try
        {
            var tempList = DataService.LoadTerritoryLabels(ProgramConstants.MY_DATA_FOLDER, showErrorIfNotFound);

            foreach (var item in tempList)
            {
                // A label whose ExpiryDate counts as a valid past date is logged as expired and
                // never added. The flag and log write still run, so the skipped label is recorded.
                if (AccessRules.IsValidPastDate(item.ExpiryDate))
                {
                    DiagnosticLogger.RecordExpiredObject(this, item);
                    FlagState40 = true;
                    ScheduleLogWrite();
                }
                else
                {
                    DiagnosticLogHelper.RememberRecord(item);
                    item.PropertyChanged += PropertyChangeHandler45;
                    // Dispatcher.Invoke runs the Add on the UI thread, because WPF does not allow
                    // a bound ObservableCollection to be changed from another thread.
                    Application.Current.Dispatcher.Invoke(() => TerritoryLabels.Add(item));
                }
            }

            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "TerritoryLabelsLoad exception", () => new { ex }, true);
            return (false, $"Exception loading congregation territory labels. {ex}");
        }
    }

    /// <summary>
    /// With isLoading true the label is registered, added and flagged, but it gets no new
    /// timestamp, no sync and no SendToApp mark.
    /// </summary>
    public void SaveTerritoryLabel(TerritoryLabel tempItem, bool isLoading = false)
    {
        using var _ = DiagnosticLogHelper.BeginOperation("TerritoryLabelAdd", () => new { isLoading });
        DiagnosticLogHelper.RememberRecord(tempItem);
        tempItem.PropertyChanged += PropertyChangeHandler45;
        Application.Current.Dispatcher.Invoke(() => TerritoryLabels.Add(tempItem));

        if (!isLoading)
        {
            DataTimestamps.TerritoryLabelsTimestamp = HelperMethods.GetTimestampUtcNow;
            tempItem.Timestamp = DataTimestamps.TerritoryLabelsTimestamp;

            if (Congregation.CongregationSharingEnabled)
                ScheduleSync();

            // The app is marked to receive the label only when the app is enabled, territories are
            // shown there and the label text is not blank.
            if (CongregationApp.AppEnabled && CongregationApp.AppShowTerritories && !string.IsNullOrWhiteSpace(tempItem.Text))
                tempItem.SendToApp = true;
        }

        FlagState40 = true;
        ScheduleLogWrite();

        DiagnosticLogger.RecordObjectChange(this, tempItem, tempItem.Deleted, isLoading, false);
        // Both names are raised because TerritoryLabelsList is computed from TerritoryLabels and
        // has no change notice of its own.
        RaisePropertyChanged(nameof(TerritoryLabels));
        RaisePropertyChanged(nameof(TerritoryLabelsList));
    }

    /// <summary>
    /// Lets other code in the assembly mark labels as changed without touching timestamps or sync.
    /// </summary>
    internal void MarkLabelsChanged()
    {
        FlagState40 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// An unknown ID is ignored, with no error.
    /// </summary>
    public void DeleteTerritoryLabel(int ID)
    {
        using var _ = DiagnosticLogHelper.BeginOperation("TerritoryLabelDelete");
        var tempItem = TerritoryLabels.FirstOrDefault(y => y.ID == ID);

        if (tempItem is not null)
        {
            var timestamp = HelperMethods.GetTimestampUtcNow;
            DataTimestamps.TerritoryLabelsTimestamp = timestamp;

            if (Congregation.CongregationSharingEnabled)
                ScheduleSync();

            // Unlike SaveTerritoryLabel, this does not check that the text is non-empty before
            // marking the label for the app.
            if (CongregationApp.AppEnabled && CongregationApp.AppShowTerritories)
                tempItem.SendToApp = true;

            // The change is logged before Delete runs, with the deleted argument already true.
            DiagnosticLogger.RecordObjectChange(this, tempItem, true, false, false);

            // The label takes the same timestamp as the collection entry and stays in
            // TerritoryLabels, hidden only by TerritoryLabelsList.
            tempItem.Delete(timestamp);
            DiagnosticLogHelper.RecordFieldChange(tempItem, "Deleted");
            FlagState40 = true;
            ScheduleLogWrite();

            RaisePropertyChanged(nameof(TerritoryLabels));
            RaisePropertyChanged(nameof(TerritoryLabelsList));
        }
    }

    public void UpdateTerritoryLabelTimestamps()
    {
        DataTimestamps.TerritoryLabelsTimestamp = HelperMethods.GetTimestampUtcNow;

        foreach (var item in TerritoryLabels.ToList())
            item.Timestamp = DataTimestamps.TerritoryLabelsTimestamp;
    }

    public void ResetTerritoryLabels(bool deleteRemote)
    {
        using var _ = DiagnosticLogHelper.BeginOperation("TerritoryLabelsClear");
        // Clear empties the collection at once. The -1 or 0 timestamp below then marks the reset
        // as remote or local in the same way as for areas.
        TerritoryLabels.Clear();

        if (deleteRemote)
            DataTimestamps.TerritoryLabelsTimestamp = -1;
        else
            DataTimestamps.TerritoryLabelsTimestamp = 0;

        FlagState40 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Works like GenerateUniqueAreaId: nine-digit candidates, at most 1000 tries, checked against
    /// every label, deleted ones included.
    /// </summary>
    public int GenerateUniqueLabelId()
    {
        for (var i = 0; i < 1000; i++)
        {
            var newNumber = RandomSource.Next(100000000, 1000000000);

            if (!TerritoryLabels.Any(a => a.ID == newNumber))
                return newNumber;
        }

        throw new InvalidOperationException("Failed to generate a unique ID!");
    }

    #endregion

    #region UserTasks

    public ObservableCollection<UserTask> TasksUser
    {
        get => userTasks;
        // TasksUserList and the two filtered lists are computed from this collection, so all four
        // names are raised together.
        set
        {
            if (userTasks != value)
            {
                userTasks = value;
                RaisePropertyChanged(nameof(TasksUser));
                RaisePropertyChanged(nameof(TasksUserList));
                RaisePropertyChanged(nameof(TasksAssignedOrCreatedByMe));
                RaisePropertyChanged(nameof(TasksAssignedToMe));
            }
        }
    }

    /// <summary>
    /// false sorts before true, so open tasks come first and each group is ordered by ascending
    /// DueDate.
    /// </summary>
    public List<UserTask> TasksUserList => TasksUser.Where(e => !e.Deleted).OrderBy(e => e.Completed).ThenBy(e => e.DueDate).ToList();

    /// <summary>
    /// Both filters start from TasksUserList, so they leave out deleted tasks and keep its
    /// ordering.
    /// </summary>
    public List<UserTask> TasksAssignedOrCreatedByMe => TasksUserList.Where(IsTaskAssignedToMe).ToList();

    public List<UserTask> TasksAssignedToMe => TasksUserList.Where(IsPendingTaskForMe).ToList();

    /// <summary>
    /// Follows the same pattern as LoadTerritoryLabels. Notifications are raised once, after the
    /// loop, and not once per item.
    /// </summary>
    public (bool success, string errorText) LoadUserTasks(bool showErrorIfNotFound)
    {
        try
        {
            var tempList = DataService.LoadUserTasks(ProgramConstants.MY_DATA_FOLDER, showErrorIfNotFound);

            foreach (var item in tempList)
            {
                if (AccessRules.IsValidPastDate(item.ExpiryDate))
                {
                    DiagnosticLogger.RecordExpiredObject(this, item);
                    FlagState48 = true;
                    ScheduleLogWrite();
                }
                else
                {
                    DiagnosticLogHelper.RememberRecord(item);
                    item.PropertyChanged += PropertyChangeHandler49;
                    // As with labels, the Add is marshalled to the UI thread.
                    Application.Current.Dispatcher.Invoke(() => TasksUser.Add(item));
                }
            }

            RaisePropertyChanged(nameof(TasksUser));
            RaisePropertyChanged(nameof(TasksUserList));
            RaisePropertyChanged(nameof(TasksAssignedOrCreatedByMe));
            RaisePropertyChanged(nameof(TasksAssignedToMe));

            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "UserTasksLoad exception", () => new { ex }, true);
            return (false, $"Exception loading congregation user tasks. {ex}");
        }
    }

    public void SaveUserTask(UserTask tempItem, bool isLoading = false)
    {
        using var _ = DiagnosticLogHelper.BeginOperation("UserTaskAdd", () => new { isLoading });
        DiagnosticLogHelper.RememberRecord(tempItem);
        tempItem.PropertyChanged += PropertyChangeHandler49;
        Application.Current.Dispatcher.Invoke(() => TasksUser.Add(tempItem));

        if (!isLoading)
        {
            DataTimestamps.TasksUserTimestamp = HelperMethods.GetTimestampUtcNow;
            tempItem.Timestamp = DataTimestamps.TasksUserTimestamp;

            // A task that IsMyLocalTask reports for MyPerson is stamped and flagged but not
            // synced, both here and in the change handler and delete below.
            if (Congregation.CongregationSharingEnabled && !tempItem.IsMyLocalTask(MyPerson))
                ScheduleSync();
        }

        FlagState48 = true;
        ScheduleLogWrite();

        DiagnosticLogger.RecordObjectChange(this, tempItem, tempItem.Deleted, isLoading, false);
        RaisePropertyChanged(nameof(TasksUser));
        RaisePropertyChanged(nameof(TasksUserList));
        RaisePropertyChanged(nameof(TasksAssignedOrCreatedByMe));
        RaisePropertyChanged(nameof(TasksAssignedToMe));
    }

    /// <summary>
    /// Any property change on a task restamps it and the collection, flags it and re-raises the
    /// derived lists, so bindings and sync follow every edit.
    /// </summary>
    private void OnUserTaskPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);
        var task = (UserTask)sender;

        // The group update runs only when Completed turns true on a task with this
        // AutomaticTaskID. Setting Completed back to false does nothing here.
        if (e.PropertyName == nameof(UserTask.Completed) && task.Completed && task.AutomaticTaskID == 100007)
        {
            var groupMatchedById = FieldServiceGroupsList.FirstOrDefault(group => group.ID == task.TargetFieldServiceGroupID);

            // With no group of that ID nothing is recorded.
            if (groupMatchedById is not null)
            {
                // LastVisited is replaced only when it is empty or its date is more than 30 days
                // before today. A value 31 days old becomes today; one 30 or 10 days old is kept.
                if (!groupMatchedById.LastVisited.HasValue || groupMatchedById.LastVisited.Value.Date < DateTime.Today.AddDays(-30))
                    groupMatchedById.LastVisited = DateTime.Today;
            }
        }

        // The timestamp is set for every property, including the group branch above.
        DataTimestamps.TasksUserTimestamp = HelperMethods.GetTimestampUtcNow;
        task.Timestamp = DataTimestamps.TasksUserTimestamp;

        if (Congregation.CongregationSharingEnabled && !task.IsMyLocalTask(MyPerson))
            ScheduleSync();

        FlagState48 = true;
        ScheduleLogWrite();
        RaisePropertyChanged(nameof(TasksUser));
        RaisePropertyChanged(nameof(TasksUserList));
        RaisePropertyChanged(nameof(TasksAssignedOrCreatedByMe));
        RaisePropertyChanged(nameof(TasksAssignedToMe));
    }

    /// <summary>
    /// As with labels, the delete is logged first, then Delete gets the same timestamp as the
    /// collection, and the task stays in TasksUser.
    /// </summary>
    public void DeleteUserTask(int ID)
    {
        using var _ = DiagnosticLogHelper.BeginOperation("UserTaskDelete");
        var tempItem = TasksUser.FirstOrDefault(y => y.ID == ID);

        if (tempItem is not null)
        {
            var timestamp = HelperMethods.GetTimestampUtcNow;
            DataTimestamps.TasksUserTimestamp = timestamp;

            if (Congregation.CongregationSharingEnabled && !tempItem.IsMyLocalTask(MyPerson))
                ScheduleSync();

            DiagnosticLogger.RecordObjectChange(this, tempItem, true, false, false);

            tempItem.Delete(timestamp);
            DiagnosticLogHelper.RecordFieldChange(tempItem, "Deleted");

            FlagState48 = true;
            ScheduleLogWrite();
            RaisePropertyChanged(nameof(TasksUser));
            RaisePropertyChanged(nameof(TasksUserList));
            RaisePropertyChanged(nameof(TasksAssignedOrCreatedByMe));
            RaisePropertyChanged(nameof(TasksAssignedToMe));
        }
    }

    /// <summary>
    /// Only tasks with UserCreated are restamped. Other tasks keep their timestamps while the
    /// collection entry moves forward.
    /// </summary>
    public void UpdateUserTaskTimestamps()
    {
        DataTimestamps.TasksUserTimestamp = HelperMethods.GetTimestampUtcNow;

        foreach (var item in TasksUser.Where(a => a.UserCreated).ToList())
            item.Timestamp = DataTimestamps.TasksUserTimestamp;
    }

    /// <summary>
    /// Resets in the same way as labels: the collection is cleared and its timestamp set to -1 for
    /// remote or 0 for local.
    /// </summary>
    public void ResetUserTasks(bool deleteRemote)
    {
        using var _ = DiagnosticLogHelper.BeginOperation("UserTasksClear");
        TasksUser.Clear();

        if (deleteRemote)
            DataTimestamps.TasksUserTimestamp = -1;
        else
            DataTimestamps.TasksUserTimestamp = 0;

        FlagState48 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// The check covers both user and automatic tasks, so one ID is never shared across the two
    /// collections.
    /// </summary>
    public int GenerateUniqueTaskId()
    {
        for (var i = 0; i < 1000; i++)
        {
            var newNumber = RandomSource.Next(100000000, 1000000000);

            if (!TasksUser.Any(a => a.ID == newNumber) && !TasksAutomatic.Any(a => a.ID == newNumber))
                return newNumber;
        }

        throw new InvalidOperationException("Failed to generate a unique ID!");
    }

    /// <summary>
    /// Searches only non-deleted tasks, so a soft-deleted task's name comes back empty.
    /// </summary>
    public string GetUserTaskName(int ID)
    {
        var tempUserTasks = TasksUserList.FirstOrDefault(tempName => tempName.ID == ID);

        if (tempUserTasks is null)
            return string.Empty;
        else
            return tempUserTasks.Name;
    }

    #endregion

    #region AutomaticTasks

    public ObservableCollection<TaskAutomatic> TasksAutomatic
    {
        get => taskAutomatic;
        set
        {
            if (taskAutomatic != value)
            {
                taskAutomatic = value;
                RaisePropertyChanged(nameof(TasksAutomatic));
            }
        }
    }

    /// <summary>
    /// OrderByDescending on a bool puts enabled tasks first, then each group is ordered by
    /// StartMonth.
    /// </summary>
    public List<TaskAutomatic> TasksAutomaticList => TasksAutomatic.OrderByDescending(a => a.Enabled).ThenBy(a => a.StartMonth).ToList();

    /// <summary>
    /// No expiry check is made here. Saved tasks are added first, and defaults from
    /// DefaultAutomaticTasks are added only when no task with the same ID was loaded, so saved
    /// versions take precedence.
    /// </summary>
    public (bool success, string errorText) LoadAutomaticTasks(bool showErrorIfNotFound)
    {
        try
        {
            var tempList = DataService.LoadAutomaticTasks(ProgramConstants.MY_DATA_FOLDER, showErrorIfNotFound);

            foreach (var item in tempList)
            {
                DiagnosticLogHelper.RememberRecord(item);
                item.PropertyChanged += PropertyChangeHandler50;
                Application.Current.Dispatcher.Invoke(() => TasksAutomatic.Add(item));
            }

            foreach (var item in DefaultAutomaticTasks.CreateAutomaticTasks(this))
            {
                var matched = TasksAutomatic.FirstOrDefault(a => a.ID == item.ID);

                if (matched is null)
                {
                    DiagnosticLogHelper.RememberRecord(item);
                    item.PropertyChanged += PropertyChangeHandler50;

                    Application.Current.Dispatcher.Invoke(() => TasksAutomatic.Add(item));
                }
            }

            RaisePropertyChanged(nameof(TasksAutomatic));

            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "AutomaticTasksLoad exception", () => new { ex }, true);
            return (false, $"Exception loading congregation automatic tasks. {ex}");
        }
    }

    /// <summary>
    /// Only the flag and log write are updated; this path sets no timestamp and schedules no sync.
    /// </summary>
    public void AddAutomaticTask(TaskAutomatic tempItem)
    {
        using var _ = DiagnosticLogHelper.BeginOperation("AutomaticTaskAdd");
        DiagnosticLogHelper.RememberRecord(tempItem);
        tempItem.PropertyChanged += PropertyChangeHandler50;
        Application.Current.Dispatcher.Invoke(() => TasksAutomatic.Add(tempItem));

        FlagState49 = true;
        ScheduleLogWrite();
        RaisePropertyChanged(nameof(TasksAutomatic));
    }

    /// <summary>
    /// The task is removed from the collection rather than soft-deleted, and an unknown ID is
    /// ignored.
    /// </summary>
    public void RemoveAutomaticTask(int ID)
    {
        using var _ = DiagnosticLogHelper.BeginOperation("AutomaticTaskDelete");
        var tempItem = TasksAutomatic.FirstOrDefault(y => y.ID == ID);

        if (tempItem is not null)
        {
            Application.Current.Dispatcher.Invoke(() => TasksAutomatic.Remove(tempItem));
            FlagState49 = true;
            ScheduleLogWrite();
            RaisePropertyChanged(nameof(TasksAutomatic));
        }
    }

    /// <summary>
    /// The mirror of GenerateUniqueTaskId, checking the same two collections in the opposite order.
    /// </summary>
    public int GenerateUniqueAutomaticTaskId()
    {
        for (var i = 0; i < 1000; i++)
        {
            var newNumber = RandomSource.Next(100000000, 1000000000);

            if (!TasksAutomatic.Any(a => a.ID == newNumber) && !TasksUser.Any(a => a.ID == newNumber))
                return newNumber;
        }

        throw new InvalidOperationException("Failed to generate a unique ID!");
    }

    #endregion

    #region EmailTemplates

    public ObservableCollection<EmailTemplate> EmailTemplates
    {
        get => emailTemplates;
        // The setter raises EmailTemplatesList and CustomEmailTemplates along with the collection
        // itself.
        set
        {
            if (emailTemplates != value)
            {
                emailTemplates = value;
                RaisePropertyChanged(nameof(EmailTemplates));
                RaisePropertyChanged(nameof(EmailTemplatesList));
                RaisePropertyChanged(nameof(CustomEmailTemplates));
            }
        }
    }

    /// <summary>
    /// Soft-deleted templates are hidden. The default and custom lists both derive from this list,
    /// so each is sorted by ID.
    /// </summary>
    public List<EmailTemplate> EmailTemplatesList => EmailTemplates.Where(a => !a.Deleted).OrderBy(a => a.ID).ToList();

    /// <summary>
    /// The default and custom lists split EmailTemplatesList on Custom, so together they hold every
    /// non-deleted template exactly once.
    /// </summary>
    public List<EmailTemplate> DefaultEmailTemplates => EmailTemplatesList.Where(a => !a.Custom).ToList();

    public List<EmailTemplate> CustomEmailTemplates => EmailTemplatesList.Where(a => a.Custom).ToList();

    #endregion

    #endregion
}
