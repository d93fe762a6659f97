/*
 * Cleans up territory and territory-address records held by a CongregationDataViewModel and
 * returns a text log of every change made. Each method wraps its work in a diagnostic operation
 * that is disposed in a finally block, walks the relevant lists, repairs or clears fields that
 * fail its checks, and appends one line per change to a report string. Both methods end the same
 * way: they raise the master timestamp to the newest of three numbered timestamps and schedule a
 * sync when it moves. An empty string comes back when nothing was changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using NWS_Desktop.Models;

internal static partial class ExpiryRecordUpdater {
    /// <summary>
    /// Builds the territory clean-up report while mutating territories in place; the order of the
    /// passes matters, because the self-assignment pass reads the assignments that the earlier
    /// passes may have closed.
    /// </summary>
    private static string BuildTerritoryReport(CongregationDataViewModel data) {
        const string operationName = "MigrateTerritoryMasterData";
        var operation = NWS_Desktop.Helpers.DiagnosticLogHelper.BeginOperation(operationName);
        try {
            var report = string.Empty;
            // Sets of valid IDs, built once so each territory's category and area lookup is a hash
            // check rather than a list scan.
            var categoryIds = new HashSet<int>(data.TerritoryCategoriesList.Select((category) => category.ID));
            var areaIds = new HashSet<int>(data.TerritoryAreasList.Select((area) => area.ID));
            // ToList takes a snapshot, so closing assignment events cannot disturb this
            // enumeration; territories numbered 0 get their assignment events closed but are not
            // removed from the list here.
            foreach (var territory in data.TerritoriesList.Where((item) => item.Number == 0).ToList()) {
                report = report + "Invalid publisher number - tossing " + data.GetDbTerritoryDisplayNumberById(territory.ID, null) + " " + territory.ID.ToString() + StringResolver.GetString(-280921940) + Environment.NewLine;
                data.CloseTerritoryAssignmentEvents(territory.ID);
            }
            foreach (var territory in data.TerritoriesList) {
                // Picks the assignment with the highest ID for this territory, e.g. IDs 4, 9, 7
                // give 9. With no assignments, DefaultIfEmpty yields a single null that Aggregate
                // returns without calling the lambda, so latestAssignment is null.
                var latestAssignment = data.TerritoryAssignmentsList.Where((assignment) => assignment.TerritoryID == territory.ID).DefaultIfEmpty().Aggregate((first, second) => {
                    return (first.ID > second.ID) ? first : second;
                });
                var dateCompleted = latestAssignment?.DateCompleted;
                // Only calendar dates are compared, so 5 Mar 10:00 against 5 Mar 00:00 counts as
                // equal and is left alone; a null historical date is always overwritten when a
                // completion date exists.
                if (dateCompleted.HasValue && (territory.HistoricalLastCompleted == null || territory.HistoricalLastCompleted.Value.Date != dateCompleted.GetValueOrDefault().Date)) {
                    report = report + "Restoring historical date completed from assignments: " + (territory.HistoricalLastCompleted?.ToString(data.Settings.ShortDateFormat) ?? "None") + " with " + data.GetDbTerritoryDisplayNumberById(territory.ID, null) + " to " + dateCompleted.GetValueOrDefault().ToString(data.Settings.ShortDateFormat) + Environment.NewLine;
                    territory.HistoricalLastCompleted = dateCompleted.GetValueOrDefault();
                }
                // Unknown category or area IDs are reset to 0 instead of dropping the territory.
                if (!categoryIds.Contains(territory.CategoryID)) {
                    report = report + "Invalid category - removing from " + data.GetDbTerritoryDisplayNumberById(territory.ID, null) + Environment.NewLine;
                    territory.CategoryID = 0;
                }
                if (!areaIds.Contains(territory.AreaID)) {
                    report = report + "Invalid area - removing from " + data.GetDbTerritoryDisplayNumberById(territory.ID, null) + Environment.NewLine;
                    territory.AreaID = 0;
                }
                // Any expiry in 2010 or earlier is cleared, and SaveTerritoriesIfNeeded is called
                // once for each territory that matches.
                if (territory.ExpiryDate != null && territory.ExpiryDate.Value.Date.Year <= 2010) {
                    report = report + "Expiry date found on " + data.GetDbTerritoryDisplayNumberById(territory.ID, null) + " (" + territory.ExpiryDate.Value.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture) + ") - moved to assignment level and removed at parent" + Environment.NewLine;
                    territory.ExpiryDate = null;
                    data.SaveTerritoriesIfNeeded();
                }
            }
            // Every flagged territory loses its own AllowSelfAssign flag; where self-assignment
            // still applies, the flag is carried on a new assignment record instead.
            foreach (var territory in data.TerritoriesList.Where((item) => item.AllowSelfAssign)) {
                territory.AllowSelfAssign = false;
                // Self-assignment is dropped outright when territories are hidden in the app or
                // the congregation's self-assign option is 0.
                if (!data.CongregationApp.AppShowTerritories || data.CongregationTerritory.AllowSelfAssignTerritoriesOption == 0) {
                    report = report + "Removed as self-assignment does not apply for territory " + data.GetDbTerritoryDisplayNumberById(territory.ID, null) + Environment.NewLine;
                    territory.AllowSelfAssign = false;
                } else if (data.GetLatestTerritoryAssignment(territory, territory.ID, true) is null) {
                    report = report + "Issuing self-assignment for territory " + data.GetDbTerritoryDisplayNumberById(territory.ID, null) + Environment.NewLine;
                    var newAssignment = new TerritoryAssignment {
                        ID = data.GenerateUniqueAssignmentId2(),
                        TerritoryID = territory.ID,
                        AllowSelfAssign = true,
                        ExpiryDate = DateTime.Now.AddMonths(3)
                    };
                    data.UpdateAssignment(newAssignment, false, false);
                }
            }
            // Takes the newest of the three numbered timestamps, e.g. 5, 12 and 8 give 12; a
            // master value of 10 becomes 12 and triggers a sync, while a master of 12 or more is
            // left as it is.
            var latestTimestamp = Math.Max(data.DataTimestamps.Territories1Timestamp, Math.Max(data.DataTimestamps.Territories2Timestamp, data.DataTimestamps.Territories3Timestamp));
            if (latestTimestamp > data.DataTimestamps.TerritoriesTimestamp) {
                report = report + "Updated master data timestamp" + Environment.NewLine;
                data.DataTimestamps.TerritoriesTimestamp = latestTimestamp;
                data.ScheduleSync();
            }
            return report;
        } finally {
            // Null-conditional, so the operation scope is closed even if BeginOperation returned
            // null, and on any exception.
            operation?.Dispose();
        }
    }

    /// <summary>
    /// Builds the address clean-up report, applying every check to each address in turn so a single
    /// address can add several lines.
    /// </summary>
    private static string BuildAddressReport(CongregationDataViewModel data) {
        const string operationName = "MigrateTerritoryAddressMasterData";
        var operation = NWS_Desktop.Helpers.DiagnosticLogHelper.BeginOperation(operationName);
        try {
            var report = string.Empty;
            // Language IDs go into an array, so each lookup is a linear scan of the languages.
            var languageIds = data.TerritoryAddressLanguages.Select((language) => language.ID).ToArray();
            // Iterates a snapshot, so list changes made by the helpers cannot break the loop.
            foreach (var address in data.TerritoryAddressesList.ToList()) {
                // A new-from-publisher address gets a note appended through AppendNewFromPublisher
                // and is moved back to Available.
                if (address.Status == (int)TerritoryAddressStatusTypes.NewFromPublisher) {
                    address.NotesFromPublisher = PublicSpeakerSharing.TerritoryAssignmentViewModel.AppendNewFromPublisher(address.NotesFromPublisher, data.ProgramUI);
                    address.Status = (int)TerritoryAddressStatusTypes.Available;
                    report = report + "Restored on loan addresses to available for address " + address.ID + Environment.NewLine;
                }
                // A LanguageID of 0 means no language and is kept; any other ID not among the
                // known languages is reset to 0.
                if (address.LanguageID != 0 && !languageIds.Contains(address.LanguageID)) {
                    report = report + StringResolver.GetString(-280952445) + address.LanguageID + StringResolver.GetString(-280952335) + address.LogAddress + " with ID " + data.GetDbTerritoryDisplayNumberById(address.TerritoryID, null) + " linking address ID " + address.ID + StringResolver.GetString(-280914433) + Environment.NewLine;
                    address.LanguageID = 0;
                }
                // Each of Date1 to Date5 with a year of 2000 or earlier is set to null; all five
                // checks are independent, so several dates on one address can be cleared at once.
                if (address.Date1 != null && address.Date1.Value.Date.Year <= 2000) {
                    report = report + "Restoring missing data to Date1: " + address.Date1.Value.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture) + " for address: " + address.LogAddress + " with ID " + data.GetDbTerritoryDisplayNumberById(address.TerritoryID, null) + " linking address ID " + address.ID + StringResolver.GetString(-280914433) + Environment.NewLine;
                    address.Date1 = null;
                }
                if (address.Date2 != null && address.Date2.Value.Date.Year <= 2000) {
                    report = report + "Restoring missing data to Date2: " + address.Date2.Value.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture) + " for address: " + address.LogAddress + " with ID " + data.GetDbTerritoryDisplayNumberById(address.TerritoryID, null) + " linking address ID " + address.ID + StringResolver.GetString(-280914433) + Environment.NewLine;
                    address.Date2 = null;
                }
                if (address.Date3 != null && address.Date3.Value.Date.Year <= 2000) {
                    report = report + "Restoring missing data to Date3: " + address.Date3.Value.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture) + " for address: " + address.LogAddress + " with ID " + data.GetDbTerritoryDisplayNumberById(address.TerritoryID, null) + " linking address ID " + address.ID + StringResolver.GetString(-280914433) + Environment.NewLine;
                    address.Date3 = null;
                }
                if (address.Date4 != null && address.Date4.Value.Date.Year <= 2000) {
                    report = report + "Restoring missing data to Date4: " + address.Date4.Value.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture) + " for address: " + address.LogAddress + " with ID " + data.GetDbTerritoryDisplayNumberById(address.TerritoryID, null) + " linking address ID " + address.ID + StringResolver.GetString(-280914433) + Environment.NewLine;
                    address.Date4 = null;
                }
                if (address.Date5 != null && address.Date5.Value.Date.Year <= 2000) {
                    report = report + "Restoring missing data to Date5: " + address.Date5.Value.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture) + " for address: " + address.LogAddress + " with ID " + data.GetDbTerritoryDisplayNumberById(address.TerritoryID, null) + " linking address ID " + address.ID + StringResolver.GetString(-280914433) + Environment.NewLine;
                    address.Date5 = null;
                }
                // Expiry dates use the 2010 cutoff, like territories, and a match marks the
                // address collection dirty rather than saving it immediately.
                if (address.ExpiryDate != null && address.ExpiryDate.Value.Date.Year <= 2010) {
                    report = report + "Expiry date found on territory address: " + address.ExpiryDate.Value.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture) + " for address: " + address.LogAddress + " with ID " + data.GetDbTerritoryDisplayNumberById(address.TerritoryID, null) + " linking address ID " + address.ID + StringResolver.GetString(-280914433) + Environment.NewLine;
                    address.ExpiryDate = null;
                    data.MarkAddressesDirty();
                }
            }
            // Same timestamp rule as for territories, applied to the three address timestamps and
            // the address master timestamp.
            var latestTimestamp = Math.Max(data.DataTimestamps.TerritoryAddresses1Timestamp, Math.Max(data.DataTimestamps.TerritoryAddresses2Timestamp, data.DataTimestamps.TerritoryAddresses3Timestamp));
            if (latestTimestamp > data.DataTimestamps.TerritoryAddressesTimestamp) {
                report = report + "Updated master data timestamp" + Environment.NewLine;
                data.DataTimestamps.TerritoryAddressesTimestamp = latestTimestamp;
                data.ScheduleSync();
            }
            return report;
        } finally {
            operation?.Dispose();
        }
    }
}
