/*
 * Sends and cancels the outgoing public speaker request being edited, and runs the commands that
 * turn public speaker sharing and circuit membership on and off. A send goes through the sharing
 * connector. If the send succeeds, the request is stored locally and its confirmed or cancelled
 * approvals are copied into local assignments. If it fails, the edited fields are rolled back.
 * Every step reports progress through the shared SharingStatus, ErrorMessage and SendSuccess
 * properties, which move from Connecting to whatever the connector returns. The circuit commands
 * check user access and program status first, confirm with a dialog, and change local circuit,
 * congregation, request and assignment data only after the user agrees.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.OtherViews;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace NWS_Desktop.ViewModels.PublicSpeakerSharingViewModels
{
    public partial class PublicSpeakerSharingViewModel : ObservableObject
    {
        #region Outgoing
        /// <summary>
        /// Sends NewEditOutgoingPublicSpeakerRequest and rolls back some of its fields if the send
        /// fails. The caller passes in the status the request had before the edit, so that status
        /// can be put back on failure. Timestamp and ExpiryDate are set here but are not restored
        /// on failure.
        /// </summary>
        private async void ProcessSendOutgoingRequest(PublicSpeakerRequestStatuses originalStatus)
        {
            if (NewEditOutgoingPublicSpeakerRequest != null)
            {
                NewEditOutgoingPublicSpeakerRequest.Timestamp = HelperMethods.GetTimestampUtcNow;
                // Snapshots the current approvals as new PublicSpeakerRequestApproval objects in a
                // new collection. Later changes to the request's collection therefore do not alter
                // the copy used for rollback.
                var originalApprovals = NewEditOutgoingPublicSpeakerRequest.PublicSpeakerRequestApprovals.ToList().ConvertAll(x => new PublicSpeakerRequestApproval(x)).ToObservableCollection();
                // The log is a string that is reassigned by += below, so this variable keeps the
                // pre-send text.
                var originalLog = NewEditOutgoingPublicSpeakerRequest.RequestLog;
                
                NewEditOutgoingPublicSpeakerRequest.ActionRequired = false;
                // Replaces the request's approvals with copies of the view model's edited approval
                // list, so the request sent carries the user's edits.
                NewEditOutgoingPublicSpeakerRequest.PublicSpeakerRequestApprovals =
                    PublicSpeakerRequestApprovals.ToList().ConvertAll(x => new PublicSpeakerRequestApproval(x)).ToObservableCollection();
                // For new or edited requests, expiry counts from the earliest requested date. With
                // requested dates D+7 and D, D is picked and the constant number of days is added.
                // If RequestedDates is empty, FirstOrDefault gives DateTime.MinValue, and that
                // value is used.
                if (NewEditOutgoingPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.NewRequest || NewEditOutgoingPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.Edited)
                {
                    NewEditOutgoingPublicSpeakerRequest.ExpiryDate = NewEditOutgoingPublicSpeakerRequest.RequestedDates
                                                                         .OrderBy(x => x).FirstOrDefault()
                                                                         .AddDays(ProgramConstants.DATA_EXPIRY_DAYS_PUBLIC_SPEAKER_REQUEST);
                }
                else if (NewEditOutgoingPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.Confirmed || NewEditOutgoingPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.ConfirmedUpdated)
                {
                    // For confirmed requests, expiry counts from the earliest approval date
                    // instead of the requested dates.
                    NewEditOutgoingPublicSpeakerRequest.ExpiryDate = NewEditOutgoingPublicSpeakerRequest.PublicSpeakerRequestApprovals
                                                                         .OrderBy(x => x.Date)
                                                                         .FirstOrDefault().Date
                                                                         .AddDays(ProgramConstants.DATA_EXPIRY_DAYS_PUBLIC_SPEAKER_REQUEST);
                }
                else
                {
                    // Any other status expires a fixed number of days from the local time now.
                    NewEditOutgoingPublicSpeakerRequest.ExpiryDate = DateTime.Now.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_PUBLIC_SPEAKER_REQUEST);
                }

                // The log entry is built from the request after its expiry and approvals were
                // updated above, so it records the state being sent.
                NewEditOutgoingPublicSpeakerRequest.RequestLog += HelperMethods.CreatePublicSpeakerRequestLog(_nwsDataObject, NewEditOutgoingPublicSpeakerRequest, "");

                // Set before the await so the UI shows a connecting state while the send runs.
                SharingStatus = SharingRequestStates.Connecting;
                var result = await SendAndUpdateOutgoingRequest(NewEditOutgoingPublicSpeakerRequest);
                SharingStatus = result.Item1;
                ErrorMessage = result.Item2;
                // Any result other than Connected counts as a failure and triggers the rollback
                // below.
                if (SharingStatus != SharingRequestStates.Connected)
                {
                    SendSuccess = false;

                    NewEditOutgoingPublicSpeakerRequest.RequestStatus = originalStatus;
                    // Marks the request as still needing action, because the change never reached
                    // the other side.
                    NewEditOutgoingPublicSpeakerRequest.ActionRequired = true;

                    // Copies the snapshot again rather than assigning it, so the rollback
                    // collection is not shared with the request.
                    NewEditOutgoingPublicSpeakerRequest.PublicSpeakerRequestApprovals = originalApprovals.ToList().ConvertAll(x => new PublicSpeakerRequestApproval(x)).ToObservableCollection();
                    NewEditOutgoingPublicSpeakerRequest.RequestLog = originalLog;
                }

                // Raised on both success and failure so the list reflects either the sent or the
                // restored request.
                RaisePropertyChanged(nameof(RequestsList));
            }
        }
        /// <summary>
        /// Sends the request and, only when the connector reports Connected, stores it, selects it,
        /// clears the unsent-change flags and syncs local assignments. The connector's status and
        /// message are returned unchanged. On failure this method does not touch SendSuccess, so
        /// the caller has to set it.
        /// </summary>
        private async Task<(SharingRequestStates, string)> SendAndUpdateOutgoingRequest(PublicSpeakerRequest publicSpeakerRequest)
        {
            var result = await _nwsDataObject.PublicSpeakerSharingConnector.SendPublicSpeakerRequest(publicSpeakerRequest);

            var sharingStatus = result.Item1;
            var errorMessage = result.Item2;

            if (sharingStatus == SharingRequestStates.Connected)
            {
                SendSuccess = true;
                // Stores or updates the request in the local data object once the other side has
                // accepted it.
                _nwsDataObject.AddUpdatePublicSpeakerRequest(publicSpeakerRequest, false);
                // Set before the loop, because the assignment lookups below match on
                // SelectedPublicSpeakerRequest.ID, which is now this request's ID.
                SelectedPublicSpeakerRequest = publicSpeakerRequest;
                // Clears both change-tracking flags, since the sent request now matches local
                // data.
                _requestChangedNotSent = false;
                _requestOutlineChanged = false;

                foreach (var publicSpeakerRequestApproval in publicSpeakerRequest.PublicSpeakerRequestApprovals)
                {
                    // Only Confirmed and Cancelled approvals change assignments; approvals with
                    // any other status are skipped.
                    if (publicSpeakerRequestApproval.Status == PublicSpeakerRequestApprovalStatuses.Confirmed)
                    {
                        // Matches on calendar day and request ID, so an assignment at 10:30 still
                        // matches an approval dated midnight of the same day.
                        var existingLocalAssignment =
                            _nwsDataObject.AssignmentsList.FirstOrDefault(x => x.Date.Date == publicSpeakerRequestApproval.Date.Date && x.RequestID == SelectedPublicSpeakerRequest.ID);
                        if (existingLocalAssignment == null)
                        {
                            // No assignment exists yet for this confirmed day, so a
                            // LocalPublicTalk assignment is created. It is linked back to the
                            // request through RequestID, and its speaker person ID is derived from
                            // the approval's speaker ID.
                            var publicTalkAssignment = new Assignment
                            {
                                ID = _nwsDataObject.AssignmentNextID(),
                                RequestID = SelectedPublicSpeakerRequest.ID,
                                Date = publicSpeakerRequestApproval.Date,
                                Type = AssignmentTypes.LocalPublicTalk,
                                PublicSpeakerCongregationID = SelectedPublicSpeakerRequest.RequestedCongregationID,
                                UserID = HelperMethods.SpeakerIDToPersonID(publicSpeakerRequestApproval.SpeakerID),
                                OutlineNumber = publicSpeakerRequestApproval.Outline
                            };
                            _nwsDataObject.AddUpdateAssignment(publicTalkAssignment, false);
                        }
                        else if (existingLocalAssignment.OutlineNumber != publicSpeakerRequestApproval.Outline)
                        {
                            // An existing assignment only gets its outline updated; its speaker
                            // and congregation are left as they are.
                            existingLocalAssignment.OutlineNumber = publicSpeakerRequestApproval.Outline;
                        }
                    }
                    else if (publicSpeakerRequestApproval.Status == PublicSpeakerRequestApprovalStatuses.Cancelled)
                    {
                        // Every assignment for the cancelled day and this request is removed. The
                        // query is copied with ToList so the deletions do not change the sequence
                        // while it is being enumerated.
                        foreach (var localAssignment in _nwsDataObject.AssignmentsList.Where(x => x.Date.Date == publicSpeakerRequestApproval.Date.Date && x.RequestID == SelectedPublicSpeakerRequest.ID).ToList())
                        {
                            _nwsDataObject.DeleteAssignment(localAssignment.ID);
                        }
                    }
                }
            }

            return (sharingStatus, errorMessage);
        }

        /// <summary>
        /// Cancels the outgoing request: it empties its dates, speakers, approvals and message,
        /// then sends it with Cancelled status. The send goes straight to the connector, so there
        /// is no assignment sync and no rollback. On failure the request keeps its cleared fields
        /// and only SendSuccess is set to false.
        /// </summary>
        private async void ProcessCancelOutgoingRequest()
        {
            if (NewEditOutgoingPublicSpeakerRequest != null)
            {
                NewEditOutgoingPublicSpeakerRequest.RequestedDates = new ObservableCollection<DateTime>();
                NewEditOutgoingPublicSpeakerRequest.RequestedSpeakersAndOutlines = new ObservableCollection<SpeakerOutlines>();
                NewEditOutgoingPublicSpeakerRequest.PublicSpeakerRequestApprovals = new ObservableCollection<PublicSpeakerRequestApproval>();
                NewEditOutgoingPublicSpeakerRequest.Message = "";
                NewEditOutgoingPublicSpeakerRequest.RequestStatus = PublicSpeakerRequestStatuses.Cancelled;
                // A cancelled request expires a fixed number of days from now, as the fallback in
                // the send path does.
                NewEditOutgoingPublicSpeakerRequest.ExpiryDate = DateTime.Now.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_PUBLIC_SPEAKER_REQUEST);
                NewEditOutgoingPublicSpeakerRequest.Timestamp = HelperMethods.GetTimestampUtcNow;

                SharingStatus = SharingRequestStates.Connecting;
                var result = await _nwsDataObject.PublicSpeakerSharingConnector.SendPublicSpeakerRequest(NewEditOutgoingPublicSpeakerRequest);
                SharingStatus = result.Item1;
                ErrorMessage = result.Item2;
                if (SharingStatus == SharingRequestStates.Connected)
                {
                    SendSuccess = true;
                    // The cancelled request is stored locally only after the connector reports
                    // Connected.
                    _nwsDataObject.AddUpdatePublicSpeakerRequest(NewEditOutgoingPublicSpeakerRequest, false);
                }
                else
                {
                    SendSuccess = false;
                }

                RaisePropertyChanged(nameof(RequestsList));
            }
        }
        
        /// <summary>
        /// Raises change notifications for each outgoing button visibility property, so bindings
        /// re-read them after the request or its status changes.
        /// </summary>
        private void RefreshShowOutgoingButtons()
        {
            RaisePropertyChanged(nameof(ShowOutgoingSendRequest));
            RaisePropertyChanged(nameof(ShowOutgoingAcknowledgeRequest));
            RaisePropertyChanged(nameof(ShowOutgoingUpdateRequest));
            RaisePropertyChanged(nameof(ShowOutgoingCancelRequest));
            RaisePropertyChanged(nameof(ShowOutgoingSendConfirmation));
        }
        #endregion

        /// <summary>
        /// Raises change notifications for the incoming reply buttons and the edit flags, so their
        /// bindings re-evaluate together.
        /// </summary>
        private void RefreshShowIncomingButtons()
        {
            RaisePropertyChanged(nameof(ShowIncomingSendReply));
            RaisePropertyChanged(nameof(ShowIncomingAcknowledgeRequest));
            RaisePropertyChanged(nameof(ShowIncomingUpdateReply));
            RaisePropertyChanged(nameof(IsCancelledOrNoApprovalsRequestSelected));
            RaisePropertyChanged(nameof(CanEditRequest));
            RaisePropertyChanged(nameof(CanChangeApprovedOutline));
        }

        #region Circuit Commands
        /// <summary>
        /// Each read of the property builds a new RelayCommand, paired with the CanExecute check
        /// below.
        /// </summary>
        public ICommand EnablePublicSpeakerSharing
        {
            get
            {
                return new RelayCommand(EnablePublicSpeakerSharingExecuteAsync, CanEnablePublicSpeakerSharingExecute);
            }
        }
        /// <summary>
        /// Sharing can be enabled only when the program status is not Expired and the user has Edit
        /// access to public talk scheduling.
        /// </summary>
        private bool CanEnablePublicSpeakerSharingExecute()
        {
            return _nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired
                  && _nwsDataObject.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
        }
        /// <summary>
        /// Checks run in order, and the first failure shows its dialog and stops: congregation ID,
        /// then the assigned person IDs, then contact details. Sharing is switched on only after
        /// every check passes and the user confirms.
        /// </summary>
        private async void EnablePublicSpeakerSharingExecuteAsync()
        {
            // Fetched before the checks because the contact-detail check and its message both read
            // this congregation's fields.
            var myPublicSpeakerCongregation = HelperMethods.GetMyPublicSpeakerCongregation(_nwsDataObject);

            if (!HelperMethods.IsCongregationIDValid(_nwsDataObject.Congregation.ID))
            {
                new CustomErrorSmallView("Sorry no Congregation found. Try restarting NWS Desktop.", "")
                {Owner = Application.Current.MainWindow, DataContext = this}.ShowDialog();
            }
            else if (_nwsDataObject.Congregation.COBEPersonID == 0 || _nwsDataObject.Congregation.PublicTalkCoordinatorPersonID == 0)
            {
                // A person ID of 0 means no person is assigned, so both the coordinator of the
                // body of elders and the public talk coordinator must be set.
                new CustomErrorSmallView(_nwsDataObject.ProgramUI.PublicSpeakerSharingFirstAssignCOBEAndPTC, "")
                {Owner = Application.Current.MainWindow, DataContext = this}.ShowDialog();
            }
            else if (string.IsNullOrEmpty(myPublicSpeakerCongregation.COBEFirstName) || ((string.IsNullOrEmpty(myPublicSpeakerCongregation.COBEEmail)
                && string.IsNullOrEmpty(myPublicSpeakerCongregation.COBEPhone)) || (string.IsNullOrEmpty(myPublicSpeakerCongregation.PTCFirstName) || (string.IsNullOrEmpty(myPublicSpeakerCongregation.PTCEmail)
                    && string.IsNullOrEmpty(myPublicSpeakerCongregation.PTCPhone)))))
            {
                // Each coordinator needs a first name and at least an email or a phone. A COBE
                // with an email but no phone passes, while a PTC with a name but neither contact
                // fails. The dialog lists the current values so the user can see which one is
                // blank.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    new CustomMessageInformationMedium(_nwsDataObject.ProgramUI.PublicSpeakerSharingFirstEnterCOBEAndPTCDetails,
                        _nwsDataObject.ProgramUI.CoordinatorOfBodyOfEldersAbbreviation + " " + _nwsDataObject.ProgramUI.Name + ": " + myPublicSpeakerCongregation.COBEFirstName + ", " + _nwsDataObject.ProgramUI.Phone + ": " + myPublicSpeakerCongregation.COBEPhone + ", " + _nwsDataObject.ProgramUI.Email + ": " + myPublicSpeakerCongregation.COBEEmail,
                        _nwsDataObject.ProgramUI.PublicTalkCoordinator + " " + _nwsDataObject.ProgramUI.Name + ": " + myPublicSpeakerCongregation.PTCFirstName + ", " + _nwsDataObject.ProgramUI.Phone + ": " + myPublicSpeakerCongregation.PTCPhone + ", " + _nwsDataObject.ProgramUI.Email + ": " + myPublicSpeakerCongregation.PTCEmail)
                    { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                });
            }
            else
            {
                // ShowDialog returns a nullable bool, so only an explicit true counts as consent.
                var result = new CustomAreYouSure { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                if (result == true)
                {
                    // The enabled flag is set before connecting, and ConnectReadOnly then runs on
                    // a thread-pool thread so the UI stays responsive.
                    _nwsDataObject.CongregationSchedule.PublicSpeakerSharingEnabled = true;
                    await Task.Run(ConnectReadOnly);
                }
            }
        }
        public ICommand Reconnect
        {
            get
            {
                return new RelayCommand(ReconnectExecuteAsync);
            }
        }
        /// <summary>
        /// With a circuit selected, only that circuit's sharing status is refreshed; with none
        /// selected, the connection and initial sync for all connected circuits are run again.
        /// </summary>
        private async void ReconnectExecuteAsync()
        {
            SharingStatus = SharingRequestStates.Connecting;

            if (SelectedCircuit != null)
            {
                // Runs on a thread-pool thread; the awaited tuple supplies the new status and
                // error message.
                var result = await Task.Run(() => _nwsDataObject.PublicSpeakerSharingConnector.ApplyCircuitSharingStatusAsync(SelectedCircuit.ID));
                SharingStatus = result.Item1;
                ErrorMessage = result.Item2;
            }
            else
            {
                ConnectAndInitialSyncMyConnectedCircuits();
            }
        }
        public ICommand SelectJoinOrCreate
        {
            get
            {
                return new RelayCommand(SelectJoinOrCreateExecute);
            }
        }
        /// <summary>
        /// Clearing MyCircuitsSelected switches the view away from the user's circuits to the join
        /// or create choice.
        /// </summary>
        private void SelectJoinOrCreateExecute()
        {
            MyCircuitsSelected = false;
        }

        public ICommand DeleteCircuit
        {
            get
            {
                return new RelayCommand(DeleteCircuitExecuteAsync, CanDeleteCircuitExecute);
            }
        }
        /// <summary>
        /// Deletion is allowed only for an approved primary circuit and only for users with Edit
        /// access to public talk scheduling.
        /// </summary>
        private bool CanDeleteCircuitExecute()
        {
            return (SelectedCircuit != null
                    && SelectedCircuit.Status == CircuitSharedCongregationStatuses.Approved
                    && SelectedCircuit.Type == CircuitSharedTypes.Primary
                    && _nwsDataObject.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit);
        }
        private async void DeleteCircuitExecuteAsync()
        {
            // More than one approved congregation blocks deletion: a count of 0 or 1 continues,
            // while 2 shows the error instead.
            if (PublicSpeakerCongregations.Count(x => x.Status == CircuitSharedCongregationStatuses.Approved) > 1)
            {
                new CustomErrorSmallView(_nwsDataObject.ProgramUI.CircuitStillHasApprovedCongregations, "")
                    { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            }
            else
            {
                var result = new CustomWarningSmallView(_nwsDataObject.ProgramUI.WarningAffectAllSharedCongregations, _nwsDataObject.ProgramUI.AreYouSure)
                    { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                if (result == true)
                {
                    SharingStatus = SharingRequestStates.Connecting;
                    // The circuit is deleted on the sharing service first. Local data is changed
                    // only when the result is Connected, and any other status returns early with
                    // the error already shown through ErrorMessage.
                    var status = await Task.Run(() => _nwsDataObject.PublicSpeakerSharingConnector.DeleteCircuit(SelectedCircuit));
                    SharingStatus = status.Item1;
                    ErrorMessage = status.Item2;
                    if (SharingStatus != SharingRequestStates.Connected)
                    {
                        return;
                    }
                    // Every request in the deleted circuit is cancelled, given a new expiry, and
                    // logged. Its assignments are kept, but their RequestID is set to 0 so they no
                    // longer point at the request.
                    foreach (var request in _nwsDataObject.PublicSpeakerRequestsList.Where(x => x.CircuitID == SelectedCircuit.ID).ToList())
                    {
                        request.RequestStatus = PublicSpeakerRequestStatuses.Cancelled;
                        request.ExpiryDate = DateTime.Now.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_PUBLIC_SPEAKER_REQUEST);
                        request.RequestLog += HelperMethods.CreatePublicSpeakerRequestLog(_nwsDataObject, request, " This circuit was deleted.");
                        foreach (var assignment in _nwsDataObject.AssignmentsList.Where(x => x.RequestID == request.ID))
                        {
                            assignment.RequestID = 0;
                        }
                    }
                    // Shared congregations from this circuit go back to unshared NotRequested, so
                    // they drop out of the sharing lists.
                    foreach (var publicSpeakerCongregation in _nwsDataObject.PublicSpeakerCongregationsList.Where(x => x.CircuitID == SelectedCircuit.ID && x.Shared).ToList())
                    {
                        publicSpeakerCongregation.Shared = false;
                        publicSpeakerCongregation.Status = CircuitSharedCongregationStatuses.NotRequested;
                    }
                    // The local circuit entry is kept but reset to NotRequested; a missing entry
                    // is simply skipped.
                    var circuit = _nwsDataObject.CircuitsList.FirstOrDefault(x => x.ID == SelectedCircuit.ID);
                    if (circuit != null)
                    {
                        circuit.Status = CircuitSharedCongregationStatuses.NotRequested;
                    }
                    // Cleared only after the loops above, since their lambdas read
                    // SelectedCircuit.ID, and then the circuit list is rebuilt from the updated
                    // data.
                    SelectedCircuit = null;
                    GetCircuitsList();
                }
            }
        }

        public ICommand DisableSharing
        {
            get
            {
                return new RelayCommand(DisableSharingExecute, CanDisableSharingExecute);
            }
        }
        private bool CanDisableSharingExecute()
        {
            // Disabling needs Edit access and is offered only while sharing is not already
            // NotEnabled.
            return (_nwsDataObject.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit && SharingStatus != SharingRequestStates.NotEnabled);
        }
        private void DisableSharingExecute()
        {
            // If any circuit is still approved, an extra question recommends leaving circuits
            // first, and anything but an explicit yes aborts. The general warning below is shown
            // in every case.
            if (_nwsDataObject.CircuitsList.Any(x => x.Status == CircuitSharedCongregationStatuses.Approved))
            {
                var resultBeforeDelete = new CustomQuestionMediumView(_nwsDataObject.ProgramUI.PublicSpeakerSharingRecommendFirstLeaveAllCircuits, _nwsDataObject.ProgramUI.PublicSpeakerSharingConfirmDisable, "")
                    { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                if (resultBeforeDelete != true)
                {
                    return;
                }
            }
            var result = new CustomWarningSmallView(_nwsDataObject.ProgramUI.DisablePublicSpeakerSharingMessage, _nwsDataObject.ProgramUI.AreYouSure)
                { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            if (result == true)
            {
                // Every circuit and every public speaker congregation is reset to NotRequested,
                // and congregations are also marked unshared.
                foreach (var circuit in _nwsDataObject.CircuitsList.ToList())
                {
                    circuit.Status = CircuitSharedCongregationStatuses.NotRequested;
                }
                foreach (var publicSpeakerCongregation in _nwsDataObject.PublicSpeakerCongregationsList.ToList())
                {
                    publicSpeakerCongregation.Status = CircuitSharedCongregationStatuses.NotRequested;
                    publicSpeakerCongregation.Shared = false;
                }

                // Assignments are kept, but any RequestID is reset to 0 so none refers to a
                // request deleted below.
                foreach (var assignment in _nwsDataObject.AssignmentsList.Where(x => x.RequestID != 0))
                {
                    assignment.RequestID = 0;
                }
                foreach (var request in _nwsDataObject.PublicSpeakerRequestsList)
                {
                    _nwsDataObject.DeletePublicSpeakerRequest(request.ID);
                }
                // Turns the flag off and clears the last country and region codes, so those
                // choices start empty next time.
                _nwsDataObject.CongregationSchedule.PublicSpeakerSharingEnabled = false;
                _nwsDataObject.Settings.LastCountryCode = "";
                _nwsDataObject.Settings.LastRegionCode = "";

                // The status is set before the listener is stopped, and any exception thrown by
                // the stop call is ignored so the disable still completes.
                SharingStatus = SharingRequestStates.NotEnabled;
                try
                {
                    _nwsDataObject.PublicSpeakerSharingConnector.StopListenerAsync();
                }
                catch
                {
                }
            }
        }

        public ICommand CreateMyCircuit
        {
            get
            {
                return new RelayCommand(CreateMyCircuitExecute, CanCreateMyCircuitExecute);
            }
        }
        /// <summary>
        /// A country code is required, and "US" also requires a region. So "US" with an empty
        /// region gives false, while "GB" with no region gives true, given a non-expired program
        /// status and Edit access.
        /// </summary>
        private bool CanCreateMyCircuitExecute()
        {
            return !string.IsNullOrWhiteSpace(SelectedCountryCode)
                   && ((SelectedCountryCode == "US" && !string.IsNullOrWhiteSpace(SelectedRegionCode))
                       || SelectedCountryCode != "US")
                   && _nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired
                   && _nwsDataObject.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
        }

        #endregion
    }
}
