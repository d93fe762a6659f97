/*
 * Runs the view model's exchanges with the public speaker sharing service: refreshing incoming
 * requests after the user confirms, loading circuits for a country or region, signing in and
 * starting sync, and showing contact details. Each service call first sets SharingStatus to
 * Connecting. It then copies the status and error message returned by the connector into
 * SharingStatus and ErrorMessage, so the bound UI follows progress and outcome. The request
 * refresh handles each stored request in turn and synchronizes after each one. Failures from that
 * loop are gathered into one error dialog at the end.
 */
using FontAwesome5;
using MicroMvvm;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using IOPath = System.IO.Path;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Public Speaker Sharing UI Object
    /// </summary>
    public sealed partial class PublicSpeakerSharingViewModel : MicroMvvm.ObservableObject
    {
        /// <summary>
        /// Runs only after the user accepts the warning dialog. The predicate passed to
        /// RefreshRequestsAsync is true for a request that fails TryValidateRequest or has the
        /// Cancelled status. The same declinedRequests set is later used to skip and report IDs.
        /// </summary>
        public async void CheckForNewPublicSpeakerRequests()
        {
            if (new MessageDialog7(appContext.ProgramUI.RefreshRequests, appContext.ProgramUI.WarningRefreshRequestsMessage, appContext.ProgramUI.PullDataMessage2, appContext.ProgramUI.AreYouAbsolutelySure, string.Empty, true) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
            {
                SharingStatus = SharingRequestStates.Connecting;
                var declinedRequests = new HashSet<int>();
                (SharingRequestStates sharingStatus, string errorMessage) = await appContext.PublicSpeakerSharingConnector.RefreshRequestsAsync(true, declinedRequests, a => !TryValidateRequest(a, out PublicSpeakerRequestStatuses status, out bool? _, out bool _) || status == PublicSpeakerRequestStatuses.Cancelled);
                SharingStatus = sharingStatus;
                ErrorMessage = errorMessage;
                // Re-raises SelectedCountryCode and clears the selected request, because the
                // refresh may have replaced the request list.
                RaisePropertyChanged(nameof(SelectedCountryCode));
                SelectedPublicSpeakerRequest = null;
                if (SharingStatus == SharingRequestStates.Connected)
                {
                    // Shows Connecting again while the per-request loop runs, since that loop can
                    // take several round trips.
                    SharingStatus = SharingRequestStates.Connecting;
                    // Loops over a copied list of IDs and looks each request up again. The awaited
                    // SynchronizeAsync can change PublicSpeakerRequestsList between iterations.
                    var declinedRequestIDs = new List<int>(appContext.PublicSpeakerRequestsList.Select(a => a.ID));
                    var errors = new List<string>();
                    foreach (int declinedRequestID in declinedRequestIDs)
                    {
                        try
                        {
                            var publicSpeakerRequest = appContext.PublicSpeakerRequestsList.FirstOrDefault(a => a.ID == declinedRequestID);
                            // Skips requests that no longer exist and IDs already in the declined
                            // set, for example ones added during the refresh.
                            if (publicSpeakerRequest is null || declinedRequests.Contains(declinedRequestID)) { continue; }
                            // A false result declines the request. The out flag decides whether an
                            // update is sent back to the service.
                            if (!ProcessPublicSpeakerRequest(publicSpeakerRequest, out bool triggerDeclinedRequestAction)) { declinedRequests.Add(declinedRequestID); continue; }
                            bool success = await appContext.SynchronizeAsync(null, false);
                            // A failed sync counts as a decline. So does a request that disappears
                            // during the sync.
                            if (!success || !appContext.PublicSpeakerRequestsList.Any(t => t.ID == declinedRequestID)) { declinedRequests.Add(declinedRequestID); continue; }
                            if (triggerDeclinedRequestAction)
                            {
                                // Sends a copy stamped with the current UTC time and
                                // ActionRequired set to false. A non-Connected result is recorded
                                // as "ID: message" but does not mark the request declined.
                                var declinedPublicSpeakerRequest = new PublicSpeakerRequest(publicSpeakerRequest) { Timestamp = HelperMethods.GetTimestampUtcNow, ActionRequired = false };
                                (SharingRequestStates sharingStatus2, string errorMessage2) = await appContext.PublicSpeakerSharingConnector.UpdateRequestAsync(declinedPublicSpeakerRequest, true);
                                if (sharingStatus2 != SharingRequestStates.Connected)
                                {
                                    errors.Add(declinedRequestID.ToString() + ": " + errorMessage2);
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            // Logs and records the failure, then carries on with the next ID, so
                            // one bad request does not stop the others.
                            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, nameof(CheckForNewPublicSpeakerRequests), () => exception, false);
                            errors.Add(declinedRequestID.ToString() + ": " + exception.Message);
                        }
                    }
                    // Saves once after the whole loop, then restores Connected whatever the
                    // per-request errors were.
                    appContext.SaveCongregationFile();
                    RaisePropertyChanged(nameof(SelectedCountryCode));
                    SharingStatus = SharingRequestStates.Connected;
                    // Appends one sorted warning line. For example, declined IDs {7, 3} give
                    // "Warning: 3, 7".
                    if (declinedRequests.Count > 0) { errors.Add(appContext.ProgramUI.Warning + ": " + string.Join(", ", declinedRequests.OrderBy(a => a))); }
                    // The dialog appears only when there is at least one error or declined ID.
                    if (errors.Count > 0) { new ErrorListDialog(appContext.ProgramUI.RefreshRequests + Environment.NewLine + string.Join(Environment.NewLine, errors)) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog(); }
                }
            }
        }
        /// <summary>
        /// The value "&lt;&lt;" in SelectedCountryCode means the region code is used instead. If
        /// the resulting code is blank, the method returns without changing SharingStatus.
        /// </summary>
        public async Task ChangeCircuit()
        {
            string countryRegionCode = SelectedCountryCode == "<<" ? SelectedRegionCode : SelectedCountryCode;
            if (string.IsNullOrWhiteSpace(countryRegionCode)) { return; }
            SharingStatus = SharingRequestStates.Connecting;
            (SharingRequestStates sharingStatus, string errorMessage, List<Circuit> circuits) = await appContext.PublicSpeakerSharingConnector.GetCircuitsAsync(countryRegionCode);
            SharingStatus = sharingStatus;
            ErrorMessage = errorMessage;
            Circuits = circuits;
            // Clears the congregations before a circuit is chosen. If no circuit matches
            // IsScheduledCircuitForCongregation, SelectedCircuit becomes null.
            PublicSpeakerCongregations.Clear();
            RaisePropertyChanged(nameof(SelectedCircuit));
            if (SharingStatus == SharingRequestStates.Connected) { SelectedCircuit = Circuits.FirstOrDefault(IsScheduledCircuitForCongregation); }
        }
        public async void StartSync()
        {
            // Resets the stored errors and the listener before a new connection attempt.
            errorMessagesByKey.Clear();
            listener = null;
            SharingStatus = SharingRequestStates.Connecting;
            ConnectingMessage = appContext.ProgramUI.Connecting;
            bool hasPublicSpeakerSharingDataWasSent = false;
            try
            {
                // When isBusy is set, this path only signs in. A successful sign-in clears isBusy,
                // empties ErrorMessage and sets the status to NotEnabled.
                if (isBusy)
                {
                    bool success = await appContext.PublicSpeakerSharingConnector.SignInAsync();
                    isBusy = !success;
                    if (!isBusy)
                    {
                        ErrorMessage = string.Empty;
                        SharingStatus = SharingRequestStates.NotEnabled;
                    }
                }
                else
                {
                    bool success = await appContext.PublicSpeakerSharingConnector.SignInAsync();
                    // If sign-in fails, the method returns before any circuit or congregation
                    // work.
                    if (!success) { return; }
                    // With a circuit selected, the method enables circuit sharing and starts
                    // listening only if that succeeded. Otherwise it connects to a congregation.
                    if (SelectedCircuit is not null)
                    {
                        await SetCircuitSharingAsync(SelectedCircuit, true);
                        if (SharingStatus == SharingRequestStates.Connected) { ListenForRequests(); }
                    }
                    else
                    {
                        await ConnectToCongregationAsync();
                    }
                }
                if (SharingStatus == SharingRequestStates.Connected && appContext.HasPublicSpeakerSharingDataToSend)
                {
                    // Clears the pending flag before sending and notes that a send was attempted.
                    // The flag is set again on an Error result or on an exception, so the data is
                    // retried later.
                    appContext.HasPublicSpeakerSharingDataToSend = false;
                    hasPublicSpeakerSharingDataWasSent = true;
                    (SharingRequestStates sharingStatus, string errorMessage) = await appContext.PublicSpeakerSharingConnector.SendSharingDataAsync(null, false);
                    SharingStatus = sharingStatus;
                    ErrorMessage = errorMessage;
                    if (SharingStatus == SharingRequestStates.Error) { appContext.HasPublicSpeakerSharingDataToSend = true; }
                }
            }
            catch (Exception exception)
            {
                if (hasPublicSpeakerSharingDataWasSent) { appContext.HasPublicSpeakerSharingDataToSend = true; }
                SharingStatus = SharingRequestStates.Error;
                // Stores the full exception text, including the stack trace, as the error message.
                ErrorMessage = exception.ToString();
            }
        }
        public void SendSpeakerInformation()
        {
            // Does nothing when no congregation is selected. Otherwise it reads the selection once
            // and builds two lines, coordinator and talk coordinator, each as "Name: first name,
            // Phone: ..., Email: ..." using ProgramUI labels.
            if (SelectedPublicSpeakerCongregation is not null)
            {
                var publicSpeakerCongregation = SelectedPublicSpeakerCongregation;
                new ContactDetailsDialog(appContext.ProgramUI.PublicSpeakerSharingFirstEnterCOBEAndPTCDetails,
                    appContext.ProgramUI.CoordinatorOfBodyOfEldersAbbreviation + ": " + appContext.ProgramUI.Name + ": " + publicSpeakerCongregation.COBEFirstName + ", " + appContext.ProgramUI.Phone + ": " + publicSpeakerCongregation.COBEPhone + ", " + appContext.ProgramUI.Email + ": " + publicSpeakerCongregation.COBEEmail,
                    appContext.ProgramUI.PublicTalkCoordinator + ": " + appContext.ProgramUI.Name + ": " + publicSpeakerCongregation.PTCFirstName + ", " + appContext.ProgramUI.Phone + ": " + publicSpeakerCongregation.PTCPhone + ", " + appContext.ProgramUI.Email + ": " + publicSpeakerCongregation.PTCEmail)
                { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            }
        }
    }
}
