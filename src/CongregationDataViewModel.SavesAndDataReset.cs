/*
 * Part of the congregation data view model that writes in-memory data sets to storage through
 * FileWriter, wipes all loaded data in one step, and defines small private helper classes. Each
 * save method snapshots one collection, or passes one settings-style object, to the matching
 * FileWriter call. ResetAllData clears every collection and the public speaker sharing
 * credentials, flags the model as changed, and resets DataTimestamps last. The helper classes hold
 * the state a predicate or callback needs: a target ID to match, an owner plus an incoming record
 * to upsert by ID, or a captured exception to turn into a failure result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Windows;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MicroMvvm;
using Firebase.Auth;
using Firebase.Storage;
using Google.Cloud.Firestore;
using Google.Cloud.Firestore.V1;
using Google.Protobuf.WellKnownTypes;

using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

public sealed partial class CongregationDataViewModel
    : ObservableObject
{
    #region Private Methods

    /// <summary>
    /// Writes the current public witnessing reservations through FileWriter.
    /// </summary>
    private void SavePublicWitnessingReservations()
    {
        // ToList copies the collection into a new list, so the list FileWriter receives does not
        // change if items are later added to or removed from the collection. The item objects
        // themselves are still shared, not copied.
        FileWriter.WritePublicWitnessingReservations(PublicWitnessingReservations.ToList());
    }

    private void SavePublicWitnessingTemplates()
    {
        // The save methods below follow the same pattern: take a ToList snapshot of one collection
        // and pass it to the FileWriter method for that data set.
        FileWriter.WritePublicWitnessingTemplates(PublicWitnessingTemplates.ToList());
    }

    /// <summary>
    /// Internal rather than private, so other types in the assembly can trigger this write
    /// directly.
    /// </summary>
    internal void SaveMaintenanceTasks()
    {
        FileWriter.WriteMaintenanceTasks(MaintenanceTasks.ToList());
    }

    internal void SaveMaintenanceTaskCategories()
    {
        FileWriter.WriteMaintenanceTaskCategories(MaintenanceTaskCategories.ToList());
    }

    private void SaveCOVisitActivities()
    {
        FileWriter.WriteCOVisitActivities(COVisitActivities.ToList());
    }

    /// <summary>
    /// Writes the Schedules collection through FileWriter.WriteSchedules.
    /// </summary>
    internal void SaveSchedules()
    {
        FileWriter.WriteSchedules(Schedules.ToList());
    }

    /// <summary>
    /// Writes the Roles list to the data file.
    /// </summary>
    internal void SaveRoles()
    {
        FileWriter.WriteRoles(Roles.ToList());
    }

    /// <summary>
    /// Writes the Territories list to the data file.
    /// </summary>
    internal void SaveTerritories()
    {
        FileWriter.WriteTerritories(Territories.ToList());
    }

    /// <summary>
    /// Writes the TerritoryAddresses list to the data file.
    /// </summary>
    internal void SaveTerritoryAddresses()
    {
        FileWriter.WriteTerritoryAddresses(TerritoryAddresses.ToList());
    }

    /// <summary>
    /// Writes the TerritoryAddressApartments list to the data file.
    /// </summary>
    internal void SaveTerritoryAddressApartments()
    {
        FileWriter.WriteTerritoryAddressApartments(TerritoryAddressApartments.ToList());
    }

    /// <summary>
    /// Writes the TerritoryAssignments list to the data file.
    /// </summary>
    private void SaveTerritoryAssignments()
    {
        FileWriter.WriteTerritoryAssignments(TerritoryAssignments.ToList());
    }

    /// <summary>
    /// Writes the TerritoryCampaigns list to the data file.
    /// </summary>
    private void SaveTerritoryCampaigns()
    {
        FileWriter.WriteTerritoryCampaigns(TerritoryCampaigns.ToList());
    }

    /// <summary>
    /// Writes the territory labels collection through FileWriter.
    /// </summary>
    internal void SaveTerritoryLabels()
    {
        FileWriter.WriteTerritoryLabels(TerritoryLabels.ToList());
    }

    /// <summary>
    /// Writes the TerritoryAreas list to the data file.
    /// </summary>
    internal void SaveTerritoryAreas()
    {
        FileWriter.WriteTerritoryAreas(TerritoryAreas.ToList());
    }

    /// <summary>
    /// Writes the territory categories collection through FileWriter.
    /// </summary>
    internal void SaveTerritoryCategories()
    {
        FileWriter.WriteTerritoryCategories(TerritoryCategories.ToList());
    }

    /// <summary>
    /// Writes the registered devices collection through FileWriter.
    /// </summary>
    private void SaveDevices()
    {
        FileWriter.WriteDevices(Devices.ToList());
    }

    /// <summary>
    /// Writes the CustomEmailTemplates list to the data file.
    /// </summary>
    private void SaveCustomEmailTemplates()
    {
        FileWriter.WriteCustomEmailTemplates(CustomEmailTemplates.ToList());
    }

    /// <summary>
    /// Writes the TasksUser list to the data file.
    /// </summary>
    private void SaveUserTasks()
    {
        FileWriter.WriteTasksUser(TasksUser.ToList());
    }

    /// <summary>
    /// Writes the TasksAutomatic list to the data file.
    /// </summary>
    private void SaveAutomaticTasks()
    {
        FileWriter.WriteTasksAutomatic(TasksAutomatic.ToList());
    }

    /// <summary>
    /// Writes the DataTimestamps object to the data file.
    /// </summary>
    private void SaveDataTimestamps()
    {
        // Unlike the collection saves, the live DataTimestamps object is passed as is, with no
        // snapshot taken first.
        FileWriter.WriteDataTimestamps(DataTimestamps);
    }

    /// <summary>
    /// Writes the EmailLog string to the data file.
    /// </summary>
    private void SaveEmailLog()
    {
        // The current local time is formatted with a format string from StringResolver under the
        // invariant culture. The result is the same whatever the user's regional settings, and it
        // is passed to FileWriter together with the log text.
        FileWriter.WriteEmailLog(DateTime.Now.ToString(StringResolver.GetString(-280912567), CultureInfo.InvariantCulture), EmailLog);
    }

    /// <summary>
    /// Writes the Settings object to the data file.
    /// </summary>
    private void SaveSettings()
    {
        // The live Settings object is passed directly, so FileWriter sees its state at the moment
        // of the call.
        FileWriter.WriteSettings(Settings);
    }

    /// <summary>
    /// Writes the UserAccess object to the data file.
    /// </summary>
    private void SaveUserAccess()
    {
        FileWriter.WriteUserAccess(UserAccess);
    }

    /// <summary>
    /// Writes the DataTimestamps object to the data file.
    /// </summary>
    private void SaveDataTimestampsSnapshot()
    {
        FileWriter.WriteDataTimestamps(DataTimestamps);
    }

    /// <summary>
    /// Empties every in-memory data set. Apart from the maps folder, it does not call any
    /// FileWriter write, so stored data files are only replaced when a later save runs. It also
    /// resets the public speaker sharing state and marks the model as changed.
    /// </summary>
    private void ResetAllData()
    {
        //Congregation
        CongregationEvents.Clear();
        CongregationAnnouncements.Clear();
        CongregationDocuments.Clear();
        CongregationFieldServiceReports.Clear();
        Circuits.Clear();
        PublicSpeakerRequests1.Clear();
        // Sharing checkpoints are cleared here. DataTimestamps.ResetAll at the end then resets the
        // remaining timestamps.
        DataTimestamps.PublicSpeakerSharingCheckpoints1.Clear();
        // The sharing key and region are cleared on both CongregationSchedule and Settings, so
        // neither copy keeps credentials after the reset. Keys become empty strings while regions
        // become null.
        CongregationSchedule.PublicSpeakerSharingAuthenticationKey1 = string.Empty;
        CongregationSchedule.PublicSpeakerSharingRegion1 = null;
        CongregationSchedule.PublicSpeakerSharingEnabled = false;
        Settings.PublicSpeakerSharingAuthenticationKey1 = string.Empty;
        Settings.PublicSpeakerSharingRegion1 = null;
        // The pending flag and IsDirty are raised after the congregation data is cleared, so the
        // reset itself is treated as a change.
        SetPendingFlag(true);
        IsDirty = true;

        //Field Service
        PublicSpeakers.Clear();
        PublicSpeakerCongregations.Clear();
        PublicSpeakerRequests.Clear();
        FieldServiceLocations.Clear();
        FieldServiceMeetings.Clear();
        FieldServiceTemplates.Clear();
        PublicWitnessingLocations.Clear();
        PublicWitnessingReservations.Clear();
        PublicWitnessingTemplates.Clear();
        FieldServiceGroups.Clear();
        OtherGroups.Clear();
        Families.Clear();
        MeetingAttendanceRecords.Clear();
        LiteratureRequests.Clear();
        LiteratureItems.Clear();
        Persons.Clear();
        AwayPeriods.Clear();
        EmergencyContacts.Clear();
        PublisherReports.Clear();
        CLMSchedules.Clear();
        CLMAssignments.Clear();
        LocalNeeds.Clear();
        WeekendMeetingSchedules.Clear();
        Assignments.Clear();
        Duties.Clear();
        MaintenanceTasks.Clear();
        MaintenanceTaskCategories.Clear();
        COVisitActivities.Clear();
        Schedules.Clear();
        Roles.Clear();
        Territories.Clear();
        TerritoryAddresses.Clear();
        TerritoryAddressApartments.Clear();
        TerritoryAssignments.Clear();
        TerritoryCampaigns.Clear();
        TerritoryLabels.Clear();
        TerritoryAreas.Clear();
        TerritoryCategories.Clear();
        Devices.Clear();
        EmailTemplates.Clear();

        // Both the user task list and the automatic task list are emptied.
        TasksUser.Clear();
        TasksAutomatic.Clear();

        // Shared persons are cleared together with the local Persons collection.
        SharedPersons.Clear();

        //Notifications
        AppDataToSendSummary = new ObservableCollection<AppDataToSend>();

        //Logs
        AppNotificationsLog = string.Empty;
        // Both logs become empty strings, not null. The notification summary above gets a new
        // collection rather than being cleared, so any holder of the old instance keeps its items.
        EmailLog = string.Empty;

        //Clear Map
        FileWriter.ClearMapsFolderAsync();

        // Called after every collection is cleared, so all timestamps are reset once the data they
        // describe is gone.
        DataTimestamps.ResetAll();
    }
    #endregion

    #region Nested Types

    /// <summary>
    /// Holds an exception for a deferred call that converts it into a failure result.
    /// </summary>
    private sealed class FailureCapture
    {
        #region Fields

        public Exception Failure;
        #endregion

        #region Methods

        /// <summary>
        /// DiagnosticLogHelper.CaptureFailure processes Failure, and the result is wrapped in a
        /// FailureResult2 of JObject. The return type is object, so callers get it untyped. Failure
        /// must be set before this is called.
        /// </summary>
        internal object CreateFailureResult() => new FailureResult2<JObject>(
                DiagnosticLogHelper.CaptureFailure(Failure));
        #endregion
    }
    /// <summary>
    /// Same capture-and-wrap shape as FailureCapture, kept as a separate type.
    /// </summary>
    private sealed class JsonFailureCapture
    {
        #region Fields

        public Exception Failure;
        #endregion

        #region Methods

        internal object CreateJsonFailureResult() => new FailureResult2<JObject>(
                DiagnosticLogHelper.CaptureFailure(Failure));
        #endregion
    }
    /// <summary>
    /// Carries an incoming field service report and its owning view model so the report can be
    /// inserted or replaced by ID.
    /// </summary>
    private sealed class CongregationFieldServiceReportUpsert
    {
        #region Fields

        public bool IsCreated;
        public CongregationDataViewModel Owner;
        public CongregationFieldServiceReport Report;
        #endregion

        #region Methods

        /// <summary>
        /// Wraps IsCreated as it stands when called. UpsertReport never sets it, so the caller must
        /// assign it.
        /// </summary>
        internal object CreateFlagResult() => new SharedValue<bool>(
                IsCreated);
        /// <summary>
        /// Replaces the report with the same ID in place, or appends it if there is none. Example:
        /// a list holding IDs 4 and 9 and an incoming ID 9 gives index 1, which is overwritten. An
        /// incoming ID 12 gives -1 and is appended at index 2.
        /// </summary>
        internal void UpsertReport()
        {
            // FirstOrDefault stops at the first match, so if IDs are duplicated, only the earliest
            // entry is ever replaced.
            CongregationFieldServiceReport a = Owner.CongregationFieldServiceReports.FirstOrDefault(r => r.ID == Report.ID);
            // -1 marks "not found", and the code below turns that into an append.
            int c = a != null ? Owner.CongregationFieldServiceReports.IndexOf(a) : -1;

            // Called before the list changes, with the existing entry, which may be null, and the
            // incoming report.
            DiagnosticLogHelper.RecordReplacement(a, Report);

            if (c != -1)
            {
                // Index assignment keeps the report's position in the collection instead of moving
                // it to the end.
                Owner.CongregationFieldServiceReports[c] = Report;
                return;
            }
            Owner.CongregationFieldServiceReports.Add(Report);
        }
        /// <summary>
        /// Same ID test as the lambda in UpsertReport, exposed for use as a separate predicate.
        /// </summary>
        internal bool MatchesReportId(CongregationFieldServiceReport a)
                    => a.ID == Report.ID;
        #endregion
    }
    /// <summary>
    /// Insert-or-replace helper for a Family, following the same find, index, record, then assign
    /// or add steps as the report upsert.
    /// </summary>
    private sealed class FamilySaveContext
    {
        #region Fields

        public bool IsCreated;
        public CongregationDataViewModel Owner;
        public Family Family;
        #endregion

        #region Methods

        internal object CreateFlagResult() => new SharedValue<bool>(
                IsCreated);
        internal void UpsertFamily()
        {
            // Uses MatchesFamilyId as the predicate, so the comparison is on Family.ID alone.
            Family a = Owner.Families.FirstOrDefault(MatchesFamilyId);
            int c = a != null ? Owner.Families.IndexOf(a) : -1;

            DiagnosticLogHelper.RecordReplacement(a, Family);

            if (c != -1)
            {
                Owner.Families[c] = Family;
                return;
            }
            // Reached only when no family has the incoming ID.
            Owner.Families.Add(Family);
        }
        internal bool MatchesFamilyId(Family a)
                => a.ID == Family.ID;
        #endregion
    }
    /// <summary>
    /// Insert-or-replace helper for a public speaker congregation, keyed on ID.
    /// </summary>
    private sealed class CongregationSaveContext
    {
        #region Fields

        public bool IsCreated;
        public CongregationDataViewModel Owner;
        public PublicSpeakerCongregation SpeakerCongregation;
        #endregion

        #region Methods

        internal object CreateFlagResult() => new SharedValue<bool>(
                IsCreated);
        internal void UpsertSpeakerCongregation()
        {
            // Only the first congregation with a matching ID is considered.
            PublicSpeakerCongregation a = Owner.PublicSpeakerCongregations.FirstOrDefault(p => p.ID == SpeakerCongregation.ID);
            int c = a != null ? Owner.PublicSpeakerCongregations.IndexOf(a) : -1;

            DiagnosticLogHelper.RecordReplacement(a, SpeakerCongregation);

            if (c != -1)
            {
                Owner.PublicSpeakerCongregations[c] = SpeakerCongregation;
                return;
            }
            Owner.PublicSpeakerCongregations.Add(SpeakerCongregation);
        }
        internal bool MatchesSpeakerCongregationId(PublicSpeakerCongregation a)
                    => a.ID == SpeakerCongregation.ID;
        #endregion
    }
    /// <summary>
    /// Captures an exception so it can later be turned into a failure result via
    /// DiagnosticLogHelper.
    /// </summary>
    private sealed class LoadPersonsErrorScope
    {
        #region Fields

        public Exception Failure;
        #endregion

        #region Methods

        internal object CreateFailureResult() => new FailureResult2<JObject>(
                DiagnosticLogHelper.CaptureFailure(Failure));
        #endregion
    }
    /// <summary>
    /// Pairs an away period with a person filter for person lookups.
    /// </summary>
    private sealed class AwayPeriodContext
    {
        #region Fields

        public AwayPeriod Period;
        public CongregationDataViewModel.AwayPeriodPersonFilter2 PersonContext;
        #endregion

        #region Methods

        /// <summary>
        /// A person matches only if MatchesPersonIDOrID accepts both the filter's PersonId and the
        /// period's PersonID. If the two IDs refer to different people, no one matches.
        /// </summary>
        internal bool MatchesAwayPeriodPerson(Person a)
                => a.MatchesPersonIDOrID(PersonContext.PersonId)
                    && a.MatchesPersonIDOrID(Period.PersonID);
        #endregion
    }
    /// <summary>
    /// Insert-or-replace helper for a CLM schedule, keyed on ID.
    /// </summary>
    private sealed class ClmScheduleUpsert
    {
        #region Fields

        public bool IsCreated;
        public CongregationDataViewModel Owner;
        public CLMSchedule Schedule;
        #endregion

        #region Methods

        internal object CreateFlagResult() => new SharedValue<bool>(
                IsCreated);
        /// <summary>
        /// If a schedule with the same ID exists, it is overwritten at its index. Otherwise the
        /// schedule is appended.
        /// </summary>
        internal void UpsertClmSchedule()
        {
            CLMSchedule a = Owner.CLMSchedules.FirstOrDefault(MatchesClmScheduleId);
            int c = a != null ? Owner.CLMSchedules.IndexOf(a) : -1;

            DiagnosticLogHelper.RecordReplacement(a, Schedule);

            if (c != -1)
            {
                Owner.CLMSchedules[c] = Schedule;
                return;
            }
            Owner.CLMSchedules.Add(Schedule);
        }
        internal bool MatchesClmScheduleId(CLMSchedule a)
                => a.ID == Schedule.ID;
        #endregion
    }
    /// <summary>
    /// Holds an away period ID for use as a match predicate.
    /// </summary>
    private sealed class AwayPeriodIdCandidate
    {
        #region Fields

        public int TargetId;
        #endregion

        #region Methods

        internal bool MatchesAwayPeriodId(AwayPeriod a)
                    => a.ID == TargetId;
        #endregion
    }
    /// <summary>
    /// Matches documents by comparing text rather than typed IDs.
    /// </summary>
    private sealed class DocumentIdMatcher
    {
        #region Fields

        public string TargetIdText;
        #endregion

        #region Methods

        /// <summary>
        /// The test is exact string equality on ID.ToString(), so TargetIdText must be written
        /// exactly as that call renders it, with no padding or extra spaces.
        /// </summary>
        internal bool MatchesDocumentId(CongregationDocument a)
                    => a.ID.ToString() == TargetIdText;
        #endregion
    }
    /// <summary>
    /// Holds a user task ID for lookups.
    /// </summary>
    private sealed class TaskNameLookup
    {
        #region Fields

        public int TargetId;
        #endregion

        #region Methods

        internal bool MatchesUserTaskId(UserTask a) => a.ID == TargetId;
        #endregion
    }
    /// <summary>
    /// Carries a circuit ID used both to find the circuit and to find congregations that belong to
    /// it.
    /// </summary>
    private sealed class CircuitDeleteContext
    {
        #region Fields

        public string CircuitId;
        /// <summary>
        /// This class does not assign the filter; whoever creates the context sets it.
        /// </summary>
        public Func<PublicSpeakerCongregation, bool> CongregationFilter;
        #endregion

        #region Methods

        internal bool MatchesCircuitId(Circuit a)
                    => a.ID == CircuitId;
        /// <summary>
        /// Matches congregations by their CircuitID, so every congregation in the circuit passes,
        /// not just one.
        /// </summary>
        internal bool MatchesCircuitOfCongregation(
                PublicSpeakerCongregation a) => a.CircuitID == CircuitId;
        #endregion
    }
    /// <summary>
    /// Holds a territory campaign ID for match predicates.
    /// </summary>
    private sealed class CampaignDeleteState
    {
        #region Fields

        public int TargetId;
        #endregion

        #region Methods

        internal bool MatchesTerritoryCampaignId(TerritoryCampaign a)
                    => a.ID == TargetId;
        #endregion
    }
    /// <summary>
    /// Holds an email template ID for match predicates.
    /// </summary>
    private sealed class EmailTemplateIdMatcher
    {
        #region Fields

        public int TargetId;
        #endregion

        #region Methods

        internal bool MatchesEmailTemplateId(EmailTemplate a)
                    => a.ID == TargetId;
        #endregion
    }
    /// <summary>
    /// Exception holder with the same conversion to a FailureResult2 of JObject as the other
    /// failure capture types.
    /// </summary>
    private sealed class CongregationFailureCapture
    {
        #region Fields

        public Exception Failure;
        #endregion

        #region Methods

        internal object CreateFailureResult() => new FailureResult2<JObject>(
                DiagnosticLogHelper.CaptureFailure(Failure));
        #endregion
    }
    /// <summary>
    /// Holds a person used to find the head of that person's family.
    /// </summary>
    private sealed class PersonCoordinatesContext
    {
        #region Fields

        public Person Head;
        #endregion

        #region Methods

        /// <summary>
        /// Matches any person flagged as family head with the same FamilyID as Head, including Head
        /// itself when Head is the family head.
        /// </summary>
        internal bool MatchesSameFamilyHead(Person a)
                => a.FamilyID == Head.FamilyID
                    && a.FamilyHead;
        #endregion
    }
    /// <summary>
    /// Insert-or-replace helper for a congregation announcement, keyed on ID.
    /// </summary>
    private sealed class AnnouncementSaveState
    {
        #region Fields

        public bool IsCreated;
        public CongregationDataViewModel Owner;
        public CongregationAnnouncement Announcement;
        #endregion

        #region Methods

        internal object CreateFlagResult() => new SharedValue<bool>(
                IsCreated);
        /// <summary>
        /// The existing announcement, or null, is recorded before the collection is modified.
        /// </summary>
        internal void UpsertAnnouncement()
        {
            CongregationAnnouncement a = Owner.CongregationAnnouncements.FirstOrDefault(MatchesAnnouncementId);
            int c = a != null ? Owner.CongregationAnnouncements.IndexOf(a) : -1;

            DiagnosticLogHelper.RecordReplacement(a, Announcement);

            if (c != -1)
            {
                Owner.CongregationAnnouncements[c] = Announcement;
                return;
            }
            Owner.CongregationAnnouncements.Add(Announcement);
        }
        internal bool MatchesAnnouncementId(CongregationAnnouncement a)
                    => a.ID == Announcement.ID;
        #endregion
    }
    /// <summary>
    /// Insert-or-replace helper for a public speaker, stored as a Person and keyed on ID.
    /// </summary>
    private sealed class PublicSpeakerUpsert
    {
        #region Fields

        public bool IsCreated;
        public CongregationDataViewModel Owner;
        public Person Speaker;
        #endregion

        #region Methods

        internal object CreateFlagResult() => new SharedValue<bool>(
                IsCreated);
        /// <summary>
        /// Speakers are matched on ID only, so any other change to a speaker's fields still
        /// replaces the stored entry.
        /// </summary>
        internal void UpsertSpeaker()
        {
            Person a = Owner.PublicSpeakers.FirstOrDefault(p => p.ID == Speaker.ID);
            int c = a != null ? Owner.PublicSpeakers.IndexOf(a) : -1;

            DiagnosticLogHelper.RecordReplacement(a, Speaker);

            if (c != -1)
            {
                Owner.PublicSpeakers[c] = Speaker;
                return;
            }
            Owner.PublicSpeakers.Add(Speaker);
        }
        internal bool MatchesSpeakerId(Person a)
                => a.ID == Speaker.ID;
        #endregion
    }
    /// <summary>
    /// Holds a literature request ID for delete lookups.
    /// </summary>
    private sealed class DeleteRequestScope
    {
        #region Fields

        public int TargetId;
        #endregion

        #region Methods

        internal bool MatchesLiteratureRequestId(LiteratureRequest a)
                    => a.ID == TargetId;
        #endregion
    }
    /// <summary>
    /// Replaces a territory address by ID with a loop, and keeps the entry it displaced.
    /// </summary>
    private sealed class TerritoryAddressReplacer
    {
        #region Fields

        public bool IsCreated;
        public bool IsReplaced;
        public CongregationDataViewModel Owner;
        public TerritoryAddress Address;
        public TerritoryAddress PreviousAddress;
        #endregion

        #region Methods

        /// <summary>
        /// Returns IsCreated and IsReplaced as a pair. Neither is set by ReplaceTerritoryAddress,
        /// so the caller must fill them in.
        /// </summary>
        internal object CreateFlagPairResult() => new SharingAppPair<bool, bool>(
                IsCreated,
                IsReplaced);
        /// <summary>
        /// Scans by index and stops at the first address whose ID matches.
        /// </summary>
        internal void ReplaceTerritoryAddress()
        {
            for (int a = 0; a < Owner.TerritoryAddresses.Count; a++)
            {
                if (Owner.TerritoryAddresses[a].ID == Address.ID)
                {
                    // The old entry is saved before being overwritten, so the caller can compare
                    // or undo.
                    PreviousAddress = Owner.TerritoryAddresses[a];
                    Owner.TerritoryAddresses[a] = Address;
                    return;
                }
            }
            // No match was found: the address is appended and PreviousAddress keeps its prior
            // value, null unless set earlier.
            Owner.TerritoryAddresses.Add(Address);
        }
        #endregion
    }
    /// <summary>
    /// Exception holder for failures while loading automatic tasks.
    /// </summary>
    private sealed class AutomaticTaskLoadFailureContext
    {
        #region Fields

        public Exception Failure;
        #endregion

        #region Methods

        internal object CreateFailureResult() => new FailureResult2<JObject>(
                DiagnosticLogHelper.CaptureFailure(Failure));
        #endregion
    }
    /// <summary>
    /// Carries a literature item and its owner so the add can run as a parameterless callback.
    /// </summary>
    private sealed class LiteratureItemAdder
    {
        #region Fields

        public LiteratureItem Item;
        public CongregationDataViewModel Owner;
        #endregion

        #region Methods

        internal void AddLiteratureItem() => Owner.LiteratureItems.Add(Item);
        #endregion
    }
    /// <summary>
    /// One ID used against both user tasks and automatic tasks.
    /// </summary>
    private sealed class AutomaticTaskIdMatcher
    {
        #region Fields

        public int TargetId;
        #endregion

        #region Methods

        internal bool MatchesUserTaskId(UserTask a) => a.ID == TargetId;
        internal bool MatchesAutomaticTaskId(TaskAutomatic a) => a.ID == TargetId;
        #endregion
    }
    /// <summary>
    /// Carries a territory and its owner so the add can run as a parameterless callback.
    /// </summary>
    private sealed class TerritoryAdder
    {
        #region Fields

        public Territory Territory;
        public CongregationDataViewModel Owner;
        #endregion

        #region Methods

        internal void AddTerritory() => Owner.Territories.Add(Territory);
        #endregion
    }
    /// <summary>
    /// Holds a visit activity ID for delete lookups.
    /// </summary>
    private sealed class VisitActivityDeleteContext
    {
        #region Fields

        public int TargetId;
        #endregion

        #region Methods

        internal bool MatchesVisitActivityId(COVisitActivity a) => a.ID == TargetId;
        #endregion
    }
    private sealed class RoleIdMatcher
    {
        #region Fields

        public int TargetId;
        #endregion

        #region Methods

        internal bool MatchesRoleId(Role a) => a.ID == TargetId;
        #endregion
    }
    /// <summary>
    /// Insert-or-replace helper for a role, keyed on ID.
    /// </summary>
    private sealed class RoleSaveContext
    {
        #region Fields

        public bool IsCreated;
        public CongregationDataViewModel Owner;
        public Role Role;
        #endregion

        #region Methods

        internal object CreateFlagResult() => new SharedValue<bool>(
                IsCreated);
        /// <summary>
        /// An existing role with the same ID is overwritten at its index. Otherwise the role is
        /// appended.
        /// </summary>
        internal void UpsertRole()
        {
            Role a = Owner.Roles.FirstOrDefault(r => r.ID == Role.ID);
            int c = a != null ? Owner.Roles.IndexOf(a) : -1;

            DiagnosticLogHelper.RecordReplacement(a, Role);

            if (c != -1)
            {
                Owner.Roles[c] = Role;
                return;
            }
            Owner.Roles.Add(Role);
        }
        internal bool MatchesRoleRecordId(Role a)
                => a.ID == Role.ID;
        #endregion
    }
    private sealed class AwayPeriodTargetMatcher
    {
        #region Fields

        public int TargetId;
        #endregion

        #region Methods

        internal bool MatchesAwayPeriodTarget(AwayPeriod a)
                    => a.ID == TargetId;
        #endregion
    }
    /// <summary>
    /// Holds the data needed to find a person's publisher reports for one date and build a key for
    /// them.
    /// </summary>
    private sealed class PublisherReportLookup
    {
        #region Fields

        public DateTime ReportDate;
        public long ReportId;
        public List<PublisherReport> ReportsForDate;
        public CongregationDataViewModel.PublisherContext PublisherContext;
        #endregion

        #region Methods

        /// <summary>
        /// The person must match the report's PersonID, and the key is computed from the report's
        /// date and the context person's ID. A report stored under an alternate person ID can
        /// therefore still produce the same key.
        /// </summary>
        internal bool MatchesPersonReport(PublisherReport a)
                => PublisherContext.Person.MatchesPersonIDOrID(a.PersonID)
                    && PublisherReport.GetPublisherReportID(a.Date, PublisherContext.Person.ID) == ReportId;
        /// <summary>
        /// Same test as MatchesPersonReport, but only accepts reports flagged Deleted.
        /// </summary>
        internal bool MatchesDeletedPersonReport(PublisherReport a)
                => a.Deleted
                    && PublisherContext.Person.MatchesPersonIDOrID(a.PersonID)
                    && PublisherReport.GetPublisherReportID(a.Date, PublisherContext.Person.ID) == ReportId;
        /// <summary>
        /// Concatenates resolved text fragments, ReportDate formatted under the invariant culture,
        /// and the number of reports for that date, then pairs the result with the person's ID.
        /// ReportsForDate must be set, because its Count is read.
        /// </summary>
        internal object CreateReportKeyResult() => new PersonDecision<string, int>(
                StringResolver.GetString(-280833591) + ReportDate.ToString(StringResolver.GetString(-280911684), CultureInfo.InvariantCulture) + StringResolver.GetString(-280833747) + ReportsForDate.Count.ToString(),
                PublisherContext.Person.ID);
        #endregion
    }
    private sealed class AssignmentIdMatcher
    {
        #region Fields

        public int TargetId;
        #endregion

        #region Methods

        internal bool MatchesAssignmentId(Assignment a)
                => a.ID == TargetId;
        #endregion
    }
    /// <summary>
    /// Exception holder for assignment-related failures.
    /// </summary>
    private sealed class AssignmentFailureCapture
    {
        #region Fields

        public Exception Failure;
        #endregion

        #region Methods

        internal object CreateFailureResult() => new FailureResult2<JObject>(
                DiagnosticLogHelper.CaptureFailure(Failure));
        #endregion
    }
    /// <summary>
    /// Holds a field service group ID, used both to find the group and to find its members.
    /// </summary>
    private sealed class FieldServiceGroupMatcher
    {
        #region Fields

        public int TargetId;
        public Func<Person, bool> PersonFilter;
        #endregion

        #region Methods

        internal bool MatchesFieldServiceGroupId(FieldServiceGroup a)
                => a.ID == TargetId;
        /// <summary>
        /// Members are found by the person's FieldServiceGroupID, not by any list stored on the
        /// group.
        /// </summary>
        internal bool MatchesFieldServiceGroupMember(Person a)
                => a.FieldServiceGroupID == TargetId;
        #endregion
    }
    /// <summary>
    /// Matches queued app data entries by their DataTypes value.
    /// </summary>
    private sealed class AppDataTypeMatcher
    {
        #region Fields

        public DataTypes DataType;
        #endregion

        #region Methods

        internal bool MatchesDataType(AppDataToSend a)
                => a.Type == DataType;
        #endregion
    }
    private sealed class UniqueVisitIdContext
    {
        #region Fields

        public int TargetId;
        #endregion

        #region Methods

        internal bool MatchesVisitActivityKey(COVisitActivity a)
                    => a.ID == TargetId;
        #endregion
    }
    /// <summary>
    /// Insert-or-replace helper for a maintenance task, keyed on ID.
    /// </summary>
    private sealed class MaintenanceTaskUpsert
    {
        #region Fields

        public bool IsCreated;
        public CongregationDataViewModel Owner;
        public MaintenanceTask MaintenanceTask;
        #endregion

        #region Methods

        internal object CreateFlagResult() => new SharedValue<bool>(
                IsCreated);
        internal void UpsertMaintenanceTask()
        {
            MaintenanceTask a = Owner.MaintenanceTasks.FirstOrDefault(MatchesMaintenanceTaskId);
            int c = a != null ? Owner.MaintenanceTasks.IndexOf(a) : -1;

            DiagnosticLogHelper.RecordReplacement(a, MaintenanceTask);

            if (c != -1)
            {
                Owner.MaintenanceTasks[c] = MaintenanceTask;
                return;
            }
            Owner.MaintenanceTasks.Add(MaintenanceTask);
        }
        internal bool MatchesMaintenanceTaskId(MaintenanceTask a)
                => a.ID == MaintenanceTask.ID;
        #endregion
    }
    /// <summary>
    /// Holds a territory assignment ID and the assignment itself, used to find the assignment and
    /// its territory.
    /// </summary>
    private sealed class AssignmentDeleteContext
    {
        #region Fields

        public int TargetId;
        public TerritoryAssignment Assignment;
        #endregion

        #region Methods

        internal bool MatchesTerritoryAssignmentId(TerritoryAssignment a)
                => a.ID == TargetId;
        /// <summary>
        /// Reads Assignment.TerritoryID, so Assignment must be set before this predicate runs.
        /// </summary>
        internal bool MatchesAssignedTerritory(Territory a)
                => a.ID == Assignment.TerritoryID;
        #endregion
    }
    private sealed class OtherGroupDeleteContext
    {
        #region Fields

        public int TargetId;
        #endregion

        #region Methods

        internal bool MatchesOtherGroupId(OtherGroup a)
                    => a.ID == TargetId;
        #endregion
    }
    /// <summary>
    /// Matches the person an emergency contact belongs to.
    /// </summary>
    private sealed class EmergencyContactChangeContext
    {
        #region Fields

        public EmergencyContact EmergencyContact;
        #endregion

        #region Methods

        internal bool MatchesEmergencyContactPerson(Person a)
                => a.MatchesPersonIDOrID(EmergencyContact.PersonID);
        #endregion
    }
    /// <summary>
    /// Insert-or-replace helper for a public speaker request, keyed on ID.
    /// </summary>
    private sealed class PublicSpeakerRequestUpsert
    {
        #region Fields

        public bool IsCreated;
        public CongregationDataViewModel Owner;
        public PublicSpeakerRequest SpeakerRequest;
        #endregion

        #region Methods

        internal object CreateFlagResult() => new SharedValue<bool>(
                IsCreated);
        internal void UpsertSpeakerRequest()
        {
            PublicSpeakerRequest a = Owner.PublicSpeakerRequests.FirstOrDefault(r => r.ID == SpeakerRequest.ID);
            int c = a != null ? Owner.PublicSpeakerRequests.IndexOf(a) : -1;

            DiagnosticLogHelper.RecordReplacement(a, SpeakerRequest);

            if (c != -1)
            {
                Owner.PublicSpeakerRequests[c] = SpeakerRequest;
                return;
            }
            Owner.PublicSpeakerRequests.Add(SpeakerRequest);
        }
        internal bool MatchesSpeakerRequestId(PublicSpeakerRequest a)
                    => a.ID == SpeakerRequest.ID;
        #endregion
    }
    /// <summary>
    /// Holds a meeting and its ID to find that meeting and its field service assignments.
    /// </summary>
    private sealed class FieldServiceMeetingAssignmentMatcher
    {
        #region Fields

        public int TargetId;
        public FieldServiceMeeting Meeting;
        public Func<Assignment, bool> AssignmentFilter;
        #endregion

        #region Methods

        internal bool MatchesMeetingId(FieldServiceMeeting a) => a.ID == TargetId;
        /// <summary>
        /// Requires a field service assignment type, the same calendar day, and the same meeting
        /// ID. Times of day are ignored, so an evening assignment on the meeting's day with that
        /// meeting ID matches, while one on the previous day does not.
        /// </summary>
        internal bool MatchesMeetingAssignment(Assignment a) => HelperMethods.IsFieldServiceAssignment(a.Type) ? (a.Date.Date == Meeting.DateAndTime.Date ? a.FieldServiceMeetingID == Meeting.ID : false) : false;
        #endregion
    }
    /// <summary>
    /// Reads one Assignment.UserID as a person, a field service group, or another group, depending
    /// on the predicate used.
    /// </summary>
    private sealed class AssignedPersonsContext
    {
        #region Fields

        public Assignment Assignment;
        #endregion

        #region Methods

        internal bool MatchesAssignmentUser(Person a)
                => a.MatchesPersonIDOrID(Assignment.UserID);
        /// <summary>
        /// Here UserID is compared with a group ID, so all members of that group match.
        /// </summary>
        internal bool MatchesAssignmentGroupMember(Person a)
                    => a.FieldServiceGroupID == Assignment.UserID;
        internal bool MatchesAssignmentOtherGroup(OtherGroup a) => a.ID == Assignment.UserID;
        #endregion
    }
    private sealed partial class DataContextHolder
    {
        #region Fields

        /// <summary>
        /// The owning view model, paired with a sharing request item.
        /// </summary>
        public CongregationDataViewModel Owner;
        public PublicSpeakerSharing.PublicSpeakerRequestItem DataContext;
        #endregion
    }
    #endregion
}
