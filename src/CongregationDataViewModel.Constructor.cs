/*
 * Builds the view model's starting state and wires its change handling. Every data set starts as
 * an empty collection or a default object, so nothing is null before a load. The constructor then
 * assigns one PropertyChanged handler for each kind of data. Most of them point to named methods
 * and several are written inline. The inline handlers share one pattern: record the field change,
 * take a fresh UTC timestamp into DataTimestamps and copy it onto the changed item, schedule a
 * sync when congregation sharing is on, mark the item for the app when the app settings allow it,
 * set a dirty flag and schedule a log write. Last, it creates three one-second DispatcherTimers
 * and the file and diagnostic helpers, each given this instance.
 */
#nullable disable

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;

public sealed partial class CongregationDataViewModel : ObservableObject
{
    /// <summary>
    /// Records, for each data type, which change sources are still pending; the HashSet keeps a
    /// source only once per type, however often it is added.
    /// </summary>
    readonly Dictionary<DataTypes, HashSet<SharingDataChangeSource>> pendingSharingDataChangeSources = new();

    /// <summary>
    /// Keyed by change source and then by data type, giving a tick count for each pair; JsonIgnore
    /// makes Json.NET skip the field whenever the view model is serialized.
    /// </summary>
    [JsonIgnore]
    readonly Dictionary<SharingDataChangeSource, Dictionary<DataTypes, long>> lastChangeTicksBySource = new();

    /// <summary>
    /// A set, so a data type added more than once is held only once.
    /// </summary>
    readonly HashSet<DataTypes> appDataTypesWithNoItems = new();

    readonly HashSet<int> authoritativeTerritoryRefreshIds = new();

    /// <summary>
    /// These single objects are created at declaration, so their members can be read before any
    /// data has been loaded.
    /// </summary>
    Person currentPerson = new Person();

    AppConfigurationData config = new AppConfigurationData();

    Settings settings = new Settings();

    Congregation congregation = new Congregation();

    CongregationApp congregationApp = new CongregationApp();

    CongregationSchedule congregationSchedule = new CongregationSchedule();

    CongregationTerritory congregationTerritory = new CongregationTerritory();

    /// <summary>
    /// Each collection starts empty rather than null, so handlers and bindings can enumerate it
    /// safely before a load fills it.
    /// </summary>
    ObservableCollection<CongregationAnnouncement> announcements = new ObservableCollection<CongregationAnnouncement>();

    ObservableCollection<CongregationDocument> documentItems = new ObservableCollection<CongregationDocument>();

    ObservableCollection<CongregationEvent> congregationEvents = new ObservableCollection<CongregationEvent>();

    ObservableCollection<CongregationFieldServiceReport> fieldServiceReportItems = new ObservableCollection<CongregationFieldServiceReport>();

    ObservableCollection<FieldServiceGroup> fieldServiceGroups = new ObservableCollection<FieldServiceGroup>();

    ObservableCollection<OtherGroup> otherGroups = new ObservableCollection<OtherGroup>();

    ObservableCollection<Family> families = new ObservableCollection<Family>();

    ObservableCollection<Circuit> circuitItems = new ObservableCollection<Circuit>();

    ObservableCollection<PublicSpeakerCongregation> publicSpeakerCongregations = new ObservableCollection<PublicSpeakerCongregation>();

    string pendingTextA = string.Empty;

    ObservableCollection<Person> persons = new ObservableCollection<Person>();

    readonly ObservableCollection<PublicSpeakerRequestItem> publicSpeakerRequestFileStore = new ObservableCollection<PublicSpeakerRequestItem>();

    ObservableCollection<PublicSpeakerRequest> publicSpeakerRequestStore = new ObservableCollection<PublicSpeakerRequest>();

    ObservableCollection<MeetingAttendanceRecord> attendanceRecordStore = new ObservableCollection<MeetingAttendanceRecord>();

    ObservableCollection<LiteratureItem> literatureItemStore = new ObservableCollection<LiteratureItem>();

    ObservableCollection<LiteratureRequest> literatureRequests = new ObservableCollection<LiteratureRequest>();

    ObservableCollection<Person> candidatePersons = new ObservableCollection<Person>();

    /// <summary>
    /// Readonly and built once. ID and LegacyPersonID hold the same constant, so a lookup finds
    /// this entry whichever of the two it compares. The first name comes from the localized string
    /// resolver.
    /// </summary>
    readonly Person appCircuitOverseer = new Person
    {
        ID = ProgramConstants.PERSON_ID_CIRCUIT_OVERSEER,
        LegacyPersonID = ProgramConstants.PERSON_ID_CIRCUIT_OVERSEER,
        FirstName = StringResolver.GetString(-280833806),
    };

    string pendingTextB = string.Empty;

    ObservableCollection<AwayPeriod> awayPeriods = new ObservableCollection<AwayPeriod>();

    ObservableCollection<EmergencyContact> emergencyContacts = new ObservableCollection<EmergencyContact>();

    ObservableCollection<PublisherReport> publisherReports = new ObservableCollection<PublisherReport>();

    ObservableCollection<CLMSchedule> clmSchedules = new ObservableCollection<CLMSchedule>();

    ObservableCollection<CLMAssignment> clmAssignmentStore = new ObservableCollection<CLMAssignment>();

    ObservableCollection<LocalNeed> localNeeds = new ObservableCollection<LocalNeed>();

    ObservableCollection<WeekendMeetingSchedule> weekendMeetingSchedules = new ObservableCollection<WeekendMeetingSchedule>();

    ObservableCollection<Assignment> assignmentItems = new ObservableCollection<Assignment>();

    ObservableCollection<Duty> duties = new ObservableCollection<Duty>();

    ObservableCollection<FieldServiceLocation> fieldServiceLocations = new ObservableCollection<FieldServiceLocation>();

    ObservableCollection<FieldServiceMeeting> fieldServiceMeetings = new ObservableCollection<FieldServiceMeeting>();

    ObservableCollection<FieldServiceTemplate> fieldServiceTemplates = new ObservableCollection<FieldServiceTemplate>();

    ObservableCollection<PublicWitnessingLocation> publicWitnessingLocations = new ObservableCollection<PublicWitnessingLocation>();

    ObservableCollection<PublicWitnessingReservation> publicWitnessingReservations = new ObservableCollection<PublicWitnessingReservation>();

    ObservableCollection<PublicWitnessingTemplate> publicWitnessingTemplates = new ObservableCollection<PublicWitnessingTemplate>();

    ObservableCollection<MaintenanceTaskCategory> maintenanceTaskCategories = new ObservableCollection<MaintenanceTaskCategory>();

    ObservableCollection<MaintenanceTask> maintenanceTasks = new ObservableCollection<MaintenanceTask>();

    ObservableCollection<COVisitActivity> coVisitActivities = new ObservableCollection<COVisitActivity>();

    ObservableCollection<Schedule> schedules = new ObservableCollection<Schedule>();

    ObservableCollection<Role> roles = new ObservableCollection<Role>();

    ObservableCollection<Territory> territories = new ObservableCollection<Territory>();

    ObservableCollection<TerritoryAddress> territoryAddresses = new ObservableCollection<TerritoryAddress>();

    ObservableCollection<TerritoryAddressApartment> apartmentItems = new ObservableCollection<TerritoryAddressApartment>();

    ObservableCollection<TerritoryAssignment> assignmentItems2 = new ObservableCollection<TerritoryAssignment>();

    ObservableCollection<TerritoryCampaign> campaignItems = new ObservableCollection<TerritoryCampaign>();

    ObservableCollection<TerritoryCategory> categoryItems = new ObservableCollection<TerritoryCategory>();

    ObservableCollection<TerritoryArea> areaItems = new ObservableCollection<TerritoryArea>();

    ObservableCollection<TerritoryLabel> territoryLabels = new ObservableCollection<TerritoryLabel>();

    ObservableCollection<UserTask> userTasks = new ObservableCollection<UserTask>();

    ObservableCollection<TaskAutomatic> taskAutomatic = new ObservableCollection<TaskAutomatic>();

    ObservableCollection<EmailTemplate> emailTemplates = new ObservableCollection<EmailTemplate>();

    ObservableCollection<Device> devices = new ObservableCollection<Device>();

    LookupViewModel progressTracker = new LookupViewModel();

    List<LanguageInfo> changeTrackers = new List<LanguageInfo>();

    List<TemplateFile> requestItems = new List<TemplateFile>();

    ProgramUI primaryUi = new ProgramUI();

    ProgramUI congregationLanguageUi = new ProgramUI();

    LanguageInfo primaryChangeTracker = new LanguageInfo();

    /// <summary>
    /// Both cultures start as the invariant culture, so any formatting done before these fields are
    /// reassigned is culture-neutral.
    /// </summary>
    CultureInfo primaryCulture = CultureInfo.InvariantCulture;

    LanguageInfo congregationLanguage = new LanguageInfo();

    CultureInfo congregationLanguageCultureInfo = CultureInfo.InvariantCulture;

    List<Outline> outlines = new List<Outline>();

    List<Outline> alternateOutlines = new List<Outline>();

    List<Song> congregationLanguageSongs = new List<Song>();

    List<Tip> songItems = new List<Tip>();

    /// <summary>
    /// The version overview and release-note texts all start empty, so an empty string is what code
    /// sees when no text has been set.
    /// </summary>
    string existingVersionOverviewEnglish = string.Empty;

    string onlineNewVersionOverviewEnglish = string.Empty;

    string existingVersionOverviewLanguage = string.Empty;

    string onlineNewVersionOverviewLanguage = string.Empty;

    string existingVersionReleaseNotesEnglish = string.Empty;

    string onlineNewVersionReleaseNotesEnglish = string.Empty;

    string existingVersionReleaseNotesLanguage = string.Empty;

    string onlineNewVersionReleaseNotesLanguage = string.Empty;

    string pendingTextK = string.Empty;

    string pendingTextL = string.Empty;

    string pendingTextM = string.Empty;

    string pendingTextN = string.Empty;

    UserAccess userAccess = new UserAccess();

    DataTimestamps dataTimestamps = new DataTimestamps();

    List<ServerEndpoint> syncBatches = new List<ServerEndpoint>();

    ObservableCollection<SharedPerson> sharedPersons = new ObservableCollection<SharedPerson>();

    List<SharedPerson> sharedPersonsList = new List<SharedPerson>();

    List<ServerEnvironment> syncQueue = new List<ServerEnvironment>();

    ObservableCollection<AppDataToSend> appDataQueue = new ObservableCollection<AppDataToSend>();

    List<MeetingAttendanceRecord> attendanceRecordsToSync = new List<MeetingAttendanceRecord>();

    List<MeetingAttendanceRecord> attendanceBuffer = new List<MeetingAttendanceRecord>();

    List<PublisherReport> publisherReportsToSync = new List<PublisherReport>();

    List<Person> personsToSync = new List<Person>();

    List<EmergencyContact> emergencyContactsToSync = new List<EmergencyContact>();

    List<AwayPeriod> awayPeriodsToSync = new List<AwayPeriod>();

    List<TerritoryRequest> territoryRequests = new List<TerritoryRequest>();

    List<LiteratureRequest> literatureRequestsToSync = new List<LiteratureRequest>();

    List<AuxiliaryPioneerRequest> auxiliaryPioneerRequests = new List<AuxiliaryPioneerRequest>();

    List<HospitalityRequest> hospitalityRequests = new List<HospitalityRequest>();

    List<TerritoryAddress> territoryAddressesToSync = new List<TerritoryAddress>();

    string pendingTextO = string.Empty;

    ProgramRegistration syncState = new ProgramRegistration();

    string pendingTextP = string.Empty;

    string pendingTextQ = string.Empty;

    /// <summary>
    /// Starts true, so the ready state holds from construction onward.
    /// </summary>
    bool isSyncReady = true;

    string pendingTextR = string.Empty;

    /// <summary>
    /// Initial and maximum count are both 1, so only one caller holds the lock at a time and the
    /// first wait succeeds at once.
    /// </summary>
    readonly SemaphoreSlim syncLock = new SemaphoreSlim(1, 1);

    /// <summary>
    /// Public mutable lists; both start empty.
    /// </summary>
    public List<int> pendingIds = new List<int>();
    public List<string> pendingNames = new List<string>();

    public CongregationDataViewModel()
    {
        // The handlers are assigned before the timers and file helpers exist, so every handler
        // field is set by the time those helpers receive this instance.
        PropertyChangeHandler52 = OnSettingsChanged;
        PropertyChangeHandler01 = OnCongregationChanged;
        PropertyChangeHandler02 = (sender, e) =>
        {
            DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);
            // The timestamp is read once and the stored value is copied onto CongregationApp, so
            // the item and the global stamp are always equal. Two separate reads could differ.
            DataTimestamps.CongregationAppTimestamp = HelperMethods.GetTimestampUtcNow;
            CongregationApp.Timestamp = DataTimestamps.CongregationAppTimestamp;
            // For every property except the two excluded names, DeleteLog is overwritten with the
            // name of the property that changed.
            if (e.PropertyName != StringResolver.GetString(-280920001) && e.PropertyName != StringResolver.GetString(-280834907))
                CongregationApp.DeleteLog = e.PropertyName;
            if (Congregation.CongregationSharingEnabled)
                ScheduleSync();
            // The app flag is set only for properties listed in AssignmentFieldNames. A change to
            // a property outside that list is still timestamped and synced, but SendToApp is left
            // as it was.
            if (CongregationApp.AppEnabled && DataExportHelper.AssignmentFieldNames.Contains(e.PropertyName))
                CongregationApp.SendToApp = true;
            // Any change to CongregationApp makes the search visible, whichever property changed.
            IsSearchVisible = true;
            ScheduleLogWrite();
        };
        PropertyChangeHandler03 = OnCongregationScheduleChanged;
        PropertyChangeHandler04 = OnCongregationTerritoryChanged;
        PropertyChangeHandler05 = OnEventPropertyChanged;
        announcementChangedHandler = (sender, e) =>
        {
            DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);
            // The cast assumes every sender is a CongregationAnnouncement; any other sender type
            // throws InvalidCastException here.
            var announcement = (CongregationAnnouncement)sender;
            DataTimestamps.CongregationAnnouncementsTimestamp = HelperMethods.GetTimestampUtcNow;
            announcement.Timestamp = DataTimestamps.CongregationAnnouncementsTimestamp;
            if (Congregation.CongregationSharingEnabled)
                ScheduleSync();
            // Sending to the app needs a non-blank title and an expiry date not yet passed. An
            // announcement that expired yesterday is still timestamped and synced, but it is not
            // flagged for the app.
            if (CongregationApp.AppEnabled && !string.IsNullOrWhiteSpace(announcement.Title) && announcement.ExpiryDate >= DateTime.Now)
            {
                announcement.SendToApp = true;
                // For the three excluded property names the item is still sent to the app, but no
                // notification is raised; any other changed property triggers a notification as
                // well.
                if (e.PropertyName != StringResolver.GetString(-280934592)
                    && e.PropertyName != StringResolver.GetString(-280834059)
                    && e.PropertyName != StringResolver.GetString(-280920001))
                    announcement.SendNotification = true;
            }
            FlagState04 = true;
            ScheduleLogWrite();
            // Notifies two dependent properties after the flags and timestamp are set, so bindings
            // read the updated state.
            RaisePropertyChanged(StringResolver.GetString(-280835043));
            RaisePropertyChanged(StringResolver.GetString(-280834947));
            DiagnosticsReport.CongregationAnnouncements = true;
        };
        PropertyChangeHandler07 = OnDocumentPropertyChanged;
        PropertyChangeHandler08 = OnFieldServiceGroupPropertyChanged;
        PropertyChangeHandler09 = OnOtherGroupPropertyChanged;
        PropertyChangeHandler10 = OnFamilyPropertyChanged;
        PropertyChangeHandler11 = OnCircuitPropertyChanged;
        PropertyChangeHandler12 = OnCongregationPropertyChanged;
        PropertyChangeHandler13 = OnSpeakerChanged;
        // Same pattern for speaker requests, with no app flag. The warning is refreshed last,
        // after the new timestamp and flag are in place.
        PropertyChangeHandler14 = (sender, e) =>
        {
            DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);
            var request = (PublicSpeakerRequest)sender;
            DataTimestamps.PublicSpeakerRequestsTimestamp = HelperMethods.GetTimestampUtcNow;
            request.Timestamp = DataTimestamps.PublicSpeakerRequestsTimestamp;
            if (Congregation.CongregationSharingEnabled)
                ScheduleSync();
            FlagState16 = true;
            ScheduleLogWrite();
            RaisePropertyChanged(StringResolver.GetString(-280825817));
            UpdatePublicSpeakerRequestWarning();
        };
        PropertyChangeHandler15 = OnFieldServiceReportPropertyChanged;
        PropertyChangeHandler16 = OnAttendanceRecordChanged;
        PropertyChangeHandler40 = OnTerritoryChanged;
        PropertyChangeHandler41 = OnAddressPropertyChanged;
        PropertyChangeHandler42 = OnApartmentPropertyChanged;
        // Labels go to the app only when territories are shown in the app and the label text is
        // non-blank.
        PropertyChangeHandler45 = (sender, e) =>
        {
            DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);
            var label = (TerritoryLabel)sender;
            DataTimestamps.TerritoryLabelsTimestamp = HelperMethods.GetTimestampUtcNow;
            label.Timestamp = DataTimestamps.TerritoryLabelsTimestamp;
            if (Congregation.CongregationSharingEnabled)
                ScheduleSync();
            if (CongregationApp.AppEnabled && CongregationApp.AppShowTerritories && !string.IsNullOrWhiteSpace(label.Text))
                label.SendToApp = true;
            FlagState40 = true;
            ScheduleLogWrite();
        };
        PropertyChangeHandler43 = OnAssignmentPropertyChanged3;
        PropertyChangeHandler47 = OnCategoryPropertyChanged2;
        PropertyChangeHandler44 = OnCampaignPropertyChanged;
        PropertyChangeHandler46 = OnAreaPropertyChanged;
        // Literature requests and the literature items below are timestamped, synced and flagged
        // dirty, but never marked for the app.
        PropertyChangeHandler17 = (sender, e) =>
        {
            DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);
            var request = (LiteratureRequest)sender;
            DataTimestamps.LiteratureRequestsTimestamp = HelperMethods.GetTimestampUtcNow;
            request.Timestamp = DataTimestamps.LiteratureRequestsTimestamp;
            if (Congregation.CongregationSharingEnabled)
                ScheduleSync();
            FlagState11 = true;
            ScheduleLogWrite();
        };
        PropertyChangeHandler18 = (sender, e) =>
        {
            DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);
            var item = (LiteratureItem)sender;
            DataTimestamps.LiteratureItemsTimestamp = HelperMethods.GetTimestampUtcNow;
            item.Timestamp = DataTimestamps.LiteratureItemsTimestamp;
            if (Congregation.CongregationSharingEnabled)
                ScheduleSync();
            FlagState12 = true;
            ScheduleLogWrite();
        };
        PropertyChangeHandler19 = OnPersonPropertyChanged;
        PropertyChangeHandler20 = OnAwayPeriodPropertyChanged;
        PropertyChangeHandler21 = OnEmergencyContactPropertyChanged;
        PropertyChangeHandler22 = (sender, e) =>
        {
            DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);
            // This one property name returns before any timestamp, sync, flag or log write. Only
            // the RecordFieldChange call above it has run for that change.
            if (e.PropertyName == StringResolver.GetString(-280759511))
                return;

            var report = (PublisherReport)sender;
            DataTimestamps.PublisherReportsTimestamp = HelperMethods.GetTimestampUtcNow;
            report.Timestamp = DataTimestamps.PublisherReportsTimestamp;
            // Syncing needs three things: sharing on, AccessRules allowing this report, and
            // publisher-report sharing not disabled. If any of them fails, no sync is scheduled,
            // though the timestamp has already been updated.
            if (Congregation.CongregationSharingEnabled && AccessRules.CanAccessPublisherReport(this, report) && !Congregation.DisablePublisherReportsSharing)
                ScheduleSync();
            // The app send needs the app to be enabled, at least one of the four report features,
            // and either an administrator or access to this report.
            if (CongregationApp.AppEnabled
                && (CongregationApp.AppAllowSubmitReport
                    || CongregationApp.AppShowMyFieldServiceHistory
                    || CongregationApp.AppShowPublisherInformationSubmitReports
                    || CongregationApp.AppShowPublisherInformationViewReports)
                && (UserAccess.IsCongregationAdministrator || AccessRules.CanAccessPublisherReport(this, report)))
            {
                // FirstOrDefault takes the first person whose ID matches. When nobody matches it
                // returns null, and the report is not sent.
                Person person = PersonsList.FirstOrDefault(x => x.MatchesPersonIDOrID(report.PersonID));
                // A person who asked for personal information to be removed from the app blocks
                // the send, even when every setting above allows it.
                if (person is not null && !person.RemovePersonalInformationFromApp)
                    report.SendToApp = true;
            }
            FlagState20 = true;
            ScheduleLogWrite();
            DiagnosticsReport.PublisherReports = true;
        };
        PropertyChangeHandler23 = OnSchedulePropertyChanged;
        PropertyChangeHandler24 = OnAssignmentPropertyChanged;
        PropertyChangeHandler25 = OnLocalNeedPropertyChanged;
        PropertyChangeHandler26 = OnWeekendSchedulePropertyChanged;
        assignmentChangedHandler = OnAssignmentPropertyChanged2;
        PropertyChangeHandler28 = OnDutyPropertyChanged;
        PropertyChangeHandler29 = (sender, e) =>
        {
            DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);
            var location = (FieldServiceLocation)sender;
            DataTimestamps.FieldServiceLocationsTimestamp = HelperMethods.GetTimestampUtcNow;
            location.Timestamp = DataTimestamps.FieldServiceLocationsTimestamp;
            if (Congregation.CongregationSharingEnabled)
                ScheduleSync();
            if (CongregationApp.AppEnabled)
                location.SendToApp = true;
            FlagState27 = true;
            ScheduleLogWrite();
        };
        PropertyChangeHandler30 = (sender, e) =>
        {
            // The whole handler runs inside a diagnostic operation. The using block disposes it
            // when the block ends, even if an exception is thrown. Here the timestamp is set
            // before the field change is recorded.
            using (DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280776902), null, null, false, false))
            {
                var meeting = (FieldServiceMeeting)sender;
                DataTimestamps.FieldServiceMeetingsTimestamp = HelperMethods.GetTimestampUtcNow;
                meeting.Timestamp = DataTimestamps.FieldServiceMeetingsTimestamp;
                DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);
                if (Congregation.CongregationSharingEnabled)
                    ScheduleSync();
                // The window runs from six days ago to a set number of months ahead. For example,
                // a meeting seven days ago is timestamped and synced but not sent; one three days
                // ago is sent.
                if (CongregationApp.AppEnabled && CongregationApp.AppShowFieldServiceSchedule
                    && meeting.DateAndTime >= DateTime.Now.AddDays(-6)
                    && meeting.DateAndTime <= DateTime.Now.AddMonths(ProgramConstants.MONTHS_TO_SEND_FIELD_SERVICE_SCHEDULE))
                    meeting.SendToApp = true;

                // Every field-service assignment that belongs to this meeting, whatever its date,
                // is removed, then rebuilt below from the meeting's current fields. Any edit,
                // a move to another day included, therefore replaces the old conductor and custom
                // assignments. ToList takes a snapshot first, so deleting does not change the
                // sequence being enumerated.
                foreach (Assignment assignment in AssignmentsList
                    .Where(y => HelperMethods.IsFieldServiceAssignment(y.Type)
                        && y.FieldServiceMeetingID == meeting.ID)
                    .ToList())
                    DeleteAssignmentById(assignment.ID);

                // A person ID of 0 means no conductor, so no assignment is created. Each new
                // assignment gets its own generated ID.
                if (meeting.ConductorPersonID != 0)
                    SaveAssignment(new Assignment
                    {
                        ID = GenerateUniqueAssignmentId(),
                        Date = meeting.DateAndTime,
                        UserID = meeting.ConductorPersonID,
                        Type = AssignmentTypes.FieldServiceConductor,
                        FieldServiceMeetingID = meeting.ID,
                    }, false);

                // Same rule for the custom assignment: 0 skips it. A meeting can therefore end up
                // with none, one or two field-service assignments.
                if (meeting.CustomAssignmentPersonID != 0)
                    SaveAssignment(new Assignment
                    {
                        ID = GenerateUniqueAssignmentId(),
                        Date = meeting.DateAndTime,
                        UserID = meeting.CustomAssignmentPersonID,
                        Type = AssignmentTypes.CustomFieldService,
                        FieldServiceMeetingID = meeting.ID,
                    }, false);

                // This handler sets meetingsDirty instead of a numbered flag, and it never marks
                // the diagnostics report before the log write is scheduled.
                meetingsDirty = true;
                ScheduleLogWrite();
                DiagnosticsReport.FieldServiceMeeting = true;
            }
        };
        PropertyChangeHandler31 = OnFieldServiceTemplateChanged;
        PropertyChangeHandler32 = OnPublicWitnessingLocationChanged;
        PropertyChangeHandler33 = OnPublicWitnessingReservationChanged;
        PropertyChangeHandler34 = OnTemplatePropertyChanged;
        // Maintenance tasks are always sent to the app when it is enabled, with no further
        // condition, and two dependent properties are notified afterwards.
        PropertyChangeHandler35 = (sender, e) =>
        {
            DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);
            var task = (MaintenanceTask)sender;
            DataTimestamps.MaintenanceTasksTimestamp = HelperMethods.GetTimestampUtcNow;
            task.Timestamp = DataTimestamps.MaintenanceTasksTimestamp;
            if (Congregation.CongregationSharingEnabled)
                ScheduleSync();
            if (CongregationApp.AppEnabled)
                task.SendToApp = true;
            FlagState33 = true;
            ScheduleLogWrite();
            RaisePropertyChanged(StringResolver.GetString(-280829156));
            RaisePropertyChanged(StringResolver.GetString(-280829067));
        };
        PropertyChangeHandler36 = OnCategoryPropertyChanged;
        PropertyChangeHandler37 = OnVisitActivityChanged;
        // Schedules follow the same pattern, notifying three dependent properties once the
        // timestamp and flags are set.
        PropertyChangeHandler38 = (sender, e) =>
        {
            DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);
            var schedule = (Schedule)sender;
            DataTimestamps.SchedulesTimestamp = HelperMethods.GetTimestampUtcNow;
            schedule.Timestamp = DataTimestamps.SchedulesTimestamp;
            if (Congregation.CongregationSharingEnabled)
                ScheduleSync();
            if (CongregationApp.AppEnabled)
                schedule.SendToApp = true;
            FlagState36 = true;
            ScheduleLogWrite();
            RaisePropertyChanged(StringResolver.GetString(-280989864));
            RaisePropertyChanged(StringResolver.GetString(-280826480));
            RaisePropertyChanged(StringResolver.GetString(-280826408));
        };
        PropertyChangeHandler39 = OnRoleChanged;
        PropertyChangeHandler48 = OnEmailTemplatePropertyChanged;
        PropertyChangeHandler49 = OnUserTaskPropertyChanged;
        // The two handlers below only record the change, set their flag and schedule a log write.
        // They set no timestamp and schedule no sync.
        PropertyChangeHandler50 = (sender, e) =>
        {
            DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);
            FlagState49 = true;
            ScheduleLogWrite();
            RaisePropertyChanged(StringResolver.GetString(-280848938));
        };
        PropertyChangeHandler51 = (sender, e) =>
        {
            DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);
            FlagState50 = true;
            ScheduleLogWrite();
        };
        PropertyChangeHandler53 = HandleUserAccessChanged;

        // All three timers tick once a second on the dispatcher thread. ConnectionTimer drives
        // AutoSaveTimerTick and RefreshTimer drives the sync tick. DispatcherTimer does not run
        // until it is started, and nothing starts them here.
        ConnectionTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        ConnectionTimer.Tick += AutoSaveTimerTick;
        RefreshTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        RefreshTimer.Tick += OnSyncTimerTickAsync;
        StatusTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        // The lambda drops the event arguments and passes only the sender to the sharing tick.
        StatusTimer.Tick += (sender, e) => OnSharingTimerTick(sender);

        // These helpers are created last and each receives this instance, so they see a view model
        // whose fields and handlers are already set. Diagnostic logging is initialized after them.
        FileWriter = new FileWriter(this);
        DataService = new DataFileLoader(this);
        FileReader = new FileReader(this);
        DiagnosticLogHelper.Initialize(this);
    }
}
