/*
 * View-model state for choosing and viewing public speaker requests. It covers the selected
 * congregation, the incoming or outgoing request lists with their search and status filters, the
 * selected request and its approvals, and the outgoing request being edited. Most setters store a
 * value only when it changes, then raise PropertyChanged for the property and for every computed
 * property that reads it. Computed lists and flags are rebuilt from appContext on each read.
 * Changing a filter checks whether the selected request would drop out of view, and asks before
 * discarding it.
 */
using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace PublicSpeakerSharing
{
    public sealed partial class PublicSpeakerSharingViewModel : ObservableObject
    {
        /// <summary>
        /// Backing store for SelectedPublicSpeakerCongregation; the remaining private fields below
        /// back the public property of the same position in the same way, read and written only
        /// through those properties.
        /// </summary>
        private PublicSpeakerCongregation acrb;
        private string acrc = string.Empty;
        private string acrd = string.Empty;
        private string acre = string.Empty;
        private bool acrf;
        /// <summary>
        /// Backing store for InlineRequestSearchText, already null-coerced; FilteredInlineRequests
        /// reads it directly, so it holds the last accepted text, not whatever is typed into a
        /// field whose change was declined.
        /// </summary>
        private string acrg = string.Empty;
        /// <summary>
        /// Backing store for InlineRequestStatusFilter; null means no status filter.
        /// </summary>
        private PublicSpeakerRequestStatuses? acrh;
        private string acri = string.Empty;
        private List<Speaker> acrk;
        private List<DateTime> acrl;
        private Speaker acrm;
        private Person acrn;
        private Person acro;
        private Outline acrp;
        private ObservableCollection<PublicSpeakerRequestApproval> acrr;
        private PublicSpeakerRequestApproval acrs;
        private int acrt;
        private bool acru;
        private PublicSpeakerCongregation acrv;
        private PublicSpeakerRequest acrw;
        private ObservableCollection<DisplayWeekendSchedule> acrx;
        private int acry;
        private ObservableCollection<Person> acsa;
        private string acsc = string.Empty;
        private string acsd = string.Empty;

        // PUBLIC

        public PublicSpeakerCongregation SelectedPublicSpeakerCongregation
        {
            get => acrb;
            set
            {
                // Reference comparison, so assigning the same congregation again raises no
                // notifications. The extra notifications cover flags and the filtered list whose
                // values are recomputed on read.
                if (acrb != value)
                {
                    acrb = value;
                    RaisePropertyChanged(nameof(SelectedPublicSpeakerCongregation));
                    RaisePropertyChanged(nameof(IsCongregationSelected));
                    RaisePropertyChanged(nameof(ShowNoMyCircuits));
                    RaisePropertyChanged(nameof(ShowNoCircuits));
                    RaisePropertyChanged(nameof(FilteredInlineRequests));
                }
            }
        }
        /// <summary>
        /// Computed on each read from the selection; it is kept in step only because the
        /// SelectedPublicSpeakerCongregation setter raises its change.
        /// </summary>
        public bool IsCongregationSelected { get => SelectedPublicSpeakerCongregation != null; }
        public string SelectedPublicSpeakerCongregationCOBEInformation
        {
            get => acrc;
            set
            {
                if (acrc != value)
                {
                    acrc = value;
                    RaisePropertyChanged(nameof(SelectedPublicSpeakerCongregationCOBEInformation));
                }
            }
        }
        public string SelectedPublicSpeakerCongregationPTCInformation
        {
            get => acrd;
            set
            {
                if (acrd != value)
                {
                    acrd = value;
                    RaisePropertyChanged(nameof(SelectedPublicSpeakerCongregationPTCInformation));
                }
            }
        }
        /// <summary>
        /// Count() walks the sequence each time the binding reads the flag; true when there are no
        /// circuits of one's own to show.
        /// </summary>
        public bool ShowNoMyCircuits { get => MyCircuitsList.Count() == 0; }
        public bool ShowSelectCountry { get => string.IsNullOrWhiteSpace(SelectedCountryCode); }
        /// <summary>
        /// Only the country code "US" needs a region; for any other country a blank region code
        /// does not trigger this prompt.
        /// </summary>
        public bool ShowSelectRegion { get => SelectedCountryCode == "US" && string.IsNullOrWhiteSpace(SelectedRegionCode); }
        public bool ShowNoCircuits
        {
            get
            {
                // True only after the location is fully chosen: a country is set and, for "US", a
                // region is too. For example, country "US" with a blank region returns false even
                // with no circuits, since ShowSelectRegion is the prompt shown then.
                if (!string.IsNullOrWhiteSpace(SelectedCountryCode) && !(SelectedCountryCode == "US" && string.IsNullOrWhiteSpace(SelectedRegionCode)))
                {
                    return Circuits.Count() == 0;
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Plain auto-style property with no change notification; bindings see a new value only
        /// when they read it again.
        /// </summary>
        public string NewCircuitName { get => acre; set => acre = value; }
        public bool OutgoingRequestsSelected
        {
            get => acrf;
            set
            {
                if (acrf != value)
                {
                    acrf = value;
                    RaisePropertyChanged(nameof(OutgoingRequestsSelected));
                    RaisePropertyChanged(nameof(RequestsList));
                    RaisePropertyChanged(nameof(FilteredInlineRequests));
                    // Switching between incoming and outgoing clears the selected request with no
                    // discard prompt, because the selected request belongs to the other list.
                    // Setting it to null raises the request-dependent notifications from its own
                    // setter.
                    SelectedPublicSpeakerRequest = null;
                }
            }
        }

        public string InlineRequestSearchText
        {
            get => acrg;
            set
            {
                // Null is stored as an empty string so FilterRequests can call Trim safely. The
                // equality check uses the untrimmed text, so "abc" and "abc " count as a change
                // even though they filter the same.
                string searchText = value ?? string.Empty;
                if (acrg == searchText)
                    return;

                // Before accepting new text, test whether the selected request would still be
                // listed under the new text and the current status filter.
                if (SelectedPublicSpeakerRequest != null)
                {
                    List<PublicSpeakerRequest> filtered = FilterRequests(searchText, acrh);
                    if (!filtered.Contains(SelectedPublicSpeakerRequest))
                    {
                        // ConfirmDiscardChanges(false) returning false means the user kept the
                        // selection. The raised notification makes the bound control read back the
                        // old text, and the new value is not stored.
                        if (!ConfirmDiscardChanges(false))
                        {
                            RaisePropertyChanged(nameof(InlineRequestSearchText));
                            return;
                        }
                        // The user agreed to discard, so the selection is cleared before the new
                        // filter applies; a selected request is never hidden by the filter.
                        SelectedPublicSpeakerRequest = null;
                    }
                }

                acrg = searchText;
                RaisePropertyChanged(nameof(InlineRequestSearchText));
                RaisePropertyChanged(nameof(FilteredInlineRequests));
            }
        }

        public PublicSpeakerRequestStatuses? InlineRequestStatusFilter
        {
            get => acrh;
            set
            {
                if (acrh == value)
                    return;

                if (SelectedPublicSpeakerRequest != null)
                {
                    // Same guard as the search text, here with the current search text and the
                    // proposed status.
                    List<PublicSpeakerRequest> filtered = FilterRequests(acrg, value);
                    if (!filtered.Contains(SelectedPublicSpeakerRequest))
                    {
                        if (!ConfirmDiscardChanges(false))
                        {
                            // Declined: the notification lets the bound selector read back the
                            // unchanged filter.
                            RaisePropertyChanged(nameof(InlineRequestStatusFilter));
                            return;
                        }
                        SelectedPublicSpeakerRequest = null;
                    }
                }

                acrh = value;
                RaisePropertyChanged(nameof(InlineRequestStatusFilter));
                RaisePropertyChanged(nameof(FilteredInlineRequests));
            }
        }

        /// <summary>
        /// A fresh list on every read, so its labels follow OutgoingRequestsSelected and the
        /// current language. The null key stands for no filter. Edited and ConfirmedUpdated have no
        /// entry, and filtering is by exact status, so choosing Confirmed does not list
        /// ConfirmedUpdated requests.
        /// </summary>
        public List<KeyValuePair<PublicSpeakerRequestStatuses?, string>> InlineRequestStatusOptions
        {
            get => new List<KeyValuePair<PublicSpeakerRequestStatuses?, string>>
            {
                new KeyValuePair<PublicSpeakerRequestStatuses?, string>(null, appContext.ProgramUI.All),
                new KeyValuePair<PublicSpeakerRequestStatuses?, string>(PublicSpeakerRequestStatuses.NewRequest, UiLabelResolver.GetSpeakerRequestStatusLabel(appContext.ProgramUI, PublicSpeakerRequestStatuses.NewRequest, OutgoingRequestsSelected, false)),
                new KeyValuePair<PublicSpeakerRequestStatuses?, string>(PublicSpeakerRequestStatuses.RepliedApprovals, UiLabelResolver.GetSpeakerRequestStatusLabel(appContext.ProgramUI, PublicSpeakerRequestStatuses.RepliedApprovals, OutgoingRequestsSelected, false)),
                new KeyValuePair<PublicSpeakerRequestStatuses?, string>(PublicSpeakerRequestStatuses.RepliedNoApprovals, appContext.ProgramUI.NoApprovedSpeakers),
                new KeyValuePair<PublicSpeakerRequestStatuses?, string>(PublicSpeakerRequestStatuses.Confirmed, appContext.ProgramUI.Confirmed),
                new KeyValuePair<PublicSpeakerRequestStatuses?, string>(PublicSpeakerRequestStatuses.Cancelled, appContext.ProgramUI.Cancelled)
            };
        }

        /// <summary>
        /// Rebuilt from RequestsList on every read, with the stored search text and status; the
        /// filter setters call the same FilterRequests to predict what this will return.
        /// </summary>
        public List<PublicSpeakerRequest> FilteredInlineRequests
        {
            get => FilterRequests(acrg, acrh);
        }

        /// <summary>
        /// Keeps the requests from RequestsList that pass both filters, in RequestsList order
        /// (newest Date first). The status test comes first, and a null statusFilter lets every
        /// status through. Whitespace-only search text matches everything. Otherwise a request
        /// matches when any one of its speaker and outline pairs builds a text that contains the
        /// search text, ignoring case.
        /// </summary>
        private List<PublicSpeakerRequest> FilterRequests(string searchText, PublicSpeakerRequestStatuses? statusFilter)
        {
            searchText = searchText.Trim();
            return RequestsList.Where(a =>
            {
                if (statusFilter != null && a.RequestStatus != statusFilter.Value)
                    return false;

                if (string.IsNullOrWhiteSpace(searchText))
                    return true;

                // A request with a null or empty pair list has nothing to match, so it is excluded
                // whenever search text is given.
                foreach (Speaker pair in a.RequestedSpeakersAndOutlines ?? new List<Speaker>())
                {
                    Person speaker = appContext.GetPublicSpeakerByID(pair.SpeakerID);
                    string outlineTitle = appContext.GetFullOutlineByPublicTalkNumber(pair.OutlineNumber)?.Title ?? string.Empty;
                    // Prefers the speaker's PublicName and falls back to FullName. An unknown
                    // speaker ID gives an empty name, so only outline title and dates can match.
                    string speakerName = speaker != null && !string.IsNullOrWhiteSpace(speaker.PublicName)
                        ? speaker.PublicName
                        : speaker?.FullName ?? string.Empty;
                    string daysText = DateListToSentenceString(a.RequestedDates, short_strings: true);

                    // Joining the fields lets one query match any of them, and can also match
                    // across a boundary. Example: search "smith" against "John Smith Love Your
                    // Neighbour ..." is found at index 5, so the request is kept.
                    string combined = speakerName + " " + outlineTitle + " " + daysText;
                    if (combined.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0)
                        return true;
                }

                return false;
            }).ToList();
        }
        /// <summary>
        /// No change notification; the view sees a new heading only when it reads the property
        /// again.
        /// </summary>
        public string PublicSpeakerSharingIncomingRequestAndOutgoingReplyHeading
        {
            get => acri;
            set => acri = value;
        }
        public PublicSpeakerRequest SelectedPublicSpeakerRequest
        {
            get => pendingRequest;
            set
            {
                // Reference comparison. RaiseSharingStateChanges runs after the local
                // notifications, so any state it refreshes already sees the new selection.
                if (pendingRequest != value)
                {
                    pendingRequest = value;
                    RaisePropertyChanged(nameof(SelectedPublicSpeakerRequest));
                    RaisePropertyChanged(nameof(IsPublicSpeakerRequestSelected));
                    RaisePropertyChanged(nameof(SelectedPublicSpeakerRequestAndCurrentApproval));
                    RaiseSharingStateChanges();
                }
            }
        }
        public bool IsPublicSpeakerRequestSelected { get => SelectedPublicSpeakerRequest != null; }
        public PublicSpeakerCongregation SelectedPublicSpeakerRequestCongregation
        {
            get
            {
                // Returns the other side of the request: for outgoing requests the requested
                // congregation, for incoming ones the requesting congregation. Null if nothing is
                // selected or the ID is not in PublicSpeakerCongregationsList.
                if (SelectedPublicSpeakerRequest != null)
                {
                    if (OutgoingRequestsSelected)
                    {
                        return appContext.PublicSpeakerCongregationsList.FirstOrDefault(a => a.ID == SelectedPublicSpeakerRequest.RequestedCongregationID);
                    }
                    else
                    {
                        return appContext.PublicSpeakerCongregationsList.FirstOrDefault(a => a.ID == SelectedPublicSpeakerRequest.RequesterCongregationID);
                    }
                }
                return null;
            }
        }
        public bool ShowIncomingSendReply
        {
            get
            {
                // Reply is offered on incoming requests that are new or were edited by the
                // requester; outgoing requests never show it.
                if (!OutgoingRequestsSelected && SelectedPublicSpeakerRequest != null)
                {
                    return SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.NewRequest || SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.Edited;
                }
                return false;
            }
        }
        public bool ShowIncomingAcknowledgeRequest
        {
            get
            {
                if (!OutgoingRequestsSelected && SelectedPublicSpeakerRequest != null)
                {
                    // Acknowledge is offered only for incoming ConfirmedUpdated or Cancelled
                    // requests that still have ActionRequired set; once acknowledged, the flag is
                    // false.
                    if (SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.ConfirmedUpdated ||
                        SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.Cancelled)
                    {
                        return SelectedPublicSpeakerRequest.ActionRequired;
                    }
                }
                return false;
            }
        }
        public bool ShowIncomingUpdateReply
        {
            get
            {
                // Excludes the acknowledge case, so the two buttons never show together. Example:
                // incoming ConfirmedUpdated with ActionRequired true shows Acknowledge; with it
                // false, Update Reply shows instead.
                if (!OutgoingRequestsSelected && !ShowIncomingAcknowledgeRequest && SelectedPublicSpeakerRequest != null)
                {
                    return SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.RepliedApprovals ||
                           SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.Confirmed ||
                           SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.ConfirmedUpdated;
                }
                return false;
            }
        }
        public bool CanEditRequest
        {
            // True for NewRequest or Edited in either direction; no other state is editable.
            get => SelectedPublicSpeakerRequest != null &&
                (SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.NewRequest ||
                 SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.Edited);
        }
        public bool CanChangeApprovedOutline
        {
            get
            {
                // Needs both a request and an approval whose speaker resolves. An incoming request
                // still in NewRequest or Edited can always change the outline. Outgoing or
                // non-editable requests allow it only once approvals exist: RepliedApprovals,
                // Confirmed or ConfirmedUpdated.
                if (SelectedApprovedPublicSpeaker != null && SelectedPublicSpeakerRequest != null)
                {
                    if (OutgoingRequestsSelected || !CanEditRequest)
                    {
                        return SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.RepliedApprovals ||
                               SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.Confirmed ||
                               SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.ConfirmedUpdated;
                    }
                    return true;
                }
                return false;
            }
        }
        public bool IsCancelledOrNoApprovalsRequestSelected
        {
            get
            {
                if (SelectedPublicSpeakerRequest != null)
                {
                    // A missing congregation counts like a cancelled or unapproved request, so
                    // views relying on this flag treat a request whose congregation cannot be
                    // found the same way.
                    if (SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.Cancelled ||
                        SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.RepliedNoApprovals ||
                        SelectedPublicSpeakerRequestCongregation == null)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Incoming means requested of this congregation. Cancelled and Edited requests are left
        /// out of the count, though RequestsList still lists them.
        /// </summary>
        public int IncomingRequestCount { get => appContext.PublicSpeakerRequestsList.Count(a => a.RequestedCongregationID == appContext.Congregation.ID && a.RequestStatus != PublicSpeakerRequestStatuses.Cancelled && a.RequestStatus != PublicSpeakerRequestStatuses.Edited); }
        /// <summary>
        /// Outgoing is any request not addressed to this congregation; Confirmed ones are also left
        /// out, so only requests still in progress are counted.
        /// </summary>
        public int OutgoingRequestCount { get => appContext.PublicSpeakerRequestsList.Count(a => a.RequestedCongregationID != appContext.Congregation.ID && a.RequestStatus != PublicSpeakerRequestStatuses.Cancelled && a.RequestStatus != PublicSpeakerRequestStatuses.Confirmed && a.RequestStatus != PublicSpeakerRequestStatuses.Edited); }
        /// <summary>
        /// Unlike the totals above, the action-required counts do not filter by status: any request
        /// with ActionRequired set is counted.
        /// </summary>
        public int IncomingActionRequiredCount { get => appContext.PublicSpeakerRequestsList.Count(a => a.RequestedCongregationID == appContext.Congregation.ID && a.ActionRequired); }
        public int OutgoingActionRequiredCount { get => appContext.PublicSpeakerRequestsList.Count(a => a.RequestedCongregationID != appContext.Congregation.ID && a.ActionRequired); }
        public List<PublicSpeakerRequest> RequestsList
        {
            get
            {
                // Incoming requests are listed with every status, cancelled ones included.
                // Outgoing cancelled requests are hidden. Both lists are sorted newest Date first
                // and rebuilt on each read, so callers compare items by the instances held in
                // appContext, not by list identity.
                if (!OutgoingRequestsSelected)
                {
                    return appContext.PublicSpeakerRequestsList.Where(
                        a => a.RequestedCongregationID == appContext.Congregation.ID).OrderByDescending(a => a.Date).ToList();
                }
                return appContext.PublicSpeakerRequestsList.Where(a => a.RequestedCongregationID != appContext.Congregation.ID && a.RequestStatus != PublicSpeakerRequestStatuses.Cancelled).OrderByDescending(a => a.Date).ToList();
            }
        }
        public List<Speaker> SelectedPublicSpeakerRequestRequestedSpeakersAndOutlines
        {
            get => acrk;
            set
            {
                // Reference comparison: changing items inside the same list raises nothing, so a
                // caller has to assign a new list for bindings to refresh.
                if (acrk != value)
                {
                    acrk = value;
                    RaisePropertyChanged(nameof(SelectedPublicSpeakerRequestRequestedSpeakersAndOutlines));
                }
            }
        }
        public List<DateTime> SelectedPublicSpeakerRequestRequestedDates
        {
            get => acrl;
            set
            {
                if (acrl != value)
                {
                    acrl = value;
                    RaisePropertyChanged(nameof(SelectedPublicSpeakerRequestRequestedDates));
                }
            }
        }
        public Speaker SelectedRequestedSpeakerAndOutlinePair
        {
            get => acrm;
            set
            {
                // CanSelectOutline is raised before the reload so the outline picker's enabled
                // state already matches when the reload refreshes speaker and outline details.
                if (acrm != value)
                {
                    acrm = value;
                    RaisePropertyChanged(nameof(SelectedRequestedSpeakerAndOutlinePair));
                    RaisePropertyChanged(nameof(CanSelectOutline));
                    ReloadSelectedPublicSpeakerRequestSpeakerAndOutline();
                }
            }
        }
        public bool CanSelectOutline { get => SelectedRequestedSpeakerAndOutlinePair != null; }
        public Person SelectedPublicSpeaker
        {
            get => acrn;
            set
            {
                if (acrn != value)
                {
                    acrn = value;
                    RaisePropertyChanged(nameof(SelectedPublicSpeaker));
                    // The outline list is reloaded for the new speaker before the pair is chosen
                    // below.
                    ReloadSelectedPublicSpeakerOutlines();

                    if (value != null)
                    {
                        // While an outgoing request is being built or edited, selecting a speaker
                        // also selects that speaker's existing pair in the request. The match
                        // accepts either a person ID or an ID. If the speaker is not in the
                        // request yet, FirstOrDefault gives null and clears the pair. Selecting
                        // null leaves the pair as it was.
                        if (NewEditOutgoingPublicSpeakerRequest != null)
                        {
                            SelectedRequestedSpeakerAndOutlinePair = NewEditOutgoingPublicSpeakerRequest.RequestedSpeakersAndOutlines.FirstOrDefault(a => value.MatchesPersonIDOrID(a.SpeakerID));
                        }
                    }
                }
            }
        }
        public Person SelectedRequestedPublicSpeaker
        {
            get => acro;
            set
            {
                if (acro != value)
                {
                    acro = value;
                    RaisePropertyChanged(nameof(SelectedRequestedPublicSpeaker));
                }
            }
        }
        public Outline SelectedOutline
        {
            get => acrp;
            set
            {
                if (acrp != value)
                {
                    acrp = value;
                    RaisePropertyChanged(nameof(SelectedOutline));
                }
            }
        }
        /// <summary>
        /// Stores into a field shared with other parts of this class; notification fires only when
        /// the number changes.
        /// </summary>
        public int SelectedOutlineNumber
        {
            get => requestCount;
            set
            {
                if (requestCount != value)
                {
                    requestCount = value;
                    RaisePropertyChanged(nameof(SelectedOutlineNumber));
                }
            }
        }
        public ObservableCollection<PublicSpeakerRequestApproval> PublicSpeakerRequestApprovals
        {
            get => acrr;
            set
            {
                if (acrr != value)
                {
                    acrr = value;
                    RaisePropertyChanged(nameof(PublicSpeakerRequestApprovals));
                    RaisePropertyChanged(nameof(HasPublicSpeakerRequestApprovals));
                }
            }
        }
        /// <summary>
        /// Reads the collection directly, so PublicSpeakerRequestApprovals must be assigned before
        /// this is read.
        /// </summary>
        public bool HasPublicSpeakerRequestApprovals { get => PublicSpeakerRequestApprovals.Any(); }
        public PublicSpeakerRequestApproval SelectedPublicSpeakerRequestApproval
        {
            get => acrs;
            set
            {
                if (acrs != value)
                {
                    acrs = value;
                    RaisePropertyChanged(nameof(SelectedPublicSpeakerRequestApproval));
                    // Raises notifications for the speaker and outline data computed from the
                    // approval. The approval's Outline then goes into
                    // SelectedApprovedOutlineNumber. Clearing the approval keeps the last outline
                    // number.
                    RaisePropertyChanged(nameof(SelectedApprovedPublicSpeaker));
                    RaisePropertyChanged(nameof(OutlinesNumbersSelectedApprovedPublicSpeakerCanGive));
                    RaisePropertyChanged(nameof(SelectedApprovedOutlineNumber));

                    if (value != null)
                    {
                        SelectedApprovedOutlineNumber = value.Outline;
                    }
                }
            }
        }
        public Person SelectedApprovedPublicSpeaker
        {
            get
            {
                if (SelectedPublicSpeakerRequestApproval != null)
                {
                    // Outgoing approvals name speakers from PublicSpeakersList, incoming ones name
                    // speakers from PersonsListHere. Either lookup matches by person ID or ID and
                    // gives null if there is no match.
                    if (OutgoingRequestsSelected)
                    {
                        return appContext.PublicSpeakersList.FirstOrDefault(a => a.MatchesPersonIDOrID(SelectedPublicSpeakerRequestApproval.SpeakerID));
                    }
                    else
                    {
                        return appContext.PersonsListHere.FirstOrDefault(a => a.MatchesPersonIDOrID(SelectedPublicSpeakerRequestApproval.SpeakerID));
                    }
                }
                return null;
            }
        }
        public List<int> OutlinesNumbersSelectedApprovedPublicSpeakerCanGive
        {
            get
            {
                // An empty list when no approved speaker resolves, so bound pickers get an empty
                // collection instead of null. Otherwise it returns the speaker's own list, not a
                // copy.
                if (SelectedApprovedPublicSpeaker == null)
                {
                    return new List<int>();
                }
                else
                {
                    return SelectedApprovedPublicSpeaker.PublicTalkNumbersCanGive;
                }
            }
        }
        public int SelectedApprovedOutlineNumber
        {
            get => acrt;
            set
            {
                if (acrt != value)
                {
                    acrt = value;
                    RaisePropertyChanged(nameof(SelectedApprovedOutlineNumber));
                }
            }
        }
        public bool SendSuccess
        {
            get => acru;
            set
            {
                if (acru != value)
                {
                    acru = value;
                    RaisePropertyChanged(nameof(SendSuccess));
                }
            }
        }
        public PublicSpeakerCongregation SelectedPublicSpeakerRequestedCongregation
        {
            get => acrv;
            set
            {
                if (acrv != value)
                {
                    acrv = value;
                    RaisePropertyChanged(nameof(SelectedPublicSpeakerRequestedCongregation));
                }
            }
        }
        public PublicSpeakerRequest NewEditOutgoingPublicSpeakerRequest
        {
            get => acrw;
            set
            {
                // Reference comparison; RaiseSharingMessageChanges runs after the property's own
                // notification whenever a different request, or null, is assigned.
                if (acrw != value)
                {
                    acrw = value;
                    RaisePropertyChanged(nameof(NewEditOutgoingPublicSpeakerRequest));
                    RaiseSharingMessageChanges();
                }
            }
        }
        public bool ShowOutgoingSendRequest
        {
            // Each outgoing action flag below is false when no outgoing request is being edited.
            get => NewEditOutgoingPublicSpeakerRequest != null && NewEditOutgoingPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.NewRequest;
        }
        public bool ShowOutgoingAcknowledgeRequest
        {
            get
            {
                if (NewEditOutgoingPublicSpeakerRequest != null)
                {
                    // Acknowledge applies to replies with no approvals, and to updated
                    // confirmations, only while ActionRequired is still set.
                    if (NewEditOutgoingPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.RepliedNoApprovals ||
                        NewEditOutgoingPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.ConfirmedUpdated)
                    {
                        return NewEditOutgoingPublicSpeakerRequest.ActionRequired;
                    }
                }
                return false;
            }
        }
        public bool ShowOutgoingUpdateRequest
        {
            // Edited requests show both Update and Cancel. Confirmed and ConfirmedUpdated show
            // Update unless the acknowledge step is pending.
            get => NewEditOutgoingPublicSpeakerRequest != null && !ShowOutgoingAcknowledgeRequest &&
                (NewEditOutgoingPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.Edited ||
                 NewEditOutgoingPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.Confirmed ||
                 NewEditOutgoingPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.ConfirmedUpdated);
        }
        public bool ShowOutgoingCancelRequest
        {
            get => NewEditOutgoingPublicSpeakerRequest != null && NewEditOutgoingPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.Edited;
        }
        public bool ShowOutgoingSendConfirmation
        {
            // A reply with approvals is the only state in which a confirmation can be sent.
            get => NewEditOutgoingPublicSpeakerRequest != null && NewEditOutgoingPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.RepliedApprovals;
        }
        public ObservableCollection<DisplayWeekendSchedule> PublicTalkIncomingSchedule
        {
            get => acrx;
            set
            {
                if (acrx != value)
                {
                    acrx = value;
                    RaisePropertyChanged(nameof(PublicTalkIncomingSchedule));
                }
            }
        }
        public int SelectedPublicTalkIncomingScheduleIndex
        {
            get => acry;
            set
            {
                if (acry != value)
                {
                    acry = value;
                    RaisePropertyChanged(nameof(SelectedPublicTalkIncomingScheduleIndex));
                    // SelectedScheduleDate is derived from the index, so it is raised here;
                    // replacing the schedule collection alone does not raise it.
                    RaisePropertyChanged(nameof(SelectedScheduleDate));
                }
            }
        }
        public DateTime SelectedScheduleDate
        {
            get
            {
                // The range check covers -1, the usual value when a list control has nothing
                // selected, and stale indexes after the schedule is replaced. Either gives
                // DateTime.MinValue. PublicTalkIncomingSchedule must be assigned before this is
                // read.
                if (SelectedPublicTalkIncomingScheduleIndex >= 0 && SelectedPublicTalkIncomingScheduleIndex < PublicTalkIncomingSchedule.Count())
                {
                    return PublicTalkIncomingSchedule[SelectedPublicTalkIncomingScheduleIndex].Date;
                }
                return DateTime.MinValue;
            }
        }
        public DateTime? SelectedRequestedDate
        {
            get => lastSharedDate;
            set
            {
                // Nullable comparison: null to a date, or one date to another, both count as a
                // change.
                if (lastSharedDate != value)
                {
                    lastSharedDate = value;
                    RaisePropertyChanged(nameof(SelectedRequestedDate));
                }
            }
        }
        public ObservableCollection<Person> PublicSpeakersCanRequest
        {
            get => acsa;
            set
            {
                if (acsa != value)
                {
                    acsa = value;
                    RaisePropertyChanged(nameof(PublicSpeakersCanRequest));
                }
            }
        }
        public ObservableCollection<Outline> OutlinesSpeakerCanGive
        {
            get => outlineItems;
            set
            {
                if (outlineItems != value)
                {
                    outlineItems = value;
                    RaisePropertyChanged(nameof(OutlinesSpeakerCanGive));
                }
            }
        }
        /// <summary>
        /// Title and preview have no change notification; they are meant to be set before the view
        /// reads them.
        /// </summary>
        public string PublicSpeakerSharingLogsTitle
        {
            get => acsc;
            set => acsc = value;
        }
        public string PublicSpeakerSharingLogsPreview
        {
            get => acsd;
            set => acsd = value;
        }
    }
}
