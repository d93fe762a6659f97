/*
 * Provides the predicates that filter territories, addresses, apartments, labels, categories,
 * areas, people and assignments against the view model's current selection, plus dialog helpers, a
 * map upload routine and a holder for dashboard figures. The predicates read SelectedTerritory,
 * SelectedTerritoryAddress and the other selection properties each time they run, so a filter's
 * result follows whatever is selected at that moment, and the relevant selection must be set
 * before filtering. The upload sets a busy flag, calls the sharing connector, stores the returned
 * download URL only on success, and in every case clears the flag and raises territory property
 * notifications.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows;

namespace PublicSpeakerSharing
{
    internal sealed partial class TerritoryAssignmentViewModel : ObservableObject
    {
        /// <summary>
        /// Makes the same call as GetLastCompletionDate_Fast, so both return the same value for the
        /// same territory.
        /// </summary>
        private DateTime? GetLastCompletionDate(Territory territory)
        {
            return appContext.GetCurrentTerritoryCheckoutDate(territory.ID, true);
        }

        private DateTime? GetLastCompletionDate_Fast(Territory territory)
        {
            return appContext.GetCurrentTerritoryCheckoutDate(territory.ID, true);
        }

        /// <summary>
        /// Builds a tuple of the territory, a group code, a completion date and a coverage percent;
        /// a checked-out territory gets code 1 with its coverage, or code 2 when coverage is
        /// negative, and an idle territory gets code 0 with its latest completion date, or code 2
        /// when it has none.
        /// </summary>
        private (Territory, int, DateTime?, int?) GetTerritorySelection(Territory territory)
        {
            DateTime? checkedOutDate = appContext.GetCurrentTerritoryCheckoutDate(territory.ID, true);

            if (checkedOutDate.HasValue)
            {
                int coveragePercent = HelperMethods.GetTerritoryCoveragePercent(appContext, territory.ID);
                int? coverage = null;

                // A negative percent is treated as unknown, so coverage stays null and the group
                // code becomes 2.
                if (coveragePercent >= 0)
                {
                    coverage = coveragePercent;
                }

                // A checked-out territory carries no completion date in the tuple, only coverage.
                return (territory, coveragePercent >= 0 ? 1 : 2, null, coverage);
            }

            DateTime? completionDate = appContext.GetLatestTerritoryCompleteDate(territory.ID);
            DateTime? lastCompleted = territory.HistoricalLastCompleted;
            DateTime? latestCompletedDate = null;

            // Picks the later of the recorded and historical completion dates; on equal values the
            // historical one is kept because the comparison is strict, and when only one exists it
            // is used as is.
            if (completionDate.HasValue && lastCompleted.HasValue)
            {
                latestCompletedDate = completionDate.Value > lastCompleted.Value ? completionDate : lastCompleted;
            }
            else if (completionDate.HasValue)
            {
                latestCompletedDate = completionDate;
            }
            else if (lastCompleted.HasValue)
            {
                latestCompletedDate = lastCompleted;
            }

            // Code 0 means some completion date was found and 2 means none, so a territory never
            // completed lands in the same group as a checked-out one with unknown coverage.
            return (territory, latestCompletedDate.HasValue ? 0 : 2, latestCompletedDate, null);
        }

        private bool DoesTerritoryMatchCategory(Territory territory)
        {
            // A category ID of -1 on the move-address selection acts as a wildcard that lets every
            // territory through.
            return (territory.CategoryID == SelectedTerritoryCategoryMoveAddress.ID || SelectedTerritoryCategoryMoveAddress.ID == -1);
        }

        private bool DoesTerritoryAddressMatchCurrentTerritory(TerritoryAddress territoryAddress)
        {
            return territoryAddress.TerritoryID == SelectedTerritory.ID;
        }

        private bool DoesTerritoryLabelMatchCurrentTerritory(TerritoryLabel territoryLabel)
        {
            return territoryLabel.TerritoryID == SelectedTerritory.ID;
        }

        private bool DoesTerritoryMatchSelectedCategory(TerritoryCategory territoryCategory)
        {
            return territoryCategory.ID == SelectedTerritory.CategoryID;
        }

        private bool DoesTerritoryMatchSelectedAddress(Territory territory)
        {
            return territory.ID == SelectedTerritoryAddress.TerritoryID;
        }

        private bool IsTerritoryAddressSelectedInCurrentTerritory(TerritoryAddress territoryAddress)
        {
            // Requires both membership in the selected territory and the address's own IsSelected
            // flag.
            return territoryAddress.TerritoryID == SelectedTerritory.ID && territoryAddress.IsSelected;
        }

        private void ClearSelectedAddressPerson()
        {
            if (SelectedTerritoryAddress != null)
            {
                // PersonID 0 is the cleared state, which is what CanExecuteClearButton checks to
                // disable the button afterwards.
                SelectedTerritoryAddress.PersonID = 0;
            }
        }

        private bool CanExecuteClearButton()
        {
            return SelectedTerritoryAddress != null && SelectedTerritoryAddress.PersonID != 0;
        }

        private void ClearSelectedApartmentPerson()
        {
            if (SelectedTerritoryAddressApartment != null)
            {
                SelectedTerritoryAddressApartment.PersonID = 0;
            }
        }

        /// <summary>
        /// Enablement depends on DateLastHome having a value, not on the apartment's PersonID.
        /// </summary>
        private bool CanExecuteClear2Button()
        {
            return SelectedTerritoryAddressApartment != null && SelectedTerritoryAddressApartment.DateLastHome.HasValue;
        }

        /// <summary>
        /// Overloads for TerritoryAddress and TerritoryAddressApartment; the compiler picks one by
        /// the argument's static type.
        /// </summary>
        private bool DoesTerritoryApartmentMatchCurrentTerritory(TerritoryAddress territoryAddress)
        {
            return territoryAddress.TerritoryID == SelectedTerritory.ID;
        }

        private bool DoesTerritoryApartmentMatchCurrentTerritory(TerritoryAddressApartment territoryAddress)
        {
            return territoryAddress.TerritoryID == SelectedTerritory.ID;
        }

        private bool DoesTerritoryApartmentLabelMatchCurrentTerritory(TerritoryAddressApartment territoryAddress)
        {
            return territoryAddress.TerritoryID == SelectedTerritory.ID;
        }

        private bool DoesTerritoryApartmentLabelMatchSelectedTerritoryAddress(TerritoryAddressApartment territoryAddressApartment)
        {
            // Matches by the apartment's parent address ID against the selected address, not by
            // territory, and also requires IsSelected.
            return territoryAddressApartment.TerritoryAddressID == SelectedTerritoryAddress.ID && territoryAddressApartment.IsSelected;
        }

        private bool IsAddressInSelectedTerritory(TerritoryAddress territoryAddress)
        {
            return territoryAddress.TerritoryID == SelectedTerritory.ID;
        }

        private bool DoesTerritoryAddressMatchCurrentTerritory(TerritoryAddressApartment territoryAddress)
        {
            return territoryAddress.TerritoryID == SelectedTerritory.ID;
        }

        private void ShowCannotOpenFileMessage()
        {
            // The two detail arguments are passed as empty strings, so only the headline text is
            // shown.
            new ErrorDetailsWindow(appContext.ProgramUI.ComputerCannotOpenFile, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
        }

        private void ShowTerritoryCreatedMessage()
        {
            // The message joins the new territory's display number, a resolved resource string and
            // the localized Created text.
            new MessageDialog2(string.Concat(NewConvertTerritory.DisplayNumber, StringResolver.GetString(-280913476), appContext.ProgramUI.Created)) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
        }

        private void ShowCannotCreateTerritoryMessage()
        {
            new MessageDialog2(appContext.ProgramUI.TerritoryCannotCreateTerritory) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
        }

        private bool DoesCategoryMatchSelectedTerritory(TerritoryCategory territoryCategory)
        {
            return territoryCategory.ID == SelectedTerritory.CategoryID;
        }

        private bool DoesTerritoryMatchSelectedArea(TerritoryArea territoryArea)
        {
            return territoryArea.ID == SelectedTerritory.AreaID;
        }

        private bool IsAddressOfSelectedTerritory(TerritoryAddress territoryAddress)
        {
            return territoryAddress.TerritoryID == SelectedTerritory.ID;
        }

        private bool DoesTerritoryAddressMatchCurrentTerritoryAndConvertType(TerritoryAddress territoryAddress)
        {
            // Status is stored as an int and cast to AddressVisitStatuses; a C# enum cast accepts
            // any int, so values outside the enum still reach IsConvertTypeMatch.
            return territoryAddress.TerritoryID == SelectedTerritory.ID && IsConvertTypeMatch((AddressVisitStatuses)territoryAddress.Status);
        }

        private bool DoesTerritoryAddressMatchCurrentTerritoryAndConvertType(TerritoryAddressApartment territoryAddress)
        {
            return territoryAddress.TerritoryID == SelectedTerritory.ID && IsConvertTypeMatch((AddressVisitStatuses)territoryAddress.Status);
        }

        private bool DoesPersonMatchesDefaultTerritoryAssignment(Person a)
        {
            // Delegates to MatchesPersonIDOrID, so the default assignment's publisher ID may match
            // either of the person's two identifiers.
            return a.MatchesPersonIDOrID(DefaultTerritoryAssignment.AssignedPublisherID);
        }

        private bool DoesTerritoryAssignmentMatchDefaultPublisherAssignedAndNotCompleted(TerritoryAssignment territoryAssignment)
        {
            // An assignment counts as open for the default publisher only when it has an assigned
            // date and no completed date.
            return territoryAssignment.AssignedPublisherID == DefaultTerritoryAssignment.AssignedPublisherID
                 && territoryAssignment.DateAssigned.HasValue && !territoryAssignment.DateCompleted.HasValue;
        }

        private bool DoesTerritoryAddressMatchCurrentTerritoryAndIsReturnedOrReal(TerritoryAddress territoryAddress)
        {
            // Only status values 1 and 2 pass, on top of the territory match.
            return territoryAddress.TerritoryID == SelectedTerritory.ID && (territoryAddress.Status == 2 || territoryAddress.Status == 1);
        }

        private bool DoesTerritoryAddressMatchCurrentTerritoryAndIsReturnedOrReal(TerritoryAddressApartment territoryAddress)
        {
            return territoryAddress.TerritoryID == SelectedTerritory.ID && (territoryAddress.Status == 2 || territoryAddress.Status == 1);
        }

        private bool DoesApartmentMatchCurrentTerritoryAndIsReturnedOrReal(TerritoryAddressApartment territoryAddress)
        {
            return territoryAddress.TerritoryID == SelectedTerritory.ID && (territoryAddress.Status == 2 || territoryAddress.Status == 1);
        }

        private void CongregationNotEnabled()
        {
            // Shows the same message as ShowCongregationSharingNotEnabled.
            new MessageDialog2(appContext.ProgramUI.CongregationSharingNotEnabled) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
        }

        private void ShowCongregationSharingNotEnabled()
        {
            new MessageDialog2(appContext.ProgramUI.CongregationSharingNotEnabled) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
        }

        /// <summary>
        /// Being async void, callers cannot await it; the flag stays true for seconds × 1000
        /// milliseconds, for example 3 gives 3000 ms, and each call clears the flag when its own
        /// delay ends regardless of other calls.
        /// </summary>
        internal async void ShowMapLoadingFor(int seconds)
        {
            IsMapLoading = true;
            await Task.Delay(seconds * 1000);
            IsMapLoading = false;
        }

        private async Task<bool> UploadTerritoryMapAsync(Territory territory)
        {
            // Set before the try so the finally block is guaranteed to reset it.
            MapUploadingDownloading = true;

            // Uploads the file at the maps folder path joined with MapFileName and stores it under
            // MapFileName, getting back an error text and a download URL.
            try
            {
                (string error, string downloadUrl) = await appContext.SharingConnector1.UploadFile(DataTypes.Territory, string.Concat(ProgramConstants.MAPS_FOLDER, territory.MapFileName), territory.MapFileName);

                // A blank download URL counts as failure even when no error text came back.
                if (!string.IsNullOrWhiteSpace(error) || string.IsNullOrWhiteSpace(downloadUrl))
                {
                    DiagnosticLogger.WriteErrorLog(string.Concat(StringResolver.GetString(-280708128), error), null, StringResolver.GetString(-280708099), false);
                    ShowMapUploadFailedMessage(error);
                    return false;
                }

                // Only the in-memory territory is updated here; nothing in this method persists
                // the URL.
                territory.MapDownloadURL = downloadUrl;
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions are logged with their full text, shown to the user and turned into a
                // false result instead of being rethrown.
                DiagnosticLogger.WriteErrorLog(string.Concat(StringResolver.GetString(-280708150), ex.ToString()), ex, StringResolver.GetString(-280708099), false);
                ShowMapUploadFailedMessage(ex.ToString());
                return false;
            }
            finally
            {
                // Runs on success, failure and exception alike, so the busy flag and bound
                // territory properties are always refreshed.
                MapUploadingDownloading = false;
                RaiseAllTerritoryProperties();
            }
        }

        private void ShowMapUploadFailedMessage(string error)
        {
            string details = string.Concat(appContext.ProgramUI.TechnicalDetails, Environment.NewLine, Environment.NewLine, error);

            // Exception.ToString() starts with the full type name, so network exceptions caught
            // above contain these names and get a retry prompt prepended; a null error makes both
            // checks false.
            if (error?.Contains(typeof(HttpRequestException).FullName) == true || error?.Contains(typeof(SocketException).FullName) == true)
            {
                details = string.Concat(appContext.ProgramUI.PleaseTryAgain, Environment.NewLine, Environment.NewLine, details);
            }

            new MessageWindow2(appContext.ProgramUI.UploadFailedPleaseTryAgain, details) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
        }

        private void SaveSelectedTerritory()
        {
            // Hands the selected territory to the app context with the flag set to false.
            appContext.AddTerritoryFromList(SelectedTerritory, false);
        }

        /// <summary>
        /// Plain property bag for dashboard figures: counts are ints, percentages and averages
        /// arrive as preformatted strings, and charts are int-keyed dictionaries or ColorOption
        /// lists; nothing in this file fills it.
        /// </summary>
        private sealed class DashboardSnapshot
        {
            public int TotalCountForPeriod { get; set; }

            public int AssignedCountForPeriod { get; set; }

            public int WorkedCountForPeriod { get; set; }

            public int AvailableCountForPeriod { get; set; }

            public string WorkedPercentageForPeriod { get; set; }

            public int OverdueCountForPeriod { get; set; }

            public int NotWorkedCountForPeriod { get; set; }

            public string AverageOutDaysText { get; set; }

            public string AverageDaysPerCompletion { get; set; }

            /// <summary>
            /// The three dictionaries map an int key to display text for the chart entries.
            /// </summary>
            public Dictionary<int, string> ChartMostDormant { get; set; }

            public Dictionary<int, string> ChartMostActive { get; set; }

            public Dictionary<int, string> MostActiveOrDormantTimeTerritories { get; set; }

            /// <summary>
            /// Status distribution and per-month completions are held as ColorOption lists, one
            /// entry per chart item.
            /// </summary>
            public List<ColorOption> ChartStatusDistribution { get; set; }

            public List<ColorOption> ChartCompletionsPerMonth { get; set; }
        }
    }
}
