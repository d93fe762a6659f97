/*
 * Holds the state behind the public speaker sharing screen: which circuit the congregation is
 * browsing or belongs to, the congregations in that circuit, and the speaker requests it sends or
 * receives. Most setters store a value and raise change notifications for the computed properties
 * that read it, because those computed properties are never raised on their own. A few setters
 * also act. The country and region setters save the choice to settings and call GetCircuitsList.
 * The circuit setter calls ConnectToCircuitAndSync. The role setter can move the congregation's
 * primary circuit after a confirmation dialog, and the congregation list setter sets a warning
 * flag on _nwsDataObject.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Microsoft.WindowsAPICodePack.Dialogs;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.OtherViews;
using Flurl.Http;
using System.IO;
using System.Linq.Expressions;
using CsvHelper;
using GongSolutions.Wpf.DragDrop;
using MimeKit;

namespace NWS_Desktop.ViewModels.PublicSpeakerSharingViewModels
{
    public partial class PublicSpeakerSharingViewModel : ObservableObject
    {
        private string _connectedCircuitID;
        private bool _requestChangedNotSent;
        private bool _requestOutlineChanged;
        private readonly NWSDataObject _nwsDataObject;
        /// <summary>
        /// Starts at Connecting, so the screen opens in its connecting state until the status is
        /// changed.
        /// </summary>
        private SharingRequestStates _sharingStatus = SharingRequestStates.Connecting;
        private bool _isLoading;
        private string _errorMessage = "";
        private string _connectingMessage;
        /// <summary>
        /// Starts true, so the screen opens on the congregation's own circuits rather than on the
        /// country and region browser.
        /// </summary>
        private bool _myCircuitsSelected = true;
        /// <summary>
        /// Starts empty so ShowSelectCountry is true and ShowNoCircuits is false before any country
        /// is chosen.
        /// </summary>
        private string _selectedCountryCode = "";
        private string _selectedRegionCode;
        /// <summary>
        /// Starts as an empty list so CircuitsList and ShowNoCircuits can be read before any
        /// circuits are fetched.
        /// </summary>
        private List<Circuit> _circuits = new List<Circuit>();
        private Circuit _selectedCircuit;
        private CircuitSharedTypes _selectedCircuitType = CircuitSharedTypes.Primary;
        private CircuitSharedTypes _selectedMyCircuitType;
        private PublicSpeakerCongregation _selectedPublicSpeakerCongregation;
        private string _selectedPublicSpeakerCongregationCOBEInformation;
        private string _selectedPublicSpeakerCongregationPTCInformation;
        /// <summary>
        /// Starts as an empty collection so PublicSpeakerCongregationsOrdered can enumerate it
        /// before any data is loaded.
        /// </summary>
        private ObservableCollection<PublicSpeakerCongregation> _publicSpeakerCongregations = new ObservableCollection<PublicSpeakerCongregation>();
        private bool _outgoingRequestsSelected;
        private PublicSpeakerRequest _selectedPublicSpeakerRequest;
        private List<SpeakerOutlines> _selectedPublicSpeakerRequestRequestedSpeakersAndOutlines;
        private List<DateTime> _selectedPublicSpeakerRequestRequestedDates;
        private SpeakerOutlines _selectedRequestedSpeakerAndOutlinePair;
        private Person _selectedPublicSpeaker;
        private Person _selectedRequestedPublicSpeaker;
        private Outline _selectedOutline;
        private int _selectedOutlineNumber;
        private PublicSpeakerRequestApproval _selectedPublicSpeakerRequestApproval;
        private int _selectedApprovedOutlineNumber;
        private bool _sendSuccess;
        private PublicSpeakerCongregation _selectedPublicSpeakerRequestedCongregation;
        private PublicSpeakerRequest _newEditOutgoingPublicSpeakerRequest;
        private ObservableCollection<PublicSpeakerRequestApproval> _publicSpeakerRequestApprovals = new ObservableCollection<PublicSpeakerRequestApproval>();
        private ObservableCollection<DisplayWeekendSchedule> _publicTalkIncomingSchedule = new ObservableCollection<DisplayWeekendSchedule>();
        private int _selectedPublicTalkIncomingScheduleIndex;
        private DateTime? _selectedRequestedDate;
        private ObservableCollection<Person> _publicSpeakersCanRequest = new ObservableCollection<Person>();
        private ObservableCollection<Outline> _outlinesSpeakerCanGive = new ObservableCollection<Outline>();
        /// <summary>
        /// A plain auto-property with no change notification, so a value assigned here in code does
        /// not reach bindings.
        /// </summary>
        public string NewCircuitName { get; set; } = "";
        private Person _selectedApprovedPublicSpeaker;
        /// <summary>
        /// Also raises CanChangeApprovedOutline, because that property returns false whenever this
        /// speaker is null.
        /// </summary>
        public Person SelectedApprovedPublicSpeaker
        {
            get => _selectedApprovedPublicSpeaker;
            set
            {
                if (_selectedApprovedPublicSpeaker != value)
                {
                    _selectedApprovedPublicSpeaker = value;
                    RaisePropertyChanged(nameof(SelectedApprovedPublicSpeaker));
                    RaisePropertyChanged(nameof(CanChangeApprovedOutline));
                }
            }
        }


        /// <summary>
        /// The connecting text is taken from _nwsDataObject.ProgramUI when the view model is built,
        /// so it is available before any status change.
        /// </summary>
        public PublicSpeakerSharingViewModel(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
            ConnectingMessage = _nwsDataObject.ProgramUI.Connecting;
        }

        /// <summary>
        /// The sharing status
        /// </summary>
        public SharingRequestStates SharingStatus
        {
            get => _sharingStatus;
            set
            {
                if (_sharingStatus != value)
                {
                    _sharingStatus = value;
                    RaisePropertyChanged(nameof(SharingStatus));
                }
            }
        }

        /// <summary>
        /// The error message if something happens during the sharing process
        /// </summary>
        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                if (_errorMessage != value)
                {
                    _errorMessage = value;
                    RaisePropertyChanged(nameof(ErrorMessage));
                }
            }
        }

        /// <summary>
        /// Indicates if connecting and loading data from cloud
        /// </summary>
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                if (_isLoading != value)
                {
                    _isLoading = value;
                    RaisePropertyChanged(nameof(IsLoading));
                }
            }
        }

        /// <summary>
        /// Indicates the message to display while connecting
        /// </summary>
        public string ConnectingMessage
        {
            get => _connectingMessage;
            set
            {
                if (_connectingMessage != value)
                {
                    _connectingMessage = value;
                    RaisePropertyChanged(nameof(ConnectingMessage));
                }
            }
        }

        /// <summary>
        /// Switching between the two lists sets SelectedCircuit to null. Because the circuit setter
        /// only connects on a non-null value, this clears the selection without triggering a sync.
        /// </summary>
        public bool MyCircuitsSelected
        {
            get => _myCircuitsSelected;
            set
            {
                if (_myCircuitsSelected != value)
                {
                    _myCircuitsSelected = value;
                    RaisePropertyChanged(nameof(MyCircuitsSelected));
                    SelectedCircuit = null;

                    // On the browse side the last saved country is restored before the region. For
                    // a non-US country, the country setter clears the region and saves that empty
                    // value, so the region step below only has an effect for "US" or when the
                    // country did not change.
                    if (value == false)
                    {
                        if (!string.IsNullOrWhiteSpace(_nwsDataObject.Settings.LastCountryCode))
                            SelectedCountryCode = _nwsDataObject.Settings.LastCountryCode;
                        if (!string.IsNullOrWhiteSpace(_nwsDataObject.Settings.LastRegionCode))
                            SelectedRegionCode = _nwsDataObject.Settings.LastRegionCode;
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilt from _nwsDataObject.CircuitsList on every read, so code that changes the list or
        /// its entries must raise MyCircuitsList itself, as the role setter does.
        /// </summary>
        public List<Circuit> MyCircuitsList
        {
            get
            {
                // NotRequested and Create entries are circuits the congregation has not joined, so
                // they are left out. Approved circuits come first, and the primary comes first
                // within each group.
                return _nwsDataObject.CircuitsList
                    .Where(x => x.Status != CircuitSharedCongregationStatuses.NotRequested && x.Status != CircuitSharedCongregationStatuses.Create)
                    .OrderByDescending(x => x.Status == CircuitSharedCongregationStatuses.Approved)
                    .ThenByDescending(x => x.Type == CircuitSharedTypes.Primary).ToList();
            }
        }
        /// <summary>
        /// Saves the chosen country to settings on every change. For a non-US country it clears the
        /// region and fetches circuits for that country.
        /// </summary>
        public string SelectedCountryCode
        {
            get => _selectedCountryCode;
            set
            {
                if (_selectedCountryCode != value)
                {
                    _selectedCountryCode = value;
                    RaisePropertyChanged(nameof(SelectedCountryCode));
                    RaisePropertyChanged(nameof(ShowSelectCountry));
                    RaisePropertyChanged(nameof(ShowRegions));
                    RaisePropertyChanged(nameof(ShowSelectRegion));
                    RaisePropertyChanged(nameof(Regions));

                    _nwsDataObject.Settings.LastCountryCode = SelectedCountryCode;

                    // US circuits are listed by region, so choosing "US" empties both lists and
                    // waits for SelectedRegionCode to fetch. Clear changes the lists in place and
                    // does not run their setters, so their notifications are raised here by hand.
                    if (value == "US")
                    {
                        PublicSpeakerCongregations.Clear();
                        Circuits.Clear();
                        RaisePropertyChanged(nameof(PublicSpeakerCongregations));
                        RaisePropertyChanged(nameof(PublicSpeakerCongregationsOrdered));
                        RaisePropertyChanged(nameof(Circuits));
                        RaisePropertyChanged(nameof(CircuitsList));
                        RaisePropertyChanged(nameof(ShowNoCircuits));
                        return;
                    }

                    // Clearing the region first means the region setter sees a blank value and
                    // skips its own fetch. That leaves GetCircuitsList below as the only fetch for
                    // this change.
                    SelectedRegionCode = "";

                    GetCircuitsList();
                }
            }
        }
        public bool ShowRegions
        {
            get => SelectedCountryCode == "US";
        }
        /// <summary>
        /// Saves the region to settings. Only a non-blank region fetches circuits, so clearing it
        /// (as the country setter does) never starts a request.
        /// </summary>
        public string SelectedRegionCode
        {
            get => _selectedRegionCode;
            set
            {
                if (_selectedRegionCode != value)
                {
                    _selectedRegionCode = value;
                    RaisePropertyChanged(nameof(SelectedRegionCode));
                    RaisePropertyChanged(nameof(ShowSelectRegion));

                    _nwsDataObject.Settings.LastRegionCode = SelectedRegionCode;

                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        GetCircuitsList();
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilt on every read, keeping only the regions whose GetAltName() equals the selected
        /// country code, sorted by name. The country setter raises this property so the region list
        /// follows the country.
        /// </summary>
        public List<RegionInfo2> Regions
        {         
            get => _nwsDataObject.UI.Regions.Where(x => x.GetAltName() == SelectedCountryCode).OrderBy(x => x.Name).ToList();
        }
        /// <summary>
        /// Notifies only when a different list instance is assigned. Changes made in place, such as
        /// the Clear in the country setter, need their notifications raised separately.
        /// </summary>
        public List<Circuit> Circuits
        {
            get => _circuits;
            set
            {
                if (_circuits != value)
                {
                    _circuits = value;
                    RaisePropertyChanged(nameof(Circuits));
                    RaisePropertyChanged(nameof(CircuitsList));
                    RaisePropertyChanged(nameof(ShowNoCircuits));
                }
            }
        }
        /// <summary>
        /// The congregation's own circuit (ID equal to CongregationSchedule.CircuitID) comes first,
        /// then higher Status values. Ties are then broken by the four parts returned by
        /// HelperMethods.ParseCircuitName, in order Item1 to Item4.
        /// </summary>
        public List<Circuit> CircuitsList
        {
            get => Circuits.OrderByDescending(circuit => circuit.ID == _nwsDataObject.CongregationSchedule.CircuitID)
                .ThenByDescending(circuit => circuit.Status)
                .ThenBy(circuit => HelperMethods.ParseCircuitName(circuit.Name).Item1)
                .ThenBy(circuit => HelperMethods.ParseCircuitName(circuit.Name).Item2)
                .ThenBy(circuit => HelperMethods.ParseCircuitName(circuit.Name).Item3)
                .ThenBy(circuit => HelperMethods.ParseCircuitName(circuit.Name).Item4)
                .ToList();
        }
        /// <summary>
        /// The field is assigned before SelectedMyCircuitType is set. That setter reads
        /// SelectedCircuit.ID, so it needs the new circuit already in place.
        /// </summary>
        public Circuit SelectedCircuit
        {
            get => _selectedCircuit;
            set
            {
                if (_selectedCircuit != value)
                {
                    _selectedCircuit = value;
                    RaisePropertyChanged(nameof(SelectedCircuit));
                    RaisePropertyChanged(nameof(IsCircuitSelected));
                    if (value != null)
                    {
                        // The role is derived from the current CircuitID, so it always agrees with
                        // it. Neither confirmation branch in the role setter can fire from here:
                        // Primary is chosen only when the IDs match and Guest only when they
                        // differ.
                        SelectedMyCircuitType = value.ID == _nwsDataObject.CongregationSchedule.CircuitID ? CircuitSharedTypes.Primary : CircuitSharedTypes.Guest;
                        ConnectToCircuitAndSync(value, false);
                    }
                }
            }
        }
        public bool IsCircuitSelected
        {
            get => SelectedCircuit != null;
        }
        public CircuitSharedTypes SelectedCircuitType
        {
            get => _selectedCircuitType;
            set
            {
                if (_selectedCircuitType != value)
                {
                    _selectedCircuitType = value;
                    RaisePropertyChanged(nameof(SelectedCircuitType));
                }
            }
        }
        /// <summary>
        /// Changing the role only asks for confirmation when the change would really move the
        /// congregation's primary circuit. Any other change, including one made from the
        /// SelectedCircuit setter, is stored directly.
        /// </summary>
        public CircuitSharedTypes SelectedMyCircuitType
        {
            get => _selectedMyCircuitType;
            set
            {
                if (_selectedMyCircuitType != value)
                {

                    // SelectedCircuit must be non-null whenever this setter receives a new Primary
                    // or Guest value, because the ID is read in the conditions.
                    if (value == CircuitSharedTypes.Primary && SelectedCircuit.ID != _nwsDataObject.CongregationSchedule.CircuitID)
                    {

                        // The dialog is modal, owned by the main window, and uses this view model
                        // as its DataContext. ShowDialog returns a nullable bool, and "is true"
                        // treats both false and null as a refusal.
                        var areYouSure = new CustomAreYouSure
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        };
                        if (areYouSure.ShowDialog() is true)
                        {
                            // The field changes only after the user confirms. If the user refuses,
                            // the old role is kept.
                            _selectedMyCircuitType = value;
                            // Confirming makes this circuit the congregation's primary. The
                            // Primary/Guest role of every circuit is derived by comparing its
                            // ID with CircuitID, so MyCircuitsList is refreshed.
                            _nwsDataObject.CongregationSchedule.CircuitID = SelectedCircuit.ID;
                            RaisePropertyChanged(nameof(MyCircuitsList));
                        }
                    }
                    else if (value == CircuitSharedTypes.Guest && SelectedCircuit.ID == _nwsDataObject.CongregationSchedule.CircuitID)
                    {
                        var areYouSure = new CustomAreYouSure
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        };
                        if (areYouSure.ShowDialog() is true)
                        {
                            _selectedMyCircuitType = value;
                            // Writing "0000-0000" means this circuit's ID no longer equals
                            // CircuitID, so it is treated as Guest in the orderings and role
                            // checks.
                            _nwsDataObject.CongregationSchedule.CircuitID = "0000-0000";
                            RaisePropertyChanged(nameof(MyCircuitsList));
                        }
                    }
                    else
                    {
                        _selectedMyCircuitType = value;
                    }
                }

                // Raised even when the dialog was refused or the value did not change. A bound
                // control that already showed the new choice then reads the stored value again and
                // goes back to it.
                RaisePropertyChanged(nameof(SelectedMyCircuitType));

            }
        }
        /// <summary>
        /// Updates _nwsDataObject.ShowPublicSpeakerSharingCongregationsWarning on each new
        /// collection instance. The flag is true if any congregation has Requested status, and
        /// false for null or when none do.
        /// </summary>
        public ObservableCollection<PublicSpeakerCongregation> PublicSpeakerCongregations
        {
            get => _publicSpeakerCongregations;
            set
            {
                if (_publicSpeakerCongregations != value)
                {
                    _publicSpeakerCongregations = value;
                    RaisePropertyChanged(nameof(PublicSpeakerCongregations));
                    RaisePropertyChanged(nameof(PublicSpeakerCongregationsOrdered));

                    // The flag is only touched when a new collection is assigned. In-place
                    // changes, such as the Clear in the country setter, leave it as it was.
                    if (value is not null)
                    {
                        if (value.Any(x => x.Status == CircuitSharedCongregationStatuses.Requested))
                        {
                            _nwsDataObject.ShowPublicSpeakerSharingCongregationsWarning = true;
                            return;
                        }
                    }
                    _nwsDataObject.ShowPublicSpeakerSharingCongregationsWarning = false;
                }
            }
        }
        /// <summary>
        /// Rebuilt on every read: approved congregations first, then primary ones, then by circuit
        /// name and by congregation name.
        /// </summary>
        public List<PublicSpeakerCongregation> PublicSpeakerCongregationsOrdered
        {
            get => PublicSpeakerCongregations.OrderByDescending(x => x.Status == CircuitSharedCongregationStatuses.Approved).ThenByDescending(x => x.Type == CircuitSharedTypes.Primary).ThenBy(x => x.CircuitName).ThenBy(x => x.Name).ToList();
        }
        /// <summary>
        /// Also raises IsCongregationSelected, which only tests this value for null.
        /// </summary>
        public PublicSpeakerCongregation SelectedPublicSpeakerCongregation
        {
            get => _selectedPublicSpeakerCongregation;
            set
            {
                if (_selectedPublicSpeakerCongregation != value)
                {
                    _selectedPublicSpeakerCongregation = value;
                    RaisePropertyChanged(nameof(SelectedPublicSpeakerCongregation));
                    RaisePropertyChanged(nameof(IsCongregationSelected));
                }
            }
        }
        public bool IsCongregationSelected
        {
            get => SelectedPublicSpeakerCongregation is not null;
        }
        public string SelectedPublicSpeakerCongregationCOBEInformation
        {
            get => _selectedPublicSpeakerCongregationCOBEInformation;
            set
            {
                if (_selectedPublicSpeakerCongregationCOBEInformation != value)
                {
                    _selectedPublicSpeakerCongregationCOBEInformation = value;
                    RaisePropertyChanged(nameof(SelectedPublicSpeakerCongregationCOBEInformation));
                }
            }
        }
        public string SelectedPublicSpeakerCongregationPTCInformation
        {
            get => _selectedPublicSpeakerCongregationPTCInformation;
            set
            {
                if (_selectedPublicSpeakerCongregationPTCInformation != value)
                {
                    _selectedPublicSpeakerCongregationPTCInformation = value;
                    RaisePropertyChanged(nameof(SelectedPublicSpeakerCongregationPTCInformation));
                }
            }
        }
        #region Show
        /// <summary>
        /// Recomputed from MyCircuitsList on every read, so it follows the same NotRequested and
        /// Create filtering.
        /// </summary>
        public bool ShowNoMyCircuits
        {
            get => MyCircuitsList.Count() == 0;
        }
        public bool ShowSelectCountry
        {
            get => string.IsNullOrWhiteSpace(SelectedCountryCode);
        }
        /// <summary>
        /// True only while "US" is chosen and no region has been picked yet, which is the state the
        /// country setter leaves after choosing "US".
        /// </summary>
        public bool ShowSelectRegion
        {
            get => SelectedCountryCode == "US" && string.IsNullOrWhiteSpace(SelectedRegionCode);
        }
        /// <summary>
        /// Shows the empty message only once a search has been possible. Example: "US" with a blank
        /// region gives false. "US" with a region and 0 circuits gives true. Any non-US country
        /// with 0 circuits gives true.
        /// </summary>
        public bool ShowNoCircuits
        {
            get => !string.IsNullOrWhiteSpace(SelectedCountryCode) && (SelectedCountryCode != "US" || !string.IsNullOrWhiteSpace(SelectedRegionCode)) && Circuits.Count() == 0;
        }
        #endregion
        #region Incoming
        /// <summary>
        /// Flipping the direction swaps the contents of RequestsList and sets the selected request
        /// to null. The old selection may not belong to the new list.
        /// </summary>
        public bool OutgoingRequestsSelected
        {
            get => _outgoingRequestsSelected;
            set
            {
                if (_outgoingRequestsSelected != value)
                {
                    _outgoingRequestsSelected = value;
                    RaisePropertyChanged(nameof(OutgoingRequestsSelected));
                    RaisePropertyChanged(nameof(RequestsList));
                    SelectedPublicSpeakerRequest = null;
                }
            }
        }
        /// <summary>
        /// A plain auto-property with no change notification, so it must be set before the view
        /// binds to it.
        /// </summary>
        public string PublicSpeakerSharingIncomingRequestAndOutgoingReplyHeading { get; set; }
        /// <summary>
        /// Raises the selection-dependent properties and then calls RefreshShowIncomingButtons.
        /// ShowIncomingSendReply, ShowIncomingAcknowledgeRequest, ShowIncomingUpdateReply,
        /// CanEditRequest, CanChangeApprovedOutline and IsCancelledOrNoApprovalsRequestSelected
        /// also read this value but are not raised here.
        /// </summary>
        public PublicSpeakerRequest SelectedPublicSpeakerRequest
        {
            get => _selectedPublicSpeakerRequest;
            set
            {
                if (_selectedPublicSpeakerRequest != value)
                {
                    _selectedPublicSpeakerRequest = value;
                    RaisePropertyChanged(nameof(SelectedPublicSpeakerRequest));
                    RaisePropertyChanged(nameof(IsPublicSpeakerRequestSelected));
                    RaisePropertyChanged(nameof(SelectedPublicSpeakerRequestCongregation));
                    RefreshShowIncomingButtons();
                }
            }
        }
        public bool IsPublicSpeakerRequestSelected
        {
            get => SelectedPublicSpeakerRequest is not null;
        }
        /// <summary>
        /// Returns the other side of the selected request. For outgoing requests that is the
        /// requested congregation, and for incoming ones it is the requester. Returns null when
        /// nothing is selected or the ID is not in _nwsDataObject.PublicSpeakerCongregationsList.
        /// </summary>
        public PublicSpeakerCongregation SelectedPublicSpeakerRequestCongregation
        {
            get
            {
                if (SelectedPublicSpeakerRequest is not null)
                {
                    return OutgoingRequestsSelected ? _nwsDataObject.PublicSpeakerCongregationsList.FirstOrDefault(x => x.ID == SelectedPublicSpeakerRequest.RequestedCongregationID) : _nwsDataObject.PublicSpeakerCongregationsList.FirstOrDefault(x => x.ID == SelectedPublicSpeakerRequest.RequesterCongregationID);
                }
                return null;
            }
        }
        /// <summary>
        /// A reply is offered only for incoming requests that are still NewRequest or Edited, the
        /// same states in which CanEditRequest is true.
        /// </summary>
        public bool ShowIncomingSendReply
        {
            get => !OutgoingRequestsSelected && SelectedPublicSpeakerRequest is not null && (SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.NewRequest || SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.Edited);
        }
        /// <summary>
        /// Returns true only for an incoming request in ConfirmedUpdated or Cancelled state that
        /// also has ActionRequired set. In every other case it returns false.
        /// </summary>
        public bool ShowIncomingAcknowledgeRequest
        {
            get
            {
                if (!OutgoingRequestsSelected && SelectedPublicSpeakerRequest is not null)
                {
                    if (SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.ConfirmedUpdated || SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.Cancelled)
                    {
                        return SelectedPublicSpeakerRequest.ActionRequired;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Yields to the acknowledge button. Example: an incoming ConfirmedUpdated request with
        /// ActionRequired true shows acknowledge, not update. The same request with ActionRequired
        /// false shows update.
        /// </summary>
        public bool ShowIncomingUpdateReply
        {
            get => !OutgoingRequestsSelected && !ShowIncomingAcknowledgeRequest && SelectedPublicSpeakerRequest is not null && (SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.RepliedApprovals || SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.Confirmed || SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.ConfirmedUpdated);
        }
        /// <summary>
        /// Unlike the ShowIncoming properties, this does not check OutgoingRequestsSelected, so it
        /// applies to requests in either direction.
        /// </summary>
        public bool CanEditRequest
        {
            get => SelectedPublicSpeakerRequest is not null && (SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.NewRequest || SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.Edited);
        }
        /// <summary>
        /// Requires both an approved speaker and a request that has been answered with approvals,
        /// or confirmed. SelectedApprovedPublicSpeaker raises this property when it changes.
        /// </summary>
        public bool CanChangeApprovedOutline
        {
            get => SelectedApprovedPublicSpeaker is not null && SelectedPublicSpeakerRequest is not null && (SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.RepliedApprovals || SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.Confirmed || SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.ConfirmedUpdated);
        }
        /// <summary>
        /// True for the two end states in which nothing was approved or the request was withdrawn:
        /// Cancelled and RepliedNoApprovals.
        /// </summary>
        public bool IsCancelledOrNoApprovalsRequestSelected
        {
            get => SelectedPublicSpeakerRequest is not null && (SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.Cancelled || SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.RepliedNoApprovals);
        }
        /// <summary>
        /// Splits _nwsDataObject.PublicSpeakerRequestsList on whether RequestedCongregationID
        /// equals this congregation's ID. Every request therefore lands in exactly one of the two
        /// lists, and each list is ordered newest Date first.
        /// </summary>
        public List<PublicSpeakerRequest> RequestsList
        {
            get
            {
                // Incoming requests are those made to this congregation. Every other request
                // counts as outgoing.
                if (!OutgoingRequestsSelected)
                {
                    return _nwsDataObject.PublicSpeakerRequestsList.Where(x => x.RequestedCongregationID == _nwsDataObject.Congregation.ID).OrderByDescending(x => x.Date).ToList();
                }
                return _nwsDataObject.PublicSpeakerRequestsList.Where(x => x.RequestedCongregationID != _nwsDataObject.Congregation.ID).OrderByDescending(x => x.Date).ToList();
            }
        }
        public List<SpeakerOutlines> SelectedPublicSpeakerRequestRequestedSpeakersAndOutlines
        {
            get => _selectedPublicSpeakerRequestRequestedSpeakersAndOutlines;
            set
            {
                if (_selectedPublicSpeakerRequestRequestedSpeakersAndOutlines != value)
                {
                    _selectedPublicSpeakerRequestRequestedSpeakersAndOutlines = value;
                    RaisePropertyChanged(nameof(SelectedPublicSpeakerRequestRequestedSpeakersAndOutlines));
                }
            }
        }
        public List<DateTime> SelectedPublicSpeakerRequestRequestedDates
        {
            get => _selectedPublicSpeakerRequestRequestedDates;
            set
            {
                if (_selectedPublicSpeakerRequestRequestedDates != value)
                {
                    _selectedPublicSpeakerRequestRequestedDates = value;
                    RaisePropertyChanged(nameof(SelectedPublicSpeakerRequestRequestedDates));
                }
            }
        }

        /// <summary>
        /// The field is set before SetSelectedRequestedPublicSpeakerData runs, so that method works
        /// with the newly selected pair.
        /// </summary>
        public SpeakerOutlines SelectedRequestedSpeakerAndOutlinePair
        {
            get => _selectedRequestedSpeakerAndOutlinePair;
            set
            {
                if (_selectedRequestedSpeakerAndOutlinePair != value)
                {
                    _selectedRequestedSpeakerAndOutlinePair = value;
                    RaisePropertyChanged(nameof(SelectedRequestedSpeakerAndOutlinePair));
                    RaisePropertyChanged(nameof(CanSelectOutline));

                    SetSelectedRequestedPublicSpeakerData();
                }
            }
        }
        /// <summary>
        /// Raised from the pair setter, because outline selection is only possible while a
        /// requested speaker-and-outline pair is selected.
        /// </summary>
        public bool CanSelectOutline
        {
            get => SelectedRequestedSpeakerAndOutlinePair is not null;
        }
        #endregion
    }
}
