/*
 * Runs the circuit-sharing actions of the public speaker sharing view model: cancelling the share
 * with the selected circuit, viewing a congregation's coordinator details, and joining sharing.
 * Each action goes through appContext's PublicSpeakerSharingConnector and writes SharingStatus and
 * ErrorMessage so the view shows the outcome. A cancel that returns Connected is followed by
 * resetting the local requests, assignments, congregations and circuit to an unshared state.
 * Joining runs its checks in a fixed order and shows a dialog for the first one that fails.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Linq;
using System.Threading.Tasks;

using PublicSpeakerSharing;

    public sealed partial class PublicSpeakerSharingViewModel2 : ObservableObject
    {
        private async void RequestCancelShareToCircuit()
        {
            // Blocks only when more than one congregation is Approved. For example, two approved
            // entries give a count of 2, so the dialog is shown and nothing is sent, while a
            // single approved entry lets the cancel go ahead.
            if (PublicSpeakerCongregations.Count(a => a.Status == CircuitSharedCongregationStatuses.Approved) > 1)
            {
                new MessageDialog(appContext.ProgramUI.CircuitStillHasApprovedCongregations, string.Empty)
                { Owner = System.Windows.Application.Current.MainWindow, DataContext = this }.ShowDialog();
                return;
            }

            if (new MessageDialog5(appContext.ProgramUI.WarningAffectAllSharedCongregations, appContext.ProgramUI.AreYouSure)
                { Owner = System.Windows.Application.Current.MainWindow, DataContext = this }.ShowDialog() != true)
                return;

            // Connecting is set before the await so the view shows progress. The returned pair
            // then replaces both the status and the error text.
            SharingStatus = SharingRequestStates.Connecting;

            var results = await appContext.PublicSpeakerSharingConnector.EnsureClientAndCancelPublicTalkSharing(SelectedCircuit);

            SharingStatus = results.Item1;
            ErrorMessage = results.Item2;

            // Local data is changed only on a Connected result, so any other state leaves requests
            // and congregations as they were.
            if (SharingStatus == SharingRequestStates.Connected)
            {
                // Matching requests are copied with ToList before any of them are changed. Each
                // one is cancelled, given an expiry of now plus the configured number of days,
                // logged, and cleared of any required action.
                foreach (var r in appContext.PublicSpeakerRequestsList.Where(IsInSelectedCircuit).ToList())
                {
                    r.RequestStatus = PublicSpeakerRequestStatuses.Cancelled;
                    r.ExpiryDate = DateTime.Now.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_PUBLIC_SPEAKER_REQUEST);
                    r.RequestLog += HelperMethods.FormatRequestLogEntry(appContext, r, appContext.ProgramUI.CircuitOverseerCancelledShareRequest);
                    r.ActionRequired = false;
                    // Setting RequestID to 0 detaches every assignment that pointed at the
                    // cancelled request.
                    foreach (var a in appContext.AssignmentsList.Where(a => a.RequestID == r.ID))
                        a.RequestID = 0;
                }
                // Only congregations of this circuit that are marked Shared are reset.
                foreach (var a in appContext.PublicSpeakerCongregationsList.Where(a => a.CircuitID == SelectedCircuit.ID && a.Shared).ToList())
                {
                    a.Shared = false;
                    a.Status = CircuitSharedCongregationStatuses.NotRequested;
                }

                var circuit = appContext.CircuitsList.FirstOrDefault(a => a.ID == SelectedCircuit.ID);
                if (circuit != null)
                    circuit.Status = CircuitSharedCongregationStatuses.NotRequested;

                // Cleared only after the steps above, because each of them reads
                // SelectedCircuit.ID.
                SelectedCircuit = null;

                ReceiveRequestsAsync();
            }
        }

        private async Task ShowConnectFailure()
        {
            // Queries the sharing information again, and any exception becomes an Error state
            // carrying the full exception text.
            SharingStatus = SharingRequestStates.Connecting;
            ConnectingMessage = appContext.ProgramUI.Connecting;
            try
            {
                var result = await appContext.PublicSpeakerSharingConnector.EnsureClientAndGetCongregationSharingInformation();
                SharingStatus = result.Item1;
                ErrorMessage = result.Item2;
            }
            catch (Exception ex)
            {
                SharingStatus = SharingRequestStates.Error;
                ErrorMessage = ex.ToString();
            }
        }

        private async void RequestViewShareToCircuit()
        {
            // Details are fetched only while SharingConnector1 reports Connected. Otherwise the
            // connection state is queried again.
            if (appContext.SharingConnector1.SharingStatus == SharingStatusTypes.Connected)
                await ConnectToCongregationAsync();

            else
                ShowConnectFailure();
        }

        private async void RequestJoinShareToCircuit()
        {
            // Built first so its contact fields can be checked by the third condition.
            var po = HelperMethods.CreatePublicSpeakerCongregation(appContext);

			if (!HelperMethods.IsValidCongregationId(appContext.Congregation.ID))
				new MessageDialog(appContext.ProgramUI.PublicSpeakerSharingCircuitMBAccountRequired, string.Empty)
                { Owner = System.Windows.Application.Current.MainWindow, DataContext = this }.ShowDialog();

			else if (appContext.Congregation.COBEPersonID == 0
                || appContext.Congregation.PublicTalkCoordinatorPersonID == 0)
                new MessageDialog(appContext.ProgramUI.PublicSpeakerSharingFirstAssignCOBEAndPTC, string.Empty)
                { Owner = System.Windows.Application.Current.MainWindow, DataContext = this }.ShowDialog();

            else if (string.IsNullOrEmpty(po.COBEFirstName)
                || (string.IsNullOrEmpty(po.COBEEmail) && string.IsNullOrEmpty(po.COBEPhone))
                || string.IsNullOrEmpty(po.PTCFirstName) || (string.IsNullOrEmpty(po.PTCEmail) && string.IsNullOrEmpty(po.PTCPhone)))
                System.Windows.Application.Current.Dispatcher.Invoke(delegate
                { new SharingPublicTalks_CongregationInfoNeededWindow().ShowDialog(); });

            else if (new NoticeDialog { Owner = System.Windows.Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
            {
                // The flag is set before sharing starts.
                appContext.CongregationSchedule.PublicSpeakerSharingEnabled = true;
                await StartSharingAsync();
            }
        }

        private async Task ConnectToCongregationAsync()
        {
            IsLoading = true;
            var information = ("", "");

            // Both fields are cleared before the fetch so details from an earlier congregation are
            // not shown while loading.
            SelectedPublicSpeakerCongregationCOBEInformation = SelectedPublicSpeakerCongregationPTCInformation = string.Empty;
            try
            {
                information = await appContext.PublicSpeakerSharingConnector.GetPublicTalkCoordinatorSharedInformation(
                    SelectedCircuit.ID, SelectedPublicSpeakerCongregation
                    );
            }
            catch (Exception ex)
            {
                SharingStatus = SharingRequestStates.Error;
                ErrorMessage = ex.ToString();
                // The return still runs the finally block, so IsLoading is reset, and the dialog
                // is not shown after a failure.
                return;
            }
            finally
            {
                IsLoading = false;
            }

            SelectedPublicSpeakerCongregationCOBEInformation = information.Item1;
            SelectedPublicSpeakerCongregationPTCInformation = information.Item2;

            // The dialog opens only after both fields hold the fetched values and binds to this
            // view model.
            new DraggableDialog { Owner = System.Windows.Application.Current.MainWindow, DataContext = this }.ShowDialog();
        }

    }
