/*
 * Builds the alert lists behind the assignment view model's status messages. These cover midweek
 * parts with no assignment or assigned to someone away, active persons with missing monthly
 * reports, congregation field service reports dated before the current month, publishers without a
 * valid group, and groups lacking an overseer or assistant. Each method first clears its own six
 * numbered slot properties and its summary text. It then walks data from the shared context in
 * order, fills slot N for the Nth hit, appends one extra string to slot 6 on the seventh hit, and
 * keeps counting after that. Last, it writes a summary made of the full count and a ProgramUI
 * label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

namespace PublicSpeakerSharing
{
    internal sealed partial class AssignmentViewModel : ObservableObject
    {
        #region Methods

        //PURPOSE: Sets status message relating to missing parts
        private void UpdatePartsNotScheduled()
        {
            // Every summary and slot is cleared first, so a run that finds nothing leaves the
            // alerts blank instead of keeping results from an earlier call. A default DateTime
            // (DateTime.MinValue) marks an empty date slot.
            CLMPartsNotScheduledText = string.Empty;
            CLMPart1NotScheduledDate = CLMPart2NotScheduledDate = CLMPart3NotScheduledDate = CLMPart4NotScheduledDate = CLMPart5NotScheduledDate = CLMPart6NotScheduledDate = new DateTime();
            CLMPart1NotScheduledDisplay = CLMPart2NotScheduledDisplay = CLMPart3NotScheduledDisplay = CLMPart4NotScheduledDisplay = CLMPart5NotScheduledDisplay = CLMPart6NotScheduledDisplay = string.Empty;
            // partCounter counts every part found without an assignment, not just the six that fit
            // in slots, so the summary on the last lines reports the full total.
            int partCounter = 0;
            // The away-period alerts use their own text, slots and counter, so the two lists fill
            // independently within the same loop.
            CLMAwayConflictsText = string.Empty;
            CLMAwayPeriodConflict1Date = CLMAwayPeriodConflict2Date = CLMAwayPeriodConflict3Date = CLMAwayPeriodConflict4Date = CLMAwayPeriodConflict5Date = CLMAwayPeriodConflict6Date = new DateTime();
            CLMAwayPeriodConflict1Display = CLMAwayPeriodConflict2Display = CLMAwayPeriodConflict3Display = CLMAwayPeriodConflict4Display = CLMAwayPeriodConflict5Display = CLMAwayPeriodConflict6Display = string.Empty;
            int awayConflictCounter = 0;

            // Only schedules with LanguageGroupID -2 are checked, and only those dated after now
            // minus six days. DateTime.Now includes the time of day: a schedule dated five days
            // ago is kept, while one dated seven days ago is dropped. The schedules are sorted by
            // date so the slots fill in date order.
            foreach (var schedule in context.CLMSchedulesList.Where(a => a.LanguageGroupID == -2 && a.Date > DateTime.Now.AddDays(-6)).OrderBy(a => a.Date))
            {
                // This is the upper bound. With LifeAndMinistryMeetingNotScheduledPeriod set to 2,
                // a schedule three months ahead is skipped; with 0, only schedules up to the
                // current moment remain. It uses continue rather than break, so the rest of the
                // sorted list is still read but skipped in the same way.
                if (schedule.Date > DateTime.Now.AddMonths(context.Settings.LifeAndMinistryMeetingNotScheduledPeriod)) continue;

                // checkEvent may be null, and the ?. tests below then compare null with the event
                // type, which is false, so a week with no midweek event is not skipped by them.
                CongregationEvent checkEvent = context.GetEventThisMidweek(schedule.Date, -2);

                // These are all events in the schedule's week for group -2, used for the assembly
                // and convention checks, while checkEvent only covers the midweek meeting.
                List<CongregationEvent> eventsOnDate = context.GetCongregationEventsThisWeek(schedule.Date, -2);

                // Schools run from 1 to UsualSchools inclusive. If UsualSchools is 0 or less, the
                // body never runs and nothing is reported for that week.
                for (int schoolIndex = 1; schoolIndex <= context.CongregationSchedule.UsualSchools; schoolIndex++)
                {
                    // None of these four checks depends on schoolIndex, so a week with an assembly
                    // or convention, or with a NoMeeting or Memorial midweek event, is skipped for
                    // every school.
                    if (eventsOnDate.Any(a => a.Type == EventTypes.Assembly)) continue;
                    if (eventsOnDate.Any(a => a.Type == EventTypes.Convention)) continue;
                    if (checkEvent?.Type == EventTypes.NoMeeting) continue;
                    if (checkEvent?.Type == EventTypes.Memorial) continue;

                    // Every PartTypes value is tried. CanSchedulePart decides, from the part type,
                    // schedule, school number and midweek event, which parts apply to this week
                    // and school.
                    foreach (PartTypes partType in Enum.GetValues(typeof(PartTypes)))
                    {
                        // The part's label is found by using the enum's integer value as an index
                        // into ProgramUI.PartTypes. ElementAtOrDefault gives null when the index
                        // is past the end, and string concatenation then treats it as empty.
                        string partName = context.ProgramUI.PartTypes.ElementAtOrDefault((int)partType);
                        // For school 2 and higher the label is extended with the resolved string,
                        // the ProgramUI.School label, the resolved string again and the school
                        // number. For school 3 that gives the part label, the School label and
                        // "3".
                        if (schoolIndex > 1) partName = partName + StringResolver.GetString(-280913476) + context.ProgramUI.School + StringResolver.GetString(-280913476) + schoolIndex.ToString();

                        if (CanSchedulePart(partType, schedule, schoolIndex, checkEvent))
                        {
                            // The match compares only the day part of the dates, the schedule's
                            // language group and the part type. schoolIndex is not part of the
                            // lookup, so every school of the same week finds the same first
                            // assignment.
                            CLMAssignment assignment = context.CLMAssignmentsList.FirstOrDefault(a => a.Date.Date == schedule.Date.Date && a.LanguageGroupID == schedule.LanguageGroupID && a.PartType == partType);
                            // With no matching assignment, the part counts as not scheduled; with
                            // one, the else branch checks instead whether the assigned person is
                            // away.
                            if (assignment == null)
                            {
                                partCounter++;
                                // Slot 1 holds the first hit without any prefix. Slots 2 to 6
                                // start with the string from key -280913476, so the six displays
                                // read as one sequence when placed one after another.
                                if (partCounter == 1)
                                {
                                    CLMPart1NotScheduledDate = schedule.Date;
                                    // The display is the schedule date in the user's
                                    // ShortDateFormat, then the resolved string, the part label
                                    // and a closing resolved string. The date slot stores the raw
                                    // schedule date for the view to use.
                                    CLMPart1NotScheduledDisplay = schedule.Date.ToString(context.Settings.ShortDateFormat) + StringResolver.GetString(-280916585) + partName + StringResolver.GetString(-280914433);
                                }
                                else if (partCounter == 2)
                                {
                                    CLMPart2NotScheduledDate = schedule.Date;
                                    CLMPart2NotScheduledDisplay = StringResolver.GetString(-280913476) + schedule.Date.ToString(context.Settings.ShortDateFormat) + StringResolver.GetString(-280916585) + partName + StringResolver.GetString(-280914433);
                                }
                                else if (partCounter == 3)
                                {
                                    CLMPart3NotScheduledDate = schedule.Date;
                                    CLMPart3NotScheduledDisplay = StringResolver.GetString(-280913476) + schedule.Date.ToString(context.Settings.ShortDateFormat) + StringResolver.GetString(-280916585) + partName + StringResolver.GetString(-280914433);
                                }
                                else if (partCounter == 4)
                                {
                                    CLMPart4NotScheduledDate = schedule.Date;
                                    CLMPart4NotScheduledDisplay = StringResolver.GetString(-280913476) + schedule.Date.ToString(context.Settings.ShortDateFormat) + StringResolver.GetString(-280916585) + partName + StringResolver.GetString(-280914433);
                                }
                                else if (partCounter == 5)
                                {
                                    CLMPart5NotScheduledDate = schedule.Date;
                                    CLMPart5NotScheduledDisplay = StringResolver.GetString(-280913476) + schedule.Date.ToString(context.Settings.ShortDateFormat) + StringResolver.GetString(-280916585) + partName + StringResolver.GetString(-280914433);
                                }
                                else if (partCounter == 6)
                                {
                                    CLMPart6NotScheduledDate = schedule.Date;
                                    CLMPart6NotScheduledDisplay = StringResolver.GetString(-280913476) + schedule.Date.ToString(context.Settings.ShortDateFormat) + StringResolver.GetString(-280916585) + partName + StringResolver.GetString(-280914433);
                                }
                                else if (partCounter == 7)
                                {
                                    // The seventh hit appends one resolved string to slot 6. The
                                    // eighth and later hits only raise partCounter, so the string
                                    // is added once at most.
                                    CLMPart6NotScheduledDisplay += StringResolver.GetString(-280816346);
                                }
                            }
                            else
                            {
                                //person away
                                DateTime checkDate = HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(schedule.Date, context, null, 0);
                                // The away check uses the meeting date worked out by HelperMethods
                                // from the schedule date and the context, not schedule.Date
                                // itself. The display shows that meeting date, while the date slot
                                // still stores schedule.Date.
                                if (context.IsPersonAwayOn(assignment.PersonID, checkDate))
                                {
                                    // Each assigned part whose person is away on that meeting date
                                    // counts once. The same person assigned to two parts in a week
                                    // therefore gives two hits.
                                    awayConflictCounter++;
                                    if (awayConflictCounter == 1)
                                    {
                                        CLMAwayPeriodConflict1Date = schedule.Date;
                                        // The person is shown through GetPersonLabel with
                                        // NameFormat.NoCounselor, after the meeting date and the
                                        // resolved string. Unlike the later slots, slot 1 has no
                                        // leading string.
                                        CLMAwayPeriodConflict1Display = checkDate.ToString(context.Settings.ShortDateFormat) + StringResolver.GetString(-280913476) + context.GetPersonLabel(assignment.PersonID, NameFormat.NoCounselor, false);
                                    }
                                    else if (awayConflictCounter == 2)
                                    {
                                        CLMAwayPeriodConflict2Date = schedule.Date;
                                        CLMAwayPeriodConflict2Display = StringResolver.GetString(-280913476) + checkDate.ToString(context.Settings.ShortDateFormat) + StringResolver.GetString(-280913476) + context.GetPersonLabel(assignment.PersonID, NameFormat.NoCounselor, false);
                                    }
                                    else if (awayConflictCounter == 3)
                                    {
                                        CLMAwayPeriodConflict3Date = schedule.Date;
                                        CLMAwayPeriodConflict3Display = StringResolver.GetString(-280913476) + checkDate.ToString(context.Settings.ShortDateFormat) + StringResolver.GetString(-280913476) + context.GetPersonLabel(assignment.PersonID, NameFormat.NoCounselor, false);
                                    }
                                    else if (awayConflictCounter == 4)
                                    {
                                        CLMAwayPeriodConflict4Date = schedule.Date;
                                        CLMAwayPeriodConflict4Display = StringResolver.GetString(-280913476) + checkDate.ToString(context.Settings.ShortDateFormat) + StringResolver.GetString(-280913476) + context.GetPersonLabel(assignment.PersonID, NameFormat.NoCounselor, false);
                                    }
                                    else if (awayConflictCounter == 5)
                                    {
                                        CLMAwayPeriodConflict5Date = schedule.Date;
                                        CLMAwayPeriodConflict5Display = StringResolver.GetString(-280913476) + checkDate.ToString(context.Settings.ShortDateFormat) + StringResolver.GetString(-280913476) + context.GetPersonLabel(assignment.PersonID, NameFormat.NoCounselor, false);
                                    }
                                    else if (awayConflictCounter == 6)
                                    {
                                        CLMAwayPeriodConflict6Date = schedule.Date;
                                        CLMAwayPeriodConflict6Display = StringResolver.GetString(-280913476) + checkDate.ToString(context.Settings.ShortDateFormat) + StringResolver.GetString(-280913476) + context.GetPersonLabel(assignment.PersonID, NameFormat.NoCounselor, false);
                                    }
                                    else if (awayConflictCounter == 7)
                                    {
                                        // This is the same overflow rule as for missing parts: one
                                        // resolved string is appended to slot 6 on the seventh
                                        // conflict, and later conflicts only add to the count.
                                        CLMAwayPeriodConflict6Display += StringResolver.GetString(-280816346);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Each summary is the full count, the resolved string and a ProgramUI label. It is set
            // only when its counter is above zero, so it stays empty when there is nothing to
            // report.
            if (partCounter > 0) CLMPartsNotScheduledText = partCounter + StringResolver.GetString(-280913476) + context.ProgramUI.PartsNotScheduled;
            if (awayConflictCounter > 0) CLMAwayConflictsText = awayConflictCounter + StringResolver.GetString(-280913476) + context.ProgramUI.AwayPeriodConflicts;
        }

        //PURPOSE: Sets status message relating to missing reports
        private void UpdateSecretaryMissingReports()
        {
            // All six report slots and the summary are cleared before the scan, so persons from an
            // earlier call do not linger when fewer are found now.
            SecretaryMissingReportDate1 = SecretaryMissingReportDate2 = SecretaryMissingReportDate3 = SecretaryMissingReportDate4 = SecretaryMissingReportDate5 = SecretaryMissingReportDate6 = new DateTime();
            SecretaryMissingReportPerson1Display = SecretaryMissingReportPerson2Display = SecretaryMissingReportPerson3Display = SecretaryMissingReportPerson4Display = SecretaryMissingReportPerson5Display = SecretaryMissingReportPerson6Display = string.Empty;
            SecretaryMissingReportsDisplay = string.Empty;
            // totalMissingPersons counts persons who have at least one missing month; it chooses
            // the slot and is not shown in the summary.
            int totalMissingPersons = 0;

            // startDate is midnight on the first day of the current month. It is passed to
            // GetMissingReports as the month boundary for each person.
            DateTime startDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            // totalMissingCounter adds up missing months over all persons. This total, not the
            // number of persons, appears in the summary text.
            int totalMissingCounter = 0;

            foreach (Person person in context.PersonsListActive)
            {
                // The list GetMissingReports returns is used for its count, its first three
                // entries and its first entry's date, so the order of that list decides what is
                // shown.
                var missingMonths = GetMissingReports(person, startDate);
                totalMissingCounter += missingMonths.Count;

                if (missingMonths.Count > 0)
                {
                    totalMissingPersons++;
                    string personMissingReportsDisplay = person.DisplayName + StringResolver.GetString(-280913476);
                    // At most the first three missing months are written out. Each is formatted
                    // with the format string from key -280911684 under the invariant culture and
                    // followed by the resolved string.
                    foreach (var missingMonth in missingMonths.Take(3))
                    {
                        personMissingReportsDisplay += missingMonth.Date.ToString(StringResolver.GetString(-280911684), System.Globalization.CultureInfo.InvariantCulture) + StringResolver.GetString(-280913476);
                    }
                    // TrimEnd removes any trailing spaces and commas, so the string that follows
                    // the last month is dropped before the ending is added.
                    personMissingReportsDisplay = personMissingReportsDisplay.TrimEnd(' ', ',');
                    // More than three missing months gets one ending string, and three or fewer
                    // gets another. For example, a person with five missing months shows three
                    // months and the first ending.
                    personMissingReportsDisplay += (missingMonths.Count > 3) ? StringResolver.GetString(-280664947) : StringResolver.GetString(-280816886);

                    if (totalMissingPersons == 1)
                    {
                        // The slot date is the date of the first entry GetMissingReports returned,
                        // for the view to use alongside the person's display text.
                        SecretaryMissingReportDate1 = missingMonths.First().Date;
                        SecretaryMissingReportPerson1Display = personMissingReportsDisplay;
                    }
                    else if (totalMissingPersons == 2)
                    {
                        SecretaryMissingReportDate2 = missingMonths.First().Date;
                        SecretaryMissingReportPerson2Display = personMissingReportsDisplay;
                    }
                    else if (totalMissingPersons == 3)
                    {
                        SecretaryMissingReportDate3 = missingMonths.First().Date;
                        SecretaryMissingReportPerson3Display = personMissingReportsDisplay;
                    }
                    else if (totalMissingPersons == 4)
                    {
                        SecretaryMissingReportDate4 = missingMonths.First().Date;
                        SecretaryMissingReportPerson4Display = personMissingReportsDisplay;
                    }
                    else if (totalMissingPersons == 5)
                    {
                        SecretaryMissingReportDate5 = missingMonths.First().Date;
                        SecretaryMissingReportPerson5Display = personMissingReportsDisplay;
                    }
                    else if (totalMissingPersons == 6)
                    {
                        SecretaryMissingReportDate6 = missingMonths.First().Date;
                        SecretaryMissingReportPerson6Display = personMissingReportsDisplay;
                    }
                    else if (totalMissingPersons == 7)
                    {
                        // A seventh person with missing months appends one resolved string to slot
                        // 6. Later persons are still counted in totalMissingCounter but not shown.
                        SecretaryMissingReportPerson6Display += StringResolver.GetString(-280816346);
                    }
                }

            }

            // Unlike the other summaries, this one is set even when nothing is missing, so with no
            // gaps it reads 0, a space and the MissingReports label.
            SecretaryMissingReportsDisplay = totalMissingCounter + context.ProgramUI.SPACECHAR + context.ProgramUI.MissingReports;
        }

        //PURPOSE: Sets status message relating to missing CongregationFieldServiceReports
        private void UpdateFieldServiceReportsNotSubmitted()
        {
            // The summary, the six displays and the six dates are cleared before the scan, as in
            // the other methods.
            CongregationFieldServiceReportsNotSubmittedDisplay = string.Empty;
            CongregationFieldServiceReportNotSubmitted1Display = CongregationFieldServiceReportNotSubmitted2Display = CongregationFieldServiceReportNotSubmitted3Display = CongregationFieldServiceReportNotSubmitted4Display = CongregationFieldServiceReportNotSubmitted5Display = CongregationFieldServiceReportNotSubmitted6Display = string.Empty;
            CongregationFieldServiceReportNotSubmitted1Date = CongregationFieldServiceReportNotSubmitted2Date = CongregationFieldServiceReportNotSubmitted3Date = CongregationFieldServiceReportNotSubmitted4Date = CongregationFieldServiceReportNotSubmitted5Date = CongregationFieldServiceReportNotSubmitted6Date = new DateTime();

            int cfsrCounter = 0;

            // As in UpdateSecretaryMissingReports, the boundary is midnight on the first day of
            // the current month, built from DateTime.Now.
            DateTime startDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);

            // Every report in the collection dated before this month's first day is counted, in
            // the collection's own order. On any day of a month, a report dated the first of the
            // previous month is counted, while one dated the first of the current month is not.
            foreach (var report in context.CongregationFieldServiceReports.Where(a => a.Date < startDate))
            {
                cfsrCounter++;
                if (cfsrCounter == 1)
                {
                    // The month is formatted with the format string from key -280911684 under the
                    // invariant culture, so the output does not depend on the machine's culture.
                    // Slot 1 again has no leading string.
                    CongregationFieldServiceReportNotSubmitted1Display = report.Date.ToString(StringResolver.GetString(-280911684), System.Globalization.CultureInfo.InvariantCulture);
                    CongregationFieldServiceReportNotSubmitted1Date = report.Date;
                }
                else if (cfsrCounter == 2)
                {
                    CongregationFieldServiceReportNotSubmitted2Display = StringResolver.GetString(-280913476) + report.Date.ToString(StringResolver.GetString(-280911684), System.Globalization.CultureInfo.InvariantCulture);
                    CongregationFieldServiceReportNotSubmitted2Date = report.Date;
                }
                else if (cfsrCounter == 3)
                {
                    CongregationFieldServiceReportNotSubmitted3Display = StringResolver.GetString(-280913476) + report.Date.ToString(StringResolver.GetString(-280911684), System.Globalization.CultureInfo.InvariantCulture);
                    CongregationFieldServiceReportNotSubmitted3Date = report.Date;
                }
                else if (cfsrCounter == 4)
                {
                    CongregationFieldServiceReportNotSubmitted4Display = StringResolver.GetString(-280913476) + report.Date.ToString(StringResolver.GetString(-280911684), System.Globalization.CultureInfo.InvariantCulture);
                    CongregationFieldServiceReportNotSubmitted4Date = report.Date;
                }
                else if (cfsrCounter == 5)
                {
                    CongregationFieldServiceReportNotSubmitted5Display = StringResolver.GetString(-280913476) + report.Date.ToString(StringResolver.GetString(-280911684), System.Globalization.CultureInfo.InvariantCulture);
                    CongregationFieldServiceReportNotSubmitted5Date = report.Date;
                }
                else if (cfsrCounter == 6)
                {
                    CongregationFieldServiceReportNotSubmitted6Display = StringResolver.GetString(-280913476) + report.Date.ToString(StringResolver.GetString(-280911684), System.Globalization.CultureInfo.InvariantCulture);
                    CongregationFieldServiceReportNotSubmitted6Date = report.Date;
                }
                else if (cfsrCounter == 7)
                {
                    // The seventh report appends one resolved string to slot 6, and later reports
                    // only raise cfsrCounter.
                    CongregationFieldServiceReportNotSubmitted6Display += StringResolver.GetString(-280816346);
                }
            }

            // The summary is set only when at least one report was counted, so it stays empty
            // otherwise.
            if (cfsrCounter > 0) CongregationFieldServiceReportsNotSubmittedDisplay = cfsrCounter + StringResolver.GetString(-280913476) + context.ProgramUI.CongregationFieldServiceReportsNotYetSubmitted;
        }

        //PURPOSE: Sets status message relating to validation
        private void UpdateUnassignedPersons()
        {
            // The person and group slots hold the Person and group objects themselves next to
            // their display text. They are reset to null so a shorter list leaves no stale objects
            // behind.
            PublishersNotAssignedGroupDisplay = string.Empty;
            NotAssignedGroupPerson1 = NotAssignedGroupPerson2 = NotAssignedGroupPerson3 = NotAssignedGroupPerson4 = NotAssignedGroupPerson5 = NotAssignedGroupPerson6 = null;
            NotAssignedGroupPerson1Display = NotAssignedGroupPerson2Display = NotAssignedGroupPerson3Display = NotAssignedGroupPerson4Display = NotAssignedGroupPerson5Display = NotAssignedGroupPerson6Display = string.Empty;

            FieldServiceGroupsMissingOverseerAssistantDisplay = string.Empty;
            FieldServiceGroupMissingOverseerAssistant1 = FieldServiceGroupMissingOverseerAssistant2 = FieldServiceGroupMissingOverseerAssistant3 = FieldServiceGroupMissingOverseerAssistant4 = FieldServiceGroupMissingOverseerAssistant5 = FieldServiceGroupMissingOverseerAssistant6 = null;
            FieldServiceGroupMissingOverseerAssistant1Display = FieldServiceGroupMissingOverseerAssistant2Display = FieldServiceGroupMissingOverseerAssistant3Display = FieldServiceGroupMissingOverseerAssistant4Display = FieldServiceGroupMissingOverseerAssistant5Display = FieldServiceGroupMissingOverseerAssistant6Display = string.Empty;

            // The two counters are separate, so publishers without a group and groups missing an
            // overseer or assistant are reported independently.
            int personCounter = 0;
            int fsgCounter = 0;

            // Only persons here who are publishers (any privilege but No) are checked.
            foreach (Person person in context.PersonsListHere.Where(a => a.Privilege != Privilege.No))
            {
                // A publisher is flagged if their FieldServiceGroupID is zero or negative, or if
                // it matches no group in FieldServiceGroupsList. A person pointing at group ID 5
                // when no group has that ID is counted just like one with ID 0.
                if (person.FieldServiceGroupID <= 0 || !context.FieldServiceGroupsList.Any(a => a.ID == person.FieldServiceGroupID))
                {
                    personCounter++;
                    if (personCounter == 1)
                    {
                        // Slot 1 keeps the Person object and a display name with no prefix. Slots
                        // 2 to 6 add the resolved string before the name.
                        NotAssignedGroupPerson1 = person;
                        NotAssignedGroupPerson1Display = person.DisplayName;
                    }
                    else if (personCounter == 2)
                    {
                        NotAssignedGroupPerson2 = person;
                        NotAssignedGroupPerson2Display = StringResolver.GetString(-280913476) + person.DisplayName;
                    }
                    else if (personCounter == 3)
                    {
                        NotAssignedGroupPerson3 = person;
                        NotAssignedGroupPerson3Display = StringResolver.GetString(-280913476) + person.DisplayName;
                    }
                    else if (personCounter == 4)
                    {
                        NotAssignedGroupPerson4 = person;
                        NotAssignedGroupPerson4Display = StringResolver.GetString(-280913476) + person.DisplayName;
                    }
                    else if (personCounter == 5)
                    {
                        NotAssignedGroupPerson5 = person;
                        NotAssignedGroupPerson5Display = StringResolver.GetString(-280913476) + person.DisplayName;
                    }
                    else if (personCounter == 6)
                    {
                        NotAssignedGroupPerson6 = person;
                        NotAssignedGroupPerson6Display = StringResolver.GetString(-280913476) + person.DisplayName;
                    }
                    else if (personCounter == 7)
                    {
                        // A seventh publisher without a group appends one resolved string to slot
                        // 6, and later ones only raise personCounter.
                        NotAssignedGroupPerson6Display += StringResolver.GetString(-280816346);
                    }
                }
            }

            // The setting is checked inside the loop, so when
            // ShowMissingGroupOverseersAndAssistants is off no group is flagged, fsgCounter stays
            // 0 and the group summary stays empty.
            foreach (var fsg in context.FieldServiceGroupsList)
            {
                if (context.Settings.ShowMissingGroupOverseersAndAssistants)
                {
                    // A group is flagged when no person here in it is its overseer, or none is its
                    // assistant, which covers both an unset role and a person who has moved away.
                    if (!context.PersonsListHere.Any(a => a.FieldServiceGroupID == fsg.ID && a.GroupResponsibility == GroupResponsibilities.Overseer) || !context.PersonsListHere.Any(a => a.FieldServiceGroupID == fsg.ID && a.GroupResponsibility == GroupResponsibilities.Assistant))
                    {
                        // Both lookups search PersonsListHere. A group that lacks only an
                        // assistant, only an overseer, or both is flagged once and uses one slot.
                        fsgCounter++;
                        if (fsgCounter == 1)
                        {
                            // Slot 1 keeps the group object and its name with no prefix. Slots 2
                            // to 6 add the resolved string before the name.
                            FieldServiceGroupMissingOverseerAssistant1 = fsg;
                            FieldServiceGroupMissingOverseerAssistant1Display = fsg.Name;
                        }
                        else if (fsgCounter == 2)
                        {
                            FieldServiceGroupMissingOverseerAssistant2 = fsg;
                            FieldServiceGroupMissingOverseerAssistant2Display = StringResolver.GetString(-280913476) + fsg.Name;
                        }
                        else if (fsgCounter == 3)
                        {
                            FieldServiceGroupMissingOverseerAssistant3 = fsg;
                            FieldServiceGroupMissingOverseerAssistant3Display = StringResolver.GetString(-280913476) + fsg.Name;
                        }
                        else if (fsgCounter == 4)
                        {
                            FieldServiceGroupMissingOverseerAssistant4 = fsg;
                            FieldServiceGroupMissingOverseerAssistant4Display = StringResolver.GetString(-280913476) + fsg.Name;
                        }
                        else if (fsgCounter == 5)
                        {
                            FieldServiceGroupMissingOverseerAssistant5 = fsg;
                            FieldServiceGroupMissingOverseerAssistant5Display = StringResolver.GetString(-280913476) + fsg.Name;
                        }
                        else if (fsgCounter == 6)
                        {
                            FieldServiceGroupMissingOverseerAssistant6 = fsg;
                            FieldServiceGroupMissingOverseerAssistant6Display = StringResolver.GetString(-280913476) + fsg.Name;
                        }
                        else if (fsgCounter == 7)
                        {
                            // A seventh flagged group appends one resolved string to slot 6, and
                            // later groups only raise fsgCounter.
                            FieldServiceGroupMissingOverseerAssistant6Display += StringResolver.GetString(-280816346);
                        }
                    }
                }
            }



            // Each summary is set only when its counter is above zero and combines the full count,
            // the resolved string and the matching ProgramUI label.
            if (personCounter > 0) PublishersNotAssignedGroupDisplay = personCounter + StringResolver.GetString(-280913476) + context.ProgramUI.PersonsNotAssignedGroup;
            if (fsgCounter > 0) FieldServiceGroupsMissingOverseerAssistantDisplay = fsgCounter + StringResolver.GetString(-280913476) + context.ProgramUI.FieldServiceGroupsMissingOverseerAssistant;
        }
        #endregion
    }
}
