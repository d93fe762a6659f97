/*
 * Supplies the commands and helpers behind the public speaker sharing view: joining, creating,
 * renaming and leaving circuits, approving or denying congregations, and drafting outgoing speaker
 * requests. CreateOutgoingRequest builds a draft, stores it in assignmentDialogState, selects it
 * and can show a modal window, after which ClearNewOutgoingRequest and the saved selection put the
 * view back as it was. UpdateRequestJson compares an edited request's JSON with its original and
 * latest stored copies and appends at most one history entry of changed fields and speaker names.
 * SyncAssignments turns request approvals into local assignments. Name lookups fall back from
 * local lists to hashed shared lists, then to appContext.
 */
using MicroMvvm;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

public sealed partial class PublicSpeakerSharingViewModel2 : ObservableObject
{
    /// <summary>
    /// Every command here is an expression-bodied property, so each read builds a new RelayCommand
    /// around the same handler and check.
    /// </summary>
    public ICommand SelectJoinOrCreate => new RelayCommand(ClearMyCircuitsSelection);

    /// <summary>
    /// Returns the view to the user's own circuits; it is enabled only when HasMyCircuits reports
    /// that there is at least one.
    /// </summary>
    public ICommand CancelJoinCircuits => new RelayCommand(delegate
    {
        MyCircuitsSelected = true;
    },
        HasMyCircuits
    );

    /// <summary>
    /// Enabled only for a selected circuit this congregation has not yet asked to join.
    /// </summary>
    public ICommand RequestToJoin => new RelayCommand(
        RefreshCircuitFromRemote,
        () => CanManageSharing() && SelectedCircuit != null && SelectedCircuit.Status == CircuitSharedCongregationStatuses.NotRequested
    );

    public ICommand CreateMyCircuit => new RelayCommand(
        AddCircuitToDatabase,
        CanCreateMyCircuit
    );

    /// <summary>
    /// Renaming is limited to an approved primary circuit whose Country is not blank.
    /// </summary>
    public ICommand RenameCircuit => new RelayCommand(
        RenameCircuit2,
        () => CanManageSharing() && SelectedCircuit?.Type == CircuitSharedTypes.Primary && SelectedCircuit.Status == CircuitSharedCongregationStatuses.Approved
            && !string.IsNullOrWhiteSpace(SelectedCircuit.Country)
    );

    /// <summary>
    /// LeaveCircuitButton and DeleteCircuit run the same LeaveCircuit handler and differ only in
    /// their enabling checks.
    /// </summary>
    public ICommand LeaveCircuitButton => new RelayCommand(
        LeaveCircuit,
        CanEditCircuitStatus
    );

    public ICommand DeleteCircuit => new RelayCommand(
        LeaveCircuit,
        CanDeleteCircuit
    );

    /// <summary>
    /// Approve and deny share one enabling check and differ only in the status they pass on.
    /// </summary>
    public ICommand ApproveCongregation => new RelayCommand(() => SetSelectedCongregationStatusAsync(CircuitSharedCongregationStatuses.Approved), CanApproveCongregation);

    public ICommand DenyCongregation => new RelayCommand(() => SetSelectedCongregationStatusAsync(CircuitSharedCongregationStatuses.NotApproved), CanApproveCongregation);

    /// <summary>
    /// This command will allow you to refresh the Congregations list
    /// </summary>
    public ICommand RefreshCongregationAndSpeakersData => new RelayCommand(RefreshData,
        () => CanManageSharing() && (connection?.IsConnected ?? false)
    );

    /// <summary>
    /// This command will allow you to refresh the Requests list
    /// </summary>
    public ICommand RefreshRequestsData => new RelayCommand(RefreshData,
        () => CanManageSharing() && (connection?.IsConnected ?? false)
    );

    /// <summary>
    /// A request may be sent only when it is not deleted, its status is NotRequested, NewRequest or
    /// Edited, and it has no approval in any state other than Cancelled. For example, a single
    /// Pending approval blocks it, while no approvals at all allow it.
    /// </summary>
    private static bool CanSendRequest(PublicSpeakerRequestItem request)
    {
        if (request.Deleted) return false;
        if (request.RequestStatus != PublicSpeakerRequestStatuses.NotRequested
            && request.RequestStatus != PublicSpeakerRequestStatuses.NewRequest
            && request.RequestStatus != PublicSpeakerRequestStatuses.Edited) return false;
        return !request.PublicSpeakerRequestApprovals.Any(p => p.Status != PublicSpeakerRequestApprovalStatuses.Cancelled);
    }

    /// <summary>
    /// Needs an approved primary circuit and a selected congregation still in Requested state. The
    /// last test stops this congregation from approving itself, since its own ID is the
    /// CongregationIDHash.
    /// </summary>
    private bool CanApproveCongregation()
    {
        return CanManageSharing()
            && SelectedCircuit?.Status == CircuitSharedCongregationStatuses.Approved && SelectedCircuit.Type == CircuitSharedTypes.Primary
            && SelectedPublicSpeakerCongregation?.Status == CircuitSharedCongregationStatuses.Requested
            && SelectedPublicSpeakerCongregation.ID != CongregationIDHash;
    }

    /// <summary>
    /// Adds to the plain edit right the need for both a circuit and a congregation to be selected.
    /// </summary>
    private bool CanEditSharingAdministration2()
    {
        return SelectedCircuit != null && SelectedPublicSpeakerCongregation != null
            && CanEditSharingAdministration;
    }

    /// <summary>
    /// Own congregation first, matched by hash. Otherwise the lookup tries
    /// PublicSpeakerCongregations by ID, then the shared list by hashed ID, then appContext with
    /// the assignment; it stops at the first non-null name.
    /// </summary>
    public string GetCongregationName(string congregationID, Assignment checkIfItem)
    {
        CongregationIdMatcher filter = new CongregationIdMatcher { CongregationId = congregationID };
        if (congregationID == CongregationIDHash) return appContext.Congregation.Name;
        return appContext.PublicSpeakerCongregations.FirstOrDefault(filter.MatchesSpeakerId)?.Name ?? appContext.PublicSpeakerCongregationsList.FirstOrDefault(filter.MatchesHashedSharedCongregation)?.Name ?? appContext.GetCongregationNameForAssignment(congregationID, checkIfItem);
    }

    /// <summary>
    /// For the own congregation, matched by hash or by raw ID, the label comes from GetPersonLabel
    /// in the requested format. For others, a found Person returns DisplayName whatever the format,
    /// and only the final fallback receives the format.
    /// </summary>
    public string GetSpeakerName(int speakerID, string congregationID, NameFormat type, Assignment checkIfItem)
    {
        PersonMatchFilter filter = new PersonMatchFilter { CongregationId = congregationID, PersonId = speakerID };
        if (congregationID == CongregationIDHash || congregationID == appContext.Congregation.ID)
            return appContext.GetPersonLabel(speakerID, type, false);
        Person toUser = appContext.PublicSpeakers.FirstOrDefault(filter.MatchesCongregationAndPerson);

        if (toUser == null) toUser = appContext.PublicSpeakersList.FirstOrDefault(filter.MatchesHashedCongregationAndPerson);

        return toUser?.DisplayName ?? appContext.GetSpeakerDisplayName(speakerID, congregationID, type, checkIfItem);
    }

    /// <summary>
    /// Error message exclusively for the selected Request.
    /// </summary>
    public string SelectedRequestSendError => SelectedPublicSpeakerRequest?.DocumentID != null && localizedLabels.TryGetValue(SelectedPublicSpeakerRequest.DocumentID, out string value) ? value : string.Empty;

    /// <summary>
    /// The setter is private and raises a change only when the text differs.
    /// </summary>
    public string NewOutgoingRequestError
    {
        get => newOutgoingRequestError;
        private set
        {
            if (newOutgoingRequestError == value) return;
            newOutgoingRequestError = value;
            RaisePropertyChanged(nameof(NewOutgoingRequestError));
        }
    }

    /// <summary>
    /// A non-null assignmentDialogState marks a draft that is being created and not yet saved.
    /// </summary>
    public bool IsNewOutgoingRequest => assignmentDialogState != null;

    /// <summary>
    /// Returns at once when there is no draft, so repeated calls are harmless. Resetting both
    /// circuit loading flags makes the next draft reload circuits, and the selection and
    /// SendSuccess are cleared before listeners are told of the change.
    /// </summary>
    public void ClearNewOutgoingRequest()
    {
        if (assignmentDialogState == null) return;
        assignmentDialogState = null;
        NewOutgoingRequestError = string.Empty;
        editedRequest = null;
        isRefreshingCircuits = false;
        isCircuitsLoaded = false;
        NewEditOutgoingPublicSpeakerRequest = null;
        SelectedPublicSpeakerRequest = null;
        SendSuccess = false;
        RaisePropertyChanged(StringResolver.GetString(-280697520));
    }

    /// <summary>
    /// The target congregation is matched by its own ID first and then by its hashed shared ID.
    /// </summary>
    public void CreateOutgoingRequest(string congregationId, DateTime requestedDate, int speakerId, int outline, bool showDialog)
    {
        CongregationIdMatcher matcher = new CongregationIdMatcher { CongregationId = congregationId };
        if (!HasPublicSpeakerSharingEditAccess) return;

        // Selection and tab state are kept so that the finally block can restore them after the
        // modal window closes.
        PublicSpeakerRequestItem previousRequest = SelectedPublicSpeakerRequest;
        bool previousOutgoingSelected = OutgoingRequestsSelected;
        // Returns without creating anything when editing isn't allowed or ConfirmDiscardChanges
        // returns false.
        if (!CanEditSharingAdministration || !ConfirmDiscardChanges(false)) return;

        PublicSpeakerCongregation congregation = appContext.PublicSpeakerCongregations.FirstOrDefault(matcher.MatchesSpeakerId);
        PublicSpeakerCongregation sharedCongregation = appContext.PublicSpeakerCongregationsList.FirstOrDefault(matcher.MatchesHashedSharedCongregation);
        // The target must be marked Shared locally or appear in the hashed shared list; otherwise
        // no draft is made.
        if (congregation?.Shared != true && sharedCongregation == null) return;

        // Date records the day the request is created; the date the speaker is wanted goes into
        // RequestedDates below. CircuitID prefers the local congregation's circuit.
        PublicSpeakerRequestItem request = new PublicSpeakerRequestItem
        {
            ID = appContext.GenerateRequestId(),
            CircuitID = congregation?.CircuitID ?? sharedCongregation.CircuitID,
            Date = DateTime.Today,
            RequesterCongregationID = CongregationIDHash,
            RequestedCongregationID = congregationId,
            RequestStatus = PublicSpeakerRequestStatuses.NewRequest
        };
        // DateTime.MinValue means "no date" and a speakerId of zero or less means "no speaker". An
        // outline is applied only to a speaker that was just added.
        if (requestedDate != DateTime.MinValue) request.RequestedDates.Add(requestedDate);
        if (speakerId > 0)
        {
            request.AddSpeakerRequest(speakerId);
            if (outline > 0) request.UpdateSpeakerOutline(speakerId, outline);
        }
        // DocumentID joins the own hash and the request ID. SelectedRequestSendError uses the same
        // key to look up errors in localizedLabels.
        request.DocumentID = CongregationIDHash + StringResolver.GetString(-280919788) + request.ID.ToString();

        // Setting the draft first makes IsNewOutgoingRequest true before the tab and selection
        // change and the load run.
        assignmentDialogState = request;
        RaisePropertyChanged(StringResolver.GetString(-280697520));
        OutgoingRequestsSelected = true;
        SelectedPublicSpeakerRequest = request;
        LoadSelectedOutgoingRequest();
        RaiseAllSharingProperties();
        // Without a dialog, the draft simply stays selected in the main view.
        if (!showDialog) return;

        // finally restores state even if the window throws. ClearNewOutgoingRequest must run
        // before the restore because it nulls SelectedPublicSpeakerRequest.
        try
        {
            new OutgoingPublicSpeakerRequestWindow { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
        }
        finally
        {
            ClearNewOutgoingRequest();
            OutgoingRequestsSelected = previousOutgoingSelected;
            SelectedPublicSpeakerRequest = previousRequest;
            if (previousRequest != null) LoadSelectedOutgoingRequest();
            RaiseAllSharingProperties();
        }
    }

    /// <summary>
    /// Flattens the child objects of both JObjects, with first's before second's, groups them by a
    /// string value and keeps one object from each group.
    /// </summary>
    private static JArray GroupRequestJson(JObject first, JObject second)
    {
        return new JArray(new[] { first, second }
            .SelectMany(DelegateCache.Instance.GetJsonChildObjects)
            .GroupBy(DelegateCache.Instance.GetJsonStringValue)
            .Select(DelegateCache.Instance.GetFirstJsonGroup));
    }

    /// <summary>
    /// With useLatest only the last field is compared, against the newest stored copy. Otherwise
    /// all three fields are compared, the first two against original. The keys come from
    /// StringResolver.
    /// </summary>
    private void UpdateRequestJson(JObject updated, JObject original, JObject latest, PublicSpeakerRequestItem request, bool useLatest)
    {
        string updatedAtKey = StringResolver.GetString(-280920001);
        string historyKey = StringResolver.GetString(-280692302);
        string firstField = StringResolver.GetString(-280908591);
        string secondField = StringResolver.GetString(-280763467);
        string lastField = StringResolver.GetString(-280763483);
        string speakerIdKey = StringResolver.GetString(-280908570);
        string statusKey = StringResolver.GetString(-280763726);

        NewerRecordFilter newerFilter = new NewerRecordFilter { Reference = latest };
        JObject historySource = useLatest ? latest : original;
        // The copy with the larger update time is newest, and a missing copy counts as -1. For
        // example, latest at 200 and original at 150 gives latest. A tie goes to original.
        JObject newest = (latest?.Value<long>(updatedAtKey) ?? -1L) > (original != null ? original.Value<long>(updatedAtKey) : -1L) ? latest : original;
        // History is deep-cloned, so adding an entry leaves the stored copy's history untouched.
        JArray history = (JArray)(historySource?[historyKey]?.DeepClone() ?? new JArray());
        JObject oldValues = new JObject();
        JObject newValues = new JObject();
        HashSet<int> speakerIds = new HashSet<int>();
        // True when original's history holds an entry the filter rates newer than latest. It
        // forces the last field to be recorded even if it is unchanged.
        bool hasNewerEntries = useLatest && latest != null
            && (original?[historyKey] as JArray ?? new JArray()).OfType<JObject>().Any(newerFilter.IsNewerThanReference);

        foreach (string field in useLatest ? new[] { lastField } : new[] { firstField, secondField, lastField })
        {
            JObject source = field == lastField ? newest : original;
            JArray oldArray = source?[field] as JArray ?? new JArray();
            JArray newArray = updated[field] as JArray ?? new JArray();
            bool changed = !JToken.DeepEquals(oldArray, newArray);

            // With a prior version, unchanged fields are skipped unless newer entries exist. With
            // no prior version, every compared field is recorded.
            if (historySource != null && !changed && !hasNewerEntries) continue;
            // In full mode the last field is left out when both its old and new arrays are empty.
            if (field == lastField && !useLatest && oldArray.Count == 0 && newArray.Count == 0) continue;

            // An old value is kept only when there is a prior version and the field changed. A new
            // value is kept for every field that gets this far.
            if (historySource != null && changed) oldValues[field] = oldArray.DeepClone();
            newValues[field] = newArray.DeepClone();

            // The first field is not scanned for speakers. The other fields collect speaker IDs
            // from both old and new entries, and the set removes duplicates.
            if (field == firstField) continue;
            foreach (JObject entry in oldArray.Concat(newArray).OfType<JObject>())
                speakerIds.Add(entry.Value<int>(speakerIdKey));
        }

        // Null when neither copy exists, and then any Cancelled status counts as new.
        PublicSpeakerRequestStatuses? latestStatus = newest == null ? (PublicSpeakerRequestStatuses?)null : (PublicSpeakerRequestStatuses)newest.Value<int>(statusKey);
        PublicSpeakerRequestStatuses status = request.RequestStatus;
        bool newlyCancelled = status == PublicSpeakerRequestStatuses.Cancelled && latestStatus != status;

        // An entry is written for a first save, any recorded field or a new cancellation.
        if (historySource == null || newValues.Count != 0 || newlyCancelled)
        {
            JObject speakerNames = new JObject();
            foreach (int speakerId in speakerIds)
            {
                string name = GetSpeakerName(speakerId, request.RequestedCongregationID, NameFormat.FullName, null);
                // A blank name falls back to the numeric ID, so every collected speaker has a
                // label.
                speakerNames[speakerId.ToString()] = string.IsNullOrWhiteSpace(name) ? speakerId.ToString() : name;
            }

            // The entry ID is a mode-specific prefix plus the request Timestamp. The Any check
            // keeps the same save and mode from being logged twice.
            JsonCircuitMatchContext entryMatch = new JsonCircuitMatchContext
            {
                circuitId = (useLatest ? StringResolver.GetString(-280697670) : StringResolver.GetString(-280697675)) + request.Timestamp.ToString()
            };
            if (!history.OfType<JObject>().Any(entryMatch.MatchesJsonCircuit))
            {
                history.Add(new JObject
                {
                    [StringResolver.GetString(-280967211)] = entryMatch.circuitId,
                    [StringResolver.GetString(-280691108)] = request.Timestamp,
                    [StringResolver.GetString(-280758227)] = DateTime.UtcNow,
                    [StringResolver.GetString(-280969035)] = appContext.Congregation.Name,
                    [StringResolver.GetString(-280941415)] = (int)status,
                    [StringResolver.GetString(-281006050)] = useLatest,
                    [StringResolver.GetString(-280692332)] = speakerNames,
                    [StringResolver.GetString(-280758241)] = oldValues,
                    [StringResolver.GetString(-280758261)] = newValues
                });
            }
        }
        // History is written back even when nothing was added, so updated always carries a copy.
        updated[historyKey] = history;
    }

    private void SyncAssignments(PublicSpeakerRequestItem request)
    {
        AssignmentRequestContext requestContext = new AssignmentRequestContext { request = request };
        // True when this congregation asked for speakers; false when it is the one lending them.
        bool isRequester = request.RequesterCongregationID == CongregationIDHash;

        foreach (PublicSpeakerRequest2 approval in request.PublicSpeakerRequestApprovals)
        {
            ApprovalAssignmentContext approvalContext = new ApprovalAssignmentContext { requestContext = requestContext, speakerAssignment = approval };
            Assignment assignment = appContext.AssignmentsList.FirstOrDefault(approvalContext.MatchesAssignmentDate);

            // A cancelled approval, or a cancelled request, removes any assignment matched to that
            // approval.
            if (approval.Status == PublicSpeakerRequestApprovalStatuses.Cancelled || request.RequestStatus == PublicSpeakerRequestStatuses.Cancelled)
            {
                if (assignment != null) appContext.DeleteAssignmentById(assignment.ID);
                continue;
            }

            // The requester schedules only confirmed approvals. The lending side schedules every
            // approval that isn't cancelled.
            if (isRequester && approval.Status != PublicSpeakerRequestApprovalStatuses.Confirmed) continue;

            // The requester gets a local talk given by a visitor, with UserID mapped through
            // PublicSpeakersList and falling back to the raw speaker ID. The lender gets an away
            // talk by its own speaker, with OutgoingTalkCongregationID set to the requester.
            if (assignment == null)
            {
                Assignment newAssignment = new Assignment { ID = appContext.GenerateUniqueAssignmentId(), RequestID = request.ID, Date = approval.Date };
                newAssignment.Type = isRequester ? AssignmentTypes.LocalPublicTalk : AssignmentTypes.AwayPublicTalk;
                newAssignment.PublicSpeakerCongregationID = isRequester ? request.RequestedCongregationID : appContext.Congregation.ID;
                newAssignment.OutgoingTalkCongregationID = isRequester ? string.Empty : request.RequesterCongregationID;
                newAssignment.UserID = isRequester
                    ? appContext.PublicSpeakersList.FirstOrDefault(approvalContext.MatchesSpeakerCongregation)?.ID ?? approval.SpeakerID
                    : approval.SpeakerID;
                newAssignment.OutlineNumber = approval.Outline;
                newAssignment.OtherCongregationName = GetCongregationName(isRequester ? request.RequestedCongregationID : request.RequesterCongregationID, null);
                newAssignment.VisitingSpeakerName = isRequester ? GetSpeakerName(approval.SpeakerID, request.RequestedCongregationID, NameFormat.FullName, null) : string.Empty;
                appContext.SaveAssignment(newAssignment, false);
            }
            else
            {
                // An existing assignment only takes the approval's outline; its date, speaker and
                // type are left as they are.
                assignment.OutlineNumber = approval.Outline;
            }

            // For the requester, the matching weekend schedule has PublicTalkJWStream switched
            // off.
            if (isRequester)
            {
                WeekendMeetingSchedule schedule = appContext.WeekendMeetingSchedules.FirstOrDefault(approvalContext.MatchesSpecialWeekend);
                if (schedule != null) schedule.PublicTalkJWStream = false;
            }
        }
    }

    /// <summary>
    /// Writes the full log to a text file in UPDATES_FOLDER and opens it with the shell. The
    /// invariant yyyyMMddHHmmss name keeps files in time order, and any error is shown through
    /// ErrorMessage.
    /// </summary>
    public ICommand OpenPublicSpeakerSharingFullLogs => new RelayCommand(delegate
    {
        string backup_path = $"{ProgramConstants.UPDATES_FOLDER}{DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture)}.txt";
        try
        {
            File.WriteAllText(backup_path, PublicSpeakerSharingLogsFull);
            Process.Start(new ProcessStartInfo(backup_path) { UseShellExecute = true });
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
        }
    });

    /// <summary>
    /// Plain backing-field properties; setting them raises no change notification.
    /// </summary>
    public string PublicSpeakerSharingLogsTitle
    {
        get => logsTitle;
        set => logsTitle = value;
    }
    public string PublicSpeakerSharingLogsFull
    {
        get => logsFull;
        set => logsFull = value;
    }
}
