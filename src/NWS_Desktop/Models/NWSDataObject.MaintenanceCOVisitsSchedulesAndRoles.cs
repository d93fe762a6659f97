/*
 * Keeps the view model's maintenance tasks, CO visit activities, schedules and roles in step with
 * edits, deletions, loads and clears. The AddUpdate methods insert or replace an item by ID on the
 * UI dispatcher and subscribe its PropertyChanged. The Changed and Delete methods stamp the
 * collection's timestamp in DataTimestamps, copy it onto the item, start the shared-data timer
 * when congregation sharing is on, set that kind's FlagState field, call StartResetSaveTimer and
 * raise notifications for the bound list properties. When the congregation app is enabled,
 * maintenance and CO visit edits also set SendToApp on related duties or congregation events.
 */
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using ThinkGeo.UI.Wpf;
using NWS_Desktop.Models;

    public sealed partial class CongregationDataViewModel : ObservableObject
    {
        private void MaintenanceTaskChanged(object sender, PropertyChangedEventArgs e)
        {
            // The sender is assumed to be a MaintenanceTask; any other sender throws an
            // InvalidCastException here.
            MaintenanceTask maintenanceTask = (MaintenanceTask)sender;
            // The collection timestamp and the task's own timestamp get one identical value, so
            // the task counts as changed exactly as recently as the collection.
            DataTimestamps.MaintenanceTasksTimestamp = HelperMethods.GetTimestampUtcNow;
            maintenanceTask.Timestamp = DataTimestamps.MaintenanceTasksTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                StartSendSharedDataTimer();
            }

            if (CongregationApp.AppEnabled)
            {
                // Only these three properties matter to the app, so a change to any other property
                // never re-sends duties.
                if (e.PropertyName == "Name" || e.PropertyName == "Description" || e.PropertyName == "DatesCompleted")
                {
                    // Only duties dated on or after the first day of the current month are picked.
                    // A duty earlier in the current month still qualifies, and one from the month
                    // before does not.
                    foreach (Duty d in DutiesList.Where(x => HelperMethods.IsMaintenanceDuty(x.Type) && x.Date >= new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1) && x.MaintenanceTaskID == maintenanceTask.ID))
                    {
                        // Duties handed to a neighbor congregation or with UserID 0 have no app
                        // user to receive them, so they are left unflagged.
                        if (d.AssignTo != AssignToTypes.NeighborCongregation && d.UserID != 0)
                        {
                            d.SendToApp = true;
                        }
                    }
                }
            }

            // FlagState33 is the flag shared by every maintenance task change in this file. It is
            // set before StartResetSaveTimer on each path.
            FlagState33 = true;
            StartResetSaveTimer();
            // Both the collection and its list view are raised so bindings to either one refresh.
            RaisePropertyChanged("MaintenanceTasks");
            RaisePropertyChanged("MaintenanceTasksList");
        }
        /// <summary>
        /// Looks the task up in MaintenanceTasks and does nothing when no task has the ID.
        /// </summary>
        public void DeleteMaintenanceTask(int id)
        {
            MaintenanceTask maintenanceTask = MaintenanceTasks.FirstOrDefault(x => x.ID == id);
            if (maintenanceTask != null)
            {
                // One timestamp is taken once and used for both the collection stamp and the
                // task's Delete call, so the two always match.
                long nowTimestamp = HelperMethods.GetTimestampUtcNow;
                DataTimestamps.MaintenanceTasksTimestamp = nowTimestamp;
                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }
                // ToList takes a snapshot of the matching duties first, so the loop does not walk
                // DutiesList live while DeleteDuty runs on each one.
                foreach (Duty d in DutiesList.Where(x => HelperMethods.IsMaintenanceDuty(x.Type) && x.MaintenanceTaskID == maintenanceTask.ID).ToList())
                {
                    DeleteDuty(d.ID);
                    // SendToApp is set on the duty object after DeleteDuty, using the same user
                    // and AssignTo checks as MaintenanceTaskChanged.
                    if (CongregationApp.AppEnabled)
                    {
                        if (d.AssignTo != AssignToTypes.NeighborCongregation && d.UserID != 0)
                        {
                            d.SendToApp = true;
                        }
                    }
                }
                // The log entry is written before Delete, while the task still holds its
                // pre-delete state. The task stays in MaintenanceTasks and is handed nowTimestamp
                // rather than removed.
                LogWriter.WriteAddUpdateDeleteDataLog(this, maintenanceTask, true);
                maintenanceTask.Delete(nowTimestamp);
                FlagState33 = true;
                StartResetSaveTimer();
                RaisePropertyChanged("MaintenanceTasks");
                RaisePropertyChanged("MaintenanceTasksList");
            }
        }
        /// <summary>
        /// Gives every task the same fresh timestamp, so each one looks newly changed. Nothing is
        /// flagged for saving and no sharing timer is started.
        /// </summary>
        public void UpdateAllMaintenanceTasksTimestamp()
        {
            DataTimestamps.MaintenanceTasksTimestamp = HelperMethods.GetTimestampUtcNow;
            foreach (MaintenanceTask m in MaintenanceTasks)
            {
                m.Timestamp = DataTimestamps.MaintenanceTasksTimestamp;
            }
        }
        /// <summary>
        /// pullData picks the reset value. A pull sets the timestamp to -1 and a plain clear sets
        /// it to 0, so later code can tell the two cases apart.
        /// </summary>
        public void ClearAllMaintenanceTasks(bool pullData = false)
        {
            MaintenanceTasks.Clear();
            if (pullData)
            {
                DataTimestamps.MaintenanceTasksTimestamp = -1;
            }
            else
            {
                DataTimestamps.MaintenanceTasksTimestamp = 0;
            }
            FlagState33 = true;
            StartResetSaveTimer();
        }
        /// <summary>
        /// Clears tasks first, then categories, passing the same pullData to both so their
        /// timestamps reset alike.
        /// </summary>
        public void ClearAllMaintenance(bool pullData = false)
        {
            ClearAllMaintenanceTasks(pullData);
            ClearAllMaintenanceTaskCategories(pullData);
        }
        /// <summary>
        /// Draws up to 1000 random 7-digit IDs, from 1,000,000 to 9,999,998 because Random.Next's
        /// upper bound is exclusive. It returns the first one no existing task uses.
        /// </summary>
        public int MaintenanceTasksNextID()
        {
            for (int i = 0; i < 1000; i++)
            {
                int newID = Random.Next(1000000, 9999999);
                if (MaintenanceTasks.Any(x => x.ID == newID))
                {
                    // ID Exists, need to loop again
                }
                else
                {
                    return newID;
                }
            }
            // After 1000 collisions, this last draw is returned without checking it against
            // existing IDs.
            return Random.Next(1000000, 9999999); // Just in case, return something after x loops.
        }
        
        /// <summary>
        /// Searches MaintenanceTasksList, not MaintenanceTasks. An unknown ID gives an empty string
        /// instead of null.
        /// </summary>
        public string GetMaintenanceTaskName(int maintenanceTaskID)
        {
            MaintenanceTask maintenanceTask = MaintenanceTasksList.FirstOrDefault(x => x.ID == maintenanceTaskID);
            if (maintenanceTask == null)
            {
                return "";
            }
            return maintenanceTask.Name;
        }

        /// <summary>
        /// Returns false for an unknown ID. Otherwise it reports whether any completion date falls
        /// in the same year and month as date.
        /// </summary>
        public bool GetMaintenanceTaskCompleted(int maintenanceTaskID, DateTime date)
        {
            MaintenanceTask maintenanceTask = MaintenanceTasksList.FirstOrDefault(x => x.ID == maintenanceTaskID);
            if (maintenanceTask == null)
            {
                return false;
            }
            // Both sides are formatted as "yyyyMM" with the invariant culture, so the day is
            // ignored. The 5th and the 28th of one month give the same six digits and match, while
            // the same day in another year does not.
            return maintenanceTask.DatesCompleted.Any(x => x.ToString("yyyyMM", CultureInfo.InvariantCulture) == date.ToString("yyyyMM", CultureInfo.InvariantCulture));
        }
        public void AddUpdateCOVisitActivity(COVisitActivity cOVisitActivity, bool fromSharing)
        {
            // The handler is attached before the item enters the collection, and it is attached on
            // every call.
            cOVisitActivity.PropertyChanged += PropertyChangeHandler37;
            // Dispatcher.Invoke runs the lookup and change synchronously on the UI thread. The
            // collection is bound to the UI, and the steps below rely on the change already being
            // done.
            Application.Current.Dispatcher.Invoke(delegate
            {
                COVisitActivity exists = COVisitActivities.FirstOrDefault(x => x.ID == cOVisitActivity.ID);
                int index = exists != null ? COVisitActivities.IndexOf(exists) : -1;
                if (index != -1)
                {
                    // Replacing at the found index keeps the item's position in the list instead
                    // of moving it to the end.
                    COVisitActivities[index] = cOVisitActivity;    // Update the CO Visit Activity in the list
                }
                else
                {
                    COVisitActivities.Add(cOVisitActivity);  // Add the new CO Visit Activity to the list
                }
            });
            // Items that arrive through sharing keep their incoming timestamp and do not trigger
            // another share or an app resend. Only local edits are re-stamped.
            if (!fromSharing)
            {
                DataTimestamps.COVisitActivitiesTimestamp = HelperMethods.GetTimestampUtcNow;
                cOVisitActivity.Timestamp = DataTimestamps.COVisitActivitiesTimestamp;
                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }
                if (CongregationApp.AppEnabled)
                {
                    // Only an event with a start date can match, which makes StartDate.Value below
                    // safe to read.
                    CongregationEvent congregationEvent = CongregationEventsList.FirstOrDefault(x => x.ID == cOVisitActivity.EventID && x.StartDate.HasValue);
                    // An event qualifies if it started no more than six days ago (or starts later)
                    // or is still running. An event that started 3 days ago qualifies. One that
                    // started 10 days ago qualifies only if its end date is still in the future.
                    if (congregationEvent != null && (congregationEvent.StartDate.Value >= DateTime.Now.AddDays(-6) || (congregationEvent.EndDate.HasValue && congregationEvent.EndDate > DateTime.Now)))
                    {
                        congregationEvent.SendToApp = true;
                        // The events timestamp is bumped along with SendToApp, so the event is
                        // also seen as changed data.
                        DataTimestamps.CongregationEventsTimestamp = HelperMethods.GetTimestampUtcNow; // Update Congregation Events Timestamp
                        congregationEvent.Timestamp = DataTimestamps.CongregationEventsTimestamp;
                    }
                }
            }
            FlagState35 = true;
            StartResetSaveTimer();
            // The item's own Deleted flag decides whether this is logged as a deletion.
            LogWriter.WriteAddUpdateDeleteDataLog(this, cOVisitActivity, cOVisitActivity.Deleted, fromSharing);
            RaisePropertyChanged("COVisitActivities");
            RaisePropertyChanged("COVisitActivitiesList");
        }
        /// <summary>
        /// Runs the same stamping, sharing and app-event steps as a local AddUpdateCOVisitActivity,
        /// without touching the collection.
        /// </summary>
        private void COVisitActivityChanged(object sender, PropertyChangedEventArgs e)
        {
            COVisitActivity cOVisitActivity = (COVisitActivity)sender;
            DataTimestamps.COVisitActivitiesTimestamp = HelperMethods.GetTimestampUtcNow;
            cOVisitActivity.Timestamp = DataTimestamps.COVisitActivitiesTimestamp;
            if (Congregation.CongregationSharingEnabled)
            {
                StartSendSharedDataTimer();
            }
            if (CongregationApp.AppEnabled)
            {
                CongregationEvent congregationEvent = CongregationEventsList.FirstOrDefault(x => x.ID == cOVisitActivity.EventID && x.StartDate.HasValue);
                if (congregationEvent != null && (congregationEvent.StartDate.Value >= DateTime.Now.AddDays(-6) || (congregationEvent.EndDate.HasValue && congregationEvent.EndDate > DateTime.Now)))
                {
                    congregationEvent.SendToApp = true;
                    DataTimestamps.CongregationEventsTimestamp = HelperMethods.GetTimestampUtcNow; // Update Congregation Events Timestamp
                    congregationEvent.Timestamp = DataTimestamps.CongregationEventsTimestamp;
                }
            }
            FlagState35 = true;
            StartResetSaveTimer();
            RaisePropertyChanged("COVisitActivities");
            RaisePropertyChanged("COVisitActivitiesList");
            // DiagnosticsReport.COVisitActivity is set on each property change.
            DiagnosticsReport.COVisitActivity = true;
        }
        /// <summary>
        /// Does nothing when no activity has the ID. A found activity is passed a timestamp through
        /// Delete rather than removed from COVisitActivities.
        /// </summary>
        public void DeleteCOVisitActivity(int id)
        {
            COVisitActivity cOVisitActivity = COVisitActivities.FirstOrDefault(x => x.ID == id);
            if (cOVisitActivity != null)
            {
                long nowTimestamp = HelperMethods.GetTimestampUtcNow;
                DataTimestamps.COVisitActivitiesTimestamp = nowTimestamp;
                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }
                if (CongregationApp.AppEnabled)
                {
                    // The same six-day or still-running test as the other CO visit paths decides
                    // whether the linked event is flagged for the app.
                    CongregationEvent congregationEvent = CongregationEventsList.FirstOrDefault(x => x.ID == cOVisitActivity.EventID && x.StartDate.HasValue);
                    if (congregationEvent != null && (congregationEvent.StartDate.Value >= DateTime.Now.AddDays(-6) || (congregationEvent.EndDate.HasValue && congregationEvent.EndDate > DateTime.Now)))
                    {
                        // Here only SendToApp is set, and the congregation events timestamp is
                        // left as it is.
                        congregationEvent.SendToApp = true;
                    }
                }
                // The log is written before Delete changes the activity, using the same order as
                // DeleteMaintenanceTask.
                LogWriter.WriteAddUpdateDeleteDataLog(this, cOVisitActivity, true);
                cOVisitActivity.Delete(nowTimestamp);
                FlagState35 = true;
                StartResetSaveTimer();
                RaisePropertyChanged("COVisitActivities");
                RaisePropertyChanged("COVisitActivitiesList");
            }
        }

        public void UpdateAllCOVisitActivitiesTimestamp()
        {
            DataTimestamps.COVisitActivitiesTimestamp = HelperMethods.GetTimestampUtcNow;
            // Iterates a ToList copy, so the loop works over a fixed set of items.
            foreach (COVisitActivity c in COVisitActivities.ToList())
            {
                c.Timestamp = DataTimestamps.COVisitActivitiesTimestamp;
            }
        }
        /// <summary>
        /// Follows the same pullData rule as ClearAllMaintenanceTasks: -1 after a pull, 0
        /// otherwise.
        /// </summary>
        public void ClearAllCOVisitActivities(bool pullData = false)
        {
            COVisitActivities.Clear();
            if (pullData)
            {
                DataTimestamps.COVisitActivitiesTimestamp = -1;
            }
            else
            {
                DataTimestamps.COVisitActivitiesTimestamp = 0;
            }
            FlagState35 = true;
            StartResetSaveTimer();
        }
        /// <summary>
        /// Draws up to 10000 random 8-digit IDs, from 10,000,000 to 99,999,998, before giving up.
        /// </summary>
        public int COVisitActivitiesNextID()
        {
            for (int i = 0; i < 10000; i++)
            {
                int newID = Random.Next(10000000, 99999999);
                if (COVisitActivities.Any(x => x.ID == newID))
                {
                    // ID Exists, need to loop again
                }
                else
                {
                    return newID;
                }
            }
            // This fallback is returned without a uniqueness check.
            return Random.Next(10000000, 99999999); // Just in case, return something after x loops.
        }
        /// <summary>
        /// Returns a success flag and a message. The message is empty on success and holds the
        /// exception text on failure, so callers never see the exception thrown.
        /// </summary>
        public (bool, string) LoadSchedules(bool restoreFromBackup)
        {
            try
            {
                // Schedules are read from the data folder. restoreFromBackup is passed straight to
                // the reader to choose its source.
                foreach (Schedule schedule in FileReader.LoadSchedules(ProgramConstants.MY_DATA_FOLDER, restoreFromBackup))
                {
                    // Expired schedules are logged and skipped, and FlagState36 is set so the next
                    // save writes the data without them.
                    if (CongregationSharingHelpers.HasDataExpired(schedule.ExpiryDate))
                    {
                        LogWriter.WriteExpiredDataLog(this, schedule);
                        FlagState36 = true;
                        StartResetSaveTimer();
                    }
                    else
                    {
                        schedule.PropertyChanged += PropertyChangeHandler38;
                        // Each schedule is added on the UI thread one at a time, in the order the
                        // reader returns them.
                        Application.Current.Dispatcher.Invoke(delegate { Schedules.Add(schedule); });
                    }
                }
                return (true, "");
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown partway through the loop, stops loading.
                // Schedules already added stay in the collection.
                return (false, "LoadSchedules Error: " + ex);
            }
        }
        /// <summary>
        /// Follows the same insert-or-replace, sharing and logging rules as
        /// AddUpdateCOVisitActivity, but without any app resend.
        /// </summary>
        public void AddUpdateSchedule(Schedule schedule, bool fromSharing)
        {
            schedule.PropertyChanged += PropertyChangeHandler38;
            Application.Current.Dispatcher.Invoke(delegate
            {
                Schedule exists = Schedules.FirstOrDefault(x => x.ID == schedule.ID);
                int index = exists != null ? Schedules.IndexOf(exists) : -1;
                if (index != -1)
                {
                    Schedules[index] = schedule;    // Update the Schedule in the list
                }
                else
                {
                    Schedules.Add(schedule);  // Add the new Schedule to the list
                }
            });
            if (!fromSharing)
            {
                DataTimestamps.SchedulesTimestamp = HelperMethods.GetTimestampUtcNow;
                schedule.Timestamp = DataTimestamps.SchedulesTimestamp;
                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }
            }
            FlagState36 = true;
            StartResetSaveTimer();
            LogWriter.WriteAddUpdateDeleteDataLog(this, schedule, schedule.Deleted, fromSharing);
            RaisePropertyChanged("Schedules");
            RaisePropertyChanged("SchedulesList");
            // SchedulesListUser is raised as well, so the user-facing schedule view refreshes
            // along with the other two.
            RaisePropertyChanged("SchedulesListUser");
        }
        /// <summary>
        /// Re-stamps the changed schedule and the collection with one value and starts the sharing
        /// timer when sharing is on.
        /// </summary>
        private void ScheduleChanged(object sender, PropertyChangedEventArgs e)
        {
            Schedule schedule = (Schedule)sender;
            DataTimestamps.SchedulesTimestamp = HelperMethods.GetTimestampUtcNow;
            schedule.Timestamp = DataTimestamps.SchedulesTimestamp;
            if (Congregation.CongregationSharingEnabled)
            {
                StartSendSharedDataTimer();
            }
            FlagState36 = true;
            StartResetSaveTimer();
            RaisePropertyChanged("Schedules");
            RaisePropertyChanged("SchedulesList");
            RaisePropertyChanged("SchedulesListUser");
        }
        public void UpdateAllSchedulesTimestamp()
        {
            DataTimestamps.SchedulesTimestamp = HelperMethods.GetTimestampUtcNow;
            foreach (Schedule s in Schedules.ToList())
            {
                s.Timestamp = DataTimestamps.SchedulesTimestamp;
            }
        }
        /// <summary>
        /// -1 after a pull and 0 otherwise, as with the other ClearAll methods.
        /// </summary>
        public void ClearAllSchedules(bool pullData = false)
        {
            Schedules.Clear();
            if (pullData)
            {
                DataTimestamps.SchedulesTimestamp = -1;
            }
            else
            {
                DataTimestamps.SchedulesTimestamp = 0;
            }
            FlagState36 = true;
            StartResetSaveTimer();
        }
        /// <summary>
        /// Uses the same 8-digit range and 10000-try limit as COVisitActivitiesNextID, checked
        /// against Schedules.
        /// </summary>
        public int ScheduleNextID()
        {
            for (int i = 0; i < 10000; i++)
            {
                int newID = Random.Next(10000000, 99999999);

                if (Schedules.Any(x => x.ID == newID))
                {
                    // ID Exists, need to loop again
                }
                else
                {
                    return newID;
                }
            }
            return Random.Next(10000000, 99999999); // Just in case, return something after x loops.
        }
        /// <summary>
        /// Follows the same insert-or-replace, sharing and logging rules as AddUpdateSchedule,
        /// using FlagState37.
        /// </summary>
        public void AddUpdateRole(Role role, bool fromSharing)
        {
            role.PropertyChanged += PropertyChangeHandler39;
            Application.Current.Dispatcher.Invoke(delegate
            {
                Role exists = Roles.FirstOrDefault(x => x.ID == role.ID);
                int index = exists != null ? Roles.IndexOf(exists) : -1;
                if (index != -1)
                {
                    Roles[index] = role;    // Update the Role in the list
                }
                else
                {
                    Roles.Add(role);  // Add the new Role to the list
                }
            });
            if (!fromSharing)
            {
                DataTimestamps.RolesTimestamp = HelperMethods.GetTimestampUtcNow;
                role.Timestamp = DataTimestamps.RolesTimestamp;
                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }
            }
            FlagState37 = true;
            StartResetSaveTimer();
            LogWriter.WriteAddUpdateDeleteDataLog(this, role, role.Deleted, fromSharing);
            RaisePropertyChanged("Roles");
            RaisePropertyChanged("RolesList");
        }
        /// <summary>
        /// Besides the usual stamping and save steps, this sets DiagnosticsReport.PublicSpeakers on
        /// each role property change.
        /// </summary>
        private void RoleChanged(object sender, PropertyChangedEventArgs e)
        {
            Role role = (Role)sender;
            DataTimestamps.RolesTimestamp = HelperMethods.GetTimestampUtcNow;
            role.Timestamp = DataTimestamps.RolesTimestamp;
            if (Congregation.CongregationSharingEnabled)
            {
                StartSendSharedDataTimer();
            }
            FlagState37 = true;
            StartResetSaveTimer();
            RaisePropertyChanged("Roles");
            RaisePropertyChanged("RolesList");
            DiagnosticsReport.PublicSpeakers = true;
        }
        /// <summary>
        /// Every role gets one shared fresh timestamp. The loop runs over a ToList copy of Roles.
        /// </summary>
        public void UpdateAllRolesTimestamp()
        {
            DataTimestamps.RolesTimestamp = HelperMethods.GetTimestampUtcNow;
            foreach (Role r in Roles.ToList())
            {
                r.Timestamp = DataTimestamps.RolesTimestamp;
            }
        }
        /// <summary>
        /// The timestamp resets to -1 when pulling and to 0 otherwise.
        /// </summary>
        public void ClearAllRoles(bool pullData = false)
        {
            Roles.Clear();
            if (pullData)
            {
                DataTimestamps.RolesTimestamp = -1;
            }
            else
            {
                DataTimestamps.RolesTimestamp = 0;
            }
            FlagState37 = true;
            StartResetSaveTimer();
        }
        /// <summary>
        /// Draws random 8-digit IDs not yet used by any role, with up to 10000 tries. The value at
        /// the end is returned unchecked.
        /// </summary>
        public int RoleNextID()
        {
            for (int i = 0; i < 10000; i++)
            {
                int newID = Random.Next(10000000, 99999999);
                if (Roles.Any(x => x.ID == newID))
                {
                    // ID Exists, need to loop again
                }
                else
                {
                    return newID;
                }
            }
            return Random.Next(10000000, 99999999); // Just in case, return something after x loops.
        }
    }
