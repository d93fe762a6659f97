/*
 * Holds the view model's update, user-access, data-timestamp and sharing state, and turns local
 * edits into a delayed, grouped send. Each load method reads from DataService, turns any exception
 * into a (Success, ErrorDetails) tuple, and logs the failure through DiagnosticLogHelper. On
 * success it subscribes to the loaded object's PropertyChanged. Shared-person edits update
 * SharedPersons on the dispatcher and go into SharedPersonsWaitingToSend. ScheduleSync then sets
 * HasSharedDataToSend and starts RefreshTimer, unless a change source opened by BeginSourceChange
 * has not yet been closed by EndSourceChange. Those two calls compare per-data-type timestamp
 * snapshots to record which source changed which data type, and records received from the app are
 * kept in per-type lists.
 */
using MicroMvvm;
using Newtonsoft.Json.Linq;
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
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

// This part of the view model deals with data
public sealed partial class CongregationDataViewModel : ObservableObject
{

    #region Program Update Information Properties
    /// <summary>
    /// Picks the notes to show. When English is selected, online English notes win and local
    /// English notes are the fallback. Otherwise the order is online language, online English,
    /// local language, local English. For example, if only online English and local language notes
    /// exist, the online English notes are returned. No change notification is raised for this
    /// property here, so callers must raise it after changing its inputs.
    /// </summary>
    public string VersionReleaseNotes
    {
        get
        {
            if (VersionInformationEnglishSelected)
            {
                return string.IsNullOrWhiteSpace(OnlineNewVersionReleaseNotesEnglish) ? ExistingVersionReleaseNotesEnglish : OnlineNewVersionReleaseNotesEnglish;
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(OnlineNewVersionReleaseNotesLanguage)) return OnlineNewVersionReleaseNotesLanguage;
                if (!string.IsNullOrWhiteSpace(OnlineNewVersionReleaseNotesEnglish)) return OnlineNewVersionReleaseNotesEnglish;
                if (!string.IsNullOrWhiteSpace(ExistingVersionReleaseNotesLanguage)) return ExistingVersionReleaseNotesLanguage;
                return ExistingVersionReleaseNotesEnglish;
            }
        }
    }

    public bool ProgramUpdateAvailable
    {
        set
        {
            if (this.IsPrinting != value)
            {
                this.IsPrinting = value;
                // AnyUpdateAvailable is derived from all three update flags, so each flag setter
                // raises it as well as its own name.
                RaisePropertyChanged(nameof(ProgramUpdateAvailable));
                RaisePropertyChanged(nameof(AnyUpdateAvailable));
            }
        }
        get => this.IsPrinting;
    }

    public bool MinorUpdateAvailable
    {
        set
        {
            if (this.IsSyncing != value)
            {
                this.IsSyncing = value;
                RaisePropertyChanged(nameof(MinorUpdateAvailable));
                RaisePropertyChanged(nameof(AnyUpdateAvailable));
            }
        }
        get => this.IsSyncing;
    }

    public bool BetaUpdateAvailable
    {
        set
        {
            if (this.IsSelected != value)
            {
                this.IsSelected = value;
                RaisePropertyChanged(nameof(BetaUpdateAvailable));
                RaisePropertyChanged(nameof(AnyUpdateAvailable));
            }
        }
        get => this.IsSelected;
    }

    public bool AnyUpdateAvailable => ProgramUpdateAvailable || MinorUpdateAvailable || BetaUpdateAvailable;

    public string OnlineNWSDesktopMajorVersion
    {
        set
        {
            if (this.pendingTextK != value)
            {
                this.pendingTextK = value;
                RaisePropertyChanged(nameof(OnlineNWSDesktopMajorVersion));
            }
        }
        get => this.pendingTextK;
    }

    public string OnlineNWSDesktopMinorVersion
    {
        set
        {
            if (this.pendingTextL != value)
            {
                this.pendingTextL = value;
                RaisePropertyChanged(nameof(OnlineNWSDesktopMinorVersion));
            }
        }
        get => this.pendingTextL;
    }

    public string OnlineNWSMobileMajorVersion
    {
        set
        {
            if (this.pendingTextM != value)
            {
                this.pendingTextM = value;
                RaisePropertyChanged(nameof(OnlineNWSMobileMajorVersion));
            }
        }
        get => this.pendingTextM;
    }

    public string OnlineNWSMobileMinorVersion
    {
        set
        {
            if (this.pendingTextN != value)
            {
                this.pendingTextN = value;
                RaisePropertyChanged(nameof(OnlineNWSMobileMinorVersion));
            }
        }
        get => this.pendingTextN;
    }

    /// <summary>
    /// Fills the four local overview and release-notes fields: one pair for the language code that
    /// StringResolver returns, one pair for the program language. If a read throws, the fields
    /// already assigned keep their new values and the method returns false with the exception text.
    /// </summary>
    public (bool Success, string ErrorDetails) LoadVersionInformation()
    {
        try
        {
            ExistingVersionOverviewEnglish = DataService.ReadVersionOverview(StringResolver.GetString(-280940379));
            ExistingVersionOverviewLanguage = DataService.ReadVersionOverview(Settings.ProgramLanguageCode);
            ExistingVersionReleaseNotesEnglish = DataService.ReadReleaseNotes(StringResolver.GetString(-280940379));
            ExistingVersionReleaseNotesLanguage = DataService.ReadReleaseNotes(Settings.ProgramLanguageCode);

            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            return (false, "Error trying to get release information: " + ex?.ToString());
        }
    }
    #endregion

    #region User Access Information
    public bool IsBetaVersion
    {
        get { return ProgramConstants.IS_BETA; }
    }

    public UserAccess UserAccess
    {
        set
        {
            if (this.userAccess != value)
            {
                this.userAccess = value;
                RaisePropertyChanged(nameof(UserAccess));
            }
        }
        get => this.userAccess;
    }

    /// <summary>
    /// forceSnapshotState is passed straight to DataService.LoadUserAccess. After loading, access
    /// is fully unlocked when congregation sharing is off or the congregation was exported for the
    /// CO. The handler is attached only on the success path.
    /// </summary>
    public (bool Success, string ErrorDetails) LoadUserAccess(bool forceSnapshotState)
    {
        try
        {
            UserAccess = DataService.LoadUserAccess(ProgramConstants.MY_DATA_FOLDER, forceSnapshotState);

            // The IsAllUnlocked checks skip UnlockAll when nothing is locked. Either condition
            // alone is enough to unlock everything.
            if (!Congregation.CongregationSharingEnabled && !UserAccess.IsAllUnlocked)
            {
                // Sharing is disabled - all data must be unlocked.
                UserAccess.UnlockAll();
            }
            else if (Congregation.ExportedForCO && !UserAccess.IsAllUnlocked)
            {
                UserAccess.UnlockAll();
            }

            // Record any values that the software is using, to track how it's being used for bug reporting and support.
            DiagnosticLogHelper.RememberRecord(UserAccess);

            // This subscription is added on every successful call and is never removed in this
            // method.
            UserAccess.PropertyChanged += PropertyChangeHandler53;
            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            // The exception is wrapped in an anonymous object so the logging lambda and the
            // returned message read the same captured value. The lambda is only run if the logger
            // evaluates it.
            var fa = new { caughtException = ex };
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "VIEWMODEL/Data - Handling error getting user access.", () => DiagnosticLogHelper.CaptureFailure(fa.caughtException), true);

            return (false, "Error trying to get user access: " + fa.caughtException?.ToString());
        }
    }

    // Sets the UserAccess and subscribes to its changes.
    public void SetUserAccess(UserAccess userAccess)
    {
        if (userAccess.IsCongregationAdministrator)
        {
            userAccess.PersonInformationAccess = ViewAccessTypes.Edit;
        }

        UserAccess = userAccess;

        // Record any values that the software is using, to track how it's being used for bug reporting and support.
        DiagnosticLogHelper.RememberRecord(UserAccess);

        UserAccess.PropertyChanged += PropertyChangeHandler53;

        // FlagState52 is set and ScheduleLogWrite is called here, as in HandleUserAccessChanged,
        // so a replaced access object and an edited one are handled the same way.
        FlagState52 = true;
        ScheduleLogWrite();

        // Two dependent property names resolved through StringResolver are raised so that bindings
        // reading them refresh along with UserAccess.
        RaisePropertyChanged(StringResolver.GetString(-280848314));
        RaisePropertyChanged(StringResolver.GetString(-280847441));
    }

    /// <summary>
    /// Each property change on the access object is recorded by name and handled like a full
    /// replacement. UserAccess itself is raised even though its reference has not changed.
    /// </summary>
    private void HandleUserAccessChanged(object sender, PropertyChangedEventArgs e)
    {
        // Record any values that the software is using, to track how it's being used for bug reporting and support.
        DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);

        FlagState52 = true;
        ScheduleLogWrite();

        RaisePropertyChanged(nameof(UserAccess));
        RaisePropertyChanged(StringResolver.GetString(-280848314));
        RaisePropertyChanged(StringResolver.GetString(-280847441));
    }
    #endregion

    #region User Registration

    /// <summary>
    /// Exposes ViewState under another name. Only this class can replace it.
    /// </summary>
    public LicenseState RegistrationProcessor
    {
        get => this.ViewState;
        private set => this.ViewState = value;
    }

    #endregion

    #region Storing Rest of Program Data Information (Recent Meetings)
    public DataTimestamps DataTimestamps
    {
        set
        {
            if (this.dataTimestamps != value)
            {
                this.dataTimestamps = value;
                RaisePropertyChanged(nameof(DataTimestamps));
            }
        }
        get => this.dataTimestamps;
    }

    /// <summary>
    /// A null result is replaced with an empty DataTimestamps before use. Without that,
    /// RememberRecord and the PropertyChanged subscription below would run against null.
    /// </summary>
    public (bool Success, string ErrorDetails) LoadDataTimestamps()
    {
        try
        {
            DataTimestamps = DataService.LoadDataTimestamps();

            // If nothing returned, make sure there's an empty data set to prevent crashes!
            if (DataTimestamps == null)
            {
                DataTimestamps = new DataTimestamps();
            }

            // Record any values that the software is using, to track how it's being used for bug reporting and support.
            DiagnosticLogHelper.RememberRecord(DataTimestamps);

            DataTimestamps.PropertyChanged += PropertyChangeHandler51;
            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            // Here the captured failure is wrapped in a FailureResult2<JObject> before logging,
            // unlike the other load methods, which pass the captured failure directly.
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "VIEWMODEL/Data - Handling error getting data timestamps.", () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(ex)), true);

            return (false, "Error trying to get data timestamps: " + ex?.ToString());
        }
    }
    #endregion

    #region Sharing Module
    /// <summary>
    /// A plain list with no change notification. Setting it does not refresh bindings.
    /// </summary>
    public List<ServerEndpoint> SharingRegions
    {
        set => this.syncBatches = value;
        get => this.syncBatches;
    }

    public bool SharingConnectedInitialSyncCompleted
    {
        set
        {
            if (this.IsSharingEnabled != value)
            {
                this.IsSharingEnabled = value;
                RaisePropertyChanged(nameof(SharingConnectedInitialSyncCompleted));
            }
        }
        get => this.IsSharingEnabled;
    }


    /// <summary>
    /// When the program starts up it initializes the data
    /// </summary>
    public (bool Success, string ErrorDetails) InitializeSharing()
    {
        try
        {
            // Initialize the connector
            SharingConnector1 = new SharingConnector1(this);

            // Initialize the regions
            SharingRegions = Config.SharingRegions ?? throw new InvalidOperationException($"{nameof(Config)} must set {nameof(Config.SharingRegions)} before the sharing connector is initialized.");
            // Each of IDs 11 to 15 must be in Config.SharingRegions. If one is missing,
            // FirstOrDefault returns null, and the exception it causes lands in the catch below,
            // so the method reports failure after setting only the earlier names.
            SharingRegions.FirstOrDefault(regoin => regoin.ID == 11).DisplayName = ProgramUI.NorthAmerica;
            SharingRegions.FirstOrDefault(regoin => regoin.ID == 12).DisplayName = ProgramUI.SouthAmerica;
            SharingRegions.FirstOrDefault(regoin => regoin.ID == 13).DisplayName = ProgramUI.Europe;
            SharingRegions.FirstOrDefault(regoin => regoin.ID == 14).DisplayName = ProgramUI.AsiaPacific;
            SharingRegions.FirstOrDefault(regoin => regoin.ID == 15).DisplayName = ProgramUI.Africa;

            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            var fa = new { caughtException = ex };
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "VIEWMODEL/Data - Handling error setting up sharing connector region list.", () => DiagnosticLogHelper.CaptureFailure(fa.caughtException), true);

            return (false, "Error setting up sharing connector region list: " + fa.caughtException?.ToString());
        }
    }
    #endregion

    #region Sharing Module - Persons

    // The list of persons the user is sharing with.
    public ObservableCollection<SharedPerson> SharedPersons
    {
        set
        {
            if (this.sharedPersons != value)
            {
                this.sharedPersons = value;
                RaisePropertyChanged(nameof(SharedPersons));
                RaisePropertyChanged(nameof(SharedPersonsList));
            }
        }
        get => this.sharedPersons;
    }

    // The binding list of persons the user is sharing with (ie. Scheduling Servants or "Team"). Just used to bind to UI and sort the load when called.
    // Don't use this to bind to a UI element that the user can add or remove from because it doesn't notify changes!
    public List<SharedPerson> SharedPersonsList
    {
        get
        {
            return SharedPersons.OrderBy(a => a.RemotelyDeleteData).ThenBy(GetSharedPersonDisplayName).ToList();
        }
    }

    // On program start if it's not connected to the internet it won't load the shared persons,
    // Set this to false and try to load them again when it does.
    public bool SharingPersonsLoadedSuccessfully
    {
        set => this.IsConnected = value;
        get => this.IsConnected;
    }

    #endregion

    #region Sharing Module - Connection Changed, Send & Receive

    /// <summary>
    /// Runs UpdateUnmatchedSharedPersons synchronously on the UI dispatcher. It does nothing when
    /// there is no application or when the dispatcher is shutting down or has shut down, which
    /// avoids Invoke failing during exit.
    /// </summary>
    public void InvokeRefreshOnDispatcher()
    {
        Dispatcher dispatcher = Application.Current?.Dispatcher;
        if (dispatcher == null || dispatcher.HasShutdownStarted || dispatcher.HasShutdownFinished) return;
        dispatcher.Invoke(() =>
        {
            UpdateUnmatchedSharedPersons();
        });
    }

    /// <summary>
    /// Holds persons queued for the next send. AddSharedPerson and QueueSharedPersonData append to
    /// it without checking for duplicates, so the same person can appear more than once.
    /// </summary>
    public List<SharedPerson> SharedPersonsWaitingToSend
    {
        set => this.sharedPersonsList = value;
        get => this.sharedPersonsList;
    }
    #endregion

    #region Sharing Module - Handling Publisher Shared Info Changes
    /// <summary>
    /// The collection change runs synchronously on the UI dispatcher because SharedPersons is bound
    /// to the UI. The queuing after it runs on the caller's thread once the dispatcher work has
    /// finished.
    /// </summary>
    public void AddSharedPerson(SharedPerson spn, bool preventDuplicationCheck)
    {
        System.Windows.Application.Current.Dispatcher.Invoke(() =>
        {
            // A record with the same ID is replaced at its index, which keeps its position and
            // sends a single Remove and Add pair to bound controls; an unknown ID is added.
            var existing = SharedPersons.FirstOrDefault(x => x.ID == spn.ID);
            if (existing == null)
            {
                SharedPersons.Add(spn);
            }
            else
            {
                var ind = SharedPersons.IndexOf(existing);
                SharedPersons.RemoveAt(ind);
                SharedPersons.Insert(ind, spn);
            }
        });

        // Restored records are not queued for sending. Everything else is queued.
        if (!preventDuplicationCheck)
        {
            SharedPersonsWaitingToSend.Add(spn);
            ScheduleSync();
            AttemptCount = ProgramConstants.SEND_SHARING_DATA_DELAY_SECONDS;
        }

        // Make sure the delete property on the combobox gets updated too.
        RaisePropertyChanged(nameof(SharedPersons));
        RaisePropertyChanged(nameof(SharedPersonsList));
    }

    /// <summary>
    /// Administrators' changes are not queued or scheduled, but both list properties are still
    /// raised so the UI refreshes either way.
    /// </summary>
    public void QueueSharedPersonData(SharedPerson spn, bool isCongregationAdmin)
    {
        if (!isCongregationAdmin)
        {
            SharedPersonsWaitingToSend.Add(spn);
            ScheduleSync();
            AttemptCount = ProgramConstants.SEND_SHARING_DATA_DELAY_SECONDS;
        }
        RaisePropertyChanged(nameof(SharedPersons));
        RaisePropertyChanged(nameof(SharedPersonsList));
    }

    /// <summary>
    /// An unknown ID does nothing. With remote deletion, the entry stays in SharedPersons and only
    /// its flag is set, which moves it to the end of SharedPersonsList. Otherwise it is removed on
    /// the calling thread, with no dispatcher hop here.
    /// </summary>
    public void RemoveSharedPerson(int localID, bool remotelyDeleteData)
    {
        var spn = SharedPersons.FirstOrDefault(x => x.ID == localID);
        if (spn == null) return;

        if (remotelyDeleteData)
        {
            // Mark the shared profile so its data is deleted remotely.
            spn.RemotelyDeleteData = true;
        }
        else
        {
            SharedPersons.Remove(spn);
        }

        RaisePropertyChanged(nameof(SharedPersons));
        RaisePropertyChanged(nameof(SharedPersonsList));
    }

    /// <summary>
    /// Flags that there is shared data to send and starts the delay timer, unless a change source is still active.
    /// </summary>
    public void ScheduleSync()
    {
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.SyncScheduled, "SHARING - Starting Sync", GetSharingStatus, false);

        // Keep track of the fact there is data to send right away
        HasSharedDataToSend = true;
        // Make them wait till any active change source has been completed.
        if (lastChangeTicksBySource.Count > 0) return;

        StartSyncTimer();
    }

    /// <summary>
    /// Turn on a delay so that multiple saved changes are grouped into one send.
    /// </summary>
    private void StartSyncTimer()
    {
        if (RefreshTimer.IsEnabled)
        {
            AttemptCount = 0;
            return;
        }

        RefreshTimer.Start();
    }

    /// <summary>
    /// Calls ScheduleSharingSend directly when already on the UI thread. Otherwise it queues the
    /// call without waiting. If Application.Current is null, the null-conditional chain skips both
    /// paths and nothing runs.
    /// </summary>
    public void RefreshOnUiThread()
    {
        if (Application.Current?.Dispatcher?.CheckAccess() == true)
        {
            ScheduleSharingSend();
            return;
        }

        _ = Application.Current?.Dispatcher?.BeginInvoke(new Action(() =>
        {
            ScheduleSharingSend();
        }));
    }

    /// <summary>
    /// Records the timestamp of every sync data type when a source starts changing data. Calling
    /// this again for the same source replaces the earlier snapshot, so the later start point is
    /// the one compared.
    /// </summary>
    public void BeginSourceChange(SharingDataChangeSource source)
    {
        DiagnosticLogHelper.SetActiveSource(source, active: true);
        lastChangeTicksBySource[source] = TakeChangeSnapshot();
    }

    /// <summary>
    /// Compares the current snapshot with the one saved at BeginSourceChange. Any data type whose
    /// value differs, or that was not in the saved snapshot, is marked as pending for this source.
    /// For example, saved {Persons: 100} and current {Persons: 105} marks Persons for this source.
    /// Ending a source that was never begun does nothing.
    /// </summary>
    public void EndSourceChange(SharingDataChangeSource source)
    {
        DiagnosticLogHelper.SetActiveSource(source, active: false);
        // If there's no key, don't worry about it..
        if (!lastChangeTicksBySource.TryGetValue(source, out var startingChangeCounters)) return;

        foreach (var current in TakeChangeSnapshot())
        {
            if (!startingChangeCounters.TryGetValue(current.Key, out var startingValue) || startingValue != current.Value)
            {
                MarkPendingChange(current.Key, source);
            }
        }

        lastChangeTicksBySource.Remove(source);

        // The timer starts only when the last open source closes and ScheduleSync has flagged data
        // to send. Closing one of two open sources leaves the timer off.
        if (lastChangeTicksBySource.Count == 0 && HasSharedDataToSend)
        {
            StartSyncTimer();
        }
    }

    /// <summary>
    /// Sources are kept in a set per data type, so marking the same source twice records it only
    /// once. The set is created on first use.
    /// </summary>
    public void MarkPendingChange(DataTypes dataType, SharingDataChangeSource source)
    {
        if (!PendingSharingDataChangeSources.TryGetValue(dataType, out var sources))
        {
            sources = new HashSet<SharingDataChangeSource>();
            PendingSharingDataChangeSources[dataType] = sources;
        }

        sources.Add(source);
    }

    public void MarkPendingChange(IEnumerable<DataTypes> dataTypes, SharingDataChangeSource source)
    {
        foreach (var dataType in dataTypes)
        {
            MarkPendingChange(dataType, source);
        }
    }

    /// <summary>
    /// Returns the sources already recorded for the data type, plus any open source whose timestamp
    /// for that type has moved since it began. The result is ordered by the enum's integer value.
    /// For example, recorded {3, 1} plus an open source 2 that changed the type gives [1, 2, 3]. If
    /// the list is empty, only fallbackSource is returned. Nothing is cleared here; callers must
    /// call ClearPendingChanges.
    /// </summary>
    public List<SharingDataChangeSource> GetPendingChangeSources(DataTypes dataType, SharingDataChangeSource fallbackSource)
    {
        // The recorded set is copied into a sorted list, so adding open sources below does not
        // change PendingSharingDataChangeSources.
        var consumedSources = PendingSharingDataChangeSources.TryGetValue(dataType, out var sources)
            ? sources.OrderBy(source => (int)source).ToList()
            : new List<SharingDataChangeSource>();

        if (lastChangeTicksBySource.Count > 0)
        {
            var current = TakeChangeSnapshot();
            foreach (var active in lastChangeTicksBySource)
            {
                // An open source is added only if both its start snapshot and the current snapshot
                // contain the type and the values differ. The Contains check stops a source
                // already recorded from being added twice.
                if (active.Value.TryGetValue(dataType, out var startingValue)
                    && current.TryGetValue(dataType, out var currentValue)
                    && startingValue != currentValue
                    && !consumedSources.Contains(active.Key))
                {
                    consumedSources.Add(active.Key);
                }
            }
        }

        if (consumedSources.Count == 0)
        {
            consumedSources.Add(fallbackSource);
        }
        else
        {
            consumedSources = consumedSources.OrderBy(source => (int)source).ToList();
        }

        return consumedSources;
    }

    /// <summary>
    /// Drops every recorded source for the data type. A type with no entry is left as is.
    /// </summary>
    public void ClearPendingChanges(DataTypes dataType)
    {
        PendingSharingDataChangeSources.Remove(dataType);
    }

    /// <summary>
    /// Builds a fresh map from each type in AccessRules.SyncDataTypes to its current timestamp.
    /// These snapshots are the values BeginSourceChange, EndSourceChange and
    /// GetPendingChangeSources compare.
    /// </summary>
    private Dictionary<DataTypes, long> TakeChangeSnapshot()
    {
        var counters = new Dictionary<DataTypes, long>();
        foreach (var dataType in AccessRules.SyncDataTypes)
        {
            counters[dataType] = AccessRules.GetDataTimestamp(dataType, this);
        }

        return counters;
    }

    /// <summary>
    /// Stops the delay timer. HasSharedDataToSend and the queued persons are not cleared here.
    /// </summary>
    public void StopSyncTimer()
    {
        RefreshTimer.Stop();
    }
    #endregion

    #region Sharing Module - NWP App Interchange

    /// <summary>
    /// A plain list with no change notification.
    /// </summary>
    public List<ServerEnvironment> AppServers
    {
        set => this.syncQueue = value;
        get => this.syncQueue;
    }

    public AppConnector AppConnector
    {
        set
        {
            if (this.AppConnector2 != value)
            {
                this.AppConnector2 = value;
                RaisePropertyChanged(nameof(AppConnector));
            }
        }
        get => this.AppConnector2;
    }

    public ObservableCollection<AppDataToSend> AppDataToSendSummary
    {
        set
        {
            if (this.appDataQueue != value)
            {
                this.appDataQueue = value;
                RaisePropertyChanged(nameof(AppDataToSendSummary));
                RaisePropertyChanged(nameof(HasAppDataToSend));
            }
        }
        get => this.appDataQueue;
    }

    /// <summary>
    /// Only reflects a replaced collection, because the setter raises it. Items added to or removed
    /// from the existing collection do not raise it from this class.
    /// </summary>
    public bool HasAppDataToSend => AppDataToSendSummary.Count > 0;

    /// <summary>
    /// True when the user's own person matches the COBE, secretary or service overseer ID. An ID of
    /// zero or less counts as unassigned and is skipped. With no MyPerson, the result is false.
    /// </summary>
    public bool CanAppReceiveAuxiliaryPioneerRequests
    {
        get
        {
            if (MyPerson != null)
            {
                if (Congregation.COBEPersonID > 0 && MyPerson.MatchesPersonIDOrID(Congregation.COBEPersonID)) return true;
                if (Congregation.SecretaryPersonID > 0 && MyPerson.MatchesPersonIDOrID(Congregation.SecretaryPersonID)) return true;
                if (Congregation.ServiceOverseerPersonID > 0 && MyPerson.MatchesPersonIDOrID(Congregation.ServiceOverseerPersonID)) return true;
            }

            return false;
        }
    }

    /// <summary>
    /// True when any of the eleven received lists has at least one record. AddReceivedRecord and
    /// ClearReceivedRecords raise it after every call.
    /// </summary>
    public bool HasNWPAppInterchangeDataToReceive => ReceivedMidweekMeetingAttendance.Count > 0
        || ReceivedWeekendMeetingAttendance.Count > 0
        || ReceivedPublisherReports.Count > 0
        || ReceivedPersonInformation.Count > 0
        || ReceivedEmergencyContacts.Count > 0
        || ReceivedAwayPeriods.Count > 0
        || ReceivedTerritoryRequests.Count > 0
        || ReceivedLiteratureRequests.Count > 0
        || ReceivedAuxiliaryPioneerRequests.Count > 0
        || ReceivedHospitalityRequests.Count > 0
        || ReceivedNewAddresses.Count > 0;

    /// <summary>
    /// Appends the model to the list chosen by type after casting it to that list's element type. A
    /// model of the wrong type throws InvalidCastException before anything is added. A type with no
    /// case adds nothing, but still raises HasNWPAppInterchangeDataToReceive.
    /// </summary>
    public void AddReceivedRecord(DataChangeTypes type, object model)
    {
        // These lists are plain Lists with no notifications of their own, so each case raises the
        // list's property name itself.
        switch (type)
        {
            case DataChangeTypes.MidweekMeetingAttendance:
                ReceivedMidweekMeetingAttendance.Add((MeetingAttendanceRecord)model);
                RaisePropertyChanged(nameof(ReceivedMidweekMeetingAttendance));
                break;

            case DataChangeTypes.WeekendMeetingAttendance:
                ReceivedWeekendMeetingAttendance.Add((MeetingAttendanceRecord)model);
                RaisePropertyChanged(nameof(ReceivedWeekendMeetingAttendance));
                break;

            case DataChangeTypes.PublisherReport:
                ReceivedPublisherReports.Add((PublisherReport)model);
                RaisePropertyChanged(nameof(ReceivedPublisherReports));
                break;

            case DataChangeTypes.PersonInformation:
                ReceivedPersonInformation.Add((Person)model);
                RaisePropertyChanged(nameof(ReceivedPersonInformation));
                break;

            case DataChangeTypes.EmergencyContact:
                ReceivedEmergencyContacts.Add((EmergencyContact)model);
                RaisePropertyChanged(nameof(ReceivedEmergencyContacts));
                break;

            case DataChangeTypes.AwayPeriod:
                ReceivedAwayPeriods.Add((AwayPeriod)model);
                RaisePropertyChanged(nameof(ReceivedAwayPeriods));
                break;

            case DataChangeTypes.RequestTerritory:
                ReceivedTerritoryRequests.Add((TerritoryRequest)model);
                RaisePropertyChanged(nameof(ReceivedTerritoryRequests));
                break;

            case DataChangeTypes.RequestLiterature:
                ReceivedLiteratureRequests.Add((LiteratureRequest)model);
                RaisePropertyChanged(nameof(ReceivedLiteratureRequests));
                break;

            case DataChangeTypes.RequestAuxiliaryPioneer:
                ReceivedAuxiliaryPioneerRequests.Add((AuxiliaryPioneerRequest)model);
                RaisePropertyChanged(nameof(ReceivedAuxiliaryPioneerRequests));
                break;

            case DataChangeTypes.RequestHospitality:
                ReceivedHospitalityRequests.Add((HospitalityRequest)model);
                RaisePropertyChanged(nameof(ReceivedHospitalityRequests));
                break;

            case DataChangeTypes.TerritoryNewAddress:
                ReceivedNewAddresses.Add((TerritoryAddress)model);
                RaisePropertyChanged(nameof(ReceivedNewAddresses));
                break;
        }

        RaisePropertyChanged(nameof(HasNWPAppInterchangeDataToReceive));
    }

    /// <summary>
    /// Empties the list chosen by type, keeping the same list instance. A type with no case clears
    /// nothing, but still raises HasNWPAppInterchangeDataToReceive.
    /// </summary>
    public void ClearReceivedRecords(DataChangeTypes type)
    {
        switch (type)
        {
            case DataChangeTypes.MidweekMeetingAttendance:
                ReceivedMidweekMeetingAttendance.Clear();
                RaisePropertyChanged(nameof(ReceivedMidweekMeetingAttendance));
                break;

            case DataChangeTypes.WeekendMeetingAttendance:
                ReceivedWeekendMeetingAttendance.Clear();
                RaisePropertyChanged(nameof(ReceivedWeekendMeetingAttendance));
                break;

            case DataChangeTypes.PublisherReport:
                ReceivedPublisherReports.Clear();
                RaisePropertyChanged(nameof(ReceivedPublisherReports));
                break;

            case DataChangeTypes.PersonInformation:
                ReceivedPersonInformation.Clear();
                RaisePropertyChanged(nameof(ReceivedPersonInformation));
                break;

            case DataChangeTypes.EmergencyContact:
                ReceivedEmergencyContacts.Clear();
                RaisePropertyChanged(nameof(ReceivedEmergencyContacts));
                break;

            case DataChangeTypes.AwayPeriod:
                ReceivedAwayPeriods.Clear();
                RaisePropertyChanged(nameof(ReceivedAwayPeriods));
                break;

            case DataChangeTypes.RequestTerritory:
                ReceivedTerritoryRequests.Clear();
                RaisePropertyChanged(nameof(ReceivedTerritoryRequests));
                break;

            case DataChangeTypes.RequestLiterature:
                ReceivedLiteratureRequests.Clear();
                RaisePropertyChanged(nameof(ReceivedLiteratureRequests));
                break;

            case DataChangeTypes.RequestAuxiliaryPioneer:
                ReceivedAuxiliaryPioneerRequests.Clear();
                RaisePropertyChanged(nameof(ReceivedAuxiliaryPioneerRequests));
                break;

            case DataChangeTypes.RequestHospitality:
                ReceivedHospitalityRequests.Clear();
                RaisePropertyChanged(nameof(ReceivedHospitalityRequests));
                break;

            case DataChangeTypes.TerritoryNewAddress:
                ReceivedNewAddresses.Clear();
                RaisePropertyChanged(nameof(ReceivedNewAddresses));
                break;
        }

        RaisePropertyChanged(nameof(HasNWPAppInterchangeDataToReceive));
    }

    /// <summary>
    /// Each received-record list below raises its own name only when a different list instance is
    /// set. AddReceivedRecord and ClearReceivedRecords change the contents in place.
    /// </summary>
    public List<MeetingAttendanceRecord> ReceivedMidweekMeetingAttendance
    {
        set
        {
            if (this.attendanceRecordsToSync != value)
            {
                this.attendanceRecordsToSync = value;
                RaisePropertyChanged(nameof(ReceivedMidweekMeetingAttendance));
            }
        }
        get => this.attendanceRecordsToSync;
    }

    public List<MeetingAttendanceRecord> ReceivedWeekendMeetingAttendance
    {
        set
        {
            if (this.attendanceBuffer != value)
            {
                this.attendanceBuffer = value;
                RaisePropertyChanged(nameof(ReceivedWeekendMeetingAttendance));
            }
        }
        get => this.attendanceBuffer;
    }

    public List<PublisherReport> ReceivedPublisherReports
    {
        set
        {
            if (this.publisherReportsToSync != value)
            {
                this.publisherReportsToSync = value;
                RaisePropertyChanged(nameof(ReceivedPublisherReports));
            }
        }
        get => this.publisherReportsToSync;
    }

    public List<Person> ReceivedPersonInformation
    {
        set
        {
            if (this.personsToSync != value)
            {
                this.personsToSync = value;
                RaisePropertyChanged(nameof(ReceivedPersonInformation));
            }
        }
        get => this.personsToSync;
    }

    public List<EmergencyContact> ReceivedEmergencyContacts
    {
        set
        {
            if (this.emergencyContactsToSync != value)
            {
                this.emergencyContactsToSync = value;
                RaisePropertyChanged(nameof(ReceivedEmergencyContacts));
            }
        }
        get => this.emergencyContactsToSync;
    }

    public List<AwayPeriod> ReceivedAwayPeriods
    {
        set
        {
            if (this.awayPeriodsToSync != value)
            {
                this.awayPeriodsToSync = value;
                RaisePropertyChanged(nameof(ReceivedAwayPeriods));
            }
        }
        get => this.awayPeriodsToSync;
    }

    public List<TerritoryRequest> ReceivedTerritoryRequests
    {
        set
        {
            if (this.territoryRequests != value)
            {
                this.territoryRequests = value;
                RaisePropertyChanged(nameof(ReceivedTerritoryRequests));
            }
        }
        get => this.territoryRequests;
    }

    public List<LiteratureRequest> ReceivedLiteratureRequests
    {
        set
        {
            if (this.literatureRequestsToSync != value)
            {
                this.literatureRequestsToSync = value;
                RaisePropertyChanged(nameof(ReceivedLiteratureRequests));
            }
        }
        get => this.literatureRequestsToSync;
    }

    public List<AuxiliaryPioneerRequest> ReceivedAuxiliaryPioneerRequests
    {
        set
        {
            if (this.auxiliaryPioneerRequests != value)
            {
                this.auxiliaryPioneerRequests = value;
                RaisePropertyChanged(nameof(ReceivedAuxiliaryPioneerRequests));
            }
        }
        get => this.auxiliaryPioneerRequests;
    }

    public List<HospitalityRequest> ReceivedHospitalityRequests
    {
        set
        {
            if (this.hospitalityRequests != value)
            {
                this.hospitalityRequests = value;
                RaisePropertyChanged(nameof(ReceivedHospitalityRequests));
            }
        }
        get => this.hospitalityRequests;
    }

    public List<TerritoryAddress> ReceivedNewAddresses
    {
        set
        {
            if (this.territoryAddressesToSync != value)
            {
                this.territoryAddressesToSync = value;
                RaisePropertyChanged(nameof(ReceivedNewAddresses));
            }
        }
        get => this.territoryAddressesToSync;
    }
    #endregion
}
