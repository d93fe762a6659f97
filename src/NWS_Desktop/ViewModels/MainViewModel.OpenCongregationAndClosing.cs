/*
 * This part of the main view model handles two teardown paths: clearing the current congregation
 * after a confirmation dialog, and shutting the application down when the main window closes. Both
 * work through NWSDataObject, and both use Settings.IsNewSharingServer to pick between
 * SharingConnector1 and SharingConnector. Clearing stops sharing and can remove the congregation
 * from the server, clears pending app data, wipes local data and credentials, then shows the
 * getting-started view. Closing may cancel itself for pending app data; otherwise it syncs, saves,
 * sends diagnostics, backs up and exits.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Helpers.BackupRestore.Google;
using NWS_Desktop.Helpers.BackupRestore.OneDrive;
using NWS_Desktop.Messages;
using NWS_Desktop.Models;
using NWS_Desktop.Models.AppModel;
using NWS_Desktop.Models.File;
using NWS_Desktop.Models.SharingWithPreachers;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.AppViews;
using NWS_Desktop.Views.CongregationViews;
using NWS_Desktop.Views.CongregationViews.CongregationSharingView;
using NWS_Desktop.Views.OtherViews;
using NWS_Desktop.Views.PreferencesViews;
using FontAwesome6;
using GongSolutions.Wpf.DragDrop;
using MicroMvvm;
using MimeKit;
using Newtonsoft.Json;
using RandomNameGeneratorLibrary;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CalendarEventArgs = WPF.EventCalendarLibrary.CalendarEventArgs;
using Page = NWS_Desktop.Models.AppModel.Page;
using Task = System.Threading.Tasks.Task;
using EventCalendarData = WPF.EventCalendarLibrary.EventCalendarData;

namespace NWS_Desktop.ViewModels
{
    partial class MainViewModel : ObservableObject
    {
        #region Opening congregation
        /// <summary>
        /// Being async void, callers cannot await it, and an exception after the first await
        /// surfaces on the dispatcher rather than being returned.
        /// </summary>
        public async void OpenCongregation()
        {
            // The dialog gets this view model as its DataContext; AlsoDeleteFromSharing and
            // AlsoDisableNWPApp are read below, after it closes.
            CongregationDeleteView congregationDeleteView = new()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };

            // Only an explicit true result proceeds; false or null leaves all data untouched.
            if (congregationDeleteView.ShowDialog() == true)
            {
                IsProcessingOpenCongregation = true;

                // A null Congregation makes both comparisons false, so sharing teardown is skipped
                // rather than throwing.
                if (NWSDataObject?.Congregation?.CongregationSharingEnabled == true && NWSDataObject?.Congregation?.ExportedForCO == false)
                {
                    if (NWSDataObject.Settings.IsNewSharingServer)
                    {
                        // The status shows Connecting while the steps run: stop sharing,
                        // optionally remove server data, then disconnect, ending at NotConnected.
                        NWSDataObject.SharingConnector1.SharingStatus = SharingStatusTypes.Connecting;
                        CongregationSharingViewModel.StopSharing();

                        if (AlsoDeleteFromSharing)
                            await NWSDataObject.SharingConnector1.RemoveCongregationAndSharedData(NWSDataObject.Congregation.ID);

                        CongregationSharingViewModel.DisconnectCongregation(false);

                        NWSDataObject.SharingConnector1.SharingStatus = SharingStatusTypes.NotConnected;
                    }
                    else
                    {
                        // The same sequence runs on the older connector.
                        NWSDataObject.SharingConnector.SharingStatus = SharingStatusTypes.Connecting;
                        CongregationSharingViewModel.StopSharing();

                        if (AlsoDeleteFromSharing)
                            await NWSDataObject.SharingConnector.RemoveCongregationAndSharedData(NWSDataObject.Congregation.ID);

                        CongregationSharingViewModel.DisconnectCongregation(false);

                        NWSDataObject.SharingConnector.SharingStatus = SharingStatusTypes.NotConnected;
                    }
                }

                // Pending app data is always cleared here; disabling the app depends on the user's
                // choice.
                if (NWSDataObject?.CongregationApp.AppEnabled == true && NWSDataObject?.Congregation?.ExportedForCO == false)
                {
                    NWSDataObject.ClearAppDataToSend(AppDataToSendTypes.All);

                    if (AlsoDisableNWPApp)
                        await AppViewModel.DisableApp();
                }

                await NWSDataObject.ClearCurrentDataAsync(true);

                // Identity and keys are reset after the data clear, so the next congregation
                // starts without the previous access; TransferKey and AuthenticationKey share one
                // chained assignment.
                NWSDataObject.Settings.SharedPersonID = 0;
                NWSDataObject.Settings.JWSchedulerAccountPassword = "";
                NWSDataObject.Settings.CongregationPIN = "";
                NWSDataObject.Settings.TransferKey = NWSDataObject.Settings.AuthenticationKey = "";
                NWSDataObject.UpdateUserAccess(new UserAccess());
                NWSDataObject.DataTimestamps.ResetAll();

                // Runs after the reset so it picks up the emptied user access.
                MeViewModel.SetMe();

                // A fixed five-second pause keeps the processing state visible before the view
                // switches.
                await Task.Delay(5000);

                IsProcessingOpenCongregation = false;

                SelectedViewModel = GettingStartedViewModel;
            }
        }
        #endregion

        #region Closing window
        /// <summary>
        /// e.Cancel only counts if set before the first await, as it is on the cancel path; past
        /// that point closing continues, and Shutdown is called explicitly at the end.
        /// </summary>
        private async void OnClosingWindow(CancelEventArgs e)
        {
            // The chain short-circuits, so the pending-data dialog appears only when every earlier
            // condition holds; _autoClose skips it.
            if (!_autoClose && NWSDataObject?.CongregationApp.AppEnabled == true && NWSDataObject.HasAppDataToSend &&
                    NWSDataObject?.Congregation?.ExportedForCO == false &&
                new AppDataPendingView() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
            {
                e.Cancel = true;
                return;
            }

            // The closing window is modeless; the short delay lets it render before the work
            // starts.
            new ClosingView() { DataContext = this }.Show();

            await Task.Delay(100);

            if (NWSDataObject?.Congregation?.CongregationSharingEnabled == true
                && HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID) && NWSDataObject.HasSharedDataToSend)
            {
                // If the new-server flag is set but SharingConnector1 is not connected, the else
                // branch still checks the older connector.
                if (NWSDataObject.Settings.IsNewSharingServer && NWSDataObject.SharingConnector1.SharingStatus == SharingStatusTypes.Connected)
                {
                    ClosingViewMessage = NWSDataObject.ProgramUI.ClosingViewMessageSyncingSharedData;

                    await NWSDataObject.SharingConnector1.SyncAllSharedData(NWSDataObject.Congregation.ID, null, null);

                    await Task.Delay(500);
                }
                else if (NWSDataObject.SharingConnector.SharingStatus == SharingStatusTypes.Connected)
                {
                    ClosingViewMessage = NWSDataObject.ProgramUI.ClosingViewMessageSyncingSharedData;

                    await NWSDataObject.SharingConnector.SyncSharedData(NWSDataObject.Congregation.ID, null);

                    await Task.Delay(500);
                }
            }

            ClosingViewMessage = NWSDataObject.ProgramUI.ClosingViewMessageSavingAllData;

            await NWSDataObject.SaveNow();

            await NWSDataObject.SendDiagnostics();

            if (HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID))
            {
                ClosingViewMessage = NWSDataObject.ProgramUI.ClosingViewMessageCreatingAutomaticBackup;

                // The backup runs on the thread pool so the closing window stays responsive.
                await Task.Run(() => { FileWriter.WriteAutomaticBackup(false); });
            }

            await Task.Delay(300);

            Application.Current.Shutdown();
        }
        #endregion

    }
}
