using System;
using System.ComponentModel;
using System.Windows.Threading;
using System.Collections.Generic;
using MicroMvvm;
using NWS_Desktop.DataConnection;
using NWS_Desktop.UI_Objects.Enums;

namespace NWS_Desktop.Models;
public partial class NWSDataObject : ObservableObject

{
    /// <summary>
    /// One cached handler per tracked type, kept in a readonly field so the identical delegate
    /// instance can later be passed to unsubscribe; a fresh lambda would not match and the old
    /// subscription would stay attached.
    /// </summary>
    private readonly PropertyChangedEventHandler _congregationChangedEventHandler;
    private readonly PropertyChangedEventHandler _congregationAppChangedEventHandler;
    private readonly PropertyChangedEventHandler _congregationScheduleChangedEventHandler;
    private readonly PropertyChangedEventHandler _congregationTerritoryChangedEventHandler;
    private readonly PropertyChangedEventHandler _congregationEventChangedEventHandler;
    private readonly PropertyChangedEventHandler _congregationAnnouncementChangedEventHandler;
    private readonly PropertyChangedEventHandler _congregationDocumentChangedEventHandler;
    private readonly PropertyChangedEventHandler _fieldServiceGroupChangedEventHandler;
    private readonly PropertyChangedEventHandler _otherGroupChangedEventHandler;
    private readonly PropertyChangedEventHandler _familyChangedEventHandler;
    private readonly PropertyChangedEventHandler _circuitChangedEventHandler;
    private readonly PropertyChangedEventHandler _publicSpeakerCongregationChangedEventHandler;
    private readonly PropertyChangedEventHandler _publicSpeakerChangedEventHandler;
    private readonly PropertyChangedEventHandler _publicSpeakerRequestChangedEventHandler;
    private readonly PropertyChangedEventHandler _congregationFieldServiceReportChangedEventHandler;
    private readonly PropertyChangedEventHandler _meetingAttendanceRecordChangedEventHandler;
    private readonly PropertyChangedEventHandler _literatureRequestChangedEventHandler;
    private readonly PropertyChangedEventHandler _literatureItemChangedEventHandler;
    private readonly PropertyChangedEventHandler _personChangedEventHandler;
    private readonly PropertyChangedEventHandler _awayPeriodChangedEventHandler;
    private readonly PropertyChangedEventHandler _emergencyContactChangedEventHandler;
    private readonly PropertyChangedEventHandler _publisherReportChangedEventHandler;
    private readonly PropertyChangedEventHandler _cLMScheduleChangedEventHandler;
    private readonly PropertyChangedEventHandler _cLMAssignmentChangedEventHandler;
    private readonly PropertyChangedEventHandler _localNeedChangedEventHandler;
    private readonly PropertyChangedEventHandler _weekendMeetingScheduleChangedEventHandler;
    private readonly PropertyChangedEventHandler _assignmentChangedEventHandler;
    private readonly PropertyChangedEventHandler _dutiesChangedEventHandler;
    private readonly PropertyChangedEventHandler _fieldServiceLocationChangedEventHandler;
    private readonly PropertyChangedEventHandler _fieldServiceMeetingChangedEventHandler;
    private readonly PropertyChangedEventHandler _fieldServiceTemplateChangedEventHandler;
    private readonly PropertyChangedEventHandler _publicWitnessingLocationChangedEventHandler;
    private readonly PropertyChangedEventHandler _publicWitnessingReservationChangedEventHandler;
    private readonly PropertyChangedEventHandler _publicWitnessingTemplateChangedEventHandler;
    private readonly PropertyChangedEventHandler _maintenanceTaskChangedEventHandler;
    private readonly PropertyChangedEventHandler _maintenanceTaskCategoryChangedEventHandler;
    private readonly PropertyChangedEventHandler _cOVisitActivityChangedEventHandler;
    private readonly PropertyChangedEventHandler _scheduleChangedEventHandler;
    private readonly PropertyChangedEventHandler _roleChangedEventHandler;
    private readonly PropertyChangedEventHandler _territoryChangedEventHandler;
    private readonly PropertyChangedEventHandler _territoryAddressChangedEventHandler;
    private readonly PropertyChangedEventHandler _territoryAddressApartmentChangedEventHandler;
    private readonly PropertyChangedEventHandler _territoryAssignmentChangedEventHandler;
    private readonly PropertyChangedEventHandler _territoryCampaignChangedEventHandler;
    private readonly PropertyChangedEventHandler _territoryLabelChangedEventHandler;
    private readonly PropertyChangedEventHandler _territoryAreaChangedEventHandler;
    private readonly PropertyChangedEventHandler _territoryCategoryChangedEventHandler;
    private readonly PropertyChangedEventHandler _emailTemplateChangedEventHandler;
    private readonly PropertyChangedEventHandler _userTaskChangedEventHandler;
    private readonly PropertyChangedEventHandler _taskAutomaticChangedEventHandler;
    private readonly PropertyChangedEventHandler _dataTimestampsChangedEventHandler;
    private readonly PropertyChangedEventHandler _settingsChangedEventHandler;
    private readonly PropertyChangedEventHandler _userAccessChangedEventHandler;

    public readonly FileWriter FileWriter = new FileWriter();
    public readonly FileReader FileReader = new FileReader();

    /// <summary>
    /// DispatcherTimer ticks run on the dispatcher thread that created it, so tick handlers may
    /// touch bound collections and raise PropertyChanged without marshalling, but a slow tick
    /// blocks the UI.
    /// </summary>
    private readonly DispatcherTimer _saveDataTimer = new DispatcherTimer();
    /// <summary>
    /// Separate timers let congregation sharing and public speaker sharing be scheduled and stopped
    /// independently of the periodic save.
    /// </summary>
    private readonly DispatcherTimer _sendCongregationSharingDataTimer = new DispatcherTimer();
    private readonly DispatcherTimer _sendPublicSpeakerSharingDataTimer = new DispatcherTimer();

    /// <summary>
    /// Starts high rather than at zero; the unit and the threshold it is compared against live with
    /// the timer logic, so change this together with that comparison.
    /// </summary>
    private int _saveDataCounter = 3000;
    /// <summary>
    /// Countdown for the congregation sharing send, paired with HasSharedDataToSend; the flag
    /// records that something changed and the counter delays the send.
    /// </summary>
    private int _sendSharedDataSeconds;

    /// <summary>
    /// Public setter so change handlers outside this file can mark pending shared data.
    /// </summary>
    public bool HasSharedDataToSend { get; set; }

    /// <summary>
    /// Same pattern as _sendSharedDataSeconds, for the public speaker sharing channel.
    /// </summary>
    private int _sendPublicSpeakerSharingDataSeconds;

    public bool HasPublicSpeakerSharingDataToSend { get; set; }

    private string _importProgressText;

    public bool IsLoadingCLMSchedules { get; set; }

    /// <summary>
    /// Raises PropertyChanged only when the text actually differs, so repeated progress updates
    /// with the same string cause no redundant UI refreshes.
    /// </summary>
    public string ImportProgressText
    {
        get => _importProgressText;
        set
        {
            if (_importProgressText != value)
            {
                _importProgressText = value;
                // The string literal must match the property name exactly or bindings on
                // ImportProgressText will not update.
                RaisePropertyChanged("ImportProgressText");
            }
        }
    }

    /// <summary>
    /// Per-collection re-entrancy guards: each flag marks a save of that data set in progress so an
    /// overlapping timer tick or change event does not start a second write of the same data.
    /// </summary>
    private bool _savingSettings;

    private bool _savingCongregation;

    private bool _savingCongregationApp;

    private bool _savingCongregationSchedule;

    private bool _savingCongregationTerritory;

    private bool _savingCongregationEvents;

    private bool _savingCongregationAnnouncements;

    private bool _savingCongregationDocuments;

    private bool _savingCongregationFieldServiceReports;

    private bool _savingFieldServiceGroups;

    private bool _savingOtherGroups;

    private bool _savingFamilies;

    private bool _savingMeetingAttendanceRecords;

    private bool _savingLiteratureRequests;

    private bool _savingLiteratureItems;

    private bool _savingCircuits;

    private bool _savingPublicSpeakerCongregations;

    private bool _savingPublicSpeakers;

    private bool _savingPublicSpeakerRequests;

    private bool _savingPersons;

    private bool _savingAwayPeriods;

    private bool _savingEmergencyContacts;

    private bool _savingPublisherReports;

    private bool _savingCLMSchedules;

    private bool _savingCLMAssignments;

    private bool _savingLocalNeeds;

    private bool _savingWeekendMeetingSchedules;

    private bool _savingAssignments;

    private bool _savingDuties;

    private bool _savingFieldServiceLocations;

    private bool _savingFieldServiceMeetings;

    private bool _savingFieldServiceTemplates;

    private bool _savingPublicWitnessingLocations;

    private bool _savingPublicWitnessingReservations;

    private bool _savingPublicWitnessingTemplates;

    private bool _savingMaintenanceTasks;

    private bool _savingMaintenanceTaskCategories;

    private bool _savingCOVisitActivities;

    private bool _savingSchedules;

    private bool _savingRoles;

    private bool _savingTerritories;

    private bool _savingTerritoryAddresses;

    private bool _savingTerritoryLabels;

    private bool _savingTerritoryAddressApartments;

    private bool _savingTerritoryAssignments;

    private bool _savingTerritoryCampaigns;

    private bool _savingTerritoryAreas;

    private bool _savingTerritoryCategories;

    /// <summary>
    /// Devices, email log, app data to send and maps to delete have save guards but no change
    /// handler above, so their saves are triggered some other way than the tracked PropertyChanged
    /// path.
    /// </summary>
    private bool _savingDevices;

    private bool _savingEmailTemplates;

    private bool _savingTasksUser;

    private bool _savingTasksAutomatic;

    private bool _savingDataTimestamps;

    private bool _savingEmailLog;

    private bool _savingUserAccess;

    private bool _savingAppDataToSend;

    private bool _savingMapsToDelete;

    private double _waitingProgressPercent;

    private string _sharingSyncProgressTextMain;

    private string _sharingSyncProgressTextSecondary;

    private int _selectedCircuitIndex;

    private PublicSpeakerCongregation _selectedPublicSpeakerCongregation;

    private int _selectedGroupIndex;

    private int _selectedPersonFilter;

    private int _selectedAssignFilter;

    private int _selectedEmailToPersonsFilter;

    private int _selectedEmailToAssignFilter;

    private Tip _selectedTip;

    /// <summary>
    /// Three separate flags rather than one state value; callers must keep at most one of valid,
    /// waiting and incorrect set, or the UI may show conflicting password states.
    /// </summary>
    private bool _passwordValid;
    private bool _passwordWaiting;
    private bool _passwordIncorrect;

    private bool _versionInformationEnglishSelected;

    private bool _programUpdateAvailable;
    private bool _buildUpdateAvailable;
    private bool _betaUpdateAvailable;

    /// <summary>
    /// Two sharing connector types are held side by side; each keeps its own connection state, and
    /// _initialSharingConnectCompleted tracks only the first connect.
    /// </summary>
    private SharingConnector _sharingConnector;
    private SharingConnector1 _sharingConnector1;
    private bool _initialSharingConnectCompleted;

    private AppConnector _appConnector;

    private AppDataToReceiveTypes _selectedAppDataToReceiveType;

    private PublicSpeakerSharingConnector _publicSpeakerSharingConnector;

    private bool _showPublicSpeakerSharingRequestsWarning;

    private bool _showPublicSpeakerSharingCongregationsWarning;

    private List<AutomaticBackup> _automaticBackups;

    private DiagnosticsConnector _diagnosticsReportSender;

    /// <summary>
    /// Plain auto-properties with no change notification; UI bound to these will not refresh when
    /// they are set in code.
    /// </summary>
    public bool PublishersSendToApp { get; set; }

    public bool PublicWitnessingScheduleSendToApp { get; set; }

    private string _feedbackSelectedCountryCode;

    /// <summary>
    /// Reports the bitness of the running process, not the operating system: a 32-bit build on
    /// 64-bit Windows shows "(32 bit)".
    /// </summary>
    public string ArchitecturesInstalledText
    {
        get
        {
            if (Environment.Is64BitProcess)
            {
                return "(64 bit)";
            }

            return "(32 bit)";
        }
    }
}
