/*
 * Downloads a territory's map through the sharing connector, and lets the user pick and upload a
 * new map once sharing is enabled and connected. A MapUploadingDownloading flag keeps downloads
 * from overlapping, and territory properties are raised again after each transfer so bindings
 * refresh. Failures are logged and shown in a modal error window owned by the main window.
 * IsMapLoading is cleared on every exit from the update check.
 */
using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;

namespace PublicSpeakerSharing {
    internal sealed partial class TerritoryAssignmentViewModel : ObservableObject {
        public async Task BeginMapUploadingDownloading(Territory ter)
        {
            // A second call while a transfer is running returns at once, with no error and no
            // dialog.
            if (MapUploadingDownloading)
                return;

            MapUploadingDownloading = true;

            ValueTuple<bool, string> resultShareResult;
            try
            {
                resultShareResult = await appContext.SharingConnector1.DownloadFile(DataTypes.Territory, ter.MapDownloadURL, ProgramConstants.MAPS_FOLDER, ter.MapFileName);
            }
            finally
            {
                MapUploadingDownloading = false;
                RaiseAllTerritoryProperties();
            }

            // Item1 false marks a failed download, and Item2 carries the message that is both
            // logged and shown.
            if (!resultShareResult.Item1)
            {
                DiagnosticLogger.WriteErrorLog(string.Concat(ResourceStrings.GetString(-280708174), resultShareResult.Item2),
                    null, ResourceStrings.GetString(-280708215), false);

                new TwoLineMessageWindow(appContext.ProgramUI.Error, resultShareResult.Item2)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog();
            }
        }

        /// <summary>
        /// Because this is async void, a caller cannot await it, so the catch blocks below handle
        /// its exceptions.
        /// </summary>
        public async void CheckForMapUpdates()
        {
            try
            {
                // With sharing disabled, the local map image opens through the command on the UI
                // dispatcher and nothing is uploaded.
                if (!appContext.Congregation.CongregationSharingEnabled)
                {
                    Application.Current.Dispatcher.Invoke(() => OpenMapImage.Execute(null));
                    return;
                }

                // When the connector is not connected, the user is told and the map window never
                // opens.
                if (appContext.SharingConnector1.SharingStatus != SharingStatusTypes.Connected)
                {
                    DiagnosticLogger.WriteErrorLog(ResourceStrings.GetString(-280708763), null, ResourceStrings.GetString(-280709075), false);

                    new MessageDialog(appContext.ProgramUI.CongregationSharingDidNotConnect, string.Empty)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    }.ShowDialog();

                    return;
                }

                bool? result =
                     new TerritoryMapWindow()
                     {
                         Owner = Application.Current.MainWindow,
                         DataContext = this
                     }.ShowDialog();

                // A null result, when the window closes without setting one, counts the same as
                // false and cancels.
                if (!result.GetValueOrDefault())
                    return;

                ShowMapLoadingFor(3);
                // Gives the map loading a second before the upload runs.
                await Task.Delay(1000);

                bool fileExists = await UploadTerritoryMapAsync(SelectedTerritory);

                // A false result from the upload makes the territory properties be raised again.
                if (!fileExists)
                    RaiseAllTerritoryProperties();
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                DiagnosticLogger.WriteErrorLog(ResourceStrings.GetString(-280709119) + ex.ToString(), ex, ResourceStrings.GetString(-280709075), false);

                new TwoLineMessageWindow(appContext.ProgramUI.Error, ex.Message)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog();
            }
            catch (Exception ex)
            {
                DiagnosticLogger.WriteErrorLog(ResourceStrings.GetString(-280709119) + ex.ToString(), ex, ResourceStrings.GetString(-280709075), false);

                new TwoLineMessageWindow(appContext.ProgramUI.Error, ex.Message)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog();
            }
            finally
            {
                // This also runs after the early returns above.
                IsMapLoading = false;
            }
        }


    }
}
