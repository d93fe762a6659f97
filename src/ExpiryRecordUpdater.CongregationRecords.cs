/*
 * Repairs the records held by one CongregationDataViewModel, one collection per method, and
 * returns a text log of every change made. Each method opens a diagnostic operation that is
 * disposed when it returns, walks its list, edits items in place, and appends one line per change
 * ending in Environment.NewLine, so an empty string means nothing changed. Most passes fill blank
 * names with a placeholder built around the uppercased congregation-language name and clear expiry
 * dates whose year is 2010 or earlier, calling the view model's matching Mark method so the change
 * is picked up. UpdatePublicSpeakers reads the congregation list, so running it after
 * UpdatePublicSpeakerCongregations lets speakers of a deleted or repaired congregation entry be
 * reassigned in the same run.
 */
using System;
using System.Globalization;
using System.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

internal static partial class ExpiryRecordUpdater
{
/// <summary>
/// Only reports whose ExpiryDate is null are touched; each gets a date computed from its own Date,
/// and the log shows both dates in the user's short date format.
/// </summary>
private static string UpdateFieldServiceReports(CongregationDataViewModel a)
{
    using var op = DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280927130));
    var text = string.Empty;
    foreach (var n in a.CongregationFieldServiceReports.Where(x => x.ExpiryDate == null))
    {
        n.ExpiryDate = HelperMethods.GetFieldServiceReportExpiryDate(n.Date);
        text += StringResolver.GetString(-280927151) +
            (n.Date.ToString(a.Settings.ShortDateFormat)) +
            StringResolver.GetString(-280926224) +
            (n.ExpiryDate.Value.ToString(a.Settings.ShortDateFormat)) +
            Environment.NewLine;
    }
    return text;
}

/// <summary>
/// Log lines are built from resolved strings around the group's Name and ID, so the name must be
/// filled in before it is logged.
/// </summary>
private static string UpdateFieldServiceGroups(CongregationDataViewModel a)
{
    using var op = DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280926262));
    var text = string.Empty;
    foreach (var n in a.FieldServiceGroupsList)
    {
        if (string.IsNullOrWhiteSpace(n.Name))
        {
            // The placeholder wraps the uppercased language name between two resolved strings, so
            // every blank name in one run gets the same text.
            n.Name = StringResolver.GetString(-280926410) + a.CongregationLanguageUI.Name.ToUpper() + StringResolver.GetString(-280926402);
            text += StringResolver.GetString(-280926458) + n.Name + StringResolver.GetString(-280926399) + n.ID + StringResolver.GetString(-280914433) +
                Environment.NewLine;
        }
        // The year test uses the date part, so an expiry of 31 December 2010 is cleared and 1
        // January 2011 is kept.
        if (n.ExpiryDate != null && n.ExpiryDate.Value.Date.Year <= 2010)
        {
            // The old date is written with an invariant-culture format before it is cleared,
            // because after the next line there is no value left to report.
            text += StringResolver.GetString(-280926383) +
                n.ExpiryDate.Value.ToString(StringResolver.GetString(-280912567), CultureInfo.InvariantCulture) +
                StringResolver.GetString(-280926538) + n.Name + StringResolver.GetString(-280926399) +
                n.ID + StringResolver.GetString(-280914433) + Environment.NewLine;
            n.ExpiryDate = null;
            a.MarkGroupsDirty();
        }
    }
    return text;
}

/// <summary>
/// Follows the same steps as UpdateFieldServiceGroups on the other-groups list, marking that list
/// dirty instead.
/// </summary>
private static string UpdateOtherGroups(CongregationDataViewModel a)
{
    using var op = DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280926564));
    var text = string.Empty;
    foreach (var n in a.OtherGroupsList)
    {
        if (string.IsNullOrWhiteSpace(n.Name))
        {
            n.Name = StringResolver.GetString(-280926410) + a.CongregationLanguageUI.Name.ToUpper() + StringResolver.GetString(-280926402);
            text += StringResolver.GetString(-280926458) + n.Name + StringResolver.GetString(-280926399) + n.ID + StringResolver.GetString(-280914433) +
                Environment.NewLine;
        }
        if (n.ExpiryDate != null && n.ExpiryDate.Value.Date.Year <= 2010)
        {
            text += StringResolver.GetString(-280926383) +
                n.ExpiryDate.Value.ToString(StringResolver.GetString(-280912567), CultureInfo.InvariantCulture) +
                StringResolver.GetString(-280926538) + n.Name + StringResolver.GetString(-280926399) + n.ID +
                StringResolver.GetString(-280914433) + Environment.NewLine;
            n.ExpiryDate = null;
            a.MarkOtherGroupsDirty();
        }
    }
    return text;
}

/// <summary>
/// Same name and expiry repair as the group passes, with family-specific log texts and
/// MarkFamiliesChanged.
/// </summary>
private static string UpdateFamilies(CongregationDataViewModel a)
{
    using var op = DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280926477));
    var text = string.Empty;
    foreach (var n in a.FamiliesList)
    {
        if (string.IsNullOrWhiteSpace(n.Name))
        {
            n.Name = StringResolver.GetString(-280926410) + a.CongregationLanguageUI.Name.ToUpper() + StringResolver.GetString(-280926402);
            text += StringResolver.GetString(-280926507) + n.Name + StringResolver.GetString(-280926399) + n.ID + StringResolver.GetString(-280914433) +
                Environment.NewLine;
        }
        if (n.ExpiryDate != null && n.ExpiryDate.Value.Date.Year <= 2010)
        {
            text += StringResolver.GetString(-280926383) +
                n.ExpiryDate.Value.ToString(StringResolver.GetString(-280912567), CultureInfo.InvariantCulture) +
                StringResolver.GetString(-280926697) + n.Name + StringResolver.GetString(-280926399) + n.ID +
                StringResolver.GetString(-280914433) + Environment.NewLine;
            n.ExpiryDate = null;
            a.MarkFamiliesChanged();
        }
    }
    return text;
}

/// <summary>
/// Same name and expiry repair applied to circuits; UpdatePublicSpeakerCongregations later checks
/// circuit IDs against this list.
/// </summary>
private static string UpdateCircuits(CongregationDataViewModel a)
{
    using var op = DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280926596));
    var text = string.Empty;
    foreach (var n in a.CircuitsList)
    {
        if (string.IsNullOrWhiteSpace(n.Name))
        {
            n.Name = StringResolver.GetString(-280926410) + a.CongregationLanguageUI.Name.ToUpper() + StringResolver.GetString(-280926402);
            text += StringResolver.GetString(-280926634) + n.Name + StringResolver.GetString(-280926399) + n.ID + StringResolver.GetString(-280914433) +
                Environment.NewLine;
        }
        if (n.ExpiryDate != null && n.ExpiryDate.Value.Date.Year <= 2010)
        {
            text += StringResolver.GetString(-280926383) +
                n.ExpiryDate.Value.ToString(StringResolver.GetString(-280912567), CultureInfo.InvariantCulture) +
                StringResolver.GetString(-280927853) + n.Name + StringResolver.GetString(-280926399) + n.ID +
                StringResolver.GetString(-280914433) + Environment.NewLine;
            n.ExpiryDate = null;
            a.MarkCircuitsChanged();
        }
    }
    return text;
}

private static string UpdatePublicSpeakerCongregations(CongregationDataViewModel a)
{
    using var op = DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280927749));
    var text = string.Empty;
    // Iterating over a copy keeps the loop valid when DeleteCongregation alters the underlying
    // list during the pass.
    foreach (var n in a.PublicSpeakerCongregationsList.ToList())
    {
        // An entry sharing the congregation's own ID is removed, and none of the other repairs run
        // for it.
        if (n.ID == a.Congregation.ID)
        {
            text += StringResolver.GetString(-280927953) + n.Name + StringResolver.GetString(-280916585) + n.ID + StringResolver.GetString(-280921940) +
                Environment.NewLine;
            a.DeleteCongregation(n.ID);
        }
        else
        {
            // A blank CircuitID is replaced by a resolved placeholder ID with an empty circuit
            // name; that placeholder ID is also exempt from the lookup in the next branch.
            if (string.IsNullOrWhiteSpace(n.CircuitID))
            {
                n.CircuitName = string.Empty;
                n.CircuitID = StringResolver.GetString(-280927928);
                text += StringResolver.GetString(-280927912) + n.Name + StringResolver.GetString(-280928066) + Environment.NewLine;
            }
            else if (n.CircuitID != StringResolver.GetString(-280927928) && !a.CircuitsList.Any(x =>
                x.ID == n.CircuitID))
            {
                // The log line is built before the reset so it still records the circuit name and
                // ID that could not be found in CircuitsList.
                text += StringResolver.GetString(-280928101) + n.Name + StringResolver.GetString(-280928063) + n.CircuitName + StringResolver.GetString(-280928034) + n.CircuitID +
                    StringResolver.GetString(-280928066) + Environment.NewLine;
                n.CircuitName = string.Empty;
                n.CircuitID = StringResolver.GetString(-280927928);
            }

            if (string.IsNullOrWhiteSpace(n.Name))
            {
                n.Name = StringResolver.GetString(-280926410) + a.CongregationLanguageUI.Name.ToUpper() + StringResolver.GetString(-280926402);
                text += StringResolver.GetString(-280928203) + n.Name + StringResolver.GetString(-280926399) + n.ID + StringResolver.GetString(-280914433) +
                    Environment.NewLine;
            }
            // When NextYear is anything other than the current year plus one, the next-year
            // weekend day and time become the current ones; for example in year Y with NextYear
            // equal to Y, NextYear becomes Y+1 and the old schedule text is captured first for the
            // log.
            if (n.NextYear != DateTime.Now.Year + 1)
            {
                var oldSchedule = n.WeekendMeetingDay.ToString() + StringResolver.GetString(-280913476) + n.WeekendMeetingTime.ToString(StringResolver.GetString(-280921430));
                n.NextYear = DateTime.Now.Year + 1;
                n.WeekendMeetingDay = n.WeekendMeetingDayNextYear;
                n.WeekendMeetingTime = n.WeekendMeetingTimeNextYear;
                text += StringResolver.GetString(-280928131) + n.Name + StringResolver.GetString(-280916254) + oldSchedule + StringResolver.GetString(-280921399) +
                    n.WeekendMeetingDay.ToString() +
                    StringResolver.GetString(-280913476) + n.WeekendMeetingTime.ToString(StringResolver.GetString(-280921430)) + StringResolver.GetString(-280892894) +
                    Environment.NewLine;
            }
            if (n.ExpiryDate != null && n.ExpiryDate.Value.Date.Year <= 2010)
            {
                text += StringResolver.GetString(-280926383) +
                    n.ExpiryDate.Value.ToString(StringResolver.GetString(-280912567), CultureInfo.InvariantCulture) +
                    StringResolver.GetString(-280927320) + n.Name + StringResolver.GetString(-280926399) + n.ID + StringResolver.GetString(-280914433) +
                    Environment.NewLine;
                n.ExpiryDate = null;
                a.MarkCongregationsChanged();
            }
        }
    }
    return text;
}

private static string UpdatePublicSpeakers(CongregationDataViewModel a)
{
    using var op = DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280927329));
    var text = string.Empty;
    // A speaker whose CongregationID is blank or matches no congregation entry is moved to a
    // congregation named by the uppercased Unknown label.
    foreach (var n in a.PublicSpeakersList.ToList())
    {
        if (string.IsNullOrWhiteSpace(n.CongregationID) || !(a.PublicSpeakerCongregationsList.Any(x => x.ID == n.CongregationID)))
        {
            // Looking the entry up by name first means later orphans reuse the same entry once it
            // is in the list, instead of creating one per speaker.
            var circuitCongregation = a.PublicSpeakerCongregationsList.FirstOrDefault(x =>
                x.Name == a.ProgramUI.Unknown.ToUpper())
                ;
            if (circuitCongregation == null)
            {
                // The new entry gets a fresh ID from CreateUniqueCongregationId, the placeholder
                // circuit ID and next year's year, matching what the congregation pass would set.
                circuitCongregation = new PublicSpeakerCongregation { ID = a.CreateUniqueCongregationId(), Name = a.ProgramUI.Unknown.ToUpper(), CircuitID = StringResolver.GetString(-280927928), NextYear = DateTime.Now.Year + 1 };
                a.SaveCongregation(circuitCongregation, false);
            }
            n.CongregationID = circuitCongregation.ID;
            text += StringResolver.GetString(-280927233) + n.DisplayName + Environment.NewLine;
        }

        // The placeholder goes into FirstName only, and only when both first and last names are
        // blank.
        if (string.IsNullOrWhiteSpace(n.FirstName) && string.IsNullOrWhiteSpace(n.LastName))
        {
            n.FirstName = StringResolver.GetString(-280926410) + a.CongregationLanguageUI.Name.ToUpper() + StringResolver.GetString(-280926402);
            text += StringResolver.GetString(-280927465) + n.DisplayName + StringResolver.GetString(-280927408) + n.ID + StringResolver.GetString(-280914433) +
                Environment.NewLine;
        }
        if (n.ExpiryDate != null && n.ExpiryDate.Value.Date.Year <= 2010)
        {
            text += StringResolver.GetString(-280926383) +
                n.ExpiryDate.Value.ToString(StringResolver.GetString(-280912567), CultureInfo.InvariantCulture) +
                StringResolver.GetString(-280927584) + n.DisplayName + StringResolver.GetString(-280927408) + n.ID +
                StringResolver.GetString(-280914433) + Environment.NewLine;
            n.ExpiryDate = null;
            a.MarkSpeakersDirty();
        }
    }
    return text;
}

private static string UpdatePublicSpeakerRequests(CongregationDataViewModel a)
{
    using var op = DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280927608));
    var text = string.Empty;
    foreach (var n in a.PublicSpeakerRequestsList)
    {
        // Requests whose ExpiryDate fails HasValidExpiryDate get one from SetExpiryDate, and the
        // new value is logged.
        if (!HelperMethods.HasValidExpiryDate(n.ExpiryDate))
        {
            n.SetExpiryDate();
            text += StringResolver.GetString(-280927503) + n.Date.ToString(a.Settings.ShortDateFormat) + StringResolver.GetString(-280927683) +
                n.ID + StringResolver.GetString(-280927084) + n.ExpiryDate.Value.ToString(a.Settings.ShortDateFormat) +
                Environment.NewLine;
        }
        // An index loop is used so a corrected date can be written back into RequestedDates[i];
        // the log reports the position as i + 1, so the first date appears as 1.
        for (var i = 0; i < n.RequestedDates.Count; i++)
        {
            var date = n.RequestedDates[i];
            if (!IsSaturdayMidnight(date))
            {
                var newDate = GetWeekStartSaturday(date);
                n.RequestedDates[i] = newDate;
                text += StringResolver.GetString(-280927732) + (i + 1) + StringResolver.GetString(-280927631) + n.ID + StringResolver.GetString(-280924748) +
                    date.ToString(StringResolver.GetString(-280912521)) + StringResolver.GetString(-280921399) + newDate.ToString(StringResolver.GetString(-280912521)) + StringResolver.GetString(-280924738) +
                    Environment.NewLine;
                a.MarkRequestsDirty();
            }
        }
        // Confirmed requests with no assignment pointing at their ID only add a log line listing
        // the requested congregation and dates; nothing on the request is changed.
        if (n.RequestStatus == PublicSpeakerRequestStatuses.Confirmed || n.RequestStatus == PublicSpeakerRequestStatuses.ConfirmedUpdated)
        {
            if (!a.AssignmentsList.Any(x => x.RequestID == n.ID))
            {
                text += StringResolver.GetString(-280924773) + (a.GetCongregationNameForAssignment(n.RequestedCongregationID, null)) + StringResolver.GetString(-280924868) +
                    string.Join(StringResolver.GetString(-280914452), n.RequestedDates.Select(x => x.ToString(a.Settings.ShortDateFormat))) + StringResolver.GetString(-280927683) + n.ID + StringResolver.GetString(-280924906) +
                    Environment.NewLine;
            }
        }
    }
    return text;
}

/// <summary>
/// Attendance records whose ExpiryDate fails HasValidExpiryDate get one from SetExpiryDate; no
/// other field is checked.
/// </summary>
private static string UpdateMeetingAttendanceRecords(CongregationDataViewModel a)
{
    using var op = DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280924802));
    var text = string.Empty;
    foreach (var n in a.MeetingAttendanceRecords)
    {
        if (!HelperMethods.HasValidExpiryDate(n.ExpiryDate))
        {
            n.SetExpiryDate();
            text += StringResolver.GetString(-280924837) + n.Date.ToString(a.Settings.ShortDateFormat) + StringResolver.GetString(-280926399) + n.ID +
                StringResolver.GetString(-280927084) + n.ExpiryDate.Value.ToString(a.Settings.ShortDateFormat) + Environment.NewLine;
        }
    }
    return text;
}

private static string UpdateLiteratureRequests(CongregationDataViewModel a)
{
    using var op = DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280924957));
    var text = string.Empty;
    foreach (var n in a.LiteratureRequests)
    {
        // Requests with an ID of 5 or lower get the current local time as their expiry on every
        // call, whatever value they held before, and each is logged with its person label and
        // quantity.
        if (n.ID <= 5)
        {
            n.ExpiryDate = DateTime.Now;
            text += StringResolver.GetString(-280924977) + n.Date.ToString(a.Settings.ShortDateFormat) + StringResolver.GetString(-280925156) +
                a.GetPersonLabel(n.PersonID, NameFormat.FullName, false)
                + StringResolver.GetString(-280925081) + n.Quantity + StringResolver.GetString(-280927683) + n.ID + StringResolver.GetString(-280921940) +
                Environment.NewLine;
        }
    }
    return text;
}
}
