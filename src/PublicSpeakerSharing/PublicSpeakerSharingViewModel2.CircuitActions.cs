/*
 * These private async handlers change circuit data and outgoing speaker requests through the
 * sharing connector. Each one sets SharingStatus to Connecting, awaits a connector call, then
 * copies the returned status and error message into the view model. ChangeCircuitName renames the
 * selected circuit after a dialog and copies the new name into the app context's circuit list.
 * ApproveCongregation2 approves the selected congregation after a confirmation and, once
 * Connected, reloads the congregation list through GetCircuitStatusAsync. CancelOutgoingRequest
 * empties the edited request, marks it Cancelled and saves it, then updates the view state
 * according to the returned status.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

using PublicSpeakerSharing;

    public sealed partial class PublicSpeakerSharingViewModel2 : ObservableObject
    {
        #region Private methods

        private async void ChangeCircuitName()
        {
            // Pre-fills NewCircuitName so the dialog, whose DataContext is this view model, opens
            // showing the current name.
            NewCircuitName = SelectedCircuit.Name;

            // A null dialog result counts as cancel; a blank name or an unchanged name also ends
            // the method before anything is saved.
            if (!(new SpaceBlockingDialog
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog() ?? false) || string.IsNullOrWhiteSpace(NewCircuitName) || NewCircuitName == SelectedCircuit.Name)
            {
                return;
            }

            // The name is set locally before the save, and nothing reverts it if the connector
            // returns an error.
            SelectedCircuit.Name = NewCircuitName;

            // save to firebase
            SharingStatus = SharingRequestStates.Connecting;

            var result = await appContext.PublicSpeakerSharingConnector.UpdateCircuitAsync(SelectedCircuit);
            SharingStatus = result.Item1;
            ErrorMessage = result.Item2;

            // The app's circuit list is searched separately, so a matching entry there gets the
            // new name too; if none matches, only SelectedCircuit changes.
            var circuit = appContext.CircuitsList.FirstOrDefault(IsSelectedCircuitById);
            if (circuit != null)
            {
                circuit.Name = NewCircuitName;
            }

            RaisePropertyChanged(StringResolver.GetString(-280692888));
            RaisePropertyChanged(StringResolver.GetString(-280692921));
        }

        /// <summary>
        /// Besides returning the pair, this overwrites ErrorMessage and may replace the contents of
        /// PublicSpeakerCongregations.
        /// </summary>
        private async Task<(SharingRequestStates Status, string ErrorMessage)> GetCircuitStatusAsync(Circuit circuit)
        {
            List<PublicSpeakerCongregation> listOtherCongregations = new List<PublicSpeakerCongregation>();

            var result = await appContext.PublicSpeakerSharingConnector.GetCircuitCongregationsAsync(circuit.ID);
            var sharingStatus = result.Status;
            ErrorMessage = result.ErrorMessage;
            listOtherCongregations = result.Congregations;

            // On Error the old list stays as it was; otherwise it is cleared and refilled in
            // place, so bindings to the same collection instance see the update.
            if (sharingStatus != SharingRequestStates.Error)
            {
                PublicSpeakerCongregations.Clear();
                foreach (var item in listOtherCongregations)
                {
                    PublicSpeakerCongregations.Add(item);
                }
            }
            RaisePropertyChanged(nameof(PublicSpeakerCongregations));

            return (sharingStatus, ErrorMessage);
        }

        private async void ApproveCongregation2()
        {
            if (new MessageDialog4(appContext.ProgramUI.PublicSpeakerSharingApproveMessage1 + Environment.NewLine + appContext.ProgramUI.PublicSpeakerSharingApproveMessage2, appContext.ProgramUI.PublicSpeakerSharingContactByPhoneMessage, string.Empty)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog() ?? false)
            {
                // The stored PTC email is re-encrypted with the congregation's ID before it is
                // passed to the approval call.
                var cryptedPTCEmail = appContext.PublicSpeakerSharingConnector.EncryptPtcEmailForCongregation(SelectedPublicSpeakerCongregation.EncryptedPTCEmail, SelectedPublicSpeakerCongregation.ID);

                // save to firebase
                SharingStatus = SharingRequestStates.Connecting;

                (SharingRequestStates Status, string ErrorMessage) result;
                result = await appContext.PublicSpeakerSharingConnector.ApproveCongregationAsync(SelectedCircuit.ID, SelectedPublicSpeakerCongregation, cryptedPTCEmail);
                SharingStatus = result.Status;
                ErrorMessage = result.ErrorMessage;

                if (SharingStatus == SharingRequestStates.Connected)
                {
                    // The returned pair is discarded, but ErrorMessage is overwritten by the
                    // refresh.
                    await GetCircuitStatusAsync(SelectedCircuit);
                }
            }
        }

        private async void CancelOutgoingRequest()
        {
            // Without a request being edited there is nothing to cancel, so no status change or
            // save happens.
            if (NewEditOutgoingPublicSpeakerRequest is null)
            {
                return;
            }

            // Clear all un-saved data
            NewEditOutgoingPublicSpeakerRequest.RequestedDates = new ObservableCollection<DateTime>();
            // Fresh empty collections replace the old ones rather than clearing them, so any other
            // holder of the old collections keeps their items.
            NewEditOutgoingPublicSpeakerRequest.RequestedSpeakersAndOutlines = new ObservableCollection<Speaker>();
            NewEditOutgoingPublicSpeakerRequest.PublicSpeakerRequestApprovals = new ObservableCollection<PublicSpeakerRequestApproval>();
            NewEditOutgoingPublicSpeakerRequest.Message = string.Empty;

            NewEditOutgoingPublicSpeakerRequest.RequestStatus = PublicSpeakerRequestStatuses.Cancelled;
            // The cancelled request expires a fixed number of days after the local current time.
            NewEditOutgoingPublicSpeakerRequest.ExpiryDate = DateTime.Now.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_PUBLIC_SPEAKER_REQUEST);
            NewEditOutgoingPublicSpeakerRequest.Timestamp = HelperMethods.GetTimestampUtcNow;

            // save to firebase
            SharingStatus = SharingRequestStates.Connecting;

            var result = await appContext.PublicSpeakerSharingConnector.SaveOutgoingRequestAsync(NewEditOutgoingPublicSpeakerRequest, false);
            SharingStatus = result.Status;
            ErrorMessage = result.ErrorMessage;

            if (SharingStatus == SharingRequestStates.RequestDeleted)
            {
                // A deleted request resets the view and returns early, skipping the frame change
                // notification below.
                ResetState();
                return;
            }
            else if (SharingStatus == SharingRequestStates.Connected)
            {
                SendSuccess = true;
                // Only a Connected result is passed on to the app context's request and history
                // update.
                appContext.UpdateIncomingSpeakerRequestsAndHistory(NewEditOutgoingPublicSpeakerRequest, false);
            }
            else
            {
                SendSuccess = false;
            }
            RaisePropertyChanged(nameof(FrameContentPublicSpeakerRequestOutgoing));
        }

        #endregion
    }
