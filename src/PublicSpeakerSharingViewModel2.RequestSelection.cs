/*
 * Backs the public speaker sharing screen. It exposes the selected congregation with its contact
 * text, and the speaker requests filtered by direction, search text and status. For the selected
 * request it gives the history, messages and a per-request message draft, plus flags that decide
 * which reply and edit actions appear. Setters compare old and new values, store the new one in a
 * backing field and raise change notifications for computed properties that depend on it, so bound
 * views re-read them. Selection flows through SelectedPublicSpeakerRequest, and filter changes may
 * clear it only after ConfirmDiscardChanges agrees. Request lists are rebuilt from
 * appContext.PublicSpeakerRequests1 on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MicroMvvm;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;

public sealed partial class PublicSpeakerSharingViewModel2 : ObservableObject
{
    /// <summary>
    /// Builds two three-line blocks for SelectedSharingCongregationDetails, one for the COBE
    /// contact and one for the PTC contact, each as "First Last", then phone, then email. With no
    /// details selected, both become empty. The work is synchronous, and the completed task only
    /// lets callers await it.
    /// </summary>
    public Task UpdateContactInformation()
    {
        PublicSpeakerCongregation p = SelectedSharingCongregationDetails;
        SelectedPublicSpeakerCongregationCOBEInformation = p == null ? String.Empty : p.COBEFirstName + " " + p.COBELastName + Environment.NewLine + p.COBEPhone + Environment.NewLine + p.COBEEmail;
        SelectedPublicSpeakerCongregationPTCInformation = p == null ? String.Empty : p.PTCFirstName + " " + p.PTCLastName + Environment.NewLine + p.PTCPhone + Environment.NewLine + p.PTCEmail;
        return Task.CompletedTask;
    }
    public PublicSpeakerCongregation SelectedPublicSpeakerCongregation
    {
        get => selectedCongregation;

        // The setter raises every property derived from the selected congregation, including
        // submit availability and the footer. Two of those names are resolved at runtime through
        // StringResolver.
        set
        {
            if (selectedCongregation != value)
            {
                selectedCongregation = value;
                RaisePropertyChanged(nameof(SelectedPublicSpeakerCongregation));
                RaisePropertyChanged(nameof(IsCongregationSelected));
                RaisePropertyChanged("CanSubmitCreateRequest");
                RaisePropertyChanged("CanSubmitEditRequest");
                RaisePropertyChanged("RequestFooter");
                RaisePropertyChanged(StringResolver.GetString(-280694594));
                RaisePropertyChanged(StringResolver.GetString(-280691787));
            }
        }
    }
    public bool IsCongregationSelected => SelectedPublicSpeakerCongregation != null;
    public string SelectedPublicSpeakerCongregationCOBEInformation
    {
        get => cobeInformation;

        set
        {
            if (cobeInformation != value)
            {
                cobeInformation = value;
                RaisePropertyChanged(nameof(SelectedPublicSpeakerCongregationCOBEInformation));
            }
        }
    }
    /// <summary>
    /// The PTC text is kept in the circuitNameFilter field, and the setter notifies only when the
    /// text actually changes.
    /// </summary>
    public string SelectedPublicSpeakerCongregationPTCInformation
    {
        get => circuitNameFilter;

        set
        {
            if (circuitNameFilter != value)
            {
                circuitNameFilter = value;
                RaisePropertyChanged(nameof(SelectedPublicSpeakerCongregationPTCInformation));
            }
        }
    }
    /// <summary>
    /// Count() re-enumerates MyCircuitsList on every read.
    /// </summary>
    public bool ShowNoMyCircuits => MyCircuitsList.Count() == 0;
    public bool ShowSelectCountry => String.IsNullOrWhiteSpace(SelectedCountryCode);
    /// <summary>
    /// The region prompt appears only when the selected country equals one runtime-resolved code
    /// and no region has been chosen yet.
    /// </summary>
    public bool ShowSelectRegion => SelectedCountryCode == StringResolver.GetString(-281008441) && String.IsNullOrWhiteSpace(SelectedRegionCode);
    /// <summary>
    /// True only when neither the country prompt nor the region prompt applies and Circuits is
    /// empty, so an empty list is not reported before the location is fully chosen.
    /// </summary>
    public bool ShowNoCircuits => !String.IsNullOrWhiteSpace(SelectedCountryCode) && !(SelectedCountryCode == StringResolver.GetString(-281008441) && String.IsNullOrWhiteSpace(SelectedRegionCode)) && Circuits.Count() == 0;
    /// <summary>
    /// Stores into detailsText without raising a change notification, so bindings are not told when
    /// code assigns it.
    /// </summary>
    public string NewCircuitName
    {
        get => detailsText;
        set => detailsText = value;
    }
    public bool OutgoingRequestsSelected
    {
        get => isMyCircuitsOnly;

        // Switching direction changes which requests RequestsList returns and relabels the status
        // options. It also clears the selection, because the selected request belongs to the other
        // list. Clearing goes through the SelectedPublicSpeakerRequest setter, so everything
        // derived from it refreshes.
        set
        {
            if (isMyCircuitsOnly != value)
            {
                isMyCircuitsOnly = value;
                RaisePropertyChanged(nameof(OutgoingRequestsSelected));
                RaisePropertyChanged(nameof(InlineRequestStatusOptions));
                RaisePropertyChanged("CreateRequestFooterTip");

                SelectedPublicSpeakerRequest = null;
            }
        }
    }

    public string InlineRequestSearchText
    {
        get => congregationHint;
        set
        {
            // Null is normalized to empty, so FilterRequests can always call Trim on the stored
            // text.
            string newValue = value ?? string.Empty;
            if (congregationHint == newValue) return;

            // If the selected request would fall out of the new filter, clear it.
            if (SelectedPublicSpeakerRequest != null && !FilterRequests(newValue, inlineStatusFilter).Contains(SelectedPublicSpeakerRequest))
            {
                if (!ConfirmDiscardChanges(false))
                {
                    // Raising the change without storing the value makes the binding read back the
                    // old text, which undoes the edit in the view.
                    RaisePropertyChanged(nameof(InlineRequestSearchText));
                    return;
                }

                SelectedPublicSpeakerRequest = null;
            }

            congregationHint = newValue;
            RaisePropertyChanged(nameof(InlineRequestSearchText));
            RaisePropertyChanged(nameof(FilteredInlineRequests));
        }
    }

    public PublicSpeakerRequestStatuses? InlineRequestStatusFilter
    {
        get => inlineStatusFilter;
        set
        {
            // Works like the search setter, but tests the selection against the current search
            // text and the new status. A null status means no status filter.
            PublicSpeakerRequestStatuses? newValue = value;
            if (inlineStatusFilter == newValue)
                return;

            // If the selected request would fall out of the new filter, clear it.
            if (SelectedPublicSpeakerRequest != null && !FilterRequests(congregationHint, newValue).Contains(SelectedPublicSpeakerRequest))
            {
                if (!ConfirmDiscardChanges(false))
                {
                    RaisePropertyChanged(nameof(InlineRequestStatusFilter));
                    return;
                }

                SelectedPublicSpeakerRequest = null;
            }

            inlineStatusFilter = newValue;
            RaisePropertyChanged(nameof(InlineRequestStatusFilter));
            RaisePropertyChanged(nameof(FilteredInlineRequests));
        }
    }
    /// <summary>
    /// Rebuilt on each read. The first entry has a null key, which means all statuses. The labels
    /// for new requests and replies with approvals depend on direction, which is why the direction
    /// setter raises this property. Edited and ConfirmedUpdated have no entry, so those requests
    /// appear only under the all option.
    /// </summary>
    public List<KeyValuePair<PublicSpeakerRequestStatuses?, string>> InlineRequestStatusOptions => new List<KeyValuePair<PublicSpeakerRequestStatuses?, string>>
    {
        new KeyValuePair<PublicSpeakerRequestStatuses?, string>(null, appContext.ProgramUI.All),
        new KeyValuePair<PublicSpeakerRequestStatuses?, string>(PublicSpeakerRequestStatuses.NewRequest, UiLabelResolver.GetSpeakerRequestStatusLabel(appContext.ProgramUI, PublicSpeakerRequestStatuses.NewRequest, OutgoingRequestsSelected, false)),
        new KeyValuePair<PublicSpeakerRequestStatuses?, string>(PublicSpeakerRequestStatuses.RepliedApprovals, UiLabelResolver.GetSpeakerRequestStatusLabel(appContext.ProgramUI, PublicSpeakerRequestStatuses.RepliedApprovals, OutgoingRequestsSelected, false)),
        new KeyValuePair<PublicSpeakerRequestStatuses?, string>(PublicSpeakerRequestStatuses.RepliedNoApprovals, appContext.ProgramUI.NoApprovedSpeakers),
        new KeyValuePair<PublicSpeakerRequestStatuses?, string>(PublicSpeakerRequestStatuses.Confirmed, appContext.ProgramUI.Confirmed),
        new KeyValuePair<PublicSpeakerRequestStatuses?, string>(PublicSpeakerRequestStatuses.Cancelled, appContext.ProgramUI.Cancelled)
    };
    public List<PublicSpeakerRequestItem> FilteredInlineRequests => FilterRequests(congregationHint, inlineStatusFilter);

    /// <summary>
    /// Keeps a request when the trimmed search is empty, or when the requested or requester
    /// congregation name contains it, ignoring case in the current culture; a missing name counts
    /// as empty. The request must also match the status filter when one is set. For example, "
    /// north " becomes "north" and matches "North Hill". The filter setters also call this to test
    /// whether the selection survives a new filter.
    /// </summary>
    private List<PublicSpeakerRequestItem> FilterRequests(string searchText, PublicSpeakerRequestStatuses? statusFilter)
    {
        string search = searchText.Trim();
        return RequestsList.Where(r =>
            (search.Length == 0 || (GetCongregationName(r.RequestedCongregationID, null) ?? string.Empty).IndexOf(search, StringComparison.CurrentCultureIgnoreCase) >= 0 || (GetCongregationName(r.RequesterCongregationID, null) ?? string.Empty).IndexOf(search, StringComparison.CurrentCultureIgnoreCase) >= 0) &&
            (!statusFilter.HasValue || r.RequestStatus == statusFilter.Value)).ToList();
    }
    /// <summary>
    /// Shows requestMessageErrorText only when the selected request's DocumentID equals
    /// addressText, so an error stored for one request is hidden while another request is selected.
    /// </summary>
    public string RequestMessageError => SelectedPublicSpeakerRequest?.DocumentID == addressText ? requestMessageErrorText : string.Empty;
    public bool IsOpeningMessageQueued
    {
        get => isActionPending;
        private set => isActionPending = value;
    }
    /// <summary>
    /// A new command is created on each read. The change is raised here by hand because the private
    /// setter does not notify. The command is enabled by CanSaveOutgoingRequest.
    /// </summary>
    public ICommand QueueOrEditOpeningMessage => new RelayCommand(() =>
    {
        IsOpeningMessageQueued = !IsOpeningMessageQueued;
        RaisePropertyChanged(nameof(IsOpeningMessageQueued));
    }, CanSaveOutgoingRequest);

    /// <summary>
    /// Composing needs edit access and a selected request that has been sent; with no selection the
    /// result is false.
    /// </summary>
    public bool CanComposeRequestMessage => HasPublicSpeakerSharingEditAccess && (SelectedPublicSpeakerRequest?.Sent ?? false);
    public bool IsSendingRequestMessage => isInlineSearchActive;
    public string RequestMessageDraft
    {
        // Drafts live in jsonDocumentCache, keyed by request DocumentID, each as a JObject with
        // one runtime-named property. With no selection or no cached draft, the getter returns
        // empty.
        get
        {
            string requestDocID = SelectedPublicSpeakerRequest?.DocumentID;
            return requestDocID == null || !jsonDocumentCache.TryGetValue(requestDocID, out JObject draft) ? string.Empty : draft.Value<string>(StringResolver.GetString(-281005982));
        }

        set
        {
            string requestDocID = SelectedPublicSpeakerRequest?.DocumentID;
            // Writes are ignored when nothing is selected or the text is unchanged. An empty value
            // removes the cache entry, so the getter falls back to the empty string.
            if (requestDocID == null || value == RequestMessageDraft)
                return;

            if (String.IsNullOrEmpty(value)) jsonDocumentCache.Remove(requestDocID);
            else jsonDocumentCache[requestDocID] = new JObject { [StringResolver.GetString(-281005982)] = value };

            RaisePropertyChanged(nameof(RequestMessageDraft));
            // Prompts WPF to re-evaluate command CanExecute, so send availability follows the
            // edited draft.
            CommandManager.InvalidateRequerySuggested();
        }
    }

    /// <summary>
    /// Entries that are not JSON objects are skipped, and each object is mapped through
    /// ParseCongregationRecord. With no selection or no messages, the result is an empty sequence.
    /// </summary>
    public IEnumerable<object> SelectedRequestMessages => (SelectedPublicSpeakerRequest?.Messages ?? new JArray()).OfType<JObject>().Select(m => (object)ParseCongregationRecord(m));

    /// <summary>
    /// Sending needs compose rights, no send already running (isInlineSearchActive, also exposed as
    /// IsSendingRequestMessage), a connected connection, and a non-blank draft of at most 500
    /// characters. For example, a 501-character draft gives false.
    /// </summary>
    private bool CanSendRequestMessage() => CanComposeRequestMessage && !isInlineSearchActive && (connection?.IsConnected ?? false) && !string.IsNullOrWhiteSpace(RequestMessageDraft) && RequestMessageDraft.Length <= 500;

    /// <summary>
    /// Created on each read; it runs SendRequestMessageAsync and is enabled by IsSharingDataLoaded.
    /// </summary>
    public ICommand SendRequestMessage => new RelayCommand(SendRequestMessageAsync, IsSharingDataLoaded);
    public PublicSpeakerRequestItem SelectedPublicSpeakerRequest
    {
        get => pendingDialogState;

        // The selection is stored in pendingDialogState. A change raises every property computed
        // from the selected request, plus two runtime-resolved names, and then calls
        // NotifyPublicSpeakerStateChanged. Assigning the same instance does nothing.
        set
        {
            if (pendingDialogState != value)
            {
                pendingDialogState = value;
                RaisePropertyChanged(nameof(SelectedPublicSpeakerRequest));
                RaisePropertyChanged(nameof(SelectedRequestHistory));
                RaisePropertyChanged(nameof(RequestMessageDraft));
                RaisePropertyChanged(nameof(RequestMessageError));
                RaisePropertyChanged(nameof(CanComposeRequestMessage));
                RaisePropertyChanged(nameof(SelectedRequestMessages));
                RaisePropertyChanged("RequestFooter");
                RaisePropertyChanged(StringResolver.GetString(-280693805));
                RaisePropertyChanged(StringResolver.GetString(-280693954));
                NotifyPublicSpeakerStateChanged();
            }
        }
    }
    public string SelectedRequestHistory
    {
        get
        {
            // With no selection the history is empty text.
            if (SelectedPublicSpeakerRequest == null)
                return String.Empty;

            // History entries are ordered newest first by the request timestamp they were written
            // for; the plain request log, when present, is appended after them, so it always ends
            // the text.
            List<string> entries = SelectedPublicSpeakerRequest.RequestHistory.OfType<JObject>().OrderByDescending(DelegateCache.Instance.GetJsonLongValue).Select(new RequestHistoryFormatter { ProgramUi = appContext.ProgramUI, Owner = this }.BuildRequestSummary).ToList();

            if (!string.IsNullOrWhiteSpace(SelectedPublicSpeakerRequest.RequestLog))
                entries.Add(SelectedPublicSpeakerRequest.RequestLog.TrimEnd());

            // Entries are separated by a blank line.
            return string.Join(Environment.NewLine + Environment.NewLine, entries);
        }
    }
    /// <summary>
    /// Turns one history array into display lines, chosen by a runtime-resolved type name. An empty
    /// array yields the single None label. One type gives a single line of requested dates in the
    /// short date format. Another gives one block per speaker: the name looked up in idLookupObject
    /// by SpeakerID, then the outlines. Any other type is read as per-date speaker records showing
    /// date, name, outline and approval label.
    /// </summary>
    private IEnumerable<string> BuildRequestHistoryLines(string type, JArray array, JObject idLookupObject)
    {
        ProgramUI programUI = appContext.ProgramUI;
        string dateFormat = appContext.Settings.ShortDateFormat;
        if (array.Count == 0)
            return new[] { programUI.None };

        if (type == StringResolver.GetString(-280908591))
            return new[] { programUI.RequestedDates + ": " + String.Join(", ", array.Values<DateTime>().Select(d => d.ToString(dateFormat))) };

        if (type == StringResolver.GetString(-280763467))
            return array.ToObject<List<SpeakerOutlines>>().Select(m => idLookupObject.Value<string>(m.SpeakerID.ToString()) + "\n" + programUI.Outline + ": " + string.Join(", ", m.Outlines));

        return array.ToObject<List<PublicSpeakerRequest2>>().Select(r => r.Date.ToString(dateFormat) + "\n" + idLookupObject.Value<string>(r.SpeakerID.ToString()) + "\n" + programUI.Outline + " " + r.Outline.ToString() + "\n" + UiLabelResolver.GetSpeakerApprovalLabel(programUI, r.Status));
    }
    public bool IsPublicSpeakerRequestSelected => SelectedPublicSpeakerRequest != null;
    public PublicSpeakerCongregation SelectedPublicSpeakerRequestCongregation
    {
        get
        {
            if (SelectedPublicSpeakerRequest == null)
                return null;

            // The other party is the requested congregation for outgoing requests and the
            // requester for incoming ones.
            string otherPartyCongIdHash = OutgoingRequestsSelected ? SelectedPublicSpeakerRequest.RequestedCongregationID : SelectedPublicSpeakerRequest.RequesterCongregationID;
            CongregationIdMatcher matcher = new CongregationIdMatcher { CongregationId = otherPartyCongIdHash };
            PublicSpeakerCongregation found = appContext.PublicSpeakerCongregations.FirstOrDefault(matcher.MatchesSpeakerId);
            if (found != null)
                return found;

            // When no full congregation record matches, falls back to the shared list. The JSON
            // round trip builds a new object, so assigning the hashed ID leaves the list entry
            // unchanged. Returns null when neither source matches.
            PublicSpeakerCongregation fromList = appContext.PublicSpeakerCongregationsList.FirstOrDefault(matcher.MatchesHashedSharedCongregation);
            if (fromList == null)
                return null;

            PublicSpeakerCongregation synth = JObject.FromObject(fromList).ToObject<PublicSpeakerCongregation>();
            synth.ID = otherPartyCongIdHash;
            return synth;
        }
    }
    /// <summary>
    /// A reply is offered for incoming requests that are still new or edited.
    /// </summary>
    public bool ShowIncomingSendReply => !OutgoingRequestsSelected && SelectedPublicSpeakerRequest != null && (SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.NewRequest || SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.Edited);
    /// <summary>
    /// Acknowledgement is offered for incoming confirmed-updated or cancelled requests that are
    /// flagged ActionRequired.
    /// </summary>
    public bool ShowIncomingAcknowledgeRequest => !OutgoingRequestsSelected && SelectedPublicSpeakerRequest != null && (SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.ConfirmedUpdated || SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.Cancelled) && SelectedPublicSpeakerRequest.ActionRequired;
    /// <summary>
    /// Excludes the acknowledge case, so a ConfirmedUpdated request that needs action shows only
    /// the acknowledge action.
    /// </summary>
    public bool ShowIncomingUpdateReply => !OutgoingRequestsSelected && !ShowIncomingAcknowledgeRequest && SelectedPublicSpeakerRequest != null && (SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.RepliedApprovals || SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.Confirmed || SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.ConfirmedUpdated);

    /// <summary>
    /// Needs edit access, a selection, and a new or edited status. Outgoing requests additionally
    /// need IsNewOutgoingRequest or isEditUnlocked; incoming ones do not.
    /// </summary>
    public bool CanEditRequest => HasPublicSpeakerSharingEditAccess && SelectedPublicSpeakerRequest != null && (!OutgoingRequestsSelected || IsNewOutgoingRequest || isEditUnlocked) && (SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.NewRequest || SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.Edited);
    /// <summary>
    /// Needs an approved speaker to be selected. It then allows incoming requests that are still
    /// editable, and requests in either direction that are replied with approvals, confirmed, or
    /// confirmed-updated.
    /// </summary>
    public bool CanChangeApprovedOutline => HasPublicSpeakerSharingEditAccess && SelectedApprovedPublicSpeaker != null && SelectedPublicSpeakerRequest != null && ((!OutgoingRequestsSelected && CanEditRequest) || SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.RepliedApprovals || SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.Confirmed || SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.ConfirmedUpdated);
    /// <summary>
    /// Also true when the other party's congregation cannot be resolved.
    /// </summary>
    public bool IsCancelledOrNoApprovalsRequestSelected => SelectedPublicSpeakerRequest != null && (SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.Cancelled || SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.RepliedNoApprovals || SelectedPublicSpeakerRequestCongregation == null);

    /// <summary>
    /// Incoming counts and both action-required counts skip deleted records; the outgoing count
    /// uses IsRecordLive instead.
    /// </summary>
    public int IncomingRequestCount => appContext.PublicSpeakerRequests1.Where(a => !a.Deleted).Count(IsRequestForThisCongregation);
    public int OutgoingRequestCount => appContext.PublicSpeakerRequests1.Where(DelegateCache.Instance.IsRecordLive).Count(IsRequestForOtherCongregation);
    public int IncomingActionRequiredCount => appContext.PublicSpeakerRequests1.Where(a => !a.Deleted).Count(IsActionRequiredForThisCongregation);
    public int OutgoingActionRequiredCount => appContext.PublicSpeakerRequests1.Where(a => !a.Deleted).Count(IsActionRequiredForOtherCongregation);

    /// <summary>
    /// Outgoing lists enabled records not addressed to this congregation, newest Date first.
    /// Incoming lists present records addressed to this congregation, ordered by GetRecordDate,
    /// newest first. The list is rebuilt on each read, and FilteredInlineRequests re-queries it
    /// too.
    /// </summary>
    public List<PublicSpeakerRequestItem> RequestsList => OutgoingRequestsSelected ? appContext.PublicSpeakerRequests1.Where(DelegateCache.Instance.IsRecordEnabled).Where(r => r.RequestedCongregationID != CongregationIDHash).OrderByDescending(r => r.Date).ToList() : appContext.PublicSpeakerRequests1.Where(DelegateCache.Instance.IsRecordPresent).Where(IsRequestedToThisCongregation).OrderByDescending(DelegateCache.Instance.GetRecordDate).ToList();
    public List<SpeakerOutlines> SelectedPublicSpeakerRequestRequestedSpeakersAndOutlines
    {
        get => requestedSpeakersAndOutlines;
        set
        {
            // This compares list references, so changes made inside the same list instance raise
            // nothing.
            if (requestedSpeakersAndOutlines != value)
            {
                requestedSpeakersAndOutlines = value;
                RaisePropertyChanged(nameof(SelectedPublicSpeakerRequestRequestedSpeakersAndOutlines));
            }
        }
    }
    public List<DateTime> SelectedPublicSpeakerRequestRequestedDates
    {
        get => recentDates;
        set
        {
            if (recentDates != value)
            {
                recentDates = value;
                RaisePropertyChanged(nameof(SelectedPublicSpeakerRequestRequestedDates));
            }
        }
    }
    public SpeakerOutlines SelectedRequestedSpeakerAndOutlinePair
    {
        get => selectedSpeakerOutlinePair;
        set
        {
            // Assigning the same pair does nothing, so the approval data is not reset.
            if (selectedSpeakerOutlinePair != value)
            {
                selectedSpeakerOutlinePair = value;
                RaisePropertyChanged(nameof(SelectedRequestedSpeakerAndOutlinePair));
                RaisePropertyChanged("CanPreview");
                // The speaker and outline to approve follow each new speaker and outline pair.
                SetSelectedRequestedPublicSpeakerData();
            }
        }
    }
    /// <summary>
    /// Outline selection is enabled only once a speaker and outline pair is chosen.
    /// </summary>
    public bool CanSelectOutline => SelectedRequestedSpeakerAndOutlinePair != null;
}
