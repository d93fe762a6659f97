/*
 * Drives the circuit part of public speaker sharing: selecting or adding a circuit on the server,
 * loading the circuits in the chosen country, and requesting and verifying an authentication code.
 * Every action first checks a permission such as CanManageSharing or
 * HasPublicSpeakerSharingEditAccess. Long server calls set IsBusy and put any exception's message
 * into ErrorMessage rather than letting it escape. The calls chain: selecting or adding a circuit
 * saves updates and then reloads or joins. A verified code turns sharing on and then reconnects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;

/// <summary>
/// A class responsible for implementing the view-model design pattern
///  using the MVVM approach.
/// </summary>
/// <seealso cref="MicroMvvm.ObservableObject" />
public sealed partial class PublicSpeakerSharingViewModel2 : ObservableObject
{
    /// <summary>
    /// The server is told about the selection first, so a failure there leaves local state
    /// untouched. Local circuit data changes only when newCircuit is given or the flag is set;
    /// otherwise only the selection flags and countryCodeBackup are updated.
    /// </summary>
    private async Task LoadNewCircuit(string circuitID, CircuitSharedTypes circuitSharedType,
        Circuit newCircuit = null, string originalCircuitName = null, bool addToUserScheduleCircuitID = false)
    {
        if (CanManageSharing())
        {
            IsBusy = true;
            try
            {
                await connection.SelectCircuitAsync(circuitID, circuitSharedType, CancellationToken.None);
                // newCircuit takes precedence: when both it and addToUserScheduleCircuitID are
                // supplied, the flag is ignored.
                if (newCircuit is not null)
                {
                    appContext.ApplySelectedCircuit(newCircuit, originalCircuitName, circuitSharedType);

                    await RefreshCongregationsAsync();
                }
                else if (addToUserScheduleCircuitID)
                {
                    appContext.CongregationSchedule.CircuitID = circuitID;

                    await RefreshCongregationsAsync();
                }

                MyCircuitsSelected = true;
                countryCodeBackup = circuitID;

                await SaveUpdatesAsync();

                RaiseAllSharingProperties();

                // The join uses SelectedCircuit as it stands after the refresh and save, and is
                // skipped when none is selected.
                if (SelectedCircuit is not null)
                    await JoinCircuitAsync(SelectedCircuit);
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
            }
            finally
            {
                IsBusy = false;
            }
        }
    }

    /// <summary>
    /// Being async void, callers cannot await it. The dialog result is null when the window is just
    /// closed, and GetValueOrDefault turns that into false, so access is only requested on an
    /// explicit yes.
    /// </summary>
    private async void RequestAuthenticationCode()
    {
        if (CanManageSharing())
            if (new NoticeDialog(appContext.ProgramUI.AreYouSure, string.Empty, string.Empty) {Owner = Application.Current.MainWindow, DataContext = this}.ShowDialog().GetValueOrDefault())
                await SetSharingAccessAsync(true);
    }

    /// <summary>
    /// Does nothing at all, without setting ErrorMessage, unless edit access is held, the
    /// connection is live and a country code is selected.
    /// </summary>
    private async Task GetCircuitsInCountry()
    {
        if (HasPublicSpeakerSharingEditAccess && connection?.IsConnected == true
         && !string.IsNullOrWhiteSpace(SelectedCountryCode))
        {
            try
            {
                List<Circuit> circuits = await connection.GetCircuitDataInSelectedCountry(SelectedCountryCode, CancellationToken.None);

                // Filter the Circuits to only those within the Selected Region Code and copy them
                Circuits = circuits.Where(x => !ShowRegions || x.Region == SelectedRegionCode).Select(CloneCircuit).ToList();

                // Only server circuits with a non-blank name overwrite the matching local entry,
                // so a blank name on the server never erases a local name. Circuits unknown
                // locally are not added to CircuitsList.
                foreach (Circuit circuit in Circuits.Where(a => !string.IsNullOrWhiteSpace(a.Name)))
                {
                    Circuit localCircuit = appContext.CircuitsList.FirstOrDefault(x => x.ID == circuit.ID);
                    if (localCircuit is not null)
                    {
                        localCircuit.Name = circuit.Name;
                        localCircuit.Country = circuit.Country;
                        localCircuit.Region = circuit.Region;
                    }
                }

                RaiseAllSharingProperties();
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
            }
        }
    }

    /// <summary>
    /// The candidate is the circuit whose ID matches the congregation schedule's CircuitID, not the
    /// current selection in the list.
    /// </summary>
    private async void AddCircuitToDatabase()
    {
        if (CanManageSharing())
        {
            // The guards run in order: a missing, empty-number or unnamed circuit; then a circuit
            // that already exists; then the join limit. Each one stops with its own message.
            Circuit circuit = appContext.CircuitsList.FirstOrDefault(x => x.ID == appContext.CongregationSchedule.CircuitID);
            if (circuit is null || circuit.ID == ProgramConstants.EMPTY_CIRCUIT_NUMBER
                                || string.IsNullOrWhiteSpace(circuit.Name))
            {
                new MessageDialog(appContext.ProgramUI.PublicSpeakerSharingCircuitMissing1, string.Empty) {Owner = Application.Current.MainWindow, DataContext = this}.ShowDialog();
                return;
            }

            // A hidden create option is reported with the same "already exists" message as a true
            // duplicate in the loaded Circuits.
            if (!ShowCreateMyCircuit || Circuits.Any(x => x.ID == circuit.ID))
            {
                new MessageDialog(appContext.ProgramUI.PublicSpeakerSharingAlreadyExists, string.Empty) {Owner = Application.Current.MainWindow, DataContext = this}.ShowDialog();
                return;
            }

            // Uses >=, so reaching the limit exactly already counts as full.
            if (MyCircuitsList.Count() >= ProgramConstants.MAX_PUBLIC_SPEAKER_SHARING_JOIN_CIRCUITS)
            {
                new MessageDialog(appContext.ProgramUI.JoinedMaximumCircuits, string.Empty) {Owner = Application.Current.MainWindow, DataContext = this}.ShowDialog();
                return;
            }

            string countryCode = SelectedCountryCode;
            // For "US" the region code is what the postal rules check the name against. The server
            // call below still receives the country and region codes separately.
            if (SelectedCountryCode == "US")
                countryCode = SelectedRegionCode;
            (bool isSuccessful, string countryName, string regionName, string languageName) = PostalCodeRules.ValidatePostalCode(appContext, countryCode, circuit.Name);

            // An invalid name shows the expected name format and returns before anything is sent
            // to the server.
            if (!isSuccessful)
            {
                string content = appContext.ProgramUI.PublicSpeakerSharingConfirmCircuitName2 + Environment.NewLine + Environment.NewLine
                                 + appContext.ProgramUI.PublicSpeakerSharingConfirmCircuitName3 + Environment.NewLine + Environment.NewLine
                                 + appContext.ProgramUI.PublicSpeakerSharingCircuitNameFormat + @":" + Environment.NewLine + StringResolver.GetString(-280767183) + countryName;

                // The language-code line is added only when a region name came back, and it shows
                // countryName and regionName joined.
                if (!string.IsNullOrWhiteSpace(regionName))
                {
                    content += Environment.NewLine + Environment.NewLine + appContext.ProgramUI.PublicSpeakerSharingCircuitNameFormatLanguageCode + ":" + Environment.NewLine + StringResolver.GetString(-280767183) + countryName + regionName;
                }

                content += Environment.NewLine + Environment.NewLine + languageName;
                new TwoLineMessageWindow(appContext.ProgramUI.PublicSpeakerSharingCircuitNameNotValid + "\r\n" + circuit.Name
                                                                          + "\r\n\r\n" + appContext.ProgramUI.CircuitNameExamples,
                    content) {Owner = Application.Current.MainWindow, DataContext = this}.ShowDialog();
                return;
            }

            // Ask user to confirm the region/language group
            string localName = string.Empty;
            // Each line is added only when its name is non-blank, so localName can stay empty and
            // the dialog then shows no format lines.
            if (!string.IsNullOrWhiteSpace(countryName))
            {
                localName += appContext.ProgramUI.PublicSpeakerSharingCircuitNameFormat + ":" + Environment.NewLine + StringResolver.GetString(-280767183) + countryName;
            }

            if (!string.IsNullOrWhiteSpace(regionName))
            {
                localName += Environment.NewLine + appContext.ProgramUI.PublicSpeakerSharingCircuitNameFormatLanguageCode + ":" + Environment.NewLine + StringResolver.GetString(-280767183) + countryName + regionName;
            }

            // Cancelling or closing the confirmation gives false and stops here.
            if (!new MessageDialog3(
                    appContext.ProgramUI.PublicSpeakerSharingConfirmCircuitName2,
                    appContext.ProgramUI.PublicSpeakerSharingConfirmCircuitName3,
                    localName, languageName,
                        Environment.NewLine + appContext.ProgramUI.CircuitName + ":" + circuit.Name,
                appContext.ProgramUI.IsThisCorrect) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
                return;

            IsBusy = true;
            try
            {
                // A null region code is sent as an empty string.
                await connection.AddCircuit(circuit.ID, circuit.Name,
                    SelectedCountryCode, SelectedRegionCode ?? string.Empty, CancellationToken.None);

                MyCircuitsSelected = true;
                countryCodeBackup = circuit.ID;

                await SaveUpdatesAsync();

                // Reloading makes Circuits include the new circuit, so a second attempt stops at
                // the "already exists" guard.
                await GetCircuitsInCountry();
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
            }
            finally
            {
                IsBusy = false;
            }
        }
    }

    /// <summary>
    /// Verification is limited to sharing coordinators, on top of the general sharing permission.
    /// </summary>
    private async void VerifyAuthenticationCode()
    {
        if (!CanManageSharing() || !IsSharingCoordinator)
            return;

        IsBusy = true;
        bool isSuccessful = false;
        try
        {
            CongregationSchedule tempCongregationSchedule = appContext.CongregationSchedule;

            // If this call throws, the key and the enabled flag stay unchanged. queuedRegionText,
            // the timer and the resend counter also keep their values, so the user can retry with
            // another code.
            string encryptionKey = await connection.VerifyAuthenticationCode(queuedRegionText, VerificationCode, CancellationToken.None);
            tempCongregationSchedule.PublicSpeakerSharingAuthenticationKey1 = encryptionKey;
            tempCongregationSchedule = null;
            appContext.CongregationSchedule.PublicSpeakerSharingEnabled = true;

            await RefreshCongregationsAsync();

            isSuccessful = true;
            queuedRegionText = string.Empty;
            // The timer is stopped only on success, after the key is stored and congregations are
            // refreshed.
            pollTimer.Stop();
            ResendVerificationCodeCounter = 0;
            VerificationCode = string.Empty;
            ErrorMessage = string.Empty;
            RaisePropertyChanged(nameof(CanResendVerificationEmail));
            RaisePropertyChanged(nameof(ResendVerificationCodeCounter));
            RaisePropertyChanged(nameof(HasVerificationCode));
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
        }
        finally
        {
            IsBusy = false;
        }

        // ConnectAsync runs after the finally block, so IsBusy is already false, and it is skipped
        // whenever verification failed.
        if (isSuccessful)
            await ConnectAsync();
    }
}
