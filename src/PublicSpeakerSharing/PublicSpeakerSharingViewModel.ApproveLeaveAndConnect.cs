/*
 * Approves a public speaker request, leaves a shared circuit and connects this congregation to a
 * circuit, all within the sharing view model. Each server call goes through the
 * PublicSpeakerSharingConnector and returns a state and message pair. That pair is copied into
 * SharingStatus and ErrorMessage, or returned to the caller, and local app data changes only when
 * the state is Connected. The errorTitle field carries state between calls to
 * ConnectCongregationAsync, so a circuit that was reached once is not connected and synced again.
 */
using MicroMvvm;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace PublicSpeakerSharing
{
    public sealed partial class PublicSpeakerSharingViewModel : ObservableObject
    {
        /// <summary>
        /// True when TryValidateRequest fails or when the validated status is Cancelled; the reset
        /// flag and the third output are ignored here.
        /// </summary>
        private bool IsRequestInvalidOrCancelled(PublicSpeakerRequest request)
        {
            if (!TryValidateRequest(request, out var outStatus, out var resetData, out var _))
            {
                return true;
            }

            return outStatus == PublicSpeakerRequestStatuses.Cancelled;
        }

        private bool MatchesRequestedSpeakerOrDate(PublicSpeakerRequestApproval approval)
        {
            // Either test is enough: a matching speaker on any date, or this date for any speaker.
            // The date test compares full DateTime values, so it needs the same time part as
            // SelectedRequestedDate.
            if (!(SelectedRequestedPublicSpeaker.MatchesPersonIDOrID(new int?(approval.SpeakerID)) || approval.Date == SelectedRequestedDate))
            {
                return false;
            }
            return true;
        }

        private bool IsSelectedScheduleDate(DateTime day)
        {
            // Only the calendar days are compared, so 10:00 and 18:30 on the same day both match.
            return day.Date == SelectedScheduleDate.Date;
        }

        private bool IsSelectedSpeaker(Speaker talk)
        {
            return SelectedPublicSpeaker.MatchesPersonIDOrID(new int?(talk.SpeakerID));
        }

        private bool IsSelectedSpeakerAlt(Speaker talk)
        {
            return SelectedPublicSpeaker.MatchesPersonIDOrID(new int?(talk.SpeakerID));
        }

        /// <summary>
        /// The connector's state and message are returned as received, whatever the outcome; local
        /// assignments change only when the state is Connected.
        /// </summary>
        private async Task<(SharingRequestStates, string)> ApproveRequestAsync(PublicSpeakerRequest publicSpeakerRequest)
        {
            (SharingRequestStates, string) obj = await appContext.PublicSpeakerSharingConnector.UpdatePublicSpeakerRequestAsync(publicSpeakerRequest, false);
            SharingRequestStates item = obj.Item1;
            string item2 = obj.Item2;
            if (item == SharingRequestStates.Connected)
            {
                SendSuccess = true;
                appContext.UpdatePublicSpeakerRequest(publicSpeakerRequest, false);
                // This must be set before the loop, because the lookups below read
                // SelectedPublicSpeakerRequest.ID; set later, they would match the previously
                // selected request.
                SelectedPublicSpeakerRequest = publicSpeakerRequest;
                // The approval has just been saved, so the unsaved-changes flag and the listener
                // flag are cleared.
                hasChanges = false;
                isListenerActive = false;
                foreach (PublicSpeakerRequestApproval currentApproval in publicSpeakerRequest.PublicSpeakerRequestApprovals)
                {
                    if (currentApproval.Status == PublicSpeakerRequestApprovalStatuses.Confirmed)
                    {
                        // A confirmed speaker fills that weekend, so the stream flag on that
                        // date's schedule is cleared; a date with no schedule is skipped.
                        WeekendMeetingSchedule currentSchedule = appContext.WeekendMeetingSchedules.FirstOrDefault((WeekendMeetingSchedule x) => x.Date.Date == currentApproval.Date.Date);
                        if (currentSchedule != null)
                        {
                            currentSchedule.PublicTalkJWStream = false;
                        }
                        // This matches by request, speaker and date, so a re-sent confirmation
                        // updates the outline of the existing assignment instead of adding a
                        // second one.
                        Assignment requestAssignment = appContext.AssignmentsList.FirstOrDefault((Assignment x) => x.RequestID == SelectedPublicSpeakerRequest.ID && x.UserID == currentApproval.SpeakerID && x.Date.Date == currentApproval.Date.Date);
                        if (requestAssignment == null)
                        {
                            // A new assignment takes the next ID from the app context and links
                            // back to the request through RequestID, so later confirmations or
                            // cancellations can find it.
                            Assignment newAssignment = new Assignment
                            {
                                ID = appContext.GetNextAssignmentId(),
                                RequestID = SelectedPublicSpeakerRequest.ID,
                                Date = currentApproval.Date,
                                Type = AssignmentTypes.LocalPublicTalk,
                                PublicSpeakerCongregationID = SelectedPublicSpeakerRequest.RequestedCongregationID,
                                UserID = currentApproval.SpeakerID,
                                OutlineNumber = currentApproval.Outline
                            };
                            appContext.AddAssignment(newAssignment, false);
                        }
                        else if (requestAssignment.OutlineNumber != currentApproval.Outline)
                        {
                            // Update the outline number for the existing assignment if it has changed
                            requestAssignment.OutlineNumber = currentApproval.Outline;
                        }
                    }
                    else if (currentApproval.Status == PublicSpeakerRequestApprovalStatuses.Cancelled)
                    {
                        // The query is run fully into a list before anything is removed, and every
                        // assignment matching request, speaker and day is removed, not just the
                        // first.
                        List<Assignment> cancelledAssignments = appContext.AssignmentsList.Where((Assignment x) => x.RequestID == SelectedPublicSpeakerRequest.ID && x.UserID == currentApproval.SpeakerID && x.Date.Date == currentApproval.Date.Date).ToList();
                        foreach (Assignment assignment in cancelledAssignments)
                        {
                            appContext.RemoveAssignment(assignment.ID);
                        }
                    }
                }
            }

            return obj;
        }

        private async Task LeaveCircuitAsync()
        {
            // Nothing happens unless the notice dialog returns true; closing it or cancelling
            // leaves the circuit shared.
            if (new NoticeDialog
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog() == true)
            {
                bool deleteData = false;

                // The remote delete choice is offered only for an approved circuit that is also
                // the congregation's own circuit; otherwise deleteData stays false.
                if (SelectedCircuit.Status == CircuitSharedCongregationStatuses.Approved && SelectedCircuit.ID == appContext.CongregationSchedule.CircuitID)
                {
                    deleteData = new MessageDialog4(appContext.ProgramUI.PublicSpeakerSharingRemotelyDeleteData, appContext.ProgramUI.PublicSpeakerSharingRemotelyDeleteRecommend, string.Empty)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    }.ShowDialog() == true;
                }

                // The status and error from the server always replace the displayed ones, even
                // when the unshare fails and no local data changes.
                var (status, error) = await appContext.PublicSpeakerSharingConnector.UnshareCircuitAsync(SelectedCircuit, appContext.Congregation.ID, deleteData);
                SharingStatus = status;
                ErrorMessage = error;
                if (SharingStatus == SharingRequestStates.Connected)
                {
                    // Update the selected circuit status to unshared,
                    // Update the circuit in the list to unshared,
                    // Clear all out or set to cancelled on the existing requests,
                    SelectedCircuit.Status = CircuitSharedCongregationStatuses.NotRequested;
                    // The selected circuit and its entry in CircuitsList may be separate objects,
                    // so both are set to NotRequested.
                    Circuit circuitInModel = appContext.CircuitsList.FirstOrDefault(IsSelectedCircuitAlt);
                    if (circuitInModel != null)
                    {
                        circuitInModel.Status = CircuitSharedCongregationStatuses.NotRequested;
                    }

                    // Set all public speaker requests to cancelled
                    foreach (PublicSpeakerRequest item in appContext.PublicSpeakerRequestsList.Where(IsRequestForSelectedCircuit))
                    {
                        item.RequestStatus = PublicSpeakerRequestStatuses.Cancelled;
                        // Cancelled requests are kept until the expiry window passes, counted from
                        // now plus the configured number of days.
                        item.ExpiryDate = DateTime.Now.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_PUBLIC_SPEAKER_REQUEST);
                        // A log entry is appended to the existing log, so earlier history on the
                        // request is kept.
                        item.RequestLog += HelperMethods.FormatRequestLogEntry(appContext, item, StringResolver.GetString(-280692971));
                        item.ActionRequired = false;

                        // Clear the request ID from assignments with that request id assigned
                        foreach (Assignment assignment in appContext.AssignmentsList.Where((Assignment a) => a.RequestID == item.ID))
                        {
                            // Assignments are detached from the request by setting RequestID to 0
                            // rather than removed, so scheduled talks stay in place.
                            assignment.RequestID = 0;
                        }
                    }

                    // Reset the public speaker congregations to not shared
                    foreach (PublicSpeakerCongregation congregation in appContext.PublicSpeakerCongregationsList.Where((PublicSpeakerCongregation a) => a.CircuitID == SelectedCircuit.ID))
                    {
                        // Congregations in the left circuit lose both the shared flag and their
                        // approval status.
                        congregation.Shared = false;
                        congregation.Status = CircuitSharedCongregationStatuses.NotRequested;
                    }

                    // Refresh the circuit status
                    await GetCircuitStatusAsync(SelectedCircuit);

                    // These property change notices use the sync and publish command names, so
                    // anything bound to those names is refreshed now that the circuit is no longer
                    // shared.
                    RaisePropertyChanged(ProgramConstants.COMMAND_SYNCPUBLICTALKS);
                    RaisePropertyChanged(ProgramConstants.COMMAND_PUBLISHSCHEDULESTOCIRCUIT);
                }
            }
        }

        /// <summary>
        /// Connects, syncs when the circuit is approved, then reads the circuit status, setting
        /// ConnectingMessage before each step. Any exception ends as an Error state with the full
        /// exception text.
        /// </summary>
        private async Task ConnectCongregationAsync(Circuit circuit, bool useRemoteDelete = false)
        {
            // Connect to server
            SharingStatus = SharingRequestStates.Connecting;
            ConnectingMessage = appContext.ProgramUI.Connecting;
            try
            {
                // errorTitle holds the ID of the last circuit reached. For that same circuit,
                // connect and sync are skipped unless useRemoteDelete is true, and only the status
                // step below runs.
                if (circuit.ID != errorTitle || useRemoteDelete)
                {
                    ConnectingMessage = $"{appContext.ProgramUI.Connecting}{appContext.ProgramUI.SPACECHAR}{circuit.Name}";
                    (SharingRequestStates, string) obj = await appContext.PublicSpeakerSharingConnector.ConnectToCircuitAsync(circuit.ID);
                    SharingStatus = obj.Item1;
                    ErrorMessage = obj.Item2;
                    if (SharingStatus == SharingRequestStates.Error)
                    {
                        // Clearing errorTitle on error makes the next call for any circuit try the
                        // connection again.
                        errorTitle = null;
                        return;
                    }
                    else
                    {
                        errorTitle = circuit.ID;
                    }

                    // Congregation and speaker data is synced only for an approved circuit; a
                    // pending or unrequested circuit goes straight to the status check.
                    if (circuit.Status == CircuitSharedCongregationStatuses.Approved)
                    {
                        // Sync congregations and speakers
                        SharingStatus = SharingRequestStates.Connecting;
                        ConnectingMessage = appContext.ProgramUI.SyncCongregationsAndSpeakers;
                        (SharingRequestStates, string) obj2 = await appContext.PublicSpeakerSharingConnector.SyncCircuitDataAsync(circuit.ID);
                        (SharingRequestStates, string) tuple = obj2;
                        SharingStatus = tuple.Item1;
                        ErrorMessage = tuple.Item2;
                    }
                }

                // Sync congregations to pull status information and other updates
                if (SharingStatus != SharingRequestStates.Error)
                {
                    SharingStatus = SharingRequestStates.Connecting;
                    ConnectingMessage = appContext.ProgramUI.Congregations;
                    (SharingRequestStates, string) obj3 = await GetCircuitStatusAsync(circuit);
                    (SharingRequestStates, string) tuple2 = obj3;
                    SharingStatus = tuple2.Item1;
                    ErrorMessage = tuple2.Item2;
                }
            }
            catch (Exception ex)
            {
                // ex.ToString() includes the exception type and stack trace, so that full text is
                // what ErrorMessage shows.
                SharingStatus = SharingRequestStates.Error;
                ErrorMessage = ex.ToString();
            }
        }
    }
}
