/*
 * View model for a public speaker sharing screen. It holds the current country, region and circuit
 * choices, the congregation and circuit lists shown for them, and whether sharing is enabled. It
 * also builds sorted and filtered views of those lists. Changing a country or region saves the
 * choice to the app settings and starts `ReceiveRequestsAsync` without awaiting it. Choosing a
 * circuit sets its primary or shared type and starts `SetCircuitSharingAsync`. Changing which
 * circuit is the congregation's primary one writes `CongregationSchedule.CircuitID`, but only
 * after the user confirms a `NoticeDialog`. Most state is read from and written back to the shared
 * `CongregationDataViewModel` passed to the constructor.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace PublicSpeakerSharing;

public sealed partial class PublicSpeakerSharingViewModel : MicroMvvm.ObservableObject
{
    private string originalMessage = string.Empty;
    private string inlineMessage = string.Empty;
    /// <summary>
    /// Maps a key to extra detail text. The `ErrorMessage` setter appends the detail whenever an
    /// incoming message contains the key.
    /// </summary>
    private readonly System.Collections.Concurrent.ConcurrentDictionary<string, string> errorMessagesByKey = new System.Collections.Concurrent.ConcurrentDictionary<string, string>();
    private string errorTitle;
    private bool hasChanges;
    private PublicSpeakerRequest editingOutgoingRequest;
    private bool isListenerActive;
    private string errorText = string.Empty;
    private bool loadingInProgress;
    private string connectingText;
    private bool showMyCircuits = true;
    private string selectedCountry = string.Empty;
    private string selectedRegion;
    private List<Circuit> circuitItems = new List<Circuit>();
    private Circuit chosenCircuit;
    private CircuitSharedTypes sharedCircuitType = CircuitSharedTypes.Primary;
    private CircuitSharedTypes myCircuitType;
    private ObservableCollection<PublicSpeakerCongregation> congregationItems = new ObservableCollection<PublicSpeakerCongregation>();
    private string congregationSearchText = string.Empty;
    private PublicSpeakerCongregation messageCongregation;
    private string sharingCode;
    private string sharingCongregationName;
    private string newMessageText = string.Empty;
    private bool initialRequestsLoaded;
    private string verificationCode = string.Empty;
    private Google.Cloud.Firestore.FirestoreChangeListener listener;
    private bool isBusy;
    private PublicSpeakerRequestStatuses? requestStatusFilter;
    private string requestSearchText;
    private PublicSpeakerRequest pendingRequest;
    private List<SpeakerRecord> speakerRecords;
    private List<DateTime> availableDates;
    private SpeakerRecord selectedSpeakerRecord;
    private Person selectedSpeaker;
    private Person requestedSpeaker;
    private Outline selectedOutline;
    private int requestCount;
    private ObservableCollection<PublicSpeakerRequestApproval> requestApprovals = new ObservableCollection<PublicSpeakerRequestApproval>();
    private PublicSpeakerRequestApproval selectedApproval;
    private int approvalCount;
    private ObservableCollection<DisplayWeekendSchedule> weekendSchedules = new ObservableCollection<DisplayWeekendSchedule>();
    private PublicSpeakerCongregation requestCongregation;
    private ObservableCollection<Person> speakers = new ObservableCollection<Person>();
    private ObservableCollection<Outline> outlineItems = new ObservableCollection<Outline>();
    private bool approvalsLoaded;
    private PublicSpeakerRequest selectedRequest;
    private int requestIndex;
    private DateTime? lastSharedDate;
    private string statusText;
    private string infoText;
    private string detailText;

    /// <summary>
    /// The initial `SharingStatus` comes only from the schedule's enabled flag. The failure
    /// callback is wired to `SetError` only when a connector already exists.
    /// </summary>
    public PublicSpeakerSharingViewModel(CongregationDataViewModel context)
    {
        appContext = context;
        ConnectingMessage = appContext.ProgramUI.PublicSpeakerSharingWaitingForCongregationSharing;

        SharingStatus = appContext.CongregationSchedule.PublicSpeakerSharingEnabled ? SharingRequestStates.Enabled : SharingRequestStates.Disabled;

        if (appContext.PublicSpeakerSharingConnector != null)
        {
            // Plain assignment, so this replaces any handler attached earlier instead of adding
            // another one.
            appContext.PublicSpeakerSharingConnector.FailureReported = SetError;
        }
    }
    private readonly CongregationDataViewModel appContext;
    private SharingRequestStates sharingStatus;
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

    /// <summary>
    /// Before storing the text, the setter appends the mapped detail for each key it contains,
    /// unless that detail is already present. Example: with the map {"E1": "Check network"},
    /// setting "E1 failed" stores "E1 failed" plus a newline plus "Check network". Setting that
    /// combined text again adds nothing and raises no notification. A null value skips the loop and
    /// is stored as it is.
    /// </summary>
    public string ErrorMessage
    {
        get => errorText;
        set
        {
            foreach (KeyValuePair<string, string> error in errorMessagesByKey)
            {
                if (value != null
                    && value.Contains(error.Key)
                    && !value.Contains(error.Value))
                {
                    value = value + Environment.NewLine + error.Value;
                }
            }

            if (errorText != value)
            {
                errorText = value;
                RaisePropertyChanged(nameof(ErrorMessage));
            }
        }
    }

    public bool IsLoading
    {
        get => loadingInProgress;
        set
        {
            if (loadingInProgress != value)
            {
                loadingInProgress = value;
                RaisePropertyChanged(nameof(IsLoading));
            }
        }
    }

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

    public bool MyCircuitsSelected
    {
        get => showMyCircuits;
        set
        {
            if (showMyCircuits != value)
            {
                showMyCircuits = value;
                RaisePropertyChanged(nameof(MyCircuitsSelected));

                // The selection is cleared in both directions, so a circuit from the previous list
                // is not kept. Setting null skips the circuit type and sharing calls in
                // `SelectedCircuit`.
                SelectedCircuit = null;

                if (!value)
                {
                    // The country is restored before the region because the country setter may
                    // reset the region to empty.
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
        }
    }

    /// <summary>
    /// Keeps shared circuits only. Approved circuits come first, and within each group the
    /// congregation's own circuit comes first; sorting a bool descending puts true before false.
    /// </summary>
    public List<Circuit> MyCircuitsList => appContext.CircuitsList
        .Where(a => a.Shared)
        .OrderByDescending(a => a.Status == CircuitSharedCongregationStatuses.Approved)
        .ThenByDescending(a => a.ID == appContext.CongregationSchedule.CircuitID)
        .ToList();

    /// <summary>
    /// Besides itself, this setter notifies the region, sort, region-visibility and circuit-list
    /// bindings that depend on the country.
    /// </summary>
    public string SelectedCountryCode
    {
        get => selectedCountry;
        set
        {
            if (selectedCountry != value)
            {
                selectedCountry = value;
                RaisePropertyChanged(nameof(SelectedCountryCode));
                RaisePropertyChanged(nameof(SelectedRegionCode));
                RaisePropertyChanged(nameof(ShowRegions));
                RaisePropertyChanged(nameof(SelectedSortCode));
                RaisePropertyChanged(nameof(CircuitsList));

                appContext.Settings.LastCountryCode = SelectedCountryCode;

                // For this country code, `ShowRegions` becomes true. The lists are emptied and no
                // loading starts. Loading waits until `SelectedRegionCode` receives a non-empty
                // code.
                if (value == Globals.CountryCode)
                {
                    // The lists are cleared in place instead of replaced, so the derived ordered
                    // lists and `MyCircuitsList` must be notified explicitly. `Circuits` is a
                    // plain `List`, which raises no events of its own.
                    PublicSpeakerCongregations.Clear();
                    Circuits.Clear();
                    RaisePropertyChanged(nameof(PublicSpeakerCongregations));
                    RaisePropertyChanged(nameof(PublicSpeakerCongregationsOrdered));
                    RaisePropertyChanged(nameof(Circuits));
                    RaisePropertyChanged(nameof(CircuitsList));
                    RaisePropertyChanged(nameof(MyCircuitsList));

                    return;
                }

                // For any other country, the region is reset to empty, which saves the empty value
                // and does not load. After that, a single load is started.
                SelectedRegionCode = string.Empty;
                ReceiveRequestsAsync();
            }
        }
    }

    public bool ShowRegions => SelectedCountryCode == Globals.CountryCode;

    /// <summary>
    /// Every change is saved to settings, including an empty value. Loading starts only for a
    /// non-blank code.
    /// </summary>
    public string SelectedRegionCode
    {
        get => selectedRegion;
        set
        {
            if (selectedRegion != value)
            {
                selectedRegion = value;
                RaisePropertyChanged(nameof(SelectedRegionCode));
                RaisePropertyChanged(nameof(SelectedSortCode));

                appContext.Settings.LastRegionCode = SelectedRegionCode;

                if (!string.IsNullOrWhiteSpace(value))
                {
                    ReceiveRequestsAsync();
                }
            }
        }
    }

    /// <summary>
    /// Uses `MatchesSelectedCountry` as the filter and sorts the result by region name.
    /// </summary>
    public List<RegionInfo2> Regions => appContext.UI.Regions.Where(MatchesSelectedCountry).OrderBy(a => a.Name).ToList();

    /// <summary>
    /// The setter compares references, so changing the existing list in place raises no
    /// notifications.
    /// </summary>
    public List<Circuit> Circuits
    {
        get => circuitItems;
        set
        {
            if (circuitItems != value)
            {
                circuitItems = value;
                RaisePropertyChanged(nameof(Circuits));
                RaisePropertyChanged(nameof(CircuitsList));
                RaisePropertyChanged(nameof(MyCircuitsList));
            }
        }
    }

    /// <summary>
    /// Circuits for which `IsCongregationCircuit` is true come first. Then comes `Status` in
    /// descending enum order, then congregation name and circuit name. The last keys use parts 3
    /// and 4 from `SplitCodeIntoParts` of the circuit name.
    /// </summary>
    public List<Circuit> CircuitsList => Circuits
        .OrderByDescending(IsCongregationCircuit)
        .ThenByDescending(a => a.Status)
        .ThenBy(a => a.CongregationName)
        .ThenBy(a => a.Name)
        .ThenBy(a => HelperMethods.SplitCodeIntoParts(a.Name).Item3)
        .ThenBy(a => HelperMethods.SplitCodeIntoParts(a.Name).Item4)
        .ToList();

    public Circuit SelectedCircuit
    {
        get => chosenCircuit;
        set
        {
            if (chosenCircuit != value)
            {
                // The field must be set before the type is chosen below, because the
                // `SelectedMyCircuitType` setter reads `SelectedCircuit.ID`.
                chosenCircuit = value;
                RaisePropertyChanged(nameof(SelectedCircuit));
                RaisePropertyChanged(nameof(IsCircuitSelected));
                if (value != null)
                {
                    // This path never shows a dialog. If the IDs match, Primary is requested; the
                    // setter skips its first two branches and falls into the third. If they
                    // differ, Shared is requested and again only the third branch applies, so the
                    // field is just set.
                    SelectedMyCircuitType = value.ID == appContext.CongregationSchedule.CircuitID ? CircuitSharedTypes.Primary : CircuitSharedTypes.Shared;
                    SetCircuitSharingAsync(value, false);
                }
            }
        }
    }

    public bool IsCircuitSelected => SelectedCircuit != null;

    /// <summary>
    /// Delete is offered only when the congregation is connected and is the sole approved member of
    /// the circuit. For example, with one approved congregation that is this one, Delete is true.
    /// </summary>
    public bool ShowCircuitDeleteAction => SelectedCircuit != null
                                           && SharingStatus == SharingRequestStates.Connected
                                           && PublicSpeakerCongregations.Count(a => a.Status == CircuitSharedCongregationStatuses.Approved) == 1
                                           && PublicSpeakerCongregations.Any(a => a.ID == appContext.Congregation.ID && a.Status == CircuitSharedCongregationStatuses.Approved);

    /// <summary>
    /// Leave is offered when this congregation is approved but Delete is not offered, meaning other
    /// approved congregations exist. The two actions are therefore never shown together.
    /// </summary>
    public bool ShowCircuitLeaveAction => SelectedCircuit != null
                                          && SharingStatus == SharingRequestStates.Connected
                                          && PublicSpeakerCongregations.Any(a => a.ID == appContext.Congregation.ID && a.Status == CircuitSharedCongregationStatuses.Approved)
                                          && !ShowCircuitDeleteAction;

    /// <summary>
    /// The `SharingStatus` and `PublicSpeakerCongregations` setters do not raise these two computed
    /// properties, so callers raise them here after those inputs change.
    /// </summary>
    public void RefreshCircuitActions()
    {
        RaisePropertyChanged(nameof(ShowCircuitDeleteAction));
        RaisePropertyChanged(nameof(ShowCircuitLeaveAction));
    }

    public CircuitSharedTypes SelectedCircuitType
    {
        get => sharedCircuitType;
        set
        {
            if (sharedCircuitType != value)
            {
                sharedCircuitType = value;
                RaisePropertyChanged(nameof(SelectedCircuitType));
            }
        }
    }

    /// <summary>
    /// Editing needs two things: the program status is not `Information`, and the user has Edit
    /// access to public talk scheduling.
    /// </summary>
    public bool CanEditSharingAdministration => appContext.RegistrationProcessor.ProgramStatus is not ProgramStatuses.Information
                                                && appContext.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;

    /// <summary>
    /// Blank or unchanged IDs are ignored. A new ID is applied only if editing is allowed, the
    /// circuit is in `MyCircuitsList`, and the user confirms the dialog.
    /// </summary>
    public string AdministrationCircuitID
    {
        get => appContext.CongregationSchedule.CircuitID;
        set
        {
            string newCircuitID = value;

            if (string.IsNullOrWhiteSpace(newCircuitID)
                || newCircuitID == appContext.CongregationSchedule.CircuitID)
            {
                return;
            }

            if (CanEditSharingAdministration && MyCircuitsList.Any(a => a.ID == newCircuitID))
            {
                var dialog = new NoticeDialog { Owner = Application.Current.MainWindow, DataContext = this };

                if (dialog.ShowDialog() == true)
                {
                    appContext.CongregationSchedule.CircuitID = newCircuitID;
                    // The field is written directly, not through `SelectedMyCircuitType`, so that
                    // setter's own confirmation dialog does not run a second time. The type is
                    // Primary only when the new ID is the currently selected circuit.
                    myCircuitType = newCircuitID == SelectedCircuit?.ID ? CircuitSharedTypes.Primary : CircuitSharedTypes.Shared;
                    RaisePropertyChanged(nameof(SelectedMyCircuitType));
                    RaisePropertyChanged(nameof(SharedCircuitsCounts));
                }
            }
            // Raised even when nothing changed, so a bound selector snaps back to the stored ID
            // after a declined dialog or a rejected value.
            RaisePropertyChanged(nameof(AdministrationCircuitID));
        }
    }

    /// <summary>
    /// `SelectedCircuit` must be non-null whenever the value differs, since its ID is read. Two
    /// changes need a confirmed dialog: making a non-primary circuit Primary, and making the
    /// current primary circuit Shared. Every other change is stored directly.
    /// </summary>
    public CircuitSharedTypes SelectedMyCircuitType
    {
        get => myCircuitType;
        set
        {
            if (myCircuitType != value)
            {
                // The dialog is inside the condition, so `&&` shows it only when the first two
                // tests hold. A declined dialog also fails the third branch's test, so the field
                // stays as it was.
                if (value == CircuitSharedTypes.Primary
                    && SelectedCircuit.ID != appContext.CongregationSchedule.CircuitID
                    && new NoticeDialog { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                {
                    myCircuitType = value;
                    appContext.CongregationSchedule.CircuitID = SelectedCircuit.ID;
                    RaisePropertyChanged(nameof(SharedCircuitsCounts));
                }
                else if (value == CircuitSharedTypes.Shared
                    && SelectedCircuit.ID == appContext.CongregationSchedule.CircuitID
                    && new NoticeDialog { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                {
                    myCircuitType = value;
                    // Turning the primary circuit into a shared one leaves the congregation with
                    // an empty primary circuit ID.
                    appContext.CongregationSchedule.CircuitID = string.Empty;
                    RaisePropertyChanged(nameof(SharedCircuitsCounts));
                }
                else if (!(value == CircuitSharedTypes.Primary && SelectedCircuit.ID != appContext.CongregationSchedule.CircuitID)
                    && !(value == CircuitSharedTypes.Shared && SelectedCircuit.ID == appContext.CongregationSchedule.CircuitID))
                {
                    myCircuitType = value;
                }
            }
            // Always raised, so the UI returns to the stored type after a declined dialog.
            RaisePropertyChanged(nameof(SelectedMyCircuitType));
        }
    }

    public ObservableCollection<PublicSpeakerCongregation> PublicSpeakerCongregations
    {
        get => congregationItems;
        set
        {
            if (congregationItems != value)
            {
                congregationItems = value;
                RaisePropertyChanged(nameof(PublicSpeakerCongregations));
                RaisePropertyChanged(nameof(PublicSpeakerCongregationsOrdered));

                // The app-wide warning is recomputed only when the collection is replaced through
                // this setter. It is true when any congregation has the Requested status.
                if (value != null
                    && value.Any(a => a.Status == CircuitSharedCongregationStatuses.Requested))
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
    /// Approved congregations come first, then Requested ones, then the rest. Each group is sorted
    /// by circuit name and then by congregation name.
    /// </summary>
    public List<PublicSpeakerCongregation> PublicSpeakerCongregationsOrdered => PublicSpeakerCongregations
        .OrderByDescending(a => a.Status == CircuitSharedCongregationStatuses.Approved)
        .ThenByDescending(a => a.Status == CircuitSharedCongregationStatuses.Requested)
        .ThenBy(a => a.CircuitName)
        .ThenBy(a => a.Name)
        .ToList();

    public string InlineCongregationSearchText
    {
        get => congregationSearchText;
        set
        {
            if (congregationSearchText == value)
            {
                return;
            }

            congregationSearchText = value;
            RaisePropertyChanged(nameof(InlineCongregationSearchText));
            // The counts list is computed from the search text, so it must be re-read after every
            // change.
            RaisePropertyChanged(nameof(PublicSpeakerCongregationsWithRequestCounts));
        }
    }

    /// <summary>
    /// A blank search keeps every congregation. Otherwise the trimmed text is matched without
    /// regard to case, first against the name and then against the circuit name. Example: " north "
    /// matches a congregation named "North Hill", or any congregation whose circuit name contains
    /// "north". A null name compares as not found, so only the circuit name decides; when both are
    /// null, the congregation is dropped.
    /// </summary>
    public List<KeyValuePair<PublicSpeakerCongregation, Tuple<int, int>>> PublicSpeakerCongregationsWithRequestCounts => PublicSpeakerCongregationsOrdered.Where(a =>
        {
            if (!string.IsNullOrWhiteSpace(InlineCongregationSearchText))
            {
                if (!(a.Name?.IndexOf(InlineCongregationSearchText.Trim(), StringComparison.CurrentCultureIgnoreCase) >= 0))
                {
                    return a.CircuitName?.IndexOf(InlineCongregationSearchText.Trim(), StringComparison.CurrentCultureIgnoreCase) >= 0;
                }
            }
            return true;
        })
        .Select(a =>
        {
            var congregation = a;
            // Item1 counts requests this congregation sent to ours, and Item2 counts requests ours
            // sent to it.
            return new KeyValuePair<PublicSpeakerCongregation, Tuple<int, int>>(congregation,
                Tuple.Create(
                     appContext.PublicSpeakerRequestsList.Count(e => e.RequestedCongregationID == appContext.Congregation.ID && e.RequesterCongregationID == congregation.ID),
                     appContext.PublicSpeakerRequestsList.Count(i => i.RequesterCongregationID == appContext.Congregation.ID && i.RequestedCongregationID == congregation.ID)));
        })
        .ToList();

    public List<Person> SelectedSharingCongregationSpeakers
    {
        get
        {
            // Returns an empty list unless `CanOpenCongregationInformation` passes and the
            // selected circuit is approved.
            if (!CanOpenCongregationInformation()
                || SelectedCircuit.Status != CircuitSharedCongregationStatuses.Approved)
            {
                return new List<Person>();
            }

            return appContext.PublicSpeakersList.Where(a => a.CongregationID == SelectedPublicSpeakerCongregation.ID).ToList();
        }
    }

    public PublicSpeakerCongregation SelectedSharingCongregationDetails
    {
        get
        {
            // Returns null under the same conditions as the speakers list. Otherwise it returns
            // the matching congregation only if it is marked Shared.
            if (!CanOpenCongregationInformation()
                || SelectedCircuit.Status != CircuitSharedCongregationStatuses.Approved)
            {
                return null;
            }

            return appContext.PublicSpeakerCongregationsList.FirstOrDefault(a => a.ID == SelectedPublicSpeakerCongregation.ID && a.Shared);
        }
    }

    /// <summary>
    /// The congregation's own details cannot be edited here, even when they are shared.
    /// </summary>
    public bool CanEditSelectedSharingCongregationDetails => CanOpenCongregationInformation()
                                                             && SelectedSharingCongregationDetails != null
                                                             && SelectedSharingCongregationDetails.ID != appContext.Congregation.ID;

    /// <summary>
    /// Returns false when editing is not allowed or when the given object is not the current
    /// details object, compared with `!=`. The flag picks `KingdomHallAddress` over `Notes`. Only
    /// the property is set; no change notification is raised here.
    /// </summary>
    public bool TrySetCongregationDetail(PublicSpeakerCongregation congregation, bool isAddress, string value)
    {
        if (!CanEditSelectedSharingCongregationDetails)
        {
            return false;
        }

        if (congregation != SelectedSharingCongregationDetails)
        {
            return false;
        }

        if (isAddress)
        {
            congregation.KingdomHallAddress = value;
        }
        else
        {
            congregation.Notes = value;
        }

        return true;
    }
}
