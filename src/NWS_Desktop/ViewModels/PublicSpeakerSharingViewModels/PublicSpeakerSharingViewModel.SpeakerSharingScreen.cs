using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace NWS_Desktop.ViewModels.PublicSpeakerSharingViewModels
{
    /// <summary>
    /// The members the other pieces of this screen call and no piece holds: the outgoing request being edited, the
    /// outgoing buttons, and the loading of circuits, congregations and requests through the data object's connector.
    /// </summary>
    public partial class PublicSpeakerSharingViewModel : ObservableObject
    {
        public PublicSpeakerRequest NewEditOutgoingPublicSpeakerRequest
        {
            get => _newEditOutgoingPublicSpeakerRequest;
            set
            {
                if (_newEditOutgoingPublicSpeakerRequest != value)
                {
                    _newEditOutgoingPublicSpeakerRequest = value;
                    RaisePropertyChanged(nameof(NewEditOutgoingPublicSpeakerRequest));
                    RefreshShowOutgoingButtons();
                }
            }
        }

        public bool SendSuccess
        {
            get => _sendSuccess;
            set
            {
                if (_sendSuccess != value)
                {
                    _sendSuccess = value;
                    RaisePropertyChanged(nameof(SendSuccess));
                }
            }
        }

        public ObservableCollection<PublicSpeakerRequestApproval> PublicSpeakerRequestApprovals
        {
            get => _publicSpeakerRequestApprovals;
            set
            {
                if (_publicSpeakerRequestApprovals != value)
                {
                    _publicSpeakerRequestApprovals = value;
                    RaisePropertyChanged(nameof(PublicSpeakerRequestApprovals));
                }
            }
        }

        private PublicSpeakerRequestStatuses? OutgoingStatus => NewEditOutgoingPublicSpeakerRequest?.RequestStatus;

        public bool ShowOutgoingSendRequest
        {
            get => OutgoingRequestsSelected && (OutgoingStatus == PublicSpeakerRequestStatuses.NotRequested || OutgoingStatus == PublicSpeakerRequestStatuses.NewRequest || OutgoingStatus == PublicSpeakerRequestStatuses.Edited);
        }
        public bool ShowOutgoingAcknowledgeRequest
        {
            get => OutgoingRequestsSelected && NewEditOutgoingPublicSpeakerRequest is not null && NewEditOutgoingPublicSpeakerRequest.ActionRequired
                   && (OutgoingStatus == PublicSpeakerRequestStatuses.RepliedApprovals || OutgoingStatus == PublicSpeakerRequestStatuses.RepliedNoApprovals);
        }
        public bool ShowOutgoingUpdateRequest
        {
            get => OutgoingRequestsSelected && !ShowOutgoingAcknowledgeRequest && (OutgoingStatus == PublicSpeakerRequestStatuses.Confirmed || OutgoingStatus == PublicSpeakerRequestStatuses.ConfirmedUpdated);
        }
        public bool ShowOutgoingCancelRequest
        {
            get => OutgoingRequestsSelected && OutgoingStatus is not null && OutgoingStatus != PublicSpeakerRequestStatuses.NotRequested
                   && OutgoingStatus != PublicSpeakerRequestStatuses.Cancelled && OutgoingStatus != PublicSpeakerRequestStatuses.RepliedNoApprovals;
        }
        public bool ShowOutgoingSendConfirmation
        {
            get => OutgoingRequestsSelected && OutgoingStatus == PublicSpeakerRequestStatuses.RepliedApprovals;
        }

        /// <summary>
        /// The requested speaker and first outline of the chosen pair, or none.
        /// </summary>
        private void SetSelectedRequestedPublicSpeakerData()
        {
            var pair = SelectedRequestedSpeakerAndOutlinePair;
            _selectedRequestedPublicSpeaker = pair == null ? null : _nwsDataObject.PersonsList.FirstOrDefault(x => x.ID == HelperMethods.SpeakerIDToPersonID(pair.SpeakerID));
            _selectedOutlineNumber = pair?.Outlines.FirstOrDefault() ?? 0;
        }

        /// <summary>
        /// Signs in to sharing, then syncs every circuit the congregation is approved in.
        /// </summary>
        private async Task ConnectReadOnly()
        {
            SharingStatus = SharingRequestStates.Connecting;
            (SharingStatus, ErrorMessage) = await _nwsDataObject.PublicSpeakerSharingConnector.ConnectAsync();
            if (SharingStatus == SharingRequestStates.Connected)
            {
                await ConnectAndInitialSyncMyConnectedCircuits();
            }
        }

        private async Task ConnectAndInitialSyncMyConnectedCircuits()
        {
            foreach (var circuit in MyCircuitsList.Where(x => x.Status == CircuitSharedCongregationStatuses.Approved).ToList())
            {
                await ConnectToCircuitAndSync(circuit, true);
                if (SharingStatus == SharingRequestStates.Error)
                {
                    break;
                }
            }
            RaisePropertyChanged(nameof(MyCircuitsList));
            RaisePropertyChanged(nameof(ShowNoMyCircuits));
        }

        /// <summary>
        /// Connects to the circuit; in an approved circuit sends this congregation's data and reads its requests. The
        /// circuit's congregations are listed unless this is the initial sync of all circuits.
        /// </summary>
        private async Task ConnectToCircuitAndSync(Circuit circuit, bool initialSync)
        {
            SharingStatus = SharingRequestStates.Connecting;
            (SharingStatus, ErrorMessage) = await _nwsDataObject.PublicSpeakerSharingConnector.ApplyCircuitSharingStatusAsync(circuit.ID);
            if (SharingStatus == SharingRequestStates.Connected && circuit.Status == CircuitSharedCongregationStatuses.Approved)
            {
                (SharingStatus, ErrorMessage) = await _nwsDataObject.PublicSpeakerSharingConnector.SubmitCircuitAsync(circuit, false);
                if (SharingStatus == SharingRequestStates.Connected)
                {
                    (SharingStatus, ErrorMessage) = await _nwsDataObject.PublicSpeakerSharingConnector.LoadSpeakerRequestsAsync(false, circuit.ID, null);
                }
            }
            if (!initialSync)
            {
                await GetSelectedCircuitPublicCongregationsList(circuit);
            }
            RaisePropertyChanged(nameof(RequestsList));
        }

        /// <summary>
        /// Lists the circuits of the selected country (and region for US), each with this congregation's status in it.
        /// </summary>
        private async void GetCircuitsList()
        {
            IsLoading = true;
            var (circuitsList, status, error) = await _nwsDataObject.PublicSpeakerSharingConnector.LoadCircuitsAsync();
            SharingStatus = status;
            ErrorMessage = error;
            var circuits = (circuitsList ?? new()).Where(x => x.Country == SelectedCountryCode && (SelectedCountryCode != "US" || x.Region == SelectedRegionCode)).ToList();
            foreach (var circuit in circuits)
            {
                circuit.Status = _nwsDataObject.CircuitsList.FirstOrDefault(x => x.ID == circuit.ID)?.Status ?? CircuitSharedCongregationStatuses.NotRequested;
            }
            Circuits = circuits;
            IsLoading = false;
        }

        /// <summary>
        /// The congregations held for the circuit.
        /// </summary>
        private Task<(SharingRequestStates, string)> GetSelectedCircuitPublicCongregationsList(Circuit circuit)
        {
            PublicSpeakerCongregations = _nwsDataObject.PublicSpeakerCongregationsList.Where(x => circuit != null && x.CircuitID == circuit.ID).ToObservableCollection();
            return Task.FromResult((SharingRequestStates.Connected, string.Empty));
        }

        private async Task CreateMyCircuitAsync(Circuit myCircuit)
        {
            SharingStatus = SharingRequestStates.Connecting;
            (SharingStatus, ErrorMessage) = await _nwsDataObject.PublicSpeakerSharingConnector.ApplyCircuitSharingStatusAsync(myCircuit.ID);
            if (SharingStatus == SharingRequestStates.Connected)
            {
                (SharingStatus, ErrorMessage) = await _nwsDataObject.PublicSpeakerSharingConnector.SubmitCircuitAsync(myCircuit, true);
            }
            GetCircuitsList();
            RaisePropertyChanged(nameof(MyCircuitsList));
            RaisePropertyChanged(nameof(ShowNoMyCircuits));
        }

        private bool CanRefreshCongregationAndSpeakersDataExecute()
        {
            return SelectedCircuit != null && SelectedCircuit.Status == CircuitSharedCongregationStatuses.Approved && SharingStatus != SharingRequestStates.NotEnabled;
        }
    }
}
