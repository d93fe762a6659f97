/*
 * Imports one payload received from the companion app. ImportAppPayload compares the data key with
 * report labels from DataExportHelper.GetReportLabel and checks a user access right for that key.
 * The first branch where both hold hands the import id and payload to one private Parse method.
 * That method returns either a record and an empty message, or null and an error message;
 * exceptions inside it become that message. A parsed record is handed to AddReceivedRecord, and
 * every branch that runs a parser ends in SharingLogBuilder.CreateAppLog. Person and emergency
 * contact payloads are decrypted first; the other types are JSON or plain text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

/// <summary>
/// Turns a single payload received from the companion app into a local record,
/// stores it in the congregation data and returns the matching app log entry.
/// </summary>
internal static class AppPayloadImporter
{
    /// <summary>
    /// Branches are tried in order, and the first one whose key and access check both pass returns.
    /// The result is null when no branch applies, and also when a publisher report belongs to a
    /// field service group the user may not edit. In those two cases nothing is stored and no log
    /// entry is made.
    /// </summary>
    public static ServerLog ImportAppPayload(CongregationDataViewModel viewModel, string dataKey, string importId, string payload)
    {
        // Every key is compared with the label requested with false. Only the hospitality branch
        // also accepts the label requested with true.
        if (dataKey == DataExportHelper.GetReportLabel(DataChangeTypes.MidweekMeetingAttendance, false)
            && viewModel.UserAccess.CongregationMeetingAttendanceAccess == ViewAccessTypes.Edit)
        {
            (MeetingAttendanceRecord record, string message) = ParseMidweekAttendance(importId, payload, viewModel);
            // A null record means parsing failed, and the parser's error message is logged
            // unchanged. On success the parser's empty message is replaced by a description of the
            // stored record, so the log entry always has text.
            if (record != null)
            {
                viewModel.AddReceivedRecord(DataChangeTypes.MidweekMeetingAttendance, record);
                message = SharingLogBuilder.DescribeLogObject(viewModel, record);
            }
            // The log entry is created whether or not the record was stored, so failed imports are
            // still logged.
            return SharingLogBuilder.CreateAppLog(viewModel, DataTypes.MeetingAttendanceRecord, message, false, false, null);
        }

        // Same flow as the midweek branch, with the weekend parser and the same attendance access
        // right.
        if (dataKey == DataExportHelper.GetReportLabel(DataChangeTypes.WeekendMeetingAttendance, false)
            && viewModel.UserAccess.CongregationMeetingAttendanceAccess == ViewAccessTypes.Edit)
        {
            (MeetingAttendanceRecord record, string message) = ParseWeekendAttendance(importId, payload, viewModel);
            if (record != null)
            {
                viewModel.AddReceivedRecord(DataChangeTypes.WeekendMeetingAttendance, record);
                message = SharingLogBuilder.DescribeLogObject(viewModel, record);
            }
            return SharingLogBuilder.CreateAppLog(viewModel, DataTypes.MeetingAttendanceRecord, message, false, false, null);
        }

        if (dataKey == DataExportHelper.GetReportLabel(DataChangeTypes.PublisherReport, false)
            && viewModel.UserAccess.CanAppReceiveAppDataPublisherReports)
        {
            (PublisherReport report, string message) = ParsePublisherReport(viewModel, importId, payload);
            if (report != null)
            {
                // The report's PersonID may come from the JSON or from the import id (see
                // ParsePublisherReport). MatchesPersonIDOrID lets either of a person's identifiers
                // match.
                Person person = viewModel.PersonsList.FirstOrDefault(p => p.MatchesPersonIDOrID(report.PersonID));
                if (person == null)
                {
                    // An unknown person leaves the report unstored. The message contains the
                    // person id and the import id, and it is still logged below.
                    message = StringResolver.GetString(-280908733) + report.PersonID.ToString() + StringResolver.GetString(-280907885) + importId;
                }
                else
                {
                    // The report is dropped without a log entry when the user may not edit the
                    // person's field service group.
                    if (!AccessRules.CanEditPublisherGroup(viewModel.UserAccess, person.FieldServiceGroupID))
                        return null;

                    viewModel.AddReceivedRecord(DataChangeTypes.PublisherReport, report);
                    // The log text lists the report's details through BuildPublisherReportDetails,
                    // which takes a list, hence the one-element list.
                    message = SharingLogBuilder.BuildPublisherReportDetails(viewModel, new List<PublisherReport> { report });
                }
            }
            return SharingLogBuilder.CreateAppLog(viewModel, DataTypes.PublisherReport, message, false, false, null);
        }

        // Person information, emergency contacts and away periods are all gated by the same
        // PersonInformationAccess right.
        if (dataKey == DataExportHelper.GetReportLabel(DataChangeTypes.PersonInformation, false)
            && viewModel.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit)
        {
            (Person person, string message) = ParsePerson(viewModel, importId, payload);
            if (person != null)
            {
                viewModel.AddReceivedRecord(DataChangeTypes.PersonInformation, person);
                message = SharingLogBuilder.DescribeLogObject(viewModel, person);
            }
            return SharingLogBuilder.CreateAppLog(viewModel, DataTypes.Person, message, false, false, null);
        }

        if (dataKey == DataExportHelper.GetReportLabel(DataChangeTypes.EmergencyContact, false)
            && viewModel.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit)
        {
            (EmergencyContact contact, string message) = ParseEmergencyContact(viewModel, importId, payload);
            if (contact != null)
            {
                viewModel.AddReceivedRecord(DataChangeTypes.EmergencyContact, contact);
                message = SharingLogBuilder.DescribeLogObject(viewModel, contact);
            }
            return SharingLogBuilder.CreateAppLog(viewModel, DataTypes.EmergencyContact, message, false, false, null);
        }

        if (dataKey == DataExportHelper.GetReportLabel(DataChangeTypes.AwayPeriod, false)
            && viewModel.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit)
        {
            (AwayPeriod awayPeriod, string message) = ParseAwayPeriod(importId, payload);
            if (awayPeriod != null)
            {
                viewModel.AddReceivedRecord(DataChangeTypes.AwayPeriod, awayPeriod);
                message = SharingLogBuilder.DescribeLogObject(viewModel, awayPeriod);
            }
            return SharingLogBuilder.CreateAppLog(viewModel, DataTypes.AwayPeriod, message, false, false, null);
        }

        // Both label variants are accepted here. The access check sits inside, so a matching key
        // without edit rights does not return here and goes on to the branches below.
        if (dataKey == DataExportHelper.GetReportLabel(DataChangeTypes.RequestHospitality, false)
            || dataKey == DataExportHelper.GetReportLabel(DataChangeTypes.RequestHospitality, true))
        {
            if (viewModel.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit)
            {
                // The label variant decides how ParseHospitalityRequest splits the import id and
                // how it builds the stored AppImportID.
                bool hasLanguageGroup = dataKey == DataExportHelper.GetReportLabel(DataChangeTypes.RequestHospitality, true);
                (HospitalityRequest request, string message) = ParseHospitalityRequest(importId, payload, hasLanguageGroup);
                if (request != null)
                {
                    viewModel.AddReceivedRecord(DataChangeTypes.RequestHospitality, request);
                    message = SharingLogBuilder.DescribeLogObject(viewModel, request);
                }
                // Hospitality requests are logged under the WeekendMeetingSchedule data type.
                return SharingLogBuilder.CreateAppLog(viewModel, DataTypes.WeekendMeetingSchedule, message, false, false, null);
            }
        }

        if (dataKey == DataExportHelper.GetReportLabel(DataChangeTypes.RequestLiterature, false)
            && viewModel.UserAccess.LiteratureAccess == ViewAccessTypes.Edit)
        {
            (LiteratureRequest request, string message) = ParseLiteratureRequest(importId, payload);
            if (request != null)
            {
                viewModel.AddReceivedRecord(DataChangeTypes.RequestLiterature, request);
                message = SharingLogBuilder.DescribeLogObject(viewModel, request);
            }
            return SharingLogBuilder.CreateAppLog(viewModel, DataTypes.LiteratureRequest, message, false, false, null);
        }

        // This branch is gated by a view model property instead of a UserAccess field. It is
        // logged under the PublisherReport data type.
        if (dataKey == DataExportHelper.GetReportLabel(DataChangeTypes.RequestAuxiliaryPioneer, false)
            && viewModel.CanAppReceiveAuxiliaryPioneerRequests)
        {
            (AuxiliaryPioneerRequest request, string message) = ParseAuxiliaryPioneerRequest(viewModel, importId, payload);
            if (request != null)
            {
                viewModel.AddReceivedRecord(DataChangeTypes.RequestAuxiliaryPioneer, request);
                message = SharingLogBuilder.DescribeLogObject(viewModel, request);
            }
            return SharingLogBuilder.CreateAppLog(viewModel, DataTypes.PublisherReport, message, false, false, null);
        }

        // Territory requests and new territory addresses are both gated by TerritoriesAccess.
        if (dataKey == DataExportHelper.GetReportLabel(DataChangeTypes.RequestTerritory, false)
            && viewModel.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit)
        {
            (TerritoryRequest request, string message) = ParseTerritoryRequest(importId, payload);
            if (request != null)
            {
                viewModel.AddReceivedRecord(DataChangeTypes.RequestTerritory, request);
                message = SharingLogBuilder.DescribeLogObject(viewModel, request);
            }
            return SharingLogBuilder.CreateAppLog(viewModel, DataTypes.Territory, message, false, false, null);
        }

        if (dataKey == DataExportHelper.GetReportLabel(DataChangeTypes.TerritoryNewAddress, false)
            && viewModel.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit)
        {
            (TerritoryAddress address, string message) = ParseTerritoryAddress(importId, payload);
            if (address != null)
            {
                viewModel.AddReceivedRecord(DataChangeTypes.TerritoryNewAddress, address);
                message = SharingLogBuilder.DescribeLogObject(viewModel, address);
            }
            return SharingLogBuilder.CreateAppLog(viewModel, DataTypes.TerritoryAddress, message, false, false, null);
        }

        // No key matched with sufficient access, so nothing is stored or logged.
        return null;
    }

    // Counts come as "inPerson&online&custom", "inPerson&second" or a single number.
    // With two values the second one is online or custom depending on the congregation setting.
    private static void ParseAttendanceCounts(string value, CongregationDataViewModel viewModel, out int inPerson, out int online, out int custom)
    {
        // The counts start at zero, and int.TryParse also writes zero on failure. A non-numeric
        // piece therefore counts as zero instead of failing the import.
        inPerson = 0;
        online = 0;
        custom = 0;

        // Example: "12&5" gives 12 in person, and 5 goes to online or custom depending on
        // ShowMeetingAttendanceOnline. "12&5&3" fills all three counts.
        string[] parts = value.Split('&');
        if (parts.Length == 3)
        {
            int.TryParse(parts[0], out inPerson);
            int.TryParse(parts[1], out online);
            int.TryParse(parts[2], out custom);
        }
        else if (parts.Length == 2)
        {
            int.TryParse(parts[0], out inPerson);
            if (viewModel.Congregation.ShowMeetingAttendanceOnline)
                int.TryParse(parts[1], out online);
            else
                int.TryParse(parts[1], out custom);
        }
        else
        {
            // Any other part count ends here. "30" gives 30 in person, while "1&2&3&4" does not
            // parse as a whole number and leaves every count at zero, which the callers reject.
            int.TryParse(value, out inPerson);
        }
    }

    /// <summary>
    /// The import id has the form "&lt;week start&gt;_&lt;group id&gt;". Either of two resolved
    /// formats is tried for the date, and the payload carries the counts. The week start fixes both
    /// the import date and which week slot of which month receives the counts.
    /// </summary>
    private static (MeetingAttendanceRecord, string) ParseMidweekAttendance(string importId, string value, CongregationDataViewModel viewModel)
    {
        try
        {
            string[] idParts = importId.Split('_');
            if (idParts.Length != 2)
                return (null, StringResolver.GetString(-280907807) + importId);

            if (!DateTime.TryParseExact(idParts[0], new[] { StringResolver.GetString(-280911100), StringResolver.GetString(-280912567) }, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime weekStart))
                return (null, StringResolver.GetString(-280907981) + importId);

            // An unparseable group id leaves groupId at 0, so the other group lookup below is
            // skipped and the congregation's own meeting day applies.
            int.TryParse(idParts[1], out int groupId);
            ParseAttendanceCounts(value, viewModel, out int inPerson, out int online, out int custom);

            // The record is rejected when no count is positive. The message includes the import id
            // and the raw value.
            if (inPerson <= 0 && online <= 0 && custom <= 0)
                return (null, StringResolver.GetString(-280907910) + importId + StringResolver.GetString(-280908149) + value);

            // The import date comes from the week start through its own helper, separately from
            // the meeting date worked out below.
            DateTime importDate = HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(weekStart, viewModel, null, groupId);
            DayOfWeek meetingDay = viewModel.Congregation.MidweekMeetingDay;
            DateTime meetingDate = HelperMethods.GetNextWeekday(weekStart, meetingDay);
            // The meeting day is first taken from this year's setting. If that lands in the
            // calendar year after the current one, the next-year setting is used. A late December
            // week whose meeting falls in January therefore uses the next year's day, and the
            // result depends on when the import runs.
            if (meetingDate.Year == DateTime.Now.Year + 1)
                meetingDay = viewModel.Congregation.MidweekMeetingDayNextYear;

            // A positive group id found in OtherGroupsList overrides both congregation settings
            // with the group's own day. An unknown id keeps the congregation day.
            if (groupId > 0)
            {
                OtherGroup group = viewModel.OtherGroupsList.FirstOrDefault(g => g.ID == groupId);
                if (group != null)
                    meetingDay = (DayOfWeek)group.MidweekMeetingDay;
            }

            // The date is recomputed with the final meeting day. GetWeekOfMonth then picks the
            // slot that receives the counts.
            meetingDate = HelperMethods.GetNextWeekday(weekStart, meetingDay);
            int week = HelperMethods.GetWeekOfMonth(meetingDate);

            // Date is the first of the meeting's month. A week that starts in one month but meets
            // in the next is filed under the later month.
            var record = new MeetingAttendanceRecord
            {
                Date = new DateTime(meetingDate.Year, meetingDate.Month, 1),
                LanguageGroupID = groupId,
                ImportDate = importDate,
                AppImportID = importId
            };

            // Only the slot for the computed week gets counts, and the other slots keep their
            // default values. A week number outside 1 to 5 sets no slot, but the record is still
            // returned.
            switch (week)
            {
                case 1:
                    record.Week1Midweek = inPerson;
                    record.Week1MidweekOnline = online;
                    record.Week1MidweekCustom = custom;
                    break;
                case 2:
                    record.Week2Midweek = inPerson;
                    record.Week2MidweekOnline = online;
                    record.Week2MidweekCustom = custom;
                    break;
                case 3:
                    record.Week3Midweek = inPerson;
                    record.Week3MidweekOnline = online;
                    record.Week3MidweekCustom = custom;
                    break;
                case 4:
                    record.Week4Midweek = inPerson;
                    record.Week4MidweekOnline = online;
                    record.Week4MidweekCustom = custom;
                    break;
                case 5:
                    record.Week5Midweek = inPerson;
                    record.Week5MidweekOnline = online;
                    record.Week5MidweekCustom = custom;
                    break;
            }

            // An empty message tells ImportAppPayload that parsing succeeded.
            return (record, string.Empty);
        }
        catch (Exception ex)
        {
            // Any exception, including one from a null import id or payload, becomes a formatted
            // message that contains the import id and the exception text.
            return (null, string.Format(StringResolver.GetString(-280908135), importId, ex));
        }
    }

    /// <summary>
    /// Mirrors ParseMidweekAttendance, using the weekend settings and filling the weekend slots.
    /// The one difference is how a Friday meeting is located.
    /// </summary>
    private static (MeetingAttendanceRecord, string) ParseWeekendAttendance(string importId, string value, CongregationDataViewModel viewModel)
    {
        try
        {
            string[] idParts = importId.Split('_');
            if (idParts.Length != 2)
                return (null, StringResolver.GetString(-280908244) + importId);

            if (!DateTime.TryParseExact(idParts[0], new[] { StringResolver.GetString(-280911100), StringResolver.GetString(-280912567) }, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime weekendStart))
                return (null, StringResolver.GetString(-280908162) + importId);

            int.TryParse(idParts[1], out int groupId);
            ParseAttendanceCounts(value, viewModel, out int inPerson, out int online, out int custom);

            if (inPerson <= 0 && online <= 0 && custom <= 0)
                return (null, StringResolver.GetString(-280909439) + importId + StringResolver.GetString(-280908149) + value);

            // The import date for the weekend comes from its own helper, separately from the
            // meeting date below.
            DateTime importDate = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(weekendStart, viewModel, null, null, groupId, true);
            DayOfWeek meetingDay = viewModel.Congregation.WeekendMeetingDay;
            // For a Friday meeting the date is one day before the parsed start date, instead of a
            // Friday found by GetNextWeekday.
            DateTime meetingDate = meetingDay == DayOfWeek.Friday ? weekendStart.AddDays(-1) : HelperMethods.GetNextWeekday(weekendStart, meetingDay);
            if (meetingDate.Year == DateTime.Now.Year + 1)
                meetingDay = viewModel.Congregation.WeekendMeetingDayNextYear;

            // A known group's weekend day overrides the congregation setting, as in the midweek
            // parser.
            if (groupId > 0)
            {
                OtherGroup group = viewModel.OtherGroupsList.FirstOrDefault(g => g.ID == groupId);
                if (group != null)
                    meetingDay = (DayOfWeek)group.WeekendMeetingDay;
            }

            // The date is recomputed with the final day, using the same Friday rule, before the
            // week slot is chosen.
            meetingDate = meetingDay == DayOfWeek.Friday ? weekendStart.AddDays(-1) : HelperMethods.GetNextWeekday(weekendStart, meetingDay);
            int week = HelperMethods.GetWeekOfMonth(meetingDate);

            var record = new MeetingAttendanceRecord
            {
                Date = new DateTime(meetingDate.Year, meetingDate.Month, 1),
                LanguageGroupID = groupId,
                ImportDate = importDate,
                AppImportID = importId
            };

            // Counts go only into the weekend fields of the slot, so midweek fields on this record
            // stay at their defaults.
            switch (week)
            {
                case 1:
                    record.Week1Weekend = inPerson;
                    record.Week1WeekendOnline = online;
                    record.Week1WeekendCustom = custom;
                    break;
                case 2:
                    record.Week2Weekend = inPerson;
                    record.Week2WeekendOnline = online;
                    record.Week2WeekendCustom = custom;
                    break;
                case 3:
                    record.Week3Weekend = inPerson;
                    record.Week3WeekendOnline = online;
                    record.Week3WeekendCustom = custom;
                    break;
                case 4:
                    record.Week4Weekend = inPerson;
                    record.Week4WeekendOnline = online;
                    record.Week4WeekendCustom = custom;
                    break;
                case 5:
                    record.Week5Weekend = inPerson;
                    record.Week5WeekendOnline = online;
                    record.Week5WeekendCustom = custom;
                    break;
            }

            return (record, string.Empty);
        }
        catch (Exception ex)
        {
            return (null, string.Format(StringResolver.GetString(-280909354), importId, ex));
        }
    }

    /// <summary>
    /// Rejects a blank import id or payload, then decrypts the payload with a key built from the
    /// import id by BuildDataKey. Only the plaintext is parsed as JSON.
    /// </summary>
    private static (Person, string) ParsePerson(CongregationDataViewModel viewModel, string importId, string encryptedPayload)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(importId) || string.IsNullOrWhiteSpace(encryptedPayload))
                return (null, StringResolver.GetString(-280909467) + importId);

            EncryptionHelper.CryptoResult decrypted = EncryptionHelper.DecryptArgon2idAES256_Auto(encryptedPayload, viewModel.BuildDataKey(importId), StringResolver.GetString(-280910716));
            // A failed decryption returns an error with the import id and the error text from the
            // crypto result.
            if (!decrypted.IsSuccess())
                return (null, StringResolver.GetString(-280909655) + importId + StringResolver.GetString(-280909579) + decrypted.GetError());

            // The decrypted text is written to the diagnostic log before deserializing. A payload
            // that then fails to parse is still recorded there.
            DiagnosticLogHelper.RecordAppPayload(DiagnosticLogHelper.LogEventKind.AppReceived, DataTypes.Person, decrypted.Value, importId, false, null);
            Person person = JsonConvert.DeserializeObject<Person>(decrypted.Value);
            // The JSON literal null deserializes to null and is rejected here. Malformed JSON
            // throws and reaches the catch.
            if (person == null)
                return (null, StringResolver.GetString(-280909574) + importId);

            // Stamping AppImportID ties the stored record to the app payload it came from.
            person.AppImportID = importId;
            return (person, string.Empty);
        }
        catch (Exception ex)
        {
            return (null, string.Format(StringResolver.GetString(-280909810), importId, ex));
        }
    }

    /// <summary>
    /// Same steps as ParsePerson: blank check, decryption with the key from BuildDataKey,
    /// diagnostic recording, then deserialization into an EmergencyContact.
    /// </summary>
    private static (EmergencyContact, string) ParseEmergencyContact(CongregationDataViewModel viewModel, string importId, string encryptedPayload)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(importId) || string.IsNullOrWhiteSpace(encryptedPayload))
                return (null, StringResolver.GetString(-280909740) + importId);

            EncryptionHelper.CryptoResult decrypted = EncryptionHelper.DecryptArgon2idAES256_Auto(encryptedPayload, viewModel.BuildDataKey(importId), StringResolver.GetString(-280910716));
            if (!decrypted.IsSuccess())
                return (null, StringResolver.GetString(-280908903) + importId + StringResolver.GetString(-280909579) + decrypted.GetError());

            DiagnosticLogHelper.RecordAppPayload(DiagnosticLogHelper.LogEventKind.AppReceived, DataTypes.EmergencyContact, decrypted.Value, importId, false, null);
            EmergencyContact contact = JsonConvert.DeserializeObject<EmergencyContact>(decrypted.Value);
            if (contact == null)
                return (null, StringResolver.GetString(-280908838) + importId);

            contact.AppImportID = importId;
            return (contact, string.Empty);
        }
        catch (Exception ex)
        {
            return (null, string.Format(StringResolver.GetString(-280908945), importId, ex));
        }
    }

    /// <summary>
    /// The import id has the form "&lt;person id&gt;_&lt;report date&gt;", with one resolved date
    /// format, and the payload is plain JSON. Values present in the JSON take precedence over those
    /// taken from the id.
    /// </summary>
    private static (PublisherReport, string) ParsePublisherReport(CongregationDataViewModel viewModel, string importId, string json)
    {
        try
        {
            string[] idParts = importId.Split('_');
            if (idParts.Length != 2)
                return (null, StringResolver.GetString(-280909142) + importId);

            // A non-numeric, zero or negative person id rejects the report.
            if (!int.TryParse(idParts[0], out int personId) || personId <= 0)
                return (null, StringResolver.GetString(-280909059) + importId);

            if (!DateTime.TryParseExact(idParts[1], StringResolver.GetString(-280912567), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime reportDate))
                return (null, StringResolver.GetString(-280909255) + importId);

            PublisherReport report = JsonConvert.DeserializeObject<PublisherReport>(json);
            if (report == null)
                return (null, StringResolver.GetString(-280909191) + importId);

            // Example: JSON with PersonID 0 and import id "57_…" gives PersonID 57. A positive
            // PersonID in the JSON is kept even when it differs from the id.
            report.PersonID = report.PersonID > 0 ? report.PersonID : personId;
            // A date missing from the JSON deserializes to default(DateTime) and is replaced by
            // the date parsed from the id.
            report.Date = report.Date != default(DateTime) ? report.Date : reportDate;
            report.Remarks = (report.Remarks ?? string.Empty).Trim();
            // When no ministry was shared, a resolved separator and the localized
            // DidNotShareInMinistry text are appended to the remarks. The whole string is trimmed
            // again.
            if (!report.SharedInMinistry)
                report.Remarks = (report.Remarks + StringResolver.GetString(-280913476) + viewModel.CongregationLanguageUI.DidNotShareInMinistry).Trim();

            report.AppImportID = importId;
            return (report, string.Empty);
        }
        catch (Exception ex)
        {
            return (null, string.Format(StringResolver.GetString(-280930941), importId, ex));
        }
    }

    /// <summary>
    /// Plain JSON import: the id and payload must not be blank, and the only change to the
    /// deserialized object is the AppImportID stamp.
    /// </summary>
    private static (AwayPeriod, string) ParseAwayPeriod(string importId, string json)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(importId) || string.IsNullOrWhiteSpace(json))
                return (null, StringResolver.GetString(-280930865) + importId);

            AwayPeriod awayPeriod = JsonConvert.DeserializeObject<AwayPeriod>(json);
            if (awayPeriod == null)
                return (null, StringResolver.GetString(-280931062) + importId);

            awayPeriod.AppImportID = importId;
            return (awayPeriod, string.Empty);
        }
        catch (Exception ex)
        {
            return (null, string.Format(StringResolver.GetString(-280930991), importId, ex));
        }
    }

    /// <summary>
    /// Without a language group the whole import id is the requested date. With one, it has the
    /// form "&lt;date&gt;_&lt;group id&gt;". The payload is a plain person id, not JSON.
    /// </summary>
    private static (HospitalityRequest, string) ParseHospitalityRequest(string importId, string value, bool hasLanguageGroup)
    {
        try
        {
            string[] idParts = importId.Split('_');
            // Requests without a language group keep -2 as their LanguageGroupID.
            int groupId = -2;
            if (hasLanguageGroup)
            {
                // NumberStyles.None rejects signs and surrounding whitespace, and the group id
                // must be positive. The id must split into exactly two parts.
                if (idParts.Length != 2 || !int.TryParse(idParts[1], NumberStyles.None, CultureInfo.InvariantCulture, out groupId) || groupId <= 0)
                    return (null, StringResolver.GetString(-280931178) + importId);
            }

            if (!DateTime.TryParseExact(hasLanguageGroup ? idParts[0] : importId, StringResolver.GetString(-280912567), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime requestedDate))
                return (null, StringResolver.GetString(-280931291) + importId);

            // The value must be a positive whole number. The message includes the raw value when
            // it is not.
            if (!int.TryParse(value, out int personId) || personId <= 0)
                return (null, StringResolver.GetString(-280931226) + importId + StringResolver.GetString(-280908149) + value);

            // DateOfRequest is the local time of the import, not a time sent by the app.
            var request = new HospitalityRequest
            {
                PersonID = personId,
                DateReqested = requestedDate,
                DateOfRequest = DateTime.Now,
                LanguageGroupID = groupId,
                AppImportID = hasLanguageGroup
                    ? DataExportHelper.GetReportLabel(DataChangeTypes.RequestHospitality, true) + StringResolver.GetString(-280919788) + importId
                    : importId
            };
            return (request, string.Empty);
        }
        catch (Exception ex)
        {
            return (null, string.Format(StringResolver.GetString(-280930385), importId, ex));
        }
    }

    /// <summary>
    /// Plain JSON import with the same blank checks and AppImportID stamp as ParseAwayPeriod.
    /// </summary>
    private static (TerritoryRequest, string) ParseTerritoryRequest(string importId, string json)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(importId) || string.IsNullOrWhiteSpace(json))
                return (null, StringResolver.GetString(-280930316) + importId);

            TerritoryRequest request = JsonConvert.DeserializeObject<TerritoryRequest>(json);
            if (request == null)
                return (null, StringResolver.GetString(-280930503) + importId);

            request.AppImportID = importId;
            return (request, string.Empty);
        }
        catch (Exception ex)
        {
            return (null, string.Format(StringResolver.GetString(-280930494), importId, ex));
        }
    }

    /// <summary>
    /// Deserializes first and validates the id afterwards. The id must be a positive integer, and
    /// it becomes the request's ID.
    /// </summary>
    private static (LiteratureRequest, string) ParseLiteratureRequest(string importId, string json)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(importId) || string.IsNullOrWhiteSpace(json))
                return (null, StringResolver.GetString(-280930679) + importId);

            LiteratureRequest request = JsonConvert.DeserializeObject<LiteratureRequest>(json);
            if (request == null)
                return (null, StringResolver.GetString(-280930595) + importId);

            if (!int.TryParse(importId, out int requestId) || requestId <= 0)
                return (null, StringResolver.GetString(-280930719) + importId);

            request.ID = requestId;
            // Expiry is one year after the request date. For example, a request dated 1 March
            // expires on 1 March of the next year; AddYears turns a 29 February date into 28
            // February.
            request.ExpiryDate = request.Date.AddYears(1);
            request.AppImportID = importId;
            return (request, string.Empty);
        }
        catch (Exception ex)
        {
            return (null, string.Format(StringResolver.GetString(-280931935), importId, ex));
        }
    }

    /// <summary>
    /// Validation runs in a fixed order, and the first failing check decides the message. The id
    /// must be a plain nine-digit number, the JSON must give a date, a known person, months and a
    /// signature.
    /// </summary>
    private static (AuxiliaryPioneerRequest, string) ParseAuxiliaryPioneerRequest(CongregationDataViewModel viewModel, string importId, string json)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(importId) || string.IsNullOrWhiteSpace(json))
                return (null, StringResolver.GetString(-280931857) + importId);

            // The import id must be a nine-digit number.
            if (!int.TryParse(importId, NumberStyles.None, CultureInfo.InvariantCulture, out int numericId) || numericId < 100000000 || numericId > 999999999)
                return (null, StringResolver.GetString(-280932039) + importId);

            AuxiliaryPioneerRequest request = JsonConvert.DeserializeObject<AuxiliaryPioneerRequest>(json);
            if (request == null)
                return (null, StringResolver.GetString(-280932017) + importId);

            // A date missing from the JSON deserializes to default(DateTime) and rejects the
            // request.
            if (request.Date == default(DateTime))
                return (null, StringResolver.GetString(-280932199) + importId);

            // PersonID must be positive and match someone in PersonsList through either
            // identifier. The message shows the person id and the import id.
            if (request.PersonID <= 0 || !viewModel.PersonsList.Any(person => person.MatchesPersonIDOrID(request.PersonID)))
                return (null, string.Format(StringResolver.GetString(-280932299), request.PersonID, importId));

            // The list of months must exist and be non-empty, and any month left at
            // default(DateTime) rejects the whole request.
            if (request.MonthsRequested == null || request.MonthsRequested.Count == 0 || request.MonthsRequested.Any(month => month == default(DateTime)))
                return (null, StringResolver.GetString(-280932280) + importId);

            // The trimmed signature is stored, so surrounding whitespace never reaches the record.
            // A signature that is only whitespace is rejected.
            request.Signature = (request.Signature ?? string.Empty).Trim();
            if (string.IsNullOrWhiteSpace(request.Signature))
                return (null, StringResolver.GetString(-280931351) + importId);

            request.AppImportID = importId;
            return (request, string.Empty);
        }
        catch (Exception ex)
        {
            return (null, string.Format(StringResolver.GetString(-280931524), importId, ex));
        }
    }

    /// <summary>
    /// No blank check runs before deserializing, unlike the other JSON parsers. Whatever the
    /// deserializer throws is turned into the error message by the catch.
    /// </summary>
    private static (TerritoryAddress, string) ParseTerritoryAddress(string importId, string json)
    {
        try
        {
            TerritoryAddress address = JsonConvert.DeserializeObject<TerritoryAddress>(json);
            if (address == null)
                return (null, StringResolver.GetString(-280931520) + importId);

            address.AppImportID = importId;
            return (address, string.Empty);
        }
        catch (Exception ex)
        {
            return (null, string.Format(StringResolver.GetString(-280931690), importId, ex));
        }
    }
}
