/*
 * Supports syncing congregation data with a fixed list of data types to sync, a per-type lookup of
 * the stored timestamp, and a key builder for publisher report mutations that matches report IDs.
 * Two helpers turn collections into string-keyed dictionaries of IExpiringItem that drop duplicate
 * keys. Another helper copies a sequence into a list on the WPF dispatcher thread. The methods
 * share no mutable state; each reads only its arguments and Application.Current.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

internal static partial class AccessRules
{
    /// <summary>
    /// Data types taken part in syncing. Every entry has a matching case in GetDataTimestamp, so
    /// any type added here also needs a case there, or that lookup throws
    /// InvalidOperationException.
    /// </summary>
    public static readonly List<DataTypes> SyncDataTypes = new List<DataTypes>
    {
        DataTypes.Congregation,
        DataTypes.CongregationApp,
        DataTypes.CongregationSchedule,
        DataTypes.CongregationTerritory,
        DataTypes.CongregationAnnouncement,
        DataTypes.CongregationDocument,
        DataTypes.CongregationEvent,
        DataTypes.CongregationFieldServiceReport,
        DataTypes.FieldServiceGroup,
        DataTypes.OtherGroup,
        DataTypes.Family,
        DataTypes.Circuit,
        DataTypes.PublicSpeakerCongregation,
        DataTypes.PublicSpeaker,
        DataTypes.PublicSpeakerRequest,
        DataTypes.MeetingAttendanceRecord,
        DataTypes.LiteratureRequest,
        DataTypes.LiteratureItem,
        DataTypes.Person,
        DataTypes.AwayPeriod,
        DataTypes.EmergencyContact,
        DataTypes.PublisherReport,
        DataTypes.CLMSchedule,
        DataTypes.CLMAssignment,
        DataTypes.LocalNeed,
        DataTypes.WeekendMeetingSchedule,
        DataTypes.AssignmentPublicTalk,
        DataTypes.AssignmentWeekend,
        DataTypes.AssignmentFieldService,
        DataTypes.Duty,
        DataTypes.FieldServiceLocation,
        DataTypes.FieldServiceMeeting,
        DataTypes.FieldServiceTemplate,
        DataTypes.PublicWitnessingLocation,
        DataTypes.PublicWitnessingReservation,
        DataTypes.PublicWitnessingTemplate,
        DataTypes.MaintenanceTaskCategory,
        DataTypes.MaintenanceTask,
        DataTypes.COVisitActivity,
        DataTypes.Schedule,
        DataTypes.Role,
        DataTypes.Territory,
        DataTypes.TerritoryAddress,
        DataTypes.TerritoryAddressApartment,
        DataTypes.TerritoryAssignment,
        DataTypes.TerritoryCampaign,
        DataTypes.TerritoryCategory,
        DataTypes.TerritoryArea,
        DataTypes.TerritoryLabel,
        DataTypes.UserTask,
        DataTypes.EmailTemplate,
    };
    /// <summary>
    /// Returns null when the input is null, because of the null-conditional call. Otherwise it
    /// returns a year-month-day string built with the invariant culture, so the Gregorian calendar
    /// and digits used do not depend on the current thread's culture.
    /// </summary>
    public static string FormatNullableDate(DateTime? dateTime)
    {
        return dateTime?.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
    }
    /// <summary>
    /// Builds the dictionary key for a publisher report from a JSON mutation. An empty string means
    /// no usable key could be made.
    /// </summary>
    public static string GetPublisherReportKey(Newtonsoft.Json.Linq.JToken mutation)
    {
        // Both camelCase and PascalCase property names are accepted. The camelCase value wins when
        // both are present, and a missing property gives null.
        string publisherId = mutation["publisherId"]?.ToString()
            ?? mutation["PublisherId"]?.ToString();

        string reportDate = mutation["reportDate"]?.ToString()
            ?? mutation["ReportDate"]?.ToString();

        // A missing, non-numeric, zero or negative publisher id gives no key. For example, "12"
        // parses to 12 and continues, while "0" or "abc" returns an empty string.
        if (!int.TryParse(publisherId, out int pid) || pid <= 0)
            return string.Empty;

        // The date is parsed with the invariant culture and no extra styles, so the parse does not
        // depend on the user's regional settings. A missing or unparseable date gives no key.
        if (!DateTime.TryParse(reportDate,
                System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None, out var dt))
            return string.Empty;

        // The key is the report ID that PublisherReport computes from the date and publisher id,
        // written as invariant-culture text.
        return PublisherReport.GetPublisherReportID(dt, pid).ToString(
            System.Globalization.CultureInfo.InvariantCulture);
    }
    /// <summary>
    /// Returns the stored timestamp for one data type from the congregation's DataTimestamps.
    /// lastUpdated and its DataTimestamps must be non-null, or the property access throws.
    /// </summary>
    public static long GetDataTimestamp(DataTypes dataType, CongregationDataViewModel lastUpdated)
    {
        switch (dataType)
        {
            case DataTypes.Congregation:
                return lastUpdated.DataTimestamps.CongregationTimestamp;
            case DataTypes.CongregationApp:
                return lastUpdated.DataTimestamps.CongregationAppTimestamp;
            case DataTypes.CongregationSchedule:
                return lastUpdated.DataTimestamps.CongregationScheduleTimestamp;
            case DataTypes.CongregationTerritory:
                return lastUpdated.DataTimestamps.CongregationTerritoryTimestamp;
            case DataTypes.CongregationAnnouncement:
                return lastUpdated.DataTimestamps.CongregationAnnouncementsTimestamp;
            case DataTypes.CongregationDocument:
                return lastUpdated.DataTimestamps.CongregationDocumentsTimestamp;
            case DataTypes.CongregationEvent:
                return lastUpdated.DataTimestamps.CongregationEventsTimestamp;
            case DataTypes.CongregationFieldServiceReport:
                return lastUpdated.DataTimestamps.CongregationFieldServiceReportsTimestamp;
            case DataTypes.FieldServiceGroup:
                return lastUpdated.DataTimestamps.FieldServiceGroupsTimestamp;
            case DataTypes.OtherGroup:
                return lastUpdated.DataTimestamps.OtherGroupsTimestamp;
            case DataTypes.Family:
                return lastUpdated.DataTimestamps.FamiliesTimestamp;
            case DataTypes.Circuit:
                return lastUpdated.DataTimestamps.CircuitsTimestamp;
            case DataTypes.PublicSpeakerCongregation:
                return lastUpdated.DataTimestamps.PublicSpeakerCongregationsTimestamp;
            case DataTypes.PublicSpeaker:
                return lastUpdated.DataTimestamps.PublicSpeakersTimestamp;
            case DataTypes.PublicSpeakerRequest:
                return lastUpdated.DataTimestamps.PublicSpeakerRequestsTimestamp;
            case DataTypes.MeetingAttendanceRecord:
                return lastUpdated.DataTimestamps.MeetingAttendanceRecordsTimestamp;
            case DataTypes.LiteratureRequest:
                return lastUpdated.DataTimestamps.LiteratureRequestsTimestamp;
            case DataTypes.LiteratureItem:
                return lastUpdated.DataTimestamps.LiteratureItemsTimestamp;
            case DataTypes.Person:
                return lastUpdated.DataTimestamps.PersonsTimestamp;
            case DataTypes.AwayPeriod:
                return lastUpdated.DataTimestamps.AwayPeriodsTimestamp;
            case DataTypes.EmergencyContact:
                return lastUpdated.DataTimestamps.EmergencyContactsTimestamp;
            case DataTypes.PublisherReport:
                return lastUpdated.DataTimestamps.PublisherReportsTimestamp;
            case DataTypes.CLMSchedule:
                return lastUpdated.DataTimestamps.CLMSchedulesTimestamp;
            case DataTypes.CLMAssignment:
                return lastUpdated.DataTimestamps.CLMAssignmentsTimestamp;
            case DataTypes.LocalNeed:
                return lastUpdated.DataTimestamps.LocalNeedsTimestamp;
            case DataTypes.WeekendMeetingSchedule:
                return lastUpdated.DataTimestamps.WeekendMeetingSchedulesTimestamp;
            case DataTypes.AssignmentPublicTalk:
                return lastUpdated.DataTimestamps.AssignmentsPTTimestamp;
            case DataTypes.AssignmentWeekend:
                return lastUpdated.DataTimestamps.AssignmentsWeekendTimestamp;
            case DataTypes.AssignmentFieldService:
                return lastUpdated.DataTimestamps.AssignmentsFieldServiceTimestamp;
            case DataTypes.Duty:
                return lastUpdated.DataTimestamps.DutiesTimestamp;
            case DataTypes.FieldServiceLocation:
                return lastUpdated.DataTimestamps.FieldServiceLocationsTimestamp;
            case DataTypes.FieldServiceMeeting:
                return lastUpdated.DataTimestamps.FieldServiceMeetingsTimestamp;
            case DataTypes.FieldServiceTemplate:
                return lastUpdated.DataTimestamps.FieldServiceTemplatesTimestamp;
            case DataTypes.PublicWitnessingLocation:
                return lastUpdated.DataTimestamps.PublicWitnessingLocationsTimestamp;
            case DataTypes.PublicWitnessingReservation:
                return lastUpdated.DataTimestamps.PublicWitnessingReservationsTimestamp;
            case DataTypes.PublicWitnessingTemplate:
                return lastUpdated.DataTimestamps.PublicWitnessingTemplatesTimestamp;
            case DataTypes.MaintenanceTaskCategory:
                return lastUpdated.DataTimestamps.MaintenanceTaskCategoriesTimestamp;
            case DataTypes.MaintenanceTask:
                return lastUpdated.DataTimestamps.MaintenanceTasksTimestamp;
            case DataTypes.COVisitActivity:
                return lastUpdated.DataTimestamps.COVisitActivitiesTimestamp;
            case DataTypes.Schedule:
                return lastUpdated.DataTimestamps.SchedulesTimestamp;
            case DataTypes.Role:
                return lastUpdated.DataTimestamps.RolesTimestamp;
            case DataTypes.Territory:
                return lastUpdated.DataTimestamps.TerritoriesTimestamp;
            case DataTypes.TerritoryAddress:
                return lastUpdated.DataTimestamps.TerritoryAddressesTimestamp;
            case DataTypes.TerritoryAddressApartment:
                return lastUpdated.DataTimestamps.TerritoryAddressApartmentsTimestamp;
            // The numbered territory, address and apartment variants have their own timestamps
            // even though they are not in SyncDataTypes.
            case DataTypes.Territory1:
                return lastUpdated.DataTimestamps.Territories1Timestamp;
            case DataTypes.Territory2:
                return lastUpdated.DataTimestamps.Territories2Timestamp;
            case DataTypes.Territory3:
                return lastUpdated.DataTimestamps.Territories3Timestamp;
            case DataTypes.TerritoryAddress1:
                return lastUpdated.DataTimestamps.TerritoryAddresses1Timestamp;
            case DataTypes.TerritoryAddress2:
                return lastUpdated.DataTimestamps.TerritoryAddresses2Timestamp;
            case DataTypes.TerritoryAddress3:
                return lastUpdated.DataTimestamps.TerritoryAddresses3Timestamp;
            case DataTypes.TerritoryAddressApartment1:
                return lastUpdated.DataTimestamps.TerritoryAddressApartments1Timestamp;
            case DataTypes.TerritoryAddressApartment2:
                return lastUpdated.DataTimestamps.TerritoryAddressApartments2Timestamp;
            case DataTypes.TerritoryAddressApartment3:
                return lastUpdated.DataTimestamps.TerritoryAddressApartments3Timestamp;
            case DataTypes.TerritoryAssignment:
                return lastUpdated.DataTimestamps.TerritoryAssignmentsTimestamp;
            case DataTypes.TerritoryCampaign:
                return lastUpdated.DataTimestamps.TerritoryCampaignsTimestamp;
            case DataTypes.TerritoryCategory:
                return lastUpdated.DataTimestamps.TerritoryCategoriesTimestamp;
            case DataTypes.TerritoryArea:
                return lastUpdated.DataTimestamps.TerritoryAreasTimestamp;
            case DataTypes.TerritoryLabel:
                return lastUpdated.DataTimestamps.TerritoryLabelsTimestamp;
            case DataTypes.UserTask:
                return lastUpdated.DataTimestamps.TasksUserTimestamp;
            case DataTypes.EmailTemplate:
                return lastUpdated.DataTimestamps.EmailTemplatesTimestamp;
            // Any data type without a case ends here, so a missing mapping fails loudly instead of
            // returning a default timestamp.
            default:
                throw new InvalidOperationException(
                    $"Unhandled data type for timestamp lookup: {dataType}");
        }
    }
    /// <summary>
    /// Copies the sequence into a new list while on the application's dispatcher thread.
    /// Enumeration of a UI-owned collection therefore happens on the UI thread. A null sequence
    /// gives an empty list.
    /// </summary>
    private static List<T> ToListOnUiThread<T>(IEnumerable<T> items)
    {
        List<T> used = null;
        // Application.Current is null when no WPF application exists. That case is treated the
        // same as a shut-down dispatcher.
        var dispatcher = Application.Current?.Dispatcher;
        // Throws OperationCanceledException instead of queuing work on a dispatcher that will
        // never run it.
        if (dispatcher == null || dispatcher.HasShutdownStarted || dispatcher.HasShutdownFinished)
            throw new System.OperationCanceledException(
                "Application dispatcher is shut down; cannot execute UI-bound logic.");
        // When the caller is already on the UI thread, the list is built directly. Otherwise
        // Dispatcher.Invoke blocks until the lambda has assigned used, so the return below sees
        // the finished list.
        if (dispatcher.CheckAccess())
            used = items?.ToList() ?? new List<T>();
        else
            dispatcher.Invoke(() => used = items?.ToList() ?? new List<T>());
        return used;
    }
    /// <summary>
    /// Builds a string-keyed dictionary in which the first item for each key wins. Items whose key
    /// is null, empty or whitespace are skipped, as are later duplicates. For keys "a", "a" and "
    /// ", only the first item is stored, and the other two are logged.
    /// </summary>
    private static Dictionary<string, IExpiringItem> ToFilteredDictionary<T>(
        IEnumerable<T> table, Func<T, string> keySelector) where T : IExpiringItem
    {
        var used = new Dictionary<string, IExpiringItem>();
        foreach (var item in table)
        {
            var key = keySelector(item);
            if (string.IsNullOrWhiteSpace(key) || used.ContainsKey(key))
            {
                // The message is passed as a lambda, so the string is only built if the helper
                // uses it. Blank keys are logged under the same duplicate event as repeated keys.
                DiagnosticLogHelper.Write(
                    DiagnosticLogHelper.LogEventKind.DuplicateFiltered,
                    "DuplicateKeyInCache",
                    () => $"Duplicate cache key filtered: keyselector={key}; item type={typeof(T).Name}",
                    false);
                continue;
            }
            used.Add(key, item);
        }
        return used;
    }
    /// <summary>
    /// Like ToFilteredDictionary, but a later publisher report with the same ID can replace the
    /// earlier one. PublisherReport.ShouldReplaceDuplicate decides which one is kept.
    /// </summary>
    private static Dictionary<string, IExpiringItem> ToPublisherReportDictionary(IEnumerable<PublisherReport> table)
    {
        var used = new Dictionary<string, IExpiringItem>();
        foreach (var item in table)
        {
            var key = item.ID.ToString();
            // Blank keys are skipped without logging, unlike in ToFilteredDictionary.
            if (string.IsNullOrWhiteSpace(key)) continue;
            // Each repeated ID is logged, whether or not the later item ends up replacing the
            // stored one.
            if (used.TryGetValue(key, out var existing))
            {
                DiagnosticLogHelper.Write(
                    DiagnosticLogHelper.LogEventKind.DuplicateFiltered,
                    "DuplicatePRKey",
                    () => $"Duplicate PublisherReport ID filtered: {key}",
                    false);
            }
            // The first report for an ID is always stored. A later report replaces it only when
            // ShouldReplaceDuplicate returns true. For three reports with ID 5, the dictionary
            // holds one entry and two duplicates are logged. Only PublisherReport values are added
            // here, so the as-cast gives the stored report.
            if (!used.TryGetValue(key, out var prevEntity) ||
                PublisherReport.ShouldReplaceDuplicate(prevEntity as PublisherReport, item))
                used[key] = item;
        }
        return used;
    }
}
