/*
 * Handles the user's actions on public speaker sharing requests: toggling outlines on an outgoing
 * request being edited, confirming or cancelling individual approvals, sending outgoing requests,
 * acknowledging replies, deleting requests, resetting view state and recording errors. Edits
 * change the in-memory request objects and set the shared hasChanges flag. Sending hands the
 * status held before the send to ApplyRequestStatusAsync. Acknowledging brings
 * appContext.AssignmentsList in line with each approval's status, matching assignments by calendar
 * date and request ID. Every command getter builds a new RelayCommand whose can-execute check
 * guards the selections its action dereferences, and every confirmation is a modal dialog owned by
 * the main window.
 */
using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    public sealed partial class PublicSpeakerSharingViewModel : ObservableObject
    {
        /// <summary>
        /// Adds the outline number to the selected speaker/outline pair if absent, or removes it if
        /// present. For example, with Outlines [3, 12], passing 12 leaves [3] and passing 5 calls
        /// AddOutline(5). Removal assigns a new ObservableCollection rather than mutating the old
        /// one, so the Outlines setter runs.
        /// </summary>
        public void ToggleOutlineForRequestedSpeaker(int number)
        {
            int selectedOutlineNumber = number;
            var selectedRequestedSpeakerAndOutlinePair = SelectedRequestedSpeakerAndOutlinePair;

            // Acts only while the inline outgoing editor is open and no send has succeeded yet.
            // The pair must belong to the request being edited, the selected speaker must be that
            // pair's speaker, and the number must be one the speaker can give; otherwise nothing
            // changes and hasChanges is left as it was.
            if (!IsInlineOutgoingRequestEditor ||
                SendSuccess ||
                selectedRequestedSpeakerAndOutlinePair == null ||
                !NewEditOutgoingPublicSpeakerRequest.RequestedSpeakersAndOutlines.Contains(selectedRequestedSpeakerAndOutlinePair) ||
                SelectedPublicSpeaker == null ||
                SelectedPublicSpeaker.MatchesPersonIDOrID(selectedRequestedSpeakerAndOutlinePair.SpeakerID) == false ||
                OutlinesSpeakerCanGive.Any(i => i.Number == selectedOutlineNumber) == false)
            {
                return;
            }

            if (selectedRequestedSpeakerAndOutlinePair.Outlines.Contains(selectedOutlineNumber))
            {
                selectedRequestedSpeakerAndOutlinePair.Outlines = new ObservableCollection<int>(selectedRequestedSpeakerAndOutlinePair.Outlines.Where(x => x != selectedOutlineNumber));
            }
            else
            {
                selectedRequestedSpeakerAndOutlinePair.AddOutline(selectedOutlineNumber);
            }

            // Marks unsaved edits; only reached after an actual add or remove.
            hasChanges = true;
        }

        /// <summary>
        /// Enabled only for an approval still Waiting; confirms it in memory without a dialog, and
        /// the send command later reports it.
        /// </summary>
        public ICommand ConfirmApprovedRequest
        {
            get => new RelayCommand(() =>
            {
                SelectedPublicSpeakerRequestApproval.Status = PublicSpeakerRequestApprovalStatuses.Confirmed;
                hasChanges = true;
            }, () =>
            {
                return SelectedPublicSpeakerRequestApproval != null &&
                    SelectedPublicSpeakerRequestApproval.Status == PublicSpeakerRequestApprovalStatuses.Waiting;
            });
        }

        public ICommand CancelApprovedRequest
        {
            get => new RelayCommand(ConfirmCancelApprovedRequest, CanCancelApprovedRequest);
        }
        /// <summary>
        /// Any status except Cancelled may be cancelled, including an already Confirmed approval.
        /// </summary>
        private bool CanCancelApprovedRequest()
        {
            return SelectedPublicSpeakerRequestApproval != null &&
                SelectedPublicSpeakerRequestApproval.Status != PublicSpeakerRequestApprovalStatuses.Cancelled;
        }
        /// <summary>
        /// Asks for an explicit confirmation with a cannot-be-undone warning; the status changes
        /// only when the dialog returns true.
        /// </summary>
        private void ConfirmCancelApprovedRequest()
        {
            var dialog = new MessageDialog4($"{appContext.ProgramUI.PublicSpeakerSharingCancellingApprovedIncomingSpeaker}" +
                $"{Environment.NewLine}{Environment.NewLine}{appContext.ProgramUI.WarningCannotBeUndone}", appContext.ProgramUI.AreYouAbsolutelySure, string.Empty)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };

            if (dialog.ShowDialog() == true)
            {
                SelectedPublicSpeakerRequestApproval.Status = PublicSpeakerRequestApprovalStatuses.Cancelled;
                hasChanges = true;
            }
        }

        /// <summary>
        /// Behaves in two ways: new or edited requests are checked and sent, while replied or
        /// confirmed requests are finalised from their approvals.
        /// </summary>
        public ICommand SendOutgoingRequest
        {
            get => new RelayCommand(() =>
            {
                // Captured before either branch because the reply branch may overwrite
                // RequestStatus before ApplyRequestStatusAsync receives the earlier value.
                var currentRequestStatus = NewEditOutgoingPublicSpeakerRequest.RequestStatus;

                if (NewEditOutgoingPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.NewRequest ||
                    NewEditOutgoingPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.Edited)
                {
                    // A request with no dates or no speakers is not sent; the user is told to add
                    // both and the command ends.
                    if (NewEditOutgoingPublicSpeakerRequest.RequestedDates.Count == 0 ||
                        NewEditOutgoingPublicSpeakerRequest.RequestedSpeakersAndOutlines.Count == 0)
                    {
                        var dialog = new MessageDialog2(appContext.ProgramUI.PublicSpeakerSharingAddRequestedSpeakersAndDates)
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = (PublicSpeakerSharingViewModel)this
                        };

                        dialog.ShowDialog();
                        return;
                    }
                    else if (NewEditOutgoingPublicSpeakerRequest.RequestedDates.Count == 1 &&
                        NewEditOutgoingPublicSpeakerRequest.RequestedSpeakersAndOutlines.Count == 1)
                    {
                        var dialogOneAndOneSelectedWarning = new MessageDialog4(appContext.ProgramUI.PublicSpeakerSharingOnlyOneRequestedSpeakerAndDateMessage1,
                            appContext.ProgramUI.PublicSpeakerSharingOnlyOneRequestedSpeakerAndDateMessage2, appContext.ProgramUI.AreYouSure)
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = (PublicSpeakerSharingViewModel)this
                        };

                        if (dialogOneAndOneSelectedWarning.ShowDialog() != true)
                        {
                            return;
                        }
                    }

                    // Starts true and turns false once any requested speaker found in
                    // PublicSpeakersList is not away on some requested date. Speakers missing from
                    // that list don't count, so if none are found the warning is shown.
                    bool unavailable = true;

                    using (IEnumerator<Speaker> requestedSpeakersAndOutlinesEnumerator = NewEditOutgoingPublicSpeakerRequest.RequestedSpeakersAndOutlines.GetEnumerator())
                    {
                        while (requestedSpeakersAndOutlinesEnumerator.MoveNext())
                        {
                            var requestedSpeakerAndOutlines = requestedSpeakersAndOutlinesEnumerator.Current;
                            var requestedSpeaker = appContext.PublicSpeakersList.FirstOrDefault(p => p.MatchesPersonIDOrID(requestedSpeakerAndOutlines.SpeakerID));

                            if (requestedSpeaker != null)
                            {
                                using (IEnumerator<DateTime> requestedDatesEnumerator = NewEditOutgoingPublicSpeakerRequest.RequestedDates.GetEnumerator())
                                {
                                    while (requestedDatesEnumerator.MoveNext())
                                    {
                                        var requestedDate = requestedDatesEnumerator.Current;
                                        // Away periods are inclusive at both ends and compare full
                                        // DateTime values. For example, away from the 1st to the
                                        // 10th with requested dates the 5th and the 20th: the 20th
                                        // falls outside, so unavailable becomes false.
                                        bool isAway = requestedSpeaker.AwayPeriods.Any(p => p.GoingAway <= requestedDate && p.ReturningHome >= requestedDate);

                                        if (isAway == false)
                                        {
                                            unavailable = false;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The summary shows only counts of dates and speakers, not their details.
                    string confirmInfo = $"{appContext.ProgramUI.Summary}{Environment.NewLine}{appContext.ProgramUI.RequestedDates}: {NewEditOutgoingPublicSpeakerRequest.RequestedDates.Count}{Environment.NewLine}{appContext.ProgramUI.RequestedSpeakers}: {NewEditOutgoingPublicSpeakerRequest.RequestedSpeakersAndOutlines.Count}";

                    if (unavailable)
                    {
                        confirmInfo += $"{Environment.NewLine}{Environment.NewLine}{appContext.ProgramUI.WarningAllRequestedSpeakersUnavailableAllRequestedDates}";
                    }

                    var confirmOutgoingRequestDialog = new MessageDialog4(confirmInfo, appContext.ProgramUI.AreYouSure, string.Empty)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = (PublicSpeakerSharingViewModel)this
                    };

                    // Nothing is sent unless the user confirms the summary.
                    if (confirmOutgoingRequestDialog.ShowDialog() == true)
                    {
                        ApplyRequestStatusAsync(currentRequestStatus);
                    }
                }
                else if (NewEditOutgoingPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.RepliedApprovals ||
                    NewEditOutgoingPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.Confirmed ||
                    SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.ConfirmedUpdated)
                {
                    // Every approval must be confirmed or cancelled first; a single Waiting one
                    // blocks the send.
                    if (PublicSpeakerRequestApprovals.Any(p => p.Status == PublicSpeakerRequestApprovalStatuses.Waiting))
                    {
                        var dialogPreventContinue = new MessageDialog2(appContext.ProgramUI.PublicSpeakerSharingConfirmOrCancelRequests)
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = (PublicSpeakerSharingViewModel)this
                        };

                        dialogPreventContinue.ShowDialog();
                        return;
                    }

                    var confirmOutgoingRequestDialog = new MessageDialog4($"{appContext.ProgramUI.Summary}{Environment.NewLine}{appContext.ProgramUI.Confirmed}: {PublicSpeakerRequestApprovals.Count(p => p.Status == PublicSpeakerRequestApprovalStatuses.Confirmed)}{Environment.NewLine}{appContext.ProgramUI.Cancelled}: {PublicSpeakerRequestApprovals.Count(a => a.Status == PublicSpeakerRequestApprovalStatuses.Cancelled)}", appContext.ProgramUI.AreYouSure, string.Empty)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = (PublicSpeakerSharingViewModel)this
                    };

                    if (confirmOutgoingRequestDialog.ShowDialog() == true)
                    {
                        // The checks run in order: all cancelled gives Cancelled, an active
                        // listener gives ConfirmedUpdated, all confirmed gives Confirmed, any
                        // cancelled gives ConfirmedUpdated, and otherwise the status stays. For
                        // example, 2 confirmed and 1 cancelled with no listener gives
                        // ConfirmedUpdated. An empty approvals list satisfies All and becomes
                        // Cancelled.
                        if (PublicSpeakerRequestApprovals.All(p => p.Status == PublicSpeakerRequestApprovalStatuses.Cancelled))
                        {
                            NewEditOutgoingPublicSpeakerRequest.RequestStatus = PublicSpeakerRequestStatuses.Cancelled;
                        }
                        else if (isListenerActive)
                        {
                            NewEditOutgoingPublicSpeakerRequest.RequestStatus = PublicSpeakerRequestStatuses.ConfirmedUpdated;
                        }
                        else if (PublicSpeakerRequestApprovals.All(p => p.Status == PublicSpeakerRequestApprovalStatuses.Confirmed))
                        {
                            NewEditOutgoingPublicSpeakerRequest.RequestStatus = PublicSpeakerRequestStatuses.Confirmed;
                        }
                        else if (PublicSpeakerRequestApprovals.Any(p => p.Status == PublicSpeakerRequestApprovalStatuses.Cancelled))
                        {
                            NewEditOutgoingPublicSpeakerRequest.RequestStatus = PublicSpeakerRequestStatuses.ConfirmedUpdated;
                        }

                        // Runs whether or not a branch above changed the status.
                        ApplyRequestStatusAsync(currentRequestStatus);
                    }
                }
            }, () => NewEditOutgoingPublicSpeakerRequest != null);
        }

        /// <summary>
        /// Clears the action-required flag on both the edited copy and the selected request, then
        /// walks the selected request's approvals.
        /// </summary>
        public ICommand AcknowledgeOutgoingRequest
        {
            get => new RelayCommand(() =>
            {
                NewEditOutgoingPublicSpeakerRequest.ActionRequired = SelectedPublicSpeakerRequest.ActionRequired = false;

                using (IEnumerator<PublicSpeakerRequestApproval> publicSpeakerRequestApproval = SelectedPublicSpeakerRequest.PublicSpeakerRequestApprovals.GetEnumerator())
                {
                    while (publicSpeakerRequestApproval.MoveNext())
                    {
                        var approval = publicSpeakerRequestApproval.Current;

                        // Unknown or Confirmed approvals only update the outline on an existing
                        // assignment for that date and request; unlike the incoming case, none is
                        // created here.
                        if (approval.Status == PublicSpeakerRequestApprovalStatuses.Unknown ||
                            approval.Status == PublicSpeakerRequestApprovalStatuses.Confirmed)
                        {
                            // Date.Date drops the time of day, so assignments match by calendar
                            // day only, and only the first match is updated.
                            var existingApproval = appContext.AssignmentsList.FirstOrDefault(a => a.Date.Date == approval.Date.Date &&
                            a.RequestID == SelectedPublicSpeakerRequest.ID);

                            if (existingApproval != null && existingApproval.OutlineNumber != approval.Outline)
                            {
                                existingApproval.OutlineNumber = approval.Outline;
                            }
                        }
                        else
                        {
                            // Any other status removes every assignment for that day and request.
                            // ToList copies the matches first, so the loop walks a fixed list
                            // while deletions go through appContext.
                            foreach (var dbRemove in appContext.AssignmentsList.Where(a => a.Date.Date == approval.Date.Date &&
                            a.RequestID == SelectedPublicSpeakerRequest.ID).ToList())
                            {
                                appContext.DeleteAssignmentById(dbRemove.ID);
                            }
                        }
                    }
                }

                // Tells bindings to reread the request list after flags and assignments change.
                RaisePropertyChanged("PublicSpeakerRequests");

            }, () => NewEditOutgoingPublicSpeakerRequest != null && SelectedPublicSpeakerRequest != null);
        }

        public ICommand AcknowledgeIncomingRequest
        {
            get => new RelayCommand(ApplyIncomingAcknowledgement, CanAcknowledgeIncomingRequest);
        }
        private bool CanAcknowledgeIncomingRequest()
        {
            return SelectedPublicSpeakerRequest != null;
        }
        /// <summary>
        /// Same walk as the outgoing acknowledgement, but here the congregation supplies the
        /// speakers, so a missing assignment is created.
        /// </summary>
        private void ApplyIncomingAcknowledgement()
        {
            SelectedPublicSpeakerRequest.ActionRequired = false;

            using (IEnumerator<PublicSpeakerRequestApproval> publicSpeakerRequestApproval = SelectedPublicSpeakerRequest.PublicSpeakerRequestApprovals.GetEnumerator())
            {
                while (publicSpeakerRequestApproval.MoveNext())
                {
                    var approval = publicSpeakerRequestApproval.Current;

                    if (approval.Status == PublicSpeakerRequestApprovalStatuses.Unknown ||
                        approval.Status == PublicSpeakerRequestApprovalStatuses.Confirmed)
                    {
                        var existingApproval = appContext.AssignmentsList.FirstOrDefault(a => a.Date.Date == approval.Date.Date &&
                        a.RequestID == SelectedPublicSpeakerRequest.ID);

                        if (existingApproval == null)
                        {
                            // The new away-talk assignment records this congregation as the
                            // speaker's congregation, the requester as the host, and the
                            // approval's speaker, outline and date.
                            Assignment assignment = new Assignment()
                            {
                                ID = appContext.GenerateUniqueAssignmentId(),
                                RequestID = SelectedPublicSpeakerRequest.ID,
                                Date = approval.Date,
                                Type = AssignmentTypes.AwayPublicTalk,
                                PublicSpeakerCongregationID = appContext.Congregation.ID,
                                OutgoingTalkCongregationID = SelectedPublicSpeakerRequest.RequesterCongregationID,
                                UserID = approval.SpeakerID,
                                OutlineNumber = approval.Outline,
                            };

                            appContext.SaveAssignment(assignment, false);
                        }
                        else if (existingApproval.OutlineNumber != approval.Outline)
                        {
                            existingApproval.OutlineNumber = approval.Outline;
                        }
                    }
                    else
                    {
                        foreach (var dbRemove in appContext.AssignmentsList.Where(a => a.Date.Date == approval.Date.Date &&
                        a.RequestID == SelectedPublicSpeakerRequest.ID).ToList())
                        {
                            appContext.DeleteAssignmentById(dbRemove.ID);
                        }
                    }
                }
            }

            RaisePropertyChanged("PublicSpeakerRequests");
        }

        public ICommand CancelOutgoingRequest
        {
            get => new RelayCommand(ConfirmCancelOutgoingRequest, () =>
            {
                return NewEditOutgoingPublicSpeakerRequest != null;
            });
        }
        /// <summary>
        /// Acts only on an Edited request; for any other status the command does nothing. After
        /// confirmation the sharing state is refreshed through RefreshSharingStateAsync.
        /// </summary>
        private void ConfirmCancelOutgoingRequest()
        {
            if (NewEditOutgoingPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.Edited)
            {
                var dialog = new MessageDialog5(appContext.ProgramUI.PublicSpeakerSharingRequestPermanentlyCancelled, appContext.ProgramUI.AreYouAbsolutelySure)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                };

                if (dialog.ShowDialog() == true)
                {
                    RefreshSharingStateAsync();
                }
            }
        }

        public ICommand ClearSendPublicSpeakerRequestError
        {
            // Clears the displayed error and sets the status to NotEnabled rather than back to
            // Connected.
            get => new RelayCommand(() =>
            {
                SharingStatus = SharingRequestStates.NotEnabled;
                ErrorMessage = string.Empty;
            });
        }
        public ICommand OpenSelectedRequestLog
        {
            get => new RelayCommand(ShowRequestLog);
        }
        /// <summary>
        /// Opens the request log modally, bound to this view model.
        /// </summary>
        private void ShowRequestLog()
        {
            Public_Talk_Share_Request_Log_Window window = new Public_Talk_Share_Request_Log_Window()
            {
                Owner = Application.Current.MainWindow,
                DataContext = (PublicSpeakerSharingViewModel)this
            };

            window.ShowDialog();
        }

        public ICommand DeleteSelectedRequest
        {
            get => new RelayCommand(DeleteRequest, CanDeleteSelectedRequest);
        }
        /// <summary>
        /// Deletion is offered only when the selected request is cancelled or has no approvals.
        /// </summary>
        private bool CanDeleteSelectedRequest()
        {
            return IsCancelledOrNoApprovalsRequestSelected;
        }
        /// <summary>
        /// After the notice dialog returns true, first removes every assignment linked to the
        /// request, then the request itself, so no assignment keeps a reference to a deleted
        /// request.
        /// </summary>
        private void DeleteRequest()
        {
            var confirmDialog = new NoticeDialog()
            {
                Owner = Application.Current.MainWindow,
                DataContext = (PublicSpeakerSharingViewModel)this
            };

            if (confirmDialog.ShowDialog() == true)
            {
                //Remove any assignments that are related to the request
                foreach (var asn in appContext.AssignmentsList.Where(a => a.RequestID == SelectedPublicSpeakerRequest.ID).ToList())
                {
                    appContext.DeleteAssignmentById(asn.ID);
                }

                //Remove the request
                appContext.DeletePublicSpeakerRequest(SelectedPublicSpeakerRequest.ID);
                RaisePropertyChanged("PublicSpeakerRequests");
            }
        }

        /// <summary>
        /// Returns the view to an idle connected state: flags and selections are cleared and the
        /// edited request is dropped.
        /// </summary>
        private void ResetState()
        {
            hasChanges = false;
            isListenerActive = false;
            SendSuccess = false;

            SharingStatus = SharingRequestStates.Connected;
            ErrorMessage = string.Empty;
            SelectedPublicSpeakerRequestApproval = null;
            SelectedPublicSpeakerRequest = null;

            NewEditOutgoingPublicSpeakerRequest = null;

            RaisePropertyChanged("PublicSpeakerRequests");

            // Also closes any open selection or picker dialog bound to this view model by setting
            // DialogResult to true. ToList takes a snapshot, since closing windows changes
            // Application.Current.Windows.
            IEnumerable<Window> windows = Application.Current.Windows.OfType<Window>().Where((Func<Window, bool>)
                (window => (window.DataContext == this && (window is ComboSelectionDialog || window is ItemPickerWindow))))
                                                                     .ToList<Window>();
            foreach (Window requestBrowserWindow in windows)
                requestBrowserWindow.DialogResult = new bool?(true);
        }

        /// <summary>
        /// With a key, the text is stored in errorMessagesByKey. If the current ErrorMessage does
        /// not contain the key, the method returns without changing ErrorMessage or SharingStatus.
        /// Otherwise the text is appended on a new line unless already present. Without a key, the
        /// text replaces ErrorMessage. In both cases that reach the end, the status becomes Error.
        /// </summary>
        private void SetError(string errorContent, string ruleSetKey)
        {
            if (!string.IsNullOrEmpty(ruleSetKey))
            {
                errorMessagesByKey[ruleSetKey] = errorContent;

                if (!ErrorMessage.Contains(ruleSetKey))
                    return;

                if (!ErrorMessage.Contains(errorContent))
                    ErrorMessage = ErrorMessage + Environment.NewLine + errorContent;
            }
            else
                ErrorMessage = errorContent;

            SharingStatus = SharingRequestStates.Error;
        }
        /// <summary>
        /// Compares the region's GetAltName value with SelectedCountryCode.
        /// </summary>
        private bool MatchesSelectedCountry(RegionInfo2 codesNames) => codesNames.GetAltName() == SelectedCountryCode;
        /// <summary>
        /// True for the circuit recorded in the congregation schedule.
        /// </summary>
        private bool IsCongregationCircuit(Circuit circuit) => circuit.ID == appContext.CongregationSchedule.CircuitID;
        private bool IsRequestedByCongregation(PublicSpeakerRequest x) => x.RequestedCongregationID == this.appContext.Congregation.ID;
        private bool IsRequestedByOtherCongregation(PublicSpeakerRequest x) => x.RequestedCongregationID != this.appContext.Congregation.ID;
        private bool IsActionRequiredForCongregation(PublicSpeakerRequest x) => x.ActionRequired && x.RequestedCongregationID == appContext.Congregation.ID;
        private bool IsRequestFromOtherCongregation(PublicSpeakerRequest y) => y.RequestedCongregationID != this.appContext.Congregation.ID;
        /// <summary>
        /// The person must be in the congregation that was asked and must match the selected
        /// approval's speaker; both selections must be set.
        /// </summary>
        private bool IsSelectedApproverPerson(Person speaker) => speaker.CongregationID == SelectedPublicSpeakerRequest.RequestedCongregationID && speaker.MatchesPersonIDOrID(SelectedPublicSpeakerRequestApproval.SpeakerID);
        private bool IsScheduledCircuit(Circuit circuit) => circuit.ID == appContext.CongregationSchedule.CircuitID;
        private bool IsScheduledCircuitForCongregation(Circuit circuit) => circuit.ID == this.appContext.CongregationSchedule.CircuitID;
        private bool MatchesSelectedRequestedSpeaker(Person person) => person.MatchesPersonIDOrID(SelectedRequestedSpeakerAndOutlinePair.SpeakerID);
        private bool MatchesSelectedRequestedSpeakerPerson(Person speaker) => speaker.MatchesPersonIDOrID(SelectedRequestedSpeakerAndOutlinePair.SpeakerID);
        /// <summary>
        /// Checks that the selected speaker's talk numbers include the outline.
        /// </summary>
        private bool CanGiveSelectedOutline(Outline outline) => SelectedPublicSpeaker.PublicTalkNumbersCanGive.Any(i => i == outline.Number);
        private bool IsInSelectedCircuit(PublicSpeakerRequest request) => request.CircuitID == this.SelectedCircuit.ID;
        /// <summary>
        /// Requires both membership of the selected circuit and the Shared flag.
        /// </summary>
        private bool IsSharedInSelectedCircuit(PublicSpeakerCongregation circuit) => circuit.CircuitID == SelectedCircuit.ID && circuit.Shared;
        private bool IsSelectedCircuit(Circuit circuit) => circuit.ID == SelectedCircuit.ID;
        private bool HasScheduledCircuitId(Circuit circuit) => circuit.ID == this.appContext.CongregationSchedule.CircuitID;
        private bool IsScheduledCircuitMatch(Circuit circuit) => circuit.ID == this.appContext.CongregationSchedule.CircuitID;
        /// <summary>
        /// The inverse of the schedule circuit match: true for every other circuit.
        /// </summary>
        private bool IsOtherCircuit(Circuit circuit) => circuit.ID != this.appContext.CongregationSchedule.CircuitID;
        /// <summary>
        /// Matches circuits by trimmed name, with case significant, rather than by ID.
        /// </summary>
        private bool HasSelectedCircuitName(Circuit circuit) => circuit.Name.Trim() == this.SelectedCircuit.Name.Trim();
        private bool IsSelectedCircuitById(Circuit circuit) => circuit.ID == this.SelectedCircuit.ID;
        /// <summary>
        /// Shows a message suggesting the circuit be deleted instead; this method does not read the
        /// dialog's result.
        /// </summary>
        private void ShowDeleteCircuitDialog()
        {
            Confirm_OK_Cancel_Window window = new Confirm_OK_Cancel_Window(appContext.ProgramUI.PublicSpeakerSharingDeleteCircuitInstead, string.Empty, string.Empty)
            {
                Owner = Application.Current.MainWindow,
                DataContext = (PublicSpeakerSharingViewModel)this
            };

            window.ShowDialog();
        }
        private bool IsSelectedCircuitAlt(Circuit x) => x.ID == this.SelectedCircuit.ID;
        private bool IsRequestForSelectedCircuit(PublicSpeakerRequest pr) => pr.CircuitID == this.SelectedCircuit.ID;
        /// <summary>
        /// Matches on circuit ID only, without the Shared check used above.
        /// </summary>
        private bool IsCongregationInSelectedCircuit(PublicSpeakerCongregation circuit) => circuit.CircuitID == SelectedCircuit.ID;
    }
}
