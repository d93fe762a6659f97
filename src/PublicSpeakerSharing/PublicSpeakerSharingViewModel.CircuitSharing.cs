/*
 * Handles the circuit side of public speaker sharing: joining the congregation's own circuit,
 * asking to join other circuits, renaming, leaving, approving or denying member congregations,
 * refreshing shared data, and applying a speaker request to local assignments. Each command pairs
 * an action with a CanExecute predicate, and most predicates require a program status other than
 * Disabled and edit access to public talk scheduling. Actions show modal dialogs owned by the main
 * window, write changes through HelperMethods or FirebaseService, and then reload
 * appContext.CircuitsList and reselect SelectedCircuit. The methods share SelectedCircuit,
 * SelectedPublicSpeakerCongregation, CircuitsList and appContext with the rest of the partial
 * class, and several of them read SelectedCircuit again after an await.
 */
using MicroMvvm;
using NWS_Desktop.Dialogs;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    public sealed partial class PublicSpeakerSharingViewModel : ObservableObject
    {
        /// <summary>
        /// Sharing needs a country code, and when that code is "Un" it also needs a region code.
        /// For example, country "Un" with a blank region returns false whatever the access rights
        /// are.
        /// </summary>
        private bool CanShareCircuit()
        {
            return !string.IsNullOrWhiteSpace(SelectedCountryCode) && (SelectedCountryCode != "Un" || !string.IsNullOrWhiteSpace(SelectedRegionCode)) &&
                   appContext.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Disabled && appContext.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
        }
        /// <summary>
        /// Runs a series of guards, each of which shows a message and returns early, and then asks
        /// the user to confirm the circuit name. Only a confirmation moves the circuit to Create
        /// status and passes it to ShareCircuitAsync.
        /// </summary>
        private void TryJoinCircuit()
        {
            // "CIR-0" is treated the same as a blank circuit ID, and both get the missing-circuit
            // message.
            if (appContext.CongregationSchedule.CircuitID == "CIR-0" || string.IsNullOrWhiteSpace(appContext.CongregationSchedule.CircuitID))
            {
                new MessageDialog(appContext.ProgramUI.PublicSpeakerSharingCircuitMissing1, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                return;
            }

            // Free-trial users are stopped with a fixed English message rather than a ProgramUI
            // string.
            if (appContext.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.FreeTrial)
            {
                new MessageDialog("You must have a subscription to use this feature.", string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                return;
            }
            
            // Finds the global list entry whose joined code equals the congregation's own circuit
            // ID; null means that circuit is not listed.
            var currentCircuitJoined = appContext.CircuitsList.FirstOrDefault(x => x.JoinedCode == appContext.CongregationSchedule.CircuitID);

            // A listed circuit with a blank name still passes when
            // HelperMethods.IsValidCongregationId accepts the congregation ID. A blank name
            // together with an invalid ID gets the same message as an unlisted circuit.
            if (currentCircuitJoined == null || (string.IsNullOrWhiteSpace(currentCircuitJoined.Name) && !HelperMethods.IsValidCongregationId(appContext.Congregation.ID)))
            {
                new MessageDialog(appContext.ProgramUI.PublicSpeakerSharingCircuitMissing1, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                return;
            }

            // The view model's CircuitsList is checked here, not appContext's, so a circuit that
            // is already shown is not shared a second time.
            if (CircuitsList.Any(x => x.JoinedCode == currentCircuitJoined.JoinedCode))
            {
                new MessageDialog(appContext.ProgramUI.PublicSpeakerSharingAlreadyExists, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                return;
            }

            // Every entry not in Create status counts toward the limit. With a limit of 3 and
            // three entries in Requested or Approved status, the join is refused.
            var joinedCircuits = appContext.CircuitsList.Count(x => x.Status != CircuitSharedCongregationStatuses.Create);

            if (joinedCircuits >= ProgramConstants.MAX_PUBLIC_SPEAKER_SHARING_JOIN_CIRCUITS)
            {
                new MessageDialog(appContext.ProgramUI.JoinedMaximumCircuits, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                return;
            }

            var countryCode = SelectedCountryCode;

            // For "Un" the selected region code is validated in place of the country code.
            if (SelectedCountryCode == "Un")
            {
                countryCode = SelectedRegionCode;
            }

            // Returns whether the name fits, the country format, an optional region suffix format,
            // and free-text format details; the dialogs below reuse all of these.
            var (isValidCircuitName, validCountryCircuitName, validRegionCircuitName, circuitNameFormatDetails) = PostalCodeRules.ValidatePostalCode(appContext, countryCode, currentCircuitJoined.Name);

            if (!isValidCircuitName)
            {
                // The rejection text stacks two confirm strings, then the country format, an
                // optional combined format, and the details, with each block separated by a blank
                // line.
                var nameNotValid = appContext.ProgramUI.PublicSpeakerSharingConfirmCircuitName2 + Environment.NewLine + Environment.NewLine + appContext.ProgramUI.PublicSpeakerSharingConfirmCircuitName3 + Environment.NewLine + Environment.NewLine + appContext.ProgramUI.PublicSpeakerSharingCircuitNameFormat + ":" + Environment.NewLine + "-" + validCountryCircuitName;

                if (!string.IsNullOrWhiteSpace(validRegionCircuitName))
                {
                    // The combined format is the country format followed directly by the region
                    // part, with nothing between them.
                    nameNotValid += Environment.NewLine + Environment.NewLine + appContext.ProgramUI.PublicSpeakerSharingCircuitNameFormatLanguageCode + ":" + Environment.NewLine + "-" + validCountryCircuitName + validRegionCircuitName;
                }

                nameNotValid += Environment.NewLine + Environment.NewLine + circuitNameFormatDetails;
                new TwoLineMessageWindow(appContext.ProgramUI.PublicSpeakerSharingCircuitNameNotValid + ": " + currentCircuitJoined.Name + ".", nameNotValid) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                return;
            }

            // The hint for the confirmation dialog differs from the rejection text in one way: the
            // country line is added only when that format is not blank.
            var circuitNameInfo = string.Empty;

            if (!string.IsNullOrWhiteSpace(validCountryCircuitName))
            {
                circuitNameInfo += appContext.ProgramUI.PublicSpeakerSharingCircuitNameFormat + ":" + Environment.NewLine + "-" + validCountryCircuitName;
            }

            if (!string.IsNullOrWhiteSpace(validRegionCircuitName))
            {
                circuitNameInfo += Environment.NewLine + appContext.ProgramUI.PublicSpeakerSharingCircuitNameFormatLanguageCode + ":" + Environment.NewLine + "-" + validCountryCircuitName + validRegionCircuitName;
            }

            // ShowDialog returns a nullable bool, and closing the dialog without a choice counts
            // as no.
            var action = new MessageDialog3(appContext.ProgramUI.PublicSpeakerSharingConfirmCircuitName2, appContext.ProgramUI.PublicSpeakerSharingConfirmCircuitName3, circuitNameInfo, circuitNameFormatDetails, Environment.NewLine + appContext.ProgramUI.CircuitName + ": " + currentCircuitJoined.Name, appContext.ProgramUI.IsThisCorrect) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() ?? false;

            if (action)
            {
                // The join-count check above excludes Create status, and CanRequestToJoin requires
                // it; the status is set on the shared appContext entry.
                currentCircuitJoined.Status = CircuitSharedCongregationStatuses.Create;
                // ShareCircuitAsync is started without being awaited, so TryJoinCircuit returns
                // while sharing continues.
                ShareCircuitAsync(currentCircuitJoined);
            }
        }

        /// <summary>
        /// Each read of the property builds a new RelayCommand around the same two methods.
        /// </summary>
        public ICommand RequestToJoin => new RelayCommand(RequestToJoinAsync, CanRequestToJoin);
        private bool CanRequestToJoin()
        {
            // A join request can only be made for a circuit that is still in Create status.
            return SelectedCircuit != null && SelectedCircuit.Status == CircuitSharedCongregationStatuses.Create &&
                   appContext.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Disabled && appContext.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
        }
        /// <summary>
        /// After confirmation, marks the circuit Requested, stores the record, writes a sharing log
        /// entry, reloads the global circuit list, and reselects the circuit by its joined code.
        /// </summary>
        private async void RequestToJoinAsync()
        {
            var yesNo = new MessageDialog3(appContext.ProgramUI.ConfirmRequestJoin1, appContext.ProgramUI.ConfirmRequestJoin2, appContext.ProgramUI.ConfirmRequestJoin3, appContext.ProgramUI.IsThisCorrect1, Environment.NewLine + Environment.NewLine + SelectedCircuit.Name) { Owner = Application.Current.MainWindow };
            var action = yesNo.ShowDialog() ?? false;

            if (action)
            {
                // The status is set before the save, so the object built for storage already
                // carries Requested.
                SelectedCircuit.Status = CircuitSharedCongregationStatuses.Requested;

                // The record key joins the congregation ID and the joined code with an underscore,
                // for example "123" and "ABC" give "123_ABC".
                await Task.Run(() => HelperMethods.M_SaveOrUpdateCircuitSharedCongregation(PublicSpeakerSharingRequestObject(SelectedCircuit), appContext.Congregation.ID + "_" + SelectedCircuit.JoinedCode));
                // This runs only after the save task completes, so the log entry follows the
                // stored change.
                await Task.Run(() => SaveSharingLog(2, SelectedCircuit.JoinedCode));
                appContext.CircuitsList = await FirebaseService.A_GetCircuitSharedCongregation(appContext.Congregation.ID, false);
                // The match uses the previous selection's joined code and yields null if the
                // reloaded list no longer has that circuit.
                SelectedCircuit = CircuitsList.FirstOrDefault(x => x.JoinedCode == SelectedCircuit.JoinedCode);

                new MessageDialog(appContext.ProgramUI.SuccessRequestJoin1, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            }
        }

        public ICommand RenameCircuit => new RelayCommand(RenameCircuitAsync, CanRenameCircuit);
        private bool CanRenameCircuit()
        {
            // Only an approved circuit of Primary type can be renamed.
            return SelectedCircuit != null && SelectedCircuit.Status == CircuitSharedCongregationStatuses.Approved && SelectedCircuit.Type == CircuitSharedTypes.Primary &&
                   appContext.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Disabled && appContext.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
        }
        private async void RenameCircuitAsync()
        {
            // The RenameCircuit window performs the rename itself; this method only reselects and
            // reloads when the window returns true.
            var rename = new RenameCircuit() { Owner = Application.Current.MainWindow };
            var circuitRenamed = rename.ShowDialog() ?? false;

            if (circuitRenamed)
            {
                // Selects the first approved primary circuit both before and after the global list
                // is reloaded.
                SelectedCircuit = CircuitsList.FirstOrDefault(x => x.Status == CircuitSharedCongregationStatuses.Approved && x.Type == CircuitSharedTypes.Primary);
                appContext.CircuitsList = await FirebaseService.A_GetCircuitSharedCongregation(appContext.Congregation.ID, false);
                SelectedCircuit = CircuitsList.FirstOrDefault(x => x.Status == CircuitSharedCongregationStatuses.Approved && x.Type == CircuitSharedTypes.Primary);
            }
        }

        public ICommand LeaveCircuitButton => new RelayCommand(LeaveCircuit, CanLeaveCircuit);
        private bool CanLeaveCircuit()
        {
            // Leaving is offered for any status other than Create, including requests that are
            // still pending.
            return SelectedCircuit != null && SelectedCircuit.Status != CircuitSharedCongregationStatuses.Create &&
                   appContext.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Disabled && appContext.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
        }
        private void LeaveCircuit()
        {
            // Leaving an approved primary circuit is blocked when at most one congregation in
            // PublicSpeakerCongregations is approved. For example, if this congregation is the
            // only approved one, the count is 1 and the message is shown instead.
            if (SelectedCircuit.Status == CircuitSharedCongregationStatuses.Approved && SelectedCircuit.Type == CircuitSharedTypes.Primary &&
                PublicSpeakerCongregations.Count(x => x.Status == CircuitSharedCongregationStatuses.Approved) <= 1)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    new MessageDialog(appContext.ProgramUI.CannotLeaveCircuit1, appContext.ProgramUI.CannotLeaveCircuit2) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                });
            }
            else
            {
                // LeaveCircuitAsync is started without being awaited, so LeaveCircuit returns
                // before the dialogs and the log write finish.
                LeaveCircuitAsync();
            }
        }
        /// <summary>
        /// A circuit that is not approved is confirmed locally with a yes/no dialog. For an
        /// approved circuit the result comes from HelperMethods.M_SendLeaveCircuitRequest. Both
        /// paths end in a string that is parsed as a bool.
        /// </summary>
        private async Task LeaveCircuitAsync()
        {
            // The selection is captured so that the circuit removed, named and logged stays the
            // same after SelectedCircuit is reassigned below.
            var circuit = SelectedCircuit;
            string action;

            if (circuit.Status != CircuitSharedCongregationStatuses.Approved)
            {
                var yesNo = new MessageDialog3(appContext.ProgramUI.ConfirmLeaveCircuit1, appContext.ProgramUI.ConfirmLeaveCircuit2, appContext.ProgramUI.ConfirmLeaveCircuit3, appContext.ProgramUI.IsThisCorrect1, Environment.NewLine + Environment.NewLine + circuit.JoinedCode + ": " + circuit.Name) { Owner = Application.Current.MainWindow };
                // The bool becomes "True" or "False", which lets both branches share the same
                // parsing path.
                action = (yesNo.ShowDialog() ?? false).ToString();
            }
            else
            {
                action = HelperMethods.M_SendLeaveCircuitRequest(appContext, circuit);
            }

            // bool.Parse accepts only "true" or "false", ignoring case and surrounding whitespace;
            // any other text from the leave request throws FormatException.
            if (bool.Parse(action))
            {
                // The success dialog is built from the captured circuit before it is removed, and
                // it is shown only after the log write completes.
                var OkDialog = new MessageDialog(appContext.ProgramUI.SuccessLeaveCircuit + circuit.JoinedCode + ": " + circuit.Name);

                // Removes the circuit from the view model's list only. The selection falls to the
                // first remaining circuit, or to null when the list is empty.
                CircuitsList.Remove(circuit);
                SelectedCircuit = CircuitsList.FirstOrDefault();

                await Task.Run(() => SaveSharingLog(6, circuit.JoinedCode));
                OkDialog.ShowDialog();
            }
        }

        public ICommand OpenCongregationInformation => new RelayCommand(ShowCongregationInformation, CanOpenCongregationInformation);
        private bool CanOpenCongregationInformation()
        {
            // Both a circuit and a congregation within it must be selected.
            return SelectedCircuit != null && SelectedPublicSpeakerCongregation != null &&
                   appContext.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Disabled && appContext.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
        }
        private void ShowCongregationInformation()
        {
            // Routes by circuit status. Approved opens the details, Create reports that the
            // circuit is not joined, and every other status reports that approval is still
            // pending.
            if (SelectedCircuit.Status == CircuitSharedCongregationStatuses.Approved)
            {
                // The returned task is not awaited, so this method returns while the details
                // dialog flow runs.
                OpenApprovedCongregationInformationAsync();
            }
            else if (SelectedCircuit.Status == CircuitSharedCongregationStatuses.Create)
            {
                new OkMessageBox(appContext.ProgramUI.PublicSpeakerSharingNotJoined) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            }
            else
            {
                new OkMessageBox(appContext.ProgramUI.PublicSpeakerSharingNotYetApproved) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            }
        }
        /// <summary>
        /// Shows the congregation dialog modally. After it closes, the method fetches current
        /// sharing statuses and circuit data, refreshes SelectedCircuit.Status, and, if the
        /// selected congregation still appears in the fetched list, may send an update before
        /// refreshing the lists.
        /// </summary>
        private async Task OpenApprovedCongregationInformationAsync()
        {
            var congregationInfo = new PublicSpeakerSharingCongregation(PublicSpeakerSharingCongregationObject(SelectedCircuit), SelectedPublicSpeakerCongregation) { Owner = Application.Current.MainWindow, DataContext = this };
            congregationInfo.ShowDialog();

            var (validateSharingCongregation, _) = await FirebaseService.A_ValidateSharingCongregation();
            var (congregation, publicSpeakers, _, _, validateCircuitCongregations, _) = await FirebaseService.A_GetCircuitSharedCongregation(SelectedCircuit.JoinedCode);

            // Finds the selected congregation in the fetched list by CongregationID. A result of
            // -1 means it is absent, and then only the circuit status is refreshed.
            var index = Array.FindIndex(validateCircuitCongregations.ToArray(), x => x.CongregationID == SelectedPublicSpeakerCongregation.CongregationID);

            // If the validation result no longer lists this circuit, its status becomes None.
            SelectedCircuit.Status = validateSharingCongregation.FirstOrDefault(x => x.JoinedCode == SelectedCircuit.JoinedCode)?.Status ?? CircuitSharedCongregationStatuses.None;

            if (index != -1)
            {
                // An update is sent only when the fetched status differs from the selected
                // congregation's local status.
                if (validateCircuitCongregations[index].Status != SelectedPublicSpeakerCongregation.Status)
                {
                    // The target is the joined code, with "_j" appended for Joined-type circuits;
                    // for example "ABC" becomes "ABC_j".
                    HelperMethods.M_SendUpdateToCongregation(appContext, SelectedCircuit.Name, SelectedPublicSpeakerCongregation, SelectedCircuit.JoinedCode + (SelectedCircuit.Type == CircuitSharedTypes.Joined ? "_j" : string.Empty));
                }

                PublicSpeakerSharingUpdateCongregations(congregation, publicSpeakers, validateCircuitCongregations);
            }
        }

        public ICommand ApproveCongregation => new RelayCommand(ApproveCongregationAsync, () =>
        {
            // Approval is offered only from an approved primary circuit, for congregations in
            // Requested or NotApproved status, and never for this congregation itself.
            if (SelectedCircuit != null && SelectedCircuit.Status == CircuitSharedCongregationStatuses.Approved && SelectedCircuit.Type == CircuitSharedTypes.Primary && SelectedPublicSpeakerCongregation != null)
            {
                if ((SelectedPublicSpeakerCongregation.Status == CircuitSharedCongregationStatuses.Requested || SelectedPublicSpeakerCongregation.Status == CircuitSharedCongregationStatuses.NotApproved) &&
                    SelectedPublicSpeakerCongregation.ID != appContext.Congregation.ID && appContext.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Disabled && appContext.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit)
                {
                    return true;
                }
            }

            return false;
        });
        private async void ApproveCongregationAsync()
        {
            var action = false;
            // The final true argument makes the dialog offer a comment. A non-blank Action means
            // the user confirmed, and Note holds the optional comment.
            var yesNo = new MessageDialog3(appContext.ProgramUI.ApproveCongregationRequest1, appContext.ProgramUI.ApproveCongregationRequest2, appContext.ProgramUI.ApproveCongregationRequest3, appContext.ProgramUI.ApproveCongregationRequest4, Environment.NewLine + Environment.NewLine + SelectedPublicSpeakerCongregation.Name + HelperMethods.M_GetCircuitSharedCongregationId(SelectedPublicSpeakerCongregation.CircuitSharedCongregationID), appContext.ProgramUI.CommentOptional, true) { Owner = Application.Current.MainWindow };

            yesNo.ShowDialog();

            if (!string.IsNullOrWhiteSpace(yesNo.Action))
            {
                action = true;

                // A comment is saved only when the action was confirmed and the note is not blank.
                // It is keyed by the shared-congregation ID, both congregation IDs and the joined
                // code.
                if (!string.IsNullOrWhiteSpace(yesNo.Note))
                {
                    HelperMethods.M_SaveOrUpdateCircuitSharedComment(SelectedPublicSpeakerCongregation.CircuitSharedCongregationID, appContext.Congregation.ID, SelectedPublicSpeakerCongregation.CongregationID, SelectedCircuit.JoinedCode, yesNo.Note);
                }
            }

            if (action)
            {
                await FutureApprovalCongregationRequest(SelectedPublicSpeakerCongregation, SelectedCircuit);
            }
        }

        public ICommand DenyCongregation => new RelayCommand(DenyCongregationAsync, () =>
        {
            // Denial is offered for any congregation status except NotApproved, including
            // Approved, and never for this congregation itself.
            return SelectedCircuit != null && SelectedCircuit.Status == CircuitSharedCongregationStatuses.Approved && SelectedCircuit.Type == CircuitSharedTypes.Primary && SelectedPublicSpeakerCongregation != null && SelectedPublicSpeakerCongregation.Status != CircuitSharedCongregationStatuses.NotApproved && SelectedPublicSpeakerCongregation.ID != appContext.Congregation.ID &&
                   appContext.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
        });
        /// <summary>
        /// Follows the same confirm-and-comment flow as approval, with the deny texts, and ends in
        /// FutureDenyCongregationRequest.
        /// </summary>
        private async void DenyCongregationAsync()
        {
            var action = false;
            var yesNo = new MessageDialog3(appContext.ProgramUI.DenyCongregationRequest1, appContext.ProgramUI.DenyCongregationRequest2, appContext.ProgramUI.DenyCongregationRequest3, appContext.ProgramUI.DenyCongregationRequest4, Environment.NewLine + Environment.NewLine + SelectedPublicSpeakerCongregation.Name + HelperMethods.M_GetCircuitSharedCongregationId(SelectedPublicSpeakerCongregation.CircuitSharedCongregationID), appContext.ProgramUI.CommentOptional, true) { Owner = Application.Current.MainWindow };

            yesNo.ShowDialog();

            if (!string.IsNullOrWhiteSpace(yesNo.Action))
            {
                action = true;

                if (!string.IsNullOrWhiteSpace(yesNo.Note))
                {
                    HelperMethods.M_SaveOrUpdateCircuitSharedComment(SelectedPublicSpeakerCongregation.CircuitSharedCongregationID, appContext.Congregation.ID, SelectedPublicSpeakerCongregation.CongregationID, SelectedCircuit.JoinedCode, yesNo.Note);
                }
            }

            if (action)
            {
                await FutureDenyCongregationRequest(SelectedPublicSpeakerCongregation, SelectedCircuit);
            }
        }

        public ICommand RefreshCongregationAndSpeakersData => new RelayCommand(RefreshCongregationAndSpeakersDataAsync, CanRefreshCongregationData);
        private bool CanRefreshCongregationData()
        {
            // Enabled for any selected circuit past Create status; program status and access
            // rights are not checked.
            return SelectedCircuit != null && SelectedCircuit.Status != CircuitSharedCongregationStatuses.Create;
        }
        private async void RefreshCongregationAndSpeakersDataAsync()
        {
            // Only approved circuits reload. For any other status the command does nothing.
            if (SelectedCircuit != null && SelectedCircuit.Status == CircuitSharedCongregationStatuses.Approved)
            {
                var data = await FirebaseService.A_GetCircuitSharedCongregation(SelectedCircuit.JoinedCode);

                // Feeds the fetched congregation, speakers and member congregations into the
                // shared list update.
                PublicSpeakerSharingUpdateCongregations(data.Congregation, data.PublicSpeakers, data.PublicSpeakerCongregations);
            }
        }

        public ICommand OpenPublicSpeakerSharingCongregationsAndSpeakersLogs => new RelayCommand(ShowSharingLogs);
        private void ShowSharingLogs()
        {
            PublicSpeakerSharingLogsTitle = appContext.ProgramUI.CongregationsAndSpeakersLogs;
            // The logs come from appContext.DataService.gyf, and RefreshSharingLogs fills the
            // bound collection before the window opens.
            var sharedLogs = appContext.DataService.gyf();
            RefreshSharingLogs(sharedLogs);

            // The window is modal and binds to this view model, so it shows the title and logs set
            // just above.
            new DraggableWindow7() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
        }

        public ICommand RefreshRequestsData => new RelayCommand(RefreshRequestsDataAsync, () =>
        {
            return SelectedCircuit != null;
        });
        private void RefreshRequestsDataAsync()
        {
            RefreshRequests();
        }

        /// <summary>
        /// Applies a speaker request to local assignments. It returns false with no changes when
        /// validation fails or any conflict is found, and true when the request is cancelled or
        /// fully applied. shouldNotify comes straight from TryValidateRequest.
        /// </summary>
        private bool ProcessPublicSpeakerRequest(PublicSpeakerRequest request, out bool shouldNotify)
        {
            if (!TryValidateRequest(request, out var congregationStatus, out var actionRequired, out shouldNotify))
            {
                return false;
            }

            // A cancelled request counts as handled and changes nothing.
            if (congregationStatus == PublicSpeakerRequestStatuses.Cancelled)
            {
                return true;
            }

            var isRequester = request.RequesterCongregationID == appContext.Congregation.ID;
            // For the requester, keeps Approved approvals assigned to B for this congregation,
            // plus every approval in WaitingApproval status. For the other side, keeps approvals
            // whose RequestStatus is WaitingApproval and that are assigned to B for this
            // congregation, plus Approved approvals assigned to A.
            var whereToStay = request.PublicSpeakerRequestApprovals.Where(x => ((isRequester ? x.Status == PublicSpeakerRequestApprovalStatuses.Approved : x.RequestStatus == PublicSpeakerRequestApprovalStatuses.WaitingApproval) && x.CongregationToAssign == PublicSpeakerRequestApprovalTypes.B && x.CongregationToAssignID == appContext.Congregation.ID) || (isRequester ? x.Status == PublicSpeakerRequestApprovalStatuses.WaitingApproval : x.Status == PublicSpeakerRequestApprovalStatuses.Approved && x.CongregationToAssign == PublicSpeakerRequestApprovalTypes.A)).ToList();

            // Two kept approvals on the same calendar date abort the whole request; for example,
            // two outlines on one Sunday return false.
            if (whereToStay.GroupBy(x => x.Date.Date).Any(x => x.Count() > 1))
            {
                return false;
            }

            // The requester receives an incoming talk, and the other congregation records an
            // outgoing one.
            var assignType = isRequester ? AssignmentTypes.Incoming : AssignmentTypes.Outgoing;
            // Changes are collected first and applied only after every approval passes, so any
            // rejection leaves the assignments untouched.
            var assignmentsToAdd = new List<Assignment>();
            var unassignApprovals = new List<Assignment>();

            foreach (var outline in whereToStay)
            {
                // The request is rejected if its ID is already in PublicSpeakerRequestsList. This
                // check runs only when at least one approval was kept.
                if (appContext.PublicSpeakerRequestsList.Any(x => x.ID == request.ID))
                {
                    return false;
                }

                // Gathers incoming assignments from the requested congregation on the approval's
                // date.
                var localAssignments = appContext.AssignmentsList.Where(x => x.PublicSpeakerCongregationID == request.RequestedCongregationID && x.Type == AssignmentTypes.Incoming && x.Date.Date == outline.Date.Date).ToList();
                var filteredAssignments = localAssignments.Where(x => x.RequestID == 0 || x.RequestID == request.ID).ToList();

                // Rejects the request when any assignment there belongs to another request, or
                // when more than one assignment matches. For example, one unlinked assignment plus
                // one already linked to this request gives a count of 2, so the result is false.
                if (localAssignments.Count != filteredAssignments.Count || filteredAssignments.Count > 1 || (filteredAssignments.Count == 1 && filteredAssignments[0].RequestID != 0 && filteredAssignments[0].RequestID != request.ID))
                {
                    return false;
                }

                if (filteredAssignments.Count == 1)
                {
                    // A single unlinked assignment is linked later. A single assignment already
                    // linked to this request is left unchanged.
                    if (filteredAssignments[0].RequestID == 0)
                    {
                        unassignApprovals.Add(filteredAssignments[0]);
                    }
                }
                else
                {
                    // When no assignment exists, the request is rejected if the speaker already
                    // has an outgoing talk with this outline on that date, or, for the requester,
                    // if a weekend meeting schedule exists for that date.
                    if (appContext.Assignments.Any(x => x.Type == AssignmentTypes.Outgoing && x.UserID == outline.SpeakerID && x.OutlineNumber == outline.Outline && x.Date.Date == outline.Date.Date) || (isRequester && appContext.WeekendMeetingSchedules.Any(x => x.Date.Date == outline.Date.Date)))
                    {
                        return false;
                    }
                    // For the requester, OutgoingTalkCongregationID stays empty; otherwise it
                    // holds the requester's ID.
                    assignmentsToAdd.Add(new Assignment
                    {
                        RequestID = request.ID,
                        Date = outline.Date,
                        Type = assignType,
                        PublicSpeakerCongregationID = request.RequestedCongregationID,
                        OutgoingTalkCongregationID = isRequester ? string.Empty : request.RequesterCongregationID,
                        UserID = outline.SpeakerID,
                        OutlineNumber = outline.Outline
                    });
                }
            }

            foreach (var assignment in assignmentsToAdd)
            {
                // IDs are generated only here, after every approval has passed its checks.
                assignment.ID = appContext.GenerateUniqueAssignmentId();
                appContext.SaveAssignment(assignment, false);
            }

            foreach (var approval in unassignApprovals)
            {
                approval.RequestID = request.ID;
            }

            // A null actionRequired leaves the request's status and flag unchanged.
            if (actionRequired != null)
            {
                request.RequestStatus = congregationStatus;
                request.ActionRequired = (bool)actionRequired;
            }

            // For the requester, PublicTalkJWStream is cleared on the weekend schedules dated like
            // the first approval in the request's full approval list, not the filtered list.
            if (isRequester && whereToStay.Count > 0)
            {
                var weekDatesWithSpeakers = appContext.WeekendMeetingSchedules.Where(x => x.Date.Date == request.PublicSpeakerRequestApprovals[0].Date.Date);
                foreach (var w in weekDatesWithSpeakers)
                {
                    w.PublicTalkJWStream = false;
                }
            }

            return true;
        }
    }
}
