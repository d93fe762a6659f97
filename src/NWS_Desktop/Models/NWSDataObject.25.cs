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

namespace NWS_Desktop.Models
{
    public partial class NWSDataObject : ObservableObject
    {
        /// <summary>
        /// One shared instance, because creating several Random objects in quick succession can
        /// give them the same seed.
        /// </summary>
        public static readonly Random Random = new Random();


        #region Feedback
        /// <summary>
        /// The positive text must be at least 11 characters long and the website agreement must be
        /// ticked.
        /// </summary>
        public bool CanSendFeedback
        {
            get
            {
                return FeedbackPositiveText.Length > 10 && FeedbackAgreeWebsite;
            }
        }
        #endregion
        #region Email Log

        public string EmailLog
        {
            get { return _emailLog; }
            set
            {
                // PropertyChanged is raised only when the value actually changes, so setting the
                // same log text again does not refresh bindings.
                if (_emailLog != value)
                {
                    _emailLog = value;
                    RaisePropertyChanged("EmailLog");
                }
            }
        }

        /// <summary>
        /// The newest entry goes first. An empty log still gains a trailing new line after the
        /// first entry.
        /// </summary>
        public void UpdateEmailLog(string logText)
        {
            // Prepend the new log to existing log with new lines
            EmailLog = logText
                + System.Environment.NewLine
                + EmailLog;

            // Save the log
            _savingEmailLog = true;
            // The email log is not checked by IsSaving, so its pending write does not count as
            // saving there.
            StartResetSaveTimer();
        }




        #endregion
        #region Save Timer
        /// <summary>
        /// Debounced save. The counter goes up by one on each tick and is reset to zero by
        /// StartResetSaveTimer whenever data changes. So the files are written only after
        /// WRITE_TO_FILE_DELAY_SECONDS ticks pass with no further changes.
        /// </summary>
        private async void SaveDataTimerTick(object sender, EventArgs e)
        {
            _saveDataCounter++;
            if (_saveDataCounter >= ProgramConstants.WRITE_TO_FILE_DELAY_SECONDS)
            {
                // Stop/Reset timer
                _saveDataCounter = 0;
                // The timer is stopped before the awaited save, so this timer cannot start a
                // second SaveNow while the first is still writing. The next change starts it
                // again.
                _saveDataTimer.Stop();

                await this.SaveNow();
            }
        }

        /// <summary>
        /// If the timer is already running, only the count restarts, which pushes the pending save
        /// back. Otherwise the timer starts with the counter still at zero, because it was cleared
        /// when the last save fired.
        /// </summary>
        private void StartResetSaveTimer()
        {
            if (_saveDataTimer.IsEnabled)
            {
                _saveDataCounter = 0;
            }
            else
            {
                _saveDataTimer.Start();
            }
        }

        /// <summary>
        /// True while any of the listed flags is set, meaning a change is waiting to be written or
        /// a save round has not yet reached that flag. Flags not listed here, such as the single
        /// congregation objects, settings and the email log, do not affect the result.
        /// </summary>
        public bool IsSaving()
        {
            if ((_savingCongregationEvents ||
                _savingCongregationAnnouncements ||
                _savingCongregationDocuments ||
                _savingCongregationFieldServiceReports ||
                _savingFieldServiceGroups ||
                _savingOtherGroups ||
                _savingFamilies ||
                _savingMeetingAttendanceRecords ||
                _savingCircuits ||
                _savingPublicSpeakerCongregations ||
                _savingPublicSpeakerRequests ||
                _savingLiteratureRequests ||
                _savingLiteratureItems ||
                _savingPersons ||
                _savingAwayPeriods ||
                _savingEmergencyContacts ||
                _savingPublisherReports ||
                _savingCLMAssignments ||
                _savingAssignments ||
                _savingDuties ||
                _savingFieldServiceLocations ||
                _savingFieldServiceMeetings ||
                _savingFieldServiceTemplates ||
                _savingPublicWitnessingLocations ||
                _savingPublicWitnessingReservations ||
                _savingPublicWitnessingTemplates ||
                _savingMaintenanceTasks ||
                _savingMaintenanceTaskCategories ||
                _savingSchedules ||
                _savingRoles ||
                _savingTerritories ||
                _savingTerritoryAddresses ||
                _savingTerritoryAddressApartments ||
                _savingTerritoryAssignments ||
                _savingTerritoryCampaigns ||
                _savingTerritoryLabels ||
                _savingTerritoryCategories ||
                _savingTerritoryAreas ||
                _savingDevices ||
                _savingCOVisitActivities ||
                _savingEmailTemplates ||
                _savingTasksUser ||
                _savingAppDataToSend))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Writes every collection whose flag is set, one after another, because each write is
        /// awaited before the next starts. Each flag is cleared before its write begins, so a
        /// change made while the file is being written sets the flag again and is written on the
        /// next round rather than lost. Always returns true.
        /// </summary>
        public async Task<bool> SaveNow()
        {
            // The summary is rebuilt before any writes, so it reflects the state at the start of
            // this save.
            this.CreateAppDataToSendSummary();

            // Congregation data
            if (_savingCongregation) { _savingCongregation = false; await Task.Run(() => FileWriter.WriteCongregation(Congregation)); }
            if (_savingCongregationApp) { _savingCongregationApp = false; await Task.Run(() => FileWriter.WriteCongregationApp(CongregationApp)); }
            if (_savingCongregationSchedule) { _savingCongregationSchedule = false; await Task.Run(() => FileWriter.WriteCongregationSchedule(CongregationSchedule)); }
            if (_savingCongregationTerritory) { _savingCongregationTerritory = false; await Task.Run(() => FileWriter.WriteCongregationTerritory(CongregationTerritory)); }
            if (_savingCongregationEvents) { _savingCongregationEvents = false; await Task.Run(() => FileWriter.WriteCongregationEvents(CongregationEvents.ToList())); }
            if (_savingCongregationAnnouncements) { _savingCongregationAnnouncements = false; await Task.Run(() => FileWriter.WriteCongregationAnnouncements(CongregationAnnouncements.ToList())); }
            if (_savingCongregationDocuments) { _savingCongregationDocuments = false; await Task.Run(() => FileWriter.WriteCongregationDocuments(CongregationDocuments.ToList())); }
            if (_savingCongregationFieldServiceReports) { _savingCongregationFieldServiceReports = false; await Task.Run(() => FileWriter.WriteCongregationFieldServiceReports(CongregationFieldServiceReports.ToList())); }

            // Circuit, Speaker and Speaker Congregation
            if (_savingFieldServiceGroups) { _savingFieldServiceGroups = false; await Task.Run(() => FileWriter.WriteFieldServiceGroups(FieldServiceGroups.ToList())); }
            if (_savingOtherGroups) { _savingOtherGroups = false; await Task.Run(() => FileWriter.WriteOtherGroups(OtherGroups.ToList())); }
            if (_savingCircuits) { _savingCircuits = false; await Task.Run(() => FileWriter.WriteCircuits(Circuits.ToList())); }
            if (_savingPublicSpeakerCongregations) { _savingPublicSpeakerCongregations = false; await Task.Run(() => FileWriter.WritePublicSpeakerCongregations(PublicSpeakerCongregations.ToList())); }
            if (_savingPublicSpeakers) { _savingPublicSpeakers = false; await Task.Run(() => FileWriter.WritePublicSpeakers(PublicSpeakers.ToList())); }
            if (_savingPublicSpeakerRequests) { _savingPublicSpeakerRequests = false; await Task.Run(() => FileWriter.WritePublicSpeakerRequests(PublicSpeakerRequests.ToList())); }

            // Person Data
            if (_savingMeetingAttendanceRecords) { _savingMeetingAttendanceRecords = false; await Task.Run(() => FileWriter.WriteMeetingAttendanceRecords(MeetingAttendanceRecords.ToList())); }
            if (_savingLiteratureRequests) { _savingLiteratureRequests = false; await Task.Run(() => FileWriter.WriteLiteratureRequests(LiteratureRequests.ToList())); }
            // Only items with Inbuilt == false are written.
            if (_savingLiteratureItems) { _savingLiteratureItems = false; await Task.Run(() => FileWriter.WriteLiteratureItems(LiteratureItems.Where(x => x.Inbuilt == false).ToList())); }
            if (_savingPersons) { _savingPersons = false; await Task.Run(() => FileWriter.WritePersons(Persons.ToList())); }
            if (_savingAwayPeriods) { _savingAwayPeriods = false; await Task.Run(() => FileWriter.WriteAwayPeriods(AwayPeriods.ToList())); }
            if (_savingEmergencyContacts) { _savingEmergencyContacts = false; await Task.Run(() => FileWriter.WriteEmergencyContacts(EmergencyContacts.ToList())); }
            if (_savingFamilies) { _savingFamilies = false; await Task.Run(() => FileWriter.WriteFamilies(Families.ToList())); }

            // Workbook/Reports Data
            if (_savingPublisherReports)
            {
                _savingPublisherReports = false;
                // The list is copied on the calling thread before the hand-off, so the background
                // write works on a fixed copy of PublisherReports.
                var publisherReportsToWrite = PublisherReports.ToList();
                await Task.Run(() => FileWriter.WritePublisherReports(publisherReportsToWrite));
            }
            if (_savingCLMSchedules) { _savingCLMSchedules = false; await Task.Run(() => FileWriter.WriteCLMSchedules(CLMSchedules.ToList())); }
            if (_savingCLMAssignments) { _savingCLMAssignments = false; await Task.Run(() => FileWriter.WriteCLMAssignments(CLMAssignments.ToList())); }
            if (_savingLocalNeeds) { _savingLocalNeeds = false; await Task.Run(() => FileWriter.WriteLocalNeeds(LocalNeeds.ToList())); }
            if (_savingWeekendMeetingSchedules) { _savingWeekendMeetingSchedules = false; await Task.Run(() => FileWriter.WriteWeekendMeetingSchedules(WeekendMeetingSchedules.ToList())); }
            if (_savingAssignments) { _savingAssignments = false; await Task.Run(() => FileWriter.WriteAssignments(Assignments.ToList())); }
            if (_savingDuties) { _savingDuties = false; await Task.Run(() => FileWriter.WriteDuties(Duties.ToList())); }

            // Field Service Location data
            if (_savingFieldServiceLocations) { _savingFieldServiceLocations = false; await Task.Run(() => FileWriter.WriteFieldServiceLocations(FieldServiceLocations.ToList())); }
            if (_savingFieldServiceMeetings) { _savingFieldServiceMeetings = false; await Task.Run(() => FileWriter.WriteFieldServiceMeetings(FieldServiceMeetings.ToList())); }
            if (_savingFieldServiceTemplates) { _savingFieldServiceTemplates = false; await Task.Run(() => FileWriter.WriteFieldServiceTemplates(FieldServiceTemplates.ToList())); }
            if (_savingPublicWitnessingLocations) { _savingPublicWitnessingLocations = false; await Task.Run(() => FileWriter.WritePublicWitnessingLocations(PublicWitnessingLocations.ToList())); }
            if (_savingPublicWitnessingReservations) { _savingPublicWitnessingReservations = false; await Task.Run(() => FileWriter.WritePublicWitnessingReservations(PublicWitnessingReservations.ToList())); }
            if (_savingPublicWitnessingTemplates) { _savingPublicWitnessingTemplates = false; await Task.Run(() => FileWriter.WritePublicWitnessingTemplates(PublicWitnessingTemplates.ToList())); }

            // Maintenance Tasks
            if (_savingMaintenanceTasks) { _savingMaintenanceTasks = false; await Task.Run(() => FileWriter.WriteMaintenanceTasks(MaintenanceTasks.ToList())); }
            if (_savingMaintenanceTaskCategories) { _savingMaintenanceTaskCategories = false; await Task.Run(() => FileWriter.WriteMaintenanceTaskCategories(MaintenanceTaskCategories.ToList())); }

            // CO Visit Activity
            if (_savingCOVisitActivities) { _savingCOVisitActivities = false; await Task.Run(() => FileWriter.WriteCOVisitActivities(COVisitActivities.ToList())); }

            // Role and Schedule Data
            if (_savingSchedules) { _savingSchedules = false; await Task.Run(() => FileWriter.WriteSchedules(Schedules.ToList())); }
            if (_savingRoles) { _savingRoles = false; await Task.Run(() => FileWriter.WriteRoles(Roles.ToList())); }

            // Territory Data
            if (_savingTerritories) { _savingTerritories = false; await Task.Run(() => FileWriter.WriteTerritories(Territories.ToList())); }
            if (_savingTerritoryAddresses) { _savingTerritoryAddresses = false; await Task.Run(() => FileWriter.WriteTerritoryAddresses(TerritoryAddresses.ToList())); }
            if (_savingTerritoryAddressApartments) { _savingTerritoryAddressApartments = false; await Task.Run(() => FileWriter.WriteTerritoryAddressApartments(TerritoryAddressApartments.ToList())); }
            if (_savingTerritoryAssignments) { _savingTerritoryAssignments = false; await Task.Run(() => FileWriter.WriteTerritoryAssignments(TerritoryAssignments.ToList())); }
            if (_savingTerritoryCampaigns) { _savingTerritoryCampaigns = false; await Task.Run(() => FileWriter.WriteTerritoryCampaigns(TerritoryCampaigns.ToList())); }
            if (_savingTerritoryLabels) { _savingTerritoryLabels = false; await Task.Run(() => FileWriter.WriteTerritoryLabels(TerritoryLabels.ToList())); }
            if (_savingTerritoryAreas) { _savingTerritoryAreas = false; await Task.Run(() => FileWriter.WriteTerritoryAreas(TerritoryAreas.ToList())); }
            if (_savingTerritoryCategories) { _savingTerritoryCategories = false; await Task.Run(() => FileWriter.WriteTerritoryCategories(TerritoryCategories.ToList())); }

            // Device Data
            if (_savingDevices) { _savingDevices = false; await Task.Run(() => FileWriter.WriteDevices(Devices.ToList())); }

            // Email Templates
            if (_savingEmailTemplates) { _savingEmailTemplates = false; await Task.Run(() => FileWriter.WriteCustomEmailTemplates(CustomEmailTemplates.ToList())); }

            // Tasks
            if (_savingTasksUser) { _savingTasksUser = false; await Task.Run(() => FileWriter.WriteTasksUser(TasksUser.ToList())); }
            if (_savingTasksAutomatic) { _savingTasksAutomatic = false; await Task.Run(() => FileWriter.WriteTasksAutomatic(TasksAutomatic.ToList())); }

            // Data Timestamps
            if (_savingDataTimestamps) { _savingDataTimestamps = false; await Task.Run(() => FileWriter.WriteDataTimestamps(DataTimestamps)); }

            // App log
            if (_savingEmailLog) { _savingEmailLog = false; await Task.Run(() => FileWriter.WriteEmailLog(DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), EmailLog)); }

            // App settings File
            if (_savingSettings) { _savingSettings = false; await Task.Run(() => FileWriter.WriteSettings(Settings)); }

            // User Access File
            if (_savingUserAccess) { _savingUserAccess = false; await Task.Run(() => FileWriter.WriteUserAccess(UserAccess)); }

            // User's Maps to delete list
            if (_savingMapsToDelete) { _savingMapsToDelete = false; await Task.Run(() => FileWriter.WriteMapsToDelete(MapsToDelete.ToList())); }

            return true;
        }

        /// <summary>
        /// Empties all in-memory data. When saveNow is true, it also marks every file for writing,
        /// so the emptied collections replace the files on the next save. Always returns true.
        /// </summary>
        public async Task<bool> ClearCurrentDataAsync(bool saveNow)
        {
            // Congregation data
            this.DeleteCongregation();
            this.DeleteCongregationApp();
            this.DeleteCongregationSchedule();
            this.DeleteCongregationTerritory();

            // The collections are cleared through the UI dispatcher because UI-bound
            // ObservableCollections must be changed on the UI thread. Invoke blocks until the
            // whole block has run, so everything is cleared before the save is requested below.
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

                // A new collection is assigned here rather than clearing the existing one, so
                // anything still holding the old instance keeps its old items.
                AppDataToSendSummary = new ObservableCollection<AppDataToSend>();
                AppNotificationsLog = "";
                EmailLog = "";

                // ClearMapsFolderAsync is called without await, so the method carries on without
                // waiting for it.
                FileWriter.ClearMapsFolderAsync();

                DataTimestamps.ResetAll();
            });


            // This waits 500 ms, then sets all the flags. The actual write happens on a later
            // timer tick, not inside this method.
            if (saveNow)
            {
                await Task.Delay(500);
                SaveAllDataNow();
            }

            await Task.Delay(500);

            return true;
        }

        public void SaveAllDataNow()
        {
            // Set switches to write all files
            _savingCongregation = _savingCongregationApp = _savingCongregationSchedule = _savingCongregationTerritory = _savingCongregationEvents = _savingCongregationAnnouncements = _savingCongregationDocuments = _savingCongregationFieldServiceReports = _savingCircuits = _savingPublicSpeakerCongregations = _savingPublicSpeakers = _savingPublicSpeakerRequests =
                _savingFieldServiceGroups = _savingOtherGroups = _savingFamilies = _savingMeetingAttendanceRecords = _savingLiteratureRequests = _savingLiteratureItems = _savingPersons = _savingAwayPeriods = _savingEmergencyContacts =
                _savingPublisherReports = _savingCLMSchedules = _savingCLMAssignments = _savingLocalNeeds = _savingWeekendMeetingSchedules = _savingAssignments = _savingDuties =
                _savingFieldServiceLocations = _savingFieldServiceMeetings = _savingFieldServiceTemplates = _savingPublicWitnessingLocations = _savingPublicWitnessingReservations = _savingPublicWitnessingTemplates = 
                _savingMaintenanceTasks = _savingMaintenanceTaskCategories = _savingCOVisitActivities = _savingSchedules = _savingRoles = _savingTerritories = _savingTerritoryAddresses = _savingTerritoryAddressApartments =
                _savingTerritoryAssignments = _savingTerritoryCampaigns = _savingTerritoryLabels = _savingTerritoryAreas = _savingTerritoryCategories = _savingDevices = _savingEmailTemplates = _savingTasksUser =
                _savingTasksAutomatic = _savingAppDataToSend = _savingUserAccess = true;

            // Asynchronously write the file to PC
            _saveDataCounter = ProgramConstants.WRITE_TO_FILE_DELAY_SECONDS - 1;
        }
        #endregion
    }
}
