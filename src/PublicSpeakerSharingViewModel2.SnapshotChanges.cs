/*
 * Folds live Firestore changes for public speaker sharing into the local app context and exposes
 * the commands that drive the sharing setup. Per-document changes go through HandleDocumentChange,
 * which routes by collection type: Public documents go to ApplyCongregationSnapshot, Private
 * documents go to ApplyCongregationChange, and everything else is treated as a speaker request.
 * ApplyQuerySnapshot handles documents that no longer appear in a full query result. Most methods
 * read and write shared state on appContext, and they also use the view model's caches
 * (jsonDocumentCache, documentSnapshotCache) and the refresh timer. RaiseAllSharingProperties
 * pushes the resulting state to the UI.
 */
using Google.Cloud.Firestore;
using MicroMvvm;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

public sealed partial class PublicSpeakerSharingViewModel2 : ObservableObject
{
    /// <summary>
    /// Each of these command properties builds a new RelayCommand on every read, so the can-execute
    /// lambdas see current state each time a binding asks.
    /// </summary>
    public ICommand CancelEnable => new RelayCommand(() => SetSharingAccessAsync(false), IsNotBusy);

    public ICommand EnablePublicSpeakerSharing => new RelayCommand(() => SetSharingAccessAsync(true), () => !HasVerificationCode && CanEnablePublicSpeakerSharing());

    public ICommand ResendVerificationCode => new RelayCommand(ShowVerificationDialog, CanResendVerification);

    public ICommand RecoverAccount => new RelayCommand(RequestAuthenticationCode, () => CanManageSharing() && IsSharingCoordinator);

    /// <summary>
    /// The code must be exactly six characters, all accepted by char.IsDigit, so "12345" or
    /// "12a456" keep the command disabled.
    /// </summary>
    public ICommand VerifyEmailCode => new RelayCommand(VerifyAuthenticationCode, () => CanManageSharing() && IsSharingCoordinator && HasVerificationCode && VerificationCode?.Length == 6 && VerificationCode.All(ch => char.IsDigit(ch)));

    public ICommand Reconnect => new RelayCommand(ReconnectAsync, CanManageSharing);

    /// <summary>
    /// Does the same as Reconnect, with the same guard, under a second binding name.
    /// </summary>
    public ICommand RefreshWaitingPublicSpeakerSharing => new RelayCommand(ReconnectAsync, CanManageSharing);

    public ICommand DisableSharing => new RelayCommand(DisableSharingAsync, () => CanManageSharing() && appContext.CongregationSchedule.PublicSpeakerSharingEnabled);

    /// <summary>
    /// Shared guard for the management commands. It needs a sharing change pending, no poll
    /// running, no busy state and edit rights for sharing administration.
    /// </summary>
    private bool CanManageSharing() => isSharingChanged && !isPolling && !IsBusy && CanEditSharingAdministration;

    private bool CanEnablePublicSpeakerSharing()
    {
        // Setup can only start once no congregation access check has run and a server region is
        // chosen. After that, the result depends on the setup contact details being complete.
        if (CanManageSharing() && IsSharingCoordinator && NeedsSetup && !isCongregationAccessChecked && SelectedServerRegion != null)
        {
            return HasCompleteSetupContactDetails;
        }
        return false;
    }

    private void ShowVerificationDialog()
    {
        // Rechecks the resend guard, because the method can also be called directly and not only
        // through the command.
        if (ResendVerificationCode.CanExecute(null))
        {
            var verifyEmailWindow = new NoticeDialog(appContext.ProgramUI.AreYouSure, string.Empty, string.Empty);

            //Set the properties of the window
            verifyEmailWindow.Owner = Application.Current.MainWindow;
            verifyEmailWindow.DataContext = this;

            if (verifyEmailWindow.ShowDialog() == true)
            {
                // Re-enables sharing without awaiting, so the dialog handler returns at once. Only
                // a true dialog result triggers it.
                _ = SetSharingAccessAsync(true);
            }
        }
    }

    /// <summary>
    /// Merges an incoming private congregation and its speakers into the local lists. It reuses
    /// local circuit data, IDs and notes where it can find a match.
    /// </summary>
    private void ApplyCongregationChange(PublicSpeakerCongregation congregation, List<Person> speakers)
    {
        var existingCongregation = appContext.PublicSpeakerCongregationsList.FirstOrDefault(c => c.ID == congregation.ID);
        // Take(2) is enough to tell whether a name is unique. Exactly one other congregation with
        // the same name and a different ID is treated as the one being replaced. With two or more
        // such matches, nothing is replaced.
        var namedCongregations = appContext.PublicSpeakerCongregationsList.Where(c => c.ID != congregation.ID && c.Name == congregation.Name).Take(2).ToList();
        var replacedCongregation = namedCongregations.Count == 1 ? namedCongregations[0] : null;
        // An ID match wins over a name match. The merged congregation keeps the local circuit
        // fields and timestamp, not the incoming ones.
        var matchingCongregation = existingCongregation ?? replacedCongregation;
        if (matchingCongregation != null)
        {
            congregation.CircuitID = matchingCongregation.CircuitID;
            congregation.CircuitName = matchingCongregation.CircuitName;
            congregation.Timestamp = matchingCongregation.Timestamp;
            congregation.SyncCircuitID = matchingCongregation.SyncCircuitID;
        }
        appContext.AddOrUpdatePublicSpeakerCongregation(congregation, true);

        // Speakers of the replaced congregation start out unmatched and are claimed one by one
        // below. Any left over are moved to the new congregation afterwards.
        var unmatchedSpeakers = replacedCongregation == null ? new List<Person>() : appContext.PublicSpeakersList.Where(p => p.CongregationID == replacedCongregation.ID).ToList();
        foreach (var speaker in speakers)
        {
            var speakerId = speaker.ID;
            var existingSpeaker = appContext.PublicSpeakersList.FirstOrDefault(p => p.ID == speakerId && p.CongregationID == congregation.ID);
            if (existingSpeaker == null)
            {
                // A name match only counts when exactly one unclaimed speaker has that full name.
                // Removing the claimed speaker stops a second incoming speaker with the same name
                // from taking it as well.
                var namedSpeakers = unmatchedSpeakers.Where(p => p.FullName == speaker.FullName).Take(2).ToList();
                if (namedSpeakers.Count == 1)
                {
                    existingSpeaker = namedSpeakers[0];
                    unmatchedSpeakers.Remove(existingSpeaker);
                }
            }
            // The ID comes from the matched local speaker if there is one. Otherwise the incoming
            // ID is kept unless any public speaker already uses it. For example, incoming ID 42
            // that is already taken gets a freshly generated ID, and 42 is kept as LegacyPersonID.
            speaker.ID = existingSpeaker?.ID ?? (appContext.PublicSpeakers.Any(p => p.ID == speakerId) ? appContext.GenerateUniquePersonId() : speakerId);
            if (speaker.ID != speakerId)
            {
                speaker.LegacyPersonID = speakerId;
            }
            speaker.CongregationID = congregation.ID;
            // A speaker with no local match gets timestamp 0.
            speaker.Timestamp = existingSpeaker?.Timestamp ?? 0L;
            if (existingSpeaker != null)
            {
                speaker.Notes = existingSpeaker.Notes;
            }
            appContext.AddOrUpdatePublicSpeaker(speaker, true);
        }

        // Remaining speakers and every assignment that points at the replaced congregation are
        // re-pointed first. Only then is that congregation deleted, so no reference is left
        // dangling.
        if (replacedCongregation != null)
        {
            foreach (var person in unmatchedSpeakers)
            {
                person.CongregationID = congregation.ID;
            }
            foreach (var assignment in appContext.AssignmentsList)
            {
                if (assignment.PublicSpeakerCongregationID == replacedCongregation.ID)
                {
                    assignment.PublicSpeakerCongregationID = congregation.ID;
                }
                if (assignment.OutgoingTalkCongregationID == replacedCongregation.ID)
                {
                    assignment.OutgoingTalkCongregationID = congregation.ID;
                }
            }
            appContext.DeleteCongregation(replacedCongregation.ID);
        }
    }

    private void HandleDocumentChange(PublicSpeakerSharingCollectionTypes collectionType, DocumentChange change, JObject json)
    {
        var snapshot = change.Document;
        // The flag is true only when the field exists and holds true. A missing field leaves
        // deletedValue false.
        bool isDeleted = snapshot.TryGetValue<bool>(StringResolver.GetString(-280918203), out bool deletedValue) & deletedValue;

        if (collectionType == PublicSpeakerSharingCollectionTypes.Public)
        {
            ApplyCongregationSnapshot(snapshot, isDeleted);
            return;
        }

        if (collectionType == PublicSpeakerSharingCollectionTypes.Private)
        {
            // The congregation's own private document is ignored, as are removals and changes that
            // arrive without a JSON body.
            if (snapshot.Id == CongregationIDHash)
            {
                return;
            }
            var existingCongregation = appContext.PublicSpeakerCongregations.FirstOrDefault(c => c.ID == snapshot.Id);
            if (change.ChangeType == DocumentChange.Type.Removed)
            {
                return;
            }
            if (json == null)
            {
                return;
            }
            // A missing congregation or speakers section aborts the whole change with
            // InvalidDataException.
            var congregation = json[StringResolver.GetString(-280969035)]?.ToObject<PublicSpeakerCongregation>()
                ?? throw new InvalidDataException(StringResolver.GetString(-280697465));
            var speakers = json[StringResolver.GetString(-281014815)]?.ToObject<List<Person>>()
                ?? throw new InvalidDataException(StringResolver.GetString(-280697369));

            congregation.ID = snapshot.Id;
            // Membership, shared state and expiry are local-only, so they are copied from any
            // existing entry. Name, status and type also keep their local values when the
            // congregation is already known.
            congregation.Memberships = existingCongregation?.Memberships ?? new List<Circuit>();
            congregation.Shared = existingCongregation?.Shared ?? false;
            congregation.ExpiryDate = existingCongregation?.ExpiryDate;
            if (existingCongregation != null)
            {
                congregation.Name = existingCongregation.Name;
                congregation.Status = existingCongregation.Status;
                congregation.Type = existingCongregation.Type;
            }
            ApplyCongregationChange(congregation, speakers);
            return;
        }

        var existingRequest = appContext.PublicSpeakerRequests1.FirstOrDefault(r => r.DocumentID == snapshot.Id);
        // A document flagged as deleted drops the request from the list, even when the change
        // itself is not a removal.
        if (isDeleted)
        {
            RemoveRequestFromList(snapshot.Id);
            return;
        }
        if (change.ChangeType == DocumentChange.Type.Removed || json == null)
        {
            return;
        }

        // The request section is required, but the response section may be absent.
        var requestJson = json[StringResolver.GetString(-281005859)] as JObject ?? throw new InvalidDataException(StringResolver.GetString(-280692424));
        var responseJson = json[StringResolver.GetString(-281006050)] as JObject;
        var request = requestJson.ToObject<PublicSpeakerRequestItem>();
        var response = responseJson?.ToObject<PublicSpeakerRequestItem>();

        request.RequestHistory = GroupRequestJson(requestJson, responseJson);
        request.ID = existingRequest?.ID ?? appContext.GenerateRequestId();
        request.DocumentID = snapshot.Id;
        request.RequesterCongregationID = snapshot.GetValue<string>(StringResolver.GetString(-281006030));
        request.RequestedCongregationID = snapshot.GetValue<string>(StringResolver.GetString(-281006073));
        request.ExpiryDate = snapshot.GetValue<Timestamp>(StringResolver.GetString(-280918197)).ToDateTime();
        request.Sent = true;
        request.Messages = new JArray();

        var latestMessage = requestJson[StringResolver.GetString(-280692608)] as JObject;
        if (latestMessage != null && latestMessage[StringResolver.GetString(-281005982)]?.Type == JTokenType.String)
        {
            // The latest message is added only if its type field is a string and its time parses
            // as a long between 0 and 253402300799999 inclusive. The copy is tagged with the
            // requester congregation ID.
            if (long.TryParse(latestMessage[StringResolver.GetString(-281005961)]?.ToString(), out long messageTime) && messageTime >= 0L && messageTime <= 253402300799999L)
            {
                var message = (JObject)latestMessage.DeepClone();
                message[StringResolver.GetString(-281004446)] = request.RequesterCongregationID;
                request.Messages.Add(message);
            }
        }

        foreach (var message in json[StringResolver.GetString(-281004515)] as JArray ?? new JArray())
        {
            request.Messages.Add(message.DeepClone());
        }

        // A cached pending message that now shows up among the request messages has been
        // delivered. It is dropped from the cache, and the error text is cleared when the current
        // address matches this document.
        if (jsonDocumentCache.TryGetValue(snapshot.Id, out var cachedJson) && cachedJson[StringResolver.GetString(-280967211)] != null
            && request.Messages.Any(m => JToken.DeepEquals(m, cachedJson[StringResolver.GetString(-280967211)])))
        {
            jsonDocumentCache.Remove(snapshot.Id);
            if (addressText == snapshot.Id)
            {
                requestMessageErrorText = string.Empty;
            }
            RaisePropertyChanged(StringResolver.GetString(-280691078));
            RaisePropertyChanged(StringResolver.GetString(-280691104));
        }

        // A response newer than the request supplies the status, approvals, log and timestamp.
        bool hasNewerResponse = response != null && response.Timestamp > request.Timestamp;
        if (hasNewerResponse)
        {
            request.Timestamp = response.Timestamp;
            request.RequestStatus = response.RequestStatus;
            request.PublicSpeakerRequestApprovals = response.PublicSpeakerRequestApprovals;
            request.RequestLog = response.RequestLog;
        }
        // Snapshots older than the stored request are ignored, so out-of-order events cannot roll
        // it back.
        if (existingRequest != null && request.Timestamp < existingRequest.Timestamp)
        {
            return;
        }

        bool isOwnRequest = request.RequesterCongregationID == CongregationIDHash;
        bool isNewer = existingRequest == null || request.Timestamp > existingRequest.Timestamp;
        // Once ActionRequired is set, it stays set. Otherwise it becomes true only for a newer
        // version. For the requester that means a new response arrived; for the other side it
        // means the request changed without a newer response.
        request.ActionRequired = existingRequest?.ActionRequired == true || isNewer && (isOwnRequest ? hasNewerResponse : !hasNewerResponse);
        request.Deleted = existingRequest?.Deleted ?? false;
        // The snapshot is cached before the upsert, keyed by document ID.
        documentSnapshotCache[snapshot.Id] = snapshot;
        appContext.UpsertPublicSpeakerRequest(request);

        if (SelectedPublicSpeakerRequest?.DocumentID == request.DocumentID)
        {
            // The user counts as editing while circuits refresh, or while an outgoing draft exists
            // whose message differs from the queued status text. In that case the selection is
            // updated but the draft is not reloaded.
            bool isEditing = isRefreshingCircuits || NewEditOutgoingPublicSpeakerRequest != null && NewEditOutgoingPublicSpeakerRequest.Message != queuedStatusText;
            SelectedPublicSpeakerRequest = request;
            if (isNewer && !isEditing)
            {
                editedRequest = null;
                LoadSelectedOutgoingRequest();
            }
        }
    }

    private void ApplyCongregationSnapshot(DocumentSnapshot snapshot, bool isDeleted)
    {
        var existingCongregation = appContext.PublicSpeakerCongregations.FirstOrDefault(c => c.ID == snapshot.Id);
        // Known congregations are updated in place. Unknown ones get a new object keyed by the
        // document ID.
        var congregation = existingCongregation ?? new PublicSpeakerCongregation { ID = snapshot.Id };

        var memberships = snapshot.GetValue<Dictionary<string, object>>(StringResolver.GetString(-281004464));
        var circuits = memberships.Select(DelegateCache.Instance.CircuitFromSnapshot).ToList();

        congregation.Name = snapshot.GetValue<string>(StringResolver.GetString(-280940588));
        congregation.ExpiryDate = snapshot.GetValue<Timestamp>(StringResolver.GetString(-280918197)).ToDateTime();
        congregation.Memberships = circuits;
        // Shared is true only if the document is not deleted and one of the congregation's
        // approved circuits is also in MyCircuitsList.
        congregation.Shared = !isDeleted && circuits.Any(c => c.Status == CircuitSharedCongregationStatuses.Approved && MyCircuitsList.Any(m => m.ID == c.ID));

        // New congregations are added unless they are this congregation's own or are deleted.
        // Everything below this check runs only for the own congregation.
        if (existingCongregation == null && snapshot.Id != CongregationIDHash && !isDeleted)
        {
            appContext.AddOrUpdatePublicSpeakerCongregation(congregation, true);
        }
        if (snapshot.Id != CongregationIDHash)
        {
            return;
        }

        var approvedCircuitIds = circuits.Where(c => c.Status == CircuitSharedCongregationStatuses.Approved).Select(c => c.ID);
        // If the approved circuit IDs differ from the connection's, a refresh is scheduled after
        // one second.
        if (!new HashSet<string>(approvedCircuitIds).SetEquals(connection.ApprovedCircuitIDs))
        {
            refreshTimer.Interval = TimeSpan.FromSeconds(1);
            refreshTimer.Start();
        }

        foreach (var circuit in appContext.CircuitsList)
        {
            var membership = circuits.FirstOrDefault(c => c.ID == circuit.ID);
            // Local circuits missing from the memberships fall back to NotRequested and Guest.
            circuit.Status = membership?.Status ?? CircuitSharedCongregationStatuses.NotRequested;
            circuit.Type = membership?.Type ?? CircuitSharedTypes.Guest;
        }

        // Circuits that appear only in the memberships are saved as new local circuits.
        foreach (var circuit in circuits.Where(c => !appContext.CircuitsList.Any(x => x.ID == c.ID)))
        {
            appContext.SaveCircuit(circuit, true);
        }
    }

    private void ApplyQuerySnapshot(PublicSpeakerSharingCollectionTypes collectionType, QuerySnapshot snapshot)
    {
        // Finds the IDs registered for this collection type. With none, nothing is cleaned up.
        var scopes = collectionTypeNames.Where(c => c.Item1 == collectionType).Select(c => c.Item2).ToList();
        if (scopes.Count == 0)
        {
            return;
        }
        var documentIds = new HashSet<string>(snapshot.Documents.Select(d => d.Id));

        if (collectionType == PublicSpeakerSharingCollectionTypes.Requests)
        {
            // ToList copies the matches so that removing files does not change the sequence being
            // enumerated. Requests whose document is gone have their assignments unlinked
            // (RequestID 0) before the request file is removed.
            foreach (var request in appContext.PublicSpeakerRequests1.Where(r => r.DocumentID != null && !documentIds.Contains(r.DocumentID)).ToList())
            {
                foreach (var assignment in appContext.AssignmentsList.Where(a => a.RequestID == request.ID))
                {
                    assignment.RequestID = 0;
                }
                appContext.RemovePublicSpeakerRequestFile(request);
            }
        }
        else
        {
            // Congregations registered for this collection but missing from the query result lose
            // their shared flag. This happens only for the Public collection.
            foreach (var congregation in appContext.PublicSpeakerCongregations.Where(c => scopes.Contains(c.ID) && !documentIds.Contains(c.ID)).ToList())
            {
                if (collectionType == PublicSpeakerSharingCollectionTypes.Public)
                {
                    congregation.Shared = false;
                }
            }
        }
    }

    private void RaiseAllSharingProperties()
    {
        // Raises change notifications for a fixed set of sharing properties, one by one.
        foreach (string propertyName in new[]
        {
            StringResolver.GetString(-280692936), StringResolver.GetString(-280693837), StringResolver.GetString(-280697352),
            StringResolver.GetString(-280697379), StringResolver.GetString(-280697546), StringResolver.GetString(-280697584),
            StringResolver.GetString(-280692888), StringResolver.GetString(-280692921), StringResolver.GetString(-280692193),
            StringResolver.GetString(-280694371), StringResolver.GetString(-280694308), StringResolver.GetString(-280694419),
            StringResolver.GetString(-280692615), StringResolver.GetString(-280694441), StringResolver.GetString(-280694594),
            StringResolver.GetString(-280691787), StringResolver.GetString(-280693954)
        })
        {
            RaisePropertyChanged(propertyName);
        }

        // countryCodeBackup holds a circuit ID waiting to be selected. It is cleared only once
        // MyCircuitsList contains that circuit, so a later call can try again.
        if (countryCodeBackup != null)
        {
            var circuit = MyCircuitsList.FirstOrDefault(c => c.ID == countryCodeBackup);
            if (circuit != null)
            {
                SelectedCircuit = circuit;
                countryCodeBackup = null;
            }
        }

        // Raised after the selection step, so this property reflects the restored circuit. The
        // dependent state notifications and the contact update follow.
        RaisePropertyChanged(StringResolver.GetString(-280692633));
        NotifyPublicSpeakerStateChanged();
        NotifyOutgoingStateChanged();
        NotifyAdministrationChanged();
        UpdateContactInformation();
    }
}
