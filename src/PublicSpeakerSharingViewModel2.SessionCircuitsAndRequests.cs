using Google.Cloud.Firestore;
using MicroMvvm;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

public sealed partial class PublicSpeakerSharingViewModel2 : ObservableObject
{
    #region Session

    /// <summary>
    /// Opens the sharing session with the stored key and starts listening; local data waiting to be sent goes once
    /// it is open. A failure leaves the Error status with its message.
    /// </summary>
    private async Task ConnectAsync()
    {
        IsBusy = true;
        SharingStatus = SharingRequestStates.Connecting;
        try
        {
            EnsureSession();
            await connection.SignInAsync(appContext.CongregationSchedule.PublicSpeakerSharingAuthenticationKey1, CancellationToken.None);
            // The key the session was opened with, so a changed key is noticed by StartStopSharing.
            queuedCountryText = appContext.CongregationSchedule.PublicSpeakerSharingAuthenticationKey1;
            StartRealtimeListening();
            SharingStatus = SharingRequestStates.Connected;
            ErrorMessage = string.Empty;
        }
        catch (Exception ex)
        {
            SharingStatus = SharingRequestStates.Error;
            ErrorMessage = ex.Message;
        }
        finally
        {
            IsBusy = false;
        }

        if (SharingStatus == SharingRequestStates.Connected && appContext.HasPublicSpeakerSharingDataToSend1)
        {
            appContext.HasPublicSpeakerSharingDataToSend1 = false;
            await SaveUpdatesAsync();
        }
        RaiseAllSharingProperties();
    }

    /// <summary>
    /// With request set, asks for a verification code for the coordinator who enables (or recovers) sharing and
    /// starts the countdown before another may be asked for; otherwise the pending verification is dropped.
    /// </summary>
    private async Task SetSharingAccessAsync(bool request)
    {
        queuedRegionText = string.Empty;
        pollTimer.Stop();
        ResendVerificationCodeCounter = 0;
        VerificationCode = string.Empty;
        if (request)
        {
            IsBusy = true;
            try
            {
                EnsureSession();
                VerificationRecipientName = EnablingCoordinator.FullName;
                VerificationRecipientEmail = EnablingCoordinator.Email?.Trim();
                queuedRegionText = await connection.RequestVerificationCodeAsync(VerificationRecipientName, VerificationRecipientEmail, CancellationToken.None);
                ResendVerificationCodeCounter = 120;
                pollTimer.Start();
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
            }
            finally
            {
                IsBusy = false;
            }
        }

        foreach (string property in new[] { nameof(HasVerificationCode), nameof(NeedsSetup), nameof(VerificationRecipientName), nameof(VerificationRecipientEmail) })
            RaisePropertyChanged(property);
        CommandManager.InvalidateRequerySuggested();
    }

    /// <summary>
    /// Sends this congregation's shared details and away speakers while the session is open, and otherwise keeps
    /// them waiting for the next session. Listening starts again when the approved circuits have changed.
    /// </summary>
    private async Task SaveUpdatesAsync()
    {
        if (connection?.IsConnected != true)
        {
            appContext.HasPublicSpeakerSharingDataToSend1 = true;
            return;
        }

        var congregation = HelperMethods.CreatePublicSpeakerCongregation(appContext);
        congregation.ID = CongregationIDHash;
        if (await connection.SaveCongregationAsync(congregation, appContext.AwayPublicSpeakersList.Select(CloneLocalPerson).ToList()))
            StartRealtimeListening();
    }

    /// <summary>
    /// Saves the data; the sync checkpoints stay advanced only when this succeeds.
    /// </summary>
    private async Task RefreshCongregationsAsync()
    {
        if (!await appContext.SaveAsync())
            throw new IOException(appContext.ProgramUI.PleaseTryAgain);
    }

    /// <summary>
    /// Reads the shared congregations, speakers and requests again from the start.
    /// </summary>
    private void RefreshData()
    {
        appContext.DataTimestamps.PublicSpeakerSharingCheckpoints1.Clear();
        StartRealtimeListening();
    }

    /// <summary>
    /// Reads each changed document of the snapshot (a failed read stays with its change) and applies the batch on the
    /// UI thread.
    /// </summary>
    private async Task HandleSharingSnapshotAsync(PublicSpeakerSharingCollectionTypes collection, QuerySnapshot snapshot)
    {
        var changes = new List<(DocumentChange, JObject, Exception)>();
        foreach (var change in snapshot.Changes)
        {
            try
            {
                changes.Add((change, change.ChangeType == DocumentChange.Type.Removed ? null : await connection.ReadDocumentJsonAsync(collection, change.Document, CancellationToken.None, false), null));
            }
            catch (Exception ex)
            {
                changes.Add((change, null, ex));
            }
        }

        var refresher = new CheckpointRefresher { checkpoints = changes, context = new CollectionFilter { Owner = this, Collection = collection, Snapshot = snapshot } };
        await await Application.Current.Dispatcher.InvokeAsync(refresher.RefreshCheckpointsAsync);
    }

    #endregion

    #region Circuits

    /// <summary>
    /// Shows the congregations of the circuit with their memberships; the list stays as it was when they cannot be read.
    /// </summary>
    internal async Task JoinCircuitAsync(Circuit circuit)
    {
        if (connection?.IsConnected != true)
            return;

        IsLoading = true;
        try
        {
            var congregations = await connection.GetCircuitCongregationsAsync(circuit.ID);
            congregations.ForEach(c => c.CircuitName = circuit.Name);
            PublicSpeakerCongregations = new ObservableCollection<PublicSpeakerCongregation>(congregations);
            RaiseAllSharingProperties();
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
        }
        finally
        {
            IsLoading = false;
        }
    }

    /// <summary>
    /// Takes the circuit's name, country and region from the sharing store into the local circuit.
    /// </summary>
    private async Task GetCircuitAsync(string circuitID)
    {
        var circuit = await connection.GetCircuitAsync(circuitID);
        var localCircuit = appContext.CircuitsList.FirstOrDefault(c => c.ID == circuitID);
        if (circuit != null && localCircuit != null)
        {
            localCircuit.Name = circuit.Name;
            localCircuit.Country = circuit.Country;
            localCircuit.Region = circuit.Region;
        }
    }

    /// <summary>
    /// Approves (after confirmation) or denies the selected congregation's request to join the selected circuit, then
    /// shows the circuit's congregations again.
    /// </summary>
    private async void SetSelectedCongregationStatusAsync(CircuitSharedCongregationStatuses status)
    {
        if (status == CircuitSharedCongregationStatuses.Approved && !new MessageDialog4(appContext.ProgramUI.PublicSpeakerSharingApproveMessage1 + Environment.NewLine + appContext.ProgramUI.PublicSpeakerSharingApproveMessage2, appContext.ProgramUI.PublicSpeakerSharingContactByPhoneMessage, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
            return;

        IsBusy = true;
        try
        {
            await connection.SetMembershipStatusAsync(SelectedCircuit.ID, SelectedPublicSpeakerCongregation.ID, status);
            await JoinCircuitAsync(SelectedCircuit);
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
        }
        finally
        {
            IsBusy = false;
        }
    }

    #endregion

    #region Requests

    /// <summary>
    /// Loads a copy of the outgoing request (the selected one, or the one with this ID) for editing, with copies of
    /// its approvals, the requested congregation's speakers and the weekend schedule to pick dates from. A sent
    /// request that was never edited becomes Edited on the copy.
    /// </summary>
    private void StartEditExistingRequest(int requestId, bool showDialog)
    {
        var request = LoadRequestForEditing(requestId);
        NewEditOutgoingPublicSpeakerRequest = request == null ? null : new PublicSpeakerRequestItem(request);
        if (request?.Sent == true && request.RequestStatus == PublicSpeakerRequestStatuses.NewRequest)
            NewEditOutgoingPublicSpeakerRequest.RequestStatus = PublicSpeakerRequestStatuses.Edited;
        PublicSpeakersCanRequest = new ObservableCollection<Person>(appContext.PublicSpeakers.Where(p => request != null && p.CongregationID == request.RequestedCongregationID).OrderBy(p => p.LastName));
        RebuildIncomingSchedule();
        if (showDialog && request != null)
            new OutgoingPublicSpeakerRequestWindow { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
    }

    /// <summary>
    /// Loads the incoming request (the selected one, or the one with this ID) for the reply: copies of its
    /// approvals, with this congregation's away speakers to approve.
    /// </summary>
    private void StartEditIncomingRequest(int requestId, bool showDialog)
    {
        LoadRequestForEditing(requestId);
        NewEditOutgoingPublicSpeakerRequest = null;
        PublicSpeakersCanRequest = new ObservableCollection<Person>(appContext.AwayPublicSpeakersList.OrderBy(p => p.LastName));
        if (showDialog && editedRequest != null)
            new OutgoingPublicSpeakerRequestWindow { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
    }

    private PublicSpeakerRequestItem LoadRequestForEditing(int requestId)
    {
        editedRequest = requestId == 0 ? SelectedPublicSpeakerRequest : appContext.PublicSpeakerRequests1.FirstOrDefault(r => r.ID == requestId);
        isRefreshingCircuits = isCircuitsLoaded = isEditUnlocked = false;
        SendSuccess = false;
        PublicSpeakerRequestApprovals = new ObservableCollection<PublicSpeakerRequest2>(editedRequest?.PublicSpeakerRequestApprovals.Select(DelegateCache.Instance.CloneCheckpointForEdit) ?? Enumerable.Empty<PublicSpeakerRequest2>());
        SelectedPublicSpeakerRequestRequestedSpeakersAndOutlines = editedRequest?.RequestedSpeakersAndOutlines.ToList();
        SelectedPublicSpeakerRequestRequestedDates = editedRequest?.RequestedDates.ToList();
        return editedRequest;
    }

    /// <summary>
    /// Sends the outgoing request being edited, with the approvals as confirmed or cancelled here; when the send fails
    /// the request goes back to the status it had before.
    /// </summary>
    private async void SaveOutgoingRequestAsync(PublicSpeakerRequestStatuses previousStatus)
    {
        var request = NewEditOutgoingPublicSpeakerRequest;
        request.ActionRequired = false;
        request.PublicSpeakerRequestApprovals = new ObservableCollection<PublicSpeakerRequest2>(PublicSpeakerRequestApprovals.Select(DelegateCache.Instance.CloneCheckpointForSave));
        if (!await SaveRequestAsync(new PublicSpeakerRequestItem(request), false))
            request.RequestStatus = previousStatus;
    }

    /// <summary>
    /// Sends this congregation's reply to the incoming request: no approval left (or all cancelled) replies with no
    /// approvals, a changed approved outline makes it ConfirmedUpdated, otherwise the approvals are replied.
    /// </summary>
    private async void SendIncomingReplyAsync()
    {
        var reply = new PublicSpeakerRequestItem(editedRequest)
        {
            ActionRequired = false,
            PublicSpeakerRequestApprovals = new ObservableCollection<PublicSpeakerRequest2>(PublicSpeakerRequestApprovals.Select(DelegateCache.Instance.CloneCheckpointForSave))
        };
        reply.RequestStatus = reply.PublicSpeakerRequestApprovals.All(DelegateCache.Instance.IsCancelled) ? PublicSpeakerRequestStatuses.RepliedNoApprovals
            : isCircuitsLoaded ? PublicSpeakerRequestStatuses.ConfirmedUpdated : PublicSpeakerRequestStatuses.RepliedApprovals;
        await SaveRequestAsync(reply, true);
    }

    /// <summary>
    /// Sends the draft as a message on the selected request. The sent message is kept with the draft until it comes
    /// back with the request; a failure is kept as that request's message error.
    /// </summary>
    private async void SendRequestMessageAsync()
    {
        string documentId = SelectedPublicSpeakerRequest.DocumentID;
        var message = new JObject
        {
            [StringResolver.GetString(-280967211)] = Guid.NewGuid().ToString("N"),
            [StringResolver.GetString(-281005982)] = RequestMessageDraft,
            [StringResolver.GetString(-281005961)] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            [StringResolver.GetString(-281004446)] = CongregationIDHash
        };
        isInlineSearchActive = true;
        RaisePropertyChanged(nameof(IsSendingRequestMessage));
        try
        {
            await connection.AddRequestMessageAsync(documentId, message);
            if (jsonDocumentCache.TryGetValue(documentId, out JObject draft))
                draft[StringResolver.GetString(-280967211)] = message;
            requestMessageErrorText = string.Empty;
        }
        catch (Exception ex)
        {
            addressText = documentId;
            requestMessageErrorText = ex.Message;
        }
        finally
        {
            isInlineSearchActive = false;
            RaisePropertyChanged(nameof(IsSendingRequestMessage));
            RaisePropertyChanged(nameof(RequestMessageError));
            CommandManager.InvalidateRequerySuggested();
        }
    }

    /// <summary>
    /// Lists the outlines the selected speaker can give; with no speaker the list is empty.
    /// </summary>
    private void OnSelectedPublicSpeakerChanged()
    {
        OutlinesSpeakerCanGive = new ObservableCollection<Outline>(SelectedPublicSpeaker == null ? Enumerable.Empty<Outline>() : appContext.ProgramLanguageOutlines.Where(CanGiveSelectedOutline));
    }

    /// <summary>
    /// The speaker and outline to approve follow the selected requested pair: the first requested outline, else the
    /// first one the speaker can give.
    /// </summary>
    private void SetSelectedRequestedPublicSpeakerData()
    {
        SelectedRequestedPublicSpeaker = SelectedRequestedSpeakerAndOutlinePair == null ? null : PublicSpeakersCanRequest.FirstOrDefault(IsSelectedPairSpeaker);
        if (SelectedRequestedPublicSpeaker != null)
            SelectedOutlineNumber = SelectedRequestedSpeakerAndOutlinePair.Outlines.Count > 0 ? SelectedRequestedSpeakerAndOutlinePair.Outlines[0] : SelectedRequestedPublicSpeaker.PublicTalkNumbersCanGive.FirstOrDefault();
    }

    #endregion

    #region Helper classes

    private sealed class CollectionFilter
    {
        public PublicSpeakerSharingViewModel2 Owner;
        public PublicSpeakerSharingCollectionTypes Collection;
        public QuerySnapshot Snapshot;

        internal bool MatchesCollection(PublicSpeakerSharingCheckpoint1 checkpoint) => checkpoint.Collection == Collection;
    }

    private sealed class CircuitDeleteContext
    {
        public Circuit circuit;

        internal bool IsDifferentCircuit(Circuit other) => other.ID != circuit.ID;
    }

    private sealed class JsonCircuitMatchContext
    {
        public string circuitId;

        internal bool MatchesJsonCircuit(JObject entry) => entry.Value<string>(StringResolver.GetString(-280967211)) == circuitId;
    }

    private sealed class AssignmentRequestContext
    {
        public PublicSpeakerRequestItem request;
    }

    private sealed class ApprovalAssignmentContext
    {
        public AssignmentRequestContext requestContext;
        public PublicSpeakerRequest2 speakerAssignment;

        internal bool MatchesAssignmentDate(Assignment assignment) => assignment.RequestID == requestContext.request.ID && assignment.Date.Date == speakerAssignment.Date.Date;

        internal bool MatchesSpeakerCongregation(Person person) => person.CongregationID == requestContext.request.RequestedCongregationID && person.MatchesPersonIDOrID(speakerAssignment.SpeakerID);

        internal bool MatchesSpecialWeekend(WeekendMeetingSchedule schedule) => schedule.Date.Date == speakerAssignment.Date.Date;
    }

    private sealed class CircuitIdMatcher2
    {
        public Circuit Circuit;

        internal bool MatchesCircuitId(Circuit circuit) => circuit.ID == Circuit.ID;
    }

    private sealed class CircuitMatchContext
    {
        public PublicSpeakerRequestItem Request;

        internal bool MatchesRequestCircuit(Circuit circuit) => circuit.ID == Request.CircuitID;
    }

    private sealed class DocumentMatchContext
    {
        public PublicSpeakerSharingViewModel2 owner;
    }

    #endregion
}
