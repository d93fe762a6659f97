/*
 * Keeps the congregation's public witnessing reservations and templates, and its maintenance task
 * categories and tasks, in memory, along with the per-collection timestamps that sharing and
 * saving depend on. Each collection follows the same cycle. A Load method reads items through
 * FileReader and drops expired ones. AddUpdate inserts or replaces an item by ID on the UI thread.
 * A change handler restamps edited items. Delete marks an item through its own Delete method.
 * ClearAll resets the collection timestamp, and a NextID method draws an unused random ID. Every
 * change writes to DataTimestamps, sets reservationsDirty or one of the FlagState fields, and
 * calls StartResetSaveTimer; locally made changes also call StartSendSharedDataTimer when
 * congregation sharing is enabled.
 */
using MicroMvvm;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using NWS_Desktop.Models;
using DataConnection = NWS_Desktop.DataConnection;

    public sealed partial class CongregationDataViewModel : ObservableObject
    {
        /// <summary>
        /// Returns a random ID between 1000000 and 9999999 that no item in
        /// PublicWitnessingLocations already uses, checked with a linear scan of the collection for
        /// each candidate.
        /// </summary>
        public int PublicWitnessingLocationsNextID()
        {
            // Ensure we don't check forever
            int attempts = 0;
            // The attempt cap bounds the loop if nearly every ID in the range is taken, so the
            // method always returns.
            while (attempts < 10000)
            {
                attempts++;
                int id = Random.Next(1000000, 9999999);
                if (!PublicWitnessingLocations.Any(x => x.ID == id))
                {
                    return id;
                }
            }

            // After 10000 draws that all collided, one more draw is returned without comparing it
            // against the collection.
            return Random.Next(1000000, 9999999); // Fallback
        }
        #region Public Witnessing Reservations

        /// <summary>
        /// Upserts a reservation by ID. fromSharing marks an item received through congregation
        /// sharing, and fromApp marks one that came from the app; these two flags decide whether
        /// the item is restamped, re-shared or queued for the app.
        /// </summary>
        public void AddUpdatePublicWitnessingReservation(PublicWitnessingReservation publicWitnessingReservation, bool fromSharing, bool fromApp)
        {
            // The handler is attached before the item enters the collection, so edits made to it
            // afterwards are caught.
            publicWitnessingReservation.PropertyChanged += PropertyChangeHandler33;

            // Update the UI
            Application.Current.Dispatcher.Invoke(() =>
            {
                PublicWitnessingReservation? itemExist = PublicWitnessingReservations.FirstOrDefault(x => x.ID == publicWitnessingReservation.ID);
                // The lookup and IndexOf run inside the dispatcher call, so they see the same
                // collection state as the write that follows.
                int index = itemExist != null ? PublicWitnessingReservations.IndexOf(itemExist) : -1;
                if (index != -1)
                {
                    // Replacing at the found index keeps the item's position in the list; only a
                    // new ID is appended at the end.
                    PublicWitnessingReservations[index] = publicWitnessingReservation;
                }
                else
                {
                    PublicWitnessingReservations.Add(publicWitnessingReservation);
                }
            });

            // Items from sharing keep the timestamp they arrived with and do not restart the share
            // timer.
            if (!fromSharing)
            {
                DataTimestamps.PublicWitnessingReservationsTimestamp = HelperMethods.GetTimestampUtcNow;
                // The collection timestamp and the item timestamp receive one identical value, so
                // both record the same moment.
                publicWitnessingReservation.Timestamp = DataTimestamps.PublicWitnessingReservationsTimestamp;

                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }

                // An item that came from the app is not flagged to go back to it.
                if (!fromApp && CongregationApp.AppEnabled && CongregationApp.AppShowPublicWitnessing)
                {
                    // Only reservations dated later than six days before now are sent. One dated
                    // five days ago is flagged; one dated seven days ago is not.
                    if (publicWitnessingReservation.Date > DateTime.Now.AddDays(-6))
                    {
                        publicWitnessingReservation.SendToApp = true;
                    }
                }
            }

            reservationsDirty = true;
            StartResetSaveTimer();
            // The log receives the item's own Deleted value, so an upsert carrying a deleted item
            // is logged as a delete.
            DataConnection.LogWriter.WriteAddUpdateDeleteDataLog(this, publicWitnessingReservation, publicWitnessingReservation.Deleted, fromSharing, fromApp);
            RaisePropertyChanged(nameof(PublicWitnessingReservations));
            RaisePropertyChanged(nameof(PublicWitnessingReservationsList));
        }

        /// <summary>
        /// Runs when a property of a subscribed reservation changes. It restamps that reservation
        /// and the collection, then repeats the sharing, app and save steps of AddUpdate.
        /// </summary>
        private void PublicWitnessingReservationChanged(object? sender, PropertyChangedEventArgs e)
        {
            // The sender is cast directly, so this handler assumes it is attached only to
            // PublicWitnessingReservation objects.
            var publicWitnessingReservation = (PublicWitnessingReservation)sender;
            DataTimestamps.PublicWitnessingReservationsTimestamp = HelperMethods.GetTimestampUtcNow;
            publicWitnessingReservation.Timestamp = DataTimestamps.PublicWitnessingReservationsTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                StartSendSharedDataTimer();
            }

            // There is no fromApp flag here, so any edit to a recent reservation sets SendToApp.
            if (CongregationApp.AppEnabled && CongregationApp.AppShowPublicWitnessing)
            {
                if (publicWitnessingReservation.Date > DateTime.Now.AddDays(-6))
                {
                    publicWitnessingReservation.SendToApp = true;
                }
            }

            reservationsDirty = true;
            StartResetSaveTimer();
        }

        /// <summary>
        /// Marks the reservation with the given ID as deleted. If no item has that ID, nothing
        /// happens: no timestamp, flag or timer changes.
        /// </summary>
        public void DeletePublicWitnessingReservation(int id, bool fromApp)
        {
            // Update Current Data
            var foundItem = PublicWitnessingReservations.FirstOrDefault(x => x.ID == id);
            if (foundItem != null)
            {
                // One timestamp is used for both the collection and the item's Delete call, so the
                // two stay equal.
                var timestampUtcNow = HelperMethods.GetTimestampUtcNow;
                DataTimestamps.PublicWitnessingReservationsTimestamp = timestampUtcNow;

                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }

                if (!fromApp && CongregationApp.AppEnabled && CongregationApp.AppShowPublicWitnessing)
                {
                    if (foundItem.Date > DateTime.Now.AddDays(-6))
                    {
                        foundItem.SendToApp = true;
                    }
                }

                // The log is written before Delete runs, so it records the item in its pre-delete
                // state. fromSharing is always false on this path.
                DataConnection.LogWriter.WriteAddUpdateDeleteDataLog(this, foundItem, true, false, fromApp);
                // The item is not removed from PublicWitnessingReservations here; what Delete
                // changes on it is up to that method.
                foundItem.Delete(timestampUtcNow);
                reservationsDirty = true;
                StartResetSaveTimer();
                RaisePropertyChanged(nameof(PublicWitnessingReservations));
                RaisePropertyChanged(nameof(PublicWitnessingReservationsList));
            }
        }

        /// <summary>
        /// Gives every reservation the same fresh timestamp as the collection.
        /// </summary>
        public void UpdateAllPublicWitnessingReservationsTimestamp()
        {
            DataTimestamps.PublicWitnessingReservationsTimestamp = HelperMethods.GetTimestampUtcNow;
            // The loop runs over a ToList copy, so it is not enumerating the live collection while
            // it assigns to each item.
            foreach (var item in PublicWitnessingReservations.ToList())
            {
                item.Timestamp = DataTimestamps.PublicWitnessingReservationsTimestamp;
            }
        }

        /// <summary>
        /// Empties the reservations. pullData chooses which reset value the collection timestamp
        /// gets: -1 when true, 0 otherwise.
        /// </summary>
        public void ClearAllPublicWitnessingReservations(bool pullData = false)
        {
            PublicWitnessingReservations.Clear();
            if (pullData)
            {
                DataTimestamps.PublicWitnessingReservationsTimestamp = -1;
            }
            else
            {
                DataTimestamps.PublicWitnessingReservationsTimestamp = 0;
            }
            // The dirty flag and save timer still run after a clear, so the emptied state is
            // treated as a change.
            reservationsDirty = true;
            StartResetSaveTimer();
        }

        /// <summary>
        /// Same draw-and-check scheme as the locations ID, here checked against
        /// PublicWitnessingReservations with a 10000-draw cap.
        /// </summary>
        public int PublicWitnessingReservationsNextID()
        {
            // Ensure we don't check forever
            int attempts = 0;
            while (attempts < 10000)
            {
                attempts++;
                int id = Random.Next(1000000, 9999999);
                if (!PublicWitnessingReservations.Any(x => x.ID == id))
                {
                    return id;
                }
            }

            // Reached only after 10000 collisions; this draw is returned unchecked.
            return Random.Next(1000000, 9999999); // Fallback
        }
        #endregion
        #region Public Witnessing Templates

        /// <summary>
        /// Loads templates from the data folder, or from the backup when restoreFromBackup is set.
        /// It returns (true, "") on success, or false with the exception text.
        /// </summary>
        public (bool, string) LoadPublicWitnessingTemplates(bool restoreFromBackup)
        {
            try
            {
                foreach (PublicWitnessingTemplate publicWitnessingTemplate in FileReader.LoadPublicWitnessingTemplates(ProgramConstants.MY_DATA_FOLDER, restoreFromBackup))
                {
                    // Expired templates are logged and skipped, and FlagState32 is set, so the
                    // stored data differs from what is now held in memory.
                    if (DataConnection.CongregationSharingHelpers.HasDataExpired(publicWitnessingTemplate.ExpiryDate))
                    {
                        DataConnection.LogWriter.WriteExpiredDataLog(this, publicWitnessingTemplate);
                        FlagState32 = true;
                        StartResetSaveTimer();
                        continue;
                    }
                    publicWitnessingTemplate.PropertyChanged += PropertyChangeHandler34;
                    // Each add is marshalled onto the WPF UI thread, because a bound
                    // ObservableCollection must be changed on the thread that owns it.
                    Application.Current.Dispatcher.Invoke(() => PublicWitnessingTemplates.Add(publicWitnessingTemplate));
                }
                RaisePropertyChanged(nameof(PublicWitnessingTemplates));
                return (true, "");
            }
            catch (Exception ex)
            {
                // Templates added before the exception stay in the collection; only the tuple
                // reports the failure.
                return (false, $"LoadPublicWitnessingTemplates Error: {ex}");
            }
        }

        /// <summary>
        /// Upserts a template by ID, in the same way as reservations but with no app handling. Its
        /// changes set FlagState32 instead of reservationsDirty.
        /// </summary>
        public void AddUpdatePublicWitnessingTemplate(PublicWitnessingTemplate publicWitnessingTemplate, bool fromSharing)
        {
            publicWitnessingTemplate.PropertyChanged += PropertyChangeHandler34;

            // Update the UI
            Application.Current.Dispatcher.Invoke(() =>
            {
                PublicWitnessingTemplate? itemExist = PublicWitnessingTemplates.FirstOrDefault(x => x.ID == publicWitnessingTemplate.ID);
                int index = itemExist != null ? PublicWitnessingTemplates.IndexOf(itemExist) : -1;
                if (index != -1)
                {
                    PublicWitnessingTemplates[index] = publicWitnessingTemplate;
                }
                else
                {
                    PublicWitnessingTemplates.Add(publicWitnessingTemplate);
                }
            });

            // Shared templates keep their incoming timestamp and do not restart the share timer.
            if (!fromSharing)
            {
                DataTimestamps.PublicWitnessingTemplatesTimestamp = HelperMethods.GetTimestampUtcNow;
                publicWitnessingTemplate.Timestamp = DataTimestamps.PublicWitnessingTemplatesTimestamp;

                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }
            }

            FlagState32 = true;
            StartResetSaveTimer();
            // fromApp is always false for templates.
            DataConnection.LogWriter.WriteAddUpdateDeleteDataLog(this, publicWitnessingTemplate, publicWitnessingTemplate.Deleted, fromSharing, false);
            RaisePropertyChanged(nameof(PublicWitnessingTemplates));
        }

        /// <summary>
        /// Restamps an edited template and the collection with one value, then queues sharing and
        /// the save timer. The sender must be a PublicWitnessingTemplate.
        /// </summary>
        private void PublicWitnessingTemplateChanged(object? sender, PropertyChangedEventArgs e)
        {
            var publicWitnessingTemplate = (PublicWitnessingTemplate)sender;
            DataTimestamps.PublicWitnessingTemplatesTimestamp = HelperMethods.GetTimestampUtcNow;
            publicWitnessingTemplate.Timestamp = DataTimestamps.PublicWitnessingTemplatesTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                StartSendSharedDataTimer();
            }

            FlagState32 = true;
            StartResetSaveTimer();
        }

        /// <summary>
        /// Marks the template with this ID as deleted, using one timestamp for the collection and
        /// the item. An unknown ID changes nothing.
        /// </summary>
        public void DeletePublicWitnessingTemplate(int id)
        {
            // Update Current Data
            var foundItem = PublicWitnessingTemplates.FirstOrDefault(x => x.ID == id);
            if (foundItem != null)
            {
                var timestampUtcNow = HelperMethods.GetTimestampUtcNow;
                DataTimestamps.PublicWitnessingTemplatesTimestamp = timestampUtcNow;

                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }

                DataConnection.LogWriter.WriteAddUpdateDeleteDataLog(this, foundItem, true, false, false);
                foundItem.Delete(timestampUtcNow);
                FlagState32 = true;
                StartResetSaveTimer();
                RaisePropertyChanged(nameof(PublicWitnessingTemplates));
            }
        }

        /// <summary>
        /// Clears every template and stamps the collection. An already empty collection is left
        /// alone, with no timer or flag changes.
        /// </summary>
        public void RemoveAllPublicWitnessingTemplates()
        {
            if (PublicWitnessingTemplates.Count > 0)
            {
                // The share timer is started here without checking CongregationSharingEnabled.
                StartSendSharedDataTimer();
                DataTimestamps.PublicWitnessingTemplatesTimestamp = HelperMethods.GetTimestampUtcNow;
                // The items are removed from the collection itself here, not marked through
                // Delete.
                PublicWitnessingTemplates.Clear();
                FlagState32 = true;
                StartResetSaveTimer();
                RaisePropertyChanged(nameof(PublicWitnessingTemplates));
            }
        }

        public void UpdateAllPublicWitnessingTemplatesTimestamp()
        {
            DataTimestamps.PublicWitnessingTemplatesTimestamp = HelperMethods.GetTimestampUtcNow;
            foreach (var item in PublicWitnessingTemplates.ToList())
            {
                item.Timestamp = DataTimestamps.PublicWitnessingTemplatesTimestamp;
            }
        }

        /// <summary>
        /// pullData sets the template timestamp to -1; the default sets it to 0. FlagState32 and
        /// the save timer follow in both cases.
        /// </summary>
        public void ClearAllPublicWitnessingTemplates(bool pullData = false)
        {
            PublicWitnessingTemplates.Clear();
            if (pullData)
            {
                DataTimestamps.PublicWitnessingTemplatesTimestamp = -1;
            }
            else
            {
                DataTimestamps.PublicWitnessingTemplatesTimestamp = 0;
            }
            FlagState32 = true;
            StartResetSaveTimer();
        }

        /// <summary>
        /// Draws random IDs until one is absent from PublicWitnessingTemplates, giving up after
        /// 10000 tries with one unchecked draw.
        /// </summary>
        public int PublicWitnessingTemplatesNextID()
        {
            // Ensure we don't check forever
            int attempts = 0;
            while (attempts < 10000)
            {
                attempts++;
                int id = Random.Next(1000000, 9999999);
                if (!PublicWitnessingTemplates.Any(x => x.ID == id))
                {
                    return id;
                }
            }

            return Random.Next(1000000, 9999999); // Fallback
        }
        #endregion
        #region Maintenance Task Categories

        /// <summary>
        /// Loads categories from the data folder or backup, skipping expired ones. Any exception
        /// becomes (false, message), and categories added so far are kept.
        /// </summary>
        public (bool, string) LoadMaintenanceTaskCategories(bool restoreFromBackup)
        {
            try
            {
                foreach (MaintenanceTaskCategory maintenanceTaskCategory in FileReader.LoadMaintenanceTaskCategories(ProgramConstants.MY_DATA_FOLDER, restoreFromBackup))
                {
                    if (CongregationSharingHelpers.HasDataExpired(maintenanceTaskCategory.ExpiryDate))
                    {
                        LogWriter.WriteExpiredDataLog(this, maintenanceTaskCategory);
                        // An expired category sets FlagState34 and calls StartResetSaveTimer
                        // before the loop moves on to the next item.
                        FlagState34 = true;
                        StartResetSaveTimer();
                        continue;
                    }
                    maintenanceTaskCategory.PropertyChanged += PropertyChangeHandler36;
                    // The add is dispatched to the UI thread; the change notifications after the
                    // loop cover both the collection and MaintenanceTaskCategoriesList.
                    Application.Current.Dispatcher.Invoke(() => MaintenanceTaskCategories.Add(maintenanceTaskCategory));
                }
                RaisePropertyChanged(nameof(MaintenanceTaskCategories));
                RaisePropertyChanged(nameof(MaintenanceTaskCategoriesList));
                return (true, "");
            }
            catch (Exception ex)
            {
                return (false, $"LoadMaintenanceTaskCategories Error: {ex}");
            }
        }

        /// <summary>
        /// Upserts a category by ID on the UI thread. A local change restamps the item and starts
        /// the share timer if sharing is on; shared input keeps its timestamp.
        /// </summary>
        public void AddUpdateMaintenanceTaskCategory(MaintenanceTaskCategory maintenanceTaskCategory, bool fromSharing)
        {
            maintenanceTaskCategory.PropertyChanged += PropertyChangeHandler36;

            // Update the UI
            Application.Current.Dispatcher.Invoke(() =>
            {
                MaintenanceTaskCategory? itemExist = MaintenanceTaskCategories.FirstOrDefault(x => x.ID == maintenanceTaskCategory.ID);
                int index = itemExist != null ? MaintenanceTaskCategories.IndexOf(itemExist) : -1;
                if (index != -1)
                {
                    MaintenanceTaskCategories[index] = maintenanceTaskCategory;
                }
                else
                {
                    MaintenanceTaskCategories.Add(maintenanceTaskCategory);
                }
            });

            if (!fromSharing)
            {
                DataTimestamps.MaintenanceTaskCategoriesTimestamp = HelperMethods.GetTimestampUtcNow;
                maintenanceTaskCategory.Timestamp = DataTimestamps.MaintenanceTaskCategoriesTimestamp;
                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }
            }

            // FlagState34 and the save timer are set whether or not the category came from
            // sharing.
            FlagState34 = true;
            StartResetSaveTimer();
            LogWriter.WriteAddUpdateDeleteDataLog(this, maintenanceTaskCategory, maintenanceTaskCategory.Deleted, fromSharing, false);
            RaisePropertyChanged(nameof(MaintenanceTaskCategories));
            RaisePropertyChanged(nameof(MaintenanceTaskCategoriesList));
        }

        /// <summary>
        /// Unlike the reservation and template handlers, this one also raises change notifications
        /// for the category collection and its list, so views reading MaintenanceTaskCategoriesList
        /// are refreshed on each edit.
        /// </summary>
        private void MaintenanceTaskCategoryChanged(object? sender, PropertyChangedEventArgs e)
        {
            var maintenanceTaskCategory = (MaintenanceTaskCategory)sender;
            DataTimestamps.MaintenanceTaskCategoriesTimestamp = HelperMethods.GetTimestampUtcNow;
            maintenanceTaskCategory.Timestamp = DataTimestamps.MaintenanceTaskCategoriesTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                StartSendSharedDataTimer();
            }

            FlagState34 = true;
            StartResetSaveTimer();
            RaisePropertyChanged(nameof(MaintenanceTaskCategories));
            RaisePropertyChanged(nameof(MaintenanceTaskCategoriesList));
        }

        /// <summary>
        /// Marks the category with this ID as deleted, logging it first. Nothing changes if the ID
        /// is not found.
        /// </summary>
        public void DeleteMaintenanceTaskCategory(int id)
        {
            // Update Current Data
            var foundItem = MaintenanceTaskCategories.FirstOrDefault(x => x.ID == id);
            if (foundItem != null)
            {
                var timestampUtcNow = HelperMethods.GetTimestampUtcNow;
                DataTimestamps.MaintenanceTaskCategoriesTimestamp = timestampUtcNow;
                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }

                LogWriter.WriteAddUpdateDeleteDataLog(this, foundItem, true, false, false);
                foundItem.Delete(timestampUtcNow);
                FlagState34 = true;
                StartResetSaveTimer();
                RaisePropertyChanged(nameof(MaintenanceTaskCategories));
                RaisePropertyChanged(nameof(MaintenanceTaskCategoriesList));
            }
        }

        /// <summary>
        /// Restamps every category with the collection's new timestamp by enumerating the
        /// collection itself.
        /// </summary>
        public void UpdateAllMaintenanceTaskCategoriesTimestamp()
        {
            DataTimestamps.MaintenanceTaskCategoriesTimestamp = HelperMethods.GetTimestampUtcNow;
            foreach (var item in MaintenanceTaskCategories)
            {
                item.Timestamp = DataTimestamps.MaintenanceTaskCategoriesTimestamp;
            }
        }

        /// <summary>
        /// Empties the categories and resets their timestamp: -1 if pullData is true, 0 otherwise.
        /// </summary>
        public void ClearAllMaintenanceTaskCategories(bool pullData = false)
        {
            MaintenanceTaskCategories.Clear();
            if (pullData)
            {
                DataTimestamps.MaintenanceTaskCategoriesTimestamp = -1;
            }
            else
            {
                DataTimestamps.MaintenanceTaskCategoriesTimestamp = 0;
            }
            FlagState34 = true;
            StartResetSaveTimer();
        }

        /// <summary>
        /// Same random scheme as the other ID generators, but capped at 1000 draws before the
        /// unchecked fallback.
        /// </summary>
        public int MaintenanceTaskCategoriesNextID()
        {
            // Ensure we don't check forever
            int attempts = 0;
            while (attempts < 1000)
            {
                attempts++;
                int id = Random.Next(1000000, 9999999);
                if (!MaintenanceTaskCategories.Any(x => x.ID == id))
                {
                    return id;
                }
            }

            return Random.Next(1000000, 9999999); // Fallback
        }

        #endregion

        #region Maintenance Tasks

        /// <summary>
        /// Resolves a category name. A non-zero task ID whose task exists overrides the given
        /// category ID. For example, (5, 0) looks up category 5; (5, 12), where task 12 has
        /// CategoryID 7, looks up category 7; if task 12 is missing, it falls back to category 5.
        /// </summary>
        public string GetMaintenanceTaskCategoryName(int maintenanceTaskCategoryID, int maintenanceTaskID = 0)
        {
            var taskCategoryID = maintenanceTaskCategoryID;
            if (maintenanceTaskID != 0)
            {
                MaintenanceTask? maintenanceTask = MaintenanceTasksList.FirstOrDefault(x => x.ID == maintenanceTaskID);
                if (maintenanceTask != null)
                {
                    taskCategoryID = maintenanceTask.CategoryID;
                }
            }

            // The lookup reads MaintenanceTaskCategoriesList rather than the collection, and an
            // unknown category yields an empty string, not null.
            MaintenanceTaskCategory? maintenanceTaskCategory = MaintenanceTaskCategoriesList.FirstOrDefault(x => x.ID == taskCategoryID);
            return maintenanceTaskCategory == null ? "" : maintenanceTaskCategory.Name;
        }

        /// <summary>
        /// Loads tasks from the data folder or backup. Expired tasks are logged, skipped and
        /// flagged with FlagState33; failures return false with the exception text.
        /// </summary>
        public (bool, string) LoadMaintenanceTasks(bool restoreFromBackup)
        {
            try
            {
                foreach (MaintenanceTask maintenanceTask in FileReader.LoadMaintenanceTasks(ProgramConstants.MY_DATA_FOLDER, restoreFromBackup))
                {
                    if (CongregationSharingHelpers.HasDataExpired(maintenanceTask.ExpiryDate))
                    {
                        LogWriter.WriteExpiredDataLog(this, maintenanceTask);
                        FlagState33 = true;
                        StartResetSaveTimer();
                        continue;
                    }
                    // Only tasks that have not expired are subscribed and added, each through the
                    // UI dispatcher.
                    maintenanceTask.PropertyChanged += PropertyChangeHandler35;
                    Application.Current.Dispatcher.Invoke(() => MaintenanceTasks.Add(maintenanceTask));
                }
                RaisePropertyChanged(nameof(MaintenanceTasks));
                RaisePropertyChanged(nameof(MaintenanceTasksList));
                return (true, "");
            }
            catch (Exception ex)
            {
                return (false, $"LoadMaintenanceTasks Error: {ex}");
            }
        }

        /// <summary>
        /// Upserts a task by ID on the UI thread, replacing it in place or appending it. Locally
        /// made tasks get a fresh timestamp and start sharing; tasks from sharing keep theirs.
        /// </summary>
        public void AddUpdateMaintenanceTask(MaintenanceTask maintenanceTask, bool fromSharing)
        {
            maintenanceTask.PropertyChanged += PropertyChangeHandler35;

            // Update the UI
            Application.Current.Dispatcher.Invoke(() =>
            {
                MaintenanceTask? itemExist = MaintenanceTasks.FirstOrDefault(x => x.ID == maintenanceTask.ID);
                int index = itemExist != null ? MaintenanceTasks.IndexOf(itemExist) : -1;
                if (index != -1)
                {
                    MaintenanceTasks[index] = maintenanceTask;
                }
                else
                {
                    MaintenanceTasks.Add(maintenanceTask);
                }
            });

            if (!fromSharing)
            {
                DataTimestamps.MaintenanceTasksTimestamp = HelperMethods.GetTimestampUtcNow;
                maintenanceTask.Timestamp = DataTimestamps.MaintenanceTasksTimestamp;
                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }
            }

            // FlagState33, the save timer, the log entry and both change notifications run for
            // every upsert, shared or local.
            FlagState33 = true;
            StartResetSaveTimer();
            LogWriter.WriteAddUpdateDeleteDataLog(this, maintenanceTask, maintenanceTask.Deleted, fromSharing, false);
            RaisePropertyChanged(nameof(MaintenanceTasks));
            RaisePropertyChanged(nameof(MaintenanceTasksList));
        }
        #endregion
    }
