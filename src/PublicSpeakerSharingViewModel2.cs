/*
 * Holds the state behind the public speaker sharing screen: the sharing connection status, the
 * country, region and circuit choices used to find a circuit, the congregations listed in the
 * selected circuit with their request counts, and edits to the selected congregation's address or
 * notes. The constructor links this instance to the main congregation view model, starts listening
 * to its changes and to the schedule's changes, and wires two dispatcher timers. Most setters
 * compare, store and then raise change notifications for the computed properties that read the new
 * value. Several setters also cause work: a country or region change saves the choice in the
 * settings and reloads circuits, and a non-null circuit selection starts JoinCircuitAsync.
 * Computed lists such as CircuitsList and PublicSpeakerCongregationsWithRequestCounts are rebuilt
 * as new lists on every read, so bindings only refresh when their names are raised.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using Google.Cloud.Firestore;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Newtonsoft.Json.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using PublicSpeakerSharing;


public sealed partial class PublicSpeakerSharingViewModel2 : ObservableObject
{
    

    #region Class Members


    /// <summary>
    /// Created with an initial and maximum count of one, so at most one caller can hold it at a
    /// time.
    /// </summary>
    private readonly SemaphoreSlim refreshLock = new SemaphoreSlim(1, 1);

    /// <summary>
    /// The main congregation view model; it supplies settings, circuits, speakers, assignments and
    /// user access to almost every member below.
    /// </summary>
    private readonly CongregationDataViewModel appContext;

    private readonly HashSet<PublicSpeakerSharingCollectionTypes> sharingAddedTypes = [];

    private readonly HashSet<PublicSpeakerSharingCollectionTypes> sharingRemovedTypes = [];

    private IReadOnlyList<(PublicSpeakerSharingCollectionTypes, string)> collectionTypeNames;

    private readonly Dictionary<string, DocumentSnapshot> documentSnapshotCache = [];

    /// <summary>
    /// No interval is set here; each tick calls ResumeSharingSync.
    /// </summary>
    private readonly DispatcherTimer refreshTimer = new();

    /// <summary>
    /// Ticks once a second into OnResendCountdownTick while it is running.
    /// </summary>
    private readonly DispatcherTimer pollTimer = new() { Interval = TimeSpan.FromSeconds(1) };

    private PublicSpeakerSharingService connection;

    private bool isBusy;

    private bool isPolling;

    private bool isRefreshingCircuits;

    private bool isCircuitsLoaded;

    private PublicSpeakerRequestItem editedRequest;

    private string? queuedStatusText = string.Empty;

    private string? queuedRegionText = string.Empty;

    private bool isSharingChanged;

    private CongregationSchedule congregationSchedule;

    private string? queuedCountryText = string.Empty;

    private SharingRegion? pendingOperation;

    private bool isCongregationAccessChecked;

    private bool isSpeakerListLoaded;

    private readonly HashSet<INotifyPropertyChanged> watchedSources = [];

    /// <summary>
    /// SHA-256 hex of this congregation's ID, fixed in the constructor; congregation entries whose
    /// ID equals it are this congregation's own entry.
    /// </summary>
    private readonly string congregationIdHash;

    private SharingRequestStates sharingStatus;

    private string errorText = string.Empty;

    private string countryCodeBackup;

    private PublicSpeakerCongregation selectedCongregation;

    private string cobeInformation;

    private string circuitNameFilter;

    private string detailsText = string.Empty;

    private bool isMyCircuitsOnly;

    private string congregationHint = string.Empty;

    private PublicSpeakerRequestStatuses? inlineStatusFilter;

    private readonly Dictionary<string, JObject> jsonDocumentCache = [];

    private bool isInlineSearchActive;

    private string requestMessageErrorText;

    private string addressText;

    private bool isActionPending;

    private PublicSpeakerRequestItem pendingDialogState;

    private List<SpeakerOutlines> requestedSpeakersAndOutlines;

    private List<DateTime> recentDates;

    private SpeakerOutlines selectedSpeakerOutlinePair;

    private Person selectedPerson;

    private Person selectedSpeaker;

    private Outline selectedOutline;

    private int selectedSpeakerIndex;

    private ObservableCollection<PublicSpeakerRequest2> sharingRows = [];

    private PublicSpeakerRequest2 selectedSharingRow;

    private int requestCount;

    private bool isDetailsOpen;

    private PublicSpeakerRequestItem detailsDialogState;

    private ObservableCollection<DisplayWeekendSchedule> weekendScheduleItems = [];

    private int publicTalkCount;

    private DateTime? lastRequestDate;

    private ObservableCollection<Person> personItems = [];

    private ObservableCollection<Outline> outlineItems = [];

    private bool isEditUnlocked;

    private string sortKey = string.Empty;

    private string filterText = string.Empty;

    private string labelText = string.Empty;

    private int selectedCircuitIndex;

    private readonly Dictionary<string, string> localizedLabels = [];

    private string newOutgoingRequestError = string.Empty;

    private PublicSpeakerRequestItem assignmentDialogState;

    private string logsTitle;

    private string logsFull;

    private string selectedRegionName;


    #endregion

    #region Constructor

    /// <summary>
    /// The order matters: appContext must be set before the hash and the schedule are read from it,
    /// and both subscriptions exist before the dependent-property handler first runs.
    /// </summary>
    public PublicSpeakerSharingViewModel2(CongregationDataViewModel mainWindowObj)
    {

        appContext = mainWindowObj;
        // Hashing the ID lets this congregation recognize its own entry without comparing against
        // the plain ID.
        congregationIdHash = EncryptionHelper.Sha256Hex(mainWindowObj.Congregation.ID);


        refreshTimer.Tick += delegate { ResumeSharingSync(); };
        pollTimer.Tick += OnResendCountdownTick;

        // Lets the main view model send this congregation's shared data through this instance.
        appContext.SendPublicSpeakerSharingData1 = SaveUpdatesAsync;

        // The schedule reference is kept so the same instance that received the subscription can
        // be found again; the schedule and the main view model share one change handler.
        congregationSchedule = appContext.CongregationSchedule;
        congregationSchedule.PropertyChanged += OnScheduleOrSettingsChanged;
        appContext.PropertyChanged += OnScheduleOrSettingsChanged;

        // Called directly with a null sender and null arguments rather than from an event.
        OnDependentPropertyChanged(null, null);
    }

    #endregion

    #region Properties

    #region Global



    /// <summary>
    /// The setter is private, so only this class changes the busy flag.
    /// </summary>
    public bool IsBusy
    {
        get => isBusy;
        private set
        {
            if (isBusy != value)
            {
                isBusy = value;
                RaisePropertyChanged(nameof(IsBusy));
                // Makes WPF re-evaluate CanExecute on bound commands, so buttons that depend on
                // the busy flag become enabled or disabled at once.
                CommandManager.InvalidateRequerySuggested();
            }
        }
    }

    public string CongregationIDHash => congregationIdHash;

    public SharingRequestStates SharingStatus
    {
        get => sharingStatus;
        set
        {
            if (sharingStatus != value)
            {
                sharingStatus = value;
                RaisePropertyChanged(nameof(SharingStatus));
            }
        }
    }

    #endregion

    #region Find

    public string ErrorMessage
    {
        get => errorText;
        set
        {
            if (errorText != value)
            {
                errorText = value;
                RaisePropertyChanged(nameof(ErrorMessage));
            }
        }
    }

    private bool loadingActive;
    public bool IsLoading
    {
        get => loadingActive;
        set
        {
            if (loadingActive != value)
            {
                loadingActive = value;
                RaisePropertyChanged(nameof(IsLoading));
            }
        }
    }

    private string connectingText;
    public string ConnectingMessage
    {
        get => connectingText;
        set
        {
            if (connectingText != value)
            {
                connectingText = value;
                RaisePropertyChanged(nameof(ConnectingMessage));
            }
        }
    }

    private bool showMyCircuitsOnly = true;
    /// <summary>
    /// Switching to all circuits clears the selected circuit and restores the last saved country
    /// and region, and each of those setters reloads circuits in turn. The block that selects the
    /// own circuit runs on every set to true, even when the flag did not change.
    /// </summary>
    public bool MyCircuitsSelected
    {
        get => showMyCircuitsOnly;
        set
        {
            if (showMyCircuitsOnly != value)
            {
                showMyCircuitsOnly = value;
                RaisePropertyChanged(nameof(MyCircuitsSelected));

                // Clearing first means turning the flag back on always goes through the
                // own-circuit lookup below.
                SelectedCircuit = null;
                if (!value)
                {
                    if (!string.IsNullOrWhiteSpace(appContext.Settings.LastCountryCode))
                    {
                        SelectedCountryCode = appContext.Settings.LastCountryCode;
                    }

                    if (!string.IsNullOrWhiteSpace(appContext.Settings.LastRegionCode))
                    {
                        SelectedRegionCode = appContext.Settings.LastRegionCode;
                    }
                }
            }

            if (value)
            {
                // The lookup first matches the schedule's circuit ID in MyCircuitsList. If that
                // fails, it takes the name of that circuit from the full circuit list and matches
                // it by trimmed name, ignoring case. For example, " North 3 " matches an entry
                // named "north 3". If neither matches, SelectedCircuit stays null.
                if (SelectedCircuit is null)
                {
                    var circuitName = appContext.CircuitsList.FirstOrDefault(x => string.Equals(x.ID, appContext.CongregationSchedule.CircuitID, StringComparison.OrdinalIgnoreCase))?.Name;

                    SelectedCircuit = MyCircuitsList.FirstOrDefault(x => string.Equals(x.ID, appContext.CongregationSchedule.CircuitID, StringComparison.OrdinalIgnoreCase)) ?? MyCircuitsList.FirstOrDefault(x => !string.IsNullOrWhiteSpace(circuitName) && string.Equals(x.Name?.Trim(), circuitName.Trim(), StringComparison.OrdinalIgnoreCase));
                }
            }
        }
    }

    /// <summary>
    /// The schedule's circuit and the circuits this congregation asked to join or was approved in,
    /// with the schedule's circuit first and then the circuits where it is primary.
    /// </summary>
    public List<Circuit> MyCircuitsList => appContext.CircuitsList.Where(IsCircuitRelevant).OrderByDescending(IsCurrentCircuit).ThenByDescending(DelegateCache.Instance.IsPrimaryCircuit).ToList();

    private string countryCode = string.Empty;
    /// <summary>
    /// Raises the region-dependent properties as well, because ShowRegions, Regions and
    /// ShowCreateMyCircuit all read the country. It also saves the code as the last country used.
    /// </summary>
    public string SelectedCountryCode
    {
        get => countryCode;
        set
        {
            if (countryCode != value)
            {
                countryCode = value;
                RaisePropertyChanged(nameof(SelectedCountryCode));
                RaisePropertyChanged(nameof(SelectedRegionCode));
                RaisePropertyChanged(nameof(ShowRegions));
                RaisePropertyChanged(nameof(ShowCreateMyCircuit));
                RaisePropertyChanged(nameof(Regions));

                appContext.Settings.LastCountryCode = SelectedCountryCode;

                // "US" is the only country where ShowRegions is true, so a circuit list is not
                // fetched until a region is chosen. The existing lists are emptied in place.
                if (value == "US")
                {
                    PublicSpeakerCongregations.Clear();
                    Circuits.Clear();

                    // The collections were cleared in place and not replaced, so their setters did
                    // not run, and every dependent name is raised here by hand.
                    RaisePropertyChanged("PublicSpeakerSharingCongregationsFilteredList");
                    RaisePropertyChanged("LocalCircuitsList");
                    RaisePropertyChanged(nameof(Circuits));
                    RaisePropertyChanged(nameof(CircuitsList));
                    RaisePropertyChanged("ShowNoCircuitsPanel");
                    RaisePropertyChanged("ShowNoCircuitsFoundPanel");
                }
                else
                {
                    // The region is cleared before the load. The region setter skips the load for
                    // blank text, so only one GetCircuitsInCountry call happens.
                    SelectedRegionCode = string.Empty;
                    GetCircuitsInCountry();
                }
            }
        }
    }

    public bool ShowRegions => SelectedCountryCode == "US";

    private string regionCode;
    /// <summary>
    /// Every change is saved to the settings, including blank text, but circuits are only reloaded
    /// for a non-blank region.
    /// </summary>
    public string SelectedRegionCode
    {
        get => regionCode;
        set
        {
            if (regionCode != value)
            {
                regionCode = value;
                RaisePropertyChanged("LocalCircuitsList");
                RaisePropertyChanged(nameof(ShowCreateMyCircuit));

                appContext.Settings.LastRegionCode = SelectedRegionCode;

                if (!string.IsNullOrWhiteSpace(value))
                {
                    GetCircuitsInCountry();
                }
            }
        }
    }

    /// <summary>
    /// Rebuilt on every read from the application's region list, keeping the regions that pass
    /// IsCountryCodeMatch, sorted by name.
    /// </summary>
    public List<RegionInfo2> Regions => appContext.UI.Regions.Where(IsCountryCodeMatch).OrderBy(a => a.Name).ToList();



    private List<Circuit> circuits = [];
    public List<Circuit> Circuits
    {
        get => circuits;
        set
        {
            // Only a different list instance raises notifications; items changed inside the same
            // list do not.
            if (circuits != value)
            {
                circuits = value;
                RaisePropertyChanged(nameof(Circuits));
                RaisePropertyChanged(nameof(CircuitsList));
                RaisePropertyChanged("ShowNoCircuitsPanel");
            }
        }
    }

    /// <summary>
    /// True when the schedule's circuit has no name, or when no loaded circuit has the same trimmed
    /// name, ignoring case. For example, if the own circuit is "East 2" and Circuits holds only
    /// "East 1", the create option is shown.
    /// </summary>
    public bool ShowCreateMyCircuit
    {
        get
        {
            var myCircuitName = appContext.CircuitsList.FirstOrDefault(a => a.ID == appContext.CongregationSchedule.CircuitID)?.Name;

            return string.IsNullOrWhiteSpace(myCircuitName) || !Circuits.Any(a => a.Name != null && string.Equals(a.Name.Trim(), myCircuitName.Trim(), StringComparison.CurrentCultureIgnoreCase));
        }
    }

    /// <summary>
    /// Own circuit first, then by status, then by the second, first and third parts of the split
    /// code, with the full name as final tie-break.
    /// </summary>
    public List<Circuit> CircuitsList => Circuits.OrderByDescending(a => a.ID == appContext.CongregationSchedule.CircuitID).ThenByDescending(a => a.Status).ThenBy(DelegateCache.Instance.GetCircuitLocality).ThenBy(a => HelperMethods.SplitCodeIntoParts(a.Name).Item1).ThenBy(a => HelperMethods.SplitCodeIntoParts(a.Name).Item3).ThenBy(a => a.Name).ToList();



    private Circuit circuitSelection;
    public Circuit SelectedCircuit
    {
        get => circuitSelection;
        set
        {
            // Setting null only clears the selection. Any other circuit starts JoinCircuitAsync,
            // called without await, so the setter returns before that call finishes.
            if (circuitSelection != value)
            {
                circuitSelection = value;
                RaisePropertyChanged(nameof(SelectedCircuit));
                RaisePropertyChanged(nameof(IsCircuitSelected));

                if (value is not null)
                {
                    JoinCircuitAsync(value);
                }
            }
        }
    }

    public bool IsCircuitSelected => SelectedCircuit is not null;

    /// <summary>
    /// Shown only while connected when this congregation has no entry in the circuit's list and the
    /// list has at least one primary congregation.
    /// </summary>
    public bool ShowCircuitDeleteAction => SelectedCircuit is not null && SharingStatus == SharingRequestStates.Connected && !PublicSpeakerCongregations.Any(a => a.ID == CongregationIDHash) && PublicSpeakerCongregations.Any(a => a.Type == CircuitSharedTypes.Primary);

    /// <summary>
    /// Requires this congregation's own entry to be approved. The delete action needs that entry to
    /// be absent, so the two actions are never shown together.
    /// </summary>
    public bool ShowCircuitLeaveAction => SelectedCircuit is not null && SharingStatus == SharingRequestStates.Connected && PublicSpeakerCongregations.Any(a => a.ID == CongregationIDHash && a.Status == CircuitSharedCongregationStatuses.Approved) && !ShowCircuitDeleteAction;

    /// <summary>
    /// Both actions are computed and have no setter that raises them. The
    /// PublicSpeakerCongregations setter calls this, and other changes to the selected circuit or
    /// the status must call it as well.
    /// </summary>
    public void NotifyAdministrationChanged()
    {
        RaisePropertyChanged(nameof(ShowCircuitLeaveAction));
        RaisePropertyChanged(nameof(ShowCircuitDeleteAction));
    }

    #endregion

    #region My Circuit Management

    /// <summary>
    /// Both the public talk scheduling view and the sharing view must have Edit access; read access
    /// to either one is not enough.
    /// </summary>
    public bool HasPublicSpeakerSharingEditAccess => appContext.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit && appContext.UserAccess.PublicSpeakerSharingAccess == ViewAccessTypes.Edit;

    /// <summary>
    /// Adds a program status check to the access check: once the program status is Expired,
    /// administration is locked even with full access.
    /// </summary>
    public bool CanEditSharingAdministration => HasPublicSpeakerSharingEditAccess && appContext.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired;

    /// <summary>
    /// Lists only the circuits that DelegateCache.Instance.IsCircuitApproved accepts.
    /// </summary>
    public IEnumerable<Circuit> AdministrationCircuits => appContext.CircuitsList.Where(DelegateCache.Instance.IsCircuitApproved);

    /// <summary>
    /// Reads and writes go through the schedule's circuit ID. The setter raises no notification
    /// itself, and a refused or cancelled change leaves the ID as it was.
    /// </summary>
    public string AdministrationCircuitID
    {
        get => appContext.CongregationSchedule.CircuitID;
        set
        {
            // Ignores null, the current value, users without edit rights and IDs not in
            // MyCircuitsList, all before the dialog would open.
            if (value is not null && value != AdministrationCircuitID && CanEditSharingAdministration && MyCircuitsList.Any(a => a.ID == value))
            {

                // ShowDialog returns a nullable bool, and a null result counts as No. The dialog
                // is modal and owned by the main window.
                var result = new NoticeDialog(appContext.ProgramUI.AreYouSure, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                if (result ?? false)
                {
                    // LoadNewCircuit receives the circuit as Primary; no confirmation means
                    // nothing is loaded.
                    LoadNewCircuit(value, CircuitSharedTypes.Primary, null, null, true);
                }


            }
        }
    }



    private ObservableCollection<PublicSpeakerCongregation> speakerCongregationItems = [];
    /// <summary>
    /// Replacing the collection refreshes the admin actions and recomputes the app-wide
    /// pending-approval warning.
    /// </summary>
    public ObservableCollection<PublicSpeakerCongregation> PublicSpeakerCongregations
    {
        get => speakerCongregationItems;
        set
        {
            if (speakerCongregationItems != value)
            {
                speakerCongregationItems = value;
                RaisePropertyChanged("PublicSpeakerSharingCongregationsFilteredList");
                RaisePropertyChanged("LocalCircuitsList");
                NotifyAdministrationChanged();

                // The app-wide warning reflects whether any listed congregation waits for
                // approval; a null collection turns it off.
                if (value is not null && PublicSpeakerCongregations.Any(a => a.Status == CircuitSharedCongregationStatuses.Requested))
                {
                    appContext.ShowPublicSpeakerSharingCongregationsWarning = true;
                }
                else
                {
                    appContext.ShowPublicSpeakerSharingCongregationsWarning = false;
                }
            }
        }
    }

    /// <summary>
    /// Approved congregations come first, then primary ones, then the list is sorted by circuit
    /// name and congregation name.
    /// </summary>
    public List<PublicSpeakerCongregation> PublicSpeakerCongregationsOrdered => PublicSpeakerCongregations.OrderByDescending(a => a.Status == CircuitSharedCongregationStatuses.Approved).ThenByDescending(a => a.Type == CircuitSharedTypes.Primary).ThenBy(a => a.CircuitName).ThenBy(a => a.Name).ToList();

    private string inlineSearchText = string.Empty;
    /// <summary>
    /// Returns early on equal text, so retyping the same value does not rebuild the filtered list.
    /// </summary>
    public string InlineCongregationSearchText
    {
        get => inlineSearchText;
        set
        {
            if (inlineSearchText == value)
            {
                return;
            }

            inlineSearchText = value;
            RaisePropertyChanged(nameof(InlineCongregationSearchText));
            RaisePropertyChanged(nameof(PublicSpeakerCongregationsWithRequestCounts));
        }
    }

    /// <summary>
    /// Filters by trimmed search text against congregation or circuit name, ignoring case; blank
    /// text shows all. Each entry carries its request counts and reminder date (BuildRequestCountEntry).
    /// </summary>
    public List<KeyValuePair<PublicSpeakerCongregation, Tuple<int, int, DateTime?>>> PublicSpeakerCongregationsWithRequestCounts => PublicSpeakerCongregationsOrdered.Where(a => string.IsNullOrWhiteSpace(InlineCongregationSearchText) || (a.Name?.IndexOf(InlineCongregationSearchText.Trim(), StringComparison.CurrentCultureIgnoreCase) >= 0 || a.CircuitName?.IndexOf(InlineCongregationSearchText.Trim(), StringComparison.CurrentCultureIgnoreCase) >= 0)).Select(BuildRequestCountEntry).ToList();






    /// <summary>
    /// Returns an empty list when administration is not allowed or the selected circuit is not
    /// approved. For another congregation, the speakers come from the shared speaker list by
    /// congregation ID; for this congregation, they come from a copy of its away speakers list.
    /// </summary>
    public List<Person> SelectedSharingCongregationSpeakers
    {
        get
        {
            if (!CanEditSharingAdministration2() || SelectedCircuit.Status != CircuitSharedCongregationStatuses.Approved)
            {
                return [];
            }
            if (SelectedPublicSpeakerCongregation.ID != CongregationIDHash)
            {
                return appContext.PublicSpeakers.Where(a => a.CongregationID == SelectedPublicSpeakerCongregation.ID).ToList();
            }
            else
            {
                return appContext.AwayPublicSpeakersList.ToList();
            }
        }
    }

    /// <summary>
    /// Pairs each speaker with the date of their latest public talk dated today or earlier, or with
    /// null if there is none. An assignment counts when it matches the speaker's person or ID, and
    /// its congregation ID either equals the speaker's congregation ID or hashes to it. For
    /// example, an assignment stored with the plain ID "C1" matches a speaker whose congregation ID
    /// is the SHA-256 hex of "C1".
    /// </summary>
    public List<KeyValuePair<Person, DateTime?>> SelectedSharingCongregationSpeakersWithRecent => SelectedSharingCongregationSpeakers.Select(a => new KeyValuePair<Person, DateTime?>(a, appContext.AssignmentsList.Where(e => e.Type == AssignmentTypes.PublicTalk && e.Date.Date <= DateTime.Today && a.MatchesPersonIDOrID(e.UserID) && (e.PublicSpeakerCongregationID == a.CongregationID || (!string.IsNullOrEmpty(e.PublicSpeakerCongregationID) && EncryptionHelper.Sha256Hex(e.PublicSpeakerCongregationID) == a.CongregationID))).OrderByDescending(x => x.Date).Select(x => (DateTime?)x.Date).FirstOrDefault())).ToList();






    /// <summary>
    /// Returns null under the same conditions that give an empty speaker list. Another
    /// congregation's details are the entry found in the main view model's list, or null if none is
    /// found.
    /// </summary>
    public PublicSpeakerCongregation SelectedSharingCongregationDetails
    {
        get
        {
            if (!CanEditSharingAdministration2() || SelectedCircuit.Status != CircuitSharedCongregationStatuses.Approved)
            {
                return null;
            }
            if (SelectedPublicSpeakerCongregation.ID != CongregationIDHash)
            {
                return appContext.PublicSpeakerCongregations.FirstOrDefault(a => a.ID == SelectedPublicSpeakerCongregation.ID);
            }

            // This congregation's details are rebuilt on every read through a Newtonsoft JSON
            // round trip into a new PublicSpeakerCongregation. Its ID is set to the hash so it
            // matches the other entries.
            var congregation = JObject.FromObject(HelperMethods.CreatePublicSpeakerCongregation(appContext)).ToObject<PublicSpeakerCongregation>();
            congregation.ID = CongregationIDHash;
            return congregation;
        }
    }

    public bool CanEditSelectedSharingCongregationDetails => CanEditSharingAdministration2() && SelectedSharingCongregationDetails != null;

    /// <summary>
    /// Editing this congregation's own address also needs Edit access to congregation
    /// administration. Other congregations need only the details rights.
    /// </summary>
    public bool CanEditSelectedSharingCongregationAddress => CanEditSelectedSharingCongregationDetails && (SelectedPublicSpeakerCongregation.ID != CongregationIDHash || appContext.UserAccess.CongregationAdministration == ViewAccessTypes.Edit);

    /// <summary>
    /// Returns true only when a value was written. It fails on missing rights, on an address edit
    /// without address rights, and on a null congregation.
    /// </summary>
    public bool TrySaveCongregationDetail(PublicSpeakerCongregation congregation, bool isAddress, string text)
    {

        if (!CanEditSelectedSharingCongregationDetails || (isAddress && !CanEditSelectedSharingCongregationAddress) || congregation is null)
        {
            return false;
        }
        // Both the passed entry and the selected entry must be this congregation's own. Its
        // details object is rebuilt on each read, so the text is written to the stored
        // congregation address or to the schedule's public talk notes, not to that copy.
        if (congregation.ID == CongregationIDHash && SelectedPublicSpeakerCongregation.ID == CongregationIDHash)
        {
            if (isAddress)
            {
                appContext.Congregation.KingdomHallAddress = text;
            }
            else
            {
                appContext.CongregationSchedule.PublicTalkNotes = text;
            }

            RaisePropertyChanged("PublicSpeakerSharingPermissionsList");

            return true;
        }

        // For other congregations, the passed object must equal the details for the current
        // selection, which is the entry from the main list, so the edit lands on that entry.
        if (congregation != SelectedSharingCongregationDetails)
        {
            return false;
        }

        if (isAddress)
        {
            congregation.KingdomHallAddress = text;
        }
        else
        {
            congregation.Notes = text;
        }

        // Only edits to another congregation's entry are marked as changed requests here; the
        // own-congregation branch returns before this point.
        appContext.MarkRequestsChanged();
        RaisePropertyChanged("PublicSpeakerSharingPermissionsList");

        return true;
    }
    #endregion

    #endregion


}
