/*
 * Exports a territory's addresses to PDF filtered by visit status, loads dashboard statistics,
 * batches map refresh requests, and geocodes a single address to set its coordinates. The export
 * and the dashboard load both set the shared IsLoading flag around their background work, but only
 * the dashboard load checks it first. Slow work runs through Task.Run, and the awaits resume on
 * the calling context, where the bound properties are set and dialogs are shown. Map refreshes
 * share the cancelTokenSource field, so only the most recent request within the delay window
 * reaches RefreshTerritoryCategoryLayers.
 */
using MicroMvvm;
using Microsoft.Win32;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using ThinkGeo.Core;

namespace PublicSpeakerSharing
{
    internal sealed partial class TerritoryAssignmentViewModel : ObservableObject
    {
        private async void DoUpdateLoad()
        {
            // The status flags are read only after NoticeDialog2 closes with a true result;
            // cancelling it ends the export with no file.
            if (new NoticeDialog2() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() != true)
                return;

            // With no status selected there is nothing to export, so the method returns without
            // opening a save dialog.
            if (!ConvertTypeAvailable && !ConvertTypeAtHome && !ConvertTypeNotHome && !ConvertTypeDoNotCall && !ConvertTypeCustom1 && !ConvertTypeCustom2 && !ConvertTypeCustom3)
                return;

            var types = new List<AddressVisitStatuses>();
            // The suggested file name starts with the territory label, display number and
            // addresses label, each followed by the string resolved for that key. Each selected
            // status then adds its label and the same string.
            string defaultFilename = appContext.CongregationLanguageUI.Territory + StringResolver.GetString(-280913476) + SelectedTerritory.DisplayNumber + StringResolver.GetString(-280913476) + appContext.CongregationLanguageUI.TerritoryAddresses + StringResolver.GetString(-280913476);
            if (ConvertTypeAvailable)
            {
                defaultFilename += appContext.CongregationLanguageUI.Available + StringResolver.GetString(-280913476);
                // The types list grows in a fixed order, from Available through Custom3, no matter
                // which flags were set first.
                types.Add(AddressVisitStatuses.Available);
            }
            if (ConvertTypeAtHome)
            {
                defaultFilename += appContext.CongregationLanguageUI.AtHome + StringResolver.GetString(-280913476);
                types.Add(AddressVisitStatuses.Home);
            }
            if (ConvertTypeNotHome)
            {
                defaultFilename += appContext.CongregationLanguageUI.NotHome + StringResolver.GetString(-280913476);
                types.Add(AddressVisitStatuses.NotHome);
            }
            if (ConvertTypeDoNotCall)
            {
                defaultFilename += appContext.CongregationLanguageUI.DoNotCall + StringResolver.GetString(-280913476);
                types.Add(AddressVisitStatuses.DoNotCall);
            }
            if (ConvertTypeCustom1)
            {
                defaultFilename += appContext.CongregationTerritory.AppTerritoryMapCustom1ButtonText + StringResolver.GetString(-280913476);
                types.Add(AddressVisitStatuses.Custom1);
            }
            if (ConvertTypeCustom2)
            {
                defaultFilename += appContext.CongregationTerritory.AppTerritoryMapCustom2ButtonText + StringResolver.GetString(-280913476);
                types.Add(AddressVisitStatuses.Custom2);
            }
            if (ConvertTypeCustom3)
            {
                defaultFilename += appContext.CongregationTerritory.AppTerritoryMapCustom3ButtonText + StringResolver.GetString(-280913476);
                types.Add(AddressVisitStatuses.Custom3);
            }

            if (ShowAddressLanguage)
            {
                // ElementAtOrDefault yields null for an index out of range, and the
                // null-conditional then adds nothing to the name.
                defaultFilename += appContext.TerritoryAddressLanguages.ElementAtOrDefault(SelectedLanguageIndex)?.Name;
            }
            // Trim strips any leading or trailing whitespace left by the appended pieces before
            // the name is offered in the dialog.
            defaultFilename = defaultFilename.Trim();
            var saveFileDialog = new SaveFileDialog() { FileName = defaultFilename, DefaultExt = ".pdf", Filter = "PDF file (.pdf)|*.pdf" };
            if (saveFileDialog.ShowDialog() != true)
                return;

            // IsLoading is not checked here, so an export can start while the dashboard is loading
            // and clear the flag before that load ends.
            IsLoading = true;

            // Run conversion in the background
            var result = await Task.Run(() =>
            {
                try
                {
                    var addresses = appContext.TerritoryAddressesList;
                    var conver = new ConvertToPDF(appContext);
                    // A TerritoryMapProvider setting of 6 passes false and the offline tile
                    // options; any other value passes true and null options.
                    return conver.ConvertToPdf(types, addresses, SelectedTerritory, saveFileDialog.FileName, NWS_Desktop.Properties.Settings.Default.TerritoryMapProvider != 6, NWS_Desktop.Properties.Settings.Default.TerritoryMapProvider == 6
                        ? NWS_Desktop.Properties.Settings.Default.OfflineTerritoryMapTileOptions : null, new byte[0], ShowAddressLanguage, appContext.TerritoryAddressLanguages, SelectedLanguageIndex);
                }
                catch (Exception ex)
                {
                    global::DiagnosticLogger.WriteErrorLog(ex.Message, ex, "AdminHubViewModel.DoUpdateLoad.BackgroundTask", false);
                    // An empty result marks a failed conversion; the error is already logged, so
                    // the caller only gives a sound.
                    return string.Empty;
                }
            });

            IsLoading = false;

            if (string.IsNullOrWhiteSpace(result))
            {
                // A blank or whitespace path from the converter counts as failure, so the asterisk
                // sound plays and no success dialog appears.
                Application.Current.Dispatcher.Invoke(System.Media.SystemSounds.Asterisk.Play);
            }
            else
            {
                // On success the user is asked whether to open the saved PDF now; any answer but
                // true leaves the file closed.
                var result2 = new MessageDialog4(appContext.ProgramUI.SavedSuccessfully, appContext.ProgramUI.OpenNow, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                if (result2 == true)
                {
                    Process process = new Process();
                    process.StartInfo.FileName = saveFileDialog.FileName;
                    process.StartInfo.Verb = string.Empty; // clears "Run as..." from context menu
                    try
                    {
                        process.Start();
                    }
                    catch (Exception)
                    {
                        // If the PDF cannot be started directly, the folder that holds it is
                        // opened through the shell instead.
                        Application.Current.Dispatcher.Invoke(() => Process.Start(new ProcessStartInfo(System.IO.Path.GetDirectoryName(saveFileDialog.FileName)) { UseShellExecute = true }));
                    }
                }
            }
        }

        internal async void DoLoadDashboardData()
        {
            // Returning while IsLoading is set stops overlapping dashboard loads, and also any
            // load that starts while an export is running.
            if (IsLoading)
                return;

            IsLoading = true;
            try
            {
                await Task.Yield(); // Wait for other data to load first

                // BuildDashboardData runs on the thread pool; the property sets below run after
                // the await resumes on the calling context.
                DashboardSnapshot task = await Task.Run(() => BuildDashboardData());

                DashboardTotalTerritoriesCount = task.TotalCountForPeriod;
                DashboardAssignedTerritoriesCount = task.AssignedCountForPeriod;
                DashboardUnassignedTerritoriesCount = task.AvailableCountForPeriod;
                DashboardCompletedTerritoriesCount = task.WorkedCountForPeriod;
                DashboardCompletedTerritoriesText = task.WorkedPercentageForPeriod;
                DashboardCurrentlyBeingWorkedTerritoriesCount = task.NotWorkedCountForPeriod;
                DashboardNotWorkedTerritoriesCount = task.OverdueCountForPeriod;
                AverageTimeToCompleteTerritoryText = task.AverageOutDaysText;
                EstimatedTimeToCompleteTerritoryText = task.AverageDaysPerCompletion;

                NextToAssignTerritories = task.ChartMostDormant;
                RecentlyCompletedTerritories = task.ChartMostActive;
                OverdueTerritories = task.MostActiveOrDormantTimeTerritories;
                // Each chart gets a new collection wrapped around the snapshot's items, so
                // bindings see one replacement rather than item-by-item changes.
                OverviewChartData = new ObservableCollection<ColorOption>(task.ChartStatusDistribution);
                CompletedPerMonthChartData = new ObservableCollection<ColorOption>(task.ChartCompletionsPerMonth);
            }
            catch (Exception ex)
            {
                // The full exception text is logged and then shown in a dialog, but a failed load
                // leaves the earlier dashboard values as they were.
                global::DiagnosticLogger.WriteErrorLog(StringResolver.GetString(-280708307) + ex?.ToString(), null, StringResolver.GetString(-280708341), false);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    new MessageDialog(ex.ToString(), string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                });
            }
            finally
            {
                // Clearing IsLoading in finally means a failed load does not block later loads.
                IsLoading = false;
            }
        }

        /// <summary>
        /// Each call cancels any pending request and waits 1.5 seconds. For example, three saves
        /// 0.5 seconds apart cancel the first two waits, so the map refreshes once, 1.5 seconds
        /// after the third save.
        /// </summary>
        private async void QueueTerritoryRefreshResults()
        {
            //Only inform map when last saved item has completed, so that we don't needlessly refresh the map more than once
            cancelTokenSource?.Cancel();
            var cancellationTokenSource = new CancellationTokenSource();
            cancelTokenSource = cancellationTokenSource;

            try
            {
                await Task.Delay(1500, cancellationTokenSource.Token);
                // The reference check skips the refresh if a newer call replaced the field after
                // this delay finished.
                if (ReferenceEquals(cancelTokenSource, cancellationTokenSource))
                {
                    RefreshTerritoryCategoryLayers?.Invoke();
                }
            }
            catch (TaskCanceledException)
            {
                //Queuing up another refresh
            }
            finally
            {
                // Only the call whose source is still current clears the field. An older call
                // disposes just its own source and leaves the newer one in place.
                if (ReferenceEquals(cancelTokenSource, cancellationTokenSource))
                {
                    cancelTokenSource.Dispose();
                    cancelTokenSource = null;
                }
                else
                {
                    cancellationTokenSource.Dispose();
                }
            }
        }

        private async Task SearchAddress(TerritoryAddress TerritoryAddress, bool useKeyboardInput)
        {
            if (TerritoryAddress == null)
                return;

            string address = string.Empty;
            // The street number goes into the query only when it parses to a value above zero.
            int streetNumber = HelperMethods.GetAddressNumberAsInt(TerritoryAddress.Number, true);

            if (streetNumber > 0)
                address += streetNumber + StringResolver.GetString(-280913476);
            // Blank parts are skipped. Number 12, Street "Main St", Suburb "Springfield" and a
            // blank state give "12", the resolved string, then "Main St, Springfield, ".
            if (!string.IsNullOrWhiteSpace(TerritoryAddress.Street))
                address += TerritoryAddress.Street + ", ";
            if (!string.IsNullOrWhiteSpace(TerritoryAddress.Suburb))
                address += TerritoryAddress.Suburb + ", ";
            if (!string.IsNullOrWhiteSpace(TerritoryAddress.PostalCode))
                address += TerritoryAddress.PostalCode + ", ";
            if (!string.IsNullOrWhiteSpace(TerritoryAddress.State))
                address += TerritoryAddress.State;

            // Trim and then TrimEnd(',') remove the ", " left when the state is blank, so the
            // example above becomes "…Main St, Springfield".
            address = address.Trim().TrimEnd(',');
            var (AddressFound, closestAddress, pointShape) = await HelperMethods.PerformForwardGeocodingQueryAsync(appContext, address);

            // A non-empty AddressFound means no exact point. A mouse-driven search shows the
            // suggestion dialog, and the coordinates stay unchanged.
            if (!string.IsNullOrWhiteSpace(AddressFound))
            {
                if (useKeyboardInput == false)
                    ShowLocateAddressDialog(AddressFound, closestAddress);
                return;
            }

            // With no point and no suggestion, a mouse-driven search hands off to RunOnUiThread; a
            // keyboard search just stops.
            if (pointShape == null)
            {
                if (useKeyboardInput == false)
                    RunOnUiThread();
                return;
            }

            // Keyboard searches skip the boundary check and the confirmation and go straight to
            // storing coordinates.
            if (useKeyboardInput == false)
            {
                Territory territory = appContext.TerritoriesList.FirstOrDefault(t => t.ID == TerritoryAddress.TerritoryID);
                bool isWithinTerritory = false;
                // Containment is tested only for a territory with a polygon that passes
                // validation. In every other case isWithinTerritory stays false, so the user must
                // confirm the location.
                if (territory != null && !string.IsNullOrWhiteSpace(territory.MapPolygon) && HelperMethods.ValidateTerritoryBoundary(territory).Item1)
                {
                    try
                    {
                        isWithinTerritory = pointShape.IsWithin(new Feature(territory.MapPolygon, territory.ID.ToString()));
                    }
                    catch (Exception ex)
                    {
                        // A failed containment test is logged and treated as outside the
                        // territory, which leads to the confirmation prompt.
                        global::DiagnosticLogger.WriteErrorLog(StringResolver.GetString(-280709091) + Environment.NewLine + ex?.ToString(), null, StringResolver.GetString(-280709034), false);
                    }
                }
                if (!isWithinTerritory && !ConfirmLocationOutsideTerritory())
                    return;
            }

            // The geocoded point is converted to geographic coordinates: Y is stored as latitude
            // and X as longitude.
            PointShape geographicPoint = HelperMethods.ConvertPointToGeographic(pointShape);
            if (geographicPoint != null)
            {
                TerritoryAddress.Latitude = geographicPoint.Y;
                TerritoryAddress.Longitude = geographicPoint.X;
                // The map callback gets the point as the geocoder returned it, not the converted
                // geographic point.
                ShowLocatedAddressOnMap?.Invoke(TerritoryAddress, pointShape);
            }
        }
    }
}
