/*
 * Saves the view model's data to disk after a short quiet period, and can clear all in-memory
 * data. A change sets the dirty flag for its collection and calls StartResetSaveTimer. Each tick
 * of ConnectionTimer raises RetryCount, and a restart sets it back to zero. Once the count reaches
 * WRITE_TO_FILE_DELAY_SECONDS, SaveNow writes each flagged collection through FileWriter, one at a
 * time on background tasks. ClearCurrentDataAsync empties the collections on the UI thread and can
 * call SaveAllDataNow to mark every file for rewriting, so the empty state is what gets saved.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using System;
using System.CodeDom;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Documents;
using System.Windows.Forms;
using Application = System.Windows.Application;
using Timer = System.Timers.Timer;
using NWS_Desktop.Models;

    public sealed partial class CongregationDataViewModel : ObservableObject
    {
        /// <summary>
        /// A single static instance, shared by every instance of this view model.
        /// </summary>
        public static readonly Random Random = new Random();
        #region Feedback
        #endregion
        #region Email Log

        /// <summary>
        /// Puts the newest entry first. Given "B" with an existing log of "A", EmailLog becomes
        /// "B", a newline, then "A".
        /// </summary>
        public void UpdateEmailLog(string logText)
        {
            // Prepend the new log to existing log with new lines
            EmailLog = logText
                + System.Environment.NewLine
                + EmailLog;

            // Save the log
            FlagState51 = true;
            // FlagState51 is the flag SaveNow checks before writing the email log. Restarting the
            // timer means a burst of log entries leads to one write.
            StartResetSaveTimer();
        }




        #endregion
        #region Save Timer
        /// <summary>
        /// Handles every ConnectionTimer tick. The handler is async void because it has an event
        /// handler's signature, so nothing awaits the save it starts.
        /// </summary>
        private async void SaveDataTimerTick(object sender, EventArgs e)
        {
            // RetryCount counts ticks since the last change, not failed attempts.
            // StartResetSaveTimer sets it back to zero on each new change, which holds the save
            // off until changes stop.
            RetryCount++;
            // The save fires on the tick where the count reaches the constant. With a value of 3,
            // ticks one and two only count, and tick three saves.
            if (RetryCount >= ProgramConstants.WRITE_TO_FILE_DELAY_SECONDS)
            {
                // Stop/Reset timer
                RetryCount = 0;
                // Stopping before the await means no further ticks arrive while files are written.
                // A change made during the save calls StartResetSaveTimer again, which starts the
                // timer and schedules a new save.
                ConnectionTimer.Stop();

                // SaveNow runs on the handler's thread and only moves the file writes themselves
                // onto background tasks.
                await this.SaveNow();
            }
        }

        /// <summary>
        /// Debounces saving. While the timer is running, each call pushes the save back a full
        /// delay period. Otherwise the call starts the timer with RetryCount as it stands.
        /// </summary>
        private void StartResetSaveTimer()
        {
            // A running timer already has a save pending, so only the countdown needs restarting.
            if (ConnectionTimer.IsEnabled)
            {
                RetryCount = 0;
            }
            else
            {
                // RetryCount is not zeroed here. The timer tick handler zeroes it before stopping,
                // and SaveAllDataNow may have set it on purpose.
                ConnectionTimer.Start();
            }
        }

        /// <summary>
        /// Returns true while any of the listed flags is set. A dirty flag counts here only if it
        /// appears in this list.
        /// </summary>
        public bool IsSaving()
        {
            // SaveNow clears each flag just before starting that flag's write, so a flag that is
            // still true marks a write that has not begun yet.
            if ((FlagState03 ||
                FlagState04 ||
                FlagState05 ||
                FlagState06 ||
                FlagState07 ||
                FlagState08 ||
                FlagState09 ||
                FlagState10 ||
                FlagState13 ||
                FlagState14 ||
                FlagState16 ||
                FlagState11 ||
                FlagState12 ||
                FlagState17 ||
                FlagState18 ||
                FlagState19 ||
                FlagState20 ||
                FlagState22 ||
                FlagState25 ||
                FlagState26 ||
                FlagState27 ||
                meetingsDirty ||
                FlagState29 ||
                FlagState30 ||
                reservationsDirty ||
                FlagState32 ||
                FlagState33 ||
                FlagState34 ||
                FlagState36 ||
                FlagState37 ||
                territoriesDirty ||
                addressesDirty ||
                FlagState41 ||
                FlagState42 ||
                FlagState43 ||
                FlagState40 ||
                FlagState45 ||
                areasDirty ||
                FlagState46 ||
                FlagState35 ||
                FlagState47 ||
                FlagState48 ||
                FlagState53))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Writes only the files whose flags are set, clearing each flag first. A change made while
        /// that file is being written sets the flag again, and a later save picks it up. The writes
        /// are awaited one after another, never in parallel. The method returns true once all of
        /// them finish.
        /// </summary>
        public async Task<bool> SaveNow()
        {
            // Runs before any flag is checked, on the caller's thread.
            this.BuildDataToSend();

            // Congregation data
            if (IsExportEnabled) { IsExportEnabled = false; await Task.Run(() => FileWriter.WriteCongregation(Congregation)); }
            // Single objects such as CongregationApp are passed straight to the writer without a
            // ToList snapshot.
            if (IsSearchVisible) { IsSearchVisible = false; await Task.Run(() => FileWriter.WriteCongregationApp(CongregationApp)); }
            if (FlagState01) { FlagState01 = false; await Task.Run(() => FileWriter.WriteCongregationSchedule(CongregationSchedule)); }
            if (FlagState02) { FlagState02 = false; await Task.Run(() => FileWriter.WriteCongregationTerritory(CongregationTerritory)); }
            // Each collection is copied with ToList on the calling thread before Task.Run. The
            // background writer then works on a fixed list while the UI goes on changing the
            // original collection.
            if (FlagState03) { FlagState03 = false; var items = CongregationEvents.ToList(); await Task.Run(() => FileWriter.WriteCongregationEvents(items)); }
            if (FlagState04) { FlagState04 = false; var items = CongregationAnnouncements.ToList(); await Task.Run(() => FileWriter.WriteCongregationAnnouncements(items)); }
            if (FlagState05) { FlagState05 = false; var items = CongregationDocuments.ToList(); await Task.Run(() => FileWriter.WriteCongregationDocuments(items)); }
            if (FlagState06) { FlagState06 = false; var items = CongregationFieldServiceReports.ToList(); await Task.Run(() => FileWriter.WriteCongregationFieldServiceReports(items)); }

            // Circuit, Speaker and Speaker Congregation
            if (FlagState07) { FlagState07 = false; var items = FieldServiceGroups.ToList(); await Task.Run(() => FileWriter.WriteFieldServiceGroups(items)); }
            if (FlagState08) { FlagState08 = false; var items = OtherGroups.ToList(); await Task.Run(() => FileWriter.WriteOtherGroups(items)); }
            if (FlagState13) { FlagState13 = false; var items = Circuits.ToList(); await Task.Run(() => FileWriter.WriteCircuits(items)); }
            if (FlagState14) { FlagState14 = false; var items = PublicSpeakerCongregations.ToList(); await Task.Run(() => FileWriter.WritePublicSpeakerCongregations(items)); }
            if (FlagState15) { FlagState15 = false; var items = PublicSpeakers.ToList(); await Task.Run(() => FileWriter.WritePublicSpeakers(items)); }
            if (FlagState16) { FlagState16 = false; var items = PublicSpeakerRequests.ToList(); await Task.Run(() => FileWriter.WritePublicSpeakerRequests(items)); }

            // Person Data
            if (FlagState10) { FlagState10 = false; var items = MeetingAttendanceRecords.ToList(); await Task.Run(() => FileWriter.WriteMeetingAttendanceRecords(items)); }
            if (FlagState11) { FlagState11 = false; var items = LiteratureRequests.ToList(); await Task.Run(() => FileWriter.WriteLiteratureRequests(items)); }
            // Only user-added literature items are saved. Entries marked Inbuilt are left out of
            // the file.
            if (FlagState12) { FlagState12 = false; var items = LiteratureItems.Where(x => x.Inbuilt == false).ToList(); await Task.Run(() => FileWriter.WriteLiteratureItems(items)); }
            if (FlagState17) { FlagState17 = false; var items = Persons.ToList(); await Task.Run(() => FileWriter.WritePersons(items)); }
            if (FlagState18) { FlagState18 = false; var items = AwayPeriods.ToList(); await Task.Run(() => FileWriter.WriteAwayPeriods(items)); }
            if (FlagState19) { FlagState19 = false; var items = EmergencyContacts.ToList(); await Task.Run(() => FileWriter.WriteEmergencyContacts(items)); }
            if (FlagState09) { FlagState09 = false; var items = Families.ToList(); await Task.Run(() => FileWriter.WriteFamilies(items)); }

            // Workbook/Reports Data
            if (FlagState20)
            {
                // The flag is cleared before the snapshot is taken. An edit made after this point
                // sets it again, so the next save includes that edit.
                FlagState20 = false;
                var publisherReportsToWrite = PublisherReports.ToList();
                await Task.Run(() => FileWriter.WritePublisherReports(publisherReportsToWrite));
            }
            if (FlagState21) { FlagState21 = false; var items = CLMSchedules.ToList(); await Task.Run(() => FileWriter.WriteCLMSchedules(items)); }
            if (FlagState22) { FlagState22 = false; var items = CLMAssignments.ToList(); await Task.Run(() => FileWriter.WriteCLMAssignments(items)); }
            if (FlagState23) { FlagState23 = false; var items = LocalNeeds.ToList(); await Task.Run(() => FileWriter.WriteLocalNeeds(items)); }
            if (FlagState24) { FlagState24 = false; var items = WeekendMeetingSchedules.ToList(); await Task.Run(() => FileWriter.WriteWeekendMeetingSchedules(items)); }
            if (FlagState25) { FlagState25 = false; var items = Assignments.ToList(); await Task.Run(() => FileWriter.WriteAssignments(items)); }
            if (FlagState26) { FlagState26 = false; var items = Duties.ToList(); await Task.Run(() => FileWriter.WriteDuties(items)); }

            // Field Service Location data
            if (FlagState27) { FlagState27 = false; var items = FieldServiceLocations.ToList(); await Task.Run(() => FileWriter.WriteFieldServiceLocations(items)); }
            // Some collections use named dirty fields instead of numbered flags, but they follow
            // the same clear, snapshot and write pattern.
            if (meetingsDirty) { meetingsDirty = false; var items = FieldServiceMeetings.ToList(); await Task.Run(() => FileWriter.WriteFieldServiceMeetings(items)); }
            if (FlagState29) { FlagState29 = false; var items = FieldServiceTemplates.ToList(); await Task.Run(() => FileWriter.WriteFieldServiceTemplates(items)); }
            if (FlagState30) { FlagState30 = false; var items = PublicWitnessingLocations.ToList(); await Task.Run(() => FileWriter.WritePublicWitnessingLocations(items)); }
            if (reservationsDirty) { reservationsDirty = false; var items = PublicWitnessingReservations.ToList(); await Task.Run(() => FileWriter.WritePublicWitnessingReservations(items)); }
            if (FlagState32) { FlagState32 = false; var items = PublicWitnessingTemplates.ToList(); await Task.Run(() => FileWriter.WritePublicWitnessingTemplates(items)); }

            // Maintenance Tasks
            if (FlagState33) { FlagState33 = false; var items = MaintenanceTasks.ToList(); await Task.Run(() => FileWriter.WriteMaintenanceTasks(items)); }
            if (FlagState34) { FlagState34 = false; var items = MaintenanceTaskCategories.ToList(); await Task.Run(() => FileWriter.WriteMaintenanceTaskCategories(items)); }

            // CO Visit Activity
            if (FlagState35) { FlagState35 = false; var items = COVisitActivities.ToList(); await Task.Run(() => FileWriter.WriteCOVisitActivities(items)); }

            // Role and Schedule Data
            if (FlagState36) { FlagState36 = false; var items = Schedules.ToList(); await Task.Run(() => FileWriter.WriteSchedules(items)); }
            if (FlagState37) { FlagState37 = false; var items = Roles.ToList(); await Task.Run(() => FileWriter.WriteRoles(items)); }

            // Territory Data
            if (territoriesDirty) { territoriesDirty = false; var items = Territories.ToList(); await Task.Run(() => FileWriter.WriteTerritories(items)); }
            if (addressesDirty) { addressesDirty = false; var items = TerritoryAddresses.ToList(); await Task.Run(() => FileWriter.WriteTerritoryAddresses(items)); }
            if (FlagState41) { FlagState41 = false; var items = TerritoryAddressApartments.ToList(); await Task.Run(() => FileWriter.WriteTerritoryAddressApartments(items)); }
            if (FlagState42) { FlagState42 = false; var items = TerritoryAssignments.ToList(); await Task.Run(() => FileWriter.WriteTerritoryAssignments(items)); }
            if (FlagState43) { FlagState43 = false; var items = TerritoryCampaigns.ToList(); await Task.Run(() => FileWriter.WriteTerritoryCampaigns(items)); }
            if (FlagState40) { FlagState40 = false; var items = TerritoryLabels.ToList(); await Task.Run(() => FileWriter.WriteTerritoryLabels(items)); }
            if (areasDirty) { areasDirty = false; var items = TerritoryAreas.ToList(); await Task.Run(() => FileWriter.WriteTerritoryAreas(items)); }
            if (FlagState45) { FlagState45 = false; var items = TerritoryCategories.ToList(); await Task.Run(() => FileWriter.WriteTerritoryCategories(items)); }

            // Device Data
            if (FlagState46) { FlagState46 = false; var items = Devices.ToList(); await Task.Run(() => FileWriter.WriteDevices(items)); }

            // Email Templates
            if (FlagState47) { FlagState47 = false; var items = CustomEmailTemplates.ToList(); await Task.Run(() => FileWriter.WriteCustomEmailTemplates(items)); }

            // Tasks
            if (FlagState48) { FlagState48 = false; var items = TasksUser.ToList(); await Task.Run(() => FileWriter.WriteTasksUser(items)); }
            // Below, the email log is written to a file named by the current date in invariant
            // culture: four-digit year, month and day joined by hyphens, whatever the user's
            // locale. DateTime.Now and EmailLog are read when that background task runs, not when
            // the flag is checked.
            if (FlagState49) { FlagState49 = false; var items = TasksAutomatic.ToList(); await Task.Run(() => FileWriter.WriteTasksAutomatic(items)); }

            // Data Timestamps
            if (FlagState50) { FlagState50 = false; await Task.Run(() => FileWriter.WriteDataTimestamps(DataTimestamps)); }

            // App log
            if (FlagState51) { FlagState51 = false; await Task.Run(() => FileWriter.WriteEmailLog(DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), EmailLog)); }

            // App settings File
            if (IsSaveEnabled) { IsSaveEnabled = false; await Task.Run(() => FileWriter.WriteSettings(Settings)); }

            // User Access File
            if (FlagState52) { FlagState52 = false; await Task.Run(() => FileWriter.WriteUserAccess(UserAccess)); }

            // User's Maps to delete list
            if (_savingMapsToDelete) { _savingMapsToDelete = false; var items = MapsToDelete.ToList(); await Task.Run(() => FileWriter.WriteMapsToDelete(items)); }

            // Every path through the method reaches this line, so callers always receive true.
            return true;
        }

        /// <summary>
        /// Empties all in-memory data. When saveNow is true, it also marks every file for
        /// rewriting, so the empty data replaces the data on disk.
        /// </summary>
        public async Task<bool> ClearCurrentDataAsync(bool saveNow)
        {
            // Congregation data
            this.DeleteCongregation();
            // These delete calls run on the caller's thread, before the collections are cleared on
            // the UI thread.
            this.DeleteCongregationApp();
            this.DeleteCongregationSchedule();
            this.DeleteCongregationTerritory();

            // The Invoke call blocks until the UI thread has run the whole block. Bound
            // collections are therefore cleared on the thread that owns them, and before any save
            // is armed.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                // Congregation
                CongregationEvents.Clear();
                CongregationAnnouncements.Clear();
                CongregationDocuments.Clear();
                CongregationFieldServiceReports.Clear();

                // Circuit, Speaker and Speaker Congregation
                Circuits.Clear();
                PublicSpeakers.Clear();
                PublicSpeakerCongregations.Clear();
                PublicSpeakerRequests.Clear();

                // Field Service Location data
                FieldServiceLocations.Clear();
                FieldServiceMeetings.Clear();
                FieldServiceTemplates.Clear();

                // Public Witnessing data
                PublicWitnessingLocations.Clear();
                PublicWitnessingReservations.Clear();
                PublicWitnessingTemplates.Clear();

                // Person Data
                FieldServiceGroups.Clear();
                OtherGroups.Clear();
                Families.Clear();
                MeetingAttendanceRecords.Clear();
                LiteratureRequests.Clear();
                LiteratureItems.Clear();
                Persons.Clear();
                AwayPeriods.Clear();
                EmergencyContacts.Clear();

                // Workbook/Reports Data
                PublisherReports.Clear();
                CLMSchedules.Clear();
                CLMAssignments.Clear();
                LocalNeeds.Clear();
                WeekendMeetingSchedules.Clear();
                Assignments.Clear();
                Duties.Clear();

                // Maintenance Data
                MaintenanceTasks.Clear();
                MaintenanceTaskCategories.Clear();

                // CO Visit Activity
                COVisitActivities.Clear();

                // Role and Schedule Data
                Schedules.Clear();
                Roles.Clear();

                // Territory Data
                Territories.Clear();
                TerritoryAddresses.Clear();
                TerritoryAddressApartments.Clear();
                TerritoryAssignments.Clear();
                TerritoryCampaigns.Clear();
                TerritoryLabels.Clear();
                TerritoryAreas.Clear();
                TerritoryCategories.Clear();

                // Device App Data
                Devices.Clear();

                // Email Templates
                EmailTemplates.Clear();

                // Tasks
                TasksUser.Clear();
                TasksAutomatic.Clear();

                // Server Persons
                SharedPersons.Clear();

                // A new collection is assigned here instead of calling Clear on the old one.
                AppDataToSendSummary = new ObservableCollection<AppDataToSend>();
                AppNotificationsLog = "";
                EmailLog = "";

                // Called inside the same UI-thread block, so map files are removed as part of the
                // same reset.
                FileWriter.ClearMapsFolderAsync();

                // Resets the timestamps in memory only. Writing them to disk depends on
                // FlagState50.
                DataTimestamps.ResetAll();
            });


            // With saveNow set to false, the cleared state stays in memory until some later change
            // triggers a save.
            if (saveNow)
            {
                // This pause comes after the UI-thread block has finished and before the flags are
                // armed.
                await Task.Delay(500);
                // Only sets flags and RetryCount. The actual writing happens on a later timer
                // tick, not inside this await.
                SaveAllDataNow();
            }

            // Applied whether or not a save was armed, so callers always wait at least half a
            // second before receiving true.
            await Task.Delay(500);

            // The result is always true. Callers cannot detect failure from it.
            return true;
        }

        /// <summary>
        /// Sets the write flags for every collection, then sets RetryCount one short of the
        /// threshold. The next ConnectionTimer tick then reaches the threshold and calls SaveNow
        /// without the usual quiet period. For example, with a threshold of 5, the count becomes 4
        /// and the next tick makes it 5. This method does not start the timer, so the save comes on
        /// the next tick only while ConnectionTimer is running.
        /// </summary>
        public void SaveAllDataNow()
        {
            // Set switches to write all files
            IsExportEnabled = IsSearchVisible = FlagState01 = FlagState02 = FlagState03 = FlagState04 = FlagState05 = FlagState06 = FlagState13 = FlagState14 = FlagState15 = FlagState16 =
                FlagState07 = FlagState08 = FlagState09 = FlagState10 = FlagState11 = FlagState12 = FlagState17 = FlagState18 = FlagState19 =
                FlagState20 = FlagState21 = FlagState22 = FlagState23 = FlagState24 = FlagState25 = FlagState26 =
                FlagState27 = meetingsDirty = FlagState29 = FlagState30 = reservationsDirty = FlagState32 = 
                FlagState33 = FlagState34 = FlagState35 = FlagState36 = FlagState37 = territoriesDirty = addressesDirty = FlagState41 =
                FlagState42 = FlagState43 = FlagState40 = areasDirty = FlagState45 = FlagState46 = FlagState47 = FlagState48 =
                FlagState49 = FlagState53 = FlagState52 = true;

            // Asynchronously write the file to PC
            RetryCount = ProgramConstants.WRITE_TO_FILE_DELAY_SECONDS - 1;
        }
        #endregion
    }
