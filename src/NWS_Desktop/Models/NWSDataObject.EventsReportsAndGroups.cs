/*
 * Keeps the congregation events, congregation field service reports, field service groups and
 * other groups in this view model's collections, and answers event queries by language group and
 * date. Add or update methods swap in an item with the same ID, or append it, on the UI
 * dispatcher. Unless the data came from sharing, they then stamp the current UTC time on both the
 * collection and the item and start the shared-data send timer when sharing is on. They finish by
 * setting the collection's FlagState and restarting the save timer. Per-item change handlers
 * repeat the stamping, flag and timer steps for edits, and the clear methods empty a collection
 * and reset its timestamp to -1 or 0.
 */
using MicroMvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Models;

    public sealed partial class CongregationDataViewModel : ObservableObject
    {
        /// <summary>
        /// Empties the events and sets their collection timestamp to -1 when pullData is true,
        /// otherwise to 0. Unlike the other collections, no per-item handler or sharing timer is
        /// involved here.
        /// </summary>
        public void ClearAllCongregationEvents(bool pullData = false)
        {
            CongregationEvents.Clear();

            DataTimestamps.CongregationEventsTimestamp = pullData ? -1 : 0;

            // The flag is raised before the save timer restarts, so the timer starts with the
            // events already marked as changed.
            FlagState03 = true;
            StartResetSaveTimer();
        }

        /// <summary>
        /// Tries up to 1000 random seven-digit IDs and returns the first that no existing event
        /// uses. Random.Next excludes its upper bound, so results fall in 1000000 to 9999998.
        /// </summary>
        public int CongregationEventsNextID()
        {
            for (int i = 0; i < 1000; i++)
            {
                int id = Random.Next(1000000, 9999999);
                if (CongregationEvents.Any(x => x.ID == id) == false)
                {
                    return id;
                }
            }

            // After 1000 collisions in a row, the ID comes back without a duplicate check.
            return Random.Next(1000000, 9999999);
        }

        /// <summary>
        /// Matches on the ID's string form, so an input such as "0042" does not match ID 42.
        /// Returns the literal "UNKNOWN" when no event in CongregationEventsList matches.
        /// </summary>
        public string GetCongregationEventName(string id)
        {
            var congregationEvent = CongregationEventsList.FirstOrDefault(x => x.ID.ToString() == id);
            if (congregationEvent != null)
            {
                return congregationEvent.Name;
            }

            return "UNKNOWN";
        }

        /// <summary>
        /// The integer overload does the same lookup without string conversion and also returns
        /// "UNKNOWN" on a miss.
        /// </summary>
        public string GetCongregationEventName(int id)
        {
            var congregationEvent = CongregationEventsList.FirstOrDefault(x => x.ID == id);
            if (congregationEvent != null)
            {
                return congregationEvent.Name;
            }

            return "UNKNOWN";
        }

        /// <summary>
        /// Gathers the events of one language group whose start date falls in the seven-day window
        /// that begins on the Monday found from date minus six days. The window's end is exclusive,
        /// so the next Monday is left out. Other, ServiceOverseerVisit and None events and those
        /// with no start date are skipped.
        /// </summary>
        public List<CongregationEvent> GetCongregationEventsThisWeek(DateTime date, int languageGroupID)
        {
            List<CongregationEvent> congregationEvents = new List<CongregationEvent>();

            var mondayThisWeek = HelperMethods.GetNextWeekday(date.AddDays(-6), DayOfWeek.Monday);
            foreach (var congregationEvent in CongregationEventsList.Where(
                         x => x.LanguageGroupID == languageGroupID &&
                              x.Type != EventTypes.Other &&
                              x.Type != EventTypes.ServiceOverseerVisit &&
                              x.Type != EventTypes.None &&
                              x.StartDate.HasValue &&
                              x.StartDate.Value.Date >= mondayThisWeek.Date &&
                              x.StartDate.Value.Date < mondayThisWeek.AddDays(7).Date
                         ))
            {
                // Meeting-day changes and no-meeting events count only when they fall on the same
                // kind of day as date. A weekend date picks only weekend events of these types,
                // and a weekday date picks only weekday ones. If neither test matches, the event
                // is left out.
                if (congregationEvent.Type == EventTypes.MeetingDayChange)
                {
                    if (HelperMethods.IsWeekendDate(date) && HelperMethods.IsWeekendDate(congregationEvent.StartDate.Value))
                    {
                        congregationEvents.Add(congregationEvent);
                        continue;
                    }
                    if (!HelperMethods.IsWeekendDate(date) && !HelperMethods.IsWeekendDate(congregationEvent.StartDate.Value))
                    {
                        congregationEvents.Add(congregationEvent);
                        continue;
                    }
                }
                else if (congregationEvent.Type == EventTypes.NoMeeting)
                {
                    if (HelperMethods.IsWeekendDate(date) && HelperMethods.IsWeekendDate(congregationEvent.StartDate.Value))
                    {
                        congregationEvents.Add(congregationEvent);
                        continue;
                    }
                    if (!HelperMethods.IsWeekendDate(date) && !HelperMethods.IsWeekendDate(congregationEvent.StartDate.Value))
                    {
                        congregationEvents.Add(congregationEvent);
                        continue;
                    }
                }
                else
                {
                    // Every other type that passed the filter is included whatever day it falls
                    // on.
                    congregationEvents.Add(congregationEvent);
                }
            }

            return congregationEvents;
        }

        /// <summary>
        /// Looks for an event in the five days from date through date plus four, both ends
        /// included; for a Monday that is Monday to Friday. FirstOrDefault returns the first match
        /// in list order, not the earliest date.
        /// </summary>
        public CongregationEvent GetEventThisMidweek(DateTime date, int languageGroupID)
        {
            var congregationEvent = CongregationEventsList.FirstOrDefault(
                x => x.LanguageGroupID == languageGroupID &&
                     x.Type != EventTypes.Other &&
                     x.Type != EventTypes.ServiceOverseerVisit &&
                     x.Type != EventTypes.None &&
                     x.StartDate.HasValue &&
                     x.StartDate.Value.Date >= date.Date &&
                     x.StartDate.Value.Date <= date.AddDays(4).Date);

            if (congregationEvent != null)
            {
                return congregationEvent;
            }

            // With no midweek event, it checks the event for the weekend whose Saturday comes from
            // GetNextWeekday. Only an Assembly or Convention there counts for the midweek.
            var congregationEventThisWeekend = HelperMethods.GetCongregationEventThisWeekend(this, HelperMethods.GetNextWeekday(date, DayOfWeek.Saturday), languageGroupID, null);

            if (congregationEventThisWeekend != null)
            {
                if (congregationEventThisWeekend.Type == EventTypes.Assembly || congregationEventThisWeekend.Type == EventTypes.Convention)
                {
                    return congregationEventThisWeekend;
                }
            }

            return null;
        }
        #region Congregation Field Service Report

        /// <summary>
        /// Reads the stored reports, or the backup copy when restoreFromBackup is true, and returns
        /// (true, "") on success. On any exception it returns false and a message holding the
        /// exception text, and reports added before the failure stay in the collection.
        /// </summary>
        public (bool, string) LoadCongregationFieldServiceReports(bool restoreFromBackup)
        {
            try
            {
                var congregationFieldServiceReports = FileReader.LoadCongregationFieldServiceReports(NWS_Desktop.UI_Objects.ProgramConstants.MY_DATA_FOLDER, restoreFromBackup)
                    .ToList();

                foreach (var congregationFieldServiceReport in congregationFieldServiceReports)
                {
                    // An expired report is logged and not loaded. FlagState06 and the save timer
                    // are still set, so the collection is marked as changed without it.
                    if (CongregationSharingHelpers.HasDataExpired(congregationFieldServiceReport.ExpiryDate))
                    {
                        LogWriter.WriteExpiredDataLog(this, congregationFieldServiceReport);
                        FlagState06 = true;
                        StartResetSaveTimer();

                        continue;
                    }

                    // Subscribing before the add means later edits to a loaded report go through
                    // PropertyChangeHandler15.
                    congregationFieldServiceReport.PropertyChanged += PropertyChangeHandler15;

                    // Each add runs synchronously on the UI dispatcher, because the observable
                    // collection is bound to the UI.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        CongregationFieldServiceReports.Add(congregationFieldServiceReport);
                    });
                }

                // One notification after the loop covers all added reports.
                RaisePropertyChanged(nameof(CongregationFieldServiceReports));

                return (true, "");
            }
            catch (Exception ex)
            {
                return (false, "LoadCongregationFieldServiceReports Error: " + ex);
            }
        }

        /// <summary>
        /// Subscribes the report's handler, then replaces the entry with the same ID at its index,
        /// keeping its list position, or appends it if the ID is new.
        /// </summary>
        public void AddUpdateCongregationFieldServiceReport(CongregationFieldServiceReport congregationFieldServiceReport, bool fromSharing)
        {
            congregationFieldServiceReport.PropertyChanged += PropertyChangeHandler15;

            Application.Current.Dispatcher.Invoke(new Action(delegate
            {
                var congregationFieldServiceReportFound =
                    CongregationFieldServiceReports.FirstOrDefault(x => x.ID == congregationFieldServiceReport.ID);
                int congregationFieldServiceReportFoundID = congregationFieldServiceReportFound != null
                    ? CongregationFieldServiceReports.IndexOf(congregationFieldServiceReportFound)
                    : -1;
                if (congregationFieldServiceReportFoundID != -1)
                {
                    CongregationFieldServiceReports[congregationFieldServiceReportFoundID] =
                        congregationFieldServiceReport;
                }
                else
                {
                    CongregationFieldServiceReports.Add(congregationFieldServiceReport);
                }
            }));

            // Shared data keeps the timestamp it arrived with and does not start the send timer.
            // Local changes get one UTC value on both the collection and the item, so the two stay
            // equal.
            if (!fromSharing)
            {
                DataTimestamps.CongregationFieldServiceReportsTimestamp = HelperMethods.GetTimestampUtcNow;
                congregationFieldServiceReport.Timestamp = DataTimestamps.CongregationFieldServiceReportsTimestamp;

                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }
            }

            FlagState06 = true;
            StartResetSaveTimer();

            // The false passed after the report is the deleted argument, which the group methods
            // fill from their Deleted property; reports are always logged as not deleted.
            LogWriter.WriteAddUpdateDeleteDataLog(this, congregationFieldServiceReport, false, fromSharing, false);
            RaisePropertyChanged(nameof(CongregationFieldServiceReports));
        }

        /// <summary>
        /// Runs on every property change of a report. The report and the collection both get the
        /// current UTC time, and the change is marked for saving and, with sharing on, for sending.
        /// The property name is not checked.
        /// </summary>
        private void CongregationFieldServiceReportChanged(object sender,
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            var congregationFieldServiceReport = (CongregationFieldServiceReport)sender;
            DataTimestamps.CongregationFieldServiceReportsTimestamp = HelperMethods.GetTimestampUtcNow;
            congregationFieldServiceReport.Timestamp = DataTimestamps.CongregationFieldServiceReportsTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                StartSendSharedDataTimer();
            }

            FlagState06 = true;
            StartResetSaveTimer();
        }

        /// <summary>
        /// Gives every report the same fresh collection timestamp. ToList iterates a snapshot, so
        /// the collection is not enumerated directly while items change.
        /// </summary>
        public void UpdateAllCongregationFieldServiceReportsTimestamp()
        {
            DataTimestamps.CongregationFieldServiceReportsTimestamp = HelperMethods.GetTimestampUtcNow;

            foreach (var congregationFieldServiceReport in CongregationFieldServiceReports.ToList())
            {
                congregationFieldServiceReport.Timestamp = DataTimestamps.CongregationFieldServiceReportsTimestamp;
            }
        }

        /// <summary>
        /// Same reset rule as the events: -1 with pullData, otherwise 0.
        /// </summary>
        public void ClearAllCongregationFieldServiceReports(bool pullData = false)
        {
            CongregationFieldServiceReports.Clear();
            DataTimestamps.CongregationFieldServiceReportsTimestamp = pullData ? -1 : 0;

            FlagState06 = true;
            StartResetSaveTimer();
        }
        #endregion
        #region Field Service Groups

        /// <summary>
        /// Same replace-or-append flow as the reports. It also raises change notices for each
        /// derived group list and refreshes the language groups, so views built on those lists
        /// update.
        /// </summary>
        public void AddUpdateFieldServiceGroup(FieldServiceGroup fieldServiceGroup, bool fromSharing)
        {
            fieldServiceGroup.PropertyChanged += PropertyChangeHandler08;

            Application.Current.Dispatcher.Invoke(new Action(delegate
            {
                var fieldServiceGroupFound = FieldServiceGroups.FirstOrDefault(x => x.ID == fieldServiceGroup.ID);
                int fieldServiceGroupFoundID =
                    fieldServiceGroupFound != null ? FieldServiceGroups.IndexOf(fieldServiceGroupFound) : -1;
                if (fieldServiceGroupFoundID != -1)
                {
                    FieldServiceGroups[fieldServiceGroupFoundID] = fieldServiceGroup;
                }
                else
                {
                    FieldServiceGroups.Add(fieldServiceGroup);
                }
            }));

            if (!fromSharing)
            {
                DataTimestamps.FieldServiceGroupsTimestamp = HelperMethods.GetTimestampUtcNow;
                fieldServiceGroup.Timestamp = DataTimestamps.FieldServiceGroupsTimestamp;

                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }
            }

            FlagState07 = true;
            StartResetSaveTimer();

            // A deletion comes through this method as a group whose Deleted is set. It is logged
            // as such, but the group stays in the collection.
            LogWriter.WriteAddUpdateDeleteDataLog(this, fieldServiceGroup, fieldServiceGroup.Deleted, fromSharing, false);
            RaisePropertyChanged(nameof(FieldServiceGroups));
            RaisePropertyChanged(nameof(FieldServiceGroupsList));
            RaisePropertyChanged(nameof(FieldServiceGroupsListWithUnassigned));
            RaisePropertyChanged(nameof(FieldServiceGroupsListWithUnassignedAtStart));
            RaisePropertyChanged(nameof(FieldServiceGroupsListWithAll));
            RaisePropertyChanged(nameof(FieldServiceGroupsWithNone));
            RefreshLanguageGroups();
        }

        /// <summary>
        /// Restamps the group and collection for any property change. Only a Name change sets
        /// PublishersSendToApp, and only while the app is enabled and shows publisher information.
        /// </summary>
        private void FieldServiceGroupChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var fieldServiceGroup = (FieldServiceGroup)sender;
            DataTimestamps.FieldServiceGroupsTimestamp = HelperMethods.GetTimestampUtcNow;
            fieldServiceGroup.Timestamp = DataTimestamps.FieldServiceGroupsTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                StartSendSharedDataTimer();
            }

            if (CongregationApp.AppEnabled && CongregationApp.AppShowPublisherInformation)
            {
                if (e.PropertyName == nameof(FieldServiceGroup.Name))
                {
                    PublishersSendToApp = true;
                }
            }

            FlagState07 = true;
            StartResetSaveTimer();
            // Language groups are refreshed after the flag and save timer, for every property of
            // the group.
            RefreshLanguageGroups();

        }

        public void UpdateAllFieldServiceGroupsTimestamp()
        {
            DataTimestamps.FieldServiceGroupsTimestamp = HelperMethods.GetTimestampUtcNow;

            foreach (var fieldServiceGroup in FieldServiceGroups.ToList())
            {
                fieldServiceGroup.Timestamp = DataTimestamps.FieldServiceGroupsTimestamp;
            }
        }

        public void ClearAllFieldServiceGroups(bool pullData = false)
        {
            FieldServiceGroups.Clear();
            DataTimestamps.FieldServiceGroupsTimestamp = pullData ? -1 : 0;

            FlagState07 = true;
            StartResetSaveTimer();
        }

        /// <summary>
        /// Tries up to 10000 random five-digit IDs from 10000 to 99998. After that it returns one
        /// without a duplicate check.
        /// </summary>
        public int FieldServiceGroupsNextID()
        {
            for (int i = 0; i < 10000; i++)
            {
                int id = Random.Next(10000, 99999);
                if (FieldServiceGroups.Any(x => x.ID == id) == false)
                {
                    return id;
                }
            }

            return Random.Next(10000, 99999);
        }
        #endregion
        #region Other Groups

        /// <summary>
        /// Same replace-or-append flow as the field service groups. Here the change is logged
        /// before the flag and save timer are set, and only two list notices are raised.
        /// </summary>
        public void AddUpdateOtherGroup(OtherGroup otherGroup, bool fromSharing)
        {
            otherGroup.PropertyChanged += PropertyChangeHandler09;

            Application.Current.Dispatcher.Invoke(new Action(delegate
            {
                var otherGroupFound = OtherGroups.FirstOrDefault(x => x.ID == otherGroup.ID);
                int otherGroupFoundID = otherGroupFound != null ? OtherGroups.IndexOf(otherGroupFound) : -1;
                if (otherGroupFoundID != -1)
                {
                    OtherGroups[otherGroupFoundID] = otherGroup;
                }
                else
                {
                    OtherGroups.Add(otherGroup);
                }
            }));

            if (!fromSharing)
            {
                DataTimestamps.OtherGroupsTimestamp = HelperMethods.GetTimestampUtcNow;
                otherGroup.Timestamp = DataTimestamps.OtherGroupsTimestamp;

                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }
            }

            LogWriter.WriteAddUpdateDeleteDataLog(this, otherGroup, otherGroup.Deleted, fromSharing, false);

            FlagState08 = true;
            StartResetSaveTimer();

            RaisePropertyChanged(nameof(OtherGroups));
            RaisePropertyChanged(nameof(OtherGroupsList));
        }

        /// <summary>
        /// Restamps the group and collection, then runs follow-up work depending on which property
        /// changed.
        /// </summary>
        private void OtherGroupChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var otherGroup = (OtherGroup)sender;
            DataTimestamps.OtherGroupsTimestamp = HelperMethods.GetTimestampUtcNow;
            otherGroup.Timestamp = DataTimestamps.OtherGroupsTimestamp;

            // Reloads the language group UI when IsLanguageGroup or LanguageCode changes, but only
            // if the group is a language group after the change. Turning IsLanguageGroup off does
            // not reach this reload.
            if (otherGroup.IsLanguageGroup)
            {
                if (e.PropertyName == nameof(OtherGroup.IsLanguageGroup) || e.PropertyName == nameof(OtherGroup.LanguageCode))
                {
                    LoadLanguageGroupsUI();
                }
            }

            if (otherGroup.IsLanguageGroup)
            {
                // Toggling HasWeekendMeeting either way on a language group calls
                // AddNewWeekendMeetingSchedules.
                if (e.PropertyName == nameof(OtherGroup.HasWeekendMeeting))
                {
                    AddNewWeekendMeetingSchedules();
                }
            }

            if (Congregation.CongregationSharingEnabled)
            {
                StartSendSharedDataTimer();
            }

            // Only changes to these meeting and online-access fields of a language group mark the
            // congregation for sending to the app, and only while the app is enabled.
            if (CongregationApp.AppEnabled && otherGroup.IsLanguageGroup)
            {
                if (e.PropertyName == nameof(OtherGroup.Name) ||
                    e.PropertyName == nameof(OtherGroup.MidweekMeetingDay) ||
                    e.PropertyName == nameof(OtherGroup.MidweekMeetingTime) ||
                    e.PropertyName == nameof(OtherGroup.HasMidweekMeeting) ||
                    e.PropertyName == nameof(OtherGroup.WeekendMeetingDay) ||
                    e.PropertyName == nameof(OtherGroup.WeekendMeetingTime) ||
                    e.PropertyName == nameof(OtherGroup.HasWeekendMeeting) ||
                    e.PropertyName == nameof(OtherGroup.OnlineMeetingID) ||
                    e.PropertyName == nameof(OtherGroup.OnlineMeetingPassword) ||
                    e.PropertyName == nameof(OtherGroup.DialInNumber) ||
                    e.PropertyName == nameof(OtherGroup.OnlineMeetingLink))
                {
                    Congregation.SendToApp = true;
                }
            }

            FlagState08 = true;
            StartResetSaveTimer();
        }

        /// <summary>
        /// Applies one fresh timestamp to the collection and every group, iterating a ToList
        /// snapshot.
        /// </summary>
        public void UpdateAllOtherGroupsTimestamp()
        {
            DataTimestamps.OtherGroupsTimestamp = HelperMethods.GetTimestampUtcNow;

            foreach (var otherGroup in OtherGroups.ToList())
            {
                otherGroup.Timestamp = DataTimestamps.OtherGroupsTimestamp;
            }
        }

        /// <summary>
        /// Empties the other groups and sets their timestamp to -1 with pullData, otherwise 0, then
        /// marks them for saving.
        /// </summary>
        public void ClearAllOtherGroups(bool pullData = false)
        {
            OtherGroups.Clear();
            DataTimestamps.OtherGroupsTimestamp = pullData ? -1 : 0;

            FlagState08 = true;
            StartResetSaveTimer();
        }

        #endregion
    }
