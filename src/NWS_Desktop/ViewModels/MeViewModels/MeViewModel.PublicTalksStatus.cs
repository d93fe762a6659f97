/*
 * Builds the dashboard status for upcoming weekends. It scans forward from the coming Saturday and
 * records four kinds of result: public talks with no speaker or outline, speakers booked while
 * marked away, other weekend assignments left empty, and weekend assignments held by someone who
 * is away. Each group has bound properties: a count summary plus six date and text slots. The
 * first six hits fill the slots in order, and a seventh adds an ellipsis to the last slot.
 * SetPublicTalksStatus clears every slot, runs a public talk pass over a period in months, then an
 * assignment pass over a period in weeks, and finally writes the summaries from the counters.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using MicroMvvm;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Linq;
using System.Windows;
using static System.Net.Mime.MediaTypeNames;

namespace NWS_Desktop.ViewModels.MeViewModels
{
    partial class MeViewModel: ObservableObject
    {
        /// <summary>
        /// Recomputes every status property from scratch on each call. Nothing from a previous run
        /// survives because the resets at the top run before any counting. In both passes, a
        /// weekend that has a congregation event is skipped entirely, so it never adds to any
        /// count.
        /// </summary>
        private void SetPublicTalksStatus()
        {
            // Summary lines start blank. They are set at the end only when their counter, or the
            // all-clear condition, calls for it.
            PublicTalksNotScheduledDisplay = PublicTalksScheduledDisplay = "";
            // A default DateTime marks an unused slot. Slots keep this value when fewer than six
            // hits are found, so a view can tell filled slots from empty ones.
            PublicTalksNotScheduled1Date = PublicTalksNotScheduled2Date = PublicTalksNotScheduled3Date = PublicTalksNotScheduled4Date = PublicTalksNotScheduled5Date = PublicTalksNotScheduled6Date = new DateTime();
            PublicTalksNotScheduled1Display = PublicTalksNotScheduled2Display = PublicTalksNotScheduled3Display = PublicTalksNotScheduled4Display = PublicTalksNotScheduled5Display = PublicTalksNotScheduled6Display = "";
            // Counter for the public talk pass. It keeps rising past seven, so the summary shows
            // the true total even though only six slots are ever filled.
            var publicTalksNotScheduled = 0;

            // Away conflicts from local public talks and from outgoing talks share these six slots
            // and the single counter declared below.
            PublicTalksAwayConflictsDisplay = "";
            PublicTalksAwayConflicts1Date = PublicTalksAwayConflicts2Date = PublicTalksAwayConflicts3Date = PublicTalksAwayConflicts4Date = PublicTalksAwayConflicts5Date = PublicTalksAwayConflicts6Date = new DateTime();
            PublicTalksAwayConflicts1Display = PublicTalksAwayConflicts2Display = PublicTalksAwayConflicts3Display = PublicTalksAwayConflicts4Display = PublicTalksAwayConflicts5Display = PublicTalksAwayConflicts6Display = "";
            var publicTalksAwayConflicts = 0;

            // Weekend assignment results use their own slots and counters, independent of the
            // public talk ones.
            WeekendAssignmentsNotScheduledDisplay = WeekendAssignmentsScheduledDisplay = "";
            WeekendAssignmentsNotScheduled1Date = WeekendAssignmentsNotScheduled2Date = WeekendAssignmentsNotScheduled3Date = WeekendAssignmentsNotScheduled4Date = WeekendAssignmentsNotScheduled5Date = WeekendAssignmentsNotScheduled6Date = new DateTime();
            WeekendAssignmentsNotScheduled1Display = WeekendAssignmentsNotScheduled2Display = WeekendAssignmentsNotScheduled3Display = WeekendAssignmentsNotScheduled4Display = WeekendAssignmentsNotScheduled5Display = WeekendAssignmentsNotScheduled6Display = "";
            var weekendAssignmentsNotScheduled = 0;

            WeekendAwayConflictsDisplay = "";
            WeekendAwayConflicts1Date = WeekendAwayConflicts2Date = WeekendAwayConflicts3Date = WeekendAwayConflicts4Date = WeekendAwayConflicts5Date = WeekendAwayConflicts6Date = new DateTime();
            WeekendAwayConflicts1Display = WeekendAwayConflicts2Display = WeekendAwayConflicts3Display = WeekendAwayConflicts4Display = WeekendAwayConflicts5Display = WeekendAwayConflicts6Display = "";
            // Counter for weekend assignment away conflicts. It feeds both the
            // WeekendAwayConflicts slots and the summary written at the end.
            var weekendAssignmentsAwayConflicts = 0;

            // Lets do public talks first
            var nextWeekend = HelperMethods.GetNextWeekday(DateTime.Now.AddDays(-1), DayOfWeek.Saturday);

            // Steps one week at a time from the starting Saturday up to, but not including, the
            // date that many months later. For example, with a period of 1 in a 31-day month,
            // starting on day 1, the Saturdays on days 1, 8, 15, 22 and 29 are checked.
            for (var weekend = nextWeekend; weekend < nextWeekend.AddMonths(_nwsDataObject.Settings.PublicTalksNotScheduledPeriod); weekend = weekend.AddDays(7))
            {
                // Ensure there is not a congregation event scheduled for this week which denies scheduling
                var congregationEventDuringWeekend = HelperMethods.GetCongregationEventThisWeekend(_nwsDataObject, weekend, -2);

                // A weekend with an event is skipped whole, including its outgoing talks, and adds
                // nothing to any counter.
                if (congregationEventDuringWeekend == null)
                {
                    // Meeting date and time for this Saturday, used for the shown date and for the
                    // away check. It can differ from the Saturday itself, which is what the Date
                    // slots keep.
                    var congregationWeekendMeetingDateTime = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(weekend, _nwsDataObject);

                    // Check to see if schedule is missing for the weekend
                    var publicTalkAssignment =
                        _nwsDataObject.AssignmentsList.FirstOrDefault(
                            x => x.Date.Date == weekend.Date && x.Type == AssignmentTypes.PublicTalk && (x.UserID > 0 || !string.IsNullOrWhiteSpace(x.VisitingSpeakerName)));
                    // A talk counts as not scheduled when no assignment with a local user or a
                    // visiting speaker name exists. It also counts when one exists but has neither
                    // an outline number nor an outline name, so a booked speaker with outline 0
                    // and a blank outline name still lands here.
                    if (publicTalkAssignment == null || (publicTalkAssignment.OutlineNumber == 0 && string.IsNullOrWhiteSpace(publicTalkAssignment.OutlineName)))
                    {
                        // Incremented before the slot choice, so the first miss has the value 1
                        // and goes to slot 1.
                        publicTalksNotScheduled++;

                        // Slot 1 has no leading space while slots 2 to 6 start with one, so the
                        // slots placed side by side read as a spaced list. For example, three
                        // misses give the texts d1, then space d2, then space d3.
                        if (publicTalksNotScheduled == 1)
                        {
                            PublicTalksNotScheduled1Date = weekend;
                            PublicTalksNotScheduled1Display = congregationWeekendMeetingDateTime.Date.ToString(_nwsDataObject.Settings.ShortDateFormat);
                        }
                        else if (publicTalksNotScheduled == 2)
                        {
                            PublicTalksNotScheduled2Date = weekend;
                            PublicTalksNotScheduled2Display = " " + congregationWeekendMeetingDateTime.Date.ToString(_nwsDataObject.Settings.ShortDateFormat);
                        }
                        else if (publicTalksNotScheduled == 3)
                        {
                            PublicTalksNotScheduled3Date = weekend;
                            PublicTalksNotScheduled3Display = " " + congregationWeekendMeetingDateTime.Date.ToString(_nwsDataObject.Settings.ShortDateFormat);
                        }
                        else if (publicTalksNotScheduled == 4)
                        {
                            PublicTalksNotScheduled4Date = weekend;
                            PublicTalksNotScheduled4Display = " " + congregationWeekendMeetingDateTime.Date.ToString(_nwsDataObject.Settings.ShortDateFormat);
                        }
                        else if (publicTalksNotScheduled == 5)
                        {
                            PublicTalksNotScheduled5Date = weekend;
                            PublicTalksNotScheduled5Display = " " + congregationWeekendMeetingDateTime.Date.ToString(_nwsDataObject.Settings.ShortDateFormat);
                        }
                        else if (publicTalksNotScheduled == 6)
                        {
                            PublicTalksNotScheduled6Date = weekend;
                            PublicTalksNotScheduled6Display = " " + congregationWeekendMeetingDateTime.Date.ToString(_nwsDataObject.Settings.ShortDateFormat);
                        }
                        else if (publicTalksNotScheduled == 7)
                        {
                            // The seventh miss only appends an ellipsis to slot 6. From the eighth
                            // on, nothing visible changes except the summary count: ten misses
                            // show six dates, an ellipsis on the last one, and a summary of 10.
                            PublicTalksNotScheduled6Display += "...";
                        }
                    }
                    else
                    {
                        // Only a talk that passed the scheduled test reaches the away check. That
                        // check tests the speaker against the meeting's calendar date, without the
                        // time of day.
                        if (_nwsDataObject.IsAway(publicTalkAssignment.SpeakerID, congregationWeekendMeetingDateTime.Date))
                        {
                            // This person is away
                            publicTalksAwayConflicts++;

                            // The away slots follow the same pattern of slots 1 to 6 plus an
                            // ellipsis. Each text holds the meeting date, the person's display
                            // name and the localized Local label in parentheses.
                            if (publicTalksAwayConflicts == 1)
                            {
                                PublicTalksAwayConflicts1Date = weekend;
                                PublicTalksAwayConflicts1Display = congregationWeekendMeetingDateTime.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(publicTalkAssignment.UserID, NameFormats.DisplayName) + " (" + _nwsDataObject.ProgramUI.Local + ")";
                            }
                            else if (publicTalksAwayConflicts == 2)
                            {
                                PublicTalksAwayConflicts2Date = weekend;
                                PublicTalksAwayConflicts2Display = " " + congregationWeekendMeetingDateTime.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(publicTalkAssignment.UserID, NameFormats.DisplayName) + " (" + _nwsDataObject.ProgramUI.Local + ")";
                            }
                            else if (publicTalksAwayConflicts == 3)
                            {
                                PublicTalksAwayConflicts3Date = weekend;
                                PublicTalksAwayConflicts3Display = " " + congregationWeekendMeetingDateTime.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(publicTalkAssignment.UserID, NameFormats.DisplayName) + " (" + _nwsDataObject.ProgramUI.Local + ")";
                            }
                            else if (publicTalksAwayConflicts == 4)
                            {
                                PublicTalksAwayConflicts4Date = weekend;
                                PublicTalksAwayConflicts4Display = " " + congregationWeekendMeetingDateTime.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(publicTalkAssignment.UserID, NameFormats.DisplayName) + " (" + _nwsDataObject.ProgramUI.Local + ")";
                            }
                            else if (publicTalksAwayConflicts == 5)
                            {
                                PublicTalksAwayConflicts5Date = weekend;
                                PublicTalksAwayConflicts5Display = " " + congregationWeekendMeetingDateTime.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(publicTalkAssignment.UserID, NameFormats.DisplayName) + " (" + _nwsDataObject.ProgramUI.Local + ")";
                            }
                            else if (publicTalksAwayConflicts == 6)
                            {
                                PublicTalksAwayConflicts6Date = weekend;
                                PublicTalksAwayConflicts6Display = " " + congregationWeekendMeetingDateTime.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(publicTalkAssignment.UserID, NameFormats.DisplayName) + " (" + _nwsDataObject.ProgramUI.Local + ")";
                            }
                            else if (publicTalksAwayConflicts == 7)
                            {
                                PublicTalksAwayConflicts6Display += "...";
                            }
                        }
                    }

                    // Handle Outgoing Talks
                    var outgoingTalksThisWeek =
                        _nwsDataObject.AssignmentsList.Where(
                            x => x.Date.Date == weekend.Date && x.Type == AssignmentTypes.AwayPublicTalk && x.SpeakerID != 0);
                    // Each outgoing talk on this Saturday with a nonzero speaker is checked, so
                    // one weekend can add several conflicts. Because they share the counter, these
                    // come after any local talk conflict of the same weekend.
                    foreach (var awayPublicTalkAssignment in outgoingTalksThisWeek)
                    {
                        // The host congregation is looked up by id. When none matches, the result
                        // is null and is passed on to the helper as such.
                        var speakerCongregation = _nwsDataObject.PublicSpeakerCongregationsList.FirstOrDefault(x => x.ID == awayPublicTalkAssignment.OutgoingTalkCongregationID);

                        // The date is worked out for the host congregation rather than the local
                        // one. This overwrites the local meeting time, but the local talk checks
                        // for this weekend have already run, so nothing later in this iteration
                        // reads the local value.
                        congregationWeekendMeetingDateTime = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(weekend, _nwsDataObject, null, speakerCongregation);

                        if (_nwsDataObject.IsAway(awayPublicTalkAssignment.SpeakerID, congregationWeekendMeetingDateTime.Date))
                        {
                            // This person is away
                            publicTalksAwayConflicts++;

                            // Same slot pattern as the local talks, but labeled with the localized
                            // AwayPublicSpeaker text. This lets a reader tell outgoing conflicts
                            // from local ones in the shared slots.
                            if (publicTalksAwayConflicts == 1)
                            {
                                PublicTalksAwayConflicts1Date = weekend;
                                PublicTalksAwayConflicts1Display = congregationWeekendMeetingDateTime.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(awayPublicTalkAssignment.UserID, NameFormats.DisplayName) + " (" + _nwsDataObject.ProgramUI.AwayPublicSpeaker + ")";
                            }
                            else if (publicTalksAwayConflicts == 2)
                            {
                                PublicTalksAwayConflicts2Date = weekend;
                                PublicTalksAwayConflicts2Display = " " + congregationWeekendMeetingDateTime.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(awayPublicTalkAssignment.UserID, NameFormats.DisplayName) + " (" + _nwsDataObject.ProgramUI.AwayPublicSpeaker + ")";
                            }
                            else if (publicTalksAwayConflicts == 3)
                            {
                                PublicTalksAwayConflicts3Date = weekend;
                                PublicTalksAwayConflicts3Display = " " + congregationWeekendMeetingDateTime.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(awayPublicTalkAssignment.UserID, NameFormats.DisplayName) + " (" + _nwsDataObject.ProgramUI.AwayPublicSpeaker + ")";
                            }
                            else if (publicTalksAwayConflicts == 4)
                            {
                                PublicTalksAwayConflicts4Date = weekend;
                                PublicTalksAwayConflicts4Display = " " + congregationWeekendMeetingDateTime.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(awayPublicTalkAssignment.UserID, NameFormats.DisplayName) + " (" + _nwsDataObject.ProgramUI.AwayPublicSpeaker + ")";
                            }
                            else if (publicTalksAwayConflicts == 5)
                            {
                                PublicTalksAwayConflicts5Date = weekend;
                                PublicTalksAwayConflicts5Display = " " + congregationWeekendMeetingDateTime.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(awayPublicTalkAssignment.UserID, NameFormats.DisplayName)  + " (" + _nwsDataObject.ProgramUI.AwayPublicSpeaker + ")";
                            }
                            else if (publicTalksAwayConflicts == 6)
                            {
                                PublicTalksAwayConflicts6Date = weekend;
                                PublicTalksAwayConflicts6Display = " " + congregationWeekendMeetingDateTime.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(awayPublicTalkAssignment.UserID, NameFormats.DisplayName) + " (" + _nwsDataObject.ProgramUI.AwayPublicSpeaker + ")";
                            }
                            else if (publicTalksAwayConflicts == 7)
                            {
                                // The seventh conflict overall, whether local or outgoing, is the
                                // one that marks slot 6 with the ellipsis.
                                PublicTalksAwayConflicts6Display += "...";
                            }
                        }
                    }
                }
            }

            // Now lets do the other weekend assignments
            for (var weekend = nextWeekend; weekend < nextWeekend.AddDays(_nwsDataObject.Settings.WeekendAssignmentsNotScheduledPeriod * 7); weekend = weekend.AddDays(7))
            {
                // Ensure there is not a congregation event scheduled for this week which denies scheduling
                var congregationEventDuringWeekend = HelperMethods.GetCongregationEventThisWeekend(_nwsDataObject, weekend, -2);

                // This pass measures its span in weeks: a WeekendAssignmentsNotScheduledPeriod of
                // 4 gives four Saturdays, the start and the next three. The public talk pass above
                // uses months. Weekends with a congregation event are skipped here too.
                if (congregationEventDuringWeekend == null)
                {
                    // Computed once per weekend and shared by every assignment type checked below.
                    var congregationWeekendMeetingDateTime = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(weekend, _nwsDataObject);

                    // Cycle through all the assignment types
                    foreach (var assignmentType in Enum.GetValues(typeof(AssignmentTypes)))
                    {
                        // The localized name is fetched for every enum value, including types the
                        // filter below rejects.
                        var assignmentTypeName = _nwsDataObject.GetAssignmentName((AssignmentTypes)assignmentType);

                        // Only types this method accepts are checked; every other value of the
                        // enum is passed over without counting.
                        if (WeekendAssignmentNeedsChecking((AssignmentTypes) assignmentType))
                        {
                            // An assignment counts as filled when it has a user id above zero or a
                            // non-blank user name. Unlike the public talk check, no outline or
                            // visiting speaker name is involved.
                            var assignment = _nwsDataObject.AssignmentsList.FirstOrDefault(x => x.Date.Date == weekend.Date && x.Type == (AssignmentTypes) assignmentType && (x.UserID > 0 || !string.IsNullOrWhiteSpace(x.UserName)));
                            if (assignment == null)
                            {
                                // Counting is per type per weekend, so one weekend missing two
                                // checked types adds two to the counter. For example, a first
                                // weekend missing both fills slots 1 and 2 with the same date but
                                // different type names.
                                weekendAssignmentsNotScheduled++;

                                if (weekendAssignmentsNotScheduled == 1)
                                {
                                    WeekendAssignmentsNotScheduled1Date = weekend;
                                    // The type name in parentheses tells apart several slots that
                                    // share one date.
                                    WeekendAssignmentsNotScheduled1Display = congregationWeekendMeetingDateTime.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " (" + assignmentTypeName + ")";
                                }
                                else if (weekendAssignmentsNotScheduled == 2)
                                {
                                    WeekendAssignmentsNotScheduled2Date = weekend;
                                    WeekendAssignmentsNotScheduled2Display = " " + congregationWeekendMeetingDateTime.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " (" + assignmentTypeName + ")";
                                }
                                else if (weekendAssignmentsNotScheduled == 3)
                                {
                                    WeekendAssignmentsNotScheduled3Date = weekend;
                                    WeekendAssignmentsNotScheduled3Display = " " + congregationWeekendMeetingDateTime.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " (" + assignmentTypeName + ")";
                                }
                                else if (weekendAssignmentsNotScheduled == 4)
                                {
                                    WeekendAssignmentsNotScheduled4Date = weekend;
                                    WeekendAssignmentsNotScheduled4Display = " " + congregationWeekendMeetingDateTime.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " (" + assignmentTypeName + ")";
                                }
                                else if (weekendAssignmentsNotScheduled == 5)
                                {
                                    WeekendAssignmentsNotScheduled5Date = weekend;
                                    WeekendAssignmentsNotScheduled5Display = " " + congregationWeekendMeetingDateTime.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " (" + assignmentTypeName + ")";
                                }
                                else if (weekendAssignmentsNotScheduled == 6)
                                {
                                    WeekendAssignmentsNotScheduled6Date = weekend;
                                    WeekendAssignmentsNotScheduled6Display = " " + congregationWeekendMeetingDateTime.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " (" + assignmentTypeName + ")";
                                }
                                else if (weekendAssignmentsNotScheduled == 7)
                                {
                                    WeekendAssignmentsNotScheduled6Display += "...";
                                }
                            }
                            else
                            {
                                // Here the full meeting DateTime is passed, time of day included,
                                // whereas the public talk checks pass only its Date part.
                                if (_nwsDataObject.IsAway(assignment.UserID, congregationWeekendMeetingDateTime))
                                {
                                    // This person is away
                                    weekendAssignmentsAwayConflicts++;

                                    if (weekendAssignmentsAwayConflicts == 1)
                                    {
                                        WeekendAwayConflicts1Date = weekend;
                                        // Weekend conflict texts carry only the date and display
                                        // name, with no label suffix. The type is not shown, so
                                        // two conflicts of one person on one weekend look alike.
                                        WeekendAwayConflicts1Display = congregationWeekendMeetingDateTime.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(assignment.UserID, NameFormats.DisplayName);
                                    }
                                    else if (weekendAssignmentsAwayConflicts == 2)
                                    {
                                        WeekendAwayConflicts2Date = weekend;
                                        WeekendAwayConflicts2Display = " " + congregationWeekendMeetingDateTime.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(assignment.UserID, NameFormats.DisplayName);
                                    }
                                    else if (weekendAssignmentsAwayConflicts == 3)
                                    {
                                        WeekendAwayConflicts3Date = weekend;
                                        WeekendAwayConflicts3Display = " " + congregationWeekendMeetingDateTime.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(assignment.UserID, NameFormats.DisplayName);
                                    }
                                    else if (weekendAssignmentsAwayConflicts == 4)
                                    {
                                        WeekendAwayConflicts4Date = weekend;
                                        WeekendAwayConflicts4Display = " " + congregationWeekendMeetingDateTime.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(assignment.UserID, NameFormats.DisplayName);
                                    }
                                    else if (weekendAssignmentsAwayConflicts == 5)
                                    {
                                        WeekendAwayConflicts5Date = weekend;
                                        WeekendAwayConflicts5Display = " " + congregationWeekendMeetingDateTime.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(assignment.UserID, NameFormats.DisplayName);
                                    }
                                    else if (weekendAssignmentsAwayConflicts == 6)
                                    {
                                        WeekendAwayConflicts6Date = weekend;
                                        WeekendAwayConflicts6Display = " " + congregationWeekendMeetingDateTime.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(assignment.UserID, NameFormats.DisplayName);
                                    }
                                    else if (weekendAssignmentsAwayConflicts == 7)
                                    {
                                        // As in the other groups, only the seventh conflict adds
                                        // the ellipsis; later ones change only the count.
                                        WeekendAwayConflicts6Display += "...";
                                    }
                                }
                            }
                        }
                    }

                }
            }

            // The summaries run after both passes so they use the final totals, which can exceed
            // six. For example, nine misses give 9 followed by the localized label.
            if (publicTalksNotScheduled > 0)
            {
                PublicTalksNotScheduledDisplay = publicTalksNotScheduled + " " + _nwsDataObject.ProgramUI.PublicTalksNotScheduled;
            }

            // Local and outgoing talk conflicts are reported as one combined total under the
            // shared AwayPeriodConflicts label.
            if (publicTalksAwayConflicts > 0)
            {
                PublicTalksAwayConflictsDisplay = publicTalksAwayConflicts + " " + _nwsDataObject.ProgramUI.AwayPeriodConflicts;
            }

            // The all-clear line appears only when both public talk counters are zero, so it never
            // shows alongside either count line. It names the checked span in months.
            if (publicTalksNotScheduled == 0 && publicTalksAwayConflicts == 0)
            {
                PublicTalksScheduledDisplay = _nwsDataObject.ProgramUI.AllPublicTalksScheduled + " (" + _nwsDataObject.Settings.PublicTalksNotScheduledPeriod + " " + _nwsDataObject.ProgramUI.Months.ToLower() + ")";
            }

            if (weekendAssignmentsNotScheduled > 0)
            {
                WeekendAssignmentsNotScheduledDisplay = weekendAssignmentsNotScheduled + " " + _nwsDataObject.ProgramUI.WeekendAssignmentsNotScheduled;
            }

            // Uses the same AwayPeriodConflicts label as the public talk group, with its own
            // counter.
            if (weekendAssignmentsAwayConflicts > 0)
            {
                WeekendAwayConflictsDisplay = weekendAssignmentsAwayConflicts + " " + _nwsDataObject.ProgramUI.AwayPeriodConflicts;
            }

            // Same rule for weekend assignments, with the span shown in weeks to match the loop
            // length of the second pass.
            if (weekendAssignmentsNotScheduled == 0 && weekendAssignmentsAwayConflicts == 0)
            {
                WeekendAssignmentsScheduledDisplay = _nwsDataObject.ProgramUI.AllWeekendAssignmentsScheduled + " (" + _nwsDataObject.Settings.WeekendAssignmentsNotScheduledPeriod + " " + _nwsDataObject.ProgramUI.Weeks.ToLower() + ")";
            }
        }
    }
}
