/*
 * Provides the request commands of the public speaker sharing view model: showing and exporting
 * sharing logs, opening incoming or outgoing requests, editing the approvals of an incoming
 * request, and editing the dates, speakers and outlines of an outgoing one. Each command property
 * builds a new RelayCommand on every read, and its can-execute check reads the current selection
 * properties. That way the same selections decide both when a command is enabled and what it acts
 * on. Editing commands change the shared approval list or NewEditOutgoingPublicSpeakerRequest and
 * set hasChanges; the reply command hands these on to ProcessPendingChangesAsync after the user
 * confirms. TryValidateRequest checks a stored request for consistency, reading its last log line
 * to tell which congregation acted last and, for a cancelled request, to recover a status from
 * that line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;

namespace PublicSpeakerSharing
{
    public sealed partial class PublicSpeakerSharingViewModel : ObservableObject
    {
        #region Show Logs

        /// <summary>
        /// Fetches only the request logs from the data service, loads them through
        /// RefreshSharingLogs, and shows them in a modal window bound to this view model; the title
        /// is set first so the window opens with it.
        /// </summary>
        public ICommand OpenPublicSpeakerSharingRequestsLogs
        {
            get
            {
                return new RelayCommand(() =>
                {
                    PublicSpeakerSharingLogsTitle = appContext.ProgramUI.RequestsLogs;

                    List<LogEntry2> logs = appContext.DataService.GetRequestLogs();

                    RefreshSharingLogs(logs);

                    new DraggableWindow7
                    { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                });
            }
        }

        /// <summary>
        /// Writes PublicSpeakerSharingLogsFull to a file named by the current time and opens it
        /// with the shell's default handler for that file type.
        /// </summary>
        public ICommand OpenPublicSpeakerSharingFullLogs
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The timestamp is formatted with the invariant culture, so the file name does
                    // not vary with the user's regional settings.
                    string path = 
                        ProgramConstants.UPDATES_FOLDER +
                        DateTime.Now.ToString(StringResolver.GetString(-280634271), CultureInfo.InvariantCulture) +
                        StringResolver.GetString(-280990350);

                    try
                    {
                        File.WriteAllText(path, PublicSpeakerSharingLogsFull);
                    }
                    catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                    {
                        // Only I/O and access errors are reported here, and the command stops
                        // because there is no file to open; any other exception from the write is
                        // not caught.
                        HelperMethods.ReportException(ex, appContext.ProgramUI);
                        return;
                    }

                    try
                    {
                        // UseShellExecute lets the operating system choose the program that opens
                        // the path.
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(path) { UseShellExecute = true });
                    }
                    catch (Exception)
                    {
                        // Any failure to launch a handler is shown as a message rather than
                        // rethrown, since the file itself has already been written.
                        new MessageDialog(
                            appContext.ProgramUI.ComputerCannotOpenFile,
                            string.Empty)
                        { Owner = Application.Current.MainWindow }.ShowDialog();
                    }
                });
            }
        }

        #endregion

        #region Process Request

        /// <summary>
        /// Routes to the outgoing or incoming request view depending on which list is active, so
        /// one command can serve both tabs.
        /// </summary>
        public ICommand ProcessOpenRequest
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (OutgoingRequestsSelected)
                    {
                        OpenPublicSpeakerSharingRequest(0, true);
                    }
                    else
                    {
                        ShowIncomingRequest();
                    }
                }, () => 
                    SelectedPublicSpeakerRequest != null);
            }
        }

        public ICommand OpenIncomingRequest
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ShowIncomingRequest();
                }, () =>
                    SelectedPublicSpeakerRequest != null);
            }
        }

        public void ShowIncomingRequest()
        {
            OpenPublicSpeakerSharingIncomingRequest(0, true);
        }

        /// <summary>
        /// Returns false when the request is malformed or contradicts itself, and true otherwise.
        /// currentRequestStatus starts as the stored status. It is replaced only for a cancelled
        /// request whose log names an earlier status. approvalRequirementsMet is non-null only on
        /// that cancelled path, and only then are the approval-count rules checked. handledBySelf
        /// reports whether this congregation acted on the request.
        /// </summary>
        private bool TryValidateRequest(
            PublicSpeakerRequest selectedRequest,
            out PublicSpeakerRequestStatuses currentRequestStatus,
            out bool? approvalRequirementsMet,
            out bool handledBySelf)
        {
            PublicSpeakerRequest request = selectedRequest;
            currentRequestStatus = request.RequestStatus;
            approvalRequirementsMet = null;
            handledBySelf = false;

            // Structural checks come first, so later steps can read these collections and enum
            // values without null or range checks.
            if (
                request.Deleted
                
                || request.RequestStatus == PublicSpeakerRequestStatuses.None

                || !Enum.IsDefined(
                    typeof(PublicSpeakerRequestStatuses),
                    request.RequestStatus)

                || request.RequestedDates == null
                
                || request.RequestedSpeakersAndOutlines == null

                || request.PublicSpeakerRequestApprovals == null

                // Outlines
                || request.RequestedSpeakersAndOutlines.Any(speaker =>
                    speaker.Outlines.Count == 0)

                // Approval statuses
                || request.PublicSpeakerRequestApprovals.Any(approval =>
                    !Enum.IsDefined(
                        typeof(PublicSpeakerRequestApprovalStatuses),
                        approval.Status)))
            {
                return false;
            }

            // If true, congregation sent the request. Otherwise, congregation received the request.
            bool sentByCongregation =
                request.RequesterCongregationID ==
                appContext.Congregation.ID;

            if (
                sentByCongregation == (request.RequestedCongregationID == appContext.Congregation.ID)

                || string.IsNullOrWhiteSpace(request.RequesterCongregationID)
                
                || string.IsNullOrWhiteSpace(request.RequestedCongregationID))
            {
                return false;
            }
            
            handledBySelf = sentByCongregation;

            // Log lines are split on CR and LF with empties dropped, so only the final non-empty
            // line is examined; a null log leaves lastLine null and the marker index -1.
            List<string> requestLogsLines = request.RequestLog?.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList();

            string lastLine = requestLogsLines?.LastOrDefault();

            int congregationActionIndex =
                lastLine?.LastIndexOf(
                    StringResolver.GetString(-280815208),
                    StringComparison.Ordinal) ?? -1;

            // True when the text before the last marker ends with the separator string followed by
            // this congregation's name, meaning this congregation took the last logged action. An
            // empty congregation name never matches.
            bool requestActionCompletedByAppUserCongregation =
                congregationActionIndex >= 0 &&
                !string.IsNullOrWhiteSpace(appContext.Congregation.Name) &&
                lastLine.Substring(0, congregationActionIndex).EndsWith(StringResolver.GetString(-280916254) + appContext.Congregation.Name, StringComparison.Ordinal);

            if (currentRequestStatus == PublicSpeakerRequestStatuses.Cancelled)
            {
                // A cancelled request with no dates, speakers, approvals or message has nothing
                // left to check, so it is accepted as is, with approvalRequirementsMet still null.
                if (request.RequestedDates.Count == 0 && 
                    request.RequestedSpeakersAndOutlines.Count == 0 && 
                    request.PublicSpeakerRequestApprovals.Count == 0 && 
                    string.IsNullOrEmpty(request.Message))
                {
                    return true;
                }

                if (congregationActionIndex < 0)
                {
                    return false;
                }

                // The text beginning four characters past the marker is what is compared with
                // status names below.
                string cancelledByCongregationName = lastLine.Substring(congregationActionIndex + 4);

                List<string> statusNames = appContext.CongregationLanguageUI.PublicSpeakerRequestStatuses;

                // If that text matches the upper-cased status name at index 7, either exactly or
                // followed by the resolved suffix string, the request is accepted without the
                // further checks.
                string wordIndexedToLogAfter = statusNames[7]?.ToUpper();

                if (!string.IsNullOrEmpty(wordIndexedToLogAfter) && 
                    (cancelledByCongregationName == wordIndexedToLogAfter ||
                     cancelledByCongregationName.StartsWith(
                         wordIndexedToLogAfter + 
                         StringResolver.GetString(-280913476),
                         
                         StringComparison.Ordinal)))
                {
                    return true;
                }

                // Program can be in a different language than the congregation that sent it. 
                List<int> matchingIndices =
                    Enumerable.Range(1, statusNames.Count - 1).
                        Where(index =>
                            !string.IsNullOrEmpty(statusNames[index]) &&
                            cancelledByCongregationName ==
                            statusNames[index].ToUpper()).ToList();

                int validStatusIndexCount = matchingIndices.Count;
                if (validStatusIndexCount != 1)
                {
                    return false;
                }

                // The matching list position is cast directly to the enum, so this relies on the
                // status names being in enum order; for example, a match at index 3 gives
                // (PublicSpeakerRequestStatuses)3.
                currentRequestStatus = (PublicSpeakerRequestStatuses)matchingIndices[0];

                string otherCongregationName = appContext.GetCongregationNameForAssignment(sentByCongregation ? request.RequestedCongregationID : request.RequesterCongregationID, null);

                // Uses the same test as for this congregation, but with the other party's name,
                // looked up from whichever ID is not this congregation's.
                bool requestActionCompletedByOtherCongregation =
                    !string.IsNullOrWhiteSpace(otherCongregationName) &&
                    lastLine.Substring(0, congregationActionIndex).EndsWith(StringResolver.GetString(-280916254) + otherCongregationName, StringComparison.Ordinal);

                // Rejects the request when the last actor is ambiguous (both names match or
                // neither does), when dates or speakers are empty or hold unset values, or when
                // the actor does not fit the status. New, edited and confirmed states must come
                // from the sender, and replies must come from the receiver.
                if (
                    requestActionCompletedByOtherCongregation == requestActionCompletedByAppUserCongregation ||
                    
                    request.RequestedDates.Count == 0 ||

                    request.RequestedSpeakersAndOutlines.Count == 0 ||

                    request.RequestedDates.Any(date =>
                        date == DateTime.MinValue) ||

                    request.RequestedSpeakersAndOutlines.Any(speaker =>
                        speaker.SpeakerID == 0) ||

                    ((
                        currentRequestStatus == PublicSpeakerRequestStatuses.NewRequest ||
                        currentRequestStatus == PublicSpeakerRequestStatuses.Edited ||
                        currentRequestStatus == PublicSpeakerRequestStatuses.Confirmed) && requestActionCompletedByAppUserCongregation != sentByCongregation) ||

                    (
                        (currentRequestStatus == PublicSpeakerRequestStatuses.RepliedApprovals ||
                         currentRequestStatus == PublicSpeakerRequestStatuses.RepliedNoApprovals) && requestActionCompletedByAppUserCongregation == sentByCongregation))
                {
                    return false;
                }

                // The receiver is expected to act on a new or edited request, and the sender on a
                // reply. A confirmed-updated state falls to whichever side did not make the last
                // change.
                if (!sentByCongregation && (
                    currentRequestStatus == PublicSpeakerRequestStatuses.NewRequest ||
                    currentRequestStatus == PublicSpeakerRequestStatuses.Edited))
                {
                    approvalRequirementsMet = true;
                }
                else if (sentByCongregation && (
                    currentRequestStatus == PublicSpeakerRequestStatuses.RepliedApprovals ||
                    currentRequestStatus == PublicSpeakerRequestStatuses.RepliedNoApprovals))
                {
                    approvalRequirementsMet = true;
                }
                else if (
                    currentRequestStatus == PublicSpeakerRequestStatuses.ConfirmedUpdated)
                {
                    approvalRequirementsMet = !requestActionCompletedByAppUserCongregation;
                }
                else
                {
                    approvalRequirementsMet = false;
                }
            }

            // Cancelled approvals are left out of the count and content checks below; the
            // Confirmed rule alone still looks at all approvals.
            List<PublicSpeakerRequestApproval> filteredApprovals =
                request.PublicSpeakerRequestApprovals.Where(approval =>
                    approval.Status != PublicSpeakerRequestApprovalStatuses.Cancelled).ToList();

            if (approvalRequirementsMet != null)
            {
                // Approval counts must fit the recovered status. A new or edited request has no
                // approvals at all, and a no-approvals reply has no active ones. Approvals replies
                // and confirmed-updated need at least one active approval. Confirmed needs at
                // least one, and every approval must be Confirmed, so even one cancelled approval
                // rejects it.
                if (
                    (
                        currentRequestStatus == PublicSpeakerRequestStatuses.NewRequest ||
                        currentRequestStatus == PublicSpeakerRequestStatuses.Edited)
                        && request.PublicSpeakerRequestApprovals.Count != 0 ||

                    (
                        currentRequestStatus == PublicSpeakerRequestStatuses.RepliedNoApprovals && filteredApprovals.Count != 0) ||

                    (
                        (currentRequestStatus == PublicSpeakerRequestStatuses.RepliedApprovals ||
                         currentRequestStatus == PublicSpeakerRequestStatuses.ConfirmedUpdated) && filteredApprovals.Count == 0) ||

                    (
                        currentRequestStatus == PublicSpeakerRequestStatuses.Confirmed && (
                        filteredApprovals.Count == 0 || 
                        request.PublicSpeakerRequestApprovals.Any(approval =>
                            approval.Status != PublicSpeakerRequestApprovalStatuses.Confirmed))))

                {
                    return false;
                }
            }

            // Each active approval must carry a real date, speaker and positive outline. It must
            // also point at a requested date and at a requested speaker whose outline list
            // includes that outline.
            if (filteredApprovals.Any(approval =>
                approval.Date == DateTime.MinValue ||
                approval.SpeakerID == 0 ||
                approval.Outline <= 0 ||

                   !request.RequestedDates.Any(date =>
                        date == approval.Date) ||
                            
                   !request.RequestedSpeakersAndOutlines.Any(speaker =>
                        speaker.SpeakerID == approval.SpeakerID &&
                        speaker.Outlines.Contains(approval.Outline))))
            {
                return false;
            }

            // For a received request, handledBySelf becomes true only when this congregation made
            // the last logged action and that action was a reply or a confirmed update. For a sent
            // request it stays true.
            if (!sentByCongregation)
            {
                handledBySelf =
                    requestActionCompletedByAppUserCongregation && (
                    currentRequestStatus == PublicSpeakerRequestStatuses.RepliedApprovals ||
                    currentRequestStatus == PublicSpeakerRequestStatuses.RepliedNoApprovals ||
                    currentRequestStatus == PublicSpeakerRequestStatuses.ConfirmedUpdated);
            }
            
            return true;
        }

        #endregion

        #region Edit Approvals

        /// <summary>
        /// Adds an approval for the selected speaker, outline and date. If the availability check
        /// reports a conflict, the user must confirm first, and any clashing assignment is deleted
        /// before the approval is added.
        /// </summary>
        public ICommand ApproveSelectedSpeaker
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Availability is checked on the date GetNextWeekday returns for Saturday,
                    // starting from two days before the requested date, rather than on the
                    // requested date itself.
                    DateTime date = HelperMethods.GetNextWeekday(SelectedRequestedDate.Value.AddDays(-2), DayOfWeek.Saturday);
                    var (availability, message, existingAssignment, _) = HelperMethods.GetPublicTalkOutlineAvailability(appContext, date, SelectedRequestedPublicSpeaker, false);

                    if (availability != PublicTalkOutlineAvailabilityTypes.None)
                    {
                        if (!new MessageDialog5(message, appContext.ProgramUI.AreYouAbsolutelySure)
                            { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
                        {
                            // Declining the warning leaves the approvals and any existing
                            // assignment untouched.
                            return;
                        }

                        if (existingAssignment != null)
                        {
                            appContext.DeleteAssignmentById(existingAssignment.ID);
                        }
                    }

                    PublicSpeakerRequestApprovals.Add(new PublicSpeakerRequestApproval
                    {
                        SpeakerID = SelectedRequestedPublicSpeaker.ID,
                        Outline = SelectedOutlineNumber,
                        Date = SelectedRequestedDate.Value,
                    });

                    // Both lists are replaced with new list objects holding the same items, so
                    // anything reacting to these properties being set runs again after the
                    // approval change.
                    SelectedPublicSpeakerRequestRequestedSpeakersAndOutlines = SelectedPublicSpeakerRequestRequestedSpeakersAndOutlines.ToList();
                    SelectedPublicSpeakerRequestRequestedDates = SelectedPublicSpeakerRequestRequestedDates.ToList();

                    hasChanges = true;
                    RaisePropertyChanged(StringResolver.GetString(-280694160));
                }, () =>
                {
                    // Enabled only when a speaker and a date are selected and no existing approval
                    // already matches the current selection.
                    return SelectedRequestedPublicSpeaker != null &&
                        SelectedRequestedDate != null &&
                        SelectedRequestedDate != null && 
                        !PublicSpeakerRequestApprovals.Any(MatchesRequestedApproval);
                });
            }
        }

        public ICommand DeleteSelectedPublicSpeakerRequestApproval
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Removes the approval entirely, unlike the cancel command, which keeps it
                    // with a Cancelled status.
                    PublicSpeakerRequestApprovals.Remove(SelectedPublicSpeakerRequestApproval);

                    SelectedPublicSpeakerRequestRequestedSpeakersAndOutlines = SelectedPublicSpeakerRequestRequestedSpeakersAndOutlines.ToList();
                    SelectedPublicSpeakerRequestRequestedDates = SelectedPublicSpeakerRequestRequestedDates.ToList();

                    hasChanges = true;
                    RaisePropertyChanged(StringResolver.GetString(-280694160));
                }, () =>
                {
                    return SelectedPublicSpeakerRequestApproval != null;
                });
            }
        }

        /// <summary>
        /// Marks the selected approval as cancelled after a warning that this cannot be undone. The
        /// approval stays in the list, so the reply still reports it as cancelled.
        /// </summary>
        public ICommand CancelSelectedPublicSpeakerRequestApproval
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (new MessageDialog4(
                            appContext.ProgramUI.PublicSpeakerSharingCancellingApprovedOutgoingSpeaker +
                            Environment.NewLine +
                            Environment.NewLine +
                            appContext.ProgramUI.WarningCannotBeUndone,
                            appContext.ProgramUI.AreYouAbsolutelySure,
                            string.Empty)
                        { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
                    {
                        SelectedPublicSpeakerRequestApproval.Status = PublicSpeakerRequestApprovalStatuses.Cancelled;

                        // The lists are copied only when present, because ToList on a null list
                        // would throw.
                        if (SelectedPublicSpeakerRequestRequestedSpeakersAndOutlines != null)
                        {
                            SelectedPublicSpeakerRequestRequestedSpeakersAndOutlines = SelectedPublicSpeakerRequestRequestedSpeakersAndOutlines.ToList();
                        }
                        if (SelectedPublicSpeakerRequestRequestedDates != null)
                        {
                            SelectedPublicSpeakerRequestRequestedDates = SelectedPublicSpeakerRequestRequestedDates.ToList();
                        }

                        hasChanges = true;
                    }
                }, () =>
                {
                    // Already cancelled approvals cannot be cancelled again.
                    return SelectedPublicSpeakerRequestApproval != null &&
                           SelectedPublicSpeakerRequestApproval.Status != PublicSpeakerRequestApprovalStatuses.Cancelled;
                });
            }
        }

        public ICommand SendIncomingRequestReply
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Every approval must have an outline before a reply can go out; if any lacks
                    // one, only the notice is shown and nothing is sent.
                    if (PublicSpeakerRequestApprovals.Any(approval =>
                        approval.Outline <= 0))
                    {
                        new MessageDialog5(
                            appContext.ProgramUI.PublicSpeakerSharingApprovedRequestsNeedOutline,
                            string.Empty)
                        { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                    }
                    else
                    {
                        string confirmationMessage = string.Empty;

                        // Pending and Confirmed approvals count as applied and Cancelled ones as
                        // cancelled; approvals in any other status are counted in neither.
                        int appliedRequestsCount = PublicSpeakerRequestApprovals.Count(approval =>
                            approval.Status == PublicSpeakerRequestApprovalStatuses.Pending ||
                            approval.Status == PublicSpeakerRequestApprovalStatuses.Confirmed);
                        int cancelledRequestsCount = PublicSpeakerRequestApprovals.Count(approval =>
                            approval.Status == PublicSpeakerRequestApprovalStatuses.Cancelled);
                        
                        // For example, two pending approvals and one cancelled one give an
                        // applied-count section showing 2 and then a cancelled-count section
                        // showing 1; with no applied approvals, the not-approved notice takes the
                        // first section's place.
                        if (appliedRequestsCount > 0)
                        {
                            confirmationMessage +=
                                appContext.ProgramUI.ApprovedRequests +
                                StringResolver.GetString(-280916254) +
                                appliedRequestsCount +
                                Environment.NewLine +
                                Environment.NewLine;
                            confirmationMessage +=
                                appContext.ProgramUI.PublicSpeakerSharingApprovedRequests +
                                Environment.NewLine +
                                Environment.NewLine;
                        }
                        else
                        {
                            confirmationMessage +=
                                Environment.NewLine +
                                appContext.ProgramUI.PublicSpeakerSharingNotApprovedAnyRequests +
                                Environment.NewLine;
                        }

                        if (cancelledRequestsCount > 0)
                        {
                            confirmationMessage +=
                                appContext.ProgramUI.CancelledRequests +
                                StringResolver.GetString(-280916254) +
                                cancelledRequestsCount +
                                Environment.NewLine +
                                Environment.NewLine;
                            confirmationMessage +=
                                appContext.ProgramUI.PublicSpeakerSharingApprovedRequests;
                        }

                        // Trailing line breaks left by the last section are trimmed so the dialog
                        // does not end in blank lines.
                        confirmationMessage = confirmationMessage.TrimEnd('\r', '\n').TrimEnd('\r', '\n');

                        if (new MessageDialog4(confirmationMessage, appContext.ProgramUI.AreYouSure, string.Empty)
                            { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
                        {
                            // Pending changes are sent only after the user confirms the summary;
                            // cancelling the dialog keeps the edits unsent.
                            ProcessPendingChangesAsync();
                        }
                    }
                }, () =>
                {
                    return SelectedPublicSpeakerRequest != null;
                });
            }
        }

        #endregion

        #region Process Outgoing

        public ICommand OpenOutgoingRequest
        {
            get
            {
                return new RelayCommand(() =>
                {
                    OpenPublicSpeakerSharingRequest(0, true);
                }, () => 
                    SelectedPublicSpeakerRequest != null);
            }
        }

        /// <summary>
        /// Adds the selected schedule date to the outgoing request, but only if the incoming
        /// schedule row at the selected index has no congregation yet.
        /// </summary>
        public ICommand AddRequestedDate
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // ElementAtOrDefault returns null for an index out of range, and in that case
                    // the command does nothing.
                    DisplayWeekendSchedule schedule = 
                        PublicTalkIncomingSchedule.ElementAtOrDefault(SelectedPublicTalkIncomingScheduleIndex);
                    if (schedule != null)
                    {
                        // A row that already names a congregation is taken; the user is told that
                        // only unscheduled dates can be requested.
                        if (!string.IsNullOrWhiteSpace(schedule.Congregation))
                        {
                            new MessageDialog2(
                                appContext.ProgramUI.PublicSpeakerSharingUnscheduledDates)
                            { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                        }
                        else
                        {
                            NewEditOutgoingPublicSpeakerRequest.RequestedDates.Add(SelectedScheduleDate);

                            hasChanges = true;
                        }
                    }
                }, () =>
                {
                    // Enabled only with a real date and an open request, and while no requested
                    // date satisfies IsScheduledDate.
                    return SelectedScheduleDate != DateTime.MinValue &&
                        NewEditOutgoingPublicSpeakerRequest != null &&
                        !NewEditOutgoingPublicSpeakerRequest.RequestedDates.Any(IsScheduledDate);
                });
            }
        }

        public ICommand DeleteRequestedDate
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Value is safe to read here because the can-execute check requires a selected
                    // date.
                    NewEditOutgoingPublicSpeakerRequest.RequestedDates.Remove(SelectedRequestedDate.Value);

                    hasChanges = true;
                }, () =>
                {
                    return SelectedRequestedDate != null;
                });
            }
        }

        /// <summary>
        /// Adds the selected speaker to the outgoing request and, if an outline is also selected,
        /// attaches it to that speaker in the same step.
        /// </summary>
        public ICommand AddRequestedSpeaker
        {
            get
            {
                return new RelayCommand(() =>
                {
                    NewEditOutgoingPublicSpeakerRequest.AddSpeaker(
                        SelectedPublicSpeaker.ID);
                    
                    if (SelectedOutline != null)
                    {
                        NewEditOutgoingPublicSpeakerRequest.AddOutline(
                            SelectedPublicSpeaker.ID,
                            SelectedOutline.Number);
                    }
                   
                    hasChanges = true;
                }, () =>
                {
                    // Enabled only while no requested speaker entry satisfies
                    // IsSelectedSpeakerApproval, so the same speaker is not added twice.
                    return SelectedPublicSpeaker != null &&
                        NewEditOutgoingPublicSpeakerRequest != null &&
                        !NewEditOutgoingPublicSpeakerRequest.RequestedSpeakersAndOutlines.Any(IsSelectedSpeakerApproval);
                });
            }
        }

        public ICommand DeleteRequestedSpeaker
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Removing the pair drops the speaker together with all outlines requested for
                    // them.
                    NewEditOutgoingPublicSpeakerRequest.RequestedSpeakersAndOutlines.Remove(SelectedRequestedSpeakerAndOutlinePair);

                    hasChanges = true;
                }, () =>
                {
                    return SelectedRequestedSpeakerAndOutlinePair != null &&
                        NewEditOutgoingPublicSpeakerRequest != null;
                });
            }
        }

        /// <summary>
        /// Attaches the selected outline to a speaker already in the request; a speaker must first
        /// be added with AddRequestedSpeaker.
        /// </summary>
        public ICommand AddRequestedOutline
        {
            get
            {
                return new RelayCommand(() =>
                {
                    NewEditOutgoingPublicSpeakerRequest.AddOutline(
                        SelectedPublicSpeaker.ID,
                        SelectedOutline.Number);

                    hasChanges = true;
                }, () =>
                {
                    // Requires an existing entry for the selected speaker and that no entry
                    // matching that speaker by person ID or ID already lists this outline number,
                    // so duplicates are not added.
                    return SelectedPublicSpeaker != null &&
                        SelectedOutline != null &&
                        NewEditOutgoingPublicSpeakerRequest != null &&
                        NewEditOutgoingPublicSpeakerRequest.RequestedSpeakersAndOutlines.Any(IsSelectedSpeakerAssignment) &&
                        !NewEditOutgoingPublicSpeakerRequest.RequestedSpeakersAndOutlines.Any(pair =>
                            SelectedPublicSpeaker.MatchesPersonIDOrID(pair.SpeakerID) &&
                            pair.Outlines.Contains(SelectedOutline.Number));
                });
            }
        }

        #endregion
    }
}
