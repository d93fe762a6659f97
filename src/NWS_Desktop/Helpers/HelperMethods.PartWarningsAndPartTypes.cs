/*
 * Builds warning texts and classifies meeting parts for scheduling. GetExistingPartWarningText and
 * GetExistingDutyWarningText list names of parts, assignments and duties, one per line, either for
 * a period derived from one date or for an inclusive date range. They read these from the shared
 * CongregationDataViewModel. GetPartsBetweenAllAwayDatesText lists a person's parts, assignments
 * and duties for which IsAssignmentAway reports true, each line prefixed with a short date. The
 * part-type predicates and lookups map PartTypes and ApplyPartTypes values to one another and to
 * schedule entries, and FindBestAssignment uses them to choose a weekday and return a person's
 * latest assignment on it.
 */
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace NWS_Desktop.Helpers
{
    public static partial class HelperMethods
    {

        #region Green/Red Circle Status and Existing Assigment Warnings

        /// <summary>
        /// Leaving endDate at default(DateTime) selects single-date mode; any other value makes
        /// startDate..endDate an inclusive range compared by calendar date only. The result has one
        /// title per line with the last line break trimmed, and is an empty string when nothing
        /// matches.
        /// </summary>
        public static string GetExistingPartWarningText(CongregationDataViewModel _nwsDataObject, Person person, DateTime startDate, DateTime endDate = default(DateTime), List<CLMAssignment> assignments = null)
        {
            var message = string.Empty;
            if (endDate == default(DateTime))
            {
                // In single-date mode the study conductor line is added only when startDate falls
                // on one of the two weekend meeting days configured for the congregation (this
                // year's or next year's).
                if (startDate.DayOfWeek == _nwsDataObject.Congregation.WeekendMeetingDay || startDate.DayOfWeek == _nwsDataObject.Congregation.WeekendMeetingDayNextYear)
                {
                    if (person.MatchesPersonIDOrID(_nwsDataObject.Congregation.WatchtowerStudyConductorPersonID))
                    {
                        message += _nwsDataObject.ProgramUI.WatchtowerStudyConductor + Environment.NewLine;
                    }
                }

                var weekStart = startDate;
                // A startDate a year or more in the past adds no part or assignment lines here, so
                // at most the conductor line is returned.
                if (weekStart > DateTime.Now.AddYears(-1))
                {
                    if (startDate.DayOfWeek == DayOfWeek.Saturday || startDate.DayOfWeek == DayOfWeek.Sunday)
                    {
                        weekStart = GetNextWeekday(startDate.AddDays(-1), DayOfWeek.Saturday);
                    }
                    else
                    {
                        weekStart = GetNextWeekday(startDate.AddDays(-6), DayOfWeek.Monday);
                    }

                    // When assignments is null the shared CLMAssignmentsList is searched instead;
                    // entries are matched by calendar date alone, ignoring the time of day.
                    foreach (var assignment in (assignments ?? _nwsDataObject.CLMAssignmentsList).Where(x => x.Date.Date == startDate.Date))
                    {
                        message += _nwsDataObject.GetPartDisplayTitle(assignment.Date, assignment.PartType, assignment.LanguageGroupID) + Environment.NewLine;
                    }

                    // General assignments always come from AssignmentsList; the assignments
                    // argument only replaces the CLM list.
                    foreach (var assignment in _nwsDataObject.AssignmentsList.Where(x => x.Date.Date == startDate.Date))
                    {
                        message += _nwsDataObject.GetAssignmentTypeName(assignment.Type) + Environment.NewLine;
                    }
                }
            }
            else
            {
                // In range mode the conductor line is added whatever dates the range covers.
                if (person.MatchesPersonIDOrID(_nwsDataObject.Congregation.WatchtowerStudyConductorPersonID))
                {
                    message += _nwsDataObject.ProgramUI.WatchtowerStudyConductor + Environment.NewLine;
                }

                // The startDate <= endDate term makes a reversed range match nothing. Example: a
                // range from a Monday to the following Sunday includes entries on all seven of
                // those days at any time of day.
                foreach (var assignment in (assignments ?? _nwsDataObject.CLMAssignmentsList).Where(x => (x.Date.Date >= startDate.Date && x.Date.Date <= endDate.Date && startDate.Date <= endDate.Date)))
                {
                    message += _nwsDataObject.GetPartDisplayTitle(assignment.Date, assignment.PartType, assignment.LanguageGroupID) + Environment.NewLine;
                }

                foreach (var assignment in _nwsDataObject.AssignmentsList.Where(x => (x.Date.Date >= startDate.Date && x.Date.Date <= endDate.Date && startDate.Date <= endDate.Date)))
                {
                    message += _nwsDataObject.GetAssignmentTypeName(assignment.Type) + Environment.NewLine;
                }
            }

            // Environment.NewLine on Windows is "\r\n", so trimming both characters removes the
            // break after the last appended line.
            return message.TrimEnd('\r', '\n');
        }

        /// <summary>
        /// Uses the same two modes as the part warning text but reads only DutiesList. In
        /// single-date mode the duties come from a window whose start is derived from startDate and
        /// whose length is DutiesAssignByPeriod days.
        /// </summary>
        public static string GetExistingDutyWarningText(CongregationDataViewModel _nwsDataObject, Person person, DateTime startDate, DateTime endDate = default(DateTime))
        {
            var message = string.Empty;
            if (endDate == default(DateTime))
            {
                var weekStart = startDate;
                // As in the part warning text, a startDate a year or more in the past lists
                // nothing.
                if (weekStart > DateTime.Now.AddYears(-1))
                {
                    var monday = GetMondayOfWeek(startDate);

                    // A Sunday can be the midweek meeting day of the following week; if the
                    // meeting computed for monday + 7 days falls on this Sunday, the window moves
                    // forward one week so the duty is counted with that meeting.
                    if (startDate.DayOfWeek == DayOfWeek.Sunday)
                    {
                        var meetingDay = MondayDateToCongregationMidweekMeetingDateTime(monday.AddDays(7), _nwsDataObject);
                        if (meetingDay.Date == startDate.Date)
                        {
                            monday = monday.AddDays(7);
                        }
                    }

                    var meetingDate = MondayDateToCongregationMidweekMeetingDateTime(monday, _nwsDataObject);
                    // The window starts on the week's Monday when startDate is that week's midweek
                    // meeting day, or when duties are grouped by week. Otherwise it starts on the
                    // Saturday that GetNextWeekday returns for the date six days earlier.
                    if (startDate.Date == meetingDate.Date || _nwsDataObject.CongregationSchedule.DutiesAssignByPeriod == (int)ScheduleGroupings.Week)
                    {
                        weekStart = monday;
                    }
                    else
                    {
                        weekStart = GetNextWeekday(startDate.AddDays(-6), DayOfWeek.Saturday);
                    }

                    // DutiesAssignByPeriod serves both as a ScheduleGroupings value and as a
                    // window length in days, with the end excluded. Example: with a length of 7
                    // and a Monday weekStart, duties from that Monday through the following Sunday
                    // are listed. Zero or a negative length lists nothing.
                    foreach (var assignment in _nwsDataObject.DutiesList.Where(x => x.Date.Date >= weekStart.Date && x.Date.Date < weekStart.Date.AddDays(_nwsDataObject.CongregationSchedule.DutiesAssignByPeriod)))
                    {
                        message += _nwsDataObject.GetDutyName(assignment.Type) + Environment.NewLine;
                    }
                }
            }
            else
            {
                foreach (var assignment in _nwsDataObject.DutiesList.Where(x => (x.Date.Date >= startDate.Date && x.Date.Date <= endDate.Date && startDate.Date <= endDate.Date)))
                {
                    message += _nwsDataObject.GetDutyName(assignment.Type) + Environment.NewLine;
                }
            }

            return message.TrimEnd('\r', '\n');
        }

        /// <summary>
        /// Appends "date - title" lines in five groups, in order: midweek parts, public talk or
        /// weekend assignments, other assignments, Monday or Saturday duties, then duties on other
        /// days. Midweek and weekend entries show the meeting date computed from the stored date
        /// rather than the stored date itself.
        /// </summary>
        public static string GetPartsBetweenAllAwayDatesText(CongregationDataViewModel _nwsDataObject, Person person)
        {
            var result = string.Empty;
            // An assistant's part is a part of its own, so both students are found by PersonID.
            foreach (var assignment in _nwsDataObject.CLMAssignmentsList.Where(x => x.PersonID == person.PersonID))
            {
                // The stored date goes through MondayDateToCongregationMidweekMeetingDateTime to
                // get the meeting date shown in the line; this runs for every matching part, away
                // or not.
                var studentMeetingTime = MondayDateToCongregationMidweekMeetingDateTime(assignment.Date, _nwsDataObject);
                // IsAssignmentAway takes one item per call, passed in the slot for its kind, with
                // the other two arguments null.
                if (_nwsDataObject.IsAssignmentAway(assignment, null, null))
                {
                    result += studentMeetingTime.ToString(_nwsDataObject.Settings.ShortDateFormat) + " - " + _nwsDataObject.GetPartDisplayTitle(assignment.Date, assignment.PartType, assignment.LanguageGroupID) + Environment.NewLine;
                }
            }

            // General assignments are tied to the person through UserID compared with PersonID,
            // while CLM parts compare PersonID with PersonID.
            foreach (var assignment in _nwsDataObject.AssignmentsList.Where(x => x.UserID == person.PersonID && IsAssignmentPublicTalkOrWeekend(x.Type)))
            {
                // Weekend assignments are shown on the congregation's weekend meeting date
                // computed from the stored date.
                var meetingTime = SaturdayDateToCongregationWeekendMeetingDateTime(assignment.Date, _nwsDataObject);
                if (_nwsDataObject.IsAssignmentAway(null, assignment, null))
                {
                    result += meetingTime.ToString(_nwsDataObject.Settings.ShortDateFormat) + " - " + _nwsDataObject.GetAssignmentTypeName(assignment.Type) + Environment.NewLine;
                }
            }

            // Other assignments (field service, public witnessing) are printed with their own date.
            foreach (var assignment in _nwsDataObject.AssignmentsList.Where(x => x.UserID == person.PersonID && !IsAssignmentPublicTalkOrWeekend(x.Type)))
            {
                if (_nwsDataObject.IsAssignmentAway(null, assignment, null))
                {
                    result += assignment.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " - " + _nwsDataObject.GetAssignmentTypeName(assignment.Type) + Environment.NewLine;
                }
            }
            // This filter and the one on the last loop split the person's duties by weekday, so
            // each duty is checked exactly once across the two loops.
            foreach (var duty in _nwsDataObject.DutiesList.Where(x => x.UserID == person.PersonID && (x.Date.DayOfWeek == DayOfWeek.Monday || x.Date.DayOfWeek == DayOfWeek.Saturday)))
            {
                DateTime dutyDateTime;
                // Duties stored on a Monday or Saturday are shown on the matching midweek or
                // weekend meeting day; the loop below shows duties on other days.
                if (duty.Date.DayOfWeek == DayOfWeek.Monday)
                {
                    dutyDateTime = MondayDateToCongregationMidweekMeetingDateTime(duty.Date, _nwsDataObject);
                }
                else if (duty.Date.DayOfWeek == DayOfWeek.Saturday)
                {
                    dutyDateTime = SaturdayDateToCongregationWeekendMeetingDateTime(duty.Date, _nwsDataObject);
                }
                else
                {
                    dutyDateTime = duty.Date;
                }

                if (_nwsDataObject.IsAssignmentAway(null, null, duty))
                {
                    // Only the date part of the computed meeting time is formatted here.
                    result += dutyDateTime.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " - " + _nwsDataObject.GetDutyName(duty.Type) + Environment.NewLine;
                }
            }

            // Duties on other days are printed with their own date.
            foreach (var assignment in _nwsDataObject.DutiesList.Where(x => x.UserID == person.PersonID && x.Date.DayOfWeek != DayOfWeek.Monday && x.Date.DayOfWeek != DayOfWeek.Saturday))
            {
                if (_nwsDataObject.IsAssignmentAway(null, null, assignment))
                {
                    result += assignment.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " - " + _nwsDataObject.GetDutyName(assignment.Type) + Environment.NewLine;
                }
            }

            // Drops the trailing line break; a person with nothing away gets an empty string.
            return result.TrimEnd('\r', '\n');
        }

        #endregion

        #region Getting Assignment Values



        /// <summary>
        /// True for the Bible reading and the four apply parts, including their assistant parts;
        /// IsAssistantPart is the assistant-only subset of this set.
        /// </summary>
        internal static bool IsApplyOrBibleReadingPart(PartTypes partType)
        {
            return partType == PartTypes.BibleReading ||
                   partType == PartTypes.Apply1 ||
                   partType == PartTypes.Apply2 ||
                   partType == PartTypes.Apply3 ||
                   partType == PartTypes.Apply4 ||
                   partType == PartTypes.Apply1Assistant ||
                   partType == PartTypes.Apply2Assistant ||
                   partType == PartTypes.Apply3Assistant ||
                   partType == PartTypes.Apply4Assistant;
        }

        internal static bool IsAssistantPart(PartTypes partType)
        {
            return partType == PartTypes.Apply1Assistant ||
                   partType == PartTypes.Apply2Assistant ||
                   partType == PartTypes.Apply3Assistant ||
                   partType == PartTypes.Apply4Assistant;
        }

        /// <summary>
        /// Classifies an ApplyPartTypes value read from a schedule entry; any other value,
        /// including None, is not a demonstration.
        /// </summary>
        internal static bool IsDemonstrationPart(ApplyPartTypes applyPartType)
        {
            return applyPartType == ApplyPartTypes.StartingAConversation ||
                   applyPartType == ApplyPartTypes.FollowingUp ||
                   applyPartType == ApplyPartTypes.MakingDisciples ||
                   applyPartType == ApplyPartTypes.ExplainingYourBeliefsDemo;
        }

        /// <summary>
        /// FindBestAssignment uses this to send main apply parts with a talk to the Monday or
        /// Tuesday lookup in its Part1 branch.
        /// </summary>
        internal static bool IsTalkPart(ApplyPartTypes applyPartType)
        {
            return applyPartType == ApplyPartTypes.Talk ||
                   applyPartType == ApplyPartTypes.ExplainingYourBeliefsTalk;
        }

        /// <summary>
        /// Reads the ApplyNType field that matches an Apply1..Apply4 part and casts it to
        /// ApplyPartTypes without a range check. A null item, assistant parts, the Bible reading
        /// and every other part type give None.
        /// </summary>
        internal static ApplyPartTypes GetApplyPartType(PartTypes partType, CLMSchedule item)
        {
            if (item is object)
            {
                if (partType == PartTypes.Apply1)
                {
                    return (ApplyPartTypes)item.Apply1Type;
                }
                else if (partType == PartTypes.Apply2)
                {
                    return (ApplyPartTypes)item.Apply2Type;
                }
                else if (partType == PartTypes.Apply3)
                {
                    return (ApplyPartTypes)item.Apply3Type;
                }
                else if (partType == PartTypes.Apply4)
                {
                    return (ApplyPartTypes)item.Apply4Type;
                }
            }

            return ApplyPartTypes.None;
        }

        /// <summary>
        /// Same mapping as the overload above, applied to the first schedule entry whose calendar
        /// date equals date. If no entry matches, the result is None. The list itself must not be
        /// null, because FirstOrDefault throws on a null source.
        /// </summary>
        internal static ApplyPartTypes GetApplyPartType(PartTypes partType, DateTime date, List<CLMSchedule> clmSchedulesList)
        {
            var dateValue = date;
            var scheduleItem = clmSchedulesList.FirstOrDefault(y => y.Date.Date == dateValue.Date);
            if (scheduleItem is object)
            {
                if (partType == PartTypes.Apply1)
                {
                    return (ApplyPartTypes)scheduleItem.Apply1Type;
                }
                else if (partType == PartTypes.Apply2)
                {
                    return (ApplyPartTypes)scheduleItem.Apply2Type;
                }
                else if (partType == PartTypes.Apply3)
                {
                    return (ApplyPartTypes)scheduleItem.Apply3Type;
                }
                else if (partType == PartTypes.Apply4)
                {
                    return (ApplyPartTypes)scheduleItem.Apply4Type;
                }
            }

            return ApplyPartTypes.None;
        }

        /// <summary>
        /// Maps each ApplyN part to its ApplyNAssistant part and back, so applying it twice returns
        /// the input. Any other type, BibleReading included, gives Unknown.
        /// </summary>
        internal static PartTypes GetPartTypeCounterpart(PartTypes partType)
        {
            if (partType == PartTypes.Apply1Assistant)
            {
                return PartTypes.Apply1;
            }
            else if (partType == PartTypes.Apply2Assistant)
            {
                return PartTypes.Apply2;
            }
            else if (partType == PartTypes.Apply3Assistant)
            {
                return PartTypes.Apply3;
            }
            else if (partType == PartTypes.Apply4Assistant)
            {
                return PartTypes.Apply4;
            }
            else if (partType == PartTypes.Apply1)
            {
                return PartTypes.Apply1Assistant;
            }
            else if (partType == PartTypes.Apply2)
            {
                return PartTypes.Apply2Assistant;
            }
            else if (partType == PartTypes.Apply3)
            {
                return PartTypes.Apply3Assistant;
            }
            else if (partType == PartTypes.Apply4)
            {
                return PartTypes.Apply4Assistant;
            }

            return PartTypes.Unknown;
        }

        /// <summary>
        /// Chooses a weekday from partType, timingPart and, in one case, applyPartType, then
        /// returns the person's newest assignment dated on that weekday. The result is null when no
        /// assignment falls on it.
        /// </summary>
        internal static CLMAssignment FindBestAssignment(CongregationDataViewModel nwsData, int spotIndex, PartTypes partType, ApplyPartTypes applyPartType, PartOrdinal timingPart, IEnumerable<CLMAssignment> clmAssignments)
        {
            // The caller passes the person's ID as spotIndex. With no match the result is null.
            var person = nwsData.PersonsList.FirstOrDefault(x => x.MatchesPersonIDOrID(spotIndex));
            if (person is null)
            {
                return null;
            }

            // The query matches the person's parts (an assistant's part is a part of its own) and
            // is sorted newest first. Each FirstOrDefault below therefore returns the latest assignment whose date
            // falls on the wanted weekday. The query is deferred, so it runs again for each
            // FirstOrDefault call.
            var assignment = (clmAssignments ?? nwsData.CLMAssignmentsList).Where(x => person.MatchesPersonIDOrID(x.PersonID)).OrderByDescending(x => x.Date);

            // Order of tests matters: IsAssistantPart is checked before IsApplyOrBibleReadingPart,
            // which also matches assistant parts, so Part1 assistant parts get Saturday instead of
            // the apply rules.
            if (timingPart == PartOrdinal.Part1)
            {
                if (partType == PartTypes.OpeningPrayer || partType == PartTypes.ClosingPrayer)
                {
                    // Opening and closing prayers look at Friday, Monday or Tuesday; the Living
                    // parts below look only at Wednesday.
                    return assignment.FirstOrDefault(x => x.Date.DayOfWeek == DayOfWeek.Friday || x.Date.DayOfWeek == DayOfWeek.Monday || x.Date.DayOfWeek == DayOfWeek.Tuesday);
                }
                else if (partType == PartTypes.Living1 || partType == PartTypes.Living2 || partType == PartTypes.Living3)
                {
                    return assignment.FirstOrDefault(x => x.Date.DayOfWeek == DayOfWeek.Wednesday);
                }
                else if (IsAssistantPart(partType))
                {
                    return assignment.FirstOrDefault(x => x.Date.DayOfWeek == DayOfWeek.Saturday);
                }
                else if (IsApplyOrBibleReadingPart(partType))
                {
                    // applyPartType is consulted only here, for Part1 main apply parts and the
                    // Bible reading. Example: Talk or ExplainingYourBeliefsTalk looks at Monday or
                    // Tuesday; any other value, None included, looks at Sunday.
                    if (IsTalkPart(applyPartType))
                    {
                        return assignment.FirstOrDefault(x => x.Date.DayOfWeek == DayOfWeek.Monday || x.Date.DayOfWeek == DayOfWeek.Tuesday);
                    }
                    else
                    {
                        return assignment.FirstOrDefault(x => x.Date.DayOfWeek == DayOfWeek.Sunday);
                    }
                }
                else
                {
                    return assignment.FirstOrDefault(x => x.Date.DayOfWeek == DayOfWeek.Saturday);
                }
            }
            else
            {
                // For any timingPart other than Part1, applyPartType is ignored. BibleReading and
                // assistant parts share one rule: Saturday for Part2 and Sunday for every other
                // ordinal.
                if (partType == PartTypes.BibleReading)
                {
                    if (timingPart == PartOrdinal.Part2)
                    {
                        return assignment.FirstOrDefault(x => x.Date.DayOfWeek == DayOfWeek.Saturday);
                    }
                    else
                    {
                        return assignment.FirstOrDefault(x => x.Date.DayOfWeek == DayOfWeek.Sunday);
                    }
                }
                else if (IsAssistantPart(partType))
                {
                    if (timingPart == PartOrdinal.Part2)
                    {
                        return assignment.FirstOrDefault(x => x.Date.DayOfWeek == DayOfWeek.Saturday);
                    }
                    else
                    {
                        return assignment.FirstOrDefault(x => x.Date.DayOfWeek == DayOfWeek.Sunday);
                    }
                }
                else if (IsApplyOrBibleReadingPart(partType))
                {
                    // Only Apply1..Apply4 reach this test. Part3 maps to Saturday, Part2 to
                    // Sunday, and any other ordinal to Monday or Tuesday.
                    if (timingPart == PartOrdinal.Part3)
                    {
                        return assignment.FirstOrDefault(x => x.Date.DayOfWeek == DayOfWeek.Saturday);
                    }
                    else if (timingPart == PartOrdinal.Part2)
                    {
                        return assignment.FirstOrDefault(x => x.Date.DayOfWeek == DayOfWeek.Sunday);
                    }
                    else
                    {
                        return assignment.FirstOrDefault(x => x.Date.DayOfWeek == DayOfWeek.Monday || x.Date.DayOfWeek == DayOfWeek.Tuesday);
                    }
                }
                else
                {
                    // Prayers, Living parts and every other type outside Part1 use Saturday.
                    return assignment.FirstOrDefault(x => x.Date.DayOfWeek == DayOfWeek.Saturday);
                }

            }
        }
        #endregion
    }
}
