/*
 * Rebuilds the weekend-meeting alert properties of the assignment view model from this.context. It
 * scans upcoming Saturdays and fills fixed sets of six date and display slots for four kinds of
 * finding: public talks with no speaker or outline, talks whose speaker IsPersonAwayOn reports
 * away, weekend assignment types with no entry, and weekend assignments whose person is away.
 * RefreshDisplays first clears every slot and summary, then runs a public-talk pass over a span of
 * months and a weekend-assignment pass over a span of weeks. Both passes skip Saturdays for which
 * FindWeekendCongregationEvent returns an event. Four local counters decide which slot each
 * finding fills and, at the end, which summary strings are set.
 */
using System;
using System.Linq;
using MicroMvvm;


namespace PublicSpeakerSharing

{
    internal sealed partial class AssignmentViewModel : ObservableObject
    {
        /// <summary>
        /// Recomputes every alert slot and summary in one call and keeps no state between calls
        /// beyond the properties it writes. Each counter sends its nth finding to slot n for n from
        /// 1 to 6. The 7th finding appends StringResolver.GetString(-280816346) to slot 6, and
        /// later findings only raise the count, so the slots show at most six items while the
        /// summary shows the true total. Example: 9 unscheduled talks fill slots 1 to 6, extend
        /// slot 6 once, and give a summary starting with 9.
        /// </summary>
        private void RefreshDisplays()
        {
            // Every output is cleared first, so a slot not reached in this run cannot keep a
            // finding from an earlier call; the summaries stay empty unless the checks at the end
            // set them.
            this.PublicTalksScheduledDisplay = this.PublicTalksNotScheduledDisplay = string.Empty;

            // Date slots go back to default, which is the value any slot this run leaves unfilled
            // will hold.
            this.PublicTalksNotScheduled1Date = this.PublicTalksNotScheduled2Date = this.PublicTalksNotScheduled3Date = this.PublicTalksNotScheduled4Date = this.PublicTalksNotScheduled5Date = this.PublicTalksNotScheduled6Date = default;
            this.PublicTalksNotScheduled1Display = this.PublicTalksNotScheduled2Display = this.PublicTalksNotScheduled3Display = this.PublicTalksNotScheduled4Display = this.PublicTalksNotScheduled5Display = this.PublicTalksNotScheduled6Display = string.Empty;

            // Counts weeks whose public talk lacks a speaker or an outline; it picks the
            // PublicTalksNotScheduled slot and feeds the summary.
            int notScheduledTalks = 0;
            this.PublicTalksAwayConflictsDisplay = string.Empty;

            this.PublicTalksAwayConflicts1Date = this.PublicTalksAwayConflicts2Date = this.PublicTalksAwayConflicts3Date = this.PublicTalksAwayConflicts4Date = this.PublicTalksAwayConflicts5Date = this.PublicTalksAwayConflicts6Date = default;
            this.PublicTalksAwayConflicts1Display = this.PublicTalksAwayConflicts2Display = this.PublicTalksAwayConflicts3Display = this.PublicTalksAwayConflicts4Display = this.PublicTalksAwayConflicts5Display = this.PublicTalksAwayConflicts6Display = string.Empty;


            // Shared by two checks, the local talk's speaker being away and any away public talk
            // whose speaker is away, so both kinds fill the same six PublicTalksAwayConflicts
            // slots in the order they are found.
            int awayTalkConflicts = 0;
            this.WeekendAssignmentsNotScheduledDisplay = this.WeekendAssignmentsScheduledDisplay = string.Empty;
            this.WeekendAssignmentsNotScheduled1Date = this.WeekendAssignmentsNotScheduled2Date = this.WeekendAssignmentsNotScheduled3Date = this.WeekendAssignmentsNotScheduled4Date = this.WeekendAssignmentsNotScheduled5Date = this.WeekendAssignmentsNotScheduled6Date = default;
            this.WeekendAssignmentsNotScheduled1Display = this.WeekendAssignmentsNotScheduled2Display = this.WeekendAssignmentsNotScheduled3Display = this.WeekendAssignmentsNotScheduled4Display = this.WeekendAssignmentsNotScheduled5Display = this.WeekendAssignmentsNotScheduled6Display = string.Empty;

            // Counts every missing pair of Saturday and assignment type, so one weekend can add
            // several entries.
            int notScheduledAssignments = 0;
            this.WeekendAwayConflictsDisplay = string.Empty;
            this.WeekendAwayConflicts1Date = this.WeekendAwayConflicts2Date = this.WeekendAwayConflicts3Date = this.WeekendAwayConflicts4Date = this.WeekendAwayConflicts5Date = this.WeekendAwayConflicts6Date = default;
            this.WeekendAwayConflicts1Display = this.WeekendAwayConflicts2Display = this.WeekendAwayConflicts3Display = this.WeekendAwayConflicts4Display = this.WeekendAwayConflicts5Display = this.WeekendAwayConflicts6Display = string.Empty;

            // Counts scheduled weekend assignments whose person is reported away on the meeting
            // date.
            int awayAssignmentConflicts = 0;

            // Read once, so both passes start from the same instant even if the clock passes
            // midnight between them.
            System.DateTime today = System.DateTime.Now;
            {
                // The next Saturday is searched from yesterday rather than from today; the weekend
                // pass uses the same starting point.
                var firstSaturday = NWS_Desktop.Helpers.HelperMethods.GetNextWeekday(today.AddDays(-1), System.DayOfWeek.Saturday);
                // Steps one week at a time across PublicTalksNotScheduledPeriod months measured
                // with AddMonths. Example: with a period of 3 the loop covers Saturdays from
                // firstSaturday up to, but not including, firstSaturday plus three calendar
                // months, about 13 weeks. A period of 0 or less runs no iterations.
                for (var i = firstSaturday; i < firstSaturday.AddMonths(this.context.Settings.PublicTalksNotScheduledPeriod); i = i.AddDays(7))
                {
                    // Weeks for which FindWeekendCongregationEvent, called with -2, returns an
                    // event are skipped entirely, so neither missing talks nor away conflicts,
                    // away public talks included, are reported for them.
                    if (NWS_Desktop.Helpers.HelperMethods.FindWeekendCongregationEvent(this.context, i, -2, null) == null)
                    {
                        // LastOrDefault matches on Date alone, of any Type, so if several entries
                        // share the Saturday the last one in AssignmentsList is the one checked.
                        NWS_Desktop.Models.Assignment assignment = this.context.AssignmentsList.LastOrDefault(x => x.Date == i);
                        // Converts the Saturday i into a meeting date and time, passing no
                        // congregation; the displays format this value, while the Date slots keep
                        // the Saturday i.
                        var meetingDate = NWS_Desktop.Helpers.HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(i, this.context, null, null, 0, true);
                        // A week counts as unscheduled when there is no entry, when it has neither
                        // a positive UserID nor a visiting speaker name, or when it has neither a
                        // non-zero OutlineNumber nor an outline name. Example: UserID 0 with
                        // VisitingSpeakerName set and OutlineNumber 15 passes every test and goes
                        // on to the away check, but the same entry with OutlineNumber 0 and a
                        // blank OutlineName is counted here.
                        if (assignment == null || (assignment.UserID <= 0 && string.IsNullOrWhiteSpace(assignment.VisitingSpeakerName)) || (assignment.OutlineNumber == 0 && string.IsNullOrWhiteSpace(assignment.OutlineName)))
                        {
                            // Incremented before the comparisons, so the first finding has count 1
                            // and lands in slot 1.
                            ++notScheduledTalks;
                            if (notScheduledTalks == 1)
                            {
                                // Slot 1 holds only the formatted meeting date; slots 2 to 6 put
                                // StringResolver.GetString(-280913476) in front of it.
                                this.PublicTalksNotScheduled1Date = i;
                                this.PublicTalksNotScheduled1Display = meetingDate.Date.ToString(this.context.Settings.ShortDateFormat);
                            }
                            else if (notScheduledTalks == 2)
                            {
                                this.PublicTalksNotScheduled2Date = i;
                                // Slots fill in the order findings occur, week by week, so slot 1
                                // holds the earliest unscheduled Saturday and slot 2 the next.
                                this.PublicTalksNotScheduled2Display = StringResolver.GetString(-280913476) + meetingDate.Date.ToString(this.context.Settings.ShortDateFormat);
                            }
                            else if (notScheduledTalks == 3)
                            {
                                this.PublicTalksNotScheduled3Date = i;
                                this.PublicTalksNotScheduled3Display = StringResolver.GetString(-280913476) + meetingDate.Date.ToString(this.context.Settings.ShortDateFormat);
                            }
                            else if (notScheduledTalks == 4)
                            {
                                this.PublicTalksNotScheduled4Date = i;
                                this.PublicTalksNotScheduled4Display = StringResolver.GetString(-280913476) + meetingDate.Date.ToString(this.context.Settings.ShortDateFormat);
                            }
                            else if (notScheduledTalks == 5)
                            {
                                this.PublicTalksNotScheduled5Date = i;
                                this.PublicTalksNotScheduled5Display = StringResolver.GetString(-280913476) + meetingDate.Date.ToString(this.context.Settings.ShortDateFormat);
                            }
                            else if (notScheduledTalks == 6)
                            {
                                this.PublicTalksNotScheduled6Date = i;
                                this.PublicTalksNotScheduled6Display = StringResolver.GetString(-280913476) + meetingDate.Date.ToString(this.context.Settings.ShortDateFormat);
                            }
                            else if (notScheduledTalks == 7)
                            {
                                // A 7th finding only appends StringResolver.GetString(-280816346)
                                // to slot 6; counts of 8 and above match no branch and change no
                                // slot.
                                this.PublicTalksNotScheduled6Display += StringResolver.GetString(-280816346);
                            }
                        }
                        else if (this.context.IsPersonAwayOn(assignment.UserID, meetingDate.Date))
                        {
                            // Reached only when the talk counts as scheduled, so a week's local
                            // talk is never both unscheduled and an away conflict; the check uses
                            // the date part of meetingDate.
                            ++awayTalkConflicts;
                            if (awayTalkConflicts == 1)
                            {
                                this.PublicTalksAwayConflicts1Date = i;
                                // Conflict entries join the meeting value formatted with
                                // ShortDateFormat, the speaker's full name, and ProgramUI.Local
                                // placed between StringResolver.GetString(-280916585) and
                                // -280914433; the away-talk loop builds the same shape with
                                // ProgramUI.AwayPublicSpeaker.
                                this.PublicTalksAwayConflicts1Display = meetingDate.ToString(this.context.Settings.ShortDateFormat) + StringResolver.GetString(-280913476) + this.context.GetPersonLabel(assignment.UserID, NWS_Desktop.UI_Objects.Enums.NameFormat.FullName, false) + StringResolver.GetString(-280916585) + this.context.ProgramUI.Local + StringResolver.GetString(-280914433);
                            }
                            else if (awayTalkConflicts == 2)
                            {
                                this.PublicTalksAwayConflicts2Date = i;
                                this.PublicTalksAwayConflicts2Display = StringResolver.GetString(-280913476) + meetingDate.ToString(this.context.Settings.ShortDateFormat) + StringResolver.GetString(-280913476) + this.context.GetPersonLabel(assignment.UserID, NWS_Desktop.UI_Objects.Enums.NameFormat.FullName, false) + StringResolver.GetString(-280916585) + this.context.ProgramUI.Local + StringResolver.GetString(-280914433);
                            }
                            else if (awayTalkConflicts == 3)
                            {
                                this.PublicTalksAwayConflicts3Date = i;
                                this.PublicTalksAwayConflicts3Display = StringResolver.GetString(-280913476) + meetingDate.ToString(this.context.Settings.ShortDateFormat) + StringResolver.GetString(-280913476) + this.context.GetPersonLabel(assignment.UserID, NWS_Desktop.UI_Objects.Enums.NameFormat.FullName, false) + StringResolver.GetString(-280916585) + this.context.ProgramUI.Local + StringResolver.GetString(-280914433);
                            }
                            else if (awayTalkConflicts == 4)
                            {
                                this.PublicTalksAwayConflicts4Date = i;
                                this.PublicTalksAwayConflicts4Display = StringResolver.GetString(-280913476) + meetingDate.ToString(this.context.Settings.ShortDateFormat) + StringResolver.GetString(-280913476) + this.context.GetPersonLabel(assignment.UserID, NWS_Desktop.UI_Objects.Enums.NameFormat.FullName, false) + StringResolver.GetString(-280916585) + this.context.ProgramUI.Local + StringResolver.GetString(-280914433);
                            }
                            else if (awayTalkConflicts == 5)
                            {
                                this.PublicTalksAwayConflicts5Date = i;
                                this.PublicTalksAwayConflicts5Display = StringResolver.GetString(-280913476) + meetingDate.ToString(this.context.Settings.ShortDateFormat) + StringResolver.GetString(-280913476) + this.context.GetPersonLabel(assignment.UserID, NWS_Desktop.UI_Objects.Enums.NameFormat.FullName, false) + StringResolver.GetString(-280916585) + this.context.ProgramUI.Local + StringResolver.GetString(-280914433);
                            }
                            else if (awayTalkConflicts == 6)
                            {
                                this.PublicTalksAwayConflicts6Date = i;
                                this.PublicTalksAwayConflicts6Display = StringResolver.GetString(-280913476) + meetingDate.ToString(this.context.Settings.ShortDateFormat) + StringResolver.GetString(-280913476) + this.context.GetPersonLabel(assignment.UserID, NWS_Desktop.UI_Objects.Enums.NameFormat.FullName, false) + StringResolver.GetString(-280916585) + this.context.ProgramUI.Local + StringResolver.GetString(-280914433);
                            }
                            else if (awayTalkConflicts == 7)
                            {
                                // Same overflow rule as the unscheduled slots: the 7th conflict
                                // extends slot 6 and later ones are only counted.
                                this.PublicTalksAwayConflicts6Display += StringResolver.GetString(-280816346);
                            }
                        }

                        // Runs for every examined week whether or not the local talk was
                        // scheduled, checking each AwayPublicTalk entry dated on that Saturday;
                        // each match can add one conflict.
                        foreach (var awayTalk in this.context.AssignmentsList.Where(x => x.Type == NWS_Desktop.UI_Objects.Enums.AssignmentTypes.AwayPublicTalk && x.Date == i))
                        {
                            // Looks up the congregation by OutgoingTalkCongregationID; when none
                            // matches, null is passed on to the date conversion.
                            var congregation = this.context.PublicSpeakerCongregationsList.FirstOrDefault(x => x.ID == awayTalk.OutgoingTalkCongregationID);
                            // Unlike meetingDate, this passes the away congregation to the
                            // conversion, and the result is the value both tested and displayed.
                            var awayDate = NWS_Desktop.Helpers.HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(i, this.context, null, congregation, 0, true);
                            if (this.context.IsPersonAwayOn(awayTalk.UserID, awayDate.Date))
                            {
                                // Continues the counter used by the local check, so if the local
                                // speaker already took slot 1, the first away-talk conflict goes
                                // to slot 2.
                                ++awayTalkConflicts;
                                if (awayTalkConflicts == 1)
                                {
                                    this.PublicTalksAwayConflicts1Date = i;
                                    // This is slot 1 only when the local check found no conflict,
                                    // and like other slot 1 entries it has no leading prefix.
                                    this.PublicTalksAwayConflicts1Display = awayDate.ToString(this.context.Settings.ShortDateFormat) + StringResolver.GetString(-280913476) + this.context.GetPersonLabel(awayTalk.UserID, NWS_Desktop.UI_Objects.Enums.NameFormat.FullName, false) + StringResolver.GetString(-280916585) + this.context.ProgramUI.AwayPublicSpeaker + StringResolver.GetString(-280914433);
                                }
                                else if (awayTalkConflicts == 2)
                                {
                                    this.PublicTalksAwayConflicts2Date = i;
                                    this.PublicTalksAwayConflicts2Display = StringResolver.GetString(-280913476) + awayDate.ToString(this.context.Settings.ShortDateFormat) + StringResolver.GetString(-280913476) + this.context.GetPersonLabel(awayTalk.UserID, NWS_Desktop.UI_Objects.Enums.NameFormat.FullName, false) + StringResolver.GetString(-280916585) + this.context.ProgramUI.AwayPublicSpeaker + StringResolver.GetString(-280914433);
                                }
                                else if (awayTalkConflicts == 3)
                                {
                                    this.PublicTalksAwayConflicts3Date = i;
                                    this.PublicTalksAwayConflicts3Display = StringResolver.GetString(-280913476) + awayDate.ToString(this.context.Settings.ShortDateFormat) + StringResolver.GetString(-280913476) + this.context.GetPersonLabel(awayTalk.UserID, NWS_Desktop.UI_Objects.Enums.NameFormat.FullName, false) + StringResolver.GetString(-280916585) + this.context.ProgramUI.AwayPublicSpeaker + StringResolver.GetString(-280914433);
                                }
                                else if (awayTalkConflicts == 4)
                                {
                                    this.PublicTalksAwayConflicts4Date = i;
                                    this.PublicTalksAwayConflicts4Display = StringResolver.GetString(-280913476) + awayDate.ToString(this.context.Settings.ShortDateFormat) + StringResolver.GetString(-280913476) + this.context.GetPersonLabel(awayTalk.UserID, NWS_Desktop.UI_Objects.Enums.NameFormat.FullName, false) + StringResolver.GetString(-280916585) + this.context.ProgramUI.AwayPublicSpeaker + StringResolver.GetString(-280914433);
                                }
                                else if (awayTalkConflicts == 5)
                                {
                                    this.PublicTalksAwayConflicts5Date = i;
                                    this.PublicTalksAwayConflicts5Display = StringResolver.GetString(-280913476) + awayDate.ToString(this.context.Settings.ShortDateFormat) + StringResolver.GetString(-280913476) + this.context.GetPersonLabel(awayTalk.UserID, NWS_Desktop.UI_Objects.Enums.NameFormat.FullName, false) + StringResolver.GetString(-280916585) + this.context.ProgramUI.AwayPublicSpeaker + StringResolver.GetString(-280914433);
                                }
                                else if (awayTalkConflicts == 6)
                                {
                                    this.PublicTalksAwayConflicts6Date = i;
                                    this.PublicTalksAwayConflicts6Display = StringResolver.GetString(-280913476) + awayDate.ToString(this.context.Settings.ShortDateFormat) + StringResolver.GetString(-280913476) + this.context.GetPersonLabel(awayTalk.UserID, NWS_Desktop.UI_Objects.Enums.NameFormat.FullName, false) + StringResolver.GetString(-280916585) + this.context.ProgramUI.AwayPublicSpeaker + StringResolver.GetString(-280914433);
                                }
                                else if (awayTalkConflicts == 7)
                                {
                                    // Seventh shared conflict; from here on the away loop, like
                                    // the local check, only adds to the count.
                                    this.PublicTalksAwayConflicts6Display += StringResolver.GetString(-280816346);
                                }
                            }
                        }
                    }
                }

                // Same starting Saturday as the public-talk pass, computed again from the same
                // today.
                var firstWeekendSaturday = NWS_Desktop.Helpers.HelperMethods.GetNextWeekday(today.AddDays(-1), System.DayOfWeek.Saturday);
                // This pass is bounded in weeks, WeekendAssignmentsNotScheduledPeriod times 7
                // days. Example: a period of 4 gives i equal to start, +7, +14 and +21, and stops
                // before start plus 28 days.
                for (var i = firstWeekendSaturday; i < firstWeekendSaturday.AddDays(this.context.Settings.WeekendAssignmentsNotScheduledPeriod * 7); i = i.AddDays(7))
                {
                    // Same event filter as the talk pass, so a skipped week adds to neither
                    // weekend count.
                    if (NWS_Desktop.Helpers.HelperMethods.FindWeekendCongregationEvent(this.context, i, -2, null) == null)
                    {
                        // Computed once per week with no congregation and shared by every
                        // assignment type checked for that Saturday.
                        var weekendDate = NWS_Desktop.Helpers.HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(i, this.context, null, null, 0, true);

                        // Walks every AssignmentTypes value in the order Enum.GetValues returns
                        // them, sorted by underlying value, which sets the order of findings
                        // within one week.
                        foreach (NWS_Desktop.UI_Objects.Enums.AssignmentTypes assignmentType in Enum.GetValues(typeof(NWS_Desktop.UI_Objects.Enums.AssignmentTypes)))
                        {
                            // The name is resolved for every type, including those the next test
                            // filters out.
                            var assignmentTypeName = this.context.GetAssignmentTypeName(assignmentType);
                            // Only types for which IsWeekendAssignmentNotScheduled returns true
                            // are checked for a missing entry or an away conflict.
                            if (IsWeekendAssignmentNotScheduled(assignmentType))
                            {
                                // FirstOrDefault takes the first entry of this type on the
                                // Saturday, whereas the talk pass takes the last entry of any
                                // type.
                                var scheduled = this.context.AssignmentsList.FirstOrDefault(x => x.Date == i && x.Type == assignmentType);
                                // Any entry of the type counts as scheduled here, with no test on
                                // UserID or names as the talk pass applies.
                                if (scheduled == null)
                                {
                                    ++notScheduledAssignments;
                                    if (notScheduledAssignments == 1)
                                    {
                                        this.WeekendAssignmentsNotScheduled1Date = i;
                                        // Entries join the date with the type name placed between
                                        // StringResolver.GetString(-280916585) and -280914433;
                                        // slots 2 to 6 again begin with -280913476.
                                        this.WeekendAssignmentsNotScheduled1Display = weekendDate.Date.ToString(this.context.Settings.ShortDateFormat) + StringResolver.GetString(-280916585) + assignmentTypeName + StringResolver.GetString(-280914433);
                                    }
                                    else if (notScheduledAssignments == 2)
                                    {
                                        this.WeekendAssignmentsNotScheduled2Date = i;
                                        this.WeekendAssignmentsNotScheduled2Display = StringResolver.GetString(-280913476) + weekendDate.Date.ToString(this.context.Settings.ShortDateFormat) + StringResolver.GetString(-280916585) + assignmentTypeName + StringResolver.GetString(-280914433);
                                    }
                                    else if (notScheduledAssignments == 3)
                                    {
                                        this.WeekendAssignmentsNotScheduled3Date = i;
                                        this.WeekendAssignmentsNotScheduled3Display = StringResolver.GetString(-280913476) + weekendDate.Date.ToString(this.context.Settings.ShortDateFormat) + StringResolver.GetString(-280916585) + assignmentTypeName + StringResolver.GetString(-280914433);
                                    }
                                    else if (notScheduledAssignments == 4)
                                    {
                                        this.WeekendAssignmentsNotScheduled4Date = i;
                                        this.WeekendAssignmentsNotScheduled4Display = StringResolver.GetString(-280913476) + weekendDate.Date.ToString(this.context.Settings.ShortDateFormat) + StringResolver.GetString(-280916585) + assignmentTypeName + StringResolver.GetString(-280914433);
                                    }
                                    else if (notScheduledAssignments == 5)
                                    {
                                        this.WeekendAssignmentsNotScheduled5Date = i;
                                        this.WeekendAssignmentsNotScheduled5Display = StringResolver.GetString(-280913476) + weekendDate.Date.ToString(this.context.Settings.ShortDateFormat) + StringResolver.GetString(-280916585) + assignmentTypeName + StringResolver.GetString(-280914433);
                                    }
                                    else if (notScheduledAssignments == 6)
                                    {
                                        this.WeekendAssignmentsNotScheduled6Date = i;
                                        this.WeekendAssignmentsNotScheduled6Display = StringResolver.GetString(-280913476) + weekendDate.Date.ToString(this.context.Settings.ShortDateFormat) + StringResolver.GetString(-280916585) + assignmentTypeName + StringResolver.GetString(-280914433);
                                    }
                                    else if (notScheduledAssignments == 7)
                                    {
                                        // A 7th missing pair extends slot 6; later pairs only
                                        // raise the count reported in the summary.
                                        this.WeekendAssignmentsNotScheduled6Display += StringResolver.GetString(-280816346);
                                    }
                                }
                                else if (this.context.IsPersonAwayOn(scheduled.UserID, weekendDate))
                                {
                                    // The person checked is the UserID of the entry found,
                                    // whatever its value.
                                    ++awayAssignmentConflicts;
                                    if (awayAssignmentConflicts == 1)
                                    {
                                        this.WeekendAwayConflicts1Date = i;
                                        // Weekend conflict entries carry the meeting value and the
                                        // person's full name but no type name.
                                        this.WeekendAwayConflicts1Display = weekendDate.ToString(this.context.Settings.ShortDateFormat) + StringResolver.GetString(-280913476) + this.context.GetPersonLabel(scheduled.UserID, NWS_Desktop.UI_Objects.Enums.NameFormat.FullName, false);
                                    }
                                    else if (awayAssignmentConflicts == 2)
                                    {
                                        this.WeekendAwayConflicts2Date = i;
                                        this.WeekendAwayConflicts2Display = StringResolver.GetString(-280913476) + weekendDate.ToString(this.context.Settings.ShortDateFormat) + StringResolver.GetString(-280913476) + this.context.GetPersonLabel(scheduled.UserID, NWS_Desktop.UI_Objects.Enums.NameFormat.FullName, false);
                                    }
                                    else if (awayAssignmentConflicts == 3)
                                    {
                                        this.WeekendAwayConflicts3Date = i;
                                        this.WeekendAwayConflicts3Display = StringResolver.GetString(-280913476) + weekendDate.ToString(this.context.Settings.ShortDateFormat) + StringResolver.GetString(-280913476) + this.context.GetPersonLabel(scheduled.UserID, NWS_Desktop.UI_Objects.Enums.NameFormat.FullName, false);
                                    }
                                    else if (awayAssignmentConflicts == 4)
                                    {
                                        this.WeekendAwayConflicts4Date = i;
                                        this.WeekendAwayConflicts4Display = StringResolver.GetString(-280913476) + weekendDate.ToString(this.context.Settings.ShortDateFormat) + StringResolver.GetString(-280913476) + this.context.GetPersonLabel(scheduled.UserID, NWS_Desktop.UI_Objects.Enums.NameFormat.FullName, false);
                                    }
                                    else if (awayAssignmentConflicts == 5)
                                    {
                                        this.WeekendAwayConflicts5Date = i;
                                        this.WeekendAwayConflicts5Display = StringResolver.GetString(-280913476) + weekendDate.ToString(this.context.Settings.ShortDateFormat) + StringResolver.GetString(-280913476) + this.context.GetPersonLabel(scheduled.UserID, NWS_Desktop.UI_Objects.Enums.NameFormat.FullName, false);
                                    }
                                    else if (awayAssignmentConflicts == 6)
                                    {
                                        this.WeekendAwayConflicts6Date = i;
                                        this.WeekendAwayConflicts6Display = StringResolver.GetString(-280913476) + weekendDate.ToString(this.context.Settings.ShortDateFormat) + StringResolver.GetString(-280913476) + this.context.GetPersonLabel(scheduled.UserID, NWS_Desktop.UI_Objects.Enums.NameFormat.FullName, false);
                                    }
                                    else if (awayAssignmentConflicts == 7)
                                    {
                                        // Same 7th-item rule for the weekend conflict slots.
                                        this.WeekendAwayConflicts6Display += StringResolver.GetString(-280816346);
                                    }
                                }
                            }
                        }
                    }
                }

                // The summary reports the full count, which can exceed the six slots. Example: 8
                // unscheduled talks give a summary starting with 8 even though only six dates
                // appear.
                if (notScheduledTalks > 0) this.PublicTalksNotScheduledDisplay = notScheduledTalks.ToString() + StringResolver.GetString(-280913476) + this.context.ProgramUI.PublicTalksNotScheduled;
                if (awayTalkConflicts > 0) this.PublicTalksAwayConflictsDisplay = awayTalkConflicts.ToString() + StringResolver.GetString(-280913476) + this.context.ProgramUI.AwayPeriodConflicts;
                // Set only when both talk counts are zero. It quotes PublicTalksNotScheduledPeriod
                // with the lower-cased Months label, so a period of 3 yields
                // AllPublicTalksScheduled followed by 3 and the months label.
                if (notScheduledTalks == 0 && awayTalkConflicts == 0) this.PublicTalksScheduledDisplay = this.context.ProgramUI.AllPublicTalksScheduled + StringResolver.GetString(-280916585) + this.context.Settings.PublicTalksNotScheduledPeriod.ToString() + StringResolver.GetString(-280913476) + this.context.ProgramUI.Months.ToLower() + StringResolver.GetString(-280914433);

                // Counts pairs of Saturday and type, so two missing types in one week add 2.
                if (notScheduledAssignments > 0) this.WeekendAssignmentsNotScheduledDisplay = notScheduledAssignments.ToString() + StringResolver.GetString(-280913476) + this.context.ProgramUI.WeekendAssignmentsNotScheduled;
                if (awayAssignmentConflicts > 0) this.WeekendAwayConflictsDisplay = awayAssignmentConflicts.ToString() + StringResolver.GetString(-280913476) + this.context.ProgramUI.AwayPeriodConflicts;
                // Mirrors the talk summary, quoting WeekendAssignmentsNotScheduledPeriod with the
                // lower-cased Weeks label, and only when both weekend counts are zero.
                if (notScheduledAssignments == 0 && awayAssignmentConflicts == 0) this.WeekendAssignmentsScheduledDisplay = this.context.ProgramUI.AllWeekendAssignmentsScheduled + StringResolver.GetString(-280916585) + this.context.Settings.WeekendAssignmentsNotScheduledPeriod.ToString() + StringResolver.GetString(-280913476) + this.context.ProgramUI.Weeks.ToLower() + StringResolver.GetString(-280914433);
            }
        }
    }
}
