/*
 * Holds part of the speaker-sharing view model: commands that delete requests, confirm deletion
 * and open log windows, plus many small predicates that filter circuits, congregations, requests,
 * people and outlines by the current selection or by this congregation's CongregationIDHash. Each
 * command property pairs an action with one of the CanX methods as its can-execute check, so those
 * checks decide when buttons are enabled. The methods share state through appContext's lists, the
 * selected items and connection. Errors are set on ErrorMessage through the application
 * dispatcher, so they can be reported from any thread.
 */
using MicroMvvm;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

public sealed partial class PublicSpeakerSharingViewModel2 : ObservableObject
{
    public string PublicSpeakerSharingLogsPreview
    {
        get { return selectedRegionName; }
        set { selectedRegionName = value; }
    }
    /// <summary>
    /// Each access to this property builds a new RelayCommand.
    /// </summary>
    public ICommand DeleteUnrepliedOutgoingRequest => new RelayCommand(DeleteSelectedRequestAsync, CanSendInlineRequest);
    /// <summary>
    /// Removes a request by its document ID. Any talks linked to it are unlinked first, and its
    /// cached snapshot is dropped even when no matching request is found.
    /// </summary>
    private void RemoveRequestFromList(string documentId)
    {
        var request = appContext.PublicSpeakerRequests1.FirstOrDefault(x => x.DocumentID == documentId);
        if (request != null)
        {
            // Unassign all the talks
            foreach (var assignment in appContext.AssignmentsList.Where(x => x.RequestID == request.ID).ToList())
                assignment.RequestID = 0;

            appContext.RemovePublicSpeakerRequestFile(request);
        }

        documentSnapshotCache.Remove(documentId);
    }
    public ICommand DeleteSelectedRequest => new RelayCommand(ConfirmDeleteSelectedRequest, CanDeleteCancelledRequest);
    public ICommand OpenPublicSpeakerSharingRequestsLogs => new RelayCommand(OpenRequestLog);
    public ICommand OpenPublicSpeakerSharingCongregationsAndSpeakersLogs => new RelayCommand(() => {
        // Log entries are listed newest first, each prefixed with its day, full month name, year
        // and 12-hour time.
        PublicSpeakerSharingLogsTitle = appContext.ProgramUI.CongregationsAndSpeakersLogs;
        PublicSpeakerSharingLogsFull = string.Join($"{Environment.NewLine}", appContext.FileReader.LoadPublicSpeakerSharingCongregationAndSpeakersLogs()
            .OrderByDescending(x => x.Date).Select(x => $"{x.Date.ToString("dd-MMMM-yyyy h:mm tt")}: {x.LogText}"));
        // The bound preview holds at most the first 10,000 characters. A 25,000-character log
        // shows only its newest entries, while the full text stays in
        // PublicSpeakerSharingLogsFull.
        PublicSpeakerSharingLogsPreview = PublicSpeakerSharingLogsFull.Length > 10000 ?
            PublicSpeakerSharingLogsFull.Substring(0, 10000) : PublicSpeakerSharingLogsFull;

        new DraggableWindow7()
        {
            Owner = Application.Current.MainWindow,
            DataContext = this
        }.ShowDialog();
    });
    /// <summary>
    /// Asks for confirmation, then soft-deletes the selected request by setting its Deleted flag
    /// instead of removing it, so the counts in BuildRequestCountEntry skip it.
    /// </summary>
    private void ConfirmDeleteSelectedRequest()
    {
        var result = new NoticeDialog(appContext.ProgramUI.AreYouSure, string.Empty, string.Empty)
        {
            Owner = Application.Current.MainWindow,
            DataContext = this
        }.ShowDialog();

        // ShowDialog returns a nullable bool, so a closed or cancelled dialog (null or false) also
        // aborts.
        if (result != true) return;

        SelectedPublicSpeakerRequest.Deleted = true;
        appContext.MarkRequestsChanged();

        // The selection is cleared only after its flag is set, because the request cannot be
        // reached through it afterwards.
        SelectedPublicSpeakerRequest = null;

        RaiseAllSharingProperties();
    }
    /// <summary>
    /// Does nothing without a selected request. The InfoPanel gets this view model as its data
    /// context, so it binds to the selected request's data.
    /// </summary>
    private void OpenRequestLog()
    {
        if (SelectedPublicSpeakerRequest == null) return;

        new Window()
        {
            Owner = Application.Current.MainWindow,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            Title = appContext.ProgramUI.RequestLog,
            Height = 500,
            Width = 500,
            DataContext = this,
            Content = new InfoPanel()
        }.ShowDialog();
    }
    /// <summary>
    /// Counts the resend cooldown down by one per tick and stops the timer when the counter reaches
    /// exactly zero.
    /// </summary>
    private void OnResendCountdownTick(object sender, EventArgs e)
    {
        ResendVerificationCodeCounter--;
        if (ResendVerificationCodeCounter == 0) pollTimer.Stop();
    }
    private bool IsCurrentCircuit(Circuit a)
    {
        return a.ID == appContext.CongregationSchedule.CircuitID;
    }
    private bool IsCircuitOfCurrentCongregation(Circuit a)
    {
        return a.ID == appContext.CongregationSchedule.CircuitID;
    }
    private bool IsCountryCodeMatch(RegionInfo2 a)
    {
        return a.GetAltName() == SelectedCountryCode;
    }
    private bool IsOtherCongregationApprovedOrRequested(PublicSpeakerCongregation a)
    {
        return a.ID != CongregationIDHash && (a.Status == CircuitSharedCongregationStatuses.Approved ||
                                              a.Status == CircuitSharedCongregationStatuses.Requested);
    }
    private bool IsThisCongregationApproved(PublicSpeakerCongregation a)
    {
        return a.ID == CongregationIDHash && a.Status == CircuitSharedCongregationStatuses.Approved;
    }
    /// <summary>
    /// Keeps this congregation's own circuit whatever its status, plus any circuit whose status is
    /// Requested or Approved.
    /// </summary>
    private bool IsCircuitRelevant(Circuit a)
    {
        return a.ID == appContext.CongregationSchedule.CircuitID || a.Status == CircuitSharedCongregationStatuses.Requested ||
               a.Status == CircuitSharedCongregationStatuses.Approved;
    }
    /// <summary>
    /// Pairs a congregation with its non-deleted request counts, first those where it is the
    /// requested side and then those where it is the requester, and a date 120 days before its
    /// expiry. The expiry comes from appContext's stored copy when one has the same ID, otherwise
    /// from g itself. An expiry 150 days away gives a date 30 days from now, and a null expiry
    /// stays null.
    /// </summary>
    private KeyValuePair<PublicSpeakerCongregation, Tuple<int, int, DateTime?>> BuildRequestCountEntry(PublicSpeakerCongregation g)
    {
        var sentOutCount = appContext.PublicSpeakerRequests1.Where(x => x.Deleted == false &&
                                              x.RequestedCongregationID == g.ID).Count();
        var incomingToCurrentCongregationCount = appContext.PublicSpeakerRequests1.Where(x => x.Deleted == false &&
                                                x.RequesterCongregationID == g.ID).Count();

        var mostRecentExpiryDate = appContext.PublicSpeakerCongregations.FirstOrDefault(x => x.ID == g.ID)?.ExpiryDate ?? g.ExpiryDate;
        return new KeyValuePair<PublicSpeakerCongregation, Tuple<int, int, DateTime?>>(g, Tuple.Create(sentOutCount,
        incomingToCurrentCongregationCount, mostRecentExpiryDate?.AddDays(-120)));
    }
    private bool IsSelectedCongregationShared(PublicSpeakerCongregation a)
    {
        return a.ID == SelectedPublicSpeakerCongregation.ID && a.Shared;
    }
    /// <summary>
    /// A queued opening message allows saving without typed text. Otherwise the message must
    /// contain non-whitespace text and be at most 500 characters, so a 501-character message fails.
    /// </summary>
    private bool CanSaveOutgoingRequest()
    {
        if (!IsNewOutgoingRequest || !CanEditRequest || IsBusy)
            return false;

        if (IsOpeningMessageQueued)
            return true;

        if (String.IsNullOrWhiteSpace(NewEditOutgoingPublicSpeakerRequest?.Message) ||
            NewEditOutgoingPublicSpeakerRequest.Message.Length > 500)
            return false;

        return true;
    }
    private (string, string, DateTime, bool) ParseCongregationRecord(JObject publicSpeakerRequestJSON)
    {
        // A message's text, the name of the congregation that sent it, its local time and whether
        // this congregation sent it.
        return (
            publicSpeakerRequestJSON.Value<string>(StringResolver.GetString(-281005982)),
            GetCongregationName(publicSpeakerRequestJSON.Value<string>(StringResolver.GetString(-281004446)), null),
            DateTimeOffset.FromUnixTimeMilliseconds(publicSpeakerRequestJSON.Value<long>(StringResolver.GetString(-281005961)))
            .LocalDateTime,
            publicSpeakerRequestJSON.Value<string>(StringResolver.GetString(-281004446)) == CongregationIDHash);
    }
    private bool IsSharingDataLoaded()
    {
        return CanSendRequestMessage();
    }
    private bool IsRequestForThisCongregation(PublicSpeakerRequestItem a)
    {
        return a.RequestedCongregationID == CongregationIDHash;
    }
    private bool IsRequestForOtherCongregation(PublicSpeakerRequestItem a)
    {
        return a.RequestedCongregationID != CongregationIDHash;
    }
    private bool IsActionRequiredForThisCongregation(PublicSpeakerRequestItem a)
    {
        return a.ActionRequired && a.RequestedCongregationID == CongregationIDHash;
    }
    private bool IsActionRequiredForOtherCongregation(PublicSpeakerRequestItem a)
    {
        return a.ActionRequired && a.RequestedCongregationID != CongregationIDHash;
    }
    private bool IsRequestedToThisCongregation(PublicSpeakerRequestItem a)
    {
        return a.RequestedCongregationID == CongregationIDHash;
    }
    /// <summary>
    /// Needs both a congregation match with the selected request and a speaker ID match with the
    /// selected approval. IsApprovedSpeaker checks only the ID.
    /// </summary>
    private bool IsApprovedSpeakerInCongregation(Person a)
    {
        return a.CongregationID == SelectedPublicSpeakerRequest.RequestedCongregationID &&
               a.MatchesPersonIDOrID(SelectedPublicSpeakerRequestApproval.SpeakerID);
    }
    private bool IsApprovedSpeaker(Person a)
    {
        return a.MatchesPersonIDOrID(SelectedPublicSpeakerRequestApproval.SpeakerID);
    }
    private bool IsSelectedPairSpeaker(Person a)
    {
        return a.MatchesPersonIDOrID(SelectedRequestedSpeakerAndOutlinePair.SpeakerID);
    }
    private bool IsSelectedPairSpeakerMatch(Person a)
    {
        return a.MatchesPersonIDOrID(SelectedRequestedSpeakerAndOutlinePair.SpeakerID);
    }
    private bool CanGiveSelectedOutline(Outline a)
    {
        return SelectedPublicSpeaker.PublicTalkNumbersCanGive.Any(x => x == a.Number);
    }
    /// <summary>
    /// Compares only the date parts, so a time of day on either value has no effect.
    /// </summary>
    private bool IsOnSelectedScheduleDate(DateTime a)
    {
        return a.Date == SelectedScheduleDate.Date;
    }
    private bool IsSelectedSpeakerAssignment(SpeakerOutlines a)
    {
        return SelectedPublicSpeaker.MatchesPersonIDOrID(a.SpeakerID);
    }
    private bool IsSelectedSpeakerAssignmentMatch(SpeakerOutlines a)
    {
        return SelectedPublicSpeaker.MatchesPersonIDOrID(a.SpeakerID);
    }
    private bool IsSelectedOutlineAssignment(SpeakerOutlines a)
    {
        return SelectedPublicSpeaker.MatchesPersonIDOrID(a.SpeakerID) && a.Outlines.Contains(SelectedOutline.Number);
    }
    /// <summary>
    /// A speaker qualifies only if they appear in PublicSpeakersCanRequest and have no future talk
    /// on any requested date. With requested dates on the 3rd and 10th and a talk booked on the
    /// 10th, the result is false. With no requested dates, All is true, so any listed speaker
    /// passes.
    /// </summary>
    private bool CanRequestSpeakerOnDates(SpeakerOutlines a)
    {
        var candidate = PublicSpeakersCanRequest.FirstOrDefault(x => x.MatchesPersonIDOrID(a.SpeakerID));
        return candidate != null &&
               NewEditOutgoingPublicSpeakerRequest.RequestedDates.All(date => !candidate.FuturePublicTalks.Any(x => x.Date == date.Date));
    }
    private bool IsCongregationCoordinator(Person a)
    {
        return a.MatchesPersonIDOrID(appContext.Congregation.COBEPersonID);
    }
    private bool IsPublicTalkCoordinator(Person a)
    {
        return a.MatchesPersonIDOrID(appContext.Congregation.PublicTalkCoordinatorPersonID);
    }
    /// <summary>
    /// BeginInvoke queues the update on the UI thread and returns without waiting.
    /// </summary>
    private void ShowMessageOnDispatcher(string title, string message)
    {
        Application.Current.Dispatcher.BeginInvoke(new Action(() => ErrorMessage = message));
    }
    private bool IsOtherCongregation(PublicSpeakerCongregation a)
    {
        return a.ID != CongregationIDHash;
    }
    private bool IsApprovedCircuit(Circuit a)
    {
        // Requires both the Approved status and the circuit's ID to be in the connection's
        // approved list.
        return a.Status == CircuitSharedCongregationStatuses.Approved && connection.ApprovedCircuitIDs.Contains(a.ID);
    }
    private void ReportCollectionError(PublicSpeakerSharingCollectionTypes collection, Exception failure)
    {
        Application.Current.Dispatcher.BeginInvoke(new Action(() => ErrorMessage = failure.Message));
    }
    private bool IsNotBusy()
    {
        return !IsBusy;
    }
    private bool CanResendVerification()
    {
        return HasVerificationCode && CanResendVerificationEmail && CanEnablePublicSpeakerSharing();
    }
    /// <summary>
    /// Builds a copy tagged with this congregation's ID and always marked usable for talks away. It
    /// keeps only away periods ending today or later and the dates of assignments from today on,
    /// matched by either person ID form.
    /// </summary>
    private Person CloneLocalPerson(Person person)
    {
        return new Person()
        {
            CongregationID = CongregationIDHash,
            ID = person.ID,
            FirstName = person.FirstName,
            LastName = person.LastName,
            Email = person.Email,
            PhoneHome = person.PhoneHome,
            PhoneMobile = person.PhoneMobile,
            Privilege = person.Privilege,
            PublicNotes = person.PublicNotes,
            UseForPublicTalksAway = true,
            PublicTalksCanGive = person.PublicTalksCanGive,
            AwayFrequencyPeriod = person.AwayFrequencyPeriod,
            AwayFrequencyType = person.AwayFrequencyType,
            AwayPeriods = appContext.AwayPeriodsList
                .Where(x => person.MatchesPersonIDOrID(x.PersonID) && x.ToDate.Date >= DateTime.Today).ToList(),
            FuturePublicTalks = appContext.AssignmentsList
                .Where(x => person.MatchesPersonIDOrID(x.SpeakerID) && x.Date.Date >= DateTime.Today)
                .Select(x => x.Date.Date).ToList()
        };
    }
    /// <summary>
    /// When regions are hidden, every circuit passes regardless of its region.
    /// </summary>
    private bool IsInSelectedRegion(Circuit a)
    {
        return !ShowRegions || a.Region == SelectedRegionCode;
    }
    /// <summary>
    /// Copies a circuit's identity fields and takes Status and Type from the locally known circuit
    /// with the same ID. It falls back to NotRequested and Guest when none is known.
    /// </summary>
    private Circuit CloneCircuit(Circuit circuit)
    {
        return new Circuit()
        {
            ID = circuit.ID,
            Name = circuit.Name,
            Country = circuit.Country,
            Region = circuit.Region,
            Status = appContext.Circuits.FirstOrDefault(x => x.ID == circuit.ID)?.Status ?? CircuitSharedCongregationStatuses.NotRequested,
            Type = appContext.Circuits.FirstOrDefault(x => x.ID == circuit.ID)?.Type ?? CircuitSharedTypes.Guest
        };
    }
    private void ClearMyCircuitsSelection()
    {
        MyCircuitsSelected = false;
    }
    private bool HasMyCircuits()
    {
        return CollectionHelpers.HasElements(MyCircuitsList);
    }
    /// <summary>
    /// Creation is refused during a free trial and needs a country, and also a region when regions
    /// are shown.
    /// </summary>
    private bool CanCreateMyCircuit()
    {
        return CanManageSharing() && ShowCreateMyCircuit &&
               appContext.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.FreeTrial &&
               !string.IsNullOrWhiteSpace(SelectedCountryCode) &&
               (!ShowRegions || !string.IsNullOrWhiteSpace(SelectedRegionCode));
    }
    private bool CanEditCircuitStatus()
    {
        // Circuits never requested have no status to edit.
        return CanManageSharing() && SelectedCircuit != null && SelectedCircuit.Status != CircuitSharedCongregationStatuses.NotRequested;
    }
    private bool CanDeleteCircuit()
    {
        return CanManageSharing() && ShowCircuitDeleteAction;
    }
    /// <summary>
    /// Requires an existing connection that reports itself connected. A null connection counts as
    /// not connected.
    /// </summary>
    private bool CanSendInlineRequest()
    {
        if (CanManageSharing() && CanEditInlineOutgoingRequest)
            return connection?.IsConnected ?? false;

        return false;
    }
    private bool CanDeleteCancelledRequest()
    {
        return CanManageSharing() && IsCancelledOrNoApprovalsRequestSelected;
    }
}
