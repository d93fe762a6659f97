/*
 * Repairs the congregation's midweek and weekend schedules, their assignments, local needs and
 * duties in place, and each repairing method returns a text log with one line per change, each
 * ended by Environment.NewLine. A method that changes nothing returns an empty string. Every
 * method except BuildAwayTalkNotesReport and FindUpcomingOverseerVisit runs inside a
 * DiagnosticLogHelper operation scope. Where a record's date is moved to the start of its week,
 * the move runs before SetExpiryDate in the same pass, so the expiry is set from the moved date.
 * Small private context classes hold the data object so their predicate methods can be passed to
 * Where and FirstOrDefault as method groups.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;

internal static partial class ExpiryRecordUpdater
{
    /// <summary>
    /// Normalizes midweek schedule dates and fills missing expiry dates. For current and future
    /// weeks with a circuit overseer visit, it also fills the overseer name and study description,
    /// then returns the change log.
    /// </summary>
    private static string BuildClmScheduleReport(CongregationDataViewModel data)
    {
        using (DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280948311), null, null, false, false))
        {
            string report = string.Empty;

            // ToList iterates a copy of CLMSchedules while Date and ExpiryDate are changed on each
            // schedule.
            foreach (CLMSchedule schedule in data.CLMSchedules.ToList())
            {
                // A schedule whose date fails IsMondayMidnight is moved to GetWeekStartMonday's
                // result. The old and new dates are logged with the same resolved format text.
                if (!IsMondayMidnight(schedule.Date))
                {
                    DateTime oldDate = schedule.Date;
                    schedule.Date = GetWeekStartMonday(schedule.Date);
                    report += StringResolver.GetString(-280948337) + schedule.ID
                        + StringResolver.GetString(-280924748) + oldDate.ToString(StringResolver.GetString(-280912521))
                        + StringResolver.GetString(-280921399) + schedule.Date.ToString(StringResolver.GetString(-280912521))
                        + StringResolver.GetString(-280924738) + Environment.NewLine;
                }

                // Runs after the date move, so SetExpiryDate works from the normalized date.
                if (!HelperMethods.HasValidExpiryDate(schedule.ExpiryDate))
                {
                    schedule.SetExpiryDate();
                    // ExpiryDate.Value is read right after SetExpiryDate. If that call left it
                    // null, Value would throw InvalidOperationException.
                    report += StringResolver.GetString(-280948266) + schedule.Date.ToString(data.Settings.ShortDateFormat)
                        + StringResolver.GetString(-280948464) + schedule.ID
                        + StringResolver.GetString(-280927084) + schedule.ExpiryDate.Value.ToString(data.Settings.ShortDateFormat)
                        + Environment.NewLine;
                }
            }

            // Only weeks from the Monday of the current week on are checked. If today is a
            // Wednesday, a schedule dated the Monday two days ago is included and one dated the
            // Monday before that is not.
            foreach (CLMSchedule schedule in data.CLMSchedulesList.Where(s => s.Date.Date >= HelperMethods.GetMondayOfWeek(DateTime.Today)))
            {
                // The event lookup is per week and language group, so a visit in one group leaves
                // other groups' schedules alone.
                CongregationEvent congregationEvent = data.FindEventForWeek(schedule.Date, schedule.LanguageGroupID);
                bool isOverseerVisit = congregationEvent != null && congregationEvent.Type == EventTypes.CircuitOverseer;

                // Both fields must be blank, so text a user entered is kept. Once filled,
                // CBSDescription is non-blank, so a later run skips the schedule even if the
                // overseer name was empty.
                if (isOverseerVisit && string.IsNullOrWhiteSpace(schedule.COName) && string.IsNullOrWhiteSpace(schedule.CBSDescription))
                {
                    report += StringResolver.GetString(-280948382) + data.Congregation.CircuitOverseerName
                        + StringResolver.GetString(-280948554) + schedule.Date.ToString(data.Settings.ShortDateFormat)
                        + StringResolver.GetString(-280948464) + schedule.ID
                        + StringResolver.GetString(-280914433) + Environment.NewLine;
                    schedule.COName = data.Congregation.CircuitOverseerName;
                    // The description is the UI language title wrapped in two resolved pieces of
                    // text.
                    schedule.CBSDescription = StringResolver.GetString(-280926410) + data.CongregationLanguageUI.Title + StringResolver.GetString(-280926402);
                }
            }

            return report;
        }
    }

    /// <summary>
    /// Normalizes midweek assignment dates and fills missing expiry dates. It then deletes
    /// unassigned assignments and assignments whose part is not held in the coming overseer visit
    /// week, logging each one.
    /// </summary>
    private static string BuildClmAssignmentReport(CongregationDataViewModel data)
    {
        // The context holds the data so IsOverseerVisitDue can be passed to Where as a method
        // group.
        AssignmentReportContext context = new AssignmentReportContext { App = data };

        using (DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280948496), null, null, false, false))
        {
            string report = string.Empty;

            foreach (CLMAssignment assignment in context.App.CLMAssignments.ToList())
            {
                if (!IsMondayMidnight(assignment.Date))
                {
                    DateTime oldDate = assignment.Date;
                    assignment.Date = GetWeekStartMonday(assignment.Date);
                    report += StringResolver.GetString(-280948528) + context.App.GetPersonLabel(assignment.PersonID, NameFormat.FullName, false)
                        + StringResolver.GetString(-280948709) + assignment.ID.ToString()
                        + StringResolver.GetString(-280924748) + oldDate.ToString(StringResolver.GetString(-280912521))
                        + StringResolver.GetString(-280921399) + assignment.Date.ToString(StringResolver.GetString(-280912521))
                        + StringResolver.GetString(-280924738) + Environment.NewLine;
                }

                if (!HelperMethods.HasValidExpiryDate(assignment.ExpiryDate))
                {
                    // Runs after the date move in the same iteration, so the expiry follows the
                    // Monday date.
                    assignment.SetExpiryDate();
                    report += StringResolver.GetString(-280948266) + assignment.Date.ToString(context.App.Settings.ShortDateFormat)
                        + StringResolver.GetString(-280925156) + context.App.GetPartDisplayTitle(assignment.Date, assignment.PartType, assignment.LanguageGroupID)
                        + StringResolver.GetString(-280948617) + assignment.School.ToString()
                        + StringResolver.GetString(-280925156) + context.App.GetPersonLabel(assignment.PersonID, NameFormat.FullName, false)
                        + StringResolver.GetString(-280948709) + assignment.ID.ToString()
                        + StringResolver.GetString(-280927084) + assignment.ExpiryDate.Value.ToString(context.App.Settings.ShortDateFormat)
                        + Environment.NewLine;
                }
            }

            // For every schedule, each assignment that GetUnassignedAssignments returns for
            // PartTypes.Unknown is logged with its person label and then deleted by ID.
            foreach (CLMSchedule schedule in context.App.CLMSchedulesList)
            {
                foreach (CLMAssignment assignment in MidweekScheduleViewModel.GetUnassignedAssignments(context.App, schedule, PartTypes.Unknown))
                {
                    report += StringResolver.GetString(-280948665) + assignment.Date.ToString(context.App.Settings.ShortDateFormat)
                        + StringResolver.GetString(-280913476) + context.App.GetPartDisplayTitle(assignment.Date, assignment.PartType, assignment.LanguageGroupID)
                        + StringResolver.GetString(-280948617) + assignment.School.ToString()
                        + StringResolver.GetString(-280925156) + context.App.GetPersonLabel(assignment.PersonID, NameFormat.FullName, false)
                        + Environment.NewLine;
                    context.App.DeleteCLMAssignment(assignment.ID);
                }
            }

            // ToList copies the matches before any DeleteCLMAssignment call runs.
            // IsOverseerVisitDue looks up the visit again for each assignment.
            foreach (CLMAssignment assignment in context.App.CLMAssignmentsList.Where(context.IsOverseerVisitDue).ToList())
            {
                report += StringResolver.GetString(-280947835) + assignment.Date.ToString(context.App.Settings.ShortDateFormat)
                    + StringResolver.GetString(-280925156) + context.App.GetPartDisplayTitle(assignment.Date, assignment.PartType, assignment.LanguageGroupID)
                    + StringResolver.GetString(-280948617) + assignment.School.ToString()
                    + StringResolver.GetString(-280925156) + context.App.GetPersonLabel(assignment.PersonID, NameFormat.FullName, false)
                    + Environment.NewLine;
                context.App.DeleteCLMAssignment(assignment.ID);
            }

            return report;
        }
    }

    /// <summary>
    /// Clears expiry dates whose year is 2010 or earlier and marks local needs dirty once per
    /// cleared need, then returns the log.
    /// </summary>
    private static string CollectStaleLocalNeeds(CongregationDataViewModel data)
    {
        using (DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280947754), null, null, false, false))
        {
            string report = string.Empty;

            foreach (LocalNeed localNeed in data.LocalNeedsList)
            {
                // An expiry of 31 December 2010 is cleared and one of 1 January 2011 is kept.
                // Needs with no expiry are skipped.
                if (localNeed.ExpiryDate.HasValue && localNeed.ExpiryDate.Value.Date.Year <= 2010)
                {
                    // The old date is formatted with the invariant culture, so the log text does
                    // not follow the user's culture.
                    report += StringResolver.GetString(-280926383) + localNeed.ExpiryDate.Value.ToString(StringResolver.GetString(-280912567), CultureInfo.InvariantCulture)
                        + StringResolver.GetString(-280947926) + localNeed.Title
                        + StringResolver.GetString(-280926399) + localNeed.ID.ToString()
                        + StringResolver.GetString(-280914433) + Environment.NewLine;
                    // After it is set to null, HasValue is false, so a later run does not log the
                    // same need again.
                    localNeed.ExpiryDate = null;
                    data.MarkLocalNeedsDirty();
                }
            }

            return report;
        }
    }

    /// <summary>
    /// Normalizes weekend schedule dates, converts the hospitality flag, clears the stream flag
    /// where a speaker is settled, and fills missing expiry dates, then returns the log.
    /// </summary>
    private static string BuildWeekendScheduleReport(CongregationDataViewModel data)
    {
        PublicSpeakerRequestFilterContext context = new PublicSpeakerRequestFilterContext { App = data };

        using (DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280947938), null, null, false, false))
        {
            string report = string.Empty;

            // Collects the dates of approvals that pass IsApprovalConfirmed, taken from Confirmed
            // or ConfirmedUpdated requests this congregation made. The set is used below to decide
            // whether the stream flag can be cleared.
            HashSet<DateTime> approvedDates = new HashSet<DateTime>(context.App.PublicSpeakerRequestsList
                .Where(context.IsConfirmedForCongregation)
                .SelectMany<PublicSpeakerRequest, PublicSpeakerRequestApproval>(DelegateCache.Instance.SelectApprovals)
                .Where(DelegateCache.Instance.IsApprovalConfirmed)
                .Select<PublicSpeakerRequestApproval, DateTime>(DelegateCache.Instance.SelectApprovalDate));

            // Runs before the ToList copy below, so schedules this call adds are included in the
            // loop.
            context.App.EnsureWeekendSchedulesForGroups();

            foreach (WeekendMeetingSchedule schedule in context.App.WeekendMeetingSchedules.ToList())
            {
                // Schedules with an unset date (DateTime.MinValue) are not moved. Others that fail
                // IsSaturdayMidnight move to GetWeekStartSaturday's result.
                if (schedule.Date != DateTime.MinValue && !IsSaturdayMidnight(schedule.Date))
                {
                    DateTime oldDate = schedule.Date;
                    schedule.Date = GetWeekStartSaturday(schedule.Date);
                    report += StringResolver.GetString(-280947903) + schedule.ID
                        + StringResolver.GetString(-280924748) + oldDate.ToString(StringResolver.GetString(-280912521))
                        + StringResolver.GetString(-280921399) + schedule.Date.ToString(StringResolver.GetString(-280912521))
                        + StringResolver.GetString(-280924738) + Environment.NewLine;
                }

                // The boolean flag becomes HospitalityStatus 1 and is then cleared, so a second
                // run finds nothing to convert.
                if (schedule.AvailableForHospitality)
                {
                    schedule.HospitalityStatus = 1;
                    schedule.AvailableForHospitality = false;
                    report += StringResolver.GetString(-280948074) + schedule.Date.ToString(context.App.Settings.ShortDateFormat) + Environment.NewLine;
                }

                // The stream flag is cleared when a speaker is confirmed. For language group -2
                // only, it is also cleared when an approved request covers the meeting date,
                // looked up without its time part.
                if (schedule.PublicTalkJWStream
                    && (schedule.SpeakerConfirmed || (schedule.LanguageGroupID == -2 && approvedDates.Contains(schedule.Date.Date))))
                {
                    schedule.PublicTalkJWStream = false;
                    report += StringResolver.GetString(-280948188) + schedule.Date.ToString(context.App.Settings.ShortDateFormat) + Environment.NewLine;
                }

                // Expiry is filled after the date move, so it is set from the Saturday date.
                if (!HelperMethods.HasValidExpiryDate(schedule.ExpiryDate))
                {
                    schedule.SetExpiryDate();
                    report += StringResolver.GetString(-280948121) + schedule.Date.ToString(context.App.Settings.ShortDateFormat)
                        + StringResolver.GetString(-280948464) + schedule.ID
                        + StringResolver.GetString(-280927084) + schedule.ExpiryDate.Value.ToString(context.App.Settings.ShortDateFormat)
                        + Environment.NewLine;
                }
            }

            return report;
        }
    }

    /// <summary>
    /// Normalizes weekend assignment dates, fills missing expiry dates, moves public talk notes,
    /// and deletes Watchtower reader assignments in the coming overseer visit week. Permission
    /// checks gate every step except the expiry fill.
    /// </summary>
    private static string BuildAssignmentReport(CongregationDataViewModel data)
    {
        AssignmentContext context = new AssignmentContext { App = data };

        using (DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280948134), null, null, false, false))
        {
            string report = string.Empty;

            foreach (Assignment assignment in context.App.Assignments.ToList())
            {
                // The date move needs edit rights on weekend assignments, a set date, and a public
                // or weekend assignment type. All other assignments keep their dates.
                if (AccessRules.CanEditDataType(context.App, DataTypes.AssignmentWeekend)
                    && assignment.Date != DateTime.MinValue
                    && HelperMethods.IsPublicOrWeekendAssignment(assignment.Type)
                    && !IsSaturdayMidnight(assignment.Date))
                {
                    DateTime oldDate = assignment.Date;
                    assignment.Date = GetWeekStartSaturday(assignment.Date);
                    report += StringResolver.GetString(-280945223) + context.App.GetAssignmentTypeName(assignment.Type)
                        + StringResolver.GetString(-280945259) + context.App.GetAssignmentAssigneeName(assignment)
                        + StringResolver.GetString(-280945255) + assignment.ID.ToString()
                        + StringResolver.GetString(-280924748) + oldDate.ToString(StringResolver.GetString(-280912521))
                        + StringResolver.GetString(-280921399) + assignment.Date.ToString(StringResolver.GetString(-280912521))
                        + StringResolver.GetString(-280924738) + Environment.NewLine;
                }

                // No permission gates this step, so every assignment without a valid expiry date
                // gets one.
                if (!HelperMethods.HasValidExpiryDate(assignment.ExpiryDate))
                {
                    assignment.SetExpiryDate();
                    report += StringResolver.GetString(-280945195) + assignment.Date.ToString(context.App.Settings.ShortDateFormat)
                        + StringResolver.GetString(-280925156) + context.App.GetAssignmentTypeName(assignment.Type)
                        + StringResolver.GetString(-280925156) + context.App.GetAssignmentAssigneeName(assignment)
                        + StringResolver.GetString(-280948709) + assignment.ID.ToString()
                        + StringResolver.GetString(-280927084) + assignment.ExpiryDate.Value.ToString(context.App.Settings.ShortDateFormat)
                        + Environment.NewLine;
                }
            }

            // Notes are moved only for users who may edit public talk assignments. The sub-report
            // is appended here and runs inside this method's diagnostic scope.
            if (AccessRules.CanEditDataType(context.App, DataTypes.AssignmentPublicTalk))
            {
                report += BuildAwayTalkNotesReport(context.App);
            }

            if (AccessRules.CanEditDataType(context.App, DataTypes.AssignmentWeekend))
            {
                // ToList copies the matches before DeleteAssignmentById runs. The person is logged
                // from UserID.
                foreach (Assignment assignment in context.App.AssignmentsList.Where(context.IsWatchtowerReaderDue).ToList())
                {
                    report += StringResolver.GetString(-280945387) + assignment.Date.ToString(context.App.Settings.ShortDateFormat)
                        + StringResolver.GetString(-280913476) + context.App.GetPersonLabel(assignment.UserID, NameFormat.FullName, false)
                        + Environment.NewLine;
                    context.App.DeleteAssignmentById(assignment.ID);
                }
            }

            return report;
        }
    }

    /// <summary>
    /// Moves note and song fields between public talk assignments and weekend schedules, clearing
    /// the source value each time. It returns one log line per changed record and checks no
    /// permission itself.
    /// </summary>
    private static string BuildAwayTalkNotesReport(CongregationDataViewModel data)
    {
        string report = string.Empty;

        // For away talks with a set date and non-blank LocalNotes, LocalNotes replace Notes,
        // overwriting what Notes held, and are then emptied.
        foreach (Assignment assignment in data.AssignmentsList
            .Where(a => a.Date != DateTime.MinValue && a.Type == AssignmentTypes.AwayPublicTalk && !string.IsNullOrWhiteSpace(a.LocalNotes))
            .ToList())
        {
            assignment.Notes = assignment.LocalNotes;
            assignment.LocalNotes = string.Empty;
            report += StringResolver.GetString(-280945484) + data.GetAssignmentAssigneeName(assignment)
                + StringResolver.GetString(-280916254) + assignment.Date.ToString(data.Settings.ShortDateFormat)
                + Environment.NewLine;
        }

        // Local talks with a song or any non-blank notes are selected. Each such value moves onto
        // the weekend schedule with the same date and language group.
        foreach (Assignment assignment in data.AssignmentsList
            .Where(a => a.Date != DateTime.MinValue && a.Type == AssignmentTypes.LocalPublicTalk
                && (a.Song.HasValue || !string.IsNullOrWhiteSpace(a.LocalNotes) || !string.IsNullOrWhiteSpace(a.PublicNotes)))
            .ToList())
        {
            AssignmentMatchContext match = new AssignmentMatchContext { Assignment = assignment };
            // Takes the first schedule in WeekendMeetingSchedules order with the same date (time
            // ignored) and language group. If none matches, the assignment keeps its fields and
            // nothing is logged.
            WeekendMeetingSchedule schedule = data.WeekendMeetingSchedules.FirstOrDefault(match.IsSameMeeting);
            if (schedule == null)
            {
                continue;
            }

            List<string> movedFields = new List<string>();

            if (match.Assignment.Song.HasValue)
            {
                // Song, LocalNotes and PublicNotes each overwrite the schedule's value and are
                // then cleared on the assignment. movedFields collects one resolved label per
                // moved field for the log line.
                schedule.OpeningSong = match.Assignment.Song;
                match.Assignment.Song = null;
                movedFields.Add(StringResolver.GetString(-280945411));
            }

            if (!string.IsNullOrWhiteSpace(match.Assignment.LocalNotes))
            {
                schedule.LocalNotes = match.Assignment.LocalNotes;
                match.Assignment.LocalNotes = string.Empty;
                movedFields.Add(StringResolver.GetString(-280945458));
            }

            if (!string.IsNullOrWhiteSpace(match.Assignment.PublicNotes))
            {
                schedule.PublicNotes = match.Assignment.PublicNotes;
                match.Assignment.PublicNotes = string.Empty;
                movedFields.Add(StringResolver.GetString(-280945448));
            }

            if (CollectionHelpers.HasElements(movedFields))
            {
                // Labels are joined with a resolved separator, and the line ends with the
                // assignment date.
                report += StringResolver.GetString(-280945611) + string.Join(StringResolver.GetString(-280914452), movedFields)
                    + StringResolver.GetString(-280924748) + match.Assignment.Date.ToString(data.Settings.ShortDateFormat)
                    + Environment.NewLine;
            }
        }

        return report;
    }

    /// <summary>
    /// Deletes duties with unset dates, then deletes custom schedule duties whose role ID is
    /// missing from RolesList, then fills missing expiry dates on the duties that remain, logging
    /// each change.
    /// </summary>
    private static string BuildDutyReport(CongregationDataViewModel data)
    {
        DutyReportContext context = new DutyReportContext { Context = data };

        using (DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280945541), null, null, false, false))
        {
            string report = string.Empty;

            // This loop deletes duties with unset dates. ToList takes a snapshot before the
            // deletions, as in the loop below.
            foreach (Duty duty in context.Context.DutiesList.Where(DelegateCache.Instance.IsUnsetDate).ToList())
            {
                report += StringResolver.GetString(-280945581) + context.Context.GetDutyDisplayName(duty)
                    + StringResolver.GetString(-280925156) + context.Context.GetAssigneeName(duty, NameFormat.FullName)
                    + StringResolver.GetString(-280944754) + duty.ID.ToString()
                    + StringResolver.GetString(-280921940) + Environment.NewLine;
                context.Context.DeleteDutyById(duty.ID);
            }

            // Both deletion passes run before the expiry pass, so deleted duties never get an
            // expiry set.
            foreach (Duty duty in context.Context.DutiesList.Where(context.IsCustomRoleUnassigned).ToList())
            {
                report += StringResolver.GetString(-280944740) + duty.Date.ToString(context.Context.Settings.ShortDateFormat)
                    + StringResolver.GetString(-280925156) + context.Context.GetAssigneeName(duty, NameFormat.FullName)
                    + StringResolver.GetString(-280944754) + duty.ID.ToString()
                    + StringResolver.GetString(-280944687) + duty.CustomScheduleRoleID.ToString()
                    + StringResolver.GetString(-280921940) + Environment.NewLine;
                context.Context.DeleteDutyById(duty.ID);
            }

            // No deletion happens in this loop, so Duties is enumerated directly.
            foreach (Duty duty in context.Context.Duties.Where(d => !HelperMethods.HasValidExpiryDate(d.ExpiryDate)))
            {
                duty.SetExpiryDate();
                report += StringResolver.GetString(-280944849) + duty.Date.ToString(context.Context.Settings.ShortDateFormat)
                    + StringResolver.GetString(-280925156) + context.Context.GetDutyDisplayName(duty)
                    + StringResolver.GetString(-280925156) + context.Context.GetAssigneeName(duty, NameFormat.FullName)
                    + StringResolver.GetString(-280944754) + duty.ID.ToString()
                    + StringResolver.GetString(-280927084) + duty.ExpiryDate.Value.ToString(context.Context.Settings.ShortDateFormat)
                    + Environment.NewLine;
            }

            return report;
        }
    }

    /// <summary>
    /// The next circuit overseer visit that has not started yet, or null.
    /// </summary>
    private static CongregationEvent FindUpcomingOverseerVisit(CongregationDataViewModel data)
    {
        // Returns the first match in CongregationEventsList order, which is the earliest only if
        // the list is sorted by start. An event that started an hour ago is excluded. A null
        // StartDate compares false, so any returned event has a StartDate.
        return data.CongregationEventsList.FirstOrDefault(e => e.Type == EventTypes.CircuitOverseer && e.StartDate >= DateTime.Now);
    }

    /// <summary>
    /// Holds the data so IsOverseerVisitDue can read it when passed to Where.
    /// </summary>
    private sealed class AssignmentReportContext
    {
        public CongregationDataViewModel App;

        /// <summary>
        /// In the midweek meeting of the coming overseer visit, in its language group, the
        /// auxiliary classes and the congregation Bible study (conductor and reader) are not held.
        /// </summary>
        internal bool IsOverseerVisitDue(CLMAssignment assignment)
        {
            CongregationEvent visit = FindUpcomingOverseerVisit(App);
            // For a visit starting on a Tuesday, two days back is a Sunday, and the next Monday is
            // the day before the start. Schools numbered 1 or lower are kept unless the part is
            // CBS or CBSReader.
            return visit != null && assignment.LanguageGroupID == visit.LanguageGroupID
                && assignment.Date.Date == HelperMethods.GetNextWeekday(visit.StartDate.Value.AddDays(-2), DayOfWeek.Monday).Date
                && (assignment.School > 1 || assignment.PartType == PartTypes.CBS || assignment.PartType == PartTypes.CBSReader);
        }
    }

    /// <summary>
    /// Holds the data so IsConfirmedForCongregation can be used as a Where predicate.
    /// </summary>
    private sealed class PublicSpeakerRequestFilterContext
    {
        public CongregationDataViewModel App;

        internal bool IsConfirmedForCongregation(PublicSpeakerRequest request)
        {
            // Matches only requests whose requester ID equals this congregation's ID.
            return request.RequesterCongregationID == App.Congregation.ID
                && (request.RequestStatus == PublicSpeakerRequestStatuses.Confirmed || request.RequestStatus == PublicSpeakerRequestStatuses.ConfirmedUpdated);
        }
    }

    /// <summary>
    /// Holds the data so IsWatchtowerReaderDue can read it when passed to Where.
    /// </summary>
    private sealed class AssignmentContext
    {
        public CongregationDataViewModel App;

        /// <summary>
        /// At the weekend meeting of the coming overseer visit, in its language group, there is no
        /// Watchtower reader.
        /// </summary>
        internal bool IsWatchtowerReaderDue(Assignment assignment)
        {
            CongregationEvent visit = FindUpcomingOverseerVisit(App);
            // A visit starting on a Tuesday gives the Saturday four days later. The match also
            // needs the Watchtower reader type and the visit's language group.
            return visit != null && assignment.Type == AssignmentTypes.WatchtowerReader && assignment.LanguageGroupID == visit.LanguageGroupID
                && assignment.Date.Date == HelperMethods.GetNextWeekday(visit.StartDate.Value, DayOfWeek.Saturday).Date;
        }
    }

    /// <summary>
    /// Holds one assignment so IsSameMeeting can be passed to FirstOrDefault.
    /// </summary>
    private sealed class AssignmentMatchContext
    {
        public Assignment Assignment;

        internal bool IsSameMeeting(WeekendMeetingSchedule schedule)
        {
            // Dates are compared without the time of day.
            return schedule.Date.Date == Assignment.Date.Date && schedule.LanguageGroupID == Assignment.LanguageGroupID;
        }
    }

    /// <summary>
    /// Holds the data so IsCustomRoleUnassigned can read RolesList.
    /// </summary>
    private sealed class DutyReportContext
    {
        public CongregationDataViewModel Context;

        /// <summary>
        /// A custom schedule duty whose role is not (or no longer) among the roles.
        /// </summary>
        internal bool IsCustomRoleUnassigned(Duty duty)
        {
            // RolesList is scanned once per duty. If RolesList is empty, every custom schedule
            // duty matches and is deleted.
            return duty.IsCustomScheduleDuty && !Context.RolesList.Any(role => role.ID == duty.CustomScheduleRoleID);
        }
    }
}
