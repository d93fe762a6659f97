/*
 * Runs the public speaker sharing screen: the connection status, inline replies to incoming
 * requests, status changes on the selected request, the incoming weekend schedule, and the
 * commands that enable sharing, disable sharing or delete a circuit. Methods set observable
 * properties such as SharingStatus, ConnectingMessage and ErrorMessage and raise change
 * notifications so bound views refresh. They share editing state with the rest of the class,
 * including editingOutgoingRequest, hasChanges, originalMessage and isListenerActive. Long user
 * flows run as async void handlers that show modal dialogs owned by the main window, stop early
 * when a dialog is cancelled, and then call FirebaseSyncManager for the remote work. The larger
 * handlers wrap their work in a try block that logs any exception through the sharing connector
 * and sends an application log.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Google.Cloud.Firestore;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.ViewModels;
using NWS_Desktop.Views.SharingViews;
using Syncfusion.Tools.Controls;

namespace PublicSpeakerSharing
{
    public sealed partial class PublicSpeakerSharingViewModel : ObservableObject
    {
        /// <summary>
        /// Backing field for the complete log text, rebuilt from scratch by RefreshSharingLogs.
        /// </summary>
        private string publicSpeakerSharingLogsFull;

        /// <summary>
        /// Holds the full, untruncated log text. Unlike InlineRequestMessage, its setter raises no
        /// change notification.
        /// </summary>
        public string PublicSpeakerSharingLogsFull
        {
            get => publicSpeakerSharingLogsFull;
            set => publicSpeakerSharingLogsFull = value;
        }

        /// <summary>
        /// Puts the view into the waiting state with the waiting-for-congregation text and clears
        /// any earlier error message.
        /// </summary>
        public void ShowWaitingForCongregation()
        {
            SharingStatus = SharingRequestStates.Waiting;
            ConnectingMessage = appContext.ProgramUI.PublicSpeakerSharingWaitingForCongregationSharing;
            ErrorMessage = string.Empty;
        }

        /// <summary>
        /// Also sets the waiting state, but with the did-not-connect text. Unlike
        /// ShowWaitingForCongregation it leaves ErrorMessage as it was, so an earlier error stays
        /// visible.
        /// </summary>
        public void ShowConnectFailure()
        {
            SharingStatus = SharingRequestStates.Waiting;
            ConnectingMessage = appContext.ProgramUI.CongregationSharingDidNotConnect;
        }

        /// <summary>
        /// Starts listening for incoming speaker requests and keeps the listener in a field. The
        /// continuation on ListenerTask runs whenever that task finishes, whether it completed,
        /// faulted or was cancelled, and marks the status as Error, so the UI shows a broken
        /// connection once listening stops. If the connector hands back no listener, the status
        /// becomes Error at once.
        /// </summary>
        private void ListenForRequests()
        {
            var listener = appContext.PublicSpeakerSharingConnector.GetPublicSpeakerRequestListener();
            // Stored on the instance so other members of the class can reach the active listener.
            this.listener = listener;
            if (listener is not null)
            {
                listener.ListenerTask.ContinueWith(_ => 
                {
                    SharingStatus = SharingRequestStates.Error;
                });
            }
            else
            {
                SharingStatus = SharingRequestStates.Error;
            }
        }

        /// <summary>
        /// Looks up the connection state for the circuit and copies the resulting error text into
        /// ErrorMessage; that text is empty when the circuit is reachable.
        /// </summary>
        public async Task SetCircuitSharingAsync(Circuit circuit, bool useRemoteDelete)
        {
            var result = await GetCircuitStatusAsync(circuit);

            ErrorMessage = result.errorMessage;
        }

        /// <summary>
        /// Decides whether the current account can reach the circuit's data and, when it cannot,
        /// tries to connect through the Firebase sync process. The tuple pairs a status with a
        /// user-facing error text that is empty on success. Results: Connected with no remote call,
        /// NotConnected when the connection attempt fails, and Error when no suitable account is
        /// configured.
        /// </summary>
        private async Task<(SharingRequestStates status, string errorMessage)> GetCircuitStatusAsync(Circuit circuit)
        {
            // A blank or whitespace-only account setting is normalized to an empty string before
            // the comparison below.
            var dbAccountID = string.IsNullOrWhiteSpace(ProgramSettings.PublicSpeakerCircuitSharingFirebaseAccountID) ? string.Empty : ProgramSettings.PublicSpeakerCircuitSharingFirebaseAccountID;
            var isMyCircuit = circuit.CongregationID == appContext.Congregation.ID;

            // Because && binds tighter than ||, this reads as (no account on the circuit and the
            // circuit belongs to this congregation) or (the circuit's account equals the local
            // one). Example: a circuit of another congregation whose DbAccountID equals the stored
            // setting returns Connected at once.
            if (circuit.DbAccountID is null && isMyCircuit || circuit.DbAccountID == dbAccountID)
            {
                return (SharingRequestStates.Connected, string.Empty);
            }
            else
            {
                // Chosen below to tell the sync process which kind of connection to open.
                FirebaseSyncMessage firebaseMessage;

                // An own circuit reaches this point only when its DbAccountID is set and differs
                // from the local sharing account; with a main account file configured it connects
                // as not yet connected to sharing.
                if (circuit.CongregationID == appContext.Congregation.ID && !string.IsNullOrWhiteSpace(ProgramSettings.AccountJSONPath))
                {
                    firebaseMessage = FirebaseSyncMessages.NotConnectedPublicSpeakerSharing;
                }
                else if (!string.IsNullOrWhiteSpace(ProgramSettings.PublicSpeakerCircuitSharingFirebaseAccountID))
                {
                    // Covers another congregation's circuit, or an own circuit without an account
                    // file, when a sharing account is configured.
                    firebaseMessage = FirebaseSyncMessages.ConnectedPublicSpeakerSharing;
                }
                else
                {
                    // Neither account is available, so no connection is tried and the
                    // AccountNotLinked text is returned with status Error.
                    return (SharingRequestStates.Error, FirebaseSyncMessages.AccountNotLinked.GetDescription(appContext.ProgramUI));
                }

                // The circuit's account ID is passed so the sync process targets that circuit's
                // database; a false result means the connection did not happen.
                if (!await FirebaseSyncManager.LoadAutoProcessAsync(firebaseMessage, causeIfEnabled: "", circuit.DbAccountID))
                {
                    return (SharingRequestStates.NotConnected, FirebaseSyncMessages.DidNotConnectCongregation.GetDescription(appContext.ProgramUI));
                }
                else
                {
                    return (SharingRequestStates.Connected, string.Empty);
                }
            }

        }
        
        /// <summary>
        /// Rebuilds the log text with the newest entries first and derives a preview capped at
        /// 10,000 characters. Example: 12,500 characters of log give a preview of the first 10,000
        /// characters, which hold the newest entries, followed by a gap marker and the upper-cased
        /// open-full-logs text. A log of 8,000 characters is shown unchanged. A null list throws
        /// from OrderByDescending.
        /// </summary>
        private void RefreshSharingLogs(List<LogEntry2> logEntries)
        {
            // Cleared first because the loop appends to this property.
            PublicSpeakerSharingLogsFull = string.Empty;
            foreach (var log in logEntries.OrderByDescending(x => x.Time))
            {
                // Each entry ends with a newline, so a non-empty log always ends with one.
                PublicSpeakerSharingLogsFull += log.LogText + Environment.NewLine;
            }

            // The length test counts UTF-16 chars, the same units that Take uses below.
            if (PublicSpeakerSharingLogsFull.Length > 10000)
            {
                // Take on a string yields chars, so the cut can fall in the middle of a line.
                PublicSpeakerSharingLogsPreview = new string(PublicSpeakerSharingLogsFull.Take(10000).ToArray()) + "\n\n\n[...]\n\n" + appContext.ProgramUI.OpenFullLogs.ToUpper();
            }
            else
            {
                PublicSpeakerSharingLogsPreview = PublicSpeakerSharingLogsFull;
            }
        }

        #region Create Request Methods

        /// <summary>
        /// Reply text edited inline. Only a real change sets hasChanges, which
        /// ConfirmDiscardChanges reads to decide whether to warn before discarding.
        /// </summary>
        public string InlineRequestMessage
        {
            get => inlineMessage;
            set
            {
                if (inlineMessage != value)
                {
                    inlineMessage = value;
                    hasChanges = true;
                    RaisePropertyChanged("InlineRequestMessage");
                }
            }
        }

        /// <summary>
        /// Computed from two other properties on every get.
        /// </summary>
        public bool IsInlineOutgoingRequestEditor => OutgoingRequestsSelected && CanEditRequest;

        /// <summary>
        /// Ends editing of an outgoing request and reports whether the caller may move on. It
        /// returns true at once when nothing is being edited, and false while a send is connecting.
        /// Unsent changes are detected from hasChanges or from a new edit whose message differs
        /// from originalMessage. With deleteStoredOption the user only sees a warning and the reset
        /// goes ahead. Otherwise a Yes/No dialog decides, and any answer but true keeps editing and
        /// returns false.
        /// </summary>
        public bool ConfirmDiscardChanges(bool deleteStoredOption)
        {
            if (editingOutgoingRequest is null)
            {
                return true;
            }
            else
            {
                // While connecting, nothing is reset and the caller is told to stay.
                if (SharingStatus == SharingRequestStates.Connecting)
                {
                    return false;
                }

                // && binds tighter than ||: either hasChanges is set, or a new edit exists whose
                // message differs from the original.
                var changesWereMade = hasChanges || NewEditOutgoingPublicSpeakerRequest is not null && NewEditOutgoingPublicSpeakerRequest.Message != originalMessage;

                if (changesWereMade && !SendSuccess && deleteStoredOption)
                {
                    // Informational only; its result is ignored and execution continues to the
                    // reset below.
                    new NWS_Desktop.Views.OtherViews.CustomWarningInformationView(appContext.ProgramUI.PublicSpeakerSharingChangesMadeNotSent)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this,
                    }.ShowDialog();
                }
                else if (changesWereMade && !SendSuccess && new MessageDialog4(appContext.ProgramUI.PublicSpeakerSharingChangesMadeNotSent, appContext.ProgramUI.AreYouSure, string.Empty)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this,
                }.ShowDialog() != true)
                {
                    return false;
                }

                // A successful send keeps the edited text; otherwise the edited request gets its
                // original message back.
                if (!SendSuccess)
                {
                    editingOutgoingRequest.Message = originalMessage;
                }

                editingOutgoingRequest = null;
                hasChanges = false;
                // Cleared together with the other editing state; ApproveOutlineChange sets it to
                // true again.
                isListenerActive = false;
                NewEditOutgoingPublicSpeakerRequest = null;
                SelectedPublicSpeakerRequestApproval = null;
                SelectedRequestedSpeakerAndOutlinePair = null;
                // Replaced with a new empty collection instead of being cleared in place.
                PublicSpeakerRequestApprovals = new ObservableCollection<PublicSpeakerRequestApproval>();
                // Notifies views that PublicSpeakerToSpeak, which is not assigned here, must be
                // re-read after the reset.
                RaisePropertyChanged("PublicSpeakerToSpeak");

                return true;
            }
        }

        /// <summary>
        /// A new RelayCommand is created on every get; CanSendReply decides whether it can run.
        /// </summary>
        public ICommand SendInlineIncomingReply => new RelayCommand(SendInlineReply, CanSendReply);

        /// <summary>
        /// Sends the inline reply by writing its text into the selected request, calling SendReply,
        /// and restoring the old message if the send did not succeed. While the status is still
        /// Connecting, the new text stays in place because the outcome is not yet known.
        /// </summary>
        private void SendInlineReply()
        {
            var selectedRequest = SelectedPublicSpeakerRequest;
            // Kept so the request's message can be restored after a failed send.
            var originalPublicRequestMessage = selectedRequest.Message;
            selectedRequest.Message = InlineRequestMessage;

            SendReply();

            if (SharingStatus != SharingRequestStates.Connecting && (!SendSuccess))
            {
                selectedRequest.Message = originalPublicRequestMessage;
            }
        }

        #endregion

        #region Manage Request Methods


        /// <summary>
        /// True when a weekend row has anything to show: a public talk assignment, an event, a
        /// no-meeting week, a speaker congregation, or a request in the new, edited, replied,
        /// confirmed or confirmed-updated state. A null row gives false, and so does a NotRequested
        /// row with none of the other flags.
        /// </summary>
        public bool HasSharingActivity(DisplayWeekendSchedule assignmentOrEvent)
        {
            return assignmentOrEvent != null && ( assignmentOrEvent.HasPublicTalkAssignment || assignmentOrEvent.HasEvent || assignmentOrEvent.NoMeeting || !string.IsNullOrWhiteSpace(assignmentOrEvent.Congregation) || assignmentOrEvent.PublicSpeakerSharingRequestStatus == PublicSpeakerRequestStatuses.NewRequest || assignmentOrEvent.PublicSpeakerSharingRequestStatus == PublicSpeakerRequestStatuses.Edited || assignmentOrEvent.PublicSpeakerSharingRequestStatus == PublicSpeakerRequestStatuses.RepliedApprovals || assignmentOrEvent.PublicSpeakerSharingRequestStatus == PublicSpeakerRequestStatuses.Confirmed || assignmentOrEvent.PublicSpeakerSharingRequestStatus == PublicSpeakerRequestStatuses.ConfirmedUpdated);
        }

        /// <summary>
        /// Rebuilds PublicTalkIncomingSchedule with one row per weekend, from about six months back
        /// to 18 months ahead. The start is the Saturday that HelperMethods.GetNextWeekday returns
        /// for the date six months before today, and each step adds seven days, so the range holds
        /// roughly 104 dates. For each date, the request and the scheduled assignment supply the
        /// speaker and congregation text, and the assignment takes precedence. A row is added only
        /// when a weekend meeting schedule exists for that date.
        /// </summary>
        private void BuildIncomingSchedule()
        {
            PublicTalkIncomingSchedule.Clear();
            // Only assignments sourced from the schedule are considered. The query is deferred and
            // is re-evaluated on each FirstOrDefault below.
            var assignments = appContext.AssignmentsList.Where(assignment => assignment.SourceType == AssignmentSourceTypes.Schedule);
            DateTime date2 = DateTime.Now;
            // The time of day is dropped so that schedule dates, which are compared by exact
            // equality, can match.
            date2 = date2.Date;
            var curSchedDate = HelperMethods.GetNextWeekday(date2.AddMonths(-6), DayOfWeek.Saturday);
            // The upper bound uses the current time rather than the date, so the last Saturday is
            // included only if it falls on or before now plus 18 months.
            while (curSchedDate <= DateTime.Now.AddMonths(18))
            {
                // Uses the first schedule assignment of one of the three public talk part types on
                // this exact date; later ones on the same date are ignored.
                var publicSpeakerAssignment = assignments.FirstOrDefault(assignment =>
                    assignment.ScheduleDate == curSchedDate &&
                    assignment.PartType is PartType.PublicTalkStudentAssignment
                        or PartType.PublicTalkCircuitOverseer or PartType.PublicTalkCircuitOverseerOnline);

                var speakerName = string.Empty;
                var speakerCongregation = string.Empty;
                // Stays as the default when no request matches or the request is in a state not
                // handled below.
                var sharingStatus = PublicSpeakerRequestStatuses.NotRequested;

                // Only the first request for this date is used.
                var matchingRequest = appContext.PublicSpeakerRequestsList.FirstOrDefault(x => x.ScheduleDate == curSchedDate);

                if (matchingRequest is not null)
                {
                    speakerCongregation = appContext.GetCongregationNameForAssignment(matchingRequest.RequestedCongregationID, null);

                    // One approval names that speaker; otherwise one requested speaker names that
                    // speaker; any other count shows the multiple-persons text. Example: 2
                    // approvals and 1 requested speaker show that requested speaker, while 0
                    // approvals and 0 requested speakers show the multiple-persons text.
                    if (matchingRequest.PublicSpeakerRequestApprovals.Count == 1)
                    {
                        speakerName = appContext.GetSpeakerDisplayName(matchingRequest.PublicSpeakerRequestApprovals[0].SpeakerID,
                            matchingRequest.RequestedCongregationID, NameFormat.FirstWithName, null);
                    }
                    else if (matchingRequest.RequestedSpeakersAndOutlines.Count == 1)
                    {
                        speakerName = appContext.GetSpeakerDisplayName(matchingRequest.RequestedSpeakersAndOutlines[0].SpeakerID,
                            matchingRequest.RequestedCongregationID, NameFormat.FirstWithName, null);
                    }
                    else
                    {
                        speakerName = appContext.ProgramUI.MultiplePersons;
                    }

                    // Confirmed states are shown only when at least one approval is marked
                    // approved; otherwise the status stays NotRequested.
                    if (matchingRequest.RequestStatus == PublicSpeakerRequestStatuses.Confirmed ||
                        matchingRequest.RequestStatus == PublicSpeakerRequestStatuses.ConfirmedUpdated)
                    {
                        if (matchingRequest.PublicSpeakerRequestApprovals.Any(x => x.Approved))
                        {
                            sharingStatus = matchingRequest.RequestStatus;
                        }
                    }

                    // Open request states always show their status.
                    if (matchingRequest.RequestStatus == PublicSpeakerRequestStatuses.NewRequest ||
                        matchingRequest.RequestStatus == PublicSpeakerRequestStatuses.Edited ||
                        matchingRequest.RequestStatus == PublicSpeakerRequestStatuses.RepliedApprovals)
                    {
                        speakerCongregation = appContext.GetCongregationNameForAssignment(matchingRequest.RequestedCongregationID, null);
                        sharingStatus = matchingRequest.RequestStatus;
                    }
                }

                // An actual assignment overrides the speaker and congregation taken from the
                // request.
                if (publicSpeakerAssignment is not null)
                {
                    // Speakers of this congregation are labeled as local persons; others go
                    // through the speaker lookup with the assignment passed in.
                    speakerName = publicSpeakerAssignment.PublicSpeakerCongregationID == appContext.Congregation.ID
                        ? appContext.GetPersonLabel(publicSpeakerAssignment.UserID, NameFormat.FirstWithName, false)
                        : appContext.GetSpeakerDisplayName(publicSpeakerAssignment.UserID,
                            publicSpeakerAssignment.PublicSpeakerCongregationID, NameFormat.FirstWithName, publicSpeakerAssignment);

                    // A free-text congregation name on the assignment wins over the ID lookup.
                    if (!string.IsNullOrWhiteSpace(publicSpeakerAssignment.OtherCongregationName))
                    {
                        speakerCongregation = publicSpeakerAssignment.OtherCongregationName;
                    }
                    else
                    {
                        speakerCongregation = appContext.GetCongregationNameForAssignment(publicSpeakerAssignment.PublicSpeakerCongregationID, publicSpeakerAssignment);
                    }
                }

                // Dates without a weekend meeting schedule produce no row, even though their
                // values were computed above.
                var existingWeekendSchedule = appContext.WeekendMeetingSchedules.FirstOrDefault(x => x.ScheduleDate == curSchedDate);

                if (existingWeekendSchedule is not null)
                {
                    // Arguments -2 and null are passed as they stand to find an event for this
                    // weekend.
                    var congregationEvent = HelperMethods.FindWeekendCongregationEvent(appContext, curSchedDate, -2, null);

                    var displayWeekendSchedule = new DisplayWeekendSchedule
                    {
                        Date = curSchedDate,
                        Congregation = speakerCongregation,
                        PublicSpeakerName = speakerName,
                        HasPublicTalkAssignment = publicSpeakerAssignment is not null,
                        CongregationEventType = congregationEvent?.Type,
                        HasEvent = congregationEvent is not null,
                        NoMeeting = existingWeekendSchedule.NoMeeting,
                        PublicSpeakerSharingRequestStatus = sharingStatus
                    };

                    PublicTalkIncomingSchedule.Add(displayWeekendSchedule);
                }

                // The weekly step keeps the loop on the same weekday as the start date.
                curSchedDate = curSchedDate.AddDays(7);
            }
        }

        /// <summary>
        /// Replaces the selected approval's outline with the selected approved outline number after
        /// the user confirms. Nothing happens when no approval is selected, when the numbers
        /// already match, or when the dialog is not answered with true. Confirming marks unsaved
        /// changes, sets the listener flag and refreshes CanReply.
        /// </summary>
        public void ApproveOutlineChange()
        {
            if (SelectedPublicSpeakerRequestApproval != null && SelectedPublicSpeakerRequestApproval.Outline != SelectedApprovedOutlineNumber)
            {
                var approveOutlineWarning = new MessageDialog4(appContext.ProgramUI.PublicSpeakerSharingOutlineAlreadyApproved, appContext.ProgramUI.AreYouSure, string.Empty)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this,
                };

                if (approveOutlineWarning.ShowDialog() is true)
                {
                    hasChanges = true;
                    isListenerActive = true;
                    SelectedPublicSpeakerRequestApproval.Outline = SelectedApprovedOutlineNumber;
                    RaisePropertyChanged("CanReply");
                }
            }
        }
        /// <summary>
        /// Changes the selected request's status after a chain of checks and dialogs, then syncs
        /// the change. For confirmation statuses it requires at least one requested speaker and
        /// asks before confirming without an approved one. It asks the user to confirm the first
        /// approval's speaker by name. It blocks no-meeting dates for new-talk requests and, for
        /// other request types, dates that already have a speaker. New-talk and swap requests then
        /// go through a date dialog. Cancelling any dialog returns before HandleStatusChanges runs.
        /// </summary>
        private async void ApplyRequestStatusAsync(PublicSpeakerRequestStatuses status)
        {
            try
            {
                if (status is PublicSpeakerRequestStatuses.Confirmed or PublicSpeakerRequestStatuses.ConfirmedUpdated)
                {
                    // With no requested speakers there is nothing to confirm; the warning's action
                    // opens the weekend meeting view.
                    if (!SelectedPublicSpeakerRequest.RequestedSpeakersAndOutlines.Any())
                    {
                        await MessageDialog.ShowWarning(appContext.ProgramUI.PublicSpeakerSharingCannotConfirmOutline, appContext.ProgramUI.PublicSpeakerSharingCannotConfirmOutline, "View Schedule 5","Cancel", ()=>{ appContext.Host?.OpenPanelType(typeof(Weekend_Meeting_View)); });
                        
                        return;
                    }

                    // When no requested speaker is approved, the user may still go ahead after
                    // confirming.
                    if (!SelectedPublicSpeakerRequest.RequestedSpeakersAndOutlines.Any(x => x.Approved))
                    {
                        var unapprovedSpeakerOr = new MessageDialog4(
                            appContext.ProgramUI.PublicSpeakerSharingOutlineOneSpEaKERNEEd, appContext.ProgramUI.AreYouSure, string.Empty)
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this,
                        };

                        if (unapprovedSpeakerOr.ShowDialog() is not true)
                        {
                            return;
                        }
                    }
                    else
                    {
                        // When an approved requested speaker exists, ConfirmedUpdated is narrowed
                        // to Confirmed.
                        status = PublicSpeakerRequestStatuses.Confirmed;
                    }

                    // The speaker confirmation runs only when at least one approval exists. An
                    // empty display name also skips it.
                    if (SelectedPublicSpeakerRequest.PublicSpeakerRequestApprovals.Any() && appContext.GetSpeakerDisplayName(
                            SelectedPublicSpeakerRequest.PublicSpeakerRequestApprovals.First().SpeakerID,
                            SelectedPublicSpeakerRequest.PublicSpeakerCongregationID, NameFormat.FirstWithName, null) !=
                        string.Empty)
                    {
                        // Repeats the lookup from the condition to get the name for the dialog.
                        var personName = appContext.GetSpeakerDisplayName(
                            SelectedPublicSpeakerRequest.PublicSpeakerRequestApprovals.First().SpeakerID,
                            SelectedPublicSpeakerRequest.PublicSpeakerCongregationID, NameFormat.FirstWithName, null);

                        var confirmSpeaker = new MessageDialog4(
                            string.Format(appContext.ProgramUI.PublicSpeakerSharingOutlineOneSpEaKERNEEd, personName),
                            appContext.ProgramUI.AreYouSure, string.Empty)
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this,
                        };

                        if (confirmSpeaker.ShowDialog() is not true)
                        {
                            return;
                        }
                    }

                    // A new-talk request is scheduled on the date that was asked for.
                    if (SelectedPublicSpeakerRequest.RequestType == PublicSpeakerRequestTypes.ScheduleNewTalkRequest &&
                        SelectedPublicSpeakerRequest.ScheduleDate != SelectedPublicSpeakerRequest.RequestedDate)
                    {
                        SelectedPublicSpeakerRequest.ScheduleDate = SelectedPublicSpeakerRequest.RequestedDate;
                    }

                    // A new-talk request cannot be confirmed for a week marked as no meeting.
                    if (SelectedPublicSpeakerRequest.RequestType == PublicSpeakerRequestTypes.ScheduleNewTalkRequest &&
                        appContext.WeekendMeetingSchedules.Any(x => x.ScheduleDate == SelectedPublicSpeakerRequest.ScheduleDate && x.NoMeeting))
                    {
                        MessageDialog.ShowWarning(
                            string.Format(appContext.ProgramUI.ScheduleNoMeetingDateMessage,
                                SelectedPublicSpeakerRequest.ScheduleDate.ToString("d")),
                            appContext.ProgramUI.UnableToAdd,
                            appContext.ProgramUI.Close);

                        return;
                    }
                    else if (SelectedPublicSpeakerRequest.RequestType ==
                             PublicSpeakerRequestTypes.ScheduleNewTalkRequest)
                    {
                    }
                    else if (SelectedPublicSpeakerRequest.ScheduleDate == DateTime.MinValue)
                    {
                        // Other request types without a schedule date take the requested date;
                        // MinValue is treated here as no date set.
                        SelectedPublicSpeakerRequest.ScheduleDate = SelectedPublicSpeakerRequest.RequestedDate;
                    }
                    else if (appContext.AssignmentsList.Any(x => x.ScheduleDate == SelectedPublicSpeakerRequest.ScheduleDate &&
                                                          x.PartType is PartType.PublicTalkStudentAssignment
                                                              or PartType.PublicTalkCircuitOverseer or PartType
                                                              .PublicTalkCircuitOverseerOnline &&
                                                          x.UserID != 0 &&
                                                          !x.IsDeleted))
                    {
                        // A non-deleted public talk assignment with a person already holds that
                        // date, so confirmation stops and the warning names that speaker.
                        MessageDialog.ShowWarning(string.Format(
                                appContext.ProgramUI
                                    .PublicSpeakerSharingAlreadyConfirmedSpeakerFor,
                                appContext.GetSpeakerDisplayName(appContext.AssignmentsList
                                    .First(x => x.ScheduleDate ==
                                                SelectedPublicSpeakerRequest.ScheduleDate &&
                                                x.PartType is PartType.PublicTalkStudentAssignment
                                                    or PartType.PublicTalkCircuitOverseer or PartType
                                                    .PublicTalkCircuitOverseerOnline && x.UserID != 0 &&
                                                !x.IsDeleted).UserID,
                                    appContext.Congregation.ID, NameFormat.FirstWithName, null),
                                SelectedPublicSpeakerRequest.ScheduleDate.ToString("d")),
                            appContext.ProgramUI.UnableToAdd,
                            appContext.ProgramUI.Close);

                        return;
                    }
                }

                // Remembers whether the date dialog changed ScheduleDate so the date can be reset
                // after the sync.
                var changeDate = false;
                if (SelectedPublicSpeakerRequest.RequestType is PublicSpeakerRequestTypes.ScheduleNewTalkRequest
                    or PublicSpeakerRequestTypes.SwapInScheduleTalkRequest)
                {
                    // The third argument flags a swap request whose date is a no-meeting week; the
                    // dialog starts on the requested date. The first argument, 0, is passed as it
                    // stands.
                    var changeDateWindow = new ScheduleWeekendMeetingForPublicTalkView(0,SelectedPublicSpeakerRequest.ScheduleDate, SelectedPublicSpeakerRequest.RequestType is PublicSpeakerRequestTypes.SwapInScheduleTalkRequest && appContext.WeekendMeetingSchedules.Any(x => x.ScheduleDate == SelectedPublicSpeakerRequest.ScheduleDate && x.NoMeeting))
                    {
                        NewDate = SelectedPublicSpeakerRequest.RequestedDate,
                        Owner = Application.Current.MainWindow,
                        DataContext = this,
                    };

                    if (changeDateWindow.ShowDialog() is true)
                    {
                        changeDate = true;
                        SelectedPublicSpeakerRequest.ScheduleDate = changeDateWindow.NewDate;
                    }
                    else
                    {
                       // Cancelling the date dialog abandons the status change.
                       return;
                    }
                }

                // HandleStatusChanges returns a success flag and a message that is shown when it
                // fails.
                var (success, statusMessage) = await HandleStatusChanges(status);
                if (!success)
                {
                    MessageDialog.ShowWarning(appContext.ProgramUI.UnableToCompleteRefreshTryAgain, statusMessage);
                    return;
                }

                // When the last recorded exception is a schedule-assignment sharing conflict, the
                // status change runs once more after 500 ms.
                if (DataCollector.AllExceptions.LastOrDefault()?.ExceptionType == ExceptionTypes.PublicTalkSharingConflictRefreshNeededScheduleAssignment)
                {
                    await Task.Delay(500);

                    await HandleStatusChanges(status);
                }

                // Refreshes the view for the week of the request's schedule date.
                UpdateLayoutByDate(SelectedPublicSpeakerRequest.ScheduleDate);

                MessageDialog.ShowInformationNoAction(appContext.ProgramUI.RequestStatusSuccessfullyChanged,
                    appContext.ProgramUI.ChangesSyncedFirebase);


                if (changeDate)
                {
                    // After a date-dialog change, the request's schedule date goes back to
                    // MinValue once the sync and the success message are done.
                    SelectedPublicSpeakerRequest.ScheduleDate = DateTime.MinValue;
                }

            }
            catch (Exception exception)
            {
                // Logged locally first, then sent as an application log with the main window as
                // owner.
                appContext.PublicSpeakerSharingConnector.LogException(exception);
                await FirebaseSyncManager.SendApplicationLog(exception, Application.Current.MainWindow);
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Raises notifications for properties that summarize sharing messages and counts; the last
        /// name is resolved at run time by StringResolver.
        /// </summary>
        private void RaiseSharingMessageChanges()
        {
            RaisePropertyChanged("HasNoApprovedCircuits");
            RaisePropertyChanged("IncomingScheduleCount");
            RaisePropertyChanged("HasNoOutgoingRequests");
            RaisePropertyChanged("IncomingLetterRequests");
            RaisePropertyChanged(StringResolver.GetString(-280690916));
        }

        /// <summary>
        /// Raises notifications for properties that describe the selected circuit request; two of
        /// the names are resolved at run time by StringResolver.
        /// </summary>
        private void RaiseSharingStateChanges()
        {
            RaisePropertyChanged("SelectedCircuitRequestSimplified");
            RaisePropertyChanged("SelectedCircuitRequestConfirmed");
            RaisePropertyChanged("SelectedCircuitRequestSpeakers");
            RaisePropertyChanged("SelectedCircuitRequestOutlines");
            RaisePropertyChanged(StringResolver.GetString(-280690996));
            RaisePropertyChanged(StringResolver.GetString(-280691424));
        }

        #endregion

        #region Commands

        /// <summary>
        /// Gated by CanEnableSharing; a new command object is created on each get.
        /// </summary>
        public ICommand EnablePublicSpeakerSharing => new RelayCommand(EnableSharingAsync, CanEnableSharing);

        /// <summary>
        /// Requires a program status other than Expired and edit access to public talk scheduling.
        /// </summary>
        private bool CanEnableSharing()
        {
            return appContext.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && appContext.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Enables request sharing. The sync process runs first, and a false result stops here. It
        /// then polls every 500 ms while the download processor is downloading, not started or in
        /// DownloadSuccess, and goes on only once the state moves to another value. A Connected
        /// result starts the request listener; any other result shows an alert. No try block wraps
        /// this handler.
        /// </summary>
        private async void EnableSharingAsync()
        {
            if (!await FirebaseSyncManager.LoadAutoProcessAsync(FirebaseSyncMessages.PublicSpeakerRequestSharingAllow))
            {
                return;
            }

            // If the state stays in one of these three values, the loop keeps waiting.
            while (appContext.DownloadProcessor.ProcessState is ProcessStates.Downloading or ProcessStates.NotStarted or ProcessStates.DownloadSuccess)
            {
                await Task.Delay(500);
            }

            if (await PublicSpeakerConnector.TryToConnectFirebase(null) == SharingRequestStates.Connected)
            {
                ListenForRequests();
                return;
            }

            MessageDialog.ShowAlert(appContext.ProgramUI.AppCouldNotEnablePublicSpeakerRequestsForCongregation);
        }

        /// <summary>
        /// ReconnectAsync runs with no can-execute check.
        /// </summary>
        public ICommand Reconnect => new RelayCommand(ReconnectAsync);

        public ICommand RefreshWaitingPublicSpeakerSharing => new RelayCommand(RefreshWaitingSharingAsync);

        /// <summary>
        /// Retries the Firebase connection; the returned state is not read here.
        /// </summary>
        private async void RefreshWaitingSharingAsync()
        {
            await PublicSpeakerConnector.TryToConnectFirebase(null);
        }

        /// <summary>
        /// Switches the view away from the my-circuits list.
        /// </summary>
        public ICommand SelectJoinOrCreate => new RelayCommand(() =>
        {
            MyCircuitsSelected = false;
        });

        public ICommand DeleteCircuit => new RelayCommand(DeleteCircuitAsync, CanDeleteCircuit);

        /// <summary>
        /// Only an approved circuit of Primary type can be deleted, and only with edit access to
        /// public talk scheduling.
        /// </summary>
        private bool CanDeleteCircuit()
        {
            return SelectedCircuit is not null && SelectedCircuit.Status == CircuitSharedCongregationStatuses.Approved &&
                   SelectedCircuit.Type is CircuitSharedTypes.Primary &&
                   appContext.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// After confirmation, removes the selected circuit locally, removes its remote document,
        /// exports the circuits file and then navigates to the public talk schedule. Because of
        /// this order, the local list has already changed if the remote removal throws; that
        /// exception is caught and logged.
        /// </summary>
        private async void DeleteCircuitAsync()
        {
            try
            {
                if ((bool)await MessageDialog.ShowWarning(appContext.ProgramUI.PublicSpeakerDeleteCircuit, appContext.ProgramUI.AreYouSure,
                        appContext.ProgramUI.Delete, appContext.ProgramUI.Close))
                {
                    // Removes every local circuit with the same ID, not only the selected
                    // instance.
                    appContext.CircuitsList.RemoveAll(x => x.ID == SelectedCircuit.ID);
                    // SelectedCircuit is read again after the local removal, so the remote call
                    // receives the same object.
                    await FirebaseSyncManager.RemoveCircuitDocument(SelectedCircuit);
                    ExportToSource.ExportCircuitsFile();

                    if (appContext.Host is not null)
                    {
                        // With a host, the public talks panel opens first; the callback then opens
                        // the sharing view and shows the deletion notice.
                        appContext.Host.OpenPanelType(typeof(ScheduleAssignmentsPublicTalksView), async () =>
                        {
                            appContext.Host.OpenPanelType(typeof(PublicSpeakerSharingView));
                            await MessageDialog.ShowInformation(appContext.ProgramUI.PublicSpeakerCircuitDeleted, appContext.ProgramUI.OpenPublicTalkSchedule);
                        });
                    }
                    else
                    {
                        // Without a host, the notice is shown and the panel is opened through
                        // HelperMethods.
                        MessageDialog.ShowInformationNoAction(appContext.ProgramUI.PublicSpeakerCircuitDeleted, appContext.ProgramUI.OpenPublicTalkSchedule, "Open Public Talk Schedule");
                        await HelperMethods.OpenPanel(HelperMethods.GetPanelView(typeof(ScheduleAssignmentsPublicTalksView)), appContext.UserAccess.PersonalInfoAccess, 1, string.Empty);
                    }
                }
            }
            catch (Exception exception)
            {
                appContext.PublicSpeakerSharingConnector.LogException(exception);
                await FirebaseSyncManager.SendApplicationLog(exception, Application.Current.MainWindow);
            }
            
        }

        /// <summary>
        /// Runs only with edit access and while sharing is not in the NotEnabled state.
        /// </summary>
        public ICommand DisableSharing => new RelayCommand(DisableSharingAsync, () => appContext.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit && SharingStatus != SharingRequestStates.NotEnabled);

        /// <summary>
        /// Disables request sharing once the user confirms a dialog that receives the stored
        /// account credentials and lets them choose linked congregations. It gathers the public
        /// talk schedule tickets and this congregation's outgoing requests, then takes one of two
        /// paths. When open outgoing requests meet tickets on future dates, those tickets are
        /// removed and their outlines cancelled remotely, with an extra cleanup choice for past
        /// open requests. Otherwise only past tickets are offered for cleanup. The choices are
        /// collected in TicketRemovalInstructions, local data is saved, and the remote disable,
        /// disallow and move steps run in that order.
        /// </summary>
        private async void DisableSharingAsync()
        {
            try
            {
                // Cancelling this dialog stops before anything is changed.
                var circuitWarning =
                    new PublicSpeakerSharingSharedCircuitSpeakersWillBeDisabledView(appContext.ProgramUI
                        .PublicSpeakerSharingDisableSharingNote)
                    {
                        DataContext = this,
                        Owner = Application.Current.MainWindow,
                        Username = ProgramSettings.UsernameAccount,
                        Password = ProgramSettings.PasswordAccount,
                    };

                if (circuitWarning.ShowDialog() is not true)
                {
                    return;
                }


                #region Disabling and Removing Schedule Tickets

                #region Setup Complex Variables

                // A fresh GUID string identifies this disable operation in the removal
                // instructions.
                var publicSpeakerCircuitId = Guid.NewGuid().ToString();

                // Sorted ascending by date, so First and Last below give the earliest and latest
                // past tickets.
                var allScheduleTickets = appContext.AssignmentsList
                    .Where(x => x.SourceType == AssignmentSourceTypes.Schedule &&
                                x.PartType is PartType.PublicTalkStudentAssignment or PartType.PublicTalkCircuitOverseer
                                    or PartType.PublicTalkCircuitOverseerOnline)
                    .OrderBy(x => x.ScheduleDate).ToList();

                // Outgoing requests are those whose speaker congregation is this congregation.
                var allOutgoingRequests =
                    appContext.PublicSpeakerRequestsList
                        .Where(x => x.PublicSpeakerCongregationID == appContext.Congregation.ID)
                        .ToList();

                // Open means any status other than Confirmed or ConfirmedUpdated.
                var allOpenOutgoingRequests = allOutgoingRequests.Where(x =>
                    x.RequestStatus != PublicSpeakerRequestStatuses.Confirmed &&
                    x.RequestStatus != PublicSpeakerRequestStatuses.ConfirmedUpdated).ToList();

                // MinValue dates are treated as unset and left out of both the past and the future
                // sets.
                var allPastOpenOutgoingRequestsScheduleTickets = allOpenOutgoingRequests
                    .Where(x => x.ScheduleDate < DateTime.Today && x.ScheduleDate != DateTime.MinValue).ToList();

                var allPastOpenOutgoingRequestsScheduleTicketsCount = allPastOpenOutgoingRequestsScheduleTickets.Count;

                // Weeks are turned into whole years by rounding up. Example: 60 tickets give 60 /
                // 52.0 ≈ 1.15, which rounds up to 2.
                var allPastOpenOutgoingRequestsScheduleTicketsCountYears =
                    (int)Math.Ceiling(allPastOpenOutgoingRequestsScheduleTicketsCount / 52.0);

                // Null when there are none, so the dialogs below read .Value only inside count
                // checks.
                var allPastOpenOutgoingRequestsScheduleTicketsEarliestDate =
                    allPastOpenOutgoingRequestsScheduleTicketsCount == 0
                        ? (DateTime?)null
                        : allPastOpenOutgoingRequestsScheduleTickets.Min(x => x.ScheduleDate);

                var allPastOpenOutgoingRequestsScheduleTicketsLatestDate =
                    allPastOpenOutgoingRequestsScheduleTicketsCount == 0
                        ? (DateTime?)null
                        : allPastOpenOutgoingRequestsScheduleTickets.Max(x => x.ScheduleDate);

                // Pairs each future open request with every ticket on the same date; a date that
                // holds two tickets yields two pairs for one request.
                var allFutureOpenOutgoingRequestsScheduleTicketsWithSchedule = allOpenOutgoingRequests
                    .Where(x => x.ScheduleDate >= DateTime.Today && x.ScheduleDate != DateTime.MinValue)
                    .Join(allScheduleTickets, x => x.ScheduleDate, x => x.ScheduleDate,
                        ((x, y) => new { x, y })).ToList();

                var allFutureOpenOutgoingRequestsScheduleTicketsWithScheduleCount =
                    allFutureOpenOutgoingRequestsScheduleTicketsWithSchedule.Count;

                var allPastScheduleTickets =
                    allScheduleTickets.Where(x => x.ScheduleDate < DateTime.Today).ToList();

                var allPastScheduleTicketsCount = allPastScheduleTickets.Count;

                var allPastScheduleTicketsCountYears = (int)Math.Ceiling(allPastScheduleTicketsCount / 52.0);

                // First and Last work because the source list is sorted and Where keeps its order.
                var allPastScheduleTicketsEarliestDate =
                    allPastScheduleTicketsCount == 0 ? (DateTime?)null : allPastScheduleTickets.First().ScheduleDate;

                var allPastScheduleTicketsLatestDate =
                    allPastScheduleTicketsCount == 0 ? (DateTime?)null : allPastScheduleTickets.Last().ScheduleDate;

                #endregion

                // Set when the user went through a past cleanup dialog; the fallback below reads
                // it.
                var pastScheduleCheck = false;

                // Collects the choices that are sent to DisableSharingRoot at the end.
                var ticketRemovalInstructions = new TicketRemovalInstructions
                {
                    PublicSpeakerCircuitId = publicSpeakerCircuitId,
                    CongregationName = appContext.Congregation.Name,
                };

                // Path one: future open requests already have tickets on their dates.
                if (allFutureOpenOutgoingRequestsScheduleTicketsWithScheduleCount > 0)
                {
                    #region Future Open Outgoing Request Schedule Tickets Changements Needed

                    // The message is pluralized by count: more than one picks the plural words,
                    // exactly one picks the singular. The dialog's action opens the public talks
                    // schedule view.
                    var routeWarning = await MessageDialog.ShowWarning(string.Format(
                            appContext.ProgramUI
                                .PublicSpeakerSharingDisableFutureOutstandingRequestsSchedulesWillBeRemoved,
                            allFutureOpenOutgoingRequestsScheduleTicketsWithScheduleCount,
                            allFutureOpenOutgoingRequestsScheduleTicketsWithScheduleCount > 1
                                ? appContext.ProgramUI.Dates
                                : appContext.ProgramUI.Date,
                            allFutureOpenOutgoingRequestsScheduleTicketsWithScheduleCount > 1
                                ? appContext.ProgramUI.Have
                                : appContext.ProgramUI.Has,
                            allFutureOpenOutgoingRequestsScheduleTicketsWithScheduleCount > 1
                                ? appContext.ProgramUI.Talks
                                : appContext.ProgramUI.Talk,
                            allFutureOpenOutgoingRequestsScheduleTicketsWithScheduleCount > 1
                                ? appContext.ProgramUI.Their
                                : appContext.ProgramUI.Its,
                            allFutureOpenOutgoingRequestsScheduleTicketsWithScheduleCount > 1
                                ? appContext.ProgramUI.Schedules
                                : appContext.ProgramUI.Schedule), appContext.ProgramUI.AreYouSure,
                        "Continue or View Onways",
                        appContext.ProgramUI.Cancel, () => appContext.Host?.OpenPanelType(typeof(ScheduleAssignmentsPublicTalksView)));

                    #endregion

                    // A false answer cancels disabling with nothing changed.
                    if ((bool)routeWarning)
                    {
                        // Past open requests also exist, so the user chooses how past items are
                        // cleaned up.
                        if (allPastOpenOutgoingRequestsScheduleTicketsCount > 0)
                        {
                            #region Past Open Outgoing Request Schedule Tickets Changements Needed

                            // The dialog receives the weekday number of the earliest date and the
                            // date range. The title suffix is added only when the latest date
                            // equals DateTime.Today.AddWeeks(1).
                            var removeSchedulesOption =
                                new ScheduleTicketsRemovalOptionView((int)allPastOpenOutgoingRequestsScheduleTicketsEarliestDate.Value.DayOfWeek,
                                    allPastOpenOutgoingRequestsScheduleTicketsEarliestDate.Value,
                                    allPastOpenOutgoingRequestsScheduleTicketsLatestDate.Value)
                                {
                                    Owner = Application.Current.MainWindow,
                                    DataContext = this,
                                    Title = string.Format(
                                        appContext.ProgramUI.PublicSpeakerSharingNeedsDeleteAllSchedulesBefore,
                                        $"{allPastOpenOutgoingRequestsScheduleTicketsEarliestDate.Value:d} - {allPastOpenOutgoingRequestsScheduleTicketsLatestDate.Value:d}",
                                        DateTime.Today.AddWeeks(1) == allPastOpenOutgoingRequestsScheduleTicketsLatestDate.Value ? " - All Elements in the Past" : string.Empty),
                                };

                            #endregion

                            if (removeSchedulesOption.ShowDialog() is not true)
                            {
                                return;
                            }
                            else
                            {
                                // Recomputes the same future pairs as computed earlier.
                                var allMatchingOUTGOINGRequests = allOpenOutgoingRequests
                                    .Where(x => x.ScheduleDate >= DateTime.Today &&
                                                x.ScheduleDate != DateTime.MinValue)
                                    .Join(allScheduleTickets, x => x.ScheduleDate, x => x.ScheduleDate,
                                        ((x, y) => new { x, y })).ToList();

                                var allMatchingOUTGOINGRequestsScheduleTicketsCount =
                                    allMatchingOUTGOINGRequests.Count;

                                // HaveNotYet removes the future tickets now. For each pair, the
                                // request's outlines are cancelled remotely, the ticket is dropped
                                // from the local list, and its ID is recorded for remote removal.
                                if (removeSchedulesOption.RemoveTicketsOnceDesired == RemoveTicketsOnceOptions.HaveNotYet)
                                {
                                    foreach (var matchingOutgoingRequestPair in allMatchingOUTGOINGRequests)
                                    {
                                        await FirebaseSyncManager.CancelOutlinesAndUpdateCongregationIds(
                                            matchingOutgoingRequestPair.x, appContext.ProgramUI.ShareSchedulesToAllCongregations);

                                        appContext.AssignmentsList.Remove(matchingOutgoingRequestPair.y);
                                        ticketRemovalInstructions.PublicSpeakerConfirmationsScheduleIds.Add(matchingOutgoingRequestPair.y.ID);
                                    }
                                }
                                else
                                {
                                    // Other choices set a cutoff only for the after-date option;
                                    // any other option leaves it null.
                                    ticketRemovalInstructions.DateRemovalCutoff = removeSchedulesOption.RemoveTicketsOnceDesired == RemoveTicketsOnceOptions.AutomaticPastElementsRemovedAfterXDate
                                        ? removeSchedulesOption.RemoveTicketsDate
                                        : (DateTime?)null;
                                }
                            }

                            // The choice is stored whichever branch ran above, and the date five
                            // years back goes into RemoveAllSpeakersOutside201301251MonthRange.
                            ticketRemovalInstructions.PublicSpeakerRequestScheduleDateCleanup = removeSchedulesOption.RemoveTicketsOnceDesired;
                            ticketRemovalInstructions.RemoveAllSpeakersOutside201301251MonthRange = DateTime.Today.AddYears(-5);
                            // Tells the fallback below to respect the dialog choice.
                            pastScheduleCheck = true;
                        }
                        else
                        {
                            // With no past open requests, the future pairs are removed without
                            // asking about past cleanup.
                            var allMatchingOUTGOINGRequests = allOpenOutgoingRequests
                                .Where(x => x.ScheduleDate >= DateTime.Today && x.ScheduleDate != DateTime.MinValue)
                                .Join(allScheduleTickets, x => x.ScheduleDate, x => x.ScheduleDate,
                                    ((x, y) => new { x, y })).ToList();

                            var allMatchingOUTGOINGRequestsScheduleTicketsCount = allMatchingOUTGOINGRequests.Count;

                            if (allMatchingOUTGOINGRequestsScheduleTicketsCount == 0)
                            {
                                MessageDialog.ShowAlert(
                                    "Didn't find anything to delete... you should never see this message!",
                                    appContext.ProgramUI.Loading);
                            }
                            else
                            {
                                // Each pair cancels its request's outlines remotely, then removes
                                // the ticket locally and records its ID.
                                foreach (var matchingOutgoingRequestPair in allMatchingOUTGOINGRequests)
                                {
                                    await FirebaseSyncManager.CancelOutlinesAndUpdateCongregationIds(
                                        matchingOutgoingRequestPair.x, appContext.ProgramUI.ShareSchedulesToAllCongregations);

                                    appContext.AssignmentsList.Remove(matchingOutgoingRequestPair.y);
                                    ticketRemovalInstructions.PublicSpeakerConfirmationsScheduleIds.Add(matchingOutgoingRequestPair.y.ID);
                                }
                            }
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    // Path two: there are no future conflicts, so only past tickets, if any, are
                    // offered for cleanup.
                    if (allPastScheduleTicketsCount > 0)
                    {
                        #region Past Schedule Tickets Change Needed

                        // Built from the full date range of past schedule tickets.
                        var removeSchedulesOption = new ScheduleTicketsRemovalOptionView((int)allPastScheduleTicketsEarliestDate.Value.DayOfWeek,
                            allPastScheduleTicketsEarliestDate.Value, allPastScheduleTicketsLatestDate.Value)
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this,
                            Title = string.Format(appContext.ProgramUI.PublicSpeakerSharingNeedsDeleteAllSchedulesBefore,
                                $"{allPastScheduleTicketsEarliestDate.Value:d} - {allPastScheduleTicketsLatestDate.Value:d}",
                                DateTime.Today.AddWeeks(1) == allPastScheduleTicketsEarliestDate.Value ? " - All Elements in the Past" : string.Empty),
                        };

                        #endregion

                        if (removeSchedulesOption.ShowDialog() is not true)
                        {
                            return;
                        }
                        else if (removeSchedulesOption.RemoveTicketsOnceDesired == RemoveTicketsOnceOptions.HaveNotYet)
                        {
                            // HaveNotYet removes every past ticket now and cancels the outlines of
                            // every outgoing request on that date, confirmed ones included.
                            foreach (var scheduleTicket in allPastScheduleTickets)
                            {
                                appContext.AssignmentsList.Remove(scheduleTicket);
                                ticketRemovalInstructions.PublicSpeakerConfirmationsScheduleIds.Add(scheduleTicket.ID);

                                foreach (var sharedOutgoingRequest in allOutgoingRequests.Where(x =>
                                             x.ScheduleDate == scheduleTicket.ScheduleDate))
                                {
                                    await FirebaseSyncManager.CancelOutlinesAndUpdateCongregationIds(
                                        sharedOutgoingRequest, appContext.ProgramUI.ShareSchedulesToAllCongregations);
                                }
                            }
                        }
                        else
                        {
                            // Applies the same cutoff rule as in the first path.
                            ticketRemovalInstructions.DateRemovalCutoff = removeSchedulesOption.RemoveTicketsOnceDesired == RemoveTicketsOnceOptions.AutomaticPastElementsRemovedAfterXDate
                                ? removeSchedulesOption.RemoveTicketsDate
                                : (DateTime?)null;
                        }

                        ticketRemovalInstructions.PublicSpeakerRequestScheduleDateCleanup = removeSchedulesOption.RemoveTicketsOnceDesired;
                        ticketRemovalInstructions.RemoveAllSpeakersOutside201301251MonthRange = DateTime.Today.AddYears(-5);
                        pastScheduleCheck = true;
                    }
                }

                // Open requests without a past cleanup choice, or the after-date choice, fall back
                // to automatic removal; the five-year cutoff applies when no date was chosen.
                if ((allOpenOutgoingRequests.Count > 0 && !pastScheduleCheck) ||
                    pastScheduleCheck && ticketRemovalInstructions.PublicSpeakerRequestScheduleDateCleanup == RemoveTicketsOnceOptions.AutomaticPastElementsRemovedAfterXDate)
                {
                    ticketRemovalInstructions.PublicSpeakerRequestScheduleDateCleanup = RemoveTicketsOnceOptions.AutomaticPastElementsRemovedAfterXDate;
                    ticketRemovalInstructions.RemoveAllSpeakersOutside201301251MonthRange = DateTime.Today.AddYears(-5);
                    // ??= keeps a date already chosen in the dialog; only a null cutoff becomes
                    // today minus five years.
                    ticketRemovalInstructions.DateRemovalCutoff ??= DateTime.Today.AddYears(-5);
                }

                #endregion

                // Local removals are saved before any remote step, so they persist even if a later
                // call throws.
                appContext.SaveData();
                // The count is the number of selected linked congregations plus one. Example: two
                // selected give 3.
                MessageDialog.ShowInformationNoAction(string.Format(appContext.ProgramUI.PublicSpeakerSharingDisableSharing,
                    circuitWarning.SharedCongregationsRemoveLinkedCircuits.SelectedItems.Count + 1));

                // The remote steps run in order: disable with the instructions and the chosen
                // congregations, then the disallow sync, then the move back to the main Firebase.
                await FirebaseSyncManager.DisableSharingRoot(ticketRemovalInstructions, circuitWarning.SharedCongregationsRemoveLinkedCircuits.SelectedItems.Cast<CircuitSharedCongregation>().ToList());
                await FirebaseSyncManager.LoadAutoProcessAsync(FirebaseSyncMessages.PublicSpeakerRequestSharingDisallow);
                await FirebaseSyncManager.MoveFromPublicSpeakerCircuitSharingFirebaseToMainFirebase();

                // Without a host, the public talks panel opens through HelperMethods; with one,
                // the sharing view is reopened.
                if (appContext.Host is null)
                {
                    await HelperMethods.OpenPanel(HelperMethods.GetPanelView(typeof(ScheduleAssignmentsPublicTalksView)), appContext.UserAccess.PersonalInfoAccess, 1, string.Empty);
                }
                else
                {
                    appContext.Host.OpenPanelType(typeof(PublicSpeakerSharingView));
                }
            }
            catch (Exception exception)
            {
                appContext.PublicSpeakerSharingConnector.LogException(exception);
                await FirebaseSyncManager.SendApplicationLog(exception, Application.Current.MainWindow);
            }
            
        }


        /// <summary>
        /// Runs TryJoinCircuit whenever CanShareCircuit allows.
        /// </summary>
        public ICommand CreateMyCircuit =>
            new RelayCommand(TryJoinCircuit, CanShareCircuit);

        #endregion
    }
}
