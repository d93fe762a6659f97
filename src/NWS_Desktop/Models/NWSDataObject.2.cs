using GongSolutions.Wpf.DragDrop.Utilities;
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.DataConnection;
using NWS_Desktop.UI_Objects;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows.Threading;
using static NWS_Desktop.DataConnection.EmailServer;
using static NWS_Desktop.MainWindow;

namespace NWS_Desktop.Models
{
    public partial class NWSDataObject : ObservableObject
    {

        #region NWS Data
        /// <summary>
        /// Each entry pairs a date with an int. The same pair shape is used by all four schedule
        /// lists below.
        /// </summary>
        public List<(DateTime, int)> MidweekMeetingScheduleAssignmentsSendToAppDates { get; set; } = new();
        public List<(DateTime, int)> MidweekMeetingScheduleDutiesSendToAppDates { get; set; } = new();
        public List<(DateTime, int)> WeekendMeetingScheduleAssignmentsSendToAppDates { get; set; } = new();
        public List<(DateTime, int)> WeekendMeetingScheduleDutiesSendToAppDates { get; set; } = new();
        /// <summary>
        /// These two lists hold person IDs only. Nothing here stops an ID from appearing twice or
        /// in both lists.
        /// </summary>
        public List<int> PersonAuthenticationUpdatePersonIDs { get; set; } = new();
        public List<int> PersonAuthenticationDeletePersonIDs { get; set; } = new();
        #endregion

        #region Config
        /// <summary>
        /// The type is fully qualified to point to the DataConnection Config type.
        /// </summary>
        private NWS_Desktop.DataConnection.Config _config = new();
        #endregion

        private Settings _settings = new();
        private Congregation _congregation = new();
        private CongregationApp _congregationApp = new();
        private CongregationSchedule _congregationSchedule = new();
        private CongregationTerritory _congregationTerritory = new();
        private ObservableCollection<CongregationAnnouncement> _congregationAnnouncements = new();
        private ObservableCollection<CongregationDocument> _congregationDocuments = new();
        private ObservableCollection<CongregationEvent> _congregationEvents = new();
        private ObservableCollection<CongregationFieldServiceReport> _congregationFieldServiceReports = new();
        private ObservableCollection<FieldServiceGroup> _fieldServiceGroups = new();
        private ObservableCollection<OtherGroup> _otherGroups = new();
        private ObservableCollection<Family> _families = new();
        private ObservableCollection<Circuit> _circuits = new();

        private ObservableCollection<PublicSpeakerCongregation> _publicSpeakerCongregations = new();
        private string _publicSpeakerSearchText = "";
        private ObservableCollection<Person> _publicSpeakers = new();
        private ObservableCollection<PublicSpeakerRequest> _publicSpeakerRequests = new();
        private ObservableCollection<MeetingAttendanceRecord> _meetingAttendanceRecords = new();
        private ObservableCollection<LiteratureItem> _literatureItems = new();
        private ObservableCollection<LiteratureRequest> _literatureRequests = new();

        private ObservableCollection<Person> _persons = new();
        private string _personSearchText = "";

        private ObservableCollection<AwayPeriod> _awayPeriods = new();
        private ObservableCollection<EmergencyContact> _emergencyContacts = new();
        /// <summary>
        /// Tips is a plain List, unlike most collections here, so adding or removing items raises
        /// no change notifications to bound views.
        /// </summary>
        public List<Tip> Tips { get; set; } = new();

        private ObservableCollection<PublisherReport> _publisherReports = new();

        private ObservableCollection<CLMSchedule> _cLMSchedules = new();
        private ObservableCollection<CLMAssignment> _cLMAssignments = new();
        private ObservableCollection<LocalNeed> _localNeeds = new();

        private ObservableCollection<WeekendMeetingSchedule> _weekendMeetingSchedules = new();
        private ObservableCollection<Assignment> _assignments = new();
        private ObservableCollection<Duty> _duties = new();

        /// <summary>
        /// This is a List rather than an ObservableCollection, so bound views are not told when
        /// items change.
        /// </summary>
        private List<FieldServiceSchedule> _fieldServiceSchedules = new();
        private ObservableCollection<FieldServiceLocation> _fieldServiceLocations = new();
        private ObservableCollection<FieldServiceMeeting> _fieldServiceMeetings = new();
        private ObservableCollection<FieldServiceTemplate> _fieldServiceTemplates = new();

        private ObservableCollection<PublicWitnessingLocation> _publicWitnessingLocations = new();
        private ObservableCollection<PublicWitnessingReservation> _publicWitnessingReservations = new();
        private ObservableCollection<PublicWitnessingTemplate> _publicWitnessingTemplates = new();

        private ObservableCollection<MaintenanceTaskCategory> _maintenanceTaskCategories = new();
        private ObservableCollection<MaintenanceTask> _maintenanceTasks = new();

        private ObservableCollection<COVisitActivity> _cOVisitActivities = new();

        private ObservableCollection<Schedule> _schedules = new();
        private ObservableCollection<Role> _roles = new();

        private ObservableCollection<Territory> _territories = new();
        private ObservableCollection<TerritoryAddress> _territoryAddresses = new();
        private ObservableCollection<TerritoryAddressApartment> _territoryAddressApartments = new();
        private ObservableCollection<TerritoryAssignment> _territoryAssignments = new();
        private ObservableCollection<TerritoryCampaign> _territoryCampaigns = new();
        private ObservableCollection<TerritoryCategory> _territoryCategories = new();
        private ObservableCollection<TerritoryArea> _territoryAreas = new();
        private ObservableCollection<TerritoryLabel> _territoryLabels = new();

        private ObservableCollection<UserTask> _tasksUser = new();
        private ObservableCollection<TaskAutomatic> _tasksAutomatic = new();

        private ObservableCollection<EmailTemplate> _emailTemplates = new();

        private ObservableCollection<Device> _devices = new();

        private UserInterface _ui = new();

        private List<Language> _languages = new();
        private List<Template> _templates = new();

        private ProgramUI _programUI = new();
        private ProgramUI _congregationLanguageUI = new();
        private Language _programLanguage = new();
        /// <summary>
        /// The culture stays en-US until a language is loaded, so dates and numbers formatted
        /// before that follow en-US rules.
        /// </summary>
        private CultureInfo _programLanguageCultureInfo = new("en-US");
        private Language _congregationLanguage = new();
        /// <summary>
        /// The congregation culture is kept apart from the program culture, so the two can differ.
        /// </summary>
        private CultureInfo _congregationLanguageCultureInfo = new("en-US");
        private List<Outline> _programLanguageOutlines = new();
        private List<Outline> _congregationLanguageOutlines = new();
        private List<Song> _congregationLanguageSongs = new();

        private string _existingVersionOverviewEnglish = "";
        private string _onlineNewVersionOverviewEnglish = "";
        private string _existingVersionOverviewLanguage = "";
        private string _onlineNewVersionOverviewLanguage = "";
        private string _existingVersionReleaseNotesEnglish = "";
        private string _onlineNewVersionReleaseNotesEnglish = "";
        private string _existingVersionReleaseNotesLanguage = "";
        private string _onlineNewVersionReleaseNotesLanguage = "";

        private string _onlineNWSDesktopMajorVersion = "";
        private string _onlineNWSDesktopMinorVersion = "";

        private UserAccess _userAccess = new();
        private DataTimestamps _dataTimestamps = new();

        /// <summary>
        /// SharingRegions, SharedPersonsWaitingToSend and AppServers are plain auto-properties.
        /// Replacing or changing them raises no change notification.
        /// </summary>
        public List<SharingRegion> SharingRegions { get; set; } = new();
        private ObservableCollection<SharedPerson> _sharedPersons = new();
        public List<SharedPerson> SharedPersonsWaitingToSend { get; set; } = new();

        private List<Territory> _mapsToUpload = new();
        private List<string> _mapsToDelete = new();
        public List<AppServer> AppServers { get; set; } = new();

        /// <summary>
        /// This is a public field, not a property. WPF data binding only resolves properties, so it
        /// cannot serve as a binding source.
        /// </summary>
        public List<string> PersonsWithPart = new();

        private ObservableCollection<AppDataToSend> _appDataToSendSummary = new();
        private ObservableCollection<AppDataToReceive> _appDataToReceiveList = new();
        /// <summary>
        /// The received lists start empty, and the loaded program data never fills them.
        /// </summary>
        private List<MeetingAttendanceRecord> _receivedMidweekMeetingAttendance = new();
        private List<MeetingAttendanceRecord> _receivedWeekendMeetingAttendance = new();
        private List<Territory> _receivedTerritories = new();
        private List<PublisherReport> _receivedPublisherReports = new();
        private List<ContactInformation> _receivedPersonInformation = new();
        private List<EmergencyContact> _receivedEmergencyContacts = new();
        private List<AwayPeriod> _receivedAwayPeriods = new();
        private List<TerritoryRequest> _receivedTerritoryRequests = new();
        private List<LiteratureRequest> _receivedLiteratureRequests = new();
        private List<HospitalityRequest> _receivedHospitalityRequests = new();
        private List<TerritoryAddress> _receivedNewAddresses = new();
        private List<TerritoryAddressApartment> _receivedNewApartments = new();
        private List<TerritoryAddress> _receivedTerritoryAddressNotes = new();
        private List<TerritoryAddressApartment> _receivedTerritoryAddressApartmentNotes = new();
        private string _appNotificationsLog = "";

        private NWS_Desktop.DataConnection.DiagnosticsReport _diagnosticsReport = new();
        #region Feedback
        public string FeedbackRegion { get; set; } = "";
        private string _feedbackPositiveText = "";
        /// <summary>
        /// This defaults to true, so the agreement counts as given unless the user clears it.
        /// </summary>
        private bool _feedbackAgreeWebsite = true;
        private string _emailLog = "";
        #endregion

        /// <summary>
        /// Field initializers have already run at this point, so every collection and sub-object is
        /// non-null before handlers, timers and the file reader and writer are set up.
        /// </summary>
        public NWSDataObject()
        {
            // Event Handlers
            _settingsChangedEventHandler = new PropertyChangedEventHandler(SettingsChanged);

            // Each handler is built once and kept in a field, so every attach and detach for one
            // kind of change uses the same delegate object.
            _congregationChangedEventHandler = new PropertyChangedEventHandler(CongregationChanged);
            _congregationAppChangedEventHandler = new PropertyChangedEventHandler(CongregationAppChanged);
            _congregationScheduleChangedEventHandler = new PropertyChangedEventHandler(CongregationScheduleChanged);
            _congregationTerritoryChangedEventHandler = new PropertyChangedEventHandler(CongregationTerritoryChanged);
            _congregationEventChangedEventHandler = new PropertyChangedEventHandler(CongregationEventChanged);
            _congregationAnnouncementChangedEventHandler = new PropertyChangedEventHandler(CongregationAnnouncementChanged);
            _congregationDocumentChangedEventHandler = new PropertyChangedEventHandler(CongregationDocumentChanged);
            _fieldServiceGroupChangedEventHandler = new PropertyChangedEventHandler(FieldServiceGroupChanged);
            _otherGroupChangedEventHandler = new PropertyChangedEventHandler(OtherGroupChanged);
            _familyChangedEventHandler = new PropertyChangedEventHandler(FamilyChanged);
            _circuitChangedEventHandler = new PropertyChangedEventHandler(CircuitChanged);

            _publicSpeakerCongregationChangedEventHandler = new PropertyChangedEventHandler(PublicSpeakerCongregationChanged);
            _publicSpeakerChangedEventHandler = new PropertyChangedEventHandler(PublicSpeakerChanged);
            _publicSpeakerRequestChangedEventHandler = new PropertyChangedEventHandler(PublicSpeakerRequestChanged);
            _congregationFieldServiceReportChangedEventHandler = new PropertyChangedEventHandler(CongregationFieldServiceReportChanged);
            _meetingAttendanceRecordChangedEventHandler = new PropertyChangedEventHandler(MeetingAttendanceRecordChanged);
            _territoryChangedEventHandler = new PropertyChangedEventHandler(TerritoryChanged);
            _territoryAddressChangedEventHandler = new PropertyChangedEventHandler(TerritoryAddressChanged);
            _territoryAddressApartmentChangedEventHandler = new PropertyChangedEventHandler(TerritoryAddressApartmentChanged);
            _territoryLabelChangedEventHandler = new PropertyChangedEventHandler(TerritoryLabelChanged);
            _territoryAssignmentChangedEventHandler = new PropertyChangedEventHandler(TerritoryAssignmentChanged);
            _territoryCategoryChangedEventHandler = new PropertyChangedEventHandler(TerritoryCategoryChanged);
            _territoryCampaignChangedEventHandler = new PropertyChangedEventHandler(TerritoryCampaignChanged);
            _territoryAreaChangedEventHandler = new PropertyChangedEventHandler(TerritoryAreaChanged);
            _literatureRequestChangedEventHandler = new PropertyChangedEventHandler(LiteratureRequestChanged);
            _literatureItemChangedEventHandler = new PropertyChangedEventHandler(LiteratureItemChanged);
            _personChangedEventHandler = new PropertyChangedEventHandler(PersonChanged);
            _awayPeriodChangedEventHandler = new PropertyChangedEventHandler(AwayPeriodChanged);
            _emergencyContactChangedEventHandler = new PropertyChangedEventHandler(EmergencyContactChanged);
            _publisherReportChangedEventHandler = new PropertyChangedEventHandler(PublisherReportChanged);
            _cLMScheduleChangedEventHandler = new PropertyChangedEventHandler(CLMScheduleChanged);
            _cLMAssignmentChangedEventHandler = new PropertyChangedEventHandler(CLMAssignmentChanged);
            _localNeedChangedEventHandler = new PropertyChangedEventHandler(LocalNeedChanged);

            _weekendMeetingScheduleChangedEventHandler = new PropertyChangedEventHandler(WeekendMeetingScheduleChanged);
            _assignmentChangedEventHandler = new PropertyChangedEventHandler(AssignmentChanged);
            _dutiesChangedEventHandler = new PropertyChangedEventHandler(DutyChanged);
            
            _fieldServiceLocationChangedEventHandler = new PropertyChangedEventHandler(FieldServiceLocationChanged);
            _fieldServiceMeetingChangedEventHandler = new PropertyChangedEventHandler(FieldServiceMeetingChanged);
            _fieldServiceTemplateChangedEventHandler = new PropertyChangedEventHandler(FieldServiceTemplateChanged);

            _publicWitnessingLocationChangedEventHandler = new PropertyChangedEventHandler(PublicWitnessingLocationChanged);
            _publicWitnessingReservationChangedEventHandler = new PropertyChangedEventHandler(PublicWitnessingReservationChanged);
            _publicWitnessingTemplateChangedEventHandler = new PropertyChangedEventHandler(PublicWitnessingTemplateChanged);

            _maintenanceTaskChangedEventHandler = new PropertyChangedEventHandler(MaintenanceTaskChanged);
            _maintenanceTaskCategoryChangedEventHandler = new PropertyChangedEventHandler(MaintenanceTaskCategoryChanged);

            _cOVisitActivityChangedEventHandler = new PropertyChangedEventHandler(COVisitActivityChanged);

            _scheduleChangedEventHandler = new PropertyChangedEventHandler(ScheduleChanged);
            _roleChangedEventHandler = new PropertyChangedEventHandler(RoleChanged);
            _emailTemplateChangedEventHandler = new PropertyChangedEventHandler(EmailTemplateChanged);

            _userTaskChangedEventHandler = new PropertyChangedEventHandler(UserTaskChanged);
            _taskAutomaticChangedEventHandler = new PropertyChangedEventHandler(TaskAutomaticChanged);

            _dataTimestampsChangedEventHandler = new PropertyChangedEventHandler(DataTimestampsChanged);
            _userAccessChangedEventHandler = new PropertyChangedEventHandler(UserAccessChanged);

            // DispatcherTimer raises Tick on the dispatcher of the thread that builds this object.
            // Tick handlers can therefore touch bound data only if the object is built on the UI
            // thread. The timers are created stopped, and Tick fires only after Start is called.
            // Each has a one-second interval.
            _saveDataTimer = new DispatcherTimer
            {
                Interval = new TimeSpan(0, 0, 1)
            };
            // The handler is attached once, here. Attaching it again elsewhere would make
            // SaveDataTimerTick run twice per tick.
            _saveDataTimer.Tick += new EventHandler(SaveDataTimerTick);

            // This timer, like the public speaker one below, has its own interval and handler, so
            // starting or stopping one never affects the others.
            _sendCongregationSharingDataTimer = new DispatcherTimer
            {
                Interval = new TimeSpan(0, 0, 1)
            };
            _sendCongregationSharingDataTimer.Tick += new EventHandler(SendSharedDataTimerTick);

            _sendPublicSpeakerSharingDataTimer = new DispatcherTimer
            {
                Interval = new TimeSpan(0, 0, 1)
            };
            _sendPublicSpeakerSharingDataTimer.Tick += new EventHandler(SendPublicSpeakerSharingDataTimerTick);

            // FileWriter and FileReader are created last and receive this object, so all fields
            // they might read are already initialized.
            FileWriter = new FileWriter(this);
            FileReader = new FileReader(this);

        }
        #region LoadData
        /// <summary>
        /// Runs the startup loading steps in a fixed order and returns (success, progress log,
        /// error text). Each step runs only if every earlier step succeeded, and the first failure
        /// ends the method. The log lists only the steps that finished, so the last entry shows how
        /// far loading got. On success the error text is empty.
        /// </summary>
        public (bool, string, string) LoadProgramData(System.Diagnostics.Stopwatch stopwatch)
        {
            // This line sits outside the try block, so an exception here, such as a null stopwatch
            // or a format string TimeSpan rejects, reaches the caller instead of coming back as
            // the error tuple. Times are the caller's total elapsed time, not per-step durations,
            // because the stopwatch is only read here, never reset.
            string setupProgress = stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": " + "LoadProgramData()" + Environment.NewLine;
            bool ok;
            string message;

            // Keep new steps in this pattern of load, check, return early, then log. A step placed
            // after a later one will not run when that later step fails.
            try
            {
                // Load Config
                (ok, message) = LoadConfig();
                // A failed step returns the log so far, without that step's entry, plus a label
                // naming the step and the step's own message.
                if (!ok)
                {
                    return (ok, setupProgress, "Load Config ERROR!" + Environment.NewLine + message);
                }
                setupProgress += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": " + "Load Config OK!" + Environment.NewLine;

                // Load Settings
                (ok, message) = LoadSettings();
                if (!ok)
                {
                    return (ok, setupProgress, "Load Settings ERROR!" + Environment.NewLine + message);
                }
                setupProgress += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": " + "Load Settings OK!" + Environment.NewLine;

                // Load Languages
                (ok, message) = LoadLanguages();
                if (!ok)
                {
                    return (ok, setupProgress, "Load Languages ERROR!" + Environment.NewLine + message);
                }
                setupProgress += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": " + "Load Languages OK!" + Environment.NewLine;

                // Load Program UI
                (ok, message) = LoadProgramUI();
                if (!ok)
                {
                    return (ok, setupProgress, "Load Program UI ERROR!" + Environment.NewLine + message);
                }
                setupProgress += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": " + "Load Program UI OK!" + Environment.NewLine;

                // Load version information
                (ok, message) = LoadVersionInformation();
                if (!ok)
                {
                    return (ok, setupProgress, "Load Version Information ERROR!" + Environment.NewLine + message);
                }
                setupProgress += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": " + "Load Version Information OK!" + Environment.NewLine;

                // Load Congregation Sharing Connection
                (ok, message) = LoadCongregationSharingConnection();
                if (!ok)
                {
                    return (ok, setupProgress, "Load Congregation Sharing Connection ERROR!" + Environment.NewLine + message);
                }
                setupProgress += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": " + "Load Congregation Sharing Connection OK!" + Environment.NewLine;

                // Load NW Publisher app Connection
                (ok, message) = LoadNWPublisherAppConnection();
                if (!ok)
                {
                    return (ok, setupProgress, "Load NW Publisher app Connection ERROR!" + Environment.NewLine + message);
                }
                setupProgress += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": " + "Load NW Publisher app Connection OK!" + Environment.NewLine;

                // Load Public Speaker Sharing Connection
                (ok, message) = LoadPublicSpeakerSharingConnection();
                if (!ok)
                {
                    return (ok, setupProgress, "Load Public Speaker Sharing Connection ERROR!" + Environment.NewLine + message);
                }
                setupProgress += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": " + "Load Public Speaker Sharing Connection OK!" + Environment.NewLine;
                // Reached only when all eight steps returned true.
                return (true, setupProgress, "");
            }
            catch (Exception ex)
            {
                // Any exception from a step is turned into a false result. The error text holds
                // the full exception output, including the stack trace, and the log shows which
                // steps had already finished.
                return (false, setupProgress, "LoadProgramData() ERROR: " + ex.ToString() + Environment.NewLine);
            }
        }
        /// <summary>
        /// Returns at once. The diagnostics connection loads on a thread-pool thread while startup
        /// continues, so nothing here waits for it.
        /// </summary>
        public void LoadConnections()
        {
            // The value returned by the lambda, and any exception it throws, end up in a Task that
            // this method discards. Callers of LoadConnections never see whether the diagnostics
            // connection loaded. Because the work runs off the UI thread, it must not touch WPF
            // objects directly.
            Task.Run(() =>
            {
                // Load Diagnostics Connection
                return LoadDiagnosticsConnection();
            });
        }
        #endregion
    }
}
