/*
 * Runs the circuit membership commands of the public speaker sharing screen: creating the
 * congregation's own circuit, requesting to join one, renaming, leaving, viewing a congregation's
 * information, and approving or denying congregations. Each command pairs a guard that checks the
 * selected circuit's state, the program status and edit access with an execute method that shows
 * modal dialogs owned by the main window and bound to this view model. A confirmed action edits
 * the circuit, congregation, request and assignment records held by _nwsDataObject. It then sets
 * SharingStatus to Connecting, calls PublicSpeakerSharingConnector, and stores the returned status
 * and error message. Afterwards it reloads the selected circuit's congregation list and raises
 * change notifications for MyCircuitsList and ShowNoMyCircuits so bound views follow the edited
 * data.
 */
using Google.Cloud.Firestore;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.ViewModels;
using NWS_Desktop.Views;
using NWS_Desktop.Views.OtherViews;
using NWS_Desktop.Views.PublicSpeakerSharingViews;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace NWS_Desktop.ViewModels.PublicSpeakerSharingViewModels
{
    public partial class PublicSpeakerSharingViewModel : ObservableObject
    {
        /// <summary>
        /// Runs a fixed chain of checks, each showing an error dialog and returning on failure: a
        /// circuit ID is set, the program is not a free trial, the circuit record exists with a
        /// name and the congregation ID is valid, the circuit is not already listed, the join limit
        /// is not reached, and the name passes validation. Only after the user confirms the name is
        /// the circuit marked Create and handed to CreateMyCircuitAsync.
        /// </summary>
        private void CreateMyCircuitExecute()
        {
            // The "0000-0000" ID and a blank ID both lead to the circuit-missing message, because
            // neither can be matched to a circuit record below.
            if (_nwsDataObject.CongregationSchedule.CircuitID == "0000-0000" || string.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.CircuitID))
            {
                CustomErrorSmallView customErrorSmallView = new CustomErrorSmallView(_nwsDataObject.ProgramUI.PublicSpeakerSharingCircuitMissing, "")
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                };
                customErrorSmallView.ShowDialog();

                return;
            }

            // Free trial is rejected with a literal English message rather than a ProgramUI
            // string, unlike the other checks here.
            if (_nwsDataObject.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.FreeTrial)
            {
                CustomErrorSmallView customErrorSmallView = new CustomErrorSmallView("Free Trial cannot create circuits.", "")
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                };
                customErrorSmallView.ShowDialog();

                return;
            }

            // Finds the circuit record in _nwsDataObject.CircuitsList whose ID equals the
            // congregation's circuit ID; the result is null when no record has that ID, which the
            // next check treats as a missing circuit.
            Circuit myCircuit = _nwsDataObject.CircuitsList.FirstOrDefault(x => x.ID == _nwsDataObject.CongregationSchedule.CircuitID);

            // A circuit is rejected when its name is missing or when the congregation ID is not
            // valid.
            if (myCircuit == null || string.IsNullOrWhiteSpace(myCircuit.Name) || !HelperMethods.IsCongregationIDValid(_nwsDataObject.Congregation.ID))
            {
                CustomErrorSmallView customErrorSmallView = new CustomErrorSmallView(_nwsDataObject.ProgramUI.PublicSpeakerSharingCircuitMissing, "")
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                };
                customErrorSmallView.ShowDialog();

                return;
            }

            // This unqualified CircuitsList is a member of the view model, not the list on
            // _nwsDataObject; a match on either name or ID counts as existing, so a circuit with
            // the same name but a different ID is rejected too.
            if (CircuitsList.Any(x => x.Name == myCircuit.Name || x.ID == myCircuit.ID))
            {
                CustomErrorSmallView customErrorSmallView = new CustomErrorSmallView(_nwsDataObject.ProgramUI.PublicSpeakerSharingAlreadyExists, "")
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                };
                customErrorSmallView.ShowDialog();

                return;
            }


            // Check if number of joined circuits is more than the allowed limit
            if (_nwsDataObject.CircuitsList.Count(x => x.Status != CircuitSharedCongregationStatuses.NotRequested) >= ProgramConstants.MAX_PUBLIC_SPEAKER_SHARING_JOIN_CIRCUITS)
            {
                // Every circuit whose status is anything other than NotRequested counts toward the
                // limit; if the limit were 3 and three records were Requested, Approved or Create,
                // the count 3 >= 3 would block creation.
                CustomErrorSmallView customErrorSmallView = new CustomErrorSmallView(_nwsDataObject.ProgramUI.JoinedMaximumCircuits, "")
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                };
                customErrorSmallView.ShowDialog();

                return;
            }

            // Name validation uses SelectedRegionCode when the country is "US" and
            // SelectedCountryCode unchanged for every other country.
            string countryCode = SelectedCountryCode;
            if (SelectedCountryCode == "US")
            {
                countryCode = SelectedRegionCode;
            }

            // Validate the circuit name
            (bool valid, string circuitNameFormat, string circuitNameFormatLanguageCode, string additionalCircuitNameInfo) = CircuitNameValidator.ValidateCircuitName(_nwsDataObject, countryCode, myCircuit.Name);
            // The validator returns a valid flag plus the expected format, an optional language
            // code and extra text; the same three strings feed both the error dialog here and the
            // confirmation dialog below.
            if (!valid)
            {
                // The error body stacks the two confirm-name prompts and the expected format, each
                // block separated by a blank line; when a language code exists, a second format
                // line shows it appended directly after the format, and the additional info always
                // comes last.
                string errorMessage = _nwsDataObject.ProgramUI.PublicSpeakerSharingConfirmCircuitName2 + Environment.NewLine + Environment.NewLine +
                    _nwsDataObject.ProgramUI.PublicSpeakerSharingConfirmCircuitName3 + Environment.NewLine + Environment.NewLine +
                    $"{_nwsDataObject.ProgramUI.PublicSpeakerSharingCircuitNameFormat}:" + Environment.NewLine + $"  {circuitNameFormat}";

                if (!string.IsNullOrWhiteSpace(circuitNameFormatLanguageCode))
                {
                    errorMessage += Environment.NewLine + Environment.NewLine +
                        $"{_nwsDataObject.ProgramUI.PublicSpeakerSharingCircuitNameFormatLanguageCode}:" + Environment.NewLine + $"  {circuitNameFormat}{circuitNameFormatLanguageCode}";
                }

                errorMessage += Environment.NewLine + Environment.NewLine + additionalCircuitNameInfo;

                // The rejected name is put in parentheses in the title so the user sees which name
                // failed.
                CustomErrorMediumView customErrorMediumView = new CustomErrorMediumView(_nwsDataObject.ProgramUI.PublicSpeakerSharingCircuitNameNotValid + " (" + myCircuit.Name + ")", errorMessage)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                };
                customErrorMediumView.ShowDialog();
                return;
            }

            // Confirm circuit name format
            string circuitNameMessage = "";
            // circuitNameMessage stays empty when the validator returns no format and no language
            // code; the language-code line follows the format line after a single newline, not a
            // blank line.
            if (!string.IsNullOrWhiteSpace(circuitNameFormat))
            {
                circuitNameMessage += $"{_nwsDataObject.ProgramUI.PublicSpeakerSharingCircuitNameFormat}:" + Environment.NewLine + $"  {circuitNameFormat}";
            }

            if (!string.IsNullOrWhiteSpace(circuitNameFormatLanguageCode))
            {
                circuitNameMessage += Environment.NewLine + $"{_nwsDataObject.ProgramUI.PublicSpeakerSharingCircuitNameFormatLanguageCode}:" + Environment.NewLine + $"  {circuitNameFormat}{circuitNameFormatLanguageCode}";
            }

            // Shows the two prompts, the format text, the additional info, the circuit name on its
            // own line and the "is this correct" question, all in one dialog.
            CustomQuestionLargeView customQuestionLargeView = new CustomQuestionLargeView(
                            _nwsDataObject.ProgramUI.PublicSpeakerSharingConfirmCircuitName2,
                            _nwsDataObject.ProgramUI.PublicSpeakerSharingConfirmCircuitName3,
                            circuitNameMessage,
                            additionalCircuitNameInfo,
                            Environment.NewLine + _nwsDataObject.ProgramUI.CircuitName + ": " + myCircuit.Name,
                            _nwsDataObject.ProgramUI.IsThisCorrect)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };

            // ShowDialog returns a nullable bool, so only an explicit true confirms; closing the
            // window without a choice counts the same as no.
            var result = customQuestionLargeView.ShowDialog();
            if (result == true)
            {
                // myCircuit is the object held in _nwsDataObject.CircuitsList, so setting Create
                // here changes the shared record before the creation call starts.
                myCircuit.Status = CircuitSharedCongregationStatuses.Create;

                // The returned task is discarded, so this method returns while
                // CreateMyCircuitAsync is still running.
                _ = CreateMyCircuitAsync(myCircuit);
            }

            return;
        }

        /// <summary>
        /// A new RelayCommand is built on every read; the guard enables joining only for a selected
        /// circuit that has not been requested yet, a program that is not expired and edit access
        /// to public talk scheduling.
        /// </summary>
        public ICommand RequestToJoin { get { return new RelayCommand(RequestToJoinExecuteAsync, CanRequestToJoinExecute); } }
        private bool CanRequestToJoinExecute()
        {
            return SelectedCircuit != null && SelectedCircuit.Status == CircuitSharedCongregationStatuses.NotRequested && _nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired &&
                _nwsDataObject.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
        }
        private async void RequestToJoinExecuteAsync()
        {
            // Name of the congregation's current circuit, or empty when its ID matches no record;
            // it is shown in the limit message and is required before joining another circuit as a
            // guest.
            string circuitName = _nwsDataObject.CircuitsList.FirstOrDefault(x => x.ID == _nwsDataObject.CongregationSchedule.CircuitID)?.Name ?? "";

            // Unlike circuit creation, this limit counts the entries in MyCircuitsList rather than
            // status values in _nwsDataObject.CircuitsList.
            if (MyCircuitsList.Count >= ProgramConstants.MAX_PUBLIC_SPEAKER_SHARING_JOIN_CIRCUITS)
            {
                string guestCircuitsList = "";
                // Guest circuits are all entries except the one whose ID equals the congregation's
                // circuit ID; names are joined with ", " and the trailing separator is trimmed, so
                // "A, B, " becomes "A, B".
                foreach (var circuit in MyCircuitsList.Where(x => x.ID != _nwsDataObject.CongregationSchedule.CircuitID))
                {
                    guestCircuitsList += circuit.Name + ", ";
                }

                guestCircuitsList = guestCircuitsList.TrimEnd(',', ' ');

                CustomErrorSmallView customErrorSmallView = new CustomErrorSmallView(_nwsDataObject.ProgramUI.JoinedMaximumCircuits + Environment.NewLine + Environment.NewLine +
                    $"{_nwsDataObject.ProgramUI.PrimaryCircuit}: {circuitName}" + Environment.NewLine +
                    $"{_nwsDataObject.ProgramUI.GuestCircuit}: {guestCircuitsList}", "")
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                };
                customErrorSmallView.ShowDialog();

                return;
            }

            // Confirm the selected circuit
            PublicSpeakerSharingJoinCircuitView confirmCircuit = new PublicSpeakerSharingJoinCircuitView()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            
            // The join dialog has this view model as its DataContext; SelectedCircuitType is read
            // only after it closes with true.
            var result = confirmCircuit.ShowDialog();
            if (result == true)
            {
                // Assign selected circuit
                if (SelectedCircuitType == CircuitSharedTypes.Primary)
                {
                    // Joining as Primary replaces the congregation's circuit ID with the selected
                    // circuit's ID before any remote call is made.
                    _nwsDataObject.CongregationSchedule.CircuitID = SelectedCircuit.ID;
                }
                else
                {
                    // A guest join needs an existing circuit name from the lookup above; without
                    // one it stops with an error and no record has been changed yet.
                    if (string.IsNullOrWhiteSpace(circuitName))
                    {
                        CustomErrorMediumView customErrorMediumView = new CustomErrorMediumView(_nwsDataObject.ProgramUI.PublicSpeakerSharingJoinCircuitAsGuestNoCircuitName, _nwsDataObject.ProgramUI.PublicSpeakerSharingCircuitMissing)
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        };
                        customErrorMediumView.ShowDialog();
                        return;
                    }
                }

                // Check if the Circuit exists
                Circuit existingCircuit = _nwsDataObject.CircuitsList.FirstOrDefault(x => x.Name.Trim() == SelectedCircuit.Name.Trim());
                // A local circuit matching the selected one by trimmed name is re-pointed to the
                // selected ID instead of adding a second record with the same name.
                if (existingCircuit != null)
                {
                    // Update the COSMS
                    foreach (var cosm in _nwsDataObject.PublicSpeakerCongregationsList.Where(x => x.CircuitID == existingCircuit.ID).ToList())
                    {
                        // ToList fixes the set of congregation records before their CircuitID
                        // changes, so every record that held the old circuit ID moves to the new
                        // one.
                        cosm.CircuitID = SelectedCircuit.ID;
                    }

                    // Update the details
                    existingCircuit.ID = SelectedCircuit.ID;
                    existingCircuit.Status = CircuitSharedCongregationStatuses.Requested;
                }
                else
                {
                    // New circuit
                    SelectedCircuit.Status = CircuitSharedCongregationStatuses.Requested;
                    // With no circuit of that name stored, the selected circuit itself is added
                    // with Requested status.
                    _nwsDataObject.AddUpdateCircuit(SelectedCircuit, false);
                }

                // Connecting is set before each remote step so bound views can show progress; the
                // sync runs through Task.Run, and the circuit's congregation list is fetched only
                // when the sync did not return Error.
                SharingStatus = SharingRequestStates.Connecting;
                (SharingStatus, ErrorMessage) = await Task.Run(() => { return _nwsDataObject.PublicSpeakerSharingConnector.SyncMyCongregationPublic(SelectedCircuit.ID); });
                if (SharingStatus != SharingRequestStates.Error)
                {
                    SharingStatus = SharingRequestStates.Connecting;
                    (SharingStatus, ErrorMessage) = await GetSelectedCircuitPublicCongregationsList(SelectedCircuit);
                }

                // Raised whether or not the remote steps succeeded, because the local circuit
                // records were already changed above.
                RaisePropertyChanged("MyCircuitsList");
                RaisePropertyChanged("ShowNoMyCircuits");
                // Set after every confirmed join, including one whose sync ended in Error.
                MyCircuitsSelected = true;
            }

            return;
        }

        /// <summary>
        /// Renaming is enabled only for an approved primary circuit, a program that is not expired
        /// and edit access.
        /// </summary>
        public ICommand RenameCircuit { get { return new RelayCommand(RenameCircuitExecute, CanRenameCircuitExecute); } }
        private bool CanRenameCircuitExecute()
        {
            return SelectedCircuit != null && SelectedCircuit.Status == CircuitSharedCongregationStatuses.Approved && SelectedCircuit.Type == CircuitSharedTypes.Primary &&
                _nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
        }
        /// <summary>
        /// NewCircuitName is seeded with the current name before the dialog opens; the rename goes
        /// ahead only when the dialog returns true and the new name is non-blank and different from
        /// the old one.
        /// </summary>
        private async void RenameCircuitExecute()
        {
            NewCircuitName = SelectedCircuit.Name;
            PublicSpeakerSharingRenameCircuitView customQuestionView = new PublicSpeakerSharingRenameCircuitView()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            var result = customQuestionView.ShowDialog();
            if (result == true && !string.IsNullOrWhiteSpace(NewCircuitName) && NewCircuitName != SelectedCircuit.Name)
            {
                // The selected circuit takes the new name before the remote call, and the matching
                // record in _nwsDataObject.CircuitsList is renamed afterwards whatever status the
                // call returns.
                SelectedCircuit.Name = NewCircuitName;

                SharingStatus = SharingRequestStates.Connecting;
                (SharingStatus, ErrorMessage) = await Task.Run(() => { return _nwsDataObject.PublicSpeakerSharingConnector.RenameCircuit(SelectedCircuit); });

                // Looked up by ID, since the name has already been changed on SelectedCircuit.
                Circuit circuit = _nwsDataObject.CircuitsList.FirstOrDefault(x => x.ID == SelectedCircuit.ID);
                if (circuit != null)
                {
                    circuit.Name = NewCircuitName;
                }

                RaisePropertyChanged("MyCircuitsList");
                RaisePropertyChanged("ShowNoMyCircuits");
            }
        }

        public ICommand LeaveCircuitButton { get { return new RelayCommand(LeaveCircuitButtonExecute, CanLeaveCircuitButtonExecute); } }
        /// <summary>
        /// Leaving is enabled for any status except NotRequested, so pending requests can be
        /// withdrawn as well as approved memberships.
        /// </summary>
        private bool CanLeaveCircuitButtonExecute()
        {
            return SelectedCircuit != null && SelectedCircuit.Status != CircuitSharedCongregationStatuses.NotRequested && _nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired &&
                _nwsDataObject.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
        }
        /// <summary>
        /// For an approved primary circuit, leaving is blocked when at most one approved primary
        /// congregation remains in PublicSpeakerCongregations: a count of 1, this congregation
        /// alone, shows a message and stops, while a count of 2 lets the leave continue.
        /// </summary>
        private void LeaveCircuitButtonExecute()
        {
            if (SelectedCircuit.Status == CircuitSharedCongregationStatuses.Approved && SelectedCircuit.Type == CircuitSharedTypes.Primary)
            {
                // Check number of approved primary congregations
                if (PublicSpeakerCongregations.Count(x => x.Status == CircuitSharedCongregationStatuses.Approved && x.Type == CircuitSharedTypes.Primary) <= 1)
                {
                    // Dispatcher.Invoke runs the dialog on the UI thread; when already called on
                    // that thread it runs synchronously.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        CustomMessageInformationMedium customMessageInformationMedium = new CustomMessageInformationMedium(_nwsDataObject.ProgramUI.PublicSpeakerSharingDeleteCircuitInstead, "", "")
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        };
                        customMessageInformationMedium.ShowDialog();
                    });

                    return;
                }
            }

            // The task is not awaited, so this method returns once ProcessLeaveCircuit reaches its
            // first await.
            ProcessLeaveCircuit();
        }
        /// <summary>
        /// After an "are you sure" confirmation, asks about remote deletion only when the selected
        /// circuit is approved and is the congregation's own circuit, then calls LeaveCircuit and
        /// resets local state whatever status it returns.
        /// </summary>
        private async Task ProcessLeaveCircuit()
        {
            CustomAreYouSure customAreYouSure = new CustomAreYouSure()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            var resultVerification = customAreYouSure.ShowDialog();

            if (resultVerification == true)
            {
                bool deleteAccountAndData = false;

                // If the Circuit is the primary one, ask whether to delete the remote data as well
                if (SelectedCircuit.Status == CircuitSharedCongregationStatuses.Approved && SelectedCircuit.ID == _nwsDataObject.CongregationSchedule.CircuitID)
                {
                    CustomQuestionMediumView customQuestionMediumView = new CustomQuestionMediumView(
                        _nwsDataObject.ProgramUI.PublicSpeakerSharingRemotelyDeleteData,
                        _nwsDataObject.ProgramUI.PublicSpeakerSharingRemotelyDeleteRecommend,
                        "")
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    };

                    var result = customQuestionMediumView.ShowDialog();
                    // A null or false result leaves deleteAccountAndData false, so only an
                    // explicit yes requests remote deletion.
                    deleteAccountAndData = result == true;
                }

                (SharingStatus, ErrorMessage) = await _nwsDataObject.PublicSpeakerSharingConnector.LeaveCircuit(SelectedCircuit, _nwsDataObject.Congregation.ID, deleteAccountAndData);
                
                // Both the selected object and the matching record in _nwsDataObject.CircuitsList
                // are reset, because they may be different instances.
                SelectedCircuit.Status = CircuitSharedCongregationStatuses.NotRequested;

                Circuit circuit = _nwsDataObject.CircuitsList.FirstOrDefault(x => x.ID == SelectedCircuit.ID);
                if (circuit != null)
                {
                    circuit.Status = CircuitSharedCongregationStatuses.NotRequested;
                }

                // Update public speaker requests
                foreach (var request in _nwsDataObject.PublicSpeakerRequestsList.Where(x => x.CircuitID == SelectedCircuit.ID))
                {
                    // Every public speaker request tied to this circuit is cancelled, whatever its
                    // earlier status was.
                    request.RequestStatus = PublicSpeakerRequestStatuses.Cancelled;
                    // The expiry is counted from the moment of leaving:
                    // DATA_EXPIRY_DAYS_PUBLIC_SPEAKER_REQUEST days after DateTime.Now.
                    request.ExpiryDate = DateTime.Now.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_PUBLIC_SPEAKER_REQUEST);
                    // The log entry is appended to RequestLog, so earlier history is kept.
                    request.RequestLog += HelperMethods.CreatePublicSpeakerRequestLog(_nwsDataObject, request, $" You left this Circuit");

                    foreach (var assignment in _nwsDataObject.AssignmentsList.Where(x => x.RequestID == request.ID))
                    {
                        // Setting RequestID to 0 detaches assignments from the cancelled request
                        // while the assignments themselves remain.
                        assignment.RequestID = 0;
                    }
                }

                // Withdrawn the congregation public data
                foreach (var cosm in _nwsDataObject.PublicSpeakerCongregationsList.Where(x => x.CircuitID == SelectedCircuit.ID))
                {
                    // Congregation records in the left circuit are no longer shared and return to
                    // NotRequested.
                    cosm.Shared = false;
                    cosm.Status = CircuitSharedCongregationStatuses.NotRequested;
                }

                // The refreshed status and error message are discarded here, unlike the join flow,
                // which stores them.
                await GetSelectedCircuitPublicCongregationsList(SelectedCircuit);
                RaisePropertyChanged("MyCircuitsList");
                RaisePropertyChanged("ShowNoMyCircuits");
            }
        }

        public ICommand OpenCongregationInformation { get { return new RelayCommand(OpenCongregationInformationExecute, CanOpenCongregationInformationExecute); } }
        /// <summary>
        /// Requires both a selected circuit and a selected congregation; the circuit's status is
        /// checked only inside the execute method.
        /// </summary>
        private bool CanOpenCongregationInformationExecute()
        {
            return SelectedCircuit != null && SelectedPublicSpeakerCongregation != null && _nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired &&
                _nwsDataObject.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
        }
        /// <summary>
        /// Approved circuits load and show the information; NotRequested shows a not-joined
        /// warning; every other status, such as Requested, shows a not-yet-approved warning.
        /// </summary>
        private void OpenCongregationInformationExecute()
        {
            if (SelectedCircuit.Status == CircuitSharedCongregationStatuses.Approved)
            {
                // The task is discarded, so the information dialog opens after loading finishes,
                // once this method has already returned.
                _ = ProcessOpenPublicSpeakerSharingCongregationInformationView();
            }
            else if (SelectedCircuit.Status == CircuitSharedCongregationStatuses.NotRequested)
            {
                CustomWarningInformationView customWarningInformationView = new CustomWarningInformationView(_nwsDataObject.ProgramUI.PublicSpeakerSharingNotJoined)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                };
                customWarningInformationView.ShowDialog();
            }
            else
            {
                CustomWarningInformationView customWarningInformationView = new CustomWarningInformationView(_nwsDataObject.ProgramUI.PublicSpeakerSharingNotYetApproved)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                };
                customWarningInformationView.ShowDialog();
            }
        }
        /// <summary>
        /// Both information strings are cleared before the fetch so text from a previous selection
        /// is not shown while IsLoading is true.
        /// </summary>
        private async Task ProcessOpenPublicSpeakerSharingCongregationInformationView()
        {
            IsLoading = true;
            SelectedPublicSpeakerCongregationCOBEInformation = SelectedPublicSpeakerCongregationPTCInformation = "";

            (SelectedPublicSpeakerCongregationCOBEInformation, SelectedPublicSpeakerCongregationPTCInformation) = await _nwsDataObject.PublicSpeakerSharingConnector.BuildCongregationInfoAsync(SelectedCircuit.ID, SelectedPublicSpeakerCongregation);
            // IsLoading is reset before the dialog opens, so a loading indicator does not stay on
            // behind the modal window.
            IsLoading = false;

            PublicSpeakerSharingCongregationInformationView publicSpeakerSharingCongregationInformationView = new PublicSpeakerSharingCongregationInformationView()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            // The dialog opens only after both strings have been set from the connector's result.
            publicSpeakerSharingCongregationInformationView.ShowDialog();
        }

        public ICommand ApproveCongregation { get { return new RelayCommand(ApproveCongregationExecuteAsync, CanApproveCongregationExecute); } }
        private bool CanApproveCongregationExecute()
        {
            // Approval is limited to an approved primary circuit, so only its members can approve
            // other congregations.
            if (SelectedCircuit != null && SelectedCircuit.Status == CircuitSharedCongregationStatuses.Approved && SelectedCircuit.Type == CircuitSharedTypes.Primary)
            {
                // A NotApproved congregation passes this check too, so a congregation that was
                // denied can still be approved later.
                if (SelectedPublicSpeakerCongregation != null && (SelectedPublicSpeakerCongregation.Status == CircuitSharedCongregationStatuses.Requested || SelectedPublicSpeakerCongregation.Status == CircuitSharedCongregationStatuses.NotApproved))
                {
                    // The user's own congregation can never be approved by itself here.
                    if (SelectedPublicSpeakerCongregation.ID != _nwsDataObject.Congregation.ID && _nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired)
                    {
                        return _nwsDataObject.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// After confirmation, decrypts the selected congregation's PTC email and calls
        /// NotifyCongregationUpdatedAsync through Task.Run; the congregation list is reloaded only
        /// when the call returns Connected.
        /// </summary>
        private async void ApproveCongregationExecuteAsync()
        {
            CustomQuestionMediumView customQuestionMediumView = new CustomQuestionMediumView(_nwsDataObject.ProgramUI.PublicSpeakerSharingApproveMessage1 + Environment.NewLine + _nwsDataObject.ProgramUI.PublicSpeakerSharingApproveMessage2, _nwsDataObject.ProgramUI.PublicSpeakerSharingContactByPhoneMessage, "")
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            var result = customQuestionMediumView.ShowDialog();
            if (result == true)
            {
                // Decryption runs on the UI thread before Task.Run and takes the congregation's ID
                // together with the encrypted field.
                string decryptedPTCEmail = _nwsDataObject.PublicSpeakerSharingConnector.DecryptPlainField(SelectedPublicSpeakerCongregation.EncryptedPTCEmail, SelectedPublicSpeakerCongregation.ID);

                SharingStatus = SharingRequestStates.Connecting;
                (SharingStatus, ErrorMessage) = await Task.Run(() => { return _nwsDataObject.PublicSpeakerSharingConnector.NotifyCongregationUpdatedAsync(decryptedPTCEmail, SelectedPublicSpeakerCongregation, SelectedCircuit.ID); });
                // Any state other than Connected leaves the list as it was, while SharingStatus
                // and ErrorMessage keep what the connector returned.
                if (SharingStatus == SharingRequestStates.Connected)
                {
                    await GetSelectedCircuitPublicCongregationsList(SelectedCircuit);
                }
            }
        }

        public ICommand DenyCongregation { get { return new RelayCommand(DenyCongregationExecuteAsync, CanDenyCongregationExecute); } }
        /// <summary>
        /// Unlike approval, this guard has no expiry check and allows every status except
        /// NotApproved, including Approved; the execute method answers that case with a warning.
        /// </summary>
        private bool CanDenyCongregationExecute()
        {
            return SelectedCircuit != null && SelectedCircuit.Status == CircuitSharedCongregationStatuses.Approved && SelectedCircuit.Type == CircuitSharedTypes.Primary &&
                SelectedPublicSpeakerCongregation != null && SelectedPublicSpeakerCongregation.Status != CircuitSharedCongregationStatuses.NotApproved &&
                SelectedPublicSpeakerCongregation.ID != _nwsDataObject.Congregation.ID && _nwsDataObject.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
        }
        private async void DenyCongregationExecuteAsync()
        {
            // An already approved congregation cannot be denied; the warning is shown and nothing
            // is sent.
            if (SelectedPublicSpeakerCongregation.Status == CircuitSharedCongregationStatuses.Approved)
            {
                CustomWarningInformationMediumView customWarningInformationMediumView = new CustomWarningInformationMediumView(
                    _nwsDataObject.ProgramUI.PublicSpeakerSharingCongregationUnableToDenyAlreadyApproved1,
                    _nwsDataObject.ProgramUI.PublicSpeakerSharingCongregationUnableToDenyAlreadyApproved2, "")
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                };
                customWarningInformationMediumView.ShowDialog();
                return;
            }

            CustomAreYouSure customAreYouSure = new CustomAreYouSure()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            var resultAreYouSure = customAreYouSure.ShowDialog();

            if (resultAreYouSure == true)
            {
                // Follows the same decrypt-then-call pattern as approval, but sends
                // SubmitCongregationUpdateAsync instead.
                string decryptedPTCEmail = _nwsDataObject.PublicSpeakerSharingConnector.DecryptPlainField(SelectedPublicSpeakerCongregation.EncryptedPTCEmail, SelectedPublicSpeakerCongregation.ID);

                SharingStatus = SharingRequestStates.Connecting;
                (SharingStatus, ErrorMessage) = await Task.Run(() => { return _nwsDataObject.PublicSpeakerSharingConnector.SubmitCongregationUpdateAsync(decryptedPTCEmail, SelectedPublicSpeakerCongregation, SelectedCircuit.ID); });
                // As with approval, the list is reloaded only when the call returns Connected.
                if (SharingStatus == SharingRequestStates.Connected)
                {
                    await GetSelectedCircuitPublicCongregationsList(SelectedCircuit);
                }
            }
        }

        /// <summary>
        /// Like the other commands, a new RelayCommand pairing RefreshCongregationData with its
        /// guard is created each time the property is read.
        /// </summary>
        public ICommand RefreshCongregationAndSpeakersData { get { return new RelayCommand(RefreshCongregationData, CanRefreshCongregationAndSpeakersDataExecute); } }
    }
}
