/*
 * Keeps the congregation's midweek local-needs parts, weekend meeting schedules and assignments in
 * sync with the screen, the save cycle, data sharing and the congregation app. Each add-or-update
 * method follows the same path. It subscribes a change handler and replaces or appends the item by
 * ID on the UI dispatcher. Only for local edits, it stamps the collection and item timestamps and
 * starts the shared-data timer. It then sets a FlagState field, restarts the save timer, logs and
 * raises property notifications. Change handlers restamp edited items and queue (date, language
 * group) pairs for the app. The load methods drop expired records before filling the collections.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Timers;
using System.Windows;
using MicroMvvm;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Models;


    /// <summary>
    /// Base Data Object
    /// </summary>
    public sealed partial class CongregationDataViewModel : ObservableObject
    {
        #region Methods

        #region CLMAssignment  

        /// <summary>
        /// Finds the first assignment whose calendar day, part type, school and language group all
        /// match; the time of day in either date is ignored.
        /// </summary>
        public int GetCLMAssignmentPersonID(DateTime date, PartTypes partType, int school, int languageGroupID)
        {
            var clmAssignment = CLMAssignmentsList.FirstOrDefault(x => x.Date.Date == date.Date && x.PartType == partType && x.School == school && x.LanguageGroupID == languageGroupID);

            if (clmAssignment is not null)
            {
                return clmAssignment.PersonID;
            }

            // 0 is the "nobody assigned" result shared by every PersonID lookup in this file.
            return 0;

        }
        #endregion
        #region Local Needs

        public void AddUpdateLocalNeed(LocalNeed localNeed, bool fromSharing)
        {
            // The handler is attached before the item enters the collection, so edits made right
            // after insertion are already tracked.
            localNeed.PropertyChanged += PropertyChangeHandler25;

            // Invoke is synchronous, so the collection is changed on the UI thread and the upsert
            // finishes before the timestamps below are set. Replacing by index keeps the item's
            // position in the list.
            Application.Current.Dispatcher.Invoke(() =>
            {
                var subItem = LocalNeeds.FirstOrDefault(x => x.ID == localNeed.ID);
                var indexOf = subItem is null ? -1 : LocalNeeds.IndexOf(subItem);
                if (indexOf != -1)
                {
                    LocalNeeds[indexOf] = localNeed;
                }
                else
                {
                    LocalNeeds.Add(localNeed);
                }
            });

            // Items that arrive through sharing keep the timestamp they came with and do not
            // restart the send timer; only local changes are stamped and pushed out.
            if (fromSharing == false)
            {
                // The collection timestamp and the item timestamp get the same value, so the item
                // carries the time of the latest local change.
                DataTimestamps.LocalNeedsTimestamp = HelperMethods.GetTimestampUtcNow;

                localNeed.Timestamp = DataTimestamps.LocalNeedsTimestamp;

                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }
            }

            // The flag is set before the save timer is restarted, and this happens for shared and
            // local items alike.
            FlagState23 = true;
            StartResetSaveTimer();

            // write to log file
            LogWriter.WriteAddUpdateDeleteDataLog(this, localNeed, localNeed.Deleted, fromSharing);

            // Both the collection and the LocalNeedsList view are notified, because lookups below
            // read LocalNeedsList.
            RaisePropertyChanged(nameof(LocalNeeds));
            RaisePropertyChanged(nameof(LocalNeedsList));
        }

        /// <summary>
        /// Runs on any property change of a subscribed local need, with no fromSharing check. Every
        /// edit restamps both timestamps and, when sharing is on, restarts the send timer.
        /// </summary>
        private void LocalNeedChanged(object sender, PropertyChangedEventArgs e)
        {
            var localNeed = (LocalNeed)sender;
            DataTimestamps.LocalNeedsTimestamp = HelperMethods.GetTimestampUtcNow;
            localNeed.Timestamp = DataTimestamps.LocalNeedsTimestamp;

            // setup sharing stuff
            if (Congregation.CongregationSharingEnabled)
            {
                StartSendSharedDataTimer();
            }

            // check if we need to flag to be updated on the congregation app
            if (CongregationApp.AppEnabled)
            {
                // The local need is traced back through its CLM schedule to the midweek assignment
                // for that part; a need not linked to any schedule queues nothing.
                var clmAssignment = GetLocalNeedsCLMAssignmentFromLocalNeed(localNeed);
                if (clmAssignment is not null)
                {
                    clmAssignment.SendToApp = true;

                    // The pair uses the assignment's full Date value, time included, and
                    // value-tuple equality. The Contains check keeps each (date, language group)
                    // pair in the list once.
                    if (!MidweekMeetingScheduleAssignmentsSendToAppDates.Contains((clmAssignment.Date, clmAssignment.LanguageGroupID)))
                    {
                        MidweekMeetingScheduleAssignmentsSendToAppDates.Add((clmAssignment.Date, clmAssignment.LanguageGroupID));
                    }
                }
            }

            RaisePropertyChanged(nameof(LocalNeeds));
            RaisePropertyChanged(nameof(LocalNeedsList));

            // This path reaches the save step even when sharing and the app are both off.
            FlagState23 = true;
            StartResetSaveTimer();
        }

        /// <summary>
        /// Gives every local need one shared fresh timestamp. The loop runs over a ToList copy, so
        /// the collection is not enumerated directly while items are being changed.
        /// </summary>
        public void UpdateAllLocalNeedsTimestamp()
        {
            DataTimestamps.LocalNeedsTimestamp = HelperMethods.GetTimestampUtcNow;

            foreach (var item in LocalNeeds.ToList())
            {
                item.Timestamp = DataTimestamps.LocalNeedsTimestamp;
            }
        }

        public void ClearAllLocalNeeds(bool pullData = false)
        {
            // Only the pullData flag changes the outcome: it resets the collection timestamp to
            // -1; a plain clear resets it to 0.
            LocalNeeds.Clear();
            if (pullData)
            {
                // get data from the beginning
                DataTimestamps.LocalNeedsTimestamp = -1;
            }
            else
            {
                DataTimestamps.LocalNeedsTimestamp = 0;
            }

            FlagState23 = true;
            StartResetSaveTimer();
        }

        /// <summary>
        /// Draws seven-digit IDs. Random.Next excludes its upper bound, so values run from 1000000
        /// to 9999998. Up to 10000 draws are checked against existing local-need IDs.
        /// </summary>
        public int LocalNeedNextID()
        {
            for (var i = 0; i < 10000; i++)
            {
                var id = Random.Next(1000000, 9999999);
                if (LocalNeeds.Any(x => x.ID == id))
                {
                    continue;
                }

                return id;
            }

            // Reached only if all 10000 draws collided; this last draw is returned without the
            // duplicate check.
            return Random.Next(1000000, 9999999);
        }

        /// <summary>
        /// Living1 and Living2 are matched explicitly; any other part type, not only Living3, falls
        /// through to the Living3 link. Returns null when the schedule's link ID matches no local
        /// need.
        /// </summary>
        public LocalNeed GetLocalNeedsFromCLMSchedule(CLMSchedule cLMSchedule, PartTypes partType)
        {
            // find localneed from clm schedule
            if (partType == PartTypes.Living1)
            {
                return LocalNeedsList.FirstOrDefault(x => x.ID == cLMSchedule.Living1LocalNeedsID);
            }

            if (partType == PartTypes.Living2)
            {
                return LocalNeedsList.FirstOrDefault(x => x.ID == cLMSchedule.Living2LocalNeedsID);
            }

            return LocalNeedsList.FirstOrDefault(x => x.ID == cLMSchedule.Living3LocalNeedsID);
        }

        /// <summary>
        /// Slots are searched in the order Living1, Living2, Living3, and the first schedule found
        /// wins. If one need ID were linked from several schedules, only the first match is
        /// returned.
        /// </summary>
        public (CLMSchedule CLMSchedule, PartTypes PartType) GetCLMScheduleAndPartTypeFromLocalNeeds(LocalNeed localNeed)
        {
            // find part type and clm schedule from localneed
            var cLMSchedule = CLMSchedulesList.FirstOrDefault(x => x.Living1LocalNeedsID == localNeed.ID);
            if (cLMSchedule is not null)
            {
                return (cLMSchedule, PartTypes.Living1);
            }
            cLMSchedule = CLMSchedulesList.FirstOrDefault(x => x.Living2LocalNeedsID == localNeed.ID);
            if (cLMSchedule is not null)
            {
                return (cLMSchedule, PartTypes.Living2);
            }
            cLMSchedule = CLMSchedulesList.FirstOrDefault(x => x.Living3LocalNeedsID == localNeed.ID);
            if (cLMSchedule is not null)
            {
                return (cLMSchedule, PartTypes.Living3);
            }

            // A null schedule means the need is unlinked; the Living1 part type in this result
            // carries no meaning, so callers must test the schedule first.
            return (null, PartTypes.Living1);
        }

        public string GetLocalNeedsTitle(CLMSchedule cLMSchedule, PartTypes partType)
        {
            var localNeed = GetLocalNeedsFromCLMSchedule(cLMSchedule, partType);
            // Falls back to the generic local-needs label from the UI language strings when no
            // need is linked to that part.
            return localNeed is not null ? localNeed.Title : CongregationLanguageUI.LocalNeeds;
        }

        /// <summary>
        /// Returns an assignment only when a local need is actually linked to the part. The match
        /// uses the calendar day, part type and language group, but not the school, unlike
        /// GetCLMAssignmentPersonID.
        /// </summary>
        public CLMAssignment GetLocalNeedsCLMAssignmentFromCLMSchedule(CLMSchedule cLMSchedule, PartTypes partType)
        {
            if (cLMSchedule is not null && GetLocalNeedsFromCLMSchedule(cLMSchedule, partType) is not null)
            {
                return CLMAssignmentsList.FirstOrDefault(x => x.Date.Date == cLMSchedule.Date.Date && x.PartType == partType && x.LanguageGroupID == cLMSchedule.LanguageGroupID);
            }

            return null;
        }

        /// <summary>
        /// The reverse path: from the need, to its schedule and part type, to the assignment on
        /// that schedule's day. A null need or an unlinked need yields null.
        /// </summary>
        public CLMAssignment GetLocalNeedsCLMAssignmentFromLocalNeed(LocalNeed localNeed)
        {
            if (localNeed is not null)
            {
                var (cLMSchedule, partType) = GetCLMScheduleAndPartTypeFromLocalNeeds(localNeed);
                if (cLMSchedule is not null)
                {
                    return CLMAssignmentsList.FirstOrDefault(x => x.Date.Date == cLMSchedule.Date.Date && x.PartType == partType && x.LanguageGroupID == cLMSchedule.LanguageGroupID);
                }
            }

            return null;
        }


        /// <summary>
        /// Returns 0 when the part has no linked need or no matching assignment.
        /// </summary>
        public int GetLocalNeedsPersonIDFromCLMSchedule(CLMSchedule cLMSchedule, PartTypes partType)
        {
            var cLMAssignment = GetLocalNeedsCLMAssignmentFromCLMSchedule(cLMSchedule, partType);

            if (cLMAssignment is not null)
            {
                return cLMAssignment.PersonID;
            }

            return 0;
        }

        /// <summary>
        /// Same 0 convention as above, starting from the local need instead of the schedule.
        /// </summary>
        public int GetLocalNeedsPersonIDFromLocalNeed(LocalNeed localNeed)
        {
            var cLMAssignment = GetLocalNeedsCLMAssignmentFromLocalNeed(localNeed);

            if (cLMAssignment is not null)
            {
                return cLMAssignment.PersonID;
            }

            return 0;
        }
        #endregion
        #region Weekend Meeting Schedule

        /// <summary>
        /// Reads schedules from the data folder, or from the backup when restoreFromBackup is true.
        /// They are appended directly without an ID check, so this relies on the collection being
        /// empty or free of those IDs.
        /// </summary>
        public (bool Success, string ErrorMessage) LoadWeekendMeetingSchedules(bool restoreFromBackup)
        {
            try
            {
                foreach (var weekendMeetingSchedule in FileReader.LoadWeekendMeetingSchedules(ProgramConstants.MY_DATA_FOLDER, restoreFromBackup))
                {
                    // check if data is expired
                    if (CongregationSharingHelpers.HasDataExpired(weekendMeetingSchedule.ExpiryDate))
                    {
                        // write to log file
                        LogWriter.WriteExpiredDataLog(this, weekendMeetingSchedule);
                        // An expired record is logged and skipped but marks the data as changed,
                        // so the next save writes the list without it.
                        FlagState24 = true;
                        StartResetSaveTimer();
                        continue;
                    }

                    weekendMeetingSchedule.PropertyChanged += PropertyChangeHandler26;
                    // Each add goes through the UI dispatcher because the collection is bound to
                    // the screen.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        WeekendMeetingSchedules.Add(weekendMeetingSchedule);
                    });
                }

                RaisePropertyChanged(nameof(WeekendMeetingSchedules));

                return (true, "");
            }
            catch (Exception ex)
            {
                // The whole exception text is returned instead of thrown. Items added before the
                // failure stay in the collection.
                return (false, "LoadWeekendMeetingSchedules Error: " + ex);
            }
        }

        /// <summary>
        /// Same upsert-and-stamp flow as AddUpdateLocalNeed.
        /// </summary>
        public void AddUpdateWeekendMeetingSchedule(WeekendMeetingSchedule weekendMeetingSchedule, bool fromSharing)
        {
            // Subscribing before the dispatcher upsert means the item is already tracked when it
            // becomes visible.
            weekendMeetingSchedule.PropertyChanged += PropertyChangeHandler26;

            Application.Current.Dispatcher.Invoke(() =>
            {
                var subItem = WeekendMeetingSchedules.FirstOrDefault(x => x.ID == weekendMeetingSchedule.ID);
                var indexOf = subItem is null ? -1 : WeekendMeetingSchedules.IndexOf(subItem);
                if (indexOf != -1)
                {
                    WeekendMeetingSchedules[indexOf] = weekendMeetingSchedule;
                }
                else
                {
                    WeekendMeetingSchedules.Add(weekendMeetingSchedule);
                }
            });

            if (fromSharing == false)
            {
                DataTimestamps.WeekendMeetingSchedulesTimestamp = HelperMethods.GetTimestampUtcNow;

                weekendMeetingSchedule.Timestamp = DataTimestamps.WeekendMeetingSchedulesTimestamp;

                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }
            }

            FlagState24 = true;
            StartResetSaveTimer();

            // write to log file
            LogWriter.WriteAddUpdateDeleteDataLog(this, weekendMeetingSchedule, false, fromSharing);

            // Unlike local needs, only the collection itself is notified here.
            RaisePropertyChanged(nameof(WeekendMeetingSchedules));
        }

        /// <summary>
        /// Any property change restamps the schedule and restarts sharing. When the app is enabled,
        /// the change also queues the schedule's date for the app.
        /// </summary>
        private void WeekendMeetingScheduleChanged(object sender, PropertyChangedEventArgs e)
        {
            var weekendScheduleMeeting = (WeekendMeetingSchedule)sender;

            DataTimestamps.WeekendMeetingSchedulesTimestamp = HelperMethods.GetTimestampUtcNow;
            weekendScheduleMeeting.Timestamp = DataTimestamps.WeekendMeetingSchedulesTimestamp;

            // setup sharing stuff
            if (Congregation.CongregationSharingEnabled)
            {
                StartSendSharedDataTimer();
            }

            // check if we need to send to the app
            if (CongregationApp.AppEnabled)
            {
                // Queues only meetings from six days ago up to MONTHS_TO_SEND_WEEKEND_SCHEDULE
                // months ahead. For example, on a Wednesday the previous Saturday, four days back,
                // still qualifies. Changes to SendToAppDate are ignored, so recording a send does
                // not queue the date again.
                if (weekendScheduleMeeting.Date >= DateTime.Now.AddDays(-6))
                {
                    if (weekendScheduleMeeting.Date <= DateTime.Now.AddMonths(ProgramConstants.MONTHS_TO_SEND_WEEKEND_SCHEDULE) && e.PropertyName != "SendToAppDate")
                    {
                        var languageGroupID = weekendScheduleMeeting.LanguageGroupID;

                        if (!WeekendMeetingScheduleAssignmentsSendToAppDates.Contains((weekendScheduleMeeting.Date, languageGroupID)))
                        {
                            WeekendMeetingScheduleAssignmentsSendToAppDates.Add((weekendScheduleMeeting.Date, languageGroupID));
                        }
                    }
                }
            }

            FlagState24 = true;
            StartResetSaveTimer();
        }

        /// <summary>
        /// Restamps every schedule with one value. The loop runs over a snapshot, as in
        /// UpdateAllLocalNeedsTimestamp.
        /// </summary>
        public void UpdateAllWeekendMeetingSchedulesTimestamp()
        {
            DataTimestamps.WeekendMeetingSchedulesTimestamp = HelperMethods.GetTimestampUtcNow;

            foreach (var item in WeekendMeetingSchedules.ToList())
            {
                item.Timestamp = DataTimestamps.WeekendMeetingSchedulesTimestamp;
            }
        }

        /// <summary>
        /// Mirrors ClearAllLocalNeeds: -1 with pullData, 0 otherwise.
        /// </summary>
        public void ClearAllWeekendMeetingSchedules(bool pullData = false)
        {
            WeekendMeetingSchedules.Clear();
            if (pullData)
            {
                // get data from the beginning
                DataTimestamps.WeekendMeetingSchedulesTimestamp = -1;
            }
            else
            {
                DataTimestamps.WeekendMeetingSchedulesTimestamp = 0;
            }

            FlagState24 = true;
            StartResetSaveTimer();
        }

        /// <summary>
        /// For each language group that holds weekend meetings, walks week by week from a Saturday
        /// found about 11 months back until 18 months ahead. It creates only the schedules whose ID
        /// is missing, so repeated calls add nothing new.
        /// </summary>
        public void AddNewWeekendMeetingSchedules()
        {
            foreach (var languageGroup in LanguageGroupsAll.Where(x => x.HasWeekendMeeting))
            {
                // The start date is recomputed for every language group, so each group covers the
                // same window.
                var nextWeekendMeetingDate = DateTime.Now.AddMonths(-11).GetNextWeekday(DayOfWeek.Saturday);
                for (var date = nextWeekendMeetingDate.Date; date < DateTime.Now.AddMonths(18); date = date.AddDays(7))
                {
                    // IDs take the form date-languageGroupID with an invariant culture, so they
                    // don't depend on the machine's locale. For example, a Saturday meeting for
                    // group 3 gets the ID "20240106-3".
                    var existingWeekendMeetingSchedule = WeekendMeetingSchedules.Any(x => x.ID == date.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "-" + languageGroup.ID.ToString());

                    if (existingWeekendMeetingSchedule is false)
                    {
                        var weekendMeetingSchedule = new WeekendMeetingSchedule
                        {
                            ID = date.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "-" + languageGroup.ID.ToString(),
                            Date = date.Date,
                            ExpiryDate = date.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_WEEKEND_SCHEDULE),
                            LanguageGroupID = languageGroup.ID,
                            Timestamp = DataTimestamps.WeekendMeetingSchedulesTimestamp
                        };

                        // Passing false makes AddUpdateWeekendMeetingSchedule replace the initial
                        // Timestamp with the current time and raise the sharing and save steps for
                        // each new week.
                        AddUpdateWeekendMeetingSchedule(weekendMeetingSchedule, false);
                    }
                }
            }
        }
        #endregion
        #region Assignments

        /// <summary>
        /// Same load pattern as LoadWeekendMeetingSchedules. The file result is copied with ToList
        /// before the loop runs.
        /// </summary>
        public (bool Success, string ErrorMessage) LoadAssignments(bool restoreFromBackup)
        {
            try
            {
                foreach (var assignment in FileReader.LoadAssignments(ProgramConstants.MY_DATA_FOLDER, restoreFromBackup).ToList())
                {
                    // check if data is expired
                    if (CongregationSharingHelpers.HasDataExpired(assignment.ExpiryDate))
                    {
                        // write to log file
                        LogWriter.WriteExpiredDataLog(this, assignment);
                        FlagState25 = true;
                        StartResetSaveTimer();
                        continue;
                    }

                    assignment.PropertyChanged += assignmentChangedHandler;
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Assignments.Add(assignment);
                    });
                }

                RaisePropertyChanged(nameof(Assignments));
                RaisePropertyChanged(nameof(AssignmentsList));

                return (true, "");
            }
            catch (Exception ex)
            {
                return (false, "LoadAssignments Error: " + ex);
            }
        }

        /// <summary>
        /// Upserts an assignment by ID. For local edits it also picks which assignment timestamp to
        /// advance, decides what goes to the congregation app and updates the diagnostics flags.
        /// </summary>
        public void AddUpdateAssignment(Assignment assignment, bool fromSharing)
        {
            assignment.PropertyChanged += assignmentChangedHandler;

            Application.Current.Dispatcher.Invoke(() =>
            {
                var subItem = Assignments.FirstOrDefault(x => x.ID == assignment.ID);
                var indexOf = subItem is null ? -1 : Assignments.IndexOf(subItem);
                if (indexOf != -1)
                {
                    Assignments[indexOf] = assignment;
                }
                else
                {
                    Assignments.Add(assignment);
                }
            });

            // The first matching category wins: public talk, then weekend, then field service. A
            // type in none of them keeps its existing Timestamp.
            if (fromSharing is false)
            {
                // check which one gets selected
                if (HelperMethods.IsAssignmentPublicTalk(assignment.Type))
                {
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

                // setup sharing stuff
                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }

                // check if we need to send to the app
                if (CongregationApp.AppEnabled)
                {
                    // Only assignments dated no more than seven days back and tied to a user
                    // (UserID > 0) are considered for the app.
                    if (assignment.Date >= DateTime.Now.AddDays(-7) && assignment.UserID > 0)
                    {
                        // A local public talk goes to the app only when the speaker is from this
                        // congregation; other types are not limited by congregation.
                        if (assignment.Type != AssignmentTypes.LocalPublicTalk || assignment.PublicSpeakerCongregationID == Congregation.ID) // check if local public talk or not
                        {
                            // Field service assignments are marked only when the app is set to
                            // receive them; every other type passes this check.
                            if (CongregationApp.SendFieldServiceAssignments || !HelperMethods.IsAssignmentFieldService(assignment.Type))
                            {
                                assignment.SendToApp = true;
                            }
                        }

                        // This check does not depend on the SendToApp decision above. A local
                        // public talk given by another congregation's speaker still queues its
                        // weekend date when it falls within the send window.
                        if (!HelperMethods.IsAssignmentFieldService(assignment.Type))
                        {
                            if (assignment.Date <= DateTime.Now.AddMonths(ProgramConstants.MONTHS_TO_SEND_WEEKEND_SCHEDULE))
                            {
                                if (!WeekendMeetingScheduleAssignmentsSendToAppDates.Contains((assignment.Date, assignment.LanguageGroupID)))
                                {
                                    WeekendMeetingScheduleAssignmentsSendToAppDates.Add((assignment.Date, assignment.LanguageGroupID));
                                }
                            }
                        }

                        if (CongregationApp.AppShowFieldServiceSchedule)
                        {
                            if (HelperMethods.IsAssignmentFieldService(assignment.Type))
                            {
                                if (assignment.Date <= DateTime.Now.AddMonths(ProgramConstants.MONTHS_TO_SEND_FIELD_SERVICE_SCHEDULE))
                                {
                                    // Field service items are grouped by the Monday returned for
                                    // the assignment date. The lookup and the possible creation
                                    // both run on the UI thread because the collection is bound.
                                    var mondayDate = HelperMethods.GetMondayOfWeek(assignment.Date);
                                    FieldServiceSchedule fieldServiceSchedule = null;
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        fieldServiceSchedule = FieldServiceSchedules.FirstOrDefault(x => x.Date.Date == mondayDate.Date);
                                        if (fieldServiceSchedule is null)
                                        {
                                            fieldServiceSchedule = new FieldServiceSchedule
                                            {
                                                Date = mondayDate
                                            };
                                            FieldServiceSchedules.Add(fieldServiceSchedule);
                                        }
                                    });

                                    // The flags are set after Invoke returns, on the schedule that
                                    // was found or just created.
                                    fieldServiceSchedule.SendToApp = true;
                                    fieldServiceSchedule.SendToAppDate = DateTime.Now;
                                }
                            }
                        }
                    }
                }

                // update report
                if (assignment.Type == AssignmentTypes.LocalPublicTalk || assignment.Type == AssignmentTypes.Chairman || assignment.Type == AssignmentTypes.WatchtowerReader || assignment.Type == AssignmentTypes.CustomWeekend1 || assignment.Type == AssignmentTypes.CustomWeekend2 || assignment.Type == AssignmentTypes.Hospitality)
                {
                    // Diagnostics record only local edits. Weekend meeting role types set PTLocal
                    // and away talks set PTAway; other types leave both flags as they are.
                    DiagnosticsReport.PTLocal = true;
                }
                else if (assignment.Type == AssignmentTypes.AwayPublicTalk)
                {
                    DiagnosticsReport.PTAway = true;
                }
            }

            // The data is marked changed and the save timer is restarted for shared and local
            // assignments alike.
            FlagState25 = true;
            StartResetSaveTimer();

            // write to log file
            LogWriter.WriteAddUpdateDeleteDataLog(this, assignment, assignment.Deleted, fromSharing);

            // Both the collection and the AssignmentsList view are notified.
            RaisePropertyChanged(nameof(Assignments));
            RaisePropertyChanged(nameof(AssignmentsList));
        }
        #endregion

        #endregion
    }
