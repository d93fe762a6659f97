/*
 * Manages duty records and field service locations in the view model. It deletes duties, restamps
 * and clears collections, picks random duty IDs, resolves display names and person IDs, and adds
 * or replaces locations. Each edit writes a collection timestamp in DataTimestamps, sets
 * FlagState26 for duties or FlagState27 for locations, and starts the reset-save timer. Local
 * deletes and local location edits also start the shared-data send timer when congregation sharing
 * is enabled. Deleting a recent duty can queue its week's Monday or Saturday in the midweek or
 * weekend send-to-app lists so the app schedule is refreshed.
 */
using LiveCharts;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using MicroMvvm;
using System.Collections.ObjectModel;
using System.Windows;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Models;

    /// <summary>
    /// The main data object for the app. Contains all the app's data, like the duties and notifications objects that hold data about the duties and notification objects.
    /// The data object also contains the logic for getting and updating data, to keep processing consistent throughout the app.
    /// </summary>
    public sealed partial class CongregationDataViewModel : ObservableObject
    {
        /// <summary>
        /// Does nothing when no duty has the given ID. The single timestamp read here goes to both
        /// the collection timestamp and the duty's Delete call, so the two values match.
        /// </summary>
        public void DeleteDuty(int id)
        {
            // If several duties share the ID, only the first match is deleted.
            var duty = Duties.FirstOrDefault(x => x.ID == id);
            if (duty != null)
            {
                var timestampDeleted = HelperMethods.GetTimestampUtcNow;
                DataTimestamps.DutiesTimestamp = timestampDeleted;
                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }
                // The app update applies when any of three tests passes. A garden care duty with
                // GardenCareAssignByPeriod 1 or a maintenance duty passes if dated on or after the
                // first day of the current month. Any duty passes if dated no more than 7 days
                // ago, or later. For example, a maintenance duty dated 13 days ago but still in
                // this month qualifies, while a standard duty dated 13 days ago does not.
                if (CongregationApp.AppEnabled)
                {
                    // Need to send schedule update to app as well; the check if schedule should be sent to app is done in the method to avoid having the same method call twice in this method
                    // Check if assign date is within the current or next month (since month schedule can be created for the current and/or next month) before sending update
                    if (((HelperMethods.IsGardenCareDuty(duty.Type) && CongregationSchedule.GardenCareAssignByPeriod == 1 && duty.Date >= new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1)) ||
                        (HelperMethods.IsMaintenanceDuty(duty.Type) && duty.Date >= new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1))) ||
                        (duty.Date >= DateTime.Now.AddDays(-7)))
                    {
                        // Only duties with an assignee (UserID not 0) that are not assigned to a
                        // neighbor congregation are flagged for sending.
                        if (duty.AssignTo != AssignToTypes.NeighborCongregation && duty.UserID != 0)
                        {
                            duty.SendToApp = true;
                        }

                        // Maintenance duties never queue meeting schedule weeks; only the
                        // SendToApp flag above applies to them.
                        if (!HelperMethods.IsMaintenanceDuty(duty.Type))
                        {
                            // Limits queuing to duties dated no later than
                            // MONTHS_TO_SEND_CLM_SCHEDULE months from now.
                            if (duty.Date <= DateTime.Now.AddMonths(ProgramConstants.MONTHS_TO_SEND_CLM_SCHEDULE))
                            {
                                // Duties dated on a Monday, cleaning duties when CleaningAssignBy
                                // is 0, and every garden care duty queue the Monday of their week
                                // for the midweek schedule.
                                if (duty.Date.DayOfWeek == DayOfWeek.Monday || (HelperMethods.IsCleaningDuty(duty.Type) && CongregationSchedule.CleaningAssignBy == 0) || HelperMethods.IsGardenCareDuty(duty.Type))
                                {
                                    var monday = HelperMethods.GetMondayOfWeek(duty.Date);
                                    // The Contains check keeps one entry per Monday, even when
                                    // several deleted duties fall in the same week.
                                    if (!MidweekMeetingScheduleDutiesSendToAppDates.Contains((monday, -2)))
                                    {
                                        MidweekMeetingScheduleDutiesSendToAppDates.Add((monday, -2));
                                    }
                                }
                                // Saturday-dated duties, standard duties assigned by week,
                                // cleaning duties when CleaningAssignBy is 0, and garden care
                                // duties queue the week's Saturday. Cleaning and garden care
                                // duties therefore queue both the Monday and the Saturday of their
                                // week.
                                if (duty.Date.DayOfWeek == DayOfWeek.Saturday || (HelperMethods.IsStandardDuty(duty.Type) && CongregationSchedule.DutiesAssignBy == (int)ScheduleGroupings.Week) ||
                                    (HelperMethods.IsCleaningDuty(duty.Type) && CongregationSchedule.CleaningAssignBy == 0) || HelperMethods.IsGardenCareDuty(duty.Type))
                                {
                                    var saturday = HelperMethods.GetSaturdayOfWeek(duty.Date);
                                    if (!WeekendMeetingScheduleDutiesSendToAppDates.Contains((saturday, -2)))
                                    {
                                        WeekendMeetingScheduleDutiesSendToAppDates.Add((saturday, -2));
                                    }
                                }
                            }
                        }
                    }
                }

                // The log entry is written, with the delete flag set, before Delete changes the
                // duty.
                LogWriter.WriteAddUpdateDeleteDataLog(this, duty, true);
                duty.Delete(timestampDeleted);

                // Setting the flag and restarting the save timer causes the duties data to be
                // saved after the change.
                FlagState26 = true;
                StartResetSaveTimer();

                // Both the collection and its list view are notified so bound UI refreshes.
                RaisePropertyChanged(nameof(Duties));
                RaisePropertyChanged(nameof(DutiesList));
            }
        }

        /// <summary>
        /// Gives the collection and every duty the same new timestamp. It sets no save flag and
        /// starts no timer, so callers handle saving.
        /// </summary>
        public void UpdateAllDutiesTimestamp()
        {
            DataTimestamps.DutiesTimestamp = HelperMethods.GetTimestampUtcNow;

            // ToList iterates over a snapshot, so changes to Duties during the loop do not break
            // the enumeration.
            foreach (var duty in Duties.ToList())
            {
                duty.Timestamp = DataTimestamps.DutiesTimestamp;
            }
        }

        /// <summary>
        /// Only the timestamp differs between the two modes: pullData writes -1 and otherwise 0. No
        /// property change is raised and the sharing timer is not started.
        /// </summary>
        public void ClearAllDuties(bool pullData = false)
        {
            Duties.Clear();

            FlagState26 = true;
            StartResetSaveTimer();

            if (pullData)
            {
                DataTimestamps.DutiesTimestamp = -1;
            }
            else
            {
                DataTimestamps.DutiesTimestamp = 0;
            }
        }

        /// <summary>
        /// Tries up to 100000 random IDs and returns the first one not used by any duty.
        /// </summary>
        public int DutyNextID()
        {
            // Generate a random ID that should not already exist
            for (var i = 0; i < 100000; i++)
            {
                // The upper bound of Random.Next is exclusive, so IDs fall between 1000000 and
                // 9999998, always seven digits.
                var id = Random.Next(1000000, 9999999);
                // Each attempt scans the whole Duties collection.
                if (!Duties.Any(x => x.ID == id))
                {
                    return id;
                }
            }

            // Reached only after every attempt collides. It returns a value from 1 to 99999
            // without checking Duties.
            return Random.Next(1, 100000);
        }

        /// <summary>
        /// Maps each pair of duty type values to the name configured in CongregationSchedule. The
        /// Duty4 name covers four type values (P1 to P4), while the others cover two.
        /// </summary>
        public string GetDutyNameCongregationLanguage(Duty duty)
        {
            if (duty.Type == DutyTypes.Duty1P1 || duty.Type == DutyTypes.Duty1P2)
            {
                return CongregationSchedule.Duty1Name;
            }
            if (duty.Type == DutyTypes.Duty2P1 || duty.Type == DutyTypes.Duty2P2)
            {
                return CongregationSchedule.Duty2Name;
            }
            if (duty.Type == DutyTypes.Duty3P1 || duty.Type == DutyTypes.Duty3P2)
            {
                return CongregationSchedule.Duty3Name;
            }
            if (duty.Type == DutyTypes.Duty4P1 || duty.Type == DutyTypes.Duty4P2 || duty.Type == DutyTypes.Duty4P3 || duty.Type == DutyTypes.Duty4P4)
            {
                return CongregationSchedule.Duty4Name;
            }
            if (duty.Type == DutyTypes.Duty5P1 || duty.Type == DutyTypes.Duty5P2)
            {
                return CongregationSchedule.Duty5Name;
            }
            if (duty.Type == DutyTypes.Duty6P1 || duty.Type == DutyTypes.Duty6P2)
            {
                return CongregationSchedule.Duty6Name;
            }
            if (duty.Type == DutyTypes.Duty7P1 || duty.Type == DutyTypes.Duty7P2)
            {
                return CongregationSchedule.Duty7Name;
            }
            if (duty.Type == DutyTypes.Duty8P1 || duty.Type == DutyTypes.Duty8P2)
            {
                return CongregationSchedule.Duty8Name;
            }
            if (duty.Type == DutyTypes.Duty9P1 || duty.Type == DutyTypes.Duty9P2)
            {
                return CongregationSchedule.Duty9Name;
            }
            if (duty.Type == DutyTypes.CleaningType1U1 || duty.Type == DutyTypes.CleaningType1U2)
            {
                return CongregationSchedule.CleaningType1;
            }
            if (duty.Type == DutyTypes.CleaningType2U1 || duty.Type == DutyTypes.CleaningType2U2)
            {
                return CongregationSchedule.CleaningType2;
            }
            if (duty.Type == DutyTypes.CleaningType3U1 || duty.Type == DutyTypes.CleaningType3U2)
            {
                return CongregationSchedule.CleaningType3;
            }
            if (duty.Type == DutyTypes.CleaningType4U1 || duty.Type == DutyTypes.CleaningType4U2)
            {
                return CongregationSchedule.CleaningType4;
            }
            if (duty.Type == DutyTypes.GardenCareType1U1 || duty.Type == DutyTypes.GardenCareType1U2)
            {
                return CongregationSchedule.GardenCareType1;
            }
            if (duty.Type == DutyTypes.GardenCareType2U1 || duty.Type == DutyTypes.GardenCareType2U2)
            {
                return CongregationSchedule.GardenCareType2;
            }
            // Maintenance duties take their name from the matching maintenance task. If none
            // matches, they use the congregation-language maintenance label when
            // CongregationLanguageUI is loaded.
            if (HelperMethods.IsMaintenanceDuty(duty.Type))
            {
                // Matched by the duty's MaintenanceTaskID against task IDs.
                var maintenanceTask = MaintenanceTasksList.FirstOrDefault(x => x.ID == duty.MaintenanceTaskID);
                if (maintenanceTask != null)
                {
                    return maintenanceTask.Name;
                }
                // Should not get to here for maintenance
                if (CongregationLanguageUI != null)
                {
                    return CongregationLanguageUI.MaintenanceTask;
                }
            }

            // Should never get to here
            return "";
        }

        /// <summary>
        /// Returns an empty string for a null duty. Otherwise it resolves the name from the current
        /// group or person lists by UserID, using AssignTo to pick which list.
        /// </summary>
        public string GetDutyUserName(Duty duty)
        {
            string userName = "";
            if (duty != null)
            {
                // Return name for display
                if (duty.AssignTo == AssignToTypes.FieldServiceGroup)
                {
                    userName = GetFieldServiceGroupName(duty.UserID);
                }
                else if (duty.AssignTo == AssignToTypes.OtherGroup)
                {
                    userName = GetOtherGroupName(duty.UserID);
                }
                else
                {
                    // Every AssignTo value except the two group types is looked up as a person, in
                    // display-name format.
                    userName = GetPersonName(duty.UserID, NameFormats.DisplayName, "", false);
                }

                // A whitespace-only name also counts as not found.
                if (string.IsNullOrWhiteSpace(userName))
                {
                    // No person, field service group or other group found; may have been deleted, so just use the stored value
                    userName = duty.UserName;
                }
            }

            return userName;
        }

        /// <summary>
        /// Returns the people who should receive a duty. AssignTo types not handled here, such as a
        /// neighbor congregation, yield an empty list.
        /// </summary>
        public List<int> GetDutyPersonIDs(Duty duty)
        {
            var personIDs = new List<int>();
            if (duty.AssignTo == AssignToTypes.Person)
            {
                var person = PersonsList.FirstOrDefault(x => x.PersonID == duty.UserID);
                if (person != null)
                {
                    // A person with a positive DelegateID is replaced by that delegate, so at most
                    // one ID is returned for a person assignment.
                    var delegateOrPersonID = person.PersonID;
                    if (person.DelegateID > 0)
                    {
                        delegateOrPersonID = person.DelegateID;
                    }
                    personIDs.Add(delegateOrPersonID);
                }
            }
            else if (duty.AssignTo == AssignToTypes.FieldServiceGroup)
            {
                // Field service group assignments return every person in PersonsList whose group
                // ID equals the duty's UserID. These IDs are not mapped to delegates.
                personIDs = PersonsList.Where(x => x.FieldServiceGroupID == duty.UserID).Select(x => x.PersonID).ToList();
            }
            else if (duty.AssignTo == AssignToTypes.OtherGroup)
            {
                var otherGroup = OtherGroupsList.FirstOrDefault(x => x.ID == duty.UserID);
                if (otherGroup != null)
                {
                    foreach (var speakerID in otherGroup.PersonsInGroup)
                    {
                        // Speaker IDs are converted to person IDs, and non-positive results are
                        // skipped, so unmapped speakers are left out.
                        var delegateOrPersonID = HelperMethods.SpeakerIDToPersonID(speakerID);
                        if (delegateOrPersonID > 0)
                        {
                            personIDs.Add(delegateOrPersonID);
                        }
                    }
                }
            }
            else if (duty.AssignTo == AssignToTypes.MyCongregation)
            {
                // A whole-congregation assignment uses everyone in PersonsListApp.
                personIDs = PersonsListApp.Select(x => x.PersonID).ToList();
            }

            return personIDs;
        }

        public List<FieldServiceSchedule> FieldServiceSchedules
        {
            get { return _fieldServiceSchedules; }
            set
            {
                // Compares references, so notification happens only when a different list instance
                // is assigned, not when the current list's contents change.
                if (_fieldServiceSchedules != value)
                {
                    _fieldServiceSchedules = value;
                    RaisePropertyChanged(nameof(FieldServiceSchedules));
                }
            }
        }
        
        /// <summary>
        /// Inserts a location or replaces the one with the same ID, then timestamps, flags, logs
        /// and notifies. When fromSharing is true, the incoming timestamp is kept and no
        /// shared-data send is started.
        /// </summary>
        public void AddUpdateFieldServiceLocation(FieldServiceLocation fieldServiceLocation, bool fromSharing)
        {
            fieldServiceLocation.PropertyChanged += PropertyChangeHandler29;
            // Dispatcher.Invoke runs synchronously on the UI thread, so the collection has changed
            // by the time the timestamp code below runs.
            Application.Current.Dispatcher.Invoke(delegate
            {
                // Use application dispatcher to update collection object from sharing, as it would otherwise not work because it is on a different thread
                var item = FieldServiceLocations.FirstOrDefault(x => x.ID == fieldServiceLocation.ID);
                // IndexOf locates the matched item. An index of -1 means no location has this ID,
                // so it is appended.
                var index = item != null ? FieldServiceLocations.IndexOf(item) : -1;
                if (index != -1)
                {
                    FieldServiceLocations[index] = fieldServiceLocation;
                }
                else
                {
                    FieldServiceLocations.Add(fieldServiceLocation);
                }
            });
            if (!fromSharing)
            {
                DataTimestamps.FieldServiceLocationsTimestamp = HelperMethods.GetTimestampUtcNow;
                fieldServiceLocation.Timestamp = DataTimestamps.FieldServiceLocationsTimestamp;

                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }
            }

            FlagState27 = true;
            StartResetSaveTimer();

            // The location's Deleted flag is passed to the logger, so a soft-deleted location is
            // logged as a delete.
            LogWriter.WriteAddUpdateDeleteDataLog(this, fieldServiceLocation, fieldServiceLocation.Deleted, fromSharing);

            RaisePropertyChanged(nameof(FieldServiceLocations));
            RaisePropertyChanged(nameof(FieldServiceLocationsList));
        }

        /// <summary>
        /// Gives the collection and every location one shared new timestamp, iterating a snapshot.
        /// No save flag or timer is set.
        /// </summary>
        public void UpdateAllFieldServiceLocationsTimestamp()
        {
            DataTimestamps.FieldServiceLocationsTimestamp = HelperMethods.GetTimestampUtcNow;

            foreach (var fieldServiceLocation in FieldServiceLocations.ToList())
            {
                fieldServiceLocation.Timestamp = DataTimestamps.FieldServiceLocationsTimestamp;
            }
        }

        /// <summary>
        /// The timestamp is -1 when pullData is true and 0 otherwise. Unlike ClearAllDuties, this
        /// sets the timestamp before flagging the save.
        /// </summary>
        public void ClearAllFieldServiceLocations(bool pullData = false)
        {
            FieldServiceLocations.Clear();

            if (pullData)
            {
                DataTimestamps.FieldServiceLocationsTimestamp = -1;
            }
            else
            {
                DataTimestamps.FieldServiceLocationsTimestamp = 0;
            }

            FlagState27 = true;
            StartResetSaveTimer();
        }
    }
