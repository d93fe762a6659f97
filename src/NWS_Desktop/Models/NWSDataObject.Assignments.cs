using MicroMvvm;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

    public sealed partial class CongregationDataViewModel : ObservableObject
    {

        #region Assignment Methods
        /// <summary>
        /// AssignmentChanged (wired by propertychanged event to property)
        /// </summary>
        private void AssignmentChanged(object sender, PropertyChangedEventArgs e)
        {
            // Handler for every assignment's PropertyChanged; any property change restamps the
            // assignment, restarts the sharing and save timers and may queue it for the app. The
            // cast assumes only Assignment instances are subscribed.
            var assignment = (Assignment)sender;

            // update timestamps and assignment timestamp
            if (HelperMethods.IsAssignmentPublicTalk(assignment.Type))
            {
                // The category timestamp is taken once and copied onto the assignment so both
                // carry the same value; the branches are checked in this order, so a type matching
                // more than one helper only updates the first category.
                DataTimestamps.AssignmentsPTTimestamp = HelperMethods.GetTimestampUtcNow;
                assignment.Timestamp = DataTimestamps.AssignmentsPTTimestamp;
            }
            else if (HelperMethods.IsAssignmentWeekend(assignment.Type))
            {
                DataTimestamps.AssignmentsWeekendTimestamp = HelperMethods.GetTimestampUtcNow;
                assignment.Timestamp = DataTimestamps.AssignmentsWeekendTimestamp;
            }
            else if (HelperMethods.IsAssignmentFieldService(assignment.Type))
            {
                DataTimestamps.AssignmentsFieldServiceTimestamp = HelperMethods.GetTimestampUtcNow;
                assignment.Timestamp = DataTimestamps.AssignmentsFieldServiceTimestamp;
            }

            // start sharing process (if enabled)
            if (Congregation.CongregationSharingEnabled)
            {
                // Restarting the timer on each change batches rapid edits into one send rather
                // than one per property change.
                StartSendSharedDataTimer(); // update timer for sharing
            }

            // App queuing only considers assignments dated no earlier than seven days ago and
            // whose UserID is not -5; older history and that ID are never marked for the app.
            if (CongregationApp.AppEnabled)
            {
                // For example, with today being the 15th, an assignment on the 8th still qualifies
                // and one on the 7th does not, because the cutoff keeps the current time of day.
                if (assignment.Date >= DateTime.Now.AddDays(-7) && assignment.UserID != ProgramConstants.PERSON_ID_PENDING)
                {
                    //mark as send to app and update
                    if (!(assignment.Type == AssignmentTypes.LocalPublicTalk && assignment.PublicSpeakerCongregationID != Congregation.ID) &&
                        (CongregationApp.SendFieldServiceAssignments || !HelperMethods.IsAssignmentFieldService(assignment.Type)) && assignment.UserID != 0)
                    {
                        // An assignment is flagged only when it has a UserID other than 0, is not
                        // a local talk given by a speaker from another congregation, and is not a
                        // field service assignment unless those are enabled for the app.
                        assignment.SendToApp = true;
                    }

                    // Non-field-service types take this branch even when they are not flagged
                    // above, because the whole weekend schedule for that date is resent, not just
                    // the single assignment.
                    if (!HelperMethods.IsAssignmentFieldService(assignment.Type))
                    {
                        // weekend assignment - if < MONTHS_TO_SEND_WEEKEND_SCHEDULE, included whole weekend schedule so add date to list
                        if (assignment.Date <= DateTime.Now.AddMonths(ProgramConstants.MONTHS_TO_SEND_WEEKEND_SCHEDULE))
                        {
                            // The key pairs the date with the language group, so the same date in
                            // two language groups queues two schedule sends; the Contains check
                            // keeps each pair in the list once.
                            var assignmentDT = (assignment.Date, assignment.LanguageGroupID);
                            if (!WeekendMeetingScheduleAssignmentsSendToAppDates.Contains(assignmentDT))
                            {
                                WeekendMeetingScheduleAssignmentsSendToAppDates.Add(assignmentDT);
                            }
                        }
                    }
                    else if (CongregationApp.AppShowFieldServiceSchedule && HelperMethods.IsAssignmentFieldService(assignment.Type))
                    {
                        // field service meeting schedule - if < MONTHS_TO_SEND_FIELD_SERVICE_SCHEDULE, included whole field service meeting schedule so add applicable field service schedule to list
                        if (assignment.Date <= DateTime.Now.AddMonths(ProgramConstants.MONTHS_TO_SEND_FIELD_SERVICE_SCHEDULE))
                        {
                            // Field service schedules are stored one per week and keyed by Monday,
                            // so any day of the week maps to the same schedule; comparing .Date
                            // ignores the time of day.
                            var mondayDate = HelperMethods.GetMondayOfWeek(assignment.Date);
                            var fieldServiceSchedule = FieldServiceSchedules.FirstOrDefault(x => x.Date.Date == mondayDate.Date);
                            if (fieldServiceSchedule == null)
                            {
                                // When no schedule exists for the week yet, one is created with
                                // only its Monday date so the app has something to receive.
                                fieldServiceSchedule = new FieldServiceSchedule
                                {
                                    Date = mondayDate
                                };
                                FieldServiceSchedules.Add(fieldServiceSchedule);
                            }
                            fieldServiceSchedule.SendToApp = true;
                            // SendToAppDate is local time, not UTC like the timestamps above.
                            fieldServiceSchedule.SendToAppDate = DateTime.Now;
                        }
                    }
                }
            }

            // The flag must be set before the timer restart so that the pending save includes
            // assignments.
            FlagState25 = true;
            StartResetSaveTimer(); // update timer for saving

            // last publictalk
            if (assignment.Type == AssignmentTypes.LocalPublicTalk)
            {
                // Only local and away talks set diagnostics flags; other types leave the report
                // unchanged.
                DiagnosticsReport.PTLocal = true;
            }
            else if (assignment.Type == AssignmentTypes.AwayPublicTalk)
            {
                DiagnosticsReport.PTAway = true;
            }
        }
        /// <summary>
        /// DeleteAssignment
        /// </summary>
        public void DeleteAssignment(int id)
        {
            // An unknown id does nothing: no timestamp, log, save or property change.
            var assignment = Assignments.FirstOrDefault(x => x.ID == id);
            if (assignment != null)
            {
                // One timestamp is shared by the category and by Delete so the deletion and the
                // category change carry the same value.
                var newTimestamp = HelperMethods.GetTimestampUtcNow;
                if (HelperMethods.IsAssignmentPublicTalk(assignment.Type))
                {
                    DataTimestamps.AssignmentsPTTimestamp = newTimestamp;
                }
                else if (HelperMethods.IsAssignmentWeekend(assignment.Type))
                {
                    DataTimestamps.AssignmentsWeekendTimestamp = newTimestamp;
                }
                else if (HelperMethods.IsAssignmentFieldService(assignment.Type))
                {
                    DataTimestamps.AssignmentsFieldServiceTimestamp = newTimestamp;
                }

                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }

                if (CongregationApp.AppEnabled)
                {
                    // The same app rules as AssignmentChanged apply so the app learns of the
                    // removal, except that field service schedules are not queued here.
                    if (assignment.Date >= DateTime.Now.AddDays(-7) && assignment.UserID != ProgramConstants.PERSON_ID_PENDING)
                    {
                        //mark as send to app and update
                        if (!(assignment.Type == AssignmentTypes.LocalPublicTalk && assignment.PublicSpeakerCongregationID != Congregation.ID) &&
                            (CongregationApp.SendFieldServiceAssignments || !HelperMethods.IsAssignmentFieldService(assignment.Type)) && assignment.UserID != 0)
                        {
                            assignment.SendToApp = true;
                        }

                        // weekend assignment - if < MONTHS_TO_SEND_WEEKEND_SCHEDULE, included whole weekend schedule so add date to list
                        if (!HelperMethods.IsAssignmentFieldService(assignment.Type))
                        {
                            if (assignment.Date <= DateTime.Now.AddMonths(ProgramConstants.MONTHS_TO_SEND_WEEKEND_SCHEDULE))
                            {
                                var assignmentDT = (assignment.Date, assignment.LanguageGroupID);
                                if (!WeekendMeetingScheduleAssignmentsSendToAppDates.Contains(assignmentDT))
                                {
                                    WeekendMeetingScheduleAssignmentsSendToAppDates.Add(assignmentDT);
                                }
                            }
                        }
                    }
                }
                // The log is written before Delete, while the assignment still holds its
                // pre-delete state; the true argument records it as a delete.
                LogWriter.WriteAddUpdateDeleteDataLog(this, assignment, true);
                // The assignment stays in the collection marked deleted with the new timestamp
                // rather than being removed, so the deletion can still be shared and saved.
                assignment.Delete(newTimestamp);

                FlagState25 = true;
                StartResetSaveTimer(); // update timer for saving

                // Both names are raised because AssignmentsList is derived from Assignments and
                // bindings to either need a refresh.
                RaisePropertyChanged("Assignments");
                RaisePropertyChanged("AssignmentsList");
            }
        }
        /// <summary>
        /// UpdateAllAssignmentsPTTimestamp - update timestamp for all PT assignments in the list to NOW and set timestamp variable
        /// </summary>
        public void UpdateAllAssignmentsPTTimestamp()
        {
            // Every public talk assignment gets the same new value, so the whole category looks
            // newer than any earlier snapshot.
            DataTimestamps.AssignmentsPTTimestamp = HelperMethods.GetTimestampUtcNow;
            foreach (var a in Assignments.Where(x => HelperMethods.IsAssignmentPublicTalk(x.Type)))
            {
                a.Timestamp = DataTimestamps.AssignmentsPTTimestamp;
            }
        }
        /// <summary>
        /// UpdateAllAssignmentsWeekendTimestamp - update timestamp for all weekend assignments in the list to NOW and set timestamp variable
        /// </summary>
        public void UpdateAllAssignmentsWeekendTimestamp()
        {
            DataTimestamps.AssignmentsWeekendTimestamp = HelperMethods.GetTimestampUtcNow;
            foreach (var a in Assignments.Where(x => HelperMethods.IsAssignmentWeekend(x.Type)))
            {
                a.Timestamp = DataTimestamps.AssignmentsWeekendTimestamp;
            }
        }
        /// <summary>
        /// UpdateAllAssignmentsFieldServiceTimestamp - update timestamp for all field service assignments in the list to NOW and set timestamp variable
        /// </summary>
        public void UpdateAllAssignmentsFieldServiceTimestamp()
        {
            DataTimestamps.AssignmentsFieldServiceTimestamp = HelperMethods.GetTimestampUtcNow;
            foreach (var a in Assignments.Where(x => HelperMethods.IsAssignmentFieldService(x.Type)))
            {
                a.Timestamp = DataTimestamps.AssignmentsFieldServiceTimestamp;
            }
        }
        /// <summary>
        /// ClearAssignments
        /// </summary>
        public void ClearAllAssignmentsPT(bool pullData = false)
        {
            // ToList takes a snapshot first because removing items from the collection while
            // enumerating the live query would throw.
            foreach (var assignment in Assignments.Where(x => HelperMethods.IsAssignmentPublicTalk(x.Type)).ToList())
            {
                // These are removed outright, not marked deleted, so nothing is kept behind to
                // share as a deletion.
                Assignments.Remove(assignment);
            }

            FlagState25 = true;
            StartResetSaveTimer(); // update timer for saving

            if (pullData)
            {
                // The timestamp is -1 when pullData is set and 0 otherwise, so later code can tell
                // a cleared category meant to be pulled again from one simply emptied.
                DataTimestamps.AssignmentsPTTimestamp = -1;
            }
            else
            {
                DataTimestamps.AssignmentsPTTimestamp = 0;
            }
        }
        /// <summary>
        /// ClearAssignments
        /// </summary>
        public void ClearAllAssignmentsWeekend(bool pullData = false)
        {
            foreach (var assignment in Assignments.Where(x => HelperMethods.IsAssignmentWeekend(x.Type)).ToList())
            {
                Assignments.Remove(assignment);
            }

            FlagState25 = true;
            StartResetSaveTimer(); // update timer for saving

            if (pullData)
            {
                DataTimestamps.AssignmentsWeekendTimestamp = -1;
            }
            else
            {
                DataTimestamps.AssignmentsWeekendTimestamp = 0;
            }
        }
        /// <summary>
        /// ClearAssignments
        /// </summary>
        public void ClearAllAssignmentsFieldService(bool pullData = false)
        {
            foreach (var assignment in Assignments.Where(x => HelperMethods.IsAssignmentFieldService(x.Type)).ToList())
            {
                Assignments.Remove(assignment);
            }

            FlagState25 = true;
            StartResetSaveTimer(); // update timer for saving

            if (pullData)
            {
                DataTimestamps.AssignmentsFieldServiceTimestamp = -1;
            }
            else
            {
                DataTimestamps.AssignmentsFieldServiceTimestamp = 0;
            }
        }
        /// <summary>
        /// AssignmentNextID (find next available assignment ID)
        /// </summary>
        public int AssignmentNextID()
        {
            // IDs are random in 1000000..4999998, since the upper bound of Random.Next is
            // exclusive, and each candidate is checked against existing assignments, including
            // deleted ones still in the list.
            for (int i = 0; i < 100000; i++)
            {
                var newID = Random.Next(1000000, 4999999);
                if (!Assignments.Any(x => x.ID == newID))
                {
                    return newID;
                }
            }

            // After 100000 collisions a random ID is returned without checking, so it may
            // duplicate an existing one.
            return Random.Next(1000000, 4999999);
        }
        /// <summary>
        /// GetAssignmentName (finds string name for specified type)
        /// </summary>
        public string GetAssignmentName(AssignmentTypes type)
        {
            // Public talk and chairman titles come from the program UI strings; the Watchtower
            // reader and custom types use congregation-defined names. Hospitality and unknown
            // types return an empty string.
            if (type == AssignmentTypes.LocalPublicTalk)
                return ProgramUI.LocalPublicSpeaker;
            if (type == AssignmentTypes.AwayPublicTalk)
                return ProgramUI.AwayPublicSpeaker;
            if (type == AssignmentTypes.Chairman)
                return ProgramUI.WeekendChairman;
            if (type == AssignmentTypes.WatchtowerReader)
                return CongregationSchedule.CustomWatchtowerReader;
            if (type == AssignmentTypes.CustomWeekend1)
                return CongregationSchedule.CustomWeekendAssignment1;
            if (type == AssignmentTypes.CustomWeekend2)
                return CongregationSchedule.CustomWeekendAssignment2;
            if (type == AssignmentTypes.FieldServiceConductor)
                return ProgramUI.FieldServiceConductor;
            if (type == AssignmentTypes.CustomFieldService)
                return CongregationSchedule.CustomFSAssignmentName;
            return "";
        }
        /// <summary>
        /// GetAssignmentNameLanguage (finds string name for specified type and language group)
        /// </summary>
        public string GetAssignmentNameLanguage(AssignmentTypes type, OtherGroup languageGroup = null, int languageGroupID = 0)
        {
            // The congregation's own language UI is the default; a group object with ID above 0
            // wins over languageGroupID, and a lookup that finds nothing keeps the default.
            var programUI = CongregationLanguageUI;

            if (languageGroup != null && languageGroup.ID > 0)
            {
                programUI = languageGroup.LanguageUI;
            }
            else if (languageGroupID > 0)
            {
                languageGroup = OtherGroupsList.FirstOrDefault(x => x.ID == languageGroupID);
                if (languageGroup != null && languageGroup.ID > 0)
                {
                    programUI = languageGroup.LanguageUI;
                }
            }

            // With no UI available every type returns an empty string, including the custom names
            // that do not depend on the UI.
            if (programUI != null)
            {
                if (type == AssignmentTypes.LocalPublicTalk)
                    return programUI.LocalPublicTalk;
                if (type == AssignmentTypes.AwayPublicTalk)
                    return programUI.AwayPublicTalk;
                if (type == AssignmentTypes.Chairman)
                    return programUI.Chairman;
                // Custom and Watchtower reader names come from the congregation schedule, so they
                // are the same in every language group.
                if (type == AssignmentTypes.WatchtowerReader)
                    return CongregationSchedule.CustomWatchtowerReader;
                if (type == AssignmentTypes.CustomWeekend1)
                    return CongregationSchedule.CustomWeekendAssignment1;
                if (type == AssignmentTypes.CustomWeekend2)
                    return CongregationSchedule.CustomWeekendAssignment2;
                if (type == AssignmentTypes.Hospitality)
                    return programUI.Hospitality;
                if (type == AssignmentTypes.FieldServiceConductor)
                    return programUI.FieldServiceConductor;
                if (type == AssignmentTypes.CustomFieldService)
                    return CongregationSchedule.CustomFSAssignmentName;
            }
            return "";
        }
        /// <summary>
        /// GetAssignmentName (returns displayname for assignment, person = name, group = group name)
        /// </summary>
        public string GetAssignmentName(Assignment assignment)
        {
            var name = "";

            if (assignment != null)
            {
                if (assignment.AssignTo == AssignToTypes.FieldServiceGroup)
                {
                    name = GetFieldServiceGroupName(assignment.UserID);
                }
                else if (assignment.AssignTo == AssignToTypes.OtherGroup)
                {
                    name = GetOtherGroupName(assignment.UserID);
                }
                else
                {
                    name = GetPersonName(assignment.UserID, NameFormats.DisplayName);
                }

                // Falls back to the name stored on the assignment when the lookup gives nothing,
                // such as a person no longer in the lists. A null assignment returns an empty
                // string.
                if (string.IsNullOrWhiteSpace(name))
                {
                    name = assignment.UserName;
                }
            }

            return name;
        }
        /// <summary>
        /// GetRecentAssignmentPT - find recent local talk date
        /// </summary>
        public DateTime? GetRecentAssignmentPT(int personID)
        {
            // The newest local public talk date for the person, or null if they have none; deleted
            // assignments are not excluded here.
            return Assignments.OrderByDescending(x => x.Date).FirstOrDefault(x => x.UserID == personID && x.Type == AssignmentTypes.LocalPublicTalk)?.Date;
        }
        /// <summary>
        /// GetAssignmentPersonIDs (find personIDs involved in assignment, broken out from a group)
        /// </summary>
        public List<int> GetAssignmentPersonIDs(Assignment assignment)
        {
            var personIDs = new List<int>();

            // For a single person, the DelegateID replaces the person when it is above 0, so the
            // result names who actually takes the part. An unknown person gives an empty list.
            if (assignment.AssignTo == AssignToTypes.MyCongregation)
            {
                var person = PersonsList.FirstOrDefault(x => x.PersonID == assignment.UserID);
                if (person != null)
                {
                    var tempID = person.PersonID;
                    if (person.DelegateID > 0)
                    {
                        tempID = person.DelegateID;
                    }
                    personIDs.Add(tempID);
                }
            }
            else if (assignment.AssignTo == AssignToTypes.FieldServiceGroup)
            {
                // For a field service group, UserID holds the group ID and every member is
                // returned, with no delegate substitution.
                personIDs = PersonsList.Where(x => x.FieldServiceGroupID == assignment.UserID).Select(x => x.PersonID).ToList();
            }
            else if (assignment.AssignTo == AssignToTypes.OtherGroup)
            {
                var group = OtherGroupsList.FirstOrDefault(x => x.ID == assignment.UserID);
                if (group != null)
                {
                    foreach (var speakerID in group.PersonsInGroup)
                    {
                        // Other group members are stored as speaker IDs; only those that map to a
                        // person ID above 0 are kept.
                        var personID = HelperMethods.SpeakerIDToPersonID(speakerID);
                        if (personID > 0)
                        {
                            personIDs.Add(personID);
                        }
                    }
                }
            }

            return personIDs;
        }
        #endregion
        #region Duty Properties and Methods
        /// <summary>
        /// AddUpdateDuty: update, prop changed, and save
        /// </summary>
        public void AddUpdateDuty(Duty duty, bool fromSharing)
        {

            // subscribe to changed events
            duty.PropertyChanged += PropertyChangeHandler28;

            // add to list
            Application.Current.Dispatcher.Invoke(() =>
            {
                // A duty with the same ID replaces the existing one in place, which keeps its
                // position; otherwise it is appended.
                var origDuty = Duties.FirstOrDefault(x => x.ID == duty.ID);
                var index = Duties.IndexOf(origDuty);
                if (index != -1)
                {
                    Duties[index] = duty;
                }
                else
                {
                    Duties.Add(duty);
                }
            });

            // mark as changed
            if (!fromSharing)
            {
                // Duties that come from sharing keep their incoming timestamp and are not reshared
                // or queued for the app, which avoids echoing them back.
                DataTimestamps.DutiesTimestamp = HelperMethods.GetTimestampUtcNow;
                duty.Timestamp = DataTimestamps.DutiesTimestamp;

                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer(); // update timer for sharing
                }

                if (CongregationApp.AppEnabled)
                {
                    // everything except maintenance duty - send if date is within 1 week
                    // maintenance duty - if garden care and assign by = period and date is within current and next months OR maintenance duty and duty date is in current and next months
                    if ((HelperMethods.IsGardenCareDuty(duty.Type) && CongregationSchedule.GardenCareAssignByPeriod == 1 && duty.Date >= new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1)) ||
                        (HelperMethods.IsMaintenanceDuty(duty.Type) && duty.Date >= new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1)) || duty.Date >= DateTime.Now.AddDays(-7))
                    {
                        //mark as send to app and update
                        if (duty.AssignTo == AssignToTypes.MyCongregation || (duty.AssignTo != AssignToTypes.NeighborCongregation && duty.UserID > 0))
                        {
                            duty.SendToApp = true;
                        }

                        // everything except maintenance duty - if < MONTHS_TO_SEND_CLM_SCHEDULE, included whole weekend schedule so add date to list
                        // everything except maintenance duty AND everything except weekend duty - if < MONTHS_TO_SEND_CLM_SCHEDULE, included whole weekend schedule so add date to list
                        if (!HelperMethods.IsMaintenanceDuty(duty.Type))
                        {
                            if (duty.Date <= DateTime.Now.AddMonths(ProgramConstants.MONTHS_TO_SEND_CLM_SCHEDULE))
                            {

                                // add all dates, doesn't matter which day of the week we only display the Monday/Saturday date and only include type(s) that match date day of the week
                                // do this because a stand duty or matl duty might not be on the same day as another, such as Stand on Sunday and Matl on Saturday but both should display on Sat
                                // also, cleaning might just be Saturday, gardening might be Monday, etc...
                                if (duty.Date.DayOfWeek == DayOfWeek.Monday ||
                                    ((HelperMethods.IsCleaningDuty(duty.Type) && CongregationSchedule.CleaningAssignBy == 0) || HelperMethods.IsGardenCareDuty(duty.Type)))
                                {
                                    // -2 stands in the language group slot of the key so duty
                                    // dates share the tuple shape used for assignments.
                                    var dutyDT = (HelperMethods.GetMondayOfWeek(duty.Date), -2);
                                    if (!MidweekMeetingScheduleDutiesSendToAppDates.Contains(dutyDT))
                                    {
                                        MidweekMeetingScheduleDutiesSendToAppDates.Add(dutyDT);
                                    }
                                }

                                // Standard duties, cleaning when CleaningAssignBy is 0, and garden
                                // care queue the Saturday weekend schedule whatever their weekday,
                                // so a Sunday stand duty appears on Saturday.
                                if (duty.Date.DayOfWeek == DayOfWeek.Saturday ||
                                    ((HelperMethods.IsStandardDuty(duty.Type) && CongregationSchedule.DutiesAssignBy == (int)ScheduleGroupings.Week) ||
                                    ((HelperMethods.IsCleaningDuty(duty.Type) && CongregationSchedule.CleaningAssignBy == 0) || HelperMethods.IsGardenCareDuty(duty.Type))))
                                {
                                    var dutyDT = (HelperMethods.GetSaturdayOfWeek(duty.Date), -2);
                                    if (!WeekendMeetingScheduleDutiesSendToAppDates.Contains(dutyDT))
                                    {
                                        WeekendMeetingScheduleDutiesSendToAppDates.Add(dutyDT);
                                    }
                                }
                            }
                        }

                        // sending data for one task will send for all tasks for that day (in that category)
                        if (HelperMethods.IsMaintenanceDuty(duty.Type))
                        {
                            // Other duties for the same maintenance task and day are flagged too,
                            // so the app gets the full task for that day; neighbour congregation
                            // entries are left out.
                            var dutiesSameTask = DutiesList.Where(x => x.MaintenanceTaskID == duty.MaintenanceTaskID &&
                                                                       x.ID != duty.ID &&
                                                                       x.Date.Date == duty.Date.Date);
                            foreach (var d in dutiesSameTask)
                            {
                                if (d.AssignTo != AssignToTypes.NeighborCongregation)
                                {
                                    d.SendToApp = true;
                                }
                            }
                        }

                    }
                }

                // last updated
                if (HelperMethods.IsCleaningDuty(duty.Type))
                {
                    DiagnosticsReport.Cleaning = true;
                }
                else if (HelperMethods.IsGardenCareDuty(duty.Type))
                {
                    DiagnosticsReport.GardenCare = true;
                }
                else
                {
                    DiagnosticsReport.Duties = true;
                }
            }

            FlagState26 = true;
            StartResetSaveTimer(); // update timer for saving

            // The log also runs for shared duties, and it passes the duty's Deleted flag so a
            // shared delete is logged as one.
            LogWriter.WriteAddUpdateDeleteDataLog(this, duty, duty.Deleted, fromSharing);

            RaisePropertyChanged("Duties");
            RaisePropertyChanged("DutiesList");
        }
        /// <summary>
        /// DutyChanged (wired by propertychanged event to property)
        /// </summary>
        private void DutyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change restamps the duty, including changes made while it is being
            // applied.
            var duty = (Duty)sender;

            // update timestamps
            DataTimestamps.DutiesTimestamp = HelperMethods.GetTimestampUtcNow;
            duty.Timestamp = DataTimestamps.DutiesTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                StartSendSharedDataTimer(); // update timer for sharing
            }

            if (CongregationApp.AppEnabled)
            {
                // everything except maintenance duty - send if date is within 1 week
                // maintenance duty - if garden care and assign by = period and date is within current and next months OR maintenance duty and duty date is in current and next months
                if ((HelperMethods.IsGardenCareDuty(duty.Type) && CongregationSchedule.GardenCareAssignByPeriod == 1 && duty.Date >= new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1)) ||
                    (HelperMethods.IsMaintenanceDuty(duty.Type) && duty.Date >= new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1)) || duty.Date >= DateTime.Now.AddDays(-7))
                {
                    //mark as send to app and update
                    if (duty.AssignTo != AssignToTypes.NeighborCongregation && duty.UserID != 0)
                    {
                        duty.SendToApp = true;
                    }

                    // everything except maintenance duty - if < MONTHS_TO_SEND_CLM_SCHEDULE, included whole weekend schedule so add date to list
                    // everything except maintenance duty AND everything except weekend duty - if < MONTHS_TO_SEND_CLM_SCHEDULE, included whole weekend schedule so add date to list
                    if (!HelperMethods.IsMaintenanceDuty(duty.Type))
                    {
                        if (duty.Date <= DateTime.Now.AddMonths(ProgramConstants.MONTHS_TO_SEND_CLM_SCHEDULE))
                        {
                            // add all dates, doesn't matter which day of the week we only display the Monday/Saturday date and only include type(s) that match date day of the week
                            // do this because a stand duty or matl duty might not be on the same day as another, such as Stand on Sunday and Matl on Saturday but both should display on Sat
                            // also, cleaning might just be Saturday, gardening might be Monday, etc...
                            if (duty.Date.DayOfWeek == DayOfWeek.Monday ||
                                ((HelperMethods.IsCleaningDuty(duty.Type) && CongregationSchedule.CleaningAssignBy == 0) || HelperMethods.IsGardenCareDuty(duty.Type)))
                            {
                                var dutyDT = (HelperMethods.GetMondayOfWeek(duty.Date), -2);
                                if (!MidweekMeetingScheduleDutiesSendToAppDates.Contains(dutyDT))
                                {
                                    MidweekMeetingScheduleDutiesSendToAppDates.Add(dutyDT);
                                }
                            }

                            if (duty.Date.DayOfWeek == DayOfWeek.Saturday ||
                                ((HelperMethods.IsStandardDuty(duty.Type) && CongregationSchedule.DutiesAssignBy == (int)ScheduleGroupings.Week) ||
                                ((HelperMethods.IsCleaningDuty(duty.Type) && CongregationSchedule.CleaningAssignBy == 0) || HelperMethods.IsGardenCareDuty(duty.Type))))
                            {
                                var dutyDT = (HelperMethods.GetSaturdayOfWeek(duty.Date), -2);
                                if (!WeekendMeetingScheduleDutiesSendToAppDates.Contains(dutyDT))
                                {
                                    WeekendMeetingScheduleDutiesSendToAppDates.Add(dutyDT);
                                }
                            }
                        }
                    }
                }
            }

            FlagState26 = true;
            StartResetSaveTimer(); // update timer for saving

            // last updated duties type
            if (HelperMethods.IsCleaningDuty(duty.Type))
            {
                DiagnosticsReport.Cleaning = true;
            }
            else if (HelperMethods.IsGardenCareDuty(duty.Type))
            {
                DiagnosticsReport.GardenCare = true;
            }
            else
            {
                DiagnosticsReport.Duties = true;
            }
        }
        #endregion
    }
