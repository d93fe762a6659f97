/*
 * Keeps four in-memory collections (public witnessing reservations, public witnessing templates,
 * maintenance task categories and maintenance tasks) and handles loading, adding, soft-deleting,
 * clearing, timestamping and ID generation for them. Every change follows the same pattern: one
 * UTC timestamp goes on both the collection's entry in DataTimestamps and the affected item, a
 * sync is scheduled when congregation sharing is enabled, the collection's dirty flag is set, a
 * log write is scheduled, and the filtered List property is re-announced. The filtered List
 * properties skip soft-deleted items, while the raw collections keep them. Items are added through
 * the WPF dispatcher so the bound ObservableCollections change on the UI thread.
 */
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

public sealed partial class CongregationDataViewModel : ObservableObject
{
    #region Fields

    /// <summary>
    /// Soft-deletes the reservation with this ID. An unknown ID does nothing: no timestamp, sync,
    /// flag or notification. fromApp is true when the deletion came from the app, and then it is
    /// not sent back.
    /// </summary>
    public void DeleteReservation(int id, bool fromApp)
    {
        using var _ = DiagnosticLogHelper.BeginOperation("Auxiliary.DeletePublicWitnessingReservation");
        var reservation = PublicWitnessingReservations.FirstOrDefault(item => item.ID == id);
        if (reservation is not null)
        {
            var timestamp = HelperMethods.GetTimestampUtcNow;
            DataTimestamps.PublicWitnessingReservationsTimestamp = timestamp;

            if (Congregation.CongregationSharingEnabled)
                ScheduleSync();

            // The app is only notified of reservations dated after six days ago. For example, one
            // dated five days back qualifies and one dated seven days back does not. The
            // comparison uses local DateTime.Now, but the timestamps use UTC.
            if (!fromApp && CongregationApp.AppEnabled && CongregationApp.AppShowPublicWitnessing && reservation.Date > DateTime.Now.AddDays(-6))
                reservation.SendToApp = true;

            // The change is recorded while the reservation is still undeleted. Delete then
            // receives the same timestamp already written to DataTimestamps, so the item and the
            // collection carry identical values.
            DiagnosticLogger.RecordObjectChange(this, reservation, true, false, fromApp);

            reservation.Delete(timestamp);
            DiagnosticLogHelper.RecordFieldChange(reservation, nameof(PublicWitnessingReservation.Deleted));

            reservationsDirty = true;
            ScheduleLogWrite();

            // Both the filtered list and the raw collection are announced, because the item stays
            // in PublicWitnessingReservations and only its Deleted state changes.
            RaisePropertyChanged(nameof(PublicWitnessingReservationsList));
            RaisePropertyChanged(nameof(PublicWitnessingReservations));
        }
    }

    /// <summary>
    /// Gives every reservation, including soft-deleted ones, the same fresh timestamp. The ToList
    /// copy means the loop works on a snapshot of the collection.
    /// </summary>
    public void StampReservationTimestamps()
    {
        DataTimestamps.PublicWitnessingReservationsTimestamp = HelperMethods.GetTimestampUtcNow;
        foreach (var item in PublicWitnessingReservations.ToList())
            item.Timestamp = DataTimestamps.PublicWitnessingReservationsTimestamp;
    }

    /// <summary>
    /// Empties the reservations outright, not by soft delete. The collection timestamp becomes -1
    /// when keepLocalSharingInformation is true and 0 otherwise. No sync is scheduled and no
    /// property change is raised here.
    /// </summary>
    public void ClearReservations(bool keepLocalSharingInformation)
    {
        using var _ = DiagnosticLogHelper.BeginOperation("Auxiliary.ClearPublicWitnessingReservations");
        PublicWitnessingReservations.Clear();

        if (keepLocalSharingInformation)
            DataTimestamps.PublicWitnessingReservationsTimestamp = -1;
        else
            DataTimestamps.PublicWitnessingReservationsTimestamp = 0;

        reservationsDirty = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Picks a random ID not used by any reservation. It gives up after 10000 collisions by
    /// throwing InvalidOperationException.
    /// </summary>
    public int NextReservationId()
    {
        for (var i = 0; i < 10000; i++)
        {
            var id = RandomSource.Next(100000000, 1000000000);
            // The check scans the raw collection, so soft-deleted reservations still hold their
            // IDs and are never reissued.
            var existingReservation = PublicWitnessingReservations.Any(data => data.ID == id);
            if (!existingReservation)
                return id;
        }

        throw new InvalidOperationException("Reservation ID could not be generated.");
    }

    /// <summary>
    /// Assigning the same instance raises nothing. A new instance raises a change for the filtered
    /// list only, not for this property.
    /// </summary>
    public ObservableCollection<PublicWitnessingTemplate> PublicWitnessingTemplates
    {
        get => publicWitnessingTemplates;
        set
        {
            if (!ReferenceEquals(publicWitnessingTemplates, value))
            {
                publicWitnessingTemplates = value;
                RaisePropertyChanged(nameof(PublicWitnessingTemplatesList));
            }
        }
    }

    /// <summary>
    /// Builds a new list on every read, holding only non-deleted templates in collection order.
    /// </summary>
    public List<PublicWitnessingTemplate> PublicWitnessingTemplatesList => [.. PublicWitnessingTemplates.Where(a => !a.Deleted)];

    /// <summary>
    /// Loads templates from the data folder. Expired entries are logged and left out; the rest are
    /// tracked, subscribed and added. Any exception returns false with the full exception text.
    /// Templates added before the failure stay in the collection.
    /// </summary>
    public (bool success, string detail) LoadTemplates(bool shared)
    {
        try
        {
            var publicWitnessingTemplatesList = DataService.LoadPublicWitnessingTemplates(ProgramConstants.MY_DATA_FOLDER, shared);
            foreach (var location in publicWitnessingTemplatesList)
            {
                // An expiry date in the past drops the template. FlagState32 is set so the
                // omission is reflected when data is next written.
                if (AccessRules.IsValidPastDate(location.ExpiryDate))
                {
                    DiagnosticLogger.RecordExpiredObject(this, location);
                    FlagState32 = true;
                    ScheduleLogWrite();
                }
                else
                {
                    DiagnosticLogHelper.RememberRecord(location);
                    // The handler is attached before the item joins the collection, so later edits
                    // to a loaded template trigger the timestamp and sync path.
                    location.PropertyChanged += PropertyChangeHandler34;
                    // Dispatcher.Invoke runs the add synchronously on the UI thread, because a
                    // WPF-bound ObservableCollection must change there.
                    Application.Current.Dispatcher.Invoke(() => PublicWitnessingTemplates.Add(location));
                }
            }

            RaisePropertyChanged(nameof(PublicWitnessingTemplatesList));
            return (success: true, detail: string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "Load public witnessing templates failed.", () => new { exception = DiagnosticLogHelper.CaptureFailure(ex) }, true);
            return (success: false, detail: "Error Loading Public Witnessing Templates from the Congregation File: " + ex?.ToString());
        }
    }

    /// <summary>
    /// Adds a new template. When updatedFromApp is true, the template keeps the timestamp it
    /// arrived with, and neither the collection timestamp nor a sync is touched. The dirty flag and
    /// log write happen in both cases.
    /// </summary>
    public void SaveTemplate(PublicWitnessingTemplate template, bool updatedFromApp)
    {
        using var _ = DiagnosticLogHelper.BeginOperation("Auxiliary.AddPublicWitnessingLocation", () => new { updatedFromApp });
        DiagnosticLogHelper.RememberRecord(template);
        template.PropertyChanged += PropertyChangeHandler34;
        Application.Current.Dispatcher.Invoke(new Action(() => PublicWitnessingTemplates.Add(template)));

        if (!updatedFromApp)
        {
            DataTimestamps.PublicWitnessingTemplatesTimestamp = HelperMethods.GetTimestampUtcNow;
            template.Timestamp = DataTimestamps.PublicWitnessingTemplatesTimestamp;

            if (Congregation.CongregationSharingEnabled)
                ScheduleSync();
        }

        FlagState32 = true;
        ScheduleLogWrite();
        DiagnosticLogger.RecordObjectChange(this, template, template.Deleted, updatedFromApp, false);
        RaisePropertyChanged(nameof(PublicWitnessingTemplatesList));
    }

    /// <summary>
    /// Runs when a template property changes. Any change re-stamps both the template and the
    /// collection with the current UTC time, then schedules sync and a log write. A sender that is
    /// not a PublicWitnessingTemplate throws at the cast.
    /// </summary>
    private void OnTemplatePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);

        var location = (PublicWitnessingTemplate)sender;

        DataTimestamps.PublicWitnessingTemplatesTimestamp = HelperMethods.GetTimestampUtcNow;
        location.Timestamp = DataTimestamps.PublicWitnessingTemplatesTimestamp;

        if (Congregation.CongregationSharingEnabled)
            ScheduleSync();

        FlagState32 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Soft-deletes a template by ID, in the same order as DeleteReservation but without any app
    /// flag. An unknown ID does nothing.
    /// </summary>
    public void DeleteTemplate(int id)
    {
        using var _ = DiagnosticLogHelper.BeginOperation("Auxiliary.DeletePublicWitnessingLocation");
        var location = PublicWitnessingTemplates.FirstOrDefault(y => y.ID == id);
        if (location is not null)
        {
            var timestamp = HelperMethods.GetTimestampUtcNow;
            DataTimestamps.PublicWitnessingTemplatesTimestamp = timestamp;

            if (Congregation.CongregationSharingEnabled)
                ScheduleSync();

            DiagnosticLogger.RecordObjectChange(this, location, true, false, false);

            location.Delete(timestamp);
            DiagnosticLogHelper.RecordFieldChange(location, nameof(PublicWitnessingTemplate.Deleted));
            FlagState32 = true;
            ScheduleLogWrite();

            RaisePropertyChanged(nameof(PublicWitnessingTemplatesList));
        }
    }

    /// <summary>
    /// Does nothing when the collection is already empty. Otherwise it schedules a sync, stamps the
    /// collection, and removes every template, deleted ones included.
    /// </summary>
    public void ClearTemplates()
    {
        if (PublicWitnessingTemplates.Count > 0)
        {
            ScheduleSync();

            DataTimestamps.PublicWitnessingTemplatesTimestamp = HelperMethods.GetTimestampUtcNow;
            PublicWitnessingTemplates.Clear();
            FlagState32 = true;
            ScheduleLogWrite();
            RaisePropertyChanged(nameof(PublicWitnessingTemplatesList));
        }
    }

    /// <summary>
    /// Stamps all templates, soft-deleted ones included, with one shared timestamp.
    /// </summary>
    public void StampTemplateTimestamps()
    {
        DataTimestamps.PublicWitnessingTemplatesTimestamp = HelperMethods.GetTimestampUtcNow;
        foreach (var item in PublicWitnessingTemplates.ToList())
            item.Timestamp = DataTimestamps.PublicWitnessingTemplatesTimestamp;
    }

    /// <summary>
    /// Empties the templates. The timestamp is -1 or 0, chosen by keepLocalSharingInformation just
    /// as for reservations. No sync and no list notification follow.
    /// </summary>
    public void ResetTemplates(bool keepLocalSharingInformation)
    {
        using var _ = DiagnosticLogHelper.BeginOperation("Auxiliary.ClearPublicWitnessingTemplates");
        PublicWitnessingTemplates.Clear();

        if (keepLocalSharingInformation)
            DataTimestamps.PublicWitnessingTemplatesTimestamp = -1;
        else
            DataTimestamps.PublicWitnessingTemplatesTimestamp = 0;

        FlagState32 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Same scheme as NextReservationId: up to 10000 draws, checked against every template
    /// including deleted ones.
    /// </summary>
    public int NextTemplateId()
    {
        for (var i = 0; i < 10000; i++)
        {
            var id = RandomSource.Next(100000000, 1000000000);
            var existingLocation = PublicWitnessingTemplates.Any(a => a.ID == id);
            if (!existingLocation)
                return id;
        }

        throw new InvalidOperationException("Location ID could not be generated.");
    }

    /// <summary>
    /// As with templates, only a reference change raises a notification, and that notification
    /// targets the filtered list.
    /// </summary>
    public ObservableCollection<MaintenanceTaskCategory> MaintenanceTaskCategories
    {
        get => maintenanceTaskCategories;
        set
        {
            if (!ReferenceEquals(maintenanceTaskCategories, value))
            {
                maintenanceTaskCategories = value;
                RaisePropertyChanged(nameof(MaintenanceTaskCategoriesList));
            }
        }
    }

    /// <summary>
    /// Non-deleted categories sorted by name, with a placeholder of ID 0 named ProgramUI.NoCategory
    /// always placed first. For example, categories Roof and Audio give [NoCategory, Audio, Roof].
    /// </summary>
    public List<MaintenanceTaskCategory> MaintenanceTaskCategoriesList =>
        [.. MaintenanceTaskCategories.Where(a => !a.Deleted).OrderBy(a => a.Name).Prepend(new MaintenanceTaskCategory { ID = 0, Name = ProgramUI.NoCategory })];

    /// <summary>
    /// Mirrors LoadTemplates, using FlagState34 and the category handler. On failure, categories
    /// already added before the exception remain.
    /// </summary>
    public (bool success, string detail) LoadCategories(bool shared)
    {
        try
        {
            var maintenanceTaskCategoriesList = DataService.LoadMaintenanceTaskCategories(ProgramConstants.MY_DATA_FOLDER, shared);
            foreach (var category in maintenanceTaskCategoriesList)
            {
                if (AccessRules.IsValidPastDate(category.ExpiryDate))
                {
                    DiagnosticLogger.RecordExpiredObject(this, category);
                    FlagState34 = true;
                    ScheduleLogWrite();
                }
                else
                {
                    DiagnosticLogHelper.RememberRecord(category);
                    category.PropertyChanged += PropertyChangeHandler36;
                    Application.Current.Dispatcher.Invoke(() => MaintenanceTaskCategories.Add(category));
                }
            }

            RaisePropertyChanged(nameof(MaintenanceTaskCategoriesList));
            RaisePropertyChanged(nameof(MaintenanceTaskCategoriesList));

            return (success: true, detail: string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "Load maintenance task categories failed.", () => new { exception = DiagnosticLogHelper.CaptureFailure(ex) }, true);
            return (success: false, detail: "Error Loading Maintenance Task Categories from the Congregation File: " + ex?.ToString());
        }
    }

    /// <summary>
    /// Adds a category. The timestamp and sync rules for updatedFromApp are the same as in
    /// SaveTemplate.
    /// </summary>
    public void SaveCategory(MaintenanceTaskCategory obj, bool updatedFromApp)
    {
        using var _ = DiagnosticLogHelper.BeginOperation("Auxiliary.AddMaintenanceTaskCategory", () => new { updatedFromApp });
        DiagnosticLogHelper.RememberRecord(obj);
        obj.PropertyChanged += PropertyChangeHandler36;
        Application.Current.Dispatcher.Invoke(new Action(() => MaintenanceTaskCategories.Add(obj)));

        if (!updatedFromApp)
        {
            DataTimestamps.MaintenanceTaskCategoriesTimestamp = HelperMethods.GetTimestampUtcNow;
            obj.Timestamp = DataTimestamps.MaintenanceTaskCategoriesTimestamp;

            if (Congregation.CongregationSharingEnabled)
                ScheduleSync();
        }

        FlagState34 = true;
        ScheduleLogWrite();
        DiagnosticLogger.RecordObjectChange(this, obj, obj.Deleted, updatedFromApp, false);

        RaisePropertyChanged(nameof(MaintenanceTaskCategoriesList));
        RaisePropertyChanged(nameof(MaintenanceTaskCategoriesList));
    }

    /// <summary>
    /// Runs when a category property changes. Each change re-stamps the category and the
    /// collection, schedules sync, and re-announces the sorted list, since a renamed category can
    /// change its position.
    /// </summary>
    private void OnCategoryPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);

        var category = (MaintenanceTaskCategory)sender;

        DataTimestamps.MaintenanceTaskCategoriesTimestamp = HelperMethods.GetTimestampUtcNow;
        category.Timestamp = DataTimestamps.MaintenanceTaskCategoriesTimestamp;

        if (Congregation.CongregationSharingEnabled)
            ScheduleSync();

        FlagState34 = true;
        ScheduleLogWrite();

        RaisePropertyChanged(nameof(MaintenanceTaskCategoriesList));
        RaisePropertyChanged(nameof(MaintenanceTaskCategoriesList));
    }

    /// <summary>
    /// Lets other code set the category dirty flag and schedule a log write without changing
    /// timestamps or scheduling sync.
    /// </summary>
    internal void MarkCategoriesDirty()
    {
        FlagState34 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Soft-deletes a category by ID. Tasks that reference it are left as they are.
    /// </summary>
    public void DeleteCategory(int id)
    {
        using var _ = DiagnosticLogHelper.BeginOperation("Auxiliary.DeleteMaintenanceTaskCategory");
        var category = MaintenanceTaskCategories.FirstOrDefault(y => y.ID == id);
        if (category is not null)
        {
            var timestamp = HelperMethods.GetTimestampUtcNow;
            DataTimestamps.MaintenanceTaskCategoriesTimestamp = timestamp;

            if (Congregation.CongregationSharingEnabled)
                ScheduleSync();

            DiagnosticLogger.RecordObjectChange(this, category, true, false, false);

            category.Delete(timestamp);
            DiagnosticLogHelper.RecordFieldChange(category, nameof(MaintenanceTaskCategory.Deleted));

            FlagState34 = true;
            ScheduleLogWrite();

            RaisePropertyChanged(nameof(MaintenanceTaskCategoriesList));
            RaisePropertyChanged(nameof(MaintenanceTaskCategoriesList));
        }
    }

    /// <summary>
    /// Stamps every category, soft-deleted ones included, with one shared timestamp.
    /// </summary>
    public void StampCategoryTimestamps()
    {
        DataTimestamps.MaintenanceTaskCategoriesTimestamp = HelperMethods.GetTimestampUtcNow;
        foreach (var item in MaintenanceTaskCategories)
            item.Timestamp = DataTimestamps.MaintenanceTaskCategoriesTimestamp;
    }

    /// <summary>
    /// Empties categories, setting the timestamp to -1 or 0 as in the other reset methods.
    /// </summary>
    public void ResetCategories(bool keepLocalSharingInformation)
    {
        using var _ = DiagnosticLogHelper.BeginOperation("Auxiliary.ClearMaintenanceTaskCategories");
        MaintenanceTaskCategories.Clear();

        if (keepLocalSharingInformation)
            DataTimestamps.MaintenanceTaskCategoriesTimestamp = -1;
        else
            DataTimestamps.MaintenanceTaskCategoriesTimestamp = 0;

        FlagState34 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Same scheme as the other ID generators, but this one allows 1000 attempts.
    /// </summary>
    public int NextCategoryId()
    {
        for (var i = 0; i < 1000; i++)
        {
            var id = RandomSource.Next(100000000, 1000000000);
            var existingCategory = MaintenanceTaskCategories.Any(a => a.ID == id);
            if (!existingCategory)
                return id;
        }

        throw new InvalidOperationException("Category ID could not be generated.");
    }

    /// <summary>
    /// Resolves a category name. A non-zero task ID that matches a live task overrides the passed
    /// category ID with that task's CategoryID. Category 0 resolves to the NoCategory placeholder;
    /// a deleted or unknown category gives an empty string.
    /// </summary>
    public string GetCategoryName(int maintenanceTaskCategoryID, int maintenanceTaskID)
    {
        // A soft-deleted task is absent from MaintenanceTasksList, so in that case the passed
        // category ID is used unchanged.
        if (maintenanceTaskID != 0)
        {
            //Get categoryID from task
            var maintenanceTask = MaintenanceTasksList.FirstOrDefault(y => y.ID == maintenanceTaskID);
            if (maintenanceTask is not null)
                maintenanceTaskCategoryID = maintenanceTask.CategoryID;
        }

        //Get category name from ID
        var category = MaintenanceTaskCategoriesList.FirstOrDefault(y => y.ID == maintenanceTaskCategoryID);
        return category is null ? string.Empty : category.Name;
    }

    /// <summary>
    /// A new collection also refreshes Duties, since duties depend on the task list.
    /// </summary>
    public ObservableCollection<MaintenanceTask> MaintenanceTasks
    {
        get => maintenanceTasks;
        set
        {
            if (!ReferenceEquals(maintenanceTasks, value))
            {
                maintenanceTasks = value;
                RaisePropertyChanged(nameof(MaintenanceTasksList));
                RaisePropertyChanged(nameof(Duties));
            }
        }
    }

    /// <summary>
    /// Builds a new list on each read of non-deleted tasks, sorted by name. Unlike the category
    /// list, it has no placeholder entry.
    /// </summary>
    public List<MaintenanceTask> MaintenanceTasksList =>
        [.. MaintenanceTasks.Where(a => !a.Deleted).OrderBy(a => a.Name)];

    /// <summary>
    /// Mirrors the other loaders, using FlagState33, and also refreshes Duties after the load.
    /// </summary>
    public (bool success, string detail) LoadTasks(bool shared)
    {
        try
        {
            var maintenanceTasksList = DataService.LoadMaintenanceTasks(ProgramConstants.MY_DATA_FOLDER, shared);
            foreach (var task in maintenanceTasksList)
            {
                if (AccessRules.IsValidPastDate(task.ExpiryDate))
                {
                    DiagnosticLogger.RecordExpiredObject(this, task);
                    FlagState33 = true;
                    ScheduleLogWrite();
                }
                else
                {
                    DiagnosticLogHelper.RememberRecord(task);
                    task.PropertyChanged += PropertyChangeHandler35;
                    Application.Current.Dispatcher.Invoke(() => MaintenanceTasks.Add(task));
                }
            }

            RaisePropertyChanged(nameof(MaintenanceTasksList));
            RaisePropertyChanged(nameof(Duties));
            return (success: true, detail: string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "Load maintenance tasks failed.", () => new { exception = DiagnosticLogHelper.CaptureFailure(ex) }, true);
            return (success: false, detail: "Error Loading Maintenance Tasks from the Congregation File: " + ex?.ToString());
        }
    }

    /// <summary>
    /// Adds a task. updatedFromApp controls stamping and sync as in SaveTemplate, and Duties is
    /// re-announced.
    /// </summary>
    public void SaveTask(MaintenanceTask task, bool updatedFromApp)
    {
        using var _ = DiagnosticLogHelper.BeginOperation("Auxiliary.AddMaintenanceTask", () => new { updatedFromApp });
        DiagnosticLogHelper.RememberRecord(task);
        task.PropertyChanged += PropertyChangeHandler35;
        Application.Current.Dispatcher.Invoke(new Action(() => MaintenanceTasks.Add(task)));

        if (!updatedFromApp)
        {
            DataTimestamps.MaintenanceTasksTimestamp = HelperMethods.GetTimestampUtcNow;
            task.Timestamp = DataTimestamps.MaintenanceTasksTimestamp;

            if (Congregation.CongregationSharingEnabled)
                ScheduleSync();
        }

        FlagState33 = true;
        ScheduleLogWrite();
        DiagnosticLogger.RecordObjectChange(this, task, task.Deleted, updatedFromApp, false);

        RaisePropertyChanged(nameof(MaintenanceTasksList));
        RaisePropertyChanged(nameof(Duties));
    }

    /// <summary>
    /// Sets the task dirty flag and schedules a log write without stamping or syncing.
    /// </summary>
    internal void MarkTasksDirty()
    {
        FlagState33 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Soft-deletes a task and first deletes every maintenance duty that points to it. The task is
    /// flagged for the app whenever the app is enabled.
    /// </summary>
    public void DeleteTask(int id)
    {
        using var _ = DiagnosticLogHelper.BeginOperation("Auxiliary.DeleteMaintenanceTask");
        var obj = MaintenanceTasks.FirstOrDefault(y => y.ID == id);
        if (obj is not null)
        {
            var timestamp = HelperMethods.GetTimestampUtcNow;
            DataTimestamps.MaintenanceTasksTimestamp = timestamp;

            if (Congregation.CongregationSharingEnabled)
                ScheduleSync();

            // ToList takes a snapshot of the matching duties before DeleteDutyById runs, so the
            // loop does not enumerate a sequence those deletions may change.
            foreach (var duty in DutiesList.Where(db => HelperMethods.IsMaintenanceDuty(db.Type) && db.MaintenanceTaskID == obj.ID).ToList())
            {
                // A duty is flagged for the app only when it is assigned to a user (UserID not 0)
                // and not to a neighbor congregation.
                if (CongregationApp.AppEnabled && duty.AssignTo is not AssignToTypes.NeighborCongregation && duty.UserID != 0)
                    duty.SendToApp = true;

                DeleteDutyById(duty.ID);
            }

            if (CongregationApp.AppEnabled)
                obj.SendToApp = true;

            DiagnosticLogger.RecordObjectChange(this, obj, true, false, false);

            obj.Delete(timestamp);
            DiagnosticLogHelper.RecordFieldChange(obj, nameof(MaintenanceTask.Deleted));

            FlagState33 = true;
            ScheduleLogWrite();

            RaisePropertyChanged(nameof(MaintenanceTasksList));
            RaisePropertyChanged(nameof(Duties));
        }
    }

    /// <summary>
    /// Stamps every task, soft-deleted ones included, with one shared timestamp.
    /// </summary>
    public void StampTaskTimestamps()
    {
        DataTimestamps.MaintenanceTasksTimestamp = HelperMethods.GetTimestampUtcNow;
        foreach (var item in MaintenanceTasks)
            item.Timestamp = DataTimestamps.MaintenanceTasksTimestamp;
    }

    /// <summary>
    /// Empties tasks, setting the timestamp to -1 or 0 by keepLocalSharingInformation. Duties are
    /// not touched here.
    /// </summary>
    public void ClearTasks(bool keepLocalSharingInformation)
    {
        using var _ = DiagnosticLogHelper.BeginOperation("Auxiliary.ClearMaintenanceTasks");
        MaintenanceTasks.Clear();

        if (keepLocalSharingInformation)
            DataTimestamps.MaintenanceTasksTimestamp = -1;
        else
            DataTimestamps.MaintenanceTasksTimestamp = 0;

        FlagState33 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Clears tasks and then categories with the same flag, so both collections end with the same
    /// -1 or 0 timestamp.
    /// </summary>
    public void ResetTasks(bool keepLocalSharingInformation)
    {
        using var _ = DiagnosticLogHelper.BeginOperation("Auxiliary.ClearDataTasks");
        ClearTasks(keepLocalSharingInformation);
        ResetCategories(keepLocalSharingInformation);
    }

    /// <summary>
    /// Draws up to 1000 IDs, checking each against all tasks including deleted ones.
    /// </summary>
    public int NextTaskId()
    {
        for (var i = 0; i < 1000; i++)
        {
            var id = RandomSource.Next(100000000, 1000000000);
            var existingMaintenanceTask = MaintenanceTasks.Any(data => data.ID == id);
            if (!existingMaintenanceTask)
                return id;
        }

        throw new InvalidOperationException("Task ID could not be generated.");
    }

    /// <summary>
    /// Returns the name of a live task, or an empty string when the ID is unknown or the task is
    /// soft-deleted.
    /// </summary>
    public string GetTaskName(int maintenanceTaskID)
    {
        var maintenanceTask = MaintenanceTasksList.FirstOrDefault(y => y.ID == maintenanceTaskID);
        return maintenanceTask is null ? string.Empty : maintenanceTask.Name;
    }

    #endregion
}
